/*
 * Draws a five-segment wave from three anchored price/candle points. The first two legs join the
 * anchors. The next three repeat the first leg, then the second, then the first again, extending
 * the path from the end point. OnPaint stores every vertex, and StartPoint, MidPoint, EndPoint and
 * IsVisible read those stored vertices. Labels 1 to 4 mark the second through fifth vertices.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Newtonsoft.Json.Linq;

namespace TellaVio.Drawing
{
    public class ElliotWave : DrawingComponentBase
    {
        /// <summary>
        /// Prices of the three anchors, serialized alongside the base indexes.
        /// </summary>
        public float startValue;
        public float midValue;
        public float endValue;

        public ElliotWave(float startValue, float midValue, float endValue, int startIndex, int midIndex, int endIndex)
        {
            this.startValue = startValue;
            this.midValue = midValue;
            this.endValue = endValue;
            base.startIndex = startIndex;
            base.midIndex = midIndex;
            base.endIndex = endIndex;
        }

        /// <summary>
        /// The base constructor reads the indexes; this one additionally requires startValue,
        /// midValue and endValue.
        /// </summary>
        public ElliotWave(JObject item) : base(item)
        {
            this.startValue = (float)item["startValue"];
            this.midValue = (float)item["midValue"];
            this.endValue = (float)item["endValue"];
        }

        public override JObject ToJObject()
        {
            JObject json = base.ToJObject();
            json["startValue"] = this.startValue;
            json["midValue"] = this.midValue;
            json["endValue"] = this.endValue;
            return json;
        }

        /// <summary>
        /// Screen vertices from the last OnPaint. s, m and e are the anchors, and 1 to 3 are the
        /// projected points. All are zero until the first paint.
        /// </summary>
        int sx, sy;
        int mx, my;
        int ex, ey;
        int x1, y1;
        int x2, y2;
        int x3, y3;
        public Point StartPoint { get { return new Point(this.sx, this.sy); } }
        public Point MidPoint { get { return new Point(this.mx, this.my); } }
        public Point EndPoint { get { return new Point(this.ex, this.ey); } }

        /// <summary>
        /// Used only for the numeric labels. Neither is serialized, and TextBrush must be non-null
        /// when painting because DrawString rejects a null brush.
        /// </summary>
        public Brush TextBrush { get; set; }
        public StringFormat StringFormat { get; set; }

        public override void OnPaint(PaintEventArgs e, int startX, int startY, int width, int height, float div, float max, int candleWidth, int scroll)
        {
            // Example: startX 0, width 500, candleWidth 10, scroll 0, index 0 gives 500 - 10 + 5 =
            // 495, the middle of the last candle. Index 3 gives 465.
            this.sx = startX + width - candleWidth * (startIndex + scroll + 1) + candleWidth / 2;
            this.mx = startX + width - candleWidth * (midIndex + scroll + 1) + candleWidth / 2;
            this.ex = startX + width - candleWidth * (endIndex + scroll + 1) + candleWidth / 2;
            // Example: max 110, div 20, height 200, startY 10 and a price of 100 give (10 / 20) *
            // 200 + 10 = 110.
            this.sy = (int)((max - this.startValue) / div * height + startY);
            this.my = (int)((max - this.midValue) / div * height + startY);
            this.ey = (int)((max - this.endValue) / div * height + startY);

            // a is the first leg (start to mid) and c the second (mid to end). For s (0,100), m
            // (10,80), e (20,90): a = (10,-20), c = (10,10), giving (30,70), (40,80) and (50,60).
            int ax = this.mx - this.sx;
            int ay = this.my - this.sy;
            int cx = this.ex - this.mx;
            int cy = this.ey - this.my;
            this.x1 = this.ex + ax;
            this.y1 = this.ey + ay;
            this.x2 = this.x1 + cx;
            this.y2 = this.y1 + cy;
            this.x3 = this.x2 + ax;
            this.y3 = this.y2 + ay;
            e.Graphics.DrawLine(this.Pen, sx, sy, mx, my);
            e.Graphics.DrawLine(this.Pen, mx, my, ex, ey);
            e.Graphics.DrawLine(this.Pen, ex, ey, x1, y1);
            e.Graphics.DrawLine(this.Pen, x1, y1, x2, y2);
            e.Graphics.DrawLine(this.Pen, x2, y2, x3, y3);
            // Each label sits in a 12x15 box drawn 17 pixels above its vertex so it clears the
            // line. The text rectangle is 2 pixels wider than the filled box.
            e.Graphics.FillRectangle(this.Brush, new RectangleF(mx - 6, my - 17, 12, 15));
            e.Graphics.DrawString("1", this.parent.parent.FontUse, this.TextBrush, new RectangleF(mx - 6, my - 17, 14, 15), this.StringFormat);
            e.Graphics.FillRectangle(this.Brush, new RectangleF(ex - 6, ey - 17, 12, 15));
            e.Graphics.DrawString("2", this.parent.parent.FontUse, this.TextBrush, new RectangleF(ex - 6, ey - 17, 14, 15), this.StringFormat);
            e.Graphics.FillRectangle(this.Brush, new RectangleF(x1 - 6, y1 - 17, 12, 15));
            e.Graphics.DrawString("3", this.parent.parent.FontUse, this.TextBrush, new RectangleF(x1 - 6, y1 - 17, 14, 15), this.StringFormat);
            e.Graphics.FillRectangle(this.Brush, new RectangleF(x2 - 6, y2 - 17, 12, 15));
            e.Graphics.DrawString("4", this.parent.parent.FontUse, this.TextBrush, new RectangleF(x2 - 6, y2 - 17, 14, 15), this.StringFormat);
        }

        /// <summary>
        /// Wraps each of the five segments in a quad offset 3 pixels above and below, and tests the
        /// point against all of them together.
        /// </summary>
        public override Boolean IsVisible(Point point)
        {
            System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
            gp.AddPolygon(new PointF[] { new PointF(sx, sy - 3),
                                        new PointF(mx, my - 3),
                                        new PointF(mx, my + 3),
                                        new PointF(sx, sy + 3)});
            gp.AddPolygon(new PointF[] { new PointF(mx, my - 3),
                                        new PointF(ex, ey - 3),
                                        new PointF(ex, ey + 3),
                                        new PointF(mx, my + 3)});
            gp.AddPolygon(new PointF[] { new PointF(ex, ey - 3),
                                        new PointF(x1, y1 - 3),
                                        new PointF(x1, y1 + 3),
                                        new PointF(ex, ey + 3)});
            gp.AddPolygon(new PointF[] { new PointF(x1, y1 - 3),
                                        new PointF(x2, y2 - 3),
                                        new PointF(x2, y2 + 3),
                                        new PointF(x1, y1 + 3)});
            gp.AddPolygon(new PointF[] { new PointF(x2, y2 - 3),
                                        new PointF(x3, y3 - 3),
                                        new PointF(x3, y3 + 3),
                                        new PointF(x2, y2 + 3)});

            // The path is rebuilt on every call and disposed here, so nothing but the vertex
            // fields survives between calls.
            Boolean result = gp.IsVisible(point);
            gp.Dispose();
            return result;
        }
    }
}
