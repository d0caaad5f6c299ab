// Stands in for Xam.Plugins.Settings (Plugin.Settings): values by key, kept in a JSON file (IXVALIA_SETTINGS or local app data).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue);
        bool AddOrUpdateValue<T>(string key, T value);
    }
}

namespace Plugin.Settings
{
    public class SettingsImplementation : ISettings
    {
        readonly string path;
        readonly Dictionary<string, string> values;

        public SettingsImplementation()
        {
            path = Environment.GetEnvironmentVariable("IXVALIA_SETTINGS");
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IxvaLia", "settings.json");
            values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
        }

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            lock (values)
                return values.TryGetValue(key, out var s) ? (T)Convert.ChangeType(s, typeof(T), CultureInfo.InvariantCulture) : defaultValue;
        }

        public bool AddOrUpdateValue<T>(string key, T value)
        {
            lock (values)
            {
                values[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                File.WriteAllText(path, JsonSerializer.Serialize(values));
            }
            return true;
        }
    }

    public static class CrossSettings
    {
        static ISettings current;

        /// <summary>Created on first use; a host or test may set a new one (e.g. to reload the file as after a restart).</summary>
        public static ISettings Current
        {
            get { return current ?? (current = new SettingsImplementation()); }
            set { current = value; }
        }
    }
}
