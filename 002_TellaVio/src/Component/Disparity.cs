/*
 * Draws a chart pane of price disparity. For each bar, the pane takes the bar's "last" price,
 * divides it by a simple moving average over one of up to five configurable periods and multiplies
 * by 100, so 100 means the price sits exactly on its average. Set fills this component's own item
 * list with SMA1 to SMA5 keys computed from the parent's bars. OnPaint first calls CalcMinMax,
 * which scans the visible values to choose the vertical range and tick step, and then draws the
 * axis labels, grid, lines and drawing objects. The legend row painted by OnPaintConfigPanel is
 * hit-tested by OnMouseClick with the same layout arithmetic, so a click there opens a per-line
 * settings dialog or hides a line. Settings round-trip through Save and Load as JSON, and each
 * user change invalidates and saves the parent chart.
 */
using TellaVio.Dialog;
using TellaVio.Drawing;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.Windows.Forms;

namespace TellaVio.Component
{
    /// <summary>
    /// The five lines are kept in parallel numbered fields rather than arrays, so any change to one
    /// line's handling has to be repeated in every numbered block of each method. Implementing both
    /// dialog delegate interfaces lets the list dialog and the moving-average dialog be handed this
    /// component directly.
    /// </summary>
    public class Disparity : ChartComponentBase, ObjectListDialogDelegate, MovingAverageSettingDialogDelegate
    {
        /// <summary>
        /// Pens draw each line on the chart; the matching brushes below draw the legend labels.
        /// OnApplyMovingAverageSetting and Load set a pen's colour and its brush's colour together,
        /// so a legend label keeps the colour of its line.
        /// </summary>
        private Pen penSMA1 = new Pen(Color.Magenta), penSMA2 = new Pen(Color.RoyalBlue), penSMA3 = new Pen(Color.Red), penSMA4 = new Pen(Color.SeaGreen), penSMA5 = new Pen(Color.Violet);
        private SolidBrush brushSMA1 = new SolidBrush(Color.Magenta), brushSMA2 = new SolidBrush(Color.RoyalBlue), brushSMA3 = new SolidBrush(Color.Red), brushSMA4 = new SolidBrush(Color.SeaGreen), brushSMA5 = new SolidBrush(Color.Violet);

        /// <summary>
        /// Averaging periods, in bars, for the five lines. The item keys stay "SMA1" to "SMA5"
        /// whatever the period, while the labels show the period, for example "SMA20".
        /// </summary>
        private int countSMA1 = 5, countSMA2 = 20, countSMA3 = 60, countSMA4 = 120, countSMA5 = 240;
        /// <summary>
        /// Only the first three lines are visible by default. A hidden line is skipped in painting,
        /// in range finding, in the crosshair text and in the legend, but its values are still
        /// computed by Set.
        /// </summary>
        private bool showSMA1 = true, showSMA2 = true, showSMA3 = true, showSMA4 = false, showSMA5 = false;

        public Disparity(StockChart parent) : base(parent)
        {

        }

        public Disparity(StockChart parent, string indicator) : base(parent, indicator)
        {

        }

