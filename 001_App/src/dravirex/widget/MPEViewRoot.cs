/*
 * The Control at the root of a screen. setContent loads a layout by name from the context,
 * inflates it into a tree of MPEViews (each element names its view class), reports the screen
 * size and title to the OnLayoutParseListener, and then measures, lays out and paints the tree.
 * Views are not Controls: the root paints them all, collects the interactive ones in zOrder while
 * painting, and hit-tests mouse events against that list. Native controls that views need (text
 * boxes, browsers, dropdowns) are laid over the root through addOriginalView. Layout requests from
 * any thread are gathered by the doLayout thread and run on the UI thread by postLayout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Newtonsoft.Json.Linq;
using App.Controls2;
using AppContext = App.Controls2.AppContext;

namespace dravirex.widget {
    public partial class MPEViewRoot : ScrollableControl, MPEViewRootDelegate {
        public interface OnLayoutParseListener {
            void onParseSize(MPEViewRoot root, int width, int height, bool enableRealtime, bool checkHeight, bool repaint);
            void onParseTitle(MPEViewRoot root, string title);
        }

        public interface OnScreenDelegate {
            void showScreen(MPEViewRoot root, string layoutName, bool alert, bool modal, bool parent);
            void closeScreen(MPEViewRoot root);
            void setResult(MPEViewRoot root, JObject result);
            void setScreenSize(MPEViewRoot root, int width, int height);
            void registerPushScreen(MPEViewRoot root, List<string> keys);
            void unregisterPushScreen(MPEViewRoot root, List<string> keys);
            void onPINExpired(MPEViewRoot root);
            void ApplyFontScale(MPEViewRoot root, float scale);
            void onRealtimeChanged(MPEViewRoot root, bool realtime);
            void onShowPINChanged(MPEViewRoot root, bool show);
            void onMaxScreenChanged(MPEViewRoot root, string currentForm);
            void showSOLNORIARecommendDisclaimer(MPEViewRoot root);
            void showAIMLRecommendDisclaimer(MPEViewRoot root);
            void onThemeChanged(MPEViewRoot root);
            void setFontSize(MPEViewRoot root, string size);
            void closeScreenLayout(string layoutName);
            Point getScreenLocation();
            void setLocalPreference(string key, string value);
            string getLocalPreference(string key, string def);
        }

        public AppContext context;
        protected float scale = 1f;
        protected MPEView rootView;
        /// <summary>
        /// Interactive views in paint order, rebuilt on every paint; the last one is on top.
        /// </summary>
        protected List<MPEView> zOrder = new List<MPEView>();
        protected MPEView pressedView;
        protected OnLayoutParseListener layoutParseListener;
        protected OnScreenDelegate screenDelegate;

        private readonly AutoResetEvent layoutEvent = new AutoResetEvent(false);
        private volatile bool layoutRequested;
        private Graphics measureGraphics = Graphics.FromImage(new Bitmap(1, 1));
        private static Dictionary<string, Type> viewTypes;

        public MPEViewRoot() {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
            layoutEvent.Set();
            if (disposing && rootView != null) {
                rootView.dispose(disposing);
            }
        }

        public void setMPEContext(AppContext context) {
            this.context = context;
        }

        public AppContext getMPEContext() {
            return context;
        }

        public void setOnLayoutParseListener(OnLayoutParseListener listener) {
            layoutParseListener = listener;
        }

        public void setOnScreenDelegate(OnScreenDelegate screenDelegate) {
            this.screenDelegate = screenDelegate;
        }

        public float getScale() {
            return scale;
        }

        public void setScale(float scale) {
            this.scale = scale;
            if (rootView != null) {
                rootView.setScale(scale);
            }
            postLayout();
        }

        public void gc() {
            GC.Collect();
        }

        /// <summary>
        /// Loads the named layout and makes it this screen's content. The document element may
        /// carry the screen's design size (width, height), title and the enableRealtime,
        /// checkHeight and repaint flags, which go to the OnLayoutParseListener.
        /// </summary>
        public void setContent(string layoutName) {
            XmlDocument doc = context.getResource(layoutName);
            layoutDocument = doc;
            rootView = inflateLayout(doc, null, null);

            XmlAttributeCollection attrs = doc.DocumentElement.Attributes;
            if (layoutParseListener != null) {
                string width = AttributeReader.GetAttribute(attrs, "mpe", "width");
                string height = AttributeReader.GetAttribute(attrs, "mpe", "height");
                if (width != null && height != null) {
                    layoutParseListener.onParseSize(this,
                        AttributeReader.ToPixels(scale, float.Parse(width, System.Globalization.CultureInfo.InvariantCulture)),
                        AttributeReader.ToPixels(scale, float.Parse(height, System.Globalization.CultureInfo.InvariantCulture)),
                        "true".Equals(AttributeReader.GetAttribute(attrs, "mpe", "enableRealtime")),
                        "true".Equals(AttributeReader.GetAttribute(attrs, "mpe", "checkHeight")),
                        "true".Equals(AttributeReader.GetAttribute(attrs, "mpe", "repaint")));
                }
                string title = AttributeReader.GetAttribute(attrs, "mpe", "title");
                if (title != null) {
                    layoutParseListener.onParseTitle(this, title);
                }
            }

            new Thread(doLayout).Start();
            performLayout();
        }

        /// <summary>
        /// Builds the view for element (the document element when null) with the class the
        /// element names, gives it layout params from parent (or generateRootLayoutParams for the
        /// root of the tree), adds it to parent and inflates its child elements into it.
        /// </summary>
        public MPEView inflateLayout(XmlDocument doc, XmlElement element, MPEView parent) {
            if (element == null) {
                element = doc.DocumentElement;
            }
            MPEView view = (MPEView)Activator.CreateInstance(findViewType(element.LocalName), context, element.Attributes, scale);
            if (parent == null) {
                view.setRootViewDelegate(this);
                view.setLayoutParams(generateRootLayoutParams(element.Attributes));
            } else {
                parent.addView(view, parent.generateLayoutParams(element.Attributes));
            }
            foreach (XmlNode child in element.ChildNodes) {
                if (child is XmlElement) {
                    inflateLayout(doc, (XmlElement)child, view);
                }
            }
            return view;
        }

        private static Type findViewType(string name) {
            lock (typeof(MPEViewRoot)) {
                if (viewTypes == null) {
                    viewTypes = new Dictionary<string, Type>();
                    foreach (Type t in typeof(MPEView).Assembly.GetTypes().Where(t => typeof(MPEView).IsAssignableFrom(t) && !t.IsAbstract)) {
                        viewTypes[t.FullName] = t;
                        viewTypes[t.Name] = t;
                    }
                }
            }
            Type type;
            if (!viewTypes.TryGetValue(name, out type)) {
                throw new ArgumentException("unknown view: " + name);
            }
            return type;
        }

        protected virtual MPEView.LayoutParams generateRootLayoutParams(XmlAttributeCollection attrs) {
            return new MPEView.LayoutParams(attrs, scale);
        }

        /// <summary>
        /// Spec for the root of a tree: match_parent fills windowSize exactly, wrap_content may
        /// grow up to it, and a fixed size is used as given.
        /// </summary>
        public static int getRootMeasureSpec(int windowSize, int rootDimension) {
            if (rootDimension == MPEView.LayoutParams.MATCH_PARENT) {
                return MPEView.MeasureSpec.makeMeasureSpec(windowSize, MPEView.MeasureSpec.EXACTLY);
            } else if (rootDimension == MPEView.LayoutParams.WRAP_CONTENT) {
                return MPEView.MeasureSpec.makeMeasureSpec(windowSize, MPEView.MeasureSpec.AT_MOST);
            }
            return MPEView.MeasureSpec.makeMeasureSpec(rootDimension, MPEView.MeasureSpec.EXACTLY);
        }

        /// <summary>
        /// Asks for a layout pass from any thread; the doLayout thread posts it to the UI thread.
        /// </summary>
        public void performLayout() {
            layoutRequested = true;
            layoutEvent.Set();
        }

        /// <summary>
        /// Runs the layout pass now on the UI thread, or queues it there when called elsewhere.
        /// </summary>
        public void postLayout() {
            if (IsDisposed) {
                return;
            }
            if (InvokeRequired) {
                if (IsHandleCreated) {
                    BeginInvoke(new MethodInvoker(postLayout));
                }
                return;
            }
            layoutRequested = false;
            onLayout();
        }

        protected void doLayout() {
            Thread.CurrentThread.IsBackground = true;
            while (!IsDisposed) {
                layoutEvent.WaitOne(200);
                if (layoutRequested && IsHandleCreated && !IsDisposed) {
                    try {
                        BeginInvoke(new MethodInvoker(postLayout));
                    } catch (Exception) {
                    }
                }
            }
        }

        protected override void OnHandleCreated(EventArgs e) {
            base.OnHandleCreated(e);
            postLayout();
        }

        protected override void OnSizeChanged(EventArgs e) {
            base.OnSizeChanged(e);
            performLayout();
        }

        protected virtual void onLayout() {
            if (rootView == null) {
                return;
            }
            MPEView.LayoutParams lp = rootView.getLayoutParams();
            rootView.measure(getRootMeasureSpec(ClientSize.Width, lp.width), getRootMeasureSpec(ClientSize.Height, lp.height));
            rootView.layout(0, 0, rootView.getMeasuredWidth(), rootView.getMeasuredHeight());
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            onPaint(e);
        }

        protected virtual void onPaint(PaintEventArgs e) {
            lock (zOrder) {
                zOrder.Clear();
            }
            if (rootView != null) {
                rootView.onPaint(e);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);
            onMouseMove(e);
        }

        protected override void OnMouseDown(MouseEventArgs e) {
            base.OnMouseDown(e);
            onMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e) {
            base.OnMouseUp(e);
            onMouseUp(e);
        }

        /// <summary>
        /// WinForms raises Click and DoubleClick before MouseUp, so pressedView is still the view
        /// the button went down on.
        /// </summary>
        protected override void OnClick(EventArgs e) {
            base.OnClick(e);
            if (pressedView != null) {
                pressedView.OnClick(e);
            }
        }

        protected override void OnDoubleClick(EventArgs e) {
            base.OnDoubleClick(e);
            if (pressedView != null) {
                pressedView.OnDoubleClick(e);
            }
        }

        private MPEView hitTest(Point location) {
            for (int i = zOrder.Count - 1; i >= 0; i--) {
                MPEView v = zOrder[i];
                if (new Rectangle(v.getAbsoluteLocation(), v.Size).Contains(location) && v.get_interaction() && v.get_enable()) {
                    return v;
                }
            }
            return null;
        }

        protected virtual void onMouseMove(MouseEventArgs e) {
            lock (zOrder) {
                MPEView hit = hitTest(e.Location);
                foreach (MPEView v in zOrder) {
                    if (v == hit) {
                        v.onMouseMove(e);
                    } else {
                        v.releasePressed();
                    }
                }
            }
        }

        protected virtual void onMouseDown(MouseEventArgs e) {
            closeFloatingView();
            lock (zOrder) {
                pressedView = hitTest(e.Location);
                if (pressedView != null) {
                    pressedView.onMouseDown(e);
                }
            }
        }

        protected virtual void onMouseUp(MouseEventArgs e) {
            lock (zOrder) {
                foreach (MPEView v in zOrder) {
                    v.releasePressed();
                }
                if (pressedView != null && pressedView == hitTest(e.Location)) {
                    pressedView.onMouseUp(e);
                }
            }
            pressedView = null;
        }

        public virtual void invalidate(Rectangle rect) {
            Invalidate(rect);
        }

        public void addToZOrder(MPEView view) {
            lock (zOrder) {
                zOrder.Add(view);
            }
        }

        public Graphics getGraphics() {
            return measureGraphics;
        }

        public void addOriginalView(Control control) {
            Controls.Add(control);
            control.BringToFront();
        }

        public void removeOriginalView(Control control) {
            Controls.Remove(control);
        }

        /// <summary>
        /// Closes the dropdowns that combo boxes have laid over the root.
        /// </summary>
        public virtual void closeFloatingView() {
            foreach (Control c in Controls.OfType<MPEComboBox.BorderView>().ToList()) {
                removeOriginalView(c);
            }
        }

        public virtual JObject getClientSize() {
            JObject size = new JObject();
            size["width"] = ClientSize.Width;
            size["height"] = ClientSize.Height;
            return size;
        }

        public virtual MPEView findViewById(string id) {
            return rootView != null ? rootView.findViewById(id) : null;
        }

        public MPEViewRoot getViewRoot() {
            return this;
        }
    }
}
