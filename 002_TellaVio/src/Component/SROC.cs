/*
 * Computes and draws a smoothed rate-of-change indicator in a chart sub-panel. Set turns the
 * parent's rows into an EMA of their "last" value, then into the LINE series (the percent change
 * of that EMA over countLine2 rows), then into the SIGNAL series (an EMA of LINE). CalcMinMax
 * derives the vertical scale and grid step from whichever series are shown in the visible candle
 * slots, and OnPaint uses those fields to draw grid labels, both series and the attached drawings.
 * OnMouseClick hit-tests the legend that OnPaintConfigPanel paints, using the same layout
 * arithmetic, to open a settings dialog or hide a series. Settings round-trip through Load and
 * Save as JSON.
 */
using TellaVio.Dialog;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using TellaVio.Drawing;
using System.Globalization;

namespace TellaVio.Component
{
    public class SROC : ChartComponentBase, ObjectListDialogDelegate, LineSettingDialogDelegate
    {
        /// <summary>
        /// Each series has a pen and a brush of the same color; OnApplyLineSetting and Load update
        /// both, so the legend text keeps the color of its line.
        /// </summary>
        Pen penLine = new Pen(Color.RoyalBlue);
        Pen penSignal = new Pen(Color.Magenta);
        SolidBrush brushLine = new SolidBrush(Color.RoyalBlue);
        SolidBrush brushSignal = new SolidBrush(Color.Magenta);

        /// <summary>
        /// EMA period of the first smoothing pass in Set; it also decides how many of the oldest
        /// rows are dropped as warm-up.
        /// </summary>
        int countLine1 = 10;
        /// <summary>
        /// How many rows back the rate of change compares each smoothed value against.
        /// </summary>
        int countLine2 = 20;
        /// <summary>
        /// EMA period of the signal line.
        /// </summary>
        int countSignal = 8;

        bool showLine = true;
        bool showSignal = true;

        /// <summary>
        /// Smoothed "last" values, newest first, with index j matching input row j; cleared and
        /// rebuilt on every Set.
        /// </summary>
        List<float> EMAList = new List<float>();

        public SROC(StockChart parent)
            : base(parent)
        {

        }

        public SROC(StockChart parent, string indicator)
            : base(parent, indicator)
        {
        }

