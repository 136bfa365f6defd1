/*
 * A text field with a dropdown list. The items are row objects for the list's row layout
 * (ITEM_LAYOUT, whose text view has the id "textview"), e.g. {"textview":{"text":"A1","tag":"A1|x"}}.
 * Clicking the box or the arrow at its right edge opens the dropdown, a native BorderView laid
 * over the root below the box; picking a row goes through set_selectIndex, which copies the row's
 * text, closes the dropdown and runs the onSelect script with the box's id.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Newtonsoft.Json.Linq;
using dravirex.widget.inter;
using App.Controls2;
using AppContext = App.Controls2.AppContext;

namespace dravirex.widget {
    public class MPEComboBox : MPEFrameLayout, MPEView.OnClickListener {
        public const string ITEM_LAYOUT = "combobox_item";
        public const int ARROW_WIDTH = 16;

        /// <summary>
        /// The dropdown: a bordered control holding the InternalListView of the items.
        /// </summary>
        public class BorderView : Control {
            private InternalListView list;

            public BorderView(MPEComboBox owner) {
                Padding = new Padding(1);
                BackColor = Color.Gray;
                list = new InternalListView(owner);
                list.setMPEContext(owner.getContext());
                list.setScale(owner.getScale());
                list.setLayout(ITEM_LAYOUT);
                list.Dock = DockStyle.Fill;
                Controls.Add(list);
            }

            public InternalListView getDropdownList() {
                return list;
            }

            public int getSelectedIndex() {
                return list.getSelectedIndex();
            }

            public void resetSelected() {
                list.setSelectedIndex(-1);
            }
        }

        protected MPETextField textField;
        protected BorderView borderView;
        protected string text = "";
        protected bool editable = false;
        protected string onSelect;
        protected JArray items = new JArray();
        protected int dropdownWidth = 0;

        public MPEComboBox(AppContext context, float scale) : base(context, scale) {
        }

        public MPEComboBox(AppContext context, XmlAttributeCollection attrs, float scale) : base(context, attrs, scale) {
            string editable = AttributeReader.GetAttribute(attrs, "mpe", "editable");
            if (editable != null) {
                set_editable(bool.Parse(editable));
            }
            string text = AttributeReader.GetAttribute(attrs, "mpe", "text");
            if (text != null) {
                set_text(text);
            }
            onSelect = AttributeReader.GetAttribute(attrs, "mpe", "onSelect");
        }

        protected override void initialize() {
            base.initialize();
            interaction = true;
            textField = new MPETextField(context, scale);
            textField.set_editable(false);
            FrameLayoutParams lp = new FrameLayoutParams(LayoutParams.MATCH_PARENT, LayoutParams.WRAP_CONTENT, scale);
            lp.set_layout_marginRight(ARROW_WIDTH);
            lp.gravity = Gravity.CENTER_VERTICAL;
            addView(textField, lp);
            setOnClickListener(this);
            borderView = new BorderView(this);
        }

        public override void dispose(bool disposing) {
            if (disposing) {
                borderView.Dispose();   // also takes it off the root it is laid over
            }
            base.dispose(disposing);
        }

        protected override void onPaint(Graphics g) {
            base.onPaint(g);
            // The dropdown arrow, centred in the strip the text field leaves free at the right.
            float arrow = AttributeReader.ToPixels(scale, ARROW_WIDTH);
            float x = size.Width - arrow / 2f;
            float y = size.Height / 2f;
            float half = arrow / 4f;
            g.FillPolygon(Brushes.DimGray, new PointF[] { new PointF(x - half, y - half / 2f), new PointF(x + half, y - half / 2f), new PointF(x, y + half / 2f) });
        }

        public virtual string get_text() {
            return text;
        }

        public virtual void set_text(string text) {
            this.text = text;
            textField.set_text(text);
        }

        public bool get_editable() {
            return editable;
        }

        public void set_editable(bool editable) {
            this.editable = editable;
            textField.set_editable(editable);
        }

        public void set_dropdownWidth(float dropdownWidth) {
            this.dropdownWidth = AttributeReader.ToPixels(scale, dropdownWidth);
        }

        public void set_maxLength(int maxLength) {
            textField.getTextBox().MaxLength = maxLength;
        }

        public void set_focus(bool focus) {
            if (focus) {
                textField.getTextBox().Focus();
            }
        }

        /// <summary>
        /// Replaces the items without changing the text or the current selection; the dropdown
        /// shows them from the next applyDropdownList.
        /// </summary>
        public void setItemsWithoutSelection(JArray items) {
            this.items = items;
        }

        public void applyDropdownList() {
            List<InternalListView.CellItem> rows = new List<InternalListView.CellItem>();
            foreach (JToken item in items) {
                rows.Add(new InternalListView.CellItem((JObject)item));
            }
            borderView.getDropdownList().setList(rows);
        }

        public virtual void set_selectIndex(int index) {
            if (index >= 0 && index < items.Count) {
                set_text((string)items[index]["textview"]["text"]);
            }
            if (borderView.Parent != null && rootViewDelegate != null) {
                rootViewDelegate.removeOriginalView(borderView);
            }
            if (onSelect != null) {
                executeScript(onSelect + "(\"" + get_id() + "\")");
            }
        }

        public virtual void onClickView(MPEView v) {
            clickButton();
        }

        public void onDoubleClickView(MPEView v) {
        }

        /// <summary>
        /// Opens the dropdown below the box, as wide as the box or dropdownWidth if wider, and
        /// as tall as its rows up to 200 units; a second click closes it.
        /// </summary>
        protected virtual void clickButton() {
            if (rootViewDelegate == null) {
                return;
            }
            if (borderView.Parent != null) {
                rootViewDelegate.removeOriginalView(borderView);
                return;
            }
            InternalListView list = borderView.getDropdownList();
            int maxHeight = AttributeReader.ToPixels(scale, 200);
            rootViewDelegate.addOriginalView(borderView);
            borderView.SetBounds(absoluteLocation.X, absoluteLocation.Y + size.Height - 1, Math.Max(size.Width, dropdownWidth), maxHeight);
            list.forceMeasureList();
            list.postLayout();
            borderView.Height = Math.Min(maxHeight, list.getTotalHeight() + 2);
        }
    }
}
