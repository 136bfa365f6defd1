/*
 * Shows a popup window at the bottom right of the primary screen's working area. With Slide and
 * Left (the only ones the program uses) it starts just right of that spot and slides left to it in
 * steps of 40 pixels every 10 ms.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Controls2
{
    public static class PopupAnimator
    {
        public enum AnimationMethod
        {
            Slide
        }

        public enum AnimationDirection
        {
            Left
        }

        public static void Show(Form form, AnimationMethod method, AnimationDirection direction)
        {
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            Point target = new Point(area.Right - form.Width - 10, area.Bottom - form.Height - 10);
            form.Location = new Point(area.Right, target.Y);
            form.Show();
            Timer timer = new Timer();
            timer.Interval = 10;
            timer.Tick += (s, e) =>
            {
                if (form.IsDisposed || form.Left <= target.X)
                {
                    timer.Dispose();
                    return;
                }
                form.Left = Math.Max(target.X, form.Left - 40);
            };
            timer.Start();
        }
    }
}
