// Stand-in for Firebase Remote Config for Unity (namespace Firebase.RemoteConfig): the static
// GetValue(key).StringValue that src reads, answered from a settings file,
// stubs/Firebase/remote_config.json, or the file named by the GAME_REMOTE_CONFIG variable.
using System;
using System.IO;
using System.Text.Json;

namespace Firebase.RemoteConfig
{
    public static class FirebaseRemoteConfig
    {
        /// <summary>The settings file: $GAME_REMOTE_CONFIG if set, else the one shipped in stubs/Firebase.</summary>
        public static string SettingsFile
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("GAME_REMOTE_CONFIG");
                return string.IsNullOrEmpty(path)
                    ? Path.Combine(AppContext.BaseDirectory, "stubs", "Firebase", "remote_config.json")
                    : path;
            }
        }

        /// <summary>The key's value in the settings file (read at each call); "" for a key it lacks.</summary>
        public static ConfigValue GetValue(string key)
        {
            using (var doc = JsonDocument.Parse(File.ReadAllText(SettingsFile)))
            {
                if (!doc.RootElement.TryGetProperty(key, out var value))
                    return new ConfigValue(string.Empty);
                return new ConfigValue(value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText());
            }
        }
    }

    public struct ConfigValue
    {
        internal ConfigValue(string value) { StringValue = value; }

        public string StringValue { get; }
    }
}
