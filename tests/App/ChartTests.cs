using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using App.Controls2;
using ixvadex.widget;
using ixvadex.widget.inter.chart;
using ixvadex.widget.inter.chart.calculator;
using ixvadex.widget.inter.chart.renderer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.App
{
    public class ChartTests
    {
        static Bitmap Paint(MPEChart chart)
        {
            var shot = new Bitmap(300, 200);
            using (Graphics g = Graphics.FromImage(shot))
            {
                g.Clear(Color.White);
                chart.onPaint(new PaintEventArgs(g, new Rectangle(0, 0, 300, 200)));
            }
            return shot;
        }

        static JArray Items(params int[] closes) => new JArray(closes.Select(c => new JObject { ["open"] = c, ["close"] = c }));

        [Fact]
        public void ChartInLayoutDrawsBarsByRiseAndFallAndEnvelope()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<MPEChart xmlns:mpe=\"urn:mpe\" mpe:alignment=\"left\" mpe:count=\"5\"/>");
            var chart = new MPEChart(new AppContext(), doc.DocumentElement.Attributes, 1f) { Size = new Size(300, 200) };
            chart.set_layouts(JArray.Parse(@"[{ 'valueEnabled': false,
                'renderer': { 'type': 'Bar' },
                'layouts': [ { 'renderer': { 'type': 'Envelope', 'period': 3, 'percent': 10, 'upperColor': 4278190335 } } ] }]"));
            chart.set_items(Items(10, 12, 11, 11, 14));
            Bitmap shot = Paint(chart);

            // Values on the left take 50 px, so each of the 5 items has a 50 px slot from x = 50;
            // 14 is at the top and the lower band's 9.9 at the bottom.
            Color up = Color.FromArgb(66, 202, 36), down = Color.FromArgb(246, 45, 50);
            Assert.Equal(up.ToArgb(), shot.GetPixel(110, 190).ToArgb());   // 12 after 10
            Assert.Equal(down.ToArgb(), shot.GetPixel(160, 190).ToArgb()); // 11 after 12
            Assert.Equal(down.ToArgb(), shot.GetPixel(210, 170).ToArgb()); // flat keeps the fall
            Assert.Equal(Color.White.ToArgb(), shot.GetPixel(110, 20).ToArgb());
            // The upper band runs from 12.47 (x 225) to 13.2 (x 275), between the bars at x 250.
            Assert.Contains(Enumerable.Range(50, 14), y => shot.GetPixel(250, y).ToArgb() == Color.Blue.ToArgb());

            // The last three of 20, 12, 11, 11, 14: closes 11..14 and bands 10.2..15.77 (after the hidden 20), rounded
            // outward to 10..16; the hidden 20 stays out.
            chart.set_count(3);
            chart.set_items(Items(20, 12, 11, 11, 14));
            Paint(chart).Dispose();
            Layout root = ((List<Layout>)typeof(MPEChart).GetField("layouts", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(chart))[0];
            var items = (List<Item>)typeof(MPEChart).GetField("items", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(chart);
            var envelope = (EnvelopeCalculator)root.layouts[0].renderer.calculator;
            Assert.True(double.IsNaN(items[1].valueForType(Price.Type.Close, envelope.middle.id)));
            Assert.Equal(12, items[4].valueForType(Price.Type.Close, envelope.middle.id), 6);
            Assert.Equal(13.2, items[4].valueForType(Price.Type.Close, envelope.upper.id), 6);
            Assert.Equal(10.8, items[4].valueForType(Price.Type.Close, envelope.lower.id), 6);
            Assert.Equal(16, root.highest, 6);
            Assert.Equal(10, root.lowest, 6);
        }
    }
}
