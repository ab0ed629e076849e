/*
 * Loads and saves a string-to-string settings dictionary as indented XML under BaseGame.DataPath,
 * and links each setting to the debug manager's tunable variables. LoadConfig fills
 * currentSettings, using an empty set when the file is missing. The typed getters register a debug
 * variable for each key on first use and later return the value from debugmanager.SyncVariable.
 * SaveConfig writes whatever currentSettings then holds, including defaults added by the getters.
 */
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using MonoProtoFramework.Debug;
namespace MonoProtoFramework
{
    public class GameVariableManager
    {
        /// <summary>
        /// One serializer for ConfigSettings is shared by every instance, both for writing and for
        /// reading.
        /// </summary>
        static XmlSerializer deserializer = new XmlSerializer(typeof(ConfigSettings));
        public ConfigSettings currentSettings;
        public GameVariableManager()
        {
        }
        public void SaveConfig(string name)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(GetFilePath(name), settings))
            {
                deserializer.Serialize(writer, currentSettings, null);
            }
            BaseGame.AddBanner("Config " + name + " is saved");
        }

        private string GetFilePath(string name)
        {
            // For the name "video", the path is DataPath combined with "video.xml".
            return Path.Combine(BaseGame.DataPath , name + ".xml");
        }

        public void LoadConfig(string name)
        {
            // A missing file is not an error: an empty settings set is used, and the getters fill
            // it with defaults.
            if (!File.Exists(GetFilePath(name)))
            {
                currentSettings = new ConfigSettings();
                return;
            }
            XmlReaderSettings settings = new XmlReaderSettings();
            using (XmlReader reader = XmlReader.Create(GetFilePath(name), settings))
            {
                currentSettings = (ConfigSettings)deserializer.Deserialize(reader);
            }
        }
    }

    public class ConfigSettings
    {
        public ConfigSettings()
        {
            settings = new SerializableDictionary<string, string>();
        }
        public SerializableDictionary<string, string> settings;
        public int GetInt(string key, int existingValue,int min, int max, int interval)
        {
            // Precedence is: a variable already registered with the debug manager, then the stored
            // string, then existingValue. From the second call for a key onward, the result comes
            // from debugmanager.SyncVariable; min, max and interval are used only when the
            // variable is first registered.
            if (BaseGame.debugmanager.HasVariable(key))
            {
                return BaseGame.debugmanager.SyncVariable(key, existingValue);
            }
            else if (settings.ContainsKey(key))
            {
                BaseGame.debugmanager.AddVariable(key, new IntVariable(UtilityFunctions.ParseInt(settings[key]),min,max,interval,key + " {0}"));
                return UtilityFunctions.ParseInt(settings[key]);
            }
            else
            {
                // A missing key is stored with the default as text, so the next SaveConfig writes
                // it out.
                settings.Add(key, existingValue.ToString());
                BaseGame.debugmanager.AddVariable(key, new IntVariable(existingValue, min, max, interval, key + " {0}"));
                return existingValue;
            }
        }

        /// <summary>
        /// Follows the same three-step precedence as GetInt and also passes rounding to the debug
        /// variable.
        /// </summary>
        public double GetDouble(string key, double existingValue, double min, double max, double interval, int rounding)
        {
            if (BaseGame.debugmanager.HasVariable(key))
            {
                return BaseGame.debugmanager.SyncVariable(key, existingValue);
            }
            else if (settings.ContainsKey(key))
            {
                BaseGame.debugmanager.AddVariable(key, new DoubleVariable(UtilityFunctions.ParseDouble(settings[key]), min, max, interval, rounding, key + " {0}"));
                return UtilityFunctions.ParseDouble(settings[key]);
            }
            else
            {
                settings.Add(key, existingValue.ToString());
                BaseGame.debugmanager.AddVariable(key, new DoubleVariable(existingValue, min, max, interval, rounding, key + " {0}"));
                return existingValue;
            }
        }
        /// <summary>
        /// Follows the same precedence for floats; the stored text is read back through
        /// UtilityFunctions.ParseFloat.
        /// </summary>
        public float GetFloat(string key, float existingValue, float min, float max, float interval, int rounding)
        {
            if (BaseGame.debugmanager.HasVariable(key))
            {
                return BaseGame.debugmanager.SyncVariable(key, existingValue);
            }
            else if (settings.ContainsKey(key))
            {
                BaseGame.debugmanager.AddVariable(key, new FloatVariable(UtilityFunctions.ParseFloat(settings[key]), min, max, interval, rounding, key + " {0}"));
                return UtilityFunctions.ParseFloat(settings[key]);
            }
            else
            {
                settings.Add(key, existingValue.ToString());
                BaseGame.debugmanager.AddVariable(key, new FloatVariable(existingValue, min, max, interval, rounding, key + " {0}"));
                return existingValue;
            }
        }
    }
}
