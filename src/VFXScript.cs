/*
 * Plays one visual-effect animation on a sprite, can slide it toward a target point, and reports
 * back to the battlefield when it ends. startAnim starts the sprite clip and looks up the clip's
 * length in the Animator's controller. Only when that lookup succeeds does it arm the effect and
 * hand off to moveVFX, whose speed depends on that length. Update then moves the object each frame
 * until it arrives, waits for the sprite animation to stop, and calls finishAnim, which notifies
 * BattlefieldScript with the reference name. Callers poll isDone to learn when both movement and
 * animation have ended.
 */
using UnityEngine;

public class VFXScript : MonoBehaviour
{
    BattlefieldScript battlefieldScript;
    public GameObject vfxHolder;
    public GameObject vfxAnim;
    public PowerTools.SpriteAnim spriteAnim;
    public Animator animator;
    public SpriteRenderer spriteRenderer;
    public GameObject pointLight;

    string refName = "";
    string clipName = "";
    string clipType = "";
    /// <summary>
    /// Stays at 10 seconds until startAnim finds the clip in the Animator. moveVFX divides by it,
    /// so a call made before that lookup uses 10.
    /// </summary>
    float clipLength = 10f;
    Color defaultTint = Color.white;
    public Color glowColor = Util.whiteBase;
    public string currAnim = "";
    public bool animating = true;
    bool animStarted;
    float speedFactor = 1f;

    public int yCoordinate;
    public bool moving;
    float moveSpeed = 8f;
    /// <summary>
    /// When the effect is closer than this to its target, Update snaps it onto the target and stops
    /// moving it.
    /// </summary>
    float snapDist = 0.07f;
    float prevDist;
    float moveDist;
    float fullDist;

    Vector3 startPos = new Vector3();
    Vector3 moveTargetPos = new Vector3();

    /// <summary>
    /// Needs animator, spriteRenderer and vfxHolder assigned; spriteAnim is optional. animScale
    /// scales the holder in x and y only and keeps z at 1.
    /// </summary>
    public void startAnim(BattlefieldScript _battlefieldScript, string animationName, string animationType, string referenceName,
        Color _glowColor, Vector3 targetPos, bool moves, float distanceToMove, float animScale)
    {
        Logger.Log("running startAnim() in VFXScript; animationName = " + animationName + "; referenceName = " + referenceName);

        bool foundAnim = false;

        refName = referenceName;
        if (spriteAnim != null)
        {
            battlefieldScript = _battlefieldScript;
            float speedFactor = 1f;
            AnimationClip spriteClip = loadAnimationClip(animationName);
            if (spriteClip != null)
            {
                spriteAnim.Play(spriteClip, speedFactor);
            }
            vfxHolder.transform.localScale = new Vector3(animScale, animScale, 1f);
        }


        // This lookup is what arms the effect. If no clip name matches, animStarted stays false
        // and Update never moves or finishes this effect.
        foreach (AnimationClip clip in animator.runtimeAnimatorController.animationClips)
        {
            if (clip.name == animationName)
            {
                clipLength = clip.length;
                clipName = animationName;
                clipType = animationType;
                foundAnim = true;
                break;
            }
        }

        if (foundAnim)
        {
            glowColor = _glowColor;
            spriteRenderer.material.SetColor("_GlowColor", glowColor);
            currAnim = animationName;

            animStarted = true;

            // fullDist has to be set before moveVFX runs, because moveVFX derives the speed from
            // it.
            if (moves)
            {
                fullDist = distanceToMove;
                moveVFX(targetPos);
            }
        }
    }

    private AnimationClip loadAnimationClip(string animName)
    {
        string filePath = "VFX/Anims/" + animName;
        Logger.Log("    running loadAnimationClip()! loading AnimationClip from filePath " + filePath);
        AnimationClip clip = Resources.Load(filePath) as AnimationClip;
        if (clip == null)
        {
            Logger.Log("     ERROR: VFX/Anims/" + animName + " not found");
        }

        return clip;
    }

    public void moveVFX(Vector3 targetPos)
        {
        Logger.Log("running moveVFX() in VFXScript");
        startPos = transform.gameObject.transform.position;
        moveTargetPos = targetPos;
        Logger.Log("  ** current VFX " + clipName + " position: x " + startPos.x + ", y " + startPos.y + ", z " + startPos.z);
        Logger.Log("  >> target VFX " + clipName + " position: x " + moveTargetPos.x + ", y " + moveTargetPos.y + ", z " + moveTargetPos.z);
        moving = true;

        // The speed makes the trip last about as long as the clip, clamped to 2..18 units per
        // second. For example, 6 units over a 0.5 s clip gives 12. One unit over a 1 s clip gives
        // 1, which is raised to 2.
        moveSpeed = fullDist / clipLength;
        if (moveSpeed < 2f)
        {
            moveSpeed = 2f;
        }
        else if (moveSpeed > 18f)
        {
            moveSpeed = 18f;
        }
        Logger.Log("  == total distance to move is " + fullDist + "; clipLength = " + clipLength + "; base moveSpeed = " + moveSpeed);


        moveSpeed *= speedFactor;
        Logger.Log("  && multiplied by speedFactor " + speedFactor + ", moveSpeed is now " + moveSpeed + "!");
    }

    /// <summary>
    /// The animStarted check means an effect that never armed sends no callback. Clearing animating
    /// is what lets isDone return true once movement has ended.
    /// </summary>
    public void finishAnim()
    {
        if (animStarted)
        {
            Logger.Log("running finishAnim() in VFXScript; marking " + currAnim + " animation completed, checking for OnDeath match with refName " + refName);
            animating = false;
            battlefieldScript.triggerAttackFX(refName);
        }
    }

    public bool isDone()
    {
        bool done = false;
        if (animating == false && moving == false)
        {
            done = true;
        }

        return done;
    }

    void Update()
    {
        if (animStarted && animating)
        {
            if (moving)
            {
                // The distance before the step is kept so the check below can also stop the move
                // if a step ends farther from the target than it began.
                prevDist = Vector3.Distance(transform.gameObject.transform.position, moveTargetPos);
                transform.gameObject.transform.position = Vector3.MoveTowards(transform.gameObject.transform.position,
                    moveTargetPos, moveSpeed * Time.deltaTime);

                moveDist = Vector3.Distance(transform.gameObject.transform.position, moveTargetPos);
                if (moveDist < snapDist || moveDist > prevDist)
                {
                    transform.gameObject.transform.position = moveTargetPos;
                    moving = false;
                }
            }
            else
            {
                // The end of the animation is checked only after movement is over, so the callback
                // waits for arrival even if the sprite clip finished first.
                if (!spriteAnim.IsPlaying())
                {
                    finishAnim();
                }
            }
        }
    }
}
