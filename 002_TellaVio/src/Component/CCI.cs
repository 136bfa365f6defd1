/*
 * Builds a Commodity Channel Index series and an exponentially smoothed signal series from the
 * parent chart's price records, and paints them in their own chart panel. Set turns the parent's
 * records into JObjects with "LINE" and "SIGNAL" keys. OnPaint calls CalcMinMax to fit the value
 * axis to the visible slots, then draws the grid and labels, both polylines, attached drawings and
 * the legend. OnMouseClick repeats the legend layout from OnPaintConfigPanel step for step to
 * hit-test it, so the two must change together. Pens, periods and visibility flags are shared by
 * painting, the settings dialogs and the Load/Save JSON round trip.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Globalization;

using Newtonsoft.Json.Linq;

using TellaVio.Drawing;
using TellaVio.Dialog;

namespace TellaVio.Component
{
    /// <summary>
    /// Implements both dialog delegate interfaces and registers itself as the delegate on each
    /// dialog it opens.
    /// </summary>
    public class CCI : ChartComponentBase, ObjectListDialogDelegate, LineSettingDialogDelegate
    {
        /// <summary>
        /// Pens draw the two polylines; their color, dash style and width are the per-series
        /// settings that Save persists.
        /// </summary>
        Pen penLine = new Pen(Color.RoyalBlue);
        Pen penSignal = new Pen(Color.Magenta);

        /// <summary>
        /// Brushes paint the legend labels; OnApplyLineSetting and Load keep each one the same
        /// color as its pen.
        /// </summary>
        SolidBrush brushLine = new SolidBrush(Color.RoyalBlue);
        SolidBrush brushSignal = new SolidBrush(Color.Magenta);

        /// <summary>
        /// countLine is the window length for the typical-price mean and mean deviation;
        /// countSignal is the period of the exponential smoothing applied to the CCI values.
        /// </summary>
        int countLine = 14;
        int countSignal = 9;

        /// <summary>
        /// A hidden series is skipped in drawing, axis fitting, the legend, the crosshair text and
        /// GetObjects, but Set still computes it.
        /// </summary>
        bool showLine = true;
        bool showSignal = true;

        public CCI(StockChart parent)
            : base(parent)
        {
        }

        public CCI(StockChart parent, string indicator)
            : base(parent, indicator)
        {
        }

        /// <summary>
        /// Releases the GDI pens and brushes only on an explicit dispose; nulling each one makes a
        /// second call skip it.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (disposing && penLine != null)
            {
                penLine.Dispose();
                penLine = null;
            }

            if (disposing && penSignal != null)
            {
                penSignal.Dispose();
                penSignal = null;
            }

            if (disposing && brushLine != null)
            {
                brushLine.Dispose();
                brushLine = null;
            }

            if (disposing && brushSignal != null)
            {
                brushSignal.Dispose();
                brushSignal = null;
            }

            base.Dispose(disposing);
        }

        public override void OnPaint(PaintEventArgs e)
        {
            // Must run first, because it sets max, min, unit, unitMax and unitMin, which every y
            // coordinate and axis label below uses.
            CalcMinMax();

            // A zero range would divide by zero in every y mapping, so 1 is used instead.
            float scope = (max - min == 0) ? 1 : max - min;

            int top = paddingTop;
            int left = parent.PaddingLeft;

            int areaWidth = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            int areaHeight = Size.Height - paddingBottom - paddingTop;

            // Walks the axis ticks from unitMax down to unitMin in steps of unit; CalcMinMax
            // aligns both ends to multiples of unit.
            float value = unitMax;
            while (value >= unitMin)
            {
                float valueUse = value;

                // Large labels are shortened with a suffix: 2,500,000 becomes 2500 and prints as
                // "2,500K". Values of 1e9 and up are divided by 1e6 ("M"), and values of 1e12 and
                // up by 1e9 ("G").
                string valueExchange = "";
                if (Math.Abs(valueUse) >= 1000000000000)
                {
                    valueUse /= 1000000000;
                    valueExchange = "G";
                }
                else if (Math.Abs(valueUse) >= 1000000000)
                {
                    valueUse /= 1000000;
                    valueExchange = "M";
                }
                else if (Math.Abs(valueUse) >= 1000000)
                {
                    valueUse /= 1000;
                    valueExchange = "K";
                }

                // Steps below 1 get three decimals; without them, ticks 0.25 apart would print as
                // the same integer.
                string strValue = ((unit < 1) ? valueUse.ToString("#,##0.000", CultureInfo.InvariantCulture) : valueUse.ToString("#,##0", CultureInfo.InvariantCulture)) + valueExchange;
                // Maps a value to pixels with max at the top and min at the bottom. With max 120,
                // min -80, areaHeight 100 and top 10, the value 0 lands at (120/200)*100+10 = 70.
                float yPosition = ((max - value) / scope) * areaHeight + top;

                SizeF textSize = e.Graphics.MeasureString(strValue, parent.FontUse);
                // The left label is right-aligned against a short tick mark; small uses a tighter
                // gap.
                e.Graphics.DrawString(strValue, parent.FontUse, parent.TextBrush, (left - (small ? 4 : 8)) - textSize.Width, yPosition - textSize.Height / 2 + 1);

                e.Graphics.DrawLine(parent.PenLine, left - 6, yPosition, left, yPosition);
                // The zero level gets its own pen so the centre line stands out from the dashed
                // grid.
                if (value == 0)
                {
                    e.Graphics.DrawLine(parent.PenZeroLine, left, yPosition, areaWidth + left + parent.PaddingFuture, yPosition);
                }
                else
                {
                    e.Graphics.DrawLine(parent.PenDashLine, left, yPosition, areaWidth + left + parent.PaddingFuture, yPosition);
                }

                // Mirrors the tick mark and label on the right, past the future padding.
                e.Graphics.DrawLine(parent.PenLine, areaWidth + left + parent.PaddingFuture, yPosition, areaWidth + left + parent.PaddingFuture + 5, yPosition);
                e.Graphics.DrawString(strValue, parent.FontUse, parent.TextBrush, areaWidth + left + parent.PaddingFuture + (small ? 6 : 10), yPosition - textSize.Height / 2 + 1);

                value -= unit;
            }
            e.Graphics.DrawLine(parent.PenLine, left, Size.Height, areaWidth + left + parent.PaddingFuture, Size.Height);

            // The extra top border at y=3 is drawn only when IsTop is false.
            if (IsTop == false)
            {
                e.Graphics.DrawLine(parent.PenLine, left, 3, areaWidth + left + parent.PaddingFuture, 3);
            }

            // The plot area starts after PaddingPrev, and clipping keeps lines and drawings out of
            // the label margins.
            left = parent.PaddingLeft + parent.PaddingPrev;
            e.Graphics.SetClip(new Rectangle(left, 0, areaWidth + parent.PaddingFuture, Size.Height));
            int itemIndex = parent.ChartScroll + parent.CountFuture;
            int itemWidth = parent.CandleWidth;
            int itemCount = parent.Items.Count + parent.CountFuture;
            int contentWidth = Math.Min(areaWidth, parent.CandleWidth * itemCount);	/* 화면에 차트 컨텐츠가 그려지는 부분의 width */
            float preValue = float.NaN;
            float preSignal = float.NaN;
            // Makes one pass per visible slot, rightmost first; slot i sits at x = left +
            // contentWidth - itemWidth*(i+1). The first ChartScroll + CountFuture slots map to
            // negative indices and are skipped, so with ChartScroll 2 and CountFuture 3, slot 5
            // shows items[0].
            for (int i = 0; i < (int)Math.Ceiling((float)contentWidth / parent.CandleWidth); i++)
            {
                int index = i - parent.ChartScroll - parent.CountFuture;

                if (index >= 0 && index < items.Count)
                {
                    JObject item = items[index];

                    int x = left + contentWidth - itemWidth * (i + 1);
                    if (x < left + areaWidth && x + itemWidth > left)
                    {
                        // Each segment joins this point's centre to the previously drawn point one
                        // slot to the right. preValue starts as NaN, so the first visible point
                        // only records its value.
                        if (item["LINE"] != null && showLine == true)
                        {
                            float inow = (float)item["LINE"];

                            if (float.IsNaN(preValue) == false)
                            {
                                e.Graphics.DrawLine(penLine, x + itemWidth / 2, ((max - inow) / scope) * areaHeight + top, x + itemWidth + itemWidth / 2, ((max - preValue) / scope) * areaHeight + top);
                            }
                            preValue = inow;
                        }

                        // The signal keeps its own previous value because the highest-index entry
                        // has LINE but no SIGNAL.
                        if (item["SIGNAL"] != null && showSignal == true)
                        {
                            float inow = (float)item["SIGNAL"];

                            if (float.IsNaN(preSignal) == false)
                            {
                                e.Graphics.DrawLine(penSignal, x + itemWidth / 2, ((max - inow) / scope) * areaHeight + top, x + itemWidth + itemWidth / 2, ((max - preSignal) / scope) * areaHeight + top);
                            }
                            preSignal = inow;
                        }
                    }

                    itemIndex++;
                }
            }

            // Drawings other than crosshairs stay inside the clip; crosshairs are painted after
            // ResetClip, so they are not confined to the plot area.
            foreach (DrawingComponentBase drawing in drawingList)
            {
                if ((drawing is CrossLine) == false)
                {
                    drawing.OnPaint(e, left, top, contentWidth, areaHeight, scope, max, itemWidth, parent.ChartScroll + parent.CountFuture);
                }
            }
            e.Graphics.ResetClip();

            foreach (DrawingComponentBase drawing in drawingList)
            {
                if (drawing is CrossLine)
                {
                    drawing.OnPaint(e, left, top, contentWidth, areaHeight, scope, max, itemWidth, parent.ChartScroll + parent.CountFuture);
                }
            }

            // The legend is painted last, over everything and unclipped.
            OnPaintConfigPanel(e);
        }

        /// <summary>
        /// Lays out the legend as a flowing row after the base component's entries; left is a y
        /// position and width is the running x. An entry that would pass Size.Width - PaddingRight
        /// wraps to x = PaddingLeft + 5, one text row lower. Returns the final x.
        /// </summary>
        public override int OnPaintConfigPanel(PaintEventArgs e)
        {
            int left = 6;
            int width = base.OnPaintConfigPanel(e);

            // Each entry is its label, then an "x" delete mark 1px later, then a 5px gap.
            SizeF textSize = e.Graphics.MeasureString("x", parent.FontUse);
            float deleteWd = textSize.Width + 1;

            if (showLine == true)
            {
                textSize = e.Graphics.MeasureString("CCI(" + countLine + ")", parent.FontUse);

                if (width + (int)textSize.Width + deleteWd > Size.Width - parent.PaddingRight)
                {
                    width = parent.PaddingLeft + 5;
                    left += parent.FontUse.Height + 3;
                }

                e.Graphics.DrawString("CCI(" + countLine + ")", parent.FontUse, brushLine, width, left);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, width + textSize.Width + 1, left);

                width += (int)(textSize.Width + deleteWd + 5);
            }

            if (showSignal == true)
            {
                textSize = e.Graphics.MeasureString("Signal(" + countSignal + ")", parent.FontUse);

                if (width + (int)textSize.Width + deleteWd > Size.Width - parent.PaddingRight)
                {
                    width = parent.PaddingLeft + 5;
                    left += parent.FontUse.Height + 3;
                }

                e.Graphics.DrawString("Signal(" + countSignal + ")", parent.FontUse, brushSignal, width, left);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, width + textSize.Width + 1, left);

                width += (int)(textSize.Width + deleteWd + 5);
            }

            return width;
        }

        /// <summary>
        /// Rebuilds the legend layout exactly as painted to find what the click hit, and returns
        /// the same running x. Any change to positions, sizes or order in OnPaintConfigPanel must
        /// be made here as well.
        /// </summary>
        public override int OnMouseClick(MouseEventArgs e)
        {
            int left = 6;
            int width = base.OnMouseClick(e);

            // Converts the click to component coordinates, the space the legend is laid out in.
            int x = e.X - Location.X;
            int y = e.Y - Location.Y;

            SizeF textSize;

            // Measuring text outside a paint event needs its own Graphics, which is disposed at
            // the end.
            Graphics graphics = parent.CreateGraphics();
            textSize = graphics.MeasureString("x", parent.FontUse);
            float deleteWd = textSize.Width + 1;

            if (showLine == true)
            {
                textSize = graphics.MeasureString("CCI(" + countLine + ")", parent.FontUse);

                if (width + (int)textSize.Width + deleteWd > Size.Width - parent.PaddingRight)
                {
                    width = parent.PaddingLeft + 5;
                    left += parent.FontUse.Height + 3;
                }

                // A hit on the label opens the line settings; the hit row height of font height +
                // 3 matches the wrap step.
                if (x >= width && x < width + textSize.Width && y >= left && y < left + parent.FontUse.Height + 3)
                {
                    OnShowLineSetting();
                }

                // The delete hit spans from 1px after the label to the end of the "x" glyph.
                // Hiding the series repaints and persists immediately.
                if (x >= width + textSize.Width + 1 && x < width + textSize.Width + deleteWd && y >= left && y < left + parent.FontUse.Height + 3)
                {
                    showLine = false;

                    parent.Invalidate();
                    parent.Save();
                }

                // The position advances even after hiding, so the signal entry is tested where it
                // was painted in this frame.
                width += (int)(textSize.Width + deleteWd + 5);
            }

            if (showSignal == true)
            {
                textSize = graphics.MeasureString("Signal(" + countSignal + ")", parent.FontUse);

                if (width + (int)textSize.Width + deleteWd > Size.Width - parent.PaddingRight)
                {
                    width = parent.PaddingLeft + 5;
                    left += parent.FontUse.Height + 3;
                }

                if (x >= width && x < width + textSize.Width && y >= left && y < left + parent.FontUse.Height + 3)
                {
                    OnShowSignalSetting();
                }

                if (x >= width + textSize.Width + 1 && x < width + textSize.Width + deleteWd && y >= left && y < left + parent.FontUse.Height + 3)
                {
                    showSignal = false;

                    parent.Invalidate();
                    parent.Save();
                }

                width += (int)(textSize.Width + deleteWd + 5);
            }

            graphics.Dispose();

            return width;
        }

        /// <summary>
        /// Order matters, because OnApplyConfigData reads entry 0 as CCI and entry 1 as Signal.
        /// </summary>
        protected override void OnShowConfig()
        {
            JArray data = new JArray();
            data.Add(MakeConfigList("CCI", showLine));
            data.Add(MakeConfigList("Signal", showSignal));

            ObjectListDialog dialog = new ObjectListDialog(data);
            dialog.Delegate = this;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyConfigData(dialog.getData());
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Takes only the show flags and expects at least two entries in that order.
        /// </summary>
        public void OnApplyConfigData(JArray data)
        {
            showLine = (bool)data[0]["show"];
            showSignal = (bool)data[1]["show"];

            parent.Invalidate();
            parent.Save();
        }

        /// <summary>
        /// Ignores the indicator name and turns both series back on.
        /// </summary>
        public override void ShowIndicator(string indicator)
        {
            this.showLine = true;
            this.showSignal = true;
        }

        /// <summary>
        /// Tag 1 routes the result to the CCI branch of OnApplyLineSetting. The dialog starts from
        /// the pen's current values, and the Default* values are supplied separately.
        /// </summary>
        void OnShowLineSetting()
        {
            LineSettingDialog dialog = new LineSettingDialog();
            dialog.Tag = 1;
            dialog.Delegate = this;
            dialog.DefaultColor = Color.RoyalBlue;
            dialog.DefaultType = DashStyle.Solid;
            dialog.DefaultTickness = 1;
            dialog.DefaultFill = Color.Black;
            dialog.DefaultValue1 = 12;
            dialog.Color = penLine.Color;
            dialog.Type = penLine.DashStyle;
            dialog.Tickness = (int)penLine.Width;
            dialog.Fill = Color.Black;
            dialog.Value1 = countLine;
            dialog.ApplyDisable();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyLineSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Tag 2 routes the result to the signal branch of OnApplyLineSetting.
        /// </summary>
        void OnShowSignalSetting()
        {
            LineSettingDialog dialog = new LineSettingDialog();
            dialog.Tag = 2;
            dialog.Delegate = this;
            dialog.DefaultColor = Color.Magenta;
            dialog.DefaultType = DashStyle.Solid;
            dialog.DefaultTickness = 1;
            dialog.DefaultFill = Color.Black;
            dialog.DefaultValue1 = 9;
            dialog.Color = penSignal.Color;
            dialog.Type = penSignal.DashStyle;
            dialog.Tickness = (int)penSignal.Width;
            dialog.Fill = Color.Black;
            dialog.Value1 = countSignal;
            dialog.ApplyDisable();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyLineSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Copies the color into both pen and brush so the legend text matches its line. Because
        /// Set recomputes every window, it runs only when the period changed; it rebuilds the
        /// signal from the CCI values, so either period change affects the signal. Every path ends
        /// with a repaint and a save.
        /// </summary>
        public void OnApplyLineSetting(LineSettingDialog dialog)
        {
            switch ((int)dialog.Tag)
            {
                case 1:
                    {
                        penLine.Color = dialog.Color;
                        brushLine.Color = dialog.Color;
                        penLine.DashStyle = dialog.Type;
                        penLine.Width = dialog.Tickness;

                        if (countLine != dialog.Value1)
                        {
                            countLine = dialog.Value1;
                            Set(parent.Items);
                        }
                    }
                    break;

                case 2:
                    {
                        penSignal.Color = dialog.Color;
                        brushSignal.Color = dialog.Color;
                        penSignal.DashStyle = dialog.Type;
                        penSignal.Width = dialog.Tickness;

                        if (countSignal != dialog.Value1)
                        {
                            countSignal = dialog.Value1;
                            Set(parent.Items);
                        }
                    }
                    break;
            }

            parent.Invalidate();
            parent.Save();
        }

        /// <summary>
        /// Builds the crosshair readout for one entry of this series: a tab-separated name and a
        /// three-decimal value, one line per shown series that has the key. Returns an empty string
        /// when index is out of range. The highest-index entry gives no Signal line.
        /// </summary>
        public override string MakeCrossLineData(int index)
        {
            string data = "";

            if (index >= 0 && index < items.Count)
            {
                if (items[index]["LINE"] != null && showLine == true)
                {
                    float inow = (float)items[index]["LINE"];
                    data += "CCI\t" + inow.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }

                if (items[index]["SIGNAL"] != null && showSignal == true)
                {
                    float inow = (float)items[index]["SIGNAL"];
                    data += "Signal\t" + inow.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
            }

            return data;
        }

        /// <summary>
        /// Entry i is the CCI of record i over records i..i+countLine-1: its typical price minus
        /// the window mean, divided by 0.015 times the window's mean absolute deviation, or 0 when
        /// the deviation is 0. The condition i &lt; Count - countLine yields entries
        /// 0..Count-countLine-1, so 20 records with countLine 14 give 6 entries.
        /// </summary>
        public override void Set(List<JObject> items)
        {
            this.items.Clear();

            // Iterating from the end and inserting at 0 keeps this.items index-aligned with the
            // source records.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (i < items.Count - countLine)
                {
                    float mean = 0;
                    for (int j = i; j < i + countLine; j++)
                    {
                        mean += TypicalPrice(items[j]);
                    }
                    mean /= countLine;
                    float deviation = 0;
                    for (int j = i; j < i + countLine; j++)
                    {
                        deviation += Math.Abs(TypicalPrice(items[j]) - mean);
                    }
                    deviation /= countLine;

                    JObject item = new JObject();
                    if (deviation == 0)
                    {
                        item["LINE"] = 0;
                    }
                    else
                    {
                        item["LINE"] = (TypicalPrice(items[i]) - mean) / (0.015f * deviation);
                    }

                    this.items.Insert(0, item);
                }
            }

            {
                // Smooths from the highest index down to 0 with k = 2/(countSignal+1). With
                // countSignal 9, k is 0.2, so a previous signal of 100 and a CCI of 150 give 110.
                // The highest-index entry only seeds the average and gets no SIGNAL key; an empty
                // list does nothing.
                float preSignal = 0;
                float multipled = (2.0f / (countSignal + 1));
                for (int i = this.items.Count - 1; i >= 0; i--)
                {
                    float inow = (float)this.items[i]["LINE"];
                    float signal = inow;
                    if (i < this.items.Count - 1)
                    {
                        signal = multipled * (inow - preSignal) + preSignal;
                        this.items[i]["SIGNAL"] = signal;
                    }
                    preSignal = signal;
                }
            }
        }

        /// <summary>
        /// Typical price is the mean of the high, low and last values.
        /// </summary>
        static float TypicalPrice(JObject item)
        {
            return ((float)item["high"] + (float)item["low"] + (float)item["last"]) / 3;
        }

        static float GetValue(JObject item, JObject itemprev)
        {
            float last = (float)item["last"];
            float lastprev = (float)itemprev["last"];
            float price = last - lastprev;
            float vol = (float)item["vol"];

            return price * vol;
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

        /// <summary>
        /// Fits the axis to the visible portion only, using the same slot walk as OnPaint and
        /// taking min and max over shown series. If no visible value is found, the previous max,
        /// min and unit fields stay as they were.
        /// </summary>
        void CalcMinMax()
        {
            int itemIndex = parent.ChartScroll + parent.CountFuture;
            int itemWidth = parent.CandleWidth;
            int areaWidth = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            float totalMax = float.MinValue;
            float totalMin = float.MaxValue;
            bool totalCheck = false;

            int itemCount = parent.Items.Count + parent.CountFuture;
            int contentWidth = Math.Min(areaWidth, parent.CandleWidth * itemCount);	/* 화면에 차트 컨텐츠가 그려지는 부분의 width */
            {
                for (int i = 0; i < (int)Math.Ceiling((float)contentWidth / parent.CandleWidth); i++)
                {
                    int index = i - parent.ChartScroll - parent.CountFuture;

                    if (index >= 0 && index < items.Count)
                    {
                        JObject item = items[index];

                        int x = areaWidth + parent.PaddingLeft - itemWidth * (i + 1);
                        if (x < areaWidth + parent.PaddingLeft && x + itemWidth > parent.PaddingLeft)
                        {
                            if (item["LINE"] != null && showLine == true)
                            {
                                float value0 = (float)item["LINE"];

                                totalMax = Math.Max(value0, totalMax);
                                totalMin = Math.Min(value0, totalMin);
                                totalCheck = true;
                            }

                            if (item["SIGNAL"] != null && showSignal == true)
                            {
                                float value0 = (float)item["SIGNAL"];

                                totalMax = Math.Max(value0, totalMax);
                                totalMin = Math.Min(value0, totalMin);
                                totalCheck = true;
                            }
                        }

                        itemIndex++;
                    }
                }
            }

            if (totalCheck)
            {
                // A flat range is stretched to zero: all 40 gives 0..40, all -5 gives -5..0, and
                // all 0 gives 0..50.
                float scope = totalMax - totalMin;
                if (scope == 0)
                {
                    if (totalMax > 0)
                    {
                        totalMin = 0;
                    }
                    else if (totalMax < 0)
                    {
                        totalMax = 0;
                    }
                    else
                    {
                        totalMax = 50;
                        totalMin = 0;
                    }

                    scope = totalMax - totalMin;
                }

                // Picks a power-of-ten unit so that range/unit lies in (5, 50]. A range of 200
                // gives unit 10 (20 steps), and a range of 3 gives unit 0.1 (30 steps).
                float multiply = 1;
                while (scope < 50)
                {
                    multiply *= 10;
                    scope *= 10;
                }

                float divide = 1;
                while (scope > 50)
                {
                    divide *= 10;
                    scope /= 10;
                }

                unit = divide * 1.0f / multiply;

                // Pads each side by 5% so extreme points don't touch the borders; the padded
                // values become max and min.
                float subValue = Math.Abs((totalMax - totalMin) * 0.05f);
                totalMax += subValue;
                totalMin -= subValue;

                // Snaps the tick ends inward to multiples of unit so every tick stays inside the
                // plot.
                unitMax = (float)Math.Floor(totalMax / unit) * unit;
                unitMin = (float)Math.Ceiling(totalMin / unit) * unit;

                // Doubles the step until at most 3 intervals remain (5 when IsBig). For data from
                // -80 to 120, padded to -90..130 with unit 10, the count goes 22, 11, 5, 2, ending
                // at unit 80.
                int unitCount = (int)((unitMax - unitMin) / unit);
                int maxUnit = IsBig ? 5 : 3;
                while (unitCount > maxUnit)
                {
                    unit *= 2;
                    unitCount = (int)((unitMax - unitMin) / unit);
                }

                // When the range straddles zero, the ends are re-snapped to the final unit so the
                // tick walk from unitMax hits 0. In the example this gives 80, 0, -80 instead of
                // 130, 50, -30.
                if (unitMax > 0 && unitMin < 0)
                {
                    unitMax = (float)Math.Floor(totalMax / unit) * unit;
                    unitMin = (float)Math.Ceiling(totalMin / unit) * unit;
                }

                max = totalMax;
                min = totalMin;
            }
        }

        /// <summary>
        /// Restores the settings from the keys Save writes, with colors looked up by name. A
        /// missing key or wrong type stops the load at that point and is ignored; fields read
        /// before it keep the loaded values and the rest keep their current ones.
        /// </summary>
        public override void Load(JObject data)
        {
            try
            {
                JObject line = (JObject)data["line"];
                showLine = (bool)line["show"];
                countLine = (int)line["count"];
                penLine.Color = Color.FromName((string)line["color"]);
                penLine.DashStyle = (DashStyle)(int)line["style"];
                penLine.Width = (int)line["tickness"];
                brushLine.Color = penLine.Color;

                JObject signal = (JObject)data["signal"];
                showSignal = (bool)signal["show"];
                countSignal = (int)signal["count"];
                penSignal.Color = Color.FromName((string)signal["color"]);
                penSignal.DashStyle = (DashStyle)(int)signal["style"];
                penSignal.Width = (int)signal["tickness"];
                brushSignal.Color = penSignal.Color;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds "line" and "signal" objects to the base JSON; every key name, including "tickness",
        /// must match Load. Width is stored as an int, so any fraction is dropped.
        /// </summary>
        public override JObject Save()
        {
            JObject json = base.Save();

            {
                JObject line = new JObject();
                line["show"] = showLine;
                line["count"] = countLine;
                line["color"] = penLine.Color.Name;
                line["style"] = (int)penLine.DashStyle;
                line["tickness"] = (int)penLine.Width;
                json["line"] = line;
            }

            {
                JObject signal = new JObject();
                signal["show"] = showSignal;
                signal["count"] = countSignal;
                signal["color"] = penSignal.Color.Name;
                signal["style"] = (int)penSignal.DashStyle;
                signal["tickness"] = (int)penSignal.Width;
                json["signal"] = signal;
            }

            return json;
        }

        /// <summary>
        /// Lists each shown series as its display name plus its data key.
        /// </summary>
        public override JArray GetObjects()
        {
            JArray list = new JArray();

            if (showLine == true)
            {
                list.Add(MakeObjectItem("CCI", "LINE"));
            }

            if (showSignal == true)
            {
                list.Add(MakeObjectItem("Signal", "SIGNAL"));
            }

            return list;
        }

        /// <summary>
        /// The setter ignores the assigned value, so any assignment leaves the flag true.
        /// </summary>
        public override bool UseFloatPoint
        {
            get
            {
                return this.useFloatPoint;
            }
            set
            {
                this.useFloatPoint = true;
            }
        }
    }
}
