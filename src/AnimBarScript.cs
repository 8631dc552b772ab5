/*
 * Animates a UI bar from one fill fraction to another, then tears itself down. passData sets the
 * start and end fractions, an optional frame delay and the appear animation. Update then runs each
 * frame: it counts down the delay, eases the bar toward its target and fires a one-time sparkle
 * burst when a full bar is nearly reached. Once scaling has stopped, it counts down destroyAfter
 * and then calls timeToDie. selfDestruct arms that countdown and, if asked, calls the
 * battlefield's displayLevelUp once, and pause freezes both Update and the animator.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AnimBarScript : MonoBehaviour
{
	public string type = "";

	public Transform referenceTransform;

	public Image animatingBar;

	public Image overlayBar;

	public Animator animator;

	public bool nowScaling;

	public bool paused;

	public bool allowDestruction = true;

	/// <summary>
	/// Counted in frames, not seconds, before scaling begins; Update lowers it once per unpaused
	/// frame.
	/// </summary>
	private int delay;

	private int counter;

	private float startScale;

	private float endScale;

	private float scaleMultiplier = 1f;

	private float animCounter;

	/// <summary>
	/// Lerp progress grows by deltaTime/animLength each frame, so the bar sits on its target after
	/// at most 4 seconds of scaling.
	/// </summary>
	private float animLength = 4f;

	public bool callDisplayLevelUpAfter;

	private BattlefieldScript battlefieldScript;

	public ParticleSystem2DScript particleSystem;

	public bool triggeredParticles;

	private Color overlayMaxColor = new Color(1f, 0.82f, 0.23f);

	private Color overlayMinColor = new Color(0.23f, 0.67f, 1f);

	public bool activated;

	public bool readyToDeactivate;

	/// <summary>
	/// -1 means no teardown is pending; 0 or more is the number of frames left before timeToDie.
	/// </summary>
	private int destroyAfter = -1;

	public void passData(int maxVal, int startVal, int endVal, int withDelay, bool animating, BattlefieldScript _battlefieldScript, Transform atTransform, float multiplyScaleBy, bool displayLevelUpsAfter)
	{
		battlefieldScript = _battlefieldScript;
		scaleMultiplier = multiplyScaleBy;
		activated = true;
		readyToDeactivate = false;
		if (atTransform != null)
		{
			referenceTransform = atTransform;
		}
		// Example: maxVal 100, startVal 40 and endVal 70 give 0.4 rising to 0.7. With maxVal 0 and
		// startVal 0 the division is NaN, which the next checks replace with a full bar.
		startScale = (float)startVal / (float)maxVal;
		endScale = (float)endVal / (float)maxVal;
		if (startScale > 1f)
		{
			startScale = 1f;
		}
		else if (float.IsNaN(startScale))
		{
			startScale = 1f;
		}
		if (endScale > 1f)
		{
			endScale = 1f;
		}
		else if (endScale < 0f)
		{
			endScale = 0f;
		}
		animatingBar.rectTransform.localScale = new Vector2(startScale, 1f);
		if (animating)
		{
			callDisplayLevelUpAfter = displayLevelUpsAfter;
			delay = withDelay;
			nowScaling = true;
			if (delay > 0)
			{
				// While delayed, the bar is hidden by a zero scale with its animator off; Update
				// restores both once the delay runs out.
				base.gameObject.transform.localScale = new Vector3(0f, 0f, 0f);
				animator.enabled = false;
			}
			else
			{
				base.gameObject.transform.localScale = new Vector3(scaleMultiplier, scaleMultiplier, scaleMultiplier);
			}
			// Clearing first drops any Appear trigger still pending from an earlier call before
			// setting it again.
			animator.ResetTrigger("Appear");
			animator.SetTrigger("Appear");
		}
		else
		{
			animator.SetTrigger("Static");
		}
	}

	private void selfDestruct()
	{
		if (activated)
		{
			if (triggeredParticles)
			{
				// A bar that fired sparkles waits 30 extra frames before timeToDie; otherwise
				// timeToDie runs on the next Update.
				destroyAfter = 30;
			}
			else
			{
				destroyAfter = 0;
			}
			nowScaling = false;
			if (callDisplayLevelUpAfter && battlefieldScript != null)
			{
				battlefieldScript.displayLevelUp();
				callDisplayLevelUpAfter = false;
			}
		}
	}

	private void timeToDie()
	{
		if (allowDestruction)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			// The object stays alive but invisible; this needs a CanvasGroup on the same object.
			base.gameObject.GetComponent<CanvasGroup>().alpha = 0f;
		}
		readyToDeactivate = true;
	}

	public void pause(bool shouldPause)
	{
		paused = shouldPause;
		if (!shouldPause)
		{
			animator.speed = 1f;
		}
		else
		{
			animator.speed = 0f;
		}
	}

	private void showSparkles()
	{
		Particle2DSpawnData particle2DSpawnData = new Particle2DSpawnData();
		particle2DSpawnData.usePreset("SparkleBurst");
		particle2DSpawnData.particleSets[0].soundEffect = "Level Up Chimes";
		if (battlefieldScript != null)
		{
			// Wider velocity ranges are used when the bar belongs to a battlefield.
			particle2DSpawnData.particleSets[0].xVel.Set(-8f, 40f);
			particle2DSpawnData.particleSets[0].yVel.Set(-50f, 50f);
		}
		else
		{
			particle2DSpawnData.particleSets[0].yVel.Set(-12f, 12f);
		}
		particleSystem.passData(new List<Particle2DSpawnData> { particle2DSpawnData }, scaleMultiplier);
		particleSystem.startSystem();
		triggeredParticles = true;
	}

	public void destroyParticles()
	{
		particleSystem.destroyParticles();
	}

	private void Update()
	{
		if (paused || !activated)
		{
			return;
		}
		if (delay > 0)
		{
			delay--;
			return;
		}
		if (nowScaling)
		{
			counter++;
			base.gameObject.transform.localScale = new Vector3(scaleMultiplier, scaleMultiplier, scaleMultiplier);
			animator.enabled = true;
			Vector2 localScale = animatingBar.rectTransform.localScale;
			Vector2 vector = new Vector2(endScale, 1f);
			// The lerp starts from the current scale, not the original start, so the bar moves
			// fastest at first and slows near endScale.
			animCounter += Time.deltaTime / animLength;
			animatingBar.rectTransform.localScale = Vector2.Lerp(localScale, vector, animCounter);
			// Magnitudes of (x, 1) are compared. Example: endScale 1 and current 0.99 give 1.40716
			// against 1.41421, a gap of about 0.007, which is under the 0.01 sparkle threshold but
			// not under the 0.0008 finish threshold.
			if (Mathf.Abs(localScale.magnitude - vector.magnitude) < 0.0008)
			{
				if (endScale == 0f)
				{
					animatingBar.rectTransform.localScale = new Vector2(0f, 1f);
				}
				else
				{
					animatingBar.rectTransform.localScale = vector;
				}
				nowScaling = false;
			}
			else if (!triggeredParticles && endScale == 1f && particleSystem != null && Mathf.Abs(localScale.magnitude - vector.magnitude) < 0.01)
			{
				showSparkles();
			}
		}
		else if (destroyAfter > -1)
		{
			// At 0 timeToDie runs and the decrement leaves -1, so it runs once; a start value of
			// 30 makes it run on the 31st frame.
			if (destroyAfter == 0)
			{
				timeToDie();
			}
			destroyAfter--;
		}
	}
}
