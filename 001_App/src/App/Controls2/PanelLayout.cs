/*
 * A double-buffered panel that remembers the form it lays out for.
 */
using System.Windows.Forms;

namespace App.Controls2
{
    public class PanelLayout : BufferedPanel
    {
        public Form ParentForm { get; set; }
    }
}
