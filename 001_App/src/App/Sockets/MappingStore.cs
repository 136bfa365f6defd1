/*
 * Holds three JSON entry tables keyed by each item's code field, plus a two-way code/name mapping
 * and a short "recent" list for each table. LoadMappings fills the mapping from an XML resource;
 * LoadFromJson then fills all three tables from one JSON object and reloads each recent list from
 * its own file. Call LoadMappings first, because LoadFromJson uses codeByName to rewrite the codes
 * of the secondary items. The Find* methods filter the primary table by a flag field and a search
 * string, and sort by code. The Touch* methods move a code to the end of its recent list, keep at
 * most 20 codes, and write the list back to its file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using App.Strings;
using App.Controls2;

namespace App.Sockets
{
    /// <summary>
    /// Abstract base over DataContext. All state lives in the private tables and lists declared at
    /// the end of the class, and every public query reads those tables without changing them. The
    /// exceptions are the Touch* methods, which rewrite a recent list and its file.
    /// </summary>
    public abstract class MappingStore : DataContext
    {
        /***********************************************************
        * constructors
        ***********************************************************/
        /// <summary>
        /// デフォルト コンストラクタ
        /// </summary>
        protected MappingStore()
        {
            //指標ダウンロード(チェック)
            this.primaryEntries = new Dictionary<string, JObject>();   //合成指標情報記録dic
            // The constructor creates every collection empty, so any lookup or search made before
            // loading returns empty results or false instead of failing on null.
            this.secondaryEntries = new Dictionary<string, JObject>();   //制度信用銘柄一覧記録dic(key:trading_symbol)
            this.tertiaryEntries = new Dictionary<string, JObject>();
            //ヒストリー記録
            this.recentPrimary = new List<string>();
            // The recent lists hold codes only, never objects. GetRecent* later resolves them
            // against the matching table, so a code that is no longer loaded is dropped at read
            // time.
            this.recentSecondary = new List<string>();
            this.recentTertiary = new List<string>();
            // Both mapping dictionaries are filled only by LoadMappingNode, and always as a pair,
            // so each one is the inverse of the other for every mapped pair.
            this.nameByCode = new Dictionary<string, string>();
            //複合指標(チェック)
            this.codeByName = new Dictionary<string, string>();
        }

        /***********************************************************
        * public methods
        ***********************************************************/
        #region XMLのパース処理
        /// <summary>
        /// XMLを読み込む
        /// </summary>
        /// <param name="xmlPath">xmlPath</param>
        public void LoadMappings(string xmlPath)
        {
            // Any failure is swallowed, including a missing resource, malformed XML, a wrong root
            // name or a bad child node. The caller gets no signal, and lookups then fall back to
            // returning their input unchanged.
            try
            {
                // Clearing first makes a reload replace the mappings rather than merge into them.
                // If a later step throws, only the pairs read before the error remain.
                this.nameByCode.Clear();
                this.codeByName.Clear();
                XmlDocument xdoc = new XmlDocument();
                // The same string is passed to getResourcePath and then checked as the root
                // element name, so the resource location and the root tag have to agree.
                xdoc.Load(getResourcePath(StringTable.CachedText905(), xmlPath));
                XmlNode root = xdoc.DocumentElement;
                // A root element with any other name throws here. The exception is caught below,
                // which leaves both mappings empty.
                if (StringTable.CachedText905().Equals(root.Name) == false)
                {
                    throw new ArgumentException(StringTable.StringAt601() + root.Name);
                }
                XmlNodeList xlist = root.ChildNodes;
                // Children are read in document order, and a later pair with the same code or name
                // overwrites the earlier one. Every child node must pass the name check in
                // LoadMappingNode, XML comment nodes included since their name is "#comment", so
                // the first non-matching node stops the rest of the file from loading.
                foreach (XmlNode xnode in xlist)
                {
                    this.LoadMappingNode(xnode);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// XMLを読み込む
        /// </summary>
        /// <param name="root">root</param>
        private void LoadMappingNode(XmlNode root)
        {
            // The exception propagates to LoadMappings. That ends the loop there, so the nodes
            // already processed stay mapped and the later ones are skipped.
            if (StringTable.StringAt603().Equals(root.Name) == false)
            {
                throw new ArgumentException(StringTable.StringAt604() + root.Name);
            }
            // Both values come from the same attribute group, StringAt605, with StringAt607 and
            // StringAt606 picking the two attributes. The StringAt606 value becomes the key of
            // nameByCode.
            string mappedName = AttributeReader.GetAttribute(root.Attributes, StringTable.StringAt605(), StringTable.StringAt607());
            string mappedCode = AttributeReader.GetAttribute(root.Attributes, StringTable.StringAt605(), StringTable.StringAt606());
            // A node missing either attribute is ignored silently, so neither direction of the
            // mapping gets a half-filled pair.
            if ((null != mappedName) && (null != mappedCode))
            {
                // Example: a node giving StringAt606 = "X" and StringAt607 = "Y" stores
                // nameByCode["X"] = "Y" and codeByName["Y"] = "X". MapToExternal("X") then returns
                // "Y", and MapToInternal("Y") returns "X".
                this.nameByCode[mappedCode] = mappedName;
                this.codeByName[mappedName] = mappedCode;
            }
        }
        #endregion

        #region parse Json → パース
        /// <summary>
        /// JSONを読み込む
        /// </summary>
        /// <param name="jObject">jObject</param>
        public virtual void LoadFromJson(JObject jObject)
        {
            //合成指標(ingredientsList)のパース処理
            JArray jItemList = (JArray)jObject[StringTable.CachedText1165()];
            //指標Dic初期化
            primaryEntries.Clear();
            // The array under CachedText1165 is required: if the key is absent, the cast yields
            // null and the loop throws, before the history or the other tables are touched.
            // primaryEntries has already been cleared at that point.
            foreach (JObject jItem in jItemList)
            {
                // The item's StringAt606 field is used as its dictionary key. The same field is
                // what CompareByKey sorts on and what getMasterData returns.
                string code = (string)jItem[StringTable.StringAt606()];
                // When two items share a code, the first in array order is kept and later ones are
                // dropped without notice.
                if (false == primaryEntries.ContainsKey(code))
                {
                    primaryEntries.Add(code, jItem);
                }
            }
            //ヒストリー記録
            this.recentPrimary.Clear();
            // History loading is best effort. A missing or unreadable file leaves recentPrimary
            // empty instead of stopping the load of the remaining tables.
            try
            {
                string historyText = System.IO.File.ReadAllText(StringTable.dyi());
                // The stored text is split on '|'. Codes are kept in file order, so the order
                // written by TouchRecentPrimary, oldest first, is restored.
                string[] historyCodes = historyText.Split('|');
                foreach (string historyCode in historyCodes)
                {
                    // Empty segments from the split are skipped, as are codes no longer present in
                    // the freshly loaded table. This keeps the list consistent with
                    // primaryEntries.
                    if (historyCode.Length > 0)
                    {
                        if (primaryEntries.ContainsKey(historyCode))
                        {
                            this.recentPrimary.Add(historyCode);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            //制度信用銘柄一覧(lendingItemList)のパース処理
            JArray lendingList = (JArray)jObject[StringTable.CachedText1167()];
            //指標Dic初期化
            tertiaryEntries.Clear();
            // The lending array under CachedText1167 fills tertiaryEntries with the same
            // first-wins rule, and its history comes from the file at dyj().
            foreach (JObject lendingItem in lendingList)
            {
                string code = (string)lendingItem[StringTable.StringAt606()];
                if (false == tertiaryEntries.ContainsKey(code))
                {
                    tertiaryEntries.Add(code, lendingItem);
                }
            }
            //ヒストリー記録
            this.recentTertiary.Clear();
            // Same best-effort history reload as the primary table, filtered against
            // tertiaryEntries.
            try
            {
                string historyText = System.IO.File.ReadAllText(StringTable.dyj());
                string[] historyCodes = historyText.Split('|');
                foreach (string historyCode in historyCodes)
                {
                    if (historyCode.Length > 0)
                    {
                        if (tertiaryEntries.ContainsKey(historyCode))
                        {
                            this.recentTertiary.Add(historyCode);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            //制度信用銘柄一覧(tradingItemList)のパース処理
            JArray tradingList = (JArray)jObject[StringTable.CachedText1168()];
            //指標Dic初期化
            secondaryEntries.Clear();
            // The trading array under CachedText1168 fills secondaryEntries. Unlike the other two
            // tables, its codes first go through the name-to-code mapping.
            foreach (JObject tradingItem in tradingList)
            {
                string code = (string)tradingItem[StringTable.StringAt606()];
                // The code is translated through codeByName when it is a mapped name. Example: if
                // codeByName["Y"] = "X", an item whose code field is "Y" is stored under "X". This
                // only works if LoadMappings ran before this call.
                if (codeByName.ContainsKey(code))
                {
                    code = codeByName[code];
                }
                // Deduplication happens after translation, so an item stored under a mapped name
                // and one stored under its code collapse into one entry, and the first one wins.
                if (false == secondaryEntries.ContainsKey(code))
                {
                    // The item's own code field is overwritten with the translated code before it
                    // is stored, so the key and the stored object agree. Callers that hold the
                    // input JObject see this change too.
                    tradingItem[StringTable.StringAt606()] = code;
                    secondaryEntries.Add(code, tradingItem);
                }
            }
            //ヒストリー記録
            this.recentSecondary.Clear();
            // The history is read from dyk() and checked against the translated keys, so saved
            // codes must be in their translated form to survive a reload.
            try
            {
                string historyText = System.IO.File.ReadAllText(StringTable.dyk());
                string[] historyCodes = historyText.Split('|');
                foreach (string historyCode in historyCodes)
                {
                    if (historyCode.Length > 0)
                    {
                        if (secondaryEntries.ContainsKey(historyCode))
                        {
                            this.recentSecondary.Add(historyCode);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
        #region コードから合成指標情報を取得
        /// <summary>
        /// 合成指標情報の取得
        /// </summary>
        /// <param name="s1">コード</param>
        /// <returns>jobject</returns>
        public JObject GetEntry(string s1)
        {
            // The Dictionary indexer throws KeyNotFoundException for an unknown code. Call
            // ContainsEntry first when the code may be absent.
            return primaryEntries[s1];
        }

        /// <summary>
        /// 合成指標の存在確認
        /// </summary>
        /// <param name="s1">コード</param>
        /// <returns>存在すればtrue</returns>
        public bool ContainsEntry(string s1)
        {
            // The match is exact and case-sensitive on the stored code, unlike IsFlagSet, which
            // compares the upper-cased key.
            return primaryEntries.ContainsKey(s1);
        }
        #endregion
        #region 合成指標のフラグ判定
        /// <summary>
        /// フラグ判定
        /// </summary>
        /// <param name="s1">コード(大文字)</param>
        /// <returns>フラグが立っていればtrue</returns>
        public bool IsStarred(string s1)
        {
            // Reads the flag stored under dyl(). FindStarred, and FindByKind with Code2, filter on
            // the same field.
            return this.IsFlagSet(s1, StringTable.dyl());
        }

        /// <summary>
        /// フラグ判定
        /// </summary>
        /// <param name="s1">コード(大文字)</param>
        /// <returns>フラグが立っていればtrue</returns>
        public bool IsHidden(string s1)
        {
            // Reads the flag under dyo(), the same field that FindMarked and FindByKind with Code3
            // filter on.
            return this.IsFlagSet(s1, StringTable.dyo());
        }

        /// <summary>
        /// フラグ判定
        /// </summary>
        /// <param name="s1">コード(大文字)</param>
        /// <returns>フラグが立っていればtrue</returns>
        public bool IsPinned(string s1)
        {
            // Reads the flag under dyp(), which FindPinned and FindByKind with Code4 filter on.
            // FindAll's synthetic first entry sets this field to true.
            return this.IsFlagSet(s1, StringTable.dyp());
        }

        /// <summary>
        /// フラグ判定
        /// </summary>
        /// <param name="s1">コード(大文字)</param>
        /// <returns>フラグが立っていればtrue</returns>
        public bool IsArchived(string s1)
        {
            // Reads the flag under dyq(), which FindByKind with Code5 filters on.
            return this.IsFlagSet(s1, StringTable.dyq());
        }

        /// <summary>
        /// フラグ判定
        /// </summary>
        /// <param name="s1">コード(大文字)</param>
        /// <returns>フラグが立っていればtrue</returns>
        public bool IsFavorite(string s1)
        {
            // Reads the flag under dyr(), which FindByKind with Code6 filters on.
            return this.IsFlagSet(s1, StringTable.dyr());
        }

        /// <summary>
        /// フラグ判定
        /// </summary>
        /// <param name="s1">コード(大文字)</param>
        /// <returns>フラグが立っていればtrue</returns>
        public bool IsLocked(string s1)
        {
            // Reads the flag under dys(), which FindByKind with Code7 and FindWithWarnings filter
            // on.
            return this.IsFlagSet(s1, StringTable.dys());
        }
        #endregion
        #region 合成指標のリストを取得

        /// <summary>
        /// すべての指標情報を配列で返す
        /// </summary>
        /// <returns>返す配列</returns>
        public JArray GetAllAsJson()
        {
            // Passes GetString3() as the search key and Code0 as the kind. In the second pass of
            // FindByKind, Code0 skips all flag checks. The sorted result is then copied into a
            // JArray, so callers get JSON instead of a List.
            List<JObject> list = this.FindByKind(StringTable.GetString3(), Constants.Code0);
            JArray array = new JArray();
            foreach (JObject jo in list)
            {
                array.Add(jo);
            }
            return array;
        }

        /// <summary>
        /// 指標のリスト
        /// </summary>
        /// <param name="sKey">sKey</param>
        /// <param name="nKey">nKey</param>
        /// <returns>nKey</returns>
        public List<JObject> FindMarked(string sKey, int nKey)
        {
            // Returns entries whose dyo() flag, upper-cased and trimmed, equals dyn(). For any
            // nKey other than Code3 the list is empty. Entries without the field are never
            // included.
            IEnumerator<KeyValuePair<string, JObject>> enm = primaryEntries.GetEnumerator();
            List<JObject> list = new List<JObject>();
            while (enm.MoveNext())
            {
                KeyValuePair<string, JObject> kv = enm.Current;
                if (nKey == Constants.Code3)
                {
                    if (null != kv.Value[StringTable.dyo()])
                    {
                        if (kv.Value[StringTable.dyo()].ToString().ToUpper().Trim() == StringTable.dyn())
                        {
                            // A null or empty sKey means no key filter. Otherwise the test is an
                            // ordinal, case-sensitive substring match on the dictionary key, not
                            // on the name.
                            if (null != sKey && 0 < sKey.Length)
                            {
                                if (kv.Key.Contains(sKey))
                                {
                                    list.Add(kv.Value);
                                }
                            }
                            else
                            {
                                list.Add(kv.Value);
                            }
                        }
                    }
                }
            }
            // Dictionary order is not meaningful, so every Find method sorts by the code field
            // through CompareByKey before returning.
            list.Sort(new Comparison<JObject>(CompareByKey));
            return list;
        }
        #endregion
        #region 制度信用の指標のリストを取得
        /// <summary>
        /// 指標のリスト
        /// </summary>
        /// <param name="sKey">sKey</param>
        /// <param name="nKey">nKey</param>
        /// <returns>nKey</returns>
        public List<JObject> FindStarred(string sKey, int nKey)
        {
            // Same filter shape as FindMarked, but on the dyl() flag, and it yields results only
            // when nKey equals Code2.
            IEnumerator<KeyValuePair<string, JObject>> enm = primaryEntries.GetEnumerator();
            List<JObject> list = new List<JObject>();
            while (enm.MoveNext())
            {
                KeyValuePair<string, JObject> kv = enm.Current;
                if (nKey == Constants.Code2)
                {
                    if (null != kv.Value[StringTable.dyl()])
                    {
                        if (kv.Value[StringTable.dyl()].ToString().ToUpper().Trim() == StringTable.dyn())
                        {
                            if (null != sKey && 0 < sKey.Length)
                            {
                                if (kv.Key.Contains(sKey))
                                {
                                    list.Add(kv.Value);
                                }
                            }
                            else
                            {
                                list.Add(kv.Value);
                            }
                        }
                    }
                }
            }
            list.Sort(new Comparison<JObject>(CompareByKey));
            return list;
        }
        #endregion
        #region 貸借の指標のリストを取得
        /// <summary>
        /// 指標のリスト
        /// </summary>
        /// <param name="sKey">sKey</param>
        /// <param name="nKey">nKey</param>
        /// <returns>nKey</returns>
        public List<JObject> FindPinned(string sKey, int nKey)
        {
            // Same filter shape on the dyp() flag, and it yields results only when nKey equals
            // Code4.
            IEnumerator<KeyValuePair<string, JObject>> enm = primaryEntries.GetEnumerator();
            List<JObject> list = new List<JObject>();
            while (enm.MoveNext())
            {
                KeyValuePair<string, JObject> kv = enm.Current;
                if (nKey == Constants.Code4)
                {
                    if (null != kv.Value[StringTable.dyp()])
                    {
                        if (kv.Value[StringTable.dyp()].ToString().ToUpper().Trim() == StringTable.dyn())
                        {
                            if (null != sKey && 0 < sKey.Length)
                            {
                                if (kv.Key.Contains(sKey))
                                {
                                    list.Add(kv.Value);
                                }
                            }
                            else
                            {
                                list.Add(kv.Value);
                            }
                        }
                    }
                }
            }
            list.Sort(new Comparison<JObject>(CompareByKey));
            return list;
        }
        #endregion
        #region 指標のリストを取得
        /// <summary>
        /// 指標のリスト
        /// </summary>
        /// <param name="sKey">sKey</param>
        /// <param name="nKey">nKey</param>
        /// <returns>nKey</returns>
        public List<JObject> FindByKind(string sKey, int nKey)
        {
            // The first pass picks entries by kind: Code2 through Code7 each require one flag
            // field to equal dyn(). Code1 requires both the dyl() and dyo() flags to equal dym()
            // or be missing. Any other kind keeps every entry. Each kind also applies the
            // key-substring filter when sKey is non-empty.
            IEnumerator<KeyValuePair<string, JObject>> enm = primaryEntries.GetEnumerator();
            List<JObject> list = new List<JObject>();
            while (enm.MoveNext())
            {
                KeyValuePair<string, JObject> kv = enm.Current;
                if (nKey == Constants.Code2)
                {
                    if (null != kv.Value[StringTable.dyl()])
                    {
                        if (kv.Value[StringTable.dyl()].ToString().ToUpper().Trim() == StringTable.dyn())
                        {
                            if (null != sKey && 0 < sKey.Length)
                            {
                                if (kv.Key.Contains(sKey))
                                {
                                    list.Add(kv.Value);
                                }
                            }
                            else
                            {
                                list.Add(kv.Value);
                            }
                        }
                    }
                }
                else if (nKey == Constants.Code3)
                {
                    if (null != kv.Value[StringTable.dyo()])
                    {
                        if (kv.Value[StringTable.dyo()].ToString().ToUpper().Trim() == StringTable.dyn())
                        {
                            if (null != sKey && 0 < sKey.Length)
                            {
                                if (kv.Key.Contains(sKey))
                                {
                                    list.Add(kv.Value);
                                }
                            }
                            else
                            {
                                list.Add(kv.Value);
                            }
                        }
                    }
                }
                else if (nKey == Constants.Code4)
                {
                    if (null != kv.Value[StringTable.dyp()])
                    {
                        if (kv.Value[StringTable.dyp()].ToString().ToUpper().Trim() == StringTable.dyn())
                        {
                            if (null != sKey && 0 < sKey.Length)
                            {
                                if (kv.Key.Contains(sKey))
                                {
                                    list.Add(kv.Value);
                                }
                            }
                            else
                            {
                                list.Add(kv.Value);
                            }
                        }
                    }
                }
                else if (nKey == Constants.Code5)
                {
                    if (null != kv.Value[StringTable.dyq()])
                    {
                        if (kv.Value[StringTable.dyq()].ToString().ToUpper().Trim() == StringTable.dyn())
                        {
                            if (null != sKey && 0 < sKey.Length)
                            {
                                if (kv.Key.Contains(sKey))
                                {
                                    list.Add(kv.Value);
                                }
                            }
                            else
                            {
                                list.Add(kv.Value);
                            }
                        }
                    }
                }
                else if (nKey == Constants.Code6)
                {
                    if (null != kv.Value[StringTable.dyr()])
                    {
                        if (kv.Value[StringTable.dyr()].ToString().ToUpper().Trim() == StringTable.dyn())
                        {
                            if (null != sKey && 0 < sKey.Length)
                            {
                                if (kv.Key.Contains(sKey))
                                {
                                    list.Add(kv.Value);
                                }
                            }
                            else
                            {
                                list.Add(kv.Value);
                            }
                        }
                    }
                }
                else if (nKey == Constants.Code7)
                {
                    if (null != kv.Value[StringTable.dys()])
                    {
                        if (kv.Value[StringTable.dys()].ToString().ToUpper().Trim() == StringTable.dyn())
                        {
                            if (null != sKey && 0 < sKey.Length)
                            {
                                if (kv.Key.Contains(sKey))
                                {
                                    list.Add(kv.Value);
                                }
                            }
                            else
                            {
                                list.Add(kv.Value);
                            }
                        }
                    }
                }
                else if (nKey == Constants.Code1)
                {
                    // For Code1, an entry carrying both flag fields must have both equal to dym().
                    // If that test fails with both present, the else-if below cannot match either,
                    // so an entry with one flag set to dyn() is excluded.
                    if (null != kv.Value[StringTable.dyl()] && null != kv.Value[StringTable.dyo()])
                    {
                        if ((kv.Value[StringTable.dyl()].ToString().ToUpper().Trim() == StringTable.dym()) && (kv.Value[StringTable.dyo()].ToString().ToUpper().Trim() == StringTable.dym()))
                        {
                            if (null != sKey && 0 < sKey.Length)
                            {
                                if (kv.Key.Contains(sKey))
                                {
                                    list.Add(kv.Value);
                                }
                            }
                            else
                            {
                                list.Add(kv.Value);
                            }
                        }
                    }
                    else if ((null == kv.Value[StringTable.dyl()] || kv.Value[StringTable.dyl()].ToString().ToUpper().Trim() == StringTable.dym())
                        && (null == kv.Value[StringTable.dyo()] || kv.Value[StringTable.dyo()].ToString().ToUpper().Trim() == StringTable.dym()))
                    {
                        // This branch covers entries where one or both flags are absent: a missing
                        // flag counts as dym(), so an entry with no flags at all is included.
                        if (null != sKey && 0 < sKey.Length)
                        {
                            if (kv.Key.Contains(sKey))
                            {
                                list.Add(kv.Value);
                            }
                        }
                        else
                        {
                            list.Add(kv.Value);
                        }
                    }
                }
                else
                {
                    // Unlisted kinds, Code0 among them if its value differs from Code1 to Code7,
                    // apply only the key filter.
                    if (null != sKey && 0 < sKey.Length)
                    {
                        if (kv.Key.Contains(sKey))
                        {
                            list.Add(kv.Value);
                        }
                    }
                    else
                    {
                        list.Add(kv.Value);
                    }
                }
            }
            // The list is sorted once here. Entries appended by the name search below come after
            // the sorted block in dictionary order and are not re-sorted.
            list.Sort(new Comparison<JObject>(CompareByKey));
            // The second pass runs only for a non-empty sKey. It adds entries whose name matches
            // even when their code does not, so a search finds entries by either field.
            IEnumerator<KeyValuePair<string, JObject>> enm2 = primaryEntries.GetEnumerator();
            while (enm2.MoveNext())
            {
                // Each flag starts as GetString3(). For nKey other than Code0 every flag is then
                // read, with a missing field set to dym(), so absent flags count as unset in the
                // checks below.
                string hidden = StringTable.GetString3();
                string starred = StringTable.GetString3();
                string pinned = StringTable.GetString3();
                string archived = StringTable.GetString3();
                string favorite = StringTable.GetString3();
                string locked = StringTable.GetString3();
                KeyValuePair<string, JObject> kv = enm2.Current;
                if (null != sKey && 0 < sKey.Length)
                {
                    // For Code0 all flag checks are skipped and only the name test applies.
                    if (nKey != Constants.Code0)
                    {
                        if (null != kv.Value[StringTable.dyl()])
                        {
                            starred = kv.Value.GetValue(StringTable.dyl()).ToString().ToUpper().Trim();
                        }
                        else
                        {
                            starred = StringTable.dym();
                        }
                        if (null != kv.Value[StringTable.dyo()])
                        {
                            hidden = kv.Value.GetValue(StringTable.dyo()).ToString().ToUpper().Trim();
                        }
                        else
                        {
                            hidden = StringTable.dym();
                        }
                        if (null != kv.Value[StringTable.dyp()])
                        {
                            pinned = kv.Value.GetValue(StringTable.dyp()).ToString().ToUpper().Trim();
                        }
                        else
                        {
                            pinned = StringTable.dym();
                        }
                        if (null != kv.Value[StringTable.dyq()])
                        {
                            archived = kv.Value.GetValue(StringTable.dyq()).ToString().ToUpper().Trim();
                        }
                        else
                        {
                            archived = StringTable.dym();
                        }
                        if (null != kv.Value[StringTable.dyr()])
                        {
                            favorite = kv.Value.GetValue(StringTable.dyr()).ToString().ToUpper().Trim();
                        }
                        else
                        {
                            favorite = StringTable.dym();
                        }
                        if (null != kv.Value[StringTable.dys()])
                        {
                            locked = kv.Value.GetValue(StringTable.dys()).ToString().ToUpper().Trim();
                        }
                        else
                        {
                            locked = StringTable.dym();
                        }
                        // Each kind drops entries whose own flag is dym(). Code1 drops an entry if
                        // any of the six flags is dyn(). Example: with nKey Code6, an entry whose
                        // dyr() flag is dym() is skipped even if its name matches.
                        if (((nKey == Constants.Code2) && (starred == StringTable.dym()))
                            || ((nKey == Constants.Code1) && (starred == StringTable.dyn())))
                        {
                            continue;
                        }
                        if (((nKey == Constants.Code3) && (hidden == StringTable.dym()))
                        || ((nKey == Constants.Code1) && (hidden == StringTable.dyn())))
                        {
                            continue;
                        }
                        if (((nKey == Constants.Code4) && (pinned == StringTable.dym()))
                        || ((nKey == Constants.Code1) && (pinned == StringTable.dyn())))
                        {
                            continue;
                        }
                        if (((nKey == Constants.Code5) && (archived == StringTable.dym()))
                        || ((nKey == Constants.Code1) && (archived == StringTable.dyn())))
                        {
                            continue;
                        }
                        if (((nKey == Constants.Code6) && (favorite == StringTable.dym()))
                        || ((nKey == Constants.Code1) && (favorite == StringTable.dyn())))
                        {
                            continue;
                        }
                        if (((nKey == Constants.Code7) && (locked == StringTable.dym()))
                        || ((nKey == Constants.Code1) && (locked == StringTable.dyn())))
                        {
                            continue;
                        }
                    }
                    // The name field is upper-cased but sKey is not, so a name matches only when
                    // sKey's letters are already upper case. Example: a name "Abc" becomes "ABC"
                    // and matches "BC" but not "bc".
                    if (kv.Value.GetValue(StringTable.StringAt607()).ToString().ToUpper().Contains(sKey))
                    {
                        // This is a linear scan of the list by code, so an entry already added by
                        // the key match is not added twice. Each appended entry is then compared
                        // in later checks too, so the cost grows with list size times table size.
                        bool found = false;
                        for (int i = 0; i < list.Count; i++)
                        {
                            JToken listCode = list[i][StringTable.StringAt606()];
                            JToken entryCode = kv.Value[StringTable.StringAt606()];
                            if (listCode.Equals(entryCode))
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                            list.Add(kv.Value);
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// Returns every primary entry whose dictionary key contains sKey, sorted by code. An empty
        /// search returns the whole table.
        /// </summary>
        public List<JObject> FindAll(string sKey)
        {
            IEnumerator<KeyValuePair<string, JObject>> enm = primaryEntries.GetEnumerator();
            List<JObject> list = new List<JObject>();
            while (enm.MoveNext())
            {
                KeyValuePair<string, JObject> kv = enm.Current;
                if (null != sKey && 0 < sKey.Length)
                {
                    if (kv.Key.Contains(sKey))
                    {
                        list.Add(kv.Value);
                    }
                }
                else
                {
                    list.Add(kv.Value);
                }
            }
            list.Sort(new Comparison<JObject>(CompareByKey));
            // Only for an empty search, a synthetic object is placed first. Its code is dyt(), its
            // name is GetString3(), and its dyp() flag is true. A filtered search never gets it.
            if (null == sKey || 0 == sKey.Length)
            {
                JObject sj = new JObject();
                // If an Add fails, the exception is swallowed and the object keeps only the
                // properties added before the failure. It is still placed first in the list.
                try
                {
                    sj.Add(StringTable.StringAt606(), StringTable.dyt());
                    sj.Add(StringTable.StringAt607(), StringTable.GetString3());
                    sj.Add(StringTable.dyp(), true);
                }
                catch (Exception)
                {
                }
                // A new list is built so the synthetic entry sits at index 0, ahead of the sorted
                // entries, instead of being mixed into the sort.
                List<JObject> slist = new List<JObject>();
                slist.Add(sj);
                slist.AddRange(list);
                list = slist;
            }
            return list;
        }
        /// <summary>
        /// Works like FindByKind with Code7, filtering on the dys() flag, but it also writes each
        /// flagged entry to the console.
        /// </summary>
        public List<JObject> FindWithWarnings(string sKey, int nKey)
        {
            IEnumerator<KeyValuePair<string, JObject>> enm = primaryEntries.GetEnumerator();
            List<JObject> list = new List<JObject>();
            while (enm.MoveNext())
            {
                KeyValuePair<string, JObject> kv = enm.Current;
                if (nKey == Constants.Code7)
                {
                    if (null != kv.Value[StringTable.dys()])
                    {
                        if (kv.Value[StringTable.dys()].ToString().ToUpper().Trim() == StringTable.dyn())
                        {
                            // The console line is written before the key filter, so every entry
                            // with the flag is printed even when sKey then excludes it from the
                            // result.
                            Console.WriteLine(StringTable.dyu() + ((JObject)(kv.Value)).ToString());
                            if (null != sKey && 0 < sKey.Length)
                            {
                                if (kv.Key.Contains(sKey))
                                {
                                    list.Add(kv.Value);
                                }
                            }
                            else
                            {
                                list.Add(kv.Value);
                            }
                        }
                    }
                }
            }
            list.Sort(new Comparison<JObject>(CompareByKey));
            return list;
        }
        #endregion
        #region 合成指標のコードと名称リストを取得
        /// <summary>
        /// 合成指標のコードと名称リストを取得
        /// </summary>
        /// <returns>name jarray</returns>
        public JArray getStockCodeNames()
        {
            // Builds one [code, name] pair per primary entry, in dictionary enumeration order.
            // Unlike the Find methods, it does not sort.
            JArray array = new JArray();
            foreach (JObject jo in primaryEntries.Values)
            {
                JArray temp = new JArray();
                temp.Add(jo[StringTable.StringAt606()]);
                temp.Add(jo[StringTable.StringAt607()]);
                array.Add(temp);
            }
            return array;
        }
        #endregion
        #region 合成指標のコード一覧(nType)を配列で取得

        /// <summary>
        /// 合成指標のコード一覧(nType)を配列で取得
        /// </summary>
        /// <param name="nType">nType
        /// nType=11/21/31:コードと名称リスト(合成指標/貸借/制度信用)
        /// nType=12/22/32:コードリスト(合成指標/貸借/制度信用)
        /// nType=13/23/33:情報リスト(合成指標/貸借/制度信用)
        /// </param>
        /// <returns>jarray</returns>
        public JArray getMasterData(int nType)
        {
            // nType picks the table by its tens digit: 1x is primary, 2x is tertiary, 3x is
            // secondary. The units digit picks the shape: 1 gives [code, name] pairs, 2 gives
            // one-element [code] arrays, 3 gives the entry objects. Example: 22 yields
            // [[c1],[c2],…] from tertiaryEntries. Any other value returns an empty array.
            JArray array = new JArray();
            if ((nType == 11) || (nType == 12) || (nType == 13))
            {
                foreach (JObject jo in primaryEntries.Values)
                {
                    JArray temp = new JArray();
                    if (nType == 13)
                        array.Add(jo);
                    else
                    {
                        temp.Add(jo[StringTable.StringAt606()]);
                        if (nType == 11)
                            temp.Add(jo[StringTable.StringAt607()]);
                        array.Add(temp);
                    }
                }
            }
            else if ((nType == 21) || (nType == 22) || (nType == 23))
            {
                foreach (JObject jo in tertiaryEntries.Values)
                {
                    JArray temp = new JArray();
                    if (nType == 23)
                        array.Add(jo);
                    else
                    {
                        temp.Add(jo[StringTable.StringAt606()]);
                        if (nType == 21)
                            temp.Add(jo[StringTable.StringAt607()]);
                        array.Add(temp);
                    }
                }
            }
            else if ((nType == 31) || (nType == 32) || (nType == 33))
            {
                foreach (JObject jo in secondaryEntries.Values)
                {
                    JArray temp = new JArray();
                    if (nType == 33)
                        array.Add(jo);
                    else
                    {
                        temp.Add(jo[StringTable.StringAt606()]);
                        if (nType == 31)
                            temp.Add(jo[StringTable.StringAt607()]);
                        array.Add(temp);
                    }
                }
            }
            return array;
        }
        #endregion
        #region ドメインからコードを取得
        /// <summary>
        /// ドメインからコードを取得
        /// </summary>
        /// <param name="s1">サーバー名</param>
        /// <returns>コード</returns>
        public string MapToExternal(string s1)
        {
            // Code to name. An unmapped value, or anything before LoadMappings succeeds, is
            // returned unchanged, so callers can always pass the result on.
            if (nameByCode.ContainsKey(s1))
            {
                return nameByCode[s1];
            }
            else
                return s1;
        }
        #endregion
        #region codeからドメインを取得
        /// <summary>
        /// codeからドメインを取得
        /// </summary>
        /// <param name="s1">コード</param>
        /// <returns>サーバー名</returns>
        public string MapToInternal(string s1)
        {
            // Name to code, the same mapping LoadFromJson applies to secondary items. Unmapped
            // input is returned as is.
            if (codeByName.ContainsKey(s1))
            {
                return codeByName[s1];
            }
            else
                return s1;
        }
        #endregion
        #region コードから情報を取得
        /// <summary>
        /// 合成指標情報の取得
        /// </summary>
        /// <param name="s1">trading_symbol</param>
        /// <returns>s1 jobject</returns>
        public JObject GetSecondary(string s1)
        {
            // Expects the translated code, because secondaryEntries is keyed after the codeByName
            // lookup. Throws KeyNotFoundException for an unknown key.
            return secondaryEntries[s1];
        }
        #endregion
        #region コードから制度信用指標情報の取得
        /// <summary>
        /// 制度信用指標情報の取得
        /// </summary>
        /// <param name="s1">コード</param>
        /// <returns>jobject</returns>
        public JObject GetTertiary(string s1)
        {
            // Throws KeyNotFoundException for an unknown code. There is no Contains method for
            // this table, so callers must be sure the code exists.
            return tertiaryEntries[s1];
        }
        #endregion
        #region コードリストを配列で取得
        /// <summary>
        /// コードリストを配列で取得
        /// 指標
        /// </summary>
        /// <returns>ingredients jarray</returns>
        public JArray ExportSecondary()
        {
            // Sorted secondary entries from FindSecondary, searched with GetString3() and copied
            // into a JArray.
            List<JObject> list = this.FindSecondary(StringTable.GetString3());
            JArray array = new JArray();
            foreach (JObject jo in list)
            {
                array.Add(jo);
            }
            return array;
        }
        #endregion

        public List<JObject> FindSecondary(string sKey)
        {
            // Same key-substring filter and code sort as FindAll, but over secondaryEntries and
            // without a synthetic first entry.
            IEnumerator<KeyValuePair<string, JObject>> enm = secondaryEntries.GetEnumerator();
            List<JObject> list = new List<JObject>();
            while (enm.MoveNext())
            {
                KeyValuePair<string, JObject> kv = enm.Current;
                if (null != sKey && 0 < sKey.Length)
                {
                    if (kv.Key.Contains(sKey))
                    {
                        list.Add(kv.Value);
                    }
                }
                else
                {
                    list.Add(kv.Value);
                }
            }
            list.Sort(new Comparison<JObject>(CompareByKey));
            return list;
        }

        #region コードの閲覧ヒストリを取得
        /// <summary>
        /// 指標ヒストリを
        /// </summary>
        /// <returns>history ingredientsList</returns>
        public List<JObject> GetRecentPrimary()
        {
            // The objects come back in history order, oldest first and most recent last, and codes
            // missing from the current table are skipped.
            List<JObject> chart_list = new List<JObject>();//指標
            foreach (string code in this.recentPrimary)
            {
                if (primaryEntries.ContainsKey(code))
                {
                    chart_list.Add(primaryEntries[code]);
                }
            }
            return chart_list;
        }
        /// <summary>
        /// 指標のヒストリ保存
        /// </summary>
        /// <param name="s1">コード</param>
        public void TouchRecentPrimary(string s1)
        {
            // Removing first and then appending moves an existing code to the end, so each code
            // appears at most once. A code not in primaryEntries is only removed, not re-added.
            this.recentPrimary.Remove(s1);
            if (primaryEntries.ContainsKey(s1))
            {
                this.recentPrimary.Add(s1);
            }
            // Only the newest 20 are kept. Example: after an append makes 21 codes, GetRange(1,
            // 20) drops the oldest, the one at index 0.
            if (this.recentPrimary.Count > 20)
            {
                this.recentPrimary = this.recentPrimary.GetRange(this.recentPrimary.Count - 20, 20);
            }
            string s = StringTable.GetString3();
            foreach (string str in this.recentPrimary)
            {
                // The separator StringAt595 follows every code, including the last one. On reload,
                // the empty segments the split produces are skipped.
                s = s + str + StringTable.StringAt595();
            }
            // The directory is created on demand. Unlike the reload in LoadFromJson, errors from
            // creating it or writing the file are not caught and reach the caller.
            if (!System.IO.Directory.Exists(StringTable.StringAt627()))
                System.IO.Directory.CreateDirectory(StringTable.StringAt627());
            // The file is rewritten in full on every touch, and LoadFromJson reads the same path,
            // dyi(), back into recentPrimary.
            System.IO.File.WriteAllText(StringTable.dyi(), s);
        }

        /// <summary>
        /// 制度信用銘柄のヒストリを取得
        /// </summary>
        /// <returns>history tradingItemList</returns>
        public List<JObject> GetRecentTertiary()
        {
            // Same resolution as GetRecentPrimary, against tertiaryEntries.
            List<JObject> chart_list = new List<JObject>();//指標
            foreach (string code in this.recentTertiary)
            {
                if (tertiaryEntries.ContainsKey(code))
                {
                    chart_list.Add(tertiaryEntries[code]);
                }
            }
            return chart_list;
        }
        /// <summary>
        /// 制度信用指標のヒストリ保存
        /// </summary>
        /// <param name="s1">コード</param>
        public void TouchRecentTertiary(string s1)
        {
            // Same move-to-end, cap-at-20 and save steps as TouchRecentPrimary, checked against
            // tertiaryEntries.
            this.recentTertiary.Remove(s1);
            if (tertiaryEntries.ContainsKey(s1))
            {
                this.recentTertiary.Add(s1);
            }
            if (this.recentTertiary.Count > 20)
            {
                this.recentTertiary = this.recentTertiary.GetRange(this.recentTertiary.Count - 20, 20);
            }
            string s = StringTable.GetString3();
            foreach (string str in this.recentTertiary)
            {
                s = s + str + StringTable.StringAt595();
            }
            if (!System.IO.Directory.Exists(StringTable.StringAt627()))
                System.IO.Directory.CreateDirectory(StringTable.StringAt627());
            // Saved to dyj(), the path LoadFromJson reads for recentTertiary.
            System.IO.File.WriteAllText(StringTable.dyj(), s);
        }
        #endregion
        #region 制度信用銘柄名称のヒストリを取得
        /// <summary>
        /// 制度信用銘柄名称のヒストリを
        /// </summary>
        /// <returns>history tradingItemList</returns>
        public List<JObject> GetRecentSecondary()
        {
            // Same resolution as GetRecentPrimary, against secondaryEntries, whose keys are the
            // translated codes.
            List<JObject> chart_list = new List<JObject>();//指標
            foreach (string code in this.recentSecondary)
            {
                if (secondaryEntries.ContainsKey(code))
                {
                    chart_list.Add(secondaryEntries[code]);
                }
            }
            return chart_list;
        }
        /// <summary>
        /// 制度信用銘柄名称のヒストリ保存
        /// </summary>
        /// <param name="s1">コード</param>
        public void TouchRecentSecondary(string s1)
        {
            // Same move-to-end, cap and save steps. s1 must be the translated code, or it is
            // removed and not re-added.
            this.recentSecondary.Remove(s1);
            if (secondaryEntries.ContainsKey(s1))
            {
                this.recentSecondary.Add(s1);
            }
            if (this.recentSecondary.Count > 20)
            {
                this.recentSecondary = this.recentSecondary.GetRange(this.recentSecondary.Count - 20, 20);
            }
            string s = StringTable.GetString3();
            foreach (string str in this.recentSecondary)
            {
                s = s + str + StringTable.StringAt595();
            }
            if (!System.IO.Directory.Exists(StringTable.StringAt627()))
                System.IO.Directory.CreateDirectory(StringTable.StringAt627());
            // Saved to dyk(), the path LoadFromJson reads for recentSecondary.
            System.IO.File.WriteAllText(StringTable.dyk(), s);
        }
        #endregion
        /***********************************************************
        * protected methods
        ***********************************************************/
        #region コード情報のソータ
        /// <summary>
        /// コード情報のソータ
        /// </summary>
        /// <param name="x">比較値</param>
        /// <param name="y">被比較値</param>
        /// <returns>コード間比較結果</returns>
        protected int CompareByKey(JObject x, JObject y)
        {
            // Both entries are compared by their StringAt606 code field, the same field used as
            // the table key.
            string code_x = (string)x[StringTable.StringAt606()];
            string code_y = (string)y[StringTable.StringAt606()];
            // If either entry lacks a code, they count as equal. Such entries keep no fixed place
            // in the sort, since List.Sort is not stable.
            if ((null == code_x) || (null == code_y))
            {
                return 0;
            }
            // string.CompareTo uses culture-sensitive ordering. Example: "A10" sorts before "A9",
            // because the comparison is on text, not on numbers.
            return code_x.CompareTo(code_y);
        }
        #endregion
        /***********************************************************
        * private methods
        ***********************************************************/
        /// <summary>
        /// 合成指標のフラグ判定
        /// </summary>
        /// <param name="s1">コード(大文字)</param>
        /// <param name="flagKey">フラグのキー</param>
        /// <returns>フラグが立っていればtrue</returns>
        private bool IsFlagSet(string s1, string flagKey)
        {
            // A linear scan rather than a keyed lookup, because the match is on the upper-cased
            // key.
            IEnumerator<KeyValuePair<string, JObject>> enm = primaryEntries.GetEnumerator();
            while (enm.MoveNext())
            {
                KeyValuePair<string, JObject> kv = enm.Current;
                // Only the key is upper-cased, so s1 must already be upper case. When two keys
                // differ only by case, the first one enumerated decides.
                if (kv.Key.ToUpper() == s1)
                {
                    string flag;
                    // A missing flag field is treated as dym(). The value is upper-cased and
                    // trimmed, so case and surrounding spaces in the JSON do not matter.
                    if (null != kv.Value[flagKey])
                    {
                        flag = kv.Value[flagKey].ToString().ToUpper().Trim();
                    }
                    else
                    {
                        flag = StringTable.dym();
                    }
                    return flag == StringTable.dyn();
                }
            }
            // An unknown code returns false, the same as an entry whose flag is not set.
            return false;
        }
        /***********************************************************
        * private fields
        ***********************************************************/
        //指標ダウンロード(チェック)
        private Dictionary<string, JObject> primaryEntries;   //合成指標情報記録dic
        /// <summary>
        /// Keyed by the code after translation through codeByName, and each stored object's code
        /// field is rewritten to match its key.
        /// </summary>
        private Dictionary<string, JObject> secondaryEntries;   //制度信用銘柄一覧記録dic(key:trading_symbol)
        /// <summary>
        /// Keyed by the code field exactly as it appears in the lending array, with no translation.
        /// </summary>
        private Dictionary<string, JObject> tertiaryEntries;   //貸借銘柄一覧記録dic(key:trading_symbol)
        //ヒストリー記録
        private List<string> recentPrimary;
        /// <summary>
        /// Each recent list holds at most 20 codes, oldest first, and is mirrored to its own
        /// history file.
        /// </summary>
        private List<string> recentSecondary;
        private List<string> recentTertiary;
        //複合指標(チェック)
        private Dictionary<string, string> nameByCode;
        /// <summary>
        /// Inverse of nameByCode, keyed by the StringAt607 attribute value. LoadFromJson and
        /// MapToInternal both read it.
        /// </summary>
        private Dictionary<string, string> codeByName;
    }
}
