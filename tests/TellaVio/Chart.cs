using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TellaVio;
using TellaVio.Component;
using TellaVio.Dialog;

namespace Tests.TellaVio
{
    /// <summary>A StockChart in a shown window whose mouse handlers a test can call, as the user's mouse does.</summary>
    public class Chart : StockChart
    {
        public Form Window = new Form() { ClientSize = new Size(900, 600) };

        public static List<JObject> Rows(params float[] closes)
        {
            // closes[0] is the newest bar, as the chart takes them
            return closes.Select((c, i) => new JObject
            {
                ["date"] = new DateTime(2026, 1, 1).AddDays(closes.Length - i).ToString("yyyyMMdd"), ["time"] = "153000",
                ["open"] = c - 0.5f, ["first"] = c - 0.5f, ["high"] = c + 1, ["low"] = c - 1, ["last"] = c, ["vol"] = 1000 * (i + 1), ["val"] = 1000 * (i + 1) * c,
            }).ToList();
        }

        public static List<JObject> Walk(int count)
        {
            return Rows(Enumerable.Range(0, count).Select(i => 100f + (i % 7) * 2 - (i % 3)).ToArray());
        }

        public static Chart Make(Action<StockChart> init = null, List<JObject> rows = null, string file = null)
        {
            Chart chart = new Chart()
            {
                FontSmall = new Font(FontFamily.GenericSansSerif, 8f), FontBig = new Font(FontFamily.GenericSansSerif, 9f),
                maxItemCount = 1000, Dock = DockStyle.Fill, BackColor = Color.White, ForeColor = Color.Black,
            };
            (init ?? (c => c.initStockPriceDaily()))(chart);
            if (file != null)
            {
                chart.SaveFileName = file;
                chart.IsSave = true;
            }
            chart.Load();
            chart.Set(rows ?? Walk(60));
            chart.Window.Controls.Add(chart);
            chart.Window.Show();
            Application.DoEvents();
            return chart;
        }

        public T Pane<T>() where T : ChartComponentBase
        {
            return get_charts().OfType<T>().FirstOrDefault();
        }

        /// <summary>x of bar index i (0 = newest) and a y inside the given pane.</summary>
        public int X(int i)
        {
            return Size.Width - PaddingRight - PaddingFuture - (i + ChartScroll + CountFuture) * CandleWidth - CandleWidth / 2;
        }

        public int Y(ChartComponentBase pane)
        {
            return pane.Location.Y + pane.Size.Height / 2;
        }

        public void Down(int x, int y) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
        public void Move(int x, int y) { OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, x, y, 0)); }
        public void Up(int x, int y) { OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); Refresh(); }

        /// <summary>A click (down, up) at bar i of the pane.</summary>
        public void Click(int i, ChartComponentBase pane, int dy = 0)
        {
            Down(X(i), Y(pane) + dy);
            Up(X(i), Y(pane) + dy);
        }

        /// <summary>A press at bar i1, a drag and a release at bar i2.</summary>
        public void Drag(int i1, int i2, ChartComponentBase pane, int dy1 = 0, int dy2 = 0)
        {
            Down(X(i1), Y(pane) + dy1);
            Move(X(i2), Y(pane) + dy2);
            Up(X(i2), Y(pane) + dy2);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                Window.Dispose();
            }
        }

        /// <summary>Runs the action while a timer answers every modal dialog that opens with the given result.</summary>
        public static List<Form> Answer(Action action, DialogResult result = DialogResult.OK)
        {
            List<Form> seen = new List<Form>();
            using (Timer timer = new Timer() { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.OfType<SettingDialogBase>().Where(f => f.Modal).ToList())
                    {
                        seen.Add(form);
                        form.DialogResult = result;
                    }
                };
                timer.Start();
                action();
            }
            return seen;
        }

        /// <summary>Presses the dialog's button of that text, as the user does.</summary>
        public static void Press(Form dialog, string text)
        {
            dialog.Show();
            Func<Control, IEnumerable<Control>> all = null;
            all = c => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(all(x)));
            ((Button)all(dialog).First(c => c is Button && c.Text == text)).PerformClick();
        }
    }
}
