/*
 * Computes and paints a band-width indicator for a stock chart: for each window of countLine1
 * items it takes the typical price (high, low and last averaged), and stores the gap between the
 * bands at countLine2 standard deviations above and below the mean, as a percentage of that mean.
 * Set rebuilds the series from the chart items. On each paint, CalcMinMax first fixes the vertical
 * scale and tick step from the visible values, then OnPaint draws the axes, grid and line, the
 * attached drawings and the "BWI(n,k)" caption. Clicking the caption opens a line-setting dialog
 * whose changes feed back through OnApplyLineSetting, and Load and Save persist the period,
 * multiplier and pen style.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TellaVio.Drawing;

namespace TellaVio.Component
{
    public class BandWidthIndicator : ChartComponentBase, Dialog.LineSettingDialogDelegate
    {
        /// <summary>
        /// The pen draws the series, and the brush, kept in the same color, draws the caption, so
        /// every color change sets both.
        /// </summary>
        Pen penLine = new Pen(Color.RoyalBlue);
        SolidBrush brushLine = new SolidBrush(Color.RoyalBlue);

        /// <summary>
        /// Length of the rolling window, in items.
        /// </summary>
        int countLine1 = 20;
        /// <summary>
        /// Number of standard deviations each band sits from the mean.
        /// </summary>
        int countLine2 = 2;

        public BandWidthIndicator(StockChart parent) : base(parent) 
        {
        }
        public BandWidthIndicator(StockChart parent, string indicator) :
            base(parent, indicator)
        {
        }

        /*
         * Dispose
         */
        public override void Dispose(bool disposing)
        {
            // Each object is set to null after disposal, so a second Dispose call skips it.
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

        /*
         * OnPaint
         */
        public override void OnPaint(PaintEventArgs e)
        {
            // The scale has to be refreshed before anything is drawn, because every y position
            // below maps a value through max, min and range as (max - value) / range * h +
            // paddingTop.
            CalcMinMax();
            // A range of 1 is used when max equals min, which prevents a division by zero in the y
            // mapping.
            float range = max - min == 0 ? 1 : max - min;

            int paddingTop = this.paddingTop;
            int paddingLeft = parent.PaddingLeft;
            int w, h;
            w = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            h = Size.Height - paddingBottom - paddingTop;

            float unit = this.unitMax;
            // Walks the grid from unitMax down to unitMin in steps of this.unit, drawing a label
            // and a tick on both sides for each level.
            while (unit >= unitMin)
            {
                float curUnit = unit;
                string str = "";
                // Large values are shortened with a suffix: for example 2.5e12 is divided by 1e9
                // and shown as "2,500G", and 3e6 becomes "3,000K".
                if (Math.Abs(curUnit) >= 1000000000000.0f)
                {
                    curUnit /= 1000000000.0f;
                    str = "G";
                }
                else if (Math.Abs(curUnit) >= 1000000000.0f)
                {
                    curUnit /= 1000000.0f;
                    str = "M";
                }
                else if (Math.Abs(curUnit) >= 1000000.0f)
                {
                    curUnit /= 1000.0f;
                    str = "K";
                }
                // A step below 1 needs three decimals, or neighboring labels would read the same.
                string txt = (this.unit < 1 ? curUnit.ToString("#,##0.000", CultureInfo.InvariantCulture) : curUnit.ToString("#,##0", CultureInfo.InvariantCulture)) + str;

                float y = (max - unit) / range * h + paddingTop;
                SizeF size = e.Graphics.MeasureString(txt, parent.FontUse);
                e.Graphics.DrawString(txt, parent.FontUse, parent.TextBrush, paddingLeft - (small ? 4 : 8) - size.Width, y - size.Height / 2 + 1);
                e.Graphics.DrawLine(parent.PenLine, paddingLeft - 6, y, paddingLeft, y);

                // Zero only falls exactly on a grid level when CalcMinMax realigned the grid
                // because it straddles zero, and that level gets the distinct zero pen.
                if (unit == 0)
                {
                    e.Graphics.DrawLine(parent.PenZeroLine, paddingLeft, y, w + paddingLeft + parent.PaddingFuture, y);
                }
                else
                {
                    e.Graphics.DrawLine(parent.PenDashLine, paddingLeft, y, w + paddingLeft + parent.PaddingFuture, y);
                }

                e.Graphics.DrawLine(parent.PenLine, w + paddingLeft + parent.PaddingFuture, y, w + paddingLeft + parent.PaddingFuture + 5, y);
                e.Graphics.DrawString(txt, parent.FontUse, parent.TextBrush, (w + paddingLeft + parent.PaddingFuture + (small ? 6 : 10)), y - size.Height / 2 + 1);
                unit -= this.unit;
            }
            e.Graphics.DrawLine(parent.PenLine, paddingLeft, Size.Height, w + paddingLeft + parent.PaddingFuture, Size.Height);
            if (!IsTop)
            {
                e.Graphics.DrawLine(parent.PenLine, paddingLeft, 3, w + paddingLeft + parent.PaddingFuture, 3);
            }

            // The plot area begins after PaddingPrev, while the axis labels above use only
            // PaddingLeft.
            paddingLeft = this.parent.PaddingLeft + this.parent.PaddingPrev;

            e.Graphics.SetClip(new Rectangle(paddingLeft, 0, w + parent.PaddingFuture, Size.Height));

            int n = parent.ChartScroll + parent.CountFuture;
            int candleWidth = this.parent.CandleWidth;

            int cur, curX;
            int width;

            int a;

            cur = parent.Items.Count + parent.CountFuture;
            // Slot j is drawn at paddingLeft + width - candleWidth * (j + 1), so j = 0 is the
            // rightmost slot, and scrolling and future slots shift which series index a appears
            // there.
            width = Math.Min(w, this.parent.CandleWidth * cur);

            // Holds the value of the slot one step to the right, so each segment joins the current
            // point to the one drawn just before it; NaN marks that no earlier point exists yet.
            float prevAvg = float.NaN;
            for (int j = 0; j < (int)Math.Ceiling((float)width / this.parent.CandleWidth); j++)
            {
                a = j - this.parent.ChartScroll - parent.CountFuture;
                if (a >= 0 && a < items.Count)
                {
                    JObject item = items[a];
                    curX = paddingLeft + width - candleWidth * (j + 1);
                    if (curX < paddingLeft + w && curX + candleWidth > paddingLeft)
                    {
                        if(item["LINE"] != null)
                        {
                            float curAvg = (float)item["LINE"];
                            if (!float.IsNaN(prevAvg))
                            {
                                e.Graphics.DrawLine(penLine, curX + candleWidth / 2,
                                    (max - curAvg) / range * h + paddingTop,
                                    curX + candleWidth + candleWidth / 2,
                                    (max - prevAvg) / range * h + paddingTop);
                            }
                            prevAvg = curAvg;
                        }
                    }
                    n++;
                }
            }

            // Drawings other than cross lines are painted inside the clip, so they stay within the
            // plot area.
            foreach (DrawingComponentBase obj in drawingList)
            {
                if (!(obj is CrossLine))
                {
                    obj.OnPaint(e, paddingLeft, paddingTop, width, h, range, max, candleWidth, parent.ChartScroll + parent.CountFuture);
                }
            }

            // The clip is reset before cross lines are painted, so they can reach the axis label
            // areas.
            e.Graphics.ResetClip();
            foreach (DrawingComponentBase obj in drawingList)
            {
                if (obj is CrossLine)
                {
                    obj.OnPaint(e, paddingLeft, paddingTop, width, h, range, max, candleWidth, parent.ChartScroll + parent.CountFuture);
                }
            }

            OnPaintConfigPanel(e);
        }

        /// <summary>
        /// Draws the caption in the line color near the top-left corner and moves it down one text
        /// row if it would pass the right padding. The return value is the x just after the caption
        /// plus a 5-pixel gap.
        /// </summary>
        public override int OnPaintConfigPanel(PaintEventArgs e)
        {
            int top = 6;

            int left = parent.PaddingLeft + 5;
            SizeF size = e.Graphics.MeasureString("BWI(" + countLine1 + "," + countLine2 + ")", parent.FontUse);
            if (left + (int)size.Width > this.Size.Width - parent.PaddingRight)
            {
                left = parent.PaddingLeft + 5;
                top += parent.FontUse.Height + 3;
            }

            e.Graphics.DrawString("BWI(" + countLine1 + "," + countLine2 + ")", parent.FontUse, brushLine, left, top);
            left += (int)(size.Width + 5);

            return left;
        }

        /// <summary>
        /// Repeats exactly the caption layout of OnPaintConfigPanel so that the hit test matches
        /// what was drawn; a change to one layout must be made in the other.
        /// </summary>
        public override int OnMouseClick(MouseEventArgs e)
        {
            int top = 6;

            int left = parent.PaddingLeft + 5;
            int x, y;

            // The mouse position arrives in parent coordinates and is shifted into this
            // component's coordinates.
            x = e.X - Location.X;
            y = e.Y - Location.Y;

            Graphics g = parent.CreateGraphics();
            SizeF size = g.MeasureString("BWI(" + countLine1 + "," + countLine2 + ")", parent.FontUse);
            if (left + (int)size.Width > this.Size.Width - parent.PaddingRight)
            {
                left = parent.PaddingLeft + 5;
                top += parent.FontUse.Height + 3;
            }

            if (x >= left && x < (left + size.Width) && y >= top && y < top + parent.FontUse.Height + 3)
            {
                OnShowLineSetting();
            }
            left += (int)(size.Width + 5);

            g.Dispose();
            return left;
        }

        protected override void OnShowConfig()
        {
        }

        public override void ShowIndicator(string indicator)
        {
        }

        /// <summary>
        /// Fills the dialog with the built-in defaults (RoyalBlue, solid, 20 and 2) and the current
        /// settings. The settings are applied only when the dialog closes with OK.
        /// </summary>
        void OnShowLineSetting()
        {
            Dialog.LineSettingDialog dlg = new Dialog.LineSettingDialog();

            dlg.Delegate = this;
            dlg.DefaultColor = Color.RoyalBlue;
            dlg.DefaultType = System.Drawing.Drawing2D.DashStyle.Solid;
            dlg.DefaultFill = Color.Black;
            dlg.DefaultValue1 = 20;
            dlg.DefaultValue2 = 2;

            dlg.Color = penLine.Color;
            dlg.Type = penLine.DashStyle;
            dlg.Tickness = (int) penLine.Width;
            dlg.Fill = Color.Black;
            dlg.Value1 = countLine1;
            dlg.Value2 = countLine2;
            dlg.ApplyDisable();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                OnApplyLineSetting(dlg);
            }
            dlg.Dispose();
        }

        /// <summary>
        /// Pen and brush always take the new color, but the series is recomputed only when the
        /// period or the multiplier actually changed. The chart then repaints and saves.
        /// </summary>
        public void OnApplyLineSetting(Dialog.LineSettingDialog dialog)
        {
            penLine.Color = dialog.Color;
            brushLine.Color = dialog.Color;
            penLine.DashStyle = dialog.Type;

            penLine.Width = dialog.Tickness;

            if (countLine1 != dialog.Value1 || countLine2 != dialog.Value2)
            {
                countLine1 = dialog.Value1;
                countLine2 = dialog.Value2;
                Set(parent.Items);
            }
            parent.Invalidate();

            parent.Save();
        }

        /// <summary>
        /// Returns one tab-separated "BWI" row for the cross-line readout, or an empty string when
        /// the index is out of range or has no value.
        /// </summary>
        public override string MakeCrossLineData(int index)
        {
            string text = "";
            if (index >= 0 && index < items.Count && items[index]["LINE"] != null)
            {
                float v = (float) items[index]["LINE"];
                text += "BWI\t" + v.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
            }
            return text;
        }

        /// <summary>
        /// Keeps a running sum and sum of squares over the window, adding the newest typical price
        /// and removing the one countLine1 steps back. The output therefore has countLine1 - 1
        /// fewer items than the input.
        /// </summary>
        public override void Set(List<JObject> items)
        {
            this.items.Clear();

            double sum = 0;
            double sum2 = 0;
            for(int i = 0; i < items.Count; i ++)
            {
                float v = GetValue(items[i]);
                sum += v;
                sum2 += (double)v * v;

                if (i >= countLine1)
                {
                    float v1 =   GetValue(items[i - countLine1]);
                    sum -= v1;
                    sum2 -= (double)v1 * v1;
                
                }
                if (i >= countLine1 - 1)
                {
                    double ave = sum / countLine1;
                    // This is the population standard deviation, since sum2 + n*ave^2 - 2*ave*sum
                    // equals the sum of squared deviations. Math.Max keeps rounding from producing
                    // a negative value under the root.
                    double stdev = Math.Sqrt(Math.Max(0.0, (sum2 + countLine1 * (ave * ave) - 2 * ave * sum) / (double) countLine1));

                    JObject newItem = new JObject();

                    // The band width reduces to 100 * 2 * countLine2 * stdev / ave. Example: for
                    // prices 10, 12 and 14 with n = 3 and k = 2, ave is 12, the variance is 8/3,
                    // stdev is about 1.633, and LINE is about 54.4.
                    newItem["LINE"] = (float)(100 * (ave + countLine2 * stdev - (ave - countLine2 * stdev)) / ave);

                    this.items.Add(newItem);

                }

            }
        }

        /// <summary>
        /// The typical price is the mean of the "high", "low" and "last" fields.
        /// </summary>
        private static float GetValue(JObject item)
        {
            float high = (float)item["high"];
            float low = (float)item["low"];
            float close = (float)item["last"];
            return (high + low + close) / 3;
        }

        /// <summary>
        /// The incremental add methods do nothing, so the series changes only when Set rebuilds it.
        /// </summary>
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

        /// <summary>
        /// Finds the min and max of LINE over the same visible slots that OnPaint draws. If no slot
        /// has a value, max, min, unit, unitMax and unitMin keep their previous values.
        /// </summary>
        private void CalcMinMax()
        {
            int n = parent.ChartScroll + parent.CountFuture;
            int w = parent.CandleWidth;

            int width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;

            float max = float.MinValue;
            float min = float.MaxValue;

            bool bFlag = false;

            int cur = parent.Items.Count + parent.CountFuture;

            int width2 = Math.Min(width, parent.CandleWidth * cur);
            int a;
            for (int j = 0; j <  (int)Math.Ceiling((float) width2 / parent.CandleWidth); j++)
            {
                a = j - parent.ChartScroll - parent.CountFuture;
                if (a >= 0 && a < items.Count)
                {
                    JObject item = items[a];
                    int curX = width + parent.PaddingLeft - w * (j + 1);
                    if (curX < width + parent.PaddingLeft &&
                        curX + w > parent.PaddingLeft)
                    {
                        if(item["LINE"] != null)
                        {
                            float cur2 = (float)item["LINE"];
                            max = Math.Max(cur2, max);
                            min = Math.Min(cur2, min);
                            bFlag = true;
                        }
                    }
                    n++;
                }
            }

            if (bFlag)
            {
                float range = max - min;
                // For a flat series the axis is anchored at zero, and an all-zero series gets a 0
                // to 50 scale.
                if (range == 0)
                {
                    if (max > 0)
                    {
                        min = 0;
                    }
                    else if (max < 0)
                    {
                        max = 0;
                    }
                    else
                    {
                        max = 50;
                        min = 0;
                    }
                    range = max - min;
                }

                // The two loops scale the range into (5, 50] and derive a power-of-ten step.
                // Example: a range of 3.2 becomes 320 with pow 100, then 32 with pow2 10, which
                // gives unit 0.1.
                float pow = 1;
                while (range < 50)
                {
                    pow *= 10;
                    range *= 10;
                }

                float pow2 = 1;
                while (range > 50)
                {
                    pow2 *= 10;
                    range /= 10;
                }

                this.unit = pow2;
                this.unit /= pow;

                // Adds 5% padding above and below so the extreme points don't touch the edges.
                float per = Math.Abs((max - min) * 0.05f);
                max += per;
                min -= per;

                this.unitMax = (float)Math.Floor(max / this.unit) * this.unit;
                this.unitMin = (float)Math.Ceiling(min / this.unit) * this.unit;

                // Doubles the step until there are at most 5 intervals, or 3 when IsBig is false.
                // Example: min 10 and max 13.2 pad to 9.84 and 13.36, and 34 steps of 0.1 become 4
                // steps of 0.8.
                int cnt = (int)((unitMax - unitMin) / this.unit);
                int exp = 5;
                if (!IsBig) exp = 3;
                while (cnt > exp)
                {
                    this.unit *= 2;
                    cnt = (int)((unitMax - unitMin) / this.unit);
                }

                // Unless the grid straddles zero, unitMax and unitMin are not recomputed after
                // doubling. Realigning them to multiples of the final step puts a grid line
                // exactly at zero.
                if (unitMax > 0 && unitMin < 0)
                {
                    this.unitMax = (float)Math.Floor(max / this.unit) * this.unit;
                    this.unitMin = (float)Math.Ceiling(min / this.unit) * this.unit;
                }

                this.max = max;
                this.min = min;
            }
        }

        /// <summary>
        /// Reads the "line" object written by Save. If a key is missing or malformed, the exception
        /// is swallowed, so fields assigned before the failure keep their new values and the rest
        /// keep the old ones.
        /// </summary>
        public override void Load(JObject data)
        {
            try
            {
                JObject param = (JObject) data["line"];
                this.countLine1 = (int)param["count1"];
                this.countLine2 = (int)param["count2"];
                // The color is stored by name, which is what Color.FromName reads back.
                this.penLine.Color = Color.FromName((string)param["color"]);
                this.penLine.DashStyle = (System.Drawing.Drawing2D.DashStyle)(int)param["style"];
                this.penLine.Width = (int)param["tickness"];
                this.brushLine.Color = penLine.Color;
            }
            catch (Exception e)
            {
            }
        }

        public override JObject Save()
        {
            JObject data = base.Save(); ;
            JObject param = new JObject();
            param["count1"] = countLine1;
            param["count2"] = countLine2;
            param["color"] = penLine.Color.Name;
            param["style"] = (int)penLine.DashStyle;
            param["tickness"] = (int)penLine.Width;
            data["line"] = param;
            return data;
        }

        public override JArray GetObjects()
        {
            JArray array = new JArray();
            array.Add(MakeObjectItem("BWI", "LINE"));
            return array;
        }

        /// <summary>
        /// Any assignment stores true, whatever value is given.
        /// </summary>
        public override bool UseFloatPoint
        {
            get { return useFloatPoint; }
            set { useFloatPoint = true; }
        }

    }
}
