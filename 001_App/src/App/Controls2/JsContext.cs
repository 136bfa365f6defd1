/*
 * Wraps a native engine context handle in a value type and exposes engine-wide calls as static
 * members: get and set the current context, query exceptions and errors, run, parse and serialize
 * scripts, and create and release values. Every member forwards to EngineApi and passes the
 * returned status to EngineApi.ThrowIfError before returning the out value. ContextScope switches
 * the current context for the life of a using block and then puts the previous context back.
 */
using System;

namespace App.Controls2
{
    /// <summary>
    /// Holds only the pointer, so every copy refers to the same native context.
    /// </summary>
    public struct JsContext
    {
        private readonly IntPtr _ptr;

        internal JsContext(IntPtr value)
        {
            _ptr = value;
        }

        /// <summary>
        /// A zero handle; IsValid is false for it and for default(JsContext).
        /// </summary>
        public static JsContext Invalid
        {
            get { return new JsContext(IntPtr.Zero); }
        }

        /// <summary>
        /// Retrieves or sets the current context.
        /// </summary>
        public static JsContext Current
        {
            get
            {
                JsContext ret;
                EngineApi.ThrowIfError(EngineApi.JsGetCurrentContext(out ret));
                return ret;
            }
            set
            {
                EngineApi.ThrowIfError(EngineApi.JsSetCurrentContext(value));
            }
        }

        public static bool HasException
        {
            get
            {
                bool ret;
                EngineApi.ThrowIfError(EngineApi.JsHasException(out ret));
                return ret;
            }
        }

        public JsRuntime Runtime
        {
            get
            {
                JsRuntime ret;
                EngineApi.ThrowIfError(EngineApi.JsGetRuntime(this, out ret));
                return ret;
            }
        }

        public bool IsValid
        {
            get { return _ptr != IntPtr.Zero; }
        }

        public static uint GetLastError()
        {
            uint ret;
            EngineApi.ThrowIfError(EngineApi.JsGetLastError(out ret));
            return ret;
        }

        public static JsValue RunScript(string script, JsSourceContext sourceContext, string sourceName)
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsRunScript(script, sourceContext, sourceName, out ret));
            return ret;
        }

        public static JsValue RunSerializedScript(string script, byte[] buffer, JsSourceContext sourceContext, string sourceName)
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsRunSerializedScript(script, buffer, sourceContext, sourceName, out ret));
            return ret;
        }

        /// <summary>
        /// Uses JsSourceContext.None and an empty source name.
        /// </summary>
        public static JsValue RunScript(string script)
        {
            return RunScript(script, JsSourceContext.None, string.Empty);
        }

        public static JsValue RunSerializedScript(string script, byte[] buffer)
        {
            return RunSerializedScript(script, buffer, JsSourceContext.None, string.Empty);
        }

        public static JsValue ParseScript(string script, JsSourceContext sourceContext, string sourceName)
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsParseScript(script, sourceContext, sourceName, out ret));
            return ret;
        }

        public static JsValue ParseSerializedScript(string script, byte[] buffer, JsSourceContext sourceContext, string sourceName)
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsParseSerializedScript(script, buffer, sourceContext, sourceName, out ret));
            return ret;
        }

        public static JsValue ParseScript(string script)
        {
            return ParseScript(script, JsSourceContext.None, string.Empty);
        }

        public static JsValue ParseSerializedScript(string script, byte[] buffer)
        {
            return ParseSerializedScript(script, buffer, JsSourceContext.None, string.Empty);
        }

        /// <summary>
        /// bufferSize starts as buffer.Length, and the method returns the value the native call
        /// writes back into it; a null buffer throws NullReferenceException before the native call.
        /// </summary>
        public static ulong SerializeScript(string script, byte[] buffer)
        {
            ulong bufferSize = (ulong)buffer.Length;
            EngineApi.ThrowIfError(EngineApi.JsSerializeScript(script, buffer, ref bufferSize));
            return bufferSize;
        }

        public static JsValue CreateEmptyValue()
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsCreateEmptyValue(out ret));
            return ret;
        }

        /// <summary>
        /// Hands the value to JsReleaseValue; JsValue.AddRef is the wrapper for the opposite
        /// JsAddRef call.
        /// </summary>
        public static void ReleaseValue(JsValue value)
        {
            EngineApi.ThrowIfError(EngineApi.JsReleaseValue(value));
        }

        public uint GetContextIndex()
        {
            uint ret;
            EngineApi.ThrowIfError(EngineApi.JsGetContextIndex(this, out ret));
            return ret;
        }

        public uint GetContextId()
        {
            uint ret;
            EngineApi.ThrowIfError(EngineApi.JsGetContextId(this, out ret));
            return ret;
        }

        /// <summary>
        /// Makes a context current for its lifetime and restores the previous one on dispose.
        /// </summary>
        public struct ContextScope : IDisposable
        {
            /// <summary>
            /// The current context at construction, which Dispose restores.
            /// </summary>
            private readonly JsContext _previousContext;
            /// <summary>
            /// Makes Dispose restore only once; a copy of the struct carries its own flag, so
            /// dispose the scope through a single variable, as a using statement does.
            /// </summary>
            private bool _disposed;

            /// <summary>
            /// Current is read before the new context is set, so nested scopes unwind correctly
            /// when disposed innermost first.
            /// </summary>
            public ContextScope(JsContext context)
            {
                _disposed = false;
                _previousContext = JsContext.Current;
                JsContext.Current = context;
            }

            /// <summary>
            /// A default(ContextScope) holds a zero previous context, so disposing one sets Current
            /// to that invalid handle.
            /// </summary>
            public void Dispose()
            {
                if (!_disposed)
                {
                    JsContext.Current = _previousContext;
                    _disposed = true;
                }
            }
        }
    }
}
