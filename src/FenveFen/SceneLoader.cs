using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FenveFen
{
    /// <summary>
    /// Switches scenes for the whole game; it lasts across scenes. A call while a switch is under way
    /// is ignored.
    /// </summary>
    public class SceneLoader : MonoBehaviour
    {
        public enum TransitionMethod
        {
            Default
        }

        static SceneLoader instance;
        bool switching;

        public static SceneLoader Instance
        {
            get
            {
                if (!instance)
                {
                    GameObject go = new GameObject("SceneLoader");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<SceneLoader>();
                }
                return instance;
            }
        }

        /// <summary>
        /// Default fades out through the scene's Fader when it has one, then loads the scene. delay
        /// is the seconds to wait first; -1 waits the Fader's own time.
        /// </summary>
        public void SwitchToScene(Scenes scene, TransitionMethod method = TransitionMethod.Default, int delay = -1)
        {
            if (switching)
            {
                return;
            }
            switching = true;
            StartCoroutine(Switch(scene, delay));
        }

        IEnumerator Switch(Scenes scene, int delay)
        {
            Fader fader = FindObjectOfType<Fader>();
            float wait = fader ? fader.BeginFade(1) : 0f;
            if (delay >= 0)
            {
                wait = delay;
            }
            if (wait > 0)
            {
                yield return new WaitForSeconds(wait);
            }
            SceneManager.LoadScene(scene.ToString());
            yield return null;
            switching = false;
        }
    }
}
