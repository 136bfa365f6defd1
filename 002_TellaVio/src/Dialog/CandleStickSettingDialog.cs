using System.Drawing;
using System.Drawing.Drawing2D;
using TellaVio.Dialog.CustomControl;

namespace TellaVio.Dialog
{
    /// <summary>
    /// Outline and body of rising and falling candles (or bars); fill type 0 solid, 1 hatched, 2 hollow.
    /// </summary>
    public class CandleStickSettingDialog : SettingDialogBase
    {
        public CandleStickSettingDialogDelegate Delegate { get; set; }

        public CandleStickSettingDialog() : base("Candle Stick Settings")
        {
            AddLine("Rise ");
            AddRow("Rise Fill", new ColorPicker());
            AddRow("Rise Fill Type", new FillTypePicker());
            AddLine("Fall ");
            AddRow("Fall Fill", new ColorPicker());
            AddRow("Fall Fill Type", new FillTypePicker());
        }

        public Color RiseColor { get { return (Color)GetValue("Rise Color"); } set { SetValue("Rise Color", value); } }
        public DashStyle RiseType { get { return (DashStyle)GetValue("Rise Style"); } set { SetValue("Rise Style", value); } }
        public int RiseTickness { get { return (int)GetValue("Rise Width"); } set { SetValue("Rise Width", value); } }
        public Color RiseFill { get { return (Color)GetValue("Rise Fill"); } set { SetValue("Rise Fill", value); } }
        public int RiseFillType { get { return (int)GetValue("Rise Fill Type"); } set { SetValue("Rise Fill Type", value); } }
        public Color FallColor { get { return (Color)GetValue("Fall Color"); } set { SetValue("Fall Color", value); } }
        public DashStyle FallType { get { return (DashStyle)GetValue("Fall Style"); } set { SetValue("Fall Style", value); } }
        public int FallTickness { get { return (int)GetValue("Fall Width"); } set { SetValue("Fall Width", value); } }
        public Color FallFill { get { return (Color)GetValue("Fall Fill"); } set { SetValue("Fall Fill", value); } }
        public int FallFillType { get { return (int)GetValue("Fall Fill Type"); } set { SetValue("Fall Fill Type", value); } }

        public Color DefaultRiseColor { set { SetDefault("Rise Color", value); } }
        public DashStyle DefaultRiseType { set { SetDefault("Rise Style", value); } }
        public int DefaultRiseTickness { set { SetDefault("Rise Width", value); } }
        public Color DefaultRiseFill { set { SetDefault("Rise Fill", value); } }
        public int DefaultRiseFillType { set { SetDefault("Rise Fill Type", value); } }
        public Color DefaultFallColor { set { SetDefault("Fall Color", value); } }
        public DashStyle DefaultFallType { set { SetDefault("Fall Style", value); } }
        public int DefaultFallTickness { set { SetDefault("Fall Width", value); } }
        public Color DefaultFallFill { set { SetDefault("Fall Fill", value); } }
        public int DefaultFallFillType { set { SetDefault("Fall Fill Type", value); } }

        protected override void OnApply()
        {
            Delegate?.OnApplyCandleStickSetting(this);
        }
    }
}
