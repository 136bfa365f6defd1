/*
 * The disclaimer window a screen opens before showing recommendations: a read-only text box for
 * the disclaimer and a button that closes the window. The disclaimer texts are not in the tree, so
 * the box stays empty and the kind the screens pass (1 or 2) picks nothing.
 */
using System.Drawing;
using System.Windows.Forms;

namespace App.Controls2
{
    public class DisclaimerForm : Form
    {
        public DisclaimerForm(int kind)
        {
            TextBox txtDisclaimer = new TextBox();
            txtDisclaimer.Multiline = true;
            txtDisclaimer.ReadOnly = true;
            txtDisclaimer.ScrollBars = ScrollBars.Vertical;
            txtDisclaimer.Bounds = new Rectangle(15, 15, 420, 220);
            Button btnOk = new Button();
            btnOk.Bounds = new Rectangle(182, 245, 86, 29);
            btnOk.Click += (s, e) => Close();
            Controls.Add(txtDisclaimer);
            Controls.Add(btnOk);
            AcceptButton = btnOk;
            ClientSize = new Size(450, 290);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
        }
    }
}
