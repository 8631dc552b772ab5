/*
 * Swaps and tints a full-screen background made of two images. newBackground puts the new sprite
 * and color on the transitioner image at zero alpha, then may fire the Animator's Transition
 * trigger. completeTransition copies the transitioner's sprite and color, at full alpha, back onto
 * the main image. Without a transition, the main image is updated at once.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BackgroundScript : MonoBehaviour
{
    Animator animator;

    public RectTransform backgroundTransform;

    public Image background;
    public Image backgroundTransitioner;

    public void resizeBG () {
        // On a 16:10 display the image is scaled up by 12% on both axes. Every other ratio resets
        // the scale to 1.
        if (Util.displayRatio == "16:10") {
            backgroundTransform.localScale = new Vector3(1.12f, 1.12f, 1f);
        }
        else {
            backgroundTransform.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    public void newBackground (Sprite newSprite, Color newColor, bool transition)
    {
        Logger.Log("running newBackground() in BackgroundScript; transition = " + transition);
        resizeBG ();
        if (newSprite != null) {
            background.color = newColor;
            if (transition == false) {
                background.sprite = newSprite;
                backgroundTransitioner.sprite = newSprite;
            } else {
                backgroundTransitioner.sprite = newSprite;
            }
        } else {
            // With no new sprite, a transition reuses the current sprite, so only the color
            // changes. Without a transition, only the tint is applied.
            if (transition == true) {
                backgroundTransitioner.sprite = background.sprite;
            } else {
                background.color = newColor;
            }
        }

        // The transitioner always starts fully transparent in the new color, even when no
        // transition is played.
        Color tempColor = newColor;
        tempColor.a = 0f;
        backgroundTransitioner.color = tempColor;

        if (transition == true)
        {
            playTransitionAnim();
        }
    }

    public void tintBackground (Color newColor) {
        background.color = newColor;
        backgroundTransitioner.color = newColor;
    }

    public void playTransitionAnim()
    {
        Logger.Log("running playTransitionAnim()!");

        // The Animator is fetched on first use and cached.
        if (animator == null) {
            animator = gameObject.GetComponent<Animator>();
        }
        // Resetting first clears any pending trigger, so the transition is queued only once.
        animator.ResetTrigger("Transition");
        animator.SetTrigger("Transition");
    }

    public void completeTransition() {
        background.sprite = backgroundTransitioner.sprite;

        Color tempColor = backgroundTransitioner.color;
        tempColor.a = 1f;
        background.color = tempColor;
    }
}
