/*
 * Lets the user step through a list of strings with next and previous buttons, showing the current
 * one in a text box. passData or Start chooses the starting option. increment moves the position
 * and then refreshes the text, the button visibility and the tooltip, and currChosenText holds the
 * current choice for getText. When wrapAround is off, each button is hidden and its gamepad
 * element disabled at the matching end of the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TextPickerScript : MonoBehaviour {

	public List<string> textOptions = new List<string>();
	public TextMeshProUGUI textBox;
	private int currPos = 0;

	public string currChosenText = "";

	public bool wrapAround = false;		// text options can be endless loops or they can have a firm beginning and end.

	public Button nextButton;
	public Button prevButton;
	public CanvasGroup nextButtonCG;
	public CanvasGroup prevButtonCG;
	GamepadMenuElement nextMenuElement;
	GamepadMenuElement prevMenuElement;
	bool hidden = false;

	public TooltipScript tooltipScript;
	public List<string> optionTooltips = new List<string>();

	public string tooltipMoreString = "";
	public string tooltipLessString = "";

	// Start is called before the first frame update
	void Start() {
		// Start ends by selecting the option matching whatever currChosenText holds, or the first
		// option if it is empty.
		if (tooltipMoreString != "") {
			nextButton.GetComponent<ButtonGenericScript>().passData(tooltipMoreString);
		}
		if (tooltipLessString != "") {
			prevButton.GetComponent<ButtonGenericScript>().passData(tooltipLessString);
		}
		nextMenuElement = nextButton.GetComponent<GamepadMenuElement>();
		prevMenuElement = prevButton.GetComponent<GamepadMenuElement>();
		selectOption(currChosenText);
	}

	/// <summary>
	/// If a non-empty name matches no option, currPos keeps its previous value; updateText reads
	/// textOptions[currPos], so the list needs at least one entry.
	/// </summary>
	private void selectOption(string optionToSelect) {
		if (optionToSelect != "") {
			for (int i = 0; i < textOptions.Count; i++) {
				if (textOptions[i] == optionToSelect) {
					currPos = i;
					break;
				}
			}
		} else {
			currPos = 0;
		}
		updateText();
	}

	public void passData(List<string> newOptions, string startWithOptionSelected, string nextBtnName = null, string prevBtnName = null, List<string> _optionTooltips = null) {
		if (nextBtnName == null) {
			nextButton.GetComponent<ButtonGenericScript>().passData("Next");
		} else {
			nextButton.GetComponent<ButtonGenericScript>().passData(nextBtnName);
		}
		if (prevBtnName == null) {
			prevButton.GetComponent<ButtonGenericScript>().passData("Prev.");
		} else {
			prevButton.GetComponent<ButtonGenericScript>().passData(prevBtnName);
		}
		textOptions = newOptions;

		selectOption(startWithOptionSelected);
		configureButtons();

		// set the tooltip if it exists
		optionTooltips = _optionTooltips;
		// Tooltips are assigned after the option is selected, and setTooltip does nothing when the
		// list is null or shorter than currPos + 1.
		setTooltip();

	}

	public void increment(int byAmt) {
		Logger.Log("  running increment() within TextPickerScript; byAmt = " + byAmt + ", currPos is " + currPos);
		currPos += byAmt;
		// Without wrapping, the position is clamped and the click sound plays only when the move
		// stays in range: with 3 options at position 2, +1 gives 3, which is clamped back to 2
		// silently.
		if (!wrapAround) {
			if (currPos < 0) {
				currPos = 0;
			} else if (currPos > textOptions.Count-1) {
				currPos = textOptions.Count-1;
			} else {
				playSound("menuClick");
			}
		} else {
			// Wrapping jumps to the opposite end whatever the step size: with 3 options at
			// position 0, -2 gives -2, which becomes 2.
			if (currPos < 0) {
				currPos = textOptions.Count-1;
			} else if (currPos >= textOptions.Count) {
				currPos = 0;
			}
			playSound("menuClick");
		}

		Logger.Log("   new currPos: " + currPos);
		updateText();
		configureButtons();
		setTooltip();
	}

	private void updateText() {
		currChosenText = textOptions[currPos];
		textBox.text = currChosenText;
	}

	// if there is a tooltip, set it
	private void setTooltip() {
		if (tooltipScript != null && optionTooltips != null && optionTooltips.Count > currPos) {
			tooltipScript.setText(optionTooltips[currPos]);
		}
	}

	public void mousedOver() {
		// The tooltip is shown only while the picker is visible and the current option has a
		// tooltip entry.
		if (!hidden && optionTooltips != null && optionTooltips.Count > currPos) {
			tooltipScript.show();
		}
	}

	public void mousedOut() {
		tooltipScript.hide();
	}

	private void configureButtons() {
		bool showNextButton = true;
		bool showPrevButton = true;
		if (!wrapAround) {		// when it DOES wrap, you always show both buttons. otherwise...
			if (currPos >= textOptions.Count - 1) {      // increment by 1 because we start at 0, hence there are currChars.Count - 1 total slots
				showNextButton = false;
			}
			if (currPos <= 0) {
				showPrevButton = false;
			}
		}
		if (showNextButton) {
			nextButtonCG.alpha = 1;
			nextButtonCG.interactable = true;
			nextButtonCG.blocksRaycasts = true;
		} else {
			nextButtonCG.alpha = 0;
			nextButtonCG.interactable = false;
			nextButtonCG.blocksRaycasts = false;
		}
		if (showPrevButton) {
			prevButtonCG.alpha = 1;
			prevButtonCG.interactable = true;
			prevButtonCG.blocksRaycasts = true;
		} else {
			prevButtonCG.alpha = 0;
			prevButtonCG.interactable = false;
			prevButtonCG.blocksRaycasts = false;
		}

		configureMenuElements(showNextButton, showPrevButton);
	}

	private void configureMenuElements(bool showNextButton, bool showPrevButton) {
		// Null when the button has no GamepadMenuElement, since these are fetched in Start.
		if (nextMenuElement != null) {
			if (showNextButton) {
				nextMenuElement.enable();
			} else {
				nextMenuElement.disable();
			}
		}
		if (prevMenuElement != null) {
			if (showPrevButton) {
				prevMenuElement.enable();
			} else {
				prevMenuElement.disable();
			}
		}
	}

	public string getText() {
		return currChosenText;
	}

	/// <summary>
	/// Restores the text cleared by hide from currChosenText, which hide leaves unchanged.
	/// </summary>
	public void show() {
		updateText();
		configureButtons();
		hidden = false;
	}

	public void hide() {
		textBox.text = "";
		nextButtonCG.alpha = 0;
		nextButtonCG.interactable = false;
		nextButtonCG.blocksRaycasts = false;
		prevButtonCG.alpha = 0;
		prevButtonCG.interactable = false;
		prevButtonCG.blocksRaycasts = false;
		hidden = true;
	}

	void playSound(string sfxName) {
		if (SoundManager.player != null) {
			SoundManager.player.playSound(sfxName);
		}
	}
}
