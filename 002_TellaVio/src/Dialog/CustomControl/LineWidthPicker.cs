/*
 * Owner-drawn drop-down list of pen widths 1 to 5; each row shows a horizontal black line of that
 * thickness, with no text. One pen is shared by all row paints and resized just before each line
 * is drawn. SelectedText looks entries up by their digit label and SelectedValue by their integer
 * width; both end at SelectedIndex.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace TellaVio.Dialog.CustomControl
{
    public class LineWidthPicker : ComboBox
    {
        public class WidthInfo
        {
            public string Text { get; set; }
            public int Width { get; set; }

            public WidthInfo(string text, int width)
            {
                this.Text = text;
                this.Width = width;
            }
        }

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Shared pen whose Width OnDrawItem sets for each row, so the last row painted leaves its
        /// width on the pen.
        /// </summary>
        private System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.Black); 

        public LineWidthPicker()
        {
            InitializeComponent();

            DropDownStyle = ComboBoxStyle.DropDownList;
            DrawMode = DrawMode.OwnerDrawFixed;
            this.DrawItem += new DrawItemEventHandler(OnDrawItem);

            this.AddStandardWidth();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            if (disposing && this.pen != null)
            {
                this.pen.Dispose();
            }
            
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // LineWidthPicker
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Name = "LineWidthPicker";
            this.Size = new System.Drawing.Size(150, 123);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Labels are the widths written as digits, so SelectedText = "3" and SelectedValue = 3
        /// pick the same row. Clear resets the selection.
        /// </summary>
        public void AddStandardWidth()
        {
            this.Items.Clear();
            this.Items.Add(new WidthInfo("1", 1));
            this.Items.Add(new WidthInfo("2", 2));
            this.Items.Add(new WidthInfo("3", 3));
            this.Items.Add(new WidthInfo("4", 4));
            this.Items.Add(new WidthInfo("5", 5));
        }

        protected void OnDrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index >= 0)
            {
                WidthInfo tWidthInfo = (WidthInfo)this.Items[e.Index];

                e.DrawBackground();

                // The int width becomes the pen's float width. The line is centred on the row's
                // midline, so a width-5 line in a 16-pixel row spreads about 2.5 pixels either
                // side of y+8.
                this.pen.Width = tWidthInfo.Width;
                e.Graphics.DrawLine(this.pen, e.Bounds.X + 4, 
                                              e.Bounds.Y + e.Bounds.Height / 2,
                                              e.Bounds.X + e.Bounds.Width - 5,
                                              e.Bounds.Y + e.Bounds.Height / 2);

                if (((e.State & DrawItemState.NoFocusRect) == 0))
                {
                    e.DrawFocusRectangle();
                }
            }
        }

        new public WidthInfo SelectedItem
        {
            get
            {
                return (WidthInfo)base.SelectedItem;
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
                for (int tNdx = 0; tNdx < this.Items.Count; ++tNdx)
                {
                    if (((WidthInfo)this.Items[tNdx]).Text == value)
                    {
                        this.SelectedIndex = tNdx;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the chosen entry's Width, or 1 when nothing is selected, so an empty selection
        /// reads as the thinnest line.
        /// </summary>
        new public int SelectedValue
        {
            get
            {
                if (this.SelectedIndex >= 0)
                {
                    return this.SelectedItem.Width;
                }
                else
                {
                    return 1;
                }
            }
            set
            {
                // Widths outside 1 to 5, such as 0 or 6, match nothing and leave the selection as
                // it was.
                for (int tNdx = 0; tNdx < this.Items.Count; ++tNdx)
                {
                    if (((WidthInfo)this.Items[tNdx]).Width == value)
                    {
                        this.SelectedIndex = tNdx;
                        break;
                    }
                }
            }
        }
    }
}
