/*
 * Abstract base for one panel of a StockChart, where the panel holds a list of JSON rows plus user
 * drawings and maps screen Y positions to values between min and max. Location is in parent
 * coordinates, so hit tests and value lookups first subtract it to get panel-local points.
 * Subclasses supply painting, data loading and the config dialog. The base paints the small config
 * square and hit-tests clicks on it with the same geometry, and both return the next free x so
 * overrides can continue the row. Shared static helpers compute means, variances and a
 * position-vs-value regression over row ranges, plus GDI+ shape wrappers that never pass a size
 * below 1.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TellaVio.Drawing;
using Newtonsoft.Json.Linq;


namespace TellaVio.Component
{
    public abstract class ChartComponentBase
    {
        /// <summary>
        /// Owning chart; drawing changes, config geometry and font size all go through it, so it
        /// must be set before those members are used.
        /// </summary>
        public StockChart parent;
        /// <summary>
        /// Data rows addressed by index; statistics and GetValue read numeric fields from them by
        /// key.
        /// </summary>
        protected List<JObject> items = new List<JObject>();

        /// <summary>
        /// Top-left of the panel in parent coordinates; GrepDrawing, CalcValue and OnMouseClick
        /// subtract it to get panel-local points.
        /// </summary>
        protected Point location;
        protected Size size;

        /// <summary>
        /// Space above the plot area; kept in step with IsSmall (15 when small, 25 otherwise) and
        /// used by CalcValue.
        /// </summary>
        protected int paddingTop = 25;
        protected int paddingBottom;
        /// <summary>
        /// Value range for the plot height: max maps to the top of the area below paddingTop, min
        /// to the bottom.
        /// </summary>
        protected float max = 50, min;
        protected float unitMax = 50, unitMin;
        protected float unit = 10;

        protected bool useFloatPoint;

        protected int timeFormat = 4;

        protected bool small;

        /// <summary>
        /// Fill colour of the config square drawn by OnPaintConfigPanel; released in Dispose.
        /// </summary>
        protected System.Drawing.SolidBrush brushConfig = new System.Drawing.SolidBrush(Color.RoyalBlue);

        /// <summary>
        /// User drawings on this panel, in insertion order; GrepDrawing searches it from the end.
        /// </summary>
        protected List<DrawingComponentBase> drawingList = new List<DrawingComponentBase>();

        public bool IsBig { get; set; }

        public bool IsSmall
        {
            get
            {
                return small;
            }
            // Setting this also moves paddingTop, so the plot area and CalcValue results shift
            // with it.
            set
            {
                small = value;
                if (small)
                {
                    paddingTop = 15;
                }
                else
                {
                    paddingTop = 25;
                }
            }
        }

        public bool IsTop { get; set; }
        public float Max
        {
            get
            {
                return max;
            }
            set
            {
                max = value;
            }
        }
        public float Min
        {
            get
            {
                return min;
            }
            set
            {
                min = value;
            }
        }
        public float Unit { get { return unit; } set { unit = value; } }
        public float UnitMax { get { return unitMax; } set { unitMax = value; } }
        public float UnitMin { get { return unitMin; } set { unitMin = value; } }
        public bool Small { get { return small; } }
        public int PaddingTop
        {
            get
            {
                return paddingTop;
            }
        }
        public int PaddingBottom
        {
            get
            {
                return paddingBottom;
            }
        }
        /// <summary>
        /// Each change to the drawing list calls parent.CalcFuture and then Invalidate, so the
        /// chart recomputes and repaints without the caller doing it.
        /// </summary>
        public void AddDrawing(DrawingComponentBase drawing)
        {
            drawingList.Add(drawing);
            parent.CalcFuture();
            parent.Invalidate();
        }
        public void RemoveDrawing(DrawingComponentBase drawing)
        {
            drawingList.Remove(drawing);
            parent.CalcFuture();
            parent.Invalidate();
        }
        public void ClearDrawing()
        {
            drawingList.Clear();
            parent.CalcFuture();
            parent.Invalidate();
        }
        /// <summary>
        /// Converts a parent-coordinate point to panel-local and walks the list backwards, so the
        /// most recently added drawing that reports a hit wins; null when none does.
        /// </summary>
        public DrawingComponentBase GrepDrawing(Point point)
        {
            point.X -= Location.X;
            point.Y -= Location.Y;
            for (int i = drawingList.Count - 1; i >= 0; i--)
            {
                DrawingComponentBase drawing = drawingList[i];
                if (drawing.IsVisible(point))
                {
                    return drawing;
                }
            }
            return null;
        }

        public Point Location
        {
            get
            {
                return location;
            }
            set
            {
                location = value;
            }
        }
        public Size Size
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
            }
        }
        public virtual bool UseFloatPoint
        {
            get
            {
                return useFloatPoint;
            }
            set
            {
                useFloatPoint = value;
            }
        }

        public int TimeFormat
        {
            get
            {
                return timeFormat;
            }
            set
            {
                timeFormat = value;
            }
        }
        public ChartComponentBase(StockChart parent)
        {
            this.parent = parent;
        }
        /// <summary>
        /// The indicator argument is not read here; only parent is stored.
        /// </summary>
        public ChartComponentBase(StockChart parent, string indicator)
        {
            this.parent = parent;
        }
        /// <summary>
        /// The brush is released only when disposing is true. The drawings are removed from the
        /// parent's DrawingStack in either case.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (brushConfig != null)
                {
                    brushConfig.Dispose();
                    brushConfig = null;
                }
            }
            foreach (DrawingComponentBase drawing in drawingList)
            {
                parent.DrawingStack.Remove(drawing);
            }
            
        }
        public abstract void OnPaint(PaintEventArgs e);

        /// <summary>
        /// Draws a square whose side is two thirds of the font height at PaddingLeft+5, centred in
        /// a font-height line starting at y=6. Returns the x just after it plus a 5-pixel gap; e.g.
        /// font height 12 gives side 8, top 8, and returns left+13.
        /// </summary>
        public virtual int OnPaintConfigPanel(PaintEventArgs e)
        {
            int x = parent.PaddingLeft + 5;
            float width = parent.FontUse.GetHeight() * 2 / 3.0f;
            e.Graphics.FillRectangle(brushConfig, x, 6 + (parent.FontUse.GetHeight() - width) / 2.0f, width, width);
            x += (int)(width + 5);
            return x;
        }
        protected abstract void OnShowConfig();

        /// <summary>
        /// Mirrors OnPaintConfigPanel's geometry in panel-local coordinates, opening the config
        /// dialog when the click falls inside the square. It returns the same next x, so overrides
        /// can hit-test items painted after it.
        /// </summary>
        public virtual int OnMouseClick(MouseEventArgs e)
        {
            int x = e.X - Location.X;
            int y = e.Y - Location.Y;
            float width = parent.FontUse.GetHeight() * 2 / 3.0f;
            int left = parent.PaddingLeft + 5;
            // Truncated to int here, while painting uses the float top, so the hit area can sit up
            // to a pixel above the painted square.
            int top = (int)(6 + (parent.FontUse.GetHeight() - width) / 2.0f);
            if (y >= top && y < top + width && x >=left && x < left + width)
            {
                OnShowConfig();
            }
            left += (int)(width + 5);
            return left;
        }
        protected JObject MakeConfigList(string name, bool show)
        {
            return new JObject()
            {
                ["name"] = name,
                ["show"] = show,
            };
        }
        
        /// <summary>
        /// Inverts the vertical scale: y in parent coordinates becomes a value between max and min.
        /// E.g. max 50, min 0, height 225, paddingTop 25, paddingBottom 0 gives a plot height of
        /// 200, so local y 125 returns 50 - 100*50/200 = 25.
        /// </summary>
        public float CalcValue(int y)
        {
            y -= Location.Y;
            // A flat range (max equal to min) uses a span of 1, so the scale never multiplies by
            // zero.
            float diff = max - min == 0 ? 1 : max - min;
            int regionY = paddingTop;
            int regionHeight = Size.Height - paddingBottom - paddingTop;
            return max - (y - regionY) * diff / regionHeight;
        }
        public abstract string MakeCrossLineData(int index);
        /// <summary>
        /// Base record only stores the runtime type name; overrides add their own fields to it.
        /// </summary>
        public virtual JObject Save()
        {
            return new JObject()
            {
                ["name"] = GetType().Name,
            };
        }
        public abstract void Set(List<JObject> items);
        public abstract void AddFirst(List<JObject> items);
        public abstract void AddLast(List<JObject> items);
        public abstract void AddFirst(JObject item);
        public abstract void AddLast(JObject item);
        public abstract void Load(JObject data);
        public abstract JArray GetObjects();
        protected JObject MakeObjectItem(string name, string key)
        {
            return new JObject()
            {
                ["name"] = name,
                ["key"] = key,
            };
        }
        public abstract void ShowIndicator(string indicator);
        

        /// <summary>
        /// Clamps both ends into the item range and swaps them if reversed, then scans rows that
        /// have the key. The out parameters shadow the min/max fields, which are not changed. With
        /// no rows or no matching keys both results are 0.
        /// </summary>
        public virtual void GetMinMax(int start, int end, string key, out float min, out float max)
        {
            start = Math.Max(start, 0);
            end = Math.Max(end, 0);
            start = Math.Min(items.Count - 1, start);
            end = Math.Min(items.Count - 1, end);
            if (start > end)
            {
                int t = start;
                start = end;
                end = t;
            }
            min = float.MaxValue;
            max = float.MinValue;
            bool same = false;
            // When items is empty both ends clamp to -1, and the i >= 0 test keeps the loop from
            // indexing.
            for (int i = start; i <= end && i >= 0; i++)
            {
                JObject item = items[i];
                if (item[key] != null)
                {
                    min = Math.Min(min, (float)item[key]);
                    max = Math.Max(max, (float)item[key]);
                    same = true;
                }
            }
            if (!same)
            {
                min = 0;
                max = 0;
            }
        }

        /// <summary>
        /// Fits value = b*position + A, with positions 1..count, over rows having the key, and
        /// returns the largest absolute residual. E.g. values 2,4,6: mean 4, position mean 2,
        /// stdevs 2 and 1, r 1, so b 2, A 0, predictions 2,4,6 and result 0.
        /// </summary>
        public virtual float GetLinearRegression(int start, int end, string key, out float b, out float A, out int count)
        {
            start = Math.Max(0, start);
            end = Math.Max(0, end);
            start = Math.Min(items.Count - 1, start);
            end = Math.Min(items.Count - 1, end);
            if (start > end)
            {
                int t = start;
                start = end;
                end = t;
            }
            // Despite the names, Mx is the mean of the values and My the mean of positions
            // 1..count, i.e. (count+1)/2.
            float Mx = Mean(start, end, items, key, out count);
            float My = Mean(count);
            float StdevX = (float)Math.Sqrt(EstimatingVariance(start, end, items, key, Mx, out count));
            float StdevY = (float)Math.Sqrt(EstimatingVariance(My, count));
            // Arguments are passed as (My, Mx) because Correlation's first mean is for positions
            // and its second is for values.
            float r = Correlation(start, end, items, key, My, Mx);

            // The position spread is 0 only when fewer than two values were found; then b, A and
            // the result are all 0.
            if (StdevY == 0)
            {
                b = 0;
                A = 0;
                return 0;
            }
            b = r * StdevX / StdevY;
            // Intercept from the means: the line passes through (position mean, value mean).
            A = Mx - b * My;
            float max = 0;
            for (int i = 0; i < count; i++)
            {
                JObject item = items[start + i];
                if (item[key] != null)
                {
                    float predict = b * (i + 1) + A;
                    float diff = Math.Abs((float)item[key] - predict);
                    max = Math.Max(max, diff);
                }
            }
            return max;
        }

        /// <summary>
        /// Returns 0 both for an index outside the rows and for a row lacking the key, so callers
        /// cannot tell these from a real 0.
        /// </summary>
        public virtual float GetValue(int index, string key)
        {
            if (index >= 0 && index < items.Count)
            {
                JObject item = items[index];
                if (item[key] != null)
                {
                    return (float)item[key];
                }
            }
            return 0.0f;
        }
        /// <summary>
        /// Mean of the positions 1..count, which equals (count+1)/2; e.g. 4 gives 2.5. 0 or
        /// negative gives 0.
        /// </summary>
        public static float Mean(int count)
        {
            float sum = 0;
            for (int i = 1; i <= count; i++)
            {
                sum += i;
            }
            if (count == 0)
            {
                return 0;
            }
            return sum / count;
        }
        /// <summary>
        /// Averages the key over rows from..to inclusive, skipping rows without it. Any exception,
        /// such as an index outside the list, returns 0 and leaves count at the number of rows
        /// summed before it.
        /// </summary>
        public static float Mean(int from, int to, List<JObject> list, string key, out int count)
        {
            count = 0;
            try
            {
                float sum = 0;
                for (int i = from; i <= to; i++)
                {
                    JObject item = list[i];
                    if (item[key] != null)
                    {
                        sum += (float)item[key];
                        count++;
                    }
                }
                if (count == 0)
                {
                    return 0;
                }
                return sum / count;
            }
            catch (Exception)
            {
            }
            return 0.0f;
        }

        /// <summary>
        /// Population variance: squared deviations from the given mean divided by the number of
        /// rows that have the key.
        /// </summary>
        public static float Variance(int from, int to, List<JObject> list, string key, float mean, out int count)
        {
            count = 0;
            try
            {
                float sum = 0;
                for (int i = from; i <= to; i++)
                {
                    JObject item = list[i];
                    if (item[key] != null)
                    {
                        float diff = (float)item[key] - mean;
                        sum += diff * diff;
                        count++;
                    }
                }
                if (count == 0)
                {
                    return 0;
                }
                return sum / count;
            }
            catch (Exception)
            {
            }
            return 0.0f;
        }

        /// <summary>
        /// Sample variance of positions 1..count about the given mean; e.g. count 3 with mean 2
        /// gives (1+0+1)/2 = 1. Fewer than two positions gives 0.
        /// </summary>
        public static float EstimatingVariance(float mean, int count)
        {
            float sum = 0;
            for (int i = 1; i <= count; i++)
            {
                float diff = i - mean;
                sum += diff * diff;
            }
            if (count < 2)
            {
                return 0;
            }
            return sum / (count - 1);
        }

        /// <summary>
        /// Sample variance (divided by count-1) of the key about the given mean; 0 when fewer than
        /// two rows have the key or when an exception is caught.
        /// </summary>
        public static float EstimatingVariance(int from, int to, List<JObject> list, string key, float mean, out int count)
        {
            count = 0;
            try
            {
                float sum = 0;
                for (int i = from; i <= to; i++)
                {
                    JObject item = list[i];
                    if (item[key] != null)
                    {
                        float diff = (float)item[key] - mean;
                        sum += diff * diff;
                        count++;
                    }
                }
                if (count < 2)
                {
                    return 0;
                }
                return sum / (count - 1);
            }
            catch (Exception)
            {
            }
            return 0.0f;
        }
        /// <summary>
        /// Each row's value is the average of whichever keys it has. Rows with none add nothing to
        /// the sum but still count toward the count-1 divisor.
        /// </summary>
        public static float EstimatingVariance(int from, int to, List<JObject> list, string[] keys, float mean, out int count)
        {
            count = 0;
            try
            {
                float sum = 0;
                for (int i = from; i <= to; i++)
                {
                    JObject item = list[i];
                    float value = 0;
                    int count2 = 0;
                    foreach (string key in keys)
                    {
                        if (item[key] != null)
                        {
                            value += (float)item[key];
                            count2++;
                        }
                    }
                    if (count2 > 0)
                    {
                        float value2 = value / count2;
                        float diff = value2 - mean;
                        sum += diff * diff;
                    }
                    count++;
                }
                if (count < 2)
                {
                    return 0;
                }
                return sum / (count - 1);
            }
            catch (Exception)
            {
            }
            return 0.0f;
        }

        /// <summary>
        /// Same per-row averaging as the multi-key EstimatingVariance, but it divides by count,
        /// while still returning 0 for fewer than two rows.
        /// </summary>
        public static float Variance(int from, int to, List<JObject> list, string[] keys, float mean, out int count)
        {
            count = 0;
            try
            {
                float sum = 0;
                for (int i = from; i <= to; i++)
                {
                    JObject item = list[i];
                    float value = 0;
                    int count2 = 0;
                    foreach (string key in keys)
                    {
                        if (item[key] != null)
                        {
                            value += (float)item[key];
                            count2++;
                        }
                    }
                    if (count2 > 0)
                    {
                        float value2 = value / count2 - mean;
                        sum += value2 * value2;
                    }
                    count++;
                }
                if (count < 2)
                {
                    return 0;
                }
                return sum / count;
            }
            catch (Exception)
            {
            }
            return 0.0f;
        }

        /// <summary>
        /// Pearson correlation between each matching row's position (1, 2, ... among rows having
        /// the key) and its value. Mx is the position mean and My the value mean. Returns 0 when
        /// either side has no spread or an exception occurs.
        /// </summary>
        public static float Correlation(int from, int to, List<JObject> list, string key, float Mx, float My)
        {
            try
            {
                float myxxm = 0;
                float sqm1 = 0;
                float sqm2 = 0;
                int count = 0;
                for (int i = from; i <= to; i++)
                {
                    JObject item = list[i];
                    if (item[key] != null)
                    {
                        float a = count + 1 - Mx,
                            b = (float)item[key] - My;
                        myxxm += a * b;
                        sqm1 += a * a;
                        sqm2 += b * b;
                        count++;
                    }
                }
                float r = (float)Math.Sqrt(sqm1 * sqm2);
                if (r == 0)
                {
                    return 0;
                }
                return myxxm / r;
            }
            catch (Exception)
            {
            }
            return 0.0f;
        }

        /// <summary>
        /// Returns 10 if any drawing on the panel is an ElliotWave, otherwise 0.
        /// </summary>
        public virtual int getCountFuture()
        {
            int ret = 0;
            foreach (DrawingComponentBase drawing in drawingList)
            {
                if (drawing is ElliotWave)
                {
                    ret = 10;
                }
            }

            return ret;
        
        }
        /// <summary>
        /// Widths or heights of zero or less are raised to 1 before drawing, so degenerate shapes
        /// still produce output. The sibling shape helpers below do the same.
        /// </summary>
        public static void DrawRect(Graphics g, Pen pen, float x, float y, float w, float h)
        {
            if (w <= 0)
            {
                w = 1;
            }
            if (h <= 0)
            {
                h = 1;
            }
            g.DrawRectangle(pen, x, y, w, h);
        }
        public static void FillRect(Graphics g, Brush brush, float x, float y, float w, float h)
        {
            if (w <= 0)
            {
                w = 1;
            }
            if (h <= 0)
            {
                h = 1;
            }
            g.FillRectangle(brush, x, y, w, h);
        }
        public static void DrawCircle(Graphics g, Pen pen, float x, float y, float w, float h, string ca)
        {
            if (w <= 0)
            {
                w = 1;
            }
            if (h <= 0)
            {
                h = 1;
            }
            g.DrawEllipse(pen, x, y, w, h);
        }
        /// <summary>
        /// Draws nothing when ca is null. Otherwise it fills the ellipse and writes ca on it in a
        /// font sized w/2 (e.g. w 20 gives size 10), offset 5 right and 3 down from the ellipse's
        /// corner.
        /// </summary>
        public static void FillCircle(Graphics g, Brush brush, Color fontColor, float x, float y, float w, float h, string ca)
        {
            if(ca == null)
            {
                return;
            }
            if (w <= 0)
            {
                w = 1;
            }
            if (h <= 0)
            {
                h = 1;
            }
            g.FillEllipse(brush, x, y, w, h);
            using (Font a = new Font(FontFamily.GenericSansSerif, w/2, FontStyle.Regular))
            using (System.Drawing.SolidBrush fontBrush = new System.Drawing.SolidBrush(fontColor))
            {
                g.DrawString(ca, a, fontBrush, x+5, y+3);
            }
        }
    }
}
