using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace TellaVio.Dialog
{
    /// <summary>
    /// Picks the series ({name, key}) a drawing is laid on.
    /// </summary>
    public class DrawingSelectObjectDialog : SettingDialogBase
    {
        public class ObjectItem
        {
            public string Name { get; set; }
            public string Key { get; set; }

            public override string ToString()
            {
                return Name;
            }
        }

        private ListBox list = new ListBox();

        public DrawingSelectObjectDialog() : base("Select Object", false)
        {
            list.DoubleClick += (sender, e) => DialogResult = DialogResult.OK;
            AddRow("Object", list);
        }

        public void SetObjects(JArray objects)
        {
            list.Items.Clear();
            foreach (JToken item in objects)
            {
                list.Items.Add(new ObjectItem() { Name = (string)item["name"], Key = (string)item["key"] });
            }
            if (list.Items.Count > 0)
            {
                list.SelectedIndex = 0;
            }
        }

        public ObjectItem SelectedItem
        {
            get
            {
                return (ObjectItem)list.SelectedItem;
            }
        }
    }
}
