/*
 * Keeps a single instance that survives scene loads and plays a random clip from the list
 * registered under a key, at the shop volume. Any later instance destroys its own object in Awake,
 * and the first one stays.
 */
using System.Collections.Generic;
using UnityEngine;
using Audio;

public class WickedAudio : MonoBehaviour
{
    public static WickedAudio Instance;

    [SerializeField] private List<WickedAudioAux> audioKeyClips = new ();

    private void Awake()
    {
        if (Instance)
        {
            Destroy(this.gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    public void Play(string key)
    {
        // Find returns the first entry with a matching key. An unknown key only prints an error.
        var audioClip = audioKeyClips.Find(a => a.key == key);
        if (audioClip == null)
        {
            print("ERROR: Clip not found! Key: " + key);
            return;
        }

        SoundManager.Play(audioClip.clips.Random(), AudioVolumes.ShopVolume, false);
    }
}

[System.Serializable]
public class WickedAudioAux
{
    public string key;
    public List<AudioClip> clips = new();
}
