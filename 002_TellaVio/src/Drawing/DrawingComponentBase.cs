/*
 * Abstract base for chart drawings anchored to up to three candle indexes. Each subclass turns the
 * indexes, plus any price values of its own, into screen coordinates in OnPaint and keeps them in
 * fields. IsVisible then hit-tests against those stored coordinates, so a drawing must be painted
 * before it can be hit correctly. ToJObject and the JObject constructor carry the index fields,
 * and subclasses add their own values to both.
 */
using System;
using System.Drawing;
using Newtonsoft.Json.Linq;

namespace TellaVio.Drawing
{
    public abstract class DrawingComponentBase
    {
        /// <summary>
        /// Integer codes for drawing tools, with 0 meaning no tool.
        /// </summary>
        public const int MODE_NONE = 0;
        public const int MODE_DRAW_TREND_LINE = 1;
        public const int MODE_FIBONACCI_ARC = 2;
        public const int MODE_FIBONACCI_FAN = 3;
        public const int MODE_FIBONACCI_RETRACEMENTS = 4;
        public const int MODE_FIBONACCI_TIME_ZONE = 5;
        public const int MODE_TRIZONE_LINE = 6;
        public const int MODE_QUADRANT_LINE = 7;
        public const int MODE_REGRESSION_LINE = 8;
        public const int MODE_REGRESSION_CHANNEL = 9;
        public const int MODE_SUPPORT_RESISTANCE = 10;
        public const int MODE_STANDARD_CYCLE = 11;
        public const int MODE_GANN_ANGLE = 12;
        public const int MODE_FIXED_PERCENTAGE = 13;
        public const int MODE_ANDREWS_PITCHFORK = 14;
        public const int MODE_ELLIOT_WAVE = 15;
        public const int MODE_CROSS_LINE = 16;
        public const int MODE_SIMPLE_LINE = 17;
        public const int MODE_TRIANGLE = 18;
        public const int MODE_RECTANGLE = 19;
        public const int MODE_CIRCLE = 20;

        /// <summary>
        /// Candle offsets. Subclasses map index i to x = startX + width - candleWidth * (i + scroll
        /// + 1) + candleWidth / 2. With scroll 0, index 0 is the centre of the rightmost candle,
        /// and larger indexes move left.
        /// </summary>
        protected int startIndex;
        protected int midIndex;
        protected int endIndex;

        public DrawingComponentBase()
        {

        }

        /// <summary>
        /// Reads all three keys even for drawings that use fewer anchors. ToJObject always writes
        /// all three, so its output loads back.
        /// </summary>
        public DrawingComponentBase(JObject data)
        {
            this.startIndex = (int)data["startIndex"];
            this.midIndex = (int)data["midIndex"];
            this.endIndex = (int)data["endIndex"];
        }

        public Pen Pen { get; set; }
        public Brush Brush { get; set; }
        public int StartIndex { get { return this.startIndex; } set { this.startIndex = value; } }
        public int MidIndex { get { return this.midIndex; } set { this.midIndex = value; } }
        public int EndIndex { get { return this.endIndex; } set { this.endIndex = value; } }
        
        /// <summary>
        /// Subclasses map a price v to y = (max - v) / div * height + startY, so div is the price
        /// span covered by height pixels and max lies at the top.
        /// </summary>
        public abstract void OnPaint(System.Windows.Forms.PaintEventArgs e, int startX, int startY, int width, int height, float div, float max, int candleWidth, int scroll);

        /// <summary>
        /// Writes the concrete type name, the parent's type name and the three indexes. Because it
        /// reads parent's type, parent must be assigned first.
        /// </summary>
        public virtual JObject ToJObject()
        {
            return new JObject
            {
                {"name", this.GetType().Name },
                {"parent", this.parent.GetType().Name},
                {"startIndex", this.startIndex },
                {"midIndex", this.midIndex },
                {"endIndex", this.endIndex },
            };
        }

        /// <summary>
        /// Subclasses read parent.parent.FontUse and parent.Size while painting and hit testing, so
        /// this must be set before OnPaint is called.
        /// </summary>
        public TellaVio.Component.ChartComponentBase parent { get; set; }

        /// <summary>
        /// Implementations test against coordinates stored by the most recent OnPaint.
        /// </summary>
        public abstract Boolean IsVisible(Point point);
    }
}
