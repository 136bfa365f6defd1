/*
 * Keeps a tree of chart layers that share one value range and draws them into one panel. The build
 * passes run each renderer's calculator over the items, but only calculators whose future flag
 * matches the current pass. calculateRange then finds the highest and lowest values of the visible
 * items, rounds them, adds the base line and, unless projection is on, copies the result down to
 * the child layers. calculateValues must run after that, because it turns the range into label
 * values, which drawValueLine and drawValue then read. The mouse handlers create a painter,
 * stretch it while dragging and keep it once the button is released.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Globalization;

using ixvadex.widget.inter.chart.calculator;
using ixvadex.widget.inter.chart.painter;
using ixvadex.widget.inter.chart.renderer;

using Newtonsoft.Json.Linq;

namespace ixvadex.widget.inter.chart
{
    /// <summary>
    /// A node may hold one renderer and any number of child layouts; the node with no parent is the
    /// primary one, and the range, price, base value and formatter setters pass their value on to
    /// every child.
    /// </summary>
    public class Layout : Element
    {
        /// <summary>
        /// Settings loaded from JSON; each layout owns one, but the property getter returns the
        /// root's instance, while code that reads _property directly uses the layout's own.
        /// </summary>
        public class Property
        {
            /// <summary>
            /// "gone" keeps the layer out of the range and the drawing; any other value that is not
            /// "visible" still counts toward the range but is not drawn.
            /// </summary>
            public string visibility = "visible";

            public float visibleRatio = -1;

            public bool valueEnabled = true;
            
            public string valueFormatter = "";
            
            public Color valueLineColor = Interpreter.colorFromARGB((uint)0xB4808080);
            
            public bool valueLeaderLineEnabled = true;
            
            public float valueLineThickness = 1;
            
            /// <summary>
            /// Upper limit on the number of label steps; calculateValues uses it to pick the step
            /// size in the step-based mode.
            /// </summary>
            public int maximumValueCount = 15;

            /// <summary>
            /// Zero selects step-based label values; a positive count gives evenly spaced lines
            /// that include both the highest and the lowest value.
            /// </summary>
            public int numberOfFixedValueLine = 0;
            
            public double baseLineValue = 0;
            
            public bool baseLineEnabled = false;
            
            /// <summary>
            /// When true, the range is made symmetric around the base value.
            /// </summary>
            public bool baseLineRevision = false;
            
            /// <summary>
            /// None means the fixed baseLineValue is used; any other type is read from price when a
            /// price is set.
            /// </summary>
            public Price.Type baseLineValueType = Price.Type.None;
            
            public Color baseLineColor = Interpreter.colorFromARGB((uint)0xFF8D8D8D);
            
            public bool baseLineDash = false;
            
            public float baseLineThickness = 2;

            /// <summary>
            /// When false, a range centred on the base line is clamped so it never goes below zero.
            /// </summary>
            public bool baseLineNegativeEnabled = false;

            /// <summary>
            /// When true, calculateRange does not copy its range to the children, so each child
            /// keeps the range it found for its own items.
            /// </summary>
            public bool projection = false;
        }

        private string _identifier;
        private Layout _parent;
        private Layout.Property _property;

        /// <summary>
        /// Value range of this layer; initializeRange resets it, each item widens it, and every
        /// drawing and mouse mapping scales against it.
        /// </summary>
        private double _highest;
        private double _lowest;
        private float _visibleRatio;

        private string _valueFormatter;
        /// <summary>
        /// Label and grid values from calculateValues, read by drawValueLine and drawValue.
        /// </summary>
        private List<double> _values = new List<double>();
        private Font _valueFont = new Font("Arial", 8, FontStyle.Regular);

        /// <summary>
        /// Picks which calculators run in the current build pass; the setter pushes the value to
        /// every descendant.
        /// </summary>
        private bool _futureBuilding = false;

        /// <summary>
        /// One pen for all line drawing; each draw method sets its dash style and colour before
        /// use.
        /// </summary>
        private Pen _valueLinePen = new Pen(Color.Gray);
        private SolidBrush _brush = new SolidBrush(Color.White);

        private Renderer _renderer = null;

        private List<Layout> _layouts = new List<Layout>();
        /// <summary>
        /// Finished annotations; the one still being dragged is kept apart in _currentPainter until
        /// mouseUp.
        /// </summary>
        private List<Painter> _painters = new List<Painter>();
        private Painter _currentPainter = null;
        
        /// <summary>
        /// Class name, inside the painter namespace, of the annotation to create on the next
        /// mouseDown; null turns drawing of annotations off.
        /// </summary>
        private string _painter = null;

        public Layout()
        {
            // A unique identifier, so that recursiveLayout can find this node anywhere in the
            // tree.
            _identifier = Guid.NewGuid().ToString();
            _property = new Property();
        }

        public bool futureBuilding
        {
            get { return _futureBuilding; }
            set
            {
                _futureBuilding = value;
                foreach (Layout layout in _layouts) layout.futureBuilding = _futureBuilding;
            }
        }
        
        public void setParentInternal(Layout parent)
        {
            _parent = parent;
        }
        
        public Property property
        {
            // Walks up the parent chain, so every descendant shares the root's settings object.
            get
            {
                if (_parent == null) return _property;
                return _parent.property;
            }
        }

        public string valueFormatter
        {
            get { return _valueFormatter; }
            set
            {
                _valueFormatter = value;
                foreach (Layout layout in _layouts) layout.valueFormatter = _valueFormatter;
            }
        }

        public List<Layout> layouts
        {
            get { return _layouts; }
        }

        public Price price
        {
            get { return _price; }
            set
            {
                // Passed on to children and to the renderer so that the whole tree works from the
                // same price.
                _price = value;

                foreach (Layout layout in _layouts) layout.price = _price;
                if (_renderer != null) _renderer.price = _price;
            }
        }

        public double baseValue
        {
            get { return _baseValue; }
            set
            {
                // Passed down so that every renderer in the tree draws against the same base
                // value.
                _baseValue = value;

                foreach (Layout layout in _layouts) layout.baseValue = _baseValue;
                if (_renderer != null) _renderer.baseValue = _baseValue;
            }
        }

        public Renderer renderer
        {
            get { return _renderer; }
            set { _renderer = value; }
        }

        public bool isPrimary
        {
            get
            {
                if (_parent == null) return true;
                return false;
            }
        }

        public float visibleRatio
        {
            get { return _visibleRatio; }
            set { _visibleRatio = value; }
        }

        public double highest
        {
            get { return _highest; }
            set
            {
                _highest = value;
                foreach (Layout layout in _layouts) layout.highest = _highest;
            }
        }

        public double lowest
        {
            get { return _lowest; }
            set
            {
                _lowest = value;
                foreach (Layout layout in _layouts) layout.lowest = _lowest;
            }
        }

        public void setPainter(string painter)
        {
            _painter = painter;
        }
        
        public void clearPainter()
        {
            _currentPainter = null;
            _painters.Clear();
        }

        /// <summary>
        /// Applies only the keys that are present; note the key names that differ from the fields:
        /// "valueFormat" sets valueFormatter and baseLine."fixed" sets baseLineValue.
        /// </summary>
        public override void setProperties(JObject properties)
        {
            base.setProperties(properties);

            if (properties["visibility"] != null) _property.visibility = (string)properties["visibility"];
            if (properties["visibleRatio"] != null) _property.visibleRatio = (float)properties["visibleRatio"];

            if (properties["valueEnabled"] != null) _property.valueEnabled = (bool)properties["valueEnabled"];
            if (properties["textSize"] != null)
            {
                float size = (float)properties["textSize"];
                // The font is replaced instead of resized; its height also sets the minimum label
                // spacing in calculateValues.
                _valueFont = new Font("Arial", size, FontStyle.Regular);
            }
            if (properties["valueFormat"] != null) _property.valueFormatter = (string)properties["valueFormat"];
            if (properties["valueLineColor"] != null) _property.valueLineColor = Interpreter.colorFromARGB((uint)properties["valueLineColor"]);
            if (properties["valueLeaderLineEnabled"] != null) _property.valueLeaderLineEnabled = (bool)properties["valueLeaderLineEnabled"];

            if (properties["maximumValueCount"] != null) _property.maximumValueCount = (int)properties["maximumValueCount"];
            if (properties["numberOfFixedValueLine"] != null) _property.numberOfFixedValueLine = (int)properties["numberOfFixedValueLine"];

            if (properties["projection"] != null) _property.projection = (bool)properties["projection"];

            if (properties["baseLine"] != null)
            {
                JObject baseLine = (JObject)properties["baseLine"];
                if (baseLine["enabled"] != null) _property.baseLineEnabled = (bool)baseLine["enabled"];
                if (baseLine["revision"] != null) _property.baseLineRevision = (bool)baseLine["revision"];
                // Enum.Parse with this overload is case-sensitive, so the string must match a
                // Price.Type member name exactly or it throws.
                if (baseLine["variable"] != null) _property.baseLineValueType = (Price.Type)Enum.Parse(typeof(Price.Type), (string)baseLine["variable"]);
                if (baseLine["color"] != null) _property.baseLineColor = Interpreter.colorFromARGB((uint)baseLine["color"]);
                if (baseLine["dash"] != null) _property.baseLineDash = (bool)baseLine["dash"];
                if (baseLine["thickness"] != null) _property.baseLineThickness = (float)baseLine["thickness"];
                if (baseLine["fixed"] != null) _property.baseLineValue = (double)baseLine["fixed"];
                if (baseLine["negativeEnabled"] != null) _property.baseLineNegativeEnabled = (bool)baseLine["negativeEnabled"];
            }
        }

        /// <summary>
        /// Setting the parent makes the child's property getter resolve to this tree's root
        /// settings.
        /// </summary>
        public void addLayout(Layout layout)
        {
            layout._parent = this;
            _layouts.Add(layout);
        }

        public void removeLayout(Layout layout)
        {
            layout._parent = null;
            _layouts.Remove(layout);
        }

        /// <summary>
        /// Depth-first search that returns the first node whose identifier matches, or null.
        /// </summary>
        public Layout recursiveLayout(string id)
        {
            if (_identifier == id) return this;

            Layout found = null;

            foreach (Layout layout in _layouts)
            {
                found = layout.recursiveLayout(id);
                if (found != null) break;
            }

            return found;
        }

        /// <summary>
        /// Depth-first: a layer's own renderer comes before any renderer of its children.
        /// </summary>
        public Renderer firstRenderer()
        {
            if (_renderer != null) return _renderer;

            Renderer found = null;

            foreach (Layout layout in _layouts)
            {
                found = layout.firstRenderer();
                if (found != null) break;
            }

            return found;
        }

        /// <summary>
        /// The largest future range any calculator in the subtree asks for, or 0 if none has a
        /// calculator.
        /// </summary>
        public int futureRange()
        {
            int inc = 0;
            Calculator calc = null;
            if(_renderer != null ) calc = _renderer.calculator;
            if (calc != null) inc = calc.futureRange();
            foreach (Layout layout in _layouts)
            {
                inc = Math.Max(inc, layout.futureRange());
            }
            return inc;
        }

        private void preBuild(List<Item> items)
        {
            Calculator calc = null;
            if(_renderer != null ) calc = _renderer.calculator;
            // Only calculators whose future flag equals the current pass run, so one walk over the
            // tree serves both build and futureBuild.
            if (calc != null)
            {
                if(calc.future == _futureBuilding)
                {
                    calc.preBuild(items);
                }
            }
            foreach (Layout layout in _layouts) layout.preBuild(items);
        }

        private void building(List<Item> items, int current)
        {
            Calculator calc = null;
            if(_renderer != null ) calc = _renderer.calculator;
            if (calc != null)
            {
                if(calc.future == _futureBuilding)
                {
                    calc.building(items, current);
                }
            }
            foreach (Layout layout in _layouts) layout.building(items, current);
        }

        private void postBuild(List<Item> items)
        {
            Calculator calc = null;
            if(_renderer != null ) calc = _renderer.calculator;
            if (calc != null)
            {
                if(calc.future == _futureBuilding)
                {
                    calc.postBuild(items);
                }
            }
            foreach (Layout layout in _layouts) layout.postBuild(items);
        }

        /// <summary>
        /// Runs each matching calculator's whole-list build once, before the per-item passes.
        /// </summary>
        private void buildingOnce(List<Item> items)
        {
            Calculator calc = null;
            if(_renderer != null ) calc = _renderer.calculator;
            if (calc != null)
            {
                if(calc.future == _futureBuilding)
                {
                    calc.build(items);
                }
            }
            foreach (Layout layout in _layouts) layout.buildingOnce(items);
        }
        
        
        /// <summary>
        /// Order matters: the future flag is set for the whole tree first, then build, preBuild,
        /// building for each index from 0 upward, and postBuild.
        /// </summary>
        public void build(List<Item> items)
        {
            futureBuilding = false;

            buildingOnce(items);

            preBuild(items);
            for (int i = 0; i < items.Count; ++i) {
                building(items, i);
            }
            postBuild(items);
        }
        

        /// <summary>
        /// The same sequence as build, but only calculators marked as future run.
        /// </summary>
        public void futureBuild(List<Item> items)
        {
            futureBuilding = true;

            buildingOnce(items);

            preBuild(items);
            for (int i = 0; i < items.Count; ++i) {
                building(items, i);
            }
            postBuild(items);
        }

        private void initializeRange()
        {
            // The range starts at the sentinels, so the first item sets both bounds; calculators
            // reset their own range here too.
            _highest = _NEGATIVE_INFINITY;
            _lowest = _POSITIVE_INFINITY;

            if (_renderer != null)
            {
                if(_renderer.calculator != null)
                {
                    _renderer.calculator.initializeRange();
                }
            }

            foreach (Layout layout in _layouts) layout.initializeRange();
        }

        /// <summary>
        /// Widens this layer's range by one item, first with the renderer's item type, then with
        /// its calculator's values, and finally merges every child's range.
        /// </summary>
        private void calculateRange(Item item)
        {
            if (_property.visibility.Equals("gone"))
            {
                return;
            }
            
            if (_renderer != null)
            {
                _highest = item.maximum(_highest, _renderer.itemType, _renderer.calculatorId);
                _lowest = item.minimum(_lowest, _renderer.itemType, _renderer.calculatorId);

                if (_renderer.calculator != null)
                {
                    _highest = _renderer.calculator.maximum(_highest, item);
                    _lowest = _renderer.calculator.minimum(_lowest, item);

                    _renderer.calculator.calculateRangeInItem(item);
                }
            }

            foreach (Layout layout in _layouts)
            {
                layout.calculateRange(item);

                // Children's ranges count toward the parent, so an overlay that reaches beyond the
                // main series still fits.
                _highest = Math.Max(_highest, layout.highest);
                _lowest = Math.Min(_lowest, layout.lowest);
            }

            if (isPrimary && _renderer == null && _layouts.Count > 0)
            {
                Layout first = _layouts[0];
                _highest = Math.Max(_highest, first.highest);
                _lowest = Math.Min(_lowest, first.lowest);
            }
        }

        /// <summary>
        /// Computes the range over items[cursor, cursor+count), then rounds it, adds the base line
        /// and hands the result to the children.
        /// </summary>
        public void calculateRange(List<Item> items, int cursor, int count)
        {
            if (_property.visibility.Equals("gone"))
            {
                return;
            }
            
            // With no items in view the earlier range stays as it was.
            if (count <= 0)
                return;

            initializeRange();

            int end = cursor + count;
            if (end > items.Count)
                end = items.Count;

            for (int i = cursor; i < end; ++i)
            {
                // A negative cursor (view scrolled before the first item) simply skips the indices
                // below zero.
                if (i < 0)
                {
                    continue;
                }

                if (i >= items.Count)
                    break;

                calculateRange(items[i]);
            }

            double baseValue = 0;
            // The base value is pulled into the range so that its line is always on screen.
            if (_property.baseLineEnabled)
            {
                baseValue = _property.baseLineValue;
                if (_property.baseLineValueType != Price.Type.None)
                {
                    if(price != null) baseValue = price.valueForType(_property.baseLineValueType);
                }

                _highest = Math.Max(_highest, baseValue);
                _lowest = Math.Min(_lowest, baseValue);
            }

            // Rounds to two significant digits and keeps a result only when it widens the range: a
            // highest of 1260 gives 1300 and is kept, while a lowest of 1234.5 gives 1200 and is
            // kept; Math.Round uses banker's rounding, so 12.5 becomes 12.
            double round_highest = _highest;
            double round_lowest = _lowest;

            int l = 0;

            if (_highest > 0)
            {
                l = numberLength((long)_highest);
                float k = (float)Math.Pow(10, l - 1);
                round_highest = Math.Round(_highest * (10 / k)) * (k / 10);
            }

            if (_lowest > 0)
            {
                l = numberLength((long)_lowest);
                float k = (float)Math.Pow(10, l - 1);
                round_lowest = Math.Round(_lowest * (10 / k)) * (k / 10);
            }

            if (round_highest > _highest) _highest = round_highest;
            if (round_lowest < _lowest) _lowest = round_lowest;

            // A flat range would divide by zero when scaling, so it is spread by 25%: 100 and 100
            // become 125 and 75; a range that is 0 at both ends stays 0.
            if(_highest == _lowest)
            {
                _highest += _highest * 0.25;
                _lowest -= _lowest * 0.25;
            }

            if (_property.baseLineEnabled && _property.baseLineRevision)
            {
                // Centres the range on the base value: with base 50, highest 80 and lowest 40, the
                // larger distance is 30, so the range becomes 20 to 80.
                double f = Math.Abs(baseValue - _highest);
                double s = Math.Abs(baseValue - _lowest);
                double m = Math.Max(f, s);

                _highest = baseValue + m;
                _lowest = baseValue - m;

                if (!_property.baseLineNegativeEnabled)
                {
                    if (_lowest < 0) _lowest = 0;
                }
            } 
            
            this.baseValue = baseValue;
            
            // Without projection every child gets the parent's range, so all layers share one
            // vertical scale.
            if(!_property.projection)
            {
                foreach (Layout layout in _layouts)
                {
                    layout.highest = _highest;
                    layout.lowest = _lowest;
                    layout.baseValue = baseValue;
                }
            }
        }

        /// <summary>
        /// Fills _values with label values for the current range, thinned so neighbouring labels
        /// are more than one font height apart at this pixel height.
        /// </summary>
        public void calculateValues(float height)
        {
            // A zero or negative height leaves the previous labels unchanged.
            if (height <= 0) return;

            double round_highest = _highest;
            double round_lowest = _lowest;

            int l = 0;

            if (_highest > 0)
            {
                l = numberLength((long)_highest);
                float k = (float)Math.Pow(10, l - 1);
                round_highest = Math.Round(_highest * (10 / k)) * (k / 10);
            }

            if (_lowest > 0)
            {
                l = numberLength((long)_lowest);
                float k = (float)Math.Pow(10, l - 1);
                round_lowest = Math.Round(_lowest * (10 / k)) * (k / 10);
            }

            _values.Clear();

            if(_property.numberOfFixedValueLine > 0)
            {
                // Fixed mode: with 5 lines the step is 0.25, so the values are highest, then 25%,
                // 50% and 75% of the range above lowest, then lowest; with 1 line only highest is
                // added.
                _values.Add(_highest);

                double fs = 1.0 / (_property.numberOfFixedValueLine - 1);
                for(int i = 0; i < _property.numberOfFixedValueLine - 2; ++i)
                {
                    double fr = fs + (fs * i);
                    double v = _lowest + (_highest - _lowest) * fr;
                    _values.Add(v);
                }

                if(_property.numberOfFixedValueLine > 1) _values.Add(_lowest);
            }
            else
            {
                // Picks the smallest step of 1, 2, 2.5, 5 or 10 × 10^(digits−2) that gives no more
                // than maximumValueCount steps: for 1000 to 9800, k is 100 and 8800 needs too many
                // steps at 100, 200, 250 and 500, so the step is 1000.
                double diff = round_highest - round_lowest;

                l = numberLength((long)_highest);
                float k = (float)Math.Pow(10, l - 2);

                double ratio = 0;

                if (property.maximumValueCount >= (int)(diff / (1 * k)))
                    ratio = 1 * k;
                else if (property.maximumValueCount >= (int)(diff / (2 * k)))
                    ratio = 2 * k;
                else if (property.maximumValueCount >= (int)(diff / (2.5 * k)))
                    ratio = 2.5 * k;
                else if (property.maximumValueCount >= (int)(diff / (5 * k)))
                    ratio = 5 * k;
                else
                    ratio = 10 * k;

                // Label count is the number of whole steps plus one; in the example above,
                // (int)(8.8 + 1) = 9 labels from 1000 to 9000, starting at the rounded lowest.
                int maximum = (int)(diff / ratio + 1);

                double current = round_lowest;
                for (int i = 0; i < maximum; ++i)
                {
                    _values.Add(current);
                    current += ratio;
                }

                // Converts value spacing into pixel spacing (d pixels per unit) and halves the
                // labels until two neighbours are more than one font height apart.
                float h = _valueFont.Height;
                float d = (float)(height / (highest - lowest));
                while (true)
                {
                    if (_values.Count <= 1)
                    {
                        break;
                    }

                    double y0 = (_values[0] - highest) * -d;
                    double y1 = (_values[1] - highest) * -d;

                    double dy = y0 - y1;
                    if (dy > h)
                    {
                        break;
                    }

                    List<double> newValues = new List<double>();

                    for (int j = 0; j < _values.Count - 1; ++j)
                    {
                        // Keeps odd indices and never the last one: nine labels 1000..9000 become
                        // 2000, 4000, 6000 and 8000.
                        if (j % 2 == 1) newValues.Add(_values[j]);
                    }

                    _values = newValues;
                }

                if (_property.baseLineEnabled)
                {
                    // Removes every label whose y lies within one font height of the base line, on
                    // either side, so the base label drawn in drawValue is not overlapped.
                    float yb = (float)((baseValue - _highest) * -d);
                    while (true)
                    {
                        bool found = false;
                        foreach (double v in _values)
                        {
                            double yv = (v - _highest) * -d;

                            if (yv > yb && yv <= yb + h)
                            {
                                found = true;
                                _values.Remove(v);
                                // The break restarts the scan after each removal, because changing
                                // the list inside its foreach would throw.
                                break;
                            }

                            if (yv + h > yb && yv + h <= yb + h)
                            {
                                found = true;
                                _values.Remove(v);
                                break;
                            }

                        }
                        if (!found)
                        {
                            break;
                        }
                        if (_values.Count <= 0)
                        {
                            break;
                        }
                    }
                }

                // If thinning left one label or none, the rounded bounds are added so the axis
                // still has labels, unless a bound is still at its sentinel.
                if (_values.Count <= 1)
                {
                    if (round_highest > _NEGATIVE_INFINITY) _values.Add(round_highest);
                    if (round_lowest < _POSITIVE_INFINITY) _values.Add(round_lowest);
                }
            }
        }

        public void drawValueLine(Graphics graphics, float x, float y, float width, float height)
        {
            if (_property.valueEnabled)
            {
                float diff = (float)(_highest - _lowest);

                float ySize = 0;
                if (diff != 0) ySize = height / diff;

                _valueLinePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                _valueLinePen.Color = property.valueLineColor;
                _valueLinePen.Width = property.valueLineThickness;

                foreach (double d in _values)
                {
                    // Maps a value to pixels with highest at y and lowest at y+height: for 100 to
                    // 200 over 300 px, 150 lands at y+150.
                    float coord = y + (float)((d - highest) * -ySize);

                    graphics.DrawLine(_valueLinePen, x, coord, x + width, coord);
                }
            }
        }

        public void drawBaseLine(Graphics graphics, float x, float y, float width, float height)
        {
            // The line is drawn only when value labels are also on; it is solid or dashed and uses
            // the base line's own colour and thickness.
            if (_property.baseLineEnabled && _property.valueEnabled)
            {
                float diff = (float)(_highest - _lowest);

                float ySize = 0;
                if (diff != 0) ySize = height / diff;

                _valueLinePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                _valueLinePen.Color = property.valueLineColor;

                if (_property.baseLineEnabled)
                {
                    float coord = (float)((baseValue - _highest) * -ySize);
                    float left_x = x;
                    float left_y = y + coord;
                    float right_x = x + width;
                    float right_y = y + coord;

                    if (_property.baseLineDash) _valueLinePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    else _valueLinePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                    _valueLinePen.Width = _property.baseLineThickness;

                    _valueLinePen.Color = _property.baseLineColor;

                    graphics.DrawLine(_valueLinePen, left_x, left_y, right_x, right_y);
                }
            }
        }

        public void drawItem(Graphics graphics, List<Item> items, int cursor, int count, float x, float y, float width, float height)
        {
            float diff = (float)(highest - lowest);

            float yRatio = 0;
            if (diff != 0) yRatio = height / diff;

            // The renderer gets its boundary even when the layer is not visible, and only the
            // drawing itself is skipped.
            if (_renderer != null)
            {
                _renderer.setBoundary(items, cursor, count, _highest, _lowest, x, y, width, height);
            }

            if (!_property.visibility.Equals("visible"))
            {
                return;
            }
            
            if (_renderer != null)
            {
                _renderer.draw(graphics, items, cursor, count, _highest, _lowest, x, y, width, height);
            }
     
            for (int i = 0; i < _layouts.Count; ++i)
            {
                _layouts[i].drawItem(graphics, items, cursor, count, x, y, width, height);
            }
        }
       
        public void drawPainter(Graphics graphics, List<Item> items, int cursor, int count, float x, float y, float width, float height)
        {
            float diff = (float)(highest - lowest);

            float yRatio = 0;
            if (diff != 0) yRatio = height / diff;

            // Finished annotations are drawn first and the one being dragged last, so it appears
            // on top.
            for (int i = 0; i < _painters.Count; ++i)
            {
                _painters[i].setBoundary(items, cursor, count, _highest, _lowest, x, y, width, height);
                _painters[i].draw(graphics, items, cursor, count, _highest, _lowest, x, y, width, height);
            }
            if (_currentPainter != null)
            {
                _currentPainter.setBoundary(items, cursor, count, _highest, _lowest, x, y, width, height);
                _currentPainter.draw(graphics, items, cursor, count, _highest, _lowest, x, y, width, height);
            }
        }
        
        /// <summary>
        /// Draws the status texts left to right and returns the pixel width used, with a 1 px gap
        /// after each text, so the parent can place the next child after it.
        /// </summary>
        public int drawStatus(Graphics graphics, float x, float y, float width, float height)
        {
            if (!_property.visibility.Equals("visible"))
            {
                return 0;
            }
            
            SizeF size = new SizeF();

            if (_renderer != null)
            {
                size = graphics.MeasureString(_renderer.status, _valueFont);
                _renderer.drawStatus(graphics, _valueFont, x, y);
            }

            int drawn = 0;
            if(size.Width > 0) drawn += (int)size.Width + 1;

            for (int i = 0; i < _layouts.Count; ++i)
            {
                int increase = _layouts[i].drawStatus(graphics, x + drawn, y, width - drawn, height);
                if (increase > 0) drawn += increase + 1;
            }

            return drawn;
        }

        /// <summary>
        /// Draws a label and a 5 px leader tick for each value in _values, and then the base value
        /// in the base line colour.
        /// </summary>
        public void drawValue(Graphics graphics, float x, float y, float width, float height, MPEChart.Alignment alignment)
        {
            if (!_property.visibility.Equals("visible"))
            {
                return;
            }
 
            StringFormat format = new StringFormat();
            _valueLinePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            _valueLinePen.Color = property.valueLineColor;
            _valueLinePen.Width = property.valueLineThickness;

            // LEFT moves the text 5 px toward the plot and right-aligns it, with the tick at the
            // right edge; RIGHT left-aligns it 5 px in, with the tick at the left edge.
            int direction = 1;
            switch (alignment)
            {
                case MPEChart.Alignment.LEFT:
                    direction = -1;
                    format.Alignment = StringAlignment.Far;
                    break;
                case MPEChart.Alignment.RIGHT:
                    direction = 1;
                    format.Alignment = StringAlignment.Near;
                    break;
            }

            float diff = (float)(highest - lowest);

            float ySize = 0;
            if (diff != 0) ySize = height / diff;

            _brush.Color = property.valueLineColor;

            string formatter = _valueFormatter;
            // This layer's own valueFormat from JSON takes precedence over the formatter passed
            // down from the parent.
            if (_property.valueFormatter != null && _property.valueFormatter.Length > 0) formatter = _property.valueFormatter;

            foreach (double value in _values)
            {
                float yCoord = y + (float)((value - highest) * -ySize);
                
                RectangleF rect = new System.Drawing.RectangleF();
                rect.X = x + 5 * direction;
                rect.Y = yCoord - _valueFont.Height * 0.5f;
                rect.Width = width;
                rect.Height = _valueFont.Height;

                switch (alignment)
                {
                    case MPEChart.Alignment.LEFT:
                        if (_property.valueLeaderLineEnabled) graphics.DrawLine(_valueLinePen, x + width - 5, yCoord, x + width, yCoord);
                        break;
                    case MPEChart.Alignment.RIGHT:
                        if (_property.valueLeaderLineEnabled) graphics.DrawLine(_valueLinePen, x, yCoord, x + 5, yCoord);
                        break;
                }

                // Values of 100000 and above are shown in thousands: 250000 with an empty
                // formatter is drawn as "250K".
                if (value >= 100000)
                {
                    graphics.DrawString((value / 1000.0).ToString(formatter, CultureInfo.InvariantCulture) + "K", _valueFont, _brush, rect, format);
                }
                else
                {
                    graphics.DrawString(value.ToString(formatter, CultureInfo.InvariantCulture), _valueFont, _brush, rect, format);
                }
            }

            if (_property.baseLineEnabled)
            {
                float yCoord = y + (float)((baseValue - highest) * -ySize);

                RectangleF rect = new System.Drawing.RectangleF();
                rect.X = x + 5 * direction;
                rect.Y = yCoord - _valueFont.Height * 0.5f;
                rect.Width = width;
                rect.Height = _valueFont.Height;

                _brush.Color = _property.baseLineColor;
                _valueLinePen.Color = _property.baseLineColor;

                switch (alignment)
                {
                    case MPEChart.Alignment.LEFT:
                        if (_property.valueLeaderLineEnabled) graphics.DrawLine(_valueLinePen, x + width - 5, yCoord, x + width, yCoord);
                        break;
                    case MPEChart.Alignment.RIGHT:
                        if (_property.valueLeaderLineEnabled) graphics.DrawLine(_valueLinePen, x, yCoord, x + 5, yCoord);
                        break;
                }

                if (baseValue >= 100000)
                {
                    graphics.DrawString((baseValue / 1000.0).ToString(formatter, CultureInfo.InvariantCulture) + "K", _valueFont, _brush, rect, format);
                }
                else
                {
                    graphics.DrawString(baseValue.ToString(formatter, CultureInfo.InvariantCulture), _valueFont, _brush, rect, format);
                }
            }

            format.Dispose();


        }

        /// <summary>
        /// Completes the drag: it fixes the end point at the release position, moves the annotation
        /// into _painters and clears it; without an earlier mouseDown it does nothing.
        /// </summary>
        public void mouseUp(int px, int py, List<Item> items, int cursor, int count, float width, float height)
        {
            if (_currentPainter != null)
            {
                float diff = (float)(highest - lowest);

                float ySize = 0;
                if (diff != 0) ySize = height / diff;

                float xSize = (float)(width / count);
                
                _currentPainter.endCursor = cursor + (int)(px / xSize);
                _currentPainter.endValue = ((double)py / (double)(-ySize)) + _highest;

                _painters.Add(_currentPainter);
                _currentPainter = null;
            }
        }

        /// <summary>
        /// Begins a new annotation at the press point; px and py are taken relative to the top-left
        /// corner of the plot area.
        /// </summary>
        public void mouseDown(int px, int py, List<Item> items, int cursor, int count, float width, float height)
        {
            if (_painter == null) return;

            // The type is looked up in this assembly's painter namespace and needs a parameterless
            // constructor.
            Type type = System.Type.GetType("ixvadex.widget.inter.chart.painter." + _painter);
            _currentPainter = (Painter)Activator.CreateInstance(type);
            
            if (_currentPainter == null) return;

            float diff = (float)(highest - lowest);

            float ySize = 0;
            if (diff != 0) ySize = height / diff;

            // Pixel to item and value: for width 600 and count 60 each item is 10 px, so px 125
            // gives cursor+12; for a range of 100 to 200 over 300 px, py 90 gives 200 − 30 = 170.
            float xSize = (float)(width / count);

            _currentPainter.beginCursor = cursor + (int)(px / xSize);
            _currentPainter.endCursor = _currentPainter.beginCursor;
            _currentPainter.beginValue = ((double)py / (double)(-ySize)) + _highest;
            _currentPainter.endValue = _currentPainter.beginValue;
        }

        /// <summary>
        /// Moves the end point of the annotation being dragged; begin stays where mouseDown set it.
        /// </summary>
        public void mouseMove(int px, int py, List<Item> items, int cursor, int count, float width, float height)
        {
            if (_currentPainter != null)
            {
                float diff = (float)(highest - lowest);

                float ySize = 0;
                if (diff != 0) ySize = height / diff;

                float xSize = (float)(width / count);

                _currentPainter.endCursor = cursor + (int)(px / xSize);
                _currentPainter.endValue = ((double)py / (double)(-ySize)) + _highest;
            }
        }

        /// <summary>
        /// Number of decimal digits in the integer part, ignoring sign: 1234 gives 4, −56 gives 2,
        /// and 0 gives 1 because Log10 of 0 is undefined.
        /// </summary>
        public static int numberLength(long number)
        {
            if (number == 0) return 1;
            return (int)(Math.Log10(number > 0 ? number : -number)) + 1;
        }
    }
}
