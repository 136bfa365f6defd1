using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TellaVio;
using TellaVio.Component;
using TellaVio.Dialog;
using TellaVio.Drawing;
using Xunit;

namespace Tests.TellaVio
{
    public class StockChartTests
    {
        static string[] Panes(StockChart chart) => chart.get_charts().Select(c => c.GetType().Name).ToArray();

        // each kind builds its menu and, with nothing saved, its default panes
        [Theory]
        [InlineData("default", 0, "Main,Volume")]
        [InlineData("daily", 4, "Main,Volume")]
        [InlineData("tick", 3, "UpDownLast,Volume")]
        [InlineData("ticksingle", 5, "UpDownLast")]
        [InlineData("foreign", 6, "FrgnTrPrice")]
        [InlineData("intraday", 7, "Main,Volume")]
        [InlineData("portfolio", 2, "PortpolioReturn,PortpolioOscillator")]
        public void EachKindShowsItsPanes(string kind, int type, string panes)
        {
            var inits = new Dictionary<string, Action<StockChart>>
            {
                ["default"] = c => c.initDefault(), ["daily"] = c => c.initStockPriceDaily(), ["tick"] = c => c.initStockPriceTick(),
                ["ticksingle"] = c => c.initStockPriceTickSingle(), ["foreign"] = c => c.initFrgnTrPrice(),
                ["intraday"] = c => c.initIntraDay(), ["portfolio"] = c => c.initPortpolioReturn(),
            };
            using (var chart = Chart.Make(inits[kind]))
            {
                Assert.Equal(type, chart.type);
                Assert.Equal(panes, string.Join(",", Panes(chart)));
                Assert.NotNull(chart.ContextMenu);
            }
        }

        // the rows are kept up to maxItemCount, and every pane works on the same rows
        [Fact]
        public void SetTrimsRowsForChartAndPanes()
        {
            using (var chart = Chart.Make())
            {
                chart.maxItemCount = 10;
                chart.Set(Chart.Walk(30));
                Assert.Equal(10, chart.Items.Count);
                Assert.Equal(0f, chart.Pane<Volume>().GetValue(10, "volume"));
                Assert.Equal(0f, chart.Pane<Main>().GetValue(10, "SMA1"));
            }
        }

        // a new bar comes first and the averages follow it; an update replaces it
        [Fact]
        public void NewAndUpdatedBarMoveTheAverage()
        {
            using (var chart = Chart.Make(rows: Chart.Rows(10, 10, 10, 10, 10, 10)))
            {
                chart.AddFirst(Chart.Rows(20)[0]);
                Assert.Equal(20f, (float)chart.GetFirst()["last"]);
                Assert.Equal(12f, chart.Pane<Main>().GetValue(0, "SMA1"), 3);
                chart.UpdateFirst(Chart.Rows(15)[0]);
                Assert.Equal(7, chart.Items.Count);
                Assert.Equal(11f, chart.Pane<Main>().GetValue(0, "SMA1"), 3);
            }
        }

        // older history goes to the end
        [Fact]
        public void OlderHistoryIsAppended()
        {
            using (var chart = Chart.Make(rows: Chart.Rows(10, 11)))
            {
                chart.AddLast(Chart.Rows(5, 6));
                Assert.Equal(new[] { 10f, 11f, 5f, 6f }, chart.Items.Select(r => (float)r["last"]));
                Assert.Equal(6f, (float)chart.GetLast()["last"]);
            }
        }

        // candles with their moving averages; the candle range is low..high of the bars
        [Fact]
        public void MainPaneAveragesAndRange()
        {
            using (var chart = Chart.Make(rows: Chart.Rows(1, 2, 3, 4, 5, 6, 7)))
            {
                Main main = chart.Pane<Main>();
                Assert.Equal(3f, main.GetValue(0, "SMA1"), 3);
                Assert.Equal(4f, main.GetValue(1, "SMA1"), 3);
                main.GetMinMax(0, 6, "candle", out float min, out float max);
                Assert.Equal(0f, min);
                Assert.Equal(8f, max); // the range 0..6 holds the bar at 6, high 8
            }
        }

