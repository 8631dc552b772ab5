/*
 * Shows a message over the screen and fades it by stepping a CanvasGroup's alpha in Update, with
 * setText starting a fade-in and an optional timed fade-out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class TextOverlayScript : MonoBehaviour {

	public bool hiddenForMenu = false;

	public TextMeshProUGUI overlayText;
	public CanvasGroup overlayCG;
	
	List<string> allMessages = new List<string>();

	bool autoFadeOut = false;
	private int animPhase = 0; //	0 = no anim, 1 = fading in, 2 = fading out
	bool canFadeIn = true;

	private float fadeOutTime;

	private Coroutine fadeTimerCoroutine = null;

	/// <summary>
	/// A killAfter at or below 0 keeps the text up, and values between 0 and 1 are raised to one
	/// second; any pending fade-out is cancelled first.
	/// </summary>
	public void setText(string text, float killAfter) {

		if (fadeTimerCoroutine != null) {
			StopCoroutine(fadeTimerCoroutine);
		}

		overlayText.text = text;
		playFadeAnim(true);

		if (killAfter > 0) {

			if (killAfter < 1) {
				fadeOutTime = 1;
			} else {
				fadeOutTime = killAfter;
			}

			autoFadeOut = true;

			fadeTimerCoroutine = StartCoroutine(waitToFadeOut());

		} else {
			autoFadeOut = false;
		}

	}

	IEnumerator waitToFadeOut() {
		yield return new WaitForSeconds(fadeOutTime);
		playFadeAnim(false);
	}

	

	public void playFadeAnim(bool fadeIn = false) {
		
		// when fadeIn is true, play fade in. else, play fade out.
		if (!fadeIn) {
			animPhase = 2;
			hiddenForMenu = false;
		} else {
			if (canFadeIn || fadeOutTime == 0) {
				animPhase = 1;
			}
		}
	}

	public void hideForMenu() {
		if (overlayCG.alpha > 0) {
			playFadeAnim(false);
			// Set after playFadeAnim, since a fade-out clears hiddenForMenu.
			hiddenForMenu = true;
		}
	}

	public void closedMenu() {
		if (hiddenForMenu) {
			playFadeAnim(true);
			hiddenForMenu = false;
		}
	}

	// Update is called once per frame
	void Update() {
		
		// Alpha changes by a fixed step each frame, 0.12 in and 0.15 out, so a full fade-in takes
		// about nine frames whatever the frame rate.
		if (animPhase == 1) {
			if (overlayCG.alpha < 1) {
				overlayCG.alpha += 0.12f;
			} else {
				overlayCG.alpha = 1.0f;
				animPhase = 0;
			}
		} else if (animPhase == 2) {
			if (overlayCG.alpha > 0) {
				overlayCG.alpha -= 0.15f;
			} else {
				overlayCG.alpha = 0;
				animPhase = 0;
			}
		}
	}
}
