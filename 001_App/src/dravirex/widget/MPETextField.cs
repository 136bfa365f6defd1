/*
 * A text view whose text is edited in a native InternalTextBox laid over the root view at the
 * view's padded bounds. While it is not editable the box is taken off the root and the text is
 * painted like a label.
 */
using System.Drawing;
using System.Xml;
using dravirex.widget.inter;
using App.Controls2;
using AppContext = App.Controls2.AppContext;

namespace dravirex.widget {
    public class MPETextField : MPETextView {
        public bool password = false;
        protected bool editable = true;

        public MPETextField(AppContext context, float scale) : base(context, scale) {
        }

        public MPETextField(AppContext context, XmlAttributeCollection attrs, float scale) : base(context, attrs, scale) {
            if (text != null) {
                textBox.Text = text;
            }
            string password = AttributeReader.GetAttribute(attrs, "mpe", "password");
            if (password != null) {
                set_password(bool.Parse(password));
            }
        }

        protected override void initialize() {
            base.initialize();
            textBox = new InternalTextBox(this);
            textBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            textBox.TextChanged += (sender, e) => text = textBox.Text;
        }

        public override void dispose(bool disposing) {
            if (disposing) {
                textBox.Dispose();   // also takes it off the root it is laid over
            }
            base.dispose(disposing);
        }

        public System.Windows.Forms.TextBox getTextBox() {
            return textBox;
        }

        public new string get_text() {
            return textBox.Text;
        }

        public new void set_text(string text) {
            base.set_text(text);
            textBox.Text = text;
        }

        public void set_password(bool password) {
            this.password = password;
            textBox.PasswordChar = password ? '*' : '\0';
        }

        public void set_editable(bool editable) {
            this.editable = editable;
            if (!editable && textBox.Parent != null && rootViewDelegate != null) {
                rootViewDelegate.removeOriginalView(textBox);
            }
            requestLayout();
        }

        protected override void onLayout(bool changed, int left, int top, int right, int bottom) {
            base.onLayout(changed, left, top, right, bottom);
            if (editable && rootViewDelegate != null) {
                if (textBox.Parent == null) {
                    rootViewDelegate.addOriginalView(textBox);
                }
                textBox.Font = font;
                textBox.Location = new Point(absoluteLocation.X + padding.Left, absoluteLocation.Y + padding.Top);
                textBox.Size = new Size(size.Width - padding.Left - padding.Right, size.Height - padding.Top - padding.Bottom);
            }
        }
    }
}
