/*
 * Implements a Windows Forms stock chart control that keeps data rows as JSON objects, a list of
 * chart components, and the layout values that place candles across the control's width. The
 * constructor only sets buffering and defaults; one of the init methods must then pick the chart
 * mode through type, attach any scroll bar and toolbar buttons, and build the context menu. The
 * VisibleSize setter ties these together: from the control width, paddings and row count it
 * derives candle width, left gap and scroll range, then repaints. Color and format setters push
 * their values into the shared pens, brushes and every child chart, which read them when drawing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

using TellaVio.Dialog;
using TellaVio.Component;
using Newtonsoft.Json;
using TellaVio.Drawing;

namespace TellaVio
{
    public partial class StockChart : Control, ColorSettingDialogDelegate
    {
        /// <summary>
        /// Chart mode codes stored in the public type field; each init method assigns one of them,
        /// and VisibleSize checks for the intraday code.
        /// </summary>
        public const int TYPE_DEFAULT = 0;
        public const int TYPE_UPDOWN_LAST = 1;
        public const int TYPE_PORTPOLIO_RETURN = 2;
        public const int TYPE_STOCK_PRICE_TICK = 3;
        public const int TYPE_STOCK_PRICE_DAILY = 4;
        public const int TYPE_STOCK_PRICE_TICK_SINGLE = 5;
        public const int TYPE_FRGN_TR_PRICE = 6;
        public const int TYPE_STOCK_PRICE_INTRADAY = 7;

        /// <summary>
        /// Time label format codes; the TimeFormat setter copies the chosen code into every chart
        /// component.
        /// </summary>
        public const int TIME_FORMAT_SECOND = 0;
        public const int TIME_FORMAT_MINUTE = 1;
        public const int TIME_FORMAT_TIME = 2;
        public const int TIME_FORMAT_DATE = 3;
        public const int TIME_FORMAT_MONTH = 4;
        public const int TIME_FORMAT_YEAR = 5;

        /// <summary>
        /// Time unit codes for the TimeUnit property, which the constructor defaults to
        /// TIME_UNIT_DATE with a TimeCount of 1.
        /// </summary>
        public const int TIME_UNIT_SECOND = 0;
        public const int TIME_UNIT_MINUTE = 1;
        public const int TIME_UNIT_TIME = 2;
        public const int TIME_UNIT_DATE = 3;
        public const int TIME_UNIT_MONTH = 4;
        public const int TIME_UNIT_YEAR = 5;

        /// <summary>
        /// Height reserved below the plot for the scroll bar; initUpDownLast sets it to 0, which
        /// also switches VisibleSize from truncating to rounding-up division.
        /// </summary>
        private int SCROLLBAR_HEIGHT = 20;

        /// <summary>
        /// Data rows, one JSON object per candle; their count drives the scroll range and the left
        /// gap computed in VisibleSize.
        /// </summary>
        private List<JObject> items = new List<JObject>();
        /// <summary>
        /// Chart components that receive UseFloatPoint and TimeFormat changes.
        /// </summary>
        private List<ChartComponentBase> charts = new List<ChartComponentBase>();

        /// <summary>
        /// Optional listener; IsSave only notifies it when it is not null.
        /// </summary>
        private StockChartDelegate chartDelegate;

        /// <summary>
        /// Scroll bar and toolbar buttons are created up front but only added to Controls by
        /// initDefault, initPortpolioReturn and initStockPriceTick.
        /// </summary>
        private HScrollBar scrollBar = new HScrollBar();
        private Button buttonDataWindow = new Button();
        private Button buttonTextWindow = new Button();
        private Button buttonScaleReduce = new Button();
        private Button buttonScreenSetup = new Button();
        private Button buttonScaleExpand = new Button();

        private bool showDataWindow = true;
        /// <summary>
        /// Scroll offset in rows; ChartScroll stores it as given without clamping to the scroll bar
        /// range.
        /// </summary>
        private int scroll = 0;
        /// <summary>
        /// Number of candles meant to fit across the plot; the default of 105 only takes effect on
        /// candleWidth once the VisibleSize setter runs.
        /// </summary>
        private int visibleSize = 105;
        private int increaseBy = 10;
        /// <summary>
        /// Pixel width per candle; 7 until VisibleSize recomputes it, never below 1 afterwards.
        /// </summary>
        private int candleWidth = 7;
        /// <summary>
        /// Horizontal margins subtracted from the control width to get the plot width in both
        /// DrawAreaSize and VisibleSize.
        /// </summary>
        private int paddingLeft = 70;
        private int paddingRight = 70;
        /// <summary>
        /// Height reserved for the time axis, subtracted from the control height in DrawAreaSize.
        /// </summary>
        private int paddingTime = 40;
        private int timeFormat = TIME_FORMAT_MONTH;
        /// <summary>
        /// VisibleSize resets this to 0 on every call.
        /// </summary>
        private int paddingFuture = 0;
        /// <summary>
        /// Blank space left of the first candle when all rows fit, set by VisibleSize.
        /// </summary>
        private int paddingPrev = 0;
        /// <summary>
        /// Extra slots added to the row count when VisibleSize computes the left gap and scroll
        /// range.
        /// </summary>
        private int countFuture = 0;

        private string stockName = "";
        private string stockCode = "";

        /// <summary>
        /// Shared pens and brushes; the ForeColor and BackColor setters recolor several of them in
        /// place, so anything holding a reference sees the change.
        /// </summary>
        private Pen penCrossLine = new Pen(Color.FromArgb(255, 255, 255));
        private Pen penLine = new Pen(Color.FromArgb(128, 128, 128));
        /// <summary>
        /// Made dashed in the constructor.
        /// </summary>
        private Pen penDashLine = new Pen(Color.FromArgb(128, 128, 128));
        private Pen penZeroLine = new Pen(Color.Black);
        private SolidBrush bgBrush = new SolidBrush(Color.FromArgb(0, 0, 0));
        private SolidBrush bgToolLineBrush = new SolidBrush(Color.FromArgb(218, 108, 1));
        private SolidBrush textBrush = new SolidBrush(Color.FromArgb(255, 255, 255));
        private SolidBrush textDataBrush = new SolidBrush(Color.FromArgb(255, 255, 255));
        private SolidBrush deleteBrush = new SolidBrush(Color.Red);

        private Pen penDrawing = new Pen(Color.DodgerBlue);
        private SolidBrush brushDrawing = new SolidBrush(Color.DodgerBlue);
        private SolidBrush brushRedDrawing = new SolidBrush(Color.DarkRed);
        private SolidBrush brushWhiteDrawing = new SolidBrush(Color.White);

        private Point crossLineCenter;
        private Point mousePoint;

        /// <summary>
        /// Centered text layout, alignment set in the constructor.
        /// </summary>
        private StringFormat centerFormat = new StringFormat();

        private bool useFloatPoint = false;
        private bool small = false;

        private string valueTextToolY;
        private string valueTextToolDate;
        private RectangleF rectF1 = new RectangleF(0, 0, 0, 0);
        private RectangleF rectF2 = new RectangleF(0, 0, 0, 0);

        private string saveFileName = "chart.dat";
        private bool isSave = false;

        private bool isTime = false;

        /// <summary>
        /// Context menu items kept as fields so the IsSave and ShowDataWindow setters can update
        /// their check marks; they exist only after an init method has built them.
        /// </summary>
        private MenuItem itemSaveConfig;
        private MenuItem itemAddIndicator;
        private MenuItem itemDataWindow;

        private ChartComponentBase drawingChart;
        private int drawingMode;
        private Point drawingPoint1 = new Point(0, 0);
        private Point drawingPoint2 = new Point(0, 0);
        private Point drawingPoint3 = new Point(0, 0);

        private bool copyTrendLine = false;

        /// <summary>
        /// Drawing objects on the chart, exposed through DrawingStack as the same list instance.
        /// </summary>
        private List<DrawingComponentBase> drawingStack = new List<DrawingComponentBase>();
        private Point drawingGrepPoint;
        private DrawingComponentBase drawingGrep = null;
        private int drawingStep = 0;
        private JArray draws = new JArray();

        public Font FontSmall { get; set; }
        public Font FontBig { get; set; }
        public Font FontUse { get; set; }
        /// <summary>
        /// Plot size: width minus both side paddings, height minus the time axis and scroll bar; an
        /// 800 by 400 control gives 660 by 340, or 660 by 360 after initUpDownLast zeroes the
        /// scroll bar height.
        /// </summary>
        public Size DrawAreaSize { get { return new Size(Size.Width - paddingLeft - paddingRight, Size.Height - paddingTime - SCROLLBAR_HEIGHT); } }
        public string SaveFileName
        {
            get { return saveFileName; }
            set { saveFileName = value; }
        }
        /// <summary>
        /// Setting this notifies the delegate, if one is set, and mirrors the flag into the menu
        /// check mark; itemSaveConfig is created by initDefault, initIntraDay, initPortpolioReturn
        /// and initStockPriceTick.
        /// </summary>
        public bool IsSave
        {
            get { return isSave; }
            set
            {
                isSave = value;
                if (chartDelegate != null)
                {
                    chartDelegate.OnSaveFlagChanged(isSave);
                }
                itemSaveConfig.Checked = isSave;
            }
        }
        /// <summary>
        /// The setter writes to itemDataWindow, so one of the init methods must have run first;
        /// each of the four creates that item.
        /// </summary>
        public bool ShowDataWindow
        {
            get { return showDataWindow; }
            set
            {
                showDataWindow = value;
                itemDataWindow.Checked = showDataWindow;
            }
        }
        /// <summary>
        /// Recomputes candle width, left gap and scroll range from the current width and row count,
        /// so set it again after items change or the control is resized; it expects a positive
        /// value because it divides the plot width by it.
        /// </summary>
        public int VisibleSize
        {
            get { return visibleSize; }
            set
            {
                visibleSize = value;
                // With no scroll bar the width is rounded up so candles fill the plot, for example
                // 660 / 105 = 6.29 becomes 7; otherwise integer division truncates it to 6.
                if (this.SCROLLBAR_HEIGHT == 0)
                {
                    candleWidth = (int)Math.Ceiling((float)(Size.Width - paddingLeft - paddingRight) / (float)visibleSize);
                }
                else
                {
                    candleWidth = (Size.Width - paddingLeft - paddingRight) / visibleSize;
                }
                // When more candles are requested than there are pixels, for example 1000 on a 660
                // pixel plot, the division gives 0, and this keeps each candle one pixel wide.
                if (candleWidth == 0)
                {
                    candleWidth = 1;
                }

                // Future slots count as rows, so they take space and extend the scroll range just
                // like data.
                int count = items.Count + countFuture;
                paddingFuture = 0;

                // Unused plot width when every row is drawn; with 660 pixels, 50 rows and 6 pixel
                // candles it is 360, which becomes paddingPrev, while 200 rows need 1200 pixels,
                // go negative and leave the gap at 0.
                int paddingPrevDiff = Size.Width - paddingLeft - paddingRight - (candleWidth * count);
                if (paddingPrevDiff > 0)
                {
                    paddingPrev = paddingPrevDiff;

                    // In intraday mode a positive gap is replaced by a fixed 50 pixels, whatever
                    // its computed size.
                    paddingPrev = (type == StockChart.TYPE_STOCK_PRICE_INTRADAY) ? 50 : paddingPrev;
                }
                else
                {
                    paddingPrev = 0;
                }

                // Scroll range is the number of rows that do not fit; 500 rows with 105 visible
                // gives a maximum of 395, and fewer rows than visible clamps it to 0.
                int max = (count) - visibleSize;
                if (max < 0)
                {
                    max = 0;
                }
                scrollBar.Minimum = 0;
                scrollBar.Maximum = max;

                this.Invalidate();
            }
        }
        /// <summary>
        /// Time unit code from the TIME_UNIT constants and the count of those units, both set by
        /// the constructor.
        /// </summary>
        public int TimeUnit { get; set; }
        public int TimeCount { get; set; }

        /// <summary>
        /// Stores the offset and repaints; it does not move the scroll bar thumb.
        /// </summary>
        public int ChartScroll
        {
            get { return scroll; }
            set
            {
                this.scroll = value;
                this.Invalidate();
            }
        }
        public int CountFuture { get { return countFuture; } }
        public int PaddingLeft { get { return paddingLeft; } }
        public int PaddingRight { get { return paddingRight; } }
        public int PaddingFuture { get { return paddingFuture; } }
        public int PaddingPrev { get { return paddingPrev; } }
        /// <summary>
        /// Returns the live list, so callers that add or remove rows change this chart directly.
        /// </summary>
        public List<JObject> Items { get { return items; } }
        public int CandleWidth { get { return candleWidth; } }
        /// <summary>
        /// Pushes the flag into every component currently in charts before repainting.
        /// </summary>
        public bool UseFloatPoint
        {
            get { return useFloatPoint; }
            set
            {
                useFloatPoint = value;
                foreach (ChartComponentBase c in charts)
                {
                    c.UseFloatPoint = useFloatPoint;
                }
                this.Invalidate();
            }
        }
        /// <summary>
        /// Same propagation as UseFloatPoint, using a TIME_FORMAT code.
        /// </summary>
        public int TimeFormat
        {
            get { return timeFormat; }
            set
            {
                timeFormat = value;
                foreach (ChartComponentBase c in charts)
                {
                    c.TimeFormat = timeFormat;
                }
                this.Invalidate();
            }
        }
        public string StockName
        {
            get { return stockName; }
            set { stockName = value; }
        }
        public string StockCode
        {
            get { return stockCode; }
            set { stockCode = value; }
        }
        public int maxItemCount { get; set; }
        public StockChartDelegate Delegate
        {
            get { return chartDelegate; }
            set
            {
                chartDelegate = value;
            }
        }
        /// <summary>
        /// Opaque white or black given as raw ARGB has a hex name such as ffffffff, and is swapped
        /// for the named known color before it goes to the zero line pen, cross line pen and both
        /// text brushes.
        /// </summary>
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set
            {
                Color foreColor = value;
                // Color.Name is lower-cased because it may arrive in either case, and the
                // comparison strings are lower case.
                String colorName = foreColor.Name.ToLower();
                if ("ffffffff".Equals(colorName))
                {
                    foreColor = Color.White;
                }
                else if ("ff000000".Equals(colorName))
                {
                    foreColor = Color.Black;
                }

                // These objects are shared and recolored in place, so components drawing with them
                // follow the control's foreground color.
                penZeroLine.Color = foreColor;
                penCrossLine.Color = foreColor;
                textBrush.Color = foreColor;
                textDataBrush.Color = foreColor;

                base.ForeColor = foreColor;
            }
        }
        /// <summary>
        /// Same mapping of raw opaque white and black to the known colors, then the background
        /// brush follows the control color.
        /// </summary>
        public override Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                Color backColor = value;
                String colorName = backColor.Name.ToLower();
                if ("ffffffff".Equals(colorName))
                {
                    backColor = Color.White;
                }
                else if ("ff000000".Equals(colorName))
                {
                    backColor = Color.Black;
                }
                base.BackColor = backColor;
                bgBrush.Color = backColor;
            }
        }
        /// <summary>
        /// Expose the shared drawing objects as the same instances, so changing them affects this
        /// control's rendering too.
        /// </summary>
        public SolidBrush TextBrush { get { return this.textBrush; } }
        public SolidBrush DeleteBrush { get { return this.deleteBrush; } }
        public Pen PenLine { get { return this.penLine; } }
        public Pen PenZeroLine { get { return this.penZeroLine; } }
        public Pen PenDashLine { get { return this.penDashLine; } }
        public List<DrawingComponentBase> DrawingStack { get { return drawingStack; } }
        public float Prev { get; set; }

        /// <summary>
        /// Current mode, one of the TYPE constants; set only by the init methods here.
        /// </summary>
        public int type;

        /// <summary>
        /// Painting goes to a back buffer and skips separate background erasing, which avoids
        /// flicker, and ResizeRedraw repaints the whole control on every resize; menus and child
        /// controls wait for an init method.
        /// </summary>
        public StockChart()
        {
            this.TimeUnit = TIME_UNIT_DATE;
            this.TimeCount = 1;

            DoubleBuffered = true;
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);

            // Chart code may draw grid lines with penDashLine and centered labels with
            // centerFormat, so both are configured once here.
            this.penDashLine.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            this.centerFormat.Alignment = StringAlignment.Center;
        }

        /// <summary>
        /// Full chart setup: a right-to-left scroll bar, five toolbar buttons with the text button
        /// hidden, and the complete context menu including indicator add and delete; call it once,
        /// since every call subscribes the handlers again and adds the controls again.
        /// </summary>
        public void initDefault()
        {
            type = TYPE_DEFAULT;

            // With RightToLeft on, the thumb sits at the right end when Value equals the minimum
            // of 0, and larger values move it left.
            scrollBar.RightToLeft = RightToLeft.Yes;
            scrollBar.ValueChanged += ScrollBar_ValueChanged;
            this.Controls.Add(scrollBar);

            // The D button and the Data Window menu item share ButtonDataWindow_Click, so both
            // toggle through the same handler.
            buttonDataWindow.Text = "D";
            buttonDataWindow.FlatStyle = FlatStyle.Flat;
            buttonDataWindow.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            buttonDataWindow.BackColor = Color.FromArgb(240, 240, 240);
            buttonDataWindow.ForeColor = Color.Black;
            buttonDataWindow.Margin = new Padding(0, 0, 0, 0);
            buttonDataWindow.Click += ButtonDataWindow_Click;
            buttonDataWindow.Font = new Font("굴림", 10, FontStyle.Regular, GraphicsUnit.Pixel);
            this.Controls.Add(buttonDataWindow);
            buttonTextWindow.Text = "T";
            buttonTextWindow.FlatStyle = FlatStyle.Flat;
            buttonTextWindow.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            buttonTextWindow.BackColor = Color.FromArgb(240, 240, 240);
            buttonTextWindow.ForeColor = Color.Black;
            buttonTextWindow.Margin = new Padding(0, 0, 0, 0);
            buttonTextWindow.Click += ButtonTextWindow_Click;
            buttonTextWindow.Font = new Font("굴림", 10, FontStyle.Regular, GraphicsUnit.Pixel);
            // The T button is added to Controls but starts hidden.
            buttonTextWindow.Visible = false;
            this.Controls.Add(buttonTextWindow);
            buttonScaleReduce.Text = "-";
            buttonScaleReduce.FlatStyle = FlatStyle.Flat;
            buttonScaleReduce.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            buttonScaleReduce.BackColor = Color.FromArgb(240, 240, 240);
            buttonScaleReduce.ForeColor = Color.Black;
            buttonScaleReduce.Margin = new Padding(0, 0, 0, 0);
            buttonScaleReduce.Click += ButtonScaleReduce_Click;
            buttonScaleReduce.Font = new Font("굴림", 10, FontStyle.Regular, GraphicsUnit.Pixel);
            this.Controls.Add(buttonScaleReduce);
            buttonScreenSetup.Text = "S";
            buttonScreenSetup.FlatStyle = FlatStyle.Flat;
            buttonScreenSetup.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            buttonScreenSetup.BackColor = Color.FromArgb(240, 240, 240);
            buttonScreenSetup.ForeColor = Color.Black;
            buttonScreenSetup.Margin = new Padding(0, 0, 0, 0);
            buttonScreenSetup.Click += ButtonScreenSetup_Click;
            buttonScreenSetup.Font = new Font("굴림", 10, FontStyle.Regular, GraphicsUnit.Pixel);
            this.Controls.Add(buttonScreenSetup);
            buttonScaleExpand.Text = "+";
            buttonScaleExpand.FlatStyle = FlatStyle.Flat;
            buttonScaleExpand.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            buttonScaleExpand.BackColor = Color.FromArgb(240, 240, 240);
            buttonScaleExpand.ForeColor = Color.Black;
            buttonScaleExpand.Margin = new Padding(0, 0, 0, 0);
            buttonScaleExpand.Click += ButtonScaleExpand_Click;
            buttonScaleExpand.Font = new Font("굴림", 10, FontStyle.Regular, GraphicsUnit.Pixel);
            this.Controls.Add(buttonScaleExpand);

            // Separators are added as "-" entries, which WinForms draws as divider lines between
            // groups.
            ContextMenu ctxMenu = new ContextMenu();

            itemSaveConfig = new MenuItem("Save execution configuration");
            itemSaveConfig.Checked = IsSave;
            itemSaveConfig.Click += ItemSaveConfig_Click;

            ctxMenu.MenuItems.Add(itemSaveConfig);
            ctxMenu.MenuItems.Add("-");

            itemAddIndicator = new MenuItem("Add Indicator");
            itemAddIndicator.Click += ItemAddIndicator_Click;
            ctxMenu.MenuItems.Add(itemAddIndicator);

            // Only the add item is kept in a field; the delete item stays local because nothing
            // else updates it.
            MenuItem itemRemoveIndicator = new MenuItem("Delete Indicator");
            itemRemoveIndicator.Click += ItemRemoveIndicator_Click;
            ctxMenu.MenuItems.Add(itemRemoveIndicator);
            ctxMenu.MenuItems.Add("-");

            MenuItem itemDrawings = new MenuItem("Chart Tools");
            itemDrawings.MenuItems.AddRange(MakeMenuChartTools());
            ctxMenu.MenuItems.Add(itemDrawings);

            MenuItem itemClearDrawings = new MenuItem("Clear Chart Tools");
            itemClearDrawings.Click += ItemClearChartTools_Click;
            ctxMenu.MenuItems.Add(itemClearDrawings);
            ctxMenu.MenuItems.Add("-");

            itemDataWindow = new MenuItem("Data Window");
            itemDataWindow.Checked = ShowDataWindow;
            itemDataWindow.Click += ButtonDataWindow_Click;
            ctxMenu.MenuItems.Add(itemDataWindow);

            // The menu is assigned before Color Settings is appended; it still shows up because
            // the same menu object is changed afterwards.
            this.ContextMenu = ctxMenu;

            MenuItem itemColorSetting = new MenuItem("Color Settings");
            itemColorSetting.Click += ItemColorSetting_Click;
            ctxMenu.MenuItems.Add(itemColorSetting);
        }

        /// <summary>
        /// Intraday setup builds only the context menu, with save, data window and color items; it
        /// adds no scroll bar or buttons, and its mode makes VisibleSize use a fixed 50 pixel left
        /// gap.
        /// </summary>
        public void initIntraDay()
        {
            type = TYPE_STOCK_PRICE_INTRADAY; //인트라데이 
            ContextMenu ctxMenu = new ContextMenu();

            itemSaveConfig = new MenuItem("Save execution configuration");
            itemSaveConfig.Checked = IsSave;
            itemSaveConfig.Click += ItemSaveConfig_Click;

            ctxMenu.MenuItems.Add(itemSaveConfig);
            ctxMenu.MenuItems.Add("-");

            itemDataWindow = new MenuItem("Data Window");
            itemDataWindow.Checked = ShowDataWindow;
            itemDataWindow.Click += ButtonDataWindow_Click;
            ctxMenu.MenuItems.Add(itemDataWindow);

            this.ContextMenu = ctxMenu;

            MenuItem itemColorSetting = new MenuItem("Color Settings");
            itemColorSetting.Click += ItemColorSetting_Click;
            ctxMenu.MenuItems.Add(itemColorSetting);
        }

        /// <summary>
        /// Compact mode with no scroll bar and a menu of just data window and color settings; it
        /// creates no save item, and ends by adding a chart with the arguments UpDownLast and Main.
        /// </summary>
        public void initUpDownLast()
        {
            type = TYPE_UPDOWN_LAST;

            // A zero height gives the plot the space under it in DrawAreaSize and switches
            // VisibleSize to rounding up the candle width.
            SCROLLBAR_HEIGHT = 0;

            ContextMenu ctxMenu = new ContextMenu();

            itemDataWindow = new MenuItem("Data Window");
            itemDataWindow.Checked = ShowDataWindow;
            itemDataWindow.Click += ButtonDataWindow_Click;
            ctxMenu.MenuItems.Add(itemDataWindow);

            this.ContextMenu = ctxMenu;

            MenuItem itemColorSetting = new MenuItem("Color Settings");
            itemColorSetting.Click += ItemColorSetting_Click;
            ctxMenu.MenuItems.Add(itemColorSetting);

            AddChart("UpDownLast", "Main");
        }

        /// <summary>
        /// Same scroll bar and buttons as initDefault, but the menu leaves out adding and deleting
        /// indicators while keeping chart tools, data window and color settings.
        /// </summary>
        public void initPortpolioReturn()
        {
            type = TYPE_PORTPOLIO_RETURN;

            scrollBar.RightToLeft = RightToLeft.Yes;
            scrollBar.ValueChanged += ScrollBar_ValueChanged;
            this.Controls.Add(scrollBar);

            buttonDataWindow.Text = "D";
            buttonDataWindow.FlatStyle = FlatStyle.Flat;
            buttonDataWindow.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            buttonDataWindow.BackColor = Color.FromArgb(240, 240, 240);
            buttonDataWindow.ForeColor = Color.Black;
            buttonDataWindow.Margin = new Padding(0, 0, 0, 0);
            buttonDataWindow.Click += ButtonDataWindow_Click;
            buttonDataWindow.Font = new Font("굴림", 10, FontStyle.Regular, GraphicsUnit.Pixel);
            this.Controls.Add(buttonDataWindow);
            buttonTextWindow.Text = "T";
            buttonTextWindow.FlatStyle = FlatStyle.Flat;
            buttonTextWindow.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            buttonTextWindow.BackColor = Color.FromArgb(240, 240, 240);
            buttonTextWindow.ForeColor = Color.Black;
            buttonTextWindow.Margin = new Padding(0, 0, 0, 0);
            buttonTextWindow.Click += ButtonTextWindow_Click;
            buttonTextWindow.Font = new Font("굴림", 10, FontStyle.Regular, GraphicsUnit.Pixel);
            buttonTextWindow.Visible = false;
            this.Controls.Add(buttonTextWindow);
            buttonScaleReduce.Text = "-";
            buttonScaleReduce.FlatStyle = FlatStyle.Flat;
            buttonScaleReduce.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            buttonScaleReduce.BackColor = Color.FromArgb(240, 240, 240);
            buttonScaleReduce.ForeColor = Color.Black;
            buttonScaleReduce.Margin = new Padding(0, 0, 0, 0);
            buttonScaleReduce.Click += ButtonScaleReduce_Click;
            buttonScaleReduce.Font = new Font("굴림", 10, FontStyle.Regular, GraphicsUnit.Pixel);
            this.Controls.Add(buttonScaleReduce);
            buttonScreenSetup.Text = "S";
            buttonScreenSetup.FlatStyle = FlatStyle.Flat;
            buttonScreenSetup.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            buttonScreenSetup.BackColor = Color.FromArgb(240, 240, 240);
            buttonScreenSetup.ForeColor = Color.Black;
            buttonScreenSetup.Margin = new Padding(0, 0, 0, 0);
            buttonScreenSetup.Click += ButtonScreenSetup_Click;
            buttonScreenSetup.Font = new Font("굴림", 10, FontStyle.Regular, GraphicsUnit.Pixel);
            this.Controls.Add(buttonScreenSetup);
            buttonScaleExpand.Text = "+";
            buttonScaleExpand.FlatStyle = FlatStyle.Flat;
            buttonScaleExpand.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            buttonScaleExpand.BackColor = Color.FromArgb(240, 240, 240);
            buttonScaleExpand.ForeColor = Color.Black;
            buttonScaleExpand.Margin = new Padding(0, 0, 0, 0);
            buttonScaleExpand.Click += ButtonScaleExpand_Click;
            buttonScaleExpand.Font = new Font("굴림", 10, FontStyle.Regular, GraphicsUnit.Pixel);
            this.Controls.Add(buttonScaleExpand);

            // Menu order: save flag, chart tools, clear tools, data window, then color settings
            // last.
            ContextMenu ctxMenu = new ContextMenu();

            itemSaveConfig = new MenuItem("Save execution configuration");
            itemSaveConfig.Checked = IsSave;
            itemSaveConfig.Click += ItemSaveConfig_Click;

            ctxMenu.MenuItems.Add(itemSaveConfig);
            ctxMenu.MenuItems.Add("-");

            MenuItem itemDrawings = new MenuItem("Chart Tools");
            itemDrawings.MenuItems.AddRange(MakeMenuChartTools());
            ctxMenu.MenuItems.Add(itemDrawings);

            MenuItem itemClearDrawings = new MenuItem("Clear Chart Tools");
            itemClearDrawings.Click += ItemClearChartTools_Click;
            ctxMenu.MenuItems.Add(itemClearDrawings);
            ctxMenu.MenuItems.Add("-");

            itemDataWindow = new MenuItem("Data Window");
            itemDataWindow.Checked = ShowDataWindow;
            itemDataWindow.Click += ButtonDataWindow_Click;
            ctxMenu.MenuItems.Add(itemDataWindow);

            this.ContextMenu = ctxMenu;

            MenuItem itemColorSetting = new MenuItem("Color Settings");
            itemColorSetting.Click += ItemColorSetting_Click;
            ctxMenu.MenuItems.Add(itemColorSetting);
        }

        /// <summary>
        /// Tick price setup, identical to the portfolio return setup apart from the type code it
        /// stores.
        /// </summary>
        public void initStockPriceTick()
        {
            type = TYPE_STOCK_PRICE_TICK;

            scrollBar.RightToLeft = RightToLeft.Yes;
            scrollBar.ValueChanged += ScrollBar_ValueChanged;
            this.Controls.Add(scrollBar);

            buttonDataWindow.Text = "D";
            buttonDataWindow.FlatStyle = FlatStyle.Flat;
            buttonDataWindow.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            buttonDataWindow.BackColor = Color.FromArgb(240, 240, 240);
            buttonDataWindow.ForeColor = Color.Black;
            buttonDataWindow.Margin = new Padding(0, 0, 0, 0);
            buttonDataWindow.Click += ButtonDataWindow_Click;
            buttonDataWindow.Font = new Font("굴림", 10, FontStyle.Regular, GraphicsUnit.Pixel);
            this.Controls.Add(buttonDataWindow);
            buttonTextWindow.Text = "T";
            buttonTextWindow.FlatStyle = FlatStyle.Flat;
            buttonTextWindow.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            buttonTextWindow.BackColor = Color.FromArgb(240, 240, 240);
            buttonTextWindow.ForeColor = Color.Black;
            buttonTextWindow.Margin = new Padding(0, 0, 0, 0);
            buttonTextWindow.Click += ButtonTextWindow_Click;
            buttonTextWindow.Font = new Font("굴림", 10, FontStyle.Regular, GraphicsUnit.Pixel);
            buttonTextWindow.Visible = false;
            this.Controls.Add(buttonTextWindow);
            buttonScaleReduce.Text = "-";
            buttonScaleReduce.FlatStyle = FlatStyle.Flat;
            buttonScaleReduce.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            buttonScaleReduce.BackColor = Color.FromArgb(240, 240, 240);
            buttonScaleReduce.ForeColor = Color.Black;
            buttonScaleReduce.Margin = new Padding(0, 0, 0, 0);
            buttonScaleReduce.Click += ButtonScaleReduce_Click;
            buttonScaleReduce.Font = new Font("굴림", 10, FontStyle.Regular, GraphicsUnit.Pixel);
            this.Controls.Add(buttonScaleReduce);
            buttonScreenSetup.Text = "S";
            buttonScreenSetup.FlatStyle = FlatStyle.Flat;
            buttonScreenSetup.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            buttonScreenSetup.BackColor = Color.FromArgb(240, 240, 240);
            buttonScreenSetup.ForeColor = Color.Black;
            buttonScreenSetup.Margin = new Padding(0, 0, 0, 0);
            buttonScreenSetup.Click += ButtonScreenSetup_Click;
            buttonScreenSetup.Font = new Font("굴림", 10, FontStyle.Regular, GraphicsUnit.Pixel);
            this.Controls.Add(buttonScreenSetup);
            buttonScaleExpand.Text = "+";
            buttonScaleExpand.FlatStyle = FlatStyle.Flat;
            buttonScaleExpand.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            buttonScaleExpand.BackColor = Color.FromArgb(240, 240, 240);
            buttonScaleExpand.ForeColor = Color.Black;
            buttonScaleExpand.Margin = new Padding(0, 0, 0, 0);
            buttonScaleExpand.Click += ButtonScaleExpand_Click;
            buttonScaleExpand.Font = new Font("굴림", 10, FontStyle.Regular, GraphicsUnit.Pixel);
            this.Controls.Add(buttonScaleExpand);

            // The menu matches the portfolio return one: no indicator add or delete, and color
            // settings appended after assignment.
            ContextMenu ctxMenu = new ContextMenu();

            itemSaveConfig = new MenuItem("Save execution configuration");
            itemSaveConfig.Checked = IsSave;
            itemSaveConfig.Click += ItemSaveConfig_Click;

            ctxMenu.MenuItems.Add(itemSaveConfig);
            ctxMenu.MenuItems.Add("-");

            MenuItem itemDrawings = new MenuItem("Chart Tools");
            itemDrawings.MenuItems.AddRange(MakeMenuChartTools());
            ctxMenu.MenuItems.Add(itemDrawings);

            MenuItem itemClearDrawings = new MenuItem("Clear Chart Tools");
            itemClearDrawings.Click += ItemClearChartTools_Click;
            ctxMenu.MenuItems.Add(itemClearDrawings);
            ctxMenu.MenuItems.Add("-");

            itemDataWindow = new MenuItem("Data Window");
            itemDataWindow.Checked = ShowDataWindow;
            itemDataWindow.Click += ButtonDataWindow_Click;
            ctxMenu.MenuItems.Add(itemDataWindow);

            this.ContextMenu = ctxMenu;

            MenuItem itemColorSetting = new MenuItem("Color Settings");
            itemColorSetting.Click += ItemColorSetting_Click;
            ctxMenu.MenuItems.Add(itemColorSetting);
        }
    }
}
