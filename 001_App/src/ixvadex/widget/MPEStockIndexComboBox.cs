/*
 * Turns a combo box into a code entry field backed by the context's MappingStore lookups.
 * FindSecondary supplies the dropdown matches and the name for the linked text view,
 * GetRecentSecondary supplies the history list, and TouchRecentSecondary records choices unless
 * noHistory is set. Typing rebuilds and opens the dropdown, while Enter or a list pick commits a
 * code, fills the name view and runs the onSelect script. Code that sets the text itself raises
 * noApplyTextChangeEvent first, so the TextChanged handler skips exactly one rebuild.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using dravirex.widget;
using dravirex.widget.inter;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using App.Sockets;

using Context = App.Controls2.AppContext;
using XmlUtil = App.Controls2.AttributeReader;
using AttributeSet = System.Xml.XmlAttributeCollection;
using Point = System.Drawing.Point;

namespace ixvadex.widget
{
    /// <summary>
    /// Every lookup goes through context and only runs when it is a MappingStore. Otherwise the box
    /// keeps working as a plain editable combo with an empty list.
    /// </summary>
    class MPEStockIndexComboBox : MPEComboBox
    {
        /// <summary>
        /// View id, resolved through rootViewDelegate.findViewById, of the MPETextView that shows
        /// the name of the current code. When null, the name is not displayed.
        /// </summary>
        protected string nameTextView;

        /// <summary>
        /// View id of a separate view whose click opens the history list instead of the search
        /// list. It is wired up in onLayout.
        /// </summary>
        protected string historyButton;

        /// <summary>
        /// One-shot flag set just before code changes the text; onTextChanged clears it and skips
        /// refreshing the dropdown for that single change.
        /// </summary>
        protected bool noApplyTextChangeEvent = false;
        /// <summary>
        /// When true, choices are never recorded with TouchRecentSecondary, and the initial text
        /// comes from the first search result instead of the history.
        /// </summary>
        protected bool noHistory = false;
        /// <summary>
        /// Becomes true after the first onLayout, so focus and select-all are applied only once.
        /// </summary>
        protected bool afterLayout = false;

        public MPEStockIndexComboBox(Context context, float scale)
            : base(context, scale)
        {
        }

        /// <summary>
        /// Reads the optional mpe:nameTextView, mpe:historyButton and mpe:noHistory attributes; a
        /// missing attribute leaves the default.
        /// </summary>
        public MPEStockIndexComboBox(Context context, AttributeSet attrs, float scale)
            : base(context, attrs, scale)
        {
            string nameTextView = XmlUtil.GetXmlAttributeStr(attrs, "mpe", "nameTextView");
            if (nameTextView != null)
            {
                set_nameTextView(nameTextView);
            }
            string historyButton = XmlUtil.GetXmlAttributeStr(attrs, "mpe", "historyButton");
            if (historyButton != null)
            {
                set_historyButton(historyButton);
            }

            string noHistory = XmlUtil.GetXmlAttributeStr(attrs, "mpe", "noHistory");
            if (noHistory != null)
            {
                try
                {
                    // Boolean.Parse accepts "true" or "false" in any letter case; any other value
                    // is rethrown as ArgumentException carrying the raw attribute text.
                    this.noHistory = Boolean.Parse(noHistory);
                }
                catch (Exception e)
                {
                    throw new ArgumentException("noHistory: " + noHistory);
                }
            }

        }

        /// <summary>
        /// Sets up an editable box limited to 10 characters, fills the dropdown with every
        /// FindSecondary("") entry and picks a starting code.
        /// </summary>
        override protected void initialize()
        {
            base.initialize();
            set_editable(true);
            set_dropdownWidth(200);
            set_maxLength(10);
            set_text("");

            // 초기 목록 Dropdown
            onEvent("");

            if (context is MappingStore)
            {
                MappingStore mainForm = (MappingStore)context;
                if (noHistory)
                {
                    // With history disabled, the first entry of the unfiltered search becomes the
                    // starting text.
                    List<JObject> stocks = mainForm.FindSecondary("");
                    if (stocks.Count > 0)
                    {
                        set_text((string)stocks[0]["code"]);
                    }
                }
                else
                {
                    List<JObject> history = mainForm.GetRecentSecondary();
                    if (history.Count > 0)
                    {
                        // The last history entry is treated as the most recent one; with an empty
                        // history the first search entry is used instead.
                        set_text((string)history[history.Count - 1]["code"]);
                    }
                    else
                    {
                        List<JObject> stocks = mainForm.FindSecondary("");
                        if (stocks.Count > 0)
                        {
                            set_text((string)stocks[0]["code"]);
                        }
                    }
                }
            }
            // Handlers are attached only after the starting text is set, so those set_text calls
            // do not open the dropdown through onTextChanged.
            TextBox textBox = textField.getTextBox();

            // KeyDown
            textBox.KeyDown += new KeyEventHandler(onTextKeyDown);

            // Change Listener
            textBox.TextChanged += new EventHandler(onTextChanged);

            // Focus Listener
            textBox.GotFocus += new EventHandler(onFocusIn);
            textBox.LostFocus += new EventHandler(onEvent);
        }

        private void onEvent(Object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Selects the whole code on focus, so typing replaces it rather than appending.
        /// </summary>
        private void onFocusIn(Object sender, EventArgs e)
        {
            ((dravirex.widget.inter.InternalTextBox)textField.getTextBox()).PostSelectAll();
        }

        //
        override public void setRootViewDelegate(MPEViewRootDelegate rootViewDelegate)
        {
            // The name view may only be findable once a root view exists, so the name fill runs
            // again here.
            base.setRootViewDelegate(rootViewDelegate);

            // Name TextView 채우기.
            new Thread(new ThreadStart(applyText)).Start();
        }

        // Text 값 세팅하기. 이벤트 무시.
        public void set_textWithoutChangeEvent(string text)
        {
            // Assumes context is a MappingStore; the direct cast throws InvalidCastException
            // otherwise.
            MappingStore mainForm = (MappingStore)context;
            if (!noHistory)
            {
                // The code is recorded in history even when it equals the current text.
                mainForm.TouchRecentSecondary(text);
            }

            // The flag is raised only when the text will actually change. onTextChanged clears it
            // on the next change it sees, so an identical text leaves no pending flag behind.
            if (!text.Equals(textField.get_text()))
            {
                noApplyTextChangeEvent = true;
                set_text(text);
            }
        }

        /// <summary>
        /// Runs on a worker thread and marshals onTextChangedControl onto the root view's UI thread
        /// with Control.Invoke. If the root is not a Control, or Invoke throws (for example before
        /// its handle exists), the name is left unchanged.
        /// </summary>
        private void applyText()
        {
            try
            {
                if (rootViewDelegate is Control)
                {
                    Control control = (Control)rootViewDelegate;
                    control.Invoke(new onEventCallback(onTextChangedControl));
                }
            }
            catch (Exception e)
            {
                // ignore
            }
        }

        /// <summary>
        /// Shows the name of the first entry that FindSecondary returns for the upper-cased text.
        /// With no match, the name view keeps its previous value.
        /// </summary>
        private void onTextChangedControl()
        {
            try
            {
                string text = textField.get_text();
                text = text.ToUpper();
                if (context is MappingStore)
                {
                    MappingStore mainForm = (MappingStore)context;
                    List<JObject> infos = mainForm.FindSecondary(text);
                    if (infos.Count > 0)
                    {
                        MPEView view = rootViewDelegate.findViewById(nameTextView);
                        if (view is MPETextView)
                        {
                            ((MPETextView)view).set_text((string)infos[0]["name"]);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // ignore
            }
        }

        /// <summary>
        /// Rebuilds the dropdown from FindSecondary(search). Each row is wrapped as {"textview":
        /// makeItem(entry)}, and the current selection is not changed.
        /// </summary>
        private void onEvent(string search)
        {
            if (context is MappingStore)
            {
                MappingStore mainForm = (MappingStore)context;
                List<JObject> infos = mainForm.FindSecondary(search);

                // Dropdown List
                JArray items = new JArray();
                foreach (JObject json in infos)
                {
                    JObject item2 = new JObject();
                    item2.Add("textview", makeItem(json));
                    items.Add(item2);
                }
                setItemsWithoutSelection(items);
            }
        }

        override public void onClickView(MPEView v)
        {
            // Only a click on the configured history view opens the history; every other click
            // opens the full search list.
            if (historyButton != null && historyButton.Equals(v.get_id()))
            {
                clickHistory();
            }
            else
            {
                clickButton();
            }
        }

        protected override void clickButton()
        {
            try
            {
                // Resets the list to all entries before opening, so a filter left over from typing
                // does not remain.
                onEvent("");
                applyDropdownList();
                base.clickButton();
            }
            catch (Exception e)
            {
                // ignore
            }
        }

        /// <summary>
        /// Lists the history newest first. Iterating backwards puts the last entry, the one
        /// initialize treats as current, at the top.
        /// </summary>
        public void clickHistory()
        {
            try
            {
                // Dropdown List
                if (context is MappingStore)
                {
                    MappingStore mainForm = (MappingStore)context;
                    List<JObject> history = mainForm.GetRecentSecondary();

                    // Dropdown List
                    JArray items = new JArray();
                    for (int i = history.Count - 1; i >= 0; i--)
                    {
                        JObject json = history[i];
                        JObject item2 = new JObject();
                        item2.Add("textview", makeItem(json));
                        items.Add(item2);
                    }
                    setItemsWithoutSelection(items);
                }
                applyDropdownList();
            }
            catch (Exception e)
            {
                // ignore
            }
            // Outside the try block, so the dropdown still opens even if the list could not be
            // rebuilt.
            base.clickButton();
        }

        /// <summary>
        /// On Enter, commits a code: the highlighted row if it is within the matches, otherwise the
        /// first match. It then fills the name, runs onSelect and closes the dropdown.
        /// </summary>
        private void onTextKeyDown(Object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                string search = textField.get_text();
                search = search.ToUpper();
                if (context is MappingStore)
                {
                    MappingStore mainForm = (MappingStore)context;

                    List<JObject> items = mainForm.FindSecondary(search);
                    if (items.Count > 0)
                    {
                        // The selected index is clamped to the match list. With 3 matches, an
                        // index of -1 or 5 both become 0, and an index of 2 stays 2.
                        int index = borderView.getSelectedIndex();
                        if (index < 0)
                        {
                            index = 0;
                        }
                        if (index > items.Count - 1)
                        {
                            index = 0;
                        }
                        // Assigns the inherited text member, which get_text and the history call
                        // below read.
                        text = (string)items[index]["code"];
                        if (!text.Equals(textField.get_text()))
                        {

                            noApplyTextChangeEvent = true;
                            set_text(text);
                        }

                        MPEView view = rootViewDelegate.findViewById(nameTextView);
                        if (view is MPETextView)
                        {
                            ((MPETextView)view).set_text((string)items[index]["name"]);
                        }

                        if (onSelect != null)
                        {
                            // Builds a script call from the onSelect function name and this
                            // control's id. For example, onSelect "pick" and id "code1" produce
                            // pick("code1").
                            executeScript(onSelect + "(\"" + get_id() + "\")");

                            // History is recorded only when an onSelect script is configured.
                            if (!noHistory)
                            {
                                mainForm.TouchRecentSecondary(text);
                            }
                        }




                    }
                }


                // The dropdown is closed and focus returns with the code selected, even when
                // nothing matched.
                if (borderView.Parent != null)
                {
                    if (rootViewDelegate != null)
                    {
                        rootViewDelegate.removeOriginalView(borderView);
                    }
                }

                textField.getTextBox().Focus();
                ((dravirex.widget.inter.InternalTextBox)textField.getTextBox()).PostSelectAll();
            }
        }

        // 직접 Text를 입력하는 경우.
        private void onTextChanged(Object sender, EventArgs e)
        {
            // A change made by code consumes the flag and leaves the dropdown untouched; only user
            // typing reaches the branch below.
            if (noApplyTextChangeEvent)
            {
                noApplyTextChangeEvent = false;
            }
            else
            {
                string text = textField.get_text();
                text = text.ToUpper();

                onEvent(text);
                applyDropdownList();

                if (borderView.Parent == null)
                {
                    if (rootViewDelegate != null)
                    {
                        rootViewDelegate.addOriginalView(borderView);
                    }//Swing에서는 BringToFront()가 따로 필요 없다!!
                    // Places the popup directly under the box, overlapping its bottom edge by one
                    // pixel. For a box at (10, 20) with height 24, the popup goes to (10, 43).
                    borderView.Location = (new Point(absoluteLocation.X, absoluteLocation.Y + size.Height - 1));
                    borderView.BringToFront();
                }
                if (editable)
                {
                    borderView.resetSelected();
                }
            }
        }

        /// <summary>
        /// On every layout, wires the history view, replaces the text with the first match's code
        /// and refreshes the name.
        /// </summary>
        override protected void onLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.onLayout(changed, left, top, right, bottom);

            if (historyButton != null)
            {
                // 하위 항목 중 ID에 해당하는거 연결
                MPEView historyView = rootViewDelegate.findViewById(historyButton);
                // Assumes a view with the historyButton id exists under the root view.
                historyView.setOnClickListener(this);
            }

            string text = textField.get_text();
            text = text.ToUpper();
            if (context is MappingStore)
            {
                MappingStore mainForm = (MappingStore)context;
                List<JObject> infos = mainForm.FindSecondary(text);
                if (infos.Count > 0)
                {
                    // Partial or lower-case input is normalized to the first match's code on each
                    // layout.
                    text = (string)infos[0]["code"];
                    if (!text.Equals(textField.get_text()))
                    {

                        noApplyTextChangeEvent = true;
                        set_text(text);
                    }

                    MPEView view = rootViewDelegate.findViewById(nameTextView);
                    if (view is MPETextView)
                    {
                        ((MPETextView)view).set_text((string)infos[0]["name"]);
                    }
                }
            }

            // 최초 한번 포커스 주기
            if (!afterLayout)
            {
                afterLayout = true;
                textField.getTextBox().Focus();
                ((dravirex.widget.inter.InternalTextBox)textField.getTextBox()).PostSelectAll();
            }
        }

        /**
        * 유효한 종목코드인지 확인.
        * @return
        */
        public Boolean get_isValidCode()
        {
            // Returns false for empty text or a non-MappingStore context; otherwise returns true
            // when the upper-cased text yields at least one FindSecondary entry.
            if (context is MappingStore)
            {
                MappingStore mainForm = (MappingStore)context;

                string value = textField.get_text();
                if (value.Length == 0)
                {
                    return false;
                }
                value = value.ToUpper();
                List<JObject> infos = mainForm.FindSecondary(value);
                if (infos.Count > 0)
                {
                    return true;
                }

            }

            return false;
        }

        override public string get_text()
        {
            // Callers always receive upper case, whatever case the user typed.
            return text.ToUpper();
        }

        /// <summary>
        /// Builds a dropdown row from an entry. Code "ABC" with name "Alpha" gives the text
        /// "ABC(Alpha)" and the tag "ABC|Alpha", which set_selectIndex splits back apart.
        /// </summary>
        public virtual JObject makeItem(JObject obj)
        {
            JObject item = new JObject();
            item.Add("text", (string)obj["code"] + "(" + (string)obj["name"] + ")");
            item.Add("tag", (string)obj["code"] + "|" + (string)obj["name"]);
            return item;
        }

        /// <summary>
        /// Applies the row at index: the tag's first part becomes the text and its second part the
        /// name. An index outside the list changes nothing, but the popup still closes and onSelect
        /// still runs.
        /// </summary>
        override public void set_selectIndex(int index)
        {
            InternalListView listView = borderView.getDropdownList();
            List<InternalListView.CellItem> cells = listView.getList();
            int i = 0;
            foreach (InternalListView.CellItem cell in cells)
            {
                JObject json = (JObject)cell.json["textview"];
                if (i == index)
                {
                    string tag = (string)json["tag"];
                    if (tag != null)
                    {
                        string[] tags = tag.Split('|');
                        if (tags.Length >= 1)
                        {
                            set_text(tags[0]);
                        }

                        if (tags.Length >= 2 && nameTextView != null)
                        {
                            MPEView view = rootViewDelegate.findViewById(nameTextView);
                            if (view is MPETextView)
                            {
                                ((MPETextView)view).set_text(tags[1]);
                            }
                        }
                    }
                }
                i++;
            }

            // Closing the popup after set_text also removes it if that text change reopened it
            // through onTextChanged.
            if ((borderView != null) && (borderView.Parent != null))
            {
                rootViewDelegate.removeOriginalView(borderView);
                listView.forceMeasureList();
            }

            if (onSelect != null)
            {
                executeScript(onSelect + "(\"" + get_id() + "\")");

                if (context is MappingStore)
                {
                    MappingStore mainForm = (MappingStore)context;
                    if (!noHistory)
                    {
                        // Records the current text member, which the set_text above has just
                        // updated.
                        mainForm.TouchRecentSecondary(text);
                    }
                }
            }
        }

        public string get_nameTextView()
        {
            return nameTextView;
        }

        /// <summary>
        /// Starts a name fill on each change of the id, using the same background marshalling as
        /// setRootViewDelegate.
        /// </summary>
        public void set_nameTextView(string nameTextView)
        {
            this.nameTextView = nameTextView;

            // Name TextView 채우기.
            new Thread(new ThreadStart(applyText)).Start();
        }

        public string get_historyButton()
        {
            return historyButton;
        }

        public void set_historyButton(string historyButton)
        {
            this.historyButton = historyButton;
        }

        /// <summary>
        /// Maps the upper-cased text through MapToExternal, and returns null when the context is
        /// not a MappingStore.
        /// </summary>
        public string get_code()
        {
            if (context is MappingStore)
            {
                MappingStore mainForm = (MappingStore)context;
                return mainForm.MapToExternal(get_text());
            }
            return null;
        }

        /// <summary>
        /// Parameterless callback type used by applyText to marshal onTextChangedControl through
        /// Control.Invoke.
        /// </summary>
        private delegate void onEventCallback();
    }
}
