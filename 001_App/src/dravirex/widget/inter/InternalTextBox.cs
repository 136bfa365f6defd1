using System.Windows.Forms;

namespace dravirex.widget.inter {
    /// <summary>
    /// The native edit box an MPETextField lays over the root view.
    /// </summary>
    public class InternalTextBox : TextBox {
        private MPETextField parent;

        public InternalTextBox(MPETextField parent) {
            this.parent = parent;
        }

        public MPETextField getParent() {
            return parent;
        }

        /// <summary>
        /// Selects all text after the current event has been handled, so the mouse click that
        /// gives the focus does not clear the selection again.
        /// </summary>
        public void PostSelectAll() {
            if (IsHandleCreated) {
                BeginInvoke(new MethodInvoker(SelectAll));
            } else {
                SelectAll();
            }
        }
    }
}
