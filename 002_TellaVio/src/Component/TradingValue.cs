/*
 * Draws a chart panel of per-item trading values as bars plus up to five simple moving average
 * lines, with axis labels, a clickable legend and settings dialogs. Set builds a private list
 * parallel to the parent chart's Items holding SMA1 to SMA5 keys, which OnPaint,
 * MakeCrossLineData, GetMinMax, GetValue and GetLinearRegression read alongside each item's "val".
 * Each paint first runs CalcMinMax to fix the vertical scale, then draws gridlines, bars, SMA
 * segments, drawing objects and the legend in that order. Legend clicks and dialog results change
 * pens, brushes, visibility flags or periods, then invalidate and save the parent; a period change
 * reruns Set over the parent's items. Save and Load carry the same settings through JSON objects
 * keyed "value" and "sma1" to "sma5".
 */
using Newtonsoft.Json.Linq;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;

using TellaVio.Dialog;
using TellaVio.Drawing;

namespace TellaVio.Component
{
	/// <summary>
	/// Implements the three dialog delegate interfaces; each dialog opened by this class is given
	/// this instance as its Delegate.
	/// </summary>
	public class TradingValue : ChartComponentBase, ObjectListDialogDelegate, BarSettingDialogDelegate, MovingAverageSettingDialogDelegate
	{
		/// <summary>
		/// SMA4 and SMA5 start hidden because they keep the bool default, while the bars and SMA1
		/// to SMA3 start shown.
		/// </summary>
		private bool showSMA4;
		private bool showSMA5;

		/// <summary>
		/// Fill and outline of the value bars; OnShowBarSetting offers these same colours as its
		/// defaults.
		/// </summary>
		private SolidBrush brushValue = new SolidBrush(Color.CornflowerBlue);
		private Pen penValue = new Pen(Color.RoyalBlue);

		/// <summary>
		/// One pen per SMA line; the brush of the same number is kept the same colour and paints
		/// that line's legend label.
		/// </summary>
		private Pen penSMA1 = new Pen(Color.Magenta);
		private Pen penSMA2 = new Pen(Color.RoyalBlue);
		private Pen penSMA3 = new Pen(Color.Red);
		private Pen penSMA4 = new Pen(Color.SeaGreen);
		private Pen penSMA5 = new Pen(Color.Violet);

		private SolidBrush brushSMA1 = new SolidBrush(Color.Magenta);
		private SolidBrush brushSMA2 = new SolidBrush(Color.RoyalBlue);
		private SolidBrush brushSMA3 = new SolidBrush(Color.Red);
		private SolidBrush brushSMA4 = new SolidBrush(Color.SeaGreen);
		private SolidBrush brushSMA5 = new SolidBrush(Color.Violet);

		/// <summary>
		/// Window length of each SMA: Set averages that many items, and the legend shows "SMA"
		/// followed by the number. The largest of the five bounds the inner loop in Set.
		/// </summary>
		private int countSMA1 = 5;
		private int countSMA2 = 20;
		private int countSMA3 = 60;
		private int countSMA4 = 120;
		private int countSMA5 = 240;

		private bool showMain = true;
		private bool showSMA1 = true;
		private bool showSMA2 = true;
		private bool showSMA3 = true;

		public TradingValue(StockChart parent) : base(parent)
		{
		}

		public TradingValue(StockChart parent, string indicator) : base(parent, indicator)
		{
		}

		/// <summary>
		/// Each GDI+ pen and brush is released only when disposing is true, and the field is nulled
		/// so a second call skips it.
		/// </summary>
		public override void Dispose(bool disposing)
		{
			if (disposing && (brushValue != null))
			{
				brushValue.Dispose();
				brushValue = null;
			}

			if (disposing && (penValue != null))
			{
				penValue.Dispose();
				penValue = null;
			}

			if (disposing && (penSMA1 != null))
			{
				penSMA1.Dispose();
				penSMA1 = null;
			}

			if (disposing && (penSMA2 != null))
			{
				penSMA2.Dispose();
				penSMA2 = null;
			}

			if (disposing && (penSMA3 != null))
			{
				penSMA3.Dispose();
				penSMA3 = null;
			}

			if (disposing && (penSMA4 != null))
			{
				penSMA4.Dispose();
				penSMA4 = null;
			}

			if (disposing && (penSMA5 != null))
			{
				penSMA5.Dispose();
				penSMA5 = null;
			}

			if (disposing && (brushSMA1 != null))
			{
				brushSMA1.Dispose();
				brushSMA1 = null;
			}

			if (disposing && (brushSMA2 != null))
			{
				brushSMA2.Dispose();
				brushSMA2 = null;
			}

			if (disposing && (brushSMA3 != null))
			{
				brushSMA3.Dispose();
				brushSMA3 = null;
			}

			if (disposing && (brushSMA4 != null))
			{
				brushSMA4.Dispose();
				brushSMA4 = null;
			}

			if (disposing && (brushSMA5 != null))
			{
				brushSMA5.Dispose();
				brushSMA5 = null;
			}

			base.Dispose(disposing);
		}

