/*
 * Callback contract through which the bar settings dialog hands back its applied values.
 */
using System.Windows.Forms;

namespace TellaVio.Dialog
{
    public interface BarSettingDialogDelegate
    {
        void OnApplyBarSetting(BarSettingDialog dialog);
    }
}
