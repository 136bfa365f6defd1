/*
 * Draws four horizontal lines across a span of candles. Two sit at values obtained from the parent
 * for that index range and key, and two split the gap between them into thirds. The values are
 * fetched again on every paint, and JSON stores only the key beyond the base fields. OnPaint
 * caches pixel coordinates in sx, sy, ex, ey, which IsVisible uses to build matching 6-pixel
 * bands. StartPoint and EndPoint expose only the x ends.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using Newtonsoft.Json.Linq;

namespace TellaVio.Drawing
{
    public class TrizoneLine : DrawingComponentBase
    {
        /// <summary>
        /// Passed to the parent's GetMinMax together with the index range, and saved and loaded
        /// under "key".
        /// </summary>
        string key;
        int sx, sy, ex, ey;

        public int StartPoint
        {
            get { return sx; }
        }

        public int EndPoint
        {
            get { return ex; }
        }

        public string Key
        {
            get { return key; }
        }

        public TrizoneLine(int startIndex, int endIndex, string key)
            : base()
        {
            this.startIndex = startIndex;
            this.endIndex = endIndex;
            this.key = key;
        }

        public TrizoneLine(JObject item)
            : base(item)
        {
            key = (string)item["key"];
        }

        public override JObject ToJObject()
        {
            JObject item = base.ToJObject();
            item["key"] = key;
            return item;
        }

        public override void OnPaint(PaintEventArgs e, int startX, int startY, int width, int height, float div, float max, int candleWidth, int scroll)
        {
            float startValue;
            float endValue;
            // startValue and endValue are filled in by the parent call, and the branches below
            // work whichever of them is larger.
            parent.GetMinMax(startIndex, endIndex, key, out startValue, out endValue);
            sx = startX + width - candleWidth * (startIndex + scroll + 1) + candleWidth / 2;
            ex = startX + width - candleWidth * (endIndex + scroll + 1) + candleWidth / 2;
            sy = (int)((max - startValue) / div * height + startY);
            ey = (int)((max - endValue) / div * height + startY);
            // Example: sy 300 and ey 150 give gy 150, f1 50 and f2 100, so the lines sit at y 150,
            // 200, 250 and 300.
            float gy = Math.Abs(ey - sy);
            float f1 = (gy / 3f);
            float f2 = (gy / 3f) * 2;
            // Both branches draw the same four levels, measuring the thirds downward from
            // whichever of sy and ey has the smaller y.
            if (sy > ey)
            {
                e.Graphics.DrawLine(Pen, sx, ey, ex, ey);
                e.Graphics.DrawLine(Pen, sx, ey + f1, ex, ey + f1);
                e.Graphics.DrawLine(Pen, sx, ey + f2, ex, ey + f2);
                e.Graphics.DrawLine(Pen, sx, sy, ex, sy);
            }
            else
            {
                e.Graphics.DrawLine(Pen, sx, sy, ex, sy);
                e.Graphics.DrawLine(Pen, sx, sy + f1, ex, sy + f1);
                e.Graphics.DrawLine(Pen, sx, sy + f2, ex, sy + f2);
                e.Graphics.DrawLine(Pen, sx, ey, ex, ey);
            }
        }

        public override bool IsVisible(Point point)
        {
            // Winding fill keeps a point inside where bands overlap, as happens when levels are
            // under 6 pixels apart, because every polygon runs in the same direction.
            GraphicsPath path = new GraphicsPath(FillMode.Winding);

            float gy = Math.Abs(ey - sy);
            float f1 = (gy / 3f);
            float f2 = (gy / 3f) * 2;
            if (sy > ey)
            {
                path.AddPolygon(new PointF[] { new PointF(sx, ey - 3), new PointF(ex, ey - 3), new PointF(ex, ey + 3), new PointF(sx, ey + 3) });
                path.AddPolygon(new PointF[] { new PointF(sx, ey + f1 - 3), new PointF(ex, ey + f1 - 3), new PointF(ex, ey + f1 + 3), new PointF(sx, ey + f1 + 3) });
                path.AddPolygon(new PointF[] { new PointF(sx, ey + f2 - 3), new PointF(ex, ey + f2 - 3), new PointF(ex, ey + f2 + 3), new PointF(sx, ey + f2 + 3) });
                path.AddPolygon(new PointF[] { new PointF(sx, sy - 3), new PointF(ex, sy - 3), new PointF(ex, sy + 3), new PointF(sx, sy + 3) });
            }
            else
            {
                path.AddPolygon(new PointF[] { new PointF(sx, sy - 3), new PointF(ex, sy - 3), new PointF(ex, sy + 3), new PointF(sx, sy + 3) });
                path.AddPolygon(new PointF[] { new PointF(sx, sy + f1 - 3), new PointF(ex, sy + f1 - 3), new PointF(ex, sy + f1 + 3), new PointF(sx, sy + f1 + 3) });
                path.AddPolygon(new PointF[] { new PointF(sx, sy + f2 - 3), new PointF(ex, sy + f2 - 3), new PointF(ex, sy + f2 + 3), new PointF(sx, sy + f2 + 3) });
                path.AddPolygon(new PointF[] { new PointF(sx, ey - 3), new PointF(ex, ey - 3), new PointF(ex, ey + 3), new PointF(sx, ey + 3) });
            }

            bool result = path.IsVisible(point);
            path.Dispose();
            return result;
        }
    }
}
