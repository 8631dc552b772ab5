/*
 * Drives one menu button. passData sets the label and tooltip text through Util.processText,
 * resets the gray and red states, and clears any pending messages; the pointer and click handlers
 * then read those fields. A click on an active button passes runsScript to the cut-scene script,
 * either directly or behind a yes/no window when a yes/no message is set. A click on a grayed-out
 * button shows errorMsg instead, and a click on a redded-out button does nothing. Gray and red
 * both set the image color, so whichever of grayOut or redOut is called last decides the tint.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

public class MenuButtonScript : MonoBehaviour 
{	
	public CutSceneScript cutSceneScript;
	public CanvasGroup canvasGroup;
	public Image buttonImg;
	public TextMeshProUGUI buttonTxt;
	public GameObject tooltip;

	private bool mousedOffButtonPostTooltip = true;
	private TooltipScript toolTipScript;

	private string errorMsg;
	private string yesNoMsg;
	private string buttonExplanation;
	private string runsScript;
	private bool passedData = false;
	private bool isGrayedOut = false;
	private bool isReddedOut = false;

	//variables for button states	
	private Color whiteBase = new Color(1f, 1f, 1f, 1f);
	private Color grayedOut = new Color(0.8f, 0.8f, 0.8f, 0.4f);
	private Color highlighted = new Color(0.9f, 0.9f, 0.9f, 1f);


	//initialize the buttonTxt
	public void passData(string buttonName, string buttonExplanatoryTxt, string runsOnClick, List<LoadedCharacter> loadedCharacters) {
		if (buttonName != null) {
			buttonTxt.text = Util.processText(buttonName, new DialogueInfo(), false, loadedCharacters);
		}
		if (buttonExplanatoryTxt != null) {
			buttonExplanation = Util.processText(buttonExplanatoryTxt, new DialogueInfo(), false, loadedCharacters);
		}
		if (runsOnClick != null) {
			runsScript = runsOnClick;
		}

		// The tooltip component is fetched only when a name and an explanation exist.
		// buttonExplanation keeps its earlier value when the new argument is null, so a reused
		// button can still show an old explanation.
		if (tooltip != null && buttonName != null && buttonExplanation != null) { 
			toolTipScript = tooltip.GetComponent<TooltipScript>();
		}
		if (toolTipScript != null) { 
			if (buttonExplanation != null) {
				toolTipScript.setText(buttonExplanation);
			} else {
				toolTipScript = null;
			}
		}

		// Both calls end on whiteBase, so the button starts active. Both messages are then
		// cleared, which means setErrorMsg and setYesNoMsg only take effect when they are called
		// after passData.
		grayOut(false);
		redOut(false);
		errorMsg = null;
		yesNoMsg = null;
		passedData = true;
	}

	public void setErrorMsg(string msg) {
		errorMsg = msg;
	}

	public void setYesNoMsg(string msg) {
		yesNoMsg = msg;
	}

	public void grayOut(bool shouldGrayOut) {
		isGrayedOut = shouldGrayOut;
		if (isGrayedOut) {
			buttonImg.color = grayedOut;
		} else {
			buttonImg.color = whiteBase;
		}
	}

	public void redOut(bool shouldRedOut) {
		isReddedOut = shouldRedOut;
		if (isReddedOut) {
			buttonImg.color = Util.reddedOut;
		} else {
			buttonImg.color = whiteBase;
		}
	}

	public void show() {
		canvasGroup.alpha = 1f;
		canvasGroup.interactable = true;
		canvasGroup.blocksRaycasts = true;
	}

	public void hide() {
		canvasGroup.alpha = 0f;
		canvasGroup.interactable = false;
		canvasGroup.blocksRaycasts = false;
	}

	private void createTooltip() {
		if (toolTipScript == null && tooltip != null) { 
			toolTipScript = tooltip.GetComponent<TooltipScript>();
		}
		if (toolTipScript != null) {
			toolTipScript.show();
		}	
	}

	public void mousedOver() {
		// The flag stops repeated mouse-over events from showing the tooltip again until mousedOut
		// has hidden it.
		if (mousedOffButtonPostTooltip) {
			createTooltip();
			mousedOffButtonPostTooltip = false;
		}
		if (!isGrayedOut) {
			buttonImg.color = highlighted;
		}
	}

	public void mousedOut() {
		if (toolTipScript != null) { 
			toolTipScript.hide();
			mousedOffButtonPostTooltip = true;
		}
		if (!isGrayedOut) {
			buttonImg.color = whiteBase;
		}
	}

	public void buttonClicked() {
		if (!isGrayedOut) {
			if (!isReddedOut) {
				if (yesNoMsg == null) {
					Logger.Log("   >> clicked menu button: "+ buttonTxt.text +"; runsScript " + runsScript);
					playSound ("menuClick");
					cutSceneScript.runScripts(new List<string>() { runsScript }, new DialogueInfo());
				} else {
					Logger.Log("should launch a yesNoWindow with msg " + yesNoMsg);
					playSound ("menuClick");
					cutSceneScript.showYesNoWindowForMenu(yesNoMsg, runsScript);
				}
				if (toolTipScript != null) { 
					toolTipScript.hide();
				}
			}
		} else {
			Logger.Log("should display error msg " + errorMsg);
			playSound ("menuError");
			cutSceneScript.showErrorForMenu(errorMsg);
			
		}
	}

	public void playSound(string soundName) {
		if (SoundManager.player != null) {
			SoundManager.player.playSound(soundName);
		}
	}
}
