// Stand-in for Unity's UnityEngine.AudioSource: playback state kept, no sound is made.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Unlike Unity, stays true after a non-looping clip would end.
        /// </summary>
        public void Play() => isPlaying = true;

        public void PlayDelayed(float delay) => isPlaying = true;

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => isPlaying = true;

        public void Stop() => isPlaying = false;
    }
}
