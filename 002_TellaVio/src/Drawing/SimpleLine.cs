/*
 * Draws a straight segment between two chart points, each given as a candle index and a price
 * value, and hit-tests it. OnPaint converts both points to pixels and caches them in sx, sy, ex,
 * ey. StartPoint, EndPoint and IsVisible read that cache, so they reflect the last paint and are
 * all zero before the first one.
 */
using System.Drawing;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace TellaVio.Drawing
{
    /// <summary>
    /// Represents simple line between two points
    /// </summary>
    public class SimpleLine : DrawingComponentBase
    {
        int sx, sy, ex, ey;

        public float startValue;
        public float endValue;

        public SimpleLine(float startValue, float endValue, int startIndex, int endIndex)
            : base()
        {
            this.startValue = startValue;
            this.endValue = endValue;
            this.startIndex = startIndex;
            this.endIndex = endIndex;
        }

        public SimpleLine(JObject item)
            : base(item)
        {
            startValue = (float)item["startValue"];
            endValue = (float)item["endValue"];
        }

        public override JObject ToJObject()
        {
            JObject item = base.ToJObject();
            item["startValue"] = startValue;
            item["endValue"] = endValue;
            return item;
        }

        public Point StartPoint
        {
            get { return new Point(sx, sy); }
        }

        public Point EndPoint
        {
            get { return new Point(ex, ey); }
        }

        public override void OnPaint(PaintEventArgs e, int startX, int startY, int width, int height, float div, float max, int candleWidth, int scroll)
        {
            // Indexes count from the right edge, and index 0 with scroll 0 is the rightmost candle
            // slot. With startX 0, width 500 and candleWidth 10, its centre is 500 - 10 + 5 = 495,
            // and index 3 gives 465.
            sx = startX + width - candleWidth * (startIndex + scroll + 1) + candleWidth / 2;
            ex = startX + width - candleWidth * (endIndex + scroll + 1) + candleWidth / 2;
            // A value equal to max lands on startY. With max 110, div 20 and height 200, a value
            // of 100 lands 10 / 20 * 200 = 100 pixels lower.
            sy = (int)((max - startValue) / div * height + startY);
            ey = (int)((max - endValue) / div * height + startY);
            e.Graphics.DrawLine(Pen, sx, sy, ex, ey);
        }

        public override bool IsVisible(Point point)
        {
            GraphicsPath path = new GraphicsPath();
            path.AddLine(sx, sy, ex, ey);
            // Testing against a 6-pixel-wide outline accepts points up to about 3 pixels off the
            // segment.
            Pen hitPen = new Pen(Color.Black, 6);
            bool result = path.IsOutlineVisible(point, hitPen);
            hitPen.Dispose();
            path.Dispose();
            return result;
        }
    }
}
