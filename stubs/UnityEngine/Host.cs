// Not Unity's API: the host surface of the engine stand-in. It does what the Unity player does for
// a game and no more: runs frames (fixed step 0.02 s), sets input, registers the builders that make
// each scene, marks prefabs (templates that get no messages), sets the data folder, fills the
// animation-event tables that the missing animation clips would hold, and reports what was heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>Raised after a scene has been built and its objects woken.</summary>
        public static event Action<string> SceneLoaded;

        /// <summary>Every clip an AudioSource started, in order, since the last Reset.</summary>
        public static readonly List<string> Sounds = new List<string>();

        /// <summary>Exceptions thrown by scripts; the frame went on after each, as in Unity.</summary>
        public static IReadOnlyList<Exception> Errors => Runtime.errors;

        public static bool QuitRequested { get; internal set; }

        public static void RegisterScene(string name, Action build) => Runtime.builders[name] = build;

        /// <summary>The scene names in build order, for loads by index.</summary>
        public static void SetBuildOrder(IEnumerable<string> names)
        {
            Runtime.buildOrder.Clear();
            Runtime.buildOrder.AddRange(names);
        }

        /// <summary>Loads a scene at once, between frames.</summary>
        public static void LoadScene(string name) => Runtime.LoadNow(name);

        public static void Frame(float frameTime) => Runtime.RunFrame(frameTime);

        /// <summary>Runs frames of frameTime seconds until the given time has passed.</summary>
        public static void Run(float seconds, float frameTime)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / frameTime));
            for (int i = 0; i < frames && !QuitRequested; i++) Frame(frameTime);
        }

        /// <summary>Marks an object and its children as a prefab: a template for Instantiate that
        /// gets no messages and is neither found, hit nor moved.</summary>
        public static void MarkPrefab(GameObject go)
        {
            go.isPrefab = true;
            foreach (var child in go.transform.children) MarkPrefab(child.gameObject);
        }

        public static void SetDataFolder(string folder) => Application.persistentDataPath = folder;

        public static void SetMousePosition(Vector3 screenPoint) => Input.mouse = screenPoint;
        public static void SetMouseButton(int button, bool down) => Input.buttons[button] = down;
        public static void SetKey(KeyCode key, bool down) { if (down) Input.keys.Add(key); else Input.keys.Remove(key); }
        public static void SetAcceleration(Vector3 acceleration) => Input.acceleration = acceleration;
        public static void SetAttitude(Quaternion attitude) => Input.gyro.attitude = attitude;
        public static void SetDeviceOrientation(DeviceOrientation orientation) => Input.deviceOrientation = orientation;
        public static void SetScreen(int width, int height) => Screen.SetResolution(width, height, true);

        /// <summary>When the animator's trigger or state starts, method is sent to its object after time seconds.</summary>
        public static void AddAnimationEvent(Animator animator, string triggerOrState, string method, float time)
        {
            if (!animator.events.TryGetValue(triggerOrState, out var list)) animator.events[triggerOrState] = list = new List<(string, float)>();
            list.Add((method, time));
        }

        /// <summary>Destroys every object, persistent ones too, and clears scenes, time, input and the screen.</summary>
        public static void Reset()
        {
            Runtime.Reset();
            Sounds.Clear();
            QuitRequested = false;
            Array.Clear(Input.buttons, 0, 3);
            Array.Clear(Input.previous, 0, 3);
            Input.keys.Clear();
            Input.previousKeys.Clear();
            Input.mouse = Vector3.zero;
            Input.acceleration = Vector3.zero;
            Input.gyro.attitude = Quaternion.identity;
            Input.deviceOrientation = DeviceOrientation.Unknown;
            Screen.SetResolution(1920, 1080, true);
            GUI.color = Color.white;
            Physics2D.gravity = new Vector2(0, -9.81f);
            Random.InitState(0);
        }

        internal static void OnSceneLoaded(string name) => SceneLoaded?.Invoke(name);

        internal static void OnSoundPlayed(string clip)
        {
            Sounds.Add(clip);
            Console.WriteLine("♪ " + clip);
        }
    }
}
