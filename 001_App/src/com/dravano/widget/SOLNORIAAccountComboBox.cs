/*
 * Keeps an editable account-number box in step with the session's account records. Typing
 * refilters the dropdown through SearchQuotes with the upper-cased text. Return or a list pick
 * copies the chosen record's acc_id, holder name, fees and account type into the box, the name
 * view and the cached fields. The session's pending tag holds the current account: initialize
 * reads it, and each selection writes it back. Name lookups started on a new thread marshal back
 * through Control.Invoke on the root view, and a one-shot flag keeps programmatic text changes
 * from reopening the dropdown.
 */
namespace com.dravano.widget;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using dravirex.widget;
using dravirex.widget.inter;
using App.Controls2;
using Screens;

public class SOLNORIAAccountComboBox : MPEComboBox{
	protected String nameTextView ;
	/// <summary>
	/// One-shot flag set just before a programmatic set_text, so applyTextChangeEvent consumes the
	/// resulting change instead of refiltering and opening the dropdown.
	/// </summary>
	protected bool noApplyTextChangeEvent = false;
	protected float feeBuy = 0.0f;
	protected float feeSell = 0.0f;
	/// <summary>
	/// Fees and account type cached from the last chosen record; accType falls back to 0 when the
	/// record has no acc_type.
	/// </summary>
	protected int accType = 0;
	
	/// <summary>
	/// Lets onLayout focus the text box only on the first layout pass.
	/// </summary>
	protected bool afterLayout = false;
	
	public SOLNORIAAccountComboBox(App.Controls2.AppContext context, float scale):base(context, scale){
	}
	
	public SOLNORIAAccountComboBox(App.Controls2.AppContext context, System.Xml.XmlAttributeCollection attrs, float scale):base(context, attrs, scale){
		// Id of the MPETextView that shows the holder name; set_nameTextView also starts a name
		// lookup right away.
		String nameTextView_ = AttributeReader.get_Attribute(attrs, "mpe", "nameTextView");
		if(nameTextView_ != null){
			set_nameTextView(nameTextView_);
		}
	}
	
	protected override void initialize(){
		base.initialize();
		set_editable(true);
		set_dropdownWidth(200);
		set_maxLength(10);
		set_text("");

		// The string argument selects the String overload, so this fills the dropdown with every
		// record SearchQuotes returns for an empty filter rather than closing it.
		customFilter("");
		
		if(context is TerminalSession){
			TerminalSession tradingContext = (TerminalSession) context;
			
			//account 정보를 세팅
			List<Newtonsoft.Json.Linq.JObject> list = tradingContext.SearchQuotes("");
			if(list.Count > 0){
				// The pending tag carries the account chosen last; when there is none yet, the
				// first record becomes the selection and is stored back.
				String selectedAccountNo = tradingContext.GetPendingTag();
				if(selectedAccountNo == null){
					selectedAccountNo = (String)list[0]["acc_id"];
					tradingContext.SetPendingTag(selectedAccountNo);
				}
				
				// If the stored account is no longer in the list, the loop finds nothing and the
				// first record is shown.
				int selectedIndex = 0;
				for(int i = 0; i < list.Count; i++){
					if(selectedAccountNo.Equals((String)list[i]["acc_id"])){
						selectedIndex = i;
						break;
					}
				}
				set_text((String)list[selectedIndex]["acc_id"]);
				
				feeBuy = (float)list[selectedIndex]["fee_buy"];
				feeSell = (float)list[selectedIndex]["fee_sell"];
				// fee_buy and fee_sell are read unconditionally, while a missing acc_type defaults
				// to 0.
				accType = list[selectedIndex].ContainsKey("acc_type") ? (int)list[selectedIndex]["acc_type"] : 0;
			}
		}
		
		// Handlers are attached only after the initial text is set, so that text does not reach
		// applyTextChangeEvent and open the dropdown.
		TextBox textBox = this.textField.getTextBox();
		textBox.KeyDown += customKeyDownEvent;
		textBox.TextChanged += applyTextChangeEvent;
		textBox.GotFocus += customFocusGotEvent;
		textBox.LostFocus += customFilter;
		
		
	}
	
	private void customFilter(object sender, EventArgs e){
		
	}
	
	
	
	delegate void onEventCallback();
	/// <summary>
	/// This overload closes the dropdown by running customFocusLostEvent on the root control's
	/// thread; it does nothing when the root delegate is not a Control and swallows any failure.
	/// </summary>
	private void customFilter(){
		try{
			if(this.rootViewDelegate is System.Windows.Forms.Control) {
				System.Windows.Forms.Control control = (System.Windows.Forms.Control) this.rootViewDelegate;
				control.Invoke(new onEventCallback(customFocusLostEvent));
			}
		}catch(Exception){}
	}
	
