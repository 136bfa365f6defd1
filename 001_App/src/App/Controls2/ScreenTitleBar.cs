/*
 * The title bar of a layout screen (Screens.LayoutScreenForm): the screen's title, a loading picture
 * shown while the screen waits on the network, and the screen's buttons, each of which hands the click
 * to the IScreenActions delegate. Its empty area answers hit tests with HTTRANSPARENT, so the screen
 * form beneath treats it as its caption (drag to move, double-click to maximize).
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using App.Sockets;

namespace App.Controls2
{
    public class ScreenTitleBar : UserControl
    {
        public interface IScreenActions
        {
            void CloseWithConfirmation(ScreenTitleBar b);
            void ToggleMaximize(ScreenTitleBar b);
            void Minimize(ScreenTitleBar b);
            void OpenLayoutInTab(ScreenTitleBar b);
            void DuplicateScreen(ScreenTitleBar b);
            void ToggleMdiParent(ScreenTitleBar b);
            void CaptureScreen(ScreenTitleBar b);
        }

        private const int WM_NCHITTEST = 0x84;
        private const int ButtonWidth = 30;

        // Right to left: close, maximize (beu), minimize, duplicate (bey), open in tab (bez),
        // detach (bfa), capture (bfb). Hiding bey lets the three left of it move right by its width.
        private readonly FlatButton closeButton = new FlatButton();
        public readonly FlatButton beu = new FlatButton();
        private readonly FlatButton minimizeButton = new FlatButton();
        public readonly FlatButton bey = new FlatButton();
        public readonly FlatButton bez = new FlatButton();
        public readonly FlatButton bfa = new FlatButton();
        public readonly FlatButton bfb = new FlatButton();
        public readonly ClickThroughLabel LabelTitle = new ClickThroughLabel();
        public readonly PictureBox LoadingPicture = new PictureBox();

        public IScreenActions ActionDelegate { get; set; }

        public ScreenTitleBar()
        {
            Size = new Size(658, 30);
            LabelTitle.AutoSize = true;
            LabelTitle.Location = new Point(8, 8);
            LabelTitle.BackColor = Color.Transparent;
            LoadingPicture.Size = new Size(16, 16);
            LoadingPicture.Location = new Point(8, 7);
            LoadingPicture.SizeMode = PictureBoxSizeMode.Zoom;
            LoadingPicture.Visible = false;
            Controls.Add(LabelTitle);
            Controls.Add(LoadingPicture);

            FlatButton[] buttons = { closeButton, beu, minimizeButton, bey, bez, bfa, bfb };
            string[] glyphs = { "\u00D7", "\u25A1", "_", "+", "\u21E5", "\u21F1", "\u25C9" };
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Text = glyphs[i];
                buttons[i].Size = new Size(ButtonWidth, 30);
                buttons[i].Location = new Point(Width - ButtonWidth * (i + 1), 0);
                buttons[i].Anchor = AnchorStyles.Top | AnchorStyles.Right;
                buttons[i].Cursor = Cursors.Hand;
                Controls.Add(buttons[i]);
            }

            closeButton.Click += (s, e) => { if (ActionDelegate != null) ActionDelegate.CloseWithConfirmation(this); };
            beu.Click += (s, e) => { if (ActionDelegate != null && beu.Enabled) ActionDelegate.ToggleMaximize(this); };
            minimizeButton.Click += (s, e) => { if (ActionDelegate != null) ActionDelegate.Minimize(this); };
            bey.Click += (s, e) => { if (ActionDelegate != null) ActionDelegate.DuplicateScreen(this); };
            bez.Click += (s, e) => { if (ActionDelegate != null) ActionDelegate.OpenLayoutInTab(this); };
            bfa.Click += (s, e) => { if (ActionDelegate != null) ActionDelegate.ToggleMdiParent(this); };
            bfb.Click += (s, e) => { if (ActionDelegate != null) ActionDelegate.CaptureScreen(this); };
        }

        public override string Text
        {
            get { return LabelTitle.Text; }
            set { LabelTitle.Text = value; }
        }

        /// <summary>
        /// Sets the bar's background colour.
        /// </summary>
        public void SetBackColor(Color color)
        {
            BackColor = color;
            Invalidate(true);
        }

        /// <summary>
        /// Repaints the bar and its children with the current colours.
        /// </summary>
        public void SetBackColor()
        {
            SetBackColor(BackColor);
        }

        /// <summary>
        /// Sets the colour of the title and the button glyphs.
        /// </summary>
        public void SetForeColor(Color color)
        {
            foreach (Control c in Controls)
            {
                c.ForeColor = color;
            }
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_NCHITTEST)
                m.Result = (IntPtr)(-1);
            else
                base.WndProc(ref m);
        }
    }
}
