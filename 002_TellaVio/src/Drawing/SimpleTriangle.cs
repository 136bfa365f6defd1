/*
 * Draws a triangle with three corners: the start point, an apex halfway across at the end value's
 * height, and a far corner at the end index on the start value's baseline. It also hit-tests the
 * three edges. OnPaint caches the pixel coordinates in sx, sy, ex, ey for IsVisible and the point
 * properties. The apex x is not stored, so both methods recompute it from that cache.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using Newtonsoft.Json.Linq;

namespace TellaVio.Drawing
{
    /// <summary>
    /// Represents simple triangle between two points
    /// </summary>
    public class SimpleTriangle : DrawingComponentBase
    {
        int sx, sy, ex, ey;

        public float startValue;
        public float endValue;

        public SimpleTriangle(float startValue, float endValue, int startIndex, int endIndex)
            : base()
        {
            this.startValue = startValue;
            this.endValue = endValue;
            this.startIndex = startIndex;
            this.endIndex = endIndex;
        }

        public SimpleTriangle(JObject item)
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
            // Integer division truncates the apex x, so sx 100 and ex 201 give 150.
            int nex = (ex + sx) / 2;
            sy = (int)((max - startValue) / div * height + startY);
            ey = (int)((max - endValue) / div * height + startY);
            // Edges are drawn from the start to the apex, then from the apex to the far corner,
            // then along y = sy back to the start, which closes the shape.
            e.Graphics.DrawLine(Pen, sx, sy, nex, ey);
            e.Graphics.DrawLine(Pen, nex, ey, ex, sy);
            e.Graphics.DrawLine(Pen, ex, sy, sx, sy);
        }

        public override bool IsVisible(Point point)
        {
            int nex = (ex + sx) / 2;

            GraphicsPath path = new GraphicsPath();
            // Each edge becomes a quadrilateral reaching 3 pixels above and below it, matching the
            // three lines OnPaint draws.
            path.AddPolygon(new PointF[] { new PointF(sx, sy - 3), new PointF(nex, ey - 3), new PointF(nex, ey + 3), new PointF(sx, sy + 3) });
            path.AddPolygon(new PointF[] { new PointF(nex, ey - 3), new PointF(ex, sy - 3), new PointF(ex, sy + 3), new PointF(nex, ey + 3) });
            path.AddPolygon(new PointF[] { new PointF(ex, sy - 3), new PointF(sx, sy - 3), new PointF(sx, sy + 3), new PointF(ex, sy + 3) });
            bool result = path.IsVisible(point);
            path.Dispose();
            return result;
        }
    }
}
