using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class AudioBrowserSlotScript : MonoBehaviour
{
	//I pass variables to this script for easier use in multiple places -- would much rather do this than store copy button/sprite sets
	public string slotType = "";
	public AudioBrowserScript audioBrowserScript;
	public int num;
	public TextMeshProUGUI nameText;
	public CanvasGroup cg;
	public Button button;

	public void passData(string slotName) {
		nameText.text = slotName;
	}

	//if user clicks on slot, we pass the click on to the audio browser
	public void clickedOpen() {
		// slotType is passed on as the action; any action without "Play" in it is treated as
		// choosing the sound.
		audioBrowserScript.clickedSlot(slotType, num);
	}

	public void clickedPlay() {
		audioBrowserScript.clickedSlot("Play " + slotType, num);
	}

	public void setColor(Color toColor) {
		button.image.color = toColor;
	}

	public void show() {
		cg.alpha = 1;
		cg.interactable = true;
		cg.blocksRaycasts = true;
	}

	public void hide() {
		cg.alpha = 0;
		cg.interactable = false;
		cg.blocksRaycasts = false;
	}
}
