// Stand-in for the Unity engine (UnityEngine): Animation with its AnimationStates, and
// AnimationClip (no curves: sampling records the time sampled).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimationBlendMode { Blend, Additive }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        /// <summary>The time last sampled by SampleAnimation (clips here have no curves).</summary>
        public float sampledTime { get; private set; }

        public void SampleAnimation(GameObject go, float time) { sampledTime = time; }
    }

    public class AnimationState
    {
        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public int layer { get; set; }
        public float weight { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        /// <summary>True while the state plays.</summary>
        public bool enabled { get; set; }
        public float length { get { return clip.length; } }

        public static implicit operator bool(AnimationState state) { return (object)state != null; }
    }

    public class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> states = new List<AnimationState>();

        public void AddClip(AnimationClip clip, string newName)
        {
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState { name = newName, clip = clip });
        }

        public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }

        public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s == null ? null : s.clip; }

        /// <summary>Plays the named state from its time; the others stop.</summary>
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null) return false;
            foreach (AnimationState s in states)
                if (s != state && s.enabled) { s.enabled = false; s.time = 0; }
            state.enabled = true;
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState s in states) { s.enabled = false; s.time = 0; }
        }

        /// <summary>Samples the playing states at their current time.</summary>
        public void Sample()
        {
            foreach (AnimationState s in states) if (s.enabled && s.clip) s.clip.SampleAnimation(gameObject, s.time);
        }

        public bool isPlaying { get { return states.Exists(s => s.enabled); } }
        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

        public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }

        /// <summary>Advances the playing states by one frame; a state stops at its clip's length.</summary>
        internal void Advance(float deltaTime)
        {
            foreach (AnimationState s in states)
            {
                if (!s.enabled) continue;
                s.time += deltaTime * s.speed;
                if (s.time >= s.length) { s.time = s.length; s.enabled = false; }
            }
        }

        internal override void CopyFrom(Component original, Dictionary<object, object> map)
        {
            foreach (AnimationState s in ((Animation)original).states) AddClip(s.clip, s.name);
        }
    }
}
