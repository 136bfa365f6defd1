/*
 * A small modal message window: the title in the caption, the text above one button that closes
 * the window with DialogResult.OK (Enter and Escape close it too).
 */
using System.Drawing;
using System.Windows.Forms;

namespace App.Controls2
{
    public class MessageDialog : Form
    {
        private Label lblText;
        private Button btnOk;

        public MessageDialog(string text, string title)
        {
            lblText = new Label();
            lblText.AutoSize = true;
            lblText.MaximumSize = new Size(400, 0);
            lblText.Location = new Point(15, 15);
            lblText.Text = text;
            btnOk = new Button();
            btnOk.Size = new Size(86, 29);
            btnOk.DialogResult = DialogResult.OK;
            Controls.Add(lblText);
            Controls.Add(btnOk);
            AcceptButton = btnOk;
            CancelButton = btnOk;
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            int width = System.Math.Max(260, lblText.PreferredSize.Width + 30);
            ClientSize = new Size(width, lblText.PreferredSize.Height + 75);
            btnOk.Location = new Point((width - btnOk.Width) / 2, ClientSize.Height - 40);
        }
    }
}
