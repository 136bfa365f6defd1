/*
 * Draws the legend row of the chart's configuration panel: each enabled chart type and indicator
 * gets a text label, starting at the horizontal position returned by the base panel painting. Most
 * main labels are followed by a small "x" drawn with the delete brush. Labels flow left to right
 * and wrap to a new row whenever the next one would cross the right padding, so each label's
 * position depends on all the enabled labels before it. The Bollinger, envelope and IC entries add
 * extra colour-keyed labels for their side lines, and these get no mark. The method returns the
 * horizontal position reached after the last label.
 */
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;

using TellaVio.Dialog;

namespace TellaVio.Component
{
    public partial class Main : ChartComponentBase,
        ObjectListDialogDelegate,
        CandleStickSettingDialogDelegate,
        LineSettingDialogDelegate,
        BarSettingDialogDelegate,
        MovingAverageSettingDialogDelegate,
        ForSaleSettingDialogDelegate,
        ParabolicSARSettingDialogDelegate,
        IchimokuCloudSettingDialogDelegate
    {
        // OnPaintConfigPanel
        public override int OnPaintConfigPanel(PaintEventArgs e)
        {
            // Top of the first legend row. Each wrap adds one font height plus 3 pixels, so with a
            // 12-pixel font the rows sit at 6, 21, 36 and so on.
            int dy = 6;
            // The base painting runs first and its return value becomes the starting x. These
            // labels therefore continue after whatever it drew instead of overlapping it.
            int right = base.OnPaintConfigPanel(e);
            // The delete mark's width plus one pixel is reserved after every label that carries a
            // mark. It is measured once and reused in every fit test below.
            SizeF sizeF = e.Graphics.MeasureString("x", parent.FontUse);
            // fMark stays a float, so the fit tests mix int and float arithmetic: only the label
            // width is truncated before the addition, the mark width is not.
            float fMark = sizeF.Width + 1.0f;

            // Each block below repeats one pattern: measure the label, wrap if label plus mark
            // would cross the limit, draw the label, draw the mark just after it, then advance.
            // The order of these blocks fixes the on-screen order, and changing any measurement or
            // gap moves every later label.
            if (this.showMain)
            {
                sizeF = e.Graphics.MeasureString("Candle Stick", parent.FontUse);
                // Fit test against the usable right edge, which is the panel width minus the
                // parent's right padding. Example with width 400 and right padding 10: at right
                // 300, a label 40 wide plus a mark of 8 needs up to 348, which is within 390, so
                // no wrap happens.
                if (right + (int)sizeF.Width + fMark > this.Size.Width - parent.PaddingRight)
                {
                    // Wrapping restarts 5 pixels inside the left padding, not at the base value
                    // used on the first row. A label wider than a whole row still moves down one
                    // row and is then drawn past the right edge, because its width is never
                    // reduced.
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                // The label's top-left corner is (right, dy). The row step used when wrapping is
                // the font's Height plus 3, not the measured text height.
                e.Graphics.DrawString("Candle Stick", parent.FontUse, parent.TextBrush, right, dy);
                // The mark sits one pixel after the label's measured width, matching the one pixel
                // already counted in fMark, so label and mark read as one unit.
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, right + sizeF.Width + 1.0f, dy);
                // Advance past label, mark and a 5-pixel gap. Continuing the example, right
                // becomes 300 + (int)(40 + 8 + 5) = 353. The cast drops any fraction, so each step
                // rounds down.
                right += (int)(sizeF.Width + fMark + 5.0f);
            }
            if (this.showCloseLine)
            {
                sizeF = e.Graphics.MeasureString("Close Line", parent.FontUse);
                if (right + (int)sizeF.Width + fMark > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                // Close Line is written in its own line brush so the label doubles as a colour
                // key. Candle Stick and Bar use the parent's plain text brush instead.
                e.Graphics.DrawString("Close Line", parent.FontUse, this.brushCloseLine, right, dy);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, right + sizeF.Width + 1.0f, dy);
                right += (int)(sizeF.Width + fMark + 5.0f);
            }
            if (this.showBar)
            {
                sizeF = e.Graphics.MeasureString("Bar", parent.FontUse);
                if (right + (int)sizeF.Width + fMark > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("Bar", parent.FontUse, parent.TextBrush, right, dy);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, right + sizeF.Width + 1.0f, dy);
                right += (int)(sizeF.Width + fMark + 5.0f);
            }
            if (this.showFlow)
            {
                sizeF = e.Graphics.MeasureString("Flow", parent.FontUse);
                if (right + (int)sizeF.Width + fMark > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                // The Flow label is drawn in brushFlow, keying it to that series' colour.
                e.Graphics.DrawString("Flow", parent.FontUse, this.brushFlow, right, dy);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, right + sizeF.Width + 1.0f, dy);
                right += (int)(sizeF.Width + fMark + 5.0f);
            }
            if (this.showNet)
            {
                // The Net label shows its three settings in parentheses. The same string is built
                // again for drawing, and both copies must stay identical, or the mark would be
                // placed by the width of different text.
                sizeF = e.Graphics.MeasureString("Net(" + this.countNet + "," + this.durationNet + "," + this.lengthNet + ")", parent.FontUse);
                if (right + (int)sizeF.Width + fMark > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("Net(" + this.countNet + "," + this.durationNet + "," + this.lengthNet + ")", parent.FontUse, this.brushNet, right, dy);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, right + sizeF.Width + 1.0f, dy);
                right += (int)(sizeF.Width + fMark + 5.0f);
            }
            // The five SMA slots are handled independently, each with its own show flag, count and
            // brush, so any subset may appear. A label is the prefix followed directly by the
            // count, for instance SMA25.
            if (this.showSMA1)
            {
                // The measured string sets where the mark goes, so it must match the drawn string
                // built in the same block.
                sizeF = e.Graphics.MeasureString("SMA" + this.countSMA1, parent.FontUse);
                if (right + (int)sizeF.Width + fMark > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                // Each SMA label uses its slot's brush, so it keys the matching line.
                e.Graphics.DrawString("SMA" + this.countSMA1, parent.FontUse, this.brushSMA1, right, dy);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, right + sizeF.Width + 1.0f, dy);
                right += (int)(sizeF.Width + fMark + 5.0f);
            }
            if (this.showSMA2)
            {
                sizeF = e.Graphics.MeasureString("SMA" + this.countSMA2, parent.FontUse);
                if (right + (int)sizeF.Width + fMark > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("SMA" + this.countSMA2, parent.FontUse, this.brushSMA2, right, dy);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, right + sizeF.Width + 1.0f, dy);
                right += (int)(sizeF.Width + fMark + 5.0f);
            }
            if (this.showSMA3)
            {
                sizeF = e.Graphics.MeasureString("SMA" + this.countSMA3, parent.FontUse);
                if (right + (int)sizeF.Width + fMark > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("SMA" + this.countSMA3, parent.FontUse, this.brushSMA3, right, dy);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, right + sizeF.Width + 1.0f, dy);
                right += (int)(sizeF.Width + fMark + 5.0f);
            }
            if (this.showSMA4)
            {
                sizeF = e.Graphics.MeasureString("SMA" + this.countSMA4, parent.FontUse);
                if (right + (int)sizeF.Width + fMark > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("SMA" + this.countSMA4, parent.FontUse, this.brushSMA4, right, dy);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, right + sizeF.Width + 1.0f, dy);
                right += (int)(sizeF.Width + fMark + 5.0f);
            }
            if (this.showSMA5)
            {
                sizeF = e.Graphics.MeasureString("SMA" + this.countSMA5, parent.FontUse);
                if (right + (int)sizeF.Width + fMark > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("SMA" + this.countSMA5, parent.FontUse, this.brushSMA5, right, dy);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, right + sizeF.Width + 1.0f, dy);
                right += (int)(sizeF.Width + fMark + 5.0f);
            }
            // The EMA slots follow the same layout as the SMA slots: one label per enabled slot,
            // in slot order 1 to 5.
            if (this.showEMA1)
            {
                sizeF = e.Graphics.MeasureString("EMA" + this.countEMA1, parent.FontUse);
                if (right + (int)sizeF.Width + fMark > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                // As with SMA, each EMA label is drawn in its own slot brush.
                e.Graphics.DrawString("EMA" + this.countEMA1, parent.FontUse, this.brushEMA1, right, dy);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, right + sizeF.Width + 1.0f, dy);
                right += (int)(sizeF.Width + fMark + 5.0f);
            }
            if (this.showEMA2)
            {
                sizeF = e.Graphics.MeasureString("EMA" + this.countEMA2, parent.FontUse);
                if (right + (int)sizeF.Width + fMark > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("EMA" + this.countEMA2, parent.FontUse, this.brushEMA2, right, dy);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, right + sizeF.Width + 1.0f, dy);
                right += (int)(sizeF.Width + fMark + 5.0f);
            }
            if (this.showEMA3)
            {
                sizeF = e.Graphics.MeasureString("EMA" + this.countEMA3, parent.FontUse);
                if (right + (int)sizeF.Width + fMark > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("EMA" + this.countEMA3, parent.FontUse, this.brushEMA3, right, dy);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, right + sizeF.Width + 1.0f, dy);
                right += (int)(sizeF.Width + fMark + 5.0f);
            }
            if (this.showEMA4)
            {
                sizeF = e.Graphics.MeasureString("EMA" + this.countEMA4, parent.FontUse);
                if (right + (int)sizeF.Width + fMark > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("EMA" + this.countEMA4, parent.FontUse, this.brushEMA4, right, dy);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, right + sizeF.Width + 1.0f, dy);
                right += (int)(sizeF.Width + fMark + 5.0f);
            }
            if (this.showEMA5)
            {
                sizeF = e.Graphics.MeasureString("EMA" + this.countEMA5, parent.FontUse);
                if (right + (int)sizeF.Width + fMark > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("EMA" + this.countEMA5, parent.FontUse, this.brushEMA5, right, dy);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, right + sizeF.Width + 1.0f, dy);
                right += (int)(sizeF.Width + fMark + 5.0f);
            }
            // The WMA slots also produce one label per enabled slot, in slot order.
            if (this.showWMA1)
            {
                sizeF = e.Graphics.MeasureString("WMA" + this.countWMA1, parent.FontUse);
                if (right + (int)sizeF.Width + fMark > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("WMA" + this.countWMA1, parent.FontUse, this.brushWMA1, right, dy);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, right + sizeF.Width + 1.0f, dy);
                right += (int)(sizeF.Width + fMark + 5.0f);
            }
            if (this.showWMA2)
            {
                sizeF = e.Graphics.MeasureString("WMA" + this.countWMA2, parent.FontUse);
                if (right + (int)sizeF.Width + fMark > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("WMA" + this.countWMA2, parent.FontUse, this.brushWMA2, right, dy);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, right + sizeF.Width + 1.0f, dy);
                right += (int)(sizeF.Width + fMark + 5.0f);
            }
            if (this.showWMA3)
            {
                sizeF = e.Graphics.MeasureString("WMA" + this.countWMA3, parent.FontUse);
                if (right + (int)sizeF.Width + fMark > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("WMA" + this.countWMA3, parent.FontUse, this.brushWMA3, right, dy);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, right + sizeF.Width + 1.0f, dy);
                right += (int)(sizeF.Width + fMark + 5.0f);
            }
            if (this.showWMA4)
            {
                sizeF = e.Graphics.MeasureString("WMA" + this.countWMA4, parent.FontUse);
                if (right + (int)sizeF.Width + fMark > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("WMA" + this.countWMA4, parent.FontUse, this.brushWMA4, right, dy);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, right + sizeF.Width + 1.0f, dy);
                right += (int)(sizeF.Width + fMark + 5.0f);
            }
            if (this.showWMA5)
            {
                sizeF = e.Graphics.MeasureString("WMA" + this.countWMA5, parent.FontUse);
                if (right + (int)sizeF.Width + fMark > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("WMA" + this.countWMA5, parent.FontUse, this.brushWMA5, right, dy);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, right + sizeF.Width + 1.0f, dy);
                right += (int)(sizeF.Width + fMark + 5.0f);
            }
            if (this.showBB)
            {
                // The multiplier is formatted with the invariant culture and pattern "#,##0.00".
                // For example, 2 shows as 2.00 and 1234.5 as 1,234.50, whatever the user's
                // regional decimal and group separators.
                sizeF = e.Graphics.MeasureString("BB(" + this.countBB + "," + this.multiBB.ToString("#,##0.00", CultureInfo.InvariantCulture) + ")", parent.FontUse);
                if (right + (int)sizeF.Width + fMark > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                // The main Bollinger label uses brushBB, while the bands use brushBBUpper and
                // brushBBLower, so three colours key three lines.
                e.Graphics.DrawString("BB(" + this.countBB + "," + this.multiBB.ToString("#,##0.00", CultureInfo.InvariantCulture) + ")", parent.FontUse, this.brushBB, right, dy);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, right + sizeF.Width + 1.0f, dy);
                right += (int)(sizeF.Width + fMark + 5.0f);
                // Two colour keys for the upper and lower bands follow the main label. They have
                // no delete mark, so both the fit test and the advance leave out fMark.
                sizeF = e.Graphics.MeasureString("BB Upper", parent.FontUse);
                if (right + (int)sizeF.Width > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("BB Upper", parent.FontUse, this.brushBBUpper, right, dy);
                // Keys advance only by their own width plus the 5-pixel gap.
                right += (int)(sizeF.Width + 5.0f);
                sizeF = e.Graphics.MeasureString("BB Lower", parent.FontUse);
                if (right + (int)sizeF.Width > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("BB Lower", parent.FontUse, this.brushBBLower, right, dy);
                right += (int)(sizeF.Width + 5.0f);
            }
            // The envelope block mirrors the Bollinger block: a marked main label in the
            // centre-line brush, then unmarked upper and lower keys.
            if (this.showEnv)
            {
                // The multiplier uses the same invariant two-decimal format as the Bollinger
                // label.
                sizeF = e.Graphics.MeasureString("ENV(" + this.countEnv + "," + this.multiEnv.ToString("#,##0.00", CultureInfo.InvariantCulture) + ")", parent.FontUse);
                if (right + (int)sizeF.Width + fMark > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("ENV(" + this.countEnv + "," + this.multiEnv.ToString("#,##0.00", CultureInfo.InvariantCulture) + ")", parent.FontUse, this.brushEnvCenter, right, dy);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, right + sizeF.Width + 1.0f, dy);
                right += (int)(sizeF.Width + fMark + 5.0f);
                // The upper key uses brushEnvUp and the lower key brushEnvDown. Each is fit-tested
                // without the mark width and can wrap on its own.
                sizeF = e.Graphics.MeasureString("ENV Upper", parent.FontUse);
                if (right + (int)sizeF.Width > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("ENV Upper", parent.FontUse, this.brushEnvUp, right, dy);
                right += (int)(sizeF.Width + 5.0f);
                sizeF = e.Graphics.MeasureString("ENV Lower", parent.FontUse);
                if (right + (int)sizeF.Width > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("ENV Lower", parent.FontUse, this.brushEnvDown, right, dy);
                right += (int)(sizeF.Width + 5.0f);
            }
            if (this.showPSar)
            {
                // Both acceleration values use the invariant two-decimal format, so 0.02 and 0.2
                // give PSAR(0.02,0.20). This label is drawn in the plain text brush.
                sizeF = e.Graphics.MeasureString("PSAR(" + this.accelPSar.ToString("#,##0.00", CultureInfo.InvariantCulture) + "," + this.accelPSarLimit.ToString("#,##0.00", CultureInfo.InvariantCulture) + ")", parent.FontUse);
                if (right + (int)sizeF.Width + fMark > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("PSAR(" + this.accelPSar.ToString("#,##0.00", CultureInfo.InvariantCulture) + "," + this.accelPSarLimit.ToString("#,##0.00", CultureInfo.InvariantCulture) + ")", parent.FontUse, parent.TextBrush, right, dy);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, right + sizeF.Width + 1.0f, dy);
                right += (int)(sizeF.Width + fMark + 5.0f);
            }
            if (this.showIC)
            {
                // The main IC label lists countCL, countBL and countLS in that order. It is drawn
                // in brushCL, which makes it the key for that line.
                sizeF = e.Graphics.MeasureString("IC(" + this.countCL + "," + this.countBL + "," + this.countLS + ")", parent.FontUse);
                if (right + (int)sizeF.Width + fMark > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("IC(" + this.countCL + "," + this.countBL + "," + this.countLS + ")", parent.FontUse, this.brushCL, right, dy);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, right + sizeF.Width + 1.0f, dy);
                right += (int)(sizeF.Width + fMark + 5.0f);
                // Four unmarked keys follow: Base Line, Lagging, Leading A and Leading B, each in
                // its own brush. Each one wraps independently, so the group can split across rows.
                sizeF = e.Graphics.MeasureString("Base Line", parent.FontUse);
                if (right + (int)sizeF.Width > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("Base Line", parent.FontUse, this.brushBL, right, dy);
                right += (int)(sizeF.Width + 5.0f);
                sizeF = e.Graphics.MeasureString("Lagging", parent.FontUse);
                if (right + (int)sizeF.Width > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("Lagging", parent.FontUse, this.brushLS, right, dy);
                right += (int)(sizeF.Width + 5.0f);
                sizeF = e.Graphics.MeasureString("Leading A", parent.FontUse);
                if (right + (int)sizeF.Width > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("Leading A", parent.FontUse, this.brushLSA, right, dy);
                right += (int)(sizeF.Width + 5.0f);
                sizeF = e.Graphics.MeasureString("Leading B", parent.FontUse);
                if (right + (int)sizeF.Width > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("Leading B", parent.FontUse, this.brushLSB, right, dy);
                right += (int)(sizeF.Width + 5.0f);
            }
            // For Sale is the last possible entry. Like Candle Stick, it is drawn in the plain
            // text brush with a delete mark.
            if (this.showForSale)
            {
                sizeF = e.Graphics.MeasureString("For Sale", parent.FontUse);
                if (right + (int)sizeF.Width + fMark > this.Size.Width - parent.PaddingRight)
                {
                    right = parent.PaddingLeft + 5;
                    dy += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("For Sale", parent.FontUse, parent.TextBrush, right, dy);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, right + sizeF.Width + 1.0f, dy);
                right += (int)(sizeF.Width + fMark + 5.0f);
            }

            // Only the x position after the last label is returned. The row offset in dy is local,
            // so the caller cannot tell from this value how many rows were used. If nothing is
            // enabled, the base value passes through unchanged.
            return right;
        }
    }
}
