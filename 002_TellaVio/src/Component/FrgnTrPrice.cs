/*
 * Draws a chart pane that overlays a price line taken from each item's "last" with a histogram of
 * its "val", rescaled into the price range, and adds a value grid, a clickable legend and any
 * attached drawings. Set turns the incoming items into entries holding LINE, HISTOGRAM and the raw
 * val. OnPaint first runs CalcMinMax to get the vertical range and grid step from the visible
 * entries, then maps values to pixels. OnPaintConfigPanel and OnMouseClick lay out the legend the
 * same way, so a click can open a setting dialog or hide a series. Every setting change repaints
 * the parent and saves it, and Save and Load keep the settings as JSON under "line" and
 * "histogram".
 */
using TellaVio.Dialog;
using TellaVio.Drawing;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;

namespace TellaVio.Component
{
    /// <summary>
    /// Acts as the delegate for the three setting dialogs it opens, which call back into
    /// OnApplyConfigData, OnApplyBarSetting and OnApplyLineSetting.
    /// </summary>
    public class FrgnTrPrice : ChartComponentBase, ObjectListDialogDelegate, BarSettingDialogDelegate, LineSettingDialogDelegate
    {
        /// <summary>
        /// Midpoint between the highest and lowest "last" seen by Set. It is the baseline that
        /// histogram bars grow up or down from.
        /// </summary>
        private float centerLast;

        /// <summary>
        /// These default colours match the defaults passed to the bar dialog, so choosing the
        /// default there restores this look.
        /// </summary>
        private SolidBrush brushHistogram = new SolidBrush(Color.CornflowerBlue);
        private Pen penHistogram = new Pen(Color.RoyalBlue);
        private Pen penLine = new Pen(Color.Magenta);
        private SolidBrush brushLine = new SolidBrush(Color.Magenta);
        /// <summary>
        /// Visibility flags for the two series. The legend, the hit test, the range calculation,
        /// the crossline text and GetObjects all check them.
        /// </summary>
        private bool showLine = true;
        private bool showHistogram = true;

        public FrgnTrPrice(StockChart parent) : base(parent)
        {
        }

        public FrgnTrPrice(StockChart parent, String indicator) : base(parent, indicator)
        {
        }

