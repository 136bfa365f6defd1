/*
 * Draws one numeric series, read from each chart item under a single key, as a line panel with a
 * labelled value axis on both sides. Painting first calls CalcMinMax, which scans the visible
 * columns and sets the shared max, min, unit, unitMax and unitMin fields that OnPaint then uses
 * for gridlines and point positions. Clicking the series name in the header row opens a line-style
 * dialog. The chosen color, dash style and width go to both the pen and the label brush, are saved
 * as JSON under the item key, and are read back by Load.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TellaVio.Drawing;
using TellaVio.Dialog;

namespace TellaVio.Component
{
    public abstract class SingleLineComponentBase : ChartComponentBase, LineSettingDialogDelegate
    {
        private string itemName;
        private string itemKey;

        /// <summary>
        /// The brush colors the header label and the pen draws the series line; every path that
        /// changes one color also sets the other.
        /// </summary>
        private SolidBrush brushMain = new SolidBrush(Color.RoyalBlue);
        private Pen penMain = new Pen(Color.RoyalBlue);

        public SingleLineComponentBase(StockChart parent, string name, string key, Color color)
            : base(parent)
        {
            itemName = name;
            itemKey = key;

            brushMain.Color = color;
            penMain.Color = color;
        }

        public SingleLineComponentBase(StockChart parent, string name, string key, Color color, string indicator)
            : base(parent, indicator)
        {
            itemName = name;
            itemKey = key;

            brushMain.Color = color;
            penMain.Color = color;
        }

        /// <summary>
        /// Both GDI objects are nulled after disposal so a second Dispose call skips them.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (disposing && (brushMain != null))
            {
                brushMain.Dispose();
                brushMain = null;
            }
            if (disposing && (penMain != null))
            {
                penMain.Dispose();
                penMain = null;
            }
            base.Dispose(disposing);
        }

        public override void OnPaint(PaintEventArgs e)
        {
            CalcMinMax();

            // A flat series would give a zero divisor in the y mapping, so the range falls back to
            // 1.
            float range = ((float)max - (float)min) == 0.0f ? 1.0f : ((float)max - (float)min);

            int top = paddingTop;
            int left = parent.PaddingLeft;
            int width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            int height = Size.Height - paddingBottom - paddingTop;

            // Walks gridline values from the top label down to the bottom one. Large values are
            // shortened, so 2,500,000 passes the 1e6 test, becomes 2500 and prints as "2,500K".
            // Decimals are shown only when the step is below 1.
            for (float value = unitMax; value >= unitMin; value -= unit)
            {
                float v = value;
                string postfix = "";
                if (Math.Abs(v) >= 1000000000000.0f)
                {
                    v /= 1000000000.0f;
                    postfix = "G";
                }
                else if (Math.Abs(v) >= 1000000000.0f)
                {
                    v /= 1000000.0f;
                    postfix = "M";
                }
                else if (Math.Abs(v) >= 1000000.0f)
                {
                    v /= 1000.0f;
                    postfix = "K";
                }
                string text = (unit < 1.0f ? v.ToString("#,##0.000",System.Globalization.CultureInfo.InvariantCulture) + postfix : v.ToString("#,##0",System.Globalization.CultureInfo.InvariantCulture) + postfix);

                // Maps a value to a pixel row, with max at the top. With max 110, min 90, height
                // 200 and top 10, the value 100 lands at 10/20*200+10 = 110.
                float y = (max - value) / range * height + top;

                SizeF textSize = e.Graphics.MeasureString(text, parent.FontUse);
                e.Graphics.DrawString(text, parent.FontUse, parent.TextBrush, left - (small ? 4 : 8) - textSize.Width, y - textSize.Height / 2.0f + 1);
                e.Graphics.DrawLine(parent.PenLine, left - 6, y, left, y);

                // Only an exact zero value gets the zero-line pen, and CalcMinMax aligns labels to
                // the step when the axis crosses zero, which lets such a value occur.
                if (value == 0.0f)
                {
                    e.Graphics.DrawLine(parent.PenZeroLine, left, y, width + left + parent.PaddingFuture, y);
                }
                else
                {
                    e.Graphics.DrawLine(parent.PenDashLine, left, y, width + left + parent.PaddingFuture, y);
                }
                e.Graphics.DrawLine(parent.PenLine, width + left + parent.PaddingFuture, y, width + left + parent.PaddingFuture + 5, y);
                e.Graphics.DrawString(text, parent.FontUse, parent.TextBrush, width + left + parent.PaddingFuture + (small ? 6 : 10), y - textSize.Height / 2.0f + 1);
            }

            e.Graphics.DrawLine(parent.PenLine, left, Size.Height, width + left + parent.PaddingFuture, Size.Height);

            // Panels below the top one get a separator line near their upper edge.
            if (!IsTop)
            {
                e.Graphics.DrawLine(parent.PenLine, left, 3, width + left + parent.PaddingFuture, 3);
            }

            // From here on x positions include PaddingPrev, and drawing is clipped to the plot
            // area so partial columns do not spill over the axes.
            left = parent.PaddingLeft + parent.PaddingPrev;

            e.Graphics.SetClip(new Rectangle(left, 0, width + parent.PaddingFuture, Size.Height));

            int countF = parent.Items.Count + parent.CountFuture;
            int initN = Math.Min(width, parent.CandleWidth * countF);

            int w = parent.CandleWidth;
            int cnt = (parent.ChartScroll) + (parent.CountFuture);
            float v0 = float.NaN;
            // Column c counts from the right edge leftwards, and i = c - ChartScroll - CountFuture
            // picks the item shown there. The rightmost CountFuture columns and any scrolled-off
            // columns therefore map to negative indices and draw nothing.
            for (int c = 0; c < (int)Math.Ceiling((float)initN / (float)parent.CandleWidth); c++)
            {
                int i = c - parent.ChartScroll - parent.CountFuture;
                if (i >= 0 && i < items.Count)
                {
                    JObject item = items[i];
                    int x = left + initN - w * (c + 1);
                    if ((x >= (left + width)) || (x + w <= left))
                    {
                    }
                    else
                    {
                        if (item[itemKey] != null)
                        {
                            float v = (float)item[itemKey];
                            // Each segment joins the center of this column to the center of the
                            // column to its right, using the last value drawn (v0). The first
                            // value with a key therefore draws no segment.
                            if (!float.IsNaN(v0))
                            {
                                e.Graphics.DrawLine(penMain, x + w / 2, (max - v) / range * height + top, x + w + w / 2, (max - v0) / range * height + top);
                            }
                            v0 = v;
                        }
                    }
                    cnt += 1;
                }
            }

            // Clipped drawing components are painted first. CrossLine components are painted after
            // the clip is reset, so they can also reach into the axis margins.
            foreach (DrawingComponentBase comp in drawingList)
            {
                if (!(comp is CrossLine))
                {
                    comp.OnPaint(e, left, top, initN, height, range, max, w, parent.ChartScroll + parent.CountFuture);
                }
            }

            e.Graphics.ResetClip();

            foreach (DrawingComponentBase comp in drawingList)
            {
                if (comp is CrossLine)
                {
                    comp.OnPaint(e, left, top, initN, height, range, max, w, parent.ChartScroll + parent.CountFuture);
                }
            }

            OnPaintConfigPanel(e);
        }

        /// <summary>
        /// Returns the x just past the name plus a 5 px gap, so callers can place further header
        /// items after it.
        /// </summary>
        public override int OnPaintConfigPanel(PaintEventArgs e)
        {
            int x = parent.PaddingLeft + 5;

            e.Graphics.DrawString(itemName, parent.FontUse, brushMain, x, 1 + 5);

            SizeF size = e.Graphics.MeasureString(itemName, parent.FontUse);
            x += (int)(size.Width + 5);

            return x;
        }

        /// <summary>
        /// Repeats the header layout of OnPaintConfigPanel (name at PaddingLeft+5, top at 6) to
        /// hit-test the click in component coordinates. A click outside the header row returns the
        /// start x unchanged.
        /// </summary>
        public override int OnMouseClick(MouseEventArgs e)
        {
            int x = parent.PaddingLeft + 5;
            int px = e.X - this.Location.X;
            int py = e.Y - this.Location.Y;

            if (py >= 6 && py < 6 + parent.FontUse.Height)
            {
                Graphics g = parent.CreateGraphics();
                SizeF size = g.MeasureString(itemName, parent.FontUse);

                if (px >= x && px < x + size.Width)
                {
                    OnShowLineSetting();
                }

                x += (int)(size.Width + 5);

                g.Dispose();
            }

            return x;
        }

        protected override void OnShowConfig()
        {
        }

        private void OnShowLineSetting()
        {
            // The dialog is filled with the current pen settings and with fixed defaults of
            // RoyalBlue, solid and width 1. The fill value is always black here.
            using (LineSettingDialog dlg = new LineSettingDialog())
            {
            dlg.Delegate = this;
            dlg.DefaultColor = Color.RoyalBlue;
            dlg.DefaultType = System.Drawing.Drawing2D.DashStyle.Solid;
            dlg.DefaultTickness = 1;
            dlg.DefaultFill = Color.Black;
            dlg.Color = penMain.Color;
            dlg.Type = penMain.DashStyle;
            dlg.Tickness = (int)(penMain.Width);
            dlg.Fill = Color.Black;

            dlg.ApplyDisable();

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                OnApplyLineSetting(dlg);
            }
            }
        }

        /// <summary>
        /// Public because it is the delegate callback. It redraws the parent and saves right away
        /// so the new style persists.
        /// </summary>
        public void OnApplyLineSetting(LineSettingDialog dialog)
        {
            penMain.Color = dialog.Color;
            brushMain.Color = dialog.Color;
            penMain.DashStyle = dialog.Type;
            penMain.Width = dialog.Tickness;

            parent.Invalidate();
            parent.Save();
        }

        /// <summary>
        /// Gives one "name&lt;TAB&gt;value&lt;NEWLINE&gt;" row for the cross-line readout. An index
        /// out of range or an item without the key gives an empty string.
        /// </summary>
        public override string MakeCrossLineData(int index)
        {
            string result = "";

            if (index >= 0 && index < items.Count)
            {
                if (items[index][itemKey] != null)
                {
                    float v = (float)items[index][itemKey];
                    result = result + itemName + "\t" + (this.UseFloatPoint ? v.ToString("#,##0.000",System.Globalization.CultureInfo.InvariantCulture) : v.ToString("#,##0",System.Globalization.CultureInfo.InvariantCulture)) + "\n";
                }
            }

            return result;
        }

        #region Position & Size calaulation

        /// <summary>
        /// Works out the vertical scale from the values in the visible columns only. If no visible
        /// item has the key, all scale fields keep their previous values.
        /// </summary>
        private void CalcMinMax()
        {
            int cnt = (parent.ChartScroll) + (parent.CountFuture);
            int w = parent.CandleWidth;
            int width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;

            float max = float.MinValue;
            float min = float.MaxValue;
            bool calc = false;

            {
                int countF = parent.Items.Count + parent.CountFuture;
                int initN = Math.Min(width, parent.CandleWidth * countF);

                for (int c = 0; c < (int)(Math.Ceiling((float)initN / (float)parent.CandleWidth)); c++)
                {
                    int i = c - parent.ChartScroll - parent.CountFuture;
                    if (i >= 0 && i < items.Count)
                    {
                        JObject item = items[i];

                        // Uses the same right-to-left column walk as OnPaint but without
                        // PaddingPrev. The test keeps only columns that overlap the plot width.
                        int x = parent.PaddingLeft + width - w * (c + 1);
                        if ((x < parent.PaddingLeft + width) && (x + w > parent.PaddingLeft))
                        {
                            if (item[itemKey] != null)
                            {
                                float v = (float)item[itemKey];
                                max = Math.Max(v, max);
                                min = Math.Min(v, min);
                                calc = true;
                            }
                        }
                        cnt += 1;
                    }
                }

            }

            if (calc)
            {
                float range = max - min;
                // A flat series is widened to include zero, and an all-zero series gets the range
                // 0 to 50.
                if (range == 0.0f)
                {
                    if (max > 0.0f)
                    {
                        min = 0.0f;
                    }
                    else if (max < 0.0f)
                    {
                        max = 0.0f;
                    }
                    else
                    {
                        max = 50.0f;
                        min = 0.0f;
                    }
                    range = max - min;
                }
                // Scales the range by powers of ten until it lies between 5 and 50; the step is
                // divi/multi. With a range of 20, multi becomes 10 (range 200), then divi becomes
                // 10 (range 20), so the step is 1.
                float multi = 1.0f;
                while (range < 50.0f)
                {
                    multi *= 10.0f;
                    range *= 10.0f;
                }
                float divi = 1.0f;
                while (range > 50.0f)
                {
                    divi *= 10.0f;
                    range /= 10.0f;
                }

                unit = divi;
                unit /= multi;

                // Pads max and min by 5% of the range. Labels then sit at step multiples inside
                // the padded bounds.
                float margin = Math.Abs((max - min) * 0.05f);

                max += margin;
                min -= margin;

                this.unitMax = (float)Math.Floor((max) / unit) * unit;
                this.unitMin = (float)Math.Ceiling((min) / unit) * unit;

                int nC = (int)((this.unitMax - this.unitMin) / unit);
                int loopC = IsBig ? 5 : 3;
                // Doubles the step until there are at most 3 intervals, or 5 for a big panel. For
                // 89 to 111 with step 1 (22 intervals), the step goes 2, 4, 8, giving labels at
                // 111, 103 and 95.
                while (nC > loopC)
                {
                    unit *= 2;
                    nC = (int)((this.unitMax - this.unitMin) / unit);
                }

                // When the axis crosses zero, the bounds are recomputed with the final step so
                // zero falls on a label.
                if (this.unitMax > 0.0f && unitMin < 0.0f)
                {
                    this.unitMax = (float)Math.Floor((max) / unit) * unit;
                    this.unitMin = (float)Math.Ceiling((min) / unit) * unit;
                }

                // The padded bounds, not the raw data extremes, become the fields OnPaint uses for
                // mapping.
                this.max = max;
                this.min = min;
            }
        }
        #endregion

        #region Save & Load

        /// <summary>
        /// Reads the entry saved under the item key. Any exception, such as a missing entry, is
        /// swallowed, and assignments made before it stay in place.
        /// </summary>
        public override void Load(JObject data)
        {
            try
            {
                JObject obj = (JObject)data[itemKey];
                penMain.Color = Color.FromName((string)obj["color"]);
                penMain.DashStyle = (System.Drawing.Drawing2D.DashStyle)(int)obj["style"];
                penMain.Width = (int)obj["tickness"];

                brushMain.Color = penMain.Color;
            }
            catch (Exception)
            {
            }
        }

        public override JObject Save()
        {
            JObject result = base.Save();
            JObject obj = new JObject();

            // The color is stored by its Name and restored with Color.FromName. The width is
            // stored truncated to an integer.
            obj["color"] = penMain.Color.Name;
            obj["style"] = (int)penMain.DashStyle;
            obj["tickness"] = (int)penMain.Width;

            result[itemKey] = obj;

            return result;
        }

        public override JArray GetObjects()
        {
            // Lists the one plotted series by its display name and key.
            JArray result = new JArray();
            result.Add(MakeObjectItem(itemName, itemKey));
            return result;
        }
        #endregion

        public override void ShowIndicator(string indicator)
        {
        }
    }
}
