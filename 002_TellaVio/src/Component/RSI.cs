/*
 * Turns a list of price items into a Wilder-style RSI series plus an exponentially smoothed signal
 * series, and draws both in a chart pane. The pane also shows a value scale, a legend with
 * per-series delete marks, and the drawing objects attached to it. Set rebuilds the local items
 * from the parent's "last" prices. OnPaint first calls CalcMinMax to fix the visible scale in the
 * shared max, min, unit, unitMax and unitMin fields, then draws the scale, the series and the
 * drawings. Legend clicks and the settings dialogs change the pens, periods or visibility flags
 * and then repaint and save through the parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TellaVio.Drawing;
using TellaVio.Dialog;

namespace TellaVio.Component
{
    public class RSI : ChartComponentBase,
        ObjectListDialogDelegate, LineSettingDialogDelegate
    {
        /// <summary>
        /// Each series has a pen for its plotted line and a brush for its legend text; the apply
        /// and load paths set the brush colour from the pen so the two keep matching.
        /// </summary>
        private Pen penLine = new Pen(Color.RoyalBlue);
        private Pen penSignal = new Pen(Color.Magenta);
        private SolidBrush brushLine = new SolidBrush(Color.RoyalBlue);
        private SolidBrush brushSignal = new SolidBrush(Color.Magenta);

        /// <summary>
        /// RSI smoothing period used by Set (default 14).
        /// </summary>
        private int countLine = 14;
        /// <summary>
        /// Length of the exponential average behind the signal series (default 9); Set derives its
        /// smoothing rate as 2/(countSignal+1).
        /// </summary>
        private int countSignal = 9;

        /// <summary>
        /// Visibility flags. A hidden series is left out of painting, scale calculation, crosshair
        /// text, the legend and GetObjects.
        /// </summary>
        private bool showLine = true;
        private bool showSignal = true;

        public RSI(StockChart parent)
            : base(parent)
        {
        }

        public RSI(StockChart parent, string indicator)
            : base(parent, indicator)
        {
        }

        public override void Dispose(bool disposing)
        {
            // The GDI objects are released only on the disposing path. Each field is set to null
            // so a repeated call skips it.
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
            // The scale must be computed before anything is drawn, because every y position below
            // depends on max, min and the unit fields.
            CalcMinMax();

            // A zero span is replaced by 1 so the y mapping never divides by zero.
            float range = (max - min == 0) ? (1) : (max - min);
            int paddingTop = this.paddingTop;
            int paddingLeft = parent.PaddingLeft;

            int width = this.Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            int height = this.Size.Height - paddingBottom - paddingTop;
            // Draws one gridline and two labels per scale step, from unitMax down to unitMin. With
            // unitMax 80, unitMin 20 and unit 20, this gives rows at 80, 60, 40 and 20.
            for (float unit = unitMax; unit >= unitMin; unit -= this.unit)
            {
                float value = unit;
                String unitValue = "";
                // Large values are shortened: values of at least 1e12 are divided by 1e9 and
                // tagged "G", values of at least 1e9 are divided by 1e6 and tagged "M", and values
                // of at least 1e6 are divided by 1e3 and tagged "K".
                if (Math.Abs(value) >= 1000000000000)
                {
                    value /= 1000000000;
                    unitValue = "G";
                }
                else if (Math.Abs(value) >= 1000000000)
                {
                    value /= 1000000;
                    unitValue = "M";
                }
                else if (Math.Abs(value) >= 1000000)
                {
                    value /= 1000;
                    unitValue = "K";
                }
                // Steps below 1 get three decimals. The suffix is joined only to the whole-number
                // branch, so fractional steps never show a suffix.
                String valueString = (this.unit < 1)? (value.ToString("#,##0.000", System.Globalization.CultureInfo.InvariantCulture))
                     : (value.ToString("#,##0", System.Globalization.CultureInfo.InvariantCulture))+unitValue;
                // Maps a value to pixels, measured down from max. With max 80, min 20, height 200
                // and paddingTop 10, the value 50 lands at 30/60*200+10 = 110.
                float y = (max - unit) / range * height + paddingTop;
                SizeF unitSizeF = e.Graphics.MeasureString(valueString, parent.FontUse);
                e.Graphics.DrawString(valueString, parent.FontUse, parent.TextBrush,
                    (float)paddingLeft - (small ? 4 : 8) - unitSizeF.Width,
                    y - unitSizeF.Height / 2 + 1);
                e.Graphics.DrawLine(parent.PenLine,
                    (float)paddingLeft - 6, y, paddingLeft, y);
                // An exact zero step gets the zero-line pen, and every other step gets the dashed
                // gridline.
                if (unit == 0)
                {
                    e.Graphics.DrawLine(parent.PenZeroLine,
                        (float)paddingLeft, y, width + paddingLeft + parent.PaddingFuture, y);
                }
                else
                {
                    e.Graphics.DrawLine(parent.PenDashLine,
                        (float)paddingLeft, y, width + paddingLeft + parent.PaddingFuture, y);
                }
                e.Graphics.DrawLine(parent.PenLine,
                    width + paddingLeft + parent.PaddingFuture, y,
                    (float)width + paddingLeft + parent.PaddingFuture + 5, y);
                e.Graphics.DrawString(valueString, parent.FontUse, parent.TextBrush,
                    (float)width + paddingLeft + parent.PaddingFuture + (small ? 6 : 10),
                    y - unitSizeF.Height / 2 + 1);
            }

            e.Graphics.DrawLine(parent.PenLine,
                        paddingLeft, this.Size.Height, width + paddingLeft + parent.PaddingFuture, this.Size.Height);
            if (!IsTop)
            {
                e.Graphics.DrawLine(parent.PenLine, paddingLeft, 3, width + paddingLeft + parent.PaddingFuture, 3);
            }

            // From here the series area is offset by the parent's PaddingPrev, so plotted points
            // and drawings use a different left edge than the scale above.
            paddingLeft = parent.PaddingLeft + parent.PaddingPrev;

            // Clipping keeps series lines and ordinary drawings inside the plot area.
            e.Graphics.SetClip(new Rectangle(paddingLeft, 0, width + parent.PaddingFuture, this.Size.Height));
            int chartScroll = parent.ChartScroll + parent.CountFuture;
            int candleWidth = parent.CandleWidth;
            int items_count = parent.Items.Count + parent.CountFuture;
            int chartWidth = Math.Min(width, parent.CandleWidth * items_count);
            float lineLast = float.NaN;
            float signalLast = float.NaN;
            // Slot i counts from the right edge of the chart. Each slot maps to item index i -
            // ChartScroll - CountFuture, so the first ChartScroll + CountFuture slots have no
            // item. Item 0 is the newest value.
            for (int i = 0; i < (int)Math.Ceiling((float)chartWidth / parent.CandleWidth); i++)
            {
                int index = i - parent.ChartScroll - parent.CountFuture;
                if (index >= 0 && index < items.Count)
                {
                    JObject current = items[index];
                    // Slot 0 occupies the rightmost candle width, and each later slot sits one
                    // candle width further left.
                    int x = paddingLeft + chartWidth - candleWidth * (i + 1);
                    if (x < paddingLeft + width && x + candleWidth > paddingLeft)
                    {
                        if (current["LINE"] != null && showLine)
                        {
                            float value = (float)current["LINE"];
                            // Each segment joins this point's candle centre to the previously
                            // drawn point one candle to the right. NaN marks that no earlier point
                            // exists yet, so the first visible value draws nothing.
                            if (!float.IsNaN(lineLast))
                            {
                                e.Graphics.DrawLine(penLine,
                                        x + candleWidth / 2, (max - value) / range * height + paddingTop,
                                        x + candleWidth + candleWidth / 2, (max - lineLast) / range * height + paddingTop);
                            }
                            lineLast = value;
                        }
                        if (current["SIGNAL"] != null && showSignal)
                        {
                            float value = (float)current["SIGNAL"];
                            if (!float.IsNaN(signalLast))
                            {
                                e.Graphics.DrawLine(penSignal,
                                        x + candleWidth / 2, (max - value) / range * height + paddingTop,
                                        x + candleWidth + candleWidth / 2, (max - signalLast) / range * height + paddingTop);
                            }
                            signalLast = value;
                        }
                    }
                    chartScroll++;
                }
            }
            foreach (DrawingComponentBase current in drawingList)
            {
                if (!(current is CrossLine))
                {
                    current.OnPaint(e, paddingLeft, paddingTop, chartWidth, height, range, max, candleWidth, parent.ChartScroll + parent.CountFuture);
                }
            }
            // Clipping is reset before the crosslines are painted, so those can reach into the
            // margins outside the plot area.
            e.Graphics.ResetClip();
            foreach (DrawingComponentBase current in drawingList)
            {
                if (current is CrossLine)
                {
                    current.OnPaint(e, paddingLeft, paddingTop, chartWidth, height, range, max, candleWidth, parent.ChartScroll + parent.CountFuture);
                }
            }

            // The legend is painted last so it sits on top of the series and drawings.
            OnPaintConfigPanel(e);
        }

        /// <summary>
        /// Places each visible legend entry after whatever the base class drew. An entry is a
        /// coloured label followed by an "x" delete mark. When an entry would cross the right
        /// padding, it wraps to the next row at PaddingLeft + 5. Returns the x position after the
        /// last entry.
        /// </summary>
        public override int OnPaintConfigPanel(PaintEventArgs e)
        {
            int configX, configY = 6;

            configX = base.OnPaintConfigPanel(e);
            SizeF unitSizeF = e.Graphics.MeasureString("x", parent.FontUse);
            float unitWidth = unitSizeF.Width + 1;
            if (showLine)
            {
                unitSizeF = e.Graphics.MeasureString("RSI(" + countLine + ")", parent.FontUse);
                if (configX + (int)unitSizeF.Width + unitWidth > Size.Width - parent.PaddingRight)
                {
                    configX = parent.PaddingLeft + 5;
                    configY += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("RSI(" + countLine + ")", parent.FontUse, brushLine, configX, configY);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush,
                    configX + unitSizeF.Width + 1, configY);
                configX += (int)(unitSizeF.Width + unitWidth + 5);
            }
            if (showSignal)
            {
                // The signal legend label is spelled "Singal" here and in OnMouseClick. The two
                // strings must match because the hit boxes are measured from them.
                unitSizeF = e.Graphics.MeasureString("Singal(" + countSignal + ")", parent.FontUse);
                if (configX + (int)unitSizeF.Width + unitWidth > Size.Width - parent.PaddingRight)
                {
                    configX = parent.PaddingLeft + 5;
                    configY += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("Singal(" + countSignal + ")", parent.FontUse, brushSignal, configX, configY);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush,
                    configX + unitSizeF.Width + 1, configY);
                configX += (int)(unitSizeF.Width + unitWidth + 5);
            }
            return configX;
        }

        /// <summary>
        /// Hit-tests the legend by repeating the exact measuring and wrapping steps of
        /// OnPaintConfigPanel. Any change to the legend layout must be made in both methods, or
        /// clicks will land on the wrong entry.
        /// </summary>
        public override int OnMouseClick(MouseEventArgs e)
        {
            int configX, configY = 6;

            configX = base.OnMouseClick(e);
            // Mouse coordinates are made relative to this pane, matching the coordinate space the
            // legend is drawn in.
            int x = e.X - this.Location.X;
            int y = e.Y - this.Location.Y;

            // A temporary Graphics from the parent is needed for text measurement outside a paint
            // event. It is disposed before the method returns.
            Graphics g = parent.CreateGraphics();
            SizeF unitSizeF = g.MeasureString("x", parent.FontUse);
            float unitWidth = unitSizeF.Width + 1;

            if (showLine)
            {
                unitSizeF = g.MeasureString("RSI(" + countLine + ")", parent.FontUse);
                if (configX + (int)unitSizeF.Width + unitWidth > Size.Width - parent.PaddingRight)
                {
                    configX = parent.PaddingLeft + 5;
                    configY += parent.FontUse.Height + 3;
                }
                // A click on the label text opens that series' line settings dialog.
                if (x >= configX && x < (configX + unitSizeF.Width)
                    && y >= configY && y < (configY + parent.FontUse.Height + 3))
                {
                    OnShowLineSetting();
                }
                // A click on the "x" mark hides the series, repaints and saves the new state.
                if (x >= configX + unitSizeF.Width + 1
                    && x < (configX + unitSizeF.Width + unitWidth)
                    && y >= configY && y < (configY + parent.FontUse.Height + 3))
                {
                    showLine = false;
                    parent.Invalidate();
                    parent.Save();
                }
                configX += (int)(unitSizeF.Width + unitWidth + 5);
            }
            if (showSignal)
            {
                unitSizeF = g.MeasureString("Singal(" + countSignal + ")", parent.FontUse);
                if (configX + (int)unitSizeF.Width + unitWidth > Size.Width - parent.PaddingRight)
                {
                    configX = parent.PaddingLeft + 5;
                    configY += parent.FontUse.Height + 3;
                }
                if (x >= configX && x < (configX + unitSizeF.Width)
                    && y >= configY && y < (configY + parent.FontUse.Height + 3))
                {
                    OnShowSignalSetting();
                }
                if (x >= configX + unitSizeF.Width + 1
                    && x < (configX + unitSizeF.Width + unitWidth)
                    && y >= configY && y < (configY + parent.FontUse.Height + 3))
                {
                    showSignal = false;
                    parent.Invalidate();
                    parent.Save();
                }
                configX += (int)(unitSizeF.Width + unitWidth + 5);
            }
            g.Dispose();
            return configX;
        }

        /// <summary>
        /// Offers a show or hide toggle for each series. The array order, RSI first and then
        /// signal, is the order OnApplyConfigData reads back by position.
        /// </summary>
        protected override void OnShowConfig()
        {
            JArray configData = new JArray();
            configData.Add(MakeConfigList("RSI", showLine));
            configData.Add(MakeConfigList("RS", showSignal));

            ObjectListDialog dialog = new ObjectListDialog(configData);
            dialog.Delegate = this;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyConfigData(dialog.getData());
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Expects the dialog's array in the order built by OnShowConfig: index 0 is the RSI line
        /// and index 1 is the signal.
        /// </summary>
        public void OnApplyConfigData(JArray data)
        {
            showLine = (bool)data[0]["show"];
            showSignal = (bool)data[1]["show"];

            parent.Invalidate();
            parent.Save();
        }

        /// <summary>
        /// Makes both series visible whatever indicator string is passed.
        /// </summary>
        public override void ShowIndicator(String indicator)
        {
            showLine = true;
            showSignal = true;
        }

        /// <summary>
        /// Tag 1 tells OnApplyLineSetting that the dialog edits the RSI line. The Default values
        /// are the field initialisers, and the current values are read from the pen and the period.
        /// </summary>
        private void OnShowLineSetting()
        {
            LineSettingDialog dialog = new LineSettingDialog();
            dialog.Tag = 1;
            dialog.Delegate = this;
            dialog.DefaultColor = Color.RoyalBlue;
            dialog.DefaultType = DashStyle.Solid;
            dialog.DefaultTickness = 1;
            dialog.DefaultFill = Color.Black;
            dialog.DefaultValue1 = 14;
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
        /// Tag 2 selects the signal series. Value1 carries the averaging length instead of the RSI
        /// period.
        /// </summary>
        private void OnShowSignalSetting()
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
        /// Copies the dialog's style into the tagged series' pen and legend brush. Only a changed
        /// period triggers Set, and that call rebuilds both series because the signal depends on
        /// the RSI values. A tag other than 1 or 2 changes nothing, but the pane is still repainted
        /// and saved.
        /// </summary>
        public void OnApplyLineSetting(LineSettingDialog dialog)
        {
            switch ((int)dialog.Tag)
            {
                case 1:
                    penLine.Color = dialog.Color;
                    brushLine.Color = dialog.Color;
                    penLine.DashStyle = dialog.Type;
                    penLine.Width = dialog.Tickness;
                    if (countLine != dialog.Value1)
                    {
                        countLine = dialog.Value1;
                        this.Set(parent.Items);
                    }
                    break;
                case 2:
                    penSignal.Color = dialog.Color;
                    brushSignal.Color = dialog.Color;
                    penSignal.DashStyle = dialog.Type;
                    penSignal.Width = dialog.Tickness;
                    if (countSignal != dialog.Value1)
                    {
                        countSignal = dialog.Value1;
                        this.Set(parent.Items);
                    }
                    break;
            }
            parent.Invalidate();
            parent.Save();
        }

        /// <summary>
        /// Builds the crosshair text for one item: one "label&lt;TAB&gt;value" line per visible
        /// series, with three decimals. A LINE of 56.7 gives "RSI\t56.700\n". An index outside the
        /// items gives an empty string.
        /// </summary>
        public override String MakeCrossLineData(int index)
        {
            String strData = "";
            if (index >= 0 && index < items.Count)
            {
                if (items[index]["LINE"] != null && showLine)
                {
                    float value = (float)items[index]["LINE"];
                    strData += ("RSI" + "\t" + value.ToString("#,##0.000", System.Globalization.CultureInfo.InvariantCulture) + "\n");
                }
                if (items[index]["SIGNAL"] != null && showSignal)
                {
                    float value = (float)items[index]["SIGNAL"];
                    strData += ("RS" + "\t" + value.ToString("#,##0.000", System.Globalization.CultureInfo.InvariantCulture) + "\n");
                }
            }
            return strData;
        }

        /// <summary>
        /// Rebuilds the series from scratch. Input items run newest first, and each needs a numeric
        /// "last" value. The output keeps the same order, so this.items[0] matches items[0].
        /// </summary>
        public override void Set(List<JObject> items)
        {
            this.items.Clear();

            List<JObject> changes = new List<JObject>();
            // changes[k] holds items[k].last - items[k+1].last, so the list has one entry fewer
            // than the input. With fewer than two items it is empty, and no series is produced.
            for (int i = items.Count - 2; i >= 0; i--)
            {
                float cur = (float)items[i]["last"];
                float prev = (float)items[i + 1]["last"];
                float change = cur - prev;
                JObject json = new JObject();
                json["change"] = change;
                changes.Insert(0, json);
            }

            float gain = 0;
            float loss = 0;
            // Walks the changes from oldest to newest, adding up-moves to gain and down-moves to
            // loss.
            for (int i = changes.Count - 1; i >= 0; i--)
            {
                float change = (float)changes[i]["change"];
                if (change > 0)
                {
                    gain += change;
                }
                else if (change < 0)
                {
                    loss -= change;
                }
                // Output starts once countLine changes have been added. With 100 changes and a
                // period of 14, the first value appears at i = 86, and 87 values are produced in
                // total. With fewer changes than the period, nothing is produced.
                if (i <= changes.Count - countLine)
                {
                    float avgGain = gain / countLine;
                    float avgLoss = loss / countLine;
                    // With no losses, RS becomes infinite and the RSI becomes 100. With neither
                    // gains nor losses, RS is 0 and the RSI becomes 0.
                    float rs = (avgLoss == 0) ? ((avgGain == 0) ? (0) : (float.PositiveInfinity)) : (avgGain / avgLoss);
                    // Keeps period-1 parts of each average, so the next step adds the new change
                    // to that and divides by the period again. This is Wilder smoothing.
                    gain = avgGain * (countLine - 1);
                    loss = avgLoss * (countLine - 1);
                    JObject json = new JObject();
                    json["LINE"] = 100 - (100 / (1 + rs));
                    this.items.Insert(0, json);
                }
            }

            float signalLast = 0;
            // Signal is an exponential average of the RSI. With a length of 9 the rate is 0.2, so
            // a new RSI of 60 after a previous signal of 50 gives 52.
            float signalRate = 2f / (countSignal + 1);
            for (int i = this.items.Count - 1; i >= 0; i--)
            {
                if (this.items[i]["LINE"] != null)
                {
                    float value = (float)this.items[i]["LINE"];
                    float result = value;
                    // The oldest RSI value only seeds the average and gets no SIGNAL entry.
                    if (i < this.items.Count - 1)
                    {
                        result = signalRate * (value - signalLast) + signalLast;
                        this.items[i]["SIGNAL"] = result;
                    }
                    signalLast = result;
                }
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

        /// <summary>
        /// Finds the low and high of the visible values using the same slot walk as OnPaint, then
        /// chooses a round gridline step. When no value is visible, the previous scale fields are
        /// kept.
        /// </summary>
        private void CalcMinMax()
        {
            int chartScroll = parent.ChartScroll + parent.CountFuture;
            int candleWidth = parent.CandleWidth;
            int width = this.Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;

            float max = float.MinValue;
            float min = float.MaxValue;
            bool check = false;

            int items_count = parent.Items.Count + parent.CountFuture;
            int chartWidth = Math.Min(width, parent.CandleWidth * items_count);
            for (int i = 0; i < (int)Math.Ceiling((float)chartWidth / parent.CandleWidth); i++)
            {
                int index = i - parent.ChartScroll - parent.CountFuture;
                if (index >= 0 && index < items.Count)
                {
                    JObject current = items[index];
                    int x = width + parent.PaddingLeft - candleWidth * (i + 1);
                    if (x < (width + parent.PaddingLeft) && (x + candleWidth) > parent.PaddingLeft)
                    {
                        if (current["LINE"] != null && showLine)
                        {
                            float value = (float)current["LINE"];
                            max = Math.Max(value, max);
                            min = Math.Min(value, min);
                            check = true;
                        }
                        if (current["SIGNAL"] != null && showSignal)
                        {
                            float value = (float)current["SIGNAL"];
                            max = Math.Max(value, max);
                            min = Math.Min(value, min);
                            check = true;
                        }
                    }
                    chartScroll++;
                }
            }
            if (check)
            {
                float range = max - min;
                if (range == 0)
                {
                    // A flat series is widened to reach zero: all values at 70 give 0..70, all at
                    // -5 give -5..0, and all at zero give 0..50.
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
                float beforeMulti = 1;
                // These two loops scale the range into the interval (5, 50] and record the power
                // of ten used. A range of 60 ends as 6 with afterMulti 10, giving a step of 10. A
                // range of 0.3 becomes 300 and then 30, giving a step of 10/1000 = 0.01.
                while (range < 50)
                {
                    beforeMulti *= 10;
                    range *= 10;
                }
                float afterMulti = 1;
                while (range > 50)
                {
                    afterMulti *= 10;
                    range /= 10;
                }
                unit = afterMulti;
                unit = unit / beforeMulti;

                // Adds 5% of the span above and below so the extreme points do not touch the pane
                // edges.
                float add = Math.Abs((max - min) * 0.05f);
                max += add;
                min -= add;

                // Snaps the outer gridlines inward to multiples of the step. For 17..83 with a
                // step of 10, the gridlines run from 20 to 80.
                unitMax = (float)Math.Floor(max / unit) * unit;
                unitMin = (float)Math.Ceiling(min / unit) * unit;
                int unitCount = (int)((unitMax - unitMin) / unit);
                // This local countLine is the maximum number of gridline intervals, 5 for a big
                // pane and 3 otherwise. It is not the RSI period field.
                int countLine = IsBig ? (5) : (3);
                // Doubles the step until the intervals fit. Six intervals of 10 become three of
                // 20.
                while (unitCount > countLine)
                {
                    unit *= 2;
                    unitCount = (int)((unitMax - unitMin) / unit);
                }
                // When the scale spans zero, the bounds are snapped again to the doubled step so
                // zero falls on a gridline.
                if (unitMax > 0 && unitMin < 0)
                {
                    unitMax = (float)Math.Floor(max / unit) * unit;
                    unitMin = (float)Math.Ceiling(min / unit) * unit;
                }


                this.max = max; this.min = min;
            }
        }

        /// <summary>
        /// Reads the "line" and "signal" objects with the keys show, count, color, style and
        /// tickness; colours are matched by name. A missing or malformed key throws, and the throw
        /// is caught. Fields assigned before that point keep their new values, and the rest keep
        /// their old ones. The series is not recomputed here.
        /// </summary>
        public override void Load(JObject data)
        {
            try
            {
                JObject lineData = (JObject)data["line"];
                this.showLine = (bool)lineData["show"];
                this.countLine = (int)lineData["count"];
                this.penLine.Color = Color.FromName((string)lineData["color"]);
                this.penLine.DashStyle = (DashStyle)(int)lineData["style"];
                this.penLine.Width = (int)lineData["tickness"];
                this.brushLine.Color = this.penLine.Color;

                JObject signalData = (JObject)data["signal"];
                this.showSignal = (bool)signalData["show"];
                this.countSignal = (int)signalData["count"];
                this.penSignal.Color = Color.FromName((string)signalData["color"]);
                this.penSignal.DashStyle = (DashStyle)(int)signalData["style"];
                this.penSignal.Width = (int)signalData["tickness"];
                this.brushSignal.Color = this.penSignal.Color;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Writes the same keys Load reads, added to the base class's data. Colours are stored by
        /// name and pen widths are truncated to whole numbers.
        /// </summary>
        public override JObject Save()
        {
            JObject json = base.Save();
            JObject lineJson = new JObject();
            lineJson["show"] = this.showLine;
            lineJson["count"] = this.countLine;
            lineJson["color"] = this.penLine.Color.Name;
            lineJson["style"] = (int)this.penLine.DashStyle;
            lineJson["tickness"] = (int)this.penLine.Width;
            json["line"] = lineJson;
            JObject signalJson = new JObject();
            signalJson["show"] = this.showSignal;
            signalJson["count"] = this.countSignal;
            signalJson["color"] = this.penSignal.Color.Name;
            signalJson["style"] = (int)this.penSignal.DashStyle;
            signalJson["tickness"] = (int)this.penSignal.Width;
            json["signal"] = signalJson;
            return json;
        }

        /// <summary>
        /// Lists each visible series as a label paired with its item key, "LINE" or "SIGNAL".
        /// </summary>
        public override JArray GetObjects()
        {
            JArray result = new JArray();
            if (this.showLine)
            {
                result.Add(MakeObjectItem("RSI", "LINE"));
            }
            if (this.showSignal)
            {
                result.Add(MakeObjectItem("RS", "SIGNAL"));
            }
            return result;
        }

        public override bool UseFloatPoint
        {
            get { return useFloatPoint; }
            set { useFloatPoint = true; }
        }
    }
}
