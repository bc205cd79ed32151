/*
 * Maps sound and music names from an XML asset to AudioClips loaded from the "sound" and "music"
 * Resources folders, and plays them through Managers.Audio at volumes scaled by the user's SFX and
 * music settings. Awake must run first: it fills the clip list and the name maps, hooks the two
 * volume scroll bars and restores the saved volumes from PlayerPrefs. Looping sounds are tracked
 * one per name so StopSound can end them, and one looping music track is kept as current. Every
 * play call is gated by a shared enabled flag that DisableSounds and EnableSounds switch along
 * with the AudioListener.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AudioPlayer : MonoBehaviour
{
    public TextAsset m_xmlAudioFile;
    /// <summary>
    /// Sound name to file value and base volume, filled from the XML sound entries. A name missing
    /// here makes PlaySound and PlayMultiSound log an error and return null.
    /// </summary>
    public Dictionary<string, AudioInfo> m_audioMap = new Dictionary<string, AudioInfo>();
    /// <summary>
    /// Holds at most one looping AudioSource per sound name. An entry can refer to a source
    /// destroyed elsewhere, such as by ReleaseAllSounds, and the null checks below treat that
    /// source as absent.
    /// </summary>
    private Dictionary<string, AudioSource> m_audioLoopMap = new Dictionary<string, AudioSource>();
    /// <summary>
    /// Track name to file value, taken from the XML track entries.
    /// </summary>
    private Dictionary<string, string> m_musicMap = new Dictionary<string, string>();
    /// <summary>
    /// Cache of sound name to clip. A name whose file matches no loaded clip is cached as null,
    /// because List.Find returns null when nothing matches.
    /// </summary>
    public Dictionary<string, AudioClip> m_audioclips = new Dictionary<string, AudioClip>();
    public List<AudioClip> AudioResources = new List<AudioClip>();
    /// <summary>
    /// Name of the looping track now playing, or empty. PlayTrack(string) compares against it so
    /// that it does not restart the same track.
    /// </summary>
    private string m_currentTrackName = "";
    private AudioSource m_currentTrack;
    public UIScrollBar Music_VolumeDragButton;
    public UIScrollBar SFX_VolumeDragButton;
    public float MusicVolume;
    public float SFXVolume;
    private bool m_enabled = true;

    private void Awake()
    {
        object[] o;

        // Sound clips are added first and music clips after them, so every lookup below searches
        // one combined list by clip name.
        o = Resources.LoadAll("sound", typeof(AudioClip));
        for (int i = 0; i < o.Length; i++)
        {
            AudioResources.Add((AudioClip)o[i]);
            AudioResources[i].name = AudioResources[i].name;
        }
        int m = o.Length - 1;

        o = Resources.LoadAll("music", typeof(AudioClip));
        for (int i = 0; i < o.Length; i++)
        {
            AudioResources.Add((AudioClip)o[i]);
            AudioResources[i + m].name = AudioResources[i + m].name;
        }

        // Without an XML asset no names are mapped, and every PlaySound and PlayTrack call then
        // logs a not-found error.
        if (m_xmlAudioFile != null)
        {
            XMLNode root = XMLParser.Parse(m_xmlAudioFile.text);
            XMLNodeList soundList = root.GetNodeList("audio>0>sound");
            foreach (XMLNode node in soundList)
            {
                String name = node.GetValue("@name");
                String file = node.GetValue("@file");
                String volume = node.GetValue("@volume");
                AudioInfo info = new AudioInfo();
                info.m_file = file;
                // This is the base volume when the entry has no volume attribute. The attribute is
                // parsed with the invariant culture, so "0.8" reads the same on every locale.
                info.m_volume = 0.6f;
                if (volume != null)
                {
                    info.m_volume = Convert.ToSingle(volume, System.Globalization.CultureInfo.InvariantCulture);
                }
                // The first entry with a given name fixes its clip. A later duplicate only
                // replaces the AudioInfo in m_audioMap.
                if (!m_audioclips.ContainsKey(name))
                {
                    AudioClip ace = AudioResources.Find(delegate(AudioClip A)
                    {
                        // Matches the clip whose name equals the file value with its first six
                        // characters removed. A file value shorter than six characters makes
                        // Substring throw.
                        return A.name == info.m_file.Substring(6);
                    });
                    m_audioclips.Add(name, ace);
                }
                m_audioMap[name] = info;
            }


            XMLNodeList trackList = root.GetNodeList("audio>0>track");
            foreach (XMLNode node in trackList)
            {
                String name = node.GetValue("@name");
                String file = node.GetValue("@file");
                m_musicMap[name] = file;
            }
        }

        // Both bars share one handler, which tells them apart by reference.
        Music_VolumeDragButton.onChange += OnVolumeScroll;
        SFX_VolumeDragButton.onChange += OnVolumeScroll;

        AudioListener.volume = 1.0f;

        // Scroll positions are restored from PlayerPrefs, defaulting to 1, before the volumes are
        // read back from the bars, so the saved settings apply from the start.
        SetVolumeScrollPosition();

        SetMusicDefaultVolume();
        SetSFXDefaultVolume();
    }

    public void PlaySound(string name)
    {
        // This overload is dropped while the game is paused and never loops. Call PlaySound(name,
        // loop) to play regardless of pause.
        if (!Game.GetGame().IsPaused())
        {
            PlaySound(name, false);
        }
    }

    public AudioSource PlaySound(string name, bool loop)
    {
        if (!m_enabled)
            return null;

        if (!m_audioMap.ContainsKey(name))
        {
            Debug.Log("PlaySound error! Could not find sound " + name);
            return null;
        }

        AudioInfo info = m_audioMap[name];

        AudioSource a;
        // This branch covers a name that is in m_audioMap but has no cached clip: the clip is
        // looked up and cached on first use.
        if (!m_audioclips.ContainsKey(name))
        {
            Debug.Log("SoundLoaded " + name);

            AudioClip ace = AudioResources.Find(delegate(AudioClip A)
            {
                return A.name == info.m_file.Substring(6);
            });

            m_audioclips.Add(name, ace);

            // The final volume is the XML base volume times the SFX setting, for example 0.6 * 0.5
            // = 0.3.
            a = Managers.Audio.Play(ace, info.m_volume * SFXVolume, loop);
        }
        else
        {
            a = Managers.Audio.Play(m_audioclips[name], info.m_volume * SFXVolume, loop);
        }


        if (loop)
        {
            // Only one loop per name is kept; the previous source is stopped and its GameObject is
            // destroyed.
            if (m_audioLoopMap.ContainsKey(name))
            {
                AudioSource source = m_audioLoopMap[name];
                if (source != null)
                {
                    source.Stop();
                    Destroy(source.gameObject);
                }
            }
            m_audioLoopMap[name] = a;
        }
        return a;
    }

    public AudioSource PlayMultiSound(string name, bool loop)
    {
        if (!m_enabled)
            return null;

        if (!m_audioMap.ContainsKey(name))
        {
            Debug.Log("PlaySound error! Could not find sound " + name);
            return null;
        }

        AudioInfo info = m_audioMap[name];
        // Unlike PlaySound, this skips the clip cache and the loop map, so each call adds an
        // independent source. A looping one cannot be ended through StopSound.
        AudioClip ace = AudioResources.Find(delegate(AudioClip A)
          {
              return A.name == info.m_file.Substring(6);
          });

        AudioSource a = Managers.Audio.Play(ace, info.m_volume * SFXVolume, loop);

        return a;
    }

    /// <summary>
    /// This only affects looping sounds started through PlaySound. Unknown names are ignored.
    /// </summary>
    public void StopSound(string name)
    {
        if (m_audioLoopMap.ContainsKey(name))
        {
            AudioSource source = m_audioLoopMap[name];
            if (source != null)
            {
                source.Stop();
                Destroy(source.gameObject);
            }
            m_audioLoopMap.Remove(name);
        }
    }

    public void StopAllSounds()
    {
        ReleaseAllSounds();
    }

    public void PlayTrack(string name)
    {
        if (m_currentTrackName == name)
        {
            //if this track is already playing, dont play it just leave it up
            return;
        }
        PlayTrack(name, true);
    }

    /// <summary>
    /// This is a coroutine, so it must be started with StartCoroutine. After the delay it goes
    /// through PlayTrack(name), so a track that is already current is left playing.
    /// </summary>
    public System.Collections.IEnumerator PlayTrackAfterSeconds(string name,float time)
    {
        yield return new WaitForSeconds(time);
        PlayTrack(name);
        yield break;
    }

    public void PlayTrack(string name, bool loop)
    {
        if (!m_enabled)
            return;

        if (!m_musicMap.ContainsKey(name))
        {
            Debug.Log("PlayTrack error! Could not find track " + name);
            return;
        }

        string file = m_musicMap[name];
        AudioClip ace = AudioResources.Find(delegate(AudioClip A)
        {
            return A.name == file.Substring(6);
        });

        // Music uses a base volume of 1, so the track volume equals the music setting directly.
        AudioSource source = Managers.Audio.PlayTrack(ace, 1.0f * MusicVolume, loop);
        // Only a looping track replaces the current one. A one-shot track plays over it untracked,
        // so StopTrack cannot stop it. StopTrack runs after the new source has started, which
        // works because it acts only on the previous m_currentTrack.
        if (loop)
        {
            StopTrack();
            m_currentTrack = source;
            m_currentTrackName = name;
        }
    }

    public void StopTrack()
    {
        if (m_currentTrack != null)
        {
            m_currentTrackName = "";
            m_currentTrack.Stop();
            Destroy(m_currentTrack.gameObject);
            m_currentTrack = null;
        }
        m_currentTrackName = "";
    }

    public String GetStreamedName()
    {
        return m_currentTrackName;
    }

    public void SetVolumeScrollPosition()
    {
        Music_VolumeDragButton.scrollValue = PlayerPrefs.GetFloat("MusicVolume", 1.0f);
        SFX_VolumeDragButton.scrollValue = PlayerPrefs.GetFloat("SFXVolume", 1.0f);
    }

    private void OnVolumeScroll(UIScrollBar Bar)
    {
        if (Bar == Music_VolumeDragButton)
        {
            PlayerPrefs.SetFloat("MusicVolume", Music_VolumeDragButton.scrollValue);
            SetMusicVolume(Music_VolumeDragButton.scrollValue);
        }
        else
        {
            PlayerPrefs.SetFloat("SFXVolume", SFX_VolumeDragButton.scrollValue);
            SetSFXVolume(SFX_VolumeDragButton.scrollValue);
        }
    }

    public void SetMusicVolume(float volume)
    {
        // Scans all loaded AudioSources and updates those whose GameObject name contains "Track",
        // the prefix AudioManager.PlayTrack gives to music sources. Sound effects keep their
        // volume.
        AudioSource[] sounds = Resources.FindObjectsOfTypeAll<AudioSource>();
        for (int i = 0; i < sounds.Length; i++)
        {
            if (sounds[i].name.Contains("Track"))
            {
                sounds[i].volume = volume;
            }
        }
        MusicVolume = volume;
    }

    public void SetSFXVolume(float volume)
    {
        // The value is only stored: sound effects already playing keep their volume, and the new
        // value applies to sounds started later.
        SFXVolume = volume;
    }

    public float GetMusicVolume()
    {
        // Reads the saved setting rather than MusicVolume, so a value passed only to
        // SetMusicVolume is not seen here.
        return PlayerPrefs.GetFloat("MusicVolume", 1.0f);
    }

    public float GetSFXVolume()
    {
        return PlayerPrefs.GetFloat("SFXVolume", 1.0f);
    }

    public void AdjustMusicVolume(float value)
    {
        // Steps from the saved value and clamps the result to 0..1. For example, a saved 0.9 plus
        // 0.2 gives 1.0.
        value = Mathf.Clamp01(GetMusicVolume() + value);
        SetMusicVolume(value);
        Music_VolumeDragButton.scrollValue = value;
    }

    public void AdjustSFXVolume(float value)
    {
        value = Mathf.Clamp01(GetSFXVolume() + value);
        SetSFXVolume(value);
        SFX_VolumeDragButton.scrollValue = value;
    }

    public void SetMusicDefaultVolume()
    {
        SetMusicVolume(Music_VolumeDragButton.scrollValue);
    }

    public void SetSFXDefaultVolume()
    {
        SetSFXVolume(SFX_VolumeDragButton.scrollValue);
    }

    public void DisableSounds()
    {
        m_enabled = false;
        // Muting also sets the listener volume to 0, and EnableSounds sets it back to 1.
        AudioListener.pause = true;
        AudioListener.volume = 0;
    }

    public void EnableSounds()
    {
        m_enabled = true;
        AudioListener.pause = false;
        AudioListener.volume = 1.0f;
        // Music sources get the bar's volume again. Sound effects use the restored SFXVolume only
        // when they are next played.
        SetMusicVolume(Music_VolumeDragButton.scrollValue);
        SetSFXVolume(SFX_VolumeDragButton.scrollValue);
    }

    public bool SoundEnabled()
    {
        return m_enabled;
    }

    public void ReleaseAllSounds()
    {
        // Every active AudioSource is stopped and its GameObject destroyed at once, except one on
        // the main camera's object, which is only stopped. Entries left in m_audioLoopMap and
        // m_currentTrack then count as null in the checks elsewhere.
        AudioSource[] sources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
        foreach (AudioSource source in sources)
        {
            source.Stop();
            if (source.gameObject != Camera.main.gameObject)
            {
                DestroyImmediate(source.gameObject);
            }
        }
        m_currentTrackName = "";
    }

    /// <summary>
    /// The base volume read from the XML is multiplied by SFXVolume at play time.
    /// </summary>
    public struct AudioInfo
    {
        public String m_file;
        public float m_volume;
    }
}