		public override void OnPaint(PaintEventArgs e)
		{
			// The scale must be fixed before anything is positioned, since every y below maps a
			// value through max, min, unit, unitMax and unitMin.
			CalcMinMax();

			// A flat range would divide by zero in the value-to-pixel mapping, so it falls back to
			// a span of 1.
			float height = (max - min == 0) ? 1 : max - min;

			// x and y are the top-left of the plot; width excludes both side paddings and the
			// future area, and height2 is the plot height in pixels.
			int y = this.paddingTop;
			int x = this.parent.PaddingLeft;
			int width = this.Size.Width - this.parent.PaddingLeft - this.parent.PaddingRight - this.parent.PaddingFuture;
			int height2 = this.Size.Height - this.paddingBottom - this.paddingTop;

			// Gridlines run from unitMax downward, one every unit, until they pass unitMin;
			// CalcMinMax sets unitMax and unit but not unitMin.
			float k = unitMax;
			while (k >= unitMin)
			{
				float value = k;

				string unitStr = "";
				// Large labels are shortened: 150,000 becomes 150K, 250,000,000 becomes 250M, and
				// values from 1e11 up are shown in G after dividing by 1e9.
				if (value >= 100000000000f)
				{
					value /= 1000000000f;
					unitStr = "G";
				}
				else if (value >= 100000000)
				{
					value /= 1000000f;
					unitStr = "M";
				}
				else if (value >= 100000)
				{
					value /= 1000f;
					unitStr = "K";
				}

				// Labels get three decimals only when the step is below one; otherwise they are
				// whole numbers with thousands separators, always in invariant culture.
				string str = ((unit < 1) ? value.ToString("#,##0.000", CultureInfo.InvariantCulture) : value.ToString("#,##0", CultureInfo.InvariantCulture)) + unitStr;
				// This is the value-to-pixel mapping used throughout: max lands at the top (y) and
				// max minus height lands at y + height2.
				float y2 = (max - k) / height * height2 + y;
				SizeF sz = e.Graphics.MeasureString(str, this.parent.FontUse);

				// Each label is drawn twice, right-aligned left of the plot with a short tick and
				// left-aligned past the future area with its own tick; the dashed gridline spans
				// between them.
				e.Graphics.DrawString(str, this.parent.FontUse, this.parent.TextBrush, x - (small ? 4 : 8) - sz.Width, y2 - sz.Height / 2f + 1f);
				e.Graphics.DrawLine(this.parent.PenLine, x - 6, y2, x, y2);
				e.Graphics.DrawLine(this.parent.PenDashLine, x, y2, width + x + this.parent.PaddingFuture, y2);

				e.Graphics.DrawLine(this.parent.PenLine, width + x + this.parent.PaddingFuture, y2, width + x + this.parent.PaddingFuture + 5, y2);
				e.Graphics.DrawString(str, this.parent.FontUse, this.parent.TextBrush, width + x + this.parent.PaddingFuture + (small ? 6 : 10), y2 - sz.Height / 2f + 1f);

				k -= unit;
			}

			// A separator line is drawn at the top only when this panel is not the topmost one,
			// while the bottom edge line is always drawn.
			if (!this.IsTop)
			{
				e.Graphics.DrawLine(this.parent.PenLine, x, 3, width + x + this.parent.PaddingFuture, 3);
			}

			e.Graphics.DrawLine(this.parent.PenLine, x, this.Size.Height, width + x + this.parent.PaddingFuture, this.Size.Height);

			// From here x also skips PaddingPrev, and the clip keeps bars, lines and ordinary
			// drawings inside the plot and future area.
			x = this.parent.PaddingLeft + this.parent.PaddingPrev;
			e.Graphics.SetClip(new Rectangle(x, 0, width + this.parent.PaddingFuture, this.Size.Height));

			int i = this.parent.ChartScroll + this.parent.CountFuture;
			int candleWidth = this.parent.CandleWidth;
			int count = this.parent.Items.Count + this.parent.CountFuture;
			// width2 limits the drawn span to the pixels needed for all items plus the future
			// slots, so a short series fills only x to x + width2 instead of being stretched.
			int width2 = Math.Min(width, this.parent.CandleWidth * count);

			if (this.showMain)
			{
				// Column j counts from the right, and its item index is j minus ChartScroll and
				// CountFuture. With both at zero, Items[0] sits in the rightmost column; columns
				// that map outside Items, such as the future slots, stay empty.
				for (int j = 0; j < (int)Math.Ceiling(width2 / (float)this.parent.CandleWidth); j++)
				{
					int l = (j - this.parent.ChartScroll - this.parent.CountFuture);

					if (l >= 0 && l < this.parent.Items.Count)
					{
						JObject item = this.parent.Items[l];

						int barX = (x + width2) - (candleWidth * (j + 1));
						// Skips a bar that lies wholly outside the plot width.
						if ((barX < (x + width)) && ((barX + candleWidth) > x))
						{
							float value = (float)item["val"];
							// The top of the bar sits at the value. Its height is the whole plot
							// height, not the distance to the baseline, and the clip trims
							// whatever passes the panel's bottom edge.
							FillRect(e.Graphics, this.brushValue, barX + 1, ((max - value) / height) * height2 + y, candleWidth - 2, ((max - min) / height) * height2);
							DrawRect(e.Graphics, this.penValue, barX + 1, ((max - value) / height) * height2 + y, (candleWidth - 3), ((max - min) / height) * height2 - 1);
						}

						i++;
					}
				}
			}

			i = this.parent.ChartScroll + this.parent.CountFuture;
			// -1 marks "no previous point": a segment back to the column on the right is drawn
			// only once that column produced a value, so each line begins at the first column
			// holding the key, and a negative value is never used as a right-hand end.
			float oldSMA1 = -1, oldSMA2 = -1, oldSMA3 = -1, oldSMA4 = -1, oldSMA5 = -1;
			for (int j = 0; j < (int)Math.Ceiling(width2 / (float)this.parent.CandleWidth); j++)
			{
				int l = (j - this.parent.ChartScroll - this.parent.CountFuture);

				// Bounds are checked against the SMA list, which Set keeps the same length as the
				// parent's Items.
				if (l >= 0 && l < this.items.Count)
				{
					JObject item = this.items[l];

					int barX = (x + width2) - (candleWidth * (j + 1));
					if ((barX < (x + width)) && ((barX + candleWidth) > x))
					{
						// Items near the end of the list carry no SMA keys (see Set), so the line
						// stops there; a hidden series is skipped without updating its previous
						// point.
						if (item["SMA1"] != null && this.showSMA1)
						{
							float sma = (float)item["SMA1"];
							if (oldSMA1 >= 0)
							{
								// Joins this column's centre to the centre of the column on its
								// right, which holds the previous iteration's value.
								e.Graphics.DrawLine(this.penSMA1, (barX + (candleWidth / 2)), (max - sma) / height * height2 + y, (barX + candleWidth + (candleWidth / 2)), (max - oldSMA1) / height * height2 + y);
							}
							oldSMA1 = sma;
						}

						if (item["SMA2"] != null && this.showSMA2)
						{
							float sma = (float)item["SMA2"];
							if (oldSMA2 >= 0)
							{
								e.Graphics.DrawLine(this.penSMA2, (barX + (candleWidth / 2)), (max - sma) / height * height2 + y, (barX + candleWidth + (candleWidth / 2)), (max - oldSMA2) / height * height2 + y);
							}
							oldSMA2 = sma;
						}

						if (item["SMA3"] != null && this.showSMA3)
						{
							float sma = (float)item["SMA3"];
							if (oldSMA3 >= 0)
							{
								e.Graphics.DrawLine(this.penSMA3, (barX + (candleWidth / 2)), (max - sma) / height * height2 + y, (barX + candleWidth + (candleWidth / 2)), (max - oldSMA3) / height * height2 + y);
							}
							oldSMA3 = sma;
						}

						if (item["SMA4"] != null && this.showSMA4)
						{
							float sma = (float)item["SMA4"];
							if (oldSMA4 >= 0)
							{
								e.Graphics.DrawLine(this.penSMA4, (barX + (candleWidth / 2)), (max - sma) / height * height2 + y, (barX + candleWidth + (candleWidth / 2)), (max - oldSMA4) / height * height2 + y);
							}
							oldSMA4 = sma;
						}

						if (item["SMA5"] != null && this.showSMA5)
						{
							float sma = (float)item["SMA5"];
							if (oldSMA5 >= 0)
							{
								e.Graphics.DrawLine(this.penSMA5, (barX + (candleWidth / 2)), (max - sma) / height * height2 + y, (barX + candleWidth + (candleWidth / 2)), (max - oldSMA5) / height * height2 + y);
							}
							oldSMA5 = sma;
						}
					}

					i++;
				}
			}

			foreach (DrawingComponentBase obj in this.drawingList)
			{
				// Drawing objects other than cross lines paint under the clip, using the same
				// geometry and scroll offset as the bars.
				if (!(obj is TellaVio.Drawing.CrossLine))
				{
					obj.OnPaint(e, x, y, width2, height2, height, max, candleWidth, this.parent.ChartScroll + this.parent.CountFuture);
				}
			}

			// Cross lines paint after the clip is reset, so they are not confined to the plot
			// rectangle.
			e.Graphics.ResetClip();
			foreach (DrawingComponentBase obj in this.drawingList)
			{
				if (obj is CrossLine)
				{
					obj.OnPaint(e, x, y, width2, height2, height, max, candleWidth, this.parent.ChartScroll + this.parent.CountFuture);
				}
			}

			// The legend is painted last, over the chart.
			OnPaintConfigPanel(e);
		}

