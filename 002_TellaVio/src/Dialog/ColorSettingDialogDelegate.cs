/*
 * Callback contract through which the color settings dialog hands back its applied values.
 */
using System.Windows.Forms;

namespace TellaVio.Dialog
{
    public interface ColorSettingDialogDelegate
    {
        void OnApplyColorSetting(ColorSettingDialog dialog);
    }
}
