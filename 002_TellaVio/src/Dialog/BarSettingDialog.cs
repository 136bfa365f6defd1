namespace TellaVio.Dialog
{
    public class BarSettingDialog : LineDialogBase
    {
        public BarSettingDialogDelegate Delegate { get; set; }

        public BarSettingDialog() : base("Bar Settings")
        {
        }

        public int Value1 { get { return (int)(decimal)GetValue("Period 1"); } set { SetNumber("Period 1", value, 0); } }
        public int Value2 { get { return (int)(decimal)GetValue("Period 2"); } set { SetNumber("Period 2", value, 0); } }
        public int Value3 { get { return (int)(decimal)GetValue("Period 3"); } set { SetNumber("Period 3", value, 0); } }
        public int DefaultValue1 { set { SetNumberDefault("Period 1", value, 0); } }
        public int DefaultValue2 { set { SetNumberDefault("Period 2", value, 0); } }
        public int DefaultValue3 { set { SetNumberDefault("Period 3", value, 0); } }

        protected override void OnApply()
        {
            Delegate?.OnApplyBarSetting(this);
        }
    }
}
