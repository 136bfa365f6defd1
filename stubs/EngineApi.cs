/*
 * STAND-IN for the native JavaScript engine API that the Js* wrapper structs and ScriptSession call
 * (the native engine can't be had here). It does the work with the Jint package: one Jint Engine per
 * context, handles are 1-based indexes into a table of engine objects, and every call returns a
 * JsErrorCode that ThrowIfError turns into the wrapper's exceptions.
 * Names follow how the wrapper uses them: JsParseScript and JsRunScript both run the script,
 * JsCreateError makes a function from a C# callback, JsUIntToNumber makes an array of that length,
 * JsSetPrototypeOf and JsInstanceOf set and get an indexed element.
 * Not done: no bytecode (serializing keeps the source text), handles live until released or until
 * their runtime is disposed, and finalize and allocation callbacks are kept but never called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using App.Sockets;
using Jint;
using Jint.Native;
using Jint.Native.Object;
using Jint.Runtime;
using Jint.Runtime.Interop;
using JintValue = Jint.Native.JsValue;

namespace App.Controls2
{
    public static class EngineApi
    {
        private sealed class Runtime
        {
            public ContextFlags Flags;
            public ulong MemoryLimit = ulong.MaxValue;
            public bool Disabled;
            public BeforeCollectCallback BeforeCollect;
            public IntPtr BeforeCollectState;
            public MemoryAllocationCallback Allocation;
            public List<Context> Contexts = new List<Context>();
        }

        private sealed class Context
        {
            public Runtime Runtime;
            public Engine Engine;
        }

        private sealed class ExternalData
        {
            public IntPtr Data;
        }

        private static readonly object Lock = new object();
        private static readonly List<object> Handles = new List<object>();
        private static readonly Dictionary<object, int> HandleOf = new Dictionary<object, int>();
        private static readonly Stack<int> FreeSlots = new Stack<int>();
        private static readonly Dictionary<int, int> RefCounts = new Dictionary<int, int>();
        private static readonly ConditionalWeakTable<ObjectInstance, ExternalData> External = new ConditionalWeakTable<ObjectInstance, ExternalData>();

        [ThreadStatic] private static Context current;
        [ThreadStatic] private static JintValue exception;
        [ThreadStatic] private static GCHandle pinned;
        private static JsErrorCode lastError;

        // ---- handles ----

        private static unsafe T ToHandle<T>(object target) where T : unmanaged
        {
            IntPtr ptr = IntPtr.Zero;
            if (target != null)
            {
                lock (Lock)
                {
                    int index;
                    if (!HandleOf.TryGetValue(target, out index))
                    {
                        if (FreeSlots.Count > 0)
                        {
                            index = FreeSlots.Pop();
                            Handles[index] = target;
                        }
                        else
                        {
                            Handles.Add(target);
                            index = Handles.Count - 1;
                        }
                        HandleOf[target] = index;
                    }
                    ptr = new IntPtr(index + 1);
                }
            }
            return *(T*)&ptr;
        }

        private static unsafe int IndexOf<T>(T handle) where T : unmanaged
        {
            return (int)*(IntPtr*)&handle - 1;
        }

        private static unsafe TObject Resolve<T, TObject>(T handle) where T : unmanaged where TObject : class
        {
            int index = IndexOf(handle);
            lock (Lock)
            {
                return index >= 0 && index < Handles.Count ? Handles[index] as TObject : null;
            }
        }

        private static void Free(object target)
        {
            int index;
            if (target != null && HandleOf.TryGetValue(target, out index))
            {
                HandleOf.Remove(target);
                Handles[index] = null;
                FreeSlots.Push(index);
                RefCounts.Remove(index);
            }
        }

        private static JintValue V(JsValue value)
        {
            return Resolve<JsValue, JintValue>(value);
        }

        private static JsValue H(JintValue value)
        {
            return ToHandle<JsValue>(value);
        }

        private static string P(JsPropertyId id)
        {
            return Resolve<JsPropertyId, string>(id);
        }

        private static Engine CurrentEngine
        {
            get { return current != null ? current.Engine : null; }
        }

        /// <summary>
        /// Runs one engine operation: no context or a stale handle is a usage error, a thrown script
        /// value becomes the pending exception.
        /// </summary>
        private static JsErrorCode Run(Func<JsErrorCode> operation)
        {
            if (current == null)
            {
                return JsErrorCode.NoCurrentContext;
            }
            if (exception != null)
            {
                return JsErrorCode.InExceptionState;
            }
            if (current.Runtime.Disabled)
            {
                return JsErrorCode.InDisabledState;
            }
            try
            {
                return operation();
            }
            catch (JavaScriptException ex)
            {
                exception = ex.Error;
                return JsErrorCode.ScriptException;
            }
            catch (ExecutionCanceledException)
            {
                return JsErrorCode.ScriptTerminated;
            }
            catch (MemoryLimitExceededException)
            {
                return JsErrorCode.OutOfMemory;
            }
            catch (JintException ex)
            {
                exception = JsString.Create(ex.Message);
                return JsErrorCode.ScriptException;
            }
        }

        private static JsErrorCode Value(JsValue value, Func<JintValue, JsErrorCode> operation)
        {
            return Run(() =>
            {
                JintValue target = V(value);
                return target == null ? JsErrorCode.InvalidArgument : operation(target);
            });
        }

        private static JsErrorCode WithObject(JsValue value, Func<ObjectInstance, JsErrorCode> operation)
        {
            return Value(value, target => target is ObjectInstance ? operation((ObjectInstance)target) : JsErrorCode.ArgumentNotObject);
        }

        private static JsErrorCode Make(out JsValue result, Func<JintValue> create)
        {
            JsValue made = JsValue.Invalid;
            JsErrorCode code = Run(() =>
            {
                made = H(create());
                return JsErrorCode.NoError;
            });
            result = made;
            return code;
        }

        /// <summary>
        /// Reads something from a value; a value accepts refuses is an invalid argument.
        /// </summary>
        private static JsErrorCode Read<T>(JsValue value, Func<JintValue, bool> accepts, Func<JintValue, T> read, out T result)
        {
            T found = default(T);
            JsErrorCode code = Value(value, target =>
            {
                if (!accepts(target))
                {
                    return JsErrorCode.InvalidArgument;
                }
                found = read(target);
                return JsErrorCode.NoError;
            });
            result = found;
            return code;
        }

        private static JsErrorCode ReadObject<T>(JsValue value, Func<ObjectInstance, T> read, out T result)
        {
            T found = default(T);
            JsErrorCode code = WithObject(value, target =>
            {
                found = read(target);
                return JsErrorCode.NoError;
            });
            result = found;
            return code;
        }

        private static JsErrorCode WithRuntime(JsRuntime runtime, Action<Runtime> action)
        {
            Runtime owner = Resolve<JsRuntime, Runtime>(runtime);
            if (owner == null)
            {
                return JsErrorCode.InvalidArgument;
            }
            action(owner);
            return JsErrorCode.NoError;
        }

        private static JsErrorCode WithContext(JsContext context, Action<Context> action)
        {
            Context target = Resolve<JsContext, Context>(context);
            if (target == null)
            {
                return JsErrorCode.InvalidArgument;
            }
            action(target);
            return JsErrorCode.NoError;
        }

        // ---- errors ----

        /// <summary>
        /// Usage errors throw JsArgumentException, engine errors JsEngineException, script errors
        /// EngineException carrying the thrown value (the pending exception is cleared), anything
        /// else JsRuntimeException.
        /// </summary>
        public static void ThrowIfError(JsErrorCode error)
        {
            if (error == JsErrorCode.NoError)
            {
                return;
            }
            lastError = error;
            switch ((JsErrorCode)((uint)error & 0xFFFF0000))
            {
                case JsErrorCode.CategoryUsage:
                    throw new JsArgumentException(error);
                case JsErrorCode.CategoryEngine:
                    throw new JsEngineException(error);
                case JsErrorCode.CategoryScript:
                    JintValue thrown = exception ?? JintValue.Undefined;
                    exception = null;
                    throw new EngineException(error, H(thrown));
                default:
                    throw new JsRuntimeException(error);
            }
        }

        // ---- runtime ----

        public static JsErrorCode JsCreateRuntime(ContextFlags flags, ContextHost host, out JsRuntime runtime)
        {
            runtime = ToHandle<JsRuntime>(new Runtime { Flags = flags });
            return JsErrorCode.NoError;
        }


        /// <summary>
        /// Creates a new context (a fresh Jint engine) in the runtime.
        /// </summary>
        public static JsErrorCode JsGetRuntimeContext(JsRuntime runtime, out JsContext context)
        {
            Context created = null;
            JsErrorCode code = WithRuntime(runtime, owner =>
            {
                ulong limit = owner.MemoryLimit;
                created = new Context { Runtime = owner, Engine = new Engine(options => { if (limit != ulong.MaxValue) options.LimitMemory((long)limit); }) };
                owner.Contexts.Add(created);
            });
            context = ToHandle<JsContext>(created);
            return code;
        }


        public static JsErrorCode JsDisposeRuntime(JsRuntime runtime)
        {
            return WithRuntime(runtime, owner =>
            {
                lock (Lock)
                {
                    foreach (Context context in owner.Contexts)
                    {
                        if (current == context)
                        {
                            current = null;
                        }
                        Free(context);
                        context.Engine.Dispose();
                    }
                    Free(owner);
                }
            });
        }

        /// <summary>
        /// The process's managed memory: Jint keeps no count per runtime.
        /// </summary>
        public static JsErrorCode JsGetRuntimeMemoryUsage(JsRuntime runtime, out UIntPtr usage)
        {
            usage = new UIntPtr((ulong)GC.GetTotalMemory(false));
            return WithRuntime(runtime, owner => { });
        }

        public static JsErrorCode JsGetRuntimeMemoryLimit(JsRuntime runtime, out UIntPtr limit)
        {
            ulong found = 0;
            JsErrorCode code = WithRuntime(runtime, owner => found = owner.MemoryLimit);
            limit = new UIntPtr(found);
            return code;
        }

        /// <summary>
        /// Applies to contexts created afterwards.
        /// </summary>
        public static JsErrorCode JsSetRuntimeMemoryLimit(JsRuntime runtime, UIntPtr limit)
        {
            return WithRuntime(runtime, owner => owner.MemoryLimit = limit.ToUInt64());
        }

        public static JsErrorCode JsIsRuntimeExecutionDisabled(JsRuntime runtime, out bool disabled)
        {
            bool found = false;
            JsErrorCode code = WithRuntime(runtime, owner => found = owner.Disabled);
            disabled = found;
            return code;
        }

        /// <summary>
        /// Refuses new script calls in the runtime's contexts until enabled again.
        /// </summary>
        public static JsErrorCode JsDisableRuntimeExecution(JsRuntime runtime)
        {
            return WithRuntime(runtime, owner => owner.Disabled = true);
        }

        public static JsErrorCode JsEnableRuntimeExecution(JsRuntime runtime)
        {
            return WithRuntime(runtime, owner => owner.Disabled = false);
        }

        public static JsErrorCode JsCollectGarbage(JsRuntime runtime)
        {
            return WithRuntime(runtime, owner =>
            {
                if (owner.BeforeCollect != null)
                {
                    owner.BeforeCollect(owner.BeforeCollectState);
                }
                GC.Collect();
            });
        }

        public static JsErrorCode JsSetRuntimeBeforeCollectCallback(JsRuntime runtime, IntPtr callbackState, BeforeCollectCallback callback)
        {
            return WithRuntime(runtime, owner =>
            {
                owner.BeforeCollect = callback;
                owner.BeforeCollectState = callbackState;
            });
        }

        public static JsErrorCode JsSetRuntimeMemoryAllocationCallback(JsRuntime runtime, IntPtr callbackState, MemoryAllocationCallback callback)
        {
            return WithRuntime(runtime, owner => owner.Allocation = callback);
        }

        // ---- context ----

        public static JsErrorCode JsGetCurrentContext(out JsContext context)
        {
            context = ToHandle<JsContext>(current);
            return JsErrorCode.NoError;
        }

        /// <summary>
        /// The invalid handle clears the current context.
        /// </summary>
        public static JsErrorCode JsSetCurrentContext(JsContext context)
        {
            if (!context.IsValid)
            {
                current = null;
                return JsErrorCode.NoError;
            }
            return WithContext(context, target => current = target);
        }


        public static JsErrorCode JsGetRuntime(JsContext context, out JsRuntime runtime)
        {
            Runtime found = null;
            JsErrorCode code = WithContext(context, target => found = target.Runtime);
            runtime = ToHandle<JsRuntime>(found);
            return code;
        }

        public static JsErrorCode JsGetContextIndex(JsContext context, out uint index)
        {
            uint found = 0;
            JsErrorCode code = WithContext(context, target => found = (uint)target.Runtime.Contexts.IndexOf(target));
            index = found;
            return code;
        }

        public static JsErrorCode JsGetContextId(JsContext context, out uint id)
        {
            id = (uint)(IndexOf(context) + 1);
            return WithContext(context, target => { });
        }

        public static JsErrorCode JsHasException(out bool hasException)
        {
            hasException = exception != null;
            return current == null ? JsErrorCode.NoCurrentContext : JsErrorCode.NoError;
        }

        /// <summary>
        /// The last failure ThrowIfError was given.
        /// </summary>
        public static JsErrorCode JsGetLastError(out uint error)
        {
            error = (uint)lastError;
            return JsErrorCode.NoError;
        }

        public static JsErrorCode JsRunScript(string script, JsSourceContext sourceContext, string sourceUrl, out JsValue result)
        {
            return Make(out result, () => CurrentEngine.Evaluate(script, sourceUrl));
        }

        public static JsErrorCode JsParseScript(string script, JsSourceContext sourceContext, string sourceUrl, out JsValue result)
        {
            return JsRunScript(script, sourceContext, sourceUrl, out result);
        }

        public static JsErrorCode JsRunSerializedScript(string script, byte[] buffer, JsSourceContext sourceContext, string sourceUrl, out JsValue result)
        {
            return JsRunScript(script, sourceContext, sourceUrl, out result);
        }

        public static JsErrorCode JsParseSerializedScript(string script, byte[] buffer, JsSourceContext sourceContext, string sourceUrl, out JsValue result)
        {
            return JsRunScript(script, sourceContext, sourceUrl, out result);
        }

        /// <summary>
        /// Checks the syntax and stores the UTF-16 source; bufferSize gets the size needed, and the
        /// buffer is only written when it is large enough.
        /// </summary>
        public static JsErrorCode JsSerializeScript(string script, byte[] buffer, ref ulong bufferSize)
        {
            byte[] bytes = System.Text.Encoding.Unicode.GetBytes(script);
            JsErrorCode code = Run(() =>
            {
                Engine.PrepareScript(script);
                return JsErrorCode.NoError;
            });
            if (code == JsErrorCode.NoError && buffer != null && (ulong)buffer.Length >= (ulong)bytes.Length && bufferSize >= (ulong)bytes.Length)
            {
                Array.Copy(bytes, buffer, bytes.Length);
            }
            bufferSize = (ulong)bytes.Length;
            return code;
        }

        public static JsErrorCode JsCreateEmptyValue(out JsValue value)
        {
            return JsCreateObject(out value);
        }

        public static JsErrorCode JsAddRef(JsValue value)
        {
            lock (Lock)
            {
                if (V(value) == null)
                {
                    return JsErrorCode.InvalidArgument;
                }
                int count;
                RefCounts.TryGetValue(IndexOf(value), out count);
                RefCounts[IndexOf(value)] = count + 1;
            }
            return JsErrorCode.NoError;
        }

        /// <summary>
        /// Drops the handle once every AddRef is matched.
        /// </summary>
        public static JsErrorCode JsReleaseValue(JsValue value)
        {
            lock (Lock)
            {
                JintValue target = V(value);
                if (target == null)
                {
                    return JsErrorCode.InvalidArgument;
                }
                int count;
                RefCounts.TryGetValue(IndexOf(value), out count);
                if (count > 1)
                {
                    RefCounts[IndexOf(value)] = count - 1;
                }
                else
                {
                    Free(target);
                }
            }
            return JsErrorCode.NoError;
        }

        // ---- property ids ----

        public static JsErrorCode JsGetPropertyIdFromName(string name, out JsPropertyId id)
        {
            id = ToHandle<JsPropertyId>(name);
            return name == null ? JsErrorCode.NullArgument : JsErrorCode.NoError;
        }

        public static JsErrorCode JsGetPropertyNameFromId(JsPropertyId id, out string name)
        {
            name = P(id);
            return name == null ? JsErrorCode.InvalidArgument : JsErrorCode.NoError;
        }

        private static JintValue Key(JsPropertyId id)
        {
            string name = P(id);
            return name != null ? JsString.Create(name) : null;
        }

        // ---- singletons and value creation ----

        public static JsErrorCode JsGetUndefinedValue(out JsValue value)
        {
            return Make(out value, () => JintValue.Undefined);
        }

        public static JsErrorCode JsGetNullValue(out JsValue value)
        {
            return Make(out value, () => JintValue.Null);
        }

        public static JsErrorCode JsGetTrueValue(out JsValue value)
        {
            return Make(out value, () => JsBoolean.True);
        }

        public static JsErrorCode JsGetFalseValue(out JsValue value)
        {
            return Make(out value, () => JsBoolean.False);
        }

        public static JsErrorCode JsGetGlobalObject(out JsValue value)
        {
            return Make(out value, () => CurrentEngine.Global);
        }


        public static JsErrorCode JsBoolToBoolean(bool value, out JsValue result)
        {
            return Make(out result, () => value ? JsBoolean.True : JsBoolean.False);
        }

        public static JsErrorCode JsDoubleToNumber(double value, out JsValue result)
        {
            return Make(out result, () => JsNumber.Create(value));
        }

        public static JsErrorCode JsIntToNumber(int value, out JsValue result)
        {
            return Make(out result, () => JsNumber.Create(value));
        }

        public static JsErrorCode JsUIntToNumber(uint length, out JsValue result)
        {
            return Make(out result, () => new JsArray(CurrentEngine, length, length));
        }

        public static JsErrorCode JsPointerToString(string value, UIntPtr length, out JsValue result)
        {
            return Make(out result, () => JsString.Create(value.Substring(0, (int)length.ToUInt32())));
        }

        public static JsErrorCode JsCreateObject(out JsValue result)
        {
            return Make(out result, () => new JsObject(CurrentEngine));
        }

        /// <summary>
        /// An object holding callbackState as its external data.
        /// </summary>
        public static JsErrorCode JsCreateFunction(IntPtr callbackState, NativeCallback finalize, out JsValue result)
        {
            return Make(out result, () =>
            {
                JsObject created = new JsObject(CurrentEngine);
                External.Add(created, new ExternalData { Data = callbackState });
                return created;
            });
        }

        /// <summary>
        /// A script function named after the callback's method that passes this and the arguments
        /// to it; a C# exception thrown by the callback is thrown in the script as an Error.
        /// </summary>
        public static JsErrorCode JsCreateError(ExternalBuffer callback, IntPtr callbackState, out JsValue result)
        {
            return Make(out result, () =>
            {
                Engine engine = CurrentEngine;
                return new ClrFunction(engine, callback.Method.Name, (self, arguments) =>
                {
                    JsValue[] handles = new[] { H(self) }.Concat(arguments.Select(H)).ToArray();
                    try
                    {
                        return V(callback(H(JintValue.Undefined), false, handles, (ushort)handles.Length, callbackState)) ?? JintValue.Undefined;
                    }
                    catch (Exception ex)
                    {
                        throw new JavaScriptException(engine.Intrinsics.Error, (ex.InnerException ?? ex).Message);
                    }
                });
            });
        }

        // ---- reading values ----

        public static JsErrorCode JsGetValueType(JsValue value, out JsValueType type)
        {
            return Read(value, target => true, target =>
                target.IsUndefined() ? JsValueType.Undefined : target.IsNull() ? JsValueType.Null
                : target.IsNumber() ? JsValueType.Number : target.IsString() ? JsValueType.String
                : target.IsBoolean() ? JsValueType.Boolean : target.IsArray() ? JsValueType.Array
                : target is Jint.Native.Function.Function ? JsValueType.Function
                : target is Jint.Native.Error.ErrorInstance ? JsValueType.Error : JsValueType.Object, out type);
        }

        public static JsErrorCode JsGetStringLength(JsValue value, out int length)
        {
            return Read(value, target => target.IsString(), target => target.AsString().Length, out length);
        }

        /// <summary>
        /// The returned buffer stays valid until the next call on the same thread.
        /// </summary>
        public static JsErrorCode JsStringToPointer(JsValue value, out IntPtr buffer, out UIntPtr length)
        {
            string text;
            JsErrorCode code = Read(value, target => target.IsString(), target => target.AsString(), out text);
            if (pinned.IsAllocated)
            {
                pinned.Free();
            }
            buffer = IntPtr.Zero;
            length = UIntPtr.Zero;
            if (text != null)
            {
                pinned = GCHandle.Alloc(text, GCHandleType.Pinned);
                buffer = pinned.AddrOfPinnedObject();
                length = new UIntPtr((uint)text.Length);
            }
            return code;
        }

        public static JsErrorCode JsBooleanToBool(JsValue value, out bool result)
        {
            return Read(value, target => target.IsBoolean(), target => target.AsBoolean(), out result);
        }

        public static JsErrorCode JsNumberToDouble(JsValue value, out double result)
        {
            return Read(value, target => target.IsNumber(), target => target.AsNumber(), out result);
        }

        public static JsErrorCode JsNumberToUInt(JsValue value, out uint result)
        {
            return Read(value, target => target.IsNumber(), TypeConverter.ToUint32, out result);
        }

        public static JsErrorCode JsGetUIntValue(JsValue value, out uint result)
        {
            return JsNumberToUInt(value, out result);
        }

        // ---- conversions ----

        private static JsErrorCode Conversion(JsValue value, out JsValue result, Func<JintValue, JintValue> convert)
        {
            return Read(value, target => true, target => H(convert(target)), out result);
        }

        public static JsErrorCode JsConvertValueToObject(JsValue value, out JsValue result)
        {
            return Conversion(value, out result, target => CurrentEngine.Call(CurrentEngine.Intrinsics.Object, JintValue.Undefined, new[] { target }));
        }

        public static JsErrorCode JsConvertValueToNumber(JsValue value, out JsValue result)
        {
            return Conversion(value, out result, target => JsNumber.Create(TypeConverter.ToNumber(target)));
        }

        public static JsErrorCode JsConvertValueToString(JsValue value, out JsValue result)
        {
            return Conversion(value, out result, target => JsString.Create(TypeConverter.ToString(target)));
        }

        public static JsErrorCode JsConvertValueToBoolean(JsValue value, out JsValue result)
        {
            return Conversion(value, out result, target => TypeConverter.ToBoolean(target) ? JsBoolean.True : JsBoolean.False);
        }

        public static JsErrorCode JsConvertValueToPrimitive(JsValue value, out JsValue result)
        {
            return Conversion(value, out result, target => TypeConverter.ToPrimitive(target));
        }

        public static JsErrorCode JsConvertValueToPropertyKey(JsValue value, out JsValue result)
        {
            return Conversion(value, out result, TypeConverter.ToPropertyKey);
        }

        public static JsErrorCode JsValueToObject(JsValue value, out JsValue result)
        {
            return JsConvertValueToObject(value, out result);
        }

        public static JsErrorCode JsValueToNumber(JsValue value, out JsValue result)
        {
            return JsConvertValueToNumber(value, out result);
        }

        public static JsErrorCode JsValueToString(JsValue value, out JsValue result)
        {
            return JsConvertValueToString(value, out result);
        }

        public static JsErrorCode JsValueToBoolean(JsValue value, out JsValue result)
        {
            return JsConvertValueToBoolean(value, out result);
        }

        // ---- objects ----

        public static JsErrorCode JsGetPrototype(JsValue value, out JsValue prototype)
        {
            return ReadObject(value, target => H((JintValue)target.Prototype ?? JintValue.Null), out prototype);
        }

        public static JsErrorCode JsSetPrototype(JsValue value, JsValue prototype)
        {
            return WithObject(value, target =>
            {
                JintValue proto = V(prototype);
                if (proto == null || !(proto is ObjectInstance || proto.IsNull()))
                {
                    return JsErrorCode.InvalidArgument;
                }
                target.Prototype = proto as ObjectInstance;
                return JsErrorCode.NoError;
            });
        }

        public static JsErrorCode JsGetExtensionAllowed(JsValue value, out bool allowed)
        {
            return ReadObject(value, target => target.Extensible, out allowed);
        }

        public static JsErrorCode JsHasExternalData(JsValue value, out bool has)
        {
            ExternalData data;
            return ReadObject(value, target => External.TryGetValue(target, out data), out has);
        }

        public static JsErrorCode JsGetExternalData(JsValue value, out IntPtr data)
        {
            ExternalData stored;
            return ReadObject(value, target => External.TryGetValue(target, out stored) ? stored.Data : IntPtr.Zero, out data);
        }

        public static JsErrorCode JsSetExternalData(JsValue value, IntPtr data)
        {
            IntPtr ignored;
            return ReadObject(value, target => External.GetOrCreateValue(target).Data = data, out ignored);
        }

        private static JsErrorCode Get(JsValue value, JintValue key, out JsValue result)
        {
            return ReadObject(value, target => H(key != null ? target.Get(key) : JintValue.Undefined), out result);
        }

        private static JsErrorCode Set(JsValue value, JintValue key, JsValue item, bool useStrictRules = true)
        {
            return WithObject(value, target =>
            {
                JintValue stored = V(item);
                if (key == null || stored == null)
                {
                    return JsErrorCode.InvalidArgument;
                }
                target.Set(key, stored, useStrictRules);
                return JsErrorCode.NoError;
            });
        }

        private static JsErrorCode Has(JsValue value, JintValue key, out bool has)
        {
            return ReadObject(value, target => key != null && target.HasProperty(key), out has);
        }

        private static JsErrorCode Delete(JsValue value, JintValue key, out bool deleted)
        {
            return ReadObject(value, target => key != null && target.Delete(key), out deleted);
        }

        public static JsErrorCode JsGetProperty(JsValue value, JsPropertyId id, out JsValue result)
        {
            return Get(value, Key(id), out result);
        }

        public static JsErrorCode JsGetPropertyValue(JsValue value, JsPropertyId id, out JsValue result)
        {
            return Get(value, Key(id), out result);
        }

        /// <summary>
        /// With ownOnly set, a property found only on the prototype chain reads as undefined.
        /// </summary>
        public static JsErrorCode JsGetPropertyWithFlag(JsValue value, JsPropertyId id, bool ownOnly, out JsValue result)
        {
            JintValue key = Key(id) ?? JintValue.Undefined;
            return ReadObject(value, target => H(!ownOnly || target.GetOwnProperty(key) != Jint.Runtime.Descriptors.PropertyDescriptor.Undefined ? target.Get(key) : JintValue.Undefined), out result);
        }

        public static JsErrorCode JsGetOwnPropertyNames(JsValue value, out JsValue result)
        {
            return ReadObject(value, target => H(new JsArray(CurrentEngine, target.GetOwnPropertyKeys(Types.String).ToArray())), out result);
        }

        public static JsErrorCode JsHasProperty(JsValue value, JsPropertyId id, out bool has)
        {
            return Has(value, Key(id), out has);
        }

        public static JsErrorCode JsSetProperty(JsValue value, JsPropertyId id, JsValue item, bool useStrictRules)
        {
            return Set(value, Key(id), item, useStrictRules);
        }

        public static JsErrorCode JsDeleteProperty(JsValue value, JsPropertyId id, JsValue strictRules, out bool deleted)
        {
            return Delete(value, Key(id), out deleted);
        }

        public static JsErrorCode JsStrictEquals(JsValue first, JsValue second, out bool equal)
        {
            JintValue b = V(second);
            return Read(first, a => b != null, a =>
                a.IsNumber() && b.IsNumber() ? a.AsNumber() == b.AsNumber()
                : a.IsString() && b.IsString() ? a.AsString() == b.AsString()
                : a.IsBoolean() && b.IsBoolean() ? a.AsBoolean() == b.AsBoolean()
                : ReferenceEquals(a, b), out equal);
        }

        /// <summary>
        /// Reads element index of the array.
        /// </summary>
        public static JsErrorCode JsInstanceOf(JsValue value, JsValue index, out JsValue result)
        {
            return Get(value, V(index), out result);
        }

        /// <summary>
        /// Writes item to element index of the array.
        /// </summary>
        public static JsErrorCode JsSetPrototypeOf(JsValue value, JsValue index, JsValue item)
        {
            return Set(value, V(index), item);
        }

        /// <summary>
        /// Clears element index to undefined.
        /// </summary>
        public static JsErrorCode JsSetIndexValue(JsValue value, JsValue index)
        {
            JsValue undefined;
            JsErrorCode code = JsGetUndefinedValue(out undefined);
            return code != JsErrorCode.NoError ? code : Set(value, V(index), undefined);
        }

        public static JsErrorCode JsHasIndex(JsValue value, JsValue index, out bool has)
        {
            return Has(value, V(index), out has);
        }

        public static JsErrorCode JsDeleteIndex(JsValue value, JsValue index, out bool deleted)
        {
            return Delete(value, V(index), out deleted);
        }

        // ---- calls ----

        /// <summary>
        /// arguments[0] is the this value; the rest are passed to the function.
        /// </summary>
        private static JsErrorCode Invoke(JsValue function, JsValue[] arguments, ushort count, out JsValue result, bool construct)
        {
            JintValue[] values = arguments.Take(count).Select(V).ToArray();
            return Read(function, target => values.All(v => v != null), target =>
            {
                JintValue[] rest = values.Skip(1).ToArray();
                return H(construct ? CurrentEngine.Construct(target, rest) : CurrentEngine.Call(target, count > 0 ? values[0] : JintValue.Undefined, rest));
            }, out result);
        }

        public static JsErrorCode JsCallFunction(JsValue function, JsValue[] arguments, ushort count, out JsValue result)
        {
            return Invoke(function, arguments, count, out result, false);
        }

        public static JsErrorCode JsConstructObject(JsValue function, JsValue[] arguments, ushort count, out JsValue result)
        {
            return Invoke(function, arguments, count, out result, true);
        }
    }
}
