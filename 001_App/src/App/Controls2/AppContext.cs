/*
 * The context every view gets: named resources (colours, images, fonts, layouts) under one
 * resource folder. A value of the form "@name" is looked up in the resources table, which the
 * session fills from its theme; colours are "#RRGGBB", "#AARRGGBB" or a known colour name.
 * Files are found as <ResourceRoot>/<type>/<name>, e.g. res/image/x.png or res/layout/main.xml.
 * A frame (PadRenderer) is an image when its text names an image file, otherwise a colour.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Xml;

namespace App.Controls2
{
    public class AppContext
    {
        /// <summary>
        /// Named values that "@name" resolves to, e.g. "cell_bg" -> "#202020".
        /// </summary>
        protected Dictionary<string, string> resources = new Dictionary<string, string>();
        private Dictionary<string, FontFamily> fontFiles = new Dictionary<string, FontFamily>();
        private PrivateFontCollection fontCollection = new PrivateFontCollection();

        public virtual string ResourceRoot { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res");

        public virtual Font GlobalFont { get; set; }

        public virtual string getResourcePath(string type, string name)
        {
            return ResourceRoot + "/" + type + "/" + name;
        }

        /// <summary>
        /// The layout of the given name, read from res/layout (".xml" is added when missing).
        /// </summary>
        public virtual XmlDocument getResource(string name)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(getResourcePath("layout", Path.HasExtension(name) ? name : name + ".xml"));
            return doc;
        }

        /// <summary>
        /// Resolves "@name" to its value in the resources table; any other text is returned as is.
        /// </summary>
        public virtual string __nabfbd10daf8965c8860b3582(string value)
        {
            string found;
            if (value != null && value.StartsWith("@") && resources.TryGetValue(value.Substring(1), out found))
            {
                return found;
            }
            return value;
        }

        /// <summary>
        /// The frame at path, an image stretched to width x height.
        /// </summary>
        public virtual object __nabfbd10daf8965c8860b3582(string path, int width, int height)
        {
            object frame = __n21c067dc6baf8054608a6d16(path);
            Image image = frame as Image;
            return image == null ? frame : new Bitmap(image, width, height);
        }

        public Font __nabfbd10daf8965c8860b3582(string font, float size, FontStyle style)
        {
            return getFont(font, size, style);
        }

        /// <summary>
        /// A font by family name or by a font file in res/font (e.g. "calibri.ttf"); size in pixels.
        /// A file that is not there falls back to the family of the same name.
        /// </summary>
        public virtual Font getFont(string font, float size, FontStyle style)
        {
            FontFamily family;
            if (!fontFiles.TryGetValue(font, out family))
            {
                string path = getResourcePath("font", font);
                if (File.Exists(path))
                {
                    fontCollection.AddFontFile(path);
                    family = fontCollection.Families[fontCollection.Families.Length - 1];
                    fontFiles[font] = family;
                }
            }
            if (family != null)
            {
                return new Font(family, size, style, GraphicsUnit.Pixel);
            }
            return new Font(Path.GetFileNameWithoutExtension(font), size, style, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// The image at path, taken from the program folder (e.g. "res/image/x.png"); text that
        /// names no image file is read as a colour.
        /// </summary>
        public virtual object __n21c067dc6baf8054608a6d16(string path)
        {
            return loadFrame(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path), path);
        }

        public Color __n5b09f1760f9afd982528ff0e(string value)
        {
            return GetColor(value);
        }

        /// <summary>
        /// "@name" is resolved first; then "#RGB"/"#RRGGBB"/"#AARRGGBB" or a known colour name.
        /// No text (a view without that colour) is no colour.
        /// </summary>
        public virtual Color GetColor(string value)
        {
            if (value == null)
            {
                return Color.Empty;
            }
            value = __nabfbd10daf8965c8860b3582(value).Trim();
            if (!value.StartsWith("#"))
            {
                return Color.FromName(value);
            }
            string hex = value.Substring(1);
            if (hex.Length == 3)
            {
                hex = new string(new char[] { hex[0], hex[0], hex[1], hex[1], hex[2], hex[2] });
            }
            int argb = int.Parse(hex, NumberStyles.HexNumber);
            return Color.FromArgb(hex.Length == 6 ? unchecked(argb | (int)0xFF000000) : argb);
        }

        /// <summary>
        /// A frame given by a bare name: the image of that name in res/image when there is one,
        /// otherwise the colour of that name.
        /// </summary>
        public virtual object __n52971bcba71a75792dbd36ac(string name)
        {
            return loadFrame(getResourcePath("image", name), name);
        }

        private object loadFrame(string file, string value)
        {
            if (File.Exists(file))
            {
                return AttributeReader.LoadImage(file);
            }
            return GetColor(value);
        }
    }
}
