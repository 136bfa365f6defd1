/*
 * Hosts a named layout inside a borderless child window of the main form, sizes the window to what
 * the layout reports, and relays requests between the layout's view and the main window. The
 * constructor builds this window's view and also replaces a static shared view that the static
 * helpers use. OnLoad then runs the view's scripts and adds a tab. A loadStage counter goes from 1
 * (built) to 2 (scripts run) to 3 (laid out), and snapshot capture waits for stage 3. Maximize and
 * restore are emulated through isMaximized, the saved normal bounds and WndProc hit-testing, while
 * WindowState stays Normal. Incoming transactions have their pipe-delimited fields reshaped into
 * JSON before the view sees them, and closing sends resultData to the parent screen and closes any
 * child screens this one opened.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Windows.Forms;
using App.Sockets;
using App.Strings;
using App.Controls2;
using idstockcore.widget;
using dravirex.widget;
using MotionTrade.com.mncsecurities.widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AppContext = App.Controls2.AppContext;

namespace Screens
{
    /// <summary>
    /// Acts both as the title bar's action target and as the parse and screen delegate of its own
    /// view, so most public methods here are callbacks raised by those two objects.
    /// </summary>
    public class LayoutScreenForm : Form, ScreenTitleBar.IScreenActions, MPEViewRoot.OnLayoutParseListener, SOLNORIAViewRoot.OnSOLNORIAScreenDelegate, MPEViewRoot.OnScreenDelegate
    {
        /// <summary>
        /// Handed to the parent screen's SendResult when this window closes; setResult replaces it
        /// as a whole rather than merging into it.
        /// </summary>
        protected JObject resultData = new JObject();
        /// <summary>
        /// Margins in pixels used by WndProc hit-testing: the top 32 px act as the drag caption and
        /// 5 px bands on the other sides act as resize edges.
        /// </summary>
        private Padding resizeBorder;
        private SOLNORIAViewRoot viewRoot;
        /// <summary>
        /// Static and reassigned by every constructor call, so the static Shared helpers always act
        /// on the view made by the most recently constructed form. It is set up but never added to
        /// Controls.
        /// </summary>
        private static SOLNORIAViewRoot sharedViewRoot;
        private string layoutName;
        private LayoutScreenForm parentScreen;
        /// <summary>
        /// Index into formMain.screenCount; a true entry makes new non-child windows for this slot
        /// open maximized.
        /// </summary>
        private int screenNo = 0;
        private bool isChild2 = false;
        /// <summary>
        /// Emulated maximize flag. The real WindowState stays Normal while it is set, so WinState
        /// and WndProc read this flag instead.
        /// </summary>
        protected bool isMaximized = false;
        /// <summary>
        /// Bounds that Restore returns to. OnLocationChanged and OnSizeChanged keep them current
        /// only while the window is not maximized.
        /// </summary>
        protected Point normalPoint = new Point();
        protected Size normalSize = new Size();
        /// <summary>
        /// Ids returned by formMain.Subscribe in registerPushScreen; they are used to unsubscribe
        /// when the window closes and to re-subscribe in AddToPushScreens.
        /// </summary>
        private List<string> pushIds = new List<string>();
        /// <summary>
        /// Copied from onParseSize's enableRealtime flag; through Resizable it decides whether
        /// WndProc offers resize edges.
        /// </summary>
        protected bool resizableFlag = false;
        protected AppContext hostContext;
        /// <summary>
        /// Sizes in design units. The base pair is the layout's own size and the content pair is
        /// the current view area; ApplyScale turns the content pair back into pixels at a new
        /// scale.
        /// </summary>
        protected float contentWidth, contentHeight, baseWidth, baseHeight;
        /// <summary>
        /// Returned by ToString, which gives every window a distinct string identity even when two
        /// windows show the same layout.
        /// </summary>
        protected String guidText = Guid.NewGuid().ToString();
        /// <summary>
        /// Load progress: 1 after construction or reload, 2 once the scripts have run, 3 after the
        /// first layout pass that follows. CaptureSnapshot does nothing below 3.
        /// </summary>
        private int loadStage = 0;
        private MainForm mainForm;
        /// <summary>
        /// Size requested by the caller. onParseSize uses it once, clamped to the main window's
        /// client area, and then resets it to empty.
        /// </summary>
        private Size initialSize;
        /// <summary>
        /// Per-window key/value store read and written by the view through getLocalPreference and
        /// setLocalPreference.
        /// </summary>
        private Dictionary<String, String> localPreferences = new Dictionary<string, string>();
        /// <summary>
        /// Detached bounds that ToggleMdiParent saves on detaching and restores as the normal
        /// bounds when the window docks again.
        /// </summary>
        private Size detachedSize;
        private Point detachedLocation;
        /// <summary>
        /// Nesting depth of CaptureSnapshot and ReleaseSnapshot calls. Only the call that finds it
        /// at zero draws a new snapshot, and the overlay hides only when the count drops back to
        /// zero.
        /// </summary>
        private int snapshotCount = 0;
        private Bitmap snapshotBitmap = null;
        /// <summary>
        /// Leaves red, green and blue as they are and multiplies alpha by 0.5, so the captured
        /// snapshot is drawn at half opacity over the view.
        /// </summary>
        private ColorMatrix fadeMatrix = new ColorMatrix(new float[][]{
            new float[]{1, 0, 0, 0, 0}, //red
            new float[]{0, 1, 0, 0, 0}, //green
            new float[]{0, 0, 1, 0, 0}, //blue
            new float[]{0, 0, 0, 0.5f, 0}, //alpha (transparent)
            new float[]{0, 0, 0, 0, 1}});
        private IContainer components = null;
        private ScreenTitleBar titleBar;
        /// <summary>
        /// Overlay at the same position as the view (2, 32); it shows a frozen, faded image of the
        /// view while snapshots are held.
        /// </summary>
        private PictureBox snapshotPicture;

        public Point NormalLocation
        {
            get { return normalPoint; }
            set { normalPoint = value; }
        }

        public Size NormalSize
        {
            get { return normalSize; }
            set { normalSize = value; }
        }

        public Size InitialSize
        {
            get { return initialSize; }
            set { initialSize = value; }
        }

        public MainForm formMain
        {
            get { return mainForm; }
            set { mainForm = value; }
        }

        /// <summary>
        /// Reports Maximized while the emulated flag is set, even though the real WindowState is
        /// Normal; a real Minimized state is passed through unchanged.
        /// </summary>
        public FormWindowState WinState
        {
            get
            {
                if (this.WindowState == FormWindowState.Normal)
                {
                    if (isMaximized)
                    {
                        return FormWindowState.Maximized;
                    }
                }

                return this.WindowState;
            }
        }

        /// <summary>
        /// e is the requested window size. An empty size makes onParseSize use the layout's own
        /// size, because the width and height checks there need more than 4 and 34 pixels.
        /// </summary>
        public LayoutScreenForm(AppContext b, String d, Size e)
        {
            InitialSize = e;

            if (LauncherWindow.IsExclusive)
            {
                Icon = new System.Drawing.Icon(StringTable.GetString332());
            }
            else
            {
                Icon = new System.Drawing.Icon(StringTable.GetString332());
            }

            this.hostContext = b;
            KeyPreview = true;

            this.layoutName = d;
            // InitializeComponent must run before ApplyTheme and before the title bar is used,
            // because both write to titleBar, which it creates.
            InitializeComponent();
            ApplyTheme();

            this.DoubleBuffered = true;
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);

            // Routes the title bar's buttons (close, maximize, minimize, duplicate, detach and
            // others) back to the ScreenTitleBar.IScreenActions methods on this form.
            titleBar.ActionDelegate = this;

            // When the session reports either condition for this layout name, the title bar button
            // bey is hidden and bez, bfa and bfb each move right by its width, so no gap is left
            // where it was.
            if (((TerminalSession) b).IsAllowedKey(d) || ((TerminalSession) b).HasMaxCount(d))
            {
                this.titleBar.bey.Visible = false;
                this.titleBar.bez.Left += titleBar.bey.Size.Width;
                this.titleBar.bfa.Left += titleBar.bey.Size.Width;
                this.titleBar.bfb.Left += titleBar.bey.Size.Width;
            }

            // The 32 px top matches the view's top offset (2 px border plus 30 px title bar), so
            // the whole title strip hit-tests as a caption.
            resizeBorder = new Padding(5, 32, 5, 5);

            viewRoot = new SOLNORIAViewRoot();

            // Overwrites the static shared view; any other window's static helpers now reach this
            // instance instead.
            sharedViewRoot = new SOLNORIAViewRoot();

            viewRoot.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            viewRoot.setMPEContext(b);
            viewRoot.activateJSEngine();
            viewRoot.setOnLayoutParseListener(this);
            viewRoot.setOnScreenDelegate(this);
            // The listeners are attached before setContent, so any parse callbacks it raises (size
            // and title) reach this form. Scripts do not run until OnLoad.
            viewRoot.setContent(this.layoutName);

            sharedViewRoot.setMPEContext(b);
            sharedViewRoot.activateJSEngine();
            sharedViewRoot.setOnLayoutParseListener(this);
            sharedViewRoot.setOnScreenDelegate(this);

            Controls.Add(viewRoot);

            // Scripts have not run yet; OnLoad moves the stage to 2.
            loadStage = 1;
            // Deactivating the window hands focus back to the view, which is done in
            // OnWindowDeactivate.
            Deactivate += OnWindowDeactivate;

            isMaximized = false;
            // Seeds the restore bounds from the initial form bounds; OnLocationChanged and
            // OnSizeChanged keep them current from here on.
            normalPoint = Location;
            normalSize = Size;

            // Gives ToggleMdiParent a size to restore if the window docks before it has ever been
            // detached.
            detachedSize = Size;

            VisibleChanged += OnVisibleChanged;
        }

        /// <summary>
        /// Opens the layout at its own parsed size, because the empty Size fails the size checks in
        /// onParseSize.
        /// </summary>
        public LayoutScreenForm(AppContext b, String d) : this(b, d, new Size())
        {
        }

        /// <summary>
        /// Rebuilds the view from the layout name. Unlike the constructor, it runs initJS and
        /// loadJS itself, because OnLoad does not fire again for a window that is already loaded.
        /// The stage ends at 2, so snapshots stay disabled until the next layout pass sets it to 3.
        /// </summary>
        public void ReloadLayout()
        {
            if (viewRoot != null)
            {
                // The old view is removed from Controls before it is disposed, so the form no
                // longer holds a disposed child.
                Controls.Remove(viewRoot);
                viewRoot.Dispose();
            }

            // The theme is applied again so that a theme change also recolours the title bar and
            // refreshes the session resources before the new view loads.
            this.ApplyTheme();

            viewRoot = new SOLNORIAViewRoot();

            viewRoot.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            viewRoot.setMPEContext(this.hostContext);
            viewRoot.activateJSEngine();
            viewRoot.setOnLayoutParseListener(this);
            viewRoot.setOnScreenDelegate(this);
            viewRoot.setContent(this.layoutName);

            Controls.Add(viewRoot);

            loadStage = 1;

            viewRoot.initJS();
            viewRoot.loadJS();

            if (loadStage == 1)
            {
                loadStage = 2;
            }
        }

        /// <summary>
        /// Chooses the title bar's background colour by comparing the session's theme name with
        /// four table strings; any other name gets the default dark slate (46, 52, 66). The
        /// foreground is white in every branch. Then each stored DataContext value that is not null
        /// is copied into the session's resources under a paired key. The session must be both a
        /// TerminalSession and a DataContext, or the casts throw.
        /// </summary>
        public void ApplyTheme()
        {
            TerminalSession session = (TerminalSession) this.hostContext;

            if (session.GetThemeName().Equals(StringTable.GetString7()))
            {
                this.titleBar.SetBackColor(Color.FromArgb(0, 128, 10));
                this.titleBar.SetForeColor(Color.White);
            }
            else if (session.GetThemeName().Equals(StringTable.GetString8()))
            {
                this.titleBar.SetBackColor(Color.FromArgb(60, 80, 113));
                this.titleBar.SetForeColor(Color.White);
            }
            else if (session.GetThemeName().Equals(StringTable.GetString9()))
            {
                this.titleBar.SetBackColor(Color.FromArgb(217, 47, 44));
                this.titleBar.SetForeColor(Color.White);
            }
            else if (session.GetThemeName().Equals(StringTable.GetString10()))
            {
                this.titleBar.SetBackColor(Color.FromArgb(150, 150, 150));
                this.titleBar.SetForeColor(Color.White);
            }
            else
            {
                this.titleBar.SetBackColor(Color.FromArgb(46, 52, 66));
                this.titleBar.SetForeColor(Color.White);
            }

            // Each of these blocks copies only when the stored value exists, so a missing value
            // leaves the current resource as it is.
            if (((DataContext) session).GetValue(StringTable.CachedText1144()) != null)
            {
                session.SetResource(StringTable.StringAt450(), (String) ((DataContext) session).GetValue(StringTable.CachedText1144()));
            }

            if (((DataContext) session).GetValue(StringTable.CachedText1145()) != null)
            {
                session.SetResource(StringTable.StringAt451(), (String) ((DataContext) session).GetValue(StringTable.CachedText1145()));
            }

            if (((DataContext) session).GetValue(StringTable.CachedText1146()) != null)
            {
                session.SetResource(StringTable.StringAt452(), (String) ((DataContext) session).GetValue(StringTable.CachedText1146()));
            }

            if (((DataContext) session).GetValue(StringTable.CachedText1148()) != null)
            {
                session.SetResource(StringTable.CachedText1143(), (String) ((DataContext) session).GetValue(StringTable.CachedText1148()));
            }

            if (((DataContext) session).GetValue(StringTable.CachedText1147()) != null)
            {
                session.SetResource(StringTable.CachedText1141(), (String) ((DataContext) session).GetValue(StringTable.CachedText1147()));
            }
        }

        private void OnVisibleChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Only asks the view to run its own gc routine; nothing on the form itself changes.
        /// </summary>
        public void RefreshView()
        {
            if (viewRoot != null)
            {
                viewRoot.gc();
            }
        }

        /// <summary>
        /// Exceptions from Focus are swallowed so that deactivation can never fail, for example
        /// while the view is being torn down.
        /// </summary>
        private void OnWindowDeactivate(object sender, EventArgs e)
        {
            try
            {
                viewRoot.Focus();
            }
            catch (Exception exc)
            {
            }
        }

        public int ScreenNo
        {
            get { return screenNo; }
            set { this.screenNo = value; }
        }

        public bool IsChild2
        {
            get { return isChild2; }
            set { this.isChild2 = value; }
        }

        public LayoutScreenForm ParentScreen
        {
            get { return parentScreen; }
            set { this.parentScreen = value; }
        }

        public String LayoutName
        {
            get { return layoutName; }
        }

        /// <summary>
        /// Scripts run here rather than in the constructor, once the form and its handle exist.
        /// formMain must already be set before Show, because AddTab and OnActivated use it;
        /// showScreen and DuplicateScreen both set it before calling Show.
        /// </summary>
        protected override void OnLoad(EventArgs pQ)
        {
            base.OnLoad(pQ);
            viewRoot.initJS();
            viewRoot.loadJS();

            // Moves from 1 to 2 only, so a later load cannot move the stage backwards once layout
            // has already set it to 3.
            if (loadStage == 1)
            {
                loadStage = 2;
            }

            formMain.AddTab(this);
        }

        /// <summary>
        /// Keeps the main window's tab strip pointing at whichever screen was activated last.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            formMain.SelectTab(this);
        }

        /// <summary>
        /// Recomputes the content size from the window size minus 4 px of side borders and the 30
        /// px title bar. For example, the default 662 x 406 window gives a view area of 658 x 372
        /// pixels before conversion to design units.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            if (viewRoot != null)
            {
                contentWidth = AttributeReader.ToDesignUnits(viewRoot.getScale(), Size.Width - 4);
                contentHeight = AttributeReader.ToDesignUnits(viewRoot.getScale(), Size.Height - 30 - 4);
            }
            // The first layout pass after the scripts have run marks the window as fully loaded
            // (stage 3), which enables CaptureSnapshot.
            if (loadStage == 2)
            {
                loadStage = 3;
            }
        }

        /// <summary>
        /// Called by the view with the layout's pixel size (e, f). It records the base size, takes
        /// the requested initial size if valid and otherwise the layout size, clamps both to the
        /// main window's client area, sizes the view and the form, and then clears the initial size
        /// so later parse calls follow the layout. For example, a layout of 800 x 600 with no
        /// requested size and a main client area of 1285 x 700 gives a view of 800 x 600 and a
        /// window of 804 x 634.
        /// </summary>
        public void onParseSize(MPEViewRoot b, int e, int f, bool enableRealtime, bool checkHeight, bool repaint)
        {
            // Limits the layout height to the client height from getClientSize minus 34 (title bar
            // plus borders); for example, a client height of 700 caps f at 666. If the lookup
            // fails, the height stays unclamped.
            if (checkHeight)
            {
                try
                {
                    JObject jSONObject = getClientSize();
                    int cH = (int) jSONObject[StringTable.CachedText1199()];
                    if (f > cH - 34)
                    {
                        f = cH - 34;
                    }
                }
                catch (Exception e2)
                {
                }
            }

            // The base size is taken after the height clamp but before the working-area clamp
            // below.
            baseWidth = AttributeReader.ToDesignUnits(viewRoot.getScale(), (float) e);
            baseHeight = AttributeReader.ToDesignUnits(viewRoot.getScale(), (float) f);

            // A requested size counts only when it is larger than the window frame (more than 4
            // wide and 34 tall); otherwise the content size starts at the layout size.
            if (InitialSize.Width > 4 && InitialSize.Height > 30 + 4)
            {
                contentWidth = AttributeReader.ToDesignUnits(viewRoot.getScale(), InitialSize.Width - 4);
                contentHeight = AttributeReader.ToDesignUnits(viewRoot.getScale(), InitialSize.Height - 30 - 4);
            }
            else
            {
                contentWidth = baseWidth;
                contentHeight = baseHeight;
            }

            // mainForm is replaced with the application's main window here, whatever formMain was
            // set to before.
            mainForm = AppHost.MainWindow;

            // Working area limits: the main client area minus 5 px of width and 35 px of height.
            // Both the requested size and the layout size are capped to them.
            int workingAreaWidth = mainForm.GetClientWidth() - 5;
            int workingAreaHeight = mainForm.GetClientHeight() - 35;

            if (initialSize.Width > workingAreaWidth) initialSize.Width = workingAreaWidth;
            if (e > workingAreaWidth) e = workingAreaWidth;
            if (initialSize.Height > workingAreaHeight) initialSize.Height = workingAreaHeight;
            if (f > workingAreaHeight) f = workingAreaHeight;

            // One flag both enables the title bar control beu and allows resizing through the
            // WndProc edges.
            titleBar.beu.Enabled = enableRealtime;

            resizableFlag = enableRealtime;

            if (viewRoot != null)
            {
                // The view sits inside the 2 px border, just below the 30 px title bar, at the
                // same place as the snapshot overlay.
                viewRoot.Location = new Point(2, 32);
                // This reads the field after the clamps above, so the content size computed here
                // replaces the unclamped one computed a few lines earlier.
                if (InitialSize.Width > 4 && InitialSize.Height > 30 + 4)
                {
                    viewRoot.Size = new Size(InitialSize.Width - 4, InitialSize.Height - 30 - 4);
                    contentWidth = AttributeReader.ToDesignUnits(viewRoot.getScale(), InitialSize.Width - 4);
                    contentHeight = AttributeReader.ToDesignUnits(viewRoot.getScale(), InitialSize.Height - 30 - 4);
                }
                else
                {
                    viewRoot.Size = new Size(e, f);
                    contentWidth = AttributeReader.ToDesignUnits(viewRoot.getScale(), (float) e);
                    contentHeight = AttributeReader.ToDesignUnits(viewRoot.getScale(), (float) f);
                }
            }

            // The window adds the frame back to the view size: 4 px wide and 34 px tall (30 title
            // bar plus 4 border).
            if (InitialSize.Width > 4 && InitialSize.Height > 30 + 4)
            {
                Size = new Size(InitialSize.Width, InitialSize.Height);
            }
            else
            {
                Size = new Size(e + 4, f + 34);
            }

            if (repaint)
            {
                // The argument-free SetBackColor call on the title bar runs only when the view
                // asks for a repaint.
                titleBar.SetBackColor();
            }

            // Clearing the size makes any later onParseSize call (for example after ReloadLayout)
            // size the window from the layout.
            InitialSize = new Size();
        }

        /// <summary>
        /// The layout's title is used both on the custom title bar and as the form text, which
        /// other windows and tabs can read.
        /// </summary>
        public void onParseTitle(MPEViewRoot b, String title)
        {
            titleBar.Text = title;
            Text = title;
        }

        /// <summary>
        /// When the view has set closeAlert, the user must confirm with Yes; No is the default
        /// button, so pressing Enter keeps the window open. Without the alert the window closes at
        /// once.
        /// </summary>
        public void CloseWithConfirmation(ScreenTitleBar b)
        {
            if (viewRoot.closeAlert)
            {
                if ((MessageBox.Show(viewRoot.closeMessage, StringTable.CachedText1179(), MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                         MessageBoxDefaultButton.Button2)) == DialogResult.Yes)
                {
                    Close();
                }
                else
                {
                    return;
                }
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Toggles the emulated maximize. The main window's state tracking is told only while the
        /// window is docked (MdiParent is set).
        /// </summary>
        public void ToggleMaximize(ScreenTitleBar b)
        {
            if (isMaximized)
            {
                Restore();

                if (MdiParent != null)
                {
                    formMain.SetScreenWindowState(this, FormWindowState.Normal);
                }
            }
            else
            {
                Maximize();

                if (MdiParent != null)
                {
                    formMain.SetScreenWindowState(this, FormWindowState.Maximized);
                }
            }
        }

        /// <summary>
        /// The flag is set before the bounds change so that OnLocationChanged and OnSizeChanged do
        /// not overwrite the saved restore bounds with the maximized ones.
        /// </summary>
        public void Maximize()
        {
            isMaximized = true;

            // Docked windows fill the parent's client area from its origin; detached windows fill
            // the working area of the monitor that currently holds them.
            if (MdiParent != null)
            {
                Location = new Point(0, 0);
                Size = this.Parent.ClientSize;
            }
            else
            {
                Screen screen = Screen.FromControl(this);
                Rectangle workingArea = screen.WorkingArea;

                Location = workingArea.Location;
                Size = workingArea.Size;
            }
        }

        /// <summary>
        /// The flag is cleared first, so the bounds set below are recorded as the normal bounds
        /// again. Saved sizes below MinimumSize are raised to it before they are applied.
        /// </summary>
        public void Restore()
        {
            isMaximized = false;
            if (normalSize.Width < this.MinimumSize.Width)
            {
                normalSize.Width = this.MinimumSize.Width;
            }
            if (normalSize.Height < this.MinimumSize.Height)
            {
                normalSize.Height = this.MinimumSize.Height;
            }
            Size = normalSize;
            Location = normalPoint;
        }

        /// <summary>
        /// Minimizing uses the real WindowState, unlike maximizing, and then tells the main window
        /// when the direct parent is a MainForm.
        /// </summary>
        public void Minimize(ScreenTitleBar b)
        {
            WindowState = FormWindowState.Minimized;

            if (Parent is MainForm)
            {
                ((MainForm) Parent).SetScreenWindowState(this, FormWindowState.Minimized);
            }
        }

        /// <summary>
        /// While maximized, moves are not recorded, so Restore returns to the last position the
        /// window had before it was maximized.
        /// </summary>
        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            if (!isMaximized)
            {
                normalPoint = Location;
            }
        }

        /// <summary>
        /// Same rule as the location: only sizes set while not maximized become the restore size.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (!isMaximized)
            {
                normalSize = Size;
            }
        }

        /// <summary>
        /// Fits a docked, maximized window to the parent's client area again, for example after the
        /// parent has been resized. Detached or normal windows are left alone.
        /// </summary>
        public void ReapplyMaximized()
        {
            if (isMaximized)
            {
                if (MdiParent != null)
                {
                    Location = new Point(0, 0);
                    Size = this.Parent.ClientSize;
                }
            }
        }

        /// <summary>
        /// Keeps a docked window inside the parent's client rectangle. For example, with a parent
        /// 1000 px wide and a window 400 px wide, a Left of 700 becomes 600 and a Left of -20
        /// becomes 0.
        /// </summary>
        private void OnLocationMove(object sender, EventArgs e)
        {
            if (MdiParent != null)
            {
                if (this.Left < 0)
                {
                    this.Left = 0;
                }
                else if (this.Left > this.MdiParent.ClientRectangle.Width - this.Width)
                {
                    this.Left = this.MdiParent.ClientRectangle.Width - this.Width;
                }

                if (this.Top < 0)
                {
                    this.Top = 0;
                }
                else if (this.Top > this.MdiParent.ClientRectangle.Height - this.Height)
                {
                    this.Top = this.MdiParent.ClientRectangle.Height - this.Height;
                }
            }
        }

        /// <summary>
        /// Provides window behaviour for a borderless form. System moves are blocked while
        /// maximized, a double-click on the non-client area toggles the emulated maximize, and
        /// hit-testing reports the title strip as a caption and the outer bands as resize edges.
        /// Anything not handled here goes to base.WndProc.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int WM_SYSCOMMAND = 0x112;
            const int SC_MOVE = 0xF010;
            const int WM_NCLBUTTONDBLCLK = 0xA3;
            const int WM_NCHITTEST = 0x0084;
            const int HTCAPTION = 2;
            const int HTLEFT = 10;
            const int HTRIGHT = 11;
            const int HTBOTTOM = 15;
            const int HTBOTTOMLEFT = 16;
            const int HTBOTTOMRIGHT = 17;

            if (m.Msg == WM_SYSCOMMAND)
            {
                // The low four bits of a system command are reserved for the system, so they are
                // masked off before comparing with SC_MOVE.
                int command = m.WParam.ToInt32() & 0xfff0;

                if (command == SC_MOVE)
                {
                    if (isMaximized)
                    {
                        return;
                    }
                }
            }
            else if (m.Msg == WM_NCLBUTTONDBLCLK)
            {
                // Only a window that is really in the Normal state toggles here; the message is
                // then marked handled so the default double-click action does not also run.
                if (this.WindowState == FormWindowState.Normal)
                {
                    if (isMaximized)
                    {
                        Restore();

                        if (MdiParent != null)
                        {
                            formMain.SetScreenWindowState(this, FormWindowState.Normal);
                        }
                    }
                    else
                    {
                        Maximize();

                        if (MdiParent != null)
                        {
                            formMain.SetScreenWindowState(this, FormWindowState.Maximized);
                        }
                    }

                    m.Result = System.IntPtr.Zero;
                    return;
                }
            }
            else if (m.Msg == WM_NCHITTEST)
            {
                // LParam holds the screen coordinates, x in the low word and y in the high word.
                // The cast to short keeps x negative on monitors to the left of the primary one.
                Point cursorLocation = new Point((short) (m.LParam.ToInt32() & 0xffff), m.LParam.ToInt32() >> 16);
                cursorLocation = PointToClient(cursorLocation);

                // A maximized or fixed-size window keeps the caption drag strip but returns zero
                // for every other point, so no resize edges are offered.
                if (isMaximized || !Resizable)
                {
                    if (cursorLocation.Y < resizeBorder.Top)
                    {
                        m.Result = (System.IntPtr) HTCAPTION;
                        return;
                    }

                    m.Result = System.IntPtr.Zero;
                    return;
                }

                // Rows above resizeBorder.Top are always the caption, so there is no top-edge
                // resize.
                if (cursorLocation.Y < resizeBorder.Top)
                {
                    m.Result = (System.IntPtr) HTCAPTION;
                    return;
                }

                // The bottom band is checked before the side bands, so the corners resolve to
                // diagonal resizes. For example, with a 662 x 406 client area, y ≥ 401 is the
                // bottom band, x < 5 is the left band and x ≥ 657 is the right band.
                if (!(cursorLocation.Y < ClientSize.Height - resizeBorder.Bottom))
                {
                    if (cursorLocation.X < resizeBorder.Left)
                    {
                        m.Result = (System.IntPtr) HTBOTTOMLEFT;
                        return;
                    }
                    if (!(cursorLocation.X < ClientSize.Width - resizeBorder.Right))
                    {
                        m.Result = (System.IntPtr) HTBOTTOMRIGHT;
                        return;
                    }

                    m.Result = (System.IntPtr) HTBOTTOM;
                    return;
                }

                if (cursorLocation.X < resizeBorder.Left)
                {
                    m.Result = (System.IntPtr) HTLEFT;
                    return;
                }
                if (!(cursorLocation.X < ClientSize.Width - resizeBorder.Right))
                {
                    m.Result = (System.IntPtr) HTRIGHT;
                    return;
                }
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// d is the layout name. When el is set, an existing child of this screen with the same
        /// layout is brought to the front instead of a second one being opened. Otherwise a new
        /// window is made in the same context and container. ek makes it a child, offset 40 px and
        /// closed along with this screen, and em sets isChild2. A window that is not a child opens
        /// maximized when this slot's screenCount flag is set.
        /// </summary>
        public void showScreen(MPEViewRoot b, String d, bool ek, bool el, bool em)
        {
            if (el)
            {
                List<Form> forms = formMain.dockableForms;
                foreach (Form mForm in forms)
                {
                    if (mForm is LayoutScreenForm)
                    {
                        LayoutScreenForm ema = (LayoutScreenForm) mForm;
                        if (ema.LayoutName.Equals(d) && ema.ParentScreen == this)
                        {
                            ema.MdiParent = MdiParent;
                            ema.BringToFront();
                            return;
                        }
                    }
                }
            }

            LayoutScreenForm ema_var = new LayoutScreenForm(b.getMPEContext(), d);
            ema_var.MdiParent = this.MdiParent;
            ema_var.formMain = formMain;
            ema_var.ScreenNo = ScreenNo;
            // isChild2 is set directly on the new form's field, not through the IsChild2 property.
            ema_var.isChild2 = em;

            if (ek)
            {
                ema_var.ParentScreen = this;
                Point ena = Location;
                ena.X += 40;
                ena.Y += 40;
                ema_var.Location = ena;
            }
            else
            {
                if (formMain.screenCount[ScreenNo])
                {
                    ema_var.Maximize();
                }
            }

            // The new window goes into dockableForms before Show, so lookups by layout and parent,
            // and PrepareClose, can find it once it is open.
            formMain.dockableForms.Add(ema_var);
            ema_var.Show();
        }

        /// <summary>
        /// Closes at most one child of this screen: the first whose layout name equals d or,
        /// failing that test for that form, contains d. Returning right after Close matters,
        /// because OnClosed removes the form from dockableForms and the loop would otherwise go on
        /// over a changed list.
        /// </summary>
        public void closeScreenLayout(String d)
        {
            List<Form> forms = formMain.dockableForms;
            foreach (Form mForm in forms)
            {
                if (mForm is LayoutScreenForm)
                {
                    LayoutScreenForm ema = (LayoutScreenForm) mForm;
                    if (ema.LayoutName.Equals(d) && ema.ParentScreen == this)
                    {
                        ema.Close();
                        return;
                    }

                    if (ema.layoutName.Contains(d) && ema.ParentScreen == this)
                    {
                        ema.Close();
                        return;
                    }
                }
            }
        }

        public void closeScreen(MPEViewRoot b)
        {
            Close();
        }

        /// <summary>
        /// Stores the view's result; it is sent to the parent screen only when this window closes.
        /// </summary>
        public void setResult(MPEViewRoot b, JObject r)
        {
            resultData = r;
        }

        /// <summary>
        /// A negative width or height keeps the current value, so (-1, 500) on a 662 x 406 window
        /// gives 662 x 500. The call is ignored while maximized so that the emulated maximize stays
        /// in place.
        /// </summary>
        public void setScreenSize(MPEViewRoot b, int e, int f)
        {
            if (!isMaximized)
            {
                Size size = new Size();

                if (e >= 0) size.Width = e;
                else size.Width = Size.Width;

                if (f >= 0) size.Height = f;
                else size.Height = Size.Height;

                Size = size;
            }
        }

        /// <summary>
        /// Subscribes again using the ids already held, without asking the view for them.
        /// </summary>
        public void AddToPushScreens()
        {
            formMain.Subscribe(this.pushIds, (Form) this);
        }

        public void RemoveFromPushScreens()
        {
            formMain.Unsubscribe(this.pushIds, this);
        }

        /// <summary>
        /// While the whole main window is closing, PrepareClose is skipped, so no result is sent,
        /// child windows are not closed one by one, and base.OnClosing is not called.
        /// </summary>
        protected override void OnClosing(CancelEventArgs b)
        {
            if (b is FormClosingEventArgs && ((FormClosingEventArgs) b).CloseReason == CloseReason.MdiFormClosing)
                return;

            this.PrepareClose(b);
        }

        /// <summary>
        /// Unsubscribes push ids, sends resultData to the parent, then closes every child that
        /// names this screen as its parent. The loop works on a ToArray copy because each child's
        /// OnClosed removes it from dockableForms. Errors in these steps are swallowed so that
        /// base.OnClosing still runs.
        /// </summary>
        public void PrepareClose(CancelEventArgs b)
        {
            unregisterPushScreen(viewRoot, pushIds);

            try
            {
                if (parentScreen != null)
                {
                    parentScreen.SendResult(resultData);
                }

                List<Form> forms = formMain.dockableForms;
                foreach (Form mForm in forms.ToArray())
                {
                    if (mForm is LayoutScreenForm)
                    {
                        LayoutScreenForm ema = (LayoutScreenForm) mForm;
                        if (ema.ParentScreen == this)
                        {
                            ema.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }

            base.OnClosing(b);
        }

        /// <summary>
        /// Removes the window from the main window's list and tab strip and, for a TerminalSession
        /// context, drops the session's records for this layout name.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            formMain.dockableForms.Remove(this);
            formMain.CloseTab(this);

            if (hostContext is TerminalSession)
            {
                TerminalSession handler = (TerminalSession) hostContext;

                handler.UnregisterForm(layoutName);
                handler.UntrackOpenForm(layoutName);
            }
        }

        /// <summary>
        /// Passes a child's result into this screen's view; PrepareClose calls it on the parent.
        /// </summary>
        protected virtual void SendResult(JObject b)
        {
            viewRoot.OnResult(b);
        }

        /// <summary>
        /// Hands a message to the view without any reshaping.
        /// </summary>
        public virtual void ForwardTransaction(ClientBase b, IMessage d)
        {
            try
            {
                viewRoot.onTransactionReceived(b, d);
            }
            catch (Exception e)
            {
                // the JS function might not be defined.
            }
        }

        /// <summary>
        /// For each running trade held by the view whose runningType equals the message header's
        /// key, pushes the body's result string to it. Nothing is caught here, so a message that is
        /// not a TransactionArgs makes the cast throw to the caller.
        /// </summary>
        public virtual void UpdateRunningTrades(ClientBase b, IMessage d)
        {
            TransactionArgs m = (TransactionArgs) d;
            JObject o = m.GetJson();

            JObject header = (JObject) o[StringTable.StringAt862()];
            JObject body = (JObject) o[StringTable.StringAt639()];

            String result = (String) body[StringTable.CachedText1271()];

            String key = (String) header[StringTable.StringAt606()];

            Dictionary<String, IDStockRunningTrade> runnings = viewRoot.getRunning();
            foreach (KeyValuePair<String, IDStockRunningTrade> i in runnings)
            {
                IDStockRunningTrade value = i.Value;
                String runningType = value.get_runningType();

                if (runningType.Equals(key))
                {
                    value.setDirectData(result);
                }
            }
        }

        /// <summary>
        /// Reshapes the pipe-delimited bid and ask strings in the body into JSON arrays, then
        /// forwards the message to the view. Format: a row count N, then N groups of four numbers,
        /// then up to N optional trailing flags, one per row. For example,
        /// "2|1|10|500|0|2|5|510|1|1|0" gives rows (1,10,500,0) and (2,5,510,1) with flags 1 and 0.
        /// Each row also stores quantity × 100 and price × 100 (1000 and 50000 for the first row).
        /// </summary>
        public virtual void ParseOrderRows(ClientBase b, IMessage d)
        {
            try
            {
                if (d is TransactionArgs)
                {
                    TransactionArgs e = (TransactionArgs) d;
                    JObject header = e.GetJson();

                    JObject body = (JObject) header[StringTable.StringAt639()];

                    String bid = (String) body[StringTable.ear()];
                    if (bid != null)
                    {
                        char[] seperator = { '|' };
                        String[] tokens = bid.Split(seperator);
                        int index = 0;
                        // A non-numeric or negative count throws, and the outer catch then drops
                        // the whole message without forwarding it.
                        int size = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        JArray bids = new JArray();
                        JObject[] bidobjs = new JObject[size];

                        for (int count = 0; count < size; count++) {
                            int pDelta = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            long qQty = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            long qPrice = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            int qType = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);

                            JObject bidItem = new JObject();
                            bidItem[StringTable.CachedText1306()] = pDelta;
                            bidItem[StringTable.eas()] = qQty;
                            bidItem[StringTable.eat()] = qPrice;
                            bidItem[StringTable.eau()] = qType;

                            bidItem[StringTable.eav()] = (qQty * 100);
                            bidItem[StringTable.eaw()] = (qPrice * 100);
                            
                            bidobjs[count] = bidItem;
                        }

                        // A separate second pass reads the optional flags. A missing or unparsable
                        // token fails only that row's flag, which is then left out, and the row is
                        // still added.
                        for (int i = 0; i < size; i++)
                        {
                            JObject bidItem = bidobjs[i];
                            try {
                                int aggressiveFlag = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                                bidItem[StringTable.eax()] = aggressiveFlag;
                            } catch (Exception) {

                            }
                            bids.Add(bidItem);
                        }

                        // The array replaces the raw string (removed on the next line), so the
                        // view sees only the parsed form.
                        body[StringTable.eay()] = bids;

                        body.Remove(StringTable.ear());
                    }

                    // The ask string follows the same layout as the bid string but is written
                    // under different keys.
                    String ask = (String) body[StringTable.eaz()];
                    if (ask != null)
                    {
                        char[] seperator = { '|' };
                        String[] tokens = ask.Split(seperator);
                        int index = 0;
                        int size = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        JArray asks = new JArray();
                        JObject[] askobjs = new JObject[size];

                        for (int count = 0; count < size; count++)
                        {
                            int pDelta = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            long qQty = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            long qPrice = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            int qType = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);

                            JObject askItem = new JObject();
                            askItem[StringTable.CachedText1306()] = pDelta;
                            askItem[StringTable.eas()] = qQty;
                            askItem[StringTable.eat()] = qPrice;
                            askItem[StringTable.eau()] = qType;

                            askItem[StringTable.eav()] = (qQty * 100);
                            askItem[StringTable.eaw()] = (qPrice * 100);
                            
                            askobjs[count] = askItem;
                        }
                        
                        for (int i = 0; i < size; i++)
                        {
                            JObject askItem = askobjs[i];
                            try
                            {
                                int aggressiveFlag = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                                askItem[StringTable.eax()] = aggressiveFlag;
                            }
                            catch (Exception)
                            {
                                
                            }
                            asks.Add(askItem);
                        }

                        body[StringTable.eba()] = asks;

                        body.Remove(StringTable.eaz());
                    }

                    // The body was changed in place inside the message's JSON; SetJson stores that
                    // JSON back on the message before it is forwarded.
                    e.SetJson(header);

                    viewRoot.onTransactionReceived(b, e);
                }
            }
            catch (Exception e)
            {
                // the JS function might not be defined.
            }
        }

        /// <summary>
        /// Parses trade rows: a count N, then 17 tokens per row, in a fixed order of text and
        /// numbers; numbers use the invariant culture. An optional second string holds a count and
        /// then pairs of long values, for example "1|3|4" gives one pair (3, 4). Both raw strings
        /// are replaced by arrays. Any missing or bad token drops the whole message through the
        /// outer catch.
        /// </summary>
        public virtual void ParseTradeRecords(ClientBase b, IMessage d)
        {
            try
            {
                if (d is TransactionArgs)
                {
                    TransactionArgs e = (TransactionArgs) d;
                    JObject header = e.GetJson();

                    JObject body = (JObject) header[StringTable.StringAt639()];

                    String bid = (String) body[StringTable.CachedText1271()];
                    if (bid != null)
                    {
                        char[] seperator = { '|' };
                        String[] tokens = bid.Split(seperator);
                        int index = 0;
                        long size = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        JArray bids = new JArray();

                        for (int count = 0; count < size; count++)
                        {
                            JObject bidItem = new JObject();

                            // Of these 17 tokens per row, six are kept as text and the other
                            // eleven are parsed as numbers; this order must match the sender.
                            String aggressiveFlag = tokens[index++];
                            String pDelta = tokens[index++];
                            int qBrokerID = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            int qCount = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            int qIndex = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            float qOddLotPrice = Single.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            long qOddLotQty = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            long qQty = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            long qRealQty = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            String qRecNo = tokens[index++];
                            String qTime = tokens[index++];
                            String qTradeStatus = tokens[index++];
                            String qTwAdvantageTradeDetail = tokens[index++];
                            long qType = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            long timestamp = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            long qVolume = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            long qLot = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);

                            bidItem[StringTable.CachedText1272()] = aggressiveFlag;
                            bidItem[StringTable.ebb()] = pDelta;
                            bidItem[StringTable.CachedText1306()] = qBrokerID;
                            bidItem[StringTable.CachedText1160()] = qCount;
                            bidItem[StringTable.CachedText1269()] = qIndex;
                            bidItem[StringTable.CachedText1270()] = qOddLotPrice;
                            bidItem[StringTable.ebc()] = qOddLotQty;
                            bidItem[StringTable.ebd()] = qQty;
                            bidItem[StringTable.StringAt810()] = qRealQty;
                            bidItem[StringTable.ebe()] = qRecNo;
                            bidItem[StringTable.ebf()] = qTime;
                            bidItem[StringTable.ebg()] = qTradeStatus;
                            bidItem[StringTable.ebh()] = qTwAdvantageTradeDetail;
                            bidItem[StringTable.CachedText1161()] = qType;
                            bidItem[StringTable.CachedText1312()] = timestamp;
                            bidItem[StringTable.eas()] = qVolume;
                            bidItem[StringTable.ebi()] = qLot;

                            bids.Add(bidItem);
                        }

                        body[StringTable.CachedText1021()] = bids;

                        body.Remove(StringTable.CachedText1271());
                    }

                    String ask = (String) body[StringTable.eaz()];
                    if (ask != null)
                    {
                        char[] seperator = { '|' };
                        String[] tokens = ask.Split(seperator);
                        int index = 0;
                        long qRecNo = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        JArray asks = new JArray();
                        for (int count = 0; count < qRecNo; count++)
                        {
                            JObject askItem = new JObject();
                            long aggressiveFlag = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            long qQty = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);

                            askItem[StringTable.ebj()] = aggressiveFlag;
                            askItem[StringTable.ebk()] = qQty;

                            asks.Add(askItem);
                        }

                        body[StringTable.ebl()] = asks;

                        body.Remove(StringTable.eaz());
                    }

                    e.SetJson(header);

                    viewRoot.onTransactionReceived(b, e);
                }
            }
            catch (Exception e)
            {
                // the JS function might not be defined.
            }
        }

        /// <summary>
        /// Same scheme as ParseTradeRecords, but each row has 13 tokens in a different order and
        /// only the bid string is converted. Rows land under the same array key as in the trade
        /// records.
        /// </summary>
        public virtual void ParseStockRows(ClientBase b, IMessage d)
        {
            try
            {
                if (d is TransactionArgs)
                {
                    TransactionArgs e = (TransactionArgs) d;
                    JObject header = e.GetJson();

                    JObject body = (JObject) header[StringTable.StringAt639()];

                    String bid = (String) body[StringTable.CachedText1271()];
                    if (bid != null)
                    {
                        char[] seperator = { '|' };

                        String[] tokens = bid.Split(seperator);
                        int index = 0;
                        long size2 = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        JArray bids = new JArray();
                        for (int count = 0; count < size2; count++)
                        {
                            JObject bidItem = new JObject();
                            String pDelta = tokens[index++];
                            String aggressiveFlag = tokens[index++];
                            int qBrokerID = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            String qIndx = tokens[index++];
                            String qRecNo = tokens[index++];
                            int qCount = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            int qIndex = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            int qType = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            float qOddLotPrice = Single.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            long qOddLotQty = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            long qQty = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            String FibestOrdernum = tokens[index++];
                            long qRealQty = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);

                            bidItem[StringTable.CachedText1229()] = aggressiveFlag;
                            bidItem[StringTable.ebb()] = pDelta;
                            bidItem[StringTable.ebm()] = qBrokerID;
                            bidItem[StringTable.CachedText1167()] = qIndx;
                            bidItem[StringTable.ebn()] = qRecNo;
                            bidItem[StringTable.CachedText1306()] = qCount;
                            bidItem[StringTable.CachedText1160()] = qIndex;
                            bidItem[StringTable.CachedText1269()] = qType;
                            bidItem[StringTable.CachedText1270()] = qOddLotPrice;
                            bidItem[StringTable.eav()] = qOddLotQty;
                            bidItem[StringTable.ebo()] = qQty;
                            bidItem[StringTable.ebp()] = FibestOrdernum;
                            bidItem[StringTable.eas()] = qRealQty;

                            bids.Add(bidItem);
                        }

                        body[StringTable.CachedText1021()] = bids;

                        body.Remove(StringTable.CachedText1271());
                    }

                    e.SetJson(header);

                    viewRoot.onTransactionReceived(b, e);
                }
            }
            catch (Exception e)
            {
                // the JS function might not be defined.
            }
        }

        /// <summary>
        /// Like ParseStockRows with 15 tokens per row: the broker is kept as text and two numbers
        /// are added at the end. Unlike the other parsers, a failure here is also written to the
        /// console.
        /// </summary>
        public virtual void ParseExecutionRows(ClientBase b, IMessage d)
        {
            try
            {
                if (d is TransactionArgs)
                {
                    TransactionArgs e = (TransactionArgs) d;
                    JObject header = e.GetJson();

                    JObject body = (JObject) header[StringTable.StringAt639()];

                    String bid = (String) body[StringTable.CachedText1271()];
                    if (bid != null)
                    {
                        char[] seperator = { '|' };

                        String[] tokens = bid.Split(seperator);
                        int index = 0;
                        long size2 = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        JArray bids = new JArray();

                        for (int count = 0; count < size2; count++)
                        {
                            JObject bidItem = new JObject();
                            String pDelta = tokens[index++];
                            String aggressiveFlag = tokens[index++];
                            String qBroker = tokens[index++];
                            String qIndx = tokens[index++];
                            String qRecNo = tokens[index++];
                            int qCount = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            int qIndex = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            int qType = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            float qOddLotPrice = Single.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            long qOddLotQty = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            long qQty = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            String FibestOrdernum = tokens[index++];
                            long qRealQty = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            int NationalCode = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                            long pQPriPreClose = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);

                            bidItem[StringTable.CachedText1229()] = aggressiveFlag;
                            bidItem[StringTable.ebb()] = pDelta;
                            bidItem[StringTable.ebq()] = qBroker;
                            bidItem[StringTable.ebr()] = qIndx;
                            bidItem[StringTable.ebn()] = qRecNo;
                            bidItem[StringTable.CachedText1306()] = qCount;
                            bidItem[StringTable.CachedText1160()] = qIndex;
                            bidItem[StringTable.CachedText1269()] = qType;
                            bidItem[StringTable.CachedText1270()] = qOddLotPrice;
                            bidItem[StringTable.eav()] = qOddLotQty;
                            bidItem[StringTable.ebo()] = qQty;
                            bidItem[StringTable.ebp()] = FibestOrdernum;
                            bidItem[StringTable.eas()] = qRealQty;
                            bidItem[StringTable.CachedText1301()] = NationalCode;
                            bidItem[StringTable.ebs()] = pQPriPreClose;

                            bids.Add(bidItem);
                        }

                        body[StringTable.CachedText1021()] = bids;

                        body.Remove(StringTable.CachedText1271());
                    }

                    e.SetJson(header);

                    viewRoot.onTransactionReceived(b, e);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // the JS function might not be defined.
            }
        }

        /// <summary>
        /// Parses one summary record of 33 tokens, not a list, and writes its fields straight into
        /// the body instead of an array. Several values are stored twice, raw and × 100, and two
        /// nested objects are built from groups of three values. For example, len4..len6 = 7, 8,
        /// 2550 give a nested object holding 7, 8, 2550, 8 again, and 25, because the division by
        /// 100 is integer division and truncates.
        /// </summary>
        public virtual void ParseSummaryRecord(ClientBase b, IMessage d)
        {
            try
            {
                if (d is TransactionArgs)
                {
                    TransactionArgs e = (TransactionArgs) d;
                    JObject header = e.GetJson();

                    JObject body = (JObject) header[StringTable.StringAt639()];

                    String bid = (String) body[StringTable.CachedText1271()];
                    if (bid != null)
                    {

                        char[] seperator = { '|' };

                        String[] tokens = bid.Split(seperator);
                        int index = 0;
                        String BidPX = tokens[index++];
                        String AskPX = tokens[index++];
                        int BidSize = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        int BidCount = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        int BidIndx = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        float BidOLP = Single.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        long BidOLV = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        long BidPrevSize = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        long AskPrevPx = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        int BidPrevPx = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        int TradePx = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        int AskSize = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        float AskOLP = Single.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        int AskCount = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        int AskIndx = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        long AskOLV = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        long CTQty = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        long CTProDelta1 = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        long CTProDelta2 = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        int CTProDelta3 = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        int CTProDelta4 = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        int CTProDelta5 = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        int BidPrevDelta = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        int BidPrevDelta2 = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        int BidPrevDelta3 = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        long len2 = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        long len3 = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        long len4 = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        long len5 = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        long len6 = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        long AskPrevDelta = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        long AskPre2Delta = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                        long AskPrevDelta2 = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);

                        body[StringTable.CachedText994()] = BidSize;
                        body[StringTable.CachedText1160()] = BidCount;
                        body[StringTable.CachedText1269()] = BidIndx;
                        body[StringTable.CachedText1270()] = BidOLP;
                        body[StringTable.ebt()] = BidOLV;
                        // Scaled copies are written first; the raw copies of the same values are
                        // written near the end of the method under their own keys.
                        body[StringTable.ebd()] = (BidPrevSize * 100);
                        body[StringTable.StringAt810()] = AskPrevPx;
                        body[StringTable.ebu()] = BidPrevPx;
                        body[StringTable.ebv()] = TradePx;
                        body[StringTable.ebw()] = AskSize;
                        body[StringTable.ebx()] = AskOLP;
                        body[StringTable.eby()] = AskCount;
                        body[StringTable.ebz()] = AskIndx;
                        body[StringTable.eca()] = (AskOLV * 100);
                        
                        body[StringTable.ecb()] = (CTQty * 100);
                        body[StringTable.ecc()] = (CTProDelta1 * 100);
                        body[StringTable.ecd()] = (CTProDelta2 * 100);
                        body[StringTable.ece()] = CTProDelta3;
                        body[StringTable.ecf()] = BidPrevDelta2;
                        body[StringTable.ecg()] = CTProDelta5;
                        body[StringTable.ech()] = CTProDelta4;
                        body[StringTable.eci()] = BidPrevDelta;
                        body[StringTable.ecj()] = BidPrevDelta3;
                        body[StringTable.eck()] = len2;
                        body[StringTable.ecl()] = len3;

                        JObject BidPrevDeltaItem = new JObject();
                        BidPrevDeltaItem[StringTable.ebt()] = len4;
                        BidPrevDeltaItem[StringTable.eav()] = len5;
                        BidPrevDeltaItem[StringTable.ecm()] = len6;
                        BidPrevDeltaItem[StringTable.eas()] = len5;
                        BidPrevDeltaItem[StringTable.ebi()] = (len6 / 100);
                        body[StringTable.ecn()] = BidPrevDeltaItem;

                        JObject AskPrevDeltaItem = new JObject();
                        AskPrevDeltaItem[StringTable.ebt()] = AskPrevDelta;
                        AskPrevDeltaItem[StringTable.eav()] = AskPre2Delta;
                        AskPrevDeltaItem[StringTable.ecm()] = AskPrevDelta2;
                        AskPrevDeltaItem[StringTable.eas()] = AskPre2Delta;
                        AskPrevDeltaItem[StringTable.ebi()] = (AskPrevDelta2 / 100);
                        body[StringTable.eco()] = AskPrevDeltaItem;

                        body[StringTable.eas()] = BidPrevSize;
                        body[StringTable.ebi()] = (AskPrevPx / 100);
                        body[StringTable.ecp()] = AskOLV;
                        body[StringTable.ecq()] = CTQty;
                        body[StringTable.ecr()] = CTProDelta1;
                        body[StringTable.ecs()] = CTProDelta2;

                        body.Remove(StringTable.CachedText1271());
                    }

                    e.SetJson(header);

                    viewRoot.onTransactionReceived(b, e);
                }
            }
            catch (Exception e)
            {
                // the JS function might not be defined.
            }
        }

        /// <summary>
        /// Parses a score record of 12 tokens into flat body fields, with AccVol and DealQty also
        /// stored × 100 and BidBrokerLotQty / 100 as an integer. There is no null check on the
        /// string, so a body without it ends in the outer catch and is not forwarded.
        /// </summary>
        public virtual void ParseScoreRecord(ClientBase b, IMessage d)
        {
            try
            {
                if (d is TransactionArgs)
                {
                    TransactionArgs e = (TransactionArgs) d;
                    JObject header = e.GetJson();

                    JObject body = (JObject) header[StringTable.StringAt639()];

                    String bid = (String) body[StringTable.CachedText1271()];

                    char[] seperator = { '|' };

                    String[] tokens = bid.Split(seperator);
                    int index = 0;
                    String BidPX = tokens[index++];
                    float AvgPrice = Single.Parse(tokens[index++], CultureInfo.InvariantCulture);
                    int BidBrokerID = Int32.Parse(tokens[index++], CultureInfo.InvariantCulture);
                    float BidBrokerPrice = Single.Parse(tokens[index++], CultureInfo.InvariantCulture);
                    float BidBrokerLotPrice = Single.Parse(tokens[index++], CultureInfo.InvariantCulture);
                    long AccVol = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                    long BidBrokerLotQty = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);
                    float BidPrice = Single.Parse(tokens[index++], CultureInfo.InvariantCulture);
                    float PreAvgPrice = Single.Parse(tokens[index++], CultureInfo.InvariantCulture);
                    float AskPrice = Single.Parse(tokens[index++], CultureInfo.InvariantCulture);
                    float AskBrokerLotPrice = Single.Parse(tokens[index++], CultureInfo.InvariantCulture);
                    long DealQty = Int64.Parse(tokens[index++], CultureInfo.InvariantCulture);

                    body[StringTable.CachedText994()] = AvgPrice;
                    body[StringTable.CachedText1160()] = BidBrokerID;
                    body[StringTable.CachedText1269()] = BidBrokerPrice;
                    body[StringTable.CachedText1270()] = BidBrokerLotPrice;
                    body[StringTable.ebd()] = (AccVol * 100);
                    body[StringTable.StringAt810()] = BidBrokerLotQty;
                    body[StringTable.ecg()] = PreAvgPrice;
                    body[StringTable.ech()] = BidPrice;
                    body[StringTable.eci()] = AskPrice;
                    body[StringTable.ebu()] = AskBrokerLotPrice;
                    body[StringTable.ect()] = (DealQty * 100);
                    body[StringTable.eas()] = AccVol;
                    body[StringTable.ebi()] = (BidBrokerLotQty / 100);
                    body[StringTable.ecu()] = DealQty;

                    e.SetJson(header);

                    viewRoot.onTransactionReceived(b, e);
                }

                // Runs for every message type; a message that is not a TransactionArgs reaches the
                // view unchanged through this call.
                viewRoot.onTransactionReceived(b, d);
            }
            catch (Exception e)
            {
                // the JS function might not be defined.
            }
        }

        /// <summary>
        /// Only the ids returned by Subscribe are kept, and they are used for unsubscribing on
        /// close.
        /// </summary>
        public void registerPushScreen(MPEViewRoot b, List<String> d)
        {
            pushIds.AddRange(formMain.Subscribe(d, (Form) this));
        }

        /// <summary>
        /// Each id returned by Unsubscribe is taken out of pushIds; ids that are not returned stay
        /// in the list.
        /// </summary>
        public void unregisterPushScreen(MPEViewRoot b, List<String> d)
        {
            List<String> unmatchsID = formMain.Unsubscribe(d, this);
            foreach (String s in unmatchsID)
            {
                pushIds.Remove(s);
            }
        }

        /// <summary>
        /// This and the callbacks that follow pass view requests straight to the main window, so
        /// each of them needs formMain to be set.
        /// </summary>
        public void onPINExpired(MPEViewRoot b)
        {
            formMain.ShowLoginDialog();
        }

        public void ApplyFontScale(MPEViewRoot b, float w)
        {
            formMain.ApplyScale(w);
        }

        public void onRealtimeChanged(MPEViewRoot b, bool e)
        {
            formMain.SetAllWindowsVisible(e);
        }

        public void onShowPINChanged(MPEViewRoot b, bool e)
        {
            formMain.SetAllWindowsPassword(e);
        }

        public void onMaxScreenChanged(MPEViewRoot b, String pCurrentForm)
        {
            formMain.RebuildTabs(pCurrentForm);
        }

        /// <summary>
        /// Used by onParseSize to cap a layout's height to the client height the main window
        /// reports.
        /// </summary>
        public JObject getClientSize()
        {
            return formMain.GetLocationInfo();
        }

        public JArray getQuickMenu()
        {
            return formMain.GetScreens();
        }

        public void onDeleteQuickMenu(int pIndex)
        {
            formMain.DeleteQuickMenu(pIndex);
        }

        public void onAddQuickMenu(String pContent)
        {
            formMain.AddQuickMenu(pContent);
        }

        public void onUpQuickMenu(int pIndex)
        {
            formMain.MoveQuickMenuUp(pIndex);
        }

        public void onDownQuickMenu(int pIndex)
        {
            formMain.MoveQuickMenuDown(pIndex);
        }

        public void UpdateQuickMenu()
        {
            if (viewRoot != null)
            {
                viewRoot.updateQuickMenu();
            }
        }

        /// <summary>
        /// Read by WndProc; false until a parse call enables it.
        /// </summary>
        public bool Resizable
        {
            get { return resizableFlag; }
        }

        /// <summary>
        /// Sets a new view scale and resizes the window to match. The scale is pixels per point
        /// times f / 4; at 96 dpi with f = 3 that is 96 / 72 × 0.75 = 1.0. f is also stored in the
        /// DataContext. The window becomes the scaled content size plus 4 px wide and 32 px tall.
        /// </summary>
        public void ApplyScale(float f)
        {
            Graphics graphics = this.CreateGraphics();
            float dpiX = graphics.DpiX;
            float pixelperpoint = dpiX / 72f;
            float scale = pixelperpoint * f / 4f;

            if (hostContext is DataContext)
            {
                DataContext handler = (DataContext) hostContext;
                handler.SetValue(StringTable.CachedText1279(), f);
            }

            viewRoot.setScale(scale);

            int height = AttributeReader.ToPixels(scale, baseWidth);
            int linearLayoutHeight = AttributeReader.ToPixels(scale, baseHeight);

            int width = AttributeReader.ToPixels(scale, contentWidth);
            int layoutHeight = AttributeReader.ToPixels(scale, contentHeight);

            Size = new Size(width + 4, layoutHeight + 30 + 2);
            graphics.Dispose();
        }

        public void OpenLayoutInTab(ScreenTitleBar b)
        {
            formMain.SetTopBarText(layoutName);
        }

        /// <summary>
        /// Opens an independent copy of this layout, offset 40 px. It has no ParentScreen, so it
        /// stays open when this window closes and sends no result here. It starts maximized when
        /// docked in a MainForm and this slot's screenCount flag is set.
        /// </summary>
        public void DuplicateScreen(ScreenTitleBar b)
        {
            LayoutScreenForm ema = new LayoutScreenForm(viewRoot.getMPEContext(), layoutName);
            ema.MdiParent = MdiParent;
            ema.formMain = formMain;
            ema.ScreenNo = ScreenNo;

            Point ena = Location;
            ena.X += 40;
            ena.Y += 40;
            ema.Location = ena;

            if (MdiParent is MainForm)
            {
                if (formMain.screenCount[ScreenNo])
                {
                    ema.Maximize();
                }
            }

            formMain.dockableForms.Add(ema);
            ema.Show();
        }

        /// <summary>
        /// Invoke runs the indicator update on the form's UI thread and waits for it to finish, so
        /// network callbacks can report from any thread.
        /// </summary>
        public void onNetworkStart()
        {
            this.Invoke(new UiAction(ShowLoadingIndicator));
        }

        private delegate void UiAction();

        /// <summary>
        /// Places the loading picture 6 px to the right of the title text, so it follows titles of
        /// any length.
        /// </summary>
        public void ShowLoadingIndicator()
        {
            titleBar.LoadingPicture.Left = titleBar.LabelTitle.Left + titleBar.LabelTitle.Width + 6;
            titleBar.LoadingPicture.Visible = true;
        }

        public void HideLoadingIndicator()
        {
            titleBar.LoadingPicture.Visible = false;
        }

        /// <summary>
        /// Freezes the view behind a faded image. Nothing happens before stage 3 or without a view.
        /// Only the outermost call draws; nested calls just raise the count, which ReleaseSnapshot
        /// must match call for call. The previous bitmap is disposed first so that at most one is
        /// held.
        /// </summary>
        public void CaptureSnapshot()
        {
            if (viewRoot == null)
            {
                return;
            }

            if (loadStage < 3)
            {
                return;
            }

            if (snapshotCount == 0)
            {
                try
                {
                    if (snapshotBitmap != null)
                    {
                        snapshotBitmap.Dispose();
                    }
                }
                catch (Exception e)
                {
                }

                snapshotBitmap = null;

                // Renders the view at its current pixel size; the unfaded copy is disposed once
                // the faded one exists.
                Bitmap originalBitmap = new Bitmap(viewRoot.Width, viewRoot.Height);

                viewRoot.DrawToBitmap(originalBitmap, viewRoot.ClientRectangle);

                snapshotBitmap = ApplyColorMatrix(originalBitmap, fadeMatrix);

                originalBitmap.Dispose();

                snapshotPicture.BackgroundImage = snapshotBitmap;
                snapshotPicture.Visible = true;
                snapshotPicture.BringToFront();
            }

            snapshotCount++;
        }

        /// <summary>
        /// Draws the source into a new 32-bit ARGB bitmap through the matrix. The caller owns the
        /// result and still owns the source.
        /// </summary>
        private static Bitmap ApplyColorMatrix(Bitmap original, ColorMatrix matrix)
        {
            Bitmap resultImage = new Bitmap(original.Width, original.Height, PixelFormat.Format32bppArgb);
            using (Graphics graphics = Graphics.FromImage(resultImage))
            {
                ImageAttributes attributes = new ImageAttributes();
                attributes.SetColorMatrix(matrix);
                graphics.DrawImage(original, new Rectangle(0, 0, original.Width, original.Height), 0, 0,
                    original.Width, original.Height, GraphicsUnit.Pixel, attributes);
            }
            return resultImage;
        }

        public void onNetworkStop()
        {
            this.Invoke(new UiAction(HideLoadingIndicator));
        }

        /// <summary>
        /// The count never drops below zero, so extra releases do nothing. The faded bitmap stays
        /// allocated until the next outermost capture or Dispose.
        /// </summary>
        public void ReleaseSnapshot()
        {
            snapshotCount--;

            if (snapshotCount < 0)
            {
                snapshotCount = 0;
            }

            if (snapshotCount == 0)
            {
                snapshotPicture.Visible = false;
            }
        }

        public void onMessageBoxInternalError()
        {
            formMain.ShowRateLimitDialog();
        }

        public void onMessageBoxError(String pM)
        {
            formMain.ShowThrottledMessage(pM);
        }

        public void onMessageBoxClose(String pLayoutName)
        {
            formMain.ShowInfoDialog(pLayoutName);
        }

        /// <summary>
        /// Both disclaimers are opened modeless, so the screen stays usable while they are shown.
        /// </summary>
        public void showSOLNORIARecommendDisclaimer(MPEViewRoot b)
        {
            DisclaimerForm disclaimerDialog = new DisclaimerForm(1);
            disclaimerDialog.Show();
        }

        public void showAIMLRecommendDisclaimer(MPEViewRoot b)
        {
            DisclaimerForm disclaimerDialog = new DisclaimerForm(2);
            disclaimerDialog.Show();
        }

        /// <summary>
        /// Toggles between docked in the main window and a free window. Docking restores the bounds
        /// saved when the window was detached, or, if maximized, fills the parent from (20, 20).
        /// Detaching a maximized window fills the monitor's working area and keeps the normal
        /// bounds for the next dock; a normal window saves its current bounds. The main window is
        /// told the state only when docking.
        /// </summary>
        public void ToggleMdiParent(ScreenTitleBar b)
        {
            if (MdiParent == null)
            {
                MdiParent = formMain;
                normalPoint = detachedLocation;
                normalSize = detachedSize;
                if (isMaximized)
                {
                    Location = new Point(20, 20);
                    Size = this.Parent.ClientSize;
                    formMain.SetScreenWindowState(this, FormWindowState.Maximized);
                }
                else
                {
                    Location = normalPoint;
                    Size = normalSize;
                    formMain.SetScreenWindowState(this, FormWindowState.Normal);
                }
            }
            else
            {
                if (isMaximized)
                {
                    Screen screen = Screen.FromControl(this);
                    Rectangle workingArea = screen.WorkingArea;

                    Location = workingArea.Location;
                    Size = workingArea.Size;

                    detachedLocation = normalPoint;
                    detachedSize = normalSize;
                }
                else
                {
                    detachedLocation = Location;
                    detachedSize = Size;
                }

                MdiParent = null;
            }
        }

        public void onThemeChanged(MPEViewRoot b)
        {
            bool repaint = true;
            formMain.SetToolbarMode(repaint);
        }

        /// <summary>
        /// A docked window's Location is relative to its parent, so it is converted to screen
        /// coordinates; a detached window's Location already is.
        /// </summary>
        public Point getScreenLocation()
        {
            if (MdiParent == null)
            {
                return Location;
            }
            else
            {
                return Parent.PointToScreen(Location);
            }
        }

        public override String ToString()
        {
            return guidText;
        }

        /// <summary>
        /// Runs a fixed script from the string table in the view.
        /// </summary>
        public void RunStartupScript()
        {
            viewRoot.executeScript(StringTable.ecv());
        }

        public IntPtr getHandle()
        {
            return Handle;
        }

        public void setFontSize(SOLNORIAViewRoot b, float size)
        {
        }

        public void setFontSize(MPEViewRoot b, String size)
        {
        }

        /// <summary>
        /// KeyPreview (set in the constructor) lets the form see Escape before focused child
        /// controls do, so Escape closes the window from anywhere in the view, without the
        /// close-confirmation prompt.
        /// </summary>
        private void OnFormKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }

        public void CaptureScreen(ScreenTitleBar bem)
        {
            viewRoot.screenCapture();
        }

        /// <summary>
        /// Overwrites any earlier value stored for the same key.
        /// </summary>
        public void setLocalPreference(String e, String f)
        {
            localPreferences[e] = f;
        }

        /// <summary>
        /// A missing key throws KeyNotFoundException, which is caught, so the default f is
        /// returned; for example, ("x", "0") on an empty store gives "0".
        /// </summary>
        public String getLocalPreference(String e, String f)
        {
            try
            {
                return localPreferences[e];
            }
            catch (Exception ex)
            {
                return f;
            }
        }

        /// <summary>
        /// Wraps the command between two table strings before the view executes it; failures are
        /// ignored.
        /// </summary>
        public void RunCommand(String pCommand)
        {
            String command = StringTable.ecw() + pCommand + StringTable.GetString176();
            try
            {
                viewRoot.executeCommand(command);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Returns the table default when the view's command throws.
        /// </summary>
        public String GetCommandResult()
        {
            String result = StringTable.GetString3();
            try
            {
                result = viewRoot.executeCommand(StringTable.ecx());
            }
            catch (Exception e)
            {
            }

            return result;
        }

        /// <summary>
        /// These static helpers reach the shared view of the most recently constructed form. Errors
        /// from the two action helpers are swallowed, but the getters below are not guarded and
        /// throw if no form has been constructed yet.
        /// </summary>
        public static void RunSharedCommand(String pCommand)
        {
            try
            {
                sharedViewRoot.executeCommand(pCommand);
            }
            catch (Exception e)
            {
            }
        }

        public static void ShowSharedScreen(String pLayoutName, bool pAlert, bool pModal, bool pParent2)
        {
            try
            {
                sharedViewRoot.showScreen(pLayoutName, pAlert, pModal, pParent2);
            }
            catch (Exception e)
            {
            }
        }

        public static JObject GetSharedLoginInfo()
        {
            return sharedViewRoot.getLoginInfo();
        }

        public static String GetSharedIp()
        {
            return sharedViewRoot.getIP();
        }

        public static String GetSharedMedia()
        {
            return sharedViewRoot.getMedia();
        }

        public static String GetSharedDeviceIp()
        {
            return sharedViewRoot.getDeviceInfoIP();
        }

        /// <summary>
        /// The snapshot bitmap belongs to this form and is released here, together with the
        /// component container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && snapshotBitmap != null)
            {
                snapshotBitmap.Dispose();
            }

            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the 30 px title bar at (2, 2) and the hidden snapshot overlay at (2, 32), inside
        /// a borderless, manually positioned form that is not shown in the taskbar; it also wires
        /// Escape handling through KeyDown.
        /// </summary>
        private void InitializeComponent()
        {
            this.snapshotPicture = new PictureBox();
            this.titleBar = new ScreenTitleBar();
            ((ISupportInitialize) this.snapshotPicture).BeginInit();
            this.SuspendLayout();
            // 
            // snapshotPicture
            // 
            this.snapshotPicture.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.snapshotPicture.BackColor = Color.Black;
            this.snapshotPicture.BackgroundImageLayout = ImageLayout.Stretch;
            this.snapshotPicture.Location = new Point(2, 32);
            this.snapshotPicture.Name = StringTable.ecy();
            this.snapshotPicture.Size = new Size(658, 372);
            this.snapshotPicture.TabIndex = 1;
            this.snapshotPicture.TabStop = false;
            this.snapshotPicture.Visible = false;
            // 
            // titleBar
            // 
            this.titleBar.ActionDelegate = null;
            this.titleBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.titleBar.BackColor = Color.FromArgb(46, 52, 66);
            this.titleBar.Location = new Point(2, 2);
            this.titleBar.Margin = new Padding(3, 4, 3, 4);
            this.titleBar.Name = StringTable.ecz();
            this.titleBar.Size = new Size(658, 30);
            this.titleBar.TabIndex = 0;
            // 
            // LayoutScreenForm
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(100, 100, 100);
            this.ClientSize = new Size(662, 406);
            this.Controls.Add(this.snapshotPicture);
            this.Controls.Add(this.titleBar);
            this.DoubleBuffered = true;
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximumSize = new Size(65536, 65536);
            this.Name = StringTable.eda();
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = StringTable.edb();
            this.KeyDown += new KeyEventHandler(this.OnFormKeyDown);
            ((ISupportInitialize) this.snapshotPicture).EndInit();
            this.ResumeLayout(false);
        }
    }
}
