/*
 * Draws a dashed segment between two chart points plus two solid rays fanning out from whichever
 * point is further left. The rays run at one third and two thirds of the segment's slope and
 * extend far past the visible area. OnPaint caches the pixel points in sx, sy, ex, ey. IsVisible
 * repeats the same ray geometry from that cache to build 6-pixel hit bands, so it matches the last
 * paint. When both points share the same x, nothing is drawn and no point hits.
 */
using System.Drawing;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace TellaVio.Drawing
{
    public class SupportResistance : DrawingComponentBase
    {
        int sx, sy, ex, ey;

        public float startValue;
        public float endValue;

        public SupportResistance(float startValue, float endValue, int startIndex, int endIndex)
            : base()
        {
            this.startValue = startValue;
            this.endValue = endValue;
            this.startIndex = startIndex;
            this.endIndex = endIndex;
        }

        public SupportResistance(JObject item)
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
            sx = startX + width - candleWidth * (startIndex + scroll + 1) + candleWidth / 2;
            ex = startX + width - candleWidth * (endIndex + scroll + 1) + candleWidth / 2;
            sy = (int)((max - startValue) / div * height + startY);
            ey = (int)((max - endValue) / div * height + startY);
            // The direction (w, h) is scaled so its larger component becomes 9999 pixels, which
            // keeps the slope while pushing the ray ends off screen.
            int zoom = 9999;
            if (sx < ex)
            {
                float w = ex - sx;
                float h = ey - sy;
                // A negative h (end above start on screen) always takes this branch, leaving w at
                // 9999 and h negative.
                if (w > h)
                {
                    h = h / w * zoom;
                    w = zoom;
                }
                else
                {
                    w = w / h * zoom;
                    h = zoom;
                }
                // Example: start (100, 200) and end (200, 150) give w 100 and h -50, scaled to w
                // 9999 and h -4999.5. Then f1 is -1666.5 and f2 is -3333, so the rays end at y
                // -3133 and -1466.5, at two thirds and one third of the dashed line's slope.
                float f1 = (h / 3f);
                float f2 = (h / 3f) * 2;

                Pen.DashStyle = DashStyle.Dash;
                e.Graphics.DrawLine(Pen, sx, sy, ex, ey);
                Pen.DashStyle = DashStyle.Solid;
                e.Graphics.DrawLine(Pen, sx, sy, sx + w, sy + h - f1);
                e.Graphics.DrawLine(Pen, sx, sy, sx + w, sy + h - f2);
            }
            else if (sx > ex)
            {
                // Here the end point is on the left, so the rays start at (ex, ey). Their ends
                // subtract h because the vector from the end point to the start point is (w, -h).
                float w = sx - ex;
                float h = ey - sy;
                if (w > h)
                {
                    h = h / w * zoom;
                    w = zoom;
                }
                else
                {
                    w = w / h * zoom;
                    h = zoom;
                }
                float f1 = (h / 3f);
                float f2 = (h / 3f) * 2;

                Pen.DashStyle = DashStyle.Dash;
                e.Graphics.DrawLine(Pen, ex, ey, sx, sy);
                Pen.DashStyle = DashStyle.Solid;
                e.Graphics.DrawLine(Pen, ex, ey, ex + w, ey - h + f1);
                e.Graphics.DrawLine(Pen, ex, ey, ex + w, ey - h + f2);
            }
        }

        public override bool IsVisible(Point point)
        {
            GraphicsPath path = new GraphicsPath();

            int zoom = 9999;
            if (sx < ex)
            {
                float w = ex - sx;
                float h = ey - sy;
                if (w > h)
                {
                    h = h / w * zoom;
                    w = zoom;
                }
                else
                {
                    w = w / h * zoom;
                    h = zoom;
                }
                float f1 = (h / 3f);
                float f2 = (h / 3f) * 2;
                // Each polygon is a drawn line thickened to 3 pixels above and below it, and the
                // scaling repeats OnPaint exactly.
                path.AddPolygon(new PointF[] { new PointF(sx, sy - 3), new PointF(ex, ey - 3), new PointF(ex, ey + 3), new PointF(sx, sy + 3) });
                path.AddPolygon(new PointF[] { new PointF(sx, sy - 3), new PointF(sx + w, sy + h - f1 - 3), new PointF(sx + w, sy + h - f1 + 3), new PointF(sx, sy + 3) });
                path.AddPolygon(new PointF[] { new PointF(sx, sy - 3), new PointF(sx + w, sy + h - f2 - 3), new PointF(sx + w, sy + h - f2 + 3), new PointF(sx, sy + 3) });
            }
            else if (sx > ex)
            {
                float w = sx - ex;
                float h = ey - sy;
                if (w > h)
                {
                    h = h / w * zoom;
                    w = zoom;
                }
                else
                {
                    w = w / h * zoom;
                    h = zoom;
                }
                float f1 = (h / 3f);
                float f2 = (h / 3f) * 2;
                path.AddPolygon(new PointF[] { new PointF(ex, ey - 3), new PointF(sx, sy - 3), new PointF(sx, sy + 3), new PointF(ex, ey + 3) });
                path.AddPolygon(new PointF[] { new PointF(ex, ey - 3), new PointF(ex + w, ey - h + f1 - 3), new PointF(ex + w, ey - h + f1 + 3), new PointF(ex, ey + 3) });
                path.AddPolygon(new PointF[] { new PointF(ex, ey - 3), new PointF(ex + w, ey - h + f2 - 3), new PointF(ex + w, ey - h + f2 + 3), new PointF(ex, ey + 3) });
            }

            // If sx equals ex, neither branch adds a shape and the empty path reports false.
            bool result = path.IsVisible(point);
            path.Dispose();
            return result;
        }
    }
}
