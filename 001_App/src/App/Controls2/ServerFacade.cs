/*
 * The idle notice. Start shows one window owned by the main window that names the account and
 * counts down the given minutes until the idle exit; further calls while it is open do nothing.
 * Stop closes it. Its button closes it too.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using App.Sockets;

namespace App.Controls2
{
    public static class ServerFacade
    {
        private static Form window;

        public static void Start(string label, int minutes, MainForm owner)
        {
            if (window != null)
            {
                return;
            }
            DateTime end = DateTime.Now.AddMinutes(minutes);
            Label lblAccount = new Label();
            lblAccount.AutoSize = true;
            lblAccount.Location = new Point(15, 15);
            lblAccount.Text = label;
            Label lblLeft = new Label();
            lblLeft.AutoSize = true;
            lblLeft.Location = new Point(15, 40);
            Button btnOk = new Button();
            btnOk.Bounds = new Rectangle(87, 70, 86, 29);
            btnOk.Click += (s, e) => Stop();
            Timer timer = new Timer();
            timer.Interval = 1000;
            timer.Tick += (s, e) => lblLeft.Text = (end - DateTime.Now).ToString(@"mm\:ss", CultureInfo.InvariantCulture);
            window = new Form();
            window.Controls.Add(lblAccount);
            window.Controls.Add(lblLeft);
            window.Controls.Add(btnOk);
            window.ClientSize = new Size(260, 110);
            window.FormBorderStyle = FormBorderStyle.FixedDialog;
            window.MaximizeBox = false;
            window.MinimizeBox = false;
            window.ShowInTaskbar = false;
            window.StartPosition = FormStartPosition.CenterParent;
            window.TopMost = true;
            window.FormClosed += (s, e) => { timer.Dispose(); window = null; };
            timer.Start();
            window.Show(owner);
        }

        public static void Stop()
        {
            if (window != null)
            {
                window.Close();
            }
        }
    }
}
