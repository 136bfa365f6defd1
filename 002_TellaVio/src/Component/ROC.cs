/*
 * Draws a rate-of-change indicator panel for a stock chart. Set turns the parent's price items
 * into percentage changes over countLine bars, then smooths them into an exponential signal line
 * over countSignal bars. On each paint, CalcMinMax fits the vertical scale to the visible values.
 * OnPaint then draws the grid, both series, the drawing objects and the legend. The legend layout
 * in OnPaintConfigPanel is recomputed in OnMouseClick for hit testing, so the two must stay in
 * step. Line style, periods and visibility round-trip through Save and Load and are changed
 * through dialogs that call back into this class.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;
using Newtonsoft.Json.Linq;
using TellaVio.Drawing;
using TellaVio.Dialog;

namespace TellaVio.Component
{
    /// <summary>
    /// Indicator component whose items list holds one JObject per bar, with "LINE" and possibly
    /// "SIGNAL" values, at the same index as the parent's source item.
    /// </summary>
    public class ROC : ChartComponentBase, ObjectListDialogDelegate, LineSettingDialogDelegate
    {
        /// <summary>
        /// Each pen is paired with a brush of the same colour, used for the legend text.
        /// OnApplyLineSetting and Load keep each pair in sync.
        /// </summary>
        private Pen penLine = new Pen(Color.RoyalBlue);
        private Pen penSignal = new Pen(Color.Magenta);
        private SolidBrush brushLine = new SolidBrush(Color.RoyalBlue);
        private SolidBrush brushSignal = new SolidBrush(Color.Magenta);

        /// <summary>
        /// countLine is the look-back distance for the rate of change. countSignal is the smoothing
        /// period of the signal line.
        /// </summary>
        private int countLine = 12;
        private int countSignal = 9;
        private bool showLine = true;
        private bool showSignal = true;

        public ROC(StockChart parent)
            : base(parent)
        {
        }

        public ROC(StockChart parent, string indicator)
            : base(parent, indicator)
        {
        }

        /// <summary>
        /// Releases the pens and brushes and nulls them, so a second dispose call skips them.
        /// </summary>
        public override void Dispose(bool disposing)
        {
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

            base.Dispose(disposing);
        }

        /// <summary>
        /// Fits the scale first, because every y coordinate below depends on the max, min and unit
        /// values that CalcMinMax sets. A flat range falls back to a divisor of 1 to avoid dividing
        /// by zero.
        /// </summary>
        public override void OnPaint(PaintEventArgs e)
        {
            CalcMinMax();
            float diff = (max - min) == 0 ? 1 : max - min;

            int top = this.paddingTop;
            int left = parent.PaddingLeft;
            int width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            int height = Size.Height - paddingBottom - paddingTop;

            // Walks grid levels from the top label down to the bottom one, drawing labels on both
            // sides, tick marks and a horizontal rule for each.
            for (float ut = unitMax; ut >= unitMin; ut -= unit)
            {
                // Large magnitudes are shortened with a letter suffix. Labels show three decimals
                // when the step is below 1, otherwise whole numbers with thousands separators.
                float udisp = ut;
                string unitName = "";
                if (Math.Abs(udisp) >= 1000000000000)
                {
                    udisp = udisp / 1000000000;
                    unitName = "G";
                }
                else if (Math.Abs(udisp) >= 1000000000)
                {
                    udisp = udisp / 1000000;
                    unitName = "M";
                }
                else if (Math.Abs(udisp) >= 1000000)
                {
                    udisp = udisp / 1000;
                    unitName = "K";
                }

                string unitDisp = (unit < 1 ? udisp.ToString("#,##0.000", CultureInfo.InvariantCulture) : udisp.ToString("#,##0", CultureInfo.InvariantCulture)) + unitName;

                // Maps a value to a pixel row: max lands on top and min on top + height. For
                // example, max 20, min -10, height 300, top 10 puts 5 at (20-5)/30*300+10 = 160.
                float y = (max - ut) / diff * height + top;

                var size = e.Graphics.MeasureString(unitDisp, parent.FontUse);
                e.Graphics.DrawString(unitDisp, parent.FontUse, parent.TextBrush, left - (small ? 4 : 8) - size.Width, y - size.Height / 2 + 1);
                e.Graphics.DrawLine(parent.PenLine, left - 6, y, left, y);
                // Only an exact zero level gets the zero-line pen. CalcMinMax realigns the grid to
                // the final step when the range spans zero, so that this level exists.
                if (ut == 0)
                {
                    e.Graphics.DrawLine(parent.PenZeroLine, left, y, width + left + parent.PaddingFuture, y);
                }
                else
                {
                    e.Graphics.DrawLine(parent.PenDashLine, left, y, width + left + parent.PaddingFuture, y);
                }
                e.Graphics.DrawLine(parent.PenLine, width + left + parent.PaddingFuture, y, width + left + parent.PaddingFuture + 5, y);
                e.Graphics.DrawString(unitDisp, parent.FontUse, parent.TextBrush, width + left + parent.PaddingFuture + (small ? 6 : 10), y - size.Height / 2 + 1);
            }

            e.Graphics.DrawLine(parent.PenLine, left, Size.Height, width + left + parent.PaddingFuture, Size.Height);
            if (IsTop == false)
            {
                e.Graphics.DrawLine(parent.PenLine, left, 3, width + left + parent.PaddingFuture, 3);
            }

            // Series and drawings are clipped to the plot area, including the future padding. This
            // keeps them off the axis labels.
            left += parent.PaddingPrev;
            e.Graphics.SetClip(new Rectangle(left, 0, width + parent.PaddingFuture, Size.Height));
            int cpos = parent.ChartScroll + parent.CountFuture;
            int weekChk = parent.CandleWidth;
            int itemTotal = parent.Items.Count + parent.CountFuture;
            int wn = Math.Min(width, parent.CandleWidth * itemTotal);
            float curLine = float.NaN, curSignal = float.NaN;
            // Column i counts from the right edge. The data index is i shifted by the scroll
            // offset and the future slots, so index 0 is the rightmost real bar when not scrolled.
            for (int i = 0; i < (int)Math.Ceiling((float)wn / parent.CandleWidth); i++)
            {
                int index = i - parent.ChartScroll - parent.CountFuture;
                if ((index >= 0) && (index < items.Count))
                {
                    JObject item = items[index];
                    // Left edge of this bar's slot, measured back from the right end of the used
                    // width wn.
                    int x1 = (int)(left + wn - parent.CandleWidth * (i + 1));
                    if ((x1 < (left + width)) && ((x1 + parent.CandleWidth) > left))
                    {
                        if ((item["LINE"] != null) && showLine)
                        {
                            float curv = (float)item["LINE"];
                            // Each point is joined to the previously drawn point, which sits one
                            // candle to the right. The first point only seeds curLine, because it
                            // starts as NaN.
                            if (float.IsNaN(curLine) == false)
                            {
                                e.Graphics.DrawLine(penLine,
                                    x1 + parent.CandleWidth / 2, (max - curv) / diff * height + top,
                                    x1 + parent.CandleWidth + parent.CandleWidth / 2, (max - curLine) / diff * height + top);
                            }
                            curLine = curv;
                        }

                        if ((item["SIGNAL"] != null) && showSignal)
                        {
                            float curv = (float)item["SIGNAL"];
                            if (float.IsNaN(curSignal) == false)
                            {
                                e.Graphics.DrawLine(penSignal,
                                    x1 + parent.CandleWidth / 2, (max - curv) / diff * height + top,
                                    x1 + parent.CandleWidth + parent.CandleWidth / 2, (max - curSignal) / diff * height + top);
                            }
                            curSignal = curv;
                        }
                    }
                    ++cpos;
                }
            }

            // Drawing objects other than crosslines are painted inside the clip.
            foreach (var o in this.drawingList)
            {
                if ((o is CrossLine) == false)
                    o.OnPaint(e, left, top, wn, height, diff, max, parent.CandleWidth, parent.ChartScroll + parent.CountFuture);
            }

            // Crosslines are painted after the clip is removed, so they can reach outside the plot
            // area.
            e.Graphics.ResetClip();

            foreach (var o in this.drawingList)
            {
                if ((o is CrossLine) == true)
                    o.OnPaint(e, left, top, wn, height, diff, max, parent.CandleWidth, parent.ChartScroll + parent.CountFuture);
            }
            OnPaintConfigPanel(e);
        }

        #region EVENT

        /// <summary>
        /// Appends the legend entries after whatever the base class drew. result is the running x
        /// position and left is the running y row. An entry that would pass the right padding wraps
        /// to a new row one font height plus 3 pixels lower. Each entry is a coloured "ROC(n)" or
        /// "Signal(n)" label followed by an "x" marker. The returned x lets callers continue the
        /// layout.
        /// </summary>
        public override int OnPaintConfigPanel(PaintEventArgs e)
        {
            int left = 6;
            int result = base.OnPaintConfigPanel(e);

            SizeF size = e.Graphics.MeasureString("x", this.parent.FontUse);
            float padding = size.Width + 1;
            if (showLine == true)
            {
                size = e.Graphics.MeasureString("ROC(" + countLine + ")", this.parent.FontUse);
                if (result + (int)size.Width + padding > Size.Width - parent.PaddingRight)
                {
                    result = parent.PaddingLeft + 5;
                    left += parent.FontUse.Height + 3;
                }

                e.Graphics.DrawString("ROC(" + countLine + ")", parent.FontUse, brushLine, result, left);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, result + size.Width + 1, left);
                result += (int)(size.Width + padding + 5);
            }

            if (showSignal == true)
            {
                size = e.Graphics.MeasureString("Signal(" + countSignal + ")", this.parent.FontUse);
                if (result + (int)size.Width + padding > Size.Width - parent.PaddingRight)
                {
                    result = parent.PaddingLeft + 5;
                    left += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("Signal(" + countSignal + ")", parent.FontUse, brushSignal, result, left);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, result + size.Width + 1, left);
                result += (int)(size.Width + padding + 5);
            }

            return result;
        }

        /// <summary>
        /// Repeats the legend layout of OnPaintConfigPanel with the same measurements, so clicks
        /// land on what was drawn. Any change to one layout must be mirrored in the other. Clicking
        /// a label opens its line settings. Clicking its "x" hides that series, then repaints and
        /// saves.
        /// </summary>
        public override int OnMouseClick(MouseEventArgs e)
        {
            int left = 6;
            int result = base.OnMouseClick(e);

            // Mouse coordinates are made relative to this component's location, matching the
            // panel-local coordinates used when painting.
            int x = e.X - Location.X;
            int y = e.Y - Location.Y;

            // A temporary Graphics object from the parent supplies text measurements outside of a
            // paint event. It is disposed before returning.
            Graphics g = parent.CreateGraphics();
            SizeF size = g.MeasureString("x", this.parent.FontUse);
            float padding = size.Width + 1;
            if (showLine == true)
            {
                size = g.MeasureString("ROC(" + countLine + ")", this.parent.FontUse);
                if (result + (int)size.Width + padding > Size.Width - parent.PaddingRight)
                {
                    result = parent.PaddingLeft + 5;
                    left += parent.FontUse.Height + 3;
                }
                if ((x >= result) && (x < (result + size.Width)) && (y >= left) && (y < (left + parent.FontUse.Height + 3)))
                {
                    OnShowLineSetting();
                }
                if ((x >= result + size.Width + 1) && (x < (result + size.Width + padding)) && (y >= left) && (y < (left + parent.FontUse.Height + 3)))
                {
                    showLine = false;
                    parent.Invalidate();
                    parent.Save();
                }
                result += (int)(size.Width + padding + 5);
            }

            if (showSignal == true)
            {
                size = g.MeasureString("Signal(" + countSignal + ")", this.parent.FontUse);
                if (result + (int)size.Width + padding > Size.Width - parent.PaddingRight)
                {
                    result = parent.PaddingLeft + 5;
                    left += parent.FontUse.Height + 3;
                }
                if ((x >= result) && (x < (result + size.Width)) && (y >= left) && (y < (left + parent.FontUse.Height + 3)))
                {
                    OnShowSignalSetting();
                }
                if ((x >= result + size.Width + 1) && (x < (result + size.Width + padding)) && (y >= left) && (y < (left + parent.FontUse.Height + 3)))
                {
                    showSignal = false;
                    parent.Invalidate();
                    parent.Save();
                }
                result += (int)(size.Width + padding + 5);
            }
            g.Dispose();
            return result;
        }

        /// <summary>
        /// The entry order here, ROC then Signal, is the order OnApplyConfigData reads back by
        /// index 0 and 1.
        /// </summary>
        protected override void OnShowConfig()
        {
            JArray objects = new JArray();
            objects.Add(MakeConfigList("ROC", showLine));
            objects.Add(MakeConfigList("Signal", showSignal));

            ObjectListDialog dialog = new ObjectListDialog(objects);
            dialog.Delegate = this;

            if (dialog.ShowDialog() == DialogResult.OK)
                OnApplyConfigData(dialog.getData());
            dialog.Dispose();
        }

        /// <summary>
        /// Expects the two-entry array built in OnShowConfig. Each entry's "show" flag sets the
        /// matching series' visibility, then the chart repaints and persists.
        /// </summary>
        public void OnApplyConfigData(JArray data)
        {
            showLine = (bool)data[0]["show"];
            showSignal = (bool)data[1]["show"];
            
            parent.Invalidate();
            parent.Save();
        }

        /// <summary>
        /// Makes both series visible whatever indicator name is passed.
        /// </summary>
        public override void ShowIndicator(string indicator)
        {
            showLine = true;
            showSignal = true;
        }

        /// <summary>
        /// Tag 1 marks this dialog as the ROC line editor for OnApplyLineSetting. The defaults are
        /// the initial field values, and the current pen and period prefill the editor.
        /// </summary>
        private void OnShowLineSetting()
        {
            LineSettingDialog dialog = new LineSettingDialog();
            dialog.Tag = 1;
            dialog.Delegate = this;
            dialog.DefaultColor = Color.RoyalBlue;
            dialog.DefaultType = System.Drawing.Drawing2D.DashStyle.Solid;
            dialog.DefaultTickness = 1;
            dialog.DefaultFill = Color.Black;
            dialog.DefaultValue1 = 12;

            dialog.Color = this.penLine.Color;
            dialog.Type = this.penLine.DashStyle;
            dialog.Tickness = (int)this.penLine.Width;
            dialog.Fill = Color.Black;
            dialog.Value1 = this.countLine;
            dialog.ApplyDisable();

            if (dialog.ShowDialog() == DialogResult.OK)
                OnApplyLineSetting(dialog);
            dialog.Dispose();
        }

        /// <summary>
        /// Same as OnShowLineSetting for the signal line, tagged 2 and prefilled from the signal
        /// pen and period.
        /// </summary>
        private void OnShowSignalSetting()
        {
            LineSettingDialog dialog = new LineSettingDialog();
            dialog.Tag = 2;
            dialog.Delegate = this;
            dialog.DefaultColor = Color.Magenta;
            dialog.DefaultType = System.Drawing.Drawing2D.DashStyle.Solid;
            dialog.DefaultTickness = 1;
            dialog.DefaultFill = Color.Black;
            dialog.DefaultValue1 = 9;

            dialog.Color = this.penSignal.Color;
            dialog.Type = this.penSignal.DashStyle;
            dialog.Tickness = (int)this.penSignal.Width;
            dialog.Fill = Color.Black;
            dialog.Value1 = this.countSignal;
            dialog.ApplyDisable();

            if (dialog.ShowDialog() == DialogResult.OK)
                OnApplyLineSetting(dialog);
            dialog.Dispose();
        }

        /// <summary>
        /// Applies colour, dash style and width to the pen and legend brush chosen by the dialog's
        /// tag. A changed period rebuilds the whole series through Set from the parent's items. A
        /// new ROC period therefore also recomputes the signal line, which is derived from it.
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

        /// <summary>
        /// Builds the crossline readout for one bar as tab-separated name and value rows with three
        /// decimals, one row per shown series that has a value. An out-of-range index gives an
        /// empty string.
        /// </summary>
        public override string MakeCrossLineData(int index)
        {
            string data = "";
            if ((index >= 0) && (index < items.Count))
            {
                if ((items[index]["LINE"] != null) && showLine)
                {
                    float value = (float)items[index]["LINE"];
                    data += "ROC\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }

                if ((items[index]["SIGNAL"] != null) && showSignal)
                {
                    float value = (float)items[index]["SIGNAL"];
                    data += "Signal\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
            }
            return data;
        }

        /// <summary>
        /// Rebuilds both series from scratch. ROC at bar i compares its "last" price with the one
        /// countLine positions later in the list: (d - dp) / dp * 100. For example, 110 against 100
        /// gives 10. A zero earlier price yields 0 instead of dividing. Only the first Count -
        /// countLine bars get a value, so a list no longer than countLine leaves items empty.
        /// </summary>
        public override void Set(List<JObject> items)
        {
            this.items.Clear();
            // The loop runs from the end and inserts at the front, so each output item keeps the
            // same index as its source bar.
            for (int i = items.Count - 1; i >= 0; --i)
            {
                if (i < (items.Count - countLine))
                {
                    float d = (float)items[i]["last"];
                    float dp = (float)items[i + countLine]["last"];

                    JObject obj = new JObject();

                    if (dp == 0)
                    {
                        obj["LINE"] = 0;
                    }
                    else
                    {
                        obj["LINE"] = (float)(d - dp) / (float)dp * 100.0f;
                    }

                    this.items.Insert(0, obj);
                }
            }

            // Signal is an exponential average run from the last item toward index 0. With
            // countSignal 9 the weight is 0.2, so a previous value of 10 and a ROC of 15 give
            // 0.2*(15-10)+10 = 11. The last item gets no SIGNAL and only seeds the average with
            // its own ROC value.
            float prev = 0;
            float multiple = 2.0f / (countSignal + 1);
            for (int i = this.items.Count - 1; i >= 0; --i)
            {
                float v = (float)this.items[i]["LINE"];
                float s = v;
                if (i < (this.items.Count - 1))
                {
                    s = multiple * (v - prev) + prev;
                    this.items[i]["SIGNAL"] = s;
                }
                prev = s;
            }
        }

        /// <summary>
        /// Multiplies the change in "last" between item and itemprev by item's "vol".
        /// </summary>
        private static float GetValue(JObject item, JObject itemprev)
        {
            float last = (float)item["last"], lastp = (float)itemprev["last"];
            float fml = last - lastp;
            float vol = (float)item["vol"];
            return fml * vol;
        }

        /// <summary>
        /// The incremental add overrides do nothing, so new bars are reflected only when Set
        /// rebuilds the series.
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
        /// Finds the range of the shown series over the bars currently on screen and derives the
        /// grid step and label bounds. If no visible value exists, the previous scale fields are
        /// left as they were.
        /// </summary>
        private void CalcMinMax()
        {
            int cpos = parent.ChartScroll + parent.CountFuture;
            int weekChk = parent.CandleWidth;
            int wnttl = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            float max = float.MinValue, min = float.MaxValue;
            bool getdata = false;
            int itemTotal = parent.Items.Count + parent.CountFuture;
            int wn = Math.Min(wnttl, parent.CandleWidth * itemTotal);
            // Uses the same column-to-index mapping as OnPaint, so the scale covers exactly the
            // bars that get drawn.
            for (int i = 0; i < (int)Math.Ceiling((float)wn / parent.CandleWidth); i++)
            {
                int index = i - parent.ChartScroll - parent.CountFuture;
                if ((index >= 0) && (index < items.Count))
                {
                    JObject item = items[index];
                    int x1 = (int)(parent.PaddingLeft + wnttl - parent.CandleWidth * (i + 1));
                    if ((x1 < (parent.PaddingLeft + wnttl)) && ((x1 + parent.CandleWidth) > parent.PaddingLeft))
                    {
                        if ((item["LINE"] != null) && showLine)
                        {
                            float curv = (float)item["LINE"];
                            max = Math.Max(curv, max);
                            min = Math.Min(curv, min);
                            getdata = true;
                        }

                        if ((item["SIGNAL"] != null) && showSignal)
                        {
                            float curv = (float)item["SIGNAL"];
                            max = Math.Max(curv, max);
                            min = Math.Min(curv, min);
                            getdata = true;
                        }
                    }
                    ++cpos;
                }
            }
            // A flat range is widened to include zero, or set to 0..50 when every value is zero,
            // so later steps never work with a zero span.
            if (getdata)
            {
                float diff = max - min;
                if (diff == 0)
                {
                    if (max > 0)
                    {
                        min = 0.0f;
                    }
                    else if (max < 0)
                    {
                        max = 0.0f;
                    }
                    else
                    {
                        max = 50.0f;
                        min = 0.0f;
                    }
                    diff = max - min;
                }

                // Scales the span into roughly 5 to 50 by powers of ten to pick a base step. For a
                // span of 3.2, diff becomes 320 with digit 100, then 32 with digit2 10, so unit =
                // 10/100 = 0.1.
                float digit = 1.0f;
                while (diff < 50)
                {
                    diff *= 10;
                    digit *= 10;
                }

                float digit2 = 1.0f;
                while (diff > 50)
                {
                    diff /= 10;
                    digit2 *= 10;
                }

                unit = digit2;
                unit /= digit;
                // Pads the range by 5% on each side. Label bounds are snapped inward to multiples
                // of the step, so labels stay within the padded range.
                float plus = Math.Abs((max - min) * 0.05f);
                max += plus;
                min -= plus;

                unitMax = (float)Math.Floor(max / unit) * unit;
                unitMin = (float)Math.Ceiling(min / unit) * unit;

                // Doubles the step until there are at most 5 intervals on a big panel, or 3
                // otherwise. For a padded span of 3.52 at step 0.1, about 35 intervals become 17,
                // then 8, then 4 at step 0.8.
                int units = (int)((unitMax - unitMin) / unit);
                int unitmax = 5;
                if (this.IsBig != true)
                    unitmax = 3;
                while(units > unitmax)
                {
                    unit *= 2;
                    units = (int)((unitMax - unitMin) / unit);
                }

                // When the range crosses zero, the bounds are snapped again to the final step, so
                // one grid level falls exactly on 0 for the zero line.
                if ((unitMax > 0) && (unitMin < 0))
                {
                    unitMax = (float)Math.Floor(max / unit) * unit;
                    unitMin = (float)Math.Ceiling(min / unit) * unit;
                }

                this.max = max;
                this.min = min;
            }
        }

        /// <summary>
        /// Reads the "line" and "signal" sections written by Save. Any missing or mistyped field
        /// throws partway and is swallowed, so settings read before that point stay applied and the
        /// rest keep their current values. Brush colours are copied from the loaded pen colours.
        /// </summary>
        public override void Load(JObject data)
        {
            try
            {
                JObject line = (JObject)data["line"];
                showLine = (bool)line["show"];
                countLine = (int)line["count"];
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
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds "line" and "signal" sections to the base data, with visibility, period, colour
        /// name, dash style as an integer and width as an integer. Load expects this same shape.
        /// </summary>
        public override JObject Save()
        {
            JObject data = base.Save();

            JObject line = new JObject();
            line["show"] = showLine;
            line["count"] = countLine;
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

            return data;
        }

        /// <summary>
        /// Lists only the series that are currently shown, each pairing its display name with its
        /// item key.
        /// </summary>
        public override JArray GetObjects()
        {
            JArray objects = new JArray();
            if (showLine)
            {
                objects.Add(MakeObjectItem("ROC", "LINE"));
            }
            if (showSignal)
            {
                objects.Add(MakeObjectItem("Signal", "SIGNAL"));
            }
            return objects;
        }

        /// <summary>
        /// The getter returns the stored flag, but any assignment stores true whatever value is
        /// given.
        /// </summary>
        public override bool UseFloatPoint
        {
            get { return this.useFloatPoint; }
            set { this.useFloatPoint = true; }
        }
    }
}
