/*
 * Displays the banner image in a picture box with rounded corners. Left and right arrow images are
 * drawn at its vertical middle and swapped for hover images while the pointer is over them. Mouse
 * moves set the hover flags from the arrow rectangles computed by the last paint, and a click
 * raises ClickLeft, ClickRight or ClickBackground depending on where it lands. While the owning
 * promo view is not interactive or not enabled, the control answers hit tests as transparent, so
 * the mouse passes through to whatever lies beneath.
 */
namespace com.dravano.widget.inter;
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;

using com.dravano.widget;

		public class internalBannerPictureBoxPictureBox : PictureBox
		{
			private const int WM_NCHITTEST = 0x84;
			
			/// <summary>
			/// The arrow images are owned by this control and disposed with it.
			/// </summary>
			protected Image leftArrow;
			protected Image rightArrow;
			protected Image leftArrowHover;
			protected Image rightArrowHover;
			protected Rectangle leftArrowRect;
			protected Rectangle rightArrowRect;
			protected bool isHoverLeftArrow;
			protected bool isHoverRightArrow;
			
			public event EventHandler ClickLeft;
			public event EventHandler ClickRight;
			public event EventHandler ClickBackground;
			/// <summary>
			/// The owning promo view, queried on every hit test and cleared on dispose.
			/// </summary>
			private SOLNORIAPromoView parent;

			public internalBannerPictureBoxPictureBox(SOLNORIAPromoView parent) : base()
			{
				this.parent = parent;
				// No placeholder is shown while the image loads or when loading fails.
				this.InitialImage = null;
				this.ErrorImage = null;
				leftArrowRect = new Rectangle();
				rightArrowRect = new Rectangle();
				isHoverLeftArrow = false;
				isHoverRightArrow = false;
			}
			
			protected override void WndProc(ref System.Windows.Forms.Message m)
	        {
	            switch (m.Msg)
	            {
	                case WM_NCHITTEST:
	                    if (!parent.get_interaction() || !parent.get_enable())
	                    {
	                        // A hit-test result of -1 marks the point as transparent, so Windows
	                        // sends the mouse to the window underneath.
	                        m.Result = (System.IntPtr)(-1);
	                        return;
	                    }
	                    base.WndProc(ref m);
	                    break;
	                default:
	                    base.WndProc(ref m);
	                    break;
	            }
	        }

			public Image LeftArrow
			{
				get { return leftArrow; }
				// Each image setter repaints so the new arrow shows at once.
				set { leftArrow = value; 
					this.Invalidate();
				}
			}
			
			public Image RightArrow
			{
				get { return rightArrow; }
				set { rightArrow = value; 
					this.Invalidate();
				}
			}
			
			public Image LeftArrowHover
			{
				get { return leftArrowHover; }
				set { leftArrowHover = value; 
					this.Invalidate();
				}
			}
			
			public Image RightArrowHover
			{
				get { return rightArrowHover; }
				set { rightArrowHover = value; 
					this.Invalidate();
				}
			}
			
			protected override void Dispose(bool disposing) {
				parent = null;
				if (disposing && leftArrow != null) {
					leftArrow.Dispose();
				}
				if (disposing && rightArrow != null) {
					rightArrow.Dispose();
				}
				if (disposing && leftArrowHover != null) {
					leftArrowHover.Dispose();
				}
				if (disposing && rightArrowHover != null) {
					rightArrowHover.Dispose();
				}
				base.Dispose(disposing);
			}
			
			protected override void OnResize(System.EventArgs e)
	        {
	            base.OnResize(e);
	            using (GraphicsPath roundedRect = new GraphicsPath())
	            {
	                Rectangle outerRect = new Rectangle(0, 0, this.Size.Width, this.Size.Height);
	                // Each arc's bounding square is 15 pixels, so the corners round with a
	                // 7.5-pixel radius.
	                int radius = 15;
	                roundedRect.AddArc(outerRect.X, outerRect.Y, radius, radius, 180, 90);
	                roundedRect.AddArc(outerRect.X + outerRect.Width - radius, outerRect.Y, radius, radius, 270, 90);
	                roundedRect.AddArc(outerRect.X + outerRect.Width - radius, outerRect.Y + outerRect.Height - radius, radius, radius, 0, 90);
	                roundedRect.AddArc(outerRect.X, outerRect.Y + outerRect.Height - radius, radius, radius, 90, 90);
	                // Only pixels inside the region are drawn and receive mouse input, and the
	                // region is rebuilt on every resize to follow the new size.
	                this.Region = new Region(roundedRect);
	            }
			}
			
			protected override void OnPaint(PaintEventArgs pe)
	        {
	            base.OnPaint(pe);
	            
	            // The arrow rectangles are recomputed on every paint and then reused by the hover
	            // and click tests. They are 32-pixel squares 5 pixels in from each side,
	            // vertically centred: in a 300x100 box the left arrow sits at (5, 34) and the
	            // right at (263, 34).
	            leftArrowRect.X = 5;
	            leftArrowRect.Y = (this.Size.Height - 32) / 2;
	            leftArrowRect.Width = 32;
	            leftArrowRect.Height = 32;
	            if(isHoverLeftArrow) {
	            	if(leftArrowHover != null) {
	            		pe.Graphics.DrawImage(leftArrowHover, leftArrowRect);
	            	}
	            }else{
	            	if(leftArrow != null) {
						pe.Graphics.DrawImage(leftArrow, leftArrowRect);
	            	}
	            }
	            
	            rightArrowRect.X = this.Size.Width - 32 - 5;
	            rightArrowRect.Y = (this.Size.Height - 32) / 2;
	            rightArrowRect.Width = 32;
	            rightArrowRect.Height = 32;
	            if(isHoverRightArrow) {
	            	if(rightArrowHover != null) {
	            		pe.Graphics.DrawImage(rightArrowHover, rightArrowRect);
	            	}
	            }else{
	            	if(rightArrow != null) {
						pe.Graphics.DrawImage(rightArrow, rightArrowRect);
	            	}
	            }
	        }
			
			/// <summary>
			/// Drops all ClickBackground subscribers, which set_link relies on before adding its
			/// own.
			/// </summary>
			public void resetEvent(){
				this.ClickBackground = null;
			}
			
			protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e) {
			    base.OnMouseMove(e);
			    
			    // Only the hover flags change here; the repaint below draws the matching images.
			    if(leftArrowRect.Contains(e.Location)) {
			    	isHoverLeftArrow = true;
			    }else{
			    	isHoverLeftArrow = false;
			    }
			    if(rightArrowRect.Contains(e.Location)) {
			    	isHoverRightArrow = true;
			    }else{
			    	isHoverRightArrow = false;
			    }
			    
			    this.Invalidate();
			}
			
			protected override void OnMouseLeave(System.EventArgs e){
				base.OnMouseLeave(e);
				isHoverLeftArrow = false;
			    isHoverRightArrow = false;
			    this.Invalidate();
			}
			
			protected override void OnMouseClick(System.Windows.Forms.MouseEventArgs e) {
			    base.OnMouseClick(e);
			    // Left wins over right, and right over background; an arrow click with no handler
			    // attached falls through to ClickBackground.
			    if(ClickLeft != null) {
			    	if(leftArrowRect.Contains(e.Location)) {
			    		ClickLeft(this, e);
			    		return;
			    	}
			    }
			    if(ClickRight != null) {
			    	if(rightArrowRect.Contains(e.Location)) {
			    		ClickRight(this, e);
			    		return;
			    	}
			    }
			    if(ClickBackground != null) {
			    	ClickBackground(this, e);
			    }
			}
		}
