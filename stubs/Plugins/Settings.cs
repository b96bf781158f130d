// Stand-in for Xam.Plugins.Settings (Plugin.Settings): key/values kept in settings.json in the
// phone's storage folder, so they survive a restart.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// This stub's interface has only these two members, while the plugin's ISettings also offers
    /// removing a key, among other members.
    /// </summary>
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue);
        bool AddOrUpdateValue<T>(string key, T value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }

    sealed class FileSettings : ISettings
    {
        static readonly object gate = new object();

        static string FilePath => Path.Combine(PCLStorage.FileSystem.Current.LocalStorage.Path, "settings.json");

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            lock (gate)
            {
                return Load(FilePath).TryGetValue(key, out JToken token) ? token.ToObject<T>() : defaultValue;
            }
        }

        // True when the value was added or changed.
        public bool AddOrUpdateValue<T>(string key, T value)
        {
            lock (gate)
            {
                string path = FilePath;
                JObject values = Load(path);
                JToken token = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                if (values.TryGetValue(key, out JToken old) && JToken.DeepEquals(old, token))
                {
                    return false;
                }
                values[key] = token;
                File.WriteAllText(path, values.ToString(Formatting.Indented));
                return true;
            }
        }

        static JObject Load(string path) =>
            File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
    }
}
