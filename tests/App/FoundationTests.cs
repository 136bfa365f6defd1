using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using App.Controls2;
using dravirex.widget;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.App
{
    public class FoundationTests
    {
        class ThemeContext : AppContext
        {
            public ThemeContext() { resources["up"] = "#00ff00"; }
        }

        static XmlAttributeCollection Attrs(string attributes)
        {
            var doc = new XmlDocument();
            doc.LoadXml("<View xmlns:mpe=\"urn:mpe\" xmlns:x=\"urn:x\" " + attributes + "/>");
            return doc.DocumentElement.Attributes;
        }

        [Fact]
        public void ViewReadsMpeAttributesAndJsonWithDefaults()
        {
            var view = new MPEView(new AppContext(), Attrs("mpe:enable=\"false\" mpe:id=\"price\" x:tag=\"other\""), 1f);
            Assert.False(view.get_enable());
            Assert.Equal("price", view.get_id());
            Assert.Null(view.get_tag()); // another prefix is not an mpe attribute

            JObject json = view.get_JSONObject();
            Assert.False((bool)json["enable"]);
            Assert.Equal("price", (string)json["id"]);

            // padding and border are given because their current text is joined with a hidden string.
            view.set_JSONObject(new JObject { ["id"] = "volume", ["padding"] = "1,2,3,4", ["border"] = "0,0,0,0" });
            Assert.Equal("volume", view.get_id());
            Assert.False(view.get_enable()); // missing key keeps the current value
        }

        [Fact]
        public void TextViewGravityRoundTrips()
        {
            var text = new MPETextView(new AppContext(), Attrs("mpe:gravity=\"bottom|right\""), 1f);
            Assert.Equal("right|bottom", text.get_gravity());
            text.set_gravity("center");
            Assert.Equal("center_horizontal|center_vertical", text.get_gravity());
        }

        [Fact]
        public void PadRendererFramesFollowStatusAndResolveNames()
        {
            var frames = new PadRenderer(new ThemeContext(), "#000001, #000002, #000003, #000004, #000005");
            Assert.Equal(Color.FromArgb(255, 0, 0, 3), frames.GetFrame(ViewStatus.PRESSED));
            Assert.Equal(Color.FromArgb(255, 0, 255, 0), new PadRenderer(new ThemeContext(), "@up").GetFrame(ViewStatus.Normal));
        }

        [Fact]
        public void AesCipherRoundTripsAndPads()
        {
            var cipher = new AesCipher("0123456789abcdef-key");
            byte[] plain = Encoding.UTF8.GetBytes("sixteen byte msg");
            byte[] secret = cipher.Encrypt(plain);
            Assert.Equal(32, secret.Length);
            Assert.Equal(plain, new AesCipher("0123456789abcdefOTHER").Decrypt(secret)); // only 16 key bytes count
            Assert.NotEqual(plain, new AesCipher("1123456789abcdef").Encrypt(plain));
        }

        [Fact]
        public void FlatButtonDrawsNinePatchKeepingBorders()
        {
            var image = new Bitmap(30, 30);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(Color.Red);
                g.FillRectangle(Brushes.Blue, 10, 10, 10, 10);
            }
            var button = new FlatButton { Size = new Size(100, 80), PatchImage = image, Patch = new Padding(10) };
            var shot = new Bitmap(100, 80);
            button.DrawToBitmap(shot, new Rectangle(0, 0, 100, 80));

            Assert.Equal(Color.Blue.ToArgb(), shot.GetPixel(50, 40).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), shot.GetPixel(20, 20).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(5, 40).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(50, 75).ToArgb());
        }
    }
}
