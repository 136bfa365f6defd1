/*
 * Shows a window at the bottom right of the primary screen's working area. With Slide it starts
 * beside that spot, on the side opposite the direction, and moves in steps of 10 ms until it
 * reaches it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Controls2
{
    public class PopupAnimator
    {
        public enum AnimationMethod
        {
            Slide
        }

        public enum AnimationDirection
        {
            Left
        }

        private readonly Form form;
        private readonly AnimationMethod method;
        private readonly AnimationDirection direction;

        public PopupAnimator(Form form, AnimationMethod method, AnimationDirection direction)
        {
            this.form = form;
            this.method = method;
            this.direction = direction;
        }

        public void Show()
        {
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            Point target = new Point(area.Right - form.Width - 10, area.Bottom - form.Height - 10);
            form.Location = new Point(area.Right, target.Y);
            form.Show();
            Timer timer = new Timer();
            timer.Interval = 10;
            timer.Tick += (s, e) =>
            {
                int x = Math.Max(target.X, form.Left - 40);
                form.Location = new Point(x, target.Y);
                if (x == target.X || form.IsDisposed)
                {
                    timer.Dispose();
                }
            };
            timer.Start();
        }
    }
}
