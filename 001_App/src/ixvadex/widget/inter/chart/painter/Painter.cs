/*
 * An annotation the user drags over a layout: a straight line from (beginCursor, beginValue) to
 * (endCursor, endValue), item index and value, drawn into the plot area draw is given.
 */
using System.Collections.Generic;
using System.Drawing;

namespace ixvadex.widget.inter.chart.painter
{
    public class Painter
    {
        public int beginCursor;
        public int endCursor;
        public double beginValue;
        public double endValue;

        public Color color = Color.Gray;

        /// <summary>
        /// A plain line needs nothing from the items before drawing.
        /// </summary>
        public virtual void setBoundary(List<Item> items, int cursor, int count, double highest, double lowest, float x, float y, float w, float h)
        {
        }

        public virtual void draw(Graphics graphics, List<Item> items, int cursor, int count, double highest, double lowest, float x, float y, float w, float h)
        {
            float itemSpace = w / count;
            double heightRatio = h / (highest - lowest);
            using (Pen pen = new Pen(color))
            {
                graphics.DrawLine(pen,
                    x + (beginCursor - cursor + 0.5f) * itemSpace, y + (float)((beginValue - highest) * -heightRatio),
                    x + (endCursor - cursor + 0.5f) * itemSpace, y + (float)((endValue - highest) * -heightRatio));
            }
        }
    }
}
