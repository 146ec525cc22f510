// Stand-in for the Unity engine (not rebuilt): the legacy Animation and the Animator, as clocks with no pose.
// A clip plays for its length in game time, then the component reports that it stopped.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Animation moves its current clip and queue forward only when asked, and Animator keeps one
    /// state name and start time per layer, both measured in Time.time.
    /// </summary>
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public class Animation : Behaviour
    {
        // Lists, not dictionaries, so that Instantiate copies them.
        List<(string, AnimationClip)> Clips = new List<(string, AnimationClip)>();
        List<string> Queued = new List<string>();
        string Current;
        float StartTime;

        public void AddClip(AnimationClip clip, string newName) { Clips.Add((newName, clip)); }
        public AnimationClip GetClip(string name) { return Clips.Find(c => c.Item1 == name).Item2; }

        // The clip running now; finished clips give way to the queued ones.
        string Running()
        {
            // Wrap mode is ignored here, so a clip that Unity would loop stops after one length.
            while (Current != null && Time.time - StartTime >= GetClip(Current).length)
            {
                StartTime += GetClip(Current).length;
                Current = Queued.Count > 0 ? Queued[0] : null;
                if (Current != null) Queued.RemoveAt(0);
            }
            return Current;
        }

        public bool isPlaying { get { return isActiveAndEnabled && Running() != null; } }
        public bool IsPlaying(string name) { return isActiveAndEnabled && Running() == name; }

        /// <summary>
        /// The mode is ignored: StopAll and StopSameLayer behave alike in this stub.
        /// </summary>
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            if (GetClip(animation) == null) return false;
            Queued.Clear();
            Current = animation;
            StartTime = Time.time;
            return true;
        }

        public void PlayQueued(string animation)
        {
            if (GetClip(animation) == null) return;
            if (Running() == null) Play(animation); else Queued.Add(animation);
        }

        public void Stop() { Current = null; Queued.Clear(); }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        internal string Name;
        public float length { get; internal set; }
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) { return Name == name; }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        // Per layer: the state played and when it started (a list, so that Instantiate copies it).
        List<(string, float)> States = new List<(string, float)>();

        public bool isInitialized { get { return isActiveAndEnabled && runtimeAnimatorController != null; } }

        float Length(string state)
        {
            if (runtimeAnimatorController != null)
                foreach (var c in runtimeAnimatorController.animationClips) if (c != null && c.name == state) return c.length;
            return 1f;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            float t = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            // Unity plays the first state of that name in any layer for -1; this stub always uses
            // layer 0.
            layer = layer < 0 ? 0 : layer;
            while (States.Count <= layer) States.Add((null, 0f));
            States[layer] = (stateName, Time.time - t * Length(stateName));
        }

        /// <summary>
        /// Unity blends over the duration; this stub switches to the state at once.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            Play(stateName, layer, normalizedTimeOffset);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var s = layerIndex < States.Count ? States[layerIndex] : (null, 0f);
            if (s.Item1 == null) return new AnimatorStateInfo { length = 1f };
            float len = Length(s.Item1);
            return new AnimatorStateInfo { Name = s.Item1, length = len, normalizedTime = (Time.time - s.Item2) / len };
        }

        // Parameters drive no state graph here.
        public void SetFloat(string name, float value) { }
    }
}
