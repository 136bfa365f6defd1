using System.Drawing;
using TellaVio.Dialog.CustomControl;

namespace TellaVio.Dialog
{
    /// <summary>
    /// Colours of the for-sale (volume by price) bars: normal, the current price's and the largest.
    /// </summary>
    public class ForSaleSettingDialog : SettingDialogBase
    {
        public ForSaleSettingDialogDelegate Delegate { get; set; }

        public ForSaleSettingDialog() : base("For Sale Settings")
        {
            AddRow("Normal", new ColorPicker());
            AddRow("Current", new ColorPicker());
            AddRow("Max", new ColorPicker());
        }

        public Color Normal { get { return (Color)GetValue("Normal"); } set { SetValue("Normal", value); } }
        public Color Current { get { return (Color)GetValue("Current"); } set { SetValue("Current", value); } }
        public Color Max { get { return (Color)GetValue("Max"); } set { SetValue("Max", value); } }
        public Color DefaultNormal { set { SetDefault("Normal", value); } }
        public Color DefaultCurrent { set { SetDefault("Current", value); } }
        public Color DefaultMax { set { SetDefault("Max", value); } }

        protected override void OnApply()
        {
            Delegate?.OnApplyForSaleSetting(this);
        }
    }
}
