/*
 * Owner-drawn drop-down list of five GDI+ dash styles; each row shows only a horizontal sample
 * line in that style, with no text. A single black pen is reused by every row paint, and its
 * DashStyle is reset just before each line is drawn. The Text in each StyleInfo is used only by
 * SelectedText for lookup by name, while SelectedValue works in DashStyle values.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace TellaVio.Dialog.CustomControl
{
    public class LineStylePicker : ComboBox
    {
        public class StyleInfo
        {
            public string Text { get; set; }
            public System.Drawing.Drawing2D.DashStyle Style { get; set; }

            public StyleInfo(string text, System.Drawing.Drawing2D.DashStyle style)
            {
                this.Text = text;
                this.Style = style;
            }
        }

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Shared pen whose DashStyle OnDrawItem overwrites for each row. Its width stays 1 and its
        /// colour stays black in every state, including selected rows.
        /// </summary>
        private System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.Black); 

        public LineStylePicker()
        {
            InitializeComponent();

            DropDownStyle = ComboBoxStyle.DropDownList;
            DrawMode = DrawMode.OwnerDrawFixed;
            this.DrawItem += new DrawItemEventHandler(OnDrawItem);

            this.AddStandardStyle();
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
            // LineStylePicker
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Name = "LineStylePicker";
            this.Size = new System.Drawing.Size(150, 123);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Clears, then adds the styles. The labels match the DashStyle member names, so
        /// SelectedText = "Dot" and SelectedValue = DashStyle.Dot select the same row.
        /// </summary>
        public void AddStandardStyle()
        {
            this.Items.Clear();
            this.Items.Add(new StyleInfo("Solid",       System.Drawing.Drawing2D.DashStyle.Solid));
            this.Items.Add(new StyleInfo("Dash",        System.Drawing.Drawing2D.DashStyle.Dash));
            this.Items.Add(new StyleInfo("Dot",         System.Drawing.Drawing2D.DashStyle.Dot));
            this.Items.Add(new StyleInfo("DashDot",     System.Drawing.Drawing2D.DashStyle.DashDot));
            this.Items.Add(new StyleInfo("DashDotDot",  System.Drawing.Drawing2D.DashStyle.DashDotDot));
        }

        protected void OnDrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index >= 0)
            {
                StyleInfo tStyleInfo = (StyleInfo)this.Items[e.Index];

                e.DrawBackground();

                this.pen.DashStyle = tStyleInfo.Style;
                // The line runs across the row's vertical middle, 4 pixels in from the left and 5
                // from the right. A row at X=0, Y=32 with width 150 and height 16 draws from (4,
                // 40) to (145, 40).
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

        new public StyleInfo SelectedItem
        {
            get
            {
                return (StyleInfo)base.SelectedItem;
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
                    if (((StyleInfo)this.Items[tNdx]).Text == value)
                    {
                        this.SelectedIndex = tNdx;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns Solid when nothing is selected. The setter ignores styles that are not listed,
        /// such as DashStyle.Custom, and leaves the selection unchanged.
        /// </summary>
        new public System.Drawing.Drawing2D.DashStyle SelectedValue
        {
            get
            {
                if (this.SelectedIndex >= 0)
                {
                    return this.SelectedItem.Style;
                }
                else
                {
                    return System.Drawing.Drawing2D.DashStyle.Solid;
                }
            }
            set
            {
                for (int tNdx = 0; tNdx < this.Items.Count; ++tNdx)
                {
                    if (((StyleInfo)this.Items[tNdx]).Style == value)
                    {
                        this.SelectedIndex = tNdx;
                        break;
                    }
                }
            }
        }
    }
}
