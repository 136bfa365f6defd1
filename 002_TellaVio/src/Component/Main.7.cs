/*
 * Derives technical-indicator series from a list of price records and sets the vertical axis range
 * for the visible candles. Set rebuilds this.items with one empty JObject per input record and
 * walks the input from the highest index down to 0, so each running window grows toward lower
 * indices. It writes SMA, EMA, Bollinger and envelope values into the output record with the same
 * index, then runs the Parabolic SAR, Ichimoku, net and WMA builders only when their show flags
 * are set. Input records must carry numeric "last", "high" and "low" fields, and the builders
 * write into the records that Set has just recreated. CalcMinMax reads the parent's records and
 * scroll state to set max, min, unit, unitMax and unitMin.
 */
using TellaVio.Dialog;
using Newtonsoft.Json.Linq;

using System;
using System.Collections.Generic;
using System.Drawing;

namespace TellaVio.Component
{
    public partial class Main : ChartComponentBase,
        TellaVio.Dialog.ObjectListDialogDelegate,
        TellaVio.Dialog.CandleStickSettingDialogDelegate,
        TellaVio.Dialog.LineSettingDialogDelegate,
        TellaVio.Dialog.BarSettingDialogDelegate,
        TellaVio.Dialog.MovingAverageSettingDialogDelegate,
        TellaVio.Dialog.ForSaleSettingDialogDelegate,
        TellaVio.Dialog.ParabolicSARSettingDialogDelegate,
        TellaVio.Dialog.IchimokuCloudSettingDialogDelegate
    {
        /// <summary>
        /// Rebuilds every indicator record from scratch and discards earlier values in this.items.
        /// Output record k matches input record k. A value is written only once its whole window
        /// exists, so records near the highest index stay without that key.
        /// </summary>
        public override void Set(List<Newtonsoft.Json.Linq.JObject> items)
        {
            this.items.Clear();

            // One empty record per input keeps indices aligned, so later code can write to
            // this.items[i] and read this.items[i + 1] by index.
            for(int i = 0; i < items.Count; i++)
            {
                JObject item = new JObject();
                this.items.Add(item);
            }
            
            float sma1 = 0.0f;
            float sma2 = 0.0f;
            float sma3 = 0.0f;
            float sma4 = 0.0f;
            float sma5 = 0.0f;
            // Smoothing factor 2 / (n + 1): for a period of 9 it is 0.2, so each step moves the
            // average a fifth of the way toward the new close.
            float kEMA1 = 2.0f / (countEMA1 + 1);
            float kEMA2 = 2.0f / (countEMA2 + 1);
            float kEMA3 = 2.0f / (countEMA3 + 1);
            float kEMA4 = 2.0f / (countEMA4 + 1);
            float kEMA5 = 2.0f / (countEMA5 + 1);
            float preEMA1 = 0.0f;
            float preEMA2 = 0.0f;
            float preEMA3 = 0.0f;
            float preEMA4 = 0.0f;
            float preEMA5 = 0.0f;

            float bbSma = 0.0f;
            float bbSmaHigh = 0.0f;
            float bbSmaLow = 0.0f;

            float envCl = 0.0f;

            // The record at the highest index seeds every running value. Records at higher indices
            // form the earlier part of each window.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                float cl = (float)items[i]["last"];
                float high = (float)items[i]["high"];
                float low = (float)items[i]["low"];

                float ema1 = cl;
                float ema2 = cl;
                float ema3 = cl;
                float ema4 = cl;
                float ema5 = cl;

                // Each running sum adds the current close here and drops the close that leaves its
                // window right after its average is written below.
                sma1 += cl;
                sma2 += cl;
                sma3 += cl;
                sma4 += cl;
                sma5 += cl;

                // SMA

                if (i < items.Count - countSMA1 + 1)
                {
                    // The guard holds once the closes from i up to i + countSMA1 - 1 are in the
                    // sum. With 10 records and a period of 3, the first value lands at i = 7 as
                    // the mean of records 7, 8 and 9. Record 9 is then subtracted, leaving two
                    // closes for the next step.
                    this.items[i]["SMA1"] = sma1 / countSMA1;
                    float firstItem = (float)items[i + countSMA1 - 1]["last"];
                    sma1 -= firstItem;
                }
                if (i < items.Count - countSMA2 + 1)
                {
                    this.items[i]["SMA2"] = sma2 / countSMA2;
                    float firstItem = (float)items[i + countSMA2 - 1]["last"];
                    sma2 -= firstItem;
                }
                if (i < items.Count - countSMA3 + 1)
                {
                    this.items[i]["SMA3"] = sma3 / countSMA3;
                    float firstItem = (float)items[i + countSMA3 - 1]["last"];
                    sma3 -= firstItem;
                }
                if (i < items.Count - countSMA4 + 1)
                {
                    this.items[i]["SMA4"] = sma4 / countSMA4;
                    float firstItem = (float)items[i + countSMA4 - 1]["last"];
                    sma4 -= firstItem;
                }
                if (i < items.Count - countSMA5 + 1)
                {
                    this.items[i]["SMA5"] = sma5 / countSMA5;
                    float firstItem = (float)items[i + countSMA5 - 1]["last"];
                    sma5 -= firstItem;
                }

                // EMA
                if (i < items.Count - 1)
                {
                    // Every record except the first one processed blends its close with the
                    // previous EMA; the record at the highest index keeps its own close as the
                    // seed.
                    ema1 = kEMA1 * (ema1 - preEMA1) + preEMA1;
                    ema2 = kEMA2 * (ema2 - preEMA2) + preEMA2;
                    ema3 = kEMA3 * (ema3 - preEMA3) + preEMA3;
                    ema4 = kEMA4 * (ema4 - preEMA4) + preEMA4;
                    ema5 = kEMA5 * (ema5 - preEMA5) + preEMA5;
                }

                // The EMA is computed on every step but stored only once countEMA1 records have
                // been processed, so the first countEMA1 - 1 records processed get no key.
                if (i < items.Count - countEMA1 + 1)
                {
                    this.items[i]["EMA1"] = ema1;
                }
                if (i < items.Count - countEMA2 + 1)
                {
                    this.items[i]["EMA2"] = ema2;
                }
                if (i < items.Count - countEMA3 + 1)
                {
                    this.items[i]["EMA3"] = ema3;
                }
                if (i < items.Count - countEMA4 + 1)
                {
                    this.items[i]["EMA4"] = ema4;
                }
                if (i < items.Count - countEMA5 + 1)
                {
                    this.items[i]["EMA5"] = ema5;
                }

                // Updated on every step so the recurrence continues even where nothing is stored.
                preEMA1 = ema1;
                preEMA2 = ema2;
                preEMA3 = ema3;
                preEMA4 = ema4;
                preEMA5 = ema5;

                // B/B
                bbSma += cl;
                // The midline uses separate close, high and low sums over the same countBB window
                // and averages the three window means.
                bbSmaHigh += high;
                bbSmaLow += low;

                if (i < items.Count - countBB + 1)
                {
                    // For example, window means of close 100, high 106 and low 94 give a midline
                    // of 100.
                    float currentBb = (bbSma / countBB + bbSmaHigh / countBB + bbSmaLow / countBB) / 3;
                    this.items[i]["BB"] = currentBb;
                    int count;
                    // The band width comes from Variance over records i to i + countBB - 1 for the
                    // three fields around the midline; the returned count is not used here.
                    float variance = Variance(i, i + countBB - 1, items, new string[] { "last", "high", "low" }, currentBb, out count);
                    // With multiBB 2 and a variance of 4, the bands sit 4 above and 4 below the
                    // midline.
                    this.items[i]["BBUpper"] = (currentBb + multiBB * (float)Math.Sqrt(variance));
                    this.items[i]["BBLower"] = (currentBb - multiBB * (float)Math.Sqrt(variance));
                    
                    // The oldest record of the window leaves all three sums only after the values
                    // are written, the same order as in the SMA steps.
                    float firstCl = (float)items[i + countBB - 1]["last"];
                    float firstHigh = (float)items[i + countBB - 1]["high"];
                    float firstLow = (float)items[i + countBB - 1]["low"];
                    bbSma -= firstCl;
                    bbSmaHigh -= firstHigh;
                    bbSmaLow -= firstLow;
                }

                // ENV
                envCl += cl;
                if (i < items.Count - countEnv + 1)
                {
                    // Envelope bands are the plain moving average shifted by multiEnv percent: an
                    // average of 200 with multiEnv 5 gives 210 and 190.
                    float currentEnv = envCl / countEnv;
                    this.items[i]["ENV"] = currentEnv;
                    this.items[i]["ENVUP"] = (currentEnv + currentEnv * multiEnv / 100);
                    this.items[i]["ENVDOWN"] = (currentEnv - currentEnv * multiEnv / 100);
                    float firstCl = (float)items[i + countEnv - 1]["last"];
                    envCl -= firstCl;
                }
            }

            // Each builder re-reads the raw input and writes into the records allocated at the
            // start of this method.
            if (showPSar)
            {
                BuildParabolicSAR(items);
            }
            if (showIC)
            {
                BuildIchimokuCloud(items);
            }
            if (showNet)
            {
                BuildNet(items);
            }
            if (showWMA1 || showWMA2 || showWMA3 || showWMA4 || showWMA5)
            {
                BuildWMA(items);
            }
        }

