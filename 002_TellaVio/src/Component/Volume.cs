/*
 * Draws a chart panel of traded volume bars with up to five simple moving averages of volume,
 * sharing the parent chart's horizontal scroll, candle width and future slots. Set fills
 * this.items with one averages row per row of the parent's items, at the same index. OnPaint first
 * calls CalcMinMax to fix the vertical scale from the volumes on screen, then draws axis labels,
 * grid, bars, average lines and drawings, and ends with the legend. OnMouseClick repeats the
 * legend layout exactly to hit-test clicks. These open settings dialogs that report back through
 * the delegate methods, which change pens, brushes or periods, repaint and save. Load and Save
 * carry the same settings as nested JSON objects.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime;
using System.Windows.Forms;
using System.Globalization;

using TellaVio.Dialog;
using TellaVio.Component;
using TellaVio.Drawing;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TellaVio.Component
{
	/// <summary>
	/// Passes itself as the Delegate of the list, bar and moving-average dialogs it opens, and
	/// implements the callbacks that apply their results.
	/// </summary>
	public class Volume : ChartComponentBase, ObjectListDialogDelegate, BarSettingDialogDelegate, MovingAverageSettingDialogDelegate
	{
		/// <summary>
		/// Fill and outline of the volume bars. The bar settings dialog edits both, and Save and
		/// Load persist both.
		/// </summary>
		private SolidBrush brushVolume = new SolidBrush(Color.CornflowerBlue);
		private Pen penVolume = new Pen(Color.RoyalBlue);
		/// <summary>
		/// Line pens for the five averages. Each brushSMA below is kept the same colour as its pen
		/// by OnApplyMovingAverageSetting and Load, and is used only to colour that average's
		/// legend text.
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
		/// Window lengths of the five averages. Set uses the largest as its scan span, and changing
		/// one through its dialog reruns Set.
		/// </summary>
		private int countSMA1 = 5;
		private int countSMA2 = 20;
		private int countSMA3 = 60;
		private int countSMA4 = 120;
		private int countSMA5 = 240;

		/// <summary>
		/// Visibility flags read by painting, legend layout, click hit-testing, cross-line text and
		/// GetObjects. The fourth and fifth averages start hidden.
		/// </summary>
		private bool showMain = true;
		private bool showSMA1 = true;
		private bool showSMA2 = true;
		private bool showSMA3 = true;
		private bool showSMA4 = false;
		private bool showSMA5 = false;

		public Volume(StockChart parent) : base(parent)
		{
		}

		public Volume(StockChart parent, string indicator) : base(parent, indicator)
		{
		}

		/// <summary>
		/// Each GDI+ object is disposed only when disposing is true and is nulled afterwards, so a
		/// second call skips it. The base class is disposed last.
		/// </summary>
		public override void Dispose(bool disposing)
		{
			if (disposing && brushVolume != null)
			{
				brushVolume.Dispose();
				brushVolume = null;
			}
			if (disposing && penVolume != null)
			{
				penVolume.Dispose();
				penVolume = null;
			}
			if (disposing && penSMA1 != null)
			{
				penSMA1.Dispose();
				penSMA1 = null;
			}
			if (disposing && penSMA2 != null)
			{
				penSMA2.Dispose();
				penSMA2 = null;
			}
			if (disposing && penSMA3 != null)
			{
				penSMA3.Dispose();
				penSMA3 = null;
			}
			if (disposing && penSMA4 != null)
			{
				penSMA4.Dispose();
				penSMA4 = null;
			}
			if (disposing && penSMA5 != null)
			{
				penSMA5.Dispose();
				penSMA5 = null;
			}
			if (disposing && brushSMA1 != null)
			{
				brushSMA1.Dispose();
				brushSMA1 = null;
			}
			if (disposing && brushSMA2 != null)
			{
				brushSMA2.Dispose();
				brushSMA2 = null;
			}
			if (disposing && brushSMA3 != null)
			{
				brushSMA3.Dispose();
				brushSMA3 = null;
			}
			if (disposing && brushSMA4 != null)
			{
				brushSMA4.Dispose();
				brushSMA4 = null;
			}
			if (disposing && brushSMA5 != null)
			{
				brushSMA5.Dispose();
				brushSMA5 = null;
			}
			base.Dispose(disposing);
		}

		public override void OnPaint(PaintEventArgs e)
		{
			// CalcMinMax must run first because it sets max, unit and unitMax, which everything
			// below reads. When the range is zero the divider becomes 1, which keeps the y mapping
			// free of a division by zero.
			this.CalcMinMax();
			float divider = (this.max - this.min == 0 ? 1 : this.max - this.min);

			int paddingTop = this.paddingTop;
			int paddingBottom = this.paddingBottom;
			int left = parent.PaddingLeft;
			int w = Size.Width;
			int h = Size.Height;

			// w is the plot width without the left, right and future paddings, and h is the plot
			// height without the top and bottom paddings. These replace the plain sizes read just
			// above.
			w = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
			h = Size.Height - paddingBottom - paddingTop;

			// Labels run from unitMax down to unitMin in steps of unit, so the count of gridlines
			// follows from the step chosen in CalcMinMax.
			for (float volume = this.unitMax; volume >= this.unitMin; volume -= unit)
			{
				float value = volume;
				string suffix = "";
				// Abbreviates large labels. At 1e11 or more the value is divided by 1e9 and marked
				// G, at 1e8 or more by 1e6 and marked M, and at 1e5 or more by 1e3 and marked K.
				// For example, 250,000 shows as "250 K", while 99,999 shows in full.
				if (value >= 100000000000)
				{
					value = value / 1000000000;
					suffix = " G";
				}
				else if (value >= 100000000)
				{
					value = value / 1000000;
					suffix = " M";
				}
				else if (value >= 100000)
				{
					value = value / 1000;
					suffix = " K";
				}
				// Three decimals appear only when the step is below one. Otherwise values are
				// rounded to whole numbers with thousands separators.
				string text = (this.unit < 1f ? value.ToString("#,##0.000", CultureInfo.InvariantCulture) : value.ToString("#,##0", CultureInfo.InvariantCulture)) + suffix;
				// Maps a value linearly so that max sits at paddingTop and min at paddingTop + h.
				// For example, with max 1000, min 0, h 200 and paddingTop 10, a value of 500 gives
				// y = 500 / 1000 * 200 + 10 = 110.
				float y = (this.max - volume) / divider * h + paddingTop;

				SizeF size = e.Graphics.MeasureString(text, parent.FontUse);
				// Right-aligns the label just left of the axis, with a gap of 4 or 8 pixels
				// depending on small, and centres it vertically on the gridline.
				e.Graphics.DrawString(text, parent.FontUse, parent.TextBrush, left - (this.small ? 4 : 8) - size.Width, y - size.Height / 2 + 1);

				// Draws a short tick left of the plot, a dashed gridline across the plot and the
				// future area, and a tick at the right edge. The same label is then repeated to
				// the right of that tick.
				e.Graphics.DrawLine(parent.PenLine, left - 6, y, left, y);
				e.Graphics.DrawLine(parent.PenDashLine, left, y, w + left + parent.PaddingFuture, y);
				e.Graphics.DrawLine(parent.PenLine, w + left + parent.PaddingFuture, y, w + left + parent.PaddingFuture + 5, y);

				e.Graphics.DrawString(text, parent.FontUse, parent.TextBrush, w + left + parent.PaddingFuture + (this.small ? 6 : 10), y - size.Height / 2 + 1);
			}
			// The top border line is drawn only when this panel is not the topmost one. The bottom
			// border is always drawn.
			if (!this.IsTop)
			{
				e.Graphics.DrawLine(parent.PenLine, left, 3, w + left + parent.PaddingFuture, 3);
			}
			e.Graphics.DrawLine(parent.PenLine, left, Size.Height, w + left + parent.PaddingFuture, Size.Height);

			// Series start after PaddingPrev. The clip keeps bars and lines inside the plot plus
			// the future area, so partly visible candles do not spill into the label margins.
			left = parent.PaddingLeft + parent.PaddingPrev;
			e.Graphics.SetClip(new Rectangle(left, 0, w + parent.PaddingFuture, Size.Height));
			int chartScroll = parent.ChartScroll + parent.CountFuture;
			int candleWidth = parent.CandleWidth;
			int itemCount = parent.Items.Count + parent.CountFuture;
			// Slot i is counted leftward from the right edge of scrollWidth. Slots before
			// ChartScroll + CountFuture hold no item. For example, with CandleWidth 10, w 300, 100
			// items, CountFuture 5 and ChartScroll 0, there are 30 slots, slots 0–4 stay empty,
			// and item 0 lands at x = left + 300 − 60 = left + 240.
			int scrollWidth = Math.Min(w, parent.CandleWidth * itemCount);

			if (this.showMain)
			{
				for (int i = 0; i < (int)Math.Ceiling((float)scrollWidth / (float)parent.CandleWidth); i++)
				{
					int j = i - parent.ChartScroll - parent.CountFuture;
					if (j >= 0 && j < parent.Items.Count)
					{
						JObject item = parent.Items[j];
						int x = left + scrollWidth - candleWidth * (i + 1);
						// Skips any slot that lies wholly outside the plot.
						if (x < left + w && x + candleWidth > left)
						{
							float vol = (float) item["vol"];
							// A bar's top is at vol's y, and its height (vol − min) / divider * h
							// brings its bottom to paddingTop + h. Width candleWidth − 2 leaves a
							// one-pixel gap on each side, and the outline is one pixel narrower
							// and shorter than the fill.
							FillRect(e.Graphics, this.brushVolume, x + 1, ((max - vol) / divider * h + paddingTop), candleWidth - 2, ((vol - min) / divider * h - 0));
							DrawRect(e.Graphics, this.penVolume, x + 1, ((max - vol) / divider * h + paddingTop), candleWidth - 3, ((vol - min) / divider * h - 0) - 1);
						}

						chartScroll++;
					}
				}
			}

			chartScroll = parent.ChartScroll + parent.CountFuture;
			// A value of −1 marks "no previous point yet", because averages of volumes are never
			// negative. Each segment joins this slot's centre to the previous slot's centre one
			// candle to the right, since i grows leftward.
			float preSMA1 = -1, preSMA2 = -1, preSMA3 = -1, preSMA4 = -1, preSMA5 = -1;
			for (int i = 0; i < (int)Math.Ceiling((float)scrollWidth / (float)parent.CandleWidth); i++)
			{
				int j = i - parent.ChartScroll - parent.CountFuture;
				// this.items has one row per parent item after Set, so the same index j addresses
				// both lists.
				if (j >= 0 && j < this.items.Count)
				{
					JObject item = this.items[j];
					int x = left + scrollWidth - candleWidth * (i + 1);
					if (x < left + w && x + candleWidth > left)
					{
						// A row lacks an average's key when no full window exists for it (see
						// Set). Such rows are skipped, and so are hidden averages.
						if (item["SMA1"] != null && this.showSMA1)
						{
							float sma1 = (float)item["SMA1"];
							if (preSMA1 >= 0)
							{
								e.Graphics.DrawLine(this.penSMA1, x + candleWidth / 2, ((this.max - sma1) / divider * h + paddingTop), x + candleWidth + candleWidth / 2, ((this.max - preSMA1) / divider * h + paddingTop));
							}
							preSMA1 = sma1;
						}
						if (item["SMA2"] != null && this.showSMA2)
						{
							float sma2 = (float)item["SMA2"];
							if (preSMA2 >= 0)
							{
								e.Graphics.DrawLine(this.penSMA2, x + candleWidth / 2, ((this.max - sma2) / divider * h + paddingTop), x + candleWidth + candleWidth / 2, ((this.max - preSMA2) / divider * h + paddingTop));
							}
							preSMA2 = sma2;
						}
						if (item["SMA3"] != null && this.showSMA3)
						{
							float sma3 = (float)item["SMA3"];
							if (preSMA3 >= 0)
							{
								e.Graphics.DrawLine(this.penSMA3, x + candleWidth / 2, ((this.max - sma3) / divider * h + paddingTop), x + candleWidth + candleWidth / 2, ((this.max - preSMA3) / divider * h + paddingTop));
							}
							preSMA3 = sma3;
						}
						if (item["SMA4"] != null && this.showSMA4)
						{
							float sma4 = (float)item["SMA4"];
							if (preSMA4 >= 0)
							{
								e.Graphics.DrawLine(this.penSMA4, x + candleWidth / 2, ((this.max - sma4) / divider * h + paddingTop), x + candleWidth + candleWidth / 2, ((this.max - preSMA4) / divider * h + paddingTop));
							}
							preSMA4 = sma4;
						}
						if (item["SMA5"] != null && this.showSMA5)
						{
							float sma5 = (float)item["SMA5"];
							if (preSMA5 >= 0)
							{
								e.Graphics.DrawLine(this.penSMA5, x + candleWidth / 2, ((this.max - sma5) / divider * h + paddingTop), x + candleWidth + candleWidth / 2, ((this.max - preSMA5) / divider * h + paddingTop));
							}
							preSMA5 = sma5;
						}
					}
					chartScroll++;
				}
			}

			// Drawing objects other than cross lines are painted inside the clip. Cross lines are
			// painted after ResetClip so they can reach the axis areas.
			foreach (DrawingComponentBase drawing in this.drawingList)
			{
				if (drawing is CrossLine) continue;
				drawing.OnPaint(e, left, paddingTop, scrollWidth, h, divider, max, candleWidth, parent.ChartScroll + parent.CountFuture);
			}
			e.Graphics.ResetClip();

			foreach (DrawingComponentBase drawing in this.drawingList)
			{
				if (drawing is CrossLine == false) continue;
				drawing.OnPaint(e, left, paddingTop, scrollWidth, h, divider, max, candleWidth, parent.ChartScroll + parent.CountFuture);
			}

			// The legend is painted last so it stays on top of the series.
			this.OnPaintConfigPanel(e);
		}

		/// <summary>
		/// Here y is the horizontal pen position and x is the row's vertical position; the
		/// DrawString arguments take them in that order. The base call returns where its own legend
		/// ended. Each label gets a trailing delete mark "x" and wraps to a new row if it would
		/// cross the right padding. This layout must stay identical to OnMouseClick, or clicks land
		/// on the wrong item.
		/// </summary>
		public override int OnPaintConfigPanel(PaintEventArgs e)
		{
			int x = 6;
			int y = base.OnPaintConfigPanel(e);

			SizeF size = e.Graphics.MeasureString("x", parent.FontUse);
			// margin is the width kept for the delete mark: the width of "x" plus one pixel.
			float margin = size.Width + 1;

			if (this.showMain)
			{
				size = e.Graphics.MeasureString("Volume", parent.FontUse);
				// Wraps when the label plus its mark would pass the right padding. The row
				// restarts at PaddingLeft + 5, and the next row sits one font height plus 3 lower.
				if (y + (int)size.Width + margin > this.Size.Width - parent.PaddingRight)
				{
					y = parent.PaddingLeft + 5;
					x += parent.FontUse.Height + 3;
				}
				e.Graphics.DrawString("Volume", parent.FontUse, parent.TextBrush, y, x);
				e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, y + size.Width + 1, x);
				// Advances past the label, the mark and a 5-pixel gap.
				y += (int)(size.Width + margin + 5);
			}
			if (this.showSMA1)
			{
				// An average's label is "SMA" followed by its period, such as "SMA20", drawn in
				// that average's colour.
				size = e.Graphics.MeasureString("SMA" + this.countSMA1, parent.FontUse);
				if (y + (int)size.Width + margin > this.Size.Width - parent.PaddingRight)
				{
					y = parent.PaddingLeft + 5;
					x += parent.FontUse.Height + 3;
				}
				e.Graphics.DrawString("SMA" + this.countSMA1, parent.FontUse, this.brushSMA1, y, x);
				e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, y + size.Width + 1, x);
				y += (int)(size.Width + margin + 5);
			}

			if (this.showSMA2)
			{
				size = e.Graphics.MeasureString("SMA" + this.countSMA2, parent.FontUse);
				if (y + (int)size.Width + margin > this.Size.Width - parent.PaddingRight)
				{
					y = parent.PaddingLeft + 5;
					x += parent.FontUse.Height + 3;
				}
				e.Graphics.DrawString("SMA" + this.countSMA2, parent.FontUse, this.brushSMA2, y, x);
				e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, y + size.Width + 1, x);
				y += (int)(size.Width + margin + 5);
			}

			if (this.showSMA3)
			{
				size = e.Graphics.MeasureString("SMA" + this.countSMA3, parent.FontUse);
				if (y + (int)size.Width + margin > this.Size.Width - parent.PaddingRight)
				{
					y = parent.PaddingLeft + 5;
					x += parent.FontUse.Height + 3;
				}
				e.Graphics.DrawString("SMA" + this.countSMA3, parent.FontUse, this.brushSMA3, y, x);
				e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, y + size.Width + 1, x);
				y += (int)(size.Width + margin + 5);
			}

			if (this.showSMA4)
			{
				size = e.Graphics.MeasureString("SMA" + this.countSMA4, parent.FontUse);
				if (y + (int)size.Width + margin > this.Size.Width - parent.PaddingRight)
				{
					y = parent.PaddingLeft + 5;
					x += parent.FontUse.Height + 3;
				}
				e.Graphics.DrawString("SMA" + this.countSMA4, parent.FontUse, this.brushSMA4, y, x);
				e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, y + size.Width + 1, x);
				y += (int)(size.Width + margin + 5);
			}

			if (this.showSMA5)
			{
				size = e.Graphics.MeasureString("SMA" + this.countSMA5, parent.FontUse);
				if (y + (int)size.Width + margin > this.Size.Width - parent.PaddingRight)
				{
					y = parent.PaddingLeft + 5;
					x += parent.FontUse.Height + 3;
				}
				e.Graphics.DrawString("SMA" + this.countSMA5, parent.FontUse, this.brushSMA5, y, x);
				e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, y + size.Width + 1, x);
				y += (int)(size.Width + margin + 5);
			}
			return y;
		}

		/// <summary>
		/// Rebuilds the legend layout of OnPaintConfigPanel, using the same order and wrap rule, to
		/// test the click position against it. Clicking a label opens its settings dialog. Clicking
		/// its "x" hides that series, repaints and saves.
		/// </summary>
		public override int OnMouseClick(MouseEventArgs e)
		{
			int x = 6;
			int left = base.OnMouseClick(e);

			// Converts the click to coordinates relative to this panel, the same space the legend
			// is laid out in.
			int px = e.X - Location.X;
			int py = e.Y - Location.Y;

			// A temporary Graphics from the parent is needed only for measuring text, and it is
			// disposed before returning.
			Graphics g = parent.CreateGraphics();
			SizeF size = g.MeasureString("x", parent.FontUse);
			float margin = size.Width + 1;

			if (this.showMain)
			{
				size = g.MeasureString("Volume", parent.FontUse);
				if (left + (int)size.Width + margin > this.Size.Width - parent.PaddingRight)
				{
					left = parent.PaddingLeft + 5;
					x += parent.FontUse.Height + 3;
				}
				// A label's hit box spans the label's width and one row height, FontUse.Height +
				// 3.
				if (px >= left && px < left + size.Width && py >= x && py < x + parent.FontUse.Height + 3)
				{
					this.OnShowBarSetting();
				}
				// The delete mark's hit box runs from one pixel past the label to the end of
				// margin.
				if (px >= left + size.Width + 1 && px < left + size.Width + margin && py >= x && py < x + parent.FontUse.Height + 3)
				{
					this.showMain = false;
					this.parent.Invalidate();
					this.parent.Save();
				}
				left += (int)(size.Width + margin + 5);
			}

			if (this.showSMA1)
			{
				size = g.MeasureString("SMA" + this.countSMA1, parent.FontUse);
				if (left + (int)size.Width + margin > this.Size.Width - parent.PaddingRight)
				{
					left = parent.PaddingLeft + 5;
					x += parent.FontUse.Height + 3;
				}
				if (px >= left && px < left + size.Width && py >= x && py < x + parent.FontUse.Height + 3)
				{
					OnShowSMA1Setting();
				}
				if (px >= left + size.Width + 1 && px < left + size.Width + margin && py >= x && py < x + parent.FontUse.Height + 3)
				{
					this.showSMA1 = false;
					this.parent.Invalidate();
					this.parent.Save();
				}
				left += (int)(size.Width + margin + 5);
			}

			if (this.showSMA2)
			{
				size = g.MeasureString("SMA" + this.countSMA2, parent.FontUse);
				if (left + (int)size.Width + margin > this.Size.Width - parent.PaddingRight)
				{
					left = parent.PaddingLeft + 5;
					x += parent.FontUse.Height + 3;
				}
				if (px >= left && px < left + size.Width && py >= x && py < x + parent.FontUse.Height + 3)
				{
					OnShowSMA2Setting();
				}
				if (px >= left + size.Width + 1 && px < left + size.Width + margin && py >= x && py < x + parent.FontUse.Height + 3)
				{
					this.showSMA2 = false;
					this.parent.Invalidate();
					this.parent.Save();
				}
				left += (int)(size.Width + margin + 5);
			}

			if (this.showSMA3)
			{
				size = g.MeasureString("SMA" + this.countSMA3, parent.FontUse);
				if (left + (int)size.Width + margin > this.Size.Width - parent.PaddingRight)
				{
					left = parent.PaddingLeft + 5;
					x += parent.FontUse.Height + 3;
				}
				if (px >= left && px < left + size.Width && py >= x && py < x + parent.FontUse.Height + 3)
				{
					OnShowSMA3Setting();
				}
				if (px >= left + size.Width + 1 && px < left + size.Width + margin && py >= x && py < x + parent.FontUse.Height + 3)
				{
					this.showSMA3 = false;
					this.parent.Invalidate();
					this.parent.Save();
				}
				left += (int)(size.Width + margin + 5);
			}

			if (this.showSMA4)
			{
				size = g.MeasureString("SMA" + this.countSMA4, parent.FontUse);
				if (left + (int)size.Width + margin > this.Size.Width - parent.PaddingRight)
				{
					left = parent.PaddingLeft + 5;
					x += parent.FontUse.Height + 3;
				}
				if (px >= left && px < left + size.Width && py >= x && py < x + parent.FontUse.Height + 3)
				{
					OnShowSMA4Setting();
				}
				if (px >= left + size.Width + 1 && px < left + size.Width + margin && py >= x && py < x + parent.FontUse.Height + 3)
				{
					this.showSMA4 = false;
					this.parent.Invalidate();
					this.parent.Save();
				}
				left += (int)(size.Width + margin + 5);
			}

			if (this.showSMA5)
			{
				size = g.MeasureString("SMA" + this.countSMA5, parent.FontUse);
				if (left + (int)size.Width + margin > this.Size.Width - parent.PaddingRight)
				{
					left = parent.PaddingLeft + 5;
					x += parent.FontUse.Height + 3;
				}
				if (px >= left && px < left + size.Width && py >= x && py < x + parent.FontUse.Height + 3)
				{
					OnShowSMA5Setting();
				}
				if (px >= left + size.Width + 1 && px < left + size.Width + margin && py >= x && py < x + parent.FontUse.Height + 3)
				{
					this.showSMA5 = false;
					this.parent.Invalidate();
					this.parent.Save();
				}
				left += (int)(size.Width + margin + 5);
			}

			g.Dispose();

			return left;
		}

		/// <summary>
		/// Builds a six-entry show/hide list in a fixed order. OnApplyConfigData reads the result
		/// back by position 0–5, so both orders must match.
		/// </summary>
		override protected void OnShowConfig()
		{
			JArray data = new JArray();
			data.Add(this.MakeConfigList("Volume", showMain));
			data.Add(this.MakeConfigList("SMA" + this.countSMA1, showSMA1));
			data.Add(this.MakeConfigList("SMA" + this.countSMA2, showSMA2));
			data.Add(this.MakeConfigList("SMA" + this.countSMA3, showSMA3));
			data.Add(this.MakeConfigList("SMA" + this.countSMA4, showSMA4));
			data.Add(this.MakeConfigList("SMA" + this.countSMA5, showSMA5));
			ObjectListDialog dialog = new ObjectListDialog(data);

			dialog.Delegate = this;
			if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				this.OnApplyConfigData(dialog.getData());
			}
			dialog.Dispose();
		}

		/// <summary>
		/// Expects at least six entries, each with a boolean "show", in the order built by
		/// OnShowConfig.
		/// </summary>
		public void OnApplyConfigData(JArray data)
		{
			showMain = (bool)data[0]["show"];
			showSMA1 = (bool)data[1]["show"];
			showSMA2 = (bool)data[2]["show"];
			showSMA3 = (bool)data[3]["show"];
			showSMA4 = (bool)data[4]["show"];
			showSMA5 = (bool)data[5]["show"];
			this.parent.Invalidate();
			this.parent.Save();
		}

		/// <summary>
		/// "Main" shows the bars, and "SMA" turns on only the first three averages. Any other
		/// string changes nothing, and no repaint or save follows here.
		/// </summary>
		override public void ShowIndicator(string indicator)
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
		/// The defaults given to the dialog match the field initializers. The current line width is
		/// truncated to an int.
		/// </summary>
		private void OnShowBarSetting()
		{
			BarSettingDialog dialog = new BarSettingDialog();
			dialog.Delegate = this;
			dialog.DefaultColor = Color.RoyalBlue;
			dialog.DefaultType = DashStyle.Solid;
			dialog.DefaultTickness = 1;
			dialog.DefaultFill = Color.CornflowerBlue;
			dialog.Color = this.penVolume.Color;
			dialog.Type = this.penVolume.DashStyle;
			dialog.Tickness = (int)this.penVolume.Width;
			dialog.Fill = this.brushVolume.Color;
			dialog.ApplyDisable();
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				OnApplyBarSetting(dialog);
			}
			dialog.Dispose();
		}

		/// <summary>
		/// Copies the dialog's colour, dash style, width and fill onto the bar pen and brush, then
		/// repaints and saves.
		/// </summary>
		public void OnApplyBarSetting(BarSettingDialog dialog)
		{
			this.penVolume.Color = dialog.Color;
			this.penVolume.DashStyle = dialog.Type;
			this.penVolume.Width = dialog.Tickness;
			this.brushVolume.Color = dialog.Fill;
			this.parent.Invalidate();
			this.parent.Save();
		}

		/// <summary>
		/// Tag 1 tells OnApplyMovingAverageSetting which average this dialog edits. The defaults
		/// mirror the initial values of the first average. Fill is fixed to black because averages
		/// have no fill.
		/// </summary>
		private void OnShowSMA1Setting()
		{
			MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();
			dialog.Tag = 1;
			dialog.Delegate = this;
			dialog.DefaultColor = Color.Magenta;
			dialog.DefaultType = DashStyle.Solid;
			dialog.DefaultTickness = 1;
			dialog.DefaultFill = Color.Black;
			dialog.DefaultMovingAverage = 5;
			dialog.Color = this.penSMA1.Color;
			dialog.Type = this.penSMA1.DashStyle;
			dialog.Tickness = (int)this.penSMA1.Width;
			dialog.Fill = Color.Black;
			dialog.MovingAverage = this.countSMA1;
			dialog.ApplyDisable();
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				OnApplyMovingAverageSetting(dialog);
			}
			dialog.Dispose();
		}

		/// <summary>
		/// The same as the first average's dialog, with Tag 2 and the second average's defaults and
		/// current values.
		/// </summary>
		private void OnShowSMA2Setting()
		{
			MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();
			dialog.Tag = 2;
			dialog.Delegate = this;
			dialog.DefaultColor = Color.RoyalBlue;
			dialog.DefaultType = DashStyle.Solid;
			dialog.DefaultTickness = 1;
			dialog.DefaultFill = Color.Black;
			dialog.DefaultMovingAverage = 20;
			dialog.Color = this.penSMA2.Color;
			dialog.Type = this.penSMA2.DashStyle;
			dialog.Tickness = (int)this.penSMA2.Width;
			dialog.Fill = Color.Black;
			dialog.MovingAverage = this.countSMA2;
			dialog.ApplyDisable();
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				OnApplyMovingAverageSetting(dialog);
			}
			dialog.Dispose();
		}

		/// <summary>
		/// The same pattern, with Tag 3 for the third average.
		/// </summary>
		private void OnShowSMA3Setting()
		{
			MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();
			dialog.Tag = 3;
			dialog.Delegate = this;
			dialog.DefaultColor = Color.Red;
			dialog.DefaultType = DashStyle.Solid;
			dialog.DefaultTickness = 1;
			dialog.DefaultFill = Color.Black;
			dialog.DefaultMovingAverage = 60;
			dialog.Color = this.penSMA3.Color;
			dialog.Type = this.penSMA3.DashStyle;
			dialog.Tickness = (int)this.penSMA3.Width;
			dialog.Fill = Color.Black;
			dialog.MovingAverage = this.countSMA3;
			dialog.ApplyDisable();
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				OnApplyMovingAverageSetting(dialog);
			}
			dialog.Dispose();
		}

		/// <summary>
		/// The same pattern, with Tag 4 for the fourth average.
		/// </summary>
		private void OnShowSMA4Setting()
		{
			MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();
			dialog.Tag = 4;
			dialog.Delegate = this;
			dialog.DefaultColor = Color.SeaGreen;
			dialog.DefaultType = DashStyle.Solid;
			dialog.DefaultTickness = 1;
			dialog.DefaultFill = Color.Black;
			dialog.DefaultMovingAverage = 120;
			dialog.Color = this.penSMA4.Color;
			dialog.Type = this.penSMA4.DashStyle;
			dialog.Tickness = (int)this.penSMA4.Width;
			dialog.Fill = Color.Black;
			dialog.MovingAverage = this.countSMA4;
			dialog.ApplyDisable();
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				OnApplyMovingAverageSetting(dialog);
			}
			dialog.Dispose();
		}

		/// <summary>
		/// The same pattern, with Tag 5 for the fifth average.
		/// </summary>
		private void OnShowSMA5Setting()
		{
			MovingAverageSettingDialog dialog = new MovingAverageSettingDialog();
			dialog.Tag = 5;
			dialog.Delegate = this;
			dialog.DefaultColor = Color.Violet;
			dialog.DefaultType = DashStyle.Solid;
			dialog.DefaultTickness = 1;
			dialog.DefaultFill = Color.Black;
			dialog.DefaultMovingAverage = 240;
			dialog.Color = this.penSMA5.Color;
			dialog.Type = this.penSMA5.DashStyle;
			dialog.Tickness = (int)this.penSMA5.Width;
			dialog.Fill = Color.Black;
			dialog.MovingAverage = this.countSMA5;
			dialog.ApplyDisable();
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				OnApplyMovingAverageSetting(dialog);
			}
			dialog.Dispose();
		}

		/// <summary>
		/// Uses the dialog's Tag to pick the average to update. The legend brush takes the line's
		/// colour. Set is rerun over the parent's items only when the period actually changed,
		/// since colour or style alone does not alter the values. A Tag outside 1–5 only repaints
		/// and saves.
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
					if (this.countSMA1 != dialog.MovingAverage)
					{
						this.countSMA1 = dialog.MovingAverage;
						this.Set(this.parent.Items);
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
						this.Set(this.parent.Items);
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
						this.Set(this.parent.Items);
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
						this.Set(this.parent.Items);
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
						this.Set(this.parent.Items);
					}
					break;
			}
			this.parent.Invalidate();
			this.parent.Save();
		}

		/// <summary>
		/// Returns tab-separated name and value lines for one item index. Volume comes from the
		/// parent's items with no decimals, and visible averages come from this.items with three
		/// decimals. An out-of-range index gives an empty string.
		/// </summary>
		override public string MakeCrossLineData(int index)
		{
			string s = "";
			if (index >= 0 && index < this.parent.Items.Count)
			{
				float vol = (float) this.parent.Items[index]["vol"];
				s += "Volume" + "\t" + vol.ToString("#,##0", CultureInfo.InvariantCulture) + "\n";
			}
			if (index >= 0 && index < this.items.Count)
			{
				if (this.items[index]["SMA1"] != null && this.showSMA1)
				{
					float sma1 = (float) this.items[index]["SMA1"];
					s += "SMA" + this.countSMA1 + "\t" + sma1.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
				}
				if (this.items[index]["SMA2"] != null && this.showSMA2)
				{
					float sma2 = (float) this.items[index]["SMA2"];
					s += "SMA" + this.countSMA2 + "\t" + sma2.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
				}
				if (this.items[index]["SMA3"] != null && this.showSMA3)
				{
					float sma3 = (float) this.items[index]["SMA3"];
					s += "SMA" + this.countSMA3 + "\t" + sma3.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
				}
				if (this.items[index]["SMA4"] != null && this.showSMA4)
				{
					float sma4 = (float) this.items[index]["SMA4"];
					s += "SMA" + this.countSMA4 + "\t" + sma4.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
				}
				if (this.items[index]["SMA5"] != null && this.showSMA5)
				{
					float sma5 = (float) this.items[index]["SMA5"];
					s += "SMA" + this.countSMA5 + "\t" + sma5.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
				}
			}
			return s;
		}

		/// <summary>
		/// Rebuilds this.items as one empty row per input item. Each volume at index is then added,
		/// divided by the period, into rows index − period + 1 through index. As a result, row x
		/// holds the average of items x through x + period − 1. For example, with volumes 10, 20,
		/// 30 and period 2, row 0 gets 15, row 1 gets 25, and row 2 gets no key because its window
		/// is incomplete.
		/// </summary>
		override public void Set(List<JObject> items)
		{
			this.items.Clear();
			for (int i = 0; i < items.Count; i++)
			{
				JObject item = new JObject();
				this.items.Add(item);
			}

			// The scan span is the longest period, so the work grows with item count times that
			// period.
			int count = countSMA1;
			count = Math.Max(count, countSMA2);
			count = Math.Max(count, countSMA3);
			count = Math.Max(count, countSMA4);
			count = Math.Max(count, countSMA5);

			int index = 0;
			foreach (JObject item in items)
			{
				float vol = (float) item["vol"];
				for (int i = 0; i < count; i++)
				{
					int x = i + index - count + 1;
					if (x >= 0 && x < this.items.Count)
					{
						JObject row = this.items[x];
						// The first test limits this volume to the last countSMA1 positions of the
						// span. The second keeps only rows whose full window lies inside the list.
						if (i >= count - countSMA1 && x + countSMA1 <= items.Count)
						{
							if (row["SMA1"] == null)
							{
								row["SMA1"] = 0f;
							}
							row["SMA1"] = (float)row["SMA1"] + (vol / countSMA1);
						}
						if (i >= count - countSMA2 && x + countSMA2 <= items.Count)
						{
							if (row["SMA2"] == null)
							{
								row["SMA2"] = 0f;
							}
							row["SMA2"] = (float)row["SMA2"] + (vol / countSMA2);
						}
						if (i >= count - countSMA3 && x + countSMA3 <= items.Count)
						{
							if (row["SMA3"] == null)
							{
								row["SMA3"] = 0f;
							}
							row["SMA3"] = (float)row["SMA3"] + (vol / countSMA3);
						}
						if (i >= count - countSMA4 && x + countSMA4 <= items.Count)
						{
							if (row["SMA4"] == null)
							{
								row["SMA4"] = 0f;
							}
							row["SMA4"] = (float)row["SMA4"] + (vol / countSMA4);
						}
						if (i >= count - countSMA5 && x + countSMA5 <= items.Count)
						{
							if (row["SMA5"] == null)
							{
								row["SMA5"] = 0f;
							}
							row["SMA5"] = (float)row["SMA5"] + (vol / countSMA5);
						}
					}
				}
				index++;
			}
		}

		/// <summary>
		/// Incremental additions leave this.items untouched. The averages change only when Set
		/// runs.
		/// </summary>
		override public void AddFirst(List<JObject> items)
		{
		}

		override public void AddLast(List<JObject> items)
		{
		}

		override public void AddFirst(JObject item)
		{
		}

		override public void AddLast(JObject item)
		{
		}

		/// <summary>
		/// Sets only the upper end of the scale, from the volumes currently on screen. min is not
		/// changed here. If no item is visible, the previous max, unit and unitMax stay as they
		/// were.
		/// </summary>
		private void CalcMinMax()
		{
			int scroll = this.parent.ChartScroll + this.parent.CountFuture;
			int candleWidth = this.parent.CandleWidth;
			int w = this.Size.Width - this.parent.PaddingLeft - this.parent.PaddingRight - this.parent.PaddingFuture;
			float max = float.MinValue;
			bool found = false;
			int itemCount = this.parent.Items.Count + this.parent.CountFuture;
			int scrollWidth = Math.Min(w, this.parent.CandleWidth * itemCount);
			for (int i = 0; i < (int)Math.Ceiling((float)scrollWidth / (float)this.parent.CandleWidth); i++)
			{
				int j = i - this.parent.ChartScroll - this.parent.CountFuture;
				if (j >= 0 && j < this.parent.Items.Count)
				{
					JObject item = this.parent.Items[j];
					// Uses the same right-to-left slot mapping as OnPaint, measured from
					// PaddingLeft.
					int x = w + this.parent.PaddingLeft - candleWidth * (i + 1);
					if (x < w + this.parent.PaddingLeft && x + candleWidth > this.parent.PaddingLeft)
					{
						max = Math.Max((float) item["vol"], max);

						found = true;
					}
					scroll++;
				}
			}
			if (found)
			{
				// unit becomes the power of ten that brings max to 10 or below. For example, max
				// 45,000 gives unit 10,000. Adding 5% headroom gives 47,250, so unitMax =
				// floor(4.725) * 10,000 = 40,000. Then t = 4 is above 3, so unit doubles to 20,000
				// and t becomes 2.
				float maxValue = max;
				float threshold = Math.Abs(maxValue * 0.05f);
				float unit = 1;
				while (maxValue > 10)
				{
					unit *= 10;
					maxValue /= 10f;
				}
				this.unit = unit;
				max += threshold;
				this.unitMax = (float)Math.Floor(max / this.unit) * this.unit;

				int t = (int)(this.unitMax / this.unit);
				int d = 3;
				// Big panels allow up to five label steps instead of three before the step size is
				// doubled.
				if (this.IsBig) d = 5;
				while (t > d)
				{
					this.unit *= 2;
					t = (int)(this.unitMax / this.unit);
				}
				// The stored max keeps the 5% headroom, so the tallest bar stays below the top.
				this.max = max;
			}
		}

		/// <summary>
		/// Reads the nested objects "volume" and "sma1" through "sma5". A missing key or a bad cast
		/// throws, and the catch swallows it. Fields set before the failure keep their new values
		/// and the rest keep their old ones. Set is not called here, so loaded periods take effect
		/// the next time Set runs.
		/// </summary>
		override public void Load(JObject data)
		{
			try
			{
				JObject volume = (JObject)data["volume"];
				this.showMain = (bool) volume["show"];
				// Colours are restored by name, and the style is stored as the integer value of
				// DashStyle.
				this.penVolume.Color = Color.FromName((string) volume["color"]);
				this.penVolume.DashStyle = (DashStyle) (int) volume["style"];
				this.penVolume.Width = (int) volume["tickness"];
				this.brushVolume.Color = Color.FromName((string) volume["fill"]);
				JObject sma1 = (JObject)data["sma1"];
				this.showSMA1 = (bool) sma1["show"];
				this.countSMA1 = (int) sma1["count"];
				this.penSMA1.Color = Color.FromName((string) sma1["color"]);
				this.penSMA1.DashStyle = (DashStyle) (int) sma1["style"];
				this.penSMA1.Width = (int) sma1["tickness"];
				// Each average's brush colour is not stored; it is copied from its pen.
				this.brushSMA1.Color = this.penSMA1.Color;
				JObject sma2 = (JObject)data["sma2"];
				this.showSMA2 = (bool) sma2["show"];
				this.countSMA2 = (int) sma2["count"];
				this.penSMA2.Color = Color.FromName((string) sma2["color"]);
				this.penSMA2.DashStyle = (DashStyle) (int) sma2["style"];
				this.penSMA2.Width = (int) sma2["tickness"];
				this.brushSMA2.Color = this.penSMA2.Color;
				JObject sma3 = (JObject)data["sma3"];
				this.showSMA3 = (bool) sma3["show"];
				this.countSMA3 = (int) sma3["count"];
				this.penSMA3.Color = Color.FromName((string) sma3["color"]);
				this.penSMA3.DashStyle = (DashStyle) (int) sma3["style"];
				this.penSMA3.Width = (int) sma3["tickness"];
				this.brushSMA3.Color = this.penSMA3.Color;
				JObject sma4 = (JObject)data["sma4"];
				this.showSMA4 = (bool) sma4["show"];
				this.countSMA4 = (int) sma4["count"];
				this.penSMA4.Color = Color.FromName((string) sma4["color"]);
				this.penSMA4.DashStyle = (DashStyle) (int) sma4["style"];
				this.penSMA4.Width = (int) sma4["tickness"];
				this.brushSMA4.Color = this.penSMA4.Color;
				JObject sma5 = (JObject)data["sma5"];
				this.showSMA5 = (bool) sma5["show"];
				this.countSMA5 = (int) sma5["count"];
				this.penSMA5.Color = Color.FromName((string) sma5["color"]);
				this.penSMA5.DashStyle = (DashStyle) (int) sma5["style"];
				this.penSMA5.Width = (int) sma5["tickness"];
				this.brushSMA5.Color = this.penSMA5.Color;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Adds this panel's settings to the object built by the base class, using the same keys,
		/// including "tickness", that Load reads. Widths are stored as integers.
		/// </summary>
		override public JObject Save()
		{
			JObject data = base.Save();
			JObject volume = new JObject();
			volume["show"] = this.showMain;
			volume["color"] = this.penVolume.Color.Name;
			volume["style"] = (int) this.penVolume.DashStyle;
			volume["tickness"] = (int) this.penVolume.Width;
			volume["fill"] = this.brushVolume.Color.Name;
			data["volume"] = volume;
			JObject sma1 = new JObject();
			sma1["show"] = this.showSMA1;
			sma1["count"] = this.countSMA1;
			sma1["color"] = this.penSMA1.Color.Name;
			sma1["style"] = (int) this.penSMA1.DashStyle;
			sma1["tickness"] = (int) this.penSMA1.Width;
			data["sma1"] = sma1;
			JObject sma2 = new JObject();
			sma2["show"] = this.showSMA2;
			sma2["count"] = this.countSMA2;
			sma2["color"] = this.penSMA2.Color.Name;
			sma2["style"] = (int) this.penSMA2.DashStyle;
			sma2["tickness"] = (int) this.penSMA2.Width;
			data["sma2"] = sma2;
			JObject sma3 = new JObject();
			sma3["show"] = this.showSMA3;
			sma3["count"] = this.countSMA3;
			sma3["color"] = this.penSMA3.Color.Name;
			sma3["style"] = (int) this.penSMA3.DashStyle;
			sma3["tickness"] = (int) this.penSMA3.Width;
			data["sma3"] = sma3;
			JObject sma4 = new JObject();
			sma4["show"] = this.showSMA4;
			sma4["count"] = this.countSMA4;
			sma4["color"] = this.penSMA4.Color.Name;
			sma4["style"] = (int) this.penSMA4.DashStyle;
			sma4["tickness"] = (int) this.penSMA4.Width;
			data["sma4"] = sma4;
			JObject sma5 = new JObject();
			sma5["show"] = this.showSMA5;
			sma5["count"] = this.countSMA5;
			sma5["color"] = this.penSMA5.Color.Name;
			sma5["style"] = (int) this.penSMA5.DashStyle;
			sma5["tickness"] = (int) this.penSMA5.Width;
			data["sma5"] = sma5;
			return data;
		}

		/// <summary>
		/// Lists one entry per visible series. The second value is the key accepted by GetMinMax,
		/// GetValue and GetLinearRegression: "volume" for the bars, and "SMA1" to "SMA5" for rows
		/// of this.items.
		/// </summary>
		override public JArray GetObjects()
		{
			JArray objects = new JArray();
			if (this.showMain) objects.Add(this.MakeObjectItem("Volume", "volume"));
			if (this.showSMA1) objects.Add(this.MakeObjectItem("SMA" + this.countSMA1, "SMA1"));
			if (this.showSMA2) objects.Add(this.MakeObjectItem("SMA" + this.countSMA2, "SMA2"));
			if (this.showSMA3) objects.Add(this.MakeObjectItem("SMA" + this.countSMA3, "SMA3"));
			if (this.showSMA4) objects.Add(this.MakeObjectItem("SMA" + this.countSMA4, "SMA4"));
			if (this.showSMA5) objects.Add(this.MakeObjectItem("SMA" + this.countSMA5, "SMA5"));
			return objects;
		}

		/// <summary>
		/// Negative bounds are raised to 0, reversed bounds are swapped, and both are capped at the
		/// last index. For example, start 10 and end 3 over 5 items scan indices 3 to 4. With an
		/// empty list both become −1, and the i &gt;= 0 test stops the loop. Rows without the key
		/// are skipped, and if none match, both outputs are 0.
		/// </summary>
		override public void GetMinMax(int start, int end, string key, out float min, out float max)
		{
			start = Math.Max(start, 0);
			end = Math.Max(end, 0);
			if (start > end)
			{
				int temp = start;
				start = end;
				end = temp;
			}
			min = float.MaxValue;
			max = float.MinValue;
			bool found = false;
			if ("volume".Equals(key))
			{
				start = Math.Min(this.parent.Items.Count - 1, start);
				end = Math.Min(this.parent.Items.Count - 1, end);
				for (int i = start; i <= end && i >= 0; i++)
				{
					JObject row = this.parent.Items[i];
					min = Math.Min(min, (float)row["vol"]);
					max = Math.Max(max, (float)row["vol"]);
					found = true;
				}
			}
			else
			{
				start = Math.Min(this.items.Count - 1, start);
				end = Math.Min(this.items.Count - 1, end);
				for (int i = start; i <= end && i >= 0; i++)
				{
					JObject row = this.items[i];
					if (row[key] != null)
					{
						min = Math.Min(min, (float)row[key]);
						max = Math.Max(max, (float)row[key]);
						found = true;
					}
				}
			}
			if (!found)
			{
				min = 0;
				max = 0;
			}
		}

		/// <summary>
		/// Fits a line over the 1-based positions of rows start to end. Slope is the correlation
		/// times the value deviation over the position deviation, and the intercept passes through
		/// both means. The method returns the largest absolute distance of any row from the fitted
		/// line. "volume" is redirected to the parent's "vol" values.
		/// </summary>
		override public float GetLinearRegression(int start, int end, string key, out float slope, out float intercept, out int count)
		{
			List<JObject> items = this.items;
			if ("volume".Equals(key))
			{
				key = "vol";
				items = this.parent.Items;
			}
			start = Math.Max(0, start);
			end = Math.Max(0, end);
			start = Math.Min(items.Count - 1, start);
			end = Math.Min(items.Count - 1, end);
			if (start > end)
			{
				int temp = start;
				start = end;
				end = temp;
			}
			float average1 = Mean(start, end, items, key, out count);
			// average2 and variance2 come from count alone, not from the data, and they pair with
			// the positions i + 1 used in the residual loop below.
			float average2 = Mean(count);
			float variance1 = (float) Math.Sqrt(EstimatingVariance(start, end, items, key, average1, out count));
			float variance2 = (float) Math.Sqrt(EstimatingVariance(average2, count));
			float correlation = Correlation(start, end, items, key, average2, average1);
			// A zero position deviation gives a zero slope, intercept and range instead of a
			// division by zero.
			if (variance2 == 0)
			{
				slope = 0;
				intercept = 0;
				return 0;
			}
			slope = correlation * variance1 / variance2;
			intercept = average1 - (slope * average2);

			float range = 0;
			for (int i = 0; i < count; i++)
			{
				JObject row = items[start + i];
				if (row[key] != null)
				{
					float regress = (slope * (i + 1)) + intercept;
					float diff = Math.Abs((float)row[key] - regress);
					range = Math.Max(range, diff);
				}
			}
			return range;
		}

		/// <summary>
		/// "volume" reads the parent's "vol"; any other key reads the averages rows. An
		/// out-of-range index or a missing key returns 0.
		/// </summary>
		override public float GetValue(int index, string key)
		{
			List<JObject> items = this.items;
			if ("volume".Equals(key))
			{
				key = "vol";
				items = this.parent.Items;
			}
			if (index >= 0 && index < items.Count)
			{
				JObject row = items[index];
				if (row[key] != null)
				{
					return (float)row[key];
				}
			}
			return 0;
		}

		/// <summary>
		/// The setter ignores the assigned value and always stores false, so this property reads
		/// false once anything has been assigned to it.
		/// </summary>
		public override bool UseFloatPoint
		{
			get
			{
				return this.useFloatPoint;
			}
			set
			{
				this.useFloatPoint = false;
			}
		}
	}
}
