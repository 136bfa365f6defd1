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
        static JObject Entry(string code)
        {
            var entry = new JObject();
            entry[S("StringAt607")] = code;
            entry[S("StringAt606")] = code;
            return entry;
        }

        static TerminalSession Loaded()
        {
            var session = new TerminalSession();
            var data = new JObject();
            data[S("CachedText1165")] = new JArray(Entry("TLKM"), Entry("Bbca"));
            data[S("CachedText1167")] = new JArray();
            data[S("CachedText1168")] = new JArray(Entry("TLKM"), Entry("Bbca"));
            session.LoadFromJson(data);
            return session;
        }

        static string[] Codes(System.Collections.Generic.IEnumerable<JObject> list) =>
            list.Select(e => (string)e[S("StringAt606")]).ToArray();

        [Fact]
        public void MasterDataIsSearchedByCodeAndByName()
        {
            var session = Loaded();
            Assert.Equal(new[] { "TLKM" }, Codes(session.FindByKind("LK", 0)));
            Assert.Equal(new[] { "Bbca" }, Codes(session.FindByKind("BB", 0)));   // by the upper-cased name
            Assert.Equal(new[] { "TLKM" }, Codes(session.FindSecondary("KM")));
            Assert.Equal(2, session.getMasterData(12).Count);
        }

        [Fact]
        public void RecentItemsKeepTheLastUseLastAndAreReadBack()
        {
            using (new MadeUpStrings())   // the history file's name and separator are hidden strings
            {
                Cache[595] = "|";   // the separator the history is read back with
                var session = Loaded();
                session.TouchRecentPrimary("TLKM");
                session.TouchRecentPrimary("Bbca");
                session.TouchRecentPrimary("TLKM");
                session.TouchRecentPrimary("NONE");
                Assert.Equal(new[] { "Bbca", "TLKM" }, Codes(session.GetRecentPrimary()));
                Assert.Equal(new[] { "Bbca", "TLKM" }, Codes(Loaded().GetRecentPrimary()));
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
        public void RequestPayloadIsAddressedToTheSessionServersWithAnEmptyBody()
        {
            var session = new TerminalSession();
            var request = session.BuildRequestPayload("T1", false);
            Assert.Equal(session.BuildJoinedCodes(), request.GetAddress());
            Assert.Empty((JObject)request.GetJson()[S("StringAt639")]);   // the head shares the body's blank key
        }
    }
}