	private void customFocusLostEvent(){
		try{
			// The dropdown counts as open while borderView has a parent, and removing it from the
			// root view closes it.
			if(this.borderView.Parent != null){
				if(this.rootViewDelegate != null){
					this.rootViewDelegate.removeOriginalView(this.borderView);
				}
			}
		}catch(Exception){}
	}
	
	/// <summary>
	/// Selects all text on focus so typing replaces the whole account number.
	/// </summary>
	private void customFocusGotEvent(object sender, EventArgs e){
		((InternalTextBox)this.textField.getTextBox()).PostSelectAll();
	}
	
	public override void setRootViewDelegate(MPEViewRootDelegate rootViewDelegate){
		base.setRootViewDelegate(rootViewDelegate);
		
		// The new thread only marshals applyTextChangeReal onto the root control through Invoke,
		// which blocks that thread until the UI thread has run it.
		new System.Threading.Thread((System.Threading.ThreadStart)applyTextChange).Start();
	}
	
	/// <summary>
	/// Requires the context to be a TerminalSession, because the cast throws otherwise. The flag is
	/// set only when the text differs: if an equal assignment raised no change event, a leftover
	/// flag would swallow the user's next edit.
	/// </summary>
	public void set_textWithoutChangeEvent(String text){
		TerminalSession tradingContext = (TerminalSession) context;
		tradingContext.SetPendingTag(text);
		
		if(!text.Equals(this.textField.get_text())){
			noApplyTextChangeEvent = true;
			set_text(text);
		}
	}
	
	private void applyTextChange(){
		try{
			if(this.rootViewDelegate is System.Windows.Forms.Control) {
				System.Windows.Forms.Control control = (System.Windows.Forms.Control) this.rootViewDelegate;
				control.Invoke(new onEventCallback(applyTextChangeReal));
			}
		}catch(Exception){}
	}
	
	/// <summary>
	/// Shows the holder name of the first record that matches the upper-cased text, so typed "ab1"
	/// is searched as "AB1". Any exception is swallowed and leaves the name view unchanged.
	/// </summary>
	private void applyTextChangeReal(){
		try{
			String accountNo = this.textField.get_text();
			
			accountNo = accountNo.ToUpper();
			
			if(context is TerminalSession){
				TerminalSession tradingContext = (TerminalSession) context;
				
				List<Newtonsoft.Json.Linq.JObject> list = tradingContext.SearchQuotes(accountNo);
				if(list.Count > 0){
					MPEView view = this.rootViewDelegate.findViewById(this.nameTextView);
					if(view is MPETextView){
						((MPETextView)view).set_text((String)list[0]["acc_name"]);
					}
				}
			}
			
			
		}catch(Exception){}
	}
	
	/// <summary>
	/// Rebuilds the dropdown items from the records that match the filter, each wrapped as a
	/// "textview" object made by makeItem. No match leaves an empty list, and no row is
	/// preselected.
	/// </summary>
	private void customFilter(String filter){
		if(context is TerminalSession){
			TerminalSession tradingContext = (TerminalSession) context;
			
			//account 정보를 세팅
			List<Newtonsoft.Json.Linq.JObject> list = tradingContext.SearchQuotes(filter);
			Newtonsoft.Json.Linq.JArray accountInformationList = new Newtonsoft.Json.Linq.JArray();
			for(int i=0;i<list.Count;i++){
				Newtonsoft.Json.Linq.JObject item = new Newtonsoft.Json.Linq.JObject();
				item.Add("textview", this.makeItem(list[i]));
				accountInformationList.Add(item);
			}
			setItemsWithoutSelection(accountInformationList);
		}
	}
	
	public override void onClickView(MPEView v){
		clickButton();
	}
	
	/// <summary>
	/// Refills the dropdown with all accounts before it opens; a failure while filling is swallowed
	/// so base.clickButton still runs.
	/// </summary>
	protected override void clickButton() {
		try {
			if(this.get_editable()) {
				customFilter("");
			}else {
				customFilter("");
			}
			applyDropdownList();
		}catch(Exception){}
		
		base.clickButton();
	}
	
