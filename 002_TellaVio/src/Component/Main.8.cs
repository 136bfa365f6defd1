/*
 * Restores the chart's drawing settings from a JSON object. Each top-level key (candlestick,
 * closeline, bar, flow, sma1 to sma5, ema1 to ema5, wma1 to wma5, bb, env, psar, net, ic, forsale)
 * holds one section, read in that fixed order. Its values are written into the component's
 * existing show flags, period counts, pens and brushes, mostly by changing those objects in place.
 * Derived brush colors are copied from a pen just after that pen is set, so each copy follows the
 * pen's new value. The whole load runs in one try block, so a bad section stops it partway
 * through.
 */
using System;
using System.Drawing;
using Newtonsoft.Json.Linq;
using TellaVio.Dialog;

namespace TellaVio.Component {
    public partial class Main :
        ChartComponentBase,
        ObjectListDialogDelegate,
        CandleStickSettingDialogDelegate,
        LineSettingDialogDelegate,
        BarSettingDialogDelegate,
        MovingAverageSettingDialogDelegate,
        ForSaleSettingDialogDelegate,
        ParabolicSARSettingDialogDelegate,
        IchimokuCloudSettingDialogDelegate {

        /// <summary>
        /// Takes the parsed settings object and returns nothing. Sections read before a failure
        /// keep their new values; later sections keep their old values, and the exception is not
        /// passed on to the caller.
        /// </summary>
        public override void Load(JObject data) {
            // A missing section makes the cast yield null, so its first indexer throws. A missing
            // key or a wrongly typed value throws at its own cast. Either way the load stops at
            // that point and the rest of the object is not read.
            try {
                // Main
                JObject main = (JObject)data["candlestick"];
                // Each section is expected to hold every key read from it. There are no per-key
                // defaults here; any absent key ends the load at that line.
                showMain = (bool)main["show"];
                // Colors are stored as names and resolved with Color.FromName, so "Red" gives the
                // named red. Write them back as names, not ARGB numbers, for a later load to read
                // them the same way.
                penUp.Color = Color.FromName((String)main["upcolor"]);
                // The integer is cast straight to the GDI+ DashStyle enum: 0 is Solid, 1 is Dash,
                // 2 is Dot. The Pen setter rejects a number outside the enum's range, and that
                // ends the load.
                penUp.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)main["upstyle"]);
                // The key is spelled "tickness" in every section and must match the saved data.
                // The JSON value is converted to int before it becomes the pen's float width, so a
                // saved 2 draws a 2-pixel line.
                penUp.Width = (int)(main["uptickness"]);
                // The up text brush takes its color from the up pen, so it must come after the pen
                // color is set.
                textUp.Color = penUp.Color;
                // Fill style 0 is solid, 1 is hatched and 2 is hollow. Any other number matches no
                // case, which leaves both the brush and the hollow flag as they were.
                int upfillstyle = (int)main["upfillstyle"];
                Color upfillcolor = Color.FromName((String)main["upfill"]);
                switch (upfillstyle) {
                    case 0:
                        // A solid fill reuses the current brush when it is already a SolidBrush
                        // and only recolors it. A hatch brush is disposed and replaced. A brush of
                        // any other type is left unchanged, though the hollow flag is still
                        // cleared.
                        if (brushUp is System.Drawing.Drawing2D.HatchBrush) {
                            brushUp.Dispose(); brushUp = new SolidBrush(upfillcolor);
                        } else if (brushUp is SolidBrush) {
                            ((SolidBrush)brushUp).Color = upfillcolor;
                        }
                        hollowUp = false;
                        break;
                    case 1:
                        // HatchBrush colors cannot be changed after it is created, so style 1
                        // always disposes the old brush and builds a new one, even when the old
                        // one is already a hatch. The background color is transparent, so only the
                        // diagonal lines are painted.
                        brushUp.Dispose();
                        brushUp = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.BackwardDiagonal, upfillcolor, Color.Transparent);
                        hollowUp = false;
                        break;
                    // Hollow mode only sets the flag and leaves the brush as it is, so switching
                    // back to style 0 or 1 later recolors or replaces that same brush.
                    case 2: hollowUp = true; break;
                }
                // The down candle repeats the up candle's steps with the down keys and the down
                // pen, text brush, fill brush and hollow flag.
                penDown.Color = Color.FromName((String)main["downcolor"]);
                penDown.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)main["downstyle"]);
                penDown.Width = (int)(main["downtickness"]);
                textDown.Color = penDown.Color;
                int downfillstyle = (int)main["downfillstyle"];
                Color downfillcolor = Color.FromName((String)main["downfill"]);
                // Fill style 0, 1 and 2 have the same meaning here as on the up side, and
                // unmatched numbers again change nothing.
                switch (downfillstyle) {
                    case 0:
                        if (brushDown is System.Drawing.Drawing2D.HatchBrush) {
                            brushDown.Dispose(); brushDown = new SolidBrush(downfillcolor);
                        } else if (brushDown is SolidBrush) {
                            ((SolidBrush)brushDown).Color = downfillcolor;
                        }
                        hollowDown = false;
                        break;
                    case 1:
                        brushDown.Dispose();
                        brushDown = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.BackwardDiagonal, downfillcolor, Color.Transparent);
                        hollowDown = false;
                        break;
                    case 2: hollowDown = true; break;
                }
                // Close Line
                JObject closeline = (JObject)data["closeline"];
                // The close-line section has a show flag, one color, a dash style and a width. Its
                // brush simply copies the pen color.
                showCloseLine = (bool)closeline["show"];
                penCloseLine.Color = Color.FromName((String)closeline["color"]);
                penCloseLine.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)closeline["style"]);
                penCloseLine.Width = (int)(closeline["tickness"]);
                brushCloseLine.Color = penCloseLine.Color;
                // Bar
                JObject bar = (JObject)data["bar"];
                showBar = (bool)bar["show"];
                // The bar section has separate up and down pens, each with its own color, style
                // and width. Each text brush copies the color of its matching pen.
                penBarUp.Color = Color.FromName((String)bar["upcolor"]);
                penBarUp.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)bar["upstyle"]);
                penBarUp.Width = (int)(bar["uptickness"]);
                textBarUp.Color = penBarUp.Color;
                penBarDown.Color = Color.FromName((String)bar["downcolor"]);
                penBarDown.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)bar["downstyle"]);
                penBarDown.Width = (int)(bar["downtickness"]);
                textBarDown.Color = penBarDown.Color;
                // Flow
                JObject flow = (JObject)data["flow"];
                showFlow = (bool)flow["show"];
                penFlow.Color = Color.FromName((String)flow["color"]);
                penFlow.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)flow["style"]);
                penFlow.Width = (int)(flow["tickness"]);
                // The flow fill color comes from its own "fill" key and is not copied from the
                // flow pen, so the line and its fill can differ.
                brushFlow.Color = Color.FromName((String)flow["fill"]);
                // SMA1
                JObject sma1 = (JObject)data["sma1"];
                showSMA1 = (bool)sma1["show"];
                // The period count is stored as given, with no range check here. A zero or
                // negative count reaches the averaging code as it is.
                countSMA1 = (int)sma1["count"];
                penSMA1.Color = Color.FromName((String)sma1["color"]);
                penSMA1.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)sma1["style"]);
                penSMA1.Width = (int)(sma1["tickness"]);
                // The brush copies the line color after the pen is set, so both use the same named
                // color.
                brushSMA1.Color = penSMA1.Color;
                // SMA2
                JObject sma2 = (JObject)data["sma2"];
                // SMA2 to SMA5 repeat the SMA1 layout exactly: show, count, color, style and
                // "tickness", with the brush color copied from the pen.
                showSMA2 = (bool)sma2["show"];
                countSMA2 = (int)sma2["count"];
                penSMA2.Color = Color.FromName((String)sma2["color"]);
                penSMA2.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)sma2["style"]);
                penSMA2.Width = (int)(sma2["tickness"]);
                brushSMA2.Color = penSMA2.Color;
                // SMA3
                JObject sma3 = (JObject)data["sma3"];
                showSMA3 = (bool)sma3["show"];
                countSMA3 = (int)sma3["count"];
                penSMA3.Color = Color.FromName((String)sma3["color"]);
                penSMA3.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)sma3["style"]);
                penSMA3.Width = (int)(sma3["tickness"]);
                brushSMA3.Color = penSMA3.Color;
                // SMA4
                JObject sma4 = (JObject)data["sma4"];
                showSMA4 = (bool)sma4["show"];
                countSMA4 = (int)sma4["count"];
                penSMA4.Color = Color.FromName((String)sma4["color"]);
                penSMA4.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)sma4["style"]);
                penSMA4.Width = (int)(sma4["tickness"]);
                brushSMA4.Color = penSMA4.Color;
                // sma5
                JObject sma5 = (JObject)data["sma5"];
                showSMA5 = (bool)sma5["show"];
                countSMA5 = (int)sma5["count"];
                penSMA5.Color = Color.FromName((String)sma5["color"]);
                penSMA5.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)sma5["style"]);
                penSMA5.Width = (int)(sma5["tickness"]);
                brushSMA5.Color = penSMA5.Color;

                // EMA1
                JObject ema1 = (JObject)data["ema1"];
                // The five EMA sections have the same key layout as the SMA sections and fill
                // their own separate show flags, counts, pens and brushes.
                showEMA1 = (bool)ema1["show"];
                countEMA1 = (int)ema1["count"];
                penEMA1.Color = Color.FromName((String)ema1["color"]);
                penEMA1.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)ema1["style"]);
                penEMA1.Width = (int)(ema1["tickness"]);
                brushEMA1.Color = penEMA1.Color;
                // EMA2
                JObject ema2 = (JObject)data["ema2"];
                showEMA2 = (bool)ema2["show"];
                countEMA2 = (int)ema2["count"];
                penEMA2.Color = Color.FromName((String)ema2["color"]);
                penEMA2.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)ema2["style"]);
                penEMA2.Width = (int)(ema2["tickness"]);
                brushEMA2.Color = penEMA2.Color;
                // EMA3
                JObject ema3 = (JObject)data["ema3"];
                showEMA3 = (bool)ema3["show"];
                countEMA3 = (int)ema3["count"];
                penEMA3.Color = Color.FromName((String)ema3["color"]);
                penEMA3.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)ema3["style"]);
                penEMA3.Width = (int)(ema3["tickness"]);
                brushEMA3.Color = penEMA3.Color;
                // EMA4
                JObject ema4 = (JObject)data["ema4"];
                showEMA4 = (bool)ema4["show"];
                countEMA4 = (int)(ema4["count"]);
                penEMA4.Color = Color.FromName((String)ema4["color"]);
                penEMA4.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)ema4["style"]);
                penEMA4.Width = (int)(ema4["tickness"]);
                brushEMA4.Color = penEMA4.Color;
                // EMA5
                JObject ema5 = (JObject)data["ema5"];
                showEMA5 = (bool)ema5["show"];
                countEMA5 = (int)ema5["count"];
                penEMA5.Color = Color.FromName((String)ema5["color"]);
                penEMA5.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)ema5["style"]);
                penEMA5.Width = (int)(ema5["tickness"]);
                brushEMA5.Color = penEMA5.Color;

                // WMA1
                JObject wma1 = (JObject)data["wma1"];
                // The five WMA sections repeat that same layout again, each with its own fields.
                showWMA1 = (bool)wma1["show"];
                countWMA1 = (int)wma1["count"];
                penWMA1.Color = Color.FromName((String)wma1["color"]);
                penWMA1.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)wma1["style"]);
                penWMA1.Width = (int)(wma1["tickness"]);
                brushWMA1.Color = penWMA1.Color;
                // WMA2
                JObject wma2 = (JObject)data["wma2"];
                showWMA2 = (bool)wma2["show"];
                countWMA2 = (int)wma2["count"];
                penWMA2.Color = Color.FromName((String)wma2["color"]);
                penWMA2.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)wma2["style"]);
                penWMA2.Width = (int)(wma2["tickness"]);
                brushWMA2.Color = penWMA2.Color;
                // WMA3
                JObject wma3 = (JObject)data["wma3"];
                showWMA3 = (bool)wma3["show"];
                countWMA3 = (int)wma3["count"];
                penWMA3.Color = Color.FromName((String)wma3["color"]);
                penWMA3.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)wma3["style"]);
                penWMA3.Width = (int)(wma3["tickness"]);
                brushWMA3.Color = penWMA3.Color;
                // WMA4
                JObject wma4 = (JObject)data["wma4"];
                showWMA4 = (bool)wma4["show"];
                countWMA4 = (int)wma4["count"];
                penWMA4.Color = Color.FromName((String)wma4["color"]);
                penWMA4.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)wma4["style"]);
                penWMA4.Width = (int)(wma4["tickness"]);
                brushWMA4.Color = penWMA4.Color;
                // WMA5
                JObject wma5 = (JObject)data["wma5"];
                showWMA5 = (bool)wma5["show"];
                countWMA5 = (int)wma5["count"];
                penWMA5.Color = Color.FromName((String)wma5["color"]);
                penWMA5.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)wma5["style"]);
                penWMA5.Width = (int)(wma5["tickness"]);
                brushWMA5.Color = penWMA5.Color;

                // BB
                JObject bb = (JObject)data["bb"];
                showBB = (bool)bb["show"];
                countBB = (int)bb["count"];
                // "multi" is read as a float, so a fractional multiplier such as 2.5 is kept as
                // 2.5.
                multiBB = (float)bb["multi"];
                penBB.Color = Color.FromName((String)bb["color"]);
                penBB.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)bb["style"]);
                penBB.Width = (int)(bb["tickness"]);
                brushBB.Color = penBB.Color;
                // The upper and lower lines read the same keys with "_upper" and "_lower" added.
                // Each one's brush copies its own pen, so all three lines can have different
                // colors.
                penBBUpper.Color = Color.FromName((String)bb["color_upper"]);
                penBBUpper.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)bb["style_upper"]);
                penBBUpper.Width = (int)(bb["tickness_upper"]);
                brushBBUpper.Color = penBBUpper.Color;
                penBBLower.Color = Color.FromName((String)bb["color_lower"]);
                penBBLower.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)bb["style_lower"]);
                penBBLower.Width = (int)(bb["tickness_lower"]);
                brushBBLower.Color = penBBLower.Color;

                // Env
                JObject env = (JObject)data["env"];
                showEnv = (bool)env["show"];
                countEnv = (int)env["count"];
                // The envelope section follows the band section's layout: a count, a float
                // multiplier and center, upper and lower lines. The "_upper" and "_lower" keys set
                // the fields named EnvUp and EnvDown.
                multiEnv = (float)env["multi"];
                penEnvCenter.Color = Color.FromName((String)env["color"]);
                penEnvCenter.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)env["style"]);
                penEnvCenter.Width = (int)(env["tickness"]);
                brushEnvCenter.Color = penEnvCenter.Color;
                penEnvUp.Color = Color.FromName((String)env["color_upper"]);
                penEnvUp.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)env["style_upper"]);
                penEnvUp.Width = (int)(env["tickness_upper"]);
                brushEnvUp.Color = penEnvUp.Color;
                penEnvDown.Color = Color.FromName((String)env["color_lower"]);
                penEnvDown.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)env["style_lower"]);
                penEnvDown.Width = (int)(env["tickness_lower"]);
                brushEnvDown.Color = penEnvDown.Color;

                // PSar
                JObject psar = (JObject)data["psar"];
                showPSar = (bool)psar["show"];
                // The accel and limit values are kept as floats. This section has no pens, only
                // one brush color for "color_down" and one for "color_up".
                accelPSar = (float)psar["accel"];
                accelPSarLimit = (float)psar["limit"];
                brushPSarDown.Color = Color.FromName((String)psar["color_down"]);
                brushPSarUp.Color = Color.FromName((String)psar["color_up"]);

                // Net
                JObject net = (JObject)data["net"];
                showNet = (bool)net["show"];
                countNet = (int)net["count"];
                // The net section holds three separate integers, count, duration and length, read
                // with no range check, followed by one pen and a brush that copies its color.
                durationNet = (int)net["duration"];
                lengthNet = (int)net["length"];
                penNet.Color = Color.FromName((String)net["color"]);
                penNet.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)net["style"]);
                penNet.Width = (int)(net["tickness"]);
                brushNet.Color = penNet.Color;

                // IC
                JObject ic = (JObject)data["ic"];
                showIC = (bool)ic["show"];
                // The ic section reads three period counts from "countCL", "countBL" and
                // "countLS", then five pens keyed by the suffixes _cl, _bl, _ls, _lsa and _lsb.
                countCL = (int)ic["countCL"];
                countBL = (int)ic["countBL"];
                countLS = (int)ic["countLS"];
                penCL.Color = Color.FromName((String)ic["color_cl"]);
                penCL.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)ic["style_cl"]);
                penCL.Width = (int)(ic["tickness_cl"]);
                brushCL.Color = penCL.Color;
                penBL.Color = Color.FromName((String)ic["color_bl"]);
                penBL.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)ic["style_bl"]);
                penBL.Width = (int)(ic["tickness_bl"]);
                brushBL.Color = penBL.Color;
                penLS.Color = Color.FromName((String)ic["color_ls"]);
                penLS.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)ic["style_ls"]);
                penLS.Width = (int)(ic["tickness_ls"]);
                brushLS.Color = penLS.Color;
                penLSA.Color = Color.FromName((String)ic["color_lsa"]);
                penLSA.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)ic["style_lsa"]);
                penLSA.Width = (int)(ic["tickness_lsa"]);
                brushLSA.Color = penLSA.Color;
                // The LSA fill keeps the line's RGB and sets alpha to 128, about half opacity. For
                // example, a saved "Red" gives a fill of ARGB 128, 255, 0, 0. The line must be
                // read first, because the fill copies brushLSA.
                brushFillLSA.Color = Color.FromArgb(128, brushLSA.Color);
                penLSB.Color = Color.FromName((String)ic["color_lsb"]);
                penLSB.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)ic["style_lsb"]);
                penLSB.Width = (int)(ic["tickness_lsb"]);
                brushLSB.Color = penLSB.Color;
                // The LSB fill is derived from the LSB brush the same way, at half opacity.
                brushFillLSB.Color = Color.FromArgb(128, brushLSB.Color);

                // For Sale
                JObject forSale = (JObject)data["forsale"];
                showForSale = (bool)forSale["show"];
                // The forsale section sets only the colors of its three pens. Their dash style and
                // width are not read, so those keep whatever they already were.
                penForSaleNormal.Color = Color.FromName((String)forSale["normal"]);
                penForSaleCurrent.Color = Color.FromName((String)forSale["current"]);
                penForSaleMax.Color = Color.FromName((String)forSale["max"]);
                // Each forsale fill brush takes its pen's color at alpha 128, so this must run
                // after the pen colors are set above.
                brushForSaleNormal.Color = Color.FromArgb(128, penForSaleNormal.Color);
                brushForSaleCurrent.Color = Color.FromArgb(128, penForSaleCurrent.Color);
                brushForSaleMax.Color = Color.FromArgb(128, penForSaleMax.Color);
            } catch(Exception ignored) {
            }
        }
    }
}
