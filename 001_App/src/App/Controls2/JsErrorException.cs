/*
 * Base exception for engine failures; it carries the JsErrorCode the caller supplies and takes its
 * default message from StringTable.GetString111.
 */
using System;
using App.Strings;

namespace App.Controls2
{
    public class JsErrorException : Exception
    {
        private readonly JsErrorCode _errorCode;

        public JsErrorException(JsErrorCode errorCode) : this(errorCode, StringTable.GetString111())
        {
        }

        public JsErrorException(JsErrorCode errorCode, string message) : base(message)
        {
           _errorCode = errorCode;
        }

        /// <summary>
        /// Takes the code from Exception.HResult cast to JsErrorCode, and only when message is
        /// non-null; otherwise ErrorCode keeps its default.
        /// </summary>
        protected JsErrorException(string message, Exception innerException) : base(message, innerException)
        {
            if(message != null)
            {
                _errorCode = (JsErrorCode)HResult;
            }
        }

        public JsErrorCode ErrorCode
        {
            get
            {
                return _errorCode;
            }
        }
    }
}
