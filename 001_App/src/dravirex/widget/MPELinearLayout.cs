/*
 * Places its children one after another, in a row (orientation="horizontal", the default) or in
 * a column (orientation="vertical"). Space left over along that axis is shared among children by
 * layout_weight; across it, each child is placed by its layout_gravity.
 */
using System;
using System.Xml;
using App.Controls2;
using AppContext = App.Controls2.AppContext;

namespace dravirex.widget {
    public class MPELinearLayout : MPEView {
        public class LinearLayoutParams : MarginLayoutParams {
            public Gravity gravity = Gravity.NONE;
            public float weight = 0;

            public LinearLayoutParams(int width, int height, float scale) : base(width, height, scale) {
            }

            public LinearLayoutParams(XmlAttributeCollection attrs, float scale) : base(attrs, scale) {
                string layout_gravity = AttributeReader.GetAttribute(attrs, "mpe", "layout_gravity");
                if (layout_gravity != null) {
                    gravity = AttributeReader.ParseGravity(layout_gravity);
                }
                string layout_weight = AttributeReader.GetAttribute(attrs, "mpe", "layout_weight");
                if (layout_weight != null) {
                    weight = float.Parse(layout_weight, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }

        protected bool vertical = false;

        public MPELinearLayout(AppContext context, float scale) : base(context, scale) {
        }

        public MPELinearLayout(AppContext context, XmlAttributeCollection attrs, float scale) : base(context, attrs, scale) {
            string orientation = AttributeReader.GetAttribute(attrs, "mpe", "orientation");
            if (orientation != null) {
                set_orientation(orientation);
            }
        }

        public void set_orientation(string orientation) {
            vertical = "vertical".Equals(orientation);
            requestLayout();
        }

        public override LayoutParams generateDefaultLayoutParams() {
            return new LinearLayoutParams(LayoutParams.WRAP_CONTENT, LayoutParams.WRAP_CONTENT, scale);
        }

        public override LayoutParams generateLayoutParams(XmlAttributeCollection attrs) {
            return new LinearLayoutParams(attrs, scale);
        }

        private int along(MPEView child) {
            return vertical ? child.getMeasuredHeight() : child.getMeasuredWidth();
        }

        private int across(MPEView child) {
            return vertical ? child.getMeasuredWidth() : child.getMeasuredHeight();
        }

        private int marginsAlong(MarginLayoutParams lp) {
            return vertical ? lp.margin.Top + lp.margin.Bottom : lp.margin.Left + lp.margin.Right;
        }

        private int marginsAcross(MarginLayoutParams lp) {
            return vertical ? lp.margin.Left + lp.margin.Right : lp.margin.Top + lp.margin.Bottom;
        }

        protected override void onMeasure(int widthMeasureSpec, int heightMeasureSpec) {
            int alongSpec = vertical ? heightMeasureSpec : widthMeasureSpec;
            int acrossSpec = vertical ? widthMeasureSpec : heightMeasureSpec;
            int paddingAlong = vertical ? padding.Top + padding.Bottom : padding.Left + padding.Right;
            int paddingAcross = vertical ? padding.Left + padding.Right : padding.Top + padding.Bottom;

            int total = 0;
            int maxAcross = 0;
            float totalWeight = 0;
            foreach (MPEView child in controls) {
                if (child.getVisibility() == GONE) {
                    continue;
                }
                LinearLayoutParams lp = (LinearLayoutParams)child.getLayoutParams();
                totalWeight += lp.weight;
                measureChildWithMargins(child, widthMeasureSpec, vertical ? 0 : total, heightMeasureSpec, vertical ? total : 0);
                total += along(child) + marginsAlong(lp);
                maxAcross = Math.Max(maxAcross, across(child) + marginsAcross(lp));
            }
            int alongSize = resolveSize(Math.Max(total + paddingAlong, vertical ? getSuggestedMinimumHeight() : getSuggestedMinimumWidth()), alongSpec);

            // The space left (or missing) along the axis goes to weighted children in proportion.
            if (totalWeight > 0 && MeasureSpec.getMode(alongSpec) != MeasureSpec.UNSPECIFIED) {
                int delta = alongSize - paddingAlong - total;
                float weightLeft = totalWeight;
                foreach (MPEView child in controls) {
                    LinearLayoutParams lp = (LinearLayoutParams)child.getLayoutParams();
                    if (child.getVisibility() == GONE || lp.weight <= 0) {
                        continue;
                    }
                    int share = (int)(delta * lp.weight / weightLeft);
                    delta -= share;
                    weightLeft -= lp.weight;
                    int alongChild = MeasureSpec.makeMeasureSpec(Math.Max(0, along(child) + share), MeasureSpec.EXACTLY);
                    int acrossChild = getChildMeasureSpec(acrossSpec, paddingAcross + marginsAcross(lp), vertical ? lp.width : lp.height);
                    child.measure(vertical ? acrossChild : alongChild, vertical ? alongChild : acrossChild);
                    maxAcross = Math.Max(maxAcross, across(child) + marginsAcross(lp));
                }
            }
            int acrossSize = resolveSize(Math.Max(maxAcross + paddingAcross, vertical ? getSuggestedMinimumWidth() : getSuggestedMinimumHeight()), acrossSpec);
            setMeasuredDimension(vertical ? acrossSize : alongSize, vertical ? alongSize : acrossSize);

            // Children that match the parent across the axis get the size the layout took.
            if (MeasureSpec.getMode(acrossSpec) != MeasureSpec.EXACTLY) {
                foreach (MPEView child in controls) {
                    LinearLayoutParams lp = (LinearLayoutParams)child.getLayoutParams();
                    if (child.getVisibility() != GONE && (vertical ? lp.width : lp.height) == LayoutParams.MATCH_PARENT) {
                        int acrossChild = MeasureSpec.makeMeasureSpec(acrossSize - paddingAcross - marginsAcross(lp), MeasureSpec.EXACTLY);
                        int alongChild = MeasureSpec.makeMeasureSpec(along(child), MeasureSpec.EXACTLY);
                        child.measure(vertical ? acrossChild : alongChild, vertical ? alongChild : acrossChild);
                    }
                }
            }
        }

        protected override void onLayout(bool changed, int left, int top, int right, int bottom) {
            int position = vertical ? padding.Top : padding.Left;
            foreach (MPEView child in controls) {
                if (child.getVisibility() == GONE) {
                    continue;
                }
                LinearLayoutParams lp = (LinearLayoutParams)child.getLayoutParams();
                int w = child.getMeasuredWidth();
                int h = child.getMeasuredHeight();
                if (vertical) {
                    position += lp.margin.Top;
                    int x = MPEFrameLayout.place(padding.Left, right - left - padding.Left - padding.Right, w, lp.margin.Left, lp.margin.Right,
                        lp.gravity & Gravity.HORIZONTAL_GRAVITY_MASK, Gravity.CENTER_HORIZONTAL, Gravity.RIGHT);
                    child.layout(x, position, x + w, position + h);
                    position += h + lp.margin.Bottom;
                } else {
                    position += lp.margin.Left;
                    int y = MPEFrameLayout.place(padding.Top, bottom - top - padding.Top - padding.Bottom, h, lp.margin.Top, lp.margin.Bottom,
                        lp.gravity & Gravity.VERTICAL_GRAVITY_MASK, Gravity.CENTER_VERTICAL, Gravity.BOTTOM);
                    child.layout(position, y, position + w, y + h);
                    position += w + lp.margin.Right;
                }
            }
        }
    }
}
