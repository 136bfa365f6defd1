/*
 * A toast for a server notice: title and text in a small borderless window that PopupAnimator
 * slides in at the bottom right of the screen. It closes by itself after the given number of
 * seconds; a click closes it and tells Listener, which acts on GetAction and GetLink.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Controls2
{
    public interface IPopupListener
    {
        void OnPopupClosed(ServerCall popup);
    }

    public class ServerCall : Form
    {
        private static Color backColor = Color.FromArgb(44, 44, 44);
        private static Color foreColor = Color.White;

        private readonly int action;
        private readonly string link;
        private readonly PopupAnimator.AnimationMethod method;
        private readonly PopupAnimator.AnimationDirection direction;
        private readonly Timer lifeTimer;

        public IPopupListener Listener;

        public ServerCall(string title, string text, int seconds, PopupAnimator.AnimationMethod method, PopupAnimator.AnimationDirection direction)
            : this(title, text, 0, null, seconds, method, direction)
        {
        }

        public ServerCall(string title, string text, int action, string link, int seconds, PopupAnimator.AnimationMethod method, PopupAnimator.AnimationDirection direction)
        {
            this.action = action;
            this.link = link;
            Label lblTitle = new Label();
            lblTitle.Bounds = new Rectangle(10, 8, 300, 20);
            lblTitle.Font = new Font(Font, FontStyle.Bold);
            lblTitle.Text = title;
            Label lblText = new Label();
            lblText.Bounds = new Rectangle(10, 32, 300, 70);
            lblText.Text = text;
            foreach (Label label in new Label[] { lblTitle, lblText })
            {
                label.ForeColor = foreColor;
                label.Click += OnPopupClick;
                Controls.Add(label);
            }
            BackColor = backColor;
            ClientSize = new Size(320, 110);
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            TopMost = true;
            Click += OnPopupClick;
            this.method = method;
            this.direction = direction;
            lifeTimer = new Timer();
            lifeTimer.Interval = Math.Max(1, seconds) * 1000;
            lifeTimer.Tick += (s, e) => Close();
        }

        /// <summary>
        /// The four named light themes give light toasts, any other theme dark ones.
        /// </summary>
        public static void ApplyTheme(string themeName)
        {
            bool dark = !(App.Strings.StringTable.GetString7().Equals(themeName) || App.Strings.StringTable.GetString8().Equals(themeName) || App.Strings.StringTable.GetString9().Equals(themeName) || App.Strings.StringTable.GetString10().Equals(themeName));
            backColor = dark ? Color.FromArgb(44, 44, 44) : Color.FromArgb(231, 231, 231);
            foreColor = dark ? Color.White : Color.Black;
        }

        public void Popup()
        {
            PopupAnimator.Show(this, method, direction);
            lifeTimer.Start();
        }

        public int GetAction()
        {
            return action;
        }

        public string GetLink()
        {
            return link;
        }

        private void OnPopupClick(object sender, EventArgs e)
        {
            Close();
            if (Listener != null)
            {
                Listener.OnPopupClosed(this);
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            lifeTimer.Dispose();
            base.OnFormClosed(e);
        }
    }
}
