/*
 * Gives static access to the AudioManager and AudioPlayer on the same GameObject, which
 * RequireComponent makes Unity add. Both properties return null until this component's Awake has
 * run, so callers such as AudioPlayer.PlaySound need it to run first.
 */
using UnityEngine;

[RequireComponent(typeof(AudioPlayer))]
[RequireComponent(typeof(AudioManager))]
public class Managers : MonoBehaviour
{
    private static AudioManager audioManager;
    private static AudioPlayer audioPlayer;

    private void Awake()
    {
        audioManager = GetComponent<AudioManager>();
        audioPlayer = GetComponent<AudioPlayer>();
    }

    public static AudioManager Audio
    {
        get
        {
            return audioManager;
        }
    }

    public static AudioPlayer AudioPlayer
    {
        get
        {
            return audioPlayer;
        }
    }
}
