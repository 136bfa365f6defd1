/*
 * Turns the chart's JSON values into drawing values.
 */
using System.Drawing;

namespace ixvadex.widget.inter.chart
{
    public static class Interpreter
    {
        /// <summary>
        /// 0xAARRGGBB to a colour.
        /// </summary>
        public static Color colorFromARGB(uint argb)
        {
            return Color.FromArgb(unchecked((int)argb));
        }
    }
}
