/*
 * Wraps a native engine value handle; every member forwards to one EngineApi call and passes its
 * status to EngineApi.ThrowIfError before returning the out value. Static members fetch engine
 * singletons, build values from CLR data and convert values. Instance members read values back,
 * work with properties and indexes, compare values, and call or construct functions. No member
 * takes a context argument.
 */
using System;
using System.Runtime.InteropServices;
using App.Strings;

namespace App.Controls2
{
    /// <summary>
    /// Holds only the handle and defines no equality members, so compare script values with
    /// StrictEquals.
    /// </summary>
    public struct JsValue
    {
        private readonly IntPtr _ptr;

        private JsValue(IntPtr value)
        {
            _ptr = value;
        }

        /// <summary>
        /// A zero handle meaning no value at all, distinct from Undefined and Null, which come from
        /// the engine.
        /// </summary>
        public static JsValue Invalid
        {
            get { return new JsValue(IntPtr.Zero); }
        }

        /// <summary>
        /// Fetched from the engine on every read rather than cached; the same holds for Null, True,
        /// False and GlobalObject.
        /// </summary>
        public static JsValue Undefined
        {
            get
            {
                JsValue ret;
                EngineApi.ThrowIfError(EngineApi.JsGetUndefinedValue(out ret));
                return ret;
            }
        }

        public static JsValue Null
        {
            get
            {
                JsValue ret;
                EngineApi.ThrowIfError(EngineApi.JsGetNullValue(out ret));
                return ret;
            }
        }

        public static JsValue True
        {
            get
            {
                JsValue ret;
                EngineApi.ThrowIfError(EngineApi.JsGetTrueValue(out ret));
                return ret;
            }
        }

        public static JsValue False
        {
            get
            {
                JsValue ret;
                EngineApi.ThrowIfError(EngineApi.JsGetFalseValue(out ret));
                return ret;
            }
        }

        public static JsValue GlobalObject
        {
            get
            {
                JsValue ret;
                EngineApi.ThrowIfError(EngineApi.JsGetGlobalObject(out ret));
                return ret;
            }
        }

        /// <summary>
        /// Checks the handle only; it does not ask the engine about the value.
        /// </summary>
        public bool IsValid
        {
            get { return _ptr != IntPtr.Zero; }
        }

        public JsValueType ValueType
        {
            get
            {
                JsValueType ret;
                EngineApi.ThrowIfError(EngineApi.JsGetValueType(this, out ret));
                return ret;
            }
        }

        public int StringLength
        {
            get
            {
                int ret;
                EngineApi.ThrowIfError(EngineApi.JsGetStringLength(this, out ret));
                return ret;
            }
        }

        /// <summary>
        /// Get and set go to JsGetPrototype and JsSetPrototype; SetPrototypeOf further down is a
        /// separate three-argument native call.
        /// </summary>
        public JsValue Prototype
        {
            get
            {
                JsValue ret;
                EngineApi.ThrowIfError(EngineApi.JsGetPrototype(this, out ret));
                return ret;
            }
            set
            {
                EngineApi.ThrowIfError(EngineApi.JsSetPrototype(this, value));
            }
        }

        public bool IsExtensionAllowed
        {
            get
            {
                bool ret;
                EngineApi.ThrowIfError(EngineApi.JsGetExtensionAllowed(this, out ret));
                return ret;
            }
        }

        public bool HasExternalData
        {
            get
            {
                bool ret;
                EngineApi.ThrowIfError(EngineApi.JsHasExternalData(this, out ret));
                return ret;
            }
        }

        /// <summary>
        /// Stores and returns a raw pointer without reading or freeing what it points to.
        /// </summary>
        public IntPtr ExternalData
        {
            get
            {
                IntPtr ret;
                EngineApi.ThrowIfError(EngineApi.JsGetExternalData(this, out ret));
                return ret;
            }
            set
            {
                EngineApi.ThrowIfError(EngineApi.JsSetExternalData(this, value));
            }
        }

