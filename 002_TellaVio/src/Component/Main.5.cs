/*
 * Lets the user edit the pens, brushes and indicator parameters that Main draws with, through
 * modal setting dialogs. Every opener except the Parabolic SAR one stamps its dialog's Tag with an
 * integer naming the series it edits. It then sets this as the dialog's Delegate, loads fixed
 * default values and the current values, and shows the dialog modally. When the user presses OK,
 * the opener passes the dialog to the matching public OnApply method, which switches on the same
 * Tag to choose which fields to overwrite and then asks the parent to repaint and save. Tag
 * numbers must therefore agree between each opener and its apply switch, and each opener disposes
 * its own dialog after ShowDialog returns.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using TellaVio;
using TellaVio.Component;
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
        /// <summary>
        /// Opens the candlestick style dialog with tag 1, which OnApplyCandleStickSetting maps to
        /// penUp and penDown, brushUp and brushDown, and the hollowUp and hollowDown flags.
        /// </summary>
        private void OnShowCandleStickSetting()
        {
            CandleStickSettingDialog dialog = new CandleStickSettingDialog();
            dialog.Tag         = 1;
            dialog.Delegate    = this;

            // The Default values are fixed constants handed to the dialog next to the current
            // values loaded below; they are not read from any field, so changing a colour here
            // changes only what the dialog is offered as a default.
            dialog.DefaultRiseColor     = Color.RoyalBlue;
            dialog.DefaultRiseType      = DashStyle.Solid;
            dialog.DefaultRiseTickness  = 1;
            dialog.DefaultRiseFill      = Color.RoyalBlue;
            dialog.DefaultRiseFillType  = 0;
            dialog.DefaultFallColor     = Color.Red;
            dialog.DefaultFallType      = DashStyle.Solid;
            dialog.DefaultFallTickness  = 1;
            dialog.DefaultFallFill      = Color.Red;
            dialog.DefaultFallFillType  = 0;

            dialog.RiseColor            = penUp.Color;
            dialog.RiseType             = penUp.DashStyle;
            // Pen width is a float but the dialog takes an int, so the cast truncates: a pen 2.7
            // wide shows as 2, and pressing OK writes 2.0 back.
            dialog.RiseTickness         = (int)penUp.Width;
            // Fill type codes shared with OnApplyCandleStickSetting are 0 for solid, 1 for hatched
            // and 2 for hollow. The hollow flag wins over the brush kind, so a SolidBrush with
            // hollowUp set reports 2. If brushUp is neither kind, both branches are skipped and
            // RiseFill and RiseFillType keep whatever value the dialog held before.
            if ( brushUp is SolidBrush )
            {
                dialog.RiseFill         = (brushUp as SolidBrush).Color;
                dialog.RiseFillType     = ( hollowUp ? 2 : 0 );
            }
            else if ( brushUp is HatchBrush )
            {
                // For a hatched brush the fill colour is its foreground colour. The transparent
                // background that the apply step gives every new hatch is not passed to the
                // dialog.
                dialog.RiseFill         = (brushUp as HatchBrush).ForegroundColor;
                dialog.RiseFillType     = ( hollowUp ? 2 : 1 );
            }
            dialog.FallColor            = penDown.Color;
            dialog.FallType             = penDown.DashStyle;
            dialog.FallTickness         = (int)penDown.Width;
            // The falling side follows the same rules, using brushDown and hollowDown.
            if ( brushDown is SolidBrush )
            {
                dialog.FallFill         = (brushDown as SolidBrush).Color;
                dialog.FallFillType     = ( hollowDown ? 2 : 0 );
            }
            else if ( brushDown is HatchBrush )
            {
                dialog.FallFill         = (brushDown as HatchBrush).ForegroundColor;
                dialog.FallFillType     = ( hollowDown ? 2 : 1 );
            }
            // Called only after every current value has been loaded into the dialog.
            dialog.ApplyDisable();
            
            // ShowDialog blocks until the dialog closes. In this method only an OK result leads to
            // OnApplyCandleStickSetting.
            if ( dialog.ShowDialog() == DialogResult.OK )
            {
                OnApplyCandleStickSetting(dialog);
            }
            // A form shown with ShowDialog is hidden, not disposed, when it closes, so it is
            // disposed here. Any values it held were already copied out by the apply call above.
            dialog.Dispose();
        }

        /// <summary>
        /// Reuses the candlestick dialog for bar charts with tag 2. Bars use only pens, so the fill
        /// fields copy the pen colour with fill type 0, and case 2 of OnApplyCandleStickSetting
        /// never reads them.
        /// </summary>
        private void OnShowBarSetting()
        {
            CandleStickSettingDialog dialog = new CandleStickSettingDialog();
            dialog.Tag         = 2;
            dialog.Delegate    = this;

            dialog.DefaultRiseColor     = Color.RoyalBlue;
            dialog.DefaultRiseType      = DashStyle.Solid;
            dialog.DefaultRiseTickness  = 1;
            dialog.DefaultRiseFill      = Color.RoyalBlue;
            dialog.DefaultRiseFillType  = 0;
            dialog.DefaultFallColor     = Color.Red;
            dialog.DefaultFallType      = DashStyle.Solid;
            dialog.DefaultFallTickness  = 1;
            dialog.DefaultFallFill      = Color.Red;
            dialog.DefaultFallFillType  = 0;

            dialog.RiseColor            = penBarUp.Color;
            dialog.RiseType             = penBarUp.DashStyle;
            // Same truncating cast as for candles: a fractional bar pen width is shown and written
            // back as a whole number.
            dialog.RiseTickness         = (int)penBarUp.Width;
            dialog.RiseFill             = penBarUp.Color;
            dialog.RiseFillType         = 0;
            dialog.FallColor            = penBarDown.Color;
            dialog.FallType             = penBarDown.DashStyle;
            dialog.FallTickness         = (int)penBarDown.Width;
            dialog.FallFill             = penBarDown.Color;
            dialog.FallFillType         = 0;
            dialog.ApplyDisable();
            
            if ( dialog.ShowDialog() == DialogResult.OK )
            {
                OnApplyCandleStickSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Applies a candlestick or bar dialog according to its Tag, which is unboxed as int and
        /// must therefore hold a boxed int. A tag other than 1 or 2 matches no case and changes no
        /// style, but the parent is still repainted and saved.
        /// </summary>
        public void OnApplyCandleStickSetting(CandleStickSettingDialog dialog)
        {
            switch( (int)dialog.Tag )
            {
                case 1:
                    penUp.Color         = dialog.RiseColor;
                    // The rise text colour follows the rise pen colour, so items drawn with textUp
                    // share the outline colour.
                    textUp.Color        = dialog.RiseColor;
                    penUp.DashStyle     = dialog.RiseType;
                    // The dialog's integer thickness becomes the pen width, so widths written
                    // through this dialog are always whole numbers.
                    penUp.Width         = (float)dialog.RiseTickness;
                    // A fill type outside 0 to 2 matches no case, which leaves both brushUp and
                    // hollowUp unchanged.
                    switch( dialog.RiseFillType )
                    {
                        // For a solid fill, a hatched brush must be replaced because the brush
                        // kind changes. An existing SolidBrush is recoloured in place because its
                        // Color is settable.
                        case 0:
                            if ( brushUp is HatchBrush )
                            {
                                brushUp.Dispose();
                                brushUp         = new SolidBrush(dialog.RiseFill);
                            }
                            else if ( brushUp is SolidBrush )
                            {
                                (brushUp as SolidBrush).Color           = dialog.RiseFill;
                            }
                            hollowUp                                    = false;
                            break;
                        // HatchBrush colours are read-only in System.Drawing, so brushUp is
                        // disposed and rebuilt even when it is already hatched. For example,
                        // choosing Green yields a BackwardDiagonal hatch of green lines on a
                        // transparent background.
                        case 1:
                            brushUp.Dispose();
                            brushUp         = new HatchBrush(HatchStyle.BackwardDiagonal,dialog.RiseFill,Color.Transparent);
                            hollowUp                                    = false;
                            break;
                        // Hollow only sets the flag. brushUp keeps its previous kind and colour
                        // and the dialog's RiseFill is not stored, so reopening the dialog shows
                        // type 2 with the old brush colour.
                        case 2:
                            hollowUp                                    = true;
                            break;
                    }
                    
                    // The falling side repeats the rising-side steps using penDown, textDown,
                    // brushDown and hollowDown, with the same codes and the same rebuild rule for
                    // hatched brushes.
                    penDown.Color       = dialog.FallColor;
                    textDown.Color      = dialog.FallColor;
                    penDown.DashStyle   = dialog.FallType;
                    penDown.Width       = (float)dialog.FallTickness;
                    switch( dialog.FallFillType )
                    {
                        case 0:
                            if ( brushDown is HatchBrush )
                            {
                                brushDown.Dispose();
                                brushDown       = new SolidBrush(dialog.FallFill);
                            }
                            else if ( brushDown is SolidBrush )
                            {
                                (brushDown as SolidBrush).Color         = dialog.FallFill;
                            }
                            hollowDown                                  = false;
                            break;
                        case 1:
                            // Disposed before being replaced so that the old GDI+ brush is
                            // released rather than left for the finalizer.
                            brushDown.Dispose();
                            brushDown       = new HatchBrush(HatchStyle.BackwardDiagonal,dialog.FallFill,Color.Transparent);
                            hollowDown                                  = false;
                            break;
                        // As on the rising side, hollow leaves brushDown untouched and discards
                        // the dialog's FallFill.
                        case 2:
                            hollowDown                                  = true;
                            break;
                    }
                    break;
                // Bars take only the outline colour, dash style and width, and their text colours
                // follow the pens. The dialog's fill values are ignored.
                case 2:
                    penBarUp.Color          = dialog.RiseColor;
                    textBarUp.Color         = dialog.RiseColor;
                    penBarUp.DashStyle      = dialog.RiseType;
                    penBarUp.Width          = (float)dialog.RiseTickness;

                    penBarDown.Color        = dialog.FallColor;
                    textBarDown.Color       = dialog.FallColor;
                    penBarDown.DashStyle    = dialog.FallType;
                    penBarDown.Width        = (float)dialog.FallTickness;
                    break;
            }
            
            // Repaints and then persists for every tag, including one that matched no case.
            parent.Invalidate();
            parent.Save();
        }

        /// <summary>
        /// Opens the close-line dialog with tag 1. Fill is fixed at Black because
        /// OnApplyLineSetting never reads it.
        /// </summary>
        private void OnShowCloseLineSetting()
        {
            LineSettingDialog dialog = new LineSettingDialog();
            dialog.Tag = 1;
            dialog.Delegate    = this;

            dialog.DefaultColor         = Color.DeepPink;
            dialog.DefaultType          = DashStyle.Solid;
            dialog.DefaultTickness      = 1;
            dialog.DefaultFill          = Color.Black;

            dialog.Color                = penCloseLine.Color;
            dialog.Type                 = penCloseLine.DashStyle;
            // Truncates the float width to an int, as the other openers do.
            dialog.Tickness             = (int)penCloseLine.Width;
            dialog.Fill                 = Color.Black;
            dialog.ApplyDisable();
            
            if ( dialog.ShowDialog() == DialogResult.OK )
            {
                OnApplyLineSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Maps line dialog tags to style fields: 1 is the close line, 2 and 3 the upper and lower
        /// Bollinger bands, 4 and 5 the upper and lower envelopes, and 6 to 9 the BL, LS, LSA and
        /// LSB fields. In every case the pen and the brush with the matching suffix receive the
        /// same colour. No opener in this file uses tags 6 to 9.
        /// </summary>
        public void OnApplyLineSetting(LineSettingDialog dialog)
        {
            switch( (int)dialog.Tag )
            {
                case 1:
                    penCloseLine.Color      = dialog.Color;
                    // The brush takes the pen colour, so anything drawn with brushCloseLine
                    // matches the line; the dialog has no separate colour for it.
                    brushCloseLine.Color    = dialog.Color;
                    penCloseLine.DashStyle  = dialog.Type;
                    penCloseLine.Width      = (float)dialog.Tickness;
                    break;
                case 2:
                    penBBUpper.Color        = dialog.Color;
                    brushBBUpper.Color      = dialog.Color;
                    penBBUpper.DashStyle    = dialog.Type;
                    penBBUpper.Width        = (float)dialog.Tickness;
                    break;
                case 3:
                    penBBLower.Color        = dialog.Color;
                    brushBBLower.Color      = dialog.Color;
                    penBBLower.DashStyle    = dialog.Type;
                    penBBLower.Width        = (float)dialog.Tickness;
                    break;
                case 4:
                    penEnvUp.Color          = dialog.Color;
                    brushEnvUp.Color        = dialog.Color;
                    penEnvUp.DashStyle      = dialog.Type;
                    penEnvUp.Width          = (float)dialog.Tickness;
                    break;
                case 5:
                    penEnvDown.Color        = dialog.Color;
                    brushEnvDown.Color      = dialog.Color;
                    penEnvDown.DashStyle    = dialog.Type;
                    penEnvDown.Width        = (float)dialog.Tickness;
                    break;
                case 6:
                    penBL.Color             = dialog.Color;
                    brushBL.Color           = dialog.Color;
                    penBL.DashStyle         = dialog.Type;
                    penBL.Width             = (float)dialog.Tickness;
                    break;
                case 7:
                    penLS.Color             = dialog.Color;
                    brushLS.Color           = dialog.Color;
                    penLS.DashStyle         = dialog.Type;
                    penLS.Width             = (float)dialog.Tickness;
                    break;
                // LSA and LSB also own a fill brush that is derived from the line colour rather
                // than chosen separately.
                case 8:
                    penLSA.Color            = dialog.Color;
                    brushLSA.Color          = dialog.Color;
                    // The fill is the chosen colour at alpha 128, about half opacity; picking Red
                    // (255,0,0) gives ARGB (128,255,0,0). The value is read back from brushLSA, so
                    // that brush must be updated on the line above first.
                    brushFillLSA.Color      = Color.FromArgb(128,brushLSA.Color);
                    penLSA.DashStyle        = dialog.Type;
                    penLSA.Width            = (float)dialog.Tickness;
                    break;
                case 9:
                    penLSB.Color            = dialog.Color;
                    brushLSB.Color          = dialog.Color;
                    // Same half-opacity derivation for LSB, which likewise depends on brushLSB
                    // being updated first.
                    brushFillLSB.Color      = Color.FromArgb(128,brushLSB.Color);
                    penLSB.DashStyle        = dialog.Type;
                    penLSB.Width            = (float)dialog.Tickness;
                    break;
            }
                
            // Repaints and persists even when the tag matched no case.
            parent.Invalidate();
            parent.Save();
        }

        /// <summary>
        /// Opens the flow bar dialog with tag 1. Unlike the line dialogs, BarSettingDialog carries
        /// its own fill colour, which is stored in brushFlow rather than copied from the pen.
        /// </summary>
        private void OnShowFlowSetting()
        {
            BarSettingDialog dialog = new BarSettingDialog();
            dialog.Tag = 1;
            dialog.Delegate    = this;

            dialog.DefaultColor         = Color.ForestGreen;
            dialog.DefaultType          = DashStyle.Solid;
            dialog.DefaultTickness      = 1;
            dialog.DefaultFill          = Color.ForestGreen;
            
            dialog.Color                = penFlow.Color;
            dialog.Type                 = penFlow.DashStyle;
            dialog.Tickness             = (int)penFlow.Width;
            dialog.Fill                 = brushFlow.Color;
            dialog.ApplyDisable();
            
            if ( dialog.ShowDialog() == DialogResult.OK )
            {
                OnApplyBarSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Handles only tag 1. The pen and brushFlow are set independently from the dialog's Color
        /// and Fill, and any other tag goes straight to repaint and save.
        /// </summary>
        public void OnApplyBarSetting(BarSettingDialog dialog)
        {
            switch( (int)dialog.Tag )
            {
                case 1:
                    penFlow.Color           = dialog.Color;
                    penFlow.DashStyle       = dialog.Type;
                    penFlow.Width           = (float)dialog.Tickness;
                    brushFlow.Color         = dialog.Fill;
                    break;
            }
                
            parent.Invalidate();
            parent.Save();
        }

        /// <summary>
        /// Opens the settings for SMA slot 1 with tag 1. All fifteen SMA, EMA and WMA openers use
        /// the same dialog type and apply method, so only the Tag tells them apart: SMA uses 1 to
        /// 5, EMA 6 to 10 and WMA 11 to 15. Each slot number has the same default colour and period
        /// in all three families: 5 Magenta, 20 RoyalBlue, 60 Red, 120 SeaGreen and 240 Violet.
        /// </summary>
        private void OnShowSMA1Setting()
        {
            MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();
            dialog.Tag = 1;
            dialog.Delegate    = this;

            dialog.DefaultColor         = Color.Magenta;
            dialog.DefaultType          = DashStyle.Solid;
            dialog.DefaultTickness      = 1;
            dialog.DefaultFill          = Color.Black;
            // DefaultMovingAverage is a fixed period offered as the default; the current period
            // comes from countSMA1 below.
            dialog.DefaultMovingAverage = 5;

            dialog.Color                = penSMA1.Color;
            dialog.Type                 = penSMA1.DashStyle;
            dialog.Tickness             = (int)penSMA1.Width;
            // Fill is always passed as Black to moving-average dialogs rather than read from a
            // field.
            dialog.Fill                 = Color.Black;
            dialog.MovingAverage        = countSMA1;
            dialog.ApplyDisable();
            
            if ( dialog.ShowDialog() == DialogResult.OK )
            {
                OnApplyMovingAverageSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// SMA slot 2 uses tag 2 and a default period of 20.
        /// </summary>
        private void OnShowSMA2Setting()
        {
            MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();
            dialog.Tag = 2;
            dialog.Delegate    = this;

            dialog.DefaultColor         = Color.RoyalBlue;
            dialog.DefaultType          = DashStyle.Solid;
            dialog.DefaultTickness      = 1;
            dialog.DefaultFill          = Color.Black;
            dialog.DefaultMovingAverage = 20;

            dialog.Color                = penSMA2.Color;
            dialog.Type                 = penSMA2.DashStyle;
            dialog.Tickness             = (int)penSMA2.Width;
            dialog.Fill                 = Color.Black;
            dialog.MovingAverage        = countSMA2;
            dialog.ApplyDisable();
            
            if ( dialog.ShowDialog() == DialogResult.OK )
            {
                OnApplyMovingAverageSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// SMA slot 3 uses tag 3 and a default period of 60.
        /// </summary>
        private void OnShowSMA3Setting()
        {
            MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();
            dialog.Tag = 3;
            dialog.Delegate    = this;

            dialog.DefaultColor         = Color.Red;
            dialog.DefaultType          = DashStyle.Solid;
            dialog.DefaultTickness      = 1;
            dialog.DefaultFill          = Color.Black;
            dialog.DefaultMovingAverage = 60;

            dialog.Color                = penSMA3.Color;
            dialog.Type                 = penSMA3.DashStyle;
            dialog.Tickness             = (int)penSMA3.Width;
            dialog.Fill                 = Color.Black;
            dialog.MovingAverage        = countSMA3;
            dialog.ApplyDisable();
            
            if ( dialog.ShowDialog() == DialogResult.OK )
            {
                OnApplyMovingAverageSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// SMA slot 4 uses tag 4 and a default period of 120.
        /// </summary>
        private void OnShowSMA4Setting()
        {
            MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();
            dialog.Tag = 4;
            dialog.Delegate    = this;

            dialog.DefaultColor         = Color.SeaGreen;
            dialog.DefaultType          = DashStyle.Solid;
            dialog.DefaultTickness      = 1;
            dialog.DefaultFill          = Color.Black;
            dialog.DefaultMovingAverage = 120;

            dialog.Color                = penSMA4.Color;
            dialog.Type                 = penSMA4.DashStyle;
            dialog.Tickness             = (int)penSMA4.Width;
            dialog.Fill                 = Color.Black;
            dialog.MovingAverage        = countSMA4;
            dialog.ApplyDisable();
            
            if ( dialog.ShowDialog() == DialogResult.OK )
            {
                OnApplyMovingAverageSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// SMA slot 5 uses tag 5 and a default period of 240.
        /// </summary>
        private void OnShowSMA5Setting()
        {
            MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();
            dialog.Tag = 5;
            dialog.Delegate    = this;

            dialog.DefaultColor         = Color.Violet;
            dialog.DefaultType          = DashStyle.Solid;
            dialog.DefaultTickness      = 1;
            dialog.DefaultFill          = Color.Black;
            dialog.DefaultMovingAverage = 240;

            dialog.Color                = penSMA5.Color;
            dialog.Type                 = penSMA5.DashStyle;
            dialog.Tickness             = (int)penSMA5.Width;
            dialog.Fill                 = Color.Black;
            dialog.MovingAverage        = countSMA5;
            dialog.ApplyDisable();
            
            if ( dialog.ShowDialog() == DialogResult.OK )
            {
                OnApplyMovingAverageSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// EMA slot 1 uses tag 6. EMA tags continue after the five SMA tags, so EMA slot n uses tag
        /// n plus 5.
        /// </summary>
        private void OnShowEMA1Setting()
        {
            MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();
            dialog.Tag = 6;
            dialog.Delegate    = this;

            dialog.DefaultColor         = Color.Magenta;
            dialog.DefaultType          = DashStyle.Solid;
            dialog.DefaultTickness      = 1;
            dialog.DefaultFill          = Color.Black;
            dialog.DefaultMovingAverage = 5;

            dialog.Color                = penEMA1.Color;
            dialog.Type                 = penEMA1.DashStyle;
            dialog.Tickness             = (int)penEMA1.Width;
            dialog.Fill                 = Color.Black;
            dialog.MovingAverage        = countEMA1;
            dialog.ApplyDisable();
            
            if ( dialog.ShowDialog() == DialogResult.OK )
            {
                OnApplyMovingAverageSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// EMA slot 2 uses tag 7 and a default period of 20.
        /// </summary>
        private void OnShowEMA2Setting()
        {
            MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();
            dialog.Tag = 7;
            dialog.Delegate    = this;

            dialog.DefaultColor         = Color.RoyalBlue;
            dialog.DefaultType          = DashStyle.Solid;
            dialog.DefaultTickness      = 1;
            dialog.DefaultFill          = Color.Black;
            dialog.DefaultMovingAverage = 20;

            dialog.Color                = penEMA2.Color;
            dialog.Type                 = penEMA2.DashStyle;
            dialog.Tickness             = (int)penEMA2.Width;
            dialog.Fill                 = Color.Black;
            dialog.MovingAverage        = countEMA2;
            dialog.ApplyDisable();
            
            if ( dialog.ShowDialog() == DialogResult.OK )
            {
                OnApplyMovingAverageSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// EMA slot 3 uses tag 8 and a default period of 60.
        /// </summary>
        private void OnShowEMA3Setting()
        {
            MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();
            dialog.Tag = 8;
            dialog.Delegate    = this;

            dialog.DefaultColor         = Color.Red;
            dialog.DefaultType          = DashStyle.Solid;
            dialog.DefaultTickness      = 1;
            dialog.DefaultFill          = Color.Black;
            dialog.DefaultMovingAverage = 60;

            dialog.Color                = penEMA3.Color;
            dialog.Type                 = penEMA3.DashStyle;
            dialog.Tickness             = (int)penEMA3.Width;
            dialog.Fill                 = Color.Black;
            dialog.MovingAverage        = countEMA3;
            dialog.ApplyDisable();
            
            if ( dialog.ShowDialog() == DialogResult.OK )
            {
                OnApplyMovingAverageSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// EMA slot 4 uses tag 9 and a default period of 120.
        /// </summary>
        private void OnShowEMA4Setting()
        {
            MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();
            dialog.Tag = 9;
            dialog.Delegate    = this;

            dialog.DefaultColor         = Color.SeaGreen;
            dialog.DefaultType          = DashStyle.Solid;
            dialog.DefaultTickness      = 1;
            dialog.DefaultFill          = Color.Black;
            dialog.DefaultMovingAverage = 120;

            dialog.Color                = penEMA4.Color;
            dialog.Type                 = penEMA4.DashStyle;
            dialog.Tickness             = (int)penEMA4.Width;
            dialog.Fill                 = Color.Black;
            dialog.MovingAverage        = countEMA4;
            dialog.ApplyDisable();
            
            if ( dialog.ShowDialog() == DialogResult.OK )
            {
                OnApplyMovingAverageSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// EMA slot 5 uses tag 10 and a default period of 240.
        /// </summary>
        private void OnShowEMA5Setting()
        {
            MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();
            dialog.Tag = 10;
            dialog.Delegate    = this;

            dialog.DefaultColor         = Color.Violet;
            dialog.DefaultType          = DashStyle.Solid;
            dialog.DefaultTickness      = 1;
            dialog.DefaultFill          = Color.Black;
            dialog.DefaultMovingAverage = 240;

            dialog.Color                = penEMA5.Color;
            dialog.Type                 = penEMA5.DashStyle;
            dialog.Tickness             = (int)penEMA5.Width;
            dialog.Fill                 = Color.Black;
            dialog.MovingAverage        = countEMA5;
            dialog.ApplyDisable();
            
            if ( dialog.ShowDialog() == DialogResult.OK )
            {
                OnApplyMovingAverageSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// WMA slot 1 uses tag 11. WMA slot n uses tag n plus 10, so the three families never share
        /// a tag.
        /// </summary>
        private void OnShowWMA1Setting()
        {
            MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();
            dialog.Tag = 11;
            dialog.Delegate    = this;

            dialog.DefaultColor         = Color.Magenta;
            dialog.DefaultType          = DashStyle.Solid;
            dialog.DefaultTickness      = 1;
            dialog.DefaultFill          = Color.Black;
            dialog.DefaultMovingAverage = 5;

            dialog.Color                = penWMA1.Color;
            dialog.Type                 = penWMA1.DashStyle;
            dialog.Tickness             = (int)penWMA1.Width;
            dialog.Fill                 = Color.Black;
            dialog.MovingAverage        = countWMA1;
            dialog.ApplyDisable();
            
            if ( dialog.ShowDialog() == DialogResult.OK )
            {
                OnApplyMovingAverageSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// WMA slot 2 uses tag 12 and a default period of 20.
        /// </summary>
        private void OnShowWMA2Setting()
        {
            MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();
            dialog.Tag = 12;
            dialog.Delegate    = this;

            dialog.DefaultColor         = Color.RoyalBlue;
            dialog.DefaultType          = DashStyle.Solid;
            dialog.DefaultTickness      = 1;
            dialog.DefaultFill          = Color.Black;
            dialog.DefaultMovingAverage = 20;

            dialog.Color                = penWMA2.Color;
            dialog.Type                 = penWMA2.DashStyle;
            dialog.Tickness             = (int)penWMA2.Width;
            dialog.Fill                 = Color.Black;
            dialog.MovingAverage        = countWMA2;
            dialog.ApplyDisable();
            
            if ( dialog.ShowDialog() == DialogResult.OK )
            {
                OnApplyMovingAverageSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// WMA slot 3 uses tag 13 and a default period of 60.
        /// </summary>
        private void OnShowWMA3Setting()
        {
            MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();
            dialog.Tag = 13;
            dialog.Delegate    = this;

            dialog.DefaultColor         = Color.Red;
            dialog.DefaultType          = DashStyle.Solid;
            dialog.DefaultTickness      = 1;
            dialog.DefaultFill          = Color.Black;
            dialog.DefaultMovingAverage = 60;

            dialog.Color                = penWMA3.Color;
            dialog.Type                 = penWMA3.DashStyle;
            dialog.Tickness             = (int)penWMA3.Width;
            dialog.Fill                 = Color.Black;
            dialog.MovingAverage        = countWMA3;
            dialog.ApplyDisable();
            
            if ( dialog.ShowDialog() == DialogResult.OK )
            {
                OnApplyMovingAverageSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// WMA slot 4 uses tag 14 and a default period of 120.
        /// </summary>
        private void OnShowWMA4Setting()
        {
            MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();
            dialog.Tag = 14;
            dialog.Delegate    = this;

            dialog.DefaultColor         = Color.SeaGreen;
            dialog.DefaultType          = DashStyle.Solid;
            dialog.DefaultTickness      = 1;
            dialog.DefaultFill          = Color.Black;
            dialog.DefaultMovingAverage = 120;

            dialog.Color                = penWMA4.Color;
            dialog.Type                 = penWMA4.DashStyle;
            dialog.Tickness             = (int)penWMA4.Width;
            dialog.Fill                 = Color.Black;
            dialog.MovingAverage        = countWMA4;
            dialog.ApplyDisable();
            
            if ( dialog.ShowDialog() == DialogResult.OK )
            {
                OnApplyMovingAverageSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// WMA slot 5 uses tag 15 and a default period of 240.
        /// </summary>
        private void OnShowWMA5Setting()
        {
            MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();
            dialog.Tag = 15;
            dialog.Delegate    = this;

            dialog.DefaultColor         = Color.Violet;
            dialog.DefaultType          = DashStyle.Solid;
            dialog.DefaultTickness      = 1;
            dialog.DefaultFill          = Color.Black;
            dialog.DefaultMovingAverage = 240;

            dialog.Color                = penWMA5.Color;
            dialog.Type                 = penWMA5.DashStyle;
            dialog.Tickness             = (int)penWMA5.Width;
            dialog.Fill                 = Color.Black;
            dialog.MovingAverage        = countWMA5;
            dialog.ApplyDisable();
            
            if ( dialog.ShowDialog() == DialogResult.OK )
            {
                OnApplyMovingAverageSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Opens the Bollinger middle-line dialog with tag 17; no opener in this file uses tag 16.
        /// Besides the period, this dialog edits a multiplier, defaulting to 2 and loaded from
        /// multiBB. The upper and lower band lines have their own line dialogs, tags 2 and 3.
        /// </summary>
        private void OnShowBBSetting()
        {
            MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();
            dialog.Tag = 17;
            dialog.Delegate    = this;

            dialog.DefaultColor         = Color.OrangeRed;
            dialog.DefaultType          = DashStyle.Solid;
            dialog.DefaultTickness      = 1;
            dialog.DefaultFill          = Color.Black;
            dialog.DefaultMovingAverage = 20;
            // Multiply is a float, so the default is written as 2f.
            dialog.DefaultMultiply      = 2f;

            dialog.Color                = penBB.Color;
            dialog.Type                 = penBB.DashStyle;
            dialog.Tickness             = (int)penBB.Width;
            dialog.Fill                 = Color.Black;
            dialog.MovingAverage        = countBB;
            // The current multiplier comes from multiBB, just as the current period comes from
            // countBB.
            dialog.Multiply             = multiBB;
            dialog.ApplyDisable();
            
            if ( dialog.ShowDialog() == DialogResult.OK )
            {
                OnApplyMovingAverageSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Edits only the upper band line, through a line dialog with tag 2, which
        /// OnApplyLineSetting maps to penBBUpper and brushBBUpper.
        /// </summary>
        private void OnShowBBUpperSetting()
        {
            LineSettingDialog dialog = new LineSettingDialog();
            dialog.Tag = 2;
            dialog.Delegate    = this;

            dialog.DefaultColor         = Color.Orange;
            dialog.DefaultType          = DashStyle.Solid;
            dialog.DefaultTickness      = 1;
            dialog.DefaultFill          = Color.Black;

            dialog.Color                = penBBUpper.Color;
            dialog.Type                 = penBBUpper.DashStyle;
            dialog.Tickness             = (int)penBBUpper.Width;
            dialog.Fill                 = Color.Black;
            dialog.ApplyDisable();
            
            if ( dialog.ShowDialog() == DialogResult.OK )
            {
                OnApplyLineSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Edits only the lower band line, through a line dialog with tag 3, which maps to
        /// penBBLower and brushBBLower.
        /// </summary>
        private void OnShowBBLowerSetting()
        {
            LineSettingDialog dialog = new LineSettingDialog();
            dialog.Tag = 3;
            dialog.Delegate    = this;

            dialog.DefaultColor         = Color.Orange;
            dialog.DefaultType          = DashStyle.Solid;
            dialog.DefaultTickness      = 1;
            dialog.DefaultFill          = Color.Black;

            dialog.Color                = penBBLower.Color;
            dialog.Type                 = penBBLower.DashStyle;
            dialog.Tickness             = (int)penBBLower.Width;
            dialog.Fill                 = Color.Black;
            dialog.ApplyDisable();
            
            if ( dialog.ShowDialog() == DialogResult.OK )
            {
                OnApplyLineSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Opens the envelope centre-line dialog with tag 18, which has the same period and
        /// multiplier defaults as the Bollinger dialog but a Red default colour. Its current values
        /// come from penEnvCenter, countEnv and multiEnv.
        /// </summary>
        private void OnShowENVSetting()
        {
            MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();
            dialog.Tag = 18;
            dialog.Delegate    = this;

            dialog.DefaultColor         = Color.Red;
            dialog.DefaultType          = DashStyle.Solid;
            dialog.DefaultTickness      = 1;
            dialog.DefaultFill          = Color.Black;
            dialog.DefaultMovingAverage = 20;
            dialog.DefaultMultiply      = 2f;

            dialog.Color                = penEnvCenter.Color;
            dialog.Type                 = penEnvCenter.DashStyle;
            dialog.Tickness             = (int)penEnvCenter.Width;
            dialog.Fill                 = Color.Black;
            dialog.MovingAverage        = countEnv;
            dialog.Multiply             = multiEnv;
            dialog.ApplyDisable();
            
            if ( dialog.ShowDialog() == DialogResult.OK )
            {
                OnApplyMovingAverageSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Edits the upper envelope line with line dialog tag 4, which maps to penEnvUp and
        /// brushEnvUp.
        /// </summary>
        private void OnShowENVUpperSetting()
        {
            LineSettingDialog dialog = new LineSettingDialog();
            dialog.Tag = 4;
            dialog.Delegate    = this;

            dialog.DefaultColor         = Color.Magenta;
            dialog.DefaultType          = DashStyle.Solid;
            dialog.DefaultTickness      = 1;
            dialog.DefaultFill          = Color.Black;

            dialog.Color                = penEnvUp.Color;
            dialog.Type                 = penEnvUp.DashStyle;
            dialog.Tickness             = (int)penEnvUp.Width;
            dialog.Fill                 = Color.Black;
            dialog.ApplyDisable();
            
            if ( dialog.ShowDialog() == DialogResult.OK )
            {
                OnApplyLineSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Edits the lower envelope line with line dialog tag 5, which maps to penEnvDown and
        /// brushEnvDown.
        /// </summary>
        private void OnShowENVLowerSetting()
        {
            LineSettingDialog dialog = new LineSettingDialog();
            dialog.Tag = 5;
            dialog.Delegate    = this;

            dialog.DefaultColor         = Color.Magenta;
            dialog.DefaultType          = DashStyle.Solid;
            dialog.DefaultTickness      = 1;
            dialog.DefaultFill          = Color.Black;

            dialog.Color                = penEnvDown.Color;
            dialog.Type                 = penEnvDown.DashStyle;
            dialog.Tickness             = (int)penEnvDown.Width;
            dialog.Fill                 = Color.Black;
            dialog.ApplyDisable();

            if ( dialog.ShowDialog() == DialogResult.OK )
            {
                OnApplyLineSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Parabolic SAR has its own dialog type and apply method, so no Tag is set and nothing
        /// dispatches on one.
        /// </summary>
        private void OnShowPSarSetting()
        {
            ParabolicSARSettingDialog dialog = new ParabolicSARSettingDialog();
            dialog.Delegate = this;

            // The defaults are UpTrend Red, DownTrend RoyalBlue, an acceleration step of 0.02 and
            // a limit of 0.20.
            dialog.DefaultUpTrend           = Color.Red;
            dialog.DefaultDownTrend         = Color.RoyalBlue;
            dialog.DefaultAcceleration      = 0.02f;
            dialog.DefaultLimit             = 0.20f;

            // The colour mapping is crossed: UpTrend is read from brushPSarDown and DownTrend from
            // brushPSarUp. OnApplyParabolicSARSetting crosses them back the same way, so a round
            // trip keeps each brush's colour; changing only one side would swap the two colours.
            dialog.UpTrend                  = brushPSarDown.Color;
            dialog.DownTrend                = brushPSarUp.Color;
            dialog.Acceleration             = accelPSar;
            dialog.Limit                    = accelPSarLimit;
            dialog.ApplyDisable();
            
            if ( dialog.ShowDialog() == DialogResult.OK )
            {
                OnApplyParabolicSARSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Colour changes take effect on the next repaint. Set(parent.Items) is called again only
        /// when the acceleration or the limit differs from the stored value by exact float
        /// comparison. Moving the acceleration from 0.02 to 0.03 triggers the call, while
        /// reapplying unchanged values skips it.
        /// </summary>
        public void OnApplyParabolicSARSetting(ParabolicSARSettingDialog dialog)
        {
            brushPSarDown.Color = dialog.UpTrend;
            brushPSarUp.Color = dialog.DownTrend;
            if ( accelPSar != dialog.Acceleration || accelPSarLimit != dialog.Limit )
            {
                // Stored before Set(parent.Items) is called, so anything Set reads from these two
                // fields sees the new values.
                accelPSar = dialog.Acceleration;
                accelPSarLimit = dialog.Limit;
                Set(parent.Items);
            }

            // Repaints and persists whether or not the items were recomputed, so a colour-only
            // change is also saved.
            parent.Invalidate();
            parent.Save();
        }
    }
}