		/// <summary>
		/// Lays out the legend after whatever the base class drew, starting at the x it returns
		/// with y = 6, and returns the x after the last entry. OnMouseClick repeats this exact
		/// layout to hit-test, so any change to text, spacing or order here must be made there too.
		/// </summary>
		public override int OnPaintConfigPanel(PaintEventArgs e)
		{
			int y = 6;
			int x = base.OnPaintConfigPanel(e);

			Graphics g = e.Graphics;

			SizeF sz = g.MeasureString("x", this.parent.FontUse);
			// padding is the room taken by the delete glyph: its measured width plus one pixel.
			float padding = sz.Width + 1;

			if (showMain)
			{
				sz = g.MeasureString("Trading Value", this.parent.FontUse);
				// Wraps to a new row at PaddingLeft + 5, one font height plus 3 pixels lower, when
				// the label and its glyph would pass the right padding.
				if (x + (int)sz.Width + padding > this.Size.Width - this.parent.PaddingRight)
				{
					x = this.parent.PaddingLeft + 5;
					y += this.parent.FontUse.Height + 3;
				}

				g.DrawString("Trading Value", this.parent.FontUse, this.parent.TextBrush, x, y);
				// The delete glyph is drawn one pixel right of the label; clicking it hides this
				// series.
				g.DrawString("x", this.parent.FontUse, this.parent.DeleteBrush, x + sz.Width + 1, y);

				// The next entry starts after the label, the glyph and a 5 pixel gap.
				x += (int)(sz.Width + padding + 5);
			}

			if (showSMA1)
			{
				sz = g.MeasureString("SMA" + countSMA1, this.parent.FontUse);
				if (x + (int)sz.Width + padding > this.Size.Width - this.parent.PaddingRight)
				{
					x = this.parent.PaddingLeft + 5;
					y += this.parent.FontUse.Height + 3;
				}

				g.DrawString("SMA" + countSMA1, this.parent.FontUse, this.brushSMA1, x, y);
				g.DrawString("x", this.parent.FontUse, this.parent.DeleteBrush, x + sz.Width + 1, y);

				x += (int)(sz.Width + padding + 5);
			}

			if (showSMA2)
			{
				sz = g.MeasureString("SMA" + countSMA2, this.parent.FontUse);
				if (x + (int)sz.Width + padding > this.Size.Width - this.parent.PaddingRight)
				{
					x = this.parent.PaddingLeft + 5;
					y += this.parent.FontUse.Height + 3;
				}

				g.DrawString("SMA" + countSMA2, this.parent.FontUse, this.brushSMA2, x, y);
				g.DrawString("x", this.parent.FontUse, this.parent.DeleteBrush, x + sz.Width + 1, y);

				x += (int)(sz.Width + padding + 5);
			}

			if (showSMA3)
			{
				sz = g.MeasureString("SMA" + countSMA3, this.parent.FontUse);
				if (x + (int)sz.Width + padding > this.Size.Width - this.parent.PaddingRight)
				{
					x = this.parent.PaddingLeft + 5;
					y += this.parent.FontUse.Height + 3;
				}

				g.DrawString("SMA" + countSMA3, this.parent.FontUse, this.brushSMA3, x, y);
				g.DrawString("x", this.parent.FontUse, this.parent.DeleteBrush, x + sz.Width + 1, y);

				x += (int)(sz.Width + padding + 5);
			}

			if (showSMA4)
			{
				sz = g.MeasureString("SMA" + countSMA4, this.parent.FontUse);
				if (x + (int)sz.Width + padding > this.Size.Width - this.parent.PaddingRight)
				{
					x = this.parent.PaddingLeft + 5;
					y += this.parent.FontUse.Height + 3;
				}

				g.DrawString("SMA" + countSMA4, this.parent.FontUse, this.brushSMA4, x, y);
				g.DrawString("x", this.parent.FontUse, this.parent.DeleteBrush, x + sz.Width + 1, y);

				x += (int)(sz.Width + padding + 5);
			}

			if (showSMA5)
			{
				sz = g.MeasureString("SMA" + countSMA5, this.parent.FontUse);
				if (x + (int)sz.Width + padding > this.Size.Width - this.parent.PaddingRight)
				{
					x = this.parent.PaddingLeft + 5;
					y += this.parent.FontUse.Height + 3;
				}

				g.DrawString("SMA" + countSMA5, this.parent.FontUse, this.brushSMA5, x, y);
				g.DrawString("x", this.parent.FontUse, this.parent.DeleteBrush, x + sz.Width + 1, y);

				x += (int)(sz.Width + padding + 5);
			}

			return x;
		}

