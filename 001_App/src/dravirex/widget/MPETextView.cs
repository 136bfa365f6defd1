/*
 * Implements a text label that is configured from layout markup attributes or from setter calls,
 * measures itself, and paints its text. Each setter updates the field it owns, rebuilds the font
 * where size, style or font name change, and usually calls requestLayout. onMeasure sizes the
 * view, may shrink textSize in steps of 5 percent to fit the width, and stores the padded content
 * box in textLayoutRect. onPaint draws into that box using textFormat, whose alignment, line limit
 * and trimming the setters keep up to date. Whenever the context has a GlobalFont, that font
 * replaces every font built from fontString, textSize and textStyle.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Windows.Forms;
using System.Globalization;
using App.Controls2;
using AppContext = App.Controls2.AppContext;
namespace dravirex.widget {
    [System.Runtime.InteropServices.ComVisible(true)]
    public class MPETextView : MPEView {
        /// <summary>
        /// Truncation modes held in truncate and mapped to and from the markup words "none",
        /// "ellipsis" and "adjust".
        /// </summary>
        public const int NONE = 0;
        public const int ELLIPSIS = 1;
        public const int ADJUST = 2;

        protected Gravity gravity;
        protected string text;
        protected PadRenderer textColor;
        protected string textColorString;
        /// <summary>
        /// textSize is in pixels, derived from textSizeDP and scale, and is changed by the shrink
        /// loops in onMeasure; textSizeDP keeps the unscaled value that each reset starts from.
        /// </summary>
        protected float textSize;
        protected float textSizeDP;
        public FontStyle textStyle;
        protected string textStyleString;
        protected Font font;
        protected string fontString;
        protected int lines;
        protected int truncate;
        /// <summary>
        /// When true, onPaint draws a strike line through the text.
        /// </summary>
        protected bool deprecate;

        protected SolidBrush textBrush;
        protected Pen deprecatePen;
        protected RectangleF textLayoutRect;
        protected StringFormat textFormat;
        public TextBox textBox = new TextBox();

        public MPETextView(AppContext context, float scale) : base(context, scale) {
        }

        public MPETextView(AppContext context, XmlAttributeCollection attrs, float scale) : base(context, attrs, scale) {
            // Each attribute goes through its public setter, so markup and runtime changes follow
            // the same rules; an attribute that is absent keeps its default.
            string gravity = AttributeReader.getXMLAttribute(attrs, "mpe", "gravity");
            if (gravity != null) {
                this.set_gravity(gravity);
            }
            text = AttributeReader.getXMLAttribute(attrs, "mpe", "text");
            if (text != null) {
                // Markup cannot hold control characters, so the two-character sequences
                // backslash-n, backslash-r and backslash-t become a newline, a carriage return and
                // a tab.
                text = text.Replace("\\n", "\n");
                text = text.Replace("\\r", "\r");
                text = text.Replace("\\t", "\t");
            }
            string textColor = AttributeReader.getXMLAttribute(attrs, "mpe", "textColor");
            if (textColor != null) {
                this.set_textColor(textColor);
            }
            string textSize = AttributeReader.getXMLAttribute(attrs, "mpe", "textSize");
            if (textSize != null) {
                try {
                    // The invariant culture makes "12.5" parse the same way on every machine
                    // locale; a bad value is rethrown as an ArgumentException that names the raw
                    // text.
                    this.set_textSize(float.Parse(textSize, CultureInfo.InvariantCulture));
                } catch (Exception) {
                    throw new System.ArgumentException("textSize: " + textSize);
                }
            }
            string textStyle = AttributeReader.getXMLAttribute(attrs, "mpe", "textStyle");
            if (textStyle != null) {
                this.set_textStyle(textStyle);
            }
            string font = AttributeReader.getXMLAttribute(attrs, "mpe", "font");
            if (font != null) {
                this.set_font(font);
            }
            string lines = AttributeReader.getXMLAttribute(attrs, "mpe", "lines");
            if (lines != null) {
                try {
                    this.set_lines(int.Parse(lines, CultureInfo.InvariantCulture));
                } catch (Exception) {
                    throw new System.ArgumentException("lines: " + lines);
                }
            }
            string truncate = AttributeReader.getXMLAttribute(attrs, "mpe", "truncate");
            if (truncate != null) {
                this.set_truncate(truncate);
            }
        }

        /// <summary>
        /// Frees only the brush and pen created for painting, and only when disposing is true, then
        /// passes the call to the base class.
        /// </summary>
        public override void dispose(bool disposing)
        {
            if (disposing && textBrush != null)
            {
                textBrush.Dispose();
            }
            if (disposing && deprecatePen != null)
            {
                deprecatePen.Dispose();
            }
            base.dispose(disposing);
        }

        /// <summary>
        /// Sets the defaults: no gravity, black text at 12 units scaled to pixels, regular style,
        /// and the font file named in fontString unless a GlobalFont overrides it.
        /// </summary>
        protected override void initialize(){
            base.initialize();
            gravity = Gravity.NONE;
            text = null;
            textColor = new PadRenderer(Color.Black);
            textColorString = "#FF000000";
            textSizeDP = 12;
            textSize = AttributeReader.getDimensionPixelSize(scale, textSizeDP);
            textStyle = FontStyle.Regular;
            textStyleString = "normal";
            fontString = "calibri.ttf";
            if (context.GlobalFont == null) this.font = context.getFont(fontString, textSize, textStyle);
            else this.font = context.GlobalFont;
            lines = 0;
            truncate = NONE;

            textBrush = new SolidBrush(Color.Black);
            textLayoutRect = new RectangleF();
            textFormat = new StringFormat();
            // LineLimit makes GDI+ draw only lines that fit completely in the layout box, so a
            // partly visible last line is hidden instead of clipped.
            textFormat.FormatFlags = textFormat.FormatFlags | StringFormatFlags.LineLimit;
            textFormat.Trimming = StringTrimming.None;
            deprecatePen = new Pen(Color.Black);
        }

        protected override void onMeasure(int widthMeasureSpec, int heightMeasureSpec) {
            try {
                // Without a root delegate there is no Graphics to measure with, so the method
                // returns without calling setMeasuredDimension.
                if (rootViewDelegate == null) {
                    return;
                }
                Graphics g = rootViewDelegate.getGraphics();
                int widthMode = MPEView.MeasureSpec.getMode(widthMeasureSpec);
                int heightMode = MPEView.MeasureSpec.getMode(heightMeasureSpec);
                int widthSize = MPEView.MeasureSpec.getSize(widthMeasureSpec);
                int heightSize = MPEView.MeasureSpec.getSize(heightMeasureSpec);
                int width, height;

                string text = this.text;
                // A null text is measured as empty, so the width comes from padding and the
                // minimum width alone.
                if(text == null) {
                    text = "";
                }

                if (widthMode == MPEView.MeasureSpec.EXACTLY) {
                    width = widthSize;

                    // With a fixed width, text that is not limited to two lines and not truncated
                    // is shrunk to fit. The size is first reset from textSizeDP, so each measure
                    // starts over from the full size instead of from the last shrunk size.
                    if (this.lines != 2 && this.truncate == MPETextView.NONE) {
                        int maxWidth = width - padding.Left - padding.Right;
                        textSize = AttributeReader.getDimensionPixelSize(scale, textSizeDP);
                        if (context.GlobalFont == null) font = context.getFont(fontString, textSize, textStyle);
                        else font = context.GlobalFont;
                        int actualWidth = (int) Math.Ceiling(g.MeasureString(text, font).Width);

                        Font globalFont = context.GlobalFont;
                        float fSiz;
                        // fSiz is used only when a GlobalFont exists; it starts at the global
                        // point size rounded up and drops by one point per pass, never below 1.
                        if (globalFont == null) fSiz = 8;
                        else fSiz = (int) Math.Ceiling(globalFont.Size);

                        // Each pass multiplies textSize by 0.95 (12, 11.4, 10.83, and so on) until
                        // the text is narrower than the content width; a text exactly as wide as
                        // the content also shrinks. The pass that takes textSize below 3 still
                        // applies its smaller font before breaking. With a GlobalFont, textSize
                        // keeps falling as well, so from 12 the loop stops after at most 28
                        // passes.
                        while (actualWidth >= maxWidth) {
                            textSize = textSize * 0.95f;
                            if (context.GlobalFont == null) font = context.getFont(fontString, textSize, textStyle);
                            else
                            {
                                --fSiz;
                                if(fSiz < 1)
                                {
                                    fSiz = 1;
                                }
                                if (font != null && font != globalFont) font.Dispose();
                                font = new Font(globalFont.FontFamily, fSiz, globalFont.Style, GraphicsUnit.Point);
                            }
                            if (textSize < 3f) {
                                break;
                            }
                            actualWidth = (int) Math.Ceiling(g.MeasureString(text, font).Width);
                        }
                    }
                } else {
                    // When the width is not fixed, the text is measured on one line with the
                    // current font, padding is added, the result is raised to the suggested
                    // minimum, and under AT_MOST it is capped at the size offered.
                    width = (int) Math.Ceiling(g.MeasureString(text, font).Width);
                    width += padding.Left + padding.Right;
                    width = Math.Max(width, getSuggestedMinimumWidth());
                    if (widthMode == MPEView.MeasureSpec.AT_MOST) {
                        width = Math.Min(widthSize, width);
                    }
                }
                // w is the content width, used below for adjusting, for wrapping and for the
                // layout box.
                int w = width - padding.Left - padding.Right;

                // The "adjust" mode on a single line shrinks by the same 0.95 steps until the text
                // fits within w. A text exactly as wide as w is kept here. With a GlobalFont the
                // font never changes, so the loop ends only when textSize drops below 3.
                if (this.lines == 1 && this.truncate == MPETextView.ADJUST) {
                    textSize = AttributeReader.getDimensionPixelSize(scale, textSizeDP);
                    if (context.GlobalFont == null) font = context.getFont(fontString, textSize, textStyle);
                    else font = context.GlobalFont;
                    int actualWidth = (int) Math.Ceiling(g.MeasureString(text, font).Width);

                    while (actualWidth > w) {
                        textSize = textSize * 0.95f;
                        if (context.GlobalFont == null) font = context.getFont(fontString, textSize, textStyle);
                        else
                        {
                            font = context.GlobalFont;
                        }
                        if (textSize < 3f) {
                            break;
                        }
                        actualWidth = (int) Math.Ceiling(g.MeasureString(text, font).Width);
                    }
                }

                if (heightMode == MPEView.MeasureSpec.EXACTLY) {
                    height = heightSize;
                } else {
                    // The height is measured with the text wrapped to w. When lines is set, it is
                    // capped by the height of that many lines of "A", so lines = 3 measures
                    // "A\nA\nA".
                    height = (int) Math.Ceiling(g.MeasureString(text, font, w).Height);
                    if (this.lines > 0) {
                        string multiLineLineHeightCalcString = "A";
                        for (int i = 0; i < this.lines - 1; ++i) {
                            multiLineLineHeightCalcString += "\nA";
                        }
                        int multiLineHeight = (int) Math.Ceiling(g.MeasureString(multiLineLineHeightCalcString, font).Height);
                        height = Math.Min(height, multiLineHeight);
                    }
                    // Padding is added after the line cap, then the suggested minimum and any
                    // AT_MOST limit are applied, in that order.
                    height += padding.Top + padding.Bottom;
                    height = Math.Max(height, getSuggestedMinimumHeight());
                    if (heightMode == MPEView.MeasureSpec.AT_MOST) {
                        height = Math.Min(height, heightSize);
                    }
                }
                int h = height - padding.Top - padding.Bottom;

                // Location and Size return copies of the struct, so the copies are edited and then
                // assigned back to the field.
                PointF location = textLayoutRect.Location;
                SizeF size = textLayoutRect.Size;
                location.X = padding.Left;
                location.Y = padding.Top;
                size.Width = w;
                size.Height = h;
                textLayoutRect.Location = location;
                textLayoutRect.Size = size;

                setMeasuredDimension(width, height);
            } catch (Exception e) {
                Console.WriteLine(e.StackTrace);
            }
        }

        protected override void onPaint(Graphics g) {
            base.onPaint(g);

            if (text != null) {
                // The colour is picked for the current view state; a frame that is not a Color
                // leaves the brush and pen with their previous colour.
                object val = textColor.GetFrame(getViewStatus());
                if (val is Color) {
                    textBrush.Color = (Color)val;
                    deprecatePen.Color = (Color)val;
                }
                g.DrawString(text, font, textBrush, textLayoutRect, textFormat);
                if(deprecate)
                {
                    // The strike line crosses the middle of the layout box from edge to edge, so
                    // it spans the content width and not just the drawn text.
                    g.DrawLine(deprecatePen, textLayoutRect.Left,
                        textLayoutRect.Top + textLayoutRect.Height / 2f,
                        textLayoutRect.Right,
                        textLayoutRect.Top + textLayoutRect.Height / 2f);
                }
            }
        }

        /// <summary>
        /// Rebuilds the pixel size and font from the stored textSizeDP, so a scale change does not
        /// compound any shrinking from earlier measures.
        /// </summary>
        public override void setScale(float scale) {
            base.setScale(scale);
            textSize = AttributeReader.getDimensionPixelSize(this.scale, textSizeDP);
            if (context.GlobalFont == null) font = context.getFont(fontString, textSize, textStyle);
            else font = context.GlobalFont;
        }

        /// <summary>
        /// Changes only the drawing, so it repaints without a new layout.
        /// </summary>
        public void set_deprecate(bool deprecate)
        {
            this.deprecate = deprecate;
            invalidate();
        }

        public string get_gravity() {
            return AttributeReader.toString(gravity);
        }

        /// <summary>
        /// The horizontal and vertical parts of the gravity are mapped separately to Near, Center
        /// or Far alignment. A part that matches none of the cases keeps its previous alignment. No
        /// relayout or repaint is requested.
        /// </summary>
        public void set_gravity(string gravity) {
            this.gravity = AttributeReader.toGravity(gravity);

            switch(this.gravity & Gravity.HORIZONTAL_GRAVITY_MASK) {
                case Gravity.LEFT:
                    textFormat.Alignment = StringAlignment.Near;
                    break;
                case Gravity.CENTER_HORIZONTAL:
                    textFormat.Alignment = StringAlignment.Center;
                    break;
                case Gravity.RIGHT:
                    textFormat.Alignment = StringAlignment.Far;
                    break;
            }
            
            switch(this.gravity & Gravity.VERTICAL_GRAVITY_MASK) {
                case Gravity.TOP:
                    textFormat.LineAlignment = StringAlignment.Near;
                    break;
                case Gravity.CENTER_VERTICAL:
                    textFormat.LineAlignment = StringAlignment.Center;
                    break;
                case Gravity.BOTTOM:
                    textFormat.LineAlignment = StringAlignment.Far;
                    break;
            }
        }

        public string get_text() {
            return text;
        }

        /// <summary>
        /// A layout is requested only when the text actually changes; while the current text is
        /// null, every call sets it and requests a layout.
        /// </summary>
        public void set_text(string text) {
            if (this.text == null || this.text.Equals(text) == false) {
                this.text = text;
                requestLayout();
            }
        }

        public void set_focus() {
            textBox.Focus();
        }

        /// <summary>
        /// Replaces the text without requesting a layout or a repaint, so the view's size is not
        /// recomputed.
        /// </summary>
        public void set_textFlash(string text) {
            this.text = text;
        }

        public string get_textColor() {
            return textColorString;
        }

        /// <summary>
        /// The original string is kept for get_textColor. An existing renderer is reloaded in place
        /// rather than replaced.
        /// </summary>
        public void set_textColor(string textColor) {
            textColorString = textColor;
            if (this.textColor == null) {
                this.textColor = new PadRenderer(context, textColor);
            } else {
                this.textColor.LoadFrames(context, textColor);
            }
        }

        /// <summary>
        /// Returns the scaled pixel size, possibly shrunk by onMeasure, while set_textSize takes
        /// the unscaled value, so passing this result back to set_textSize differs whenever scale
        /// is not 1.
        /// </summary>
        public float get_textSize() {
            return textSize;
        }

        public void set_textSize(float textSize) {
            textSizeDP = textSize;
            this.textSize = AttributeReader.getDimensionPixelSize(scale, textSizeDP);
            if (context.GlobalFont == null) font = context.getFont(fontString, this.textSize, textStyle);
            else font = context.GlobalFont;
            requestLayout();
        }

        public string get_textStyle() {
            return textStyleString;
        }

        /// <summary>
        /// Parses a list of style words joined by '|', so "bold|italic" yields Bold plus Italic;
        /// "normal" adds nothing because Regular is zero. An unknown word or an empty string throws
        /// after this.textStyle has already been reset and partly rebuilt, while textStyleString
        /// still holds the old value.
        /// </summary>
        public void set_textStyle(string textStyle) {
            this.textStyle = FontStyle.Regular;

            string[] split = textStyle.Split('|');
            foreach (string val in split) {
                if ("bold".Equals(val)) {
                    this.textStyle |= FontStyle.Bold;
                } else if ("italic".Equals(val)) {
                    this.textStyle |= FontStyle.Italic;
                } else if ("normal".Equals(val)) {
                    this.textStyle |= FontStyle.Regular;
                } else if ("underline".Equals(val)) {
                    this.textStyle |= FontStyle.Underline;
                } else {
                    throw new System.ArgumentException("textStyle: " + textStyle);
                }
            }
            textStyleString = textStyle;

            if (context.GlobalFont == null) font = context.getFont(fontString, textSize, this.textStyle);
            else font = context.GlobalFont;
            requestLayout();
        }

        public string get_font()
        {
            return fontString;
        }

        /// <summary>
        /// fontString is used only while the context has no GlobalFont.
        /// </summary>
        public void set_font(string font)
        {
            this.fontString = font;
            if (context.GlobalFont == null) this.font = context.getFont(fontString, this.textSize, textStyle);
            else this.font = context.GlobalFont;
            requestLayout();
        }

        public int get_lines() {
            return lines;
        }

        /// <summary>
        /// The cast truncates toward zero, so 2.9 becomes 2 lines.
        /// </summary>
        public void set_lines(double scroll)
        {
            set_lines((int)scroll);
        }

        /// <summary>
        /// Zero means no line cap in onMeasure; a value of 2 also turns off the fixed-width shrink
        /// loop there.
        /// </summary>
        public void set_lines(int lines) {
            this.lines = lines;
            requestLayout();
        }

        public string get_truncate() {
            switch (truncate) {
                case NONE:
                    return "none";
                case ELLIPSIS:
                    return "ellipsis";
                case ADJUST:
                    return "adjust";
                default:
                    return "none";
            }
        }

        /// <summary>
        /// "adjust" leaves textFormat.Trimming as it was, so after "ellipsis" the ellipsis trimming
        /// stays active. An unknown word throws before any layout is requested.
        /// </summary>
        public void set_truncate(string truncate) {
            if ("none".Equals(truncate)) {
                this.truncate = NONE;
                textFormat.Trimming = StringTrimming.None;
            } else if ("ellipsis".Equals(truncate)) {
                this.truncate = ELLIPSIS;
                textFormat.Trimming = StringTrimming.EllipsisCharacter;
            } else if ("adjust".Equals(truncate)) {
                this.truncate = ADJUST;
            } else {
                throw new System.ArgumentException("truncate: " + truncate);
            }
            requestLayout();
        }
    }
}