        /// <summary>
        /// Ichimoku lines go into icItems, which has countLS - countBL more slots than the input so
        /// that forward-shifted values fit. With the periods 9, 26 and 52 from the comment below,
        /// CL and BL land at i + 26, LS at i + 51, and LSA and LSB stay at i.
        /// </summary>
        private void BuildIchimokuCloud(List<JObject> items)
        {
            icItems.Clear();
            for(int i = 0; i < items.Count + countLS - countBL; i++)
            {
                JObject item = new JObject();
                icItems.Add(item);
            }

            for (int i = items.Count - 1; i >= 0; i--)
            {
                float cl = (float)items[i]["last"];
                float high = (float)items[i]["high"];
                float low = (float)items[i]["low"];

                float conversionLine = float.NaN;
                float baseLine = float.NaN;

                // Midpoint of the highest high and lowest low over the countCL records from i. It
                // stays NaN when the window is incomplete, so the LSA check below skips that
                // record.
                if (i < items.Count - countCL + 1)
                {
                    float min, max;
                    GetHighLow(items, i, i + countCL - 1, out min, out max);
                    
                    conversionLine = (min + max) / 2;

                    icItems[i + countLS - countBL]["CL"] = conversionLine;
                }

                if (i < items.Count - countBL + 1)
                {
                    float min, max;
                    GetHighLow(items, i, i + countBL - 1, out min, out max);
                    
                    baseLine = (min + max) / 2;

                    icItems[i + countLS - countBL]["BL"] = baseLine;
                }

                // The second test keeps the shifted LS index inside icItems.
                if (i < items.Count - countLS + countBL + 1 && i + countLS - 1 < icItems.Count)
                {
                    icItems[i + countLS - 1]["LS"] = cl;
                }

                // LSA : ((CL + BL) / 2)를 BL 시점(CL+52)에 출력하는것인데,
                // 이게 실시간 시세에서는 지표를 원점시점부터 그리기 때문에 52 이후부터만 그려짐.
                // 그리고, 계산시점을 CL+26에 넣어버릴수가 없다.
                // 고로 해결책은 CL 시점(원점하고 26 차이)에 26 전부터 그리도록 하는 수밖에...
                // 반대로 BL, LS는 +26 되게끔
                if (!(float.IsNaN(conversionLine) || float.IsNaN(baseLine)))
                {
                    icItems[i]["LSA"] = (conversionLine + baseLine) / 2;
                }

                // LSB is the range midpoint over the longer countLS window and is also stored
                // without a shift.
                if (i < items.Count - countLS + 1)
                {
                    float min, max;
                    GetHighLow(items, i, i + countLS - 1, out min, out max);

                    icItems[i]["LSB"] = ((min + max) / 2);
                }
            }
        }

