/*
 * Moving-average envelope: middle is the simple average of the last "period" values of
 * "itemType" (close by default), upper and lower lie "percent" per cent above and below it.
 * Items before the first full period get no values.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

namespace ixvadex.widget.inter.chart.calculator
{
    public class EnvelopeCalculator : Calculator
    {
        public Calculator upper = new Calculator();
        public Calculator middle = new Calculator();
        public Calculator lower = new Calculator();

        public int period = 20;
        public double percent = 5;
        public Price.Type itemType = Price.Type.Close;

        public override void setProperties(JObject properties)
        {
            if (properties["period"] != null) period = (int)properties["period"];
            if (properties["percent"] != null) percent = (double)properties["percent"];
            if (properties["itemType"] != null) itemType = (Price.Type)Enum.Parse(typeof(Price.Type), (string)properties["itemType"]);
        }

        public override void building(List<Item> items, int current)
        {
            Item item = items[current];
            item.values.Remove(middle.id);
            item.values.Remove(upper.id);
            item.values.Remove(lower.id);
            if (current < period - 1 || item.future) return;

            double sum = 0;
            for (int i = current - period + 1; i <= current; ++i) sum += items[i].valueForType(itemType);
            double average = sum / period;

            item.values[middle.id] = average;
            item.values[upper.id] = average * (1 + percent / 100);
            item.values[lower.id] = average * (1 - percent / 100);
        }

        public override double maximum(double value, Item item)
        {
            return lower.maximum(middle.maximum(upper.maximum(value, item), item), item);
        }

        public override double minimum(double value, Item item)
        {
            return lower.minimum(middle.minimum(upper.minimum(value, item), item), item);
        }
    }
}
