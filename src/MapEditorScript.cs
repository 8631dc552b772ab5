/*
 * Holds the map editor's shared state: links to the loader and generators, cursor textures, the
 * map's settings, tile, unit and light data, UI window references, input flags and camera tuning
 * values. Start sets up the editor in a fixed order. It registers the component with the invisible
 * quad, derives the camera offsets, stops any looping sound and hides the editor windows. It then
 * fills the map-generation pickers and fields with defaults, builds the button, field and library
 * lists, and resets the ID counters. Finally it opens a new map, loads the map named in
 * Util.sceneSetting, or does neither. changeCursor maps a name string to one of the cursor
 * textures.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using System.Collections.Generic;
using System.Xml.Serialization;

public partial class MapEditorScript : MonoBehaviour
{
	public LoadXML loadXML;
	public CharGen charGenerator;
	public BattleGen battleGenerator;
	/// <summary>
	/// Set in Start from this GameObject's own MapEditorScript component and handed to the
	/// invisible quad's InvisiQuadScript, so the quad can call back into this editor.
	/// </summary>
	MapEditorScript thisScript;
	PGP.ProcGenPlus procGen;

	//vv CURSORS vv
	public Texture2D cursorDefault;
	public Texture2D cursorSword;
	public Texture2D cursorHourglass;
	public Texture2D cursorGrab;
	public Texture2D cursorGrab2;
	/// <summary>
	/// Passed as the mode argument to every Cursor.SetCursor call in changeCursor.
	/// </summary>
	public CursorMode cursorMode;
	//^^ CURSORS ^^

	//vv MAP DATA vv
	public Light directionalLight;
	Color lightingTint;
	public WeatherScript weatherScript;
	bool mapIsLoaded;
	bool unsavedChanges;
	bool ignoreUnsavedChanges;
	bool inDialogueEditor;

	//map settings
	string selectedMap;
	string mapName;
	string mapType;
	int mapWidth;
	int mapHeight;
	bool isMultiplayer;
	string music;
	int winAura;
	int winMorale;
	int lossMorale;
	string nextScene;
	string saveable;
	string procGenMap;
	List<string> conditions;
	List<string> objectives;

	string mode;
	bool draggingMouse;
	int lastDraggedOver;

	//tileset data
	List<string> baseHazardTiles = new List<string>() { "chasm", "lava", "water" };
	List<string> hazardTilesets = new List<string>() { "Chasm", "Lava", "Water" };
	string paintSet;
	string paintID;
	string swatchName;
	LightInfo paintLightInfo;

	public ArmiesEditorScript armiesEditorScript;
	List<ArmyInfo> armyInfo;
	string paintFacing;
	string lastCharFacing;
	int paintArmy;

	//tile editing properties
	int editID;
	int editSpacePos;
	string baseSet;

	List<int> flaggedForBakeCheck;
	List<int> flaggedForFillCliffCheck = new List<int>();
	Dictionary<string, int> tilesetCount;
	/// <summary>
	/// SerializeField lets Unity serialise and show this private list in the Inspector; tileObjects
	/// below gets the same treatment.
	/// </summary>
	[SerializeField] List<BattleSpace> terrain;
	List<List<LoadedCharacter>> units;
	Dictionary<int, ExtraUnitData> unitExtraData; //deals with army, inventory, etc, indexed by id
	List<LightInfo> lightData = new List<LightInfo>();
	List<GameObject> lights = new List<GameObject>();
	List<GameObject> particleFountains = new List<GameObject>();

	Color whiteBase;
	Color reddedOut;
	//^^ MAP DATA ^^

	//vv EDITOR UI DATA vv
	public TextMeshProUGUI mainText;
	public TextMeshProUGUI campaignText;
	
	//save and exit window
	public CanvasGroup saveAndExitWindowCG;
	public Button saveAndExitBtn;
	public Button exitWithoutSavingBtn;

	//save and test window
	public CanvasGroup saveAndTestWindowCG;
	public Button saveAndTestBtn;
	public Button testWithoutSavingBtn;

	//save and new scene window
	public CanvasGroup saveAndNewSceneWindowCG;
	public Button saveAndNewBtn;
	public Button newWithoutSavingBtn;
	public TextMeshProUGUI saveAndNewSceneWindowText;
	string saveAndNewSceneMode;

	//next map prompt
	public CanvasGroup nextScenePromptWindowCG;
	public Button cancelExitBtn;
	public Button proceedWithNoNextSceneBtn;

	//no "place" commands prompt
	public CanvasGroup placeCharsPromptWindowCG;
	public Button cancelExitToPlaceCharsBtn;
	public Button proceedWithoutCharsBtn;

	public TestCampaignScript testCampaignScript;

	public CanvasGroup dialogueEditorCG;
	public DialogueScriptEditorScript dialogueEditorScript;

	//tooltips
	public Canvas tooltipsCanvas;
	List<GameObject> tooltips = new List<GameObject>();
	bool typingWindowOpen;

	//new map window
	public CanvasGroup newMapWindowCG;
	public TMP_InputField mapNameField;
	public TMP_InputField mapWidthField;
	public TMP_InputField mapHeightField;

	//proc-gen window
	public CanvasGroup generateMapWindowCG;
	public NumberPickerScript genHazardFreqPicker;
	public NumberPickerScript genHazardAreaPicker;
	public NumberPickerScript genMaxHeightPicker;
	public NumberPickerScript genSmoothingPicker;
	public TextPickerScript genLogicPicker;
	/// <summary>
	/// Choices for genLogicPicker; Start selects "Open" as the initial entry.
	/// </summary>
	List<string> genLogicTypes = new List<string>() { "Open", "Dungeon" };

	public TMP_InputField genObjs1NumField;
	public TMP_InputField genObjs1TypesField;
	public TMP_InputField genObjs1ItemChanceField;
	public TMP_InputField genObjs1ItemCommonalityField;
	public TMP_InputField genObjs2NumField;
	public TMP_InputField genObjs2TypesField;
	public TMP_InputField genObjs2ItemChanceField;
	public TMP_InputField genObjs2ItemCommonalityField;
	public TMP_InputField genObjs3NumField;
	public TMP_InputField genObjs3TypesField;
	public TMP_InputField genObjs3ItemChanceField;
	public TMP_InputField genObjs3ItemCommonalityField;

	public NumberPickerScript deploySpawnsPicker;
	public NumberPickerScript deployArmyPicker;

	public NumberPickerScript generateArmyPicker;
	public TMP_InputField genGroup1NumField;
	public TMP_InputField genGroup1LvlField;
	public TMP_InputField genGroup1ClassesField;
	public TMP_InputField genGroup1NameField;
	public TMP_InputField genGroup1SpeciesField;
	public TMP_InputField genGroup2NumField;
	public TMP_InputField genGroup2LvlField;
	public TMP_InputField genGroup2ClassesField;
	public TMP_InputField genGroup2NameField;
	public TMP_InputField genGroup2SpeciesField;
	public TMP_InputField genGroup3NumField;
	public TMP_InputField genGroup3LvlField;
	public TMP_InputField genGroup3ClassesField;
	public TMP_InputField genGroup3NameField;
	public TMP_InputField genGroup3SpeciesField;

	List<ProcGenObjGroup> objectsToGenerate = new List<ProcGenObjGroup>(); //only needed temporarily to pass data to procGenWindow
	List<ProcGenArmyGroup> armiesToGenerate = new List<ProcGenArmyGroup>(); //only needed temporarily to pass data to procGenWindow

	public CheckBoxScript genGrassCheckBox;
	public CheckBoxScript genDirtCheckBox;
	public CheckBoxScript genSandCheckBox;
	public CheckBoxScript genSnowCheckBox;
	public CheckBoxScript genCaveCheckBox;
	public CheckBoxScript genWaterCheckBox;
	public CheckBoxScript genLavaCheckBox;
	public CheckBoxScript genChasmCheckBox;

	//edit map properties window
	public CanvasGroup mapSettingsWindowCG;
	public TMP_InputField mapSettingsNameField;
	public TMP_InputField mapSettingsMusicField;
	public TMP_InputField mapSettingsWinAuraField;
	public TMP_InputField mapSettingsWinMoraleField;
	public TMP_InputField mapSettingsLossMoraleField;
	public TMP_InputField mapSettingsNextSceneField;
	List<string> allSceneNames;
	public PredictiveTextResultsScript predictiveNextScene;
	public CheckBoxScript mapSettingsSaveableCheckBox;
	public CheckBoxScript mapSettingsProcGenCheckBox;
	public CheckBoxScript mapSettingsMultiplayerCheckBox;
	public TMP_InputField mapSettingsObjectives1Field;
	public TMP_InputField mapSettingsObjectives2Field;
	public TMP_InputField mapSettingsObjectives3Field;
	public TMP_InputField mapSettingsObjectives4Field;

	public CanvasGroup mapConditionsWindowCG;
	public TMP_InputField mapConditions1Field;
	public TMP_InputField mapConditions2Field;
	public TMP_InputField mapConditions3Field;
	public TMP_InputField mapConditions4Field;
	public TMP_InputField mapConditions5Field;
	public TMP_InputField mapConditions6Field;
	public TMP_InputField mapConditions7Field;
	public TMP_InputField mapConditions8Field;
	public TMP_InputField mapConditions9Field;
	public TMP_InputField mapConditions10Field;

	public PredictiveTextResultsScript predictiveMusicTrack;
	public AudioBrowserScript audioBrowserScript;

	public PredictiveTextResultsScript predictiveCharClass;
	List<string> charClassTypes;
	List<Dictionary<string, string>> charClassGuides;

	public PredictiveTextResultsScript predictiveConditions1;
	public PredictiveTextResultsScript predictiveConditions2;
	public PredictiveTextResultsScript predictiveConditions3;
	public PredictiveTextResultsScript predictiveConditions4;
	public PredictiveTextResultsScript predictiveConditions5;
	public PredictiveTextResultsScript predictiveConditions6;
	public PredictiveTextResultsScript predictiveConditions7;
	public PredictiveTextResultsScript predictiveConditions8;
	public PredictiveTextResultsScript predictiveConditions9;
	public PredictiveTextResultsScript predictiveConditions10;
	List<string> conditionTypes = new List<string>();
	List<Dictionary<string, string>> conditionGuides = new List<Dictionary<string, string>>();
	public TextMeshProUGUI conditionsDescText;

	public LoadSceneWindowScript loadSceneWindowScript;

	//paint palette
	public CanvasGroup paintPaletteWindowCG;
	public Image paintSwatch;

	//new unit window
	public CanvasGroup newUnitWindowCG;
	public NumberPickerScript armyPicker;
	public TextMeshProUGUI newUnitFacingText;
	public ButtonGenericScript unitBtn1;
	public ButtonGenericScript unitBtn2;
	public ButtonGenericScript unitBtn3;
	public ButtonGenericScript unitBtn4;
	public ButtonGenericScript unitBtn5;
	public ButtonGenericScript unitBtn6;
	public ButtonGenericScript unitBtn7;
	public ButtonGenericScript unitBtn8;
	public ButtonGenericScript unitBtn9;
	public ButtonGenericScript unitBtn10;
	public ButtonGenericScript unitBtn11;
	public ButtonGenericScript unitBtn12;
	public ButtonGenericScript unitBtn13;
	public ButtonGenericScript unitBtn14;
	public ButtonGenericScript unitBtn15;
	public ButtonGenericScript unitBtn16;
	public ButtonGenericScript unitBtn17;
	public ButtonGenericScript unitBtn18;
	public ButtonGenericScript unitBtn19;
	public ButtonGenericScript unitBtn20;
	public ButtonGenericScript unitBtn21;
	public ButtonGenericScript unitBtn22;
	public ButtonGenericScript unitBtn23;
	public ButtonGenericScript unitBtn24;
	public ButtonGenericScript unitBtn25;
	public ButtonGenericScript unitBtn26;
	public ButtonGenericScript unitBtn27;
	public ButtonGenericScript unitBtn28;
	public ButtonGenericScript unitBtn29;
	public ButtonGenericScript unitBtn30;
	public ButtonGenericScript unitBtn31;
	/// <summary>
	/// Holds the unit buttons so they can be handled by index; Start calls populateUnitButtonList
	/// before anything else uses the list.
	/// </summary>
	List<ButtonGenericScript> unitButtons = new List<ButtonGenericScript>();
	int newUnitPage;
	int newUnitTotalPages;
	/// <summary>
	/// Set to 31, the same as the number of unitBtn fields declared above, so one page fills every
	/// button.
	/// </summary>
	int newUnitsPerPage = 31;
	public NumberPickerScript unitPagePicker;

	//generated unit window
	public CanvasGroup generateUnitWindowCG;
	public TMP_InputField generatedUnitClassField;
	public TMP_InputField generatedUnitNameField;
	public TMP_InputField generatedUnitFactionField;
	public TMP_InputField generatedUnitLevelRangeField;
	public TMP_InputField generatedUnitGenderField;
	public TMP_InputField generatedUnitSpeciesField;
	public TMP_InputField generatedUnitSalaryField;
	public TMP_InputField generatedUnitSalaryVarianceField;
	public CheckBoxScript generatedUnitGenerateInvBox;
	public CheckBoxScript generatedUnitIsUniqueCheckBox;

	//new object window
	public CanvasGroup newObjWindowCG;
	public TMP_InputField objSearchField;
	public Image objSwatch;
	int lastObjSearchLength;

	public ButtonGenericScript objBtn1;
	public ButtonGenericScript objBtn2;
	public ButtonGenericScript objBtn3;
	public ButtonGenericScript objBtn4;
	public ButtonGenericScript objBtn5;
	public ButtonGenericScript objBtn6;
	public ButtonGenericScript objBtn7;
	public ButtonGenericScript objBtn8;
	public ButtonGenericScript objBtn9;
	public ButtonGenericScript objBtn10;
	public ButtonGenericScript objBtn11;
	public ButtonGenericScript objBtn12;
	public ButtonGenericScript objBtn13;
	public ButtonGenericScript objBtn14;
	public ButtonGenericScript objBtn15;
	public ButtonGenericScript objBtn16;
	public ButtonGenericScript objBtn17;
	public ButtonGenericScript objBtn18;
	public ButtonGenericScript objBtn19;
	public ButtonGenericScript objBtn20;
	public ButtonGenericScript objBtn21;
	public ButtonGenericScript objBtn22;
	public ButtonGenericScript objBtn23;
	public ButtonGenericScript objBtn24;
	public ButtonGenericScript objBtn25;
	public ButtonGenericScript objBtn26;
	public ButtonGenericScript objBtn27;
	public ButtonGenericScript objBtn28;
	public ButtonGenericScript objBtn29;
	public ButtonGenericScript objBtn30;
	public ButtonGenericScript objBtn31;
	List<ButtonGenericScript> objButtons = new List<ButtonGenericScript>();
	int newObjPage;
	int newObjTotalPages;
	/// <summary>
	/// Also 31, matching the objBtn1 to objBtn31 fields, so one page of object results fills every
	/// button.
	/// </summary>
	int newObjsPerPage = 31;
	public NumberPickerScript objPagePicker;

	//unit properties window
	public CanvasGroup unitPropertiesWindowCG;
	public CanvasGroup unitChooserCG;
	public TMP_InputField unitSpawnTurnPropertyField;
	public NumberPickerScript unitArmyPropertyPicker;
	public TMP_InputField unitXPropertyField;
	public TMP_InputField unitYPropertyField;
	public TMP_InputField unitTagsPropertyField;
	public TMP_InputField unitTriggersPropertyField;
	public TMP_InputField unitInvPropertyField;
	public TextMeshProUGUI unitNameText;
	public TextMeshProUGUI unitFacingText;
	public NumberPickerScript unitPicker;

	//light properties window
	public CanvasGroup lightPropertiesWindowCG;
	public TMP_InputField lightTypePropertyField;
	public TMP_InputField lightSizePropertyField;
	public TMP_InputField lightIntensityPropertyField;
	public TMP_InputField lightXPropertyField;
	public TMP_InputField lightYPropertyField;
	public TMP_InputField lightRPropertyField;
	public TMP_InputField lightGPropertyField;
	public TMP_InputField lightBPropertyField;
	public Image lightColorSwatch;
	public TextPickerScript lightAnimPicker;
	/// <summary>
	/// Three animation options offered by lightAnimPicker in the light properties window.
	/// </summary>
	List<string> lightAnimChoices = new List<string>() { "Static", "Flicker", "Pulse" };

	//items window
	public CanvasGroup itemsBoxWindowCG;
	List<Item> nonGeneratedItems = new List<Item>();
	public ItemMenuScript itemsMenuUnit;

	//delete menu
	public CanvasGroup newDelRowColSubMenu;

	List<TMP_InputField> newMapFields;
	List<TMP_InputField> editSettingsFields;
	List<TMP_InputField> editConditionsFields;
	List<TMP_InputField> generateUnitFields;
	List<TMP_InputField> unitPropertyFields;
	List<TMP_InputField> lightPropertyFields;
	/// <summary>
	/// Built by populateInputFieldLists as six groups in a fixed order: new map, map settings,
	/// conditions, generated unit, unit properties, light properties. Code that indexes into it
	/// depends on that order.
	/// </summary>
	List<List<TMP_InputField>> fieldSets;

	public Camera mainCameraProperties;
	bool zoomingCam;
	int zoomOutLevel;
	int maxZoomOut;
	float zoomIncrement;
	float targetFOV;
	float defaultFOV;
	float zoomSpeed;

	GameObject selector;
	float selectorHeight;
	int lastSelectorPos;
	public TerrainInspectorScript terrainInspector;
	public GameObject invisiQuad;

	[SerializeField] List<GameObject> tileObjects;
	List<CliffFill> cliffFillObjects = new List<CliffFill>();
	List<GameObject> unitObjects = new List<GameObject>();

	List<MapEditorUndoInfo> undoStack;

	List<Dictionary<string, string>> characterLibrary;
	List<Dictionary<string, string>> objectLibrary;
	List<string> currentObjIDList;
	List<Dialogue> loadedDialogue;
	List<Script> loadedScripts;
	List<string> scriptNames;

	bool shiftPressed;
	bool altPressed;
	bool plusPressed;
	bool minusPressed;
	bool tabPressed;

	bool nextCharButtonPressed;
	bool endTurnButtonPressed;
	bool newMapPressed;
	bool savePressed;
	bool loadPressed;
	bool paintPressed;
	bool fillPressed;
	bool gButtonPressed;
	bool lPressed;
	bool cancelButtonPressed;
	bool undoButtonPressed;
	bool plusButtonPressed;
	bool minusButtonPressed;
	bool rotateButtonPressed;
	bool inventoryButtonPressed;
	bool charScreenButtonPressed;

	bool btn1Pressed;
	bool btn2Pressed;
	bool btn3Pressed;
	bool btn4Pressed;
	bool btn5Pressed;
	bool btn6Pressed;
	bool btn7Pressed;
	bool btn8Pressed;
	bool btn9Pressed;
	bool btn10Pressed;

	float horizCameraInput;
	float vertCameraInput;

	public GameObject mainCamera;
	public GameObject camRotationPoint;
	public GameObject camForwardPointer;

	bool cameraLocked;

	public Vector3 mainCameraEulers;
	float startingXRot;
	float startingYRot;
	float startingZRot;
	float rotationPanCoeff;
	float rotationPanMag;

	/// <summary>
	/// spaceOffset and heightOffset below are derived from spaceSize and elevHeightUnit in Start.
	/// Changing either constant here also moves the camera offsets.
	/// </summary>
	float spaceSize = 2f; //landscape size
	float elevHeightUnit = 0.5f; //landscape height increment
	float spaceOffset; //tilted and ortho camera position offset
	float heightOffset; //topdown camera position offset

	string cameraPos;

	bool panningCam;
	bool dragPanning;
	Vector2 startPanPoint;
	float panToX;
	float panToY;
	float panToZ;
	float cameraPanSpeed;
	bool tryingToScreenEdgePan;
	bool canScreenEdgePan;
	float screenEdgeTimer;
	float screenEdgePanDelay;

	bool tiltingCam;
	bool rotatingCam;
	bool rotatingClockwise;
	bool refacedUnits;
	int rotatedTo;
	float tiltCamAroundX;
	float tiltCamAroundY;
	float tiltSpeed;
	float moveCamTowardY;
	float moveCamTowardZ;
	float cameraMoveSpeed;

	float topdownYTarget;
	float orthoYTarget;
	float actionYTarget;
	
	float topdownZTarget;
	float orthoZTarget;
	float actionZTarget;

	float topdownXRotTarget;
	float orthoXRotTarget;
	float actionYRotTarget;

	//^^ EDITOR UI DATA ^^

	// Use this for initialization
	void Start()
	{
		// GetComponent on this GameObject returns this same component. The reference is passed to
		// the quad with a null first argument.
		thisScript = gameObject.GetComponent<MapEditorScript>();
		invisiQuad.GetComponent<InvisiQuadScript>().passData(null, thisScript);

		// Each offset is half of its unit: with spaceSize 2 and elevHeightUnit 0.5, spaceOffset
		// becomes 1 and heightOffset becomes 0.25.
		spaceOffset = 0.5f * spaceSize;
		heightOffset = 0.5f * elevHeightUnit;

		// The null check skips the stop call when no SoundManager player exists, for example if
		// the editor scene is started without one.
		if (SoundManager.player != null)
		{
			SoundManager.player.stopLoop("", false);
		}


		// Hides the eleven windows listed in hideWindows before any of them is opened below. A
		// window that hideWindows does not list keeps whatever visibility it had.
		hideWindows();
		
		terrainInspector.hide();

		// This prompt stays on screen if Util.sceneSetting is null or empty, because no map is
		// opened in that case.
		mainText.text = "Click the New Map, Generate Map, or Load Map button to begin.";
		campaignText.text = Util.currCampaign;
		
		// Each prompt button gets its label through passData, with null as the second argument.
		cancelExitToPlaceCharsBtn.GetComponent<ButtonGenericScript>().passData("Don't.", null);
		proceedWithoutCharsBtn.GetComponent<ButtonGenericScript>().passData("Proceed.", null);

		cancelExitBtn.GetComponent<ButtonGenericScript>().passData("Don't.", null);
		proceedWithNoNextSceneBtn.GetComponent<ButtonGenericScript>().passData("Proceed.", null);

		saveAndExitBtn.GetComponent<ButtonGenericScript>().passData("Save!", null);
		exitWithoutSavingBtn.GetComponent<ButtonGenericScript>().passData("Don't.", null);

		saveAndNewBtn.GetComponent<ButtonGenericScript>().passData("Save!", null);
		newWithoutSavingBtn.GetComponent<ButtonGenericScript>().passData("Don't.", null);

		// Each picker gets a starting number and then a "min-max" range string. Every starting
		// value lies inside its range: for example 3 in "0-10" and 6 in "0-18". The deploy spawns
		// picker is the only one given 5 as its third argument; the others get 1.
		genHazardFreqPicker.passData(3, "0-10", 1, "More", "Less");
		genHazardAreaPicker.passData(4, "1-10", 1, "More", "Less");
		genMaxHeightPicker.passData(2, "1-4", 1, "More", "Less");
		genSmoothingPicker.passData(6, "1-10", 1, "More", "Less");
		deploySpawnsPicker.passData(6, "0-18", 5, "More", "Less");
		deployArmyPicker.passData(0, "0-1", 1, "More", "Less");

		// The picker cycles through genLogicTypes and starts on "Open"; its labels are "Next" and
		// "Prev".
		genLogicPicker.passData(genLogicTypes, "Open", "Next", "Prev", null);

		// Default object groups for map generation. Counts are range strings such as "10-12", and
		// types are separated by slashes. Only group two, the chests, has an item chance ("100")
		// and a commonality range ("5-50"); groups one and three leave both fields empty.
		genObjs1NumField.text = "10-12";
		genObjs1TypesField.text = "Tree/Evergreen/Ginkgo/TreeDead/TreeFruit/Palm/Banyan/Sapling";
		genObjs1ItemChanceField.text = "";
		genObjs1ItemCommonalityField.text = "";

		genObjs2NumField.text = "1-2";
		genObjs2TypesField.text = "Chest/ChestAlt";
		genObjs2ItemChanceField.text = "100";
		genObjs2ItemCommonalityField.text = "5-50";

		genObjs3NumField.text = "3-5";
		genObjs3TypesField.text = "Bush/Snakeroot/SnakerootAlt/OstrichFern/Boulder/Boulder";
		genObjs3ItemChanceField.text = "";
		genObjs3ItemCommonalityField.text = "";

		// Starts at 1 within "0-1".
		generateArmyPicker.passData(1, "0-1", 1, "More", "Less");

		// Default army groups: six to seven level 1-2 soldiers drawn from three classes, plus one
		// level 6-8 leader with species "Human". Every field in group three is empty.
		genGroup1NumField.text = "6-7";
		genGroup1LvlField.text = "1-2";
		genGroup1ClassesField.text = "Swordsman/Axefighter/Bowman";
		genGroup1NameField.text = "Enemy Soldier";
		genGroup1SpeciesField.text = "";

		genGroup2NumField.text = "1";
		genGroup2LvlField.text = "6-8";
		genGroup2ClassesField.text = "Spearman/Cavalier/Skiakineticist";
		genGroup2NameField.text = "Enemy Leader";
		genGroup2SpeciesField.text = "Human";

		genGroup3NumField.text = "";
		genGroup3LvlField.text = "";
		genGroup3ClassesField.text = "";
		genGroup3NameField.text = "";
		genGroup3SpeciesField.text = "";

		// Grass, dirt and water start checked; sand, snow, cave, lava and chasm start unchecked.
		genGrassCheckBox.setStateWithBool(true);
		genDirtCheckBox.setStateWithBool(true);
		genSandCheckBox.setStateWithBool(false);
		genSnowCheckBox.setStateWithBool(false);
		genCaveCheckBox.setStateWithBool(false);
		genWaterCheckBox.setStateWithBool(true);
		genLavaCheckBox.setStateWithBool(false);
		genChasmCheckBox.setStateWithBool(false);

		// These lists must exist before the library builders and window code run, because those
		// index into unitButtons and fieldSets.
		populateUnitButtonList();
		populateInputFieldLists();

		buildUnitLibrary();
		buildTileAndPersistentDataLibrary();
		buildNonGeneratedItemsList();
		buildPredictionGuides();

		// Both UniqueID counters are reset to -1 each time the editor starts.
		UniqueID.setCharID(-1);
		UniqueID.setItemID(-1);

		// The unique-unit checkbox starts unticked, set from the string "false" with false as the
		// second argument.
		generatedUnitIsUniqueCheckBox.passState("false", false);

		// Util.sceneSetting selects the start-up path. A null or empty value opens nothing. The
		// value "~[*NEW*]~" opens the new map window and calls playMusic with null. Any other
		// value is treated as a map name: it is stored in selectedMap, and openMap loads it.
		if (Util.sceneSetting != null && Util.sceneSetting != "")
		{
			if (Util.sceneSetting == "~[*NEW*]~")
			{
				showNewMapWindow();
				playMusic(null);
			}
			else
			{
				selectedMap = Util.sceneSetting;

				openMap();
			}
		}

		// Runs on every start path, so the default cursor is shown whichever branch ran above.
		changeCursor("Default");
	}

	//vv CURSOR FUNCTIONS vv

	public void changeCursor(string toType)
	{
		// The requested type is logged before any cursor is chosen.
		Logger.Log("running changeCursor() in MapEditorScript; toType = " + toType);
		if (toType == "Hourglass")
		{
			// A hotspot of Vector2.zero places the click point at the texture's top-left corner.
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
			// Both "Grab 2" and "Grab2" select the second grab cursor. The comparisons are exact,
			// so other spellings or letter cases fall through to the default.
			Cursor.SetCursor(cursorGrab2, Vector2.zero, cursorMode);
		}
		else
		{
			// Any unrecognised name, including null or an empty string, gets the default cursor,
			// the same result as "Default".
			Cursor.SetCursor(cursorDefault, Vector2.zero, cursorMode);
		}
	}

	//^^ CURSOR FUNCTIONS ^^

	void hideWindows()
	{
		// Each window has its own hide method, and this method calls eleven of them in turn.
		hidePaintPaletteWindow();
		hideNewMapWindow();
		hideLoadMapWindow();
		hideGenMapWindow();
		hideMapSettingsWindow();
		hideNewObjWindow();
		hideNewUnitWindow();
		hideGeneratedUnitWindow();
		hideUnitPropertiesWindow();
		hideLightPropertiesWindow();
		hideSaveAndExitWindow();
	}

	void populateInputFieldLists()
	{
		// Every call creates a new fieldSets list and new group lists, so repeated calls replace
		// the groups instead of appending duplicates.
		fieldSets = new List<List<TMP_InputField>>();

		newMapFields = new List<TMP_InputField>();
		newMapFields.Add(mapNameField);
		newMapFields.Add(mapWidthField);
		newMapFields.Add(mapHeightField);

		editSettingsFields = new List<TMP_InputField>();
		editSettingsFields.Add(mapSettingsNameField);
		editSettingsFields.Add(mapSettingsMusicField);
		editSettingsFields.Add(mapSettingsWinAuraField);
		editSettingsFields.Add(mapSettingsWinMoraleField);
		editSettingsFields.Add(mapSettingsLossMoraleField);
		editSettingsFields.Add(mapSettingsNextSceneField);
		editSettingsFields.Add(mapSettingsObjectives1Field);
		editSettingsFields.Add(mapSettingsObjectives2Field);
		editSettingsFields.Add(mapSettingsObjectives3Field);
		editSettingsFields.Add(mapSettingsObjectives4Field);

		editConditionsFields = new List<TMP_InputField>();
		editConditionsFields.Add(mapConditions1Field);
		editConditionsFields.Add(mapConditions2Field);
		editConditionsFields.Add(mapConditions3Field);
		editConditionsFields.Add(mapConditions4Field);
		editConditionsFields.Add(mapConditions5Field);
		editConditionsFields.Add(mapConditions6Field);
		editConditionsFields.Add(mapConditions7Field);
		editConditionsFields.Add(mapConditions8Field);
		editConditionsFields.Add(mapConditions9Field);
		editConditionsFields.Add(mapConditions10Field);

		generateUnitFields = new List<TMP_InputField>();
		// The name field is added before the class field, which is the reverse of the order in
		// which the two are declared.
		generateUnitFields.Add(generatedUnitNameField);
		generateUnitFields.Add(generatedUnitClassField);
		generateUnitFields.Add(generatedUnitFactionField);
		generateUnitFields.Add(generatedUnitLevelRangeField);
		generateUnitFields.Add(generatedUnitGenderField);
		generateUnitFields.Add(generatedUnitSpeciesField);
		generateUnitFields.Add(generatedUnitSalaryField);
		generateUnitFields.Add(generatedUnitSalaryVarianceField);

		unitPropertyFields = new List<TMP_InputField>();
		unitPropertyFields.Add(unitSpawnTurnPropertyField);
		unitPropertyFields.Add(unitXPropertyField);
		unitPropertyFields.Add(unitYPropertyField);
		unitPropertyFields.Add(unitTagsPropertyField);
		unitPropertyFields.Add(unitTriggersPropertyField);
		unitPropertyFields.Add(unitInvPropertyField);

		lightPropertyFields = new List<TMP_InputField>();
		// Light fields are grouped as type, X, Y, then red, green and blue, and finally size and
		// intensity. This differs from the order of the field declarations.
		lightPropertyFields.Add(lightTypePropertyField);
		lightPropertyFields.Add(lightXPropertyField);
		lightPropertyFields.Add(lightYPropertyField);
		lightPropertyFields.Add(lightRPropertyField);
		lightPropertyFields.Add(lightGPropertyField);
		lightPropertyFields.Add(lightBPropertyField);
		lightPropertyFields.Add(lightSizePropertyField);
		lightPropertyFields.Add(lightIntensityPropertyField);

		// Groups are appended in the order listed on the fieldSets field, so a group's index in
		// fieldSets is fixed by the order of these Add calls.
		fieldSets.Add(newMapFields);
		fieldSets.Add(editSettingsFields);
		fieldSets.Add(editConditionsFields);
		fieldSets.Add(generateUnitFields);
		fieldSets.Add(unitPropertyFields);
		fieldSets.Add(lightPropertyFields);
	}
}
