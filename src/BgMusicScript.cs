using UnityEngine;

/// <summary>
/// Background music that lasts across scenes: the menu track on the level slider and the game track
/// in the machines, looping.
/// </summary>
public class BgMusicScript : MonoBehaviour
{
    static BgMusicScript instance;
    AudioSource source;
    bool menuTrack;

    public static BgMusicScript Instance
    {
        get
        {
            if (!instance)
            {
                GameObject go = new GameObject("BgMusic");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<BgMusicScript>();
            }
            return instance;
        }
    }

    /// <summary>A call for the track already playing leaves it playing.</summary>
    public void ChangeMusic(bool menu)
    {
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
        }
        else if (menuTrack == menu && source.isPlaying)
        {
            return;
        }
        menuTrack = menu;
        source.clip = Resources.Load<AudioClip>(menu ? "Music/menu" : "Music/game");
        source.loop = true;
        source.Play();
    }
}
