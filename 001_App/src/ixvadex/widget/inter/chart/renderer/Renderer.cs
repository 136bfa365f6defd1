/*
 * Draws one series of a layout. A renderer reads its items' values of itemType, or, when it has a
 * calculator, the calculator's values. setBoundary is told the visible items and the plot area
 * even when the layout is hidden; draw paints them; drawStatus writes the status text (the
 * series' label from the "status" property) and returns its width.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using ixvadex.widget.inter.chart.calculator;

using Newtonsoft.Json.Linq;

namespace ixvadex.widget.inter.chart.renderer
{
    public abstract class Renderer : Element
    {
        protected Calculator _calculator = null;

        public Price.Type itemType = Price.Type.Close;
        public float thickness = 1;
        public string status = "";

        public Calculator calculator
        {
            get { return _calculator; }
            set { _calculator = value; }
        }

        /// <summary>
        /// The id under which the calculator stores its values in the items; -1 without one.
        /// </summary>
        public int calculatorId
        {
            get { return _calculator != null ? _calculator.id : -1; }
        }

        public Price price
        {
            get { return _price; }
            set { _price = value; }
        }

        public double baseValue
        {
            get { return _baseValue; }
            set { _baseValue = value; }
        }

        public override void setProperties(JObject properties)
        {
            base.setProperties(properties);
            if (properties["itemType"] != null) itemType = (Price.Type)Enum.Parse(typeof(Price.Type), (string)properties["itemType"]);
            if (properties["status"] != null) status = (string)properties["status"];
        }

        /// <summary>
        /// A renderer that draws straight from its items needs nothing before drawing.
        /// </summary>
        public virtual void setBoundary(List<Item> items, int cursor, int count, double highest, double lowest, float x, float y, float w, float h)
        {
        }

        public abstract void draw(Graphics graphics, List<Item> items, int cursor, int count, double highest, double lowest, float x, float y, float w, float h);

        public virtual float drawStatus(Graphics graphics, Font font, float x, float y)
        {
            graphics.DrawString(status, font, Brushes.Gray, x, y);
            return graphics.MeasureString(status, font).Width;
        }
    }
}
