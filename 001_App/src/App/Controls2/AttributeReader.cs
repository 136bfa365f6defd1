/*
 * Static helpers for the views and the socket: "mpe" XML attributes, design units to pixels and
 * back, JSON values with defaults, nine-patch drawing, gravity text, the socket's length header
 * and the current time. Several members carry more than one name; the extra names forward.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Newtonsoft.Json.Linq;

namespace App.Controls2
{
    public static class AttributeReader
    {
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The value of the attribute ns:name (ns is the prefix or the namespace URI), or null.
        /// </summary>
        public static string GetAttribute(XmlAttributeCollection attrs, string ns, string name)
        {
            if (attrs == null)
            {
                return null;
            }
            foreach (XmlAttribute attr in attrs)
            {
                if (attr.LocalName == name && (attr.Prefix == ns || attr.NamespaceURI == ns))
                {
                    return attr.Value;
                }
            }
            return null;
        }

        public static string getXMLAttribute(XmlAttributeCollection attrs, string ns, string name) { return GetAttribute(attrs, ns, name); }
        public static string get_Attribute(XmlAttributeCollection attrs, string ns, string name) { return GetAttribute(attrs, ns, name); }
        public static string GetAttributeValue(XmlAttributeCollection attrs, string ns, string name) { return GetAttribute(attrs, ns, name); }
        public static string GetXmlAttributeStr(XmlAttributeCollection attrs, string ns, string name) { return GetAttribute(attrs, ns, name); }

        /// <summary>
        /// Design units to whole pixels at the given scale, rounded to the nearest pixel.
        /// </summary>
        public static int ToPixels(float scale, float dp)
        {
            return (int)Math.Round(dp * scale, MidpointRounding.AwayFromZero);
        }

        public static int getDimensionPixelSize(float scale, float dp) { return ToPixels(scale, dp); }

        /// <summary>
        /// Pixels back to design units.
        /// </summary>
        public static float ToDesignUnits(float scale, float px)
        {
            return px / scale;
        }

        public static void PutValue<T>(JObject json, string key, T value)
        {
            json[key] = new JValue((object)value);
        }

        /// <summary>
        /// json[key] as T, or def when the key is missing or null.
        /// </summary>
        public static T GetValue<T>(JObject json, string key, T def)
        {
            JToken token = json[key];
            if (token == null || token.Type == JTokenType.Null)
            {
                return def;
            }
            return token.ToObject<T>();
        }

        public static void DrawNinePatch(Graphics g, Bitmap image, Rectangle dest, Vector4 source, Padding patch)
        {
            DrawPatchImage(g, image, dest, source, patch);
        }

        /// <summary>
        /// Draws image over dest as a nine-patch: source holds the image's fixed borders (X=left,
        /// Y=top, Z=right, W=bottom, in image pixels), patch the borders' size in dest. Corners
        /// keep their size, edges stretch along one axis and the centre along both.
        /// </summary>
        public static void DrawPatchImage(Graphics g, Image image, Rectangle dest, Vector4 source, Padding patch)
        {
            float[] sx = { 0, source.X, image.Width - source.Z, image.Width };
            float[] sy = { 0, source.Y, image.Height - source.W, image.Height };
            float[] dx = { dest.Left, dest.Left + patch.Left, dest.Right - patch.Right, dest.Right };
            float[] dy = { dest.Top, dest.Top + patch.Top, dest.Bottom - patch.Bottom, dest.Bottom };
            for (int row = 0; row < 3; row++)
            {
                for (int col = 0; col < 3; col++)
                {
                    if (sx[col + 1] > sx[col] && sy[row + 1] > sy[row] && dx[col + 1] > dx[col] && dy[row + 1] > dy[row])
                    {
                        // Given as corner points: Mono's rectangle form stretches nothing when
                        // one side keeps its size.
                        g.DrawImage(image,
                            new PointF[] { new PointF(dx[col], dy[row]), new PointF(dx[col + 1], dy[row]), new PointF(dx[col], dy[row + 1]) },
                            RectangleF.FromLTRB(sx[col], sy[row], sx[col + 1], sy[row + 1]),
                            GraphicsUnit.Pixel);
                    }
                }
            }
        }

        private static readonly string[] gravityNames = { "center_horizontal", "left", "right", "center_vertical", "top", "bottom" };
        private static readonly Gravity[] gravityValues = { Gravity.CENTER_HORIZONTAL, Gravity.LEFT, Gravity.RIGHT, Gravity.CENTER_VERTICAL, Gravity.TOP, Gravity.BOTTOM };

        /// <summary>
        /// "left|center_vertical" and the like; "center" is both centres. Unknown parts are ignored.
        /// </summary>
        public static Gravity ParseGravity(string text)
        {
            Gravity gravity = Gravity.NONE;
            foreach (string part in text.Split('|'))
            {
                string name = part.Trim().ToLowerInvariant();
                int i = Array.IndexOf(gravityNames, name);
                if (i >= 0)
                {
                    gravity |= gravityValues[i];
                }
                else if (name == "center")
                {
                    gravity |= Gravity.CENTER_HORIZONTAL | Gravity.CENTER_VERTICAL;
                }
            }
            return gravity;
        }

        public static Gravity toGravity(string text) { return ParseGravity(text); }

        /// <summary>
        /// The horizontal, then the vertical part, joined by "|"; "" for NONE.
        /// </summary>
        public static string GravityToString(Gravity gravity)
        {
            List<string> parts = new List<string>();
            int h = Array.IndexOf(gravityValues, gravity & Gravity.HORIZONTAL_GRAVITY_MASK);
            int v = Array.IndexOf(gravityValues, gravity & Gravity.VERTICAL_GRAVITY_MASK);
            if (h >= 0)
            {
                parts.Add(gravityNames[h]);
            }
            if (v >= 0)
            {
                parts.Add(gravityNames[v]);
            }
            return string.Join("|", parts);
        }

        public static string toString(Gravity gravity) { return GravityToString(gravity); }

        /// <summary>
        /// The image at path (from the program folder), scaled from 96 dpi to the screen's dpi.
        /// </summary>
        public static Image getResizeImage(string path)
        {
            Image image = LoadImage(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path));
            float factor;
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                factor = g.DpiX / 96f;
            }
            if (factor == 1f)
            {
                return image;
            }
            using (image)
            {
                return new Bitmap(image, (int)Math.Round(image.Width * factor), (int)Math.Round(image.Height * factor));
            }
        }

        /// <summary>
        /// A copy of the image file, so the file stays unlocked.
        /// </summary>
        internal static Image LoadImage(string path)
        {
            using (Image image = Image.FromFile(path))
            {
                return new Bitmap(image);
            }
        }

        /// <summary>
        /// The big-endian 32-bit integer at offset (the socket's body length).
        /// </summary>
        public static int ReadInt(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }

        /// <summary>
        /// The current time in milliseconds since 1970 (UTC).
        /// </summary>
        public static long CurrentMillis()
        {
            return (long)(DateTime.UtcNow - epoch).TotalMilliseconds;
        }

    }
}
