/*
 * Draws one fitted straight line through a series over a range of bars. OnPaint gets slope,
 * intercept and point count from parent.GetLinearRegression, evaluates the fit at its first and
 * last points, converts both ends to pixels and stores them. IsVisible wraps the stored segment in
 * a 6 px band, so hit testing follows the last paint. Only key is added to the base class's JSON.
 */
using System;

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TellaVio.Drawing
{
    public class RegressionLine : DrawingComponentBase
    {
        private string key;

        #region Drawing Component

        private int start_x;

        private int start_y;

        private int end_x;

        private int end_y;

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

        #endregion 

        public string Key
        {
            get
            {
                return this.key;
            }
        }

        public RegressionLine(int startIndex, int endIndex, string key)
        {
            this.startIndex = startIndex;
            this.endIndex = endIndex;

            this.key = key;
        }

        /// <summary>
        /// a independent object contructor
        /// </summary>
        /// <param name="item"></param>
        public RegressionLine(JObject item)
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
            float alpha, beta;
            int count;
            // The value this call returns is not needed here; only the fit and the point count are
            // used.
            parent.GetLinearRegression(this.startIndex, this.endIndex, key, out alpha, out beta, out count);
            // After the decrement, positions 1 and count + 1 are the fit's first and last points.
            count--;
            float start_line_value = alpha * 1 + beta;
            float end_line_value = alpha * (count+1) + beta;

            // Bars the index span covers beyond the returned points, in pixels; with indexes 0 and
            // 10 and 8 points that is 3 bars.
            int end_index_to_be_draw = (Math.Abs(this.endIndex - this.startIndex) - count) * candleWidth;

            this.start_x = startX + width - candleWidth * (this.startIndex + scroll + 1) + candleWidth / 2;
            this.end_x = startX + width - candleWidth * (this.endIndex + scroll + 1) + candleWidth / 2;

            // With startIndex above endIndex the fitted values trade ends, putting position 1's
            // value at the endIndex x.
            if (this.startIndex > this.endIndex)
            {
                float t = start_line_value;
                start_line_value = end_line_value;
                end_line_value = t;
            }

            // The shortening always moves the right-hand (larger) x leftward.
            if (this.start_x > this.end_x)
            {
                this.start_x -= end_index_to_be_draw;
            }
            else
            {
                this.end_x -= end_index_to_be_draw;
            }

            this.start_y = (int)((max - start_line_value) / div * height + startY);
            this.end_y = (int)((max - end_line_value) / div * height + startY);

            e.Graphics.DrawLine(Pen, start_x, start_y, end_x, end_y);
        }

        public override bool IsVisible(Point point)
        {
            GraphicsPath gp = new GraphicsPath();
            // Band 3 px above and below the stored segment, following its slope.
            gp.AddPolygon(new PointF[] {
                    new PointF(this.start_x, this.start_y - 3),
                    new PointF(this.end_x, this.end_y - 3),
                    new PointF(this.end_x, this.end_y + 3),
                    new PointF(this.start_x, this.start_y + 3)});
            bool result = gp.IsVisible(point);
            gp.Dispose();
            return result;
        }

    }
}
