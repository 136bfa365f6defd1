/*
 * What every chart part shares: the price it may read its base line from, the base value, and the
 * sentinels a value range starts from before the first item widens it.
 */
using Newtonsoft.Json.Linq;

namespace ixvadex.widget.inter.chart
{
    public class Element
    {
        protected const double _NEGATIVE_INFINITY = double.NegativeInfinity;
        protected const double _POSITIVE_INFINITY = double.PositiveInfinity;

        protected Price _price;
        protected double _baseValue;

        /// <summary>
        /// Subclasses read the keys they know; an element itself has none.
        /// </summary>
        public virtual void setProperties(JObject properties)
        {
        }
    }
}
