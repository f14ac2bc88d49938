// Stands in for UnityEngine.PlayerPrefs: small settings kept in playerprefs.json in the data folder
// (Application.persistentDataPath), written on every change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Values load from the JSON file on first use, after Unload or when persistentDataPath
    /// changes; each set rewrites the whole file, and reads convert stored values with
    /// Convert.ChangeType.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;
        private static string _path;
        private static readonly object Lock = new object();

        private static Dictionary<string, object> Values
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, "playerprefs.json");
                if (_values != null && path == _path) return _values;
                _path = path;
                _values = File.Exists(path)
                    ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) ?? new Dictionary<string, object>()
                    : new Dictionary<string, object>();
                return _values;
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (Lock)
                return Values.TryGetValue(key, out var v) && v != null ? (T)System.Convert.ChangeType(v, typeof(T)) : defaultValue;
        }

        private static void Set(string key, object value)
        {
            lock (Lock)
            {
                Values[key] = value;
                Save();
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);

        public static void Save()
        {
            lock (Lock) File.WriteAllText(_path ?? Path.Combine(Application.persistentDataPath, "playerprefs.json"), JsonConvert.SerializeObject(Values));
        }

        internal static void Unload()
        {
            lock (Lock) _values = null;
        }
    }
}