        /// <summary>
        /// Each pen and brush is disposed once and then set to null, so a second Dispose call skips
        /// it. Nothing is released when disposing is false.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (disposing && this.penSMA1 != null)
            {
                this.penSMA1.Dispose();
                this.penSMA1 = null;
            }
            if (disposing && this.penSMA2 != null)
            {
                this.penSMA2.Dispose();
                this.penSMA2 = null;
            }
            if (disposing && this.penSMA3 != null)
            {
                this.penSMA3.Dispose();
                this.penSMA3 = null;
            }
            if (disposing && this.penSMA4 != null)
            {
                this.penSMA4.Dispose();
                this.penSMA4 = null;
            }
            if (disposing && this.penSMA5 != null)
            {
                this.penSMA5.Dispose();
                this.penSMA5 = null;
            }
            if (disposing && this.brushSMA1 != null)
            {
                this.brushSMA1.Dispose();
                this.brushSMA1 = null;
            }
            if (disposing && this.brushSMA2 != null)
            {
                this.brushSMA2.Dispose();
                this.brushSMA2 = null;
            }
            if (disposing && this.brushSMA3 != null)
            {
                this.brushSMA3.Dispose();
                this.brushSMA3 = null;
            }
            if (disposing && this.brushSMA4 != null)
            {
                this.brushSMA4.Dispose();
                this.brushSMA4 = null;
            }
            if (disposing && this.brushSMA5 != null)
            {
                this.brushSMA5.Dispose();
                this.brushSMA5 = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Painting relies on the max, min, unit, unitMax and unitMin fields that CalcMinMax sets,
        /// so CalcMinMax must run first.
        /// </summary>
        public override void OnPaint(PaintEventArgs e)
        {
            CalcMinMax();

            // Guards the divisions below against a zero range. When CalcMinMax found no value, it
            // leaves max and min unchanged, and this span may come from an earlier paint.
            float count = (max - min == 0 ? 1 : max - min);
            
            int chartTop = paddingTop;
            int x = parent.PaddingLeft;
            // Plot width excludes the left and right padding and the empty "future" area.
            // Horizontal rules are still extended across PaddingFuture.
            int width = (Size.Width - parent.PaddingLeft - parent.PaddingRight) - parent.PaddingFuture;
            int chartHeight = (Size.Height - paddingBottom) - paddingTop;

            // Walks the tick values from the top tick down to the bottom tick in steps of the
            // field unit. The local unit declared inside the loop shadows that field, which is why
            // this.unit is used where the step is meant.
            for (float units = unitMax; units >= unitMin; units -= unit)
            {
                float unit = units;
                string uLabel = "";
                // Large tick values are shortened with a suffix. Values of at least 10^12 are
                // divided by 10^9 and marked G, values of at least 10^9 are divided by 10^6 and
                // marked M, and values of at least 10^6 are divided by 1000 and marked K. For
                // example 2,500,000 becomes "2,500K".
                if (Math.Abs(unit) >= 1000f * 1000 * 1000 * 1000)
                {
                    unit /= (1000 * 1000 * 1000);

                    uLabel = "G";
                }
                else if (Math.Abs(unit) >= 1000 * 1000 * 1000)
                {
                    unit /= (1000 * 1000);

                    uLabel = "M";
                }
                else if (Math.Abs(unit) >= 1000 * 1000)
                {
                    unit /= 1000;

                    uLabel = "K";
                }
                // A tick step below 1 gets three decimals; otherwise the label is a grouped whole
                // number.
                String Unit = ((this.unit < 1) ? unit.ToString("#,##0.000", CultureInfo.InvariantCulture) : unit.ToString("#,##0", CultureInfo.InvariantCulture)) + uLabel;
                float y = 0;
                // Maps a value to a pixel row with max at the top. With max 110, min 90,
                // chartHeight 200 and chartTop 10, the value 100 lands at 10/20*200+10 = 110.
                y = (max - units) / count * chartHeight + chartTop;
                SizeF size = e.Graphics.MeasureString(Unit, parent.FontUse);
                e.Graphics.DrawString(Unit, parent.FontUse, parent.TextBrush, x - (small ? 4 : 8) - size.Width, y - size.Height / 2 + 1);
                e.Graphics.DrawLine(parent.PenLine, x - 6, y, x, y);
                // The tick within half a step of 100 is drawn with the zero-line pen, because 100
                // is the level where the price equals its average. Every other tick gets a dashed
                // rule.
                if (Math.Abs(units - 100) < this.unit / 2)
                {
                    e.Graphics.DrawLine(parent.PenZeroLine, x, y, width + x + parent.PaddingFuture, y);
                }
                else
                {
                    e.Graphics.DrawLine(parent.PenDashLine, x, y, width + x + parent.PaddingFuture, y);
                }
                // A short tick mark and a second copy of the label are drawn on the right side,
                // past the future area.
                e.Graphics.DrawLine(parent.PenLine, width + x + parent.PaddingFuture, y, width + x + parent.PaddingFuture + 5, y);
                e.Graphics.DrawString(Unit, parent.FontUse, parent.TextBrush, width + x + parent.PaddingFuture + (small ? 6 : 10), y - size.Height / 2 + 1);
            }
            e.Graphics.DrawLine(parent.PenLine, x, Size.Height, width + x + parent.PaddingFuture, Size.Height);
            // Only a pane that is not the top one gets a separator rule near its upper edge.
            if (!IsTop)
            {
                e.Graphics.DrawLine(parent.PenLine, x, 3, width + x + parent.PaddingFuture, 3);
            }

            // Bars start after the PaddingPrev gap, and the clip keeps lines and drawings out of
            // the axis label areas.
            x = parent.PaddingLeft + parent.PaddingPrev;

            e.Graphics.SetClip(new Rectangle(x, 0, width + parent.PaddingFuture, Size.Height));

            // This running index is advanced for each bar in range but is not read by the painting
            // below.
            int index = parent.ChartScroll + parent.CountFuture;
            int candleWidth = parent.CandleWidth;
            int count2 = parent.Items.Count + parent.CountFuture;

            // candleCount is in pixels, capped at the plot width. For example, with CandleWidth 8,
            // width 400 and 100 bars, it is min(400, 800) = 400, so the loop below visits 50 bar
            // slots.
            int candleCount = Math.Min(width, parent.CandleWidth * count2);

            // -1 marks "no previous point yet", so each line starts drawing only from its second
            // visible value. The check relies on disparity values being non-negative, which holds
            // for non-negative prices.
            float lastValueSMA1 = -1, lastValueSMA2 = -1, lastValueSMA3 = -1, lastValueSMA4 = -1, lastValueSMA5 = -1;

            // Slot 0 is the rightmost on screen, and the slots run leftward. idx subtracts the
            // scroll offset and the future bars, so slots that fall on the future area or past the
            // data are skipped.
            for (int i = 0; i < (int)Math.Ceiling((float)candleCount / (float)parent.CandleWidth); i++)
            {
                int idx = i - parent.ChartScroll - parent.CountFuture;

                if (idx >= 0 && idx < items.Count)
                {
                    JObject item = items[idx];

                    // Left edge of this slot. With candleCount 400, candleWidth 8 and i = 0, lineX
                    // = x + 392, the last slot at the right.
                    int lineX = x + candleCount - candleWidth * (i + 1);

                    // Skips slots that lie wholly outside the plot width.
                    if (lineX < x + width && lineX + candleWidth > x)
                    {
                        // Each segment runs from this bar's centre to the centre of the slot one
                        // candle to the right, which holds the previous value. The walk goes right
                        // to left, so the line is drawn backwards in time order.
                        if (item["SMA1"] != null && showSMA1)
                        {
                            float value = (float)item["SMA1"];

                            if (lastValueSMA1 >= 0)
                            {
                                e.Graphics.DrawLine(penSMA1, lineX + candleWidth / 2, (max - value) / count * chartHeight + chartTop,
                                    lineX + candleWidth + candleWidth / 2, (max - lastValueSMA1) / count * chartHeight + chartTop);
                            }

                            lastValueSMA1 = value;
                        }

                        if (item["SMA2"] != null && showSMA2)
                        {
                            float value = (float)item["SMA2"];

                            if (lastValueSMA2 >= 0)
                            {
                                e.Graphics.DrawLine(penSMA2, lineX + candleWidth / 2, (max - value) / count * chartHeight + chartTop,
                                    lineX + candleWidth + candleWidth / 2, (max - lastValueSMA2) / count * chartHeight + chartTop);
                            }

                            lastValueSMA2 = value;
                        }

                        if (item["SMA3"] != null && showSMA3)
                        {
                            float value = (float)item["SMA3"];

                            if (lastValueSMA3 >= 0)
                            {
                                e.Graphics.DrawLine(penSMA3, lineX + candleWidth / 2, (max - value) / count * chartHeight + chartTop,
                                    lineX + candleWidth + candleWidth / 2, (max - lastValueSMA3) / count * chartHeight + chartTop);
                            }

                            lastValueSMA3 = value;
                        }

                        if (item["SMA4"] != null && showSMA4)
                        {
                            float value = (float)item["SMA4"];

                            if (lastValueSMA4 >= 0)
                            {
                                e.Graphics.DrawLine(penSMA4, lineX + candleWidth / 2, (max - value) / count * chartHeight + chartTop,
                                    lineX + candleWidth + candleWidth / 2, (max - lastValueSMA4) / count * chartHeight + chartTop);
                            }

                            lastValueSMA4 = value;
                        }

                        if (item["SMA5"] != null && showSMA5)
                        {
                            float value = (float)item["SMA5"];

                            if (lastValueSMA5 >= 0)
                            {
                                e.Graphics.DrawLine(penSMA5, lineX + candleWidth / 2, (max - value) / count * chartHeight + chartTop,
                                    lineX + candleWidth + candleWidth / 2, (max - lastValueSMA5) / count * chartHeight + chartTop);
                            }

                            lastValueSMA5 = value;
                        }
                    }
                    index++;
                }
            }

            // Drawings other than crosshairs are painted inside the clip, so they cannot spill
            // over the axis labels.
            foreach (DrawingComponentBase drawing in drawingList)
            {
                if (!(drawing is CrossLine))
                    drawing.OnPaint(e, x, chartTop, candleCount, chartHeight, count, max, candleWidth, (parent.ChartScroll + parent.CountFuture));
            }

            // Crosshairs are painted after the clip is reset, so they can reach beyond the plot
            // area.
            e.Graphics.ResetClip();

            foreach (DrawingComponentBase drawing in drawingList)
            {
                if (drawing is CrossLine)
                    drawing.OnPaint(e, x, chartTop, candleCount, chartHeight, count, max, candleWidth, (parent.ChartScroll + parent.CountFuture));
            }

            // The legend is painted last so it sits on top of the lines.
            OnPaintConfigPanel(e);
        }

        /// <summary>
        /// Here y is the horizontal pen position and x is the vertical row, the reverse of the
        /// usual naming. The returned y is the right end of the legend, which OnMouseClick also
        /// computes.
        /// </summary>
        public override int OnPaintConfigPanel(PaintEventArgs e)
        {
            // Starts on the row at 6 pixels, after whatever the base class painted on that row.
            int x = 6, y = base.OnPaintConfigPanel(e);

            // Width of the "x" delete mark plus one pixel of gap, reserved after every label.
            SizeF size = e.Graphics.MeasureString("x", parent.FontUse);
            float sizeX = size.Width + 1;
            size = e.Graphics.MeasureString("Disparity SMA", parent.FontUse);
            // Wraps to a new row when the text would pass the right padding. The pen moves back to
            // PaddingLeft + 5 and drops one font height plus 3 pixels.
            if (y + (int)size.Width > this.Size.Width - parent.PaddingRight)
            {
                y = parent.PaddingLeft + 5;
                x += parent.FontUse.Height + 3;
            }
            e.Graphics.DrawString("Disparity SMA", parent.FontUse, parent.TextBrush, y, x);
            y += (int)(size.Width + 5);

            // Each visible line adds its label in the line's colour, followed by an "x" in the
            // delete brush. Hidden lines take no space, so later labels shift left.
            if (showSMA1)
            {
                size = e.Graphics.MeasureString("SMA" + countSMA1, parent.FontUse);
                // The wrap check includes the delete mark, so a label is never separated from its
                // "x".
                if (y + (int)size.Width + sizeX > this.Size.Width - parent.PaddingRight)
                {
                    y = parent.PaddingLeft + 5;
                    x += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("SMA" + countSMA1, parent.FontUse, this.brushSMA1, y, x);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, y + size.Width + 1, x);
                y += (int)(size.Width + sizeX + 5);
            }

            if (showSMA2)
            {
                size = e.Graphics.MeasureString("SMA" + countSMA2, parent.FontUse);
                if (y + (int)size.Width + sizeX > this.Size.Width - parent.PaddingRight)
                {
                    y = parent.PaddingLeft + 5;
                    x += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("SMA" + countSMA2, parent.FontUse, this.brushSMA2, y, x);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, y + size.Width + 1, x);
                y += (int)(size.Width + sizeX + 5);
            }

            if (showSMA3)
            {
                size = e.Graphics.MeasureString("SMA" + countSMA3, parent.FontUse);
                if (y + (int)size.Width + sizeX > this.Size.Width - parent.PaddingRight)
                {
                    y = parent.PaddingLeft + 5;
                    x += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("SMA" + countSMA3, parent.FontUse, this.brushSMA3, y, x);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, y + size.Width + 1, x);
                y += (int)(size.Width + sizeX + 5);
            }

            if (showSMA4)
            {
                size = e.Graphics.MeasureString("SMA" + countSMA4, parent.FontUse);
                if (y + (int)size.Width + sizeX > this.Size.Width - parent.PaddingRight)
                {
                    y = parent.PaddingLeft + 5;
                    x += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("SMA" + countSMA4, parent.FontUse, this.brushSMA4, y, x);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, y + size.Width + 1, x);
                y += (int)(size.Width + sizeX + 5);
            }

            if (showSMA5)
            {
                size = e.Graphics.MeasureString("SMA" + countSMA5, parent.FontUse);
                if (y + (int)size.Width + sizeX > this.Size.Width - parent.PaddingRight)
                {
                    y = parent.PaddingLeft + 5;
                    x += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("SMA" + countSMA5, parent.FontUse, this.brushSMA5, y, x);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, y + size.Width + 1, x);
                y += (int)(size.Width + sizeX + 5);
            }
            // OnMouseClick repeats this exact measuring and wrapping. Any change to spacing, text
            // or order here must be made there too, or clicks will hit the wrong label.
            return y;
        }

        /// <summary>
        /// Rebuilds the legend layout from OnPaintConfigPanel without drawing it, and tests the
        /// click against each label and each delete mark. As in painting, y is horizontal and x is
        /// vertical.
        /// </summary>
        public override int OnMouseClick(MouseEventArgs e)
        {
            int x = 6, y = base.OnMouseClick(e);

            // Converts the click into this component's coordinates, because the legend positions
            // are relative to the component.
            int x2 = e.X - this.Location.X, y2 = e.Y - this.Location.Y;

            SizeF size;
            // A Graphics object is created only for measuring text, so the widths match those from
            // painting. It is disposed before returning.
            Graphics graphics = parent.CreateGraphics();
            size = graphics.MeasureString("x", parent.FontUse);
            float sizeX = size.Width + 1;
            // The title is measured and wrapped exactly as in painting, but it takes no click
            // action.
            size = graphics.MeasureString("Disparity SMA", parent.FontUse);
            if (y + (int)size.Width > this.Size.Width - parent.PaddingRight)
            {
                y = parent.PaddingLeft + 5;
                x += parent.FontUse.Height + 3;
            }
            y += (int)(size.Width + 5);

            if (showSMA1)
            {
                size = graphics.MeasureString("SMA" + countSMA1, parent.FontUse);
                if (y + (int)size.Width + sizeX > this.Size.Width - parent.PaddingRight)
                {
                    y = parent.PaddingLeft + 5;
                    x += parent.FontUse.Height + 3;
                }
                // A click on the label text opens that line's settings dialog. The hit row spans
                // one font height plus 3 pixels from the row top.
                if (x2 >= y && x2 < y + size.Width && y2 >= x && y2 < x + parent.FontUse.Height + 3)
                {
                    OnShowSMA1Setting();
                }
                // A click on the "x" just after the label hides the line, repaints, and persists
                // the change.
                if (x2 >= y + size.Width + 1 && x2 < y + size.Width + sizeX && 
                    y2 >= x && y2 < x + parent.FontUse.Height + 3)
                {
                    showSMA1 = false;
                    parent.Invalidate();
                    parent.Save();
                }
                // The layout keeps advancing with the widths measured before any dialog or hide
                // took effect, so the positions tested for later labels still match what was
                // painted.
                y += (int)(size.Width + sizeX + 5);
            }

            if (showSMA2)
            {
                size = graphics.MeasureString("SMA" + countSMA2, parent.FontUse);
                if (y + (int)size.Width + sizeX > this.Size.Width - parent.PaddingRight)
                {
                    y = parent.PaddingLeft + 5;
                    x += parent.FontUse.Height + 3;
                }
                if (x2 >= y && x2 < y + size.Width && y2 >= x && y2 < x + parent.FontUse.Height + 3)
                {
                    OnShowSMA2Setting();
                }
                if (x2 >= y + size.Width + 1 && x2 < y + size.Width + sizeX &&
                    y2 >= x && y2 < x + parent.FontUse.Height + 3)
                {
                    showSMA2 = false;
                    parent.Invalidate();
                    parent.Save();
                }
                y += (int)(size.Width + sizeX + 5);
            }

            if (showSMA3)
            {
                size = graphics.MeasureString("SMA" + countSMA3, parent.FontUse);
                if (y + (int)size.Width + sizeX > this.Size.Width - parent.PaddingRight)
                {
                    y = parent.PaddingLeft + 5;
                    x += parent.FontUse.Height + 3;
                }
                if (x2 >= y && x2 < y + size.Width && y2 >= x && y2 < x + parent.FontUse.Height + 3)
                {
                    OnShowSMA3Setting();
                }
                if (x2 >= y + size.Width + 1 && x2 < y + size.Width + sizeX &&
                    y2 >= x && y2 < x + parent.FontUse.Height + 3)
                {
                    showSMA3 = false;
                    parent.Invalidate();
                    parent.Save();
                }
                y += (int)(size.Width + sizeX + 5);
            }

            if (showSMA4)
            {
                size = graphics.MeasureString("SMA" + countSMA4, parent.FontUse);
                if (y + (int)size.Width + sizeX > this.Size.Width - parent.PaddingRight)
                {
                    y = parent.PaddingLeft + 5;
                    x += parent.FontUse.Height + 3;
                }
                if (x2 >= y && x2 < y + size.Width && y2 >= x && y2 < x + parent.FontUse.Height + 3)
                {
                    OnShowSMA4Setting();
                }
                if (x2 >= y + size.Width + 1 && x2 < y + size.Width + sizeX &&
                    y2 >= x && y2 < x + parent.FontUse.Height + 3)
                {
                    showSMA4 = false;
                    parent.Invalidate();
                    parent.Save();
                }
                y += (int)(size.Width + sizeX + 5);
            }

            if (showSMA5)
            {
                size = graphics.MeasureString("SMA" + countSMA5, parent.FontUse);
                if (y + (int)size.Width + sizeX > this.Size.Width - parent.PaddingRight)
                {
                    y = parent.PaddingLeft + 5;
                    x += parent.FontUse.Height + 3;
                }
                if (x2 >= y && x2 < y + size.Width && y2 >= x && y2 < x + parent.FontUse.Height + 3)
                {
                    OnShowSMA5Setting();
                }
                if (x2 >= y + size.Width + 1 && x2 < y + size.Width + sizeX &&
                    y2 >= x && y2 < x + parent.FontUse.Height + 3)
                {
                    showSMA5 = false;
                    parent.Invalidate();
                    parent.Save();
                }
                y += (int)(size.Width + sizeX + 5);
            }

            graphics.Dispose();

            return y;
        }

        /// <summary>
        /// Lists all five lines with their visibility for the list dialog. The entries are added in
        /// order SMA1 to SMA5, because OnApplyConfigData reads them back by position.
        /// </summary>
        protected override void OnShowConfig()
        {
            JArray data = new JArray();

            data.Add(MakeConfigList("SMA" + countSMA1, showSMA1));
            data.Add(MakeConfigList("SMA" + countSMA2, showSMA2));
            data.Add(MakeConfigList("SMA" + countSMA3, showSMA3));
            data.Add(MakeConfigList("SMA" + countSMA4, showSMA4));
            data.Add(MakeConfigList("SMA" + countSMA5, showSMA5));

            ObjectListDialog dialog = new ObjectListDialog(data);
            dialog.Delegate = this;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // Changes are applied only when the dialog closes with OK.
                OnApplyConfigData(dialog.getData());
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Takes the visibility flags by array position 0 to 4, matching the order OnShowConfig
        /// built. Only "show" is read from each entry.
        /// </summary>
        public void OnApplyConfigData(JArray data)
        {
            showSMA1 = (bool)data[0]["show"];
            showSMA2 = (bool)data[1]["show"];
            showSMA3 = (bool)data[2]["show"];
            showSMA4 = (bool)data[3]["show"];
            showSMA5 = (bool)data[4]["show"];

            // Repaint and save follow every change so the pane and the stored settings stay in
            // step.
            parent.Invalidate();
            parent.Save();
        }

        /// <summary>
        /// Makes the first three lines visible, whatever indicator string is passed. Lines four and
        /// five keep their current state.
        /// </summary>
        public override void ShowIndicator(string indicator)
        {
            showSMA1 = true;
            showSMA2 = true;
            showSMA3 = true;

        }

        private void OnShowSMA1Setting()
        {
            MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();
            // Tag carries the line number that OnApplyMovingAverageSetting switches on.
            dialog.Tag = 1;
            dialog.Delegate = this;
            // The defaults match this line's field initializers: magenta and a 5-bar period.
            dialog.DefaultColor = Color.Magenta;
            dialog.DefaultType = System.Drawing.Drawing2D.DashStyle.Solid;
            dialog.DefaultTickness = 1;
            dialog.DefaultFill = Color.Black;
            dialog.DefaultMovingAverage = 5;

            // Seeds the dialog with the current pen and period. The pen width is truncated to a
            // whole number.
            dialog.Color = penSMA1.Color;
            dialog.Type = penSMA1.DashStyle;
            dialog.Tickness = (int)penSMA1.Width;
            dialog.Fill = Color.Black;
            dialog.MovingAverage = countSMA1;
            dialog.ApplyDisable();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyMovingAverageSetting(dialog);
            }
            dialog.Dispose();
        }

        private void OnShowSMA2Setting()
        {
            MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();
            dialog.Tag = 2;
            dialog.Delegate = this;
            dialog.DefaultColor = Color.RoyalBlue;
            dialog.DefaultType = System.Drawing.Drawing2D.DashStyle.Solid;
            dialog.DefaultTickness = 1;
            dialog.DefaultFill = Color.Black;
            dialog.DefaultMovingAverage = 20;

            dialog.Color = penSMA2.Color;
            dialog.Type = penSMA2.DashStyle;
            dialog.Tickness = (int)penSMA2.Width;
            dialog.Fill = Color.Black;
            dialog.MovingAverage = countSMA2;
            dialog.ApplyDisable();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyMovingAverageSetting(dialog);
            }
            dialog.Dispose();
        }

