/*
 * Computes a slow stochastic oscillator from the parent chart's bars and draws it as a sub-chart
 * with a fixed 0–100 scale. Set builds the per-bar values: a raw %K from each bar's close within
 * its high–low window, then two rounds of exponential smoothing that give the plotted %K and %D.
 * OnPaint maps those values to pixels, draws the 20/50/80 guides and then the drawing children,
 * and finishes with the legend from OnPaintConfigPanel. OnMouseClick repeats the legend layout to
 * hit-test it, opening a line-settings dialog or hiding a series. Save and Load keep the periods,
 * visibility and pen styles in one JSON object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TellaVio.Dialog;
using System.Globalization;
using System.Drawing.Drawing2D;
using TellaVio.Drawing;

namespace TellaVio.Component
{
    class StochasticSlow : ChartComponentBase, ObjectListDialogDelegate, LineSettingDialogDelegate
    {
        public StochasticSlow(StockChart parent)
            : base(parent)
        {
        }

        public StochasticSlow(StockChart parent, string indicator)
            : base(parent, indicator)
        {
        }

        private Pen penPK = new Pen(Color.RoyalBlue);
        private Pen penPD = new Pen(Color.Magenta);
        private SolidBrush brushPK = new SolidBrush(Color.RoyalBlue);
        private SolidBrush brushPD = new SolidBrush(Color.Magenta);
        /// <summary>
        /// Window length of the high–low range used for raw %K; these defaults match the dialog
        /// defaults of 5, 3 and 3.
        /// </summary>
        private int countPK = 5;
        /// <summary>
        /// Smoothing period for the plotted %K; Set uses it as an exponential factor 2/(n+1), not
        /// as a simple average.
        /// </summary>
        private int countPKSMA = 3;
        private int countPD = 3;
        private bool showPK = true;
        private bool showPD = true;

        /// <summary>
        /// Each resource is nulled after disposal, so a second call with disposing true skips it
        /// and does not dispose it twice.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (disposing && penPK != null)
            {
                penPK.Dispose();
                penPK = null;
            }
            if (disposing && penPD != null)
            {
                penPD.Dispose();
                penPD = null;
            }
            if (disposing && brushPK != null)
            {
                brushPK.Dispose();
                brushPK = null;
            }
            if (disposing && brushPD != null)
            {
                brushPD.Dispose();
                brushPD = null;
            }

            base.Dispose(disposing);
        }

        public override void OnPaint(PaintEventArgs e)
        {
            // Fixes the scale at 0–100 with a step of 10 on every paint, so the axis does not
            // follow the data.
            CalcMinMax();
            float range = max - min == 0 ? 1 : max - min;

            int t1 = paddingTop;
            int l1 = parent.PaddingLeft;
            int w1 = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            int h1 = Size.Height - paddingBottom - paddingTop;
            // Steps 100, 90, …, 0 are exact in float, so the equality tests below match 80, 50 and
            // 20 reliably.
            for (float i = unitMax; i >= unitMin; i -= unit)
            {
                if (i == 80 || i == 50 || i == 20)
                {
                    float temp = i;
                    string p = "";
                    if (Math.Abs(temp) >= 1000000000000)
                    {
                        temp /= 1000000000;
                        p = "G";
                    }
                    else if (Math.Abs(temp) >= 1000000000)
                    {
                        temp /= 1000000;
                        p = "M";
                    }
                    else if (Math.Abs(temp) >= 1000000)
                    {
                        temp /= 1000;
                        p = "K";
                    }

                    // With unit fixed at 10 the whole-number format is used, giving labels such as
                    // "80".
                    string u = (unit < 1 ? temp.ToString("#,##0.000", CultureInfo.InvariantCulture) : temp.ToString("#,##0", CultureInfo.InvariantCulture)) + p;
                    // Value-to-pixel mapping: 100 maps to t1 and 0 to t1+h1; with t1=10 and
                    // h1=200, the value 80 gives (100-80)/100*200+10 = 50.
                    float h = (max - i) / range * h1 + t1;
                    SizeF s = e.Graphics.MeasureString(u, parent.FontUse);
                    e.Graphics.DrawString(u, parent.FontUse, parent.TextBrush, l1 - (small ? 4 : 8) - s.Width, h - s.Height / 2 + 1);
                    e.Graphics.DrawLine(parent.PenLine, l1 - 6, h, l1, h);

                    // The midline is drawn dashed and the 80/20 bands with the zero-line pen; each
                    // level is labeled on both sides of the plot.
                    if (i == 50)
                    {
                        e.Graphics.DrawLine(parent.PenDashLine, l1, h, w1 + l1 + parent.PaddingFuture, h);
                    }
                    else
                    {
                        e.Graphics.DrawLine(parent.PenZeroLine, l1, h, w1 + l1 + parent.PaddingFuture, h);
                    }
                    e.Graphics.DrawLine(parent.PenLine, w1 + l1 + parent.PaddingFuture, h, w1 + l1 + parent.PaddingFuture + 5, h);
                    e.Graphics.DrawString(u, parent.FontUse, parent.TextBrush, w1 + l1 + parent.PaddingFuture + (small ? 6 : 10), h - s.Height / 2 + 1);

                }
            }
            e.Graphics.DrawLine(parent.PenLine, l1, Size.Height, w1 + l1 + parent.PaddingFuture, Size.Height);
            if (!IsTop)
            {
                e.Graphics.DrawLine(parent.PenLine, l1, 3, w1 + l1 + parent.PaddingFuture, 3);
            }

            int leftOffset = parent.PaddingLeft + parent.PaddingPrev;

            // Series and drawing children are clipped to the plot area so lines do not spill into
            // the axis labels.
            e.Graphics.SetClip(new Rectangle(leftOffset, 0, w1 + parent.PaddingFuture, Size.Height));

            int w = parent.CandleWidth;
            int i1 = parent.Items.Count + parent.CountFuture;
            // Plot width is capped by the space the bars plus future slots need, so a short
            // history fills only part of the panel from the right.
            int w2 = Math.Min(w1, parent.CandleWidth * i1);

            float preKPoint = float.NaN;
            float preDPoint = float.NaN;
            for (int i = 0; i < (int)Math.Ceiling((double)((float)w2 / parent.CandleWidth)); i++)
            {
                // Slot i counts from the right edge; the first CountFuture slots (after scrolling)
                // map to negative indices and stay empty as future space. items is index-aligned
                // with parent.Items because Set keeps source positions.
                int index = i - parent.ChartScroll - parent.CountFuture;
                if (index >= 0 && index < items.Count)
                {
                    JObject obj2 = items[index];
                    // Slot 0 sits at the right edge and each next slot is one candle further left.
                    int l2 = leftOffset + w2 - w * (i + 1);
                    if (l2 < leftOffset + w1 && l2 + w > leftOffset)
                    {
                        {
                            if (obj2["PK"] != null && showPK)
                            {
                                float yPoint = (float)obj2["PK"];
                                if (!float.IsNaN(preKPoint))
                                {
                                    // Joins this point to the previous slot's point, which lies
                                    // one candle to the right, so each segment spans exactly one
                                    // candle width at candle centres.
                                    e.Graphics.DrawLine(penPK, new PointF(l2 + w / 2, (max - yPoint) / range * h1 + t1), new PointF(l2 + w + w / 2, (max - preKPoint) / range * h1 + t1));
                                }
                                // The previous value is kept only for drawn, visible bars; a bar
                                // without PK leaves the chain open and the next PK bar links back
                                // to the last drawn one.
                                preKPoint = yPoint;
                            }
                            if (obj2["PD"] != null && showPD)
                            {
                                float yPoint = (float)obj2["PD"];
                                if (!float.IsNaN(preDPoint))
                                {
                                    e.Graphics.DrawLine(penPD, new PointF(l2 + w / 2, (max - yPoint) / range * h1 + t1), new PointF(l2 + w + w / 2, (max - preDPoint) / range * h1 + t1));
                                }
                                preDPoint = yPoint;
                            }
                        }
                    }
                }
            }


            // Non-crosshair children are painted inside the clip; crosshairs are painted after
            // ResetClip so they can reach the axis area.
            foreach (DrawingComponentBase child in drawingList)
            {
                if (!(child is CrossLine))
                {
                    child.OnPaint(e, leftOffset, t1, w2, h1, range, max, w, parent.ChartScroll + parent.CountFuture);
                }
            }

            e.Graphics.ResetClip();

            foreach (DrawingComponentBase child in drawingList)
            {
                if (child is CrossLine)
                {
                    child.OnPaint(e, leftOffset, t1, w2, h1, range, max, w, parent.ChartScroll + parent.CountFuture);
                }
            }

            OnPaintConfigPanel(e);
        }

        /// <summary>
        /// Lays out the legend left to right after the base entries, each label followed by a small
        /// "x"; when an entry would cross the right padding it wraps to a new row. Returns the next
        /// x position.
        /// </summary>
        public override int OnPaintConfigPanel(PaintEventArgs e)
        {
            int t = 6;
            int l = base.OnPaintConfigPanel(e);
            SizeF s = e.Graphics.MeasureString("x", parent.FontUse);
            float w = s.Width + 1;
            if (showPK)
            {
                s = e.Graphics.MeasureString("Slow STO %K(" + countPK + "," + countPKSMA + ")" , parent.FontUse);
                if (l + (int)s.Width + w > Size.Width - parent.PaddingRight)
                {
                    l = parent.PaddingLeft + 5;
                    t += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("Slow STO %K(" + countPK + "," + countPKSMA + ")", parent.FontUse, brushPK, l, t);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, l + s.Width + 1, t);
                l += (int)(s.Width + w + 5);
            }
            if (showPD)
            {
                s = e.Graphics.MeasureString("%D(" + countPD + ")", parent.FontUse);
                if (l + (int)s.Width + w > Size.Width - parent.PaddingRight)
                {
                    l = parent.PaddingLeft + 5;
                    t += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("%D(" + countPD + ")", parent.FontUse, brushPD, l, t);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, l + s.Width + 1, t);
                l += (int)(s.Width + w + 5);
            }
            return l;
        }

        /// <summary>
        /// Mirrors OnPaintConfigPanel's layout exactly to find which legend label or "x" was
        /// clicked; any change to the text or spacing there must be repeated here or clicks will
        /// miss.
        /// </summary>
        public override int OnMouseClick(MouseEventArgs e)
        {
            int t = 6;
            int l = base.OnMouseClick(e);
            int x = e.X - Location.X;
            int y = e.Y - Location.Y;
            Graphics g = parent.CreateGraphics();
            SizeF s = g.MeasureString("x", parent.FontUse);
            float w = s.Width + 1;
            if (showPK)
            {
                s = g.MeasureString("Slow STO %K(" + countPK + "," + countPKSMA + ")", parent.FontUse);
                if (l + (int)s.Width + w > Size.Width - parent.PaddingRight)
                {
                    l = parent.PaddingLeft + 5;
                    t += parent.FontUse.Height + 3;
                }
                // A click on the label text opens the %K line settings.
                if (x >= l && x < l + s.Width && y >= t && y < t + parent.FontUse.Height + 3)
                {
                    OnshowPKSetting();
                }
                // A click on the "x" hides %K, repaints and persists the change.
                if (x >= l + s.Width + 1 && x < l + s.Width + w && y >= t && y < t + parent.FontUse.Height + 3)
                {
                    showPK = false;
                    parent.Invalidate();
                    parent.Save();
                }
                l += (int)(s.Width + w + 5);
            }
            if (showPD)
            {
                s = g.MeasureString("%D" + "(" + countPD + ")", parent.FontUse);
                if (l + (int)s.Width + w > Size.Width - parent.PaddingRight)
                {
                    l = parent.PaddingLeft + 5;
                    t += parent.FontUse.Height + 3;
                }
                if (x >= l && x < l + s.Width && y >= t && y < t + parent.FontUse.Height + 3)
                {
                    OnshowPDSetting();
                }
                if (x >= l + s.Width + 1 && x < l + s.Width + w && y >= t && y < t + parent.FontUse.Height + 3)
                {
                    showPD = false;
                    parent.Invalidate();
                    parent.Save();
                }
                l += (int)(s.Width + w + 5);
            }
            // The Graphics comes from CreateGraphics only for text measuring and must be released
            // here.
            g.Dispose();
            return l;
        }

        protected override void OnShowConfig()
        {
            // Entries are added in %K, %D order because OnApplyConfigData reads them back by
            // position.
            JArray data = new JArray();
            data.Add(MakeConfigList("%K", showPK));
            data.Add(MakeConfigList("%D", showPD));
            ObjectListDialog dialog = new ObjectListDialog(data);
            dialog.Delegate = this;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyConfigData(dialog.getData());
            }
            dialog.Dispose();
        }

        public void OnApplyConfigData(JArray data)
        {
            showPK = (bool)data[0]["show"];
            showPD = (bool)data[1]["show"];
            parent.Invalidate();
            parent.Save();
        }

        /// <summary>
        /// Makes both series visible again; the indicator argument is not read.
        /// </summary>
        public override void ShowIndicator(string indicator)
        {
            showPK = true;
            showPD = true;
        }

        /// <summary>
        /// Opens the %K style dialog; Tag 1 tells OnApplyLineSetting which series to update, and
        /// Value1/Value2 carry the window and smoothing periods.
        /// </summary>
        void OnshowPKSetting()
        {
            LineSettingDialog dialog = new LineSettingDialog();
            dialog.Tag = 1;
            dialog.Delegate = this;
            dialog.DefaultColor = Color.RoyalBlue;
            dialog.DefaultType = DashStyle.Solid;
            dialog.DefaultTickness = 1;
            dialog.DefaultFill = Color.Black;
            dialog.DefaultValue1 = 5;
            dialog.DefaultValue2 = 3;
            dialog.Color = penPK.Color;
            dialog.Type = penPK.DashStyle;
            dialog.Tickness = (int)penPK.Width;
            dialog.Fill = Color.Black;
            dialog.Value1 = countPK;
            dialog.Value2 = countPKSMA;
            dialog.ApplyDisable();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyLineSetting(dialog);
            }
            dialog.Dispose();
        }
        /// <summary>
        /// Same as the %K dialog but with Tag 2 and a single period value.
        /// </summary>
        void OnshowPDSetting()
        {
            LineSettingDialog dialog = new LineSettingDialog();
            dialog.Tag = 2;
            dialog.Delegate = this;
            dialog.DefaultColor = Color.Magenta;
            dialog.DefaultType = DashStyle.Solid;
            dialog.DefaultTickness = 1;
            dialog.DefaultFill = Color.Black;
            dialog.DefaultValue1 = 3;
            dialog.Color = penPD.Color;
            dialog.Type = penPD.DashStyle;
            dialog.Tickness = (int)penPD.Width;
            dialog.Fill = Color.Black;
            dialog.Value1 = countPD;
            dialog.ApplyDisable();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyLineSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Applies a confirmed dialog to the series chosen by Tag. Brush colors follow the pen so
        /// the legend text matches its line. Values are recomputed through Set only when a period
        /// changed; style-only edits just repaint.
        /// </summary>
        public void OnApplyLineSetting(LineSettingDialog dialog)
        {
            switch ((int)dialog.Tag)
            {
                case 1:
                    penPK.Color = dialog.Color;
                    brushPK.Color = dialog.Color;
                    penPK.DashStyle = dialog.Type;
                    penPK.Width = dialog.Tickness;
                    if (countPK != dialog.Value1 || countPKSMA != dialog.Value2)
                    {
                        countPK = dialog.Value1;
                        countPKSMA = dialog.Value2;
                        Set(parent.Items);
                    }
                    break;
                case 2:
                    penPD.Color = dialog.Color;
                    brushPD.Color = dialog.Color;
                    penPD.DashStyle = dialog.Type;
                    penPD.Width = dialog.Tickness;
                    if (countPD != dialog.Value1)
                    {
                        countPD = dialog.Value1;
                        Set(parent.Items);
                    }
                    break;
            }
            parent.Invalidate();
            parent.Save();
        }

        /// <summary>
        /// Builds the crosshair readout: one tab-separated line per visible series that has a value
        /// at this index, with three decimals; outside the range it returns an empty string.
        /// </summary>
        public override string MakeCrossLineData(int index)
        {
            string result = "";
            if (index >= 0 && index < items.Count)
            {
                if (items[index]["PK"] != null && showPK)
                {
                    float VPK = (float)items[index]["PK"];
                    result += "Slow STO %K\t" + VPK.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
                if (items[index]["PD"] != null && showPD)
                {
                    float VPD = (float)items[index]["PD"];
                    result += "Slow STO %D\t" + VPD.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
            }
            return result;
        }

        /// <summary>
        /// Rebuilds all values from the source bars, keeping each result at the same index as its
        /// bar. Entries exist only for indices below Count-countPK+1, the ones with a full window
        /// toward higher indices. With 10 bars and countPK 5, indices 0–5 get an entry; index 5
        /// uses bars 5–9. Fewer bars than countPK gives an empty list.
        /// </summary>
        public override void Set(List<JObject> items)
        {
            this.items.Clear();

            for (int i = items.Count - 1; i >= 0; i--)
            {
                float c = (float)items[i]["last"];
                if (i < items.Count - countPK + 1)
                {
                    float low, high;
                    GetHighLow(items, i, i + countPK - 1, out low, out high);
                    JObject obj = new JObject();
                    float diff = high - low;
                    // A flat window would divide by zero; using 1 instead keeps the value finite.
                    if (diff == 0)
                    {
                        diff = 1;
                    }
                    obj["FK"] = ((c - low) / diff * 100);

                    // Inserting at the front while walking downward leaves the entries in
                    // ascending index order, aligned with the source list.
                    this.items.Insert(0, obj);
                }
            }


            // Exponential smoothing of raw %K, walking from the highest index down; the first
            // value seeds the average unchanged.
            float pre = 0;
            float per = 2.0f / (countPKSMA + 1);
            for (int i = this.items.Count - 1; i >= 0; i--)
            {
                float o = (float)this.items[i]["FK"];
                if (i < this.items.Count - 1)
                {
                    o = per * (o - pre) + pre;
                }

                // The first countPKSMA-1 smoothed values are treated as warm-up and get no PK.
                // With 6 entries and countPKSMA 3, the factor is 0.5 and PK is set on indices 0–3
                // only.
                if (i < this.items.Count - countPKSMA + 1)
                {
                    this.items[i]["PK"] = o;
                }

                pre = o;
            }

            // Second exponential smoothing, over the PK values only, to produce %D.
            float pre2 = 0;
            float per2 = 2.0f / (countPD + 1);
            for (int i = this.items.Count - 1; i >= 0; i--)
            {
                if (this.items[i]["PK"] != null)
                {
                    float o = (float)this.items[i]["PK"];
                    // The first entry that has PK, at index Count-countPKSMA, seeds the average
                    // unsmoothed.
                    if (i < this.items.Count - countPKSMA + 1 - 1)
                    {
                        o = per2 * (o - pre2) + pre2;
                    }

                    // Skips another countPD-1 warm-up values. Continuing the example with countPD
                    // 3, the limit is 6-3+1-3+1 = 2, so PD is stored on indices 0 and 1.
                    if (i < this.items.Count - countPKSMA + 1 - countPD + 1)
                    {
                        this.items[i]["PD"] = o;
                    }

                    pre2 = o;
                }
            }
        }

        /// <summary>
        /// Returns the lowest low and highest high over the inclusive range from..to; the caller
        /// keeps to within the list.
        /// </summary>
        private void GetHighLow(List<JObject> items, int from, int to, out float min, out float max)
        {
            min = float.MaxValue;
            max = float.MinValue;
            for (int i = from; i <= to; i++)
            {
                float h = (float)items[i]["high"];
                float l = (float)items[i]["low"];
                min = Math.Min(min, l);
                max = Math.Max(max, h);
            }
        }

        /// <summary>
        /// These incremental overloads do nothing, so added bars change the values only when Set
        /// runs again.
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

        private void CalcMinMax()
        {
            min = 0;
            max = 100;
            unit = 10;
            unitMin = 0;
            unitMax = 100;
        }

        /// <summary>
        /// Any missing key or bad cast throws and is swallowed; settings assigned before the
        /// failure stay applied, and the rest keep their current values.
        /// </summary>
        public override void Load(JObject data)
        {
            try
            {
                JObject PK = (JObject)data["PK"];
                showPK = (bool)PK["show"];
                countPK = (int)PK["count"];
                countPKSMA = (int)PK["countSMA"];
                // Colors round-trip through their names, matching the Color.Name that Save writes.
                penPK.Color = Color.FromName((string)PK["color"]);
                penPK.DashStyle = (DashStyle)(int)PK["style"];
                penPK.Width = (int)PK["tickness"];
                brushPK.Color = penPK.Color;
                JObject PD = (JObject)data["PD"];
                showPD = (bool)PD["show"];
                countPD = (int)PD["count"];
                penPD.Color = Color.FromName((string)PD["color"]);
                penPD.DashStyle = (DashStyle)(int)PD["style"];
                penPD.Width = (int)PD["tickness"];
                brushPD.Color = penPD.Color;
            }
            catch (Exception)
            {
            }
        }

        public override JObject Save()
        {
            // Keys written here must match the ones Load reads; widths are stored as whole
            // numbers, so fractional pen widths are truncated.
            JObject data = base.Save();
            JObject PK = new JObject();
            PK["show"] = showPK;
            PK["count"] = countPK;
            PK["countSMA"] = countPKSMA;
            PK["color"] = penPK.Color.Name;
            PK["style"] = (int)penPK.DashStyle;
            PK["tickness"] = (int)penPK.Width;
            data["PK"] = PK;
            JObject PD = new JObject();
            PD["show"] = showPD;
            PD["count"] = countPD;
            PD["color"] = penPD.Color.Name;
            PD["style"] = (int)penPD.DashStyle;
            PD["tickness"] = (int)penPD.Width;
            data["PD"] = PD;
            return data;
        }

        /// <summary>
        /// Lists only the visible series, so hidden ones do not appear in the object list.
        /// </summary>
        public override JArray GetObjects()
        {
            JArray result = new JArray();
            if (showPK)
            {
                result.Add(MakeObjectItem("%K", "PK"));
            }
            if (showPD)
            {
                result.Add(MakeObjectItem("%D", "PD"));
            }
            return result;
        }

        public override bool UseFloatPoint
        {
            get
            {
                return useFloatPoint;
            }
            // Any assignment, true or false, sets the flag to true.
            set
            {
                useFloatPoint = true;
            }
        }
    }
}