		/// <summary>
		/// Hit-tests the legend by rebuilding the layout of OnPaintConfigPanel with the same
		/// measurements. A click on a label opens that series' settings dialog, and a click on its
		/// glyph hides the series, repaints and saves. Like the paint method, it returns the x
		/// after the last entry.
		/// </summary>
		public override int OnMouseClick(MouseEventArgs e)
		{
			int y = 6;
			int x = base.OnMouseClick(e);

			// Converts the event position into this panel's coordinates by subtracting the panel's
			// Location.
			int mx = e.X - this.Location.X;
			int my = e.Y - this.Location.Y;

			SizeF sz;

			// This Graphics from the parent is used only for measuring text and is disposed at the
			// end.
			Graphics g = this.parent.CreateGraphics();

			sz = g.MeasureString("x", this.parent.FontUse);
			float padding = sz.Width + 1;

			if (showMain)
			{
				sz = g.MeasureString("Trading Value", this.parent.FontUse);
				if (x + (int)sz.Width + padding > this.Size.Width - this.parent.PaddingRight)
				{
					x = this.parent.PaddingLeft + 5;
					y += this.parent.FontUse.Height + 3;
				}

				// A label's hit box spans its measured width and one row height, which is font
				// height plus 3.
				if (mx >= x && mx < x + sz.Width && my >= y && my < y + this.parent.FontUse.Height + 3)
				{
					OnShowBarSetting();
				}

				// The glyph's hit box starts one pixel after the label and is padding minus one
				// pixel wide.
				if (mx >= x + sz.Width + 1 && mx < x + sz.Width + padding && my >= y && my < y + this.parent.FontUse.Height + 3)
				{
					this.showMain = false;
					this.parent.Invalidate();
					this.parent.Save();
				}

				x += (int)(sz.Width + padding + 5);
			}

			if (showSMA1)
			{
				sz = g.MeasureString("SMA" + countSMA1, this.parent.FontUse);
				if (x + (int)sz.Width + padding > this.Size.Width - this.parent.PaddingRight)
				{
					x = this.parent.PaddingLeft + 5;
					y += this.parent.FontUse.Height + 3;
				}

				if (mx >= x && mx < x + sz.Width && my >= y && my < y + this.parent.FontUse.Height + 3)
				{
					OnShowSMA1Setting();
				}

				if (mx >= x + sz.Width + 1 && mx < x + sz.Width + padding && my >= y && my < y + this.parent.FontUse.Height + 3)
				{
					this.showSMA1 = false;
					this.parent.Invalidate();
					this.parent.Save();
				}

				x += (int)(sz.Width + padding + 5);
			}

			if (showSMA2)
			{
				sz = g.MeasureString("SMA" + countSMA2, this.parent.FontUse);
				if (x + (int)sz.Width + padding > this.Size.Width - this.parent.PaddingRight)
				{
					x = this.parent.PaddingLeft + 5;
					y += this.parent.FontUse.Height + 3;
				}

				if (mx >= x && mx < x + sz.Width && my >= y && my < y + this.parent.FontUse.Height + 3)
				{
					OnShowSMA2Setting();
				}

				if (mx >= x + sz.Width + 1 && mx < x + sz.Width + padding && my >= y && my < y + this.parent.FontUse.Height + 3)
				{
					this.showSMA2 = false;
					this.parent.Invalidate();
					this.parent.Save();
				}

				x += (int)(sz.Width + padding + 5);
			}

			if (showSMA3)
			{
				sz = g.MeasureString("SMA" + countSMA3, this.parent.FontUse);
				if (x + (int)sz.Width + padding > this.Size.Width - this.parent.PaddingRight)
				{
					x = this.parent.PaddingLeft + 5;
					y += this.parent.FontUse.Height + 3;
				}

				if (mx >= x && mx < x + sz.Width && my >= y && my < y + this.parent.FontUse.Height + 3)
				{
					OnShowSMA3Setting();
				}

				if (mx >= x + sz.Width + 1 && mx < x + sz.Width + padding && my >= y && my < y + this.parent.FontUse.Height + 3)
				{
					this.showSMA3 = false;
					this.parent.Invalidate();
					this.parent.Save();
				}

				x += (int)(sz.Width + padding + 5);
			}

			if (showSMA4)
			{
				sz = g.MeasureString("SMA" + countSMA4, this.parent.FontUse);
				if (x + (int)sz.Width + padding > this.Size.Width - this.parent.PaddingRight)
				{
					x = this.parent.PaddingLeft + 5;
					y += this.parent.FontUse.Height + 3;
				}

				if (mx >= x && mx < x + sz.Width && my >= y && my < y + this.parent.FontUse.Height + 3)
				{
					OnShowSMA4Setting();
				}

				if (mx >= x + sz.Width + 1 && mx < x + sz.Width + padding && my >= y && my < y + this.parent.FontUse.Height + 3)
				{
					this.showSMA4 = false;
					this.parent.Invalidate();
					this.parent.Save();
				}

				x += (int)(sz.Width + padding + 5);
			}

			if (showSMA5)
			{
				sz = g.MeasureString("SMA" + countSMA5, this.parent.FontUse);
				if (x + (int)sz.Width + padding > this.Size.Width - this.parent.PaddingRight)
				{
					x = this.parent.PaddingLeft + 5;
					y += this.parent.FontUse.Height + 3;
				}

				if (mx >= x && mx < x + sz.Width && my >= y && my < y + this.parent.FontUse.Height + 3)
				{
					OnShowSMA5Setting();
				}

				if (mx >= x + sz.Width + 1 && mx < x + sz.Width + padding && my >= y && my < y + this.parent.FontUse.Height + 3)
				{
					this.showSMA5 = false;
					this.parent.Invalidate();
					this.parent.Save();
				}

				x += (int)(sz.Width + padding + 5);
			}

			g.Dispose();

			return x;
		}

		/// <summary>
		/// Lists the six series with their visibility flags in a fixed order, main first and then
		/// SMA1 to SMA5. OnApplyConfigData reads the returned array back by position, so the order
		/// here and there must match. Nothing changes on Cancel.
		/// </summary>
		protected override void OnShowConfig()
		{
			JArray data = new JArray();
			data.Add(MakeConfigList("Trading Value", this.showMain));
			data.Add(MakeConfigList("SMA" + countSMA1, this.showSMA1));
			data.Add(MakeConfigList("SMA" + countSMA2, this.showSMA2));
			data.Add(MakeConfigList("SMA" + countSMA3, this.showSMA3));
			data.Add(MakeConfigList("SMA" + countSMA4, this.showSMA4));
			data.Add(MakeConfigList("SMA" + countSMA5, this.showSMA5));

			ObjectListDialog dlg = new ObjectListDialog(data);

			dlg.Delegate = this;
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				OnApplyConfigData(dlg.getData());
			}
			dlg.Dispose();
		}

		/// <summary>
		/// Expects at least six entries, each with a boolean "show", in the order built by
		/// OnShowConfig.
		/// </summary>
		public void OnApplyConfigData(JArray data)
		{
			this.showMain = (bool)data[0]["show"];

			this.showSMA1 = (bool)data[1]["show"];
			this.showSMA2 = (bool)data[2]["show"];
			this.showSMA3 = (bool)data[3]["show"];
			this.showSMA4 = (bool)data[4]["show"];
			this.showSMA5 = (bool)data[5]["show"];

			this.parent.Invalidate();
			this.parent.Save();
		}

		/// <summary>
		/// "Main" shows the bars and "SMA" shows SMA1 to SMA3 only; SMA4, SMA5 and any other name
		/// are left as they are. Nothing is invalidated or saved here.
		/// </summary>
		public override void ShowIndicator(string indicator)
		{
			if ("Main".Equals(indicator))
			{
				this.showMain = true;
			}
			else if ("SMA".Equals(indicator))
			{
				this.showSMA1 = true;
				this.showSMA2 = true;
				this.showSMA3 = true;
			}
		}

