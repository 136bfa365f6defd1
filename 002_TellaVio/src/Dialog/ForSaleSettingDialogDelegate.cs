/*
 * Callback contract through which the for-sale settings dialog hands back its applied values.
 */
using System.Windows.Forms;

namespace TellaVio.Dialog
{
    public interface ForSaleSettingDialogDelegate
    {
        void OnApplyForSaleSetting(ForSaleSettingDialog dialog);
    }
}
