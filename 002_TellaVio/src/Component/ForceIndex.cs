/*
 * Computes Elder's Force Index from a newest-first list of bars, as a per-bar price change times
 * volume smoothed by an exponential moving average, plus a second moving average of that line as a
 * signal. It draws both in a chart pane with an auto-scaled value axis. Set rebuilds the series
 * from the parent's bars. OnPaint first calls CalcMinMax, which refreshes the shared max, min and
 * unit fields that the axis and line drawing read. The legend drawn by OnPaintConfigPanel is
 * hit-tested by OnMouseClick using the same layout arithmetic, so the two must change together;
 * settings persist through Save and Load.
 */
using System;
using System.Globalization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TellaVio.Drawing;
using TellaVio.Dialog;

namespace TellaVio.Component
{
    //
    //  ForceIndex of Alexander Elder
    //
    public class ForceIndex : ChartComponentBase, ObjectListDialogDelegate, LineSettingDialogDelegate
    {
        //fields
        private Pen penLine = new Pen(Color.RoyalBlue);
        /// <summary>
        /// The pens draw the two series, and the brushes color their legend labels;
        /// OnApplyLineSetting and Load keep each brush's color equal to its pen's color.
        /// </summary>
        private Pen penSignal = new Pen(Color.Magenta);
        private SolidBrush brushLine = new SolidBrush(Color.RoyalBlue);
        private SolidBrush brushSignal = new SolidBrush(Color.Magenta);

        /// <summary>
        /// countLine is the smoothing period of the Force Index and also sets how many oldest bars
        /// Set computes but does not store; countSignal is the smoothing period of the signal line.
        /// </summary>
        private int countLine = 13;
        private int countSignal = 9;

        /// <summary>
        /// These flags gate drawing, scaling, crosshair text, legend entries, hit-testing and
        /// GetObjects for each series; the legend's delete button clears them and ShowIndicator
        /// sets them again.
        /// </summary>
        private bool showLine = true;
        private bool showSignal = true;

        //properties
        public override bool UseFloatPoint
        {
            // Reads the base field, but any assignment through this property stores false.
            get { return this.useFloatPoint; }
            set { useFloatPoint = false; }
        }

        //constructor
        public ForceIndex(StockChart parent) : base(parent)
        {
        }
        /// <summary>
        /// Passes the indicator string to the base constructor only; this class keeps no copy of
        /// it.
        /// </summary>
        public ForceIndex(StockChart parent, string indicator) : base(parent, indicator)
        {
        }

