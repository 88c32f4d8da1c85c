// Stand-ins for Unity's assets and platform services: Texture2D (PNG written with StbImageWriteSharp),
// Sprite, TextAsset and Resources (files under Resources/ beside the program), PlayerPrefs (kept in a file
// in persistentDataPath), Application (the PERSISTENT_DATA_PATH and LANG settings), Screen, Input, Debug,
// Random and AudioSource (which plays nothing).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        readonly byte[] pixels;

        // Blank.
        public Texture2D(int width, int height) : this(width, height, new byte[width * height * 4])
        {
        }

        internal Texture2D(int width, int height, byte[] pixels)
        {
            this.width = width;
            this.height = height;
            this.pixels = pixels;
        }

        public int width { get; }
        public int height { get; }

        public byte[] EncodeToPNG()
        {
            using var stream = new MemoryStream();
            new ImageWriter().WritePng(pixels, width, height, ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// Rect and pivot are ignored in this stub, unlike Unity, where they pick the region of the
        /// texture and the sprite's pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            // Only a .txt file loads here, always as a TextAsset.
            return File.Exists(file) ? new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) } : null;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string file => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Values => values ??= File.Exists(file)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
            : new Dictionary<string, string>();

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key) => int.TryParse(GetString(key), out int value) ? value : 0;
        public static string GetString(string key) => Values.TryGetValue(key, out string value) ? value : "";
        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            // Every change is written to the file at once; Unity writes preferences on
            // PlayerPrefs.Save or when the application quits.
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(file, JsonSerializer.Serialize(values));
        }
    }

    public enum SystemLanguage
    {
        English,
        Spanish,
        Turkish,
        Unknown
    }

    public static class Application
    {
        public static string persistentDataPath => Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ??
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WordGame");

        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                return lang.StartsWith("en") ? SystemLanguage.English :
                    lang.StartsWith("tr") ? SystemLanguage.Turkish :
                    lang.StartsWith("es") ? SystemLanguage.Spanish : SystemLanguage.Unknown;
            }
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int sleepTimeout;
    }

    public class Gyroscope
    {
        public bool enabled;
    }

    public static class Input
    {
        public static Gyroscope gyro { get; } = new Gyroscope();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        // The max is excluded.
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public class AudioSource : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Only a flag is set here: isPlaying stays true until Stop, unlike Unity, where it turns
        /// false when the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}
