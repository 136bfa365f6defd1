/*
 * Paints the stock chart control in layers: the time axis with dashed separators where a chosen
 * part of the time stamp changes between adjacent candle columns, the newest and oldest visible
 * times at the ends of the axis, then every chart component, then a preview of the drawing tool
 * being placed or of drawingGrep, and last the crosshair with its data box. Columns are laid out
 * right to left from the candle region's right edge and offset by the scroll value. Extrapolated
 * future slots come before the newest item, items[0]. The preview helpers share drawingPoint1,
 * drawingPoint2, drawingChart, candleWidth and penDrawing, and rely on the clip that OnPaint sets
 * to the drawing chart's band to cut their long lines. Any exception ends the rest of the paint
 * and only prints its stack trace.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Newtonsoft.Json.Linq;
using System.Globalization;
using System.Drawing.Drawing2D;
using TellaVio.Dialog;
using TellaVio.Component;
using TellaVio.Drawing;
using System.Diagnostics;

namespace TellaVio
{
    public partial class StockChart : Control, ColorSettingDialogDelegate
    {
        /// <summary>
        /// Draws in a fixed order, so later layers cover earlier ones: axis separators and labels,
        /// then components, then tool previews, then the crosshair and data box on top.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                base.OnPaint(e);
                // Anti-aliasing set here applies to every line, arc and string drawn below,
                // including those drawn by the chart components.
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

                // Only when type is 7 is paddingPrev recomputed: 50 pixels if the control is wider
                // than 800, otherwise 5. For any other type it keeps whatever value it already
                // holds.
                if (type == 7)
                {
                    paddingPrev = Size.Width > 800 ? 50 : 5;
                }
                // paddingLeft2 is the left edge of the candle columns. paddingPrev shifts that
                // edge right without narrowing chartWidth, so the region runs from paddingLeft2 to
                // paddingLeft2 + chartWidth.
                int paddingLeft2 = this.paddingLeft + paddingPrev;

                // The width leaves out both side paddings and paddingFuture, the strip to the
                // right that holds the extrapolated future slots.
                int chartWidth = Size.Width - this.paddingLeft - this.paddingRight - paddingFuture;
                // The bottom keeps room for the scrollbar and for the time labels, which are drawn
                // from chartHeight downward.
                int chartHeight = Size.Height - SCROLLBAR_HEIGHT - paddingTime;

                // The clip keeps separators and labels of partly scrolled-out columns from
                // spilling into the paddings. It is reset before the axis borders and edge labels
                // are drawn.
                e.Graphics.SetClip(new Rectangle(paddingLeft2, 0, chartWidth, Size.Height));

                // draw separator and time

                string valueSeparator = "";
                string valuePrevSeparator = "";

                // curPos is the right boundary of the separator group currently being scanned.
                // Each group label is centred between that group's left boundary and curPos.
                int curPos = (int)(paddingLeft2 + chartWidth);
                // lastPos ends up as the left edge of the leftmost visible column scanned; the
                // final group label uses it.
                int lastPos = 0;
                int total = items.Count + countFuture;
                // This is a pixel width, not a count: the smaller of the region width and the
                // width all columns need. For example, chartWidth 600, candleWidth 8 and 50
                // columns give 400, so column 0 ends at paddingLeft2 + 400 and the oldest column
                // starts at paddingLeft2, which packs short data against the left edge.
                int drawCandleCount = Math.Min(chartWidth, candleWidth * total);

                // The axis scans columns right to left. firstTime therefore keeps the rightmost,
                // newest visible time, and lastTime ends as the leftmost, oldest one.
                string firstTime = "";
                string lastTime = "";

                // foundTime stays null unless the data window is on and the cross-line X falls
                // inside a visible column. It gates the crosshair drawing at the end.
                String foundTime = null;
                {
                    // Column positions start at scroll. j starts at -CountFuture, so future slots
                    // pass negative values to MakeCrossLineData and real items pass their index
                    // from 0. Columns are disjoint half-open intervals, so at most one matches the
                    // cross-line X.
                    int count = scroll;
                    int j = -CountFuture;
                    for (int i = 0; i < items.Count + CountFuture; i++)
                    {
                        int posX = paddingLeft2 + drawCandleCount - candleWidth * (count + 1);
                        if (posX < paddingLeft2 + chartWidth && posX + candleWidth > paddingLeft2 && showDataWindow && crossLineCenter.X >= posX && crossLineCenter.X < posX + candleWidth)
                        {
                            foundTime = MakeCrossLineData(j);
                        }
                        count++;
                        j++;
                    }
                }

                // Future slot times are extrapolated from items[0], so this pass needs at least
                // one item.
                if (items.Count > 0)
                {
                    int count = scroll;
                    int j = -CountFuture;
                    // The j values -CountFuture..-1 make |j| run from CountFuture down to 1, so
                    // the rightmost slot is furthest ahead. For example, with items[0] at 093000,
                    // minutes as the unit, TimeCount 5 and three slots, the times right to left
                    // are 094500, 094000 and 093500.
                    for (int i = 0; i < CountFuture; i++)
                    {
                        int posX = paddingLeft2 + drawCandleCount - candleWidth * (count + 1);
                        if (posX < paddingLeft2 + chartWidth && posX + candleWidth > paddingLeft2)
                        {
                            string time = "";
                            DateTime dt;
                            // TimeFormat below 3 reads the item's "time" field as HHmmss;
                            // otherwise it reads "date" as yyyyMMdd. A string that does not match
                            // makes ParseExact throw, and the outer catch then abandons the rest
                            // of the paint.
                            if (TimeFormat < 3)
                            {
                                time = (string)items[0]["time"];
                                dt = DateTime.ParseExact(time, "HHmmss", CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                time = (string)items[0]["date"];
                                dt = DateTime.ParseExact(time, "yyyyMMdd", CultureInfo.InvariantCulture);
                            }

                            // A TimeUnit outside 0–5 leaves dt unchanged, so every future slot
                            // gets items[0]'s time.
                            switch (TimeUnit)
                            {
                                case 0: // second
                                    dt = dt.AddSeconds(TimeCount * Math.Abs(j));
                                    break;
                                case 1: // min
                                    dt = dt.AddMinutes(TimeCount * Math.Abs(j));
                                    break;
                                case 2: // hour
                                    dt = dt.AddHours(TimeCount * Math.Abs(j));
                                    break;
                                case 3: // day
                                    dt = dt.AddDays(TimeCount * Math.Abs(j));
                                    break;
                                case 4: // month
                                    dt = dt.AddMonths(TimeCount * Math.Abs(j));
                                    break;
                                case 5: // year
                                    dt = dt.AddYears(TimeCount * Math.Abs(j));
                                    break;
                            }

                            // The result is reformatted in the same pattern it was parsed with, so
                            // the substring offsets below apply to real and future times alike.
                            if (TimeFormat < 3)
                            {
                                time = dt.ToString("HHmmss", CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                time = dt.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
                            }

                            if (firstTime.Length == 0)
                            {
                                firstTime = time;
                            }

                            lastTime = time;

                            // sep is the part of the stamp whose change starts a new group.
                            // TimeFormat 0 takes the seconds, 1 the minutes, 2 the hours, 3 the
                            // day, 4 the month and 5 the four-digit year. Any other value falls
                            // back to the first two characters. For example, with TimeFormat 1,
                            // 093100 gives "31" and the next column left, 093059, gives "30".
                            string sep = time.Substring(0, 2);
                            switch (TimeFormat)
                            {
                                case 0:
                                    sep = time.Substring(4, 2);
                                    break;
                                case 1:
                                    sep = time.Substring(2, 2);
                                    break;
                                case 2:
                                    sep = time.Substring(0, 2);
                                    break;
                                case 3:
                                    sep = time.Substring(6, 2);
                                    break;
                                case 4:
                                    sep = time.Substring(4, 2);
                                    break;
                                case 5:
                                    sep = time.Substring(0, 4);
                                    break;
                            }

                            // The first visible column seeds the group, so no separator appears at
                            // the region's right edge.
                            if (valueSeparator.Length == 0)
                            {
                                valueSeparator = sep;
                            }
                            // On a change, the boundary is the right edge of this older column. A
                            // dashed line and a 5-pixel tick go there, and the finished group's
                            // label is centred between the boundary and curPos. For example,
                            // curPos 700, boundary 600 and label width 20 place the label at 600 +
                            // (700 - 600 - 20) / 2 = 640.
                            if (!valueSeparator.Equals(sep))
                            {
                                e.Graphics.DrawLine(penDashLine, posX + candleWidth, 0, posX + candleWidth, chartHeight);
                                e.Graphics.DrawLine(penLine, posX + candleWidth, chartHeight, posX + candleWidth, chartHeight + 5);
                                SizeF sizeSeparator = e.Graphics.MeasureString(valueSeparator, FontUse);
                                e.Graphics.DrawString(valueSeparator, FontUse, textBrush, posX + candleWidth + (curPos - posX - candleWidth - sizeSeparator.Width) / 2, chartHeight + 2);

                                // Recording the last drawn label lets the step after the loops
                                // tell whether the leftmost group still lacks its label.
                                valuePrevSeparator = valueSeparator;
                                valueSeparator = sep;
                                curPos = posX;
                            }
                            lastPos = posX;
                        }
                        count++;
                        j++;
                    }
                }

                {
                    int count;
                    count = scroll + countFuture;
                    // i counts visible columns from the right. index maps a column to an item,
                    // removing the scroll offset and the future slots. Negative indices belong to
                    // future slots, which the previous pass handles, and indices past Items.Count
                    // are empty columns, so both are skipped.
                    for (int i = 0; i < Math.Ceiling((float)drawCandleCount / CandleWidth); i++)
                    {
                        int index = i - ChartScroll - CountFuture;
                        if (index >= 0 && index < Items.Count)
                        {
                            JObject item = Items[index];

                            int posX = paddingLeft2 + drawCandleCount - candleWidth * (i + 1);
                            if (posX < paddingLeft2 + chartWidth && posX + candleWidth > paddingLeft2)
                            {
                                // Real items use their stored strings directly. The substring
                                // offsets below assume they have the same HHmmss or yyyyMMdd
                                // length as the parsed future times.
                                string time = TimeFormat < 3 ? (string)item["time"] : (string)item["date"];
                                if (firstTime.Length == 0)
                                {
                                    firstTime = time;
                                }
                                lastTime = time;

                                string sep = time.Substring(0, 2);
                                switch (TimeFormat)
                                {
                                    case 0:
                                        sep = time.Substring(4, 2);
                                        break;
                                    case 1:
                                        sep = time.Substring(2, 2);
                                        break;
                                    case 2:
                                        sep = time.Substring(0, 2);
                                        break;
                                    case 3:
                                        sep = time.Substring(6, 2);
                                        break;
                                    case 4:
                                        sep = time.Substring(4, 2);
                                        break;
                                    case 5:
                                        sep = time.Substring(0, 4);
                                        break;
                                }

                                if (valueSeparator.Length == 0)
                                {
                                    valueSeparator = sep;
                                }
                                if (!valueSeparator.Equals(sep))
                                {
                                    e.Graphics.DrawLine(penDashLine, posX + candleWidth, 0, posX + candleWidth, chartHeight);
                                    e.Graphics.DrawLine(penLine, posX + candleWidth, chartHeight, posX + candleWidth, chartHeight + 5);
                                    SizeF sizeSeparator = e.Graphics.MeasureString(valueSeparator, FontUse);
                                    e.Graphics.DrawString(valueSeparator, FontUse, textBrush, posX + candleWidth + (curPos - posX - candleWidth - sizeSeparator.Width) / 2, chartHeight + 2);

                                    valuePrevSeparator = valueSeparator;
                                    valueSeparator = sep;
                                    curPos = posX;
                                }
                                lastPos = posX;
                            }
                            count++;
                        }
                    }
                }

                // The leftmost group has no separator to its left, so its label is drawn here,
                // centred between the leftmost column and curPos. This is skipped when nothing was
                // scanned, because both strings are still empty.
                if (!valueSeparator.Equals(valuePrevSeparator))
                {
                    SizeF sizeSeparator = e.Graphics.MeasureString(valueSeparator, FontUse);
                    // Clamping to paddingLeft2 keeps a partly hidden leftmost column from pushing
                    // the label past the region's left edge.
                    int lastPos2 = Math.Max(paddingLeft2, lastPos);
                    e.Graphics.DrawString(valueSeparator, FontUse, textBrush, lastPos2 + candleWidth + (curPos - lastPos2 - candleWidth - sizeSeparator.Width) / 2, chartHeight + 2);
                }

                // The clip is dropped so the borders and edge labels can use the padding areas.
                e.Graphics.ResetClip();


                // paddingLeft2 - paddingPrev equals paddingLeft, so the solid left border and the
                // dashed right border sit at paddingLeft and paddingLeft + chartWidth. A tick
                // hangs below the right border.
                e.Graphics.DrawLine(penLine, paddingLeft2 - paddingPrev, 0, paddingLeft2 - paddingPrev, chartHeight);
                e.Graphics.DrawLine(penDashLine, paddingLeft2 + chartWidth - paddingPrev, 0, paddingLeft2 + chartWidth - paddingPrev, chartHeight);
                e.Graphics.DrawLine(penLine, paddingLeft2 + chartWidth - paddingPrev, chartHeight, paddingLeft2 + chartWidth - paddingPrev, chartHeight + 5);

                // The oldest visible time goes at the left end of the axis, 10 or 20 pixels below
                // chartHeight depending on small.
                e.Graphics.DrawString(TimeFormat < 3 ? ConvTime(lastTime) : ConvDate(lastTime), FontUse, textBrush, paddingLeft2 - paddingPrev, chartHeight + (small ? 10 : 20));

                firstTime = TimeFormat < 3 ? ConvTime(firstTime) : ConvDate(firstTime);

                SizeF sizeValue = e.Graphics.MeasureString(firstTime, FontUse);

                // Expanding the terms, the newest time ends at paddingLeft + chartWidth +
                // paddingFuture, which is Size.Width - paddingRight, so it is right-aligned to the
                // price axis.
                e.Graphics.DrawString(firstTime, FontUse, textBrush, paddingLeft2 + chartWidth + paddingFuture - sizeValue.Width - paddingPrev, chartHeight + (small ? 10 : 20));

                // draw charts 
                foreach (ChartComponentBase chart in charts)
                {
                    // Each component paints in its own coordinates, with its Location as the
                    // origin. Translating back afterwards keeps the next component and the
                    // overlays below in control coordinates.
                    e.Graphics.TranslateTransform(chart.Location.X, chart.Location.Y);
                    chart.OnPaint(e);
                    e.Graphics.TranslateTransform(-chart.Location.X, -chart.Location.Y);
                }

                // Tool previews are clipped to the band of the component being drawn on, from
                // paddingLeft2 across the chart and future widths. That clip cuts the 9999-pixel
                // lines the helpers draw.
                if (drawingChart != null)
                {
                    Rectangle rcArea = new Rectangle(paddingLeft2, drawingChart.Location.Y, chartWidth + paddingFuture, drawingChart.Size.Height);
                    e.Graphics.SetClip(rcArea);

                    // drawingMode 0 means no tool is being placed; the runtime type of drawingGrep
                    // then picks the shape drawn between drawingPoint1 and drawingPoint2. A
                    // nonzero mode previews the tool chosen from the menu instead.
                    if (drawingMode == 0)
                    {
                        if (drawingGrep != null)
                        {
                            if (drawingGrep is SimpleLine)
                            {
                                e.Graphics.DrawLine(penDrawing, drawingPoint1, drawingPoint2);
                            }
                            else if (drawingGrep is SimpleTriangle)
                            {
                                int x1 = drawingPoint1.X;
                                int x2 = drawingPoint2.X;
                                // The triangle's apex sits at the midpoint of the two X values, at
                                // point2's Y, and its base runs along point1's Y. For example,
                                // (10,100) and (50,20) give the apex (30,20).
                                int x3 = (x2 + x1) / 2;
                                int y1 = drawingPoint1.Y;
                                int y2 = drawingPoint2.Y;

                                e.Graphics.DrawLine(penDrawing, x1, y1, x3, y2);
                                e.Graphics.DrawLine(penDrawing, x3, y2, x2, y1);
                                e.Graphics.DrawLine(penDrawing, x2, y1, x1, y1);
                            }
                            else if (drawingGrep is SimpleRectangle)
                            {
                                int x1 = drawingPoint1.X;
                                int x2 = drawingPoint2.X;
                                int y1 = drawingPoint1.Y;
                                int y2 = drawingPoint2.Y;

                                // Taking the minimum corner and absolute sizes makes the box the
                                // same whichever direction the user drags. A size of 0 is raised
                                // to 1, so a flat drag still draws.
                                int x = x1 < x2 ? x1 : x2;
                                int y = y1 < y2 ? y1 : y2;
                                int w = Math.Abs(x2 - x1);
                                int h = Math.Abs(y2 - y1);
                                if (w == 0) { w = 1; }
                                if (h == 0) { h = 1; }

                                e.Graphics.DrawRectangle(penDrawing, x, y, w, h);
                            }
                            else if (drawingGrep is SimpleCircle)
                            {
                                int x1 = drawingPoint1.X;
                                int x2 = drawingPoint2.X;
                                int y1 = drawingPoint1.Y;
                                int y2 = drawingPoint2.Y;

                                int x = x1 < x2 ? x1 : x2;
                                int y = y1 < y2 ? y1 : y2;
                                int w = Math.Abs(x2 - x1);
                                int h = Math.Abs(y2 - y1);
                                if (w == 0) { w = 1; }
                                if (h == 0) { h = 1; }
                                // A 0–360 arc draws the full ellipse inscribed in the normalised
                                // box.
                                e.Graphics.DrawArc(penDrawing, x, y, w, h, 0, 360);
                            }
                            else if (drawingGrep is TrendLine)
                            {
                                e.Graphics.DrawLine(penDrawing, drawingPoint1, drawingPoint2);
                            }
                            else if (drawingGrep is FibonacciArc)
                            {
                                DrawFibonacciArc(e);
                            }
                            else if (drawingGrep is FibonacciFan)
                            {
                                DrawFibonacciFan(e);
                            }
                            else if (drawingGrep is FibonacciRetracements)
                            {
                                DrawFibonacciRetracements(e);
                            }
                            else if (drawingGrep is FibonacciTimeZone)
                            {
                                DrawFibonacciTimeZone(e);
                            }
                            else if (drawingGrep is TrizoneLine)
                            {
                                DrawTrizoneLine(e);
                            }
                            else if (drawingGrep is QuadrantLine)
                            {
                                DrawQuadrantLine(e);
                            }
                            else if (drawingGrep is RegressionLine)
                            {
                                DrawRegressionLine(e);
                            }
                            else if (drawingGrep is RegressionChannel)
                            {
                                DrawRegressionChannel(e);
                            }
                            else if (drawingGrep is SupportResistance)
                            {
                                DrawSupportResistance(e);
                            }
                            else if (drawingGrep is StandardCycle)
                            {
                                DrawStandardCycle(e);
                            }
                            else if (drawingGrep is GannAngle)
                            {
                                DrawGannAngle(e);
                            }
                            else if (drawingGrep is AndrewsPitchfork)
                            {
                                DrawAndrewsPitchfork(e);
                            }
                            else if (drawingGrep is ElliotWave)
                            {
                                DrawElliotWaveBuild(e);
                            }
                            else if (drawingGrep is CrossLine)
                            {
                                DrawCrossLine(e);
                            }
                        }
                    }
                    else if (drawingMode == (int)ChartMenuDrawingAction.DRAWING_SIMPLE_LINE)
                    {
                        e.Graphics.DrawLine(penDrawing, drawingPoint1, drawingPoint2);
                    }
                    else if (drawingMode == (int)ChartMenuDrawingAction.DRAWING_SIMPLE_TRIANGLE)
                    {
                        int x1 = drawingPoint1.X;
                        int x2 = drawingPoint2.X;
                        int x3 = (x2 + x1) / 2;
                        int y1 = drawingPoint1.Y;
                        int y2 = drawingPoint2.Y;

                        e.Graphics.DrawLine(penDrawing, x1, y1, x3, y2);
                        e.Graphics.DrawLine(penDrawing, x3, y2, x2, y1);
                        e.Graphics.DrawLine(penDrawing, x2, y1, x1, y1);
                    }
                    else if (drawingMode == (int)ChartMenuDrawingAction.DRAWING_SIMPLE_RECTANGLE)
                    {
                        int x1 = drawingPoint1.X;
                        int x2 = drawingPoint2.X;
                        int y1 = drawingPoint1.Y;
                        int y2 = drawingPoint2.Y;

                        int x = x1 < x2 ? x1 : x2;
                        int y = y1 < y2 ? y1 : y2;
                        int w = Math.Abs(x2 - x1);
                        int h = Math.Abs(y2 - y1);
                        if (w == 0) { w = 1; }
                        if (h == 0) { h = 1; }

                        e.Graphics.DrawRectangle(penDrawing, x, y, w, h);
                    }
                    else if (drawingMode == (int)ChartMenuDrawingAction.DRAWING_SIMPLE_CIRCLE)
                    {
                        int x1 = drawingPoint1.X;
                        int x2 = drawingPoint2.X;
                        int y1 = drawingPoint1.Y;
                        int y2 = drawingPoint2.Y;

                        int x = x1 < x2 ? x1 : x2;
                        int y = y1 < y2 ? y1 : y2;
                        int w = Math.Abs(x2 - x1);
                        int h = Math.Abs(y2 - y1);
                        if (w == 0) { w = 1; }
                        if (h == 0) { h = 1; }
                        e.Graphics.DrawArc(penDrawing, x, y, w, h, 0, 360);
                    }
                    else if (drawingMode == (int)ChartMenuDrawingAction.DRAWING_TRENDLINE)
                    {
                        // The trend preview adds a horizontal reference of the same length as the
                        // line, starting from point1, and labels the angle between the two at
                        // point1.
                        Point point3 = new Point();
                        double distance = Math.Sqrt((drawingPoint2.X - drawingPoint1.X) * (drawingPoint2.X - drawingPoint1.X) + (drawingPoint2.Y - drawingPoint1.Y) * (drawingPoint2.Y - drawingPoint1.Y));
                        point3.X = drawingPoint1.X + (int)distance;
                        point3.Y = drawingPoint1.Y;

                        e.Graphics.DrawLine(penDrawing, drawingPoint1, drawingPoint2);
                        e.Graphics.DrawLine(penDrawing, drawingPoint1, point3);

                        // Acos yields 0–180 degrees. Screen Y grows downward, so a point2 below
                        // point1 is mapped to 360 minus the angle. For example, point1 (0,0) and
                        // point2 (10,-10) give 45, while point2 (10,10) gives 315.
                        double angle = Math.Acos((drawingPoint2.X - drawingPoint1.X) / distance) / Math.PI * 180;
                        if (drawingPoint1.Y < drawingPoint2.Y)
                        {
                            angle = 360 - angle;
                        }
                        if (angle == double.NaN)
                        {
                            angle = 0;
                        }
                        // The angle is rounded to whole degrees.
                        string valueAngle = angle.ToString("#,##0", CultureInfo.InvariantCulture);
                        // When both points coincide, distance is 0, dx/distance is NaN, and the
                        // formatted text is "NaN". It is shown as 0 instead.
                        if (valueAngle.Equals("NaN"))
                        {
                            valueAngle = "0";
                        }
                        SizeF sizeText = e.Graphics.MeasureString(valueAngle, FontUse);
                        e.Graphics.DrawString(valueAngle, FontUse, textBrush, drawingPoint1.X - sizeText.Width / 2, drawingPoint1.Y - sizeText.Height);
                    }
                    else if (drawingMode == (int)ChartMenuDrawingAction.DRAWING_FIBONACCI_ARC)
                    {
                        // The Fibonacci arc, fan and retracement previews first draw the guide
                        // line between the two points; the time-zone preview does not.
                        e.Graphics.DrawLine(penDrawing, drawingPoint1, drawingPoint2);
                        DrawFibonacciArc(e);
                    }
                    else if (drawingMode == (int)ChartMenuDrawingAction.DRAWING_FIBONACCI_FAN)
                    {
                        e.Graphics.DrawLine(penDrawing, drawingPoint1, drawingPoint2);
                        DrawFibonacciFan(e);
                    }
                    else if (drawingMode == (int)ChartMenuDrawingAction.DRAWING_FIBONACCI_RETRACEMENTS)
                    {
                        e.Graphics.DrawLine(penDrawing, drawingPoint1, drawingPoint2);
                        DrawFibonacciRetracements(e);
                    }
                    else if (drawingMode == (int)ChartMenuDrawingAction.DRAWING_FIBONACCI_TIMEZONE)
                    {
                        DrawFibonacciTimeZone(e);
                    }
                    else if (drawingMode == (int)ChartMenuDrawingAction.DRAWING_TIMERANGE_1 ||
                                drawingMode == (int)ChartMenuDrawingAction.DRAWING_TIMERANGE_2 ||
                                drawingMode == (int)ChartMenuDrawingAction.DRAWING_TIMERANGE_3 ||
                                drawingMode == (int)ChartMenuDrawingAction.DRAWING_TIMERANGE_4)
                    {
                        // All four time-range modes share one preview: a vertical line through
                        // each point's X.
                        DrawTimeRange(e);
                    }
                    else if (drawingMode == (int)ChartMenuDrawingAction.DRAWING_SUPPORT_RESISTANCE)
                    {
                        DrawSupportResistance(e);
                    }
                    else if (drawingMode == (int)ChartMenuDrawingAction.DRAWING_STANDARD_CYCLE)
                    {
                        DrawStandardCycle(e);
                    }
                    else if (drawingMode == (int)ChartMenuDrawingAction.DRAWING_GANN_ANGLE)
                    {
                        DrawGannAngle(e);
                    }
                    else if (drawingMode == (int)ChartMenuDrawingAction.DRAWING_ANDREWS_PITCHFORK || 
                                drawingMode == (int)ChartMenuDrawingAction.DRAWING_SCHIFF_PITCHFORK)
                    {
                        // Both pitchfork modes share the three-point preview. The Elliott wave
                        // mode calls DrawElliotWave here, while the drawingGrep path calls
                        // DrawElliotWaveBuild.
                        Draw3Points(e);
                    }
                    else if (drawingMode == (int)ChartMenuDrawingAction.DRAWING_ELLIOTT_WAVE)
                    {
                        DrawElliotWave(e);
                    }

                    // The clip is removed before the cross-line tool is drawn, so that tool is not
                    // limited to the drawing chart's band.
                    e.Graphics.ResetClip();

                    if (drawingMode == 0)
                    {
                        if (drawingGrep != null)
                        {
                            if (drawingGrep is CrossLine)
                            {
                                DrawCrossLine(e);
                            }
                        }
                    }
                    else if (drawingMode == (int)ChartMenuDrawingAction.DRAWING_CROSSLINE)
                    {
                        DrawCrossLine(e);
                    }
                }

                // The crosshair and data box appear only when the pointer is over a column, no
                // tool mode is active and nothing is in drawingGrep.
                if (foundTime != null && drawingMode == (int)ChartMenuDrawingAction.NONE && drawingGrep == null)
                {
                    int gLeft = paddingLeft;
                    // The horizontal line starts at paddingLeft and spans the chart and future
                    // widths. The vertical line stops at the top of the time label band.
                    e.Graphics.DrawLine(penCrossLine, gLeft, crossLineCenter.Y, gLeft + chartWidth + paddingFuture, crossLineCenter.Y);
                    e.Graphics.DrawLine(penCrossLine, crossLineCenter.X, 0, crossLineCenter.X, Size.Height - paddingTime - SCROLLBAR_HEIGHT);

                    // Each entry separated by '\n' is one row, optionally split by '\t' into a
                    // label and a value.
                    String[] infos = foundTime.Split('\n');

                    int wText = small ? 115 : 230;
                    // The height counts one row fewer than the split entries, which fits text
                    // ending in '\n'. For example, "A\t1\nB\t2\n" splits into three entries, the
                    // last empty, giving 2 * FontUse.Height + 10.
                    int hText = (infos.Length - 1) * FontUse.Height + 10;

                    int x2 = crossLineCenter.X + 5, y2 = crossLineCenter.Y + 5;

                    // sizeValue1 is the axis tag height and sizeValue2 is half of it, used to
                    // centre the price tag on the horizontal line. sizeValue3 is the date tag
                    // width (40 when isTime, 80 otherwise) and sizeValue4 is half of it.
                    int sizeValue1 = small ? 10 : 14;
                    int sizeValue2 = small ? 5 : 7;
                    int sizeValue3 = isTime ? 40 : 80;
                    int sizeValue4 = isTime ? 20 : 40;

                    // The box starts 5 pixels below and right of the pointer. It flips to the left
                    // of the pointer when the pointer is in the right half of the control.
                    if (crossLineCenter.X > Size.Width / 2)
                    {
                        x2 = crossLineCenter.X - wText - 5;
                    }
                    // In the lower half the box goes above the pointer, clamped to at least 5 from
                    // the top. If it still crosses the scrollbar margin, it is centred vertically.
                    // For example, with a height of 400, hText 90 and pointer Y 300, y2 = 300 - 90
                    // - 5 = 205.
                    if (crossLineCenter.Y > Size.Height / 2)
                    {
                        y2 = crossLineCenter.Y - hText - 5;
                        if (y2 < 5)
                        {
                            y2 = 5;
                        }
                        if (y2 + hText > Size.Height - SCROLLBAR_HEIGHT - 5)
                        {
                            y2 = (Size.Height - SCROLLBAR_HEIGHT - hText) / 2;
                        }
                    }
                    else
                    {
                        // In the upper half the box is pulled up when it would cross the scrollbar
                        // margin. If that lifts it above 5, it is centred vertically instead.
                        if (y2 + hText > Size.Height - SCROLLBAR_HEIGHT - 5)
                        {
                            y2 = Size.Height - SCROLLBAR_HEIGHT - 5 - hText;
                        }
                        if (y2 < 5)
                        {
                            y2 = (Size.Height - SCROLLBAR_HEIGHT - hText) / 2;
                        }
                    }

                    // The price tag fills the right padding, vertically centred on the horizontal
                    // cross line, and shows valueTextToolY.
                    rectF1.X = paddingLeft + chartWidth + paddingFuture;
                    rectF1.Y = crossLineCenter.Y - sizeValue2;
                    rectF1.Width = paddingRight;
                    rectF1.Height = sizeValue1;
                    e.Graphics.FillRectangle(bgToolLineBrush, rectF1);
                    e.Graphics.DrawString(valueTextToolY, FontUse, brushWhiteDrawing, rectF1, centerFormat);

                    // The date tag sits at the top of the time band, horizontally centred on the
                    // vertical cross line, and shows valueTextToolDate.
                    rectF2.X = crossLineCenter.X - sizeValue4;
                    rectF2.Y = Size.Height - paddingTime - SCROLLBAR_HEIGHT;
                    rectF2.Width = sizeValue3;
                    rectF2.Height = sizeValue1;
                    e.Graphics.FillRectangle(bgToolLineBrush, rectF2);
                    e.Graphics.DrawString(valueTextToolDate, FontUse, brushWhiteDrawing, rectF2, centerFormat);

                    e.Graphics.FillRectangle(bgBrush, x2, y2, wText, hText);
                    e.Graphics.DrawRectangle(penCrossLine, x2, y2, wText, hText);
                    // Rows start 5 pixels inside the box. Each label is left-aligned and each
                    // value right-aligned 5 pixels from the box's right side. The body runs once,
                    // because break follows the foreach.
                    int gapY = y2 + 5;
                    while (true)
                    {
                        foreach (string s in infos)
                        {
                            // Empty entries are skipped without advancing gapY, so they leave no
                            // blank row.
                            if (s.Length == 0) continue;

                            String[] strs = s.Split('\t');
                            e.Graphics.DrawString(strs[0], FontUse, textDataBrush, x2 + 5, gapY);
                            if (strs.Length > 1)
                            {
                                SizeF sizeValue2x = e.Graphics.MeasureString(strs[1], FontUse);
                                e.Graphics.DrawString(strs[1], FontUse, textDataBrush, x2 + wText - 5 - sizeValue2x.Width, gapY);
                            }
                            gapY += FontUse.Height;
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Anything drawn before the exception stays on screen, and the rest of this paint
                // is skipped.
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Draws half circles centred on drawingPoint2 with radii of 38.2%, 50% and 61.8% of the
        /// distance between the two points. For example, a distance of 100 gives radii 38.2, 50 and
        /// 61.8. When the points coincide, the radius is 0 and nothing is drawn.
        /// </summary>
        private void DrawFibonacciArc(PaintEventArgs e)
        {
            double distance = Math.Sqrt((drawingPoint2.X - drawingPoint1.X) * (drawingPoint2.X - drawingPoint1.X) + (drawingPoint2.Y - drawingPoint1.Y) * (drawingPoint2.Y - drawingPoint1.Y));
            float radius1 = (float)(distance * 0.382f);
            float radius2 = (float)(distance * 0.5f);
            float radius3 = (float)(distance * 0.618f);

            if (radius1 > 0)
            {
                // GDI+ sweeps clockwise with Y pointing down, so 0–180 is the lower half. If
                // point1 lies below point2, the arcs open downward toward point1; otherwise they
                // take the upper half.
                if (drawingPoint1.Y > drawingPoint2.Y)
                {
                    e.Graphics.DrawArc(penDrawing, drawingPoint2.X - radius1, drawingPoint2.Y - radius1, radius1 * 2, radius1 * 2, 0, 180);
                    e.Graphics.DrawArc(penDrawing, drawingPoint2.X - radius2, drawingPoint2.Y - radius2, radius2 * 2, radius2 * 2, 0, 180);
                    e.Graphics.DrawArc(penDrawing, drawingPoint2.X - radius3, drawingPoint2.Y - radius3, radius3 * 2, radius3 * 2, 0, 180);
                }
                else
                {
                    e.Graphics.DrawArc(penDrawing, drawingPoint2.X - radius1, drawingPoint2.Y - radius1, radius1 * 2, radius1 * 2, 180, 180);
                    e.Graphics.DrawArc(penDrawing, drawingPoint2.X - radius2, drawingPoint2.Y - radius2, radius2 * 2, radius2 * 2, 180, 180);
                    e.Graphics.DrawArc(penDrawing, drawingPoint2.X - radius3, drawingPoint2.Y - radius3, radius3 * 2, radius3 * 2, 180, 180);
                }
            }
        }

        /// <summary>
        /// Draws three rays from the leftmost point toward the right, with slopes of 61.8%, 50% and
        /// 38.2% of the slope between the two points. Points with equal X draw nothing.
        /// </summary>
        private void DrawFibonacciFan(PaintEventArgs e)
        {
            int length = 9999;

            if (drawingPoint1.X < drawingPoint2.X)
            {
                float xx = drawingPoint2.X - drawingPoint1.X;
                float yy = drawingPoint2.Y - drawingPoint1.Y;
                // The direction is scaled so one component becomes 9999 and the ray runs past any
                // visible area, where the OnPaint clip cuts it. The comparison uses signed yy, so
                // every upward direction scales xx. For example, (0,0) to (100,-50) gives xx 9999
                // and yy -4999.5.
                if (xx > yy)
                {
                    yy = yy / xx * length;
                    xx = length;
                }
                else
                {
                    xx = xx / yy * length;
                    yy = length;
                }

                float dist01 = yy * 0.382f;
                float dist02 = yy * 0.5f;
                float dist03 = yy * 0.618f;

                // Each end Y equals y + yy * (1 - ratio). In the example above, that is -3089.7,
                // -2499.75 and -1909.8, which are 61.8%, 50% and 38.2% of the full rise.
                e.Graphics.DrawLine(penDrawing, drawingPoint1.X, drawingPoint1.Y, drawingPoint1.X + xx, drawingPoint1.Y + yy - dist01);
                e.Graphics.DrawLine(penDrawing, drawingPoint1.X, drawingPoint1.Y, drawingPoint1.X + xx, drawingPoint1.Y + yy - dist02);
                e.Graphics.DrawLine(penDrawing, drawingPoint1.X, drawingPoint1.Y, drawingPoint1.X + xx, drawingPoint1.Y + yy - dist03);
            }
            else if (drawingPoint1.X > drawingPoint2.X)
            {
                // Here point2 is the left point. Using the vector from point2 to point1 as (xx,
                // -yy) gives the same rays, starting from point2 and heading right.
                float xx = drawingPoint1.X - drawingPoint2.X;
                float yy = drawingPoint2.Y - drawingPoint1.Y;
                if (xx > yy)
                {
                    yy = yy / xx * length;
                    xx = length;
                }
                else
                {
                    xx = xx / yy * length;
                    yy = length;
                }

                float dist01 = yy * 0.382f;
                float dist02 = yy * 0.5f;
                float dist03 = yy * 0.618f;

                e.Graphics.DrawLine(penDrawing, drawingPoint2.X, drawingPoint2.Y, drawingPoint2.X + xx, drawingPoint2.Y - yy + dist01);
                e.Graphics.DrawLine(penDrawing, drawingPoint2.X, drawingPoint2.Y, drawingPoint2.X + xx, drawingPoint2.Y - yy + dist02);
                e.Graphics.DrawLine(penDrawing, drawingPoint2.X, drawingPoint2.Y, drawingPoint2.X + xx, drawingPoint2.Y - yy + dist03);
            }
        }

        /// <summary>
        /// Draws five horizontal lines, 9999 pixels long, starting at the leftmost X. Percentage
        /// labels are right-aligned just left of them.
        /// </summary>
        private void DrawFibonacciRetracements(PaintEventArgs e)
        {
            int length = 9999;
            int left = Math.Min(drawingPoint1.X, drawingPoint2.X);
            float distance = Math.Abs(drawingPoint2.Y - drawingPoint1.Y);

            float dist01 = distance * 0.382f;
            float dist02 = distance * 0.5f;
            float dist03 = distance * 0.618f;

            // Both branches put 100% at the upper point and 0% at the lower one; the branch only
            // picks which point is upper. For example, Y values 100 and 200 give lines at 100
            // (100%), 138.2 (61.8%), 150 (50%), 161.8 (38.2%) and 200 (0%).
            if (drawingPoint1.Y > drawingPoint2.Y)
            {
                e.Graphics.DrawLine(penDrawing, left, drawingPoint2.Y, left + length, drawingPoint2.Y);
                SizeF size = e.Graphics.MeasureString("100.0%", FontUse);
                e.Graphics.DrawString("100.0%", FontUse, brushDrawing, left - size.Width, drawingPoint2.Y - size.Height / 2);

                e.Graphics.DrawLine(penDrawing, left, drawingPoint2.Y + dist01, left + length, drawingPoint2.Y + dist01);
                size = e.Graphics.MeasureString("61.8%", FontUse);
                e.Graphics.DrawString("61.8%", FontUse, brushDrawing, left - size.Width, drawingPoint2.Y + dist01 - size.Height / 2);

                e.Graphics.DrawLine(penDrawing, left, drawingPoint2.Y + dist02, left + length, drawingPoint2.Y + dist02);
                size = e.Graphics.MeasureString("50.0%", FontUse);
                e.Graphics.DrawString("50.0%", FontUse, brushDrawing, left - size.Width, drawingPoint2.Y + dist02 - size.Height / 2);

                e.Graphics.DrawLine(penDrawing, left, drawingPoint2.Y + dist03, left + length, drawingPoint2.Y + dist03);
                size = e.Graphics.MeasureString("38.2%", FontUse);
                e.Graphics.DrawString("38.2%", FontUse, brushDrawing, left - size.Width, drawingPoint2.Y + dist03 - size.Height / 2);

                e.Graphics.DrawLine(penDrawing, left, drawingPoint1.Y, left + length, drawingPoint1.Y);
                size = e.Graphics.MeasureString("0.0%", FontUse);
                e.Graphics.DrawString("0.0%", FontUse, brushDrawing, left - size.Width, drawingPoint1.Y - size.Height / 2);
            }
            else
            {
                e.Graphics.DrawLine(penDrawing, left, drawingPoint1.Y, left + length, drawingPoint1.Y);
                SizeF size = e.Graphics.MeasureString("100.0%", FontUse);
                e.Graphics.DrawString("100.0%", FontUse, brushDrawing, left - size.Width, drawingPoint1.Y - size.Height / 2);

                e.Graphics.DrawLine(penDrawing, left, drawingPoint1.Y + dist01, left + length, drawingPoint1.Y + dist01);
                size = e.Graphics.MeasureString("61.8%", FontUse);
                e.Graphics.DrawString("61.8%", FontUse, brushDrawing, left - size.Width, drawingPoint1.Y + dist01 - size.Height / 2);

                e.Graphics.DrawLine(penDrawing, left, drawingPoint1.Y + dist02, left + length, drawingPoint1.Y + dist02);
                size = e.Graphics.MeasureString("50.0%", FontUse);
                e.Graphics.DrawString("50.0%", FontUse, brushDrawing, left - size.Width, drawingPoint1.Y + dist02 - size.Height / 2);

                e.Graphics.DrawLine(penDrawing, left, drawingPoint1.Y + dist03, left + length, drawingPoint1.Y + dist03);
                size = e.Graphics.MeasureString("38.2%", FontUse);
                e.Graphics.DrawString("38.2%", FontUse, brushDrawing, left - size.Width, drawingPoint1.Y + dist03 - size.Height / 2);

                e.Graphics.DrawLine(penDrawing, left, drawingPoint2.Y, left + length, drawingPoint2.Y);
                size = e.Graphics.MeasureString("0.0%", FontUse);
                e.Graphics.DrawString("0.0%", FontUse, brushDrawing, left - size.Width, drawingPoint2.Y - size.Height / 2);
            }
        }

        /// <summary>
        /// Draws full-height lines over drawingChart at point1's X and then at candle offsets that
        /// grow by Fibonacci numbers.
        /// </summary>
        private void DrawFibonacciTimeZone(PaintEventArgs e)
        {
            e.Graphics.DrawLine(penDrawing, drawingPoint1.X, drawingChart.Location.Y, drawingPoint1.X, drawingChart.Location.Y + drawingChart.Size.Height);

            int num1 = 0;
            int num2 = 1;
            int total = 1;
            // total adds the next Fibonacci number on each pass, so lines fall at 1, 2, 4, 7, 12,
            // 20, 33, 54, 88, 143, 232, 376, 609 and 986 candle widths. The next total, 1596, ends
            // the loop.
            while (total < 999)
            {
                e.Graphics.DrawLine(penDrawing, drawingPoint1.X + candleWidth * total, drawingChart.Location.Y, drawingPoint1.X + candleWidth * total, drawingChart.Location.Y + drawingChart.Size.Height);

                int temp = num1 + num2;
                num1 = num2;
                num2 = temp;
                total += num2;
            }
        }

        /// <summary>
        /// Draws two full-height vertical lines across drawingChart's band, one at each point's X,
        /// marking the selected span.
        /// </summary>
        private void DrawTimeRange(PaintEventArgs e)
        {
            e.Graphics.DrawLine(penDrawing, drawingPoint1.X, drawingChart.Location.Y, drawingPoint1.X, drawingChart.Location.Y + drawingChart.Size.Height);
            e.Graphics.DrawLine(penDrawing, drawingPoint2.X, drawingChart.Location.Y, drawingPoint2.X, drawingChart.Location.Y + drawingChart.Size.Height);
        }
    }
}
