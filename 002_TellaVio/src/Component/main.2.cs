/*
 * Paints one price panel of the chart in layers, each later layer over the earlier ones. First
 * come a price grid and axis labels, then the candles, OHLC bars, close line and high-low band
 * from parent.Items, then indicator lines and parabolic dots from items, then the cloud from
 * icItems, then volume-by-price bands, then drawing objects, then labels for the highest and
 * lowest visible prices. Every layer maps a price to y as (max - price) / diff * height + top.
 * Every layer places data on the same right-to-left slots of CandleWidth pixels, so the layers
 * stay lined up horizontally. Line indicators connect each slot to the one just to its right
 * through "before" values carried from step to step.
 */
using System;
using TellaVio.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using TellaVio.Component;
using TellaVio.Dialog;

namespace TellaVio.Component
{
    public partial class Main : ChartComponentBase, ObjectListDialogDelegate, CandleStickSettingDialogDelegate, LineSettingDialogDelegate, BarSettingDialogDelegate, MovingAverageSettingDialogDelegate, ForSaleSettingDialogDelegate, ParabolicSARSettingDialogDelegate, IchimokuCloudSettingDialogDelegate
    {
        public override void OnPaint(PaintEventArgs e)
        {
            // The vertical scaling below reads max, min, unitMax, unitMin and unit, so CalcMinMax
            // is called before anything is drawn.
            CalcMinMax();

            // A flat range (max equal to min) would divide by zero in every y mapping, so diff
            // falls back to 1. Example: max 110, min 90 gives diff 20; with height 200 and top 10,
            // a price of 100 maps to y = 10 / 20 * 200 + 10 = 110.
            float diff = max - min == 0 ? 1 : max - min;

            int top = paddingTop;

            int left = parent.PaddingLeft;

            // The plot width leaves out both side margins and the PaddingFuture strip. The grid
            // lines and the clip rectangle add PaddingFuture back, so that strip is still painted.
            int width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            int height = Size.Height - paddingBottom - paddingTop;

            // Walks the grid from unitMax down to unitMin in steps of unit, drawing one horizontal
            // line with a label at each end per step.
            float value = unitMax;
            while (value >= unitMin)
            {
                float useValue = value;
                string useUnit = "";
                // Large values are shortened for the label. At 1e12 and above the value is divided
                // by 1e9 and marked " G", at 1e9 and above by 1e6 with " M", and at 1e6 and above
                // by 1e3 with " K". Example: 3,500,000 is shown as "3,500 K".
                if (Math.Abs(useValue) >= 1000000000000)
                {
                    useValue /= 1000000000;
                    useUnit = " G";
                }
                else if (Math.Abs(useValue) >= 1000000000)
                {
                    useValue /= 1000000;
                    useUnit = " M";
                }
                else if (Math.Abs(useValue) >= 1000000)
                {
                    useValue /= 1000;
                    useUnit = " K";
                }

                // A grid step below 1 needs three decimals to tell the labels apart. Otherwise
                // labels are whole numbers with thousands separators. InvariantCulture keeps the
                // separators the same on every locale.
                string title = (unit < 1 ? useValue.ToString("#,##0.000", CultureInfo.InvariantCulture) : useValue.ToString("#,##0", CultureInfo.InvariantCulture)) + useUnit;
                // The grid line uses the same price-to-y mapping as the data, so it lines up with
                // the candles at that price.
                float y = (max - value) / diff * height + top;

                SizeF titleSize = e.Graphics.MeasureString(title, parent.FontUse);
                // The left label is right-aligned just before the tick: its x is its measured
                // width plus a 4 or 8 pixel gap left of the plot edge. The +1 nudges the text,
                // which is centred vertically on the line.
                e.Graphics.DrawString(title, parent.FontUse, parent.TextBrush, left - (small ? 4 : 8) - titleSize.Width, y - titleSize.Height / 2 + 1);

                e.Graphics.DrawLine(parent.PenLine, left - 6, y, left, y);
                e.Graphics.DrawLine(parent.PenDashLine, left, y, width + left + parent.PaddingFuture, y);
                e.Graphics.DrawLine(parent.PenLine, width + left + parent.PaddingFuture, y, width + left + parent.PaddingFuture + 5, y);

                e.Graphics.DrawString(title, parent.FontUse, parent.TextBrush, width + left + parent.PaddingFuture + (small ? 6 : 10), y - titleSize.Height / 2 + 1);

                value -= unit;
            }

            // Draws a solid line along the panel's bottom edge across the full plot width.
            e.Graphics.DrawLine(parent.PenLine, left, Size.Height, width + left + parent.PaddingFuture, Size.Height);

            // Data is drawn starting PaddingPrev pixels further right than the grid. width is not
            // reduced to match, so the clip rectangle keeps PaddingFuture of room on the right.
            left = parent.PaddingLeft + parent.PaddingPrev;

            // The per-price volume map is rebuilt on each paint, and only when the profile is
            // shown. The loop below refills it from the visible items only.
            if (showForSale)
            {
                itemsForSale.Clear();
            }

            // Clips all data drawing to the plot area, so candles that partly cross an edge are
            // cut off and do not spill into the label margins.
            e.Graphics.SetClip(new Rectangle(left, 0, width + parent.PaddingFuture, Size.Height));

            int index = parent.ChartScroll + parent.CountFuture;
            int x = parent.CandleWidth;

            float maxMain = float.MinValue;
            float minMain = float.MaxValue;
            string dateOfMaxMain = "";
            string dateOfMinMain = "";
            int maxPointX = 0;
            int minPointX = 0;
            bool isFirstDot = false;

            // Future slots count as data width. useWidth is capped at the plot width. With little
            // data the slots pack against the left edge: width 800, CandleWidth 10 and 30 items
            // with 5 future slots give useWidth 350, so slot 0 ends at left + 350.
            int itemsAllCount = parent.Items.Count + parent.CountFuture;

            int useWidth = Math.Min(width, parent.CandleWidth * itemsAllCount);

            // Holds the previous slot's close price, not a y value. NaN means no earlier visible
            // item, so no segment is drawn yet. Both the close line and the type-7 bars read and
            // update it.
            float prevClosePriceY = float.NaN;

            flowUpBuffer.Clear();
            flowDownBuffer.Clear();

            bool isFirstDotForSale = false;
            float maxForSale = float.MinValue;
            float minForSale = float.MaxValue;
            float prevForSalePrice = -1;

            // i counts slots from the right edge of useWidth leftwards. ceil(useWidth /
            // CandleWidth) slots cover the area, with a partial slot at the left edge included.
            for (int i = 0; i < Math.Ceiling((float)useWidth / (float)parent.CandleWidth); i++)
            {
                // The first ChartScroll + CountFuture slots hold no item. Example: ChartScroll 2
                // and CountFuture 3 put Items[0] at slot 5, and slots 0 to 4 stay empty.
                int index_a = i - parent.ChartScroll - parent.CountFuture;

                if (index_a >= 0 && index_a < parent.Items.Count)
                {
                    JObject item = (JObject)parent.Items[index_a];

                    // Slot i spans x_pos to x_pos + x. Example: left 50, useWidth 300 and x 10 put
                    // slot 5 at 50 + 300 - 60 = 290.
                    int x_pos = left + useWidth - x * (i + 1);

                    // Slots that lie wholly outside the plot are skipped before any value is read.
                    // Skipped items therefore do not count toward the max/min labels or the volume
                    // profile.
                    if (x_pos >= left + width || x_pos + x <= left)
                    {
                        index++;
                        continue;
                    }

                    float open = (float)item["open"];
                    float high = (float)item["high"];
                    float low = (float)item["low"];
                    float close = (float)item["last"];
                    string caType = (string)item["ca_type"];

                    // Set once from the first visible item, which sits at the rightmost occupied
                    // slot. The volume profile uses it later to pick the band it highlights.
                    if (prevForSalePrice < 0)
                    {
                        prevForSalePrice = close;
                    }

                    if (showForSale)
                    {
                        // Volume is rounded to a whole number by formatting it with no decimals
                        // and parsing the result. Example: 1234.6 becomes 1235. Volumes of items
                        // with an identical close price add up under one key.
                        float vol = (float)item["vol"];

                        if (itemsForSale.ContainsKey(close))
                        {
                            itemsForSale[close] += long.Parse(vol.ToString("##0", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            itemsForSale[close] = long.Parse(vol.ToString("##0", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                        }

                        isFirstDotForSale = true;

                        maxForSale = Math.Max(maxForSale, close);
                        minForSale = Math.Min(minForSale, close);
                    }

                    // The visible high and low are tracked whenever candles, bars or the band are
                    // shown. They feed the labels drawn last.
                    if (showMain || showFlow || showBar)
                    {
                        maxMain = Math.Max(maxMain, high);
                        minMain = Math.Min(minMain, low);

                        // Math.Max has just run, so equality also holds when a high ties the
                        // earlier maximum. Because slots run right to left, a tie moves the mark
                        // to the leftmost equal item. The time or date field is kept according to
                        // TimeFormat.
                        if (maxMain == high)
                        {
                            maxPointX = x_pos;
                            dateOfMaxMain = TimeFormat < 3 ? (string)item["time"] : (string)item["date"];
                        }

                        if (minMain == low)
                        {
                            minPointX = x_pos;
                            dateOfMinMain = TimeFormat < 3 ? (string)item["time"] : (string)item["date"];
                        }

                        isFirstDot = true;
                    }

                    if (showMain)
                    {
                        // A falling candle uses the down pen and brush, with the body top at open.
                        // A rising candle uses the up colours with the body top at close.
                        if (open > close)
                        {
                            e.Graphics.DrawLine(penDown, x_pos + x / 2, (max - high) / diff * height + top, x_pos + x / 2, (max - low) / diff * height + top);

                            if (!hollowDown)
                            {
                                FillRect(e.Graphics, brushDown, x_pos + 1, (max - open) / diff * height + top, x - 2, (open - close) / diff * height);
                            }
                            // The outline is one pixel narrower and one pixel shorter than the
                            // fill. The fill is skipped when the hollow option is on, leaving only
                            // the outline.
                            DrawRect(e.Graphics, penDown, x_pos + 1, (max - open) / diff * height + top, x - 3, (open - close) / diff * height - 1);
                        }
                        else if (open < close)
                        {
                            e.Graphics.DrawLine(penUp, x_pos + x / 2, (max - high) / diff * height + top, x_pos + x / 2, (max - low) / diff * height + top);

                            if (!hollowUp)
                            {
                                FillRect(e.Graphics, brushUp, x_pos + 1, (max - close) / diff * height + top, x - 2, (close - open) / diff * height);
                            }
                            DrawRect(e.Graphics, penUp, x_pos + 1, (max - close) / diff * height + top, x - 3, (close - open) / diff * height - 1);
                        }
                        else
                        {
                            // When open equals close there is no body height, so a horizontal tick
                            // at the open price stands in for it.
                            e.Graphics.DrawLine(penUp, x_pos + x / 2, (max - high) / diff * height + top, x_pos + x / 2, (max - low) / diff * height + top);
                            e.Graphics.DrawLine(penUp, x_pos + 1, (max - open) / diff * height + top, x_pos + x - 2, (max - open) / diff * height + top);
                        }

                        // The marker is a 30-pixel circle centred on the candle, with its bottom
                        // 20 pixels above the high. caType selects the fill and text colour and is
                        // passed on to FillCircle. Any other value draws no marker.
                        int theta = 30;
                        float px = x_pos + (x / 2) - (theta / 2);
                        float py = (max - high) / diff * height + top - theta - 20;

                        if (caType == "D")
                        {
                            FillCircle(e.Graphics, brushYellow, Color.Black, px, py, theta, theta, caType);
                        }
                        else if (caType == "S")
                        {
                            FillCircle(e.Graphics, brushGreen, Color.Black, px, py, theta, theta, caType);
                        }
                        else if (caType == "R")
                        {
                            FillCircle(e.Graphics, brushDown, Color.White, px, py, theta, theta, caType);
                        }

                    }

                    // Each segment runs from this close at the slot centre to the previous close
                    // one slot to the right. The first visible item only records its close.
                    if (showCloseLine)
                    {
                        if (!float.IsNaN(prevClosePriceY))
                        {
                            // The segment uses the down pen only when both ends are at or below
                            // parent.Prev. A segment that crosses or stays above that level uses
                            // the up pen.
                            if (prevClosePriceY <= parent.Prev && close <= parent.Prev)
                            {
                                e.Graphics.DrawLine(penDown, x_pos + x / 2, (max - close) / diff * height + top, x_pos + x + x / 2, (max - prevClosePriceY) / diff * height + top);
                            }
                            else
                            {
                                e.Graphics.DrawLine(penUp, x_pos + x / 2, (max - close) / diff * height + top, x_pos + x + x / 2, (max - prevClosePriceY) / diff * height + top);
                            }
                        }
                        prevClosePriceY = close;
                    }

                    if (showBar)
                    {
                        // Standard OHLC bars: a high-low stick, a left tick at open and a right
                        // tick at close, coloured by open versus close. A doji gets a single tick
                        // spanning the width at open.
                        if (parent.type != 7)
                        {
                            if (open > close)
                            {
                                e.Graphics.DrawLine(penBarDown, x_pos + x / 2, (max - high) / diff * height + top, x_pos + x / 2, (max - low) / diff * height + top);
                                e.Graphics.DrawLine(penBarDown, x_pos + 1, (max - open) / diff * height + top, x_pos + x / 2, (max - open) / diff * height + top);
                                e.Graphics.DrawLine(penBarDown, x_pos + x / 2, (max - close) / diff * height + top, x_pos + x - 2, (max - close) / diff * height + top);
                            }
                            else if (open < close)
                            {
                                e.Graphics.DrawLine(penBarUp, x_pos + x / 2, (max - high) / diff * height + top, x_pos + x / 2, (max - low) / diff * height + top);
                                e.Graphics.DrawLine(penBarUp, x_pos + 1, (max - open) / diff * height + top, x_pos + x / 2, (max - open) / diff * height + top);
                                e.Graphics.DrawLine(penBarUp, x_pos + x / 2, (max - close) / diff * height + top, x_pos + x - 2, (max - close) / diff * height + top);
                            }
                            else
                            {
                                e.Graphics.DrawLine(penBarUp, x_pos + x / 2, (max - high) / diff * height + top, x_pos + x / 2, (max - low) / diff * height + top);
                                e.Graphics.DrawLine(penBarUp, x_pos + 1, (max - open) / diff * height + top, x_pos + x - 2, (max - open) / diff * height + top);
                            }
                        }
                        else
                        {
                            // For parent.type 7 the bar colour follows the same parent.Prev rule
                            // as the close line, not open versus close. The first visible item
                            // draws no bar but still records its close.
                            if (!float.IsNaN(prevClosePriceY))
                            {
                                if (prevClosePriceY <= parent.Prev && close <= parent.Prev)
                                {
                                    e.Graphics.DrawLine(penBarDown, x_pos + x / 2, (max - high) / diff * height + top, x_pos + x / 2, (max - low) / diff * height + top);
                                    e.Graphics.DrawLine(penBarDown, x_pos + 1, (max - open) / diff * height + top, x_pos + x / 2, (max - open) / diff * height + top);
                                    e.Graphics.DrawLine(penBarDown, x_pos + x / 2, (max - close) / diff * height + top, x_pos + x - 2, (max - close) / diff * height + top);
                                }
                                else
                                {
                                    e.Graphics.DrawLine(penBarUp, x_pos + x / 2, (max - high) / diff * height + top, x_pos + x / 2, (max - low) / diff * height + top);
                                    e.Graphics.DrawLine(penBarUp, x_pos + 1, (max - open) / diff * height + top, x_pos + x / 2, (max - open) / diff * height + top);
                                    e.Graphics.DrawLine(penBarUp, x_pos + x / 2, (max - close) / diff * height + top, x_pos + x - 2, (max - close) / diff * height + top);
                                }
                            }
                            prevClosePriceY = close;
                        }
                    }

                    // Highs are appended in right-to-left order, while lows are inserted at the
                    // front, so the low list runs left to right. Joined together they trace one
                    // closed outline around the high-low band.
                    if (showFlow)
                    {
                        flowUpBuffer.Add(new PointF(x_pos + (x / 2), (max - high) / diff * height + top));
                        flowDownBuffer.Insert(0, new PointF(x_pos + (x / 2), (max - low) / diff * height + top));
                    }

                    index++;
                }
            }

            // Joins the two halves into a single ring of points, then fills and outlines it. Any
            // exception thrown by the polygon calls is ignored.
            if (showFlow)
            {
                flowUpBuffer.AddRange(flowDownBuffer);
                PointF[] points = flowUpBuffer.ToArray();

                try
                {
                    e.Graphics.FillPolygon(brushFlow, points);
                    e.Graphics.DrawPolygon(penFlow, points);
                }
                catch (Exception) { }
            }

            // Resets the slot counter before the indicator pass. The first pass leaves it unread.
            index = parent.ChartScroll + parent.CountFuture;

            // One "before" value per indicator line holds that line's value at the previous
            // visible slot. NaN means the line has no earlier point yet.
            float beforeY_sma1 = float.NaN;
            float beforeY_sma2 = float.NaN;
            float beforeY_sma3 = float.NaN;
            float beforeY_sma4 = float.NaN;
            float beforeY_sma5 = float.NaN;
            float beforeY_ema1 = float.NaN;
            float beforeY_ema2 = float.NaN;
            float beforeY_ema3 = float.NaN;
            float beforeY_ema4 = float.NaN;
            float beforeY_ema5 = float.NaN;
            float beforeY_wma1 = float.NaN;
            float beforeY_wma2 = float.NaN;
            float beforeY_wma3 = float.NaN;
            float beforeY_wma4 = float.NaN;
            float beforeY_wma5 = float.NaN;
            float beforeY_bb = float.NaN;
            float beforeY_bbupper = float.NaN;
            float beforeY_bblower = float.NaN;
            float beforeY_env_center = float.NaN;
            float beforeY_env_up = float.NaN;
            float beforeY_env_down = float.NaN;

            // Last values of the net fields, keyed by field name, so each net line joins to its
            // own previous point.
            prevNet.Clear();

            for (int i = 0; i < Math.Ceiling((float)useWidth / (float)parent.CandleWidth); i++)
            {
                int index_a = i - parent.ChartScroll - parent.CountFuture;

                // Indicator values come from items, not parent.Items, but use the same slot
                // offset. Entry k of both lists lands on the same slot.
                if (index_a >= 0 && index_a < items.Count)
                {
                    JObject item = (JObject)items[index_a];

                    int x_pos = left + useWidth - x * (i + 1);

                    if (x_pos >= left + width || x_pos + x <= left)
                    {
                        index++;
                        continue;
                    }

                    if (showNet)
                    {
                        // Reads the fields "net" + j for j from countNet to countNet + lengthNet
                        // inclusive, in steps of durationNet. Example: 5, 10 and 5 give net5,
                        // net10 and net15.
                        for (int j = countNet; j <= (countNet + lengthNet); j += durationNet)
                        {
                            string field = "net" + j;

                            if (item[field] != null)
                            {
                                float now = (float)item[field];

                                if (prevNet.ContainsKey(field))
                                {
                                    float prevY = prevNet[field];

                                    e.Graphics.DrawLine(penNet, x_pos + (x / 2), (max - now) / diff * height + top, x_pos + x + (x / 2), (max - prevY) / diff * height + top);
                                }

                                prevNet[field] = now;
                            }
                        }
                    }

                    // Each average line goes from this slot's centre to the previous slot's
                    // centre, one slot to the right. A slot without the key leaves the stored
                    // value as it was. The same pattern repeats for every SMA, EMA and WMA line
                    // and for the BB and ENV bands.
                    if (item["SMA1"] != null && showSMA1)
                    {
                        float y = (float)item["SMA1"];

                        if (!float.IsNaN(beforeY_sma1))
                        {
                            e.Graphics.DrawLine(penSMA1, x_pos + (x / 2), (max - y) / diff * height + top, x_pos + x + (x / 2), (max - beforeY_sma1) / diff * height + top);
                        }

                        beforeY_sma1 = y;
                    }

                    if (item["SMA2"] != null && showSMA2)
                    {
                        float y = (float)item["SMA2"];

                        if (!float.IsNaN(beforeY_sma2))
                        {
                            e.Graphics.DrawLine(penSMA2, x_pos + (x / 2), (max - y) / diff * height + top, x_pos + x + (x / 2), (max - beforeY_sma2) / diff * height + top);
                        }

                        beforeY_sma2 = y;
                    }

                    if (item["SMA3"] != null && showSMA3)
                    {
                        float y = (float)item["SMA3"];

                        if (!float.IsNaN(beforeY_sma3))
                        {
                            e.Graphics.DrawLine(penSMA3, x_pos + (x / 2), (max - y) / diff * height + top, x_pos + x + (x / 2), (max - beforeY_sma3) / diff * height + top);
                        }

                        beforeY_sma3 = y;
                    }

                    if (item["SMA4"] != null && showSMA4)
                    {
                        float y = (float)item["SMA4"];

                        if (!float.IsNaN(beforeY_sma4))
                        {
                            e.Graphics.DrawLine(penSMA4, x_pos + (x / 2), (max - y) / diff * height + top, x_pos + x + (x / 2), (max - beforeY_sma4) / diff * height + top);
                        }

                        beforeY_sma4 = y;
                    }

                    if (item["SMA5"] != null && showSMA5)
                    {
                        float y = (float)item["SMA5"];

                        if (!float.IsNaN(beforeY_sma5))
                        {
                            e.Graphics.DrawLine(penSMA5, x_pos + (x / 2), (max - y) / diff * height + top, x_pos + x + (x / 2), (max - beforeY_sma5) / diff * height + top);
                        }

                        beforeY_sma5 = y;
                    }

                    if (item["EMA1"] != null && showEMA1)
                    {
                        float y = (float)item["EMA1"];

                        if (!float.IsNaN(beforeY_ema1))
                        {
                            e.Graphics.DrawLine(penEMA1, x_pos + (x / 2), (max - y) / diff * height + top, x_pos + x + (x / 2), (max - beforeY_ema1) / diff * height + top);
                        }

                        beforeY_ema1 = y;
                    }

                    if (item["EMA2"] != null && showEMA2)
                    {
                        float y = (float)item["EMA2"];

                        if (!float.IsNaN(beforeY_ema2))
                        {
                            e.Graphics.DrawLine(penEMA2, x_pos + (x / 2), (max - y) / diff * height + top, x_pos + x + (x / 2), (max - beforeY_ema2) / diff * height + top);
                        }

                        beforeY_ema2 = y;
                    }

                    if (item["EMA3"] != null && showEMA3)
                    {
                        float y = (float)item["EMA3"];

                        if (!float.IsNaN(beforeY_ema3))
                        {
                            e.Graphics.DrawLine(penEMA3, x_pos + (x / 2), (max - y) / diff * height + top, x_pos + x + (x / 2), (max - beforeY_ema3) / diff * height + top);
                        }

                        beforeY_ema3 = y;
                    }

                    if (item["EMA4"] != null && showEMA4)
                    {
                        float y = (float)item["EMA4"];

                        if (!float.IsNaN(beforeY_ema4))
                        {
                            e.Graphics.DrawLine(penEMA4, x_pos + (x / 2), (max - y) / diff * height + top, x_pos + x + (x / 2), (max - beforeY_ema4) / diff * height + top);
                        }

                        beforeY_ema4 = y;
                    }

                    if (item["EMA5"] != null && showEMA5)
                    {
                        float y = (float)item["EMA5"];

                        if (!float.IsNaN(beforeY_ema5))
                        {
                            e.Graphics.DrawLine(penEMA5, x_pos + (x / 2), (max - y) / diff * height + top, x_pos + x + (x / 2), (max - beforeY_ema5) / diff * height + top);
                        }

                        beforeY_ema5 = y;
                    }

                    if (item["WMA1"] != null && showWMA1)
                    {
                        float y = (float)item["WMA1"];

                        if (!float.IsNaN(beforeY_wma1))
                        {
                            e.Graphics.DrawLine(penWMA1, x_pos + (x / 2), (max - y) / diff * height + top, x_pos + x + (x / 2), (max - beforeY_wma1) / diff * height + top);
                        }

                        beforeY_wma1 = y;
                    }

                    if (item["WMA2"] != null && showWMA2)
                    {
                        float y = (float)item["WMA2"];

                        if (!float.IsNaN(beforeY_wma2))
                        {
                            e.Graphics.DrawLine(penWMA2, x_pos + (x / 2), (max - y) / diff * height + top, x_pos + x + (x / 2), (max - beforeY_wma2) / diff * height + top);
                        }

                        beforeY_wma2 = y;
                    }

                    if (item["WMA3"] != null && showWMA3)
                    {
                        float y = (float)item["WMA3"];

                        if (!float.IsNaN(beforeY_wma3))
                        {
                            e.Graphics.DrawLine(penWMA3, x_pos + (x / 2), (max - y) / diff * height + top, x_pos + x + (x / 2), (max - beforeY_wma3) / diff * height + top);
                        }

                        beforeY_wma3 = y;
                    }

                    if (item["WMA4"] != null && showWMA4)
                    {
                        float y = (float)item["WMA4"];

                        if (!float.IsNaN(beforeY_wma4))
                        {
                            e.Graphics.DrawLine(penWMA4, x_pos + (x / 2), (max - y) / diff * height + top, x_pos + x + (x / 2), (max - beforeY_wma4) / diff * height + top);
                        }

                        beforeY_wma4 = y;
                    }

                    if (item["WMA5"] != null && showWMA5)
                    {
                        float y = (float)item["WMA5"];

                        if (!float.IsNaN(beforeY_wma5))
                        {
                            e.Graphics.DrawLine(penWMA5, x_pos + (x / 2), (max - y) / diff * height + top, x_pos + x + (x / 2), (max - beforeY_wma5) / diff * height + top);
                        }

                        beforeY_wma5 = y;
                    }

                    // The band lines need the showBB switch and each their own key. Any of the
                    // three may be missing on an item without affecting the others.
                    if (showBB)
                    {
                        if (item["BB"] != null)
                        {
                            float y = (float)item["BB"];

                            if (!float.IsNaN(beforeY_bb))
                            {
                                e.Graphics.DrawLine(penBB, x_pos + (x / 2), (max - y) / diff * height + top, x_pos + x + (x / 2), (max - beforeY_bb) / diff * height + top);
                            }

                            beforeY_bb = y;
                        }

                        if (item["BBUpper"] != null)
                        {
                            float y = (float)item["BBUpper"];

                            if (!float.IsNaN(beforeY_bbupper))
                            {
                                e.Graphics.DrawLine(penBBUpper, x_pos + (x / 2), (max - y) / diff * height + top, x_pos + x + (x / 2), (max - beforeY_bbupper) / diff * height + top);
                            }

                            beforeY_bbupper = y;
                        }

                        if (item["BBLower"] != null)
                        {
                            float y = (float)item["BBLower"];

                            if (!float.IsNaN(beforeY_bblower))
                            {
                                e.Graphics.DrawLine(penBBLower, x_pos + (x / 2), (max - y) / diff * height + top, x_pos + x + (x / 2), (max - beforeY_bblower) / diff * height + top);
                            }

                            beforeY_bblower = y;
                        }
                    }

                    if (showEnv)
                    {
                        if (item["ENV"] != null)
                        {
                            float y = (float)item["ENV"];

                            if (!float.IsNaN(beforeY_env_center))
                            {
                                e.Graphics.DrawLine(penEnvCenter, x_pos + (x / 2), (max - y) / diff * height + top, x_pos + x + (x / 2), (max - beforeY_env_center) / diff * height + top);
                            }

                            beforeY_env_center = y;
                        }

                        if (item["ENVUP"] != null)
                        {
                            float y = (float)item["ENVUP"];

                            if (!float.IsNaN(beforeY_env_up))
                            {
                                e.Graphics.DrawLine(penEnvUp, x_pos + (x / 2), (max - y) / diff * height + top, x_pos + x + (x / 2), (max - beforeY_env_up) / diff * height + top);
                            }

                            beforeY_env_up = y;
                        }

                        if (item["ENVDOWN"] != null)
                        {
                            float y = (float)item["ENVDOWN"];

                            if (!float.IsNaN(beforeY_env_down))
                            {
                                e.Graphics.DrawLine(penEnvDown, x_pos + (x / 2), (max - y) / diff * height + top, x_pos + x + (x / 2), (max - beforeY_env_down) / diff * height + top);
                            }

                            beforeY_env_down = y;
                        }
                    }

                    if (showPSar)
                    {
                        if (item["PSAR"] != null)
                        {
                            float y = (float)item["PSAR"];
                            bool isUp = (bool)item["PSARUP"];

                            // Draws a dot of diameter x - 2 centred on the value, inset one pixel
                            // in the slot. The PSARUP flag picks which of the two brushes fills
                            // it.
                            e.Graphics.FillEllipse(isUp ? brushPSarDown : brushPSarUp, x_pos + 1, (max - y) / diff * height + top - (x / 2) + 1, x - 2, x - 2);
                        }
                    }

                    index++;
                }
            }

            if (showIC)
            {
                // Cloud entries start at ChartScroll without CountFuture, so icItems[k] sits
                // CountFuture slots further right than items[k], inside the future strip. x_pos
                // comes from index here, because no slot loop runs.
                index = parent.ChartScroll;

                float beforeY_cl = float.NaN;
                float beforeY_bl = float.NaN;
                float beforeY_ls = float.NaN;
                float beforeY_lsa = float.NaN;
                float beforeY_lsb = float.NaN;
                float beforePrice_lsa = float.NaN;
                float beforePrice_lsb = float.NaN;

                // The three point lists are fields that are cleared before each paint. LSAPoints
                // collects the upper edge of the current cloud piece, and LSBPoints collects the
                // lower edge in reverse order.
                LSPoints.Clear();
                LSAPoints.Clear();
                LSBPoints.Clear();

                foreach (JObject item in icItems)
                {
                    // The foreach has no count limit. Entries beyond the left edge are skipped by
                    // the range check, but they still advance index.
                    int x_pos = left + useWidth - x * (index + 1);

                    if (x_pos >= left + width || x_pos + x <= left)
                    {
                        index++;
                        continue;
                    }

                    if (item["CL"] != null)
                    {
                        float y = (float)item["CL"];

                        if (!float.IsNaN(beforeY_cl))
                        {
                            e.Graphics.DrawLine(penCL, x_pos + (x / 2), (max - y) / diff * height + top, x_pos + x + (x / 2), (max - beforeY_cl) / diff * height + top);
                        }

                        beforeY_cl = y;
                    }

                    if (item["BL"] != null)
                    {
                        float y = (float)item["BL"];

                        if (!float.IsNaN(beforeY_bl))
                        {
                            e.Graphics.DrawLine(penBL, x_pos + (x / 2), (max - y) / diff * height + top, x_pos + x + (x / 2), (max - beforeY_bl) / diff * height + top);
                        }

                        beforeY_bl = y;
                    }

                    if (item["LS"] != null)
                    {
                        float y = (float)item["LS"];

                        if (!float.IsNaN(beforeY_ls))
                        {
                            e.Graphics.DrawLine(penLS, x_pos + (x / 2), (max - y) / diff * height + top, x_pos + x + (x / 2), (max - beforeY_ls) / diff * height + top);
                        }

                        beforeY_ls = y;
                    }

                    // The cloud between LSA and LSB is filled piece by piece. A piece closes
                    // wherever the two lines swap order, and each piece is filled with the brush
                    // for the side that was on top.
                    if (item["LSA"] != null && item["LSB"] != null)
                    {
                        float price_lsa = (float)item["LSA"];
                        float price_lsb = (float)item["LSB"];

                        if (!float.IsNaN(beforePrice_lsa) && !float.IsNaN(beforePrice_lsb))
                        {
                            // Stores the previous slot's points. Appending to A and inserting at
                            // the front of B keeps the combined list a closed ring.
                            LSAPoints.Add(new PointF(x_pos + x + (x / 2), (max - beforePrice_lsa) / diff * height + top));
                            LSBPoints.Insert(0, new PointF(x_pos + x + (x / 2), (max - beforePrice_lsb) / diff * height + top));

                            // brushFillLS records which line led at the previous slot, so the
                            // piece is filled in that line's colour. This field is also used by
                            // the final fill after the loop.
                            if (beforePrice_lsa >= beforePrice_lsb)
                            {
                                brushFillLS = brushFillLSA;

                                // The lines crossed between the previous slot and this one, so the
                                // current piece ends at the crossing point.
                                if (price_lsa < price_lsb)
                                {
                                    float px1 = x_pos + (x / 2);
                                    float px2 = x_pos + x + (x / 2);
                                    float py1 = (max - price_lsa) / diff * height + top;
                                    float py2 = (max - beforePrice_lsa) / diff * height + top;
                                    float py3 = (max - price_lsb) / diff * height + top;
                                    float py4 = (max - beforePrice_lsb) / diff * height + top;

                                    // Finds where the two segments intersect. Both segments share
                                    // the end x values px1 and px2. Example: px1 100, px2 110,
                                    // with A running from y 50 to 60 and B from 60 to 50, gives
                                    // cpx = 100 - 10 * (-10) / 20 = 105.
                                    float cpx = px1 - (px2 - px1) * (py1 - py3) / (py2 - py4 - py1 + py3);
                                    // Takes y on segment A at cpx. In the same example: 50 + 10 /
                                    // 10 * 5 = 55.
                                    float cpy = py1 + (py2 - py1) / (px2 - px1) * (cpx - px1);

                                    LSAPoints.Add(new PointF(cpx, cpy));

                                    // Closes the piece through the crossing point and fills it.
                                    // The lists are then emptied, and the new piece starts at that
                                    // same point, so neighbouring pieces meet without a gap.
                                    LSPoints.AddRange(LSAPoints);
                                    LSPoints.AddRange(LSBPoints);

                                    if (LSPoints.Count > 0)
                                    {
                                        try
                                        {
                                            e.Graphics.FillPolygon(brushFillLS, LSPoints.ToArray());
                                        }
                                        catch (Exception) { }
                                    }

                                    LSAPoints.Clear();
                                    LSBPoints.Clear();
                                    LSPoints.Clear();

                                    LSAPoints.Add(new PointF(cpx, cpy));
                                }
                            }
                            else
                            {
                                // Same closing step as above, for a cloud where LSB led and LSA
                                // has now moved above it.
                                brushFillLS = brushFillLSB;

                                if (price_lsb < price_lsa)
                                {
                                    float px1 = x_pos + (x / 2);
                                    float px2 = x_pos + x + (x / 2);
                                    float py1 = (max - price_lsa) / diff * height + top;
                                    float py2 = (max - beforePrice_lsa) / diff * height + top;
                                    float py3 = (max - price_lsb) / diff * height + top;
                                    float py4 = (max - beforePrice_lsb) / diff * height + top;

                                    float cpx = px1 - (px2 - px1) * (py1 - py3) / (py2 - py4 - py1 + py3);
                                    float cpy = py1 + (py2 - py1) / (px2 - px1) * (cpx - px1);

                                    LSAPoints.Add(new PointF(cpx, cpy));

                                    LSPoints.AddRange(LSAPoints);
                                    LSPoints.AddRange(LSBPoints);

                                    if (LSPoints.Count > 0)
                                    {
                                        try
                                        {
                                            e.Graphics.FillPolygon(brushFillLS, LSPoints.ToArray());
                                        }
                                        catch (Exception) { }
                                    }

                                    LSAPoints.Clear();
                                    LSBPoints.Clear();
                                    LSPoints.Clear();

                                    LSAPoints.Add(new PointF(cpx, cpy));
                                }
                            }
                        }

                        // Prices are kept even when no fill happened, so the next slot can test
                        // for a crossing.
                        beforePrice_lsa = price_lsa;
                        beforePrice_lsb = price_lsb;
                    }

                    // The LSA and LSB lines are drawn after their fill, so they stay visible on
                    // top of the cloud.
                    if (item["LSA"] != null)
                    {
                        float y = (float)item["LSA"];

                        if (!float.IsNaN(beforeY_lsa))
                        {
                            e.Graphics.DrawLine(penLSA, x_pos + (x / 2), (max - y) / diff * height + top, x_pos + x + (x / 2), (max - beforeY_lsa) / diff * height + top);
                        }

                        beforeY_lsa = y;
                    }

                    if (item["LSB"] != null)
                    {
                        float y = (float)item["LSB"];

                        if (!float.IsNaN(beforeY_lsb))
                        {
                            e.Graphics.DrawLine(penLSB, x_pos + (x / 2), (max - y) / diff * height + top, x_pos + x + (x / 2), (max - beforeY_lsb) / diff * height + top);
                        }

                        beforeY_lsb = y;
                    }

                    index++;
                }

                // The last piece is still open after the loop. One more pair of points closes it
                // at the centre of the last drawn entry.
                if (!float.IsNaN(beforePrice_lsa) && !float.IsNaN(beforePrice_lsb))
                {
                    if (LSBPoints.Count > 0)
                    {
                        PointF p = LSBPoints[0];

                        // LSBPoints[0] is the leftmost stored point, one slot right of the last
                        // entry's centre, so subtracting x gives that entry's centre x.
                        float x0 = p.X - x;

                        LSAPoints.Add(new PointF(x0, (max - beforePrice_lsa) / diff * height + top));
                        LSBPoints.Insert(0, new PointF(x0, (max - beforePrice_lsb) / diff * height + top));
                    }

                    LSPoints.AddRange(LSAPoints);
                    LSPoints.AddRange(LSBPoints);

                    if (LSPoints.Count > 0)
                    {
                        try
                        {
                            e.Graphics.FillPolygon(brushFillLS, LSPoints.ToArray());
                        }
                        catch (Exception) { }
                    }

                }
            }

            // The volume profile is drawn only when the first loop collected at least one close.
            if (isFirstDotForSale)
            {
                // The visible close range is split into 10 equal bands. Example: closes from 100
                // to 200 give bands 10 apart.
                float unitPrice = (maxForSale - minForSale) / 10;
                index = 0;
                long[] values = new long[10];
                var enum_forsale = itemsForSale.GetEnumerator();

                long totalVolume = 0;
                long maxVolume = 0;

                while (enum_forsale.MoveNext())
                {
                    float price = enum_forsale.Current.Key;
                    long volume = enum_forsale.Current.Value;

                    // Band 0 is the highest. With the example above, 155 gives 9 - 5 = 4. The top
                    // price 200 gives 9 - 10 = -1, so the clamp puts it in band 0.
                    int pos = 9 - (int)((price - minForSale) / unitPrice);
                    if (pos < 0)
                    {
                        pos = 0;
                    }

                    values[pos] += volume;
                    maxVolume = Math.Max(maxVolume, values[pos]);

                    totalVolume += volume;
                }

                // The highlighted band holds the close of the rightmost visible item, found with
                // the same band formula.
                int currentPos = 9 - (int)((prevForSalePrice - minForSale) / unitPrice);
                if (currentPos < 0)
                {
                    currentPos = 0;
                }

                // Bands with no volume are skipped. Each other band is drawn from its top price to
                // its bottom price on the chart's own scale, 2 pixels shorter so that neighbouring
                // bands stay apart.
                for (int i = 0; i < 10; i++)
                {
                    if (values[i] != 0)
                    {
                        float y_top = (max - (maxForSale - unitPrice * i)) / diff * height + top;
                        float y_bottom = (max - (maxForSale - unitPrice * (i + 1))) / diff * height + top;

                        // The bar length scales with the largest band, using whole-number
                        // division. Example: width 500, band 30 and largest 120 give 15000 / 120 =
                        // 125 pixels.
                        double width_rect = width * values[i] / maxVolume;

                        // Share of all visible volume, shown with two decimals beside the raw band
                        // total.
                        float perc = (float)values[i] / totalVolume * 100;

                        string volume = perc.ToString("#,##0.00", CultureInfo.InvariantCulture) + "% (" + values[i].ToString("#,##0", CultureInfo.InvariantCulture) + ")";

                        // The current band's style wins over the largest band's style when they
                        // are the same band.
                        if (i == currentPos)
                        {
                            FillRect(e.Graphics, brushForSaleCurrent, left, y_top, (float)width_rect, y_bottom - y_top - 2);
                            DrawRect(e.Graphics, penForSaleCurrent, left, y_top, (float)width_rect - 1, y_bottom - y_top - 2 - 1);
                        }
                        else if (values[i] == maxVolume)
                        {
                            FillRect(e.Graphics, brushForSaleMax, left, y_top, (float)width_rect, y_bottom - y_top - 2);
                            DrawRect(e.Graphics, penForSaleMax, left, y_top, (float)width_rect - 1, y_bottom - y_top - 2 - 1);
                        }
                        else
                        {
                            FillRect(e.Graphics, brushForSaleNormal, left, y_top, (float)width_rect, y_bottom - y_top - 2);
                            DrawRect(e.Graphics, penForSaleNormal, left, y_top, (float)width_rect - 1, y_bottom - y_top - 2 - 1);
                        }

                        // The label is centred vertically in the band and drawn 3 pixels in from
                        // the left edge.
                        e.Graphics.DrawString(volume, parent.FontUse, parent.TextBrush, left + 3, y_top + (y_bottom - y_top - 2 - parent.FontUse.GetHeight()) / 2);
                    }
                }
            }

            // Drawing objects share the slot mapping and scale, since they receive the same offset
            // and sizes. All except CrossLine are drawn inside the clip.
            foreach (DrawingComponentBase drawItem in drawingList)
            {
                if (!(drawItem is CrossLine))
                {
                    drawItem.OnPaint(e,left, top, useWidth, height, diff, max, x, parent.ChartScroll + parent.CountFuture);
                }
            }

            // Removing the clip lets the CrossLine objects drawn next reach into the axis margins.
            e.Graphics.ResetClip();

            foreach (DrawingComponentBase drawItem in drawingList)
            {
                if (drawItem is CrossLine)
                {
                    drawItem.OnPaint(e, left, top, useWidth, height, diff, max, x, parent.ChartScroll + parent.CountFuture);
                }
            }

            // Labels for the visible high and low are drawn only when the first pass tracked them.
            // The colours follow the bar brushes when bars are shown.
            if (isFirstDot)
            {
                SolidBrush brushColorUp = textUp;
                SolidBrush brushColorDown = textDown;

                if (showBar)
                {
                    brushColorUp = textBarUp;
                    brushColorDown = textBarDown;
                }

                // UseFloatPoint gives three decimals. Otherwise the value is a whole number with
                // thousands separators.
                string maxValue = (UseFloatPoint ? maxMain.ToString("#,##0.000", CultureInfo.InvariantCulture) : maxMain.ToString("#,##0", CultureInfo.InvariantCulture));
                string minValue = (UseFloatPoint ? minMain.ToString("#,##0.000", CultureInfo.InvariantCulture) : minMain.ToString("#,##0", CultureInfo.InvariantCulture));

                // A point in the left half of the panel gets a label to its right, starting with
                // "<--". A point in the right half gets a label ending in "-->", drawn
                // right-aligned at the point.
                if (maxPointX < Size.Width / 2)
                {
                    string text = "<--" + maxValue + "(" + (TimeFormat < 3 ? parent.ConvTime(dateOfMaxMain) : parent.ConvDate(dateOfMaxMain)) + ")";
                    SizeF size = e.Graphics.MeasureString(text, parent.FontUse);

                    e.Graphics.DrawString(text, parent.FontUse, brushColorUp, maxPointX + x / 2, (max - maxMain) / diff * height + top - size.Height / 2);
                }
                else
                {
                    string text = maxValue + "(" + (TimeFormat < 3 ? parent.ConvTime(dateOfMaxMain) : parent.ConvDate(dateOfMaxMain)) + ")-->";
                    SizeF size = e.Graphics.MeasureString(text, parent.FontUse);

                    e.Graphics.DrawString(text, parent.FontUse, brushColorUp, maxPointX + x / 2 - size.Width, (max - maxMain) / diff * height + top - size.Height / 2);
                }

                // Uses the same left-half or right-half placement for the low, in the down colour.
                if (minPointX < Size.Width / 2)
                {
                    string text = "<--" + minValue + "(" + (TimeFormat < 3 ? parent.ConvTime(dateOfMinMain) : parent.ConvDate(dateOfMinMain)) + ")";
                    SizeF size = e.Graphics.MeasureString(text, parent.FontUse);

                    e.Graphics.DrawString(text, parent.FontUse, brushColorDown, minPointX + x / 2, (max - minMain) / diff * height + top - size.Height / 2);
                }
                else
                {
                    string text = minValue + "(" + (TimeFormat < 3 ? parent.ConvTime(dateOfMinMain) : parent.ConvDate(dateOfMinMain)) + ")-->";
                    SizeF size = e.Graphics.MeasureString(text, parent.FontUse);

                    e.Graphics.DrawString(text, parent.FontUse, brushColorDown, minPointX + x / 2 - size.Width, (max - minMain) / diff * height + top - size.Height / 2);
                }
            }

            if (!IsTop)
            {
                e.Graphics.DrawLine(parent.PenLine, left, 3, width + left + parent.PaddingFuture, 3);
            }

            // The config panel is painted last, so it covers everything drawn above.
            OnPaintConfigPanel(e);
        }
    }
}
