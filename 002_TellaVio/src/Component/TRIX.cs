/*
 * Draws a TRIX-style indicator panel for a stock chart. Set turns the chart's newest-first price
 * items, read through their "last" field, into per-item LINE values and SIGNAL values. LINE is the
 * percent change of a triple exponential moving average, and SIGNAL is an exponential moving
 * average of LINE. On each repaint, OnPaint calls CalcMinMax to choose the vertical range and grid
 * step from the visible values, then draws labels, both polylines, the user drawings and the
 * legend. OnMouseClick repeats the legend layout of OnPaintConfigPanel to hit-test its labels.
 * Style and period changes come from dialogs and are persisted through Save and Load.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.Drawing.Drawing2D;
using TellaVio.Dialog;
using TellaVio.Drawing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TellaVio.Component
{
    public class TRIX : ChartComponentBase, ObjectListDialogDelegate, LineSettingDialogDelegate
    {
        /// <summary>
        /// Pens draw the two series; the matching brushes below colour the legend text and are kept
        /// in step with the pen colours wherever a colour changes.
        /// </summary>
        private Pen penLine = new Pen(Color.RoyalBlue);
        private Pen penSignal = new Pen(Color.Magenta);

        private SolidBrush brushLine = new SolidBrush(Color.RoyalBlue);
        private SolidBrush brushSignal = new SolidBrush(Color.Magenta);
        
        /// <summary>
        /// countLine is the period for all three EMA passes in Set; countSignal is the period of
        /// the signal EMA.
        /// </summary>
        private int countLine = 12;
        private int countSignal = 9;
        
        private bool showLine = true;
        private bool showSignal = true;

        /// <summary>
        /// Intermediate newest-first results of the three EMA passes. Each pass is one entry
        /// shorter than its input because the oldest value only seeds the average.
        /// </summary>
        private List<float> T1List = new List<float>();
        private List<float> T2List = new List<float>();
        private List<float> T3List = new List<float>();

        public TRIX(StockChart parent) : base(parent) { }
        public TRIX(StockChart parent, string indicator) : base(parent, indicator) { }

        // Pembersihan object gambar
        public override void Dispose(bool disposing)
        {
            if(disposing && penLine != null)
            {
                penLine.Dispose();
                penLine = null;
            }
            if(disposing && penSignal != null)
            {
                penSignal.Dispose();
                penSignal = null;
            }
            if(disposing && brushLine != null)
            {
                brushLine.Dispose();
                brushLine = null;
            }
            if(disposing && brushSignal != null)
            {
                brushSignal.Dispose();
                brushSignal = null;
            }
            base.Dispose(disposing);
        }
    
        // Prosedur ini akan terpanggil saat panel indikator gambar ulang
        public override void OnPaint(PaintEventArgs e)
        {
            CalcMinMax();

            // Guards the divisions below. With a zero range, every value maps to y = py instead of
            // dividing by zero.
            float diffminmax = ((max - min) == 0) ? 1 : (max - min);

            int py = paddingTop;
            int px = parent.PaddingLeft;
            int width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            int height = Size.Height - paddingBottom - paddingTop;

            // Menggambar nilai text di panel kiri
            float val = unitMax;
            while(val >= unitMin)
            {
                float v = val;
                string unit = "";
                // Large magnitudes are shortened: from 1e6 the value is shown in thousands with K,
                // from 999999999 in millions with M, and from 999999999999 in billions with G.
                if (Math.Abs(v) >= 999999999999)
                {
                    v /= 1000000000;
                    unit = "G";
                }
                else if (Math.Abs(v) >= 999999999)
                {
                    v /= 1000000;
                    unit = "M";
                }
                else if (Math.Abs(v) >= 1000000)
                {
                    v /= 1000;
                    unit = "K";
                }
                // Steps below 1 need three decimals to tell labels apart; larger steps are shown
                // as whole numbers.
                string s = ((this.unit < 1) ? v.ToString("#,##0.000", CultureInfo.InvariantCulture) : v.ToString("#,##0", CultureInfo.InvariantCulture)) + unit;
                float p = ((max - val) / diffminmax) * height + py;
                SizeF size = e.Graphics.MeasureString(s, parent.FontUse);
                e.Graphics.DrawString(s, parent.FontUse, parent.TextBrush, px - (small ? 4 : 8) - size.Width, p - size.Height / 2 + 1);
                e.Graphics.DrawLine(parent.PenLine, px - 6, p, px, p);
                // The grid line exactly at zero uses the zero-line pen; every other grid line is
                // dashed. The label is drawn on both the left and the right axis.
                if(val == 0){
                    e.Graphics.DrawLine(parent.PenZeroLine, px, p, width + px + parent.PaddingFuture, p);
                }else{
                    e.Graphics.DrawLine(parent.PenDashLine, px, p, width + px + parent.PaddingFuture, p);
                }
                e.Graphics.DrawLine(parent.PenLine, width + px + parent.PaddingFuture, p, width + px + parent.PaddingFuture + 5, p);
                e.Graphics.DrawString(s, parent.FontUse, parent.TextBrush, width + px + parent.PaddingFuture + (small ? 6 : 10), p - size.Height / 2 + 1);
                
                val -= this.unit;
            }

            e.Graphics.DrawLine(parent.PenLine, px, Size.Height, width + px + parent.PaddingFuture, Size.Height);
            if (IsTop == false)
                e.Graphics.DrawLine(parent.PenLine, px, 3, width + px + parent.PaddingFuture, 3);

            // The series area starts after PaddingPrev, and clipping keeps line segments out of
            // the label margins.
            px = parent.PaddingLeft + parent.PaddingPrev;
            e.Graphics.SetClip(new Rectangle(px, 0, width + parent.PaddingFuture, Size.Height));

            int curIndex = parent.ChartScroll + parent.CountFuture;
            int candleWidth = parent.CandleWidth;
            int numCandle = (parent.Items.Count + parent.CountFuture);
            int drawWidth = Math.Min(width, parent.CandleWidth * numCandle);
            float prevLine = float.NaN;
            float prevSignal = float.NaN;

            // Slot i counts candles from the right edge leftwards, and the item index is shifted
            // by ChartScroll and CountFuture. Index 0, the newest item, sits at the right unless
            // the chart is scrolled or future space is reserved.
            for (int i = 0; i < (int)Math.Ceiling((float)drawWidth / (float)parent.CandleWidth); i++)
            {
                int index = i - parent.ChartScroll - parent.CountFuture;
                if (index >= 0 && index < items.Count)
                {
                    JObject jitem = items[index];
                    int x = px + drawWidth - candleWidth * (i + 1);

                    if (x < (px + width) && (x+ candleWidth) > px)
                    {
                        if (jitem["LINE"] != null && showLine){
                            float line = (float)jitem["LINE"];
                            // Each segment joins this candle's centre to the centre one candle to
                            // the right, where the previous (newer) value was drawn. The first
                            // visible value therefore only starts a line.
                            if (!float.IsNaN(prevLine))
                            {
                                e.Graphics.DrawLine(penLine, x + candleWidth / 2, ((max - line) / diffminmax) * height + py, x + candleWidth + candleWidth / 2, ((max - prevLine) / diffminmax) * height + py);
                            }
                            prevLine = line;
                        }
                        // In Set the oldest item only seeds the signal EMA and gets no SIGNAL, so
                        // that candle has no signal point.
                        if (jitem["SIGNAL"] != null && showSignal){
                            float signal = (float)jitem["SIGNAL"];
                            if (!float.IsNaN(prevSignal))
                            {
                                e.Graphics.DrawLine(penSignal, x + candleWidth / 2, ((max - signal) / diffminmax) * height + py, x + candleWidth + candleWidth / 2, ((max - prevSignal) / diffminmax) * height + py);
                            }
                            prevSignal = signal;
                        }
                    }
                    curIndex++;
                }
            }
            
            // Ordinary drawings stay inside the clip. Cross lines are painted after ResetClip so
            // they can reach into the margins.
            foreach (DrawingComponentBase comp in drawingList)
            {
                if (!(comp is CrossLine))
                    comp.OnPaint(e, px, py, drawWidth, height, diffminmax, max, candleWidth, parent.ChartScroll + parent.CountFuture);
            }

            e.Graphics.ResetClip();
            foreach (DrawingComponentBase comp in drawingList)
            {
                if (comp is CrossLine)
                    comp.OnPaint(e, px, py, drawWidth, height, diffminmax, max, candleWidth, parent.ChartScroll + parent.CountFuture);
            }
            
            // Panel Indikator
            OnPaintConfigPanel(e);
        }

        /// <summary>
        /// Lays out the legend after the base class's entries: "ROC(n)" and "Signal(n)" in their
        /// series colours, each followed by an "x" mark. An entry that would pass the right padding
        /// wraps to a new row one font height plus 3 lower. Returns the x position for whatever
        /// follows.
        /// </summary>
        public override int OnPaintConfigPanel(PaintEventArgs e)
        {
            int py = 6;
            int px = base.OnPaintConfigPanel(e);
            
            SizeF sizex = e.Graphics.MeasureString("x", parent.FontUse);
            float width = sizex.Width + 1;
                        
            if (showLine)
            {
                SizeF size1 = e.Graphics.MeasureString("ROC(" + countLine + ")", parent.FontUse);
                if (px + (int)size1.Width + width > Size.Width - parent.PaddingRight)
                {
                    px = parent.PaddingLeft + 5;
                    py += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("ROC(" + countLine + ")", parent.FontUse, brushLine, px, py);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, px + size1.Width + 1, py);
                px += (int)(size1.Width + width + 5);
            }

            if (showSignal)
            {
                SizeF size0 = e.Graphics.MeasureString("Signal(" + countSignal + ")", parent.FontUse);
                if (px + (int)size0.Width + width > Size.Width - parent.PaddingRight)
                {
                    px = parent.PaddingLeft + 5;
                    py += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("Signal(" + countSignal + ")", parent.FontUse, brushSignal, px, py);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, px + size0.Width + 1, py);
                px += (int)(size0.Width + width + 5);
            }

            return px;
        }

        /// <summary>
        /// Repeats the legend layout of OnPaintConfigPanel step for step, so that the same
        /// rectangles can be hit-tested. Any change to the legend layout has to be made in both
        /// methods. A click on a label opens its line settings; a click on its "x" hides that
        /// series, repaints and saves.
        /// </summary>
        public override int OnMouseClick(MouseEventArgs e)
        {
            int py = 6;
            int px = base.OnMouseClick(e);

            // The click position is converted to this panel's coordinates, the same space the
            // legend is drawn in.
            int x = e.X - Location.X;
            int y = e.Y - Location.Y;

            // A temporary Graphics from the chart gives the same text measurements as painting; it
            // is disposed before returning.
            Graphics g = parent.CreateGraphics();
            SizeF sizex = g.MeasureString("x", parent.FontUse);
            float width = sizex.Width + 1;

            if (showLine == true)
            {
                SizeF size0 = g.MeasureString("ROC(" + countLine + ")", parent.FontUse);
                if (px + (int)size0.Width + width > Size.Width - parent.PaddingRight)
                {
                    px = parent.PaddingLeft + 5;
                    py += parent.FontUse.Height + 3;
                }
                if (x >= px && x < px + size0.Width && y >= py && y < py + parent.FontUse.Height + 3)
                {
                    OnShowLineSetting();
                }
                if (x >= px + size0.Width + 1 && x < px + size0.Width + width && y >= py && y < py + parent.FontUse.Height + 3)
                {
                    showLine = false;
                    parent.Invalidate();
                    parent.Save();
                }
                px += (int)(size0.Width + width + 5);
            }

            if (showSignal == true)
            {
                SizeF size0 = g.MeasureString("Signal(" + countSignal + ")", parent.FontUse);
                if (px + (int)size0.Width + width > Size.Width - parent.PaddingRight)
                {
                    px = parent.PaddingLeft + 5;
                    py += parent.FontUse.Height + 3;
                }
                if (x >= px && x < px + size0.Width && y >= py && y < py + parent.FontUse.Height + 3)
                {
                    OnShowSignalSetting();
                }
                if (x >= px + size0.Width + 1 && x < px + size0.Width + width && y >= py && y < py + parent.FontUse.Height + 3)
                {
                    showSignal = false;
                    parent.Invalidate();
                    parent.Save();
                }
                px += (int)(size0.Width + width + 5);
            }

            g.Dispose();
            return px;
        }

        /// <summary>
        /// The dialog gets one entry per series in a fixed order: ROC first, Signal second.
        /// OnApplyConfigData relies on that order.
        /// </summary>
        protected override void OnShowConfig()
        {
            JArray templist = new JArray();
            templist.Add(MakeConfigList("ROC", showLine));
            templist.Add(MakeConfigList("Signal", showSignal));
            
            ObjectListDialog dialog = new ObjectListDialog(templist);
            dialog.Delegate = this;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyConfigData(dialog.getData());
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Reads the visibility flags by position, matching the order built in OnShowConfig, then
        /// repaints and persists.
        /// </summary>
        public void OnApplyConfigData(JArray data)
        {
            showLine = (bool)data[0]["show"];
            showSignal = (bool)data[1]["show"];
            parent.Invalidate();
            parent.Save();
        }

        /// <summary>
        /// Makes both series visible again; the indicator argument is not read.
        /// </summary>
        public override void ShowIndicator(string indicator)
        {
            showLine = true;
            showSignal = true;
        }
        #region LINE SETTING DIALOG

        /// <summary>
        /// Tag 1 marks this dialog as the ROC line's, so OnApplyLineSetting knows which pen, brush
        /// and period to update. The defaults match the field initialisers: RoyalBlue, solid, width
        /// 1, period 12.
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
        /// Same dialog set up for the signal line with Tag 2 and the signal defaults: Magenta,
        /// solid, width 1, period 9.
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
        /// Copies the dialog's colour, dash style and thickness into the chosen pen and its legend
        /// brush. Only a changed period triggers Set on the chart's items, because the period is
        /// the only setting that affects the computed values.
        /// </summary>
        public void OnApplyLineSetting(LineSettingDialog dialog)
        {
            switch ((int)(dialog.Tag))
            {
                case 1:
                    penLine.Color = dialog.Color;
                    brushLine.Color = dialog.Color;
                    penLine.DashStyle = dialog.Type;
                    penLine.Width = dialog.Tickness;
                    if (countLine != dialog.Value1)
                    {
                        countLine = dialog.Value1;
                        Set(parent.Items);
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
                        Set(parent.Items);
                    }
                    break;
            }
            parent.Invalidate();
            parent.Save();
        }
        #endregion
        
        // proses cross line
        public override string MakeCrossLineData(int index)
        {
            string desc = "";
            if (index >= 0 && index < items.Count){
                if (items[index]["LINE"] != null && showLine){
                    float line = (float)items[index]["LINE"];
                    desc += "ROC" + "\t" + line.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
                
                if (items[index]["SIGNAL"] != null && showSignal){
                    float signal = (float)items[index]["SIGNAL"];
                    desc += "Signal" + "\t" + signal.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
            }
            
            return desc;
        }

        /// <summary>
        /// Every pass walks from the last index (oldest) to 0 (newest) and uses ema = k * (value -
        /// previousEma) + previousEma. The oldest input only seeds the average and is not stored.
        /// Inserting at 0 keeps each list newest-first and aligned with the input by index. With
        /// countLine 12, k = 2/13, about 0.154. Ten input items give 9, 8 and 7 EMA values and 6
        /// output items.
        /// </summary>
        public override void Set(List<JObject> items)
        {
            float k = 2f / (countLine + 1);
            
            T1List.Clear();
            float ema_t1_0 = 0;
            for (int i = items.Count - 1; i >= 0; i--)
            {
                float ema_t1 = (float)items[i]["last"];
                if (i < items.Count - 1)
                {
                    ema_t1 = k * (ema_t1 - ema_t1_0) + ema_t1_0;
                    T1List.Insert(0, ema_t1);
                }
                ema_t1_0 = ema_t1;
            }

            T2List.Clear();
            float ema_t2_0 = 0;
            for (int i = T1List.Count - 1; i >= 0; i--)
            {
                float ema_t2 = T1List[i];
                if (i < T1List.Count - 1)
                {
                    ema_t2 = k * (ema_t2 - ema_t2_0) + ema_t2_0;
                    T2List.Insert(0, ema_t2);
                }
                ema_t2_0 = ema_t2;
            }

            T3List.Clear();
            float ema_t3_0 = 0;
            for (int i = T2List.Count - 1; i >= 0; i--)
            {
                float ema_t3 = T2List[i];
                if (i < T2List.Count - 1)
                {
                    ema_t3 = k * (ema_t3 - ema_t3_0) + ema_t3_0;
                    T3List.Insert(0, ema_t3);
                }
                ema_t3_0 = ema_t3;
            }

            // LINE is the percent change of the triple EMA against the next older one. For
            // example, going from 50.0 to 50.5 gives 1.0. When the older value is 0, LINE is set
            // to 0 rather than dividing.
            this.items.Clear();
            for (int i = T3List.Count - 1; i >= 0; i--)
            {
                if (i < T3List.Count - 1)
                {
                    float ema_t3_then = T3List[i];
                    float ema_t3_prev = T3List[i + 1];
                    JObject item = new JObject();
                    if (ema_t3_prev == 0)
                        item["LINE"] = 0;
                    else
                        item["LINE"] = (ema_t3_then - ema_t3_prev) / ema_t3_prev * 100;

                    this.items.Insert(0, item);
                }
            }

            // The signal is an EMA of LINE with ks = 2/(countSignal + 1), 0.2 for period 9. It is
            // seeded by the oldest LINE, so that item gets no SIGNAL field.
            float signal_0 = 0;
            float ks = 2f / (countSignal + 1);
            for (int i = this.items.Count - 1; i >= 0; i--)
            {
                float val = (float)this.items[i]["LINE"];
                float signal = val;
                if (i < this.items.Count - 1)
                {
                    signal = ks * (val - signal_0) + signal_0;
                    this.items[i]["SIGNAL"] = signal;
                }
                signal_0 = signal;
            }
        }

        /// <summary>
        /// Returns the change in "last" from itemprev to item multiplied by the item's "vol".
        /// </summary>
        private static float GetValue(JObject item, JObject itemprev)
        {
            float curPrice = (float)item["last"];
            float prevPrice = (float)itemprev["last"];
            float diffPrice = curPrice - prevPrice;

            float vol = (float)item["vol"];

            return diffPrice * vol;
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
        /// Finds the min and max of the visible LINE and SIGNAL values, using the same
        /// slot-to-index mapping as OnPaint. From them it picks a grid step and the top and bottom
        /// label values. If no visible value exists, the existing max, min and unit fields are left
        /// as they were.
        /// </summary>
        private void CalcMinMax()
        {
            int drawChartIndex = parent.ChartScroll + parent.CountFuture;
            int candleWidth = parent.CandleWidth;
            int width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            float max = float.MinValue;
            float min = float.MaxValue;
            bool flag = false;
            int numCandle = (parent.Items.Count + parent.CountFuture);
            int drawWidth = Math.Min(width, parent.CandleWidth * numCandle);
            for (int i = 0; i < (int)Math.Ceiling((float)drawWidth / (float)parent.CandleWidth); i++)
            {
                int index = i - parent.ChartScroll - parent.CountFuture;
                if (index >= 0 && index < items.Count)
                {
                    JObject jitem = items[index];
                    int x = (width + parent.PaddingLeft) - candleWidth * (i + 1);

                    if (x < (width + parent.PaddingLeft) && (x + candleWidth) > parent.PaddingLeft)
                    {
                        if (jitem["LINE"] != null && showLine){
                            float line = (float)jitem["LINE"];
                            max = Math.Max(line, max);
                            min = Math.Min(line, min);
                            flag = true;
                        }
                        if (jitem["SIGNAL"] != null && showSignal){
                            float signal = (float)jitem["SIGNAL"];
                            max = Math.Max(signal, max);
                            min = Math.Min(signal, min);
                            flag = true;
                        }
                    }
                    drawChartIndex++;
                }
            }

            if (flag)
            {
                float diffminmax = max - min;
                // A flat range is widened to include zero, or to 0..50 when every value is zero,
                // so the steps below have a range to work with.
                if (diffminmax == 0)
                {
                    if(max > 0)
                        min = 0f;
                    else if(max < 0)
                        max = 0f;
                    else
                    {
                        max = 50f;
                        min = 0f;
                    }
                    diffminmax = max - min;
                }
                // Scales the range by powers of ten until it lies in (5, 50]; unit becomes
                // constantb / constanta. For a range of 0.37: 37, 370 gives constanta 1000, then
                // 37 gives constantb 10, so unit = 0.01.
                float constanta = 1f;
                while (diffminmax < 50)
                {
                    diffminmax *= 10f;
                    constanta *= 10f;
                }
                float constantb = 1f;
                while (diffminmax > 50)
                {
                    diffminmax /= 10f;
                    constantb *= 10f;
                }
                unit = constantb;
                unit /= constanta;

                // Pads the range by 5% on each side so the extreme points do not touch the panel
                // edges.
                float f = Math.Abs((max - min) * 0.05f);
                max = max + f;
                min = min - f;
                
                unitMax = (float)Math.Floor(max / unit) * unit;
                unitMin = (float)Math.Ceiling(min / unit) * unit;

                int unitnow = (int)((unitMax - unitMin) / unit);

                int minperpoint = IsBig ? 5 : 3;

                // Doubles the step until at most minperpoint steps fit. With padded range
                // -0.0185..0.3885 the first step count is 39, and unit goes 0.02, 0.04, 0.08,
                // 0.16, ending with 2 steps when minperpoint is 3.
                while (unitnow > minperpoint)
                {
                    unit *= 2f;
                    unitnow = (int)((unitMax - unitMin) / unit);
                }

                // When the labels span zero, both ends are recomputed with the final unit so the
                // labels step down through multiples of it, zero among them. In the example this
                // gives unitMax 0.32 and unitMin 0.
                if (unitMax > 0 && unitMin < 0)
                {
                    unitMax = (float)Math.Floor(max / unit) * unit;
                    unitMin = (float)Math.Ceiling(min / unit) * unit;
                }

                this.max = max;
                this.min = min;
            }
        }

        // Proses memuat config/setting
        public override void Load(JObject data)
        {
            try
            {
                #region UPDATE 20170421 TRIX
                JObject jobj0 = (JObject)data["line"];
                showLine = (bool)jobj0["show"];
                countLine = (int)jobj0["count"];
                penLine.Color = Color.FromName((string)jobj0["color"]);
                penLine.DashStyle = (DashStyle)(int)jobj0["style"];
                penLine.Width = (int)jobj0["tickness"];
                // The legend brush takes the loaded pen colour so the legend matches the line.
                brushLine.Color = penLine.Color;

                JObject jobj1 = (JObject)data["signal"];
                showSignal = (bool)jobj1["show"];
                countSignal = (int)jobj1["count"];
                penSignal.Color = Color.FromName((string)jobj1["color"]);
                penSignal.DashStyle = (DashStyle)(int)jobj1["style"];
                penSignal.Width = (int)jobj1["tickness"];
                brushSignal.Color = penSignal.Color;
                #endregion
            }
            catch (Exception)
            {

            }
        }

        // Proses penyimpanan config/setting
        public override JObject Save()
        {
            JObject jobj = base.Save();
            #region UPDATE 20170421 TRIX
            JObject jobj0 = new JObject();
            jobj0["show"] = showLine;
            jobj0["count"] = countLine;
            jobj0["color"] = penLine.Color.Name;
            jobj0["style"] = (int)penLine.DashStyle;
            jobj0["tickness"] = (int)penLine.Width;
            jobj["line"] = jobj0;

            JObject jobj1 = new JObject();
            jobj1["show"] = showSignal;
            jobj1["count"] = countSignal;
            jobj1["color"] = penSignal.Color.Name;
            jobj1["style"] = (int)penSignal.DashStyle;
            jobj1["tickness"] = (int)penSignal.Width;
            jobj["signal"] = jobj1;
            #endregion
            return jobj;
        }

        /// <summary>
        /// Lists each visible series with its display name and the item key that holds its values.
        /// </summary>
        public override JArray GetObjects()
        {
            JArray result = new JArray();

            if(showLine)
                result.Add(MakeObjectItem("ROC", "LINE"));
            if (showSignal)
                result.Add(MakeObjectItem("Signal", "SIGNAL"));
            
            return result;
        }

        #region HIDE FLOAT POINT
        /// <summary>
        /// The setter stores true whatever value it is given, so reading this property returns true
        /// once any set has run.
        /// </summary>
        public override bool UseFloatPoint
        {
            get { return useFloatPoint; }
            set { useFloatPoint = true; }
        }
        #endregion
    }
}
