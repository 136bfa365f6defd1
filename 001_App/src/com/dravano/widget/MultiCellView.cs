/*
 * Implements a button that opens a small popup grid for choosing a number of columns and rows. A
 * click toggles the popup, which is added to the root view below the button with a 1x1 selection.
 * Mouse movement sets the highlighted block, and a click on the grid passes the block to the
 * onSelect script as (id, col, row) and closes the popup. The nested BorderView paints the cells
 * and limits the selection to four columns and four rows, while the outer view sets its size and
 * adds and removes it.
 */
namespace com.dravano.widget;
using System;
using dravirex.widget;
using Screens;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

public class MultiCellView : MPEButton, MPEView.OnClickListener {
	protected String onSelect;
	protected BorderView borderView;
	
	/// <summary>
	/// Grid size handed to BorderView.setColRow when the popup opens.
	/// </summary>
	protected int col = 4;
	protected int row = 4;
	
	public MultiCellView(App.Controls2.AppContext context, float scale):base(context, scale){
	}
	
	public MultiCellView(App.Controls2.AppContext context, XmlAttributeCollection attrs, float scale):base(context, attrs, scale){
		String onSelect = App.Controls2.AttributeReader.get_Attribute(attrs, "mpe", "onSelect");
		if(onSelect != null){
			set_onSelect(onSelect);
		}
	}
	
	protected override void initialize(){
		base.initialize();
		borderView = new BorderView(this);
		
		this.setOnClickListener(this);
	}
	
	public override void dispose(bool disposing){
		if(disposing){
			// Detaches the popup from whatever control holds it when this view is disposed.
			if(borderView != null && borderView.Parent != null){
				borderView.Parent.Controls.Remove(borderView);
			}
			if(borderView != null){
				borderView.Dispose();
			}
		}
		base.dispose(disposing);
	}
	
	
	public String get_onSelect(){
		return this.onSelect;
	}
	
	public void set_onSelect(String onSelect){
		this.onSelect = onSelect;
	}

	
	public void onClickView(MPEView v) {
		// A second click closes an open popup.
		if(this.borderView.Parent != null) {
			if(this.rootViewDelegate != null) {
				this.rootViewDelegate.removeOriginalView(this.borderView);
			}
			return;
		}else{
			if(this.rootViewDelegate != null) {
				Newtonsoft.Json.Linq.JObject clientSize = this.rootViewDelegate.getClientSize();
				int width = (int)clientSize["width"] - (2+2);
				int height = (int)clientSize["height"] - (2+2+20+8);
				
				col = width / 380;
				row = height / 247;
			}
			
			col = 4;
			row = 4;
			// Each opening starts with a 1x1 selection.
			borderView.resetColRow();
			
			if(this.rootViewDelegate != null) {
				rootViewDelegate.addOriginalView(borderView);
			}
			borderView.setColRow(col, row);
			borderView.Location = new System.Drawing.Point(absoluteLocation.X, absoluteLocation.Y+size.Height - 1);
			// Cells sit at a 20-pixel pitch with a 4-pixel margin, so 4 columns and 4 rows give an
			// 84x84 popup (4*20+4).
			borderView.Size = new System.Drawing.Size(col*20+(4), row*20+(4));
			borderView.BringToFront();
		}
	}
	
	
	
	
	/// <summary>
	/// Fractional values are truncated toward zero, so 3.7 becomes 3.
	/// </summary>
	public void set_col(double col){
		set_col((int)col);
	}
	
	public void set_row(double row){
		set_row((int)row);
	}
	
	public void set_col(int col){
		this.col = col;
	}
	
	public void set_row(int row){
		this.row = row;
	}
	
	public void onDoubleClickView(MPEView v) {
	}
	
	public void select(int col, int row){
		if(onSelect != null){
			// A 3-column, 2-row pick runs fn("id",3,2) when onSelect is fn; without onSelect
			// nothing runs.
			this.executeScript(@onSelect + "(\"" + this.get_id() + "\"," + col + "," + row + ")");
		}
	}
	
	public void closeBorderView(){
		if(this.borderView.Parent != null) {
			if(this.rootViewDelegate != null) {
				this.rootViewDelegate.removeOriginalView(this.borderView);
			}
		}
	}
	
	public class BorderView : System.Windows.Forms.Control {
		/// <summary>
		/// A cell edge of 16 plus a gap of 4 gives a 20-pixel pitch, so cell j starts at 20*j+4.
		/// </summary>
		public const int CELL_SIZE = 20-4;
		public const int CELL_MARGIN = 2+2;
		
		protected MultiCellView parent;
		
