// Stand-in for the Unity engine's audio: AudioSource, AudioClip and AudioListener, plain holders that play no sound.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        // Stand-in only: a host or test makes the clips a scene would hold.
        public AudioClip()
        {
            name = "";
        }

        // Seconds; the stand-in lets a host or test set it.
        public float length { get; set; }
    }

    // Play sets isPlaying; Pause and Stop clear it. A clip that does not loop and has a length
    // stops by itself once that many seconds (unscaled simulated time) have passed.
    public class AudioSource : Behaviour
    {
        private bool playing;
        private bool paused;
        private float playedBefore;
        private float startedAt;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public float pitch { get; set; } = 1f;

        public bool loop { get; set; }

        public bool playOnAwake { get; set; } = true;

        public bool isPlaying
        {
            get
            {
                if (playing && !loop && clip != null && clip.length > 0f && PlayedTime() >= clip.length)
                {
                    playing = false;
                    playedBefore = 0f;
                }
                return playing;
            }
        }

        public void Play()
        {
            if (!paused)
            {
                playedBefore = 0f;
            }
            paused = false;
            playing = true;
            startedAt = Time.realtimeSinceStartup;
        }

        public void Pause()
        {
            if (isPlaying)
            {
                playedBefore = PlayedTime();
                playing = false;
                paused = true;
            }
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            playedBefore = 0f;
        }

        private float PlayedTime()
        {
            return playedBefore + (Time.realtimeSinceStartup - startedAt);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            PlayClipAtPoint(clip, position, 1f);
        }

        // As Unity does: a "One shot audio" object at the point plays the clip and is destroyed
        // when the clip ends.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Object.Destroy(go, clip != null ? clip.length : 0f);
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
