/*
 * Draws each visible item as a filled and outlined rectangle that runs from the item's value down
 * to the bottom of the range, like a column chart. The colour comes either from the item's open
 * and close or from a comparison with the previous item's value. A flat item takes the colour of
 * the last item that rose or fell, and that carried colour starts at the flat colour on every draw
 * call. Drawing stops at the end of the items or at the first future item.
 */
using System.Collections.Generic;
using System.Drawing;

using Newtonsoft.Json.Linq;

namespace ixvadex.widget.inter.chart.renderer
{
    internal class Bar : Renderer
    {
        public Color steadyFillColor = Color.FromArgb(213, 213, 213);
        public Color upperFillColor = Color.FromArgb(66, 202, 36);
        public Color lowerFillColor = Color.FromArgb(246, 45, 50);

        /// <summary>
        /// Colours of the last rising or falling bar, reused for flat bars; draw resets them at its
        /// start.
        /// </summary>
        public Color previousFillColor = Color.FromArgb(213, 213, 213);

        public Color steadyStrokeColor = Color.FromArgb(213, 213, 213);
        public Color upperStrokeColor = Color.FromArgb(66, 202, 36);
        public Color lowerStrokeColor = Color.FromArgb(246, 45, 50);

        public Color previousStrokeColor = Color.FromArgb(213, 213, 213);

        /// <summary>
        /// When true, the direction comes from the item's open and close; when false, from its
        /// value compared with the previous item's.
        /// </summary>
        public bool arrangePrice = false;

        /// <summary>
        /// Horizontal margin on each side of a bar inside its slot.
        /// </summary>
        public float _thickness = 1;
        
        private Pen pen = new Pen(Color.Black);
        private SolidBrush brush = new SolidBrush(Color.Black);

        /// <summary>
        /// Geometry for the current draw call: slot width in pixels and pixels per value unit.
        /// </summary>
        private float itemSpace;
        private double heightRatio;

        private double highest;
        private double lowest;

        public override void setProperties(JObject properties)
        {
            base.setProperties(properties);

            if (properties["steadyFillColor"] != null) steadyFillColor = Interpreter.colorFromARGB((uint)properties["steadyFillColor"]);
            if (properties["upperFillColor"] != null) upperFillColor = Interpreter.colorFromARGB((uint)properties["upperFillColor"]);
            if (properties["lowerFillColor"] != null) lowerFillColor = Interpreter.colorFromARGB((uint)properties["lowerFillColor"]);
            if (properties["previousFillColor"] != null) previousFillColor = Interpreter.colorFromARGB((uint)properties["previousFillColor"]);

            if (properties["steadyStrokeColor"] != null) steadyStrokeColor = Interpreter.colorFromARGB((uint)properties["steadyStrokeColor"]);
            if (properties["upperStrokeColor"] != null) upperStrokeColor = Interpreter.colorFromARGB((uint)properties["upperStrokeColor"]);
            if (properties["lowerStrokeColor"] != null) lowerStrokeColor = Interpreter.colorFromARGB((uint)properties["lowerStrokeColor"]);
            if (properties["previousStrokeColor"] != null) previousStrokeColor = Interpreter.colorFromARGB((uint)properties["previousStrokeColor"]);

            if (properties["thickness"] != null) thickness = (float)properties["thickness"];
        }
        
        public override float drawStatus (Graphics graphics, Font font, float x, float y)
        {
            return 0;
        }
        
