/*
 * A JsErrorException subtype with no extra state, so catch blocks can tell this error kind apart
 * by type; its default message is StringTable.GetString111.
 */
using System;
using App.Controls2;
using App.Strings;

namespace App.Sockets
{
    public sealed class JsEngineException : JsErrorException
    {
        public JsEngineException(JsErrorCode error) : this(error, StringTable.GetString111())
        {
        }

        public JsEngineException(JsErrorCode error, string message) : base(error, message)
        {
        }

        private JsEngineException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
