/*
 * A JsErrorException subtype with no extra state, letting catch blocks pick out this kind by type;
 * its default message is StringTable.GetString111.
 */
using System;
using App.Controls2;
using App.Strings;

namespace App.Sockets
{
    public sealed class JsRuntimeException : JsErrorException
    {
        public JsRuntimeException(JsErrorCode error) : this(error, StringTable.GetString111())
        {
        }

        public JsRuntimeException(JsErrorCode error, string message) : base(error, message)
        {
        }

        private JsRuntimeException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