	//내가 어떤키를 눌렀는지 확인하기 위한 액션
	private void customKeyDownEvent(object sender, System.Windows.Forms.KeyEventArgs e) {
        // Only Return is handled: it commits a record from the list searched again with the
        // upper-cased text.
        if(e.KeyCode == System.Windows.Forms.Keys.Return) {
			String typingMessage = this.textField.get_text();
			
			typingMessage = typingMessage.ToUpper();
			
			if(context is TerminalSession){
				TerminalSession tradingContext = (TerminalSession) context;
				
				List<Newtonsoft.Json.Linq.JObject> list = tradingContext.SearchQuotes(typingMessage);
				if(list.Count > 0){
					int selectedIndex = this.borderView.getSelectedIndex();
					// An out-of-range selection falls back to the first match: with 3 matches,
					// index -1 and index 5 both become 0.
					if(selectedIndex < 0) selectedIndex = 0;
					if(selectedIndex > list.Count - 1) selectedIndex = 0;
					
					// Writes the base text field directly; the comparison below then pushes it
					// into the text box with the change event suppressed.
					this.text = (String)list[selectedIndex]["acc_id"];
					
					feeBuy = (float)list[selectedIndex]["fee_buy"];
					feeSell = (float)list[selectedIndex]["fee_sell"];
					accType = list[selectedIndex].ContainsKey("acc_type") ? (int)list[selectedIndex]["acc_type"] : 0;
					
					if(!text.Equals(this.textField.get_text())){
						noApplyTextChangeEvent = true;
						set_text(text);
					}
					
					MPEView view = this.rootViewDelegate.findViewById(this.nameTextView);
					if(view is MPETextView){
						((MPETextView)view).set_text((String)list[selectedIndex]["acc_name"]);
					}
					
					if(onSelect != null){
						// Calls the configured script function with this widget's id; for example,
						// an onSelect of pick runs pick("id").
						this.executeScript(@onSelect + "(\"" + this.get_id() + "\")");
					}
					
					// Stores the committed account as the session's pending tag, which initialize
					// reads to restore the selection.
					tradingContext.SetPendingTag(this.textField.get_text());
				}
			}
			
			
		
			// The dropdown closes and the box keeps focus with all text selected, whether or not a
			// record matched.
			if(this.borderView.Parent != null){
				if(this.rootViewDelegate != null){
					this.rootViewDelegate.removeOriginalView(this.borderView);
				}
			}
			
			this.textField.getTextBox().Focus();
			((InternalTextBox)this.textField.getTextBox()).PostSelectAll();
			
        }
    }
	
	private void applyTextChangeEvent(object sender, EventArgs e) {
		// Consumes the flag set before a programmatic set_text and skips filtering once.
		if(noApplyTextChangeEvent){
			noApplyTextChangeEvent = false;
		}else{
			String typingMessage = this.textField.get_text();
			typingMessage = typingMessage.ToUpper();
			customFilter(typingMessage);
			applyDropdownList();
			if(this.borderView.Parent == null){
				if(this.rootViewDelegate != null){
					this.rootViewDelegate.addOriginalView(this.borderView);
				}
				// Places the dropdown one pixel up so it overlaps the control's bottom edge; a
				// control at (10, 40) with height 24 puts it at (10, 63).
				borderView.Location = new System.Drawing.Point(absoluteLocation.X, absoluteLocation.Y + size.Height - 1);
				borderView.BringToFront();
			}
			if(editable){
				borderView.resetSelected();
			}
		}
	}
	
	
	/// <summary>
	/// On every layout pass the text is snapped to the first matching record: its acc_id replaces
	/// the text when they differ, and the fees, account type and holder name are refreshed.
	/// </summary>
	protected override void onLayout(bool changed, int left, int top, int right, int bottom){
		base.onLayout(changed, left, top, right, bottom);
		
		String accountNo = this.textField.get_text();
		
		accountNo = accountNo.ToUpper();
		
		if(context is TerminalSession){
			TerminalSession tradingContext = (TerminalSession) context;
			
			List<Newtonsoft.Json.Linq.JObject> list = tradingContext.SearchQuotes(accountNo);
			if(list.Count > 0){
				accountNo = (String) list[0]["acc_id"];
				feeBuy = (float)list[0]["fee_buy"];
				feeSell = (float)list[0]["fee_sell"];
				accType = list[0].ContainsKey("acc_type") ? (int)list[0]["acc_type"] : 0;
				
				if(!accountNo.Equals(this.textField.get_text())){
					noApplyTextChangeEvent = true;
					set_text(accountNo);
				}
				
				MPEView view = this.rootViewDelegate.findViewById(this.nameTextView);
				if(view is MPETextView){
					((MPETextView)view).set_text((String)list[0]["acc_name"]);
				}
			}
		}
		
		// Only the first layout focuses the box and selects its text, so later relayouts do not
		// take focus.
		if(!afterLayout){
			afterLayout = true;
			this.textField.getTextBox().Focus();
			((InternalTextBox)this.textField.getTextBox()).PostSelectAll();
		}
			
	}
	
	/// <summary>
	/// True only when the context is a TerminalSession, the text is non-empty and SearchQuotes
	/// returns at least one record for its upper-cased form.
	/// </summary>
	public bool get_isValidCode(){
		if(context is TerminalSession){
			TerminalSession tradingContext = (TerminalSession) context;
			
			
			String accountNo = this.textField.get_text();
			if(accountNo.Length == 0) return false;
			accountNo = accountNo.ToUpper();
			
			//account 정보를 세팅
			List<Newtonsoft.Json.Linq.JObject> list = tradingContext.SearchQuotes(accountNo);
			if(list.Count > 0){
				return true;
			}
		}
		
		return false;
		
	}
	
