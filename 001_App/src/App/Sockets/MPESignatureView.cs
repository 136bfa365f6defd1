using System.Drawing;
using System.Xml;
using App.Sockets;
using dravirex.widget;
using AppContext = App.Controls2.AppContext;

namespace mpeservice
{
    /// <summary>
    /// A layout view that holds a SignaturePad and places it over its padded area.
    /// </summary>
    public class MPESignatureView : MPEView
    {
        private SignaturePad pad;

        public MPESignatureView(AppContext context, float scale)
            : base(context, scale)
        {
        }

        public MPESignatureView(AppContext context, XmlAttributeCollection attrs, float scale)
            : base(context, attrs, scale)
        {
        }

        protected override void initialize()
        {
            base.initialize();

            set_interaction(true);

            pad = new SignaturePad(this);
        }

        public override void dispose(bool disposing)
        {
            if (disposing && pad.Parent != null)
            {
                pad.Dispose();
            }

            base.dispose(disposing);
        }

        protected override void onLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.onLayout(changed, left, top, right, bottom);

            if (pad.Parent == null && rootViewDelegate != null)
            {
                rootViewDelegate.addOriginalView(pad);
            }

            pad.Location = new Point(absoluteLocation.X + padding.Left, absoluteLocation.Y + padding.Top);
            pad.Size = new Size(size.Width - padding.Left - padding.Right, size.Height - padding.Top - padding.Bottom);
        }
    }
}
