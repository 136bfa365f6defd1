/*
 * Computes and draws a chart pane with two series: a running sum of each bar's (last − open) /
 * (high − low) × vol, and an exponential moving average of that sum. Set builds both series into
 * items from the parent chart's bars, and CalcMinMax sets the vertical scale from the visible
 * points. OnPaint then uses that scale to draw the axis labels, grid lines, the two lines and the
 * attached drawings. The clickable legend is drawn by OnPaintConfigPanel, and OnMouseClick repeats
 * the same layout to find which label or "x" was hit, which opens a style dialog or hides a
 * series. Pen colours, styles, widths, visibility and the average period are written to JSON by
 * Save and read back by Load.
 */
namespace TellaVio.Component
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using System.Windows.Forms;
  using System.Globalization;
  using Newtonsoft.Json.Linq;
  using TellaVio.Dialog;
  using TellaVio.Drawing;

  public class AccumulationDistribution : ChartComponentBase, global::TellaVio.Dialog.ObjectListDialogDelegate, global::TellaVio.Dialog.LineSettingDialogDelegate
  {
    /// <summary>
    /// The pen draws the line series and the brush with the same colour draws its legend text;
    /// OnApplyLineSetting and Load change both together so they stay matched.
    /// </summary>
    private Pen penLine = new Pen(Color.RoyalBlue);
    private Pen penSignal = new Pen(Color.Magenta);

    private SolidBrush brushLine = new SolidBrush(Color.RoyalBlue);
    private SolidBrush brushSignal = new SolidBrush(Color.Magenta);

    /// <summary>
    /// Period of the exponential average; Set turns it into the smoothing factor 2 / (countSignal +
    /// 1).
    /// </summary>
    private int countSignal = 10;

    private bool showLine = true;
    private bool showSignal = true;

    public AccumulationDistribution(StockChart parent)
      : base(parent)
    {
    }

    public AccumulationDistribution(StockChart parent, string indicator)
      : base(parent, indicator)
    {
    }

    public override void Dispose(bool disposing)
    {
      // Each field is nulled after disposal, so a second call with disposing true skips objects
      // that were already released.
      if (disposing && penLine != null)
      {
        penLine.Dispose();
        penLine = null;
      }
      if (disposing && penSignal != null)
      {
        penSignal.Dispose();
        penSignal = null;
      }
      if (disposing && brushLine != null)
      {
        brushLine.Dispose();
        brushLine = null;
      }
      if (disposing && brushSignal != null)
      {
        brushSignal.Dispose();
        brushSignal = null;
      }
      base.Dispose(disposing);
    }

    public override void OnPaint(PaintEventArgs e)
    {
      // Refreshes max, min, unit, unitMax and unitMin from the visible points before any
      // coordinate below is computed.
      CalcMinMax();

      // Calc and draw unit
      float range = max - min;
      // With range 0 every y coordinate would divide by zero, so 1 is used instead.
      if (range == 0)
        range = 1f;

      // Init variables
      int top = paddingTop;
      int left = parent.PaddingLeft;

      int width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
      int height = Size.Height - paddingBottom - paddingTop;

      // Draw base
      {
        float value = unitMax;
        // Labels run downward from unitMax in steps of unit while they stay at or above unitMin;
        // with unitMax 131, unitMin 99 and unit 16 this draws 131, 115 and 99.
        while (value >= unitMin)
        {
          float val = value;
          string prefix = "";
          // Large values are shortened for the label: 2,500,000 becomes 2,500K, and anything at or
          // above 1e12 is divided by 1e9 and given "G".
          if (Math.Abs(val) >= 1000000000000f)
          {
            val = val / 1000000000f;
            prefix = "G";
          }
          else if (Math.Abs(val) >= 1000000000f)
          {
            val = val / 1000000f;
            prefix = "M";
          }
          else if (Math.Abs(val) >= 1000000f)
          {
            val = val / 1000f;
            prefix = "K";
          }
          // A step below 1 needs three decimals, otherwise labels such as 0.2 and 0.4 would both
          // print as 0.
          string drawText = ((unit < 1) ? val.ToString("#,##0.000", CultureInfo.InvariantCulture) : val.ToString("#,##0", CultureInfo.InvariantCulture)) + prefix;

          // Maps a value to a pixel row with max at the top; with max 131.5, range 33, height 300
          // and top 10, the value 115 lands at 16.5 / 33 × 300 + 10 = 160.
          float unitlTop = (max - (float)value) / range * height + top;
          SizeF sizeText = e.Graphics.MeasureString(drawText, parent.FontUse);
          e.Graphics.DrawString(drawText,
            parent.FontUse,
            parent.TextBrush,
            left - (small ? 4 : 8) - sizeText.Width,
            unitlTop - sizeText.Height / 2 + 1);

          e.Graphics.DrawLine(parent.PenLine, left - 6, unitlTop, left, unitlTop);
          // The zero level gets its own pen so it stands apart from the dashed grid lines.
          if (value == 0)
          {
            e.Graphics.DrawLine(parent.PenZeroLine, left, unitlTop, width + left + parent.PaddingFuture, unitlTop);
          }
          else
          {
            e.Graphics.DrawLine(parent.PenDashLine, left, unitlTop, width + left + parent.PaddingFuture, unitlTop);
          }
          e.Graphics.DrawLine(parent.PenLine, width + left + parent.PaddingFuture, unitlTop, width + left + parent.PaddingFuture + 5, unitlTop);
          e.Graphics.DrawString(drawText,
            parent.FontUse,
            parent.TextBrush,
            width + left + parent.PaddingFuture + (small ? 6 : 10),
            unitlTop - sizeText.Height / 2 + 1);

          value -= unit;
        }

        e.Graphics.DrawLine(parent.PenLine, left, Size.Height, width + left + parent.PaddingFuture, Size.Height);

        if (!IsTop)
        {
          e.Graphics.DrawLine(parent.PenLine, left, 3, width + left + parent.PaddingFuture, 3);
        }
      }

      // Draw charts
      left = parent.PaddingLeft + parent.PaddingPrev;

      // Clipping keeps line segments and drawings inside the plot area, so they do not spill over
      // the axis labels on either side.
      e.Graphics.SetClip(new Rectangle(left, 0, width + parent.PaddingFuture, Size.Height));

      int first = parent.ChartScroll + parent.CountFuture;
      int blockSize = parent.CandleWidth;

      int itemCount = parent.Items.Count + parent.CountFuture;
      int drawWidth = Math.Min(width, parent.CandleWidth * itemCount);

      // NaN marks "no earlier point yet", so the first visible point of each series draws nothing
      // and only starts the next segment.
      float prevPointLine = float.NaN;
      float prevPointSignal = float.NaN;

      // Slot i counts from the right edge; index = i − ChartScroll − CountFuture, so future slots
      // and scrolled-off bars give negative indexes and are skipped. Item 0 lands rightmost.
      for (int i = 0; i < (int)Math.Ceiling((float)drawWidth / (float)parent.CandleWidth); i++)
      {
        int index = i - parent.ChartScroll - parent.CountFuture;
        if (index >= 0 && index < items.Count)
        {
          JObject curItem = items[index];

          int curLeft = left + drawWidth - blockSize * (i + 1);
          if (curLeft < left + width && curLeft + blockSize > left)
          {
            if (curItem["LINE"] != null && showLine)
            {
              float point = (float)curItem["LINE"];
              if (!float.IsNaN(prevPointLine))
              {
                // Joins this point at the centre of its block to the point of the previous slot,
                // which sits one block further to the right.
                e.Graphics.DrawLine(penLine,
                    curLeft + blockSize / 2,
                    (max - point) / range * height + top,
                    curLeft + blockSize + blockSize / 2,
                    (max - prevPointLine) / range * height + top);
              }
              prevPointLine = point;
            }
            if (curItem["SIGNAL"] != null && showSignal)
            {
              float point = (float)curItem["SIGNAL"];
              if (!float.IsNaN(prevPointSignal))
              {
                e.Graphics.DrawLine(penSignal,
                    curLeft + blockSize / 2,
                    (max - point) / range * height + top,
                    curLeft + blockSize + blockSize / 2,
                    (max - prevPointSignal) / range * height + top);
              }
              prevPointSignal = point;
            }
          }
          first++;
        }
      }

      // Drawings other than CrossLine are painted while the clip is still set, so they are cut at
      // the plot edges.
      foreach (DrawingComponentBase drawing in drawingList)
      {
        if (!(drawing is CrossLine))
        {
          drawing.OnPaint(e, left, top, drawWidth, height, range, max, blockSize, parent.ChartScroll + parent.CountFuture);
        }
      }

      e.Graphics.ResetClip();
      // CrossLine drawings are painted after the clip is removed, so they may reach into the label
      // margins.
      foreach (DrawingComponentBase drawing in drawingList)
      {
        if (drawing is CrossLine)
        {
          drawing.OnPaint(e, left, top, drawWidth, height, range, max, blockSize, parent.ChartScroll + parent.CountFuture);
        }
      }

      // Draw config panel
      OnPaintConfigPanel(e);
    }

    /// <summary>
    /// Draws the legend row after whatever the base class draws and returns the x where the next
    /// entry would start. The wrapping and widths here must stay in step with OnMouseClick, or
    /// clicks will miss their labels.
    /// </summary>
    public override int OnPaintConfigPanel(PaintEventArgs e)
    {
      int configTop = 6;

      int configLeftResult = base.OnPaintConfigPanel(e);

      SizeF sizeText = e.Graphics.MeasureString("x", parent.FontUse);
      float configDeleteWidth = sizeText.Width + 1;

      if (showLine)
      {
        sizeText = e.Graphics.MeasureString("AD", parent.FontUse);
        // When the label plus its "x" would cross the right padding, the entry wraps to a new row
        // at the left padding, one font height plus 3 pixels lower.
        if (configLeftResult + (int)sizeText.Width + configDeleteWidth > Size.Width - parent.PaddingRight)
        {
          configLeftResult = parent.PaddingLeft + 5; configTop += parent.FontUse.Height + 3;
        }
        e.Graphics.DrawString("AD", parent.FontUse, brushLine, configLeftResult, configTop);
        e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, configLeftResult + sizeText.Width + 1, configTop);
        configLeftResult += (int)(sizeText.Width + configDeleteWidth + 5);
      }

      if (showSignal)
      {
        sizeText = e.Graphics.MeasureString("Signal(" + countSignal.ToString() + ")", parent.FontUse);
        if (configLeftResult + (int)sizeText.Width + configDeleteWidth > Size.Width - parent.PaddingRight)
        {
          configLeftResult = parent.PaddingLeft + 5; configTop += parent.FontUse.Height + 3;
        }
        e.Graphics.DrawString("Signal(" + countSignal.ToString() + ")", parent.FontUse, brushSignal, configLeftResult, configTop);
        e.Graphics.DrawString("x", parent.FontUse, parent.DeleteBrush, configLeftResult + sizeText.Width + 1, configTop);
        configLeftResult += (int)(sizeText.Width + configDeleteWidth + 5);
      }

      return configLeftResult;
    }

    /// <summary>
    /// Rebuilds the legend layout from OnPaintConfigPanel, working in coordinates local to this
    /// pane. A click on a label opens its style dialog. A click on the "x" right after it hides
    /// that series, repaints the chart and saves it.
    /// </summary>
    public override int OnMouseClick(MouseEventArgs e)
    {
      int configTop = 6;

      int configLeftResult = base.OnMouseClick(e);

      int realX = e.X - Location.X;
      int realY = e.Y - Location.Y;

      // A Graphics from the parent control is needed only to measure text the same way painting
      // does; it is disposed before returning.
      Graphics gr = parent.CreateGraphics();

      SizeF sizeText = gr.MeasureString("x", parent.FontUse);
      float configDeleteWidth = sizeText.Width + 1;

      if (showLine)
      {
        sizeText = gr.MeasureString("AD", parent.FontUse);
        if (configLeftResult + (int)sizeText.Width + configDeleteWidth > Size.Width - parent.PaddingRight)
        {
          configLeftResult = parent.PaddingLeft + 5; configTop += parent.FontUse.Height + 3;
        }
        if (realX >= configLeftResult && realX < configLeftResult + sizeText.Width && realY >= configTop && realY < configTop + parent.FontUse.Height + 3)
        {
          this.OnShowLineSetting();
        }
        if (realX >= configLeftResult + sizeText.Width + 1 && realX < configLeftResult + sizeText.Width + configDeleteWidth && realY >= configTop && realY < configTop + parent.FontUse.Height + 3)
        {
          // Hiding a series also drops it from CalcMinMax, so the scale is refitted on the repaint
          // that follows.
          showLine = false;
          parent.Invalidate();
          parent.Save();
        }
        configLeftResult += (int)(sizeText.Width + configDeleteWidth + 5);
      }

      if (showSignal)
      {
        sizeText = gr.MeasureString("Signal(" + countSignal.ToString() + ")", parent.FontUse);
        if (configLeftResult + (int)sizeText.Width + configDeleteWidth > Size.Width - parent.PaddingRight)
        {
          configLeftResult = parent.PaddingLeft + 5; configTop += parent.FontUse.Height + 3;
        }
        if (realX >= configLeftResult && realX < configLeftResult + sizeText.Width && realY >= configTop && realY < configTop + parent.FontUse.Height + 3)
        {
          this.OnShowSignalSetting();
        }
        if (realX >= configLeftResult + sizeText.Width + 1 && realX < configLeftResult + sizeText.Width + configDeleteWidth && realY >= configTop && realY < configTop + parent.FontUse.Height + 3)
        {
          showSignal = false;
          parent.Invalidate();
          parent.Save();
        }
        configLeftResult += (int)(sizeText.Width + configDeleteWidth + 5);
      }

      gr.Dispose();
      return configLeftResult;
    }

    /// <summary>
    /// The dialog receives a list of visibility entries whose order, AD first and Signal second, is
    /// the index order that OnApplyConfigData reads back.
    /// </summary>
    protected override void OnShowConfig()
    {
      JArray configData_ = new JArray();

      configData_.Add(MakeConfigList("AD", showLine));
      configData_.Add(MakeConfigList("Signal", showSignal));

      ObjectListDialog objectList = new ObjectListDialog(configData_);
      objectList.Delegate = this;
      if (objectList.ShowDialog() == DialogResult.OK)
      {
        OnApplyConfigData(objectList.getData());
      }
      objectList.Dispose();
    }

    public void OnApplyConfigData(JArray data)
    {
      showLine = (bool)data[0]["show"];
      showSignal = (bool)data[1]["show"];
      parent.Invalidate();
      parent.Save();
    }

    /// <summary>
    /// Makes both series visible; the indicator argument is not used.
    /// </summary>
    public override void ShowIndicator(string indicator)
    {
      showLine = true;
      showSignal = true;
    }

    private void OnShowLineSetting()
    {
      LineSettingDialog dialog = new LineSettingDialog();

      // The Tag tells OnApplyLineSetting which series the dialog edits: 1 is the line, 2 is the
      // average.
      dialog.Tag = 1;
      dialog.Delegate = this;

      dialog.DefaultColor = Color.RoyalBlue;
      dialog.DefaultType = DashStyle.Solid;
      dialog.DefaultTickness = 1;
      dialog.DefaultFill = Color.Black;

      dialog.Color = penLine.Color;
      dialog.Type = penLine.DashStyle;
      dialog.Tickness = (int)penLine.Width;
      dialog.Fill = Color.Black;

      dialog.ApplyDisable();

      if (dialog.ShowDialog() == DialogResult.OK)
      {
        OnApplyLineSetting(dialog);
      }
      dialog.Dispose();
    }

    private void OnShowSignalSetting()
    {
      LineSettingDialog dialog = new LineSettingDialog();

      dialog.Tag = 2;
      dialog.Delegate = this;

      dialog.DefaultColor = Color.Magenta;
      dialog.DefaultType = DashStyle.Solid;
      dialog.DefaultTickness = 1;
      dialog.DefaultFill = Color.Black;
      // Value1 carries the average period, so only this dialog offers a default and a current
      // value for it.
      dialog.DefaultValue1 = 10;

      dialog.Color = penSignal.Color;
      dialog.Type = penSignal.DashStyle;
      dialog.Tickness = (int)penSignal.Width;
      dialog.Fill = Color.Black;
      dialog.Value1 = countSignal;

      dialog.ApplyDisable();

      if (dialog.ShowDialog() == DialogResult.OK)
      {
        OnApplyLineSetting(dialog);
      }
      dialog.Dispose();
    }

    /// <summary>
    /// Copies colour, dash style and width to the chosen pen and its legend brush. A changed period
    /// triggers a full Set, since every stored SIGNAL value depends on it.
    /// </summary>
    public void OnApplyLineSetting(LineSettingDialog dialog)
    {
      switch ((int)dialog.Tag)
      {
        case 1:
          this.penLine.Color = dialog.Color;
          this.brushLine.Color = dialog.Color;
          this.penLine.DashStyle = dialog.Type;
          this.penLine.Width = dialog.Tickness;
          break;

        case 2:
          this.penSignal.Color = dialog.Color;
          this.brushSignal.Color = dialog.Color;
          this.penSignal.DashStyle = dialog.Type;
          this.penSignal.Width = dialog.Tickness;
          if (this.countSignal != dialog.Value1)
          {
            this.countSignal = dialog.Value1;
            Set(parent.Items);
          }
          break;
      }
      parent.Invalidate();
      parent.Save();
    }

    /// <summary>
    /// Builds the crosshair readout for one item as tab-separated name and value lines with three
    /// decimals, and only for visible series that have a value at that index.
    /// </summary>
    public override string MakeCrossLineData(int index)
    {
      string result = "";
      if (index >= 0 && index < items.Count)
      {
        if (items[index]["LINE"] != null && showLine)
        {
          float point = (float)items[index]["LINE"];
          result += "AD\t" + point.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
        }

        if (items[index]["SIGNAL"] != null && showSignal)
        {
          float point = (float)items[index]["SIGNAL"];
          result += "Signal\t" + point.ToString("#,##0.000", CultureInfo.InvariantCulture) + "\n";
        }
      }
      return result;
    }

    /// <summary>
    /// Rebuilds both series from the given bars, keeping their order. The sum runs from the last
    /// bar toward index 0, so each entry holds the total up to and including its own bar.
    /// </summary>
    public override void Set(List<JObject> items)
    {
      this.items.Clear();
      this.items.Clear();

      float prev = 0;
      for (int i = items.Count - 1; i >= 0; i--)
      {
        JObject nItem = items[i];
        float open = (float)nItem["open"];
        float high = (float)nItem["high"];
        float low = (float)nItem["low"];
        float last = (float)nItem["last"];
        float vol = (float)nItem["vol"];
        float val = prev;
        // A bar with high equal to low adds nothing and carries the previous total forward, which
        // avoids a division by zero. Example: open 10, last 12, high 13, low 9, vol 1000 adds (12
        // − 10) / 4 × 1000 = 500.
        float range = high - low;
        if (range != 0)
        {
          float chaikinval = (last - open) / (range) * vol;
          val = prev + chaikinval;
        }

        JObject item = new JObject();
        item["LINE"] = val;
        // Inserting at position 0 while walking backward keeps the output index equal to the input
        // index.
        this.items.Insert(0, item);

        prev = val;
      }

      float sum = 0;
      // With the default period 10, k = 2/11 ≈ 0.182. A previous average of 100 and a line value
      // of 111 give 0.182 × 11 + 100 = 102.
      float k = 2.0f / (countSignal + 1);
      for (int i = this.items.Count - 1; i >= 0; i--)
      {
        float val = (float)this.items[i]["LINE"];
        float signal = val;
        // The last item only seeds the average with its own line value and gets no SIGNAL key,
        // which is why painting and the readout check for null.
        if (i < this.items.Count - 1)
        {
          signal = k * (val - sum) + sum;
          this.items[i]["SIGNAL"] = signal;
        }
        sum = signal;
      }
    }

    /// <summary>
    /// These incremental overrides leave the computed series unchanged; the series is rebuilt in
    /// Set.
    /// </summary>
    public override void AddFirst(List<JObject> items)
    {
    }

    public override void AddLast(List<JObject> items)
    {
    }

    public override void AddFirst(JObject item)
    {
    }

    public override void AddLast(JObject item)
    {
    }

    /// <summary>
    /// Finds the highest and lowest visible values of the shown series and picks a round step from
    /// them. It stores padded max and min plus the label bounds unitMax and unitMin. If no visible
    /// point exists, the fields keep their values from the previous call.
    /// </summary>
    private void CalcMinMax()
    {
      int first = parent.ChartScroll + parent.CountFuture;
      int blockSize = parent.CandleWidth;

      int width = Size.Width - parent.PaddingLeft - parent.PaddingRight - parent.PaddingFuture;
      float max = float.MinValue;
      float min = float.MaxValue;
      bool maxMinAssigned = false;

      int itemCount = parent.Items.Count + parent.CountFuture;
      int drawWidth = Math.Min(width, parent.CandleWidth * itemCount);
      for (int i = 0; i < (int)Math.Ceiling((float)drawWidth / (float)parent.CandleWidth); i++)
      {
        int index = i - parent.ChartScroll - parent.CountFuture;
        if (index >= 0 && index < items.Count)
        {
          JObject curItem = items[index];

          // Uses the same slot geometry as OnPaint without PaddingPrev, so the scale covers the
          // points that are painted.
          int curLeft = parent.PaddingLeft + width - blockSize * (i + 1);
          if (curLeft < parent.PaddingLeft + width && curLeft + blockSize > parent.PaddingLeft)
          {
            if (curItem["LINE"] != null && showLine)
            {
              float point = (float)curItem["LINE"];
              max = Math.Max(point, max);
              min = Math.Min(point, min);
              maxMinAssigned = true;
            }
            if (curItem["SIGNAL"] != null && showSignal)
            {
              float point = (float)curItem["SIGNAL"];
              max = Math.Max(point, max);
              min = Math.Min(point, min);
              maxMinAssigned = true;
            }
          }
          first++;
        }
      }

      if (maxMinAssigned)
      {
        float range = max - min;

        // If max == min, extend the range down or up to 0.
        if (range == 0)
        {
          // A flat series is stretched toward zero: all values 5 give a range of 0..5, all −5 give
          // −5..0, and all 0 give 0..50.
          if (max > 0)
          {
            min = 0;
          }
          else if (max < 0)
          {
            max = 0;
          }
          else
          {
            max = 50;
            min = 0;
          }
          range = max - min;
        }

        // Calc min unit base
        float denom = 1;
        // Scales the range into about 5..50 to get a power-of-ten step. A range of 30 becomes 300
        // with denom 10, then 30 with numer 10, so unit = 1; a range of 0.3 ends with unit 0.01.
        while (range < 50)
        {
          range *= 10;
          denom *= 10;
        }

        // Calc max unit base
        float numer = 1;
        while (range > 50)
        {
          range /= 10;
          numer *= 10;
        }

        unit = numer;
        unit /= denom;

        // Pads both ends by 5% of the span so the extreme points do not touch the pane edges;
        // 100..130 becomes 98.5..131.5.
        float redun = Math.Abs((max - min) * 0.05f);

        max += redun;
        min -= redun;

        unitMax = (float)Math.Floor(max / unit) * unit;
        unitMin = (float)Math.Ceiling(min / unit) * unit;

        // The step doubles until at most 5 intervals fit, or 3 when IsBig is false. In the
        // 98.5..131.5 case, 32 intervals of 1 become 2 intervals of 16.
        int unitCount = (int)((unitMax - unitMin) / unit);
        int height = 5;
        if (!IsBig)
        {
          height = 3;
        }
        while (unitCount > height)
        {
          unit *= 2;
          unitCount = (int)((unitMax - unitMin) / unit);
        }
        // When the bounds straddle zero they are re-snapped to the doubled step, so that zero
        // stays on a label and receives the zero line in OnPaint.
        if (unitMax > 0 && unitMin < 0)
        {
          unitMax = (float)Math.Floor(max / unit) * unit;
          unitMin = (float)Math.Ceiling(min / unit) * unit;
        }

        this.max = max;
        this.min = min;
      }
    }

    /// <summary>
    /// Reads the keys that Save writes. Colours are looked up by name, and style and width are cast
    /// from integers. Any missing or mistyped key throws, which ends the load at that point and
    /// leaves the fields not yet read at their current values.
    /// </summary>
    public override void Load(JObject data)
    {
      try
      {
        JObject line = (JObject)data["line"];
        showLine = (bool)line["show"];
        penLine.Color = Color.FromName((string)line["color"]);
        penLine.DashStyle = (DashStyle)(int)line["style"];
        penLine.Width = (int)line["tickness"];
        brushLine.Color = penLine.Color;

        JObject signal = (JObject)data["signal"];
        showSignal = (bool)signal["show"];
        countSignal = (int)signal["count"];
        penSignal.Color = Color.FromName((string)signal["color"]);
        penSignal.DashStyle = (DashStyle)(int)signal["style"];
        penSignal.Width = (int)signal["tickness"];
        brushSignal.Color = penSignal.Color;
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Adds "line" and "signal" objects to the base JSON; the key names and types must match what
    /// Load reads.
    /// </summary>
    public override JObject Save()
    {
      JObject result = base.Save();

      JObject line = new JObject();
      line["show"] = showLine;
      line["color"] = penLine.Color.Name;
      line["style"] = (int)penLine.DashStyle;
      // Width is stored as an int, so a fractional pen width is truncated when saved.
      line["tickness"] = (int)penLine.Width;
      result["line"] = line;

      JObject signal = new JObject();
      signal["show"] = showSignal;
      signal["count"] = countSignal;
      signal["color"] = penSignal.Color.Name;
      signal["style"] = (int)penSignal.DashStyle;
      signal["tickness"] = (int)penSignal.Width;
      result["signal"] = signal;
      return result;
    }

    /// <summary>
    /// Lists only the visible series as objects, pairing each display name with its key in items.
    /// </summary>
    public override JArray GetObjects()
    {
      JArray objects = new JArray();

      if (showLine)
      {
        objects.Add(MakeObjectItem("AD", "LINE"));
      }
      if (showSignal)
      {
        objects.Add(MakeObjectItem("Signal", "SIGNAL"));
      }
      return objects;
    }

    /// <summary>
    /// Reads the base field; any assignment stores false, whatever value is given.
    /// </summary>
    public override bool UseFloatPoint { get { return useFloatPoint; } set { useFloatPoint = false; } }
  }

}
