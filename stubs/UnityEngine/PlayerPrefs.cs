// Plain stand-in for Unity's engine: PlayerPrefs, kept as JSON in <EngineHost.DataFolder>/PlayerPrefs.json
// ({"int":{..},"float":{..},"string":{..}}), written by Save() and at quit, read on first use after Reset.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Unload drops any value not yet written by Save; Unity's PlayerPrefs has no such call.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;

        static string FilePath => Path.Combine(EngineHost.DataFolder, "PlayerPrefs.json");

        static Dictionary<string, object> Data
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return data;
                using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
                foreach (var section in doc.RootElement.EnumerateObject())
                    foreach (var p in section.Value.EnumerateObject())
                        data[p.Name] = section.Name switch
                        {
                            "int" => p.Value.GetInt32(),
                            "float" => p.Value.GetSingle(),
                            _ => (object)p.Value.GetString()
                        };
                return data;
            }
        }

        internal static void Unload() => data = null;

        public static void SetInt(string key, int value) => Data[key] = value;
        public static void SetFloat(string key, float value) => Data[key] = value;
        public static void SetString(string key, string value) => Data[key] = value ?? "";
        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Data.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);

        public static void Save()
        {
            var sections = new Dictionary<string, SortedDictionary<string, object>>
                { ["int"] = new(), ["float"] = new(), ["string"] = new() };
            foreach (var pair in Data)
                sections[pair.Value is int ? "int" : pair.Value is float ? "float" : "string"][pair.Key] = pair.Value;
            Directory.CreateDirectory(EngineHost.DataFolder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(sections, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
