/*
 * A Label that answers every hit test with HTTRANSPARENT (-1), so clicks and mouse moves over its
 * text reach the window beneath it while all other messages are handled normally.
 */
using System;
using System.Windows.Forms;

namespace App.Sockets
{
    /// <summary>
    /// 마우스 입력을 부모에게 넘기는 레이블
    /// </summary>
    public class ClickThroughLabel : Label
    {
        private const int WM_NCHITTEST = 0x84;

        public ClickThroughLabel()
        {
        }

        #region 히트 테스트 설정 - 마우스 입력을 부모에게 넘기기 위함
        /// <summary>
        /// 히트 테스트를 투명으로 처리하여 마우스 입력이 부모로 가게 한다.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // m.Msg는 Windows 운영체제에서 들어오는 메시지의 ID.
            if (m.Msg == WM_NCHITTEST)  // 히트 테스트 요청
                m.Result = (IntPtr)(-1);
            else
                base.WndProc(ref m);
        }
        #endregion
    }
}
