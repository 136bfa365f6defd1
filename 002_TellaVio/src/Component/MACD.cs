/*
 * Computes a MACD indicator from the parent chart's "last" prices and draws it in its own pane as
 * a line, a signal line and a histogram, with a clickable legend. Set fills the component's items
 * list, which OnPaint, CalcMinMax and MakeCrossLineData read with the same index as parent.Items,
 * so it must run before painting. OnPaint calls CalcMinMax first, which writes max, min, unit,
 * unitMax and unitMin, and the axis and geometry depend on these. Pens, brushes, periods and show
 * flags are shared state that the dialogs, Load and Save read or write, and each change ends with
 * parent.Invalidate and parent.Save.
 */
using TellaVio.Dialog;
using TellaVio.Drawing;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace TellaVio.Component
{
    #region - MACD -
    /// <summary>
    /// Computes MACD values and paints them, and acts as delegate for the object-list, bar-setting
    /// and line-setting dialogs that edit its visibility, colours and periods.
    /// </summary>
    public class MACD : ChartComponentBase, ObjectListDialogDelegate, BarSettingDialogDelegate, LineSettingDialogDelegate
    {
        /// <summary>
        /// Histogram fill and outline. The initial colours match the defaults offered in
        /// OnShowHistogramSetting.
        /// </summary>
        SolidBrush brushHistogram = new SolidBrush(Color.CornflowerBlue);
        Pen penHistogram = new Pen(Color.RoyalBlue);

        /// <summary>
        /// Pens for the MACD and signal lines. Their colour is copied into brushLine and
        /// brushSignal whenever it changes, so legend text matches line colour.
        /// </summary>
        Pen penLine = new Pen(Color.RoyalBlue);
        Pen penSignal = new Pen(Color.Magenta);

        /// <summary>
        /// Brushes for the legend text of the MACD and signal labels.
        /// </summary>
        SolidBrush brushLine = new SolidBrush(Color.RoyalBlue);
        SolidBrush brushSignal = new SolidBrush(Color.Magenta);

        /// <summary>
        /// EMA periods: countLine1 and countLine2 are the fast and slow averages whose difference
        /// is the MACD line, and countSignal smooths that line. Changing any of them needs a new
        /// call to Set.
        /// </summary>
        int countLine1 = 12;
        int countLine2 = 26;
        int countSignal = 9;

        /// <summary>
        /// Visibility of each series. These flags gate drawing, scaling in CalcMinMax, legend
        /// entries, crosshair text and GetObjects.
        /// </summary>
        bool showLine = true;
        bool showSignal = true;
        bool showHistogram = true;
        #region - Contructor -
        /// <summary>
        /// Create MACD
        /// </summary>
        /// <param name="parent"> Chart's Instance </param>
        public MACD(StockChart parent) : base(parent) { }

        /// <summary>
        /// Create MACD with indicator name
        /// </summary>
        /// <param name="parent"> Chart's instance </param>
        /// <param name="indicator"> Indicator name </param>
        public MACD(StockChart parent, string indicator) : base(parent, indicator)
        {
            // Every series starts hidden for a named indicator. Only "Main" or "Histogram" turns
            // any of them back on, so any other name leaves the pane empty. The single-argument
            // constructor keeps all three visible.
            showLine = false;
            showSignal = false;
            showHistogram = false;

            if ("Main".Equals(indicator)) {
                showLine = true;
                showSignal = true;
                return;
            }
            if ("Histogram".Equals(indicator))
            {
                showHistogram = true;
                return;
            }
        }
        #endregion

        #region - Dispose -
        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"> is releasing unmanaged resource</param>
        public override void Dispose(bool disposing)
        {
            // Each GDI object is disposed once and then set to null, so a repeated call skips
            // objects already released.
            if (disposing && (brushHistogram != null))
            {
                brushHistogram.Dispose();
                brushHistogram = null;
            }
            if (disposing && (penHistogram != null))
            {
                penHistogram.Dispose();
                penHistogram = null;
            }
            if (disposing && (penLine != null))
            {
                penLine.Dispose();
                penLine = null;
            }
            if (disposing && (penSignal != null))
            {
                penSignal.Dispose();
                penSignal = null;
            }
            if (disposing && (brushLine != null))
            {
                brushLine.Dispose();
                brushLine = null;
            }
            if (disposing && (brushSignal != null))
            {
                brushSignal.Dispose();
                brushSignal = null;
            }
            // The base class is disposed after the component's own pens and brushes.
            base.Dispose(disposing);
        }
        #endregion

        #region - Paint -
        /// <summary>
        /// Paint chart
        /// </summary>
        /// <param name="e"> PaintEventArgs </param>
        public override void OnPaint(PaintEventArgs e)
        {
            // Must run first: it sets max, min, unit, unitMax and unitMin from the visible values,
            // and every coordinate below uses them.
            CalcMinMax();

            // A flat range is treated as 1 so the value-to-pixel divisions below never divide by
            // zero.
            float range = max - min == 0 ? 1 : max - min;

            int y = this.paddingTop;
            int x = parent.PaddingLeft;

            // Plot width excludes the left and right axis margins and the space reserved for
            // future candles. Plot height excludes the panel's top and bottom padding.
            int w = this.Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            int h = this.Size.Height - paddingBottom - paddingTop;

            // Y-Axis Line
            for (float v = unitMax; v >= unitMin; v -= unit)
            {
                // One iteration per grid value, stepping down from unitMax to unitMin by unit.
                // Large values are shortened: 2,500,000 becomes 2,500 with "K", and 3,000,000,000
                // becomes 3,000 with "M".
                float v2 = v;
                string symbol = "";
                if (Math.Abs(v2) >= 1000000000000)
                {
                    v2 /= 1000000000;
                    symbol = "G";
                }
                else if (Math.Abs(v2) >= 1000000000)
                {
                    v2 /= 1000000;
                    symbol = "M";
                }
                else if (Math.Abs(v2) >= 1000000)
                {
                    v2 /= 1000;
                    symbol = "K";
                }
                // The suffix is appended only in the whole-number branch. With a step below 1,
                // values are shown to three decimals with no suffix.
                string label = unit < 1 ? v2.ToString("#,##0.000", CultureInfo.InvariantCulture) : (v2.ToString("#,##0", CultureInfo.InvariantCulture)) + symbol;
                // Maps a value to a pixel row so that max is at the top (y) and min is at y + h.
                // With max 1, min -1 and h 100, the value 0 lands at y + 50.
                float p = (max - v) / range * h + y;

                SizeF stringSize = e.Graphics.MeasureString(label, parent.FontUse);
                // Labels appear on both sides of the plot. Here the left label is right-aligned
                // against a small tick mark, with a narrower gap when the panel is small.
                e.Graphics.DrawString(label, parent.FontUse, parent.TextBrush, x - (small ? 4 : 8) - stringSize.Width, p - stringSize.Height / 2 + 1);
                e.Graphics.DrawLine(parent.PenLine, x - 6, p, x, p);

                // An exact zero gets the parent's zero-line pen and every other grid value a
                // dashed pen. The line runs across the future area as well.
                if (v == 0)
                    e.Graphics.DrawLine(parent.PenZeroLine, x, p, w + x + parent.PaddingFuture, p);
                else
                    e.Graphics.DrawLine(parent.PenDashLine, x, p, w + x + parent.PaddingFuture, p);

                // Right-hand tick and label, placed just past the future area.
                e.Graphics.DrawLine(parent.PenLine, w + x + parent.PaddingFuture, p, w + x + parent.PaddingFuture + 5, p);
                e.Graphics.DrawString(label, parent.FontUse, parent.TextBrush, w + x + parent.PaddingFuture + (small ? 6 : 10), p - stringSize.Height / 2 + 1);

            }
            // Bottom border of the panel. Panels that are not the top one also get a separator
            // line near their top edge.
            e.Graphics.DrawLine(parent.PenLine, parent.PaddingLeft, this.Size.Height, w + x + parent.PaddingFuture, Size.Height);

            if (!IsTop)
                e.Graphics.DrawLine(parent.PenLine, x, 3, w + x + parent.PaddingFuture, 3);

            #region - Previous Chart Check -
            // Draw Prev
            x = parent.PaddingLeft + parent.PaddingPrev;
            // From here x starts after PaddingPrev as well. Clipping keeps bars and lines from
            // painting over the axis labels.
            e.Graphics.SetClip(new Rectangle(x, 0, w + parent.PaddingFuture, this.Size.Height));

            int candleWidth = parent.CandleWidth;
            int count = parent.Items.Count + parent.CountFuture;
            // When there are fewer candles than the plot can hold, width shrinks to their total
            // width, so the data is still laid out from the right edge.
            int width = Math.Min(w, parent.CandleWidth * count);

            // NaN marks "no earlier point yet", so the first visible point of each line only
            // records its value and draws nothing.
            float prevLine = float.NaN;
            float prevSignal = float.NaN;
            #endregion
            #region - Draw chart -
            // Slot j counts candle positions from the right edge. The first CountFuture slots,
            // shifted by ChartScroll, map to negative indices and stay empty. With CountFuture 5
            // and ChartScroll 0, slot 5 shows index 0.
            for (int j = 0; j < Math.Ceiling((float)width / (float)parent.CandleWidth); j++)
            {
                int index = j - parent.ChartScroll - parent.CountFuture;
                if (index >= 0 && index < items.Count)
                {
                    JObject item = items[index];
                    // Left edge of slot j: slot 0 ends at x + width, and each later slot sits one
                    // candle further left.
                    int xValue = x + width - candleWidth * (j + 1);

                    // Only slots that overlap the plot area are drawn.
                    if (xValue < w + x && xValue + candleWidth > x)
                    {
                        // Histogram bars grow from the zero level. A positive value fills from its
                        // own row down to zero, and a negative value fills from the zero row, (max
                        // - 0) / range * h + y, downward. A value of exactly 0 draws nothing.
                        if (item["HISTOGRAM"] != null && showHistogram)
                        {
                            float v = (float)item["HISTOGRAM"];
                            if (v > 0) {
                                FillRect(e.Graphics, brushHistogram, xValue + 1, (max - v) / range * h + y, candleWidth - 2, v / range * h);
                                // The outline is one pixel narrower and shorter than the fill so
                                // it stays inside the filled area.
                                DrawRect(e.Graphics, penHistogram, xValue + 1, (max - v) / range * h + y, candleWidth - 3, v / range * h - 1);
                            } else if (v < 0) {
                                FillRect(e.Graphics, brushHistogram, xValue + 1, (max) / range * h + y, candleWidth - 2, -v / range * h);
                                DrawRect(e.Graphics, penHistogram, xValue + 1, (max) / range * h + y, candleWidth - 3, -v / range * h - 1);
                            }
                        }

                        //MACD/SIGNAL
                        if (item["LINE"] != null && showLine)
                        {
                            // Because slots run right to left, each segment joins this candle's
                            // centre to the previous point, which is one candle to the right.
                            float currentLine = (float)item["LINE"];
                            if (float.IsNaN(prevLine) == false)
                            {
                                e.Graphics.DrawLine(penLine, xValue + candleWidth / 2, (max - currentLine) / range * h + y, xValue + +candleWidth + candleWidth / 2, (max - prevLine) / range * h + y);
                            }
                            // The last drawn value is kept even through slots without a LINE
                            // value, so the next drawn point links back to it.
                            prevLine = currentLine;
                        }

                        if (item["SIGNAL"] != null && showSignal)
                        {
                            // Same right-to-left segment joining as for the MACD line, applied to
                            // the signal values.
                            float currentSignal = (float)item["SIGNAL"];
                            if (float.IsNaN(prevSignal) == false)
                            {
                                e.Graphics.DrawLine(penSignal, xValue + candleWidth / 2, (max - currentSignal) / range * h + y, xValue + +candleWidth + candleWidth / 2, (max - prevSignal) / range * h + y);
                            }
                            prevSignal = currentSignal;
                        }
                    }
                }
            }
            #endregion

            // Drawings other than CrossLine are painted inside the clip, using the same geometry
            // and index offset as the series.
            foreach (DrawingComponentBase drawing in drawingList)
            {
                if (drawing is CrossLine) { continue; }
                drawing.OnPaint(e, x, y, width, h, range, max, candleWidth, parent.ChartScroll + parent.CountFuture);
            }

            // The clip is cleared before drawing CrossLine, so crosshairs can extend over the axis
            // areas. The legend is then drawn on top of everything.
            e.Graphics.ResetClip();

            foreach (DrawingComponentBase drawing in drawingList)
            {
                if(drawing is CrossLine)
                {
                    drawing.OnPaint(e, x, y, width, h, range, max, candleWidth, parent.ChartScroll + parent.CountFuture);
                }
            }
            OnPaintConfigPanel(e);
        }
        #endregion

        #region - OnPaintConfigPanel -
        /// <summary>
        /// Paint config panel
        /// </summary>
        /// <param name="e"> PaintEventArgs</param>
        /// <returns> Zone's height </returns>
        public override int OnPaintConfigPanel(PaintEventArgs e)
        {
            // Starts one row below the top and continues on the line where the base class left
            // off. The returned value is the horizontal position after the last label.
            int yOffet = 6;
            int width = base.OnPaintConfigPanel(e);
            SizeF sizeX = e.Graphics.MeasureString("x", parent.FontUse);
            // Width of the delete mark "x" that follows each label, plus one pixel of spacing.
            float stringXWidth = sizeX.Width + 1; // WIDTH for text "x"

            if (showLine)
            {
                SizeF sizeMACD = e.Graphics.MeasureString("MACD(" + countLine1 + "," + countLine2 + ")", parent.FontUse);
                // If the label and its "x" would pass the right margin, layout wraps to a new row
                // at the left padding. OnMouseClick repeats these exact steps, so both must change
                // together.
                if (width + (int)sizeMACD.Width + stringXWidth > Size.Width - parent.PaddingRight)
                {
                    width = parent.PaddingLeft + 5;
                    yOffet += parent.FontUse.Height + 3;
                }

                // Each label carries its period values and is drawn in the series colour, followed
                // by an "x" in the parent's delete brush.
                e.Graphics.DrawString("MACD(" + countLine1 + "," + countLine2 + ")", parent.FontUse, brushLine, width, yOffet);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, width + sizeMACD.Width + 1, yOffet);

                // Advances past the label, the "x" and a 5-pixel gap.
                width += (int)(sizeMACD.Width + stringXWidth + 5);
            }
            if (showSignal)
            {
                SizeF sizeSignal = e.Graphics.MeasureString("Signal(" + countSignal + ")", parent.FontUse);
                if (width + (int)sizeSignal.Width + stringXWidth > Size.Width - parent.PaddingRight)
                {
                    width = parent.PaddingLeft + 5;
                    yOffet += parent.FontUse.Height + 3;
                }

                e.Graphics.DrawString("Signal(" + countSignal + ")", parent.FontUse, brushSignal, width, yOffet);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, width + sizeSignal.Width + 1, yOffet);

                width += (int)(sizeSignal.Width + stringXWidth + 5);
            }
            if (showHistogram)
            {
                SizeF sizeHistogram = e.Graphics.MeasureString("Histogram", parent.FontUse);
                if (width + (int)sizeHistogram.Width + stringXWidth > Size.Width - parent.PaddingRight)
                {
                    width = parent.PaddingLeft + 5;
                    yOffet += parent.FontUse.Height + 3;
                }

                e.Graphics.DrawString("Histogram", parent.FontUse, brushHistogram, width, yOffet);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, width + sizeHistogram.Width + 1, yOffet);

                width += (int)(sizeHistogram.Width + stringXWidth + 5);
            }

            return width;
        }
        #endregion

        #region - OnMouseClick -
        /// <summary>
        /// Check event when user clicked on chart
        /// </summary>
        /// <param name="e">Mouse Event Arguments</param>
        /// <returns></returns>
        public override int OnMouseClick(MouseEventArgs e)
        {
            // Rebuilds the legend layout of OnPaintConfigPanel step for step, so the hit areas
            // line up with the drawn labels. Clicks are converted to coordinates relative to this
            // component.
            int yOffet = 6;
            int width = base.OnMouseClick(e);
            int x = e.X - Location.X;
            int y = e.Y - Location.Y;

            // A temporary Graphics from the parent is used only to measure text the same way
            // painting does. It is disposed before returning.
            Graphics g = parent.CreateGraphics();
            SizeF sizeX = g.MeasureString("x", parent.FontUse);
            float stringXWidth = sizeX.Width + 1;

            if (showLine)
            {
                SizeF sizeMACD = g.MeasureString("MACD(" + countLine1 + "," + countLine2 + ")", parent.FontUse);
                if (width + (int)sizeMACD.Width + stringXWidth > Size.Width - parent.PaddingRight)
                {
                    width = parent.PaddingLeft + 5;
                    yOffet += parent.FontUse.Height + 3;
                }

                // A click on the label text opens that series' settings dialog. Each row is
                // FontUse.Height + 3 pixels tall.
                if (x >= width && x < width + sizeMACD.Width && y >= yOffet && y < yOffet + parent.FontUse.Height + 3)
                {
                    OnShowLineSetting();
                }
                // A click on the "x" hides the series, then repaints and saves. Layout continues
                // with the width as it was before hiding, matching what is currently on screen.
                if (x >= width + sizeMACD.Width + 1 && x < width + sizeMACD.Width + stringXWidth && y >= yOffet && y < yOffet + parent.FontUse.Height + 3)
                {
                    showLine = false;
                    parent.Invalidate();
                    parent.Save();
                }

                // Advances exactly as the painted layout does, so the next label's hit area is
                // found correctly.
                width += (int)(sizeMACD.Width + stringXWidth + 5);
            }
            if (showSignal)
            {
                SizeF sizeSignal = g.MeasureString("Signal(" + countSignal + ")", parent.FontUse);
                if (width + (int)sizeSignal.Width + stringXWidth > Size.Width - parent.PaddingRight)
                {
                    width = parent.PaddingLeft + 5;
                    yOffet += parent.FontUse.Height + 3;
                }

                if (x >= width && x < width + sizeSignal.Width && y >= yOffet && y < yOffet + parent.FontUse.Height + 3)
                {
                    OnShowSignalSetting();
                }
                if (x >= width + sizeSignal.Width + 1 && x < width + sizeSignal.Width + stringXWidth && y >= yOffet && y < yOffet + parent.FontUse.Height + 3)
                {
                    showSignal = false;
                    parent.Invalidate();
                    parent.Save();
                }

                width += (int)(sizeSignal.Width + stringXWidth + 5);
            }
            if (showHistogram)
            {
                SizeF sizeHistogram = g.MeasureString("Histogram", parent.FontUse);
                if (width + (int)sizeHistogram.Width + stringXWidth > Size.Width - parent.PaddingRight)
                {
                    width = parent.PaddingLeft + 5;
                    yOffet += parent.FontUse.Height + 3;
                }

                if (x >= width && x < width + sizeHistogram.Width && y >= yOffet && y < yOffet + parent.FontUse.Height + 3)
                {
                    OnShowHistogramSetting();
                }
                if (x >= width + sizeHistogram.Width + 1 && x < width + sizeHistogram.Width + stringXWidth && y >= yOffet && y < yOffet + parent.FontUse.Height + 3)
                {
                    showHistogram = false;
                    parent.Invalidate();
                    parent.Save();
                }


                width += (int)(sizeHistogram.Width + stringXWidth + 5);
            }
            g.Dispose();
            return width;
        }
        #endregion

        #region - OnShowConfig -
        /// <summary>
        ///  Show Indicator's setting dialog
        /// </summary>
        protected override void OnShowConfig()
        {
            // The three entries are always added in this order, because OnApplyConfigData reads
            // them back by position 0, 1 and 2.
            JArray data = new JArray();
            data.Add(MakeConfigList("MACD", showLine));
            data.Add(MakeConfigList("Signal", showSignal));
            data.Add(MakeConfigList("Histogram", showHistogram));

            ObjectListDialog d = new ObjectListDialog(data);
            d.Delegate = this;

            // Visibility changes only on OK. The dialog is disposed whatever the result.
            if(d.ShowDialog() == DialogResult.OK)
            {
                OnApplyConfigData(d.getData());
            }
            d.Dispose();
        }

        /// <summary>
        /// Applied setting data
        /// </summary>
        /// <param name="data">Object</param>
        public void OnApplyConfigData(JArray data)
        {
            // Reads "show" from each entry by position: MACD, then Signal, then Histogram, as
            // built in OnShowConfig.
            showLine = (bool)data[0]["show"];
            showSignal = (bool)data[1]["show"];
            showHistogram = (bool)data[2]["show"];

            parent.Invalidate();
            parent.Save();
        }
        #endregion

        #region - ShowIndicator -
        /// <summary>
        /// Show indicator when click button on configure zone
        /// </summary>
        /// <param name="indicator">Indicator Name</param>
        public override void ShowIndicator(string indicator)
        {
            // Only turns series on, never off. "Main" enables the MACD and signal lines,
            // "Histogram" enables the bars, and any other name is ignored.
            if ("Main".Equals(indicator)) {
                showLine = true;
                showSignal = true;
                return;
            }
            if ("Histogram".Equals(indicator))
            {
                showHistogram = true;
                return;
            }
        }
        #endregion

        #region - OnShowHistogramSetting -
        /// <summary>
        /// Open Histogram's setting dialog
        /// </summary>
        private void OnShowHistogramSetting()
        {
            // Fills the dialog with defaults that match the field initialisers and with the
            // current pen and brush settings.
            BarSettingDialog d = new BarSettingDialog();
            d.Delegate = this;

            // default config
            d.DefaultColor = Color.RoyalBlue;
            d.DefaultType = System.Drawing.Drawing2D.DashStyle.Solid;
            d.DefaultTickness = 1;
            d.DefaultFill = Color.CornflowerBlue;

            // curretn config
            d.Color = penHistogram.Color;
            d.Type = penHistogram.DashStyle;
            // Pen width is truncated to a whole number for the dialog, so a width of 1.5 is shown
            // as 1.
            d.Tickness = (int)penHistogram.Width;
            d.Fill = brushHistogram.Color;

            d.ApplyDisable();

            if (d.ShowDialog() == DialogResult.OK)
            {
                OnApplyBarSetting(d);
            }
            d.Dispose();
        }

        /// <summary>
        /// Applied Histogram's setting
        /// </summary>
        /// <param name="dialog">BarSettingDialog Instance</param>
        public void OnApplyBarSetting(BarSettingDialog dialog)
        {
            // Changes are applied to the existing pen and brush objects, so all later drawing uses
            // them.
            penHistogram.Color = dialog.Color;
            penHistogram.DashStyle = dialog.Type;
            penHistogram.Width = dialog.Tickness;

            brushHistogram.Color = dialog.Fill;

            parent.Invalidate();
            parent.Save();
        }
        #endregion

        #region - OnShowLineSetting -
        /// <summary>
        /// Open Line's setting dialog
        /// </summary>
        private void OnShowLineSetting()
        {
            // Tag 1 tells OnApplyLineSetting that this dialog edits the MACD line, not the signal.
            LineSettingDialog d = new LineSettingDialog();
            d.Tag = 1;
            d.Delegate = this;

            // default config
            d.DefaultColor = Color.RoyalBlue;
            d.DefaultType = System.Drawing.Drawing2D.DashStyle.Solid;
            d.DefaultTickness = 1;
            d.DefaultFill = Color.Black;
            d.DefaultValue1 = 12;
            d.DefaultValue2 = 26;

            // curretn config
            d.Color = penLine.Color;
            d.Type = penLine.DashStyle;
            d.Tickness = (int)penLine.Width;
            d.Fill = Color.Black;
            // The two periods go into Value1 and Value2. Fill is fixed to black here and is not
            // read back when settings are applied.
            d.Value1 = countLine1;
            d.Value2 = countLine2;

            d.ApplyDisable();

            if (d.ShowDialog() == DialogResult.OK)
            {
                OnApplyLineSetting(d);
            }
            d.Dispose();
        }

        /// <summary>
        /// Open Signal's setting dialog
        /// </summary>
        private void OnShowSignalSetting()
        {
            LineSettingDialog d = new LineSettingDialog();
            // Tag 2 marks the signal dialog. Only Value1 is used here, and it carries countSignal.
            d.Tag = 2;
            d.Delegate = this;

            // default config
            d.DefaultColor = Color.Magenta;
            d.DefaultType = System.Drawing.Drawing2D.DashStyle.Solid;
            d.DefaultTickness = 1;
            d.DefaultFill = Color.Black;
            d.DefaultValue1 = 9;

            // curretn config
            d.Color = penSignal.Color;
            d.Type = penSignal.DashStyle;
            d.Tickness = (int)penSignal.Width;
            d.Fill = Color.Black;
            d.Value1 = countSignal;

            d.ApplyDisable();

            if (d.ShowDialog() == DialogResult.OK)
            {
                OnApplyLineSetting(d);
            }
            d.Dispose();
        }

        /// <summary>
        /// Applied Setting
        /// </summary>
        /// <param name="dialog">LineSettingDialog Instance</param>
        public void OnApplyLineSetting(LineSettingDialog dialog)
        {
            // The Tag set by the opening method picks which pen, brush and periods are updated.
            // Any other tag changes nothing, but the chart is still repainted and saved.
            switch ((int)dialog.Tag)
            {
                case 1:
                    // The brush takes the pen colour too, so the legend label keeps the line
                    // colour.
                    penLine.Color =  brushLine.Color = dialog.Color;
                    penLine.DashStyle = dialog.Type;
                    penLine.Width = dialog.Tickness;
                    // Values are recomputed from parent.Items only when a period actually changed.
                    // Colour or style edits alone skip the recalculation.
                    if (countLine1 != dialog.Value1 || countLine2 != dialog.Value2)
                    {
                        countLine1 = dialog.Value1;
                        countLine2 = dialog.Value2;
                        Set(parent.Items);
                    }
                    break;
                case 2:
                    penSignal.Color = brushSignal.Color = dialog.Color;
                    penSignal.DashStyle = dialog.Type;
                    penSignal.Width = dialog.Tickness;
                    // A new signal period reruns the whole Set, including the MACD line, because
                    // Set rebuilds every value.
                    if(countSignal != dialog.Value1)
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

        #region - MakeCrossLineData -
        /// <summary>
        /// Get Cross Line's data when cross line is showed
        /// </summary>
        /// <param name="index">Item's index</param>
        /// <returns>Datas</returns>
        public override string MakeCrossLineData(int index)
        {
            // Builds one "name<TAB>value" line for each visible series that has a value at this
            // index, with three decimals. Returns an empty string for an index outside the range.
            string text = "";
            if (index >= 0 && index < items.Count)
            {
                if (items[index]["LINE"] != null && showLine)
                {
                    float v = (float)items[index]["LINE"];
                    // The oldest MACD item has no SIGNAL or HISTOGRAM value, so at that index only
                    // the MACD row appears.
                    text += "MACD" + "\t" + v.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
                if (items[index]["SIGNAL"] != null && showSignal)
                {
                    float v = (float)items[index]["SIGNAL"];
                    text += ("Signal" + "\t" + v.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n");
                }
                if (items[index]["HISTOGRAM"] != null && showHistogram)
                {
                    float v = (float)items[index]["HISTOGRAM"];
                    text += ("Histogram" + "\t" + v.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n");
                }
            }
            return text;
        }
        #endregion

        #region - Set -
        /// <summary>
        /// Set data
        /// </summary>
        /// <param name="items">Data's array</param>
        public override void Set(List<JObject> items)
        {
            // The parameter items is the parent's price list and this.items is the component's
            // output. Both are indexed with 0 as the newest candle, since index 0 is drawn at the
            // right edge.
            this.items.Clear();
            float avg1 = 0;
            float avg2 = 0;
            // EMA smoothing factors 2 / (period + 1). With the default periods, n1 = 2/13 ≈ 0.154
            // and n2 = 2/27 ≈ 0.074.
            float n1 = 2.0f / (countLine1 + 1);
            float n2 = 2.0f / (countLine2 + 1);
            // No output is produced until the longer period's worth of prices has been processed.
            int minIndex = Math.Max(countLine1, countLine2);
            // Walks from the oldest price to the newest so each EMA builds on the one before it.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                float line, line2;
                // The oldest price seeds both averages. Every later step applies ema = n * (price
                // - previous ema) + previous ema.
                line = line2 = (float)items[i]["last"];
                if (i < items.Count - 1)
                {
                    line = n1 * (line - avg1) + avg1;
                    line2 = n2 * (line2 - avg2) + avg2;
                }

                // An output item is produced once minIndex prices have been used. With 100 prices
                // and minIndex 26, i = 74 is the 26th price, so 75 items are made for indices 74
                // to 0. With fewer than minIndex prices the list stays empty.
                if(i < items.Count - minIndex + 1)
                {
                    JObject item = new JObject();
                    item["LINE"] = line - line2;
                    // Inserting at the front keeps this.items newest-first, so its index k matches
                    // parent index k.
                    this.items.Insert(0, item);
                }

                // The current EMAs are carried forward for every price, including those before
                // output starts.
                avg1 = line;
                avg2 = line2;
            }

            // Second pass, also oldest to newest: the signal line is an EMA of the MACD line with
            // factor 2 / (countSignal + 1), which is 0.2 for 9.
            float avgSignal = 0;
            float n3 = 2.0f / (countSignal + 1);
            for (int i = this.items.Count - 1; i >= 0; i--)
            {
                float macd = (float)this.items[i]["LINE"];
                float signal = macd;
                // The oldest MACD value only seeds the signal average and gets no SIGNAL or
                // HISTOGRAM of its own.
                if(i < this.items.Count - 1)
                {
                    signal = n3 * (macd - avgSignal) + avgSignal;

                    // The histogram is the MACD line minus its signal. For example, MACD 0.5 with
                    // signal 0.3 gives a bar of 0.2.
                    this.items[i]["SIGNAL"] = signal;
                    this.items[i]["HISTOGRAM"] = macd - signal;
                }
                // The seed or the new signal value becomes the previous average for the next,
                // newer item.
                avgSignal = signal;
            }
        }

        /// <summary>
        /// Does nothing for this indicator
        /// </summary>
        /// <param name="items"></param>
        public override void AddFirst(List<JObject> items) { }

        /// <summary>
        /// Does nothing for this indicator
        /// </summary>
        /// <param name="items"></param>
        public override void AddLast(List<JObject> items) { }

        /// <summary>
        /// Does nothing for this indicator
        /// </summary>
        /// <param name="item"></param>
        public override void AddFirst(JObject item) { }

        /// <summary>
        /// Does nothing for this indicator
        /// </summary>
        /// <param name="item"></param>
        public override void AddLast(JObject item) { }
        #endregion

        #region - CalcMinMax -
        /// <summary>
        /// Calculate min, max value by candle stick to paint
        /// </summary>
        private void CalcMinMax()
        {
            // Walks the slots of OnPaint to find the extreme values among the visible, enabled
            // series. The slot test here uses PaddingLeft without PaddingPrev.
            int candleWidth = parent.CandleWidth;
            int w = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;

            // Extremes start at opposite limits so the first value replaces both.
            float max = float.MinValue;
            float min = float.MaxValue;
            // If no visible value is found, the fields max, min, unit, unitMax and unitMin keep
            // their values from the last paint.
            bool hasValue = false;

            int count = parent.Items.Count + parent.CountFuture;
            int width = Math.Min(w, parent.CandleWidth * count);

            for (int j = 0; j < Math.Ceiling((float)width / (float)parent.CandleWidth); j++)
            {
                int index = j - parent.ChartScroll - parent.CountFuture;
                if (index >= 0 && index < items.Count)
                {
                    JObject item = items[index];
                    int xValue = parent.PaddingLeft + w - candleWidth * (j + 1);
                    if (xValue < w + parent.PaddingLeft && xValue + candleWidth > parent.PaddingLeft)
                    {
                        if (item["LINE"] != null && showLine)
                        {
                            float v = (float)item["LINE"];
                            max = Math.Max(v, max);
                            min = Math.Min(v, min);
                            hasValue = true;
                        }
                        if (item["SIGNAL"] != null && showSignal)
                        {
                            float v = (float)item["SIGNAL"];
                            max = Math.Max(v, max);
                            min = Math.Min(v, min);
                            hasValue = true;
                        }
                        if (item["HISTOGRAM"] != null && showHistogram)
                        {
                            float v = (float)item["HISTOGRAM"];
                            max = Math.Max(v, max);
                            min = Math.Min(v, min);
                            hasValue = true;
                        }
                    }
                }
            }
            // Everything below builds a readable scale. A flat range is widened to include zero,
            // or to 0..50 when every value is zero. A power-of-ten step is chosen, padding is
            // added, and the step is doubled until few enough grid lines remain.
            if (hasValue)
            {
                float range = max - min;
                // Flat series: all values of 3 give a range of 0..3, all values of -2 give -2..0,
                // and all zeros give 0..50.
                if(range == 0)
                {
                    if(max > 0)
                    {
                        min = 0;
                    }
                    else if(max < 0)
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

                // Multiplying and then dividing by ten finds a power-of-ten unit such that range /
                // unit falls in (5, 50]. A range of 1.2 goes to 120 with initial 100, then to 12
                // with scale 10, so unit = 10 / 100 = 0.1.
                float initial = 1;
                while (range < 50)
                {
                    initial *= 10;
                    range *= 10;
                }

                float scale = 1;
                while (range > 50)
                {
                    scale *= 10;
                    range /= 10;
                }

                unit = scale;
                unit /= initial;

                // Adds 5% of the range above and below so extremes do not touch the panel edges.
                // Range 1.2 on 0.8..-0.4 becomes 0.86..-0.46.
                float padding = Math.Abs((max - min) * 0.05f);

                max += padding;
                min -= padding;
                // Grid ends are rounded inward to multiples of unit. With unit 0.1 that gives 0.8
                // and -0.4.
                unitMax = (float)Math.Floor(max / unit) * unit;
                unitMin = (float)Math.Ceiling(min / unit) * unit;

                int tick = (int)((unitMax - unitMin) / unit);
                // At most 5 grid steps on a big panel and 3 otherwise. The unit doubles until that
                // holds: 0.1 gives about 12 steps, 0.2 about 6 and 0.4 about 3.
                int tickMax = IsBig ? 5 : 3;
                while (tick > tickMax)
                {
                    unit *= 2;
                    tick = (int)((unitMax - unitMin) / unit);
                }

                // When the scale spans zero, the ends are rounded again to the final unit so that
                // stepping down from unitMax lands on 0. With unit 0.4, 0.86 and -0.46 give 0.8
                // and -0.4.
                if (unitMax > 0 && unitMin < 0)
                {
                    unitMax = (float)Math.Floor(max / unit) * unit;
                    unitMin = (float)Math.Ceiling(min / unit) * unit;
                }

                // The padded extremes are stored for OnPaint's value-to-pixel mapping.
                this.max = max;
                this.min = min;
            }
        }
        #endregion

        #region - Load -
        /// <summary>
        /// Load chart's setting when chart created or called by user
        /// </summary>
        /// <param name="data">Object</param>
        public override void Load(JObject data)
        {
            // Reads the keys written by Save. Any missing key or bad cast stops loading silently,
            // so settings read before the failure stay applied and the rest keep their current
            // values.
            try{
                JObject line = (JObject)data["line"];
                showLine = (bool)line["show"];
                countLine1 = (int)line["count1"];
                countLine2 = (int)line["count2"];
                // Colours come back through Color.FromName from the Name stored by Save. Style is
                // the DashStyle enum stored as an int.
                penLine.Color = Color.FromName((string)line["color"]);
                penLine.DashStyle = (System.Drawing.Drawing2D.DashStyle)(int)line["style"];
                penLine.Width = (int)line["tickness"];
                brushLine.Color = penLine.Color;

                JObject signal = (JObject)data["signal"];
                showSignal = (bool)signal["show"];
                countSignal = (int)signal["count"];
                penSignal.Color = Color.FromName((string)signal["color"]);
                penSignal.DashStyle = (System.Drawing.Drawing2D.DashStyle)(int)signal["style"];
                penSignal.Width = (int)signal["tickness"];
                brushSignal.Color = penSignal.Color;

                JObject histogram = (JObject)data["histogram"];
                showHistogram = (bool)histogram["show"];
                penHistogram.Color = Color.FromName((string)histogram["color"]);
                penHistogram.DashStyle = (System.Drawing.Drawing2D.DashStyle)(int)histogram["style"];
                penHistogram.Width = (int)histogram["tickness"];
                // The histogram fill is stored separately from its pen colour, while line and
                // signal brushes simply copy their pen colours.
                brushHistogram.Color = Color.FromName((string)histogram["fill"]);
            } catch (Exception) { }
        }
        #endregion

        #region - Save -
        /// <summary>
        /// Save chart data when user changed chart settings or events from Chart triggered.
        /// </summary>
        /// <returns>Object</returns>
        public override JObject Save()
        {
            // Adds the line, signal and histogram settings to whatever the base class saves. Key
            // names must match those read in Load.
            JObject data = base.Save();

            JObject line = new JObject();
            line["show"] = showLine;
            line["count1"] = countLine1;
            line["count2"] = countLine2;
            // Pen width is saved as a whole number, so fractional widths are truncated.
            line["color"] = penLine.Color.Name;
            line["style"] = (int)penLine.DashStyle;
            line["tickness"] = (int)penLine.Width;
            data["line"] = line;

            JObject signal = new JObject();
            signal["show"] = showSignal;
            signal["count"] = countSignal;
            signal["color"] = penSignal.Color.Name;
            signal["style"] = (int)penSignal.DashStyle;
            signal["tickness"] = (int)penSignal.Width;
            data["signal"] = signal;

            JObject histogram = new JObject();
            histogram["show"] = showHistogram;
            histogram["color"] = penHistogram.Color.Name;
            histogram["style"] = (int)penHistogram.DashStyle;
            histogram["tickness"] = (int)penHistogram.Width;
            histogram["fill"] = brushHistogram.Color.Name;
            data["histogram"] = histogram;

            return data;
        }
        #endregion

        #region - GetObjects -
        /// <summary>
        /// Get object to show config panel
        /// </summary>
        /// <returns>Objects</returns>
        public override JArray GetObjects()
        {
            // Lists only the visible series, each with its display name and the item key that
            // holds its values.
            JArray ar = new JArray();

            if (showLine) { ar.Add(MakeObjectItem("MACD", "LINE")); }
            if (showSignal) { ar.Add(MakeObjectItem("Signal", "SIGNAL")); }
            if (showHistogram) { ar.Add(MakeObjectItem("Histogram", "HISTOGRAM")); }

            return ar;
        }
        #endregion

        #region - UseFloatPoint -
        /// <summary>
        /// Indicate that show value format 0.000 or #,##0  
        /// </summary>
        public override bool UseFloatPoint
        {
            // Any assignment stores true, whatever value is given.
            set { useFloatPoint = true; }
            get { return useFloatPoint; }
        }
        #endregion
    }
    #endregion
}
