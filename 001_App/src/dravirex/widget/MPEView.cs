/*
 * Base class of a tree of views that draws itself with System.Drawing and takes its styling from
 * mpe-namespace XML attributes. Every size is held twice: as a design value in a DP field, read
 * from XML or JSON, and as a pixel value made from it by AttributeReader.ToPixels at the current
 * scale; setScale recomputes the pixel values for the whole subtree. Layout runs in two passes.
 * measure walks down with packed MeasureSpec ints and caches its results; layout then places
 * frames top-down, so each view can derive its root-relative position from its parent's. Pressed,
 * selected and enabled state pick a background frame, and clicks and drag/drop run script text
 * through the root delegate that the whole tree shares.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Newtonsoft.Json.Linq;
using App.Controls2;
using AppContext = App.Controls2.AppContext;

namespace dravirex.widget {
    /// <summary>
    /// Each instance owns its children in controls and keeps a back reference in parent. Setters
    /// update state and then request either a repaint (invalidate) or a new layout (requestLayout),
    /// depending on whether the change can affect measured size.
    /// </summary>
    public class MPEView {
        /// <summary>
        /// Only matters for list rows (usingInListView). When true and withoutBackground is false,
        /// onPaint puts the brushOddCell overlay on odd-indexed rows only; in every other list case
        /// each row gets the overlay.
        /// </summary>
        public bool OddOverlay {
            get; set;
        }

        /// <summary>
        /// Packs a size and a mode into one int: the top two bits hold the mode and the low 30 bits
        /// the size. AT_MOST sets the sign bit, so AT_MOST specs are negative ints. Read specs
        /// through getMode and getSize; never compare them numerically.
        /// </summary>
        public static class MeasureSpec {
            public const int MODE_SHIFT = 30;
            public const int MODE_MASK = (0x3 << MODE_SHIFT);

            /// <summary>
            /// UNSPECIFIED is zero, so a spec of 0 means no constraint with size 0, which is the
            /// value setScale puts back into the cached specs.
            /// </summary>
            public const int UNSPECIFIED = (0 << MODE_SHIFT);


            public const int EXACTLY = (1 << MODE_SHIFT);


            public const int AT_MOST = (2 << MODE_SHIFT);

            /// <summary>
            /// Adds the mode instead of OR-ing it, which gives the same bits only while size is
            /// non-negative and fits in the low 30 bits. Example: makeMeasureSpec(200, EXACTLY) is
            /// 200 + 0x40000000, from which getMode returns EXACTLY and getSize returns 200.
            /// </summary>
            public static int makeMeasureSpec(int size, int mode) {
                return size + mode;
            }

            public static int getMode(int measureSpec) {
                return (measureSpec & MODE_MASK);
            }

            public static int getSize(int measureSpec) {
                return (measureSpec & ~MODE_MASK);
            }
        }

        /// <summary>
        /// Visibility states: onPaint draws only VISIBLE views, and measureChildren also skips GONE
        /// views, leaving their previous measurement in place.
        /// </summary>
        public const int VISIBLE = 0;
        public const int INVISIBLE = 1;
        public const int GONE = 2;

        /// <summary>
        /// Multiplier from design units to pixels. Each pixel field below that has a DP twin is
        /// derived as AttributeReader.ToPixels(scale, dp).
        /// </summary>
        protected float scale = 1f;
        protected bool enabled = false;
        protected bool selected = false;

        /// <summary>
        /// Supplies one frame per ViewStatus, either a Color or a Bitmap. onPaint and
        /// applyBackground both ask it for the frame that matches getViewStatus().
        /// </summary>
        protected PadRenderer background = null;
        /// <summary>
        /// Source text of the background, kept so applyColor can reload the frames after the
        /// context's colors change.
        /// </summary>
        protected string backgroundString = null;
        /// <summary>
        /// Nine-patch insets in pixels, used only when the background frame is a Bitmap.
        /// backgroundPatchDP holds the same insets in design units as X=left, Y=top, Z=right,
        /// W=bottom.
        /// </summary>
        protected Padding backgroundPatch = new Padding(0);
        protected Vector4 backgroundPatchDP = new Vector4();

        /// <summary>
        /// Inner spacing in pixels. measureChild subtracts it from the parent spec before a child
        /// is measured. paddingDP holds the design values in the same X/Y/Z/W order.
        /// </summary>
        protected Padding padding = new Padding(0);
        protected Vector4 paddingDP = new Vector4();

        protected string id = "";
        protected object tag = null;
        /// <summary>
        /// Only interactive views register themselves in the root delegate's z-order while
        /// painting. Turning on drag/drop also turns this on.
        /// </summary>
        protected bool interaction = false;

        protected int visibility = VISIBLE;
        /// <summary>
        /// Lower bound used by getSuggestedMinimumWidth/Height, in pixels, with minSizeDP as its
        /// design-unit source.
        /// </summary>
        protected Size minSize = new Size(0, 0);
        protected SizeF minSizeDP = new SizeF(0, 0);

        /// <summary>
        /// Radius in pixels for the rounded background fill. It is used as given, without scale,
        /// and 0 gives a plain rectangle.
        /// </summary>
        protected float borderRadius = 0;
        /// <summary>
        /// Pixel border widths. onPaint draws the lines with the design widths in borderDP, in
        /// X=left, Y=top, Z=right, W=bottom order.
        /// </summary>
        protected Padding border = new Padding(0);
        protected Vector4 borderDP = new Vector4();
        protected System.Drawing.Drawing2D.DashStyle borderStyle = System.Drawing.Drawing2D.DashStyle.Solid;
        protected Color borderColor = Color.Black;
        protected string borderColorString = null;
        /// <summary>
        /// Set from XML. In a list row with OddOverlay on, it moves the row from the odd-rows-only
        /// overlay to the every-row overlay in onPaint.
        /// </summary>
        protected bool withoutBackground = false;
        /// <summary>
        /// Drawing resources created in initialize and released in dispose. The one borderPen
        /// serves all four border sides, so onPaint resets its Width before each line.
        /// </summary>
        protected Pen borderPen = null;
        protected SolidBrush backBrush = null;
        protected SolidBrush brushOddCell = null;

        /// <summary>
        /// Script function names. The handlers build a call to them with the view id, and inside
        /// lists the row index, as string arguments.
        /// </summary>
        protected string onClickScript = null;
        protected string onDoubleClick = null;

        protected string description = null;

        /// <summary>
        /// Frame edges in the parent's coordinates. The Location/Size setters and setFrame keep
        /// them in step with location and size.
        /// </summary>
        protected int left = 0;
        protected int top = 0;
        protected int right = 0;
        protected int bottom = 0;

        /// <summary>
        /// Measure cache: measure() reruns onMeasure only when forceLayout is set or a spec differs
        /// from the last one seen. layoutRequired then makes the next layout() call onLayout even
        /// if the frame did not move.
        /// </summary>
        protected bool forceLayout = false;
        protected int oldWidthMeasureSpec = 0;
        protected int oldHeightMeasureSpec = 0;
        protected bool measuredDimensionSet = false;
        protected int measuredWidth = 0;
        protected int measuredHeight = 0;
        protected bool layoutRequired = false;
        /// <summary>
        /// True from mouse down or move until click, drop or releasePressed. It outranks focus and
        /// selection in getViewStatus.
        /// </summary>
        protected bool pressed = false;

        /// <summary>
        /// List-row state. listIndex is -1 outside lists, and set_listIndex copies it to every
        /// descendant. listDataUpdate is a one-shot flag that performUpdateListData raises and
        /// updateListData consumes.
        /// </summary>
        protected bool usingInListView = false;
        protected int listIndex = -1;
        protected bool listDataUpdate = false;

        /// <summary>
        /// Set through setLayoutParams, which addView calls. The layout_* accessors treat null as
        /// having nothing to read or change.
        /// </summary>
        protected LayoutParams layoutParams = null;

        protected List<MPEView> controls = new List<MPEView>();

        protected AppContext context;

        /// <summary>
        /// Root-level services: running scripts, invalidating, performing layout and z-order
        /// registration. addView passes it down to the newly added child's subtree.
        /// </summary>
        protected MPEViewRootDelegate rootViewDelegate = null;

        /// <summary>
        /// Top-left corner in root coordinates, recomputed in setFrame as the parent's
        /// absoluteLocation plus location. invalidate reports the dirty area from it.
        /// </summary>
        protected Point absoluteLocation = new Point(0, 0);

        public MPEView parent = null;

        protected Point location = new Point(0, 0);

        protected Size size = new Size(0, 0);

        protected OnClickListener clickListener = null;

        public bool isComboComponent = false;
        /// <summary>
        /// Drag/drop switch and script names. Giving onDrag or onDrop in XML also turns
        /// allowDragDrop on.
        /// </summary>
        private bool allowDragDrop = false;
        protected string onDrag = null;
        protected string onDrop = null;
        private string onAllowDrag = null;
        private string onAllowDrop = null;



        /// <summary>
        /// initialize() runs here, before any XML attribute is applied, so every property starts at
        /// its default and the XML constructor overrides only what is present. context is assigned
        /// first because initialize reads a color from it.
        /// </summary>
        public MPEView(AppContext context, float scale) {
            this.context = context;
            this.scale = scale;
            initialize();
        }

        /// <summary>
        /// Reads the attributes in a fixed order. Each shorthand (backgroundPatch, padding,
        /// minSize, border) comes before its per-side attributes, so a side attribute wins.
        /// Example: padding="4,4,4,4" with paddingLeft="8" gives left padding 8 and 4 on the other
        /// sides. Numbers are parsed with the invariant culture, so a decimal point is required. A
        /// failed parse is rethrown as an ArgumentException that names the attribute and its raw
        /// value.
        /// </summary>
        public MPEView(AppContext context, XmlAttributeCollection attrs, float scale) : this(context, scale) {

            string enable = AttributeReader.GetAttribute(attrs, "mpe", "enable");
            if (enable != null) {
                try {
                    set_enable(Boolean.Parse(enable));
                } catch (Exception ex) {
                    throw new ArgumentException("enable: " + enable);
                }
            }

            string select = AttributeReader.GetAttribute(attrs, "mpe", "select");
            if (select != null) {
                try {
                    set_select(Boolean.Parse(select));
                } catch (Exception ex) {
                    throw new ArgumentException("select: " + select);
                }
            }

            // background, visibility, borderStyle and borderColor are not wrapped in try blocks,
            // so whatever their setters throw comes through unchanged.
            string background = AttributeReader.GetAttribute(attrs, "mpe", "background");
            if (background != null) {
                set_background(background);
            }

            string backgroundPatch = AttributeReader.GetAttribute(attrs, "mpe", "backgroundPatch");
            if (backgroundPatch != null) {
                try {
                    set_backgroundPatch(backgroundPatch);
                } catch (Exception ex) {
                    throw new ArgumentException("backgroundPatch: " + backgroundPatch);
                }
            }
            string backgroundPatchLeft = AttributeReader.GetAttribute(attrs, "mpe", "backgroundPatchLeft");
            if (backgroundPatchLeft != null) {
                try {
                    set_backgroundPatchLeft(Single.Parse(backgroundPatchLeft, System.Globalization.CultureInfo.InvariantCulture));
                } catch (Exception ex) {
                    throw new ArgumentException("backgroundPatchLeft: " + backgroundPatchLeft);
                }
            }

            string backgroundPatchTop = AttributeReader.GetAttribute(attrs, "mpe", "backgroundPatchTop");
            if (backgroundPatchTop != null) {
                try {
                    set_backgroundPatchTop(Single.Parse(backgroundPatchTop, System.Globalization.CultureInfo.InvariantCulture));
                } catch (Exception ex) {
                    throw new ArgumentException("backgroundPatchTop: " + backgroundPatchTop);
                }
            }

            string backgroundPatchRight = AttributeReader.GetAttribute(attrs, "mpe", "backgroundPatchRight");
            if (backgroundPatchRight != null) {
                try {
                    set_backgroundPatchRight(Single.Parse(backgroundPatchRight, System.Globalization.CultureInfo.InvariantCulture));
                } catch (Exception ex) {
                    throw new ArgumentException("backgroundPatchRight: " + backgroundPatchRight);
                }
            }

            string backgroundPatchBottom = AttributeReader.GetAttribute(attrs, "mpe", "backgroundPatchBottom");
            if (backgroundPatchBottom != null) {
                try {
                    set_backgroundPatchBottom(Single.Parse(backgroundPatchBottom, System.Globalization.CultureInfo.InvariantCulture));
                } catch (Exception ex) {
                    throw new ArgumentException("backgroundPatchBottom: " + backgroundPatchBottom);
                }
            }

            string padding = AttributeReader.GetAttribute(attrs, "mpe", "padding");
            if (padding != null) {
                try {
                    set_padding(padding);
                } catch (Exception ex) {
                    throw new ArgumentException("padding: " + padding);
                }
            }

            string paddingLeft = AttributeReader.GetAttribute(attrs, "mpe", "paddingLeft");
            if (paddingLeft != null) {
                try {
                    set_paddingLeft(Single.Parse(paddingLeft, System.Globalization.CultureInfo.InvariantCulture));
                } catch (Exception ex) {
                    throw new ArgumentException("paddingLeft: " + paddingLeft);
                }
            }

            string paddingTop = AttributeReader.GetAttribute(attrs, "mpe", "paddingTop");
            if (paddingTop != null) {
                try {
                    set_paddingTop(Single.Parse(paddingTop, System.Globalization.CultureInfo.InvariantCulture));
                } catch (Exception ex) {
                    throw new ArgumentException("paddingTop: " + paddingTop);
                }
            }

            string paddingRight = AttributeReader.GetAttribute(attrs, "mpe", "paddingRight");
            if (paddingRight != null) {
                try {
                    set_paddingRight(Single.Parse(paddingRight, System.Globalization.CultureInfo.InvariantCulture));
                } catch (Exception ex) {
                    throw new ArgumentException("paddingRight: " + paddingRight);
                }
            }

            string paddingBottom = AttributeReader.GetAttribute(attrs, "mpe", "paddingBottom");
            if (paddingBottom != null) {
                try {
                    set_paddingBottom(Single.Parse(paddingBottom, System.Globalization.CultureInfo.InvariantCulture));
                } catch (Exception ex) {
                    throw new ArgumentException("paddingBottom: " + paddingBottom);
                }
            }

            // id and tag are assigned even when the attribute is absent. They then take the null
            // that the other checks in this constructor treat as missing, replacing the empty id
            // set in initialize.
            id = AttributeReader.GetAttribute(attrs, "mpe", "id");
            tag = AttributeReader.GetAttribute(attrs, "mpe", "tag");

            string interaction = AttributeReader.GetAttribute(attrs, "mpe", "interaction");
            if (interaction != null) {

                try {
                    set_interaction(Boolean.Parse(interaction));
                } catch (Exception ex) {
                    throw new ArgumentException("interaction: " + interaction);
                }
            }

            string visibility = AttributeReader.GetAttribute(attrs, "mpe", "visibility");
            if (visibility != null) {
                set_visibility(visibility);
            }

            string minSize = AttributeReader.GetAttribute(attrs, "mpe", "minSize");
            if (minSize != null) {
                try {
                    set_minSize(minSize);
                } catch (Exception ex) {
                    throw new ArgumentException("minSize: " + minSize);
                }
            }
            string minWidth = AttributeReader.GetAttribute(attrs, "mpe", "minWidth");
            if (minWidth != null) {
                try {
                    set_minWidth(Single.Parse(minWidth, System.Globalization.CultureInfo.InvariantCulture));
                } catch (Exception ex) {
                    throw new ArgumentException("minWidth: " + minWidth);
                }
            }

            string minHeight = AttributeReader.GetAttribute(attrs, "mpe", "minHeight");
            if (minHeight != null) {
                try {
                    set_minHeight(Single.Parse(minHeight, System.Globalization.CultureInfo.InvariantCulture));
                } catch (Exception ex) {
                    throw new ArgumentException("minHeight: " + minHeight);
                }
            }

            string border = AttributeReader.GetAttribute(attrs, "mpe", "border");
            if (border != null) {
                try {
                    set_border(border);
                } catch (Exception ex) {
                    throw new ArgumentException("border: " + border);
                }
            }

            string borderLeft = AttributeReader.GetAttribute(attrs, "mpe", "borderLeft");
            if (borderLeft != null) {
                try {
                    set_borderLeft(Single.Parse(borderLeft, System.Globalization.CultureInfo.InvariantCulture));
                } catch (Exception ex) {
                    throw new ArgumentException("borderLeft: " + borderLeft);
                }
            }

            string borderTop = AttributeReader.GetAttribute(attrs, "mpe", "borderTop");
            if (borderTop != null) {
                try {
                    set_borderTop(Single.Parse(borderTop, System.Globalization.CultureInfo.InvariantCulture));
                } catch (Exception ex) {
                    throw new ArgumentException("borderTop: " + borderTop);
                }
            }

            string borderRight = AttributeReader.GetAttribute(attrs, "mpe", "borderRight");
            if (borderRight != null) {
                try {
                    set_borderRight(Single.Parse(borderRight, System.Globalization.CultureInfo.InvariantCulture));
                } catch (Exception ex) {
                    throw new ArgumentException("borderRight: " + borderRight);
                }
            }

            string borderBottom = AttributeReader.GetAttribute(attrs, "mpe", "borderBottom");
            if (borderBottom != null) {
                try {
                    set_borderBottom(Single.Parse(borderBottom, System.Globalization.CultureInfo.InvariantCulture));
                } catch (Exception ex) {
                    throw new ArgumentException("borderBottom: " + borderBottom);
                }
            }

            string borderStyle = AttributeReader.GetAttribute(attrs, "mpe", "borderStyle");
            if (borderStyle != null) {
                set_borderStyle(borderStyle);
            }

            string borderColor = AttributeReader.GetAttribute(attrs, "mpe", "borderColor");
            if (borderColor != null) {
                set_borderColor(borderColor);
            }

            string borderRadius = AttributeReader.GetAttribute(attrs, "mpe", "borderRadius");
            if (borderRadius != null) {
                try {
                    set_borderRadius(Single.Parse(borderRadius, System.Globalization.CultureInfo.InvariantCulture));
                } catch (Exception ex) {
                    throw new ArgumentException("borderRadius: " + borderRadius);
                }
            }

            string onClick = AttributeReader.GetAttribute(attrs, "mpe", "onClick");
            if (onClick != null) {
                set_onClick(onClick);
            }

            string onDoubleClick = AttributeReader.GetAttribute(attrs, "mpe", "onDoubleClick");
            if (onDoubleClick != null) {
                set_onDoubleClick(onDoubleClick);
            }

            string description = AttributeReader.GetAttribute(attrs, "mpe", "description");
            if (description != null) {
                set_description(description);
            }

            // A drag or drop script also turns on allowDragDrop, which sets interaction so the
            // view registers in the z-order while painting. onAllowDrag and onAllowDrop alone do
            // neither.
            string onDrag = AttributeReader.GetAttribute(attrs, "mpe", "onDrag");
            if (onDrag != null) {
                set_onDrag(onDrag);
                set_allowDragDrop(true);
            }
            string onDrop = AttributeReader.GetAttribute(attrs, "mpe", "onDrop");
            if (onDrop != null) {
                set_onDrop(onDrop);
                set_allowDragDrop(true);
            }

            string onAllowDrag = AttributeReader.GetAttribute(attrs, "mpe", "onAllowDrag");
            if (onAllowDrag != null) {
                set_onAllowDrag(onAllowDrag);
            }

            string onAllowDrop = AttributeReader.GetAttribute(attrs, "mpe", "onAllowDrop");
            if (onAllowDrop != null) {
                set_onAllowDrop(onAllowDrop);
            }

            string withoutBackground = AttributeReader.GetAttribute(attrs, "mpe", "withoutBackground");
            if (withoutBackground != null) {
                try {
                    set_withoutBackground(withoutBackground);
                } catch (Exception ex) {
                    throw new ArgumentException("withoutBackground: " + withoutBackground);
                }
            }


        }

        /// <summary>
        /// Disposes the children first, then this view's pen and brushes. With disposing false
        /// nothing is released. Each resource is nulled after disposal, so a second call skips it.
        /// </summary>
        public virtual void dispose(Boolean disposing) {
            if (disposing) {
                foreach (MPEView view in controls) {
                    view.dispose(disposing);
                }
            }
            if (disposing && (borderPen != null)) {
                borderPen.Dispose();
                borderPen = null;
            }
            if (disposing && (backBrush != null)) {
                backBrush.Dispose();
                backBrush = null;
            }
            if (disposing && (brushOddCell != null)) {
                brushOddCell.Dispose();
                brushOddCell = null;
            }
        }

        protected virtual void initialize() {
            OddOverlay = false;

            enabled = true;
            selected = false;

            backgroundString = "#00000000";
            background = new PadRenderer(Color.Transparent);

            backgroundPatch = new Padding(0);
            backgroundPatchDP = new Vector4();

            padding = new Padding(0);
            paddingDP = new Vector4();

            id = "";
            tag = null;
            interaction = false;

            visibility = VISIBLE;
            minSize = new Size(0, 0);
            minSizeDP = new SizeF(0, 0);

            border = new Padding(0);
            borderDP = new Vector4();
            borderStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            borderColor = Color.Black;

            borderPen = new Pen(borderColor);
            borderPen.DashStyle = borderStyle;

            backBrush = new SolidBrush(Color.Transparent);

            brushOddCell = new SolidBrush(context.GetColor("@cell_overlay_odd"));
        }
        /// <summary>
        /// Only one listener is kept. OnClick and OnDoubleClick notify it before running any
        /// script.
        /// </summary>
        public void setOnClickListener(OnClickListener listener) {
            clickListener = listener;
        }

        public AppContext getContext() {
            return context;
        }

        /// <summary>
        /// Any move over an enabled view marks it pressed. The guard makes applyViewStatus and its
        /// repaint run only on the first move, not on every move event.
        /// </summary>
        public virtual void onMouseMove(MouseEventArgs e) {
            if (enabled) {
                if (!pressed) {
                    pressed = true;
                    applyViewStatus();
                }
            }
        }

        /// <summary>
        /// Unlike onMouseMove, this reapplies the status on every call, even when the view is
        /// already pressed.
        /// </summary>
        public virtual void onMouseDown(MouseEventArgs e) {
            if (enabled) {
                pressed = true;
                applyViewStatus();
            }
        }

        /// <summary>
        /// Clears pressed and restores the background for the new status. It does nothing when the
        /// view is disabled or not pressed.
        /// </summary>
        public void releasePressed() {
            if (enabled) {
                if (pressed) {
                    pressed = false;
                    applyViewStatus();
                }
            }
        }

        public virtual void onMouseUp(MouseEventArgs e) {
        }

        /// <summary>
        /// Runs the listener, then the script, then clears pressed. Outside lists the script
        /// receives only the id; inside lists it also receives the row. Example: onClick="buy", id
        /// "btn" and listIndex 3 produce buy("btn","3"), with the index passed as a quoted string.
        /// </summary>
        public virtual void OnClick(EventArgs e) {
            if (clickListener != null) {
                clickListener.onClickView(this);
            }

            if (onClickScript != null) {
                if (listIndex == -1) {
                    executeScript(onClickScript + "(\"" + get_id() + "\")");
                } else {
                    executeScript(onClickScript + "(\"" + get_id() + "\",\"" + listIndex + "\")");
                }
            }
            pressed = false;
            applyViewStatus();
        }

        /// <summary>
        /// Builds the script call the same way as OnClick, but leaves pressed as it is.
        /// </summary>
        public virtual void OnDoubleClick(EventArgs e) {
            if (clickListener != null) {
                clickListener.onDoubleClickView(this);
            }

            if (onDoubleClick != null) {
                if (listIndex == -1) {
                    executeScript(onDoubleClick + "(\"" + get_id() + "\")");
                } else {
                    executeScript(onDoubleClick + "(\"" + get_id() + "\",\"" + listIndex + "\")");
                }
            }
        }

        /// <summary>
        /// Does nothing when no root delegate is attached, so scripts on detached views are
        /// silently skipped.
        /// </summary>
        protected void executeScript(string script) {
            if (rootViewDelegate != null) {
                rootViewDelegate.executeScript(script);
            }
        }

        public Point getAbsoluteLocation() {
            return absoluteLocation;
        }

        /// <summary>
        /// Sets only the back reference. addView also passes on the delegate and requests layout.
        /// </summary>
        public void setParent(MPEView parent) {
            this.parent = parent;
        }

        /// <summary>
        /// Pushes the delegate down the whole subtree. An override must keep this recursion so that
        /// children attached later can still reach the root.
        /// </summary>
        public virtual void setRootViewDelegate(MPEViewRootDelegate rootViewDelegate) {
            this.rootViewDelegate = rootViewDelegate;
            foreach (MPEView view in controls) {
                view.setRootViewDelegate(rootViewDelegate);
            }
        }

        public virtual MPEViewRootDelegate getRootViewDelegate() {
            return rootViewDelegate;
        }

        /// <summary>
        /// Paint order: register for z-order if interactive, move the origin to this view's
        /// location, clip to its bounds, draw itself, draw the children, draw any list-row overlay,
        /// then remove the clip and undo the translation. Children therefore paint relative to this
        /// view, and the translation must be undone exactly or siblings painted afterwards are
        /// shifted. Zero-sized or non-VISIBLE views return early, so none of their children are
        /// painted.
        /// </summary>
        public void onPaint(PaintEventArgs e) {
            if ((size.Width == 0) || (size.Height == 0)) {
                return;
            } else {
                if (visibility != VISIBLE) {
                    return;
                }

                lock (e) {
                    if (rootViewDelegate != null && interaction) {
                        rootViewDelegate.addToZOrder(this);
                    }
                }

                e.Graphics.TranslateTransform(location.X, location.Y);

                Rectangle rect = new Rectangle();
                rect.X = 0;
                rect.Y = 0;
                rect.Width = size.Width;
                rect.Height = size.Height;
                // The rectangle starts at 0,0 because the transform has already moved the origin
                // to this view's corner.
                e.Graphics.SetClip(rect);

                onPaint(e.Graphics);

                foreach (MPEView view in controls) {
                    view.onPaint(e);
                }

                // The overlay goes on top of the children and stops one pixel short of the bottom
                // edge. With OddOverlay on and withoutBackground off, only rows 1, 3, 5 and so on
                // are covered. Otherwise, including when withoutBackground is set, every row is
                // covered.
                if (usingInListView) {
                    if (OddOverlay == true && withoutBackground == false) {
                        if (listIndex > 0 && listIndex % 2 == 1) {
                            e.Graphics.FillRectangle(brushOddCell, 0, 0, size.Width, size.Height - 1);
                        }
                    } else {
                        e.Graphics.FillRectangle(brushOddCell, 0, 0, size.Width, size.Height - 1);
                    }
                }

                e.Graphics.ResetClip();
                e.Graphics.TranslateTransform(-location.X, -location.Y);
            }
        }

        /// <summary>
        /// Builds a closed path of four quarter-circle arcs, each inside a square of side 2*d,
        /// starting at the top left and going clockwise; d of 0 gives a plain rectangle. The right
        /// and bottom arc squares end 4 pixels inside the rectangle's right and bottom edges.
        /// Example: b = 0,0,100,40 and d = 5 put the squares at x 0 and 86 and at y 0 and 26. The
        /// caller disposes the path.
        /// </summary>
        System.Drawing.Drawing2D.GraphicsPath createRoundedPath(Rectangle b, int d) {

            int e = d * 2;
            Size g = new Size(e, e);
            Rectangle h = new Rectangle(b.Location, g);
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();

            if (d == 0) {
                path.AddRectangle(b);
                return path;
            }

            // top left arc  
            path.AddArc(h, 180, 90);

            // top right arc  
            h.X = b.Right - e - 4;
            path.AddArc(h, 270, 90);

            // bottom right arc  
            h.Y = b.Bottom - e - 4;
            path.AddArc(h, 0, 90);

            // bottom left arc 
            h.X = b.Left;
            path.AddArc(h, 90, 90);

            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Draws in local coordinates. A Bitmap frame is stretched over the whole view as a
        /// nine-patch using backgroundPatch. A Color frame is filled with backBrush, whose color
        /// applyBackground keeps equal to the frame, unless the color is fully transparent; the
        /// fill is rounded when borderRadius is non-zero. Borders are drawn last so they sit on top
        /// of the fill.
        /// </summary>
        protected virtual void onPaint(Graphics g) {
            if (background != null) {
                Object value = background.GetFrame(getViewStatus());
                if (value is Bitmap) { // drawable
                    Bitmap b = (Bitmap)value;
                    Rectangle r = new Rectangle();
                    r.X = 0;
                    r.Y = 0;
                    r.Width = size.Width;
                    r.Height = size.Height;
                    AttributeReader.DrawNinePatch(g, b, r, backgroundPatchDP, backgroundPatch);
                } else if (value is Color) { // color
                    if (((Color)value).A != 0) {
                        if (borderRadius != 0) {
                            Rectangle rect = new Rectangle(0, 0, size.Width, size.Height);
                            using (System.Drawing.Drawing2D.GraphicsPath gp = createRoundedPath(rect, (int)borderRadius)) {
                                g.FillPath(backBrush, gp);
                            }
                        } else
                            g.FillRectangle(backBrush, 0, 0, size.Width, size.Height);
                    }
                }
            }

            // Each side uses its design width from borderDP as the pen width. The right and bottom
            // lines sit at size minus 1 so they stay inside the clip.
            if (borderDP.X > 0) {
                borderPen.Width = borderDP.X;
                g.DrawLine(borderPen, 0, 0, 0, size.Height);
            }
            if (borderDP.Y > 0) {
                borderPen.Width = borderDP.Y;
                g.DrawLine(borderPen, 0, 0, size.Width, 0);
            }
            if (borderDP.Z > 0) {
                borderPen.Width = borderDP.Z;
                g.DrawLine(borderPen, size.Width - 1, 0, size.Width - 1, size.Height);
            }
            if (borderDP.W > 0) {
                borderPen.Width = borderDP.W;
                g.DrawLine(borderPen, 0, size.Height - 1, size.Width, size.Height - 1);
            }
        }

        public Pen getBorderPen() {
            return borderPen;
        }

        /// <summary>
        /// Set by the owner of list rows. It turns on the row overlay in onPaint.
        /// </summary>
        public bool getUsingInListView() {
            return usingInListView;
        }

        public void setUsingInListView(bool usingInListView) {
            this.usingInListView = usingInListView;
        }

        public int get_listIndex() {
            return listIndex;
        }

        /// <summary>
        /// Double overload for script callers. The cast truncates toward zero, so 2.9 becomes row
        /// 2.
        /// </summary>
        public void set_listIndex(double listIndex) {
            set_listIndex((int)listIndex);
        }

        /// <summary>
        /// Copies the index to every descendant, so nested controls in a row report the same row in
        /// their scripts.
        /// </summary>
        public void set_listIndex(int listIndex) {
            this.listIndex = listIndex;

            foreach (MPEView view in controls) {
                view.set_listIndex(listIndex);
            }
        }

        /// <summary>
        /// Returns whether performUpdateListData was called since the last check and clears the
        /// flag, so each request is seen exactly once.
        /// </summary>
        public bool updateListData() {
            Boolean oldValue = listDataUpdate;
            listDataUpdate = false;
            return oldValue;
        }

        public void performUpdateListData() {
            listDataUpdate = true;
        }

        /// <summary>
        /// One rectangle reused by every invalidate call. It holds this view's bounds in root
        /// coordinates, taken from absoluteLocation and size.
        /// </summary>
        Rectangle invalidateRect = new Rectangle();
        public void invalidate() {
            if (rootViewDelegate != null) {
                invalidateRect.X = absoluteLocation.X;
                invalidateRect.Y = absoluteLocation.Y;
                invalidateRect.Width = size.Width;
                invalidateRect.Height = size.Height;
                rootViewDelegate.invalidate(invalidateRect);
            }
        }

        /// <summary>
        /// Sets forceLayout on this view and every ancestor so their next measure reruns. Only the
        /// root, which has no parent, asks the delegate for a layout pass. If the root has no
        /// delegate, the flags stay set until the next measure and layout.
        /// </summary>
        public void requestLayout() {
            forceLayout = true;

            if (parent != null) {
                parent.requestLayout();
            } else {
                if (rootViewDelegate != null) {
                    rootViewDelegate.performLayout();
                }
            }
        }

        /// <summary>
        /// Marks only this view; it neither walks up the tree nor starts a layout pass.
        /// </summary>
        public void doForceLayout() {
            forceLayout = true;
        }

        public bool isLayoutRequested() {
            return forceLayout;
        }

        protected virtual void onLayout(bool changed, int left, int top, int right, int bottom) { }

        /// <summary>
        /// Returns true when any edge moved or when the root-relative position changed. The second
        /// test matters because moving a parent shifts children whose local frame stays the same.
        /// absoluteLocation is recomputed on every call from the parent's, so the parent must be
        /// placed first.
        /// </summary>
        protected virtual bool setFrame(int left, int top, int right, int bottom) {
            bool changed = false;

            if ((this.left != left) || (this.right != right) || (this.top != top) || (this.bottom != bottom)) {
                changed = true;

                int oldWidth = this.right - this.left;
                int oldHeight = this.bottom - this.top;

                this.left = left;
                this.right = right;
                this.top = top;
                this.bottom = bottom;

                int width = this.right - this.left;
                int height = this.bottom - this.top;

                if (width != oldWidth || height != oldHeight) {
                    onSizeChanged(width, height, oldWidth, oldHeight);
                }

                this.Location = new Point(left, top);
                this.Size = new Size(width, height);
            }

            int oldX = this.absoluteLocation.X;
            int oldY = this.absoluteLocation.Y;

            if (parent != null) {
                this.absoluteLocation.X = this.parent.absoluteLocation.X + this.location.X;
                this.absoluteLocation.Y = this.parent.absoluteLocation.Y + this.location.Y;
            } else {
                this.absoluteLocation = this.location;
            }

            if ((this.absoluteLocation.X != oldX) || (this.absoluteLocation.Y != oldY)) {
                changed = true;
            }

            return changed;
        }

        /// <summary>
        /// Searches depth-first: this view, then its children in the order they were added. The
        /// first match wins when ids repeat. The Equals call is made on the argument, so a null id
        /// throws.
        /// </summary>
        public virtual MPEView findViewById(string id) {
            if (id.Equals(this.id)) {
                return this;
            } else {
                foreach (MPEView view in controls) {
                    MPEView v = view.findViewById(id);
                    if (v != null) {
                        return v;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The setter updates left and top but not right and bottom. Set Size afterwards, as
        /// setFrame does, to bring right and bottom back in step.
        /// </summary>
        public Point Location {
            get {
                return location;
            }
            set {
                location = value;
                left = location.X;
                top = location.Y;
            }
        }

        /// <summary>
        /// The setter derives right and bottom from the current left and top, so it must come after
        /// Location when both change.
        /// </summary>
        public Size Size {
            get {
                return size;
            }
            set {
                size = value;
                right = left + size.Width;
                bottom = top + size.Height;
            }
        }

        public Size getMinSize() {
            return minSize;
        }

        /// <summary>
        /// Calls onLayout when the frame changed or the last measure produced new sizes, then
        /// clears forceLayout. A subclass places its children from onLayout by calling their layout
        /// in turn.
        /// </summary>
        public void layout(int l, int t, int r, int b) {
            bool changed = setFrame(l, t, r, b);
            if (changed || layoutRequired) {
                onLayout(changed, l, t, r, b);
                layoutRequired = false;
            }

            forceLayout = false;
        }

        protected virtual void onSizeChanged(int w, int h, int oldw, int oldh) { }

        /// <summary>
        /// Stores the specs even when onMeasure is skipped. measuredDimensionSet is cleared before
        /// onMeasure runs, and setMeasuredDimension sets it again.
        /// </summary>
        public virtual void measure(int widthMeasureSpec, int heightMeasureSpec) {
            if ((forceLayout) || (widthMeasureSpec != oldWidthMeasureSpec) || (heightMeasureSpec != oldHeightMeasureSpec)) {
                measuredDimensionSet = false;
                onMeasure(widthMeasureSpec, heightMeasureSpec);
                layoutRequired = true;
            }

            oldWidthMeasureSpec = widthMeasureSpec;
            oldHeightMeasureSpec = heightMeasureSpec;
        }

        /// <summary>
        /// Gives every non-GONE child the same parent specs, less this view's padding.
        /// </summary>
        protected void measureChildren(int widthMeasureSpec, int heightMeasureSpec) {
            foreach (MPEView view in controls) {
                if (view.visibility != GONE) {
                    measureChild(view, widthMeasureSpec, heightMeasureSpec);
                }
            }
        }

        /// <summary>
        /// Builds the child's specs from its own layout params and this view's padding, then
        /// measures it.
        /// </summary>
        protected void measureChild(MPEView child, int parentWidthMeasureSpec, int parentHeightMeasureSpec) {
            LayoutParams lp = child.getLayoutParams();

            int childWidthMeasureSpec = getChildMeasureSpec(parentWidthMeasureSpec, padding.Left + padding.Right, lp.width);
            int childHeightMeasureSpec = getChildMeasureSpec(parentHeightMeasureSpec, padding.Top + padding.Bottom, lp.height);

            child.measure(childWidthMeasureSpec, childHeightMeasureSpec);
        }

        /// <summary>
        /// Also subtracts the child's margins and the space siblings have already used. The cast
        /// throws for a child whose params are not MarginLayoutParams.
        /// </summary>
        protected void measureChildWithMargins(MPEView child, int parentWidthMeasureSpec, int widthUsed, int parentHeightMeasureSpec, int heightUsed) {
            MarginLayoutParams lp = (MarginLayoutParams)child.getLayoutParams();

            int childWidthMeasureSpec = getChildMeasureSpec(parentWidthMeasureSpec, padding.Left + padding.Right + lp.margin.Left + lp.margin.Right + widthUsed, lp.width);
            int childHeightMeasureSpec = getChildMeasureSpec(parentHeightMeasureSpec, padding.Top + padding.Bottom + lp.margin.Top + lp.margin.Bottom + heightUsed, lp.height);

            child.measure(childWidthMeasureSpec, childHeightMeasureSpec);
        }

        /// <summary>
        /// Combines the parent's constraint with the size the child asks for. The space available
        /// is the parent size less padding, never below 0. Example with a parent spec of EXACTLY
        /// 300 and padding 20: a child asking for 100 gets EXACTLY 100, MATCH_PARENT gets EXACTLY
        /// 280 and WRAP_CONTENT gets AT_MOST 280. A fixed child size is honoured even when it is
        /// larger than the space. Any other negative childDimension, or an unknown mode, ends as
        /// size 0 with mode 0, which is UNSPECIFIED.
        /// </summary>
        public static int getChildMeasureSpec(int spec, int padding, int childDimension) {
            int specMode = MeasureSpec.getMode(spec);
            int specSize = MeasureSpec.getSize(spec);

            int size = Math.Max(0, specSize - padding);

            int resultSize = 0;
            int resultMode = 0;

            switch (specMode) {
                // Parent has imposed an exact size on us
                case MeasureSpec.EXACTLY:
                    if (childDimension >= 0) {
                        resultSize = childDimension;
                        resultMode = MeasureSpec.EXACTLY;
                    } else if (childDimension == LayoutParams.MATCH_PARENT) {
                        // Child wants to be our size. So be it.
                        resultSize = size;
                        resultMode = MeasureSpec.EXACTLY;
                    } else if (childDimension == LayoutParams.WRAP_CONTENT) {
                        // Child wants to determine its own size. It can't be
                        // bigger than us.
                        resultSize = size;
                        resultMode = MeasureSpec.AT_MOST;
                    }
                    break;

                // Parent has imposed a maximum size on us
                case MeasureSpec.AT_MOST:
                    if (childDimension >= 0) {
                        // Child wants a specific size... so be it
                        resultSize = childDimension;
                        resultMode = MeasureSpec.EXACTLY;
                    } else if (childDimension == LayoutParams.MATCH_PARENT) {
                        // Child wants to be our size, but our size is not fixed.
                        // Constrain child to not be bigger than us.
                        resultSize = size;
                        resultMode = MeasureSpec.AT_MOST;
                    } else if (childDimension == LayoutParams.WRAP_CONTENT) {
                        // Child wants to determine its own size. It can't be
                        // bigger than us.
                        resultSize = size;
                        resultMode = MeasureSpec.AT_MOST;
                    }
                    break;

                // Parent asked to see how big we want to be
                case MeasureSpec.UNSPECIFIED:
                    // Here the available size is ignored, so MATCH_PARENT cannot fill anything and
                    // is treated exactly like WRAP_CONTENT.
                    if (childDimension >= 0) {
                        // Child wants a specific size... let him have it
                        resultSize = childDimension;
                        resultMode = MeasureSpec.EXACTLY;
                    } else if (childDimension == LayoutParams.MATCH_PARENT) {
                        // Child wants to be our size... we don't care how big.
                        resultSize = 0;
                        resultMode = MeasureSpec.UNSPECIFIED;
                    } else if (childDimension == LayoutParams.WRAP_CONTENT) {
                        // Child wants to determine its own size. We don't know
                        resultSize = 0;
                        resultMode = MeasureSpec.UNSPECIFIED;
                    }
                    break;
            }
            return MeasureSpec.makeMeasureSpec(resultSize, resultMode);
        }

        /// <summary>
        /// The default takes the whole spec size for EXACTLY and AT_MOST, and the suggested minimum
        /// only when unconstrained. A view that wraps its content has to override this.
        /// </summary>
        protected virtual void onMeasure(int widthMeasureSpec, int heightMeasureSpec) {
            setMeasuredDimension(getDefaultSize(getSuggestedMinimumWidth(), widthMeasureSpec),
                    getDefaultSize(getSuggestedMinimumHeight(), heightMeasureSpec));
        }

        /// <summary>
        /// Example: a minimum of 50 under AT_MOST 300 gives 300, not 50. Under UNSPECIFIED it gives
        /// 50.
        /// </summary>
        public static int getDefaultSize(int size, int measureSpec) {
            int result = size;
            int specMode = MeasureSpec.getMode(measureSpec);
            int specSize = MeasureSpec.getSize(measureSpec);

            switch (specMode) {
                case MeasureSpec.UNSPECIFIED:
                    result = size;
                    break;
                case MeasureSpec.AT_MOST:
                case MeasureSpec.EXACTLY:
                    result = specSize;
                    break;
            }
            return result;
        }

        /// <summary>
        /// The larger of minSize.Width and the background's minimum width, scaled and rounded to
        /// pixels. Example: minSize width 10 and a background minimum of 12 at scale 1.5 give 18.
        /// </summary>
        protected virtual int getSuggestedMinimumWidth() {
            int suggestedMinWidth = minSize.Width;

            if (background != null) {
                int bgTranslationX = (int)Math.Round(background.GetMinWidth() * scale);
                if (suggestedMinWidth < bgTranslationX) {
                    suggestedMinWidth = bgTranslationX;
                }
            }
            return suggestedMinWidth;
        }

        /// <summary>
        /// Same rule as the width, using minSize.Height and the background's minimum height.
        /// </summary>
        protected virtual int getSuggestedMinimumHeight() {
            int suggestedMinHeight = minSize.Height;

            if (background != null) {
                int bgTranslationY = (int)Math.Round(background.GetMinHeight() * scale);
                if (suggestedMinHeight < bgTranslationY) {
                    suggestedMinHeight = bgTranslationY;
                }
            }
            return suggestedMinHeight;
        }

        public int getMeasuredWidth() {
            return measuredWidth;
        }

        public int getMeasuredHeight() {
            return measuredHeight;
        }

        /// <summary>
        /// Every onMeasure override must end by calling this. Parents read the result through
        /// getMeasuredWidth/Height when laying out.
        /// </summary>
        protected void setMeasuredDimension(int measuredWidth, int measuredHeight) {
            this.measuredWidth = measuredWidth;
            this.measuredHeight = measuredHeight;

            this.measuredDimensionSet = true;
        }

        /// <summary>
        /// Unlike getDefaultSize, AT_MOST takes the smaller of the wanted size and the available
        /// size. Example: wanting 120 gives 100 under AT_MOST 100 and 120 under AT_MOST 300, while
        /// EXACTLY 300 always gives 300.
        /// </summary>
        public static int resolveSize(int size, int measureSpec) {
            int result = size;
            int specMode = MeasureSpec.getMode(measureSpec);
            int specSize = MeasureSpec.getSize(measureSpec);

            switch (specMode) {
                case MeasureSpec.UNSPECIFIED:
                    result = size;
                    break;
                case MeasureSpec.AT_MOST:
                    result = Math.Min(size, specSize);
                    break;
                case MeasureSpec.EXACTLY:
                    result = specSize;
                    break;
            }
            return result;
        }



        /// <summary>
        /// Requested width and height in pixels, or MATCH_PARENT (-1) or WRAP_CONTENT (-2).
        /// widthString and heightString keep the text the values came from, so setScale can parse
        /// it again at a new scale.
        /// </summary>
        public class LayoutParams {
            public const int MATCH_PARENT = -1;
            public const int WRAP_CONTENT = -2;

            public int width;
            public int height;

            public string widthString;
            public string heightString;

            public float scale;

            /// <summary>
            /// Builds the text form from the given numbers: the two special constants become their
            /// keywords and any other value becomes its decimal digits.
            /// </summary>
            public LayoutParams(int width, int height, float scale) {
                this.width = width;
                if (this.width == MATCH_PARENT) {
                    this.widthString = "match_parent";
                } else if (this.width == WRAP_CONTENT) {
                    this.widthString = "wrap_content";
                } else {
                    this.widthString = "" + this.width;
                }

                this.height = height;
                if (this.height == MATCH_PARENT) {
                    this.heightString = "match_parent";
                } else if (this.height == WRAP_CONTENT) {
                    this.heightString = "wrap_content";
                } else {
                    this.heightString = "" + this.height;
                }
                this.scale = scale;
            }

            /// <summary>
            /// Reads layout_width and layout_height. A missing attribute leaves that dimension at 0
            /// with a null string.
            /// </summary>
            public LayoutParams(XmlAttributeCollection attrs, float scale) {
                this.scale = scale;
                string layout_width = AttributeReader.GetAttribute(attrs, "mpe", "layout_width");
                if (layout_width != null) {
                    set_layout_width(layout_width);
                }

                string layout_height = AttributeReader.GetAttribute(attrs, "mpe", "layout_height");
                if (layout_height != null) {
                    set_layout_height(layout_height);
                }

                string radius = AttributeReader.GetAttribute(attrs, "mpe", "radius");
                if (radius != null) {
                    set_radius(radius);
                }
            }

            /// <summary>
            /// The text is stored before parsing, so it is kept even when the parse fails and an
            /// ArgumentException is thrown.
            /// </summary>
            public void set_layout_width(string layout_width) {
                try {
                    this.widthString = layout_width;
                    this.width = parseLayoutSize(layout_width, scale);
                } catch (Exception ex) {
                    throw new ArgumentException("layout_width: " + layout_width);
                }
            }

            public void set_layout_height(string layout_height) {
                try {
                    this.heightString = layout_height;
                    this.height = parseLayoutSize(layout_height, scale);
                } catch (Exception ex) {
                    throw new ArgumentException("layout_height: " + layout_height);
                }
            }

            public void set_radius(string radius) {
            }

            /// <summary>
            /// The keywords are matched exactly and case-sensitively. Any other text must be a
            /// design-unit number, which is converted with ToPixels. Example: "match_parent" gives
            /// -1 and "40" gives ToPixels(scale, 40).
            /// </summary>
            public static int parseLayoutSize(string layout_size, float scale) {
                if ("match_parent".Equals(layout_size)) {
                    return MATCH_PARENT;
                } else if ("wrap_content".Equals(layout_size)) {
                    return WRAP_CONTENT;
                } else {
                    return AttributeReader.ToPixels(scale, Single.Parse(layout_size, System.Globalization.CultureInfo.InvariantCulture));
                }
            }

            /// <summary>
            /// Parses both stored strings again at the new scale, so the pixel values keep tracking
            /// the original design units.
            /// </summary>
            public virtual void setScale(float scale) {
                this.scale = scale;

                if (this.widthString != null) {
                    set_layout_width(this.widthString);
                }
                if (this.heightString != null) {
                    set_layout_height(this.heightString);
                }
            }
        }

        /// <summary>
        /// Adds outer margins, kept in pixels in margin and in design units in marginDP (X=left,
        /// Y=top, Z=right, W=bottom), just as the view keeps its padding.
        /// </summary>
        public class MarginLayoutParams : LayoutParams {
            public Padding margin = new Padding(0);
            public Vector4 marginDP = new Vector4();

            public MarginLayoutParams(int width, int height, float scale) : base(width, height, scale) {
            }

            /// <summary>
            /// Reads the layout_margin shorthand first and the per-side attributes after it, so a
            /// side attribute overrides the shorthand.
            /// </summary>
            public MarginLayoutParams(XmlAttributeCollection attrs, float scale) : base(attrs, scale) {
                string layout_margin = AttributeReader.GetAttribute(attrs, "mpe", "layout_margin");
                if (layout_margin != null) {
                    try {
                        set_layout_margin(layout_margin);
                    } catch (Exception ex) {
                        throw new ArgumentException("layout_margin: " + layout_margin);
                    }
                }

                string layout_marginLeft = AttributeReader.GetAttribute(attrs, "mpe", "layout_marginLeft");
                if (layout_marginLeft != null) {
                    try {
                        set_layout_marginLeft(Single.Parse(layout_marginLeft, System.Globalization.CultureInfo.InvariantCulture));
                    } catch (Exception ex) {
                        throw new ArgumentException("layout_marginLeft: " + layout_marginLeft);
                    }
                }

                string layout_marginTop = AttributeReader.GetAttribute(attrs, "mpe", "layout_marginTop");
                if (layout_marginTop != null) {
                    try {
                        set_layout_marginTop(Single.Parse(layout_marginTop, System.Globalization.CultureInfo.InvariantCulture));
                    } catch (Exception ex) {
                        throw new ArgumentException("layout_marginTop: " + layout_marginTop);
                    }
                }

                string layout_marginRight = AttributeReader.GetAttribute(attrs, "mpe", "layout_marginRight");
                if (layout_marginRight != null) {
                    try {
                        set_layout_marginRight(Single.Parse(layout_marginRight, System.Globalization.CultureInfo.InvariantCulture));
                    } catch (Exception ex) {
                        throw new ArgumentException("layout_marginRight: " + layout_marginRight);
                    }
                }

                string layout_marginBottom = AttributeReader.GetAttribute(attrs, "mpe", "layout_marginBottom");
                if (layout_marginBottom != null) {
                    try {
                        set_layout_marginBottom(Single.Parse(layout_marginBottom, System.Globalization.CultureInfo.InvariantCulture));
                    } catch (Exception ex) {
                        throw new ArgumentException("layout_marginBottom: " + layout_marginBottom);
                    }
                }
            }

            public void set_layout_marginLeft(float left) {
                marginDP.X = left;
                this.margin.Left = AttributeReader.ToPixels(scale, left);
            }

            public void set_layout_marginTop(float top) {
                marginDP.Y = top;
                this.margin.Top = AttributeReader.ToPixels(scale, top);
            }

            public void set_layout_marginRight(float right) {
                marginDP.Z = right;
                this.margin.Right = AttributeReader.ToPixels(scale, right);
            }

            public void set_layout_marginBottom(float bottom) {
                marginDP.W = bottom;
                this.margin.Bottom = AttributeReader.ToPixels(scale, bottom);
            }

            /// <summary>
            /// Expects four comma-separated numbers in left, top, right, bottom order, for example
            /// "2, 4, 2, 4". Spaces around each value are trimmed. Fewer than four values throw
            /// IndexOutOfRangeException, and extra values are ignored.
            /// </summary>
            public void set_layout_margin(string margin) {
                string[] values = margin.Split(',');
                float left = Single.Parse(values[0].Trim(), System.Globalization.CultureInfo.InvariantCulture);
                float top = Single.Parse(values[1].Trim(), System.Globalization.CultureInfo.InvariantCulture);
                float right = Single.Parse(values[2].Trim(), System.Globalization.CultureInfo.InvariantCulture);
                float bottom = Single.Parse(values[3].Trim(), System.Globalization.CultureInfo.InvariantCulture);

                set_layout_margin(left, top, right, bottom);
            }

            public void set_layout_margin(float left, float top, float right, float bottom) {
                marginDP.X = left;
                marginDP.Y = top;
                marginDP.Z = right;
                marginDP.W = bottom;
                this.margin.Left = AttributeReader.ToPixels(scale, left);
                this.margin.Top = AttributeReader.ToPixels(scale, top);
                this.margin.Right = AttributeReader.ToPixels(scale, right);
                this.margin.Bottom = AttributeReader.ToPixels(scale, bottom);
            }

            /// <summary>
            /// The base call rescales width and height from their strings, and the margins are then
            /// recomputed from marginDP.
            /// </summary>
            public override void setScale(float scale) {
                base.setScale(scale);
                set_layout_margin(marginDP.X, marginDP.Y, marginDP.Z, marginDP.W);
            }
        }


        /// <summary>
        /// Both dimensions are WRAP_CONTENT. The params type a view returns decides whether the
        /// margin, gravity and weight accessors have any effect for its children.
        /// </summary>
        public virtual LayoutParams generateDefaultLayoutParams() {
            return new LayoutParams(LayoutParams.WRAP_CONTENT, LayoutParams.WRAP_CONTENT, scale);
        }

        public virtual LayoutParams generateLayoutParams(XmlAttributeCollection attrs) {
            return new LayoutParams(attrs, scale);
        }

        /// <summary>
        /// width and height are pixel values or the MATCH_PARENT/WRAP_CONTENT constants. They
        /// replace the defaults before the child is added.
        /// </summary>
        public virtual void addView(MPEView child, int width, int height) {
            LayoutParams lp = generateDefaultLayoutParams();
            lp.width = width;
            lp.height = height;
            LayoutParams text = new LayoutParams(width, height, scale);
            lp.widthString = text.widthString;
            lp.heightString = text.heightString;
            addView(child, lp);
        }

        /// <summary>
        /// The child's params are set while it has no parent yet, so its own layout request does
        /// not reach this view. It is then linked and given this tree's delegate, and this view
        /// requests layout last so the new child is measured on the next pass. Children paint and
        /// are searched in the order they were added.
        /// </summary>
        public virtual void addView(MPEView child, LayoutParams param) {
            child.setLayoutParams(param);
            child.parent = this;
            child.setRootViewDelegate(rootViewDelegate);
            controls.Add(child);
            requestLayout();
        }

        /// <summary>
        /// Detaches the view by clearing its parent and delegate, then requests layout. The view is
        /// not disposed, so its pen and brushes stay with the caller.
        /// </summary>
        public virtual void removeView(MPEView view) {
            controls.Remove(view);
            view.parent = null;
            view.rootViewDelegate = null;
            requestLayout();
        }

        /// <summary>
        /// Detaches every child the same way removeView does, then empties the list and requests a
        /// single layout.
        /// </summary>
        public void removeAllViews() {
            foreach (MPEView view in controls) {
                view.parent = null;
                view.rootViewDelegate = null;
            }
            controls.Clear();
            requestLayout();
        }

        /// <summary>
        /// Returns the live list. Adding through it skips the parent, delegate and layout setup
        /// that addView does.
        /// </summary>
        public List<MPEView> getControls() {
            return controls;
        }

        protected virtual bool getFocused() { return false; }
        /// <summary>
        /// Priority order: disabled, then pressed, then focused (always false unless a subclass
        /// overrides getFocused), then selected, else normal. A disabled view therefore never shows
        /// as pressed.
        /// </summary>
        protected virtual ViewStatus getViewStatus() {
            if (!enabled) {
                return ViewStatus.DISABLE;
            } else if (pressed) {
                return ViewStatus.PRESSED;
            } else if (getFocused()) {
                return ViewStatus.FOCUSED;
            } else if (selected) {
                return ViewStatus.SELECTED;
            }
            return ViewStatus.NORMAL;
        }

        /// <summary>
        /// Runs on every enable, select and press change. Overrides can restyle more than the
        /// background.
        /// </summary>
        protected virtual void applyViewStatus() {
            applyBackground();
        }

        /// <summary>
        /// Keeps backBrush equal to the frame color for the current status, so onPaint can fill
        /// with it directly. A Bitmap frame makes the brush transparent because the nine-patch is
        /// drawn instead. A repaint is requested afterwards.
        /// </summary>
        protected virtual void applyBackground() {
            if (background != null) {
                Object value = background.GetFrame(getViewStatus());
                if (value is Color) {  // color
                    backBrush.Color = (Color)value;
                } else if (value is Bitmap) { // drawable
                    backBrush.Color = Color.Transparent;
                }
                invalidate();
            }
        }

        public int getVisibility() {
            return visibility;
        }

        public LayoutParams getLayoutParams() {
            return layoutParams;
        }

        /// <summary>
        /// Replacing the params always requests layout, since the requested size may have changed.
        /// </summary>
        public void setLayoutParams(LayoutParams param) {
            layoutParams = param;
            requestLayout();
        }

        public float getScale() {
            return scale;
        }

        /// <summary>
        /// Clears the frame and measure caches so the next pass measures and places everything from
        /// scratch. It then recomputes padding, minimum size, borders and the layout params from
        /// their design values and recurses into the children. It does not request layout itself.
        /// </summary>
        public virtual void setScale(float scale) {
            this.scale = scale;

            this.left = 0;
            this.top = 0;
            this.right = 0;
            this.bottom = 0;
            this.oldWidthMeasureSpec = 0;
            this.oldHeightMeasureSpec = 0;
            this.measuredWidth = 0;
            this.measuredHeight = 0;
            this.forceLayout = false;
            this.measuredDimensionSet = false;
            this.layoutRequired = false;

            this.padding.Left = AttributeReader.ToPixels(scale, this.paddingDP.X);
            this.padding.Top = AttributeReader.ToPixels(scale, this.paddingDP.Y);
            this.padding.Right = AttributeReader.ToPixels(scale, this.paddingDP.Z);
            this.padding.Bottom = AttributeReader.ToPixels(scale, this.paddingDP.W);

            this.minSize = new Size(AttributeReader.ToPixels(scale, this.minSizeDP.Width), AttributeReader.ToPixels(scale, this.minSizeDP.Height));

            this.backgroundPatch.Left = AttributeReader.ToPixels(scale, this.backgroundPatchDP.X);
            this.backgroundPatch.Top = AttributeReader.ToPixels(scale, this.backgroundPatchDP.Y);
            this.backgroundPatch.Right = AttributeReader.ToPixels(scale, this.backgroundPatchDP.Z);
            this.backgroundPatch.Bottom = AttributeReader.ToPixels(scale, this.backgroundPatchDP.W);

            LayoutParams lp = getLayoutParams();

            this.border.Left = AttributeReader.ToPixels(scale, this.borderDP.X);
            this.border.Top = AttributeReader.ToPixels(scale, this.borderDP.Y);
            this.border.Right = AttributeReader.ToPixels(scale, this.borderDP.Z);
            this.border.Bottom = AttributeReader.ToPixels(scale, this.borderDP.W);

            if (lp != null) {
                lp.setScale(scale);
            }

            foreach (MPEView view in controls) {
                view.setScale(scale);
            }
        }

        /// <summary>
        /// Captures the view's style and its layout params as text and scalar values under fixed
        /// keys. set_JSONObject reads the same keys back.
        /// </summary>
        public virtual JObject get_JSONObject() {
            JObject json = new JObject();
            AttributeReader.PutValue(json, "enable", get_enable());
            AttributeReader.PutValue(json, "select", get_select());
            AttributeReader.PutValue(json, "background", get_background());
            AttributeReader.PutValue(json, "padding", get_padding());
            AttributeReader.PutValue(json, "id", get_id());
            AttributeReader.PutValue(json, "tag", get_tag());
            AttributeReader.PutValue(json, "interaction", get_interaction());
            AttributeReader.PutValue(json, "visibility", get_visibility());
            AttributeReader.PutValue(json, "minSize", get_minSize());
            AttributeReader.PutValue(json, "border", get_border());
            AttributeReader.PutValue(json, "borderStyle", get_borderStyle());
            AttributeReader.PutValue(json, "borderColor", get_borderColor());

            AttributeReader.PutValue(json, "layout_width", get_layout_width());
            AttributeReader.PutValue(json, "layout_height", get_layout_height());
            AttributeReader.PutValue(json, "layout_margin", get_layout_margin());
            AttributeReader.PutValue(json, "layout_gravity", get_layout_gravity());
            AttributeReader.PutValue(json, "layout_weight", get_layout_weight());
            return json;
        }

        /// <summary>
        /// Each key is read with the view's current value passed as the fallback to GetValue. Every
        /// setter here may repaint or request layout, and the layout_* setters change nothing when
        /// the view has no params or a params type without that field.
        /// </summary>
        public virtual void set_JSONObject(JObject json) {
            set_enable(AttributeReader.GetValue(json, "enable", get_enable()));
            set_select(AttributeReader.GetValue(json, "select", get_select()));
            set_background(AttributeReader.GetValue(json, "background", get_background()));
            set_padding(AttributeReader.GetValue(json, "padding", get_padding()));
            set_id(AttributeReader.GetValue(json, "id", get_id()));
            set_tag(AttributeReader.GetValue(json, "tag", get_tag()));
            set_interaction(AttributeReader.GetValue(json, "interaction", get_interaction()));
            set_visibility(AttributeReader.GetValue(json, "visibility", get_visibility()));
            set_minSize(AttributeReader.GetValue(json, "minSize", get_minSize()));
            set_border(AttributeReader.GetValue(json, "border", get_border()));
            set_borderStyle(AttributeReader.GetValue(json, "borderStyle", get_borderStyle()));
            set_borderColor(AttributeReader.GetValue(json, "borderColor", get_borderColor()));

            set_layout_width(AttributeReader.GetValue(json, "layout_width", get_layout_width()));
            set_layout_height(AttributeReader.GetValue(json, "layout_height", get_layout_height()));
            set_layout_margin(AttributeReader.GetValue(json, "layout_margin", get_layout_margin()));
            set_layout_gravity(AttributeReader.GetValue(json, "layout_gravity", get_layout_gravity()));
            set_layout_weight(AttributeReader.GetValue(json, "layout_weight", get_layout_weight()));
        }

        public bool get_enable() {
            return enabled;
        }

        /// <summary>
        /// Refreshes the background for the new status, since a disabled view uses the DISABLE
        /// frame.
        /// </summary>
        public virtual void set_enable(Boolean enable) {
            enabled = enable;

            applyViewStatus();
        }

        public bool get_select() {
            return selected;
        }

        /// <summary>
        /// Selection only matters when the view is enabled, not pressed and not focused; see
        /// getViewStatus.
        /// </summary>
        public void set_select(Boolean select) {
            selected = select;

            applyViewStatus();
        }

        public string get_background() {
            return backgroundString;
        }

        /// <summary>
        /// Reloads the frames into the existing renderer instead of replacing it, then applies the
        /// frame for the current status at once.
        /// </summary>
        public virtual void set_background(string background) {
            backgroundString = background;

            if (this.background == null) {
                this.background = new PadRenderer(context, background);
            } else {
                this.background.LoadFrames(context, background);
            }

            applyBackground();
        }

        public float get_backgroundPatchLeft() {
            return backgroundPatchDP.X;
        }

        /// <summary>
        /// The patch setters only store values. They neither repaint nor request layout, so a
        /// change shows on the next paint.
        /// </summary>
        public virtual void set_backgroundPatchLeft(float left) {
            backgroundPatchDP.X = left;
            this.backgroundPatch.Left = AttributeReader.ToPixels(scale, left);
        }

        public float get_backgroundPatchTop() {
            return backgroundPatchDP.Y;
        }
        /// <summary>
        /// Accepts what Boolean.Parse takes, "true" or "false" in any letter case. Anything else
        /// throws FormatException, which the XML constructor turns into an ArgumentException.
        /// </summary>
        public virtual void set_withoutBackground(string withoutBackground) {
            this.withoutBackground = Boolean.Parse(withoutBackground);
        }
        public Boolean get_withoutBackground() {
            return withoutBackground;
        }
        public virtual void set_backgroundPatchTop(float top) {
            backgroundPatchDP.Y = top;
            this.backgroundPatch.Top = AttributeReader.ToPixels(scale, top);
        }

        public float get_backgroundPatchRight() {
            return backgroundPatchDP.Z;
        }

        public virtual void set_backgroundPatchRight(float right) {
            backgroundPatchDP.Z = right;
            this.backgroundPatch.Right = AttributeReader.ToPixels(scale, right);
        }

        public float get_backgroundPatchBottom() {
            return backgroundPatchDP.W;
        }

        public virtual void set_backgroundPatchBottom(float bottom) {
            backgroundPatchDP.W = bottom;
            this.backgroundPatch.Bottom = AttributeReader.ToPixels(scale, bottom);
        }

        public string get_backgroundPatch() {
            return backgroundPatchDP.ToString();
        }

        /// <summary>
        /// Uses the same four-value, comma-separated format as the margin strings, in left, top,
        /// right, bottom order.
        /// </summary>
        public void set_backgroundPatch(string backgroundPatch) {
            string[] values = backgroundPatch.Split(',');
            float left = Single.Parse(values[0].Trim(), System.Globalization.CultureInfo.InvariantCulture);
            float top = Single.Parse(values[1].Trim(), System.Globalization.CultureInfo.InvariantCulture);
            float right = Single.Parse(values[2].Trim(), System.Globalization.CultureInfo.InvariantCulture);
            float bottom = Single.Parse(values[3].Trim(), System.Globalization.CultureInfo.InvariantCulture);

            set_backgroundPatch(left, top, right, bottom);
        }

        public virtual void set_backgroundPatch(float left, float top, float right, float bottom) {
            this.backgroundPatchDP.X = left;
            this.backgroundPatchDP.Y = top;
            this.backgroundPatchDP.Z = right;
            this.backgroundPatchDP.W = bottom;
            this.backgroundPatch.Left = AttributeReader.ToPixels(scale, left);
            this.backgroundPatch.Top = AttributeReader.ToPixels(scale, top);
            this.backgroundPatch.Right = AttributeReader.ToPixels(scale, right);
            this.backgroundPatch.Bottom = AttributeReader.ToPixels(scale, bottom);
        }

        public float get_paddingLeft() {
            return paddingDP.X;
        }

        /// <summary>
        /// Padding changes the space left for children, so every padding setter requests layout.
        /// </summary>
        public virtual void set_paddingLeft(float left) {
            paddingDP.X = left;
            this.padding.Left = AttributeReader.ToPixels(scale, left);
            requestLayout();
        }

        public float get_paddingTop() {
            return paddingDP.Y;
        }

        public virtual void set_paddingTop(float top) {
            paddingDP.Y = top;
            this.padding.Top = AttributeReader.ToPixels(scale, top);
            requestLayout();
        }

        public float get_paddingRight() {
            return paddingDP.Z;
        }

        public virtual void set_paddingRight(float right) {
            paddingDP.Z = right;
            this.padding.Right = AttributeReader.ToPixels(scale, right);
            requestLayout();
        }

        public float get_paddingBottom() {
            return paddingDP.W;
        }

        public virtual void set_paddingBottom(float bottom) {
            paddingDP.W = bottom;
            this.padding.Bottom = AttributeReader.ToPixels(scale, bottom);
            requestLayout();
        }

        public string get_padding() {
            return paddingDP.ToString();
        }

        /// <summary>
        /// Example: "4,8,4,8" gives 4 on the left and right and 8 on the top and bottom in design
        /// units, each converted to pixels at the current scale.
        /// </summary>
        public void set_padding(string padding) {
            string[] values = padding.Split(',');
            float left = Single.Parse(values[0].Trim(), System.Globalization.CultureInfo.InvariantCulture);
            float top = Single.Parse(values[1].Trim(), System.Globalization.CultureInfo.InvariantCulture);
            float right = Single.Parse(values[2].Trim(), System.Globalization.CultureInfo.InvariantCulture);
            float bottom = Single.Parse(values[3].Trim(), System.Globalization.CultureInfo.InvariantCulture);

            set_padding(left, top, right, bottom);
        }

        public virtual void set_padding(float left, float top, float right, float bottom) {
            this.paddingDP.X = left;
            this.paddingDP.Y = top;
            this.paddingDP.Z = right;
            this.paddingDP.W = bottom;
            this.padding.Left = AttributeReader.ToPixels(scale, left);
            this.padding.Top = AttributeReader.ToPixels(scale, top);
            this.padding.Right = AttributeReader.ToPixels(scale, right);
            this.padding.Bottom = AttributeReader.ToPixels(scale, bottom);
            requestLayout();
        }

        public string get_id() {
            return id;
        }

        public void set_id(string id) {
            this.id = id;
        }

        /// <summary>
        /// The tag is stored as a string by XML and set_tag. A null tag stays null instead of
        /// becoming text.
        /// </summary>
        public string get_tag() {
            if (tag == null) {
                return null;
            }
            return tag.ToString();
        }

        public void set_tag(string tag) {
            this.tag = tag;
        }

        public bool get_interaction() {
            return interaction;
        }

        public void set_interaction(bool interaction) {
            this.interaction = interaction;
        }

        /// <summary>
        /// Maps the stored constant back to the keyword set_visibility accepts. An unknown value
        /// reads as "visible".
        /// </summary>
        public string get_visibility() {
            switch (visibility) {
                case VISIBLE:
                    return "visible";
                case INVISIBLE:
                    return "invisible";
                case GONE:
                    return "gone";
            }
            return "visible";
        }

        /// <summary>
        /// Pushes visibility down to the descendants. A child that is not VISIBLE itself always
        /// gets false; otherwise it inherits the value passed in. The base class only recurses, so
        /// an override must call the base to keep reaching its children.
        /// </summary>
        protected virtual void nativeControlVisible(Boolean visible) {
            foreach (MPEView view in controls) {
                if (view.visibility != VISIBLE) {
                    view.nativeControlVisible(false);
                } else {
                    view.nativeControlVisible(visible);
                }
            }
        }

        /// <summary>
        /// Checks the keyword first, so an unknown value throws before anything changes. Work
        /// happens only when the value differs from the current one, so setting the same keyword
        /// again neither touches native controls nor requests layout.
        /// </summary>
        public virtual void set_visibility(string visibility) {

            int t = VISIBLE;
            if ("visible".Equals(visibility)) {
                t = VISIBLE;
            } else if ("invisible".Equals(visibility)) {
                t = INVISIBLE;
            } else if ("gone".Equals(visibility)) {
                t = GONE;
            } else {
                throw new ArgumentException("visibility: " + visibility);
            }

            if (this.visibility != t) {
                if ("visible".Equals(visibility)) {
                    this.visibility = VISIBLE;
                    nativeControlVisible(true);
                } else if ("invisible".Equals(visibility)) {
                    this.visibility = INVISIBLE;
                    nativeControlVisible(false);
                } else if ("gone".Equals(visibility)) {
                    this.visibility = GONE;
                    nativeControlVisible(false);
                }
                requestLayout();
            }
        }

        /// <summary>
        /// Same as set_visibility without the layout request, for use when layout is requested
        /// separately.
        /// </summary>
        public virtual void set_visibilityNoLayout(string visibility) {

            int t = VISIBLE;
            if ("visible".Equals(visibility)) {
                t = VISIBLE;
            } else if ("invisible".Equals(visibility)) {
                t = INVISIBLE;
            } else if ("gone".Equals(visibility)) {
                t = GONE;
            } else {
                throw new ArgumentException("visibility: " + visibility);
            }

            if (this.visibility != t) {
                if ("visible".Equals(visibility)) {
                    this.visibility = VISIBLE;
                    nativeControlVisible(true);
                } else if ("invisible".Equals(visibility)) {
                    this.visibility = INVISIBLE;
                    nativeControlVisible(false);
                } else if ("gone".Equals(visibility)) {
                    this.visibility = GONE;
                    nativeControlVisible(false);
                }
            }
        }

        public float get_minWidth() {
            return minSizeDP.Width;
        }

        /// <summary>
        /// Changes only the width of minSize and keeps its current pixel height; set_minHeight does
        /// the reverse.
        /// </summary>
        public void set_minWidth(float width) {
            this.minSizeDP.Width = width;
            this.minSize = new Size(AttributeReader.ToPixels(scale, width), this.minSize.Height);
            requestLayout();
        }

        public float get_minHeight() {
            return minSizeDP.Height;
        }

        public void set_minHeight(float height) {
            this.minSizeDP.Height = height;
            this.minSize = new Size(this.minSize.Width, AttributeReader.ToPixels(scale, height));
            requestLayout();
        }

        public string get_minSize() {
            return minSizeDP.Width + "," + minSizeDP.Height;
        }

        /// <summary>
        /// Both design values are converted at the current scale, then a layout pass is requested
        /// because the minimum feeds into measuring.
        /// </summary>
        public void set_minSize(float width, float height) {
            this.minSizeDP.Width = width;
            this.minSizeDP.Height = height;
            this.minSize = new Size(AttributeReader.ToPixels(scale, width), AttributeReader.ToPixels(scale, height));
            requestLayout();
        }

        /// <summary>
        /// Takes two comma-separated numbers, width then height, for example "80,24".
        /// </summary>
        public void set_minSize(string minSize) {
            string[] values = minSize.Split(',');
            float width = Single.Parse(values[0].Trim(), System.Globalization.CultureInfo.InvariantCulture);
            float height = Single.Parse(values[1].Trim(), System.Globalization.CultureInfo.InvariantCulture);

            set_minSize(width, height);
        }

        public float get_borderLeft() {
            return borderDP.X;
        }

        /// <summary>
        /// Border changes only request a repaint: the lines are drawn inside the existing bounds
        /// and do not affect measuring.
        /// </summary>
        public void set_borderLeft(float left) {
            borderDP.X = left;
            this.border.Left = AttributeReader.ToPixels(scale, left);
            invalidate();
        }

        public float get_borderTop() {
            return borderDP.Y;
        }

        public void set_borderTop(float top) {
            borderDP.Y = top;
            this.border.Top = AttributeReader.ToPixels(scale, top);
            invalidate();
        }

        public float get_borderRight() {
            return borderDP.Z;
        }

        public void set_borderRight(float right) {
            borderDP.Z = right;
            this.border.Right = AttributeReader.ToPixels(scale, right);
            invalidate();
        }

        public float get_borderBottom() {
            return borderDP.W;
        }

        public void set_borderBottom(float bottom) {
            borderDP.W = bottom;
            this.border.Bottom = AttributeReader.ToPixels(scale, bottom);
            invalidate();
        }

        public string get_border() {
            return borderDP.ToString();
        }

        /// <summary>
        /// Uses the same four-value format as padding, in left, top, right, bottom order.
        /// </summary>
        public void set_border(string border) {
            string[] values = border.Split(',');
            float left = Single.Parse(values[0].Trim(), System.Globalization.CultureInfo.InvariantCulture);
            float top = Single.Parse(values[1].Trim(), System.Globalization.CultureInfo.InvariantCulture);
            float right = Single.Parse(values[2].Trim(), System.Globalization.CultureInfo.InvariantCulture);
            float bottom = Single.Parse(values[3].Trim(), System.Globalization.CultureInfo.InvariantCulture);

            set_border(left, top, right, bottom);
        }

        public void set_border(float left, float top, float right, float bottom) {
            borderDP.X = left;
            borderDP.Y = top;
            borderDP.Z = right;
            borderDP.W = bottom;
            this.border.Left = AttributeReader.ToPixels(scale, left);
            this.border.Top = AttributeReader.ToPixels(scale, top);
            this.border.Right = AttributeReader.ToPixels(scale, right);
            this.border.Bottom = AttributeReader.ToPixels(scale, bottom);
            invalidate();
        }

        /// <summary>
        /// Returns the keyword set_borderStyle accepts, so the style round-trips through JSON. Any
        /// other DashStyle reads as "soild".
        /// </summary>
        public string get_borderStyle() {
            switch (borderStyle) {
                case System.Drawing.Drawing2D.DashStyle.Solid:
                    return "soild";
                case System.Drawing.Drawing2D.DashStyle.Dash:
                    return "dash";
                case System.Drawing.Drawing2D.DashStyle.DashDot:
                    return "dashdot";
                case System.Drawing.Drawing2D.DashStyle.DashDotDot:
                    return "dashdotdot";
                case System.Drawing.Drawing2D.DashStyle.Dot:
                    return "dot";
            }
            return "soild";
        }

        /// <summary>
        /// The accepted keywords are soild, dash, dashdot, dashdotdot and dot, matched
        /// case-sensitively. Anything else throws ArgumentException before the pen is touched. The
        /// pen is updated at once because onPaint draws with it directly.
        /// </summary>
        public void set_borderStyle(string borderStyle) {
            if ("soild".Equals(borderStyle)) {
                this.borderStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            } else if ("dash".Equals(borderStyle)) {
                this.borderStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            } else if ("dashdot".Equals(borderStyle)) {
                this.borderStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
            } else if ("dashdotdot".Equals(borderStyle)) {
                this.borderStyle = System.Drawing.Drawing2D.DashStyle.DashDotDot;
            } else if ("dot".Equals(borderStyle)) {
                this.borderStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            } else {
                throw new ArgumentException("borderStyle: " + borderStyle);
            }

            this.borderPen.Color = this.borderColor;
            this.borderPen.DashStyle = this.borderStyle;
            invalidate();
        }

        public string get_borderColor() {
            return borderColorString;
        }

        /// <summary>
        /// Resolves the text through the context and keeps the text, so applyColor can resolve it
        /// again later.
        /// </summary>
        public virtual void set_borderColor(string borderColor) {
            this.borderColorString = borderColor;
            this.borderColor = context.GetColor(borderColor);
            borderPen.Color = this.borderColor;
            borderPen.DashStyle = this.borderStyle;
            invalidate();
        }

        public float get_borderRadius() {
            return borderRadius;
        }

        /// <summary>
        /// Stores the radius in pixels as given and only requests a repaint; createRoundedPath
        /// turns it into the fill shape.
        /// </summary>
        public void set_borderRadius(float borderRadius) {
            this.borderRadius = borderRadius;
            invalidate();
        }

        public string get_onClick() {
            return onClickScript;
        }

        public void set_onClick(string onClick) {
            this.onClickScript = onClick;
        }

        public string get_onDoubleClick() {
            return onDoubleClick;
        }

        public void set_onDoubleClick(string onDoubleClick) {
            this.onDoubleClick = onDoubleClick;
        }

        public string get_description() {
            return description;
        }

        public void set_description(string description) {
            this.description = description;
        }

        /// <summary>
        /// Returns the stored text rather than the pixel value, so a keyword or a design-unit
        /// number round-trips. Returns null when the view has no params.
        /// </summary>
        public string get_layout_width() {
            LayoutParams lp = getLayoutParams();
            if (lp != null) {
                return lp.widthString;
            }
            return null;
        }

        /// <summary>
        /// Does nothing until the view has layout params, that is, before addView or
        /// setLayoutParams.
        /// </summary>
        public void set_layout_width(string layout_width) {
            LayoutParams lp = getLayoutParams();
            if (lp != null) {
                lp.set_layout_width(layout_width);
                requestLayout();
            }
        }

        public string get_layout_height() {
            LayoutParams lp = getLayoutParams();
            if (lp != null) {
                return lp.heightString;
            }
            return null;
        }

        public void set_layout_height(string layout_height) {
            LayoutParams lp = getLayoutParams();
            if (lp != null) {
                lp.set_layout_height(layout_height);
                requestLayout();
            }
        }

        /// <summary>
        /// The margin accessors work only when the params are MarginLayoutParams. Otherwise the
        /// getters return 0, and the setters do nothing and skip the layout request.
        /// </summary>
        public float get_layout_marginLeft() {
            LayoutParams lp = getLayoutParams();
            if (lp != null) {
                if (lp is MarginLayoutParams) {
                    return ((MarginLayoutParams)lp).marginDP.X;
                }
            }
            return 0;
        }

        public void set_layout_marginLeft(float left) {

            LayoutParams lp = getLayoutParams();
            if (lp != null) {
                if (lp is MarginLayoutParams) {
                    ((MarginLayoutParams)lp).set_layout_marginLeft(left);
                    requestLayout();
                }
            }
        }

        public float get_layout_marginTop() {
            LayoutParams lp = getLayoutParams();
            if (lp != null) {
                if (lp is MarginLayoutParams) {
                    return ((MarginLayoutParams)lp).marginDP.Y;
                }
            }
            return 0;
        }

        public void set_layout_marginTop(float top) {
            LayoutParams lp = getLayoutParams();
            if (lp != null) {
                if (lp is MarginLayoutParams) {
                    ((MarginLayoutParams)lp).set_layout_marginTop(top);
                    requestLayout();
                }
            }
        }

        public float get_layout_marginRight() {
            LayoutParams lp = getLayoutParams();
            if (lp != null) {
                if (lp is MarginLayoutParams) {
                    return ((MarginLayoutParams)lp).marginDP.Z;
                }
            }
            return 0;
        }

        public void set_layout_marginRight(float right) {
            LayoutParams lp = getLayoutParams();
            if (lp != null) {
                if (lp is MarginLayoutParams) {
                    ((MarginLayoutParams)lp).set_layout_marginRight(right);
                    requestLayout();
                }
            }
        }

        public float get_layout_marginBottom() {
            LayoutParams lp = getLayoutParams();
            if (lp != null) {
                if (lp is MarginLayoutParams) {
                    return ((MarginLayoutParams)lp).marginDP.W;
                }
            }
            return 0;
        }

        public void set_layout_marginBottom(float bottom) {
            LayoutParams lp = getLayoutParams();
            if (lp != null) {
                if (lp is MarginLayoutParams) {
                    ((MarginLayoutParams)lp).set_layout_marginBottom(bottom);
                    requestLayout();
                }
            }
        }

        /// <summary>
        /// Joins the four design values with commas in the order set_layout_margin reads them.
        /// Returns null when the params carry no margins.
        /// </summary>
        public string get_layout_margin() {
            LayoutParams lp = getLayoutParams();
            if (lp != null) {
                if (lp is MarginLayoutParams) {
                    return ((MarginLayoutParams)lp).marginDP.X + ","
                            + ((MarginLayoutParams)lp).marginDP.Y + ","
                            + ((MarginLayoutParams)lp).marginDP.Z + ","
                            + ((MarginLayoutParams)lp).marginDP.W;
                }
            }
            return null;
        }

        public void set_layout_margin(string layout_margin) {
            LayoutParams lp = getLayoutParams();
            if (lp != null) {
                if (lp is MarginLayoutParams) {
                    ((MarginLayoutParams)lp).set_layout_margin(layout_margin);
                    requestLayout();
                }
            }
        }

        public void set_layout_margin(float left, float top, float right, float bottom) {
            LayoutParams lp = getLayoutParams();
            if (lp != null) {
                if (lp is MarginLayoutParams) {
                    ((MarginLayoutParams)lp).set_layout_margin(left, top, right, bottom);
                    requestLayout();
                }
            }
        }

        /// <summary>
        /// Gravity lives on the frame-layout and linear-layout params types. For any other params
        /// this returns null.
        /// </summary>
        public string get_layout_gravity() {
            LayoutParams lp = getLayoutParams();

            if ((lp != null) && (lp is MPEFrameLayout.FrameLayoutParams)) {
                return AttributeReader.GravityToString(((MPEFrameLayout.FrameLayoutParams)lp).gravity);
            }

            if ((lp != null) && (lp is MPELinearLayout.LinearLayoutParams)) {
                return AttributeReader.GravityToString(((MPELinearLayout.LinearLayoutParams)lp).gravity);
            }
            return null;
        }

        /// <summary>
        /// The value is parsed for whichever of the two params types matches. With neither type, it
        /// is ignored.
        /// </summary>
        public void set_layout_gravity(string layout_gravity) {

            LayoutParams lp = getLayoutParams();
            if ((lp != null) && (lp is MPEFrameLayout.FrameLayoutParams)) {
                ((MPEFrameLayout.FrameLayoutParams)lp).gravity = AttributeReader.ParseGravity(layout_gravity);
                requestLayout();
            }
            if ((lp != null) && (lp is MPELinearLayout.LinearLayoutParams)) {
                ((MPELinearLayout.LinearLayoutParams)lp).gravity = AttributeReader.ParseGravity(layout_gravity);
                requestLayout();
            }
        }

        /// <summary>
        /// Only linear-layout params carry a weight. Elsewhere the getter returns 0 and the setter
        /// ignores the value.
        /// </summary>
        public float get_layout_weight() {
            LayoutParams lp = getLayoutParams();
            if ((lp != null) && (lp is MPELinearLayout.LinearLayoutParams)) {
                return ((MPELinearLayout.LinearLayoutParams)lp).weight;
            }

            return 0;
        }

        public void set_layout_weight(float layout_weight) {
            LayoutParams lp = getLayoutParams();
            if ((lp != null) && (lp is MPELinearLayout.LinearLayoutParams)) {
                ((MPELinearLayout.LinearLayoutParams)lp).weight = layout_weight;
                requestLayout();
            }
        }

        /// <summary>
        /// Resolves colors again after the context's palette changes: children first, then this
        /// view's background frames and border pen from their stored strings.
        /// </summary>
        public virtual void applyColor() {
            foreach (MPEView view in controls) {
                view.applyColor();
            }

            if (background == null) {
                background = new PadRenderer(context, backgroundString);
            } else {
                background.LoadFrames(context, backgroundString);
            }
            applyBackground();

            borderColor = context.GetColor(borderColorString);
            borderPen.Color = borderColor;
            borderPen.DashStyle = borderStyle;

        }

        public bool get_allowDragDrop() {
            return this.allowDragDrop;
        }

        /// <summary>
        /// Enabling drag/drop also turns on interaction. Disabling it leaves interaction as it was.
        /// </summary>
        public virtual void set_allowDragDrop(bool allowDragDrop) {
            this.allowDragDrop = allowDragDrop;
            if (this.allowDragDrop)
                this.set_interaction(true);
        }

        public string get_onDrag() {
            return onDrag;
        }

        public void set_onDrag(string onDrag) {
            this.onDrag = onDrag;
        }

        /// <summary>
        /// Calls the drag script with the view id only, even when the view is a list row.
        /// </summary>
        public void executeOnDrag(EventArgs e) {
            if (this.onDrag != null) {
                executeScript(onDrag + "(\"" + this.get_id() + "\")");
            }
        }

        public string get_onDrop() {
            return onDrop;
        }

        public void set_onDrop(string onDrop) {
            this.onDrop = onDrop;
        }

        /// <summary>
        /// Runs the drop script, then clears the pressed state left over from the drag. Without a
        /// drop script nothing happens and pressed stays set.
        /// </summary>
        public void executeOnDrop(EventArgs e) {
            if (this.onDrop != null) {
                executeScript(onDrop + "(\"" + this.get_id() + "\")");
                this.releasePressed();
            }
        }

        public string get_onAllowDrag() {
            return this.onAllowDrag;
        }
        public virtual void set_onAllowDrag(string onAllowDrag) {
            this.onAllowDrag = onAllowDrag;
        }
        public string get_onAllowDrop() {
            return this.onAllowDrop;
        }
        public virtual void set_onAllowDrop(string onAllowDrop) {
            this.onAllowDrop = onAllowDrop;
        }
        /// <summary>
        /// Asks the script host, and waits for the answer, whether dragging may start. The returned
        /// text must be something Boolean.Parse accepts, or a FormatException is thrown. With no
        /// script the answer is false, so dragging is refused by default.
        /// </summary>
        public bool executeOnAllowDrag(EventArgs e) {
            if (this.onAllowDrag != null) {
                string value = rootViewDelegate.ExecuteCommand(this.onAllowDrag + "(\"" + this.get_id() + "\")");
                return Boolean.Parse(value);
            }
            return false;
        }
        /// <summary>
        /// Same contract as executeOnAllowDrag, deciding whether this view accepts a drop.
        /// </summary>
        public bool executeOnAllowDrop(EventArgs e) {
            if (this.onAllowDrop != null) {
                string value = rootViewDelegate.ExecuteCommand(this.onAllowDrop + "(\"" + this.get_id() + "\")");
                return Boolean.Parse(value);
            }
            return false;
        }

        /// <summary>
        /// Code-side alternative to the click scripts. Both callbacks receive the view that was
        /// clicked and run before its script.
        /// </summary>
        public interface OnClickListener {
            void onClickView(MPEView v);
            void onDoubleClickView(MPEView v);
        }
    }
}
