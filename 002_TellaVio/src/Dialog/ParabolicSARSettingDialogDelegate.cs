/*
 * Callback contract through which the Parabolic SAR settings dialog hands back its applied values.
 */
using System.Windows.Forms;

namespace TellaVio.Dialog
{
    public interface ParabolicSARSettingDialogDelegate
    {
        void OnApplyParabolicSARSetting(ParabolicSARSettingDialog dialog);
    }
}
