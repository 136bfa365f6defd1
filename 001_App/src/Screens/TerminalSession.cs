using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using App.Sockets;
using App.Strings;
using App.Controls2;
using ixvadex.widget;

using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Screens
{
    public class TerminalSession : EntryStoreBase
    {
        public bool val = false;
        public void MarkDirty()
        {
            val = true;
        }

        public bool IsDirty()
        {
            return val;
        }

        public void EnableQuietMode()
        {
            DataContext.quietMode = true;
        }

        public void DisableQuietMode()
        {
            DataContext.quietMode = false;
        }

        public bool IsQuietMode()
        {
            return DataContext.quietMode;
        }

        private string accountCode;
        private string accountLabel;
        private bool defaultPoolEnabled;
        private int poolSize;
        private int displayFlags;
        private string groupName;

        private Dictionary<string, JObject> quotesByCode = new Dictionary<string, JObject>();
        private Dictionary<string, JObject> recordsByKey = new Dictionary<string, JObject>();
        private Dictionary<string, JObject> altRecords = new Dictionary<string, JObject>();

        public TerminalSession()
        {
            try
            {
                groupName = System.IO.File.ReadAllText(StringTable.dyy());
            }
            catch (Exception)
            {
                groupName = StringTable.StringAt633();
            }

            init_cm_xml();
            RebuildSelection();
            locale = System.Globalization.CultureInfo.CurrentCulture.Name;
        }

        public override void __n537257adfe56263f50e0da3d()
        {
            base.__n537257adfe56263f50e0da3d();
            val = false;
            RebuildSelection();
        }

        public string GetStoredContent()
        {
            return groupName;
        }

        private List<string> groupCodes = new List<string>();
        private List<string> groupNames = new List<string>();
        public void SaveContent(string group)
        {
            groupName = group;
            ((DataContext)this).RemoveValue(StringTable.dyz());
            ((DataContext)this).RemoveValue(StringTable.CachedText930());
            RebuildSelection();

            if (!Directory.Exists(StringTable.StringAt627())) Directory.CreateDirectory(StringTable.StringAt627());
            System.IO.File.WriteAllText(StringTable.dyy(), group);
        }

        public void RebuildSelection()
        {
            groupCodes.Clear();
            groupNames.Clear();

            if (StringTable.GetString360().Equals(groupName))
            {
                var cd = (string) ((DataContext)this).GetValue(StringTable.GetString366());
                var cdnm = (string) ((DataContext)this).GetValue(StringTable.GetString367());
                if (cd != null && cdnm != null)
                {
                    groupCodes.Add(cd);
                    groupNames.Add(cdnm);

                    return;
                }
            }

            var rand = new Random();
            if (StringTable.GetString361().Equals(groupName))
            {
                var start = rand.Next(codeGroup1.Count);
                for (var i = start; i < codeGroup1.Count + start; i++)
                {
                    groupCodes.Add(codeGroup1[i % codeGroup1.Count]);
                }

                start = rand.Next(nameGroup1.Count);
                for (var i = start; i < nameGroup1.Count + start; i++)
                {
                    groupNames.Add(nameGroup1[i % nameGroup1.Count]);
                }
            }
            else if (StringTable.GetString362().Equals(groupName))
            {
                var start = rand.Next(codeGroup3.Count);
                for (var i = start; i < codeGroup3.Count + start; i++)
                {
                    groupCodes.Add(codeGroup3[i % codeGroup3.Count]);
                }

                start = rand.Next(nameGroup3.Count);
                for (var i = start; i < nameGroup3.Count + start; i++)
                {
                    groupNames.Add(nameGroup3[i % nameGroup3.Count]);
                }
            }
            else if (StringTable.GetString363().Equals(groupName))
            {
                var start = rand.Next(codeGroup4.Count);
                for (var i = start; i < codeGroup4.Count + start; i++)
                {
                    groupCodes.Add(codeGroup4[i % codeGroup4.Count]);
                }

                start = rand.Next(nameGroup4.Count);
                for (var i = start; i < nameGroup4.Count + start; i++)
                {
                    groupNames.Add(nameGroup4[i % nameGroup4.Count]);
                }
            }
            else if (StringTable.GetString364().Equals(groupName))
            {
                var start = rand.Next(codeGroup5.Count);
                for (var i = start; i < codeGroup5.Count + start; i++)
                {
                    groupCodes.Add(codeGroup5[i % codeGroup5.Count]);
                }

                start = rand.Next(nameGroup5.Count);
                for (var i = start; i < nameGroup5.Count + start; i++)
                {
                    groupNames.Add(nameGroup5[i % nameGroup5.Count]);
                }
            }
            else
            {
                var start = rand.Next(codeGroup0.Count);
                for (var i = start; i < codeGroup0.Count + start; i++)
                {
                    groupCodes.Add(codeGroup0[i % codeGroup0.Count]);
                }

                start = rand.Next(nameGroup0.Count);
                for (var i = start; i < nameGroup0.Count + start; i++)
                {
                    groupNames.Add(nameGroup0[i % nameGroup0.Count]);
                }
            }
        }

        private Dictionary<string, string> tokenCodes = new Dictionary<string, string>();

        private List<string> tokenNames = new List<string>();

        private Dictionary<string, string> codesByName = new Dictionary<string, string>();

        public void RegisterToken(string nt, string kr, string cd)
        {
            tokenCodes.Add(nt, cd);

            kr = kr.Replace(StringTable.StringAt609(), StringTable.StringAt589());
            tokenNames.Add(kr);

            try
            {
                codesByName.Add(kr.ToLower(), cd);
            }
            catch (Exception)
            {
            }
        }

        public string FindTokenByName(string nt)
        {
            try
            {
                return codesByName[nt.ToLower()];
            }
            catch (Exception)
            {
            }
            return null;
        }

        public string get(string key)
        {
            return tokenCodes[key];
        }

        public List<string> GetSortedEntries()
        {
            tokenNames.Sort();

            return tokenNames;
        }

        public virtual bool IsDefaultPoolEnabled()
        {
            return defaultPoolEnabled;
        }

        public virtual void SetDefaultPoolEnabled(bool b)
        {
            defaultPoolEnabled = b;
        }

        public virtual string GetAccountCode()
        {
            return accountCode;
        }

        public virtual void SetAccountCode(string s)
        {
            accountCode = s;
        }

        public virtual string GetAccountLabel()
        {
            return accountLabel;
        }

        public virtual void SetAccountLabel(string s)
        {
            accountLabel = s;
        }

        public virtual int __n9302ba54172cedf06896cf1f()
        {
            return poolSize;
        }

        public virtual void SetPoolSize(int i)
        {
            poolSize = i;
        }

        public virtual int GetDisplayFlags()
        {
            return displayFlags;
        }

        public virtual void SetDisplayFlags(int i)
        {
            displayFlags = i;
            if ((displayFlags & 2) == 2)
            {
                MPEStockCodeComboBox.set_issi(true);
            }
            else
            {
                MPEStockCodeComboBox.set_issi(false);
            }
        }

        public virtual void LoadCodeRecords(JArray ja)
        {
            quotesByCode.Clear();
            foreach (JObject jo in ja)
            {
                var cd = (string) jo[StringTable.dza()];
                if (!quotesByCode.ContainsKey(cd))
                {
                    quotesByCode.Add(cd, jo);
                }
            }
        }

        public JObject GetQuote(string cd)
        {
            return quotesByCode[cd];
        }

        public virtual void LoadRecordsByKey(JArray ja)
        {
            recordsByKey.Clear();
            foreach (JObject jo in ja)
            {
                var themecd = (string) jo[StringTable.dzb()];
                recordsByKey.Add(themecd, jo);
            }
        }

        public bool HasRecord(string themecd)
        {
            JObject val;
            return recordsByKey.TryGetValue(themecd, out val);
        }

        public virtual void LoadAltRecords(JArray ja)
        {
            altRecords.Clear();
            foreach (JObject jo in ja)
            {
                var indgrpcd = (string) jo[StringTable.dzc()];
                altRecords.Add(indgrpcd, jo);
            }
        }

        public bool HasAltRecord(string indgrpcd)
        {
            JObject val;
            return altRecords.TryGetValue(indgrpcd, out val);
        }

        public bool IsLinkedRecordValid(string itemcd, string val)
        {
            if (val == null) return true;

            if (HasRecord(val))
            {
                var indgrpcd = recordsByKey[val][StringTable.dzc()].ToString();
                return HasAltRecord(indgrpcd);
            }

            return true;
        }

        public List<JObject> SearchQuotes(string key)
        {
            var it = quotesByCode.GetEnumerator();
            var ret = new List<JObject>();

            while (it.MoveNext())
            {
                var kv = it.Current;
                var val = kv.Value;
                if (key != null && key.Length > 0)
                {
                    var cdnm = (string) val[StringTable.dzd()];
                    if (kv.Key.Contains(key))
                    {
                        ret.Add(val);
                    }
                    else if (cdnm.Contains(key))
                    {
                        ret.Add(val);
                    }
                }
                else
                {
                    ret.Add(val);
                }
            }

            ret.Sort(CompareQuotesByCode);

            return ret;
        }

        public override string GetDefaultAccountCode()
        {
            return StringTable.dze();
        }

        public override string BuildJoinedCodes()
        {
            var html = StringTable.GetString3();
            var i = 0;

            foreach (var item in groupCodes)
            {
                var cd = item;
                if (val)
                {
                    var cdsplit = cd.Split(':');
                    if (cdsplit.Length == 2)
                    {
                        cd = cdsplit[0] + StringTable.GetString47() + Int32.Parse(StringTable.dzf());
                    }
                }

                if (DataContext.quietMode)
                {
                    var cdsplit = cd.Split(':');
                    if (cdsplit.Length == 2)
                    {
                        cd = cdsplit[0] + StringTable.GetString47() + Int32.Parse(StringTable.dzf());
                    }
                }

                if (i == 0)
                {
                    html = html + cd;
                }
                else
                {
                    html = html + StringTable.StringAt595() + cd;
                }

                i++;
            }

            Console.WriteLine(StringTable.dzg() + html);

            return html;
        }

        public override byte GetSessionCode()
        {
            return 120;
        }

        public override string GetDefaultSettingsKey()
        {
            return StringTable.dzh();
        }

        public TransactionArgs BuildRequestPayload(string bi, bool v)
        {
            var ret = jv(v);

            var args = new JObject ();

            var req_1090 = new JObject();
            req_1090[StringTable.CachedText984()] = jw();
            req_1090[StringTable.CachedText985()] = GetStartupPage();
            req_1090[StringTable.CachedText986()] = __n2c40b6fe0743c77103277e46();
            req_1090[StringTable.GetString194()] = GetVersion();
            req_1090[StringTable.StringAt606()] = bi;
            req_1090[StringTable.GetString352()] = locale;
            args[StringTable.StringAt862()] = req_1090;
            args[StringTable.StringAt639()] = new JObject ();

            ret.SetJson(args);

            return ret;
        }

        protected int CompareQuotesByCode(JObject x, JObject y)
        {
            var xval = (string) x[StringTable.dza()];
            var yval = (string) y[StringTable.dza()];

            if (xval == null || yval == null)
            {
                return 0;
            }

            return xval.CompareTo(yval);
        }

        private int selectedIndex;

        public string GetSelectedName()
        {
            return groupNames[selectedIndex] + StringTable.dzi();
        }

        public string JoinSelectedNames()
        {
            var html = StringTable.GetString3();
            var i = 0;

            foreach (var item in groupNames)
            {
                if (i == 0)
                {
                    html = html + item + StringTable.dzj();
                }
                else
                {
                    html = html + StringTable.StringAt595() + item + StringTable.dzj();
                }

                i++;
            }

            return html;
        }

        public void SetSelectedIndex(int v)
        {
            selectedIndex = v;
            SetValue(StringTable.CachedText930(),groupNames[selectedIndex]);
        }

        public string JoinSelectedNamesTrailing()
        {
            var html = StringTable.GetString3();
            var i = 0;

            foreach (var item in groupNames)
            {
                if (i == 0)
                {
                    html = html + item + StringTable.dzk();
                }
                else
                {
                    html = html + StringTable.StringAt595() + item + StringTable.dzk();
                }

                i++;
            }

            return html;
        }

        public string JoinNamesSelectingFirst()
        {
            var html = StringTable.GetString3();
            var i = 0;

            foreach (var item in groupNames)
            {
                if (i == 0)
                {
                    SetSelectedIndex(i);
                    html = html + item + StringTable.dzl();
                }
                else
                {
                    html = html + StringTable.StringAt595() + item + StringTable.dzl();
                }

                i++;
            }

            return html;
        }

        public string JoinNamesAndSelectFirstLabel()
        {
            var html = StringTable.GetString3();
            var i = 0;

            foreach (var item in groupNames)
            {
                if (i == 0)
                {
                    SetSelectedIndex(i);
                    html = html + item + StringTable.dzm();
                }
                else
                {
                    html = html + StringTable.StringAt595() + item + StringTable.dzm();
                }

                i++;
            }

            return html;
        }

        public string JoinSelectedCodes()
        {
            var html = StringTable.GetString3();
            var i = 0;

            foreach (var item in groupNames)
            {
                if (i == 0)
                {
                    html = html + item + StringTable.dzn();
                }
                else
                {
                    html = html + StringTable.StringAt595() + item + StringTable.dzn();
                }

                i++;
            }

            return html;
        }

        public string JoinSelectedCodesAlt()
        {
            var html = StringTable.GetString3();
            var i = 0;

            foreach (var item in groupNames)
            {
                if (i == 0)
                {
                    html = html + item + StringTable.dzo();
                }
                else
                {
                    html = html + StringTable.StringAt595() + item + StringTable.dzo();
                }

                i++;
            }

            return html;
        }

        private List<string> codeGroup0 = new List<string>();
        private List<string> codeGroup1 = new List<string>();
        private List<string> codeGroup2 = new List<string>();
        private List<string> codeGroup3 = new List<string>();
        private List<string> codeGroup4 = new List<string>();
        private List<string> codeGroup5 = new List<string>();
        private List<string> nameGroup0 = new List<string>();
        private List<string> nameGroup1 = new List<string>();
        private List<string> nameGroup2 = new List<string>();
        private List<string> nameGroup3 = new List<string>();
        private List<string> nameGroup4 = new List<string>();
        private List<string> nameGroup5 = new List<string>();
        private void init_cm_xml()
        {
            try
            {
                codeGroup0.Clear();
                codeGroup1.Clear();
                codeGroup2.Clear();
                codeGroup3.Clear();
                codeGroup4.Clear();
                codeGroup5.Clear();
                nameGroup0.Clear();
                nameGroup1.Clear();
                nameGroup2.Clear();
                nameGroup3.Clear();
                nameGroup4.Clear();
                nameGroup5.Clear();

                var xmldoc = new System.Xml.XmlDocument();
                xmldoc.XmlResolver = null;
                xmldoc.Load(StringTable.dzp());

                var xn = xmldoc.DocumentElement;

                if (!StringTable.dzq().Equals(xn.Name))
                {
                    throw new ArgumentException(StringTable.StringAt601() + xn.Name);
                }

                var xnl = xn.ChildNodes;
                foreach (System.Xml.XmlNode xe in xnl)
                {
                    read_group_xml_info(xe);
                }
            }
            catch (Exception)
            {
            }
        }

        private void read_group_xml_info(System.Xml.XmlNode node)
        {
            if (StringTable.dzr().Equals(node.Name))
            {
                var market = AttributeReader.GetAttribute(node.Attributes, StringTable.StringAt605(), StringTable.StringAt591());
                var cd = AttributeReader.GetAttribute(node.Attributes, StringTable.StringAt605(), StringTable.dzs());

                if (StringTable.dzt().Equals(market))
                {
                    codeGroup0.Add(cd);
                }
                else if (StringTable.dzu().Equals(market))
                {
                    codeGroup1.Add(cd);
                }
                else if (StringTable.dzv().Equals(market))
                {
                    codeGroup2.Add(cd);
                }
                else if (StringTable.dzw().Equals(market))
                {
                    codeGroup3.Add(cd);
                }
                else if (StringTable.dzx().Equals(market))
                {
                    codeGroup4.Add(cd);
                }
                else if (StringTable.dzy().Equals(market))
                {
                    codeGroup5.Add(cd);
                }
            }
            else if (StringTable.dzz().Equals(node.Name))
            {
                var market = AttributeReader.GetAttribute(node.Attributes, StringTable.StringAt605(), StringTable.StringAt591());
                var nm = AttributeReader.GetAttribute(node.Attributes, StringTable.StringAt605(), StringTable.dzs());

                if (StringTable.dzt().Equals(market))
                {
                    nameGroup0.Add(nm);
                }
                else if (StringTable.dzu().Equals(market))
                {
                    nameGroup1.Add(nm);
                }
                else if (StringTable.dzv().Equals(market))
                {
                    nameGroup2.Add(nm);
                }
                else if (StringTable.dzw().Equals(market))
                {
                    nameGroup3.Add(nm);
                }
                else if (StringTable.dzx().Equals(market))
                {
                    nameGroup4.Add(nm);
                }
                else if (StringTable.dzy().Equals(market))
                {
                    nameGroup5.Add(nm);
                }
            }
            else if (StringTable.eaa().Equals(node.Name))
            {
                var name = AttributeReader.GetAttribute(node.Attributes, StringTable.StringAt605(), StringTable.eab());
                var hash = AttributeReader.GetAttribute(node.Attributes, StringTable.StringAt605(), StringTable.GetString194());

                fileHashes.Add(name, long.Parse(hash, System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        public void LoadCatalogFromTemp()
        {
            try
            {
                codeGroup0.Clear();
                codeGroup1.Clear();
                codeGroup2.Clear();
                codeGroup3.Clear();
                codeGroup4.Clear();
                codeGroup5.Clear();
                nameGroup0.Clear();
                nameGroup1.Clear();
                nameGroup2.Clear();
                nameGroup3.Clear();
                nameGroup4.Clear();
                nameGroup5.Clear();

                var xmldoc = new System.Xml.XmlDocument();
                xmldoc.XmlResolver = null;
                xmldoc.Load(StringTable.CachedText934());

                var xn = xmldoc.DocumentElement;

                if (!StringTable.dzq().Equals(xn.Name))
                {
                    throw new ArgumentException(StringTable.StringAt601() + xn.Name);
                }

                var xnl = xn.ChildNodes;
                foreach (System.Xml.XmlNode xe in xnl)
                {
                    read_tmp_group_xml_info(xe);
                }
                RebuildSelection();
            }
            catch (Exception)
            {
            }
        }

        public byte[] ReadAsciiBytes()
        {
            try
            {
                var content = System.IO.File.ReadAllText(StringTable.eac());
                var encoding = System.Text.Encoding.ASCII.GetBytes(content);
                return encoding;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public override string GetStartupPage()
        {
            if (LauncherWindow.IsExclusive)
            {
                return StringTable.ead();
            }
            return base.GetStartupPage();
        }

        public void ReplaceCatalogFile()
        {
            try
            {
                System.IO.File.Replace(StringTable.CachedText934(), StringTable.dzp(), StringTable.eae());
            }
            catch (Exception)
            {
            }
        }

        public void BackupAndMoveCatalog()
        {
            try
            {
                if (System.IO.File.Exists(StringTable.eae()))
                {
                    try
                    {
                        System.IO.File.Delete(StringTable.eae());
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.StackTrace);
                    }
                }
                System.IO.File.Copy(StringTable.dzp(), StringTable.eae());
                System.IO.File.Move(StringTable.CachedText934(), StringTable.dzp());
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
        }

        private void read_tmp_group_xml_info(System.Xml.XmlNode node)
        {
            if (StringTable.dzr().Equals(node.Name))
            {
                var market = AttributeReader.GetAttribute(node.Attributes, StringTable.StringAt605(), StringTable.StringAt591());
                var cd = AttributeReader.GetAttribute(node.Attributes, StringTable.StringAt605(), StringTable.dzs());

                if (StringTable.dzt().Equals(market))
                {
                    codeGroup0.Add(cd);
                }
                else if (StringTable.dzu().Equals(market))
                {
                    codeGroup1.Add(cd);
                }
                else if (StringTable.dzv().Equals(market))
                {
                    codeGroup2.Add(cd);
                }
                else if (StringTable.dzw().Equals(market))
                {
                    codeGroup3.Add(cd);
                }
                else if (StringTable.dzx().Equals(market))
                {
                    codeGroup4.Add(cd);
                }
                else if (StringTable.dzy().Equals(market))
                {
                    codeGroup5.Add(cd);
                }
            }
            else if (StringTable.dzz().Equals(node.Name))
            {
                var market = AttributeReader.GetAttribute(node.Attributes, StringTable.StringAt605(), StringTable.StringAt591());
                var nm = AttributeReader.GetAttribute(node.Attributes, StringTable.StringAt605(), StringTable.dzs());

                if (StringTable.dzt().Equals(market))
                {
                    nameGroup0.Add(nm);
                }
                else if (StringTable.dzu().Equals(market))
                {
                    nameGroup1.Add(nm);
                }
                else if (StringTable.dzv().Equals(market))
                {
                    nameGroup2.Add(nm);
                }
                else if (StringTable.dzw().Equals(market))
                {
                    nameGroup3.Add(nm);
                }
                else if (StringTable.dzx().Equals(market))
                {
                    nameGroup4.Add(nm);
                }
                else if (StringTable.dzy().Equals(market))
                {
                    nameGroup5.Add(nm);
                }
            }
            else if (StringTable.eaa().Equals(node.Name))
            {
                var name = AttributeReader.GetAttribute(node.Attributes, StringTable.StringAt605(), StringTable.eab());
                var hash = AttributeReader.GetAttribute(node.Attributes, StringTable.StringAt605(), StringTable.GetString194());

                if (fileHashes.ContainsKey(name))
                {
                    var prevhash = fileHashes[name];
                    var currhash = long.Parse(hash, System.Globalization.CultureInfo.InvariantCulture);
                    if (prevhash != currhash)
                    {
                        changedKeys.Add(name);
                    }
                }
                else
                {
                    changedKeys.Add(name);
                }
            }
        }

        public List<string> GetChangedKeys()
        {
            return changedKeys;
        }

        public bool IsPrimaryFlagOn()
        {
            var ret = (string) ((DataContext)this).GetValue(StringTable.eaf());

            if (ret == null)
            {
                return true;
            }
            return ret.Equals(StringTable.StringAt602());
        }

        public void SetPrimaryFlag(bool b)
        {
            SetValue(StringTable.eaf(), b ? StringTable.StringAt602() : StringTable.StringAt633());
        }

        public bool IsDefaultFlagOn()
        {
            var ret = (string) ((DataContext)this).GetValue(StringTable.CachedText1136());

            if (ret == null)
            {
                return true;
            }
            return ret.Equals(StringTable.StringAt602());
        }

        public bool SetDefaultFlag(bool b)
        {
            var v = IsDefaultFlagOn();
            var ret = false;

            if (b != v)
            {
                ret = true;
            }

            SetValue(StringTable.CachedText1136(), b ? StringTable.StringAt602() : StringTable.StringAt633());
            return ret;
        }

        public bool IsSecondaryFlagOn()
        {
            var ret = (string) ((DataContext)this).GetValue(StringTable.eag());

            if (ret == null)
            {
                return false;
            }
            return ret.Equals(StringTable.StringAt602());
        }

        public void SetSecondaryFlag(bool b)
        {
            SetValue(StringTable.eag(), b ? StringTable.StringAt602() : StringTable.StringAt633());
        }

        public bool IsTertiaryFlagOn()
        {
            var ret = (string) ((DataContext)this).GetValue(StringTable.eah());

            if (ret == null)
            {
                return false;
            }
            return ret.Equals(StringTable.StringAt602());
        }

        public bool SetTertiaryFlag(bool b)
        {
            var v = IsTertiaryFlagOn();
            var ret = false;

            if (b != v)
            {
                ret = true;
            }

            SetValue(StringTable.eah(), b ? StringTable.StringAt602() : StringTable.StringAt633());
            return ret;
        }

        public string GetPreferredView()
        {
            var ret = (string) ((DataContext)this).GetValue(StringTable.eai());

            if (ret == null)
            {
                return StringTable.CachedText994();
            }
            return ret;
        }

        public void SetPreferredView(string s)
        {
            SetValue(StringTable.eai(), s);
        }

        public string GetStartPage()
        {
            var ret = (string) ((DataContext)this).GetValue(StringTable.eaj());

            if (ret == null)
            {
                return StringTable.GetString78();
            }
            return ret;
        }

        public void SetStartPage(string s)
        {
            SetValue(StringTable.eaj(), s);
        }

        public string GetLastOpenedPage()
        {
            var ret = (string) ((DataContext)this).GetValue(StringTable.CachedText981());

            if (ret == null)
            {
                return StringTable.GetString78();
            }
            return ret;
        }

        public void SetLastOpenedPage(string s)
        {
            SetValue(StringTable.CachedText981(), s);
        }

        public string GetHomePage()
        {
            var ret = (string) ((DataContext)this).GetValue(StringTable.eak());

            if (ret == null)
            {
                return StringTable.GetString78();
            }
            return ret;
        }

        public void SetHomePage(string s)
        {
            SetValue(StringTable.eak(), s);
        }

        public string GetLayoutName()
        {
            var ret = (string) ((DataContext)this).GetValue(StringTable.eal());

            if (ret == null)
            {
                return StringTable.StringAt742();
            }
            return ret;
        }

        public void SetLayoutName(string s)
        {
            SetValue(StringTable.eal(), s);
        }

        public bool IsAutoRefreshOn()
        {
            var ret = (string) ((DataContext)this).GetValue(StringTable.eam());

            if (ret == null)
            {
                return false;
            }
            return ret.Equals(StringTable.StringAt602());
        }

        public void SetAutoRefresh(bool b)
        {
            SetValue(StringTable.eam(), b ? StringTable.StringAt602() : StringTable.StringAt633());
        }

        public string GetThemeName()
        {
            var ret = (string) ((DataContext)this).GetValue(StringTable.ean());

            if (ret == null)
            {
                if ((displayFlags & 2) == 2)
                {
                    return StringTable.GetString7();
                }
                return StringTable.eao();
            }
            return ret;
        }

        public void SetThemeName(string s)
        {
            SetValue(StringTable.ean(), s);
        }

        private Dictionary<string, long> fileHashes = new Dictionary<string, long>();
        private List<string> changedKeys = new List<string>();

        private string activeTag = StringTable.GetString3();
        private string pendingTag = null;

        public string GetActiveTag()
        {
            return activeTag;
        }

        public void SetActiveTag(String res)
        {
            activeTag = res;
        }

        public string GetPendingTag()
        {
            return pendingTag;
        }

        public void SetPendingTag(String res)
        {
            pendingTag = res;
        }

        /// <summary>
        /// group을 변경할 경우 value값을 저장한다.
        /// </summary>
        public override void OnValueChanged(SocketClient em, string val)
        {
            SetValue(StringTable.dyz(), val);
        }


        private List<string> allowedKeys = new List<string>();

        public void __n9302ba54172cedf06896cf1f(string key)
        {
            allowedKeys.Add(key);
        }

        public bool IsAllowedKey(string key)
        {
            string[] keyArray = key.Split('?');
            key = keyArray[0];
            return allowedKeys.Contains(key);
        }


        private Dictionary<string, int> maxCounts = new Dictionary<string, int>();

        public void RegisterMaxCount(string key, int alloweddupe)
        {
            maxCounts.Add(key, alloweddupe);
        }

        public bool HasMaxCount(string key)
        {
            string[] keyArray = key.Split('?');
            key = keyArray[0];
            return maxCounts.ContainsKey(key);
        }


        private Dictionary<string, System.Windows.Forms.Form> formsByKey = new Dictionary<string, System.Windows.Forms.Form>();
        private List<Tuple<string, Form>> openForms = new List<Tuple<string, System.Windows.Forms.Form>>();

        public Form FindOpenForm(string key)
        {
            string[] keyArray = key.Split('?');
            key = keyArray[0];
            if (formsByKey.ContainsKey(key))
            {
                return formsByKey[key];
            }
            if (openForms.Any(x => x.Item1 == key) && maxCounts.ContainsKey(key))
            {
                int currentduped = 0;
                int alloweddupe = maxCounts[key];
                if (alloweddupe != 0)
                {
                    Form tempform = new Form();
                    for (int i = 0; i < openForms.Count; i++)
                    {
                        if (openForms[i].Item1 == key)
                        {
                            currentduped++;
                            tempform = openForms[i].Item2;
                        }
                    }

                    if (currentduped >= alloweddupe)
                    {
                        return tempform;
                    }
                }   
            }

            return null;
        }

        public void RegisterFormByKey(string key, System.Windows.Forms.Form form)
        {
            string[] keyArray = key.Split('?');
            key = keyArray[0];
            if (allowedKeys.Contains(key))
            {
                formsByKey.Add(key, form);
            }
        }

        
        public void TrackOpenForm(string key, Form form)
        {
            string[] keyArray = key.Split('?');
            key = keyArray[0];
            openForms.Add(new Tuple <string, Form>(key, form));
        }

        public void UnregisterForm(string key)
        {
            string[] keyArray = key.Split('?');
            key = keyArray[0];
            if (formsByKey.ContainsKey(key))
            {
                formsByKey.Remove(key);
            }
        }

        public void UntrackOpenForm(string key)
        {
            string[] keyArray = key.Split('?');
            key = keyArray[0];

            for (var i = openForms.Count - 1; i >= 0; i--)
            {
                var kv = openForms.ElementAt(i);
                if (kv.Item1 == key)
                {
                    openForms.RemoveAt(i);
                    return;
                }
            }
        }

        public string GetPrimaryCode()
        {
            var ret = (string) ((DataContext)this).GetValue(StringTable.GetString366());

            if (ret == null)
            {
                if (codeGroup2.Count > 0)
                {
                    ret = codeGroup2[0];
                }
            }

            return ret;
        }

        public string GetPrimaryName()
        {
            var ret = (string) ((DataContext)this).GetValue(StringTable.GetString367());

            if (ret == null)
            {
                if (nameGroup2.Count > 0)
                {
                    ret = nameGroup2[0];
                }
            }

            return ret;
        }

        private System.Object logLock = new System.Object();
        public void AppendLogLine(string recvdata)
        {
            lock (logLock)
            {
                var fTlog = new StreamWriter(StringTable.GetString219(), true);

                var f = string.Format(StringTable.eap(), DateTime.Now, AppHost.AccountSession.GetAccountCode(), recvdata);

                fTlog.WriteLine(UrlEncoder.encrypt(f));
                fTlog.Flush();
                fTlog.Close();
            }
        }

        public bool IsNameLength(string len)
        {
            if (len == null) return true;

            if (accountCode.Length == Int32.Parse(len)) return true;

            return false;
        }

        public byte[] GetTokenBytes()
        {
            var ret = (string) ((DataContext)this).GetValue(StringTable.CachedText939());

            if (ret == null)
            {
                return System.Text.Encoding.ASCII.GetBytes(StringTable.GetString78());
            }

            return System.Text.Encoding.ASCII.GetBytes(ret);
        }

        public byte[] GetSecondaryTokenBytes()
        {
            var ret = (string) ((DataContext)this).GetValue(StringTable.CachedText938());

            if (ret == null)
            {
                return System.Text.Encoding.ASCII.GetBytes(StringTable.GetString78());
            }

            return System.Text.Encoding.ASCII.GetBytes(ret);
        }

        private string savedLayout;

        public string GetSavedLayout()
        {
            return savedLayout;
        }

        public void SaveLayout(string offset)
        {
            savedLayout = offset;
            if (!Directory.Exists(StringTable.StringAt627())) Directory.CreateDirectory(StringTable.StringAt627());
            System.IO.File.WriteAllText(StringTable.eaq(), offset);
        }
    }
}
