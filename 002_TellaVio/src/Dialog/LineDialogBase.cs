using System.Drawing;
using System.Drawing.Drawing2D;
using TellaVio.Dialog.CustomControl;

namespace TellaVio.Dialog
{
    /// <summary>
    /// Colour, style, width and fill of one series, shared by the line, bar, moving-average and Ichimoku dialogs.
    /// </summary>
    public abstract class LineDialogBase : SettingDialogBase
    {
        protected LineDialogBase(string title) : base(title)
        {
            AddLine("");
            AddRow("Fill", new ColorPicker());
        }

        public Color Color { get { return (Color)GetValue("Color"); } set { SetValue("Color", value); } }
        public DashStyle Type { get { return (DashStyle)GetValue("Style"); } set { SetValue("Style", value); } }
        public int Tickness { get { return (int)GetValue("Width"); } set { SetValue("Width", value); } }
        public Color Fill { get { return (Color)GetValue("Fill"); } set { SetValue("Fill", value); } }

        public Color DefaultColor { set { SetDefault("Color", value); } }
        public DashStyle DefaultType { set { SetDefault("Style", value); } }
        public int DefaultTickness { set { SetDefault("Width", value); } }
        public Color DefaultFill { set { SetDefault("Fill", value); } }
    }
}
