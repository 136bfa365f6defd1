/*
 * A JsErrorException subtype with no added state, distinguished only by its type when caught; its
 * default message is StringTable.GetString111.
 */
using System;
using App.Controls2;
using App.Strings;

namespace App.Sockets
{
    public sealed class JsArgumentException : JsErrorException
    {
        public JsArgumentException(JsErrorCode error) : this(error, StringTable.GetString111())
        {
        }

        public JsArgumentException(JsErrorCode error, string message) : base(error, message)
        {
        }

        private JsArgumentException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