        //dispose
        public override void Dispose(bool disposing)
        {
            // Each GDI object is released and nulled only on the disposing path, and the null
            // checks make a repeated Dispose skip objects already released; base disposal runs
            // last.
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
            // Must run before anything below, because it recomputes max, min, unit, unitMax and
            // unitMin from the visible entries; if no visible entry has a shown value, the
            // previous values stay.
            CalcMinMax();

            float minMax = max - min;
            // A flat range would divide by zero in every value-to-pixel mapping below, so one is
            // used instead.
            if (minMax == 0.0f)
            {
                minMax = 1.0f;
            }

            int paddingTop = this.paddingTop;
            int paddingLeft = parent.PaddingLeft;
            int width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            int height = Size.Height - paddingBottom - paddingTop;

            //draw unit-line
            float v = unitMax;
            // Labels run from unitMax down to unitMin in steps of unit; CalcMinMax leaves both
            // ends as multiples of the step, so the steps fall on round values.
            while (v >= unitMin)
            {
                float vv = v;

                string multi = "";
                // Large labels are shortened: at 1e12 or more the value is divided by 1e9 and
                // marked G, from 1e9 it is divided by 1e6 and marked M, and from 1e6 it is divided
                // by 1e3 and marked K, so 2,500,000 prints as 2,500K.
                if (Math.Abs(vv) >= 1000 * 1000 * 1000 * 1000.0f)
                {
                    vv /= (1000 * 1000 * 1000.0f);
                    multi = "G";
                }
                else if (Math.Abs(vv) >= 1000 * 1000 * 1000.0f)
                {
                    vv /= (1000 * 1000.0f);
                    multi = "M";
                }
                else if (Math.Abs(vv) >= 1000 * 1000.0f)
                {
                    vv /= 1000;
                    multi = "K";
                }

                // Steps below 1 need three decimals to tell labels apart; otherwise whole numbers
                // with group separators are shown.
                string str = (unit < 1.0f ? vv.ToString("#,##0.000", CultureInfo.InvariantCulture) : vv.ToString("#,##0", CultureInfo.InvariantCulture)) + multi;
                // Maps a value to y with max at the top: for max 100, min 0, height 200 and
                // paddingTop 10, the value 50 lands at 110.
                float po = (max - v) / minMax * height + paddingTop;

                SizeF sz = e.Graphics.MeasureString(str, parent.FontUse);
                // The left label is right-aligned against the plot's left edge, with a narrower
                // gap in small mode.
                e.Graphics.DrawString(str, parent.FontUse, parent.TextBrush, paddingLeft - (small ? 4 : 8) - sz.Width, po - sz.Height / 2 + 1);

                e.Graphics.DrawLine(parent.PenLine, paddingLeft - 6, po, paddingLeft, po);
                // The grid line at exactly zero uses the zero pen so it stands out from the dashed
                // grid lines.
                if (v == 0.0f)
                {
                    e.Graphics.DrawLine(parent.PenZeroLine, paddingLeft, po, width + paddingLeft + parent.PaddingFuture, po);
                }
                else
                {
                    e.Graphics.DrawLine(parent.PenDashLine, paddingLeft, po, width + paddingLeft + parent.PaddingFuture, po);
                }

                // The same tick and label are mirrored on the right, past the future area.
                e.Graphics.DrawLine(parent.PenLine, width + paddingLeft + parent.PaddingFuture, po, width + paddingLeft + parent.PaddingFuture + 5, po);
                e.Graphics.DrawString(str, parent.FontUse, parent.TextBrush, width + paddingLeft + parent.PaddingFuture + (small ? 6 : 10), po - sz.Height / 2 + 1);

                v -= unit;
            }
            //border
            e.Graphics.DrawLine(parent.PenLine, paddingLeft, Size.Height, width + paddingLeft + parent.PaddingFuture, Size.Height);
            // Only a pane below another one gets a top separator line.
            if (IsTop == false)
            {
                e.Graphics.DrawLine(parent.PenLine, paddingLeft, 3, width + paddingLeft + parent.PaddingFuture, 3);
            }
            //
            paddingLeft = parent.PaddingLeft + parent.PaddingPrev;

            // Clipping keeps line segments and drawing objects out of the axis margins.
            e.Graphics.SetClip(new Rectangle(paddingLeft, 0, width + parent.PaddingFuture, Size.Height));

            int pos = parent.ChartScroll + parent.CountFuture;
            int candleW = parent.CandleWidth;
            int items = parent.Items.Count + parent.CountFuture;
            // wi caps the plotted width at the space the bars and future slots fill, so a short
            // series stays against the right edge.
            int wi = Math.Min(width, parent.CandleWidth * items);

            float linePrev = float.NaN, signalPrev = float.NaN;
            // Slot i counts from the right edge leftwards; for example, wi 95 with candles 10 wide
            // gives 10 slots. id maps a slot to an entry after skipping the scrolled and future
            // slots, and entry 0 is the newest bar.
            for (int i = 0; i < (int)Math.Ceiling((float)wi / parent.CandleWidth); i++, pos++)
            {
                int id = i - parent.ChartScroll - parent.CountFuture;
                if (id >= 0 && id < this.items.Count)
                {
                    JObject item = this.items[id];
                    int x = paddingLeft + wi - candleW * (i + 1);
                    if (x < paddingLeft + width && x + candleW > paddingLeft)
                    {
                        if (item["LINE"] != null && showLine)
                        {
                            float line = (float)item["LINE"];
                            // Each point is joined to the previously drawn point one slot to its
                            // right; the NaN start means the newest visible point draws no segment
                            // on its own.
                            if (!float.IsNaN(linePrev))
                            {
                                e.Graphics.DrawLine(penLine,
                                    x + candleW / 2, (max - line) / minMax * height + paddingTop,
                                    x + candleW + candleW / 2, (max - linePrev) / minMax * height + paddingTop);
                            }
                            linePrev = line;
                        }
                        if (item["SIGNAL"] != null && showSignal)
                        {
                            float signal = (float)item["SIGNAL"];
                            if (!float.IsNaN(signalPrev))
                            {
                                e.Graphics.DrawLine(penSignal,
                                    x + candleW / 2, (max - signal) / minMax * height + paddingTop,
                                    x + candleW + candleW / 2, (max - signalPrev) / minMax * height + paddingTop);
                            }
                            signalPrev = signal;
                        }
                    }
                }
            }
            // Drawing objects use the same geometry as the series so they line up, and all but
            // crosshairs stay inside the clip.
            foreach (DrawingComponentBase component in this.drawingList)
            {
                if (!(component is Drawing.CrossLine))
                {
                    component.OnPaint(e, paddingLeft, paddingTop, wi, height, minMax, max, candleW, parent.ChartScroll + parent.CountFuture);
                }
            }
            // Crosshairs are drawn after the clip is removed so they can reach into the margins.
            e.Graphics.ResetClip();
            foreach (DrawingComponentBase component in this.drawingList)
            {
                if (component is Drawing.CrossLine)
                {
                    component.OnPaint(e, paddingLeft, paddingTop, wi, height, minMax, max, candleW, parent.ChartScroll + parent.CountFuture);
                }
            }
            // The legend is painted last so it sits on top of the plot.
            this.OnPaintConfigPanel(e);
        }

