/*
 * Hosts JavaScript on an engine reached through EngineApi and converts values between the engine
 * and .NET. One static runtime serves every session, and each session keeps a context from it.
 * Execute and ExecuteWithResult pass source text to JsContext.ParseScript. CallFunction and
 * CallValue call a script function with the global object ahead of arguments converted by
 * ToScriptValue, then map the result back through ToNative. The converter pairs call each other
 * recursively for nested Newtonsoft JObject/JArray data. BindCallback places a .NET callback on
 * the global object under its method name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using System.Text;
using App.Sockets;
using App.Strings;

namespace App.Controls2
{
    /// <summary>
    /// Javascript 엔진으로 스크립트를 실행하는 세션입니다
    /// </summary>
    public class ScriptSession
    {
        /// <summary>
        /// 엔진의 핸들
        /// </summary>
        private static JsRuntime runtime;

        /// <summary>
        /// 전역 scope의 context 핸들
        /// </summary>
        private JsContext context;

        /// <summary>
        /// C#의 object와 javascript의 variable이 1:1로 연결되어 있는 딕셔너리
        /// </summary>
        private Dictionary<string, string> objectMap = new Dictionary<string, string>();


        /// <summary>
        /// 새 인스턴스를 생성합니다
        /// </summary>
        public ScriptSession()
        {
            // The runtime is static, so the first session created makes it with default flags and
            // no host, and later sessions reuse it.
            if (!runtime.IsValid)
            {
                EngineApi.JsCreateRuntime(default(ContextFlags), (ContextHost)null, out runtime);
            }

            // Making the new context current is a side effect of construction, so creating a
            // second session switches the current context to that one.
            EngineApi.JsGetRuntimeContext(runtime, out context);

            EngineApi.JsSetCurrentContext(context);
        }



        public void Reset()
        {
        }

        /// <summary>
        /// 전역 scope의 핸들을 리턴
        /// </summary>
        /// <returns></returns>
        public JsContext GetRuntime()
        {
            return context;
        }

        /// <summary>
        /// 전역 scope에서 javascript를 실행
        /// </summary>
        /// <param name="script">실행시킬 javascript code</param>
        public void Execute(string script)
        {
            // The ContextScope is disposed even when parsing throws. Every exception is caught and
            // not rethrown, so Execute returns normally whether or not the script was accepted.
            using (JsContext.ContextScope scope = new JsContext.ContextScope(context))
            {
                try
                {
                    JsSourceContext sourceContext = JsSourceContext.FromIntPtr(IntPtr.Zero);
                    JsContext.ParseScript(script, sourceContext, StringTable.GetString3());
                }
                catch (EngineException ex)
                {
                    JsPropertyId messageId = JsPropertyId.FromName(StringTable.GetString48());
                    JsValue messageValue = ex.Error.GetPropertyValue(messageId);
                    string message = messageValue.GetString();
                }
                catch (Exception ex2)
                {
                }
            }
        }

        /// <summary>
        /// 전역 scope에서 javascript를 실행
        /// </summary>
        /// <param name="script">실행시킬 javascript code</param>
        public void ExecuteWithResult(string script)
        {
            // The steps match Execute, with the same context scope, empty source context and
            // GetString3() source name; the method returns nothing to the caller.
            using (JsContext.ContextScope scope = new JsContext.ContextScope(context))
            {
                try
                {
                    JsSourceContext sourceContext = JsSourceContext.FromIntPtr(IntPtr.Zero);
                    JsValue result = JsContext.ParseScript(script, sourceContext, StringTable.GetString3());
                }
                catch (EngineException ex)
                {
                    JsPropertyId messageId = JsPropertyId.FromName(StringTable.GetString48());
                    JsValue messageValue = ex.Error.GetPropertyValue(messageId);
                    string message = messageValue.GetString();
                }
                catch (Exception ex2)
                {
                }
            }
        }

        /// <summary>
        /// 전역 scope에서 지정된 함수를 실행, 주인이 지정되지 않음
        /// </summary>
        /// <param name="functionName">함수이름</param>
        /// <param name="arguments">함수 인수</param>
        /// <returns>함수의 리턴 값</returns>
        public object CallFunction(string functionName, params object[] arguments)
        {
            using (JsContext.ContextScope scope = new JsContext.ContextScope(context))
            {
                try
                {
                    JsValue globalObject;
                    EngineApi.JsGetGlobalObject(out globalObject);
                    // The function is looked up by name on the global object, so only globally
                    // defined functions (or names set by BindCallback) can be called this way.
                    JsPropertyId functionId = JsPropertyId.FromName(functionName);
                    string propertyNames = globalObject.GetOwnPropertyNames().ToStringInstance().GetString();
                    JsValue function = globalObject.GetPropertyValue(functionId);
                    List<JsValue> callArguments = new List<JsValue>();
                    JsValue result;

                    // The global object goes in front of the caller's arguments. For example,
                    // CallFunction("f", 2, "x") passes [global, ToScriptValue(2),
                    // ToScriptValue("x")].
                    callArguments.Add(globalObject);

                    foreach (var arg in arguments)
                    {
                        callArguments.Add(ToScriptValue(arg));
                    }

                    result = function.CallFunction(callArguments.ToArray());
                    // The result is mapped by ToNative, so a number comes back as a boxed double
                    // and an unmapped value type comes back as null.
                    return ToNative(result);
                }
                catch (EngineException ex)
                {
                    JsPropertyId messageId = JsPropertyId.FromName(StringTable.GetString48());
                    JsValue messageValue = ex.Error.GetPropertyValue(messageId);
                    string message = messageValue.GetString();
                }
                catch (Exception ex2)
                {
                }
            }
            // The method reaches this line only after an exception was caught, so null means
            // either a failed call or a result ToNative did not map.
            return null;
        }

        /// <summary>
        /// 지정된 함수 값을 실행
        /// </summary>
        /// <param name="function">함수</param>
        /// <param name="arguments">함수 인수</param>
        /// <returns>함수의 리턴 값</returns>
        public object CallValue(JsValue function, params object[] arguments)
        {
            // Same calling steps as CallFunction, except that the function value comes from the
            // caller and no global lookup happens.
            using (JsContext.ContextScope scope = new JsContext.ContextScope(context))
            {
                try
                {
                    JsValue globalObject;
                    EngineApi.JsGetGlobalObject(out globalObject);
                    List<JsValue> callArguments = new List<JsValue>();
                    JsValue result;

                    callArguments.Add(globalObject);

                    foreach (var arg in arguments)
                    {
                        callArguments.Add(ToScriptValue(arg));
                    }

                    result = function.CallFunction(callArguments.ToArray());

                    return ToNative(result);
                }
                catch (EngineException ex)
                {
                    JsPropertyId messageId = JsPropertyId.FromName(StringTable.GetString48());
                    JsValue messageValue = ex.Error.GetPropertyValue(messageId);
                    string message = messageValue.GetString();
                }
                catch (Exception ex2)
                {
                }
            }
            return null;
        }

        /// <summary>
        /// JsValue를 .Net object로 변환
        /// </summary>
        /// <param name="value">변환할 JsValue</param>
        /// <returns>변환된 object</returns>
        public static object ToNative(JsValue value)
        {
            // Only five value types are mapped, and any other value type returns null. Objects and
            // arrays recurse through ToJObject and ToJArray.
            switch (value.ValueType)
            {
                case JsValueType.String:
                    return value.GetString();
                case JsValueType.Number:
                    // Every number returns as double, so a script result of 3 arrives as 3.0 and
                    // callers wanting an int must convert it.
                    return value.GetDouble();
                case JsValueType.Boolean:
                    return value.GetBoolean();
                case JsValueType.Object:
                    return ToJObject(value);
                case JsValueType.Array:
                    return ToJArray(value);
                default:
                    return null;
            }
        }

        public static JsValue ToScriptValue(object value)
        {
            // null becomes JsValue.Null. A non-null value starts as JsValue.Invalid and stays that
            // way if its type name matches none of the strings below.
            JsValue result = value == null ? JsValue.Null : JsValue.Invalid;
            // Matching uses Type.Name only, so namespaces are ignored.
            string typeName = value?.GetType().Name;

            if (typeName == StringTable.GetString49())
            {
                // Each branch unboxes with the cast shown, which throws InvalidCastException if
                // the boxed type differs from that cast.
                result = JsValue.FromInt((int)value);
            }
            else if (typeName == StringTable.GetString50())
            {
                // The boxed value is unboxed as float and then widened to double for FromDouble.
                result = JsValue.FromDouble((double)((float)value));
            }
            else if (typeName == StringTable.GetString51())
            {
                result = JsValue.FromDouble((double)value);
            }
            else if (typeName == StringTable.GetString52())
            {
                result = JsValue.FromDouble((double)value);
            }
            else if (typeName == StringTable.GetString53())
            {
                result = JsValue.FromDouble((double)value);
            }
            else if (typeName == StringTable.GetString54())
            {
                result = JsValue.FromBoolean((bool)value);
            }
            else if (typeName == StringTable.GetString55())
            {
                result = JsValue.FromString((string)value);
            }
            else if (typeName == StringTable.GetString56())
            {
                // JObject and JArray values are converted recursively, so nested JSON becomes
                // nested engine values.
                result = ObjectToScriptValue((Newtonsoft.Json.Linq.JObject)value);
            }
            else if (typeName == StringTable.GetString57())
            {
                result = ArrayToScriptValue((Newtonsoft.Json.Linq.JArray)value);
            }

            return result;
        }

        public static JsValue ObjectToScriptValue(Newtonsoft.Json.Linq.JObject jsonObject)
        {
            // Each property is copied by token type. Integer and Float tokens both become doubles,
            // so {"n":5} gives n = 5.0, and integers beyond 2^53 lose precision. Tokens of any
            // other type are skipped, so their keys are missing from the result.
            JsValue result = JsValue.CreateObject();
            foreach (KeyValuePair<string, Newtonsoft.Json.Linq.JToken> keyValuePair in jsonObject)
            {
                Newtonsoft.Json.Linq.JTokenType type = keyValuePair.Value.Type;
                JsPropertyId name = JsPropertyId.FromName(keyValuePair.Key);
                if (type == Newtonsoft.Json.Linq.JTokenType.String)
                {
                    string input = (string)keyValuePair.Value;
                    JsValue value = JsValue.FromString(input);
                    result.SetProperty(name, value, true);
                }
                else if (type == Newtonsoft.Json.Linq.JTokenType.Integer)
                {
                    double input2 = (double)((double)keyValuePair.Value);
                    JsValue value2 = JsValue.FromDouble(input2);
                    result.SetProperty(name, value2, true);
                }
                else if (type == Newtonsoft.Json.Linq.JTokenType.Float)
                {
                    double input3 = (double)((double)keyValuePair.Value);
                    JsValue value3 = JsValue.FromDouble(input3);
                    result.SetProperty(name, value3, true);
                }
                else if (type == Newtonsoft.Json.Linq.JTokenType.Boolean)
                {
                    bool input4 = (bool)keyValuePair.Value;
                    JsValue value4 = JsValue.FromBoolean(input4);
                    result.SetProperty(name, value4, true);
                }
                else if (type == Newtonsoft.Json.Linq.JTokenType.Object)
                {
                    Newtonsoft.Json.Linq.JObject input5 = (Newtonsoft.Json.Linq.JObject)keyValuePair.Value;
                    JsValue value5 = ObjectToScriptValue(input5);
                    result.SetProperty(name, value5, true);
                }
                else if (type == Newtonsoft.Json.Linq.JTokenType.Array)
                {
                    Newtonsoft.Json.Linq.JArray input6 = (Newtonsoft.Json.Linq.JArray)keyValuePair.Value;
                    JsValue value6 = ArrayToScriptValue(input6);
                    result.SetProperty(name, value6, true);
                }
            }
            return result;
        }

        public static JsValue ArrayToScriptValue(Newtonsoft.Json.Linq.JArray jsonArray)
        {
            JsValue result = JsValue.FromUnsignedInt((uint)jsonArray.Count);
            // Elements are converted with the same token-type mapping as ObjectToScriptValue. A
            // token of any other type leaves value as JsValue.Invalid.
            for (int i = 0; i < jsonArray.Count; i++)
            {
                Newtonsoft.Json.Linq.JToken token = jsonArray[i];
                Newtonsoft.Json.Linq.JTokenType type = token.Type;
                JsValue value = JsValue.Invalid;
                if (type == Newtonsoft.Json.Linq.JTokenType.String)
                {
                    string input = (string)token;
                    value = JsValue.FromString(input);
                }
                else if (type == Newtonsoft.Json.Linq.JTokenType.Integer)
                {
                    double input2 = (double)((double)token);
                    value = JsValue.FromDouble(input2);
                }
                else if (type == Newtonsoft.Json.Linq.JTokenType.Float)
                {
                    double input3 = (double)((double)token);
                    value = JsValue.FromDouble(input3);
                }
                else if (type == Newtonsoft.Json.Linq.JTokenType.Boolean)
                {
                    bool input4 = (bool)token;
                    value = JsValue.FromBoolean(input4);
                }
                else if (type == Newtonsoft.Json.Linq.JTokenType.Object)
                {
                    Newtonsoft.Json.Linq.JObject input5 = (Newtonsoft.Json.Linq.JObject)token;
                    value = ObjectToScriptValue(input5);
                }
                else if (type == Newtonsoft.Json.Linq.JTokenType.Array)
                {
                    Newtonsoft.Json.Linq.JArray input6 = (Newtonsoft.Json.Linq.JArray)token;
                    value = ArrayToScriptValue(input6);
                }

                result.SetPrototypeOf(JsValue.FromInt(i), value);
            }
            return result;
        }

        public static Newtonsoft.Json.Linq.JObject ToJObject(JsValue value)
        {
            // Any non-object value returns null. ToNative relies on this when it recurses.
            if (value.ValueType != JsValueType.Object)
            {
                return null;
            }
            // The own-property-name list is turned into one string and split on commas. An object
            // {a:1,b:"x"} yields keys "a" and "b", giving the JObject {"a":1.0,"b":"x"}.
            string[] textArray1 = value.GetOwnPropertyNames().ToStringInstance().GetString().Split(new char[] { ',' });
            Newtonsoft.Json.Linq.JObject parameters = new Newtonsoft.Json.Linq.JObject();

            foreach (string item in textArray1)
            {
                JsPropertyId pvname = JsPropertyId.FromName(item);
                JsValue pvvalue = value.GetPropertyValue(pvname);

                // Only these five value types are added; a property of any other type is skipped
                // and its key is left out of the JObject.
                switch (pvvalue.ValueType)
                {
                    case JsValueType.String:
                        string tValue1c = pvvalue.GetString();
                        parameters.Add(item, tValue1c);
                        break;

                    case JsValueType.Number:
                        double tValue2c = pvvalue.GetDouble();
                        parameters.Add(item, tValue2c);
                        break;

                    case JsValueType.Object:
                        Newtonsoft.Json.Linq.JObject tValue3c = ToJObject(pvvalue);
                        parameters.Add(item, tValue3c);
                        break;

                    case JsValueType.Array:
                        Newtonsoft.Json.Linq.JArray tValue4c = ToJArray(pvvalue);
                        parameters.Add(item, tValue4c);
                        break;

                    case JsValueType.Boolean:
                        bool tValue5c = pvvalue.GetBoolean();
                        parameters.Add(item, tValue5c);
                        break;
                }
            }
            return parameters;
        }

        public static Newtonsoft.Json.Linq.JArray ToJArray(JsValue value)
        {
            // Any non-array value returns null, which mirrors ToJObject.
            if (value.ValueType != JsValueType.Array)
            {
                return null;
            }
            JsPropertyId length = JsPropertyId.FromName(StringTable.GetString58());
            JsValue lengthV = value.GetPropertyValue(length);
            // The element count is read from the property named by StringTable.GetString58() and
            // truncated to int by the cast.
            int len = (int)lengthV.GetDouble();
            Newtonsoft.Json.Linq.JArray parameters = new Newtonsoft.Json.Linq.JArray();
            for (int i = 0; i < len; i++)
            {
                JsValue number = JsValue.FromInt(i);
                JsValue pv = value.InstanceOf(number);
                // An element of any other value type is skipped, so the JArray can be shorter than
                // len and later elements shift down one position for each one dropped.
                switch (pv.ValueType)
                {
                    case JsValueType.String:
                        {
                            string tValue1c = pv.GetString();
                            parameters.Add(tValue1c);
                            break;
                        }

                    case JsValueType.Number:
                        {
                            double tValue2c = pv.GetDouble();
                            parameters.Add(tValue2c);
                            break;
                        }

                    case JsValueType.Object:
                        {
                            Newtonsoft.Json.Linq.JObject tValue3c = ToJObject(pv);
                            parameters.Add(tValue3c);
                            break;
                        }

                    case JsValueType.Array:
                        {
                            Newtonsoft.Json.Linq.JArray tValue4c = ToJArray(pv);
                            parameters.Add(tValue4c);
                            break;
                        }

                    case JsValueType.Boolean:
                        {
                            bool tValue5c = pv.GetBoolean();
                            parameters.Add(tValue5c);
                            break;
                        }
                }
            }
            return parameters;
        }

        /// <summary>
        /// C#의 callback을 javascript에서 접근 가능하게로 만듬
        /// </summary>
        /// <param name="callback">전역 scope에 등록할 callback</param>
        public void BindCallback(ExternalBuffer callback)
        {
            JsContext current = this.GetRuntime();
            // The context is set directly rather than through a ContextScope, so this session's
            // context stays current after the method returns.
            EngineApi.JsSetCurrentContext(current);

            try
            {
                // The property name is the callback's method name, so binding two callbacks whose
                // methods share a name leaves only the last one on the global object.
                string methodName = callback.Method.Name;
                JsPropertyId functionId = JsPropertyId.FromName(methodName);
                JsValue function = JsValue.CreateError(callback);
                JsValue globalObject;
                EngineApi.JsGetGlobalObject(out globalObject);
                // Setting the property on the global object is what lets CallFunction find the
                // binding later by that method name. Any exception here is caught and not
                // rethrown.
                globalObject.SetProperty(functionId, function, true);
            }
            catch (EngineException ex)
            {
                JsPropertyId messageId = JsPropertyId.FromName(StringTable.GetString48());
                JsValue messageValue = ex.Error.GetPropertyValue(messageId);
                string message = messageValue.GetString();
            }
            catch (Exception ex2)
            {
            }
        }
    }
}
