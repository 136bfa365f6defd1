using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using dravirex.widget;
using dravirex.widget.inter;
using idstockcore.widget;
using Xunit;
using static Tests.App.Helpers;
using AppContext = App.Controls2.AppContext;

namespace Tests.App
{
    public class ViewTests : IDisposable
    {
        // The program's own layout names are hidden strings, so the screen is built from its own layouts.
        const string Screen = @"<MPELinearLayout xmlns:mpe='urn:mpe' mpe:orientation='vertical' mpe:layout_width='match_parent' mpe:layout_height='match_parent' mpe:width='300' mpe:height='400' mpe:title='Orders'>
  <MPETextView mpe:id='title' mpe:text='Orders' mpe:background='#FF0000' mpe:layout_width='match_parent' mpe:layout_height='30'/>
  <MPELinearLayout mpe:layout_width='match_parent' mpe:layout_height='40'>
    <MPEButton mpe:id='buy' mpe:text='Buy' mpe:onClick='tap' mpe:background='#0000FF' mpe:layout_width='0' mpe:layout_height='match_parent' mpe:layout_weight='1'/>
    <MPEButton mpe:id='sell' mpe:text='Sell' mpe:layout_width='0' mpe:layout_height='match_parent' mpe:layout_weight='1'/>
  </MPELinearLayout>
  <MPEComboBox mpe:id='board' mpe:layout_width='match_parent' mpe:layout_height='24'/>
  <SOLNORIAPromoView mpe:id='promo' mpe:layout_width='match_parent' mpe:layout_height='30'/>
  <MPEListView mpe:id='orders' mpe:layout='row' mpe:layout_width='match_parent' mpe:layout_height='100'/>
  <IDStockRunningTrade mpe:id='trades' mpe:layout_width='match_parent' mpe:layout_height='0' mpe:layout_weight='1'/>
</MPELinearLayout>";
        const string Row = @"<MPEFrameLayout xmlns:mpe='urn:mpe' mpe:layout_width='match_parent' mpe:layout_height='wrap_content'>
  <MPETextView mpe:id='textview' mpe:layout_width='match_parent' mpe:layout_height='20'/>
</MPEFrameLayout>";

        readonly string dir = Path.Combine(Path.GetTempPath(), "viewtests-" + Guid.NewGuid().ToString("N"));
        readonly Form form = new Form { ClientSize = new Size(300, 400) };
        readonly IDStockViewRoot root = new IDStockViewRoot();
        readonly Parsed parsed = new Parsed();

        // The running-trade view takes its colours from the theme.
        class Themed : AppContext
        {
            public Themed(string dir) { ResourceRoot = dir; resources["text"] = "#000000"; }
        }

        class Parsed : MPEViewRoot.OnLayoutParseListener
        {
            public Size size;
            public string title;
            public void onParseSize(MPEViewRoot b, int e, int f, bool enableRealtime, bool checkHeight, bool repaint) { size = new Size(e, f); }
            public void onParseTitle(MPEViewRoot b, string title) { this.title = title; }
        }

        class Clicks : MPEView.OnClickListener
        {
            public string clicked;
            public void onClickView(MPEView v) { clicked = v.get_id(); }
            public void onDoubleClickView(MPEView v) { }
        }

        public ViewTests()
        {
            Directory.CreateDirectory(Path.Combine(dir, "layout"));
            File.WriteAllText(Path.Combine(dir, "layout", "screen.xml"), Screen);
            File.WriteAllText(Path.Combine(dir, "layout", "row.xml"), Row);
            File.WriteAllText(Path.Combine(dir, "layout", MPEComboBox.ITEM_LAYOUT + ".xml"), Row);
            // the promo view's arrows, the placeholder images the program ships
            Directory.CreateDirectory(Path.Combine(dir, "image"));
            foreach (var image in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res", "image")))
                File.Copy(image, Path.Combine(dir, "image", Path.GetFileName(image)));

            // As LayoutScreenForm does: context, script engine, parse listener, content, then onto the form.
            root.setMPEContext(new Themed(dir));
            root.activateJSEngine();
            root.setOnLayoutParseListener(parsed);
            root.setContent("screen");
            root.Size = parsed.size;
            form.Controls.Add(root);
            form.Show();
            Assert.True(Until(() => root.findViewById("trades").Size.Height > 0, pump: true));
        }

        public void Dispose()
        {
            form.Dispose();
            Directory.Delete(dir, true);
        }

        static void Click(Control c, Point p)
        {
            var e = new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0);
            foreach (var name in new[] { "OnMouseDown", "OnClick", "OnMouseUp" })
                c.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { e });
        }

