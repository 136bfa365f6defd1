/*
 * Draws five horizontal lines dividing the span between one series' lowest and highest values over
 * a range of bars into quarters; the middle line is dashed and reaches far to the right. OnPaint
 * asks parent.GetMinMax for both extremes between startIndex and endIndex, converts them and the
 * two bar indexes to pixels and stores them. IsVisible rebuilds a 6 px band around each of the
 * same five lines from those stored pixels, so it reflects the last paint. StartPoint and EndPoint
 * expose only the x positions. Only key is added to the base class's JSON.
 */
using System;

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TellaVio.Drawing
{
    public class QuadrantLine : DrawingComponentBase
    {
        /// <summary>
        /// Series name passed to parent.GetMinMax.
        /// </summary>
        private string key;

        private int start_x;

        private int start_y;

        private int end_x;

        private int end_y;

        public string Key
        {
            get
            {
                return this.key;
            }
        }

        public int StartPoint
        {
            get
            {
                return this.start_x;
            }
        }

        public int EndPoint
        {
            get
            {
                return this.end_x;
            }
        }

        public QuadrantLine(int startIndex, int endIndex, string key)
        {
            this.startIndex = startIndex;
            this.endIndex = endIndex;
            this.key = key;
        }

        /// <summary>
        /// a independent object contructor
        /// </summary>
        /// <param name="item"></param>
        public QuadrantLine(JObject item)
            : base(item)
        {
            this.key = (string)item["key"];
        }

        /// <summary>
        /// encode the object to JObject
        /// </summary>
        public override JObject ToJObject()
        {
            JObject ret = base.ToJObject();
            ret["key"] = this.key;
            return ret;
        }

        public override void OnPaint(PaintEventArgs e, int startX, int startY, int width, int height, float div, float max, int candleWidth, int scroll)
        {
            float min_value, max_value;
            parent.GetMinMax(this.startIndex, this.endIndex, key, out min_value, out max_value);

            // Index 0 at scroll 0 is the rightmost bar; each index moves one candleWidth left, and
            // the half width centres the point on its bar.
            this.start_x = startX + width - candleWidth * (this.startIndex + scroll + 1) + candleWidth / 2;
            this.end_x = startX + width - candleWidth * (this.endIndex + scroll + 1) + candleWidth / 2;

            // start_y is the row of the minimum and end_y that of the maximum; rows grow downward,
            // so the larger value gets the smaller y.
            this.start_y = (int)((max - min_value) / div * height + startY);
            this.end_y = (int)((max - max_value) / div * height + startY);

            // Pixel height between the outer lines; the next three values are one, two and three
            // quarters of it. Example: start_y 300 and end_y 100 give diff 200 and offsets 50, 100
            // and 150.
            float diff = Math.Abs(this.end_y - this.start_y);

            float div_3 = diff / 4;
            float div_6 = diff / 4 * 2;
            float div_9 = diff / 4 * 3;

            // Holds the left-hand x of the two ends, where the dashed middle line begins.
            int bigger_x = Math.Min(this.start_x, this.end_x);

            // Lines are laid out downward from whichever stored row is higher on screen. In the
            // example above they fall at y 100, 150, 200 (dashed), 250 and 300.
            if (start_y > end_y)
            {
                e.Graphics.DrawLine(Pen, start_x, end_y, end_x, end_y);
                e.Graphics.DrawLine(Pen, start_x, end_y + div_3, end_x, end_y + div_3);
                // Only the middle line is dashed, and it runs 9999 px right from the left end; the
                // pen returns to Solid right after, so the remaining lines draw solid.
                Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                e.Graphics.DrawLine(Pen, bigger_x, end_y + div_6,
                    bigger_x + 9999,
                    end_y + div_6);
                Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                e.Graphics.DrawLine(Pen, start_x, end_y + div_9, end_x, end_y + div_9);
                e.Graphics.DrawLine(Pen, start_x, start_y, end_x, start_y);
            }
            else
            {
                e.Graphics.DrawLine(Pen, start_x, start_y, end_x, start_y);
                e.Graphics.DrawLine(Pen, start_x, start_y + div_3, end_x, start_y + div_3);
                Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                e.Graphics.DrawLine(Pen, bigger_x, start_y + div_6,
                    bigger_x + 9999,
                    start_y + div_6);
                Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                e.Graphics.DrawLine(Pen, start_x, start_y + div_9, end_x, start_y + div_9);
                e.Graphics.DrawLine(Pen, start_x, end_y, end_x, end_y);
            }
        }

        public override bool IsVisible(Point point)
        {
            // Bands are added at the same offsets and in the same order as OnPaint draws, each
            // reaching 3 px above and below its line; the path uses Winding rather than the
            // default alternate fill mode.
            GraphicsPath gp = new GraphicsPath(FillMode.Winding);
            float diff = Math.Abs(this.end_y - this.start_y);

            float div_3 = diff / 4;
            float div_6 = diff / 4 * 2;
            float div_9 = diff / 4 * 3;

            int bigger_x = Math.Min(this.start_x, this.end_x);
            // Same choice of top row as OnPaint, so each band sits on a drawn line.
            if (start_y > end_y)
            {
                gp.AddPolygon(new PointF[] {
                    new PointF(start_x, end_y - 3),
                    new PointF(end_x, end_y - 3),
                    new PointF(end_x, end_y + 3),
                    new PointF(start_x, end_y + 3)});
                gp.AddPolygon(new PointF[] {
                    new PointF(start_x, end_y + div_3 - 3),
                    new PointF(end_x, end_y + div_3 - 3),
                    new PointF(end_x, end_y + div_3 + 3),
                    new PointF(start_x, end_y + div_3 + 3)});
                // Band for the dashed middle line, matching its 9999 px reach.
                gp.AddPolygon(new PointF[] {
                    new PointF(bigger_x, end_y + div_6 - 3),
                    new PointF(bigger_x + 9999, end_y + div_6 - 3),
                    new PointF(bigger_x + 9999, end_y + div_6 + 3),
                    new PointF(bigger_x, end_y + div_6 + 3)});
                gp.AddPolygon(new PointF[] {
                    new PointF(start_x, end_y + div_9 - 3),
                    new PointF(end_x, end_y + div_9 - 3),
                    new PointF(end_x, end_y + div_9 + 3),
                    new PointF(start_x, end_y + div_9 + 3)});
                gp.AddPolygon(new PointF[] {
                    new PointF(start_x, start_y - 3),
                    new PointF(end_x, start_y - 3),
                    new PointF(end_x, start_y + 3),
                    new PointF(start_x, start_y + 3)});
            }
            else
            {
                gp.AddPolygon(new PointF[] {
                    new PointF(start_x, start_y - 3),
                    new PointF(end_x, start_y - 3),
                    new PointF(end_x, start_y + 3),
                    new PointF(start_x, start_y + 3)});
                gp.AddPolygon(new PointF[] {
                    new PointF(start_x, start_y + div_3 - 3),
                    new PointF(end_x, start_y + div_3 - 3),
                    new PointF(end_x, start_y + div_3 + 3),
                    new PointF(start_x, start_y + div_3 + 3)});
                gp.AddPolygon(new PointF[] {
                    new PointF(bigger_x, start_y + div_6 - 3),
                    new PointF(bigger_x + 9999, start_y + div_6 - 3),
                    new PointF(bigger_x + 9999, start_y + div_6 + 3),
                    new PointF(bigger_x, start_y + div_6 + 3)});
                gp.AddPolygon(new PointF[] {
                    new PointF(start_x, start_y + div_9 - 3),
                    new PointF(end_x, start_y + div_9 - 3),
                    new PointF(end_x, start_y + div_9 + 3),
                    new PointF(start_x, start_y + div_9 + 3)});
                gp.AddPolygon(new PointF[] {
                    new PointF(start_x, end_y - 3),
                    new PointF(end_x, end_y - 3),
                    new PointF(end_x, end_y + 3),
                    new PointF(start_x, end_y + 3)});
            }

            bool result = gp.IsVisible(point);
            gp.Dispose();
            return result;
        }
    }
}
