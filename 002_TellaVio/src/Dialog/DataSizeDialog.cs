namespace TellaVio.Dialog
{
    /// <summary>
    /// Number of bars shown and the step of the zoom buttons; the total number of bars is shown beside them.
    /// </summary>
    public class DataSizeDialog : SettingDialogBase
    {
        public DataSizeDialog() : base("Data Size", false)
        {
            Number("Visible Size", 0).Minimum = 1;
            Number("Increase By", 0).Minimum = 1;
        }

        public int VisibleSize { get { return (int)(decimal)GetValue("Visible Size"); } set { SetValue("Visible Size", value); } }
        public int IncreaseBy { get { return (int)(decimal)GetValue("Increase By"); } set { SetValue("Increase By", value); } }
        public int TotalSize { set { AddRow("Total Size", new System.Windows.Forms.Label() { Text = value.ToString(), AutoSize = true }); } }
    }
}