        public override void Dispose(bool disposing)
        {

            // Each resource is released only when disposing and is then nulled, so a second call
            // skips it.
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
            // Refreshes max, min, unit, unitMax and unitMin before any y position below is
            // computed.
            CalcMinMax();

            // A flat range falls back to 1 so the pixel mapping never divides by zero.
            float range = (max - min == 0) ? 1 : (max - min);
            int top = paddingTop;

            int left = parent.PaddingLeft;

            int width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;

            //세로선
            int height = Size.Height - paddingBottom - paddingTop;
            // Grid rows step down from unitMax to unitMin by unit. Each row gets a label and tick
            // at both the left and right edges, plus a dashed line, or the zero pen when the row
            // value is exactly 0.
            for (float f = unitMax; f >= unitMin; f -= unit)
            {
                float cr = f;
                string unitString = "";
                // Large values are shortened: 1e12 and above is divided by 1e9 with G, 1e9 and
                // above by 1e6 with M, 1e6 and above by 1e3 with K; for example 2,500,000 prints
                // as 2,500K.
                if (Math.Abs(cr) >= 1000000000000f)
                {
                    cr /= 1000000000f;
                    unitString = "G";
                }
                else if (Math.Abs(cr) >= 1000000000f)
                {
                    cr /= 1000000f;
                    unitString = "M";
                }
                else if (Math.Abs(cr) >= 1000000f)
                {
                    cr /= 1000f;
                    unitString = "K";
                }

                // Three decimals are used only when the grid step is below 1, so a 0.2 step prints
                // 0.400 rather than 0.
                string t = (unit < 1 ? cr.ToString("#,##0.000", CultureInfo.InvariantCulture) : cr.ToString("#,##0", CultureInfo.InvariantCulture)) + unitString;

                // Maps a value to pixels with max at top and max minus range at top plus height;
                // for example max 10, range 20, height 200 and top 6 put 0 at y 106.
                float y = (max - f) / range * height + top;
                SizeF sizef = e.Graphics.MeasureString(t, parent.FontUse);
                e.Graphics.DrawString(t, parent.FontUse, parent.TextBrush, left - (small ? 4 : 8) - sizef.Width, y - sizef.Height / 2 + 1);
                e.Graphics.DrawLine(parent.PenLine, left - 6, y, left, y);

                if (f == 0)
                {
                    e.Graphics.DrawLine(parent.PenZeroLine, left, y, width + left + parent.PaddingFuture, y);
                }
                else
                {
                    e.Graphics.DrawLine(parent.PenDashLine, left, y, width + left + parent.PaddingFuture, y);
                }
                e.Graphics.DrawLine(parent.PenLine, width + left + parent.PaddingFuture, y, width + left + parent.PaddingFuture + 5, y);
                e.Graphics.DrawString(t, parent.FontUse, parent.TextBrush, width + left + parent.PaddingFuture + (small ? 6 : 10), y - sizef.Height / 2 + 1);
            }
            //X축
            e.Graphics.DrawLine(parent.PenLine, left, Size.Height, width + left + parent.PaddingFuture, Size.Height);
            // The top border is drawn only when this panel is not the topmost one.
            if (!IsTop)
            {
                e.Graphics.DrawLine(parent.PenLine, left, 3, width + left + parent.PaddingFuture, 3);
            }



            //아이템
            left = parent.PaddingLeft + parent.PaddingPrev;
            // Clips to the plot area so series lines and drawings stay out of the label margins;
            // the clip is reset before the CrossLine drawings.
            e.Graphics.SetClip(new Rectangle(left, 0, width + parent.PaddingFuture, Size.Height));
            int indexFirst = parent.ChartScroll + parent.CountFuture;
            int candleWidth = parent.CandleWidth;
            int count = parent.Items.Count + parent.CountFuture;
            // The drawn width is capped at what all rows plus the future slots need; for example
            // 10 px candles, 30 rows and 5 future slots give 350 even if 800 px are free.
            int cwidth = Math.Min(width, parent.CandleWidth * count);
            float prev = float.NaN;

            float prevSignal = float.NaN;


            // Slot i counts from the right edge. index is i minus the scroll and future counts, so
            // with no scroll row 0 (the newest) follows the future slots, and slots with no row
            // are skipped.
            for (int i = 0; i < (int)Math.Ceiling((float)cwidth / parent.CandleWidth); i++)
            {
                int index = i - parent.ChartScroll - parent.CountFuture;
                if (index >= 0 && index < items.Count)
                {
                    JObject current = items[index];
                    // Left edge of slot i, measured back from the right end of the drawn width.
                    int x = left + cwidth - candleWidth * (i + 1);
                    if (x < left + width && x + candleWidth > left)
                    {
                        if (current["LINE"] != null && showLine)
                        {
                            float value = (float)current["LINE"];
                            // Each segment joins this slot's center to the center of the slot on
                            // its right, which holds the previously processed, newer value; the
                            // first visible point draws nothing.
                            if (!float.IsNaN(prev))
                            {
                                e.Graphics.DrawLine(penLine, x + candleWidth / 2, (max - value) / range * height + top, x + candleWidth + candleWidth / 2, (max - prev) / range * height + top);
                            }
                            // A row without LINE leaves prev unchanged, so the next segment
                            // bridges the gap.
                            prev = value;
                        }
                        if (current["SIGNAL"] != null && showSignal)
                        {

                            float value = (float)current["SIGNAL"];
                            if (!float.IsNaN(prevSignal))
                            {
                                e.Graphics.DrawLine(penSignal, x + candleWidth / 2, (max - value) / range * height + top, x + candleWidth + candleWidth / 2, (max - prevSignal) / range * height + top);
                            }
                            prevSignal = value;
                        }

                    }
                    indexFirst++;
                }
            }

            foreach (DrawingComponentBase drawing in drawingList)
            {
                if (!(drawing is CrossLine))
                {
                    // Drawings get the same geometry, scale and first index as the series, so they
                    // line up with them.
                    drawing.OnPaint(e, left, top, cwidth, height, range, max, candleWidth, parent.ChartScroll + parent.CountFuture);
                }
            }

            // CrossLine drawings are painted after the clip is cleared, so they can reach into the
            // margins.
            e.Graphics.ResetClip();
            foreach (DrawingComponentBase drawing in drawingList)
            {
                if (drawing is CrossLine)
                {
                    drawing.OnPaint(e, left, top, cwidth, height, range, max, candleWidth, parent.ChartScroll + parent.CountFuture);
                }
            }

            OnPaintConfigPanel(e);
        }

