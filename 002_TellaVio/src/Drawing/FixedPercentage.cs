/*
 * Marks three bars of a chart with numbered triangles at the values that parent.GetValue reads
 * under key, and reports retracement levels between them as text. OnPaint turns each bar index and
 * value into pixels and keeps them in fields. IsVisible rebuilds the same three triangles from
 * those fields, so it follows the last paint and sees all-zero positions before the first one.
 * GetStatus reads the values again itself and does not depend on painting. The JSON constructor
 * and ToJObject add only key to what the base class stores.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Globalization;

namespace TellaVio.Drawing
{
    public class FixedPercentage : DrawingComponentBase
    {
        /// <summary>
        /// Series name used for every parent.GetValue call here.
        /// </summary>
        private string key;

        public System.Drawing.Brush TextBrush { get; set; }

        public System.Drawing.StringFormat StringFormat { get; set; }

        public FixedPercentage(int startIndex, int midIndex, int endIndex, string key)
        {
            this.startIndex = startIndex;
            this.midIndex = midIndex;
            this.endIndex = endIndex;
            this.key = key;
        }

        /// <summary>
        /// a independent object contructor
        /// </summary>
        /// <param name="item"></param>
        public FixedPercentage(JObject item)
            : base(item)
        {
            this.key = (string)item["key"];
        }

        /// <summary>
        /// encode the object to JObject
        /// </summary>
        public override JObject ToJObject()
        {
            JObject ret = base.ToJObject();
            ret["key"] = this.key;
            return ret;
        }

        /// <summary>
        /// Pixel positions from the last OnPaint, read back by IsVisible for hit testing.
        /// </summary>
        int startY, midY, endY;
        int startX, midX, endX;

        public override void OnPaint(PaintEventArgs e, int startX, int startY, int width, int height, float div, float max, int candleWidth, int scroll)
        {
            float val1 = parent.GetValue(this.startIndex, key);
            float val2 = parent.GetValue(this.midIndex, key);
            float val3 = parent.GetValue(this.endIndex, key);

            // Index 0 at scroll 0 is the rightmost bar, and each step moves one candleWidth left;
            // the half width centres the marker on its bar. Example: startX 0, width 800,
            // candleWidth 10, startIndex 2, scroll 0 gives 800 - 30 + 5 = 775.
            this.startX = startX + width - candleWidth * (this.startIndex + scroll + 1) + candleWidth / 2;
            this.midX = startX + width - candleWidth * (this.midIndex + scroll + 1) + candleWidth / 2;
            this.endX = startX + width - candleWidth * (this.endIndex + scroll + 1) + candleWidth / 2;

            // Linear value-to-pixel mapping with max at startY and div as the value span over
            // height; the extra 10 px puts the apex below the price. Example: max 110, div 20,
            // height 200, startY 0, value 100 gives 100 + 10 = 110.
            this.startY = (int)((max - val1) / div * height + startY) + 10;
            this.midY = (int)((max - val2) / div * height + startY) + 10;
            this.endY = (int)((max - val3) / div * height + startY) + 10;

            // Each triangle is 15 px tall, so one whose base would pass the parent's bottom edge
            // is lifted until its base sits on that edge.
            if (this.startY + 15 > parent.Size.Height)
            {
                this.startY = parent.Size.Height - 15;
            }

            if (this.midY + 15 > parent.Size.Height)
            {
                this.midY = parent.Size.Height - 15;
            }

            if (this.endY + 15 > parent.Size.Height)
            {
                this.endY = parent.Size.Height - 15;
            }

            try
            {
                // Each marker is an upward triangle 20 px wide and 15 px tall with its apex on the
                // point, and its number goes in a 22 by 15 box 3 px below the apex.
                e.Graphics.FillPolygon(
                    this.Brush,
                    new Point[] {
                    new Point(this.startX, this.startY),
                    new Point(this.startX - 10, this.startY + 15),
                    new Point(this.startX + 10, this.startY + 15)});
                e.Graphics.DrawString("1", parent.parent.FontUse,
                    TextBrush, new RectangleF(this.startX - 10, this.startY + 3, 22, 15), StringFormat);
                e.Graphics.FillPolygon(
                    Brush,
                    new Point[] { 
                    new Point(this.midX, this.midY),
                    new Point(this.midX - 10, this.midY + 15),
                    new Point(this.midX + 10, this.midY + 15)});
                e.Graphics.DrawString("2", parent.parent.FontUse,
                    TextBrush, new RectangleF(this.midX - 10, this.midY + 3, 22, 15), StringFormat);
                e.Graphics.FillPolygon(
                    Brush,
                    new Point[] { 
                    new Point(this.endX, this.endY),
                    new Point(this.endX - 10, this.endY + 15),
                    new Point(this.endX + 10, this.endY + 15)});
                e.Graphics.DrawString("3", parent.parent.FontUse,
                    TextBrush, new RectangleF(this.endX - 10, this.endY + 3, 22, 15), StringFormat);
            }
            catch (Exception) { }
        }

        public override bool IsVisible(Point point)
        {
            GraphicsPath gp = new GraphicsPath();
            try
            {
                gp.AddPolygon(new Point[] {
                    new Point(this.startX, this.startY),
                    new Point(this.startX - 10, this.startY + 15),
                    new Point(this.startX + 10, this.startY + 15)});
                gp.AddPolygon(new Point[] { 
                    new Point(this.midX, this.midY),
                    new Point(this.midX - 10, this.midY + 15),
                    new Point(this.midX + 10, this.midY + 15)});
                gp.AddPolygon(new Point[] { 
                    new Point(this.endX, this.endY),
                    new Point(this.endX - 10, this.endY + 15),
                    new Point(this.endX + 10, this.endY + 15)});
            }
            catch (Exception) { }
            bool result = gp.IsVisible(point);
            gp.Dispose();
            return result;
        }

        public string GetStatus()
        {
            string text = "";

            float val1 = parent.GetValue(this.startIndex, key);
            float val2 = parent.GetValue(this.midIndex, key);
            float val3 = parent.GetValue(this.endIndex, key);

            // Levels are measured along the move from price 1 to price 2; a zero move is replaced
            // by 1 in div so the percentage cannot divide by zero.
            float diff = val2 - val1;
            float div = diff == 0 ? 1 : Math.Abs(diff);

            text += "Price #1\t" + val1.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
            text += "Price #2\t" + val2.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
            text += "Price #3\t" + val3.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
            // Move from price 2 to price 3 as a share of the first move. Example: val1 100, val2
            // 120, val3 110 gives 10 / 20 * 100 = 50.000.
            text += "Adjusted Percent\t" + (Math.Abs(val3 - val2) / div * 100).ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
            // Each level steps back from price 2 toward price 1 by its fraction of diff; with val1
            // 100 and val2 120, 50% is 110.000 and 38.20% is 112.360. Invariant culture fixes the
            // separators whatever the system locale.
            text += "33.33%\t" + (val2 - diff / 3.0f).ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
            text += "38.20%\t" + (val2 - diff * 0.382).ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
            text += "40.00%\t" + (val2 - diff * 0.400).ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
            text += "50.00%\t" + (val2 - diff * 0.500).ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
            text += "60.00%\t" + (val2 - diff * 0.600).ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
            text += "61.80%\t" + (val2 - diff * 0.618).ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
            text += "66.66%\t" + (val2 - diff / 3.0f * 2.0f).ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";

            return text;
        }

    }
}
