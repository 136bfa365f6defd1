/*
 * Redirects mouse-wheel messages to the attached control under the pointer when that control lacks
 * focus, since Windows sends them to the focused window. One shared instance is installed as an
 * application message filter. Attach hooks each control's enter, leave and dispose events to track
 * the hovered control, and PreFilterMessage forwards the wheel message to it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace dravirex.widget
{
    public class MouseWheelRedirector : IMessageFilter
    {
        [DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Created lazily on first activation and kept afterwards, so the same instance is re-added
        /// when Active is turned on again.
        /// </summary>
        static MouseWheelRedirector MouseWheelRedirectorInstance = null;

        static bool IsActive = false;

        const int WM_MOUSEWHEEL = 0x20A;

        public static bool Active
        {
            get => IsActive;
            set
            {
                // Acts only on a change, so setting the same value twice never adds the filter a
                // second time.
                if (IsActive != value)
                {
                    IsActive = value;
                    if (IsActive)
                    {
                        if (MouseWheelRedirectorInstance == null)
                        {
                            MouseWheelRedirectorInstance = new MouseWheelRedirector();
                        }
                        Application.AddMessageFilter(MouseWheelRedirectorInstance);
                    }
                    else
                    {
                        if (MouseWheelRedirectorInstance != null)
                        {
                            Application.RemoveMessageFilter(MouseWheelRedirectorInstance);
                        }
                    }
                }
            }
        }

        public static void Attach(Control control)
        {
            // Attaching turns the filter on; Detach does not turn it off.
            if (!IsActive) Active = true;
            control.MouseEnter += MouseWheelRedirectorInstance.OnMouseEnter;
            control.MouseLeave += MouseWheelRedirectorInstance.OnMouseLeave;
            // Disposal is handled like leaving, so a disposed control stops being a redirect
            // target.
            control.Disposed += MouseWheelRedirectorInstance.OnMouseLeave;
        }

        public static void Detach(Control control)
        {
            if (MouseWheelRedirectorInstance == null) return;
            control.MouseEnter -= MouseWheelRedirectorInstance.OnMouseEnter;
            control.MouseLeave -= MouseWheelRedirectorInstance.OnMouseLeave;
            control.Disposed -= MouseWheelRedirectorInstance.OnMouseLeave;
            // Clears the target if it is the control being detached, so wheel messages stop going
            // to it.
            if (MouseWheelRedirectorInstance.mouseOver == control) MouseWheelRedirectorInstance.mouseOver = null;
        }

        private Control mouseOver;

        private MouseWheelRedirector() { }

        private void OnMouseEnter(object sender, EventArgs e)
        {
            Control control = (Control)sender;
            // A focused control already receives wheel messages, so it is not made a target, which
            // avoids delivering them twice.
            if (!control.Focused)
            {
                mouseOver = control;
            }
            else
            {
                mouseOver = null;
            }
        }

        private void OnMouseLeave(object sender, EventArgs e)
        {
            if (mouseOver == sender)
            {
                mouseOver = null;
            }
        }

        public bool PreFilterMessage(ref Message m)
        {
            if (mouseOver != null && m.Msg == WM_MOUSEWHEEL)
            {
                // SendMessage delivers the wheel message synchronously with its original
                // parameters; returning true then stops the normal dispatch to the focused window.
                SendMessage(mouseOver.Handle, m.Msg, m.WParam, m.LParam);
                return true;
            }
            return false;
        }
    }
}
