/*
 * Joins the values of the visible items with a line through the middle of each item's slot.
 * An item without a value (NaN) breaks the line.
 */
using System.Collections.Generic;
using System.Drawing;

namespace ixvadex.widget.inter.chart.renderer
{
    public class Line : Renderer
    {
        public Color color = Color.Black;

        public override void draw(Graphics graphics, List<Item> items, int cursor, int count, double highest, double lowest, float x, float y, float w, float h)
        {
            float itemSpace = w / count;
            double heightRatio = h / (highest - lowest);
            List<PointF> points = new List<PointF>();

            using (Pen pen = new Pen(color, thickness))
            {
                for (int i = cursor; i <= cursor + count; ++i)
                {
                    double value = (i >= 0 && i < items.Count && i < cursor + count) ? items[i].valueForType(itemType, calculatorId) : double.NaN;
                    if (!double.IsNaN(value))
                    {
                        points.Add(new PointF(x + (i - cursor + 0.5f) * itemSpace, y + (float)((value - highest) * -heightRatio)));
                    }
                    else
                    {
                        if (points.Count > 1) graphics.DrawLines(pen, points.ToArray());
                        points.Clear();
                    }
                }
            }
        }
    }
}
