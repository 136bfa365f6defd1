/*
 * Draws a line-area chart of each item's "last" value against the parent chart's Prev reference
 * level. Parts at or above Prev get a green gradient fill and parts below it a red one. OnPaint
 * first calls CalcMinMax, which scans the visible candle slots for the range of "last", centres
 * that range on Prev, adds a margin and picks a grid step. OnPaint then maps each value to a pixel
 * row as (max - value) / range * height + paddingTop and walks the items from the right edge
 * leftwards, closing each run on one side of Prev into a polygon at the Prev line.
 * MakeCrossLineData formats one item's prices for a crosshair readout.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace TellaVio.Component
{
    /// <summary>
    /// Chart pane that reads every drawn value from parent.Items; its own items list only holds
    /// empty placeholders filled by Set.
    /// </summary>
    public class UpDownLast : ChartComponentBase
    {
        /// <summary>
        /// Outline colour for runs at or above Prev, the same green as the opaque end of the upper
        /// fill gradient.
        /// </summary>
        private Pen penUp = new Pen(Color.FromArgb(255, 71, 250, 0));
        /// <summary>
        /// Outline colour for runs below Prev.
        /// </summary>
        private Pen penDown = new Pen(Color.Red);
        /// <summary>
        /// Scratch buffer for the vertices of the run being built in OnPaint, cleared before the
        /// walk and after each polygon is drawn.
        /// </summary>
        private List<PointF> points = new List<PointF>();

        public UpDownLast(StockChart parent)
            : base(parent)
        {
            // Starting values only; CalcMinMax overwrites max, min, unit, unitMax and unitMin on
            // every paint.
            this.max = 0;
            this.unitMax = 0;
        }

        public UpDownLast(StockChart parent, string indicator)
            : base(parent, indicator)
        {
            this.max = 0;
            this.unitMax = 0;
        }

        /// <summary>
        /// The pens are released only on an explicit dispose and then set to null, so a repeated
        /// call skips them.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (disposing && penUp != null)
            {
                penUp.Dispose();
                penUp = null;
            }
            if (disposing && penDown != null)
            {
                penDown.Dispose();
                penDown = null;
            }
        }

        public override void OnPaint(PaintEventArgs e)
        {
            // Must run first, because every y coordinate below depends on the max, min, unit,
            // unitMax and unitMin it sets.
            this.CalcMinMax();

            // Guards the division in every value-to-pixel mapping; when max equals min, each value
            // maps to paddingTop.
            float unitRng = (this.max - this.min == 0) ? 1 : this.max - this.min;
            int cStartY = this.paddingTop;
            int cStartX = parent.PaddingLeft;
            // Plot width excludes the left and right paddings and the future area, which is drawn
            // to the right of the plot.
            int cWidth = this.Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            int cHeight = this.Size.Height - this.paddingBottom - this.paddingTop;
            // Pixel row of the Prev level, where larger values give smaller y. Example: max 144,
            // min 56, height 176, paddingTop 10 and Prev 100 give (44 / 88) * 176 + 10 = 98.
            float cPrevY = (this.max - parent.Prev) / unitRng * cHeight + cStartY;

            // Grid labels and the Prev line are drawn only when the range is not empty.
            if (this.min < this.max)
            {
                // Walks grid values from the highest multiple of unit down to the lowest, e.g.
                // 140, 120, 100, 80, 60 for unit 20.
                float uVal = this.unitMax;
                while (uVal >= this.unitMin)
                {
                    float uValT = uVal;
                    string unit = "";
                    // Large values are scaled one step below their suffix's own size, so 2,500,000
                    // becomes 2,500K and 3e12 becomes 3,000G.
                    if (Math.Abs(uValT) >= 1000000000000.0f)
                    {
                        uValT = uValT / 1000000000.0f;
                        unit = "G";
                    }
                    else if (Math.Abs(uValT) >= 1000000000.0f)
                    {
                        uValT = uValT / 1000000.0f;
                        unit = "M";
                    }
                    else if (Math.Abs(uValT) >= 1000000.0f)
                    {
                        uValT = uValT / 1000.0f;
                        unit = "K";
                    }

                    // Invariant culture keeps comma grouping and a dot decimal separator whatever
                    // the user's locale is.
                    string val = (this.UseFloatPoint) ?
                        uValT.ToString("#,##0.00", CultureInfo.InvariantCulture) + unit :
                        uValT.ToString("#,##0", CultureInfo.InvariantCulture) + unit;
                    float valY = (this.max - uVal) / unitRng * cHeight + cStartY;
                    
                    SizeF sz = e.Graphics.MeasureString(val, parent.FontUse);

                    // A grid label is skipped when its text box would overlap the Prev label at
                    // cPrevY, which keeps the Prev value readable.
                    if (cPrevY > valY + sz.Height || cPrevY + sz.Height < valY)
                        e.Graphics.DrawString(val, parent.FontUse, parent.TextBrush,
                            cStartX - (this.small ? 4 : 8) - sz.Width, valY - sz.Height / 2 + 1);

                    // Short solid tick left of the plot, a dashed line across the plot and future
                    // area, then a short tick on the right.
                    e.Graphics.DrawLine(parent.PenLine, cStartX - 6, valY, cStartX, valY);
                    e.Graphics.DrawLine(parent.PenDashLine, cStartX, valY, cWidth + cStartX + parent.PaddingFuture, valY);
                    e.Graphics.DrawLine(parent.PenLine, cWidth + cStartX + parent.PaddingFuture, valY,
                        cWidth + cStartX + parent.PaddingFuture + 5, valY);

                    // Mirror of the left label on the right side, under the same overlap test.
                    if (cPrevY > valY + sz.Height || cPrevY + sz.Height < valY)
                        e.Graphics.DrawString(val, parent.FontUse, parent.TextBrush,
                            cWidth + cStartX + parent.PaddingFuture + (this.small ? 6 : 10), valY - sz.Height / 2 + 1);

                    uVal -= this.unit;
                }

                // Prev is formatted with the same suffix rules as the grid labels.
                float prv = parent.Prev;
                string unitP = "";
                if (Math.Abs(prv) >= 1000000000000.0f)
                {
                    prv = prv / 1000000000.0f;
                    unitP = "G";
                }
                else if (Math.Abs(prv) >= 1000000000.0f)
                {
                    prv = prv / 1000000.0f;
                    unitP = "M";
                }
                else if (Math.Abs(prv) >= 1000000.0f)
                {
                    prv = prv / 1000.0f;
                    unitP = "K";
                }

                string valP = (this.UseFloatPoint) ?
                        prv.ToString("#,##0.00", CultureInfo.InvariantCulture) + unitP :
                        prv.ToString("#,##0", CultureInfo.InvariantCulture) + unitP;
                SizeF szP = e.Graphics.MeasureString(valP, parent.FontUse);
                // Same row as cPrevY; the Prev line is solid and spans both tick areas.
                float valTY = (this.max - parent.Prev) / unitRng * cHeight + cStartY;
                e.Graphics.DrawString(valP, parent.FontUse, parent.TextBrush,
                            cStartX - (this.small ? 4 : 8) - szP.Width, valTY - szP.Height / 2 + 1);

                e.Graphics.DrawLine(parent.PenLine, cStartX - 6, valTY,
                        cWidth + cStartX + parent.PaddingFuture + 5, valTY);
                e.Graphics.DrawString(valP, parent.FontUse, parent.TextBrush,
                            cWidth + cStartX + parent.PaddingFuture + (this.small ? 6 : 10), valTY - szP.Height / 2 + 1);
            }
            // Bottom border of the pane, drawn even when the range is empty.
            e.Graphics.DrawLine(parent.PenLine, cStartX, this.Size.Height, cWidth + cStartX + parent.PaddingFuture, this.Size.Height); 
            
            // The data polygons start PaddingPrev pixels further right than the grid lines.
            cStartX = parent.PaddingLeft + parent.PaddingPrev;
            // Vertical gradient from opaque green at the plot top to transparent at the Prev row;
            // the +1 keeps its two end points apart when Prev sits on the top row.
            using (LinearGradientBrush brHUp = new LinearGradientBrush(
                            new PointF(0, cStartY),
                            new PointF(0, cPrevY + 1),
                            Color.FromArgb(255, 71, 250, 0),
                            Color.FromArgb(0, 71, 250, 0)))
            {
                // Row of min, which is the plot bottom (cStartY + cHeight) whenever max differs
                // from min.
                float cDPosY = (this.max - this.min) / unitRng * cHeight + cStartY;

                // When Prev falls on the bottom row, both rows are moved to the plot top before
                // the red gradient is built.
                if (cPrevY == cDPosY)
                {
                    cPrevY = cStartY;
                    cDPosY = cPrevY;
                }

                // Red gradient runs from transparent at the Prev row to opaque red at the bottom.
                using (LinearGradientBrush brDown = new LinearGradientBrush(
                            new PointF(0, cPrevY),
                            new PointF(0, cDPosY + 1),
                            Color.FromArgb(0, 255, 0, 0),
                            Color.Red))
                {
                    // Clips every polygon to the data area plus the future area, so shapes from
                    // partly visible candles do not spill into the padding.
                    e.Graphics.SetClip(new Rectangle(cStartX, 0, cWidth + parent.PaddingFuture, this.Size.Height));

                    int idx = parent.ChartScroll + parent.CountFuture;
                    int candleWidth = parent.CandleWidth;
                    int showItem = parent.Items.Count + parent.CountFuture;
                    // Drawn width is capped by the room that all items plus future slots need, so
                    // a short series spans only width pixels from cStartX.
                    int width = Math.Min(cWidth, parent.CandleWidth * showItem);

                    this.points.Clear();

                    // mode is 1 while the current run is at or above Prev, -1 while below, and 0
                    // before any visible item.
                    int mode = 0;
                    // mLast holds the previous visible item's last value and is NaN before the
                    // first one.
                    float mLast = float.NaN;

                    float tmpZZX = -1;
                    // Ends as the x of the last visible candle handled, which is the leftmost one
                    // because slots are walked right to left.
                    int farleft = 0;

                    // Slot i counts from the right edge, and drawIdx = i - ChartScroll -
                    // CountFuture. Example: cStartX 60, width 300 and candleWidth 10 put slot 0 at
                    // drawX 350.
                    for (int i = 0; i < (int)Math.Ceiling((float)width / (float)parent.CandleWidth); i++)
                    {
                        int drawIdx = i - parent.ChartScroll - parent.CountFuture;
                        if (drawIdx >= 0 && drawIdx < parent.Items.Count)
                        {
                            JObject record = parent.Items[drawIdx];
                            int drawX = cStartX + width - candleWidth * (i + 1);

                            if (drawX < cStartX + cWidth && drawX + candleWidth > cStartX)
                            {
                                float last = (float)record["last"];
                                farleft = drawX;

                                if (tmpZZX < 0)
                                    tmpZZX = last;

                                // A value equal to Prev counts as the upper side.
                                if (last >= parent.Prev)
                                {
                                    // Switching to the upper side: any lower run is finished at
                                    // the crossing point and drawn in red, and the new run starts
                                    // at that same point.
                                    if (mode != 1)
                                    {
                                        if (this.points.Count > 0)
                                        {
                                            if (float.IsNaN(mLast))
                                            {
                                                // With no previous value, the run edge falls
                                                // straight on the Prev line at the current x.
                                                this.points.Add(new PointF((drawX) + candleWidth / 2,
                                                    (max - parent.Prev) / unitRng * cHeight + cStartY));
                                            }
                                            else
                                            {
                                                float prevP = parent.Prev;

                                                // Intersects the segment from the current point
                                                // (Ctx, validC) to the previous candle's point one
                                                // candleWidth to the right (Ctx2, validC2) with the
                                                // Prev row. Because validP2 equals validP, the
                                                // divisor reduces to validC2 - validC. Example: Ctx
                                                // 100, Ctx2 110, validC 80, validC2 120 and validP
                                                // 100 give tmp1 105 and tmp2 100.
                                                float Ctx = drawX + candleWidth / 2;
                                                float Ctx2 = drawX + candleWidth + candleWidth / 2;

                                                float validC = (max - last) / unitRng * cHeight + cStartY;
                                                float validC2 = (max - mLast) / unitRng * cHeight + cStartY;

                                                float validP = (max - prevP) / unitRng * cHeight + cStartY;
                                                float validP2 = (max - prevP) / unitRng * cHeight + cStartY;

                                                float tmp1 = Ctx - ((Ctx2 - Ctx) * (validC - validP) / (validC2 - validP2 - validC + validP));
                                                float tmp2 = validC + ((validC2 - validC) / (Ctx2 - Ctx) * (tmp1 - Ctx));
                                                this.points.Add(new PointF(tmp1, tmp2));
                                            }

                                            // The closing point lies on the Prev line, so the
                                            // polygon's implicit closing edge runs along Prev and
                                            // the fill stays between the line and Prev.
                                            e.Graphics.DrawLines(penDown, this.points.ToArray());
                                            e.Graphics.FillPolygon(brDown, this.points.ToArray());
                                            this.points.Clear();
                                        }

                                        // The same crossing point opens the new run, so the two
                                        // polygons meet without a gap.
                                        if (float.IsNaN(mLast))
                                        {
                                            this.points.Add(new PointF((drawX) + candleWidth / 2,
                                                (max - parent.Prev) / unitRng * cHeight + cStartY));
                                        }
                                        else
                                        {
                                            float prevP = parent.Prev;

                                            float Ctx = drawX + candleWidth / 2;
                                            float Ctx2 = drawX + candleWidth + candleWidth / 2;

                                            float validC = (max - last) / unitRng * cHeight + cStartY;
                                            float validC2 = (max - mLast) / unitRng * cHeight + cStartY;

                                            float validP = (max - prevP) / unitRng * cHeight + cStartY;
                                            float validP2 = (max - prevP) / unitRng * cHeight + cStartY;

                                            float tmp1 = Ctx - ((Ctx2 - Ctx) * (validC - validP) / (validC2 - validP2 - validC + validP));
                                            float tmp2 = validC + ((validC2 - validC) / (Ctx2 - Ctx) * (tmp1 - Ctx));
                                            this.points.Add(new PointF(tmp1, tmp2));
                                        }
                                    }

                                    // The data point itself, at the centre of its candle slot.
                                    this.points.Add(new PointF((drawX) + candleWidth / 2,
                                        (max - last) / unitRng * cHeight + cStartY));
                                    mode = 1;
                                }
                                else
                                {
                                    // Mirror of the upper branch: a switch to the lower side
                                    // closes an upper run in green.
                                    if (mode != -1)
                                    {
                                        if (this.points.Count > 0)
                                        {
                                            if (float.IsNaN(mLast))
                                            {
                                                this.points.Add(new PointF((drawX) + candleWidth / 2,
                                                    (max - parent.Prev) / unitRng * cHeight + cStartY));
                                            }
                                            else
                                            {
                                                float prevP = parent.Prev;

                                                float Ctx = drawX + candleWidth / 2;
                                                float Ctx2 = drawX + candleWidth + candleWidth / 2;

                                                float validC = (max - last) / unitRng * cHeight + cStartY;
                                                float validC2 = (max - mLast) / unitRng * cHeight + cStartY;

                                                float validP = (max - prevP) / unitRng * cHeight + cStartY;
                                                float validP2 = (max - prevP) / unitRng * cHeight + cStartY;

                                                float tmp1 = Ctx - ((Ctx2 - Ctx) * (validC - validP) / (validC2 - validP2 - validC + validP));
                                                float tmp2 = validC + ((validC2 - validC) / (Ctx2 - Ctx) * (tmp1 - Ctx));
                                                this.points.Add(new PointF(tmp1, tmp2));
                                            }

                                            e.Graphics.DrawLines(penUp, this.points.ToArray());
                                            e.Graphics.FillPolygon(brHUp, this.points.ToArray());
                                            this.points.Clear();
                                        }

                                        if (float.IsNaN(mLast))
                                        {
                                            this.points.Add(new PointF((drawX) + candleWidth / 2,
                                                (max - parent.Prev) / unitRng * cHeight + cStartY));
                                        }
                                        else
                                        {
                                            float prevP = parent.Prev;

                                            float Ctx = drawX + candleWidth / 2;
                                            float Ctx2 = drawX + candleWidth + candleWidth / 2;

                                            float validC = (max - last) / unitRng * cHeight + cStartY;
                                            float validC2 = (max - mLast) / unitRng * cHeight + cStartY;

                                            float validP = (max - prevP) / unitRng * cHeight + cStartY;
                                            float validP2 = (max - prevP) / unitRng * cHeight + cStartY;

                                            float tmp1 = Ctx - ((Ctx2 - Ctx) * (validC - validP) / (validC2 - validP2 - validC + validP));
                                            float tmp2 = validC + ((validC2 - validC) / (Ctx2 - Ctx) * (tmp1 - Ctx));
                                            this.points.Add(new PointF(tmp1, tmp2));
                                        }
                                    }

                                    this.points.Add(new PointF((drawX) + candleWidth / 2,
                                        (max - last) / unitRng * cHeight + cStartY));
                                    mode = -1;
                                }

                                // Updated only for visible candles, so each crossing is
                                // interpolated against the nearest drawn neighbour on the right.
                                mLast = last;
                            }
                            idx++;
                        }
                    }

                    // The final run is closed by a vertical edge from the leftmost candle to the
                    // Prev line at the same x, coloured by the side the run ended on.
                    if (this.points.Count > 0 && mode != 0)
                    {
                        int x = farleft;
                        float last = parent.Prev;

                        Brush tmpBr = brDown;
                        Pen tmpPen = penDown;

                        if (mode == 1)
                        {
                            tmpPen = penUp;
                            tmpBr = brHUp;
                        }

                        this.points.Add(new PointF((x) + candleWidth / 2,
                            (max - last) / unitRng * cHeight + cStartY));

                        e.Graphics.DrawLines(tmpPen, this.points.ToArray());
                        e.Graphics.FillPolygon(tmpBr, this.points.ToArray());
                        this.points.Clear();
                    }

                    // Removes the data-area clip so the rest of this paint is not limited to it.
                    e.Graphics.ResetClip();
                }
            }

            // Every pane except the top one gets a separator line near its top edge.
            if(!this.IsTop)
                e.Graphics.DrawLine(parent.PenLine, cStartX, 3, cWidth + cStartX + parent.PaddingFuture, 3); 
        }

        /// <summary>
        /// Sets max, min, unit, unitMax and unitMin from the "last" values of the visible items,
        /// using the same right-to-left slot walk as OnPaint but measuring x from PaddingLeft
        /// without PaddingPrev.
        /// </summary>
        private void CalcMinMax()
        {
            int idx = parent.ChartScroll + parent.CountFuture;
            int candleWidth = parent.CandleWidth;
            int cWidth = this.Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            float max2 = float.MinValue;
            float min2 = float.MaxValue;
            bool hasData = false;
            int showItem = parent.Items.Count + parent.CountFuture;
            int width = Math.Min(cWidth, parent.CandleWidth * showItem);

            for (int i = 0; i < (int)Math.Ceiling((float)width / (float)parent.CandleWidth); i++)
            {
                int drawIdx = i - parent.ChartScroll - parent.CountFuture;
                if (drawIdx >= 0 && drawIdx < parent.Items.Count)
                {
                    JObject record = parent.Items[drawIdx];
                    int drawX = cWidth + parent.PaddingLeft - candleWidth * (i + 1);

                    if (drawX < cWidth + parent.PaddingLeft && drawX + candleWidth > parent.PaddingLeft)
                    {
                        float last = (float)record["last"];
                        max2 = Math.Max(last, max2);
                        min2 = Math.Min(last, min2);
                        hasData = true;
                    }

                    idx++;
                }
            }

            // With nothing visible, the range defaults to Prev plus or minus 5%, e.g. 95 to 105
            // for Prev 100.
            if (!hasData)
            {
                float k = parent.Prev * 0.05f;
                max2 = parent.Prev + k;
                min2 = parent.Prev - k;
                hasData = true;
            }

            if (hasData)
            {
                // Centres the range on Prev using the larger distance, so the Prev line sits at
                // mid height. Example: Prev 100 with values from 97 to 108 gives 92 to 108.
                float l1 = Math.Abs(parent.Prev - max2);
                float l2 = Math.Abs(parent.Prev - min2);
                if (l1 > l2)
                {
                    max2 = parent.Prev + l1;
                    min2 = parent.Prev - l1;
                }
                else
                {
                    max2 = parent.Prev + l2;
                    min2 = parent.Prev - l2;
                }

                float range = max2 - min2;
                // A zero range (every value equal to Prev, or Prev 0 with no data) becomes 0 up to
                // a positive level, a negative level up to 0, or 0 to 50 for zero.
                if (range == 0)
                {
                    if (max2 > 0)
                    {
                        min2 = 0;
                    }
                    else if (max2 < 0)
                    {
                        max2 = 0;
                    }
                    else
                    {
                        max2 = 50;
                        min2 = 0;
                    }
                    range = max2 - min2;
                }
                // The 5% margin is added on each side after the step is chosen.
                float mergin = Math.Abs(range * 0.05f);

                // u becomes the power of ten that brings the range to at most 10, e.g. a range of
                // 80 gives u 10 and a range of 250 gives u 100.
                float u = 1;
                while (range > 10)
                {
                    u *= 10f;
                    range /= 10;
                }

                this.unit = u;
                max2 += mergin;
                min2 -= mergin;

                // Grid bounds are the multiples of unit inside the padded range. Example: Prev 100
                // and values from 60 to 140 pad to 56 and 144, giving unitMax 140 and unitMin 60.
                this.unitMax = (float)Math.Floor(max2 / this.unit) * this.unit;
                this.unitMin = (float)Math.Ceiling(min2 / this.unit) * this.unit;
                int c = (int)((this.unitMax - this.unitMin) / this.unit);
                // The step doubles until at most 5 intervals remain, or 3 when not IsBig; in the
                // example, 8 intervals of 10 become 4 of 20.
                int z = 5;
                if (!this.IsBig)
                    z = 3;
                while (c > z)
                {
                    this.unit *= 2;
                    c = (int)((this.unitMax - this.unitMin) / this.unit);
                }

                // max and min keep the margin, so the outermost grid lines sit inside the plot.
                this.max = max2;
                this.min = min2;
            }
        }

        protected override void OnShowConfig()
        {

        }

        /// <summary>
        /// Returns tab-separated Open, High, Low and Close lines for the item at index in
        /// parent.Items, with three decimals when UseFloatPoint is set. Close shows the "last"
        /// field, and an index out of range gives an empty string.
        /// </summary>
        public override string MakeCrossLineData(int index)
        {
            string t = "";
            if (index >= 0 && index < parent.Items.Count)
            {
                float open = (float)parent.Items[index]["open"];
                float high = (float)parent.Items[index]["high"];
                float low = (float)parent.Items[index]["low"];
                float last = (float)parent.Items[index]["last"];

                t += "Open\t" + ((this.UseFloatPoint) ?
                    open.ToString("#,##0.000", CultureInfo.InvariantCulture) :
                    open.ToString("#,##0", CultureInfo.InvariantCulture)) + "\n";
                t += "High\t" + ((this.UseFloatPoint) ?
                    high.ToString("#,##0.000", CultureInfo.InvariantCulture) :
                    high.ToString("#,##0", CultureInfo.InvariantCulture)) + "\n";
                t += "Low\t" + ((this.UseFloatPoint) ?
                    low.ToString("#,##0.000", CultureInfo.InvariantCulture) :
                    low.ToString("#,##0", CultureInfo.InvariantCulture)) + "\n";
                t += "Close\t" + ((this.UseFloatPoint) ?
                    last.ToString("#,##0.000", CultureInfo.InvariantCulture) :
                    last.ToString("#,##0", CultureInfo.InvariantCulture)) + "\n";
            }

            return t;
        }

        /// <summary>
        /// Fills the component's own list with one empty object per input item, so its count
        /// follows the input while drawing still reads values from parent.Items.
        /// </summary>
        public override void Set(List<JObject> items)
        {
            this.items.Clear();
            for (int i = 0; i < items.Count; i++)
            {
                JObject obj = new JObject();
                this.items.Add(obj);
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

        public override void Load(JObject data)
        {

        }

        /// <summary>
        /// Returns a new empty array on every call.
        /// </summary>
        public override JArray GetObjects()
        {
            return new JArray();
        }

        public override void ShowIndicator(string indicator)
        {

        }
    }
}
