/*
 * Computes one value per item and keeps it in the item under this calculator's id. Layout runs the
 * build passes (build once, then preBuild, building for each index, postBuild) for calculators
 * whose future flag matches the pass, and widens its range with maximum and minimum; the
 * calculator keeps the range of its own values over the visible items as well.
 */
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

namespace ixvadex.widget.inter.chart.calculator
{
    public class Calculator
    {
        private static int nextId = 0;

        public readonly int id = nextId++;

        /// <summary>
        /// True for a calculator that projects values into future items.
        /// </summary>
        public bool future = false;

        public double highest;
        public double lowest;

        /// <summary>
        /// How many future items this calculator needs after the last bar.
        /// </summary>
        public virtual int futureRange()
        {
            return 0;
        }

        public virtual void setProperties(JObject properties)
        {
        }

        public virtual void build(List<Item> items) { }

        public virtual void preBuild(List<Item> items) { }

        public virtual void building(List<Item> items, int current) { }

        public virtual void postBuild(List<Item> items) { }

        public virtual void initializeRange()
        {
            highest = double.NegativeInfinity;
            lowest = double.PositiveInfinity;
        }

        public virtual double maximum(double value, Item item)
        {
            return item.maximum(value, Price.Type.None, id);
        }

        public virtual double minimum(double value, Item item)
        {
            return item.minimum(value, Price.Type.None, id);
        }

        public void calculateRangeInItem(Item item)
        {
            highest = maximum(highest, item);
            lowest = minimum(lowest, item);
        }
    }
}