        /// <summary>
        /// Writes PSAR and PSARUP (true while up) into this.items, starting at Count - 5 and moving
        /// toward 0, so the four records at the highest indices get no PSAR.
        /// </summary>
        private void BuildParabolicSAR(List<JObject> items)
        {
            // Five records are needed for the five-record high/low seed.
            if(items.Count < 5)
            {
                return;
            }
            bool up = false;
            float point = 0;
            float acceleration = accelPSar;
            for (int i = items.Count - 5; i >= 0; i--)
            {
                // Every iteration writes PSAR, so only the first one finds the next record empty.
                // It seeds a downtrend with the SAR at the five-record highest high and the
                // extreme point at the lowest low.
                if (this.items[i + 1]["PSAR"] == null)
                {
                    float min, max;
                    GetHighLow(items, i, i + 4, out min, out max);
                    this.items[i]["PSAR"] = max;
                    this.items[i]["PSARUP"] = up;

                    point = min;
                }
                else
                {
                    JObject item = items[i];

                    float high = (float)item["high"];
                    float low = (float)item["low"];

                    float preSAR = (float)this.items[i + 1]["PSAR"];
                    float sar = 0;

                    if (!up)
                    {
                        // The SAR moves toward the extreme point by the acceleration fraction:
                        // preSAR 110, point 100 and acceleration 0.02 give 109.8.
                        sar = preSAR - (acceleration * (preSAR - point));

                        // A new low extends the extreme point and raises the acceleration by
                        // accelPSar, capped at accelPSarLimit.
                        if (low < point)
                        {
                            point = low;
                            acceleration += accelPSar;

                            if (acceleration > accelPSarLimit)
                            {
                                acceleration = accelPSarLimit;
                            }
                        }

                        // 특이사항: SAR 전략에서 th_high보다 낮은 SAR 값을 강제로 설정을 한다고 합니다.
                        if (sar < high)
                        {
                            // When the high reaches above the SAR the trend flips. The SAR
                            // restarts at the five-record lowest low, the extreme point at the
                            // highest high, and the acceleration resets.
                            up = true;
                            float min, max;
                            GetHighLow(items, i, i + 4, out min, out max);
                            sar = min;
                            point = max;
                            acceleration = accelPSar;
                        }
                    }
                    else
                    {
                        // Mirror of the downtrend: the SAR rises toward the highest high seen, and
                        // a low below the SAR flips the trend back down.
                        sar = preSAR + (acceleration * (point - preSAR));

                        if (high > point)
                        {
                            point = high;
                            acceleration += accelPSar;

                            if (acceleration > accelPSarLimit)
                            {
                                acceleration = accelPSarLimit;
                            }
                        }

                        if (sar > low)
                        {
                            up = false;
                            float min, max;
                            GetHighLow(items, i, i + 4, out min, out max);
                            sar = max;
                            point = min;
                            acceleration = accelPSar;
                        }
                    }

                    this.items[i]["PSAR"] = sar;
                    this.items[i]["PSARUP"] = up;
                }
            }
        }

