/*
 * Draws an axis-aligned rectangle between two points, each a bar index and a value, and hit-tests
 * only near its four edges. OnPaint converts both points to pixels, stores them and draws the box
 * with its corners sorted. IsVisible builds a 6 px band along each edge from the stored corners,
 * so clicks well inside the rectangle, away from its edges, do not count. startValue and endValue
 * are added to the base class's JSON.
 */
using System;

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TellaVio.Drawing
{
    public class SimpleRectangle : DrawingComponentBase
    {
        /// <summary>
        /// Values of the two corners; with startIndex and endIndex they fix the rectangle.
        /// </summary>
        public float startValue;
        public float endValue;

        #region Drawing Component
        private int start_x;

        private int start_y;

        public System.Drawing.Point StartPoint
        {
            get
            {
                return new System.Drawing.Point(this.start_x, this.start_y);
            }
        }

        private int end_x;

        private int end_y;

        public System.Drawing.Point EndPoint
        {
            get
            {
                return new System.Drawing.Point(this.end_x, this.end_y);
            }
        }
        #endregion

        public SimpleRectangle(float startValue, float endValue, int startIndex, int endIndex)
        {
            this.startValue = startValue;
            this.endValue = endValue;
            this.startIndex = startIndex;
            this.endIndex = endIndex;
        }

        /// <summary>
        /// a independent object contructor
        /// </summary>
        /// <param name="item"></param>
        public SimpleRectangle(JObject item)
            : base(item)
        {
            this.startValue = (float)item["startValue"];
            this.endValue = (float)item["endValue"];
        }

        /// <summary>
        /// encode the object to JObject
        /// </summary>
        public override JObject ToJObject()
        {
            JObject ret = base.ToJObject();
            ret["startValue"] = this.startValue;
            ret["endValue"] = this.endValue;
            return ret;
        }

        public override void OnPaint(PaintEventArgs e, int startX, int startY, int width, int height, float div, float max, int candleWidth, int scroll)
        {
            // Index 0 at scroll 0 is the rightmost bar; each index moves one candleWidth left and
            // the half width centres on the bar.
            this.start_x = startX + width - candleWidth * (this.startIndex + scroll + 1) + candleWidth / 2;
            this.end_x = startX + width - candleWidth * (this.endIndex + scroll + 1) + candleWidth / 2;

            // max maps to startY and div is the value span over height, so larger values sit
            // higher. Example: max 110, div 20, height 200, startY 0, value 100 gives y 100.
            this.start_y = (int)((max - this.startValue) / div * height + startY);
            this.end_y = (int)((max - this.endValue) / div * height + startY);

            // Top-left corner and positive size, so either point may be the upper or left one.
            int x = this.start_x < this.end_x ? this.start_x : this.end_x;
            int y = this.start_y < this.end_y ? this.start_y : this.end_y;
            int width2 = Math.Abs(this.end_x - this.start_x);
            int height2 = Math.Abs(this.end_y - this.start_y);

            // A zero side becomes 1 so points on one row or column still give a 1 px box.
            if (width2 == 0) width2 = 1;
            if (height2 == 0) height2 = 1;

            e.Graphics.DrawRectangle(Pen, x, y, width2, height2);
        }

        public override bool IsVisible(Point point)
        {
            GraphicsPath gp = new GraphicsPath();
            // Bands, 3 px either side, go along the edge at start_y, then the edges at end_x,
            // end_y and start_x. They use the raw corners, since a polygon covers the same area
            // whichever corner comes first.
            gp.AddPolygon(new PointF[] {
                    new PointF(this.start_x, this.start_y - 3),
                    new PointF(this.end_x, this.start_y - 3),
                    new PointF(this.end_x, this.start_y + 3),
                    new PointF(this.start_x, this.start_y + 3)});
            gp.AddPolygon(new PointF[] {
                new PointF(this.end_x - 3, this.start_y),
                new PointF(this.end_x - 3, this.end_y),
                new PointF(this.end_x + 3, this.end_y),
                new PointF(this.end_x + 3, this.start_y)});
            gp.AddPolygon(new PointF[] {
                    new PointF(this.start_x, this.end_y - 3),
                    new PointF(this.end_x, this.end_y - 3),
                    new PointF(this.end_x, this.end_y + 3),
                    new PointF(this.start_x, this.end_y + 3)});
            gp.AddPolygon(new PointF[] {
                    new PointF(this.start_x - 3, this.start_y),
                    new PointF(this.start_x - 3, this.end_y),
                    new PointF(this.start_x + 3, this.end_y),
                    new PointF(this.start_x + 3, this.start_y)});
            bool result = gp.IsVisible(point);
            gp.Dispose();
            return result;
        }

    }
}
