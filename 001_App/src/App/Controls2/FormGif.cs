/*
 * The loading window laid over the main window while the first screens load. A click on it, or
 * Dismiss, closes it.
 */
using System;
using System.Windows.Forms;
using Screens;

namespace BrareRa
{
    public class FormGif : Form
    {
        public TerminalSession context;

        public FormGif()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            BackColor = System.Drawing.Color.FromArgb(44, 44, 44);
            Click += (s, e) => Dismiss();
        }

        public void Dismiss()
        {
            Close();
        }
    }
}
