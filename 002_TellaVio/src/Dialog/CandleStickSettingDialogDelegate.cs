/*
 * Callback contract through which the candlestick settings dialog hands back its applied values.
 */
using System.Windows.Forms;

namespace TellaVio.Dialog
{
    public interface CandleStickSettingDialogDelegate
    {
        void OnApplyCandleStickSetting(CandleStickSettingDialog dialog);
    }
}
