using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;  // so we can load another scene

/// <summary>
/// Drives the campaign test window: picks a scene, edits rosters 0-9 as comma-separated loadID
/// lists, keeps three preset script names, then writes a throwaway save and loads the battle scene.
/// </summary>
public class TestCampaignScript : MonoBehaviour {

	private string currCampaignName;	// campaign displayed

	private string selectedScene;		// we need to keep track of this so that when a roster is selected, we can save

	public LoadSceneWindowScript scenesWindow;

	// new rosters are the most important - we update the values of the gloabl Util.rosters dict once rosters are saved
	// (or when user attempts to do run a test scene)
	// keys are roster numbers 0 through 9
	// values are comma-delimited lists of loadIDs -- pass those to create the blank units at that roster
	private Dictionary<int, string> newRosters = new Dictionary<int, string>();

	// preselected scripts for test battles
	public TMP_InputField testScriptsField0;
	public TMP_InputField testScriptsField1;
	public TMP_InputField testScriptsField2;
	public PredictiveTextResultsScript predictedScriptNames0;	// these will appear under each input field to autocomplete scriptNames
	public PredictiveTextResultsScript predictedScriptNames1;
	public PredictiveTextResultsScript predictedScriptNames2;

	// adding characters to new rosters
	public CanvasGroup rosterWindowCG;
	public NumberPickerScript rosterNumPicker;
	private int editingRoster = 0;	// default = 0

	// roster buttons are all generic, and data needs to be passed to them as necessary
	public Button rosterBtn1;
	public Button rosterBtn2;
	public Button rosterBtn3;
	public Button rosterBtn4;
	public Button rosterBtn5;
	public Button rosterBtn6;
	public Button rosterBtn7;
	public Button rosterBtn8;
	public Button rosterBtn9;

	public Button rosterBtn10;
	public Button rosterBtn11;
	public Button rosterBtn12;
	public Button rosterBtn13;
	public Button rosterBtn14;
	public Button rosterBtn15;
	public Button rosterBtn16;
	public Button rosterBtn17;
	public Button rosterBtn18;

	private string testingFrom = "";		// this is passed through from main menu or campaign editor
	private int currRosterSlot = -1;		// which slot of the current roster are we replacing?
	private List<string> currCharsInRoster = new List<string>();
	private List<Dictionary<string, string>> characterLibrary = new List<Dictionary<string, string>>();		// global list of characters (can use to find templates)
	private List<Button> rosterButtons = new List<Button>();

	// Add character to roster window
	public CanvasGroup addToRosterWindowCG;
	public NumberPickerScript unitPagePicker;	// choose the page
	public Button unitBtn1;
	public Button unitBtn2;
	public Button unitBtn3;
	public Button unitBtn4;
	public Button unitBtn5;
	public Button unitBtn6;
	public Button unitBtn7;
	public Button unitBtn8;
	public Button unitBtn9;
	
	public Button unitBtn10;
	public Button unitBtn11;
	public Button unitBtn12;
	public Button unitBtn13;
	public Button unitBtn14;
	public Button unitBtn15;
	public Button unitBtn16;
	public Button unitBtn17;
	public Button unitBtn18;

	public Button unitBtn19;
	public Button unitBtn20;
	public Button unitBtn21;
	public Button unitBtn22;
	public Button unitBtn23;
	public Button unitBtn24;
	public Button unitBtn25;
	public Button unitBtn26;
	public Button unitBtn27;

	public Button unitBtn28;
	public Button unitBtn29;
	public Button unitBtn30;
	public Button unitBtn31;

	private int newUnitTotalPages = 1;
	private int newUnitsPerPage = 31;	// 31
	private int newUnitPage;
	private List<Button> unitButtons = new List<Button>();

	// names of all the scripts available in Resources
	private List<string> scriptNames;

	public Texture2D cursorDefault;
	public Texture2D cursorSword;			// for targeting skills
	public Texture2D cursorHourglass;		// for loading the save game
	public Texture2D cursorGrab;// for dragging and dropping skill tiles
	public Texture2D cursorGrab2;	// for dragging and dropping skill tiles (alternate)
	public CursorMode cursorMode = CursorMode.Auto;
	