		/// <summary>
		/// Opens the bar dialog with defaults equal to the field initialisers and current values
		/// taken from penValue and brushValue; changes apply only on OK.
		/// </summary>
		private void OnShowBarSetting()
		{
			BarSettingDialog dlg = new BarSettingDialog();

			dlg.Delegate = this;

			dlg.DefaultColor = Color.RoyalBlue;
			dlg.DefaultType = DashStyle.Solid;
			dlg.DefaultTickness = 1;
			dlg.DefaultFill = Color.CornflowerBlue;

			dlg.Color = penValue.Color;
			dlg.Type = penValue.DashStyle;
			// The pen width is truncated to a whole number for the dialog.
			dlg.Tickness = (int)penValue.Width;
			dlg.Fill = brushValue.Color;

			dlg.ApplyDisable();

			if (dlg.ShowDialog() == DialogResult.OK)
			{
				OnApplyBarSetting(dlg);
			}
			dlg.Dispose();
		}

		/// <summary>
		/// Copies outline colour, dash style, width and fill from the dialog, then repaints and
		/// saves.
		/// </summary>
		public void OnApplyBarSetting(BarSettingDialog dialog)
		{
			penValue.Color = dialog.Color;
			penValue.DashStyle = dialog.Type;
			penValue.Width = dialog.Tickness;
			brushValue.Color = dialog.Fill;

			this.parent.Invalidate();
			this.parent.Save();
		}

		/// <summary>
		/// Tag 1 tells OnApplyMovingAverageSetting which series the dialog edits; the other four
		/// SMA dialog methods differ only in tag, default colour and default period. The dialog's
		/// fill is fixed at black and is never read back.
		/// </summary>
		private void OnShowSMA1Setting()
		{
			MovingAverageSettingDialog dlg = new MovingAverageSettingDialog();

			dlg.Tag = 1;
			dlg.Delegate = this;

			dlg.DefaultColor = Color.Magenta;
			dlg.DefaultType = DashStyle.Solid;
			dlg.DefaultTickness = 1;
			dlg.DefaultFill = Color.Black;
			// The default period matches the initial value of countSMA1.
			dlg.DefaultMovingAverage = 5;

			dlg.Color = penSMA1.Color;
			dlg.Type = penSMA1.DashStyle;
			dlg.Tickness = (int)penSMA1.Width;
			dlg.Fill = Color.Black;
			dlg.MovingAverage = countSMA1;

			dlg.ApplyDisable();

			if (dlg.ShowDialog() == DialogResult.OK)
			{
				OnApplyMovingAverageSetting(dlg);
			}
			dlg.Dispose();
		}

		private void OnShowSMA2Setting()
		{
			MovingAverageSettingDialog dlg = new MovingAverageSettingDialog();

			dlg.Tag = 2;
			dlg.Delegate = this;

			dlg.DefaultColor = Color.RoyalBlue;
			dlg.DefaultType = DashStyle.Solid;
			dlg.DefaultTickness = 1;
			dlg.DefaultFill = Color.Black;
			dlg.DefaultMovingAverage = 20;

			dlg.Color = penSMA2.Color;
			dlg.Type = penSMA2.DashStyle;
			dlg.Tickness = (int)penSMA2.Width;
			dlg.Fill = Color.Black;
			dlg.MovingAverage = countSMA2;

			dlg.ApplyDisable();

			if (dlg.ShowDialog() == DialogResult.OK)
			{
				OnApplyMovingAverageSetting(dlg);
			}
			dlg.Dispose();
		}

		private void OnShowSMA3Setting()
		{
			MovingAverageSettingDialog dlg = new MovingAverageSettingDialog();

			dlg.Tag = 3;
			dlg.Delegate = this;

			dlg.DefaultColor = Color.Red;
			dlg.DefaultType = DashStyle.Solid;
			dlg.DefaultTickness = 1;
			dlg.DefaultFill = Color.Black;
			dlg.DefaultMovingAverage = 60;

			dlg.Color = penSMA3.Color;
			dlg.Type = penSMA3.DashStyle;
			dlg.Tickness = (int)penSMA3.Width;
			dlg.Fill = Color.Black;
			dlg.MovingAverage = countSMA3;

			dlg.ApplyDisable();

			if (dlg.ShowDialog() == DialogResult.OK)
			{
				OnApplyMovingAverageSetting(dlg);
			}
			dlg.Dispose();
		}

		private void OnShowSMA4Setting()
		{
			MovingAverageSettingDialog dlg = new MovingAverageSettingDialog();

			dlg.Tag = 4;
			dlg.Delegate = this;

			dlg.DefaultColor = Color.SeaGreen;
			dlg.DefaultType = DashStyle.Solid;
			dlg.DefaultTickness = 1;
			dlg.DefaultFill = Color.Black;
			dlg.DefaultMovingAverage = 120;

			dlg.Color = penSMA4.Color;
			dlg.Type = penSMA4.DashStyle;
			dlg.Tickness = (int)penSMA4.Width;
			dlg.Fill = Color.Black;
			dlg.MovingAverage = countSMA4;

			dlg.ApplyDisable();

			if (dlg.ShowDialog() == DialogResult.OK)
			{
				OnApplyMovingAverageSetting(dlg);
			}
			dlg.Dispose();
		}

		private void OnShowSMA5Setting()
		{
			MovingAverageSettingDialog dlg = new MovingAverageSettingDialog();

			dlg.Tag = 5;
			dlg.Delegate = this;

			dlg.DefaultColor = Color.Violet;
			dlg.DefaultType = DashStyle.Solid;
			dlg.DefaultTickness = 1;
			dlg.DefaultFill = Color.Black;
			dlg.DefaultMovingAverage = 240;

			dlg.Color = penSMA5.Color;
			dlg.Type = penSMA5.DashStyle;
			dlg.Tickness = (int)penSMA5.Width;
			dlg.Fill = Color.Black;
			dlg.MovingAverage = countSMA5;

			dlg.ApplyDisable();

			if (dlg.ShowDialog() == DialogResult.OK)
			{
				OnApplyMovingAverageSetting(dlg);
			}
			dlg.Dispose();
		}

