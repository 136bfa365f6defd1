/*
 * Computes and draws a fast stochastic oscillator pane on a stock chart, with a %K line and a %D
 * line smoothed by an exponential average. Set turns the parent's price rows into per-candle
 * JObjects holding "PK" and "PD", and stores them in the inherited items list that OnPaint and
 * MakeCrossLineData read. OnPaint draws a fixed 0–100 scale with guide lines, then the two lines,
 * then the attached drawings, and ends with the legend. OnPaintConfigPanel and OnMouseClick repeat
 * the same legend layout, so a click can be matched to a label or to its "x" button. Line settings
 * pass through Save and Load as the "PK" and "PD" JSON objects.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace TellaVio.Component
{
    /// <summary>
    /// Stochastic Fast
    /// </summary>
    /// 
    /// ------data format----
    /// %K
    /// %D
    /// 
    /// ------JSon object format------
    /// {
    ///     "PK":float,
    ///     "PD":float,
    /// }
    /// -----------------
    /// 
    public class StochasticFast : ChartComponentBase, TellaVio.Dialog.ObjectListDialogDelegate, TellaVio.Dialog.LineSettingDialogDelegate
    {
        /// <summary>
        /// Pens draw the two lines. The brushes of the same colours draw the legend text, so
        /// OnApplyLineSetting and Load keep each brush's colour equal to its pen's colour.
        /// </summary>
        private Pen penPK = new Pen(Color.RoyalBlue);
        private Pen penPD = new Pen(Color.Magenta);
        private SolidBrush brushPK = new SolidBrush(Color.RoyalBlue);
        private SolidBrush brushPD = new SolidBrush(Color.Magenta);
        
        /// <summary>
        /// countPK is the %K look-back window in candles and countPD is the %D smoothing period.
        /// They default to 5 and 3, the same values the line dialogs offer as defaults.
        /// </summary>
        private int countPK=5;
        private int countPD=3;
        private bool showPK=true;
        private bool showPD=true;

        public StochasticFast(StockChart parent)
            : base(parent)
        {
        }

        public StochasticFast(StockChart parent, string indicator)
            : base(parent, indicator)
        {
        }

        /// <summary>
        /// Frees the GDI pens and brushes only when disposing is true, and nulls each one so a
        /// repeated call skips the objects already freed.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (disposing && penPK != null)
            {
                penPK.Dispose();
                penPK = null;
            }
            if (disposing && penPD != null)
            {
                penPD.Dispose();
                penPD = null;
            }
            if (disposing && brushPK != null)
            {
                brushPK.Dispose();
                brushPK = null;
            }
            if (disposing && brushPD != null)
            {
                brushPD.Dispose();
                brushPD = null;
            }

            base.Dispose(disposing);
        }

        public override void OnPaint(PaintEventArgs e)
        {
            // Resets min/max to the fixed 0–100 range before the range is used. Scale cannot
            // become zero with these values, but the guard still maps a zero span to 1.
            CalcMinMax();

            float scale = this.max - this.min == 0 ? 1 : this.max - this.min;
            int top = paddingTop;
            int originLeft = parent.PaddingLeft;

            //-----draw grid-----
            int width,height;
            int w,scroll,left;
            float prevY,prevY2;

            width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
            height = Size.Height - paddingBottom - paddingTop;

            SizeF size;
            float y3;
            string unitName;
            string str;

            // Walks the scale from 100 down to 0 in steps of 10, but only 80, 50 and 20 get a
            // label and a guide line. For example, with height 200 and top 10, n = 80 lands at
            // (100 − 80) / 100 × 200 + 10 = 50.
            for (float n = unitMax; n >= unitMin; n -= this.unit)
            {
                if (n == 80 || n == 50 || n == 20)
                {
                    float target = n;
                    unitName = "";
                    if (Math.Abs(target) >= 1000000000000)
                    {
                        target /= 1000000000;
                        unitName = "G";
                    }
                    else if (Math.Abs(target) >= 1000000000)
                    {
                        target /= 1000000;
                        unitName = "M";
                    }
                    else if (Math.Abs(target) >= 1000000)
                    {
                        target /= 1000;
                        unitName = "K";
                    }
                    str = (this.unit < 1 ? target.ToString("#,##0.000", CultureInfo.InvariantCulture) : target.ToString("#,##0", CultureInfo.InvariantCulture)) + unitName;

                    y3 = (this.max - n) / scale * height + top;
                    size = e.Graphics.MeasureString(str, parent.FontUse);
                    e.Graphics.DrawString(str, parent.FontUse, parent.TextBrush, (float)originLeft - (small ? 4 : 8) - size.Width, (float)y3 - size.Height / 2 + 1);
                    e.Graphics.DrawLine(parent.PenLine, (float)originLeft - 6, y3, (float)originLeft, y3);

                    // The 50 midline uses the dashed pen, while the 80 and 20 bands use
                    // PenZeroLine. Each band also gets a tick mark and a label on both the left
                    // and the right axis.
                    if (n == 50)
                    {
                        e.Graphics.DrawLine(parent.PenDashLine, (float)originLeft, y3, (float)(width + originLeft + parent.PaddingFuture), y3);
                    }
                    else
                    {
                        e.Graphics.DrawLine(parent.PenZeroLine, (float)originLeft, y3, (float)(width + originLeft + parent.PaddingFuture), y3);
                    }
                    e.Graphics.DrawLine(parent.PenLine, (float)(width + originLeft + parent.PaddingFuture), y3, (float)(width + originLeft + parent.PaddingFuture + 5), y3);
                    e.Graphics.DrawString(str, parent.FontUse, parent.TextBrush, (float)(width + originLeft + parent.PaddingFuture + (small ? 6 : 10)), (float)y3 - size.Height / 2 + 1);
                }
            }
            e.Graphics.DrawLine(parent.PenLine, originLeft, Size.Height, width + originLeft + parent.PaddingFuture, Size.Height);
            if (!IsTop)
            {
                e.Graphics.DrawLine(parent.PenLine, originLeft, 3, width + originLeft + parent.PaddingFuture, 3);
            }

            //-----draw lines-----
            originLeft = parent.PaddingLeft + parent.PaddingPrev;
            // From here on x is measured from PaddingLeft + PaddingPrev. The clip keeps line
            // segments and most drawings inside the plot area.
            e.Graphics.SetClip(new Rectangle(originLeft, 0, this.Size.Width - parent.PaddingLeft - parent.PaddingRight, this.Size.Height));

            scroll = parent.ChartScroll + parent.CountFuture;
            w = parent.CandleWidth;
            int count = parent.Items.Count + parent.CountFuture;
            // mult is the pixel width actually used: the smaller of the plot width and the room
            // the candles plus future slots need. Slot i = 0 sits at the right edge, and each next
            // slot moves one candle width to the left.
            int mult = Math.Min(width, parent.CandleWidth * count);
            prevY=float.NaN;
            prevY2=float.NaN;
            for (int i = 0; i < (int)Math.Ceiling((float)mult / parent.CandleWidth); i++)
            {
                // Converts a screen slot into an index in items by removing the scroll offset and
                // the empty future slots. Slots that map outside items draw nothing.
                int index = i - parent.ChartScroll - parent.CountFuture;
                if (index >= 0 && index < items.Count)
                {
                    JObject item = items[index];

                    left = originLeft + mult - w * (i + 1);
                    if (left < originLeft + width && left + w > originLeft)
                    {
                        if (item["PK"] != null && showPK)
                        {
                            float val = (float)item["PK"];
                            // Each segment runs from this candle's centre to the previous plotted
                            // value, one candle to the right. The NaN start means the first
                            // visible point only records its value and draws no segment.
                            if (!float.IsNaN(prevY))
                            {
                                e.Graphics.DrawLine(penPK, left + w / 2, (max - val) / scale * height + top, left + w + w / 2, (max - prevY) / scale * height + top);
                            }
                            prevY = val;
                        }
                        // %D is drawn the same way as %K, with its own previous value. This
                        // matters because Set leaves "PD" off the last countPD − 1 rows, so its
                        // line can start later than the %K line.
                        if (item["PD"] != null && showPD)
                        {
                            float val = (float)item["PD"];
                            if (!float.IsNaN(prevY2))
                            {
                                e.Graphics.DrawLine(penPD, left + w / 2, (max - val) / scale * height + top, left + w + w / 2, (max - prevY2) / scale * height + top);
                            }
                            prevY2 = val;
                        }
                    }
                    scroll++;
                }
            }

            //---draw drawings---
            foreach (TellaVio.Drawing.DrawingComponentBase drawing in this.drawingList)
            {
                // Drawings other than CrossLine are painted inside the clip. CrossLine drawings
                // are painted after ResetClip so they can reach past the plot area.
                if (!(drawing is TellaVio.Drawing.CrossLine))
                {
                    drawing.OnPaint(e, originLeft, top, mult, height, scale, max, parent.CandleWidth, parent.ChartScroll + parent.CountFuture);
                }
            }
            e.Graphics.ResetClip();
            foreach (TellaVio.Drawing.DrawingComponentBase drawing in this.drawingList)
            {
                if (drawing is TellaVio.Drawing.CrossLine)
                {
                    drawing.OnPaint(e, originLeft, top, mult, height, scale, max, parent.CandleWidth, parent.ChartScroll + parent.CountFuture);
                }
            }

            OnPaintConfigPanel(e);
        }

        /// <summary>
        /// Lays out the legend entries after the base panel content, each followed by an "x" delete
        /// glyph. An entry that would pass the right padding wraps to a new row one font height
        /// plus 3 pixels lower. Returns the next free x.
        /// </summary>
        public override int OnPaintConfigPanel(PaintEventArgs e)
        {
            int top = 6;
            int x = base.OnPaintConfigPanel(e);
            SizeF size = e.Graphics.MeasureString("x", parent.FontUse);
            float deleteWidth = size.Width + 1;

            if (showPK)
            {
                size = e.Graphics.MeasureString("Fast STO %K(" + countPK + ")", parent.FontUse);
                if (x + (int)size.Width + deleteWidth > this.Size.Width - parent.PaddingRight)
                {
                    x = parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("Fast STO %K(" + countPK + ")", parent.FontUse, brushPK, x, top);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, x + size.Width + 1, top);
                x += (int)(size.Width + deleteWidth + 5);
            }
            if (showPD)
            {
                size = e.Graphics.MeasureString("%D(" + countPD + ")", parent.FontUse);
                if (x + (int)size.Width + deleteWidth > this.Size.Width - parent.PaddingRight)
                {
                    x = parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }
                e.Graphics.DrawString("%D(" + countPD + ")", parent.FontUse, brushPD, x, top);
                e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, x + size.Width + 1, top);
                x += (int)(size.Width + deleteWidth + 5);
            }
            return x;
        }

        //---------------
        //---event-------
        //---------------
        public override int OnMouseClick(MouseEventArgs e)
        {
            // Rebuilds exactly the layout of OnPaintConfigPanel to hit-test the click, so any
            // change to label text, spacing or wrapping must be made in both methods. Mouse
            // coordinates are first made relative to this component's location.
            int top = 6;
            int x = base.OnMouseClick(e);
            int mouseX = e.X - this.Location.X;
            int mouseY = e.Y - this.Location.Y;
            Graphics g = parent.CreateGraphics();
            SizeF size = g.MeasureString("x", parent.FontUse);
            float deleteWidth = size.Width + 1;

            if (showPK)
            {
                size = g.MeasureString("Fast STO %K(" + (countPK) + ")", parent.FontUse);
                if (x + (int)size.Width + deleteWidth > this.Size.Width - parent.PaddingRight)
                {
                    x = parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }

                // A click on the label text opens that line's settings dialog. A click on the "x"
                // just after it hides the line, repaints and saves.
                if (mouseX >= x && mouseX < x + size.Width && mouseY >= top && mouseY < top + parent.FontUse.Height + 3)
                {
                    OnshowPKSetting();
                }
                if (mouseX >= x + size.Width + 1 && mouseX < x + size.Width + deleteWidth && mouseY >= top && mouseY < top + parent.FontUse.Height + 3)
                {
                    showPK = false;
                    parent.Invalidate();
                    parent.Save();
                }
                x += (int)(size.Width + deleteWidth + 5);
            }
            if (showPD)
            {
                size = g.MeasureString("%D(" + (countPD) + ")", parent.FontUse);
                if (x + (int)size.Width + deleteWidth > this.Size.Width - parent.PaddingRight)
                {
                    x = parent.PaddingLeft + 5;
                    top += parent.FontUse.Height + 3;
                }
                if (mouseX >= x && mouseX < x + size.Width && mouseY >= top && mouseY < top + parent.FontUse.Height + 3)
                {
                    OnshowPDSetting();
                }
                if (mouseX >= x + size.Width + 1 && mouseX < x + size.Width + deleteWidth && mouseY >= top && mouseY < top + parent.FontUse.Height + 3)
                {
                    showPD = false;
                    parent.Invalidate();
                    parent.Save();
                }
                x += (int)(size.Width + deleteWidth + 5);
            }
            g.Dispose();

            return x;
        }

        /// <summary>
        /// Dialogのコールバック
        /// </summary>
        protected override void OnShowConfig()
        {
            // The list order (%K first, then %D) is the order that OnApplyConfigData reads by
            // position, as data[0] and data[1].
            JArray list = new JArray();
            list.Add(MakeConfigList("%K", showPK));
            list.Add(MakeConfigList("%D", showPD));
            TellaVio.Dialog.ObjectListDialog dialog = new TellaVio.Dialog.ObjectListDialog(list);
            dialog.Delegate = this;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyConfigData(dialog.getData());
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Expects the array that the object-list dialog returns, with a boolean "show" at index 0
        /// for %K and at index 1 for %D. Afterwards it repaints and saves.
        /// </summary>
        public void OnApplyConfigData(JArray data)
        {
            this.showPK = (bool)data[0]["show"];
            this.showPD = (bool)data[1]["show"];

            this.parent.Invalidate();
            this.parent.Save();
        }

        //---設定時の処理---
        public override void ShowIndicator(string indicator)
        {
            // Whatever indicator string is passed, both lines are made visible again.
            this.showPK = true;
            this.showPD = true;
        }

        private void OnshowPKSetting()
        {
            TellaVio.Dialog.LineSettingDialog dialog = new TellaVio.Dialog.LineSettingDialog();
            // The Tag identifies the line being edited. OnApplyLineSetting switches on 1 for %K
            // and 2 for %D. Value1 carries the period.
            dialog.Tag = 1;
            dialog.Delegate = this;
            dialog.DefaultColor = Color.RoyalBlue;
            dialog.DefaultType = DashStyle.Solid;
            dialog.DefaultTickness = 1;
            dialog.DefaultFill = Color.Black;
            dialog.DefaultValue1 = 5;
            dialog.Color = this.penPK.Color;
            dialog.Type = this.penPK.DashStyle;
            dialog.Tickness = (int)penPK.Width;
            dialog.Fill = Color.Black;
            dialog.Value1 = this.countPK;
            dialog.ApplyDisable();

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyLineSetting(dialog);
            }
            dialog.Dispose();
        }

        private void OnshowPDSetting()
        {
            TellaVio.Dialog.LineSettingDialog dialog = new TellaVio.Dialog.LineSettingDialog();
            dialog.Tag = 2;
            dialog.Delegate = this;
            dialog.DefaultColor = Color.Magenta;
            dialog.DefaultType = DashStyle.Solid;
            dialog.DefaultTickness = 1;
            dialog.DefaultFill = Color.Black;
            dialog.DefaultValue1 = 3;
            dialog.Color = this.penPD.Color;
            dialog.Type = this.penPD.DashStyle;
            dialog.Tickness = (int)penPD.Width;
            dialog.Fill = Color.Black;
            dialog.Value1 = this.countPD;
            dialog.ApplyDisable();

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyLineSetting(dialog);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Copies colour, dash style and width into the chosen pen, and the colour into the
        /// matching brush. A changed period reruns Set on the parent's items, which rebuilds both
        /// %K and %D, because %D is computed from %K.
        /// </summary>
        public void OnApplyLineSetting(TellaVio.Dialog.LineSettingDialog dialog)
        {
            switch ((int)dialog.Tag)
            {
                case 1:
                    this.penPK.Color = dialog.Color;
                    this.brushPK.Color = dialog.Color;
                    this.penPK.DashStyle = dialog.Type;
                    this.penPK.Width = (float)dialog.Tickness;
                    if (this.countPK != dialog.Value1)
                    {
                        this.countPK = dialog.Value1;
                        Set(this.parent.Items);
                    }
                    break;
                case 2:
                    this.penPD.Color = dialog.Color;
                    this.brushPD.Color = dialog.Color;
                    this.penPD.DashStyle = dialog.Type;
                    this.penPD.Width = (float)dialog.Tickness;
                    if (this.countPD != dialog.Value1)
                    {
                        this.countPD = dialog.Value1;
                        Set(this.parent.Items);
                    }
                    break;
            }

            this.parent.Invalidate();
            this.parent.Save();
        }

        //------------------
        //---CrossLine用----
        //------------------
        public override string MakeCrossLineData(int index)
        {
            // Gives one tab-separated "name\tvalue" line per visible series that has a value at
            // index, with three decimals. Returns an empty string for an index outside items.
            string str = "";

            if (index >= 0 && index < items.Count)
            {
                if (items[index]["PK"] != null && showPK)
                {
                    float val = (float)items[index]["PK"];
                    str += "Fast STO %K\t" + val.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
                if (items[index]["PD"] != null && showPD)
                {
                    float val = (float)items[index]["PD"];
                    str += "Fast STO %D\t" + val.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
                }
            }
            return str;
        }

        /// <summary>
        /// チャートのデータを計算して抜き出す
        /// </summary>
        /// <param name="items"></param>
        public override void Set(List<JObject> items)
        {
            // Rebuilds items from scratch. Row i looks at source rows i through i + countPK − 1,
            // so rows too close to the end of the list to fill a full window are skipped. Walking
            // backward while inserting at 0 keeps this.items[j] aligned with source row j. For
            // example, 7 rows with countPK = 5 give 3 rows, for source rows 0–2.
            this.items.Clear();
            for (int i = items.Count - 1; i >= 0; i--)
            {
                //---%K
                float close=(float)items[i]["last"];
                float low;
                float high;

                //---calc Highest Highest low
                if (i < items.Count - this.countPK + 1)
                {
                    this.GetHighLow(items, i, i + this.countPK - 1,out low,out high);
                    JObject r1 = new JObject();

                    // %K = (close − lowest low) / (highest high − lowest low) × 100. For example,
                    // with high 110, low 100 and close 105 the result is 50. A flat window uses a
                    // divisor of 1 instead of 0.
                    float den = high - low;
                    if (den == 0) den = 1;
                    r1["PK"] = (close - low) / den * 100;

                    this.items.Insert(0, r1);
                }
            }

            //---%D(EMA)
            float prev2 = 0;
            // The EMA weight 2 / (countPD + 1) is 0.5 for the default period of 3. The loop seeds
            // the average with the raw %K of the last row and then moves toward index 0.
            float mult = 2.0f / (this.countPD + 1);
            for (int i = this.items.Count - 1; i >= 0; i--)
            {
                float close = (float)this.items[i]["PK"];

                //---calc EMA
                if (i < this.items.Count-1)
                {
                    close = mult * (close - prev2) + prev2;
                }

                //---calc EMA
                if (i < this.items.Count - this.countPD + 1)
                {
                    this.items[i]["PD"] = close;
                }
                prev2 = close;
            }
        }

        /// <summary>
        /// Scans the inclusive range from..to and returns the smallest "low" and the largest
        /// "high". The caller receives them as low and high, in that order.
        /// </summary>
        private void GetHighLow(List<JObject> items, int from, int to,out float min,out float max)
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
        /// The incremental add overrides do nothing, so new rows only appear in this indicator when
        /// Set runs again.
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
        /// The stochastic is bounded 0–100, so the range and the 10-step grid are fixed rather than
        /// taken from the data.
        /// </summary>
        private void CalcMinMax()
        {
            min = 0;
            max = 100;
            unit = 10;
            unitMin = 0;
            unitMax = 100;

        }
        /// <summary>
        /// Load後のコールバック
        /// </summary>
        public override void Load(JObject data)
        {
            // Reads the same keys that Save writes, and colours are restored by name with
            // Color.FromName. Any missing key or bad value throws, and the exception is discarded.
            // Fields assigned before that point keep their loaded values and the rest keep their
            // current ones.
            try
            {
                JObject mac;

                mac = (JObject)data["PK"];
                this.showPK = (bool)mac["show"];
                this.countPK = (int)mac["count"];
                this.penPK.Color = Color.FromName((string)mac["color"]);
                this.penPK.DashStyle = (DashStyle)(int)mac["style"];
                this.penPK.Width = (int)mac["tickness"];
                this.brushPK.Color = penPK.Color;

                mac = (JObject)data["PD"];
                this.showPD = (bool)mac["show"];
                this.countPD = (int)mac["count"];
                this.penPD.Color = Color.FromName((string)mac["color"]);
                this.penPD.DashStyle = (DashStyle)(int)mac["style"];
                this.penPD.Width = (int)mac["tickness"];
                this.brushPD.Color = penPD.Color;
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Save前のコールバック
        /// </summary>
        public override JObject Save()
        {
            JObject data = base.Save();
            JObject mac;

            mac = new JObject();
            mac["show"] = this.showPK;
            mac["count"] = this.countPK;
            mac["color"] = this.penPK.Color.Name;
            mac["style"] = (int)this.penPK.DashStyle;
            // Pen width is stored as an integer, so a fractional width is cut down when saved.
            mac["tickness"] = (int)this.penPK.Width;
            data["PK"] = mac;

            mac = new JObject();
            mac["show"] = this.showPD;
            mac["count"] = this.countPD;
            mac["color"] = this.penPD.Color.Name;
            mac["style"] = (int)this.penPD.DashStyle;
            mac["tickness"] = (int)this.penPD.Width;
            data["PD"] = mac;

            return data;
        }

        /// <summary>
        /// Only visible lines are listed, each with a display label and its JSON key.
        /// </summary>
        public override JArray GetObjects()
        {
            JArray list = new JArray();
            if (this.showPK)
            {
                list.Add(MakeObjectItem("%K", "PK"));
            }
            if (this.showPD)
            {
                list.Add(MakeObjectItem("%D", "PD"));
            }
            return list;
        }

        public override bool UseFloatPoint
        {
            // Any assignment, true or false, sets useFloatPoint to true.
            set
            {
                this.useFloatPoint = true;
            }
            get
            {
                return this.useFloatPoint;
            }
        }
    }
}
