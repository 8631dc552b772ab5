// Stand-in for UnityEngine.AudioSource: keeps clip, volume and pitch; nothing is heard, and a sound lasts as long as its clip (a blank clip: 0 s).
namespace UnityEngine
{
    public partial class AudioSource : Behaviour
    {
        bool playing;
        float startTime;
        AudioClip playingClip;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;

        public bool isPlaying
        {
            get { return playing && playingClip != null && Time.time - startTime < playingClip.length; }
        }

        // Seconds into the sound that plays.
        public float time
        {
            get { return isPlaying ? Time.time - startTime : 0f; }
        }

        public void Play()
        {
            Start(clip);
        }

        public void PlayOneShot(AudioClip clip)
        {
            Start(clip);
        }

        void Start(AudioClip c)
        {
            playingClip = c;
            playing = c != null;
            startTime = Time.time;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    public enum AudioType { UNKNOWN = 0, OGGVORBIS = 14 }
}
