namespace TellaVio.Dialog
{
    /// <summary>
    /// A moving-average line: its period, and for the bands the multiplier, for Net the duration and length.
    /// </summary>
    public class MovingAverageSettingDialog : LineDialogBase
    {
        public MovingAverageSettingDialogDelegate Delegate { get; set; }

        public MovingAverageSettingDialog() : base("Moving Average Settings")
        {
        }

        public int MovingAverage { get { return (int)(decimal)GetValue("Period"); } set { SetNumber("Period", value, 0); } }
        public float Multiply { get { return (float)(decimal)GetValue("Multiply"); } set { SetNumber("Multiply", value, 3); } }
        public int Duration { get { return (int)(decimal)GetValue("Duration"); } set { SetNumber("Duration", value, 0); } }
        public int Length { get { return (int)(decimal)GetValue("Length"); } set { SetNumber("Length", value, 0); } }
        public int DefaultMovingAverage { set { SetNumberDefault("Period", value, 0); } }
        public float DefaultMultiply { set { SetNumberDefault("Multiply", value, 3); } }
        public int DefaultDuration { set { SetNumberDefault("Duration", value, 0); } }
        public int DefaultLength { set { SetNumberDefault("Length", value, 0); } }

        protected override void OnApply()
        {
            Delegate?.OnApplyMovingAverageSetting(this);
        }
    }
}
