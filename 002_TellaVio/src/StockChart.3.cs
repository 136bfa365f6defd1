/*
 * Saves and restores the chart's state as JSON in SaveFileName, and manages the user's drawings.
 * Load reads the stock code, visible size, colours and charts, adds default charts chosen by type
 * when none were loaded, then calls Save. Drawings for every stock code share the draws array.
 * LoadDrawing rebuilds only the entries for stockCode into drawingStack and their owning charts,
 * and Save replaces that code's entry with the current drawingStack. The delete, clear and init
 * operations each end with Save and Invalidate, so the file and the screen follow the in-memory
 * stack, while the button and scroll handlers adjust VisibleSize and ChartScroll.
 */
using TellaVio.Component;
using TellaVio.Drawing;
using Newtonsoft.Json.Linq;
using TellaVio.Dialog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Timers;
using System.Windows.Forms;

namespace TellaVio
{
    public partial class StockChart : Control, ColorSettingDialogDelegate
    {
        /// <summary>
        /// Removes the newest drawing, which is the last one in drawingStack, and asks every chart
        /// to drop it. On an empty stack it still saves and repaints.
        /// </summary>
        public void DeleteIndividualDrawing()
        {
            if (drawingStack.Count > 0)
            {
                DrawingComponentBase drawingComponent = drawingStack[drawingStack.Count - 1];
                drawingStack.Remove(drawingComponent);
                foreach (ChartComponentBase c in charts)
                {
                    c.RemoveDrawing(drawingComponent);
                }
            }
            Save();
            Invalidate();
        }

