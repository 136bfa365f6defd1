/*
 * One bar of the chart. Besides its prices it holds the values the calculators computed for it,
 * keyed by calculator id; a missing value is NaN and is left out of ranges and drawing.
 * A future item stands after the last real bar and only carries calculated values.
 */
using System;
using System.Collections.Generic;

namespace ixvadex.widget.inter.chart
{
    public class Item : Price
    {
        public bool future = false;

        public Dictionary<int, double> values = new Dictionary<int, double>();

        /// <summary>
        /// The calculator's value when calculatorId is 0 or more, else the price of the given type.
        /// </summary>
        public double valueForType(Price.Type type, int calculatorId)
        {
            if (calculatorId < 0)
            {
                return valueForType(type);
            }
            double value;
            return values.TryGetValue(calculatorId, out value) ? value : double.NaN;
        }

        public double maximum(double highest, Price.Type type, int calculatorId)
        {
            double value = valueForType(type, calculatorId);
            return double.IsNaN(value) ? highest : Math.Max(highest, value);
        }

        public double minimum(double lowest, Price.Type type, int calculatorId)
        {
            double value = valueForType(type, calculatorId);
            return double.IsNaN(value) ? lowest : Math.Min(lowest, value);
        }
    }
}
