/*
 * Plays an AudioClip by creating a new GameObject named with a prefix plus the clip name, adding
 * an AudioSource to it and starting it at once. The two short overloads place it at the origin and
 * differ only in that name prefix. Non-looping sources destroy their GameObject once the clip
 * length has passed.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public AudioSource Play(AudioClip clip, float volume, bool loop)
    {
        return Play(clip, new Vector3(), volume, loop, "Audio: ");
    }

    public AudioSource PlayTrack(AudioClip clip, float volume, bool loop)
    {
        // The "Track: " prefix is what AudioPlayer.SetMusicVolume searches for in GameObject names
        // to pick out music sources.
        return Play(clip, new Vector3(), volume, loop, "Track: ");
    }

    public AudioSource Play(AudioClip clip, Vector3 point, float volume, bool loop, string preName)
    {
        GameObject go = new GameObject(preName + clip.name);
        go.transform.position = point;
        AudioSource source = (AudioSource)go.AddComponent(typeof(AudioSource));
        source.clip = clip;
        source.volume = volume;
        source.pitch = 1f;
        source.loop = loop;
        source.Play();

        if (!loop)
        {
            // A looping source is never destroyed here, so the caller must keep the returned
            // AudioSource to stop it.
            Destroy(go, clip.length);
        }

        return source;
    }
}
