/*
 * The main window's top bar. The first row shows the version text, the active screen's text, the
 * open and order notice buttons and the window buttons; the second row the ten screen slots, the
 * search box, the new-window and font buttons; the third row the screen tabs (TabPanel) between
 * two scroll buttons. Every action goes to ActionDelegate. The quick-menu entries (GetScreens) are
 * kept in the session's preferences under the key given to Setup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Screens;

namespace App.Controls2
{
    public class TopBar : UserControl
    {
        public interface IActionListener
        {
            void Minimize(TopBar bar);

            void ToggleMaximize(TopBar bar);

            void CloseFromBar(TopBar bar);

            void SwitchScreen(TopBar bar, int screenNo);

            void OpenByName(TopBar bar, string name);

            void OpenNewWindow(TopBar bar);

            void ChooseFont(TopBar bar);

            void ScrollBarLeft(TopBar bar);

            void ScrollBarRight(TopBar bar);

            void RefreshQuickMenus(TopBar bar);
        }

        public IActionListener ActionDelegate;
        public Panel TabPanel;
        public Button ScrollLeftButton;
        public Button ScrollRightButton;

        private TerminalSession session;
        private string quickMenuKey;
        private readonly List<JObject> quickMenus = new List<JObject>();
        private readonly List<EventHandler> openClicks = new List<EventHandler>();
        private readonly List<EventHandler> orderClicks = new List<EventHandler>();
        private readonly Button[] screenButtons = new Button[10];
        private readonly List<Button> windowButtons = new List<Button>();
        private Label lblVersion;
        private Label lblText;
        private Button btnOpen;
        private Button btnOrder;
        private Button btnMax;
        private TextBox txtSearch;
        private int currentScreen = 0;
        private Color screenColor = Color.FromArgb(100, 100, 100);
        private Color subScreenColor = Color.FromArgb(128, 128, 128);

        public TopBar()
        {
            // the size the children below are placed and anchored in
            Size = new Size(1276, 113);
            lblVersion = NewLabel(new Rectangle(5, 5, 400, 20), AnchorStyles.Top | AnchorStyles.Left);
            lblText = NewLabel(new Rectangle(410, 5, 400, 20), AnchorStyles.Top | AnchorStyles.Left);
            btnOpen = NewButton(null, new Rectangle(820, 3, 150, 24), AnchorStyles.Top | AnchorStyles.Right, null);
            btnOpen.Click += (s, e) => Raise(openClicks, e);
            btnOrder = NewButton(null, new Rectangle(975, 3, 150, 24), AnchorStyles.Top | AnchorStyles.Right, null);
            btnOrder.Click += (s, e) => Raise(orderClicks, e);
            windowButtons.Add(NewButton("\u2013", new Rectangle(1176, 3, 30, 24), AnchorStyles.Top | AnchorStyles.Right, () => ActionDelegate.Minimize(this)));
            btnMax = NewButton("\u25a1", new Rectangle(1208, 3, 30, 24), AnchorStyles.Top | AnchorStyles.Right, () => ActionDelegate.ToggleMaximize(this));
            windowButtons.Add(btnMax);
            windowButtons.Add(NewButton("\u00d7", new Rectangle(1240, 3, 30, 24), AnchorStyles.Top | AnchorStyles.Right, () => ActionDelegate.CloseFromBar(this)));
            for (int i = 0; i < screenButtons.Length; i++)
            {
                int screenNo = i;
                screenButtons[i] = NewButton((i + 1).ToString(), new Rectangle(5 + i * 34, 40, 30, 30), AnchorStyles.Top | AnchorStyles.Left, () => SelectScreen(screenNo));
            }
            txtSearch = new TextBox();
            txtSearch.Bounds = new Rectangle(350, 44, 200, 23);
            txtSearch.KeyDown += OnSearchKeyDown;
            Controls.Add(txtSearch);
            windowButtons.Add(NewButton("+", new Rectangle(555, 40, 30, 30), AnchorStyles.Top | AnchorStyles.Left, () => ActionDelegate.OpenNewWindow(this)));
            windowButtons.Add(NewButton("A", new Rectangle(589, 40, 30, 30), AnchorStyles.Top | AnchorStyles.Left, () => ActionDelegate.ChooseFont(this)));
            ScrollLeftButton = NewButton("<", new Rectangle(0, 86, 20, 25), AnchorStyles.Top | AnchorStyles.Left, () => ActionDelegate.ScrollBarLeft(this));
            ScrollLeftButton.Visible = false;
            ScrollRightButton = NewButton(">", new Rectangle(1256, 86, 20, 25), AnchorStyles.Top | AnchorStyles.Right, () => ActionDelegate.ScrollBarRight(this));
            ScrollRightButton.Visible = false;
            TabPanel = new Panel();
            TabPanel.Bounds = new Rectangle(22, 86, 1232, 25);
            TabPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            TabPanel.AutoScroll = true;
            Controls.Add(TabPanel);
        }

        private Label NewLabel(Rectangle bounds, AnchorStyles anchor)
        {
            Label label = new Label();
            label.Bounds = bounds;
            label.Anchor = anchor;
            label.AutoEllipsis = true;
            Controls.Add(label);
            return label;
        }

        private Button NewButton(string text, Rectangle bounds, AnchorStyles anchor, Action action)
        {
            Button button = new Button();
            button.Text = text;
            button.Bounds = bounds;
            button.Anchor = anchor;
            button.FlatStyle = FlatStyle.Flat;
            button.FlatAppearance.BorderSize = 0;
            button.TabStop = false;
            if (action != null)
            {
                button.Click += (s, e) =>
                {
                    if (ActionDelegate != null)
                    {
                        action();
                    }
                };
            }
            Controls.Add(button);
            return button;
        }

        private void Raise(List<EventHandler> handlers, EventArgs e)
        {
            foreach (EventHandler handler in handlers.ToArray())
            {
                handler(this, e);
            }
        }

        private void OnSearchKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && ActionDelegate != null && txtSearch.Text.Length > 0)
            {
                ActionDelegate.OpenByName(this, txtSearch.Text);
                txtSearch.Text = string.Empty;
            }
        }

        /// <summary>
        /// Reads the quick-menu entries the session keeps under key.
        /// </summary>
        public void Setup(TerminalSession session, string key)
        {
            this.session = session;
            quickMenuKey = key;
            quickMenus.Clear();
            object saved = session.GetValue(key);
            try
            {
                JArray list = saved is JArray ? (JArray)saved : saved is string ? JArray.Parse((string)saved) : new JArray();
                foreach (JToken entry in list)
                {
                    if (entry is JObject)
                    {
                        quickMenus.Add((JObject)entry);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Colours the slots and the window buttons and marks the current slot.
        /// </summary>
        public void SetupButtons()
        {
            for (int i = 0; i < screenButtons.Length; i++)
            {
                screenButtons[i].BackColor = i == currentScreen ? subScreenColor : screenColor;
            }
        }

        /// <summary>
        /// The quick-menu entries; the list is live, so after changing it call SaveScreens.
        /// </summary>
        public List<JObject> GetScreens()
        {
            return quickMenus;
        }

        /// <summary>
        /// Keeps the quick-menu entries in the session's preferences and lets the screens that show
        /// them reload.
        /// </summary>
        public void SaveScreens()
        {
            session.SetValue(quickMenuKey, new JArray(quickMenus.ToArray()).ToString());
            if (ActionDelegate != null)
            {
                ActionDelegate.RefreshQuickMenus(this);
            }
        }

        public string VersionText
        {
            get { return lblVersion.Text; }
            set { lblVersion.Text = value; }
        }

        public void SetText(string text)
        {
            lblText.Text = text;
        }

        /// <summary>
        /// Selects screen slot screenNo (0 to 9) and switches the main window to it.
        /// </summary>
        public void SelectScreen(int screenNo)
        {
            if (screenNo < 0 || screenNo >= screenButtons.Length)
            {
                return;
            }
            currentScreen = screenNo;
            SetupButtons();
            if (ActionDelegate != null)
            {
                ActionDelegate.SwitchScreen(this, screenNo);
            }
        }

        /// <summary>
        /// Selects the screen slot whose button shows value.
        /// </summary>
        public void SelectScreen(string value)
        {
            for (int i = 0; i < screenButtons.Length; i++)
            {
                if (screenButtons[i].Text.Equals(value))
                {
                    SelectScreen(i);
                }
            }
        }

        public void SetCurrentScreen(int screenNo)
        {
            SelectScreen(screenNo);
        }

        /// <summary>
        /// The colour (0xRRGGBB) of the screen slots that are not selected.
        /// </summary>
        public void SetScreenColor(int rgb)
        {
            screenColor = Color.FromArgb(255, Color.FromArgb(rgb));
            SetupButtons();
        }

        /// <summary>
        /// The colour (0xRRGGBB) of the selected screen slot.
        /// </summary>
        public void SetSubScreenColor(int rgb)
        {
            subScreenColor = Color.FromArgb(255, Color.FromArgb(rgb));
            SetupButtons();
        }

        public void SetBackground(Color color)
        {
            BackColor = color;
        }

        public void SetButtonColor(Color color)
        {
            foreach (Button button in windowButtons)
            {
                button.BackColor = color;
            }
            ScrollLeftButton.BackColor = color;
            ScrollRightButton.BackColor = color;
        }

        /// <summary>
        /// The tab strip's colour, the colours of the slots and of the selected slot, and the text colour.
        /// </summary>
        public void SetColors(Color tabColor, Color slotColor, Color selectedColor, Color textColor)
        {
            TabPanel.BackColor = tabColor;
            screenColor = slotColor;
            subScreenColor = selectedColor;
            foreach (Control control in Controls)
            {
                if (!(control is TextBox))
                {
                    control.ForeColor = textColor;
                }
            }
            SetupButtons();
        }

        /// <summary>
        /// Shows or hides the maximize button.
        /// </summary>
        public void SetWindowMax(bool visible)
        {
            btnMax.Visible = visible;
        }

        public string PatchButtonOpenText
        {
            get { return btnOpen.Text; }
            set { btnOpen.Text = value; }
        }

        public bool PatchButtonOpenVisible
        {
            get { return btnOpen.Visible; }
            set { btnOpen.Visible = value; }
        }

        public string PatchButtonOrderText
        {
            get { return btnOrder.Text; }
            set { btnOrder.Text = value; }
        }

        public bool PatchButtonOrderVisible
        {
            get { return btnOrder.Visible; }
            set { btnOrder.Visible = value; }
        }

        public void SetOpenButton(string text, Color color)
        {
            btnOpen.Text = text;
            btnOpen.BackColor = color;
            btnOpen.Visible = true;
        }

        public void SetOrderButton(string text, Color color)
        {
            btnOrder.Text = text;
            btnOrder.BackColor = color;
            btnOrder.Visible = true;
        }

        public void AddOpenClick(EventHandler handler)
        {
            openClicks.Add(handler);
        }

        public void AddOrderClick(EventHandler handler)
        {
            orderClicks.Add(handler);
        }

        public void ClearOrderClick()
        {
            orderClicks.Clear();
        }

        /// <summary>
        /// Drops the open button's click actions and colour, before it is set anew.
        /// </summary>
        public void ResetOpenButton()
        {
            openClicks.Clear();
            btnOpen.BackColor = Color.Empty;
        }

        /// <summary>
        /// Drops the order button's colour, before it is set anew.
        /// </summary>
        public void ResetOrderButton()
        {
            btnOrder.BackColor = Color.Empty;
        }
    }
}
