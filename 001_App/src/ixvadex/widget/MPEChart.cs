/*
 * A chart view: a stack of chart Layouts over one list of items. set_layouts takes one JSON
 * object per panel (its Layout properties, a "renderer" object whose "type" names a class in the
 * renderer namespace and holds that renderer's properties, and child "layouts"); set_items takes
 * the bars ({open, high, low, close, volume}); set_price the quote a base line may read. The last
 * "count" items are shown (all when 0). Panels with a positive visibleRatio get that share of the
 * height, the others share the rest; the value labels stand on the side that "alignment" names.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

using Newtonsoft.Json.Linq;

using dravirex.widget;
using App.Controls2;
using ixvadex.widget.inter.chart;
using ixvadex.widget.inter.chart.renderer;

using AppContext = App.Controls2.AppContext;

namespace ixvadex.widget {
    public class MPEChart : MPEView {
        public enum Alignment { LEFT, RIGHT }

        private List<Layout> layouts = new List<Layout>();
        private List<Item> items = new List<Item>();
        private Price price = null;
        private int count = 0;
        private Alignment alignment = Alignment.RIGHT;
        private float valueWidthDP = 50;

        public MPEChart(AppContext context, float scale) : base(context, scale) {
        }

        public MPEChart(AppContext context, XmlAttributeCollection attrs, float scale) : base(context, attrs, scale) {
            string alignment = AttributeReader.GetAttribute(attrs, "mpe", "alignment");
            if (alignment != null) {
                set_alignment(alignment);
            }
            string count = AttributeReader.GetAttribute(attrs, "mpe", "count");
            if (count != null) {
                set_count(int.Parse(count));
            }
        }

        public void set_alignment(string alignment) {
            this.alignment = (Alignment)Enum.Parse(typeof(Alignment), alignment, true);
            invalidate();
        }

        public void set_count(int count) {
            this.count = count;
            invalidate();
        }

        public void set_layouts(JArray array) {
            layouts.Clear();
            foreach (JObject json in array) {
                layouts.Add(createLayout(json));
            }
            build();
        }

        public void set_items(JArray array) {
            items = array.ToObject<List<Item>>();
            build();
        }

        public void set_price(JObject json) {
            price = json.ToObject<Price>();
            foreach (Layout layout in layouts) {
                layout.price = price;
            }
            invalidate();
        }

        private Layout createLayout(JObject json) {
            Layout layout = new Layout();
            layout.setProperties(json);
            JObject properties = json["renderer"] as JObject;
            if (properties != null) {
                Renderer renderer = (Renderer)Activator.CreateInstance(System.Type.GetType("ixvadex.widget.inter.chart.renderer." + (string)properties["type"]));
                renderer.setProperties(properties);
                layout.renderer = renderer;
            }
            JArray children = json["layouts"] as JArray;
            if (children != null) {
                foreach (JObject child in children) {
                    layout.addLayout(createLayout(child));
                }
            }
            return layout;
        }

        /// <summary>
        /// Adds the future items the calculators ask for, runs every calculator over the items and
        /// repaints.
        /// </summary>
        private void build() {
            items.RemoveAll(item => item.future);
            int future = 0;
            foreach (Layout layout in layouts) {
                layout.price = price;
                future = Math.Max(future, layout.futureRange());
            }
            for (int i = 0; i < future; ++i) {
                items.Add(new Item { future = true });
            }
            foreach (Layout layout in layouts) {
                layout.build(items);
                layout.futureBuild(items);
            }
            invalidate();
        }

        protected override void onPaint(Graphics g) {
            base.onPaint(g);

            int shown = count > 0 ? count : items.Count;
            if (shown <= 0) {
                return;
            }
            int cursor = items.Count - shown;

            float valueWidth = AttributeReader.ToPixels(scale, valueWidthDP);
            float width = size.Width - padding.Horizontal - valueWidth;
            float x = padding.Left + (alignment == Alignment.LEFT ? valueWidth : 0);
            float valueX = alignment == Alignment.LEFT ? padding.Left : x + width;

            float total = size.Height - padding.Vertical;
            float rest = total;
            int shared = 0;
            foreach (Layout layout in layouts) {
                if (layout.property.visibility.Equals("gone")) continue;
                if (layout.property.visibleRatio > 0) rest -= total * layout.property.visibleRatio;
                else shared++;
            }

            float y = padding.Top;
            foreach (Layout layout in layouts) {
                if (layout.property.visibility.Equals("gone")) {
                    continue;
                }
                float height = layout.property.visibleRatio > 0 ? total * layout.property.visibleRatio : rest / shared;

                layout.calculateRange(items, cursor, shown);
                layout.calculateValues(height);
                layout.drawValueLine(g, x, y, width, height);
                layout.drawBaseLine(g, x, y, width, height);
                layout.drawItem(g, items, cursor, shown, x, y, width, height);
                layout.drawPainter(g, items, cursor, shown, x, y, width, height);
                layout.drawValue(g, valueX, y, valueWidth, height, alignment);
                layout.drawStatus(g, x, y, width, height);
                y += height;
            }
        }
    }
}
