/*
 * A Panel that turns on double buffering, full painting in WM_PAINT, repainting on resize and
 * transparent back colors, so its contents redraw without flicker when it is resized.
 */
using System.Windows.Forms;

namespace App.Controls2
{
    /// <summary>
    /// 더블 버퍼링과 투명 배경을 사용하는 패널.
    /// </summary>
    public class BufferedPanel : Panel
    {
        public BufferedPanel()
        {
            this.DoubleBuffered = true;
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);

            this.AdjustFormScrollbars(false);
        }
    }
}
