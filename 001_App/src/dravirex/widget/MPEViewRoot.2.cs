/*
 * The view root's script side. activateJSEngine gives the root a ScriptSession and an MPEJavaScript,
 * initJS binds every MPEJavaScript method into the session as a global function of the same name,
 * and loadJS runs the layout's script: the file the layout's root element names in mpe:script,
 * read from the "script" resources. Views then run calls such as onSelect("id") through
 * executeScript, and the script's calls come back to the members below, which act on the views,
 * the screen (OnScreenDelegate / OnLayoutParseListener), the session's preferences and socket.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Forms;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using App.Controls2;
using App.Strings;

namespace dravirex.widget {
    public partial class MPEViewRoot : IRequestHandler {
        protected ScriptSession session;
        protected MPEJavaScript javaScript;
        /// <summary>
        /// The layout setContent loaded; loadJS reads its mpe:script attribute.
        /// </summary>
        protected XmlDocument layoutDocument;

        public void activateJSEngine() {
            session = new ScriptSession();
            javaScript = new MPEJavaScript(this);
        }

        public void initJS() {
            foreach (IGrouping<string, MethodInfo> overloads in typeof(MPEJavaScript).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).GroupBy(m => m.Name)) {
                session.BindCallback(ScriptCallback.Create(javaScript, overloads.Key, overloads.ToArray()));
            }
        }

        public void loadJS() {
            string name = layoutDocument != null ? AttributeReader.GetAttribute(layoutDocument.DocumentElement.Attributes, "mpe", "script") : null;
            if (name != null) {
                executeScript(File.ReadAllText(context.getResourcePath("script", name)));
            }
        }

        /// <summary>
        /// Runs script in the layout's session; does nothing before activateJSEngine.
        /// </summary>
        public virtual void executeScript(string script) {
            if (session != null) {
                session.Execute(script);
            }
        }

        /// <summary>
        /// Runs command in the layout's session and returns its value as text (null for undefined,
        /// null and functions); script errors are thrown as EngineException.
        /// </summary>
        public string ExecuteCommand(string command) {
            using (JsContext.ContextScope scope = new JsContext.ContextScope(session.GetRuntime())) {
                object result = ScriptSession.ToNative(JsContext.RunScript(command));
                return result != null ? Convert.ToString(result, CultureInfo.InvariantCulture) : null;
            }
        }

        public string executeCommand(string command) {
            return ExecuteCommand(command);
        }

        /// <summary>
        /// Calls the script function with the response as its argument.
        /// </summary>
        public void onResponseAPI(string function, JObject response) {
            executeScript(function + "(" + JsonConvert.SerializeObject(response) + ")");
        }

        /// <summary>
        /// Sends json (the whole request, head and body) to the session's servers; the root is the
        /// request's handler, its reply goes to the script's onTransactionReceived. Returns the
        /// request's transaction id.
        /// </summary>
        public string performTransaction(bool encrypted, JObject json) {
            return postTransaction(encrypted, json, false);
        }

        /// <summary>
        /// As performTransaction, but silent: no progress is shown for it.
        /// </summary>
        public string pollTransaction(bool encrypted, JObject json) {
            return postTransaction(encrypted, json, true);
        }

        private string postTransaction(bool encrypted, JObject json, bool silent) {
            TransactionArgs message = ((DataContext)context).jv(encrypted);
            message.SetJson(json);
            message.SetHandler(this);
            if (silent) {
                message.Acknowledge();
            }
            ((EntryStoreBase)context).GetSocket().Post(message);
            return message.GetTransactionId();
        }

        public void onStarted(ClientBase client) {
        }

        public void onEnded(ClientBase client) {
        }

        /// <summary>
        /// A failed request is shown by the main window, as for its own requests.
        /// </summary>
        public void onExceptionThrown(ClientBase client, ErrorInfo e) {
            AppHost.MainWindow?.onExceptionThrown(client, e);
        }

        /// <summary>
        /// Hands a reply, or a transaction the screen forwards, to the script's onTransactionReceived,
        /// on the UI thread.
        /// </summary>
        public void onTransactionReceived(ClientBase client, IMessage message) {
            if (InvokeRequired) {
                try {
                    BeginInvoke(new Action(() => onTransactionReceived(client, message)));
                } catch (Exception) {
                }
                return;
            }
            executeScript("onTransactionReceived(" + JsonConvert.SerializeObject(((JsonMessage)message).GetJson()) + ")");
        }

        public void alert(string message) {
            new MessageDialog(message, StringTable.GetString229()).ShowDialog();
        }

        public void alertClose(string message) {
            alert(message);
            closeScreen();
        }

        public bool confirm(string message) {
            return MessageBox.Show(message, StringTable.GetString229(), MessageBoxButtons.OKCancel) == DialogResult.OK;
        }

        /// <summary>
        /// A confirm whose buttons read leftText (yes) and rightText (no).
        /// </summary>
        public bool confirmCustom(string message, string leftText, string rightText) {
            using (Form dialog = new Form()) {
                System.Windows.Forms.Label text = new System.Windows.Forms.Label { AutoSize = true, MaximumSize = new Size(400, 0), Location = new Point(15, 15), Text = message };
                Button left = new Button { Text = leftText, Size = new Size(86, 29), DialogResult = DialogResult.OK };
                Button right = new Button { Text = rightText, Size = new Size(86, 29), DialogResult = DialogResult.Cancel };
                dialog.Controls.AddRange(new Control[] { text, left, right });
                dialog.Text = StringTable.GetString229();
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.StartPosition = FormStartPosition.CenterScreen;
                dialog.AcceptButton = left;
                dialog.CancelButton = right;
                int width = Math.Max(260, text.PreferredSize.Width + 30);
                dialog.ClientSize = new Size(width, text.PreferredSize.Height + 75);
                left.Location = new Point(width / 2 - 91, dialog.ClientSize.Height - 40);
                right.Location = new Point(width / 2 + 5, dialog.ClientSize.Height - 40);
                return dialog.ShowDialog() == DialogResult.OK;
            }
        }

        /// <summary>
        /// The view id, looked up inside the view from when it is given.
        /// </summary>
        private MPEView findView(string id, string from) {
            MPEView scope = from != null ? findViewById(from) : null;
            return scope != null ? scope.findViewById(id) : findViewById(id);
        }

        /// <summary>
        /// The value of the view's get_attr, or all of get_JSONObject when attr is null; null for
        /// an unknown view or attribute.
        /// </summary>
        public JToken get(string id, string attr, string from) {
            MPEView view = findView(id, from);
            if (view == null) {
                return null;
            }
            if (attr == null) {
                return view.get_JSONObject();
            }
            MethodInfo getter = view.GetType().GetMethod("get_" + attr, Type.EmptyTypes);
            object value = getter != null ? getter.Invoke(view, null) : null;
            return value != null ? JToken.FromObject(value) : null;
        }

        /// <summary>
        /// Calls the view's set_attr overload for the value's JSON type (int, float, string, bool,
        /// JObject, JArray), or set_JSONObject when attr is null.
        /// </summary>
        public void set(string id, string attr, JToken value, string from) {
            MPEView view = findView(id, from);
            if (view == null || value == null) {
                return;
            }
            if (attr == null) {
                view.set_JSONObject((JObject)value);
                return;
            }
            Type type = value.Type == JTokenType.Integer ? typeof(int) : value.Type == JTokenType.Float ? typeof(float)
                : value.Type == JTokenType.Boolean ? typeof(bool) : value.Type == JTokenType.Object ? typeof(JObject)
                : value.Type == JTokenType.Array ? typeof(JArray) : typeof(string);
            MethodInfo setter = view.GetType().GetMethod("set_" + attr, new[] { type });
            if (setter != null) {
                setter.Invoke(view, new[] { typeof(JToken).IsAssignableFrom(type) ? value : value.ToObject(type) });
            }
        }

        public void flush() {
            performLayout();
        }

        /// <summary>
        /// Each item is {id, attr, value, from} as set takes them; then flush.
        /// </summary>
        public void setNFlush(JArray array) {
            foreach (JObject item in array.OfType<JObject>()) {
                set((string)item["id"], (string)item["attr"], item["value"], (string)item["from"]);
            }
            flush();
        }

        public void setNFlushMultiOrderBook(JArray array) {
            setNFlush(array);
        }

        public void showScreen(string layoutName, bool cascaded, bool single, bool child) {
            screenDelegate.showScreen(this, layoutName, cascaded, single, child);
        }

        public void closeScreenLayout(string layoutName) {
            screenDelegate.closeScreenLayout(layoutName);
        }

        public void closeScreen() {
            screenDelegate.closeScreen(this);
        }

        public void setResult(JObject result) {
            screenDelegate.setResult(this, result);
        }

        public void setScreenSize(int width, int height) {
            screenDelegate.setScreenSize(this, width, height);
        }

        public Point getScreenLocation() {
            return screenDelegate.getScreenLocation();
        }

        public void setTitle(string title) {
            layoutParseListener.onParseTitle(this, title);
        }

        public void log(string message) {
            Console.WriteLine(message);
        }

        public void setPreference(string key, JToken value) {
            ((Preferences)context).SetValue(key, value is JValue ? ((JValue)value).Value : value);
        }

        public JToken getPreference(string key) {
            object value = ((Preferences)context).GetValue(key);
            return value != null ? JToken.FromObject(value) : null;
        }

        public void removePreference(string key) {
            ((Preferences)context).RemoveValue(key);
        }

        public void setLocalPreference(string key, string value) {
            screenDelegate.setLocalPreference(key, value);
        }

        public string getLocalPreference(string key, string def) {
            return screenDelegate.getLocalPreference(key, def);
        }

        public string getPlatform() {
            return Environment.OSVersion.Platform.ToString();
        }

        public string getMedia() {
            return Application.ProductName;
        }

        /// <summary>
        /// The servers the session's requests go to.
        /// </summary>
        public string getService() {
            return ((DataContext)context).BuildJoinedCodes();
        }

        public string getVersion() {
            return ((DataContext)context).GetVersion();
        }

        public string getLocale() {
            return ((DataContext)context).locale;
        }

        /// <summary>
        /// The first IPv4 address of this machine.
        /// </summary>
        public string getIP() {
            IPAddress address = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            return address != null ? address.ToString() : IPAddress.Loopback.ToString();
        }

        /// <summary>
        /// The session code the requests carry.
        /// </summary>
        public int getSource() {
            return ((DataContext)context).GetSessionCode();
        }

        public string getDeviceInfo() {
            return Environment.MachineName + " " + Environment.OSVersion.VersionString;
        }

        public string getDeviceInfoIP() {
            return getDeviceInfo() + " " + getIP();
        }

        /// <summary>
        /// Drops the session's connection and connects again.
        /// </summary>
        public void reconnectRealtime() {
            SocketClientOf().Disconnect();
            SocketClientOf().StartWorker();
        }

        /// <summary>
        /// reconnectRealtime once the UI thread is idle, after the calling script has returned.
        /// </summary>
        public void reconnectDelay() {
            BeginInvoke(new MethodInvoker(reconnectRealtime));
        }

        private App.Sockets.SocketClient SocketClientOf() {
            return ((EntryStoreBase)context).GetSocket();
        }

        /// <summary>
        /// Copies a picture of the view root to the clipboard.
        /// </summary>
        public void screenCapture() {
            using (Bitmap bitmap = new Bitmap(Math.Max(1, Width), Math.Max(1, Height))) {
                DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
                Clipboard.SetImage(bitmap);
            }
        }

        public void copyToClipboard(string text) {
            Clipboard.SetText(text);
        }

        /// <summary>
        /// The main window's dialog for setting a new password.
        /// </summary>
        public void showForgotPassword() {
            AppHost.MainWindow.ShowLoginDialog();
        }

        /// <summary>
        /// Calls the overload of a host method that fits the script's argument count, converting
        /// the arguments to its parameter types and the result back to a script value.
        /// </summary>
        private sealed class ScriptCallback {
            private readonly object target;
            private readonly MethodInfo[] overloads;

            private ScriptCallback(object target, MethodInfo[] overloads) {
                this.target = target;
                this.overloads = overloads;
            }

            /// <summary>
            /// A callback whose Method.Name is name, the name ScriptSession.BindCallback gives it
            /// in the script.
            /// </summary>
            public static ExternalBuffer Create(object target, string name, MethodInfo[] overloads) {
                Type[] parameters = { typeof(ScriptCallback), typeof(JsValue), typeof(bool), typeof(JsValue[]), typeof(ushort), typeof(IntPtr) };
                DynamicMethod method = new DynamicMethod(name, typeof(JsValue), parameters, typeof(ScriptCallback), true);
                ILGenerator il = method.GetILGenerator();
                for (short i = 0; i < parameters.Length; i++) {
                    il.Emit(OpCodes.Ldarg, i);
                }
                il.Emit(OpCodes.Call, typeof(ScriptCallback).GetMethod("Invoke"));
                il.Emit(OpCodes.Ret);
                return (ExternalBuffer)method.CreateDelegate(typeof(ExternalBuffer), new ScriptCallback(target, overloads));
            }

            public JsValue Invoke(JsValue callee, bool isConstructCall, JsValue[] arguments, ushort argumentCount, IntPtr callbackState) {
                int count = argumentCount - 1;
                MethodInfo method = overloads.OrderBy(m => m.GetParameters().Length >= count ? m.GetParameters().Length - count : 1000 - m.GetParameters().Length).First();
                ParameterInfo[] parameters = method.GetParameters();
                object[] values = new object[parameters.Length];
                for (int i = 0; i < parameters.Length && i < count; i++) {
                    object value = ScriptSession.ToNative(arguments[i + 1]);
                    Type type = parameters[i].ParameterType;
                    if (value is JToken) {
                        value = ((JToken)value).ToString(Newtonsoft.Json.Formatting.None);
                    }
                    values[i] = value == null || type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                }
                object result = method.Invoke(target, values);
                if (result is string) {
                    return JsValue.FromString((string)result);
                } else if (result is bool) {
                    return JsValue.FromBoolean((bool)result);
                } else if (result is int) {
                    return JsValue.FromInt((int)result);
                }
                return JsValue.Undefined;
            }
        }
    }
}
