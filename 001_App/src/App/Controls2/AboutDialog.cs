/*
 * The about window: shows the program's version above a button that closes it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace App.Controls2
{
    public class AboutDialog : Form
    {
        public AboutDialog()
        {
            Label lblVersion = new Label();
            lblVersion.AutoSize = true;
            lblVersion.Location = new Point(15, 15);
            lblVersion.Text = Application.ProductVersion;
            Button btnOk = new Button();
            btnOk.DialogResult = DialogResult.OK;
            btnOk.Bounds = new Rectangle(87, 55, 86, 29);
            Controls.Add(lblVersion);
            Controls.Add(btnOk);
            AcceptButton = btnOk;
            CancelButton = btnOk;
            ClientSize = new Size(260, 100);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }
    }
}
