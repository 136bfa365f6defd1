/*
 * A bare Control subclass whose empty constructor adds no behavior of its own.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using App.Controls2;

namespace App.Controls2
{
    public class PlainControl : Control
    {
        public PlainControl()
        {
        }
    }
}
