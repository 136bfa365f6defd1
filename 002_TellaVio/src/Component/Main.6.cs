/*
 * Shows modal settings dialogs for the chart's moving-average-style indicators, the Ichimoku lines
 * and the for-sale markers, and writes the results back into the pens, brushes and period fields
 * this chart draws with; it also builds the crosshair readout text. Each OnShow method seeds a
 * dialog with fixed defaults and the current pen and field values, shows it modally and, on OK,
 * calls the matching OnApply method before disposing it. The OnApply methods are public and the
 * dialog gets this object as its Delegate. A period change recomputes series through
 * Set(parent.Items), and every apply ends with parent.Invalidate() and parent.Save().
 * MakeCrossLineData reads prices and corporate actions from parent.Items, indicator values from
 * items, and Ichimoku values from icItems at a shifted index.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Globalization;
using Newtonsoft.Json.Linq;
using System.Linq;
using TellaVio;
using TellaVio.Dialog;

namespace TellaVio.Component
{
    public partial class Main: ChartComponentBase, ObjectListDialogDelegate, CandleStickSettingDialogDelegate, LineSettingDialogDelegate, BarSettingDialogDelegate, MovingAverageSettingDialogDelegate, ForSaleSettingDialogDelegate, ParabolicSARSettingDialogDelegate, IchimokuCloudSettingDialogDelegate
	{

		#region setting

		/// <summary>
		/// Reuses the moving-average dialog for the net series; the Duration and Length fields only
		/// matter here, because only the NET case of OnApplyMovingAverageSetting reads them back.
		/// </summary>
		void OnShowNetSetting()
		{
			var dlg = new MovingAverageSettingDialog();
			// The tag is the only thing OnApplyMovingAverageSetting switches on, so it must match
			// a DRAG_STATE case. A tag with no case still triggers the repaint and the save.
			dlg.Tag = (int)DRAG_STATE.NET;
			dlg.Delegate = this;
			// The Default* values are fixed constants kept apart from the current values below,
			// which come from penNet and the net fields.
			dlg.DefaultColor = Color.LightPink;
			dlg.DefaultType = DashStyle.Solid;
			dlg.DefaultTickness = 1;
			dlg.DefaultFill = Color.Black;
			dlg.DefaultMovingAverage = 5;
			dlg.DefaultDuration = 1;
			dlg.DefaultLength = 15;
			dlg.Color = penNet.Color;
			dlg.Type = penNet.DashStyle;
			// Pen widths are floats, and the cast truncates them: a width of 1.5 shows as 1 and is
			// saved back as 1 if the user presses OK.
			dlg.Tickness = (int)penNet.Width;
			// Fill is always Black here, and OnApplyMovingAverageSetting never reads it back.
			dlg.Fill = Color.Black;
			dlg.MovingAverage = countNet;
            dlg.Duration = durationNet;
            dlg.Length = lengthNet;
			dlg.ApplyDisable();
			// Only OK applies the values; Cancel or closing the dialog leaves every pen and period
			// as it was.
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				OnApplyMovingAverageSetting(dlg);
			}
			// A form shown with ShowDialog is not disposed when it closes, so it has to be
			// released explicitly after use.
			dlg.Dispose();
		}

		/// <summary>
		/// Dispatches on the dialog's Tag, which must be a boxed int because the unboxing cast
		/// throws for any other type. Style-only changes (color, dash, width) just need a repaint.
		/// A changed period also rebuilds the computed series.
		/// </summary>
		public void OnApplyMovingAverageSetting(MovingAverageSettingDialog dialog)
		{
			int tag = (int)dialog.Tag;
			switch (tag)
			{
				// Each SMA, EMA and WMA case follows the same pattern. Color goes to both the pen
				// and the brush so they stay the same color, while dash style and width affect
				// only the pen.
				case (int)DRAG_STATE.SMA1:
					penSMA1.Color = dialog.Color;
					brushSMA1.Color = dialog.Color;
					penSMA1.DashStyle = dialog.Type;
					penSMA1.Width = dialog.Tickness;
					// Set is skipped when the period is unchanged, so a color or width edit does
					// not recompute the whole series.
					if (countSMA1 != dialog.MovingAverage)
					{
						countSMA1 = dialog.MovingAverage;
						// Rebuilds the derived indicator values from the parent's item list so
						// they use the new period.
						Set(parent.Items);
					}
					break;
				case (int)DRAG_STATE.SMA2:
					penSMA2.Color = dialog.Color;
					brushSMA2.Color = dialog.Color;
					penSMA2.DashStyle = dialog.Type;
					penSMA2.Width = dialog.Tickness;
					if (countSMA2 != dialog.MovingAverage)
					{
						countSMA2 = dialog.MovingAverage;
						Set(parent.Items);
					}
					break;
				case (int)DRAG_STATE.SMA3:
					penSMA3.Color = dialog.Color;
					brushSMA3.Color = dialog.Color;
					penSMA3.DashStyle = dialog.Type;
					penSMA3.Width = dialog.Tickness;
					if (countSMA3 != dialog.MovingAverage)
					{
						countSMA3 = dialog.MovingAverage;
						Set(parent.Items);
					}
					break;
				case (int)DRAG_STATE.SMA4:
					penSMA4.Color = dialog.Color;
					brushSMA4.Color = dialog.Color;
					penSMA4.DashStyle = dialog.Type;
					penSMA4.Width = dialog.Tickness;
					if (countSMA4 != dialog.MovingAverage)
					{
						countSMA4 = dialog.MovingAverage;
						Set(parent.Items);
					}
					break;
				case (int)DRAG_STATE.SMA5:
					penSMA5.Color = dialog.Color;
					brushSMA5.Color = dialog.Color;
					penSMA5.DashStyle = dialog.Type;
					penSMA5.Width = dialog.Tickness;
					if (countSMA5 != dialog.MovingAverage)
					{
						countSMA5 = dialog.MovingAverage;
						Set(parent.Items);
					}
					break;
				case (int)DRAG_STATE.EMA1:
					penEMA1.Color = dialog.Color;
					brushEMA1.Color = dialog.Color;
					penEMA1.DashStyle = dialog.Type;
					penEMA1.Width = dialog.Tickness;
					if (countEMA1 != dialog.MovingAverage)
					{
						countEMA1 = dialog.MovingAverage;
						Set(parent.Items);
					}
					break;
				case (int)DRAG_STATE.EMA2:
					penEMA2.Color = dialog.Color;
					brushEMA2.Color = dialog.Color;
					penEMA2.DashStyle = dialog.Type;
					penEMA2.Width = dialog.Tickness;
					if (countEMA2 != dialog.MovingAverage)
					{
						countEMA2 = dialog.MovingAverage;
						Set(parent.Items);
					}
					break;
				case (int)DRAG_STATE.EMA3:
					penEMA3.Color = dialog.Color;
					brushEMA3.Color = dialog.Color;
					penEMA3.DashStyle = dialog.Type;
					penEMA3.Width = dialog.Tickness;
					if (countEMA3 != dialog.MovingAverage)
					{
						countEMA3 = dialog.MovingAverage;
						Set(parent.Items);
					}
					break;
				case (int)DRAG_STATE.EMA4:
					penEMA4.Color = dialog.Color;
					brushEMA4.Color = dialog.Color;
					penEMA4.DashStyle = dialog.Type;
					penEMA4.Width = dialog.Tickness;
					if (countEMA4 != dialog.MovingAverage)
					{
						countEMA4 = dialog.MovingAverage;
						Set(parent.Items);
					}
					break;
				case (int)DRAG_STATE.EMA5:
					penEMA5.Color = dialog.Color;
					brushEMA5.Color = dialog.Color;
					penEMA5.DashStyle = dialog.Type;
					penEMA5.Width = dialog.Tickness;
					if (countEMA5 != dialog.MovingAverage)
					{
						countEMA5 = dialog.MovingAverage;
						Set(parent.Items);
					}
					break;
				case (int)DRAG_STATE.WMA1:
					penWMA1.Color = dialog.Color;
					brushWMA1.Color = dialog.Color;
					penWMA1.DashStyle = dialog.Type;
					penWMA1.Width = dialog.Tickness;
					if (countWMA1 != dialog.MovingAverage)
					{
						countWMA1 = dialog.MovingAverage;
						Set(parent.Items);
					}
					break;
				case (int)DRAG_STATE.WMA2:
					penWMA2.Color = dialog.Color;
					brushWMA2.Color = dialog.Color;
					penWMA2.DashStyle = dialog.Type;
					penWMA2.Width = dialog.Tickness;
					if (countWMA2 != dialog.MovingAverage)
					{
						countWMA2 = dialog.MovingAverage;
						Set(parent.Items);
					}
					break;
				case (int)DRAG_STATE.WMA3:
					penWMA3.Color = dialog.Color;
					brushWMA3.Color = dialog.Color;
					penWMA3.DashStyle = dialog.Type;
					penWMA3.Width = dialog.Tickness;
					if (countWMA3 != dialog.MovingAverage)
					{
						countWMA3 = dialog.MovingAverage;
						Set(parent.Items);
					}
					break;
				case (int)DRAG_STATE.WMA4:
					penWMA4.Color = dialog.Color;
					brushWMA4.Color = dialog.Color;
					penWMA4.DashStyle = dialog.Type;
					penWMA4.Width = dialog.Tickness;
					if (countWMA4 != dialog.MovingAverage)
					{
						countWMA4 = dialog.MovingAverage;
						Set(parent.Items);
					}
					break;
				case (int)DRAG_STATE.WMA5:
					penWMA5.Color = dialog.Color;
					brushWMA5.Color = dialog.Color;
					penWMA5.DashStyle = dialog.Type;
					penWMA5.Width = dialog.Tickness;
					if (countWMA5 != dialog.MovingAverage)
					{
						countWMA5 = dialog.MovingAverage;
						Set(parent.Items);
					}
					break;
				// The net series depends on three parameters. Any change sets reload, and then a
				// single Set call covers all three; changing the period, step and length together
				// still recomputes only once.
				case (int)DRAG_STATE.NET:
					penNet.Color = dialog.Color;
					brushNet.Color = dialog.Color;
					penNet.DashStyle = dialog.Type;
					penNet.Width = dialog.Tickness;
					bool reload = false;
					if (countNet != dialog.MovingAverage)
					{
						countNet = dialog.MovingAverage;
						reload = true;
					}
					if (durationNet != dialog.Duration)
					{
						durationNet = dialog.Duration;
						reload = true;
					}
					if (lengthNet != dialog.Length)
					{
						lengthNet = dialog.Length;
						reload = true;
					}
					if (reload)
					{
						Set(parent.Items);
					}
					break;
				case (int)DRAG_STATE.BB:
					penBB.Color = dialog.Color;
					brushBB.Color = dialog.Color;
					penBB.DashStyle = dialog.Type;
					penBB.Width = dialog.Tickness;
					// Bollinger values are recomputed when either the period or the multiplier
					// changes, and both fields are overwritten together.
					if (countBB != dialog.MovingAverage || multiBB != dialog.Multiply)
					{
						countBB = dialog.MovingAverage;
						multiBB = dialog.Multiply;
						Set(parent.Items);
					}
					break;
				case (int)DRAG_STATE.ENV:
					// Only the envelope's center pen and brush are edited by this dialog; its
					// other drawing objects keep their settings.
					penEnvCenter.Color = dialog.Color;
					brushEnvCenter.Color = dialog.Color;
					penEnvCenter.DashStyle = dialog.Type;
					penEnvCenter.Width = dialog.Tickness;
					if (countEnv != dialog.MovingAverage || multiEnv != dialog.Multiply)
					{
						countEnv = dialog.MovingAverage;
						multiEnv = dialog.Multiply;
						Set(parent.Items);
					}
					break;
			}
			// Runs for every tag, including unmatched ones, so each apply repaints and persists
			// even when nothing changed.
			parent.Invalidate();
			parent.Save();
		}

		/// <summary>
		/// No Tag is set because OnApplyIchimokuCloudSetting doesn't switch on one. The color, dash
		/// and width fields edit only the conversion-line pen; the other Ichimoku lines have their
		/// own dialogs below. Defaults are 9, 26 and 52.
		/// </summary>
		void OnShowICSetting()
		{
			var dlg = new IchimokuCloudSettingDialog();
			dlg.Delegate = this;
			dlg.DefaultColor = Color.RoyalBlue;
			dlg.DefaultType = DashStyle.Solid;
			dlg.DefaultTickness = 1;
			dlg.DefaultFill = Color.Black;
			dlg.DefaultConversionLine = 9;
			dlg.DefaultBaseLine = 26;
			dlg.DefaultLeadingSpan = 52;
			dlg.Color = penCL.Color;
			dlg.Type = penCL.DashStyle;
			dlg.Tickness = (int)penCL.Width;
			dlg.Fill = Color.Black;
			dlg.ConversionLine = countCL;
			dlg.BaseLine = countBL;
			dlg.LeadingSpan = countLS;
			dlg.ApplyDisable();
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				OnApplyIchimokuCloudSetting(dlg);
			}
			dlg.Dispose();
		}

		/// <summary>
		/// Like the moving-average apply, style changes only repaint. Any change to the conversion,
		/// base or leading-span period also calls parent.CalcFuture and then Set before the repaint
		/// and the save.
		/// </summary>
		public void OnApplyIchimokuCloudSetting(IchimokuCloudSettingDialog dialog)
		{
			penCL.Color = dialog.Color;
			brushCL.Color = dialog.Color;
			penCL.DashStyle = dialog.Type;
			penCL.Width = dialog.Tickness;
			// All three periods are compared and then overwritten together. Changing any one of
			// them triggers the full recompute once.
			if (countCL != dialog.ConversionLine || countBL != dialog.BaseLine || countLS != dialog.LeadingSpan)
			{
				countCL = dialog.ConversionLine;
				countBL = dialog.BaseLine;
				countLS = dialog.LeadingSpan;
				parent.CalcFuture();
				Set(parent.Items);
			}
			parent.Invalidate();
			parent.Save();
		}

		/// <summary>
		/// Edits only the base-line pen through the generic line dialog. The ICBL tag is how
		/// OnApplyLineSetting tells which pen to change.
		/// </summary>
		void OnShowICBaseLineSetting()
		{
			var dlg = new LineSettingDialog();
			dlg.Tag = (int)DRAG_STATE.ICBL;
			dlg.Delegate = this;
			dlg.DefaultColor = Color.Red;
			dlg.DefaultType = DashStyle.Solid;
			dlg.DefaultTickness = 1;
			dlg.DefaultFill = Color.Black;
			dlg.Color = penBL.Color;
			dlg.Type = penBL.DashStyle;
			dlg.Tickness = (int)penBL.Width;
			dlg.Fill = Color.Black;
			dlg.ApplyDisable();
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				OnApplyLineSetting(dlg);
			}
			dlg.Dispose();
		}

		/// <summary>
		/// Same as the base-line dialog, but the ICLS tag and penLS target the lagging span, with
		/// green as the default.
		/// </summary>
		void OnShowICLaggingSetting()
		{
			var dlg = new LineSettingDialog();
			dlg.Tag = (int)DRAG_STATE.ICLS;
			dlg.Delegate = this;
			dlg.DefaultColor = Color.Green;
			dlg.DefaultType = DashStyle.Solid;
			dlg.DefaultTickness = 1;
			dlg.DefaultFill = Color.Black;
			dlg.Color = penLS.Color;
			dlg.Type = penLS.DashStyle;
			dlg.Tickness = (int)penLS.Width;
			dlg.Fill = Color.Black;
			dlg.ApplyDisable();
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				OnApplyLineSetting(dlg);
			}
			dlg.Dispose();
		}

		/// <summary>
		/// The ICLSA tag routes the result to penLSA, the leading span A pen, with sea green as the
		/// default.
		/// </summary>
		void OnShowICLeadingASetting()
		{
			var dlg = new LineSettingDialog();
			dlg.Tag = (int)DRAG_STATE.ICLSA;
			dlg.Delegate = this;
			dlg.DefaultColor = Color.SeaGreen;
			dlg.DefaultType = DashStyle.Solid;
			dlg.DefaultTickness = 1;
			dlg.DefaultFill = Color.Black;
			dlg.Color = penLSA.Color;
			dlg.Type = penLSA.DashStyle;
			dlg.Tickness = (int)penLSA.Width;
			dlg.Fill = Color.Black;
			dlg.ApplyDisable();
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				OnApplyLineSetting(dlg);
			}
			dlg.Dispose();
		}

		/// <summary>
		/// The ICLSB tag routes the result to penLSB, the leading span B pen, with orange red as
		/// the default.
		/// </summary>
		void OnShowICLeadingBSetting()
		{
			var dlg = new LineSettingDialog();
			dlg.Tag = (int)DRAG_STATE.ICLSB;
			dlg.Delegate = this;
			dlg.DefaultColor = Color.OrangeRed;
			dlg.DefaultType = DashStyle.Solid;
			dlg.DefaultTickness = 1;
			dlg.DefaultFill = Color.Black;
			dlg.Color = penLSB.Color;
			dlg.Type = penLSB.DashStyle;
			dlg.Tickness = (int)penLSB.Width;
			dlg.Fill = Color.Black;
			dlg.ApplyDisable();
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				OnApplyLineSetting(dlg);
            }
            dlg.Dispose();
        }

		#endregion

		#region for sale

		/// <summary>
		/// Edits the colors for the normal, current and max for-sale markers. No tag is needed
		/// because the apply method has only one target.
		/// </summary>
		void OnShowForSaleSetting()
		{
			var dlg = new ForSaleSettingDialog();
			dlg.Delegate = this;
			dlg.DefaultNormal = Color.Green;
			dlg.DefaultCurrent = Color.RoyalBlue;
			dlg.DefaultMax = Color.Red;
			dlg.Normal = penForSaleNormal.Color;
			dlg.Current = penForSaleCurrent.Color;
			dlg.Max = penForSaleMax.Color;
			dlg.ApplyDisable();
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				OnApplyForSaleSetting(dlg);
			}
			dlg.Dispose();
		}

		/// <summary>
		/// Pens take the chosen colors as they are, and each brush is then derived from its pen.
		/// The brushes are therefore set after the pens.
		/// </summary>
		public void OnApplyForSaleSetting(ForSaleSettingDialog dialog)
		{
            penForSaleNormal.Color = dialog.Normal;
            penForSaleCurrent.Color = dialog.Current;
            penForSaleMax.Color = dialog.Max;
            // The brush keeps the pen's RGB but uses alpha 128, so fills are half transparent. For
            // example, Green (255,0,128,0) becomes (128,0,128,0).
            brushForSaleNormal.Color = Color.FromArgb(128, penForSaleNormal.Color);
            brushForSaleCurrent.Color = Color.FromArgb(128, penForSaleCurrent.Color);
            brushForSaleMax.Color = Color.FromArgb(128, penForSaleMax.Color);
			parent.Invalidate();
			parent.Save();
		}

        #endregion

        /// <summary>
        /// Builds the crosshair readout for one bar as lines of "label\tvalue\n", one per visible
        /// value, and returns an empty string when nothing applies. Out-of-range indexes skip each
        /// section rather than throw, except the Ichimoku section, which uses its own shifted
        /// range.
        /// </summary>
        public override string MakeCrossLineData(int index)
        {
            string text = "";
            // OHLC lines appear when any of the four price-series displays is on.
            if (showMain || showCloseLine || showBar || showFlow)
            {
                if (index >= 0 && index < parent.Items.Count)
                {
                    float open = (float)parent.Items[index]["open"];
                    float high = (float)parent.Items[index]["high"];
                    float low = (float)parent.Items[index]["low"];
                    float last = (float)parent.Items[index]["last"];
                    // UseFloatPoint chooses three decimals or whole numbers, with invariant
                    // grouping either way. For example, 1234.56 prints as "1,234.560" or "1,235"
                    // regardless of the machine's locale.
                    text += "Open\t" + (UseFloatPoint ? open.ToString("#,##0.000", CultureInfo.InvariantCulture) : open.ToString("#,##0", CultureInfo.InvariantCulture)) + "\n";
                    text += "High\t" + (UseFloatPoint ? high.ToString("#,##0.000", CultureInfo.InvariantCulture) : high.ToString("#,##0", CultureInfo.InvariantCulture)) + "\n";
                    text += "Low\t" + (UseFloatPoint ? low.ToString("#,##0.000", CultureInfo.InvariantCulture) : low.ToString("#,##0", CultureInfo.InvariantCulture)) + "\n";
                    text += "Close\t" + (UseFloatPoint ? last.ToString("#,##0.000", CultureInfo.InvariantCulture) : last.ToString("#,##0", CultureInfo.InvariantCulture)) + "\n";
                }
            }
            if (showNet)
            {
                // Walks the net periods from countNet to countNet + lengthNet in steps of
                // durationNet. With 5, 15 and 1 it looks up the keys net5 through net20, which is
                // 16 possible lines.
                for (int net = countNet; net <= countNet + lengthNet; net += durationNet)
                {
                    if (index >= 0 && index < items.Count)
                    {
                        string n = "net" + net;
                        // A period with no stored value for this bar adds no line instead of a
                        // zero.
                        if (items[index][n] != null)
                        {
                            float value = (float)items[index][n];
                            text += "Net MA" + net + "\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                        }
                    }
                }
            }
            // This block indexes items for indicator values but also reads parent.Items for the
            // corporate action, so both lists must have matching indexes for bars that pass this
            // range check.
            if (index >= 0 && index < items.Count)
            {
                // The label uses the current period. With countSMA1 = 25 the line reads "SMA25\t"
                // followed by the value, with three decimals.
                if (items[index]["SMA1"] != null && showSMA1)
                {
                    float value = (float)items[index]["SMA1"];
                    text += "SMA" + countSMA1 + "\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
                if (items[index]["SMA2"] != null && showSMA2)
                {
                    float value = (float)items[index]["SMA2"];
                    text += "SMA" + countSMA2 + "\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
                if (items[index]["SMA3"] != null && showSMA3)
                {
                    float value = (float)items[index]["SMA3"];
                    text += "SMA" + countSMA3 + "\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
                if (items[index]["SMA4"] != null && showSMA4)
                {
                    float value = (float)items[index]["SMA4"];
                    text += "SMA" + countSMA4 + "\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
                if (items[index]["SMA5"] != null && showSMA5)
                {
                    float value = (float)items[index]["SMA5"];
                    text += "SMA" + countSMA5 + "\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
                if (items[index]["EMA1"] != null && showEMA1)
                {
                    float value = (float)items[index]["EMA1"];
                    text += "EMA" + countEMA1 + "\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
                if (items[index]["EMA2"] != null && showEMA2)
                {
                    float value = (float)items[index]["EMA2"];
                    text += "EMA" + countEMA2 + "\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
                if (items[index]["EMA3"] != null && showEMA3)
                {
                    float value = (float)items[index]["EMA3"];
                    text += "EMA" + countEMA3 + "\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
                if (items[index]["EMA4"] != null && showEMA4)
                {
                    float value = (float)items[index]["EMA4"];
                    text += "EMA" + countEMA4 + "\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
                if (items[index]["EMA5"] != null && showEMA5)
                {
                    float value = (float)items[index]["EMA5"];
                    text += "EMA" + countEMA5 + "\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
                if (items[index]["WMA1"] != null && showWMA1)
                {
                    float value = (float)items[index]["WMA1"];
                    text += "WMA" + countWMA1 + "\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
                if (items[index]["WMA2"] != null && showWMA2)
                {
                    float value = (float)items[index]["WMA2"];
                    text += "WMA" + countWMA2 + "\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
                if (items[index]["WMA3"] != null && showWMA3)
                {
                    float value = (float)items[index]["WMA3"];
                    text += "WMA" + countWMA3 + "\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
                if (items[index]["WMA4"] != null && showWMA4)
                {
                    float value = (float)items[index]["WMA4"];
                    text += "WMA" + countWMA4 + "\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
                if (items[index]["WMA5"] != null && showWMA5)
                {
                    float value = (float)items[index]["WMA5"];
                    text += "WMA" + countWMA5 + "\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
                // The Bollinger labels carry no period, and each of the three values is checked
                // separately so a partly filled bar still shows what it has.
                if (showBB)
                {
                    if (items[index]["BB"] != null)
                    {
                        float value = (float)items[index]["BB"];
                        text += "BB\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                    }
                    if (items[index]["BBUpper"] != null)
                    {
                        float value = (float)items[index]["BBUpper"];
                        text += "BB Upper\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                    }
                    if (items[index]["BBLower"] != null)
                    {
                        float value = (float)items[index]["BBLower"];
                        text += "BB Lower\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                    }
                }
                if (showEnv)
                {
                    if (items[index]["ENV"] != null)
                    {
                        float value = (float)items[index]["ENV"];
                        text += "Envelope\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                    }
                    if (items[index]["ENVUP"] != null)
                    {
                        float value = (float)items[index]["ENVUP"];
                        text += "Envelope Upper\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                    }
                    if (items[index]["ENVDOWN"] != null)
                    {
                        float value = (float)items[index]["ENVDOWN"];
                        text += "Envelope Lower\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                    }
                }
                if (showPSar)
                {
                    if (items[index]["PSAR"] != null)
                    {
                        float value = (float)items[index]["PSAR"];
                        text += "Parabolic SAR\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                    }
                }
                // Corporate-action codes select the detail shown: D for dividend, S for split, R
                // for reverse split. A missing ca_type casts to null and matches none of them, so
                // nothing is added.
                string t = (string)parent.Items[index]["ca_type"];
                if (t == "D")
                {
                    JObject d = (JObject)parent.Items[index]["ca_dividen"];
                    string perShare = (string)d["dvden_per_share"];
                    string paymentType = (string)d["dvden_payment_type"];
                    string cumDivDt = (string)d["cum_dvden_dt"];
                    string divDt = (string)d["ex_dvden_dt"];
                    string distDt = (string)d["dvden_dist_dt"];
                    string total = (string)d["total_dvden"];
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    // Only the per-share and total amounts are appended, and their strings are
                    // inserted as stored, with no number formatting.
                    sb.AppendFormat("Dividen per Share\t{0}\n", perShare);
                    sb.AppendFormat("Dividen total\t{0}\n", total);
                    text += sb.ToString();
                }
                else if (t == "S")
                {
                    // The split ratio string is shown exactly as stored in ca_split.
                    string ratio = (string)((JObject)parent.Items[index]["ca_split"])["split_ratio"];
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    sb.AppendFormat("Stock Split\t{0}\n", ratio);
                    text += sb.ToString();
                }
                else if (t == "R")
                {
                    JObject r = (JObject)parent.Items[index]["ca_reverse"];
                    string old = (string)r["rvers_old_ratio_share"];
                    string _new = (string)r["rvers_new_ratio_share"];
                    // Joins old and new shares into a ratio; "10" and "1" give "10:1".
                    string ratio = old + ":" + _new;
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    sb.AppendFormat("Reverse Stock\t{0}\n", ratio);
                    text += sb.ToString();
                }
            }
            // Ichimoku values are stored shifted by countLS - countBL - 1, which is 25 with the
            // defaults. Bar index i reads icItems[i + 25], so the readout works from index -25 up
            // to icItems.Count - 26, and leading values can show before the first price bar.
            if (index >= -(countLS - countBL - 1) && index < (icItems.Count - (countLS - countBL - 1)) && showIC)
            {
                // Each Ichimoku line is checked for null separately, because the shifted rows near
                // either end hold only some of the five values.
                if (icItems[index + countLS - countBL - 1]["CL"] != null)
                {
                    float value = (float)icItems[index + countLS - countBL - 1]["CL"];
                    text += "Conversion Line\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
                if (icItems[index + countLS - countBL - 1]["BL"] != null)
                {
                    float value = (float)icItems[index + countLS - countBL - 1]["BL"];
                    text += "Base Line\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
                if (icItems[index + countLS - countBL - 1]["LS"] != null)
                {
                    float value = (float)icItems[index + countLS - countBL - 1]["LS"];
                    text += "Lagging Span\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
                if (icItems[index + countLS - countBL - 1]["LSA"] != null)
                {
                    float value = (float)icItems[index + countLS - countBL - 1]["LSA"];
                    text += "Leading Span A\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
                if (icItems[index + countLS - countBL - 1]["LSB"] != null)
                {
                    float value = (float)icItems[index + countLS - countBL - 1]["LSB"];
                    text += "Leading Span B\t" + value.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
            }
            // Every appended line ends with "\n", so a non-empty result always ends with a
            // newline.
            return text;
        }
    }
}
