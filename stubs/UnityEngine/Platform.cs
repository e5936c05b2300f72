// Stand-in for the Unity engine: PlayerPrefs (a JSON file), Debug, Input, Cursor, SystemInfo and JsonUtility.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        N = 110
    }

    public enum CursorMode
    {
        Auto
    }

    /// <summary>
    /// Kept in the JSON file named by UNITY_PLAYERPREFS_FILE (else ~/.config/unity-standin/playerprefs.json),
    /// written on every change and read again when that setting names another file.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private static string loadedPath;

        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);

        public static void SetString(string key, string value) => Set(key, value ?? string.Empty);
        public static void SetInt(string key, int value) => Set(key, value);

        public static bool HasKey(string key)
        {
            Load();
            return values.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            Load();
            values.Clear();
            Write();
        }

        public static void Save()
        {
            Load();
            Write();
        }

        private static T Get<T>(string key, T defaultValue)
        {
            Load();
            return values.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;
        }

        private static void Set(string key, object value)
        {
            Load();
            values[key] = value;
            Write();
        }

        private static string FilePath()
        {
            string path = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_FILE");
            return string.IsNullOrEmpty(path)
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity-standin", "playerprefs.json")
                : path;
        }

        private static void Load()
        {
            string path = FilePath();
            if (path == loadedPath)
            {
                return;
            }

            loadedPath = path;
            values.Clear();
            try
            {
                using var document = JsonDocument.Parse(File.ReadAllText(path));
                foreach (var section in document.RootElement.EnumerateObject())
                {
                    foreach (var entry in section.Value.EnumerateObject())
                    {
                        values[entry.Name] = section.Name switch
                        {
                            "ints" => entry.Value.GetInt32(),
                            _ => entry.Value.GetString()
                        };
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is JsonException || e is InvalidOperationException || e is FormatException)
            {
            }
        }

        private static void Write()
        {
            var sections = new Dictionary<string, Dictionary<string, object>>
            {
                ["ints"] = new Dictionary<string, object>(),
                ["strings"] = new Dictionary<string, object>()
            };
            foreach (var pair in values)
            {
                string section = pair.Value is int ? "ints" : "strings";
                sections[section][pair.Key] = pair.Value;
            }

            string directory = Path.GetDirectoryName(Path.GetFullPath(loadedPath));
            Directory.CreateDirectory(directory);
            File.WriteAllText(loadedPath, JsonSerializer.Serialize(sections));
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Messages go to standard error, with an "Error: " or "Exception: " prefix on the last
        /// two, not to Unity's Console window and player log.
        /// </summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

        /// <summary>The setter is stand-in only: the host moves the mouse.</summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);

        /// <summary>Stand-in only: the key reads as pressed this frame.</summary>
        public static void SetKeyDown(KeyCode key) => keysDown.Add(key);

        /// <summary>Stand-in only: the key reads as released this frame.</summary>
        public static void SetKeyUp(KeyCode key) => keysUp.Add(key);

        internal static void EndFrame()
        {
            keysDown.Clear();
            keysUp.Clear();
        }
    }

    public static class Cursor
    {
        /// <summary>Stand-in only: the texture last passed to SetCursor.</summary>
        public static Texture2D current { get; private set; }

        /// <summary>
        /// Only records the texture: the hotspot and cursor mode are ignored and nothing changes on
        /// screen, whereas Unity replaces the mouse cursor image.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            current = texture;
        }
    }

    public static class SystemInfo
    {
        private static string uniqueIdentifier;

        public static string deviceUniqueIdentifier => uniqueIdentifier ??= ComputeIdentifier();

        private static string ComputeIdentifier()
        {
            string source = null;
            try
            {
                source = File.ReadAllText("/etc/machine-id");
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
            }

            if (string.IsNullOrWhiteSpace(source))
            {
                source = Environment.MachineName;
            }

            return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(source))).ToLowerInvariant();
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// System.Text.Json with fields included fills public fields and public properties but not
        /// private [SerializeField] fields; Unity's JsonUtility fills public and [SerializeField]
        /// fields and ignores properties.
        /// </summary>
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);
    }
}
