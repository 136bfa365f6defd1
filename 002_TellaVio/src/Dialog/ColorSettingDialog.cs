using System.Drawing;
using TellaVio.Dialog.CustomControl;

namespace TellaVio.Dialog
{
    /// <summary>
    /// The chart's colours: background, normal text, and the data window's background and text.
    /// </summary>
    public class ColorSettingDialog : SettingDialogBase
    {
        public ColorSettingDialogDelegate Delegate { get; set; }

        public ColorSettingDialog() : base("Color Settings")
        {
            AddRow("Background", new ColorPicker());
            AddRow("Text", new ColorPicker());
            AddRow("Data Background", new ColorPicker());
            AddRow("Data Text", new ColorPicker());
        }

        public Color Background { get { return (Color)GetValue("Background"); } set { SetValue("Background", value); } }
        public Color DefaultText { get { return (Color)GetValue("Text"); } set { SetValue("Text", value); } }
        public Color DataBackground { get { return (Color)GetValue("Data Background"); } set { SetValue("Data Background", value); } }
        public Color DataText { get { return (Color)GetValue("Data Text"); } set { SetValue("Data Text", value); } }

        protected override void OnApply()
        {
            Delegate?.OnApplyColorSetting(this);
        }
    }
}
