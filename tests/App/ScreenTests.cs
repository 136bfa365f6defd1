using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using App.Controls2;
using App.Sockets;
using Newtonsoft.Json.Linq;
using Screens;
using Xunit;

namespace Tests.App
{
    // Layout screens in the main window that AppHost.Main starts (MainFormTests sets up the start, its made-up string
    // table and the stand-in server). The screen's layout and script are the test's own.
    [Collection("StringTable")]
    public class ScreenTests : IClassFixture<ScreenTests.Start>
    {
        const string Script = @"var refreshes = 0;
function onTransactionReceived(m) { setLocalPreference('push', JSON.stringify(m)); }
function updateQuickMenu() { refreshes++; setLocalPreference('refreshes', '' + refreshes); }";

        // One start for the tests here, with layouts of the test's own.
        public class Start : IDisposable
        {
            readonly MainFormTests start = new MainFormTests();

            public Start()
            {
                string res = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res");
                Directory.CreateDirectory(Path.Combine(res, "layout"));
                Directory.CreateDirectory(Path.Combine(res, "script"));
                File.WriteAllText(Path.Combine(res, "script", "s.js"), Script);
                foreach (string name in new[] { "quotes", "orders", Key("CachedText1200") })   // the latter shows the quick menus
                {
                    File.WriteAllText(Path.Combine(res, "layout", name + ".xml"),
                        "<MPEFrameLayout xmlns:mpe='urn:mpe' mpe:layout_width='match_parent' mpe:layout_height='match_parent' mpe:width='300' mpe:height='200' mpe:title='" + name + "' mpe:script='s.js'/>");
                }
            }

            public void Dispose() => start.Dispose();
        }

        readonly MainForm main = AppHost.bmm;

        T On<T>(Func<T> f) => (T)main.Invoke(f);

        static bool Until(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++)
            {
                Thread.Sleep(100);
            }
            return done();
        }

        LayoutScreenForm Open(string layout) => On(() =>
        {
            main.OpenScreen(null, layout);
            return main.MdiChildren.OfType<LayoutScreenForm>().Last(s => s.LayoutName == layout);
        });

        [Fact]
        public void OpenedScreenIsAddedAsTheSelectedTab()
        {
            LayoutScreenForm screen = Open("quotes");
            AnimatedDragPanel[] tabs = On(() => main.Controls.OfType<TopBar>().Single().TabPanel.Controls.OfType<AnimatedDragPanel>().ToArray());
            AnimatedDragPanel tab = tabs.Single(t => t.GetWindow() == screen);
            Assert.Equal(System.Drawing.Color.FromArgb(184, 185, 189).ToArgb(), tab.BackColor.ToArgb());
            Assert.All(tabs.Where(t => t != tab), t => Assert.NotEqual(tab.BackColor, t.BackColor));
            Assert.Same(screen, On(() => main.ActiveMdiChild));
        }

        [Fact]
        public void PushReachesTheScriptOfTheScreenThatSubscribed()
        {
            LayoutScreenForm subscribed = Open("orders");
            LayoutScreenForm other = Open(Key("CachedText1200"));
            On(() => { subscribed.registerPushScreen(null, new List<string> { "p9" }); return 0; });
            JsonMessage push = new JsonMessage();
            push.qr(JObject.Parse("{'t862':{'t606':'p9'}}".Replace("t862", Key("StringAt862")).Replace("t606", Key("StringAt606"))));
            main.OnReceived(AppHost.bmk.GetSocket(), push);
            Assert.True(Until(() => subscribed.getLocalPreference("push", null) != null));
            Assert.Contains("\"p9\"", subscribed.getLocalPreference("push", null));
            Assert.Null(other.getLocalPreference("push", null));
        }

        [Fact]
        public void QuickMenusAreAddedMovedDeletedAndKept()
        {
            LayoutScreenForm menus = Open(Key("CachedText1200"));
            string[] names = On(() =>
            {
                menus.onAddQuickMenu("{'name':'A'}");
                menus.onAddQuickMenu("{'name':'B'}");
                menus.onAddQuickMenu("{'name':'C'}");
                menus.onUpQuickMenu(2);     // A C B
                menus.onDownQuickMenu(0);   // C A B
                menus.onDeleteQuickMenu(1); // C B
                menus.onUpQuickMenu(0);     // the first stays first
                return menus.getQuickMenu().Select(m => (string)m["name"]).ToArray();
            });
            Assert.Equal(new[] { "C", "B" }, names);
            Assert.Equal("6", menus.getLocalPreference("refreshes", null));   // the quick-menu screen reloaded on each change
            string kept = (string)new TerminalSession().GetValue(Key("CachedText1123"));
            Assert.Equal(new[] { "C", "B" }, JArray.Parse(kept).Select(m => (string)m["name"]).ToArray());
        }

        static string Key(string accessor) =>
            (string)typeof(MainForm).Assembly.GetType("App.Strings.StringTable").GetMethod(accessor).Invoke(null, null);
    }
}
