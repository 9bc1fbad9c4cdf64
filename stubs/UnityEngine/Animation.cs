// Stand-in for the Unity engine's legacy animation: Animation, AnimationState and AnimationClip. Time runs, nothing is posed.
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public AnimationClip()
        {
            name = "";
        }

        // Seconds; the stand-in lets a host or test set it.
        public float length { get; set; }
    }

    // A clip's playback. While enabled its time runs with the simulated game time times speed;
    // when it passes the end (or 0 when running backwards) it stops and rewinds, as a clip
    // that plays once does.
    public sealed class AnimationState
    {
        private readonly AnimationClip stateClip;
        private readonly string stateName;
        private float baseTime;
        private float baseClock;
        private float stateSpeed = 1f;
        private bool on;

        internal AnimationState(AnimationClip clip, string name)
        {
            stateClip = clip;
            stateName = name;
        }

        public string name
        {
            get { return stateName; }
        }

        public AnimationClip clip
        {
            get { return stateClip; }
        }

        public float length
        {
            get { return stateClip != null ? stateClip.length : 0f; }
        }

        public bool enabled
        {
            get
            {
                Advance();
                return on;
            }
            set
            {
                Rebase();
                on = value;
            }
        }

        public float speed
        {
            get { return stateSpeed; }
            set
            {
                Rebase();
                stateSpeed = value;
            }
        }

        public float time
        {
            get
            {
                Advance();
                return Current();
            }
            set
            {
                baseTime = value;
                baseClock = Time.time;
            }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        private float Current()
        {
            return on ? baseTime + (Time.time - baseClock) * stateSpeed : baseTime;
        }

        private void Advance()
        {
            if (!on || Time.time <= baseClock)
            {
                return;
            }
            float t = Current();
            // Every clip is ended this way here, whatever its wrap mode, while in Unity a looping
            // clip wraps around and keeps playing.
            if (stateSpeed >= 0f ? t >= length : t <= 0f)
            {
                on = false;
                baseTime = 0f;
                baseClock = Time.time;
            }
        }

        private void Rebase()
        {
            Advance();
            baseTime = Current();
            baseClock = Time.time;
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        // The states of each Animation, kept outside the fields so that a clone makes its own
        // from the clips.
        private static readonly ConditionalWeakTable<Animation, List<AnimationState>> states = new ConditionalWeakTable<Animation, List<AnimationState>>();

        private AnimationClip defaultClip;
        private AnimationClip[] clips = new AnimationClip[0];

        // The default clip. Setting a clip the animation does not hold yet adds its state.
        public AnimationClip clip
        {
            get { return defaultClip; }
            set
            {
                defaultClip = value;
                if (value != null && System.Array.IndexOf(clips, value) < 0)
                {
                    AnimationClip[] more = new AnimationClip[clips.Length + 1];
                    clips.CopyTo(more, 0);
                    more[clips.Length] = value;
                    clips = more;
                }
            }
        }

        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState s in States())
                {
                    if (s.name == name)
                    {
                        return s;
                    }
                }
                return null;
            }
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in States())
                {
                    if (s.enabled)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        // Plays the default clip from its current time and stops the others.
        public bool Play()
        {
            AnimationState played = defaultClip != null ? this[defaultClip.name] : null;
            if (played == null)
            {
                return false;
            }
            foreach (AnimationState s in States())
            {
                if (s != played && s.enabled)
                {
                    s.enabled = false;
                    s.time = 0f;
                }
            }
            played.enabled = true;
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState s in States())
            {
                s.enabled = false;
                s.time = 0f;
            }
        }

        public void Rewind()
        {
            foreach (AnimationState s in States())
            {
                s.time = 0f;
            }
        }

        /// <summary>
        /// Does nothing here, while Unity's Sample poses the object from the states' current times
        /// at once.
        /// </summary>
        public void Sample()
        {
        }

        public IEnumerator GetEnumerator()
        {
            return States().GetEnumerator();
        }

        private List<AnimationState> States()
        {
            List<AnimationState> list = states.GetValue(this, a => new List<AnimationState>());
            for (int i = list.Count; i < clips.Length; i++)
            {
                list.Add(new AnimationState(clips[i], clips[i] != null ? clips[i].name : ""));
            }
            return list;
        }
    }
}
