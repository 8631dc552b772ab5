/*
 * Wraps an Animator with Appear, FadeIn and Disappear triggers, and uses isShowing so each trigger
 * fires only when the shown state actually changes. All pending triggers are reset first, so an
 * earlier unconsumed trigger cannot fire afterward. Appear clears finishedAppearing and
 * markFinishedAppearing sets it, while FadeIn and Disappear set it at once.
 */
using UnityEngine;

public class MenuHolderScript : MonoBehaviour {
	public string holdsMenu = "";

	private Animator animator;
	private AnimatorClipInfo[] clipInfo;

	public bool isShowing = false;
	public bool finishedAppearing = false;

	public void playAppearAnim() {
		// The Animator is looked up on the first call to any of the three play methods.
		if (animator == null) {
			animator = gameObject.GetComponent<Animator>();
		}
		clipInfo = animator.GetCurrentAnimatorClipInfo(0);
		if (!isShowing) {
			finishedAppearing = false;
			resetTriggers();
			animator.SetTrigger("Appear");
			isShowing = true;
		}
	}

	public void markFinishedAppearing() {
		finishedAppearing = true;
		Logger.Log ("   " + holdsMenu + " MenuHolder finishedAppearing = " + finishedAppearing.ToString());
	}

	public void playFadeInAnim() {
		if (animator == null) {
			animator = gameObject.GetComponent<Animator>();
		}
		clipInfo = animator.GetCurrentAnimatorClipInfo(0);
		if (!isShowing) {
			resetTriggers();
			animator.SetTrigger("FadeIn");
			isShowing = true;
			finishedAppearing = true;
		}
	}

	public void playDisappearAnim() {
		if (animator == null) {
			animator = gameObject.GetComponent<Animator>();
		}
		clipInfo = animator.GetCurrentAnimatorClipInfo(0);
		if (isShowing) {
			resetTriggers();
			animator.SetTrigger("Disappear");
			isShowing = false;
			finishedAppearing = true;
		}
	}

	private void resetTriggers() {
		animator.ResetTrigger("Appear");
		animator.ResetTrigger("FadeIn");
		animator.ResetTrigger("Disappear");
	}
}
