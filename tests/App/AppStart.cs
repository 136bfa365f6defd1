using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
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
using static Tests.App.Helpers;

namespace Tests.App
{
    // The helpers the tests of the program share: S reads a string-table accessor (see MadeUpStrings), Until waits.
    public static class Helpers
    {
        static readonly Type Table = typeof(MainForm).Assembly.GetType("App.Strings.StringTable");
        internal static string[] Cache => (string[])Table.GetField("Cache", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);

        /// <summary>The text a StringTable accessor gives now.</summary>
        public static string S(string accessor) => (string)Table.GetMethod(accessor).Invoke(null, null);

        internal static void LoadAll()
        {
            foreach (MethodInfo accessor in Table.GetMethods(BindingFlags.Public | BindingFlags.Static).Where(m => m.GetParameters().Length == 0))
            {
                accessor.Invoke(null, null);
            }
        }

        public static int FreePort()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            return port;
        }

        /// <summary>Checks done every step ms until it holds, at most 15 s; pump runs this thread's window messages meanwhile
        /// (for windows the test made on its own thread).</summary>
        public static bool Until(Func<bool> done, bool pump = false, int step = 50)
        {
            for (int i = 0; i < 15000 / step && !done(); i++)
            {
                if (pump)
                {
                    Application.DoEvents();
                }
                Thread.Sleep(step);
            }
            return done();
        }
    }

    // A temporary working directory for the files the program writes there; deleted again on Dispose.
    public class WorkingDirectory : IDisposable
    {
        readonly string oldDirectory = Environment.CurrentDirectory;

        public WorkingDirectory()
        {
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        }

        public virtual void Dispose()
        {
            string dir = Environment.CurrentDirectory;
            Environment.CurrentDirectory = oldDirectory;
            Directory.Delete(dir, true);
        }
    }

    // The program's string table is blank, so every message type, JSON key, file name and HTTP field would be the same.
    // For the time of a test it holds made-up distinct values instead (test-only input, never the real strings):
    // "t<index>", with the push types "p<index>" under the push prefix "p" (CachedText956); it runs in a temporary
    // working directory, as relative file names then are.
    public class MadeUpStrings : WorkingDirectory
    {
        readonly string[] saved;

        public MadeUpStrings()
        {
            LoadAll();
            string[] cache = Cache;
            saved = (string[])cache.Clone();
            for (int i = 0; i < cache.Length; i++)
            {
                // entries the table itself gives as empty stay empty (those below 446 and from 892 to 1316)
                if (!(cache[i] == "" && (i < 446 || (i >= 892 && i <= 1316))))
                {
                    cache[i] = (i >= 1201 && i <= 1225 ? "p" : "t") + i;
                }
            }
            cache[956] = "p";
        }

        public override void Dispose()
        {
            saved.CopyTo(Cache, 0);
            base.Dispose();
        }
    }


    // The program's start as AppHost.Main runs it, with made-up strings, against the stand-in trading server; the
    // server group the session uses points at it. It is given the account A1 "Ann" and a master data file holding the
    // stock TLKM. Files given to Write go under the build folder's res/ and are deleted again, as are the start's
    // working directory and whatever it wrote there.
    public class AppStart : IDisposable
    {
        public readonly ConcurrentQueue<string> Dialogs = new ConcurrentQueue<string>();
        volatile bool disposed;
        readonly string res = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res");
        readonly List<string> created = new List<string>();
        readonly MadeUpStrings strings = new MadeUpStrings();
        Thread ui;
        public TradingServer Server;
        public MainForm Main;

        public AppStart() : this(null)
        {
        }

        protected AppStart(Action<AppStart> files)
        {
            try
            {
                string icon = Path.GetFullPath("app.ico");
                Cache[332] = icon;
                using (FileStream file = File.Create(icon))
                {
                    SystemIcons.Application.Save(file);
                }
                // one push channel, "p9", that screens may subscribe to, and the layouts of the two screens the start opens
                Write(Path.Combine(S("CachedText905"), S("CachedText1135")), "<t1136 xmlns:t605='urn:t'><t603 t605:t606='p9'/></t1136>");
                foreach (string layout in new[] { S("StringAt554"), S("StringAt647") })
                {
                    Write(Path.Combine("layout", layout + ".xml"), "<MPEFrameLayout xmlns:mpe='urn:mpe' mpe:width='300' mpe:height='200'/>");
                }
                files?.Invoke(this);
                int port = FreePort();
                Server = new TradingServer(port, new[] { "StringAt862", "StringAt639", "StringAt606", "StringAt864", "GetString224", "CachedText953", "CachedText954" }.Select(S).ToArray());
                Server.Start();
                TerminalSession setup = new TerminalSession();
                setup.SetValue(S("GetString366"), "127.0.0.1:" + port);
                setup.SetValue(S("GetString367"), "stand-in");
                setup.SaveContent(S("GetString360"));

                JObject stock = new JObject { [S("StringAt606")] = "TLKM", [S("StringAt607")] = "Telkom" };
                JObject master = new JObject { [S("CachedText1165")] = new JArray(stock), [S("CachedText1167")] = new JArray(), [S("CachedText1168")] = new JArray() };
                File.WriteAllText("master.json", master.ToString());

                AppHost.MainWindow = null;
                ui = new Thread(() => AppHost.Main(new[] { "A1", "Ann", "master.json" }));
                ui.SetApartmentState(ApartmentState.STA);
                ui.IsBackground = true;
                ui.Start();
                if (!Until(() => AppHost.MainWindow != null && AppHost.MainWindow.IsHandleCreated))
                {
                    throw new TimeoutException("the main window did not open");
                }
                Main = AppHost.MainWindow;
                // the start's screens are activated in turn, the last one shown last; tests begin once it is
                if (!Until(() => On(() => (Main.ActiveMdiChild as LayoutScreenForm)?.LayoutName == S("StringAt554"))))
                {
                    throw new TimeoutException("the start's screens did not open");
                }
                // answers the program's message dialogs with OK and its questions (closing the window) with Yes
                On(() =>
                {
                    System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 100 };
                    answer.Tick += (s, e) =>
                    {
                        if (disposed)
                        {
                            answer.Stop();   // the dialogs of later tests are theirs
                            return;
                        }
                        foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        {
                            if (form is MessageDialog || form.GetType().Name == "MessageBoxForm")
                            {
                                Dialogs.Enqueue(string.Concat(form.Controls.OfType<Label>().Select(l => l.Text)));
                                form.DialogResult = form is MessageDialog ? DialogResult.OK : DialogResult.Yes;
                            }
                        }
                    };
                    answer.Start();
                    return 0;
                });
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>Writes a file under res/; it (or the first folder made for it) is deleted on Dispose.</summary>
        public void Write(string name, string text)
        {
            string file = Path.Combine(res, name);
            string top = file;
            for (string dir = Path.GetDirectoryName(file); !Directory.Exists(dir); dir = Path.GetDirectoryName(dir))
            {
                top = dir;
            }
            created.Add(top);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
        }

        public T On<T>(Func<T> f) => (T)Main.Invoke(f);

        public void Dispose()
        {
            disposed = true;
            // The window stays open: under Mono, closing it with screens docked in it can hang in the X11 driver
            // (MdiClient.ChildFormClosed waits for an unmap that never comes) and block every later window.
            // the process would end with the window; here the session's connection is closed instead
            if (ui != null)
            {
                AppHost.AccountSession?.GetSocket().Reset();
            }
            Server?.Stop();
            foreach (string path in Enumerable.Reverse(created))
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
                File.Delete(path);
            }
            strings.Dispose();
        }
    }
}
