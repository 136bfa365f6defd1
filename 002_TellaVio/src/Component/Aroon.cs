/*
 * Turns the parent chart's high/low bars into two 0–100 series, one measuring how recently the
 * highest high occurred and one how recently the lowest low occurred, and draws them as a chart
 * panel. Set builds the per-bar values, and OnPaint draws a fixed 0/50/100 scale and joins
 * consecutive visible values. OnPaintConfigPanel and OnMouseClick lay out the legend row in
 * exactly the same way, so clicks land on what was painted. Dialog results come back through
 * OnApplyLineSetting and OnApplyConfigData, both of which repaint and save the parent. Save and
 * Load persist the same settings under "UP" and "DOWN" keys.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using TellaVio.Dialog;
using TellaVio.Drawing;
using Newtonsoft.Json.Linq;

namespace TellaVio.Component
{
    public class Aroon : ChartComponentBase, ObjectListDialogDelegate, LineSettingDialogDelegate
    {
        /// <summary>
        /// The pen and brush of each line always carry the same colour, so the legend text matches
        /// the plotted line; OnApplyLineSetting and Load update both together.
        /// </summary>
        private Pen penUP = new Pen(Color.RoyalBlue);
        private Pen penDOWN = new Pen(Color.Magenta);
        private SolidBrush brushUP = new SolidBrush(Color.RoyalBlue);
        private SolidBrush brushDOWN = new SolidBrush(Color.Magenta);

        /// <summary>
        /// Look-back period shared by both lines. It is edited only through the Up line's dialog
        /// and stored only in the "UP" section of the saved data.
        /// </summary>
        private int count = 10;
        private bool showUP = true;
        private bool showDOWN = true;

        public override bool UseFloatPoint {
            get { return useFloatPoint; }
            // The assigned value is ignored: setting this property always turns float points on.
            set { useFloatPoint = true; }
        }

        public Aroon(StockChart parent) : base(parent)
        {
        }

        public Aroon(StockChart parent, string indicator) : base(parent, indicator)
        {

        }

        public override void Dispose(bool disposing)
        {
            // Each resource is disposed only on the disposing path and then nulled, so a second
            // Dispose call skips it instead of disposing it twice.
            if (disposing && penUP != null) {
                penUP.Dispose();
                penUP = null;
            }
            if (disposing && penDOWN != null) {
                penDOWN.Dispose();
                penDOWN = null;
            }
            if (disposing && brushUP != null) {
                brushUP.Dispose();
                brushUP = null;
            }
            if (disposing && brushDOWN != null) {
                brushDOWN.Dispose();
                brushDOWN = null;
            }
            base.Dispose(disposing);
        }

        public override void OnPaint(PaintEventArgs e)
        {
            // Fixes the scale before anything is measured. With max 100 and min -2 the divisor is
            // 102, so value 0 sits slightly above the panel bottom rather than on it.
            CalcMinMax();

            float calMax = (max - min == 0 ? 1f : max - min);
            int top = paddingTop;
            int left = parent.PaddingLeft;
            int width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            int height = Size.Height - paddingBottom - paddingTop;

            // +++++ y
            float val = unitMax;
            // Walks the labels down from unitMax to unitMin in steps of unit, giving exactly three
            // gridlines here: 100, 50 and 0.
            while (val >= unitMin) {
                float xx = val;
                string zz = "";
                // The G/M/K scaling and the three-decimal format never trigger for this scale of
                // 0–100 in steps of 50, but they keep the label code uniform.
                if (Math.Abs(xx) >= Math.Pow(10, 12)) {
                    xx /= (float)Math.Pow(10, 9.0);
                    zz = "G";
                } else if (Math.Abs(xx) >= Math.Pow(10, 9)) {
                    xx /= (float)Math.Pow(10, 6.0);
                    zz = "M";
                } else if (Math.Abs(xx) >= Math.Pow(10, 6)) {
                    xx /= (float)Math.Pow(10, 3.0);
                    zz = "K";
                }
                string text = (unit < 1 ? xx.ToString("#,##0.000", CultureInfo.InvariantCulture) : xx.ToString("#,##0", CultureInfo.InvariantCulture)) + zz;
                // Maps a value to a pixel row, for example with height 200 and top 10: value 50
                // gives (100 - 50) / 102 * 200 + 10, about 108.
                float y = (max - val) / calMax * height + top;
                SizeF sizeText = e.Graphics.MeasureString(text, parent.FontUse);
                e.Graphics.DrawString(text, parent.FontUse, parent.TextBrush, left - (small ? 4 : 8) - sizeText.Width, y - sizeText.Height / 2 + 1);
                e.Graphics.DrawLine(parent.PenLine, left - 6, y, left, y);
                // The middle line at 50 gets the emphasised pen; the other gridlines are dashed.
                if (val == 50f) {
                    e.Graphics.DrawLine(parent.PenZeroLine, left, y, width + left + parent.PaddingFuture, y);
                } else {
                    e.Graphics.DrawLine(parent.PenDashLine, left, y, width + left + parent.PaddingFuture, y);
                }
                e.Graphics.DrawLine(parent.PenLine, width + left + parent.PaddingFuture, y, width + left + parent.PaddingFuture + 5, y);
                e.Graphics.DrawString(text, parent.FontUse, parent.TextBrush, width + left + parent.PaddingFuture + (small ? 6 : 10), y - sizeText.Height / 2 + 1);
                val -= unit;
            }

            e.Graphics.DrawLine(parent.PenLine, left, Size.Height, width + left + parent.PaddingFuture, Size.Height);

            if (!IsTop) {
                e.Graphics.DrawLine(parent.PenLine, left, 3, width + left + parent.PaddingFuture, 3);
            }

            // The data area starts after the extra left padding, while the axis labels above used
            // the unshifted left edge.
            left = parent.PaddingLeft + parent.PaddingPrev;

            // +++++ data
            e.Graphics.SetClip(new Rectangle(left, 0, width + parent.PaddingFuture, Size.Height));

            int begin = parent.ChartScroll + parent.CountFuture;
            int candleWidth = parent.CandleWidth;
            // This local count is the number of candle slots, including future ones, and hides the
            // period field of the same name inside OnPaint.
            int count = parent.Items.Count + parent.CountFuture;
            int canvasWidth = Math.Min(width, parent.CandleWidth * count);
            // Number of slots that fit, for example width 500, candle width 8 and 40 slots gives
            // canvasWidth 320 and perCount 40.
            int perCount = (int)Math.Ceiling((float)canvasWidth / (float)parent.CandleWidth);

            float prevUP = float.NaN;
            float prevDOWN = float.NaN;
            for (int i = 0; i < perCount; i++) {
                // Slot i counts leftward from the right edge, so after subtracting the scroll
                // offset and future slots, lower item indexes are drawn further right.
                int index = i - parent.ChartScroll - parent.CountFuture;
                if (index >= 0 && index < items.Count) {
                    JObject data = items[index];
                    int x = left + canvasWidth - candleWidth * (i + 1);
                    // Only bars whose slot overlaps the visible width are drawn. prevUP and
                    // prevDOWN carry the last drawn value, so each segment joins this bar's centre
                    // to the centre of the bar one slot to its right.
                    if (x < left + width && x + candleWidth > left) {
                        // A hidden line is skipped entirely, which also keeps its prev value NaN,
                        // so no segment is started for it.
                        if (data["UP"] != null && showUP) {
                            float valUP = (float)data["UP"];
                            if (!float.IsNaN(prevUP)) {
                                e.Graphics.DrawLine(penUP, x + candleWidth / 2, (max - valUP) / calMax * height + top,
                                                          x + candleWidth + candleWidth / 2, (max - prevUP) / calMax * height + top);
                            }
                            prevUP = valUP;
                        }
                        if (data["DOWN"] != null && showDOWN) {
                            float valDOWN = (float)data["DOWN"];
                            if (!float.IsNaN(prevDOWN)) {
                                e.Graphics.DrawLine(penDOWN, x + candleWidth / 2, (max - valDOWN) / calMax * height + top,
                                                            x + candleWidth + candleWidth / 2, (max - prevDOWN) / calMax * height + top);
                            }
                            prevDOWN = valDOWN;
                        }
                    }
                    begin++;
                }
            }

            // Non-crosshair drawings are painted while the clip is active; crosshairs are painted
            // after ResetClip so they can extend over the axis areas.
            foreach (DrawingComponentBase drawing in drawingList) {
                if (!(drawing is CrossLine)) {
                    drawing.OnPaint(e, left, top, canvasWidth, height, calMax, max, candleWidth, parent.ChartScroll + parent.CountFuture);
                }
            }
            e.Graphics.ResetClip();

            foreach (DrawingComponentBase drawing in drawingList) {
                if (drawing is CrossLine) {
                    drawing.OnPaint(e, left, top, canvasWidth, height, calMax, max, candleWidth, parent.ChartScroll + parent.CountFuture);
                }
            }
            OnPaintConfigPanel(e);
        }

        public override int OnPaintConfigPanel(PaintEventArgs e)
        {
            // The legend row continues from where the base class's legend stopped. The position
            // returned at the end lets any later legend text follow on.
            int top = 6;
            int left = base.OnPaintConfigPanel(e);
            SizeF sizeX = e.Graphics.MeasureString("x", parent.FontUse);
            float gap = sizeX.Width + 1;

            if (showUP) {
                SizeF textSize = e.Graphics.MeasureString("Aroon Up(" + count + ")", parent.FontUse);
                // If the label plus its "x" would pass the right padding, the layout wraps to a
                // new row. OnMouseClick repeats this exact test, so the two methods must change
                // together.
                if (left + (int)textSize.Width + gap > Size.Width - parent.PaddingRight) {
                    left = parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }
                // The Up label shows the current period, for example "Aroon Up(10)", so its width,
                // and the position of everything after it, depends on count.
                e.Graphics.DrawString("Aroon Up(" + count + ")", parent.FontUse, brushUP, left, top);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, left + textSize.Width + 1, top);
                left += (int)(textSize.Width + gap + 5);
            }
            if (showDOWN) {
                SizeF textSize = e.Graphics.MeasureString("Aroon Down", parent.FontUse);
                if (left + (int)textSize.Width + gap > Size.Width - parent.PaddingRight) {
                    left = parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("Aroon Down", parent.FontUse, brushDOWN, left, top);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, left + textSize.Width + 1, top);
                left += (int)(textSize.Width + gap + 5);
            }
            return left;
        }

        public override int OnMouseClick(MouseEventArgs e)
        {
            int top = 6;
            // Replays the legend layout from OnPaintConfigPanel with a temporary Graphics, so the
            // hit boxes match the painted text. Each box spans one font height plus 3 pixels.
            int left = base.OnMouseClick(e);
            int x = e.X - Location.X;
            int y = e.Y - Location.Y;

            SizeF textSize;
            Graphics g = parent.CreateGraphics();
            SizeF sizeX = g.MeasureString("x", parent.FontUse);
            float gap = sizeX.Width + 1;
            if (showUP) {
                textSize = g.MeasureString("Aroon Up(" + count + ")", parent.FontUse);
                if (left + (int)textSize.Width + gap > Size.Width - parent.PaddingRight) {
                    left = parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }
                if (x >= left && x < left + textSize.Width && y >= top && y < top + parent.FontUse.Height + 3) {
                    // A click on the label text opens that line's style dialog.
                    OnshowUPSetting();
                }
                // A click on the "x" just right of the label hides that line, then repaints and
                // persists the change.
                if (x >= left + textSize.Width + 1 && x < left + textSize.Width + gap && y >= top && y < top + parent.FontUse.Height + 3) {
                    showUP = false;
                    parent.Invalidate();
                    parent.Save();
                }
                // The position still advances when a line was just hidden during this same click,
                // so the following hit test uses the layout that was on screen.
                left += (int)(textSize.Width + gap + 5);
            }
            if (showDOWN) {
                textSize = g.MeasureString("Aroon Down", parent.FontUse);
                if (left + (int)textSize.Width + gap > Size.Width - parent.PaddingRight) {
                    left = parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }
                if (x >= left && x < left + textSize.Width && y >= top && y < top + parent.FontUse.Height + 3) {
                    OnshowDOWNSetting();
                }
                if (x >= left + textSize.Width + 1 && x < left + textSize.Width + gap && y >= top && y < top + parent.FontUse.Height + 3) {
                    showDOWN = false;
                    parent.Invalidate();
                    parent.Save();
                }
                left += (int)(textSize.Width + gap + 5);
            }
            g.Dispose();
            return left;
        }

        protected override void OnShowConfig()
        {
            // Both rows of the list dialog read as "%K" and "%D", but they map to Up and Down in
            // that order. OnApplyConfigData relies on this order, reading index 0 as Up and index
            // 1 as Down.
            JArray setting = new JArray();
            setting.Add(MakeConfigList("%K", showUP));
            setting.Add(MakeConfigList("%D", showDOWN));
            ObjectListDialog dialog = new ObjectListDialog(setting);
            dialog.Delegate = this;
            if (dialog.ShowDialog() == DialogResult.OK) {
                OnApplyConfigData(dialog.getData());
            }
            dialog.Dispose();
        }

        public void OnApplyConfigData(JArray data)
        {
            // Throws if the returned array has fewer than two entries or lacks a boolean "show"
            // value.
            showUP = (bool)data[0]["show"];
            showDOWN = (bool)data[1]["show"];
            parent.Invalidate();
            parent.Save();
        }

        public override void ShowIndicator(string indicator)
        {
            // Whatever indicator name is passed, both lines become visible again.
            showUP = true;
            showDOWN = true;
        }

        void OnshowUPSetting()
        {
            LineSettingDialog dialog = new LineSettingDialog();
            // The Tag tells OnApplyLineSetting which line the dialog edits: 1 for Up, 2 for Down.
            dialog.Tag = 1;
            dialog.Delegate = this;
            dialog.DefaultColor = Color.RoyalBlue;
            dialog.DefaultType = DashStyle.Solid;
            dialog.DefaultTickness = 1;
            dialog.DefaultFill = Color.Black;
            // Value1 carries the shared period; the default of 10 matches the field's initial
            // value.
            dialog.DefaultValue1 = 10;
            dialog.Color = penUP.Color;
            dialog.Type = penUP.DashStyle;
            dialog.Tickness = (int)penUP.Width;
            dialog.Fill = Color.Black;
            dialog.Value1 = count;
            dialog.ApplyDisable();
            if (dialog.ShowDialog() == DialogResult.OK) {
                OnApplyLineSetting(dialog);
            }
            dialog.Dispose();
        }

        void OnshowDOWNSetting()
        {
            LineSettingDialog dialog = new LineSettingDialog();
            // The Down dialog gets no Value1, so the period cannot be changed from here.
            dialog.Tag = 2;
            dialog.Delegate = this;
            dialog.DefaultColor = Color.Magenta;
            dialog.DefaultType = DashStyle.Solid;
            dialog.DefaultTickness = 1;
            dialog.DefaultFill = Color.Black;
            dialog.Color = penDOWN.Color;
            dialog.Type = penDOWN.DashStyle;
            dialog.Tickness = (int)penDOWN.Width;
            dialog.Fill = Color.Black;
            dialog.ApplyDisable();
            if (dialog.ShowDialog() == DialogResult.OK) {
                OnApplyLineSetting(dialog);
            }
            dialog.Dispose();
        }

        public void OnApplyLineSetting(LineSettingDialog dialog)
        {
            switch((int)dialog.Tag) {
            case 1:
                penUP.Color = dialog.Color;
                brushUP.Color = dialog.Color;
                penUP.DashStyle = dialog.Type;
                penUP.Width = dialog.Tickness;
                // The series is rebuilt from the parent's bars only when the period actually
                // changes. A pure style edit just repaints.
                if (count != dialog.Value1) {
                    count = dialog.Value1;
                    Set(parent.Items);
                }
                break;
            case 2:
                penDOWN.Color = dialog.Color;
                brushDOWN.Color = dialog.Color;
                penDOWN.DashStyle = dialog.Type;
                penDOWN.Width = dialog.Tickness;
                break;
            }
            parent.Invalidate();
            parent.Save();
        }

        public override string MakeCrossLineData(int index)
        {
            // Returns one tab-separated line per visible line with three decimals, for example
            // "Aroon Up\t70.000\n". It returns an empty string when the index has no value or both
            // lines are hidden.
            string result = "";
            if (index >= 0 && index < items.Count) {
                if (items[index]["UP"] != null && showUP) {
                    float val = (float)items[index]["UP"];
                    result += "Aroon Up" + "\t" + val.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
                if (items[index]["DOWN"] != null && showDOWN) {
                    float val = (float)items[index]["DOWN"];
                    result += "Aroon Down" + "\t" + val.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
            }
            return result;
        }

        public override void Set(List<JObject> items)
        {
            // Rebuilds the whole series from the given bars. The result keeps the same indexes as
            // the input, but the last count bars get no entry because a full window of count + 1
            // bars does not fit there.
            this.items.Clear();
            for (int i = items.Count - 1; i >= 0; i--) {
                if (i < items.Count - count) {
                    JObject item = new JObject();
                    int distHigh, distLow;
                    // The window covers bars i through i + count, which is count + 1 bars. Each
                    // distance is measured from bar i toward higher indexes.
                    GetHighLowDistance(items, i, i + count, out distHigh, out distLow);
                    // For example, with count 10 and the highest high 3 bars away from i: (10 - 3)
                    // / 10 * 100 = 70. A high at i gives 100, and a high at the far end of the
                    // window gives 0.
                    item["UP"] = (float)(count - distHigh) / count * 100f;
                    item["DOWN"] = (float)(count - distLow) / count * 100f;
                    // Inserting at the front while walking from the end keeps the output in the
                    // same order as the input.
                    this.items.Insert(0, item);
                }
            }
        }

        /// <summary>
        /// Both searches use strict comparisons, so on ties the first match, the one nearest to
        /// from, wins and gives the smaller distance. Bars need numeric "high" and "low" values, or
        /// the casts throw.
        /// </summary>
        void GetHighLowDistance(List<JObject> items, int from, int to, out int distHigh, out int distLow)
        {
            distHigh = 0;
            distLow = 0;
            float high = float.MinValue;
            float low = float.MaxValue;
            // This local counter is the offset from from and hides the period field of the same
            // name.
            int count = 0;
            for (int i = from; i <= to; i++) {
                float valHigh = (float)items[i]["high"];
                float valLow = (float)items[i]["low"];
                if (valHigh > high) {
                    distHigh = count;
                    high = valHigh;
                }
                if (valLow < low) {
                    distLow = count;
                    low = valLow;
                }
                count++;
            }
        }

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

        void CalcMinMax()
        {
            // These values are fixed whatever the data is, since the values built by Set stay
            // within 0 to 100.
            min = -2f;
            max = 100f;
            unit = 50f;
            unitMin = 0f;
            unitMax = 100f;
        }

        public override void Load(JObject data)
        {
            // Settings are read in order. A missing key or a bad cast stops at that point, leaving
            // the values read so far applied and the rest unchanged.
            try {
                JObject UP = (JObject)data["UP"];
                showUP = (bool)UP["show"];
                // The period is restored from the Up section only, matching where Save writes it.
                count = (int)UP["count"];
                penUP.Color = Color.FromName((string)UP["color"]);
                penUP.DashStyle = (DashStyle)(int)UP["style"];
                penUP.Width = (int)UP["tickness"];
                brushUP.Color = penUP.Color;
                JObject DOWN = (JObject)data["DOWN"];
                showDOWN = (bool)DOWN["show"];
                penDOWN.Color = Color.FromName((string)DOWN["color"]);
                penDOWN.DashStyle = (DashStyle)(int)DOWN["style"];
                penDOWN.Width = (int)DOWN["tickness"];
                brushDOWN.Color = penDOWN.Color;
            } catch (Exception) {
            }
        }

        public override JObject Save()
        {
            // The keys and the "tickness" spelling must stay the same as the ones Load reads. Pen
            // widths are stored truncated to whole numbers.
            JObject result = base.Save();
            JObject UP = new JObject();
            UP["show"] = showUP;
            UP["count"] = count;
            UP["color"] = penUP.Color.Name;
            UP["style"] = (int)penUP.DashStyle;
            UP["tickness"] = (int)penUP.Width;
            result["UP"] = UP;
            JObject DOWN = new JObject();
            DOWN["show"] = showDOWN;
            DOWN["color"] = penDOWN.Color.Name;
            DOWN["style"] = (int)penDOWN.DashStyle;
            DOWN["tickness"] = (int)penDOWN.Width;
            result["DOWN"] = DOWN;
            return result;
        }

        public override JArray GetObjects()
        {
            // Lists only the lines that are currently visible, Up before Down.
            JArray result = new JArray();
            if (showUP) {
                result.Add(MakeObjectItem("Aroon Up", "UP"));
            }
            if (showDOWN) {
                result.Add(MakeObjectItem("Aroon Down", "DOWN"));
            }
            return result;
        }
    }
}