	/// <summary>
	/// Upper-cases the base text field, so callers get the account number in capitals whatever case
	/// was typed.
	/// </summary>
	public override String get_text(){
		return this.text.ToUpper();
	}
	
	/// <summary>
	/// Builds a dropdown row whose display text is acc_id(acc_name) and whose tag packs
	/// acc_id|acc_name|fee_buy|fee_sell|acc_type for set_selectIndex to split. A record without
	/// acc_type yields an empty last field.
	/// </summary>
	public virtual Newtonsoft.Json.Linq.JObject makeItem(Newtonsoft.Json.Linq.JObject obj){
		Newtonsoft.Json.Linq.JObject newItem = new Newtonsoft.Json.Linq.JObject();
		newItem.Add("text", obj["acc_id"] + "(" + obj["acc_name"] + ")");
		newItem.Add("tag", obj["acc_id"] + "|" + obj["acc_name"] + "|" + obj["fee_buy"] + "|" + obj["fee_sell"] + "|" + obj["acc_type"]);
		return newItem;
	}
	
	/// <summary>
	/// Applies the tag of the cell at index field by field, and a missing or unparsable field keeps
	/// the previous value. A tag of "A1|NAME|0.1|0.2|" sets the text, name and fees, and the empty
	/// last field sets accType to 0. An out-of-range index changes none of them,
	/// yet the dropdown still closes and onSelect still runs.
	/// </summary>
	public override void set_selectIndex(int index){
		InternalListView listview = this.borderView.getDropdownList();
		List<InternalListView.CellItem> cellList = listview.getList();
		int i = 0;
		foreach(InternalListView.CellItem cellItem in cellList){
			Newtonsoft.Json.Linq.JObject obj = (Newtonsoft.Json.Linq.JObject) cellItem.json["textview"];
			if(i == index){
				String tag = (String) obj["tag"];
				if(tag != null){
					String[] tagValueArray = tag.Split('|');
					
					if(!(tagValueArray.Length < 1)){
						set_text(tagValueArray[0]);
					}
					
					if((tagValueArray.Length >= 2) && (nameTextView != null)){
						MPEView view = this.rootViewDelegate.findViewById(this.nameTextView);
						if(view is MPETextView){
							((MPETextView)view).set_text(tagValueArray[1]);
						}
					}
					
					if(!(tagValueArray.Length < 3)){
						try{
							this.feeBuy = float.Parse(tagValueArray[2], System.Globalization.CultureInfo.InvariantCulture);
						}catch(Exception){}
					}
					
					if(!(tagValueArray.Length < 4)){
						try{
							this.feeSell = float.Parse(tagValueArray[3], System.Globalization.CultureInfo.InvariantCulture);
						}catch(Exception){}
					}
					
					if(!(tagValueArray.Length < 5)){
						try{
							this.accType = tagValueArray[4].Length == 0 ? 0 : int.Parse(tagValueArray[4], System.Globalization.CultureInfo.InvariantCulture);
						}catch(Exception){}
					}
				}
			}
			
			i++;
		}
		
		
		// The dropdown is closed and its list remeasured only while it is attached to the root
		// view.
		if(this.borderView != null && this.borderView.Parent != null) {
			this.rootViewDelegate.removeOriginalView(this.borderView);
			listview.forceMeasureList();
		}
		if(onSelect != null){
			this.executeScript(@onSelect + "(\"" + this.get_id() + "\")");
		}
		
		//Account 셋팅
		if(context is TerminalSession){
			TerminalSession tradingContext = (TerminalSession) context;
			// Records the chosen account as the pending tag for the next initialize.
			tradingContext.SetPendingTag(this.text);
		}
	}
	
	public String get_nameTextView(){
		return this.nameTextView;
	}
	
	public void set_nameTextView(String nameTextView){
		this.nameTextView = nameTextView;
		// While the root delegate is not yet a Control the thread does nothing, and
		// setRootViewDelegate starts the same lookup again.
		new System.Threading.Thread((System.Threading.ThreadStart)applyTextChange).Start();
	}
	
	public float get_feeBuy(){
		return feeBuy;
	}
	
	public void set_feeBuy(float feeBuy){
		this.feeBuy = feeBuy;
	}
	
	public float get_feeSell(){
		return feeSell;
	}
	
	public void set_feeSell(float feeSell){
		this.feeSell = feeSell;
	}
	
	public int get_accType(){
		return accType;
	}
	
	public void set_accType(int accType){
		this.accType = accType;
	}
	
}
