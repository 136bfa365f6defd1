/*
 * The dialog that asks for the user name, the PIN or password and its confirmation. The password
 * boxes hide their text; the caller may clear PasswordChar to show it. OK and Cancel close the
 * dialog with DialogResult.OK and DialogResult.Cancel.
 */
using System.Drawing;
using System.Windows.Forms;

namespace App.Controls2
{
    public class LoginDialog : Form
    {
        public TextBox NameBox;
        public TextBox PasswordBox;
        public TextBox ConfirmBox;
        private Button btnOk;
        private Button btnCancel;

        public LoginDialog()
        {
            NameBox = NewBox(15, '\0');
            PasswordBox = NewBox(50, '*');
            ConfirmBox = NewBox(85, '*');
            btnOk = new Button();
            btnOk.DialogResult = DialogResult.OK;
            btnOk.Bounds = new Rectangle(60, 125, 86, 29);
            btnCancel = new Button();
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Bounds = new Rectangle(155, 125, 86, 29);
            Controls.Add(btnOk);
            Controls.Add(btnCancel);
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            ClientSize = new Size(300, 170);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        private TextBox NewBox(int top, char passwordChar)
        {
            TextBox box = new TextBox();
            box.Bounds = new Rectangle(15, top, 270, 23);
            box.PasswordChar = passwordChar;
            Controls.Add(box);
            return box;
        }
    }
}
