/*
 * Draws an envelope indicator as three lines (upper, middle and lower), each fed by one member of
 * a shared envelope calculator. JSON properties go first to the base renderer, then to the
 * calculator, and then set the line colors and thickness. Boundary and draw calls pass the same
 * arguments on to all three lines.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Drawing;

namespace ixvadex.widget.inter.chart.renderer
{
    class Envelope : Renderer
    {
        /// <summary>
        /// Each line is a separate renderer that draws one band of the envelope.
        /// </summary>
        private Line _upper = new Line();
        private Line _middle = new Line();
        private Line _lower = new Line();

        public Envelope() : base()
        {
            _calculator = new calculator.EnvelopeCalculator();
            // Each line takes the matching member of the envelope calculator as its calculator,
            // rather than computing its own values.
            _upper.calculator = ((calculator.EnvelopeCalculator)_calculator).upper;
            _middle.calculator = ((calculator.EnvelopeCalculator)_calculator).middle;
            _lower.calculator = ((calculator.EnvelopeCalculator)_calculator).lower;
        }

        public void setUpperColor(Color color) { _upper.color = color; }
        public void setMiddleColor(Color color) { _middle.color = color; }
        public void setLowerColor(Color color) { _lower.color = color; }

        /// <summary>
        /// All three bands share one thickness. There is no per-band setter.
        /// </summary>
        public void setThickness(float thickness)
        {
            _upper.thickness = thickness;
            _middle.thickness = thickness;
            _lower.thickness = thickness;
        }

        public override void setProperties(JObject properties)
        {
            base.setProperties(properties);
            // The calculator reads its own keys from the same properties object.
            _calculator.setProperties(properties);
            // A missing key leaves that band's current color as it is.
            if (properties["upperColor"] != null) setUpperColor(Interpreter.colorFromARGB((uint)properties["upperColor"]));
            if (properties["middleColor"] != null) setMiddleColor(Interpreter.colorFromARGB((uint)properties["middleColor"]));
            if (properties["lowerColor"] != null) setLowerColor(Interpreter.colorFromARGB((uint)properties["lowerColor"]));
            if (properties["thickness"] != null) { setThickness((float)(float)properties["thickness"]); }
        }

        public override void setBoundary(List<Item> items, int cursor, int count, double highest, double lowest, float x, float y, float w, float h)
        {
            // The base renderer is updated first, then each line gets the same bounds.
            base.setBoundary(items, cursor, count, highest, lowest, x, y, w, h);
            _upper.setBoundary(items, cursor, count, highest, lowest, x, y, w, h);
            _middle.setBoundary(items, cursor, count, highest, lowest, x, y, w, h);
            _lower.setBoundary(items, cursor, count, highest, lowest, x, y, w, h);
        }

        public override void draw(Graphics graphics, List<Item> items, int cursor, int count, double highest, double lowest, float x, float y, float w, float h)
        {
            // Only the three lines are drawn, upper first and lower last, so the lower line paints
            // over any overlap.
            _upper.draw(graphics, items, cursor, count, highest, lowest, x, y, w, h);
            _middle.draw(graphics, items, cursor, count, highest, lowest, x, y, w, h);
            _lower.draw(graphics, items, cursor, count, highest, lowest, x, y, w, h);
        }
    }
}
