/*
 * Callback contract through which the object list dialog hands back the edited configuration as a
 * JSON array.
 */
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace TellaVio.Dialog
{
    public interface ObjectListDialogDelegate
    {
        void OnApplyConfigData(JArray data);
    }
}