        /// <summary>
        /// Scans from and to inclusive. An empty range leaves min at float.MaxValue and max at
        /// float.MinValue.
        /// </summary>
        private void GetHighLow(List<JObject> items, int from, int to, out float min, out float max)
        {
            min = float.MaxValue;
            max = float.MinValue;
            for (int i = from; i <= to; i++)
            {
                float high = (float)items[i]["high"];
                float low = (float)items[i]["low"];

                min = Math.Min(min, low);
                max = Math.Max(max, high);
            }
        }

        /// <summary>
        /// For each period j from countNet to countNet + lengthNet in steps of durationNet, "net" +
        /// j on record k becomes the mean close of records k to k + j - 1, written only when k + j
        /// does not exceed the record count. durationNet must be positive for the loop to end.
        /// </summary>
        private void BuildNet(List<JObject> items)
        {
            int showItemsCount = countNet + lengthNet;

            int count = 0;

            foreach (JObject item in items)
            {
                float cl = (float)item["last"];

                for (int i = 0; i < showItemsCount; i++)
                {
                    // count is the index of the current input record, and calcIndex runs over the
                    // showItemsCount records ending at it, so each close is added to every record
                    // whose window contains it.
                    int calcIndex = i + count - showItemsCount + 1;
                    if (calcIndex >= 0 && calcIndex < this.items.Count)
                    {
                        JObject calcItem = this.items[calcIndex];

                        for (int j = countNet; j <= (countNet + lengthNet); j += durationNet)
                        {
                            // The first test equals count - calcIndex < j. With j = 5, a close at
                            // index 12 adds a fifth of itself to records 8 through 12 whose full
                            // window fits.
                            if (i >= showItemsCount - j && (calcIndex + j) <= items.Count)
                            {
                                string netName = "net" + j;

                                // Keys start missing on the fresh records, so the sum starts at
                                // zero before the first addition.
                                if (calcItem[netName] == null)
                                {
                                    calcItem[netName] = 0f;
                                }

                                calcItem[netName] = ((float)calcItem[netName] + (cl / j));
                            }
                        }
                    }
                }

                count++;
            }
        }

