using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using App.Controls2;
using dravirex.widget;
using mpeservice;
using Newtonsoft.Json.Linq;
using Stubs;
using Xunit;
using static Tests.App.Helpers;

namespace Tests.App
{
    // The web calls of scripts (MPEJavaScript) and the signature view, against the stand-in web server, with made-up
    // strings (content type, method, paths and field names are hidden ones). The base addresses (Labels) are hidden
    // strings too: here they point at the stand-in.
    public class WebTests : IDisposable
    {
        const string WebKey = "web key of the stand-in";
        static readonly Type Labels = typeof(MPEJavaScript).Assembly.GetType("App.Sockets.Labels");
        static readonly string[] Bases = { "header", "caption", "title", "message" };

        readonly MadeUpStrings strings = new MadeUpStrings();
        readonly string[] oldBases = Bases.Select(b => (string)Labels.GetField(b, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).ToArray();
        readonly string oldKey = PayloadEncoder.Key;
        readonly string stored = Path.GetFullPath("stored");
        readonly string address;
        readonly WebServer server;

        public WebTests()
        {
            try
            {
                RuntimeHelpers.RunClassConstructor(Labels.TypeHandle);   // else it would set the addresses over again
                int port = FreePort();
                address = "http://127.0.0.1:" + port + "/";
                server = new WebServer(port, WebKey, Directory.CreateDirectory(stored).FullName);
                server.Start();
                foreach (string b in Bases)
                {
                    Labels.GetField(b, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, address);
                }
                PayloadEncoder.Key = WebKey;
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            server?.Stop();
            for (int i = 0; i < Bases.Length; i++)
            {
                Labels.GetField(Bases[i], BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, oldBases[i]);
            }
            PayloadEncoder.Key = oldKey;
            strings.Dispose();
        }

        // The screen a script runs in: keeps the script call a reply is handed to.
        class Root : MPEViewRoot
        {
            public string called;
            public override void executeScript(string script) { called = script; }
        }

        /// <summary>Runs the call, closes the modal MessageDialog it shows (if any) and returns the dialog's text.</summary>
        static string DialogShownBy(Action call)
        {
            string shown = null;
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    MessageDialog dialog = Application.OpenForms.OfType<MessageDialog>().FirstOrDefault(d => !d.InvokeRequired);   // this thread's dialog
                    if (dialog != null)
                    {
                        shown = dialog.Controls.OfType<Label>().First().Text;
                        dialog.Close();
                    }
                };
                timer.Start();
                call();
            }
            return shown;
        }

        [Fact]
        public void JsonGetIsParsedAndHandedToTheScript()
        {
            Root root = new Root();
            new MPEJavaScript(root).httpCall("funds?p=", "{\"code\":\"A\"}", "fund");
            // the stand-in answers with the path and the parameter it decrypted
            Assert.StartsWith("onFundReceived(", root.called);
            JObject reply = JObject.Parse(root.called.Substring(15, root.called.Length - 16));
            Assert.Equal("/funds", (string)reply["path"]);
            Assert.Equal("{\"code\":\"A\"}", (string)reply["param"]);
        }

        [Fact]
        public void PostReplyIsReturned()
        {
            string reply = new MPEJavaScript(new Root()).httpPost(address, "orders", "{\"lots\":2}", false);
            Assert.Equal("{\"lots\":2}", (string)JObject.Parse(reply)["body"]);
            Assert.Equal("/" + S("StringAt861") + "orders", (string)JObject.Parse(reply)["path"]);
        }

        [Fact]
        public void HttpErrorIsShownWithTheBodyOfThe400Reply()
        {
            PayloadEncoder.Key = "not the stand-in's web key";
            string shown = DialogShownBy(() => new MPEJavaScript(null).downloadPdfAndOpen("statement?p=", "{}", "s.pdf", "fund"));
            Assert.StartsWith("bad parameter", shown);
        }

        static void Call(object target, string name, params object[] args)
        {
            target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
        }

        [Fact]
        public void DrawnSignatureIsSavedAndPostedAsPng()
        {
            MPESignatureView view = new MPESignatureView(new global::App.Controls2.AppContext(), 1f) { Size = new Size(100, 50) };
            Control pad = (Control)typeof(MPESignatureView).GetField("pad", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
            Call(pad, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 25, 0));
            Call(pad, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 90, 25, 0));
            Call(pad, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 90, 25, 0));

            string name = "sig" + S("dxx"), posted = Path.Combine(stored, name);
            string shown = DialogShownBy(() =>
            {
                Call(pad, "SubmitSignatureAsync", "7", "sig", 100, 50);
                Until(() => File.Exists(posted) && new FileInfo(posted).Length > 8, pump: true);
            });

            Assert.Null(shown);
            byte[] png = File.ReadAllBytes(posted);
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, png.Take(8));
            Assert.Equal(File.ReadAllBytes(S("CachedText899") + name), png);
            using (Bitmap saved = new Bitmap(new MemoryStream(png)))
            {
                Assert.Equal(Color.Black.ToArgb(), saved.GetPixel(50, 25).ToArgb());
                Assert.Equal(0, saved.GetPixel(50, 5).A);
            }
        }
    }
}