		/// <summary>
		/// Applies the series chosen by the dialog's Tag, which must be a boxed int from 1 to 5;
		/// any other tag changes no field but still repaints and saves. Pen and brush get the same
		/// colour so the legend text matches the line.
		/// </summary>
		public void OnApplyMovingAverageSetting(MovingAverageSettingDialog dialog)
		{
			switch ((int)dialog.Tag)
			{
				case 1:
					this.penSMA1.Color = dialog.Color;
					this.brushSMA1.Color = dialog.Color;
					this.penSMA1.DashStyle = dialog.Type;
					this.penSMA1.Width = dialog.Tickness;

					// Averages are recomputed over the parent's Items only when the period
					// actually changed, since Set walks every item for the longest period.
					if (this.countSMA1 != dialog.MovingAverage)
					{
						this.countSMA1 = dialog.MovingAverage;
						Set(this.parent.Items);
					}

					break;
				case 2:
					this.penSMA2.Color = dialog.Color;
					this.brushSMA2.Color = dialog.Color;
					this.penSMA2.DashStyle = dialog.Type;
					this.penSMA2.Width = dialog.Tickness;

					if (this.countSMA2 != dialog.MovingAverage)
					{
						this.countSMA2 = dialog.MovingAverage;
						Set(this.parent.Items);
					}

					break;
				case 3:
					this.penSMA3.Color = dialog.Color;
					this.brushSMA3.Color = dialog.Color;
					this.penSMA3.DashStyle = dialog.Type;
					this.penSMA3.Width = dialog.Tickness;

					if (this.countSMA3 != dialog.MovingAverage)
					{
						this.countSMA3 = dialog.MovingAverage;
						Set(this.parent.Items);
					}

					break;
				case 4:
					this.penSMA4.Color = dialog.Color;
					this.brushSMA4.Color = dialog.Color;
					this.penSMA4.DashStyle = dialog.Type;
					this.penSMA4.Width = dialog.Tickness;

					if (this.countSMA4 != dialog.MovingAverage)
					{
						this.countSMA4 = dialog.MovingAverage;
						Set(this.parent.Items);
					}

					break;
				case 5:
					this.penSMA5.Color = dialog.Color;
					this.brushSMA5.Color = dialog.Color;
					this.penSMA5.DashStyle = dialog.Type;
					this.penSMA5.Width = dialog.Tickness;

					if (this.countSMA5 != dialog.MovingAverage)
					{
						this.countSMA5 = dialog.MovingAverage;
						Set(this.parent.Items);
					}

					break;
			}

			this.parent.Invalidate();
			this.parent.Save();
		}

		/// <summary>
		/// Builds the tab-separated readout for one item index, one line per entry, for example
		/// "Trading Value\t12,345\n" followed by "SMA5\t12,001.250\n". The value line appears
		/// whenever the index is valid, even with the bars hidden; an SMA line needs its series
		/// visible and its key present.
		/// </summary>
		public override string MakeCrossLineData(int index)
		{
			string str = "";

			if (index >= 0 && index < this.parent.Items.Count)
			{
				float val = (float)this.parent.Items[index]["val"];
				str += "Trading Value\t" + val.ToString("#,##0", CultureInfo.InvariantCulture) + "\n";
			}

			if (index >= 0 && index < this.items.Count)
			{
				if (this.items[index]["SMA1"] != null && this.showSMA1)
				{
					float val = (float)this.items[index]["SMA1"];

					str += "SMA" + countSMA1 + "\t";
					str += val.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
				}

				if (this.items[index]["SMA2"] != null && this.showSMA2)
				{
					float val = (float)this.items[index]["SMA2"];

					str += "SMA" + countSMA2 + "\t";
					str += val.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
				}

				if (this.items[index]["SMA3"] != null && this.showSMA3)
				{
					float val = (float)this.items[index]["SMA3"];

					str += "SMA" + countSMA3 + "\t";
					str += val.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
				}

				if (this.items[index]["SMA4"] != null && this.showSMA4)
				{
					float val = (float)this.items[index]["SMA4"];

					str += "SMA" + countSMA4 + "\t";
					str += val.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
				}

				if (this.items[index]["SMA5"] != null && this.showSMA5)
				{
					float val = (float)this.items[index]["SMA5"];

					str += "SMA" + countSMA5 + "\t";
					str += val.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
				}
			}

			return str;
		}

		/// <summary>
		/// Rebuilds the SMA list from scratch: one empty object per input, then each input's val is
		/// added as val / countN to every target t with idx - countN + 1 &lt;= t &lt;= idx. Target
		/// t thus holds the mean of inputs t to t + countN - 1, and the sma + countN &lt;=
		/// items.Count test keeps only full windows. Example: countSMA1 = 5 with 10 inputs gives
		/// SMA1 to targets 0 to 5, target 0 being (v0+v1+v2+v3+v4)/5, while targets 6 to 9 get
		/// none.
		/// </summary>
		public override void Set(List<JObject> items)
		{
			this.items.Clear();

			for (int i = 0; i < items.Count; i++)
			{
				JObject item = new JObject();

				this.items.Add(item);
			}

			// length is the longest period, so the inner loop covers every target any series can
			// reach; each series then filters by its own period.
			int length;

			length = countSMA1;
			length = Math.Max(length, countSMA2);
			length = Math.Max(length, countSMA3);
			length = Math.Max(length, countSMA4);
			length = Math.Max(length, countSMA5);

			int idx = 0;
			foreach (JObject item in items)
			{
				float val = (float)item["val"];

				for (int i = 0; i < length; i++)
				{
					// sma is the target index, running from idx - length + 1 up to idx as i goes
					// from 0 to length - 1; negative targets near the start are skipped.
					int sma = i + idx - length + 1;

					if (sma >= 0 && sma < this.items.Count)
					{
						JObject newItem = this.items[sma];

						// i >= length - countSMA1 is the same as target >= idx - countSMA1 + 1,
						// which keeps the target inside this series' window.
						if (i >= length - countSMA1 && sma + countSMA1 <= items.Count)
						{
							// Each key is created at zero on its first contribution so the sum can
							// accumulate; a key that never appears means that target's window was
							// incomplete.
							if (newItem["SMA1"] == null) newItem["SMA1"] = 0f;

							newItem["SMA1"] = (float)newItem["SMA1"] + val / countSMA1;
						}

						if (i >= length - countSMA2 && sma + countSMA2 <= items.Count)
						{
							if (newItem["SMA2"] == null) newItem["SMA2"] = 0f;

							newItem["SMA2"] = (float)newItem["SMA2"] + val / countSMA2;
						}

						if (i >= length - countSMA3 && sma + countSMA3 <= items.Count)
						{
							if (newItem["SMA3"] == null) newItem["SMA3"] = 0f;

							newItem["SMA3"] = (float)newItem["SMA3"] + val / countSMA3;
						}

						if (i >= length - countSMA4 && sma + countSMA4 <= items.Count)
						{
							if (newItem["SMA4"] == null) newItem["SMA4"] = 0f;

							newItem["SMA4"] = (float)newItem["SMA4"] + val / countSMA4;
						}

						if (i >= length - countSMA5 && sma + countSMA5 <= items.Count)
						{
							if (newItem["SMA5"] == null) newItem["SMA5"] = 0f;

							newItem["SMA5"] = (float)newItem["SMA5"] + val / countSMA5;
						}
					}
				}

				idx++;
			}
		}

