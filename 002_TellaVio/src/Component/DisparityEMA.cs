/*
 * Computes and paints a disparity indicator. For five exponential moving averages of each item's
 * "last" value, it stores the price as a percentage of that average and draws each visible series
 * as a polyline around the 100 level. Set fills the component's own item list from the chart's
 * items. CalcMinMax runs at the start of OnPaint and derives the vertical range and tick step from
 * the values visible in the scrolled window. OnPaintConfigPanel draws a legend row, and
 * OnMouseClick hit-tests it with the same layout arithmetic, so a click can open a per-series
 * settings dialog or hide a series. Settings changes, the visibility dialog and legend clicks all
 * repaint the parent and persist through parent.Save, while Load and Save read and write each
 * series' visibility, period, color, dash style and width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using TellaVio.Component;
using TellaVio.Dialog;
using System.Globalization;
using TellaVio.Drawing;
using Newtonsoft.Json.Linq;

namespace TellaVio.Component
{
    /// <summary>
    /// Implements both dialog delegate interfaces; each dialog created below receives this instance
    /// as its Delegate before it is shown.
    /// </summary>
    public class DisparityEMA : ChartComponentBase, ObjectListDialogDelegate, MovingAverageSettingDialogDelegate
    {
        /// <summary>
        /// Line pens for the five series, numbered 1 to 5 in the same order as the EMA1 to EMA5
        /// keys stored on each item. Their color, dash style and width are edited through the
        /// settings dialog and persisted by Save.
        /// </summary>
        private Pen penEMA1 = new Pen(Color.Magenta);
        private Pen penEMA2 = new Pen(Color.RoyalBlue);
        private Pen penEMA3 = new Pen(Color.Red);
        private Pen penEMA4 = new Pen(Color.SeaGreen);
        private Pen penEMA5 = new Pen(Color.Violet);

        /// <summary>
        /// Brushes for the legend labels. Every place that changes a pen color also sets the
        /// matching brush, so each label keeps the color of its line.
        /// </summary>
        private SolidBrush brushEMA1 = new SolidBrush(Color.Magenta);
        private SolidBrush brushEMA2 = new SolidBrush(Color.RoyalBlue);
        private SolidBrush brushEMA3 = new SolidBrush(Color.Red);
        private SolidBrush brushEMA4 = new SolidBrush(Color.SeaGreen);
        private SolidBrush brushEMA5 = new SolidBrush(Color.Violet);

        /// <summary>
        /// Averaging periods. Each one sets the smoothing weight 2/(n+1) in Set and the number of
        /// oldest items left without a value. Changing a period requires Set to run again, as
        /// OnApplyMovingAverageSetting does.
        /// </summary>
        private int countEMA1 = 5;
        private int countEMA2 = 20;
        private int countEMA3 = 60;
        private int countEMA4 = 120;
        private int countEMA5 = 240;

        /// <summary>
        /// Visibility flags. A hidden series is skipped in painting, range calculation, the legend,
        /// crosshair text and GetObjects, but Set still computes its values.
        /// </summary>
        private bool showEMA1 = true;
        private bool showEMA2 = true;
        private bool showEMA3 = true;
        private bool showEMA4 = false;
        private bool showEMA5 = false;

        /// <summary>
        /// Both constructors only forward to the base; series settings keep the field initializer
        /// values until Load or a dialog changes them.
        /// </summary>
        public DisparityEMA(StockChart parent) : base(parent)
        {
        }

        public DisparityEMA(StockChart parent, string indicator) : base(parent, indicator)
        {
        }

        /// <summary>
        /// Releases the five pens and five brushes only when disposing is true. Each field is
        /// nulled after disposal, so a repeated call skips it. The base class is disposed last.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (disposing && penEMA1 != null)
            {
                penEMA1.Dispose();
                penEMA1 = null;
            }

            if (disposing && penEMA2 != null)
            {
                penEMA2.Dispose();
                penEMA2 = null;
            }

            if (disposing && penEMA3 != null)
            {
                penEMA3.Dispose();
                penEMA3 = null;
            }

            if (disposing && penEMA4 != null)
            {
                penEMA4.Dispose();
                penEMA4 = null;
            }

            if (disposing && penEMA5 != null)
            {
                penEMA5.Dispose();
                penEMA5 = null;
            }

            if (disposing && brushEMA1 != null)
            {
                brushEMA1.Dispose();
                brushEMA1 = null;
            }

            if (disposing && brushEMA2 != null)
            {
                brushEMA2.Dispose();
                brushEMA2 = null;
            }

            if (disposing && brushEMA3 != null)
            {
                brushEMA3.Dispose();
                brushEMA3 = null;
            }

            if (disposing && brushEMA4 != null)
            {
                brushEMA4.Dispose();
                brushEMA4 = null;
            }

            if (disposing && brushEMA5 != null)
            {
                brushEMA5.Dispose();
                brushEMA5 = null;
            }

            base.Dispose(disposing);
        }

        public override void OnPaint(PaintEventArgs e)
        {
            // CalcMinMax must run first because it refreshes min, max, unit, unitMax and unitMin,
            // which every y coordinate below depends on.
            CalcMinMax();

            // Guards the division in the value-to-pixel mapping; a flat range of zero is treated
            // as 1.
            float maxY = max - min == 0 ? 1 : max - min;

            int offsetY = paddingTop;
            int offsetX = parent.PaddingLeft;
            // The plot width excludes both side paddings and the space reserved for future
            // columns; that future space is added back wherever grid lines run to the right edge.
            int width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            int height = Size.Height - paddingBottom - paddingTop;

            // Walks grid values from unitMax down to unitMin in steps of unit. With unitMax 104,
            // unitMin 98 and unit 2, it draws ticks at 104, 102, 100 and 98.
            float newUnit = unitMax;

            while (newUnit >= unitMin)
            {
                float valueY = newUnit;

                string u = "";

                // Large labels are shortened. Values from one million are divided by a thousand
                // with K, values from one billion by a million with M, and values from a trillion
                // by a billion with G, so 2,500,000 prints as 2,500K.
                if (Math.Abs(valueY) >= 1_000_000_000_000f)
                {
                    valueY /= 1_000_000_000f;
                    u = "G";
                }
                else if (Math.Abs(valueY) >= 1_000_000_000f)
                {
                    valueY /= 1_000_000f;
                    u = "M";
                }
                else if (Math.Abs(valueY) >= 1_000_000f)
                {
                    valueY /= 1_000f;
                    u = "K";
                }

                // Steps below 1 get three decimals so neighbouring ticks such as 100.5 and 101 do
                // not both round to the same whole-number label.
                string text = (unit < 1 ? valueY.ToString("#,##0.000", CultureInfo.InvariantCulture) : valueY.ToString("#,##0", CultureInfo.InvariantCulture)) + u;

                // Maps a value to pixels: max sits at offsetY and min at offsetY + height, so
                // larger values are drawn higher.
                var pos_y = (max - newUnit) / maxY * height + offsetY;

                SizeF sz = e.Graphics.MeasureString(text, parent.FontUse);

                // The left label is right-aligned against the axis by subtracting its measured
                // width; the small layout uses a tighter gap.
                e.Graphics.DrawString(text, parent.FontUse, parent.TextBrush, offsetX - (small ? 4 : 8) - sz.Width, pos_y - sz.Height / 2 + 1);
                e.Graphics.DrawLine(parent.PenLine, offsetX - 6, pos_y, offsetX, pos_y);

                // A disparity of 100 means the price equals its average, so that tick gets the
                // emphasised zero-line pen while every other tick gets the dashed pen.
                if (newUnit == 100)
                {
                    e.Graphics.DrawLine(parent.PenZeroLine, offsetX, pos_y, width + offsetX + parent.PaddingFuture, pos_y);
                }
                else
                {
                    e.Graphics.DrawLine(parent.PenDashLine, offsetX, pos_y, width + offsetX + parent.PaddingFuture, pos_y);
                }

                // Repeats the tick mark and label on the right side, past the future-column area.
                e.Graphics.DrawLine(parent.PenLine, width + offsetX + parent.PaddingFuture, pos_y, width + offsetX + parent.PaddingFuture + 5, pos_y);
                e.Graphics.DrawString(text, parent.FontUse, parent.TextBrush, width + offsetX + parent.PaddingFuture + (small ? 6 : 10), pos_y - sz.Height / 2 + 1);

                newUnit -= unit;
            }

            // Bottom border of the component.
            e.Graphics.DrawLine(parent.PenLine, offsetX, Size.Height, width + offsetX + parent.PaddingFuture, Size.Height);

            // A component below the top one gets a separator line near its upper edge.
            if (!IsTop)
            {
                e.Graphics.DrawLine(parent.PenLine, offsetX, 3, width + offsetX + parent.PaddingFuture, 3);
            }

            // Data columns also start after PaddingPrev, unlike the grid labels above. The clip
            // keeps lines and drawings out of the side label areas.
            offsetX = parent.PaddingLeft + parent.PaddingPrev;

            e.Graphics.SetClip(new Rectangle(offsetX, 0, width + parent.PaddingFuture, Size.Height));

            int index = parent.ChartScroll + parent.CountFuture;

            int candleWidth = parent.CandleWidth;

            // Counts columns including future slots. When the data is narrower than the plot,
            // allWidth shrinks to candleWidth * count and column count - 1 starts at the left
            // edge.
            int count = parent.Items.Count + parent.CountFuture;
            int allWidth = Math.Min(width, parent.CandleWidth * count);

            // -1 marks that no earlier point of the series has been seen yet. The stored values
            // are ratios times 100 and not pixel positions; they are converted again when the
            // segment is drawn.
            float preY_ema1 = -1;
            float preY_ema2 = -1;
            float preY_ema3 = -1;
            float preY_ema4 = -1;
            float preY_ema5 = -1;

            // Column i counts leftward from the right end. The loop covers ceil(allWidth /
            // candleWidth) columns, so 505 pixels at 10 per column gives 51 columns.
            for (int i = 0; i < (int)Math.Ceiling((float)allWidth / parent.CandleWidth); i++)
            {
                // Scrolling and future slots shift which item sits in column i. With ChartScroll 3
                // and CountFuture 2, column 5 shows item 0, and columns 0 to 4 have no item.
                int dataIndex = i - parent.ChartScroll - parent.CountFuture;

                if (dataIndex >= 0 && dataIndex < items.Count)
                {
                    JObject item = items[dataIndex];

                    // Left edge of column i: i = 0 is the rightmost column, which ends at offsetX
                    // + allWidth.
                    int x = offsetX + allWidth - candleWidth * (i + 1);

                    // Skips columns lying wholly outside the plot; partly visible ones are still
                    // drawn and then clipped.
                    if (x < offsetX + width && x + candleWidth > offsetX)
                    {
                        {
                            if (item["EMA1"] != null && showEMA1)
                            {
                                float ema1 = (float)item["EMA1"];

                                // Each segment joins this column's centre to the previously drawn
                                // point one column to the right, because the loop moves leftward.
                                // The first point of a series only records its value.
                                if (preY_ema1 >= 0)
                                {
                                    e.Graphics.DrawLine(penEMA1, x + candleWidth / 2, (max - ema1) / maxY * height + offsetY, x + candleWidth + candleWidth / 2, (max - preY_ema1) / maxY * height + offsetY);
                                }

                                preY_ema1 = ema1;
                            }

                            if (item["EMA2"] != null && showEMA2)
                            {
                                float ema2 = (float)item["EMA2"];

                                if (preY_ema2 >= 0)
                                {
                                    e.Graphics.DrawLine(penEMA2, x + candleWidth / 2, (max - ema2) / maxY * height + offsetY, x + candleWidth + candleWidth / 2, (max - preY_ema2) / maxY * height + offsetY);
                                }

                                preY_ema2 = ema2;
                            }

                            if (item["EMA3"] != null && showEMA3)
                            {
                                float ema3 = (float)item["EMA3"];

                                if (preY_ema3 >= 0)
                                {
                                    e.Graphics.DrawLine(penEMA3, x + candleWidth / 2, (max - ema3) / maxY * height + offsetY, x + candleWidth + candleWidth / 2, (max - preY_ema3) / maxY * height + offsetY);
                                }

                                preY_ema3 = ema3;
                            }

                            if (item["EMA4"] != null && showEMA4)
                            {
                                float ema4 = (float)item["EMA4"];

                                if (preY_ema4 >= 0)
                                {
                                    e.Graphics.DrawLine(penEMA4, x + candleWidth / 2, (max - ema4) / maxY * height + offsetY, x + candleWidth + candleWidth / 2, (max - preY_ema4) / maxY * height + offsetY);
                                }

                                preY_ema4 = ema4;
                            }

                            if (item["EMA5"] != null && showEMA5)
                            {
                                float ema5 = (float)item["EMA5"];

                                if (preY_ema5 >= 0)
                                {
                                    e.Graphics.DrawLine(penEMA5, x + candleWidth / 2, (max - ema5) / maxY * height + offsetY, x + candleWidth + candleWidth / 2, (max - preY_ema5) / maxY * height + offsetY);
                                }

                                preY_ema5 = ema5;
                            }
                        }
                    }

                    index++;
                }
            }

            // Drawings other than CrossLine are painted while the clip is active, so they stay in
            // the plot area.
            foreach (var drawing in drawingList)
            {
                if (!(drawing is CrossLine))
                {
                    drawing.OnPaint(e, offsetX, offsetY, allWidth, height, maxY, max, candleWidth, parent.ChartScroll + parent.CountFuture);
                }
            }

            e.Graphics.ResetClip();

            // CrossLine drawings are painted after ResetClip, so they can extend into the label
            // margins.
            foreach (var drawing in drawingList)
            {
                if (drawing is CrossLine)
                {
                    drawing.OnPaint(e, offsetX, offsetY, allWidth, height, maxY, max, candleWidth, parent.ChartScroll + parent.CountFuture);
                }
            }

            // The legend is painted last, so it sits on top of the series lines.
            OnPaintConfigPanel(e);
        }

        /// <summary>
        /// Lays out the legend after whatever the base class drew, starting at the x it returns on
        /// row y = 6. It wraps to a new row when the next label would pass Size.Width -
        /// PaddingRight. OnMouseClick repeats exactly this arithmetic to hit-test, so any change to
        /// spacing, wrapping or order here must be made there too. Returns the x where the legend
        /// ends.
        /// </summary>
        public override int OnPaintConfigPanel(PaintEventArgs e)
        {
            int y = 6;

            int offsetX = base.OnPaintConfigPanel(e);

            // The width of the "x" delete glyph plus one pixel is reserved after each series
            // label.
            SizeF spaceSZ = e.Graphics.MeasureString("x", parent.FontUse);
            float spaceWidth = spaceSZ.Width + 1;

            SizeF sz = e.Graphics.MeasureString("Disparity EMA", parent.FontUse);

            // The title's wrap test does not include the glyph width, since no delete glyph
            // follows the title.
            if (offsetX + (int)sz.Width > Size.Width - parent.PaddingRight)
            {
                offsetX = parent.PaddingLeft + 5;
                y += parent.FontUse.Height + 3;
            }

            e.Graphics.DrawString("Disparity EMA", parent.FontUse, parent.TextBrush, offsetX, y);

            offsetX += (int)(sz.Width + 5);

            if (showEMA1)
            {
                // Each visible series shows its current period, e.g. "EMA20", drawn in the series'
                // own brush.
                sz = e.Graphics.MeasureString("EMA" + countEMA1, parent.FontUse);

                if (offsetX + (int)sz.Width + spaceWidth > Size.Width - parent.PaddingRight)
                {
                    offsetX = parent.PaddingLeft + 5;
                    y += parent.FontUse.Height + 3;
                }

                e.Graphics.DrawString("EMA" + countEMA1, parent.FontUse, brushEMA1, offsetX, y);
                // The delete glyph starts one pixel after the label.
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, offsetX + sz.Width + 1, y);

                // The advance covers the label, the glyph and a 5-pixel gap; OnMouseClick must
                // advance by the same amount.
                offsetX += (int)(sz.Width + spaceWidth + 5);
            }

            if (showEMA2)
            {
                sz = e.Graphics.MeasureString("EMA" + countEMA2, parent.FontUse);

                if (offsetX + (int)sz.Width + spaceWidth > Size.Width - parent.PaddingRight)
                {
                    offsetX = parent.PaddingLeft + 5;
                    y += parent.FontUse.Height + 3;
                }

                e.Graphics.DrawString("EMA" + countEMA2, parent.FontUse, brushEMA2, offsetX, y);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, offsetX + sz.Width + 1, y);

                offsetX += (int)(sz.Width + spaceWidth + 5);
            }

            if (showEMA3)
            {
                sz = e.Graphics.MeasureString("EMA" + countEMA3, parent.FontUse);

                if (offsetX + (int)sz.Width + spaceWidth > Size.Width - parent.PaddingRight)
                {
                    offsetX = parent.PaddingLeft + 5;
                    y += parent.FontUse.Height + 3;
                }

                e.Graphics.DrawString("EMA" + countEMA3, parent.FontUse, brushEMA3, offsetX, y);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, offsetX + sz.Width + 1, y);

                offsetX += (int)(sz.Width + spaceWidth + 5);
            }

            if (showEMA4)
            {
                sz = e.Graphics.MeasureString("EMA" + countEMA4, parent.FontUse);

                if (offsetX + (int)sz.Width + spaceWidth > Size.Width - parent.PaddingRight)
                {
                    offsetX = parent.PaddingLeft + 5;
                    y += parent.FontUse.Height + 3;
                }

                e.Graphics.DrawString("EMA" + countEMA4, parent.FontUse, brushEMA4, offsetX, y);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, offsetX + sz.Width + 1, y);

                offsetX += (int)(sz.Width + spaceWidth + 5);
            }

            if (showEMA5)
            {
                sz = e.Graphics.MeasureString("EMA" + countEMA5, parent.FontUse);

                if (offsetX + (int)sz.Width + spaceWidth > Size.Width - parent.PaddingRight)
                {
                    offsetX = parent.PaddingLeft + 5;
                    y += parent.FontUse.Height + 3;
                }

                e.Graphics.DrawString("EMA" + countEMA5, parent.FontUse, brushEMA5, offsetX, y);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, offsetX + sz.Width + 1, y);

                offsetX += (int)(sz.Width + spaceWidth + 5);
            }

            return offsetX;
        }

        /// <summary>
        /// Converts the click to component coordinates and replays the legend layout of
        /// OnPaintConfigPanel to find which label or delete glyph was hit. A click on a label opens
        /// that series' settings dialog. A click on its "x" hides the series, repaints and saves.
        /// Returns the legend's end x, as the paint method does.
        /// </summary>
        public override int OnMouseClick(MouseEventArgs e)
        {
            int y = 6;

            int offsetX = base.OnMouseClick(e);

            int x = e.X - Location.X;
            int lastY = e.Y - Location.Y;

            // A temporary Graphics from the parent measures text with the same font used for
            // painting, so the hit boxes line up with the drawn text. It is disposed before
            // returning.
            Graphics g = parent.CreateGraphics();

            SizeF spaceSZ = g.MeasureString("x", parent.FontUse);
            float spaceWidth = spaceSZ.Width + 1;

            SizeF sz = g.MeasureString("Disparity EMA", parent.FontUse);

            if (offsetX + (int)sz.Width > Size.Width - parent.PaddingRight)
            {
                offsetX = parent.PaddingLeft + 5;
                y += parent.FontUse.Height + 3;
            }

            offsetX += (int)(sz.Width + 5);

            if (showEMA1)
            {
                sz = g.MeasureString("EMA" + countEMA1, parent.FontUse);

                if (offsetX + (int)sz.Width + spaceWidth > Size.Width - parent.PaddingRight)
                {
                    offsetX = parent.PaddingLeft + 5;
                    y += parent.FontUse.Height + 3;
                }

                // The label's hit box spans its measured width and one text row of font height + 3
                // pixels.
                if (x >= offsetX && x < offsetX + sz.Width && lastY >= y && lastY < y + parent.FontUse.Height + 3)
                {
                    OnShowEMA1Setting();
                }

                // The delete glyph's hit box runs from one pixel after the label to the label
                // width plus spaceWidth.
                if (x >= offsetX + sz.Width + 1 && x < offsetX + sz.Width + spaceWidth && lastY >= y && lastY < y + parent.FontUse.Height + 3)
                {
                    showEMA1 = false;
                    parent.Invalidate();

                    parent.Save();
                }

                // Advances even if the series was just hidden, so the remaining hit boxes still
                // match the legend as it was last painted.
                offsetX += (int)(sz.Width + spaceWidth + 5);
            }

            if (showEMA2)
            {
                sz = g.MeasureString("EMA" + countEMA2, parent.FontUse);

                if (offsetX + (int)sz.Width + spaceWidth > Size.Width - parent.PaddingRight)
                {
                    offsetX = parent.PaddingLeft + 5;
                    y += parent.FontUse.Height + 3;
                }

                if (x >= offsetX && x < offsetX + sz.Width && lastY >= y && lastY < y + parent.FontUse.Height + 3)
                {
                    OnShowEMA2Setting();
                }

                if (x >= offsetX + sz.Width + 1 && x < offsetX + sz.Width + spaceWidth && lastY >= y && lastY < y + parent.FontUse.Height + 3)
                {
                    showEMA2 = false;
                    parent.Invalidate();

                    parent.Save();
                }

                offsetX += (int)(sz.Width + spaceWidth + 5);
            }

            if (showEMA3)
            {
                sz = g.MeasureString("EMA" + countEMA3, parent.FontUse);

                if (offsetX + (int)sz.Width + spaceWidth > Size.Width - parent.PaddingRight)
                {
                    offsetX = parent.PaddingLeft + 5;
                    y += parent.FontUse.Height + 3;
                }

                if (x >= offsetX && x < offsetX + sz.Width && lastY >= y && lastY < y + parent.FontUse.Height + 3)
                {
                    OnShowEMA3Setting();
                }

                if (x >= offsetX + sz.Width + 1 && x < offsetX + sz.Width + spaceWidth && lastY >= y && lastY < y + parent.FontUse.Height + 3)
                {
                    showEMA3 = false;
                    parent.Invalidate();

                    parent.Save();
                }

                offsetX += (int)(sz.Width + spaceWidth + 5);
            }

            if (showEMA4)
            {
                sz = g.MeasureString("EMA" + countEMA4, parent.FontUse);

                if (offsetX + (int)sz.Width + spaceWidth > Size.Width - parent.PaddingRight)
                {
                    offsetX = parent.PaddingLeft + 5;
                    y += parent.FontUse.Height + 3;
                }

                if (x >= offsetX && x < offsetX + sz.Width && lastY >= y && lastY < y + parent.FontUse.Height + 3)
                {
                    OnShowEMA4Setting();
                }

                if (x >= offsetX + sz.Width + 1 && x < offsetX + sz.Width + spaceWidth && lastY >= y && lastY < y + parent.FontUse.Height + 3)
                {
                    showEMA4 = false;
                    parent.Invalidate();

                    parent.Save();
                }

                offsetX += (int)(sz.Width + spaceWidth + 5);
            }

            if (showEMA5)
            {
                sz = g.MeasureString("EMA" + countEMA5, parent.FontUse);

                if (offsetX + (int)sz.Width + spaceWidth > Size.Width - parent.PaddingRight)
                {
                    offsetX = parent.PaddingLeft + 5;
                    y += parent.FontUse.Height + 3;
                }

                if (x >= offsetX && x < offsetX + sz.Width && lastY >= y && lastY < y + parent.FontUse.Height + 3)
                {
                    OnShowEMA5Setting();
                }

                if (x >= offsetX + sz.Width + 1 && x < offsetX + sz.Width + spaceWidth && lastY >= y && lastY < y + parent.FontUse.Height + 3)
                {
                    showEMA5 = false;
                    parent.Invalidate();

                    parent.Save();
                }

                offsetX += (int)(sz.Width + spaceWidth + 5);
            }

            g.Dispose();

            return offsetX;
        }

        /// <summary>
        /// Builds a five-entry list in fixed series order for ObjectListDialog. OnApplyConfigData
        /// reads the results back by position, so the order of these Add calls and the indexes
        /// there must agree.
        /// </summary>
        protected override void OnShowConfig()
        {
            JArray list = new JArray();
            list.Add(MakeConfigList("EMA" + countEMA1, showEMA1));
            list.Add(MakeConfigList("EMA" + countEMA2, showEMA2));
            list.Add(MakeConfigList("EMA" + countEMA3, showEMA3));
            list.Add(MakeConfigList("EMA" + countEMA4, showEMA4));
            list.Add(MakeConfigList("EMA" + countEMA5, showEMA5));

            ObjectListDialog dialog = new ObjectListDialog(list);

            dialog.Delegate = this;

            // Settings change only when the dialog closes with OK.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyConfigData(dialog.getData());
            }

            dialog.Dispose();
        }

        /// <summary>
        /// Expects at least five entries, each with a boolean "show"; indexes 0 to 4 map to EMA1 to
        /// EMA5.
        /// </summary>
        public void OnApplyConfigData(JArray data)
        {
            showEMA1 = (bool)data[0]["show"];
            showEMA2 = (bool)data[1]["show"];
            showEMA3 = (bool)data[2]["show"];
            showEMA4 = (bool)data[3]["show"];
            showEMA5 = (bool)data[4]["show"];

            // Repaints with the new visibility, then persists it.
            parent.Invalidate();

            parent.Save();
        }

        /// <summary>
        /// Re-enables the first three series, matching the initial defaults. The fourth and fifth
        /// keep their current state, and nothing is repainted or saved here.
        /// </summary>
        public override void ShowIndicator(string indicator)
        {
            showEMA1 = true;
            showEMA2 = true;
            showEMA3 = true;
        }

        /// <summary>
        /// Opens the moving-average dialog preloaded with series 1's pen and period. Tag 1 tells
        /// OnApplyMovingAverageSetting which series to update. The Default values match the field
        /// initializers: Magenta, solid, width 1, period 5.
        /// </summary>
        private void OnShowEMA1Setting()
        {
            MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();

            dialog.Tag = 1;
            dialog.Delegate = this;
            dialog.DefaultColor = Color.Magenta;
            dialog.DefaultType = DashStyle.Solid;
            dialog.DefaultTickness = 1;
            dialog.DefaultFill = Color.Black;

            dialog.DefaultMovingAverage = 5;
            dialog.Color = penEMA1.Color;
            dialog.Type = penEMA1.DashStyle;
            // The pen width is passed as an int, so any fractional width is truncated.
            dialog.Tickness = (int)penEMA1.Width;
            // The fill value is not read back in OnApplyMovingAverageSetting.
            dialog.Fill = Color.Black;
            dialog.MovingAverage = countEMA1;
            dialog.ApplyDisable();

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyMovingAverageSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Same as OnShowEMA1Setting for series 2: Tag 2, with defaults RoyalBlue and period 20.
        /// </summary>
        private void OnShowEMA2Setting()
        {
            MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();

            dialog.Tag = 2;
            dialog.Delegate = this;
            dialog.DefaultColor = Color.RoyalBlue;
            dialog.DefaultType = DashStyle.Solid;
            dialog.DefaultTickness = 1;
            dialog.DefaultFill = Color.Black;

            dialog.DefaultMovingAverage = 20;
            dialog.Color = penEMA2.Color;
            dialog.Type = penEMA2.DashStyle;
            dialog.Tickness = (int)penEMA2.Width;
            dialog.Fill = Color.Black;
            dialog.MovingAverage = countEMA2;
            dialog.ApplyDisable();

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyMovingAverageSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Same as OnShowEMA1Setting for series 3: Tag 3, with defaults Red and period 60.
        /// </summary>
        private void OnShowEMA3Setting()
        {
            MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();

            dialog.Tag = 3;
            dialog.Delegate = this;
            dialog.DefaultColor = Color.Red;
            dialog.DefaultType = DashStyle.Solid;
            dialog.DefaultTickness = 1;
            dialog.DefaultFill = Color.Black;

            dialog.DefaultMovingAverage = 60;
            dialog.Color = penEMA3.Color;
            dialog.Type = penEMA3.DashStyle;
            dialog.Tickness = (int)penEMA3.Width;
            dialog.Fill = Color.Black;
            dialog.MovingAverage = countEMA3;
            dialog.ApplyDisable();

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyMovingAverageSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Same as OnShowEMA1Setting for series 4: Tag 4, with defaults SeaGreen and period 120.
        /// </summary>
        private void OnShowEMA4Setting()
        {
            MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();

            dialog.Tag = 4;
            dialog.Delegate = this;
            dialog.DefaultColor = Color.SeaGreen;
            dialog.DefaultType = DashStyle.Solid;
            dialog.DefaultTickness = 1;
            dialog.DefaultFill = Color.Black;

            dialog.DefaultMovingAverage = 120;
            dialog.Color = penEMA4.Color;
            dialog.Type = penEMA4.DashStyle;
            dialog.Tickness = (int)penEMA4.Width;
            dialog.Fill = Color.Black;
            dialog.MovingAverage = countEMA4;
            dialog.ApplyDisable();

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyMovingAverageSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Same as OnShowEMA1Setting for series 5: Tag 5, with defaults Violet and period 240.
        /// </summary>
        private void OnShowEMA5Setting()
        {
            MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();

            dialog.Tag = 5;
            dialog.Delegate = this;
            dialog.DefaultColor = Color.Violet;
            dialog.DefaultType = DashStyle.Solid;
            dialog.DefaultTickness = 1;
            dialog.DefaultFill = Color.Black;

            dialog.DefaultMovingAverage = 240;
            dialog.Color = penEMA5.Color;
            dialog.Type = penEMA5.DashStyle;
            dialog.Tickness = (int)penEMA5.Width;
            dialog.Fill = Color.Black;
            dialog.MovingAverage = countEMA5;
            dialog.ApplyDisable();

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyMovingAverageSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Dispatches on the dialog's Tag, 1 to 5, to the matching series. Any other Tag changes
        /// nothing but still repaints and saves.
        /// </summary>
        public void OnApplyMovingAverageSetting(MovingAverageSettingDialog dialog)
        {
            switch ((int)dialog.Tag)
            {
                case 1:
                    // Pen and brush colors are set together so the legend keeps the line's color.
                    penEMA1.Color = dialog.Color;
                    brushEMA1.Color = dialog.Color;
                    penEMA1.DashStyle = dialog.Type;
                    penEMA1.Width = dialog.Tickness;

                    // Recalculation is needed only when the period changed, because color, style
                    // and width affect drawing alone. Set(parent.Items) rebuilds the values of all
                    // five series.
                    if (countEMA1 != dialog.MovingAverage)
                    {
                        countEMA1 = dialog.MovingAverage;

                        Set(parent.Items);
                    }

                    break;

                case 2:
                    penEMA2.Color = dialog.Color;
                    brushEMA2.Color = dialog.Color;
                    penEMA2.DashStyle = dialog.Type;
                    penEMA2.Width = dialog.Tickness;

                    if (countEMA2 != dialog.MovingAverage)
                    {
                        countEMA2 = dialog.MovingAverage;

                        Set(parent.Items);
                    }

                    break;

                case 3:
                    penEMA3.Color = dialog.Color;
                    brushEMA3.Color = dialog.Color;
                    penEMA3.DashStyle = dialog.Type;
                    penEMA3.Width = dialog.Tickness;

                    if (countEMA3 != dialog.MovingAverage)
                    {
                        countEMA3 = dialog.MovingAverage;

                        Set(parent.Items);
                    }

                    break;

                case 4:
                    penEMA4.Color = dialog.Color;
                    brushEMA4.Color = dialog.Color;
                    penEMA4.DashStyle = dialog.Type;
                    penEMA4.Width = dialog.Tickness;

                    if (countEMA4 != dialog.MovingAverage)
                    {
                        countEMA4 = dialog.MovingAverage;

                        Set(parent.Items);
                    }

                    break;

                case 5:
                    penEMA5.Color = dialog.Color;
                    brushEMA5.Color = dialog.Color;
                    penEMA5.DashStyle = dialog.Type;
                    penEMA5.Width = dialog.Tickness;

                    if (countEMA5 != dialog.MovingAverage)
                    {
                        countEMA5 = dialog.MovingAverage;

                        Set(parent.Items);
                    }

                    break;
            }

            parent.Invalidate();

            parent.Save();
        }

        /// <summary>
        /// Builds crosshair text for one item index. Each visible series with a value gets one
        /// line: "EMA" and the period, a tab, and the value with three decimals, e.g.
        /// "EMA20\t103.412\n". Out-of-range indexes, and items with no values, yield an empty
        /// string.
        /// </summary>
        public override string MakeCrossLineData(int index)
        {
            string text = "";

            if (index >= 0 && index < items.Count)
            {
                if (items[index]["EMA1"] != null && showEMA1)
                {
                    float data = (float)items[index]["EMA1"];
                    text += "EMA" + countEMA1 + "\t" + data.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }

                if (items[index]["EMA2"] != null && showEMA2)
                {
                    float data = (float)items[index]["EMA2"];
                    text += "EMA" + countEMA2 + "\t" + data.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }

                if (items[index]["EMA3"] != null && showEMA3)
                {
                    float data = (float)items[index]["EMA3"];
                    text += "EMA" + countEMA3 + "\t" + data.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }

                if (items[index]["EMA4"] != null && showEMA4)
                {
                    float data = (float)items[index]["EMA4"];
                    text += "EMA" + countEMA4 + "\t" + data.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }

                if (items[index]["EMA5"] != null && showEMA5)
                {
                    float data = (float)items[index]["EMA5"];
                    text += "EMA" + countEMA5 + "\t" + data.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
            }

            return text;
        }

        /// <summary>
        /// Rebuilds this component's item list to match the given items one-for-one and fills EMA1
        /// to EMA5 with disparity values. The list is walked from the last index down to 0, so the
        /// last element seeds every average with its own "last" value. Each later step applies ema
        /// = w * (last - ema) + ema, with w = 2/(n+1).
        /// </summary>
        public override void Set(List<JObject> items)
        {
            // One empty object per input item keeps indexes aligned with the parent's items. Items
            // that get no value simply lack the key, which the painting and range code test with
            // null checks.
            this.items.Clear();

            for (int i = 0; i < items.Count; i++)
            {
                JObject item = new JObject();

                this.items.Add(item);
            }

            float ema1 = 0, ema2 = 0, ema3 = 0, ema4 = 0, ema5 = 0;

            // For example, period 5 gives w = 2/6, about 0.333. With a previous average of 100 and
            // a last price of 106, the new average is 102.
            float weight_ema1 = 2.0f / (countEMA1 + 1.0f);
            float weight_ema2 = 2.0f / (countEMA2 + 1.0f);
            float weight_ema3 = 2.0f / (countEMA3 + 1.0f);
            float weight_ema4 = 2.0f / (countEMA4 + 1.0f);
            float weight_ema5 = 2.0f / (countEMA5 + 1.0f);

            for (int i = items.Count - 1; i >= 0; i--)
            {
                float last = (float)items[i]["last"];

                float cur_ema1 = last;
                float cur_ema2 = last;
                float cur_ema3 = last;
                float cur_ema4 = last;
                float cur_ema5 = last;

                // The first item processed, the last index, keeps its own value as the seed
                // instead of blending with the zero starting averages.
                if (i < items.Count - 1)
                {
                    cur_ema1 = weight_ema1 * (cur_ema1 - ema1) + ema1;
                    cur_ema2 = weight_ema2 * (cur_ema2 - ema2) + ema2;
                    cur_ema3 = weight_ema3 * (cur_ema3 - ema3) + ema3;
                    cur_ema4 = weight_ema4 * (cur_ema4 - ema4) + ema4;
                    cur_ema5 = weight_ema5 * (cur_ema5 - ema5) + ema5;
                }

                // A value is written only once n - 1 items have been processed. With 10 items and
                // period 5 the condition is i < 6, so indexes 9 to 6 get no EMA1 key and indexes 5
                // to 0 do.
                if (i < items.Count - countEMA1 + 1)
                {
                    // Disparity is the price as a percentage of its average: a last price of 106
                    // over an average of 102 gives about 103.92.
                    this.items[i]["EMA1"] = (last / cur_ema1) * 100;
                }

                if (i < items.Count - countEMA2 + 1)
                {
                    this.items[i]["EMA2"] = (last / cur_ema2) * 100;
                }

                if (i < items.Count - countEMA3 + 1)
                {
                    this.items[i]["EMA3"] = (last / cur_ema3) * 100;
                }

                if (i < items.Count - countEMA4 + 1)
                {
                    this.items[i]["EMA4"] = (last / cur_ema4) * 100;
                }

                if (i < items.Count - countEMA5 + 1)
                {
                    this.items[i]["EMA5"] = (last / cur_ema5) * 100;
                }

                // Carries each average to the next, newer item.
                ema1 = cur_ema1;
                ema2 = cur_ema2;
                ema3 = cur_ema3;
                ema4 = cur_ema4;
                ema5 = cur_ema5;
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
        /// Scans the same columns OnPaint draws and takes the minimum and maximum of every visible
        /// series value. It turns them into a padded range (min, max) and a tick grid (unit,
        /// unitMax, unitMin). If no visible value is found, these fields keep their previous
        /// values.
        /// </summary>
        private void CalcMinMax()
        {
            int index = parent.ChartScroll + parent.CountFuture;

            int candleWidth = parent.CandleWidth;

            int width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;

            float maxValue = float.MinValue;
            float minValue = float.MaxValue;

            bool reset = false;

            int count = parent.Items.Count + parent.CountFuture;
            int allWidth = Math.Min(width, parent.CandleWidth * count);

            for (int i = 0; i < (int)Math.Ceiling((float)allWidth / parent.CandleWidth); i++)
            {
                // Column-to-item mapping is the same as in OnPaint, so the range covers exactly
                // the items that can be drawn.
                int dataIndex = i - parent.ChartScroll - parent.CountFuture;

                if (dataIndex >= 0 && dataIndex < items.Count)
                {
                    JObject item = items[dataIndex];

                    int x = width + parent.PaddingLeft - candleWidth * (i + 1);

                    if (x < width + parent.PaddingLeft && x + candleWidth > parent.PaddingLeft)
                    {
                        if (item["EMA1"] != null && showEMA1)
                        {
                            float ema1 = (float)item["EMA1"];
                            maxValue = Math.Max(ema1, maxValue);
                            minValue = Math.Min(ema1, minValue);

                            reset = true;
                        }

                        if (item["EMA2"] != null && showEMA2)
                        {
                            float ema2 = (float)item["EMA2"];
                            maxValue = Math.Max(ema2, maxValue);
                            minValue = Math.Min(ema2, minValue);

                            reset = true;
                        }

                        if (item["EMA3"] != null && showEMA3)
                        {
                            float ema3 = (float)item["EMA3"];
                            maxValue = Math.Max(ema3, maxValue);
                            minValue = Math.Min(ema3, minValue);

                            reset = true;
                        }

                        if (item["EMA4"] != null && showEMA4)
                        {
                            float ema4 = (float)item["EMA4"];
                            maxValue = Math.Max(ema4, maxValue);
                            minValue = Math.Min(ema4, minValue);

                            reset = true;
                        }

                        if (item["EMA5"] != null && showEMA5)
                        {
                            float ema5 = (float)item["EMA5"];
                            maxValue = Math.Max(ema5, maxValue);
                            minValue = Math.Min(ema5, minValue);

                            reset = true;
                        }
                    }

                    index++;
                }
            }

            if (reset)
            {
                // The grid is computed around 0 by subtracting 100, so the 100 level acts as the
                // origin for the straddling alignment below; 100 is added back at the end.
                maxValue -= 100;
                minValue -= 100;

                float delta = maxValue - minValue;

                // Widens a flat range. If every value is 103, the shifted 3 and 3 become 0 to 3;
                // if every value is 100, the range becomes 0 to 50.
                if (delta == 0)
                {
                    if (maxValue > 0)
                    {
                        minValue = 0;
                    }
                    else if (maxValue < 0)
                    {
                        maxValue = 0;
                    }
                    else
                    {
                        maxValue = 50;
                        minValue = 0;
                    }

                    delta = maxValue - minValue;
                }


                // r1 and r2 scale delta into the range (5, 50] by powers of ten. Delta 7 becomes
                // 70 with r1 = 10, then 7 with r2 = 10, so unit = 1. Delta 300 gives r2 = 10 and
                // delta 30, so unit = 10.
                float r1 = 1;

                while (delta < 50)
                {
                    r1 *= 10;

                    delta *= 10;
                }

                float r2 = 1;

                while (delta > 50)
                {
                    r2 *= 10;

                    delta /= 10;
                }

                unit = r2;
                unit /= r1;

                // Pads the range by 5% on each side: -3 to 4 becomes -3.35 to 4.35.
                float temp = Math.Abs((maxValue - minValue) * 0.05f);
                maxValue += temp;
                minValue -= temp;

                // Snaps tick ends inward to multiples of unit inside the padded range: 4.35 gives
                // 4 and -3.35 gives -3.
                unitMax = (float)Math.Floor(maxValue / unit) * unit;
                unitMin = (float)Math.Ceiling(minValue / unit) * unit;

                // Doubles the step until at most 3 intervals remain, or 5 when IsBig: 7 intervals
                // of 1 become 3 of 2.
                int lineCount = (int)((unitMax - unitMin) / unit);
                while ((IsBig && lineCount > 5) || (!IsBig && lineCount > 3))
                {
                    unit *= 2;

                    lineCount = (int)((unitMax - unitMin) / unit);
                }

                // When the range straddles zero (the 100 level), the ends are re-snapped to
                // multiples of the doubled step so walking down from unitMax lands on 0. Here -3
                // becomes -2, and the ticks are 4, 2, 0 and -2.
                if (unitMax > 0 && unitMin < 0)
                {
                    unitMax = (float)Math.Floor(maxValue / unit) * unit;
                    unitMin = (float)Math.Ceiling(minValue / unit) * unit;
                }

                // Shifts back to disparity values: ticks 104 down to 98, with max 104.35 and min
                // 96.65.
                unitMax = unitMax + 100;
                unitMin = unitMin + 100;
                max = maxValue + 100;
                min = minValue + 100;
            }
        }

        /// <summary>
        /// Reads the ema1 to ema5 objects written by Save. Values are applied in sequence and any
        /// exception is swallowed, so a missing or malformed entry leaves earlier series loaded and
        /// later ones at their current values. Load does not call Set, so a changed period affects
        /// the values only once Set runs.
        /// </summary>
        public override void Load(JObject data)
        {
            try
            {
                JObject ema1 = (JObject)data["ema1"];

                showEMA1 = (bool)ema1["show"];
                countEMA1 = (int)ema1["count"];
                // The color is restored by the name Save wrote, and the brush then copies the pen
                // color.
                penEMA1.Color = Color.FromName((string)ema1["color"]);
                // The dash style is stored as its integer enum value.
                penEMA1.DashStyle = (DashStyle)(int)ema1["style"];
                penEMA1.Width = (int)ema1["tickness"];
                brushEMA1.Color = penEMA1.Color;

                JObject ema2 = (JObject)data["ema2"];

                showEMA2 = (bool)ema2["show"];
                countEMA2 = (int)ema2["count"];
                penEMA2.Color = Color.FromName((string)ema2["color"]);
                penEMA2.DashStyle = (DashStyle)(int)ema2["style"];
                penEMA2.Width = (int)ema2["tickness"];
                brushEMA2.Color = penEMA2.Color;

                JObject ema3 = (JObject)data["ema3"];

                showEMA3 = (bool)ema3["show"];
                countEMA3 = (int)ema3["count"];
                penEMA3.Color = Color.FromName((string)ema3["color"]);
                penEMA3.DashStyle = (DashStyle)(int)ema3["style"];
                penEMA3.Width = (int)ema3["tickness"];
                brushEMA3.Color = penEMA3.Color;

                JObject ema4 = (JObject)data["ema4"];

                showEMA4 = (bool)ema4["show"];
                countEMA4 = (int)ema4["count"];
                penEMA4.Color = Color.FromName((string)ema4["color"]);
                penEMA4.DashStyle = (DashStyle)(int)ema4["style"];
                penEMA4.Width = (int)ema4["tickness"];
                brushEMA4.Color = penEMA4.Color;

                JObject ema5 = (JObject)data["ema5"];

                showEMA5 = (bool)ema5["show"];
                countEMA5 = (int)ema5["count"];
                penEMA5.Color = Color.FromName((string)ema5["color"]);
                penEMA5.DashStyle = (DashStyle)(int)ema5["style"];
                penEMA5.Width = (int)ema5["tickness"];
                brushEMA5.Color = penEMA5.Color;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Extends the base component's data with one object per series. The keys "show", "count",
        /// "color", "style" and "tickness" must match those read in Load.
        /// </summary>
        public override JObject Save()
        {
            JObject data = base.Save();

            JObject ema1 = new JObject();

            ema1["show"] = showEMA1;
            ema1["count"] = countEMA1;
            ema1["color"] = penEMA1.Color.Name;
            ema1["style"] = (int)penEMA1.DashStyle;
            // The width is stored as an int, so a fractional pen width is truncated.
            ema1["tickness"] = (int)penEMA1.Width;

            data["ema1"] = ema1;

            JObject ema2 = new JObject();

            ema2["show"] = showEMA2;
            ema2["count"] = countEMA2;
            ema2["color"] = penEMA2.Color.Name;
            ema2["style"] = (int)penEMA2.DashStyle;
            ema2["tickness"] = (int)penEMA2.Width;

            data["ema2"] = ema2;

            JObject ema3 = new JObject();

            ema3["show"] = showEMA3;
            ema3["count"] = countEMA3;
            ema3["color"] = penEMA3.Color.Name;
            ema3["style"] = (int)penEMA3.DashStyle;
            ema3["tickness"] = (int)penEMA3.Width;

            data["ema3"] = ema3;

            JObject ema4 = new JObject();

            ema4["show"] = showEMA4;
            ema4["count"] = countEMA4;
            ema4["color"] = penEMA4.Color.Name;
            ema4["style"] = (int)penEMA4.DashStyle;
            ema4["tickness"] = (int)penEMA4.Width;

            data["ema4"] = ema4;

            JObject ema5 = new JObject();

            ema5["show"] = showEMA5;
            ema5["count"] = countEMA5;
            ema5["color"] = penEMA5.Color.Name;
            ema5["style"] = (int)penEMA5.DashStyle;
            ema5["tickness"] = (int)penEMA5.Width;

            data["ema5"] = ema5;

            return data;
        }

        /// <summary>
        /// Lists only visible series, each with its display name, e.g. "EMA60", and the item key
        /// its values are stored under.
        /// </summary>
        public override JArray GetObjects()
        {
            JArray list = new JArray();

            if (showEMA1)
            {
                list.Add(MakeObjectItem("EMA" + countEMA1, "EMA1"));
            }

            if (showEMA2)
            {
                list.Add(MakeObjectItem("EMA" + countEMA2, "EMA2"));
            }

            if (showEMA3)
            {
                list.Add(MakeObjectItem("EMA" + countEMA3, "EMA3"));
            }

            if (showEMA4)
            {
                list.Add(MakeObjectItem("EMA" + countEMA4, "EMA4"));
            }

            if (showEMA5)
            {
                list.Add(MakeObjectItem("EMA" + countEMA5, "EMA5"));
            }

            return list;
        }

        /// <summary>
        /// The getter returns the stored flag; any assignment stores true, whatever value is given.
        /// </summary>
        public override bool UseFloatPoint { get => useFloatPoint; set => useFloatPoint = true; }
    }
}
