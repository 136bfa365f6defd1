/*
 * Hosts the banner in an embedded web browser whose page script reaches this object through
 * window.external. Its OnClickLink, OnClickLeft and OnClickRight calls forward to the owning promo
 * view. Like the picture box, it lets the mouse pass through while the view is not interactive or
 * not enabled.
 */
namespace com.dravano.widget.inter;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System;

using com.dravano.widget;

		/// <summary>
		/// ComVisible is required for the instance to serve as ObjectForScripting.
		/// </summary>
		[
			ComVisible(true),
			PermissionSet(SecurityAction.Demand, Name="FullTrust")
		]
		public class InternalPromoBrowser : WebBrowser
		{
			private const int WM_NCHITTEST = 0x84;
			
			private SOLNORIAPromoView parent;
			
			public InternalPromoBrowser(SOLNORIAPromoView parent)
				: base()
			{
				this.parent = parent;
				// Script errors on the page are not shown as dialogs.
				this.ScriptErrorsSuppressed = true;
				this.ObjectForScripting = this;
			}
			
			protected override void WndProc(ref System.Windows.Forms.Message m)
	        {
	            switch (m.Msg)
	            {
	                case WM_NCHITTEST:
	                    if (!parent.get_interaction() || !parent.get_enable())
	                    {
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
			
			protected override void Dispose(bool disposing) {
				parent = null;
				base.Dispose(disposing);
			}
			
			public void OnClickLink(){
				parent.onClickLink();
			}
			
			public void OnClickLeft(){
				parent.onClickLeft();
			}
			
			public void OnClickRight(){
				parent.onClickRight();
			}
		}