        // an indicator pane is added and computes on the rows (RSI of equal gains and losses is 50)
        [Fact]
        public void AddedRsiPaneComputes()
        {
            using (var chart = Chart.Make(c => c.initDefault(), Chart.Rows(Enumerable.Range(0, 15).Select(i => 100f + i % 2).ToArray())))
            {
                ChartComponentBase rsi = chart.AddChart("RSI", "RSI");
                Assert.Equal(new[] { "Main", "Volume", "RSI" }, Panes(chart));
                Assert.Equal(50f, rsi.GetValue(0, "LINE"), 3);
                rsi.GetMinMax(0, 0, "LINE", out float min, out float max); // a one-bar range holds that bar
                Assert.Equal(50f, max, 3);
            }
            using (var chart = Chart.Make(c => c.initDefault(), Chart.Rows(Enumerable.Range(0, 15).Select(i => 114f - i).ToArray())))
            {
                Assert.Equal(100f, chart.AddChart("RSI", "RSI").GetValue(0, "LINE"), 3); // gains with no loss
            }
        }

        // CCI(14): the typical price against its 14-bar average, in units of 0.015 mean deviations
        [Fact]
        public void CciComparesTheTypicalPriceWithItsAverage()
        {
            using (var chart = Chart.Make(c => c.initDefault(), Chart.Rows(Enumerable.Range(0, 15).Select(i => i == 0 ? 114f : 100f).ToArray())))
            {
                // average 101, mean deviation 26/14: (114 - 101) / (0.015 * 26 / 14)
                Assert.Equal(466.667f, chart.AddChart("CCI", "CCI").GetValue(0, "LINE"), 2);
            }
        }

        // the +DI period set in its line dialog is the one +DI is averaged over
        [Fact]
        public void AdxDirectionalLinesTakeTheirOwnPeriods()
        {
            // five rising bars after flat ones: +DM 1 on a true range of 2 each rising bar
            using (var chart = Chart.Make(c => c.initDefault(), Chart.Rows(Enumerable.Range(0, 20).Select(i => 100f + Math.Max(0, 5 - i)).ToArray())))
            {
                var adx = (ADX)chart.AddChart("ADX", "ADX");
                Assert.Equal(5f / 28 * 100, adx.GetValue(0, "PLUS"), 3);
                Chart.Press(new LineSettingDialog { Tag = 2, Delegate = adx, Color = Color.Crimson, Value1 = 5 }, "Apply");
                Assert.Equal(50f, adx.GetValue(0, "PLUS"), 3);
                Assert.Equal(100f, adx.GetValue(0, "LINE"), 3);
            }
        }

        // every entry of the indicator dialog makes a pane
        [Fact]
        public void EveryIndicatorOfTheDialogMakesAPane()
        {
            using (var chart = Chart.Make(c => c.initDefault()))
            using (var dialog = new IndicatorSelectDialog())
            {
                var list = dialog.Controls.OfType<TableLayoutPanel>().Single().Controls.OfType<ListBox>().Single();
                foreach (IndicatorSelectDialog.IndicatorItem item in list.Items)
                {
                    Assert.True(chart.AddChart(item.ClassName, item.IndicatorName) != null, item.ToString());
                }
            }
        }

        // a pane is removed or replaced
        [Fact]
        public void PaneIsRemovedAndReplaced()
        {
            using (var chart = Chart.Make(c => c.initDefault()))
            {
                chart.ReplaceChart(chart.Pane<Volume>(), "MACD");
                Assert.Equal(new[] { "Main", "MACD" }, Panes(chart));
                chart.RemoveChart(chart.Pane<MACD>());
                Assert.Equal(new[] { "Main" }, Panes(chart));
            }
        }

        // series hidden through the object list are no longer offered
        [Fact]
        public void HiddenSeriesLeaveTheObjectList()
        {
            using (var chart = Chart.Make())
            {
                Volume volume = chart.Pane<Volume>();
                var data = new JArray(Enumerable.Range(0, 6).Select(i => new JObject { ["name"] = "S" + i, ["show"] = i > 0 }));
                var dialog = new ObjectListDialog(data) { Delegate = volume };
                Chart.Press(dialog, "Apply");
                Assert.DoesNotContain(volume.GetObjects(), o => (string)o["key"] == "volume");
            }
        }

