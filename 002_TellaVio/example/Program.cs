using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace TellaVio.Example
{
    /// <summary>
    /// Shows a StockChart fed from a JSON price file: an array of rows, newest first, with the keys the chart reads
    /// (date "yyyyMMdd", time "HHmmss", first, open, high, low, last, vol, val).
    /// Usage: Example.exe prices.json [--kind daily|default|intraday|tick|ticksingle|updownlast|portfolio|foreign]
    ///                                [--shot out.png]   (saves the window as PNG once shown, then quits)
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            string file = null, kind = "daily", shot = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--kind" && i + 1 < args.Length) kind = args[++i];
                else if (args[i] == "--shot" && i + 1 < args.Length) shot = args[++i];
                else file = args[i];
            }
            if (file == null)
            {
                Console.Error.WriteLine("usage: Example.exe prices.json [--kind daily|default|intraday|tick|ticksingle|updownlast|portfolio|foreign] [--shot out.png]");
                return 2;
            }
            List<JObject> rows = JArray.Parse(File.ReadAllText(file)).Cast<JObject>().ToList();

            Application.EnableVisualStyles();
            Form form = new Form() { Text = Path.GetFileName(file) + " - " + kind, ClientSize = new Size(900, 600) };
            StockChart chart = new StockChart()
            {
                Dock = DockStyle.Fill,
                FontSmall = new Font(FontFamily.GenericSansSerif, 8f),
                FontBig = new Font(FontFamily.GenericSansSerif, 9f),
                maxItemCount = Math.Max(rows.Count, 1),
                BackColor = Color.White,
                ForeColor = Color.Black,
                StockName = Path.GetFileNameWithoutExtension(file),
            };
            switch (kind)
            {
                case "default": chart.initDefault(); break;
                case "intraday": chart.initIntraDay(); break;
                case "tick": chart.initStockPriceTick(); break;
                case "ticksingle": chart.initStockPriceTickSingle(); break;
                case "updownlast": chart.initUpDownLast(); break;
                case "portfolio": chart.initPortpolioReturn(); break;
                case "foreign": chart.initFrgnTrPrice(); break;
                default: chart.initStockPriceDaily(); break;
            }
            chart.Prev = rows.Count > 1 ? (float)rows[1]["last"] : 0;
            chart.Load();
            chart.Set(rows);
            form.Controls.Add(chart);

            if (shot != null)
            {
                form.Shown += (sender, e) =>
                {
                    Application.DoEvents();
                    using (Bitmap bitmap = new Bitmap(form.ClientSize.Width, form.ClientSize.Height))
                    {
                        // Mono draws a control without its children, so the chart's buttons and scrollbar are drawn one by one
                        chart.DrawToBitmap(bitmap, new Rectangle(Point.Empty, chart.Size));
                        foreach (Control child in chart.Controls.Cast<Control>().Where(c => c.Visible))
                        {
                            child.DrawToBitmap(bitmap, child.Bounds);
                        }
                        bitmap.Save(shot, ImageFormat.Png);
                    }
                    form.Close();
                };
            }
            Application.Run(form);
            return 0;
        }
    }
}
