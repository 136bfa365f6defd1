/*
 * Draws a crosshair at one anchor, a price value plus a candle index: a vertical line through the
 * candle and a horizontal line at the price. IsVisible hit-tests against the pixels the last
 * OnPaint cached.
 */
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace TellaVio.Drawing
{
    public class CrossLine : DrawingComponentBase
    {
        public float startValue = 0;

        private int sx = 0;
        private int sy = 0;
        /// <summary>
        /// Left edge of the panel from the last paint; IsVisible needs it to rebuild the horizontal
        /// band.
        /// </summary>
        private int startX = 0;

        public Point StartPoint { get { return new Point(sx, sy); } }

        public CrossLine(float startValue, int startIndex)
            : base()
        {
            this.startValue = startValue;
            this.startIndex = startIndex;
        }

        public CrossLine(JObject item)
            : base(item)
        {
            startValue = (float)item["startValue"];
        }

        public override JObject ToJObject()
        {
            JObject item = base.ToJObject();
            item["startValue"] = this.startValue;
            return item;
        }

        public override void OnPaint(PaintEventArgs e, int startX, int startY, int width, int height, float div, float max, int candleWidth, int scroll)
        {
            // Same candle-to-pixel and value-to-pixel mapping as the other drawings: index 0 is
            // the rightmost candle and max maps to startY.
            sx = startX + width - candleWidth * (startIndex + scroll + 1) + candleWidth / 2;
            sy = (int)((max - startValue) / div * height + startY);
            this.startX = startX;

            Size size = parent.parent.DrawAreaSize;
            // The vertical line starts at minus the parent's Y offset and spans
            // DrawAreaSize.Height, so it covers the whole draw area of parent.parent rather than
            // only the parent's own band.
            e.Graphics.DrawLine(this.Pen, sx, -parent.Location.Y, sx, -parent.Location.Y + size.Height);
            e.Graphics.DrawLine(this.Pen, startX, sy, startX + size.Width, sy);
        }

        public override bool IsVisible(Point point)
        {
            GraphicsPath gp = new GraphicsPath();
            Size size = parent.parent.DrawAreaSize;
            // Bands 5 px either side of each line, matching the spans OnPaint draws.
            gp.AddPolygon(new PointF[] { new PointF(sx - 5, -parent.Location.Y), new PointF(sx - 5, -parent.Location.Y + size.Height), new PointF(sx + 5, -parent.Location.Y + size.Height), new PointF(sx + 5, -parent.Location.Y) });
            gp.AddPolygon(new PointF[] { new PointF(startX, sy - 5), new PointF(startX + size.Width, sy - 5), new PointF(startX + size.Width, sy + 5), new PointF(startX, sy + 5) });

            bool vizi = gp.IsVisible(point);
            gp.Dispose();

            return vizi;
        }
    }
}