	//==========================================================================================
	// SAVING/LOADING TEST SETTINGS
	//==========================================================================================
	
	public string saveTestingSettings() {
		// Always three entries, empty ones included, so each script keeps its field position when
		// split on '|' at load time.
		List<string> testScriptsList = new List<string>();
		testScriptsList.Add(testScriptsField0.text);
		testScriptsList.Add(testScriptsField1.text);
		testScriptsList.Add(testScriptsField2.text);
		string testScriptListStr = Util.concatenateStringList(testScriptsList, "|", true, 0);

		SaveLoad.saveTestingSettings(currCampaignName, newRosters, testScriptListStr);

		return testScriptListStr;		// so we can pass to Util
	}

	/// <summary>
	/// Fields are cleared first so a campaign with no saved settings, or fewer than three scripts,
	/// shows no leftovers from the previous campaign.
	/// </summary>
	private void loadTestingSettings() {
		testScriptsField0.text = "";
		testScriptsField1.text = "";
		testScriptsField2.text = "";
		TestSettings tSet = SaveLoad.loadTestingSettings(currCampaignName);
		if (tSet != null) {
			// Replaces the in-memory rosters wholesale; any unsaved roster edits from before this
			// call are lost.
			newRosters = tSet.deserializeTestRosters();
			if (tSet.testScripts != null) {
				List<string> testScriptsList = Util.splitString(tSet.testScripts, '|');
				if (testScriptsList.Count > 0) {
					testScriptsField0.text = testScriptsList[0];
					if (testScriptsList.Count > 1) {
						testScriptsField1.text = testScriptsList[1];
						if (testScriptsList.Count > 2) {
							testScriptsField2.text = testScriptsList[2];
						}
					}
				}
			}
		}
	}
	

	//==========================================================================================
	// NAVIGATING THE TESTING WINDOW
	//==========================================================================================

	// calledBy is the window that called this window - and which window this window will return to.
	public void openTestingWindow(string calledBy, string campaignName, List<Dictionary<string, string>> currCharacterLibrary, List<string> globalScriptNames, string preselectScene = "") {
		// Later handed to Util.returnToPostTest, which decides the window shown after the test
		// battle.
		testingFrom = calledBy;
		currCampaignName = campaignName;
		characterLibrary = currCharacterLibrary;
		scriptNames = globalScriptNames;

		predictedScriptNames0.passData(scriptNames);
		predictedScriptNames1.passData(scriptNames);
		predictedScriptNames2.passData(scriptNames);

		// Settings must be loaded before updateRosterList, which reads newRosters for the current
		// roster.
		loadTestingSettings();
		
		// open the main testing window
		scenesWindow.showScenes();
		scenesWindow.show();

		// An empty string keeps whatever scene was chosen last; a null would pass this check and
		// be set.
		if (preselectScene != "") {
			selectedScene = preselectScene;
			scenesWindow.setSceneName(selectedScene);
		}

		// The picker starts on editingRoster, which is kept between openings rather than reset to
		// 0.
		rosterNumPicker.passData(editingRoster, "0-9", 1);

		updateRosterList();
		configureRosterButtons();

	}

	public void hide() {
		scenesWindow.hide();
		playSound("menuClick");
	}

	
	//==========================================================================================
	// ROSTER FUNCTIONS
	//==========================================================================================

	// loading the contents of a roster if that roster already exists
	public void changeRoster() {
		editingRoster = rosterNumPicker.getValue();
		updateRosterList();
		configureRosterButtons();
	}

	private void updateRosterList() {
		string loadedRosterStr = "";
		// TryGetValue leaves null when the roster has no entry, which the null check below turns
		// into an empty list.
		newRosters.TryGetValue(editingRoster, out loadedRosterStr);
		if (loadedRosterStr != null) {
			currCharsInRoster = Util.splitString(loadedRosterStr, ',');
		} else {
			currCharsInRoster = new List<string>();
		}
		Logger.Log("running updateRosterList(); new currCharsInRoster for roster " + editingRoster + " = " + loadedRosterStr);
	}

