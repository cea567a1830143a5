/*
 * Drives the boss fight music on three audio sources and only lives in boss difficulty. When
 * enabled, it silences the shared music manager and starts the pre-loop track. When the wave
 * before the last ends, an entrance sting plays and the first loop starts on the second source as
 * the main one fades out. PlayMoment later swaps back, playing a sting and then the second loop on
 * the main source while the second source fades. Disabling restores the music manager and drops
 * the event subscriptions.
 */
using Audio;
using DG.Tweening;
using BRAVETOR.Utilities;
using UnityEngine;

public class BossTrackController : MonoBehaviour
{
    [SerializeField]
    private AudioClip entranceAudio;
    [SerializeField]
    private AudioClip momentAudio;

    [SerializeField]
    private AudioClip preLoopAudio;
    [SerializeField]
    private AudioClip firstLoopAudio;
    [SerializeField]
    public AudioClip secondLoopAudio;

    [SerializeField]
    private AudioSource audioSourceLoop;
    [SerializeField]
    private AudioSource audioSourceLoopSecond;
    [SerializeField]
    private AudioSource audioSourceEffects;

    public static BossTrackController Instance;
    /// <summary>
    /// Destroy only takes effect at the end of the frame, so OnEnable and OnDisable still run on a
    /// destroyed copy; this flag keeps them from touching audio or events.
    /// </summary>
    private bool init;

    private void Awake ()
    {
        if(CombatManager.GetInstance().Difficulty != CombatDifficulties.Boss)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        init = true;
    }

    private void OnEnable ()
    {
        if (!init)
        {
            return;
        }

        AttAudio();
        SetMusicManager(false);
        StartAudio();
        AudioVolumes.OnAnyChange += AttAudio;

        CombatSpawner.Instance.OnEndWave += OnEndWave;
    }

    private void OnDisable ()
    {
        if (!init)
        {
            return;
        }

        SetMusicManager(true);
        AudioVolumes.OnAnyChange -= AttAudio;

        CombatSpawner.Instance.OnEndWave -= OnEndWave;
    }

    private void SetMusicManager (bool turnOn)
    {
        if (turnOn)
        {
            MusicManager.GetInstance()?.StartMusic();
        }
        else
        {
            MusicManager.GetInstance()?.StopMusic();
        }
    }

    /// <summary>
    /// All three sources, the effects one included, follow the music volume.
    /// </summary>
    private void AttAudio ()
    {
        if (audioSourceLoop)
        {
            audioSourceLoop.volume = AudioVolumes.MusicVolume;
        }

        if (audioSourceLoopSecond)
        {
            audioSourceLoopSecond.volume = AudioVolumes.MusicVolume;
        }

        if (audioSourceEffects)
        {
            audioSourceEffects.volume = AudioVolumes.MusicVolume;
        }
    }

    private void StartAudio ()
    {
        if (!audioSourceLoop)
        {
            return;
        }

        audioSourceLoop.clip = preLoopAudio;
        audioSourceLoop.Play();
    }

    private void OnEndWave ()
    {
        var (current, total) = CombatSpawner.Instance.GetWaveProgress();

        // E.g. a wave progress of (4, 5) triggers the entrance.
        if(current == total - 1)
        {
            PlayEntrance();
        }
    }

    private void PlayEntrance ()
    {
        audioSourceEffects.clip = entranceAudio;
        audioSourceEffects.Play();
        audioSourceLoopSecond.clip = firstLoopAudio;
        // Delaying by the sting's length starts the loop as the sting ends.
        audioSourceLoopSecond.PlayDelayed(entranceAudio.length);

        // After the fade the volume is put back, so the source plays its next clip at normal
        // level; PlayMoment reuses this source.
        audioSourceLoop.DOFade(0f, .5f).onComplete += () =>
        {
            audioSourceLoop.Stop();
            audioSourceLoop.volume = AudioVolumes.MusicVolume;
        };
    }

    public void PlayMoment ()
    {
        audioSourceEffects.clip = momentAudio;
        audioSourceEffects.Play();
        audioSourceLoop.clip = secondLoopAudio;
        audioSourceLoop.PlayDelayed(momentAudio.length);

        audioSourceLoopSecond.DOFade(0f, 1f).onComplete += () =>
        {
            audioSourceLoopSecond.Stop();
            audioSourceLoopSecond.volume = AudioVolumes.MusicVolume;
        };
    }
}
