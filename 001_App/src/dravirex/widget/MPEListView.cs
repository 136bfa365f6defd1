/*
 * A list of rows drawn by a native InternalListView laid over the root at the view's padded
 * bounds. layout names the row layout; items is an array of row objects whose keys are ids of
 * views in that layout and whose values are the properties to set on them. Picking a row
 * selects it and runs the onSelect script with the list's id and the row index.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using Newtonsoft.Json.Linq;
using dravirex.widget.inter;
using App.Controls2;
using AppContext = App.Controls2.AppContext;

namespace dravirex.widget {
    public class MPEListView : MPEView {
        protected InternalListView listView;
        protected string onSelect;

        public MPEListView(AppContext context, float scale) : base(context, scale) {
        }

        public MPEListView(AppContext context, XmlAttributeCollection attrs, float scale) : base(context, attrs, scale) {
            string layout = AttributeReader.GetAttribute(attrs, "mpe", "layout");
            if (layout != null) {
                listView.setLayout(layout);
            }
            onSelect = AttributeReader.GetAttribute(attrs, "mpe", "onSelect");
        }

        protected override void initialize() {
            base.initialize();
            listView = new InternalListView(this);
            listView.setMPEContext(context);
            listView.setScale(scale);
        }

        public override void dispose(bool disposing) {
            if (disposing) {
                listView.Dispose();   // also takes it off the root it is laid over
            }
            base.dispose(disposing);
        }

        public void set_items(JArray items) {
            List<InternalListView.CellItem> rows = new List<InternalListView.CellItem>();
            foreach (JToken item in items) {
                rows.Add(new InternalListView.CellItem((JObject)item));
            }
            listView.setList(rows);
        }

        public void onSelectItem(int index) {
            listView.setSelectedIndex(index);
            if (onSelect != null) {
                executeScript(onSelect + "(\"" + get_id() + "\",\"" + index + "\")");
            }
        }

        protected override void onLayout(bool changed, int left, int top, int right, int bottom) {
            base.onLayout(changed, left, top, right, bottom);
            if (rootViewDelegate != null) {
                if (listView.Parent == null) {
                    rootViewDelegate.addOriginalView(listView);
                }
                listView.SetBounds(absoluteLocation.X + padding.Left, absoluteLocation.Y + padding.Top,
                    size.Width - padding.Left - padding.Right, size.Height - padding.Top - padding.Bottom);
            }
        }
    }
}
