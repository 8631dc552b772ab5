/*
 * Drives the campaign editor screen: creating, opening, renaming and uploading custom campaigns,
 * and showing a campaign's skills, items, characters and scenes in paged grids of slots. Opening a
 * campaign sets Util's current campaign, reloads every library from the campaign's XML files and
 * the built-in XML, and then updateCharacterAndMapsText maps the name lists onto the fixed slot
 * widgets for the current pages. Slot clicks arrive through clickedSlot, which turns an on-page
 * slot number into an absolute list index and then does one of three things: it opens a sub-editor
 * window, loads another editor scene with its target passed through Util.sceneSetting, or stages a
 * delete that clickedDelete carries out after confirmation. Most actions first check that
 * currCampaignName is non-empty, and every change on disk is followed by rebuilding the affected
 * list and redrawing the slots. Update turns releases of Cancel, L and Tab into guide, log-saving
 * and focus actions.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System.Threading.Tasks;
using Steamworks;
using Steamworks.Ugc;

/// <summary>
/// An empty currCampaignName means no campaign is open. The on-click handlers below check this
/// before doing anything, and resetCanvasGroups grays out the campaign-specific buttons while it
/// holds.
/// </summary>
public class CampaignEditor : MonoBehaviour
{

	/// <summary>
	/// One loader is shared by every build method. Each loadXMLFrom call replaces
	/// parsedDataDictionary and the other parsed outputs, so a caller must read the results before
	/// the next load.
	/// </summary>
	public LoadXML xmlLoader;
	public Canvas uiCanvas;

	public TextMeshProUGUI campaignDisplayText;
	public TextMeshProUGUI newCampaignErrorText;
	public TextMeshProUGUI renameCampaignErrorText;
	public TextMeshProUGUI uploadingText;
	public ReportScript editorGuide;
	private bool justCreatedNewCampaign = false;

	/// <summary>
	/// Set when Cancel goes down and cleared on release, so cancelButton fires once per press, on
	/// release, rather than on every frame the button is held.
	/// </summary>
	private bool cancelButtonPressed = false;
	private bool lPressed = false; // for opening logs

	public Texture2D cursorDefault;
	public Texture2D cursorSword;
	public Texture2D cursorHourglass;
	public Texture2D cursorGrab;
	public Texture2D cursorGrab2;

	/// <summary>
	/// ForceSoftware makes Unity draw the cursor textures itself instead of handing them to the
	/// operating system cursor.
	/// </summary>
	public CursorMode cursorMode = CursorMode.ForceSoftware;
	/// <summary>
	/// These four slot lists are filled in Start in inspector order, so index i is the i-th slot on
	/// the visible page. Their sizes (6, 6, 14, 14) must be at least the matching perPage values,
	/// because updateCharacterAndMapsText indexes slot i for every i below perPage.
	/// </summary>
	private List<CampaignEditorSlotScript> skills = new List<CampaignEditorSlotScript>();
	private List<CampaignEditorSlotScript> items = new List<CampaignEditorSlotScript>();
	private List<CampaignEditorSlotScript> characters = new List<CampaignEditorSlotScript>();
	private List<CampaignEditorSlotScript> scenes = new List<CampaignEditorSlotScript>();

	// xml vars
	public CanvasGroup DeleteWindow;
	public TextMeshProUGUI deleteSceneText;
	/// <summary>
	/// These hold absolute indexes into mapNames, characterLibrary, itemNames and skillNames, with
	/// the page offset already added. A clickedDelete*Button method sets one and clickedDelete
	/// reads it once the user confirms.
	/// </summary>
	private int selectedMapNum = -1;
	private int selectedCharNum = -1;
	private int selectedItemNum = -1;
	private int selectedSkillNum = -1;

	/// <summary>
	/// Set to "Scene", "Character", "Item" or "Skill" by the matching delete-prompt method, and
	/// used by clickedDelete to choose which file and list to change.
	/// </summary>
	private string deletingContentType = "";
	/// <summary>
	/// Parallel to mapNames: sceneTypes[i] is the type of the scene named mapNames[i].
	/// buildMapsList fills both together and sortMapNames rebuilds this list after reordering
	/// mapNames.
	/// </summary>
	List<string> sceneTypes = new List<string>();
	/// <summary>
	/// A value may be an empty string. The scene slot then shows "None set." and hides its arrow
	/// icon.
	/// </summary>
	Dictionary<string, string> nextScenes = new Dictionary<string, string>(); // names and then nextScene "keys" and "values"

	public Button sortButton;
	/// <summary>
	/// currSortMode indexes this list and sortButtonClicked cycles it. openCampaign resets the
	/// index to 0 without sorting, so the first click after opening a campaign moves to "Scene
	/// Order".
	/// </summary>
	private List<string> sortModes = new List<string> { "Alphabetical", "Scene Order"};
	private int currSortMode = 0;

	// content slots
	public CampaignEditorSlotScript skillButton1;
	public CampaignEditorSlotScript skillButton2;
	public CampaignEditorSlotScript skillButton3;
	public CampaignEditorSlotScript skillButton4;
	public CampaignEditorSlotScript skillButton5;
	public CampaignEditorSlotScript skillButton6;
	public CampaignEditorSlotScript itemButton1;
	public CampaignEditorSlotScript itemButton2;
	public CampaignEditorSlotScript itemButton3;
	public CampaignEditorSlotScript itemButton4;
	public CampaignEditorSlotScript itemButton5;
	public CampaignEditorSlotScript itemButton6;
	public CampaignEditorSlotScript charButton1;
	public CampaignEditorSlotScript charButton2;
	public CampaignEditorSlotScript charButton3;
	public CampaignEditorSlotScript charButton4;
	public CampaignEditorSlotScript charButton5;
	public CampaignEditorSlotScript charButton6;
	public CampaignEditorSlotScript charButton7;
	public CampaignEditorSlotScript charButton8;
	public CampaignEditorSlotScript charButton9;
	public CampaignEditorSlotScript charButton10;
	public CampaignEditorSlotScript charButton11;
	public CampaignEditorSlotScript charButton12;
	public CampaignEditorSlotScript charButton13;
	public CampaignEditorSlotScript charButton14;
	public CampaignEditorSlotScript sceneButton1;
	public CampaignEditorSlotScript sceneButton2;
	public CampaignEditorSlotScript sceneButton3;
	public CampaignEditorSlotScript sceneButton4;
	public CampaignEditorSlotScript sceneButton5;
	public CampaignEditorSlotScript sceneButton6;
	public CampaignEditorSlotScript sceneButton7;
	public CampaignEditorSlotScript sceneButton8;
	public CampaignEditorSlotScript sceneButton9;
	public CampaignEditorSlotScript sceneButton10;
	public CampaignEditorSlotScript sceneButton11;
	public CampaignEditorSlotScript sceneButton12;
	public CampaignEditorSlotScript sceneButton13;
	public CampaignEditorSlotScript sceneButton14;

	// pagination

	public NumberPickerScript skillsPagePicker;
	/// <summary>
	/// Page indexes are zero-based. The matching TotalPages value is the last page index, not a
	/// page count: 13 skills at 6 per page give (13 - 1) / 6 = 2, so the pages run 0-2.
	/// </summary>
	private int skillsPage = 0;
	private int skillsPerPage = 6;
	private int skillsTotalPages = 1;

	public NumberPickerScript itemsPagePicker;
	private int itemsPage = 0;
	private int itemsPerPage = 6;
	private int itemsTotalPages = 1;

	public NumberPickerScript mapsPagePicker;
	private int mapsPage = 0;
	/// <summary>
	/// 14 matches the fourteen scene slot widgets. Raising it without adding slots would index past
	/// the end of the scenes list.
	/// </summary>
	private int mapsPerPage = 14;
	private int mapsTotalPages = 1;

	public NumberPickerScript charactersPagePicker;
	private int charactersPage = 0;
	private int charactersPerPage = 14;
	private int charactersTotalPages = 1;

	// data lists

	private List<string> skillNames = new List<string>();
	private List<string> itemNames = new List<string>();
	/// <summary>
	/// Holds only entries whose "category" is "character", taken from the campaign's own
	/// PremadeUnits file. Each entry maps attribute names such as loadID, name and charClass to
	/// their values.
	/// </summary>
	private List<Dictionary<string, string>> characterLibrary = new List<Dictionary<string, string>>();
	private List<string> mapNames = new List<string>();
	/// <summary>
	/// Names of the campaign's persistent scripts, rebuilt with loadedScripts and handed to the
	/// test-campaign window.
	/// </summary>
	private List<string> scriptNames = new List<string>();

	// rename window vars

	public CanvasGroup renameCampaignCG;
	public TMP_InputField renameCampaignField;
	public TMP_InputField renameDescField;

	// open campaign window vars

	public TextMeshProUGUI openCampaignSelectedText;

	/// <summary>
	/// Folder names found under Custom Campaigns. Each name is also used as the campaign's
	/// identifier and path segment.
	/// </summary>
	private List<string> campaignNames = new List<string>();
	private int campaignPage = 0;
	/// <summary>
	/// 15 matches the fifteen campaign buttons that showCampaigns indexes by on-page position.
	/// </summary>
	private int campaignsPerPage = 15;
	/// <summary>
	/// Chooses between the two welcome texts in showEditorGuide. It is true when no campaign
	/// folders exist or the only one is "Multiplayer".
	/// </summary>
	private bool hasNoCustomCampaigns = false;
	public NumberPickerScript openCampaignPagePicker;

	// new campaign window vars

	public CanvasGroup newCampaignWindowCG;
	public CanvasGroup openCampaignWindowCG;

	private List<TMP_InputField> newCampaignFields = new List<TMP_InputField>();
	/// <summary>
	/// Each inner list is one group of input fields in Tab order. Only the new-campaign name and
	/// description group is registered.
	/// </summary>
	private List<List<TMP_InputField>> fieldSets = new List<List<TMP_InputField>>();

	/// <summary>
	/// Tab is acted on when it is released, and only if the press was seen first, so one press
	/// moves focus once.
	/// </summary>
	private bool tabPressed = false;

	public TestCampaignScript testCampaignScript;

	public MenuButtonScript testCampaignButton;
	public MenuButtonScript uploadCampaignButton;
	public MenuButtonScript newSkillButton;
	public MenuButtonScript newItemButton;
	public MenuButtonScript newCharacterButton;
	public MenuButtonScript newMapButton;
	public MenuButtonScript newSceneButton;
	public MenuButtonScript editPersistentDialogueButton;

	private Color whiteBase = new Color(1, 1, 1, 1);
	private Color grayedOut = new Color(0.8f, 0.8f, 0.8f, 0.4f);

	/// <summary>
	/// The campaign picked in the open window, or the one being created or renamed. It becomes
	/// currCampaignName only when openCampaign runs. Uploads and renames use this value.
	/// </summary>
	private string selectedCampaign = "";
	private string currCampaignDesc = "";
	private List<Button> campaignButtons = new List<Button>();
	private List <TextMeshProUGUI> campaignButtonTexts = new List<TextMeshProUGUI>();
	public Button campaignButton1;
	public Button campaignButton2;
	public Button campaignButton3;
	public Button campaignButton4;
	public Button campaignButton5;
	public Button campaignButton6;
	public Button campaignButton7;
	public Button campaignButton8;
	public Button campaignButton9;
	public Button campaignButton10;
	public Button campaignButton11;
	public Button campaignButton12;
	public Button campaignButton13;
	public Button campaignButton14;
	public Button campaignButton15;
	public TextMeshProUGUI campaignButtonText1;
	public TextMeshProUGUI campaignButtonText2;
	public TextMeshProUGUI campaignButtonText3;
	public TextMeshProUGUI campaignButtonText4;
	public TextMeshProUGUI campaignButtonText5;
	public TextMeshProUGUI campaignButtonText6;
	public TextMeshProUGUI campaignButtonText7;
	public TextMeshProUGUI campaignButtonText8;
	public TextMeshProUGUI campaignButtonText9;
	public TextMeshProUGUI campaignButtonText10;
	public TextMeshProUGUI campaignButtonText11;
	public TextMeshProUGUI campaignButtonText12;
	public TextMeshProUGUI campaignButtonText13;
	public TextMeshProUGUI campaignButtonText14;
	public TextMeshProUGUI campaignButtonText15;

	public TMP_InputField campaignNameField;
	public TMP_InputField campaignDescField;
	/// <summary>
	/// The campaign whose data is loaded. Empty until openCampaign runs.
	/// </summary>
	private string currCampaignName = "";
	/// <summary>
	/// A null currItem or currSkill tells the item or skill editor to start a new entry instead of
	/// editing an existing one.
	/// </summary>
	private Item currItem = null;
	private Attack currSkill = null;

	/* roster editor vars */

	public CanvasGroup rosterWindowCG;
	public NumberPickerScript rosterNumPicker;
	private int editingRoster = -1;
	private int currRosterSlot = -1;
	private List<string> currCharsInRoster = new List<string>();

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
	private List<Button> rosterButtons = new List<Button>();

	public CanvasGroup addToRosterWindowCG;
	public NumberPickerScript unitPagePicker;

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

	List<Button> unitButtons = new List<Button>();
	int newUnitPage = 0;
	int newUnitTotalPages = 1;
	int newUnitsPerPage = 31;

	/// <summary>
	/// Start seeds keys 0 through 9 with empty strings. Calling Add again for one of those keys
	/// would throw, because Dictionary.Add rejects duplicates.
	/// </summary>
	private Dictionary<int, string> newRosters = new Dictionary<int, string>();

	// campaign-wide dialogue/scripting tree vars

	private List<Dialogue> loadedDialogue = new List<Dialogue>();
	/// <summary>
	/// The persistent dialogue and scripts live here between dialogue-editor sessions.
	/// forceExitDialogueEditor replaces them with the edited copies and saves them.
	/// </summary>
	private List<Script> loadedScripts = new List<Script>();
	public CanvasGroup dialogueEditorCG;
	public DialogueScriptEditorScript dialogueEditorScript;

	// item editor vars

	public CanvasGroup itemEditorCG;
	public ItemEditorScript itemEditorScript;

	// skill editor vars

	public CanvasGroup skillEditorCG;
	public SkillEditorScript skillEditorScript;

	/* start and on-click methods */

	private void Start()
	{
		// Start runs once when the scene loads. It registers the inspector widgets in lists, then
		// either reopens the campaign that was active in another editor scene or lists the folders
		// and shows the welcome guide.
		Logger.Log("Initializing campaign editor; Util.currCampaign = " + Util.currCampaign);
		// Coming back from the map, cut scene or character editor leaves Util.currCampaign set, so
		// the same campaign reopens without going through the open window.
		if (Util.isCampaignACustomCampaign(Util.currCampaign))
		{
			selectedCampaign = Util.currCampaign;
		}
		uploadingText.text = "";
		updateCampaignDesc();
		// This runs while currCampaignName is still empty, so every campaign-specific button
		// starts grayed out until openCampaign succeeds.
		resetCanvasGroups();

		// stop music
		if (SoundManager.player != null)
		{
			SoundManager.player.stopLoop("", true);
		}

		// Seeds roster slots 0-9 with empty values.
		for (int i = 0; i < 10; i++) 
		{
			newRosters.Add(i, "");
		}

		sortButton.GetComponent<ButtonGenericScript>().passData("Sort", "Current sort mode: " + sortModes[currSortMode]);

		// The order here must match the buttons' visual order. showCampaigns and selectCampaign
		// treat list position i as on-page button i.
		campaignButtons.Add(campaignButton1);
		campaignButtons.Add(campaignButton2);
		campaignButtons.Add(campaignButton3);
		campaignButtons.Add(campaignButton4);
		campaignButtons.Add(campaignButton5);
		campaignButtons.Add(campaignButton6);
		campaignButtons.Add(campaignButton7);
		campaignButtons.Add(campaignButton8);
		campaignButtons.Add(campaignButton9);
		campaignButtons.Add(campaignButton10);
		campaignButtons.Add(campaignButton11);
		campaignButtons.Add(campaignButton12);
		campaignButtons.Add(campaignButton13);
		campaignButtons.Add(campaignButton14);
		campaignButtons.Add(campaignButton15);

		campaignButtonTexts.Add(campaignButtonText1);
		campaignButtonTexts.Add(campaignButtonText2);
		campaignButtonTexts.Add(campaignButtonText3);
		campaignButtonTexts.Add(campaignButtonText4);
		campaignButtonTexts.Add(campaignButtonText5);
		campaignButtonTexts.Add(campaignButtonText6);
		campaignButtonTexts.Add(campaignButtonText7);
		campaignButtonTexts.Add(campaignButtonText8);
		campaignButtonTexts.Add(campaignButtonText9);
		campaignButtonTexts.Add(campaignButtonText10);
		campaignButtonTexts.Add(campaignButtonText11);
		campaignButtonTexts.Add(campaignButtonText12);
		campaignButtonTexts.Add(campaignButtonText13);
		campaignButtonTexts.Add(campaignButtonText14);
		campaignButtonTexts.Add(campaignButtonText15);

		// The same rule applies to the content slots: skills[i], items[i], characters[i] and
		// scenes[i] are the i-th slot on the current page, and clickedSlot passes that i back as
		// slotNum.
		skills.Add(skillButton1);
		skills.Add(skillButton2);
		skills.Add(skillButton3);
		skills.Add(skillButton4);
		skills.Add(skillButton5);
		skills.Add(skillButton6);

		items.Add(itemButton1);
		items.Add(itemButton2);
		items.Add(itemButton3);
		items.Add(itemButton4);
		items.Add(itemButton5);
		items.Add(itemButton6);

		characters.Add(charButton1);
		characters.Add(charButton2);
		characters.Add(charButton3);
		characters.Add(charButton4);
		characters.Add(charButton5);
		characters.Add(charButton6);
		characters.Add(charButton7);
		characters.Add(charButton8);
		characters.Add(charButton9);
		characters.Add(charButton10);
		characters.Add(charButton11);
		characters.Add(charButton12);
		characters.Add(charButton13);
		characters.Add(charButton14);

		scenes.Add(sceneButton1);
		scenes.Add(sceneButton2);
		scenes.Add(sceneButton3);
		scenes.Add(sceneButton4);
		scenes.Add(sceneButton5);
		scenes.Add(sceneButton6);
		scenes.Add(sceneButton7);
		scenes.Add(sceneButton8);
		scenes.Add(sceneButton9);
		scenes.Add(sceneButton10);
		scenes.Add(sceneButton11);
		scenes.Add(sceneButton12);
		scenes.Add(sceneButton13);
		scenes.Add(sceneButton14);

		// Must run before the first Update. Otherwise the Tab handling and isAnInputFieldFocused
		// would walk an empty fieldSets.
		populateInputFieldLists();

		// A non-empty selectedCampaign here can only come from the Util.currCampaign check above.
		if (selectedCampaign != "")
		{
			openCampaign();
		}
		else
		{
			getCampaigns();
			// With no campaigns, or only the "Multiplayer" folder, the guide opens on its
			// first-run welcome text.
			if (campaignNames.Count == 0)
			{
				hasNoCustomCampaigns = true;
				showEditorGuide();
			}
			else if (campaignNames.Count == 1 && campaignNames[0] == "Multiplayer")
			{
				hasNoCustomCampaigns = true;
				showEditorGuide();
			}
		}
		// When no campaign was opened this hides the page pickers and blanks every slot. After
		// openCampaign it redraws once more, which does no harm.
		updateCharacterAndMapsText();
		changeCursor("Default");
	}

	/// <summary>
	/// Builds the list fresh each time, so calling it twice cannot register the same fields twice.
	/// Fields go in Tab order: name, then description.
	/// </summary>
	private void populateInputFieldLists()
	{
		fieldSets = new List<List<TMP_InputField>>();
		newCampaignFields = new List<TMP_InputField>();
		newCampaignFields.Add(campaignNameField);
		newCampaignFields.Add(campaignDescField);
		fieldSets.Add(newCampaignFields);
	}

	/// <summary>
	/// Finds the focused field and activates the next one in its set, wrapping to the first. With
	/// the two new-campaign fields, Tab from the description (index 1) goes back to the name (index
	/// 0). Does nothing while the dialogue editor is active, since that editor has its own fields.
	/// </summary>
	private void focusOnNextInputField() {
		if (dialogueEditorScript.isActive == false) // only need to consider dialogueEditorFields if we're NOT editing dialogue
		{
			Logger.Log("   detected Tab press in campaign editor! focusing on next input field...");
			for (int i = 0; i < fieldSets.Count; i++)
			{
				// Reset for each set, so the outer loop stops only after the focused field was
				// found and moved on.
				bool focusFound = false;
				for (int k = 0; k < fieldSets[i].Count; k++) // we go through all the different sets of InputFields and find the one that's currently focused...
				{
					Logger.Log("     fieldSets[ " + i + " ][ " + k + " ].isFocused = " + fieldSets[i][k].isFocused);
					if (fieldSets[i][k].isFocused)
					{
						if (k < fieldSets[i].Count - 1) // then we focus on the next one in line. if this is the last input field, we focus on the first one in the set.
						{
							fieldSets[i][k + 1].ActivateInputField();
						}
						else 
						{
							fieldSets[i][0].ActivateInputField();
						}
						focusFound = true;
						break;
					}
				}
				if (focusFound) {
					break; // usually, we will break here. only break if we're done looking for & finding the focused input field. We do NOT want to break if there's just a weird order of dependent input fields!
				}
			}
		}
	}

	/// <summary>
	/// Update uses this to ignore the L shortcut while the user types. While the dialogue editor is
	/// open the question goes to that editor, because its fields are not in fieldSets.
	/// </summary>
	private bool isAnInputFieldFocused() {
		bool focused = false;
		if (dialogueEditorScript.isActive == true)
		{
			focused = dialogueEditorScript.isAnInputFieldFocused();
		}
		else 
		{
			for (int i = 0; i < fieldSets.Count; i++)
			{
				for (int k = 0; k < fieldSets[i].Count; k++)
				{
					if(fieldSets[i][k].isFocused) {
						focused = true;
						break;
					}
				}
				if (focused) {
					break;
				}
			}
		}
		return focused;
	}

	/// <summary>
	/// Blanks and hides every slot in all four grids. Used when no campaign is open, so data from
	/// an earlier campaign cannot stay visible.
	/// </summary>
	private void clearCharactersAndScenes()
	{
		for (int i = 0; i < skills.Count; i++)
		{
			skills[i].passData("", "", "");
			skills[i].hide();
		}

		for (int i = 0; i < items.Count; i++)
		{
			items[i].passData("", "", "");
			items[i].hide();
		}

		for (int i = 0; i < characters.Count; i++)
		{
			characters[i].passData("", "", "");
			characters[i].hide();
		}

		for (int i = 0; i < scenes.Count; i++)
		{
			// Scene slots are reset with the same label pair the scene grid uses, so a slot shown
			// again before new data arrives still reads sensibly.
			scenes[i].passData("", "Next Scene", "None chosen.");
			scenes[i].hide();
		}
	}

	/// <summary>
	/// Public so other scripts can switch the cursor. Every texture uses hotspot (0, 0), the
	/// top-left corner. Any unknown name falls back to the default cursor, and both "Grab 2" and
	/// "Grab2" pick the second grab texture.
	/// </summary>
	public void changeCursor(string toType)
	{
		Logger.Log("running changeCursor() in CampaignEditor; toType = " + toType);
		if (toType == "Hourglass")
		{
			Cursor.SetCursor(cursorHourglass, Vector2.zero, cursorMode);
		}
		else if (toType == "Default")
		{
			Cursor.SetCursor(cursorDefault, Vector2.zero, cursorMode);
		}
		else if (toType == "Sword")
		{
			Cursor.SetCursor(cursorSword, Vector2.zero, cursorMode);
		}
		else if (toType == "Grab")
		{
			Cursor.SetCursor(cursorGrab, Vector2.zero, cursorMode);
		}
		else if (toType == "Grab 2" || toType == "Grab2")
		{
			Cursor.SetCursor(cursorGrab2, Vector2.zero, cursorMode);
		}
		else 
		{
			Cursor.SetCursor(cursorDefault, Vector2.zero, cursorMode);
		}
	}

	/// <summary>
	/// Redraws all four grids from the current lists and page numbers. For each grid it works out
	/// the last page index, passes the range to the picker, and fills the slots from index page *
	/// perPage onward, hiding slots past the list end. With no campaign open it hides and blanks
	/// everything.
	/// </summary>
	private void updateCharacterAndMapsText()
	{
		if (currCampaignName != "")
		{
			// Integer division happens before FloorToInt and truncates toward zero. An empty list
			// gives (0 - 1) / 6 = 0, so the range is "0-0", never negative.
			skillsTotalPages = Mathf.FloorToInt((skillNames.Count - 1) / skillsPerPage);
			skillsPagePicker.passData(skillsPage, "0-" + skillsTotalPages, 5, "Next", "Prev.");
			// First absolute index on the page. Page 2 of skills starts at 2 * 6 = 12, so slot 0
			// shows skillNames[12].
			int skillsStart = skillsPage * skillsPerPage;
			for (int i = 0; i < skillsPerPage; i++)
			{
				int skillNum = skillsStart + i;
				if (skillNum < skillNames.Count)
				{
					skills[i].show();
					skills[i].passData(skillNames[skillNum], "", "");
				}
				else
				{
					skills[i].hide();
				}
			}

			itemsTotalPages = Mathf.FloorToInt((itemNames.Count - 1) / itemsPerPage);
			itemsPagePicker.passData(itemsPage, "0-" + itemsTotalPages, 5, "Next", "Prev.");
			int itemsStart = itemsPage * itemsPerPage;
			for (int i = 0; i < itemsPerPage; i++)
			{
				int itemNum = itemsStart + i;
				if (itemNum < itemNames.Count)
				{
					items[i].show();
					// Names store an apostrophe as "~~". Only the displayed text is converted, and
					// itemNames keeps the stored form for lookups and deletes.
					items[i].passData(itemNames[itemNum].Replace("~~", "\'"), "", "");
				}
				else
				{
					items[i].hide();
				}
			}

			charactersTotalPages = Mathf.FloorToInt((characterLibrary.Count - 1) / charactersPerPage);
			charactersPagePicker.passData(charactersPage, "0-" + charactersTotalPages, 5, "Next", "Prev.");
			int charactersStart = charactersPage * charactersPerPage;
			for (int i = 0; i < charactersPerPage; i++)
			{
				int charNum = charactersStart + i;
				if (charNum < characterLibrary.Count)
				{
					string name = "";
					string charClass = "";
					// TryGetValue leaves the out variable null when the key is missing. A missing
					// name or class is therefore tested for null below, not for an empty string.
					characterLibrary[charNum].TryGetValue("name", out name);
					characterLibrary[charNum].TryGetValue("charClass", out charClass);
					// With both values the slot reads "name (class)". With only a name, just the
					// name is shown. With no name the slot is left as it was.
					if (name != null && charClass != null)
					{
						name = name.Replace("~~", "\'");
						characters[i].show();
						characters[i].passData(name + " (" + charClass + ")", "", "");
					}
					else if (name != null)
					{
						name = name.Replace("~~", "\'");
						characters[i].show();
						characters[i].passData(name, "", "");
					}
				}
				else
				{
					characters[i].hide();
				}
			}

			mapsTotalPages = Mathf.FloorToInt((mapNames.Count - 1) / mapsPerPage);
			mapsPagePicker.passData(mapsPage, "0-" + mapsTotalPages, 5, "Next", "Prev.");
			int mapsStart = mapsPage * mapsPerPage;
			for (int i = 0; i < mapsPerPage; i++)
			{
				int mapNum = mapsStart + i;
				if (mapNum < mapNames.Count)
				{
					scenes[i].show();
					// The arrow icon is assumed first and cleared below when the scene has no next
					// scene.
					scenes[i].showIcon = true;
					string next = "";
					// Scenes missing from nextScenes and scenes mapped to "" end up in the same
					// "None set." case.
					bool exists = nextScenes.TryGetValue(mapNames[mapNum], out next);
					string descriptor = "Next Scene";
					string detailText = "";
					if (exists)
					{
						detailText = next;
					}
					if (detailText == "")
					{
						detailText = "None set.";
						scenes[i].showIcon = false;
					}
					// sortMapNames reorders sceneTypes along with mapNames, so the type shown
					// here belongs to the scene named at the same index.
					scenes[i].passData(mapNames[mapNum] + " (" + sceneTypes[mapNum] + ")", descriptor, detailText);
				}
				else
				{
					scenes[i].hide();
				}
			}
		}
		else
		{
			// No campaign open: nothing to page through or show.
			hidePageButtons();
			clearCharactersAndScenes();
		}
	}

	/// <summary>
	/// Steps to the next sort mode, wrapping after the last, reorders the scene list, and redraws.
	/// Ignored when no campaign is open.
	/// </summary>
	public void sortButtonClicked()
	{
		if (currCampaignName != "") {
			currSortMode++;
			// With two modes the index goes 0, 1, 0, 1 ...
			if (currSortMode >= sortModes.Count)
			{
				currSortMode = 0;
			}
			sortMapNames(sortModes[currSortMode]);
			updateCharacterAndMapsText();
			sortButton.GetComponent<ButtonGenericScript>().buttonClicked();
			sortButton.GetComponent<ButtonGenericScript>().updateData("Change Sort", "Current sort mode: " + sortModes[currSortMode]);
		}
	}

	/// <summary>
	/// Reorders mapNames in place and keeps sceneTypes aligned. "Scene Order" starts at
	/// Introduction and follows nextScenes links. When a chain ends, it takes the next unplaced
	/// scene and follows that scene's link. Whatever is still unplaced is appended alphabetically.
	/// Any other mode sorts alphabetically with Introduction moved to the front.
	/// </summary>
	private void sortMapNames(string sortMode) {
		Logger.Log("running sortMapNames(); sorting " + mapNames.Count + " scenes; sortMode = " + sortMode);
		// Types are captured by name before mapNames is reordered, so they can be matched back
		// afterwards. If a name appears twice, the later type wins.
		Dictionary<string, string> typesByName = new Dictionary<string, string>();
		for (int i = 0; i < mapNames.Count && i < sceneTypes.Count; i++)
		{
			typesByName[mapNames[i]] = sceneTypes[i];
		}
		// Example: scenes Introduction, A, B, C with Introduction→B, B→A, A→"" and C unlinked. The
		// walk adds B, then A. A's empty link picks C as the new current scene, which empties the
		// pending list and ends the loop. C is then appended as missing, giving Introduction, B,
		// A, C.
		if (sortMode == "Scene Order") {
			List<string> newSceneOrder = new List<string>();
			newSceneOrder.Add("Introduction");
			List<string> scenesNotYetAdded = Util.cloneStringList(mapNames);
			scenesNotYetAdded = Util.cullStringList(scenesNotYetAdded, "Introduction");
			int iterations = 0;
			string currScene = "Introduction";
			// The cap of mapNames.Count iterations bounds the walk even when links loop back to
			// scenes already placed.
			while (scenesNotYetAdded.Count > 0 && iterations < mapNames.Count)
			{
				
				string nextScene = "";
				bool nextSceneExists = nextScenes.TryGetValue(currScene, out nextScene);
				if (nextSceneExists)
				{
					// An empty link means the chain ends here, just like a missing key.
					if (nextScene.Length > 0)
					{
						if (Util.isStringInList(mapNames, nextScene)) // don't even bother checking it if it's not even in the original list of scene names
						{
							if (!Util.isStringInList(newSceneOrder, nextScene))
							{
								Logger.Log("    " + iterations + "[ " + scenesNotYetAdded.Count +" left ]: finding nextScene for " + currScene + "..." + nextScene + ". Adding it to newSceneOrder!");
								newSceneOrder.Add(nextScene);
								scenesNotYetAdded.Remove(nextScene);
								currScene = nextScene;
							}
						}
						else 
						{
							Logger.Log("    " + iterations + "[ " + scenesNotYetAdded.Count +" left ]: finding nextScene for " + currScene + "..." + nextScene + "--but it's a duplicate!");
							nextSceneExists = false;
						}
					}
					else
					{
						Logger.Log("    " + iterations + "[ " + scenesNotYetAdded.Count +" left ]: finding nextScene for " + currScene + "...but this is just an empty string!");
						nextSceneExists = false;
					}
				}
				// Jumps to the first still-unplaced scene and removes it from the pending list.
				// That scene is not added to newSceneOrder here. Scenes skipped this way end up in
				// the missing-scenes pass below.
				if (nextSceneExists == false)
				{
					Logger.Log("      no valid nextScene exists for " + currScene + "; finding a new scene with a nextScene...");
					scenesNotYetAdded.Remove(currScene);
					if (scenesNotYetAdded.Count > 0) {
						currScene = scenesNotYetAdded[0];
						scenesNotYetAdded.RemoveAt(0);
						Logger.Log("        ...checking " + currScene + " for a nextScene next");
					}
					else 
					{
						Logger.Log("        ...but we're at the end of iterateThroughScenes. moving on!");
						break;
					}
				}
				iterations++;
			}

			List<string> stillMissingScenes = new List<string>();
			// Collects every scene the walk did not place, so each scene in mapNames appears
			// exactly once in the result.
			for (int i = mapNames.Count - 1; i >= 0; i--)
			{
				if (Util.isStringInList(newSceneOrder, mapNames[i]) == false)
				{
					Logger.Log("  !! not yet in newSceneOrder: " + mapNames[i]);
					stillMissingScenes.Add(mapNames[i]);
				}
			}
			Logger.Log("   " + stillMissingScenes.Count + " unadded scenes found to add to newSceneOrder's " + newSceneOrder.Count + ": " + Util.concatenateStringList(stillMissingScenes));
			// Missing scenes go at the end in alphabetical order, whatever their position in
			// mapNames.
			stillMissingScenes.Sort();
			for (int i = 0; i < stillMissingScenes.Count; i++)
			{
				newSceneOrder.Add(stillMissingScenes[i] + "");
			}
			mapNames = Util.cloneStringList(newSceneOrder);
		}
		else // sortMode is "alphabetical", whether it's actually labeled "alphabetical" or not (though it really should be labeled alphabetically...)
		{
			// Introduction is then moved back to index 0, so it leads in both modes.
			mapNames.Sort();
			mapNames = Util.cullStringList(mapNames, "Introduction"); // we remove the Introduction, then pop it back in at 0 to keep it first on the list
			mapNames.Insert(0, "Introduction");
		}

		// Rebuilt in the new mapNames order from the captured map. A name with no captured type
		// gets "", which clickedSceneButton treats as an unknown type.
		sceneTypes = new List<string>();
		for (int i = 0; i < mapNames.Count; i++)
		{
			string sceneType;
			typesByName.TryGetValue(mapNames[i], out sceneType);
			sceneTypes.Add(sceneType ?? "");
		}

		for (int i = 0; i < mapNames.Count; i++) {
			Logger.Log("  mapNames[" + i + "]: " + mapNames[i]);
		}
		Logger.Log("---------- finished sorting: " + mapNames.Count + " scenes in new mapNames list ----------");
	}

	/// <summary>
	/// Despite the name, the page is set to whatever value the picker now shows, so stepping
	/// forward and back use the same handler.
	/// </summary>
	public void incrementSkillsPage()
	{
		skillsPage = skillsPagePicker.getValue();
		updateCharacterAndMapsText();
	}

	public void incrementItemsPage()
	{
		itemsPage = itemsPagePicker.getValue();
		updateCharacterAndMapsText();
	}

	public void incrementCharactersPage()
	{
		charactersPage = charactersPagePicker.getValue();
		updateCharacterAndMapsText();
	}

	public void incrementMapsPage()
	{
		mapsPage = mapsPagePicker.getValue();
		updateCharacterAndMapsText();
	}

	/// <summary>
	/// Used only when no campaign is open. updateCharacterAndMapsText calls passData on each picker
	/// when a campaign is open, and does not call showPageButtons.
	/// </summary>
	private void hidePageButtons()
	{
		skillsPagePicker.hide();
		itemsPagePicker.hide();
		charactersPagePicker.hide();
		mapsPagePicker.hide();
	}

	private void showPageButtons()
	{
		skillsPagePicker.show();
		itemsPagePicker.show();
		charactersPagePicker.show();
		mapsPagePicker.show();
	}

	/// <summary>
	/// Works as a checklist. It tests the campaign's progress in a fixed order (open campaign,
	/// characters, Introduction roster, a battle, Introduction's next scene, scene count) and shows
	/// the text for the first unmet step. Example: three characters, a roster and a battle, but
	/// Introduction has no next scene, gives the Next Scene explanation.
	/// </summary>
	public void showEditorGuide()
	{
		Logger.Log("running showEditorGuide() in CampaignEditor!");
		List<string> reportText = new List<string>();
		// Nothing is open: only the welcome text applies, worded by whether other campaigns exist.
		if (currCampaignName == "") 
		{
			if (hasNoCustomCampaigns)
			{
				reportText.Add("This is the Campaign Editor. Here, you can create campaigns and everything that goes into them, from characters to battles to cut scenes and dialogue trees. We've got it all!-NL--NL-(Click this box to continue reading.)");
				reportText.Add("To begin, click the New Campaign button above.");
				editorGuide.setText("Welcome!", reportText);
			}
			else 
			{
				reportText.Add("This is the Campaign Editor. Here, you can create campaigns and everything that goes into them, from characters to battles to cut scenes and dialogue trees. We've got it all!-NL--NL-(Click this box to continue reading.)");
				reportText.Add("I see you already have some custom campaigns! To begin creating your own campaign, click the New Campaign button above. To work on a campaign-in-progress or edit a campaign you downloaded, click the Open Campaign button instead.");
				editorGuide.setText("Welcome!", reportText);
			}
			editorGuide.open();
		}
		else if (characterLibrary.Count == 0)
		{
			// The extra first page appears only when there were no other campaigns.
			if (hasNoCustomCampaigns)
			{
				reportText.Add("You've just created a new campaign. Now it's time to start building it out with characters, cut scenes, and battles!-NL--NL-(Click this box to continue reading.)");
			}
			reportText.Add("Every campaign begins with a cut scene named Introduction. In your Introduction, you'll present the player with some exposition to set up the story, as well as setting up your player's starting roster of characters.");
			reportText.Add("To begin, let's create a few characters for your player to use.-NL--NL-Click the New Character button on the left. In the Character Editor, you can create the characters by hand, or click the Random Character button to have the game generate them for you!");
			editorGuide.setText("Congratulations!", reportText);
			editorGuide.open();
		}
		else if (characterLibrary.Count < 3)
		{
			// Count is 1 or 2 here. Only 1 uses the singular word.
			string currOrOfChars = "characters";
			if (characterLibrary.Count == 1)
			{
				currOrOfChars = "character";
			}
			reportText.Add("You've created your first " + currOrOfChars + "; good job! However, you'll probably need more than that for your campaign.-NL--NL-At a minimum, you'll want to create at least two unique characters and one generic enemy that the player can face in battle.");
			reportText.Add("Click the New Character button to return to the Character Editor, then create either a Unique playable character or a Generic character type that can appear in enemy armies during battle.");
			editorGuide.setText("Editor Guide", reportText);
			editorGuide.open();
		}
		else if (LoadLevel.getSceneRosters(Util.currCampaign, "Introduction") == 0)
		{
			// Introduction has no rosters yet, so the guide asks the user to fill Roster 0.
			reportText.Add("Now that you've created some starting characters, it's time to create a roster!-NL--NL-Unique, player-controlled characters that are in a roster will persist from scene to scene; the game will save their progress, and they'll grow and improve as the player advances through the campaign.");
			reportText.Add("Go ahead and click Introduction on the left; you'll be brought into the cut scene editor where you can edit the introduction cut scene and add the player's unique characters to Roster 0.");
			editorGuide.setText("Editor Guide", reportText);
			editorGuide.open();
		}
		else if (!Util.isStringInList(sceneTypes, "Battle"))
		{
			// sceneTypes holds the types of the campaign's scenes, so no "Battle" entry means no
			// battle map exists yet.
			reportText.Add("Now that you've created the player's unique starting characters and placed them into Roster 0, it's time to create a battle where those characters can be used!");
			reportText.Add("Battles pit the player against one or more enemy armies; by default, the player controls Army 0 and the enemy controls Army 1.-NL--NL-To create a battle, you'll first paint and shape the terrain to your liking, then place characters belonging to each army onto the field!");
			reportText.Add("Click New Map on the left to get started.");
			editorGuide.setText("Editor Guide", reportText);
			editorGuide.open();
		}
		else if (LoadLevel.getNextSceneForScene(Util.currCampaign, "Introduction") == "")
		{
			// Introduction's next scene is read from disk here, not from nextScenes, so a change
			// saved in another editor is seen.
			reportText.Add("The **Next Scene** attribute tells the game how your campaign progresses; one scene points to another scene as its next scene, and then [i]that[/i] scene points to a [i]third[/i] scene, and so on.-NL--NL-Linking up your scenes in a chain like this will let your players progress!");
			reportText.Add("Any scene that has been assigned a next scene will display a white arrow icon here in the editor; you can then mouse over that arrow to see what its next scene is. If you don't see an arrow on a scene, that means that scene doesn't have a next scene assigned yet!");
			reportText.Add("To edit a scene's next scene attribute, click the scene, then click on Map Settings or Scene Settings after the editor opens.-NL--NL-Try setting the battle you created as the next scene for Introduction now.");
			editorGuide.setText("Editor Guide", reportText);
			editorGuide.open();
		}
		else if (mapNames.Count < 3)
		{
			// Fewer than three scenes: the guide asks for a follow-up cut scene.
			reportText.Add("Nice work! You have an Introduction that points to your second scene as its next scene. But what will happen after the battle ends? The story isn't over yet! It's time to create a third scene for the player to go to after the battle.");
			reportText.Add("Cut scenes offer a lot of storytelling tools: backgrounds, narration, and dialogue trees chief among them. Dialogue trees, in particular, can be very powerful tools: you can use them to give players choices via Replies, or script special events via Actions.");
			reportText.Add("See if you can create a new cut scene that advances the story and sets up another battle. Go ahead and click on New Cut Scene to get started!");
			editorGuide.setText("Editor Guide", reportText);
			editorGuide.open();
		}
		else
		{
			// Every check passed: closing text.
			reportText.Add("Congratulations on making it through this little guided introduction! Your campaign has a few characters, a roster, a battle, and an introduction that links to the battle as its next scene.");
			reportText.Add("There is a [b]lot[/b] more to learn about creating campaigns than this, of course. Please visit the Vellmark Studio website, [u]vellmark.example[/u], for more resources.");

			editorGuide.setText("Editor Guide", reportText);
			editorGuide.open();
		}
	}

	/// <summary>
	/// Loads the built-in AssetNames XML, which is the same for every campaign, and passes the
	/// parsed entries to Util.
	/// </summary>
	private void buildAssetNamesLibrary()
	{
		Logger.Log("running buildAssetNamesLibrary()");
		xmlLoader.loadXMLFrom("XML/AssetNames");
		Util.passAssetNames(xmlLoader.parsedDataDictionary);
	}

	/// <summary>
	/// Two loads serve two purposes. The first reads only the campaign's Attacks file, and its
	/// names become the editable skill slots. The second joins the campaign path and the built-in
	/// XML/Attacks with "|" and hands the combined entries to Util as the full skill list.
	/// </summary>
	private void buildSkillLibrary()
	{
		Logger.Log("running buildSkillLibrary()");
		skillNames = new List<string>();
		xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "Attacks", ""));
		for (int i = 0; i < xmlLoader.parsedDataDictionary.Count; i++)
		{
			string skillName = "";
			xmlLoader.parsedDataDictionary[i].TryGetValue("name", out skillName);
			// Entries with a missing or empty name get no slot.
			if (skillName != null && skillName != "")
			{
				Logger.Log("   adding custom skill " + skillName);
				skillNames.Add(skillName);
			}
		}
		// This load replaces parsedDataDictionary, so the name list above must be finished first.
		xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "Attacks", "") + "|XML/Attacks");
		Util.convertDictionariesToSkillList(xmlLoader.parsedDataDictionary);
	}

	/// <summary>
	/// Same two-step pattern as the skill library. Campaign items become slots, and the campaign
	/// and built-in items together go to ItemGen.
	/// </summary>
	private void buildItemLibrary()
	{
		Logger.Log("running buildItemLibrary()");
		itemNames = new List<string>();
		xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "Items", ""));
		for (int i = 0; i < xmlLoader.parsedDataDictionary.Count; i++)
		{
			string itemName = "";
			xmlLoader.parsedDataDictionary[i].TryGetValue("name", out itemName);
			if (itemName != null && itemName != "")
			{
				itemNames.Add(itemName);
			}
		}
		xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "Items", "") + "|XML/Items");
		ItemGen.getAllItems(xmlLoader.parsedDataDictionary, true);
	}

	/// <summary>
	/// Materials get no slots. The combined campaign and built-in list is only handed to ItemGen.
	/// </summary>
	private void buildMaterialsLibrary()
	{
		xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "Materials", "") + "|XML/Materials");
		ItemGen.getAllMaterials(xmlLoader.parsedDataDictionary);
	}

	/// <summary>
	/// Only campaign entries with category "character" become character slots. The full combined
	/// unit list, built-in units included, goes to Util.setUnitLibrary.
	/// </summary>
	private void buildUnitLibrary()
	{
		Logger.Log("running buildUnitLibrary()");
		characterLibrary = new List<Dictionary<string, string>>();
		xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "PremadeUnits", ""));
		for (int i = 0; i < xmlLoader.parsedDataDictionary.Count; i++)
		{
			// ContainsKey is checked first because the indexer would throw on an entry with no
			// category.
			if (xmlLoader.parsedDataDictionary[i].ContainsKey("category") && xmlLoader.parsedDataDictionary[i]["category"] == "character")
			{
				characterLibrary.Add(xmlLoader.parsedDataDictionary[i]);
			}
		}
		Logger.Log("   characterLibrary.Count = " + characterLibrary.Count);
		xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "PremadeUnits", "") + "|XML/PremadeUnits");
		Logger.Log("   full premade unit library Count = " + xmlLoader.parsedDataDictionary.Count);
		Util.setUnitLibrary(xmlLoader.parsedDataDictionary);
	}

	/// <summary>
	/// Loads the campaign's persistent dialogue and scripts, then rebuilds scriptNames from them.
	/// </summary>
	private void buildPersistentDataLibrary() {
		Logger.Log("running buildPersistentDataLibrary(); Util.currCampaign = " + Util.currCampaign);
		// A failed load (loadXMLFrom returning false) leaves empty lists instead of whatever the
		// loader parsed last.
		if (xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "PersistentDialogue", "")))
		{
			loadedDialogue = xmlLoader.parsedDialogue;
			loadedScripts = xmlLoader.parsedScripts;
		}
		else 
		{
			loadedDialogue = new List<Dialogue>();
			loadedScripts = new List<Script>();
		}

		scriptNames = new List<string>();
		for (int i = 0; i < loadedScripts.Count; i++) {
			scriptNames.Add(loadedScripts[i].scriptName);
		}

		Logger.Log("   loadedDialogue.Count = " + loadedDialogue.Count);
		Logger.Log("   loadedScripts.Count = " + loadedScripts.Count);
	}

	/// <summary>
	/// Rebuilds mapNames, sceneTypes and nextScenes from the files in the campaign's Maps folder,
	/// with Introduction at index 0. If the folder is missing, all three stay empty and an error is
	/// logged.
	/// </summary>
	private void buildMapsList()
	{
		Logger.Log("running buildMapsList(); Util.currCampaign = " + Util.currCampaign);
		mapNames = new List<string>();
		sceneTypes = new List<string>();
		nextScenes = new Dictionary<string, string>();
		// Clearing all three lists first means a missing folder cannot leave the previous
		// campaign's scenes behind.
		string currCampaignPath = Util.getCustomContentPath("Custom Campaigns/" + Util.currCampaign + "/Maps/");
		if (Directory.Exists(currCampaignPath))
		{
			string[] filePaths = Directory.GetFiles(currCampaignPath);
			for (int i = 0; i < filePaths.Length; i++)
			{
				// The folder prefix and ".xml" are stripped: ".../Maps/Battle 1.xml" becomes
				// "Battle 1". Replace removes every ".xml" in the text, not just the extension.
				mapNames.Add(filePaths[i].Replace(Util.getCustomContentPath("Custom Campaigns/" + Util.currCampaign + "/Maps/"), "").Replace(".xml", ""));
			}
			mapNames = Util.cullStringList(mapNames, "Introduction");
			mapNames.Insert(0, "Introduction"); // the Introduction map is special and always goes first.
			// Each scene file is read for its type and next scene as the lists are built, so both
			// stay aligned with mapNames by index.
			for (int i = 0; i < mapNames.Count; i++)
			{
				sceneTypes.Add(LoadLevel.getSceneType(Util.currCampaign, mapNames[i]));
				nextScenes.Add("" + mapNames[i], LoadLevel.getNextSceneForScene(Util.currCampaign, mapNames[i]));
			}
		}
		else 
		{
			Logger.Log("ERROR: directory " + currCampaignPath + " does not exist!");
		}
	}

	/// <summary>
	/// The slot's type string picks the action. A "Delete " prefix opens the confirm window, a
	/// "Clone " prefix copies (scenes and characters only), and a bare type opens that entry.
	/// slotNum is the on-page slot index and each handler adds the page offset.
	/// </summary>
	public void clickedSlot(string slotType, int slotNum)
	{
		Logger.Log("running clickedSlot(); slotType = " + slotType + ", slotNum = " + slotNum);
		// Any type string containing "Delete " counts. The prefix is stripped before matching, so
		// "Delete Item" is handled as "Item".
		if (slotType.Contains("Delete "))
		{
			slotType = slotType.Replace("Delete ", "");
			if (slotType == "Scene")
			{
				clickedDeleteSceneButton(slotNum);
			}
			else if (slotType == "Character")
			{
				clickedDeleteCharacterButton(slotNum);
			}
			else if (slotType == "Item")
			{
				clickedDeleteItemButton(slotNum);
			}
			else if (slotType == "Skill")
			{
				clickedDeleteSkillButton(slotNum);
			}
			playSound("menuClick");
		}
		else if (slotType.Contains("Clone "))
		{
			// Only Scene and Character have clone handlers here. Any other clone type still plays
			// the select sound but does nothing.
			slotType = slotType.Replace("Clone ", "");
			if (slotType == "Scene")
			{
				clickedCloneSceneButton(slotNum);
			}
			else if (slotType == "Character")
			{
				clickedCloneCharacterButton(slotNum);
			}
			playSound("menuSelect");
		}
		else
		{
			if (slotType == "Scene")
			{
				clickedSceneButton(slotNum);
			}
			else if (slotType == "Character")
			{
				clickedCharacterButton(slotNum);
			}
			else if (slotType == "Item")
			{
				clickedItemButton(slotNum);
			}
			else if (slotType == "Skill")
			{
				clickedSkillButton(slotNum);
			}
		}
	}

	/// <summary>
	/// Turns the on-page slot into an index into itemNames, rebuilds that item through ItemGen, and
	/// opens it in the item editor. An index past the list end is only logged.
	/// </summary>
	public void clickedItemButton(int btnNum)
	{
		if (currCampaignName != "")
		{
			// Example: slot 3 on page 1 gives 1 * 6 + 3 = 9.
			int itemNum = (itemsPage * itemsPerPage) + btnNum;
			Logger.Log("    itemNum = " + itemNum + ", itemNames.Count = " + itemNames.Count);
			if (itemNum < itemNames.Count)
			{
				playSound("menuClick");
				Logger.Log("    clicked " + itemNames[itemNum] + "; generating itemData in ItemGen!");
				// The item is looked up by its stored name.
				Item iData = ItemGen.generateItem(itemNames[itemNum], "", 0, null);
				editItem(iData);
			}
			else
			{
				Logger.Log("    ERROR: itemNum " + itemNum + " exceeds itemNames.Count!");
			}
		}
	}

	/// <summary>
	/// Same pattern for skills: fetch the skill's data by name from Util and open it in the skill
	/// editor.
	/// </summary>
	public void clickedSkillButton(int btnNum)
	{
		if (currCampaignName != "")
		{
			int skillNum = (skillsPage * skillsPerPage) + btnNum;
			Logger.Log("    skillNum = " + skillNum + ", skillNames.Count = " + skillNames.Count);
			if (skillNum < skillNames.Count)
			{
				playSound("menuClick");
				Attack aData = Util.getSkillData(skillNames[skillNum]);
				editSkill(aData);
			}
			else
			{
				Logger.Log("    ERROR: skillNum " + skillNum + " exceeds skillNames.Count!");
			}
		}
	}

	/// <summary>
	/// A character is edited in another scene. Its loadID goes through Util.sceneSetting before the
	/// Character Creator scene loads.
	/// </summary>
	public void clickedCharacterButton(int btnNum)
	{
		if (currCampaignName != "")
		{
			int characterNum = (charactersPage * charactersPerPage) + btnNum;
			Logger.Log("    characterNum = " + characterNum + ", characterLibrary.Count = " + characterLibrary.Count);
			if (characterNum < characterLibrary.Count)
			{
				// TryGetValue writes straight into Util.sceneSetting, leaving it null when the
				// entry has no loadID.
				characterLibrary[characterNum].TryGetValue("loadID", out Util.sceneSetting);
				if (Util.sceneSetting != null)
				{
					changeCursor("Hourglass");
					playSound("menuClick");
					SceneManager.LoadScene("Character Creator");
				}
				else
				{
					// A null is replaced with "" before the error sound, so later readers never
					// see null.
					Util.sceneSetting = "";
					playSound("menuError");
				}
			}
			else
			{
				Logger.Log("    ERROR: characterNum " + characterNum + " exceeds character library count!");
			}
		}
	}

	public void clickedCloneSkillButton(int btnNum)
	{
		if (currCampaignName != "")
		{
			int skillNum = (skillsPage * skillsPerPage) + btnNum;
			Logger.Log("clicked clone skill button! skillNum = " + skillNum);
			if (skillNum < skillNames.Count)
			{

				Attack aData = Util.getSkillData(skillNames[skillNum]);
				buildSkillLibrary();
				updateCharacterAndMapsText();
			}
		}
	}

	/// <summary>
	/// Only opens the confirm window and records which skill was chosen. The removal happens in
	/// clickedDelete.
	/// </summary>
	public void clickedDeleteSkillButton(int btnNum)
	{
		if (currCampaignName != "")
		{
			int skillNum = (skillsPage * skillsPerPage) + btnNum;
			Logger.Log("clicked delete skill button! skillNum = " + skillNum);
			if (skillNum < skillNames.Count)
			{
				// All three CanvasGroup settings are needed: alpha shows the window, and
				// interactable with blocksRaycasts let it take clicks.
				DeleteWindow.alpha = 1;
				DeleteWindow.interactable = true;
				DeleteWindow.blocksRaycasts = true;
				deleteSceneText.text = "Delete " + skillNames[skillNum] + "?";
				selectedSkillNum = skillNum;
				deletingContentType = "Skill";
			}
		}
	}

	/// <summary>
	/// Same staging as skills, for items.
	/// </summary>
	public void clickedDeleteItemButton(int btnNum)
	{
		if (currCampaignName != "")
		{
			int itemNum = (itemsPage * itemsPerPage) + btnNum;
			Logger.Log("clicked delete item button! itemNum = " + itemNum);
			if (itemNum < itemNames.Count)
			{
				DeleteWindow.alpha = 1;
				DeleteWindow.interactable = true;
				DeleteWindow.blocksRaycasts = true;
				deleteSceneText.text = "Delete " + itemNames[itemNum] + "?";
				selectedItemNum = itemNum;
				deletingContentType = "Item";
			}
		}
	}

	/// <summary>
	/// Copies a character under a new unused loadID and name, appends it to the campaign's
	/// PremadeUnits file, and rebuilds the character list.
	/// </summary>
	public void clickedCloneCharacterButton(int btnNum)
	{
		if (currCampaignName != "")
		{
			int charNum = (charactersPage * charactersPerPage) + btnNum;
			Logger.Log("clicked clone character button! selectedCharNum = " + charNum);
			if (charNum < characterLibrary.Count)
			{
				// Works on a cloned dictionary so that renaming cannot change the entry still
				// shown in characterLibrary.
				Dictionary<string, string> newChar = Util.cloneDictionaryStringString(characterLibrary[charNum]);

				int iterations = 0;
				int loadIDInt = 1;
				string oldLoadID = "";
				string newLoadID = "";
				string oldName = "";
				string newName = "";
				newChar.TryGetValue("loadID", out oldLoadID);
				newChar.TryGetValue("name", out oldName);
				// A return of -1 means the text has no trailing number.
				int loadIDHasEmbeddedNum = Util.getNumAppendingString(oldLoadID);
				int nameHasEmbeddedNum = Util.getNumAppendingString(oldName);
				Logger.Log("  oldLoadID = " + oldLoadID + "; oldName = " + oldName);
				// With no trailing number the suffix starts at 1: loadID "Knight" and name "Sir
				// Bob" become "Knight1" and "Sir Bob 1".
				if (loadIDHasEmbeddedNum > -1)
				{
					loadIDInt = loadIDHasEmbeddedNum + 1;
					newLoadID = Util.incrementNumAppendingString(oldLoadID);
				}
				else
				{
					newLoadID = oldLoadID + loadIDInt;
				}
				if (nameHasEmbeddedNum > -1)
				{
					newName = Util.incrementNumAppendingString(oldName);
				}
				else
				{
					newName = oldName + " " + loadIDInt;
				}
				// Every loadID already in the campaign. The new one must not match any of them.
				List<string> loadIDsAlreadyInUse = new List<string>();
				for (int i = 0; i < characterLibrary.Count; i++)
				{
					string currLoadID;
					characterLibrary[i].TryGetValue("loadID", out currLoadID);
					if (currLoadID != null)
					{
						loadIDsAlreadyInUse.Add(currLoadID);
					}
				}
				if (Util.isStringInList(loadIDsAlreadyInUse, newLoadID))
				{
					// Continuing that example: if "Knight1" is taken, the suffix counts up to
					// "Knight2" / "Sir Bob 2" and so on, for at most 100 tries.
					while (Util.isStringInList(loadIDsAlreadyInUse, newLoadID) && iterations < 100)
					{
						loadIDInt++;
						newLoadID = oldLoadID + loadIDInt;
						newName = oldName + " " + loadIDInt;
						iterations++;
					}
				}
				// The indexer overwrites the existing keys, so the clone keeps every other
				// attribute of the original.
				newChar["loadID"] = newLoadID;
				newChar["name"] = newName;
				
				// Builds a PremadeUnits root and one Characters child holding the converted unit
				// node, the shape addToExistingXML merges into the existing file.
				SaveXML cloneXML = new SaveXML();
				nodeData parent = new nodeData();
				parent.set("PremadeUnits", "");
				parent.attributes.Add("campaign", Util.currCampaign);
				parent.attributes.Add("lastEdited", Util.getSystemDateAndTime());
				List<parentNode> children = new List<parentNode>();
				children.Add(new parentNode());
				children[0].set("Characters", "");
				nodeData converted = Util.convertTemplateToUnitNode(newChar);
				children[0].children.Add(converted);
				Logger.Log("  now cloning unit " + oldLoadID + "; new loadID = " + newLoadID);
				// The lists are rebuilt only when the write reports success, so a failed clone
				// leaves the grid unchanged.
				if (cloneXML.addToExistingXML(Util.getCustomContentPath("Custom Campaigns/" + Util.currCampaign) + "/", "PremadeUnits.xml", null, children, "loadID", "u", true)) 
				{
					Logger.Log("  successfully cloned unit! rebuilding lists...");
					playSound("menuSelect");
					buildUnitLibrary();
					updateCharacterAndMapsText();
				}
			}
		}
	}


	/// <summary>
	/// Stages a character delete. The prompt shows its loadID, not its display name.
	/// </summary>
	public void clickedDeleteCharacterButton(int btnNum)
	{
		if (currCampaignName != "")
		{
			int charNum = (charactersPage * charactersPerPage) + btnNum;
			Logger.Log("clicked delete character button! charNum = " + charNum);
			if (charNum < characterLibrary.Count)
			{
				DeleteWindow.alpha = 1;
				DeleteWindow.interactable = true;
				DeleteWindow.blocksRaycasts = true;
				// The indexer here throws if the entry has no loadID.
				deleteSceneText.text = "Delete " + characterLibrary[charNum]["loadID"] + "?";
				selectedCharNum = charNum;
				deletingContentType = "Character";
			}
		}
	}

	/// <summary>
	/// Opens a scene in the editor for its type. Cut scenes go to the Cut Scene Editor and battles
	/// to the MapEditor. Introduction with no recognised type opens the cut scene editor with a
	/// marker value instead of its name.
	/// </summary>
	public void clickedSceneButton(int btnNum)
	{
		if (currCampaignName != "")
		{
			// Page offset: slot 2 on maps page 1 is 1 * 14 + 2 = 16.
			int mapNum = (mapsPage * mapsPerPage) + btnNum;
			Util.sceneSetting = mapNames[mapNum];
			// Both Util fields get the scene name. The Introduction branch below overwrites only
			// sceneSetting.
			Util.currScene = Util.sceneSetting;
			Logger.Log("   clickedSceneButton() " + btnNum + "; Util.sceneSetting = " + Util.sceneSetting + "; Util.currCampaign = " + Util.currCampaign);
			// Types compare by exact text, so any other value falls through to the Introduction
			// check or the error log.
			if (sceneTypes[mapNum] == "Cut Scene")
			{
				changeCursor("Hourglass");
				playSound("menuClick");
				SceneManager.LoadScene("Cut Scene Editor");
			}
			else if (sceneTypes[mapNum] == "Battle")
			{
				changeCursor("Hourglass");
				playSound("menuClick");
				SceneManager.LoadScene("MapEditor");
			}
			else if (mapNames[mapNum] == "Introduction")
			{
				// The scene name in Util.sceneSetting is replaced with this fixed marker string
				// before the Cut Scene Editor loads.
				Util.sceneSetting = "~[ *NEW Introduction*]~";
				changeCursor("Hourglass");
				playSound("menuClick");
				SceneManager.LoadScene("Cut Scene Editor");
			}
			else
			{
				Logger.Log("ERROR: could not find sceneType!");
			}
		}
	}

	/// <summary>
	/// Stages a scene delete. deleteScene removes the file after confirmation.
	/// </summary>
	public void clickedDeleteSceneButton(int btnNum)
	{
		if (currCampaignName != "")
		{
			int mapNum = (mapsPage * mapsPerPage) + btnNum;
			Logger.Log("clicked delete scene button! sceneNum = " + mapNum);
			if (mapNum < mapNames.Count)
			{
				DeleteWindow.alpha = 1;
				DeleteWindow.interactable = true;
				DeleteWindow.blocksRaycasts = true;
				deleteSceneText.text = "Delete " + mapNames[mapNum] + "?";
				selectedMapNum = mapNum;
				deletingContentType = "Scene";
			}
		}
	}

	/// <summary>
	/// Copies a scene file next to the original under a free " Copy" name, then rebuilds the scene
	/// list so the copy shows up.
	/// </summary>
	public void clickedCloneSceneButton(int btnNum)
	{
		if (currCampaignName != "")
		{
			int mapNum = (mapsPage * mapsPerPage) + btnNum;
			Logger.Log("clicked clone scene button! selectedMapNum = " + mapNum);
			if (mapNum < mapNames.Count)
			{
				Logger.Log("   cloning scene in CampaignEditor");
				// The map file path is built from currCampaignName, which matches
				// Util.currCampaign once openCampaign has run.
				string mapPath = Util.getPathForCampaignXML(currCampaignName, mapNames[mapNum], "Maps");
				Logger.Log("   scenePath = " + mapPath);
				if (File.Exists(mapPath)) 
				{
					int counter = 0;
					int mapAppendNum = 1;
					// Example: "Battle.xml" becomes "Battle Copy.xml". If that exists, the loop
					// tries "Battle Copy 2.xml", "Battle Copy 3.xml" and so on.
					string newPath = mapPath.Replace(".xml", "") + " Copy.xml";
					if(File.Exists(newPath)) 
					{
						// At most 100 more names are tried. After that the last candidate is used
						// even if it exists.
						while (File.Exists(newPath) && counter < 100)
						{
							mapAppendNum++;
							newPath = mapPath.Replace(".xml", "") + " Copy " + mapAppendNum + ".xml";
							counter++;
						}
					}
					Logger.Log("   file exists! cloning...");
					// The third argument lets File.Copy overwrite, so it cannot throw because the
					// target already exists.
					File.Copy(mapPath, newPath, true);
					buildMapsList();
					updateCharacterAndMapsText();
				}
			}
		}
	}

	/// <summary>
	/// Clears all three CanvasGroup settings so the hidden window neither shows nor catches clicks.
	/// </summary>
	public void hideDeleteWindow()
	{
		DeleteWindow.alpha = 0;
		DeleteWindow.interactable = false;
		DeleteWindow.blocksRaycasts = false;
	}

	/// <summary>
	/// Deletes the confirmed scene's file, then rebuilds and redraws. selectedMapNum must still
	/// index the same mapNames entry that was confirmed.
	/// </summary>
	public void deleteScene()
	{
		Logger.Log("running deleteScene() in CampaignEditor");
		// Reads the name before buildMapsList replaces mapNames.
		string mapPath = Util.getPathForCampaignXML(currCampaignName, mapNames[selectedMapNum], "Maps");
		Logger.Log("   scenePath = " + mapPath);
		if (File.Exists(mapPath))
		{
			Logger.Log("   file exists! deleting...");
			File.Delete(mapPath);
			buildMapsList();
			updateCharacterAndMapsText();
		}
		// The window closes even if the file was already gone.
		hideDeleteWindow();
	}

	/// <summary>
	/// Carries out the staged delete chosen by deletingContentType. Characters are removed from
	/// PremadeUnits.xml by loadID, items from Items.xml and skills from Attacks.xml by name, and
	/// then that one list is rebuilt.
	/// </summary>
	public void clickedDelete()
	{
		if (deletingContentType == "Scene")
		{
			deleteScene();
		}
		else 
		{
			SaveXML saveXML = new SaveXML();
			if (deletingContentType == "Character") 
			{
				// The loadID is read from characterLibrary before buildUnitLibrary replaces the
				// list, so the stored index still points at the confirmed entry.
				saveXML.removeFromExistingXML(Util.getCustomContentPath("Custom Campaigns/" + Util.currCampaign) + "/", "PremadeUnits.xml", "loadID", characterLibrary[selectedCharNum]["loadID"], "u");
				buildUnitLibrary();
			}
			else if (deletingContentType == "Item") 
			{
				saveXML.removeFromExistingXML(Util.getCustomContentPath("Custom Campaigns/" + Util.currCampaign) + "/", "Items.xml", "name", itemNames[selectedItemNum], "Item");
				buildItemLibrary();
			}
			else if (deletingContentType == "Skill") 
			{
				saveXML.removeFromExistingXML(Util.getCustomContentPath("Custom Campaigns/" + Util.currCampaign) + "/", "Attacks.xml", "name", skillNames[selectedSkillNum], "Atk");
				buildSkillLibrary();
			}
			updateCharacterAndMapsText();
			hideDeleteWindow();
		}
	}

	public void newCampaign()
	{
		playSound("menuClick");
		showNewCampaignWindow();
	}

	/// <summary>
	/// Switches to the MapEditor scene with a marker in Util.sceneSetting in place of a scene name.
	/// Without an open campaign it only plays the error sound.
	/// </summary>
	public void newMap()
	{
		Logger.Log("running newMap() in CampaignEditor");
		if (currCampaignName != "")
		{
			changeCursor("Hourglass");
			playSound("menuClick");
			// The same marker string is used by newCutScene and newCharacter for their editors.
			Util.sceneSetting = "~[*NEW*]~";
			SceneManager.LoadScene("MapEditor");
		}
		else
		{
			playSound("menuError");
		}
	}

	public void newCutScene()
	{
		Logger.Log("running newCutScene() in CampaignEditor");
		if (currCampaignName != "")
		{
			changeCursor("Hourglass");
			playSound("menuClick");
			Util.sceneSetting = "~[*NEW*]~";
			SceneManager.LoadScene("Cut Scene Editor");
		}
		else
		{
			playSound("menuError");
		}
	}

	public void newCharacter()
	{
		if (currCampaignName != "")
		{
			changeCursor("Hourglass");
			playSound("menuClick");
			Util.sceneSetting = "~[*NEW*]~";
			SceneManager.LoadScene("Character Creator");
		}
		else
		{
			playSound("menuError");
		}
	}

	/// <summary>
	/// Clearing currItem makes showItemEditor hand the editor a null item.
	/// </summary>
	public void newItem()
	{
		if (currCampaignName != "")
		{
			playSound("menuClick");
			currItem = null;
			showItemEditor();
		}
		else
		{
			playSound("menuError");
		}
	}

	/// <summary>
	/// Public so other code can open the item editor on a given item. It keeps the item in currItem
	/// for showItemEditor.
	/// </summary>
	public void editItem(Item itemData)
	{
		if (currCampaignName != "")
		{
			Logger.Log("running editItem in CampaignEditor");
			playSound("menuClick");
			currItem = itemData;
			showItemEditor();
		}
		else 
		{
			playSound("menuError");
		}
	}

	/// <summary>
	/// Marks the editor script active before passing it the item, then hands over currItem (null
	/// for a new item).
	/// </summary>
	public void showItemEditor()
	{
		itemEditorCG.alpha = 1;
		itemEditorCG.interactable = true;
		itemEditorCG.blocksRaycasts = true;
		itemEditorScript.active = true;
		itemEditorScript.passData(currItem);
	}

	public void hideItemEditor()
	{
		itemEditorCG.alpha = 0;
		itemEditorCG.interactable = false;
		itemEditorCG.blocksRaycasts = false;
		itemEditorScript.active = false;
	}

	/// <summary>
	/// Rebuilds the item list after closing, so items saved in the editor appear in the grid.
	/// </summary>
	public void exitItemEditor()
	{
		hideItemEditor();
		buildItemLibrary();
		updateCharacterAndMapsText();
	}

	/// <summary>
	/// Mirrors newItem: a null currSkill means the skill editor starts empty.
	/// </summary>
	public void newSkill()
	{
		if (currCampaignName != "")
		{
			playSound("menuClick");
			currSkill = null;
			showSkillEditor();
		}
		else
		{
			playSound("menuError");
		}
	}

	public void editSkill(Attack skillData)
	{
		if (currCampaignName != "")
		{
			Logger.Log("running editSkill in CampaignEditor");
			playSound("menuClick");
			currSkill = skillData;
			showSkillEditor();
		}
		else 
		{
			playSound("menuError");
		}
	}

	public void showSkillEditor()
	{
		skillEditorCG.alpha = 1;
		skillEditorCG.interactable = true;
		skillEditorCG.blocksRaycasts = true;
		skillEditorScript.active = true;
		skillEditorScript.passData(currSkill);
	}

	public void hideSkillEditor()
	{
		skillEditorScript.active = false;
		skillEditorCG.alpha = 0;
		skillEditorCG.interactable = false;
		skillEditorCG.blocksRaycasts = false;
	}

	/// <summary>
	/// Mirrors exitItemEditor for skills.
	/// </summary>
	public void exitSkillEditor()
	{
		hideSkillEditor();
		buildSkillLibrary();
		updateCharacterAndMapsText();
	}

	public void editPersistentDialogue()
	{
		if (currCampaignName != "")
		{
			playSound("menuClick");
			showDialogueEditor();
		}
		else 
		{
			playSound("menuError");
		}
	}

	/// <summary>
	/// Hands the editor the persistent dialogue and scripts and sets isActive. While isActive is
	/// set, Tab focusing and the focus check defer to the dialogue editor.
	/// </summary>
	public void showDialogueEditor()
	{
		dialogueEditorCG.alpha = 1;
		dialogueEditorCG.interactable = true;
		dialogueEditorCG.blocksRaycasts = true;
		dialogueEditorScript.passData("Global Dialogue and Scripts", loadedDialogue, loadedScripts);
		// isActive also gates exitDialogueEditor, so the editor must be marked active before it
		// can be closed through that path.
		dialogueEditorScript.isActive = true;
	}

	public void hideDialogueEditor()
	{
		dialogueEditorCG.alpha = 0;
		dialogueEditorCG.interactable = false;
		dialogueEditorCG.blocksRaycasts = false;
		dialogueEditorScript.isActive = false;
	}

	/// <summary>
	/// Closes only when a campaign is open and the editor's own error check returns false.
	/// Otherwise the editor stays open.
	/// </summary>
	public void exitDialogueEditor()
	{
		Logger.Log("running exitDialogueEditor() in CampaignEditor!");
		if (currCampaignName != "" && dialogueEditorScript.isActive)
		{
			if (dialogueEditorScript.checkForErrorBeforeExiting() == false)
			{
				forceExitDialogueEditor();
			}
		}
	}

	/// <summary>
	/// The order matters. The edited lists are pulled from the editor first, then saved, and only
	/// then is the editor cleared with empty lists. Clearing first would save nothing.
	/// </summary>
	public void forceExitDialogueEditor()
	{
		loadedDialogue = dialogueEditorScript.getDialogue();
		loadedScripts = dialogueEditorScript.getScripts();
		savePersistentDialogue();
		// Empty lists are passed so the editor does not keep this campaign's data after it closes.
		dialogueEditorScript.passData("Global Dialogue and Scripts", new List<Dialogue>(), new List<Script>());
		hideDialogueEditor();
	}

	/// <summary>
	/// Rewrites PersistentDialogue.xml in the campaign folder from loadedDialogue and
	/// loadedScripts, under a root carrying desc, campaign and lastEdited attributes. The result
	/// sound tells the user whether it saved.
	/// </summary>
	private void savePersistentDialogue() {
		Logger.Log("running savePersistentDialogue() in CampaignEditor!");
		SaveXML saveXml = new SaveXML();
		nodeData parent = new nodeData();
		parent.set("PersistentDialogue", "");
		parent.attributes.Add("desc", "Dialogue and scripts that are universally available in every scene in the campaign (e.g. death monologues or scripts used in items and skills).");
		parent.attributes.Add("campaign", Util.currCampaign);
		parent.attributes.Add("lastEdited", Util.getSystemDateAndTime());

		List<grandParentNode> dialogueNodes = new List<grandParentNode>();
		List<parentNode> scriptNodes = new List<parentNode>();
		// Passed empty: the file holds only the script and dialogue nodes.
		List<nodeData> verySeparateNodes = new List<nodeData>();

		List<grandParentNode> parsedDialogueNodes = createDialogueNodes();
		for (int i = 0; i < parsedDialogueNodes.Count; i++)
		{
			dialogueNodes.Add(parsedDialogueNodes[i]);
		}

		List<parentNode> parsedScriptNodes = createScriptNodes();
		for (int i = 0; i < parsedScriptNodes.Count; i++)
		{
			scriptNodes.Add(parsedScriptNodes[i]);
		}

		// saveNewXML writes the whole file, so any dialogue or script not in the loaded lists is
		// dropped from it.
		if (saveXml.saveNewXML(Util.getCustomContentPath("Custom Campaigns/" + Util.currCampaign) + "/", "PersistentDialogue.xml", parent, verySeparateNodes, scriptNodes, dialogueNodes))
		{
			playSound("menuSelect");
		}
		else
		{
			playSound("menuError");
		}
	}

	/// <summary>
	/// One "Script" node per script, with the script name as its value and one "Action" child per
	/// action, kept in order.
	/// </summary>
	private List<parentNode> createScriptNodes() {
		Logger.Log("running createScriptNodes() for PersistentDialogue in CampaignEditor");
		List<parentNode> parentNodes = new List<parentNode>();
		if (loadedScripts != null)
		{
			for (int scriptNum = 0; scriptNum < loadedScripts.Count; scriptNum++)
			{
				Logger.Log("   creating node for script " + loadedScripts[scriptNum].scriptName);
				parentNode nodeForScript = new parentNode();
				nodeForScript.set("Script", loadedScripts[scriptNum].scriptName);
				for (int k = 0; k < loadedScripts[scriptNum].actions.Count; k++)
				{
					nodeData nodeForAction = new nodeData();
					nodeForAction.set("Action", loadedScripts[scriptNum].actions[k]);
					nodeForScript.children.Add(nodeForAction);
				}
				parentNodes.Add(nodeForScript);
			}
		}
		return parentNodes;
	}

	/// <summary>
	/// One "Dialogue" node per conversation, carrying trigger, convID and r attributes, with a
	/// "Branch" child per branch.
	/// </summary>
	private List<grandParentNode> createDialogueNodes() {
		Logger.Log("running createDialogueNodes() for PersistentDialogue in CampaignEditor");
		List<grandParentNode> parentNodes = new List<grandParentNode>();
		if (loadedDialogue != null)
		{
			for (int dlgNum = 0; dlgNum < loadedDialogue.Count; dlgNum++)
			{
				Logger.Log("   creating node for dialogue " + loadedDialogue[dlgNum].convID + ", with " + loadedDialogue[dlgNum].branches.Count + " branches");
				grandParentNode nodeForDlg = new grandParentNode();
				nodeForDlg.set("Dialogue", "");
				// The trigger is written as "trigger/params", or "trigger/" when there are no
				// params. For trigger "X" with params "Y" the attribute reads "X/Y". With neither
				// set, no trigger attribute is written.
				if (loadedDialogue[dlgNum].triggerParams != null)
				{
					nodeForDlg.attributes.Add("trigger", loadedDialogue[dlgNum].trigger + "/" + loadedDialogue[dlgNum].triggerParams);
				}
				else if (loadedDialogue[dlgNum].trigger != null)
				{
					nodeForDlg.attributes.Add("trigger", loadedDialogue[dlgNum].trigger + "/");
				}
				nodeForDlg.attributes.Add("convID", loadedDialogue[dlgNum].convID);
				// r records whether the conversation is repeatable, as text from
				// Util.boolToString.
				nodeForDlg.attributes.Add("r", Util.boolToString(loadedDialogue[dlgNum].repeatable));
				for (int k = 0; k < loadedDialogue[dlgNum].branches.Count; k++)
				{
					DialogueBranch branch = loadedDialogue[dlgNum].branches[k];
					parentNode nodeForBranch = new parentNode();
					// The branch value joins speaker and text with "/". Its num attribute is
					// always written, and name and inputText only when they apply.
					nodeForBranch.set("Branch", branch.speakerName + "/" + branch.text);
					nodeForBranch.attributes.Add("num", branch.num + "");
					Logger.Log("     - adding branch num: " + branch.num);
					if (branch.branchName != null)
					{
						nodeForBranch.attributes.Add("name", branch.branchName);
						Logger.Log("      branch name: " + branch.branchName);
					}
					if (branch.showInputField)
					{
						nodeForBranch.attributes.Add("inputText", "true");
						Logger.Log("      inputText: " + branch.showInputField);
					}
					// Actions are written before replies under each branch.
					for (int l = 0; l < branch.actions.Count; l++) {
						nodeData nodeForAction = new nodeData();
						nodeForAction.set("Action", branch.actions[l]);
						nodeForBranch.children.Add(nodeForAction);
					}
					for (int l = 0; l < branch.replies.Count; l++)
					{
						nodeData nodeForReply = new nodeData();
						nodeForReply.set("Reply", branch.replies[l]);
						nodeForBranch.children.Add(nodeForReply);
					}
					nodeForDlg.children.Add(nodeForBranch);
				}
				parentNodes.Add(nodeForDlg);
			}
		}
		return parentNodes;
	}

	/// <summary>
	/// Saves the testing settings before the scene change, because the component is destroyed when
	/// the title screen loads.
	/// </summary>
	public void exit()
	{
		Logger.Log("running exit() in CampaignEditor");
		changeCursor("Default");
		saveTestingSettings();
		playSound("menuClick");
		SceneManager.LoadScene("Title Screen");
	}

	/// <summary>
	/// Returns whatever the test script's save returns. exit ignores it.
	/// </summary>
	private string saveTestingSettings()
	{
		return testCampaignScript.saveTestingSettings();
	}

	// Combat startup screen

	public void testCampaign()
	{
		// Testing needs an open campaign.
		if (currCampaignName != "")
		{
			playSound("menuClick");
			showTestCampaignWindow();
		}
		else 
		{
			playSound("menuError");
		}
	}

	/// <summary>
	/// Closes the other windows first, then opens the test window with the character list and
	/// persistent script names of the current campaign.
	/// </summary>
	private void showTestCampaignWindow()
	{
		resetCanvasGroups();
		testCampaignScript.openTestingWindow("Campaign Editor", currCampaignName, characterLibrary, scriptNames);
	}

	public void hideTestCampaignWindow()
	{
		testCampaignScript.hide();
	}

	public void closeMenu()
	{
		playSound("menuClick");
		resetCanvasGroups();
	}

	// New Campaign windows

	private void showNewCampaignWindow()
	{
		// Closes every other window first so only one dialog is visible at a time.
		resetCanvasGroups();
		newCampaignWindowCG.alpha = 1;
		newCampaignWindowCG.blocksRaycasts = true;
		newCampaignWindowCG.interactable = true;
		newCampaignErrorText.text = "";
		// Puts the cursor in the name field so the user can type at once.
		campaignNameField.ActivateInputField();
	}

	/// <summary>
	/// Upload entry point. It needs a working Steam connection and a selected campaign, and then
	/// hands off to queryOwnCampaigns.
	/// </summary>
	public void commenceUpload()
	{
		Logger.Log("running commenceUpload() in CampaignEditor");
		// The error text is set only for a missing connection. A missing campaign only logs and
		// plays the error sound.
		if (SteamManager.manager.connectedSuccessfully)
		{
			if (selectedCampaign != "")
			{
				queryOwnCampaigns();
			}
			else
			{
				playSound("menuError");
				Logger.Log("...but no campaign is open!");
			}
		}
		else
		{
			playSound("menuError");
			uploadingText.text = "Not connected to Steam!";
		}
	}

	/// <summary>
	/// Pages through the user's own Workshop items, from page 1, for one titled exactly like
	/// selectedCampaign. It stops at a match, an empty or null page, or page 999. A match is
	/// updated in place by its file id, otherwise a new item is uploaded.
	/// </summary>
	public async void queryOwnCampaigns(bool uploadAfter = true) {
		bool foundThisCampaign = false;
		int searchPageNum = 1;
		Steamworks.Data.PublishedFileId fileID = new Steamworks.Data.PublishedFileId();
		uploadingText.text = "Querying...";
		Logger.Log("checking for this campaign among this user's past uploaded workshop items...");
		// A match or a page with no results ends the search. The page cap of 999 is a last bound.
		while (!foundThisCampaign && searchPageNum < 999) {
            // used to search in ALL of public steam workshop, which was too many things and would sometimes lead to two users accidentally
			// claiming the same campaign name: a user would search, not find their campaign name (because it was somewhere to the 100s),
			// then create a new workshop item with that same campaign name.
            WorkshopSearchOptions searchSettings = new WorkshopSearchOptions(true, false, true, false);
            // Awaited per page, so each page is checked before the next is requested.
            ResultPage? page = await SteamManager.manager.queryWorkshopItems(searchPageNum, searchSettings);
            if (page != null &&
                page.Value.ResultCount > 0)
            {
                foreach (Steamworks.Ugc.Item item in page.Value.Entries)
                {
                    Logger.Log("   - " + item.Title + ", fileID " + item.Id + ": " + item.Description);
                    // The title must equal selectedCampaign exactly, case included, so a rename
                    // since the last upload leads to a new Workshop item.
                    if (item.Title == selectedCampaign) {
                        Logger.Log("       MATCH FOUND!");
                        foundThisCampaign = true;
                        fileID = item.Id;
                        break;
                    }
                }
            } else {
				// A null page or an empty page means nothing is left to search.
				break;
			}
			searchPageNum++;
		}
		// The uploadingText status shows which path was taken until its result replaces it.
		if (foundThisCampaign) {
			updateCampaign(fileID);
		} else {
			uploadCampaign();
		}
	}


	/// <summary>
	/// Pushes the campaign folder, its name, currCampaignDesc and the folder's Thumbnail.jpg to the
	/// existing Workshop item, then sets the status text from the result.
	/// </summary>
	public async Task updateCampaign(Steamworks.Data.PublishedFileId fileID) 
	{
		string campaignPath = Util.getCustomContentPath("Custom Campaigns/" + selectedCampaign);
		Logger.Log("running updateCampaign() in CampaignEditor; selectedCampaign = " + selectedCampaign + ", campaignPath = " + campaignPath + ", currCampaignDesc = " + currCampaignDesc);
		uploadingText.text = "Updating...";
		// The thumbnail path assumes Thumbnail.jpg sits in the campaign folder, where
		// validateCampaignName writes it.
		bool success = await SteamManager.manager.updateCampaignAsync(fileID, campaignPath, selectedCampaign, currCampaignDesc, campaignPath + "/Thumbnail.jpg");
		Logger.Log("...finished uploadCampaign() call within CampaignEditor. success = " + success);
		if (success) {
			uploadingText.text = "Success!";
		} else {
			uploadingText.text = "Failure.";
		}
	}

	/// <summary>
	/// Same as updateCampaign but creates a new Workshop item.
	/// </summary>
	public async Task uploadCampaign()
	{
		string campaignPath = Util.getCustomContentPath("Custom Campaigns/" + selectedCampaign);
		Logger.Log("running uploadCampaign() in CampaignEditor; selectedCampaign = " + selectedCampaign + ", campaignPath = " + campaignPath + ", currCampaignDesc = " + currCampaignDesc);
		uploadingText.text = "Uploading...";
		bool success = await SteamManager.manager.uploadCampaignAsync(campaignPath, selectedCampaign, currCampaignDesc, campaignPath + "/Thumbnail.jpg");
		Logger.Log("...finished uploadCampaign() call within CampaignEditor. success = " + success);
		if (success) {
			uploadingText.text = "Success!";
		} else {
			uploadingText.text = "Failure.";
		}
	}

	/// <summary>
	/// Creates a new campaign from the new-campaign window. The checks run in order (name given,
	/// description given, folder not taken, no forbidden character) and the first failure sets the
	/// error text. On success it builds the folder tree, copies the default XML files, writes
	/// placeholder images, and opens the campaign.
	/// </summary>
	public void validateCampaignName()
	{
		string chosenName = campaignNameField.text;
		string newDesc = campaignDescField.text;
		Logger.Log("running validateCampaignName() in CampaignEditor; chosenName = " + chosenName + "; newDesc = " + newDesc);
		// Only empty fields fail here. Whitespace-only names pass this check.
		if (chosenName.Length > 0)
		{
			if (newDesc.Length > 0)
			{
				string newPath = Util.getCustomContentPath("Custom Campaigns/" + chosenName);
				// An existing folder with the same name blocks creation, so a campaign cannot be
				// overwritten.
				if (!Directory.Exists(newPath))
				{
					// Rejects characters that are path separators or otherwise unwanted in a
					// folder name. ".", ";" and "," are excluded too.
					if (!chosenName.Contains(":") && !chosenName.Contains(@"\") && !chosenName.Contains("|") && !chosenName.Contains("/") && !chosenName.Contains("?") && !chosenName.Contains(".") && !chosenName.Contains(";") && !chosenName.Contains(",") && !chosenName.Contains("*"))
					{
						Logger.Log("   campaign does not yet exist! creating new directory.");
						// The top-level folder is created first. Directory.CreateDirectory also
						// builds missing parents, so the subfolders do not depend on it.
						Directory.CreateDirectory(newPath);
						Directory.CreateDirectory(newPath + "/Maps");
						Directory.CreateDirectory(newPath + "/Item Images");
						Directory.CreateDirectory(newPath + "/Object Images");
						Directory.CreateDirectory(newPath + "/Skill Images");
						Directory.CreateDirectory(newPath + "/Backgrounds");
						Directory.CreateDirectory(newPath + "/Sound");
						Directory.CreateDirectory(newPath + "/Music");

						SaveXML saveXML = new SaveXML();

						// Each default is copied from the _Defaults set into the new folder,
						// giving the campaign its starting files, including an Introduction map.
						saveXML.saveCopyOfXML("_Defaults/Items", newPath, "Items.xml");
						saveXML.saveCopyOfXML("_Defaults/CampaignInfo", newPath, "CampaignInfo.xml");
						saveXML.saveCopyOfXML("_Defaults/Attacks", newPath, "Attacks.xml");
						saveXML.saveCopyOfXML("_Defaults/PortraitData", newPath, "PortraitData.xml");
						saveXML.saveCopyOfXML("_Defaults/PremadeUnits", newPath, "PremadeUnits.xml");
						saveXML.saveCopyOfXML("_Defaults/Maps/Introduction", newPath + "/Maps", "Introduction.xml");
						saveXML.saveCopyOfXML("_Defaults/CustomAssetInfo", newPath, "CustomAssetInfo.xml");
						saveXML.saveCopyOfXML("_Defaults/Backgrounds/CustomAssetInfo", newPath + "/Backgrounds", "CustomAssetInfo.xml");
						saveXML.saveCopyOfXML("_Defaults/Sound/CustomAssetInfo", newPath + "/Sound", "CustomAssetInfo.xml");
						saveXML.saveCopyOfXML("_Defaults/Music/CustomAssetInfo", newPath + "/Music", "CustomAssetInfo.xml");
						saveXML.saveCopyOfXML("_Defaults/Item Images/CustomAssetInfo", newPath + "/Item Images", "CustomAssetInfo.xml");
						saveXML.saveCopyOfXML("_Defaults/Skill Images/CustomAssetInfo", newPath + "/Skill Images", "CustomAssetInfo.xml");
						saveXML.saveCopyOfXML("_Defaults/Object Images/CustomAssetInfo", newPath + "/Object Images", "CustomAssetInfo.xml");

						// Runs after the default CampaignInfo copy so the file ends up with the
						// chosen name and description.
						saveCampaignInfo(chosenName, newDesc);

						Logger.Log("   now creating placeholder custom images...");
						// A failure in the image step (for example a resource that fails to load,
						// leaving a null sprite) is caught and logged. The campaign is still
						// created without the placeholders.
						try
						{
							string defaultItemsBGLoc = @"XML/_Defaults/Item Images/_Background";
							string defaultObjBGLoc = @"XML/_Defaults/Object Images/Placeholder";
							string defaultSkillsBGLoc = @"XML/_Defaults/Skill Images/_Background";
							// Backslashes become forward slashes so the paths joined below use one
							// separator style.
							string newBlankObj = newPath.Replace(@"\", "/");

							Sprite itemBGSprite = Resources.Load<Sprite>(defaultItemsBGLoc);
							Sprite objEGSprite = Resources.Load<Sprite>(defaultObjBGLoc);
							Sprite skillBGsprite = Resources.Load<Sprite>(defaultSkillsBGLoc);
							Texture2D itemBGTexture = itemBGSprite.texture;
							Texture2D objEGTexture = objEGSprite.texture;
							Texture2D skillBGTexture = skillBGsprite.texture;
							byte[] itemBGBytes = itemBGTexture.EncodeToPNG();
							byte[] objEGBytes = objEGTexture.EncodeToPNG();
							byte[] skillBGBytes = skillBGTexture.EncodeToPNG();

							Logger.Log("   itemBGBytes.Length = " + itemBGBytes.Length);
							Logger.Log("   objEGBytes.Length = " + objEGBytes.Length);
							Logger.Log("   skillBGBytes.Length = " + skillBGBytes.Length);
							File.WriteAllBytes(newBlankObj + "/Item Images/Blank.png", itemBGBytes);
							File.WriteAllBytes(newBlankObj + "/Object Images/Blank.png", objEGBytes);
							File.WriteAllBytes(newBlankObj + "/Skill Images/Blank.png", skillBGBytes);
						}
						catch
						{
							Logger.Log("ERROR: could not create placeholder custom images for new custom campaign!");
						}

						Logger.Log("  !!!!!!!!!!!!!!!!! now creating THUMBNAIL images...");
						try 
						{
							string defaultThumbnailLoc = @"XML/_Defaults/Thumbnail";
							string newThumbnail = newPath.Replace(@"\", "/");

							Sprite thumbnailSprite = Resources.Load<Sprite>(defaultThumbnailLoc);
							Texture2D thumbnailTexture = thumbnailSprite.texture;
							// JPG quality 100, the highest EncodeToJPG accepts.
							byte[] thumbnailBytes = thumbnailTexture.EncodeToJPG(100);

							Logger.Log("   thumbnailBytes.Length = " + thumbnailBytes.Length);
							File.WriteAllBytes(newThumbnail + "/Thumbnail.jpg", thumbnailBytes);
						}
						catch
						{
							Logger.Log("ERROR: could not create thumbnail image for new custom campaign!");
						}
						// getCampaigns runs first so the campaign library handed to Util includes
						// the new folder before openCampaign looks up its description.
						getCampaigns();
						selectedCampaign = chosenName;
						openCampaign();
						justCreatedNewCampaign = true;
						showEditorGuide();
					}
					else
					{
						newCampaignErrorText.text = "Error: your campaign name contains a forbidden character! Please fix to continue.";
						playSound("menuError");
					}
				}
				else
				{
					newCampaignErrorText.text = "Error: this campaign already exists! Please choose a different name.";
					playSound("menuError");
				}
			}
			else
			{
				newCampaignErrorText.text = "Please enter a description for your campaign.";
				playSound("menuError");
			}
		}
		else
		{
			newCampaignErrorText.text = "Please enter a name for your campaign.";
			playSound("menuError");
		}
	}

	/// <summary>
	/// Writes CampaignInfo.xml into the named campaign's folder with Name, Description and
	/// FirstScene nodes, each value in a "txt" attribute. FirstScene defaults to Introduction.
	/// </summary>
	public void saveCampaignInfo(string newName, string newDesc, string firstScene = "Introduction")
	{
		Logger.Log("running saveCampaignInfo(); newName = " + newName + ", newDesc = " + newDesc);

		SaveXML saveXML = new SaveXML();
		nodeData parent = new nodeData();
		parent.set("CampaignInfo", "");
		List<nodeData> children = new List<nodeData>();
		nodeData name = new nodeData();
		name.set("Name", "");
		// A null name, description or first scene is written as an empty attribute.
		name.attributes.Add("txt", newName ?? "");
		nodeData desc = new nodeData();
		desc.set("Description", "");
		desc.attributes.Add("txt", newDesc ?? "");
		nodeData firstSceneNode = new nodeData();
		firstSceneNode.set("FirstScene", "");
		firstSceneNode.attributes.Add("txt", firstScene ?? "");
		children.Add(name);
		children.Add(desc);
		children.Add(firstSceneNode);
		// The result is only logged. Callers carry on either way.
		bool savedSuccessfully = saveXML.saveNewXML(Util.getCustomContentPath("Custom Campaigns/" + newName) + "/", "CampaignInfo.xml", parent, children);
		Logger.Log("   savedSuccessfully = " + savedSuccessfully);
	}

	/// <summary>
	/// Fills the rename fields from the selected campaign. The window itself opens only when a
	/// campaign is open, but the fields are filled and focused either way.
	/// </summary>
	public void clickedRenameCampaign()
	{
		Logger.Log("running clickedRenameCampaign(); selectedCampaign = " + selectedCampaign + ", currCampaignDesc = " + currCampaignDesc);
		if (currCampaignName != "")
		{
			showRenameCampaignWindow();
		}
		// The field starts with the folder name, so leaving it unchanged is taken as "same name"
		// by validateRenaming.
		renameCampaignField.text = selectedCampaign;
		renameDescField.text = currCampaignDesc;
		renameCampaignField.ActivateInputField();
	}

	private void showRenameCampaignWindow()
	{
		resetCanvasGroups();
		renameCampaignCG.alpha = 1;
		renameCampaignCG.blocksRaycasts = true;
		renameCampaignCG.interactable = true;
		renameCampaignErrorText.text = "";
	}

	private void hideRenameCampaignWindow()
	{
		renameCampaignCG.alpha = 0;
		renameCampaignCG.blocksRaycasts = false;
		renameCampaignCG.interactable = false;
	}

	/// <summary>
	/// Applies the rename window. A new name moves the folder and rewrites CampaignInfo. A changed
	/// description alone rewrites CampaignInfo. No change just closes. Empty fields, a taken name
	/// or a forbidden character show an error and keep the window open.
	/// </summary>
	public void validateRenaming()
	{
		string chosenName = renameCampaignField.text;
		string newDesc = renameDescField.text;
		Logger.Log("running validateRenaming() in CampaignEditor; chosenName = " + chosenName + "; newDesc = " + newDesc);
		if (chosenName.Length > 0)
		{
			if (newDesc.Length > 0)
			{
				// The name check decides between moving the folder and only saving the
				// description.
				if (chosenName != selectedCampaign)
				{
					string oldPath = Util.getCustomContentPath("Custom Campaigns/" + selectedCampaign);
					string newPath = Util.getCustomContentPath("Custom Campaigns/" + chosenName);
					if (!Directory.Exists(newPath))
					{
						if (!chosenName.Contains(":") && !chosenName.Contains(@"\") && !chosenName.Contains("|") && !chosenName.Contains("/") && !chosenName.Contains("?") && !chosenName.Contains(".") && !chosenName.Contains(";") && !chosenName.Contains(",") && !chosenName.Contains("*"))
						{
							Logger.Log("   campaign does not yet exist! moving directory.");
							// The folder is moved first, so saveCampaignInfo writes into the
							// folder under its new name.
							Directory.Move(oldPath, newPath);
							saveCampaignInfo(chosenName, newDesc);
							getCampaigns();
							selectedCampaign = chosenName;
							currCampaignDesc = newDesc;
							openCampaign();
							hideRenameCampaignWindow();
						}
						else
						{
							renameCampaignErrorText.text = "Error: your campaign name contains a forbidden character! Please fix to continue.";
							playSound("menuError");
						}
					}
					else
					{
						renameCampaignErrorText.text = "Error: this campaign already exists! Please choose a different name.";
						playSound("menuError");
					}
				}
				else if (newDesc != currCampaignDesc)
				{
					// Same name, new description: CampaignInfo is rewritten in place and the
					// campaign is reloaded.
					saveCampaignInfo(chosenName, newDesc);
					getCampaigns();
					selectedCampaign = chosenName;
					currCampaignDesc = newDesc;
					openCampaign();
					hideRenameCampaignWindow();
				}
				else 
				{
					hideRenameCampaignWindow(); // don't find a need to issue an error if the user is renaming to the exact name the campaign already has.
				}
			}
			else
			{
				renameCampaignErrorText.text = "Please enter a description for your campaign.";
				playSound("menuError");
			}
		}
		else
		{
			renameCampaignErrorText.text = "Please enter a name for your campaign.";
			playSound("menuError");
		}
		Logger.Log("   selectedCampaign = " + selectedCampaign + ", currCampaignDesc = " + currCampaignDesc);
	}

	/// <summary>
	/// Refreshes the folder list every time the window opens, so folders added outside the editor
	/// appear.
	/// </summary>
	public void showOpenCampaignWindow()
	{
		playSound("menuClick");
		resetCanvasGroups();
		openCampaignWindowCG.alpha = 1;
		openCampaignWindowCG.blocksRaycasts = true;
		openCampaignWindowCG.interactable = true;
		getCampaigns();
		showCampaigns();
	}

	/// <summary>
	/// Lists the folders under Custom Campaigns, loads each folder's CampaignInfo, tags it with the
	/// folder name, passes all of them to Util, and sets the open-window page range.
	/// </summary>
	private void getCampaigns()
	{
		Logger.Log("   finding subdirectories in Custom Campaigns!");
		string[] campaignPathNames = Directory.GetDirectories(Util.getCustomContentPath("Custom Campaigns/"));
		campaignNames = new List<string>();
		foreach (string campaignPath in campaignPathNames)
		{
			// The name is the path with the Custom Campaigns prefix removed.
			campaignNames.Add(campaignPath.Replace(Util.getCustomContentPath("Custom Campaigns/"), ""));
		}
		List<CampaignInfo> campaignInfos = new List<CampaignInfo>();
		for (int i = 0; i < campaignNames.Count; i++) 
		{
			xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(campaignNames[i], "CampaignInfo", ""));
			// The folder name becomes the campaignID, whatever Name the XML holds.
			xmlLoader.parsedCampaignInfo.campaignID = campaignNames[i];
			campaignInfos.Add(xmlLoader.parsedCampaignInfo);
		}
		Util.buildCampaignLibrary(campaignInfos);
		// Example: 16 campaigns give (16 - 1) / 15 = 1, so pages 0-1. An empty folder gives 0-0.
		int campaignsTotalPages = Mathf.FloorToInt((campaignNames.Count - 1) / campaignsPerPage);
		openCampaignPagePicker.passData(campaignPage, "0-" + campaignsTotalPages, 1, "Next", "Prev.");
	}

	/// <summary>
	/// Fills the fifteen campaign buttons for campaignPage and deactivates the buttons past the end
	/// of the list.
	/// </summary>
	private void showCampaigns()
	{
		Logger.Log("   showing campaign names, page " + campaignPage);
		int campaignsStart = campaignPage * campaignsPerPage;
		for (int i = 0; i < campaignsPerPage; i++)
		{
			int campNum = campaignsStart + i;
			if (campNum < campaignNames.Count)
			{
				campaignButtons[i].gameObject.SetActive(true);
				campaignButtonTexts[i].text = campaignNames[campNum];
			}
			else
			{
				// Deactivated buttons cannot be clicked, so selectCampaign only gets slots that
				// show a name.
				campaignButtons[i].gameObject.SetActive(false);
			}
		}
	}

	public void incrementCampaignsWindowPage()
	{
		campaignPage = openCampaignPagePicker.getValue();
		showCampaigns();
	}

	/// <summary>
	/// Only records the choice and shows it. confirmCampaign does the opening.
	/// </summary>
	public void selectCampaign(int clickedButtonNum)
	{
		int btnNum = (campaignPage * campaignsPerPage) + clickedButtonNum;
		if (btnNum < campaignNames.Count)
		{
			selectedCampaign = campaignNames[btnNum];
			openCampaignSelectedText.text = "Selected: " + selectedCampaign;
			playSound("menuClick");
		}
	}

	/// <summary>
	/// Does nothing until a campaign has been selected.
	/// </summary>
	public void confirmCampaign()
	{
		if (selectedCampaign != null && selectedCampaign != "")
		{
			openCampaign();
			playSound("menuSelect");
		}
	}

	/// <summary>
	/// Copies the selected campaign's description from Util's campaign library. When no info is
	/// found the previous description is kept.
	/// </summary>
	private void updateCampaignDesc()
	{
		Logger.Log("running updateCampaignDesc() in CampaignEditor");
		CampaignInfo campaignInfo = Util.getCampaignInfo(selectedCampaign);
		if (campaignInfo != null) {
			currCampaignDesc = campaignInfo.description;
			Logger.Log("   new currCampaignDesc = " + currCampaignDesc);
		}
		else 
		{
			Logger.Log("cannot update description; CampaignInfo for " + selectedCampaign + " is null");
		}
	}

	/// <summary>
	/// Loads the campaign named by selectedCampaign into every library and redraws the grids. The
	/// page counters reset to 0 because the new lists may be shorter than the old pages.
	/// </summary>
	private void openCampaign()
	{
		Logger.Log("running openCampaign() in CampaignEditor; selectedCampaign = " + selectedCampaign);
		changeCursor("Hourglass");
		currCampaignName = selectedCampaign;
		// Must come before the build calls, because each of them builds its paths from
		// Util.currCampaign.
		Util.setCampaign(currCampaignName);
		campaignDisplayText.text = "Current campaign: " + currCampaignName;
		updateCampaignDesc();

		uploadingText.text = "";

		renameDescField.text = currCampaignDesc;
		resetCanvasGroups();
		// Skills and units load after items and materials. Campaign scenes load after the data
		// libraries.
		buildItemLibrary();
		buildMaterialsLibrary();
		buildSkillLibrary();
		buildClassesLibrary();
		buildSpeciesLibrary();
		buildUnitLibrary();
		buildAIProfilesLibrary();
		buildPortraitDataLibrary();
		buildPalettesLibrary();
		buildMapsList();
		buildPersistentDataLibrary();
		buildAssetNamesLibrary();
		// Resetting pages before the redraw keeps slot indexes inside the new lists.
		skillsPage = 0;
		itemsPage = 0;
		charactersPage = 0;
		mapsPage = 0;
		updateCharacterAndMapsText();
		
		// Scenes were loaded in folder order with Introduction first, and the button label is
		// reset to match index 0.
		currSortMode = 0;
		sortButton.GetComponent<ButtonGenericScript>().updateData("Change Sort", "Current sort mode: " + sortModes[currSortMode]);

		changeCursor("Default");
	}

	private void buildClassesLibrary()
	{
		xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "Classes", "") + "|XML/Classes"); // always load the vanilla classes first, so add additional classes from XML if they exist
		Util.convertDictionariesToSpecies(xmlLoader.parsedDataDictionary);
	}

	private void buildSpeciesLibrary()
	{
		Logger.Log("running buildSpeciesLibrary() in CampaignEditor!");
		xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "Species", "") + "|XML/Species");
		Util.convertDictionariesToSpecies(xmlLoader.parsedDataDictionary);
	}

	private void buildAIProfilesLibrary()
	{
		Logger.Log("running buildAIProfilesLibrary()");
		xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "AIProfiles", "") + "|XML/AIProfiles");
		Util.convertDictionariesToAIProfiles(xmlLoader.parsedDataDictionary);
	}

	/// <summary>
	/// Campaign and built-in portrait data are combined and stored through Util.
	/// </summary>
	private void buildPortraitDataLibrary()
	{
		xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "PortraitData", "") + "|XML/PortraitData");
		Util.setPortraitData(xmlLoader.parsedPortraitElements);
	}

	private void buildPalettesLibrary()
	{
		xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "Palettes", "") + "|XML/Palettes");
		PaletteHandler.createPortraitPalettes(xmlLoader.parsedDataDictionary);
	}

	/// <summary>
	/// Hides every modal window and resets the open-window page to 0. It then grays out or restores
	/// the campaign-specific buttons depending on whether a campaign is open. Most window-opening
	/// methods call it first so only one window shows.
	/// </summary>
	private void resetCanvasGroups()
	{
		// The page resets because showOpenCampaignWindow always starts from the first page.
		campaignPage = 0;
		hideTestCampaignWindow();
		openCampaignWindowCG.alpha = 0;
		openCampaignWindowCG.blocksRaycasts = false;
		openCampaignWindowCG.interactable = false;
		newCampaignWindowCG.alpha = 0;
		newCampaignWindowCG.blocksRaycasts = false;
		newCampaignWindowCG.interactable = false;
		hideRenameCampaignWindow();

		// The sort button is tinted directly through its Image instead of through grayOut.
		if (currCampaignName == "")
		{
			testCampaignButton.grayOut(true);
			uploadCampaignButton.grayOut(true);
			newSkillButton.grayOut(true);
			newItemButton.grayOut(true);
			newMapButton.grayOut(true);
			newSceneButton.grayOut(true);
			newCharacterButton.grayOut(true);
			editPersistentDialogueButton.grayOut(true);
			sortButton.GetComponent<Image>().color = Util.grayedOut;
		}
		else
		{
			testCampaignButton.grayOut(false);
			uploadCampaignButton.grayOut(false);
			newSkillButton.grayOut(false);
			newItemButton.grayOut(false);
			newMapButton.grayOut(false);
			newSceneButton.grayOut(false);
			newCharacterButton.grayOut(false);
			editPersistentDialogueButton.grayOut(false);
			sortButton.GetComponent<Image>().color = Util.whiteBase;
		}
	}

	/// <summary>
	/// Sound is skipped when no SoundManager player exists, so the editor also runs without one.
	/// </summary>
	public void playSound(string sfxName)
	{
		if (SoundManager.player != null)
		{
			SoundManager.player.playSound(sfxName);
		}
	}

	public void playMusic(string trackName)
	{
		if (SoundManager.player != null)
		{
			SoundManager.player.playMusic(trackName);
		}
	}

	// ~~~IO commands~~~

	// potentially useful keyboard shortcuts:

	public void cancelButton()
	{
		// Cancel only advances the editor guide, and only while it is open.
		Logger.Log("running cancelButton() in CampaignEditor");
		if (editorGuide.isOpen) // will be inactive by default; set to active in showEditorGuide()
		{
			editorGuide.clicked();
		}
	}

	/// <summary>
	/// Each shortcut acts on release after its press was seen, using a flag per key. Cancel
	/// advances the guide. L saves the log, but only while no input field has focus, so typing an
	/// "L" does not trigger it. Tab moves focus to the next input field.
	/// </summary>
	void Update()
	{
		// Recording the press first means a release with no matching press, for example one
		// carried over from the previous scene, is ignored.
		if (Input.GetButton("Cancel") && !cancelButtonPressed)
		{
			cancelButtonPressed = true;
		}
		if (Input.GetButtonUp("Cancel") && cancelButtonPressed)
		{
			cancelButtonPressed = false;
			cancelButton();
		}

		// Skipped while typing. An L released during typing leaves lPressed unchanged.
		if (!isAnInputFieldFocused()) {
			if (Input.GetButton("L") && !lPressed) {
				Logger.Log("   Log press detected!");
				lPressed = true;
			}
			if (Input.GetButtonUp("L") && lPressed)
			{
				Logger.Log("   Log release detected!");
				lPressed = false;
				Logger.saveLog();
			}
		}

		// Tab uses GetKeyDown and GetKeyUp, so one press moves focus exactly once.
		if (Input.GetKeyDown(KeyCode.Tab))
		{
			tabPressed = true;
		}
		if (Input.GetKeyUp(KeyCode.Tab) && tabPressed)
		{
			focusOnNextInputField();
			tabPressed = false;
		}
	}
}
