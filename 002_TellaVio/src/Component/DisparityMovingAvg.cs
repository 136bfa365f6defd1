/*
 * Computes a disparity series, the short simple moving average of each bar's "last" value divided
 * by the long one times 100, and draws it as a line in a chart panel of the parent StockChart. Set
 * rebuilds the whole series into this.items under the "LINE" key. Each paint first calls
 * CalcMinMax, which sets the shared scale fields (max, min, unit, unitMax, unitMin) from the
 * visible bars, and then draws the grid, the line, the drawing objects and a clickable label.
 * Clicking the label opens a line-settings dialog whose result restyles the pen and, if the
 * periods change, recomputes the series. Periods and pen style round-trip through Save and Load as
 * JSON.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;

using Newtonsoft.Json.Linq;

using TellaVio.Dialog;
using TellaVio.Drawing;

namespace TellaVio.Component
{
    public class DisparityMovingAvg : ChartComponentBase, LineSettingDialogDelegate
    {
        /// <summary>
        /// Draws the series line; its color, dash style and width are what Save and Load persist.
        /// </summary>
        private Pen penLine = new Pen(Color.RoyalBlue);
        /// <summary>
        /// Kept the same color as penLine so the panel label matches the line.
        /// </summary>
        private SolidBrush brushLine = new SolidBrush(Color.RoyalBlue);

        /// <summary>
        /// Short and long moving-average periods; Set divides the short average by the long one.
        /// </summary>
        private int countLine1 = 5;
        private int countLine2 = 20;

        public DisparityMovingAvg(StockChart parent)
            : base(parent)
        {

        }

        public DisparityMovingAvg(StockChart parent, string indicator)
            : base(parent, indicator)
        {

        }

        public override void Dispose(bool disposing)
        {
            // Both fields are nulled after disposal, so a second Dispose call skips them.
            if (disposing && penLine != null)
            {
                penLine.Dispose();
                penLine = null;
            }

            if (disposing && brushLine != null)
            {
                brushLine.Dispose();
                brushLine = null;
            }

            base.Dispose(disposing);
        }

        public override void OnPaint(PaintEventArgs e)
        {
            CalcMinMax();

            float range = max - min;
            // A flat scale would divide by zero when mapping values to y, so a zero range is
            // treated as 1.
            if (range == 0) range = 1;

            int top = this.paddingTop;
            int left = parent.PaddingLeft;

            int width = this.Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            int height = this.Size.Height - this.paddingBottom - this.paddingTop;

            // Grid values come from CalcMinMax, which puts them on multiples of unit offset by
            // 100, so the 100 level gets its own line whenever it lies inside the range.
            for (float v = this.unitMax; v >= this.unitMin; v -= this.unit)
            {
                float amountUnit = v;
                string amountUnitString = "";

                // Large values are shortened with a suffix, for example 2,500,000 becomes
                // "2,500K"; sub-1 units get three decimals so close grid lines stay distinct.
                if (Math.Abs(amountUnit) >= 1000000000000)
                {
                    amountUnit /= 1000000000;
                    amountUnitString = "G";
                }
                else if (Math.Abs(amountUnit) >= 1000000000)
                {
                    amountUnit /= 1000000;
                    amountUnitString = "M";
                }
                else if (Math.Abs(amountUnit) >= 1000000)
                {
                    amountUnit /= 1000;
                    amountUnitString = "K";
                }

                string text = ((unit < 1) ? amountUnit.ToString("#,##0.000", CultureInfo.InvariantCulture) : amountUnit.ToString("#,##0", CultureInfo.InvariantCulture)) + amountUnitString;
                // Linear mapping where max lands on top and min on top + height.
                float y = (max - v) / range * height + top;

                SizeF textSize = e.Graphics.MeasureString(text, parent.FontUse);
                e.Graphics.DrawString(text, parent.FontUse, parent.TextBrush, left - (this.small ? 4 : 8) - textSize.Width, y - textSize.Height / 2 + 1);

                e.Graphics.DrawLine(parent.PenLine, left - 6, y, left, y);

                // 100 is where both averages are equal, so that level gets the zero-line pen
                // instead of a dashed one.
                if (v == 100)
                {
                    e.Graphics.DrawLine(parent.PenZeroLine, left, y, width + left + parent.PaddingFuture, y);
                }
                else
                {
                    e.Graphics.DrawLine(parent.PenDashLine, left, y, width + left + parent.PaddingFuture, y);
                }

                e.Graphics.DrawLine(parent.PenLine, width + left + parent.PaddingFuture, y, width + left + parent.PaddingFuture + 5, y);
                e.Graphics.DrawString(text, parent.FontUse, parent.TextBrush, width + left + parent.PaddingFuture + (this.small ? 6 : 10), y - textSize.Height / 2 + 1);
            }

            e.Graphics.DrawLine(parent.PenLine, left, this.Size.Height, width + left + parent.PaddingFuture, this.Size.Height);
            // Panels below the first one get a separator line near their top edge.
            if (!this.IsTop) e.Graphics.DrawLine(parent.PenLine, left, 3, width + left + parent.PaddingFuture, 3);

            // Series drawing starts after PaddingPrev, and the clip keeps line segments and
            // drawings out of the axis label margins.
            left = parent.PaddingLeft + parent.PaddingPrev;
            e.Graphics.SetClip(new Rectangle(left, 0, width + parent.PaddingFuture, this.Size.Height));

            int from = parent.ChartScroll + parent.CountFuture;
            int width1 = parent.CandleWidth;
            int count = parent.Items.Count + parent.CountFuture;
            int width2 = Math.Min(width, parent.CandleWidth * count);

            float valuePrev = float.NaN;

            // Walks candle slots from the right edge to the left; slot i maps to data index i -
            // ChartScroll - CountFuture, so the first CountFuture slots stay empty and scrolling
            // shifts which items are shown.
            for (int i = 0; i < (int)Math.Ceiling((float)width2 / parent.CandleWidth); i++)
            {
                int index = i - parent.ChartScroll - parent.CountFuture;

                if (index >= 0 && index < this.items.Count)
                {
                    JObject item = this.items[index];
                    // x is the left edge of slot i counted from the right, so the previously drawn
                    // point sits one slot to the right at x + width1.
                    int x = left + width2 - width1 * (i + 1);
                    if (x < left + width && x + width1 > left)
                    {
                        if (item["LINE"] != null)
                        {
                            float value = (float)(float)item["LINE"];
                            if (!float.IsNaN(valuePrev))
                            {
                                // Joins this bar's center to the previous bar's center; the first
                                // visible value only seeds valuePrev.
                                e.Graphics.DrawLine(this.penLine, x + width1 / 2,
                                    (max - value) / range * height + top,
                                    x + width1 + width1 / 2,
                                    (max - valuePrev) / range * height + top);
                            }
                            valuePrev = value;
                        }
                    }

                    from++;
                }
            }

            // Ordinary drawings are painted inside the clip, then the clip is removed and only
            // cross lines are painted, so they can extend over the margins and sit on top.
            foreach (DrawingComponentBase drawing in this.drawingList)
            {
                if (drawing is CrossLine) continue;
                drawing.OnPaint(e, left, top, width2, height, range, max, width1, parent.ChartScroll + parent.CountFuture);
            }

            e.Graphics.ResetClip();

            foreach (DrawingComponentBase drawing in this.drawingList)
            {
                if (!(drawing is CrossLine)) continue;
                drawing.OnPaint(e, left, top, width2, height, range, max, width1, parent.ChartScroll + parent.CountFuture);
            }

            OnPaintConfigPanel(e);
        }

        public override int OnPaintConfigPanel(PaintEventArgs e)
        {
            int y = 6;
            int x = parent.PaddingLeft + 5;

            // The label shows the current periods, for example "Disparity MA(5,20)"; if it would
            // pass the right padding it moves to a second row one font height plus 3 down.
            SizeF textSize = e.Graphics.MeasureString("Disparity MA(" + this.countLine1 + "," + this.countLine2 + ")", parent.FontUse);
            if (x + (int)textSize.Width > this.Size.Width - parent.PaddingRight)
            {
                x = parent.PaddingLeft + 5;
                y += parent.FontUse.Height + 3;
            }

            e.Graphics.DrawString("Disparity MA(" + this.countLine1 + "," + this.countLine2 + ")", parent.FontUse, this.brushLine, x, y);
            x += (int)textSize.Width + 5;

            // Returns the x just past the label plus a 5 pixel gap.
            return x;
        }

        public override int OnMouseClick(MouseEventArgs e)
        {
            int y = 6;
            int x = parent.PaddingLeft + 5;
            // Converts the mouse position to panel coordinates, since the label layout is in panel
            // space.
            int xxx = e.X - this.Location.X;
            int yyy = e.Y - this.Location.Y;

            // Repeats the layout of OnPaintConfigPanel to find the label's box; both methods must
            // change together or clicks will miss the drawn text.
            Graphics clip = parent.CreateGraphics();
            SizeF textSize = clip.MeasureString("Disparity MA(" + this.countLine1 + "," + this.countLine2 + ")", parent.FontUse);
            if (x + (int)textSize.Width > this.Size.Width - parent.PaddingRight)
            {
                x = parent.PaddingLeft + 5;
                y += parent.FontUse.Height + 3;
            }

            // Hit box spans the label width and one font height plus 3 pixels.
            if (xxx >= x && xxx < x + textSize.Width && yyy >= y && yyy < y + parent.FontUse.Height + 3)
            {
                OnShowLineSetting();
            }
            x += (int)textSize.Width + 5;

            clip.Dispose();

            return x;
        }

        protected override void OnShowConfig()
        {

        }

        public override void ShowIndicator(string indicator)
        {

        }

        private void OnShowLineSetting()
        {
            // Defaults match the field initializers (RoyalBlue, 5, 20); fill is fixed to black
            // because this indicator has none.
            LineSettingDialog dialog = new LineSettingDialog();
            dialog.Delegate = this;
            dialog.DefaultColor = Color.RoyalBlue;
            dialog.DefaultType = DashStyle.Solid;
            dialog.DefaultFill = Color.Black;
            dialog.DefaultValue1 = 5;
            dialog.DefaultValue2 = 20;

            dialog.Color = this.penLine.Color;
            dialog.Type = this.penLine.DashStyle;
            dialog.Tickness = (int)this.penLine.Width;
            dialog.Fill = Color.Black;

            dialog.Value1 = this.countLine1;
            dialog.Value2 = this.countLine2;
            dialog.ApplyDisable();
            // Settings are applied only on OK; the dialog is disposed either way.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyLineSetting(dialog);
            }
            dialog.Dispose();
        }

        public void OnApplyLineSetting(LineSettingDialog dialog)
        {
            this.penLine.Color = dialog.Color;
            this.brushLine.Color = dialog.Color;
            this.penLine.DashStyle = dialog.Type;
            this.penLine.Width = dialog.Tickness;

            // Recomputing walks every parent item, so it runs only when a period actually changed;
            // a style-only change just repaints.
            if (this.countLine1 != dialog.Value1 || this.countLine2 != dialog.Value2)
            {
                this.countLine1 = dialog.Value1;
                this.countLine2 = dialog.Value2;

                Set(parent.Items);
            }

            parent.Invalidate();
            // Saves the parent so the new settings persist.
            parent.Save();
        }

        public override string MakeCrossLineData(int index)
        {
            // Returns one tab-separated "name, value" line for the cross-line readout, or an empty
            // string when the index has no point.
            string data = "";
            if (index >= 0 && index < this.items.Count)
            {
                if (this.items[index]["LINE"] != null)
                {
                    float value = (float)(float)this.items[index]["LINE"];
                    data += "Disparity MA" + "\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
            }

            return data;
        }

        /// <summary>
        /// Rebuilds the series from scratch with running sums, processing items from the last index
        /// toward index 0.
        /// </summary>
        public override void Set(List<JObject> items)
        {
            this.items.Clear();

            float sum1 = 0;
            float sum2 = 0;

            for (int i = items.Count - 1; i >= 0; i--)
            {
                float value = GetValue(items[i]);

                float ma1 = 0, ma2 = 0;

                // Both sums take the new value; once a window is full its average is read and the
                // value that entered countLine - 1 steps earlier is removed, so each sum holds the
                // next window's values minus the one still to be added.
                sum1 += value;
                sum2 += value;

                // True once countLine1 values have been summed, that is, Count - i >= countLine1;
                // before that ma1 stays 0.
                if (i < items.Count - this.countLine1 + 1)
                {
                    ma1 = sum1 / this.countLine1;

                    float value1 = GetValue(items[i + this.countLine1 - 1]);

                    sum1 -= value1;
                }

                if (i < items.Count - this.countLine2 + 1)
                {
                    ma2 = sum2 / this.countLine2;

                    float value2 = GetValue(items[i + this.countLine2 - 1]);

                    sum2 -= value2;
                }

                // A point is written only when both averages are positive, so the last countLine2
                // - 1 indexes get none; with 25 items and period 20 only indexes 0 to 5 produce
                // points.
                if (ma1 > 0 && ma2 > 0)
                {
                    JObject item = new JObject();

                    // For example ma1 = 105 and ma2 = 100 give 105, meaning the short average is
                    // 5% above the long one.
                    item["LINE"] = (ma1 / ma2 * 100);
                    // Inserting at the front keeps output index j aligned with input index j as
                    // long as no point is skipped between them.
                    this.items.Insert(0, item);
                }
            }
        }

        private static float GetValue(JObject item)
        {
            return (float)(float)item["last"];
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

        public override bool UseFloatPoint
        {
            get { return this.useFloatPoint; }
            // Any assignment stores true, whatever value is given.
            set { this.useFloatPoint = true; }
        }

        /// <summary>
        /// Finds the visible min and max of LINE, using the same slot walk as OnPaint, then picks a
        /// grid step; results go to the fields and are left unchanged when no point is visible.
        /// </summary>
        private void CalcMinMax()
        {
            int from = parent.ChartScroll + parent.CountFuture;
            int width = parent.CandleWidth;
            int c = this.Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;

            float max = float.MinValue;
            float min = float.MaxValue;
            bool isMinMaxCalc = false;

            int count = parent.Items.Count + parent.CountFuture;
            int width2 = Math.Min(c, parent.CandleWidth * count);

            for (int i = 0; i < (int)Math.Ceiling((float)width2 / parent.CandleWidth); i++)
            {
                int index = i - parent.ChartScroll - parent.CountFuture;

                if (index >= 0 && index < this.items.Count)
                {
                    JObject item = this.items[index];
                    int x = c + parent.PaddingLeft - width * (i + 1);
                    if (x < c + parent.PaddingLeft && x + width > parent.PaddingLeft)
                    {
                        if (item["LINE"] != null)
                        {
                            float value = (float)(float)item["LINE"];

                            max = Math.Max(value, max);
                            min = Math.Min(value, min);
                            isMinMaxCalc = true;
                        }
                    }

                    from++;
                }
            }

            if (isMinMaxCalc)
            {
                // Works around 0 rather than 100 so the step search and the sign check below treat
                // the 100 level as zero.
                max -= 100;
                min -= 100;

                float d = max - min;
                // A flat series is widened to reach 0, or to 0..50 if it sits exactly at 0, so d
                // is never zero in the loops.
                if (d == 0)
                {
                    if (max > 0) min = 0;
                    else if (max < 0) max = 0;
                    else
                    {
                        max = 50;
                        min = 0;
                    }

                    d = max - min;
                }

                float tmp1 = 1;

                // The two loops bring d into (5, 50] and set unit to a power of ten from that; for
                // values 108 and 97, d = 11 gives unit 1.
                while (d < 50)
                {
                    tmp1 *= 10;
                    d *= 10;
                }

                float tmp2 = 1;
                while (d > 50)
                {
                    tmp2 *= 10;
                    d /= 10;
                }
                this.unit = tmp2;
                this.unit /= tmp1;

                // Pads the range by 5% each side; in the example max becomes 8.55 and min -3.55.
                float interval = Math.Abs((max - min) * 0.05f);
                max += interval;
                min -= interval;

                this.unitMax = (float)Math.Floor(max / this.unit) * this.unit;
                this.unitMin = (float)Math.Ceiling(min / this.unit) * this.unit;

                int count2 = (int)((this.unitMax - this.unitMin) / this.unit);

                int linesize = (this.IsBig) ? 5 : 3;

                // Doubles the step until at most 3 (or 5 when big) steps fit; 8 to -3 with unit 1
                // becomes unit 4.
                while (count2 > linesize)
                {
                    this.unit *= 2;
                    count2 = (int)((this.unitMax - this.unitMin) / this.unit);
                }

                // When the range crosses zero the bounds are re-snapped to the final step so 0,
                // drawn at 100, lands on a grid line; the example ends with lines at 108, 104 and
                // 100.
                if (this.unitMax > 0 && this.unitMin < 0)
                {
                    this.unitMax = (float)Math.Floor(max / this.unit) * this.unit;
                    this.unitMin = (float)Math.Ceiling(min / this.unit) * this.unit;
                }

                // Shifts everything back to the 100-based scale for painting.
                this.unitMax += 100;
                this.unitMin += 100;
                this.max = max + 100;
                this.min = min + 100;
            }
        }

        public override void Load(JObject data)
        {
            // Any missing key or bad value stops loading silently; fields already assigned keep
            // their new values.
            try
            {
                JObject line = (JObject)data["line"];
                this.countLine1 = (int)line["count1"];
                this.countLine2 = (int)line["count2"];

                // Color is stored by name, matching Color.Name in Save.
                this.penLine.Color = Color.FromName((string)line["color"]);
                this.penLine.DashStyle = (DashStyle)(int)line["style"];
                this.penLine.Width = (int)line["tickness"];

                this.brushLine.Color = penLine.Color;
            }
            catch (Exception) { }
        }

        public override JObject Save()
        {
            // Adds the line settings to whatever the base class saves, under the same keys Load
            // reads; width is stored as a whole number.
            JObject data = base.Save();

            JObject line = new JObject();
            line["count1"] = this.countLine1;
            line["count2"] = this.countLine2;
            line["color"] = this.penLine.Color.Name;
            line["style"] = (int)this.penLine.DashStyle;
            line["tickness"] = (int)this.penLine.Width;

            data["line"] = line;

            return data;
        }

        public override JArray GetObjects()
        {
            JArray objects = new JArray();

            // Exposes the single "LINE" series under its display name.
            objects.Add(MakeObjectItem("Disparity MA", "LINE"));

            return objects;
        }
    }
}
