/*
 * Computes and draws an on-balance volume panel. Set turns the parent chart's candles (newest at
 * index 0) into per-bar LINE values, a running volume total, and SIGNAL values, an exponential
 * average of LINE. OnPaint asks CalcMinMax for a scale from the visible values, draws the grid,
 * both polylines and user drawings, and finishes with the legend. OnMouseClick repeats the legend
 * layout to open a LineSettingDialog or hide a series. Settings are shared fields that dialogs and
 * Load write and Save persists, and a changed signal period reruns Set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using TellaVio.Drawing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TellaVio.Dialog;
using System.Drawing.Drawing2D;
using System.Globalization;

namespace TellaVio.Component
{
    /// <summary>
    /// Bar objects in items hold LINE for every candle and SIGNAL for all but the oldest. The show
    /// flags affect only display, scaling, legend, crosshair text and GetObjects.
    /// </summary>
    public class OBV : ChartComponentBase, ObjectListDialogDelegate, LineSettingDialogDelegate
    {
        /// <summary>
        /// Each pen and brush pair shares a colour: pens draw the lines, brushes draw the legend
        /// labels, and settings always update both.
        /// </summary>
        private Pen penLine = new Pen(Color.RoyalBlue);
        private Pen penSignal = new Pen(Color.Magenta);
        private SolidBrush brushLine = new SolidBrush(Color.RoyalBlue);
        private SolidBrush brushSignal = new SolidBrush(Color.Magenta);
        /// <summary>
        /// countSignal is the length of the signal average in bars. The OBV line itself has no
        /// period.
        /// </summary>
        private int countSignal = 9;
        private bool showLine = true;
        private bool showSignal = true;

        public OBV(StockChart parent)
            : base(parent)
        {
        }

        public OBV(StockChart parent, string indicator)
            : base(parent, indicator)
        {
        }

        /// <summary>
        /// Frees the four GDI+ objects before the base cleanup. Nulling each field lets a repeated
        /// call skip it.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (penLine != null)
                {
                    penLine.Dispose();
                    penLine = null;
                }
                if (penSignal != null)
                {
                    penSignal.Dispose();
                    penSignal = null;
                }
                if (brushLine != null)
                {
                    brushLine.Dispose();
                    brushLine = null;
                }
                if (brushSignal != null)
                {
                    brushSignal.Dispose();
                    brushSignal = null;
                }
            }
            base.Dispose(disposing);
        }

        public override void OnPaint(PaintEventArgs e)
        {
            // CalcMinMax runs first because every y value below depends on the Max, Min and Unit
            // fields it sets. When nothing is visible it leaves them as they were.
            CalcMinMax();

            // A zero span becomes 1 so the y formula below never divides by zero.
            float gep = Max - Min;
            if (gep == 0)
            {
                gep = 1;
            }
            int top = PaddingTop;
            int left = parent.PaddingLeft;
            int widthArea = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            int heightArea = Size.Height - PaddingBottom - PaddingTop;
            float cur = UnitMax;
            // Grid walk from UnitMax down to UnitMin: one label pair, one tick pair and one guide
            // line per step of Unit.
            while (cur >= UnitMin)
            {
                float curp = cur;
                string add = "";
                // Large values get suffixes: 4.2e12 shows as 4,200G, 7e9 as 7,000M and 2e6 as
                // 2,000K.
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
                // Invariant culture keeps comma grouping and point decimals whatever the user's
                // locale. Steps under 1 get three decimals.
                string curstr = (Unit < 1 ? curp.ToString("#,##0.000", CultureInfo.InvariantCulture) : curp.ToString("#,##0", CultureInfo.InvariantCulture)) + add;
                // Higher values sit higher. With Max 1000, Min 0, heightArea 200 and top 5, the
                // value 250 maps to y 155.
                float y = (Max - cur) / gep * heightArea + top;
                SizeF size = e.Graphics.MeasureString(curstr, parent.FontUse);
                e.Graphics.DrawString(curstr, parent.FontUse, parent.TextBrush, left - (Small ? 4 : 8) - size.Width, y - size.Height / 2 + 1);
                e.Graphics.DrawLine(parent.PenLine, left - 6, y, left, y);
                // Exactly 0 gets PenZeroLine so the zero level stands out from the dashed guides.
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
            e.Graphics.DrawLine(parent.PenLine, left, Size.Height, widthArea + left + parent.PaddingFuture, Size.Height);
            if (!IsTop)
            {
                e.Graphics.DrawLine(parent.PenLine, left, 3, widthArea + left + parent.PaddingFuture, 3);
            }

            // The series area starts after PaddingPrev. The clip confines series and ordinary
            // drawings to the plot plus the future area.
            left = parent.PaddingLeft + parent.PaddingPrev;
            e.Graphics.SetClip(new Rectangle(left, 0, widthArea + parent.PaddingFuture, Size.Height));

            int last = parent.ChartScroll + parent.CountFuture;
            int size2 = parent.CandleWidth;
            int max = parent.Items.Count + parent.CountFuture;
            // vw is the width filled by bar slots, capped by the plot width.
            int vw = Math.Min(widthArea, parent.CandleWidth * max);

            float lastLine = float.NaN;
            float lastSignal = float.NaN;

            // Slot i counts leftward from the right edge, and index subtracts the scroll and
            // future slots. With ChartScroll 0 and CountFuture 3, the newest bar sits in slot 3
            // and slots 0 to 2 stay empty.
            for (int i = 0; i < (int)Math.Ceiling((float)vw / (float)parent.CandleWidth); i++)
            {
                int index = i - parent.ChartScroll - parent.CountFuture;
                if (index >= 0 && index < items.Count)
                {
                    JObject candle = items[index];
                    int ls = left + vw - size2 * (i + 1);
                    if (ls < left + widthArea && ls + size2 > left)
                    {
                        if (candle["LINE"] != null && showLine)
                        {
                            float curLine = (float)candle["LINE"];
                            if (!float.IsNaN(lastLine))
                            {
                                // Each segment links this bar's centre to the centre one slot to
                                // the right, where the newer point was drawn. NaN skips the
                                // rightmost point, which has no newer neighbour.
                                e.Graphics.DrawLine(penLine, ls + size2 / 2, (Max - curLine) / gep * heightArea + top, ls + size2 + size2 / 2, (Max - lastLine) / gep * heightArea + top);
                            }
                            lastLine = curLine;
                        }
                        // The oldest bar has no SIGNAL key, so the signal line ends one bar before
                        // the OBV line.
                        if (candle["SIGNAL"] != null && showSignal)
                        {
                            float curSignal = (float)candle["SIGNAL"];
                            if (!float.IsNaN(lastSignal))
                            {
                                e.Graphics.DrawLine(penSignal, ls + size2 / 2, (Max - curSignal) / gep * heightArea + top, ls + size2 + size2 / 2, (Max - lastSignal) / gep * heightArea + top);
                            }
                            lastSignal = curSignal;
                        }
                    }
                    last++;
                }
            }
            // Drawings other than the crosshair are clipped like the series. The crosshair is
            // painted after ResetClip, so it is not cut at the plot edges.
            foreach (DrawingComponentBase line in drawingList)
            {
                if (!(line is CrossLine))
                {
                    line.OnPaint(e, left, top, vw, heightArea, gep, Max, size2, parent.ChartScroll + parent.CountFuture);
                }
            }

            e.Graphics.ResetClip();

            foreach (DrawingComponentBase line in drawingList)
            {
                if (line is CrossLine)
                {
                    line.OnPaint(e, left, top, vw, heightArea, gep, Max, size2, parent.ChartScroll + parent.CountFuture);
                }
            }

            OnPaintConfigPanel(e);
        }

        /// <summary>
        /// Legend entries follow the base legend: the label in the series colour, then an 'x'
        /// delete mark. An entry that would pass Size.Width - PaddingRight wraps to a new row at
        /// PaddingLeft + 5. The layout must match OnMouseClick step for step, because that method
        /// finds clicks by redoing it.
        /// </summary>
        public override int OnPaintConfigPanel(PaintEventArgs e)
        {
            int y = 6;
            int left = base.OnPaintConfigPanel(e);
            SizeF size;
            size = e.Graphics.MeasureString("x", parent.FontUse);
            float width = size.Width + 1;
            if (showLine)
            {
                size = e.Graphics.MeasureString("OBV", parent.FontUse);
                // The label width is truncated before the wrap test. OnMouseClick truncates the
                // same way, so rows break identically in both.
                if (left + (int)size.Width + width > Size.Width - parent.PaddingRight)
                {
                    left = parent.PaddingLeft + 5;
                    y += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("OBV", parent.FontUse, brushLine, left, y);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, left + size.Width + 1, y);
                left += (int)(size.Width + width + 5);
            }
            if (showSignal)
            {
                size = e.Graphics.MeasureString("Signal(" + countSignal + ")", parent.FontUse);
                if (left + (int)size.Width + width > Size.Width - parent.PaddingRight)
                {
                    left = parent.PaddingLeft + 5;
                    y += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("Signal(" + countSignal + ")", parent.FontUse, brushSignal, left, y);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, left + size.Width + 1, y);
                left += (int)(size.Width + width + 5);
            }

            return left;
        }

        /// <summary>
        /// Redoes the legend layout to map a click. A click on a label opens that series' settings;
        /// a click on its 'x' hides the series, repaints and saves.
        /// </summary>
        public override int OnMouseClick(MouseEventArgs e)
        {
            int y = 6;
            int left = base.OnMouseClick(e);
            // Converts parent coordinates to this panel's coordinates, the frame the legend is
            // laid out in.
            int x = e.X - Location.X;
            int ey = e.Y - Location.Y;
            // This Graphics only measures text the way painting does, and it is disposed at the
            // end.
            Graphics g = parent.CreateGraphics();

            SizeF size;
            size = g.MeasureString("x", parent.FontUse);
            float width = size.Width + 1;
            if (showLine)
            {
                size = g.MeasureString("OBV", parent.FontUse);
                if (left + (int)size.Width + width > Size.Width - parent.PaddingRight)
                {
                    left = parent.PaddingLeft + 5;
                    y += parent.FontUse.Height + 3;
                }
                // Hit boxes are one row high (font height plus 3). The label box spans the label;
                // the delete box starts one pixel after it and spans the 'x'.
                if (x >= left && x < left + size.Width && ey >= y && ey < y + parent.FontUse.Height + 3)
                {
                    OnShowLineSetting();
                }
                if (x >= left + size.Width + 1 && x < left + size.Width + width && ey >= y && ey < y + parent.FontUse.Height + 3)
                {
                    showLine = false;
                    parent.Invalidate();
                    parent.Save();
                }
                left += (int)(size.Width + width + 5);
            }
            if (showSignal)
            {
                size = g.MeasureString("Signal(" + countSignal + ")", parent.FontUse);
                if (left + (int)size.Width + width > Size.Width - parent.PaddingRight)
                {
                    left = parent.PaddingLeft + 5;
                    y += parent.FontUse.Height + 3;
                }
                if (x >= left && x < left + size.Width && ey >= y && ey < y + parent.FontUse.Height + 3)
                {
                    OnShowSignalSetting();
                }
                if (x >= left + size.Width + 1 && x < left + size.Width + width && ey >= y && ey < y + parent.FontUse.Height + 3)
                {
                    showSignal = false;
                    parent.Invalidate();
                    parent.Save();
                }
                left += (int)(size.Width + width + 5);
            }
            g.Dispose();
            return left;
        }

        /// <summary>
        /// Two toggles in fixed order, OBV then Signal. OnApplyConfigData reads them back by
        /// positions 0 and 1.
        /// </summary>
        protected override void OnShowConfig()
        {
            JArray datas = new JArray();
            datas.Add(MakeConfigList("OBV", showLine));
            datas.Add(MakeConfigList("Signal", showSignal));
            ObjectListDialog dlg = new ObjectListDialog(datas);
            dlg.Delegate = this;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                OnApplyConfigData(dlg.getData());
            }
            dlg.Dispose();
        }

        /// <summary>
        /// Needs two entries with a boolean 'show'. Fewer entries or missing values throw.
        /// </summary>
        public void OnApplyConfigData(JArray data)
        {
            showLine = (bool)data[0]["show"];
            showSignal = (bool)data[1]["show"];
            parent.Invalidate();
            parent.Save();
        }

        /// <summary>
        /// Shows both series, whatever indicator is passed.
        /// </summary>
        public override void ShowIndicator(string indicator)
        {
            showLine = true;
            showSignal = true;
        }

        /// <summary>
        /// Tag 1 routes the result to the OBV pen. Value1 is left unset because OnApplyLineSetting
        /// does not read it for tag 1.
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
            dlg.Color = penLine.Color;
            dlg.Type = penLine.DashStyle;
            dlg.Tickness = (int)penLine.Width;
            dlg.Fill = Color.Black;
            dlg.ApplyDisable();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                OnApplyLineSetting(dlg);
            }
            dlg.Dispose();
        }

        /// <summary>
        /// Tag 2 targets the signal pen and countSignal, with 9 as the default period.
        /// </summary>
        private void OnShowSignalSetting()
        {
            LineSettingDialog dlg = new LineSettingDialog();
            dlg.Tag = 2;
            dlg.Delegate = this;
            dlg.DefaultColor = Color.Magenta;
            dlg.DefaultType = DashStyle.Solid;
            dlg.DefaultTickness = 1;
            dlg.DefaultFill = Color.Black;
            dlg.DefaultValue1 = 9;
            dlg.Color = penSignal.Color;
            dlg.Type = penSignal.DashStyle;
            dlg.Tickness = (int)penSignal.Width;
            dlg.Fill = Color.Black;
            dlg.Value1 = countSignal;
            dlg.ApplyDisable();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                OnApplyLineSetting(dlg);
            }
            dlg.Dispose();
        }

        /// <summary>
        /// The tag picks the series, and the colour goes to pen and brush together. Only the signal
        /// has a period; changing it reruns Set so every SIGNAL value uses the new smoothing, while
        /// OBV settings never trigger a recompute. Repaint and save follow either way.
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

        /// <summary>
        /// Crosshair text: one tab-separated line per shown series that has a value at this bar,
        /// formatted to three decimals in invariant culture. An index out of range returns an empty
        /// string.
        /// </summary>
        public override string MakeCrossLineData(int index)
        {
            string str = "";
            if (index >= 0 && index < items.Count)
            {
                if (items[index]["LINE"] != null && showLine)
                {
                    float item = (float)items[index]["LINE"];
                    str += "OBV\t" + item.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
                if (items[index]["SIGNAL"] != null && showSignal)
                {
                    float item = (float)items[index]["SIGNAL"];
                    str += "Signal\t" + item.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
            }
            return str;
        }

        /// <summary>
        /// Rebuilds items in two passes from the oldest candle (highest index) to the newest. The
        /// first pass builds the running OBV total, the second its exponential average as SIGNAL.
        /// Insert(0) keeps items aligned index for index with the candles.
        /// </summary>
        public override void Set(List<JObject> items)
        {
            this.items.Clear();
            float preObv = 0;
            JObject json = null;
            for (int i = items.Count - 1; i >= 0; i--)
            {
                float vol = (float)items[i]["vol"];
                float last = (float)items[i]["last"];
                // The oldest candle starts the total at its own volume.
                if (i == items.Count - 1)
                {
                    preObv = vol;
                    json = new JObject();
                    json["LINE"] = preObv;
                    this.items.Insert(0, json);
                }
                else
                {
                    // Volume is added when the close ('last') rose from the previous candle,
                    // subtracted when it fell, and ignored when equal. Volumes 100, 50, 30 with
                    // closes 10, 11, 11 give totals 100, 150, 150.
                    float preLast = (float)items[i + 1]["last"];
                    float obv = preObv;
                    if (last > preLast)
                    {
                        obv += vol;
                    }
                    else if (last < preLast)
                    {
                        obv -= vol;
                    }
                    preObv = obv;
                    json = new JObject();
                    json["LINE"] = preObv;
                    this.items.Insert(0, json);
                }
            }

            float signal = 0;
            // The smoothing factor is 2 / (n + 1), which is 0.2 for the default 9.
            float multi = 2f / ((float)countSignal + 1f);
            for (int i = this.items.Count - 1; i >= 0; i--)
            {
                float obv = (float)this.items[i]["LINE"];
                float curSignal = obv;
                // The oldest bar only seeds the average with its OBV and gets no SIGNAL. Each
                // newer bar moves the previous signal toward its OBV by the factor: seed 100, OBV
                // 150 and factor 0.2 give 110.
                if (i < this.items.Count - 1)
                {
                    curSignal = multi * (obv - signal) + (float)signal;
                    this.items[i]["SIGNAL"] = curSignal;
                }
                signal = curSignal;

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
        /// Finds the visible range of shown values with the same slot walk as OnPaint. From that
        /// range it derives Unit, UnitMax, UnitMin and the padded Max and Min.
        /// </summary>
        private void CalcMinMax()
        {
            int lastIndex = parent.ChartScroll + parent.CountFuture;
            int size = parent.CandleWidth;
            int width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            float tempMax = float.MinValue;
            float tempMin = float.MaxValue;
            // haveValue stays false when no shown value is visible, and all scale fields then keep
            // their previous values.
            bool haveValue = false;
            int max = parent.Items.Count + parent.CountFuture;
            int vw = Math.Min(width, parent.CandleWidth * max);
            for (int i = 0; i < (int)Math.Ceiling((float)vw / (float)parent.CandleWidth); i++)
            {
                int index = i - parent.ChartScroll - parent.CountFuture;
                if (index >= 0 && index < items.Count)
                {
                    JObject candle = items[index];
                    int ls = parent.PaddingLeft + width - size * (i + 1);
                    if (ls < parent.PaddingLeft + width && ls + size > parent.PaddingLeft)
                    {
                        if (candle["LINE"] != null && showLine)
                        {
                            float curLine = (float)candle["LINE"];
                            tempMax = Math.Max(curLine, tempMax);
                            tempMin = Math.Min(curLine, tempMin);
                            haveValue = true;
                        }
                        if (candle["SIGNAL"] != null && showSignal)
                        {
                            float curSignal = (float)candle["SIGNAL"];
                            tempMax = Math.Max(curSignal, tempMax);
                            tempMin = Math.Min(curSignal, tempMin);
                            haveValue = true;
                        }
                    }
                    lastIndex++;
                }
            }
            if (haveValue)
            {
                float gep = tempMax - tempMin;
                // A flat range is widened to reach 0, or set to 0 to 50 when every value is 0.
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
                // Unit becomes the power of ten that brings the span into (5, 50]. Span 1,234
                // shrinks to 12.34 with gepf 100, so Unit is 100.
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

                // Adds a 5% margin on each side: 0 to 1,200 becomes -60 to 1,260.
                float tempGep = Math.Abs((tempMax - tempMin) * 0.05f);
                tempMax += tempGep;
                tempMin -= tempGep;

                // The outermost grid values lie inside the padded range. Continuing the example
                // with Unit 100, the range -60 to 1,260 gives 0 to 1,200.
                UnitMax = (float)Math.Floor(tempMax / Unit) * Unit;
                UnitMin = (float)Math.Ceiling(tempMin / Unit) * Unit;
                int lineCount = (int)((UnitMax - UnitMin) / Unit);
                int maxCount = 5;
                if (!IsBig)
                {
                    maxCount = 3;
                }
                // Doubles the step until at most maxCount intervals remain (5, or 3 when IsBig is
                // false). 0 to 1,200 at Unit 100 has 12 intervals, then 6 at Unit 200, then 3 at
                // Unit 400.
                while (lineCount > maxCount)
                {
                    Unit *= 2;
                    lineCount = (int)((UnitMax - UnitMin) / Unit);
                }
                // For ranges crossing zero, the grid is realigned to the final Unit so a line
                // lands on 0.
                if (UnitMax > 0 && UnitMin < 0)
                {
                    UnitMax = (float)Math.Floor(tempMax / Unit) * Unit;
                    UnitMin = (float)Math.Ceiling(tempMin / Unit) * Unit;
                }

                Max = tempMax;
                Min = tempMin;
            }
        }

        /// <summary>
        /// Reads 'line' and 'signal' as written by Save, looking each colour up by name. An
        /// exception from a missing key or bad value is swallowed, keeping the fields already set
        /// before it.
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
                brushLine.Color = penLine.Color;

                JObject signal = (JObject)data["signal"];
                showSignal = (bool)signal["show"];
                countSignal = (int)signal["count"];
                penSignal.Color = Color.FromName((string)signal["color"]);
                penSignal.DashStyle = (DashStyle)(int)signal["style"];
                penSignal.Width = (int)signal["tickness"];
                brushSignal.Color = penSignal.Color;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Stores the per-series settings next to the base data under the keys Load expects.
        /// </summary>
        public override JObject Save()
        {
            JObject jObject = base.Save();
            JObject line = new JObject();
            line["show"] = showLine;
            line["color"] = penLine.Color.Name;
            line["style"] = (int)penLine.DashStyle;
            line["tickness"] = (int)penLine.Width;
            jObject["line"] = line;

            JObject signal = new JObject();
            signal["show"] = showSignal;
            signal["count"] = countSignal;
            signal["color"] = penSignal.Color.Name;
            signal["style"] = (int)penSignal.DashStyle;
            signal["tickness"] = (int)penSignal.Width;
            jObject["signal"] = signal;
            return jObject;
        }

        /// <summary>
        /// Lists only the shown series, each with its key in items.
        /// </summary>
        public override JArray GetObjects()
        {
            JArray result = new JArray();
            if (showLine)
            {
                result.Add(MakeObjectItem("OBV", "LINE"));
            }
            if (showSignal)
            {
                result.Add(MakeObjectItem("Signal", "SIGNAL"));
            }
            return result;

        }

        /// <summary>
        /// Assignments always store false and ignore the value; the getter returns the field.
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
