/*
 * A quote: open, high, low, close, volume and the previous close, readable by type.
 */
namespace ixvadex.widget.inter.chart
{
    public class Price
    {
        public enum Type { None, Open, High, Low, Close, Volume, Previous }

        public double open;
        public double high;
        public double low;
        public double close;
        public double volume;
        public double previous;

        /// <summary>
        /// The value of the given type; NaN for None.
        /// </summary>
        public double valueForType(Type type)
        {
            switch (type)
            {
                case Type.Open: return open;
                case Type.High: return high;
                case Type.Low: return low;
                case Type.Close: return close;
                case Type.Volume: return volume;
                case Type.Previous: return previous;
            }
            return double.NaN;
        }
    }
}
