// Stand-in for UnityEngine.Animator: keeps parameters, speed and the state last played; nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        readonly HashSet<string> triggers = new HashSet<string>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        string stateName = "";
        float stateTime;

        public float speed { get; set; } = 1f;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; } = new RuntimeAnimatorController();

        public void SetTrigger(string name) { triggers.Add(name); }
        public void ResetTrigger(string name) { triggers.Remove(name); }
        public void SetBool(string name, bool value) { bools[name] = value; }
        // A trigger reads as true until a transition consumes it (or ResetTrigger).
        public bool GetBool(string name) { bool value; return triggers.Contains(name) || (bools.TryGetValue(name, out value) && value); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            this.stateName = stateName;
            stateTime = normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(stateTime);
        }

        // Blank controllers have no clips.
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return new AnimatorClipInfo[0];
        }
    }

    public partial class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; } = new AnimationClip[0];
    }

    public partial struct AnimatorStateInfo
    {
        readonly float time;

        internal AnimatorStateInfo(float normalizedTime)
        {
            time = normalizedTime;
        }

        public float normalizedTime
        {
            get { return time; }
        }

        // Blank states have no clip, so they last no time.
        public float length
        {
            get { return 0f; }
        }
    }

    public partial struct AnimatorClipInfo { }
}
