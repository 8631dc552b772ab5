using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.IO;

public class AudioBrowserScript : MonoBehaviour
{
	//I pass variables to this script for easier use in multiple places -- would much rather do this than store copy button/sprite sets
	public string soundType = "";
	List<string> allowFileExtensions = new List<string> {".ogg"};
	public string titleString = "";
	public CanvasGroup audioWindowCG;
	public TextMeshProUGUI titleText, editorText;
	public TMP_InputField attachedField;
    public AudioBrowserSlotScript btn0, btn1, btn2, btn3, btn4, btn5, btn6, btn7, btn8, btn9, btn10, btn11, btn12, btn13, btn14;
	private List<AudioBrowserSlotScript> buttons = new List<AudioBrowserSlotScript>();
	private List<string> soundNames;
	private List<bool> loadAllowedForSound;
	public string auditioningMusic = "";
	public string auditioningLoop = "";

	//this script handles showing a window to the player, where they can select music, loops, and other audio
	private int audioPage = 0, audioTotalPages = 1;
	private int filesPerPage = 15;
	public NumberPickerScript pagePicker;
	string selectedFile = "";

	void populateButtonLists() {
		//we only need to populate the buttons once
		if (buttons.Count == 0) {
			buttons.Add(btn0);
			buttons.Add(btn1);
			buttons.Add(btn2);
			buttons.Add(btn3);
			buttons.Add(btn4);
			buttons.Add(btn5);
			buttons.Add(btn6);
			buttons.Add(btn7);
			buttons.Add(btn8);
			buttons.Add(btn9);
			buttons.Add(btn10);
			buttons.Add(btn11);
			buttons.Add(btn12);
			buttons.Add(btn13);
			buttons.Add(btn14);
		}
	}

	public void swapSoundType(string toType) {
		soundType = toType;
		audioPage = 0;
		Logger.Log("running swapSoundType(); new soundType = " + soundType + "!");

		if (soundType == "Sound") {
			titleString = "Browse Sound Effects";
		} else if (soundType == "Loop") {
			titleString = "Browse Sound Loops";
		} else if (soundType == "Music") {
			titleString = "Browse Music";
		}

		getAudioFiles();
	}

	private void getAudioFiles() {
		Logger.Log("   finding all audio files of type " + soundType + "!");
		// getAudioFiles rebuilds both lists together, so loadAllowedForSound[i] always matches
		// soundNames[i].
		soundNames = soundNames = Util.getAssetNames(soundType);
		loadAllowedForSound = new List<bool>();
		//I need to populate the list of loadAllowedForSound to be sure it has the same # of entries as soundNames
		for (int a = 0; a < soundNames.Count; a++) {
			loadAllowedForSound.Add(true);
		}

		//next, I get custom file names and append them (if any exist)
		string testPath = Util.getCustomContentPath("Custom Campaigns/" + Util.currCampaign + "/" + soundType + "/");
		Logger.Log("      dir = " + testPath);
		if (Directory.Exists(testPath)) {
			string[] fileNames = Directory.GetFiles(testPath);
			foreach (string path in fileNames) {
				// Custom files are listed even with the wrong extension, but they are flagged so
				// they cannot be played or chosen.
				int extPos = path.LastIndexOf('.');
				string ext = path.Substring(extPos);
				Logger.Log("   found extension " + ext + " for file " + path);
				// Both the folder and the extension are removed with Replace, so the same text
				// appearing elsewhere in the path would also be removed.
				string newName = "Custom/" + path.Replace(testPath, "").Replace(ext, "");
				soundNames.Add(newName);
				if (Util.isStringInList(allowFileExtensions, ext)) {
					loadAllowedForSound.Add(true);
				} else {
					loadAllowedForSound.Add(false);
				}
			}
		}
		for (int a = 0; a < soundNames.Count; a++) {
			Logger.Log("    - " + soundNames[a]);
		}
	}
	
	public void showSounds() {
		populateButtonLists();
		getAudioFiles();
		// The division is integer division done before the ceiling, so 31 names at 15 per page
		// gives 2, which is also used as the highest page index.
		audioTotalPages = Mathf.CeilToInt( soundNames.Count / filesPerPage );
		pagePicker.passData(audioPage, "0-" + audioTotalPages, 5, "Next", "Prev.");
		configureSoundButtons();
	}

