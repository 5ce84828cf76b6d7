/*
 * Plays a spoken phrase, one clip or a sequence, after an optional delay. While the audio plays,
 * it holds a person's Animator "speak" bool on. Awake publishes the last awakened instance
 * statically and loads the language sounds. end is cleared when a phrase starts and set once its
 * length has passed, so callers can poll it. Coroutines are never stopped, so overlapping phrases
 * each set end when their own wait runs out.
 */
using UnityEngine;
using System.Collections;

public class SpeakManager : MonoBehaviour {

    public static SpeakManager instance { get; private set; }

    public bool end = false;

    void Awake()
    {
        instance = this;

        LanguageAudio.LoadSounds(true, true);
    }

    public void PlayPhrase(string sound, GameObject person = null, float delay = 0)
    {
        if (person != null)
        {
            // A person without an Animator gives a null anim, and Speak then plays the sound
            // without animating.
            Animator anim = person.GetComponent<Animator>();
            end = false;
            StartCoroutine(Speak(sound, delay, anim));
        }
        else
        {
            end = false;
            StartCoroutine(Speak(sound, delay, null));
        }
    }

    /// <summary>
    /// interval is passed on to AudioController together with the whole array, and the wait uses
    /// the array's combined length from GetSoundsLength.
    /// </summary>
    public void PlayPhrase(string[] sounds, float interval = 0, GameObject person = null, float delay = 0)
    {
        if (person != null)
        {
            Animator anim = person.GetComponent<Animator>();

            end = false;
            StartCoroutine(Speak(sounds, interval, delay, anim));
        }
        else
        {
            end = false;
            StartCoroutine(Speak(sounds, interval, delay, null));
        }
    }
    
    IEnumerator Speak(string sound, float delay, Animator anim = null)
    {
        // The delay comes first, so end stays false through delay plus clip length; with delay 1
        // and a 2-second clip it turns true after about 3 seconds.
        yield return new WaitForSeconds(delay);

        if (anim != null)
        {
            anim.SetBool("speak", true);
            AudioController.PlaySound(sound);
            yield return new WaitForSeconds(AudioController.GetSoundsLength(sound));
            // Cleared only after the full length has been waited, so the mouth animation ends with
            // the sound.
            anim.SetBool("speak", false);
        }
        else
        {
            AudioController.PlaySound(sound);
            yield return new WaitForSeconds(AudioController.GetSoundsLength(sound));
        }
        end = true;
    }

    IEnumerator Speak(string[] sounds, float interval, float delay, Animator anim = null)
    {
        yield return new WaitForSeconds(delay);

        if (anim != null)
        {
            anim.SetBool("speak", true);
            AudioController.PlaySound(sounds, interval);
            yield return new WaitForSeconds(AudioController.GetSoundsLength(sounds));
            anim.SetBool("speak", false);
        }
        else
        {
            AudioController.PlaySound(sounds, interval);
            yield return new WaitForSeconds(AudioController.GetSoundsLength(sounds));
            
        }
        end = true;
    }
}
