// Stand-in for UnityEngine.PlayerPrefs: typed keys kept in a JSON file (path from PLAYERPREFS_FILE or UseFile), or in memory only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Every Set writes the whole store to the file at once, whereas Unity writes to disk only on
    /// Save or on quit. A key holds one type, because setting it drops entries of the other types.
    /// </summary>
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            WriteIndented = true,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
        };

        static Store store;
        static string path;

        static Store Data
        {
            get
            {
                if (store == null) UseFile(Environment.GetEnvironmentVariable("PLAYERPREFS_FILE"));
                return store;
            }
        }

        // Host hook: keep the prefs in this file (loaded now; empty if missing); null = in memory only.
        public static void UseFile(string file)
        {
            path = string.IsNullOrEmpty(file) ? null : file;
            store = path != null && File.Exists(path)
                ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path), options) ?? new Store()
                : new Store();
        }

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Data.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Data.floats.TryGetValue(key, out float v) ? v : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Data.strings.TryGetValue(key, out string v) ? v : defaultValue;

        public static void SetInt(string key, int value) { Remove(key); Data.ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Remove(key); Data.floats[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value; Save(); }

        static void Remove(string key)
        {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
        }

        public static void Save()
        {
            if (path != null) File.WriteAllText(path, JsonSerializer.Serialize(Data, options));
        }

        // Host hook: every key as "key=value", sorted by key.
        public static string Dump()
        {
            var lines = Data.ints.Select(p => p.Key + "=" + p.Value.ToString(CultureInfo.InvariantCulture))
                .Concat(Data.floats.Select(p => p.Key + "=" + p.Value.ToString(CultureInfo.InvariantCulture)))
                .Concat(Data.strings.Select(p => p.Key + "=" + p.Value))
                .OrderBy(l => l.Substring(0, l.IndexOf('=')), StringComparer.Ordinal);
            return string.Join(Environment.NewLine, lines);
        }
    }
}
