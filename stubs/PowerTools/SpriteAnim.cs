// Stand-in for PowerTools' SpriteAnim component: keeps the clip it was told to play.
using UnityEngine;

namespace PowerTools
{
    public partial class SpriteAnim : MonoBehaviour
    {
        AnimationClip clip;
        float speed = 1f;
        float startTime;

        public void Play(AnimationClip anim, float speed = 1f)
        {
            clip = anim;
            this.speed = speed;
            startTime = Time.time;
        }

        // True while the clip told to play (or the given one) has not run its length at its speed.
        public bool IsPlaying(AnimationClip anim = null)
        {
            return clip != null && (anim == null || anim == clip) && (Time.time - startTime) * speed < clip.length;
        }
    }
}
