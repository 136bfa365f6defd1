/*
 * Wraps an editable dropdown around a store of security entries, each a JSON object with code,
 * name, an issi flag and an active flag. Typing reloads and opens the dropdown with matches for
 * the upper-cased text. Return, a list click or a history pick commits one code, fills the linked
 * name label, runs the onSelect script and records the code in recent history. Defaults come from
 * the most recent history entry or the first entry of the store. The static issi switch or the
 * per-box isSyariah flag marks entries whose issi value is false. The shared text, oldText and the
 * one-shot suppression flag keep programmatic edits from retriggering the typing path.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Threading;

using Newtonsoft.Json.Linq;

using dravirex;
using dravirex.widget;
using dravirex.widget.inter;

using App.Controls2;
using App.Sockets;

using AppContext = App.Controls2.AppContext;

namespace ixvadex.widget {

public class MPEStockCodeComboBox : MPEComboBox {

    /// <summary>
    /// Id of a text view, found through the root delegate, that receives the chosen entry's name.
    /// </summary>
    protected string nameTextView;
    /// <summary>
    /// Id of the view whose click opens the history list instead of the normal dropdown; onLayout
    /// attaches this box as its click listener.
    /// </summary>
    protected string historyButton;

    /// <summary>
    /// One-shot switch set just before a programmatic set_text, so the next TextChanged is
    /// swallowed and does not reload or reopen the dropdown; OnTextChanged clears it.
    /// </summary>
    protected bool noApplyTextChangeEvent = false;
    /// <summary>
    /// Last committed code; Return with no matching entry restores the field to it.
    /// </summary>
    protected string oldText = "";
    protected bool allowAll = false;
    protected bool noHistory = false;

    /// <summary>
    /// Static, so set_issi switches issi marking on for every instance at once; isSyariah does the
    /// same for a single box.
    /// </summary>
    protected static bool issi = false;
    protected bool isSyariah = false;
    private bool gotFocus;

    /// <summary>
    /// Kind value passed to FindByKind for the dropdown, the Return lookup and get_isValidCode;
    /// set_mode changes it.
    /// </summary>
    protected int stockFilter = Constants.Code0;

    /// <summary>
    /// Ensures onLayout takes focus and selects all only on the first layout pass.
    /// </summary>
    protected bool afterLayout = false;
    protected int indexSelected = 0;

    protected bool isActiveOnly = false;

    public MPEStockCodeComboBox(AppContext context, float scale) : base(context, scale) {
    }

    /// <summary>
    /// Reads optional attributes in the "mpe" namespace. Each boolean value must pass Boolean.Parse
    /// (true or false, in any case), or the constructor throws an ArgumentException naming the
    /// attribute and its value. activeOnly is read last because set_activeOnly also picks a default
    /// code under the filter.
    /// </summary>
    public MPEStockCodeComboBox(AppContext context, XmlAttributeCollection attrs, float scale) : base(context, attrs, scale) {
        // set nameTextView
        String dname = AttributeReader.GetAttribute(attrs, "mpe", "nameTextView");
        if (dname != null) {
            set_nameTextView(dname);
        }
        // set historyButton
        String hbutton = AttributeReader.GetAttribute(attrs, "mpe", "historyButton");
        if (hbutton != null) {
            set_historyButton(hbutton);
        }
        // set allow all
        String allAll = AttributeReader.GetAttribute(attrs, "mpe", "allowAll");
        if (allAll != null) {
            try {
                set_allowAll(Boolean.Parse(allAll));
            } catch (Exception ex) {
                throw new ArgumentException("allowAll: " + allAll);
            }
        }
        String sNoHistory = AttributeReader.GetAttribute(attrs, "mpe", "noHistory");
        if (sNoHistory != null) {
            try {
                noHistory = Boolean.Parse(sNoHistory);
            } catch (Exception ex) {
                throw new ArgumentException("noHistory: " + sNoHistory);
            }
        }
        String sissyariah = AttributeReader.GetAttribute(attrs, "mpe", "isSyariah");
        if (sissyariah != null)  {
            try {
                isSyariah = Boolean.Parse(sissyariah);
            } catch (Exception ex) {
                throw new ArgumentException("isSyariah: " + sissyariah);
            }

        }

        String sactiveOnly = AttributeReader.GetAttribute(attrs, "mpe", "activeOnly");
        if (sactiveOnly != null) {
            try {
                isActiveOnly = Boolean.Parse(sactiveOnly);
                set_activeOnly(isActiveOnly);
                
            } catch (Exception ex) {
                throw new ArgumentException("isActiveOnly: " + sactiveOnly);
            }
        }
    }

    /// <summary>
    /// allowAll is reset to false here, and a default code is chosen. With noHistory the default is
    /// the first entry of kind Code0. Otherwise it is the last entry of the recent history, falling
    /// back to the first Code0 entry when the history is empty. The text-box handlers are hooked
    /// only after that default is written.
    /// </summary>
    protected override void initialize() {
        base.initialize();
        allowAll = false;
        // set configurable
        set_editable(true);
        
        // Sets the fixed dropdown width and a 10-character entry limit.
        set_dropdownWidth(200f);
        set_maxLength(10);

        set_text("");
        // Fills the list with every entry under the current filter before a default is chosen.
        LoadItems("");

        if (context is MappingStore) {
            MappingStore  actx = (MappingStore)context;
            if (noHistory) {
                List<JObject> stocks = actx.FindByKind("", Constants.Code0);
                if (isActiveOnly) stocks = filterActiveOnly(stocks);
                if (stocks.Count > 0) {
                    set_text((String)stocks[0]["code"]);
                }
            }
            else {
                List<JObject> history = actx.GetRecentPrimary();
                if (isActiveOnly) history = filterActiveOnly(history);
                if (history.Count > 0) {
                    set_text((String)history[history.Count - 1]["code"]);
                }
                else {
                    List<JObject> stocks = actx.FindByKind("", Constants.Code0);
                    if (stocks.Count > 0) {
                        set_text((String)stocks[0]["code"]);
                    }
                }
            }

            // Records the chosen default as the committed code, so an unmatched Return returns to
            // it.
            oldText = textField.get_text();

        }

        TextBox textEdit = textField.getTextBox();
        textEdit.KeyDown += OnTextKeyDown;
        textEdit.TextChanged += OnTextChanged;
        textEdit.GotFocus += OnTextGotFocus;
        textEdit.LostFocus += OnTextLostFocus;

    }

    /// <summary>
    /// Changes every instance, because the field is static.
    /// </summary>
    public static void set_issi(bool issi) {
        MPEStockCodeComboBox.issi = issi;
    }

    /// <summary>
    /// Besides writing the text, this records the value as oldText. When issi or isSyariah is on,
    /// it looks the code up. An entry whose issi is explicitly false marks the field deprecated and
    /// runs setStockName(true). An entry with no issi value counts as allowed. Any exception from
    /// the lookup is swallowed, so the text is still set.
    /// </summary>
    public override void set_text(String text) {
        base.set_text(text);
        oldText = text;
        if (context is MappingStore) {
            MappingStore  actx = (MappingStore)context;
            try {
                if (text != null && text.Length > 0) {
                    JObject obj = actx.GetEntry(text);
                    if (issi || isSyariah) {
                        if (obj["issi"] != null && ((Boolean)obj["issi"]) == false) {
                            textField.set_deprecate(true);
                            executeScript("setStockName(true)");
                        }
                        else {
                            textField.set_deprecate(false);
                            executeScript("setStockName(false)");
                        }
                    }
                }
            } catch (Exception ex) {
            }
        }
    }

    private delegate void onEventCallback();
    
    /// <summary>
    /// Repeats set_text's issi check against the stored text when focus leaves, so a code the user
    /// typed without committing is marked too.
    /// </summary>
    private void OnTextLostFocus(Object sender, EventArgs e) {
        if (context is MappingStore) {
            MappingStore  actx = (MappingStore)context;
            try {
                if (text != null && text.Length > 0) {             
                    JObject obj = actx.GetEntry(text);
                    if (issi || isSyariah) {
                        if (obj["issi"] != null && ((Boolean)obj["issi"]) == false) {
                            textField.set_deprecate(true);
                            executeScript("setStockName(true)");
                        }
                        else {
                            textField.set_deprecate(false);
                            executeScript("setStockName(false)");
                        }
                    }
                }
            } catch (Exception ex) {
            }
        }

        gotFocus = false;
    }

    /// <summary>
    /// Selects the whole code when the box gains focus, so typing replaces it.
    /// </summary>
    private void OnTextGotFocus(object sender, EventArgs e) {
        ((InternalTextBox)textField.getTextBox()).PostSelectAll();
    }

    /// <summary>
    /// Once the root delegate exists, a worker thread refreshes the name label. The label is looked
    /// up through that delegate.
    /// </summary>
    public override void setRootViewDelegate(MPEViewRootDelegate rootViewDelegate) {
        base.setRootViewDelegate(rootViewDelegate);
        new Thread(() => RefreshNameAsync()).Start();
    }

    /// <summary>
    /// Runs off the UI thread and marshals RefreshName onto the root control's thread with Invoke.
    /// It does nothing when the root delegate is not a Control.
    /// </summary>
    private void RefreshNameAsync() {
        try {
            if (rootViewDelegate is Control) {
                    Control rootc = (Control) rootViewDelegate;
                    rootc.Invoke(new onEventCallback(() => RefreshName()));
            }
        } catch (Exception ex) {
        }

    }

    /// <summary>
    /// Expects five or six comma-separated booleans, and the first true one picks the filter. For
    /// example, "false,true,false,false,false" selects Code3, and all false selects Code0. A sixth
    /// value is read only when exactly six are given. Fewer than five values throw an index error,
    /// and the catch then parses the whole string as one boolean: "true" gives Code2 and "false"
    /// gives Code1. Any other string makes that Parse throw to the caller.
    /// </summary>
    public void set_mode(String mode) {
        try {
            String ac = "false";
            String ord = "false";
            String trade = "false";
            String warrant = "false";
            String sweet = "false";
            String watch = "false";
            string[] modechunks = mode.Split(',');
            ac = modechunks[0].ToString();
            ord = modechunks[1].ToString();
            trade = modechunks[2].ToString();
            warrant = modechunks[3].ToString();
            sweet = modechunks[4].ToString();
            watch = modechunks.Length == 6 ? modechunks[5].ToString() : "false";
            if (Boolean.Parse(ac)) {
                stockFilter = Constants.Code2;
            }
            else if (Boolean.Parse(ord)) {
                stockFilter = Constants.Code3;
            }
            else if (Boolean.Parse(trade)) {
                stockFilter = Constants.Code4;
            }
            else if (Boolean.Parse(warrant)) {
                stockFilter = Constants.Code5;
            }
            else if (Boolean.Parse(sweet)) {
                stockFilter = Constants.Code6;
            }
            else if (Boolean.Parse(watch)) {
                stockFilter = Constants.Code7;
            }
            else {
                stockFilter = Constants.Code0;
            }
        } catch (Exception x) {
            if (Boolean.Parse(mode)) {
                stockFilter = Constants.Code2;
            }
            else {
                stockFilter = Constants.Code1;
            }
        }
    }
    /// <summary>
    /// The argument is not read; the call only reloads the full list under the current filter.
    /// </summary>
    public void set_changeMode(String mode) {
        LoadItems("");
    }

    /// <summary>
    /// Looks up the upper-cased field text, with kind Code0 unless allowAll is set, and writes the
    /// first match's name into the label. An empty result leaves the label unchanged.
    /// </summary>
    private void RefreshName() {
        try {
            String sText = textField.get_text();
            sText = sText.ToUpper();

            if (context is MappingStore) {
                MappingStore  actx = (MappingStore)context;
                List<JObject> stocks = null;
                if (allowAll) {
                    stocks = actx.FindAll(sText);
                }
                else {
                    stocks = actx.FindByKind(sText, Constants.Code0);
                }
                if (stocks.Count > 0) {
                    if (nameTextView != null) {
                        MPEView view = rootViewDelegate.findViewById(nameTextView);
                        if (view is MPETextView) {
                            ((MPETextView)view).set_text((String)stocks[0]["name"]);
                        }
                    }
                }
            }

        } catch (Exception x) {
        }
    }

    /// <summary>
    /// Rebuilds the dropdown rows from the store. Each row wraps makeItem's result under the
    /// "textview" key, which set_selectIndex reads back. setItemsWithoutSelection leaves no row
    /// chosen.
    /// </summary>
    private void LoadItems(String filter) {
        if (context is MappingStore) {
            MappingStore  actx = (MappingStore)context;
            List<JObject> stocks = null;
            if (allowAll) {
                stocks = actx.FindAll(filter);
            }
            else {
                stocks = actx.FindByKind(filter, stockFilter);
            }

            if (isActiveOnly) stocks = filterActiveOnly(stocks);
            

            JArray list = new JArray();
            foreach (JObject sitem in stocks) {
                JObject vmap = new JObject();
                vmap.Add("textview", makeItem(sitem));
                list.Add(vmap);
            }

            setItemsWithoutSelection(list);
        }
    }
    
    /// <summary>
    /// True when the store's FindMarked call with kind Code3 returns at least one entry that passes
    /// the active filter. The next three methods follow the same pattern with other store calls and
    /// kinds.
    /// </summary>
    public Boolean get_stockWatchList() {
        MappingStore actx = (MappingStore)context;
        List<JObject> stocks = null;
        
        stocks = actx.FindMarked("", Constants.Code3);

        if (isActiveOnly) stocks = filterActiveOnly(stocks);

        if (stocks.Count > 0) {
            return true;
        }
        return false;
    }

    public Boolean get_stockSyariahList() {
        MappingStore actx = (MappingStore)context;
        List<JObject> stocks = null;
        stocks = actx.FindPinned("", Constants.Code4);

        if (isActiveOnly) stocks = filterActiveOnly(stocks);

        if (stocks.Count > 0) {
            return true;
        }
        return false;
    }

    public Boolean get_stockAccelList() {
        MappingStore actx = (MappingStore)context;
        List<JObject> stocks = null;

        stocks = actx.FindStarred("", Constants.Code2);

        if (isActiveOnly) stocks = filterActiveOnly(stocks);

        if (stocks.Count > 0) {
            return true;
        }
        return false;
    }

    public Boolean get_stockShortSellList()
    {
        MappingStore actx = (MappingStore)context;
        List<JObject> stocks = null;

        stocks = actx.FindWithWarnings("", Constants.Code7);

        if (isActiveOnly) stocks = filterActiveOnly(stocks);

        if (stocks.Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A click from the history view opens the recent list; a click from any other view opens the
    /// normal list.
    /// </summary>
    public override void onClickView(MPEView v) {
        if (historyButton != null && historyButton.Equals(v.get_id())) {
            clickHistory();
        }
        else {
            clickButton();
        }
    }

    
    /// <summary>
    /// Reloads the unfiltered list first, so the dropdown shows all entries, not just the matches
    /// for the last typed text.
    /// </summary>
    protected override void clickButton() {
        try {
            LoadItems("");
            applyDropdownList();
            base.clickButton();
        } catch (Exception ex) {
        }
    }

    /// <summary>
    /// Lists history from its last entry to its first, starting with the end that initialize takes
    /// as the default. For example, a history of A, B, C shows C, B, A. The dropdown opens even
    /// when the context is not a MappingStore.
    /// </summary>
    public void clickHistory() {
        if (context is MappingStore) {
            MappingStore  actx = (MappingStore)context;
            List<JObject> history = actx.GetRecentPrimary();
            if (isActiveOnly) history = filterActiveOnly(history);

            JArray list = new JArray();
            for (int i = history.Count - 1; i >= 0; i--) {
                JObject sitem = history[i];
                JObject vmap = new JObject();
                vmap.Add("textview", makeItem(sitem));
                list.Add(vmap);
            }
            
            setItemsWithoutSelection(list);
        }

        applyDropdownList(); 
        base.clickButton();
    }

    /// <summary>
    /// Records the code in history whenever noHistory is off, even if the text is unchanged. The
    /// suppression flag is set only when the text differs, since equal text would not raise
    /// TextChanged and the flag would linger.
    /// </summary>
    public void set_textWithoutChangeEvent(String text) {
        MappingStore  actx = (MappingStore)context;
        if (!noHistory) {
            actx.TouchRecentPrimary(text);
        }
        
        if (!text.Equals(textField.get_text())) {
            noApplyTextChangeEvent = true;
            set_text(text);
        }
    }

    /// <summary>
    /// Only Return is handled. It commits the selected match, or the first match when nothing is
    /// selected or the index exceeds the matches. For example, with 3 matches and index 5 it takes
    /// index 0. With no match the field reverts to oldText. In every case the dropdown closes and
    /// focus returns with all text selected.
    /// </summary>
    private void OnTextKeyDown(Object sender, KeyEventArgs kev) {

        if(kev.KeyCode == Keys.Return)
        {
        String sText = textField.get_text();
        sText = sText.ToUpper();

        if (context is MappingStore) {
            MappingStore  actx = (MappingStore)context;
            List<JObject> stocks = null;
            if (allowAll) {
                stocks = actx.FindAll(sText);
            }
            else {
                stocks = actx.FindByKind(sText, stockFilter);
            }

            if (isActiveOnly) stocks = filterActiveOnly(stocks);

            if (stocks.Count > 0) {
                int currentIndex = borderView.getSelectedIndex();
                if (currentIndex < 0) { currentIndex = 0; }
                if (currentIndex > stocks.Count - 1) {
                    currentIndex = 0;
                }
                // Writes the inherited text field first, so the comparison below sees the new code
                // against what is shown.
                this.text = (String)stocks[currentIndex]["code"];
                if (!text.Equals(textField.get_text())) {
                    noApplyTextChangeEvent = true;
                    set_text(text);
                }
                if (nameTextView != null) {
                    MPEView view = rootViewDelegate.findViewById(nameTextView);
                    if (view is MPETextView) {
                        ((MPETextView)view).set_text((String)stocks[currentIndex]["name"]);
                    }
                }
                // History is recorded only when an onSelect script is set, so a box without one
                // never adds to recent history on Return.
                if (onSelect != null) {
                    executeScript(onSelect + "(\"" + get_id() + "\")");
                    if (!noHistory) {
                        actx.TouchRecentPrimary(text);
                    }
                }

                // Stores the committed code so a later unmatched Return can fall back to it.
                oldText = get_text();
            }
            else {
                set_text(oldText);
            }
        }
        
        // Closes the dropdown only if it is attached; removal goes through the root delegate that
        // attached it.
        if (borderView.Parent != null) {
            if (rootViewDelegate != null) {
                rootViewDelegate.removeOriginalView(borderView);
            }
        }
        textField.getTextBox().Focus();
        ((InternalTextBox)textField.getTextBox()).PostSelectAll();
        }
    }
    
    /// <summary>
    /// Handles user typing. Every change not flagged by noApplyTextChangeEvent reapplies the font,
    /// reloads matches for the upper-cased text, and attaches the dropdown if needed. The dropdown
    /// sits one pixel above the box's bottom edge, so its border overlaps the box.
    /// </summary>
    private void OnTextChanged(Object sender, EventArgs e) {
        if (noApplyTextChangeEvent) {
            noApplyTextChangeEvent = false;
        }
        else {
        System.Drawing.Font f = context.getFont(textField.get_font(),
                textField.get_textSize(), textField.textStyle);
        if (textField.textBox != null) {
            textField.textBox.Font = f;
        }
        String sText = textField.get_text();
        sText = sText.ToUpper();
        LoadItems(sText);
        this.applyDropdownList();

        if (borderView.Parent == null) {
            if (rootViewDelegate != null) {
                rootViewDelegate.addOriginalView(borderView);
            }
            borderView.Location = new System.Drawing.Point(absoluteLocation.X,
                    absoluteLocation.Y + size.Height - 1);
            borderView.BringToFront();
        }

        // Clears the highlighted row so Return falls back to the first match unless the user picks
        // another row.
        if (editable) {
            borderView.resetSelected();
        }
        }
    }
  
    /// <summary>
    /// Wires the history button and aligns the field and label with the first match on each layout
    /// pass. Both set_text branches store the upper-cased typed text, because the second runs only
    /// when that text equals the match's code. For example, typed "ab" with first match "ABCD"
    /// becomes "AB", and the label shows ABCD's name.
    /// </summary>
    protected override void onLayout(bool changed, int left, int top, int right, int bottom) {
        base.onLayout(changed, left, top, right, bottom);

        String sText1 = "";
        
        if (historyButton != null) {
            MPEView hview = rootViewDelegate.findViewById(historyButton);
            hview.setOnClickListener(this);
        }

        try {
            String sText = textField.get_text();
            sText = sText.ToUpper();
            sText1 = sText;
            if (context is MappingStore) {
                MappingStore  actx = (MappingStore)context;
                List<JObject> stocks = null, stocks2 = null;
                if (allowAll) {
                    stocks = actx.FindAll(sText);
                }
                else {
                    stocks = actx.FindByKind(sText, Constants.Code0);
                }
                if (isActiveOnly) stocks = filterActiveOnly(stocks);

                

                if (stocks.Count > 0) {
                    sText = (String)stocks[0]["code"];
                    if (!sText.Equals(textField.get_text())) {
                        noApplyTextChangeEvent = true;
                        if (sText1 != sText) {
                            set_text(sText1);
                        } else {
                        set_text(sText);
                        }
                    }
                    if (nameTextView != null) {
                        MPEView view = rootViewDelegate.findViewById(nameTextView);
                        if (view is MPETextView) {
                            indexSelected = 0;
                            ((MPETextView)view).set_text((String)stocks[indexSelected]["name"]);
                        }
                    }
                }
            }
            indexSelected = 0;
        } catch (Exception x) {
        }

        // Focuses and selects the text only on the first layout, so later relayouts do not take
        // focus.
        if (!afterLayout) {
            afterLayout = true;
            textField.getTextBox().Focus();
            ((InternalTextBox)textField.getTextBox()).PostSelectAll();
        }

    }
    
    /// <summary>
    /// This and the next five methods ask the store for one per-code flag on the upper-cased field
    /// text; each throws if the context is not a MappingStore.
    /// </summary>
    public Boolean get_mode() {
        MappingStore  actx = (MappingStore)context;
        String sText = textField.get_text();
        sText = sText.ToUpper();
        return actx.IsStarred(sText);
    }

    public Boolean get_modeWatch() {
        MappingStore actx = (MappingStore)context;
        String sText = textField.get_text();
        sText = sText.ToUpper();
        return actx.IsHidden(sText);
    }

    public Boolean get_modeSyariah() {
        MappingStore actx = (MappingStore)context;
        String sText = textField.get_text();
        sText = sText.ToUpper();
        return actx.IsPinned(sText);
    }

    public Boolean get_modeOrdinary() {
        MappingStore actx = (MappingStore)context;
        String sText = textField.get_text();
        sText = sText.ToUpper();
        return actx.IsArchived(sText);
    }

    public Boolean get_modeWarrant() {
        MappingStore actx = (MappingStore)context;
        String sText = textField.get_text();
        sText = sText.ToUpper();
        return actx.IsFavorite(sText);
    }

    public Boolean get_modeShortSell()
    {
        MappingStore actx = (MappingStore)context;
        String sText = textField.get_text();
        sText = sText.ToUpper();
        return actx.IsLocked(sText);
    }
   

    /// <summary>
    /// Valid means non-empty text with at least one match under the same filter the dropdown uses
    /// (allowAll, stockFilter, active filter). RefreshName and onLayout look up kind Code0 instead.
    /// </summary>
    public Boolean get_isValidCode() {
        if (context is MappingStore) {
            MappingStore  actx = (MappingStore)context;
            String sText = textField.get_text();
            if (sText.Length == 0) return false;
            sText = sText.ToUpper();
            List<JObject> stocks = null;
            if (allowAll) {
                stocks = actx.FindAll(sText);
            } else {
                stocks = actx.FindByKind(sText, stockFilter);
            }

            if (isActiveOnly) stocks = filterActiveOnly(stocks);

            if (stocks.Count > 0) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Reads the stored text, not the text box. "ALL" reads as empty, and every other value comes
    /// back upper-cased.
    /// </summary>
    public override string get_text() {
        if (text.Equals("ALL")) {
            return "";
        }
        return text.ToUpper();
    }

    /// <summary>
    /// Builds one dropdown row: "CODE(NAME)" when a name exists, otherwise just the code. The tag
    /// "CODE|NAME" is what set_selectIndex splits to fill the field and the label, so a name
    /// containing '|' reaches the label only up to that character. The deprecate flag is added only
    /// while issi marking is on and the entry carries an issi value.
    /// </summary>
    public virtual JObject makeItem(JObject obj) {
        JObject oitem = new JObject();
        string name = (string)obj["name"];
        if (name != null && name.Length > 0) {
            oitem.Add("text", obj["code"] + "(" + obj["name"] + ")");
        }
        else {
            oitem.Add("text", obj["code"]);
        }
        oitem.Add("tag", (String)obj["code"] + "|" + (String)obj["name"]);
        if (issi || isSyariah) {
            if (obj["issi"] != null) {
                oitem.Add("deprecate", ((Boolean)obj["issi"]) == false);
            }
        }
        return oitem;
    }
    
    /// <summary>
    /// Walks the rows to the given position and applies its tag. An index beyond the rows leaves
    /// the text unchanged, but the dropdown still closes and onSelect still runs. Errors are
    /// swallowed.
    /// </summary>
    public override void set_selectIndex(int index) {
        try {
            InternalListView aview = borderView.getDropdownList();
            List<InternalListView.CellItem> items = aview.getList();
            int curIndex = 0;
            indexSelected = index;
            foreach (InternalListView.CellItem sitem in items) {
                JObject vmap = (JObject)sitem.json["textview"];
                if (curIndex == index) {
                    String tag = (String)vmap["tag"];
                    if (tag != null) {
                        String[] sarray = tag.Split('|');
                        if (sarray.Length >= 1) {
                            set_text(sarray[0]);
                        }
                        if (sarray.Length >= 2) {
                            if (nameTextView != null) {
                                MPEView view = rootViewDelegate.findViewById(nameTextView);
                                if (view is MPETextView) {
                                    ((MPETextView)view).set_text(sarray[1]);
                                }
                            }
                        }                        
                    }                    
                }
                curIndex++;
            }
            // Measures the list again after removing the dropdown, so the next opening starts from
            // a freshly measured list.
            if (borderView != null && borderView.Parent != null) {
                rootViewDelegate.removeOriginalView(borderView);
                aview.forceMeasureList();
            }
            if (onSelect != null) {
                executeScript(onSelect + "(\"" + get_id() + "\")");
                if (context is MappingStore) {
                    MappingStore actx = (MappingStore)context;
                    if (!noHistory) {
                        actx.TouchRecentPrimary(text);
                    }
                }
            }
        } catch (Exception x) {
        }
    }

    public String get_nameTextView() {
        return nameTextView;
    }

    /// <summary>
    /// The name refresh runs on a new thread, so the label may update after this call returns.
    /// </summary>
    public void set_nameTextView(String nameTextView) {
        this.nameTextView = nameTextView;
        new Thread(() => RefreshNameAsync()).Start();
    }

    public String get_historyButton() {
        return historyButton;
    }

    public void set_historyButton(String historyButton) {
        this.historyButton = historyButton;
    }

    public Boolean get_allowAll() {
        return allowAll;
    }
    public void set_isSyariah(Boolean isSyariah) {
        this.isSyariah = isSyariah;
    }
    public Boolean get_isSyariah() {
        return isSyariah;
    }

    public Boolean get_activeOnly() {
        return isActiveOnly;
    }

    /// <summary>
    /// Besides storing the flag, this replaces the field text with a default valid under it, chosen
    /// as in initialize. When nothing is found, set_text receives null.
    /// </summary>
    public void set_activeOnly(Boolean isActiveOnly) {
        this.isActiveOnly = isActiveOnly;

        try
        {
            if (context is MappingStore)
            {
                MappingStore actx = (MappingStore)context;

                String sText = null;
                    
                if (noHistory)
                {
                    List<JObject> stocks2 = actx.FindByKind("", Constants.Code0);
                    if (isActiveOnly) stocks2 = filterActiveOnly(stocks2);
                    if (stocks2.Count > 0)
                    {
                        sText = (String)stocks2[0]["code"];
                    }
                }
                else {
                    List<JObject> stocks2 = actx.GetRecentPrimary();
                    if (isActiveOnly) stocks2 = filterActiveOnly(stocks2);
                    if (stocks2.Count > 0)
                    {
                        sText = (String)stocks2[stocks2.Count - 1]["code"];
                    } else
                    {
                        stocks2 = actx.FindByKind("", Constants.Code0);
                        if (isActiveOnly) stocks2 = filterActiveOnly(stocks2);
                        if (stocks2.Count > 0)
                        {
                            sText = (String)stocks2[0]["code"];
                        }
                    }
                }

                set_text(sText);

            }
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Turning allowAll on sets the field to the first entry of the unrestricted search. Turning it
    /// off picks a default as initialize does, with the active filter applied on every branch. When
    /// nothing matches, the field gets null.
    /// </summary>
    public void set_allowAll(bool allowAll) {
        this.allowAll = allowAll;
        if (allowAll) {
            if (context is MappingStore) {
                MappingStore  actx = (MappingStore)context;
                
                String sText =null;
                List<JObject> stocks = actx.FindAll("");
                if (isActiveOnly) stocks = filterActiveOnly(stocks);
                if (stocks.Count > 0) {
                    sText = (String)stocks[0]["code"];
                }

                set_text(sText);

            }
        }
        else {
            if (context is MappingStore) {
                MappingStore  actx = (MappingStore)context;
                
                String sText = null;
                if (noHistory) {
                    List<JObject>stocks = actx.FindByKind("", Constants.Code0);
                    if (isActiveOnly) stocks = filterActiveOnly(stocks);
                    if (stocks.Count > 0) {
                        sText = (String)stocks[0]["code"];
                    }
                }
                else {
                    List<JObject>stocks = actx.GetRecentPrimary();
                    if (isActiveOnly) stocks = filterActiveOnly(stocks);
                    if (stocks.Count > 0) {
                        sText = (String)stocks[stocks.Count-1]["code"];
                    }
                    else {
                        stocks = actx.FindByKind("", Constants.Code0);
                        if (isActiveOnly) stocks = filterActiveOnly(stocks);
                        if (stocks.Count > 0) {
                            sText = (String)stocks[0]["code"];
                        }
                    }
                }
                set_text(sText);
            }
        }
    }

    /// <summary>
    /// Returns a new list of the entries whose active flag is true, in their original order; the
    /// input list is not changed.
    /// </summary>
    public List<JObject> filterActiveOnly(List<JObject> stocks)
    {
        List<JObject> tmpStocks = new List<JObject>();
        foreach (JObject j in stocks)
        {
            if ((Boolean)j["active"]) tmpStocks.Add(j);
        }

        return tmpStocks;
    }
}
}
