/*
 * Draws three rays from the leftmost anchor toward the right, with slopes of 61.8%, 50% and 38.2%
 * of the slope between the anchors. Each ray is stretched to about 9999 pixels so it runs past the
 * chart edge. IsVisible repeats the same geometry from the coordinates stored by OnPaint and wraps
 * each ray in a 6-pixel-tall band. Anchors sharing an x coordinate produce no rays and no hit
 * area.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Newtonsoft.Json.Linq;

namespace TellaVio.Drawing
{
    class FibonacciFan : DrawingComponentBase
    {
        public float startValue;
        public float endValue;

        /// <summary>
        /// Stores the two anchor prices and candle indexes; midIndex keeps its default.
        /// </summary>
        public FibonacciFan(float startValue, float endValue, int startIndex, int endIndex)
        {
            this.startValue = startValue;
            this.endValue = endValue;
            base.startIndex = startIndex;
            base.endIndex = endIndex;
        }

        public FibonacciFan(JObject item) : base(item)
        {
            this.startValue = (float)item["startValue"];
            this.endValue = (float)item["endValue"];
        }

        public override JObject ToJObject()
        {
            JObject json = base.ToJObject();
            json["startValue"] = this.startValue;
            json["endValue"] = this.endValue;
            return json;
        }

        /// <summary>
        /// Anchor coordinates from the last OnPaint.
        /// </summary>
        int sx, sy;
        int ex, ey;
        public Point StartPoint { get { return new Point(this.sx, this.sy); } }
        public Point EndPoint { get { return new Point(this.ex, this.ey); } }

        public override void OnPaint(PaintEventArgs e, int startX, int startY, int width, int height, float div, float max, int candleWidth, int scroll)
        {
            this.sx = startX + width - candleWidth * (startIndex + scroll + 1) + candleWidth / 2;
            this.ex = startX + width - candleWidth * (endIndex + scroll + 1) + candleWidth / 2;
            this.sy = (int)((max - this.startValue) / div * height + startY);
            this.ey = (int)((max - this.endValue) / div * height + startY);

            // Scales the direction so dx becomes 9999, or dy does when dy is not smaller than dx.
            // The slope is unchanged.
            int limitx = 9999;
            if (this.sx < this.ex)
            {
                // The start is the left anchor, so (dx, dy) points from it to the end. dx is
                // positive here, so both divisions below have a positive divisor.
                float dx = this.ex - this.sx;
                float dy = this.ey - this.sy;
                // Example: dx 100, dy 50 becomes dx 9999, dy 4999.5, keeping the slope at 0.5.
                if (dx > dy)
                {
                    dy = dy / dx * limitx;
                    dx = limitx;
                }
                else
                {
                    dx = dx / dy * limitx;
                    dy = limitx;
                }
                float dy1, dy2, dy3;
                dy1 = dy * 0.382F;
                dy2 = dy * 0.5F;
                dy3 = dy * 0.618F;

                // The ray end is at sy + dy * (1 - k), so cutting 0.382 gives 61.8% of the slope.
                // With the numbers above, the first ray ends about 3090 pixels below sy, a slope
                // of 0.309.
                e.Graphics.DrawLine(this.Pen, this.sx, this.sy, this.sx + dx, this.sy + dy - dy1);
                e.Graphics.DrawLine(this.Pen, this.sx, this.sy, this.sx + dx, this.sy + dy - dy2);
                e.Graphics.DrawLine(this.Pen, this.sx, this.sy, this.sx + dx, this.sy + dy - dy3);
                // Returning here keeps the second branch from running. When sx equals ex, neither
                // branch draws.
                return;
            }

            if (this.sx > this.ex)
            {
                // The end is now the left anchor. The direction from it to the start is (dx, -dy),
                // which is why the ray ends use ey - dy.
                float dx = this.sx - this.ex;
                float dy = this.ey - this.sy;
                if (dx > dy)
                {
                    dy = dy / dx * limitx;
                    dx = limitx;
                }
                else
                {
                    dx = dx / dy * limitx;
                    dy = limitx;
                }

                float dy1, dy2, dy3;
                dy1 = dy * 0.382F;
                dy2 = dy * 0.5F;
                dy3 = dy * 0.618F;

                // Ends at ey - dy * (1 - k), the mirror of the first branch, so the rays still
                // leave the left anchor toward the start.
                e.Graphics.DrawLine(this.Pen, this.ex, this.ey, this.ex + dx, this.ey - dy + dy1);
                e.Graphics.DrawLine(this.Pen, this.ex, this.ey, this.ex + dx, this.ey - dy + dy2);
                e.Graphics.DrawLine(this.Pen, this.ex, this.ey, this.ex + dx, this.ey - dy + dy3);
            }
        }

        /// <summary>
        /// Repeats OnPaint's branching from the stored coordinates and turns each ray into a quad
        /// reaching 3 pixels above and below it.
        /// </summary>
        public override Boolean IsVisible(Point point)
        {
            System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
            int limitx = 9999;
            if (this.sx < this.ex)
            {
                float dx = this.ex - this.sx;
                float dy = this.ey - this.sy;
                if (dx > dy)
                {
                    dy = dy / dx * limitx;
                    dx = limitx;
                }
                else
                {
                    dx = dx / dy * limitx;
                    dy = limitx;
                }
                // These give the same 61.8%, 50% and 38.2% ray ends that OnPaint draws.
                float dy1 = dy * 0.382F;
                float dy2 = dy * 0.5F;
                float dy3 = dy * 0.618F;

                gp.AddPolygon(new PointF[] { new PointF(sx, sy - 3),
                                        new PointF(sx + dx, sy + dy - dy1 - 3),
                                        new PointF(sx + dx, sy + dy - dy1 + 3),
                                        new PointF(sx, sy + 3)});
                gp.AddPolygon(new PointF[] { new PointF(sx, sy - 3),
                                        new PointF(sx + dx, sy + dy - dy2 - 3),
                                        new PointF(sx + dx, sy + dy - dy2 + 3),
                                        new PointF(sx, sy + 3)});
                gp.AddPolygon(new PointF[] { new PointF(sx, sy - 3),
                                        new PointF(sx + dx, sy + dy - dy3 - 3),
                                        new PointF(sx + dx, sy + dy - dy3 + 3),
                                        new PointF(sx, sy + 3)});
            }
            else if (this.sx > this.ex)
            {
                float dx = this.sx - this.ex;
                float dy = this.ey - this.sy;
                if (dx > dy)
                {
                    dy = dy / dx * limitx;
                    dx = limitx;
                }
                else
                {
                    dx = dx / dy * limitx;
                    dy = limitx;
                }
                float dy1 = dy * 0.382F;
                float dy2 = dy * 0.5F;
                float dy3 = dy * 0.618F;

                gp.AddPolygon(new PointF[] { new PointF(ex, ey - 3),
                                        new PointF(ex + dx, ey - dy + dy1 - 3),
                                        new PointF(ex + dx, ey - dy + dy1 + 3),
                                        new PointF(ex, ey + 3)});
                gp.AddPolygon(new PointF[] { new PointF(ex, ey - 3),
                                        new PointF(ex + dx, ey - dy + dy2 - 3),
                                        new PointF(ex + dx, ey - dy + dy2 + 3),
                                        new PointF(ex, ey + 3)});
                gp.AddPolygon(new PointF[] { new PointF(ex, ey - 3),
                                        new PointF(ex + dx, ey - dy + dy3 - 3),
                                        new PointF(ex + dx, ey - dy + dy3 + 3),
                                        new PointF(ex, ey + 3)});
            }

            // When sx equals ex, no polygon was added and the test returns false.
            Boolean result = gp.IsVisible(point);
            gp.Dispose();
            return result;
        }
    }
}
