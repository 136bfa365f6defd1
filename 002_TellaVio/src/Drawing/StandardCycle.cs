/*
 * Marks a cycle on the chart with a dashed vertical line at the start candle. Solid vertical lines
 * repeat every |endIndex - startIndex| candles on both sides, each spanning from y 0 to the
 * parent's full height. OnPaint caches sx and candleWidth, and IsVisible needs both to rebuild the
 * same lines as 6-pixel bands. Only the base fields are written to and read from JSON.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using Newtonsoft.Json.Linq;

namespace TellaVio.Drawing
{
    public class StandardCycle : DrawingComponentBase
    {
        int sx;
        int candleWidth;

        public int StartPoint
        {
            get { return sx; }
        }

        public StandardCycle(int startIndex, int endIndex)
            : base()
        {
            this.startIndex = startIndex;
            this.endIndex = endIndex;
        }

        public StandardCycle(JObject item)
            : base(item)
        {
        }

        public override void OnPaint(PaintEventArgs e, int startX, int startY, int width, int height, float div, float max, int candleWidth, int scroll)
        {
            sx = startX + width - candleWidth * (startIndex + scroll + 1) + candleWidth / 2;
            this.candleWidth = candleWidth;
            // The shared Pen is switched to dashed only for the anchor line and then set back, so
            // it is solid again after painting.
            Pen.DashStyle = DashStyle.Dash;
            e.Graphics.DrawLine(Pen, sx, 0, sx, parent.Size.Height);
            Pen.DashStyle = DashStyle.Solid;
            int gap = Math.Abs(endIndex - startIndex);
            // With startIndex 10 and endIndex 4 the gap is 6, which gives lines at sx plus and
            // minus 6, 12 … 996 candle widths. A gap of 0 draws only the dashed line.
            if (gap > 0)
            {
                int i = gap;
                while (i < 999)
                {
                    e.Graphics.DrawLine(Pen, sx + candleWidth * i, 0, sx + candleWidth * i, parent.Size.Height);
                    e.Graphics.DrawLine(Pen, sx + -candleWidth * i, 0, sx + -candleWidth * i, parent.Size.Height);
                    i += gap;
                }
            }
        }

        public override bool IsVisible(Point point)
        {
            GraphicsPath path = new GraphicsPath();
            // Every band is 3 pixels either side of a line and runs the full parent height,
            // repeating OnPaint's loop so the hit area matches what was drawn.
            path.AddPolygon(new PointF[] { new PointF(sx - 3, 0), new PointF(sx - 3, parent.Size.Height), new PointF(sx + 3, parent.Size.Height), new PointF(sx + 3, 0) });
            int gap = Math.Abs(endIndex - startIndex);
            if (gap > 0)
            {
                int i = gap;
                while (i < 999)
                {
                    path.AddPolygon(new PointF[] { new PointF(sx + candleWidth * i - 3, 0), new PointF(sx + candleWidth * i - 3, parent.Size.Height), new PointF(sx + candleWidth * i + 3, parent.Size.Height), new PointF(sx + candleWidth * i + 3, 0) });
                    path.AddPolygon(new PointF[] { new PointF(sx + -candleWidth * i - 3, 0), new PointF(sx + -candleWidth * i - 3, parent.Size.Height), new PointF(sx + -candleWidth * i + 3, parent.Size.Height), new PointF(sx + -candleWidth * i + 3, 0) });
                    i += gap;
                }
            }
            bool result = path.IsVisible(point);
            path.Dispose();
            return result;
        }
    }
}