        // a line dialog applied through its delegate changes the period; Default restores the defaults
        [Fact]
        public void LineDialogAppliesAndRestoresDefaults()
        {
            using (var chart = Chart.Make(c => c.initDefault(), Chart.Rows(Enumerable.Range(0, 30).Select(i => 100f + i % 2).ToArray())))
            {
                var rsi = (RSI)chart.AddChart("RSI", "RSI");
                int before = Enumerable.Range(0, 30).Count(i => rsi.GetValue(i, "LINE") != 0);
                var dialog = new LineSettingDialog { Tag = 1, Delegate = rsi, DefaultColor = Color.Red, DefaultValue1 = 14, Color = Color.Blue, Value1 = 5 };
                Chart.Press(dialog, "Apply");
                Assert.Equal(before + 9, Enumerable.Range(0, 30).Count(i => rsi.GetValue(i, "LINE") != 0));
                Chart.Press(dialog, "Default");
                Assert.Equal(Color.Red, dialog.Color);
                Assert.Equal(14, dialog.Value1);
                dialog.Dispose();
            }
        }

        // the data window of a pane lists its values at the crosshair
        [Fact]
        public void CrosshairDataListsPaneValues()
        {
            using (var chart = Chart.Make(rows: Chart.Rows(1, 2, 3, 4, 5, 6, 7)))
            {
                chart.ShowDataWindow = true;
                chart.Move(chart.X(0), chart.Y(chart.Pane<Main>()));
                using (var bitmap = new Bitmap(chart.Width, chart.Height))
                {
                    chart.DrawToBitmap(bitmap, new Rectangle(Point.Empty, chart.Size));
                }
                string text = chart.Pane<Main>().MakeCrossLineData(0);
                Assert.Contains("Close\t1\n", text);
                Assert.Contains("SMA5\t3.000\n", text);
            }
            using (var chart = Chart.Make(c => c.initFrgnTrPrice(), Chart.Rows(1500, 2)))
            {
                Assert.Contains("Net Value(M)\t1.500\n", chart.Pane<FrgnTrPrice>().MakeCrossLineData(0));   // 1000 * 1500 in millions
            }
        }

        // + shows fewer bars, - more
        [Fact]
        public void ZoomButtonsChangeVisibleBars()
        {
            using (var chart = Chart.Make(rows: Chart.Walk(200)))
            {
                int size = chart.VisibleSize;
                chart.Controls.OfType<Button>().First(b => b.Text == "+").PerformClick();
                Assert.Equal(size - 10, chart.VisibleSize);
                chart.Controls.OfType<Button>().First(b => b.Text == "-").PerformClick();
                chart.Controls.OfType<Button>().First(b => b.Text == "-").PerformClick();
                Assert.Equal(size + 10, chart.VisibleSize);
            }
        }

        // a trend line drawn by mouse spans the bars pressed and released on
        [Fact]
        public void TrendLineDrawnByMouse()
        {
            using (var chart = Chart.Make())
            {
                chart.DrawTrendLine();
                chart.Drag(10, 2, chart.Pane<Main>(), 0, -40);
                var line = Assert.IsType<TrendLine>(chart.DrawingStack.Single());
                Assert.Equal(8, line.StartIndex - line.EndIndex);
            }
        }

        // a drawing is dragged to other bars, the last one deleted, all cleared
        [Fact]
        public void DrawingsMoveDeleteAndClear()
        {
            using (var chart = Chart.Make())
            {
                Main main = chart.Pane<Main>();
                chart.DrawCrossLine();
                chart.Click(10, main);
                chart.Drag(10, 6, main, 40, 40);
                Assert.Equal(6, chart.DrawingStack.Single().StartIndex);
                chart.DrawSimpleLine();
                chart.Drag(3, 1, main, 10, 20);
                chart.DeleteIndividualDrawing();
                Assert.IsType<CrossLine>(chart.DrawingStack.Single());
                chart.ClearDrawing();
                Assert.Empty(chart.DrawingStack);
            }
        }

        // three clicks make a fixed-percentage drawing whose read-out shows the three closes
        [Fact]
        public void FixedPercentageReadsOutThreeBars()
        {
            using (var chart = Chart.Make(rows: Chart.Rows(Enumerable.Range(0, 30).Select(i => 100f + i).ToArray())))
            {
                var seen = Chart.Answer(() =>
                {
                    chart.DrawFixedPercentage();
                    chart.Click(12, chart.Pane<Main>());
                    chart.Click(8, chart.Pane<Main>());
                    chart.Click(4, chart.Pane<Main>());
                });
                var line = Assert.IsType<FixedPercentage>(chart.DrawingStack.Single());
                Assert.Equal(new[] { 12, 8, 4 }, new[] { line.StartIndex, line.MidIndex, line.EndIndex });
                Assert.StartsWith("Price #1\t112.000\nPrice #2\t108.000\nPrice #3\t104.000\n", line.GetStatus());
                Assert.Contains("\n33.33%\t109.333\n", line.GetStatus()); // a falling swing retraces upward
                Assert.Contains(seen, f => f is FixedPercentageDialog);
            }
        }

