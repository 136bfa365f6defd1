/*
 * Status codes, value types, runtime options and callback shapes of the script engine the Js*
 * wrapper structs call through EngineApi.
 */
using System;

namespace App.Controls2
{
    /// <summary>
    /// Grouped by category: usage errors from 0x10000, engine errors from 0x20000, script errors
    /// from 0x30000, fatal errors from 0x40000.
    /// </summary>
    public enum JsErrorCode : uint
    {
        NoError = 0,
        CategoryUsage = 0x10000,
        InvalidArgument,
        NullArgument,
        NoCurrentContext,
        InExceptionState,
        NotImplemented,
        WrongThread,
        RuntimeInUse,
        BadSerializedScript,
        InDisabledState,
        CannotDisableExecution,
        HeapEnumInProgress,
        ArgumentNotObject,
        CategoryEngine = 0x20000,
        OutOfMemory,
        CategoryScript = 0x30000,
        ScriptException,
        ScriptCompile,
        ScriptTerminated,
        ScriptEvalDisabled,
        CategoryFatal = 0x40000,
        Fatal
    }

    public enum JsValueType
    {
        Undefined = 0,
        Null = 1,
        Number = 2,
        String = 3,
        Boolean = 4,
        Object = 5,
        Function = 6,
        Error = 7,
        Array = 8
    }

    [Flags]
    public enum ContextFlags
    {
        None = 0,
        DisableBackgroundWork = 0x1,
        AllowScriptInterrupt = 0x2,
        EnableIdleProcessing = 0x4,
        DisableNativeCodeGeneration = 0x8,
        DisableEval = 0x10
    }

    public enum ThreadServiceOption
    {
        Default = 0
    }

    /// <summary>
    /// Runs the engine's background work item; the runtime does the work itself when no host is
    /// given.
    /// </summary>
    public delegate bool ContextHost(IntPtr callback, IntPtr callbackState);

    public delegate void BeforeCollectCallback(IntPtr callbackState);

    public delegate bool MemoryAllocationCallback(IntPtr callbackState, int allocationEvent, UIntPtr allocationSize);

    /// <summary>
    /// Called with the external data of an object made by JsValue.CreateFunction once the object is
    /// collected.
    /// </summary>
    public delegate void NativeCallback(IntPtr data);

    /// <summary>
    /// A C# function a script calls; arguments[0] is the script's this value.
    /// </summary>
    public delegate JsValue ExternalBuffer(JsValue callee, bool isConstructCall, JsValue[] arguments, ushort argumentCount, IntPtr callbackState);
}
