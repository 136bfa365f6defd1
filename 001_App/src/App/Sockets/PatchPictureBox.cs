/*
 * A PictureBox that also paints a stretchable bordered image over its normal content and lets
 * every mouse action fall through to whatever lies beneath it. Setting PatchImage or Patch stores
 * the value and invalidates, and Patch also caches its four sides as a Vector4. OnPaint hands both
 * values to AttributeReader.DrawPatchImage. Hit testing reports the whole box as transparent, so
 * it never receives mouse input itself.
 */
using System;
using System.Windows.Forms;

namespace App.Sockets
{
    /// <summary>
    /// 마우스 입력을 부모에게 넘기는 패치 이미지 박스
    /// </summary>
    public class PatchPictureBox : PictureBox
    {
        /// <summary>
        /// 테두리를 이용하여 Resizing시 이미지 강제 신축성을 부여하는 배경 이미지.
        /// </summary>
        protected System.Drawing.Image patchImage;
        /// <summary>
        /// PatchImage의 테두리 설정. this.Patch.Left는 좌측 테두리의 두께를 픽셀단위로 표시할 때 사용한다.
        /// </summary>
        protected Padding patchPadding;
        /// <summary>
        /// PatchImage의 테두리. Patch와 관련된 하위 항목으로 별도 설정 할 필요가 없다.
        /// </summary>
        protected App.Controls2.Vector4 patchBounds;

        private const int WM_NCHITTEST = 0x84;

        public PatchPictureBox()
        {
            // Clearing these stops the PictureBox from showing its stock loading and error
            // placeholder images.
            this.InitialImage = null;
            this.ErrorImage = null;
        }

        /// <summary>
        /// 사용한 리소스를 정리한다.
        /// 이때 PatchImage가 Disposing된다.
        /// </summary>
        protected override void Dispose(bool b)
        {
            if (b && this.patchImage != null)
            {
                patchImage.Dispose();
            }

            base.Dispose(b);
        }
        public System.Drawing.Image PatchImage
        {
            get { return patchImage; }
            set
            {
                patchImage = value;
                this.Invalidate();
            }
        }
        public Padding Patch
        {
            get { return patchPadding; }
            set
            {
                patchPadding = value;
                patchBounds = new App.Controls2.Vector4(patchPadding.Left, patchPadding.Top, patchPadding.Right, patchPadding.Bottom);
                this.Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Base painting goes first, so the patch image is drawn over any Image and background
            // the PictureBox drew.
            base.OnPaint(e);
            if (this.patchImage != null)
            {
                App.Controls2.AttributeReader.DrawPatchImage(e.Graphics, this.patchImage, new System.Drawing.Rectangle(0, 0, this.Size.Width, this.Size.Height), patchBounds, patchPadding);
            }
        }

        #region 히트 테스트 설정 - 마우스 입력을 부모에게 넘기기 위함
        /// <summary>
        /// 히트 테스트를 투명으로 처리하여 마우스 입력이 부모로 가게 한다.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // Answering HTTRANSPARENT (-1) makes Windows send the mouse message to the window
            // underneath within the same thread, typically the parent.
            if (m.Msg == WM_NCHITTEST)  // 히트 테스트 요청
                m.Result = (IntPtr)(-1);
            else
                base.WndProc(ref m);
        }
        #endregion
    }
}