        /// <summary>
        /// Continues the legend where the base legend ended. Each shown series adds its label in
        /// its own color and then an "x", wrapping to a new row when the pair would pass the right
        /// padding. It returns the next x. OnMouseClick repeats this arithmetic, so any layout
        /// change here must be mirrored there.
        /// </summary>
        public override int OnPaintConfigPanel(PaintEventArgs e)
        {
            int top = 6;
            int left = base.OnPaintConfigPanel(e);
            SizeF sizef = e.Graphics.MeasureString("x", parent.FontUse);
            float fontWidth = sizef.Width + 1;


            if (showLine)
            {
                sizef = e.Graphics.MeasureString($"SROC({countLine1},{countLine2})", parent.FontUse);
                if (left + (int)sizef.Width + fontWidth > Size.Width - parent.PaddingRight)
                {
                    left = parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString($"SROC({countLine1},{countLine2})", parent.FontUse, brushLine, left, top);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, left + sizef.Width + 1, top);
                left += (int)(sizef.Width + fontWidth + 5);
            }
            if (showSignal)
            {
                sizef = e.Graphics.MeasureString($"Signal({countSignal})", parent.FontUse);
                if (left + (int)sizef.Width + fontWidth > Size.Width - parent.PaddingRight)
                {
                    left = parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString($"Signal({countSignal})", parent.FontUse, brushSignal, left, top);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, left + sizef.Width + 1, top);
                left += (int)(sizef.Width + fontWidth + 5);
            }

            return left;
        }
        /// <summary>
        /// Hit-tests the legend by rebuilding the same positions OnPaintConfigPanel used, and
        /// returns the x after the last entry.
        /// </summary>
        public override int OnMouseClick(MouseEventArgs e)
        {

            int top = 6;
            int left = base.OnMouseClick(e);
            // Converts the click to coordinates local to this component, which the legend layout
            // uses.
            int x = e.X - Location.X;
            int y = e.Y - Location.Y;
            SizeF sizef;
            // A Graphics object from the parent is made only to measure text the same way painting
            // does; it is disposed at the end.
            Graphics g1 = parent.CreateGraphics();
            sizef = g1.MeasureString("x", parent.FontUse);
            float fontWidth = sizef.Width + 1;

            if (showLine)
            {
                sizef = g1.MeasureString($"SROC({countLine1},{countLine2})", parent.FontUse);
                if (left + (int)sizef.Width + fontWidth > Size.Width - parent.PaddingRight)
                {
                    left = parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }
                // Clicking the label opens its settings dialog; the hit box is the measured label
                // width by one row height.
                if (x >= left && x < left + sizef.Width && y >= top && y < top + parent.FontUse.Height + 3)
                {
                    OnShowLineSetting();
                }
                // The "x" box runs from 1 px after the label to fontWidth past it; a hit hides the
                // series, repaints and persists the state.
                if (x >= left + sizef.Width + 1 && x < left + sizef.Width + fontWidth && y >= top && y < top + parent.FontUse.Height + 3)
                {
                    showLine = false;
                    parent.Invalidate();
                    parent.Save();
                }
                left += (int)(sizef.Width + fontWidth + 5);
            }
            if (showSignal)
            {
                sizef = g1.MeasureString($"Signal({countSignal})", parent.FontUse);
                if (left + (int)sizef.Width + fontWidth > Size.Width - parent.PaddingRight)
                {
                    left = parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }
                if (x >= left && x < left + sizef.Width && y >= top && y < top + parent.FontUse.Height + 3)
                {
                    OnShowSignalSetting();
                }
                if (x >= left + sizef.Width + 1 && x < left + sizef.Width + fontWidth && y >= top && y < top + parent.FontUse.Height + 3)
                {
                    showSignal = false;
                    parent.Invalidate();
                    parent.Save();
                }
                left += (int)(sizef.Width + fontWidth + 5);
            }
            g1.Dispose();

            return left;
        }

