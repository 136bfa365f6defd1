/*
 * Draws the interactive analysis tools on the stock chart from the user's pointer positions
 * (drawingPoint1, drawingPoint2, drawingPoint3), and adjusts paddings and fonts to the control's
 * size. Several tools turn those pixel positions into candle indices, using candleWidth,
 * ChartScroll and CountFuture. They then ask drawingChart for price extremes or a linear
 * regression over that span and map the prices back to pixel rows through drawingChart.Max and
 * Min. The other tools work purely in pixels. All of them draw with the shared penDrawing; the
 * ones that switch it to dashed set it back to solid afterward.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using TellaVio.Component;
using TellaVio.Dialog;
using TellaVio.Drawing;

namespace TellaVio {
	public partial class StockChart :Control, ColorSettingDialogDelegate {
		/* 繪圖(Drawing) 區 */
		private void DrawTrizoneLine(PaintEventArgs e) {
			// p1 and p2 are the distances in pixels from the right edge of the data area
			// (excluding the future area) to each point; they are negative when the point lies
			// inside the right padding.
			int p1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
			int p2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;

			// Turns the distance into a candle index counted back from the right, shifted by
			// scroll and future slots. Integer division truncates toward zero, so the extra -1
			// floors negative distances: with candleWidth 10, p1 = 25 gives 2 but p1 = -5 gives 0
			// - 1 = -1 rather than 0.
			int end = p1 / candleWidth - ChartScroll - CountFuture - (p1<0?1:0);
			int start = p2 / candleWidth - ChartScroll - CountFuture - (p2<0?1:0);

			float max, min;
			// Requires drawingGrep to be a TrizoneLine, because its Key selects the series whose
			// highest and lowest values over the selected candles set the zone's bounds.
			drawingChart.GetMinMax(end, start, (drawingGrep as TrizoneLine).Key, out max, out min);

			int top = drawingChart.PaddingTop + drawingChart.Location.Y;
			int height = drawingChart.Size.Height - drawingChart.PaddingBottom - drawingChart.PaddingTop;
			// A flat chart (Max == Min) uses a range of 1 so the division below cannot divide by
			// zero.
			float t = (drawingChart.Max - drawingChart.Min) == 0 ? 1 : (drawingChart.Max - drawingChart.Min);
			// Price to pixel: with Max 110, Min 100, height 200 and top 10, a price of 105 maps to
			// (110 - 105) / 10 * 200 + 10 = 110.
			int y1 = (int)((drawingChart.Max - max) / t * height + top);
			int y2 = (int)((drawingChart.Max - min) / t * height + top);

			float w = Math.Abs(y2 - y1);
			float h1 = w / 3;
			float h2 = w / 3 * 2;
			// Starts from whichever row is higher on screen, then draws the top and bottom bounds
			// plus lines at one third and two thirds of the gap between them.
			if (y1 > y2) {
				e.Graphics.DrawLine(penDrawing, drawingPoint1.X, y2, drawingPoint2.X, y2);
				e.Graphics.DrawLine(penDrawing, drawingPoint1.X, y2 + h1, drawingPoint2.X, y2 + h1);
				e.Graphics.DrawLine(penDrawing, drawingPoint1.X, y2 + h2, drawingPoint2.X, y2 + h2);
				e.Graphics.DrawLine(penDrawing, drawingPoint1.X, y1, drawingPoint2.X, y1);
			}
			else {
				e.Graphics.DrawLine(penDrawing, drawingPoint1.X, y1, drawingPoint2.X, y1);
				e.Graphics.DrawLine(penDrawing, drawingPoint1.X, y1 + h1, drawingPoint2.X, y1 + h1);
				e.Graphics.DrawLine(penDrawing, drawingPoint1.X, y1 + h2, drawingPoint2.X, y1 + h2);
				e.Graphics.DrawLine(penDrawing, drawingPoint1.X, y2, drawingPoint2.X, y2);
			}
		}
		private void DrawQuadrantLine(PaintEventArgs e) {
			int p1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
			int p2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;

			int end = p1 / candleWidth - ChartScroll - CountFuture - (p1<0?1:0);
			int start = p2 / candleWidth - ChartScroll - CountFuture - (p2<0?1:0);

			float max, min;
			// Same index and price mapping as the trizone, but splits the range into quarters and
			// requires drawingGrep to be a QuadrantLine.
			drawingChart.GetMinMax(end, start, (drawingGrep as QuadrantLine).Key, out max, out min);

			int top = drawingChart.PaddingTop + drawingChart.Location.Y;
			int height = drawingChart.Size.Height - drawingChart.PaddingBottom - drawingChart.PaddingTop;
			float t = (drawingChart.Max - drawingChart.Min) == 0 ? 1 : (drawingChart.Max - drawingChart.Min);
			int y1 = (int)((drawingChart.Max - max) / t * height + top);
			int y2 = (int)((drawingChart.Max - min) / t * height + top);

			float w = Math.Abs(y2 - y1);
			float h1 = w / 4;
			float h2 = w / 4 * 2;
			float h3 = w / 4 * 3;
			// The dashed middle line starts at the leftmost point and runs 9999 pixels to the
			// right, past the selection.
			int x = (int)Math.Min(drawingPoint1.X, drawingPoint2.X);

			if (y1 > y2) {
				e.Graphics.DrawLine(penDrawing, drawingPoint1.X, y2, drawingPoint2.X, y2);
				e.Graphics.DrawLine(penDrawing, drawingPoint1.X, y2 + h1, drawingPoint2.X, y2 + h1);
				penDrawing.DashStyle = DashStyle.Dash;
				e.Graphics.DrawLine(penDrawing, x, y2 + h2, x + 9999, y2 + h2);
				// Restores the solid style so the remaining lines, and every later tool sharing
				// penDrawing, are not dashed.
				penDrawing.DashStyle = DashStyle.Solid;
				e.Graphics.DrawLine(penDrawing, drawingPoint1.X, y2 + h3, drawingPoint2.X, y2 + h3);
				e.Graphics.DrawLine(penDrawing, drawingPoint1.X, y1, drawingPoint2.X, y1);
			}
			else {
				e.Graphics.DrawLine(penDrawing, drawingPoint1.X, y1, drawingPoint2.X, y1);
				e.Graphics.DrawLine(penDrawing, drawingPoint1.X, y1 + h1, drawingPoint2.X, y1 + h1);
				penDrawing.DashStyle = DashStyle.Dash;
				e.Graphics.DrawLine(penDrawing, x, y1 + h2, x + 9999, y1 + h2);
				penDrawing.DashStyle = DashStyle.Solid;
				e.Graphics.DrawLine(penDrawing, drawingPoint1.X, y1 + h3, drawingPoint2.X, y1 + h3);
				e.Graphics.DrawLine(penDrawing, drawingPoint1.X, y2, drawingPoint2.X, y2);
			}
		}
		private void DrawRegressionLine(PaintEventArgs e) {
			int p1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
			int p2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;

			int end = p1 / candleWidth - ChartScroll - CountFuture - (p1<0?1:0);
			int start = p2 / candleWidth - ChartScroll - CountFuture - (p2<0?1:0);

			float a, b;
			int count;
			// Fits price = a * x + b over the selected candles of the RegressionLine's series;
			// count is the number of points the fit used.
			drawingChart.GetLinearRegression(end, start, (drawingGrep as RegressionLine).Key, out a, out b, out count);

			count--;

			// Evaluates the fit at x = 1 and at x = the original count; after the decrement, count
			// + 1 equals that original value.
			float y1 = (a * 1 + b);
			float y2 = (a * (count + 1) + b);

			// The selection may span more candles than the fit used; the gap is converted to
			// pixels. For example, a span of 10 with count 8 after the decrement gives (10 - 8) *
			// 10 = 20 px when candleWidth is 10.
			int countExceed = (Math.Abs(start - end) - count) * candleWidth;
			// Swaps the endpoint prices so each one stays paired with the screen point at the
			// matching end, depending on which point has the larger index.
			if (end > start) {
				float temp = y1;
				y1 = y2;
				y2 = temp;
			}

			float x1 = drawingPoint1.X;
			float x2 = drawingPoint2.X;
			// Only the rightmost endpoint is pulled back by the uncovered pixels, so the line ends
			// over the last fitted candle.
			if (x1 > x2) {
				x1 -= countExceed;
			}
			else {
				x2 -= countExceed;
			}

			int top = drawingChart.PaddingTop + drawingChart.Location.Y;
			int height = drawingChart.Size.Height - drawingChart.PaddingBottom - drawingChart.PaddingTop;
			float t = (drawingChart.Max - drawingChart.Min) == 0 ? 1 : (drawingChart.Max - drawingChart.Min);
			int ty1 = (int)((drawingChart.Max - y1) / t * height + top);
			int ty2 = (int)((drawingChart.Max - y2) / t * height + top);

			e.Graphics.DrawLine(penDrawing, x1, ty1, x2, ty2);
		}
		private void DrawRegressionChannel(PaintEventArgs e) {
			int p1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
			int p2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;

			int end = p1 / candleWidth - ChartScroll - CountFuture - (p1<0?1:0);
			int start = p2 / candleWidth - ChartScroll - CountFuture - (p2<0?1:0);

			float a, b;
			int count;
			// Same fit as the regression line; the returned value sd sets how far the two outer
			// lines sit from the centre line in price units.
			float sd = drawingChart.GetLinearRegression(end, start, (drawingGrep as RegressionChannel).Key, out a, out b, out count);
			count--;

			float y1 = (a * 1 + b);
			float y2 = (a * (count + 1) + b);

			int countExceed = (Math.Abs(start - end) - count) * candleWidth;
			if (end > start) {
				float temp = y1;
				y1 = y2;
				y2 = temp;
			}

			float x1 = drawingPoint1.X;
			float x2 = drawingPoint2.X;
			if (x1 > x2) {
				x1 -= countExceed;
			}
			else {
				x2 -= countExceed;
			}

			int top = drawingChart.PaddingTop + drawingChart.Location.Y;
			int height = drawingChart.Size.Height - drawingChart.PaddingBottom - drawingChart.PaddingTop;
			float t = (drawingChart.Max - drawingChart.Min) == 0 ? 1 : (drawingChart.Max - drawingChart.Min);
			int ty1 = (int)((drawingChart.Max - y1) / t * height + top);
			int ty2 = (int)((drawingChart.Max - y2) / t * height + top);

			// down1/down2 map the regression price plus sd, and up1/up2 map it minus sd, giving a
			// band of equal width on both sides of the centre line.
			int down1 = (int)((drawingChart.Max - y1 - sd) / t * height + top);
			int down2 = (int)((drawingChart.Max - y2 - sd) / t * height + top);
			int up1 = (int)((drawingChart.Max - y1 + sd) / t * height + top);
			int up2 = (int)((drawingChart.Max - y2 + sd) / t * height + top);

			e.Graphics.DrawLine(penDrawing, x1, down1, x2, down2);
			e.Graphics.DrawLine(penDrawing, x1, ty1, x2, ty2);
			e.Graphics.DrawLine(penDrawing, x1, up1, x2, up2);
		}
		/// <summary>
		/// Works entirely in pixels: it draws the segment between the points plus two rays from the
		/// left point at one third and two thirds of the segment's vertical rise, extended by the
		/// constant 9999. Nothing is drawn when both points share the same X.
		/// </summary>
		private void DrawSupportResistance(PaintEventArgs e) {
			int infinity = 9999;
			if (drawingPoint1.X < drawingPoint2.X) {
				float x = drawingPoint2.X - drawingPoint1.X;
				float y = drawingPoint2.Y - drawingPoint1.Y;
				// Scales the direction vector so its larger signed component becomes 9999. For
				// example, x = 100 and y = 50 become x = 9999 and y = 4999.5, and the rays end
				// 3333 and 1666.5 px below the start.
				if (x > y) {
					y = y / x * infinity;
					x = infinity;
				}
				else {
					x = x / y * infinity;
					y = infinity;
				}
				float h = y / 3;
				float h2 = y / 3 * 2;
				e.Graphics.DrawLine(penDrawing, drawingPoint1.X, drawingPoint1.Y, drawingPoint2.X, drawingPoint2.Y);
				e.Graphics.DrawLine(penDrawing, drawingPoint1.X, drawingPoint1.Y, drawingPoint1.X + x, drawingPoint1.Y + y - h);
				e.Graphics.DrawLine(penDrawing, drawingPoint1.X, drawingPoint1.Y, drawingPoint1.X + x, drawingPoint1.Y + y - h2);
			}
			else if (drawingPoint1.X > drawingPoint2.X) {
				float x = drawingPoint1.X - drawingPoint2.X;
				float y = drawingPoint2.Y - drawingPoint1.Y;
				if (x > y) {
					y = y / x * infinity;
					x = infinity;
				}
				else {
					x = x / y * infinity;
					y = infinity;
				}
				float h = y / 3;
				float h2 = y / 3 * 2;
				e.Graphics.DrawLine(penDrawing, drawingPoint2.X, drawingPoint2.Y, drawingPoint1.X, drawingPoint1.Y);
				e.Graphics.DrawLine(penDrawing, drawingPoint2.X, drawingPoint2.Y, drawingPoint2.X + x, drawingPoint2.Y - y + h);
				e.Graphics.DrawLine(penDrawing, drawingPoint2.X, drawingPoint2.Y, drawingPoint2.X + x, drawingPoint2.Y - y + h2);
			}
		}
		private void DrawStandardCycle(PaintEventArgs e) {
			int p1 = Size.Width - paddingRight - paddingFuture - drawingPoint1.X;
			int p2 = Size.Width - paddingRight - paddingFuture - drawingPoint2.X;

			int end = p1 / candleWidth - ChartScroll - CountFuture - (p1<0?1:0);
			int start = p2 / candleWidth - ChartScroll - CountFuture - (p2<0?1:0);

			// The dashed vertical line marks the cycle origin at point1.
			penDrawing.DashStyle = DashStyle.Dash;
			e.Graphics.DrawLine(penDrawing, drawingPoint1.X, drawingChart.Location.Y, drawingPoint1.X, drawingChart.Location.Y + drawingChart.Size.Height);
			penDrawing.DashStyle = DashStyle.Solid;

			// The cycle length is the number of candles between the two points; a length of 0
			// draws only the origin line, and the check also keeps the loop below from running
			// forever.
			int width = Math.Abs(end - start);
			if (width > 0) {
				// Repeats the cycle on both sides up to 998 candles away. For example, a width of
				// 5 and candleWidth 8 give a solid line every 40 px.
				for (int i = width; i < 999; i += width) {
					e.Graphics.DrawLine(penDrawing, drawingPoint1.X + candleWidth * i, drawingChart.Location.Y, drawingPoint1.X + candleWidth * i, drawingChart.Location.Y + drawingChart.Size.Height);
					e.Graphics.DrawLine(penDrawing, drawingPoint1.X - candleWidth * i, drawingChart.Location.Y, drawingPoint1.X - candleWidth * i, drawingChart.Location.Y + drawingChart.Size.Height);
				}
			}
		}
		/// <summary>
		/// Draws two lines through point1 whose horizontal offset equals their vertical offset, so
		/// both have a 45-degree slope and cross the full chart height.
		/// </summary>
		private void DrawGannAngle(PaintEventArgs e) {
			e.Graphics.DrawLine(penDrawing
				, drawingPoint1.X - (drawingPoint1.Y - drawingChart.Location.Y)
				, drawingChart.Location.Y
				, drawingPoint1.X + (drawingChart.Location.Y + drawingChart.Size.Height - drawingPoint1.Y)
				, drawingChart.Location.Y + drawingChart.Size.Height
			);
			e.Graphics.DrawLine(penDrawing
				, drawingPoint1.X + (drawingPoint1.Y - drawingChart.Location.Y)
				, drawingChart.Location.Y
				, drawingPoint1.X - (drawingChart.Location.Y + drawingChart.Size.Height - drawingPoint1.Y)
				, drawingChart.Location.Y + drawingChart.Size.Height
			);
			int i = 25;
			// Repeats both diagonals shifted 25, 50, …, 975 candles left and right: 39 steps, each
			// adding four lines.
			while (i < 999) {
				e.Graphics.DrawLine(penDrawing
					, drawingPoint1.X - (drawingPoint1.Y - drawingChart.Location.Y) + candleWidth * i
					, drawingChart.Location.Y
					, drawingPoint1.X + (drawingChart.Location.Y + drawingChart.Size.Height - drawingPoint1.Y) + candleWidth * i
					, drawingChart.Location.Y + drawingChart.Size.Height
				);
				e.Graphics.DrawLine(penDrawing
					, drawingPoint1.X + (drawingPoint1.Y - drawingChart.Location.Y) + candleWidth * i
					, drawingChart.Location.Y
					, drawingPoint1.X - (drawingChart.Location.Y + drawingChart.Size.Height - drawingPoint1.Y) + candleWidth * i
					, drawingChart.Location.Y + drawingChart.Size.Height
				);
				e.Graphics.DrawLine(penDrawing
					, drawingPoint1.X - (drawingPoint1.Y - drawingChart.Location.Y) - candleWidth * i
					, drawingChart.Location.Y
					, drawingPoint1.X + (drawingChart.Location.Y + drawingChart.Size.Height - drawingPoint1.Y) - candleWidth * i
					, drawingChart.Location.Y + drawingChart.Size.Height
				);
				e.Graphics.DrawLine(penDrawing
					, drawingPoint1.X + (drawingPoint1.Y - drawingChart.Location.Y) - candleWidth * i
					, drawingChart.Location.Y
					, drawingPoint1.X - (drawingChart.Location.Y + drawingChart.Size.Height - drawingPoint1.Y) - candleWidth * i
					, drawingChart.Location.Y + drawingChart.Size.Height
				);
				i += 25;
			}
		}
		private void Draw3Points(PaintEventArgs e) {
			// The markers appear as drawingStep advances: point1 once it is above 0, point2 above
			// 2 and point3 above 4; each marker is a 10-px X.
			if (drawingStep > 0) {
				e.Graphics.DrawLine(penDrawing, drawingPoint1.X - 5, drawingPoint1.Y - 5, drawingPoint1.X + 5, drawingPoint1.Y + 5);
				e.Graphics.DrawLine(penDrawing, drawingPoint1.X + 5, drawingPoint1.Y - 5, drawingPoint1.X - 5, drawingPoint1.Y + 5);
			}
			if (drawingStep > 2) {
				e.Graphics.DrawLine(penDrawing, drawingPoint2.X - 5, drawingPoint2.Y - 5, drawingPoint2.X + 5, drawingPoint2.Y + 5);
				e.Graphics.DrawLine(penDrawing, drawingPoint2.X + 5, drawingPoint2.Y - 5, drawingPoint2.X - 5, drawingPoint2.Y + 5);
			}
			if (drawingStep > 4) {
				e.Graphics.DrawLine(penDrawing, drawingPoint3.X - 5, drawingPoint3.Y - 5, drawingPoint3.X + 5, drawingPoint3.Y + 5);
				e.Graphics.DrawLine(penDrawing, drawingPoint3.X + 5, drawingPoint3.Y - 5, drawingPoint3.X - 5, drawingPoint3.Y + 5);
			}
		}
		private void DrawAndrewsPitchfork(PaintEventArgs e) {
			int x1 = drawingPoint1.X;
			int x2 = drawingPoint2.X;
			int x3 = drawingPoint3.X;
			int y1 = drawingPoint1.Y;
			int y2 = drawingPoint2.Y;
			int y3 = drawingPoint3.Y;

			// Three compare-and-swap steps sort the points by X, so that x1 <= x2 <= x3, keeping
			// each point's Y with its X.
			if (x2 < x1) {
				int tx = x2; int ty = y2;
				x2 = x1; y2 = y1;
				x1 = tx; y1 = ty;
			}
			if (x3 < x1) {
				int tx = x3; int ty = y3;
				x3 = x1; y3 = y1;
				x1 = tx; y1 = ty;
			}
			if (x3 < x2) {
				int tx = x3; int ty = y3;
				x3 = x2; y3 = y2;
				x2 = tx; y2 = ty;
			}

			// The handle runs from the leftmost point toward the midpoint of the other two;
			// integer division truncates that midpoint.
			int middleX = x2 + (x3 - x2) / 2;
			int middleY = y2 + (y3 - y2) / 2;
			int infinity = 9999;


			float w = middleX - x1;
			float h = middleY - y1;

			// Scales the handle direction so its larger signed component becomes 9999; the three
			// parallel rays then start at each sorted point.
			if (w > h) {
				h = h / w * infinity;
				w = infinity;
			}
			else {
				w = w / h * infinity;
				h = infinity;
			}

			e.Graphics.DrawLine(penDrawing, x1, y1, x1 + w, y1 + h);
			e.Graphics.DrawLine(penDrawing, x2, y2, x2 + w, y2 + h);
			e.Graphics.DrawLine(penDrawing, x3, y3, x3 + w, y3 + h);
		}
		private void DrawElliotWave(PaintEventArgs e) {
			// The first leg is always drawn; the second is added once drawingStep reaches 1.
			if (drawingStep >= 0) {
				e.Graphics.DrawLine(penDrawing, drawingPoint1, drawingPoint2);
			}
			if (drawingStep >= 1) {
				e.Graphics.DrawLine(penDrawing, drawingPoint2, drawingPoint3);
			}
		}
		private void DrawCrossLine(PaintEventArgs e) {
			// The vertical line stops above the time axis and scrollbar, and the horizontal line
			// stays between the left and right paddings.
			e.Graphics.DrawLine(penDrawing, drawingPoint1.X, 0, drawingPoint1.X, Size.Height - paddingTime - SCROLLBAR_HEIGHT);
			e.Graphics.DrawLine(penDrawing, paddingLeft, drawingPoint1.Y, Size.Width - paddingRight, drawingPoint1.Y);
		}
		/// <summary>
		/// Extends a wave from three points by alternating the two leg vectors, yielding three more
		/// points and five segments. For example, (0,100), (10,80) and (15,90) give legs (10,-20)
		/// and (5,10), so the new points are (25,70), (30,80) and (40,60).
		/// </summary>
		private void DrawElliotWaveBuild(PaintEventArgs e) {
			int pos1 = drawingPoint1.X;
			int pos2 = drawingPoint2.X;
			int pos3 = drawingPoint3.X;
			int pre1 = drawingPoint1.Y;
			int pre2 = drawingPoint2.Y;
			int pre3 = drawingPoint3.Y;

			int d1 = pos2 - pos1;
			int d2 = pre2 - pre1;
			int d3 = pos3 - pos2;
			int d4 = pre3 - pre2;

			int pos4 = pos3 + d1;
			int pre4 = pre3 + d2;

			int pos5 = pos4 + d3;
			int pre5 = pre4 + d4;

			int pos6 = pos5 + d1;
			int pre6 = pre5 + d2;

			e.Graphics.DrawLine(penDrawing, pos1, pre1, pos2, pre2);
			e.Graphics.DrawLine(penDrawing, pos2, pre2, pos3, pre3);
			e.Graphics.DrawLine(penDrawing, pos3, pre3, pos4, pre4);
			e.Graphics.DrawLine(penDrawing, pos4, pre4, pos5, pre5);
			e.Graphics.DrawLine(penDrawing, pos5, pre5, pos6, pre6);
		}
		/* END 繪圖(Drawing) 區 */

		#region Layout
		/* Layout 相關需上下左右補償值 */
		protected override void OnLayout(LayoutEventArgs levent) {
			base.OnLayout(levent);
			// Controls narrower than 500 px or shorter than 240 px switch to the small font and
			// narrower paddings.
			if (Size.Width < 500 || Size.Height < 240) {
				paddingLeft = 40;
				paddingRight = 40;
				paddingTime = 20;
				small = true;
				this.FontUse = FontSmall;
			}
			else {
				paddingLeft = 70;
				paddingRight = 70;
				paddingTime = 40;
				small = false;
				this.FontUse = FontBig;
			}

			// The small flag is pushed to each chart component so every one uses the same mode.
			foreach (ChartComponentBase c in charts) {
				c.IsSmall = small;
			}

			// The scrollbar and size calculations run only after the paddings and small flag for
			// the new size have been set.
			CalcScrollBar();
			CalcSize();
		}
		/* END Layout 相關需上下左右補償值 */
		#endregion
	}
}
