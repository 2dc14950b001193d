// Stand-in for Unity's data and platform services: PlayerPrefs (a file), JsonUtility, Application, SystemInfo.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Only a few of Unity's platforms are defined in this stub.
    /// </summary>
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        // GAME_PLATFORM names a RuntimePlatform; the default is a desktop Linux player.
        public static RuntimePlatform platform =>
            Enum.TryParse(Environment.GetEnvironmentVariable("GAME_PLATFORM"), true, out RuntimePlatform p) ? p : RuntimePlatform.LinuxPlayer;
        // GAME_NETWORK names a NetworkReachability (e.g. NotReachable); the default is a local network.
        public static NetworkReachability internetReachability =>
            Enum.TryParse(Environment.GetEnvironmentVariable("GAME_NETWORK"), true, out NetworkReachability r) ? r : NetworkReachability.ReachableViaLocalAreaNetwork;
        // The last URL opened, for tests.
        public static string lastOpenedURL { get; private set; }
        /// <summary>
        /// Only records and prints the URL in this stub, unlike Unity, which hands it to the system
        /// to open, such as in a browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            lastOpenedURL = url;
            Console.WriteLine("OpenURL: " + url);
        }
    }

    public static class SystemInfo
    {
        static string cachedFileAndId;
        // GAME_DEVICE_ID, else an id made once and kept in the prefs folder.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("GAME_DEVICE_ID");
                if (!string.IsNullOrEmpty(env)) return env;
                string file = Path.Combine(PlayerPrefs.Folder, "device-id");
                if (cachedFileAndId != null && cachedFileAndId.StartsWith(file + "|")) return cachedFileAndId.Substring(file.Length + 1);
                string id = File.Exists(file) ? File.ReadAllText(file).Trim() : "";
                if (id.Length == 0)
                {
                    id = Guid.NewGuid().ToString("N");
                    Directory.CreateDirectory(PlayerPrefs.Folder);
                    File.WriteAllText(file, id);
                }
                cachedFileAndId = file + "|" + id;
                return id;
            }
        }
    }

    // Kept in GAME_PREFS_DIR/prefs.json, written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string loadedFrom;

        internal static string Folder
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_PREFS_DIR");
                return string.IsNullOrEmpty(dir) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".boardgame", "prefs") : dir;
            }
        }
        static string FilePath => Path.Combine(Folder, "prefs.json");

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                string path = FilePath;
                if (values == null || loadedFrom != path)
                {
                    loadedFrom = path;
                    values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)) : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, (double)value);
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? (float)v.GetDouble() : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void Save()
        {
            Directory.CreateDirectory(Folder);
            string tmp = FilePath + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(Values));
            File.Move(tmp, FilePath, true);
        }
    }

    // Fills public and [SerializeField] fields as Unity's serializer does: nested [Serializable] classes,
    // lists and arrays; unknown keys are ignored, missing keys keep their defaults.
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            using var doc = JsonDocument.Parse(json);
            if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
            object obj = Activator.CreateInstance(typeof(T), true);
            Fill(obj, doc.RootElement);
            return (T)obj;
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly)
                        yield return f;
        }

        static void Fill(object obj, JsonElement e)
        {
            foreach (var f in Fields(obj.GetType()))
                if (e.TryGetProperty(f.Name, out var v) && TryRead(v, f.FieldType, out object value)) f.SetValue(obj, value);
        }

        static bool TryRead(JsonElement v, Type t, out object value)
        {
            value = null;
            if (v.ValueKind == JsonValueKind.Null || typeof(Object).IsAssignableFrom(t)) return false;
            var inv = CultureInfo.InvariantCulture;
            if (t == typeof(string)) { value = v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText(); return true; }
            if (t == typeof(bool)) { if (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) value = v.GetBoolean(); return value != null; }
            if (t.IsEnum)
            {
                if (v.ValueKind == JsonValueKind.Number && v.TryGetInt64(out long n)) value = Enum.ToObject(t, n);
                else if (v.ValueKind == JsonValueKind.String && Enum.TryParse(t, v.GetString(), out object ev)) value = ev;
                return value != null;
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                string s = v.ValueKind == JsonValueKind.Number ? v.GetRawText() : v.ValueKind == JsonValueKind.String ? v.GetString() : null;
                if (s == null || !double.TryParse(s, NumberStyles.Float, inv, out double d)) return false;
                try { value = t == typeof(float) || t == typeof(double) || t == typeof(decimal) ? Convert.ChangeType(d, t, inv) : Convert.ChangeType(Math.Truncate(d), t, inv); }
                catch (OverflowException) { return false; }
                return true;
            }
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (v.ValueKind != JsonValueKind.Array) return false;
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                foreach (var item in v.EnumerateArray())
                    list.Add(TryRead(item, et, out object iv) ? iv : et.IsValueType ? Activator.CreateInstance(et) : null);
                if (t.IsArray) { var a = Array.CreateInstance(et, list.Count); list.CopyTo(a, 0); value = a; } else value = list;
                return true;
            }
            if (v.ValueKind == JsonValueKind.Object && (t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false)))
            {
                value = Activator.CreateInstance(t, true);
                Fill(value, v);
                return true;
            }
            return false;
        }
    }
}