        protected override void OnShowConfig()
        {
            // Entries are added in the order SROC, then Signal, which is the order
            // OnApplyConfigData reads back by index.
            JArray items = new JArray();
            items.Add(MakeConfigList("SROC", showLine));
            items.Add(MakeConfigList("Signal", showSignal));

            ObjectListDialog dialog = new ObjectListDialog(items);
            dialog.Delegate = this;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyConfigData(dialog.getData());
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Reads a boolean "show" from data[0] for the SROC line and from data[1] for the signal.
        /// </summary>
        public void OnApplyConfigData(JArray data)
        {
            showLine = (bool)data[0]["show"];
            showSignal = (bool)data[1]["show"];
            parent.Invalidate();
            parent.Save();
        }

        /// <summary>
        /// Ignores its argument and makes both series visible.
        /// </summary>
        public override void ShowIndicator(string indicator)
        {
            showLine = true;
            showSignal = true;
        }

        void OnShowLineSetting()
        {
            LineSettingDialog dialog = new LineSettingDialog();
            // Tag tells OnApplyLineSetting which series the dialog edits: 1 is the SROC line, 2 is
            // the signal.
            dialog.Tag = 1;
            dialog.Delegate = this;
            // The defaults repeat the field initializers; the current values are read from the pen
            // and the periods.
            dialog.DefaultColor = Color.RoyalBlue;
            dialog.DefaultType = System.Drawing.Drawing2D.DashStyle.Solid;
            dialog.DefaultTickness = 1;
            dialog.DefaultFill = Color.Black;
            dialog.DefaultValue1 = 10;
            dialog.DefaultValue2 = 20;
            dialog.Color = penLine.Color;
            dialog.Type = penLine.DashStyle;
            dialog.Tickness = (int)penLine.Width;
            dialog.Fill = Color.Black;
            dialog.Value1 = countLine1;
            dialog.Value2 = countLine2;
            dialog.ApplyDisable();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyLineSetting(dialog);
            }
            dialog.Dispose();
        }

