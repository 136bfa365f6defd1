using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using App.Controls2;
using dravirex.widget;
using mpeservice;
using Stubs;
using Xunit;

namespace Tests.App
{
    public class WebTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        private readonly int port;
        private readonly WebServer server;

        public WebTests()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            server = new WebServer(port, "web key of the stand-in", folder);
            server.Start();
        }

        public void Dispose()
        {
            server.Stop();
        }

        /// <summary>Runs the call, closes the modal MessageDialog it shows and returns the dialog's text.</summary>
        private static string DialogShownBy(Action call)
        {
            string shown = null;
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                MessageDialog dialog = Application.OpenForms.OfType<MessageDialog>().FirstOrDefault();
                if (dialog != null)
                {
                    shown = dialog.Controls.OfType<Label>().First().Text;
                    dialog.Close();
                }
            };
            timer.Start();
            call();
            timer.Dispose();
            return shown;
        }

        [Fact]
        public void HttpErrorIsShownWithTheBodyOfThe400Reply()
        {
            PayloadEncoder.Key = "not the stand-in's web key";

            string shown = DialogShownBy(() => new MPEJavaScript(null).downloadPdfAndOpen("http://127.0.0.1:" + port + "/statement?p=", "{}", "s.pdf", ""));

            Assert.StartsWith("bad parameter", shown);
        }

        private static object Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
        }

        [Fact]
        public void DrawnSignatureIsSavedAsPng()
        {
            PayloadEncoder.Key = "web key of the stand-in";
            MPESignatureView view = new MPESignatureView(new global::App.Controls2.AppContext(), 1f);
            view.Size = new Size(100, 50);
            Control pad = (Control)typeof(MPESignatureView).GetField("pad", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
            pad.GetType().GetField("PATH", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pad, folder + "/");
            Call(pad, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 25, 0));
            Call(pad, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 90, 25, 0));
            Call(pad, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 90, 25, 0));

            DialogShownBy(() => Call(pad, "SubmitSignatureAsync", "7", "sig", 100, 50));

            using (Bitmap saved = new Bitmap(Path.Combine(folder, "sig")))
            {
                Assert.Equal(Color.Black.ToArgb(), saved.GetPixel(50, 25).ToArgb());
                Assert.Equal(0, saved.GetPixel(50, 5).A);
            }
        }
    }
}
