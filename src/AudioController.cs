using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Plays the game's sounds by name. A name is looked up among the clips LanguageAudio loaded (it
/// loads them on first use), else under Resources. In a list of names an entry "||x" or "|| x" is a
/// pause of x seconds.
/// </summary>
public static class AudioController
{
    static readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
    static float volume = 1f;
    static Player player;

    /// <summary>Keeps the sources and the running sequences across scene loads.</summary>
    class Player : MonoBehaviour
    {
        public IEnumerator Sequence(string[] sounds, float interval)
        {
            foreach (string sound in sounds)
            {
                if (IsPause(sound))
                {
                    yield return new WaitForSeconds(Pause(sound));
                    continue;
                }
                PlaySound(sound);
                yield return new WaitForSeconds(GetSoundsLength(sound) + interval);
            }
        }
    }

    static Player Runner
    {
        get
        {
            if (!player)
            {
                GameObject go = new GameObject("AudioController");
                Object.DontDestroyOnLoad(go);
                player = go.AddComponent<Player>();
            }
            return player;
        }
    }

    internal static void AddClips(IEnumerable<AudioClip> loaded)
    {
        foreach (AudioClip clip in loaded)
        {
            clips[clip.name] = clip;
        }
    }

    static AudioClip Find(string name)
    {
        if (!LanguageAudio.Loaded)
        {
            LanguageAudio.LoadSounds(true, true);
        }
        AudioClip clip;
        return clips.TryGetValue(name, out clip) ? clip : Resources.Load<AudioClip>(name);
    }

    static bool IsPause(string entry)
    {
        return entry.StartsWith("||");
    }

    static float Pause(string entry)
    {
        return float.Parse(entry.Substring(2).Trim(), CultureInfo.InvariantCulture);
    }

    public static void PlaySound(string name)
    {
        AudioClip clip = Find(name);
        if (clip == null)
        {
            Debug.LogError("No sound named " + name);
            return;
        }
        PlaySound(clip);
    }

    /// <summary>Plays the sounds one after another, with interval seconds between two clips.</summary>
    public static void PlaySound(string[] sounds, float interval = 0)
    {
        Runner.StartCoroutine(Runner.Sequence(sounds, interval));
    }

    public static void PlaySound(AudioClip clip)
    {
        if (clip == null)
        {
            return;
        }
        AudioSource source = null;
        foreach (AudioSource s in Runner.GetComponentsInChildren<AudioSource>())
        {
            if (!s.isPlaying)
            {
                source = s;
                break;
            }
        }
        if (source == null)
        {
            source = Runner.gameObject.AddComponent<AudioSource>();
        }
        source.clip = clip;
        source.volume = volume;
        source.loop = false;
        source.Play();
    }

    /// <summary>The clip's length in seconds, 0 when there is no such clip.</summary>
    public static float GetSoundsLength(string name)
    {
        AudioClip clip = Find(name);
        return clip == null ? 0f : clip.length;
    }

    /// <summary>The clips' lengths plus the pauses.</summary>
    public static float GetSoundsLength(string[] sounds)
    {
        float length = 0f;
        foreach (string sound in sounds)
        {
            length += IsPause(sound) ? Pause(sound) : GetSoundsLength(sound);
        }
        return length;
    }

    /// <summary>Sets the volume of the sounds started after this call.</summary>
    public static void SetSoundsVolume(float value)
    {
        volume = value;
    }

    /// <summary>Stops every sound that plays and every sequence still queued.</summary>
    public static void Release()
    {
        Runner.StopAllCoroutines();
        foreach (AudioSource s in Runner.GetComponentsInChildren<AudioSource>())
        {
            s.Stop();
        }
    }
}