        // colours, panes, periods, view size and drawings survive a save and a load
        [Fact]
        public void SettingsRoundTripThroughTheFile()
        {
            string file = Path.GetTempFileName();
            try
            {
                using (var chart = Chart.Make(c => c.initDefault(), file: file))
                {
                    chart.AddChart("RSI", "RSI");
                    chart.OnApplyColorSetting(new ColorSettingDialog { Background = Color.Navy, DefaultText = Color.Yellow, DataBackground = Color.Gray, DataText = Color.Red });
                    chart.VisibleSize = 40;
                    chart.DrawFibonacciTimeZone();
                    chart.Click(5, chart.Pane<Main>());
                    chart.DrawStandardCycle();
                    chart.Drag(9, 6, chart.Pane<Main>());
                    chart.DrawTrendLine();
                    chart.Drag(9, 6, chart.Pane<Main>(), 0, -30);
                    chart.Save();
                }
                using (var chart = Chart.Make(c => c.initDefault(), file: file))
                {
                    Assert.Equal(new[] { "Main", "Volume", "RSI" }, Panes(chart));
                    Assert.Equal(Color.Navy, chart.BackColor);
                    Assert.Equal(Color.Yellow, chart.TextBrush.Color);
                    Assert.Equal(40, chart.VisibleSize);
                    Assert.Equal(new[] { "FibonacciTimeZone", "StandardCycle", "TrendLine" }, chart.DrawingStack.Select(d => d.GetType().Name));
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        // a small chart uses the small font and gives the price pane three shares of the height
        [Fact]
        public void SmallSizeUsesSmallFontAndShares()
        {
            using (var chart = Chart.Make())
            {
                chart.Window.ClientSize = new Size(450, 230);
                Application.DoEvents();
                Assert.Same(chart.FontSmall, chart.FontUse);
                Assert.True(chart.Pane<Main>().IsSmall);
                Assert.InRange(chart.Pane<Main>().Size.Height / (float)chart.Pane<Volume>().Size.Height, 2.5f, 3.5f);
            }
        }
    
        // an Elliott wave takes three clicks, one point each
        [Fact]
        public void ElliottWaveTakesThreePoints()
        {
            using (var chart = Chart.Make())
            {
                chart.DrawElliotWave();
                chart.Click(12, chart.Pane<Main>());
                Assert.Empty(chart.DrawingStack);
                chart.Click(8, chart.Pane<Main>(), -30);
                chart.Click(4, chart.Pane<Main>(), 30);
                var wave = Assert.IsType<ElliotWave>(chart.DrawingStack.Single());
                Assert.Equal(new[] { 12, 8, 4 }, new[] { wave.StartIndex, wave.MidIndex, wave.EndIndex });
            }
        }

        // the Net lines' range comes from the Net values, not an endless one
        [Fact]
        public void NetRangeComesFromNetValues()
        {
            using (var chart = Chart.Make())
            {
                Main main = chart.Pane<Main>();
                main.ShowIndicator("Net");
                main.Set(chart.Items);
                main.GetMinMax(0, 30, "net", out float min, out float max);
                Assert.InRange(min, 1f, 1000f);
                Assert.InRange(max, min, 1000f);
            }
        }

        // where the view shows all rows, it shows all of them, not the last batch
        [Fact]
        public void WholeViewKindsShowAllRows()
        {
            using (var chart = Chart.Make(c => c.initUpDownLast()))
            {
                chart.maxItemCount = 20;
                chart.Set(Chart.Walk(30));
                Assert.Equal(20, chart.VisibleSize);
                chart.maxItemCount = 40;
                chart.AddFirst(Chart.Walk(2));
                Assert.Equal(22, chart.VisibleSize);
            }
        }

        // a series-bound tool on a pane whose series are all hidden draws nothing instead of failing
        [Fact]
        public void SeriesToolOnEmptyPaneDrawsNothing()
        {
            using (var chart = Chart.Make(c => c.initDefault()))
            {
                var rsi = (RSI)chart.AddChart("RSI", "RSI");
                rsi.OnApplyConfigData(new JArray(new JObject { ["show"] = false }, new JObject { ["show"] = false }));
                chart.DrawTrizoneLine();
                chart.Drag(10, 4, rsi);
                Assert.Empty(chart.DrawingStack);
            }
        }
    }
}
