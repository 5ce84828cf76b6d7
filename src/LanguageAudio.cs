using UnityEngine;

/// <summary>
/// Loads the game's clips into AudioController: the voices of the device's language from
/// Resources/Voices/&lt;language&gt; (Russian, the language of the game's texts, when the device's
/// language has none) and the effects from Resources/Effects.
/// </summary>
public static class LanguageAudio
{
    internal static bool Loaded;

    public static void LoadSounds(bool voices, bool effects)
    {
        Loaded = true;
        if (voices)
        {
            AudioClip[] clips = Resources.LoadAll<AudioClip>("Voices/" + Application.systemLanguage);
            if (clips.Length == 0)
            {
                clips = Resources.LoadAll<AudioClip>("Voices/" + SystemLanguage.Russian);
            }
            AudioController.AddClips(clips);
        }
        if (effects)
        {
            AudioController.AddClips(Resources.LoadAll<AudioClip>("Effects"));
        }
    }
}
