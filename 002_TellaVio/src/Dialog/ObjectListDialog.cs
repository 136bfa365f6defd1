using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace TellaVio.Dialog
{
    /// <summary>
    /// Shows or hides the series of a pane: one check box per {name, show} item.
    /// </summary>
    public class ObjectListDialog : SettingDialogBase
    {
        private JArray data;
        private CheckedListBox list = new CheckedListBox();

        public ObjectListDialogDelegate Delegate { get; set; }

        public ObjectListDialog(JArray data) : base("Objects")
        {
            this.data = data;
            list.CheckOnClick = true;
            list.Height = 300;
            foreach (JToken item in data)
            {
                list.Items.Add((string)item["name"], (bool)item["show"]);
            }
            AddRow("Show", list);
        }

        /// <summary>The items given, each with show as now checked.</summary>
        public JArray getData()
        {
            JArray result = new JArray();
            for (int i = 0; i < data.Count; i++)
            {
                JObject item = (JObject)data[i].DeepClone();
                item["show"] = list.GetItemChecked(i);
                result.Add(item);
            }
            return result;
        }

        protected override void OnApply()
        {
            Delegate?.OnApplyConfigData(getData());
        }
    }
}
