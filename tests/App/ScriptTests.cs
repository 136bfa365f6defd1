using System;
using System.IO;
using Newtonsoft.Json.Linq;
using App.Controls2;
using App.Sockets;
using dravirex.widget;
using Xunit;
using AppContext = App.Controls2.AppContext;

namespace Tests.App
{
    public class ScriptTests
    {
        [Fact]
        public void SessionRunsScriptAndCallsItsFunctions()
        {
            ScriptSession session = new ScriptSession();
            session.Execute("function answer() { return 42; } function name() { return 'mpe'; } function quote() { return { code: 'BBCA', price: 9.5, open: true }; }");

            Assert.Equal(42.0, session.CallFunction("answer"));
            Assert.Equal("mpe", session.CallFunction("name"));
            Assert.Equal(JObject.Parse("{code: 'BBCA', price: 9.5, open: true}"), (JObject)session.CallFunction("quote"), JToken.EqualityComparer);
            session.Execute("function given(a) { return a === null ? 'none' : 'some'; }");
            Assert.Equal("none", session.CallFunction("given", new object[] { null }));   // a null argument reaches the script as null
        }

        [Fact]
        public void JsonValuesGoIntoScriptAndComeBack()
        {
            ScriptSession session = new ScriptSession();
            session.Execute("function total(order, lots) { return { value: order.price * (lots[0] + lots[1]), label: order.code + lots.length, buy: !order.sell }; }");

            using (new JsContext.ContextScope(session.GetRuntime()))
            {
                JsValue global = JsValue.GlobalObject;
                JsValue function = global.GetPropertyValue(JsPropertyId.FromName("total"));
                JsValue result = function.CallFunction(global,
                    ScriptSession.ObjectToScriptValue(JObject.Parse("{code: 'BBCA', price: 2.5, sell: false}")),
                    ScriptSession.ArrayToScriptValue(new JArray(3, 5)));

                Assert.Equal(JObject.Parse("{value: 20.0, label: 'BBCA2', buy: true}"), (JObject)ScriptSession.ToNative(result), JToken.EqualityComparer);
            }
        }

        [Fact]
        public void SyntaxErrorStaysInExecuteAndTheSessionGoesOn()
        {
            using (new MadeUpStrings())
            {
                ScriptSession session = new ScriptSession();
                // Execute reads the error's message under a hidden name; the errors here carry it under the made-up one
                session.Execute("Object.defineProperty(Error.prototype, '" + Helpers.S("GetString48") + "', { get: function () { return this.message; } });");
                session.Execute("syntax error here");
                session.Execute("function after() { return 1; }");
                Assert.Equal(1.0, session.CallFunction("after"));
            }
        }

        static JsValue twice(JsValue callee, bool isConstructCall, JsValue[] arguments, ushort argumentCount, IntPtr callbackState)
        {
            if (arguments[1].GetDouble() < 0)
            {
                throw new InvalidOperationException("negative");
            }
            return JsValue.FromDouble(arguments[1].GetDouble() * 2);
        }

        [Fact]
        public void ScriptCallsBoundCallback()
        {
            ScriptSession session = new ScriptSession();
            session.BindCallback(twice);
            session.Execute("function run(n) { try { return twice(n); } catch (e) { return e.message; } } function a() { return run(21); } function b() { return run(-1); }");

            Assert.Equal(42.0, session.CallFunction("a"));
            Assert.Equal("negative", session.CallFunction("b"));
        }

        class Screen : MPEViewRoot.OnLayoutParseListener
        {
            public string title;
            public void onParseSize(MPEViewRoot root, int width, int height, bool enableRealtime, bool checkHeight, bool repaint) { }
            public void onParseTitle(MPEViewRoot root, string title) { this.title = title; }
        }

        [Fact]
        public void ClickRunsLayoutScriptThatCallsBackIntoTheRoot()
        {
            string dir = Path.Combine(Path.GetTempPath(), "scripttests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "layout"));
            Directory.CreateDirectory(Path.Combine(dir, "script"));
            File.WriteAllText(Path.Combine(dir, "layout", "order.xml"), "<MPEView xmlns:mpe='urn:mpe' mpe:id='buy' mpe:onClick='onSelect' mpe:script='order.js'/>");
            File.WriteAllText(Path.Combine(dir, "script", "order.js"), "function onSelect(id) { setTitle('picked ' + id + ' ' + JSON.parse(get(id, 'id')).value); }");
            try
            {
                // As LayoutScreenForm does: context, engine, listener, content, then initJS and loadJS.
                Screen screen = new Screen();
                MPEViewRoot root = new MPEViewRoot();
                root.setMPEContext(new AppContext { ResourceRoot = dir });
                root.activateJSEngine();
                root.setOnLayoutParseListener(screen);
                root.setContent("order");
                root.initJS();
                root.loadJS();

                root.findViewById("buy").OnClick(EventArgs.Empty);

                Assert.Equal("picked buy buy", screen.title);
                Assert.Equal("3", root.executeCommand("1 + 2"));
                root.Dispose();
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
