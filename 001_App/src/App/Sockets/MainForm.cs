/*
 * Serves as the borderless MDI main window of a desktop client. It hosts LayoutScreenForm children
 * on ten numbered virtual screens, keeps a tab strip in the top bar in step with them, and draws
 * its own caption and resize zones. Socket messages are sorted by type: session messages go to a
 * dispatch queue handled on the UI thread. Order and trade messages are coalesced so only the
 * newest per key survives, then flushed into a general queue, which a worker thread forwards to
 * the screens subscribed to the message's channel key. Channel keys come from an XML file read in
 * the constructor. Subscribe, Unsubscribe and Resubscribe batch server requests per request key
 * through ChannelGroup. A 100 ms patch thread times idle lock, heartbeat and exit, and also drives
 * the bottom-bar ticker and the queue flushes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using Newtonsoft.Json.Linq;
using App.Strings;
using App.Controls2;
using Screens;
using dravirex.widget.inter;
using AppContext = App.Controls2.AppContext;
using WindowTab = App.Sockets.AnimatedDragPanel;

namespace App.Sockets
{
    public class MainForm : Form, TopBar.IActionListener, IRequestHandler, BottomBar.IQuoteActionListener, IPopupListener, SocketClient.IConnectionListener
    {
        /// <summary>
        /// Win32 message ids and hit-test results used by WndProc to give the borderless form a
        /// draggable top strip and resizable side and bottom edges. The values are the standard
        /// user32 ones.
        /// </summary>
        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_MOVE = 0xF010;
        private const int WM_NCLBUTTONDBLCLK = 0x00A3;
        private const int WM_NCHITTEST = 0x0084;
        private const int HTCAPTION = 2;
        private const int HTLEFT = 10;
        private const int HTRIGHT = 11;
        private const int HTBOTTOM = 15;
        private const int HTBOTTOMLEFT = 16;
        private const int HTBOTTOMRIGHT = 17;
        /// <summary>
        /// Used only by OnMainLoad. WM_UPDATEUISTATE is sent with wParam packed as (UISF_HIDEACCEL
        /// &lt;&lt; 16 | UIS_CLEAR), which clears the hide-accelerator state so keyboard mnemonics
        /// are underlined.
        /// </summary>
        private const uint WM_UPDATEUISTATE = 0x0128;
        private const uint UIS_CLEAR = 2;
        private const uint UISF_HIDEACCEL = 2;

        /// <summary>
        /// Delegate shapes passed to Control.Invoke. They move message and error handling from
        /// socket and worker threads onto the UI thread, with the sender and message passed as an
        /// object array.
        /// </summary>
        private delegate void MessageHandler(ClientBase sender, IMessage message);
        private delegate void ErrorHandler(ClientBase sender, ErrorInfo error);

        /// <summary>
        /// Managed mirror of the Win32 LASTINPUTINFO structure. Size must hold the structure's byte
        /// size before GetLastInputInfo is called, and Time then receives the tick count of the
        /// most recent keyboard or mouse input.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct LastInputInfo
        {
            public uint Size;
            public uint Time;
        }

        /// <summary>
        /// Fills LastInputInfo. GetIdleTime ignores the return value, while GetLastInputTime throws
        /// when it reports failure.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool GetLastInputInfo(ref LastInputInfo info);

        /// <summary>
        /// Read only by GetLastInputTime, which puts the returned code into the message of the
        /// exception it throws.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern uint GetLastError();

        /// <summary>
        /// Sends a window message synchronously. Called once, from OnMainLoad, with this form's
        /// handle.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, UIntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Static, so EnqueueInbound can add from any thread without an instance. ProcessOutbound,
        /// driven by the inbound timer, removes at most one item per tick.
        /// </summary>
        private static readonly ConcurrentQueue<TransactionItem> inboundQueue = new ConcurrentQueue<TransactionItem>();

        /// <summary>
        /// Each map goes from a channel key to its subscribers, which are keyed by form.ToString(),
        /// so that string must differ between forms for each to get its own slot. Keys for
        /// primaryListeners and otherListeners are created only by LoadChannel. Subscribe skips any
        /// such key that is not already present, while secondaryListeners gains new keys on demand.
        /// </summary>
        private readonly Dictionary<string, ConcurrentDictionary<string, Form>> primaryListeners = new Dictionary<string, ConcurrentDictionary<string, Form>>();
        private readonly Dictionary<string, ConcurrentDictionary<string, Form>> otherListeners = new Dictionary<string, ConcurrentDictionary<string, Form>>();
        private readonly Dictionary<string, ConcurrentDictionary<string, Form>> secondaryListeners = new Dictionary<string, ConcurrentDictionary<string, Form>>();
        /// <summary>
        /// Maps a base channel key to the request message type ChannelGroup.Send builds. A key
        /// without an entry here sends nothing when subscribed or unsubscribed.
        /// </summary>
        private readonly Dictionary<string, string> requestTypes = new Dictionary<string, string>();
        /// <summary>
        /// Maps a message type, which is also a base channel key, to the body field names whose
        /// values are appended to form a full channel key. ChannelGroup.Add uses the same list in
        /// reverse, turning key segments back into request fields.
        /// </summary>
        private readonly Dictionary<string, List<string>> keyFields = new Dictionary<string, List<string>>();
        /// <summary>
        /// When a base key has an entry here, ChannelGroup packs all of its rows into one array
        /// under this field name. The result is one request for the whole group instead of one per
        /// key.
        /// </summary>
        private readonly Dictionary<string, string> listFields = new Dictionary<string, string>();
        /// <summary>
        /// Custom maximize state, kept separate from Form.WindowState. normalLocation and
        /// normalSize hold the restore geometry, which OnLocationChanged and OnSizeChanged update
        /// only while this flag is false.
        /// </summary>
        private bool isMaximized = true;
        private Point normalLocation;
        private Size normalSize;
        /// <summary>
        /// Records, for screen numbers 0 to 9 (seeded in the constructor), whether that screen's
        /// windows are in maximized mode. Indexing with any other number throws
        /// KeyNotFoundException.
        /// </summary>
        internal readonly Dictionary<int, bool> screenCount = new Dictionary<int, bool>();
        /// <summary>
        /// Work area seen on the previous FitToWorkArea call. The window is only snapped again
        /// after the area actually changes.
        /// </summary>
        private Rectangle lastBounds;
        /// <summary>
        /// Tick count of the first heartbeat, set once by SendHeartbeat or ShowStartupHint.
        /// </summary>
        private long heartbeatStart = 0L;
        /// <summary>
        /// Set by ApplyTimeSync and ApplyServerTime. timeSlip is local milliseconds minus server
        /// milliseconds, and UpdateTicker subtracts it to show server time.
        /// </summary>
        private bool isTimeSynced = false;
        private long timeSlip = 0L;
        private PanelLayout layoutPanel;
        /// <summary>
        /// When true, OnClosing closes without asking, and ShowException and ShowRateLimitDialog
        /// show nothing.
        /// </summary>
        private bool isAppLogout = false;
        /// <summary>
        /// Holds session-level messages for HandleSessionMessage. DispatchOne removes one per
        /// dispatch-timer tick, and FlushDispatchQueue empties it every half second from the patch
        /// thread.
        /// </summary>
        private readonly ConcurrentQueue<TransactionItem> dispatchQueue = new ConcurrentQueue<TransactionItem>();
        /// <summary>
        /// Consumed by RunGeneralProcessor. It is fed directly by OnReceived and by the order and
        /// trade flushes.
        /// </summary>
        private readonly ConcurrentQueue<TransactionItem> generalQueue = new ConcurrentQueue<TransactionItem>();
        /// <summary>
        /// RunOrderCollector moves items from orderQueue into latestOrders, overwriting by key, so
        /// a burst of updates for one key shrinks to the newest before FlushLatestOrders sends it
        /// on.
        /// </summary>
        private readonly ConcurrentQueue<TransactionItem> orderQueue = new ConcurrentQueue<TransactionItem>();
        private readonly ConcurrentDictionary<string, TransactionItem> latestOrders = new ConcurrentDictionary<string, TransactionItem>();
        /// <summary>
        /// The same coalescing scheme as the order fields, fed by RunTradeCollector and emptied by
        /// FlushLatestTrades.
        /// </summary>
        private readonly ConcurrentQueue<TransactionItem> tradeQueue = new ConcurrentQueue<TransactionItem>();
        private readonly ConcurrentDictionary<string, TransactionItem> latestTrades = new ConcurrentDictionary<string, TransactionItem>();
        /// <summary>
        /// Every LayoutScreenForm this class creates is added here. Its order sets the tab order in
        /// RebuildTabBar and the eviction order in AddTab and RebuildTabs, and EndTabDrag rewrites
        /// it.
        /// </summary>
        internal readonly List<Form> dockableForms = new List<Form>();
        private TerminalSession context;
        /// <summary>
        /// Virtual screen currently shown. New screens take this number, and SwitchScreen changes
        /// it.
        /// </summary>
        private int currentScreenNo;
        /// <summary>
        /// Thickness of the WndProc hit-test zones: a 25 px caption strip at the top and 5 px
        /// resize borders on the left, right and bottom.
        /// </summary>
        private Padding paddingForm;
        private SolidBrush backgroundGradientBrush1;
        private SolidBrush backgroundGradientBrush2;
        private int currentTime = 0;
        private DayOfWeek currentDay = DayOfWeek.Sunday;
        /// <summary>
        /// Tick dividers for the 100 ms patch loop. patchCount0 wraps at 10 (once per second),
        /// patchCount2 at 600 (once per minute) and patchCount3 at 5 (every half second).
        /// patchCount4, 5 and 6 wrap at 30 inside UpdateTicker, which the loop calls every tick, so
        /// each fires about every 3 s.
        /// </summary>
        private int patchCount0 = 0;
        private int patchCount1 = 0;
        private int patchCount2 = 0;
        private int patchCount3 = 0;
        private int patchCount4 = 0;
        /// <summary>
        /// Step counter for the index display, kept in 0 to 59. Each step shows one of three
        /// deltas, and step 0 also re-requests the index, so about every 180 s.
        /// </summary>
        private int loopCount = 0;
        private int patchCount5 = 0;
        /// <summary>
        /// Rotation positions into announcements and classRooms. They are reduced modulo the list
        /// size before use, so a list that shrank still yields a valid index.
        /// </summary>
        private int announceIndex = 0;
        private int patchCount6 = 0;
        private int classIndex = 0;
        /// <summary>
        /// Scratch state for ProcessOutbound, shared between its calls. TryDequeue overwrites
        /// currentItem on each successful dequeue.
        /// </summary>
        private TransactionItem currentItem = new TransactionItem();
        private JsonMessage currentMessage;
        private JObject currentJson;
        private JObject currentHead;
        private string currentType = StringTable.GetString3();
        /// <summary>
        /// Latest index body from ApplyIndex. While it is null, UpdateTicker skips the index
        /// rotation entirely.
        /// </summary>
        private JObject indexData = null;
        /// <summary>
        /// Rows rotated through the bottom bar. ApplyAnnouncements and ApplyEvents add rows only
        /// while a list holds fewer than five, but AddEvent inserts into classRooms without that
        /// limit.
        /// </summary>
        private readonly List<JObject> announcements = new List<JObject>();
        private readonly List<JObject> classRooms = new List<JObject>();
        /// <summary>
        /// Horizontal scroll value of the title bar's tab panel. Every tab is 150 px wide, and each
        /// tab method clamps this to at least 1.
        /// </summary>
        private int scrollOffset = 1;
        /// <summary>
        /// Throttle stamps. ShowRateLimitDialog shows at most one dialog per 500 ms, and
        /// ShowThrottledMessage applies the same 500 ms gap to each distinct message text.
        /// </summary>
        private long lastRateLimitTime = 0L;
        private readonly Dictionary<string, long> lastMessageTimes = new Dictionary<string, long>();
        /// <summary>
        /// The MDI client area, found in OnMainLoad. A click on it dismisses loadingForm.
        /// </summary>
        private Control mdiClient;
        private BrareRa.FormGif loadingForm;
        /// <summary>
        /// Last status shown on the two notice buttons, so the buttons are rebuilt only when the
        /// status text changes. The ClickAttached flags make UpdateNoticeButtons add each click
        /// handler only once.
        /// </summary>
        private string lastOpenNotice = string.Empty;
        private string lastOrderNotice = string.Empty;
        private bool openClickAttached = false;
        private bool orderClickAttached = false;
        private IContainer components = null;
        private TopBar titleBar;
        private BottomBar bottomBar;
        private NotifyIcon notifyIcon;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripMenuItem toolStripMenuItem2;

        /// <summary>
        /// Builds the window in a fixed order. The session is stored before InitializeComponent and
        /// SetToolbarMode because both the theme and the title text read it. The bars must exist
        /// before they are themed. Channel definitions load before any Subscribe call can rely on
        /// them, and the worker threads start last, once every queue and map they touch exists.
        /// </summary>
        public MainForm(TerminalSession context, bool showLoginWindow)
        {
            if (LauncherWindow.IsExclusive) {
                Icon = new Icon(StringTable.GetString332());
            } else {
                Icon = new Icon(StringTable.GetString332());
            }

            // Configures a layout panel that points back at this form, with no scrolling and a
            // light grey background.
            layoutPanel = new PanelLayout();
            layoutPanel.ParentForm = this;
            layoutPanel.AutoScroll = false;
            layoutPanel.BackColor = System.Drawing.Color.FromArgb(184, 185, 189);
            layoutPanel.BorderStyle = BorderStyle.None;

            this.context = context;
            // Creates titleBar and bottomBar, which SetToolbarMode styles on the next call.
            InitializeComponent();

            // False applies the theme colours only. Stored image resources and the preferences
            // that the true path removes stay untouched.
            bool resetImages = false;
            SetToolbarMode(resetImages);

            // AllPaintingInWmPaint with optimized double buffering makes OnPaint's two background
            // fills draw without flicker, and ResizeRedraw repaints the whole client area on every
            // resize.
            DoubleBuffered = true;
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);

            paddingForm = new Padding(5, 25, 5, 5);
            backgroundGradientBrush1 = new SolidBrush(System.Drawing.Color.FromArgb(44, 44, 44));
            backgroundGradientBrush2 = new SolidBrush(System.Drawing.Color.FromArgb(44, 44, 44));

            // Registers for socket open, close and receive events. OnClosed removes this
            // registration.
            context.GetSocket().AddListener((SocketClient.IConnectionListener)this);

            titleBar.ActionDelegate = this;
            titleBar.Setup(context, StringTable.CachedText1123());
            titleBar.SetupButtons();

            // The title text is built by appending: a fixed label with the session version, then a
            // marker in either of two cases, then the account code, then one suffix chosen by the
            // stored content, then the saved layout name in upper case if there is one.
            titleBar.VersionText = string.Concat(StringTable.CachedText1124(), context.GetVersion());
            titleBar.VersionText += StringTable.StringAt637();

            // The marker is added when the login window is shown and the new-login-server
            // preference is on, or when the login window is not shown and the session reports
            // itself dirty.
            if (showLoginWindow) {
                if (Preferences.UseNewLoginServer) {
                    titleBar.VersionText += StringTable.CachedText1125();
                }
            } else {
                if (context.IsDirty()) {
                    titleBar.VersionText += StringTable.CachedText1125();
                }
            }
            titleBar.VersionText = string.Concat(titleBar.VersionText, StringTable.CachedText1126(), context.GetAccountCode());
            // name is used only when the stored content matches the first branch below. There it
            // appears between two fixed strings.
            string name = (string)((Preferences)context).GetValue(StringTable.GetString366());
            string serverName = context.GetSavedLayout();
            if (context.GetStoredContent().Equals(StringTable.GetString360())) {
                titleBar.VersionText = string.Concat(titleBar.VersionText, StringTable.CachedText1127(), name, StringTable.CachedText1128());
            } else if (context.GetStoredContent().Equals(StringTable.GetString361())) {
                titleBar.VersionText += StringTable.CachedText1129();
            } else if (context.GetStoredContent().Equals(StringTable.GetString362())) {
                titleBar.VersionText += StringTable.CachedText1130();
            } else if (context.GetStoredContent().Equals(StringTable.GetString363())) {
                titleBar.VersionText += StringTable.CachedText1131();
            } else if (context.GetStoredContent().Equals(StringTable.GetString364())) {
                titleBar.VersionText += StringTable.CachedText1132();
            } else {
                titleBar.VersionText += StringTable.CachedText1133();
            }
            if (!string.IsNullOrEmpty(serverName)) {
                titleBar.VersionText = string.Concat(titleBar.VersionText, StringTable.CachedText1134(), serverName.ToUpper(), StringTable.CachedText1128());
            }

            bottomBar.BindSource(context);
            bottomBar.ActionDelegate = this;
            // Loads channel definitions from an XML resource. With XmlResolver set to null, no
            // external resources are fetched while parsing. A root element with an unexpected
            // name, a bad child, or any other failure is swallowed. Loading then simply stops, and
            // any channel missing from primaryListeners or otherListeners is ignored later by
            // Subscribe.
            try {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(context.getResourcePath(StringTable.CachedText905(), StringTable.CachedText1135()));
                XmlNode nodes = doc.DocumentElement;
                if (!StringTable.CachedText1136().Equals(nodes.Name)) {
                    throw new ArgumentException(string.Concat(StringTable.StringAt601(), nodes.Name));
                }
                XmlNodeList childList = nodes.ChildNodes;
                foreach (XmlNode child in childList) {
                    LoadChannel(child);
                }
            } catch (Exception) {
            }

            // Seeds screens 0 to 9 as not maximized. ShowScreen, OpenByName and others index this
            // dictionary directly with ScreenNo.
            screenCount.Add(0, false);
            screenCount.Add(1, false);
            screenCount.Add(2, false);
            screenCount.Add(3, false);
            screenCount.Add(4, false);
            screenCount.Add(5, false);
            screenCount.Add(6, false);
            screenCount.Add(7, false);
            screenCount.Add(8, false);
            screenCount.Add(9, false);

            // Starts maximized over the work area and prepares a centred 1280 × 600 restore size,
            // shrunk to fit the area. For a 1920 × 1040 area at (0,0), normalLocation becomes
            // (320, 220).
            Rectangle bounds = GetWorkArea();
            isMaximized = true;
            Location = bounds.Location;
            Size = bounds.Size;
            normalSize = new Size(1280, 600);
            if (normalSize.Width > bounds.Size.Width) {
                normalSize.Width = bounds.Size.Width;
            }
            if (normalSize.Height > bounds.Size.Height) {
                normalSize.Height = bounds.Size.Height;
            }
            normalLocation = bounds.Location;
            normalLocation.X = normalLocation.X + (bounds.Size.Width - normalSize.Width) / 2;
            normalLocation.Y = normalLocation.Y + (bounds.Size.Height - normalSize.Height) / 2;
            // When a font preference string exists, it is parsed with FontConverter and rebuilt in
            // point units as the session's global font.
            if (((Preferences)context).GetValue(StringTable.CachedText1137()) != null) {
                System.Drawing.FontConverter converter = new System.Drawing.FontConverter();
                System.Drawing.Font globalFont = (converter.ConvertFromString((string)((Preferences)context).GetValue(StringTable.CachedText1137())) as System.Drawing.Font);
                context.GlobalFont = new System.Drawing.Font(globalFont.FontFamily, globalFont.Size, globalFont.Style, System.Drawing.GraphicsUnit.Point);
            }
            // Keeps floating screens in step with the main form's visibility; see
            // OnMainVisibleChanged.
            VisibleChanged += OnMainVisibleChanged;

            // Starts four threads that loop until IsDisposed is true: the timing loop, the general
            // queue consumer, and the order and trade coalescers.
            new System.Threading.Thread(RunPatch).Start();
            new System.Threading.Thread(RunGeneralProcessor).Start();
            new System.Threading.Thread(RunOrderCollector).Start();
            new System.Threading.Thread(RunTradeCollector).Start();
        }

        /// <summary>
        /// MDI children follow their parent's visibility through Windows Forms itself. Only
        /// floating screens, those with no MdiParent, on the current screen are set here by hand.
        /// </summary>
        private void OnMainVisibleChanged(object sender, EventArgs e) {
            foreach (Form x in dockableForms) {
                if (x is LayoutScreenForm) {
                    LayoutScreenForm y = (LayoutScreenForm)x;
                    if (y.ScreenNo == currentScreenNo && y.MdiParent == null) {
                        y.Visible = this.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the session's theme name to the context, then colours the title and bottom bars
        /// to match it. An unmatched theme name falls to the dark default branch. Every open screen
        /// reloads its layout, and the popup class is themed last. resetImages true also restores
        /// default image resources and drops five stored preferences.
        /// </summary>
        public void SetToolbarMode(bool resetImages) {
            context.ApplyTheme(context.GetThemeName());
            // First writes one set of default image resources for every theme. The dark default
            // branch below may overwrite them with its own set.
            if (resetImages) {
                context.SetResource(StringTable.StringAt450(), StringTable.CachedText1138());
                context.SetResource(StringTable.StringAt451(), StringTable.CachedText1139());
                context.SetResource(StringTable.StringAt452(), StringTable.CachedText1140());
                context.SetResource(StringTable.CachedText1141(), StringTable.CachedText1142());
                context.SetResource(StringTable.CachedText1143(), StringTable.CachedText1142());
                ((Preferences)context).RemoveValue(StringTable.CachedText1144());
                ((Preferences)context).RemoveValue(StringTable.CachedText1145());
                ((Preferences)context).RemoveValue(StringTable.CachedText1146());
                ((Preferences)context).RemoveValue(StringTable.CachedText1147());
                ((Preferences)context).RemoveValue(StringTable.CachedText1148());
            }

            // Each named theme gives the title bar a background, a button colour and four text and
            // hover colours. Only this first theme passes false to SetWindowMax. The light themes
            // share one bottom-bar palette.
            if (context.GetThemeName().Equals(StringTable.GetString7())) {
                titleBar.SetBackground(Color.FromArgb(0, 128, 10));
                titleBar.SetButtonColor(Color.FromArgb(26, 141, 35));
                titleBar.SetColors(Color.FromArgb(255, 255, 255), Color.FromArgb(50, 178, 60), Color.FromArgb(74, 202, 84), Color.FromArgb(0, 0, 0));
                titleBar.SetWindowMax(false);
                bottomBar.ApplyTheme(Color.FromArgb(216, 216, 216), Color.FromArgb(231, 231, 231), Color.FromArgb(255, 255, 255));
                bottomBar.ApplyTextColors(Color.FromArgb(32, 32, 32), Color.FromArgb(0, 0, 0));
            } else if (context.GetThemeName().Equals(StringTable.GetString8())) {
                titleBar.SetBackground(Color.FromArgb(60, 80, 113));
                titleBar.SetButtonColor(Color.FromArgb(127, 127, 127));
                titleBar.SetColors(Color.FromArgb(255, 255, 255), Color.FromArgb(110, 130, 163), Color.FromArgb(134, 154, 187), Color.FromArgb(0, 0, 0));
                titleBar.SetWindowMax(true);
                bottomBar.ApplyTheme(Color.FromArgb(216, 216, 216), Color.FromArgb(231, 231, 231), Color.FromArgb(255, 255, 255));
                bottomBar.ApplyTextColors(Color.FromArgb(32, 32, 32), Color.FromArgb(0, 0, 0));
            } else if (context.GetThemeName().Equals(StringTable.GetString9())) {
                titleBar.SetBackground(Color.FromArgb(217, 47, 44));
                titleBar.SetButtonColor(Color.FromArgb(255, 80, 80));
                titleBar.SetColors(Color.FromArgb(255, 255, 255), Color.FromArgb(255, 97, 94), Color.FromArgb(255, 121, 115), Color.FromArgb(0, 0, 0));
                titleBar.SetWindowMax(true);
                bottomBar.ApplyTheme(Color.FromArgb(216, 216, 216), Color.FromArgb(231, 231, 231), Color.FromArgb(255, 255, 255));
                bottomBar.ApplyTextColors(Color.FromArgb(32, 32, 32), Color.FromArgb(0, 0, 0));
            } else if (context.GetThemeName().Equals(StringTable.GetString10())) {
                titleBar.SetBackground(Color.FromArgb(150, 150, 150));
                titleBar.SetButtonColor(Color.FromArgb(216, 216, 216));
                titleBar.SetColors(Color.FromArgb(255, 255, 255), Color.FromArgb(180, 180, 180), Color.FromArgb(204, 204, 204), Color.FromArgb(0, 0, 0));
                titleBar.SetWindowMax(true);
                bottomBar.ApplyTheme(Color.FromArgb(216, 216, 216), Color.FromArgb(231, 231, 231), Color.FromArgb(255, 255, 255));
                bottomBar.ApplyTextColors(Color.FromArgb(32, 32, 32), Color.FromArgb(0, 0, 0));
            } else {
                // Dark default theme. It is the only branch with a dark bottom-bar palette and
                // light text, and the only one that re-points the image resources when resetImages
                // is true.
                titleBar.SetBackground(Color.Black);
                titleBar.SetButtonColor(Color.FromArgb(44, 44, 44));
                titleBar.SetColors(Color.FromArgb(0, 0, 0), Color.FromArgb(100, 100, 100), Color.FromArgb(128, 128, 128), Color.FromArgb(255, 255, 255));
                titleBar.SetWindowMax(true);
                bottomBar.ApplyTheme(Color.FromArgb(32, 34, 39), Color.FromArgb(55, 58, 64), Color.FromArgb(85, 91, 102));
                bottomBar.ApplyTextColors(Color.FromArgb(187, 187, 187), Color.FromArgb(255, 255, 255));
                if (resetImages) {
                    context.SetResource(StringTable.StringAt450(), StringTable.CachedText1149());
                    context.SetResource(StringTable.StringAt451(), StringTable.CachedText1150());
                    context.SetResource(StringTable.StringAt452(), StringTable.CachedText1151());
                    context.SetResource(StringTable.CachedText1141(), StringTable.CachedText1152());
                    context.SetResource(StringTable.CachedText1143(), StringTable.CachedText1153());
                }
            }

            // Iterates a copy, so that forms opened or closed while a screen reloads cannot
            // disturb the enumeration.
            List<Form> dockableList = new List<Form>();
            dockableList.AddRange(dockableForms);
            foreach (Form form in dockableList) {
                if (form is LayoutScreenForm) {
                    ((LayoutScreenForm)form).ReloadLayout();
                }
            }
            // The popup class applies the theme statically, so popups created later use it too.
            ServerCall.ApplyTheme(context.GetThemeName());
        }

        /// <summary>
        /// With auto refresh on, the area spans all monitors (see getScreenBounds). Otherwise it is
        /// the working area of the monitor that holds this form.
        /// </summary>
        private Rectangle GetWorkArea() {
            TerminalSession client = context;
            Rectangle bounds = new Rectangle();
            if (client.IsAutoRefreshOn()) {
                bounds = getScreenBounds();
            } else {
                System.Windows.Forms.Screen currentScreen = System.Windows.Forms.Screen.FromControl(this);
                bounds = currentScreen.WorkingArea;
            }
            return bounds;
        }

        /// <summary>
        /// Combines all monitors' working areas. X and Y take the smallest origin, but since they
        /// start at 0 they only change for negative origins. Height is the smallest working height,
        /// starting from a 9999 sentinel, and Width is the sum of all widths. Example: 1920 × 1040
        /// monitors at x = -1920 and x = 0 give (-1920, 0, 3840, 1040).
        /// </summary>
        private Rectangle getScreenBounds() {
            Rectangle rectangle = new Rectangle();
            rectangle.Height = 9999;

            for (int i = 0; i < System.Windows.Forms.Screen.AllScreens.Length; i++) {
                System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.AllScreens[i];
                Rectangle bounds = screen.WorkingArea;
                if (rectangle.X > bounds.X) {
                    rectangle.X = bounds.X;
                }
                if (rectangle.Y > bounds.Y) {
                    rectangle.Y = bounds.Y;
                }
                if (rectangle.Height > bounds.Height) {
                    rectangle.Height = bounds.Height;
                }
                rectangle.Width += bounds.Width;
            }

            return rectangle;
        }

        /// <summary>
        /// Milliseconds since the last user input. The subtraction is unsigned, so it stays correct
        /// across a TickCount wrap: tick 50,000 with last input at 20,000 gives 30,000. A failed
        /// GetLastInputInfo is not checked here.
        /// </summary>
        public static uint GetIdleTime() {
            LastInputInfo info = default(LastInputInfo);
            info.Size = (uint)Marshal.SizeOf<LastInputInfo>(info);
            GetLastInputInfo(ref info);
            return (uint)Environment.TickCount - info.Time;
        }

        /// <summary>
        /// Signed milliseconds since system start, widened to long. Environment.TickCount itself
        /// wraps after about 24.9 days.
        /// </summary>
        public static long GetTickCount() {
            return Environment.TickCount;
        }

        /// <summary>
        /// Unlike GetIdleTime, this throws, with the Win32 error code as the message, when
        /// GetLastInputInfo fails.
        /// </summary>
        public static long GetLastInputTime() {
            LastInputInfo info = default(LastInputInfo);
            info.Size = (uint)Marshal.SizeOf<LastInputInfo>(info);
            if (!GetLastInputInfo(ref info)) {
                throw new Exception(GetLastError().ToString());
            }
            return info.Time;
        }

        /// <summary>
        /// Timing loop on its own thread, ticking every 100 ms until the form is disposed. UI work
        /// goes through Invoke, so each call waits for the UI thread. An exception anywhere in an
        /// iteration skips the rest of that iteration, but the counters still advance.
        /// </summary>
        private void RunPatch() {
            Console.WriteLine(StringTable.CachedText1154());
            MethodInvoker d1 = new MethodInvoker(StartDelayer);
            MethodInvoker d2 = new MethodInvoker(ClearPasswordFields);
            MethodInvoker d3 = new MethodInvoker(FitToWorkArea);
            MethodInvoker d4 = new MethodInvoker(UpdateTicker);
            MethodInvoker d5 = new MethodInvoker(SendHeartbeat);
            MethodInvoker d6 = new MethodInvoker(ExitApplication);
            long t1, t2, t3;
            int idleLockMin;
            int heartbeatMin = 0;
            int exitMin = 0;
            while (!IsDisposed) {
                try {
                    // Once per second: idle checks. The idle time t3 is compared against limits
                    // stored in session settings as minutes. Past a limit, the matching action
                    // repeats every second for as long as the user stays idle.
                    if (patchCount0 == 0) {
                        t1 = GetLastInputTime();
                        t2 = GetTickCount();
                        t3 = GetIdleTime();
                        idleLockMin = 0;
                        try {
                            // The start-page value divided by 100 gives the lock minutes: "500"
                            // gives 5. A value that does not parse leaves 0, which turns the lock
                            // off.
                            idleLockMin = int.Parse(context.GetStartPage(), CultureInfo.InvariantCulture) / 100;
                        } catch (Exception) { }
                        // With 5 minutes, the delay warning appears once idle exceeds 290,000 ms,
                        // and password fields are cleared once it exceeds 300,000 ms.
                        if (idleLockMin > 0) {
                            if (t3 > idleLockMin * 60 * 1000 - 10000) {
                                Invoke(d1);
                            }
                            if (t3 > idleLockMin * 60 * 1000) {
                                Invoke(d2);
                            }
                        }
                        try {
                            // Both variables are declared outside the loop, so a value that fails
                            // to parse keeps whatever was parsed on an earlier pass. If the first
                            // parse fails, neither variable is updated.
                            heartbeatMin = int.Parse(context.GetLastOpenedPage(), CultureInfo.InvariantCulture);
                            exitMin = int.Parse(context.GetHomePage(), CultureInfo.InvariantCulture);
                        } catch (Exception) { }
                        if (heartbeatMin > 0) {
                            if (t3 > heartbeatMin * 60 * 1000) {
                                Invoke(d5);
                            }
                        }
                        // Exit needs both values positive and waits for their combined minutes.
                        // With a heartbeat of 10 and an exit of 5, the heartbeat starts at 600,000
                        // ms idle and the application closes at 900,000 ms.
                        if (exitMin > 0 && heartbeatMin > 0) {
                            if (t3 > (heartbeatMin + exitMin) * 60 * 1000) {
                                Invoke(d6);
                            }
                        }
                    }
                    // Forces a garbage collection once every 600 ticks, about once a minute.
                    if (patchCount2 == 0) {
                        GC.Collect();
                    }
                    // Every fifth tick (500 ms): the coalesced trades and orders move to
                    // generalQueue, and then every queued session message is handled on the UI
                    // thread.
                    if (patchCount3 == 0) {
                        FlushLatestTrades();
                        FlushLatestOrders();
                        FlushDispatchQueue();
                    }
                    // Every tick the window is re-fitted to the work area and the bottom-bar
                    // ticker advances.
                    Invoke(d3);
                    Invoke(d4);
                } catch (Exception) { }
                System.Threading.Thread.Sleep(100);
                patchCount0++;
                patchCount0 %= 10;
                patchCount1++;
                patchCount1 %= 10;
                patchCount2++;
                patchCount2 %= 600;
                patchCount3++;
                patchCount3 %= 5;
            }
        }

        /// <summary>
        /// Runs on the UI thread every 100 ms through RunPatch. Exceptions in the time and index
        /// sections propagate back through Invoke to RunPatch's catch, which skips the rest of that
        /// iteration. The two rotations below catch their own exceptions.
        /// </summary>
        public void UpdateTicker() {
            // Server time is UtcNow minus timeSlip, moved forward seven hours. It is formatted
            // with a pattern and parsed back to an int for currentTime. The bottom bar receives
            // the raw slip.
            if (isTimeSynced) {
                DateTime dt = DateTime.UtcNow.AddMilliseconds(-timeSlip).AddHours(7);
                string time = dt.ToString(StringTable.CachedText1155());
                currentTime = int.Parse(time, CultureInfo.InvariantCulture);
                currentDay = dt.DayOfWeek;
                bottomBar.ShowTime(timeSlip);
            }

            // Every 30 ticks (about 3 s), one of three deltas is shown in turn. loopCount 0
            // re-requests the index and shows volume, 1 shows net, 2 shows flow, 3 shows volume
            // again, and 60 wraps to 0, giving a new request about every 180 s.
            if (indexData != null) {
                if (patchCount4 == 0) {
                    loopCount %= 60;
                    if (loopCount == 0) {
                        RequestIndex();
                    }
                    switch (loopCount % 3) {
                        case 0:
                            bottomBar.ShowVolumeDelta((long)indexData[StringTable.CachedText1156()][StringTable.CachedText1157()]);
                            break;
                        case 1:
                            bottomBar.ShowNetDelta((long)indexData[StringTable.CachedText1158()][StringTable.CachedText1157()]);
                            break;
                        case 2:
                            bottomBar.ShowFlowDelta((long)indexData[StringTable.CachedText1159()][StringTable.CachedText1157()]);
                            break;
                    }
                    loopCount++;
                }
                patchCount4++;
                patchCount4 %= 30;
            }

            try {
                // Shows the next announcement row every 30 ticks. If a row lacks a field or holds
                // a value that cannot be cast, the catch skips only this rotation, and the
                // rotation counters do not advance on that tick.
                if (announcements.Count > 0) {
                    if (patchCount5 == 0) {
                        announceIndex %= announcements.Count;
                        JObject joAnnounceRow = announcements[announceIndex];
                        bottomBar.ShowTrade((string)joAnnounceRow[StringTable.StringAt607()], (float)joAnnounceRow[StringTable.CachedText994()], (int)joAnnounceRow[StringTable.CachedText1160()]);
                        announceIndex++;
                    }
                    patchCount5++;
                    patchCount5 %= 30;
                }
            } catch (Exception) { }

            try {
                // Same 3 s rotation over classRooms. AddEvent resets classIndex and patchCount6,
                // so a newly inserted row shows immediately and the cycle restarts from it.
                if (classRooms.Count > 0) {
                    if (patchCount6 == 0) {
                        classIndex %= classRooms.Count;
                        JObject joClassRow = classRooms[classIndex];
                        bottomBar.SetMessage((string)joClassRow[StringTable.GetString200()], (long)joClassRow[StringTable.CachedText1161()]);
                        classIndex++;
                    }
                    patchCount6++;
                    patchCount6 %= 30;
                }
            } catch (Exception) { }
        }

        /// <summary>
        /// Called every second from RunPatch once idle time passes the heartbeat limit. The
        /// home-page setting must parse as an int here; otherwise FormatException propagates to
        /// RunPatch's catch.
        /// </summary>
        protected void SendHeartbeat() {
            if (heartbeatStart == 0L) {
                heartbeatStart = GetTickCount();
            }
            ServerFacade.Start(context.GetAccountLabel(), int.Parse(context.GetHomePage(), CultureInfo.InvariantCulture), this);
        }

        /// <summary>
        /// Setting isAppLogout before Close makes OnClosing skip the confirmation box.
        /// </summary>
        protected void ExitApplication() {
            ServerFacade.Stop();
            isAppLogout = true;
            Close();
        }

        /// <summary>
        /// After the client size changes, every screen re-applies its maximized layout to the new
        /// area.
        /// </summary>
        protected override void OnClientSizeChanged(EventArgs e) {
            base.OnClientSizeChanged(e);
            foreach (Form x in dockableForms) {
                if (x is LayoutScreenForm) {
                    LayoutScreenForm screen = (LayoutScreenForm)x;
                    screen.ReapplyMaximized();
                }
            }
        }

        /// <summary>
        /// Records the maximized flag for the screen number. When the changed form is top-level (no
        /// ParentScreen), every other form on the same screen is maximized or restored to match.
        /// The changed form itself is excluded.
        /// </summary>
        public void SetScreenWindowState(LayoutScreenForm dockableContent, FormWindowState fws) {
            if (fws == FormWindowState.Maximized) {
                screenCount[dockableContent.ScreenNo] = true;
                foreach (Form x in dockableForms) {
                    if (x is LayoutScreenForm) {
                        LayoutScreenForm dc = (LayoutScreenForm)x;
                        if (dc.ScreenNo == dockableContent.ScreenNo && dc != dockableContent && dockableContent.ParentScreen == null) {
                            dc.Maximize();
                        }
                    }
                }
            } else {
                screenCount[dockableContent.ScreenNo] = false;
                foreach (Form x in dockableForms) {
                    if (x is LayoutScreenForm) {
                        LayoutScreenForm dc = (LayoutScreenForm)x;
                        if (dc.ScreenNo == dockableContent.ScreenNo && dc != dockableContent && dockableContent.ParentScreen == null) {
                            dc.Restore();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Snaps the window to the work area only if the area moved or resized and the window is in
        /// custom-maximized mode. lastBounds is updated in every case, so a restored window is not
        /// moved later unless the area changes again.
        /// </summary>
        private void FitToWorkArea() {
            Rectangle bounds = GetWorkArea();
            // The left, top, right and bottom edges are compared, so a change in either size or
            // position counts.
            if (!(bounds.Left == lastBounds.Left && bounds.Top == lastBounds.Top && bounds.Right == lastBounds.Right) || !(bounds.Bottom == lastBounds.Bottom)) {
                if (isMaximized) {
                    Location = bounds.Location;
                    Size = bounds.Size;
                }
            }
            lastBounds = bounds;
        }

        /// <summary>
        /// Runs when the idle lock threshold passes. It blanks every password-flagged text box in
        /// all screens and resets the session's active tag.
        /// </summary>
        private void ClearPasswordFields() {
            foreach (Form x in dockableForms) {
                ClearPasswordFields((Control)x);
            }
            context.SetActiveTag(StringTable.GetString3());
        }

        /// <summary>
        /// Uses the raw start-page value, defaulting to 500 when it does not parse, while RunPatch
        /// divides the same setting by 100 to get minutes.
        /// </summary>
        private void StartDelayer() {
            int delayMin = 500;
            try {
                delayMin = int.Parse(context.GetStartPage(), CultureInfo.InvariantCulture);
            } catch (Exception) { }
            Delayer.ShowSingle(delayMin);
        }

        /// <summary>
        /// Depth-first walk over every descendant control. Only InternalTextBox instances whose
        /// owner is marked as a password field are blanked.
        /// </summary>
        private void ClearPasswordFields(Control parent) {
            foreach (Control c in parent.Controls) {
                if (c is InternalTextBox) {
                    InternalTextBox itb = (InternalTextBox)c;
                    if (itb.getParent().password) {
                        itb.Text = StringTable.GetString3();
                    }
                }
                ClearPasswordFields(c);
            }
        }

        /// <summary>
        /// Parses one channel element. A wrong element name throws, which ends loading of the
        /// remaining elements in the constructor's loop. Without a key attribute the element is
        /// ignored. The key's request type, fields and list field are stored under the base key,
        /// while the expanded keys get listener maps.
        /// </summary>
        private void LoadChannel(XmlNode node) {
            if (!StringTable.StringAt603().Equals(node.Name)) {
                throw new ArgumentException(string.Concat(StringTable.StringAt604(), node.Name));
            }
            string key = AttributeReader.GetAttribute(node.Attributes, StringTable.StringAt605(), StringTable.StringAt606());
            string requestType = AttributeReader.GetAttribute(node.Attributes, StringTable.StringAt605(), StringTable.CachedText1162());
            string expand = AttributeReader.GetAttribute(node.Attributes, StringTable.StringAt605(), StringTable.StringAt591());
            string fields = AttributeReader.GetAttribute(node.Attributes, StringTable.StringAt605(), StringTable.CachedText1163());
            string listField = AttributeReader.GetAttribute(node.Attributes, StringTable.StringAt605(), StringTable.CachedText1164());
            if (key != null) {
                if (requestType != null) {
                    requestTypes[key] = requestType;
                }
                List<string> keys = new List<string>();
                keys.Add(key);
                // Expansion kinds are pipe-separated and applied in order, each replacing the
                // whole key list. Example: a suffix expansion turns K into 4 keys, and a following
                // period expansion turns those into 12.
                if (expand != null) {
                    string[] kinds = expand.Split('|');
                    foreach (string kind in kinds) {
                        if (kind.Equals(StringTable.CachedText1165())) {
                            keys = ExpandByKind(keys);
                        } else if (kind.Equals(StringTable.CachedText1166())) {
                            keys = ExpandBySuffixes(keys);
                        } else if (kind.Equals(StringTable.CachedText1167())) {
                            keys = ExpandByPrimary(keys);
                        } else if (kind.Equals(StringTable.CachedText1168())) {
                            keys = ExpandBySecondary(keys);
                        } else if (kind.Equals(StringTable.CachedText1169())) {
                            keys = ExpandByPeriods(keys);
                        }
                    }
                }
                // Keys with the secondary prefix get no map here, because Subscribe creates theirs
                // on demand. Keys with the primary prefix go to primaryListeners, and the rest to
                // otherListeners. A duplicate key gets a fresh empty map, which replaces any
                // previous one.
                foreach (string channel in keys) {
                    if (!channel.StartsWith(StringTable.CachedText1170())) {
                        if (channel.StartsWith(StringTable.CachedText1171())) {
                            primaryListeners[channel] = new ConcurrentDictionary<string, Form>();
                        } else {
                            otherListeners[channel] = new ConcurrentDictionary<string, Form>();
                        }
                    }
                }
                // Field names are pipe-separated and kept in order. Their order must match the
                // segment order of the channel keys, because ChannelGroup.Add assigns segments to
                // names by position.
                if (fields != null) {
                    string[] names = fields.Split('|');
                    List<string> nameList = new List<string>();
                    foreach (string fieldName in names) {
                        nameList.Add(fieldName);
                    }
                    keyFields[key] = nameList;
                }
                if (listField != null) {
                    listFields[key] = listField;
                }
            }
        }

        /// <summary>
        /// Cross product of keys and the records found by kind. Each new key is the old key, a
        /// separator, and the record's id field. With no records the result is empty, so the
        /// channel gets no listeners at all.
        /// </summary>
        private List<string> ExpandByKind(List<string> keys) {
            List<string> result = new List<string>();
            List<JObject> records = context.FindByKind(StringTable.GetString3(), Constants.Code0);
            foreach (string key in keys) {
                foreach (JObject record in records) {
                    result.Add(string.Concat(key, StringTable.GetString59(), (string)record[StringTable.StringAt606()]));
                }
            }
            return result;
        }

        /// <summary>
        /// Each key becomes four keys: three with fixed suffixes, plus one with only the separator
        /// appended.
        /// </summary>
        private List<string> ExpandBySuffixes(List<string> keys) {
            List<string> result = new List<string>();
            foreach (string key in keys) {
                result.Add(string.Concat(key, StringTable.CachedText1172()));
                result.Add(string.Concat(key, StringTable.CachedText1173()));
                result.Add(string.Concat(key, StringTable.CachedText1174()));
                result.Add(string.Concat(key, StringTable.GetString59()));
            }
            return result;
        }

        /// <summary>
        /// Same cross product as ExpandByKind, over every record from FindAll.
        /// </summary>
        private List<string> ExpandByPrimary(List<string> keys) {
            List<string> result = new List<string>();
            List<JObject> records = context.FindAll(StringTable.GetString3());
            foreach (string key in keys) {
                foreach (JObject record in records) {
                    result.Add(string.Concat(key, StringTable.GetString59(), (string)record[StringTable.StringAt606()]));
                }
            }
            return result;
        }

        /// <summary>
        /// Like ExpandByPrimary, but over secondary records, with each id passed through
        /// MapToExternal before it is appended.
        /// </summary>
        private List<string> ExpandBySecondary(List<string> keys) {
            List<string> result = new List<string>();
            List<JObject> records = context.FindSecondary(StringTable.GetString3());
            foreach (string key in keys) {
                foreach (JObject record in records) {
                    result.Add(string.Concat(key, StringTable.GetString59(), context.MapToExternal((string)record[StringTable.StringAt606()])));
                }
            }
            return result;
        }

        /// <summary>
        /// Each key becomes three keys with fixed suffixes.
        /// </summary>
        private List<string> ExpandByPeriods(List<string> keys) {
            List<string> result = new List<string>();
            foreach (string key in keys) {
                result.Add(string.Concat(key, StringTable.CachedText1175()));
                result.Add(string.Concat(key, StringTable.CachedText1176()));
                result.Add(string.Concat(key, StringTable.CachedText1177()));
            }
            return result;
        }

        /// <summary>
        /// Installs an empty MainMenuStrip, then posts six startup requests. Each request sets this
        /// form as its handler, and the responses are applied by HandleMessage or HandleMessageAlt.
        /// </summary>
        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            MainMenuStrip = new MenuStrip();
            RequestTimeSync();
            RequestQuote();
            RequestIndex();
            RequestAnnouncements();
            RequestEvents();
            RequestNotices();
        }

        /// <summary>
        /// Closing is cancelled unless a logout is in progress or the user answers Yes; the default
        /// button is No. On the way out the startup form is closed. The layout of the top-level
        /// screens is saved to a JSON file, every screen is closed, and the main window's restore
        /// geometry and a saved flag go to preferences.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e) {
            e.Cancel = true;
            if (isAppLogout || MessageBox.Show(StringTable.CachedText1178(), StringTable.CachedText1179(), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes) {
                e.Cancel = false;
                AppHost.StartupForm.Close();
                // save windows' size and normal location.
                JObject windowState = new JObject();
                windowState[StringTable.CachedText1180()] = currentScreenNo;
                JArray wList = new JArray();
                // Iterates a copy, because closing a screen may change dockableForms.
                List<Form> dockableList = new List<Form>();
                dockableList.AddRange(dockableForms);
                foreach (Form x in dockableList) {
                    if (x is LayoutScreenForm) {
                        LayoutScreenForm dc = (LayoutScreenForm)x;
                        // Only top-level screens (no ParentScreen) are written to the layout file,
                        // but every LayoutScreenForm is closed. RestoreLayout reads the saved
                        // fields back under the same keys.
                        if (dc.ParentScreen == null) {
                            JObject form2 = new JObject();
                            form2[StringTable.StringAt584()] = dc.LayoutName;
                            form2[StringTable.CachedText1180()] = dc.ScreenNo;
                            form2[StringTable.GetString224()] = dc.NormalLocation.X;
                            form2[StringTable.CachedText953()] = dc.NormalLocation.Y;
                            form2[StringTable.CachedText1181()] = dc.NormalSize.Width;
                            form2[StringTable.CachedText1182()] = dc.NormalSize.Height;
                            form2[StringTable.CachedText1183()] = (int)dc.WinState;
                            form2[StringTable.CachedText1184()] = dc.MdiParent == null ? true : false;
                            form2[StringTable.CachedText1185()] = dc.GetCommandResult();
                            wList.Add(form2);
                        }
                        x.Close();
                    }
                }
                windowState[StringTable.CachedText1186()] = wList;
                // The directory is created first so that WriteAllText cannot fail on a missing
                // folder.
                if (!Directory.Exists(StringTable.StringAt627())) Directory.CreateDirectory(StringTable.StringAt627());
                File.WriteAllText(StringTable.CachedText1187(), windowState.ToString());
                context.SetValue(StringTable.CachedText1188(), normalLocation.X);
                context.SetValue(StringTable.CachedText1189(), normalLocation.Y);
                context.SetValue(StringTable.CachedText1190(), normalSize.Width);
                context.SetValue(StringTable.CachedText1191(), normalSize.Height);
                context.SetValue(StringTable.CachedText1192(), true);
                base.OnClosing(e);
            }
        }

        /// <summary>
        /// Unregisters after the base close, so no more socket callbacks reach this disposed form.
        /// </summary>
        protected override void OnClosed(EventArgs e) {
            base.OnClosed(e);
            context.GetSocket().RemoveListener((SocketClient.IConnectionListener)this);
        }

        /// <summary>
        /// Fills a 115 px top band and the area below it. The height matches Padding.Top, so the
        /// band sits behind the title bar. Both brushes currently hold the same colour.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            Rectangle bounds1 = new Rectangle(0, 0, ClientSize.Width, 115);
            e.Graphics.FillRectangle(backgroundGradientBrush1, bounds1);
            bounds1 = new Rectangle(0, 115, ClientSize.Width, ClientSize.Height - 115);
            e.Graphics.FillRectangle(backgroundGradientBrush2, bounds1);
        }

        /// <summary>
        /// Custom frame handling for a window with FormBorderStyle None. Any exception, including
        /// one from base.WndProc, is swallowed.
        /// </summary>
        protected override void WndProc(ref Message m) {
            try {
                // The low four bits of a system command's wParam are used by Windows, hence the
                // mask. A move command is dropped while the window is in custom-maximized mode.
                if (m.Msg == WM_SYSCOMMAND) {
                    int command = m.WParam.ToInt32() & 0xfff0;
                    if (command == SC_MOVE && isMaximized) {
                        return;
                    }
                } else if (m.Msg == WM_NCLBUTTONDBLCLK) {
                    if (isMaximized) {
                        isMaximized = false;
                        Size = normalSize;
                        Location = normalLocation;
                    } else {
                        isMaximized = true;
                        Rectangle bounds = GetWorkArea();
                        Location = bounds.Location;
                        Size = bounds.Size;
                    }
                    m.Result = IntPtr.Zero;
                    return;
                } else if (m.Msg == WM_NCHITTEST) {
                    Point clientPos = new Point((short)(m.LParam.ToInt32() & 0xffff), (short)(m.LParam.ToInt32() >> 16));
                    clientPos = this.PointToClient(clientPos);
                    if (isMaximized) {
                        if (clientPos.Y < paddingForm.Top) {
                            m.Result = (IntPtr)HTCAPTION;
                            return;
                        } else {
                            m.Result = IntPtr.Zero;
                            return;
                        }
                    } else {
                        // top
                        if (clientPos.Y < paddingForm.Top) {
                            m.Result = (IntPtr)HTCAPTION;
                            return;
                        // bottom
                        } else if (clientPos.Y >= ClientSize.Height - paddingForm.Bottom) {
                            // left-bottom
                            if (clientPos.X < paddingForm.Left) {
                                m.Result = (IntPtr)HTBOTTOMLEFT;
                                return;
                            // right-bottom
                            } else if (clientPos.X >= ClientSize.Width - paddingForm.Right) {
                                m.Result = (IntPtr)HTBOTTOMRIGHT;
                                return;
                            // center-bottom
                            } else {
                                m.Result = (IntPtr)HTBOTTOM;
                                return;
                            }
                        // center
                        } else {
                            // left-center
                            if (clientPos.X < paddingForm.Left) {
                                m.Result = (IntPtr)HTLEFT;
                                return;
                            // right-center
                            } else if (clientPos.X >= ClientSize.Width - paddingForm.Right) {
                                m.Result = (IntPtr)HTRIGHT;
                                return;
                            }
                        }
                    }
                }
                base.WndProc(ref m);
            } catch (Exception) { }
        }

        /// <summary>
        /// Top-bar minimize button. It uses the real WindowState, since only maximize is custom.
        /// </summary>
        public void Minimize(TopBar bar) {
            WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// Same toggle as a caption double-click. isMaximized changes first, so OnLocationChanged
        /// and OnSizeChanged treat the new geometry correctly.
        /// </summary>
        public void ToggleMaximize(TopBar bar) {
            if (isMaximized) {
                isMaximized = false;
                Size = normalSize;
                Location = normalLocation;
            } else {
                isMaximized = true;
                Rectangle bounds = GetWorkArea();
                Location = bounds.Location;
                Size = bounds.Size;
            }
        }

        /// <summary>
        /// Records the restore position only while not maximized, so snapping to the work area does
        /// not overwrite it.
        /// </summary>
        protected override void OnLocationChanged(EventArgs e) {
            base.OnLocationChanged(e);
            if (!isMaximized) {
                normalLocation = Location;
            }
        }

        /// <summary>
        /// Same rule as OnLocationChanged, for the restore size.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e) {
            base.OnSizeChanged(e);
            if (!isMaximized) {
                normalSize = Size;
            }
        }

        public void CloseFromBar(TopBar bar) {
            Close();
        }

        public void OpenScreen(TopBar bar, string symbol) {
            ShowScreen(symbol);
        }

        public void OpenScreen(TopBar bar, string symbol, bool newView) {
            ShowScreen(symbol, newView);
        }

        /// <summary>
        /// A symbol with a certain prefix is started as an external process, and another symbol
        /// opens the modal about box. Any other symbol opens a screen: an already open form is
        /// reused, otherwise a new one is created and registered under the symbol. Finally the
        /// screen is maximized if its screen number is in maximized mode.
        /// </summary>
        private void ShowScreen(string symbol) {
            if (symbol.StartsWith(StringTable.GetString61())) {
                Process.Start(symbol);
            } else {
                LayoutScreenForm dc;
                if (symbol.Equals(StringTable.StringAt556())) {
                    AboutDialog about = new AboutDialog();
                    about.ShowDialog(this);
                } else {
                    dc = (LayoutScreenForm)context.FindOpenForm(symbol);
                    if (dc == null) {
                        dc = new LayoutScreenForm((AppContext)context, symbol);
                        dc.ScreenNo = currentScreenNo;
                        dc.MdiParent = this;
                        dc.formMain = this;
                        dockableForms.Add(dc);
                        dc.Show();
                        context.RegisterFormByKey(symbol, dc);
                        context.TrackOpenForm(symbol, dc);
                    } else {
                        // A reused form from another virtual screen is made visible, and its tab
                        // is moved to the end of this screen's strip before it is renumbered.
                        if (!(currentScreenNo == dc.ScreenNo)) {
                            dc.Visible = true;
                            CloseTab(dc);
                            AddTab(dc);
                        }
                        dc.ScreenNo = currentScreenNo;
                        if (dc.WindowState == FormWindowState.Minimized) {
                            dc.WindowState = FormWindowState.Normal;
                        }
                        dc.BringToFront();
                    }
                    if (screenCount[currentScreenNo]) {
                        dc.Maximize();
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as ShowScreen(string). With newView, the form is placed 40 px right of and
        /// below the main form's location instead of being maximized: a main form at (0,0) puts it
        /// at (40,40).
        /// </summary>
        private void ShowScreen(string symbol, bool newView) {
            if (symbol.StartsWith(StringTable.GetString61())) {
                Process.Start(symbol);
            } else {
                LayoutScreenForm dc;
                if (symbol.Equals(StringTable.StringAt556())) {
                    AboutDialog about = new AboutDialog();
                    about.ShowDialog(this);
                } else {
                    dc = (LayoutScreenForm)context.FindOpenForm(symbol);
                    if (dc == null) {
                        dc = new LayoutScreenForm((AppContext)context, symbol);
                        dc.ScreenNo = currentScreenNo;
                        dc.MdiParent = this;
                        dc.formMain = this;
                        dockableForms.Add(dc);
                        dc.Show();
                        context.RegisterFormByKey(symbol, dc);
                        context.TrackOpenForm(symbol, dc);
                    } else {
                        if (!(currentScreenNo == dc.ScreenNo)) {
                            dc.Visible = true;
                            CloseTab(dc);
                            AddTab(dc);
                        }
                        dc.ScreenNo = currentScreenNo;
                        if (dc.WindowState == FormWindowState.Minimized) {
                            dc.WindowState = FormWindowState.Normal;
                        }
                        dc.BringToFront();
                    }
                    if (newView) {
                        Point p = Location;
                        p.X += 40;
                        p.Y += 40;
                        dc.Location = p;
                    } else {
                        if (screenCount[currentScreenNo]) {
                            dc.Maximize();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows only the forms whose ScreenNo matches, then rebuilds the tab strip from
        /// dockableForms for that screen.
        /// </summary>
        public void SwitchScreen(TopBar bar, int screenNo) {
            currentScreenNo = screenNo;
            foreach (Form x in dockableForms) {
                if (x is LayoutScreenForm) {
                    LayoutScreenForm y = (LayoutScreenForm)x;
                    x.Visible = y.ScreenNo == screenNo;
                }
            }
            RebuildTabBar();
        }

        /// <summary>
        /// Restores the main window's geometry from the five preferences when all of them are
        /// present, then may recreate saved screens from the layout file. It ends by opening one or
        /// two fixed startup screens, chosen by the display flags and a first-run preference.
        /// </summary>
        private void RestoreLayout() {
            object windowLeftRaw = ((Preferences)context).GetValue(StringTable.CachedText1188());
            object windowUpRaw = ((Preferences)context).GetValue(StringTable.CachedText1189());
            object windowWidthRaw = ((Preferences)context).GetValue(StringTable.CachedText1190());
            object windowHeightRaw = ((Preferences)context).GetValue(StringTable.CachedText1191());
            object savingWindowSizeRaw = ((Preferences)context).GetValue(StringTable.CachedText1192());
            if (windowLeftRaw != null && windowUpRaw != null && windowWidthRaw != null && windowHeightRaw != null && savingWindowSizeRaw != null) {
                int windowLeft = int.Parse(string.Concat(windowLeftRaw), CultureInfo.InvariantCulture);
                int windowUp = int.Parse(string.Concat(windowUpRaw), CultureInfo.InvariantCulture);
                int windowWidth = int.Parse(string.Concat(windowWidthRaw), CultureInfo.InvariantCulture);
                int windowHeight = int.Parse(string.Concat(windowHeightRaw), CultureInfo.InvariantCulture);
                // The maximized choice is parsed from a StringTable entry. savingWindowSizeRaw
                // only has to be non-null.
                bool savingWindowSize = bool.Parse(StringTable.CachedText1193());
                Rectangle bounds = getScreenBounds();
                bool adjustWindowSize = false;
                // A saved position counts as off-screen if the window's right edge minus 20 px is
                // left of the desktop, its left edge is within 20 px of the desktop's right end,
                // or its top is above the desktop or within 20 px of its bottom. Example: desktop
                // (0,0,3840,1040) with a saved left of 3830 fails 3830 < 3820 and is reset.
                if (windowLeft + windowWidth - 20 < bounds.X || !(windowLeft < bounds.X + bounds.Width - 20)) {
                    adjustWindowSize = true;
                }
                if (windowUp < bounds.Y || !(windowUp < bounds.Y + bounds.Height - 20)) {
                    adjustWindowSize = true;
                }
                // Falls back to the same centred 1280 × 600 restore geometry the constructor
                // computes.
                if (adjustWindowSize) {
                    Rectangle bounds1 = GetWorkArea();
                    normalSize = new Size(1280, 600);
                    if (normalSize.Width > bounds1.Size.Width) {
                        normalSize.Width = bounds1.Size.Width;
                    }
                    if (normalSize.Height > bounds1.Size.Height) {
                        normalSize.Height = bounds1.Size.Height;
                    }
                    normalLocation = bounds1.Location;
                    normalLocation.X = normalLocation.X + (bounds1.Size.Width - normalSize.Width) / 2;
                    normalLocation.Y = normalLocation.Y + (bounds1.Size.Height - normalSize.Height) / 2;
                } else {
                    normalLocation = new Point(windowLeft, windowUp);
                    normalSize = new Size(windowWidth, windowHeight);
                }
                if (savingWindowSize) {
                    isMaximized = true;
                    Rectangle bounds1 = GetWorkArea();
                    Location = bounds1.Location;
                    Size = bounds1.Size;
                } else {
                    isMaximized = false;
                    Size = normalSize;
                    Location = normalLocation;
                }
            }
            TerminalSession client1 = context;
            // Saved screens are recreated only when the preferred view equals one StringTable
            // value and differs from another.
            string preferredView = context.GetPreferredView();
            if (!StringTable.CachedText1194().Equals(preferredView) && StringTable.CachedText994().Equals(preferredView)) {
                try {
                    // Any failure while reading or parsing stops the loop. Screens already created
                    // stay open.
                    if (!Directory.Exists(StringTable.StringAt627())) Directory.CreateDirectory(StringTable.StringAt627());
                    string layouts = File.ReadAllText(StringTable.CachedText1195());
                    JObject layoutsJObject = JObject.Parse(layouts);
                    titleBar.SetCurrentScreen((int)layoutsJObject[StringTable.CachedText1180()]);
                    JArray list = (JArray)layoutsJObject[StringTable.CachedText1186()];
                    foreach (JObject oo in list) {
                        string displayRaw = (string)oo[StringTable.StringAt584()];
                        // Display-flag bit 2 decides which of two fixed layouts is skipped here,
                        // because the code below opens that one itself.
                        if ((client1.GetDisplayFlags() & 2) == 2) {
                            if (StringTable.StringAt647().Equals(displayRaw)) {
                                continue;
                            }
                        } else {
                            if (StringTable.StringAt554().Equals(displayRaw)) {
                                continue;
                            }
                        }
                        // Each saved screen is rebuilt with its saved size. Its command is
                        // replayed before it is shown, and it gets its screen number and position.
                        // A screen that was floating gets no MdiParent, and only screens on the
                        // current screen are left visible.
                        LayoutScreenForm dc1 = new LayoutScreenForm((AppContext)context, displayRaw, new Size((int)oo[StringTable.CachedText1181()], (int)oo[StringTable.CachedText1182()]));
                        dc1.RunCommand((string)oo[StringTable.CachedText1185()]);
                        dc1.ScreenNo = (int)oo[StringTable.CachedText1180()];
                        dc1.MdiParent = ((bool)oo[StringTable.CachedText1184()]) ? null : this;
                        dc1.formMain = this;
                        dc1.Location = new Point((int)oo[StringTable.GetString224()], (int)oo[StringTable.CachedText953()]);
                        dockableForms.Add(dc1);
                        dc1.Show();
                        dc1.Visible = dc1.ScreenNo == currentScreenNo;
                        context.RegisterFormByKey(displayRaw, dc1);
                        context.TrackOpenForm(displayRaw, dc1);
                        // The saved int is cast back to FormWindowState. A maximized screen also
                        // marks its screen number as maximized.
                        FormWindowState state1 = (FormWindowState)(int)oo[StringTable.CachedText1183()];
                        if (state1 == FormWindowState.Normal) {
                            dc1.Restore();
                        } else if (state1 == FormWindowState.Maximized) {
                            dc1.Maximize();
                            screenCount[dc1.ScreenNo] = true;
                        } else if (state1 == FormWindowState.Minimized) {
                            dc1.WindowState = FormWindowState.Minimized;
                        }
                    }
                } catch (Exception) { }
            }
            // With display-flag bit 2 set, one layout opens centred. Otherwise the first run
            // (preference missing or equal to one value) stores a new value and opens a maximized
            // layout, and a second layout is opened centred every time.
            if ((client1.GetDisplayFlags() & 2) == 2) {
                LayoutScreenForm dc = new LayoutScreenForm((AppContext)context, StringTable.StringAt647());
                dc.StartPosition = FormStartPosition.CenterScreen;
                dc.ScreenNo = currentScreenNo;
                dc.MdiParent = this;
                dc.formMain = this;
                dockableForms.Add(dc);
                dc.Show();
            } else {
                LayoutScreenForm dc;
                string firstRun = (string)((Preferences)context).GetValue(StringTable.CachedText1196());
                if (firstRun == null || firstRun.Equals(StringTable.StringAt633())) {
                    context.SetValue(StringTable.CachedText1196(), StringTable.StringAt602());
                    dc = new LayoutScreenForm((AppContext)context, StringTable.StringAt647());
                    dc.StartPosition = FormStartPosition.Manual;
                    dc.ScreenNo = currentScreenNo;
                    dc.MdiParent = this;
                    dc.formMain = this;
                    dockableForms.Add(dc);
                    dc.Show();
                    dc.Maximize();
                }
                dc = new LayoutScreenForm((AppContext)context, StringTable.StringAt554());
                dc.StartPosition = FormStartPosition.CenterScreen;
                dc.ScreenNo = currentScreenNo;
                dc.MdiParent = this;
                dc.formMain = this;
                dockableForms.Add(dc);
                dc.Show();
            }
        }

        /// <summary>
        /// Adds form as a listener for each key and returns the keys actually added. The prefix
        /// picks which map is used. A server request is queued only when the form is a key's first
        /// subscriber. Later subscribers just join, so two screens on one key cost one request.
        /// Requests are grouped by the text before the first dot and sent only when the default
        /// flag is on.
        /// </summary>
        public List<string> Subscribe(List<string> dataTypes, Form form) {
            List<string> addedDataTypes = new List<string>();
            Dictionary<string, ChannelGroup> groups = new Dictionary<string, ChannelGroup>();
            Dictionary<string, ConcurrentDictionary<string, Form>> listeners = null;
            foreach (string key in dataTypes) {
                // Secondary keys get a map on first use, under a lock, because ForwardToScreens
                // and NotifyRunningTrades read secondaryListeners from other threads.
                if (key.StartsWith(StringTable.CachedText1170())) {
                    listeners = secondaryListeners;
                    if (!listeners.ContainsKey(key)) {
                        lock (secondaryListeners) {
                            secondaryListeners[key] = new ConcurrentDictionary<string, Form>();
                        }
                        listeners = secondaryListeners;
                    }
                } else if (key.StartsWith(StringTable.CachedText1171())) {
                    listeners = primaryListeners;
                } else {
                    listeners = otherListeners;
                }
                // Empty keys, keys without a map, and forms already subscribed are skipped, and
                // none of them counts as added.
                if (key.Length == 0) {
                    continue;
                }
                if (!listeners.ContainsKey(key)) {
                    continue;
                }
                if (listeners[key].ContainsKey(form.ToString())) {
                    continue;
                }
                if (listeners[key].Count > 0) {
                    listeners[key][form.ToString()] = form;
                    addedDataTypes.Add(key);
                } else {
                    // The first dot segment is the request key. The remaining segments become
                    // request fields in ChannelGroup.Add.
                    string[] fields = key.Split('.');
                    string requestKey = fields[0];
                    ChannelGroup group = null;
                    if (groups.ContainsKey(requestKey)) {
                        group = groups[requestKey];
                    } else {
                        group = new ChannelGroup(this);
                        groups[requestKey] = group;
                    }
                    group.Add(fields);
                    listeners[key][form.ToString()] = form;
                    addedDataTypes.Add(key);
                }
            }
            if (context.IsDefaultFlagOn()) {
                foreach (string requestKey in groups.Keys) {
                    ChannelGroup group = groups[requestKey];
                    group.Send(true);
                }
            }
            return addedDataTypes;
        }

        /// <summary>
        /// Removes the form from each key and returns the keys it was actually removed from. An
        /// unsubscribe request is queued only when the last subscriber leaves a key. Unlike
        /// Subscribe, the groups are sent whatever the default flag says.
        /// </summary>
        public List<string> Unsubscribe(List<string> dataTypes, LayoutScreenForm dc) {
            List<string> removedDataTypes = new List<string>();
            Dictionary<string, ChannelGroup> groups = new Dictionary<string, ChannelGroup>();
            Dictionary<string, ConcurrentDictionary<string, Form>> listeners = null;
            foreach (string key in dataTypes) {
                // This key is one ApplyEvents subscribes the main form to, and it is excluded from
                // unsubscribing.
                if (key.Equals(StringTable.CachedText1197())) {
                    continue;
                }
                if (key.StartsWith(StringTable.CachedText1171())) {
                    listeners = primaryListeners;
                } else if (key.StartsWith(StringTable.CachedText1170())) {
                    listeners = secondaryListeners;
                } else {
                    listeners = otherListeners;
                }
                if (key.Length == 0) {
                    continue;
                }
                if (!listeners.ContainsKey(key)) {
                    continue;
                }
                ConcurrentDictionary<string, Form> containerMap = listeners[key];
                if (!containerMap.ContainsKey(dc.ToString())) {
                    continue;
                }
                Form dump;
                containerMap.TryRemove(dc.ToString(), out dump);
                removedDataTypes.Add(key);
                if (listeners[key].Count > 0) {
                    continue;
                }
                string[] words = key.Split('.');
                string requestKey = words[0];
                ChannelGroup group = null;
                if (groups.ContainsKey(requestKey)) {
                    group = groups[requestKey];
                } else {
                    group = new ChannelGroup(this);
                    groups[requestKey] = group;
                }
                group.Add(words);
            }
            foreach (string requestKey in groups.Keys) {
                ChannelGroup group = groups[requestKey];
                group.Send(false);
            }
            return removedDataTypes;
        }

        /// <summary>
        /// After a reconnect, rebuilds one batch per request key from every key that still has
        /// subscribers in any of the three maps, then sends them all as subscribe requests. Nothing
        /// is sent while the default flag is off.
        /// </summary>
        public void Resubscribe(SocketClient client) {
            TerminalSession session = context;
            if (session.IsDefaultFlagOn()) {
                Dictionary<string, ChannelGroup> groups = new Dictionary<string, ChannelGroup>();
                lock (secondaryListeners) {
                    foreach (string key in secondaryListeners.Keys) {
                        if (secondaryListeners[key].Count > 0) {
                            string[] words = key.Split('.');
                            string requestKey = words[0];
                            ChannelGroup group = null;
                            if (groups.ContainsKey(requestKey)) {
                                group = groups[requestKey];
                            } else {
                                group = new ChannelGroup(this);
                                groups[requestKey] = group;
                            }
                            group.Add(words);
                        }
                    }
                }
                foreach (string key in primaryListeners.Keys) {
                    if (primaryListeners[key].Count > 0) {
                        string[] words = key.Split('.');
                        string requestKey = words[0];
                        ChannelGroup group = null;
                        if (groups.ContainsKey(requestKey)) {
                            group = groups[requestKey];
                        } else {
                            group = new ChannelGroup(this);
                            groups[requestKey] = group;
                        }
                        group.Add(words);
                    }
                }
                foreach (string key in otherListeners.Keys) {
                    if (otherListeners[key].Count > 0) {
                        string[] words = key.Split('.');
                        string requestKey = words[0];
                        ChannelGroup group = null;
                        if (groups.ContainsKey(requestKey)) {
                            group = groups[requestKey];
                        } else {
                            group = new ChannelGroup(this);
                            groups[requestKey] = group;
                        }
                        group.Add(words);
                    }
                }
                foreach (string requestKey in groups.Keys) {
                    ChannelGroup group = groups[requestKey];
                    group.Send(true);
                }
            }
        }

        public void OnDisconnected(SocketClient client) {
        }

        public void onEnded(ClientBase client) {
        }

        /// <summary>
        /// Marshals the error to ShowException on the UI thread. If Invoke itself fails, for
        /// example after the handle is gone, the error is dropped.
        /// </summary>
        public void onExceptionThrown(ClientBase client, ErrorInfo e) {
            try {
                ErrorHandler d = new ErrorHandler(ShowException);
                this.Invoke(d, new object[] { client, e });
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Returns the form size minus its padding: 1280 × 600 with padding (2,115,2,30) gives 1276
        /// × 455.
        /// </summary>
        public JObject GetLocationInfo() {
            JObject o = new JObject();
            o[StringTable.CachedText1198()] = (Size.Width - this.Padding.Left - this.Padding.Right);
            o[StringTable.CachedText1199()] = (Size.Height - this.Padding.Top - this.Padding.Bottom);
            return o;
        }

        /// <summary>
        /// Copies the title bar's screen entries into a new JArray for callers that need JSON.
        /// </summary>
        public JArray GetScreens() {
            JArray a = new JArray();
            List<JObject> list = titleBar.GetScreens();
            foreach (JObject o in list) {
                a.Add(o);
            }
            return a;
        }

        public void ActivateScreen(int i) {
            titleBar.SelectScreen(i);
        }

        public void ActivateScreen(string value) {
            titleBar.SelectScreen(value);
        }

        public void SetScreenColor(int rgb) {
            titleBar.SetScreenColor(rgb);
        }

        public void SetSubScreenColor(int color) {
            titleBar.SetSubScreenColor(color);
        }

        /// <summary>
        /// Only screens with one particular layout name refresh their quick menu.
        /// </summary>
        public void RefreshQuickMenus(TopBar bar) {
            foreach (Form x in dockableForms) {
                if (x is LayoutScreenForm) {
                    LayoutScreenForm y = (LayoutScreenForm)x;
                    if (StringTable.CachedText1200().Equals(y.LayoutName)) {
                        y.UpdateQuickMenu();
                    }
                }
            }
        }

        /// <summary>
        /// The entry is parsed from JSON, appended to the title bar's list, and the list is saved.
        /// An index out of range in DeleteQuickMenu throws from RemoveAt.
        /// </summary>
        public void AddQuickMenu(string content) {
            titleBar.GetScreens().Add(JObject.Parse(content));
            titleBar.SaveScreens();
        }

        public void DeleteQuickMenu(int index) {
            titleBar.GetScreens().RemoveAt(index);
            titleBar.SaveScreens();
        }

        /// <summary>
        /// Moving up swaps index-1 and index, and moving down swaps index and index+1.
        /// SwapQuickMenus ignores the first item moving up and the last moving down.
        /// </summary>
        public void MoveQuickMenuUp(int index) {
            SwapQuickMenus(index - 1, index);
        }

        public void MoveQuickMenuDown(int index) {
            SwapQuickMenus(index, index + 1);
        }

        private void SwapQuickMenus(int upper, int lower) {
            List<JObject> menus = titleBar.GetScreens();
            if (upper < 0 || lower >= menus.Count) {
                return;
            }
            JObject menu = menus[upper];
            menus[upper] = menus[lower];
            menus[lower] = menu;
            titleBar.SaveScreens();
        }

        /// <summary>
        /// Runs on socket open. A handshake sends a key from a new ClientIdentity. The reply's key
        /// and vector are stored in the static PayloadEncoder, the identity takes the returned key,
        /// and it becomes the socket's protocol. Both calls block on SendAndReceive. A reply that
        /// is not a JsonMessage leaves the encoder unchanged. Afterwards, if the default pool is
        /// enabled, a login with the account code and label is sent.
        /// </summary>
        public void OnSocketOpened(SocketClient client, Socket socket) {
            ClientIdentity identity = new ClientIdentity();
            string key = identity.GetKey();
            JsonMessage request = context.BuildRequestPayload(StringTable.StringAt864(), false);
            JObject json = request.GetJson();
            JObject body = (JObject)json[StringTable.StringAt639()];
            body[StringTable.CachedText951()] = key;
            IMessage response = context.GetSocket().SendAndReceive(request);
            if (response is JsonMessage) {
                json = ((JsonMessage)response).GetJson();
                body = (JObject)json[StringTable.StringAt639()];
                PayloadEncoder.Key = (string)body[StringTable.GetString224()];
                PayloadEncoder.Vector = (string)body[StringTable.CachedText953()];
                identity.SetKey((string)body[StringTable.CachedText954()]);
                context.GetSocket().SetProtocol(identity);
            }
            if (context.IsDefaultPoolEnabled()) {
                JsonMessage login = context.BuildRequestPayload(StringTable.CachedText919(), true);
                JObject loginJson = login.GetJson();
                JObject loginBody = (JObject)loginJson[StringTable.StringAt639()];
                loginBody[StringTable.GetString351()] = context.GetAccountCode();
                loginBody[StringTable.StringAt590()] = context.GetAccountLabel();
                context.GetSocket().SendAndReceive(login);
            }
        }

        /// <summary>
        /// Every socket close posts a reconnect request.
        /// </summary>
        public void OnSocketClosed(SocketClient client, Socket socket) {
            RequestReconnect();
        }

        /// <summary>
        /// Static entry point for callers with no reference to the form. Items wait in inboundQueue
        /// until ProcessOutbound dequeues them on the UI thread.
        /// </summary>
        public static void EnqueueInbound(SocketClient client, IMessage message) {
            try {
                TransactionItem item = new TransactionItem();
                item.Sender = client;
                item.Message2 = message;
                inboundQueue.Enqueue(item);
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Handles one inboundQueue item per inbound-timer tick. Messages whose type has the stream
        /// prefix go to running-trade screens, the summary or order forwarders, or
        /// ForwardToScreens, and a fixed set of types is also queued for dispatch. All other
        /// messages are handled synchronously by HandleMessage. Unlike OnReceived, summary and
        /// order types skip the coalescing collectors here.
        /// </summary>
        public void ProcessOutbound() {
            try {
                if (inboundQueue.TryDequeue(out currentItem)) {
                    currentMessage = (JsonMessage)currentItem.Message2;
                    currentJson = currentMessage.GetJson();
                    currentHead = (JObject)currentJson[StringTable.StringAt862()];
                    currentType = (string)currentHead[StringTable.StringAt606()];
                    if (currentType.StartsWith(StringTable.CachedText956())) {
                        if (StringTable.CachedText1201().Equals(currentType)
                                || StringTable.CachedText1202().Equals(currentType)
                                || StringTable.CachedText1203().Equals(currentType)
                                || StringTable.CachedText1204().Equals(currentType)
                                || StringTable.CachedText1205().Equals(currentType)
                                || StringTable.CachedText1206().Equals(currentType)
                                || StringTable.CachedText1207().Equals(currentType)
                                || StringTable.CachedText1208().Equals(currentType)
                                || StringTable.CachedText1209().Equals(currentType)
                                || StringTable.CachedText1210().Equals(currentType)) {
                            if (context.IsDefaultFlagOn()) {
                                NotifyRunningTrades((ClientBase)currentItem.Sender, currentItem.Message2);
                            }
                        } else if (StringTable.CachedText1211().Equals(currentType)) {
                            ForwardSummary((ClientBase)currentItem.Sender, currentItem.Message2);
                        } else if (StringTable.CachedText1212().Equals(currentType)) {
                            ForwardOrders((ClientBase)currentItem.Sender, currentItem.Message2);
                        } else {
                            ForwardToScreens((ClientBase)currentItem.Sender, currentItem.Message2);
                        }
                        // A type in this list reaches both a forwarder above and dispatchQueue, so
                        // a screen and HandleSessionMessage can both act on the same message.
                        if (StringTable.CachedText1213().Equals(currentType)
                                || StringTable.CachedText1214().Equals(currentType)
                                || StringTable.CachedText1215().Equals(currentType)
                                || StringTable.CachedText1216().Equals(currentType)
                                || StringTable.CachedText1217().Equals(currentType)
                                || StringTable.CachedText1218().Equals(currentType)
                                || StringTable.CachedText1219().Equals(currentType)
                                || StringTable.CachedText1220().Equals(currentType)
                                || StringTable.CachedText1221().Equals(currentType)
                                || StringTable.CachedText1222().Equals(currentType)
                                || StringTable.CachedText1209().Equals(currentType)
                                || StringTable.CachedText1223().Equals(currentType)) {
                            dispatchQueue.Enqueue(currentItem);
                        }
                    } else {
                        MessageHandler handler = new MessageHandler(HandleMessage);
                        this.Invoke(handler, new object[] { currentItem.Sender, currentItem.Message2 });
                    }
                }
            } catch (Exception e) {
                Console.WriteLine(string.Concat(StringTable.CachedText1224(), e.Message));
            }
        }

        /// <summary>
        /// Socket-thread entry point. Stream-prefixed messages are sorted into queues:
        /// running-trade types update screens at once, while summary and order types go to the
        /// coalescing collectors. Every other stream type except one goes to generalQueue, and the
        /// session types are added to dispatchQueue as well. Non-stream messages go to
        /// HandleMessage on the UI thread.
        /// </summary>
        public void OnReceived(SocketClient client, IMessage message) {
            try {
                JsonMessage trans = (JsonMessage)message;
                JObject o = trans.GetJson();
                JObject head = (JObject)o[StringTable.StringAt862()];
                string type = (string)head[StringTable.StringAt606()];
                if (type.StartsWith(StringTable.CachedText956())) {
                    TransactionItem item = new TransactionItem();
                    item.Sender = client;
                    item.Message2 = message;
                    if (StringTable.CachedText1201().Equals(type)
                            || StringTable.CachedText1202().Equals(type)
                            || StringTable.CachedText1203().Equals(type)
                            || StringTable.CachedText1204().Equals(type)
                            || StringTable.CachedText1205().Equals(type)
                            || StringTable.CachedText1206().Equals(type)
                            || StringTable.CachedText1207().Equals(type)
                            || StringTable.CachedText1208().Equals(type)
                            || StringTable.CachedText1210().Equals(type)) {
                        if (context.IsDefaultFlagOn()) {
                            NotifyRunningTrades((ClientBase)client, message);
                        }
                    } else if (StringTable.CachedText1211().Equals(type)) {
                        tradeQueue.Enqueue(item);
                    } else if (StringTable.CachedText1212().Equals(type)) {
                        orderQueue.Enqueue(item);
                    } else if (!StringTable.CachedText1225().Equals(type)) {
                        generalQueue.Enqueue(item);
                    }
                    if (StringTable.CachedText1213().Equals(type)
                            || StringTable.CachedText1214().Equals(type)
                            || StringTable.CachedText1215().Equals(type)
                            || StringTable.CachedText1216().Equals(type)
                            || StringTable.CachedText1217().Equals(type)
                            || StringTable.CachedText1218().Equals(type)
                            || StringTable.CachedText1219().Equals(type)
                            || StringTable.CachedText1220().Equals(type)
                            || StringTable.CachedText1221().Equals(type)
                            || StringTable.CachedText1222().Equals(type)
                            || StringTable.CachedText1209().Equals(type)
                            || StringTable.CachedText1223().Equals(type)) {
                        dispatchQueue.Enqueue(item);
                    }
                } else {
                    MessageHandler handler = new MessageHandler(HandleMessage);
                    this.Invoke(handler, new object[] { client, message });
                }
            } catch (Exception e) {
                Console.WriteLine(string.Concat(StringTable.CachedText1226(), e.Message));
            }
        }

        /// <summary>
        /// Worker thread that empties generalQueue on each pass, then sleeps 1 ms. ForwardToScreens
        /// runs on this thread, not the UI thread. Messages are dropped while the default flag is
        /// off.
        /// </summary>
        private void RunGeneralProcessor() {
            try {
                Console.WriteLine(StringTable.CachedText1227());
                while (!IsDisposed) {
                    try {
                        TransactionItem t;
                        while (generalQueue.TryDequeue(out t)) {
                            JsonMessage ct = (JsonMessage)t.Message2;
                            JObject o = ct.GetJson();
                            JObject head = (JObject)o[StringTable.StringAt862()];
                            string type = (string)head[StringTable.StringAt606()];
                            // This type is also put on dispatchQueue by OnReceived and handled by
                            // HandleSessionMessage, so it is not forwarded to screens.
                            if (!StringTable.CachedText1213().Equals(type)) {
                                if (context.IsDefaultFlagOn()) {
                                    ForwardToScreens((ClientBase)t.Sender, t.Message2);
                                }
                            }
                        }
                    } catch (Exception) { }
                    System.Threading.Thread.Sleep(1);
                }
            } catch (Exception) { }
        }

        /// <summary>
        /// Takes one order message per pass and stores it under the body's id, a separator and a
        /// second body field. A newer message with the same key replaces the stored one: three
        /// updates for one key within 500 ms leave only the third to be flushed.
        /// </summary>
        private void RunOrderCollector() {
            Console.WriteLine(StringTable.CachedText1228());
            while (!IsDisposed) {
                try {
                    TransactionItem t;
                    if (orderQueue.TryDequeue(out t)) {
                        if (context.IsDefaultFlagOn()) {
                            if (t.Message2 is JsonMessage) {
                                JsonMessage ct = (JsonMessage)t.Message2;
                                JObject o = ct.GetJson();
                                JObject body = (JObject)o[StringTable.StringAt639()];
                                string key = string.Concat((object)body[StringTable.StringAt606()], StringTable.GetString59(), (object)body[StringTable.CachedText1229()]);
                                latestOrders[key] = t;
                            }
                        }
                    }
                } catch (Exception) { }
                System.Threading.Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Keys enumerates a snapshot, and TryRemove takes each item once. An entry the collector
        /// writes after removal waits for the next flush, 500 ms later.
        /// </summary>
        private void FlushLatestOrders() {
            try {
                foreach (string key in latestOrders.Keys) {
                    TransactionItem item;
                    if (latestOrders.TryRemove(key, out item)) {
                        generalQueue.Enqueue(item);
                    }
                }
            } catch (Exception) { }
        }

        /// <summary>
        /// Same coalescing as RunOrderCollector, for trade messages into latestTrades.
        /// </summary>
        private void RunTradeCollector() {
            Console.WriteLine(StringTable.CachedText1231());
            while (!IsDisposed) {
                try {
                    TransactionItem t;
                    if (tradeQueue.TryDequeue(out t)) {
                        if (context.IsDefaultFlagOn()) {
                            if (t.Message2 is JsonMessage) {
                                JsonMessage ct = (JsonMessage)t.Message2;
                                JObject o = ct.GetJson();
                                JObject body = (JObject)o[StringTable.StringAt639()];
                                string key = string.Concat((object)body[StringTable.StringAt606()], StringTable.GetString59(), (object)body[StringTable.CachedText1229()]);
                                latestTrades[key] = t;
                            }
                        }
                    }
                } catch (Exception) { }
                System.Threading.Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Same as FlushLatestOrders, for latestTrades.
        /// </summary>
        private void FlushLatestTrades() {
            try {
                foreach (string key in latestTrades.Keys) {
                    TransactionItem item;
                    if (latestTrades.TryRemove(key, out item)) {
                        generalQueue.Enqueue(item);
                    }
                }
            } catch (Exception) { }
        }

        /// <summary>
        /// Runs on the patch thread. It empties dispatchQueue, waiting on Invoke for each message.
        /// Items dequeued while the default flag is off are discarded.
        /// </summary>
        private void FlushDispatchQueue() {
            try {
                TransactionItem t;
                MessageHandler d = new MessageHandler(HandleSessionMessage);
                while (dispatchQueue.TryDequeue(out t)) {
                    if (context.IsDefaultFlagOn()) {
                        this.Invoke(d, new object[] { t.Sender, t.Message2 });
                    }
                }
            } catch (Exception) { }
        }

        /// <summary>
        /// The dispatch timer's path. It runs on the UI thread, so Invoke executes at once, and it
        /// handles at most one item per tick. Together with FlushDispatchQueue there are two
        /// consumers; each item is still handled once.
        /// </summary>
        private void DispatchOne() {
            try {
                TransactionItem t;
                MessageHandler d = new MessageHandler(HandleSessionMessage);
                if (dispatchQueue.TryDequeue(out t)) {
                    if (context.IsDefaultFlagOn()) {
                        this.Invoke(d, new object[] { t.Sender, t.Message2 });
                    }
                }
            } catch (Exception) { }
        }

        /// <summary>
        /// Handles session messages on the UI thread. The forced-logout type sets isAppLogout,
        /// disconnects, shows the server's text modally, then closes without confirmation. Notice
        /// and popup types are handled whatever the default flag says. The rest apply only while it
        /// is on.
        /// </summary>
        public void HandleSessionMessage(ClientBase client, IMessage message) {
            JsonMessage trans = (JsonMessage)message;
            JObject o = trans.GetJson();
            JObject head = (JObject)o[StringTable.StringAt862()];
            string type = (string)head[StringTable.StringAt606()];
            if (StringTable.CachedText1213().Equals(type)) {
                isAppLogout = true;
                context.GetSocket().Disconnect();
                JObject body = (JObject)o[StringTable.StringAt639()];
                MessageDialog fmb = new MessageDialog((string)body[StringTable.GetString48()], StringTable.GetString229());
                fmb.Owner = this;
                fmb.ShowDialog();
                Close();
            } else if (StringTable.CachedText1209().Equals(type)) {
                JObject body = (JObject)o[StringTable.StringAt639()];
                UpdateNoticeButton(body);
            } else if (StringTable.CachedText1214().Equals(type)) {
                ShowPopup(trans);
            } else if (context.IsDefaultFlagOn()) {
                if (StringTable.CachedText1215().Equals(type)) {
                    ShowOrderAlert(trans);
                } else if (StringTable.CachedText1216().Equals(type)) {
                    ApplyQuoteUpdate(trans);
                } else if (StringTable.CachedText1217().Equals(type)) {
                    ApplyQuoteText(trans);
                } else if (StringTable.CachedText1218().Equals(type)) {
                    ApplyIndexUpdate(trans);
                } else if (StringTable.CachedText1219().Equals(type)) {
                    UpdateAnnouncement(trans);
                } else if (StringTable.CachedText1220().Equals(type)) {
                    UpdateAnnouncements(trans);
                } else if (StringTable.CachedText1221().Equals(type)) {
                    AddEvent(trans);
                } else if (StringTable.CachedText1222().Equals(type)) {
                    ApplyServerTime(trans);
                } else if (StringTable.CachedText1223().Equals(type)) {
                    ShowAlertMessage(trans);
                }
            }
        }

        /// <summary>
        /// Builds the full key from the message type plus the keyFields body values: keyFields[T] =
        /// [a, b] with a = X and b = Y gives T, separator, X, separator, Y. Primary and secondary
        /// maps are merged into a fresh dictionary on each call, the secondary part under its lock.
        /// Each matching screen is updated, and one screen's exception does not stop the others.
        /// </summary>
        private void NotifyRunningTrades(ClientBase client, IMessage message) {
            if (message is JsonMessage) {
                JsonMessage trans = (JsonMessage)message;
                JObject o = trans.GetJson();
                JObject head = (JObject)o[StringTable.StringAt862()];
                JObject body = (JObject)o[StringTable.StringAt639()];
                string type = (string)head[StringTable.StringAt606()];
                string key = type;
                if (keyFields.ContainsKey(type)) {
                    List<string> names = keyFields[type];
                    foreach (string fieldName in names) {
                        key = string.Concat((object)key, StringTable.GetString59(), (object)body[fieldName]);
                    }
                }
                Dictionary<string, ConcurrentDictionary<string, Form>> merged = new Dictionary<string, ConcurrentDictionary<string, Form>>();
                foreach (KeyValuePair<string, ConcurrentDictionary<string, Form>> pair in primaryListeners) {
                    merged.Add(pair.Key, pair.Value);
                }
                lock (secondaryListeners) {
                    foreach (KeyValuePair<string, ConcurrentDictionary<string, Form>> pair in secondaryListeners) {
                        merged.Add(pair.Key, pair.Value);
                    }
                }
                if (merged.ContainsKey(key)) {
                    ConcurrentDictionary<string, Form> forms = merged[key];
                    foreach (KeyValuePair<string, Form> pair in forms) {
                        Form form = pair.Value;
                        if (form is LayoutScreenForm) {
                            LayoutScreenForm screen = (LayoutScreenForm)form;
                            try {
                                screen.UpdateRunningTrades(client, message);
                            } catch (Exception) { }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the key like NotifyRunningTrades and picks a map by prefix. A key with the notice
        /// prefix gets no map and reaches no screen. The lookup runs under the secondaryListeners
        /// lock, and each LayoutScreenForm subscriber then gets the parse method for the message
        /// type, with ForwardTransaction as the fallback.
        /// </summary>
        private void ForwardToScreens(ClientBase client, IMessage message) {
            if (message is JsonMessage) {
                JsonMessage trans = (JsonMessage)message;
                JObject o = trans.GetJson();
                JObject head = (JObject)o[StringTable.StringAt862()];
                JObject body = (JObject)o[StringTable.StringAt639()];
                string type = (string)head[StringTable.StringAt606()];
                string key = type;
                if (keyFields.ContainsKey(type)) {
                    List<string> names = keyFields[type];
                    foreach (string fieldName in names) {
                        key = string.Concat((object)key, StringTable.GetString59(), (object)body[fieldName]);
                    }
                }
                Dictionary<string, ConcurrentDictionary<string, Form>> listeners = null;
                if (key.StartsWith(StringTable.CachedText1171())) {
                    listeners = primaryListeners;
                } else if (key.StartsWith(StringTable.CachedText1170())) {
                    listeners = secondaryListeners;
                } else if (!key.StartsWith(StringTable.CachedText1209())) {
                    listeners = otherListeners;
                }
                ConcurrentDictionary<string, Form> forms = null;
                if (listeners != null) {
                    lock (secondaryListeners) {
                        listeners.TryGetValue(key, out forms);
                    }
                }
                if (forms != null) {
                    foreach (KeyValuePair<string, Form> pair in forms) {
                        Form form = pair.Value;
                        if (form is LayoutScreenForm) {
                            LayoutScreenForm screen = (LayoutScreenForm)form;
                            try {
                                if (StringTable.CachedText1212().Equals(type)) {
                                    screen.ParseOrderRows(client, message);
                                } else if (StringTable.CachedText1211().Equals(type)) {
                                    screen.ParseSummaryRecord(client, message);
                                } else if (StringTable.CachedText1217().Equals(type)) {
                                    screen.ParseScoreRecord(client, message);
                                } else if (StringTable.CachedText1232().Equals(type)) {
                                    screen.ParseTradeRecords(client, message);
                                } else if (StringTable.CachedText1233().Equals(type)) {
                                    screen.ParseStockRows(client, message);
                                } else if (StringTable.CachedText1234().Equals(type)) {
                                    screen.ParseExecutionRows(client, message);
                                } else {
                                    screen.ForwardTransaction(client, message);
                                }
                            } catch (Exception) { }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Order messages look only in otherListeners, and only ParseOrderRows is called.
        /// Exceptions are contained per screen.
        /// </summary>
        private void ForwardOrders(ClientBase client, IMessage message) {
            if (message is JsonMessage) {
                JsonMessage trans = (JsonMessage)message;
                JObject o = trans.GetJson();
                JObject head = (JObject)o[StringTable.StringAt862()];
                JObject body = (JObject)o[StringTable.StringAt639()];
                string type = (string)head[StringTable.StringAt606()];
                string key = type;
                if (keyFields.ContainsKey(type)) {
                    List<string> names = keyFields[type];
                    foreach (string fieldName in names) {
                        key = string.Concat((object)key, StringTable.GetString59(), (object)body[fieldName]);
                    }
                }
                Dictionary<string, ConcurrentDictionary<string, Form>> listeners = otherListeners;
                if (listeners.ContainsKey(key)) {
                    ConcurrentDictionary<string, Form> forms = listeners[key];
                    foreach (KeyValuePair<string, Form> pair in forms) {
                        Form form = pair.Value;
                        if (form is LayoutScreenForm) {
                            LayoutScreenForm screen = (LayoutScreenForm)form;
                            try {
                                if (StringTable.CachedText1212().Equals(type)) {
                                    screen.ParseOrderRows(client, message);
                                }
                            } catch (Exception) { }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Summary messages look only in otherListeners and call ParseSummaryRecord.
        /// </summary>
        private void ForwardSummary(ClientBase client, IMessage message) {
            if (message is JsonMessage) {
                JsonMessage trans = (JsonMessage)message;
                JObject o = trans.GetJson();
                JObject head = (JObject)o[StringTable.StringAt862()];
                JObject body = (JObject)o[StringTable.StringAt639()];
                string type = (string)head[StringTable.StringAt606()];
                string key = type;
                if (keyFields.ContainsKey(type)) {
                    List<string> names = keyFields[type];
                    foreach (string fieldName in names) {
                        key = string.Concat((object)key, StringTable.GetString59(), (object)body[fieldName]);
                    }
                }
                Dictionary<string, ConcurrentDictionary<string, Form>> listeners = otherListeners;
                if (listeners.ContainsKey(key)) {
                    ConcurrentDictionary<string, Form> forms = listeners[key];
                    foreach (KeyValuePair<string, Form> pair in forms) {
                        Form form = pair.Value;
                        if (form is LayoutScreenForm) {
                            LayoutScreenForm screen = (LayoutScreenForm)form;
                            try {
                                if (StringTable.CachedText1211().Equals(type)) {
                                    screen.ParseSummaryRecord(client, message);
                                }
                            } catch (Exception) { }
                        }
                    }
                }
            }
        }

        public void onStarted(ClientBase client) {
        }

        /// <summary>
        /// Non-stream messages go to two handlers in turn on the UI thread. Each Invoke has its own
        /// try, so a failure in HandleMessageAlt does not stop HandleDialogMessage.
        /// </summary>
        public void onTransactionReceived(ClientBase client, IMessage t) {
            try {
                JsonMessage trans = (JsonMessage)t;
                JObject o = trans.GetJson();
                JObject head = (JObject)o[StringTable.StringAt862()];
                string type = (string)head[StringTable.StringAt606()];
                if (!type.StartsWith(StringTable.CachedText956())) {
                    try {
                        MessageHandler d = new MessageHandler(HandleMessageAlt);
                        this.Invoke(d, new object[] { client, t });
                    } catch (Exception) { }
                    try {
                        MessageHandler d = new MessageHandler(HandleDialogMessage);
                        this.Invoke(d, new object[] { client, t });
                    } catch (Exception) { }
                }
            } catch (Exception e) {
                Console.WriteLine(string.Concat(StringTable.CachedText1235(), e.Message));
            }
        }

        /// <summary>
        /// Shows a socket error on the UI thread unless a logout is in progress. A failed login
        /// request ends with a modal message and Close. Otherwise the error text is shown when the
        /// error asks for it, and a failed request of the registration type reopens the login
        /// dialog.
        /// </summary>
        public void ShowException(ClientBase client, ErrorInfo e) {
            if (!isAppLogout) {
                string resultMessage = e.Message;
                // An empty or null message falls back to the error's ToString().
                if (resultMessage == null || resultMessage.Length == 0) {
                    resultMessage = e.ToString();
                }
                IMessage request = e.GetRequest();
                if (request is JsonMessage) {
                    JsonMessage request1 = (JsonMessage)request;
                    JObject request2 = request1.GetJson();
                    JObject head = (JObject)request2[StringTable.StringAt862()];
                    string requestType = (string)head[StringTable.StringAt606()];
                    if (StringTable.CachedText919().Equals(requestType)) {
                        MessageDialog fmb = new MessageDialog(StringTable.CachedText1236(), StringTable.GetString229());
                        fmb.ShowDialog();
                        Close();
                        return;
                    }
                }
                if (e.IsShowResult()) {
                    MessageDialog fmb = new MessageDialog(resultMessage, StringTable.GetString229());
                    fmb.ShowDialog();
                }
                IMessage response = e.GetRequest();
                if (response != null && response is JsonMessage) {
                    JsonMessage response1 = (JsonMessage)response;
                    JObject response2 = response1.GetJson();
                    JObject head = (JObject)response2[StringTable.StringAt862()];
                    string responseType = (string)head[StringTable.StringAt606()];
                    if (StringTable.CachedText966().Equals(responseType)) {
                        ShowLoginDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Applies responses to the startup requests by type. Two sets of types then re-run startup
        /// scripts on screens whose layout names start with one of two prefix pairs. The screen
        /// list is copied first, since a script may open or close forms. All exceptions are logged
        /// to the console.
        /// </summary>
        public void HandleMessage(ClientBase client, IMessage message) {
            try {
                if (message is JsonMessage) {
                    JsonMessage trans = (JsonMessage)message;
                    JObject o = trans.GetJson();
                    JObject head = (JObject)o[StringTable.StringAt862()];
                    string type = (string)head[StringTable.StringAt606()];
                    if (StringTable.CachedText919().Equals(type)) {
                        ApplyLogin(trans);
                    } else if (StringTable.CachedText1237().Equals(type)) {
                        ApplyTimeSync(trans);
                    } else if (StringTable.CachedText1238().Equals(type)) {
                        ApplyQuote(trans);
                    } else if (StringTable.CachedText1239().Equals(type)) {
                        ApplyQuoteDetail(trans);
                    } else if (StringTable.CachedText1240().Equals(type)) {
                        ApplyAnnouncements(trans);
                    } else if (StringTable.CachedText1241().Equals(type)) {
                        ApplyEvents(trans);
                    } else if (StringTable.CachedText1242().Equals(type)) {
                        ApplyIndex(trans);
                    } else if (StringTable.CachedText1243().Equals(type)) {
                        ApplyNotices(trans);
                    }
                    if (StringTable.CachedText1244().Equals(type)
                            || StringTable.CachedText1245().Equals(type)
                            || StringTable.CachedText1246().Equals(type)
                            || StringTable.CachedText1247().Equals(type)
                            || StringTable.CachedText1248().Equals(type)
                            || StringTable.CachedText1249().Equals(type)
                            || StringTable.CachedText1250().Equals(type)
                            || StringTable.CachedText1251().Equals(type)
                            || StringTable.CachedText1252().Equals(type)
                            || StringTable.CachedText1253().Equals(type)
                            || StringTable.CachedText1254().Equals(type)
                            || StringTable.CachedText1255().Equals(type)) {
                        List<Form> forms = new List<Form>();
                        forms.AddRange(dockableForms);
                        foreach (Form form in forms) {
                            if (form is LayoutScreenForm) {
                                string layoutName = ((LayoutScreenForm)form).LayoutName;
                                if (layoutName.StartsWith(StringTable.CachedText1256()) || layoutName.StartsWith(StringTable.CachedText1257())) {
                                    ((LayoutScreenForm)form).RunStartupScript();
                                }
                            }
                        }
                    } else if (StringTable.CachedText1258().Equals(type) || StringTable.CachedText1251().Equals(type)) {
                        List<Form> forms = new List<Form>();
                        forms.AddRange(dockableForms);
                        foreach (Form form in forms) {
                            if (form is LayoutScreenForm) {
                                string layoutName = ((LayoutScreenForm)form).LayoutName;
                                if (layoutName.StartsWith(StringTable.CachedText1259()) || layoutName.StartsWith(StringTable.CachedText1260())) {
                                    ((LayoutScreenForm)form).RunStartupScript();
                                }
                            }
                        }
                    }
                }
            } catch (Exception e) {
                Console.WriteLine(string.Concat(StringTable.CachedText1261(), e.Message));
            }
        }

        /// <summary>
        /// Same dispatch as HandleMessage, plus the pending-list type and a slightly different
        /// first type set. It has no try of its own, so exceptions pass back through Invoke to
        /// onTransactionReceived's catch.
        /// </summary>
        public void HandleMessageAlt(ClientBase client, IMessage message) {
            if (message is JsonMessage) {
                JsonMessage trans = (JsonMessage)message;
                JObject o = trans.GetJson();
                JObject head = (JObject)o[StringTable.StringAt862()];
                string type = (string)head[StringTable.StringAt606()];
                if (StringTable.CachedText919().Equals(type)) {
                    ApplyLogin(trans);
                } else if (StringTable.CachedText1237().Equals(type)) {
                    ApplyTimeSync(trans);
                } else if (StringTable.CachedText1238().Equals(type)) {
                    ApplyQuote(trans);
                } else if (StringTable.CachedText1239().Equals(type)) {
                    ApplyQuoteDetail(trans);
                } else if (StringTable.CachedText1240().Equals(type)) {
                    ApplyAnnouncements(trans);
                } else if (StringTable.CachedText1241().Equals(type)) {
                    ApplyEvents(trans);
                } else if (StringTable.CachedText977().Equals(type)) {
                    ApplyPendingList(trans);
                } else if (StringTable.CachedText1242().Equals(type)) {
                    ApplyIndex(trans);
                } else if (StringTable.CachedText1243().Equals(type)) {
                    ApplyNotices(trans);
                }
                if (StringTable.CachedText1244().Equals(type)
                        || StringTable.CachedText1262().Equals(type)
                        || StringTable.CachedText1263().Equals(type)
                        || StringTable.CachedText1247().Equals(type)
                        || StringTable.CachedText1248().Equals(type)
                        || StringTable.CachedText1249().Equals(type)
                        || StringTable.CachedText1250().Equals(type)
                        || StringTable.CachedText1251().Equals(type)
                        || StringTable.CachedText1252().Equals(type)
                        || StringTable.CachedText1253().Equals(type)
                        || StringTable.CachedText1254().Equals(type)
                        || StringTable.CachedText1255().Equals(type)) {
                    List<Form> forms = new List<Form>();
                    forms.AddRange(dockableForms);
                    foreach (Form form in forms) {
                        if (form is LayoutScreenForm) {
                            string layoutName = ((LayoutScreenForm)form).LayoutName;
                            if (layoutName.StartsWith(StringTable.CachedText1256()) || layoutName.StartsWith(StringTable.CachedText1257())) {
                                ((LayoutScreenForm)form).RunStartupScript();
                            }
                        }
                    }
                } else if (StringTable.CachedText1258().Equals(type) || StringTable.CachedText1251().Equals(type)) {
                    List<Form> forms = new List<Form>();
                    forms.AddRange(dockableForms);
                    foreach (Form form in forms) {
                        if (form is LayoutScreenForm) {
                            string layoutName = ((LayoutScreenForm)form).LayoutName;
                            if (layoutName.StartsWith(StringTable.CachedText1259()) || layoutName.StartsWith(StringTable.CachedText1260())) {
                                ((LayoutScreenForm)form).RunStartupScript();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows a fixed modal message when a registration-type response arrives.
        /// </summary>
        public void HandleDialogMessage(ClientBase client, IMessage message) {
            if (message is JsonMessage) {
                JsonMessage trans = (JsonMessage)message;
                JObject o = trans.GetJson();
                JObject head = (JObject)o[StringTable.StringAt862()];
                string type = (string)head[StringTable.StringAt606()];
                if (StringTable.CachedText966().Equals(type)) {
                    MessageDialog dialog = new MessageDialog(StringTable.CachedText1264(), StringTable.GetString229());
                    dialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Posted from OnSocketClosed without a handler, so no response is applied here.
        /// </summary>
        private void RequestReconnect() {
            JsonMessage t = context.BuildRequestPayload(StringTable.CachedText989(), false);
            context.GetSocket().Post(t);
        }

        /// <summary>
        /// Each startup request is built by the session, gets this form as its handler, and is
        /// posted without waiting for a reply.
        /// </summary>
        private void RequestTimeSync() {
            JsonMessage t = context.BuildRequestPayload(StringTable.CachedText1237(), false);
            t.SetHandler(this);
            context.GetSocket().Post(t);
        }

        private void RequestQuote() {
            JsonMessage t = context.BuildRequestPayload(StringTable.CachedText1238(), false);
            JObject o = t.GetJson();
            JObject body = (JObject)o[StringTable.StringAt639()];
            body[StringTable.CachedText1168()] = StringTable.CachedText1265();
            t.SetHandler(this);
            context.GetSocket().Post(t);
        }

        private void RequestIndex() {
            JsonMessage t = context.BuildRequestPayload(StringTable.CachedText1242(), false);
            t.SetHandler(this);
            context.GetSocket().Post(t);
        }

        private void RequestAnnouncements() {
            JsonMessage t = context.BuildRequestPayload(StringTable.CachedText1240(), false);
            JObject o = t.GetJson();
            JObject body = (JObject)o[StringTable.StringAt639()];
            body[StringTable.CachedText1266()] = StringTable.CachedText1267();
            t.SetHandler(this);
            context.GetSocket().Post(t);
        }

        /// <summary>
        /// Both time fields are set to the current UTC time plus seven hours, formatted the same
        /// way, with a count field of 10.
        /// </summary>
        private void RequestEvents() {
            JsonMessage t = context.BuildRequestPayload(StringTable.CachedText1241(), false);
            JObject o = t.GetJson();
            JObject body = (JObject)o[StringTable.StringAt639()];
            body[StringTable.CachedText1034()] = StringTable.GetString78();
            DateTime now = DateTime.UtcNow;
            now = now.AddHours(7d);
            body[StringTable.CachedText983()] = now.ToString(StringTable.CachedText1005());
            now = DateTime.UtcNow;
            now = now.AddHours(7d);
            body[StringTable.CachedText987()] = now.ToString(StringTable.CachedText1005());
            body[StringTable.CachedText1035()] = 10;
            t.SetHandler(this);
            context.GetSocket().Post(t);
        }

        /// <summary>
        /// A login response enables the default pool and stores pool size, display flags and the
        /// code records. A missing or mistyped field throws, and HandleMessage's catch logs it.
        /// </summary>
        private void ApplyLogin(JsonMessage message) {
            JObject o = message.GetJson();
            JObject body = (JObject)o[StringTable.StringAt639()];
            context.SetDefaultPoolEnabled(true);
            context.SetPoolSize((int)body[StringTable.StringAt591()]);
            context.SetDisplayFlags((int)body[StringTable.StringAt592()]);
            context.LoadCodeRecords((JArray)body[StringTable.CachedText1026()]);
        }

        /// <summary>
        /// Example: local 1,000,500 ms and server 1,000,000 ms give timeSlip 500, so UpdateTicker
        /// shows UtcNow minus 500 ms. ApplyServerTime does the same for pushed updates.
        /// </summary>
        private void ApplyTimeSync(JsonMessage message) {
            JObject o = message.GetJson();
            JObject body = (JObject)o[StringTable.StringAt639()];
            long localTime = AttributeReader.CurrentMillis();
            long serverTime = (long)body[StringTable.CachedText1268()];
            timeSlip = localTime - serverTime;
            isTimeSynced = true;
        }

        private void ApplyServerTime(JsonMessage message) {
            JObject o = message.GetJson();
            JObject body = (JObject)o[StringTable.StringAt639()];
            long localTime = AttributeReader.CurrentMillis();
            long serverTime = (long)body[StringTable.CachedText1268()];
            timeSlip = localTime - serverTime;
            isTimeSynced = true;
        }

        /// <summary>
        /// Posts a registration with mode, name, password and the account code. A reply of this
        /// type reaches HandleDialogMessage, and a failure reaches ShowException, which may reopen
        /// the login dialog.
        /// </summary>
        private void SendRegistration(int mode, string userName, string password) {
            JsonMessage t = context.BuildRequestPayload(StringTable.CachedText966(), true);
            JObject o = t.GetJson();
            JObject body = (JObject)o[StringTable.StringAt639()];
            body[StringTable.StringAt591()] = mode;
            body[StringTable.CachedText992()] = userName;
            body[StringTable.CachedText993()] = password;
            body[StringTable.GetString351()] = context.GetAccountCode();
            t.SetHandler(this);
            context.GetSocket().Post(t);
        }

        /// <summary>
        /// Updates the bottom-bar quote only for the kind RequestQuote asked for. ApplyQuoteUpdate
        /// does the same for pushed updates.
        /// </summary>
        private void ApplyQuote(JsonMessage message) {
            JObject o = message.GetJson();
            JObject body = (JObject)o[StringTable.StringAt639()];
            string kind = (string)body[StringTable.CachedText1168()];
            if (StringTable.CachedText1265().Equals(kind)) {
                bottomBar.UpdateQuote((float)body[StringTable.CachedText994()], (int)body[StringTable.CachedText1160()], (float)body[StringTable.CachedText1269()], (float)body[StringTable.CachedText1270()]);
            }
        }

        private void ApplyQuoteUpdate(JsonMessage message) {
            JObject o = message.GetJson();
            JObject body = (JObject)o[StringTable.StringAt639()];
            string kind = (string)body[StringTable.CachedText1168()];
            if (StringTable.CachedText1265().Equals(kind)) {
                bottomBar.UpdateQuote((float)body[StringTable.CachedText994()], (int)body[StringTable.CachedText1160()], (float)body[StringTable.CachedText1269()], (float)body[StringTable.CachedText1270()]);
            }
        }

        /// <summary>
        /// The text is pipe-separated: element 0 is ignored, and 1 to 4 are price, volume, change
        /// and percent, in invariant culture. "X|12.5|300|0.25|2.04" gives 12.5, 300, 0.25 and
        /// 2.04. Fewer than five parts throws.
        /// </summary>
        private void ApplyQuoteText(JsonMessage message) {
            JObject o = message.GetJson();
            JObject body = (JObject)o[StringTable.StringAt639()];
            string kind = (string)body[StringTable.CachedText1168()];
            if (StringTable.CachedText1265().Equals(kind)) {
                string text = (string)body[StringTable.CachedText1271()];
                string[] parts = text.Split('|');
                float price = float.Parse(parts[1], CultureInfo.InvariantCulture);
                int volume = int.Parse(parts[2], CultureInfo.InvariantCulture);
                float change = float.Parse(parts[3], CultureInfo.InvariantCulture);
                float percent = float.Parse(parts[4], CultureInfo.InvariantCulture);
                bottomBar.UpdateQuote(price, volume, change, percent);
            }
        }

        private void ApplyQuoteDetail(JsonMessage message) {
        }

        /// <summary>
        /// Storing the body turns on the index rotation in UpdateTicker. Volume is shown at once,
        /// so the bar does not wait for the first rotation step.
        /// </summary>
        private void ApplyIndex(JsonMessage message) {
            JObject o = message.GetJson();
            JObject body = (JObject)o[StringTable.StringAt639()];
            indexData = body;
            bottomBar.ShowVolumeDelta((long)indexData[StringTable.CachedText1156()][StringTable.CachedText1157()]);
        }

        private void ApplyIndexUpdate(JsonMessage message) {
        }

        /// <summary>
        /// Keeps only the first rows up to a total of five, across calls, and shows the first row
        /// at once.
        /// </summary>
        private void ApplyAnnouncements(JsonMessage message) {
            JObject o = message.GetJson();
            JObject body = (JObject)o[StringTable.StringAt639()];
            JArray rows = (JArray)body[StringTable.CachedText1021()];
            foreach (JObject row in rows) {
                if (announcements.Count < 5) {
                    announcements.Add(row);
                }
            }
            if (announcements.Count > 0) {
                JObject first = announcements[0];
                bottomBar.ShowTrade((string)first[StringTable.StringAt607()], (float)first[StringTable.CachedText994()], (int)first[StringTable.CachedText1160()]);
            }
        }

        /// <summary>
        /// Patches the matching rows in place. The rotation in UpdateTicker reads the new values
        /// the next time it reaches them.
        /// </summary>
        private void UpdateAnnouncement(JsonMessage message) {
            try {
                JObject o = message.GetJson();
                JObject body = (JObject)o[StringTable.StringAt639()];
                string kind = (string)body[StringTable.CachedText1266()];
                if (StringTable.CachedText1267().Equals(kind)) {
                    string symbol = (string)body[StringTable.StringAt606()];
                    foreach (JObject row in announcements) {
                        string rowSymbol = (string)row[StringTable.StringAt606()];
                        if (symbol.Equals(rowSymbol)) {
                            row[StringTable.CachedText994()] = body[StringTable.CachedText994()];
                            row[StringTable.CachedText1269()] = body[StringTable.CachedText1269()];
                            row[StringTable.CachedText1160()] = body[StringTable.CachedText1160()];
                            row[StringTable.CachedText1270()] = body[StringTable.CachedText1270()];
                            row[StringTable.CachedText1272()] = body[StringTable.CachedText1272()];
                        }
                    }
                }
            } catch (Exception) { }
        }

        /// <summary>
        /// Batch form of UpdateAnnouncement. Each update has its own try, so one bad row does not
        /// skip the others.
        /// </summary>
        private void UpdateAnnouncements(JsonMessage message) {
            JObject o = message.GetJson();
            JObject body = (JObject)o[StringTable.StringAt639()];
            JArray rows = (JArray)body[StringTable.CachedText1021()];
            foreach (JObject update in rows) {
                try {
                    string kind = (string)update[StringTable.CachedText1266()];
                    if (StringTable.CachedText1267().Equals(kind)) {
                        string symbol = (string)update[StringTable.StringAt606()];
                        foreach (JObject row in announcements) {
                            string rowSymbol = (string)row[StringTable.StringAt606()];
                            if (symbol.Equals(rowSymbol)) {
                                row[StringTable.CachedText994()] = update[StringTable.CachedText994()];
                                row[StringTable.CachedText1269()] = update[StringTable.CachedText1269()];
                                row[StringTable.CachedText1160()] = update[StringTable.CachedText1160()];
                                row[StringTable.CachedText1270()] = update[StringTable.CachedText1270()];
                                row[StringTable.CachedText1272()] = update[StringTable.CachedText1272()];
                            }
                        }
                    }
                } catch (Exception) { }
            }
        }

        /// <summary>
        /// Loads up to five rows and shows the first. It then subscribes the main form to five
        /// session channels, which feed dispatchQueue through OnReceived.
        /// </summary>
        private void ApplyEvents(JsonMessage message) {
            JObject o = message.GetJson();
            JObject body = (JObject)o[StringTable.StringAt639()];
            JArray rows = (JArray)body[StringTable.CachedText1021()];
            foreach (JObject row in rows) {
                if (classRooms.Count < 5) {
                    classRooms.Add(row);
                }
            }
            if (classRooms.Count > 0) {
                JObject first = classRooms[0];
                bottomBar.SetMessage((string)first[StringTable.GetString200()], (long)first[StringTable.CachedText1161()]);
            }
            List<string> channels = new List<string>();
            channels.Add(StringTable.CachedText1197());
            channels.Add(StringTable.CachedText1220());
            channels.Add(StringTable.CachedText1221());
            channels.Add(StringTable.CachedText1222());
            channels.Add(StringTable.CachedText1209());
            Subscribe(channels, this);
        }

        /// <summary>
        /// Puts the pushed row first without a size limit, shows it, and restarts the rotation from
        /// it.
        /// </summary>
        private void AddEvent(JsonMessage message) {
            try {
                JObject o = message.GetJson();
                JObject body = (JObject)o[StringTable.StringAt639()];
                classRooms.Insert(0, body);
                if (classRooms.Count > 0) {
                    JObject first = classRooms[0];
                    bottomBar.SetMessage((string)first[StringTable.GetString200()], (long)first[StringTable.CachedText1161()]);
                    classIndex = 0;
                    patchCount6 = 0;
                }
            } catch (Exception) { }
        }

        /// <summary>
        /// Opens a centred pending-list screen only when the response has at least one row.
        /// </summary>
        private void ApplyPendingList(JsonMessage message) {
            JObject o = message.GetJson();
            JObject body = (JObject)o[StringTable.StringAt639()];
            JArray rows = (JArray)body[StringTable.CachedText1021()];
            if (rows.Count > 0) {
                LayoutScreenForm dc = new LayoutScreenForm((AppContext)context, StringTable.CachedText1273());
                dc.StartPosition = FormStartPosition.CenterScreen;
                dc.ScreenNo = currentScreenNo;
                dc.MdiParent = this;
                dc.formMain = this;
                dockableForms.Add(dc);
                dc.Show();
            }
        }

        /// <summary>
        /// Reopens the login dialog from a new thread that waits on Invoke, so the current dialog
        /// call returns before the next one opens.
        /// </summary>
        public void ScheduleLogin() {
            new System.Threading.Thread(StartLoginThread).Start();
        }

        public void StartLoginThread() {
            this.Invoke(new MethodInvoker(ShowLoginDialog));
        }

        /// <summary>
        /// With the tertiary flag on, all three boxes show plain text. Empty name, empty password,
        /// or a confirmation that differs each show a message and schedule the dialog again. Valid
        /// input sends a registration with mode 1, and cancelling closes the main form.
        /// </summary>
        public void ShowLoginDialog() {
            LoginDialog dialog = new LoginDialog();
            if (context.IsTertiaryFlagOn()) {
                dialog.ConfirmBox.PasswordChar = '\0';
                dialog.NameBox.PasswordChar = '\0';
                dialog.PasswordBox.PasswordChar = '\0';
            }
            DialogResult result = dialog.ShowDialog(this);
            if (result == DialogResult.OK) {
                string userName = dialog.NameBox.Text;
                string password = dialog.PasswordBox.Text;
                string confirm = dialog.ConfirmBox.Text;
                if (userName.Length == 0) {
                    MessageDialog box = new MessageDialog(StringTable.CachedText1274(), StringTable.GetString229());
                    box.ShowDialog();
                    ScheduleLogin();
                } else if (password.Length == 0) {
                    MessageDialog box = new MessageDialog(StringTable.CachedText1275(), StringTable.GetString229());
                    box.ShowDialog();
                    ScheduleLogin();
                } else if (!password.Equals(confirm)) {
                    MessageDialog box = new MessageDialog(StringTable.CachedText969(), StringTable.GetString229());
                    box.ShowDialog();
                    ScheduleLogin();
                } else {
                    SendRegistration(1, userName, password);
                }
            } else {
                Close();
            }
        }

        /// <summary>
        /// Opens a fixed layout on the current screen and maximizes it if that screen is in
        /// maximized mode. OpenMainPanel and OpenNewWindow follow the same steps for other layouts.
        /// </summary>
        public void OpenNewWindowAlt(TopBar bar) {
            LayoutScreenForm dc = new LayoutScreenForm((AppContext)context, StringTable.CachedText1276());
            dc.ScreenNo = currentScreenNo;
            dc.MdiParent = this;
            dc.formMain = this;
            dockableForms.Add(dc);
            dc.Show();
            if (screenCount[currentScreenNo]) {
                dc.Maximize();
            }
        }

        public void OpenMainPanel(TopBar bar) {
            LayoutScreenForm dc = new LayoutScreenForm((AppContext)context, StringTable.CachedText1277());
            dc.ScreenNo = currentScreenNo;
            dc.MdiParent = this;
            dc.formMain = this;
            dockableForms.Add(dc);
            dc.Show();
            if (screenCount[currentScreenNo]) {
                dc.Maximize();
            }
        }

        /// <summary>
        /// Same body as SendHeartbeat, started from a top-bar action. The home-page setting must
        /// parse as an int, or FormatException is thrown to the caller.
        /// </summary>
        public void ShowStartupHint(TopBar bar) {
            if (heartbeatStart == 0L) {
                heartbeatStart = GetTickCount();
            }
            ServerFacade.Start(context.GetAccountLabel(), int.Parse(context.GetHomePage(), CultureInfo.InvariantCulture), this);
        }

        /// <summary>
        /// Preloads the dialog only when both font preferences exist. On OK, the size is floored
        /// (10.5 becomes 10) for the global font and the stored size. The stored font string keeps
        /// the dialog's own size. Every screen's layout is reloaded. An ArgumentException from the
        /// dialog or font building shows a message instead.
        /// </summary>
        public void ChooseFont(TopBar bar) {
            FontDialog dialog = new FontDialog();
            object fontSize = ((Preferences)context).GetValue(StringTable.CachedText1279());
            if (fontSize != null) {
                if (((Preferences)context).GetValue(StringTable.CachedText1137()) != null) {
                    FontConverter converter = new FontConverter();
                    dialog.Font = converter.ConvertFromString((string)((Preferences)context).GetValue(StringTable.CachedText1137())) as Font;
                }
            }
            try {
                DialogResult result = dialog.ShowDialog();
                if (result == DialogResult.OK) {
                    if (dialog.Font != null) {
                        FontConverter converter = new FontConverter();
                        int size = (int)Math.Floor((double)dialog.Font.Size);
                        context.GlobalFont = new Font(dialog.Font.FontFamily, (float)size, dialog.Font.Style, GraphicsUnit.Point);
                        context.SetValue(StringTable.CachedText1137(), converter.ConvertToString(dialog.Font));
                        context.SetValue(StringTable.CachedText1279(), size.ToString());
                    } else {
                        context.GlobalFont = new Font(new FontFamily(StringTable.GetString11()), 14.25f, FontStyle.Regular, GraphicsUnit.Point);
                    }
                    List<Form> forms = new List<Form>(dockableForms);
                    foreach (Form form in forms) {
                        if (form is LayoutScreenForm) {
                            ((LayoutScreenForm)form).ReloadLayout();
                        }
                    }
                }
            } catch (ArgumentException ex) {
                string message = string.Format(StringTable.CachedText1288(), ex.Message);
                new MessageDialog(message, StringTable.GetString229()).ShowDialog();
            }
        }

        /// <summary>
        /// Passes the scale factor to every screen.
        /// </summary>
        public void ApplyScale(float scale) {
            foreach (Form x in dockableForms) {
                if (x is LayoutScreenForm) {
                    LayoutScreenForm screen = (LayoutScreenForm)x;
                    screen.ApplyScale(scale);
                }
            }
        }

        /// <summary>
        /// Scrolls one tab width left, never below 1: 301 becomes 151. The left button hides at 1,
        /// and the right button shows while the offset is below the last position. boundTotal
        /// counts every child of the panel at 150 px.
        /// </summary>
        public void ScrollBarLeft(TopBar bar) {
            try {
                scrollOffset -= 150;
                int boundTotal = titleBar.TabPanel.Controls.Count * 150;
                if (scrollOffset < 1) {
                    scrollOffset = 1;
                }
                titleBar.TabPanel.HorizontalScroll.Value = scrollOffset;
                titleBar.TabPanel.Update();
                if (!(scrollOffset > 1)) {
                    titleBar.ScrollLeftButton.Visible = false;
                }
                if (scrollOffset < boundTotal - titleBar.TabPanel.Size.Width + 1) {
                    titleBar.ScrollRightButton.Visible = true;
                }
            } catch (Exception) { }
        }

        /// <summary>
        /// Scrolls one tab width right, clamped to total width minus panel width plus 1. With 10
        /// tabs (1500 px) and a 900 px panel the limit is 601, so 551 would go to 701 and be held
        /// at 601, which hides the right button.
        /// </summary>
        public void ScrollBarRight(TopBar bar) {
            try {
                scrollOffset += 150;
                int boundTotal = titleBar.TabPanel.Controls.Count * 150;
                if (scrollOffset > boundTotal - titleBar.TabPanel.Size.Width + 1) {
                    scrollOffset = boundTotal - titleBar.TabPanel.Size.Width + 1;
                }
                titleBar.TabPanel.HorizontalScroll.Value = scrollOffset;
                titleBar.TabPanel.Update();
                if (scrollOffset > 1) {
                    titleBar.ScrollLeftButton.Visible = true;
                }
                if (!(scrollOffset < boundTotal - titleBar.TabPanel.Size.Width + 1)) {
                    titleBar.ScrollRightButton.Visible = false;
                }
            } catch (Exception) { }
        }

        /// <summary>
        /// Un-highlights the existing tabs and adds a highlighted tab after the rightmost one. It
        /// scrolls far enough that the new tab shows: 5 tabs (750 px) in a 600 px panel need an
        /// offset of at least 301. Finally, if the current screen has more forms than the limit
        /// parsed from the session (default 10), its earliest form in dockableForms is closed.
        /// </summary>
        public void AddTab(LayoutScreenForm formScreen) {
            int boundLocation = 0;
            int boundTotal = 0;
            foreach (Control x in titleBar.TabPanel.Controls) {
                if (x is WindowTab) {
                    int right = x.Location.X + x.Size.Width;
                    ((WindowTab)x).ApplyBackColor(Color.Transparent);
                    if (boundLocation < right) {
                        boundLocation = right;
                    }
                    boundTotal += 150;
                }
            }
            WindowTab hButton = new WindowTab(this, formScreen);
            hButton.ApplyBackColor(Color.FromArgb(184, 185, 189));
            hButton.Location = new Point(boundLocation, 0);
            titleBar.TabPanel.Controls.Add(hButton);
            if (scrollOffset < boundTotal + 150 - titleBar.TabPanel.Size.Width + 1) {
                scrollOffset = boundTotal + 150 - titleBar.TabPanel.Size.Width + 1;
            }
            titleBar.TabPanel.HorizontalScroll.Value = scrollOffset;
            titleBar.TabPanel.Update();
            if (scrollOffset > 1) {
                titleBar.ScrollLeftButton.Visible = true;
            }
            int maxCount = 10;
            try {
                maxCount = int.Parse(context.GetLayoutName(), CultureInfo.InvariantCulture);
            } catch (Exception) { }
            LayoutScreenForm oldest = null;
            int count = 0;
            foreach (Form x in dockableForms) {
                if (x is LayoutScreenForm) {
                    LayoutScreenForm y = (LayoutScreenForm)x;
                    if (y.ScreenNo == currentScreenNo) {
                        if (oldest == null) {
                            oldest = y;
                        }
                        count++;
                    }
                }
            }
            if (count > maxCount) {
                oldest.Close();
            }
        }

        /// <summary>
        /// Highlights only the tab of formScreen and shifts the offset so that tab is fully
        /// visible. A tab whose left edge is at -149 moves the offset by -150. The offset is
        /// clamped to [1, total width - panel width + 1], both arrow buttons are updated, and the
        /// form is activated.
        /// </summary>
        public void SelectTab(LayoutScreenForm formScreen) {
            int boundTotal = 0;
            WindowTab resultButton = null;
            foreach (Control x in titleBar.TabPanel.Controls) {
                if (x is WindowTab) {
                    WindowTab y = (WindowTab)x;
                    if (y.GetWindow() == formScreen) {
                        y.ApplyBackColor(Color.FromArgb(184, 185, 189));
                        resultButton = y;
                    } else {
                        y.ApplyBackColor(Color.Transparent);
                    }
                    boundTotal += 150;
                }
            }

            if (resultButton != null) {
                int labelLeft = resultButton.Location.X;
                int labelRight = labelLeft + 150;
                if (labelLeft < 1) {
                    scrollOffset += labelLeft - 1;
                }
                if (labelRight > titleBar.TabPanel.Size.Width + 1) {
                    scrollOffset += labelRight - titleBar.TabPanel.Size.Width - 1;
                }
                if (scrollOffset > boundTotal - titleBar.TabPanel.Size.Width + 1) {
                    scrollOffset = boundTotal - titleBar.TabPanel.Size.Width + 1;
                }
                if (scrollOffset < 1) {
                    scrollOffset = 1;
                }
                titleBar.TabPanel.HorizontalScroll.Value = scrollOffset;
                titleBar.TabPanel.Update();
                if (scrollOffset > 1) {
                    titleBar.ScrollLeftButton.Visible = true;
                } else {
                    titleBar.ScrollLeftButton.Visible = false;
                }
                if (!(scrollOffset < boundTotal - titleBar.TabPanel.Size.Width + 1)) {
                    titleBar.ScrollRightButton.Visible = false;
                } else {
                    titleBar.ScrollRightButton.Visible = true;
                }
            }
            formScreen.Activate();
        }

        /// <summary>
        /// Marks the dragged tab as selected, records the grab point for MoveTabDrag, and raises
        /// the tab above its siblings.
        /// </summary>
        public void BeginTabDrag(LayoutScreenForm formScreen, MouseEventArgs e) {
            foreach (Control x in titleBar.TabPanel.Controls) {
                if (x is WindowTab) {
                    WindowTab y = (WindowTab)x;
                    if (y.GetWindow() == formScreen) {
                        y.ApplyBackColor(Color.FromArgb(184, 185, 189));
                        y.SetGrabPoint(e.Location);
                        y.SetDragging(true);
                        y.BringToFront();
                    }
                }
            }
        }

        /// <summary>
        /// The new child index is the last other tab whose centre lies left of the dragged tab's
        /// centre. The strip is then re-laid in child order at 150 px steps through TargetLocation.
        /// dockableForms is reordered so the current screen's top-level screens follow the tab
        /// order, with all other forms kept after them in their old order.
        /// </summary>
        public void EndTabDrag(LayoutScreenForm formScreen, MouseEventArgs e) {
            WindowTab dragged = null;
            foreach (Control x in titleBar.TabPanel.Controls) {
                if (x is WindowTab && ((WindowTab)x).GetWindow() == formScreen) {
                    dragged = (WindowTab)x;
                    break;
                }
            }
            if (dragged == null) return;
            int draggedCenter = dragged.Left + dragged.Width / 2;
            int newIndex = 0;
            for (int i = 0; i < titleBar.TabPanel.Controls.Count; i++) {
                Control other = titleBar.TabPanel.Controls[i];
                if (other is WindowTab && other != dragged) {
                    int otherCenter = other.Left + other.Width / 2;
                    if (draggedCenter > otherCenter) newIndex = i;
                }
            }
            titleBar.TabPanel.Controls.SetChildIndex(dragged, newIndex);
            int boundLocation = 0;
            foreach (Control x in titleBar.TabPanel.Controls) {
                WindowTab tab = x as WindowTab;
                if (tab != null) {
                    tab.TargetLocation = new Point(boundLocation, 0);
                    boundLocation += 150;
                }
            }
            List<LayoutScreenForm> ordered = new List<LayoutScreenForm>();
            foreach (Control x in titleBar.TabPanel.Controls) {
                WindowTab tab = x as WindowTab;
                if (tab != null) {
                    LayoutScreenForm screen = tab.GetWindow();
                    if (screen != null && screen.ParentScreen == null && screen.ScreenNo == currentScreenNo) {
                        ordered.Add(screen);
                    }
                }
            }
            if (dockableForms != null && dockableForms.Count > 0 && ordered.Count > 0) {
                HashSet<Form> orderedSet = new HashSet<Form>(ordered.Cast<Form>());
                List<Form> reordered = new List<Form>(dockableForms.Count);
                reordered.AddRange(ordered);
                foreach (Form form in dockableForms) {
                    if (!orderedSet.Contains(form)) reordered.Add(form);
                }
                dockableForms.Clear();
                dockableForms.AddRange(reordered);
            }
        }

        /// <summary>
        /// Moves the dragged tab with the mouse, keeping the grab point under the cursor. The
        /// insertion index counts tabs whose 75 % mark is left of the dragged tab's right edge. For
        /// example, 150 px tabs at 0 and 150 with the right edge at 200 pass the first mark (112)
        /// but not the second (262), giving index 1. The other tabs are laid out with a gap at that
        /// index.
        /// </summary>
        public void MoveTabDrag(LayoutScreenForm selectedContent, MouseEventArgs e) {
            int totalButton = titleBar.TabPanel.Controls.Count;
            WindowTab[] selectedContentDisplayArray = new WindowTab[totalButton];
            WindowTab hButton = null;
            int ii = 0;
            foreach (Control x in titleBar.TabPanel.Controls) {
                WindowTab tab = x as WindowTab;
                if (tab != null) {
                    selectedContentDisplayArray[ii++] = tab;
                    if (tab.GetWindow() == selectedContent) hButton = tab;
                }
            }

            if (hButton == null) return;

            hButton.Left = e.X + hButton.Left - hButton.GetGrabPoint().X;

            // Find the order of new layout.
            double threshold = 0.75;
            int newPosition = 0;
            for (int i = 0; i < totalButton; i++) {
                WindowTab scButton = selectedContentDisplayArray[i];
                if (scButton == hButton) {
                    continue;
                }
                int anotherCenterW = scButton.Left + (int)(scButton.Width * threshold);
                if (hButton.Right > anotherCenterW)
                    newPosition = i + 1;
            }

            // Re-layout.
            int boundLocation = 0;
            for (int i = 0; i < totalButton; i++) {
                WindowTab scButton = selectedContentDisplayArray[i];
                if (scButton == hButton) {
                    continue;
                }
                if (i == newPosition)
                    boundLocation += hButton.Width;
                scButton.Location = new Point(boundLocation, 0);
                boundLocation += scButton.Width;
            }
        }

        /// <summary>
        /// Removes formScreen's tab and lays out the remaining tabs at 150 px steps, shifted by the
        /// current offset. The offset is then clamped and the arrow buttons updated; the right
        /// button is only ever hidden here.
        /// </summary>
        public void RemoveTab(LayoutScreenForm formScreen) {
            foreach (Control x in titleBar.TabPanel.Controls) {
                if (x is WindowTab) {
                    if (((WindowTab)x).GetWindow() == formScreen) {
                        titleBar.TabPanel.Controls.Remove(x);
                        break;
                    }
                }
            }
            int boundTotal = 0;
            int boundLocation = 1;
            foreach (Control x in titleBar.TabPanel.Controls) {
                if (x is WindowTab) {
                    if (!(((WindowTab)x).GetWindow() == formScreen)) {
                        ((WindowTab)x).Location = new Point(boundLocation - scrollOffset, 0);
                        boundLocation += 150;
                        boundTotal += 150;
                    }
                }
            }
            if (scrollOffset > boundTotal - titleBar.TabPanel.Size.Width + 1) {
                scrollOffset = boundTotal - titleBar.TabPanel.Size.Width + 1;
            }
            if (scrollOffset < 1) {
                scrollOffset = 1;
            }
            titleBar.TabPanel.HorizontalScroll.Value = scrollOffset;
            titleBar.TabPanel.Update();
            if (scrollOffset > 1) {
                titleBar.ScrollLeftButton.Visible = true;
            } else {
                titleBar.ScrollLeftButton.Visible = false;
            }
            if (!(scrollOffset < boundTotal - titleBar.TabPanel.Size.Width + 1)) {
                titleBar.ScrollRightButton.Visible = false;
            }
        }

        /// <summary>
        /// Removes and disposes formScreen's tab and re-lays the strip the same way as RemoveTab. A
        /// child screen (ParentScreen set) gets one more RemoveTab pass. For a top-level screen, if
        /// two or more tabs existed, a new tab is selected: the remaining highlighted tab, else the
        /// left neighbour, else the tab now at the closed index, else the first tab.
        /// </summary>
        public void CloseTab(LayoutScreenForm selectedContent) {
            int indexCurrentTitle = -1;
            List<WindowTab> selectedContentDisplayArray = new List<WindowTab>();
            foreach (Control x in titleBar.TabPanel.Controls) {
                WindowTab tab = x as WindowTab;
                if (tab != null) {
                    selectedContentDisplayArray.Add(tab);
                }
            }
            for (int i = 0; i < selectedContentDisplayArray.Count; i++) {
                WindowTab scButton = selectedContentDisplayArray[i];
                if (scButton.GetWindow() == selectedContent) {
                    indexCurrentTitle = i;
                    titleBar.TabPanel.Controls.Remove(scButton);
                    scButton.Dispose();
                    break;
                }
            }
            int boundTotal = 0;
            int boundLocation1 = 1;
            foreach (Control x in titleBar.TabPanel.Controls) {
                if (x is WindowTab) {
                    if (!(((WindowTab)x).GetWindow() == selectedContent)) {
                        ((WindowTab)x).Location = new Point(boundLocation1 - scrollOffset, 0);
                        boundLocation1 += 150;
                        boundTotal += 150;
                    }
                }
            }
            if (scrollOffset > boundTotal - titleBar.TabPanel.Size.Width + 1) {
                scrollOffset = boundTotal - titleBar.TabPanel.Size.Width + 1;
            }
            if (scrollOffset < 1) {
                scrollOffset = 1;
            }
            titleBar.TabPanel.HorizontalScroll.Value = scrollOffset;
            titleBar.TabPanel.Update();
            if (scrollOffset > 1) {
                titleBar.ScrollLeftButton.Visible = true;
            } else {
                titleBar.ScrollLeftButton.Visible = false;
            }
            if (!(scrollOffset < boundTotal - titleBar.TabPanel.Size.Width + 1)) {
                titleBar.ScrollRightButton.Visible = false;
            }

            if (selectedContent.ParentScreen != null) {
                RemoveTab(selectedContent);
            } else {
                WindowTab topMostScreen = null;
                foreach (Control x in titleBar.TabPanel.Controls) {
                    WindowTab z = x as WindowTab;
                    // The highlighted tab is found by comparing BackColor with the selection
                    // colour that AddTab and SelectTab set.
                    if (z != null && z.BackColor == Color.FromArgb(184, 185, 189)) {
                        topMostScreen = z;
                        break;
                    }
                }

                int totalButtonMines1 = selectedContentDisplayArray.Count - 1;
                if (totalButtonMines1 < 1) {
                    return;
                }

                if (topMostScreen != null && selectedContent != topMostScreen.GetWindow()) {
                    SelectTab(topMostScreen.GetWindow());
                } else {
                    if (indexCurrentTitle != -1) {
                        int leftNeighborIndex = indexCurrentTitle - 1;
                        WindowTab leftNeighbor;
                        if (leftNeighborIndex >= 0 && (leftNeighbor = titleBar.TabPanel.Controls[leftNeighborIndex] as WindowTab) != null) {
                            SelectTab(leftNeighbor.GetWindow());
                            return;
                        }
                        WindowTab rightNeighbor;
                        if (indexCurrentTitle < titleBar.TabPanel.Controls.Count && (rightNeighbor = titleBar.TabPanel.Controls[indexCurrentTitle] as WindowTab) != null) {
                            SelectTab(rightNeighbor.GetWindow());
                            return;
                        }
                    }

                    if (titleBar.TabPanel.Controls.Count > 0) {
                        foreach (Control x in titleBar.TabPanel.Controls) {
                            WindowTab sb = x as WindowTab;
                            if (sb != null) {
                                SelectTab(sb.GetWindow());
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recreates the strip from dockableForms for the current screen only, with the offset back
        /// at 1. The last matching form is selected.
        /// </summary>
        public void RebuildTabBar() {
            scrollOffset = 1;
            titleBar.TabPanel.HorizontalScroll.Value = scrollOffset;
            titleBar.TabPanel.Update();
            titleBar.TabPanel.Controls.Clear();
            int boundLocation = 1;
            LayoutScreenForm hForm = null;
            foreach (Form x in dockableForms) {
                if (x is LayoutScreenForm) {
                    LayoutScreenForm y = (LayoutScreenForm)x;
                    if (y.ScreenNo == currentScreenNo) {
                        WindowTab hButton = new WindowTab(this, y);
                        hButton.Location = new Point(boundLocation, 0);
                        boundLocation += 150;
                        titleBar.TabPanel.Controls.Add(hButton);
                        hForm = y;
                    }
                }
            }
            if (hForm != null) {
                SelectTab(hForm);
            }
        }

        /// <summary>
        /// Looks the name up as a token and does nothing if none is found. Otherwise it follows the
        /// same launch, reuse-or-create and maximize steps as ShowScreen.
        /// </summary>
        public void OpenByName(TopBar bar, string name) {
            string symbol = context.FindTokenByName(name);
            if (symbol != null) {
                if (symbol.StartsWith(StringTable.GetString61())) {
                    Process.Start(symbol);
                } else {
                    LayoutScreenForm dc = (LayoutScreenForm)context.FindOpenForm(symbol);
                    if (dc == null) {
                        dc = new LayoutScreenForm((AppContext)context, symbol);
                        dc.ScreenNo = currentScreenNo;
                        dc.MdiParent = this;
                        dc.formMain = this;
                        dockableForms.Add(dc);
                        dc.Show();
                        context.RegisterFormByKey(symbol, dc);
                        context.TrackOpenForm(symbol, dc);
                    } else {
                        if (!(currentScreenNo == dc.ScreenNo)) {
                            dc.Visible = true;
                            CloseTab(dc);
                            AddTab(dc);
                        }
                        dc.ScreenNo = currentScreenNo;
                        if (dc.WindowState == FormWindowState.Minimized) {
                            dc.WindowState = FormWindowState.Normal;
                        }
                        dc.BringToFront();
                    }
                    if (screenCount[currentScreenNo]) {
                        dc.Maximize();
                    }
                }
            }
        }

        /// <summary>
        /// Adds every screen to, or removes every screen from, its push list.
        /// </summary>
        public void SetAllWindowsVisible(bool visible) {
            foreach (Form x in dockableForms) {
                if (x is LayoutScreenForm) {
                    LayoutScreenForm screen = (LayoutScreenForm)x;
                    if (visible) {
                        screen.AddToPushScreens();
                    } else {
                        screen.RemoveFromPushScreens();
                    }
                }
            }
        }

        /// <summary>
        /// Walks every control of every form. Password-flagged InternalTextBox fields show plain
        /// text ('\0') when visible is true and '*' otherwise.
        /// </summary>
        public void SetAllWindowsPassword(bool visible) {
            foreach (Form x in dockableForms) {
                SetPasswordVisible(x, visible);
            }
        }

        private void SetPasswordVisible(Control parent, bool visible) {
            foreach (Control c in parent.Controls) {
                if (c is TextBox) {
                    if (c is InternalTextBox) {
                        InternalTextBox itb = (InternalTextBox)c;
                        if (itb.getParent().password) {
                            if (visible) {
                                itb.PasswordChar = '\0';
                            } else {
                                itb.PasswordChar = '*';
                            }
                        }
                    }
                }
                SetPasswordVisible(c, visible);
            }
        }

        /// <summary>
        /// Rebuilds the strip and keeps at most countMin forms per screen (default 10 if t does not
        /// parse). The earliest forms in dockableForms are closed: screen 0 with 12 forms and
        /// countMin 10 loses its first two. ScreenNo must be 0 to 9 for the arrays, and the loop
        /// runs over a copy because Close may change the list.
        /// </summary>
        public void RebuildTabs(string t) {
            int countMin = 10;
            try {
                countMin = int.Parse(t, CultureInfo.InvariantCulture);
            } catch (Exception) { }
            scrollOffset = 1;
            titleBar.TabPanel.HorizontalScroll.Value = scrollOffset;
            titleBar.TabPanel.Update();
            titleBar.TabPanel.Controls.Clear();
            int boundLocation = 1;
            LayoutScreenForm fs = null;
            int[] counterArray = new int[10];
            int[] totalArray = new int[10];
            foreach (Form x in dockableForms) {
                if (x is LayoutScreenForm) {
                    LayoutScreenForm y = (LayoutScreenForm)x;
                    totalArray[y.ScreenNo]++;
                }
            }
            foreach (Form x in dockableForms.ToArray()) {
                if (x is LayoutScreenForm) {
                    LayoutScreenForm y = (LayoutScreenForm)x;
                    if (!(counterArray[y.ScreenNo] < totalArray[y.ScreenNo] - countMin)) {
                        if (y.ScreenNo == currentScreenNo) {
                            WindowTab hButton = new WindowTab(this, y);
                            hButton.Location = new Point(boundLocation, 0);
                            boundLocation += 150;
                            titleBar.TabPanel.Controls.Add(hButton);
                            fs = y;
                        }
                    } else {
                        y.Close();
                    }
                    counterArray[y.ScreenNo]++;
                }
            }

            if (fs != null) {
                SelectTab(fs);
            }
        }

        /// <summary>
        /// Shows the rate-limit message at most once per 500 ms. The stamp is taken after the modal
        /// dialog closes, so the gap counts from dismissal.
        /// </summary>
        public void ShowRateLimitDialog() {
            if (!isAppLogout) {
                long now = AttributeReader.CurrentMillis();
                if (lastRateLimitTime + 500L > now) {
                    return;
                }
                MessageDialog dialog = new MessageDialog(StringTable.CachedText961(), StringTable.GetString229());
                dialog.ShowDialog();
                lastRateLimitTime = AttributeReader.CurrentMillis();
            }
        }

        /// <summary>
        /// Same 500 ms throttle, tracked per message text. Different texts do not delay each other.
        /// </summary>
        public void ShowThrottledMessage(string message) {
            long now = AttributeReader.CurrentMillis();
            long last = 0L;
            if (lastMessageTimes.ContainsKey(message)) {
                last = lastMessageTimes[message];
            }
            if (!(last + 500L > now)) {
                MessageDialog dialog = new MessageDialog(message, StringTable.GetString229());
                dialog.ShowDialog();
                lastMessageTimes[message] = AttributeReader.CurrentMillis();
            }
        }

        public void ShowInfoDialog(string message) {
            MessageDialog dialog = new MessageDialog(message, StringTable.GetString221());
            dialog.ShowDialog();
        }

        public void SetTopBarText(string text) {
            titleBar.SetText(text);
        }

        public void OnStatus(SocketClient client, string status) {
        }

        /// <summary>
        /// Applies theme t to the session only when x is true.
        /// </summary>
        public void ReloadScreen(TopBar bar, string t, bool x) {
            if (x) {
                context.ApplyTheme(t);
            }
        }

        /// <summary>
        /// Ignores counts of zero or less.
        /// </summary>
        public void SetMaxCount(TopBar bar, string key, int count) {
            if (count > 0) {
                context.RegisterMaxCount(key, count);
            }
        }

        private void ShowAlertMessage(JsonMessage message) {
            JObject o = message.GetJson();
            JObject body = (JObject)o[StringTable.StringAt639()];
            string text = (string)body[StringTable.CachedText1289()];
            ShowAlert(text);
        }

        /// <summary>
        /// Reads alert settings from a JSON preference. If alerts are enabled, the mode picks
        /// dialog only, popup and dialog, or popup only. A missing or malformed preference throws
        /// inside the try, and nothing is shown.
        /// </summary>
        private void ShowAlert(string text) {
            try {
                JObject settings = JObject.Parse((string)((Preferences)context).GetValue(StringTable.CachedText1290()));
                bool enabled = (bool)settings[StringTable.CachedText1291()];
                if (enabled) {
                    bool showPopup = false;
                    bool showDialog = false;
                    string mode = (string)settings[StringTable.CachedText1292()];
                    if (StringTable.CachedText1293().Equals(mode)) {
                        showDialog = true;
                    } else if (StringTable.CachedText1294().Equals(mode)) {
                        showPopup = true;
                        showDialog = true;
                    } else if (StringTable.CachedText1295().Equals(mode)) {
                        showPopup = true;
                    }
                    if (showPopup) {
                        ServerCall popup = new ServerCall(StringTable.GetString25(), text, 120, PopupAnimator.AnimationMethod.Slide, PopupAnimator.AnimationDirection.Left);
                        popup.Popup();
                    }
                    if (showDialog) {
                        MessageDialog dialog = new MessageDialog(text, StringTable.GetString229());
                        dialog.ShowDialog();
                    }
                }
            } catch (Exception) { }
        }

        /// <summary>
        /// Alerts only for status 2, 5 or 6. For status 2, zero matched uses the alertOpen switch
        /// and a positive matched uses alertMatched. Status 6 uses alertCancelled and status 5 uses
        /// alertRejected. In each test, | binds tighter than &amp;&amp;, so either the branch's own
        /// switch or alertAll enables it. Only the first true branch builds its text and calls
        /// ShowAlert.
        /// </summary>
        private void ShowOrderAlert(JsonMessage message) {
            try {
                JObject settings = JObject.Parse((string)((Preferences)context).GetValue(StringTable.CachedText1290()));
                bool alertAll = (bool)settings[StringTable.CachedText1296()];
                bool alertOpen = (bool)settings[StringTable.CachedText1297()];
                bool alertMatched = (bool)settings[StringTable.CachedText1298()];
                bool alertCancelled = (bool)settings[StringTable.CachedText1299()];
                bool alertRejected = (bool)settings[StringTable.CachedText1300()];
                JObject o = message.GetJson();
                JObject body = (JObject)o[StringTable.StringAt639()];
                int status = (int)body[StringTable.CachedText1301()];
                int matched = (int)body[StringTable.CachedText1302()];
                bool relevant = status == 2 || status == 5 || status == 6;
                if (relevant) {
                    if (alertOpen | alertAll && status == 2 && matched == 0) {
                        string text = string.Concat(new object[] { StringTable.CachedText1303(), body[StringTable.StringAt606()], StringTable.GetString59(), body[StringTable.CachedText1229()], StringTable.GetString443(), body[StringTable.CachedText1304()], StringTable.CachedText1305(), ((int)body[StringTable.CachedText1306()]).ToString(StringTable.StringAt446(), CultureInfo.InvariantCulture), StringTable.CachedText1307(), ((int)body[StringTable.CachedText1308()]).ToString(StringTable.StringAt446(), CultureInfo.InvariantCulture) });
                        ShowAlert(text);
                    } else if (alertMatched | alertAll && status == 2 && matched > 0) {
                        string text = string.Concat(new object[] { StringTable.CachedText1309(), body[StringTable.StringAt606()], StringTable.GetString59(), body[StringTable.CachedText1229()], StringTable.GetString443(), body[StringTable.CachedText1304()], StringTable.CachedText1305(), ((int)body[StringTable.CachedText1306()]).ToString(StringTable.StringAt446(), CultureInfo.InvariantCulture), StringTable.CachedText1307(), ((int)body[StringTable.CachedText1308()]).ToString(StringTable.StringAt446(), CultureInfo.InvariantCulture), StringTable.CachedText1307(), ((int)body[StringTable.CachedText1308()]).ToString(StringTable.StringAt446(), CultureInfo.InvariantCulture), StringTable.CachedText1310(), ((int)body[StringTable.CachedText1302()]).ToString(StringTable.StringAt446(), CultureInfo.InvariantCulture) });
                        ShowAlert(text);
                    } else if (alertCancelled | alertAll && status == 6) {
                        string text = string.Concat(new object[] { StringTable.CachedText1311(), body[StringTable.StringAt606()], StringTable.GetString59(), body[StringTable.CachedText1229()], StringTable.GetString443(), body[StringTable.CachedText1304()], StringTable.CachedText1305(), ((int)body[StringTable.CachedText1306()]).ToString(StringTable.StringAt446(), CultureInfo.InvariantCulture), StringTable.CachedText1307(), ((int)body[StringTable.CachedText1312()]).ToString(StringTable.StringAt446(), CultureInfo.InvariantCulture) });
                        ShowAlert(text);
                    } else if (alertRejected | alertAll && status == 5) {
                        string text = string.Concat(new object[] { StringTable.CachedText1313(), body[StringTable.StringAt606()], StringTable.GetString59(), body[StringTable.CachedText1229()], StringTable.GetString443(), body[StringTable.CachedText1304()], StringTable.CachedText1305(), ((int)body[StringTable.CachedText1306()]).ToString(StringTable.StringAt446(), CultureInfo.InvariantCulture), StringTable.CachedText1307(), ((int)body[StringTable.CachedText1312()]).ToString(StringTable.StringAt446(), CultureInfo.InvariantCulture) });
                        ShowAlert(text);
                    }
                }
            } catch (Exception) { }
        }

        /// <summary>
        /// If the body's action flag is present and true, title, text, action code and link come
        /// from the body. Otherwise the title is fixed, the text comes from another field, the
        /// action is 0, and the link is a StringTable value. The body's id goes into Tag for
        /// OnPopupClosed.
        /// </summary>
        private void ShowPopup(JsonMessage message) {
            try {
                JObject o = message.GetJson();
                JObject body = (JObject)o[StringTable.StringAt639()];
                bool hasAction = body.ContainsKey(StringTable.CachedText1314()) ? (bool)body[StringTable.CachedText1314()] : false;
                string title = hasAction ? (string)body[StringTable.GetString200()] : StringTable.CachedText1315();
                string text = hasAction ? (string)body[StringTable.CachedText1038()] : (string)body[StringTable.GetString200()];
                int action = hasAction ? (int)body[StringTable.CachedText1316()] : 0;
                string link = hasAction ? (string)body[StringTable.CachedText1033()] : StringTable.GetString3();
                ServerCall popup = new ServerCall(title, text, action, link, 120, PopupAnimator.AnimationMethod.Slide, PopupAnimator.AnimationDirection.Left);
                popup.Tag = body[StringTable.GetString351()];
                popup.Listener = this;
                popup.Popup();
            } catch (Exception) { }
        }

        /// <summary>
        /// Action 0 records the popup's Tag in a preference object of seen ids and opens a screen
        /// named from the tag. Action 1 opens the link as a shared screen. Any other action starts
        /// the link only when IsWebLink accepts it.
        /// </summary>
        public void OnPopupClosed(ServerCall popup) {
            int action = popup.GetAction();
            if (action == 0) {
                JObject seen = (JObject)((Preferences)context).GetValue(StringTable.CachedText1036());
                if (seen == null) {
                    seen = new JObject();
                }
                seen[string.Concat(popup.Tag)] = StringTable.StringAt602();
                context.SetValue(StringTable.CachedText1036(), seen);
                LayoutScreenForm dc = new LayoutScreenForm((AppContext)context, string.Concat(StringTable.CachedText1317(), popup.Tag));
                dc.StartPosition = FormStartPosition.CenterScreen;
                dc.ScreenNo = currentScreenNo;
                dc.MdiParent = this;
                dc.formMain = this;
                dockableForms.Add(dc);
                dc.Show();
            } else if (action == 1) {
                LayoutScreenForm.ShowSharedScreen(popup.GetLink(), true, true, true);
            } else {
                string link = popup.GetLink();
                if (IsWebLink(link)) {
                    Process.Start(link);
                }
            }
        }

        private static bool IsWebLink(string link) {
            Uri uri;
            return Uri.TryCreate(link, UriKind.Absolute, out uri)
                    && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        public TerminalSession GetSession() {
            return context;
        }

        public void OpenNewWindow(TopBar bar) {
            LayoutScreenForm dc = new LayoutScreenForm((AppContext)context, StringTable.CachedText1200());
            dc.ScreenNo = currentScreenNo;
            dc.MdiParent = this;
            dc.formMain = this;
            dockableForms.Add(dc);
            dc.Show();
            if (screenCount[currentScreenNo]) {
                dc.Maximize();
            }
        }

        public void ActionRequested(BottomBar bar, string symbol) {
            ShowScreen(symbol);
        }

        /// <summary>
        /// Adds WS_MINIMIZEBOX (0x20000) to the window style and CS_DBLCLKS (0x8) to the class
        /// style. The borderless window keeps minimize support and receives the double-click
        /// messages WndProc handles.
        /// </summary>
        protected override CreateParams CreateParams {
            get {
                CreateParams cp = base.CreateParams;
                cp.Style |= 0x20000;
                cp.ClassStyle |= 0x8;
                return cp;
            }
        }

        /// <summary>
        /// Turns keyboard-accelerator underlines on, then hooks clicks on the MDI client so that
        /// clicking the workspace dismisses the loading overlay.
        /// </summary>
        private void OnMainLoad(object sender, EventArgs e) {
            UIntPtr wParam = (UIntPtr)(UISF_HIDEACCEL << 16 | UIS_CLEAR);
            SendMessage(this.Handle, WM_UPDATEUISTATE, wParam, IntPtr.Zero);
            foreach (Control control in this.Controls) {
                if (control is MdiClient) {
                    mdiClient = control;
                    mdiClient.MouseClick += OnMdiClientClick;
                    break;
                }
            }
        }

        /// <summary>
        /// Client width and height minus the form padding, which is the MDI area between the title
        /// and bottom bars.
        /// </summary>
        public int GetClientWidth() {
            return ClientSize.Width - this.Padding.Left - this.Padding.Right;
        }

        public int GetClientHeight() {
            return ClientSize.Height - this.Padding.Top - this.Padding.Bottom;
        }

        /// <summary>
        /// Re-runs RestoreLayout, which reopens saved and startup screens.
        /// </summary>
        public void RefreshSession() {
            RestoreLayout();
        }

        private void OnTopBarLoad(object sender, EventArgs e) {
        }

        /// <summary>
        /// Windows Forms timers tick on the UI thread, so ProcessOutbound and DispatchOne run there
        /// and their Invoke calls execute at once.
        /// </summary>
        private void OnInboundTimerTick(object sender, EventArgs e) {
            ProcessOutbound();
        }

        private void OnDispatchTimerTick(object sender, EventArgs e) {
            DispatchOne();
        }

        /// <summary>
        /// The finalize timer keeps the default 100 ms interval and calls GC.SuppressFinalize on
        /// this form on every tick.
        /// </summary>
        private void OnFinalizeTimerTick(object sender, EventArgs e) {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Shows a topmost loading overlay the size of the form and sends the form back behind it.
        /// OnMdiClientClick dismisses the overlay.
        /// </summary>
        private void OnMainShown(object sender, EventArgs e) {
            try {
                loadingForm = new BrareRa.FormGif();
                loadingForm.context = context;
                loadingForm.Size = new Size(this.Width, this.Height);
                loadingForm.Dock = DockStyle.Fill;
                loadingForm.Location = Location;
                loadingForm.TopMost = true;
                this.SendToBack();
                loadingForm.Show();
            } catch (Exception) { }
        }

        /// <summary>
        /// Requests the notice status. HandleMessage applies the response through ApplyNotices.
        /// </summary>
        private void RequestNotices() {
            JsonMessage t = context.BuildRequestPayload(StringTable.CachedText1243(), false);
            t.SetHandler(this);
            context.GetSocket().Post(t);
        }

        private void ApplyNotices(JsonMessage message) {
            JObject o = message.GetJson();
            JObject body = (JObject)o[StringTable.StringAt639()];
            UpdateNoticeButtons(body);
        }

        /// <summary>
        /// Start and end times are digit strings padded to six places. The last four digits give
        /// minutes and seconds, and everything before them gives hours: "93000" becomes "093000",
        /// which is 9, 30, 0. If either time is missing, the raw values are joined as they are. The
        /// result joins title, message, start and end with separators.
        /// </summary>
        private string FormatNotice(JToken notice, string title) {
            string message = notice[StringTable.GetString48()]?.ToString();
            string startTime = notice[StringTable.CachedText983()]?.ToString();
            string endTime = notice[StringTable.CachedText987()]?.ToString();
            if (startTime != null && endTime != null) {
                string paddedStart = startTime.PadLeft(6, '0');
                int startHour = int.Parse(paddedStart.Substring(0, paddedStart.Length - 4));
                int startMinute = int.Parse(paddedStart.Substring(paddedStart.Length - 4, 2));
                int startSecond = int.Parse(paddedStart.Substring(paddedStart.Length - 2, 2));
                string formattedStart = string.Format(StringTable.CachedText1318(), startHour, startMinute, startSecond);
                string paddedEnd = endTime.PadLeft(6, '0');
                int endHour = int.Parse(paddedEnd.Substring(0, paddedEnd.Length - 4));
                int endMinute = int.Parse(paddedEnd.Substring(paddedEnd.Length - 4, 2));
                int endSecond = int.Parse(paddedEnd.Substring(paddedEnd.Length - 2, 2));
                string formattedEnd = string.Format(StringTable.CachedText1318(), endHour, endMinute, endSecond);
                startTime = formattedStart;
                endTime = formattedEnd;
            }
            return string.Concat(new string[] { title, StringTable.GetString88(), message, StringTable.GetString88(), startTime, StringTable.CachedText1126(), endTime });
        }

        /// <summary>
        /// Updates both notice buttons from the startup response. A missing status falls back to a
        /// StringTable value, and an empty status hides the button. A changed status sets the text
        /// and a colour: LimeGreen by default, then the first matching substring picks Yellow,
        /// SandyBrown or Red. The click handler is added only once and shows the message text built
        /// at that time.
        /// </summary>
        private void UpdateNoticeButtons(JObject body) {
            string openStatus = body[StringTable.CachedText1319()]?[StringTable.CachedText1301()]?.ToString() ?? StringTable.CachedText1320();
            if (string.IsNullOrEmpty(openStatus)) {
                titleBar.PatchButtonOpenVisible = false;
            } else if (lastOpenNotice != openStatus) {
                lastOpenNotice = openStatus;
                titleBar.PatchButtonOpenText = string.Concat(StringTable.CachedText1321(), openStatus);
                Color openColor = Color.LimeGreen;
                if (openStatus.Contains(StringTable.CachedText1322())) {
                    openColor = Color.Yellow;
                } else if (openStatus.Contains(StringTable.CachedText1323())) {
                    openColor = Color.SandyBrown;
                } else if (openStatus.Contains(StringTable.CachedText1324())) {
                    openColor = Color.Red;
                }
                titleBar.SetOpenButton(string.Concat(StringTable.CachedText1321(), openStatus), openColor);
                string openMessage = FormatNotice(body[StringTable.CachedText1319()], body[StringTable.CachedText1319()]?[StringTable.CachedText1301()]?.ToString());
                if (!openClickAttached) {
                    openClickAttached = true;
                    titleBar.AddOpenClick((sender, e) => ShowOpenNotice(sender, e, openMessage));
                }
            }
            string orderStatus = body[StringTable.CachedText1325()]?[StringTable.CachedText1301()]?.ToString() ?? StringTable.CachedText1320();
            if (string.IsNullOrEmpty(orderStatus)) {
                titleBar.PatchButtonOrderVisible = false;
            } else if (lastOrderNotice != orderStatus) {
                lastOrderNotice = orderStatus;
                titleBar.PatchButtonOrderText = string.Concat(StringTable.CachedText1326(), orderStatus);
                Color orderColor = Color.LimeGreen;
                if (orderStatus.Contains(StringTable.CachedText1327()) || orderStatus.Contains(StringTable.CachedText1322())) {
                    orderColor = Color.Yellow;
                } else if (orderStatus.Contains(StringTable.CachedText1328())) {
                    orderColor = Color.SandyBrown;
                } else if (orderStatus.Contains(StringTable.CachedText1324())) {
                    orderColor = Color.Red;
                }
                titleBar.SetOrderButton(string.Concat(StringTable.CachedText1326(), orderStatus), orderColor);
                string orderMessage = FormatNotice(body[StringTable.CachedText1325()], body[StringTable.CachedText1325()]?[StringTable.CachedText1301()]?.ToString());
                if (!orderClickAttached) {
                    orderClickAttached = true;
                    titleBar.AddOrderClick((sender, e) => ShowOrderNotice(sender, e, orderMessage));
                }
            }
        }

        /// <summary>
        /// Updates one button from a pushed notice; kind chooses which one. On each status change
        /// the button is reset and a new click handler with the new message is added. The order
        /// branch also clears the earlier click handlers first.
        /// </summary>
        private void UpdateNoticeButton(JObject body) {
            string kind = body[StringTable.CachedText1329()]?.ToString() ?? StringTable.CachedText1320();
            if (kind.Contains(StringTable.CachedText1319())) {
                string status = body[StringTable.CachedText1301()].ToString();
                if (string.IsNullOrEmpty(status)) {
                    titleBar.PatchButtonOpenVisible = false;
                } else if (lastOpenNotice != status) {
                    lastOpenNotice = status;
                    titleBar.PatchButtonOpenText = string.Concat(StringTable.CachedText1321(), status);
                    Color openColor = Color.LimeGreen;
                    if (status.Contains(StringTable.CachedText1322())) {
                        openColor = Color.Yellow;
                    } else if (status.Contains(StringTable.CachedText1323())) {
                        openColor = Color.SandyBrown;
                    } else if (status.Contains(StringTable.CachedText1324())) {
                        openColor = Color.Red;
                    }
                    titleBar.ResetOpenButton();
                    titleBar.SetOpenButton(string.Concat(StringTable.CachedText1321(), status), openColor);
                    string openMessage = FormatNotice(body, body[StringTable.CachedText1301()]?.ToString());
                    openClickAttached = true;
                    titleBar.AddOpenClick((sender, e) => ShowOpenNotice(sender, e, openMessage));
                }
            } else if (kind.Contains(StringTable.CachedText1325())) {
                string status = body[StringTable.CachedText1301()].ToString();
                if (string.IsNullOrEmpty(status)) {
                    titleBar.PatchButtonOrderVisible = false;
                } else if (lastOrderNotice != status) {
                    lastOrderNotice = status;
                    titleBar.PatchButtonOrderText = string.Concat(StringTable.CachedText1326(), status);
                    Color orderColor = Color.LimeGreen;
                    if (status.Contains(StringTable.CachedText1327()) || status.Contains(StringTable.CachedText1322())) {
                        orderColor = Color.Yellow;
                    } else if (status.Contains(StringTable.CachedText1328())) {
                        orderColor = Color.SandyBrown;
                    } else if (status.Contains(StringTable.CachedText1324())) {
                        orderColor = Color.Red;
                    }
                    titleBar.ResetOrderButton();
                    titleBar.ClearOrderClick();
                    string orderMessage = FormatNotice(body, body[StringTable.GetString48()].ToString());
                    titleBar.SetOrderButton(string.Concat(StringTable.CachedText1326(), status), orderColor);
                    orderClickAttached = true;
                    titleBar.AddOrderClick((sender, e) => ShowOrderNotice(sender, e, orderMessage));
                }
            }
        }

        /// <summary>
        /// Shows the notice text in a message box. ShowOrderNotice does the same for the order
        /// button, with its own caption.
        /// </summary>
        private void ShowOpenNotice(object sender, EventArgs e, string message) {
            MessageBox.Show(message, StringTable.CachedText1330(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        private void ShowOrderNotice(object sender, EventArgs e, string message) {
            MessageBox.Show(message, StringTable.CachedText1331(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Dismisses the loading overlay if it still exists.
        /// </summary>
        private void OnMdiClientClick(object sender, MouseEventArgs e) {
            if (loadingForm != null && !loadingForm.IsDisposed) {
                loadingForm.Dismiss();
            }
        }

        /// <summary>
        /// Disposes the designer components (the timers, notify icon and menu) and the two
        /// background brushes before the base form.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            if (disposing && backgroundGradientBrush2 != null) {
                backgroundGradientBrush2.Dispose();
            }
            if (disposing && backgroundGradientBrush1 != null) {
                backgroundGradientBrush1.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls: three UI timers (inbound every 2 ms, dispatch every 3 ms, finalize
        /// at the default), a 1276 × 30 bottom bar and a 1276 × 113 title bar. The form is a
        /// borderless MDI container with a 1280 × 600 minimum. Its padding of 115 at the top and 30
        /// at the bottom keeps MDI children between the two bars.
        /// </summary>
        private void InitializeComponent() {
            this.components = new Container();
            this.notifyIcon = new NotifyIcon(this.components);
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new ToolStripMenuItem();
            this.toolStripMenuItem2 = new ToolStripMenuItem();
            this.bottomBar = new BottomBar();
            this.titleBar = new TopBar();
            System.Windows.Forms.Timer inboundTimer = new System.Windows.Forms.Timer(this.components);
            System.Windows.Forms.Timer dispatchTimer = new System.Windows.Forms.Timer(this.components);
            System.Windows.Forms.Timer finalizeTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // inboundTimer
            // 
            inboundTimer.Enabled = true;
            inboundTimer.Interval = 2;
            inboundTimer.Tick += new EventHandler(this.OnInboundTimerTick);
            // 
            // dispatchTimer
            // 
            dispatchTimer.Enabled = true;
            dispatchTimer.Interval = 3;
            dispatchTimer.Tick += new EventHandler(this.OnDispatchTimerTick);
            // 
            // finalizeTimer
            // 
            finalizeTimer.Enabled = true;
            finalizeTimer.Tick += new EventHandler(this.OnFinalizeTimerTick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Name = StringTable.CachedText1332();
            this.contextMenuStrip1.Size = new System.Drawing.Size(61, 4);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = StringTable.CachedText1333();
            this.toolStripMenuItem1.Size = new System.Drawing.Size(32, 19);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = StringTable.CachedText1334();
            this.toolStripMenuItem2.Size = new System.Drawing.Size(32, 19);
            // 
            // bottomBar
            // 
            this.bottomBar.ActionDelegate = null;
            this.bottomBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.bottomBar.BackColor = System.Drawing.Color.FromArgb(55, 58, 64);
            this.bottomBar.Location = new System.Drawing.Point(2, 568);
            this.bottomBar.Margin = new Padding(3, 4, 3, 4);
            this.bottomBar.Name = StringTable.CachedText1335();
            this.bottomBar.Size = new System.Drawing.Size(1276, 30);
            this.bottomBar.TabIndex = 3;
            // 
            // titleBar
            // 
            this.titleBar.ActionDelegate = null;
            this.titleBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.titleBar.BackColor = System.Drawing.Color.Black;
            this.titleBar.Location = new System.Drawing.Point(2, 3);
            this.titleBar.Margin = new Padding(0);
            this.titleBar.Name = StringTable.CachedText1336();
            this.titleBar.PatchButtonOpenText = StringTable.StringAt694();
            this.titleBar.PatchButtonOpenVisible = true;
            this.titleBar.PatchButtonOrderText = StringTable.StringAt694();
            this.titleBar.PatchButtonOrderVisible = true;
            this.titleBar.Size = new System.Drawing.Size(1276, 113);
            this.titleBar.TabIndex = 1;
            this.titleBar.VersionText = StringTable.GetString20();
            this.titleBar.Load += new EventHandler(this.OnTopBarLoad);
            // 
            // MainForm
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(44, 44, 44);
            this.ClientSize = new System.Drawing.Size(1280, 600);
            this.Controls.Add(this.bottomBar);
            this.Controls.Add(this.titleBar);
            this.DoubleBuffered = true;
            this.FormBorderStyle = FormBorderStyle.None;
            this.IsMdiContainer = true;
            this.MinimumSize = new System.Drawing.Size(1280, 600);
            this.Name = StringTable.CachedText1337();
            this.Padding = new Padding(2, 115, 2, 30);
            this.StartPosition = FormStartPosition.Manual;
            this.Text = StringTable.CachedText1016();
            this.Load += new EventHandler(this.OnMainLoad);
            this.Shown += new EventHandler(this.OnMainShown);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Collects the subscription rows for one request key so ChannelGroup.Send can post them
        /// together. Subscribe, Unsubscribe and Resubscribe create one group for each text before
        /// the first dot.
        /// </summary>
        private class ChannelGroup {
            private readonly MainForm owner;
            private string requestKey;
            private readonly List<JObject> rows;

            public ChannelGroup(MainForm owner) {
                rows = new List<JObject>();
                this.owner = owner;
            }

            /// <summary>
            /// Maps the key's segments after the first onto the keyFields names in order: "R.A.B"
            /// with keyFields[R] = [f1, f2] becomes {f1: "A", f2: "B"}. Too few segments throw. If
            /// the key has a list field, every row goes into one shared container's array;
            /// otherwise each row stands alone.
            /// </summary>
            public void Add(string[] fields) {
                requestKey = fields[0];
                JObject row = new JObject();
                int index = 1;
                if (owner.keyFields.ContainsKey(requestKey)) {
                    foreach (string fieldName in owner.keyFields[requestKey]) {
                        row[fieldName] = fields[index++];
                    }
                }
                if (owner.listFields.ContainsKey(requestKey)) {
                    string listName = owner.listFields[requestKey];
                    if (rows.Count == 0) {
                        JObject container = new JObject();
                        container[listName] = new JArray();
                        rows.Add(container);
                    }
                    JObject first = rows[0];
                    ((JArray)first[listName]).Add(row);
                } else {
                    rows.Add(row);
                }
            }

            /// <summary>
            /// Posts one request per row, each with the subscribe flag set, as the body of a
            /// message of the key's request type. A list-field group has one row, so it sends a
            /// single request. Without a request type for the key, nothing is sent.
            /// </summary>
            public void Send(bool subscribe) {
                foreach (JObject row in rows) {
                    if (owner.requestTypes.ContainsKey(requestKey)) {
                        JsonMessage request = owner.context.BuildRequestPayload(owner.requestTypes[requestKey], false);
                        JObject json = request.GetJson();
                        row[StringTable.CachedText1362()] = subscribe;
                        json[StringTable.StringAt639()] = row;
                        request.SetHandler(owner);
                        owner.context.GetSocket().Post(request);
                    }
                }
            }
        }

        /// <summary>
        /// Pairs a message with the socket client that received it while the message waits in the
        /// queues and collector maps.
        /// </summary>
        public class TransactionItem {
            public object Sender;
            public IMessage Message2;
        }
    }
}