        /// <summary>
        /// Record i gets weight countWMA and record i + countWMA - 1 gets weight 1.
        /// </summary>
        private void BuildWMA(List<JObject> items)
        {
            float maxCount = 0;

            if (showWMA1) maxCount = Math.Max(maxCount, countWMA1);
            if (showWMA2) maxCount = Math.Max(maxCount, countWMA2);
            if (showWMA3) maxCount = Math.Max(maxCount, countWMA3);
            if (showWMA4) maxCount = Math.Max(maxCount, countWMA4);
            if (showWMA5) maxCount = Math.Max(maxCount, countWMA5);

            float denominator1 = 0;
            float denominator2 = 0;
            float denominator3 = 0;
            float denominator4 = 0;
            float denominator5 = 0;

            // Each denominator becomes 1 + 2 + ... + n: 6 for a period of 3.
            for (int i = 0; i < maxCount; i++)
            {
                if (showWMA1 && i < countWMA1) denominator1 += (i + 1);
                if (showWMA2 && i < countWMA2) denominator2 += (i + 1);
                if (showWMA3 && i < countWMA3) denominator3 += (i + 1);
                if (showWMA4 && i < countWMA4) denominator4 += (i + 1);
                if (showWMA5 && i < countWMA5) denominator5 += (i + 1);
            }

            for (int i = items.Count - 1; i >= 0; i--)
            {
                float wma1 = 0;
                float wma2 = 0;
                float wma3 = 0;
                float wma4 = 0;
                float wma5 = 0;

                for (int j = 0; j < maxCount; j++)
                {
                    if (i + j < 0 || i + j >= items.Count)
                    {
                        continue;
                    }

                    float cl = (float)items[i + j]["last"];

                    // Period 3 with closes 10, 20, 30 at i, i + 1, i + 2 gives (30 + 40 + 30) / 6
                    // ≈ 16.67. The bound on i skips records without a full window.
                    if (showWMA1 && j < countWMA1 && i <= items.Count - countWMA1) wma1 += (cl * (countWMA1 - j) / denominator1);
                    if (showWMA2 && j < countWMA2 && i <= items.Count - countWMA2) wma2 += (cl * (countWMA2 - j) / denominator2);
                    if (showWMA3 && j < countWMA3 && i <= items.Count - countWMA3) wma3 += (cl * (countWMA3 - j) / denominator3);
                    if (showWMA4 && j < countWMA4 && i <= items.Count - countWMA4) wma4 += (cl * (countWMA4 - j) / denominator4);
                    if (showWMA5 && j < countWMA5 && i <= items.Count - countWMA5) wma5 += (cl * (countWMA5 - j) / denominator5);
                }

                // Only positive sums are stored, so records without a full window get no key.
                if (wma1 > 0) this.items[i]["WMA1"] = (wma1);
                if (wma2 > 0) this.items[i]["WMA2"] = (wma2);
                if (wma3 > 0) this.items[i]["WMA3"] = (wma3);
                if (wma4 > 0) this.items[i]["WMA4"] = (wma4);
                if (wma5 > 0) this.items[i]["WMA5"] = (wma5);
            }
        }

