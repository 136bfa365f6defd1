using System.Windows.Forms;

namespace TellaVio.Dialog
{
    /// <summary>
    /// Picks a pane class of TellaVio.Component and the indicator it is to show.
    /// </summary>
    public class IndicatorSelectDialog : SettingDialogBase
    {
        public class IndicatorItem
        {
            public string ClassName { get; set; }
            public string IndicatorName { get; set; }

            public override string ToString()
            {
                return ClassName == IndicatorName ? ClassName : ClassName + " - " + IndicatorName;
            }
        }

        private static readonly string[] indicators =
        {
            "Main/CloseLine", "Main/Bar", "Main/Flow", "Main/Net", "Main/SMA", "Main/EMA", "Main/WMA", "Main/BB",
            "Main/ENV", "Main/PSAR", "Main/IC", "Main/ForSale", "Volume/Main", "Volume/SMA", "TradingValue/Main",
            "TradingValue/SMA", "MACD/Main", "MACD/Histogram", "RSI", "CCI", "ADX", "Aroon", "OBV", "ROC", "SROC",
            "TRIX", "ForceIndex", "AccumulationDistribution", "StochasticFast", "StochasticSlow", "Disparity",
            "DisparityEMA", "DisparityMovingAvg", "BandWidthIndicator", "VolumeRatio",
        };

        private ListBox list = new ListBox();

        public IndicatorSelectDialog() : base("Add Indicator", false)
        {
            list.Height = 300;
            foreach (string indicator in indicators)
            {
                string[] names = indicator.Split('/');
                list.Items.Add(new IndicatorItem() { ClassName = names[0], IndicatorName = names[names.Length - 1] });
            }
            list.DoubleClick += (sender, e) => DialogResult = DialogResult.OK;
            AddRow("Indicator", list);
        }

        public IndicatorItem SelectedItem
        {
            get
            {
                return (IndicatorItem)list.SelectedItem;
            }
        }
    }
}
