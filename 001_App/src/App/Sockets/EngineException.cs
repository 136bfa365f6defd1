/*
 * Engine failure that keeps a JsValue next to the error code and exposes it through Error; its
 * default message comes from StringTable.StringAt886.
 */
using System;
using App.Controls2;
using App.Strings;

namespace App.Sockets
{
    public sealed class EngineException : JsErrorException
    {
        private readonly JsValue _error;

        public EngineException(JsErrorCode errorCode, JsValue error) : this(errorCode, error, StringTable.StringAt886())
        {
        }

        public EngineException(JsErrorCode errorCode, JsValue error, string message) : base(errorCode, message)
        {
            _error = error;
        }

        /// <summary>
        /// Error keeps its default here, a zero JsValue handle whose IsValid is false.
        /// </summary>
        private EngineException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public JsValue Error
        {
            get
            {
                return _error;
            }
        }
    }
}
