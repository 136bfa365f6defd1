/*
 * Stacks its children on top of each other inside its padding; each child is placed by its
 * layout_gravity and margins. A wrap_content frame takes the size of its largest child.
 */
using System;
using System.Xml;
using App.Controls2;
using AppContext = App.Controls2.AppContext;

namespace dravirex.widget {
    public class MPEFrameLayout : MPEView {
        public class FrameLayoutParams : MarginLayoutParams {
            public Gravity gravity = Gravity.NONE;

            public FrameLayoutParams(int width, int height, float scale) : base(width, height, scale) {
            }

            public FrameLayoutParams(XmlAttributeCollection attrs, float scale) : base(attrs, scale) {
                string layout_gravity = AttributeReader.GetAttribute(attrs, "mpe", "layout_gravity");
                if (layout_gravity != null) {
                    gravity = AttributeReader.ParseGravity(layout_gravity);
                }
            }
        }

        public MPEFrameLayout(AppContext context, float scale) : base(context, scale) {
        }

        public MPEFrameLayout(AppContext context, XmlAttributeCollection attrs, float scale) : base(context, attrs, scale) {
        }

        public override LayoutParams generateDefaultLayoutParams() {
            return new FrameLayoutParams(LayoutParams.WRAP_CONTENT, LayoutParams.WRAP_CONTENT, scale);
        }

        public override LayoutParams generateLayoutParams(XmlAttributeCollection attrs) {
            return new FrameLayoutParams(attrs, scale);
        }

        protected override void onMeasure(int widthMeasureSpec, int heightMeasureSpec) {
            int maxWidth = 0;
            int maxHeight = 0;
            foreach (MPEView child in controls) {
                if (child.getVisibility() != GONE) {
                    MarginLayoutParams lp = (MarginLayoutParams)child.getLayoutParams();
                    measureChildWithMargins(child, widthMeasureSpec, 0, heightMeasureSpec, 0);
                    maxWidth = Math.Max(maxWidth, child.getMeasuredWidth() + lp.margin.Left + lp.margin.Right);
                    maxHeight = Math.Max(maxHeight, child.getMeasuredHeight() + lp.margin.Top + lp.margin.Bottom);
                }
            }
            int width = resolveSize(Math.Max(maxWidth + padding.Left + padding.Right, getSuggestedMinimumWidth()), widthMeasureSpec);
            int height = resolveSize(Math.Max(maxHeight + padding.Top + padding.Bottom, getSuggestedMinimumHeight()), heightMeasureSpec);
            setMeasuredDimension(width, height);

            // Children that match the parent are measured again at the size the frame took.
            foreach (MPEView child in controls) {
                MarginLayoutParams lp = (MarginLayoutParams)child.getLayoutParams();
                if (child.getVisibility() != GONE && (lp.width == LayoutParams.MATCH_PARENT || lp.height == LayoutParams.MATCH_PARENT)) {
                    int horizontal = padding.Left + padding.Right + lp.margin.Left + lp.margin.Right;
                    int vertical = padding.Top + padding.Bottom + lp.margin.Top + lp.margin.Bottom;
                    child.measure(getChildMeasureSpec(MeasureSpec.makeMeasureSpec(width, MeasureSpec.EXACTLY), horizontal, lp.width),
                        getChildMeasureSpec(MeasureSpec.makeMeasureSpec(height, MeasureSpec.EXACTLY), vertical, lp.height));
                }
            }
        }

        protected override void onLayout(bool changed, int left, int top, int right, int bottom) {
            foreach (MPEView child in controls) {
                if (child.getVisibility() != GONE) {
                    MarginLayoutParams lp = (MarginLayoutParams)child.getLayoutParams();
                    Gravity gravity = lp is FrameLayoutParams ? ((FrameLayoutParams)lp).gravity : Gravity.NONE;
                    int w = child.getMeasuredWidth();
                    int h = child.getMeasuredHeight();
                    int x = place(padding.Left, right - left - padding.Left - padding.Right, w, lp.margin.Left, lp.margin.Right,
                        gravity & Gravity.HORIZONTAL_GRAVITY_MASK, Gravity.CENTER_HORIZONTAL, Gravity.RIGHT);
                    int y = place(padding.Top, bottom - top - padding.Top - padding.Bottom, h, lp.margin.Top, lp.margin.Bottom,
                        gravity & Gravity.VERTICAL_GRAVITY_MASK, Gravity.CENTER_VERTICAL, Gravity.BOTTOM);
                    child.layout(x, y, x + w, y + h);
                }
            }
        }

        /// <summary>
        /// Start of a child of the given size in the space that begins at start: centred, at the
        /// far end or at the near end, each time inside its margins.
        /// </summary>
        internal static int place(int start, int space, int size, int before, int after, Gravity gravity, Gravity center, Gravity end) {
            if (gravity == center) {
                return start + (space - size) / 2 + before - after;
            } else if (gravity == end) {
                return start + space - size - after;
            }
            return start + before;
        }
    }
}
