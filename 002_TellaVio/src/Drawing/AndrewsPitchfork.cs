/*
 * Draws an Andrews pitchfork from three anchors, each a price value plus a candle index, and
 * hit-tests it. OnPaint turns the anchors into pixels and sorts them left to right. It aims three
 * parallel lines from those points toward the midpoint of the middle and right points, and caches
 * every pixel coordinate in fields. IsVisible reuses those cached fields, so it reflects the most
 * recent paint. ToJObject and the JObject constructor store and read the three values under the
 * same keys, on top of what the base class handles.
 */
using System;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace TellaVio.Drawing
{
    public class AndrewsPitchfork : DrawingComponentBase
    {
        /// <summary>
        /// Anchor prices in chart value units; OnPaint maps each to a Y pixel using the panel's max
        /// and div.
        /// </summary>
        public float startValue = 0;
        public float midValue = 0;
        public float endValue = 0;

        /// <summary>
        /// Pixel positions from the last OnPaint. After its sorting they hold the left, middle and
        /// right points, which need not be the start, mid and end anchors.
        /// </summary>
        private int sx = 0;
        private int sy = 0;
        private int mx = 0;
        private int my = 0;
        private int ex = 0;
        private int ey = 0;

        /// <summary>
        /// Integer midpoint between the middle and right points; every line is aimed along the
        /// direction from the left point to here.
        /// </summary>
        private int fx = 0;
        private int fy = 0;

        /// <summary>
        /// These read the cached, sorted pixels, so StartPoint is the leftmost point as last
        /// painted and all three are (0,0) before the first paint.
        /// </summary>
        public Point StartPoint { get { return new Point(sx, sy); } }
        public Point MidPoint { get { return new Point(mx, my); } }
        public Point EndPoint { get { return new Point(ex, ey); } }

        public AndrewsPitchfork(float startValue, float midValue, float endValue, int startIndex, int midIndex, int endIndex)
            : base()
        {
            this.startValue = startValue;
            this.midValue = midValue;
            this.endValue = endValue;
            this.startIndex = startIndex;
            this.midIndex = midIndex;
            this.endIndex = endIndex;
        }

        public AndrewsPitchfork(JObject item)
            : base(item)
        {
            // Only the three values are read here; the candle indexes are not touched by this
            // constructor.
            startValue = (float)item["startValue"];
            midValue = (float)item["midValue"];
            endValue = (float)item["endValue"];
        }

        public override JObject ToJObject()
        {
            JObject item = base.ToJObject();
            // Same keys the JObject constructor reads, so a saved pitchfork restores its prices.
            item["startValue"] = this.startValue;
            item["midValue"] = this.midValue;
            item["endValue"] = this.endValue;
            return item;
        }

        public override void OnPaint(PaintEventArgs e, int startX, int startY, int width, int height, float div, float max, int candleWidth, int scroll)
        {
            // Candle indexes count leftward from the right edge of the plot, shifted by scroll,
            // and land on the candle centre. Example: startX 0, width 500, candleWidth 10, index
            // 2, scroll 0 gives 500 - 30 + 5 = 475.
            sx = startX + width - candleWidth * (startIndex + scroll + 1) + candleWidth / 2;
            mx = startX + width - candleWidth * (midIndex + scroll + 1) + candleWidth / 2;
            ex = startX + width - candleWidth * (endIndex + scroll + 1) + candleWidth / 2;
            // div is the visible value range, so max maps to startY. Example: max 110, div 20,
            // height 200, value 100 gives 10 / 20 * 200 = 100 below startY.
            sy = (int)((max - startValue) / div * height + startY);
            my = (int)((max - midValue) / div * height + startY);
            ey = (int)((max - endValue) / div * height + startY);

            // These three swaps sort the points by X. The first two leave s leftmost, and the
            // third orders m before e.
            if (mx < sx)
            {
                int temx = mx;
                int temy = my;

                mx = sx;
                my = sy;

                sx = temx;
                sy = temy;
            }
            if (ex < sx)
            {
                int temx = ex;
                int temy = ey;

                ex = sx;
                ey = sy;

                sx = temx;
                sy = temy;
            }
            if (ex < mx)
            {
                int temx = ex;
                int temy = ey;

                ex = mx;
                ey = my;

                mx = temx;
                my = temy;
            }
            fx = mx + (ex - mx) / 2;
            fy = my + (ey - my) / 2;
            const int len = 9999;
            // Because s is leftmost, gapX is never negative. The direction is scaled so its larger
            // axis becomes 9999 px, which carries the lines past the panel edge. Example: gap (50,
            // -25) becomes (9999, -4999.5).
            float gapX = fx - sx;
            float gapY = fy - sy;
            if (Math.Abs(gapX) > Math.Abs(gapY))
            {
                gapY = (gapY / gapX) * len;
                gapX = len;
            }
            else
            {
                gapX = (gapX / Math.Abs(gapY)) * len;
                gapY = Math.Sign(gapY) * len;
            }
            // Each line shares the same offset, so all three are parallel.
            e.Graphics.DrawLine(Pen, sx, sy, sx + gapX, sy + gapY);
            e.Graphics.DrawLine(Pen, mx, my, mx + gapX, my + gapY);
            e.Graphics.DrawLine(Pen, ex, ey, ex + gapX, ey + gapY);
        }

        public override bool IsVisible(Point point)
        {
            GraphicsPath gp = new GraphicsPath();
            const int len = 9999;
            // Recomputes the same direction from the fields OnPaint cached, so hit-testing matches
            // what was last drawn.
            float gapX = fx - sx;
            float gapY = fy - sy;
            if (Math.Abs(gapX) > Math.Abs(gapY))
            {
                gapY = (gapY / gapX) * len;
                gapX = len;
            }
            else
            {
                gapX = (gapX / Math.Abs(gapY)) * len;
                gapY = Math.Sign(gapY) * len;
            }

            // Each line becomes a band 3 px above and below it vertically, and the point hits if
            // it falls in any of the three bands.
            gp.AddPolygon(new PointF[] { new PointF(sx, sy - 3), new PointF(sx + gapX, sy + gapY - 3), new PointF(sx + gapX, sy + gapY + 3), new PointF(sx, sy + 3) });
            gp.AddPolygon(new PointF[] { new PointF(mx, my - 3), new PointF(mx + gapX, my + gapY - 3), new PointF(mx + gapX, my + gapY + 3), new PointF(mx, my + 3) });
            gp.AddPolygon(new PointF[] { new PointF(ex, ey - 3), new PointF(ex + gapX, ey + gapY - 3), new PointF(ex + gapX, ey + gapY + 3), new PointF(ex, ey + 3) });
            bool vizi = gp.IsVisible(point);
            gp.Dispose();

            return vizi;
        }
    }
}
