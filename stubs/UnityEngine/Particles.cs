// Stand-in for the Unity engine's particles: ParticleEmitter, ParticleAnimator and ParticleSystem, plain holders that emit nothing.
namespace UnityEngine
{
    public class ParticleEmitter : Component
    {
        public bool enabled { get; set; } = true;

        public bool emit { get; set; } = true;

        public float maxEmission { get; set; } = 50f;

        public float maxEnergy { get; set; } = 3f;

        public float maxSize { get; set; } = 0.1f;

        public float minSize { get; set; } = 0.1f;

        public Vector3 rndVelocity { get; set; }

        public Vector3 worldVelocity { get; set; }
    }

    public class ParticleAnimator : Component
    {
        public Color[] colorAnimation { get; set; } = new Color[] { Color.white, Color.white, Color.white, Color.white, Color.white };

        public Vector3 force { get; set; }

        public Vector3 rndForce { get; set; }
    }

    public class ParticleSystem : Component
    {
        private bool playing;

        public bool isPlaying
        {
            get { return playing; }
        }

        /// <summary>
        /// Only sets the flag that isPlaying reads; unlike Unity, no particles are ever emitted or
        /// simulated.
        /// </summary>
        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }
    }
}