        /// <summary>
        /// Continues the legend from the x position returned by the base class: each shown series
        /// gets a colored label with its period and an "x" delete glyph, and the method returns the
        /// next free x.
        /// </summary>
        public override int OnPaintConfigPanel(PaintEventArgs e)
        {
            int paddingTop = 6;
            int paddingLeft = base.OnPaintConfigPanel(e);

            SizeF sz = e.Graphics.MeasureString("x", parent.FontUse);
            float szBtn = sz.Width + 1;
            if (showLine)
            {
                sz = e.Graphics.MeasureString("FI(" + countLine + ")", parent.FontUse);

                // Wraps to a new legend row at the left edge when the label plus its button would
                // pass the right padding.
                if (paddingLeft + (int)sz.Width + szBtn > Size.Width - parent.PaddingRight)
                {
                    paddingLeft = parent.PaddingLeft + 5;
                    paddingTop += parent.FontUse.Height + 3;
                }

                e.Graphics.DrawString("FI(" + countLine + ")", parent.FontUse, brushLine, paddingLeft, paddingTop);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, paddingLeft + sz.Width + 1, paddingTop);

                paddingLeft += (int)(sz.Width + szBtn + 5);
            }
            if (showSignal)
            {
                sz = e.Graphics.MeasureString("Signal(" + countSignal + ")", parent.FontUse);

                if (paddingLeft + (int)sz.Width + szBtn > Size.Width - parent.PaddingRight)
                {
                    paddingLeft = parent.PaddingLeft + 5;
                    paddingTop += parent.FontUse.Height + 3;
                }

                e.Graphics.DrawString("Signal(" + countSignal + ")", parent.FontUse, brushSignal, paddingLeft, paddingTop);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, paddingLeft + sz.Width + 1, paddingTop);

