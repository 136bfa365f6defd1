/*
 * Draws a lattice of 45-degree lines anchored at one bar and value: two diagonals cross at the
 * anchor, and copies of both repeat left and right every 25 bars. OnPaint converts startIndex and
 * startValue into the anchor pixel and saves it together with candleWidth. IsVisible rebuilds a
 * thin band around every line from those saved values, so hit testing follows the last paint.
 * Lines run from y 0 to the parent's full height, not only the chart area passed in. Only
 * startValue is added to the base class's JSON.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TellaVio.Drawing
{
    public class GannAngle : DrawingComponentBase
    {
        /// <summary>
        /// Anchor value, persisted as startValue.
        /// </summary>
        public float startValue;

        #region Drawing Component
        private int start_x;

        private int start_y;

        /// <summary>
        /// Bar width from the last paint, kept so IsVisible spaces the repeated bands exactly as
        /// the lines were drawn.
        /// </summary>
        private int candleWidth;

        public System.Drawing.Point StartPoint
        {
            get
            {
                return new System.Drawing.Point(this.start_x, this.start_y);
            }
        }

        #endregion

        public GannAngle(float startValue, int startIndex)
        {
            this.startValue = startValue;
            this.startIndex = startIndex;
        }

        /// <summary>
        /// a independent object contructor
        /// </summary>
        /// <param name="item"></param>
        public GannAngle(JObject item)
            : base(item)
        {
            this.startValue = (float)item["startValue"];
        }

        /// <summary>
        /// encode the object to JObject
        /// </summary>
        public override JObject ToJObject()
        {
            JObject ret = base.ToJObject();
            ret["startValue"] = this.startValue;
            return ret;
        }

        public override void OnPaint(PaintEventArgs e, int startX, int startY, int width, int height, float div, float max, int candleWidth, int scroll)
        {
            this.start_x = startX + width - candleWidth * (this.startIndex + scroll + 1) + candleWidth / 2;

            // Value to pixel row: max maps to startY and div is the value span covered by height.
            this.start_y = (int)((max - this.startValue) / div * height + startY);

            this.candleWidth = candleWidth;

            int endY = parent.Size.Height;
            // Moves one pixel right per pixel down, starting at x = start_x - start_y on row 0, so
            // it passes through the anchor. Example: anchor (400, 100) with a 500 px parent runs
            // from (300, 0) to (800, 500).
            e.Graphics.DrawLine(Pen,
                this.start_x - this.start_y,
                0,
                this.start_x + (endY - this.start_y),
                endY);

            // Mirror diagonal through the same anchor; the same example runs from (500, 0) to (0,
            // 500).
            e.Graphics.DrawLine(Pen,
                this.start_x + this.start_y,
                0,
                this.start_x - (endY - this.start_y),
                endY);

            // i takes 25, 50 up to 975, 39 steps, each drawing both diagonals shifted i bars right
            // and i bars left: 158 lines with the two above.
            for (int i = 25; i < 999; i += 25)
            {
                e.Graphics.DrawLine(Pen,
                    this.start_x - this.start_y + i * candleWidth,
                    0,
                    this.start_x + (endY - this.start_y) + i * candleWidth,
                    endY);

                e.Graphics.DrawLine(Pen,
                    this.start_x + this.start_y + i * candleWidth,
                    0,
                    this.start_x - (endY - this.start_y) + i * candleWidth,
                    endY);

                e.Graphics.DrawLine(Pen,
                    this.start_x - this.start_y - i * candleWidth,
                    0,
                    this.start_x + (endY - this.start_y) - i * candleWidth,
                    endY);

                e.Graphics.DrawLine(Pen,
                    this.start_x + this.start_y - i * candleWidth,
                    0,
                    this.start_x - (endY - this.start_y) - i * candleWidth,
                    endY);
            }
        }

        public override bool IsVisible(Point point)
        {
            GraphicsPath gp = new GraphicsPath();
            int endY = parent.Size.Height;
            // Each line becomes a parallelogram 3 px either side horizontally over the same rows,
            // added in the same order as OnPaint draws.
            gp.AddPolygon(new PointF[] {
                new PointF(this.start_x - this.start_y - 3, 0),
                new PointF(this.start_x + (endY - this.start_y) - 3, endY),
                new PointF(this.start_x + (endY - this.start_y) + 3, endY),
                new PointF(this.start_x - this.start_y + 3, 0)});
            gp.AddPolygon(new PointF[] {
                new PointF(this.start_x + this.start_y - 3, 0),
                new PointF(this.start_x - (endY - this.start_y) - 3, endY),
                new PointF(this.start_x - (endY - this.start_y) + 3, endY),
                new PointF(this.start_x + this.start_y + 3, 0)});
            // Same 39 shifts as OnPaint, spaced by the saved candleWidth.
            for (int i = 25; i < 999; i += 25)
            {
                gp.AddPolygon(new PointF[] {
                    new PointF(this.start_x - this.start_y - 3 + i * this.candleWidth, 0),
                    new PointF(this.start_x + (endY - this.start_y) - 3 + i * this.candleWidth, endY),
                    new PointF(this.start_x + (endY - this.start_y) + 3 + i * this.candleWidth, endY),
                    new PointF(this.start_x - this.start_y + 3 + i * this.candleWidth, 0)});
                gp.AddPolygon(new PointF[] {
                    new PointF(this.start_x + this.start_y - 3 + i * this.candleWidth, 0),
                    new PointF(this.start_x - (endY - this.start_y) - 3 + i * this.candleWidth, endY),
                    new PointF(this.start_x - (endY - this.start_y) + 3 + i * this.candleWidth, endY),
                    new PointF(this.start_x + this.start_y + 3 + i * this.candleWidth, 0)});


                gp.AddPolygon(new PointF[] {
                    new PointF(this.start_x - this.start_y - 3 - i * this.candleWidth, 0),
                    new PointF(this.start_x + (endY - this.start_y) - 3 - i * this.candleWidth, endY),
                    new PointF(this.start_x + (endY - this.start_y) + 3 - i * this.candleWidth, endY),
                    new PointF(this.start_x - this.start_y + 3 - i * this.candleWidth, 0)});
                gp.AddPolygon(new PointF[] {
                    new PointF(this.start_x + this.start_y - 3 - i * this.candleWidth, 0),
                    new PointF(this.start_x - (endY - this.start_y) - 3 - i * this.candleWidth, endY),
                    new PointF(this.start_x - (endY - this.start_y) + 3 - i * this.candleWidth, endY),
                    new PointF(this.start_x + this.start_y + 3 - i * this.candleWidth, 0)});
            }

            bool result = gp.IsVisible(point);
            gp.Dispose();
            return result;
        }

    }
}
