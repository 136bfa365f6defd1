/*
 * Callback contract through which the line settings dialog hands back its applied values.
 */
using System.Windows.Forms;

namespace TellaVio.Dialog
{
    public interface LineSettingDialogDelegate
    {
        void OnApplyLineSetting(LineSettingDialog dialog);
    }
}
