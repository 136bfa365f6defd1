/*
 * Owner-drawn drop-down list of three fill choices. Each row shows an 18-pixel box painted with a
 * solid black, black-on-white diagonal hatch or plain white brush, followed by a label. The
 * integer constants are the values exchanged with callers. AddStandardFillType pairs each constant
 * with a label, and OnDrawItem picks one of three brushes by that value; the brushes live as long
 * as the control. SelectedText and SelectedValue translate between labels, values and
 * SelectedIndex.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace TellaVio.Dialog.CustomControl
{
    public class FillTypePicker : ComboBox
    {
        /// <summary>
        /// Fill codes returned and accepted by SelectedValue. OnDrawItem switches on the same
        /// values, so a new code needs an item, a brush and a case.
        /// </summary>
        public const int TYPE_SOLID = 0;
        public const int TYPE_HATCHED = 1;
        public const int TYPE_HOLLOW = 2;

        public class FillTypeInfo
        {
            public string Text 
            { 
                get; 
                set; 
            }
            
            public int Type 
            { 
                get;
                set; 
            }

            public FillTypeInfo(string text, int type)
            {
                this.Text = text;
                this.Type = type;
            }
        }

        private System.ComponentModel.IContainer components;
        private System.Drawing.SolidBrush solidBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black); 
        /// <summary>
        /// Hatch preview brush: black backward-diagonal lines on a white ground. None of the three
        /// brushes is ever recoloured; row paints only read them.
        /// </summary>
        private System.Drawing.Drawing2D.HatchBrush hatchBrush = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.BackwardDiagonal,
                                                                                                          System.Drawing.Color.Black,
                                                                                                          System.Drawing.Color.White);
        /// <summary>
        /// White fill, so the hollow preview shows only the window-text outline drawn after it.
        /// </summary>
        private SolidBrush hollowBrush = new SolidBrush(Color.White);

        public FillTypePicker()
        {
            InitializeComponent();

            DropDownStyle = ComboBoxStyle.DropDownList;
            DrawMode = DrawMode.OwnerDrawFixed;
            this.DrawItem += new DrawItemEventHandler(OnDrawItem);

            this.AddStandardFillType();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            if (disposing && this.solidBrush != null)
            {
                this.solidBrush.Dispose();
            }

            if (disposing && this.hatchBrush != null)
            {
                this.hatchBrush.Dispose();
            }

            if (disposing && this.hollowBrush != null)
            {
                this.hollowBrush.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FillTypePicker
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Name = "FillTypePicker";
            this.Size = new System.Drawing.Size(150, 123);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Clears and refills in code order, so each entry's index equals its Type (0, 1, 2).
        /// Clearing also resets the selection to none.
        /// </summary>
        public void AddStandardFillType()
        {
            this.Items.Clear();
            this.Items.Add(new FillTypeInfo("Solid",    FillTypePicker.TYPE_SOLID));
            this.Items.Add(new FillTypeInfo("Hatched",  FillTypePicker.TYPE_HATCHED));
            this.Items.Add(new FillTypeInfo("Hollow",   FillTypePicker.TYPE_HOLLOW));
        }

        protected void OnDrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index >= 0)
            {
                System.Drawing.Brush tBrush;
                FillTypeInfo tFillTypeInfo = (FillTypeInfo)this.Items[e.Index];

                e.DrawBackground();

                Rectangle tRectangle = new Rectangle();

                tRectangle.X = e.Bounds.X + 2;
                tRectangle.Y = e.Bounds.Y + 2;
                tRectangle.Width = 18;
                tRectangle.Height = e.Bounds.Height - 5;

                // Type values outside the three codes fall back to the solid brush, so a row is
                // always filled.
                switch (tFillTypeInfo.Type)
                {
                    case TYPE_SOLID:
                        {
                            tBrush = this.solidBrush;
                            break;
                        }

                    case TYPE_HATCHED:
                        {
                            tBrush = this.hatchBrush;
                            break;
                        }

                    case TYPE_HOLLOW:
                        {
                            tBrush = this.hollowBrush;
                            break;
                        }

                    default:
                        {
                            tBrush = this.solidBrush;
                            break;
                        }
                }

                e.Graphics.FillRectangle(tBrush, tRectangle);
                e.Graphics.DrawRectangle(SystemPens.WindowText, tRectangle);

                // tBrush is reused for the text once the swatch is drawn. A selected row switches
                // to the highlight text colour to contrast with the highlight from DrawBackground.
                if (((e.State & DrawItemState.Selected) != 0))
                {
                    tBrush = SystemBrushes.HighlightText;
                }
                else
                {
                    tBrush = SystemBrushes.WindowText;
                }

                e.Graphics.DrawString(tFillTypeInfo.Text,
                                      this.Font,
                                      tBrush, 
                                      tRectangle.X + tRectangle.Width + 2,
                                      e.Bounds.Y + (e.Bounds.Height - this.Font.Height) / 2);

                if (((e.State & DrawItemState.NoFocusRect) == 0))
                {
                    e.DrawFocusRectangle();
                }
            }
        }

        /// <summary>
        /// Typed view of the base selection; null when SelectedIndex is -1.
        /// </summary>
        new public FillTypeInfo SelectedItem
        {
            get
            {
                return (FillTypeInfo)base.SelectedItem;
            }
            set
            {
                base.SelectedItem = value;
            }
        }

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
            set
            {
                // Exact, case-sensitive label match; a label with no match leaves the selection
                // unchanged.
                for (int tNdx = 0; tNdx < this.Items.Count; ++tNdx)
                {
                    if (((FillTypeInfo)this.Items[tNdx]).Text == value)
                    {
                        this.SelectedIndex = tNdx;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the chosen entry's Type, or 0 (TYPE_SOLID) when nothing is selected, so an empty
        /// selection reads as solid.
        /// </summary>
        new public int SelectedValue
        {
            get
            {
                if (this.SelectedIndex >= 0)
                {
                    return this.SelectedItem.Type;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                // Selects the first entry with the given Type. A value outside the listed codes,
                // such as 3, finds no entry and leaves the selection as it was.
                for (int tNdx = 0; tNdx < this.Items.Count; ++tNdx)
                {
                    if (((FillTypeInfo)this.Items[tNdx]).Type == value)
                    {
                        this.SelectedIndex = tNdx;
                        break;
                    }
                }
            }
        }
    }
}
