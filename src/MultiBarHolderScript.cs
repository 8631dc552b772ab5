/*
 * Holds one unit's floating bars, a static health bar plus animated morale, experience, health and
 * energy bars, and shows whichever one activateBar names by making its CanvasGroup visible and
 * passing it values. Once an animated bar is activated, Update polls on every fifth unpaused frame
 * and destroys the whole object when each animated bar is either not activated or ready to
 * deactivate. The static health bar instead sets the holder paused and does not start that check.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiBarHolderScript : MonoBehaviour
{
	public int associatedWithUnit = -1;
	public Transform referenceTransform;
	
	public Canvas displayCanvas;
	public CanvasGroup hpBarStaticCG;
	public CanvasGroup moraleBarCG;
	public CanvasGroup expBarCG;
	public CanvasGroup hpBarCG;
	public CanvasGroup enBarCG;
	public StaticBarScript hpBarStaticScript;
	public AnimBarScript moraleBarScript;
	public AnimBarScript expBarScript;
	public AnimBarScript hpBarScript;
	public AnimBarScript enBarScript;
	
	/// <summary>
	/// Frames left until the next lifespan check; it is reset to 5 after each check.
	/// </summary>
	private int deathCheckCount = 5;
	private bool hasActivatedABar;
	private bool isDisplayingLevelUp;
	private bool paused;

	public void activateBar(string barType, int maxVal, int startVal, int endVal,
		BattlefieldScript battlefieldScript, Transform atTransform, bool displayLevelUpsAfter)
	{
		// Keeps the first transform it is given, so later calls do not replace it.
		if(referenceTransform == null)
			referenceTransform = atTransform;
		isDisplayingLevelUp = false;
		// The static bar sets paused, which stops Update from polling, and it does not mark a bar
		// as activated.
		if(barType == "Health Static" && hpBarStaticScript != null)
		{
			hpBarStaticCG.alpha = 1f;
			hpBarStaticScript.passData(maxVal, startVal, 1.5f);
			paused = true;
			return;
		}
		if(barType == "Morale")
		{
			moraleBarCG.alpha = 1f;
			moraleBarScript.passData(maxVal, startVal, endVal, 0, true, battlefieldScript, null, 1.5f, false); // display it immediately (0 seconds)
			hasActivatedABar = true;
			return;
		}
		if(barType == "Experience")
		{
			expBarCG.alpha = 1f;
			// Passes displayLevelUpsAfter through to the bar and mirrors it in
			// isDisplayingLevelUp.
			expBarScript.passData(maxVal, startVal, endVal, 10, true, battlefieldScript, null, 1.5f, displayLevelUpsAfter);
			isDisplayingLevelUp = displayLevelUpsAfter;
			hasActivatedABar = true;
			return;
		}
		if(barType == "Health")
		{
			hpBarCG.alpha = 1f;
			hpBarScript.passData(maxVal, startVal, endVal, 0, true, battlefieldScript, null, 1.5f, false); // display it immediately (0 seconds)
			hasActivatedABar = true;
			return;
		}
		// Energy is the last handled type; any other barType shows no bar.
		if(barType == "Energy")
		{
			enBarCG.alpha = 1f;
			enBarScript.passData(maxVal, startVal, endVal, 0, true, battlefieldScript, null, 1.5f, false); // display it immediately (0 seconds)
			hasActivatedABar = true;
			return;
		}
		
		
		
	}
	
	public void setCamera(Camera useCamera)
	{
		displayCanvas.worldCamera = useCamera;
	}
	
	public void hideBar()
	{
		hpBarStaticCG.alpha = 0f;
	}
	
	/// <summary>
	/// Forwards the pause only to bars currently visible (alpha above 0), while the holder's own
	/// flag halts the lifespan countdown.
	/// </summary>
	public void pause(bool shouldPause)
	{
		paused = shouldPause;
		if(moraleBarCG.alpha > 0)
			moraleBarScript.pause(shouldPause);
		if(expBarCG.alpha > 0)
			expBarScript.pause(shouldPause);
		if(hpBarCG.alpha > 0)
			hpBarScript.pause(shouldPause);
		if(enBarCG.alpha > 0)
			enBarScript.pause(shouldPause);
	}
	
	public bool isLevelUpQueued()
	{
		return expBarScript.callDisplayLevelUpAfter;
	}
	
	private void selfDestruct()
	{
		// The experience bar's particles are destroyed explicitly before the game object is.
		expBarScript.destroyParticles();
		Destroy(gameObject);
	}
	
	private void Update()
	{
		if(hasActivatedABar && !paused)
		{
			deathCheckCount--;
			// With the count starting at 5, the check runs on every fifth frame in which a bar is
			// active and the holder is not paused.
			if(deathCheckCount == 0)
			{
				deathCheckCount = 5;
				// check self for lifespan
				if(!moraleBarScript.activated || moraleBarScript.readyToDeactivate)
				{
					if(!expBarScript.activated || expBarScript.readyToDeactivate)
					{
						if(!hpBarScript.activated || hpBarScript.readyToDeactivate)
						{
							if(!enBarScript.activated || enBarScript.readyToDeactivate)
							{
								selfDestruct();
							}
						}
					}
				}
			}
		}
	}
}