        private void OnShowSMA3Setting()
        {
            MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();
            dialog.Tag = 3;
            dialog.Delegate = this;
            dialog.DefaultColor = Color.Red;
            dialog.DefaultType = System.Drawing.Drawing2D.DashStyle.Solid;
            dialog.DefaultTickness = 1;
            dialog.DefaultFill = Color.Black;
            dialog.DefaultMovingAverage = 60;

            dialog.Color = penSMA3.Color;
            dialog.Type = penSMA3.DashStyle;
            dialog.Tickness = (int)penSMA3.Width;
            dialog.Fill = Color.Black;
            dialog.MovingAverage = countSMA3;
            dialog.ApplyDisable();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyMovingAverageSetting(dialog);
            }
            dialog.Dispose();
        }

        private void OnShowSMA4Setting()
        {
            MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();
            dialog.Tag = 4;
            dialog.Delegate = this;
            dialog.DefaultColor = Color.SeaGreen;
            dialog.DefaultType = System.Drawing.Drawing2D.DashStyle.Solid;
            dialog.DefaultTickness = 1;
            dialog.DefaultFill = Color.Black;
            dialog.DefaultMovingAverage = 120;

            dialog.Color = penSMA4.Color;
            dialog.Type = penSMA4.DashStyle;
            dialog.Tickness = (int)penSMA4.Width;
            dialog.Fill = Color.Black;
            dialog.MovingAverage = countSMA4;
            dialog.ApplyDisable();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyMovingAverageSetting(dialog);
            }
            dialog.Dispose();
        }

        private void OnShowSMA5Setting()
        {
            MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();
            dialog.Tag = 5;
            dialog.Delegate = this;
            dialog.DefaultColor = Color.Violet;
            dialog.DefaultType = System.Drawing.Drawing2D.DashStyle.Solid;
            dialog.DefaultTickness = 1;
            dialog.DefaultFill = Color.Black;
            dialog.DefaultMovingAverage = 240;

            dialog.Color = penSMA5.Color;
            dialog.Type = penSMA5.DashStyle;
            dialog.Tickness = (int)penSMA5.Width;
            dialog.Fill = Color.Black;
            dialog.MovingAverage = countSMA5;
            dialog.ApplyDisable();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyMovingAverageSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Copies the dialog's choices into the line picked by Tag. The brush colour follows the
        /// pen colour so the legend matches the line. A Tag outside 1 to 5 changes nothing, but the
        /// pane is still repainted and saved.
        /// </summary>
        public void OnApplyMovingAverageSetting(MovingAverageSettingDialog dialog)
        {
            switch ((int)dialog.Tag)
            {
                case 1:
                    penSMA1.Color = dialog.Color;
                    brushSMA1.Color = dialog.Color;
                    penSMA1.DashStyle = dialog.Type;
                    penSMA1.Width = (float)dialog.Tickness;
                    // Values are recomputed from the parent's bars only when the period changes,
                    // because colour, style and width do not affect them.
                    if (countSMA1 != dialog.MovingAverage)
                    {
                        countSMA1 = dialog.MovingAverage;
                        Set(parent.Items);
                    }
                    break;

                case 2:
                    penSMA2.Color = dialog.Color;
                    brushSMA2.Color = dialog.Color;
                    penSMA2.DashStyle = dialog.Type;
                    penSMA2.Width = (float)dialog.Tickness;
                    if (countSMA2 != dialog.MovingAverage)
                    {
                        countSMA2 = dialog.MovingAverage;
                        Set(parent.Items);
                    }
                    break;

                case 3:
                    penSMA3.Color = dialog.Color;
                    brushSMA3.Color = dialog.Color;
                    penSMA3.DashStyle = dialog.Type;
                    penSMA3.Width = (float)dialog.Tickness;
                    if (countSMA3 != dialog.MovingAverage)
                    {
                        countSMA3 = dialog.MovingAverage;
                        Set(parent.Items);
                    }
                    break;

                case 4:
                    penSMA4.Color = dialog.Color;
                    brushSMA4.Color = dialog.Color;
                    penSMA4.DashStyle = dialog.Type;
                    penSMA4.Width = (float)dialog.Tickness;
                    if (countSMA4 != dialog.MovingAverage)
                    {
                        countSMA4 = dialog.MovingAverage;
                        Set(parent.Items);
                    }
                    break;

                case 5:
                    penSMA5.Color = dialog.Color;
                    brushSMA5.Color = dialog.Color;
                    penSMA5.DashStyle = dialog.Type;
                    penSMA5.Width = (float)dialog.Tickness;
                    if (countSMA5 != dialog.MovingAverage)
                    {
                        countSMA5 = dialog.MovingAverage;
                        Set(parent.Items);
                    }
                    break;
            }
            parent.Invalidate();
            parent.Save();
        }

        /// <summary>
        /// Builds the crosshair text for one item of this component's list as "SMA&lt;period&gt;",
        /// a tab, and the value with three decimals, one line per visible line that has a value. It
        /// returns an empty string for an index out of range or an item with no values.
        /// </summary>
        public override string MakeCrossLineData(int index)
        {
            string text = "";

            if (index >= 0 && index < items.Count)
            {
                if (items[index]["SMA1"] != null && showSMA1)
                {
                    float value = (float)items[index]["SMA1"];
                    text += "SMA" + countSMA1 + "\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }

                if (items[index]["SMA2"] != null && showSMA2)
                {
                    float value = (float)items[index]["SMA2"];
                    text += "SMA" + countSMA2 + "\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }

                if (items[index]["SMA3"] != null && showSMA3)
                {
                    float value = (float)items[index]["SMA3"];
                    text += "SMA" + countSMA3 + "\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }

                if (items[index]["SMA4"] != null && showSMA4)
                {
                    float value = (float)items[index]["SMA4"];
                    text += "SMA" + countSMA4 + "\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }

                if (items[index]["SMA5"] != null && showSMA5)
                {
                    float value = (float)items[index]["SMA5"];
                    text += "SMA" + countSMA5 + "\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
            }

            return text;
        }

        /// <summary>
        /// Rebuilds every value from scratch. This component's list gets one new, empty JObject per
        /// parent bar, holding only SMA keys, so its indexes line up with the parent's.
        /// </summary>
        public override void Set(List<JObject> items)
        {
            this.items.Clear();

            for (int i = 0; i < items.Count; i++)
            {
                JObject item = new JObject();

                this.items.Add(item);
            }

            // One running window sum per line. The loop walks from the highest index down to 0,
            // adding each price to every sum.
            float total = 0, total1 = 0, total2 = 0, total3 = 0, total4 = 0;
            for (int i = items.Count - 1; i >= 0; i--)
            {
                // Every parent bar must have a numeric "last"; a missing one makes the cast throw.
                float last = (float)items[i]["last"];

                total += last;
                total1 += last;
                total2 += last;
                total3 += last;
                total4 += last;

                // A value is produced only once the window holds a full period, covering items i
                // to i + period - 1. Items whose window would run past the end of the list get no
                // key and are skipped when painting.
                if (i < items.Count - countSMA1 + 1)
                {
                    // Worked example with 10 bars and period 5: nothing is written for indexes 9
                    // down to 6. At i = 5 the sum covers items 5 to 9 and gives last / (sum / 5) *
                    // 100. Then item 9 leaves the sum, so at i = 4 it covers items 4 to 8.
                    this.items[i]["SMA1"] = last / (total / countSMA1) * 100;

                    // Removes the item at the far end of the window so the sum slides by one bar
                    // for the next, lower index.
                    float item = (float)items[i + countSMA1 - 1]["last"];
                    total -= item;
                }

                if (i < items.Count - countSMA2 + 1)
                {
                    this.items[i]["SMA2"] = last / (total1 / countSMA2) * 100;

                    float item = (float)items[i + countSMA2 - 1]["last"];
                    total1 -= item;
                }

                if (i < items.Count - countSMA3 + 1)
                {
                    this.items[i]["SMA3"] = last / (total2 / countSMA3) * 100;

                    float item = (float)items[i + countSMA3 - 1]["last"];
                    total2 -= item;
                }

                if (i < items.Count - countSMA4 + 1)
                {
                    this.items[i]["SMA4"] = last / (total3 / countSMA4) * 100;

                    float item = (float)items[i + countSMA4 - 1]["last"];
                    total3 -= item;
                }
                if (i < items.Count - countSMA5 + 1)
                {
                    this.items[i]["SMA5"] = last / (total4 / countSMA5) * 100;

                    float item = (float)items[i + countSMA5 - 1]["last"];
                    total4 -= item;
                }
            }
        }

        /// <summary>
        /// The incremental add methods leave the computed values untouched; only Set rebuilds them.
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
        /// Finds the value range and tick step for OnPaint, writing the max, min, unit, unitMax and
        /// unitMin fields. The step is worked out around the 100 baseline, so 100 can fall on a
        /// tick.
        /// </summary>
        private void CalcMinMax()
        {
            int index = parent.ChartScroll + parent.CountFuture;
            int candleWidth = parent.CandleWidth;

            int width = (Size.Width - parent.PaddingLeft - parent.PaddingRight) - parent.PaddingFuture;

            // When no visible value is found, none of the fields are written and the previous
            // range stays in use.
            float max = float.MinValue, min = float.MaxValue;
            bool isValue = false;

            // Uses the same slot walk and skipping rules as OnPaint's line loop, so only values
            // that can appear on screen affect the range.
            int count = parent.Items.Count + parent.CountFuture;

            int candleCount = Math.Min(width, parent.CandleWidth * count);

            for (int i = 0; i < (int)Math.Ceiling((float)candleCount / (float)parent.CandleWidth); i++)
            {
                int idx = i - parent.ChartScroll - parent.CountFuture;

                if (idx >= 0 && idx < items.Count)
                {
                    JObject item = items[idx];

                    // Unlike OnPaint, this position omits PaddingPrev; it is used only for the
                    // visibility test.
                    int lineX = parent.PaddingLeft + width - candleWidth * (i + 1);

                    if (lineX < parent.PaddingLeft + width && lineX + candleWidth > parent.PaddingLeft)
                    {
                        if (item["SMA1"] != null && showSMA1)
                        {
                            float value = (float)item["SMA1"];

                            max = Math.Max(value, max);
                            min = Math.Min(value, min);

                            isValue = true;
                        }

                        if (item["SMA2"] != null && showSMA2)
                        {
                            float value = (float)item["SMA2"];

                            max = Math.Max(value, max);
                            min = Math.Min(value, min);

                            isValue = true;
                        }

                        if (item["SMA3"] != null && showSMA3)
                        {
                            float value = (float)item["SMA3"];

                            max = Math.Max(value, max);
                            min = Math.Min(value, min);

                            isValue = true;
                        }

                        if (item["SMA4"] != null && showSMA4)
                        {
                            float value = (float)item["SMA4"];

                            max = Math.Max(value, max);
                            min = Math.Min(value, min);

                            isValue = true;
                        }

                        if (item["SMA5"] != null && showSMA5)
                        {
                            float value = (float)item["SMA5"];

                            max = Math.Max(value, max);
                            min = Math.Min(value, min);

                            isValue = true;
                        }
                    }
                    index++;
                }

            }

            // Values are shifted by -100 so the step arithmetic below works on distances from the
            // 100 baseline. The shift is undone at the end.
            if (isValue)
            {
                max = max - 100;
                min = min - 100;

                float diff = max - min;
                // A flat range is widened so the step loop has something to measure. Values above
                // 100 span down to 100, values below 100 span up to 100, and values of exactly 100
                // get 100 to 150.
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
                // These two loops scale the span by powers of ten until it is above 5 and at most
                // 50, and unit becomes the matching power of ten. For example, values from 95 to
                // 112 shift to -5 and 12, a span of 17. That becomes 170 after one multiply and 17
                // again after one divide, so unit = 10 / 10 = 1.
                float temp = 1;
                while (diff < 50)
                {
                    temp *= 10;
                    diff *= 10;
                }

                float temp2 = 1;
                while (diff > 50)
                {
                    temp2 *= 10;
                    diff /= 10;
                }
                unit = temp2;
                unit /= temp;
                // Adds 5% of the span as a margin on each side, so lines do not touch the pane
                // edges. In the example the margin is 0.85, giving 12.85 and -5.85.
                float gap = Math.Abs((max - min) * 0.05f);
                max += gap;
                min -= gap;

                // Snaps the outer ticks inward to multiples of the step. The example gives 12 and
                // -5.
                unitMax = (float)Math.Floor(max / unit) * unit;
                unitMin = (float)Math.Ceiling(min / unit) * unit;

                int count2 = (int)((unitMax - unitMin) / unit);

                // Doubles the step until at most 5 intervals (large pane) or 3 intervals
                // (otherwise) remain. In the example, 17 intervals become 8, then 4, then 2 at a
                // step of 8.
                int countAll = IsBig ? 5 : 3;
                while (count2 > countAll)
                {
                    unit *= 2;
                    count2 = (int)((unitMax - unitMin) / unit);
                }

                // When the range straddles the baseline, the ticks are re-snapped with the final
                // step so one lands on 0, that is on 100. The example gives 8 and 0, so the labels
                // become 108 and 100.
                if (unitMax > 0 && unitMin < 0)
                {
                    unitMax = (float)Math.Floor(max / unit) * unit;
                    unitMin = (float)Math.Ceiling(min / unit) * unit;
                }
                // Undoes the shift. The stored max and min include the margin (112.85 and 94.15 in
                // the example), so the ticks sit inside the drawn range.
                unitMax += 100;
                unitMin += 100;

                this.max = max + 100;
                this.min = min + 100;
            }
        }

        /// <summary>
        /// Reads the five line settings written by Save. Any missing key or failed cast ends the
        /// read silently: settings read before the failure keep their new values and the rest keep
        /// their current ones.
        /// </summary>
        public override void Load(JObject data)
        {
            try
            {
                // Each line's object must hold show, count, color, style and tickness.
                JObject obj = (JObject)data["sma1"];
                this.showSMA1 = (bool)obj["show"];
                countSMA1 = (int)obj["count"];
                // The colour is restored by name, the inverse of Save writing Color.Name, and the
                // legend brush then takes the same colour.
                penSMA1.Color = Color.FromName((string)obj["color"]);
                // The dash style is stored as its integer enum value.
                penSMA1.DashStyle = (System.Drawing.Drawing2D.DashStyle)(int)obj["style"];
                penSMA1.Width = (int)obj["tickness"];
                brushSMA1.Color = this.penSMA1.Color;

                obj = (JObject)data["sma2"];
                this.showSMA2 = (bool)obj["show"];
                countSMA2 = (int)obj["count"];
                penSMA2.Color = Color.FromName((string)obj["color"]);
                penSMA2.DashStyle = (System.Drawing.Drawing2D.DashStyle)(int)obj["style"];
                penSMA2.Width = (int)obj["tickness"];
                brushSMA2.Color = this.penSMA2.Color;

                obj = (JObject)data["sma3"];
                this.showSMA3 = (bool)obj["show"];
                countSMA3 = (int)obj["count"];
                penSMA3.Color = Color.FromName((string)obj["color"]);
                penSMA3.DashStyle = (System.Drawing.Drawing2D.DashStyle)(int)obj["style"];
                penSMA3.Width = (int)obj["tickness"];
                brushSMA3.Color = this.penSMA3.Color;

                obj = (JObject)data["sma4"];
                this.showSMA4 = (bool)obj["show"];
                countSMA4 = (int)obj["count"];
                penSMA4.Color = Color.FromName((string)obj["color"]);
                penSMA4.DashStyle = (System.Drawing.Drawing2D.DashStyle)(int)obj["style"];
                penSMA4.Width = (int)obj["tickness"];
                brushSMA4.Color = this.penSMA4.Color;

                obj = (JObject)data["sma5"];
                this.showSMA5 = (bool)obj["show"];
                countSMA5 = (int)obj["count"];
                penSMA5.Color = Color.FromName((string)obj["color"]);
                penSMA5.DashStyle = (System.Drawing.Drawing2D.DashStyle)(int)obj["style"];
                penSMA5.Width = (int)obj["tickness"];
                brushSMA5.Color = this.penSMA5.Color;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds the five line settings to the base class's data, under keys sma1 to sma5, which
        /// Load reads back.
        /// </summary>
        public override JObject Save()
        {
            JObject data = base.Save();

            JObject obj = new JObject();
            obj["show"] = showSMA1;
            obj["count"] = countSMA1;
            // Colour is stored by name, the style as an integer, and the width truncated to a
            // whole number.
            obj["color"] = penSMA1.Color.Name;
            obj["style"] = (int)penSMA1.DashStyle;
            obj["tickness"] = (int)penSMA1.Width;
            data["sma1"] = obj;

            obj = new JObject();
            obj["show"] = showSMA2;
            obj["count"] = countSMA2;
            obj["color"] = penSMA2.Color.Name;
            obj["style"] = (int)penSMA2.DashStyle;
            obj["tickness"] = (int)penSMA2.Width;
            data["sma2"] = obj;

            obj = new JObject();
            obj["show"] = showSMA3;
            obj["count"] = countSMA3;
            obj["color"] = penSMA3.Color.Name;
            obj["style"] = (int)penSMA3.DashStyle;
            obj["tickness"] = (int)penSMA3.Width;
            data["sma3"] = obj;

            obj = new JObject();
            obj["show"] = showSMA4;
            obj["count"] = countSMA4;
            obj["color"] = penSMA4.Color.Name;
            obj["style"] = (int)penSMA4.DashStyle;
            obj["tickness"] = (int)penSMA4.Width;
            data["sma4"] = obj;

            obj = new JObject();
            obj["show"] = showSMA5;
            obj["count"] = countSMA5;
            obj["color"] = penSMA5.Color.Name;
            obj["style"] = (int)penSMA5.DashStyle;
            obj["tickness"] = (int)penSMA5.Width;
            data["sma5"] = obj;

            return data;
        }

        /// <summary>
        /// Lists only the visible lines, each with its period label and its fixed item key.
        /// </summary>
        public override JArray GetObjects()
        {
            JArray data = new JArray();

            if (showSMA1)
                data.Add(MakeObjectItem("SMA" + countSMA1, "SMA1"));
            if (showSMA2)
                data.Add(MakeObjectItem("SMA" + countSMA2, "SMA2"));
            if (showSMA3)
                data.Add(MakeObjectItem("SMA" + countSMA3, "SMA3"));
            if (showSMA4)
                data.Add(MakeObjectItem("SMA" + countSMA4, "SMA4"));
            if (showSMA5)
                data.Add(MakeObjectItem("SMA" + countSMA5, "SMA5"));

            return data;
        }

        /// <summary>
        /// The getter returns the stored flag.
        /// </summary>
        public override bool UseFloatPoint
        {
            get { return this.useFloatPoint; }
            // The setter ignores the assigned value and always stores true, so once any value is
            // assigned the property reads true.
            set { this.useFloatPoint = true; }
        }
    }
}
