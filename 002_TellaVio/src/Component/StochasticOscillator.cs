/*
 * Computes an oscillator series from the chart's price entries and paints it as a histogram in its
 * own chart panel. Set turns the parent's list into per-entry objects holding FK, PK, PD and
 * HISTOGRAM values. OnPaint first calls CalcMinMax to get the vertical range and grid step from
 * the visible HISTOGRAM values, then draws grid labels, bars and the attached drawings. The header
 * text drawn by OnPaintConfigPanel is also a click target that opens a BarSettingDialog. Accepted
 * settings restyle the pen and brush and, if a period changed, rebuild the series through Set
 * before the parent repaints and saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using TellaVio.Dialog;
using Newtonsoft.Json.Linq;
using System.Drawing.Drawing2D;
using System.Globalization;
using TellaVio.Drawing;

namespace TellaVio.Component
{
    /// <summary>
    /// Implements BarSettingDialogDelegate so it can be assigned as the settings dialog's Delegate.
    /// </summary>
    class StochasticOscillator : ChartComponentBase, BarSettingDialogDelegate
    {
        /// <summary>
        /// The brush fills the bars and also colours the header text; the pen outlines the bars.
        /// </summary>
        private SolidBrush brushHistogram = new SolidBrush(Color.CornflowerBlue);
        private Pen penHistogram = new Pen(Color.RoyalBlue);

        /// <summary>
        /// countPK is the high/low window length, countPKSMA the smoothing period that yields PK,
        /// and countPD the second smoothing period that yields PD; the initial values equal the
        /// dialog defaults.
        /// </summary>
        private int countPK = 12;
        private int countPKSMA = 26;
        private int countPD = 9;

        public StochasticOscillator(StockChart parent)
            : base(parent)
        {
        }
        public StochasticOscillator(StockChart parent, string indicator)
            : base(parent, indicator)
        {
        }

        public override void Dispose(bool disposing)
        {
            // Fields are nulled after disposal so a second call skips them.
            if (disposing && brushHistogram != null) { brushHistogram.Dispose(); brushHistogram = null; }
            if (disposing && penHistogram != null) { penHistogram.Dispose(); penHistogram = null; }

            base.Dispose(disposing);
        }
        public override void OnPaint(PaintEventArgs e)
        {
            // Must run first: it sets max, min, unit, unitMax and unitMin, which everything below
            // reads.
            CalcMinMax();
            // A zero range becomes 1 so the value-to-pixel mapping never divides by zero.
            float total = max - min == 0 ? 1 : max - min;
            int top = paddingTop;
            int left = parent.PaddingLeft;
            int width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            int height = Size.Height - paddingBottom - paddingTop;

            // Walks the gridlines from unitMax down to unitMin in steps of unit.
            for (float val = unitMax; val >= unitMin; val -= unit)
            {
                float p = val;
                string mark = "";
                // Large labels are shortened: values of at least 1e12 are divided by 1e9 and
                // marked G, and smaller thresholds give M and K.
                if (Math.Abs(p) >= 1000000000000f)
                {
                    p /= 1000000000.0f;
                    mark = "G";
                }
                else if (Math.Abs(p) >= 1000000000f)
                {
                    p /= 1000000.0f;
                    mark = "M";
                }
                else if (Math.Abs(p) >= 1000000f)
                {
                    p /= 1000.0f;
                    mark = "K";
                }
                string sval;
                // Steps below 1 get three decimals and no suffix.
                if (unit < 1.0f)
                {
                    sval = p.ToString("#,##0.000", CultureInfo.InvariantCulture);
                }
                else
                {
                    sval = p.ToString("#,##0", CultureInfo.InvariantCulture) + mark;
                }
                // Maps a value to a pixel row, e.g. max 10, min -10, total 20, height 200: val 0
                // gives y = top + 100.
                float y = ((max - val) / total) * height + top;
                //draw line
                SizeF msize = e.Graphics.MeasureString(sval, parent.FontUse);
                // The left label is right-aligned against the axis by subtracting its measured
                // width.
                e.Graphics.DrawString(sval, parent.FontUse, parent.TextBrush, (float)left - (small ? 4 : 8) - msize.Width, y - msize.Height / 2 + 1);
                e.Graphics.DrawLine(parent.PenLine, (float)(left - 6), y, (float)left, y);
                // Only an exact 0 gets the zero pen; CalcMinMax aligns the bounds to multiples of
                // unit when the range spans zero, so stepping can land on 0.
                if (val == 0)
                {
                    e.Graphics.DrawLine(parent.PenZeroLine, (float)left, y, (float)(width + left + parent.PaddingFuture), y);
                }
                else
                {
                    e.Graphics.DrawLine(parent.PenDashLine, (float)left, y, (float)(width + left + parent.PaddingFuture), y);
                }
                e.Graphics.DrawLine(parent.PenLine, (float)(width + left + parent.PaddingFuture), y, (float)(width + left + parent.PaddingFuture + 5), y);
                e.Graphics.DrawString(sval, parent.FontUse, parent.TextBrush, (float)(width + left + parent.PaddingFuture + (small ? 6 : 10)), y - msize.Height / 2 + 1);
            }
            e.Graphics.DrawLine(parent.PenLine, left, Size.Height, width + left + parent.PaddingFuture, Size.Height);

            // The top border is skipped for the top panel.
            if (!IsTop)
            {
                e.Graphics.DrawLine(parent.PenLine, left, 3, width + left + parent.PaddingFuture, 3);
            }


            //right side
            left = parent.PaddingLeft + parent.PaddingPrev;
            // Bars and most drawings are clipped to the plot area, which starts after PaddingPrev.
            e.Graphics.SetClip(new Rectangle(left, 0, width + parent.PaddingFuture, Size.Height));
            int enumerate = parent.ChartScroll + parent.CountFuture;
            int candleWidth = parent.CandleWidth;

            int count = parent.Items.Count + parent.CountFuture;
            int totalWidth = Math.Min(width, parent.CandleWidth * count);
            // Slot i counts candle positions from the right edge; there are ceiling(totalWidth /
            // CandleWidth) slots.
            for (int i = 0; i < (int)Math.Ceiling((float)(totalWidth) / parent.CandleWidth); i++)
            {
                // Example: ChartScroll 3 and CountFuture 2 put item 0 in slot 5 and leave slots 0
                // to 4 empty.
                int iitem = i - parent.ChartScroll - parent.CountFuture;

                if (iitem >= 0 && iitem < items.Count)
                {
                    JObject item = items[iitem];
                    int x = left + totalWidth - candleWidth * (i + 1);

                    //Draw Candle

                    if (x < left + width && x + candleWidth > left)
                    {
                        if (item["HISTOGRAM"] != null)
                        {
                            float f = (float)item["HISTOGRAM"];
                            // Positive bars run from the value down to the zero baseline. Negative
                            // bars start at the baseline (max / total * height + top) and extend
                            // down by -f / total * height. Outlines are one pixel narrower and
                            // shorter than the fill.
                            if (f > 0)
                            {
                                FillRect(e.Graphics, brushHistogram, x + 1, (max - f) / total * height + top, candleWidth - 2, f / total * height);
                                DrawRect(e.Graphics, penHistogram, x + 1, (max - f) / total * height + top, candleWidth - 3, f / total * height - 1);
                            }
                            else if (f < 0)
                            {
                                FillRect(e.Graphics, brushHistogram, x + 1, max / total * height + top, candleWidth - 2, -f / total * height);
                                DrawRect(e.Graphics, penHistogram, x + 1, max / total * height + top, candleWidth - 3, -f / total * height - 1);
                            }
                        }
                    }

                    enumerate++;
                }
            }
            // Drawings other than CrossLine are painted inside the clip.
            foreach (DrawingComponentBase drawing in drawingList)
            {
                if (!(drawing is CrossLine))
                {
                    drawing.OnPaint(e, left, top, totalWidth, height, total, max, candleWidth, parent.ChartScroll + parent.CountFuture);
                }
            }
            e.Graphics.ResetClip();

            // CrossLine is painted after the clip is reset, so it can reach over the axis labels.
            foreach (DrawingComponentBase drawing in drawingList)
            {
                if (drawing is CrossLine)
                {
                    drawing.OnPaint(e, left, top, totalWidth, height, total, max, candleWidth, parent.ChartScroll + parent.CountFuture);
                }
            }

            // The header is drawn last so it sits on top of the plot.
            OnPaintConfigPanel(e);
        }
        public override int OnPaintConfigPanel(PaintEventArgs e)
        {
            int left = parent.PaddingLeft + 5;
            // OnMouseClick hit-tests this same text at the same y of 6, so the two must stay in
            // step.
            e.Graphics.DrawString("Stochastic Oscillator(" + countPK + "," + countPKSMA + "," + countPD + ")", parent.FontUse, brushHistogram, left, 6);
            SizeF ssize = e.Graphics.MeasureString("Stochastic Oscillator(" + countPK + "," + countPKSMA + "," + countPD + ")", parent.FontUse);
            // Returns the x just past the header plus a 5 pixel gap, where a following element can
            // start.
            left += (int)(ssize.Width + 5);

            return left;
        }

        public override int OnMouseClick(MouseEventArgs e)
        {
            int left = parent.PaddingLeft + 5;

            // Converts the click to panel coordinates.
            int x = e.X - Location.X;
            int y = e.Y - Location.Y;

            if (y >= 6 && y < 6 + parent.FontUse.Height)
            {
                // A temporary Graphics is created only to measure the header and is disposed
                // afterwards.
                Graphics g = parent.CreateGraphics();
                SizeF ssize = g.MeasureString("Stochastic Oscillator(" + countPK + "," + countPKSMA + "," + countPD + ")", parent.FontUse);
                if (x >= left && x < left + ssize.Width)
                {
                    OnShowHistogramSetting();
                }
                // left advances only for clicks in the header row; otherwise PaddingLeft + 5 is
                // returned.
                left += (int)(ssize.Width + 5);
                g.Dispose();
            }
            return left;
        }

        public override void ShowIndicator(string indicator)
        {
        }
        protected override void OnShowConfig()
        {
        }

        private void OnShowHistogramSetting()
        {
            BarSettingDialog dialog = new BarSettingDialog();
            dialog.Delegate = this;

            // The defaults equal the initial field values.
            dialog.DefaultColor = Color.RoyalBlue;
            dialog.DefaultType = DashStyle.Solid;
            dialog.DefaultTickness = 1;
            dialog.DefaultFill = Color.CornflowerBlue;
            dialog.DefaultValue1 = 12;
            dialog.DefaultValue2 = 26;
            dialog.DefaultValue3 = 9;

            dialog.Color = penHistogram.Color;
            dialog.Type = penHistogram.DashStyle;
            dialog.Tickness = (int)penHistogram.Width;
            dialog.Fill = brushHistogram.Color;

            dialog.Value1 = countPK;
            dialog.Value2 = countPKSMA;
            dialog.Value3 = countPD;

            dialog.ApplyDisable();

            // Settings are applied only on OK, and the dialog is disposed either way.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyBarSetting(dialog);
            }
            dialog.Dispose();
        }

        public void OnApplyBarSetting(BarSettingDialog dialog)
        {
            penHistogram.Color = dialog.Color;
            penHistogram.DashStyle = dialog.Type;
            penHistogram.Width = dialog.Tickness;

            brushHistogram.Color = dialog.Fill;

            // Colour and style changes need only a repaint; the series is rebuilt only when a
            // period changes.
            if (countPK != dialog.Value1 || countPKSMA != dialog.Value2 || countPD != dialog.Value3)
            {
                countPK = dialog.Value1;
                countPKSMA = dialog.Value2;
                countPD = dialog.Value3;
                Set(parent.Items);
            }


            parent.Invalidate();
            // Saving after invalidation persists the new settings.
            parent.Save();
        }

        public override string MakeCrossLineData(int index)
        {
            string ret = "";
            // Out-of-range indexes and entries without HISTOGRAM (the warm-up entries) give an
            // empty string.
            if (index >= 0 && index < items.Count && items[index]["HISTOGRAM"] != null)
            {
                float close = (float)items[index]["HISTOGRAM"];
                ret += "STO Oscillator" + "\t" + (close.ToString("#,##0.000", CultureInfo.InvariantCulture)) + "\n";
            }
            return ret;
        }

        public override void Set(List<JObject> items)
        {
            this.items.Clear();
            // Runs from the end so that Insert(0) keeps the input order. The test keeps only i
            // whose window i..i+countPK-1 fits, e.g. 100 entries and countPK 12 give i from 0 to
            // 88, 89 objects.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                float last = (float)items[i]["last"];
                float min, max;
                if (i < items.Count - countPK + 1)
                {
                    GetHighLow(items, i, i + countPK - 1, out min, out max);
                    JObject item = new JObject();
                    // A flat window would divide by zero, so its range becomes 1.
                    float a = max - min;
                    if (a == 0)
                    {
                        a = 1;
                    }
                    // FK is where last sits in the window's low-high range as a percentage, e.g.
                    // low 90, high 110, last 105 gives 75.
                    item["FK"] = (last - min) / a * 100;

                    this.items.Insert(0, item);
                }
            }

            float before = 0;
            // Exponential smoothing factor 2/(n+1); n = 26 gives about 0.074.
            float totalCount = 2.0f / (countPKSMA + 1);

            for (int i = this.items.Count - 1; i >= 0; i--)
            {
                float current = (float)this.items[i]["FK"];
                // The highest index seeds the average with its raw FK, and each lower index blends
                // in its own value.
                if (i < this.items.Count - 1)
                {
                    current = totalCount * (current - before) + before;
                }

                // PK is stored only after countPKSMA - 1 warm-up steps; with 89 objects and n = 26
                // that is i from 0 to 63.
                if (i < this.items.Count - countPKSMA + 1)
                {
                    this.items[i]["PK"] = current;
                }

                before = current;
            }

            // A second exponential average runs over PK to give PD.
            before = 0;
            totalCount = 2.0f / (countPD + 1);

            for (int i = this.items.Count - 1; i >= 0; i--)
            {
                if (this.items[i]["PK"] != null)
                {
                    float current = (float)this.items[i]["PK"];
                    // The first PK entry (index Count - countPKSMA) is taken as is, so the zero in
                    // before is never blended in.
                    if (i < this.items.Count - countPKSMA + 1 - 1)
                    {
                        current = totalCount * (current - before) + before;
                    }

                    // PD and HISTOGRAM = PK - PD appear after countPD - 1 more steps; continuing
                    // the example with countPD 9, i < 56.
                    if (i < this.items.Count - countPKSMA + 1 - countPD + 1)
                    {
                        this.items[i]["PD"] = current;
                        this.items[i]["HISTOGRAM"] = (float)this.items[i]["PK"] - (float)this.items[i]["PD"];
                    }
                    before = current;
                }
            }


        }
        /// <summary>
        /// The range is inclusive. Starting from the extreme float values, the first entry always
        /// sets both bounds.
        /// </summary>
        private void GetHighLow(List<JObject> items, int from, int to, out float min, out float max)
        {
            min = float.MaxValue;
            max = float.MinValue;
            for (int i = from; i <= to; i++)
            {
                float high = (float)items[i]["high"];
                float low = (float)items[i]["low"];

                min = Math.Min(min, low);
                max = Math.Max(max, high);
            }
        }

        public override void AddFirst(List<JObject> items)
        {

        }
        public override void AddLast(List<JObject> items)
        {

        }
        public override void AddFirst(JObject item)
        {

        }
        public override void AddLast(JObject item)
        {

        }

        private void CalcMinMax()
        {
            int enumerate = parent.ChartScroll + parent.CountFuture;
            int candleWidth = parent.CandleWidth;

            // Walks the same right-to-left slots as OnPaint and collects only the HISTOGRAM values
            // on screen.
            int width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            float maxd = float.MinValue;
            float mind = float.MaxValue;
            bool isvalid = false;

            int count = parent.Items.Count + parent.CountFuture;
            int totalWidth = Math.Min(width, parent.CandleWidth * count);
            for (int i = 0; i < (int)Math.Ceiling((float)(totalWidth) / parent.CandleWidth); i++)
            {
                int iitem = i - parent.ChartScroll - parent.CountFuture;

                if (iitem >= 0 && iitem < items.Count)
                {
                    JObject item = items[iitem];
                    int x = width + parent.PaddingLeft - candleWidth * (i + 1);
                    if (x < width + parent.PaddingLeft && x + candleWidth > parent.PaddingLeft)
                    {
                        if (item["HISTOGRAM"] != null)
                        {
                            float f = (float)item["HISTOGRAM"];

                            maxd = Math.Max(f, maxd);
                            mind = Math.Min(f, mind);
                            isvalid = true;
                        }
                    }

                    enumerate++;
                }
            }
            // If no visible entry has a value, the previous max, min and unit stay as they are.
            if (isvalid)
            {
                float totald = maxd - mind;
                // A flat range is stretched to reach zero, and an all-zero range becomes 0 to 50.
                if (totald == 0)
                {
                    if (maxd > 0)
                    {
                        mind = 0;
                    }
                    else if (maxd < 0)
                    {
                        maxd = 0;
                    }
                    else
                    {
                        maxd = 50;
                        mind = 0;
                    }
                    totald = maxd - mind;

                }
                //Calculate Unit
                float unitm = 1;
                // These loops scale the span into the range 5 to 50. Example: span 3 becomes 30,
                // then 300 (unitm 100), then 30 (unitnm 10), so unit = 0.1.
                while (totald < 50)
                {
                    totald *= 10;
                    unitm *= 10.0f;
                }

                float unitnm = 1;
                while (totald > 50)
                {
                    totald /= 10;
                    unitnm *= 10.0f;
                }
                unit = unitnm / unitm;

                //Calculate Max
                float resid = Math.Abs((maxd - mind) * 0.05f);
                maxd += resid;
                mind -= resid;
                // Grid bounds are the multiples of unit inside the padded range.
                unitMax = (float)Math.Floor(maxd / unit) * unit;
                unitMin = (float)Math.Ceiling(mind / unit) * unit;

                //Calculate Min
                int uv = (int)((unitMax - unitMin) / unit);
                // Doubles the step until there are at most 5 steps, or 3 when the panel is not
                // big.
                int uvmin = 5;
                if (!IsBig) uvmin = 3;

                while (uv > uvmin)
                {
                    unit *= 2.0f;
                    uv = (int)((unitMax - unitMin) / unit);
                }

                // When the range spans zero, the bounds are recomputed with the final unit so that
                // stepping down from unitMax reaches 0.
                if (unitMax > 0 && unitMin < 0)
                {
                    unitMax = (float)Math.Floor(maxd / unit) * unit;
                    unitMin = (float)Math.Ceiling(mind / unit) * unit;
                }

                // max and min keep the padded bounds, not the grid bounds.
                max = maxd;
                min = mind;
            }
        }

        public override void Load(JObject data)
        {
            // A missing key or bad value throws and is ignored; fields read before the failure
            // keep their new values and the rest keep their current ones.
            try
            {
                JObject histogram = (JObject)data["histogram"];
                // Colours are stored by name and read back with Color.FromName, pairing with
                // Color.Name in Save.
                penHistogram.Color = Color.FromName((string)histogram["color"]);
                penHistogram.DashStyle = (DashStyle)(int)histogram["style"];
                penHistogram.Width = (int)histogram["tickness"];
                brushHistogram.Color = Color.FromName((string)histogram["fill"]);
                countPK = (int)histogram["value1"];
                countPKSMA = (int)histogram["value2"];
                countPD = (int)histogram["value3"];
            }
            catch (Exception)
            {
            }
        }
        public override JObject Save()
        {
            // Extends the base object with a "histogram" entry holding the same keys that Load
            // reads.
            JObject ret = base.Save();
            JObject histogram = new JObject();
            histogram["color"] = penHistogram.Color.Name;
            histogram["style"] = (int)penHistogram.DashStyle;
            histogram["tickness"] = (int)penHistogram.Width;
            histogram["fill"] = brushHistogram.Color.Name;
            histogram["value1"] = countPK;
            histogram["value2"] = countPKSMA;
            histogram["value3"] = countPD;

            ret["histogram"] = histogram;
            return ret;
        }

        public override JArray GetObjects()
        {
            JArray ret = new JArray();
            // Exposes the HISTOGRAM value under the label also used in the cross-line text.
            ret.Add(MakeObjectItem("STO Oscillator", "HISTOGRAM"));
            return ret;
        }

        public override bool UseFloatPoint
        {
            get { return this.useFloatPoint; }
            set { this.useFloatPoint = true; }
        }
    }
}
