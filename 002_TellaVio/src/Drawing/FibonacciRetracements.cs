/*
 * Draws five horizontal levels between the two anchored prices: solid lines at each anchor and
 * dashed lines at 38.2%, 50% and 61.8% of the vertical gap. Every line starts at the leftmost
 * anchor's x and runs 9999 pixels right, with a percentage label to its left. The upper line is
 * labelled 100.0% and the lower 0.0%, so each dashed label gives its distance from the lower line.
 * IsVisible rebuilds the same levels as 6-pixel bands from the coordinates stored by OnPaint.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Newtonsoft.Json.Linq;

namespace TellaVio.Drawing
{
    public class FibonacciRetracements : DrawingComponentBase
    {
        /// <summary>
        /// Anchor prices whose screen gap sets the level spacing.
        /// </summary>
        public float startValue;
        public float endValue;

        public FibonacciRetracements(float startValue, float endValue, int startIndex, int endIndex)
        {
            this.startValue = startValue;
            this.endValue = endValue;
            base.startIndex = startIndex;
            base.endIndex = endIndex;
        }

        /// <summary>
        /// Requires startValue and endValue along with the base index keys.
        /// </summary>
        public FibonacciRetracements(JObject item) : base(item)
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
        /// Anchor coordinates from the last completed OnPaint.
        /// </summary>
        int sx, sy;
        int ex, ey;
        public Point StartPoint { get { return new Point(this.sx, this.sy); } }
        public Point EndPoint { get { return new Point(this.ex, this.ey); } }

        public override void OnPaint(PaintEventArgs e, int startX, int startY, int width, int height, float div, float max, int candleWidth, int scroll)
        {
            // Returning before any field is written means that after a skipped paint, IsVisible
            // still uses the previous coordinates.
            if (height == 0 || div == 0) return;

            this.sx = startX + width - candleWidth * (startIndex + scroll + 1) + candleWidth / 2;
            this.ex = startX + width - candleWidth * (endIndex + scroll + 1) + candleWidth / 2;
            this.sy = (int)((max - this.startValue) / div * height + startY);
            this.ey = (int)((max - this.endValue) / div * height + startY);

            int maxlen = 9999;
            // The levels begin at the leftmost anchor whichever one it is, and the labels end
            // there.
            int sttx = Math.Min(sx, ex);

            // Example: sy 300 and ey 200 give a gap of 100, so lines fall at 200, 238.2, 250,
            // 261.8 and 300.
            float divRet = Math.Abs(ey - sy);
            float retracement1 = divRet * 0.382F;
            float retracement2 = divRet * 0.5F;
            float retracement3 = divRet * 0.618F;


            SizeF size;
            // sy > ey means the end is higher on screen, so ey is the top line. The else branch is
            // the same drawing with sy and ey swapped.
            if (sy > ey)
            {
                e.Graphics.DrawLine(this.Pen, sttx, ey, sttx + maxlen, ey);
                // Each label is measured so its right edge lands on sttx and its middle lines up
                // with the line's y.
                size = e.Graphics.MeasureString("100.0%", this.parent.parent.FontUse);
                e.Graphics.DrawString("100.0%", this.parent.parent.FontUse, this.Brush, sttx - size.Width, ey - size.Height / 2);
                // Changes the shared Pen in place. It is set back to Solid before the bottom line,
                // so the pen is always left Solid after painting.
                this.Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                // 0.382 of the gap below the top is 0.618 of the gap above the bottom, hence the
                // 61.8% label.
                e.Graphics.DrawLine(this.Pen, sttx, ey + retracement1, sttx + maxlen, ey + retracement1);
                size = e.Graphics.MeasureString("61.8%", this.parent.parent.FontUse);
                e.Graphics.DrawString("61.8%", this.parent.parent.FontUse, this.Brush, sttx - size.Width, ey + retracement1 - size.Height / 2);
                e.Graphics.DrawLine(this.Pen, sttx, ey + retracement2, sttx + maxlen, ey + retracement2);
                size = e.Graphics.MeasureString("50.0%", this.parent.parent.FontUse);
                e.Graphics.DrawString("50.0%", this.parent.parent.FontUse, this.Brush, sttx - size.Width, ey + retracement2 - size.Height / 2);
                e.Graphics.DrawLine(this.Pen, sttx, ey + retracement3, sttx + maxlen, ey + retracement3);
                size = e.Graphics.MeasureString("38.2%", this.parent.parent.FontUse);
                e.Graphics.DrawString("38.2%", this.parent.parent.FontUse, this.Brush, sttx - size.Width, ey + retracement3 - size.Height / 2);
                this.Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                // The bottom line at the start anchor is the 0.0% level.
                e.Graphics.DrawLine(this.Pen, sttx, sy, sttx + maxlen, sy);
                size = e.Graphics.MeasureString("0.0%", this.parent.parent.FontUse);
                e.Graphics.DrawString("0.0%", this.parent.parent.FontUse, this.Brush, sttx - size.Width, sy - size.Height / 2);
            }
            else
            {
                // The start is level with or above the end. When the two are level, the gap is
                // zero and all five lines coincide.
                e.Graphics.DrawLine(this.Pen, sttx, sy, sttx + maxlen, sy);
                size = e.Graphics.MeasureString("100.0%", this.parent.parent.FontUse);
                e.Graphics.DrawString("100.0%", this.parent.parent.FontUse, this.Brush, sttx - size.Width, sy - size.Height / 2);
                this.Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                e.Graphics.DrawLine(this.Pen, sttx, sy + retracement1, sttx + maxlen, sy + retracement1);
                size = e.Graphics.MeasureString("61.8%", this.parent.parent.FontUse);
                e.Graphics.DrawString("61.8%", this.parent.parent.FontUse, this.Brush, sttx - size.Width, sy + retracement1 - size.Height / 2);
                e.Graphics.DrawLine(this.Pen, sttx, sy + retracement2, sttx + maxlen, sy + retracement2);
                size = e.Graphics.MeasureString("50.0%", this.parent.parent.FontUse);
                e.Graphics.DrawString("50.0%", this.parent.parent.FontUse, this.Brush, sttx - size.Width, sy + retracement2 - size.Height / 2);
                e.Graphics.DrawLine(this.Pen, sttx, sy + retracement3, sttx + maxlen, sy + retracement3);
                size = e.Graphics.MeasureString("38.2%", this.parent.parent.FontUse);
                e.Graphics.DrawString("38.2%", this.parent.parent.FontUse, this.Brush, sttx - size.Width, sy + retracement3 - size.Height / 2);
                this.Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                // The end anchor is the lower line here, so it carries the 0.0% label.
                e.Graphics.DrawLine(this.Pen, sttx, ey, sttx + maxlen, ey);
                size = e.Graphics.MeasureString("0.0%", this.parent.parent.FontUse);
                e.Graphics.DrawString("0.0%", this.parent.parent.FontUse, this.Brush, sttx - size.Width, ey - size.Height / 2);
            }
        }

        /// <summary>
        /// Covers only the five lines from sttx rightward. The labels lie left of sttx, so a point
        /// on a label is not a hit.
        /// </summary>
        public override Boolean IsVisible(Point point)
        {
            System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
            int maxlen = 9999;
            int sttx = Math.Min(sx, ex);

            float divRet = Math.Abs(ey - sy);
            float retracement1 = divRet * 0.382F;
            float retracement2 = divRet * 0.5F;
            float retracement3 = divRet * 0.618F;

            // Follows the same top-anchor choice as OnPaint so the bands lie over the drawn lines.
            if (sy > ey)
            {
                gp.AddPolygon(new PointF[] { new PointF(sttx, ey - 3),
                                        new PointF(sttx + maxlen, ey - 3),
                                        new PointF(sttx + maxlen, ey + 3),
                                        new PointF(sttx, ey + 3)});
                gp.AddPolygon(new PointF[] { new PointF(sttx, ey + retracement1 - 3),
                                        new PointF(sttx + maxlen, ey + retracement1 - 3),
                                        new PointF(sttx + maxlen, ey + retracement1 + 3),
                                        new PointF(sttx, ey + retracement1 + 3)});
                gp.AddPolygon(new PointF[] { new PointF(sttx, ey + retracement2 - 3),
                                        new PointF(sttx + maxlen, ey + retracement2 - 3),
                                        new PointF(sttx + maxlen, ey + retracement2 + 3),
                                        new PointF(sttx, ey + retracement2 + 3)});
                gp.AddPolygon(new PointF[] { new PointF(sttx, ey + retracement3 - 3),
                                        new PointF(sttx + maxlen, ey + retracement3 - 3),
                                        new PointF(sttx + maxlen, ey + retracement3 + 3),
                                        new PointF(sttx, ey + retracement3 + 3)});
                gp.AddPolygon(new PointF[] { new PointF(sttx, sy - 3),
                                        new PointF(sttx + maxlen, sy - 3),
                                        new PointF(sttx + maxlen, sy + 3),
                                        new PointF(sttx, sy + 3)});
            }
            else
            {
                gp.AddPolygon(new PointF[] { new PointF(sttx, sy - 3),
                                        new PointF(sttx + maxlen, sy - 3),
                                        new PointF(sttx + maxlen, sy + 3),
                                        new PointF(sttx, sy + 3)});
                gp.AddPolygon(new PointF[] { new PointF(sttx, sy + retracement1 - 3),
                                        new PointF(sttx + maxlen, sy + retracement1 - 3),
                                        new PointF(sttx + maxlen, sy + retracement1 + 3),
                                        new PointF(sttx, sy + retracement1 + 3)});
                gp.AddPolygon(new PointF[] { new PointF(sttx, sy + retracement2 - 3),
                                        new PointF(sttx + maxlen, sy + retracement2 - 3),
                                        new PointF(sttx + maxlen, sy + retracement2 + 3),
                                        new PointF(sttx, sy + retracement2 + 3)});
                gp.AddPolygon(new PointF[] { new PointF(sttx, sy + retracement3 - 3),
                                        new PointF(sttx + maxlen, sy + retracement3 - 3),
                                        new PointF(sttx + maxlen, sy + retracement3 + 3),
                                        new PointF(sttx, sy + retracement3 + 3)});
                gp.AddPolygon(new PointF[] { new PointF(sttx, ey - 3),
                                        new PointF(sttx + maxlen, ey - 3),
                                        new PointF(sttx + maxlen, ey + 3),
                                        new PointF(sttx, ey + 3)});
            }

            // The path is built and disposed on each call; only the coordinate fields persist.
            Boolean result = gp.IsVisible(point);
            gp.Dispose();
            return result;
        }
    }
}
