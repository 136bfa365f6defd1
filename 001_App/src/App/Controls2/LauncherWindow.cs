/*
 * The launcher window the program starts from. It stays hidden while the main window is open, and
 * the main window closes it when it closes. IsExclusive tells the windows that the program runs
 * in its exclusive mode (the default is off).
 */
using System.Windows.Forms;

namespace App.Controls2
{
    public class LauncherWindow : Form
    {
        public static bool IsExclusive = false;

        public LauncherWindow()
        {
            ShowInTaskbar = false;
        }
    }
}
