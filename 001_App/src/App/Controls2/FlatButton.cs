/*
 * A label drawn as a flat button that paints a stretchable bordered background image behind its
 * centered text and swaps to a hover image while the mouse is over it. Setting an image or the
 * border Padding stores the value and invalidates the control. Each paint passes both the Padding
 * and a Vector4 copy of its four sides to AttributeReader.DrawPatchImage. Mouse enter and hover
 * set the hovered flag, leave clears it, and every change forces a repaint.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace App.Controls2
{
    public class FlatButton : Label
    {
        protected Image patchImage;
        protected Image patchHoverImage;
        protected Padding patchPadding;
        /// <summary>
        /// Cached copy of patchPadding as Left, Top, Right, Bottom; it is rebuilt only in the Patch
        /// setter, so painting reuses it.
        /// </summary>
        protected Vector4 patchBounds;
        
        protected bool hovered = false;

        /// <summary>
        /// FlatButton의 생성자
        /// </summary>
        public FlatButton()
        {
            this.DoubleBuffered = true;
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            // A transparent BackColor is accepted only because SupportsTransparentBackColor was
            // enabled above, so the order of these two steps matters.
            this.BackColor = Color.Transparent;
            TextAlign = ContentAlignment.MiddleCenter;
        }

        /// <summary>
        /// 사용한 리소스를 정리한다.
        /// 이 때 PatchImage 와 PatchHoverImage가 Disposing된다.
        /// </summary>
        protected override void Dispose(bool b)
        {
            // Disposes whichever images are currently assigned, so the control owns them; an image
            // shared with another control would be disposed here as well.
            if (b && this.patchImage != null)
            {
                patchImage.Dispose();
            }
            if (b && this.patchHoverImage != null)
            {
                patchHoverImage.Dispose();
            }

            base.Dispose(b);
        }

        /// <summary>
        /// 테두리를 이용하여 Resizing시 이미지 강제 신축성을 부여하는 배경 이미지.
        /// </summary>
        public Image PatchImage
        {
            get { return patchImage; }
            set
            {
                patchImage = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// 마우스가 컨트롤 상에 있을 때, 테두리를 이용하여 Resizing시
        /// 이미지 강제 신축성을 부여하는 배경 이미지.
        /// </summary>
        public Image PatchHoverImage
        {
            get { return patchHoverImage; }
            set
            {
                patchHoverImage = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// PatchImage의 테두리 설정. this.Patch.Left는 좌측 테두리의 두께를 픽셀단위로 표시할 때 사용된다.
        /// </summary>
        public Padding Patch
        {
            get { return patchPadding; }
            set
            {
                patchPadding = value;
                patchBounds = new Vector4(patchPadding.Left, patchPadding.Top, patchPadding.Right, patchPadding.Bottom);
                this.Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The hover image wins only when it exists; with no hover image, the normal image
            // stays shown while hovered.
            if (hovered && this.patchHoverImage != null)
            {
                AttributeReader.DrawPatchImage(e.Graphics, this.patchHoverImage, new Rectangle(0, 0, this.Size.Width, this.Size.Height), patchBounds, patchPadding);
            }
            else if (this.patchImage != null)
            {
                AttributeReader.DrawPatchImage(e.Graphics, this.patchImage, new Rectangle(0, 0, this.Size.Width, this.Size.Height), patchBounds, patchPadding);
            }

            // Runs after the background is drawn, so the label text lands on top of the patch
            // image.
            base.OnPaint(e);
        }

        protected override void OnMouseHover(EventArgs e)
        {
            base.OnMouseHover(e);
            hovered = true;
            this.Invalidate();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            hovered = true;
            this.Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            hovered = false;
            this.Invalidate();
        }
    }
}
