namespace TellaVio.Dialog
{
    public class IchimokuCloudSettingDialog : LineDialogBase
    {
        public IchimokuCloudSettingDialogDelegate Delegate { get; set; }

        public IchimokuCloudSettingDialog() : base("Ichimoku Cloud Settings")
        {
        }

        public int ConversionLine { get { return (int)(decimal)GetValue("Conversion Line"); } set { SetNumber("Conversion Line", value, 0); } }
        public int BaseLine { get { return (int)(decimal)GetValue("Base Line"); } set { SetNumber("Base Line", value, 0); } }
        public int LeadingSpan { get { return (int)(decimal)GetValue("Leading Span"); } set { SetNumber("Leading Span", value, 0); } }
        public int DefaultConversionLine { set { SetNumberDefault("Conversion Line", value, 0); } }
        public int DefaultBaseLine { set { SetNumberDefault("Base Line", value, 0); } }
        public int DefaultLeadingSpan { set { SetNumberDefault("Leading Span", value, 0); } }

        protected override void OnApply()
        {
            Delegate?.OnApplyIchimokuCloudSetting(this);
        }
    }
}
