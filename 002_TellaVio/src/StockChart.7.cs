/*
 * Finishes an interactive chart drawing when the left mouse button is released. The pixel points
 * held in drawingPoint1 to drawingPoint3 become candle indices, plus values from
 * drawingChart.CalcValue where the shape needs them, and a new drawing item of the chosen kind is
 * built from them. When drawingMode is 0, the runtime type of drawingGrep picks the kind;
 * otherwise the numeric drawingMode does. Each finished item gets the pen and brush fields, is
 * linked to drawingChart through its parent field, and is passed to AddDrawing and then
 * AddDrawingStack. Afterwards the drawing state is cleared and the control repaints. Modes 13 to
 * 15 need several releases, counted in drawingStep, and modes 6 to 9 and 13 need a key from the
 * chart's object list, chosen in a dialog when more than one object is listed.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TellaVio.Dialog;
using TellaVio.Drawing;

namespace TellaVio
{
  public partial class StockChart : Control, ColorSettingDialogDelegate
  {
        /// <summary>
        /// Mouse-up handler that completes a pending drawing. It acts only when the left button is
        /// released while drawingChart is set. Every finishing path sets drawingChart back to null,
        /// so later releases fall through and do nothing until drawingChart is assigned again. When
        /// drawingChart is null, or the mode and drawingGrep match no branch, the method has no
        /// effect beyond the base call.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // The base call runs first, so MouseUp event subscribers are notified before any of
            // the drawing fields below are changed or cleared.
            base.OnMouseUp(e);

            // Right and middle button releases skip all of this, so the drawing fields, including
            // a partly collected multi-release shape, stay exactly as they were.
            if (e.Button == MouseButtons.Left)
            {
                // drawingChart is both the chart the new item is added to and the marker that a
                // drawing is in progress. Each branch reads CalcValue from it and sets it as the
                // item's parent before nulling it.
                if (drawingChart != null)//描画線描画
                {
                    // Mode 0 is the drag path. The shape is chosen by the runtime type of
                    // drawingGrep, and each branch builds a brand-new item of that type from the
                    // current drag points. drawingGrep itself is not added; it only supplies the
                    // type and, for key-based lines, the key.
                    if (drawingMode == 0)//ドラッグ中
                    {
                        // If drawingGrep is null in mode 0, no branch runs: drawingChart stays set
                        // and nothing is repainted. A later release can still finish the drawing
                        // once drawingGrep is assigned.
                        if (drawingGrep != null)//複数描画線（ドラッグ開始）
                        {
                            // The type tests run in order and the first match wins. A type
                            // deriving from an earlier one in this chain would be caught by the
                            // earlier branch; the shown code does not say whether any of these
                            // types derive from each other.
                            if (drawingGrep is SimpleLine)
                            {
                                // Converts each point's X pixel into a pixel distance measured
                                // leftward from the right edge of the candle area, which lies
                                // paddingRight + paddingFuture pixels inside the control's width.
                                // Example: width 800, paddingRight 60, paddingFuture 40 and X 650
                                // give 800 - 60 - 40 - 650 = 50. A point to the right of that edge
                                // gives a negative distance.
                                int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                                int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                                // Turns the pixel distance into an index. It divides by
                                // candleWidth and subtracts ChartScroll and CountFuture. Example:
                                // distance 50, candleWidth 8, ChartScroll 3, CountFuture 2 gives
                                // 50 / 8 = 6, then 6 - 3 - 2 = 1. C# integer division truncates
                                // toward zero, so -5 / 8 would give 0; the extra 1 subtracted for
                                // negative distances moves such points one step further, to 0 - 1
                                // = -1 before the offsets. candleWidth must not be 0 here.
                                int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                                int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                                // The two Y pixels go through drawingChart.CalcValue, so the item
                                // is built from what that chart returns for each vertical position
                                // rather than from raw pixels. Together with the X indices, this
                                // lets the item be placed relative to the chart's own axes.
                                SimpleLine line = new SimpleLine(drawingChart.CalcValue(drawingPoint1.Y),
                                    drawingChart.CalcValue(drawingPoint2.Y), i1, i2);
                                // Every branch sets Pen and Brush from the control's drawing
                                // fields before the item is added, so it already carries its
                                // styling when AddDrawing receives it.
                                line.Pen = penDrawing;
                                line.Brush = brushDrawing;
                                // The parent link ties the item to the chart it was drawn on; it
                                // is set before AddDrawing in every branch.
                                line.parent = drawingChart;
                                // The item is handed first to drawingChart.AddDrawing and then to
                                // AddDrawingStack. Every finishing branch in this method uses this
                                // same pair, in this order.
                                drawingChart.AddDrawing(line);
                                AddDrawingStack(line);
                                // Clearing drawingChart and drawingGrep ends the drag session, so
                                // the next left release does nothing until a new drawing is set
                                // up. copyTrendLine is also reset here and in the next four type
                                // branches.
                                drawingChart = null;
                                drawingGrep = null;
                                copyTrendLine = false;
                                // Invalidate only queues a repaint, so the new item appears on the
                                // next paint pass rather than during this handler.
                                Invalidate();
                            }
                            else if (drawingGrep is SimpleTriangle)
                            {
                                // Same pixel-to-index conversion as the SimpleLine branch, applied
                                // to the two drag points.
                                int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                                int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                                int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                                int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                                // Built from two CalcValue results and two indices, in the same
                                // argument order as SimpleLine: first value, second value, first
                                // index, second index.
                                SimpleTriangle item = new SimpleTriangle(drawingChart.CalcValue(drawingPoint1.Y),
                                    drawingChart.CalcValue(drawingPoint2.Y), i1, i2);
                                item.Pen = penDrawing;
                                item.Brush = brushDrawing;
                                item.parent = drawingChart;
                                drawingChart.AddDrawing(item);
                                AddDrawingStack(item);
                                drawingChart = null;
                                drawingGrep = null;
                                copyTrendLine = false;
                                Invalidate();
                            }
                            else if (drawingGrep is SimpleRectangle)
                            {
                                // Same two-point conversion; only the constructed type differs
                                // from the branches above.
                                int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                                int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                                int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                                int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                                SimpleRectangle item = new SimpleRectangle(drawingChart.CalcValue(drawingPoint1.Y),
                                    drawingChart.CalcValue(drawingPoint2.Y), i1, i2);
                                item.Pen = penDrawing;
                                item.Brush = brushDrawing;
                                item.parent = drawingChart;
                                drawingChart.AddDrawing(item);
                                AddDrawingStack(item);
                                drawingChart = null;
                                drawingGrep = null;
                                copyTrendLine = false;
                                Invalidate();
                            }
                            else if (drawingGrep is SimpleCircle)
                            {
                                // Same two-point conversion again, this time for SimpleCircle.
                                int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                                int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                                int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                                int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                                SimpleCircle item = new SimpleCircle(drawingChart.CalcValue(drawingPoint1.Y),
                                    drawingChart.CalcValue(drawingPoint2.Y), i1, i2);
                                item.Pen = penDrawing;
                                item.Brush = brushDrawing;
                                item.parent = drawingChart;
                                drawingChart.AddDrawing(item);
                                AddDrawingStack(item);
                                drawingChart = null;
                                drawingGrep = null;
                                copyTrendLine = false;
                                Invalidate();
                            }
                            else if (drawingGrep is TrendLine)
                            {
                                // Same two-point conversion. This TrendLine branch is the last in
                                // the drag chain that sets copyTrendLine back to false; the
                                // Fibonacci and later branches leave that field as it is.
                                int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                                int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                                int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                                int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                                TrendLine line = new TrendLine(drawingChart.CalcValue(drawingPoint1.Y),
                                    drawingChart.CalcValue(drawingPoint2.Y), i1, i2);
                                line.Pen = penDrawing;
                                line.Brush = brushDrawing;
                                line.parent = drawingChart;
                                drawingChart.AddDrawing(line);
                                AddDrawingStack(line);
                                drawingChart = null;
                                drawingGrep = null;
                                copyTrendLine = false;
                                Invalidate();
                            }
                            else if (drawingGrep is FibonacciArc)
                            {
                                // Same two-point conversion for FibonacciArc; the item gets both
                                // CalcValue results and both indices.
                                int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                                int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                                int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                                int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                                FibonacciArc line = new FibonacciArc(drawingChart.CalcValue(drawingPoint1.Y),
                                    drawingChart.CalcValue(drawingPoint2.Y), i1, i2);
                                line.Pen = penDrawing;
                                line.Brush = brushDrawing;
                                line.parent = drawingChart;
                                drawingChart.AddDrawing(line);
                                AddDrawingStack(line);
                                // Here only drawingChart and drawingGrep are cleared;
                                // copyTrendLine keeps whatever value it had.
                                drawingChart = null;
                                drawingGrep = null;
                                Invalidate();
                            }
                            else if (drawingGrep is FibonacciFan)
                            {
                                // Same two-point conversion and construction pattern as
                                // FibonacciArc, building a FibonacciFan.
                                int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                                int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                                int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                                int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                                FibonacciFan line = new FibonacciFan(drawingChart.CalcValue(drawingPoint1.Y),
                                    drawingChart.CalcValue(drawingPoint2.Y), i1, i2);
                                line.Pen = penDrawing;
                                line.Brush = brushDrawing;
                                line.parent = drawingChart;
                                drawingChart.AddDrawing(line);
                                AddDrawingStack(line);
                                drawingChart = null;
                                drawingGrep = null;
                                Invalidate();
                            }
                            else if (drawingGrep is FibonacciRetracements)
                            {
                                // Same two-point conversion and construction pattern, building a
                                // FibonacciRetracements item.
                                int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                                int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                                int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                                int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                                FibonacciRetracements line = new FibonacciRetracements(drawingChart.CalcValue(drawingPoint1.Y),
                                    drawingChart.CalcValue(drawingPoint2.Y), i1, i2);
                                line.Pen = penDrawing;
                                line.Brush = brushDrawing;
                                line.parent = drawingChart;
                                drawingChart.AddDrawing(line);
                                AddDrawingStack(line);
                                drawingChart = null;
                                drawingGrep = null;
                                Invalidate();
                            }
                            else if (drawingGrep is FibonacciTimeZone)
                            {
                                // FibonacciTimeZone uses only drawingPoint1's X. No Y value is
                                // taken, and the single index is computed inline with the same
                                // formula as the other branches.
                                int x = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;

                                FibonacciTimeZone line = new FibonacciTimeZone(
                                    x / candleWidth - ChartScroll - CountFuture - (x < 0 ? 1 : 0));
                                line.Pen = penDrawing;
                                line.Brush = brushDrawing;
                                line.parent = drawingChart;
                                drawingChart.AddDrawing(line);
                                AddDrawingStack(line);
                                drawingChart = null;
                                drawingGrep = null;
                                Invalidate();
                            }
                            else if (drawingGrep is TrizoneLine)
                            {
                                // The two points supply only indices for this line type. No
                                // CalcValue is called for it.
                                int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                                int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                                int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                                int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                                // The key is copied from the drawingGrep being dragged, so the new
                                // line is built with the same key as that item. In the
                                // numbered-mode path below, the key comes from the chart's object
                                // list instead.
                                TrizoneLine line = new TrizoneLine(i1, i2,
                                    ((TrizoneLine)drawingGrep).Key);
                                line.Pen = penDrawing;
                                line.Brush = brushDrawing;
                                line.parent = drawingChart;
                                drawingChart.AddDrawing(line);
                                AddDrawingStack(line);
                                drawingChart = null;
                                drawingGrep = null;
                                Invalidate();
                            }
                            else if (drawingGrep is QuadrantLine)
                            {
                                // Same index-only construction as TrizoneLine, with the key taken
                                // from the dragged QuadrantLine.
                                int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                                int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                                int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                                int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                                QuadrantLine line = new QuadrantLine(i1, i2,
                                    ((QuadrantLine)drawingGrep).Key);
                                line.Pen = penDrawing;
                                line.Brush = brushDrawing;
                                line.parent = drawingChart;
                                drawingChart.AddDrawing(line);
                                AddDrawingStack(line);
                                drawingChart = null;
                                drawingGrep = null;
                                Invalidate();
                            }
                            else if (drawingGrep is RegressionLine)
                            {
                                // Index-only construction with the key taken from the dragged
                                // RegressionLine.
                                int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                                int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                                int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                                int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                                RegressionLine line = new RegressionLine(i1, i2,
                                    ((RegressionLine)drawingGrep).Key);
                                line.Pen = penDrawing;
                                line.Brush = brushDrawing;
                                line.parent = drawingChart;
                                drawingChart.AddDrawing(line);
                                AddDrawingStack(line);
                                drawingChart = null;
                                drawingGrep = null;
                                Invalidate();
                            }
                            else if (drawingGrep is RegressionChannel)
                            {
                                // Index-only construction with the key taken from the dragged
                                // RegressionChannel.
                                int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                                int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                                int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                                int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                                RegressionChannel line = new RegressionChannel(i1, i2,
                                    ((RegressionChannel)drawingGrep).Key);
                                line.Pen = penDrawing;
                                line.Brush = brushDrawing;
                                line.parent = drawingChart;
                                drawingChart.AddDrawing(line);
                                AddDrawingStack(line);
                                drawingChart = null;
                                drawingGrep = null;
                                Invalidate();
                            }
                            else if (drawingGrep is SupportResistance)
                            {
                                // SupportResistance takes two CalcValue results and two indices,
                                // like the simple shapes.
                                int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                                int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                                int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                                int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                                SupportResistance line = new SupportResistance(
                                    drawingChart.CalcValue(drawingPoint1.Y),
                                    drawingChart.CalcValue(drawingPoint2.Y), i1, i2);
                                line.Pen = penDrawing;
                                line.Brush = brushDrawing;
                                line.parent = drawingChart;
                                drawingChart.AddDrawing(line);
                                AddDrawingStack(line);
                                drawingChart = null;
                                drawingGrep = null;
                                Invalidate();
                            }
                            else if (drawingGrep is StandardCycle)
                            {
                                // StandardCycle is built from the two indices alone; the Y
                                // positions of the drag points are not used.
                                int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                                int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                                int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                                int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                                StandardCycle line = new StandardCycle(i1, i2);
                                line.Pen = penDrawing;
                                line.Brush = brushDrawing;
                                line.parent = drawingChart;
                                drawingChart.AddDrawing(line);
                                AddDrawingStack(line);
                                drawingChart = null;
                                drawingGrep = null;
                                Invalidate();
                            }
                            else if (drawingGrep is GannAngle)
                            {
                                // GannAngle needs a single anchor: one index from drawingPoint1's
                                // X and one CalcValue from its Y.
                                int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                                int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);

                                GannAngle line = new GannAngle(drawingChart.CalcValue(drawingPoint1.Y), i1);
                                line.Pen = penDrawing;
                                line.Brush = brushDrawing;
                                line.parent = drawingChart;
                                drawingChart.AddDrawing(line);
                                AddDrawingStack(line);
                                drawingChart = null;
                                drawingGrep = null;
                                Invalidate();
                            }
                            else if (drawingGrep is FixedPercentage)
                            {
                                // In this branch no new item is built or added. The dragged
                                // FixedPercentage is cast, its GetStatus result is shown in a
                                // modal FixedPercentageDialog, and the dialog is disposed once it
                                // closes. After that the drag state is cleared as in the other
                                // branches.
                                FixedPercentage line = (FixedPercentage)drawingGrep;
                                FixedPercentageDialog dlg = new FixedPercentageDialog();
                                dlg.Status = line.GetStatus();
                                // ShowDialog blocks until the user closes the dialog, so the state
                                // clearing below runs only afterwards.
                                dlg.ShowDialog();
                                dlg.Dispose();

                                drawingChart = null;
                                drawingGrep = null;
                                Invalidate();
                            }
                            else if (drawingGrep is AndrewsPitchfork)
                            {
                                // AndrewsPitchfork uses all three collected points: three X
                                // positions become three indices with the usual formula.
                                int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                                int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                                int x3 = Size.Width - paddingRight - paddingFuture - drawingPoint3.X;
                                int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                                int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);
                                int i3 = x3 / candleWidth - ChartScroll - CountFuture - (x3 < 0 ? 1 : 0);

                                // The constructor takes the three CalcValue results first and then
                                // the three indices, in point order 1, 2, 3.
                                AndrewsPitchfork line = new AndrewsPitchfork(
                                    drawingChart.CalcValue(drawingPoint1.Y),
                                    drawingChart.CalcValue(drawingPoint2.Y),
                                    drawingChart.CalcValue(drawingPoint3.Y), i1, i2, i3);
                                line.Pen = penDrawing;
                                line.Brush = brushDrawing;
                                line.parent = drawingChart;
                                drawingChart.AddDrawing(line);
                                AddDrawingStack(line);
                                drawingChart = null;
                                drawingGrep = null;
                                Invalidate();
                            }
                            else if (drawingGrep is ElliotWave)
                            {
                                // ElliotWave also uses all three points, converted the same way as
                                // AndrewsPitchfork.
                                int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                                int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                                int x3 = Size.Width - paddingRight - paddingFuture - drawingPoint3.X;
                                int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                                int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);
                                int i3 = x3 / candleWidth - ChartScroll - CountFuture - (x3 < 0 ? 1 : 0);

                                ElliotWave line = new ElliotWave(drawingChart.CalcValue(drawingPoint1.Y),
                                    drawingChart.CalcValue(drawingPoint2.Y),
                                    drawingChart.CalcValue(drawingPoint3.Y), i1, i2, i3);
                                line.Pen = penDrawing;
                                // Unlike most shapes, ElliotWave is filled with brushRedDrawing
                                // and gets a separate TextBrush and the centerFormat StringFormat.
                                // FixedPercentage in mode 13 is styled the same way.
                                line.Brush = brushRedDrawing;
                                line.TextBrush = brushWhiteDrawing;
                                line.StringFormat = centerFormat;
                                line.parent = drawingChart;
                                drawingChart.AddDrawing(line);
                                AddDrawingStack(line);
                                drawingChart = null;
                                drawingGrep = null;
                                Invalidate();
                            }
                            else if (drawingGrep is CrossLine)
                            {
                                // CrossLine is anchored at drawingPoint1 only: one CalcValue from
                                // its Y and one inline index from its X.
                                int x = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;

                                CrossLine line = new CrossLine(drawingChart.CalcValue(drawingPoint1.Y),
                                    x / candleWidth - ChartScroll - CountFuture - (x < 0 ? 1 : 0));
                                line.Pen = penDrawing;
                                line.Brush = brushDrawing;
                                line.parent = drawingChart;
                                drawingChart.AddDrawing(line);
                                AddDrawingStack(line);
                                drawingChart = null;
                                drawingGrep = null;
                                Invalidate();
                            }
                        }
                    }
                    else//ドラッグ開始
                    {
                        // Numbered modes, reached when drawingMode is not 0. Each finishing branch
                        // sets drawingMode back to 0 and clears drawingChart; drawingGrep is left
                        // untouched in this path. Modes 17 to 20 and 1 to 12 finish on the first
                        // qualifying release. Any mode number not listed here leaves all state as
                        // it is.
                        if (drawingMode == 17)//シンブル線
                        {
                            int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                            int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                            int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                            int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                            // Mode 17 builds the same SimpleLine as the drag path, from the same
                            // two-point conversion.
                            SimpleLine line = new SimpleLine(drawingChart.CalcValue(drawingPoint1.Y),
                                drawingChart.CalcValue(drawingPoint2.Y), i1, i2);
                            line.Pen = penDrawing;
                            line.Brush = brushDrawing;
                            line.parent = drawingChart;
                            drawingChart.AddDrawing(line);
                            AddDrawingStack(line);
                            drawingChart = null;
                            // Resetting drawingMode makes the chosen tool one-shot; a new mode has
                            // to be selected before the next drawing.
                            drawingMode = 0;
                            Invalidate();
                        }
                        else if (drawingMode == 18)//コンブル三角
                        {
                            // Mode 18 mirrors the SimpleTriangle drag branch and ends with the
                            // same mode reset.
                            int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                            int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                            int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                            int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                            SimpleTriangle item = new SimpleTriangle(drawingChart.CalcValue(drawingPoint1.Y),
                                drawingChart.CalcValue(drawingPoint2.Y), i1, i2);
                            item.Pen = penDrawing;
                            item.Brush = brushDrawing;
                            item.parent = drawingChart;
                            drawingChart.AddDrawing(item);
                            AddDrawingStack(item);
                            drawingChart = null;
                            drawingMode = 0;
                            Invalidate();
                        }
                        else if (drawingMode == 19)//コンブル矩形
                        {
                            // Mode 19 mirrors the SimpleRectangle drag branch.
                            int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                            int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                            int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                            int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                            SimpleRectangle item = new SimpleRectangle(drawingChart.CalcValue(drawingPoint1.Y),
                                drawingChart.CalcValue(drawingPoint2.Y), i1, i2);
                            item.Pen = penDrawing;
                            item.Brush = brushDrawing;
                            item.parent = drawingChart;
                            drawingChart.AddDrawing(item);
                            AddDrawingStack(item);
                            drawingChart = null;
                            drawingMode = 0;
                            Invalidate();
                        }
                        else if (drawingMode == 20)//コンブル円
                        {
                            // Mode 20 mirrors the SimpleCircle drag branch.
                            int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                            int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                            int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                            int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                            SimpleCircle item = new SimpleCircle(drawingChart.CalcValue(drawingPoint1.Y),
                                drawingChart.CalcValue(drawingPoint2.Y), i1, i2);
                            item.Pen = penDrawing;
                            item.Brush = brushDrawing;
                            item.parent = drawingChart;
                            drawingChart.AddDrawing(item);
                            AddDrawingStack(item);
                            drawingChart = null;
                            drawingMode = 0;
                            Invalidate();
                        }
                        else if (drawingMode == 1)//個別トレンドライン
                        {
                            // Mode 1 mirrors the TrendLine drag branch. Unlike that branch, it
                            // does not touch copyTrendLine.
                            int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                            int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                            int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                            int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                            TrendLine line = new TrendLine(drawingChart.CalcValue(drawingPoint1.Y),
                                drawingChart.CalcValue(drawingPoint2.Y), i1, i2);
                            line.Pen = penDrawing;
                            line.Brush = brushDrawing;
                            line.parent = drawingChart;
                            drawingChart.AddDrawing(line);
                            AddDrawingStack(line);
                            drawingChart = null;
                            drawingMode = 0;
                            Invalidate();
                        }
                        else if (drawingMode == 2)//個別フィ円弧
                        {
                            // Mode 2 mirrors the FibonacciArc drag branch.
                            int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                            int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                            int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                            int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                            FibonacciArc line = new FibonacciArc(drawingChart.CalcValue(drawingPoint1.Y),
                                drawingChart.CalcValue(drawingPoint2.Y), i1, i2);
                            line.Pen = penDrawing;
                            line.Brush = brushDrawing;
                            line.parent = drawingChart;
                            drawingChart.AddDrawing(line);
                            AddDrawingStack(line);
                            drawingChart = null;
                            drawingMode = 0;
                            Invalidate();
                        }
                        else if (drawingMode == 3)//個別フィファン
                        {
                            // Mode 3 mirrors the FibonacciFan drag branch.
                            int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                            int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                            int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                            int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                            FibonacciFan line = new FibonacciFan(drawingChart.CalcValue(drawingPoint1.Y),
                                drawingChart.CalcValue(drawingPoint2.Y), i1, i2);
                            line.Pen = penDrawing;
                            line.Brush = brushDrawing;
                            line.parent = drawingChart;
                            drawingChart.AddDrawing(line);
                            AddDrawingStack(line);
                            drawingChart = null;
                            drawingMode = 0;
                            Invalidate();
                        }
                        else if (drawingMode == 4)//個別フィボラッチ
                        {
                            // Mode 4 mirrors the FibonacciRetracements drag branch.
                            int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                            int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                            int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                            int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                            FibonacciRetracements line = new FibonacciRetracements(
                                drawingChart.CalcValue(drawingPoint1.Y),
                                drawingChart.CalcValue(drawingPoint2.Y), i1, i2);
                            line.Pen = penDrawing;
                            line.Brush = brushDrawing;
                            line.parent = drawingChart;
                            drawingChart.AddDrawing(line);
                            AddDrawingStack(line);
                            drawingChart = null;
                            drawingMode = 0;
                            Invalidate();
                        }
                        else if (drawingMode == 5)//個別フィ時系列
                        {
                            // Mode 5 needs only drawingPoint1's X; drawingPoint2 is not read.
                            int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;

                            FibonacciTimeZone line = new FibonacciTimeZone(
                                x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0));
                            line.Pen = penDrawing;
                            line.Brush = brushDrawing;
                            line.parent = drawingChart;
                            drawingChart.AddDrawing(line);
                            AddDrawingStack(line);
                            drawingChart = null;
                            drawingMode = 0;
                            Invalidate();
                        }
                        else if (drawingMode == 6)//個別トラ
                        {
                            // Mode 6 computes the indices before asking for a key, so the dialog
                            // below does not change where the line is placed.
                            int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                            int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                            int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                            int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                            // GetObjects returns a JArray of the chart's objects, and each entry
                            // is expected to carry a "key" property. How many entries there are
                            // decides how the key is chosen.
                            JArray data = drawingChart.GetObjects();
                            // With more than one object, the user picks one in
                            // DrawingSelectObjectDialog. The line is added only if the dialog
                            // returns OK and SelectedItem is not null; a cancel or an empty
                            // selection adds nothing but still ends the drawing below.
                            if (data.Count > 1)
                            {
                                DrawingSelectObjectDialog dlg = new DrawingSelectObjectDialog();
                                dlg.SetObjects(data);
                                if (dlg.ShowDialog() == DialogResult.OK && dlg.SelectedItem != null)
                                {
                                    TrizoneLine line = new TrizoneLine(i1, i2,
                                    dlg.SelectedItem.Key);
                                    line.Pen = penDrawing;
                                    line.Brush = brushDrawing;
                                    line.parent = drawingChart;
                                    drawingChart.AddDrawing(line);
                                    AddDrawingStack(line);
                                }
                                // The selection dialog is disposed whether or not a line was
                                // added.
                                dlg.Dispose();
                            }
                            else if (data.Count == 1)
                            {
                                TrizoneLine line = new TrizoneLine(i1, i2,
                                    (string)data[0]["key"]);
                                line.Pen = penDrawing;
                                line.Brush = brushDrawing;
                                line.parent = drawingChart;
                                drawingChart.AddDrawing(line);
                                AddDrawingStack(line);
                            }

                            // This reset runs in all three cases, including a cancelled dialog or
                            // an empty object list, so the tool always ends after one release.
                            drawingChart = null;
                            drawingMode = 0;
                            Invalidate();
                        }
                        else if (drawingMode == 7)//個別クア
                        {
                            // Mode 7 follows the same key-selection steps as mode 6, building a
                            // QuadrantLine from the two indices and the chosen key.
                            int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                            int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                            int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                            int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                            JArray data = drawingChart.GetObjects();
                            if (data.Count > 1)
                            {
                                DrawingSelectObjectDialog dlg = new DrawingSelectObjectDialog();
                                dlg.SetObjects(data);
                                if (dlg.ShowDialog() == DialogResult.OK && dlg.SelectedItem != null)
                                {
                                    QuadrantLine line = new QuadrantLine(i1, i2,
                                    dlg.SelectedItem.Key);
                                    line.Pen = penDrawing;
                                    line.Brush = brushDrawing;
                                    line.parent = drawingChart;
                                    drawingChart.AddDrawing(line);
                                    AddDrawingStack(line);
                                }
                                dlg.Dispose();
                            }
                            else if (data.Count == 1)
                            {
                                QuadrantLine line = new QuadrantLine(i1, i2,
                                    (string)data[0]["key"]);
                                line.Pen = penDrawing;
                                line.Brush = brushDrawing;
                                line.parent = drawingChart;
                                drawingChart.AddDrawing(line);
                                AddDrawingStack(line);
                            }

                            drawingChart = null;
                            drawingMode = 0;
                            Invalidate();
                        }
                        else if (drawingMode == 8)
                        {
                            // Mode 8 follows the mode 6 steps for RegressionLine: indices first,
                            // then a key from the object list or the selection dialog.
                            int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                            int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                            int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                            int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                            JArray data = drawingChart.GetObjects();
                            if (data.Count > 1)
                            {
                                DrawingSelectObjectDialog dlg = new DrawingSelectObjectDialog();
                                dlg.SetObjects(data);
                                if (dlg.ShowDialog() == DialogResult.OK && dlg.SelectedItem != null)
                                {
                                    RegressionLine line = new RegressionLine(i1, i2,
                                    dlg.SelectedItem.Key);
                                    line.Pen = penDrawing;
                                    line.Brush = brushDrawing;
                                    line.parent = drawingChart;
                                    drawingChart.AddDrawing(line);
                                    AddDrawingStack(line);
                                }
                                dlg.Dispose();
                            }
                            else if (data.Count == 1)
                            {
                                RegressionLine line = new RegressionLine(i1, i2,
                                    (string)data[0]["key"]);
                                line.Pen = penDrawing;
                                line.Brush = brushDrawing;
                                line.parent = drawingChart;
                                drawingChart.AddDrawing(line);
                                AddDrawingStack(line);
                            }

                            drawingChart = null;
                            drawingMode = 0;
                            Invalidate();
                        }
                        else if (drawingMode == 9)
                        {
                            // Mode 9 follows the same steps for RegressionChannel.
                            int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                            int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                            int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                            int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                            JArray data = drawingChart.GetObjects();
                            if (data.Count > 1)
                            {
                                DrawingSelectObjectDialog dlg = new DrawingSelectObjectDialog();
                                dlg.SetObjects(data);
                                if (dlg.ShowDialog() == DialogResult.OK && dlg.SelectedItem != null)
                                {
                                    RegressionChannel line = new RegressionChannel(i1, i2,
                                    dlg.SelectedItem.Key);
                                    line.Pen = penDrawing;
                                    line.Brush = brushDrawing;
                                    line.parent = drawingChart;
                                    drawingChart.AddDrawing(line);
                                    AddDrawingStack(line);
                                }
                                dlg.Dispose();
                            }
                            else if (data.Count == 1)
                            {
                                RegressionChannel line = new RegressionChannel(i1, i2,
                                    (string)data[0]["key"]);
                                line.Pen = penDrawing;
                                line.Brush = brushDrawing;
                                line.parent = drawingChart;
                                drawingChart.AddDrawing(line);
                                AddDrawingStack(line);
                            }

                            drawingChart = null;
                            drawingMode = 0;
                            Invalidate();
                        }
                        else if (drawingMode == 10)//個別抵抗サポート
                        {
                            // Mode 10 mirrors the SupportResistance drag branch: two values and
                            // two indices.
                            int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                            int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                            int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                            int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                            SupportResistance line = new SupportResistance(drawingChart.CalcValue(drawingPoint1.Y),
                                drawingChart.CalcValue(drawingPoint2.Y), i1, i2);
                            line.Pen = penDrawing;
                            line.Brush = brushDrawing;
                            line.parent = drawingChart;
                            drawingChart.AddDrawing(line);
                            AddDrawingStack(line);
                            drawingChart = null;
                            drawingMode = 0;
                            Invalidate();
                        }
                        else if (drawingMode == 11)//個別Gサイクル
                        {
                            // Mode 11 builds a StandardCycle from the two indices only.
                            int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                            int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                            int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                            int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);

                            StandardCycle line = new StandardCycle(i1, i2);
                            line.Pen = penDrawing;
                            line.Brush = brushDrawing;
                            line.parent = drawingChart;
                            drawingChart.AddDrawing(line);
                            AddDrawingStack(line);
                            drawingChart = null;
                            drawingMode = 0;
                            Invalidate();
                        }
                        else if (drawingMode == 12)//個別ガン
                        {
                            // Mode 12 mirrors the GannAngle drag branch, using only drawingPoint1.
                            int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                            int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);

                            GannAngle line = new GannAngle(drawingChart.CalcValue(drawingPoint1.Y), i1);
                            line.Pen = penDrawing;
                            line.Brush = brushDrawing;
                            line.parent = drawingChart;
                            drawingChart.AddDrawing(line);
                            AddDrawingStack(line);
                            drawingChart = null;
                            drawingMode = 0;
                            Invalidate();
                        }
                        else if (drawingMode == 13)//個別３バーフィ
                        {
                            // drawingStep counts releases in this mode. Releases before the
                            // threshold only repaint, and the three points are read only once the
                            // count reaches 6.
                            drawingStep++;

                            // At 6 the shape is finalised. Using >= also catches a count that has
                            // gone past 6.
                            if (drawingStep >= 6)
                            {
                                int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                                int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                                int x3 = Size.Width - paddingRight - paddingFuture - drawingPoint3.X;
                                int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                                int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);
                                int i3 = x3 / candleWidth - ChartScroll - CountFuture - (x3 < 0 ? 1 : 0);

                                // Three-point FixedPercentage is created only when i1 is 0 or
                                // greater and i2 and i3 are both greater than 0. For example,
                                // indices 0, 4, 9 pass, but 0, 0, 9 fail. A failing set falls to
                                // the reset below, and nothing is added.
                                if (i1 >= 0 && i2 > 0 && i3 > 0)
                                {
                                    // The key comes from the chart's object list, in the same way
                                    // as modes 6 to 9.
                                    JArray data = drawingChart.GetObjects();
                                    if (data.Count > 1)
                                    {
                                        DrawingSelectObjectDialog selectDlg = new DrawingSelectObjectDialog();
                                        selectDlg.SetObjects(data);
                                        if (selectDlg.ShowDialog() == DialogResult.OK && selectDlg.SelectedItem != null)
                                        {
                                            // Built from the three indices and the chosen key. Y
                                            // values are not used, and the item is styled like
                                            // ElliotWave.
                                            FixedPercentage line = new FixedPercentage(i1, i2, i3, selectDlg.SelectedItem.Key);
                                            line.Pen = penDrawing;
                                            line.Brush = brushRedDrawing;
                                            line.TextBrush = brushWhiteDrawing;
                                            line.StringFormat = centerFormat;
                                            line.parent = drawingChart;
                                            drawingChart.AddDrawing(line);
                                            AddDrawingStack(line);

                                            // The drawing state is cleared and a repaint queued
                                            // before the modal dialog opens. The dialog's message
                                            // loop can then repaint the chart with the new item
                                            // while the dialog is shown, and the mode is already
                                            // finished if the dialog is closed.
                                            drawingStep = 0;
                                            drawingChart = null;
                                            drawingMode = 0;
                                            Invalidate();

                                            // The new item's GetStatus result is shown in
                                            // FixedPercentageDialog. The dialog's outcome is not
                                            // read afterwards.
                                            FixedPercentageDialog dlg = new FixedPercentageDialog();
                                            dlg.Status = line.GetStatus();
                                            dlg.ShowDialog();
                                            dlg.Dispose();
                                            // selectDlg stays alive until the second dialog closes
                                            // and is disposed last.
                                            selectDlg.Dispose();
                                            // Returning here skips the shared reset and repaint at
                                            // the end of this mode, since both have already been
                                            // done above.
                                            return;
                                        }
                                        // Reached when the selection dialog is cancelled or
                                        // returns no item. The dialog is disposed, and the reset
                                        // below ends the mode without adding anything.
                                        selectDlg.Dispose();
                                    }
                                    else if (data.Count == 1)
                                    {
                                        // With exactly one object, its key is used without a
                                        // selection dialog. The same styling, reset and status
                                        // dialog follow as in the multi-object case.
                                        FixedPercentage line = new FixedPercentage(i1, i2, i3, (string)data[0]["key"]);
                                        line.Pen = penDrawing;
                                        line.Brush = brushRedDrawing;
                                        line.TextBrush = brushWhiteDrawing;
                                        line.StringFormat = centerFormat;
                                        line.parent = drawingChart;
                                        drawingChart.AddDrawing(line);
                                        AddDrawingStack(line);

                                        drawingStep = 0;
                                        drawingChart = null;
                                        drawingMode = 0;
                                        Invalidate();

                                        FixedPercentageDialog dlg = new FixedPercentageDialog();
                                        dlg.Status = line.GetStatus();
                                        dlg.ShowDialog();
                                        dlg.Dispose();
                                        // Early return, for the same reason as in the multi-object
                                        // case.
                                        return;
                                    }
                                }

                                // Reached when the index check fails, the object list is empty, or
                                // the selection was cancelled. The mode ends and drawingStep is
                                // set back to 0, but no item is added.
                                drawingStep = 0;
                                drawingChart = null;
                                drawingMode = 0;
                            }
                            // This runs on every release in mode 13 that does not return early,
                            // including those below the threshold, so intermediate points are
                            // shown as they are collected.
                            Invalidate();
                        }
                        else if (drawingMode == 14)//個別アフォ
                        {
                            // Mode 14 uses the same release count and threshold as mode 13, but
                            // with no index check and no object key. On finishing it clears
                            // drawingChart and drawingMode, while drawingStep keeps its count in
                            // this branch.
                            drawingStep++;

                            if (drawingStep >= 6)
                            {
                                int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                                int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                                int x3 = Size.Width - paddingRight - paddingFuture - drawingPoint3.X;
                                int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                                int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);
                                int i3 = x3 / candleWidth - ChartScroll - CountFuture - (x3 < 0 ? 1 : 0);

                                // Built exactly as in the AndrewsPitchfork drag branch, from three
                                // CalcValue results and three indices.
                                AndrewsPitchfork line = new AndrewsPitchfork(
                                    drawingChart.CalcValue(drawingPoint1.Y),
                                    drawingChart.CalcValue(drawingPoint2.Y),
                                    drawingChart.CalcValue(drawingPoint3.Y), i1, i2, i3);
                                line.Pen = penDrawing;
                                line.Brush = brushDrawing;
                                line.parent = drawingChart;
                                drawingChart.AddDrawing(line);
                                AddDrawingStack(line);

                                drawingChart = null;
                                drawingMode = 0;
                            }
                            // Repaints on every release in this mode, finished or not.
                            Invalidate();
                        }
                        else if (drawingMode == 15)//個別エリト
                        {
                            // Mode 15 counts releases like modes 13 and 14 and builds the
                            // ElliotWave only at the sixth.
                            drawingStep++;

                            if (drawingStep >= 6)
                            {
                                int x1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
                                int x2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;
                                int x3 = Size.Width - paddingRight - paddingFuture - drawingPoint3.X;
                                int i1 = x1 / candleWidth - ChartScroll - CountFuture - (x1 < 0 ? 1 : 0);
                                int i2 = x2 / candleWidth - ChartScroll - CountFuture - (x2 < 0 ? 1 : 0);
                                int i3 = x3 / candleWidth - ChartScroll - CountFuture - (x3 < 0 ? 1 : 0);

                                ElliotWave item = new ElliotWave(drawingChart.CalcValue(drawingPoint1.Y),
                                    drawingChart.CalcValue(drawingPoint2.Y),
                                    drawingChart.CalcValue(drawingPoint3.Y), i1, i2, i3);
                                item.Pen = penDrawing;
                                // Styled like the ElliotWave drag branch: red fill, white text
                                // brush and centered StringFormat.
                                item.Brush = brushRedDrawing;
                                item.TextBrush = brushWhiteDrawing;
                                item.StringFormat = centerFormat;
                                item.parent = drawingChart;
                                drawingChart.AddDrawing(item);
                                AddDrawingStack(item);

                                drawingChart = null;
                                drawingMode = 0;
                            }
                            // Repaints on every release in this mode, including the intermediate
                            // ones.
                            Invalidate();
                        }
                        else if (drawingMode == 16)//個別クロス
                        {
                            // Mode 16 finishes on a single release, anchoring a CrossLine at
                            // drawingPoint1's value and index.
                            int x = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;

                            CrossLine line = new CrossLine(drawingChart.CalcValue(drawingPoint1.Y),
                                x / candleWidth - ChartScroll - CountFuture - (x < 0 ? 1 : 0));
                            line.Pen = penDrawing;
                            line.Brush = brushDrawing;
                            line.parent = drawingChart;
                            drawingChart.AddDrawing(line);
                            AddDrawingStack(line);
                            drawingChart = null;
                            drawingMode = 0;
                            Invalidate();
                        }
                    }

                }
            }
        }
    }
}
