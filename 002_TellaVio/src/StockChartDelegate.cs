/*
 * Host callbacks for the chart: one reports the window's screen location, the other receives
 * changes to the save flag.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using Newtonsoft.Json.Linq;
using TellaVio.Dialog;
using TellaVio.Drawing;
using TellaVio.Component;

namespace TellaVio
{
    public interface StockChartDelegate
    {
        Point GetWindowLocation();
        void OnSaveFlagChanged(bool isSave);
    }
}
