/*
 * Shows a grid of recent trades under a one-row header, with one slot of the items dictionary per
 * visible row. onMeasure must run first, because it sets maxCell and every variable column width
 * that the other methods rely on. Trade batches arrive as pipe-separated text. set_items queues
 * parsed rows for doRun, which applies them on the UI thread through applyItem. setDirectData
 * applies rows at once through addItem and then asks for a repaint through drawRow. In shift mode
 * slot 0 always holds the newest trade. In circular mode circularIndex is the next slot to
 * overwrite, so the newest trade sits just before it.
 */
using System;
using System.Drawing;
using System.Collections.Concurrent;
using System.Xml;
using dravirex.widget;
using App.Controls2;
using AppContext = App.Controls2.AppContext;
using System.Threading;
using System.Windows.Forms;
using System.Globalization;

namespace idstockcore.widget {

    public class IDStockRunningTrade : MPEView {

        protected Font font;
        protected SolidBrush bgHeaderBrush;
        protected Pen borderHeaderPen;
        protected SolidBrush bgCellBrush;
        protected Pen borderCellPen;
        protected SolidBrush bgCellHLBrush;
        protected SolidBrush textBrush;
        protected SolidBrush textGreenBrush;
        protected SolidBrush textRedBrush;
        protected SolidBrush textYellowBrush;
        /// <summary>
        /// Number of data rows, set in onMeasure and capped at 30. While it is 0, the shift loops
        /// copy nothing and the circular index is never wrapped.
        /// </summary>
        protected int maxCell = 0;
        /// <summary>
        /// Maps a row slot to its 12 display fields. An empty array marks a blank slot that onPaint
        /// skips.
        /// </summary>
        protected ConcurrentDictionary<int, string[]> items = new ConcurrentDictionary<int, string[]>();
        /// <summary>
        /// Rows parsed by set_items wait here until doRun dequeues them; it is drained whenever
        /// set_items clears the grid.
        /// </summary>
        protected ConcurrentQueue<string[]> queue = new ConcurrentQueue<string[]>();
        protected int heightCell = 0;
        protected int widthTime = 0;
        protected int widthCode = 0;
        protected int widthPrice = 0;
        protected int widthChange = 0;       // 상하한 + 전일대비
        /// <summary>
        /// widthChange is split into the arrow column (widthChangeFluct), the price difference and
        /// the ratio. In simple mode the ratio gets 0 and the difference takes the rest.
        /// </summary>
        protected int widthChangeFluct = 0;
        protected int widthChangeDiff = 0;
        protected int widthChangeRatio = 0;
        protected int widthVolume = 0;
        /// <summary>
        /// The buy and sell blocks are each one column in the header. In the body each block is
        /// split into a type part and a broker part.
        /// </summary>
        protected int widthBuy = 0;
        protected int widthBuyType = 0;
        protected int widthBuyBroker = 0;
        protected int widthSell = 0;
        protected int widthSellBroker = 0;
        protected int widthSellType = 0;
        protected StringFormat leftFormat = new StringFormat();
        protected StringFormat centerFormat = new StringFormat();
        protected StringFormat rightFormat = new StringFormat();
        /// <summary>
        /// Keeps the doRun loop going; dispose clears it and initialize sets it again.
        /// </summary>
        protected bool isRun = true;
        protected bool modeCircular = false;
        protected bool simple = false;
        protected bool isRunningID = false;
        /// <summary>
        /// Next slot that circular mode will overwrite; it stays below maxCell once maxCell is
        /// positive.
        /// </summary>
        protected int circularIndex = 0;
        /// <summary>
        /// 0 repaints once per setDirectData batch; a value n repaints after every n-th row of the
        /// batch as well.
        /// </summary>
        protected int drawEvery = 0;
        private string runningType = "R20064";

        public IDStockRunningTrade(AppContext context, float scale) : base(context, scale) {
            
        }

