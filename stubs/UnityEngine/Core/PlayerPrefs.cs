// Stand-in for Unity's UnityEngine.PlayerPrefs: ints and strings kept in a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, object> Values => values ??= Read();

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            // Every change is written to the file at once, where Unity keeps changes in memory
            // until Save is called or the application quits.
            Save();
        }

        // Each key is written as {"int": 1} or {"string": "x"}; the file is replaced whole.
        public static void Save()
        {
            string path = FilePath, temp = path + ".tmp";
            using (FileStream stream = File.Create(temp))
            using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (var pair in Values)
                {
                    w.WriteStartObject(pair.Key);
                    if (pair.Value is int i) w.WriteNumber("int", i);
                    else w.WriteString("string", (string)pair.Value);
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
            File.Move(temp, path, true);
        }

        private static Dictionary<string, object> Read()
        {
            Dictionary<string, object> read = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return read;
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath));
            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                foreach (JsonProperty v in p.Value.EnumerateObject())
                    read[p.Name] = v.Name == "int" ? v.Value.GetInt32() : (object)v.Value.GetString();
            return read;
        }

        internal static void Reload() => values = null;
    }
}
