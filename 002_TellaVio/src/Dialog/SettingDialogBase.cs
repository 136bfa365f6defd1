using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using TellaVio.Dialog.CustomControl;

namespace TellaVio.Dialog
{
    /// <summary>
    /// Frame shared by the setting dialogs: a two-column table of labelled inputs above Default, Apply, OK and Cancel.
    /// Inputs are found by their label. Apply hands the current values to the dialog's Delegate (ApplyDisable turns it
    /// off); OK closes with DialogResult.OK and the caller applies; Default puts the Default* values back into the
    /// inputs and is shown once a default has been given.
    /// </summary>
    public abstract class SettingDialogBase : Form
    {
        private TableLayoutPanel table = new TableLayoutPanel();
        private FlowLayoutPanel buttons = new FlowLayoutPanel();
        private Button buttonApply = new Button();
        private Button buttonDefault = new Button();
        private Dictionary<string, Control> inputs = new Dictionary<string, Control>();
        private Dictionary<string, object> defaults = new Dictionary<string, object>();

        protected SettingDialogBase(string title, bool apply = true)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;

            table.ColumnCount = 2;
            table.Padding = new Padding(8);
            buttons.WrapContents = false;
            buttons.Padding = new Padding(8, 0, 8, 8);
            Button buttonOK = new Button();
            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;
            Button buttonCancel = new Button();
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonApply.Text = "Apply";
            buttonApply.Visible = apply;
            buttonApply.Click += (sender, e) => OnApply();
            buttonDefault.Text = "Default";
            buttonDefault.Visible = false;
            buttonDefault.Click += (sender, e) => OnDefault();
            buttons.Controls.AddRange(new Control[] { buttonDefault, buttonApply, buttonOK, buttonCancel });

            Controls.Add(table);
            Controls.Add(buttons);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
        }

        /// <summary>Sizes the window to the rows made so far, the buttons below them on the right.</summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            table.Size = table.GetPreferredSize(Size.Empty);
            buttons.Size = buttons.GetPreferredSize(Size.Empty);
            buttons.Location = new Point(Math.Max(0, table.Width - buttons.Width), table.Height);
            ClientSize = new Size(Math.Max(table.Width, buttons.Width), table.Height + buttons.Height);
        }

        public void ApplyDisable()
        {
            buttonApply.Enabled = false;
        }

        /// <summary>Hands the dialog to its Delegate.</summary>
        protected virtual void OnApply()
        {
        }

        protected virtual void OnDefault()
        {
            foreach (KeyValuePair<string, object> pair in defaults)
            {
                SetValue(pair.Key, pair.Value);
            }
        }

        protected T AddRow<T>(string label, T control) where T : Control
        {
            Label text = new Label();
            text.Text = label;
            text.AutoSize = true;
            text.Anchor = AnchorStyles.Left;
            control.Width = Math.Max(control.Width, 150);
            table.Controls.Add(text);
            table.Controls.Add(control);
            inputs[label] = control;
            return control;
        }

        protected void AddLine(string prefix)
        {
            AddRow(prefix + "Color", new ColorPicker());
            AddRow(prefix + "Style", new LineStylePicker());
            AddRow(prefix + "Width", new LineWidthPicker());
        }

        /// <summary>The number input of that label, made on first use (periods are whole, factors have 3 decimals).</summary>
        protected NumericUpDown Number(string label, int decimals)
        {
            Control control;
            if (!inputs.TryGetValue(label, out control))
            {
                NumericUpDown number = new NumericUpDown();
                number.DecimalPlaces = decimals;
                number.Increment = decimals == 0 ? 1 : 0.01m;
                number.Maximum = 100000;
                control = AddRow(label, number);
            }
            return (NumericUpDown)control;
        }

        protected object GetValue(string label)
        {
            Control control;
            inputs.TryGetValue(label, out control);
            if (control is ColorPicker) return ((ColorPicker)control).SelectedValue;
            if (control is LineStylePicker) return ((LineStylePicker)control).SelectedValue;
            if (control is LineWidthPicker) return ((LineWidthPicker)control).SelectedValue;
            if (control is FillTypePicker) return ((FillTypePicker)control).SelectedValue;
            if (control is NumericUpDown) return ((NumericUpDown)control).Value;
            return 0m;
        }

        protected void SetValue(string label, object value)
        {
            Control control = inputs[label];
            if (control is ColorPicker)
            {
                ColorPicker picker = (ColorPicker)control;
                Color color = (Color)value;
                picker.SelectedValue = color;
                if (picker.SelectedIndex < 0 || picker.SelectedValue != color)
                {
                    // a colour that is not in the named list (e.g. with alpha) gets its own row
                    picker.SelectedIndex = picker.Items.Add(new ColorPicker.ColorInfo(color.Name, color));
                }
            }
            else if (control is LineStylePicker) ((LineStylePicker)control).SelectedValue = (DashStyle)value;
            else if (control is LineWidthPicker) ((LineWidthPicker)control).SelectedValue = (int)value;
            else if (control is FillTypePicker) ((FillTypePicker)control).SelectedValue = (int)value;
            else
            {
                NumericUpDown number = (NumericUpDown)control;
                number.Value = Math.Max(number.Minimum, Math.Min(number.Maximum, Convert.ToDecimal(value)));
            }
        }

        protected void SetDefault(string label, object value)
        {
            defaults[label] = value;
            buttonDefault.Visible = true;
        }

        protected void SetNumber(string label, float value, int decimals)
        {
            Number(label, decimals);
            SetValue(label, value);
        }

        protected void SetNumberDefault(string label, float value, int decimals)
        {
            Number(label, decimals);
            SetDefault(label, value);
        }
    }
}
