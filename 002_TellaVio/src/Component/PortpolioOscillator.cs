/*
 * Draws a histogram sub-chart, labelled "Volume", inside a parent StockChart. Set copies each
 * input item's "vol" into a list of HISTOGRAM objects. On each paint, CalcMinMax scans the visible
 * slots to pick the value range and the gridline step, and OnPaint then draws the price axes, the
 * bars and the attached drawing components. Clicking the "Volume" label opens a bar-style dialog;
 * the chosen pen and brush are applied, repainted and persisted through Save and Load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TellaVio.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using TellaVio.Dialog;

namespace TellaVio.Component
{
    public class PortpolioOscillator : ChartComponentBase, ObjectListDialogDelegate, BarSettingDialogDelegate
    {
        /// <summary>
        /// Fills the bars and also colours the "Volume" label in the config panel.
        /// </summary>
        SolidBrush brushHistogram = new SolidBrush(Color.CornflowerBlue);
        /// <summary>
        /// Outlines the bars; its colour, dash style and width are what the bar dialog edits and
        /// what Save stores.
        /// </summary>
        Pen penHistogram = new Pen(Color.RoyalBlue);
        
        public PortpolioOscillator (StockChart parent)
            : base(parent)
        {
        }

        public PortpolioOscillator(StockChart parent, string indicator)
            : base (parent, indicator)
        {

        }

        public override void Dispose(bool disposing)
        {
            // Each GDI object is set to null after disposal, so a second Dispose call skips it.
            if (disposing && brushHistogram != null)
            {
                brushHistogram.Dispose();
                brushHistogram = null;
            }
            if (disposing && penHistogram != null)
            {
                penHistogram.Dispose();
                penHistogram = null;
            }
            base.Dispose(disposing);
        }

        // Event Handling
        public override void OnPaint(PaintEventArgs e)
        {
            // CalcMinMax must run first, because it sets max, min, unit, unitMax and unitMin,
            // which every coordinate below uses.
            CalcMinMax();

            // Guards the divisions below; a zero span would otherwise make every y coordinate
            // infinite.
            float scale = max - min == 0 ? 1 : (max - min);

            int top = paddingTop;
            int left = parent.PaddingLeft;
            int width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            int height = Size.Height - paddingBottom - paddingTop;

            // Walks the gridlines from unitMax down to unitMin in steps of unit, drawing the
            // label, tick and line on both the left and right axes.
            float price = unitMax;
            while (price >= unitMin)
            {
                float tmpUnit = price;
                string pref = "";
                // Large labels are shortened. For example, 2,500,000,000 passes the 1e9 test,
                // becomes 2500 and prints as "2,500M". Each prefix divides by a factor 1000
                // smaller than its threshold.
                if (Math.Abs(tmpUnit) >= 1000000000000)
                {
                    tmpUnit /= 1000000000f;
                    pref = "G";
                }
                else if (Math.Abs(tmpUnit) >= 1000000000)
                {
                    tmpUnit /= 1000000f;
                    pref = "M";
                }
                else if (Math.Abs(tmpUnit) >= 1000000)
                {
                    tmpUnit /= 1000f;
                    pref = "K";
                }
                string priceStr = (unit < 1 ? tmpUnit.ToString("#,##0.000", CultureInfo.InvariantCulture) : tmpUnit.ToString("#,##0", CultureInfo.InvariantCulture)) + pref;

                // Maps a value to y, with max at top and min at top + height. For example, if max
                // = 498, min = 102, height = 100 and top = 0, then 250 maps to (498 - 250) / 396 *
                // 100 ≈ 62.6.
                float scaleY = (max - price) / scale * height + top;
                SizeF sizef = e.Graphics.MeasureString(priceStr, parent.FontUse);
                e.Graphics.DrawString(priceStr, parent.FontUse, parent.TextBrush, left - (small ? 4 : 8) - sizef.Width, scaleY - sizef.Height / 2 + 1);
                e.Graphics.DrawLine(parent.PenLine, left - 6, scaleY, left, scaleY);
                // The zero level gets its own pen; every other level is dashed.
                if (price == 0)
                {
                    e.Graphics.DrawLine(parent.PenZeroLine, left, scaleY, width + left + parent.PaddingFuture, scaleY);
                }
                else
                {
                    e.Graphics.DrawLine(parent.PenDashLine, left, scaleY, width + left + parent.PaddingFuture, scaleY);
                }
                e.Graphics.DrawLine(parent.PenLine, width + left + parent.PaddingFuture, scaleY, width + left + parent.PaddingFuture + 5, scaleY);
                e.Graphics.DrawString(priceStr, parent.FontUse, parent.TextBrush, width + left + parent.PaddingFuture + (small ? 6 : 10), scaleY - sizef.Height / 2 + 1);
                price -= unit;
            }
            e.Graphics.DrawLine(parent.PenLine, left, Size.Height, width + left + parent.PaddingFuture, Size.Height);
            if (!IsTop)
            {
                e.Graphics.DrawLine(parent.PenLine, left, 3, width + left + parent.PaddingFuture, 3);
            }

            // From here on, the plot area starts after the PaddingPrev gap as well as the left
            // padding.
            left = parent.PaddingLeft + parent.PaddingPrev;

            // The clip keeps bars and ordinary drawings from spilling over the axis labels.
            e.Graphics.SetClip(new Rectangle(left, 0, width + parent.PaddingFuture, Size.Height));

            // Histogram
            int index = parent.ChartScroll + parent.CountFuture;
            int candleWidth = parent.CandleWidth;
            int itemCount = parent.Items.Count + parent.CountFuture;
            // The plot is narrower than the area when there are too few slots. For example, 50
            // items at 8 px give 400 px even if width is 600.
            int displayWidth = (int)Math.Min(width, parent.CandleWidth * itemCount);
            int rCount = (int)Math.Ceiling((float)displayWidth / (float)parent.CandleWidth);
            for (int x = 0; x < rCount; x++)
            {
                // x counts slots from the right edge. items[0] lands in slot ChartScroll +
                // CountFuture, so scrolling or reserving future slots pushes the data left.
                int pos = x - parent.ChartScroll - parent.CountFuture;
                if (pos >= 0 && pos < items.Count)
                {
                    JObject item = items[pos];
                    // Slot 0 occupies the rightmost candleWidth pixels of the plot.
                    int scrX = left + displayWidth - candleWidth * (x + 1);

                    if (scrX < (left + width) && scrX + candleWidth > left)
                    {
                        if (item["HISTOGRAM"] != null)
                        {
                            float val = (float)item["HISTOGRAM"];
                            // Positive bars run from the value's y down to the zero line, because
                            // (max - val) / scale * height plus val / scale * height ends at max /
                            // scale * height. Negative bars start at the zero line and run
                            // downward. A zero value draws nothing.
                            if (val > 0)
                            {
                                FillRect(e.Graphics, brushHistogram, scrX + 1, (max - val) / scale * height + top, candleWidth - 2, val / scale * height);
                                // The outline is one pixel narrower and shorter than the fill, so
                                // its right and bottom edges stay inside the filled area.
                                DrawRect(e.Graphics, penHistogram, scrX + 1, (max - val) / scale * height + top, candleWidth - 3, val / scale * height - 1);
                            }
                            else if (val < 0)
                            {
                                FillRect(e.Graphics, brushHistogram, scrX + 1, max / scale * height + top, candleWidth - 2, -val / scale * height);
                                DrawRect(e.Graphics, penHistogram, scrX + 1, max / scale * height + top, candleWidth - 3, -val / scale * height - 1);
                            }
                        }
                    }
                    ++index;
                }
            }

            foreach (DrawingComponentBase comp in drawingList)
            {
                if (!(comp is CrossLine))
                {
                    // Drawings get the same geometry and scroll offset as the bars, so they line
                    // up with the slots.
                    comp.OnPaint(e, left, top, displayWidth, height, scale, max, candleWidth, parent.ChartScroll + parent.CountFuture);
                }
            }

            // CrossLine components are painted after the clip is removed, so they can reach the
            // axis areas; all others stay clipped.
            e.Graphics.ResetClip();

            foreach (DrawingComponentBase comp in drawingList)
            {
                if (comp is CrossLine)
                {
                    comp.OnPaint(e, left, top, displayWidth, height, scale, max, candleWidth, parent.ChartScroll + parent.CountFuture);
                }
            }

            OnPaintConfigPanel(e);
        }

        /// <summary>
        /// Draws the "Volume" label and returns the x just past it (label width plus 4 px), where a
        /// following item could start.
        /// </summary>
        public override int OnPaintConfigPanel(PaintEventArgs e)
        {
            int x = 6;
            int lx = parent.PaddingLeft + 5;

            SizeF sizef = e.Graphics.MeasureString("Volume", parent.FontUse);
            // When the label would pass the right padding, it moves down one text line. The start
            // x is reset to the same value.
            if (lx + (int)sizef.Width > Size.Width - parent.PaddingRight)
            {
                lx = parent.PaddingLeft + 5;
                x += parent.FontUse.Height + 3;
            }
            e.Graphics.DrawString("Volume", parent.FontUse, brushHistogram, lx, x);
            lx += (int)(sizef.Width + 4);

            return lx;
        }

        /// <summary>
        /// Repeats the layout of OnPaintConfigPanel to hit-test the label, so the two methods must
        /// stay in step. The mouse point is first made relative to this component's Location.
        /// </summary>
        public override int OnMouseClick(MouseEventArgs e)
        {
            int x = 6;
            int lx = parent.PaddingLeft + 5;

            int unitX = e.X - Location.X;
            int unitY = e.Y - Location.Y;

            Graphics g = parent.CreateGraphics();
            SizeF sizef = g.MeasureString("Volume", parent.FontUse);
            if (lx + (int)sizef.Width > Size.Width - parent.PaddingRight)
            {
                lx = parent.PaddingLeft + 5;
                x += parent.FontUse.Height + 3;
            }
            // The hit box spans the label width and one text line plus 3 px of height.
            if (unitX >= lx && unitX < lx + sizef.Width && unitY >= x && unitY < x + parent.FontUse.Height + 3)
            {
                OnShowHistogramSetting();
            }
            lx += (int)(sizef.Width + 4);
            g.Dispose();

            return lx;
        }

        /// <summary>
        /// These overrides do nothing here. The only settings path is the label click that opens
        /// the bar dialog.
        /// </summary>
        protected override void OnShowConfig()
        {

        }

        public void OnApplyConfigData(JArray data)
        {

        }

        public override void ShowIndicator(string indicator)
        {

        }

        /// <summary>
        /// Loads the dialog with both the factory defaults and the current pen and brush values.
        /// Changes apply only when the dialog closes with OK.
        /// </summary>
        private void OnShowHistogramSetting()
        {
            BarSettingDialog dlgBarSetting = new BarSettingDialog();
            dlgBarSetting.Delegate = this;
            dlgBarSetting.DefaultColor = Color.RoyalBlue;
            dlgBarSetting.DefaultType = DashStyle.Solid;
            dlgBarSetting.DefaultTickness = 1;
            dlgBarSetting.DefaultFill = Color.CornflowerBlue;
            dlgBarSetting.Color = penHistogram.Color;
            dlgBarSetting.Type = penHistogram.DashStyle;
            dlgBarSetting.Tickness = (int)penHistogram.Width;
            dlgBarSetting.Fill = brushHistogram.Color;
            dlgBarSetting.ApplyDisable();

            if (dlgBarSetting.ShowDialog() == DialogResult.OK)
            {
                OnApplyBarSetting(dlgBarSetting);
            }
            dlgBarSetting.Dispose();
        }

        /// <summary>
        /// Copies the dialog's choices into the pen and brush, then repaints and persists them
        /// through the parent. It is called after OK and through the BarSettingDialogDelegate
        /// interface.
        /// </summary>
        public void OnApplyBarSetting(BarSettingDialog dialog)
        {
            penHistogram.Color = dialog.Color;
            penHistogram.DashStyle = dialog.Type;
            penHistogram.Width = dialog.Tickness;
            brushHistogram.Color = dialog.Fill;
            parent.Invalidate();
            parent.Save();
        }

        /// <summary>
        /// Produces the crosshair readout for one item. For example, 1234.5 becomes
        /// "Volume\t1,234.500\n". An index outside items, or a missing HISTOGRAM value, yields an
        /// empty string.
        /// </summary>
        public override string MakeCrossLineData(int index)
        {
            String data = "";
            if (index >= 0 && index < items.Count)
            {
                if (items[index]["HISTOGRAM"] != null)
                {
                    float histogram = (float)items[index]["HISTOGRAM"];
                    data += "Volume" + "\t" + histogram.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
            }
            return data;
        }

        /// <summary>
        /// Replaces the whole series. Each input item becomes one HISTOGRAM object holding its
        /// "vol" value, in the same order, so items line up with the parent's slot positions.
        /// </summary>
        public override void Set(List<JObject> items)
        {
            this.items.Clear();

            float max = float.MinValue;
            foreach (JObject item in items)
            {
                max = Math.Max(max, (float)item["val"]);
            }

            foreach (JObject item in items)
            {
                JObject fc = new JObject();
                fc["HISTOGRAM"] = (float)item["vol"];
                this.items.Add(fc);
            }
        }

        /// <summary>
        /// The incremental add methods leave items unchanged; only Set fills the series.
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
        /// Computes the visible value range and the gridline grid, using the same slot walk as
        /// OnPaint. Example: visible values 120..480 give a range of 360, so tmpScale = 10, range =
        /// 36 and unit = 10. The gap is 18, so max = 498 and min = 102. Then unitMax = 490, unitMin
        /// = 110 and count = 38. With 5 lines allowed, unit doubles to 80 and count becomes 4.
        /// Gridlines fall at 490, 410, 330, 250 and 170.
        /// </summary>
        private void CalcMinMax()
        {
            int index = parent.ChartScroll + parent.CountFuture;
            int candleWidth = parent.CandleWidth;
            int width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;

            float max = float.MinValue;
            float min = float.MaxValue;
            bool showMinMax = false;

            int itemCount = parent.Items.Count + parent.CountFuture;
            int displayWidth = (int)Math.Min(width, parent.CandleWidth * itemCount);
            int rCount = (int)Math.Ceiling((float)displayWidth / (float)parent.CandleWidth);
            for (int x = 0; x < rCount; x++)
            {
                int pos = x - parent.ChartScroll - parent.CountFuture;
                if (pos >= 0 && pos < items.Count)
                {
                    JObject item = items[pos];
                    // Uses the same right-to-left slot position as OnPaint, but without
                    // PaddingPrev.
                    int scrX = width + parent.PaddingLeft - candleWidth * (x + 1);

                    if (scrX < (width + parent.PaddingLeft) && scrX + candleWidth > parent.PaddingLeft)
                    {
                        if (item["HISTOGRAM"] != null)
                        {
                            float hist = (float)item["HISTOGRAM"];
                            max = Math.Max(hist, max);
                            min = Math.Min(hist, min);
                            showMinMax = true;
                        }
                    }
                    ++index;
                }
            }

            // Set min max value in screen
            if (showMinMax)
            {
                float range = max - min;
                // A flat series is anchored at zero. For example, all values 7 give 0..7. All
                // zeros give a fixed 0..50.
                if (range == 0)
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
                        max = 50.0f;
                        min = 0;
                    }
                    range = max - min;
                }
                if (range == 0)
                {
                    range = 10;
                }

                // Get Range Scale
                float scale = 1;
                // These loops normalise the range into the 5..50 band by powers of ten. unit =
                // tmpScale / scale is the matching power of ten in data units; for instance, a
                // range of 0.3 gives unit 0.01.
                while (range < 50)
                {
                    scale *= 10;
                    range *= 10;
                }
                float tmpScale = 1;
                while (range > 50)
                {
                    tmpScale *= 10;
                    range /= 10;
                }
                unit = tmpScale;
                unit /= scale;

                // Pads both ends by 5% of the normalised range in data units, so the extreme bars
                // do not touch the edges.
                float tmpGap = Math.Abs(range * unit * 0.05f);
                max += tmpGap;
                min -= tmpGap;

                // Gridlines snap inward to multiples of unit, so they stay inside the padded
                // min..max.
                unitMax = (float)Math.Floor(max / unit) * unit;
                unitMin = (float)Math.Ceiling(min / unit) * unit;

                int count = (int)((unitMax - unitMin) / unit);
                int maxLine = 5;
                if (!IsBig) maxLine = 3;
                // Doubling unit caps the number of gridline steps at 5 for big panels and 3
                // otherwise.
                while (count > maxLine)
                {
                    unit *= 2;
                    count = (int)((unitMax - unitMin) / unit);
                }
                // When the range crosses zero, the ends are snapped again to the widened unit.
                // Because both are multiples of that unit, a gridline lands exactly on zero and
                // gets the zero-line pen.
                if (unitMax > 0 && unitMin < 0)
                {
                    unitMax = (float)Math.Floor(max / unit) * unit;
                    unitMin = (float)Math.Ceiling(min / unit) * unit;
                }

                // The padded bounds, not the raw data extremes, become the fields that OnPaint
                // maps against.
                this.max = max;
                this.min = min;
            }
        }

        /// <summary>
        /// Reads the settings written by Save. A missing "histogram" object, or a bad field, lands
        /// in the catch and keeps whatever was applied before it.
        /// </summary>
        public override void Load(JObject data)
        {
            try
            {
                // Load Bar Setting
                JObject bar = (JObject)data["histogram"];
                penHistogram.Color = Color.FromName((string)bar["color"]);
                penHistogram.DashStyle = (DashStyle)((int)bar["style"]);
                penHistogram.Width = (int)bar["tickness"];
                brushHistogram.Color = Color.FromName((string)bar["fill"]);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Adds a "histogram" object to the base data. Colours are stored by name, the dash style
        /// as its enum integer, and the width truncated to an int.
        /// </summary>
        public override JObject Save()
        {
            JObject data = base.Save();
            JObject bar = new JObject();

            // Save Bar Setting
            bar["color"] = penHistogram.Color.Name;
            bar["style"] = (int)penHistogram.DashStyle;
            bar["tickness"] = (int)(int)penHistogram.Width;
            bar["fill"] = brushHistogram.Color.Name;
            data["histogram"] = bar;

            return data;
        }

        /// <summary>
        /// Offers a single selectable object, labelled "Volume" and keyed to HISTOGRAM.
        /// </summary>
        public override JArray GetObjects()
        {
            JArray arr = new JArray();
            arr.Add(MakeObjectItem("Volume", "HISTOGRAM"));
            return arr;
        }

        public override bool UseFloatPoint
        {
            get
            {
                return useFloatPoint;
            }
            set
            {
                useFloatPoint = true;
            }
        }
    }
}