        /// <summary>
        /// An unparsable "simple" value throws an ArgumentException that carries the text. Bad
        /// "isRunningID" or "drawEvery" values are ignored and keep their defaults.
        /// </summary>
        public IDStockRunningTrade(AppContext context, XmlAttributeCollection attrs, float scale) : base(context, attrs, scale) {
            String simpleString = AttributeReader.GetAttribute(attrs, "mpe", "simple");
            if (simpleString != null) {
                try {
                    set_simple(bool.Parse(simpleString));
                }
                catch (Exception) {
                    throw new ArgumentException("simple: " + simpleString);
                }
            }
            
            // set_isRunningID registers or unregisters with the root view right away; nothing
            // happens while rootViewDelegate is null.
            string sIDRunningQueue = AttributeReader.GetAttribute(attrs, "mpe", "isRunningID");
            if (sIDRunningQueue != null) {
                try {
                    set_isRunningID(bool.Parse(sIDRunningQueue));
                } catch (Exception) {
                }
            }

            string sDrawEvery = AttributeReader.GetAttribute(attrs, "mpe", "drawEvery");
            if (sDrawEvery != null) {
                try {
                    set_drawEvery(sDrawEvery);
                } catch (Exception) {
                }
            }
        }

        /// <summary>
        /// Each GDI object is freed only when disposing and is then set to null, so a second call
        /// skips it. Clearing isRun lets doRun leave its loop after the current pass.
        /// </summary>
        public override void dispose(Boolean disposing) {
            if (disposing && bgHeaderBrush != null) {
                bgHeaderBrush.Dispose();
                bgHeaderBrush = null;
            }
            if (disposing && borderHeaderPen != null) {
                borderHeaderPen.Dispose();
                borderHeaderPen = null;
            }
            if (disposing && bgCellBrush != null) {
                bgCellBrush.Dispose();
                bgCellBrush = null;
            }
            if (disposing && borderCellPen != null) {
                borderCellPen.Dispose();
                borderCellPen = null;
            }
            if (disposing && bgCellHLBrush != null) {
                bgCellHLBrush.Dispose();
                bgCellHLBrush = null;
            }
            if (disposing && textBrush != null) {
                textBrush.Dispose();
                textBrush = null;
            }
            if (disposing && textGreenBrush != null) {
                textGreenBrush.Dispose();
                textGreenBrush = null;
            }
            if (disposing && textRedBrush != null) {
                textRedBrush.Dispose();
                textRedBrush = null;
            }
            if (disposing && textYellowBrush != null) {
                textYellowBrush.Dispose();
                textYellowBrush = null;
            }
            if (disposing && leftFormat != null) {
                leftFormat.Dispose();
                leftFormat = null;
            }
            if (disposing && centerFormat != null) {
                centerFormat.Dispose();
                centerFormat = null;
            }
            if (disposing && rightFormat != null) {
                rightFormat.Dispose();
                rightFormat = null;
            }
            if (disposing) {
                isRun = false;
            }
            base.dispose(disposing);
        }

