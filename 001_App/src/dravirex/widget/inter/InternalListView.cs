/*
 * Shows a vertical list of JSON-described rows by binding each row to a recycled view inflated
 * from the layout resource, and routes painting, hit testing, selection, search and sorting
 * through those recycled views. Measuring comes first: inflateCachedListCell applies each row's
 * JSON to one off-screen cell, stacks the measured heights into row positions and totalHeight, and
 * switches to a narrower scroll mode when the content outgrows the control. Layout then binds rows
 * to pooled cells through ObtainCell, either only near the viewport (layoutList) or for every row
 * (layoutListSkipCheck, used while skipCheck is set). Painting and mouse handling shift by
 * VerticalScroll.Value to convert between content and client coordinates, and sort returns a
 * reordered copy that the caller hands back through setList. setLayout must be called first, since
 * every measuring and layout method returns early while the layout name is null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Newtonsoft.Json.Linq;

namespace dravirex.widget.inter
{
    /// <summary>
    /// Hosts the row cells as their root view and receives their clicks as listener, translating a
    /// clicked cell's listIndex into a selection on the owning view.
    /// </summary>
    public class InternalListView : MPEViewRoot, MPEView.OnClickListener
    {
        /// <summary>
        /// One row's data plus its cached geometry in content coordinates: position is the row's
        /// top offset in pixels and height its measured height, where a height of 0 tells
        /// inflateCachedListCell that the row still has to be measured.
        /// </summary>
        public class CellItem
        {
            /// <summary>
            /// Maps child view ids of the row layout to objects of property/value pairs that
            /// updateViewsWithAttribute applies to those child views.
            /// </summary>
            public JObject json;
            public int position = 0;
            public int height = 0;

            public CellItem(JObject json)
            {
                this.json = json;
            }
        }

        /// <summary>
        /// Owning view: its type decides what a row click does and whether rows get the zebra
        /// overlay, its interaction and enable flags gate hit testing in WndProc, and its scale
        /// sizes root layout params.
        /// </summary>
        private MPEView parent;
        private MPEView mHeaderCell;
        private MPEView mFooterCell;
        /// <summary>
        /// Zero-size hidden children appended to the header and footer; syncHeaderCell widens them
        /// to the scroll bar's width in scroll mode so header and footer columns line up with the
        /// narrowed rows.
        /// </summary>
        private MPEView headerSyncCell;
        private MPEView footerSyncCell;
        /// <summary>
        /// Single off-screen instance of the row layout used only to measure heights; it is never
        /// added to cachedCellCells, so onPaint never draws it.
        /// </summary>
        private MPEView cachedListForMeasure;
        private string layout;
        /// <summary>
        /// Serializes the measuring pass in inflateCachedListCell.
        /// </summary>
        private readonly object lockObj;
        /// <summary>
        /// False means row positions and totalHeight must be recomputed; forceMeasureList and a
        /// size change in onLayout clear it, and inflateCachedListCell sets it at the start of its
        /// pass.
        /// </summary>
        private bool isListInflated;
        /// <summary>
        /// Row data in display order; a row's index here is the listIndex its bound cell carries.
        /// </summary>
        private List<CellItem> list;
        /// <summary>
        /// Pool of recycled row views; ObtainCell grows it when no free cell exists, it never
        /// shrinks here, and Dispose releases every entry.
        /// </summary>
        private List<MPEView> cachedCellCells;
        /// <summary>
        /// Sum of all row heights; it becomes the scrollable height and decides whether layout
        /// subtracts the scroll bar width.
        /// </summary>
        private int totalHeight;
        private int lastParentWidth = 0;
        private int lastParentHeight = 0;
        /// <summary>
        /// Scroll mode flag: once measuring sets it, only setList clears it, so shrinking the list
        /// through addList or modifyList keeps the narrower scroll-mode width.
        /// </summary>
        private bool showScrollBar = false;
        /// <summary>
        /// Index of the selected row, or -1 for none; onPaint marks the cell bound to it as
        /// selected and a mouse wheel clears it.
        /// </summary>
        private int cursor = -1;
        /// <summary>
        /// Scroll value at the last relayout from OnScroll, used to skip relayouts for moves of 50
        /// pixels or less.
        /// </summary>
        private int lastScrollValue = 0;
        /// <summary>
        /// Row index to the cell placed for it, consulted first by ObtainCell; layout calls with
        /// resized true clear it.
        /// </summary>
        private Dictionary<int, MPEView> cellMapSinceLast = new Dictionary<int, MPEView>();

        /// <summary>
        /// When true, layout binds every row to a cell instead of only rows near the viewport;
        /// measuring sets it when a row's JSON targets a text field, combo box or image view, and
        /// setCallOnChange can set or clear it.
        /// </summary>
        protected bool skipCheck = false;

        // search
        private int lastFound = -1;
        /// <summary>
        /// Upper-cased keyword of the last successful search; a different keyword restarts the
        /// search from the top.
        /// </summary>
        private string lastKeyword = null;

        // sort

        public const int SORT_TYPE_LETTER = 0;
        /// <summary>
        /// Sort type codes chosen in sort; any value other than these falls through to text
        /// comparison, which is why the letter type needs no branch of its own.
        /// </summary>
        public const int SORT_TYPE_NUMBER = 1;
        public const int SORT_TYPE_CHANGE = 2;
        public const int SORT_TYPE_VISIBLE = 3;
        public const int SORT_TYPE_NUMBER_TAG = 4;
        public const int SORT_TYPE_DATE = 5;

        /// <summary>
        /// Held for the whole of sort, because the comparators read the shared sortId,
        /// sortChangeDependentId and sortAscOrder fields while sorting.
        /// </summary>
        private object lockSortObj = new object();
        /// <summary>
        /// JSON key of the column last sorted; sorting the same key again flips the direction.
        /// </summary>
        private string sortId;
        /// <summary>
        /// For change sorting, the key of the column whose text holds the direction arrow that
        /// signs the numeric value.
        /// </summary>
        private string sortChangeDependentId;
        private bool sortAscOrder = false;
        private bool callOnChange = false;

        /// <summary>
        /// Stores the owner and starts an empty list; nothing is measured until a layout name and
        /// rows are supplied, and a new thread is started that runs doLayout.
        /// </summary>
        public InternalListView(MPEView parent)
        {
            this.parent = parent;

            lockObj = new object();
            isListInflated = false;
            list = new List<CellItem>();
            cachedCellCells = new List<MPEView>();
            totalHeight = 0;
            cellMapSinceLast = new Dictionary<int, MPEView>();

            new System.Threading.Thread(new System.Threading.ThreadStart(this.doLayout)).Start();
        }

        /// <summary>
        /// Releases the pooled cells, header, footer and measuring cell only when disposing is
        /// true, before the base class disposes itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && cachedCellCells != null)
            {
                foreach (MPEView v in cachedCellCells)
                {
                    v.dispose(disposing);
                }
            }

            if (disposing && mHeaderCell != null)
            {
                mHeaderCell.dispose(disposing);
            }

            if (disposing && mFooterCell != null)
            {
                mFooterCell.dispose(disposing);
            }

            if (disposing && cachedListForMeasure != null)
            {
                cachedListForMeasure.dispose(disposing);
            }

            base.Dispose(disposing);
        }
        /// <summary>
        /// WM_NCHITTEST asks which part of the window lies under the pointer; answering -1
        /// (HTTRANSPARENT) makes Windows pass mouse input to the window underneath while the owner
        /// has interaction or enable turned off.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int WM_NCHITTEST = 0x84;

            if (m.Msg == WM_NCHITTEST)
            {
                if (!parent.get_interaction() || !parent.get_enable())
                {
                    m.Result = (IntPtr)(-1);
                }
                else
                {
                    base.WndProc(ref m);
                }
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
        }
        public int getCount()
        {
            return list.Count;
        }

        public CellItem get(int index)
        {
            return list[index];
        }

        /// <summary>
        /// Returns the live list, not a copy; changes made through it are not measured until
        /// forceMeasureList runs.
        /// </summary>
        public List<CellItem> getList()
        {
            return list;
        }

        /// <summary>
        /// Replaces the rows by reference: clears the search hit, scrolls back to the top, leaves
        /// scroll mode so measuring starts again at full width, and remeasures. Rows arriving with
        /// a nonzero height keep it unless scroll mode is entered again.
        /// </summary>
        public void setList(List<CellItem> list)
        {
            lastFound = -1;
            Point p = this.AutoScrollPosition;
            p.Y = 0;
            // Errors from setting AutoScrollPosition are swallowed so the list is still replaced.
            try
            {
                this.AutoScrollPosition = p;
            }
            catch
            {
            }

            this.list = list;
            this.showScrollBar = false;
            this.forceMeasureList();
        }
        /// <summary>
        /// Appends rows and remeasures; existing rows keep their heights, so only appended rows
        /// with height 0 get measured, and scroll mode stays as it was.
        /// </summary>
        public void addList(List<CellItem> list)
        {
            lastFound = -1;
            this.list.AddRange(list);
            this.forceMeasureList();
        }
        /// <summary>
        /// Replaces length rows from start with the given rows and remeasures. The search hit is
        /// kept only when the count is unchanged, because then later indices do not shift: swapping
        /// 2 rows for 2 keeps a hit at index 9 pointing at the same slot. A range past the end
        /// throws from RemoveRange or InsertRange.
        /// </summary>
        public void modifyList(int start, int length, List<CellItem> list)
        {
            if (length != list.Count)
            {
                lastFound = -1;
            }
            if (length > 0)
            {
                this.list.RemoveRange(start, length);
            }
            this.list.InsertRange(start, list);

            this.forceMeasureList();
        }
        /// <summary>
        /// Same replacement without measuring: row positions and totalHeight stay stale until
        /// forceMeasureList or a size change triggers a measuring pass, so inserted rows with
        /// height 0 have no position yet.
        /// </summary>
        public void modifyListWithouMeassure(int start, int length, List<CellItem> list)
        {
            if (length != list.Count)
            {
                lastFound = -1;
            }
            if (length > 0)
            {
                this.list.RemoveRange(start, length);
            }
            this.list.InsertRange(start, list);
        }

        public MPEView getHeaderCell()
        {
            return mHeaderCell;
        }

        public MPEView getFooterCell()
        {
            return mFooterCell;
        }


        /// <summary>
        /// Clears isListInflated before calling performLayout so the next inflateCachedListCell
        /// pass recomputes every position instead of returning early, then resizes the header and
        /// footer spacers to the current scroll mode.
        /// </summary>
        public void forceMeasureList()
        {
            this.isListInflated = false;
            this.performLayout();

            syncHeaderCell();
        }

        /// <summary>
        /// Schedules a layout; onLayout then sees the new size and forces a remeasure.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            postLayout();
        }

        /// <summary>
        /// Computes every row's position and height and the total, then binds rows to cells.
        /// Example with the control 100 high: heights 20, 30 and an unmeasured row measuring 25
        /// give positions 0, 20, 50 and totalHeight 75, so no scroll bar. Were the third row 60,
        /// the total of 110 exceeds 100, so all heights reset and every row is remeasured at the
        /// width minus the scroll bar.
        /// </summary>
        private void inflateCachedListCell()
        {
            if (layout == null)
            {
                return;
            }

            if (!isListInflated)
            {
                lock (lockObj)
                {
                    foreach (MPEView v in cachedCellCells)
                    {
                        // All pooled cells start hidden; the layout pass at the end shows the ones
                        // it binds and hides the rest again.
                        v.set_visibilityNoLayout("gone");
                    }

                    isListInflated = true;

                    // Inflated lazily once and reused for every row's measurement.
                    if (cachedListForMeasure == null)
                    {
                        XmlDocument xmldoc = context.getResource(layout);
                        cachedListForMeasure = inflateLayout(xmldoc, null, null);
                    }

                    MPEView dummyCellInstance = cachedListForMeasure;

                    totalHeight = 0;
                    int inflatedCount = 0;
                    // Full-width pass, skipped once in scroll mode, where the second pass below
                    // does all the work at the narrower width.
                    if (!showScrollBar)
                    {
                        foreach (CellItem item in list)
                        {
                            if (item.height == 0)
                            {
                                // Each key names a child view in the measuring cell; only object
                                // values carry properties, other values pass null and change
                                // nothing.
                                foreach (KeyValuePair<string, JToken> pair in item.json)
                                {
                                    String key = pair.Key;
                                    MPEView v = dummyCellInstance.findViewById(key);
                                    JObject att = null;
                                    // A row targeting a text field, combo box or image view
                                    // switches the list to laying out every row; a key with no
                                    // matching view yields null and switches nothing.
                                    if (v is MPETextField)
                                    {
                                        skipCheck = true;
                                    }
                                    else if (v is MPEComboBox)
                                    {
                                        skipCheck = true;
                                    }
                                    else if (v is MPEImageView)
                                    {
                                        skipCheck = true;
                                    }
                                    if (pair.Value is JObject)
                                    {
                                        att = (JObject)pair.Value;
                                    }
                                    updateViewsWithAttribute(v, att);
                                }

                                // Width is the control's full width in this pass; the height
                                // argument is a fixed 9999 rather than the control's height, so a
                                // row's measured height does not depend on how tall the list is.
                                dummyCellInstance.measure(
                                    getRootMeasureSpec(
                                        this.Size.Width,
                                        dummyCellInstance.getLayoutParams().width
                                    ),
                                    getRootMeasureSpec(
                                        9999,
                                        dummyCellInstance.getLayoutParams().height
                                    )
                                );

                                // Each row starts where the previous one ended, giving a gapless
                                // stack from 0.
                                item.position = totalHeight;
                                item.height = dummyCellInstance.getMeasuredHeight();
                                totalHeight += item.height;
                                inflatedCount++;
                            }
                            else
                            {
                                item.position = totalHeight;
                                totalHeight += item.height;
                            }
                        }
                    }

                    bool shouldInvalidateHeader = false;
                    // Content taller than the control switches to scroll mode, once only.
                    if (totalHeight > this.Size.Height && !showScrollBar)
                    {
                        showScrollBar = true;

                        // init measured state -> scrollable
                        foreach (CellItem item in list)
                        {
                            // Heights measured at full width may be wrong once rows narrow by the
                            // scroll bar width, so every row is marked unmeasured for the second
                            // pass.
                            item.height = 0;
                        }

                        // The header and footer spacers must widen to the scroll bar, which is
                        // done after the measuring below.
                        shouldInvalidateHeader = true;
                    }

                    if (showScrollBar)
                    {
                        // Restarts the total because the second pass recomputes every position.
                        totalHeight = 0;
                        foreach (CellItem item in list)
                        {
                            if (item.height == 0)
                            {
                                foreach (KeyValuePair<string, JToken> pair in item.json)
                                {
                                    String key = pair.Key;
                                    MPEView v = dummyCellInstance.findViewById(key);
                                    JObject att = null;
                                    if (v is MPETextField)
                                    {
                                        skipCheck = true;
                                    }
                                    else if (v is MPEComboBox)
                                    {
                                        skipCheck = true;
                                    }
                                    else if (v is MPEImageView)
                                    {
                                        skipCheck = true;
                                    }
                                    if (pair.Value is JObject)
                                    {
                                        att = (JObject)pair.Value;
                                    }
                                    updateViewsWithAttribute(v, att);
                                }

                                dummyCellInstance.measure(
                                    getRootMeasureSpec(
                                        this.Size.Width - SystemInformation.VerticalScrollBarWidth,
                                        dummyCellInstance.getLayoutParams().width
                                    ),
                                    getRootMeasureSpec(
                                        9999,
                                        dummyCellInstance.getLayoutParams().height
                                    )
                                );

                                item.position = totalHeight;
                                item.height = dummyCellInstance.getMeasuredHeight();
                                totalHeight += item.height;
                                inflatedCount++;
                            }
                            else
                            {
                                item.position = totalHeight;
                                totalHeight += item.height;
                            }
                        }
                    }

                    // Width 1 keeps horizontal scrolling off (width 0 with a height makes Mono
                    // fail on the next resize); the scrollable height equals the stacked rows.
                    this.AutoScrollMinSize = new Size(1, totalHeight);

                    if (shouldInvalidateHeader)
                    {
                        syncHeaderCell();
                    }

                    // Positions may have changed, so both variants run with resized true and
                    // discard the index-to-cell map.
                    if (skipCheck)
                        layoutListSkipCheck(true);
                    else
                        layoutList(true);
                }
            }
        }

        /// <summary>
        /// Root layout params use the owner's scale so rows scale with the owning view.
        /// </summary>
        protected override MPEView.LayoutParams generateRootLayoutParams(XmlAttributeCollection attrs)
        {
            return new MPEView.LayoutParams(attrs, parent.getScale());
        }

        /// <summary>
        /// Binds every row to a cell regardless of scroll position, so the pool grows to at least
        /// one cell per row. All cells are first marked free with listIndex -1; each row then
        /// claims a cell, and cells left free are hidden at the end.
        /// </summary>
        public void layoutListSkipCheck(bool resized)
        {
            if (layout == null)
            {
                return;
            }

            int scrollBarOffset = 0;
            if (totalHeight > this.Size.Height)
            {
                scrollBarOffset = SystemInformation.VerticalScrollBarWidth;
            }

            foreach (MPEView v in cachedCellCells)
            {
                v.setUsingInListView(false);
                v.set_listIndex(-1);
            }

            if (resized)
            {
                cellMapSinceLast.Clear();
            }

            bool shouldLayout = false;
            for (int i = 0; i < list.Count; i++)
            {
                CellItem cellItem = list[i];

                Newtonsoft.Json.Linq.JObject cellAttr = cellItem.json;
                MPEView cell = ObtainCell(i);

                // Attributes are applied and the cell measured and placed only when updateListData
                // reports a change; otherwise the cell keeps its earlier bounds.
                bool changed = cell.updateListData();

                if (changed)
                {
                    foreach (KeyValuePair<string, JToken> pair in cellAttr)
                    {
                        String key = pair.Key;
                        MPEView v = cell.findViewById(key);
                        JObject att = null;
                        if (pair.Value is JObject)
                        {
                            att = (JObject)pair.Value;
                        }
                        // Returns true when a textFlash property was applied; that result drives
                        // the Invalidate(true) at the end.
                        shouldLayout |= updateViewsWithAttribute(v, att);
                    }
                }

                if (changed)
                {
                    // Rows narrow by the scroll bar width whenever content is taller than the
                    // control, matching the widths used while measuring.
                    cell.measure(
                        getRootMeasureSpec(
                            this.Size.Width - scrollBarOffset,
                            cell.getLayoutParams().width
                        ),
                        getRootMeasureSpec(
                            9999,
                            cell.getLayoutParams().height
                        )
                    );

                    cell.set_listIndex(i);
                    cellMapSinceLast[i] = cell;
                    // Placed at the row's precomputed top, with the bottom from the cell's own
                    // measured height and left edge 0.
                    cell.layout(
                        0,
                        cellItem.position,
                        cell.getMeasuredWidth(),
                        cellItem.position + cell.getMeasuredHeight()
                    );
                }

                // Marks the cell as taken so ObtainCell skips it for later rows and the hide sweep
                // below keeps it.
                cell.setUsingInListView(true);

                // check zebra option
                if (parent is MPEListView)
                {
                    cell.OddOverlay = true;
                }
            }

            // Cells not claimed by any row in this pass are hidden.
            foreach (MPEView v in cachedCellCells)
            {
                if (!v.getUsingInListView())
                {
                    v.set_visibilityNoLayout("gone");
                }
            }

            PerformLayout();
            if (shouldLayout)
            {
                Invalidate(true);
            }
        }

        /// <summary>
        /// Same binding as layoutListSkipCheck, but only rows overlapping a window half a control
        /// height above and below the viewport are bound. With the control 200 high and scroll 400
        /// the window is 300 to 700: a row at 280 with height 30 ends at 310 and is bound, a row
        /// starting at 710 is not.
        /// </summary>
        public void layoutList(bool resized)
        {
            if (layout == null)
            {
                return;
            }

            int scrollBarOffset = 0;
            if (totalHeight > this.Size.Height)
            {
                scrollBarOffset = SystemInformation.VerticalScrollBarWidth;
            }

            foreach (MPEView v in cachedCellCells)
            {
                v.setUsingInListView(false);
                v.set_listIndex(-1);
            }

            if (resized)
            {
                cellMapSinceLast.Clear();
            }

            bool shouldLayout = false;
            for (int i = 0; i < list.Count; i++)
            {
                CellItem cellItem = list[i];

                // A cell is obtained for every row, but only rows inside the window mark it used;
                // for rows outside, the same free cell comes back on the next call and is hidden
                // by the sweep below unless a later row claims it.
                MPEView cell = ObtainCell(i);


                if (cellItem.position <= this.Size.Height + this.Size.Height / 2 + base.VerticalScroll.Value
                    && cellItem.position + cellItem.height >= base.VerticalScroll.Value - this.Size.Height / 2)
                {
                    bool changed = cell.updateListData();

                    if (changed)
                    {
                        foreach (KeyValuePair<string, JToken> pair in cellItem.json)
                        {
                            String key = pair.Key;
                            MPEView v = cell.findViewById(key);
                            JObject att = null;
                            if (pair.Value is JObject)
                            {
                                att = (JObject)pair.Value;
                            }
                            shouldLayout |= updateViewsWithAttribute(v, att);
                        }
                    }

                    if (changed)
                    {
                        cell.measure(
                            getRootMeasureSpec(
                                this.Size.Width - scrollBarOffset,
                                cell.getLayoutParams().width
                            ),
                            getRootMeasureSpec(
                                9999,
                                cell.getLayoutParams().height
                            )
                        );

                        cell.set_listIndex(i);
                        cellMapSinceLast[i] = cell;
                        cell.layout(
                            0,
                            cellItem.position,
                            cell.getMeasuredWidth(),
                            cellItem.position + cell.getMeasuredHeight()
                        );
                    }


                    cell.setUsingInListView(true);


                    // check zebra option
                    if (parent is MPEListView)
                    {
                        cell.OddOverlay = true;
                    }
                }

            }

            foreach (MPEView v in cachedCellCells)
            {
                if (!v.getUsingInListView())
                {
                    v.set_visibilityNoLayout("gone");
                }
            }

            PerformLayout();
            if (shouldLayout)
            {
                Invalidate(true);
            }
        }

        /// <summary>
        /// Finds a cell for a row in three steps: the cell placed for this index last time if it
        /// still carries that index, then the first pooled cell not in use, then a newly inflated
        /// cell added to the pool. The returned cell is visible but not marked used; the caller
        /// must mark it, or the next call hands out the same cell.
        /// </summary>
        public MPEView ObtainCell(int index)
        {
            // first check value of map since last layout.

            if (cellMapSinceLast.ContainsKey(index))
            {
                MPEView cell = cellMapSinceLast[index];

                if (cell.get_listIndex() == index)
                {
                    cell.set_visibilityNoLayout("visible");
                    return cell;
                }
            }

            foreach (MPEView v in cachedCellCells)
            {
                if (!v.getUsingInListView())
                {
                    // A recycled cell is refreshed before reuse since it may still hold another
                    // row's data.
                    v.performUpdateListData();
                    v.set_visibilityNoLayout("visible");
                    return v;
                }
            }

            XmlDocument xmldoc = context.getResource(layout);
            MPEView newCell = inflateLayout(xmldoc, null, null);

            // New cells accept input and report clicks to this root, which maps them to a row
            // through listIndex.
            newCell.set_interaction(true);

            cachedCellCells.Add(newCell);
            newCell.performUpdateListData();
            newCell.setOnClickListener(this);
            newCell.set_visibilityNoLayout("visible");

            return newCell;
        }

        /// <summary>
        /// The clicked cell's listIndex is the row index: a combo box owner selects that row and
        /// takes focus, a list view owner is notified through onSelectItem, and other owners ignore
        /// the click.
        /// </summary>
        public void onClickView(MPEView v)
        {
            if (parent is MPEComboBox)
            {
                MPEComboBox combobox = (MPEComboBox)parent;
                combobox.set_selectIndex(v.get_listIndex());
                combobox.set_focus(true);
            }
            if (parent is MPEListView)
            {
                MPEListView listview = (MPEListView)parent;
                listview.onSelectItem(v.get_listIndex());
            }
        }

        /// <summary>
        /// Double clicks on rows have no effect.
        /// </summary>
        public void onDoubleClickView(MPEView v)
        {

        }

        /// <summary>
        /// Applies each property by reflection to a public setter named set_ plus the key whose
        /// parameter type matches the JSON value: integer, float, string and boolean values are
        /// converted to int, float, string and bool, while object and array values pass the token
        /// itself. For example {"text":"1,200","visibility":"gone"} calls set_text("1,200") and
        /// set_visibility("gone") if the view has them. Other token types, missing setters and
        /// failing calls are skipped silently. Returns true only after a textFlash setter
        /// succeeded.
        /// </summary>
        private bool updateViewsWithAttribute(MPEView v, JObject att)
        {
            bool shouldLayout = false;
            if (v != null && att != null)
            {
                foreach (KeyValuePair<string, JToken> pair in att)
                {
                    Type cls = null;
                    bool findType = true;
                    switch (pair.Value.Type)
                    {
                        case JTokenType.Integer: cls = typeof(int); break;
                        case JTokenType.Float: cls = typeof(float); break;
                        case JTokenType.String: cls = typeof(string); break;
                        case JTokenType.Boolean: cls = typeof(bool); break;
                        case JTokenType.Object:
                            cls = typeof(JObject);
                            findType = false;
                            break;
                        case JTokenType.Array:
                            cls = typeof(JArray);
                            findType = false;
                            break;
                    }
                    if (cls != null)
                    {
                        MethodInfo method = null;
                        try
                        {
                            method = v.GetType().GetMethod("set_" + pair.Key, new[] { cls });
                        }
                        catch (Exception)
                        {
                        }
                        if (method != null)
                        {
                            try
                            {
                                if (findType)
                                {
                                    // The token's text is converted to the chosen parameter type
                                    // before the call.
                                    object val = Convert.ChangeType(att[pair.Key].ToString(), cls);
                                    method.Invoke(v, new object[] { val });
                                }
                                else
                                {
                                    method.Invoke(v, new object[] { att[pair.Key] });
                                }
                                if ("textFlash".Equals(pair.Key))
                                {
                                    shouldLayout = true;
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
            return shouldLayout;
        }

        /// <summary>
        /// Relayouts only when the scroll value has moved more than 50 pixels since the last
        /// relayout: from 100, a move to 140 only repaints, a move to 151 relayouts and records
        /// 151. It passes false, so the index-to-cell map is kept.
        /// </summary>
        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);

            if (Math.Abs(this.lastScrollValue - se.NewValue) > 50)
            {
                this.lastScrollValue = se.NewValue;
                if (skipCheck)
                    layoutListSkipCheck(false);
                else
                    layoutList(false);
            }

            this.Refresh();
        }

        /// <summary>
        /// After the base class scrolls, clears the selection and does a full relayout, then
        /// rechecks which views lie under the now stationary pointer since the content moved
        /// beneath it. lastScrollValue is left as is, so the next OnScroll compares against the
        /// value from the last scroll-driven relayout.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            cursor = -1;
            if (skipCheck)
                layoutListSkipCheck(true);
            else
                layoutList(true);

            lock (zOrder)
            {
                for (int i = zOrder.Count - 1; i >= 0; i--)
                {
                    MPEView v = zOrder[i];

                    // Absolute locations are in content coordinates; subtracting the scroll value
                    // converts them to client coordinates comparable with the mouse position.
                    Point p = v.getAbsoluteLocation();
                    p.Y -= base.VerticalScroll.Value;

                    Rectangle rect = new Rectangle(p, v.Size);

                    if (rect.Contains(e.Location) && v.get_interaction() && v.get_enable())
                    {
                        v.onMouseMove(e);
                    }
                    else
                    {
                        v.releasePressed();
                    }
                }
            }

            this.Refresh();
        }

        /// <summary>
        /// Paints only cells overlapping the visible range, in content coordinates via a translated
        /// Graphics. The mouse handlers hit-test against zOrder, so it is cleared at the start of
        /// each paint.
        /// </summary>
        protected override void onPaint(PaintEventArgs e)
        {
            lock (zOrder)
            {
                zOrder.Clear();
            }

            // Shifting by minus the scroll value draws content-positioned cells at their scrolled
            // place; the opposite shift at the end restores the Graphics.
            e.Graphics.TranslateTransform(0, -VerticalScroll.Value);
            foreach (MPEView v in cachedCellCells)
            {
                Point p = v.Location;
                Size s = v.Size;

                // Selection is recomputed every paint: every cell is cleared and only the visible
                // cell bound to cursor is set.
                v.set_select(false);

                if (p.Y <= this.Size.Height + VerticalScroll.Value
                    && p.Y + s.Height >= VerticalScroll.Value)
                {
                    if (v.getUsingInListView() && v.get_listIndex() == cursor)
                    {
                        v.set_select(true);
                    }

                    v.onPaint(e);

                    // search highlight
                    if (v.getUsingInListView())
                    {
                        // The cell bound to the last search hit gets a green outline.
                        if (v.get_listIndex() == lastFound)
                        {
                            using (Pen p1 = new Pen(Color.FromArgb(0, 255, 0)))
                            {
                                e.Graphics.DrawRectangle(p1, v.Location.X, v.Location.Y, v.Size.Width - 2, v.Size.Height - 2);
                            }
                        }
                    }
                }
            }

            e.Graphics.TranslateTransform(0, VerticalScroll.Value);
        }

        /// <summary>
        /// A size change marks the rows for remeasuring and records the new size; the measuring
        /// pass then runs, doing nothing if rows are already measured, and horizontal scrolling is
        /// kept off.
        /// </summary>
        protected override void onLayout()
        {
            if (this.Size.Width != lastParentWidth || this.Size.Height != lastParentHeight)
            {
                isListInflated = false;
                lastParentWidth = this.Size.Width;
                lastParentHeight = this.Size.Height;
            }

            inflateCachedListCell();

            this.HorizontalScroll.Visible = false;
            HorizontalScroll.Maximum = 0;
            this.Invalidate();
        }

        /// <summary>
        /// Walks views from topmost to bottom: every enabled, interactive view under the pointer
        /// gets the move, and all others drop their pressed state.
        /// </summary>
        protected override void onMouseMove(MouseEventArgs e)
        {
            lock (zOrder)
            {
                for (int i = zOrder.Count - 1; i >= 0; i--)
                {
                    MPEView v = zOrder[i];

                    Point p = v.getAbsoluteLocation();
                    p.Y -= VerticalScroll.Value;


                    Rectangle rect = new Rectangle(p, v.Size);

                    if (rect.Contains(e.Location) && v.get_interaction() && v.get_enable())
                    {
                        v.onMouseMove(e);
                    }
                    else
                    {
                        v.releasePressed();
                    }
                }

                this.Invalidate();
            }
        }

        /// <summary>
        /// Only the topmost enabled, interactive view under the pointer gets the press; it is
        /// remembered as pressedView so onMouseUp can match it, and only its rectangle is
        /// repainted.
        /// </summary>
        protected override void onMouseDown(MouseEventArgs e)
        {
            lock (zOrder)
            {
                for (int i = zOrder.Count - 1; i >= 0; i--)
                {
                    MPEView v = zOrder[i];

                    Point p = v.getAbsoluteLocation();
                    p.Y -= VerticalScroll.Value;


                    Rectangle rect = new Rectangle(p, v.Size);

                    if (rect.Contains(e.Location) && v.get_interaction() && v.get_enable())
                    {
                        pressedView = v;
                        v.onMouseDown(e);
                        this.Invalidate(rect);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the pressed state on every view, then delivers the release at most once, and only
        /// to the view that got the press if the pointer is still over it. A press that drags off
        /// that view never gets its onMouseUp. pressedView is reset in every case.
        /// </summary>
        protected override void onMouseUp(MouseEventArgs e)
        {
            lock (zOrder)
            {
                bool releaseOnce = false;
                for (int i = zOrder.Count - 1; i >= 0; i--)
                {
                    MPEView v = zOrder[i];

                    v.releasePressed();

                    Point p = v.getAbsoluteLocation();
                    p.Y -= VerticalScroll.Value;

                    Rectangle rect = new Rectangle(p, v.Size);
                    if (rect.Contains(e.Location) && !releaseOnce)
                    {
                        if (v == pressedView && v.get_interaction() && v.get_enable())
                        {
                            v.onMouseUp(e);
                            releaseOnce = true;
                        }
                    }
                }

                this.Invalidate();
            }

            pressedView = null;
        }

        public void pressedReset()
        {
            foreach (MPEView v in cachedCellCells)
            {
                v.releasePressed();
            }
        }

        public String getLayout()
        {
            return layout;
        }

        /// <summary>
        /// Stores the name of the row layout resource only; no measuring happens until
        /// forceMeasureList or a layout pass.
        /// </summary>
        public void setLayout(String layout)
        {
            this.layout = layout;
        }

        /// <summary>
        /// Inflates the header and appends a hidden zero-size spacer at scale 1, so the width
        /// syncHeaderCell later assigns is taken as the scroll bar's width in pixels.
        /// </summary>
        public void setHeader(String header)
        {
            XmlDocument headerXmlDoc = context.getResource(header);
            mHeaderCell = inflateLayout(headerXmlDoc, null, null);

            // headerSyncCell
            headerSyncCell = new MPEView(context, 1);
            MPEView.LayoutParams lp = mHeaderCell.generateDefaultLayoutParams();
            lp.set_layout_width("0");
            lp.set_layout_height("0");
            lp.setScale(1);
            headerSyncCell.set_visibility("gone");
            mHeaderCell.addView(headerSyncCell, lp);
        }

        public void setFooter(String footer)
        {
            XmlDocument footerXmlDoc = context.getResource(footer);
            mFooterCell = inflateLayout(footerXmlDoc, null, null);

            // footerSyncCell
            footerSyncCell = new MPEView(context, 1);
            MPEView.LayoutParams lp = mFooterCell.generateDefaultLayoutParams();
            lp.set_layout_width("0");
            lp.set_layout_height("0");
            lp.setScale(1);
            footerSyncCell.set_visibility("gone");
            mFooterCell.addView(footerSyncCell, lp);
        }

        /// <summary>
        /// In scroll mode the header and footer spacers become visible with the scroll bar's width,
        /// for example 17, so the header and footer narrow by the same amount as the rows;
        /// otherwise the spacers are hidden.
        /// </summary>
        public void syncHeaderCell()
        {
            // sync layout_width of syncCell with scroll bar width.
            if (mHeaderCell != null && headerSyncCell != null)
            {
                if (showScrollBar)
                {
                    MPEView.LayoutParams lp = headerSyncCell.getLayoutParams();
                    lp.set_layout_width("" + SystemInformation.VerticalScrollBarWidth);
                    lp.setScale(1);
                    headerSyncCell.set_visibility("visible");
                    headerSyncCell.setLayoutParams(lp);
                }
                else
                {
                    headerSyncCell.set_visibility("gone");
                }
            }

            if (mFooterCell != null && footerSyncCell != null)
            {
                if (showScrollBar)
                {
                    MPEView.LayoutParams lp = footerSyncCell.getLayoutParams();
                    lp.set_layout_width("" + SystemInformation.VerticalScrollBarWidth);
                    lp.setScale(1);
                    footerSyncCell.set_visibility("visible");
                    footerSyncCell.setLayoutParams(lp);
                }
                else
                {
                    footerSyncCell.set_visibility("gone");
                }
            }
        }

        public bool isShowScrollBar()
        {
            return showScrollBar;
        }

        public int getTotalHeight()
        {
            return totalHeight;
        }

        /// <summary>
        /// Forwards to the Windows Forms container Parent when it is a root delegate, which is
        /// distinct from the owning view held in parent; without such a container the call does
        /// nothing.
        /// </summary>
        public override void executeScript(string script)
        {
            if (this.Parent != null && this.Parent is MPEViewRootDelegate)
            {
                ((MPEViewRootDelegate)Parent).executeScript(script);
            }
        }

        public override void closeFloatingView()
        {
            if (this.Parent != null && this.Parent is MPEViewRootDelegate)
            {
                ((MPEViewRootDelegate)Parent).closeFloatingView();
            }
        }

        /// <summary>
        /// Returns null when the container is not a root delegate.
        /// </summary>
        public override JObject getClientSize()
        {
            if (this.Parent != null && this.Parent is MPEViewRootDelegate)
            {
                return ((MPEViewRootDelegate)Parent).getClientSize();
            }

            return null;
        }

        public override void invalidate(Rectangle rect)
        {
          Point p = rect.Location;
          p.Y -= VerticalScroll.Value;
        }

        /// <summary>
        /// Always returns null, so id lookups through this root find no view; row views are reached
        /// through the pooled cells.
        /// </summary>
        public override MPEView findViewById(String id)
        {
            return null;
        }

        public int getSelectedIndex()
        {
            return this.cursor;
        }

        /// <summary>
        /// Stores the index without range checking or scrolling; the next paint marks the cell
        /// bound to it.
        /// </summary>
        public void setSelectedIndex(int selectedIndex)
        {
            this.cursor = selectedIndex;
            this.Invalidate();
        }

        /// <summary>
        /// Moves the selection down one row, clamped to the last row; on an empty list it ends at
        /// -1. AutoScrollPosition reads back negative, so the test means the row's bottom lies
        /// below the viewport, and the setter takes a positive offset. With the control 200 high at
        /// scroll 0 and the row at 190 with height 30, the bottom 220 passes 200 and the list
        /// scrolls to 20. Scrolling needs a cell currently bound to the new index.
        /// </summary>
        public void addCursor()
        {
            cursor++;
            if (cursor > list.Count - 1)
            {
                cursor = list.Count - 1;
            }
            foreach (MPEView v in cachedCellCells)
            {
                if (v.getUsingInListView() && v.get_listIndex() == cursor)
                {
                    Point p = this.AutoScrollPosition;

                    if (p.Y - this.Size.Height > (-v.Location.Y - v.Size.Height))
                    {
                        p.Y = v.Location.Y + v.Size.Height - this.Size.Height;
                        this.AutoScrollPosition = p;
                    }
                    break;
                }
            }

            if (skipCheck)
                layoutListSkipCheck(true);
            else
                layoutList(true);

            this.performLayout();
            this.postLayout();
        }

        /// <summary>
        /// Moves the selection up one row, clamped to 0, so from -1 it lands on row 0 even on an
        /// empty list. If the row's top is above the viewport it scrolls so the row starts at the
        /// top: at scroll 100 with the row at 80, the list scrolls to 80. As with addCursor,
        /// scrolling needs a cell bound to that index.
        /// </summary>
        public void subCursor()
        {
            cursor--;
            if (cursor < 0)
            {
                cursor = 0;
            }
            foreach (MPEView v in cachedCellCells)
            {
                if (v.getUsingInListView() && v.get_listIndex() == cursor)
                {
                    Point p = this.AutoScrollPosition;

                    if (p.Y < (-v.Location.Y))
                    {
                        p.Y = v.Location.Y;
                        this.AutoScrollPosition = p;
                    }
                    break;
                }
            }

            if (skipCheck)
                layoutListSkipCheck(true);
            else
                layoutList(true);
            this.performLayout();
            this.postLayout();
        }

        public void search(String id, String keyword)
        {
            search(id, keyword, true);
        }

        /// <summary>
        /// Case-insensitive prefix search on each row's json[id]["text"]. It takes the first match
        /// after lastFound, so repeated calls with the same keyword step through matches, while a
        /// new keyword starts from the top. The scroll offset is the first in-use cell's height
        /// times the match index, e.g. 24 × 10 = 240. With no later match and research true, it
        /// restarts once from the top, wrapping around; if nothing matches, lastFound ends at -1.
        /// Missing keys, null text or a null keyword end the search silently through the catch.
        /// </summary>
        public void search(String id, String keyword, bool research)
        {
            try
            {

                int index = 0;
                keyword = keyword.ToUpper();
                if (!keyword.Equals(lastKeyword))
                {
                    lastFound = -1;
                }
                for (int i = 0; i < list.Count; i++)
                {
                    CellItem cellItem = list[i];

                    String text = (String)cellItem.json[id]["text"];
                    text = text.ToUpper();

                    if (text.StartsWith(keyword))
                    {
                        if (index > lastFound)
                        {
                            lastFound = index;
                            int p = 0;
                            foreach (MPEView v in cachedCellCells)
                            {
                                if (v.getUsingInListView())
                                {
                                    p = v.Size.Height;
                                    break;
                                }
                            }

                            Point autoScrollP = this.AutoScrollPosition;
                            autoScrollP.Y = p * lastFound;
                            this.AutoScrollPosition = autoScrollP;

                            if (skipCheck)
                                layoutListSkipCheck(true);
                            else
                                layoutList(true);

                            lastKeyword = keyword;
                            return;
                        }
                    }
                    index++;
                }

                if (research)
                {
                    lastFound = -1;
                    search(id, keyword, false);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Presets the sort state so the next sort call's toggle logic sees it: after
        /// setSortId("col"), sort("col", ...) flips the current direction rather than resetting it.
        /// </summary>
        public void setSortId(String sortId)
        {
            this.sortId = sortId;
        }

        public void setSortOrder(bool sortOrder)
        {
            this.sortAscOrder = sortOrder;
        }

        /// <summary>
        /// Returns a sorted copy and leaves the row list untouched; the caller applies it through
        /// setList. Sorting the same key again flips direction, while a new key resets it:
        /// descending for number, change and tag sorts, ascending for text, visibility and date.
        /// List.Sort is unstable, so equal rows, and rows whose values fail to read or parse (which
        /// compare as equal), may change order.
        /// </summary>
        public List<CellItem> sort(String id, int type)
        {
            List<CellItem> sorted = new List<CellItem>();

            lock (lockSortObj)
            {
                if (list != null)
                {
                    sorted.AddRange(list);
                }

                if (type == SORT_TYPE_NUMBER)
                {
                    if (!id.Equals(sortId))
                    {
                        sortAscOrder = false;
                    }
                    else
                    {
                        sortAscOrder = !sortAscOrder;
                    }

                    sortId = id;
                    sorted.Sort(this.numberCompare);
                }
                else if (type == SORT_TYPE_CHANGE)
                {
                    // Change sorting expects the id as arrow column and value column separated by
                    // a pipe, e.g. "dir|chg"; the toggle compares the value column, and an id
                    // without a pipe throws IndexOutOfRangeException out of sort.
                    String[] ids = id.Split('|');
                    if (!ids[1].Equals(sortId))
                    {
                        sortAscOrder = false;
                    }
                    else
                    {
                        sortAscOrder = !sortAscOrder;
                    }

                    sortChangeDependentId = ids[0];
                    sortId = ids[1];
                    sorted.Sort(this.changeCompare);
                }
                else if (type == SORT_TYPE_VISIBLE)
                {
                    if (!id.Equals(sortId))
                    {
                        sortAscOrder = true;
                    }
                    else
                    {
                        sortAscOrder = !sortAscOrder;
                    }

                    sortId = id;
                    sorted.Sort(this.visibleCompare);
                }
                else if (type == SORT_TYPE_NUMBER_TAG)
                {
                    if (!id.Equals(sortId))
                    {
                        sortAscOrder = false;
                    }
                    else
                    {
                        sortAscOrder = !sortAscOrder;
                    }

                    sortId = id;
                    sorted.Sort(this.tagNumberCompare);
                }
                else if (type == SORT_TYPE_DATE)
                {
                    if (!id.Equals(sortId))
                    {
                        sortAscOrder = true;
                    }
                    else
                    {
                        sortAscOrder = !sortAscOrder;
                    }

                    sortId = id;
                    sorted.Sort(this.dateCompare);
                }
                else
                {
                    if (!id.Equals(sortId))
                    {
                        sortAscOrder = true;
                    }
                    else
                    {
                        sortAscOrder = !sortAscOrder;
                    }

                    sortId = id;

                    // default string comparator.
                    sorted.Sort(this.letterCompare);
                }
            }

            return sorted;
        }

        public bool getSortOrder()
        {
            return sortAscOrder;
        }

        /// <summary>
        /// Compares the text values with the culture-sensitive string CompareTo, reversed when
        /// descending.
        /// </summary>
        private int letterCompare(CellItem a, CellItem b)
        {
            string a1, b1;

            try
            {
                a1 = (String)a.json[sortId]["text"];
                b1 = (String)b.json[sortId]["text"];

                if (sortAscOrder)
                {
                    return a1.CompareTo(b1);
                }

                return b1.CompareTo(a1);
            }
            catch (Exception)
            {
            }

            return 0;
        }

        /// <summary>
        /// The direction is inverted relative to the other comparators: ascending compares b to a,
        /// so with the default ascending order "visible" rows come before "gone" rows.
        /// </summary>
        private int visibleCompare(CellItem a, CellItem b)
        {
            string a1, b1;

            try
            {
                a1 = (String)a.json[sortId]["visibility"];
                b1 = (String)b.json[sortId]["visibility"];

                if (sortAscOrder)
                {
                    return b1.CompareTo(a1);
                }

                return a1.CompareTo(b1);
            }
            catch (Exception)
            {
            }

            return 0;
        }

        /// <summary>
        /// Strips thousands separators and percent signs before parsing with the invariant culture,
        /// so "1,234.5%" sorts as 1234.5; descending unless sortAscOrder is set.
        /// </summary>
        private int numberCompare(CellItem a, CellItem b)
        {
            String a1, b1;
            double num_a1, num_b1;

            try
            {
                a1 = (String)a.json[sortId]["text"];
                b1 = (String)b.json[sortId]["text"];

                a1 = a1.Replace(",", "").Replace("%", "");
                b1 = b1.Replace(",", "").Replace("%", "");

                num_a1 = Double.Parse(a1, CultureInfo.InvariantCulture);
                num_b1 = Double.Parse(b1, CultureInfo.InvariantCulture);

                if (!sortAscOrder)
                {
                    return num_b1.CompareTo(num_a1);
                }

                return num_a1.CompareTo(num_b1);
            }
            catch (Exception)
            {
            }

            return 0;
        }

        /// <summary>
        /// Same numeric comparison as numberCompare, but on each row's tag value instead of its
        /// text.
        /// </summary>
        private int tagNumberCompare(CellItem a, CellItem b)
        {
            String a1, b1;
            double num_a1, num_b1;

            try
            {
                a1 = (String)a.json[sortId]["tag"];
                b1 = (String)b.json[sortId]["tag"];

                a1 = a1.Replace(",", "").Replace("%", "");
                b1 = b1.Replace(",", "").Replace("%", "");

                num_a1 = Double.Parse(a1, CultureInfo.InvariantCulture);
                num_b1 = Double.Parse(b1, CultureInfo.InvariantCulture);

                if (!sortAscOrder)
                {
                    return num_b1.CompareTo(num_a1);
                }

                return num_a1.CompareTo(num_b1);
            }
            catch (Exception)
            {
            }

            return 0;
        }

        /// <summary>
        /// Signs each row's value by the arrow in the dependent column before comparing: "▼" with
        /// "1.5%" becomes -1.5 and any other arrow with "0.8" stays 0.8, so the default descending
        /// order puts 0.8 first.
        /// </summary>
        private int changeCompare(CellItem a, CellItem b)
        {
            String a1, b1, a2, b2;
            int one_a1, one_b1;
            double num_a1, num_b1;

            try
            {
                a1 = (String)a.json[sortChangeDependentId]["text"];
                b1 = (String)b.json[sortChangeDependentId]["text"];

                a2 = (String)a.json[sortId]["text"];
                b2 = (String)b.json[sortId]["text"];

                a2 = a2.Replace(",", "").Replace("%", "");
                b2 = b2.Replace(",", "").Replace("%", "");

                one_a1 = onePrefix(a1);
                one_b1 = onePrefix(b1);

                num_a1 = one_a1 * Double.Parse(a2, CultureInfo.InvariantCulture);
                num_b1 = one_b1 * Double.Parse(b2, CultureInfo.InvariantCulture);

                if (!sortAscOrder)
                {
                    return num_b1.CompareTo(num_a1);
                }

                return num_a1.CompareTo(num_b1);
            }
            catch (Exception)
            {
            }

            return 0;
        }

        private int dateCompare(CellItem a, CellItem b)
        {
            String a1, b1, d1, d2;

            try
            {
                a1 = (String)a.json[sortId]["text"];
                b1 = (String)b.json[sortId]["text"];

                // Values of at least 10 characters are taken as DD?MM?YYYY with any remainder, and
                // rearranged to YYYYMMDD plus the remainder so a string comparison orders them
                // chronologically; shorter values are compared as they are.
                if (a1.Length >= 10)
                {
                    d1 = "";
                    if (a1.Length > 10)
                    {
                        d1 = a1.Substring(10);
                    }
                    a1 = a1.Substring(6, 4) + a1.Substring(3, 2) + a1.Substring(0, 2) + d1;
                }

                if (b1.Length >= 10)
                {
                    d2 = "";
                    if (b1.Length > 10)
                    {
                        d2 = b1.Substring(10);
                    }
                    b1 = b1.Substring(6, 4) + b1.Substring(3, 2) + b1.Substring(0, 2) + d2;
                }

                if (sortAscOrder)
                {
                    return a1.CompareTo(b1);
                }

                return b1.CompareTo(a1);
            }
            catch (Exception)
            {
            }

            return 0;
        }

        /// <summary>
        /// Returns -1 for the down arrows "▼" and "↓" and 1 for anything else, including null.
        /// </summary>
        private int onePrefix(String str)
        {
            if ("▼".Equals(str) | "↓".Equals(str))
            {
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Sets skipCheck directly: true makes later layouts bind every row, false returns to
        /// near-viewport layout; no relayout happens until the next layout call.
        /// </summary>
        public void setCallOnChange(bool flag)
        {
          skipCheck = flag;
        }
    }
}