	private void configureRosterButtons() {

		Logger.Log("running configureRosterButtons(); editingRoster = " + editingRoster);

		// The button lists are filled only on first use so repeated calls don't add the buttons
		// again.
		if (rosterButtons.Count == 0) {
			rosterButtons.Add(rosterBtn1);
			rosterButtons.Add(rosterBtn2);
			rosterButtons.Add(rosterBtn3);
			rosterButtons.Add(rosterBtn4);
			rosterButtons.Add(rosterBtn5);
			rosterButtons.Add(rosterBtn6);
			rosterButtons.Add(rosterBtn7);
			rosterButtons.Add(rosterBtn8);
			rosterButtons.Add(rosterBtn9);
			rosterButtons.Add(rosterBtn10);
			rosterButtons.Add(rosterBtn11);
			rosterButtons.Add(rosterBtn12);
			rosterButtons.Add(rosterBtn13);
			rosterButtons.Add(rosterBtn14);
			rosterButtons.Add(rosterBtn15);
			rosterButtons.Add(rosterBtn16);
			rosterButtons.Add(rosterBtn17);
			rosterButtons.Add(rosterBtn18);
		}

		if (unitButtons.Count == 0) {
			unitButtons.Add(unitBtn1);
			unitButtons.Add(unitBtn2);
			unitButtons.Add(unitBtn3);
			unitButtons.Add(unitBtn4);
			unitButtons.Add(unitBtn5);
			unitButtons.Add(unitBtn6);
			unitButtons.Add(unitBtn7);
			unitButtons.Add(unitBtn8);
			unitButtons.Add(unitBtn9);
			unitButtons.Add(unitBtn10);
			unitButtons.Add(unitBtn11);
			unitButtons.Add(unitBtn12);
			unitButtons.Add(unitBtn13);
			unitButtons.Add(unitBtn14);
			unitButtons.Add(unitBtn15);
			unitButtons.Add(unitBtn16);
			unitButtons.Add(unitBtn17);
			unitButtons.Add(unitBtn18);
			unitButtons.Add(unitBtn19);
			unitButtons.Add(unitBtn20);
			unitButtons.Add(unitBtn21);
			unitButtons.Add(unitBtn22);
			unitButtons.Add(unitBtn23);
			unitButtons.Add(unitBtn24);
			unitButtons.Add(unitBtn25);
			unitButtons.Add(unitBtn26);
			unitButtons.Add(unitBtn27);
			unitButtons.Add(unitBtn28);
			unitButtons.Add(unitBtn29);
			unitButtons.Add(unitBtn30);
			unitButtons.Add(unitBtn31);
		}

		// Slots past the end of the roster are blanked so names from a longer, previously shown
		// roster don't linger.
		for (int j = 0; j < rosterButtons.Count; j++) {
			if (j < currCharsInRoster.Count) {
				rosterButtons[j].GetComponentInChildren<TextMeshProUGUI>().text = currCharsInRoster[j];
			} else {
				rosterButtons[j].GetComponentInChildren<TextMeshProUGUI>().text = "";
			}
		}
	}

	// roster setup
	public void selectRosterSlot(int fromBtn) {
		Logger.Log("running selectRosterSlot(); fromBtn = " + fromBtn);
		// Stored for selectNewUnit, which writes to or removes from this index once a unit is
		// picked.
		currRosterSlot = fromBtn;
		showAddToRosterWindow();
	}
	
	public void showAddToRosterWindow() {
		Logger.Log("running showAddToRosterWindow()");
		addToRosterWindowCG.alpha = 1;
		addToRosterWindowCG.interactable = true;
		addToRosterWindowCG.blocksRaycasts = true;
		configureUnitButtons();
	}
	
