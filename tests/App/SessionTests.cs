using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using Screens;
using App.Sockets;
using Xunit;
using static Tests.App.Helpers;

namespace Tests.App
{
    public class SessionTests
    {
        static JObject Entry(string code, string name)
        {
            var entry = new JObject();
            entry[S("StringAt607")] = name;
            entry[S("StringAt606")] = code;
            return entry;
        }

        static TerminalSession Loaded()
        {
            var session = new TerminalSession();
            var data = new JObject();
            data[S("CachedText1165")] = new JArray(Entry("TLKM", "Telkom"), Entry("BBCA", "Bank Central Asia"));
            data[S("CachedText1167")] = new JArray();
            data[S("CachedText1168")] = new JArray(Entry("TLKM", "Telkom"), Entry("BBCA", "Bank Central Asia"));
            session.LoadFromJson(data);
            return session;
        }

        static string[] Codes(System.Collections.Generic.IEnumerable<JObject> list) =>
            list.Select(e => (string)e[S("StringAt606")]).ToArray();

        [Fact]
        public void MasterDataIsSearchedByCodeAndByName()
        {
            using (new MadeUpStrings())   // the code and name keys are hidden strings
            {
                var session = Loaded();
                Assert.Equal(new[] { "TLKM" }, Codes(session.FindByKind("LK", 0)));
                Assert.Equal(new[] { "BBCA" }, Codes(session.FindByKind("CENTRAL", 0)));   // by the upper-cased name
                Assert.Equal(new[] { "TLKM" }, Codes(session.FindSecondary("KM")));
                Assert.Equal(2, session.getMasterData(12).Count);
            }
        }

        [Fact]
        public void RecentItemsKeepTheLastUseLastAndAreReadBack()
        {
            using (new MadeUpStrings())   // the history file's name and separator are hidden strings
            {
                Cache[595] = "|";   // the separator the history is read back with
                var session = Loaded();
                session.TouchRecentPrimary("TLKM");
                session.TouchRecentPrimary("BBCA");
                session.TouchRecentPrimary("TLKM");
                session.TouchRecentPrimary("NONE");
                Assert.Equal(new[] { "BBCA", "TLKM" }, Codes(session.GetRecentPrimary()));
                Assert.Equal(new[] { "BBCA", "TLKM" }, Codes(Loaded().GetRecentPrimary()));
            }
        }

        [Fact]
        public void PreferencesAreReadBackByANewSession()
        {
            using (new WorkingDirectory())   // the preferences file goes there
            {
                var session = new TerminalSession();
                session.SetThemeName("night");
                session.SetValue("seen", new JObject { ["a"] = "1" });
                var next = new TerminalSession();
                Assert.Equal("night", next.GetThemeName());
                Assert.Equal("1", (string)((JObject)next.GetValue("seen"))["a"]);
                next.RemoveValue("seen");
                Assert.Null(new TerminalSession().GetValue("seen"));
            }
        }

        [Fact]
        public void RequestPayloadIsAddressedToTheSessionServersWithItsHeadAndAnEmptyBody()
        {
            using (new MadeUpStrings())   // the head's and body's keys are hidden strings
            {
                var session = new TerminalSession();
                var request = session.BuildRequestPayload("T1", false);
                Assert.Equal(session.BuildJoinedCodes(), request.GetAddress());
                var head = (JObject)request.GetJson()[S("StringAt862")];
                Assert.Equal("T1", (string)head[S("StringAt606")]);
                Assert.Equal(CultureInfo.CurrentCulture.Name, (string)head[S("GetString352")]);   // the machine's locale
                Assert.Empty((JObject)request.GetJson()[S("StringAt639")]);
            }
        }
    }
}
