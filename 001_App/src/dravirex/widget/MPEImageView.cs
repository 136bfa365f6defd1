using System.Drawing;
using System.IO;
using System.Xml;
using App.Controls2;
using AppContext = App.Controls2.AppContext;

namespace dravirex.widget {
    /// <summary>
    /// Shows the image named by src (a file path, or a name in the context's image resources)
    /// stretched over its padded bounds; wrap_content takes the image's size at the view's scale.
    /// </summary>
    public class MPEImageView : MPEView {
        protected Image image;
        protected string src;

        public MPEImageView(AppContext context, float scale) : base(context, scale) {
        }

        public MPEImageView(AppContext context, XmlAttributeCollection attrs, float scale) : base(context, attrs, scale) {
            string src = AttributeReader.GetAttribute(attrs, "mpe", "src");
            if (src != null) {
                set_src(src);
            }
        }

        public string get_src() {
            return src;
        }

        public void set_src(string src) {
            this.src = src;
            string path = File.Exists(src) ? src : context.getResourcePath("image", src);
            image = File.Exists(path) ? Image.FromFile(path) : null;
            requestLayout();
        }

        protected override void onMeasure(int widthMeasureSpec, int heightMeasureSpec) {
            int width = image == null ? 0 : AttributeReader.ToPixels(scale, image.Width);
            int height = image == null ? 0 : AttributeReader.ToPixels(scale, image.Height);
            setMeasuredDimension(resolveSize(width + padding.Left + padding.Right, widthMeasureSpec),
                resolveSize(height + padding.Top + padding.Bottom, heightMeasureSpec));
        }

        protected override void onPaint(Graphics g) {
            base.onPaint(g);
            if (image != null) {
                g.DrawImage(image, padding.Left, padding.Top, size.Width - padding.Left - padding.Right, size.Height - padding.Top - padding.Bottom);
            }
        }
    }
}