	void configureSoundButtons() {
		Logger.Log("   showing audio files, page " + audioPage + "; buttons.Count = " + buttons.Count);
		// Page p shows names p*15 to p*15+14, and buttons past the end of the list are hidden.
		int firstSoundOnPage = audioPage * filesPerPage;
		for (int a = 0; a < filesPerPage; a++) {
			int currFileNum = firstSoundOnPage + a;

			if (currFileNum < soundNames.Count) {
				buttons[a].show();
				buttons[a].nameText.text = soundNames[currFileNum];
				Logger.Log("      a = " + a + "; currFileNum = " + currFileNum + ", " + soundNames[currFileNum]);

				if (loadAllowedForSound[currFileNum]) {
                    buttons[a].setColor(Util.whiteBase);
				} else {
					buttons[a].setColor(Util.whiteBase);
					buttons[a].nameText.text = "[X] " + buttons[a].nameText.text;
				}
				
			} else {
				buttons[a].hide();
			}
		}
	}

	public void incrementWindowPage() {
		audioPage = pagePicker.getValue();
		// This rejects pages whose first index falls past the end of the list, so on an exact
		// multiple of 15 the last, empty page is refused.
		if (audioPage >= 0 && (audioPage * filesPerPage) < soundNames.Count ) {//if the player is on the upper boundary, we don't want to page down further
			configureSoundButtons();
			playSound("menuClick");
		} else {
			playSound("menuError");
		}
	}

	//this func either plays the sound in a slot, or passes the selection on to the attached field
	public void clickedSlot(string actionType, int clickedButtonNum) {
		// clickedButtonNum is the slot's position on the page, which is added to the page offset.
		int absoluteSoundPos = (audioPage * filesPerPage) + clickedButtonNum;
		Logger.Log("clickedSlot(); actionType = " + actionType + ", clickedButtonNum = " + clickedButtonNum + ", soundPos = " + absoluteSoundPos);

		if (absoluteSoundPos < soundNames.Count) {
			if (loadAllowedForSound[absoluteSoundPos] == false) {
				selectedFile = "";
                editorText.text = "Invalid content type! Ensure that file has " + ".ogg" + " extension.";
				playSound("menuError");
			} else if (actionType.Contains("Play")) {
				Logger.Log("   detected a Play type action! soundType = " + soundType + "; playing " + soundNames[absoluteSoundPos]);
				if (soundType == "Music") {
					playMusic(soundNames[absoluteSoundPos]);
					auditioningMusic = soundNames[absoluteSoundPos];
				} else if (soundType == "Loop") {
					playLoop(soundNames[absoluteSoundPos]);
					auditioningLoop = soundNames[absoluteSoundPos];
				} else {
					playSound(soundNames[absoluteSoundPos]);
				}
			} else//assume it's an action to choose a sound
			{
				Logger.Log("   detected a choose type action! soundType = " + soundType + "; selecting " + soundNames[absoluteSoundPos]);
				attachedField.text = soundNames[absoluteSoundPos];
				playSound("menuSelect");
			}
		}
	}

	public string getSceneName() {
		return selectedFile;
	}

	public void playSound(string soundName) {
		if (SoundManager.player != null) {
			SoundManager.player.playSound(soundName);
		}
	}
	public void playLoop(string soundName) {
		if (SoundManager.player != null) {
			SoundManager.player.playLoop(soundName);
		}
	}
	public void playMusic(string trackName) {
		if (SoundManager.player != null) {
			SoundManager.player.playMusic(trackName);
		}
	}

	public void stopLoop(string soundName) {
		if (SoundManager.player != null) {
			SoundManager.player.stopLoop(soundName);
		}
	}
	public void stopMusic() {
		if (SoundManager.player != null) {
			SoundManager.player.stopMusic();
		}
	}

	//the window needs some methods to show itself or hide itself with just one func call
	public void show() {
		titleText.text = titleString;
		audioWindowCG.alpha = 1;
		audioWindowCG.blocksRaycasts = true;
		audioWindowCG.interactable = true;
	}

	public void hide() {
		audioWindowCG.alpha = 0;
		audioWindowCG.blocksRaycasts = false;
		audioWindowCG.interactable = false;

		// Only previewed music or loops are stopped when the window closes; sound effects play to
		// the end.
		if (auditioningMusic != "") {
			stopMusic();
		}
		if (auditioningLoop != "") {
			stopLoop(auditioningLoop);
		}
	}
}
