/*
 * Draws three half circles centred on the end anchor, with radii of 38.2%, 50% and 61.8% of the
 * on-screen distance between the two anchors. Whether the lower or the upper half is drawn depends
 * on whether the end sits above the start. OnPaint stores the anchor coordinates, and IsVisible
 * rebuilds thin bands around the same arcs from them.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Newtonsoft.Json.Linq;

namespace TellaVio.Drawing
{
    public class FibonacciArc : DrawingComponentBase
    {
        /// <summary>
        /// Prices of the two anchors; no mid value is used.
        /// </summary>
        public float startValue;
        public float endValue;

        public FibonacciArc(float startValue, float endValue, int startIndex, int endIndex)
        {
            this.startValue = startValue;
            this.endValue = endValue;
            base.startIndex = startIndex;
            base.endIndex = endIndex;
        }

        /// <summary>
        /// Needs startValue and endValue besides the base index keys.
        /// </summary>
        public FibonacciArc(JObject item) : base(item)
        {
            this.startValue = (float)item["startValue"];
            this.endValue = (float)item["endValue"];
        }

        public override JObject ToJObject()
        {
            JObject json = base.ToJObject();
            json["startValue"] = this.startValue;
            json["endValue"] = this.endValue;
            return json;
        }

        /// <summary>
        /// Anchor coordinates from the last OnPaint, read by the point properties and IsVisible.
        /// </summary>
        int sx, sy;
        int ex, ey;
        public Point StartPoint { get { return new Point(this.sx, this.sy); } }
        public Point EndPoint { get { return new Point(this.ex, this.ey); } }

        public override void OnPaint(PaintEventArgs e, int startX, int startY, int width, int height, float div, float max, int candleWidth, int scroll)
        {
            // x is updated before the div check, so a zero div leaves new x values paired with y
            // values from an earlier paint.
            this.sx = startX + width - candleWidth * (startIndex + scroll + 1) + candleWidth / 2;
            this.ex = startX + width - candleWidth * (endIndex + scroll + 1) + candleWidth / 2;
            // Stops a division by zero in the price-to-y mapping below.
            if (div == 0) return;
            this.sy = (int)((max - this.startValue) / div * height + startY);
            this.ey = (int)((max - this.endValue) / div * height + startY);

            // Example: start (100,200) and end (130,160) are 50 pixels apart, giving radii 19.1,
            // 25 and 30.9.
            double divDis = Math.Sqrt((ex - sx) * (ex - sx) + (ey - sy) * (ey - sy));
            float fArc1 = (float)(divDis * 0.382F);
            float fArc2 = (float)(divDis * 0.5F);
            float fArc3 = (float)(divDis * 0.618F);

            // A zero distance means the anchors coincide on screen, and no arcs are drawn.
            if (fArc1 > 0)
            {
                // y grows downward, so sy > ey means the end lies above the start. GDI+ sweeps
                // angles clockwise from the +x axis, so 0 to 180 covers the lower half, opening
                // toward the start.
                if (sy > ey)
                {
                    // The bounding square has side 2r and top-left corner (ex - r, ey - r), which
                    // centres the circle on the end point.
                    e.Graphics.DrawArc(this.Pen, ex - fArc1, ey - fArc1, fArc1 * 2, fArc1 * 2, 0, 180);
                    e.Graphics.DrawArc(this.Pen, ex - fArc2, ey - fArc2, fArc2 * 2, fArc2 * 2, 0, 180);
                    e.Graphics.DrawArc(this.Pen, ex - fArc3, ey - fArc3, fArc3 * 2, fArc3 * 2, 0, 180);
                }
                else
                {
                    // The end is level with or below the start, so 180 to 180 sweeps the upper
                    // half instead.
                    e.Graphics.DrawArc(this.Pen, ex - fArc1, ey - fArc1, fArc1 * 2, fArc1 * 2, 180, 180);
                    e.Graphics.DrawArc(this.Pen, ex - fArc2, ey - fArc2, fArc2 * 2, fArc2 * 2, 180, 180);
                    e.Graphics.DrawArc(this.Pen, ex - fArc3, ey - fArc3, fArc3 * 2, fArc3 * 2, 180, 180);
                }
            }
        }

        /// <summary>
        /// Repeats the radius calculation from the stored coordinates rather than keeping the
        /// values from OnPaint.
        /// </summary>
        public override Boolean IsVisible(Point point)
        {
            double divDis = Math.Sqrt((ex - sx) * (ex - sx) + (ey - sy) * (ey - sy));
            float fArc1 = (float)(divDis * 0.382F);
            float fArc2 = (float)(divDis * 0.5F);
            float fArc3 = (float)(divDis * 0.618F);

            System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
            // The inner arc's box is 3 pixels smaller than the diameter, so this is required for
            // it to have positive size. Otherwise the path stays empty and the test returns false.
            if (fArc1 * 2 > 3)
            {
                if (sy > ey)
                {
                    // Each figure joins an arc in a box 3 pixels larger with one 3 pixels smaller,
                    // both sharing the same top-left corner. Closing the figure outlines a thin
                    // band around the drawn arc.
                    gp.StartFigure();
                    gp.AddArc(ex - fArc1, ey - fArc1, fArc1 * 2 + 3, fArc1 * 2 + 3, 0, 180);
                    gp.AddArc(ex - fArc1, ey - fArc1, fArc1 * 2 - 3, fArc1 * 2 - 3, 0, 180);
                    gp.CloseFigure();

                    gp.StartFigure();
                    gp.AddArc(ex - fArc2, ey - fArc2, fArc2 * 2 + 3, fArc2 * 2 + 3, 0, 180);
                    gp.AddArc(ex - fArc2, ey - fArc2, fArc2 * 2 - 3, fArc2 * 2 - 3, 0, 180);
                    gp.CloseFigure();

                    gp.StartFigure();
                    gp.AddArc(ex - fArc3, ey - fArc3, fArc3 * 2 + 3, fArc3 * 2 + 3, 0, 180);
                    gp.AddArc(ex - fArc3, ey - fArc3, fArc3 * 2 - 3, fArc3 * 2 - 3, 0, 180);
                    gp.CloseFigure();
                }
                else
                {
                    gp.StartFigure();
                    gp.AddArc(ex - fArc1, ey - fArc1, fArc1 * 2 + 3, fArc1 * 2 + 3, 180, 180);
                    gp.AddArc(ex - fArc1, ey - fArc1, fArc1 * 2 - 3, fArc1 * 2 - 3, 180, 180);
                    gp.CloseFigure();

                    gp.StartFigure();
                    gp.AddArc(ex - fArc2, ey - fArc2, fArc2 * 2 + 3, fArc2 * 2 + 3, 180, 180);
                    gp.AddArc(ex - fArc2, ey - fArc2, fArc2 * 2 - 3, fArc2 * 2 - 3, 180, 180);
                    gp.CloseFigure();

                    gp.StartFigure();
                    gp.AddArc(ex - fArc3, ey - fArc3, fArc3 * 2 + 3, fArc3 * 2 + 3, 180, 180);
                    gp.AddArc(ex - fArc3, ey - fArc3, fArc3 * 2 - 3, fArc3 * 2 - 3, 180, 180);
                    gp.CloseFigure();
                }
            }

            Boolean result = gp.IsVisible(point);
            gp.Dispose();
            return result;
        }
    }
}
