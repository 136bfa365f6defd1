/*
 * Draws vertical lines across the parent's height: a dashed line at the anchor candle, then solid
 * lines at Fibonacci candle offsets to its right. Only startIndex is used. OnPaint stores the
 * anchor x and the candle width, and IsVisible rebuilds 6-pixel-wide bands around the same lines
 * from them. Before the first paint the stored width is 0, so every band collapses onto the
 * anchor.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Newtonsoft.Json.Linq;

namespace TellaVio.Drawing
{
    public class FibonacciTimeZone : DrawingComponentBase
    {
        /// <summary>
        /// Sets only the start index; the mid and end indexes keep their defaults but are still
        /// serialized.
        /// </summary>
        public FibonacciTimeZone(int startIndex)
        {
            base.startIndex = startIndex;
        }
        public FibonacciTimeZone(JObject item) : base(item)
        {
        }
        /// <summary>
        /// Values from the last OnPaint that IsVisible depends on.
        /// </summary>
        int sx;
        int candleWidth;
        /// <summary>
        /// Only an x coordinate, because the lines are vertical.
        /// </summary>
        public int StartPoint { get { return this.sx; } }

        public override void OnPaint(PaintEventArgs e, int startX, int startY, int width, int height, float div, float max, int candleWidth, int scroll)
        {
            // Lines run from y 0 to the parent's height rather than from startY.
            this.sx = startX + width - candleWidth * (startIndex + scroll + 1) + candleWidth / 2;
            this.candleWidth = candleWidth;
            // Only the anchor line is dashed. The pen is then set back to Solid, which also leaves
            // it Solid for later users.
            this.Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            e.Graphics.DrawLine(this.Pen, sx, 0, sx, this.parent.Size.Height);
            this.Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            int fibonacciNumber1, fibonacciNumber2, fibonacciNumber3;
            fibonacciNumber1 = 0;
            fibonacciNumber2 = 1;
            fibonacciNumber3 = 1;
            // Visits offsets 1, 2, 3, 5, 8 and so on up to 987, then stops at 1597: 15 lines in
            // all.
            while (fibonacciNumber3 < 999)
            {
                e.Graphics.DrawLine(this.Pen, sx + candleWidth * fibonacciNumber3, 0, sx + candleWidth * fibonacciNumber3, this.parent.Size.Height);
                // The next value is the sum of the previous two, keeping the offsets on the
                // Fibonacci sequence.
                int next = fibonacciNumber1 + fibonacciNumber2;
                fibonacciNumber1 = fibonacciNumber2;
                fibonacciNumber2 = next;
                fibonacciNumber3 = fibonacciNumber1 + fibonacciNumber2;
            }
        }

        /// <summary>
        /// Each band spans x ± 3 over the full height, one for the anchor and one for each offset
        /// OnPaint drew.
        /// </summary>
        public override Boolean IsVisible(Point point)
        {
            System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
            gp.AddPolygon(new PointF[] { new PointF(sx - 3, 0),
                                        new PointF(sx - 3, this.parent.Size.Height),
                                        new PointF(sx + 3, this.parent.Size.Height),
                                        new PointF(sx + 3, 0)});
            int fibonacciNumber1, fibonacciNumber2, fibonacciNumber3;
            fibonacciNumber1 = 0;
            fibonacciNumber2 = 1;
            fibonacciNumber3 = 1;
            while (fibonacciNumber3 < 999)
            {
                gp.AddPolygon(new PointF[] { new PointF(sx + candleWidth * fibonacciNumber3 - 3, 0),
                                        new PointF(sx + candleWidth * fibonacciNumber3 - 3, this.parent.Size.Height),
                                        new PointF(sx + candleWidth * fibonacciNumber3 + 3, this.parent.Size.Height),
                                        new PointF(sx + candleWidth * fibonacciNumber3 + 3, 0)});
                int next = fibonacciNumber1 + fibonacciNumber2;
                fibonacciNumber1 = fibonacciNumber2;
                fibonacciNumber2 = next;
                fibonacciNumber3 = fibonacciNumber1 + fibonacciNumber2;
            }


            Boolean result = gp.IsVisible(point);
            gp.Dispose();
            return result;
        }
    }
}
