/*
 * Draws a rounded, partly transparent panel. The real control background stays transparent, and
 * each paint fills a rounded path with the chosen colour blended at Opacity. Setting Opacity,
 * Radius or BackColor invalidates the control so the next Paint redraws it. The Paint handler
 * turns on anti-aliasing and calls DrawPanel. DrawPanel insets the client area and fills the path
 * from CreateRoundedPath.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;

namespace App.Controls2
{
    public class RoundedPanel : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// The value is stored unchecked and passed to Color.FromArgb when painting, which throws
        /// ArgumentException outside 0–255.
        /// </summary>
        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue(125)]
        [Description("The alpha value used to blend the control's background. Valid values are 0 through 255.")]
        public int Opacity { get { return _opacity; } set { _opacity = value; this.Invalidate(); } }
        [Bindable(true)]
        [Category("Layout")]
        [DefaultValue(20)]
        [Description("Radius of rounded borders")]
        public int Radius { get { return _radius; } set { _radius = value; this.Invalidate(); } }

        /// <summary>
        /// This hides Control.BackColor, so the base stays Transparent while this colour is only
        /// used for the blended fill.
        /// </summary>
        public new Color BackColor { get { return _bColor; } set { _bColor = value; this.Invalidate(); } }
        protected Rectangle clientBounds = new Rectangle();
        private int _radius = 20;
        private int _opacity = 125;
        private Color _bColor = Color.Black;
        private System.Windows.Forms.UserControl pnlControl = null;
        private System.ComponentModel.IContainer components = null;
        public RoundedPanel()
        {
            InitializeComponent();
            base.BackColor = Color.Transparent;
            // UserPaint together with SupportsTransparentBackColor lets the transparent base
            // background show the parent through. OptimizedDoubleBuffer avoids flicker on each
            // redraw.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.Opaque, false);
            this.UpdateStyles();
        }
        private void RoundedControl_Load(object sender, EventArgs e)
        {
        }
        private void RoundedControl_Paint(object sender, PaintEventArgs e)
        {
            // The caller's smoothing mode is saved and restored, so other painting on the same
            // Graphics is not left anti-aliased.
            SmoothingMode oldMode = e.Graphics.SmoothingMode;
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            DrawPanel(e.Graphics);
            e.Graphics.SmoothingMode = oldMode;
        }
        //Draw rounded background/panel
        private void DrawPanel(Graphics gfx)
        {
            Rectangle rec = this.ClientRectangle;
            // The full client rectangle is recorded before the inset below.
            clientBounds = rec;
            // This shrinks the path by 1 pixel on every side so anti-aliased edges are not
            // clipped. For example, a 100x40 client area gives a path at (1,1) sized 98x38.
            rec.X++;
            rec.Y++;
            rec.Width -= 2;
            rec.Height -= 2;

            using (GraphicsPath path = CreateRoundedPath(rec, _radius))
            using (Brush b = new SolidBrush(Color.FromArgb(_opacity, _bColor)))
            {
                gfx.FillPath(b, path);
            }
        }
        /// <summary>
        /// AddArc takes a bounding box, so the radius is doubled into a diameter; Radius 20 gives
        /// 40-pixel corner boxes. The diameter is then capped to the height and width, so for a
        /// 98x30 rectangle it becomes 30 and the short sides are fully round. A radius of 0 or less
        /// gives a plain rectangle. The caller owns and must dispose the returned path.
        /// </summary>
        protected GraphicsPath CreateRoundedPath(Rectangle rect, int radiusD)
        {
            int x = rect.X;
            int y = rect.Y;
            int width = rect.Width;
            int height = rect.Height;
            int radius = radiusD << 1;
            GraphicsPath roundedRect = new GraphicsPath();

            if (radius > 0)
            {
                if (radius > height) radius = height;
                if (radius > width) radius = width;
                roundedRect.AddArc(x, y, radius, radius, 180, 90);
                roundedRect.AddArc(x + width - radius, y, radius, radius, 270, 90);
                roundedRect.AddArc(x + width - radius, y + height - radius, radius, radius, 0, 90);
                roundedRect.AddArc(x, y + height - radius, radius, radius, 90, 90);
                roundedRect.CloseFigure();
            } else
                roundedRect.AddRectangle(rect);
            return roundedRect;
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // RoundedPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "RoundedControl";
            this.Load += new System.EventHandler(this.RoundedControl_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.RoundedControl_Paint);
            this.ResumeLayout(false);

        }
    }
}
