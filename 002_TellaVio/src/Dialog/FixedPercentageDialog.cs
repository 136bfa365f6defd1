using System.Windows.Forms;

namespace TellaVio.Dialog
{
    /// <summary>
    /// Read-out of a fixed-percentage drawing: one row per "label\tvalue" line of Status.
    /// </summary>
    public class FixedPercentageDialog : SettingDialogBase
    {
        public FixedPercentageDialog() : base("Fixed Percentage", false)
        {
        }

        public string Status
        {
            set
            {
                foreach (string line in value.Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] cells = line.Split('\t');
                    Label text = new Label();
                    text.AutoSize = true;
                    text.Text = cells.Length > 1 ? cells[1] : "";
                    AddRow(cells[0], text);
                }
            }
        }
    }
}