		protected Pen borderPen = new Pen(System.Drawing.Color.Gray);
		protected SolidBrush dimBrush = new SolidBrush(System.Drawing.Color.LightGray);
		protected SolidBrush selectBrush = new SolidBrush(System.Drawing.Color.Aquamarine);
		protected int col = 1;
		protected int row = 1;
		/// <summary>
		/// Upper bounds for both the selection and the number of cells painted, capped at 4 by
		/// setColRow.
		/// </summary>
		protected int maxCol = 4;
		protected int maxRow = 4;
		
		/// <summary>
		/// Set once the pointer has rested over the grid, so leaving closes the popup only after a
		/// hover; resetColRow clears it for each opening.
		/// </summary>
		protected bool hover = false;
		public BorderView(MultiCellView parent){
			this.parent = parent;
			this.DoubleBuffered = true;
			this.SetStyle(System.Windows.Forms.ControlStyles.SupportsTransparentBackColor, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint | System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer | System.Windows.Forms.ControlStyles.ResizeRedraw, true);	
			BackColor = System.Drawing.Color.White;
		}
		
		
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
			base.OnPaint(e); // don't forget to call the base implementation
			System.Drawing.Graphics g = e.Graphics;
			
			g.DrawRectangle(borderPen, new System.Drawing.Rectangle(0, 0, this.Size.Width - 1, this.Size.Height - 1));
			// Cells inside the selected block (column below col and row below row) are filled with
			// the selection colour and the rest with grey, and every cell gets a border.
			for(int i=0;i<maxRow;i++){
				for(int j=0;j<maxCol;j++){
					if(j < col && i < row){
						g.FillRectangle(selectBrush, new System.Drawing.Rectangle((int)((CELL_SIZE+CELL_MARGIN)*j+(CELL_MARGIN)), (int)((CELL_SIZE+CELL_MARGIN)*i+(CELL_MARGIN)),(int)(CELL_SIZE), (int)(CELL_SIZE)));	
					}else{
						g.FillRectangle(dimBrush, new System.Drawing.Rectangle((int)((CELL_SIZE+CELL_MARGIN)*j+(CELL_MARGIN)), (int)((CELL_SIZE+CELL_MARGIN)*i+(CELL_MARGIN)),(int)(CELL_SIZE), (int)(CELL_SIZE)));
					}
					g.DrawRectangle(borderPen, new System.Drawing.Rectangle((int)((CELL_SIZE+CELL_MARGIN)*j+(CELL_MARGIN)), (int)((CELL_SIZE+CELL_MARGIN)*i+(CELL_MARGIN)),(int)(CELL_SIZE), (int)(CELL_SIZE)));
				}
			}
			
		}
		
		protected override void Dispose(bool disposing) {
			if (disposing && selectBrush != null) {
				selectBrush.Dispose();
			}
			
			if (disposing && dimBrush != null) {
				dimBrush.Dispose();
			}
			
			if (disposing && borderPen != null) {
				borderPen.Dispose();
			}
			
			base.Dispose(disposing);
		}

		/// <summary>
		/// Maps the pointer to a cell count: at x = 45, (45-4)/20+1 = 3 columns. Integer division
		/// truncates toward zero, so a point in the left margin such as x = 2 still gives 1, and
		/// the result is clamped to 1..maxCol and 1..maxRow.
		/// </summary>
		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e) {
			base.OnMouseMove(e);
			col = ((e.X-CELL_MARGIN)/(CELL_SIZE+CELL_MARGIN))+1;
			row = ((e.Y-CELL_MARGIN)/(CELL_SIZE+CELL_MARGIN))+1;
			
			if(col < 1) col = 1;
			if(col > maxCol) col = maxCol;
			if(row < 1) row = 1;
			if(row > maxRow) row = maxRow;
			
			this.Invalidate();
		}
		
		protected override void OnMouseClick(System.Windows.Forms.MouseEventArgs e) {
			base.OnMouseClick(e);
			// Reports the block set by the last mouse move, then closes.
			parent.select(col, row);
			parent.closeBorderView();
		}
		
		protected override void OnMouseHover(System.EventArgs e){
			base.OnMouseHover(e);
			hover = true;
		}
		
		protected override void OnMouseLeave(System.EventArgs e){
			base.OnMouseLeave(e);
			if(hover){
				parent.closeBorderView();
			}
		}
		
		public void resetColRow(){
			col = 1;
			row = 1;
			hover = false;
		}
		
		public void setColRow(int col, int row){
			// Limits the painted grid to 4x4 and leaves the current selection unchanged.
			maxRow = row;
			maxCol = col;
			if(maxRow > 4){
				maxRow = 4;
			}
			if(maxCol > 4){
				maxCol = 4;
			}
			this.Invalidate();
		}
		
	}
}
