/*
 * Serializes this chart's series settings to JSON, lists the series that are currently shown, and
 * finds the value range of one series over a span of indexes. Save extends the object from
 * base.Save with one nested section per series. GetObjects returns a label and id for each shown
 * series. GetMinMax accepts those ids as keys and reads values from one of three row lists:
 * parent.Items for price-based keys, icItems for the five cloud lines, and items for everything
 * else. The cloud lines are shifted by an offset built from countLS and countBL, which Save also
 * writes out.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace TellaVio.Component
{
    public partial class Main : ChartComponentBase, TellaVio.Dialog.ObjectListDialogDelegate, TellaVio.Dialog.CandleStickSettingDialogDelegate,
        TellaVio.Dialog.LineSettingDialogDelegate, TellaVio.Dialog.BarSettingDialogDelegate, TellaVio.Dialog.MovingAverageSettingDialogDelegate,
        TellaVio.Dialog.ForSaleSettingDialogDelegate, TellaVio.Dialog.ParabolicSARSettingDialogDelegate, TellaVio.Dialog.IchimokuCloudSettingDialogDelegate
    {
        /// <summary>
        /// Adds to the JObject from base.Save, so base keys stay and the sections below sit beside
        /// them. Each pen is written as three values: Color.Name, the DashStyle enum cast to int,
        /// and Width truncated to int, so a 1.5 width is saved as 1. Color.Name gives a known color
        /// name such as "Red", or an ARGB hex string for colors that have no name.
        /// </summary>
        public override JObject Save()
        {
            JObject ret = base.Save();

            JObject candlestick = new JObject();
            candlestick["show"] = showMain;
            candlestick["upcolor"] = penUp.Color.Name;
            candlestick["upstyle"] = (int)penUp.DashStyle;
            candlestick["uptickness"] = (int)penUp.Width;
            // The fill style code is 0 for a solid brush and 1 for a hatch brush, and becomes 2
            // whenever hollowUp is set. For a hatch brush only the foreground color is written, so
            // its background color and hatch pattern are not saved. If brushUp is neither brush
            // type, both upfill and upfillstyle are left out.
            if (brushUp is SolidBrush)
            {
                candlestick["upfill"] = ((SolidBrush)brushUp).Color.Name;
                candlestick["upfillstyle"] = hollowUp ? 2 : 0;
            }
            else if (brushUp is HatchBrush)
            {
                candlestick["upfill"] = ((HatchBrush)brushUp).ForegroundColor.Name;
                candlestick["upfillstyle"] = hollowUp ? 2 : 1;
            }
            candlestick["downcolor"] = penDown.Color.Name;
            candlestick["downstyle"] = (int)penDown.DashStyle;
            candlestick["downtickness"] = (int)penDown.Width;
            // Uses the same 0/1/2 fill encoding as the up side, driven by hollowDown. A down brush
            // of any other type omits both down fill keys.
            if (brushDown is SolidBrush)
            {
                candlestick["downfill"] = ((SolidBrush)brushDown).Color.Name;
                candlestick["downfillstyle"] = hollowDown ? 2 : 0;
            }
            else if (brushDown is HatchBrush)
            {
                candlestick["downfill"] = ((HatchBrush)brushDown).ForegroundColor.Name;
                candlestick["downfillstyle"] = hollowDown ? 2 : 1;
            }
            // Each section is attached under a fixed key, so a loader must read back these exact
            // names, including the "tickness" spelling.
            ret["candlestick"] = candlestick;

            JObject closeLine = new JObject();
            closeLine["show"] = showCloseLine;
            closeLine["color"] = penCloseLine.Color.Name;
            closeLine["style"] = (int)penCloseLine.DashStyle;
            closeLine["tickness"] = (int)penCloseLine.Width;
            ret["closeline"] = closeLine;

            JObject bar = new JObject();
            bar["show"] = showBar;
            bar["upcolor"] = penBarUp.Color.Name;
            bar["upstyle"] = (int)penBarUp.DashStyle;
            bar["uptickness"] = (int)penBarUp.Width;
            bar["downcolor"] = penBarDown.Color.Name;
            bar["downstyle"] = (int)penBarDown.DashStyle;
            bar["downtickness"] = (int)penBarDown.Width;
            ret["bar"] = bar;

            JObject flow = new JObject();
            flow["show"] = showFlow;
            flow["color"] = penFlow.Color.Name;
            flow["style"] = (int)penFlow.DashStyle;
            flow["tickness"] = (int)penFlow.Width;
            // The flow fill is read through brushFlow.Color directly, so brushFlow must be a brush
            // type that exposes Color.
            flow["fill"] = brushFlow.Color.Name;
            ret["flow"] = flow;

            // The five SMA, five EMA and five WMA sections share one layout: a show flag, count,
            // and one pen. Only the field names and the section key change between them.
            JObject sma1 = new JObject();
            sma1["show"] = showSMA1;
            sma1["count"] = countSMA1;
            sma1["color"] = penSMA1.Color.Name;
            sma1["style"] = (int)penSMA1.DashStyle;
            sma1["tickness"] = (int)penSMA1.Width;
            ret["sma1"] = sma1;

            JObject sma2 = new JObject();
            sma2["show"] = showSMA2;
            sma2["count"] = countSMA2;
            sma2["color"] = penSMA2.Color.Name;
            sma2["style"] = (int)penSMA2.DashStyle;
            sma2["tickness"] = (int)penSMA2.Width;
            ret["sma2"] = sma2;

            JObject sma3 = new JObject();
            sma3["show"] = showSMA3;
            sma3["count"] = countSMA3;
            sma3["color"] = penSMA3.Color.Name;
            sma3["style"] = (int)penSMA3.DashStyle;
            sma3["tickness"] = (int)penSMA3.Width;
            ret["sma3"] = sma3;

            JObject sma4 = new JObject();
            sma4["show"] = showSMA4;
            sma4["count"] = countSMA4;
            sma4["color"] = penSMA4.Color.Name;
            sma4["style"] = (int)penSMA4.DashStyle;
            sma4["tickness"] = (int)penSMA4.Width;
            ret["sma4"] = sma4;

            JObject sma5 = new JObject();
            sma5["show"] = showSMA5;
            sma5["count"] = countSMA5;
            sma5["color"] = penSMA5.Color.Name;
            sma5["style"] = (int)penSMA5.DashStyle;
            sma5["tickness"] = (int)penSMA5.Width;
            ret["sma5"] = sma5;

            JObject ema1 = new JObject();
            ema1["show"] = showEMA1;
            ema1["count"] = countEMA1;
            ema1["color"] = penEMA1.Color.Name;
            ema1["style"] = (int)penEMA1.DashStyle;
            ema1["tickness"] = (int)penEMA1.Width;
            ret["ema1"] = ema1;

            JObject ema2 = new JObject();
            ema2["show"] = showEMA2;
            ema2["count"] = countEMA2;
            ema2["color"] = penEMA2.Color.Name;
            ema2["style"] = (int)penEMA2.DashStyle;
            ema2["tickness"] = (int)penEMA2.Width;
            ret["ema2"] = ema2;

            JObject ema3 = new JObject();
            ema3["show"] = showEMA3;
            ema3["count"] = countEMA3;
            ema3["color"] = penEMA3.Color.Name;
            ema3["style"] = (int)penEMA3.DashStyle;
            ema3["tickness"] = (int)penEMA3.Width;
            ret["ema3"] = ema3;

            JObject ema4 = new JObject();
            ema4["show"] = showEMA4;
            ema4["count"] = countEMA4;
            ema4["color"] = penEMA4.Color.Name;
            ema4["style"] = (int)penEMA4.DashStyle;
            ema4["tickness"] = (int)penEMA4.Width;
            ret["ema4"] = ema4;

            JObject ema5 = new JObject();
            ema5["show"] = showEMA5;
            ema5["count"] = countEMA5;
            ema5["color"] = penEMA5.Color.Name;
            ema5["style"] = (int)penEMA5.DashStyle;
            ema5["tickness"] = (int)penEMA5.Width;
            ret["ema5"] = ema5;

            JObject wma1 = new JObject();
            wma1["show"] = showWMA1;
            wma1["count"] = countWMA1;
            wma1["color"] = penWMA1.Color.Name;
            wma1["style"] = (int)penWMA1.DashStyle;
            wma1["tickness"] = (int)penWMA1.Width;
            ret["wma1"] = wma1;

            JObject wma2 = new JObject();
            wma2["show"] = showWMA2;
            wma2["count"] = countWMA2;
            wma2["color"] = penWMA2.Color.Name;
            wma2["style"] = (int)penWMA2.DashStyle;
            wma2["tickness"] = (int)penWMA2.Width;
            ret["wma2"] = wma2;

            JObject wma3 = new JObject();
            wma3["show"] = showWMA3;
            wma3["count"] = countWMA3;
            wma3["color"] = penWMA3.Color.Name;
            wma3["style"] = (int)penWMA3.DashStyle;
            wma3["tickness"] = (int)penWMA3.Width;
            ret["wma3"] = wma3;

            JObject wma4 = new JObject();
            wma4["show"] = showWMA4;
            wma4["count"] = countWMA4;
            wma4["color"] = penWMA4.Color.Name;
            wma4["style"] = (int)penWMA4.DashStyle;
            wma4["tickness"] = (int)penWMA4.Width;
            ret["wma4"] = wma4;

            JObject wma5 = new JObject();
            wma5["show"] = showWMA5;
            wma5["count"] = countWMA5;
            wma5["color"] = penWMA5.Color.Name;
            wma5["style"] = (int)penWMA5.DashStyle;
            wma5["tickness"] = (int)penWMA5.Width;
            ret["wma5"] = wma5;

            // Bollinger bands store one count and multi, plus three pens: the center pen without a
            // suffix and the upper and lower pens with "_upper" and "_lower" key suffixes.
            JObject bb = new JObject();
            bb["show"] = showBB;
            bb["count"] = countBB;
            bb["multi"] = multiBB;
            bb["color"] = penBB.Color.Name;
            bb["style"] = (int)penBB.DashStyle;
            bb["tickness"] = (int)penBB.Width;
            bb["color_upper"] = penBBUpper.Color.Name;
            bb["style_upper"] = (int)penBBUpper.DashStyle;
            bb["tickness_upper"] = (int)penBBUpper.Width;
            bb["color_lower"] = penBBLower.Color.Name;
            bb["style_lower"] = (int)penBBLower.DashStyle;
            bb["tickness_lower"] = (int)penBBLower.Width;
            ret["bb"] = bb;

            // The envelope uses the same key layout as the bb section, mapped from penEnvCenter,
            // penEnvUp and penEnvDown.
            JObject env = new JObject();
            env["show"] = showEnv;
            env["count"] = countEnv;
            env["multi"] = multiEnv;
            env["color"] = penEnvCenter.Color.Name;
            env["style"] = (int)penEnvCenter.DashStyle;
            env["tickness"] = (int)penEnvCenter.Width;
            env["color_upper"] = penEnvUp.Color.Name;
            env["style_upper"] = (int)penEnvUp.DashStyle;
            env["tickness_upper"] = (int)penEnvUp.Width;
            env["color_lower"] = penEnvDown.Color.Name;
            env["style_lower"] = (int)penEnvDown.DashStyle;
            env["tickness_lower"] = (int)penEnvDown.Width;
            ret["env"] = env;

            // Parabolic SAR stores only the two parameters and two brush colors; no pen style or
            // width is written.
            JObject psar = new JObject();
            psar["show"] = showPSar;
            psar["accel"] = accelPSar;
            psar["limit"] = accelPSarLimit;
            psar["color_down"] = brushPSarDown.Color.Name;
            psar["color_up"] = brushPSarUp.Color.Name;
            ret["psar"] = psar;

            // duration, length and count are the three values GetMinMax uses to build the "net"
            // property names it scans in each row.
            JObject net = new JObject();
            net["show"] = showNet;
            net["duration"] = durationNet;
            net["length"] = lengthNet;
            net["count"] = countNet;
            net["color"] = penNet.Color.Name;
            net["style"] = (int)penNet.DashStyle;
            net["tickness"] = (int)penNet.Width;
            ret["net"] = net;

            // countLS and countBL saved here set the index offset (countLS - countBL - 1) that
            // GetMinMax applies to the cloud lines.
            JObject ic = new JObject();
            ic["show"] = showIC;
            ic["countCL"] = countCL;
            ic["countBL"] = countBL;
            ic["countLS"] = countLS;
            ic["color_cl"] = penCL.Color.Name;
            ic["style_cl"] = (int)penCL.DashStyle;
            ic["tickness_cl"] = (int)penCL.Width;
            ic["color_bl"] = penBL.Color.Name;
            ic["style_bl"] = (int)penBL.DashStyle;
            ic["tickness_bl"] = (int)penBL.Width;
            ic["color_ls"] = penLS.Color.Name;
            ic["style_ls"] = (int)penLS.DashStyle;
            ic["tickness_ls"] = (int)penLS.Width;
            ic["color_lsa"] = penLSA.Color.Name;
            ic["style_lsa"] = (int)penLSA.DashStyle;
            ic["tickness_lsa"] = (int)penLSA.Width;
            ic["color_lsb"] = penLSB.Color.Name;
            ic["style_lsb"] = (int)penLSB.DashStyle;
            ic["tickness_lsb"] = (int)penLSB.Width;
            ret["ic"] = ic;

            // The for-sale section keeps only three pen colors; their styles and widths are not
            // saved.
            JObject forsale = new JObject();
            forsale["show"] = showForSale;
            forsale["normal"] = penForSaleNormal.Color.Name;
            forsale["current"] = penForSaleCurrent.Color.Name;
            forsale["max"] = penForSaleMax.Color.Name;
            ret["forsale"] = forsale;

            return ret;
        }

        /// <summary>
        /// Entries are appended in a fixed order, and only for series whose show flag is set, so
        /// the array is empty when nothing is shown. Each entry pairs a display label with an id.
        /// GetMinMax takes that id as its key.
        /// </summary>
        public override JArray GetObjects()
        {
            JArray ret = new JArray();
            if (showMain)
            {
                ret.Add(MakeObjectItem("Candlestick", "candle"));
            }
            if (showCloseLine)
            {
                ret.Add(MakeObjectItem("Close Line", "closeline"));
            }
            if (showBar)
            {
                ret.Add(MakeObjectItem("Bar", "bar"));
            }
            if (showFlow)
            {
                ret.Add(MakeObjectItem("Flow", "flow"));
            }
            if (showNet)
            {
                ret.Add(MakeObjectItem("Net", "net"));
            }
            // The label includes the period while the id is the slot. For example, with countSMA1
            // = 25 the entry is "SMA25" with id "SMA1".
            if (showSMA1)
            {
                ret.Add(MakeObjectItem("SMA" + countSMA1, "SMA1"));
            }
            if (showSMA2)
            {
                ret.Add(MakeObjectItem("SMA" + countSMA2, "SMA2"));
            }
            if (showSMA3)
            {
                ret.Add(MakeObjectItem("SMA" + countSMA3, "SMA3"));
            }
            if (showSMA4)
            {
                ret.Add(MakeObjectItem("SMA" + countSMA4, "SMA4"));
            }
            if (showSMA5)
            {
                ret.Add(MakeObjectItem("SMA" + countSMA5, "SMA5"));
            }
            if (showEMA1)
            {
                ret.Add(MakeObjectItem("EMA" + countEMA1, "EMA1"));
            }
            if (showEMA2)
            {
                ret.Add(MakeObjectItem("EMA" + countEMA2, "EMA2"));
            }
            if (showEMA3)
            {
                ret.Add(MakeObjectItem("EMA" + countEMA3, "EMA3"));
            }
            if (showEMA4)
            {
                ret.Add(MakeObjectItem("EMA" + countEMA4, "EMA4"));
            }
            if (showEMA5)
            {
                ret.Add(MakeObjectItem("EMA" + countEMA5, "EMA5"));
            }
            if (showWMA1)
            {
                ret.Add(MakeObjectItem("WMA" + countWMA1, "WMA1"));
            }
            if (showWMA2)
            {
                ret.Add(MakeObjectItem("WMA" + countWMA2, "WMA2"));
            }
            if (showWMA3)
            {
                ret.Add(MakeObjectItem("WMA" + countWMA3, "WMA3"));
            }
            if (showWMA4)
            {
                ret.Add(MakeObjectItem("WMA" + countWMA4, "WMA4"));
            }
            if (showWMA5)
            {
                ret.Add(MakeObjectItem("WMA" + countWMA5, "WMA5"));
            }
            // One flag adds three entries, so the center, upper and lower lines each get their own
            // id for range lookups.
            if (showBB)
            {
                ret.Add(MakeObjectItem("Bollinger Bands", "BB"));
                ret.Add(MakeObjectItem("Bollinger Bands Upper Line", "BBUpper"));
                ret.Add(MakeObjectItem("Bollinger Bands Lower Line", "BBLower"));
            }
            if (showEnv)
            {
                ret.Add(MakeObjectItem("Envelope", "ENV"));
                ret.Add(MakeObjectItem("Envelope Upper Line", "ENVUP"));
                ret.Add(MakeObjectItem("Envelope Lower Line", "ENVDOWN"));
            }
            if (showPSar)
            {
                ret.Add(MakeObjectItem("Parabolic SAR", "PSAR"));
            }
            // The cloud adds five ids. GetMinMax treats all five with the shifted icItems
            // indexing.
            if (showIC)
            {
                ret.Add(MakeObjectItem("Conversion Line", "CL"));
                ret.Add(MakeObjectItem("Base Line", "BL"));
                ret.Add(MakeObjectItem("Lagging Span", "LS"));
                ret.Add(MakeObjectItem("Leading Span A", "LSA"));
                ret.Add(MakeObjectItem("Leading Span B", "LSB"));
            }
            return ret;
        }

        /// <summary>
        /// Gives the smallest and largest value for key over the inclusive index range start..end.
        /// Both bounds are first clamped from below, then swapped into order, then capped to the
        /// chosen row list. If no value is found, the result is 0 and 0.
        /// </summary>
        public override void GetMinMax(int start, int end, string key, out float min, out float max)
        {
            // Cloud keys may start before index 0 by up to countLS - countBL - 1 places. For
            // example, countLS = 52 and countBL = 26 gives a lower bound of -25, and all other
            // keys are floored at 0.
            if("CL".Equals(key) || "BL".Equals(key) || "LS".Equals(key) || "LSA".Equals(key) || "LSB".Equals(key))
            {
                start = Math.Max(start, -(countLS - countBL - 1));
                end = Math.Max(end, -(countLS - countBL - 1));
            }
            else
            {
                start = Math.Max(start, 0);
                end = Math.Max(end, 0);
            }
            // Swapping after the floor keeps start <= end for the loops below, so a range given
            // backwards, such as 10..3, is scanned as 3..10.
            if (start > end)
            {
                int tmp = start;
                start = end;
                end = tmp;
            }

            // The extreme seeds let the first real value replace both bounds. isSetValue records
            // whether any value was actually read, so untouched seeds are not returned.
            min = Single.MaxValue;
            max = Single.MinValue;
            bool isSetValue = false;
            // Price-based keys span each row's low to high, taken from the parent's rows.
            if ("candle".Equals(key) || "bar".Equals(key) || "flow".Equals(key))
            {
                // Capping to Count - 1 turns an empty list into -1. The loop's i >= 0 test then
                // stops before any row is read.
                start = Math.Min(parent.Items.Count-1, start);
                end = Math.Min(parent.Items.Count-1, end);
                for (int i = start; i <= end && i >= 0; ++i)
                {
                    JObject item = parent.Items[i];
                    min = Math.Min(min, (float)item["low"]);
                    max = Math.Max(max, (float)item["high"]);
                    isSetValue = true;
                }
            }
            else if("net".Equals(key))
            {
                start = Math.Min(parent.Items.Count - 1, start);
                end = Math.Min(parent.Items.Count - 1, end);
                for (int j = start; j <= end && j >= 0; ++j)
                {
                    JObject item = items[j];
                    // The scanned names run from "net"+countNet to "net"+(countNet+lengthNet)
                    // inclusive, in steps of durationNet. For example, countNet = 10, lengthNet =
                    // 20 and durationNet = 5 read net10, net15, net20, net25 and net30. Names a
                    // row lacks are skipped.
                    for (int i = countNet; i <= countNet + lengthNet; i += durationNet)
                    {
                        string keyname = "net" + i;
                        if (item[keyname] != null)
                        {
                            float value = (float)item[keyname];
                            min = Math.Min(min, value);
                            max = Math.Max(max, value);
                        }
                    }
                    isSetValue = true;
                }
            }
            else if ("closeline".Equals(key))
            {
                // The close line is a single value per row, so "last" feeds both min and max.
                start = Math.Min(parent.Items.Count - 1, start);
                end = Math.Min(parent.Items.Count - 1, end);
                for (int i = start; i <= end && i >= 0; ++i)
                {
                    JObject item = parent.Items[i];
                    min = Math.Min(min, (float)item["last"]);
                    max = Math.Max(max, (float)item["last"]);
                    isSetValue = true;
                }
            }
            else if ("CL".Equals(key) || "BL".Equals(key) || "LS".Equals(key) || "LSA".Equals(key) || "LSB".Equals(key))
            {
                // The cap keeps the shifted index inside icItems. With an offset of 25 and 100
                // rows, an end of 90 is capped to 74 and shifted to 99, while a start of -25
                // shifts to 0. So icItems[0] corresponds to chart index -25.
                start = Math.Min(icItems.Count - 1 - (countLS - countBL - 1), start);
                end = Math.Min(icItems.Count - 1 - (countLS - countBL - 1), end);
                start = start + countLS - countBL - 1;
                end = end + countLS - countBL - 1;
                for (int i = start; i <= end && i >= 0; ++i)
                {
                    JObject item = icItems[i];
                    // Cloud rows may lack a given line, and a missing value is skipped without
                    // setting isSetValue.
                    if(item[key] != null)
                    {
                        min = Math.Min(min, (float)item[key]);
                        max = Math.Max(max, (float)item[key]);
                        isSetValue = true;
                    }
                }
            }
            else
            {
                // Any other key, such as the SMA, EMA, WMA, BB, ENV and PSAR ids from GetObjects,
                // is read directly as a property of the items rows over the capped range.
                start = Math.Min(items.Count - 1, start);
                end = Math.Min(items.Count - 1, end);
                for (int i = start; i <= end && i >= 0; ++i)
                {
                    JObject item = items[i];
                    // Rows without the key, such as early rows before an average has enough data,
                    // are skipped rather than counted.
                    if(item[key] != null)
                    {
                        min = Math.Min(min, (float)item[key]);
                        max = Math.Max(max, (float)item[key]);
                        isSetValue = true;
                    }
                }
            }

            // Returning 0 and 0 instead of the seeds means callers get a finite range even for an
            // empty list or a range with no values.
            if (!isSetValue)
            {
                min = 0;
                max = 0;
            }
        }
    }
}
