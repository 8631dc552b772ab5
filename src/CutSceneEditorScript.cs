/*
 * Runs a Unity editor screen for building cut scenes: narration frames, each optionally tagged
 * with a background ("-PIC:name-") and a dialogue ("-DIA:convID-"), plus settings, conditions,
 * rosters, shops, menus, dialogue and scripts. Start fills the button and field lists, loads
 * condition guides and premade units, then starts a new scene or loads the one named in
 * Util.sceneSetting. Each feature has show, hide and validate methods that toggle a CanvasGroup,
 * copy data into fields and write confirmed values back to in-memory lists, with CutSceneScript
 * redrawing frames. Edits set unsavedChanges, which saveScene clears after writing one XML file
 * and which puts save prompts in front of new, load, test and exit.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.IO;
using System.Text.RegularExpressions;
using TMPro;

public class CutSceneEditorScript : MonoBehaviour
{
	/// <summary>
	/// Editor state flags: sceneIsLoaded gates most windows, unsavedChanges drives the save
	/// prompts, ignoreUnsavedChanges lets one new or load request skip the prompt after the user
	/// has answered it, and inDialogueEditor and typingWindowOpen switch off the keyboard shortcuts
	/// in Update.
	/// </summary>
	bool sceneIsLoaded, unsavedChanges, ignoreUnsavedChanges, inDialogueEditor, typingWindowOpen;
	public LoadXML loadXML;
	/// <summary>
	/// Scene-level settings written as attributes of the saved Level node. mapType is only ever set
	/// here, and saveable is kept as the text the check box returns rather than as a bool.
	/// </summary>
	string selectedScene = "", mapName = "", mapType = "Cut Scene: Static", music = "", nextScene = "", saveable = "true";
	/// <summary>
	/// Saved to and read back from the "winAura" attribute, but reset to 0 by newScene and by every
	/// confirmed settings window.
	/// </summary>
	int winAura;
	/// <summary>
	/// Raw condition strings, one per non-empty conditions field, saved as Condition nodes and
	/// scanned by updateWeather for weather.
	/// </summary>
	List<string> conditions = new List<string>();
    public Texture2D cursorDefault, cursorSword, cursorHourglass, cursorGrab, cursorGrab2;
    public CursorMode cursorMode = CursorMode.ForceSoftware;
    /// <summary>
    /// Tints for the background swatch: whiteBase shows a frame's own background or the
    /// placeholder, fadedOut (60% alpha) shows a background carried over from an earlier frame.
    /// </summary>
    Color whiteBase = new Color(1f, 1f, 1f, 1f), fadedOut = new Color(1f, 1f, 1f, 0.6f), reddedOut = new Color(1f, 0f, 0f, 0.3f);
	//main window, no window
	public TextMeshProUGUI mainText, campaignText;

	//save and exit window
	public CanvasGroup saveAndExitWindowCG;
	public Button saveAndExitBtn, exitWithoutSavingBtn;

	//save and test window
	public CanvasGroup saveAndTestWindowCG;
	public Button saveAndTestBtn, testWithoutSavingBtn;

	//save and create new scene window
	public CanvasGroup saveAndNewSceneWindowCG;
	public Button saveAndNewBtn, newWithoutSavingBtn;
	public TextMeshProUGUI saveAndNewSceneWindowText;
	/// <summary>
	/// Records whether the save prompt came from "creating" or "loading"; proceed uses it to reopen
	/// the right window, and the same word is placed in the prompt text.
	/// </summary>
	string saveAndNewSceneMode = "";

	//next scene prompt window
	public CanvasGroup nextScenePromptWindowCG;
	public Button cancelExitBtn, proceedWithNoNextSceneBtn;
	
	//dialogue editor window
	public CanvasGroup dialogueEditorCG;
	public DialogueScriptEditorScript dialogueEditorScript;

	//test campaign window
	public TestCampaignScript testCampaignScript;
	
	//new scene window
	public CanvasGroup newSceneWindowCG;
	public TMP_InputField sceneNameField;

	//scene settings window
	public CanvasGroup sceneSettingsWindowCG;
	public TMP_InputField sceneSettingsNameField, sceneSettingsMusicField, sceneSettingsNextSceneField;
	public CheckBoxScript sceneSettingsSaveableCheckBox;
	/// <summary>
	/// Scene file names found in the campaign's Maps folder, without ".xml", fed to the next-scene
	/// predictor.
	/// </summary>
	List<string> allSceneNames = new List<string>();
	public PredictiveTextResultsScript predictiveNextScene;

	//conditions window
	public CanvasGroup conditionsWindowCG;
	public TMP_InputField conditions1Field, conditions2Field, conditions3Field, conditions4Field, conditions5Field, conditions6Field, conditions7Field, conditions8Field, conditions9Field, conditions10Field;
	public PredictiveTextResultsScript predictiveConditions1, predictiveConditions2, predictiveConditions3, predictiveConditions4, predictiveConditions5, predictiveConditions6, predictiveConditions7, predictiveConditions8, predictiveConditions9, predictiveConditions10;
	/// <summary>
	/// conditionTypes and conditionGuides are parallel lists: the name at index i of conditionTypes
	/// belongs to the guide entry at index i of conditionGuides.
	/// </summary>
	List<string> conditionTypes = new List<string>();
	List<Dictionary<string, string>> conditionGuides = new List<Dictionary<string, string>>();
	public TextMeshProUGUI conditionsDescText;
	
	//music track predictors
	public PredictiveTextResultsScript predictiveMusicTrack;

	//audio browser window
	public AudioBrowserScript audioBrowserScript;

	//edit shops window
	public CanvasGroup editShopsWindowCG;
	/// <summary>
	/// Index into shops of the shop being edited, or -1 while a new, not yet stored shop is open;
	/// selectedStockSlot is likewise an index into that shop's stock list, or -1.
	/// </summary>
	int selectedShop = -1, selectedStockSlot = -1;
	public TextMeshProUGUI shopPreviewText;
	public Button shopBtn1, shopBtn2, shopBtn3, shopBtn4, shopBtn5, shopBtn6, shopBtn7, shopBtn8, shopBtn9, shopBtn10, shopBtn11, shopBtn12, shopBtn13;
	List<Button> shopButtons = new List<Button>();
	/// <summary>
	/// The first shop shown is shopPage*shopsPerPage, so button 3 on page 1 refers to shops[16].
	/// </summary>
	int shopPage = 0, shopTotalPages = 1, shopsPerPage = 13;
	public NumberPickerScript editShopsPagePicker;

	//edit shop window
	public CanvasGroup editShopWindowCG;
	/// <summary>
	/// Valid stock categories; validateEditStockWindow rejects any typed stock type that is not in
	/// this list.
	/// </summary>
	List<string> shopCategories = new List<string>(new string[] {"Weapons", "Armor", "Misc.", "Consumables", "Food"});
	//basic shop info
	public TMP_InputField shopNameInputField, costMultInputField, sellingPriceInputField, itemQualityInputField, qualityVarianceInputField, foodCostInputField;
	//stock info
	public ActionReplySlotScript slot0, slot1, slot2, slot3, slot4, slot5, slot6, slot7, slot8, slot9, slot10, slot11, slot12, slot13, slot14, slot15;
	/// <summary>
	/// Sixteen stock slot widgets in display order; slot i shows stock entry i of the selected
	/// shop.
	/// </summary>
	List<ActionReplySlotScript> stockSlots = new List<ActionReplySlotScript>();

	//edit stock window
	public CanvasGroup editStockWindowCG;
	public TMP_InputField stockTypeInputField, stockChanceInputField, stockNumToPickInputField, stockMaterialsInputField, stockItemNamesInputField;

	//item box window
	public CanvasGroup itemsBoxWindowCG;
	/// <summary>
	/// Shop item catalogue from ItemGen.getShopItems, rebuilt when a scene is created or opened,
	/// sorted in showItemBoxWindow and used to pick stock item names.
	/// </summary>
	List<Item> allItems = new List<Item>();
	List<string> sortModes = new List<string> {"Weapons", "Armor", "Consumables", "Misc."};
	/// <summary>
	/// Maps each sort mode name to its position in sortModes, built in Start; "Food" has no entry,
	/// so a Food stock sorts with mode 0.
	/// </summary>
	Dictionary<string, int> sortModeReference = new Dictionary<string, int>();
	public ItemMenuScript stockItemsMenu;

	//edit menus window
	public CanvasGroup editMenusWindowCG;
	int selectedMenu = -1, selectedMenuButton = -1;
	/// <summary>
	/// True only while a menu begun by createNewMenu is open, so canceling removes the provisional
	/// entry that showEditMenuWindow appended.
	/// </summary>
	bool creatingNewMenu = false;
	public TextMeshProUGUI menuPreviewText;
	public NumberPickerScript editMenusPagePicker;
	public Button menuBtn1, menuBtn2, menuBtn3, menuBtn4, menuBtn5, menuBtn6, menuBtn7, menuBtn8, menuBtn9, menuBtn10, menuBtn11, menuBtn12, menuBtn13;
	List<Button> menuButtons = new List<Button>();
	int menuPage = 0, menuTotalPages = 1, menusPerPage = 13;
	
	//edit menu window
	public CanvasGroup editMenuWindowCG;
	public TMP_InputField menuNameInputField, menuTextInputField;
	//menu buttons
	public ActionReplySlotScript btnSlot0, btnSlot1, btnSlot2, btnSlot3, btnSlot4, btnSlot5;
	/// <summary>
	/// Six menu button slot widgets; slot i shows button i of the selected menu.
	/// </summary>
	List<ActionReplySlotScript> menuButtonSlots = new List<ActionReplySlotScript>();

	//edit menu button window
	public CanvasGroup editMenuButtonWindowCG;
	public TMP_InputField menuButtonNameInputField, menuButtonExplanationInputField, menuButtonRunsInputField, menuButtonGrayOutInputField, menuButtonWarnInputField;
	
	//load scene window
	public LoadSceneWindowScript loadSceneWindowScript;
	
	//edit roster window
	public CanvasGroup rosterWindowCG;
	public NumberPickerScript rosterNumPicker;
	/// <summary>
	/// editingRoster is the roster number chosen in the roster picker (0-9); currRosterSlot is the
	/// roster button index last clicked.
	/// </summary>
	int editingRoster = 0, currRosterSlot = -1;
	/// <summary>
	/// Names in the roster being edited, split from and joined back into the comma string stored in
	/// newRosters.
	/// </summary>
	List<string> currCharsInRoster = new List<string>();
	public Button rosterBtn1, rosterBtn2, rosterBtn3, rosterBtn4, rosterBtn5, rosterBtn6, rosterBtn7, rosterBtn8, rosterBtn9, rosterBtn10, rosterBtn11, rosterBtn12, rosterBtn13, rosterBtn14, rosterBtn15, rosterBtn16, rosterBtn17, rosterBtn18, rosterBtn19, rosterBtn20, rosterBtn21, rosterBtn22, rosterBtn23, rosterBtn24, rosterBtn25, rosterBtn26, rosterBtn27, rosterBtn28, rosterBtn29, rosterBtn30, rosterBtn31;
	List<Button> rosterButtons = new List<Button>();
	
	//add to roster window
	public CanvasGroup addToRosterWindowCG;
	public NumberPickerScript unitPagePicker;
	public Button unitBtn1, unitBtn2, unitBtn3, unitBtn4, unitBtn5, unitBtn6, unitBtn7, unitBtn8, unitBtn9, unitBtn10, unitBtn11, unitBtn12, unitBtn13, unitBtn14, unitBtn15, unitBtn16, unitBtn17, unitBtn18, unitBtn19, unitBtn20, unitBtn21, unitBtn22, unitBtn23, unitBtn24, unitBtn25, unitBtn26, unitBtn27, unitBtn28, unitBtn29, unitBtn30, unitBtn31;
	List<Button> unitButtons = new List<Button>();
	/// <summary>
	/// Thirty-one units per page, one per unit button, so page 1 starts at library index 31.
	/// </summary>
	int newUnitPage = 0, newUnitTotalPages = 1, newUnitsPerPage = 31;

	//edit dialogue window
	public CanvasGroup editDialogueWindowCG;
	/// <summary>
	/// Index into loadedDialogue chosen in the dialogue window, or -1 for no dialogue; it is not
	/// reset when the window closes, so it carries over to the next opening.
	/// </summary>
	int selectedDialogue = -1;
	public TextMeshProUGUI currDialogueText, dialoguePreviewText, selectedDialogueText;
	public Button dialogueBtn1, dialogueBtn2, dialogueBtn3, dialogueBtn4, dialogueBtn5, dialogueBtn6, dialogueBtn7, dialogueBtn8, dialogueBtn9, dialogueBtn10, dialogueBtn11, dialogueBtn12, dialogueBtn13;
	List<Button> dialogueButtons = new List<Button>();
	int dialoguePage = 0, dialogueTotalPages = 1, dialoguesPerPage = 13;
	public NumberPickerScript dialoguePagePicker;

	//edit narration window
	public CanvasGroup editNarrationWindowCG;
	public TMP_InputField editNarrationField;

	//edit background window
	List<string> backgroundNames = new List<string> ();
	public CanvasGroup editBackgroundWindowCG;
	public TextMeshProUGUI backgroundText, backgroundSelectedText;
	public Image backgroundSwatch;
	/// <summary>
	/// Background picked in the background window; it is not cleared after confirmBackground, so a
	/// later confirm without a new pick applies the same background.
	/// </summary>
	string selectedBackground = "";
	public Button bgBtn1, bgBtn2, bgBtn3, bgBtn4, bgBtn5, bgBtn6, bgBtn7, bgBtn8, bgBtn9, bgBtn10, bgBtn11, bgBtn12, bgBtn13, bgBtn14, bgBtn15;
	List<Button> bgButtons = new List<Button>();
	public Image bgBtnImg1, bgBtnImg2, bgBtnImg3, bgBtnImg4, bgBtnImg5, bgBtnImg6, bgBtnImg7, bgBtnImg8, bgBtnImg9, bgBtnImg10, bgBtnImg11, bgBtnImg12, bgBtnImg13, bgBtnImg14, bgBtnImg15;
	List<Image> bgButtonImgs = new List<Image>();
	/// <summary>
	/// Fifteen backgrounds per page, one per background button; the first one shown is bgPage*15.
	/// </summary>
	int bgPage = 0, bgTotalPages = 1, bgsPerPage = 15;
	public NumberPickerScript bgPagePicker;

	//cut scene reference
	public CutSceneScript cutSceneScript;

	//scene variables
	List<string> narration = new List<string>();
	/// <summary>
	/// currFrame indexes narration; totalFrames mirrors the frame count reported back by
	/// CutSceneScript and sets the frame picker's range "0-(totalFrames-1)".
	/// </summary>
	int currFrame = 0, totalFrames = 1;
	public NumberPickerScript framePicker;
	/// <summary>
	/// Roster number to comma-separated character list; saved as one NewRoster node per key, with
	/// the key in a num attribute.
	/// </summary>
	Dictionary<int, string> newRosters = new Dictionary<int, string>();
	/// <summary>
	/// Premade unit entries whose category is "character", shown by loadID in the add-to-roster
	/// window and passed to the test window.
	/// </summary>
	List<Dictionary<string, string>> characterLibrary = new List<Dictionary<string, string>>();
	List<Dialogue> loadedDialogue = new List<Dialogue>();
	List<Script> loadedScripts = new List<Script>();
	List<ShopData> shops = new List<ShopData>();
	List<MenuData> menus = new List<MenuData>();
	/// <summary>
	/// Names of loadedScripts in the same order, rebuilt by getScriptNames and passed to the test
	/// window.
	/// </summary>
	List<string> scriptNames = new List<string>();

	//keypresses
    bool shiftPressed, tabPressed, nextCharButtonPressed, endTurnButtonPressed, newMapPressed, savePressed, loadPressed, cancelButtonPressed, lPressed, btn1Pressed, btn2Pressed, btn3Pressed, btn4Pressed, btn5Pressed, btn6Pressed, btn7Pressed, btn8Pressed, btn9Pressed, btn10Pressed;

	//editing windows and input fields
	List<TMP_InputField> editSettingsFields = new List<TMP_InputField>(), editShopFields = new List<TMP_InputField>(), editStockFields = new List<TMP_InputField>(), editMenuFields = new List<TMP_InputField>(), editMenuButtonFields = new List<TMP_InputField>();
	/// <summary>
	/// One list per typing window, each in Tab order; focusOnNextInputField and
	/// isAnInputFieldFocused walk these lists.
	/// </summary>
	List<List<TMP_InputField>> fieldSets = new List<List<TMP_InputField>>();

    void Start()
    {
		// The picker starts on range "0-0" for the single empty frame; every later change in frame
		// count passes a new "0-N" range the same way.
		framePicker.passData(currFrame, "0-0", 5, "Next", "Prev.");
		hideWindows();
		cancelExitBtn.GetComponent<ButtonGenericScript>().passData("Fix it.", null);
		proceedWithNoNextSceneBtn.GetComponent<ButtonGenericScript>().passData("Proceed.", null);
		saveAndExitBtn.GetComponent<ButtonGenericScript>().passData("Save!", null);
		exitWithoutSavingBtn.GetComponent<ButtonGenericScript>().passData("Don't.", null);
		saveAndNewBtn.GetComponent<ButtonGenericScript>().passData("Save!", null);
		newWithoutSavingBtn.GetComponent<ButtonGenericScript>().passData("Don't.", null);
		// The button and field lists are filled here, before a scene is opened, since the paging
		// methods and Update's focus checks index them by position.
		populateButtonLists();
		populateInputFieldLists();
		buildPredictionGuides();
		buildUnitLibrary();

		// Builds the name-to-index map used by showItemBoxWindow; with the default list it maps
		// Weapons 0, Armor 1, Consumables 2 and Misc. 3.
		for (int i=0 ; i < sortModes.Count ; i++)
		{
			sortModeReference.Add(sortModes[i], i);
		}

		// Util.sceneSetting selects the start mode: the new-scene marker opens the new-scene
		// window, the Introduction marker creates a scene named Introduction at once, and any
		// other non-empty value is the name of a scene to load. Null or empty leaves the editor
		// waiting for New Scene or Load Scene.
		if (Util.sceneSetting != null && Util.sceneSetting != "")
		{
            if (Util.sceneSetting == "~[*NEW*]~")
            {
                showNewSceneWindow();
                playMusic(null);
            }
			else if (Util.sceneSetting == "~[ *NEW Introduction*]~") {
				sceneNameField.text = "Introduction";
				validateNewSceneFields(); }
            else
            {
                selectedScene = Util.sceneSetting;
                openScene();
            }
		}

		changeCursor("Default");
    }

    public void changeCursor(string toType)
    {
        Logger.Log("running changeCursor() in CutSceneEditorScript; toType = "+toType);
        // Each name maps to one cursor texture with its hotspot at the top-left corner; "Grab 2"
        // and "Grab2" are both accepted, and any unknown name falls back to the default cursor.
        if (toType == "Hourglass") { Cursor.SetCursor(cursorHourglass, Vector2.zero, cursorMode); }
        else if (toType == "Default") { Cursor.SetCursor(cursorDefault, Vector2.zero, cursorMode); }
        else if (toType == "Sword") { Cursor.SetCursor(cursorSword, Vector2.zero, cursorMode); }
        else if (toType == "Grab") { Cursor.SetCursor(cursorGrab, Vector2.zero, cursorMode); }
        else if (toType == "Grab 2" || toType == "Grab2") { Cursor.SetCursor(cursorGrab2, Vector2.zero, cursorMode); }
        else { Cursor.SetCursor(cursorDefault, Vector2.zero, cursorMode); }
    }

    void buildPredictionGuides()
    {
        //load conditions and their descriptions...
        loadXML.loadXMLFrom("XML/ActionsReplies");
        // Keeps only ActionsReplies entries whose type is "Condition", adding the whole entry to
        // conditionGuides and its name to conditionTypes at the same index. An entry without a
        // name adds null as its name, since TryGetValue leaves the out value at its default.
        for (int i=0 ; i < loadXML.parsedDataDictionary.Count ; i++)
        {
            if (loadXML.parsedDataDictionary[i].ContainsKey("type"))
            {
                    string typeName = "";  
                    loadXML.parsedDataDictionary[i].TryGetValue("name", out typeName);
                    if (loadXML.parsedDataDictionary[i]["type"] == "Condition")
                    {
                        conditionGuides.Add(loadXML.parsedDataDictionary[i]);
                        conditionTypes.Add(typeName);
                    }
            }
        }
        Logger.Log("   loaded "+conditionTypes.Count+" conditionTypes from ActionsReplies");
        // All ten condition predictors share the same two lists, so every conditions field offers
        // the same suggestions.
        predictiveConditions1.passData(conditionTypes, conditionGuides);
        predictiveConditions2.passData(conditionTypes, conditionGuides);
        predictiveConditions3.passData(conditionTypes, conditionGuides);
        predictiveConditions4.passData(conditionTypes, conditionGuides);
        predictiveConditions5.passData(conditionTypes, conditionGuides);
        predictiveConditions6.passData(conditionTypes, conditionGuides);
        predictiveConditions7.passData(conditionTypes, conditionGuides);
        predictiveConditions8.passData(conditionTypes, conditionGuides);
        predictiveConditions9.passData(conditionTypes, conditionGuides);
        predictiveConditions10.passData(conditionTypes, conditionGuides);
        // The music predictor gets track names only, with no guide entries.
        predictiveMusicTrack.passData(Util.getAssetNames("Music"), null);
    }

    void buildUnitLibrary()
    {
        Logger.Log("running buildUnitLibrary() in CutSceneScript");
        // The library is rebuilt from scratch, so calling this again does not duplicate units.
        characterLibrary = new List<Dictionary<string, string>>();
        // The campaign's PremadeUnits path and the built-in XML/PremadeUnits path go to
        // loadXMLFrom as one argument joined by "|"; entries without a category key are skipped
        // below.
        loadXML.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign,  "PremadeUnits", "") + "|XML/PremadeUnits");
        for (int i=0 ; i < loadXML.parsedDataDictionary.Count ; i++)
        {
            if (loadXML.parsedDataDictionary[i].ContainsKey("category"))
            {
                if (loadXML.parsedDataDictionary[i]["category"] == "character")
                {
                    characterLibrary.Add(loadXML.parsedDataDictionary[i]);
                }
            }
        }
    }

    void populateInputFieldLists() {
        // Fresh lists on each call. The order of fields in each list is the Tab order, and the
        // order of the sets is the order in which focusOnNextInputField searches them.
        fieldSets = new List<List<TMP_InputField>>();

        editSettingsFields = new List<TMP_InputField>();
        editSettingsFields.Add(sceneSettingsNameField);
        editSettingsFields.Add(sceneSettingsMusicField);
        editSettingsFields.Add(sceneSettingsNextSceneField);

        //editing windows and input fields
        editShopFields = new List<TMP_InputField>();
        editShopFields.Add(shopNameInputField);
        editShopFields.Add(costMultInputField);
        editShopFields.Add(sellingPriceInputField);
        editShopFields.Add(itemQualityInputField);
        editShopFields.Add(qualityVarianceInputField);
        editShopFields.Add(foodCostInputField);
        editStockFields = new List<TMP_InputField>();
        editStockFields.Add(stockTypeInputField);
        editStockFields.Add(stockChanceInputField);
        editStockFields.Add(stockNumToPickInputField);
        editStockFields.Add(stockMaterialsInputField);
        editStockFields.Add(stockItemNamesInputField);
        editMenuFields = new List<TMP_InputField>();
        editMenuFields.Add(menuNameInputField);
        editMenuFields.Add(menuTextInputField);
        editMenuButtonFields = new List<TMP_InputField>();
        editMenuButtonFields.Add(menuButtonNameInputField);
        editMenuButtonFields.Add(menuButtonExplanationInputField);
        editMenuButtonFields.Add(menuButtonRunsInputField);
        editMenuButtonFields.Add(menuButtonGrayOutInputField);
        editMenuButtonFields.Add(menuButtonWarnInputField);
        
        fieldSets.Add(editSettingsFields);
        fieldSets.Add(editShopFields);
        fieldSets.Add(editStockFields);
        fieldSets.Add(editMenuFields);
        fieldSets.Add(editMenuButtonFields);
    }

    void focusOnNextInputField()
    {
        Logger.Log("   detected Tab press with dialogue editor inactive! focusing on next input field...");
        // Finds the first focused field in any set and activates the next one in the same set,
        // wrapping at the end: Tab in stockItemNamesInputField, the last of editStockFields, moves
        // to stockTypeInputField. Focus never moves between sets, and nothing happens when no
        // listed field has focus.
        for (int i=0 ; i < fieldSets.Count ; i++)
        {
            bool foundOne = false;
            for (int j=0 ; j < fieldSets[i].Count ; j++)
            {
                if (fieldSets[i][j].isFocused) 
                {
                    if (j < fieldSets[i].Count-1) { fieldSets[i][j+1].ActivateInputField(); }
                    else { fieldSets[i][0].ActivateInputField(); }
                    foundOne = true;
                    break;
                }
            }
            if (foundOne) { break; }
        }
    }

    bool isAnInputFieldFocused()
    {
        bool returnVal = false;
        // While the dialogue editor is active, its own fields decide the answer and the local sets
        // are not checked; Update uses the result to stop the L key from saving the log while the
        // user types.
        if (dialogueEditorScript.isActive) { returnVal = dialogueEditorScript.isAnInputFieldFocused(); }
        else
        {
            for (int i=0 ; i < fieldSets.Count ; i++)
            {
                for (int j=0 ; j < fieldSets[i].Count ; j++)
                {
                    if (fieldSets[i][j].isFocused) 
                    {
                        returnVal = true;
                        break;
                    }
                }
                if (returnVal) { break; }
            }
        }
        return returnVal;
    }

    void populateButtonLists() {
        // Each list is filled only while empty, so repeated calls add no duplicates. Position in a
        // list is the button index the handlers receive, so bgBtn1 is index 0 and a fromBtn of 0
        // refers to it.
        if (bgButtons.Count == 0) {
            bgButtons.Add(bgBtn1);
            bgButtons.Add(bgBtn2);
            bgButtons.Add(bgBtn3);
            bgButtons.Add(bgBtn4);
            bgButtons.Add(bgBtn5);
            bgButtons.Add(bgBtn6);
            bgButtons.Add(bgBtn7);
            bgButtons.Add(bgBtn8);
            bgButtons.Add(bgBtn9);
            bgButtons.Add(bgBtn10);
            bgButtons.Add(bgBtn11);
            bgButtons.Add(bgBtn12);
            bgButtons.Add(bgBtn13);
            bgButtons.Add(bgBtn14);
            bgButtons.Add(bgBtn15);
        }
        if (bgButtonImgs.Count == 0) {
            bgButtonImgs.Add(bgBtnImg1);
            bgButtonImgs.Add(bgBtnImg2);
            bgButtonImgs.Add(bgBtnImg3);
            bgButtonImgs.Add(bgBtnImg4);
            bgButtonImgs.Add(bgBtnImg5);
            bgButtonImgs.Add(bgBtnImg6);
            bgButtonImgs.Add(bgBtnImg7);
            bgButtonImgs.Add(bgBtnImg8);
            bgButtonImgs.Add(bgBtnImg9);
            bgButtonImgs.Add(bgBtnImg10);
            bgButtonImgs.Add(bgBtnImg11);
            bgButtonImgs.Add(bgBtnImg12);
            bgButtonImgs.Add(bgBtnImg13);
            bgButtonImgs.Add(bgBtnImg14);
            bgButtonImgs.Add(bgBtnImg15);
        }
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
            rosterButtons.Add(rosterBtn19);
            rosterButtons.Add(rosterBtn20);
            rosterButtons.Add(rosterBtn21);
            rosterButtons.Add(rosterBtn22);
            rosterButtons.Add(rosterBtn23);
            rosterButtons.Add(rosterBtn24);
            rosterButtons.Add(rosterBtn25);
            rosterButtons.Add(rosterBtn26);
            rosterButtons.Add(rosterBtn27);
            rosterButtons.Add(rosterBtn28);
            rosterButtons.Add(rosterBtn29);
            rosterButtons.Add(rosterBtn30);
            rosterButtons.Add(rosterBtn31);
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
        if (dialogueButtons.Count == 0) {
            dialogueButtons.Add(dialogueBtn1);
            dialogueButtons.Add(dialogueBtn2);
            dialogueButtons.Add(dialogueBtn3);
            dialogueButtons.Add(dialogueBtn4);
            dialogueButtons.Add(dialogueBtn5);
            dialogueButtons.Add(dialogueBtn6);
            dialogueButtons.Add(dialogueBtn7);
            dialogueButtons.Add(dialogueBtn8);
            dialogueButtons.Add(dialogueBtn9);
            dialogueButtons.Add(dialogueBtn10);
            dialogueButtons.Add(dialogueBtn11);
            dialogueButtons.Add(dialogueBtn12);
            dialogueButtons.Add(dialogueBtn13);
        }
        if (shopButtons.Count == 0) {
            shopButtons.Add(shopBtn1);
            shopButtons.Add(shopBtn2);
            shopButtons.Add(shopBtn3);
            shopButtons.Add(shopBtn4);
            shopButtons.Add(shopBtn5);
            shopButtons.Add(shopBtn6);
            shopButtons.Add(shopBtn7);
            shopButtons.Add(shopBtn8);
            shopButtons.Add(shopBtn9);
            shopButtons.Add(shopBtn10);
            shopButtons.Add(shopBtn11);
            shopButtons.Add(shopBtn12);
            shopButtons.Add(shopBtn13);
        }
        if (stockSlots.Count == 0) {
            stockSlots.Add(slot0);
            stockSlots.Add(slot1);
            stockSlots.Add(slot2);
            stockSlots.Add(slot3);
            stockSlots.Add(slot4);
            stockSlots.Add(slot5);
            stockSlots.Add(slot6);
            stockSlots.Add(slot7);
            stockSlots.Add(slot8);
            stockSlots.Add(slot9);
            stockSlots.Add(slot10);
            stockSlots.Add(slot11);
            stockSlots.Add(slot12);
            stockSlots.Add(slot13);
            stockSlots.Add(slot14);
            stockSlots.Add(slot15);
            // Tags every stock slot as "Stock", the type editStockSlot checks before it opens the
            // stock window.
            for (int i=0 ; i < stockSlots.Count ; i++) { stockSlots[i].GetComponent<ActionReplySlotScript>().slotType = "Stock"; }
        }
        if (menuButtons.Count == 0) {
            menuButtons.Add(menuBtn1);
            menuButtons.Add(menuBtn2);
            menuButtons.Add(menuBtn3);
            menuButtons.Add(menuBtn4);
            menuButtons.Add(menuBtn5);
            menuButtons.Add(menuBtn6);
            menuButtons.Add(menuBtn7);
            menuButtons.Add(menuBtn8);
            menuButtons.Add(menuBtn9);
            menuButtons.Add(menuBtn10);
            menuButtons.Add(menuBtn11);
            menuButtons.Add(menuBtn12);
            menuButtons.Add(menuBtn13);
        }
        if (menuButtonSlots.Count == 0) {
            menuButtonSlots.Add(btnSlot0);
            menuButtonSlots.Add(btnSlot1);
            menuButtonSlots.Add(btnSlot2);
            menuButtonSlots.Add(btnSlot3);
            menuButtonSlots.Add(btnSlot4);
            menuButtonSlots.Add(btnSlot5);
            // Tags the six menu button slots as "Menu Button".
            for (int i=0 ; i < menuButtonSlots.Count ; i++) { menuButtonSlots[i].GetComponent<ActionReplySlotScript>().slotType = "Menu Button"; }
        }
    }

	//new scene window
	public void showNewSceneWindow()
	{
		Logger.Log("running showNewSceneWindow() in CutSceneEditorScript");
		// Acts as a toggle: a call while the window is visible closes it. With unsaved edits the
		// save prompt opens instead, and proceed then sets ignoreUnsavedChanges so that the
		// repeated call reaches the last branch.
		if (newSceneWindowCG.alpha == 1f) { hideNewSceneWindow(); }
		else if (unsavedChanges && !ignoreUnsavedChanges) { showSaveAndNewSceneWindow("creating"); }
		else
		{
			// The skip flag lasts for one request only; clearing it here makes the next new-scene
			// request prompt again if new edits are made.
			ignoreUnsavedChanges = false;
			// hideWindows runs before the window appears and before mainText is set, because
			// several hide methods overwrite mainText themselves.
			hideWindows();
			newSceneWindowCG.alpha = 1f;
			newSceneWindowCG.interactable = true;
			newSceneWindowCG.blocksRaycasts = true;
			sceneNameField.ActivateInputField();
			typingWindowOpen = true;
			mainText.text = "Enter your cut scene's name, then click the confirm button.";
		}
	}

	public void hideNewSceneWindow()
	{
		newSceneWindowCG.alpha = 0f;
		newSceneWindowCG.interactable = false;
		newSceneWindowCG.blocksRaycasts = false;
		typingWindowOpen = false;
		// The status text depends on whether a scene is loaded; hideWindows also calls this, so
		// this text is what it leaves behind.
		if (!sceneIsLoaded) { mainText.text = "Click the New Scene or Load Scene button to begin."; }
		else { mainText.text = "New cut scene creation canceled."; }
	}

	public void validateNewSceneFields()
	{
		string friendlyName = sceneNameField.text;
		// Any non-empty name is accepted; it becomes mapName, which saveScene later uses as the
		// file name mapName.xml in the Maps folder.
		if (friendlyName.Length > 0)
		{
			// mapName is set before newScene, which resets every other scene value but leaves the
			// name alone.
			mapName = friendlyName;
			hideNewSceneWindow();
			newScene();
			mainText.text = "New cut scene created! Now add and edit frames.";
			campaignText.text = Util.currCampaign+": "+mapName;
            playMusic(null);
			// A fresh scene counts as unsaved, so switching or leaving straight away raises a save
			// prompt.
			unsavedChanges = true;
			typingWindowOpen = false;
		}
		else
		{
			playSound("menuError");
			mainText.text = "Your cut scene needs a name!";
		}
	}

	void newScene()
	{
		Logger.Log("running newScene() in CutSceneEditorScript");
		// Resets all per-scene data to defaults, clears the dialogue editor's copies of dialogue
		// and scripts, and rebuilds the shop item catalogue; mapName is untouched so the caller
		// can set it first.
		music = "";
		winAura = 0;
		nextScene = "";
		saveable = "true";
		loadedDialogue = new List<Dialogue>();
		loadedScripts = new List<Script>();
		conditions = new List<string>();
		newRosters = new Dictionary<int, string>();
		shops = new List<ShopData>();
		menus = new List<MenuData>();
		dialogueEditorScript.clearDialogueAndScripts();
		allItems = ItemGen.getShopItems();
		
		// A new scene always starts with one empty frame at index 0, so narration[currFrame] is
		// valid and the picker range is "0-0".
		narration = new List<string>(new string[] {""});
		currFrame = 0;
		totalFrames = 1;
		framePicker.passData(currFrame, "0-"+(totalFrames-1).ToString(), 5, "Next", "Prev.");
        // Gives CutSceneScript the new empty lists with frame 0 and clears any weather on screen.
        cutSceneScript.passData(narration, loadedDialogue, loadedScripts, 0);
        cutSceneScript.adjustWeather("");
        mainText.text = "Cut scene generated! Click the New Frame button to start adding frames.";
		sceneIsLoaded = true;
	}

    void updateWeather()
    {
        bool weatherFound = false;
        // Each condition is expanded by Util.processText and parsed; every "Weather" condition
        // applies its first string value in turn, so the last one in the list is what stays on
        // screen. With none, the weather is set to an empty name.
        for (int i=0 ; i < conditions.Count ; i++)
        {
            Condition condition = Util.convertStringToCondition(Util.processText(conditions[i], new DialogueInfo(), false, new List<LoadedCharacter>(), false));
            if (condition.name == "Weather")
            {
                cutSceneScript.adjustWeather(condition.stringData[0]);
                weatherFound = true;
            }
        }
        if (!weatherFound) { cutSceneScript.adjustWeather(""); }
    }

	//scene settings window
	public void showSceneSettingsWindow()
	{
		Logger.Log("running showSceneSettingsWindow() in CutSceneEditorScript");
		// Needs a loaded scene; otherwise it works as a toggle like the other main windows.
		if (!sceneIsLoaded) { playSound("menuError"); mainText.text = "No cut scene open! Click New Scene or Load Scene."; }
		else if (sceneSettingsWindowCG.alpha == 1f) { hideSceneSettingsWindow(); }
		else
		{
			hideWindows();
			sceneSettingsWindowCG.alpha = 1f;
			sceneSettingsWindowCG.interactable = true;
			sceneSettingsWindowCG.blocksRaycasts = true;
			// Fields start from the current values, so confirming without edits keeps them, apart
			// from winAura, which the confirm resets to 0.
			sceneSettingsNameField.text = mapName;
			sceneSettingsMusicField.text = music;
			sceneSettingsNextSceneField.text = nextScene;
			sceneSettingsSaveableCheckBox.passState(saveable, true);
			// Refreshes the next-scene suggestions from the Maps folder each time the window
			// opens.
			getScenes();
			typingWindowOpen = true;
			mainText.text = "Enter your scene's settings, then click the confirm button.";
		}
	}

	void getScenes()
	{
		Logger.Log("   finding all xml files in current campaign's Maps directory!");
		allSceneNames = new List<string>();
		string targetDir = Util.getCustomContentPath("Custom Campaigns/"+Util.currCampaign+"/Maps/");
		Logger.Log("      dir = "+targetDir);
		// When the folder is missing, allSceneNames stays empty and the predictor keeps whatever
		// list it was given before.
		if (Directory.Exists(targetDir))
		{
			string[] assetList = Directory.GetFiles(targetDir);
			for (int i=0 ; i < assetList.Length ; i++)
			{
				// Strips the folder prefix and every ".xml" from the path, so
				// ".../Maps/Forest.xml" becomes "Forest".
				string assetName = assetList[i].Replace(targetDir, "").Replace(".xml", "");
				allSceneNames.Add(assetName);
			}
			for (int i=0 ; i < allSceneNames.Count ; i++) { Logger.Log("     "+allSceneNames[i]); }
			predictiveNextScene.passData(allSceneNames, null);
		}
	}

	public void hideSceneSettingsWindow()
	{
		sceneSettingsWindowCG.alpha = 0f;
		sceneSettingsWindowCG.interactable = false;
		sceneSettingsWindowCG.blocksRaycasts = false;
		typingWindowOpen = false;
	}

	public void validateSceneSettingsFields()
	{
		//check required fields
		string name = sceneSettingsNameField.text;
        string musicTrack = sceneSettingsMusicField.text;
		string theNextScene = sceneSettingsNextSceneField.text;
		string isSaveable = sceneSettingsSaveableCheckBox.getStateAsString();

		// Only the name is required; music, next scene and saveable are taken as entered, and an
		// empty next scene later makes exitEditor show the next-scene prompt.
		if (name.Length > 0)
		{
			mapName = name;
            music = musicTrack;
			nextScene = theNextScene;
			winAura = 0;
			saveable = isSaveable;
            // The chosen track starts playing at once as a preview.
            playMusic(music);
			hideSceneSettingsWindow();
			unsavedChanges = true;
			typingWindowOpen = false;
			mainText.text = "Scene settings saved.";
		}
		else
		{
			playSound("menuError");
			mainText.text = "Your scene needs a name!";
		}
	}

	//conditions window
	public void showConditionsWindow()
	{
		Logger.Log("running showConditionsWindow() in CutSceneEditorScript");
		// This window opens over any others without calling hideWindows, and unlike the main
		// windows it is not a toggle.
		if (!sceneIsLoaded) { playSound("menuError"); mainText.text = "No scene open! Click New Scene or Load Scene."; }
		else 
		{
			playSound("menuClick");
			conditionsWindowCG.alpha = 1f;
			conditionsWindowCG.interactable = true;
			conditionsWindowCG.blocksRaycasts = true;
			// All ten fields are cleared and then filled in order from conditions; a list longer
			// than ten shows only its first ten entries.
			conditions1Field.text = ""; conditions2Field.text = ""; conditions3Field.text = ""; conditions4Field.text = ""; conditions5Field.text = ""; conditions6Field.text = ""; conditions7Field.text = ""; conditions8Field.text = ""; conditions9Field.text = ""; conditions10Field.text = "";
			if (conditions != null)
			{
				if (conditions.Count > 0) { conditions1Field.text = conditions[0]; }
				if (conditions.Count > 1) { conditions2Field.text = conditions[1]; }
				if (conditions.Count > 2) { conditions3Field.text = conditions[2]; }
				if (conditions.Count > 3) { conditions4Field.text = conditions[3]; }
				if (conditions.Count > 4) { conditions5Field.text = conditions[4]; }
				if (conditions.Count > 5) { conditions6Field.text = conditions[5]; }
				if (conditions.Count > 6) { conditions7Field.text = conditions[6]; }
				if (conditions.Count > 7) { conditions8Field.text = conditions[7]; }
				if (conditions.Count > 8) { conditions9Field.text = conditions[8]; }
				if (conditions.Count > 9) { conditions10Field.text = conditions[9]; }
			}
			conditionsDescText.text = "Set global lighting, weather, calendar, and other cut scene conditions here. Start typing for suggestions!";
			conditions1Field.ActivateInputField();
			typingWindowOpen = true;
		}
	}
	public void hideConditionsWindow()
	{
		conditionsWindowCG.alpha = 0f;
		conditionsWindowCG.interactable = false;
		conditionsWindowCG.blocksRaycasts = false;
		typingWindowOpen = false;
	}

	public void validateConditionsFields()
	{
		// Rebuilds the list from non-empty fields in field order, closing gaps: text in fields 1
		// and 3 becomes conditions[0] and conditions[1], and reappears in fields 1 and 2 next time
		// the window opens.
		conditions = new List<string>();
		if (conditions1Field.text != "") { conditions.Add(conditions1Field.text); }
		if (conditions2Field.text != "") { conditions.Add(conditions2Field.text); }
		if (conditions3Field.text != "") { conditions.Add(conditions3Field.text); }
		if (conditions4Field.text != "") { conditions.Add(conditions4Field.text); }
		if (conditions5Field.text != "") { conditions.Add(conditions5Field.text); }
		if (conditions6Field.text != "") { conditions.Add(conditions6Field.text); }
		if (conditions7Field.text != "") { conditions.Add(conditions7Field.text); }
		if (conditions8Field.text != "") { conditions.Add(conditions8Field.text); }
		if (conditions9Field.text != "") { conditions.Add(conditions9Field.text); }
		if (conditions10Field.text != "") { conditions.Add(conditions10Field.text); }
		Logger.Log("validated "+conditions.Count+" scene conditions!");
		playSound("menuClick");
		hideConditionsWindow();
        // The weather on screen is refreshed from the new list before the scene is marked as
        // changed.
        updateWeather();
		unsavedChanges = true;
	}

	//audio browser window
	public void showAudioBrowser()
	{
		audioBrowserScript.showSounds();
		audioBrowserScript.show();
	}

	//load scene window
	public void showLoadSceneWindow()
	{
		// Same one-shot prompt rule as showNewSceneWindow, with "loading" as the mode that proceed
		// reopens.
		if (unsavedChanges && !ignoreUnsavedChanges) { showSaveAndNewSceneWindow("loading"); }
		else
		{
			ignoreUnsavedChanges = false;
			hideWindows();
			mainText.text = "Select a cut scene to load, then click the confirm button.";
			loadSceneWindowScript.show();
			loadSceneWindowScript.showScenes();
		}
	}

	public void hideLoadSceneWindow()
	{
		loadSceneWindowScript.hide();
	}

	public void confirmScene()
	{
		Logger.Log("clicked confirmScene()");
		selectedScene = loadSceneWindowScript.getSceneName();
		// Nothing happens when the load window returns no scene name.
		if (selectedScene != null && selectedScene != "") { openScene(); }
	}

	void getScriptNames() {
		scriptNames = new List<string>();
		// Collects script names in loadedScripts order; it is rerun whenever loadedScripts is
		// replaced.
		for (int i=0 ; i < loadedScripts.Count ; i++) { scriptNames.Add(loadedScripts[i].scriptName); }
	}

	void openScene()
	{
		if (selectedScene != null)
		{
			Logger.Log("running openScene() in CutSceneEditorScript; selectedScene = "+selectedScene);
			// Loads the scene through CutSceneScript.newScene first, then copies the results:
			// frames from the returned CutSceneData, and dialogue, scripts, conditions, rosters,
			// shops and menus from LoadLevel's static fields, which are read right after that
			// call.
			if (selectedScene != "")
			{
				hideWindows();
                cutSceneScript.newScene(selectedScene);
                Logger.Log("   cut scene finished loading in CutSceneScript; resuming load in CutSceneEditorScript...");
                CutSceneData sceneData = cutSceneScript.shareData();
                currFrame = sceneData.currFrame;
                totalFrames = sceneData.loadedNarration.Count;
                narration = sceneData.loadedNarration;
				mapName = selectedScene;
				// A scene with no narration gets one blank frame so narration[currFrame] stays
				// valid.
				if (narration.Count == 0) { narration.Add(""); }
				loadedDialogue = LoadLevel.dialogue;
				loadedScripts = LoadLevel.scripts;
				conditions = LoadLevel.rawConditions;
                getScriptNames();
                updateWeather();
				newRosters = LoadLevel.newRosters;
				shops = LoadLevel.shops;
				menus = LoadLevel.menus;
				allItems = ItemGen.getShopItems();
				Logger.Log("   loadedScripts.Count = "+loadedScripts.Count+"; loadedDialogue.Count = "+loadedDialogue.Count+"; newRosters.Count = "+newRosters.Count+"; shops.Count = "+shops.Count);
				// The keys match those saveScene writes: musictrack, winAura, nextbattle and
				// saveable. A missing key leaves music, nextScene or saveable null; a missing
				// winAura keeps the previous value and an unparsable one becomes 0.
				if (LoadLevel.levelInfo != null) 
				{ 
					LoadLevel.levelInfo.TryGetValue("musictrack", out music); 
                    playMusic(music);
						string numVal;
						LoadLevel.levelInfo.TryGetValue("winAura", out numVal); 
						if (numVal != null) { int.TryParse(numVal, out winAura); }
					LoadLevel.levelInfo.TryGetValue("nextbattle", out nextScene); 
					LoadLevel.levelInfo.TryGetValue("saveable", out saveable); 
				}
				mainText.text = mapName+" successfully loaded!";
				campaignText.text = Util.currCampaign+": "+mapName;
				sceneIsLoaded = true;
				// A freshly loaded scene matches its file, so unsavedChanges is cleared.
				unsavedChanges = false;
				framePicker.passData(currFrame, "0-"+(totalFrames-1).ToString(), 5, "Next", "Prev.");
				// The first frame is shown after loading; displayFrame then takes currFrame from
				// CutSceneScript's reply.
				displayFrame(0, false);
				playSound("menuSelect");
			}
		}
	}

	public void newFrame()
	{
		// Inserts a blank frame right after the current one, or appends when the current frame is
		// last: with 3 frames and currFrame 1, the new frame becomes index 2 and the old index 2
		// moves to 3. currFrame itself does not change.
		if (currFrame < narration.Count-1) { narration.Insert(currFrame+1, ""); }
		else { narration.Add(""); }
		cutSceneScript.passData(narration, null, null, -99);
		totalFrames = narration.Count;
		framePicker.passData(currFrame, "0-"+(totalFrames-1).ToString(), 5, "Next", "Prev.");
		unsavedChanges = true;
	}

	public void deleteFrame()
	{
		// The last remaining frame is emptied instead of removed, so narration never becomes
		// empty; this branch does not set unsavedChanges.
		if (narration.Count == 1) { 
			Logger.Log("deleting only remaining frame in CutSceneEditorScript"); 
			narration[0] = "";
			cutSceneScript.passData(narration, null, null, 0); 
		} else {
			Logger.Log("deleting frame "+currFrame+" out of "+narration.Count);
			int startingCount = narration.Count;
			narration.RemoveAt(currFrame);
			Logger.Log("   new narration.Count = "+narration.Count);
			cutSceneScript.passData(narration, null, null, -99);
			totalFrames = narration.Count;
			unsavedChanges = true;
			int frameModifier = 0;
			// Only deleting the final frame steps back: with 4 frames and currFrame 3, the frame
			// is removed and currFrame becomes 2. Deleting any other frame keeps the same index,
			// which now holds the following frame.
			if (currFrame == startingCount-1) { frameModifier = -1; }
			currFrame += frameModifier;
			framePicker.passData(currFrame, "0-"+(totalFrames-1).ToString(), 5, "Next", "Prev.");
			// incrementFrame(0) redraws whatever frame the picker now holds without moving.
			incrementFrame(0);
		}
	}

	void listNarration()
	{
		for (int i=0 ; i < narration.Count ; i++) { Logger.Log(" - narration[ "+i+"] = "+narration[i]); }
	}

	public void moveFrame(int moveBy)
	{
		Logger.Log("running moveFrame(); currFrame = "+currFrame+", moveBy = "+moveBy);
		// The target must be at least 0 and below narration.Count-1 as counted before the move:
		// with 5 frames and currFrame 2, moveBy +1 (target 3) is allowed and moveBy +2 (target 4)
		// is refused.
		if (currFrame+moveBy >= 0)
		{
			if (currFrame+moveBy < narration.Count-1)
			{
				// The text is cached first because deleteFrame removes it from narration and may
				// change currFrame; it is then reinserted at the target index.
				string cachedNarration = narration[currFrame];
				int moveTo = currFrame+moveBy;
				deleteFrame();
				narration.Insert(moveTo, cachedNarration);
				Logger.Log("   >>> moved frame to narration position "+moveTo+"!  new narration order:"); listNarration();
				currFrame = moveTo;
				framePicker.passData(currFrame, "0-"+(totalFrames-1).ToString(), 5, "Next", "Prev.");
				incrementFrame(0);
			}
			else { Logger.Log("   ERROR: out of bounds!"); }
		}
		else { Logger.Log("   ERROR: out of bounds!"); }
	}

	//edit rosters window
	public void showRostersWindow()
	{
		Logger.Log("running showRostersWindow() in CutSceneEditorScript");
		if (!sceneIsLoaded) { playSound("menuError"); mainText.text = "No cut scene open! Click New Scene or Load Scene."; }
		else if (rosterWindowCG.alpha == 1f) { hideRostersWindow(); }
		else 
		{
			hideWindows();
			rosterWindowCG.alpha = 1f;
			rosterWindowCG.interactable = true;
			rosterWindowCG.blocksRaycasts = true;
			// The picker offers rosters 0 to 9 and opens on the roster last edited.
			rosterNumPicker.passData(editingRoster, "0-9", 1, null, null);
			updateRosterList();
			configureRosterButtons();
			mainText.text = "Enter a roster, then click slots to add characters.";
		}
	}

	public void hideRostersWindow()
	{
		rosterWindowCG.alpha = 0f;
		rosterWindowCG.interactable = false;
		rosterWindowCG.blocksRaycasts = false;
		mainText.text = "";
	}

	public void changeRoster()
	{
		// Switching rosters reloads the names from newRosters and relabels the roster grid.
		editingRoster = rosterNumPicker.getValue();
		updateRosterList();
		configureRosterButtons();
	}

	void updateRosterList()
	{
		string rosterForKey;
		// A roster number with no entry starts as an empty list; TryGetValue leaves rosterForKey
		// null in that case.
		newRosters.TryGetValue(editingRoster, out rosterForKey);
		if (rosterForKey != null) { currCharsInRoster = Util.splitString(rosterForKey, ','); }
		else { currCharsInRoster = new List<string>(); }
	}

	void configureRosterButtons()
	{
		Logger.Log("running configureRosterButtons() in CutSceneEditorScript; editingRoster = "+editingRoster);
		// Labels the 31 roster buttons in order, leaving buttons after the last name blank.
		for (int i=0 ; i < rosterButtons.Count ; i++)
		{
			Logger.Log("   rosterButtons "+i);
			if (i < currCharsInRoster.Count) { rosterButtons[i].GetComponentInChildren<TextMeshProUGUI>().text = currCharsInRoster[i]; }
			else { rosterButtons[i].GetComponentInChildren<TextMeshProUGUI>().text = ""; }
		}
	}

	public void selectRosterSlot(int fromBtn)
	{
		// Remembers which roster button was clicked so selectNewUnit knows which slot to fill or
		// clear.
		currRosterSlot = fromBtn;
		showAddToRosterWindow();
	}

	public void showAddToRosterWindow()
	{
		Logger.Log("running showAddToRosterWindow() in CutSceneEditorScript");
		addToRosterWindowCG.alpha = 1f;
		addToRosterWindowCG.interactable = true;
		addToRosterWindowCG.blocksRaycasts = true;
		configureUnitButtons();
		mainText.text = "Choose a unit to add to roster "+editingRoster.ToString()+".";
	}

	public void hideAddToRosterWindow()
	{
		addToRosterWindowCG.alpha = 0f;
		addToRosterWindowCG.interactable = false;
		addToRosterWindowCG.blocksRaycasts = false;
		mainText.text = "Click slots to add or edit characters in roster.";
	}

	void configureUnitButtons()
	{
		Logger.Log("running configureUnitButtons() in CutSceneEditorScript");
		if (characterLibrary != null)
		{
			newUnitTotalPages = Mathf.CeilToInt((float)(characterLibrary.Count/newUnitsPerPage));
			unitPagePicker.passData(newUnitPage, "0-"+newUnitTotalPages.ToString(), 5, "Next", "Prev.");
			Logger.Log("   characterLibrary.Count = "+characterLibrary.Count+"; newUnitsPerPage = "+newUnitsPerPage+"; newUnitTotalPages = "+newUnitTotalPages);
			// Shows one page of units starting at newUnitPage*newUnitsPerPage, labeling each
			// button with the unit's loadID; buttons past the end of the library are blanked.
			int index = newUnitPage*newUnitsPerPage;
			for (int i=0 ; i < newUnitsPerPage ; i++)
			{
				int currNum = (index + i);
				if (currNum < characterLibrary.Count)
				{
					string loadID; characterLibrary[currNum].TryGetValue("loadID", out loadID);
					if (loadID != null) { unitButtons[i].GetComponentInChildren<TextMeshProUGUI>().text = loadID; }
				}
				else { unitButtons[i].GetComponentInChildren<TextMeshProUGUI>().text = ""; }
			}
		}
	}

	public void incrementUnitsPage()
	{
		newUnitPage = unitPagePicker.getValue();
		configureUnitButtons();
	}

	public void selectNewUnit(int fromBtn)
	{
		Logger.Log("running selectNewUnit(); fromBtn = "+fromBtn);
		// A non-negative fromBtn takes that unit button's label. A slot already holding a name is
		// replaced; any later slot appends at the end, so with roster "A,B" choosing C from slot 5
		// gives "A,B,C". A fromBtn of -1 removes the name in the selected slot if it has one.
		if (fromBtn > -1)
		{
			string unit = unitButtons[fromBtn].GetComponentInChildren<TextMeshProUGUI>().text;
			if (unit != null)
			{
				if (currRosterSlot < currCharsInRoster.Count) { currCharsInRoster[currRosterSlot] = unit; }
				else { currCharsInRoster.Add(unit); }
			}
		} else {
			if (currRosterSlot < currCharsInRoster.Count) {
				Logger.Log("   removing "+currCharsInRoster[currRosterSlot]+" from roster slot "+currRosterSlot);
				currCharsInRoster.RemoveAt(currRosterSlot); }
		}
		// The roster is stored back as one comma-joined string under its number, even when it ends
		// up empty.
		newRosters[editingRoster] = Util.concatenateStringList(currCharsInRoster, ",", false, 0);
		Logger.Log("   new roster "+editingRoster+":"+newRosters[editingRoster]);
		hideAddToRosterWindow();
		configureRosterButtons();
		unsavedChanges = true;
	}

	//edit shops window
	public void showEditShopsWindow()
	{
		Logger.Log("running showEditShopsWindow() in CutSceneEditorScript");
		// Needs a loaded scene and toggles like the other main windows; the preview text is
		// cleared on opening.
		if (!sceneIsLoaded) { playSound("menuError"); mainText.text = "No cut scene open! Click New Scene or Load Scene."; }
		else if (editShopsWindowCG.alpha == 1f) { hideEditShopsWindow(); }
		else 
		{
			hideWindows();
			Logger.Log("   showing the edit shops window now!");
			editShopsWindowCG.alpha = 1f;
			editShopsWindowCG.interactable = true;
			editShopsWindowCG.blocksRaycasts = true;
			configureShopButtons();
			shopPreviewText.text = "";
			mainText.text = "Edit and create shops that can appear in this scene.";
		}
	}

	public void hideEditShopsWindow()
	{
		editShopsWindowCG.alpha = 0f;
		editShopsWindowCG.interactable = false;
		editShopsWindowCG.blocksRaycasts = false;
	}

	void configureShopButtons()
	{
		Logger.Log("running configureShopButtons() in CutSceneEditorScript");
	    if (loadedDialogue != null)
	    {
	    	shopTotalPages = Mathf.CeilToInt((float)(shops.Count/shopsPerPage));
	    	editShopsPagePicker.passData(shopPage, "0-"+shopTotalPages.ToString(), 2, "Next", "Prev.");
	    	Logger.Log("   shops.Count = "+shops.Count+"; shopsPerPage = "+shopsPerPage+"; shopTotalPages = "+shopTotalPages);
	    	// Labels the buttons of the current page with shop names; buttons past the end of
	    	// shops are blank.
	    	int index = shopPage*shopsPerPage;
	    	for (int i=0 ; i < shopsPerPage ; i++)
	    	{
	    		int currShop = (index + i);
	    		if (currShop < shops.Count)
	    		{
	    			Logger.Log("   currShop = "+currShop);
	    			string shopName = shops[currShop].name;
	    			if (shopName != null) { Logger.Log("   shopName = "+shopName); shopButtons[i].GetComponentInChildren<TextMeshProUGUI>().text = shopName; }
	    			else { shopButtons[i].GetComponentInChildren<TextMeshProUGUI>().text = ""; }
	    		}
	    		else
	    		{
	    			shopButtons[i].GetComponentInChildren<TextMeshProUGUI>().text = "";
	    		}
	    	}
	    }
	}

	public void incrementShopsPage()
	{
		shopPage = editShopsPagePicker.getValue();
		configureShopButtons();
	}

	public void createNewShop()
	{
		Logger.Log("running createNewShop()");
		// -1 marks a new shop; nothing is added to shops until either a stock or the shop window
		// is confirmed.
		selectedShop = -1;
		selectedStockSlot = -1;
		showEditShopWindow();
	}

	public void editShop(int fromBtn)
	{
		Logger.Log("running editShop(); fromBtn = "+fromBtn);
		if (fromBtn > -1)
		{
			// Converts the page-relative button into an index into shops; a blank button beyond
			// the list shows an error instead of creating a shop.
			int currShop = (shopPage*shopsPerPage)+fromBtn;
			if (currShop < shops.Count)
			{
				selectedShop = currShop;
				selectedStockSlot = -1;
				showEditShopWindow();
			}
			else { playSound("menuError"); mainText.text = "Use New Shop button to create a shop!"; }
		}
	}

	public void previewShop(int fromBtn) {
		string shopPreview = "";
		// Builds a rich-text summary of the given shop, including its stock count per category; -1
		// or a blank button clears the preview, which validateEditShopWindow relies on through
		// previewShop(-1).
		if (fromBtn > -1)
		{
			int currShop = (shopPage*shopsPerPage)+fromBtn;
			if (currShop < shops.Count) {
				shopPreview = "<b>"+shops[currShop].name+"</b>\n \n";
				shopPreview += "<u>Cost % multiplier:</u> "+shops[currShop].costPercent+"\n";
				shopPreview += "<u>Base sale price %:</u> "+shops[currShop].baseSalePricePercent+"\n";
				shopPreview += "<u>Base item quality:</u> "+shops[currShop].itemQuality+"\n";
				shopPreview += "<u>Quality variance:</u> "+shops[currShop].qualityVariance+"\n";
				shopPreview += "<u>Food cost %:</u> "+shops[currShop].foodCostPercent+"\n";
				shopPreview += "<u>Weapon stocks:</u> "+shops[currShop].countStocks("Weapons")+"\n";
				shopPreview += "<u>Armor stocks:</u> "+shops[currShop].countStocks("Armor")+"\n";
				shopPreview += "<u>Misc. stocks:</u> "+shops[currShop].countStocks("Misc.")+"\n";
				shopPreview += "<u>Consumable stocks:</u> "+shops[currShop].countStocks("Consumables")+"\n";
				shopPreview += "<u>Food stocks:</u> "+shops[currShop].countStocks("Food")+"\n";
			}
		}
		shopPreviewText.text = shopPreview;
	}

	void showEditShopWindow()
	{
		Logger.Log("running showEditShopWindow() in CutSceneEditorScript");
		editShopWindowCG.alpha = 1f;
		editShopWindowCG.interactable = true;
		editShopWindowCG.blocksRaycasts = true;
		typingWindowOpen = true;
		// A new shop gets empty fields and focus on its name; an existing shop shows its stored
		// values.
		if (selectedShop == -1)
		{
			Logger.Log("   creating a new shop to edit");
			shopNameInputField.text = "";
			costMultInputField.text = "";
			sellingPriceInputField.text = "";
			itemQualityInputField.text = "";
			qualityVarianceInputField.text = "";
			foodCostInputField.text = "";
			shopNameInputField.ActivateInputField();
		}
		else
		{
			Logger.Log("   editing an existing shop; shop "+selectedShop);
			shopNameInputField.text = shops[selectedShop].name;
			// A "-VAL:" expression is shown as written, so confirming the window keeps it.
			costMultInputField.text = shops[selectedShop].costPercentStr.Contains("-VAL:") ? shops[selectedShop].costPercentStr : shops[selectedShop].costPercent.ToString();
			sellingPriceInputField.text = shops[selectedShop].salePricePercentStr.Contains("-VAL:") ? shops[selectedShop].salePricePercentStr : shops[selectedShop].baseSalePricePercent.ToString();
			itemQualityInputField.text = shops[selectedShop].itemQuality.ToString();
			qualityVarianceInputField.text = shops[selectedShop].qualityVariance.ToString();
			foodCostInputField.text = shops[selectedShop].foodCostPercentStr.Contains("-VAL:") ? shops[selectedShop].foodCostPercentStr : shops[selectedShop].foodCostPercent.ToString();
		}
		// Stock slots are redrawn for the selected shop; with no shop stored yet only slot 0 is
		// offered.
		configureStockSlots();
		playSound("menuClick");
	}

	public void addStockSlot(string slotType, int slotNum, int parentShop)
	{
		Logger.Log("running addStockSlot() in CutSceneEditorScript; slotType = "+slotType+", slotNum = "+slotNum);
		// Adds an empty Stock only when a stored shop is selected; for a new shop the slots are
		// just redrawn, and the first stock is created by validateEditStockWindow instead.
		if (selectedShop > -1) { shops[selectedShop].stock.Add(new Stock()); }
		configureStockSlots();
	}

	public void removeStockSlot(string slotType, int slotNum, int parentDialogue)
	{
		Logger.Log("running removeStockSlot() in CutSceneEditorScript; slotType = "+slotType+", slotNum = "+slotNum);
		// slotNum is an index into the selected shop's stock list.
		if (selectedShop > -1) { shops[selectedShop].stock.RemoveAt(slotNum); }
		configureStockSlots();
	}

	public void editStockSlot(string slotType, int slotNum, int parentDialogue)
	{
		Logger.Log("running editStockSlot() in CutSceneEditorScript; slotType = "+slotType+", slotNum = "+slotNum);
		// Only slots tagged "Stock" open the stock window.
		if (slotType == "Stock") { showEditStockWindow(slotNum); }
	}

	public void showEditStockWindow(int slotNum)
	{
		Logger.Log("running showEditStockWindow() in CutSceneEditorScript");
		selectedStockSlot = slotNum;
		editStockWindowCG.alpha = 1f;
		editStockWindowCG.interactable = true;
		editStockWindowCG.blocksRaycasts = true;
		// With a shop selected, the fields show the stock at slotNum, with the pick number from
		// getPickNumAsString and item names joined by commas; without one, the fields keep their
		// earlier text.
		if (selectedShop > -1)
		{
			stockTypeInputField.text = shops[selectedShop].stock[slotNum].category;
			stockChanceInputField.text = shops[selectedShop].stock[slotNum].chance.ToString();
			stockNumToPickInputField.text = shops[selectedShop].getPickNumAsString(slotNum);
			stockMaterialsInputField.text = shops[selectedShop].stock[slotNum].materials;
			stockItemNamesInputField.text = Util.concatenateStringList(shops[selectedShop].stock[slotNum].itemNames, ",", false, 0);
		}
		stockTypeInputField.ActivateInputField();
	}

	public void validateEditStockWindow()
	{
		Logger.Log("running validateEditStockWindow() in CutSceneEditorScript; selectedStockSlot = "+selectedStockSlot+"; selectedShop = "+selectedShop+"/"+shops.Count);
		// Confirming stock on a new shop first appends a new ShopData and selects it;
		// validateEditShopWindow later finds selectedShop already set and fills in that same shop
		// rather than adding a second one.
		if (selectedShop == -1 || selectedShop >= shops.Count)
		{
			shops.Add(new ShopData());
			selectedShop = shops.Count-1;
			Logger.Log("   added new shop! selectedShop = "+selectedShop+"/"+shops.Count);
		}
		// A -1 or out-of-range slot appends an empty Stock and points selectedStockSlot at it, so
		// the checks below always have an entry to write into.
		if (selectedStockSlot == -1 || selectedStockSlot >= shops[selectedShop].stock.Count)
		{
			shops[selectedShop].stock.Add(new Stock());
			selectedStockSlot = shops[selectedShop].stock.Count-1;
			Logger.Log("   added new stock slot! selectedStockSlot = "+selectedStockSlot+"/"+shops[selectedShop].stock.Count);
		}else{Logger.Log("   no need for a new stock slot; selectedStockSlot = "+selectedStockSlot+", shops[ "+selectedShop+" ].stock.Count = "+shops[selectedShop].stock.Count);}
		if (selectedShop < shops.Count) {
		if (selectedStockSlot < shops[selectedShop].stock.Count)
		{
		// Checks run in order and stop at the first failure: the category must be one of
		// shopCategories, and chance, pick number and item names must be non-empty. Each failure
		// plays the error sound and explains itself in mainText.
		if (Util.isStringInList(shopCategories, stockTypeInputField.text))
		{
		if (stockChanceInputField.text != "")
		{
		if (stockNumToPickInputField.text != "")
		{
		if (stockItemNamesInputField.text != "")
		{

		//further content checks
		bool contentChecks = false;
		// Item names containing "GEN:" also require materials; without "GEN:" the materials field
		// may stay blank.
		if (stockItemNamesInputField.text.Contains("GEN:")) { contentChecks = true; }
		if (!contentChecks || stockMaterialsInputField.text != "")
		{
			shops[selectedShop].stock[selectedStockSlot].category = stockTypeInputField.text;
			shops[selectedShop].stock[selectedStockSlot].materials = stockMaterialsInputField.text;
			// chance must parse as an int and numToPick must accept the text through its own
			// Parse; only then are item names split on commas and the window closed.
			if (int.TryParse(stockChanceInputField.text, out shops[selectedShop].stock[selectedStockSlot].chance))
			{
				if (shops[selectedShop].stock[selectedStockSlot].numToPick.Parse(stockNumToPickInputField.text))
				{
					shops[selectedShop].stock[selectedStockSlot].itemNames = Util.splitString(stockItemNamesInputField.text, ',');
					hideEditStockWindow();
					configureStockSlots();
					playSound("menuClick");
				}
				else
				{
					playSound("menuError");
					mainText.text = "Stock number must be a valid integer or range!";
				}
				
			}
			else
			{
				playSound("menuError");
				mainText.text = "Stock chance must be a valid integer value!";
			}
		}
		else
		{
			playSound("menuError");
			mainText.text = "Must input available materials to generate procedural equipment!";
		}
		} // end content checks

		else
		{
			playSound("menuError");
			mainText.text = "Must input at least one item in stock!";
		}
		} else
		{
			playSound("menuError");
			mainText.text = "Must input a value for the amount of stock to pick!";
		}
		} else
		{
			playSound("menuError");
			mainText.text = "Must input a chance value for the stock to appear!";
		}
		} else
		{
			playSound("menuError");
			mainText.text = "Must input a valid stock type: Weapons, Armor, Misc., Consumables, or Food!";
		}
		} else {
			playSound("menuError");
			Logger.Log("   selectedStockSlot "+selectedStockSlot+" is not < shops[ "+selectedShop+" ].stock.Count of "+shops[selectedShop].stock.Count);
		} } else {
			playSound("menuError");
			Logger.Log("   selectedShop "+selectedShop+" is not < shops.Count of "+shops.Count);
		}
	}

	public void hideEditStockWindow()
	{
		// Clearing the slot index means the next confirm without a chosen slot appends a new stock
		// entry.
		selectedStockSlot = -1;
		editStockWindowCG.alpha = 0f;
		editStockWindowCG.interactable = false;
		editStockWindowCG.blocksRaycasts = false;
	}

	public void moveStockSlot(int slotNum, string upOrDown)
	{
		Logger.Log("running moveStockSlot() in CutSceneEditorScript; slotNum = "+slotNum+", upOrDown = "+upOrDown);
		// Up needs slotNum above 0 and Down needs slotNum below the last of the 16 slot widgets;
		// the swap also needs an entry at the target index. Down from slot 1 puts slot 2's stock
		// at 1 and slot 1's at 2.
		if ((upOrDown == "Up" && slotNum > 0) || (upOrDown == "Down" && slotNum < stockSlots.Count-1))
		{
			int moveTo = slotNum;
			if (upOrDown == "Up") { moveTo -= 1; }
			else if (upOrDown == "Down") { moveTo += 1; }
			if (selectedShop > -1)
			{
				if (shops[selectedShop].stock.ElementAtOrDefault(moveTo) != null)
				{
					Stock cachedStock = shops[selectedShop].stock[slotNum];
					Stock newStock = shops[selectedShop].stock[moveTo];
					shops[selectedShop].stock[slotNum] = newStock;
					shops[selectedShop].stock[moveTo] = cachedStock;
					configureStockSlots();
					playSound("menuClick");
				} else { playSound("menuError"); }
			}
		} else { playSound("menuError"); }
	}

	public void configureStockSlots()
	{
		// Slot i shows stock i; the slot at index stock.Count is reset to offer a new entry and
		// later slots are hidden. A shop with 2 stocks shows slots 0 and 1, resets slot 2 and
		// hides 3 to 15.
		for (int i=0 ; i < stockSlots.Count ; i++)
		{
			if (selectedShop > -1)
			{
				if (i < shops[selectedShop].stock.Count)
				{
					// A Weapons stock with chance 40 is labeled "Weapons  ( 40% )".
					string label = shops[selectedShop].stock[i].category+"  ( "+shops[selectedShop].stock[i].chance+"% )";
					stockSlots[i].GetComponent<ActionReplySlotScript>().passData(null, this, label, Util.concatenateStringList(shops[selectedShop].stock[i].itemNames, ",", false, 0), selectedShop, i);
					stockSlots[i].GetComponent<ActionReplySlotScript>().activateSlot();
				}
				else if (i == shops[selectedShop].stock.Count)
				{
					stockSlots[i].GetComponent<ActionReplySlotScript>().passData(null, this, "", "", selectedShop, i);
					stockSlots[i].GetComponent<ActionReplySlotScript>().resetSelf();
				}
				else
				{
					stockSlots[i].GetComponent<ActionReplySlotScript>().passData(null, this, "", "", selectedShop, i);
					stockSlots[i].GetComponent<ActionReplySlotScript>().hide();
				}
			}
			else
			{
				if (i == 0) 
				{
					stockSlots[i].GetComponent<ActionReplySlotScript>().passData(null, this, "", "", selectedShop, i);
					stockSlots[i].GetComponent<ActionReplySlotScript>().resetSelf();
				}
				else
				{
					stockSlots[i].GetComponent<ActionReplySlotScript>().passData(null, this, "", "", selectedShop, i);
					stockSlots[i].GetComponent<ActionReplySlotScript>().hide();
				}
			}
		}
	}

	public void validateEditShopWindow()
	{
		Logger.Log("running validateEditShopWindow() in CutSceneEditorScript; selectedShop = "+selectedShop+"/"+(shops.Count-1));
		// A shop not yet stored is appended here and selected, so the fields below have a target.
		if (selectedShop == -1)
		{
			shops.Add(new ShopData());
			selectedShop = shops.Count-1;
		}
		shops[selectedShop].name = shopNameInputField.text;
		// Text containing "-VAL:" is kept as a string for saving; other text clears the string, so
		// the number is saved. The int.TryParse below stores 0 for an expression.
		if (costMultInputField.text.Contains("-VAL:")) { shops[selectedShop].costPercentStr = costMultInputField.text; }
		else { shops[selectedShop].costPercentStr = ""; }
		if (sellingPriceInputField.text.Contains("-VAL:")) { shops[selectedShop].salePricePercentStr = sellingPriceInputField.text; }
		else { shops[selectedShop].salePricePercentStr = ""; }
		if (foodCostInputField.text.Contains("-VAL:")) { shops[selectedShop].foodCostPercentStr = foodCostInputField.text; }
		else { shops[selectedShop].foodCostPercentStr = ""; }
		// int.TryParse stores 0 for empty or non-numeric text, so a blank field saves as 0.
		int.TryParse(costMultInputField.text, out shops[selectedShop].costPercent);
		int.TryParse(sellingPriceInputField.text, out shops[selectedShop].baseSalePricePercent);
		int.TryParse(itemQualityInputField.text, out shops[selectedShop].itemQuality);
		int.TryParse(qualityVarianceInputField.text, out shops[selectedShop].qualityVariance);
		int.TryParse(foodCostInputField.text, out shops[selectedShop].foodCostPercent);
		// hideEditShopWindow resets selectedShop to -1 after the values are written, so the next
		// opening starts clean.
		hideEditShopWindow();
		previewShop(-1);
		configureShopButtons();
		playSound("menuSelect");
	}

	public void hideEditShopWindow()
	{
		selectedShop = -1;
		editShopWindowCG.alpha = 0f;
		editShopWindowCG.interactable = false;
		editShopWindowCG.blocksRaycasts = false;
		typingWindowOpen = false;
	}

	//item box window
	public void showItemBoxWindow()
	{
		int numToSortBy = 0;
		// Items are sorted by the category typed in the stock type field; a name missing from
		// sortModeReference, such as "Food", leaves numToSortBy at 0, the Weapons mode.
		sortModeReference.TryGetValue(stockTypeInputField.text, out numToSortBy);
		allItems = Util.sortItems(allItems, sortModes, numToSortBy);
		stockItemsMenu.passData(allItems);
		stockItemsMenu.show();
	}

	public void appendItem(Item item)
	{
		// Adds the picked item's name to the comma list: "Sword" followed by "Shield" gives
		// "Sword,Shield".
		if (stockItemNamesInputField.text != "") { stockItemNamesInputField.text = stockItemNamesInputField.text+","; }
		stockItemNamesInputField.text = stockItemNamesInputField.text+item.itemName;
	}

	//edit menus window
	public void showEditMenusWindow()
	{
		Logger.Log("running showEditMenusWindow() in CutSceneEditorScript");
		if (!sceneIsLoaded) { playSound("menuError"); mainText.text = "No cut scene open! Click New Scene or Load Scene."; }
		else if (editMenusWindowCG.alpha == 1f) { hideEditMenusWindow(); }
		else 
		{
			hideWindows();
			Logger.Log("   showing the edit menus window now!");
			editMenusWindowCG.alpha = 1f;
			editMenusWindowCG.interactable = true;
			editMenusWindowCG.blocksRaycasts = true;
			// Needs a loaded scene and toggles like the other main windows; the preview text is
			// cleared on opening.
			configureMenuButtons();
			menuPreviewText.text = "";
			mainText.text = "Edit and create menus that can appear in this scene.";
		}
	}

	public void hideEditMenusWindow()
	{
		editMenusWindowCG.alpha = 0f;
		editMenusWindowCG.interactable = false;
		editMenusWindowCG.blocksRaycasts = false;
	}

	void configureMenuButtons()
	{
		Logger.Log("running configureMenuButtons() in CutSceneEditorScript");
	    if (loadedDialogue != null)
	    {
	    	menuTotalPages = Mathf.CeilToInt((float)(menus.Count/menusPerPage));
	    	editMenusPagePicker.passData(menuPage, "0-"+menuTotalPages.ToString(), 2, "Next", "Prev.");
	    	Logger.Log("   menus.Count = "+menus.Count+"; menusPerPage = "+menusPerPage+"; menuTotalPages = "+menuTotalPages);
	    	// Menus are listed page by page like shops, 13 per page, by name, with blank buttons
	    	// past the end.
	    	int index = menuPage*menusPerPage;
	    	for (int i=0 ; i < menusPerPage ; i++)
	    	{
	    		int currMenu = (index + i);
	    		if (currMenu < menus.Count)
	    		{
	    			string menuName = menus[currMenu].name;
	    			if (menuName != null) { menuButtons[i].GetComponentInChildren<TextMeshProUGUI>().text = menuName; }
	    			else { menuButtons[i].GetComponentInChildren<TextMeshProUGUI>().text = ""; }
	    		}
	    		else
	    		{
	    			menuButtons[i].GetComponentInChildren<TextMeshProUGUI>().text = "";
	    		}
	    	}
	    }
	}

	public void incrementMenusPage()
	{
		menuPage = editMenusPagePicker.getValue();
		configureMenuButtons();
	}

	public void createNewMenu()
	{
		Logger.Log("running createNewMenu()");
		// Marks creation so that canceling can undo the provisional menu showEditMenuWindow
		// appends.
		selectedMenu = -1;
		selectedMenuButton = -1;
		creatingNewMenu = true;
		showEditMenuWindow();
	}

	public void editMenu(int fromBtn)
	{
		Logger.Log("running editMenu(); fromBtn = "+fromBtn);
		if (fromBtn > -1)
		{
			// Converts the page-relative button into an index into menus; a blank button beyond
			// the list only plays the error sound.
			int currMenu = (menuPage*menusPerPage)+fromBtn;
			if (currMenu < menus.Count)
			{
				selectedMenu = currMenu;
				selectedMenuButton = -1;
				showEditMenuWindow();
			}
			else { playSound("menuError"); }
		}
	}

	public void previewMenu(int fromBtn) {
		Logger.Log("running previewMenu(); fromBtn = "+fromBtn);
		// Shows the menu's name, its text and each button's name; -1 or a blank button clears the
		// preview.
		string menuPreview = "";
		if (fromBtn > -1)
		{
			int currMenu = (menuPage*menusPerPage)+fromBtn;
			if (currMenu < menus.Count) {
				menuPreview = "<b>"+menus[currMenu].name+"</b>\n \n";
				menuPreview = menuPreview + menus[currMenu].text + "\n \n";
				for (int i=0 ; i < menus[currMenu].buttons.Count ; i++) {
					menuPreview = menuPreview + menus[currMenu].buttons[i].name + "\n"; }
			}
		}
		menuPreviewText.text = menuPreview;
	}

	void showEditMenuWindow()
	{
		Logger.Log("running showEditMenuWindow() in CutSceneEditorScript");
		editMenuWindowCG.alpha = 1f;
		editMenuWindowCG.interactable = true;
		editMenuWindowCG.blocksRaycasts = true;
		typingWindowOpen = true;
		// Unlike shops, a new menu is appended to menus as soon as the window opens, so the button
		// slots have a MenuData to edit; hideEditMenuWindow removes it again if creation is
		// canceled.
		if (selectedMenu == -1)
		{
			Logger.Log("   creating a new menu to edit");
			menus.Add(new MenuData());
			selectedMenu = menus.Count-1;
			menuNameInputField.text = "";
			menuTextInputField.text = "";
			menuNameInputField.ActivateInputField();
		}
		else
		{
			Logger.Log("   editing an existing menu: "+selectedMenu);
			menuNameInputField.text = menus[selectedMenu].name;
			menuTextInputField.text = menus[selectedMenu].text;
		}
		configureMenuButtonSlots();
	}

	public void addMenuButtonSlot(string slotType, int slotNum, int parentMenu)
	{
		Logger.Log("running addMenuButtonSlot() in CutSceneEditorScript; slotType = "+slotType+", slotNum = "+slotNum);
		// A new, empty button is appended to the selected menu before the slots are redrawn.
		if (selectedMenu > -1) { menus[selectedMenu].buttons.Add(new MenuButtonData()); }
		configureMenuButtonSlots();
	}

	public void removeMenuButtonSlot(string slotType, int slotNum, int parentMenu)
	{
		Logger.Log("running removeMenuButtonSlot() in CutSceneEditorScript; slotType = "+slotType+", slotNum = "+slotNum+", selectedMenu = "+selectedMenu);
		// The index is checked against the button count, so a slot with no button behind it
		// removes nothing.
		if (selectedMenu > -1 && slotNum < menus[selectedMenu].buttons.Count) { menus[selectedMenu].buttons.RemoveAt(slotNum); }
		configureMenuButtonSlots();
	}

	public void editMenuButtonSlot(string slotType, int slotNum, int parentMenu)
	{
		Logger.Log("running editMenuButtonSlot() in CutSceneEditorScript; slotType = "+slotType+", slotNum = "+slotNum+", selectedMenu = "+selectedMenu);
		if (selectedMenu > -1) { showEditMenuButtonWindow(slotNum); }
	}

	public void showEditMenuButtonWindow(int slotNum)
	{
		Logger.Log("running showEditMenuButtonWindow() in CutSceneEditorScript");
		if (selectedMenu > -1)
		{
			selectedMenuButton = slotNum;
			// A slot just past the end appends one empty MenuButtonData so the fields below can
			// read it; only one is added, so slotNum must be at most the current button count.
			if (selectedMenuButton >= menus[selectedMenu].buttons.Count)
			{
				Logger.Log("  uh oh--selectedMenuButton is "+selectedMenuButton+" but there's only "+menus[selectedMenu].buttons.Count+" buttons in the menu data. Adding one!");
				menus[selectedMenu].buttons.Add(new MenuButtonData());
			}
			editMenuButtonWindowCG.alpha = 1f;
			editMenuButtonWindowCG.interactable = true;
			editMenuButtonWindowCG.blocksRaycasts = true;
			menuButtonNameInputField.text = menus[selectedMenu].buttons[slotNum].name;
			menuButtonExplanationInputField.text = menus[selectedMenu].buttons[slotNum].explanation;
			menuButtonRunsInputField.text = menus[selectedMenu].buttons[slotNum].runsScript;
			string grayOutStr = "", warnStr = "";
			// Warnings are shown as basedOn/range/text; if several of one type exist, the last one
			// fills its field.
			if (menus[selectedMenu].buttons[slotNum].warnings.Count > 0) {
				for (int i=0 ; i < menus[selectedMenu].buttons[slotNum].warnings.Count ; i++) {
					if (menus[selectedMenu].buttons[slotNum].warnings[i].type == "grayOut") {
						string warnBasedOn = menus[selectedMenu].buttons[slotNum].warnings[i].basedOn;
						string warnRange = menus[selectedMenu].buttons[slotNum].warnings[i].withinRange.ToString();
						string warnText = menus[selectedMenu].buttons[slotNum].warnings[i].warningText;
						grayOutStr = warnBasedOn+"/"+warnRange+"/"+warnText; } 
					else if (menus[selectedMenu].buttons[slotNum].warnings[i].type == "yesNo") {
						string warnBasedOn = menus[selectedMenu].buttons[slotNum].warnings[i].basedOn;
						string warnRange = menus[selectedMenu].buttons[slotNum].warnings[i].withinRange.ToString();
						string warnText = menus[selectedMenu].buttons[slotNum].warnings[i].warningText;
						warnStr = warnBasedOn+"/"+warnRange+"/"+warnText; }
				}
			}
			menuButtonGrayOutInputField.text = grayOutStr;
			menuButtonWarnInputField.text = warnStr;
		}
	}

	/// <summary>
	/// A confirmed warning replaces any earlier one of the same type, and both fields need at least
	/// three "/"-separated parts to create one. For example, "gold/0-10/Too poor" gives basedOn
	/// "gold", range "0-10" and text "Too poor".
	/// </summary>
	public void validateEditMenuButtonWindow()
	{
		Logger.Log("running validateEditMenuButtonWindow() in CutSceneEditorScript");
		// Name and script are required while the explanation may be empty; a warning field with
		// fewer than three parts leaves any stored warning of that type unchanged.
		if (selectedMenuButton < menus[selectedMenu].buttons.Count)
		{
			if (menuButtonNameInputField.text != "")
			{
				if (menuButtonRunsInputField.text != "")
				{
					menus[selectedMenu].buttons[selectedMenuButton].name = menuButtonNameInputField.text;
					menus[selectedMenu].buttons[selectedMenuButton].explanation = menuButtonExplanationInputField.text;
					menus[selectedMenu].buttons[selectedMenuButton].runsScript = menuButtonRunsInputField.text;
					string grayOut = menuButtonGrayOutInputField.text;
					string warn = menuButtonWarnInputField.text;
					List<string> grayParams = Util.splitString(grayOut, '/');
					if (grayParams.Count > 2) {
						MenuWarning newWarning = new MenuWarning();
						newWarning.type = "grayOut";
						newWarning.basedOn = grayParams[0];
						newWarning.withinRange.Parse(grayParams[1]);
						newWarning.warningText = grayParams[2];
						menus[selectedMenu].buttons[selectedMenuButton].warnings.RemoveAll(w => w.type == "grayOut");
						menus[selectedMenu].buttons[selectedMenuButton].warnings.Add(newWarning);
					}
					List<string> warnParams = Util.splitString(warn, '/');
					if (warnParams.Count > 2) {
						MenuWarning newWarning = new MenuWarning();
						newWarning.type = "yesNo";
						newWarning.basedOn = warnParams[0];
						newWarning.withinRange.Parse(warnParams[1]);
						newWarning.warningText = warnParams[2];
						menus[selectedMenu].buttons[selectedMenuButton].warnings.RemoveAll(w => w.type == "yesNo");
						menus[selectedMenu].buttons[selectedMenuButton].warnings.Add(newWarning);
					}
					hideEditMenuButtonWindow();
					configureMenuButtonSlots();
				} else { playSound("menuError"); mainText.text = "Must input a script to run upon clicking the button!"; }
			} else { playSound("menuError"); mainText.text = "Must input a name for the button!"; }
		}
	}

	public void hideEditMenuButtonWindow()
	{
		// Clearing the index marks that no button is being edited.
		selectedMenuButton = -1;
		editMenuButtonWindowCG.alpha = 0f;
		editMenuButtonWindowCG.interactable = false;
		editMenuButtonWindowCG.blocksRaycasts = false;
	}

	public void moveMenuButtonSlot(int slotNum, string upOrDown)
	{
		Logger.Log("running moveMenuButtonSlot() in CutSceneEditorScript; slotNum = "+slotNum+", upOrDown = "+upOrDown);
		// Same bounds rule as moveStockSlot, against the six menu button slots, followed by a swap
		// of the two button entries.
		if ((upOrDown == "Up" && slotNum > 0) || (upOrDown == "Down" && slotNum < menuButtonSlots.Count-1))
		{
			int moveTo = slotNum;
			if (upOrDown == "Up") { moveTo -= 1; }
			else if (upOrDown == "Down") { moveTo += 1; }
			if (selectedMenu > -1)
			{
				if (menus[selectedMenu].buttons.ElementAtOrDefault(moveTo) != null)
				{
					MenuButtonData origMenuButtonData = menus[selectedMenu].buttons[slotNum];
					MenuButtonData newMenuButtonData = menus[selectedMenu].buttons[moveTo];
					menus[selectedMenu].buttons[slotNum] = newMenuButtonData;
					menus[selectedMenu].buttons[moveTo] = origMenuButtonData;
					configureMenuButtonSlots();
					playSound("menuClick");
				} else { playSound("menuError"); }
			}
		} else { playSound("menuError"); }
	}

	public void configureMenuButtonSlots()
	{
		Logger.Log("running configureMenuButtonSlots() in CutSceneEditorScript; selectedMenu = "+selectedMenu+"; menus["+selectedMenu+"].buttons.Count = "+menus[selectedMenu].buttons.Count);
		for (int i=0 ; i < menuButtonSlots.Count ; i++)
		{
			// Slot i shows button i by name and script; the slot at index buttons.Count is reset
			// to offer a new button and later slots are hidden. A menu with 2 buttons shows slots
			// 0 and 1, resets slot 2 and hides 3 to 5.
			if (selectedMenu > -1)
			{
				if (i < menus[selectedMenu].buttons.Count)
				{
					Logger.Log("  "+i+" is less than menu buttons count; displaying");
					string label = menus[selectedMenu].buttons[i].name;
					menuButtonSlots[i].GetComponent<ActionReplySlotScript>().passData(null, this, label, menus[selectedMenu].buttons[i].runsScript, selectedMenu, i);
					menuButtonSlots[i].GetComponent<ActionReplySlotScript>().activateSlot();
				}
				else if (i == menus[selectedMenu].buttons.Count)
				{
					Logger.Log("  "+i+" equals menu buttons count; resetting to show Add button");
					menuButtonSlots[i].GetComponent<ActionReplySlotScript>().passData(null, this, "", "", selectedMenu, i);
					menuButtonSlots[i].GetComponent<ActionReplySlotScript>().resetSelf();
				}
				else
				{
					Logger.Log("  "+i+" is greater than menu buttons count; hiding");
					menuButtonSlots[i].GetComponent<ActionReplySlotScript>().passData(null, this, "", "", selectedMenu, i);
					menuButtonSlots[i].GetComponent<ActionReplySlotScript>().hide();
				}
			}
			else
			{
				if (i == 0) 
				{
					menuButtonSlots[i].GetComponent<ActionReplySlotScript>().passData(null, this, "", "", selectedMenu, i);
					menuButtonSlots[i].GetComponent<ActionReplySlotScript>().resetSelf();
				}
				else
				{
					menuButtonSlots[i].GetComponent<ActionReplySlotScript>().passData(null, this, "", "", selectedMenu, i);
					menuButtonSlots[i].GetComponent<ActionReplySlotScript>().hide();
				}
			}
		}
	}

	public void validateEditMenuWindow()
	{
		string menuName = menuNameInputField.text;
		string menuText = menuTextInputField.text;
		// Name and text are stored without checks; clearing creatingNewMenu before
		// hideEditMenuWindow keeps a newly created menu in the list.
		menus[selectedMenu].name = menuName;
		menus[selectedMenu].text = menuText;
		creatingNewMenu = false;
		hideEditMenuWindow();
		previewMenu(-1);
		configureMenuButtons();
	}

	public void hideEditMenuWindow()
	{
		// Canceling a new menu removes the last entry of menus, which is the one
		// showEditMenuWindow appended.
		if (creatingNewMenu) {
			Logger.Log("canceling out of menu creation! removing provisional new menu from list.");
			menus.RemoveAt(menus.Count-1);
			creatingNewMenu = false; }
		selectedMenu = -1;
		creatingNewMenu = false;
		editMenuWindowCG.alpha = 0f;
		editMenuWindowCG.interactable = false;
		editMenuWindowCG.blocksRaycasts = false;
		typingWindowOpen = false;
	}

	//edit narration window
	public void showEditNarrationWindow()
	{
		Logger.Log("running showEditNarrationWindow() in CutSceneEditorScript");
		if (!sceneIsLoaded) { playSound("menuError"); mainText.text = "No cut scene open! Click New Scene or Load Scene."; }
		else if (editNarrationWindowCG.alpha == 1f) { hideEditNarrationWindow(); }
		else 
		{
			hideWindows();
			editNarrationWindowCG.alpha = 1f;
			editNarrationWindowCG.interactable = true;
			editNarrationWindowCG.blocksRaycasts = true;
			// The field shows the frame text without its -PIC: and -DIA: tags, so only the prose
			// is edited.
			editNarrationField.text = removePicAndDiaReferences(narration[currFrame], true, true);
			editNarrationField.ActivateInputField();
			typingWindowOpen = true;
			mainText.text = "Edit narration for the current frame, then click the confirm button.";
		}
	}

	public void hideEditNarrationWindow()
	{
		editNarrationWindowCG.alpha = 0f;
		editNarrationWindowCG.interactable = false;
		editNarrationWindowCG.blocksRaycasts = false;
		typingWindowOpen = false;
	}

	public void validateEditNarrationField()
	{
		string narrationString = editNarrationField.text;
		// Tags are read from the stored frame text before it is replaced, then appended back in
		// PIC-then-DIA order: prose "Hello" with background Forest and dialogue intro is saved as
		// "Hello -PIC:Forest- -DIA:intro-".
		string bgReference = getCurrBackgroundString();
		string dialogueReference = getCurrDialogueString();
		if (bgReference != "") { narrationString = narrationString+" -PIC:"+bgReference+"-"; }
		if (dialogueReference != "") { narrationString = narrationString+" -DIA:"+dialogueReference+"-"; }
		narration[currFrame] = narrationString;
		// CutSceneScript receives the new text for this frame and is moved back to it so the
		// change shows at once.
		cutSceneScript.newNarrationForFrame(currFrame, narrationString);
		hideEditNarrationWindow();
		cutSceneScript.goToFrame(currFrame);
		unsavedChanges = true;
		typingWindowOpen = false;
		mainText.text = "Frame "+(currFrame+1)+" narration changed.";
	}

	//edit background window
	public void showEditBackgroundWindow()
	{
		Logger.Log("running showEditBackgroundWindow() in CutSceneEditorScript");
		if (!sceneIsLoaded) { playSound("menuError"); mainText.text = "No cut scene open! Click New Scene or Load Scene."; }
		else if (editBackgroundWindowCG.alpha == 1f) { hideEditBackgroundWindow(); }
		else 
		{
			hideWindows();
			editBackgroundWindowCG.alpha = 1f;
			editBackgroundWindowCG.interactable = true;
			editBackgroundWindowCG.blocksRaycasts = true;
			getBackgroundNames();
			showBackgrounds();
			string foundBackground = getCurrBackgroundString();
			backgroundText.text = "Current: "+foundBackground;
			// With no tag on this frame, the swatch shows the background carried over from an
			// earlier frame at 60% alpha; with none at all it shows a placeholder sprite and the
			// text "None."
			if (foundBackground == "")
			{
				string foreshadowedPic = cutSceneScript.getPriorPic(currFrame);
				if (foreshadowedPic != "")
				{
					Sprite sprite = cutSceneScript.getBackgroundSprite(foreshadowedPic);
					backgroundSwatch.sprite = sprite;
					backgroundSwatch.color = fadedOut;
				} else
				{
					backgroundText.text = "Current: None.";
                    Sprite sprite = Resources.Load<Sprite>("UI Sprites/Tile Previews/Chasm");
                    backgroundSwatch.sprite = sprite;
                    backgroundSwatch.color = whiteBase;
				}
			}
			else
			{
				Sprite sprite = cutSceneScript.getBackgroundSprite(foundBackground);
                backgroundSwatch.sprite = sprite;
                backgroundSwatch.color = whiteBase;
			}
			backgroundSelectedText.text = "Select a new background.";
			mainText.text = "Edit background for the current frame, then click the confirm button.";
		}
	}

	public void hideEditBackgroundWindow()
	{
		editBackgroundWindowCG.alpha = 0f;
		editBackgroundWindowCG.interactable = false;
		editBackgroundWindowCG.blocksRaycasts = false;
	}

	void getBackgroundNames()
	{
		Logger.Log("   getting all default background image files from Resources/Backgrounds!");
		// Built-in background names come first, then each .png in the campaign's Backgrounds
		// folder as "Custom/" plus its file name without folder or extension.
		backgroundNames = Util.getAssetNames("Background");
		string targetDir = Util.getCustomContentPath("Custom Campaigns/"+Util.currCampaign)+"/Backgrounds/";
		// Backslashes become forward slashes, the same form used in the Replace that strips the
		// folder from each file path.
		targetDir = targetDir.Replace("\\", "/");
		if (Directory.Exists(targetDir))
		{
			string[] assetList = Directory.GetFiles(targetDir);
			for (int i=0 ; i < assetList.Length ; i++)
			{
				if (assetList[i].Contains(".png"))
				{
					Logger.Log("   Found custom png! Stripping out path from filename "+assetList[i]);
					string assetName = assetList[i].Replace(targetDir, "").Replace(".png", "");
					Logger.Log("   new filename: "+assetName);
					backgroundNames.Add("Custom/"+assetName);
				}
			}
		} else { Logger.Log("ERROR: could not find directory "+targetDir); }
		for (int i=0 ; i < backgroundNames.Count ; i++)
		{
			Logger.Log("    - "+backgroundNames[i]);
		}
	}

	void showBackgrounds()
	{
		Logger.Log("   showing backgrounds");
		// Fills one page of 15 buttons starting at bgPage*15; buttons past the end of the list are
		// deactivated, and a name with no sprite gets the placeholder image.
		int index = bgPage*bgsPerPage;
		for (int i=0 ; i < bgsPerPage ; i++)
		{
			int currNum = (index + i);
			if (currNum < backgroundNames.Count)
			{
				bgButtons[i].gameObject.SetActive(true);
				Sprite sprite = cutSceneScript.getBackgroundSprite(backgroundNames[currNum]);
				if (sprite != null) { bgButtonImgs[i].sprite = sprite; }
				else { 
                    sprite = Resources.Load<Sprite>("UI Sprites/Tile Previews/Chasm"); 
                    bgButtonImgs[i].sprite = sprite;
				}
			} else { bgButtons[i].gameObject.SetActive(false); }
		}
		bgTotalPages = Mathf.CeilToInt((float)(backgroundNames.Count/bgsPerPage));
		bgPagePicker.passData(bgPage, "0-"+bgTotalPages.ToString(), 3, "Next", "Prev.");
	}

	public void incrementBGWindowPage()
	{
		bgPage = bgPagePicker.getValue();
		showBackgrounds();
	}

	public void selectBackground(int fromBtn)
	{
		// Only records the choice; narration changes in confirmBackground.
		int currNum = (bgPage*bgsPerPage)+fromBtn;
		selectedBackground = backgroundNames[currNum];
		backgroundSelectedText.text = "Selected: "+selectedBackground;
	}

	public void confirmBackground()
	{
		hideEditBackgroundWindow();
		if (selectedBackground != "")
		{
			// Only the old -PIC: tag is removed, keeping any -DIA: tag, and the new tag goes at
			// the end of the text.
			narration[currFrame] = removePicAndDiaReferences(narration[currFrame], true, false);
			narration[currFrame] = narration[currFrame]+" -PIC:"+selectedBackground+"-";
			cutSceneScript.passData(narration, null, null, currFrame);
			displayFrame(currFrame);
			unsavedChanges = true;
		}
		mainText.text = "Frame "+(currFrame+1)+" background changed.";
	}

	string getCurrBackgroundString()
	{
		string findBackgroundString = "";
		// The tag is searched for in the processed text but extracted from the raw text; an empty
		// result means the frame sets no background of its own.
		if (Util.processText(narration[currFrame], new DialogueInfo(), false).Contains("-PIC:")) { findBackgroundString = findPicOrDialogue(narration[currFrame], "PIC"); }
		return findBackgroundString;
	}

	//edit dialogue window
	public void showEditDialogueWindow()
	{
		Logger.Log("running showEditDialogueWindow() in CutSceneEditorScript");
		if (!sceneIsLoaded) { playSound("menuError"); mainText.text = "No cut scene open! Click New Scene or Load Scene."; }
		else if (editDialogueWindowCG.alpha == 1f) { hideEditDialogueWindow(); }
		else 
		{
			hideWindows();
			editDialogueWindowCG.alpha = 1f;
			editDialogueWindowCG.interactable = true;
			editDialogueWindowCG.blocksRaycasts = true;
			string foundDialogue = getCurrDialogueString();
			currDialogueText.text = "Current: "+foundDialogue;
			selectedDialogueText.text = "Select the dialogue to trigger in this frame.";
			if (foundDialogue == "")
			{
				currDialogueText.text = "Current: None.";
				dialoguePreviewText.text = "";
			} else { previewDialogue(getDialogueNumber(foundDialogue)); }
			configureDialogueButtons();
			mainText.text = "Choose dialogue for the current frame, then click the confirm button.";
		}
	}

	public void hideEditDialogueWindow()
	{
		editDialogueWindowCG.alpha = 0f;
		editDialogueWindowCG.interactable = false;
		editDialogueWindowCG.blocksRaycasts = false;
	}

	void configureDialogueButtons()
	{
		Logger.Log("running configureDialogueButtons() in CutSceneEditorScript");
	    if (loadedDialogue != null)
	    {
	    	dialogueTotalPages = Mathf.CeilToInt((float)(loadedDialogue.Count/dialoguesPerPage));
	    	dialoguePagePicker.passData(dialoguePage, "0-"+dialogueTotalPages.ToString(), 5, "Next", "Prev.");
	    	Logger.Log("   loadedDialogue.Count = "+loadedDialogue.Count+"; dialoguesPerPage = "+dialoguesPerPage+"; dialogueTotalPages = "+dialogueTotalPages);
	    	// Labels the current page's buttons with the convIDs of loadedDialogue, blank past the
	    	// end.
	    	int index = dialoguePage*dialoguesPerPage;
	    	for (int i=0 ; i < dialoguesPerPage ; i++)
	    	{
	    		int currNum = (index + i);
	    		if (currNum < loadedDialogue.Count)
	    		{
	    			string convID = loadedDialogue[currNum].convID;
	    			if (convID != null) { dialogueButtons[i].GetComponentInChildren<TextMeshProUGUI>().text = convID; }
	    			else { dialogueButtons[i].GetComponentInChildren<TextMeshProUGUI>().text = ""; }
	    		}
	    		else
	    		{
	    			dialogueButtons[i].GetComponentInChildren<TextMeshProUGUI>().text = "";
	    		}
	    	}
	    }
	}

	public void incrementDialoguePage()
	{
		dialoguePage = dialoguePagePicker.getValue();
		configureDialogueButtons();
	}

	public void selectNoDialogue()
	{
		// -1 makes confirmDialogue strip the frame's dialogue tag.
		selectedDialogue = -1;
		selectedDialogueText.text = "Selected: no dialogue.";
		Logger.Log("running selectNoDialogue(); selectedDialogue = "+selectedDialogue);
	}

	public void selectNewDialogue(int fromBtn)
	{
		Logger.Log("running selectNewDialogue(); fromBtn = "+fromBtn);
		if (fromBtn > -1)
		{
			// Converts the page-relative button into an index into loadedDialogue; blank buttons
			// leave the selection unchanged.
			int currNum = (dialoguePage*dialoguesPerPage)+fromBtn;
			if (currNum < loadedDialogue.Count)
			{
				selectedDialogue = currNum;
				selectedDialogueText.text = "Selected dialogue "+loadedDialogue[selectedDialogue].convID+".";
			}
		}
	}

	public int getDialogueNumber(string convID)
	{
		// Returns -1 when no dialogue has the given convID; otherwise the found index is reduced
		// by dialoguesPerPage while it is greater than that, so index 20 becomes 7.
		int foundDialogue = -1;
		for (int i=0 ; i < loadedDialogue.Count ; i++)
		{
			if (loadedDialogue[i].convID == convID) { foundDialogue = i; break; }
		}
		while (foundDialogue > dialoguesPerPage)
		{
			foundDialogue -= dialoguesPerPage;
		}
		return foundDialogue;
	}

	public void previewDialogue(int fromBtn)
	{
		Logger.Log("running previewDialogue(); fromBtn = "+fromBtn);
		string dialoguePreview = "";
		if (fromBtn > -1)
		{
			int currNum = (dialoguePage*dialoguesPerPage)+fromBtn;
			if (currNum < loadedDialogue.Count)
			{
				// The preview shows the branch count, then speaker and text of the first two
				// branches, ending with "...".
				dialoguePreview = "(Total branches: "+loadedDialogue[currNum].branches.Count+") \n \n";
				if (loadedDialogue[currNum].branches != null) { 
					for (int i=0 ; i < 2 ; i++) { 
		                if (loadedDialogue[currNum].branches.Count > i) {
							if (loadedDialogue[currNum].branches[i].speakerName != null && loadedDialogue[currNum].branches[i].speakerName != "") { dialoguePreview += "<b>"+loadedDialogue[currNum].branches[i].speakerName+"</b>: "; }
							if (loadedDialogue[currNum].branches[i].text != null && loadedDialogue[currNum].branches[i].text != "") { dialoguePreview += loadedDialogue[currNum].branches[i].text;  }
		                }
						dialoguePreview += "\n \n";
					} dialoguePreview += "..."; }
			}
		}
		dialoguePreviewText.text = dialoguePreview;
	}

	public void confirmDialogue()
	{
		hideEditDialogueWindow();
		// Either way the old -DIA: tag is removed and any -PIC: tag kept; a chosen dialogue
		// appends "-DIA:convID-", while choosing none also ends the conversation on screen.
		if (selectedDialogue > -1)
		{
			narration[currFrame] = removePicAndDiaReferences(narration[currFrame], false, true);
			narration[currFrame] = narration[currFrame]+" -DIA:"+loadedDialogue[selectedDialogue].convID+"-";
		}
		else
		{
			narration[currFrame] = removePicAndDiaReferences(narration[currFrame], false, true);
			Logger.Log("   no dialogue in frame; -DIA:- removed! new narration: "+narration[currFrame]);
			cutSceneScript.endConv();
		}
		cutSceneScript.passData(narration, null, null, currFrame);
		unsavedChanges = true;
		mainText.text = "Frame "+(currFrame+1)+" dialogue changed.";
	}

	string getCurrDialogueString()
	{
		Logger.Log("running getCurrDialogueString(); currFrame = "+currFrame+", narration.Count = "+narration.Count);
		string findDialogueString = "";
		if (Util.processText(narration[currFrame], new DialogueInfo(), false).Contains("-DIA:")) { findDialogueString = findPicOrDialogue(narration[currFrame], "DIA"); }
		return findDialogueString;
	}

	string findPicOrDialogue(string findInString, string thingToFind)
	{
		string returnVal = "";
		// The pattern matches "-", the tag name, ":", a run of characters other than "-", then
		// "-". Each match overwrites the result, so the last tag wins, and all hyphens are then
		// stripped: "-PIC:Custom/Cave-" yields "Custom/Cave". A value containing "-" stops
		// matching at that hyphen.
		Regex regex = new Regex("-"+thingToFind+":{1}[^-]*-{1}");
		foreach(Match match in regex.Matches(findInString)) {
            Logger.Log("     found "+thingToFind+" assignment in text: value "+match.Value+" , index "+ match.Index);
            returnVal = match.ToString();
            //remove trigger part
            returnVal = returnVal.Replace("-"+thingToFind+":", "");
            returnVal = returnVal.Replace("-", "");
        }
        return returnVal;
	}

	/// <summary>
	/// Each flag removes every tag of that kind; replacing the matched text removes all its copies,
	/// and the spaces around a tag stay in place.
	/// </summary>
	string removePicAndDiaReferences(string rawText, bool removePic, bool removeDia)
	{
		if (removePic)
		{
	        Regex regex = new Regex("-PIC:{1}[^-]*-{1}");
			foreach(Match match in regex.Matches(rawText)) { rawText = rawText.Replace(match.ToString(), ""); }
	    }
		if (removeDia)
		{
	        Regex regex = new Regex("-DIA:{1}[^-]*-{1}");
			foreach(Match match in regex.Matches(rawText)) { rawText = rawText.Replace(match.ToString(), ""); }
	    }
		return rawText;
	}

	public void incrementFrame(int byAmt)
	{
		Logger.Log("running incrementFrame( "+byAmt+" ) in CutSceneEditorScript; currFrame was "+currFrame+"...");
		if (!sceneIsLoaded) { playSound("menuError"); mainText.text = "No cut scene open! Click New Scene or Load Scene."; }
		else if (editNarrationWindowCG.interactable || editBackgroundWindowCG.interactable || editDialogueWindowCG.interactable) { playSound("menuError"); mainText.text = "Cannot change frame while editing frame!"; } else {
		// byAmt is used only for the bounds check and the direction; the frame shown is the
		// picker's current value, so incrementFrame(0) redraws whatever frame the picker holds.
		if (currFrame+byAmt > -1 && currFrame+byAmt < narration.Count)
		{
			bool goingBackwards = false;
			if (byAmt < 0) { goingBackwards = true; }
			displayFrame(framePicker.getValue(), goingBackwards);
		}
		}
	}

	void displayFrame(int frameNum, bool goingBackwards = false)
	{
		Logger.Log("running displayFrame(); frameNum = "+frameNum+"; narration.Count = "+narration.Count+"; goingBackwards = "+goingBackwards);
		// Clears any dialogue on screen and, when going backwards, asks CutSceneScript to load the
		// earlier background using the old currFrame, before currFrame changes.
		cutSceneScript.removeDialogue();
		if (goingBackwards) { cutSceneScript.loadPriorPic(currFrame); }
		currFrame = frameNum;
		mainText.text = ""; //clear edit instructions
		Logger.Log("   ...and currframe is now set to "+currFrame+"; narration.Count = "+narration.Count);
		CutSceneData sceneData = cutSceneScript.goToFrame(currFrame);
        // CutSceneScript's reply has the final say over currFrame and totalFrames.
        currFrame = sceneData.currFrame;
        totalFrames = sceneData.loadedNarration.Count;
		Logger.Log("   currframe changed to sceneData.currFrame of "+sceneData.currFrame+"; updating edit narration field");
		// Here the edit field gets the raw text with tags; showEditNarrationWindow replaces it
		// with the stripped text when that window opens.
		if (currFrame > -1 && currFrame < narration.Count) { editNarrationField.text = narration[currFrame]; }
	}

	//supporting functions
	void hideWindows() { 
		// Closes the main windows, each with its own side effects: the new-scene hide sets
		// mainText, the roster hide clears it, and hideDialogueEditor may leave the dialogue
		// editor open when it reports an error.
		hideNewSceneWindow();
		hideLoadSceneWindow();
		hideSceneSettingsWindow();
		hideRostersWindow();
		hideAddToRosterWindow();
		hideEditNarrationWindow();
		hideEditBackgroundWindow();
		hideEditDialogueWindow();
		hideEditShopsWindow();
		hideEditMenusWindow();
		hideSaveAndExitWindow();
		hideDialogueEditor();
		typingWindowOpen = false;
	}

    public void clickSave()
    {
        // Saves in place; the editor stays open.
        saveScene();
    }

    //open exit window, save and exit
	public void saveAndExit()
	{
        // Leaves for the Campaign Editor scene right after saveScene returns, without checking
        // whether the file was written.
        changeCursor("Hourglass");
		saveScene();
		goToCampaignEditor();
	}

	public void testCampaign()
	{
		// Testing needs a current campaign name.
		if (Util.currCampaign != "") { playSound("menuClick"); showTestCampaignWindow(); }
		else { playSound("menuError"); }
	}

	void showSaveAndTestWindow()
	{
		saveAndTestWindowCG.alpha = 1f;
		saveAndTestWindowCG.interactable = true;
		saveAndTestWindowCG.blocksRaycasts = true;
	}

	void hideSaveAndTestWindow()
	{
		saveAndTestWindowCG.alpha = 0f;
		saveAndTestWindowCG.interactable = false;
		saveAndTestWindowCG.blocksRaycasts = false;
	}

	void showTestCampaignWindow()
	{
		if (!unsavedChanges)
		{
			// Util.sceneSetting is set to this scene's name; Start treats any value other than its
			// two markers as a scene to open.
			testCampaignScript.openTestingWindow("Cut Scene Editor", Util.currCampaign, characterLibrary, scriptNames, mapName);
			Util.sceneSetting = mapName;
		}
		else { showSaveAndTestWindow(); }
	}

	public void saveAndTest()
	{
		// The test window opens after saveScene returns, whether or not the write succeeded.
		saveScene();
		hideSaveAndTestWindow();
		testCampaignScript.openTestingWindow("Cut Scene Editor", Util.currCampaign, characterLibrary, scriptNames, mapName);
		Util.sceneSetting = mapName;
	}

	public void dontSaveAndTest()
	{
		// Opens the test window without saving; the editor keeps its unsaved edits.
		hideSaveAndTestWindow();
		testCampaignScript.openTestingWindow("Cut Scene Editor", Util.currCampaign, characterLibrary, scriptNames, mapName);
		Util.sceneSetting = mapName;
	}

	public void hideTestCampaignWindow()
	{
		testCampaignScript.hide();
	}

	void saveScene()
	{
		Logger.Log("running saveScene() in CutSceneEditorScript!");
        // Writes the whole scene into one XML file, mapName.xml in the campaign's Maps folder: a
        // Level node with scene attributes, flat nodes for narration, conditions and rosters,
        // parent nodes for shops, menus and scripts in that order, and grandparent nodes for
        // dialogue.
        SaveXML savedLevelXML = new SaveXML();
    
        //level data
        nodeData levelInfo = new nodeData(); levelInfo.set("Level", "");
        // The musictrack, winAura, nextbattle and saveable keys are the ones openScene reads back.
        levelInfo.attributes.Add("mapname", mapName);
        levelInfo.attributes.Add("maptype", mapType);
        levelInfo.attributes.Add("maxplayers", "1");
        levelInfo.attributes.Add("musictrack", music);
        levelInfo.attributes.Add("winAura", winAura.ToString());
        levelInfo.attributes.Add("nextbattle", nextScene);
        levelInfo.attributes.Add("saveable", saveable);
        levelInfo.attributes.Add("campaign", Util.currCampaign);
        levelInfo.attributes.Add("lastEdited", Util.getSystemDateAndTime());

        //create lists of all gen1Nodes and all gen2Nodes to save
        List<grandParentNode> grandParentNodes = new List<grandParentNode>();
        List<parentNode> parentNodes = new List<parentNode>();
        List<nodeData> nodes = new List<nodeData>();

        //add node for narration
        nodeData narrationNode = createNarrationNode();
        nodes.Add(narrationNode);

        //add nodes for conditions
        for (int i=0 ; i < conditions.Count ; i++)
        {
            // Empty condition strings are skipped.
            if (conditions[i] != "") 
            { 
                nodeData conditionNode = new nodeData(); conditionNode.set("Condition", conditions[i]);
                nodes.Add(conditionNode);
            }
        }
        //add nodes for new rosters
        List<nodeData> newRosterNodes = createNewRosterNodes();
        for (int i=0 ; i < newRosterNodes.Count ; i++) { nodes.Add(newRosterNodes[i]); }

        //wrap up gen1 nodes
        List<parentNode> shopNodes = createShopNodes();
        for (int i=0 ; i < shopNodes.Count ; i++) { parentNodes.Add(shopNodes[i]); }
        List<parentNode> menuNodes = createCustomMenuNodes();
        for (int i=0 ; i < menuNodes.Count ; i++) { parentNodes.Add(menuNodes[i]); }
        List<grandParentNode> dialogueNodes = createDialogueNodes();
        for (int i=0 ; i < dialogueNodes.Count ; i++) { grandParentNodes.Add(dialogueNodes[i]); }
        List<parentNode> scriptNodes = createScriptNodes();
        for (int i=0 ; i < scriptNodes.Count ; i++) { parentNodes.Add(scriptNodes[i]); }

        //call saveXML method
        if (savedLevelXML.saveNewXML(Util.getCustomContentPath("Custom Campaigns/" + Util.currCampaign) + "/Maps/", (mapName + ".xml"), levelInfo, nodes, parentNodes, grandParentNodes))
        {
        	// unsavedChanges here and in the dialogue editor are cleared only when saveNewXML
        	// reports success, so a failed write keeps the save prompts active.
        	unsavedChanges = false;
        	dialogueEditorScript.unsavedChanges = false;
        	mainText.text = mapName+".xml successfully saved!";
        	playSound("menuSelect");
        }
	}

	nodeData createNarrationNode()
	{
		string narrationString = "";
        // Frames are joined with "|": frames "A", "" and "B" become "A||B", so an empty frame
        // keeps its place, and a "|" typed inside a frame reads the same as a separator.
        for (int i=0 ; i < narration.Count ; i++) { narrationString += narration[i]; if (i < narration.Count-1) { narrationString += "|"; } }
        nodeData narrationNode = new nodeData(); narrationNode.set("Narration", narrationString);
        return narrationNode;
	}

	List<nodeData> createNewRosterNodes()
	{
		List<nodeData> returnVal = new List<nodeData>();
		// One NewRoster node per roster, holding its comma list, with the roster number as the num
		// attribute.
		foreach(KeyValuePair<int, string> rosterEntry in newRosters) {
            nodeData rosterNode = new nodeData(); rosterNode.set("NewRoster", rosterEntry.Value);
            rosterNode.attributes.Add("num", rosterEntry.Key.ToString());
            returnVal.Add(rosterNode);
        }
        return returnVal;
	}

	List<parentNode> createScriptNodes()
	{
        Logger.Log("running createScriptNodes() in MapEditorScript");
        List<parentNode> returnVal = new List<parentNode>();
        if (loadedScripts != null)
        {
	        for (int i=0 ; i < loadedScripts.Count ; i++)
	        {
	        	Logger.Log("   creating node for script "+loadedScripts[i].scriptName);
	            parentNode scriptNode = new parentNode(); scriptNode.set("Script", loadedScripts[i].scriptName);
	            // Each script becomes a Script node named after it, with one Action child per
	            // action in order.
	            for (int j=0 ; j < loadedScripts[i].actions.Count ; j++)
	            {
	                nodeData actionNode = new nodeData(); actionNode.set("Action", loadedScripts[i].actions[j]);
	                scriptNode.children.Add(actionNode);
	            }
	            returnVal.Add(scriptNode);
	        }
	    }
	    return returnVal;
	}

    List<parentNode> createShopNodes()
    {
        Logger.Log("running createShopNodes() in CutSceneEditorScript");
        List<parentNode> returnVal = new List<parentNode>();
        if (shops != null)
        {
        	for (int i=0 ; i < shops.Count ; i++)
	        {
	        	Logger.Log("   creating node for shop "+shops[i].name);
	            parentNode shopNode = new parentNode(); shopNode.set("Shop", shops[i].name);
	            // An expression string in costPercentStr, salePricePercentStr or
	            // foodCostPercentStr is saved instead of the number; when it is empty, the parsed
	            // int is written.
	            if (shops[i].costPercentStr != "") { shopNode.attributes.Add("costPercent", shops[i].costPercentStr); }
                else { shopNode.attributes.Add("costPercent", shops[i].costPercent.ToString()); }
                if (shops[i].salePricePercentStr != "") { shopNode.attributes.Add("salePricePercent", shops[i].salePricePercentStr); }
                else { shopNode.attributes.Add("salePricePercent", shops[i].baseSalePricePercent.ToString()); }
                shopNode.attributes.Add("itemQuality", shops[i].itemQuality.ToString());
                shopNode.attributes.Add("qualityVariance", shops[i].qualityVariance.ToString());
                if (shops[i].foodCostPercentStr != "") { shopNode.attributes.Add("foodCostPercent", shops[i].foodCostPercentStr); }
                else { shopNode.attributes.Add("foodCostPercent", shops[i].foodCostPercent.ToString()); }
                Logger.Log("   "+shops[i].name+" has "+shops[i].stock.Count+" stocks");
                for (int j=0 ; j < shops[i].stock.Count ; j++)
                {
                	Logger.Log("      - stock "+j+": "+shops[i].stock[j].category+" w/ "+shops[i].stock[j].itemNames.Count+" possible items");
                    nodeData stockNode = new nodeData(); stockNode.set("Stock", Util.concatenateStringList(shops[i].stock[j].itemNames, ",", false, 0));
                    stockNode.attributes.Add("type", shops[i].stock[j].category);
                    stockNode.attributes.Add("chance", shops[i].stock[j].chance.ToString());
                    stockNode.attributes.Add("num", shops[i].getPickNumAsString(j));
                    // materials is omitted only when null; an empty string is still written.
                    if (shops[i].stock[j].materials != null){ stockNode.attributes.Add("materials", shops[i].stock[j].materials); }
                    shopNode.children.Add(stockNode);
                }
                returnVal.Add(shopNode);
	        }
        }
        return returnVal;
    }

    List<parentNode> createCustomMenuNodes()
    {
        Logger.Log("running createCustomMenuNodes() in CutSceneEditorScript");
        List<parentNode> returnVal = new List<parentNode>();
        if (menus != null)
        {
        	for (int i=0 ; i < menus.Count ; i++)
	        {
	        	Logger.Log("   creating node for menu "+menus[i].name);
	            parentNode menuNode = new parentNode(); menuNode.set("Menu", menus[i].name);
	            // The txt attribute is written only for non-empty text; each button becomes a Btn
	            // child whose warnings are saved as "basedOn/range/text" under grayOut or warn.
	            if (menus[i].text != "") { menuNode.attributes.Add("txt", menus[i].text); }
                Logger.Log("   "+menus[i].name+" has "+menus[i].buttons.Count+" buttons");
                for (int j=0 ; j < menus[i].buttons.Count ; j++)
                {
                	Logger.Log("      - button "+j+": "+menus[i].buttons[j].name+" w/ script "+menus[i].buttons[j].runsScript+" and explanation "+menus[i].buttons[j].explanation);
                    nodeData buttonNode = new nodeData(); buttonNode.set("Btn", "");
                    buttonNode.attributes.Add("name", menus[i].buttons[j].name);
                    buttonNode.attributes.Add("explanation", menus[i].buttons[j].explanation);
                    buttonNode.attributes.Add("runScript", menus[i].buttons[j].runsScript);
                    if (menus[i].buttons[j].warnings != null) {
                    if (menus[i].buttons[j].warnings.Count > 0) {
                    	for (int k=0 ; k < menus[i].buttons[j].warnings.Count ; k++) {
			                string warnBasedOn = menus[i].buttons[j].warnings[k].basedOn;
			                string warnRange = menus[i].buttons[j].warnings[k].withinRange.ToString();
			                string warnText = menus[i].buttons[j].warnings[k].warningText;
		                	if (menus[i].buttons[j].warnings[k].type == "grayOut") { buttonNode.attributes.Add("grayOut", warnBasedOn+"/"+warnRange+"/"+warnText); } 
		                	else if (menus[i].buttons[j].warnings[k].type == "yesNo") { buttonNode.attributes.Add("warn", warnBasedOn+"/"+warnRange+"/"+warnText); }
		                }
		            } }
                    menuNode.children.Add(buttonNode);
                }
                returnVal.Add(menuNode);
	        }
        }
        return returnVal;
    }

    List<grandParentNode> createDialogueNodes()
    {
        Logger.Log("running createDialogueNodes() in CutSceneEditorScript");
        List<grandParentNode> returnVal = new List<grandParentNode>();
        if (loadedDialogue != null)
        {
	        for (int i=0 ; i < loadedDialogue.Count ; i++)
	        {
	        	Logger.Log("   creating node for dialogue "+loadedDialogue[i].convID+", with "+loadedDialogue[i].branches.Count+" branches");
	            grandParentNode dialogueNode = new grandParentNode(); dialogueNode.set("Dialogue", "");
	            // The trigger attribute is "trigger/params", or "trigger/" when only the trigger
	            // is set, and is left out when both are null; r stores repeatable through
	            // Util.boolToString.
	            if (loadedDialogue[i].triggerParams != null) { dialogueNode.attributes.Add("trigger", loadedDialogue[i].trigger+"/"+loadedDialogue[i].triggerParams); }
	            else if (loadedDialogue[i].trigger != null) { dialogueNode.attributes.Add("trigger", loadedDialogue[i].trigger+"/"); }
	            dialogueNode.attributes.Add("convID", loadedDialogue[i].convID);
	            dialogueNode.attributes.Add("r", Util.boolToString(loadedDialogue[i].repeatable));
	            for (int j=0 ; j < loadedDialogue[i].branches.Count ; j++)
	            {
	                DialogueBranch branch = loadedDialogue[i].branches[j];
	                // The branch value is speaker and text joined by "/", with actions and then
	                // replies as children in list order.
	                parentNode branchNode = new parentNode(); branchNode.set("Branch", branch.speakerName+"/"+branch.text);
	                branchNode.attributes.Add("num", branch.num.ToString());
	                Logger.Log("     - adding branch num: "+branch.num);
	                if (branch.branchName != null) { branchNode.attributes.Add("name", branch.branchName); Logger.Log("      branch name: "+branch.branchName); }
	                if (branch.showInputField) { branchNode.attributes.Add("inputText", "true"); Logger.Log("      inputText: "+branch.showInputField); }
	                for (int k=0 ; k < branch.actions.Count ; k++)
	                {
	                    nodeData actionNode = new nodeData(); actionNode.set("Action", branch.actions[k]);
	                    branchNode.children.Add(actionNode);
	                }
	                for (int k=0 ; k < branch.replies.Count ; k++)
	                {
	                    nodeData replyNode = new nodeData(); replyNode.set("Reply", branch.replies[k]);
	                    branchNode.children.Add(replyNode);
	                }
	                dialogueNode.children.Add(branchNode);
	            }
	            returnVal.Add(dialogueNode);
	        }
	    }
	    return returnVal;
    }

    public void showDialogueEditor()
    {
    	if (!sceneIsLoaded) { playSound("menuError"); mainText.text = "No cut scene open! Click New Scene or Load Scene."; }
    	else
    	{
		    dialogueEditorCG.alpha = 1f;
		    dialogueEditorCG.interactable = true;
		    dialogueEditorCG.blocksRaycasts = true;
		    dialogueEditorScript.isActive = true;
		    // The editor gets the scene name and the current dialogue and script lists to work on.
		    dialogueEditorScript.passData(mapName, loadedDialogue, loadedScripts);
		    // Opening the dialogue editor marks the scene as changed at once, before any edit is
		    // made.
		    unsavedChanges = true;
		    inDialogueEditor = true;
		}
    }

    public void hideDialogueEditor()
    {
    	// The editor closes only when checkForErrorBeforeExiting returns false.
    	if (!dialogueEditorScript.checkForErrorBeforeExiting()) { forceExitDialogueEditor(); }
    }

    public void forceExitDialogueEditor()
    {
		Logger.Log("running forceExitDialogueEditor(); loadedDialogue.Count = "+loadedDialogue.Count);
    	dialogueEditorCG.alpha = 0f;
		dialogueEditorCG.interactable = false;
		dialogueEditorCG.blocksRaycasts = false;
		dialogueEditorScript.isActive = false;
		inDialogueEditor = false;
		// Dialogue and scripts are taken back only when the editor reports a transfer; the
		// editor's unsavedChanges can set the flag here but never clears it.
		if (dialogueEditorScript.hasTransferredDialogueAndScripts) 
		{ 
			loadedDialogue = dialogueEditorScript.getDialogue();
			loadedScripts = dialogueEditorScript.getScripts();
			getScriptNames();
			if (!unsavedChanges) { unsavedChanges = dialogueEditorScript.unsavedChanges; }
			Logger.Log("   after transferring dialogue and scripts: loadedDialogue.Count = "+loadedDialogue.Count);
		}
    }

    //no next scene prompt
	void showNextScenePrompt()
	{
		nextScenePromptWindowCG.alpha = 1f;
		nextScenePromptWindowCG.interactable = true;
		nextScenePromptWindowCG.blocksRaycasts = true;
	}

	void hideNextScenePrompt()
	{
		nextScenePromptWindowCG.alpha = 0f;
		nextScenePromptWindowCG.interactable = false;
		nextScenePromptWindowCG.blocksRaycasts = false;
	}

	//save and new scene window
	void showSaveAndNewSceneWindow(string doingWhat)
	{
		// The prompt reads "Save before creating a new scene?" or "Save before loading a new
		// scene?".
		saveAndNewSceneMode = doingWhat;
		saveAndNewSceneWindowText.text = "Save before "+doingWhat+" a new scene?";
		saveAndNewSceneWindowCG.alpha = 1f;
		saveAndNewSceneWindowCG.interactable = true;
		saveAndNewSceneWindowCG.blocksRaycasts = true;
	}

	public void hideSaveAndNewSceneWindow()
	{
		saveAndNewSceneWindowCG.alpha = 0f;
		saveAndNewSceneWindowCG.interactable = false;
		saveAndNewSceneWindowCG.blocksRaycasts = false;
	}

	public void saveAndProceed()
	{
		// proceed runs after saveScene returns, whether or not the write succeeded.
		saveScene();
		proceed();
	}

	public void cancelSaveAndBtn()
	{
		// Skips saving and continues to the window the user asked for.
		proceed();
	}

	public void proceed()
	{
		//close window
		hideSaveAndNewSceneWindow();
		// Setting ignoreUnsavedChanges lets the reopened window skip the prompt just answered; the
		// show method clears it again.
		ignoreUnsavedChanges = true;
		if (saveAndNewSceneMode == "creating") { showNewSceneWindow(); }
		else if (saveAndNewSceneMode == "loading") { showLoadSceneWindow(); }
	} 

	//save and exit window
	void showSaveAndExitWindow()
	{
		saveAndExitWindowCG.alpha = 1f;
		saveAndExitWindowCG.interactable = true;
		saveAndExitWindowCG.blocksRaycasts = true;
	}

	void hideSaveAndExitWindow()
	{
		saveAndExitWindowCG.alpha = 0f;
		saveAndExitWindowCG.interactable = false;
		saveAndExitWindowCG.blocksRaycasts = false;
	}

	//Scene changing functions
	public void exitEditor()
	{
		// Exit is checked in two stages: a scene with no next scene first shows the next-scene
		// prompt, then unsaved edits show the save-and-exit window; a saved scene with a next
		// scene leaves at once.
		if (nextScene == "") 
		{
			showNextScenePrompt();
		} else {
			if (!unsavedChanges)
			{
				changeCursor("Hourglass");
				goToCampaignEditor();
			}
			else { showSaveAndExitWindow(); }
		}
	}

	public void skipNextScene()
	{
		// Skips the next-scene check and goes straight to the unsaved-changes check.
		hideNextScenePrompt();
		if (!unsavedChanges) {
            changeCursor("Hourglass");
			goToCampaignEditor();
		}
		else { showSaveAndExitWindow(); }
	}

	public void setNextScene()
	{
		hideNextScenePrompt();
		// Opens the settings window and puts the cursor straight into the next-scene field.
		showSceneSettingsWindow();
		sceneSettingsNextSceneField.ActivateInputField();
	}

	public void goToCampaignEditor()
	{
		hideSaveAndExitWindow();
		// Loads the Unity scene named "Campaign Editor", replacing this editor.
		SceneManager.LoadScene ("Campaign Editor");
	}

	public void playSound(string sfxName)
	{
		// Sounds are skipped without error when no SoundManager player exists.
		if (SoundManager.player != null) { SoundManager.player.playSound(sfxName, null); }
	}

	public void playMusic(string trackName)
	{
		// Music is likewise skipped when no player exists; a null or empty track name is passed on
		// as is.
		if (SoundManager.player != null) { SoundManager.player.playMusic(trackName, null); }
	}

	//Update is called once per frame
	void Update ()
	{

        //these must be registered as input related to raw input field inputs
        //so it has to run before everything else
        if (Input.GetKeyDown(KeyCode.Tab)) { tabPressed = true; }
        // Tab acts on release, after its press was seen, moving focus within the current field
        // set.
        if (Input.GetKeyUp(KeyCode.Tab)) { if (tabPressed == true) { focusOnNextInputField(); tabPressed = false; }}

        // The L key saves the log on release, but only while no input field has focus, so typing
        // an L does not trigger it.
        if (!isAnInputFieldFocused()) {
            if (Input.GetButton("L")) { if (!lPressed) { Logger.Log("   Log press detected!"); lPressed = true; } }
            if (Input.GetButtonUp("L")) { if (lPressed) { Logger.Log("   Log release detected!"); lPressed = false; Logger.saveLog(); }}
        }
		// Shortcuts need a loaded scene and neither the dialogue editor nor a typing window open.
		// Shift must be held when New, Save or Load is pressed, and the action runs when that key
		// is released: holding Shift, pressing Save and releasing it saves the scene.
		if (sceneIsLoaded && !inDialogueEditor && !typingWindowOpen)
		{
			if (Input.GetButton("Shift")) { if (!shiftPressed) { shiftPressed = true; } }
	        if (Input.GetButtonUp("Shift")) { if (shiftPressed == true) { shiftPressed = false; } }
			if (Input.GetButton("New")) { if (shiftPressed) { if (!newMapPressed) { Logger.Log("   New Map press detected!"); newMapPressed = true; }} }
			if (Input.GetButtonUp("New")) { if (newMapPressed == true) { Logger.Log("   New Map release detected!"); newMapPressed = false; showNewSceneWindow(); }}
	        if (Input.GetButton("Save")) { if (shiftPressed) { if (!savePressed) { Logger.Log("   Save press detected!"); savePressed = true; }} }
	        if (Input.GetButtonUp("Save")) { if (savePressed == true) { Logger.Log("   Save release detected!"); savePressed = false; saveScene(); }}
	        if (Input.GetButton("Load")) { if (shiftPressed) { if (!loadPressed) { Logger.Log("   Load press detected!"); loadPressed = true; }} }
	        if (Input.GetButtonUp("Load")) { if (loadPressed == true) { Logger.Log("   Load release detected!"); loadPressed = false; showLoadSceneWindow(); }}
		}
	}
}