	public void hideAddToRosterWindow() {
		Logger.Log("running hideAddToRosterWindow()");
		addToRosterWindowCG.alpha = 0;
		addToRosterWindowCG.interactable = false;
		addToRosterWindowCG.blocksRaycasts = false;
	}

	private void configureUnitButtons() {
		Logger.Log("running configureUnitButtons()");
		if (characterLibrary != null) {
			// Integer division happens before CeilToInt, so it rounds down: 62 characters at 31
			// per page gives 2, 61 gives 1. The picker range "0-N" then runs one page past the
			// last full page.
			newUnitTotalPages = Mathf.CeilToInt(characterLibrary.Count / newUnitsPerPage);
			unitPagePicker.passData(newUnitPage, "0-" + newUnitTotalPages, 5, "Next", "Prev.");
			
			Logger.Log("   characterLibrary.Count = " + characterLibrary.Count + "; newUnitsPerPage = " 
				+ newUnitsPerPage + "; newUnitTotalPages = " + newUnitTotalPages);

			// Page 2 starts at library index 62; buttons past the end of the library are blanked.
			int firstSlotNum = newUnitPage * newUnitsPerPage;
			for (int i = 0; i < newUnitsPerPage; i++) {
				int indexNum = firstSlotNum + i;
				if (indexNum < characterLibrary.Count) {
					string loadID = "";
					characterLibrary[indexNum].TryGetValue("loadID", out loadID);
					// Entries without a loadID leave the button's old label in place.
					if (loadID != null) {
						unitButtons[i].GetComponentInChildren<TextMeshProUGUI>().text = loadID;
					}
				} else {
					unitButtons[i].GetComponentInChildren<TextMeshProUGUI>().text = "";
				}
			}
		}
	}

	public void incrementUnitsPage() {
		newUnitPage = unitPagePicker.getValue();
		configureUnitButtons();
	}

	public void selectNewUnit(int fromBtn) {
		
		Logger.Log("running selectNewUnit(); fromBtn = " + fromBtn);

		// The button label is what gets stored, so a blank button yields an empty entry; those are
		// skipped when the test battle builds units.
		if (fromBtn > -1) {
			// fromBtn > -1 means user wants to assign a character to the selected slot
			string selectedCharName = unitButtons[fromBtn].GetComponentInChildren<TextMeshProUGUI>().text;
			if (selectedCharName != null) {
				// A slot beyond the current list appends instead, so the roster stays contiguous
				// whatever slot was clicked.
				if (currRosterSlot < currCharsInRoster.Count) {
					currCharsInRoster[currRosterSlot] = selectedCharName;
				} else {
					currCharsInRoster.Add(selectedCharName);
				}
			}
		} else {
			// fromBtn = -1 means user is removing a character from a given slot
			if (currRosterSlot < currCharsInRoster.Count) {
				Logger.Log("   removing " + currCharsInRoster[currRosterSlot] + " from roster slot " + currRosterSlot);
				// Removing shifts later characters down one slot rather than leaving a gap.
				currCharsInRoster.RemoveAt(currRosterSlot);
			}
		}

		// Every pick or removal rewrites this roster's string straight away; it only reaches disk
		// through saveTestingSettings.
		string currChars = Util.concatenateStringList(currCharsInRoster, ",", false, 0);
		newRosters[editingRoster] = currChars;

		hideAddToRosterWindow();
		configureRosterButtons();
	}


	//==========================================================================================
	// RUNNING TEST BATTLES
	//==========================================================================================

