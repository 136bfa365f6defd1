/*
 * The session's stores below the master data: Preferences keeps the user's settings (MainForm reads
 * them under this name) in a JSON file under the data folder; DataContext adds the quiet mode and
 * the request factory, and leaves to the session the values only it knows (the server list, the
 * session code and the account defaults).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using App.Sockets;
using App.Strings;

namespace App.Controls2
{
    public class Preferences : AppContext
    {
        /// <summary>
        /// MainForm marks the title when the session logs in through the new login server.
        /// </summary>
        public static bool UseNewLoginServer = false;

        private Dictionary<string, object> values = new Dictionary<string, object>();

        public Preferences()
        {
            LoadValues();
        }

        /// <summary>
        /// The file the preferences are kept in, under the data folder.
        /// </summary>
        private string GetValuesPath()
        {
            return Path.Combine(StringTable.StringAt627(), "preferences.json");
        }

        /// <summary>
        /// Reads the preferences back from their file; a missing or broken file leaves them empty.
        /// </summary>
        protected void LoadValues()
        {
            lock (values)
            {
                values.Clear();
                try
                {
                    JObject saved = JObject.Parse(File.ReadAllText(GetValuesPath()));
                    foreach (KeyValuePair<string, JToken> kv in saved)
                    {
                        values[kv.Key] = kv.Value is JValue ? ((JValue)kv.Value).Value : kv.Value;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public object GetValue(string key)
        {
            lock (values)
            {
                object value;
                return values.TryGetValue(key, out value) ? value : null;
            }
        }

        public void SetValue(string key, object value)
        {
            lock (values)
            {
                values[key] = value;
                SaveValues();
            }
        }

        public void RemoveValue(string key)
        {
            lock (values)
            {
                values.Remove(key);
                SaveValues();
            }
        }

        private void SaveValues()
        {
            string folder = StringTable.StringAt627();
            if (folder.Length > 0 && !Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(GetValuesPath(), JObject.FromObject(values).ToString(Formatting.None));
        }
    }

    public abstract class DataContext : Preferences
    {
        /// <summary>
        /// Quiet mode: the session reaches its servers on the one fixed port (see BuildJoinedCodes).
        /// </summary>
        public static bool quietMode = false;

        /// <summary>
        /// The locale every request carries in its head: the machine's culture name, set by the session.
        /// </summary>
        public string locale;

        /// <summary>
        /// Reloads the preferences from their file.
        /// </summary>
        public virtual void __n537257adfe56263f50e0da3d()
        {
            LoadValues();
        }

        /// <summary>
        /// A new request addressed to the session's servers, its body encrypted with the session key or not.
        /// </summary>
        public TransactionArgs jv(bool encrypted)
        {
            TransactionArgs message = new TransactionArgs();
            message.SetAddress(BuildJoinedCodes());
            message.SetEncrypted(encrypted);
            return message;
        }

        public abstract string BuildJoinedCodes();

        public abstract byte GetSessionCode();

        public abstract string GetDefaultAccountCode();

        public abstract string GetDefaultSettingsKey();

        public abstract void OnValueChanged(SocketClient client, string value);

        // The head's other values (the session overrides the first when started from the launcher):
        // nothing in the program tells what they are, their text would be hidden, so they stay blank.
        public virtual string GetStartupPage()
        {
            return StringTable.GetString3();
        }

        public string jw()
        {
            return StringTable.GetString3();
        }

        public string __n2c40b6fe0743c77103277e46()
        {
            return StringTable.GetString3();
        }

        public string GetVersion()
        {
            return Application.ProductVersion;
        }
    }
}
