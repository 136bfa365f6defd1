/*
 * Computes and draws a directional-movement indicator panel. Set turns the parent chart's candles
 * (newest at index 0) into per-bar LINE, PLUS and MINUS values stored in items. OnPaint draws
 * those values as three polylines over a grid whose scale CalcMinMax derives from the visible
 * values. The legend row drawn by OnPaintConfigPanel is also a click target: OnMouseClick repeats
 * the same layout to open a per-series LineSettingDialog or to hide a series. Pens, brushes,
 * periods and visibility flags are shared state; dialogs and Load write them, painting reads them,
 * Save persists them, and changing a period reruns Set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TellaVio.Dialog;

namespace TellaVio.Component
{
    /// <summary>
    /// Each bar object in items holds three keys, LINE, PLUS and MINUS, and Set always writes all
    /// of them. The show flags decide only whether a key is drawn, counted in the scale, printed in
    /// crosshair text and listed by GetObjects.
    /// </summary>
    public class ADX : ChartComponentBase, ObjectListDialogDelegate, LineSettingDialogDelegate
    {
        /// <summary>
        /// Pens draw the series lines and the matching brushes draw the legend labels. Every colour
        /// change in OnApplyLineSetting and Load sets both, so a label always shows its line's
        /// colour.
        /// </summary>
        private Pen penLine = new Pen(Color.RoyalBlue);
        private Pen penPlus = new Pen(Color.Crimson);
        private Pen penMinus = new Pen(Color.SeaGreen);
        private SolidBrush brushLine = new SolidBrush(Color.RoyalBlue);
        private SolidBrush brushPlus = new SolidBrush(Color.Crimson);
        private SolidBrush brushMinus = new SolidBrush(Color.SeaGreen);
        /// <summary>
        /// Periods in bars: countLine is the window summed for LINE, while countPolus and
        /// countMinus are the windows DirectionalIndex sums for PLUS and MINUS. All three appear in
        /// the legend labels, and changing one through the dialog reruns Set.
        /// </summary>
        private int countLine = 14;
        private int countPolus = 14;
        private int countMinus = 14;
        /// <summary>
        /// Visibility flags. False hides a series from painting, scaling, legend, crosshair text
        /// and GetObjects without removing its values from items.
        /// </summary>
        private bool showLine = true;
        private bool showPlus = true;
        private bool showMinus = true;

        public ADX(StockChart parent)
            : base(parent)
        {
        }

        public ADX(StockChart parent, string indicator)
            : base(parent, indicator)
        {
        }

        /// <summary>
        /// Releases the six GDI+ objects before the base cleanup. Setting each field to null lets a
        /// repeated call with disposing true skip what is already released.
        /// </summary>
        public new void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (penLine != null)
                {
                    penLine.Dispose();
                    penLine = null;
                }
                if (penPlus != null)
                {
                    penPlus.Dispose();
                    penPlus = null;
                }
                if (penMinus != null)
                {
                    penMinus.Dispose();
                    penMinus = null;
                }
                if (brushLine != null)
                {
                    brushLine.Dispose();
                    brushLine = null;
                }
                if (brushPlus != null)
                {
                    brushPlus.Dispose();
                    brushPlus = null;
                }
                if (brushMinus != null)
                {
                    brushMinus.Dispose();
                    brushMinus = null;
                }
            }
            base.Dispose(disposing);
        }

        public override void OnPaint(PaintEventArgs e)
        {
            // CalcMinMax must run first, because it sets Max, Min, Unit, UnitMax and UnitMin, and
            // every y position below is computed from them.
            CalcMinMax();

            // gep is the value span mapped onto the plot height. A zero span is replaced by 1 so
            // the y formula never divides by zero.
            float gep = Max - Min;
            if (gep == 0)
            {
                gep = 1;
            }
            int top = PaddingTop;
            int left = parent.PaddingLeft;
            // Plot width leaves out both side paddings and PaddingFuture. The future area is added
            // back wherever grid lines and clipping should reach past the last bar.
            int widthArea = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            int heightArea = Size.Height - PaddingBottom - PaddingTop;
            // Walks grid values from UnitMax down to UnitMin in steps of Unit. Each value gets a
            // label on both sides, short ticks at the axes and a horizontal guide across the plot
            // and future area.
            float cur = UnitMax;
            while (cur >= UnitMin)
            {
                float curp = cur;
                string add = "";
                // Large labels are shortened by a suffix: 2.5e12 is divided by 1e9 and shows as
                // 2,500G, 3e9 shows as 3,000M and 1.5e6 as 1,500K. Values below a million print in
                // full.
                if (Math.Abs(curp) >= 1000000000000)
                {
                    curp /= 1000000000;
                    add = "G";
                }
                else if (Math.Abs(curp) >= 1000000000)
                {
                    curp /= 1000000;
                    add = "M";
                }
                else if (Math.Abs(curp) >= 1000000)
                {
                    curp /= 1000;
                    add = "K";
                }
                // Steps below 1 get three decimals so neighbouring labels stay distinct; larger
                // steps print whole numbers. Formatting follows the current culture.
                string curstr = (Unit < 1 ? curp.ToString("#,##0.000") : curp.ToString("#,##0")) + add;
                // Maps a value to pixels with Max at the top. With Max 60, Min 0, heightArea 100
                // and top 10, the value 30 lands at y 60.
                float y = (Max - cur) / gep * heightArea + top;
                SizeF size = e.Graphics.MeasureString(curstr, parent.FontUse);
                e.Graphics.DrawString(curstr, parent.FontUse, parent.TextBrush, left - (Small ? 4 : 8) - size.Width, y - size.Height / 2 + 1);
                e.Graphics.DrawLine(parent.PenLine, left - 6, y, left, y);
                // A grid value of exactly 0 is drawn with PenZeroLine instead of the dashed pen,
                // so the zero level stands out.
                if (cur == 0)
                {
                    e.Graphics.DrawLine(parent.PenZeroLine, left, y, widthArea + left + parent.PaddingFuture, y);
                }
                else
                {
                    e.Graphics.DrawLine(parent.PenDashLine, left, y, widthArea + left + parent.PaddingFuture, y);
                }
                e.Graphics.DrawLine(parent.PenLine, widthArea + left + parent.PaddingFuture, y, widthArea + left + parent.PaddingFuture + 5, y);
                e.Graphics.DrawString(curstr, parent.FontUse, parent.TextBrush, widthArea + left + parent.PaddingFuture + (Small ? 6 : 10), y - size.Height / 2 + 1);
                cur -= Unit;
            }
            // Bottom border on the last pixel row. A top border three pixels down is added only
            // when IsTop is false.
            e.Graphics.DrawLine(parent.PenLine, left, Size.Height - 1, widthArea + left + parent.PaddingFuture, Size.Height - 1);
            if (!IsTop)
            {
                e.Graphics.DrawLine(parent.PenLine, left, 3, widthArea + left + parent.PaddingFuture, 3);
            }

            // From here x starts after PaddingPrev. The clip keeps series segments and ordinary
            // drawings out of the axis-label margins.
            left = parent.PaddingLeft + parent.PaddingPrev;
            e.Graphics.SetClip(new Rectangle(left, 0, widthArea + parent.PaddingFuture, Size.Height));

            int last = parent.ChartScroll + parent.CountFuture;
            int size2 = parent.CandleWidth;
            int max = parent.Items.Count + parent.CountFuture;
            // vw is the width actually occupied by bar slots: the full plot width, or less when
            // all candles plus the future slots fit.
            int vw = Math.Min(widthArea, parent.CandleWidth * max);

            float lastLine = float.NaN;
            float lastPlus = float.NaN;
            float lastMinus = float.NaN;

            // Slot i counts leftward from the right edge of vw, and index shifts it by the scroll
            // and the future slots. With ChartScroll 0 and CountFuture 2, slot 2 shows items[0],
            // the newest bar, and slots 0 and 1 stay empty.
            for (int i = 0; i < (int)Math.Ceiling((float)vw / (float)parent.CandleWidth); i++)
            {
                int index = i - parent.ChartScroll - parent.CountFuture;
                if (index >= 0 && index < items.Count)
                {
                    JObject candle = items[index];
                    // ls is the slot's left x. The test keeps only slots that overlap the plot
                    // horizontally.
                    int ls = left + vw - size2 * (i + 1);
                    if (ls < left + widthArea && ls + size2 > left)
                    {
                        if (candle["LINE"] != null && showLine)
                        {
                            float curLine = (float)candle["LINE"];
                            // Each segment runs from this bar's centre to the centre one slot to
                            // the right, where the previously drawn, newer point sits. NaN means
                            // no newer point exists yet, so the rightmost visible point starts the
                            // line without drawing.
                            if (!float.IsNaN(lastLine))
                            {
                                e.Graphics.DrawLine(penLine, ls + size2 / 2, (Max - curLine) / gep * heightArea + top, ls + size2 + size2 / 2, (Max - lastLine) / gep * heightArea + top);
                            }
                            lastLine = curLine;
                        }
                        if (candle["PLUS"] != null && showPlus)
                        {
                            float curPlus = (float)candle["PLUS"];
                            if (!float.IsNaN(lastPlus))
                            {
                                e.Graphics.DrawLine(penPlus, ls + size2 / 2, (Max - curPlus) / gep * heightArea + top, ls + size2 + size2 / 2, (Max - lastPlus) / gep * heightArea + top);
                            }
                            lastPlus = curPlus;
                        }
                        if (candle["MINUS"] != null && showMinus)
                        {
                            float curMinus = (float)candle["MINUS"];
                            if (!float.IsNaN(lastMinus))
                            {
                                e.Graphics.DrawLine(penMinus, ls + size2 / 2, (Max - curMinus) / gep * heightArea + top, ls + size2 + size2 / 2, (Max - lastMinus) / gep * heightArea + top);
                            }
                            lastMinus = curMinus;
                        }
                    }
                    last++;
                }
            }
            // Drawings other than the crosshair get the same geometry and scale as the series and
            // stay clipped. The crosshair is painted after ResetClip, so it is not cut at the plot
            // edges.
            foreach (Drawing.DrawingComponentBase line in drawingList)
            {
                if (!(line is Drawing.CrossLine))
                {
                    line.OnPaint(e, left, top, vw, heightArea, gep, Max, size2, parent.ChartScroll + parent.CountFuture);
                }
            }

            e.Graphics.ResetClip();

            foreach (Drawing.DrawingComponentBase line in drawingList)
            {
                if (line is Drawing.CrossLine)
                {
                    line.OnPaint(e, left, top, vw, heightArea, gep, Max, size2, parent.ChartScroll + parent.CountFuture);
                }
            }

            // The legend is painted last so it lies over the series and drawings.
            OnPaintConfigPanel(e);
        }

        /// <summary>
        /// Places one entry per visible series after whatever the base legend drew: the label in
        /// the series colour, then an 'x' in DeleteBrush. An entry whose label plus 'x' would pass
        /// Size.Width - PaddingRight wraps to PaddingLeft + 5 on a new row, font height plus 3
        /// lower. Returns the x after the last entry. OnMouseClick repeats this layout step by step
        /// to place its hit boxes, so any change must be made in both.
        /// </summary>
        public override int OnPaintConfigPanel(PaintEventArgs e)
        {
            int y = 6;
            int left = base.OnPaintConfigPanel(e);
            SizeF size;
            size = e.Graphics.MeasureString("x", parent.FontUse);
            // width is the 'x' glyph plus its one-pixel gap after the label.
            float width = size.Width + 1;
            if (showLine)
            {
                size = e.Graphics.MeasureString("ADX(" + countLine + ")", parent.FontUse);
                if (left + size.Width + width > Size.Width - parent.PaddingRight)
                {
                    left = parent.PaddingLeft + 5;
                    y += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("ADX(" + countLine + ")", parent.FontUse, brushLine, left, y);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, left + size.Width + 1, y);
                // Advances past the label, the 'x' and a 5-pixel gap, truncated to whole pixels.
                left += (int)(size.Width + width + 5);
            }
            if (showPlus)
            {
                size = e.Graphics.MeasureString("+DI(" + countPolus + ")", parent.FontUse);
                if (left + size.Width + width > Size.Width - parent.PaddingRight)
                {
                    left = parent.PaddingLeft + 5;
                    y += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("+DI(" + countPolus + ")", parent.FontUse, brushPlus, left, y);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, left + size.Width + 1, y);
                left += (int)(size.Width + width + 5);
            }
            if (showMinus)
            {
                size = e.Graphics.MeasureString("-DI(" + countMinus + ")", parent.FontUse);
                if (left + size.Width + width > Size.Width - parent.PaddingRight)
                {
                    left = parent.PaddingLeft + 5;
                    y += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("-DI(" + countMinus + ")", parent.FontUse, brushMinus, left, y);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, left + size.Width + 1, y);
                left += (int)(size.Width + width + 5);
            }
            return left;
        }

        /// <summary>
        /// Mirrors OnPaintConfigPanel to find which legend entry was clicked. A click on a label
        /// opens that series' LineSettingDialog; a click on its 'x' hides the series, repaints and
        /// saves. Clicks elsewhere change nothing here, and the return value is the x after the
        /// last entry, as in painting.
        /// </summary>
        public override int OnMouseClick(MouseEventArgs e)
        {
            int y = 6;
            int left = base.OnMouseClick(e);
            // Mouse positions are in parent coordinates. Subtracting Location converts them to
            // this panel's coordinates, which the legend is laid out in.
            int x = e.X - Location.X;
            int ey = e.Y - Location.Y;
            // This Graphics serves only to measure text exactly as painting does, and it is
            // disposed before returning.
            Graphics g = parent.CreateGraphics();

            SizeF size;
            size = g.MeasureString("x", parent.FontUse);
            float width = size.Width + 1;
            if (showLine)
            {
                size = g.MeasureString("ADX(" + countLine + ")", parent.FontUse);
                if (left + size.Width + width > Size.Width - parent.PaddingRight)
                {
                    left = parent.PaddingLeft + 5;
                    y += parent.FontUse.Height + 3;
                }
                // Label hit box: the measured label width by one row, which is font height plus 3.
                if (x >= left && x < left + size.Width && ey >= y && ey < y + parent.FontUse.Height + 3)
                {
                    OnShowLineSetting();
                }
                // Delete hit box: starts one pixel after the label and spans the 'x' width.
                if (x >= left + size.Width + 1 && x < left + size.Width + width && ey >= y && ey < y + parent.FontUse.Height + 3)
                {
                    // Only the flag changes and the values remain in items. OnShowConfig or
                    // ShowIndicator can show the series again.
                    showLine = false;
                    parent.Invalidate();
                    parent.Save();
                }
                left += (int)(size.Width + width + 5);
            }
            if (showPlus)
            {
                size = g.MeasureString("+DI(" + countPolus + ")", parent.FontUse);
                if (left + size.Width + width > Size.Width - parent.PaddingRight)
                {
                    left = parent.PaddingLeft + 5;
                    y += parent.FontUse.Height + 3;
                }
                if (x >= left && x < left + size.Width && ey >= y && ey < y + parent.FontUse.Height + 3)
                {
                    OnShowPlusSetting();
                }
                if (x >= left + size.Width + 1 && x < left + size.Width + width && ey >= y && ey < y + parent.FontUse.Height + 3)
                {
                    showPlus = false;
                    parent.Invalidate();
                    parent.Save();
                }

                left += (int)(size.Width + width + 5);
            }
            if (showMinus)
            {
                size = g.MeasureString("-DI(" + countMinus + ")", parent.FontUse);
                if (left + size.Width + width > Size.Width - parent.PaddingRight)
                {
                    left = parent.PaddingLeft + 5;
                    y += parent.FontUse.Height + 3;
                }
                if (x >= left && x < left + size.Width && ey >= y && ey < y + parent.FontUse.Height + 3)
                {
                    OnShowMinusSetting();
                }
                if (x >= left + size.Width + 1 && x < left + size.Width + width && ey >= y && ey < y + parent.FontUse.Height + 3)
                {
                    showMinus = false; 
                    parent.Invalidate();
                    parent.Save();
                }
                left += (int)(size.Width + width + 5);
            }
            g.Dispose();
            return left;
        }

        /// <summary>
        /// Lists the three series as toggles in the fixed order ADX, +DI, -DI. OnApplyConfigData
        /// reads the edited array back by positions 0, 1 and 2, so both must keep that order.
        /// </summary>
        protected override void OnShowConfig()
        {
            JArray datas = new JArray();
            datas.Add(MakeConfigList("ADX(" + countLine + ")", showLine));
            datas.Add(MakeConfigList("+DI(" + countPolus + ")", showPlus));
            datas.Add(MakeConfigList("-DI(" + countMinus + ")", showMinus));
            ObjectListDialog dlg = new ObjectListDialog(datas);
            dlg.Delegate = this;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                OnApplyConfigData(dlg.getData());
            }
            dlg.Dispose();
        }

        /// <summary>
        /// Needs at least three entries, each holding a boolean 'show'. A shorter array or a
        /// missing value makes the index or cast throw.
        /// </summary>
        public void OnApplyConfigData(JArray data)
        {
            showLine = (bool)data[0]["show"];
            showPlus = (bool)data[1]["show"];
            showMinus = (bool)data[2]["show"];
            parent.Invalidate();
            parent.Save();
        }

        /// <summary>
        /// Turns all three series on, whatever indicator string is passed.
        /// </summary>
        public override void ShowIndicator(string indicator)
        {
            showLine = true;
            showPlus = true;
            showMinus = true;
        }

        /// <summary>
        /// Tag 1 tells OnApplyLineSetting to update the LINE pen and countLine. The Default values
        /// are what the dialog resets to, while Color, Type, Tickness and Value1 preset the current
        /// settings.
        /// </summary>
        private void OnShowLineSetting()
        {
            LineSettingDialog dlg = new LineSettingDialog();
            dlg.Tag = 1;
            dlg.Delegate = this;
            dlg.DefaultColor = Color.RoyalBlue;
            dlg.DefaultType = DashStyle.Solid;
            dlg.DefaultTickness = 1;
            dlg.DefaultFill = Color.Black;
            dlg.DefaultValue1 = 14;
            dlg.Color = penLine.Color;
            dlg.Type = penLine.DashStyle;
            dlg.Tickness = (int)penLine.Width;
            dlg.Fill = Color.Black;
            dlg.Value1 = countLine;
            dlg.ApplyDisable();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                OnApplyLineSetting(dlg);
            }
            dlg.Dispose();
        }

        /// <summary>
        /// Same dialog as for LINE, tagged 2 so the result goes to the PLUS pen and countPolus.
        /// </summary>
        private void OnShowPlusSetting()
        {
            LineSettingDialog dlg = new LineSettingDialog();
            dlg.Tag = 2;
            dlg.Delegate = this;
            dlg.DefaultColor = Color.Crimson;
            dlg.DefaultType = DashStyle.Solid;
            dlg.DefaultTickness = 1;
            dlg.DefaultFill = Color.Black;
            dlg.DefaultValue1 = 14;
            dlg.Color = penPlus.Color;
            dlg.Type = penPlus.DashStyle;
            dlg.Tickness = (int)penPlus.Width;
            dlg.Fill = Color.Black;
            dlg.Value1 = countPolus;
            dlg.ApplyDisable();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                OnApplyLineSetting(dlg);
            }
            dlg.Dispose();
        }

        /// <summary>
        /// Tagged 3 so the result goes to the MINUS pen and countMinus.
        /// </summary>
        private void OnShowMinusSetting()
        {
            LineSettingDialog dlg = new LineSettingDialog();
            dlg.Tag = 3;
            dlg.Delegate = this;
            dlg.DefaultColor = Color.SeaGreen;
            dlg.DefaultType = DashStyle.Solid;
            dlg.DefaultTickness = 1;
            dlg.DefaultFill = Color.Black;
            dlg.DefaultValue1 = 14;
            dlg.Color = penMinus.Color;
            dlg.Type = penMinus.DashStyle;
            dlg.Tickness = (int)penMinus.Width;
            dlg.Fill = Color.Black;
            dlg.Value1 = countMinus;
            dlg.ApplyDisable();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                OnApplyLineSetting(dlg);
            }
            dlg.Dispose();
        }

        /// <summary>
        /// The tag picks the series. The colour goes to both pen and brush so the legend label
        /// follows the line. A changed period reruns Set over parent.Items so every stored value
        /// uses the new window; an unchanged period skips that full recompute. Repaint and save
        /// follow for any tag.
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
                        Set(parent.Items);
                    }
                    break;
                case 2: 
                    penPlus.Color = dialog.Color;
                    brushPlus.Color = dialog.Color;
                    penPlus.DashStyle = dialog.Type;
                    penPlus.Width = dialog.Tickness;
                    if (countPolus != dialog.Value1)
                    {
                        countPolus = dialog.Value1;
                        Set(parent.Items);
                    }
                    break;
                case 3: 
                    penMinus.Color = dialog.Color;
                    brushMinus.Color = dialog.Color;
                    penMinus.DashStyle = dialog.Type;
                    penMinus.Width = dialog.Tickness;
                    if (countMinus != dialog.Value1)
                    {
                        countMinus = dialog.Value1;
                        Set(parent.Items);
                    }
                    break;
            }
            parent.Invalidate();
            parent.Save();
        }

        /// <summary>
        /// Builds crosshair text for one bar: one tab-separated label and value line per shown
        /// series, with values to three decimals. An index outside items yields an empty string.
        /// </summary>
        public override string MakeCrossLineData(int index)
        {
            string str = "";
            if (index >= 0 && index < items.Count)
            {
                if (items[index]["LINE"] != null && showLine)
                {
                    float item = (float)items[index]["LINE"];
                    str += "ADX(" + countLine + ")\t" + item.ToString("#,##0.000") + "\n";
                }
                if (items[index]["PLUS"] != null && showPlus)
                {
                    float item = (float)items[index]["PLUS"];
                    str += "+DI(" + countPolus + ")\t" + item.ToString("#,##0.000") + "\n";
                }
                if (items[index]["MINUS"] != null && showMinus)
                {
                    float item = (float)items[index]["MINUS"];
                    str += "-DI(" + countMinus + ")\t" + item.ToString("#,##0.000") + "\n";
                }
            }
            return str;
        }

        /// <summary>
        /// Rebuilds items from scratch, walking candles from the oldest (highest index) to the
        /// newest so each bar's predecessor at i + 1 is already processed. For each bar it derives
        /// true range and directional movement and keeps them in lists ordered newest first. It
        /// then inserts a result object at the front, so items ends up aligned index for index with
        /// the candles.
        /// </summary>
        public override void Set(List<JObject> items)
        {
            this.items.Clear();
            int lineX = countLine;
            // Every step inserts at position 0, so during step i element 0 is bar i and element j
            // is the bar j steps older. The sums below and DirectionalIndex read these lists.
            List<float> plusdms = new List<float>(items.Count);
            List<float> minusdms = new List<float>(items.Count);
            List<float> trs = new List<float>(items.Count);
            for (int i = items.Count - 1; i >= 0; i--)
            {
                float curClose = (float)items[i]["last"];
                float curHigh = (float)items[i]["high"];
                float curLow = (float)items[i]["low"];

                // The oldest candle has no predecessor, so its own 'first' value is used as
                // previous close, high and low.
                float preClose = (int)(i) == items.Count - 1 ? (float)items[i]["first"] : (float)items[i + 1]["last"];
                float preHigh = (int)(i) == items.Count - 1 ? (float)items[i]["first"] : (float)items[i + 1]["high"];
                float preLow = (int)(i) == items.Count - 1 ? (float)items[i]["first"] : (float)items[i + 1]["low"];

                // True range is the widest of high minus low and the two gaps from the previous
                // close. High 12, low 10 and previous close 13 give max(2, 1, 3) = 3.
                float tr = Math.Max(curHigh - curLow, Math.Max(Math.Abs(curHigh - preClose), Math.Abs(curLow - preClose)));
                trs.Insert(0, tr);

                // Only the larger of the upward and downward moves counts, and only if it is
                // positive. High 12 over a previous 11 gives plus 1, and low 10 against a previous
                // 9 gives minus -1, so plus is stored as 1 and minus as 0. Equal moves store 0 for
                // both.
                float plus = curHigh - preHigh;
                float minus = preLow - curLow;
                if (plus > 0 && plus > minus)
                {
                    plusdms.Insert(0, plus);
                }
                else
                {
                    plusdms.Insert(0, 0);
                }
                if (minus > 0 && minus > plus)
                {
                    minusdms.Insert(0, minus);
                }
                else
                {
                    minusdms.Insert(0, 0);
                }

                // Sums the current bar and up to lineX - 1 older ones. Near the oldest candles
                // fewer bars exist, yet all three sums are divided by lineX alike, so the ratios
                // computed from them are unaffected.
                float sumtr = trs[0];
                float sumplusdm = plusdms[0];
                float summinusdm = minusdms[0];
                for (int j = 1; j < lineX; j++)
                {
                    if (trs.Count > j)
                    {
                        sumtr += trs[j];
                    }
                    if (minusdms.Count > j)
                    {
                        summinusdm += minusdms[j];
                    }
                    if (plusdms.Count > j)
                    {
                        sumplusdm += plusdms[j];
                    }
                }
                sumtr /= lineX;
                sumplusdm /= lineX;
                summinusdm /= lineX;

                // A zero true range gives 0 instead of a division by zero.
                float plusdi = sumtr == 0 ? 0 : sumplusdm / sumtr * 100;
                float minusdi = sumtr == 0 ? 0 : summinusdm / sumtr * 100;
                // LINE is the difference of the two indices relative to their sum, times 100. +DI
                // 30 and -DI 10 give |20 / 40| * 100 = 50, and both zero gives 0.
                float X = (plusdi + minusdi) == 0 ? 0 : Math.Abs((plusdi - minusdi) / (plusdi + minusdi)) * 100;


                JObject candle = new JObject();
                // PLUS and MINUS come from DirectionalIndex with their own periods. The averaged
                // +DI and -DI above feed only LINE.
                candle["PLUS"] = DirectionalIndex(plusdms, trs, countPolus);
                candle["MINUS"] = DirectionalIndex(minusdms, trs, countMinus);
                candle["LINE"] = X;
                this.items.Insert(0, candle);
            }
        }

        // +DI or -DI over the newest count bars: the summed directional movement against the summed true range
        private static float DirectionalIndex(List<float> dms, List<float> trs, int count)
        {
            // The sums stop at count or at the list length, whichever comes first. dms 2, 0, 1
            // with trs 4, 4, 2 and count 3 give 3 / 10 * 100 = 30, and a zero true-range sum gives
            // 0.
            float sumdm = 0;
            float sumtr = 0;
            for (int j = 0; j < count && j < trs.Count; j++)
            {
                sumdm += dms[j];
                sumtr += trs[j];
            }
            return sumtr == 0 ? 0 : sumdm / sumtr * 100;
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
        /// Scans the same visible slots as OnPaint for the lowest and highest shown value. From
        /// that range it derives the grid step Unit, the outermost grid values UnitMax and UnitMin,
        /// and the padded Max and Min that OnPaint scales with.
        /// </summary>
        private void CalcMinMax()
        {
            int lastIndex = parent.ChartScroll + parent.CountFuture;
            int size = parent.CandleWidth;
            int width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            float tempMax = float.MinValue;
            float tempMin = float.MaxValue;
            int max = parent.Items.Count + parent.CountFuture;
            int vw = Math.Min(width, parent.CandleWidth * max);
            for (int i = 0; i < (int)Math.Ceiling((float)vw / (float)parent.CandleWidth); i++)
            {
                int index = i - parent.ChartScroll - parent.CountFuture;
                if (index >= 0 && index < items.Count)
                {
                    JObject candle = items[index];
                    // Same overlap test as OnPaint, measured from 0 instead of the panel's left
                    // offset.
                    int ls = vw - size * (i + 1);
                    if (ls < width && ls + size > 0)
                    {
                        if (candle["LINE"] != null && showLine)
                        {
                            float curLine = (float)candle["LINE"];
                            tempMax = Math.Max(curLine, tempMax);
                            tempMin = Math.Min(curLine, tempMin);
                        }
                        if (candle["PLUS"] != null && showPlus)
                        {
                            float curPlus = (float)candle["PLUS"];
                            tempMax = Math.Max(curPlus, tempMax);
                            tempMin = Math.Min(curPlus, tempMin);
                        }
                        if (candle["MINUS"] != null && showMinus)
                        {
                            float curMinus = (float)candle["MINUS"];
                            tempMax = Math.Max(curMinus, tempMax);
                            tempMin = Math.Min(curMinus, tempMin);
                        }
                    }
                    lastIndex++;
                }
            }
            float gep = tempMax - tempMin;
            // A flat range is widened to include 0. All values 20 become 0 to 20, all -20 become
            // -20 to 0, and all zero become 0 to 50.
            if (gep == 0)
            {
                if (tempMax > 0)
                {
                    tempMin = 0;
                }
                else if (tempMax < 0)
                {
                    tempMax = 0;
                }
                else
                {
                    tempMax = 50;
                    tempMin = 0;
                }
                gep = tempMax - tempMin;
            }
            // Scales by powers of ten until the span lies in (5, 50], and Unit becomes that power.
            // Span 0.37 grows to 370 (gern 1000), then shrinks to 37 (gepf 10), so Unit is 0.01.
            // Span 80 gives Unit 10, and span 30 gives Unit 1.
            float gern = 1;
            for (; gep < 50; gep *= 10)
            {
                gern *= 10;
            }
            float gepf = 1;
            for (; gep > 50; gep /= 10)
            {
                gepf *= 10;
            }

            Unit = gepf;
            Unit /= gern;

            // Adds 5% of the span above and below so the extremes don't touch the edges: 10 to 40
            // becomes 8.5 to 41.5.
            float tempGep = Math.Abs((tempMax - tempMin) * 0.05f);
            tempMax += tempGep;
            tempMin -= tempGep;

            gep = tempMax - tempMin;
            // The outermost grid values are multiples of Unit inside the padded range. With Unit
            // 1, the range 8.5 to 41.5 gives 9 to 41.
            UnitMax = (float)Math.Floor(tempMax / Unit) * Unit;
            UnitMin = (float)Math.Ceiling(tempMin / Unit) * Unit;
            int lineCount = (int)((UnitMax - UnitMin) / Unit);
            // At most 5 grid intervals, or 3 when IsBig is false.
            int maxCount = 5;
            if (!IsBig)
            {
                maxCount = 3;
            }
            // Doubles the step until the interval count fits. 9 to 41 with Unit 1 gives 32
            // intervals, then 16, then 8, then 4 with Unit 8 when the limit is 5.
            while (lineCount > maxCount)
            {
                Unit *= 2;
                lineCount = (int)((UnitMax - UnitMin) / Unit);
            }
            // When the range straddles zero, grid values are realigned to multiples of the final
            // Unit so one falls exactly on 0 and gets the zero line. Otherwise UnitMax stays a
            // multiple of the first Unit and labels step down from it.
            if (UnitMax > 0 && UnitMin < 0)
            {
                UnitMax = (float)Math.Floor(tempMax / Unit) * Unit;
                UnitMin = (float)Math.Ceiling(tempMin / Unit) * Unit;
            }

            Max = tempMax;
            Min = tempMin;
        }

        /// <summary>
        /// Reads the 'line', 'plus' and 'minus' objects written by Save, looking each colour up by
        /// name. A missing key or bad value throws and is swallowed, which keeps whatever was
        /// applied before that point and leaves the remaining fields as they were.
        /// </summary>
        public override void Load(JObject data)
        {
            try
            {
                JObject line = (JObject)data["line"];
                showLine = (bool)line["show"];
                penLine.Color = Color.FromName((string)line["color"]);
                penLine.DashStyle = (DashStyle)(int)line["style"];
                penLine.Width = (int)line["tickness"];
                countLine = (int)line["count"];
                brushLine.Color = penLine.Color;

                JObject plus = (JObject)data["plus"];
                showPlus = (bool)plus["show"];
                penPlus.Color = Color.FromName((string)plus["color"]);
                penPlus.DashStyle = (DashStyle)(int)plus["style"];
                penPlus.Width = (int)plus["tickness"];
                countPolus = (int)plus["count"];
                brushPlus.Color = penPlus.Color;

                JObject minus = (JObject)data["minus"];
                showMinus = (bool)minus["show"];
                penMinus.Color = Color.FromName((string)minus["color"]);
                penMinus.DashStyle = (DashStyle)(int)minus["style"];
                penMinus.Width = (int)minus["tickness"];
                countMinus = (int)minus["count"];
                brushMinus.Color = penMinus.Color;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Adds the three per-series objects to the base settings. Style and width are stored as
        /// numbers, and Load reads them back as integers.
        /// </summary>
        public override JObject Save()
        {
            JObject jObject = base.Save();
            JObject line = new JObject();
            line["show"] = showLine;
            line["color"] = penLine.Color.Name;
            line["style"] = (float)penLine.DashStyle;
            line["tickness"] = (float)penLine.Width;
            line["count"] = countLine;
            jObject["line"] = line;

            JObject plus = new JObject();
            plus["show"] = showPlus;
            plus["color"] = penPlus.Color.Name;
            plus["style"] = (float)penPlus.DashStyle;
            plus["tickness"] = (float)penPlus.Width;
            plus["count"] = countPolus;
            jObject["plus"] = plus;

            JObject minus = new JObject();
            minus["show"] = showMinus;
            minus["color"] = penMinus.Color.Name;
            minus["style"] = (float)penMinus.DashStyle;
            minus["tickness"] = (float)penMinus.Width;
            minus["count"] = countMinus;
            jObject["minus"] = minus;
            return jObject;
        }

        /// <summary>
        /// Lists only the shown series, each paired with the key its values use in items.
        /// </summary>
        public override JArray GetObjects()
        {
            JArray result = new JArray();
            if (showLine)
            {
                result.Add(MakeObjectItem("ADX("+countLine+")", "LINE")); 
            }
            if (showPlus)
            {
                result.Add(MakeObjectItem("+DI(" + countPolus + ")", "PLUS")); 
            }
            if (showMinus)
            {
                result.Add(MakeObjectItem("-DI(" + countMinus + ")", "MINUS")); 
            }
            return result;
            
        }

        /// <summary>
        /// Every assignment stores false, regardless of the value given; the getter returns the
        /// stored field.
        /// </summary>
        public override bool UseFloatPoint
        {
            get
            {
                return useFloatPoint;
            }
            set
            {
                useFloatPoint = false;
            }
        }
    }
}
