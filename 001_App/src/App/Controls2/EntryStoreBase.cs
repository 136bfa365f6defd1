/*
 * The session's base above the master data: it owns the session's socket and the theme, i.e. the
 * named colours the views and the bars resolve (a theme is res/theme/<name>.json, {"name": "#RRGGBB"}).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Newtonsoft.Json.Linq;
using App.Sockets;

namespace App.Controls2
{
    public abstract class EntryStoreBase : MappingStore
    {
        private SocketClient socket = new SocketClient();

        public SocketClient GetSocket()
        {
            return socket;
        }

        /// <summary>
        /// Loads the named colours of the theme; a theme without a file keeps the current ones.
        /// </summary>
        public void ApplyTheme(string name)
        {
            try
            {
                JObject theme = JObject.Parse(File.ReadAllText(getResourcePath("theme", name + ".json")));
                resources.Clear();
                foreach (KeyValuePair<string, JToken> kv in theme)
                {
                    resources[kv.Key] = (string)kv.Value;
                }
            }
            catch (Exception)
            {
            }
        }

        public void SetResource(string name, string value)
        {
            resources[name] = value;
        }

        /// <summary>
        /// A colour by its name in the theme, or as the views give it ("@name", "#RRGGBB", a colour name).
        /// </summary>
        public override Color GetColor(string value)
        {
            string found;
            return base.GetColor(value != null && resources.TryGetValue(value, out found) ? found : value);
        }
    }
}
