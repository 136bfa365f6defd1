/*
 * Owner-drawn drop-down list of the named System.Drawing colours, each row drawn as a bordered
 * swatch followed by the colour's name. The constructor locks the box to list-only, fixed-height
 * owner-draw mode, hooks OnDrawItem and fills the list with ColorInfo entries. Every later paint
 * of a row goes through OnDrawItem, which reuses one shared brush by recolouring it for each row.
 * Callers read or set the choice through the typed SelectedItem, SelectedText and SelectedValue
 * members, which all resolve to SelectedIndex, so every item must be a ColorInfo or the casts
 * throw.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace TellaVio.Dialog.CustomControl
{
    public class ColorPicker : ComboBox
    {
        /// <summary>
        /// One list entry pairing the label drawn beside the swatch with the colour it stands for.
        /// It does not override ToString, so anything that asks the combo box for an item's text
        /// gets the type name instead; the draw handler and SelectedText always read Text directly.
        /// </summary>
        public class ColorInfo
        {
            public string Text { get; set; }
            public Color Color { get; set; }

            public ColorInfo(string text, Color color)
            {
                this.Text = text;
                this.Color = color;
            }
        }

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Single brush shared by every row paint. OnDrawItem overwrites its Color before each
        /// fill, so it carries nothing from one row to the next. It is released in Dispose.
        /// </summary>
        private System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.Black); 

        /// <summary>
        /// Designer defaults are applied first. DropDownList then blocks typed entries, so the
        /// selection is always one of the items, and OwnerDrawFixed makes the control raise
        /// DrawItem for each row at one shared height. The items are added last, which leaves
        /// SelectedIndex at -1, so SelectedValue reports White until a caller picks a colour.
        /// </summary>
        public ColorPicker()
        {
            InitializeComponent();

            DropDownStyle = ComboBoxStyle.DropDownList;
            DrawMode = DrawMode.OwnerDrawFixed;
            this.DrawItem += new DrawItemEventHandler(OnDrawItem);

            this.AddStandardColors();
        }

        /// <summary>
        /// The brush and the component container are released only on an explicit dispose
        /// (disposing true); the finalizer path skips them and goes straight to the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            if (disposing && this.brush != null)
            {
                this.brush.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets a white back colour, the name and the size while layout is suspended;
        /// ResumeLayout(false) restores layout without forcing an immediate layout pass.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ColorPicker
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Name = "ColorPicker";
            this.Size = new System.Drawing.Size(150, 123);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Rebuilds the list from scratch. Clear drops existing entries and the current selection,
        /// so calling this again does not duplicate rows but leaves SelectedIndex at -1. The list
        /// includes pairs with the same ARGB value, such as Aqua and Cyan or Fuchsia and Magenta.
        /// Color equality also compares the known-colour identity, so SelectedValue = Color.Cyan
        /// selects the Cyan row, not Aqua.
        /// </summary>
        public void AddStandardColors()
        {
            this.Items.Clear();
            this.Items.Add(new ColorInfo("AliceBlue", Color.AliceBlue));
            this.Items.Add(new ColorInfo("AntiqueWhite", Color.AntiqueWhite));
            this.Items.Add(new ColorInfo("Aqua", Color.Aqua));
            this.Items.Add(new ColorInfo("Aquamarine", Color.Aquamarine));
            this.Items.Add(new ColorInfo("Azure", Color.Azure));
            this.Items.Add(new ColorInfo("Beige", Color.Beige));
            this.Items.Add(new ColorInfo("Bisque", Color.Bisque));
            this.Items.Add(new ColorInfo("Black", Color.Black));
            this.Items.Add(new ColorInfo("BlanchedAlmond", Color.BlanchedAlmond));
            this.Items.Add(new ColorInfo("Blue", Color.Blue));
            this.Items.Add(new ColorInfo("BlueViolet", Color.BlueViolet));
            this.Items.Add(new ColorInfo("Brown", Color.Brown));
            this.Items.Add(new ColorInfo("BurlyWood", Color.BurlyWood));
            this.Items.Add(new ColorInfo("CadetBlue", Color.CadetBlue));
            this.Items.Add(new ColorInfo("Chartreuse", Color.Chartreuse));
            this.Items.Add(new ColorInfo("Chocolate", Color.Chocolate));
            this.Items.Add(new ColorInfo("Coral", Color.Coral));
            this.Items.Add(new ColorInfo("CornflowerBlue", Color.CornflowerBlue));
            this.Items.Add(new ColorInfo("Cornsilk", Color.Cornsilk));
            this.Items.Add(new ColorInfo("Crimson", Color.Crimson));
            this.Items.Add(new ColorInfo("Cyan", Color.Cyan));
            this.Items.Add(new ColorInfo("DarkBlue", Color.DarkBlue));
            this.Items.Add(new ColorInfo("DarkCyan", Color.DarkCyan));
            this.Items.Add(new ColorInfo("DarkGoldenrod", Color.DarkGoldenrod));
            this.Items.Add(new ColorInfo("DarkGray", Color.DarkGray));
            this.Items.Add(new ColorInfo("DarkGreen", Color.DarkGreen));
            this.Items.Add(new ColorInfo("DarkKhaki", Color.DarkKhaki));
            this.Items.Add(new ColorInfo("DarkMagenta", Color.DarkMagenta));
            this.Items.Add(new ColorInfo("DarkOliveGreen", Color.DarkOliveGreen));
            this.Items.Add(new ColorInfo("DarkOrange", Color.DarkOrange));
            this.Items.Add(new ColorInfo("DarkOrchid", Color.DarkOrchid));
            this.Items.Add(new ColorInfo("DarkRed", Color.DarkRed));
            this.Items.Add(new ColorInfo("DarkSalmon", Color.DarkSalmon));
            this.Items.Add(new ColorInfo("DarkSeaGreen", Color.DarkSeaGreen));
            this.Items.Add(new ColorInfo("DarkSlateBlue", Color.DarkSlateBlue));
            this.Items.Add(new ColorInfo("DarkSlateGray", Color.DarkSlateGray));
            this.Items.Add(new ColorInfo("DarkTurquoise", Color.DarkTurquoise));
            this.Items.Add(new ColorInfo("DarkViolet", Color.DarkViolet));
            this.Items.Add(new ColorInfo("DeepPink", Color.DeepPink));
            this.Items.Add(new ColorInfo("DeepSkyBlue", Color.DeepSkyBlue));
            this.Items.Add(new ColorInfo("DimGray", Color.DimGray));
            this.Items.Add(new ColorInfo("DodgerBlue", Color.DodgerBlue));
            this.Items.Add(new ColorInfo("Firebrick", Color.Firebrick));
            this.Items.Add(new ColorInfo("FloralWhite", Color.FloralWhite));
            this.Items.Add(new ColorInfo("ForestGreen", Color.ForestGreen));
            this.Items.Add(new ColorInfo("Fuchsia", Color.Fuchsia));
            this.Items.Add(new ColorInfo("Gainsboro", Color.Gainsboro));
            this.Items.Add(new ColorInfo("GhostWhite", Color.GhostWhite));
            this.Items.Add(new ColorInfo("Gold", Color.Gold));
            this.Items.Add(new ColorInfo("Goldenrod", Color.Goldenrod));
            this.Items.Add(new ColorInfo("Gray", Color.Gray));
            this.Items.Add(new ColorInfo("Green", Color.Green));
            this.Items.Add(new ColorInfo("GreenYellow", Color.GreenYellow));
            this.Items.Add(new ColorInfo("Honeydew", Color.Honeydew));
            this.Items.Add(new ColorInfo("HotPink", Color.HotPink));
            this.Items.Add(new ColorInfo("IndianRed", Color.IndianRed));
            this.Items.Add(new ColorInfo("Indigo", Color.Indigo));
            this.Items.Add(new ColorInfo("Ivory", Color.Ivory));
            this.Items.Add(new ColorInfo("Khaki", Color.Khaki));
            this.Items.Add(new ColorInfo("Lavender", Color.Lavender));
            this.Items.Add(new ColorInfo("LavenderBlush", Color.LavenderBlush));
            this.Items.Add(new ColorInfo("LawnGreen", Color.LawnGreen));
            this.Items.Add(new ColorInfo("LemonChiffon", Color.LemonChiffon));
            this.Items.Add(new ColorInfo("LightBlue", Color.LightBlue));
            this.Items.Add(new ColorInfo("LightCoral", Color.LightCoral));
            this.Items.Add(new ColorInfo("LightCyan", Color.LightCyan));
            this.Items.Add(new ColorInfo("LightGoldenrodYellow", Color.LightGoldenrodYellow));
            this.Items.Add(new ColorInfo("LightGray", Color.LightGray));
            this.Items.Add(new ColorInfo("LightGreen", Color.LightGreen));
            this.Items.Add(new ColorInfo("LightPink", Color.LightPink));
            this.Items.Add(new ColorInfo("LightSalmon", Color.LightSalmon));
            this.Items.Add(new ColorInfo("LightSeaGreen", Color.LightSeaGreen));
            this.Items.Add(new ColorInfo("LightSkyBlue", Color.LightSkyBlue));
            this.Items.Add(new ColorInfo("LightSlateGray", Color.LightSlateGray));
            this.Items.Add(new ColorInfo("LightSteelBlue", Color.LightSteelBlue));
            this.Items.Add(new ColorInfo("LightYellow", Color.LightYellow));
            this.Items.Add(new ColorInfo("Lime", Color.Lime));
            this.Items.Add(new ColorInfo("LimeGreen", Color.LimeGreen));
            this.Items.Add(new ColorInfo("Linen", Color.Linen));
            this.Items.Add(new ColorInfo("Magenta", Color.Magenta));
            this.Items.Add(new ColorInfo("Maroon", Color.Maroon));
            this.Items.Add(new ColorInfo("MediumAquamarine", Color.MediumAquamarine));
            this.Items.Add(new ColorInfo("MediumBlue", Color.MediumBlue));
            this.Items.Add(new ColorInfo("MediumOrchid", Color.MediumOrchid));
            this.Items.Add(new ColorInfo("MediumPurple", Color.MediumPurple));
            this.Items.Add(new ColorInfo("MediumSeaGreen", Color.MediumSeaGreen));
            this.Items.Add(new ColorInfo("MediumSlateBlue", Color.MediumSlateBlue));
            this.Items.Add(new ColorInfo("MediumSpringGreen", Color.MediumSpringGreen));
            this.Items.Add(new ColorInfo("MediumTurquoise", Color.MediumTurquoise));
            this.Items.Add(new ColorInfo("MediumVioletRed", Color.MediumVioletRed));
            this.Items.Add(new ColorInfo("MidnightBlue", Color.MidnightBlue));
            this.Items.Add(new ColorInfo("MintCream", Color.MintCream));
            this.Items.Add(new ColorInfo("MistyRose", Color.MistyRose));
            this.Items.Add(new ColorInfo("Moccasin", Color.Moccasin));
            this.Items.Add(new ColorInfo("NavajoWhite", Color.NavajoWhite));
            this.Items.Add(new ColorInfo("Navy", Color.Navy));
            this.Items.Add(new ColorInfo("OldLace", Color.OldLace));
            this.Items.Add(new ColorInfo("Olive", Color.Olive));
            this.Items.Add(new ColorInfo("OliveDrab", Color.OliveDrab));
            this.Items.Add(new ColorInfo("Orange", Color.Orange));
            this.Items.Add(new ColorInfo("OrangeRed", Color.OrangeRed));
            this.Items.Add(new ColorInfo("Orchid", Color.Orchid));
            this.Items.Add(new ColorInfo("PaleGoldenrod", Color.PaleGoldenrod));
            this.Items.Add(new ColorInfo("PaleGreen", Color.PaleGreen));
            this.Items.Add(new ColorInfo("PaleTurquoise", Color.PaleTurquoise));
            this.Items.Add(new ColorInfo("PaleVioletRed", Color.PaleVioletRed));
            this.Items.Add(new ColorInfo("PapayaWhip", Color.PapayaWhip));
            this.Items.Add(new ColorInfo("PeachPuff", Color.PeachPuff));
            this.Items.Add(new ColorInfo("Peru", Color.Peru));
            this.Items.Add(new ColorInfo("Pink", Color.Pink));
            this.Items.Add(new ColorInfo("Plum", Color.Plum));
            this.Items.Add(new ColorInfo("PowderBlue", Color.PowderBlue));
            this.Items.Add(new ColorInfo("Purple", Color.Purple));
            this.Items.Add(new ColorInfo("Red", Color.Red));
            this.Items.Add(new ColorInfo("RosyBrown", Color.RosyBrown));
            this.Items.Add(new ColorInfo("RoyalBlue", Color.RoyalBlue));
            this.Items.Add(new ColorInfo("SaddleBrown", Color.SaddleBrown));
            this.Items.Add(new ColorInfo("Salmon", Color.Salmon));
            this.Items.Add(new ColorInfo("SandyBrown", Color.SandyBrown));
            this.Items.Add(new ColorInfo("SeaGreen", Color.SeaGreen));
            this.Items.Add(new ColorInfo("SeaShell", Color.SeaShell));
            this.Items.Add(new ColorInfo("Sienna", Color.Sienna));
            this.Items.Add(new ColorInfo("Silver", Color.Silver));
            this.Items.Add(new ColorInfo("SkyBlue", Color.SkyBlue));
            this.Items.Add(new ColorInfo("SlateBlue", Color.SlateBlue));
            this.Items.Add(new ColorInfo("SlateGray", Color.SlateGray));
            this.Items.Add(new ColorInfo("Snow", Color.Snow));
            this.Items.Add(new ColorInfo("SpringGreen", Color.SpringGreen));
            this.Items.Add(new ColorInfo("SteelBlue", Color.SteelBlue));
            this.Items.Add(new ColorInfo("Tan", Color.Tan));
            this.Items.Add(new ColorInfo("Teal", Color.Teal));
            this.Items.Add(new ColorInfo("Thistle", Color.Thistle));
            this.Items.Add(new ColorInfo("Tomato", Color.Tomato));
            this.Items.Add(new ColorInfo("Turquoise", Color.Turquoise));
            this.Items.Add(new ColorInfo("Violet", Color.Violet));
            this.Items.Add(new ColorInfo("Wheat", Color.Wheat));
            this.Items.Add(new ColorInfo("White", Color.White));
            this.Items.Add(new ColorInfo("WhiteSmoke", Color.WhiteSmoke));
            this.Items.Add(new ColorInfo("Yellow", Color.Yellow));
            this.Items.Add(new ColorInfo("YellowGreen", Color.YellowGreen));
        }

        /// <summary>
        /// Paints one row in this order: background (highlighted when selected), an 18-pixel-wide
        /// swatch filled with the entry's colour and outlined with the window-text pen, the name,
        /// then the focus cue. Index is -1 when the control paints with no item, such as the closed
        /// box with nothing selected; that case draws nothing at all, not even the background.
        /// </summary>
        protected void OnDrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index >= 0)
            {
                ColorInfo tColorInfo = (ColorInfo)this.Items[e.Index];

                // Drawn first so the swatch and text sit on top of it. It also supplies the
                // highlight colour for a selected row.
                e.DrawBackground();

                Rectangle tRectangle = new Rectangle();

                tRectangle.X = e.Bounds.X + 2;
                tRectangle.Y = e.Bounds.Y + 2;
                tRectangle.Width = 18;
                // Insets the swatch 2 pixels from the row's top-left corner. In a 16-pixel row the
                // height cut of 5 gives an 11-pixel fill starting at y+2. The outline, which GDI+
                // draws one pixel wider and taller than the rectangle, ends at y+13.
                tRectangle.Height = e.Bounds.Height - 5;

                // Recolours the shared brush for this row only; the next row paint overwrites it.
                this.brush.Color = tColorInfo.Color;
                e.Graphics.FillRectangle(brush, tRectangle);
                e.Graphics.DrawRectangle(SystemPens.WindowText, tRectangle);

                System.Drawing.Brush tBrush;

                // Text colour follows the selection state so the text stays readable on the
                // highlight that DrawBackground just painted.
                if (((e.State & DrawItemState.Selected) != 0))
                {
                    tBrush = SystemBrushes.HighlightText;
                }
                else
                {
                    tBrush = SystemBrushes.WindowText;
                }

                // The vertical offset centres the font's line height in the row using integer
                // division: a 16-pixel row with a 13-pixel font starts the text at y+1.
                e.Graphics.DrawString(tColorInfo.Text,
                                      this.Font,
                                      tBrush, 
                                      tRectangle.X + tRectangle.Width + 2,
                                      e.Bounds.Y + (e.Bounds.Height - this.Font.Height) / 2);

                // The focus rectangle is skipped when the state carries NoFocusRect, meaning focus
                // cues are hidden for this paint.
                if (((e.State & DrawItemState.NoFocusRect) == 0))
                {
                    e.DrawFocusRectangle();
                }
            }
        }

        /// <summary>
        /// Hides the base member with a typed version; callers holding a plain ComboBox reference
        /// still reach the untyped base property. The cast yields null when nothing is selected and
        /// throws if an item of another type was ever added to Items.
        /// </summary>
        new public ColorInfo SelectedItem
        {
            get
            {
                return (ColorInfo)base.SelectedItem;
            }
            set
            {
                base.SelectedItem = value;
            }
        }

        /// <summary>
        /// Returns the chosen entry's name, or an empty string when SelectedIndex is -1. For
        /// callers typed as ColorPicker, this replaces the base ComboBox meaning, which is the
        /// highlighted part of the edit text.
        /// </summary>
        public string SelectedText
        {
            get
            {
                if (this.SelectedIndex >= 0)
                {
                    return this.SelectedItem.Text;
                }
                else
                {
                    return string.Empty;
                }
            }
            // Linear, case-sensitive search by name. The first match becomes the selection, which
            // raises the usual selection-change events when the index changes. A name with no
            // match, including null or an empty string, leaves the current selection untouched, so
            // the selection cannot be cleared this way.
            set
            {
                for (int tNdx = 0; tNdx < this.Items.Count; ++tNdx)
                {
                    if (((ColorInfo)this.Items[tNdx]).Text == value)
                    {
                        this.SelectedIndex = tNdx;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the chosen entry's colour, or White when nothing is selected. From this value
        /// alone, an empty selection cannot be told apart from a real choice of White.
        /// </summary>
        new public Color SelectedValue
        {
            get
            {
                if (this.SelectedIndex >= 0)
                {
                    return this.SelectedItem.Color;
                }
                else
                {
                    return Color.White;
                }
            }
            // Matches with Color's equality operator, which compares the known-colour identity and
            // name as well as the ARGB value. Color.Red selects the Red row, but
            // Color.FromArgb(255, 0, 0) matches nothing and leaves the selection as it was.
            set
            {
                for (int tNdx = 0; tNdx < this.Items.Count; ++tNdx)
                {
                    if (((ColorInfo)this.Items[tNdx]).Color == value)
                    {
                        this.SelectedIndex = tNdx;
                        break;
                    }
                }
            }
        }
    }
}
