using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using App.Controls2;
using App.Sockets;
using Newtonsoft.Json.Linq;
using Screens;
using Stubs;
using Xunit;

namespace Tests.App
{
    [CollectionDefinition("StringTable", DisableParallelization = true)]
    public class StringTableCollection
    {
    }

    // The main window as AppHost.Main starts it, against the stand-in server. The program's string table is blank,
    // so every message type, JSON key and file name would be the same; here it holds made-up distinct values for the
    // time of a test: "t<index>", with the push types "p<index>" under the push prefix "p" (CachedText956).
    [Collection("StringTable")]
    public class MainFormTests : IDisposable
    {
        static readonly Type Table = typeof(MainForm).Assembly.GetType("App.Strings.StringTable");
        static string[] Cache => (string[])Table.GetField("Cache", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        static string S(string accessor) => (string)Table.GetMethod(accessor).Invoke(null, null);

        readonly string[] saved = (string[])Cache.Clone();
        readonly string oldDirectory = Environment.CurrentDirectory;
        readonly string res = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res");
        readonly ConcurrentQueue<string> dialogs = new ConcurrentQueue<string>();
        readonly TradingServer server;
        readonly Thread ui;
        readonly MainForm main;

        public MainFormTests()
        {
            foreach (MethodInfo accessor in Table.GetMethods(BindingFlags.Public | BindingFlags.Static).Where(m => m.GetParameters().Length == 0))
            {
                accessor.Invoke(null, null);
            }
            string[] cache = Cache;
            for (int i = 0; i < cache.Length; i++)
            {
                // entries the table itself gives as empty stay empty (those below 446 and from 892 to 1316)
                if (!(cache[i] == "" && (i < 446 || (i >= 892 && i <= 1316))))
                {
                    cache[i] = (i >= 1201 && i <= 1225 ? "p" : "t") + i;
                }
            }
            cache[956] = "p";
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            cache[332] = Path.GetFullPath("app.ico");
            using (FileStream icon = File.Create(cache[332]))
            {
                SystemIcons.Application.Save(icon);
            }
            // one push channel, "p9", that screens may subscribe to, and the layouts of the two screens the start opens
            Directory.CreateDirectory(Path.Combine(res, "t905"));
            File.WriteAllText(Path.Combine(res, "t905", "t1135"), "<t1136 xmlns:t605='urn:t'><t603 t605:t606='p9'/></t1136>");
            Directory.CreateDirectory(Path.Combine(res, "layout"));
            foreach (string layout in new[] { "t554", "t647" })
            {
                File.WriteAllText(Path.Combine(res, "layout", layout + ".xml"), "<MPEFrameLayout xmlns:mpe='urn:mpe' mpe:width='300' mpe:height='200'/>");
            }
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            server = new TradingServer(port, new[] { S("StringAt862"), S("StringAt639"), S("StringAt606"), S("StringAt864"), S("GetString224"), S("CachedText953"), S("CachedText954") });
            server.Start();
            // the user-defined server group points the session at the stand-in
            TerminalSession setup = new TerminalSession();
            setup.SetValue(S("GetString366"), "127.0.0.1:" + port);
            setup.SetValue(S("GetString367"), "stand-in");
            setup.SaveContent(S("GetString360"));

            AppHost.bmm = null;
            ui = new Thread(AppHost.Main);
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(Until(() => AppHost.bmm != null && AppHost.bmm.IsHandleCreated), "the main window did not open");
            main = AppHost.bmm;
            // answers the program's message dialogs with OK and its questions (closing the window) with Yes
            On(() =>
            {
                System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 100 };
                answer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (form is MessageDialog || form.GetType().Name == "MessageBoxForm")
                        {
                            dialogs.Enqueue(string.Concat(form.Controls.OfType<Label>().Select(l => l.Text)));
                            form.DialogResult = form is MessageDialog ? DialogResult.OK : DialogResult.Yes;
                        }
                    }
                };
                answer.Start();
                return 0;
            });
        }

        public void Dispose()
        {
            if (!main.IsDisposed)
            {
                // the windows the main window doesn't own (loading window, warnings) first, then the main window
                main.BeginInvoke(new MethodInvoker(() =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f != main && f.MdiParent == null).ToList())
                    {
                        form.Close();
                    }
                    main.Close();
                }));
            }
            ui.Join(10000);
            server.Stop();
            Directory.Delete(Path.Combine(res, "t905"), true);
            Environment.CurrentDirectory = oldDirectory;
            saved.CopyTo(Cache, 0);
        }

        T On<T>(Func<T> f) => (T)main.Invoke(f);

        static bool Until(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++)
            {
                Thread.Sleep(150);
            }
            return done();
        }

        JObject Push(string type, JObject body) => new JObject { [S("StringAt862")] = new JObject { [S("StringAt606")] = type }, [S("StringAt639")] = body };

        [Fact]
        public void TimeSyncWarningIsShownOnceWhileIdle()
        {
            MethodInfo startDelayer = typeof(MainForm).GetMethod("StartDelayer", BindingFlags.Instance | BindingFlags.NonPublic);
            int shown = On(() =>
            {
                startDelayer.Invoke(main, null);
                startDelayer.Invoke(main, null);
                return Application.OpenForms.OfType<Delayer>().Count();
            });
            Assert.Equal(1, shown);
        }

        [Fact]
        public void ForcedLogoutShowsTheReasonAndClosesTheWindow()
        {
            Assert.True(Until(() =>
            {
                server.Push(Push(S("CachedText1213"), new JObject { [S("GetString48")] = "signed in elsewhere" }), false);
                return main.IsDisposed;
            }));
            Assert.Contains("signed in elsewhere", dialogs);
        }
    }
}
