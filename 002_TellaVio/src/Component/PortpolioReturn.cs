/*
 * Plots two series from a list of JSON rows: the closing price ("last") and a value line
 * ("adjVal"). Set derives "adjVal" by scaling each "val" so that the largest "val" lands on that
 * row's close. On each paint, CalcMinMax first scans the visible columns to fix the vertical range
 * and the tick step. OnPaint then draws the axis, the grid and both lines, and OnPaintConfigPanel
 * draws the legend. OnMouseClick repeats the legend layout to hit-test clicks, which open a
 * line-setting dialog or hide a series. Visibility and pen settings go through Save and Load, and
 * every change calls parent.Save.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TellaVio.Dialog;
using TellaVio.Drawing;

namespace TellaVio.Component
{
    /// <summary>
    /// Value List Component
    /// </summary>
    public class PortpolioReturn : ChartComponentBase, ObjectListDialogDelegate, LineSettingDialogDelegate
    {
        /// <summary>
        /// The pen draws the line. The matching brush draws the legend label in the same colour, so
        /// OnApplyLineSetting and Load always set both.
        /// </summary>
        Pen penClose = new Pen(Color.RoyalBlue);
        Pen penValue = new Pen(Color.Magenta);
        SolidBrush brushClose = new SolidBrush(Color.RoyalBlue);
        SolidBrush brushValue = new SolidBrush(Color.Magenta);

        /// <summary>
        /// These flags gate the line, its legend entry, its crosshair readout and its GetObjects
        /// entry. They are persisted by Save.
        /// </summary>
        bool showClose = true;
        bool showValue = true;

        public PortpolioReturn(StockChart parent)
            : base(parent)
        {

        }

        public PortpolioReturn(StockChart parent, string indicator)
            : base(parent, indicator)
        {
        }

        public override void Dispose(bool disposing)
        {
            // Each object is released only when disposing is true and is then set to null, so a
            // second call skips it.
            if (disposing && (penClose != null)) { penClose.Dispose(); penClose = null; }
            if (disposing && (penValue != null)) { penValue.Dispose(); penValue = null; }
            if (disposing && (brushClose != null)) { brushClose.Dispose(); brushClose = null; }
            if (disposing && (brushValue != null)) { brushValue.Dispose(); brushValue = null; }

            base.Dispose(disposing);
        }

        /// <summary>
        ///  Paint
        /// </summary>
        public override void OnPaint(PaintEventArgs e)
        {
            // Recomputes max, min, unit, unitMax and unitMin from the rows currently visible,
            // before any of them are used below.
            CalcMinMax();

            // Falls back to 1 when the range is empty, so the value-to-pixel division below never
            // divides by zero.
            float unitPer = max - min == 0 ? 1 : max - min;
            int top = paddingTop;

            int left = parent.PaddingLeft;
            // Plot width excludes the left, right and future paddings. The grid lines still extend
            // across PaddingFuture.
            int width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            int height = Size.Height - paddingBottom - paddingTop;

            // Walks tick values from unitMax down to unitMin in steps of unit. Each tick gets a
            // label on both sides and a horizontal grid line.
            float value = unitMax;
            while (value >= unitMin)
            {
                float valueDisplay = value;
                string prefix = "";
                // Large magnitudes are shortened, for example 2,500,000 becomes 2,500 with "K"
                // appended. The suffix is appended whatever the number format is.
                if (Math.Abs(valueDisplay) >= 1000000000000)
                {
                    valueDisplay = valueDisplay / 1000000000.0f;
                    prefix = "G";
                }
                else if (Math.Abs(valueDisplay) >= 1000000000)
                {
                    valueDisplay = valueDisplay / 1000000.0f;
                    prefix = "M";
                }
                else if (Math.Abs(valueDisplay) >= 1000000)
                {
                    valueDisplay = valueDisplay / 1000.0f;
                    prefix = "K";
                }
                string textValue = (unit < 1 ? valueDisplay.ToString("#,##0.000", System.Globalization.CultureInfo.InvariantCulture) : valueDisplay.ToString("#,##0", System.Globalization.CultureInfo.InvariantCulture)) + prefix;

                // Maps a value to a pixel row. For example, with max 42, min -2, height 220 and
                // top 10, the value 32 gives (42 - 32) / 44 * 220 + 10 = 60.
                float y = (max - value) / unitPer * height + top;
                SizeF size = e.Graphics.MeasureString(textValue, parent.FontUse);
                e.Graphics.DrawString(textValue, parent.FontUse, parent.TextBrush, left - (small ? 4 : 8) - size.Width, y - size.Height / 2 + 1.0f);
                e.Graphics.DrawLine(parent.PenLine, left - 6, y, left, y);
                // The tick at exactly zero gets the zero-line pen. All other ticks get the dashed
                // grid pen.
                if (value == 0)
                {
                    e.Graphics.DrawLine(parent.PenZeroLine, left, y, width + left + parent.PaddingFuture, y);
                }
                else
                {
                    e.Graphics.DrawLine(parent.PenDashLine, left, y, width + left + parent.PaddingFuture, y);
                }
                e.Graphics.DrawLine(parent.PenLine, width + left + parent.PaddingFuture, y, width + left + parent.PaddingFuture + 5, y);
                e.Graphics.DrawString(textValue, parent.FontUse, parent.TextBrush, width + left + parent.PaddingFuture + (small ? 6 : 10), y - size.Height / 2 + 1.0f);

                value -= unit;
            }
            // Draws a border line along the bottom edge. A top border is added only when this
            // panel is not the topmost one.
            e.Graphics.DrawLine(parent.PenLine, left, Size.Height, width + left + parent.PaddingFuture, Size.Height);
            if (!IsTop)
            {
                e.Graphics.DrawLine(parent.PenLine, left, 3, width + left + parent.PaddingFuture, 3);
            }

            // From here, x positions start after PaddingPrev. The clip keeps line segments and
            // drawings inside the plot area.
            left = parent.PaddingLeft + parent.PaddingPrev;
            e.Graphics.SetClip(new Rectangle(left, 0, width + parent.PaddingFuture, Size.Height));

            int i = parent.ChartScroll + parent.CountFuture;
            int candleWidth = parent.CandleWidth;
            int count = parent.Items.Count + parent.CountFuture;
            int max_x = Math.Min(width, parent.CandleWidth * count);
            float prev_close = float.NaN;
            float prev_val = float.NaN;
            // Column x counts from the right edge, so x = 0 is the rightmost slot. For example,
            // max_x 500 with candleWidth 8 gives ceil(62.5) = 63 columns.
            for (int x = 0; x < (int)Math.Ceiling((float)max_x / parent.CandleWidth); x++)
            {
                // Slots whose index falls outside items are skipped. With CountFuture 2 and
                // ChartScroll 0, columns 0 and 1 stay empty.
                int pos = x - parent.ChartScroll - parent.CountFuture;
                if (pos >= 0 && pos < items.Count)
                {
                    JObject item = items[pos];
                    int posX = left + max_x - (candleWidth * (x + 1));

                    // Accepts columns that are even partly inside the plot width.
                    if (posX < left + width && posX + candleWidth > left)
                    {
                        // Each segment joins this column's centre to the centre of the previously
                        // handled column on its right, whose value is in prev_close. A row without
                        // "last" does not reset prev_close, so the line bridges it.
                        if (item["last"] != null && showClose)
                        {
                            float value2 = (float)item["last"];
                            if (!float.IsNaN(prev_close))
                            {
                                e.Graphics.DrawLine(penClose, posX + candleWidth / 2, (max - value2) / unitPer * height + top, posX + candleWidth + candleWidth / 2, (max - prev_close) / unitPer * height + top);
                            }
                            prev_close = value2;
                        }

                        // Same scheme as the close line, using the scaled "adjVal" field and its
                        // own previous value.
                        if (item["adjVal"] != null && showValue)
                        {
                            float value2 = (float)item["adjVal"];
                            if (!float.IsNaN(prev_val))
                            {
                                e.Graphics.DrawLine(penValue, posX + candleWidth / 2, (max - value2) / unitPer * height + top, posX + candleWidth + candleWidth / 2, (max - prev_val) / unitPer * height + top);
                            }
                            prev_val = value2;
                        }
                    }

                    i++;
                }
            }

            // Drawing objects other than the crosshair are painted while the clip is still active.
            foreach (DrawingComponentBase component in drawingList)
            {
                if (!(component is CrossLine))
                {
                    component.OnPaint(e, left, top, max_x, height, unitPer, max, candleWidth, parent.ChartScroll + parent.CountFuture);
                }
            }

            // The crosshair is painted after the clip is cleared, so it can reach into the
            // margins.
            e.Graphics.ResetClip();

            foreach (DrawingComponentBase component in drawingList)
            {
                if (component is CrossLine)
                {
                    component.OnPaint(e, left, top, max_x, height, unitPer, max, candleWidth, parent.ChartScroll + parent.CountFuture);
                }
            }

            // Valueのコンフィグを描く
            OnPaintConfigPanel(e);
        }

        /// <summary>
        ///  Valueのコンフィグを描く
        /// </summary>
        public override int OnPaintConfigPanel(PaintEventArgs e)
        {
            // The legend starts right after whatever the base class drew, at a fixed top of 6. It
            // lays out "Close" and then "Value", each followed by an "x" delete mark.
            int top = 6;
            int left = base.OnPaintConfigPanel(e);

            SizeF size = e.Graphics.MeasureString("x", parent.FontUse);
            float delWidth = size.Width + 1;

            if (showClose)
            {
                size = e.Graphics.MeasureString("Close", parent.FontUse);
                // If the label and its "x" would pass the right padding, the layout wraps to a new
                // row one font height plus 3 pixels lower. OnMouseClick must repeat exactly this
                // arithmetic to find the same boxes.
                if (left + (int)size.Width + delWidth > Size.Width - parent.PaddingRight)
                {
                    left = parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("Close", parent.FontUse, brushClose, left, top);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, left + size.Width + 1, top);
                left += (int)(size.Width + delWidth + 5);
            }

            if (showValue)
            {
                size = e.Graphics.MeasureString("Value", parent.FontUse);
                if (left + (int)size.Width + delWidth > Size.Width - parent.PaddingRight)
                {
                    left = parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("Value", parent.FontUse, brushValue, left, top);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, left + size.Width + 1, top);
                left += (int)(size.Width + delWidth + 5);
            }
            // Returns the next free x position so that further entries can continue the row.
            return left;
        }

        /// <summary>
        /// Click
        /// </summary>
        public override int OnMouseClick(MouseEventArgs e)
        {
            // Rebuilds the legend layout from OnPaintConfigPanel step by step. A click is compared
            // against the boxes the user last saw.
            int top = 6;
            int left = base.OnMouseClick(e);

            // Converts the click position to coordinates local to this panel, matching the
            // coordinates the legend was drawn in.
            int posX = e.X - Location.X;
            int posY = e.Y - Location.Y;

            // A temporary Graphics supplies the same text measurements as painting. It is disposed
            // before returning.
            Graphics graphics = parent.CreateGraphics();
            SizeF size = graphics.MeasureString("x", parent.FontUse);
            float delWidth = size.Width + 1;

            if (showClose)
            {
                size = graphics.MeasureString("Close", parent.FontUse);
                if (left + (int)size.Width + delWidth > Size.Width - parent.PaddingRight)
                {
                    left = parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }
                // A click on the label opens the line-setting dialog for the close pen.
                if (posX >= left && posX < left + size.Width && posY >= top && posY < top + parent.FontUse.Height + 3)
                {
                    OnShowLineSetting();
                }
                // A click on the "x" hides the series and persists the change. Layout continues
                // with the old positions, so the "Value" test below still matches what was on
                // screen.
                if (posX >= left + size.Width + 1 && posX < left + size.Width + delWidth && posY >= top && posY < top + parent.FontUse.Height + 3)
                {
                    showClose = false;
                    parent.Invalidate();
                    parent.Save();
                }
                left += (int)(size.Width + delWidth + 5);
            }

            if (showValue)
            {
                size = graphics.MeasureString("Value", parent.FontUse);
                if (left + (int)size.Width + delWidth > Size.Width - parent.PaddingRight)
                {
                    left = parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }
                // A click on the "Value" label opens the dialog for the value pen.
                if (posX >= left && posX < left + size.Width && posY >= top && posY < top + parent.FontUse.Height + 3)
                {
                    OnShowSignalSetting();
                }
                if (posX >= left + size.Width + 1 && posX < left + size.Width + delWidth && posY >= top && posY < top + parent.FontUse.Height + 3)
                {
                    showValue = false;
                    parent.Invalidate();
                    parent.Save();
                }
                left += (int)(size.Width + delWidth + 5);
            }
            graphics.Dispose();

            return left;
        }

        /// <summary>
        /// Config表示
        /// </summary>
        protected override void OnShowConfig()
        {
            // The list order is fixed, Close first and then Value, because OnApplyConfigData reads
            // the entries back by index.
            JArray data = new JArray();
            data.Add(MakeConfigList("Close", showClose));
            data.Add(MakeConfigList("Value", showValue));

            ObjectListDialog dialog = new ObjectListDialog(data);
            dialog.Delegate = this;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyConfigData(dialog.getData());
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Config適用
        /// </summary>
        /// <param name="data">Configデータ</param>
        public void OnApplyConfigData(JArray data)
        {
            // Entry 0 is Close and entry 1 is Value, matching the order built in OnShowConfig. A
            // missing or non-boolean "show" makes the cast throw.
            showClose = (bool)data[0]["show"];
            showValue = (bool)data[1]["show"];

            parent.Invalidate();
            parent.Save();
        }

        public override void ShowIndicator(string indicator)
        {
            // Re-shows both lines whatever the indicator argument is.
            showClose = true;
            showValue = true;
        }


        #region Line setting Dialog

        /// <summary>
        /// Show setting changed dialog
        /// </summary>
        private void OnShowLineSetting()
        {
            LineSettingDialog dialog = new LineSettingDialog();
            // Tag 1 tells OnApplyLineSetting that this dialog edits the close pen.
            dialog.Tag = 1;
            dialog.Delegate = this;
            dialog.DefaultColor = Color.RoyalBlue;
            dialog.DefaultType = DashStyle.Solid;
            dialog.DefaultTickness = 1;
            dialog.DefaultFill = Color.Black;
            dialog.Color = penClose.Color;
            dialog.Type = penClose.DashStyle;
            // The dialog works in whole pixels, so a fractional pen width is truncated here.
            dialog.Tickness = (int)penClose.Width;
            dialog.Fill = Color.Black;
            dialog.ApplyDisable();

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyLineSetting(dialog);
            }
            dialog.Dispose();
        }

        private void OnShowSignalSetting()
        {
            LineSettingDialog dialog = new LineSettingDialog();
            // Tag 2 routes the result to the value pen.
            dialog.Tag = 2;
            dialog.Delegate = this;
            dialog.DefaultColor = Color.Magenta;
            dialog.DefaultType = DashStyle.Solid;
            dialog.DefaultTickness = 1;
            dialog.DefaultFill = Color.Black;
            dialog.Color = penValue.Color;
            dialog.Type = penValue.DashStyle;
            dialog.Tickness = (int)penValue.Width;
            dialog.Fill = Color.Black;
            dialog.ApplyDisable();

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyLineSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Apply setting changed dialog
        /// </summary>
        public void OnApplyLineSetting(LineSettingDialog dialog)
        {
            // Only tags 1 and 2 change a pen. Any other tag still repaints and saves.
            switch ((int)dialog.Tag)
            {
                case 1:
                    penClose.Color = dialog.Color;
                    // The brush is kept the same colour as the pen so the legend label matches its
                    // line.
                    brushClose.Color = dialog.Color;
                    penClose.DashStyle = dialog.Type;
                    penClose.Width = dialog.Tickness;
                    break;
                case 2:
                    penValue.Color = dialog.Color;
                    brushValue.Color = dialog.Color;
                    penValue.DashStyle = dialog.Type;
                    penValue.Width = dialog.Tickness;
                    break;
            }
            parent.Invalidate();
            parent.Save();
        }

        #endregion


        public override string MakeCrossLineData(int index)
        {
            string result = "";

            // Builds tab-separated "name, value" lines with three decimals for the crosshair
            // readout. An index outside items returns an empty string.
            if (index >= 0 && index < items.Count)
            {
                if (items[index]["last"] != null && showClose)
                {
                    float value = (float)items[index]["last"];
                    result = result + "Close" + "\t" + value.ToString("#,##0.000", System.Globalization.CultureInfo.InvariantCulture) + "\n";
                }
                // The readout shows the unscaled "val", while the plotted line uses "adjVal".
                if (items[index]["val"] != null && showValue)
                {
                    float value = (float)items[index]["val"];
                    result = result + "Value" + "\t" + value.ToString("#,##0.000", System.Globalization.CultureInfo.InvariantCulture) + "\n";
                }
            }

            return result;
        }

        /// <summary>
        ///  データセット
        /// </summary>
        /// <param name="items"></param>
        public override void Set(List<JObject> items)
        {
            // Replaces the stored rows with new copies; the incoming objects are left unchanged.
            this.items.Clear();
            // Finds the largest "val" across all rows. A maximum of exactly 0 becomes 1 so the
            // division below is defined.
            float max_val = float.MinValue;
            foreach (JObject item in items)
            {
                max_val = Math.Max(max_val, (float)item["val"]);
            }
            if (max_val == 0)
            {
                max_val = 1;
            }
            foreach (JObject orgitem in items)
            {
                JObject item = new JObject();
                float last = (float)orgitem["last"];
                float val = (float)orgitem["val"];
                // Scales val by the largest val and then by this row's close. For example, val 20,
                // largest val 40 and last 100 give adjVal 50.
                item["adjVal"] = val / max_val * last;
                item["last"] = last;
                item["val"] = val;
                this.items.Add(item);
            }
        }

        /// <summary>
        /// データを最初に追加
        /// </summary>
        /// <param name="items">価格データ</param>
        public override void AddFirst(List<JObject> items)
        {
        }

        /// <summary>
        /// データを最後に追加
        /// </summary>
        /// <param name="items">価格データ</param>
        public override void AddLast(List<JObject> items)
        {
        }

        /// <summary>
        /// データを最初に追加
        /// </summary>
        /// <param name="item"></param>
        public override void AddFirst(JObject item)
        {
        }

        /// <summary>
        /// データを最後に追加
        /// </summary>
        /// <param name="item">価格データ</param>
        public override void AddLast(JObject item)
        {
        }

        /// <summary>
        /// 最大値・最小値を計算
        /// </summary>
        private void CalcMinMax()
        {
            // Uses the same column walk and visibility test as OnPaint, so the range covers
            // exactly the rows that will be drawn.
            int i = parent.ChartScroll + parent.CountFuture;
            int candleWidth = parent.CandleWidth;
            int width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            float max = float.MinValue;
            float min = float.MaxValue;
            bool hasData = false;

            int count = parent.Items.Count + parent.CountFuture;
            int max_x = Math.Min(width, parent.CandleWidth * count);
            for (int x = 0; x < (int)Math.Ceiling((float)max_x / parent.CandleWidth); x++)
            {
                int pos = x - parent.ChartScroll - parent.CountFuture;
                if (pos >= 0 && pos < items.Count)
                {
                    JObject item = items[pos];
                    int posX = width + parent.PaddingLeft - (candleWidth * (x + 1));

                    if (posX < width + parent.PaddingLeft && posX + candleWidth > parent.PaddingLeft)
                    {
                        // Both series feed one shared range, because both are drawn against a
                        // single axis.
                        if (item["last"] != null)
                        {
                            float value = (float)item["last"];
                            if (value > max) { max = value; }
                            if (value < min) { min = value; }
                            hasData = true;
                        }

                        if (item["adjVal"] != null)
                        {
                            float value = (float)item["adjVal"];
                            if (value > max) { max = value; }
                            if (value < min) { min = value; }
                            hasData = true;
                        }
                    }

                    i++;
                }
            }

            // With no visible data, max, min and the unit fields keep their values from the
            // previous call.
            if (hasData)
            {
                float diff = max - min;
                // A flat range is widened toward zero. A positive value gets min 0, a negative
                // value gets max 0, and zero itself gets 0 to 50.
                if (diff == 0)
                {
                    if (max > 0)
                    {
                        min = 0;
                    }
                    else if (max < 0)
                    {
                        max = 0;
                    }
                    else
                    {
                        max = 50;
                        min = 0;
                    }
                    diff = max - min;
                }

                // Scales diff into (5, 50] by powers of ten. unit becomes mul / div. For example,
                // diff 40 goes to 400 with div 10, then back to 40 with mul 10, so unit is 1.
                float div = 1;
                while (diff < 50)
                {
                    diff *= 10;
                    div *= 10;
                }
                float mul = 1;
                while (diff > 50)
                {
                    diff /= 10;
                    mul *= 10;
                }

                unit = mul;
                unit /= div;
                // Pads both ends by 5% of the scaled diff, not the raw range. For example, diff 40
                // adds 2 on each side.
                float diffVal = Math.Abs(diff * 5 / 100.0f);

                max += diffVal;
                min -= diffVal;

                // Snaps the first and last tick inward onto multiples of unit.
                unitMax = (float)Math.Floor(max / unit) * unit;
                unitMin = (float)Math.Ceiling(min / unit) * unit;

                int len = (int)((unitMax - unitMin) / unit);

                // Doubles the step until the tick count is at most 5, or 3 on a small panel. For
                // example, range -2 to 42 with unit 1 gives 44 ticks, then 22, 11, 5 and 2, ending
                // with unit 16.
                int maxLines = IsBig ? 5 : 3;
                while (len > maxLines)
                {
                    unit *= 2;
                    len = (int)((unitMax - unitMin) / unit);
                }

                // When the range crosses zero, the ticks are snapped again with the final unit so
                // that one of them falls on zero. With unit 16, 42 and -2 become 32 and 0.
                if (unitMax > 0 && unitMin < 0)
                {
                    unitMax = (float)Math.Floor(max / unit) * unit;
                    unitMin = (float)Math.Ceiling(min / unit) * unit;
                }

                // Stores the padded bounds, not the tick bounds. OnPaint maps pixels from these.
                this.max = max;
                this.min = min;
            }
        }

        /// <summary>
        ///  パラメータをアプリケーションの状態から読込む
        /// </summary>
        public override void Load(JObject data)
        {
            try
            {
                // Reads the keys written by Save. Any missing key or failed cast skips the rest,
                // leaving later settings at their current values.
                JObject close = (JObject)data["close"];

                showClose = (bool)close["show"];
                // Colours are stored by name and rebuilt with Color.FromName. The brush is set
                // from the pen so that both stay in the same colour.
                penClose.Color = Color.FromName((string)close["color"]);
                penClose.DashStyle = (DashStyle)(int)close["style"];
                penClose.Width = (int)close["tickness"];
                brushClose.Color = penClose.Color;

                JObject value = (JObject)data["value"];

                showValue = (bool)value["show"];
                penValue.Color = Color.FromName((string)value["color"]);
                penValue.DashStyle = (DashStyle)(int)value["style"];
                penValue.Width = (int)value["tickness"];
                brushValue.Color = penValue.Color;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///  パラメータをアプリケーションの状態に保存
        /// </summary>
        /// <returns>JSONコンフィグオブジェクト</returns>
        public override JObject Save()
        {
            // Adds the two line settings under "close" and "value" to the base configuration. The
            // key names must match those read by Load.
            JObject items = base.Save();

            JObject close = new JObject();
            close["show"] = showClose;
            // Width is stored as an integer, matching the whole-pixel widths the dialog produces.
            close["color"] = penClose.Color.Name;
            close["style"] = (int)penClose.DashStyle;
            close["tickness"] = (int)penClose.Width;
            items["close"] = close;

            JObject value = new JObject();
            value["show"] = showValue;
            value["color"] = penValue.Color.Name;
            value["style"] = (int)penValue.DashStyle;
            value["tickness"] = (int)penValue.Width;
            items["value"] = value;

            return items;
        }

        /// <summary>
        /// Indicator editable object list
        /// </summary>
        public override JArray GetObjects()
        {
            JArray list = new JArray();

            // Only visible series are listed. Each pairs its legend label with the row field it is
            // drawn from, "last" or "adjVal".
            if (showClose)
            {
                list.Add(MakeObjectItem("Close", "last"));
            }
            if (showValue)
            {
                list.Add(MakeObjectItem("Value", "adjVal"));
            }

            return list;
        }

        public override bool UseFloatPoint
        {
            get { return useFloatPoint; }
            set { useFloatPoint = true; }
        }
    }
}
