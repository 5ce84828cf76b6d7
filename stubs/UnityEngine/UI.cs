// Stand-in for Unity's UI, events, scene management and audio mixer namespaces (UnityEngine.UI,
// UnityEngine.Events, UnityEngine.SceneManagement, UnityEngine.Audio): plain records of texts,
// images and buttons, whose onClick the scene wires to a handler as a scene file does.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void Invoke()
        {
            foreach (var call in calls.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex => Runtime.buildOrder.IndexOf(name);
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Runtime.activeScene };

        /// <summary>Loads the scene at the end of the frame: every object but the DontDestroyOnLoad
        /// ones goes, then the builder the host registered for the name makes the new scene.</summary>
        public static void LoadScene(string sceneName) => Runtime.pendingScene = sceneName;

        /// <summary>Loads by build index, in the build order the host registered.</summary>
        public static void LoadScene(int sceneBuildIndex) =>
            LoadScene(sceneBuildIndex >= 0 && sceneBuildIndex < Runtime.buildOrder.Count ? Runtime.buildOrder[sceneBuildIndex] : "");
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
}
