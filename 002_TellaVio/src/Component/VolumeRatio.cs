/*
 * Computes a volume ratio indicator from the parent chart's items and paints it as a chart panel.
 * Set turns the source list into one ratio value per index and stores it in the inherited items
 * list. OnPaint first calls CalcMinMax, which fits the range and grid step to the visible values.
 * It then draws the axis labels, the 100 and 300 reference lines, shaded areas beyond them, the
 * ratio line and any drawing objects. The line settings dialog changes the pen and period, then
 * triggers a recompute and a save. Load and Save persist those settings as JSON.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;
using Newtonsoft.Json.Linq;
using TellaVio.Dialog;
using TellaVio.Drawing;

namespace TellaVio.Component
{
    public class VolumeRatio : ChartComponentBase, LineSettingDialogDelegate
    {
        /// <summary>
        /// Draws the ratio line; its color is also copied into brushLine, so the title text matches
        /// the line.
        /// </summary>
        private Pen penLine = new Pen(Color.RoyalBlue);
        private SolidBrush brushLine = new SolidBrush(Color.RoyalBlue);
        /// <summary>
        /// Both fill brushes have alpha 128, so the grid and the ratio line stay visible through
        /// the shaded areas.
        /// </summary>
        private SolidBrush brushUp = new SolidBrush(Color.FromArgb(128, Color.RoyalBlue));
        private SolidBrush brushDown = new SolidBrush(Color.FromArgb(128, Color.Red));

        /// <summary>
        /// Period: each ratio value spans countLine + 1 source items, which gives countLine
        /// comparisons. The default of 20 matches DefaultValue1 in the settings dialog.
        /// </summary>
        private int countLine = 20;

        /// <summary>
        /// Scratch polygon buffer reused by OnPaint; it is cleared before and after each fill.
        /// </summary>
        private List<PointF> points = new List<PointF>();

        public VolumeRatio(StockChart parent) : base(parent)
        {

        }

        public VolumeRatio(StockChart parent, string indicator) : base(parent, indicator)
        {

        }

        /// <summary>
        /// Each resource is disposed only when disposing is true and is then set to null, so a
        /// repeated call skips it.
        /// </summary>
        public override void Dispose(bool disposing)
        {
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

            if (disposing && brushUp != null)
            {
                brushUp.Dispose();
                brushUp = null;
            }

            if (disposing && brushDown != null)
            {
                brushDown.Dispose();
                brushDown = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Maps a value v to y = (max - v) / unit_k * height + top, so larger values sit higher.
        /// Columns are counted from the right: column i has its left edge at left + total_width -
        /// candle_width * (i + 1). Column i shows items[i - ChartScroll - CountFuture], so higher
        /// indices are drawn further left.
        /// </summary>
        public override void OnPaint(PaintEventArgs e)
        {
            CalcMinMax();

            // Guards against division by zero in every y mapping when the range is flat.
            var unit_k = (max - min == 0 ? 1 : max - min);

            int top = paddingTop;
            int left = parent.PaddingLeft;

            int width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            int height = Size.Height - paddingBottom - paddingTop;

            var unit_max_temp = unitMax;
            // Walks the grid from unitMax down by unit. With unitMax 240, unitMin 60 and unit 80,
            // it labels 240, 160 and 80.
            while (unit_max_temp >= unitMin)
            {
                var unit_max_temp_k = unit_max_temp;
                var unit_max_temp_s = "";
                // Shortens large labels. For example, 2,500,000 falls in the third branch and
                // becomes "2,500K". Values of a trillion or more are divided by a billion and
                // marked "G".
                if (Math.Abs(unit_max_temp_k) >= 1000000000000.0f)
                {
                    unit_max_temp_k = unit_max_temp_k / 1000000000.0f;
                    unit_max_temp_s = "G";
                }
                else if (Math.Abs(unit_max_temp_k) >= 1000000000.0f)
                {
                    unit_max_temp_k = unit_max_temp_k / 1000000.0f;
                    unit_max_temp_s = "M";
                }
                else if (Math.Abs(unit_max_temp_k) >= 1000000.0f)
                {
                    unit_max_temp_k = unit_max_temp_k / 1000.0f;
                    unit_max_temp_s = "K";
                }
                // Three decimals are shown only when the grid step is below 1; otherwise the label
                // is rounded to a whole number.
                string unit_max_text = (unit < 1.0f ? unit_max_temp_k.ToString("#,##0.000", CultureInfo.InvariantCulture) : unit_max_temp_k.ToString("#,##0", CultureInfo.InvariantCulture)) + unit_max_temp_s;
                float unit_top = (max - unit_max_temp) / unit_k * height + top;

                SizeF sizeData = e.Graphics.MeasureString(unit_max_text, parent.FontUse);
                // The left label is right-aligned against the tick mark; the right label below
                // mirrors it past the future padding.
                e.Graphics.DrawString(unit_max_text, parent.FontUse, parent.TextBrush, left - (small ? 4 : 8) - sizeData.Width, unit_top - sizeData.Height / 2 + 1);

                e.Graphics.DrawLine(parent.PenLine, left - 6, unit_top, left, unit_top);
                e.Graphics.DrawLine(parent.PenDashLine, left, unit_top, width + left + parent.PaddingFuture, unit_top);
                e.Graphics.DrawLine(parent.PenLine, width + left + parent.PaddingFuture, unit_top, width + left + parent.PaddingFuture + 5, unit_top);

                e.Graphics.DrawString(unit_max_text, parent.FontUse, parent.TextBrush, width + left + parent.PaddingFuture + (small ? 6 : 10), unit_top - sizeData.Height / 2 + 1);

                unit_max_temp -= unit;
            }

            // Reference levels at 300 and 100 are drawn only when the top grid label reaches them.
            if (unitMax >= 300)
            {
                float unit_top = (max - 300.0f) / unit_k * height + top;
                e.Graphics.DrawLine(parent.PenZeroLine, left, unit_top, width + left + parent.PaddingFuture, unit_top);
            }

            if (unitMax >= 100)
            {
                float unit_top = (max - 100.0f) / unit_k * height + top;
                e.Graphics.DrawLine(parent.PenZeroLine, left, unit_top, width + left + parent.PaddingFuture, unit_top);
            }

            e.Graphics.DrawLine(parent.PenLine, left, Size.Height, width + left + parent.PaddingFuture, Size.Height);

            if (IsTop == false)
            {
                e.Graphics.DrawLine(parent.PenLine, left, 3, width + left + parent.PaddingFuture, 3);
            }

            // From here on, x positions include PaddingPrev, and the clip keeps bars and drawings
            // out of the label gutters.
            left = parent.PaddingLeft + parent.PaddingPrev;
            e.Graphics.SetClip(new Rectangle(left, 0, width + parent.PaddingFuture, Size.Height));

            int date_index = parent.ChartScroll + parent.CountFuture;
            int candle_width = parent.CandleWidth;

            int candle_t = parent.Items.Count + parent.CountFuture;
            int total_width = Math.Min(width, parent.CandleWidth * candle_t);

            points.Clear();

            // type tracks the current zone: 1 is above 300, -1 is below 100 and 0 is between them.
            // last is the value of the column to the right and is NaN until the first value is
            // read.
            var type = 0;
            var last = float.NaN;
            var last_left = 0;
            // This first pass only builds and fills the shaded polygons; the line itself is drawn
            // in the second pass, so it lies on top.
            for (int i = 0; i < (int)Math.Ceiling((float)total_width / parent.CandleWidth); i++)
            {
                int index = i - parent.ChartScroll - parent.CountFuture;
                if (index < 0 || index >= items.Count) continue;

                JObject item = items[index];

                int candle_left = left + total_width - candle_width * (i + 1);

                if (candle_left < left + width && candle_left + candle_width > left)
                {
                    last_left = candle_left;

                    if (item["LINE"] != null)
                    {
                        var line = (float)item["LINE"];

                        if (line >= 300)
                        {
                            // Entering the upper zone flushes any lower-zone polygon with the
                            // lower brush. The new polygon then starts on the 300 level.
                            if (type != 1)
                            {
                                if (points.Count > 0)
                                {
                                    e.Graphics.FillPolygon(brushDown, points.ToArray());
                                    points.Clear();
                                }

                                // With no earlier value there is no segment to intersect, so the
                                // polygon starts at the threshold level at this column's center.
                                if (float.IsNaN(last))
                                {
                                    points.Add(new PointF(candle_left + candle_width / 2, (max - 300) / unit_k * height + top));
                                }
                                else
                                {
                                    // Intersects the segment from this center (x2, y1) to the
                                    // previous column's center (x3, y3) with the horizontal line
                                    // y2. Since y4 equals y2, this reduces to x = x2 - (x3 -
                                    // x2)(y1 - y2) / (y3 - y1). For example, values 320 here and
                                    // 280 before cross 300 exactly halfway between the centers.
                                    var x1 = 300;
                                    var x2 = candle_left + candle_width / 2;
                                    var x3 = candle_left + candle_width + candle_width / 2;
                                    var y1 = (max - line) / unit_k * height + top;
                                    var y3 = (max - last) / unit_k * height + top;
                                    var y2 = (max - x1) / unit_k * height + top;
                                    var y4 = (max - x1) / unit_k * height + top;
                                    var x = x2 - ((x3 - x2) * (y1 - y2) / (y3 - y4 - y1 + y2));
                                    var y = y1 + ((y3 - y1) / (x3 - x2) * (x - x2));
                                    points.Add(new PointF(x, y));
                                }
                            }

                            points.Add(new PointF(candle_left + candle_width / 2, (max - line) / unit_k * height + top));
                            type = 1;
                        }
                        else if (line <= 100)
                        {
                            if (type != -1)
                            {
                                if (points.Count > 0)
                                {
                                    e.Graphics.FillPolygon(brushUp, points.ToArray());
                                    points.Clear();
                                }

                                if (float.IsNaN(last))
                                {
                                    points.Add(new PointF(candle_left + candle_width / 2, (max - 100) / unit_k * height + top));
                                }
                                else
                                {
                                    var x1 = 100;
                                    var x2 = candle_left + candle_width / 2;
                                    var x3 = candle_left + candle_width + candle_width / 2;
                                    var y1 = (max - line) / unit_k * height + top;
                                    var y3 = (max - last) / unit_k * height + top;
                                    var y2 = (max - x1) / unit_k * height + top;
                                    var y4 = (max - x1) / unit_k * height + top;
                                    var x = x2 - ((x3 - x2) * (y1 - y2) / (y3 - y4 - y1 + y2));
                                    var y = y1 + ((y3 - y1) / (x3 - x2) * (x - x2));
                                    points.Add(new PointF(x, y));
                                }
                            }

                            points.Add(new PointF(candle_left + candle_width / 2, (max - line) / unit_k * height + top));
                            type = -1;
                        }
                        else
                        {
                            // Leaving either zone adds the crossing point on that zone's threshold
                            // and fills the polygon. The upper zone uses brushUp and the lower
                            // zone uses brushDown, the same pairing as the flushes above.
                            if (points.Count > 0 && type != 0)
                            {
                                var x1 = 100;
                                var brush = brushDown;
                                if (type == 1)
                                {
                                    x1 = 300;
                                    brush = brushUp;
                                }

                                var x2 = candle_left + candle_width / 2;
                                var x3 = candle_left + candle_width + candle_width / 2;
                                var y1 = (max - line) / unit_k * height + top;
                                var y3 = (max - last) / unit_k * height + top;
                                var y2 = (max - x1) / unit_k * height + top;
                                var y4 = (max - x1) / unit_k * height + top;
                                var x = x2 - ((x3 - x2) * (y1 - y2) / (y3 - y4 - y1 + y2));
                                var y = y1 + ((y3 - y1) / (x3 - x2) * (x - x2));
                                points.Add(new PointF(x, y));

                                e.Graphics.FillPolygon(brush, points.ToArray());
                                points.Clear();
                            }

                            type = 0;
                        }

                        last = line;
                    }
                }

                date_index++;
            }

            // If the visible range ends while still inside a zone, the polygon is closed at that
            // threshold under the last visible column.
            if (points.Count > 0 && type != 0)
            {
                var x1 = 100;
                var brush = brushDown;
                if (type == 1)
                {
                    x1 = 300;
                    brush = brushUp;
                }

                points.Add(new PointF(last_left + candle_width / 2, (max - x1) / unit_k * height + top));

                e.Graphics.FillPolygon(brush, points.ToArray());
                points.Clear();
            }

            date_index = parent.ChartScroll + parent.CountFuture;
            last = float.NaN;

            points.Clear();
            // Second pass: each segment joins a column's center to the center of the column to its
            // right. Columns without a value are skipped, so the line bridges over them.
            for (int i = 0; i < (int)Math.Ceiling((float)total_width / parent.CandleWidth); i++)
            {
                int index = i - parent.ChartScroll - parent.CountFuture;
                if (index < 0 || index >= items.Count) continue;

                JObject item = items[index];

                int candle_left = left + total_width - candle_width * (i + 1);

                if (candle_left < left + width && candle_left + candle_width > left)
                {
                    if (item["LINE"] != null)
                    {
                        var curr = (float)item["LINE"];
                        if (!float.IsNaN(last))
                        {
                            e.Graphics.DrawLine(penLine, candle_left + candle_width / 2, (max - curr) / unit_k * height + top, candle_left + candle_width + candle_width / 2, (max - last) / unit_k * height + top);
                        }
                        last = curr;
                    }
                }

                date_index++;
            }

            // Drawing objects other than CrossLine are painted inside the clip. Crosslines are
            // painted after ResetClip, so they can reach into the label gutters.
            foreach (DrawingComponentBase drawingData in drawingList)
            {
                if (drawingData is CrossLine == false)
                {
                    drawingData.OnPaint(e, left, top, total_width, height, unit_k, max, candle_width, parent.ChartScroll + parent.CountFuture);
                }
            }

            e.Graphics.ResetClip();

            foreach (DrawingComponentBase drawingData in drawingList)
            {
                if (drawingData is CrossLine == true)
                {
                    drawingData.OnPaint(e, left, top, total_width, height, unit_k, max, candle_width, parent.ChartScroll + parent.CountFuture);
                }
            }

            OnPaintConfigPanel(e);
        }

        /// <summary>
        /// Draws the "Volume Ratio(n)" title at the panel's top left and returns the x position
        /// just after it. If the title is wider than the space up to PaddingRight, it moves down
        /// one row.
        /// </summary>
        public override int OnPaintConfigPanel(PaintEventArgs e)
        {
            int top = 6;
            int left = parent.PaddingLeft + 5;

            var sz = e.Graphics.MeasureString("Volume Ratio(" + countLine + ")", parent.FontUse);
            if (left + (int)sz.Width > Size.Width - parent.PaddingRight)
            {
                left = parent.PaddingLeft + 5;
                top += parent.FontUse.Height + 3;
            }

            e.Graphics.DrawString("Volume Ratio(" + countLine + ")", parent.FontUse, brushLine, left, top);
            left += (int)(sz.Width + 5);

            return left;
        }

        /// <summary>
        /// Repeats the title layout from OnPaintConfigPanel to hit-test a click, so both methods
        /// must change together. The click is made relative to the panel's Location, and a hit on
        /// the title opens the line settings dialog.
        /// </summary>
        public override int OnMouseClick(MouseEventArgs e)
        {
            int top = 6;
            int left = parent.PaddingLeft + 5;

            int xLoc = e.X - Location.X;
            int yLoc = e.Y - Location.Y;

            // The graphics object is created only to measure text, and it is disposed before the
            // method returns.
            var gps = parent.CreateGraphics();

            var sz = gps.MeasureString("Volume Ratio(" + countLine + ")", parent.FontUse);
            if (left + (int)sz.Width > Size.Width - parent.PaddingRight)
            {
                left = parent.PaddingLeft + 5;
                top += parent.FontUse.Height + 3;
            }

            if (xLoc >= left && xLoc < left + sz.Width && yLoc >= top && yLoc < top + parent.FontUse.Height + 3)
            {
                OnShowLineSetting();
            }
            left += (int)(sz.Width + 5);

            gps.Dispose();

            return left;
        }

        protected override void OnShowConfig()
        {
        }

        public override void ShowIndicator(string indicator)
        {
        }

        /// <summary>
        /// Fills the dialog with the factory defaults and the current pen and period. Settings are
        /// applied only when the dialog returns OK.
        /// </summary>
        void OnShowLineSetting()
        {
            LineSettingDialog dlg = new LineSettingDialog();
            dlg.Delegate = this;

            dlg.DefaultColor = Color.RoyalBlue;
            dlg.DefaultType = System.Drawing.Drawing2D.DashStyle.Solid;
            dlg.DefaultFill = Color.Black;
            dlg.DefaultValue1 = 20;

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
        /// Pen and title brush take the dialog's color together. The ratios are recomputed only
        /// when the period changes; a redraw and a save happen on every apply.
        /// </summary>
        public void OnApplyLineSetting(LineSettingDialog dialog)
        {
            penLine.Color = dialog.Color;
            brushLine.Color = dialog.Color;
            penLine.DashStyle = dialog.Type;
            penLine.Width = dialog.Tickness;

            if (countLine != dialog.Value1)
            {
                countLine = dialog.Value1;

                // re-calc
                Set(parent.Items);
            }

            parent.Invalidate();

            parent.Save();
        }

        /// <summary>
        /// Returns a tab-separated "label, value" line for the crossline readout. It returns an
        /// empty string for an out-of-range index or an item without a value.
        /// </summary>
        public override string MakeCrossLineData(int index)
        {
            var str = "";

            if (index >= 0 && index < items.Count)
            {
                if (items[index]["LINE"] != null)
                {
                    var line = (float)items[index]["LINE"];
                    str += "Volume Ratio\t" + line.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
            }

            return str;
        }

        /// <summary>
        /// Produces items.Count - countLine values, or none when there are too few items. Value k
        /// covers source indices k + countLine down to k. For example, 25 items with countLine 20
        /// give values for indices 0 through 4. Insert(0, …) in a descending loop keeps index k
        /// aligned with source index k.
        /// </summary>
        public override void Set(List<JObject> items)
        {
            this.items.Clear();

            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (i < items.Count - countLine)
                {
                    JObject vr = new JObject();
                    vr["LINE"] = GetVolRatio(items, i + countLine, i);
                    this.items.Insert(0, vr);
                }
            }
        }

        /// <summary>
        /// Walks from the higher index down to the lower one and compares each close with the one
        /// visited before it. A higher close adds that item's volume to up, a lower close adds it
        /// to dn, and an equal close adds it to eq; the first item only sets the baseline. The
        /// result is (up + eq/2) / (dn + eq/2) * 100. For example, up 300, eq 100 and dn 150 give
        /// 350 / 200 * 100 = 175. When the denominator is 0, the result is 0.
        /// </summary>
        private float GetVolRatio(List<JObject> items, int from, int to)
        {
            var up = 0.0f;
            var eq = 0.0f;
            var dn = 0.0f;
            var last = float.NaN;

            for (int i = from; i >= to; i--)
            {
                // Every item in the window must have "last" and "vol" fields that can be cast to
                // float.
                var close = (float)items[i]["last"];
                var vol = (float)items[i]["vol"];

                if (!float.IsNaN(last))
                {
                    if (last < close)
                    {
                        up += vol;
                    }
                    else if (close < last)
                    {
                        dn += vol;
                    }
                    else
                    {
                        eq += vol;
                    }
                }

                last = close;
            }

            var d = dn + eq / 2;
            if (d == 0)
            {
                return 0;
            }

            return (up + eq / 2) / d * 100;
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
        /// Finds the minimum and maximum of the visible values with the same column geometry as
        /// OnPaint, then sets unit, unitMax, unitMin and the padded max and min. If no visible
        /// column has a value, it returns early and keeps the previous range.
        /// </summary>
        private void CalcMinMax()
        {
            int date_index = parent.ChartScroll + parent.CountFuture;
            int candle_width = parent.CandleWidth;
            int width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;

            float max = float.MinValue, min = float.MaxValue;
            bool exist = false;

            int candle_t = parent.Items.Count + parent.CountFuture;
            int total_width = Math.Min(width, parent.CandleWidth * candle_t);
            for (int i = 0; i < (int)Math.Ceiling((float)total_width / parent.CandleWidth); i++)
            {
                int index = i - parent.ChartScroll - parent.CountFuture;
                if (index < 0 || index >= items.Count) continue;

                JObject item = items[index];

                int candle_left = width + parent.PaddingLeft - candle_width * (i + 1);

                if (candle_left < width + parent.PaddingLeft && candle_left + candle_width > parent.PaddingLeft)
                {
                    if (item["LINE"] != null)
                    {
                        var candle_value = (float)item["LINE"];

                        max = Math.Max(candle_value, max);
                        min = Math.Min(candle_value, min);
                        exist = true;
                    }
                }

                date_index++;
            }

            if (exist == false)
            {
                return;
            }

            var unit_k = max - min;
            if (unit_k == 0)
            {
                // A flat range is widened to include zero, so that unit_k is never 0 below.
                if (max > 0) // 1 ~ n
                {
                    min = 0;
                }
                else if (max < 0) // n ~ -1
                {
                    max = 0;
                }
                else // 0 ~ 0 => 0 ~ 50
                {
                    max = 50; min = 0;
                }
                unit_k = max - min;
            }

            // guess min max
            {
                // Scales the range into (5, 50] by powers of ten to get a base step. For min 60
                // and max 240 (range 180), the step becomes 10. A 5 % margin then gives 51 to 249,
                // snapped grid limits of 60 and 240, and 18 steps. Doubling to 3 or fewer steps (5
                // when IsBig) ends with unit 80.
                var pow10 = 1.0f;
                while (unit_k < 50)
                {
                    pow10 *= 10;
                    unit_k *= 10;
                }
                var pow10_s = 1.0f;
                while (unit_k > 50)
                {
                    pow10_s *= 10;
                    unit_k /= 10;
                }
                unit = pow10_s;
                unit /= pow10;

                var margin = Math.Abs((max - min) * 0.05f);

                max += margin;
                min -= margin;

                unitMax = (float)Math.Floor(max / unit) * unit;
                unitMin = (float)Math.Ceiling(min / unit) * unit;

                var h = (int)((unitMax - unitMin) / unit);
                var hh = (IsBig == true ? 5 : 3);
                while (h > hh)
                {
                    unit *= 2;
                    h = (int)((unitMax - unitMin) / unit);
                }

                // When the range spans zero, the limits are re-snapped to multiples of the final
                // step, so stepping down from unitMax passes through 0.
                if (unitMax > 0 && unitMin < 0)
                {
                    unitMax = (float)Math.Floor(max / unit) * unit;
                    unitMin = (float)Math.Ceiling(min / unit) * unit;
                }
            }

            // The stored max and min include the margin, so plotted values never touch the panel
            // edges.
            this.max = max;
            this.min = min;
        }

        /// <summary>
        /// Reads the settings written by Save. An exception is swallowed, so fields read before a
        /// failing entry keep their new values and the rest stay unchanged.
        /// </summary>
        public override void Load(JObject data)
        {
            try
            {
                JObject line = (JObject)data["line"];
                countLine = (int)line["count"];
                // The color is stored by name and restored with Color.FromName, matching
                // Color.Name in Save.
                penLine.Color = Color.FromName((string)line["color"]);
                penLine.DashStyle = (System.Drawing.Drawing2D.DashStyle)(int)line["style"];
                penLine.Width = (int)line["tickness"];

                brushLine.Color = penLine.Color;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Extends the base JSON with a "line" object that holds the period, color name, dash style
        /// as an int, and width.
        /// </summary>
        public override JObject Save()
        {
            JObject o = base.Save();

            JObject line = new JObject();
            line["count"] = countLine;
            line["color"] = penLine.Color.Name;
            line["style"] = (int)penLine.DashStyle;
            line["tickness"] = (int)penLine.Width;
            o["line"] = line;

            return o;
        }

        /// <summary>
        /// Lists the one plottable object this panel exposes: the "Volume Ratio" value stored under
        /// the "LINE" key.
        /// </summary>
        public override JArray GetObjects()
        {
            JArray objects = new JArray();

            objects.Add(MakeObjectItem("Volume Ratio", "LINE"));

            return objects;
        }

        public override bool UseFloatPoint {
            get { return useFloatPoint; }
            set { useFloatPoint = true; }
        }
    }
}