                paddingLeft += (int)(sz.Width + szBtn + 5);
            }
            return paddingLeft;
        }

        /// <summary>
        /// Hit-tests the legend by repeating OnPaintConfigPanel's layout with pane-local
        /// coordinates: a click on a label opens that series' line settings, and a click on its "x"
        /// hides it, repaints and saves.
        /// </summary>
        public override int OnMouseClick(MouseEventArgs e)
        {
            int paddingTop = 6;
            int paddingLeft = base.OnMouseClick(e);

            int x = e.X - Location.X;
            int y = e.Y - Location.Y;

            SizeF sz;
            // A temporary Graphics from the parent gives the same text measurements as painting;
            // it is disposed before returning.
            Graphics g = parent.CreateGraphics();

            sz = g.MeasureString("x", parent.FontUse);
            float szBtn = sz.Width + 1;
            if (showLine)
            {
                sz = g.MeasureString("FI(" + countLine + ")", parent.FontUse);

                if (paddingLeft + (int)sz.Width + szBtn > Size.Width - parent.PaddingRight)
                {
                    paddingLeft = parent.PaddingLeft + 5;
                    paddingTop += parent.FontUse.Height + 3;
                }

                if (x >= paddingLeft && x < paddingLeft + sz.Width && y >= paddingTop && y < paddingTop + parent.FontUse.Height + 3)
                {
                    OnShowLineSetting();
                }

                // The button's hit box spans from one pixel past the label to the end of the
                // measured "x" width.
                if (x >= paddingLeft + sz.Width + 1 && x < paddingLeft + sz.Width + szBtn && y >= paddingTop && y < paddingTop + parent.FontUse.Height + 3)
                {
                    showLine = false;

                    parent.Invalidate();
                    parent.Save();
                }
                paddingLeft += (int)(sz.Width + szBtn + 5);
            }
            if (showSignal)
            {
                sz = g.MeasureString("Signal(" + countSignal + ")", parent.FontUse);

                if (paddingLeft + (int)sz.Width + szBtn > Size.Width - parent.PaddingRight)
                {
                    paddingLeft = parent.PaddingLeft + 5;
                    paddingTop += parent.FontUse.Height + 3;
                }

                if (x >= paddingLeft && x < paddingLeft + sz.Width && y >= paddingTop && y < paddingTop + parent.FontUse.Height + 3)
                {
                    OnShowSignalSetting();
                }

                if (x >= paddingLeft + sz.Width + 1 && x < paddingLeft + sz.Width + szBtn && y >= paddingTop && y < paddingTop + parent.FontUse.Height + 3)
                {
                    showSignal = false;

                    parent.Invalidate();
                    parent.Save();
                }
                paddingLeft += (int)(sz.Width + szBtn + 5);
            }
            g.Dispose();
            return paddingLeft;
        }

        /// <summary>
        /// Lists the series in the fixed order FI then Signal, which OnApplyConfigData relies on
        /// when it reads by position.
        /// </summary>
        protected override void OnShowConfig()
        {
            JArray array = new JArray();
            array.Add(MakeConfigList("FI", showLine));
            array.Add(MakeConfigList("Signal", showSignal));

            ObjectListDialog dlg = new ObjectListDialog(array);
            dlg.Delegate = this;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                OnApplyConfigData(dlg.getData());
            }
            dlg.Dispose();
        }

        /// <summary>
        /// Reads the show flags by index 0 and 1, matching the order built in OnShowConfig, then
        /// repaints and persists the change.
        /// </summary>
        public void OnApplyConfigData(JArray data)
        {
            showLine = (bool)data[0]["show"];
            showSignal = (bool)data[1]["show"];

            parent.Invalidate();
            parent.Save();
        }

        /// <summary>
        /// Ignores the indicator name and makes both series visible again, without repainting or
        /// saving.
        /// </summary>
        public override void ShowIndicator(string indicator)
        {
            showLine = true;
            showSignal = true;
        }

        ///////////////////////////////////////////////////////////////////////
        private void OnShowLineSetting()
        {
            // Tag 1 marks the Force Index line for OnApplyLineSetting; the defaults match the
            // field initializers, RoyalBlue and period 13.
            LineSettingDialog dlg = new LineSettingDialog();
            dlg.Tag = 1;
            dlg.Delegate = this;

            dlg.DefaultColor = Color.RoyalBlue;
            dlg.DefaultType = DashStyle.Solid;
            dlg.DefaultTickness = 1;
            dlg.DefaultFill = Color.Black;
            dlg.DefaultValue1 = 13;

            dlg.Color = penLine.Color;
            dlg.Type = penLine.DashStyle;
            // Pen width is offered as a whole number, so a fractional width is truncated here.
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

        private void OnShowSignalSetting()
        {
            LineSettingDialog dlg = new LineSettingDialog();
            // Tag 2 marks the signal line; its defaults match Magenta and period 9.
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
        /// The dialog's Tag selects which pen, brush and period change. The series is rebuilt from
        /// the parent's bars only when the period actually changed. Any other Tag only repaints and
        /// saves.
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

        /// <summary>
        /// Builds crosshair text as a tab-separated name and a three-decimal value per shown
        /// series, each ending in a newline. It returns an empty string for an out-of-range index
        /// or a missing value.
        /// </summary>
        public override string MakeCrossLineData(int index)
        {
            string data = "";

            if (index >= 0 && index < this.items.Count)
            {
                if (this.items[index]["LINE"] != null && showLine)
                {
                    float line = (float)this.items[index]["LINE"];
                    data += "FI\t" + line.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
                if (this.items[index]["SIGNAL"] != null && showSignal)
                {
                    float signal = (float)this.items[index]["SIGNAL"];
                    data += "Signal\t" + signal.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
            }
            return data;
        }

        /// <summary>
        /// Rebuilds from scratch. The input is newest-first, so the loop starts at the oldest bar
        /// that has a prior bar and moves toward the newest. The first value is the raw Force
        /// Index, and each later one is smoothed with factor 2/(countLine+1), which is about 0.143
        /// for 13. Values for the oldest countLine-1 positions are computed but not stored, so
        /// entry k matches input bar k. For example, 15 bars with period 13 store entries 0 and 1,
        /// and 13 or fewer bars store nothing.
        /// </summary>
        public override void Set(List<JObject> items)
        {
            this.items.Clear();

            //FI = ((close price of this bar) - (close price of prior bar)) * (volume of this bar)
            //to match to api, we need to calc Force Index in reversed order
            float prev = 0.0f;
            for (int i = items.Count - 2; i >= 0; i--)
            {
                float value = GetValue(items[i], items[i + 1]);
                float fact = 2.0f / (countLine + 1);

                if (i < items.Count - 2)
                {
                    //exponential moving average of Force Index
                    value = fact * (value - prev) + prev;
                }
                if (i < items.Count - countLine)
                {
                    JObject item = new JObject();
                    item["LINE"] = value;
                    this.items.Insert(0, item);
                }
                prev = value;
            }
            //signal
            float signalPrev = 0.0f;
            // With period 9 the factor is 0.2; the loop runs from the oldest stored entry to the
            // newest.
            float factSignal = 2.0f / (countSignal + 1);
            for (int i = this.items.Count - 1; i >= 0; i--)
            {
                float line = (float)this.items[i]["LINE"];
                float signal = line;
                // The oldest entry only seeds the average with its own line value and gets no
                // SIGNAL key, which the paint and crosshair null checks skip.
                if (i < this.items.Count - 1)
                {
                    //exponential moving average of the Force Index line
                    signal = factSignal * (line - signalPrev) + signalPrev;
                    this.items[i]["SIGNAL"] = signal;
                }
                signalPrev = signal;
            }
        }
        /// <summary>
        /// Price change times volume for one bar, from the "last" and "vol" fields: a close of 105
        /// after 100 with volume 2000 gives 10000.
        /// </summary>
        private static float GetValue(JObject item, JObject itemprev)
        {
            float cloase = (float)item["last"];
            float closePrev = (float)itemprev["last"];
            float diff = cloase - closePrev;
            float volume = (float)item["vol"];
            return diff * volume;
        }
        /// <summary>
        /// Adding bars leaves the series unchanged; only Set recomputes it.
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
        /// Scans the same visible slots as OnPaint for the extremes of the shown series, then picks
        /// a round label step and pads the range. Take min 0 and max 37: the step becomes 1, the
        /// padded range becomes -1.85 to 38.85, and doubling while there are more than 3 steps ends
        /// at 16. Snapping both ends to 16 then gives labels 32, 16 and 0.
        /// </summary>
        private void CalcMinMax()
        {
            int pos = parent.ChartScroll + parent.CountFuture;
            int candleW = parent.CandleWidth;
            int width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;

            float max = float.MinValue;
            float min = float.MaxValue;
            bool update = false;

            int items = parent.Items.Count + parent.CountFuture;
            int wi = Math.Min(width, parent.CandleWidth * items);

            for (int i = 0; i < (int)Math.Ceiling((float)wi / parent.CandleWidth); i++, pos++)
            {
                int id = i - parent.ChartScroll - parent.CountFuture;
                if (id >= 0 && id < this.items.Count)
                {
                    JObject item = this.items[id];
                    int x = width + parent.PaddingLeft - candleW * (i + 1);
                    if (x < width + parent.PaddingLeft && x + candleW > parent.PaddingLeft)
                    {
                        if (item["LINE"] != null && showLine)
                        {
                            float line = (float)item["LINE"];
                            max = Math.Max(line, max);
                            min = Math.Min(line, min);
                            update = true;
                        }
                        if (item["SIGNAL"] != null && showSignal)
                        {
                            float signal = (float)item["SIGNAL"];
                            max = Math.Max(signal, max);
                            min = Math.Min(signal, min);
                            update = true;
                        }
                    }
                }
            }
            //
            if (update)
            {
                float dif = max - min;

                {
                    // A flat range is widened to reach zero, or to 0..50 when every value is zero,
                    // so the step search below has a nonzero span.
                    if (dif == 0.0)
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
                        dif = max - min;
                    }
                    float divide = 1;
                    // These two loops scale the span into the range 5 to 50 by powers of ten; unit
                    // becomes the resulting power of ten for the real values.
                    while (dif < 50)
                    {
                        dif *= 10;
                        divide *= 10;
                    }
                    float multi = 1;
                    while (dif > 50)
                    {
                        dif /= 10;
                        multi *= 10;
                    }
                    unit = multi;
                    unit /= divide;

                    // A 5% margin on each side keeps extreme points off the pane edges.
                    float dd = Math.Abs((max - min) * 0.05f);
                    max += dd;
                    min -= dd;
                    unitMax = (float)Math.Floor(max / unit) * unit;
                    unitMin = (float)Math.Ceiling(min / unit) * unit;

                    int poss = (int)((unitMax - unitMin) / unit);
                    int hhh = IsBig ? 5 : 3;
                    // Doubling the step limits the labels to about 5 in a big pane and 3
                    // otherwise.
                    while (poss > hhh)
                    {
                        unit *= 2;
                        poss = (int)((unitMax - unitMin) / (unit));
                    }
                    // After doubling, the old ends may not be multiples of the new step; when the
                    // range straddles zero, re-snapping puts a label exactly on zero.
                    if (unitMax > 0 && unitMin < 0)
                    {
                        unitMax = (float)Math.Floor(max / unit) * unit;
                        unitMin = (float)Math.Ceiling(min / unit) * unit;
                    }
                }
                this.max = max;
                this.min = min;
            }
        }

        //////////////////////////////////////////////////////////////////////////
        //load or save config
        public override void Load(JObject data)
        {
            // Any missing or malformed field ends loading silently: fields set before the failure
            // keep their new values and the rest keep their current ones. The series is not
            // rebuilt here, so a loaded period takes effect at the next Set.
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

        public override JObject Save()
        {
            // Adds "line" and "signal" objects to the base data using the key names, including
            // "tickness", that Load reads back; colors are stored by name for Color.FromName.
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
        /// Pairs each shown series' display name with the data key it is stored under.
        /// </summary>
        public override JArray GetObjects()
        {
            JArray item = new JArray();
            if (showLine)
            {
                item.Add(MakeObjectItem("FI", "LINE"));
            }
            if (showSignal)
            {
                item.Add(MakeObjectItem("Signal", "SIGNAL"));
            }
            return item;
        }
    }
}