        /// <summary>
        /// Each pen and brush is disposed and set to null, so a repeated Dispose call skips
        /// resources that are already released.
        /// </summary>
        public override void Dispose(bool disposing)
        {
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

            if (disposing && penLine != null)
            {
                penLine.Dispose();
                penLine = null;
            }

            if (disposing && brushLine != null)
            {
                brushLine.Dispose();
                brushLine = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid, the bars and the line all share one mapping: y = (max - value) / gap * height
        /// + paddingTop. So max sits at the top edge and min at the bottom edge.
        /// </summary>
        public override void OnPaint(PaintEventArgs e)
        {
            // Must run first, because it refreshes max, min, unit, unitMax and unitMin from the
            // entries now on screen.
            CalcMinMax();

            // A gap of zero would divide by zero in every y mapping below, so it is forced to 1.
            float gap = max - min;
            if (gap == 0) gap = 1;

            // The plot width leaves room for the right-hand future area. The height excludes the
            // top and bottom padding.
            int localPaddingTop = paddingTop;
            int startX = parent.PaddingLeft;
            int width, height;

            width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            height = Size.Height - paddingBottom - paddingTop;

            // Paint grid
            for (float value = unitMax; value >= unitMin; value -= unit)
            {
                // Grid values step down from unitMax by unit until they pass unitMin. That gives a
                // few evenly spaced labels inside the padded range.
                float rv = value;
                String text = "";

                // Large labels are shortened with a suffix. From 1e6 the value is divided by 1e3
                // and marked K, from 1e9 divided by 1e6 and marked M, and from 1e12 divided by 1e9
                // and marked G.
                if (Math.Abs(rv) >= 1000000000000)
                {
                    rv /= 1000000000;
                    text = "G";
                }
                else if (Math.Abs(rv) >= 1000000000)
                {
                    rv /= 1000000;
                    text = "M";
                }
                else if (Math.Abs(rv) >= 1000000)
                {
                    rv /= 1000;
                    text = "K";
                }

                // A unit below 1 means steps like 0.1, so three decimals are shown. Otherwise the
                // label is a whole number with thousands separators.
                String str = (unit < 1 ? rv.ToString("#,##0.000", CultureInfo.InvariantCulture) : rv.ToString("#,##0", CultureInfo.InvariantCulture)) + text;

                // Each label is placed to the left of the plot area and right-aligned, with a
                // short tick mark.
                float y = (max - value) / gap * height + localPaddingTop;
                SizeF textSize = e.Graphics.MeasureString(str, parent.FontUse);
                e.Graphics.DrawString(str, parent.FontUse, parent.TextBrush, startX - (small ? 4 : 8) - textSize.Width, y - textSize.Height / 2 + 1);
                e.Graphics.DrawLine(parent.PenLine, startX - 6, y, startX, y);

                // The grid line at exactly zero uses the zero-line pen so it stands out from the
                // dashed lines.
                if (value == 0)
                {
                    e.Graphics.DrawLine(parent.PenZeroLine, startX, y, width + startX + parent.PaddingFuture, y);
                }
                else
                {
                    e.Graphics.DrawLine(parent.PenDashLine, startX, y, width + startX + parent.PaddingFuture, y);
                }

                // The same label is repeated past the right edge of the future area, with its own
                // tick.
                e.Graphics.DrawLine(parent.PenLine, width + startX + parent.PaddingFuture, y, width + startX + parent.PaddingFuture + 5, y);
                e.Graphics.DrawString(str, parent.FontUse, parent.TextBrush, width + startX + parent.PaddingFuture + (small ? 6 : 10), y - textSize.Height / 2 + 1);

            }

            // Paint Border
            e.Graphics.DrawLine(parent.PenLine, startX, Size.Height, width + startX + parent.PaddingFuture, Size.Height);
            // A pane that is not at the top gets a separator line near its upper edge.
            if (!IsTop)
            {
                e.Graphics.DrawLine(parent.PenLine, startX, 3, width + startX + parent.PaddingFuture, 3);
            }

            // Chart Paint
            startX = parent.PaddingLeft + parent.PaddingPrev;
            // Clipping keeps bars and drawings out of the label areas. It is reset before the
            // crosslines are drawn.
            e.Graphics.SetClip(new Rectangle(startX, 0, width + parent.PaddingFuture, Size.Height));
            // index is advanced in every pass but is not read when computing positions.
            int index = parent.ChartScroll + parent.CountFuture;
            int w = parent.CandleWidth;
            int cnt = parent.Items.Count + parent.CountFuture;
            // Only as many slots as fit are drawn. If there are fewer items than the width allows,
            // totalWidth shrinks so that the newest slot still ends at the right edge.
            int totalWidth = Math.Min(width, parent.CandleWidth * cnt);

            // Holds the previous LINE value, not a pixel position. NaN means no earlier point has
            // been drawn, so no segment is drawn yet.
            float prevY = float.NaN;

            // Slot i counts from the right edge. Subtracting the scroll and future counts gives
            // the item index. Slots before the first item (the future area) and slots past the
            // last item are skipped.
            for (int i = 0; i < (int)Math.Ceiling((float)totalWidth / (float)parent.CandleWidth); i++)
            {
                int realIndex = i - parent.ChartScroll - parent.CountFuture;
                if (realIndex < 0 || realIndex >= items.Count)
                {
                    index++;
                    continue;
                }

                JObject item = items[realIndex];

                // Slot 0 is the rightmost candle-width column. For example, if totalWidth is 300
                // and w is 10, slot 0 starts at startX + 290 and slot 29 starts at startX.
                int x = startX + totalWidth - w * (i + 1);
                // Columns lying fully outside the plot width are skipped.
                if (x >= startX + width || x + w <= startX)
                {
                    index++;
                    continue;
                }

                // Bars start at centerLast. A bar above it runs from v down to the baseline, and a
                // bar below it runs from the baseline down to v. When v equals centerLast, no bar
                // is drawn.
                if (item["HISTOGRAM"] != null && showHistogram)
                {
                    float v = (float)item["HISTOGRAM"];
                    // For example, with max 120, min 100, height 200 and centerLast 110, v = 115
                    // gives a bar top at 50 px below the padding and a bar height of 50 px.
                    if (v > centerLast)
                    {
                        // A negative raw val always draws in red, whatever histogram colours the
                        // user has configured.
                        if ((float)item["val"] < 0)
                        {
                            FillRect(e.Graphics, Brushes.Red, x + 1, (max - v) / gap * height + localPaddingTop, w - 2, (v - centerLast) / gap * height);
                            DrawRect(e.Graphics, Pens.Red, x + 1, (max - v) / gap * height + localPaddingTop, w - 3, (v - centerLast) / gap * height - 1);
                        }
                        else
                        {
                            FillRect(e.Graphics, brushHistogram, x + 1, (max - v) / gap * height + localPaddingTop, w - 2, (v - centerLast) / gap * height);
                            DrawRect(e.Graphics, penHistogram, x + 1, (max - v) / gap * height + localPaddingTop, w - 3, (v - centerLast) / gap * height - 1);
                        }
                    }
                    else if (v < centerLast)
                    {
                        // This branch mirrors the one above: the top edge is the baseline, and the
                        // height is the distance from the baseline down to v.
                        if ((float)item["val"] < 0)
                        {
                            FillRect(e.Graphics, Brushes.Red, x + 1, (max - centerLast) / gap * height + localPaddingTop, w - 2, (centerLast - v) / gap * height);
                            DrawRect(e.Graphics, Pens.Red, x + 1, (max - centerLast) / gap * height + localPaddingTop, w - 3, (centerLast - v) / gap * height - 1);
                        }
                        else
                        {
                            FillRect(e.Graphics, brushHistogram, x + 1, (max - centerLast) / gap * height + localPaddingTop, w - 2, (centerLast - v) / gap * height);
                            DrawRect(e.Graphics, penHistogram, x + 1, (max - centerLast) / gap * height + localPaddingTop, w - 3, (centerLast - v) / gap * height - 1);
                        }
                    }
                }

                if (item["LINE"] != null && showLine)
                {
                    float v = (float)item["LINE"];

                    // Each segment joins this column's centre to the centre of the column one step
                    // to the right, which holds the item drawn in the previous pass.
                    if (!float.IsNaN(prevY))
                    {
                        e.Graphics.DrawLine(penLine, x + w / 2, (max - v) / gap * height + localPaddingTop, x + w + w / 2, (max - prevY) / gap * height + localPaddingTop);
                    }

                    prevY = v;
                }
                index++;
            }

            // Paint Drawings
            foreach (DrawingComponentBase drawing in drawingList)
            {
                // skip crossline
                if (drawing is CrossLine) continue;

                // Drawings other than crosslines are painted while the clip is active. They
                // receive the same scale and scroll offset that the series use.
                drawing.OnPaint(e, startX, localPaddingTop, totalWidth, height, gap, max, w, parent.ChartScroll + parent.CountFuture);
            }

            // Crosslines are painted after the clip is reset, so they sit on top of everything and
            // can reach into the label areas.
            e.Graphics.ResetClip();
            foreach (DrawingComponentBase drawing in drawingList)
            {
                // crossline should on top
                if (drawing is CrossLine)
                {
                    drawing.OnPaint(e, startX, localPaddingTop, totalWidth, height, gap, max, w, parent.ChartScroll + parent.CountFuture);
                }
            }

            // The legend is drawn last so it stays above the series.
            OnPaintConfigPanel(e);
        }

        /// <summary>
        /// Each legend entry is the series name in its own colour, followed by an "x" delete mark.
        /// If an entry would run past the right padding, it wraps to a new row one font height plus
        /// 3 px lower.
        /// </summary>
        public override int OnPaintConfigPanel(PaintEventArgs e)
        {
            int y = 6;
            // Starts after whatever legend the base class drew. The returned x lets a caller keep
            // adding entries after this one.
            int x = base.OnPaintConfigPanel(e);
            SizeF deleteImageSize = e.Graphics.MeasureString("x", parent.FontUse);
            float deleteImageWidth = deleteImageSize.Width + 1;

            if (showLine)
            {
                deleteImageSize = e.Graphics.MeasureString("Price", parent.FontUse);
                if (x + (int)deleteImageSize.Width + deleteImageWidth > this.Size.Width - parent.PaddingRight)
                {
                    x = parent.PaddingLeft + 5;
                    y += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("Price", parent.FontUse, brushLine, x, y);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, x + deleteImageSize.Width + 1, y);
                // Advances past the name, the "x" mark and a 5 px space. OnMouseClick must use the
                // same step so clicks land on the right entry.
                x += (int)(deleteImageSize.Width + deleteImageWidth + 5);
            }

            if (showHistogram)
            {
                deleteImageSize = e.Graphics.MeasureString("Net Value", parent.FontUse);
                if (x + (int)deleteImageSize.Width + deleteImageWidth > this.Size.Width - parent.PaddingRight)
                {
                    x = parent.PaddingLeft + 5;
                    y += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("Net Value", parent.FontUse, brushHistogram, x, y);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, x + deleteImageSize.Width + 1, y);
                x += (int)(deleteImageSize.Width + deleteImageWidth + 5);
            }

            return x;
        }

        /// <summary>
        /// Repeats the legend layout of OnPaintConfigPanel step by step in order to hit-test the
        /// click. Any change to the layout must be made in both methods.
        /// </summary>
        public override int OnMouseClick(MouseEventArgs e)
        {
            int y = 6;
            int x = base.OnMouseClick(e);
            SizeF deleteImageSize;
            // The click is converted from parent coordinates into this pane's coordinates, because
            // the legend positions are relative to the pane.
            int dx = e.X - this.Location.X;
            int dy = e.Y - this.Location.Y;

            // A temporary Graphics from the parent is used only to measure text the same way
            // painting does. It is disposed before the method returns.
            Graphics g = parent.CreateGraphics();

            deleteImageSize = g.MeasureString("x", parent.FontUse);
            float deleteImageWidth = deleteImageSize.Width + 1;

            if (showLine)
            {
                deleteImageSize = g.MeasureString("Price", parent.FontUse);
                if (x + (int)deleteImageSize.Width + deleteImageWidth > this.Size.Width - parent.PaddingRight)
                {
                    x = parent.PaddingLeft + 5;
                    y += parent.FontUse.Height + 3;
                }

                // A click on the name opens the line style dialog. Each row's hit box is one font
                // height plus 3 px tall.
                if (dx >= x && dx < x + deleteImageSize.Width && dy >= y && dy < y + parent.FontUse.Height + 3)
                {
                    this.OnShowLineSetting();
                }

                // A click on the "x" hides the price line. The parent is repainted and its saved
                // state is updated at once.
                if (dx >= x + deleteImageSize.Width + 1 && dx < x + deleteImageSize.Width + deleteImageWidth && dy >= y && dy < y + parent.FontUse.Height + 3)
                {
                    showLine = false;

                    parent.Invalidate();
                    parent.Save();
                }

                x += (int)(deleteImageSize.Width + deleteImageWidth + 5);
            }

            if (showHistogram)
            {
                deleteImageSize = g.MeasureString("Net Value", parent.FontUse);
                if (x + (int)deleteImageSize.Width + deleteImageWidth > this.Size.Width - parent.PaddingRight)
                {
                    x = parent.PaddingLeft + 5;
                    y += parent.FontUse.Height + 3;
                }

                if (dx >= x && dx < x + deleteImageSize.Width && dy >= y && dy < y + parent.FontUse.Height + 3)
                {
                    this.OnShowHistogramSetting();
                }

                if (dx >= x + deleteImageSize.Width + 1 && dx < x + deleteImageSize.Width + deleteImageWidth && dy >= y && dy < y + parent.FontUse.Height + 3)
                {
                    showHistogram = false;

                    parent.Invalidate();
                    parent.Save();
                }

                x += (int)(deleteImageSize.Width + deleteImageWidth + 5);
            }

            // The returned x follows the same layout steps as painting, so a caller can continue
            // hit-testing with further entries.
            g.Dispose();

            return x;
        }

        /// <summary>
        /// The list order, Price first and then Net Value, must match the indexes that
        /// OnApplyConfigData reads.
        /// </summary>
        protected override void OnShowConfig()
        {
            JArray arrObjects = new JArray();

            arrObjects.Add(MakeConfigList("Price", showLine));
            arrObjects.Add(MakeConfigList("Net Value", showHistogram));

            ObjectListDialog dlg = new ObjectListDialog(arrObjects);
            dlg.Delegate = this;

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                OnApplyConfigData(dlg.getData());
            }
            dlg.Dispose();
        }

        /// <summary>
        /// Expects at least two entries, each with a boolean "show". Index 0 controls the line and
        /// index 1 controls the histogram.
        /// </summary>
        public void OnApplyConfigData(JArray data)
        {
            showLine = (bool)data[0]["show"];
            showHistogram = (bool)data[1]["show"];

            parent.Invalidate();
            parent.Save();
        }

        /// <summary>
        /// The indicator argument is ignored. Both series are simply made visible again.
        /// </summary>
        public override void ShowIndicator(String indicator)
        {
            showLine = true;
            showHistogram = true;
        }

        /// <summary>
        /// The dialog is given the factory defaults plus the current pen and brush values. The dash
        /// style and width come from the histogram pen.
        /// </summary>
        private void OnShowHistogramSetting()
        {
            BarSettingDialog dlg = new BarSettingDialog();
            dlg.Delegate = this;
            dlg.DefaultColor = Color.RoyalBlue;
            dlg.DefaultType = DashStyle.Solid;
            dlg.DefaultTickness = 1;
            dlg.DefaultFill = Color.CornflowerBlue;
            dlg.Color = penHistogram.Color;
            dlg.Type = penHistogram.DashStyle;
            dlg.Tickness = (int)penHistogram.Width;
            dlg.Fill = brushHistogram.Color;
            // Changes are applied only when the dialog returns OK, through OnApplyBarSetting,
            // which the dialog can also call as its delegate.
            dlg.ApplyDisable();

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                OnApplyBarSetting(dlg);
            }
            dlg.Dispose();
        }

