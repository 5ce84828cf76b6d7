// Stand-in for Unity's rendering side (UnityEngine): plain records of what would be drawn. The
// camera maps screen points to world points; the Animator records its parameters and sends the
// animation events that the scene's table names for a trigger or a state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder, sortingLayerID;
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];
        public Color startColor = Color.white, endColor = Color.white;
        public float startWidth = 1, endWidth = 1;

        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetVertexCount(int count) => Array.Resize(ref positions, count);
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class ParticleSystem : Component
    {
        public float startLifetime = 5;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        internal Dictionary<string, List<(string method, float time)>> events = new Dictionary<string, List<(string, float)>>();

        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;

        /// <summary>
        /// The trigger stays true and its events are queued at once with their delays. Unity's
        /// Animator resets a trigger when a transition uses it and fires events from clip times.
        /// </summary>
        public void SetTrigger(string name)
        {
            parameters[name] = true;
            Fire(name);
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0)
        {
            parameters["state"] = stateName;
            Fire(stateName);
        }

        /// <summary>The state last started by Play.</summary>
        public string state => parameters.TryGetValue("state", out var s) ? (string)s : null;

        void Fire(string key)
        {
            if (!gameObject.activeInHierarchy || !events.TryGetValue(key, out var list)) return;
            foreach (var (method, time) in list) Runtime.AddAnimationEvent(this, method, time);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Material : Object { }

    public static class GUI
    {
        public static Color color = Color.white;
        public static int depth;
        /// <summary>
        /// Draws nothing here.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image) { }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public bool orthographic = true;
        float? aspectValue;

        public float aspect
        {
            get => aspectValue ?? (float)Screen.width / Screen.height;
            set => aspectValue = value;
        }

        public static Camera main
        {
            get
            {
                foreach (var g in Runtime.SceneObjects)
                    if (g.tag == "MainCamera" && g.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }

        float UnitsPerPixel => 2 * orthographicSize / Screen.height;

        /// <summary>
        /// Maps as an unrotated orthographic camera, whatever the camera's rotation or orthographic
        /// flag.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