		/// <summary>
		/// Incremental additions do nothing here; the SMA list only changes through Set.
		/// </summary>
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

		/// <summary>
		/// Finds the largest val among visible columns, using the same column-to-index mapping as
		/// OnPaint, and derives max, unit and unitMax from it; min and unitMin are not assigned
		/// here. With no visible item, every field keeps its earlier value.
		/// </summary>
		private void CalcMinMax()
		{
			int i = this.parent.ChartScroll + this.parent.CountFuture;
			int candleWidth = this.parent.CandleWidth;
			int width = this.Size.Width - this.parent.PaddingLeft - this.parent.PaddingRight - this.parent.PaddingFuture;
			float max = float.MinValue;
			bool isset = false;
			int count = this.parent.Items.Count + this.parent.CountFuture;
			int width2 = Math.Min(width, this.parent.CandleWidth * count);

			for (int j = 0; j < (int)Math.Ceiling(width2 / (float)this.parent.CandleWidth); j++)
			{
				int l = (j - this.parent.ChartScroll - this.parent.CountFuture);

				if (l >= 0 && l < this.parent.Items.Count)
				{
					JObject item = this.parent.Items[l];

					// Only columns overlapping the span from PaddingLeft to PaddingLeft + width
					// count toward the maximum.
					int barX = (this.parent.PaddingLeft + width) - (candleWidth * (j + 1));
					if ((barX < (this.parent.PaddingLeft + width)) && ((barX + candleWidth) > this.parent.PaddingLeft))
					{
						max = Math.Max((float)item["val"], max);
						isset = true;
					}
					i++;
				}
			}

			if (isset)
			{
				float tmp = max;
				// The 5 percent headroom is taken from the raw maximum before it is added.
				float m = Math.Abs(tmp * 0.05f);
				float unit = 1;

				// unit becomes the power of ten at or just below max: for 95,000, tmp goes 9,500,
				// 950, 95, 9.5 and unit reaches 10,000, while a max of 10 or less leaves unit at
				// 1.
				while (tmp > 10)
				{
					unit *= 10;
					tmp /= 10;
				}
				this.unit = unit;

				max += m;

				// Continuing the example, max becomes 99,750 and unitMax becomes 90,000, the top
				// gridline.
				this.unitMax = (float)Math.Floor(max / this.unit) * this.unit;

				int count2 = (int)(this.unitMax / this.unit);
				int maxLine = 5;
				if (!this.IsBig) maxLine = 3;

				// Doubles the step until at most maxLine gridlines fit below unitMax: 90,000 /
				// 10,000 = 9 is more than 5, so unit becomes 20,000 and the count becomes 4.
				while (count2 > maxLine)
				{
					this.unit *= 2;
					count2 = (int)(this.unitMax / this.unit);
				}

				this.max = max;
			}
		}

