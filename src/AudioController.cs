using UnityEngine;

/// <summary>
/// Plays one music stream at a time.
/// </summary>
public static class AudioController
{
    static AudioSource current;

    /// <summary>
    /// Stops the stream that played before, then plays clip on source.
    /// </summary>
    public static void PlayStream(AudioSource source, AudioClip clip, bool loop)
    {
        if (current != null)
            current.Stop();
        current = source;
        source.clip = clip;
        source.loop = loop;
        source.Play();
    }
}