        /// <summary>
        /// Empties drawingStack and every chart's drawings. Save then writes an empty draw list for
        /// stockCode and keeps the entries for other codes in draws.
        /// </summary>
        public void ClearDrawing()
        {
            drawingStack.Clear();
            foreach (ChartComponentBase c in charts)
            {
                c.ClearDrawing();
            }
            Save();
            Invalidate();
        }
        /// <summary>
        /// Clears the in-memory drawings before reloading, because LoadDrawing only appends. This
        /// way the result matches whatever stockCode now holds.
        /// </summary>
        public void InitDrawing()
        {
            drawingStack.Clear();
            foreach (ChartComponentBase c in charts)
            {
                c.ClearDrawing();
            }
            LoadDrawing();
            Save();
            Invalidate();
        }
        /// <summary>
        /// Does nothing unless isSave is set. It needs draws to be filled first, which Load does,
        /// and it appends to drawingStack without clearing it.
        /// </summary>
        public void LoadDrawing()
        {
            if (!isSave)
            {
                return;
            }
            try
            {
                for (int y = 0; y < draws.Count; y++)
                {
                    JObject draw = (JObject)draws[y];
                    // Only entries whose code string equals stockCode are rebuilt; entries for
                    // other codes stay untouched in draws.
                    if ((String)draw["code"] == stockCode)
                    {
                        JArray drawArray = (JArray)draw["draw"];
                        for (int i = 0; i < drawArray.Count; i++)
                        {
                            JObject obj = (JObject)drawArray[i];
                            // The class is looked up by its name in the TellaVio.Drawing namespace
                            // and built through a constructor that takes the JObject. An unknown
                            // name gives a null type, and the exception ends the whole loop in the
                            // catch below.
                            DrawingComponentBase drawingComponent = (DrawingComponentBase)Type.GetType("TellaVio.Drawing." + (string)obj["name"]).GetConstructor(new Type[] { typeof(JObject) }).Invoke(new object[] { obj });
                            string parent = (string)obj["parent"];
                            // The saved parent is matched against each chart's runtime class name,
                            // and the first match wins.
                            foreach (ChartComponentBase c in charts)
                            {
                                if (parent.Equals(c.GetType().Name))
                                {
                                    drawingComponent.parent = c;
                                    break;
                                }
                            }
                            // A drawing whose parent is still null after matching is skipped, so
                            // it is neither shown nor saved again.
                            if (drawingComponent.parent != null)
                            {
                                // FixedPercentage and ElliotWave get the red fill, the white text
                                // brush and the centred string format; every other drawing gets
                                // only the shared pen and default brush.
                                if (drawingComponent is FixedPercentage)
                                {
                                    FixedPercentage fixedPercentage = (FixedPercentage)drawingComponent;
                                    fixedPercentage.Pen = penDrawing;
                                    fixedPercentage.Brush = brushRedDrawing;
                                    fixedPercentage.TextBrush = brushWhiteDrawing;
                                    fixedPercentage.StringFormat = centerFormat;
                                }
                                else if (drawingComponent is ElliotWave)
                                {
                                    ElliotWave elliotWave = (ElliotWave)drawingComponent;
                                    elliotWave.Pen = penDrawing;
                                    elliotWave.Brush = brushRedDrawing;
                                    elliotWave.TextBrush = brushWhiteDrawing;
                                    elliotWave.StringFormat = centerFormat;
                                }
                                else
                                {
                                    drawingComponent.Pen = penDrawing;
                                    drawingComponent.Brush = brushDrawing;
                                }
                                // Drawings are registered in file order, so
                                // DeleteIndividualDrawing later removes the last saved one first.
                                drawingComponent.parent.AddDrawing(drawingComponent);
                                drawingStack.Add(drawingComponent);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failure stops loading the remaining drawings, and those already added stay in
                // place.
                Console.Write(e.StackTrace);
            }
        }
        /// <summary>
        /// Restores the saved layout when isSave is set, falls back to defaults when no chart
        /// exists afterwards, and always ends with Save.
        /// </summary>
        public void Load()
        {
            try
            {
                if (isSave)
                {
                    String totalText = File.ReadAllText(SaveFileName);
                    JObject obj = JObject.Parse(totalText);
                    try
                    {
                        stockCode = (String)obj["code"];
                    }
                    catch (Exception)
                    {
                        stockCode = "";
                    }
                    try
                    {
                        // A missing or non-integer visibleSize throws here and falls back to 105.
                        visibleSize = (int)obj["visibleSize"];
                    }
                    catch (Exception)
                    {
                        visibleSize = 105;
                    }
                    // Without a colour object the current colours are kept.
                    JObject color = (JObject)obj["color"];
                    if (color != null)
                    {
                        base.BackColor = LoadColor(color["background"]);
                        textBrush.Color = LoadColor(color["defaultText"]);
                        bgBrush.Color = LoadColor(color["dataBackground"]);
                        // The crosshair pen shares the data text colour; only dataText is saved,
                        // so the pen follows it.
                        textDataBrush.Color = penCrossLine.Color = LoadColor(color["dataText"]);
                    }
                    // Each chart is created by name through AddChart, and a null result skips that
                    // entry.
                    foreach (JObject o in (JArray)obj["chart"])
                    {
                        ChartComponentBase c = AddChart((String)o["name"]);
                        if (c != null)
                        {
                            c.Load(o);
                        }
                    }
                    try
                    {
                        // The whole draws array is kept so that Save can write back drawings for
                        // other codes. A missing array becomes an empty one.
                        draws = (JArray)obj["draws"];
                        if (draws == null)
                        {
                            draws = new JArray();
                        }
                        LoadDrawing();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.StackTrace);
                    }
                }
            }
            catch (Exception e)
            {
                // Read or parse errors, such as a missing file, land here, and the code still goes
                // on to add default charts.
                Console.WriteLine(e.StackTrace);
            }
            // Default charts depend on type. For example, type 3 gives UpDownLast plus Volume,
            // type 7 builds Main with "Bar", and unlisted types get Main plus Volume.
            if (charts.Count == 0)
            {
                switch (type)
                {
                    case 2:
                        AddChart("PortpolioReturn", "Main");
                        AddChart("PortpolioOscillator", "Main");
                        break;
                    case 3:

                        AddChart("UpDownLast", "Main");
                        AddChart("Volume", "Main");
                        break;
                    case 5:
                        AddChart("UpDownLast", "Main");
                        break;
                    case 6:
                        AddChart("FrgnTrPrice", "Main");
                        break;
                    case 7:
                        AddChart("Main", "Bar");
                        AddChart("Volume", "Main");
                        break;
                    default:
                        AddChart("Main", "Main");
                        AddChart("Volume", "Main");
                        break;
                }
            }
            // Writing back at once stores the loaded or defaulted state, and creates the file on
            // first use when isSave is set.
            Save();
        }
        /// <summary>
        /// A colour saved by Color.Name: a known name, or the ARGB hex that Name gives for other colours.
        /// </summary>
        private static Color LoadColor(JToken name)
        {
            Color color = Color.FromName((string)name);
            // Non-known names are parsed as ARGB hex. For example, "ff102030" gives 0xFF102030:
            // alpha 255, red 0x10, green 0x20, blue 0x30.
            return color.IsKnownColor ? color : Color.FromArgb(int.Parse((string)name, System.Globalization.NumberStyles.HexNumber));
        }
        /// <summary>
        /// Rebuilds the whole document on each call and overwrites SaveFileName; nothing happens
        /// when isSave is false.
        /// </summary>
        public void Save()
        {
            if (isSave)
            {
                JObject obj = new JObject();
                JArray chartArray = new JArray();
                foreach (ChartComponentBase c in charts)
                {
                    chartArray.Add(c.Save());
                }
                obj["chart"] = chartArray;
                JObject colorObj = new JObject();
                colorObj["background"] = BackColor.Name;
                colorObj["defaultText"] = textBrush.Color.Name;
                colorObj["dataBackground"] = bgBrush.Color.Name;
                colorObj["dataText"] = textDataBrush.Color.Name;
                obj["color"] = colorObj;
                obj["visibleSize"] = visibleSize;
                JArray drawJArray = new JArray();
                // Entries for the current code are taken out of draws so that the fresh entry
                // appended below replaces them.
                for (int i = 0; i < draws.Count; i++)
                {
                    JObject obj1 = (JObject)draws[i];
                    if ((String)obj1["code"] == StockCode)
                    {
                        draws.Remove(obj1);
                    }
                }
                foreach (DrawingComponentBase c in drawingStack)
                {
                    drawJArray.Add(c.ToJObject());
                }
                JObject drawJObj = new JObject();
                drawJObj["draw"] = drawJArray;
                drawJObj["code"] = stockCode;
                // An entry is added even when drawingStack is empty, which gives an empty draw
                // list for this code.
                draws.Add(drawJObj);
                obj["draws"] = draws;
                obj["code"] = stockCode;
                File.WriteAllText(SaveFileName, obj.ToString());
            }
        }
        /// <summary>
        /// Shows fewer items by cutting the visible count by increaseBy. For example, 105 with a
        /// step of 10 becomes 95, while 10 would drop to 0 and is ignored.
        /// </summary>
        private void ButtonScaleExpand_Click(object sender, EventArgs e)
        {
            int visibleSize = VisibleSize;
            visibleSize -= increaseBy;
            if (visibleSize > 0)
            {
                VisibleSize = visibleSize;
            }
        }
        private void ButtonScreenSetup_Click(object sender, EventArgs e)
        {
            DataSizeDialog setSizeDialog = new DataSizeDialog();
            setSizeDialog.VisibleSize = visibleSize;
            setSizeDialog.IncreaseBy = increaseBy;
            // The total offered to the dialog counts the loaded items plus the countFuture slots.
            int itemCount = items.Count + countFuture;
            setSizeDialog.TotalSize = itemCount;
            if (setSizeDialog.ShowDialog() == DialogResult.OK)
            {
                VisibleSize = setSizeDialog.VisibleSize;
                increaseBy = setSizeDialog.IncreaseBy;
            }
            setSizeDialog.Dispose();
        }
        /// <summary>
        /// Shows more items while the count is below items plus countFuture. For example, 100
        /// items, 5 future slots, visible 100 and a step of 10 give 110, which may go past the
        /// total by up to one step less one.
        /// </summary>
        private void ButtonScaleReduce_Click(object sender, EventArgs e)
        {
            int visibleSize = VisibleSize;
            int itemCount = items.Count + countFuture;
            if (visibleSize < itemCount)
            {
                visibleSize += increaseBy;
                VisibleSize = visibleSize;
            }
        }
        private void ButtonTextWindow_Click(object sender, EventArgs e)
        {
        }
        private void ButtonDataWindow_Click(object sender, EventArgs e)
        {
            // Flips the data window flag and repaints so the change shows at once.
            ShowDataWindow = !ShowDataWindow;
            Invalidate();
        }
        private void DataWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
        }
        private void ScrollBar_ValueChanged(object sender, EventArgs e)
        {
            // The scroll value is negated into ChartScroll, so a value of 30 sets ChartScroll to
            // -30.
            ChartScroll = -scrollBar.Value;
        }
        /// <summary>
        /// Charts are disposed on both paths. Each pen, brush, format and font is disposed only
        /// when disposing and then set to null, so a repeated call skips it, and base.Dispose runs
        /// last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            foreach (ChartComponentBase c in charts)
            {
                c.Dispose(disposing);
            }
            if (disposing && (penLine != null))
            {
                penLine.Dispose();
                penLine = null;
            }
            if (disposing && (penZeroLine != null))
            {
                penZeroLine.Dispose();
                penZeroLine = null;
            }
            if (disposing && (penDashLine != null))
            {
                penDashLine.Dispose();
                penDashLine = null;
            }
            if (disposing && (bgBrush != null))
            {
                bgBrush.Dispose();
                bgBrush = null;
            }
            if (disposing && (textBrush != null))
            {
                textBrush.Dispose();
                textBrush = null;
            }
            if (disposing && (textDataBrush != null))
            {
                textDataBrush.Dispose();
                textDataBrush = null;
            }
            if (disposing && (deleteBrush != null))
            {
                deleteBrush.Dispose();
                deleteBrush = null;
            }
            if (disposing && (penDrawing != null))
            {
                penDrawing.Dispose();
                penDrawing = null;
            }
            if (disposing && (brushDrawing != null))
            {
                brushDrawing.Dispose();
                brushDrawing = null;
            }
            if (disposing && (brushRedDrawing != null))
            {
                brushRedDrawing.Dispose();
                brushRedDrawing = null;
            }
            if (disposing && (brushWhiteDrawing != null))
            {
                brushWhiteDrawing.Dispose();
                brushWhiteDrawing = null;
            }
            if (disposing && (centerFormat != null))
            {
                centerFormat.Dispose();
                centerFormat = null;
            }
            if (disposing && (FontBig != null))
            {
                FontBig.Dispose();
                FontBig = null;
            }
            if (disposing && (FontSmall != null))
            {
                FontSmall.Dispose();
                FontSmall = null;
            }
            base.Dispose(disposing);
        }
    }
}
