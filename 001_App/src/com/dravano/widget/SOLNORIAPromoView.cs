namespace com.dravano.widget;
using dravirex.widget;
using System.Windows.Forms;
using System.Drawing;
using Screens;
using com.dravano.widget.inter;
using System.Xml;
using System;

public class SOLNORIAPromoView : MPEView {
	private internalBannerPictureBoxPictureBox mainPictureBox;
	
	private String leftArrow;
	private String rightArrow;
	
	private String image = "";
	/// <summary>
	/// The default "#" matches neither prefix in onClickLink, so clicks do nothing until a link is
	/// set.
	/// </summary>
	private String link = "#";
	
	
	public SOLNORIAPromoView(App.Controls2.AppContext context, float scale):base(context, scale){
	}

	public SOLNORIAPromoView(App.Controls2.AppContext context, XmlAttributeCollection attrs, float scale):base(context, attrs, scale){
		String image = App.Controls2.AttributeReader.get_Attribute(attrs, "mpe", "image");
		if(image != null){
			set_image(image);
		}
		
		String link = App.Controls2.AttributeReader.get_Attribute(attrs, "mpe", "link");
		if(link != null){
			set_link(link);
		}
	}
	
	protected override void initialize(){
		base.initialize();
		
		this.set_interaction(true);
		
		// Both reads throw if the resource image file cannot be opened, which stops initialize.
		leftArrow = getArrowLeftEncoded();
		rightArrow = getArrowRightEncoded();
		
		this.addOnItemEventManually();
	}

	
	
	
	/// <summary>
	/// A picture box already in the root view's control tree is disposed along with its parent;
	/// only a detached one is disposed here.
	/// </summary>
	public override void dispose(bool disposing){
		if(disposing && mainPictureBox != null){
			if(mainPictureBox.Parent == null){
				mainPictureBox.Dispose();
			}
		}
		base.dispose(disposing);
	}
	
	protected override void onLayout(bool changed, int left, int top, int right, int bottom){
		base.onLayout(changed, left, top, right, bottom);
		
		// Attaches the box on the first layout that has a root delegate.
		if(mainPictureBox.Parent == null && rootViewDelegate != null) {
			rootViewDelegate.addOriginalView(mainPictureBox);
		}
		
		// Fits the box inside the padding: at absolute (100, 50), size 300x100 and padding 5 on
		// every side it lands at (105, 55) with size 290x90.
		mainPictureBox.Location = new System.Drawing.Point(absoluteLocation.X + padding.Left, absoluteLocation.Y + padding.Top);
		mainPictureBox.Size = new System.Drawing.Size(size.Width - padding.Left - padding.Right, size.Height - padding.Top - padding.Bottom);	
	}
	
	private void addOnItemEventManually(){
		mainPictureBox = new internalBannerPictureBoxPictureBox(this);
		mainPictureBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
		mainPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
		mainPictureBox.LeftArrow = App.Controls2.AttributeReader.getResizeImage("res/image/arrow_left.png");
		mainPictureBox.LeftArrowHover = App.Controls2.AttributeReader.getResizeImage("res/image/hover_arrow_left.png");
		mainPictureBox.RightArrow = App.Controls2.AttributeReader.getResizeImage("res/image/arrow_right.png");
		mainPictureBox.RightArrowHover = App.Controls2.AttributeReader.getResizeImage("res/image/hover_arrow_right.png");
		
		mainPictureBox.ClickLeft += ClickLeft;
		mainPictureBox.ClickRight += ClickRight;
	}
	
	/// <summary>
	/// Reads the whole image file and returns it Base64-encoded.
	/// </summary>
	private String getArrowLeftEncoded(){
		string binDir = this.context.getResourcePath("image", "btn_bnarr_p.png");
		
		using (System.IO.FileStream fileStream = new System.IO.FileStream(binDir, System.IO.FileMode.Open, System.IO.FileAccess.Read))
		{
			byte[] buffer = new byte[fileStream.Length];
			fileStream.Read(buffer, 0, (int)fileStream.Length);
			return System.Convert.ToBase64String(buffer);
		}
	}
	
	private String getArrowRightEncoded(){
		string binDir = this.context.getResourcePath("image", "btn_bnarr_n.png");
		
		using (System.IO.FileStream fileStream = new System.IO.FileStream(binDir, System.IO.FileMode.Open, System.IO.FileAccess.Read))
		{
			byte[] buffer = new byte[fileStream.Length];
			fileStream.Read(buffer, 0, (int)fileStream.Length);
			return System.Convert.ToBase64String(buffer);
		}
	}
	
	public void set_image(String image){
		this.image = image;
		// An address starting with http, including https, is used as is. Otherwise the session's
		// actualWeb value is prefixed, so "img/a.png" becomes actualWeb + "img/a.png". Outside a
		// TerminalSession a relative image is not loaded.
		if(image.StartsWith("http")){
			mainPictureBox.ImageLocation = image;
		}else{
			if(this.context is TerminalSession){
				mainPictureBox.ImageLocation =((TerminalSession)context).get("actualWeb")+image;
			}
		}
	}
	
	public String get_image(){
		return this.image;
	}
	
	
	public void set_link(String link){
		this.link = link;
		// Clears earlier background handlers so repeated set_link calls do not stack up and fire
		// one click several times.
		mainPictureBox.resetEvent();
		mainPictureBox.ClickBackground += OnClickLink;
	}
	
	private void OnClickLink(object sender, EventArgs e){
		onClickLink();
	}
	
	public String get_link(){
		return this.link;
	}
	
	public void onClickLink(){
		if(this.link.StartsWith("http")){
			// Process.Start hands the address to the shell's default handler.
			System.Diagnostics.Process.Start(link);
		}else if(this.link.StartsWith("screen://")){
			String screenName = link.Replace("screen://", "");
			if(this.context is TerminalSession){
				this.executeScript("showScreen(\"" + ((TerminalSession)context).get(screenName) + "\");");
			}
		}
	}
	
	public void onClickLeft(){
		this.executeScript("onClickBannerLeft();");
	}
	
	public void onClickRight(){
		this.executeScript("onClickBannerRight();");
	}
	
	private void ClickRight(object sender, EventArgs e){
		onClickRight();
	}
	
	private void ClickLeft(object sender, EventArgs e){
		onClickLeft();
	}
	
	
	
	public override void set_visibility(String visibility){
		base.set_visibility(visibility);
		// The picture box is a separate control, so visibility has to be copied to it.
		mainPictureBox.Visible = this.visibility == MPEVisibleType.Visible;
	}
	
	protected override void nativeControlVisible(bool visible){
		base.nativeControlVisible(visible);
		mainPictureBox.Visible = visible;
	}
}
