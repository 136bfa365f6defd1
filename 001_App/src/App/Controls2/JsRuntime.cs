/*
 * Wraps a native runtime handle: Create makes one, properties read or set its memory usage, memory
 * limit and execution state, GetContext returns a context from it, and Dispose releases it. Each
 * native call's status goes through EngineApi.ThrowIfError.
 */
using System;

namespace App.Controls2
{
    public struct JsRuntime : IDisposable
    {
        /// <summary>
        /// Not readonly, because Dispose clears it after the runtime is released.
        /// </summary>
        private IntPtr _ptr;

        public bool IsValid
        {
            get
            {
                return _ptr != IntPtr.Zero;
            }
        }

        public UIntPtr MemoryUsage
        {
            get
            {
                UIntPtr usage;
                EngineApi.ThrowIfError(EngineApi.JsGetRuntimeMemoryUsage(this, out usage));
                return usage;
            }
        }

        public UIntPtr MemoryLimit
        {
            get
            {
                UIntPtr limit;
                EngineApi.ThrowIfError(EngineApi.JsGetRuntimeMemoryLimit(this, out limit));
                return limit;
            }
            set
            {
                EngineApi.ThrowIfError(EngineApi.JsSetRuntimeMemoryLimit(this, value));
            }
        }

        /// <summary>
        /// Gets whether or not the script engine is disabled.
        /// </summary>
        public bool Disabled
        {
            get
            {
                bool disabled;
                EngineApi.ThrowIfError(EngineApi.JsIsRuntimeExecutionDisabled(this, out disabled));
                return disabled;
            }
            // true calls JsDisableRuntimeExecution and false calls JsEnableRuntimeExecution.
            set
            {
                EngineApi.ThrowIfError(value ? EngineApi.JsDisableRuntimeExecution(this) : EngineApi.JsEnableRuntimeExecution(this));
            }
        }

        public static JsRuntime Create(ContextFlags flags, ThreadServiceOption option, ContextHost host)
        {
            JsRuntime ret;
            EngineApi.ThrowIfError(EngineApi.JsCreateRuntime(flags, host, out ret));
            return ret;
        }

        public static JsRuntime Create(ContextFlags flags, ThreadServiceOption option)
        {
            return Create(flags, option, null);
        }

        /// <summary>
        /// Uses ContextFlags.None, ThreadServiceOption.Default and no host.
        /// </summary>
        public static JsRuntime Create()
        {
            return Create(ContextFlags.None, ThreadServiceOption.Default, null);
        }

        /// <summary>
        /// Releases only a valid handle and then zeroes it, so a second Dispose on the same
        /// variable does nothing; if the native call throws, the handle is not cleared. Other
        /// copies of the struct keep their own pointer and still report IsValid.
        /// </summary>
        public void Dispose()
        {
            if(IsValid)
            {
                EngineApi.ThrowIfError(EngineApi.JsDisposeRuntime(this));
            }

            _ptr = IntPtr.Zero;
        }

        /// <summary>
        /// Runs a full garbage collection cycle.
        /// </summary>
        public void CollectGarbage()
        {
            EngineApi.ThrowIfError(EngineApi.JsCollectGarbage(this));
        }

        public void SetBeforeCollectCallback(IntPtr callbackState, BeforeCollectCallback callback)
        {
            EngineApi.ThrowIfError(EngineApi.JsSetRuntimeBeforeCollectCallback(this, callbackState, callback));
        }

        public void SetMemoryAllocationCallback(IntPtr callbackState, MemoryAllocationCallback callback)
        {
            EngineApi.ThrowIfError(EngineApi.JsSetRuntimeMemoryAllocationCallback(this, callbackState, callback));
        }

        public JsContext GetContext()
        {
            JsContext context;
            EngineApi.ThrowIfError(EngineApi.JsGetRuntimeContext(this, out context));
            return context;
        }
    }
}
