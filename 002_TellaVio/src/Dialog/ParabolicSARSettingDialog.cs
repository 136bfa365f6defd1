using System.Drawing;
using TellaVio.Dialog.CustomControl;

namespace TellaVio.Dialog
{
    /// <summary>
    /// Parabolic SAR: colours of the up- and down-trend dots, acceleration step and its limit.
    /// </summary>
    public class ParabolicSARSettingDialog : SettingDialogBase
    {
        public ParabolicSARSettingDialogDelegate Delegate { get; set; }

        public ParabolicSARSettingDialog() : base("Parabolic SAR Settings")
        {
            AddRow("Up Trend", new ColorPicker());
            AddRow("Down Trend", new ColorPicker());
            Number("Acceleration", 3);
            Number("Limit", 3);
        }

        public Color UpTrend { get { return (Color)GetValue("Up Trend"); } set { SetValue("Up Trend", value); } }
        public Color DownTrend { get { return (Color)GetValue("Down Trend"); } set { SetValue("Down Trend", value); } }
        public float Acceleration { get { return (float)(decimal)GetValue("Acceleration"); } set { SetValue("Acceleration", value); } }
        public float Limit { get { return (float)(decimal)GetValue("Limit"); } set { SetValue("Limit", value); } }
        public Color DefaultUpTrend { set { SetDefault("Up Trend", value); } }
        public Color DefaultDownTrend { set { SetDefault("Down Trend", value); } }
        public float DefaultAcceleration { set { SetDefault("Acceleration", value); } }
        public float DefaultLimit { set { SetDefault("Limit", value); } }

        protected override void OnApply()
        {
            Delegate?.OnApplyParabolicSARSetting(this);
        }
    }
}
