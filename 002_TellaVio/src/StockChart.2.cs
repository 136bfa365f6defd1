/*
 * Sets up the stock chart control's scroll bar, buttons and right-click menu, and turns menu
 * choices into chart-tool modes, indicator changes and color changes. Each of the three init
 * methods builds the same controls and menu, and they differ only in the type code they store.
 * Each chart-tool menu item calls a public Draw method that sets drawingMode to a tool code and
 * drawingStep to 0, so the chart's mouse handling starts that tool from its first point. Color,
 * indicator and drawing changes end with Save, which stores the chart's state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using TellaVio.Component;
using TellaVio.Drawing;
using TellaVio.Dialog;


namespace TellaVio
{
    public partial class StockChart : Control, ColorSettingDialogDelegate
    {
        /// <summary>
        /// Stores type 4, then builds the same scroll bar, five buttons and context menu as the
        /// other two init methods. Handlers are attached with +=, so each further call to any init
        /// method on the same instance adds another subscription and adds the controls again.
        /// </summary>
        public void initStockPriceDaily()
        {
            this.type = 4;

            // With RightToLeft set, the scroll bar is laid out mirrored, so its start is on the
            // right-hand side.
            this.scrollBar.RightToLeft = RightToLeft.Yes;
            this.scrollBar.ValueChanged += new EventHandler(this.ScrollBar_ValueChanged);
            this.Controls.Add(this.scrollBar);

            this.buttonDataWindow.Text = "D";
            this.buttonDataWindow.FlatStyle = FlatStyle.Flat;
            this.buttonDataWindow.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            this.buttonDataWindow.BackColor = Color.FromArgb(240, 240, 240);
            this.buttonDataWindow.ForeColor = Color.Black;
            this.buttonDataWindow.Margin = new Padding(0);
            this.buttonDataWindow.Click += new EventHandler(this.ButtonDataWindow_Click);
            // Every button uses this same font, set in pixels, so the 10-unit size does not change
            // with the screen's DPI setting.
            this.buttonDataWindow.Font = new Font("굴림", 10f, System.Drawing.FontStyle.Regular, GraphicsUnit.Pixel);
            this.Controls.Add(this.buttonDataWindow);

            this.buttonTextWindow.Text = "T";
            this.buttonTextWindow.FlatStyle = FlatStyle.Flat;
            this.buttonTextWindow.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            this.buttonTextWindow.BackColor = Color.FromArgb(240, 240, 240);
            this.buttonTextWindow.ForeColor = Color.Black;
            this.buttonTextWindow.Margin = new Padding(0);
            this.buttonTextWindow.Click += new EventHandler(this.ButtonTextWindow_Click);
            this.buttonTextWindow.Font = new Font("굴림", 10f, System.Drawing.FontStyle.Regular, GraphicsUnit.Pixel);
            // The text-window button is created, wired and added like the others but starts
            // hidden, so it takes no space until something sets Visible to true.
            this.buttonTextWindow.Visible = false;
            this.Controls.Add(this.buttonTextWindow);
            
            this.buttonScaleReduce.Text = "-";
            this.buttonScaleReduce.FlatStyle = FlatStyle.Flat;
            this.buttonScaleReduce.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            this.buttonScaleReduce.BackColor = Color.FromArgb(240, 240, 240);
            this.buttonScaleReduce.ForeColor = Color.Black;
            this.buttonScaleReduce.Margin = new Padding(0);
            this.buttonScaleReduce.Click += new EventHandler(this.ButtonScaleReduce_Click);
            this.buttonScaleReduce.Font = new Font("굴림", 10f, System.Drawing.FontStyle.Regular, GraphicsUnit.Pixel);
            this.Controls.Add(this.buttonScaleReduce);

            this.buttonScreenSetup.Text = "S";
            this.buttonScreenSetup.FlatStyle = FlatStyle.Flat;
            this.buttonScreenSetup.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            this.buttonScreenSetup.BackColor = Color.FromArgb(240, 240, 240);
            this.buttonScreenSetup.ForeColor = Color.Black;
            this.buttonScreenSetup.Margin = new Padding(0);
            this.buttonScreenSetup.Click += new EventHandler(this.ButtonScreenSetup_Click);
            this.buttonScreenSetup.Font = new Font("굴림", 10f, System.Drawing.FontStyle.Regular, GraphicsUnit.Pixel);
            this.Controls.Add(this.buttonScreenSetup);

            this.buttonScaleExpand.Text = "+";
            this.buttonScaleExpand.FlatStyle = FlatStyle.Flat;
            this.buttonScaleExpand.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            this.buttonScaleExpand.BackColor = Color.FromArgb(240, 240, 240);
            this.buttonScaleExpand.ForeColor = Color.Black;
            this.buttonScaleExpand.Margin = new Padding(0);
            this.buttonScaleExpand.Click += new EventHandler(this.ButtonScaleExpand_Click);
            this.buttonScaleExpand.Font = new Font("굴림", 10f, System.Drawing.FontStyle.Regular, GraphicsUnit.Pixel);
            this.Controls.Add(this.buttonScaleExpand);
            
            ContextMenu contextMenu = new ContextMenu();
            // Kept as a field, unlike most menu items, so the menu item object stays reachable
            // from the rest of the class; its check mark starts from IsSave.
            this.itemSaveConfig = new MenuItem("Save execution configuration");
            this.itemSaveConfig.Checked = IsSave;
            this.itemSaveConfig.Click += ItemSaveConfig_Click;
            contextMenu.MenuItems.Add(this.itemSaveConfig);
            // Adding the string "-" makes a separator line in a WinForms menu, not a clickable
            // item.
            contextMenu.MenuItems.Add("-");

            MenuItem itemChartTools = new MenuItem("Chart Tools");
            // MakeMenuChartTools builds new MenuItem objects on each call, so each init method's
            // menu gets its own items instead of sharing them with another menu.
            itemChartTools.MenuItems.AddRange(MakeMenuChartTools());
            contextMenu.MenuItems.Add(itemChartTools);

            MenuItem itemClearChartTools = new MenuItem("Clear Chart Tools");
            itemClearChartTools.Click += ItemClearChartTools_Click;
            contextMenu.MenuItems.Add(itemClearChartTools);
            contextMenu.MenuItems.Add("-");

            // Both this menu item and the D button run ButtonDataWindow_Click, so the two give the
            // same result; its check mark starts from ShowDataWindow.
            this.itemDataWindow = new MenuItem("Data Window");
            this.itemDataWindow.Checked = ShowDataWindow;
            this.itemDataWindow.Click += ButtonDataWindow_Click;
            contextMenu.MenuItems.Add(this.itemDataWindow);

            // The menu is assigned before the Color Settings item is added. Because the same
            // ContextMenu object is changed afterwards, that item still appears, as the last
            // entry.
            this.ContextMenu = contextMenu;

            MenuItem itemColorSetting = new MenuItem("Color Settings");
            itemColorSetting.Click += ItemColorSetting_Click;
            contextMenu.MenuItems.Add(itemColorSetting);
        }

        /// <summary>
        /// Same setup as initStockPriceDaily, but stores type 5.
        /// </summary>
        public void initStockPriceTickSingle()
        {
            // The type code is the only value that differs between this method and the other two
            // init methods.
            this.type = 5;
            
            this.scrollBar.RightToLeft = RightToLeft.Yes;
            this.scrollBar.ValueChanged += new EventHandler(this.ScrollBar_ValueChanged);
            this.Controls.Add(this.scrollBar);

            this.buttonDataWindow.Text = "D";
            this.buttonDataWindow.FlatStyle = FlatStyle.Flat;
            this.buttonDataWindow.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            this.buttonDataWindow.BackColor = Color.FromArgb(240, 240, 240);
            this.buttonDataWindow.ForeColor = Color.Black;
            this.buttonDataWindow.Margin = new Padding(0);
            this.buttonDataWindow.Click += new EventHandler(this.ButtonDataWindow_Click);
            this.buttonDataWindow.Font = new Font("굴림", 10f, System.Drawing.FontStyle.Regular, GraphicsUnit.Pixel);
            this.Controls.Add(this.buttonDataWindow);

            this.buttonTextWindow.Text = "T";
            this.buttonTextWindow.FlatStyle = FlatStyle.Flat;
            this.buttonTextWindow.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            this.buttonTextWindow.BackColor = Color.FromArgb(240, 240, 240);
            this.buttonTextWindow.ForeColor = Color.Black;
            this.buttonTextWindow.Margin = new Padding(0);
            this.buttonTextWindow.Click += new EventHandler(this.ButtonTextWindow_Click);
            this.buttonTextWindow.Font = new Font("굴림", 10f, System.Drawing.FontStyle.Regular, GraphicsUnit.Pixel);
            this.buttonTextWindow.Visible = false;
            this.Controls.Add(this.buttonTextWindow);

            this.buttonScaleReduce.Text = "-";
            this.buttonScaleReduce.FlatStyle = FlatStyle.Flat;
            this.buttonScaleReduce.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            this.buttonScaleReduce.BackColor = Color.FromArgb(240, 240, 240);
            this.buttonScaleReduce.ForeColor = Color.Black;
            this.buttonScaleReduce.Margin = new Padding(0);
            this.buttonScaleReduce.Click += new EventHandler(this.ButtonScaleReduce_Click);
            this.buttonScaleReduce.Font = new Font("굴림", 10f, System.Drawing.FontStyle.Regular, GraphicsUnit.Pixel);
            this.Controls.Add(this.buttonScaleReduce);

            this.buttonScreenSetup.Text = "S";
            this.buttonScreenSetup.FlatStyle = FlatStyle.Flat;
            this.buttonScreenSetup.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            this.buttonScreenSetup.BackColor = Color.FromArgb(240, 240, 240);
            this.buttonScreenSetup.ForeColor = Color.Black;
            this.buttonScreenSetup.Margin = new Padding(0);
            this.buttonScreenSetup.Click += new EventHandler(this.ButtonScreenSetup_Click);
            this.buttonScreenSetup.Font = new Font("굴림", 10f, System.Drawing.FontStyle.Regular, GraphicsUnit.Pixel);
            this.Controls.Add(this.buttonScreenSetup);

            this.buttonScaleExpand.Text = "+";
            this.buttonScaleExpand.FlatStyle = FlatStyle.Flat;
            this.buttonScaleExpand.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            this.buttonScaleExpand.BackColor = Color.FromArgb(240, 240, 240);
            this.buttonScaleExpand.ForeColor = Color.Black;
            this.buttonScaleExpand.Margin = new Padding(0);
            this.buttonScaleExpand.Click += new EventHandler(this.ButtonScaleExpand_Click);
            this.buttonScaleExpand.Font = new Font("굴림", 10f, System.Drawing.FontStyle.Regular, GraphicsUnit.Pixel);
            this.Controls.Add(this.buttonScaleExpand);

            ContextMenu contextMenu = new ContextMenu();
            this.itemSaveConfig = new MenuItem("Save execution configuration");
            this.itemSaveConfig.Checked = IsSave;
            this.itemSaveConfig.Click += ItemSaveConfig_Click;
            contextMenu.MenuItems.Add(this.itemSaveConfig);
            contextMenu.MenuItems.Add("-");

            MenuItem itemChartTools = new MenuItem("Chart Tools");
            itemChartTools.MenuItems.AddRange(MakeMenuChartTools());
            contextMenu.MenuItems.Add(itemChartTools);

            MenuItem itemClearChartTools = new MenuItem("Clear Chart Tools");
            itemClearChartTools.Click += ItemClearChartTools_Click;
            contextMenu.MenuItems.Add(itemClearChartTools);
            contextMenu.MenuItems.Add("-");

            this.itemDataWindow = new MenuItem("Data Window");
            this.itemDataWindow.Checked = ShowDataWindow;
            this.itemDataWindow.Click += ButtonDataWindow_Click;
            contextMenu.MenuItems.Add(this.itemDataWindow);

            this.ContextMenu = contextMenu;

            MenuItem itemColorSetting = new MenuItem("Color Settings");
            itemColorSetting.Click += ItemColorSetting_Click;
            contextMenu.MenuItems.Add(itemColorSetting);
        }

        /// <summary>
        /// Same setup as initStockPriceDaily, but stores type 6.
        /// </summary>
        public void initFrgnTrPrice()
        {
            this.type = 6;
            
            this.scrollBar.RightToLeft = RightToLeft.Yes;
            this.scrollBar.ValueChanged += new EventHandler(this.ScrollBar_ValueChanged);
            this.Controls.Add(this.scrollBar);

            this.buttonDataWindow.Text = "D";
            this.buttonDataWindow.FlatStyle = FlatStyle.Flat;
            this.buttonDataWindow.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            this.buttonDataWindow.BackColor = Color.FromArgb(240, 240, 240);
            this.buttonDataWindow.ForeColor = Color.Black;
            this.buttonDataWindow.Margin = new Padding(0);
            this.buttonDataWindow.Click += new EventHandler(this.ButtonDataWindow_Click);
            this.buttonDataWindow.Font = new Font("굴림", 10f, System.Drawing.FontStyle.Regular, GraphicsUnit.Pixel);
            this.Controls.Add(this.buttonDataWindow);

            this.buttonTextWindow.Text = "T";
            this.buttonTextWindow.FlatStyle = FlatStyle.Flat;
            this.buttonTextWindow.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            this.buttonTextWindow.BackColor = Color.FromArgb(240, 240, 240);
            this.buttonTextWindow.ForeColor = Color.Black;
            this.buttonTextWindow.Margin = new Padding(0);
            this.buttonTextWindow.Click += new EventHandler(this.ButtonTextWindow_Click);
            this.buttonTextWindow.Font = new Font("굴림", 10f, System.Drawing.FontStyle.Regular, GraphicsUnit.Pixel);
            this.buttonTextWindow.Visible = false;
            this.Controls.Add(this.buttonTextWindow);

            this.buttonScaleReduce.Text = "-";
            this.buttonScaleReduce.FlatStyle = FlatStyle.Flat;
            this.buttonScaleReduce.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            this.buttonScaleReduce.BackColor = Color.FromArgb(240, 240, 240);
            this.buttonScaleReduce.ForeColor = Color.Black;
            this.buttonScaleReduce.Margin = new Padding(0);
            this.buttonScaleReduce.Click += new EventHandler(this.ButtonScaleReduce_Click);
            this.buttonScaleReduce.Font = new Font("굴림", 10f, System.Drawing.FontStyle.Regular, GraphicsUnit.Pixel);
            this.Controls.Add(this.buttonScaleReduce);

            this.buttonScreenSetup.Text = "S";
            this.buttonScreenSetup.FlatStyle = FlatStyle.Flat;
            this.buttonScreenSetup.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            this.buttonScreenSetup.BackColor = Color.FromArgb(240, 240, 240);
            this.buttonScreenSetup.ForeColor = Color.Black;
            this.buttonScreenSetup.Margin = new Padding(0);
            this.buttonScreenSetup.Click += new EventHandler(this.ButtonScreenSetup_Click);
            this.buttonScreenSetup.Font = new Font("굴림", 10f, System.Drawing.FontStyle.Regular, GraphicsUnit.Pixel);
            this.Controls.Add(this.buttonScreenSetup);

            this.buttonScaleExpand.Text = "+";
            this.buttonScaleExpand.FlatStyle = FlatStyle.Flat;
            this.buttonScaleExpand.FlatAppearance.BorderColor = Color.FromArgb(196, 196, 196);
            this.buttonScaleExpand.BackColor = Color.FromArgb(240, 240, 240);
            this.buttonScaleExpand.ForeColor = Color.Black;
            this.buttonScaleExpand.Margin = new Padding(0);
            this.buttonScaleExpand.Click += new EventHandler(this.ButtonScaleExpand_Click);
            this.buttonScaleExpand.Font = new Font("굴림", 10f, System.Drawing.FontStyle.Regular, GraphicsUnit.Pixel);
            this.Controls.Add(this.buttonScaleExpand);

            ContextMenu contextMenu = new ContextMenu();
            this.itemSaveConfig = new MenuItem("Save execution configuration");
            this.itemSaveConfig.Checked = IsSave;
            this.itemSaveConfig.Click += ItemSaveConfig_Click;
            contextMenu.MenuItems.Add(this.itemSaveConfig);
            contextMenu.MenuItems.Add("-");

            MenuItem itemChartTools = new MenuItem("Chart Tools");
            itemChartTools.MenuItems.AddRange(MakeMenuChartTools());
            contextMenu.MenuItems.Add(itemChartTools);

            MenuItem itemClearChartTools = new MenuItem("Clear Chart Tools");
            itemClearChartTools.Click += ItemClearChartTools_Click;
            contextMenu.MenuItems.Add(itemClearChartTools);
            contextMenu.MenuItems.Add("-");

            this.itemDataWindow = new MenuItem("Data Window");
            this.itemDataWindow.Checked = ShowDataWindow;
            this.itemDataWindow.Click += ButtonDataWindow_Click;
            contextMenu.MenuItems.Add(this.itemDataWindow);
            
            this.ContextMenu = contextMenu;

            MenuItem itemColorSetting = new MenuItem("Color Settings");
            itemColorSetting.Click += ItemColorSetting_Click;
            contextMenu.MenuItems.Add(itemColorSetting);
        }

        /// <summary>
        /// Opens the color dialog preloaded with the chart's current colors and applies them only
        /// when the user confirms with OK.
        /// </summary>
        private void ItemColorSetting_Click(object sender, EventArgs e)
        {
            var dialog = new ColorSettingDialog();
            // The chart passes itself as the dialog's Delegate; StockChart implements
            // ColorSettingDialogDelegate for this.
            dialog.Delegate = this;
            // The dialog gets four values: the control background, the default text brush color,
            // the data-window background brush color and the data text brush color.
            dialog.Background = BackColor;
            dialog.DefaultText = this.textBrush.Color;
            dialog.DataBackground = this.bgBrush.Color;
            dialog.DataText = this.textDataBrush.Color;
            // ApplyDisable is called after the values are loaded and before the dialog is shown.
            dialog.ApplyDisable();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OnApplyColorSetting(dialog);
            }
            // The dialog is disposed on every path that returns from ShowDialog, whether or not
            // the user pressed OK.
            dialog.Dispose();
        }

        /// <summary>
        /// Copies the four colors from the dialog onto the control and its brushes and pen, then
        /// saves. Any later painting with these brushes uses the new colors.
        /// </summary>
        public void OnApplyColorSetting(ColorSettingDialog dialog)
        {
            // base.BackColor sets the control's background directly on the Control base class.
            base.BackColor = dialog.Background;
            textBrush.Color = dialog.DefaultText;
            bgBrush.Color = dialog.DataBackground;
            textDataBrush.Color = dialog.DataText;
            // The cross-line pen takes the data text color, so the cross line always matches the
            // data text.
            penCrossLine.Color = dialog.DataText;
            // Saves right after the change, so the new colors are stored as soon as they are
            // applied.
            Save();
        }

        /// <summary>
        /// Builds the Chart Tools submenu in display order. Each item's Click handler calls one
        /// Draw method, and "-" entries draw separator lines that split the tools into groups.
        /// </summary>
        private MenuItem[] MakeMenuChartTools()
        {
            List<MenuItem> list = new List<MenuItem>();

            MenuItem itemDeleteIndividual = new MenuItem("Delete Individual");
            itemDeleteIndividual.Click += ItemDeleteIndividual_Click;
            list.Add(itemDeleteIndividual);
            // A separator keeps Delete Individual apart from the tools that start new drawings.
            list.Add(new MenuItem("-"));

            MenuItem itemSimpleLine = new MenuItem("Simple Line");
            itemSimpleLine.Click += ItemSimpleLine_Click;
            list.Add(itemSimpleLine);

            MenuItem itemTriangle = new MenuItem("Triangle");
            itemTriangle.Click += ItemTriangle_Click;
            list.Add(itemTriangle);

            MenuItem itemRectangle = new MenuItem("Rectangle");
            itemRectangle.Click += itemRectangle_Click;
            list.Add(itemRectangle);

            MenuItem itemCircle = new MenuItem("Circle");
            itemCircle.Click += itemCircle_Click;
            list.Add(itemCircle);

            MenuItem itemTrendLine = new MenuItem("Trend Line");
            itemTrendLine.Click += ItemTrendLine_Click;
            list.Add(itemTrendLine);

            MenuItem itemParallelCopy = new MenuItem("Parallel Copy");
            itemParallelCopy.Click += ItemParallelCopy_Click;
            list.Add(itemParallelCopy);

            MenuItem itemFibonacci = new MenuItem("Fibonacci");
            // Fibonacci has no Click handler of its own; it only opens the submenu built by
            // MakeMenuFibonacci.
            itemFibonacci.MenuItems.AddRange(MakeMenuFibonacci());
            list.Add(itemFibonacci);
            list.Add(new MenuItem("-"));

            // The caption reads Tirone Line while the handler and Draw method are named Trizone;
            // all three refer to the same menu item.
            MenuItem itemTrizoneLine = new MenuItem("Tirone Line");
            itemTrizoneLine.Click += ItemTrizoneLine_Click;
            list.Add(itemTrizoneLine);

            MenuItem itemQuadrantLine = new MenuItem("Quadrant Line");
            itemQuadrantLine.Click += ItemQuadrantLine_Click;
            list.Add(itemQuadrantLine);

            MenuItem itemRegressionLine = new MenuItem("Regression Line");
            itemRegressionLine.Click += ItemRegressionLine_Click;
            list.Add(itemRegressionLine);

            MenuItem itemRegressionChannel = new MenuItem("Regression Channel");
            itemRegressionChannel.Click += ItemRegressionChannel_Click;
            list.Add(itemRegressionChannel);
            list.Add(new MenuItem("-"));

            MenuItem itemSupportResistance = new MenuItem("Support / Resistance");
            itemSupportResistance.Click += ItemSupportResistance_Click;
            list.Add(itemSupportResistance);

            MenuItem itemStandardCycle = new MenuItem("Standard Cycle");
            itemStandardCycle.Click += ItemStandardCycle_Click;
            list.Add(itemStandardCycle);

            MenuItem itemGannAngle = new MenuItem("Gann Angle");
            itemGannAngle.Click += ItemGannAngle_Click;
            list.Add(itemGannAngle);

            MenuItem itemFixedPercentage = new MenuItem("Fixed Percentage");
            itemFixedPercentage.Click += ItemFixedPercentage_Click;
            list.Add(itemFixedPercentage);
            list.Add(new MenuItem("-"));

            MenuItem itemAndrewsPitchfork = new MenuItem("Andrews Pitchfork");
            itemAndrewsPitchfork.Click += ItemAndrewsPitchfork_Click;
            list.Add(itemAndrewsPitchfork);

            MenuItem itemElliotWave = new MenuItem("Elliot Wave");
            itemElliotWave.Click += ItemElliotWave_Click;
            list.Add(itemElliotWave);

            // Cross Line is the last entry, so it is the bottom item of the submenu.
            MenuItem itemCrossLine = new MenuItem("Cross Line");
            itemCrossLine.Click += ItemCrossLine_Click;
            list.Add(itemCrossLine);

            return list.ToArray();
        }

        /// <summary>
        /// Every handler from here down to ItemTrendLine_Click ignores sender and e. Each only
        /// calls the matching public method, so code outside the menu can start the same tools by
        /// calling those methods directly.
        /// </summary>
        private void ItemCrossLine_Click(object sender, EventArgs e)
        {
            DrawCrossLine();
        }

        private void ItemElliotWave_Click(object sender, EventArgs e)
        {
            DrawElliotWave();
        }

        private void ItemAndrewsPitchfork_Click(object sender, EventArgs e)
        {
            DrawAndrewsPitchfork();
        }

        private void ItemFixedPercentage_Click(object sender, EventArgs e)
        {
            DrawFixedPercentage();
        }

        private void ItemGannAngle_Click(object sender, EventArgs e)
        {
            DrawGannAngle();
        }

        private void ItemStandardCycle_Click(object sender, EventArgs e)
        {
            DrawStandardCycle();
        }

        private void ItemSupportResistance_Click(object sender, EventArgs e)
        {
            DrawSupportResistance();
        }

        private void ItemRegressionChannel_Click(object sender, EventArgs e)
        {
            DrawRegressionChannel();
        }

        private void ItemRegressionLine_Click(object sender, EventArgs e)
        {
            DrawRegressionLine();
        }

        private void ItemQuadrantLine_Click(object sender, EventArgs e)
        {
            DrawQuadrantLine();
        }

        private void ItemTrizoneLine_Click(object sender, EventArgs e)
        {
            DrawTrizoneLine();
        }

        /// <summary>
        /// Parallel Copy does not start a drawing mode. CopyTrendLine turns on copy mode and sets
        /// drawingMode to 0.
        /// </summary>
        private void ItemParallelCopy_Click(object sender, EventArgs e)
        {
            CopyTrendLine();
        }

        /// <summary>
        /// Removing one drawing is handled by DeleteIndividualDrawing, not by one of the
        /// drawing-mode setters.
        /// </summary>
        private void ItemDeleteIndividual_Click(object sender, EventArgs e)
        {
            DeleteIndividualDrawing();
        }

        private void ItemSimpleLine_Click(object sender, EventArgs e)
        {
            DrawSimpleLine();
        }

        private void ItemTriangle_Click(object sender, EventArgs e)
        {
            DrawTriangle();
        }

        private void itemRectangle_Click(object sender, EventArgs e)
        {
            DrawRectangle();
        }

        private void itemCircle_Click(object sender, EventArgs e)
        {
            DrawCircle();
        }

        private void ItemTrendLine_Click(object sender, EventArgs e)
        {
            DrawTrendLine();
        }

        /// <summary>
        /// Builds the four Fibonacci tool items. Their mode codes do not follow menu order: Arc is
        /// 2, Fan is 3, Retracements is 4 and Time Zone is 5.
        /// </summary>
        private MenuItem[] MakeMenuFibonacci()
        {
            List<MenuItem> list = new List<MenuItem>();

            MenuItem itemArc = new MenuItem("Arc");
            itemArc.Click += ItemFibonacciArc_Click;
            list.Add(itemArc);

            MenuItem itemFan = new MenuItem("Fan");
            itemFan.Click += ItemFibonacciFan_Click;
            list.Add(itemFan);

            MenuItem itemRetracements = new MenuItem("Retracements");
            itemRetracements.Click += ItemFibonacciRetracements_Click;
            list.Add(itemRetracements);

            MenuItem itemTimeZone = new MenuItem("Time Zone");
            itemTimeZone.Click += ItemFibonacciTimeZone_Click;
            list.Add(itemTimeZone);

            return list.ToArray();
        }

        private void ItemFibonacciTimeZone_Click(object sender, EventArgs e)
        {
            DrawFibonacciTimeZone();
        }

        private void ItemFibonacciRetracements_Click(object sender, EventArgs e)
        {
            DrawFibonacciRetracements();
        }

        private void ItemFibonacciFan_Click(object sender, EventArgs e)
        {
            DrawFibonacciFan();
        }

        private void ItemFibonacciArc_Click(object sender, EventArgs e)
        {
            DrawFibonacciArc();
        }

        /// <summary>
        /// Removes every drawing at once through ClearDrawing. Delete Individual handles a single
        /// drawing.
        /// </summary>
        private void ItemClearChartTools_Click(object sender, EventArgs e)
        {
            ClearDrawing();
        }
        
        /// <summary>
        /// Finds the indicator pane under the last stored mouse point by comparing only Y against
        /// each pane's vertical band. It then lets the user pick a replacement indicator class for
        /// that pane.
        /// </summary>
        private void ItemReplaceIndicator_Click(object sender, EventArgs e)
        {
            foreach (var chart in charts)
            {
                // The band includes its top edge and excludes its bottom edge. With a pane at Y
                // 100 and height 50, Y from 100 to 149 matches, and 150 belongs to the next pane.
                if (mousePoint.Y >= chart.Location.Y && mousePoint.Y < chart.Location.Y + chart.Size.Height)
                {
                    var dialog = new IndicatorSelectDialog();
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        var selectedItem = dialog.SelectedItem;
                        if (selectedItem != null)
                        {
                            // ReplaceChart takes the pane and the chosen class name; a null result
                            // means nothing was replaced, and in that case nothing is saved.
                            var newChart = ReplaceChart(chart, selectedItem.ClassName);
                            if (newChart != null)
                            {
                                Save();
                            }
                        }
                    }
                    // The dialog is disposed whether the user confirmed or cancelled.
                    dialog.Dispose();
                    // The loop stops at the first pane that contains the point, so at most one
                    // pane is replaced and the charts loop is not continued after the change.
                    break;
                }
            }
        }

        /// <summary>
        /// Uses the same Y band test as ItemReplaceIndicator_Click to find the pane under the mouse
        /// point, then removes that pane.
        /// </summary>
        private void ItemRemoveIndicator_Click(object sender, EventArgs e)
        {
            foreach (var chart in charts)
            {
                if (mousePoint.Y >= chart.Location.Y && mousePoint.Y < chart.Location.Y + chart.Size.Height)
                {
                    // RemoveChart returns null when nothing was removed; only a non-null result
                    // triggers Save.
                    var remove = RemoveChart(chart);
                    if (remove != null)
                    {
                        Save();
                    }
                    // The loop stops after the first matching pane, so one click removes at most
                    // one pane.
                    break;
                }
            }
        }

        /// <summary>
        /// Adding an indicator goes through the shared ShowIndicatorDialog flow, which is also
        /// public.
        /// </summary>
        private void ItemAddIndicator_Click(object sender, EventArgs e)
        {
            ShowIndicatorDialog();
        }
        
        /// <summary>
        /// Toggles IsSave. It saves only when saving has just been turned on, so turning it off
        /// writes nothing.
        /// </summary>
        private void ItemSaveConfig_Click(object sender, EventArgs e)
        {
            this.IsSave = !this.IsSave;
            if (this.IsSave)
            {
                Save();
            }
        }

        /// <summary>
        /// Lets the user pick an indicator. If a pane of the chosen class already exists, that pane
        /// shows the indicator; otherwise a new pane of that class is added. Either way the result
        /// is saved.
        /// </summary>
        public void ShowIndicatorDialog()
        {
            var dialog = new IndicatorSelectDialog();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                var selectedItem = dialog.SelectedItem;
                if (selectedItem != null)
                {
                    ChartComponentBase chart = null;
                    foreach (var _chart in this.charts)
                    {
                        // Matching uses the runtime type's short Name, without the namespace, and
                        // an exact case-sensitive comparison. A pane of type XYZ matches ClassName
                        // "XYZ" but not "xyz" or a namespace-qualified name.
                        if (_chart.GetType().Name.Equals(selectedItem.ClassName))
                        {
                            chart = _chart;
                            // Only the first pane of the matching class is used; any later pane of
                            // the same class is ignored.
                            break;
                        }
                    }
                    if (chart == null)
                    {
                        // A new pane is created only when no existing pane has the chosen class,
                        // so choosing a second indicator of the same class adds it to the existing
                        // pane.
                        AddChart(selectedItem.ClassName, selectedItem.IndicatorName);
                    }
                    else
                    {
                        chart.ShowIndicator(selectedItem.IndicatorName);
                    }
                    // Saves after either the add or the show. Cancelling, or a null selection,
                    // saves nothing.
                    Save();
                }
            }
            // Disposed on both the OK and the cancel path.
            dialog.Dispose();
        }
        
        /// <summary>
        /// Each Draw method below follows one pattern: clear copy mode, set drawingMode to the
        /// tool's code and set drawingStep to 0. The codes used here are 17 Simple Line, 18
        /// Triangle, 19 Rectangle, 20 Circle, 1 Trend Line, 2 to 5 for the Fibonacci tools, and 6
        /// to 16 for Tirone through Cross Line in reverse menu order.
        /// </summary>
        public void DrawSimpleLine()
        {
            // Clearing copyTrendLine keeps copy mode and a drawing mode from being active
            // together.
            this.copyTrendLine = false;
            this.drawingMode = 17;
            // Setting drawingStep to 0 restarts the point sequence, so a half-finished drawing
            // from an earlier tool is not carried into this one.
            this.drawingStep = 0;
        }

        public void DrawTriangle()
        {
            this.copyTrendLine = false;
            this.drawingMode = 18;
            this.drawingStep = 0;
        }

        public void DrawRectangle()
        {
            this.copyTrendLine = false;
            this.drawingMode = 19;
            this.drawingStep = 0;
        }

        public void DrawCircle()
        {
            this.copyTrendLine = false;
            this.drawingMode = 20;
            this.drawingStep = 0;
        }

        public void DrawTrendLine()
        {
            this.copyTrendLine = false;
            this.drawingMode = 1;
            this.drawingStep = 0;
        }

        /// <summary>
        /// When the form this is attached to closes, this resets to mode 0 with step 0.
        /// copyTrendLine is left unchanged.
        /// </summary>
        private void DrawingTrendLine_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.drawingMode = 0;
            this.drawingStep = 0;
        }

        /// <summary>
        /// The reverse of the Draw methods: copy mode is turned on and drawingMode is set to 0, so
        /// no drawing tool is active while copying.
        /// </summary>
        public void CopyTrendLine()
        {
            this.copyTrendLine = true;
            this.drawingMode = 0;
            this.drawingStep = 0;
        }

        /// <summary>
        /// Resets the mode and step when its form closes. copyTrendLine keeps whatever value it
        /// had.
        /// </summary>
        private void CopyTrendLine_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.drawingMode = 0;
            this.drawingStep = 0;
        }

        public void DrawFibonacciArc()
        {
            this.copyTrendLine = false;
            this.drawingMode = 2;
            this.drawingStep = 0;
        }

        public void DrawFibonacciFan()
        {
            this.copyTrendLine = false;
            this.drawingMode = 3;
            this.drawingStep = 0;
        }

        /// <summary>
        /// Time Zone uses code 5, the highest of the Fibonacci codes, even though it is listed last
        /// in its submenu.
        /// </summary>
        public void DrawFibonacciTimeZone()
        {
            this.copyTrendLine = false;
            this.drawingMode = 5;
            this.drawingStep = 0;
        }

        /// <summary>
        /// Retracements uses code 4, which sits between Fan (3) and Time Zone (5).
        /// </summary>
        public void DrawFibonacciRetracements()
        {
            this.copyTrendLine = false;
            this.drawingMode = 4;
            this.drawingStep = 0;
        }

        /// <summary>
        /// Cross Line uses code 16, the highest code among the tools in the Chart Tools order that
        /// runs from Tirone Line (6) upward.
        /// </summary>
        public void DrawCrossLine()
        {
            this.copyTrendLine = false;
            this.drawingMode = 16;
            this.drawingStep = 0;
        }

        public void DrawElliotWave()
        {
            this.copyTrendLine = false;
            this.drawingMode = 15;
            this.drawingStep = 0;
        }

        public void DrawAndrewsPitchfork()
        {
            this.copyTrendLine = false;
            this.drawingMode = 14;
            this.drawingStep = 0;
        }

        public void DrawFixedPercentage()
        {
            this.copyTrendLine = false;
            this.drawingMode = 13;
            this.drawingStep = 0;
        }

        public void DrawGannAngle()
        {
            this.copyTrendLine = false;
            this.drawingMode = 12;
            this.drawingStep = 0;
        }

        public void DrawStandardCycle()
        {
            this.copyTrendLine = false;
            this.drawingMode = 11;
            this.drawingStep = 0;
        }

        public void DrawSupportResistance()
        {
            this.copyTrendLine = false;
            this.drawingMode = 10;
            this.drawingStep = 0;
        }

        public void DrawRegressionChannel()
        {
            this.copyTrendLine = false;
            this.drawingMode = 9;
            this.drawingStep = 0;
        }

        public void DrawRegressionLine()
        {
            this.copyTrendLine = false;
            this.drawingMode = 8;
            this.drawingStep = 0;
        }

        public void DrawQuadrantLine()
        {
            this.copyTrendLine = false;
            this.drawingMode = 7;
            this.drawingStep = 0;
        }

        /// <summary>
        /// Tirone Line uses code 6, the lowest of the codes from 6 to 16.
        /// </summary>
        public void DrawTrizoneLine()
        {
            this.copyTrendLine = false;
            this.drawingMode = 6;
            this.drawingStep = 0;
        }

        /// <summary>
        /// Appends a finished drawing to drawingStack and saves at once, so the stack keeps
        /// drawings in the order they were finished and each one is stored as soon as it is added.
        /// </summary>
        private void AddDrawingStack(DrawingComponentBase drawing)
        {
            this.drawingStack.Add(drawing);
            Save();
        }
    }
}