        /// <summary>
        /// The pen sets the outline colour, dash and width, and the brush sets the fill. Red bars
        /// for negative values are not affected.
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

        private void OnShowLineSetting()
        {
            LineSettingDialog dlg = new LineSettingDialog();
            // Tag 1 marks this dialog as the price-line dialog. OnApplyLineSetting uses the tag to
            // decide whether to apply the result.
            dlg.Tag = 1;
            dlg.Delegate = this;
            dlg.DefaultColor = Color.Magenta;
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
        /// Settings are copied only for tag 1. For any other tag the method still repaints and
        /// saves, but nothing changes.
        /// </summary>
        public void OnApplyLineSetting(LineSettingDialog dialog)
        {
            int tag = (int)dialog.Tag;

            if (tag == 1)
            {
                penLine.Color = dialog.Color;
                // The legend brush is kept the same colour as the line, so the "Price" label
                // matches the series.
                brushLine.Color = dialog.Color;
                penLine.DashStyle = dialog.Type;
                penLine.Width = dialog.Tickness;
            }

            parent.Invalidate();
            parent.Save();
        }

        /// <summary>
        /// Builds the crossline readout as tab-separated "name\tvalue" lines. An index outside the
        /// item range returns an empty string.
        /// </summary>
        public override String MakeCrossLineData(int index)
        {
            string ret = "";

            if (index >= 0 && index < items.Count)
            {
                if (items[index]["LINE"] != null && showLine)
                {
                    float v = (float)items[index]["LINE"];
                    ret += "Price\t" + v.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }

                if (items[index]["HISTOGRAM"] != null && showHistogram)
                {
                    // Shows the raw val in millions, not the rescaled HISTOGRAM. For example, a
                    // val of 2,500,000 appears as "2.500".
                    float v = (float)items[index]["val"] / 1000000;
                    ret += "Net Value(M)\t" + v.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
            }

            return ret;
        }

        /// <summary>
        /// Replaces all entries. The first pass finds the largest absolute val and the range of
        /// "last"; the second pass rescales each val so that ±max lands on lastMax or lastMin
        /// around centerLast.
        /// </summary>
        public override void Set(List<JObject> items)
        {
            this.items.Clear();

            // This local max is separate from the vertical-range field that CalcMinMax sets.
            float max = float.MinValue;
            float lastMax = float.MinValue;
            float lastMin = float.MaxValue;
            // With an empty list centerLast stays 0 and no entries are added. Only its value after
            // the loop matters.
            centerLast = 0;

            foreach (JObject item in items)
            {
                max = Math.Max(max, Math.Abs((float)item["val"]));
                lastMax = Math.Max(lastMax, (float)item["last"]);
                lastMin = Math.Min(lastMin, (float)item["last"]);
                centerLast = (lastMax + lastMin) / 2;
            }

            foreach (JObject item in items)
            {
                JObject obj = new JObject();
                float v = (float)item["last"];
                float v2 = (float)item["val"];

                // When every val is 0, the divisor becomes 1 and every HISTOGRAM equals
                // centerLast, so no bars are drawn.
                float d = max;
                if (d == 0.0f) d = 1;

                // For example, with last ranging from 100 to 120 (center 110, half-range 10) and a
                // largest absolute val of 500, a val of 250 maps to 115 and a val of -500 maps to
                // 100.
                obj["HISTOGRAM"] = (v2 / d) * (lastMax - centerLast) + centerLast;
                obj["LINE"] = v;
                obj["val"] = v2;

                this.items.Add(obj);
            }
        }

        /// <summary>
        /// All incremental add methods do nothing, so new data reaches this pane only through Set.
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
        /// Walks the same visible slots as OnPaint and collects the lowest and highest visible LINE
        /// and HISTOGRAM values. It then sets max, min and a grid step. If nothing visible is
        /// found, the previous fields are kept.
        /// </summary>
        private void CalcMinMax()
        {
            int index = parent.ChartScroll + parent.CountFuture;
            int w = parent.CandleWidth;
            int width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            float max = float.MinValue, min = float.MaxValue;
            bool minmaxCalced = false;

            int cnt = parent.Items.Count + parent.CountFuture;
            int totalWidth;

            totalWidth = Math.Min(width, parent.CandleWidth * cnt);

            for (int i = 0; i < (int)Math.Ceiling((float)totalWidth / (float)parent.CandleWidth); i++)
            {
                int realIndex = i - parent.ChartScroll - parent.CountFuture;
                if (realIndex < 0 || realIndex >= items.Count)
                {
                    index++;
                    continue;
                }

                JObject item = items[realIndex];

                // This bounds check leaves out PaddingPrev, unlike OnPaint, but otherwise uses the
                // same slot order, starting from the right.
                int x = width + parent.PaddingLeft - w * (i + 1);
                if (x >= width + parent.PaddingLeft || x + w <= parent.PaddingLeft)
                {
                    index++;
                    continue;
                }

                if (item["LINE"] != null && showLine)
                {
                    float v = (float)items[realIndex]["LINE"];

                    max = Math.Max(v, max);
                    min = Math.Min(v, min);
                    minmaxCalced = true;
                }

                if (item["HISTOGRAM"] != null && showHistogram)
                {
                    float v = (float)items[realIndex]["HISTOGRAM"];

                    max = Math.Max(v, max);
                    min = Math.Min(v, min);
                    minmaxCalced = true;
                }

                index++;
            }

            // A flat range is widened to include zero. An all-positive range gets min 0, an
            // all-negative range gets max 0, and an all-zero range becomes 0 to 50.
            if (minmaxCalced)
            {
                float val = max - min;
                // 마이너스 전용, 플러스전용
                if (val == 0)
                {
                    if (max > 0)
                        min = 0;
                    else if (max < 0)
                        max = 0;
                    else
                    {
                        max = 50;
                        min = 0;
                    }
                    val = max - min;
                }

                // 규모 확인
                if (val == 0)
                {
                    if (max > 0)
                        min = 0;
                    else if (max < 0)
                        max = 0;
                    else
                    {
                        max = 50;
                        min = 0;
                    }
                }

                // The range is scaled by powers of ten until it is at most 50. unit = right / left
                // is then a power of ten. For example, a range of 3.7 becomes 370 (left 100) and
                // then 37 (right 10), so unit is 0.1. A range of 370 gives unit 10.
                float left = 1;
                while (val < 50)
                {
                    left *= 10;
                    val *= 10;
                }

                float right = 1;
                while (val > 50)
                {
                    right *= 10;
                    val /= 10;
                }

                unit = right;
                unit /= left;

                // Adds 5% headroom on each side so values do not touch the pane edges.
                float gap = Math.Abs((max - min) * 0.05f);

                max += gap;
                min -= gap;
                // Rounding max down and min up keeps the first and last grid lines inside the
                // padded range.
                unitMax = ((float)Math.Floor(max / unit)) * unit;
                unitMin = ((float)Math.Ceiling(min / unit)) * unit;

                // The step is doubled until there are at most 5 intervals (IsBig) or 3. For
                // example, 103.8 down to 99.9 with unit 0.1 gives 39 intervals; the step doubles
                // to 1.6, or stops at 0.8 when IsBig is set.
                int nunits = (int)((unitMax - unitMin) / unit);
                while (nunits > (IsBig ? 5 : 3))
                {
                    unit *= 2;
                    nunits = (int)((unitMax - unitMin) / unit);
                }

                // When the range crosses zero, the ends are realigned to the doubled step. The
                // grid then lands on multiples of unit, which include 0, so the zero line gets
                // drawn.
                if (unitMax > 0 && unitMin < 0)
                {
                    unitMax = ((float)Math.Floor(max / unit)) * unit;
                    unitMin = ((float)Math.Ceiling(min / unit)) * unit;
                }

                // These fields are the padded range that OnPaint uses as max and min.
                this.max = max;
                this.min = min;
            }
        }

        /// <summary>
        /// Reads the "line" object and then the "histogram" object. Colours are looked up by name.
        /// Any exception is swallowed, so values read before the failure stay applied and later
        /// ones keep their previous settings.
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

                JObject histogram = (JObject)data["histogram"];

                showHistogram = (bool)histogram["show"];
                penHistogram.Color = Color.FromName((string)histogram["color"]);
                penHistogram.DashStyle = (DashStyle)(int)histogram["style"];
                penHistogram.Width = (int)histogram["tickness"];
                brushHistogram.Color = Color.FromName((string)histogram["fill"]);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Writes the same keys that Load reads. Colours are stored by their Name, and pen widths
        /// are cut to whole numbers.
        /// </summary>
        public override JObject Save()
        {
            JObject ret = base.Save();
            JObject line = new JObject();

            line["show"] = showLine;
            line["color"] = penLine.Color.Name;
            line["style"] = (int)penLine.DashStyle;
            line["tickness"] = (int)penLine.Width;
            ret["line"] = line;

            JObject histogram = new JObject();

            histogram["show"] = showHistogram;
            histogram["color"] = penHistogram.Color.Name;
            histogram["style"] = (int)penHistogram.DashStyle;
            histogram["tickness"] = (int)penHistogram.Width;
            histogram["fill"] = brushHistogram.Color.Name;
            ret["histogram"] = histogram;

            return ret;
        }

        /// <summary>
        /// Lists only the visible series, each with its display name and the item key that holds
        /// its values.
        /// </summary>
        public override JArray GetObjects()
        {
            JArray ret = new JArray();

            if (showLine)
                ret.Add(MakeObjectItem("Price", "LINE"));
            if (showHistogram)
                ret.Add(MakeObjectItem("Net Value", "HISTOGRAM"));

            return ret;
        }

        public override bool UseFloatPoint
        {
            get { return useFloatPoint; }
            set
            {
                // The assigned value is ignored: any assignment stores true.
                useFloatPoint = true;
            }
        }
    }
}
