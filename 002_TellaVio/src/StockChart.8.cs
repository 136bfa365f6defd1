/*
 * Handles the chart control's mouse tracking for the drawing tools, panel layout, scroll range,
 * crosshair readout and item-list updates. Mouse moves snap the pointer to candle centres and
 * either drag the grabbed drawing or move the point of the tool being placed, selected by
 * drawingMode and drawingStep. The item mutators share one list with every chart panel, then
 * re-run CalcScrollBar, which derives candleWidth, left padding and the scroll range from items,
 * countFuture and visibleSize. The NoCalc variants only edit the list, and charts see the change
 * once Calc or another updating method runs. Panels are created by type name through reflection
 * and laid out by CalcSize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TellaVio.Component;
using TellaVio.Dialog;
using System.ComponentModel;
using System.Globalization;
using TellaVio.Drawing;

namespace TellaVio
{
    public partial class StockChart : Control, ColorSettingDialogDelegate
    {
        ////////////////////////////////////////////////////////////////////////////
        // event
        ////////////////////////////////////////////////////////////////////////////
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            bool update = false;

            // The crosshair follows every move and update is set here, so each move ends in
            // Invalidate whether or not a drawing changed.
            mousePoint.X = e.X;
            mousePoint.Y = e.Y;
            crossLineCenter.X = e.X;
            crossLineCenter.Y = e.Y;
            update = true;

            // Drawing input is taken only inside the drawing panel, right of the first candle slot
            // past the left padding and left of the right padding.
            if (drawingChart != null && e.X >= paddingLeft + candleWidth && e.X < Size.Width - paddingRight &&
                e.Y >= drawingChart.Location.Y && e.Y < drawingChart.Location.Y + drawingChart.Size.Height)
            {
                // With no tool active, a grabbed drawing of one of these types is dragged instead.
                if (drawingMode == (int)EDrawingMode.kDrawingMode_None)
                {
                    //  draging
                    if (drawingGrep != null && (drawingGrep is SimpleLine || drawingGrep is SimpleTriangle || drawingGrep is SimpleRectangle || drawingGrep is SimpleCircle || drawingGrep is TrendLine || drawingGrep is FibonacciArc ||
                        drawingGrep is FibonacciFan || drawingGrep is FibonacciRetracements || drawingGrep is FibonacciTimeZone || drawingGrep is TrizoneLine || drawingGrep is QuadrantLine || drawingGrep is RegressionLine || drawingGrep is RegressionChannel || drawingGrep is SupportResistance || drawingGrep is StandardCycle || drawingGrep is GannAngle || drawingGrep is AndrewsPitchfork || drawingGrep is ElliotWave || drawingGrep is CrossLine))
                    {
                        // The pointer is snapped to a candle boundary, and the change since the
                        // last grab point moves all three points together, so drags move in whole
                        // candles. Example: paddingLeft 50, candleWidth 10, X from 87 to 96 gives
                        // 75 then 85, a shift of 10.
                        Point pos = new Point(paddingLeft + ((e.X - paddingLeft) / candleWidth) * candleWidth - candleWidth / 2, e.Y);
                        Point diff = new Point(pos.X - drawingGrepPoint.X, pos.Y - drawingGrepPoint.Y);

                        drawingPoint1.X += diff.X;
                        drawingPoint1.Y += diff.Y;
                        drawingPoint2.X += diff.X;
                        drawingPoint2.Y += diff.Y;
                        drawingPoint3.X += diff.X;
                        drawingPoint3.Y += diff.Y;

                        // Storing the snapped point makes the next move apply only the new delta.
                        drawingGrepPoint = pos;
                    }
                }
                else if (drawingMode == (int)EDrawingMode.kDrawingMode_Line ||
                    drawingMode == (int)EDrawingMode.kDrawingMode_Triangle ||
                    drawingMode == (int)EDrawingMode.kDrawingMode_Rectangle ||
                    drawingMode == (int)EDrawingMode.kDrawingMode_Circle ||
                    drawingMode == (int)EDrawingMode.kDrawingMode_TrendLine ||
                    drawingMode == (int)EDrawingMode.kDrawingMode_FibonacciArc ||
                    drawingMode == (int)EDrawingMode.kDrawingMode_FibonacciFan ||
                    drawingMode == (int)EDrawingMode.kDrawingMode_FibonacciRetracements ||
                    drawingMode == (int)EDrawingMode.kDrawingMode_TrizoneLine ||
                    drawingMode == (int)EDrawingMode.kDrawingMode_QuadrantLine ||
                    drawingMode == (int)EDrawingMode.kDrawingMode_RegressionLine ||
                    drawingMode == (int)EDrawingMode.kDrawingMode_RegressionChannel ||
                    drawingMode == (int)EDrawingMode.kDrawingMode_SupportResistance ||
                    drawingMode == (int)EDrawingMode.kDrawingMode_StandardCycle)
                {
                    // Two-point tools: point 2 follows the pointer, snapped to the candle centre,
                    // while point 1 is left as it is. Example: paddingLeft 50, candleWidth 10, X
                    // 87 gives 50 + 30 + 5 = 85.
                    drawingPoint2.X = paddingLeft + ((e.X - paddingLeft) / candleWidth) * candleWidth + candleWidth / 2;
                    drawingPoint2.Y = e.Y;
                }
                else if (drawingMode == (int)EDrawingMode.kDrawingMode_FibonacciTimeZone ||
                    drawingMode == (int)EDrawingMode.kDrawingMode_GannAngle ||
                    drawingMode == (int)EDrawingMode.kDrawingMode_CrossLine)
                {
                    // Single-anchor tools move point 1 only.
                    drawingPoint1.X = paddingLeft + ((e.X - paddingLeft) / candleWidth) * candleWidth + candleWidth / 2;
                    drawingPoint1.Y = e.Y;
                }
                else if (drawingMode == (int)EDrawingMode.kDrawingMode_AndrewsPitchfork || drawingMode == (int)EDrawingMode.kDrawingMode_ElliotWave)
                {
                    // Three-point tools move point 1, 2 or 3 on steps 1, 3 and 5; on other steps
                    // this handler moves nothing.
                    if (drawingStep == 1)
                    {
                        drawingPoint1.X = paddingLeft + ((e.X - paddingLeft) / candleWidth) * candleWidth + candleWidth / 2;
                        drawingPoint1.Y = e.Y;
                    }
                    else if (drawingStep == 3)
                    {
                        drawingPoint2.X = paddingLeft + ((e.X - paddingLeft) / candleWidth) * candleWidth + candleWidth / 2;
                        drawingPoint2.Y = e.Y;
                    }
                    else if (drawingStep == 5)
                    { 
                        drawingPoint3.X = paddingLeft + ((e.X - paddingLeft) / candleWidth) * candleWidth + candleWidth / 2;
                        drawingPoint3.Y = e.Y;
                    }
                }
                else if (drawingMode == (int)EDrawingMode.kDrawingMode_Nxy)
                {
                    // Nxy tracks point 2 on step 0 and point 3 on step 1.
                    if (drawingStep == 0)
                    {
                        drawingPoint2.X = paddingLeft + ((e.X - paddingLeft) / candleWidth) * candleWidth + candleWidth / 2;
                        drawingPoint2.Y = e.Y;
                    }
                    else if (drawingStep == 1)
                    {
                        drawingPoint3.X = paddingLeft + ((e.X - paddingLeft) / candleWidth) * candleWidth + candleWidth / 2;
                        drawingPoint3.Y = e.Y;
                    }
                }

                update = true;
            }

            if (update)
                Invalidate();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            // Every panel receives the click, whatever panel the click lies in.
            base.OnMouseClick(e);

            foreach (ChartComponentBase chart in charts)
                chart.OnMouseClick(e);
        }

        private void CalcScrollBar()
        {
            // The bar leaves four button-sized cells at the right. The data and text window
            // buttons share the first cell.
            scrollBar.Location = new Point(0, Size.Height - SCROLLBAR_HEIGHT);
            scrollBar.Size = new Size(Size.Width - SCROLLBAR_HEIGHT * 4, SCROLLBAR_HEIGHT);

            // Without a scroll bar the width is rounded up so the candles fill the plot; otherwise
            // it is rounded down. Example: 900 px for 200 candles gives 5 or 4.
            if (SCROLLBAR_HEIGHT == 0)
            {
                candleWidth = (int)Math.Ceiling((Size.Width - paddingLeft - paddingRight) / (float)visibleSize);
            }
            else
            {
                candleWidth = (Size.Width - paddingLeft - paddingRight) / visibleSize;
            }

            // Clamped so the mouse snapping, which divides by candleWidth, never divides by zero.
            if (candleWidth == 0)
                candleWidth = 1;

            // When all candles and future slots fit, the spare width becomes paddingPrev. Example:
            // 900 px minus 150 candles of 4 px leaves 300. Type 7 uses a fixed 50 instead.
            int cnt = items.Count + countFuture;
            int _paddingPrev = Size.Width - paddingLeft - paddingRight - candleWidth * cnt;
            if (_paddingPrev > 0)
            {
                paddingPrev = _paddingPrev;

                if (type == 7)
                    paddingPrev = 50;
            }
            else
                paddingPrev = 0;

            paddingFuture = 0;

            // Each scroll step shifts one candle. Example: 250 items plus 10 future slots with 200
            // visible gives a maximum of 60; when everything fits, the maximum is 0.
            int max = cnt - visibleSize;

            if (max < 0)
                max = 0;

            scrollBar.Minimum = 0;
            scrollBar.Maximum = max;
            scrollBar.SmallChange = 1;
            scrollBar.LargeChange = 1;

            buttonDataWindow.Location = new Point(Size.Width - SCROLLBAR_HEIGHT * 4, Size.Height - SCROLLBAR_HEIGHT);
            buttonDataWindow.Size = new Size(SCROLLBAR_HEIGHT, SCROLLBAR_HEIGHT);
            buttonTextWindow.Location = new Point(Size.Width - SCROLLBAR_HEIGHT * 4, Size.Height - SCROLLBAR_HEIGHT);
            buttonTextWindow.Size = new Size(SCROLLBAR_HEIGHT, SCROLLBAR_HEIGHT);
            buttonScaleReduce.Location = new Point(Size.Width - SCROLLBAR_HEIGHT * 3, Size.Height - SCROLLBAR_HEIGHT);
            buttonScaleReduce.Size = new Size(SCROLLBAR_HEIGHT, SCROLLBAR_HEIGHT);
            buttonScreenSetup.Location = new Point(Size.Width - SCROLLBAR_HEIGHT * 2, Size.Height - SCROLLBAR_HEIGHT);
            buttonScreenSetup.Size = new Size(SCROLLBAR_HEIGHT, SCROLLBAR_HEIGHT);
            buttonScaleExpand.Location = new Point(Size.Width - SCROLLBAR_HEIGHT, Size.Height - SCROLLBAR_HEIGHT);
            buttonScaleExpand.Size = new Size(SCROLLBAR_HEIGHT, SCROLLBAR_HEIGHT);
        }

        private void CalcSize()
        {
            // Puts IsTop on the first panel and IsBig on the first Main, PortpolioReturn or
            // UpDownLast panel, and takes countFuture as the largest future count among the
            // panels.
            int gap = 0;
            bool trueTop = false;

            bool big = false;

            int maxCountFuture = 0;
            foreach (ChartComponentBase chart in charts)
            {
                maxCountFuture = Math.Max(maxCountFuture, chart.getCountFuture());

                if (!trueTop)
                {
                    chart.IsTop = true;
                    trueTop = true;
                }
                else
                {
                    chart.IsTop = false;
                }

                if (chart is Main || chart is PortpolioReturn || chart is UpDownLast)
                {
                    if (!big)
                    {
                        // The big panel takes three cells, so two extra cells are added to the
                        // divisor.
                        gap = 2;

                        chart.IsBig = true;
                        big = true;
                    }
                    else
                        chart.IsBig = false;
                }
                else
                    chart.IsBig = false;
            }
            // Set before CalcScrollBar, because the scroll range and paddingPrev depend on it.
            countFuture = maxCountFuture;

            CalcScrollBar();

            int height = Size.Height - SCROLLBAR_HEIGHT - paddingTime;
            // Addition binds before ==, so an empty panel list divides by 1. Example: three panels
            // with one big in 500 px gives 5 cells of 100, with the big panel at 300.
            int count = charts.Count + gap == 0 ? 1 : charts.Count + gap;
            int cell = height / count;
            int sum = 0;
            int rest = height;
            for (int i = 0; i < charts.Count; i++)
            {
                ChartComponentBase chart = charts[i];

                int v = chart.IsBig ? cell * 3 : cell;

                // The last panel takes whatever height remains, so leftover pixels from integer
                // division are not lost. Example: with 502 px and the last panel normal, it gets
                // 102.
                if (i == charts.Count - 1)
                    v = rest;
                
                chart.Location = new Point(0, sum);
                chart.Size = new Size(Size.Width, v);
                sum += v;
                rest -= v;
            }

            if (itemAddIndicator != null)
                itemAddIndicator.Enabled = charts.Count < 5;
        }

        private string MakeCrossLineData(int index)
        {
            // Returns null when the crosshair lies above the control or in the time axis and
            // scroll bar strip at the bottom.
            if (crossLineCenter.Y < 0 || crossLineCenter.Y >= Size.Height - paddingTime - SCROLLBAR_HEIGHT)
                return null;

            string text = "";

            int cnt = items.Count;

            if (index >= 0 && index < cnt)
            {
                // TimeFormat below 3 shows the time field; otherwise the date field is parsed as
                // yyyyMMdd for its weekday. Both branches also set isTime and valueTextToolDate
                // for other readers.
                if (TimeFormat < 3)
                {
                    isTime = true;
                    valueTextToolDate = ConvTime((string)items[index]["time"]);
                    text += "Time\t" + valueTextToolDate + "\n";
                }
                else
                {
                    isTime = false;
                    string date = (string)items[index]["date"];
                    valueTextToolDate = ConvDate(date);
                    DateTime datetime = DateTime.ParseExact(date, "yyyyMMdd", CultureInfo.InvariantCulture);
                    text += "Date\t" + ConvDayOfWeek(datetime.DayOfWeek) + valueTextToolDate + "\n";
                }
            }
            else if (index < 0 && cnt > 0)
            {
                // Negative indexes are future slots. Their time is extrapolated from items[0] by
                // TimeCount units times the distance. Example: TimeUnit 1, TimeCount 5, index -3
                // adds 15 minutes. An unknown TimeUnit leaves the time unchanged, and a malformed
                // field makes ParseExact throw.
                DateTime datetime;
                if (TimeFormat < 3)
                    datetime = DateTime.ParseExact((string)items[0]["time"], "HHmmss", CultureInfo.InvariantCulture);
                else
                    datetime = DateTime.ParseExact((string)items[0]["date"], "yyyyMMdd", CultureInfo.InvariantCulture);

                switch (TimeUnit)
                {
                    case 0:
                        datetime = datetime.AddSeconds(TimeCount * Math.Abs(index));
                        break;

                    case 1:
                        datetime = datetime.AddMinutes(TimeCount * Math.Abs(index));
                        break;

                    case 2:
                        datetime = datetime.AddHours(TimeCount * Math.Abs(index));
                        break;

                    case 3:
                        datetime = datetime.AddDays(TimeCount * Math.Abs(index));
                        break;

                    case 4:
                        datetime = datetime.AddMonths(TimeCount * Math.Abs(index));
                        break;

                    case 5:
                        datetime = datetime.AddYears(TimeCount * Math.Abs(index));
                        break;
                }

                if (TimeFormat < 3)
                    text += "Time\t" + ConvTime(datetime.ToString("HHmmss", CultureInfo.InvariantCulture)) + "\n";
                else
                    text += "Date\t" + ConvDayOfWeek(datetime.DayOfWeek) + ConvDate(datetime.ToString("yyyyMMdd", CultureInfo.InvariantCulture)) + "\n";
            }

            // Only the first panel whose band contains the crosshair Y adds its value and its own
            // readout. Example format: 12345.6 shows as 12,345.600.
            foreach (ChartComponentBase chart in charts)
            {
                if (crossLineCenter.Y >= chart.Location.Y && crossLineCenter.Y < chart.Location.Y + chart.Size.Height)
                {
                    valueTextToolY = chart.CalcValue(crossLineCenter.Y).ToString("#,##0.000", CultureInfo.InvariantCulture);
                    text += "Value(Y)\t" + valueTextToolY + "\n";
                    text += chart.MakeCrossLineData(index);
                    break;
                }
            }
            return text;
        }

        // 2011.9.15 elliot wave 때문에 차트 w크기 수정이 필요해졌다.
        public void CalcFuture() // 이것은 차트에 디지는 inits가 아니라, drawing에 대한 미래까지의 전개
        {
            // Like CalcSize, this takes the panels' largest future count. While an ElliotWave is
            // grabbed with no tool active, at least 10 future slots are kept, and any exception in
            // that check keeps the panel maximum.
            int maxCountFuture = 0;
            foreach (ChartComponentBase chart in charts)
                maxCountFuture = Math.Max(maxCountFuture, chart.getCountFuture());

            try
            {
                if (drawingMode == (int)EDrawingMode.kDrawingMode_None)
                {
                    if (drawingGrep != null && drawingGrep is ElliotWave)
                    {
                        maxCountFuture = Math.Max(maxCountFuture, 10);
                    }
                }
            }
            catch (Exception) { }

            countFuture = maxCountFuture;
            CalcScrollBar();
        }

        /// <summary>
        /// Replaces the shared list and keeps at most maxItemCount entries by dropping from the
        /// end. Every panel then recomputes from that same list.
        /// </summary>
        public void Set(List<JObject> items)
        {
            this.items.Clear();
            this.items.AddRange(items);

            if (this.items.Count > maxItemCount)
                this.items.RemoveRange(maxItemCount, this.items.Count - maxItemCount);

            int maxCountFuture = 0;
            foreach (ChartComponentBase chart in charts)
            {
                chart.Set(this.items);
                maxCountFuture = Math.Max(maxCountFuture, chart.getCountFuture());
            }

            countFuture = maxCountFuture;

            // Without a scroll bar, or for type 2, the visible size grows to show every item. This
            // happens only when the incoming list is non-empty.
            if (SCROLLBAR_HEIGHT == 0 || type == 2)
            {
                if (items.Count > 0)
                {
                    this.VisibleSize = this.items.Count;

                }
            }

            CalcScrollBar();

            Invalidate();
        }

        /// <summary>
        /// Prepends, then trims past maxItemCount from the end, so entries at the tail are dropped.
        /// countFuture is left as it was.
        /// </summary>
        public void AddFirst(List<JObject> items)
        {
            this.items.InsertRange(0, items);

            if (this.items.Count > maxItemCount)
                this.items.RemoveRange(maxItemCount, this.items.Count - maxItemCount);

            foreach (ChartComponentBase chart in charts)
            {
                chart.Set(this.items);
            }

            if (SCROLLBAR_HEIGHT == 0 || type == 2)
            {
                if (items.Count > 0)
                {
                    VisibleSize = this.items.Count;
                }
            }

            CalcScrollBar();
            Invalidate();
        }

        /// <summary>
        /// Trimming removes from the end, so anything over maxItemCount is dropped, including part
        /// of what was just appended.
        /// </summary>
        public void AddLast(List<JObject> items)
        {
            this.items.AddRange(items);

            if (this.items.Count > maxItemCount)
                this.items.RemoveRange(maxItemCount, this.items.Count - maxItemCount);

            foreach (ChartComponentBase chart in charts)
            {
                chart.Set(this.items);
            }

            if (SCROLLBAR_HEIGHT == 0 || type == 2)
            {
                if (items.Count > 0)
                {
                    this.VisibleSize = this.items.Count;
                }
            }

            CalcScrollBar();
            Invalidate();
        }

        /// <summary>
        /// No maxItemCount trimming happens here, so the list can grow past it.
        /// </summary>
        public void AddFirst(JObject item)
        {
            items.Insert(0, item);

            foreach (ChartComponentBase chart in charts)
            {
                chart.Set(items);
            }

            if (SCROLLBAR_HEIGHT == 0 || type == 2)
            {
                if (items.Count > 0)
                {
                    this.VisibleSize = items.Count;
                }
            }

            CalcScrollBar();
            Invalidate();
        }
        /// <summary>
        /// Edits only the list. Panels, scroll range and painting stay stale until Calc or another
        /// updating method runs.
        /// </summary>
        public void AddFirstNoCalc(JObject item)
        {
            items.Insert(0, item);

            if (items.Count > maxItemCount)
                items.RemoveRange(maxItemCount, items.Count - maxItemCount);
        }

        /// <summary>
        /// After this call, item is first and item1 second.
        /// </summary>
        public void AddFirstNoCalc2(JObject item, JObject item1)
        {
            items.Insert(0, item);
            items.Insert(1, item1);
        }

        /// <summary>
        /// Overwrites the first two entries and needs at least two items; otherwise the indexer
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public void UpdateFirstNoCalc2(JObject item, JObject item1)
        {
            items[0] = item;
            items[1] = item1;
        }

        /// <summary>
        /// Pushes the current list to every panel and recomputes the scroll bar without repainting;
        /// it completes the NoCalc edits.
        /// </summary>
        public void Calc()
        {
            foreach (ChartComponentBase chart in charts)
            {
                chart.Set(items);
            }

            if (SCROLLBAR_HEIGHT == 0 || type == 2)
            {
                if (items.Count > 0)
                {
                    this.VisibleSize = items.Count;
                }
            }

            CalcScrollBar();
        }

        public void AddLast(JObject item)
        {
            items.Add(item);

            if (items.Count > maxItemCount)
                items.RemoveRange(maxItemCount, items.Count - maxItemCount);

            foreach (ChartComponentBase chart in charts)
            {
                chart.Set(items);
            }

            if (SCROLLBAR_HEIGHT == 0 || type == 2)
            {
                if (items.Count > 0)
                {
                    this.VisibleSize = items.Count;
                }
            }

            CalcScrollBar();
            Invalidate();
        }

        /// <summary>
        /// On an empty list the item is added, otherwise the last entry is replaced; the list
        /// length never shrinks here.
        /// </summary>
        public void UpdateLast(JObject item)
        {
            if (items.Count == 0)
            {
                items.Add(item);
            }
            else
            {
                items[items.Count - 1] = item;
            }

            foreach (ChartComponentBase chart in charts)
            {
                chart.Set(items);
            }

            if (SCROLLBAR_HEIGHT == 0 || type == 2)
            {
                if (items.Count > 0)
                {
                    this.VisibleSize = items.Count;
                }
            }

            CalcScrollBar();
            Invalidate();
        }

        /// <summary>
        /// Same as UpdateLast, but for the first entry.
        /// </summary>
        public void UpdateFirst(JObject item)
        {
            if (items.Count == 0)
            {
                items.Add(item);
            }
            else
            {
                items[0] = item;
            }

            foreach (ChartComponentBase chart in charts)
            {
                chart.Set(items);
            }

            if (SCROLLBAR_HEIGHT == 0 || type == 2)
            {
                if (items.Count > 0)
                {
                    this.VisibleSize = items.Count;
                }
            }

            CalcScrollBar();
            Invalidate();
        }

        public void UpdateFirstNoCalc(JObject item)
        {
            if (items.Count == 0)
            {
                items.Add(item);
            }
            else
            {
                items[0] = item;
            }
        }

        /// <summary>
        /// On an empty list this returns a new empty JObject instead of null. Changes to that
        /// object are not kept in the list.
        /// </summary>
        public JObject GetLast()
        {
            if (items.Count == 0)
                return new JObject();
            else
                return items[items.Count - 1];
        }

        public JObject GetFirst()
        {
            if (items.Count == 0)
                return new JObject();
            else
                return items[0];
        }

        /// <summary>
        /// Builds a panel by type name in TellaVio.Component through a constructor taking this
        /// control and the indicator string.
        /// </summary>
        public ChartComponentBase AddChart(string name, string indicator)
        {
            name = "TellaVio.Component." + name;

            try
            {
                // Type.GetType returns null for an unknown name, and the resulting exception, like
                // any other in this block, makes the method return null.
                ChartComponentBase chart = (ChartComponentBase)Type.GetType(name).GetConstructor(new Type[] { typeof(StockChart), typeof(string) })
                        .Invoke(new object[] { this, indicator });


                // The new panel copies the control's display settings and reads the shared item
                // list before layout.
                chart.TimeFormat = TimeFormat;
                chart.UseFloatPoint = UseFloatPoint;
                chart.IsSmall = small;
                chart.Set(items);
                charts.Add(chart);
                CalcSize();
                Invalidate();
                return chart;
            }
            catch (Exception) { }

            return null;
        }

        public ChartComponentBase AddChart(string name)
        {
            name = "TellaVio.Component." + name;

            try
            {
                // Same as the overload above, but uses the constructor that takes only this
                // control.
                ChartComponentBase chart = (ChartComponentBase)Type.GetType(name).GetConstructor(new Type[] { typeof(StockChart) })
                        .Invoke(new object[] { this });


                chart.TimeFormat = TimeFormat;
                chart.UseFloatPoint = UseFloatPoint;
                chart.IsSmall = small;
                chart.Set(items);
                charts.Add(chart);
                CalcSize();
                Invalidate();
                return chart;
            }
            catch (Exception) { }

            return null;
        }

        public ChartComponentBase ReplaceChart(ChartComponentBase chart, string name)
        {
            name = "TellaVio.Component." + name;
            ChartComponentBase result = null;

            int index = 0;
            // The panel is found by reference.
            foreach (ChartComponentBase c in charts)
            {
                if (chart == c)
                {
                    try
                    {
                        ChartComponentBase _chart = (ChartComponentBase)Type.GetType(name).GetConstructor(new Type[] { typeof(StockChart) })
                                .Invoke(new object[] { this });


                        _chart.TimeFormat = TimeFormat;
                        _chart.UseFloatPoint = UseFloatPoint;
                        _chart.IsSmall = small;
                        _chart.Set(items);
                        // Inserting first keeps the new panel at the old position. Remove then
                        // finds the old panel by reference one slot later.
                        charts.Insert(index, _chart);
                        charts.Remove(c);
                        c.Dispose(true);

                        result = chart;

                        // Leaving the loop right after the list changes avoids the exception List
                        // throws when enumeration continues after a change.
                        break;
                    }
                    catch (Exception)
                    {
                        break;
                    }
                }
                index++;
            }

            // Layout runs even when no panel matched. The result is the panel passed in, now
            // removed and disposed, or null.
            CalcSize();
            Invalidate();

            return result;
        }

        public ChartComponentBase RemoveChart(ChartComponentBase chart)
        {
            ChartComponentBase result = null;

            foreach (ChartComponentBase c in charts)
            {
                if (chart == c)
                {
                    // Disposed after removal; the break ends the loop before the changed list is
                    // enumerated again.
                    charts.Remove(c);
                    c.Dispose(true);

                    result = chart;
                    break;
                }
            }

            CalcSize();
            Invalidate();

            return result;
        }

        public string ConvDayOfWeek(DayOfWeek dow)
        {
            // A comma and space follow each name so it can be placed directly before a date; only
            // the seven defined values are named.
            if (dow == DayOfWeek.Sunday)
                return "Sun, ";
            else if (dow == DayOfWeek.Monday)
                return "Mon, ";
            else if (dow == DayOfWeek.Tuesday)
                return "Tue, ";
            else if (dow == DayOfWeek.Wednesday)
                return "Wed, ";
            else if (dow == DayOfWeek.Thursday)
                return "Thu, ";
            else if (dow == DayOfWeek.Friday)
                return "Fri, ";
            else if (dow == DayOfWeek.Saturday)
                return "Sat, ";

            return "";
        }

        public string ConvDate(string date)
        {
            // Rearranges an 8-character yyyyMMdd string into dd/MM/yyyy; null or any other length
            // is returned unchanged.
            if (date != null && date.Length == 8)
                return date.Substring(6, 2) + "/" + date.Substring(4, 2) + "/" + date.Substring(0, 4);
            else
                return date;
        }

        public string ConvTime(string date)
        {
            // Takes a 6-character HHmmss string and keeps only hours and minutes, so 143005
            // becomes 14:30.
            if (date != null && date.Length == 6)
                return date.Substring(0, 2) + ":" + date.Substring(2, 2);
            else
                return date;
        }

        public List<ChartComponentBase> get_charts()
        {
            // Returns the field itself, so callers share the control's live panel list.
            return charts;
        }
    }
}