        /// <summary>
        /// Builds all brushes and pens from theme keys and fixes the scaled constant sizes. The
        /// variable column widths are left for onMeasure to set.
        /// </summary>
        protected override void initialize() {
            base.initialize();
            set_background("@cell_bg");

            if (context.GlobalFont == null)
                this.font = context.__nabfbd10daf8965c8860b3582("calibri.ttf", AttributeReader.ToPixels(scale, 12f), FontStyle.Regular);
            else
                this.font = context.GlobalFont;

            bgHeaderBrush = new SolidBrush(context.__n5b09f1760f9afd982528ff0e("@header_bg"));
            borderHeaderPen = new Pen(context.__n5b09f1760f9afd982528ff0e("@header_border"));
            bgCellBrush = new SolidBrush(context.__n5b09f1760f9afd982528ff0e("@cell_bg"));
            borderCellPen = new Pen(context.__n5b09f1760f9afd982528ff0e("@cell_border"));
            bgCellHLBrush = new SolidBrush(context.__n5b09f1760f9afd982528ff0e("@cell_bg_pressed"));
            textBrush = new SolidBrush(context.__n5b09f1760f9afd982528ff0e("@text"));
            textGreenBrush = new SolidBrush(context.__n5b09f1760f9afd982528ff0e("@text_up"));
            textRedBrush = new SolidBrush(context.__n5b09f1760f9afd982528ff0e("@text_down"));
            textYellowBrush = new SolidBrush(context.__n5b09f1760f9afd982528ff0e("@text_uc"));
            heightCell = AttributeReader.ToPixels(scale, 20f);
            widthTime = AttributeReader.ToPixels(scale, 65f);
            widthCode = AttributeReader.ToPixels(scale, 65f);
            widthChangeFluct = AttributeReader.ToPixels(scale, 20f);
            widthBuy = AttributeReader.ToPixels(scale, 50f);
            widthBuyType = AttributeReader.ToPixels(scale, 20f);
            // The buy broker part gets whatever widthBuy leaves after the type part, so the two
            // parts always add up to widthBuy; the sell block works the same way.
            widthBuyBroker = widthBuy - widthBuyType;
            widthSell = AttributeReader.ToPixels(scale, 50f);
            widthSellType = AttributeReader.ToPixels(scale, 20f);
            widthSellBroker = widthSell - widthSellType;
            leftFormat.Alignment = StringAlignment.Near;
            leftFormat.Trimming = StringTrimming.EllipsisCharacter;
            leftFormat.FormatFlags |= StringFormatFlags.LineLimit;
            centerFormat.Alignment = StringAlignment.Center;
            centerFormat.Trimming = StringTrimming.EllipsisCharacter;
            centerFormat.FormatFlags |= StringFormatFlags.LineLimit;
            rightFormat.Alignment = StringAlignment.Far;
            rightFormat.Trimming = StringTrimming.EllipsisCharacter;
            rightFormat.FormatFlags |= StringFormatFlags.LineLimit;
            // Set again so a view that was disposed and initialized anew can run doRun once more.
            isRun = true;
            new Thread(doRun) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Registers this view with an IDStockViewRoot on every layout pass, not only the first
        /// one.
        /// </summary>
        protected override void onLayout(Boolean changed, int left, int top, int right, int bottom) {
            base.onLayout(changed, left, top, right, bottom);
            if (rootViewDelegate != null) {
                MPEViewRoot rootView = rootViewDelegate.getViewRoot();
                if (rootView is IDStockViewRoot) {
                    ((IDStockViewRoot)rootView).addRunning(this);
                }
            }
        }

        public void removeList() {
            if (rootViewDelegate != null) {
                MPEViewRoot rootView = rootViewDelegate.getViewRoot();
                if (rootView is IDStockViewRoot) {
                    ((IDStockViewRoot)rootView).removeRunning(get_id());
                }
            }
        }

        public void addList() {
            if (rootViewDelegate != null) {
                MPEViewRoot rootView = rootViewDelegate.getViewRoot();
                if (rootView is IDStockViewRoot) {
                    ((IDStockViewRoot)rootView).addRunning(this);
                }
            }
        }

        /// <summary>
        /// Polling loop meant for a worker thread, since on the UI thread it would never return.
        /// Each pass takes up to two queued rows, yields between them, and sleeps 1 ms.
        /// Control.Invoke runs applyItem on the UI thread and waits for it. Any exception is
        /// swallowed, so one bad row does not stop the loop.
        /// </summary>
        protected void doRun() {
            Console.WriteLine(">>>>> doRun START");
            setItemCallback setItem = new setItemCallback(this.applyItem);
            string[] row;
            Control control = null;
            // One argument array is reused for every call; this works because Invoke returns only
            // after applyItem has finished.
            object[] objs = new object[] { null };
            while (isRun) {
                if (rootViewDelegate != null && rootViewDelegate is Control) {

                    control = (Control)rootViewDelegate;
                    try {
                        if (queue.TryDequeue(out row)) {
                            objs[0] = row;
                            control.Invoke(setItem, objs);
                        }
                        Thread.Yield();
                        if (queue.TryDequeue(out row)) {
                            objs[0] = row;
                            control.Invoke(setItem, objs);
                        }
                    } catch (Exception) {
                    }
                }
                Thread.Sleep(1);
            }
            Console.WriteLine(">>>>> doRun END");
        }

        delegate void setItemCallback(string[] row);

        /// <summary>
        /// Runs on the UI thread through doRun; it matches addItem but also asks for a repaint.
        /// </summary>
        private void applyItem(string[] row) {
            if (modeCircular) {
                if (row.Length > 0) {
                    // With maxCell 5 and circularIndex 4, the row goes into slot 4 and the index
                    // then wraps from 5 to 0. An empty row still moves the index forward and
                    // leaves that slot as it was.
                    items[circularIndex] = row;
                    invalidate();
                }
                circularIndex++;
                if (maxCell > 0) {
                    circularIndex %= maxCell;
                }
            } else {
                if (row.Length > 0) {
                    // Copies from the bottom up, so each slot takes its upper neighbour before
                    // that neighbour is overwritten; the last row falls off. With maxCell 3 the
                    // order is items[2]=items[1], items[1]=items[0], then items[0]=row.
                    for (int i = maxCell - 1;i >= 1;i--) {
                        items[i] = items[i - 1];
                    }
                    items[0] = row;
                    invalidate();
                }
            }
        }

        protected override void onMeasure(int widthMeasureSpec, int heightMeasureSpec) {
            // v is the width left after the fixed time, code, buy and sell columns, and it is
            // shared among price, change and volume.
            int w = getDefaultSize(getSuggestedMinimumWidth(), widthMeasureSpec);
            int h = getDefaultSize(getSuggestedMinimumHeight(), heightMeasureSpec);
            int v = w - widthTime - widthCode - widthBuy - widthSell;
            if (simple) {
                // In simple mode price and change each get a third of v, and volume gets what is
                // left after truncation. The change column holds only the arrow and the
                // difference.
                widthPrice = (int)(0.33333334f * v);
                widthChange = (int)(0.33333334f * v);
                v -= widthPrice;
                v -= widthChange;
                widthVolume = v;
                v = widthChange - widthChangeFluct;
                widthChangeDiff = v;
                widthChangeRatio = 0;
            } else {
                // In full mode price gets about 5/19 of v and change about 9/19, and volume takes
                // the rest. With v = 380, price is 100 and change is 179, because the float
                // product falls just under 180 and is truncated; volume is then 101. The change
                // width minus the arrow column is then split about 5/11 to the difference and the
                // rest to the ratio. If widthChangeFluct is 20, 159 gives a difference of 72 and a
                // ratio of 87.
                widthPrice = (int)(0.2631579f * v);
                widthChange = (int)(0.4736842f * v);
                v -= widthPrice;
                v -= widthChange;
                widthVolume = v;
                v = widthChange - widthChangeFluct;
                widthChangeDiff = (int)(0.45454544f * v);
                v -= widthChangeDiff;
                widthChangeRatio = v;
            }

            // One row height is kept for the header. A height of 230 with rows of 20 gives 11 - 1
            // = 10 data rows.
            maxCell = h / heightCell - 1;
            if (maxCell > 30) {
                maxCell = 30;
            }
            // Only slots that are not there yet get blank rows, so existing trades survive a
            // resize. After the view shrinks, higher keys stay in the dictionary, but onPaint
            // never goes past maxCell.
            for (int i = 0;i < maxCell;i++) {
                if (!items.ContainsKey(i)) {
                    string[] row = new string[0];
                    items[i] = row;
                }
            }
            setMeasuredDimension(w, h);
        }

        /// <summary>
        /// Draws the header band and its separators, then each non-blank slot and its cell grid.
        /// Every non-empty row is assumed to hold all 12 fields.
        /// </summary>
        protected override void onPaint(Graphics g) {
            base.onPaint(g);

            g.FillRectangle(bgHeaderBrush, 0, 0, Size.Width, heightCell);
            g.DrawLine(borderHeaderPen, 0, 0, Size.Width - 1, 0);
            g.DrawLine(borderHeaderPen, 0, 0, 0, heightCell - 1);
            g.DrawLine(borderHeaderPen, Size.Width - 1, 0, Size.Width - 1, heightCell - 1);
            g.DrawLine(borderHeaderPen, 0, heightCell - 1, Size.Width - 1, heightCell - 1);

            // Header separators sit one pixel left of each cumulative column edge. Buy is one
            // column here, while the body splits it below.
            int x = widthTime;
            g.DrawLine(borderHeaderPen, x - 1, 0, x - 1, heightCell - 1);
            x += widthCode;
            g.DrawLine(borderHeaderPen, x - 1, 0, x - 1, heightCell - 1);
            x += widthPrice;
            g.DrawLine(borderHeaderPen, x - 1, 0, x - 1, heightCell - 1);
            x += widthChange;
            g.DrawLine(borderHeaderPen, x - 1, 0, x - 1, heightCell - 1);
            x += widthVolume;
            g.DrawLine(borderHeaderPen, x - 1, 0, x - 1, heightCell - 1);
            x += widthBuy;
            g.DrawLine(borderHeaderPen, x - 1, 0, x - 1, heightCell - 1);

            // Centres the text vertically inside a row; (20 - 15) / 2 gives a 2-pixel offset.
            int offsetY = (int)(heightCell - font.GetHeight()) / 2;
            int y = offsetY;
            x = 0;
            g.DrawString("Time", font, textBrush, new RectangleF(x, y, widthTime, heightCell), centerFormat);
            x += widthTime;
            g.DrawString("Code", font, textBrush, new RectangleF(x, y, widthCode, heightCell), centerFormat);
            x += widthCode;
            g.DrawString("Price", font, textBrush, new RectangleF(x, y, widthPrice, heightCell), centerFormat);
            x += widthPrice;
            g.DrawString("Change", font, textBrush, new RectangleF(x, y, widthChange, heightCell), centerFormat);
            x += widthChange;
            g.DrawString("Vol", font, textBrush, new RectangleF(x, y, widthVolume, heightCell), centerFormat);
            x += widthVolume;
            g.DrawString("B", font, textBrush, new RectangleF(x, y, widthBuy, heightCell), centerFormat);
            x += widthBuy;
            g.DrawString("S", font, textBrush, new RectangleF(x, y, widthSell, heightCell), centerFormat);
            for (int i = 0;i < maxCell;i++) {
                // Odd slots also get the alternate brushOddCell fill, which stops one pixel short
                // of the border line.
                if (i % 2 == 1) {
                    g.FillRectangle(brushOddCell, 0, heightCell * (i + 1), Size.Width, heightCell - 1);
                }
                if (items.ContainsKey(i)) {
                    string[] row = items[i];
                    if (row.Length > 0) {
                        y = heightCell * (i + 1) + offsetY;
                        if (!modeCircular) {
                            // In shift mode the newest trade is always slot 0, the first row under
                            // the header.
                            if (i == 0) {
                                g.FillRectangle(bgCellHLBrush, 0, heightCell, Size.Width, heightCell);
                            }
                        } else {
                            // In circular mode the newest trade is at circularIndex - 1. When the
                            // index has just wrapped to 0, that is the last slot.
                            if ((circularIndex - 1) < 0) {
                                if (i == (maxCell - 1)) {
                                    g.FillRectangle(bgCellHLBrush, 0, y - offsetY, Size.Width, heightCell);
                                }
                            } else if ((circularIndex - 1) == i) {
                                g.FillRectangle(bgCellHLBrush, 0, y - offsetY, Size.Width, heightCell);
                            }
                        }

                        x = 0;  // 체결 시각
                        g.DrawString(row[0], font, textBrush, new RectangleF(x, y, widthTime, heightCell), centerFormat);
                        x += widthTime;
                        // For "RG" the stock code is shown alone; any other value is appended
                        // after a dot.
                        if (row[2].Equals("RG")) {
                            g.DrawString(row[1], font, textBrush, new RectangleF(x, y, widthCode, heightCell), centerFormat); // 종목코드
                        } else {
                            g.DrawString(row[1] + "." + row[2], font, textBrush, new RectangleF(x, y, widthCode, heightCell), centerFormat); // 종목코드
                        }
                        string fluct = row[4];
                        // Codes 1 and 2 give green up symbols, and 4 and 5 give red down symbols.
                        // Any other code keeps yellow and shows no symbol. The same brush colours
                        // the price, difference and ratio.
                        SolidBrush changeBrush = textYellowBrush;
                        if (fluct.Equals("1")) {
                            changeBrush = textGreenBrush;
                            fluct = "↑";
                        } else if (fluct.Equals("2")) {
                            changeBrush = textGreenBrush;
                            fluct = "▲";
                        } else if (fluct.Equals("4")) {
                            changeBrush = textRedBrush;
                            fluct = "▼";
                        } else if (fluct.Equals("5")) {
                            changeBrush = textRedBrush;
                            fluct = "↓";
                        } else {
                            fluct = "";
                        }
                        x += widthCode;
                        g.DrawString(row[3], font, changeBrush, new RectangleF(x, y, widthPrice - 2, heightCell), rightFormat); // 체결가
                        x += widthPrice;
                        g.DrawString(fluct, font, changeBrush, new RectangleF(x, y, widthChangeFluct, heightCell), centerFormat); // 전일대비 상승보합하락
                        x += widthChangeFluct;
                        // In simple mode widthChangeRatio is 0, so the ratio is skipped and the
                        // next x step adds nothing.
                        if (!simple) {
                            g.DrawString(row[5], font, changeBrush, new RectangleF(x, y, widthChangeDiff, heightCell), rightFormat); // 전일대비 가격편차
                        } else {
                            g.DrawString(row[5], font, changeBrush, new RectangleF(x, y, widthChangeDiff - 2, heightCell), rightFormat); // 전일대비 가격편차
                        }
                        x += widthChangeDiff;
                        if (!simple) {
                            g.DrawString(row[6], font, changeBrush, new RectangleF(x, y, widthChangeRatio - 2, heightCell), rightFormat); // 전일대비 가격편차율
                        }
                        x += widthChangeRatio;
                        g.DrawString(row[7], font, textBrush, new RectangleF(x, y, widthVolume - 2, heightCell), rightFormat); // 체결거래량
                        x += widthVolume;
                        string buyType = row[8];
                        SolidBrush buyTypeBrush = textBrush;
                        SolidBrush buyBrokerBrush = textBrush;
                        // Type "F" is shown in yellow. Buy brokers are always green and sell
                        // brokers always red, whatever the type.
                        if (buyType.Equals("F")) {
                            buyTypeBrush = textYellowBrush;
                        }
                        buyBrokerBrush = textGreenBrush;
                        g.DrawString(row[8], font, buyTypeBrush, new RectangleF(x, y, widthBuyType, heightCell), centerFormat); // 매수거래원타입
                        x += widthBuyType;
                        g.DrawString(row[9], font, buyBrokerBrush, new RectangleF(x, y, widthBuyBroker, heightCell), centerFormat); // 매수거래원
                        x += widthBuyBroker;
                        string sellType = row[11];
                        SolidBrush sellTypeBrush = textBrush;    //매도
                        SolidBrush sellBrokerBrush = textBrush;
                        if (sellType.Equals("F")) {
                            sellTypeBrush = textYellowBrush;
                        }
                        sellBrokerBrush = textRedBrush;
                        // The sell side draws the broker first and the type last, which mirrors
                        // the buy side.
                        g.DrawString(row[10], font, sellBrokerBrush, new RectangleF(x, y, widthSellBroker, heightCell), centerFormat); // 매도거래원
                        x += widthSellBroker;
                        g.DrawString(row[11], font, sellTypeBrush, new RectangleF(x, y, widthSellType, heightCell), centerFormat); // 매도거래원타입
                    }
                }
                // A bottom border is drawn for every slot, blank ones included, so the grid spans
                // the full height.
                g.DrawLine(borderCellPen, 0, heightCell * (i + 2) - 1, Size.Width - 1, heightCell * (i + 2) - 1);
            }
            // Body separators go from the first data row to the bottom of slot maxCell - 1. Unlike
            // the header, they also split buy and sell into their type and broker parts.
            x = 0;
            g.DrawLine(borderCellPen, x, heightCell, x, heightCell * (maxCell + 1) - 1);
            x += widthTime;
            g.DrawLine(borderCellPen, x - 1, heightCell, x - 1, heightCell * (maxCell + 1) - 1);
            x += widthCode;
            g.DrawLine(borderCellPen, x - 1, heightCell, x - 1, heightCell * (maxCell + 1) - 1);
            x += widthPrice;
            g.DrawLine(borderCellPen, x - 1, heightCell, x - 1, heightCell * (maxCell + 1) - 1);
            x += widthChange;
            g.DrawLine(borderCellPen, x - 1, heightCell, x - 1, heightCell * (maxCell + 1) - 1);
            x += widthVolume;
            g.DrawLine(borderCellPen, x - 1, heightCell, x - 1, heightCell * (maxCell + 1) - 1);
            x += widthBuyType;
            g.DrawLine(borderCellPen, x - 1, heightCell, x - 1, heightCell * (maxCell + 1) - 1);
            x += widthBuyBroker;
            g.DrawLine(borderCellPen, x - 1, heightCell, x - 1, heightCell * (maxCell + 1) - 1);
            x += widthSellBroker;
            g.DrawLine(borderCellPen, x - 1, heightCell, x - 1, heightCell * (maxCell + 1) - 1);
            g.DrawLine(borderCellPen, Size.Width - 1, heightCell, Size.Width - 1, heightCell * (maxCell + 1) - 1);
        }

        public void set_runningType(string type) {
            runningType = type;
        }

        public string get_runningType() {
            return runningType;
        }

        new delegate void invalidateCallback();

        /// <summary>
        /// Format is count-prefixed: an integer, the row count, and then 12 fields per row. Rows
        /// are applied on the calling thread through addItem, and repaints are marshalled through
        /// drawRow. A batch shorter than count × 12 + 2 fields throws IndexOutOfRangeException
        /// partway through, and the rows already added stay in place.
        /// </summary>
        public void setDirectData(string array) {
            string[] splitData = array.Split('|');
            int indexArray = 0;
            int endIndicator = Int32.Parse(splitData[indexArray++], System.Globalization.CultureInfo.InvariantCulture);
            int iLength = Int32.Parse(splitData[indexArray++], System.Globalization.CultureInfo.InvariantCulture);
            for (int i = 0; i < iLength; i++) {
                string _col_data1 = formatTime(splitData[indexArray++]);
                string _col_data2 = splitData[indexArray++];
                string _col_data3 = splitData[indexArray++];
                string _col_data4 = formatNumber(splitData[indexArray++]);
                string _col_data5 = splitData[indexArray++];
                string _col_data6 = formatNumber(splitData[indexArray++]);
                string _col_data7 = formatPercent(splitData[indexArray++]);
                string _col_data8 = formatNumber(splitData[indexArray++]);
                string _col_data9 = splitData[indexArray++];
                string _col_data10 = splitData[indexArray++];
                string _col_data11 = splitData[indexArray++];
                string _col_data12 = splitData[indexArray++];
                // Fields 9 and 10 swap places, so row[8] is the buy type and row[9] the buy
                // broker, which is the order onPaint reads.
                string[] row = new string[] { _col_data1, _col_data2, _col_data3, _col_data4, _col_data5, _col_data6, _col_data7, _col_data8, _col_data10, _col_data9, _col_data11, _col_data12 };

                addItem(row);
                

                // With drawEvery 3 and 7 rows, repaints come after rows 2 and 5. The check
                // after the loop adds one more, because 7 % 3 is not 0.
                if (drawEvery != 0) {
                    if (rootViewDelegate != null && (i + 1) % drawEvery == 0) {
                        drawRow();
                    }
                }
            }
            // With drawEvery 0 there is exactly one repaint per batch, after all rows are in
            // place.
            if (drawEvery == 0) { 
                if (rootViewDelegate != null) {     //drawEvery setting이 false인 경우에만 이곳에서 그림.
                    drawRow();
                }
            } else { 
                if (iLength % drawEvery != 0) {     //마지막 loop에서 draw.
                    if (rootViewDelegate != null) {
                        drawRow();
                    }
                }
            }
        }

        /// <summary>
        /// Assumes rootViewDelegate is a Control; the cast throws otherwise. Invoke blocks the
        /// calling thread until the UI thread has run invalidate.
        /// </summary>
        private void drawRow() {
            invalidateCallback drawCallback = new invalidateCallback(this.invalidate);
            Control control = (Control)rootViewDelegate;
            control.Invoke(drawCallback);
        }

        /// <summary>
        /// Same slot logic as applyItem, without a repaint. It runs on the thread that calls
        /// setDirectData.
        /// </summary>
        private void addItem(string[] row) {
            if (modeCircular) {
                if (row.Length > 0) {
                    items[circularIndex] = row;
                }
                circularIndex++;
                if (maxCell > 0) {
                    circularIndex %= maxCell;
                }
            } else {
                if (row.Length > 0) {
                    for (int i = maxCell - 1; i >= 1; i--) {
                        items[i] = items[i - 1];
                    }
                    items[0] = row;
                }
            }
        }

        public void set_items(string array) {
            // An empty string resets the grid: the index goes back to 0, every slot up to maxCell
            // is blanked, and rows still queued are dropped so doRun cannot bring them back.
            if (array.Length == 0) {
                circularIndex = 0;
                items.Clear();
                for (int i = 0; i < maxCell; i++) {
                    string[] row = new string[0];
                    items[i] = row;
                }

                string[] dummy;
                while (queue.TryDequeue(out dummy)) {
                }

                invalidate();
            } else {
                // Parses like setDirectData but only queues the rows. They show up once doRun
                // applies them, and the invalidate below repaints only the current contents.
                string[] splitData = array.Split('|');
                int indexArray = 0;
                int endIndicator = Int32.Parse(splitData[indexArray++], System.Globalization.CultureInfo.InvariantCulture);
                int iLength = Int32.Parse(splitData[indexArray++], System.Globalization.CultureInfo.InvariantCulture);
                for (int i = 0; i < iLength; i++) {
                    string _col_data1 = formatTime(splitData[indexArray++]);
                    string _col_data2 = splitData[indexArray++];
                    string _col_data3 = splitData[indexArray++];
                    string _col_data4 = formatNumber(splitData[indexArray++]);
                    string _col_data5 = splitData[indexArray++];
                    string _col_data6 = formatNumber(splitData[indexArray++]);
                    string _col_data7 = formatPercent(splitData[indexArray++]);
                    string _col_data8 = formatNumber(splitData[indexArray++]);
                    string _col_data9 = splitData[indexArray++];
                    string _col_data10 = splitData[indexArray++];
                    string _col_data11 = splitData[indexArray++];
                    string _col_data12 = splitData[indexArray++];
                    string[] row = new string[] { _col_data1, _col_data2, _col_data3, _col_data4, _col_data5, _col_data6, _col_data7, _col_data8, _col_data10, _col_data9, _col_data11, _col_data12 };

                    queue.Enqueue(row);
                }
                invalidate();
            }
        }

        /// <summary>
        /// "093015" becomes "09:30:15". Null or any length other than 6 comes back unchanged.
        /// </summary>
        private static string formatTime(string time) {
            if (time != null && time.Length == 6) {
                return time.Substring(0, 2) + ":" + time.Substring(2, 2) + ":" + time.Substring(4);
            }

            return time;
        }

        /// <summary>
        /// "-1500" becomes "1,500". The sign is dropped because direction is shown by the arrow and
        /// colour. Text that is not an Int32 throws.
        /// </summary>
        private static string formatNumber(string price) {
            return Math.Abs(Int32.Parse(price, CultureInfo.InvariantCulture)).ToString("#,##0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// "-2.5" becomes "2.50%". The value is parsed with the invariant culture, so the decimal
        /// point must be a period.
        /// </summary>
        private static string formatPercent(string price) {
            return Math.Abs(float.Parse(price, CultureInfo.InvariantCulture)).ToString("#,##0.00", CultureInfo.InvariantCulture) + "%";
        }

        public bool get_circular() {
            return modeCircular;
        }

        /// <summary>
        /// Only the flag changes. Rows and circularIndex stay as they are, so switching modes keeps
        /// the current slots.
        /// </summary>
        public void set_circular(bool circular) {
            modeCircular = circular;
        }

        public bool get_simple() {
            return simple;
        }

        public void set_simple(bool simple) {
            this.simple = simple;
        }

        public bool get_isRunningID() {
            return isRunningID;
        }

        /// <summary>
        /// true adds this view to the root's running list and false removes it by id. Both need an
        /// IDStockViewRoot to be reachable.
        /// </summary>
        public void set_isRunningID(bool isRunningID) {
            this.isRunningID = isRunningID;
            if (this.isRunningID) {
                addList();
            } else {
                removeList();
            }
        }

        public float get_drawEvery() {
            return drawEvery;
        }

        /// <summary>
        /// Parsed with the current culture; text that is not an integer throws, which the
        /// constructor ignores.
        /// </summary>
        public void set_drawEvery(string loop) {
            drawEvery = Int32.Parse(loop);
        }
    }
}
