/*
 * Shows a web page inside a layout view by wrapping an embedded browser control. The constructor
 * applies url, script and html settings from markup, and initialize creates the browser with drop,
 * context menu and shortcuts turned off. onLayout attaches the browser to the root delegate and
 * fits it to the padded area. URL loads start a new thread, while HTML loads and script calls run
 * on the caller's thread.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using App.Controls2;
using AppContext = App.Controls2.AppContext;
using dravirex.widget.inter;

namespace dravirex.widget
{
    public class MPEWebView : MPEView
    {
        private InternalWebBrowser webBrowser;

        public MPEWebView(AppContext context, float scale)
            : base(context, scale)
        {
        }

        public MPEWebView(AppContext context, XmlAttributeCollection attrs, float scale)
            : base(context, attrs, scale)
        {
            string url = AttributeReader.GetAttribute(attrs, "mpe", "url");
            // Each setting is applied only when its lookup returns non-null, in the order url,
            // script, html.
            if (url != null)
            {
                set_url(url);
            }

            string script = AttributeReader.GetAttribute(attrs, "mpe", "script");
            if (script != null)
            {
                set_script(script);
            }

            string html = AttributeReader.GetAttribute(attrs, "mpe", "html");
            if (html != null)
            {
                set_html(html);
            }
        }

        protected override void initialize()
        {
            base.initialize();

            set_interaction(true);

            webBrowser = new InternalWebBrowser(this);
            webBrowser.AllowWebBrowserDrop = false;
            webBrowser.IsWebBrowserContextMenuEnabled = false;
            webBrowser.WebBrowserShortcutsEnabled = false;
        }

        public override void dispose(bool disposing)
        {
            if (disposing)
            {
                // The browser is disposed whenever it exists, whether or not onLayout gave it a
                // parent through addOriginalView.
                if (!ReferenceEquals(webBrowser, null))
                {
                    webBrowser.Dispose();
                }
            }

            base.dispose(disposing);
        }

        protected override void onLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.onLayout(changed, left, top, right, bottom);

            // The browser is added only while it has no parent and a root delegate exists.
            if (webBrowser.Parent == null && rootViewDelegate != null)
            {
                rootViewDelegate.addOriginalView(webBrowser);
            }

            // With absoluteLocation (100,50), padding 4 left, 4 right, 6 top and 6 bottom, and
            // size 200x100, the browser lands at (104,56) with size 192x88.
            webBrowser.Location = new Point(absoluteLocation.X + padding.Left, absoluteLocation.Y + padding.Top);
            webBrowser.Size = new Size(size.Width - padding.Left - padding.Right, size.Height - padding.Top - padding.Bottom);
        }

        public void set_url(string url)
        {
            // Returns at once; the navigation runs on a new thread.
            Thread thr = new Thread(new ThreadStart(() => setUrl(url)));
            thr.Start();
        }

        public void setUrl(string url) {
            try
            {
                // Any exception from navigation is caught and ignored.
                webBrowser.NavigateInPlace(url);
            }
            catch (Exception)
            {
            }
        }

        public void set_script(string data)
        {
            if (webBrowser.Document != null)
            {
                webBrowser.Document.InvokeScript("setData", new object[] { data });
                return;
            }

            WebBrowserDocumentCompletedEventHandler handler = null;
            handler = (sender, e) =>
            {
                webBrowser.DocumentCompleted -= handler;
                webBrowser.Document.InvokeScript("setData", new object[] { data });
            };
            webBrowser.DocumentCompleted += handler;
        }

        public string get_url()
        {
            return webBrowser.Url.AbsoluteUri;
        }

        public override void set_visibility(string visibility)
        {
            base.set_visibility(visibility);
            // The browser is shown only when the base call leaves visibility at 0.
            webBrowser.Visible = this.visibility == 0;
        }

        protected override void nativeControlVisible(bool visible)
        {
            base.nativeControlVisible(visible);

            webBrowser.Visible = visible;
        }

        public void set_html(string html)
        {
            // Runs on the caller's thread, with failures ignored in setHtml.
            setHtml(html);
        }

        public void setHtml(string html) {
            try
            {
                webBrowser.DocumentText = html;
            }
            catch (Exception)
            {
            }
        }
   }
}