	public void loadTestScene() {
		
		selectedScene = scenesWindow.getSceneName();

		// With no scene chosen nothing is saved and no scene loads.
		if (selectedScene != null && selectedScene != "") {
			Logger.Log("running loadTestScene(); selectedScene = " + selectedScene);
			
			changeCursor("Hourglass");

			// save testing settings
			string testScripts = saveTestingSettings();

		
			// first - clear the prepGameValues
			Util.resetGameValues(currCampaignName, 100, false);

			// set up other stuff
			Util.testing = true;

			// henceforth, so long as Util.testing = true, load loader window after battle (but return to map if in epilogue)
			Util.returnToPostTest = testingFrom;

			// set the test scripts
			Util.testScripts = testScripts;

			// then, opposite from field -> setScene()
			Util.setScene(selectedScene);



			Logger.Log("    Util.returnToPostTest = " + Util.returnToPostTest);

			// we're building a SavedGame artificial savegame object here
			List<SavedCharacter> allSavedChars = new List<SavedCharacter>();

			// also - create units for each roster (based on loadIDs loaded from test settings file)
			for (int i = 0; i < 10; i++) {	// go through each roster (rosters 0 - 9) one at a time

				Logger.Log("  Creating Test Roster " + i + "!");
				string rosterStr;
				newRosters.TryGetValue(i, out rosterStr);
				List<string> rosterList = (rosterStr != null) ? Util.splitString(rosterStr, ',') : new List<string>();
				for (int j = 0; j < rosterList.Count; j++) {	// go through each unit in each roster
					
					// Empty entries come from blank buttons or doubled commas and produce no unit.
					if (rosterList[j] != "") {

						LoadedCharacter loadChar = null;

						Logger.Log("   generating character with loadID " + rosterList[j] + " from template!");
						loadChar = Util.createBlankUnit(rosterList[j], 0);
						// A loadID that yields no unit is skipped, leaving the roster without that
						// slot.
						if (loadChar != null) {
							Logger.Log("  !~! created unitData for " + loadChar.getName() + "!");
						
							Logger.Log("   now adding to roster " + i + " with uniqueID " + loadChar.uniqueID);
							Util.addToRoster(i, loadChar.uniqueID);	// this does not add to Util.allSavedCharacters, so don't worry
																		// about messing that up.
							allSavedChars.Add(Util.convertLoadedCharacterToSavedCharacter(loadChar));
						}
					}
				}
			}

			// create a disposable/artificial SavedGame object in order to save the rosters
			SavedGame saveGm = new SavedGame();
			saveGm.campaign = Util.currCampaign;
			saveGm.scene = selectedScene;       // not needed, since run from LoadBattleScene... probably not needed here either
            // Scene type is looked up once here and again before loading; "NOT FOUND" means no
            // scene loads even though the save has already been written.
            saveGm.unityScene = LoadLevel.getSceneType(Util.currCampaign, selectedScene);

			// and save the rosters
			saveGm.addSavedCharacters(allSavedChars);
			saveGm.saveRosters(Util.rosters);

			// save the rosters and this test data (scripts passed) as a dummy savegame
			SaveLoad.saveGame(saveGm, 100, false, "");
			playSound("menuSelect");

			string currSceneType = LoadLevel.getSceneType(Util.currCampaign, selectedScene);
			if (currSceneType != "NOT FOUND") {
				SceneManager.LoadScene(currSceneType);
			}
		}
	}


	//==========================================================================================
	// SOUND/CURSOR FUNCTIONS
	//==========================================================================================

	// argueably cursor functions should be in a separate script...
	public void changeCursor(string toType) {
		Logger.Log("running changeCursor() in CampaignEditor; toType = " + toType);
		// Any unknown name, including null, falls back to the default cursor.
		if (toType == "Hourglass") {
			Cursor.SetCursor(cursorHourglass, Vector2.zero, cursorMode);
		} else if (toType == "Default") {
			Cursor.SetCursor(cursorDefault, Vector2.zero, cursorMode);
		} else if (toType == "Sword") {
			Cursor.SetCursor(cursorSword, Vector2.zero, cursorMode);
		} else if (toType == "Grab") {
			Cursor.SetCursor(cursorGrab, Vector2.zero, cursorMode);
		} else if (toType == "Grab 2" || toType == "Grab2") {		// for dragging and dropping
			Cursor.SetCursor(cursorGrab2, Vector2.zero, cursorMode);
		} else {
			Cursor.SetCursor(cursorDefault, Vector2.zero, cursorMode);
		}
	}

	public void playSound(string sfxName) {
		if (SoundManager.player != null) {
			SoundManager.player.playSound(sfxName);
		}
	}
}
