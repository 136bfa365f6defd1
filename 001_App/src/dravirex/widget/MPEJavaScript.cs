/*
 * A bridge of string-based methods that forward to the owning MPEViewRoot, converting between text
 * and Json.NET tokens along the way. Incoming JSON strings are parsed into JObject or JArray
 * before forwarding. Values read back are wrapped as {"value": ...} objects and returned as text.
 * A few methods do the work themselves: opening web links, building Wakaf requests, making HTTP
 * calls through ApiClient and downloading a PDF. Their results go back through
 * parent.onResponseAPI under a named callback. Every call depends on the parent given to the
 * constructor.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Newtonsoft.Json.Linq;
using dravirex.widget;
using System.Windows.Forms;
using MotionTrade.com.dravano.api;
using App.Controls2;
using App.Sockets;
using Screens;
using Newtonsoft.Json;

namespace dravirex.widget
{
    public class MPEJavaScript
    {
        /// <summary>
        /// The view every call is forwarded to; it is set only by the constructor, so with a null
        /// parent the forwarding calls throw NullReferenceException.
        /// </summary>
        private MPEViewRoot parent = null;
        public MPEJavaScript(MPEViewRoot parent)
        {
            this.parent = parent;
        }
        /**
         * @function
         * @name performTransaction
         * @param json
         */
        public string performTransaction(bool encrypted, string json)
        {
            // json must be JSON object text; JObject.Parse throws JsonReaderException on anything
            // else, e.g. "[1]", before the parent is reached.
            return parent.performTransaction(encrypted, JObject.Parse(json));
        }

        /**
         * @function
         * @name pollTransaction
         * @param json
         */
        public string pollTransaction(bool encrypted, string json)
        {
            // Same parsing rule as performTransaction; the encrypted flag is passed through
            // untouched.
            return parent.pollTransaction(encrypted, JObject.Parse(json));
        }

        /**
         * @function
         * @name alert
         * @param message
         */
        public void alert(string message)
        {
            parent.alert(message);
        }

        /**
         * @function
         * @name confirm
         * @param message
         * @returns {boolean}
         */
        public bool confirm(string message)
        {
            return parent.confirm(message);
        }

        public bool confirmCustom(string message, string left_text, string right_text)
        {
            return parent.confirmCustom(message, left_text, right_text);
        }

        public void alertClose(string message)
        {
            parent.alertClose(message);
        }

        /// <summary>
        /// Shorthand chain: get(id) calls get(id, null), which calls get(id, null, null), so
        /// omitted arguments reach the parent as null.
        /// </summary>
        public string get(string id)
        {
            return get(id, null);
        }

        public string get(string id, string attr)
        {
            return get(id, attr, null);
        }

        /**
         * @function
         * @name get
         * @param id - string
         * @param attr - string
         * @param from - string
         * @returns string
         */
        public string get(string id, string attr, string from)
        {
            // The result is wrapped so callers always receive an object: a found token 42 gives
            // {"value": 42}, while a null result gives "{}" with no value key.
            JToken obj = parent.get(id, attr, from);
            JObject v = new JObject();
            if (obj != null)
                v["value"] = obj;

            return v.ToString();
        }

        /// <summary>
        /// Same null-filling chain as get, ending in the four-argument overload.
        /// </summary>
        public void set(string id, string value)
        {
            set(id, null, value);
        }

        public void set(string id, string attr, string value)
        {
            set(id, attr, value, null);
        }

        /**
         * @function
         * @name set
         * @param id - string
         * @param attr - string
         * @param value
         * @param from - string
         */
        public void set(string id, string attr, string value, string from)
        {
            // value is a JSON envelope, not the raw value: '{"value": "abc"}' forwards the token
            // "abc". An envelope without a value key forwards null, and non-object text throws
            // before the parent is called.
            JObject obj = JObject.Parse(value);
            parent.set(id, attr, obj["value"], from);
        }

        /**
         * @function
         * @name flush
         */
        public void flush()
        {
            parent.flush();
        }

        /// <summary>
        /// The whole batch arrives as one JSON array text, which must parse as an array or
        /// JArray.Parse throws.
        /// </summary>
        public void setNFlush(string array)
        {
            JArray arrayObj = JArray.Parse(array);
            parent.setNFlush(arrayObj);
        }

        public void setNFlushMultiOrderBook(string array)
        {
            JArray arrayObj = JArray.Parse(array);
            parent.setNFlushMultiOrderBook(arrayObj);
        }

        /**
         * @function
         * @name showScreen
         * @param layout - string
         * @param cascaded - boolean
         * @param single - boolean
         * @param child - boolean
         */
        public void showScreen(string layout)
        {
            // Any layout starting with "http" is treated as a link and never reaches
            // parent.showScreen. Each overload repeats this check, so calling any of them directly
            // behaves the same. A null layout throws here.
            if (layout.StartsWith("http"))
            {
                openWebLink(layout);
                return;
            }
            showScreen(layout, false);
        }

        /// <summary>
        /// Launches the link only when it parses as an absolute http or https URI. Otherwise, e.g.
        /// "httpdocs/page", nothing happens and no error is raised.
        /// </summary>
        private static void openWebLink(string link)
        {
            Uri uri;
            if (Uri.TryCreate(link, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                // AbsoluteUri passes the normalised form of the parsed link rather than the
                // original text.
                Process.Start(uri.AbsoluteUri);
            }
        }

        public void showScreen(string layout, bool cascaded)
        {
            if (layout.StartsWith("http"))
            {
                openWebLink(layout);
                return;
            }
            showScreen(layout, cascaded, false);
        }
        public void showScreen(string layout, bool cascaded, bool single)
        {
            if (layout.StartsWith("http"))
            {
                openWebLink(layout);
                return;
            }
            showScreen(layout, cascaded, single, false);

        }

        public void showScreen(string layout, bool cascaded, bool single, bool child)
        {
            if (layout.StartsWith("http"))
            {
                openWebLink(layout);
                return;
            }
            parent.showScreen(layout, cascaded, single, child);
        }

        /**
         * @function
         * @name closeScreenLayout
         * @param layoutName - string
         */
        public void closeScreenLayout(string layoutName)
        {
            parent.closeScreenLayout(layoutName);
        }

        /**
         * @function
         * @name closeScreen
         */
        public void closeScreen()
        {
            parent.closeScreen();
        }

        /**
         * @function
         * @name setResult
         * @param json
         */
        public void setResult(string json)
        {
            // Same object-only parsing rule as performTransaction.
            parent.setResult(JObject.Parse(json));
        }
        /**
         * @function
         * @name log
         * @param message
         */
        public void log(string message)
        {
            parent.log(message);
        }

        /**
         * @function
         * @name debug
         * @param message
         */
        public void debug(string message)
        {
        }

        /**
         * @function
         * @name auditTransaction
         * @param json
         */
        public void auditTransaction(string json)
        {
            // Written straight to the audit trail as-is; unlike most methods here it is neither
            // parsed nor passed to the parent.
            AppHost.AuditTrail.AppendLogLine(json);
        }

        /**
         * @function
         * @name setPreference
         * @param key - string
         * @param value
         */
        public void setPreference(string key, string value)
        {
            // Uses the same {"value": ...} envelope as set; the local variant below takes the raw
            // string instead.
            JObject obj = JObject.Parse(value);
            parent.setPreference(key, obj["value"]);
        }

        public void setLocalPreference(string key, string value)
        {
            parent.setLocalPreference(key, value);
        }

        /**
         * @function
         * @name getPreference
         * @param key - string
         * @returns string
         */
        public string getPreference(string key)
        {
            // Wrapped like get: a missing preference yields "{}", so callers test for the value
            // key rather than for null.
            var obj = parent.getPreference(key);
            JObject v = new JObject();
            if (obj != null)
                v["value"] = obj;

            return v.ToString();
        }

        /// <summary>
        /// Passes the plain string and default straight through, with no JSON envelope in either
        /// direction.
        /// </summary>
        public string getLocalPreference(string key, string def)
        {
            return parent.getLocalPreference(key, def);
        }

        /**
         * @function
         * @name removePreference
         * @param key - string
         */
        public void removePreference(string key)
        {
            parent.removePreference(key);
        }

        /**
         * @function
         * @name setTitle
         * @param title - string
         */
        public void setTitle(string title)
        {
            parent.setTitle(title);
        }

        /**
         * @function
         * @name getPlatform
         * @returns {*}
         */
        public string getPlatform()
        {
            return parent.getPlatform();
        }

        public string getMedia()
        {
            return parent.getMedia();
        }

        public string getService()
        {
            return parent.getService();
        }

        public string getVersion()
        {
            return parent.getVersion();
        }

        public string getLocale()
        {
            return parent.getLocale();
        }

        public string getIP()
        {
            return parent.getIP();
        }

        /**
         * @function
         * @name reconnectRealtime
         */
        public void reconnectRealtime()
        {
            parent.reconnectRealtime();
        }

        public void reconnectDelay()
        {
            parent.reconnectDelay();
        }

        public int getSource()
        {
            return parent.getSource();
        }
        public void setScreenSize(int width, int height)
        {
            parent.setScreenSize(width, height);
        }

        public void invalidate()
        {
            parent.Invalidate(true);
        }
        public string getScreenLocation()
        {
            // Returned as {"value": {"x": X, "y": Y}}, matching the envelope used by get.
            var location = parent.getScreenLocation();
            JObject v = new JObject();
            v["x"] = location.X;
            v["y"] = location.Y;

            JObject result = new JObject();
            if (v != null)
                result["value"] = v;

            return result.ToString();
        }

        public void screenCapture()
        {
            parent.screenCapture();
        }
        public void getWakafList(string accountId, string dateFrom, string dateTo)
        {
            // Both dates must match "dd/MM/yyyy" exactly: a two-digit day and month and a
            // four-digit year. Anything else throws FormatException before any request is made.
            // With a null provider, the current culture supplies the separator that "/" matches.
            var request = new WakafRequest();
            request.accountId = accountId;
            request.dateFrom = DateTime.ParseExact(dateFrom, "dd/MM/yyyy", null);
            request.dateTo = DateTime.ParseExact(dateTo, "dd/MM/yyyy", null);
            var obj = new Wakaf();
            // The request object is serialised to a JObject from its public members before it is
            // handed to Wakaf.
            var response = obj.getHistory(JObject.FromObject(request));

            parent.onResponseAPI("onWakafList", response);
        }

        /// <summary>
        /// Same flow as getWakafList, but it calls getHistoryWakafNabung; the result is reported
        /// under the same "onWakafList" callback name.
        /// </summary>
        public void getWakafNabung(string accountId, string dateFrom, string dateTo)
        {
            var request = new WakafRequest();
            request.accountId = accountId;
            request.dateFrom = DateTime.ParseExact(dateFrom, "dd/MM/yyyy", null);
            request.dateTo = DateTime.ParseExact(dateTo, "dd/MM/yyyy", null);
            var obj = new Wakaf();
            var response = obj.getHistoryWakafNabung(JObject.FromObject(request));

            parent.onResponseAPI("onWakafList", response);
        }

        public void sendWakaf(string json)
        {
            var wakaf = new Wakaf();

            // The raw JSON string is handed to submit unparsed, unlike the other Wakaf calls,
            // which build a WakafRequest.
            var response = wakaf.submit(json);

            parent.onResponseAPI("onWakafCreate", response);
        }

        /// <summary>
        /// Downloads the text at url and reports it as {"message": text} under the callback name
        /// chosen by the caller. Any failure, such as a bad URL or a network error, is shown in a
        /// message box with the full exception text, and no callback is made.
        /// </summary>
        public void getFileTxt(string url, string function)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    var msg = client.DownloadString(url);
                    JObject response = new JObject();
                    response.Add("message", msg);

                    parent.onResponseAPI(function, response);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }

        /// <summary>
        /// Only regId is set; the other WakafRequest members keep their defaults when serialised.
        /// </summary>
        public void cancelWakaf(int regId)
        {
            WakafRequest request = new WakafRequest();
            request.regId = regId;

            var wakaf = new Wakaf();
            var response = wakaf.cancel(JObject.FromObject(request));

            parent.onResponseAPI("onWakafCancel", response);
        }

        /// <summary>
        /// Reported under "onWakafCancel", like cancelWakaf.
        /// </summary>
        public void cancelWakafNabung(int regId)
        {
            WakafRequest request = new WakafRequest();
            request.regId = regId;

            var wakaf = new Wakaf();
            var response = wakaf.cancelWakafNabung(JObject.FromObject(request));

            parent.onResponseAPI("onWakafCancel", response);
        }

        /// <summary>
        /// Synchronous: the caller waits for the POST to finish and gets the response string
        /// directly rather than through a callback.
        /// </summary>
        public string httpPost(string url, string param, string body, bool isEncrypted)
        {
            var http = new ApiClient();
            return http.SendPost(url, param, body, isEncrypted);
        }

        /// <summary>
        /// type picks which Labels prefix goes before url. For any other type, e.g. "news", no
        /// request is made and an empty JObject is still reported. Every path that completes
        /// reports under "onFundReceived", whatever the type. Any exception is caught, and then no
        /// callback is made.
        /// </summary>
        public void httpCall(string url, string param, string type)
        {
            try
            {
                var http = new ApiClient();
                JObject response = new JObject();
                if (type == "fund")
                    response = http.GetJson(Labels.GetCaption() + url, param);
                else if (type == "referral")
                    response = http.GetJson(Labels.GetHeader() + url, param);
                else if (type == "oam")
                    response = http.GetJson(Labels.GetMessage() + url, param);
                else if (type == "wakaf")
                    response = http.GetJson(Labels.GetTitle() + url, param);
                parent.onResponseAPI("onFundReceived", response);
            }
#pragma warning disable 0168
            catch (Exception e)
#pragma warning restore 0168
            {

            }
        }

        public void httpCallAsync(string url, string param, string type)
        {
            try
            {

                // Runs httpCall on a new thread so the caller returns at once, which means
                // onResponseAPI is invoked from that thread. The try only guards creating and
                // starting the thread, since httpCall catches its own errors.
                ThreadStart threadDelegate = new ThreadStart(() => { httpCall(url, param, type); });
                Thread newThread = new Thread(threadDelegate);
                newThread.Start();

            }
#pragma warning disable 0168
            catch (Exception e)
#pragma warning restore 0168
            {

            }
        }

        /// <summary>
        /// Picks the base prefix as httpCall does, but an unknown type leaves url unchanged and the
        /// request is still sent to it.
        /// </summary>
        public async void downloadPdfAndOpen(string url, string param, string filename, string type)
        {
            var http = new ApiClient();
            if (type == "fund")
                url = Labels.GetCaption() + url;
            else if (type == "referral")
                url = Labels.GetHeader() + url;
            else if (type == "oam")
                url = Labels.GetMessage() + url;
            else if (type == "wakaf")
                url = Labels.GetTitle() + url;

            // The parameters travel encrypted in the URL itself, and the POST carries no body; a
            // null param throws here, outside the try.
            var encrypted = UrlEncoder.encrypt(param.ToString());
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url + encrypted);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "POST";

            try
            {
                // GetResponse blocks until the server answers. Error statuses raise WebException,
                // whose body is shown to the user in the first handler below.
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (Stream streamReader = httpResponse.GetResponseStream())
                {
                    // The save dialog is shown while the response stream is still open; cancelling
                    // it disposes the stream and writes nothing.
                    SaveFileDialog saveFile = new SaveFileDialog();
                    saveFile.DefaultExt = "pdf";
                    saveFile.Filter = "PDF document (*.pdf)|*.pdf";
                    saveFile.RestoreDirectory = true;
                    saveFile.FileName = filename;
                    if (saveFile.ShowDialog() == DialogResult.OK)
                    {
                        var fileInfo = new FileInfo(saveFile.FileName);
                        // FileInfo.Create overwrites any existing file at the chosen path. An
                        // IOException here, e.g. when another program holds the file open, lands
                        // in the "File is already opened." handler.
                        using (FileStream fileStream = fileInfo.Create())
                        {
                            await streamReader.CopyToAsync(fileStream);
                        }
                        try
                        {
                            // Opens the saved PDF with its associated application; a failure to
                            // launch is ignored because the file has already been written.
                            var processStartInfo = new Process();
                            processStartInfo.StartInfo.FileName = saveFile.FileName;
                            processStartInfo.Start();
                        }
#pragma warning disable 0168
                        catch (Exception e)
#pragma warning restore 0168
                        {

                        }
                    }

                }
            }
            catch (WebException webExcp)
            {
                string error = ApiClient.ReadErrorBody(webExcp);

                MessageDialog customMessage = new MessageDialog(error, "Confirm");
                customMessage.ShowDialog();
            }
            catch (IOException ioExcp)
            {
                
                MessageDialog customMessage = new MessageDialog("File is already opened.", "Confirm");
                customMessage.ShowDialog();
            }
            catch (Exception generalEx)
            {
                MessageDialog customMessage = new MessageDialog("Unknown error occured. Please try again or contact our Call Center.", "Confirm");
                customMessage.ShowDialog();
            }
        }

        public string getStockCodeNames()
        {
            // The context must be a TerminalSession, or the cast throws InvalidCastException;
            // Formatting.None returns compact single-line JSON.
            return ((TerminalSession)parent.getMPEContext()).getStockCodeNames().ToString(Formatting.None);
        }

        public string getMasterData(int type)
        {
            return ((TerminalSession)parent.getMPEContext()).getMasterData(type).ToString(Formatting.None);
        }

        public string getDeviceInfo()
        {
            return parent.getDeviceInfo();
        }

        public string getDeviceInfoIP()
        {
            return parent.getDeviceInfoIP();
        }

        public void copyToClipboard(string text)
        {
            parent.copyToClipboard(text);
        }
        public void showForgotPassword()
        {
            parent.showForgotPassword();
        }
    }
}