        Bitmap Paint()
        {
            var bmp = new Bitmap(root.Width, root.Height);
            root.DrawToBitmap(bmp, root.ClientRectangle);
            return bmp;
        }

        static Rectangle Bounds(MPEView v) => new Rectangle(v.getAbsoluteLocation(), v.Size);

        [Fact]
        public void LayoutIsInflatedMeasuredAndPainted()
        {
            Assert.Equal(new Size(300, 400), parsed.size);
            Assert.Equal("Orders", parsed.title);
            Assert.Equal(new Rectangle(0, 0, 300, 30), Bounds(root.findViewById("title")));
            Assert.Equal(new Rectangle(0, 30, 150, 40), Bounds(root.findViewById("buy")));
            Assert.Equal(new Rectangle(150, 30, 150, 40), Bounds(root.findViewById("sell")));
            Assert.Equal(new Rectangle(0, 70, 300, 24), Bounds(root.findViewById("board")));
            Assert.Equal(new Rectangle(0, 124, 300, 100), Bounds(root.findViewById("orders")));
            Assert.Equal(new Rectangle(0, 224, 300, 176), Bounds(root.findViewById("trades")));
            // The list's rows and the promo's pictures are drawn by native controls laid over the root at the views' bounds.
            Assert.Equal(new Rectangle(0, 124, 300, 100), root.Controls.OfType<InternalListView>().Single().Bounds);
            Assert.Equal(new Rectangle(0, 94, 300, 30), root.Controls.OfType<com.dravano.widget.inter.internalBannerPictureBoxPictureBox>().Single().Bounds);

            using (var bmp = Paint())
            {
                Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), bmp.GetPixel(290, 5).ToArgb());
                Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), bmp.GetPixel(145, 65).ToArgb());
            }
        }

        [Fact]
        public void ClickReachesTheViewUnderThePointer()
        {
            root.executeScript("var tapped = ''; function tap(id) { tapped = id; }");
            var clicks = new Clicks();
            root.findViewById("buy").setOnClickListener(clicks);
            root.findViewById("sell").setOnClickListener(clicks);
            Paint().Dispose();

            Click(root, new Point(200, 50));
            Assert.Equal("sell", clicks.clicked);
            Click(root, new Point(20, 50));
            Assert.Equal("buy", clicks.clicked);
            Assert.Equal("buy", root.ExecuteCommand("tapped"));
            clicks.clicked = null;
            Click(root, new Point(20, 10));
            Assert.Null(clicks.clicked);
        }

        [Fact]
        public void ComboBoxFillsItsDropdownAndSelectsARow()
        {
            var combo = (MPEComboBox)root.findViewById("board");
            var items = new JArray();
            foreach (var text in new[] { "RG", "NG", "TN" })
                items.Add(new JObject { ["textview"] = new JObject { ["text"] = text } });
            combo.setItemsWithoutSelection(items);
            combo.applyDropdownList();
            Paint().Dispose();
            Click(root, new Point(100, 80));
            var dropdown = root.Controls.OfType<MPEComboBox.BorderView>().Single();
            Assert.Equal(new Point(0, 93), dropdown.Location);
            var list = dropdown.getDropdownList();
            Assert.Equal(3, list.getCount());

            // Painting registers the rows for hit testing, as on screen.
            using (var bmp = new Bitmap(list.Width, list.Height))
                list.DrawToBitmap(bmp, list.ClientRectangle);
            Click(list, new Point(10, list.get(1).position + 5));
            Assert.True(Until(() => combo.get_text() == "NG", pump: true), combo.get_text());
            Assert.Null(dropdown.Parent);
        }

        [Fact]
        public void RunningTradeShowsRowsPushedToIt()
        {
            var trades = root.getRunning()["trades"];
            Rectangle firstRow = new Rectangle(0, 224 + 20, 300, 20);
            Func<Bitmap, string> rowPixels = bmp => string.Concat(Enumerable.Range(0, firstRow.Width).SelectMany(x =>
                Enumerable.Range(0, firstRow.Height).Select(y => bmp.GetPixel(firstRow.X + x, firstRow.Y + y).ToArgb().ToString("x"))));
            string before;
            using (var bmp = Paint()) before = rowPixels(bmp);

            trades.set_items("0|1|093015|TLKM|0|3500|2|50|1.45|1200|D|YP|CC|F");
            Assert.True(Until(() => { using (var bmp = Paint()) return rowPixels(bmp) != before; }, pump: true));
        }
    }
}