		/// <summary>
		/// Restores every setting from the keys written by Save. A missing key or failed cast
		/// throws and the empty catch swallows it, so settings read before the failure keep their
		/// new values and the rest keep what they had. The SMA brushes take the pen colour, and Set
		/// is not called, so a changed period only shows after the next Set.
		/// </summary>
		public override void Load(JObject data)
		{
			try
			{
				{
					JObject config = (JObject)data["value"];

					this.showMain = (bool)config["show"];
					// Colours are stored by name and rebuilt with Color.FromName.
					this.penValue.Color = Color.FromName((string)config["color"]);
					// The dash style is stored as its integer enum value.
					this.penValue.DashStyle = (DashStyle)(int)config["style"];
					this.penValue.Width = (int)config["tickness"];
					this.brushValue.Color = Color.FromName((string)config["fill"]);
				}

				{
					JObject config = (JObject)data["sma1"];

					this.showSMA1 = (bool)config["show"];
					this.countSMA1 = (int)config["count"];
					this.penSMA1.Color = Color.FromName((string)config["color"]);
					this.penSMA1.DashStyle = (DashStyle)(int)config["style"];
					this.penSMA1.Width = (int)config["tickness"];
					this.brushSMA1.Color = this.penSMA1.Color;
				}

				{
					JObject config = (JObject)data["sma2"];

					this.showSMA2 = (bool)config["show"];
					this.countSMA2 = (int)config["count"];
					this.penSMA2.Color = Color.FromName((string)config["color"]);
					this.penSMA2.DashStyle = (DashStyle)(int)config["style"];
					this.penSMA2.Width = (int)config["tickness"];
					this.brushSMA2.Color = this.penSMA2.Color;
				}

				{
					JObject config = (JObject)data["sma3"];

					this.showSMA3 = (bool)config["show"];
					this.countSMA3 = (int)config["count"];
					this.penSMA3.Color = Color.FromName((string)config["color"]);
					this.penSMA3.DashStyle = (DashStyle)(int)config["style"];
					this.penSMA3.Width = (int)config["tickness"];
					this.brushSMA3.Color = this.penSMA3.Color;
				}

				{
					JObject config = (JObject)data["sma4"];

					this.showSMA4 = (bool)config["show"];
					this.countSMA4 = (int)config["count"];
					this.penSMA4.Color = Color.FromName((string)config["color"]);
					this.penSMA4.DashStyle = (DashStyle)(int)config["style"];
					this.penSMA4.Width = (int)config["tickness"];
					this.brushSMA4.Color = this.penSMA4.Color;
				}

				{
					JObject config = (JObject)data["sma5"];

					this.showSMA5 = (bool)config["show"];
					this.countSMA5 = (int)config["count"];
					this.penSMA5.Color = Color.FromName((string)config["color"]);
					this.penSMA5.DashStyle = (DashStyle)(int)config["style"];
					this.penSMA5.Width = (int)config["tickness"];
					this.brushSMA5.Color = this.penSMA5.Color;
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Adds this panel's settings to the object from base.Save, one sub-object per series; the
		/// key names, including "tickness", must stay in step with Load. Pen widths are saved as
		/// whole numbers, and the SMA entries hold no fill because Load copies the pen colour into
		/// the brush.
		/// </summary>
		public override JObject Save()
		{
			JObject ret = base.Save();

			{
				JObject config = new JObject();

				config["show"] = this.showMain;
				config["color"] = this.penValue.Color.Name;
				config["style"] = (int)this.penValue.DashStyle;
				config["tickness"] = (int)this.penValue.Width;
				config["fill"] = this.brushValue.Color.Name;

				ret["value"] = config;
			}

			{
				JObject config = new JObject();

				config["show"] = this.showSMA1;
				config["count"] = this.countSMA1;
				config["color"] = this.penSMA1.Color.Name;
				config["style"] = (int)this.penSMA1.DashStyle;
				config["tickness"] = (int)this.penSMA1.Width;

				ret["sma1"] = config;
			}

			{
				JObject config = new JObject();

				config["show"] = this.showSMA2;
				config["count"] = this.countSMA2;
				config["color"] = this.penSMA2.Color.Name;
				config["style"] = (int)this.penSMA2.DashStyle;
				config["tickness"] = (int)this.penSMA2.Width;

				ret["sma2"] = config;
			}

			{
				JObject config = new JObject();

				config["show"] = this.showSMA3;
				config["count"] = this.countSMA3;
				config["color"] = this.penSMA3.Color.Name;
				config["style"] = (int)this.penSMA3.DashStyle;
				config["tickness"] = (int)this.penSMA3.Width;

				ret["sma3"] = config;
			}

			{
				JObject config = new JObject();

				config["show"] = this.showSMA4;
				config["count"] = this.countSMA4;
				config["color"] = this.penSMA4.Color.Name;
				config["style"] = (int)this.penSMA4.DashStyle;
				config["tickness"] = (int)this.penSMA4.Width;

				ret["sma4"] = config;
			}

			{
				JObject config = new JObject();

				config["show"] = this.showSMA5;
				config["count"] = this.countSMA5;
				config["color"] = this.penSMA5.Color.Name;
				config["style"] = (int)this.penSMA5.DashStyle;
				config["tickness"] = (int)this.penSMA5.Width;

				ret["sma5"] = config;
			}

			return ret;
		}

		/// <summary>
		/// Lists the visible series; the second argument of each entry, "value" or "SMA1" to
		/// "SMA5", is the key that GetMinMax, GetValue and GetLinearRegression accept.
		/// </summary>
		public override JArray GetObjects()
		{
			JArray retval = new JArray();

			if (this.showMain) retval.Add(MakeObjectItem("Trading Value", "value"));
			if (this.showSMA1) retval.Add(MakeObjectItem("SMA" + countSMA1, "SMA1"));
			if (this.showSMA2) retval.Add(MakeObjectItem("SMA" + countSMA2, "SMA2"));
			if (this.showSMA3) retval.Add(MakeObjectItem("SMA" + countSMA3, "SMA3"));
			if (this.showSMA4) retval.Add(MakeObjectItem("SMA" + countSMA4, "SMA4"));
			if (this.showSMA5) retval.Add(MakeObjectItem("SMA" + countSMA5, "SMA5"));

			return retval;
		}

		/// <summary>
		/// Finds the range of one series over item indexes start to end inclusive. Negative bounds
		/// become 0, reversed bounds are swapped and both are clamped to the last index. "value"
		/// reads val from the parent's Items; any other key reads this panel's SMA list and skips
		/// items without the key. When nothing is read, min and max are both 0.
		/// </summary>
		public override void GetMinMax(int start, int end, string key, out float min, out float max)
		{
			start = Math.Max(start, 0);
			end = Math.Max(end, 0);

			if (start > end)
			{
				int tmp = start;
				start = end;
				end = tmp;
			}

			min = float.MaxValue;
			max = float.MinValue;
			bool isset = false;

			if ("value".Equals(key))
			{
				start = Math.Min(this.parent.Items.Count - 1, start);
				end = Math.Min(this.parent.Items.Count - 1, end);

				// When the list is empty the clamp yields -1, and the i >= 0 test stops the loop
				// before any indexing.
				for (int i = start; i <= end && i >= 0; i++)
				{
					JObject obj = this.parent.Items[i];

					min = Math.Min(min, (float)obj["val"]);
					max = Math.Max(max, (float)obj["val"]);
					isset = true;
				}
			}
			else
			{
				start = Math.Min(this.items.Count - 1, start);
				end = Math.Min(this.items.Count - 1, end);

				for (int i = start; i <= end && i >= 0; i++)
				{
					JObject obj = this.items[i];

					if (obj[key] != null)
					{
						min = Math.Min(min, (float)obj[key]);
						max = Math.Max(max, (float)obj[key]);
						isset = true;
					}
				}
			}

			if (!isset)
			{
				min = 0;
				max = 0;
			}
		}

		/// <summary>
		/// Fits a straight line to one series between start and end and returns the largest
		/// absolute distance of any point from it. "value" maps to val in the parent's Items; other
		/// keys map to the SMA list. Bounds are clamped to the list and swapped when reversed.
		/// </summary>
		public override float GetLinearRegression(int start, int end, string key, out float b, out float A, out int count)
		{
			List<JObject> target = this.items;

			if ("value".Equals(key))
			{
				key = "val";
				target = this.parent.Items;
			}

			start = Math.Max(0, start);
			end = Math.Max(0, end);

			start = Math.Min(target.Count - 1, start);
			end = Math.Min(target.Count - 1, end);

			if (start > end)
			{
				int tmp = start;
				start = end;
				end = tmp;
			}

			// xAvg is the mean of the series values and n comes from Mean(count). The slope b is
			// the correlation r times the ratio of the two standard deviations, and A places the
			// line through (n, xAvg).
			float xAvg = Mean(start, end, target, key, out count);
			float n = Mean(count);

			float d1 = (float)Math.Sqrt(EstimatingVariance(start, end, target, key, xAvg, out count));
			float d2 = (float)Math.Sqrt(EstimatingVariance(n, count));

			float r = Correlation(start, end, target, key, n, xAvg);

			// A zero second deviation would make the slope divide by zero, so slope, intercept and
			// result are all returned as 0.
			if (d2 == 0)
			{
				b = 0;
				A = 0;

				return 0;
			}

			b = r * d1 / d2;
			A = xAvg - b * n;

			float maxDelta = 0;

			// Positions are 1-based: the item at start + i is compared with b * (i + 1) + A, and
			// items lacking the key are skipped. count here is the value left by
			// EstimatingVariance.
			for (int i = 0; i < count; i++)
			{
				JObject item = target[start + i];

				if (item[key] != null)
				{
					float y = b * (i + 1) + A;
					float delta = Math.Abs((float)item[key] - y);

					maxDelta = Math.Max(maxDelta, delta);
				}
			}

			return maxDelta;
		}

		/// <summary>
		/// Returns 0 for an out-of-range index or a missing key, the same result as a stored zero.
		/// </summary>
		public override float GetValue(int index, string key)
		{
			List<JObject> target = this.items;

			if ("value".Equals(key))
			{
				key = "val";
				target = this.parent.Items;
			}

			if (index >= 0 && index < target.Count)
			{
				JObject obj = target[index];

				if (obj[key] != null)
				{
					return (float)obj[key];
				}
			}

			return 0f;
		}

		/// <summary>
		/// The setter ignores the assigned value and always stores false in useFloatPoint.
		/// </summary>
		public override bool UseFloatPoint
		{
			get { return this.useFloatPoint; }
			set { this.useFloatPoint = false; }
		}
	}
}
