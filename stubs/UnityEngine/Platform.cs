// Stand-in for Unity's platform services (UnityEngine): input set by the host, time driven by the
// host's frames, the application, logging, PlayerPrefs in a file, Resources read from WAV files
// beside the program, and audio that prints what it plays.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's input, time, application, logging, saved settings, resources and audio,
    /// using state the host sets each frame; Input.EndFrame must run after a frame's scripts,
    /// because the Down and Up queries compare the current buttons and keys with the copy it makes.
    /// </summary>
    public enum KeyCode { None = 0, Escape = 27 }
    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
    public enum SystemLanguage { English, French, German, Italian, Russian, Spanish, Ukrainian, Unknown }

    public class Gyroscope
    {
        public Quaternion attitude { get; internal set; } = Quaternion.identity;
    }

    public static class Input
    {
        internal static Vector3 mouse;
        internal static readonly bool[] buttons = new bool[3], previous = new bool[3];
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), previousKeys = new HashSet<KeyCode>();

        public static Vector3 mousePosition => mouse;
        public static Vector3 acceleration { get; internal set; }
        public static Gyroscope gyro { get; } = new Gyroscope();
        public static DeviceOrientation deviceOrientation { get; internal set; }

        public static bool GetMouseButton(int button) => buttons[button];
        public static bool GetMouseButtonDown(int button) => buttons[button] && !previous[button];
        public static bool GetMouseButtonUp(int button) => !buttons[button] && previous[button];
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !previousKeys.Contains(key);

        internal static void EndFrame()
        {
            Array.Copy(buttons, previous, buttons.Length);
            previousKeys.Clear();
            previousKeys.UnionWith(keys);
        }
    }

    public static class Time
    {
        public static float time => (float)(Runtime.inFixedStep ? Runtime.fixedTime : Runtime.time);
        public static float deltaTime => Runtime.inFixedStep ? Runtime.fixedDeltaTime : Runtime.deltaTime;
        public static float fixedDeltaTime => Runtime.fixedDeltaTime;
        public static int frameCount => Runtime.frame;
        public static float realtimeSinceStartup => (float)Runtime.realTime;
        /// <summary>
        /// Nothing here reads timeScale, so setting it leaves time and deltaTime unchanged, unlike
        /// Unity, where scaled time follows it.
        /// </summary>
        public static float timeScale = 1;
    }

    public static class Application
    {
        static string dataPath;

        public static string persistentDataPath
        {
            get => dataPath ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "candy-machine");
            internal set { dataPath = value; PlayerPrefs.Unload(); }
        }

        public static SystemLanguage systemLanguage =>
            Enum.TryParse<SystemLanguage>(new CultureInfo(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName).EnglishName, out var l) ? l : SystemLanguage.Unknown;

        /// <summary>
        /// This only sets a flag on the host, unlike Unity, where Quit closes a built player.
        /// </summary>
        public static void Quit() => Host.QuitRequested = true;

        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
        public static void LoadLevel(int index) => SceneManagement.SceneManager.LoadScene(index);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception e)
        {
            Runtime.errors.Add(e);
            Console.WriteLine(e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault(l => !l.Contains(" System.") && !l.Contains(" UnityEngine."))?.Trim());
        }
    }

    /// <summary>Saved settings, kept in a file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, int> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, int>();
                if (System.IO.File.Exists(File))
                    foreach (var line in System.IO.File.ReadAllLines(File))
                    {
                        int eq = line.LastIndexOf('=');
                        if (eq > 0 && int.TryParse(line.Substring(eq + 1), out var v)) values[line.Substring(0, eq)] = v;
                    }
                return values;
            }
        }

        internal static void Unload() => values = null;

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void DeleteAll() => Values.Clear();

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllLines(File, Values.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>The asset at a path under Resources, without its extension; null when there is none.</summary>
        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out var asset)) return asset;
            // Only WAV files are found, each as an AudioClip read from its header alone, unlike
            // Unity, which loads any asset type from Resources.
            var file = Path.Combine(Root, path + ".wav");
            return System.IO.File.Exists(file) ? loaded[path] = AudioClip.FromWav(file) : null;
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder)) return new T[0];
            return Directory.GetFiles(folder, "*.wav").OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f)))).Where(a => a != null).ToArray();
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }

        /// <summary>Reads a PCM WAV file's header: the clip's length is its data size over its byte rate.</summary>
        internal static AudioClip FromWav(string file)
        {
            var clip = new AudioClip { name = Path.GetFileNameWithoutExtension(file) };
            using var r = new BinaryReader(System.IO.File.OpenRead(file));
            if (new string(r.ReadChars(4)) != "RIFF") throw new InvalidDataException(file + " is not a WAV file");
            r.ReadInt32();
            r.ReadChars(4);
            int byteRate = 0;
            while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
            {
                var id = new string(r.ReadChars(4));
                int size = r.ReadInt32();
                long next = r.BaseStream.Position + size + (size & 1);
                if (id == "fmt ")
                {
                    r.ReadInt16();
                    clip.channels = r.ReadInt16();
                    clip.frequency = r.ReadInt32();
                    byteRate = r.ReadInt32();
                }
                else if (id == "data" && byteRate > 0) clip.length = (float)size / byteRate;
                r.BaseStream.Position = next;
            }
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        bool playing;
        double startedAt;

        public bool isPlaying => playing && clip && (loop || Runtime.time < startedAt + clip.length);

        public void Play()
        {
            if (!clip) return;
            playing = true;
            startedAt = Runtime.time;
            // Volume is ignored and no sound is made: the host is only told the clip's name,
            // unlike Unity, which plays the clip.
            Host.OnSoundPlayed(clip.name + (loop ? " (loop)" : ""));
        }

        public void Stop() => playing = false;
    }
}
