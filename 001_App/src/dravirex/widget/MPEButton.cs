using System.Xml;
using AppContext = App.Controls2.AppContext;

namespace dravirex.widget {
    /// <summary>
    /// A text view that takes part in hit testing, so clicks reach its onClick script and its
    /// click listener.
    /// </summary>
    public class MPEButton : MPETextView {
        public MPEButton(AppContext context, float scale) : base(context, scale) {
        }

        public MPEButton(AppContext context, XmlAttributeCollection attrs, float scale) : base(context, attrs, scale) {
        }

        protected override void initialize() {
            base.initialize();
            interaction = true;
        }
    }
}