        public static JsValue FromBoolean(bool value)
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsBoolToBoolean(value, out ret));
            return ret;
        }

        public static JsValue FromDouble(double value)
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsDoubleToNumber(value, out ret));
            return ret;
        }

        public static JsValue FromInt(int value)
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsIntToNumber(value, out ret));
            return ret;
        }

        /// <summary>
        /// Passes value.Length, the count of UTF-16 code units, as the size; a null string throws
        /// NullReferenceException before the native call. Example: "hello" passes 5.
        /// </summary>
        public static JsValue FromString(string value)
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsPointerToString(value, new UIntPtr((uint)value.Length), out ret));
            return ret;
        }

        public static JsValue CreateObject()
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsCreateObject(out ret));
            return ret;
        }

        public static JsValue CreateFunction(IntPtr callbackState, NativeCallback function)
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsCreateFunction(callbackState, function, out ret));
            return ret;
        }

        /// <summary>
        /// Passes IntPtr.Zero as the code; CreateErrorWithCode passes the caller's code through the
        /// same native call.
        /// </summary>
        public static JsValue CreateError(ExternalBuffer buffer)
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsCreateError(buffer, IntPtr.Zero, out ret));
            return ret;
        }

        public static JsValue CreateErrorWithCode(ExternalBuffer buffer, IntPtr code)
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsCreateError(buffer, code, out ret));
            return ret;
        }

        public static JsValue FromUnsignedInt(uint value)
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsUIntToNumber(value, out ret));
            return ret;
        }

        /// <summary>
        /// The static To* conversions call the JsConvertValueTo* functions, while the To*Instance
        /// methods below call the separate JsValueTo* functions.
        /// </summary>
        public static JsValue ToObject(JsValue value)
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsConvertValueToObject(value, out ret));
            return ret;
        }

        public static JsValue ToNumber(JsValue value)
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsConvertValueToNumber(value, out ret));
            return ret;
        }

        public static JsValue ToStringValue(JsValue value)
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsConvertValueToString(value, out ret));
            return ret;
        }

        public static JsValue ToBoolean(JsValue value)
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsConvertValueToBoolean(value, out ret));
            return ret;
        }

        public static JsValue ToPrimitive(JsValue value)
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsConvertValueToPrimitive(value, out ret));
            return ret;
        }

        public static JsValue ToPropertyKey(JsValue value)
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsConvertValueToPropertyKey(value, out ret));
            return ret;
        }

        /// <summary>
        /// GetUnsignedInt and GetUnsignedIntValue map to different native calls, JsNumberToUInt and
        /// JsGetUIntValue.
        /// </summary>
        public uint GetUnsignedInt()
        {
            uint ret;
            EngineApi.ThrowIfError(EngineApi.JsNumberToUInt(this, out ret));
            return ret;
        }

        public uint GetUnsignedIntValue()
        {
            uint ret;
            EngineApi.ThrowIfError(EngineApi.JsGetUIntValue(this, out ret));
            return ret;
        }

        public bool GetBoolean()
        {
            bool ret;
            EngineApi.ThrowIfError(EngineApi.JsBooleanToBool(this, out ret));
            return ret;
        }

        public double GetDouble()
        {
            double ret;
            EngineApi.ThrowIfError(EngineApi.JsNumberToDouble(this, out ret));
            return ret;
        }

        /// <summary>
        /// Copies exactly length UTF-16 characters from the engine's buffer into a new CLR string
        /// and does not free the buffer. Example: a native length of 5 yields a five-character
        /// string, with no terminator needed.
        /// </summary>
        public string GetString()
        {
            IntPtr buffer;
            UIntPtr length;
            EngineApi.ThrowIfError(EngineApi.JsStringToPointer(this, out buffer, out length));
            return Marshal.PtrToStringUni(buffer, (int)(uint)length);
        }

        public JsValue ToObjectInstance()
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsValueToObject(this, out ret));
            return ret;
        }

        public JsValue ToNumberInstance()
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsValueToNumber(this, out ret));
            return ret;
        }

        public JsValue ToStringInstance()
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsValueToString(this, out ret));
            return ret;
        }

        public JsValue ToBooleanInstance()
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsValueToBoolean(this, out ret));
            return ret;
        }

        /// <summary>
        /// Only JsAddRef is called here; JsContext.ReleaseValue wraps JsReleaseValue.
        /// </summary>
        public void AddRef()
        {
            EngineApi.ThrowIfError(EngineApi.JsAddRef(this));
        }

        /// <summary>
        /// GetProperty and GetPropertyValue take the same arguments but call different native
        /// functions, JsGetProperty and JsGetPropertyValue.
        /// </summary>
        public JsValue GetProperty(JsPropertyId id)
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsGetProperty(this, id, out ret));
            return ret;
        }

        public JsValue GetOwnPropertyNames()
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsGetOwnPropertyNames(this, out ret));
            return ret;
        }

        public bool HasProperty(JsPropertyId id)
        {
            bool ret;
            EngineApi.ThrowIfError(EngineApi.JsHasProperty(this, id, out ret));
            return ret;
        }

        public JsValue GetPropertyValue(JsPropertyId id)
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsGetPropertyValue(this, id, out ret));
            return ret;
        }

        /// <summary>
        /// useStrictRules is passed straight through to JsSetProperty.
        /// </summary>
        public void SetProperty(JsPropertyId id, JsValue value, bool useStrictRules)
        {
            EngineApi.ThrowIfError(EngineApi.JsSetProperty(this, id, value, useStrictRules));
        }

        public JsValue GetPropertyWithFlag(JsPropertyId id, bool flag)
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsGetPropertyWithFlag(this, id, flag, out ret));
            return ret;
        }

        public bool DeleteProperty(JsPropertyId id, JsValue value)
        {
            bool ret;
            EngineApi.ThrowIfError(EngineApi.JsDeleteProperty(this, id, value, out ret));
            return ret;
        }

        public bool StrictEquals(JsValue other)
        {
            bool ret;
            EngineApi.ThrowIfError(EngineApi.JsStrictEquals(this, other, out ret));
            return ret;
        }

        /// <summary>
        /// Returns the native result as a JsValue, not a CLR bool; read it with GetBoolean when it
        /// holds a boolean.
        /// </summary>
        public JsValue InstanceOf(JsValue other)
        {
            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsInstanceOf(this, other, out ret));
            return ret;
        }

        public void SetPrototypeOf(JsValue first, JsValue second)
        {
            EngineApi.ThrowIfError(EngineApi.JsSetPrototypeOf(this, first, second));
        }

        public void SetIndexValue(JsValue index)
        {
            EngineApi.ThrowIfError(EngineApi.JsSetIndexValue(this, index));
        }

        public bool HasIndex(JsValue index)
        {
            bool ret;
            EngineApi.ThrowIfError(EngineApi.JsHasIndex(this, index, out ret));
            return ret;
        }

        public bool DeleteIndex(JsValue index)
        {
            bool ret;
            EngineApi.ThrowIfError(EngineApi.JsDeleteIndex(this, index, out ret));
            return ret;
        }

        /// <summary>
        /// The argument array goes to native code with its length as a ushort, so more than 65535
        /// arguments throw ArgumentOutOfRangeException before any native call. Example: 70000
        /// arguments throw and 65535 pass. A call with no arguments sends an empty array with count
        /// 0.
        /// </summary>
        public JsValue CallFunction(params JsValue[] arguments)
        {
            if (arguments.Length > ushort.MaxValue)
            {
                throw new ArgumentOutOfRangeException(StringTable.GetString112());
            }

            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsCallFunction(this, arguments, (ushort)arguments.Length, out ret));
            return ret;
        }

        /// <summary>
        /// The same 65535 limit is checked before JsConstructObject, as in CallFunction.
        /// </summary>
        public JsValue ConstructObject(params JsValue[] arguments)
        {
            if (arguments.Length > ushort.MaxValue)
            {
                throw new ArgumentOutOfRangeException(StringTable.GetString112());
            }

            JsValue ret;
            EngineApi.ThrowIfError(EngineApi.JsConstructObject(this, arguments, (ushort)arguments.Length, out ret));
            return ret;
        }
    }
}