        public override void draw(Graphics graphics, List<Item> items, int cursor, int count, double highest, double lowest, float x, float y, float w, float h)
        {
            previousFillColor = steadyFillColor;
            previousStrokeColor = steadyStrokeColor;

            this.highest = highest;
            this.lowest = lowest;
            
            // Pixels per value unit; the range passed in by Layout is never flat, since
            // calculateRange spreads a flat non-zero range.
            heightRatio = h / (this.highest - this.lowest);

            itemSpace = (float)w / count;
            
            int size = items.Count;

            float margin = _thickness;
            // With w 600, count 60 and margin 1, each slot is 10 px and width is 8; a bar then
            // runs from slot+1 to slot+8, so dx is 7.
            float width = itemSpace - margin * 2;

            for (int i = cursor; i < cursor + count; ++i)
            {
                if (i < 0)
                {
                    continue;
                }

                // Items past the end or marked future end the whole loop, since any later items
                // would be the same.
                if (i >= size)
                    return;

                if (items[i].future) return;
                
                Item item = items[i];
                // Before the first item there is no earlier one, so the item compares against
                // itself and its previous value counts as 0.
                Item before = items[i];
                double price = items[i].valueForType(itemType, calculatorId);

                double prevprice = 0;
                if (i > 0)
                {
                    before = items[i - 1];
                    prevprice = items[i - 1].valueForType(itemType, calculatorId);
                }

                float xCoord = x + (i - cursor) * itemSpace;
                float yCoord = y;

                Color fillColor;
                Color strokeColor;

                if (arrangePrice)
                {
                    // A candle that closes above its open is rising and one that closes below is
                    // falling; when open equals close, the open is compared with the previous
                    // close, and if those are also equal the last colour is kept.
                    if (item.open < item.close)
                    {
                        fillColor = upperFillColor;
                        strokeColor = upperStrokeColor;
                        previousFillColor = upperFillColor;
                        previousStrokeColor = upperStrokeColor;
                    }
                    else if (item.open > item.close)
                    {
                        fillColor = lowerFillColor;
                        strokeColor = lowerStrokeColor;
                        previousFillColor = lowerFillColor;
                        previousStrokeColor = lowerStrokeColor;
                    }
                    else
                    {
                        if (item.open > before.close)
                        {
                            fillColor = upperFillColor;
                            strokeColor = upperStrokeColor;
                            previousFillColor = upperFillColor;
                            previousStrokeColor = upperStrokeColor;
                        }
                        else if (item.open < before.close)
                        {
                            fillColor = lowerFillColor;
                            strokeColor = lowerStrokeColor;
                            previousFillColor = lowerFillColor;
                            previousStrokeColor = lowerStrokeColor;
                        }
                        else
                        {
                            fillColor = previousFillColor;
                            strokeColor = previousStrokeColor;
                        }
                    }
                }
                else
                {
                    // Compares with the previous item's value; at index 0 that value is 0, so a
                    // positive first value counts as rising.
                    if (price > prevprice)
                    {
                        fillColor = upperFillColor;
                        strokeColor = upperStrokeColor;
                        previousFillColor = upperFillColor;
                        previousStrokeColor = upperStrokeColor;
                    }
                    else if (price < prevprice)
                    {
                        fillColor = lowerFillColor;
                        strokeColor = lowerStrokeColor;
                        previousFillColor = lowerFillColor;
                        previousStrokeColor = lowerStrokeColor;
                    }
                    else
                    {
                        fillColor = previousFillColor;
                        strokeColor = previousStrokeColor;
                    }
                }
                
                float x0 = xCoord + margin;
                // y0 is the item's value on screen and y1 the bottom of the range, so the bar
                // grows up from the lowest value.
                float y0 = yCoord + (float)((price - highest) * -heightRatio);

                float x1 = xCoord + width;
                float y1 = yCoord + (float)((lowest - highest) * -heightRatio);

                float dx = x1 - x0;
                float dy = y1 - y0;

                // Slivers under 1 px are widened to half the thickness; for height, y0 is also
                // moved up by that amount so the sliver sits at the value level rather than below
                // it.
                if (dx < 1) dx = thickness * 0.5f;
                if (dy < 1)
                {
                    dy = thickness * 0.5f;
                    y0 -= dy;
                }

                brush.Color = fillColor;
                graphics.FillRectangle(brush, x0, y0, dx, dy);

                pen.Color = strokeColor;
                graphics.DrawRectangle(pen, x0, y0, dx, dy);
            }
        }
    }
}
