/*
 * Handles the legend row of the main chart and the visibility of each indicator. A mouse click is
 * resolved by laying out the legend labels again, in a fixed order, with the same wrapping
 * arithmetic, and comparing the click point with each computed box. A hit on a label opens that
 * indicator's settings dialog, and a hit just right of it hides the indicator. The config dialog
 * and named-indicator requests change the same show flags. Every path that changes visibility ends
 * the same way: Set with the parent's items where an indicator needs it, CalcFuture when the
 * Ichimoku flag changes, then Invalidate and Save on the parent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TellaVio.Dialog;

namespace TellaVio.Component
{
    public partial class Main : ChartComponentBase, ObjectListDialogDelegate, CandleStickSettingDialogDelegate, LineSettingDialogDelegate, BarSettingDialogDelegate, MovingAverageSettingDialogDelegate, ForSaleSettingDialogDelegate, ParabolicSARSettingDialogDelegate, IchimokuCloudSettingDialogDelegate
    {
		/// <summary>
		/// Returns the horizontal position after the last legend label, continuing from the
		/// position the base class returns. Label positions are not stored anywhere; every click
		/// recomputes them from the current flags, parameters and font, so a label's box moves
		/// whenever an earlier label is shown, hidden or renamed. Each visible indicator occupies a
		/// label box and, for top-level entries, a remove strip after it; clicks outside all boxes
		/// change nothing.
		/// </summary>
		public override int OnMouseClick(MouseEventArgs e)
        {
            // Vertical offset of the first legend row inside the component; each wrap adds one row
            // height to it.
            int top = 6;
            // The base class handles its own part of the legend first, and its return value is the
            // x where this class's labels start.
            int x = base.OnMouseClick(e);

            // Click coordinates converted from parent space into this component's space, matching
            // the space x and top are computed in.
            int cx = e.X - Location.X;
            int cy = e.Y - Location.Y;

            SizeF size;
            // A Graphics from the parent is needed only to measure label widths in the parent's
            // font; it is disposed before returning.
            System.Drawing.Graphics graph = this.parent.CreateGraphics();
            size = graph.MeasureString("x", this.parent.FontUse);
            // Width of the remove strip that follows each top-level label: the measured width of
            // "x" plus one pixel of gap.
            float padY = size.Width + 1.0f;

            // Each block below follows one pattern: measure the label, wrap to a new row if label
            // plus remove strip would cross the right padding, test the label box, test the remove
            // strip, then advance x. Blocks run in the same order whether or not the click
            // matched, so later boxes sit where they were laid out before this click.
            if (this.showMain)
            {
                size = graph.MeasureString("Candle Stick", this.parent.FontUse);
                // Wrap rule, for example with a component width of 600, PaddingRight 50 and x 520:
                // a label 30 wide plus padY 8 reaches 558, which is past 550, so x resets to
                // PaddingLeft + 5 and top moves down by FontUse.Height + 3.
                if (x + (int)size.Width + padY > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                // Label box is [x, x + width) horizontally and [top, top + font height + 3)
                // vertically; the remove strip starts at x + width + 1, so one click cannot hit
                // both.
                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowCandleStickSetting();
                }
                // Hiding only clears the flag, repaints and saves; this pass still advances x by
                // this label's width, so the remaining hit tests in this same click use the layout
                // from before the hide.
                if (cx >= x + size.Width + 1 && cx < x + size.Width + padY && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.showMain = false;
                    this.parent.Invalidate();
                    this.parent.Save();
                }

                // The cast truncates the float sum, for example a width of 40.6 plus padY of 8.2
                // plus 5 gives 53.8 and x advances by 53.
                x += (int)(size.Width + padY + 5);
            }

            // Same measure, wrap, hit test and advance steps as the block above, for the
            // close-line style.
            if (this.showCloseLine)
            {
                size = graph.MeasureString("Close Line", this.parent.FontUse);
                if (x + (int)size.Width + padY > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowCloseLineSetting();
                }
                if (cx >= x + size.Width + 1 && cx < x + size.Width + padY && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.showCloseLine = false;
                    this.parent.Invalidate();
                    this.parent.Save();
                }

                x += (int)(size.Width + padY + 5);
            }

            // Same pattern for the bar style.
            if (this.showBar)
            {
                size = graph.MeasureString("Bar", this.parent.FontUse);
                if (x + (int)size.Width + padY > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowBarSetting();
                }
                if (cx >= x + size.Width + 1 && cx < x + size.Width + padY && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.showBar = false;
                    this.parent.Invalidate();
                    this.parent.Save();
                }

                x += (int)(size.Width + padY + 5);
            }

            // Same pattern for the flow style.
            if (this.showFlow)
            {
                size = graph.MeasureString("Flow", this.parent.FontUse);
                if (x + (int)size.Width + padY > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    OnShowFlowSetting();
                }
                if (cx >= x + size.Width + 1 && cx < x + size.Width + padY && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.showFlow = false;
                    this.parent.Invalidate();
                    this.parent.Save();
                }

                x += (int)(size.Width + padY + 5);
            }

            // The Net label includes its three parameters, so its width, and every label after it,
            // changes when those values change.
            if (this.showNet)
            {
                size = graph.MeasureString("Net(" + this.countNet + "," + this.durationNet + "," + this.lengthNet + ")", this.parent.FontUse);
                if (x + (int)size.Width + padY > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowNetSetting();
                }
                // Hiding Net also calls Set with the parent's items before repainting, unlike the
                // simpler entries above.
                if (cx >= x + size.Width + 1 && cx < x + size.Width + padY && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.showNet = false;
                    this.Set(this.parent.Items);
                    this.parent.Invalidate();
                    this.parent.Save();
                }

                x += (int)(size.Width + padY + 5);
            }

            // The five SMA slots are independent flags; each label shows its own period, for
            // example "SMA25".
            if (this.showSMA1)
            {
                // Label text is the prefix plus the period count, so two slots with the same
                // period produce identical labels in different boxes.
                size = graph.MeasureString("SMA" + this.countSMA1, this.parent.FontUse);
                if (x + (int)size.Width + padY > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowSMA1Setting();
                }
                if (cx >= x + size.Width + 1 && cx < x + size.Width + padY && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.showSMA1 = false;
                    this.parent.Invalidate();
                    this.parent.Save();
                }

                x += (int)(size.Width + padY + 5);
            }

            if (this.showSMA2)
            {
                size = graph.MeasureString("SMA" + this.countSMA2, this.parent.FontUse);
                if (x + (int)size.Width + padY > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowSMA2Setting();
                }
                if (cx >= x + size.Width + 1 && cx < x + size.Width + padY && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.showSMA2 = false;
                    this.parent.Invalidate();
                    this.parent.Save();
                }

                x += (int)(size.Width + padY + 5);
            }

            if (this.showSMA3)
            {
                size = graph.MeasureString("SMA" + this.countSMA3, this.parent.FontUse);
                if (x + (int)size.Width + padY > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowSMA3Setting();
                }
                if (cx >= x + size.Width + 1 && cx < x + size.Width + padY && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.showSMA3 = false;
                    this.parent.Invalidate();
                    this.parent.Save();
                }

                x += (int)(size.Width + padY + 5);
            }

            if (this.showSMA4)
            {
                size = graph.MeasureString("SMA" + this.countSMA4, this.parent.FontUse);
                if (x + (int)size.Width + padY > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowSMA4Setting();
                }
                if (cx >= x + size.Width + 1 && cx < x + size.Width + padY && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.showSMA4 = false;
                    this.parent.Invalidate();
                    this.parent.Save();
                }

                x += (int)(size.Width + padY + 5);
            }

            if (this.showSMA5)
            {
                size = graph.MeasureString("SMA" + this.countSMA5, this.parent.FontUse);
                if (x + (int)size.Width + padY > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowSMA5Setting();
                }
                if (cx >= x + size.Width + 1 && cx < x + size.Width + padY && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.showSMA5 = false;
                    this.parent.Invalidate();
                    this.parent.Save();
                }

                x += (int)(size.Width + padY + 5);
            }

            // The EMA slots follow the SMA pattern with their own flags and periods.
            if (this.showEMA1)
            {
                size = graph.MeasureString("EMA" + this.countEMA1, this.parent.FontUse);
                if (x + (int)size.Width + padY > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowEMA1Setting();
                }
                if (cx >= x + size.Width + 1 && cx < x + size.Width + padY && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.showEMA1 = false;
                    this.parent.Invalidate();
                    this.parent.Save();
                }

                x += (int)(size.Width + padY + 5);
            }

            if (this.showEMA2)
            {
                size = graph.MeasureString("EMA" + this.countEMA2, this.parent.FontUse);
                if (x + (int)size.Width + padY > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowEMA2Setting();
                }
                if (cx >= x + size.Width + 1 && cx < x + size.Width + padY && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.showEMA2 = false;
                    this.parent.Invalidate();
                    this.parent.Save();
                }

                x += (int)(size.Width + padY + 5);
            }

            if (this.showEMA3)
            {
                size = graph.MeasureString("EMA" + this.countEMA3, this.parent.FontUse);
                if (x + (int)size.Width + padY > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowEMA3Setting();
                }
                if (cx >= x + size.Width + 1 && cx < x + size.Width + padY && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.showEMA3 = false;
                    this.parent.Invalidate();
                    this.parent.Save();
                }

                x += (int)(size.Width + padY + 5);
            }

            if (this.showEMA4)
            {
                size = graph.MeasureString("EMA" + this.countEMA4, this.parent.FontUse);
                if (x + (int)size.Width + padY > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowEMA4Setting();
                }
                if (cx >= x + size.Width + 1 && cx < x + size.Width + padY && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.showEMA4 = false;
                    this.parent.Invalidate();
                    this.parent.Save();
                }

                x += (int)(size.Width + padY + 5);
            }

            if (this.showEMA5)
            {
                size = graph.MeasureString("EMA" + this.countEMA5, this.parent.FontUse);
                if (x + (int)size.Width + padY > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowEMA5Setting();
                }
                if (cx >= x + size.Width + 1 && cx < x + size.Width + padY && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.showEMA5 = false;
                    this.parent.Invalidate();
                    this.parent.Save();
                }

                x += (int)(size.Width + padY + 5);
            }

            // The WMA slots differ from SMA and EMA only in that hiding one also calls Set with
            // the parent's items.
            if (this.showWMA1)
            {
                size = graph.MeasureString("WMA" + this.countWMA1, this.parent.FontUse);
                if (x + (int)size.Width + padY > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowWMA1Setting();
                }
                // Set runs before Invalidate so that the repaint sees whatever Set updates.
                if (cx >= x + size.Width + 1 && cx < x + size.Width + padY && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.showWMA1 = false;
                    this.Set(this.parent.Items);
                    this.parent.Invalidate();
                    this.parent.Save();
                }

                x += (int)(size.Width + padY + 5);
            }

            if (this.showWMA2)
            {
                size = graph.MeasureString("WMA" + this.countWMA2, this.parent.FontUse);
                if (x + (int)size.Width + padY > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowWMA2Setting();
                }
                if (cx >= x + size.Width + 1 && cx < x + size.Width + padY && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.showWMA2 = false;
                    this.Set(this.parent.Items);
                    this.parent.Invalidate();
                    this.parent.Save();
                }

                x += (int)(size.Width + padY + 5);
            }

            if (this.showWMA3)
            {
                size = graph.MeasureString("WMA" + this.countWMA3, this.parent.FontUse);
                if (x + (int)size.Width + padY > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowWMA3Setting();
                }
                if (cx >= x + size.Width + 1 && cx < x + size.Width + padY && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.showWMA3 = false;
                    this.Set(this.parent.Items);
                    this.parent.Invalidate();
                    this.parent.Save();
                }

                x += (int)(size.Width + padY + 5);
            }

            if (this.showWMA4)
            {
                size = graph.MeasureString("WMA" + this.countWMA4, this.parent.FontUse);
                if (x + (int)size.Width + padY > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowWMA4Setting();
                }
                if (cx >= x + size.Width + 1 && cx < x + size.Width + padY && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.showWMA4 = false;
                    this.Set(this.parent.Items);
                    this.parent.Invalidate();
                    this.parent.Save();
                }

                x += (int)(size.Width + padY + 5);
            }

            if (this.showWMA5)
            {
                size = graph.MeasureString("WMA" + this.countWMA5, this.parent.FontUse);
                if (x + (int)size.Width + padY > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowWMA5Setting();
                }
                if (cx >= x + size.Width + 1 && cx < x + size.Width + padY && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.showWMA5 = false;
                    this.Set(this.parent.Items);
                    this.parent.Invalidate();
                    this.parent.Save();
                }

                x += (int)(size.Width + padY + 5);
            }

            // Bollinger Bands take three boxes: the main label with a remove strip, then the upper
            // and lower band labels, which only open settings.
            if (this.showBB)
            {
                // The multiplier is formatted with the invariant culture and two decimals, for
                // example 2 becomes "2.00", so the label width does not depend on the user's
                // locale.
                size = graph.MeasureString("BB(" + this.countBB + "," + multiBB.ToString("#,##0.00", System.Globalization.CultureInfo.InvariantCulture) + ")", this.parent.FontUse);
                if (x + (int)size.Width + padY > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowBBSetting();
                }
                if (cx >= x + size.Width + 1 && cx < x + size.Width + padY && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.showBB = false;
                    this.parent.Invalidate();
                    this.parent.Save();
                }

                // The next two sub-labels start after the main label's remove strip.
                x += (int)(size.Width + padY + 5);

                size = graph.MeasureString("BB Upper", this.parent.FontUse);
                // Sub-labels have no remove strip, so the wrap test and the advance leave out
                // padY.
                if (x + (int)size.Width > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowBBUpperSetting();
                }

                // Advance for a sub-label is width plus 5 only.
                x += (int)(size.Width + 5);

                size = graph.MeasureString("BB Lower", this.parent.FontUse);
                if (x + (int)size.Width > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowBBLowerSetting();
                }

                x += (int)(size.Width + 5);
            }

            // Envelope has the same three-box layout as Bollinger Bands: a main label with remove
            // strip, then upper and lower settings labels.
            if (this.showEnv)
            {
                // The Envelope multiplier uses the same invariant two-decimal formatting as the
                // Bollinger label.
                size = graph.MeasureString("ENV(" + this.countEnv + "," + multiEnv.ToString("#,##0.00", System.Globalization.CultureInfo.InvariantCulture) + ")", this.parent.FontUse);
                if (x + (int)size.Width + padY > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowENVSetting();
                }
                if (cx >= x + size.Width + 1 && cx < x + size.Width + padY && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.showEnv = false;
                    this.parent.Invalidate();
                    this.parent.Save();
                }

                x += (int)(size.Width + padY + 5);

                // Upper and lower Envelope labels have no remove strip and wrap without padY.
                size = graph.MeasureString("ENV Upper", this.parent.FontUse);
                if (x + (int)size.Width > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowENVUpperSetting();
                }

                x += (int)(size.Width + 5);

                size = graph.MeasureString("ENV Lower", this.parent.FontUse);
                if (x + (int)size.Width > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowENVLowerSetting();
                }

                x += (int)(size.Width + 5);
            }

            // Parabolic SAR is a single box whose label shows both acceleration values.
            if (this.showPSar)
            {
                // Both values use the invariant culture with two decimals, for example 0.02
                // becomes "0.02" regardless of locale.
                size = graph.MeasureString("PSAR(" + accelPSar.ToString("#,##0.00", System.Globalization.CultureInfo.InvariantCulture) + "," + accelPSarLimit.ToString("#,##0.00", System.Globalization.CultureInfo.InvariantCulture) + ")", this.parent.FontUse);
                if (x + (int)size.Width + padY > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowPSarSetting();
                }
                // Hiding Parabolic SAR calls Set with the parent's items, like Net and the WMA
                // slots.
                if (cx >= x + size.Width + 1 && cx < x + size.Width + padY && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.showPSar = false;
                    this.Set(this.parent.Items);
                    this.parent.Invalidate();
                    this.parent.Save();
                }

                x += (int)(size.Width + padY + 5);
            }

            // Ichimoku takes five boxes: the main label with its three counts and a remove strip,
            // followed by four settings-only sub-labels.
            if (this.showIC)
            {
                size = graph.MeasureString("IC(" + countCL + "," + countBL + "," + countLS + ")", this.parent.FontUse);
                if (x + (int)size.Width + padY > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowICSetting();
                }
                // Hiding Ichimoku calls the parent's CalcFuture rather than Set, before repainting
                // and saving.
                if (cx >= x + size.Width + 1 && cx < x + size.Width + padY && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.showIC = false;
                    this.parent.CalcFuture();
                    this.parent.Invalidate();
                    this.parent.Save();
                }

                x += (int)(size.Width + padY + 5);

                // The four sub-labels share the settings-only layout: no remove strip, wrap
                // without padY, advance by width plus 5.
                size = graph.MeasureString("Base Line", this.parent.FontUse);
                if (x + (int)size.Width > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowICBaseLineSetting();
                }

                x += (int)(size.Width + 5);

                size = graph.MeasureString("Lagging", this.parent.FontUse);
                if (x + (int)size.Width > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowICLaggingSetting();
                }

                x += (int)(size.Width + 5);

                size = graph.MeasureString("Leading A", this.parent.FontUse);
                if (x + (int)size.Width > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowICLeadingASetting();
                }

                x += (int)(size.Width + 5);

                size = graph.MeasureString("Leading B", this.parent.FontUse);
                if (x + (int)size.Width > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowICLeadingBSetting();
                }

                x += (int)(size.Width + 5);
            }

            // For Sale is the last label; its box uses the same pattern as the single-box entries.
            if (this.showForSale)
            {
                size = graph.MeasureString("For Sale", this.parent.FontUse);
                if (x + (int)size.Width + padY > this.Size.Width - this.parent.PaddingRight)
                {
                    x = this.parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                if (cx >= x && cx < x + size.Width && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.OnShowForSaleSetting();
                }
                if (cx >= x + size.Width + 1 && cx < x + size.Width + padY && cy >= top && cy < top + parent.FontUse.Height + 3)
                {
                    this.showForSale = false;
                    this.parent.Invalidate();
                    this.parent.Save();
                }

                x += (int)(size.Width + padY + 5);
            }

            // Disposed only on the normal path; every branch above returns here.
            graph.Dispose();

            // x is the position just after the last visible label, on whatever row it ended on.
            return x;
        }

        /// <summary>
        /// Builds a list of all 25 indicators with their current visibility, shows it in a modal
        /// dialog, and applies the edited list only when the user confirms.
        /// </summary>
        protected override void OnShowConfig()
        {
            // Entry order here is the contract OnApplyConfigData relies on, since it reads entries
            // back by position; inserting or reordering one entry here requires the same change
            // there.
            JArray data = new JArray();
            // The first four entries are the chart styles, which the config dialog lets the user
            // turn on together even though ShowIndicator keeps them exclusive.
            data.Add(this.MakeConfigList("Candle Stick", this.showMain));
            data.Add(this.MakeConfigList("Close Line", this.showCloseLine));
            data.Add(this.MakeConfigList("Bar", this.showBar));
            data.Add(this.MakeConfigList("Flow", this.showFlow));
            data.Add(this.MakeConfigList("Net", this.showNet));
            // Moving-average entries carry their period in the name, as the legend does, so slots
            // can be told apart.
            data.Add(this.MakeConfigList("SMA" + this.countSMA1, this.showSMA1));
            data.Add(this.MakeConfigList("SMA" + this.countSMA2, this.showSMA2));
            data.Add(this.MakeConfigList("SMA" + this.countSMA3, this.showSMA3));
            data.Add(this.MakeConfigList("SMA" + this.countSMA4, this.showSMA4));
            data.Add(this.MakeConfigList("SMA" + this.countSMA5, this.showSMA5));
            data.Add(this.MakeConfigList("EMA" + this.countEMA1, this.showEMA1));
            data.Add(this.MakeConfigList("EMA" + this.countEMA2, this.showEMA2));
            data.Add(this.MakeConfigList("EMA" + this.countEMA3, this.showEMA3));
            data.Add(this.MakeConfigList("EMA" + this.countEMA4, this.showEMA4));
            data.Add(this.MakeConfigList("EMA" + this.countEMA5, this.showEMA5));
            data.Add(this.MakeConfigList("WMA" + this.countWMA1, this.showWMA1));
            data.Add(this.MakeConfigList("WMA" + this.countWMA2, this.showWMA2));
            data.Add(this.MakeConfigList("WMA" + this.countWMA3, this.showWMA3));
            data.Add(this.MakeConfigList("WMA" + this.countWMA4, this.showWMA4));
            data.Add(this.MakeConfigList("WMA" + this.countWMA5, this.showWMA5));
            // These entries use full names rather than the parameterised legend text.
            data.Add(this.MakeConfigList("Bollinger Bands", this.showBB));
            data.Add(this.MakeConfigList("Envelope", this.showEnv));
            data.Add(this.MakeConfigList("Palabolic SAR", this.showPSar));
            data.Add(this.MakeConfigList("Ichimoku Cloud", this.showIC));
            data.Add(this.MakeConfigList("For Sale", this.showForSale));

            // This component is the dialog's delegate, matching the ObjectListDialogDelegate
            // interface in the class declaration.
            ObjectListDialog dialog = new ObjectListDialog(data);
            dialog.Delegate = this;
            // On Cancel or close nothing is applied and the flags stay as they were.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                this.OnApplyConfigData(dialog.getData());
            }
            // The dialog is disposed whether or not it was confirmed.
            dialog.Dispose();
        }

        /// <summary>
        /// Reads the "show" value of each entry in the same order OnShowConfig wrote them; the
        /// array needs at least 25 entries, each holding a boolean "show" value.
        /// </summary>
        public void OnApplyConfigData(JArray data)
        {
            // A single running index keeps reads in sequence; skipping or adding a read shifts
            // every flag after it.
            int index = 0;
            this.showMain = (bool)data[index++]["show"];
            this.showCloseLine = (bool)data[index++]["show"];
            this.showBar = (bool)data[index++]["show"];
            this.showFlow = (bool)data[index++]["show"];
            this.showNet = (bool)data[index++]["show"];
            this.showSMA1 = (bool)data[index++]["show"];
            this.showSMA2 = (bool)data[index++]["show"];
            this.showSMA3 = (bool)data[index++]["show"];
            this.showSMA4 = (bool)data[index++]["show"];
            this.showSMA5 = (bool)data[index++]["show"];
            this.showEMA1 = (bool)data[index++]["show"];
            this.showEMA2 = (bool)data[index++]["show"];
            this.showEMA3 = (bool)data[index++]["show"];
            this.showEMA4 = (bool)data[index++]["show"];
            this.showEMA5 = (bool)data[index++]["show"];
            this.showWMA1 = (bool)data[index++]["show"];
            this.showWMA2 = (bool)data[index++]["show"];
            this.showWMA3 = (bool)data[index++]["show"];
            this.showWMA4 = (bool)data[index++]["show"];
            this.showWMA5 = (bool)data[index++]["show"];
            this.showBB = (bool)data[index++]["show"];
            this.showEnv = (bool)data[index++]["show"];
            this.showPSar = (bool)data[index++]["show"];
            // Ichimoku goes into a local first so the new value can be compared with the current
            // field below.
            bool showIC = (bool)data[index++]["show"];
            this.showForSale = (bool)data[index++]["show"];

            // CalcFuture runs only when Ichimoku visibility actually changes, not on every apply.
            if (this.showIC != showIC)
            {
                this.showIC = showIC;
                this.parent.CalcFuture();
            }

            // Set runs when any of these indicators is visible after the apply, not only when one
            // changed, so confirming the dialog with one WMA slot already on still calls Set.
            if ((this.showNet || this.showWMA1 || this.showWMA2 || this.showWMA3 || this.showWMA4 || this.showWMA5 || this.showPSar) || showIC)
            {
                this.Set(this.parent.Items);
            }
            // Repaint and save follow every apply, even one that changed no flag.
            this.parent.Invalidate();
            this.parent.Save();
        }

        /// <summary>
        /// Turns indicators on by name. The four chart styles are exclusive, and every other name
        /// only adds to what is shown.
        /// </summary>
        public override void ShowIndicator(string indicator)
        {
            // A local copy of the Ichimoku flag lets the shared tail below detect a change and
            // call CalcFuture once.
            bool showIC = this.showIC;
            // Selecting any of Main, CloseLine, Bar or Flow turns that style on and the other
            // three off.
            if ("Main".Equals(indicator))
            {
                this.showMain = true;
                this.showCloseLine = false;
                this.showBar = false;
                this.showFlow = false;
            }
            else if ("CloseLine".Equals(indicator))
            {
                this.showMain = false;
                this.showCloseLine = true;
                this.showBar = false;
                this.showFlow = false;
            }
            else if ("Bar".Equals(indicator))
            {
                this.showMain = false;
                this.showCloseLine = false;
                this.showBar = true;
                this.showFlow = false;
            }
            else if ("Flow".Equals(indicator))
            {
                this.showMain = false;
                this.showCloseLine = false;
                this.showBar = false;
                this.showFlow = true;
            }
            else if ("Net".Equals(indicator))
            {
                // Names from Net onward never clear a flag; hiding these is done from the legend
                // or the config dialog.
                this.showNet = true;
            }
            else if ("SMA".Equals(indicator))
            {
                // The moving-average names turn on only the first three of their five slots; slots
                // 4 and 5 keep their current state.
                this.showSMA1 = true;
                this.showSMA2 = true;
                this.showSMA3 = true;
            }
            else if ("EMA".Equals(indicator))
            {
                this.showEMA1 = true;
                this.showEMA2 = true;
                this.showEMA3 = true;
            }
            else if ("WMA".Equals(indicator))
            {
                this.showWMA1 = true;
                this.showWMA2 = true;
                this.showWMA3 = true;
            }
            else if ("BB".Equals(indicator))
            {
                this.showBB = true;
            }
            else if ("ENV".Equals(indicator))
            {
                this.showEnv = true;
            }
            else if ("PSAR".Equals(indicator))
            {
                this.showPSar = true;
            }
            else if ("IC".Equals(indicator))
            {
                // Only the local changes here; the field is updated in the shared tail so
                // CalcFuture runs on a real change.
                showIC = true;
            }
            else if ("ForSale".Equals(indicator))
            {
                this.showForSale = true;
            }

            // If Ichimoku was already visible, asking for it again does not recompute.
            if (this.showIC != showIC)
            {
                this.showIC = showIC;
                this.parent.CalcFuture();
            }

            // Same condition as in OnApplyConfigData: Set runs whenever any of these indicators is
            // visible, including for a name that matched no branch.
            if ((this.showNet || this.showWMA1 || this.showWMA2 || this.showWMA3 || this.showWMA4 || this.showWMA5 || this.showPSar) || showIC)
            {
                this.Set(this.parent.Items);
            }
            // An unrecognised name still reaches the repaint and save.
            this.parent.Invalidate();
            this.parent.Save();
        }
    }
}
