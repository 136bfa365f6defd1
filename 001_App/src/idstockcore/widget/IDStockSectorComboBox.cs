/*
 * Provides an editable stock-code combo box whose dropdown is filled from
 * EntryStoreBase.FindSecondary and whose linked label, found by the nameTextView id, shows the
 * chosen security's name. Typing rebuilds and attaches the dropdown, Enter picks the highlighted
 * or first match, a row click goes through set_selectIndex, and a separate history button lists
 * GetRecentSecondary entries newest first. Before each programmatic text change the code sets
 * noApplyTextChangeEvent, so the next TextChanged skips the list rebuild. Selections run the
 * onSelect script with the control id and record the code through TouchRecentSecondary.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using App.Controls2;
using Screens;
using dravirex.widget;
using dravirex.widget.inter;

namespace idstockcore.widget
{
    public class IDStockSectorComboBox : MPEComboBox
    {
        /// <summary>
        /// Id of the label that shows the security name; it is looked up through
        /// rootViewDelegate.findViewById each time a name is shown.
        /// </summary>
        protected String nameTextView;
        /// <summary>
        /// Id of the history button view; onLayout attaches this control as its click listener and
        /// onClickView compares clicked ids against it.
        /// </summary>
        protected String historyButton;

        /// <summary>
        /// One-shot flag: it is set just before a programmatic set_text and cleared by the next
        /// TextChanged, which it tells to skip the list rebuild.
        /// </summary>
        protected Boolean noApplyTextChangeEvent = false;
        /// <summary>
        /// Becomes true after the first onLayout, so focus and select-all happen once and not on
        /// every relayout.
        /// </summary>
        protected Boolean afterLayout = false;

        public IDStockSectorComboBox(App.Controls2.AppContext context, float scale) : base(context, scale)
        {
        }

        /// <summary>
        /// Reads the optional nameTextView and historyButton attributes from the mpe namespace; an
        /// absent attribute leaves the field null, which later code treats as no label or no
        /// history button.
        /// </summary>
        public IDStockSectorComboBox(App.Controls2.AppContext context, System.Xml.XmlAttributeCollection attrs, float scale) : base(context, attrs, scale)
        {
            String nameTextView = AttributeReader.GetAttributeValue(attrs, "mpe", "nameTextView");
            if (nameTextView != null)
            {
                // set_nameTextView also starts a name update, which only acts once
                // rootViewDelegate is a Control, so setRootViewDelegate starts another one later.
                set_nameTextView(nameTextView);
            }
            String historyButton = AttributeReader.GetAttributeValue(attrs, "mpe", "historyButton");
            if (historyButton != null)
            {
                set_historyButton(historyButton);
            }
        }

        /// <summary>
        /// Turns on editing, caps input at 10 characters and fills the list with an empty query. It
        /// then picks an initial code: the last history entry, which the code treats as the newest,
        /// or else the first result of an empty search.
        /// </summary>
        protected override void initialize()
        {
            base.initialize();

            set_editable(true);
            set_dropdownWidth(200f);
            set_maxLength(10);
            set_text("");

            // 초기값 세팅
            this.loadItems("");

            EntryStoreBase ctx = context as EntryStoreBase;
            if (ctx != null)
            {
                List<JObject> historyList = ctx.GetRecentSecondary();
                if (historyList.Count > 0)
                {
                    // Example: a history of [A, B, C] starts the box at C.
                    set_text((String)historyList[historyList.Count - 1]["code"]);
                }
                else
                {
                    List<JObject> secList = ctx.FindSecondary("");
                    if (secList.Count > 0)
                    {
                        set_text((String)secList[0]["code"]);
                    }
                }
            }

            // 이벤트를 처리한다
            TextBox tb = this.textField.getTextBox();
            // The handlers are attached only after the initial set_text calls, so setting the
            // starting code neither rebuilds nor attaches the dropdown.
            tb.KeyDown += new KeyEventHandler(onTextFieldKeyDown);
            tb.TextChanged += new EventHandler(onTextFieldTextChanged);
            tb.GotFocus += new EventHandler(onTextFieldGotFocus);
            tb.LostFocus += new EventHandler(onTextFieldLostFocus);
        }

        private void onTextFieldLostFocus(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Calls PostSelectAll whenever the box gains focus; the cast throws InvalidCastException
        /// unless textField's box is an InternalTextBox.
        /// </summary>
        private void onTextFieldGotFocus(object sender, EventArgs e)
        {
            ((InternalTextBox)textField.getTextBox()).PostSelectAll();
        }


        /// <summary>
        /// Once the root view is known the label can be looked up, so a name update runs on a new
        /// thread that marshals back through Invoke.
        /// </summary>
        public override void setRootViewDelegate(MPEViewRootDelegate rootViewDelegate)
        {
            base.setRootViewDelegate(rootViewDelegate);
            new Thread(this.requestNameUpdate).Start();
        }

        /// <summary>
        /// Records the code in history first, then sets it without rebuilding the dropdown. The
        /// flag is set only when the text differs, because an unchanged text raises no TextChanged
        /// and a left-over flag would swallow the user's next edit. Unlike the other methods, this
        /// one casts context directly, so a context that is not an EntryStoreBase throws
        /// InvalidCastException.
        /// </summary>
        public void set_textWithoutChangeEvent(String text)
        {
            EntryStoreBase ctx = (EntryStoreBase)this.context;
            ctx.TouchRecentSecondary(text);

            if (!text.Equals(this.textField.get_text()))
            {
                this.noApplyTextChangeEvent = true;
                this.set_text(text);
            }
        }

        // 코드가 바뀔때 이름을 바꾸어준다
        private void requestNameUpdate()
        {
            // Runs on a worker thread; Invoke blocks it until updateNameText has run on the thread
            // that owns the root view control. Any failure, for example a control with no handle
            // yet, is ignored and the label keeps its old text.
            try
            {
                if (this.rootViewDelegate is Control)
                {
                    Control c = (Control)this.rootViewDelegate;
                    c.Invoke(new onEventCallback(this.updateNameText));
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Searches the uppercased text and shows the first match's name in the label; with no
        /// match, no EntryStoreBase context or any exception, the label is left unchanged. Example:
        /// typed "abc" is searched as "ABC".
        /// </summary>
        private void updateNameText()
        {
            try
            {
                String text = this.textField.get_text();
                text = text.ToUpper();

                EntryStoreBase ctx = this.context as EntryStoreBase;
                if (ctx != null)
                {
                    List<JObject> secList = ctx.FindSecondary(text);
                    if (secList.Count > 0)
                    {
                        // 이름 텍스트를 세팅한다
                        MPEView nameView = rootViewDelegate.findViewById(this.nameTextView);
                        if (nameView is MPETextView)
                        {
                            ((MPETextView)nameView).set_text((String)secList[0]["name"]);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                
            }
        }


        /// <summary>
        /// Rebuilds the dropdown rows from FindSecondary(text), one makeItem row stored under the
        /// "textview" key per match, without selecting any row; with no EntryStoreBase context the
        /// list stays as it was.
        /// </summary>
        private void loadItems(String text)
        {
            EntryStoreBase ctx = this.context as EntryStoreBase;
            if (ctx != null)
            {
                List<JObject> secList = ctx.FindSecondary(text);

                JArray items = new JArray();
                foreach (JObject p in secList)
                {
                    JObject obj = new JObject();
                    obj.Add("textview", this.makeItem(p));
                    items.Add(obj);
                }

                setItemsWithoutSelection(items);
            }
        }

        /// <summary>
        /// A click on the history button opens the history list; any other click routed here opens
        /// the full search list.
        /// </summary>
        public override void onClickView(MPEView v)
        {
            if (historyButton != null && historyButton.Equals(v.get_id()))
            {
                this.clickHistory();
            }
            else
            {
                this.clickButton();
            }
        }

        /// <summary>
        /// Resets the dropdown to all entries by searching the empty string before the base opens
        /// it; exceptions are swallowed, and on failure the base call is skipped as well.
        /// </summary>
        protected override void clickButton()
        {
            try
            {
                this.loadItems("");
                this.applyDropdownList();
                base.clickButton();
            }
            catch (Exception e)
            {
                
            }
        }

        /// <summary>
        /// Fills the dropdown from history in reverse, so the newest entry is on top;
        /// base.clickButton sits outside the try and runs even if building the list threw. Example:
        /// history [A, B, C] lists C, B, A.
        /// </summary>
        public void clickHistory()
        {
            try
            {
                EntryStoreBase ctx = this.context as EntryStoreBase;
                if (ctx != null)
                {
                    List<JObject> historyList = ctx.GetRecentSecondary();

                    JArray items = new JArray();
                    for (int i = historyList.Count - 1; i >= 0; i--)
                    {
                        JObject p = historyList[i];

                        JObject obj = new JObject();
                        obj.Add("textview", this.makeItem(p));
                        items.Add(obj);
                    }

                    setItemsWithoutSelection(items);
                } 
                this.applyDropdownList();
            }
            catch (Exception e)
            {
                
            }

            base.clickButton();
        }

        /// <summary>
        /// Enter picks the highlighted row of an open dropdown through set_selectIndex; otherwise it
        /// searches the uppercased text, takes the highlighted dropdown row as an index into
        /// those results, updates the text and the label, and fires onSelect. It then closes the
        /// dropdown and refocuses the box.
        /// </summary>
        private void onTextFieldKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                String input = this.textField.get_text();
                input = input.ToUpper();

                EntryStoreBase ctx = this.context as EntryStoreBase;
                int picked = this.borderView.getSelectedIndex();
                if (borderView.Parent != null && picked >= 0 && picked < borderView.getDropdownList().getList().Count)
                {
                    this.set_selectIndex(picked);
                }
                else if (ctx != null)
                {
                    List<JObject> secList = ctx.FindSecondary(input);

                    if (secList.Count > 0)
                    {
                        // The highlighted row is reused as an index into a fresh result list.
                        // Example: no highlight (-1) gives 0, and row 5 with only 3 results also
                        // falls back to 0, the first match.
                        int willIndex = this.borderView.getSelectedIndex();

                        if (willIndex < 0)
                        {
                            willIndex = 0;
                        }

                        if (willIndex > secList.Count - 1)
                        {
                            willIndex = 0;
                        }

                        // Writes the inherited text field directly; this is the value get_text
                        // returns uppercased and the value recorded below.
                        text = (String)secList[willIndex]["code"];
                        if (!text.Equals(this.textField.get_text()))
                        {
                            this.noApplyTextChangeEvent = true;
                            this.set_text(text);
                        }

                        // 이름 텍스트를 세팅한다
                        MPEView nameView = rootViewDelegate.findViewById(this.nameTextView);
                        if (nameView is MPETextView)
                        {
                            ((MPETextView)nameView).set_text((String)secList[willIndex]["name"]);
                        }

                        // History is recorded only when an onSelect handler is set. Example:
                        // onSelect "pick" and id "code1" run the script pick("code1").
                        if (this.onSelect != null)
                        {
                            this.executeScript(this.onSelect + "(\"" + this.get_id() + "\")");
                            ctx.TouchRecentSecondary(text);
                        }
                    }

                }

                // border view, 즉 드랍 다운 리스트를 제거한다
                if (borderView.Parent != null)
                {
                    // The list is closed even when nothing matched, so Enter always dismisses it.
                    if (this.rootViewDelegate != null)
                    {
                        this.rootViewDelegate.removeOriginalView(borderView);
                    }
                }

                // 텍스트 필드에 포커스를 준다
                textField.getTextBox().Focus();
                ((InternalTextBox)(textField.getTextBox())).PostSelectAll();
            }
        }


        // text가 바뀔때 리스트를 바꾸어 준다
        private void onTextFieldTextChanged(object sender, EventArgs e)
        {
            // An earlier programmatic set_text armed this flag; consuming it here means only that
            // one change skips the rebuild.
            if (this.noApplyTextChangeEvent)
            {
                this.noApplyTextChangeEvent = false;
            }
            else
            {
                // Real edits search the uppercased text, so typing "ab" lists the matches for
                // "AB".
                String text = this.textField.get_text();
                text = text.ToUpper();

                this.loadItems(text);
                this.applyDropdownList();

                // 드랍 다운 리스트를 붙인다
                if (borderView.Parent == null)
                {
                    if (this.rootViewDelegate != null)
                    {
                        this.rootViewDelegate.addOriginalView(borderView);
                    }

                    // Places the list under the box, overlapping its bottom edge by one pixel.
                    // Example: a box at (10, 40) with height 24 puts the list at (10, 63).
                    borderView.Location = new Point(absoluteLocation.X, absoluteLocation.Y + size.Height - 1);
                    borderView.BringToFront();
                }

                if (this.editable)
                {
                    borderView.resetSelected();
                }
            }
        }

        /// <summary>
        /// Each layout attaches the history button's click listener, replaces the text with the
        /// first matching code and shows its name; a text that matches nothing is left as typed.
        /// </summary>
        protected override void onLayout(Boolean changed, int left, int top, int right, int bottom)
        {
            base.onLayout(changed, left, top, right, bottom);

            // add event to history button
            if (this.historyButton != null)
            {
                MPEView button = this.rootViewDelegate.findViewById(this.historyButton);
                button.setOnClickListener(this);
            }

            // 이름텍스트 필드를 세팅한다
            String text = this.textField.get_text();
            text = text.ToUpper();

            EntryStoreBase ctx = this.context as EntryStoreBase;
            if (ctx != null)
            {
                List<JObject> secList = ctx.FindSecondary(text);
                if (secList.Count > 0)
                {
                    // Example: text "abc" whose first search result has code "ABC" becomes "ABC",
                    // with the flag set so the list is not rebuilt.
                    text = (String)secList[0]["code"];
                    if (!text.Equals(this.textField.get_text()))
                    {
                        this.noApplyTextChangeEvent = true;
                        this.set_text(text);
                    }

                    // 이름 텍스트를 세팅한다
                    MPEView nameView = rootViewDelegate.findViewById(this.nameTextView);
                    if (nameView is MPETextView)
                    {
                        ((MPETextView)nameView).set_text((String)secList[0]["name"]);
                    }
                }
            }

            if (!this.afterLayout)
            {
                this.afterLayout = true;

                // 텍스트 필드에 포커스를 준다
                textField.getTextBox().Focus();
                ((InternalTextBox)(textField.getTextBox())).PostSelectAll();
            }
        }

        /// <summary>
        /// Returns true only when the context is an EntryStoreBase, the text is non-empty and a
        /// search on its uppercased form returns at least one entry.
        /// </summary>
        public Boolean get_isValidCode()
        {
            EntryStoreBase ctx = this.context as EntryStoreBase;
            if (ctx != null)
            {
                String text = this.textField.get_text();
                if (text.Length == 0)
                {
                    return false;
                }

                text = text.ToUpper();
                List<JObject> secList = ctx.FindSecondary(text);
                if (secList.Count > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the inherited text field uppercased, rather than reading the text box through
        /// textField.
        /// </summary>
        public override string get_text()
        {
            return text.ToUpper();
        }

        /// <summary>
        /// Builds one dropdown row: display text "CODE(NAME)" and a tag "CODE|NAME" that
        /// set_selectIndex splits apart again. Example: code "ABC" and name "Alpha" give
        /// "ABC(Alpha)" and "ABC|Alpha".
        /// </summary>
        public virtual JObject makeItem(JObject obj)
        {
            JObject ret = new JObject();
            ret.Add("text", ((String)obj["code"]) + "(" + ((String)obj["name"]) + ")");
            ret.Add("tag", ((String)obj["code"]) + "|" + ((String)obj["name"]));
            return ret;
        }

        /// <summary>
        /// Reads the chosen row's tag before the list closes, sets the code from the first '|'
        /// piece and the label from the second, closes and remeasures the list, then fires onSelect
        /// and records the code.
        /// </summary>
        public override void set_selectIndex(int index)
        {
            // 드랍다운리스트를 닫기 이전에 index에 해당하는 정보를 가져온다
            InternalListView lv = borderView.getDropdownList();
            List<InternalListView.CellItem> ctlist = lv.getList();

            int cnt = 0;
            // Rows are reached only by enumeration, so positions are counted; an index past the
            // end matches no row, and the call then only closes the list.
            foreach (InternalListView.CellItem ci in ctlist)
            {
                JObject item = (JObject)ci.json["textview"];

                if (cnt == index)
                {
                    String tag = (String)item["tag"];
                    if (tag != null)
                    {
                        // A name that contains '|' splits into more pieces; only the first two are
                        // used.
                        String[] tagi = tag.Split('|');
                        if (tagi.Length >= 1 && !tagi[0].Equals(this.textField.get_text()))
                        {
                            this.noApplyTextChangeEvent = true;
                            this.set_text(tagi[0]);
                        }

                        if (tagi.Length >= 2 && this.nameTextView != null)
                        {
                            MPEView nameView = rootViewDelegate.findViewById(this.nameTextView);
                            if (nameView is MPETextView)
                            {
                                ((MPETextView)nameView).set_text(tagi[1]);
                            }
                        }
                    } // end of if tag != null
                } // end of index

                cnt++;
            } // end of foreach


            // 드랍다운 리스트를 닫는다
            if (this.borderView != null)
            {
                // Removal and forceMeasureList run only when the list is actually attached.
                if (this.borderView.Parent != null)
                {
                    this.rootViewDelegate.removeOriginalView(this.borderView);
                    lv.forceMeasureList();
                }
            }

            // 드랍다운 리스트에서 이벤트가 발생된 것인 경우 호출
            if (this.onSelect != null)
            {
                this.executeScript(this.onSelect + "(\"" + this.get_id() + "\")");

                EntryStoreBase ctx = this.context as EntryStoreBase;
                if (ctx != null)
                {
                    // Records this.text, the inherited field that set_text just updated.
                    ctx.TouchRecentSecondary(this.text);
                }
            }
        }

        public String get_nameTextView()
        {
            return this.nameTextView;
        }

        /// <summary>
        /// Storing a new label id also starts a name refresh on a worker thread.
        /// </summary>
        public void set_nameTextView(String nameTextView)
        {
            this.nameTextView = nameTextView;

            new Thread(this.requestNameUpdate).Start();
        }

        public String get_historyButton()
        {
            return this.historyButton;
        }

        public void set_historyButton(String historyButton)
        {
            this.historyButton = historyButton;
        }

        /// <summary>
        /// Parameterless signature that lets updateNameText be passed to Control.Invoke.
        /// </summary>
        private delegate void onEventCallback();
    }
}