        void OnShowSignalSetting()
        {
            LineSettingDialog dialog = new LineSettingDialog();
            // The signal has a single period, so only Value1 is set.
            dialog.Tag = 2;
            dialog.Delegate = this;
            dialog.DefaultColor = Color.Magenta;
            dialog.DefaultType = System.Drawing.Drawing2D.DashStyle.Solid;
            dialog.DefaultTickness = 1;
            dialog.DefaultFill = Color.Black;
            dialog.DefaultValue1 = 8;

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
        /// Copies color, dash style and width into the tagged series' pen and brush. Set reruns on
        /// parent.Items only when a period changed, since style alone leaves the values as they
        /// are. Any other Tag changes nothing but still repaints and saves.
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
                    if (countLine1 != dialog.Value1 || countLine2 != dialog.Value2)
                    {
                        countLine1 = dialog.Value1;
                        countLine2 = dialog.Value2;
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
        /// Builds one "name\tvalue\n" line for each shown series that has a value at index, with
        /// three decimals, such as "SROC\t1.234\n". It returns an empty string when index is out of
        /// range or nothing applies.
        /// </summary>
        public override string MakeCrossLineData(int index)
        {
            string data = "";

            if (index >= 0 && index < items.Count)
            {
                if (items[index]["LINE"] != null && showLine)
                {
                    float value = (float)items[index]["LINE"];
                    data += $"SROC\t{value.ToString("#,##0.000", CultureInfo.InvariantCulture)}\n";
                }
                if (items[index]["SIGNAL"] != null && showSignal)
                {
                    float value = (float)items[index]["SIGNAL"];
                    data += $"Signal\t{value.ToString("#,##0.000", CultureInfo.InvariantCulture)}\n";
                }
            }

            return data;
        }

        /// <summary>
        /// Runs three passes from the oldest row to the newest. Rows are stored newest first, so
        /// each loop walks from the high index down to 0.
        /// </summary>
        public override void Set(List<JObject> items)
        {
            EMAList.Clear();
            this.items.Clear();
            float prevEMA = 0;
            // The EMA weight is 2/(n+1); with a period of 10 it is 2/11, about 0.182.
            float multipEMA = (float)2 / (countLine1 + 1);

            for (int i = items.Count - 1; i >= 0; i--)
            {
                // The oldest row seeds the EMA with its raw value; every newer row blends into the
                // running EMA.
                float value = (float)items[i]["last"];
                if (i < items.Count - 1)
                {
                    value = (value - prevEMA) * multipEMA + prevEMA;
                }
                // Drops the oldest countLine1-1 rows as warm-up. With 30 rows and a period of 10,
                // rows 20 to 0 are kept (21 values). Inserting at 0 while walking down keeps
                // EMAList[j] matched to row j.
                if (i < items.Count - countLine1 + 1)
                {
                    EMAList.Insert(0, value);
                }
                prevEMA = value;
            }


            for (int i = EMAList.Count - 1; i >= 0; i--)
            {
                // Only EMAs that have one countLine2 rows older get a LINE value; with 21 EMAs and
                // a period of 20, only index 0 does.
                if (i < EMAList.Count - countLine2)
                {
                    float value1 = EMAList[i];
                    float value2 = EMAList[i + countLine2];
                    JObject item = new JObject();
                    if (value2 == 0)
                    {
                        item["LINE"] = 0;
                    }
                    else
                    {
                        item["LINE"] = (value1 - value2) / value2 * 100;
                    }
                    // this.items[k] stays aligned with parent row k, which OnPaint and
                    // MakeCrossLineData rely on when they index both lists by the same slot.
                    this.items.Insert(0, item);
                }
            }

            prevEMA = 0;
            multipEMA = (float)2 / (countSignal + 1);
            // Signal EMA over LINE: the oldest row seeds it and gets no SIGNAL, and every newer
            // row gets one. There is no warm-up skip here.
            for (int i = this.items.Count - 1; i >= 0; i--)
            {
                float value = (float)this.items[i]["LINE"];
                float ema = value;
                if (i < this.items.Count - 1)
                {
                    ema = (value - prevEMA) * multipEMA + prevEMA;
                    this.items[i]["SIGNAL"] = ema;
                }
                prevEMA = ema;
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
        /// Scans the same visible slots as OnPaint for the min and max of the shown series, then
        /// derives a rounded grid step and the outermost grid values from them.
        /// </summary>
        void CalcMinMax()
        {
            int indexFirst = parent.ChartScroll + parent.CountFuture;
            int candleWidth = parent.CandleWidth;
            int width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            float max = float.MinValue;
            float min = float.MaxValue;
            bool exists = false;
            int count = parent.Items.Count + parent.CountFuture;
            int cwidth = Math.Min(width, parent.CandleWidth * count);
            for (int i = 0; i < (int)Math.Ceiling((float)cwidth / parent.CandleWidth); i++)
            {
                int index = i - parent.ChartScroll - parent.CountFuture;
                if (index >= 0 && index < items.Count)
                {
                    JObject current = items[index];
                    int x = width + parent.PaddingLeft - candleWidth * (i + 1);
                    if (x < width + parent.PaddingLeft && x + candleWidth > parent.PaddingLeft)
                    {
                        if (current["LINE"] != null && showLine)
                        {
                            float value = (float)current["LINE"];
                            max = Math.Max(value, max);
                            min = Math.Min(value, min);
                            exists = true;
                        }
                        if (current["SIGNAL"] != null && showSignal)
                        {
                            float value = (float)current["SIGNAL"];
                            max = Math.Max(value, max);
                            min = Math.Min(value, min);
                            exists = true;
                        }
                    }
                    indexFirst++;
                }
            }



            // When no shown value is visible, the fields keep their previous values.
            if (exists)
            {
                float diff = max - min;
                // For flat data the range widens: positive gives 0..max, negative gives min..0,
                // and all zero gives 0..50.
                if (diff == 0)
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

                    diff = max - min;
                }

                // Scales diff by tens into 5..50, and unit becomes the matching power of ten,
                // m2/m1. For example 3.7 becomes 370 (m1 100) and then 37 (m2 10), so unit is 0.1;
                // a diff of 10 gives a unit of 1.
                float m1 = 1;
                while (diff < 50)
                {
                    m1 *= 10;
                    diff *= 10;
                }

                float m2 = 1;
                while (diff > 50)
                {
                    m2 *= 10;
                    diff /= 10;
                }
                unit = m2;
                unit /= m1;

                // Pads 5% of the range onto each end.
                float spare = Math.Abs((max - min) * 0.05f);
                max += spare;
                min -= spare;

                // The outermost grid values that fall inside the padded range.
                unitMax = (float)Math.Floor(max / unit) * unit;
                unitMin = (float)Math.Ceiling(min / unit) * unit;

                // Doubles the step until at most 5 intervals remain (3 when not IsBig). For
                // example min -2 and max 8 pad to -2.5..8.5 with unit 1 and a gap of 10, then unit
                // 2 gives a gap of 5.
                int gap = (int)((unitMax - unitMin) / unit);
                int n1 = 5;
                if (!IsBig)
                {
                    n1 = 3;
                }
                while (gap > n1)
                {
                    unit *= 2;
                    gap = (int)((unitMax - unitMin) / unit);
                }
                // When zero lies inside the range, the ends are re-snapped to the doubled step so
                // a grid row lands on 0; in the example they become 8 and -2.
                if (unitMax > 0 && unitMin < 0)
                {
                    unitMax = (float)Math.Floor(max / unit) * unit;
                    unitMin = (float)Math.Ceiling(min / unit) * unit;
                }


                this.max = max;
                this.min = min;
            }

        }


        /// <summary>
        /// Reads the keys Save writes. Any exception, such as a missing key or a bad cast, is
        /// swallowed, so fields assigned before the failure keep their new values and the rest keep
        /// their old ones. The values are not recomputed here.
        /// </summary>
        public override void Load(JObject data)
        {
            try
            {
                JObject objLine = (JObject)data["line"];
                showLine = (bool)objLine["show"];
                countLine1 = (int)objLine["count1"];
                countLine2 = (int)objLine["count2"];
                // Color is stored as Color.Name and rebuilt with Color.FromName; the dash style is
                // stored as its enum number.
                penLine.Color = Color.FromName((string)objLine["color"]);
                penLine.DashStyle = (System.Drawing.Drawing2D.DashStyle)(int)objLine["style"];
                penLine.Width = (int)objLine["tickness"];
                brushLine.Color = penLine.Color;

                JObject objSignal = (JObject)data["signal"];
                showSignal = (bool)objSignal["show"];
                countSignal = (int)objSignal["count"];
                penSignal.Color = Color.FromName((string)objSignal["color"]);
                penSignal.DashStyle = (System.Drawing.Drawing2D.DashStyle)(int)objSignal["style"];
                penSignal.Width = (int)objSignal["tickness"];
                brushSignal.Color = penSignal.Color;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Adds "line" and "signal" objects to the base object; the key names, including
        /// "tickness", must match Load.
        /// </summary>
        public override JObject Save()
        {
            JObject objMain = base.Save();

            JObject objLine = new JObject();
            objLine["show"] = showLine;
            objLine["count1"] = countLine1;
            objLine["count2"] = countLine2;
            objLine["color"] = penLine.Color.Name;
            objLine["style"] = (int)penLine.DashStyle;
            objLine["tickness"] = (int)penLine.Width;
            objMain["line"] = objLine;

            JObject objSignal = new JObject();
            objSignal["show"] = showSignal;
            objSignal["count"] = countSignal;
            objSignal["color"] = penSignal.Color.Name;
            objSignal["style"] = (int)penSignal.DashStyle;
            objSignal["tickness"] = (int)penSignal.Width;
            objMain["signal"] = objSignal;
            return objMain;
        }
        /// <summary>
        /// Returns one entry per shown series, pairing its display name with its item key.
        /// </summary>
        public override JArray GetObjects()
        {
            JArray items = new JArray();
            if (showLine)
            {
                items.Add(MakeObjectItem("SROC", "LINE"));
            }
            if (showSignal)
            {
                items.Add(MakeObjectItem("Signal", "SIGNAL"));
            }
            return items;
        }

        /// <summary>
        /// The setter ignores the assigned value and always stores true.
        /// </summary>
        public override bool UseFloatPoint
        {
            set
            {
                useFloatPoint = true;
            }
            get
            {
                return useFloatPoint;
            }
        }


    }
}
