/*
 * Serves value lookups and regression fits over one of three data lists chosen by key. Keys
 * candle, closeline, bar, flow and net read 'last' from the chart's own candles; CL, BL, LS, LSA
 * and LSB read icItems; any other key reads this component's items. icItems lookups are shifted by
 * countLS - countBL - 1 bars, and getCountFuture reserves at least that many future slots when
 * showIC is set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TellaVio.Dialog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TellaVio.Drawing;

namespace TellaVio.Component
{
    public partial class Main : ChartComponentBase, ObjectListDialogDelegate, CandleStickSettingDialogDelegate, LineSettingDialogDelegate, BarSettingDialogDelegate, MovingAverageSettingDialogDelegate, ForSaleSettingDialogDelegate, ParabolicSARSettingDialogDelegate, IchimokuCloudSettingDialogDelegate
    {
        /// <summary>
        /// Fits y = b * x + A over positions x = 1 to count of the key's values between start and
        /// end, and returns the largest absolute distance of a value from that line. b is the
        /// correlation times the ratio of standard deviations. A zero x spread returns 0 with b and
        /// A set to zero.
        /// </summary>
        public override float GetLinearRegression(int start, int end, string key, out float b, out float A, out int count)
        {
            List<JObject> listdatas = items;
            if ("candle".Equals(key) || "closeline".Equals(key) || "bar".Equals(key) || "flow".Equals(key) || "net".Equals(key))
            {
                key = "last";
                listdatas = parent.Items;
                start = Math.Max(0, start);
                end = Math.Max(0, end);
                start = Math.Min(listdatas.Count - 1, start);
                end = Math.Min(listdatas.Count - 1, end);
            }
            else if ("CL".Equals(key) || "BL".Equals(key) || "LS".Equals(key) || "LSA".Equals(key) || "LSB".Equals(key))
            {
                listdatas = icItems;
                // The bounds leave room for the shift added below. With countLS 52 and countBL 26
                // the shift is 25, so start is clamped to -25 through Count - 26 and lands within
                // 0 to Count - 1 after shifting.
                start = Math.Max(-(countLS - countBL - 1), start);
                end = Math.Max(-(countLS - countBL - 1), end);
                start = Math.Min(listdatas.Count - 1 - (countLS - countBL - 1), start);
                end = Math.Min(listdatas.Count - 1 - (countLS - countBL - 1), end);
                
            }
            // Reversed bounds are swapped, so the range can be given in either order.
            if (start > end)
            {
                int temp = start;
                start = end;
                end = temp;
            }
            if ("CL".Equals(key) || "BL".Equals(key) || "LS".Equals(key) || "LSA".Equals(key) || "LSB".Equals(key))
            {
                start += (countLS - countBL) - 1;
                end += (countLS - countBL) - 1;
            }
            float y_bar = Mean(start, end, listdatas, key, out count);
            float x_bar = Mean(count);
            float Syy = (float)Math.Sqrt(EstimatingVariance(start, end, listdatas, key, y_bar, out count));
            float Sxx = (float)Math.Sqrt(EstimatingVariance(x_bar, count));
            float r = Correlation(start, end, listdatas, key, x_bar, y_bar);
            if (Sxx == 0)
            {
                b = 0;
                A = 0;
                return 0;
            }
            else
            {
                b = r * Syy / Sxx;
                A = y_bar - b * x_bar;
            }
            float max = 0;
            for (int i = 0; i < count; i++)
            {
                JObject candle = listdatas[start + i];
                if (candle[key] != null)
                {
                    float y = b * (i + 1) + A;
                    float e = Math.Abs((float)candle[key] - y);
                    max = Math.Max(max, e);
                }
            }
            return max;
        }

        public override float GetValue(int index, string key)
        {
            List<JObject> listdatas = items;
            if ("candle".Equals(key) || "closeline".Equals(key) || "bar".Equals(key) || "flow".Equals(key) || "net".Equals(key))
            {
                key = "last";
                listdatas = parent.Items;
            }
            else if ("CL".Equals(key) || "BL".Equals(key) || "LS".Equals(key) || "LSA".Equals(key) || "LSB".Equals(key))
            {
                listdatas = icItems;
            }
            if ("CL".Equals(key) || "BL".Equals(key) || "LS".Equals(key) || "LSA".Equals(key) || "LSB".Equals(key))
            {
                // icItems keys use the same shift as GetLinearRegression, so index 0 reads
                // icItems[countLS - countBL - 1].
                index += (countLS - countBL) - 1;
            }
            // Out-of-range indices and missing keys both give 0.
            if (index >= 0 && index < listdatas.Count)
            {
                JObject candle = listdatas[index];
                if (candle[key] != null)
                {
                    return (float)candle[key];
                }
            }
            return 0;
        }

        public override int getCountFuture()
        {
            int countFuture = base.getCountFuture();
            if (showIC)
            {
                // When showIC is set, reserves enough future slots for the shifted icItems series.
                countFuture = Math.Max(countFuture, (countLS - countBL) - 1);
            }
            return countFuture;
        }
    }
}
