/*
 * Handles left-button presses and the pointer leaving a chart control made of vertically stacked
 * panes held in charts. A press inside the horizontal plot area does one of two things. With a
 * drawing tool active, it starts or advances placing a shape, snapping X to a candle. With no tool
 * active, it hit-tests the existing drawings in the pane under the cursor and loads the one found
 * into the shared editing fields. The fields drawingChart, drawingPoint1 to drawingPoint3,
 * drawingStep, drawingGrep and drawingGrepPoint carry this state between presses. Every left press
 * ends with a repaint.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Newtonsoft.Json;
using TellaVio.Entity;
using TellaVio.Dialog;
using TellaVio.Component;
using TellaVio.Drawing;

namespace TellaVio
{
    public partial class StockChart : Control,
        ColorSettingDialogDelegate
    {
        /// <summary>
        /// Only the left button changes state. Any other button only reaches the base handler.
        /// Points written here are in control coordinates, so pane-relative values from drawings
        /// are shifted by the pane's Location.Y.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Runs the base handler first, so MouseDown subscribers are raised before the drawing
            // state changes.
            base.OnMouseDown(e);

            if (e.Button == MouseButtons.Left)
            {
                // The accepted X range is paddingLeft inclusive to Width minus paddingRight
                // exclusive. A press in either side margin changes no drawing state but still
                // causes the repaint below.
                if (e.X >= paddingLeft && e.X < Size.Width - paddingRight)
                {
                    // drawingMode holds a DrawingType cast to int. NONE selects the pick-and-edit
                    // path in the else branch.
                    if (drawingMode != (int)DrawingType.NONE)
                    {
                        // eventChart is the first pane whose vertical span, Location.Y inclusive
                        // to Location.Y plus Height exclusive, contains the press. It stays null
                        // when Y falls in no pane, and that null is stored as drawingChart for the
                        // two-point tools below.
                        ChartComponentBase eventChart = null;
                        foreach (ChartComponentBase chart in charts)
                        {
                            if (e.Y >= chart.Location.Y && e.Y < chart.Location.Y + chart.Size.Height)
                            {
                                eventChart = chart;
                                break;
                            }
                        }

                        // Two-point tools place both points on the same snapped spot. The shape
                        // therefore starts with zero size, and its second point is what differs
                        // once placement goes on after this press.
                        if (drawingMode == (int)DrawingType.SIMPLELINE ||
                            drawingMode == (int)DrawingType.SIMPLETRIANGLE ||
                            drawingMode == (int)DrawingType.SIMPLERECT ||
                            drawingMode == (int)DrawingType.SIMPLECIRCLE ||
                            drawingMode == (int)DrawingType.TRENDLINE ||
                            drawingMode == (int)DrawingType.FIBONACCIARC ||
                            drawingMode == (int)DrawingType.FIBONACCIFAN ||
                            drawingMode == (int)DrawingType.FIBONACCIRETRACEMENTS ||
                            drawingMode == (int)DrawingType.FIBONACCITIMEZONE ||
                            drawingMode == (int)DrawingType.TRIZONELINE ||
                            drawingMode == (int)DrawingType.QUADRANTLINE ||
                            drawingMode == (int)DrawingType.REGRESSIONLINE ||
                            drawingMode == (int)DrawingType.REGRESSIONCHANNEL ||
                            drawingMode == (int)DrawingType.SUPPORTRESISTANCE ||
                            drawingMode == (int)DrawingType.STANDARDCYCLE ||
                            drawingMode == (int)DrawingType.GANNANGLE)
                        {
                            drawingChart = eventChart;

                            // X snaps to the centre of the candle column under the cursor using
                            // integer division, so candleWidth must be non-zero. Example with
                            // paddingLeft 50, candleWidth 10 and e.X 87: (87 - 50) / 10 = 3, times
                            // 10 is 30, plus 50 is 80, plus 10 / 2 is 85.
                            drawingPoint1.X = paddingLeft + (((e.X - paddingLeft) / candleWidth) * candleWidth) + (candleWidth / 2);
                            // Y is kept unsnapped, in control coordinates, because prices have no
                            // column grid to snap to.
                            drawingPoint1.Y = e.Y;
                            drawingPoint2.X = paddingLeft + (((e.X - paddingLeft) / candleWidth) * candleWidth) + (candleWidth / 2);
                            drawingPoint2.Y = e.Y;
                        }
                        else if (drawingMode == (int)DrawingType.ANDREWSPITCHFORK ||
                            drawingMode == (int)DrawingType.ELLIOTWAVE || drawingMode == (int)DrawingType.FIXEDPERCENTAGE)
                        {
                            // The first press fixes which pane the whole shape belongs to.
                            if (drawingStep == 0)
                            {
                                drawingChart = eventChart;
                                drawingPoint1.X = paddingLeft + (((e.X - paddingLeft) / candleWidth) * candleWidth) + (candleWidth / 2);
                                drawingPoint1.Y = e.Y;
                                ++drawingStep;
                            }
                            else if (drawingStep == 2)
                            {
                                // The second and third points are accepted only in the same pane
                                // as the first. A press in another pane is ignored and drawingStep
                                // stays even, so the user can click again in the right pane.
                                if (drawingChart == eventChart)
                                {
                                    drawingPoint2.X = paddingLeft + (((e.X - paddingLeft) / candleWidth) * candleWidth) + (candleWidth / 2);
                                    drawingPoint2.Y = e.Y;

                                    ++drawingStep;
                                }
                            }
                            else if (drawingStep == 4)
                            {
                                // Same pane check as the second point, for the third and last
                                // point.
                                if (drawingChart == eventChart)
                                {
                                    drawingPoint3.X = paddingLeft + (((e.X - paddingLeft) / candleWidth) * candleWidth) + (candleWidth / 2);
                                    drawingPoint3.Y = e.Y;

                                    ++drawingStep;
                                }
                            }
                        }
                        else if (drawingMode == (int)DrawingType.CROSSLINE)
                        {
                            if (drawingStep == 0)
                            {
                                drawingChart = eventChart;
                                drawingPoint1.X = paddingLeft + (((e.X - paddingLeft) / candleWidth) * candleWidth) + (candleWidth / 2);
                                drawingPoint1.Y = e.Y;

                                drawingPoint2.X = paddingLeft + (((e.X - paddingLeft) / candleWidth) * candleWidth) + (candleWidth / 2);
                                drawingPoint2.Y = e.Y;
                            }
                        }
                    }
                    else
                    {
                        // Without a tool, each pane whose span contains Y is asked for a drawing
                        // at e.Location. The unshifted control coordinates are passed to
                        // GrepDrawing.
                        foreach (ChartComponentBase chart in charts)
                        {
                            if (e.Y >= chart.Location.Y && e.Y < chart.Location.Y + chart.Size.Height)
                            {
                                // A null result means nothing was hit in this pane, and the loop
                                // moves on to later panes. A hit ends the loop through the break
                                // further down.
                                drawingGrep = chart.GrepDrawing(e.Location);
                                if (drawingGrep != null)
                                {
                                    if (drawingGrep is SimpleLine)
                                    {
                                        // Every branch records the same grab anchor,
                                        // drawingGrepPoint. Unlike the placement snap, it
                                        // subtracts half a candle. With paddingLeft 50,
                                        // candleWidth 10 and e.X 87 this gives 50 + 30 - 5 = 75.
                                        drawingGrepPoint = new Point(
                                            paddingLeft + (((e.X - paddingLeft) / candleWidth) * candleWidth) - (candleWidth / 2), e.Y);
                                        SimpleLine simpleLine = (SimpleLine)drawingGrep;
                                        // The start and end points of the hit drawing are loaded
                                        // into the editing points. Their Y values are then offset
                                        // by the pane top to convert from pane coordinates to
                                        // control coordinates.
                                        drawingPoint1 = simpleLine.StartPoint;
                                        drawingPoint2 = simpleLine.EndPoint;
                                        drawingPoint1.Y += chart.Location.Y;
                                        drawingPoint2.Y += chart.Location.Y;
                                    }
                                    else if (drawingGrep is SimpleTriangle)
                                    {
                                        drawingGrepPoint = new Point(
                                            paddingLeft + (((e.X - paddingLeft) / candleWidth) * candleWidth) - (candleWidth / 2), e.Y);
                                        SimpleTriangle simpleTri = (SimpleTriangle)drawingGrep;
                                        drawingPoint1 = simpleTri.StartPoint;
                                        drawingPoint2 = simpleTri.EndPoint;
                                        drawingPoint1.Y += chart.Location.Y;
                                        drawingPoint2.Y += chart.Location.Y;
                                    }
                                    else if (drawingGrep is SimpleRectangle)
                                    {
                                        drawingGrepPoint = new Point(
                                            paddingLeft + (((e.X - paddingLeft) / candleWidth) * candleWidth) - (candleWidth / 2), e.Y);
                                        SimpleRectangle simpleRect = (SimpleRectangle)drawingGrep;
                                        drawingPoint1 = simpleRect.StartPoint;
                                        drawingPoint2 = simpleRect.EndPoint;
                                        drawingPoint1.Y += chart.Location.Y;
                                        drawingPoint2.Y += chart.Location.Y;
                                    }
                                    else if (drawingGrep is SimpleCircle)
                                    {
                                        drawingGrepPoint = new Point(
                                            paddingLeft + (((e.X - paddingLeft) / candleWidth) * candleWidth) - (candleWidth / 2), e.Y);
                                        SimpleCircle simpleCircle = (SimpleCircle)drawingGrep;
                                        drawingPoint1 = simpleCircle.StartPoint;
                                        drawingPoint2 = simpleCircle.EndPoint;
                                        drawingPoint1.Y += chart.Location.Y;
                                        drawingPoint2.Y += chart.Location.Y;
                                    }
                                    else if (drawingGrep is TrendLine)
                                    {
                                        drawingGrepPoint = new Point(
                                            paddingLeft + (((e.X - paddingLeft) / candleWidth) * candleWidth) - (candleWidth / 2), e.Y);
                                        TrendLine trendLine = (TrendLine)drawingGrep;
                                        drawingPoint1 = trendLine.StartPoint;
                                        drawingPoint2 = trendLine.EndPoint;
                                        drawingPoint1.Y += chart.Location.Y;
                                        drawingPoint2.Y += chart.Location.Y;
                                    }
                                    else if (drawingGrep is FibonacciArc)
                                    {
                                        drawingGrepPoint = new Point(
                                            paddingLeft + (((e.X - paddingLeft) / candleWidth) * candleWidth) - (candleWidth / 2), e.Y);
                                        FibonacciArc trendLine = (FibonacciArc)drawingGrep;
                                        drawingPoint1 = trendLine.StartPoint;
                                        drawingPoint2 = trendLine.EndPoint;
                                        drawingPoint1.Y += chart.Location.Y;
                                        drawingPoint2.Y += chart.Location.Y;
                                    }
                                    else if (drawingGrep is FibonacciFan)
                                    {
                                        drawingGrepPoint = new Point(
                                            paddingLeft + (((e.X - paddingLeft) / candleWidth) * candleWidth) - (candleWidth / 2), e.Y);
                                        FibonacciFan trendLine = (FibonacciFan)drawingGrep;
                                        drawingPoint1 = trendLine.StartPoint;
                                        drawingPoint2 = trendLine.EndPoint;
                                        drawingPoint1.Y += chart.Location.Y;
                                        drawingPoint2.Y += chart.Location.Y;
                                    }
                                    else if (drawingGrep is FibonacciRetracements)
                                    {
                                        drawingGrepPoint = new Point(
                                            paddingLeft + (((e.X - paddingLeft) / candleWidth) * candleWidth) - (candleWidth / 2), e.Y);
                                        FibonacciRetracements trendLine = (FibonacciRetracements)drawingGrep;
                                        drawingPoint1 = trendLine.StartPoint;
                                        drawingPoint2 = trendLine.EndPoint;
                                        drawingPoint1.Y += chart.Location.Y;
                                        drawingPoint2.Y += chart.Location.Y;
                                    }
                                    else if (drawingGrep is FibonacciTimeZone)
                                    {
                                        drawingGrepPoint = new Point(
                                            paddingLeft + (((e.X - paddingLeft) / candleWidth) * candleWidth) - (candleWidth / 2), e.Y);
                                        FibonacciTimeZone trendLine = (FibonacciTimeZone)drawingGrep;
                                        // For this type StartPoint is a single X value, so
                                        // drawingPoint1 gets that X and a Y at the pane top.
                                        // drawingPoint2 is not assigned and keeps whatever it held
                                        // before.
                                        drawingPoint1.X = trendLine.StartPoint;
                                        drawingPoint1.Y = 0;
                                        drawingPoint1.Y += chart.Location.Y;
                                    }
                                    else if (drawingGrep is TrizoneLine)
                                    {
                                        drawingGrepPoint = new Point(
                                            paddingLeft + (((e.X - paddingLeft) / candleWidth) * candleWidth) - (candleWidth / 2), e.Y);
                                        TrizoneLine trendLine = (TrizoneLine)drawingGrep;
                                        // TrizoneLine, QuadrantLine, RegressionLine and
                                        // RegressionChannel store only X positions in StartPoint
                                        // and EndPoint. Both editing points get those X values and
                                        // a Y equal to the pane top (0 plus Location.Y).
                                        drawingPoint1.X = trendLine.StartPoint;
                                        drawingPoint2.X = trendLine.EndPoint;
                                        drawingPoint1.Y = 0;
                                        drawingPoint2.Y = 0;
                                        drawingPoint1.Y += chart.Location.Y;
                                        drawingPoint2.Y += chart.Location.Y;
                                    }
                                    else if (drawingGrep is QuadrantLine)
                                    {
                                        drawingGrepPoint = new Point(
                                            paddingLeft + (((e.X - paddingLeft) / candleWidth) * candleWidth) - (candleWidth / 2), e.Y);
                                        QuadrantLine trendLine = (QuadrantLine)drawingGrep;
                                        drawingPoint1.X = trendLine.StartPoint;
                                        drawingPoint2.X = trendLine.EndPoint;
                                        drawingPoint1.Y = 0;
                                        drawingPoint2.Y = 0;
                                        drawingPoint1.Y += chart.Location.Y;
                                        drawingPoint2.Y += chart.Location.Y;
                                    }
                                    else if (drawingGrep is RegressionLine)
                                    {
                                        drawingGrepPoint = new Point(
                                            paddingLeft + (((e.X - paddingLeft) / candleWidth) * candleWidth) - (candleWidth / 2), e.Y);
                                        RegressionLine trendLine = (RegressionLine)drawingGrep;
                                        drawingPoint1.X = trendLine.StartPoint;
                                        drawingPoint2.X = trendLine.EndPoint;
                                        drawingPoint1.Y = 0;
                                        drawingPoint2.Y = 0;
                                        drawingPoint1.Y += chart.Location.Y;
                                        drawingPoint2.Y += chart.Location.Y;
                                    }
                                    else if (drawingGrep is RegressionChannel)
                                    {
                                        drawingGrepPoint = new Point(
                                            paddingLeft + (((e.X - paddingLeft) / candleWidth) * candleWidth) - (candleWidth / 2), e.Y);
                                        RegressionChannel trendLine = (RegressionChannel)drawingGrep;
                                        drawingPoint1.X = trendLine.StartPoint;
                                        drawingPoint2.X = trendLine.EndPoint;
                                        drawingPoint1.Y = 0;
                                        drawingPoint2.Y = 0;
                                        drawingPoint1.Y += chart.Location.Y;
                                        drawingPoint2.Y += chart.Location.Y;
                                    }
                                    else if (drawingGrep is SupportResistance)
                                    {
                                        drawingGrepPoint = new Point(
                                            paddingLeft + (((e.X - paddingLeft) / candleWidth) * candleWidth) - (candleWidth / 2), e.Y);
                                        SupportResistance trendLine = (SupportResistance)drawingGrep;
                                        // SupportResistance keeps full points, so it is loaded
                                        // like the simple shapes with both Y values shifted.
                                        drawingPoint1 = trendLine.StartPoint;
                                        drawingPoint2 = trendLine.EndPoint;
                                        drawingPoint1.Y += chart.Location.Y;
                                        drawingPoint2.Y += chart.Location.Y;
                                    }
                                    else if (drawingGrep is StandardCycle)
                                    {
                                        drawingGrepPoint = new Point(
                                            paddingLeft + (((e.X - paddingLeft) / candleWidth) * candleWidth) - (candleWidth / 2), e.Y);
                                        StandardCycle trendLine = (StandardCycle)drawingGrep;
                                        // StandardCycle is handled like FibonacciTimeZone: one X
                                        // position, Y at the pane top, and drawingPoint2 left
                                        // untouched.
                                        drawingPoint1.X = trendLine.StartPoint;
                                        drawingPoint1.Y = 0;
                                        drawingPoint1.Y += chart.Location.Y;
                                    }
                                    else if (drawingGrep is GannAngle)
                                    {
                                        drawingGrepPoint = new Point(
                                            paddingLeft + (((e.X - paddingLeft) / candleWidth) * candleWidth) - (candleWidth / 2), e.Y);
                                        GannAngle trendLine = (GannAngle)drawingGrep;
                                        // GannAngle loads only its start point. drawingPoint2
                                        // keeps its previous value.
                                        drawingPoint1 = trendLine.StartPoint;
                                        drawingPoint1.Y += chart.Location.Y;
                                    }
                                    else if (drawingGrep is AndrewsPitchfork)
                                    {
                                        drawingGrepPoint = new Point(
                                            paddingLeft + (((e.X - paddingLeft) / candleWidth) * candleWidth) - (candleWidth / 2), e.Y);
                                        AndrewsPitchfork trendLine = (AndrewsPitchfork)drawingGrep;
                                        // Three-point drawings map StartPoint, MidPoint and
                                        // EndPoint onto drawingPoint1, 2 and 3, each shifted by
                                        // the pane top.
                                        drawingPoint1 = trendLine.StartPoint;
                                        drawingPoint2 = trendLine.MidPoint;
                                        drawingPoint3 = trendLine.EndPoint;
                                        drawingPoint1.Y += chart.Location.Y;
                                        drawingPoint2.Y += chart.Location.Y;
                                        drawingPoint3.Y += chart.Location.Y;
                                    }
                                    else if (drawingGrep is ElliotWave)
                                    {
                                        drawingGrepPoint = new Point(
                                            paddingLeft + (((e.X - paddingLeft) / candleWidth) * candleWidth) - (candleWidth / 2), e.Y);
                                        ElliotWave trendLine = (ElliotWave)drawingGrep;
                                        drawingPoint1 = trendLine.StartPoint;
                                        drawingPoint2 = trendLine.MidPoint;
                                        drawingPoint3 = trendLine.EndPoint;
                                        drawingPoint1.Y += chart.Location.Y;
                                        drawingPoint2.Y += chart.Location.Y;
                                        drawingPoint3.Y += chart.Location.Y;
                                    }
                                    else if (drawingGrep is CrossLine)
                                    {
                                        drawingGrepPoint = new Point(
                                            paddingLeft + (((e.X - paddingLeft) / candleWidth) * candleWidth) - (candleWidth / 2), e.Y);

                                        CrossLine simpleLine = (CrossLine)drawingGrep;
                                        // CrossLine loads only its start point into drawingPoint1.
                                        drawingPoint1 = simpleLine.StartPoint;
                                        drawingPoint1.Y += chart.Location.Y;
                                    }

                                    // FixedPercentage has no branch above, so its editing points
                                    // are not loaded from it. When not copying, every hit drawing
                                    // except FixedPercentage is taken out of drawingStack and out
                                    // of its pane. drawingChart then points at that pane, so the
                                    // edited drawing has a target pane while it is held.
                                    if (copyTrendLine == false)
                                    {
                                        if (drawingGrep is FixedPercentage == false)
                                        {
                                            drawingStack.Remove(drawingGrep);
                                            chart.RemoveDrawing(drawingGrep);
                                        }
                                        drawingChart = chart;
                                    }
                                    else
                                    {
                                        // When copyTrendLine is set, nothing is removed and the
                                        // original drawing stays in place. Only a TrendLine hit
                                        // updates drawingChart. Other kinds leave drawingChart as
                                        // it was before this press.
                                        if (drawingGrep is TrendLine)
                                        {
                                            drawingChart = chart;
                                        }
                                    }
                                    // Stops after the first hit, so only one drawing is picked up
                                    // even if panes overlap.
                                    break;
                                }
                            }
                        }
                    }
                }

                // Repaints after every left press, including presses that changed nothing, such as
                // presses in the margins.
                Invalidate();
            }
        }

        /// <summary>
        /// Runs when the pointer leaves the control. It resets the crosshair position and then
        /// repaints.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            // Sets crossLineCenter to (0, 0) instead of keeping the last pointer position inside
            // the control.
            crossLineCenter.X = 0;
            crossLineCenter.Y = 0;
            // Requests a repaint so the control is redrawn with the reset crosshair position.
            Invalidate();
        }
    }
}
