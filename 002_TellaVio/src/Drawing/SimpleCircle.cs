/*
 * Draws an ellipse inscribed in the box between two points, each a bar index and a value, and
 * hit-tests near its outline. OnPaint converts both points to pixels and stores them. IsVisible
 * rebuilds the box from those stored pixels, so it matches the last paint. startValue and endValue
 * are added to the base JSON.
 */
using System;

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TellaVio.Drawing
{
    public class SimpleCircle : DrawingComponentBase
    {
        /// <summary>
        /// Values of the two corner points; with startIndex and endIndex they fix the box.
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

        public SimpleCircle(float startValue, float endValue, int startIndex, int endIndex)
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
        public SimpleCircle(JObject item)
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
            // Index 0 at scroll 0 is the rightmost bar, moving one candleWidth left per index and
            // centred by the half width.
            this.start_x = startX + width - candleWidth * (this.startIndex + scroll + 1) + candleWidth / 2;
            this.end_x = startX + width - candleWidth * (this.endIndex + scroll + 1) + candleWidth / 2;

            this.start_y = (int)((max - this.startValue) / div * height + startY);
            this.end_y = (int)((max - this.endValue) / div * height + startY);

            // The box is taken from the top-left corner with positive size, so the two points may
            // come in any order.
            int x = this.start_x < this.end_x ? this.start_x : this.end_x;
            int y = this.start_y < this.end_y ? this.start_y : this.end_y;
            int width2 = Math.Abs(this.end_x - this.start_x);
            int height2 = Math.Abs(this.end_y - this.start_y);

            // A zero side is raised to 1 so points sharing a row or column still give the arc a
            // box.
            if (width2 == 0) width2 = 1;
            if (height2 == 0) height2 = 1;
            e.Graphics.DrawArc(Pen, x, y, width2, height2, 0, 360);
        }

        public override bool IsVisible(Point point)
        {
            int x = this.start_x < this.end_x ? this.start_x : this.end_x;
            int y = this.start_y < this.end_y ? this.start_y : this.end_y;
            int width = Math.Abs(this.end_x - this.start_x);
            int height = Math.Abs(this.end_y - this.start_y);

            if (width == 0) width = 1;
            if (height == 0) height = 1;

            GraphicsPath gp = new GraphicsPath();
            gp.StartFigure();
            // Outer arc on the box grown 2 px each side and inner arc on the drawn box, both
            // spanning 350 degrees, joined into one closed figure, so hits come mainly from the
            // thin area between the two arcs rather than the whole ellipse.
            gp.AddArc(x - 2, y - 2, width + 4, height + 4, 0, 350);
            gp.AddArc(x, y, width, height, 0, 350);
            gp.CloseFigure();

            bool result = gp.IsVisible(point);
            gp.Dispose();
            return result;
        }
    }
}