        /// <summary>
        /// All four add overrides are empty here, so adding records changes no indicator until Set
        /// runs again.
        /// </summary>
        public override void AddFirst(List<Newtonsoft.Json.Linq.JObject> items)
        {
        }

        public override void AddLast(List<Newtonsoft.Json.Linq.JObject> items)
        {
        }

        public override void AddFirst(JObject item)
        {
        }

        public override void AddLast(JObject item)
        {
        }
        
        /// <summary>
        /// Sets the vertical range from the visible candles. Slot i's left edge is i + 1 candle
        /// widths left of the plot's right edge.
        /// </summary>
        void CalcMinMax()
        {
            int start = parent.ChartScroll + parent.CountFuture;
            int itemWidth = parent.CandleWidth;
            int chartWidth = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;

            float max = float.MinValue;
            float min = float.MaxValue;

            bool minMaxFound = false;

            int cnt = parent.Items.Count + parent.CountFuture;
            int showItemsWidth = 0;
            // Scans only as many slots as fit in the plot, or as many as exist when there are
            // fewer.
            showItemsWidth = Math.Min(chartWidth, parent.CandleWidth * cnt);

            for (int i = 0; i < Math.Ceiling((float)showItemsWidth / parent.CandleWidth); i++)
            {
                // 차트가 2페이지 됐다고 가정하자... items는 0이랑 cnt -1 까지 만 있지, 이후부터는 없는것. 이때, i index가 최대가 item.count + countFuture -1 이므로 items의 index의 범위 기준으로 다시 체크
                int itemsIndex = i - parent.ChartScroll - parent.CountFuture;
                // Slots taken by future space and the scroll offset give a negative index, and
                // slots past the last record give one at or beyond Count; both are skipped.
                if (itemsIndex >= 0 && itemsIndex < parent.Items.Count)
                {
                    JObject item = parent.Items[itemsIndex];

                    int x = chartWidth + parent.PaddingLeft - itemWidth * (i + 1);

                    // A candle counts if any part of it overlaps the plot area.
                    if (x < chartWidth + parent.PaddingLeft && x + itemWidth > parent.PaddingLeft)
                    {
                        float h = (float)item["high"];
                        float l = (float)item["low"];

                        max = Math.Max(h, max);
                        min = Math.Min(l, min);

                        minMaxFound = true;
                    }

                    start++;
                }
            }

            if (minMaxFound)
            {
                float delta = max - min;
                // A flat range would give a zero-height axis. A positive value is shown from 0 up,
                // a negative one down to 0, and 0 gets a range of 0 to 50.
                if(delta == 0)
                {
                    if(max > 0)
                    {
                        min = 0;
                    }
                    else if(max < 0)
                    {
                        max = 0;
                    }
                    else
                    {
                        max = 50;
                        min = 0;
                    }
                    delta = max - min;
                }
                

                // Five percent of the range is added above and below as margin.
                float add = Math.Abs(delta * 0.05f);

                float ckDelta = 1;
                // Finds the power of ten that brings the range to 10 or less: a range of 250 gives
                // 100.
                while (delta > 10)
                {
                    ckDelta *= 10;
                    delta /= 10;
                }

                unit = ckDelta;
                max += add;
                min -= add;

                // Grid bounds are the multiples of unit that lie inside the padded range.
                unitMax = (float)Math.Floor(max / unit) * unit;
                unitMin = (float)Math.Ceiling(min / unit) * unit;

                int cDelta = (int)((unitMax - unitMin) / unit);
                int denominator = 5;

                if (!IsBig)
                {
                    denominator = 3;
                }

                // Doubles the step until at most 5 intervals remain, or 3 when IsBig is false.
                // With high 350 and low 100, the margin is 12.5, the unit 100 and the grid 100 to
                // 300, so there are two intervals and the unit stays 100.
                while (cDelta > denominator)
                {
                    unit *= 2;
                    cDelta = (int)((unitMax - unitMin) / unit);
                }
                
                // The stored limits are the padded values, not the grid bounds.
                this.max = max;
                this.min = min;
            }
        }
    }
}
