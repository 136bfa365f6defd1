/*
 * Callback contract through which the moving average settings dialog hands back its applied
 * values.
 */
using System.Windows.Forms;

namespace TellaVio.Dialog
{
    public interface MovingAverageSettingDialogDelegate
    {
        void OnApplyMovingAverageSetting(MovingAverageSettingDialog dialog);
    }
}
