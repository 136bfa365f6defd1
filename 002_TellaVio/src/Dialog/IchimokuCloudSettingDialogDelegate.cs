/*
 * Callback contract through which the Ichimoku cloud settings dialog hands back its applied
 * values.
 */
using System.Windows.Forms;

namespace TellaVio.Dialog
{
    public interface IchimokuCloudSettingDialogDelegate
    {
        void OnApplyIchimokuCloudSetting(IchimokuCloudSettingDialog dialog);
    }
}
