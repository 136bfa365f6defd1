using System.Windows.Forms;

namespace dravirex.widget.inter {
    /// <summary>
    /// The browser control an MPEWebView lays over the root view.
    /// </summary>
    public class InternalWebBrowser : WebBrowser {
        private MPEWebView parent;

        public InternalWebBrowser(MPEWebView parent) {
            this.parent = parent;
        }

        /// <summary>
        /// Loads url in this control rather than in a new window.
        /// </summary>
        public void NavigateInPlace(string url) {
            Navigate(url, false);
        }
    }
}
