using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Controls2;
using App.Sockets;
using Newtonsoft.Json.Linq;
using Screens;
using dravirex.widget;
using Xunit;
using static Tests.App.Helpers;

namespace Tests.App
{
    // The main window that AppHost.Main starts and its layout screens (AppStart: made-up strings, the stand-in server),
    // one start for the tests here. The screens'
    // layouts and script are the test's own.
    public class ScreenTests : IClassFixture<ScreenTests.Start>
    {
        // startup() sends a request of type t1 whose body is {asked: 'me'}
        static string Script() => @"var refreshes = 0;
function onTransactionReceived(m) { setLocalPreference('push', JSON.stringify(m)); }
function updateQuickMenu() { refreshes++; setLocalPreference('refreshes', '' + refreshes); }
function startup() { performTransaction(false, { " + S("StringAt862") + ": { " + S("StringAt606") + ": 't1' }, " + S("StringAt639") + ": { asked: 'me' } }); }";

        public class Start : AppStart
        {
            public Start() : base(start =>
            {
                Cache[1486] = "startup()";   // the screens' startup script (StringTable.ecv), made up as a call of the script's function
                start.Write(Path.Combine("script", "s.js"), Script());
                foreach (string name in new[] { "quotes", "orders", "details", S("CachedText1200") })   // the latter shows the quick menus
                {
                    start.Write(Path.Combine("layout", name + ".xml"),
                        "<MPEFrameLayout xmlns:mpe='urn:mpe' mpe:layout_width='match_parent' mpe:layout_height='match_parent' mpe:width='300' mpe:height='200' mpe:title='" + name + "' mpe:script='s.js'/>");
                }
            })
            {
            }
        }

        readonly Start start;
        readonly MainForm main = AppHost.MainWindow;

        public ScreenTests(Start start)
        {
            this.start = start;
        }


        T On<T>(Func<T> f) => (T)main.Invoke(f);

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
            // the tab is highlighted once the screen has been activated
            Assert.True(Until(() => On(() => tab.BackColor.ToArgb()) == System.Drawing.Color.FromArgb(184, 185, 189).ToArgb()));
            Assert.All(tabs.Where(t => t != tab), t => Assert.NotEqual(tab.BackColor, t.BackColor));
            Assert.Same(screen, On(() => main.ActiveMdiChild));
        }

        [Fact]
        public void StartLogsInWithTheGivenAccountAndLoadsTheMasterData()
        {
            Assert.True(Until(() => start.Server.Requests.Any(r => S("CachedText919").Equals((string)r[S("StringAt862")][S("StringAt606")])
                && "A1".Equals((string)r[S("StringAt639")][S("GetString351")]) && "Ann".Equals((string)r[S("StringAt639")][S("StringAt590")]))));
            Assert.Equal(new[] { "TLKM" }, AppHost.AccountSession.FindByKind("TEL", 0).Select(e => (string)e[S("StringAt606")]));
        }

        [Fact]
        public void PushesAndRepliesReachTheScriptOfTheirOwnScreen()
        {
            LayoutScreenForm subscribed = Open("orders");
            LayoutScreenForm other = Open(S("CachedText1200"));
            On(() => { subscribed.registerPushScreen(null, new List<string> { "p9" }); return 0; });
            JsonMessage push = new JsonMessage();
            push.SetJson(JObject.Parse("{'t862':{'t606':'p9'}}".Replace("t862", S("StringAt862")).Replace("t606", S("StringAt606"))));
            main.OnReceived(AppHost.AccountSession.GetSocket(), push);
            Assert.True(Until(() => subscribed.getLocalPreference("push", null) != null));
            Assert.Contains("\"p9\"", subscribed.getLocalPreference("push", null));
            Assert.Null(other.getLocalPreference("push", null));
            // the screen's script sends a request; the reply comes back to that script alone
            On(() => { subscribed.RunStartupScript(); return 0; });
            Assert.True(Until(() => subscribed.getLocalPreference("push", null).Contains("asked")));
            Assert.Null(other.getLocalPreference("push", null));
        }

        [Fact]
        public void QuickMenusAreAddedMovedDeletedAndKept()
        {
            LayoutScreenForm menus = Open(S("CachedText1200"));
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
            string kept = (string)new TerminalSession().GetValue(S("CachedText1123"));
            Assert.Equal(new[] { "C", "B" }, JArray.Parse(kept).Select(m => (string)m["name"]).ToArray());
        }

        MPEViewRoot Root(LayoutScreenForm screen) => screen.Controls.OfType<MPEViewRoot>().First();

        [Fact]
        public void ClosingAScreenClosesItsSubScreens()
        {
            LayoutScreenForm opener = Open("quotes");
            LayoutScreenForm[] subs = On(() =>
            {
                opener.showScreen(Root(opener), "details", true, false, false);
                opener.showScreen(Root(opener), "details", true, false, false);
                LayoutScreenForm[] opened = main.MdiChildren.OfType<LayoutScreenForm>().Where(s => s.ParentScreen == opener).ToArray();
                opener.Close();
                return opened;
            });
            Assert.Equal(2, subs.Length);
            Assert.All(subs, s => Assert.True(s.IsDisposed));
        }

        [Fact]
        public void LoweringTheScreenLimitClosesTheOldestScreens()
        {
            LayoutScreenForm[] screens = { Open("quotes"), Open("quotes"), Open("quotes") };
            On(() => { screens[2].onMaxScreenChanged(null, "1"); return 0; });
            Assert.Equal(new[] { true, true, false }, screens.Select(s => s.IsDisposed));
        }

        // where the screen slot is flagged maximized, the new or duplicated screen is maximized, not the one it came from
        [Fact]
        public void NewScreensOfAMaximizedSlotAreMaximized()
        {
            LayoutScreenForm opener = Open("quotes");
            var maximized = (Dictionary<int, bool>)typeof(MainForm).GetField("screenCount", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(main);
            System.Drawing.Rectangle where = On(() => opener.Bounds);
            LayoutScreenForm[] made = On(() =>
            {
                maximized[opener.ScreenNo] = true;
                try
                {
                    opener.showScreen(Root(opener), "details", false, false, false);
                    LayoutScreenForm opened = main.MdiChildren.OfType<LayoutScreenForm>().Last();
                    opener.DuplicateScreen(null);
                    return new[] { opened, main.MdiChildren.OfType<LayoutScreenForm>().Last() };
                }
                finally
                {
                    maximized[opener.ScreenNo] = false;
                }
            });
            Assert.Equal(where, On(() => opener.Bounds));
            Assert.All(made, s => Assert.Equal(new System.Drawing.Rectangle(System.Drawing.Point.Empty, s.Parent.ClientSize), On(() => s.Bounds)));
        }

        [Fact]
        public void ScreenLocationIsWhereTheScreenShows()
        {
            LayoutScreenForm screen = Open("quotes");
            On(() => screen.Location = new System.Drawing.Point(30, 20));
            Assert.Equal(On(() => screen.PointToScreen(System.Drawing.Point.Empty)), On(() => screen.getScreenLocation()));
        }

        [Fact]
        public void TimeSyncWarningIsShownOnceWhileIdle()
        {
            MethodInfo startDelayer = typeof(MainForm).GetMethod("StartDelayer", BindingFlags.Instance | BindingFlags.NonPublic);
            int shown = start.On(() =>
            {
                startDelayer.Invoke(start.Main, null);
                startDelayer.Invoke(start.Main, null);
                return Application.OpenForms.OfType<Delayer>().Count();
            });
            Assert.Equal(1, shown);
        }
    }
}
