/*
 * Runs a step-by-step character editor in which one LoadedCharacter, held in unitData, is filled
 * in one window at a time: unique or generic, species, class, gender, portrait, name, growths,
 * stats, skills, inventory, barks and camp activities, ending on a review screen. Each show…Window
 * method first calls resetCanvasGroups so only one step is visible. Each choose… or validate…
 * method writes the UI fields back into unitData and then opens the next window, and cancelButton
 * walks the same chain backwards. Random generation and loading a saved template skip the wizard:
 * they replace unitData, copy it into the fields through formatFieldsForUnit and jump to review.
 * saveCharacter turns unitData, plus invField's raw text, into a "u" node of the campaign's
 * PremadeUnits.xml. The unsavedChanges and ignoreUnsavedChanges flags send new, generate, load and
 * exit requests through a confirm window first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class CreateCharacterScript : MonoBehaviour {

	/// <summary>
	/// Set in Start by GetComponent and handed to each skill button in configureSkillButtons and
	/// configureSkillProgressionButtons.
	/// </summary>
	private CreateCharacterScript thisScript; //self-reference, for child classes, of -this- script--"this" in a child class refers to the child, so use this to you can accurately reference this script instead of the caller class

	/// <summary>
	/// The character being edited. newCharacter, generateCharacter and loadCharacter replace it
	/// wholesale, every window reads and writes it, and saveCharacter serializes it.
	/// </summary>
	private LoadedCharacter unitData;
	/// <summary>
	/// Class data for unitData.charClass. chooseClass, generateCharacter and loadCharacter set it,
	/// and the portrait, growth, stat, skill, bark and inventory generators read it, so it must be
	/// set before any of those windows opens.
	/// </summary>
	CharClass classInfo;
	private string saveAndNewCharMode = ""; //"making", "generating", or "loading"
	/// <summary>
	/// Set true by most edits and cleared by newCharacter, randomCharacter, loadCharacter and a
	/// successful save. exitEditor and the new, generate and load entry points check it to decide
	/// whether to ask for confirmation first.
	/// </summary>
	private bool unsavedChanges = false;
	/// <summary>
	/// One-shot bypass. proceed sets it just before re-calling the requested action, and that
	/// action clears it again, so the confirm window is skipped exactly once.
	/// </summary>
	private bool ignoreUnsavedChanges = false;

	public Texture2D cursorDefault; //for cursor management
	public Texture2D cursorSword;
	public Texture2D cursorHourglass;
	public Texture2D cursorGrab;
	public Texture2D cursorGrab2;
	/// <summary>
	/// Passed to every Cursor.SetCursor call in changeCursor.
	/// </summary>
	public CursorMode cursorMode;

	public Canvas uiCanvas;
	public Button backBtn;
	public Button saveBtn;
	public TextMeshProUGUI savedText;

	/// <summary>
	/// Used in Start to read both the Attacks XML and the PremadeUnits XML, and again by
	/// buildUnitLibrary after each save; it must be assigned before Start runs.
	/// </summary>
	public LoadXML xmlLoader; //this value must be set in the editor with Inspector in-app. Find the GameController object, then drag the script into this field.

	/// <summary>
	/// Exit confirmation prompt, opened by exitEditor when there are unsaved changes.
	/// </summary>
	public CanvasGroup saveAndExitWindowCG;
	public TextMeshProUGUI saveAndExitWindowText;
	public TextMeshProUGUI saveAndExitWindowSubText;

	/// <summary>
	/// Confirmation prompt for new, generate and load requests; saveAndNewCharMode records which of
	/// these reopens after it closes.
	/// </summary>
	public CanvasGroup saveAndNewCharWindowCG;
	public TextMeshProUGUI saveAndNewCharWindowText;
	public TextMeshProUGUI saveAndNewCharWindowSubText;

	public CanvasGroup loadCharWindowCG;
	/// <summary>
	/// Filled once from charBtn0..charBtn31 by populateCharButtonList. Button i shows
	/// characterLibrary entry loadCharPage*loadCharsPerPage+i.
	/// </summary>
	private List<Button> charButtons = new List<Button>();
	public Button 	charBtn0, charBtn1, charBtn2, charBtn3, 
					charBtn4, charBtn5, charBtn6, charBtn7, 
					charBtn8, charBtn9, charBtn10, charBtn11, 
					charBtn12, charBtn13, charBtn14, charBtn15, 
					charBtn16, charBtn17, charBtn18, charBtn19, 
					charBtn20, charBtn21, charBtn22, charBtn23, 
					charBtn24, charBtn25, charBtn26, charBtn27, 
					charBtn28, charBtn29, charBtn30, charBtn31;
	/// <summary>
	/// Paging state for the load window. loadCharsPerPage matches the 32 charBtn fields, and
	/// loadCharPage is the zero-based page copied from loadCharPagePicker.
	/// </summary>
	private int loadCharTotalPages = 1;
	private int loadCharsPerPage = 32;
	private int loadCharPage = 0;
	public NumberPickerScript loadCharPagePicker;
	/// <summary>
	/// Parsed PremadeUnits entries whose category attribute is "character". Entries with any other
	/// category go to objectLibrary, and entries without a category are left out. Load-window
	/// indices and getUnitNumFromLoadID refer to positions in this list.
	/// </summary>
	private List<Dictionary<string, string>> characterLibrary = new List<Dictionary<string, string>>();
	private List< Dictionary<string, string> > objectLibrary = new List< Dictionary<string, string> >();

	public GameObject portrait;
	private PortraitScript portraitScript;
	/// <summary>
	/// Current number of each portrait element, keyed like portraitPickerDictionary.
	/// updatePortraitUINums refreshes it from unitData.portrait, and incrementPortraitElement
	/// updates one key at a time.
	/// </summary>
	private Dictionary<string, int> portraitNums = new Dictionary<string, int>();
	/// <summary>
	/// Upper limit of each element for the current species, gender, class and portrait flags. A
	/// value of -1 means the element is not available: its picker is hidden and
	/// incrementPortraitElement plays an error sound instead of changing it.
	/// </summary>
	private Dictionary<string, int> portraitMaximums = new Dictionary<string, int>();
	/// <summary>
	/// Edge-detection flags for Update. Each is set on press and cleared on release, and the
	/// release does the work, so a held key triggers only once.
	/// </summary>
	private bool cancelButtonPressed = false;
	/// <summary>
	/// While true, decrementStat subtracts 5 instead of 1.
	/// </summary>
	private bool shiftPressed = false;
	private bool tabPressed = false;
	private bool lPressed = false; //for logging

	public CharacterScreenScript characterScreenScript;
	/// <summary>
	/// Color components above 1 in highlighted act as a multiplier on the button's base color.
	/// </summary>
	Color whiteBase = new Color( 1f, 1f, 1f, 1f ); //used for button resets
	Color highlighted = new Color( 1.5f, 1.5f, 0.5f, 1.5f ); //used for button highlighting
	Color reddedOut = new Color( 1f, 0f, 0f, 0.3f ); //for deactivated buttons
	
	public CanvasGroup rerollNameBtnCG;

	public CanvasGroup characterReviewScreenCG;
	public CanvasGroup portraitCG; //we don't need to explicitly set alpha to 1 on this; create screen will do that

	public CanvasGroup campActivitiesWindowCG;
		public CanvasGroup campActivitiesYesNoWindowCG;
	public CanvasGroup defeatBarksWindowCG;
		public CanvasGroup defeatBarksYesNoWindowCG;
	public CanvasGroup victoryBarksWindowCG;
		public CanvasGroup victoryBarksYesNoWindowCG;
	public CanvasGroup buildBarksWindowCG;
		public CanvasGroup buildBarksYesNoWindowCG;
	public CanvasGroup healBarksWindowCG;
		public CanvasGroup healBarksYesNoWindowCG;
	public CanvasGroup attackBarksWindowCG;
		public CanvasGroup attackBarksYesNoWindowCG;
	public CanvasGroup deploymentBarksWindowCG;
		public CanvasGroup deploymentBarksYesNoWindowCG;
	public CanvasGroup invCounterattacksWindowCG;
		public CanvasGroup invCounterattacksYesNoWindowCG;
		public CanvasGroup itemsBoxWindowCG;
	public CanvasGroup skillsWindowCG;
		public CanvasGroup skillsBoxWindowCG;
		public CanvasGroup skillProgressionBoxWindowCG;
		public CanvasGroup skillsYesNoWindowCG;

	public CanvasGroup statsWindowCG;
		public CanvasGroup increaseLevelYesNoWindowCG;
	public CanvasGroup statGrowthsWindowCG;
	public CanvasGroup nameWindowCG;
	public CanvasGroup portraitWindowCG;
		public CanvasGroup expressionChooserWindowCG;
	public CanvasGroup genderWindowCG;
	public CanvasGroup classWindowCG;
	public CanvasGroup speciesWindowCG;
	public CanvasGroup uniqueVsGenericWindowCG;

	/// <summary>
	/// Prompt label for the first wizard step; showUniqueVsGenericWindow words it differently
	/// during random generation.
	/// </summary>
	public TextMeshProUGUI uniqueVsGeneratedText;
	public TextMeshProUGUI speciesDescription;

	/// <summary>
	/// Classes offered in the class window: base classes sorted, then promoted classes sorted.
	/// Class button i on page p maps to index p*classesPerPage+i.
	/// </summary>
	private List<string> possibleClasses;
	private List< Button > classButtons;
	/// <summary>
	/// Recomputed in updateClassButtons as the class count divided by classesPerPage, rounded up.
	/// </summary>
	int totalClassPages = 1; //How many pages of classes we have. This gets changed dynamicallly--do not set it here.
	int classesPerPage = 24; //The max number of class options on a page are set here. This number will need to be updated if more classes are added--it's the number of buttons you have
	private int classPage = 0; //The current class page we are on.
	public Button 	classBtn1, classBtn2, classBtn3, 
					classBtn4, classBtn5, classBtn6, 
					classBtn7, classBtn8, classBtn9, 
					classBtn10, classBtn11, classBtn12,
					classBtn13, classBtn14, classBtn15, 
					classBtn16, classBtn17, classBtn18, 
					classBtn19, classBtn20, classBtn21, 
					classBtn22, classBtn23, classBtn24;
	public TextMeshProUGUI classDescription;
	public Image spritePreview;
	public NumberPickerScript classPagePicker;
	
	public TextMeshProUGUI noseLabel;
	public TextMeshProUGUI hairLabel;
	public TextMeshProUGUI hair2Label;
	public TextMeshProUGUI charNameText;
	
	/// <summary>
	/// Set when the species, the gender or, for Human, Lissit and Spriggat, the class changes.
	/// showPortraitWindow builds a new portrait only while this is true, so coming back to the
	/// portrait window otherwise keeps manual edits.
	/// </summary>
	bool needToGeneratePortrait = true;
	/// <summary>
	/// isGenericPortrait marks a portrait built by generic generation, and isUniquePortrait one
	/// whose race is "Unique". saveCharacter writes the full custom portrait string only when both
	/// are false; otherwise it writes the portrait's pName.
	/// </summary>
	bool isGenericPortrait = false;
	bool isUniquePortrait = false;

	/// <summary>
	/// True once the character has reached review (generated, loaded or wizard finished). While
	/// true, growths and stats are not regenerated when stepping back into their windows, saving is
	/// allowed, and the confirm prompts offer saving instead of abandoning.
	/// </summary>
	bool editingCompleteCharacter = false;
	/// <summary>
	/// Set only inside confirmGenerateChar. chooseUniqueVsGeneric skips the species window and
	/// showUniqueVsGenericWindow changes its prompt while it is true.
	/// </summary>
	bool creatingRandomCharacter = false;

	public NumberPickerScript skinPalettePicker;
	public NumberPickerScript hairPalettePicker;
	public NumberPickerScript eyesPalettePicker;
	public NumberPickerScript headPicker;
	public NumberPickerScript hairPicker;
	public NumberPickerScript hair2Picker;
	public NumberPickerScript eyesPicker;
	public NumberPickerScript mouthPicker;
	public NumberPickerScript nosePicker;
	/// <summary>
	/// Maps the element name passed to incrementPortraitElement to the picker that holds that
	/// element's new value.
	/// </summary>
	private Dictionary<string, NumberPickerScript> portraitPickerDictionary;
	public TextMeshProUGUI defaultExpressionText;

	public CanvasGroup accessoriesWindowCG;
	/// <summary>
	/// Zero-based page for each accessory category. Each category has 8 buttons, so page p shows
	/// list entries 8p to 8p+7.
	/// </summary>
	int necklacePage = 0;
	int hairpiecePage = 0;
	int tattooPage = 0;
	int scarPage = 0;
	/// <summary>
	/// Last page index for each category, passed to its page picker as the range "0-N".
	/// </summary>
	int necklaceTotalPages = 0;
	int hairpieceTotalPages = 0;
	int tattooTotalPages = 0;
	int scarTotalPages = 0;
	/// <summary>
	/// Accessories available for the current portrait, split by accessoryType. configureAccessories
	/// puts a NONE entry at index 0 of each list, so the first button on page 0 clears that
	/// category.
	/// </summary>
	List<PortraitElement> necklaceAccessories = new List<PortraitElement>();
	List<PortraitElement> hairpieceAccessories = new List<PortraitElement>();
	List<PortraitElement> tattooAccessories = new List<PortraitElement>();
	List<PortraitElement> scarAccessories = new List<PortraitElement>();
	/// <summary>
	/// Indexable copies of the eight Inspector buttons per category, rebuilt each time the
	/// accessory window opens.
	/// </summary>
	List<AccessoryBtnScript> necklaceBtns = new List<AccessoryBtnScript>();
	List<AccessoryBtnScript> hairpieceBtns = new List<AccessoryBtnScript>();
	List<AccessoryBtnScript> tattooBtns = new List<AccessoryBtnScript>();
	List<AccessoryBtnScript> scarBtns = new List<AccessoryBtnScript>();
	public NumberPickerScript 	necklacePagePicker, 
								hairpiecePagePicker, 
								tattooPagePicker, 
								scarPagePicker;
	public AccessoryBtnScript 	accessoryBtnNecklace0, accessoryBtnNecklace1, accessoryBtnNecklace2, accessoryBtnNecklace3, accessoryBtnNecklace4, accessoryBtnNecklace5, accessoryBtnNecklace6, accessoryBtnNecklace7, 
								accessoryBtnHairpiece0, accessoryBtnHairpiece1, accessoryBtnHairpiece2, accessoryBtnHairpiece3, accessoryBtnHairpiece4, accessoryBtnHairpiece5, accessoryBtnHairpiece6, accessoryBtnHairpiece7, 
								accessoryBtnTattoo0, accessoryBtnTattoo1, accessoryBtnTattoo2, accessoryBtnTattoo3, accessoryBtnTattoo4, accessoryBtnTattoo5, accessoryBtnTattoo6, accessoryBtnTattoo7, 
								accessoryBtnScar0, accessoryBtnScar1, accessoryBtnScar2, accessoryBtnScar3, accessoryBtnScar4, accessoryBtnScar5, accessoryBtnScar6, accessoryBtnScar7;
            
	public NumberPickerScript grwHealthPicker;
	public NumberPickerScript grwEnergyPicker;
	public NumberPickerScript grwStrengthPicker;
	public NumberPickerScript grwPsyPicker;
	public NumberPickerScript grwAccuracyPicker;
	public NumberPickerScript grwDodgePicker;
	public NumberPickerScript grwSpeedPicker;
	public NumberPickerScript grwReflexesPicker;
	public NumberPickerScript grwCounterLimitPicker;
	public NumberPickerScript grwSlashResPicker;
	public NumberPickerScript grwPierceResPicker;
	public NumberPickerScript grwCrushResPicker;
	public NumberPickerScript grwMentalResPicker;
	public NumberPickerScript grwHeatResPicker;
	public NumberPickerScript grwColdResPicker;
	public NumberPickerScript grwLightResPicker;
	public NumberPickerScript grwShadowResPicker;
	/// <summary>
	/// Growth picker for each stat name. incrementGrowth reads the new value from here and writes
	/// it to unitData.statGrowths under the same key.
	/// </summary>
	private Dictionary<string, NumberPickerScript> growthPickerDictionary;
	
	public NumberPickerScript statHealthPicker;
	public NumberPickerScript statEnergyPicker;
	public NumberPickerScript statStrengthPicker;
	public NumberPickerScript statPsyPicker;
	public NumberPickerScript statAccuracyPicker;
	public NumberPickerScript statDodgePicker;
	public NumberPickerScript statSpeedPicker;
	public NumberPickerScript statReflexesPicker;
	public NumberPickerScript statCounterLimitPicker;
	public NumberPickerScript statSlashResPicker;
	public NumberPickerScript statPierceResPicker;
	public NumberPickerScript statCrushResPicker;
	public NumberPickerScript statMentalResPicker;
	public NumberPickerScript statHeatResPicker;
	public NumberPickerScript statColdResPicker;
	public NumberPickerScript statLightResPicker;
	public NumberPickerScript statShadowResPicker;
	public NumberPickerScript statPoisonResPicker;
	public NumberPickerScript statLevelPicker;
	public NumberPickerScript statExperiencePicker;
	public NumberPickerScript statLeadershipPicker;
	public NumberPickerScript statAptitudePicker;
	public NumberPickerScript statStatGainPicker;
	public NumberPickerScript statSalaryPicker;
	public NumberPickerScript statPerceptionPicker;
	public NumberPickerScript statAppetitePicker;
	public NumberPickerScript statMoralePicker;
	/// <summary>
	/// Stat picker for each stat name. The keys are also keys of unitData.baseStats, which
	/// incrementStat writes.
	/// </summary>
	private Dictionary<string, NumberPickerScript> statPickerDictionary;
	
	public TextMeshProUGUI skillsErrorText;
	public TextMeshProUGUI invErrorText;
	private List<Button> skillButtons;
	/// <summary>
	/// Recomputed each time the skill box or the skill-progression box is laid out. skillsPerPage
	/// matches both the 27 skillBtn fields and the 27 skillProgressionBtn fields, and both boxes
	/// share it.
	/// </summary>
	int skillTotalPages = 1;
	int skillsPerPage = 27;
	public Button 	skillBtn0, skillBtn1, skillBtn2, 
					skillBtn3, skillBtn4, skillBtn5, 
					skillBtn6, skillBtn7, skillBtn8, 
					skillBtn9, skillBtn10, skillBtn11,
					skillBtn12, skillBtn13, skillBtn14, 
					skillBtn15, skillBtn16, skillBtn17, 
					skillBtn18, skillBtn19, skillBtn20, 
					skillBtn21, skillBtn22, skillBtn23, 
					skillBtn24, skillBtn25, skillBtn26;
	/// <summary>
	/// Zero-based page of the skill box; nextSkillPage and prevSkillPage change it, and
	/// configureSkillPageButtons hides the arrow that would leave the valid range.
	/// </summary>
	private int skillPage = 0;
	public TextMeshProUGUI skillPageText;
	public Button nextSkillPageButton;
	public Button prevSkillPageButton;
	public CanvasGroup nextSkillPageButtonCG;
	public CanvasGroup prevSkillPageButtonCG;

	private List<Button> skillProgressionButtons;
	public Button 	skillProgressionBtn0, skillProgressionBtn1, skillProgressionBtn2, 
					skillProgressionBtn3, skillProgressionBtn4, skillProgressionBtn5, 
					skillProgressionBtn6, skillProgressionBtn7, skillProgressionBtn8, 
					skillProgressionBtn9, skillProgressionBtn10, skillProgressionBtn11,
					skillProgressionBtn12, skillProgressionBtn13, skillProgressionBtn14, 
					skillProgressionBtn15, skillProgressionBtn16, skillProgressionBtn17, 
					skillProgressionBtn18, skillProgressionBtn19, skillProgressionBtn20, 
					skillProgressionBtn21, skillProgressionBtn22, skillProgressionBtn23, 
					skillProgressionBtn24, skillProgressionBtn25, skillProgressionBtn26;
	public TMP_InputField learnAtLevelField;
	/// <summary>
	/// Page of the skill-progression box, kept separately from skillPage so the two boxes page
	/// independently.
	/// </summary>
	private int skillProgressionPage = 0;
	public TextMeshProUGUI skillProgressionPageText;
	public Button nextskillProgressionPageButton;
	public Button prevskillProgressionPageButton;
	public CanvasGroup nextskillProgressionPageButtonCG;
	public CanvasGroup prevskillProgressionPageButtonCG;
	
	private List<Button> invButtons;
	public Button
					itemBtn1, itemBtn2, itemBtn3, 
					itemBtn4, itemBtn5, itemBtn6, 
					itemBtn7, itemBtn8, itemBtn9, 
					itemBtn10, itemBtn11, itemBtn12,
					itemBtn13, itemBtn14, itemBtn15, 
					itemBtn16, itemBtn17, itemBtn18, 
					itemBtn19, itemBtn20, itemBtn21, 
					itemBtn22, itemBtn23, itemBtn24, 
					itemBtn25, itemBtn26, itemBtn27;
	/// <summary>
	/// Paging for the item box; itemsPerPage matches the 27 itemBtn fields.
	/// </summary>
	int itemTotalPages = 1;
	int itemsPerPage = 27;
	/// <summary>
	/// Item catalogue shown in the item box, loaded once from ItemGen.getAllNonGeneratedItems.
	/// </summary>
	List<Item> nonGeneratedItems = new List<Item>();
	private int itemPage = 0;
	public TextMeshProUGUI itemPageText;
	public Button nextItemPageButton;
	public Button prevItemPageButton;
	public CanvasGroup nextItemPageButtonCG;
	public CanvasGroup prevItemPageButtonCG;

	public TextMeshProUGUI pronounsErrorText;

	public TextMeshProUGUI deploymentBarkErrorText;
	public TextMeshProUGUI attackBarkErrorText;
	public TextMeshProUGUI healBarkErrorText;
	public TextMeshProUGUI buildBarkErrorText;
	public TextMeshProUGUI victoryBarkErrorText;
	public TextMeshProUGUI defeatBarkErrorText;
	public TextMeshProUGUI campActivitiesErrorText;
	public TMP_InputField himerField;
	public TMP_InputField hiserField;
	public TMP_InputField hesheField;
	public TMP_InputField firstNameField;
	public TMP_InputField lastNameField;
	public TMP_InputField levelField;
	public TMP_InputField masteryField0;
	public TMP_InputField masteryField1;
	public TMP_InputField masteryField2;
	public TMP_InputField masteryField3;
	public TMP_InputField masteryField4;
	public TMP_InputField masteryField5;
	public TMP_InputField masteryField6;
	public TMP_InputField skillsField;
	public TMP_InputField tagsField;
	public TMP_InputField skillProgressionField;
	public TMP_InputField invField;
	public TMP_InputField counterattacksField;
	public TMP_InputField onDeathAttackField;
	public TMP_InputField deploymentBark1Field;
	public TMP_InputField prefField;
	public TMP_InputField attackBark1Field;
	public TMP_InputField attackBark2Field;
	public TMP_InputField attackBark3Field;
	public TMP_InputField healBark1Field;
	public TMP_InputField healBark2Field;
	public TMP_InputField healBark3Field;
	public TMP_InputField buildBark1Field;
	public TMP_InputField buildBark2Field;
	public TMP_InputField buildBark3Field;
	public TMP_InputField victoryBark1Field;
	public TMP_InputField victoryBark2Field;
	public TMP_InputField victoryBark3Field;
	public TMP_InputField defeatBark1Field;
	public TMP_InputField campActivitiesField;

	/// <summary>
	/// One predictive-text helper per mastery field, all given the same mastery list in
	/// buildPredictiveTextGuides.
	/// </summary>
	public PredictiveTextResultsScript predictedMastery0;
	public PredictiveTextResultsScript predictedMastery1;
	public PredictiveTextResultsScript predictedMastery2;
	public PredictiveTextResultsScript predictedMastery3;
	public PredictiveTextResultsScript predictedMastery4;
	public PredictiveTextResultsScript predictedMastery5;
	public PredictiveTextResultsScript predictedMastery6;

	/// <summary>
	/// Generator for random units, names, portraits, growths, stats, skills, inventories and barks.
	/// </summary>
	public CharGen charGenerator;

	#region top level / boilerplate methods
	//initialization methods
	void Start () {
		// Music plays only when a SoundManager player exists; playSound and playMusic check the
		// same thing.
		if ( SoundManager.player != null ) {
			playMusic( "Humorous Interlude" );
		}
		// Placeholder state for the class-page picker; updateClassButtons sends the real range
		// once the possible classes are known.
		classPagePicker.passData( 0, "0-0", 5, "Next", "Prev." );
		portraitScript = portrait.GetComponent<PortraitScript>();
		thisScript = gameObject.GetComponent<CreateCharacterScript>(); //this allows for this generic class to be used for reference by child classes
		// Order matters: the button lists and picker dictionaries must exist before any window
		// uses them, and the unit library must be built before the scene setting below is matched
		// against a loadID.
		assignButtons();
		populatePickerDictionaries();
		populateInputFieldLists();
		populateCharButtonList();
		// The skill library lives in Util and is loaded once per session; the unit library is
		// reread each time, so newly saved units appear.
		buildSkillLibrary();
		buildUnitLibrary();
		buildNonGeneratedItemsList();
		buildPredictiveTextGuides();
		nextItemPageButton.GetComponent<ButtonGenericScript>().passData( "Next", null ); //we're writing down what the button's text should be, but it's small for localization
		prevItemPageButton.GetComponent<ButtonGenericScript>().passData( "Prev.", null );
		// Random generation starts with the generic box unticked, so it generates unique
		// characters by default.
		genGenericCheckBox.passState( "false", false );

		// Util.sceneSetting carries the request from the previous scene. The marker "~[*NEW*]~"
		// starts a new character, and any other non-empty value is treated as a loadID and loaded
		// when a matching premade unit exists. An unmatched ID leaves the editor with no window
		// open.
		if ( Util.sceneSetting != null && Util.sceneSetting != "" ) {
			if ( Util.sceneSetting == "~[*NEW*]~" ) {
				newCharacter();
			} else {
				int unitNum = getUnitNumFromLoadID( Util.sceneSetting );
				if ( unitNum > -1 ) {
					loadCharacter( unitNum );
				}
			}
		}
		//this one must be the last method in Start()
		changeCursor( "Default" );
	}

	/// <summary>
	/// Sets the cursor with its hotspot at the image's top-left using cursorMode. "Grab 2" and
	/// "Grab2" both select cursorGrab2, and any unknown name falls back to the default cursor.
	/// </summary>
	public void changeCursor( string toType ) {
		Logger.Log( "running changeCursor() in CreateCharacterScript; toType = " + toType );
		if ( toType == "Hourglass" ) {
			Cursor.SetCursor( cursorHourglass, Vector2.zero, cursorMode );
		} else if ( toType == "Default" ) {
			Cursor.SetCursor( cursorDefault, Vector2.zero, cursorMode );
		} else if ( toType == "Sword" ) {
			Cursor.SetCursor( cursorSword, Vector2.zero, cursorMode );
		} else if ( toType == "Grab" ) {
			Cursor.SetCursor( cursorGrab, Vector2.zero, cursorMode );
		} else if ( toType == "Grab 2" || toType == "Grab2" ) {
			Cursor.SetCursor( cursorGrab2, Vector2.zero, cursorMode );
		} else { //default to default
			Cursor.SetCursor( cursorDefault, Vector2.zero, cursorMode );
		}
	}

	//helper methods for Start()
	void buildPredictiveTextGuides() {
		// Gives every mastery field the same list of masteries named by items; validateSkills
		// checks typed masteries against this same list.
		List<string> allMasteries = ItemGen.getAllMasteries();
		predictedMastery0.passData( allMasteries );
		predictedMastery1.passData( allMasteries );
		predictedMastery2.passData( allMasteries );
		predictedMastery3.passData( allMasteries );
		predictedMastery4.passData( allMasteries );
		predictedMastery5.passData( allMasteries );
		predictedMastery6.passData( allMasteries );
	}

	/// <summary>
	/// These keys are the strings passed to incrementPortraitElement, incrementGrowth and
	/// incrementStat. A key missing here makes those lookups throw KeyNotFoundException.
	/// </summary>
	void populatePickerDictionaries() {
		portraitPickerDictionary = new Dictionary<string, NumberPickerScript>();
		portraitPickerDictionary.Add( "SkinPalette", skinPalettePicker );
		portraitPickerDictionary.Add( "EyePalette", eyesPalettePicker );
		portraitPickerDictionary.Add( "HairPalette", hairPalettePicker );
		portraitPickerDictionary.Add( "Head", headPicker );
		portraitPickerDictionary.Add( "Hair", hairPicker );
		portraitPickerDictionary.Add( "Hair 2", hair2Picker );
		portraitPickerDictionary.Add( "Eyes", eyesPicker );
		portraitPickerDictionary.Add( "Mouth", mouthPicker );
		portraitPickerDictionary.Add( "Nose", nosePicker );

		growthPickerDictionary = new Dictionary<string, NumberPickerScript>();
		growthPickerDictionary.Add( "Health", grwHealthPicker );
		growthPickerDictionary.Add( "Energy", grwEnergyPicker );
		growthPickerDictionary.Add( "Strength", grwStrengthPicker );
		growthPickerDictionary.Add( "Psy", grwPsyPicker );
		growthPickerDictionary.Add( "Accuracy", grwAccuracyPicker );
		growthPickerDictionary.Add( "Dodge", grwDodgePicker );
		growthPickerDictionary.Add( "Speed", grwSpeedPicker );
		growthPickerDictionary.Add( "Reflexes", grwReflexesPicker );
		growthPickerDictionary.Add( "Counter Limit", grwCounterLimitPicker );
		growthPickerDictionary.Add( "Slash Res.", grwSlashResPicker );
		growthPickerDictionary.Add( "Pierce Res.", grwPierceResPicker );
		growthPickerDictionary.Add( "Crush Res.", grwCrushResPicker );
		growthPickerDictionary.Add( "Mental Res.", grwMentalResPicker );
		growthPickerDictionary.Add( "Heat Res.", grwHeatResPicker );
		growthPickerDictionary.Add( "Cold Res.", grwColdResPicker );
		growthPickerDictionary.Add( "Light Res.", grwLightResPicker );
		growthPickerDictionary.Add( "Shadow Res.", grwShadowResPicker );

		statPickerDictionary = new Dictionary<string, NumberPickerScript>();
		statPickerDictionary.Add( "Health", statHealthPicker );
		statPickerDictionary.Add( "Energy", statEnergyPicker );
		statPickerDictionary.Add( "Strength", statStrengthPicker );
		statPickerDictionary.Add( "Psy", statPsyPicker );
		statPickerDictionary.Add( "Accuracy", statAccuracyPicker );
		statPickerDictionary.Add( "Dodge", statDodgePicker );
		statPickerDictionary.Add( "Speed", statSpeedPicker );
		statPickerDictionary.Add( "Reflexes", statReflexesPicker );
		statPickerDictionary.Add( "Counter Limit", statCounterLimitPicker );
		statPickerDictionary.Add( "Slash Res.", statSlashResPicker );
		statPickerDictionary.Add( "Pierce Res.", statPierceResPicker );
		statPickerDictionary.Add( "Crush Res.", statCrushResPicker );
		statPickerDictionary.Add( "Mental Res.", statMentalResPicker );
		statPickerDictionary.Add( "Heat Res.", statHeatResPicker );
		statPickerDictionary.Add( "Cold Res.", statColdResPicker );
		statPickerDictionary.Add( "Light Res.", statLightResPicker );
		statPickerDictionary.Add( "Shadow Res.", statShadowResPicker );
		statPickerDictionary.Add( "Level", statLevelPicker );
		statPickerDictionary.Add( "Experience", statExperiencePicker );
		statPickerDictionary.Add( "Leadership", statLeadershipPicker );
		statPickerDictionary.Add( "Aptitude", statAptitudePicker );
		statPickerDictionary.Add( "Stat Gain", statStatGainPicker );
		statPickerDictionary.Add( "Salary", statSalaryPicker );
		statPickerDictionary.Add( "Perception", statPerceptionPicker );
		statPickerDictionary.Add( "Appetite", statAppetitePicker );
		statPickerDictionary.Add( "Morale", statMoralePicker );
		statPickerDictionary.Add( "Poison Res.", statPoisonResPicker );
	}

	//gets populated with fields in an order; when we focusOnNextInputField we'll cycle through these lists
	private List<TMP_InputField> pronounFields = new List<TMP_InputField>();
	private List<TMP_InputField> nameFields = new List<TMP_InputField>();
	private List<TMP_InputField> skillmasteryField0s = new List<TMP_InputField>();
	private List<TMP_InputField> invCounterFields = new List<TMP_InputField>();
	private List<TMP_InputField> atkBarkFields = new List<TMP_InputField>();
	private List<TMP_InputField> healBarkFields = new List<TMP_InputField>();
	private List<TMP_InputField> buildBarkFields = new List<TMP_InputField>();
	private List<TMP_InputField> victoryBarkFields = new List<TMP_InputField>();
	/// <summary>
	/// Tab-cycle groups; a field cycles only within the group it belongs to, and fields in no group
	/// are skipped by Tab.
	/// </summary>
	private List<List<TMP_InputField>> fieldSets = new List<List<TMP_InputField>>();
	/// <summary>
	/// Rebuilds every group from scratch, so calling it again does not duplicate entries.
	/// </summary>
	void populateInputFieldLists() {
		fieldSets = new List<List<TMP_InputField>>();

		pronounFields = new List<TMP_InputField>();
		pronounFields.Add( himerField );
		pronounFields.Add( hiserField );
		pronounFields.Add( hesheField );
		nameFields = new List<TMP_InputField>();
		nameFields.Add( firstNameField );
		nameFields.Add( lastNameField );
		skillmasteryField0s = new List<TMP_InputField>();
		// Tab order in this group runs from the first mastery field to skills, tags and skill
		// progression, then wraps; the other six mastery fields are not in the cycle.
		skillmasteryField0s.Add( masteryField0 );
		skillmasteryField0s.Add( skillsField );
		skillmasteryField0s.Add( tagsField );
		skillmasteryField0s.Add( skillProgressionField );
		invCounterFields = new List<TMP_InputField>();
		invCounterFields.Add( invField );
		invCounterFields.Add( counterattacksField );
		invCounterFields.Add( onDeathAttackField );
		atkBarkFields = new List<TMP_InputField>();
		atkBarkFields.Add( attackBark1Field );
		atkBarkFields.Add( attackBark2Field );
		atkBarkFields.Add( attackBark3Field );
		healBarkFields = new List<TMP_InputField>();
		healBarkFields.Add( healBark1Field );
		healBarkFields.Add( healBark2Field );
		healBarkFields.Add( healBark3Field );
		buildBarkFields = new List<TMP_InputField>();
		buildBarkFields.Add( buildBark1Field );
		buildBarkFields.Add( buildBark2Field );
		buildBarkFields.Add( buildBark3Field );
		victoryBarkFields = new List<TMP_InputField>();
		victoryBarkFields.Add( victoryBark1Field );
		victoryBarkFields.Add( victoryBark2Field );
		victoryBarkFields.Add( victoryBark3Field );

		// Group order only decides which group is searched first; a field normally belongs to one
		// group.
		fieldSets.Add( pronounFields );
		fieldSets.Add( nameFields );
		fieldSets.Add( skillmasteryField0s );
		fieldSets.Add( invCounterFields );
		fieldSets.Add( atkBarkFields );
		fieldSets.Add( healBarkFields );
		fieldSets.Add( buildBarkFields );
		fieldSets.Add( victoryBarkFields );
	}

	/// <summary>
	/// Finds the first focused field across all groups and activates the next field in its group,
	/// wrapping from last to first. For example, Tab in hesheField (index 2 of 3) moves to
	/// himerField. If no listed field has focus, nothing happens.
	/// </summary>
	void focusOnNextInputField() {
		Logger.Log( "   detected Tab press with dialogue editor inactive! focusing on next input field..." );
		for ( int i=0; i < fieldSets.Count; i++ ) {
			bool breakAfter = false;
			for ( int j=0; j < fieldSets[ i ].Count; j++ ) {
				if ( fieldSets[ i ][ j ].isFocused ) {
					if ( j < fieldSets[ i ].Count - 1 ) {
						fieldSets[ i ][ j + 1 ].ActivateInputField();
					} else {
						fieldSets[ i ][ 0 ].ActivateInputField();
					}
					breakAfter = true;
					break;
				}
			}
			if ( breakAfter ) {
				break;
			}
		}
	}

	/// <summary>
	/// Gathers the Inspector buttons into lists so paging code can address button i; list order
	/// decides which button shows which entry.
	/// </summary>
	void assignButtons () {
		classButtons = new List<Button>();
		classButtons.Add( classBtn1 );
		classButtons.Add( classBtn2 );
		classButtons.Add( classBtn3 );
		classButtons.Add( classBtn4 );
		classButtons.Add( classBtn5 );
		classButtons.Add( classBtn6 );
		classButtons.Add( classBtn7 );
		classButtons.Add( classBtn8 );
		classButtons.Add( classBtn9 );
		classButtons.Add( classBtn10 );
		classButtons.Add( classBtn11 );
		classButtons.Add( classBtn12 );
		classButtons.Add( classBtn13 );
		classButtons.Add( classBtn14 );
		classButtons.Add( classBtn15 );
		classButtons.Add( classBtn16 );
		classButtons.Add( classBtn17 );
		classButtons.Add( classBtn18 );
		classButtons.Add( classBtn19 );
		classButtons.Add( classBtn20 );
		classButtons.Add( classBtn21 );
		classButtons.Add( classBtn22 );
		classButtons.Add( classBtn23 );
		classButtons.Add( classBtn24 );
		classesPerPage = classButtons.Count; //A little redundant, but saves on bugs. Setting this based on the count of the buttons we have allows us to control this based on the buttonlist
		
		// Must hold exactly skillsPerPage buttons, because configureSkillButtons indexes it from 0
		// to skillsPerPage-1.
		skillButtons = new List<Button>();
		skillButtons.Add( skillBtn0 );
		skillButtons.Add( skillBtn1 );
		skillButtons.Add( skillBtn2 );
		skillButtons.Add( skillBtn3 );
		skillButtons.Add( skillBtn4 );
		skillButtons.Add( skillBtn5 );
		skillButtons.Add( skillBtn6 );
		skillButtons.Add( skillBtn7 );
		skillButtons.Add( skillBtn8 );
		skillButtons.Add( skillBtn9 );
		skillButtons.Add( skillBtn10 );
		skillButtons.Add( skillBtn11 );
		skillButtons.Add( skillBtn12 );
		skillButtons.Add( skillBtn13 );
		skillButtons.Add( skillBtn14 );
		skillButtons.Add( skillBtn15 );
		skillButtons.Add( skillBtn16 );
		skillButtons.Add( skillBtn17 );
		skillButtons.Add( skillBtn18 );
		skillButtons.Add( skillBtn19 );
		skillButtons.Add( skillBtn20 );
		skillButtons.Add( skillBtn21 );
		skillButtons.Add( skillBtn22 );
		skillButtons.Add( skillBtn23 );
		skillButtons.Add( skillBtn24 );
		skillButtons.Add( skillBtn25 );
		skillButtons.Add( skillBtn26 );

		// Must also hold skillsPerPage buttons, since configureSkillProgressionButtons uses the
		// same page size.
		skillProgressionButtons = new List<Button>();
		skillProgressionButtons.Add( skillProgressionBtn0 );
		skillProgressionButtons.Add( skillProgressionBtn1 );
		skillProgressionButtons.Add( skillProgressionBtn2 );
		skillProgressionButtons.Add( skillProgressionBtn3 );
		skillProgressionButtons.Add( skillProgressionBtn4 );
		skillProgressionButtons.Add( skillProgressionBtn5 );
		skillProgressionButtons.Add( skillProgressionBtn6 );
		skillProgressionButtons.Add( skillProgressionBtn7 );
		skillProgressionButtons.Add( skillProgressionBtn8 );
		skillProgressionButtons.Add( skillProgressionBtn9 );
		skillProgressionButtons.Add( skillProgressionBtn10 );
		skillProgressionButtons.Add( skillProgressionBtn11 );
		skillProgressionButtons.Add( skillProgressionBtn12 );
		skillProgressionButtons.Add( skillProgressionBtn13 );
		skillProgressionButtons.Add( skillProgressionBtn14 );
		skillProgressionButtons.Add( skillProgressionBtn15 );
		skillProgressionButtons.Add( skillProgressionBtn16 );
		skillProgressionButtons.Add( skillProgressionBtn17 );
		skillProgressionButtons.Add( skillProgressionBtn18 );
		skillProgressionButtons.Add( skillProgressionBtn19 );
		skillProgressionButtons.Add( skillProgressionBtn20 );
		skillProgressionButtons.Add( skillProgressionBtn21 );
		skillProgressionButtons.Add( skillProgressionBtn22 );
		skillProgressionButtons.Add( skillProgressionBtn23 );
		skillProgressionButtons.Add( skillProgressionBtn24 );
		skillProgressionButtons.Add( skillProgressionBtn25 );
		skillProgressionButtons.Add( skillProgressionBtn26 );

		// Must hold itemsPerPage buttons, because configureInvButtons indexes it from 0 to
		// itemsPerPage-1.
		invButtons = new List<Button>();
		invButtons.Add( itemBtn1 );
		invButtons.Add( itemBtn2 );
		invButtons.Add( itemBtn3 );
		invButtons.Add( itemBtn4 );
		invButtons.Add( itemBtn5 );
		invButtons.Add( itemBtn6 );
		invButtons.Add( itemBtn7 );
		invButtons.Add( itemBtn8 );
		invButtons.Add( itemBtn9 );
		invButtons.Add( itemBtn10 );
		invButtons.Add( itemBtn11 );
		invButtons.Add( itemBtn12 );
		invButtons.Add( itemBtn13 );
		invButtons.Add( itemBtn14 );
		invButtons.Add( itemBtn15 );
		invButtons.Add( itemBtn16 );
		invButtons.Add( itemBtn17 );
		invButtons.Add( itemBtn18 );
		invButtons.Add( itemBtn19 );
		invButtons.Add( itemBtn20 );
		invButtons.Add( itemBtn21 );
		invButtons.Add( itemBtn22 );
		invButtons.Add( itemBtn23 );
		invButtons.Add( itemBtn24 );
		invButtons.Add( itemBtn25 );
		invButtons.Add( itemBtn26 );
		invButtons.Add( itemBtn27 );
	}
	
	/// <summary>
	/// The list order here defines which characterLibrary entry each load button shows.
	/// </summary>
	void populateCharButtonList( ) {
		if ( charButtons.Count == 0 ) { //don't want to reset with each time someone goes to the load screen
			charButtons.Add( charBtn0 );
			charButtons.Add( charBtn1 );
			charButtons.Add( charBtn2 );
			charButtons.Add( charBtn3 );
			charButtons.Add( charBtn4 );
			charButtons.Add( charBtn5 );
			charButtons.Add( charBtn6 );
			charButtons.Add( charBtn7 );
			charButtons.Add( charBtn8 );
			charButtons.Add( charBtn9 );
			charButtons.Add( charBtn10 );
			charButtons.Add( charBtn11 );
			charButtons.Add( charBtn12 );
			charButtons.Add( charBtn13 );
			charButtons.Add( charBtn14 );
			charButtons.Add( charBtn15 );
			charButtons.Add( charBtn16 );
			charButtons.Add( charBtn17 );
			charButtons.Add( charBtn18 );
			charButtons.Add( charBtn19 );
			charButtons.Add( charBtn20 );
			charButtons.Add( charBtn21 );
			charButtons.Add( charBtn22 );
			charButtons.Add( charBtn23 );
			charButtons.Add( charBtn24 );
			charButtons.Add( charBtn25 );
			charButtons.Add( charBtn26 );
			charButtons.Add( charBtn27 );
			charButtons.Add( charBtn28 );
			charButtons.Add( charBtn29 );
			charButtons.Add( charBtn30 );
			charButtons.Add( charBtn31 );
		}
	}

	void buildSkillLibrary() {
		Logger.Log( "running buildSkillLibrary()" );
		if ( Util.skillLibrary.Count == 0 ) { //don't want to reset with each time someone goes to the create skill screen
			Logger.Log( "   ran GetComponent looking for LoadXML class; xmlLoader = " + xmlLoader );
			// Joins the campaign's Attacks XML path and a second location with "|" into one
			// argument, then converts the parsed dictionaries into Util.skillLibrary.
			xmlLoader.loadXMLFrom( Util.getPathForCampaignXML( Util.currCampaign, "Attacks", "" ) + "|XML/Attacks" );
			Util.convertDictionariesToSkillList( xmlLoader.parsedDataDictionary );
		}
	}

	/// <summary>
	/// Rereads the campaign's PremadeUnits into new lists, so after a save the load window and
	/// loadID lookups see the updated file.
	/// </summary>
	void buildUnitLibrary( ) {
		Logger.Log( "running buildUnitLibrary()" );
		characterLibrary = new List<Dictionary<string, string>>();
		objectLibrary = new List<Dictionary<string, string>>();
		xmlLoader.loadXMLFrom( Util.getPathForCampaignXML( Util.currCampaign, "PremadeUnits", "" ) + "|XML/PremadeUnits" );
		for ( int i=0; i < xmlLoader.parsedDataDictionary.Count; i++ ) {
			// Entries without a category attribute are left out of both lists.
			if ( xmlLoader.parsedDataDictionary[ i ].ContainsKey( "category" ) ) {
				if ( xmlLoader.parsedDataDictionary[ i ][ "category" ] == "character" ) {
					characterLibrary.Add( xmlLoader.parsedDataDictionary[ i ] );
				} 
				else {
					objectLibrary.Add( xmlLoader.parsedDataDictionary[ i ] );
				}
			}
		}
	}

	/// <summary>
	/// Loaded once per component; later calls keep the existing list.
	/// </summary>
	void buildNonGeneratedItemsList() {
		if ( nonGeneratedItems.Count == 0 ) { //don't want to reset with each time
			nonGeneratedItems = ItemGen.getAllNonGeneratedItems();
		}
	}
	#endregion
	
	#region character buttons
	/// <summary>
	/// Starts the manual wizard. With unsaved changes and no bypass, it only opens the confirm
	/// window in "making" mode and returns; proceed later calls back here with the bypass set.
	/// </summary>
	public void newCharacter() {
		Logger.Log( "running newCharacter() in CreateCharacterScript" );
		if ( unsavedChanges && !ignoreUnsavedChanges ) {
			showSaveAndNewCharWindow( "making" );
			return;
		}
		// Clear the one-shot bypass now that it has been used.
		ignoreUnsavedChanges = false;
		savedText.text = "";
		// A fresh blank unit defaults to a unique character; chooseUniqueVsGeneric overwrites
		// isGeneric at the first step.
		unitData = Util.formatNewUnitData();
		unitData.isGeneric = false; //generic character structure is unusual, so we want to default to unique character at the start
		unitData.category = "character";
		// The new unit is incomplete, so saving is disabled and growths and stats will be
		// generated when their windows open.
		editingCompleteCharacter = false;
		creatingRandomCharacter = false;
		needToGeneratePortrait = true;
		charNameText.text = "";
		firstNameField.text = "";
		lastNameField.text = "";
		himerField.text = "";
		hiserField.text = "";
		hesheField.text = "";
		invField.text = "";
		counterattacksField.text = "";
		onDeathAttackField.text = "";
		// Each clear…Barks call also removes that bark type from the new unitData and closes its
		// yes/no window.
		clearAttackBarks();
		clearBuildBarks();
		clearDefeatBarks();
		clearDeploymentBarks();
		clearHealBarks();
		clearVictoryBarks();
		hideCharScreen();
		resetCanvasGroups();
		showUniqueVsGenericWindow();
		// Reset last, because the clears and window changes above are not edits by the player.
		unsavedChanges = false;
	}

	/// <summary>
	/// Uses the same guard as newCharacter in "generating" mode, then opens the options window. No
	/// unit is created here; confirmGenerateChar writes isGeneric into the current unit before
	/// generateCharacter replaces it.
	/// </summary>
	public void randomCharacter() {
		if ( unsavedChanges && !ignoreUnsavedChanges ) {
			showSaveAndNewCharWindow( "generating" );
			return;
		}
		ignoreUnsavedChanges = false;
		playSound( "menuClick" );
		hideCharScreen();
		resetCanvasGroups();
		showGenerateRandomCharWindow();
		unsavedChanges = false;
	}
	
	public CheckBoxScript genGenericCheckBox;
	public CheckBoxScript permitHumanCharCheckBox;
	public CheckBoxScript permitLissitCharCheckBox;
	public CheckBoxScript permitSpiritCharCheckBox;
	public CheckBoxScript permitShadowlingCharCheckBox;
	public CheckBoxScript permitSpriggatCharCheckBox;
	public CheckBoxScript permitGolemCharCheckBox;
	public TMP_InputField genAtLevelField;
	public CanvasGroup generateRandomCharWindowCG;
	/// <summary>
	/// Shows the random-generation options; resetCanvasGroups hides it again.
	/// </summary>
	public void showGenerateRandomCharWindow() {
		generateRandomCharWindowCG.alpha = 1f;
		generateRandomCharWindowCG.interactable = true;
		generateRandomCharWindowCG.blocksRaycasts = true;
	}

	public void hideGenerateRandomCharWindow() {
		generateRandomCharWindowCG.alpha = 0f;
		generateRandomCharWindowCG.interactable = false;
		generateRandomCharWindowCG.blocksRaycasts = false;
	}

	/// <summary>
	/// Needs at least one species box ticked; otherwise it only plays an error sound. It builds the
	/// species list from the ticked boxes and reads a level range from genAtLevelField, using
	/// exactly level 1 when intRng.Parse rejects the text.
	/// </summary>
	public void confirmGenerateChar() {
		if ( permitHumanCharCheckBox.getState() || 
			 permitLissitCharCheckBox.getState() || 
			 permitSpiritCharCheckBox.getState() || 
			 permitShadowlingCharCheckBox.getState() || 
			 permitSpriggatCharCheckBox.getState() || 
			 permitGolemCharCheckBox.getState() ) {
			creatingRandomCharacter = true;
			// generateCharacter branches on this flag, so it must be set before the call.
			unitData.isGeneric = genGenericCheckBox.getState();
			List<string> permittedSpecies = new List<string>();
			if ( permitHumanCharCheckBox.getState() )
				permittedSpecies.Add( "Human" );
			if ( permitLissitCharCheckBox.getState() )
				permittedSpecies.Add( "Lissit" );
			if ( permitSpiritCharCheckBox.getState() )
				permittedSpecies.Add( "Spirit" );
			if ( permitShadowlingCharCheckBox.getState() )
				permittedSpecies.Add( "Shadowling" );
			if ( permitSpriggatCharCheckBox.getState() )
				permittedSpecies.Add( "Spriggat" );
			if ( permitGolemCharCheckBox.getState() )
				permittedSpecies.Add( "Golem" );
			if ( permittedSpecies.Count == 0 ) {
				permittedSpecies = Util.allSpecies;
			}
			intRng levelRange = new intRng(0, 0);
			if ( !levelRange.Parse( genAtLevelField.text ) ) {
				levelRange = new intRng( 1, 1 );
			}
			generateCharacter( permittedSpecies, levelRange );
			playSound( "menuSelect" );
		} else {
			playSound( "menuError" );
		}
	}

	/// <summary>
	/// Unique units come from the full generator with every material and a random int from 0-4.
	/// Their inventory is written to invField as a slash list with [E] on equipped items. Generic
	/// units get a random species and class, a level chosen from the range, and a placeholder name.
	/// In both cases the fields are refreshed, classInfo is looked up and the editor jumps to
	/// review with unsavedChanges set.
	/// </summary>
	void generateCharacter( List<string> permittedSpecies, intRng levelRange ) {
		Logger.Log( "running generateCharacter() in CreateCharacterScript; unitData.isGeneric = " + unitData.isGeneric + ", levelRange = " + levelRange + ", permittedSpecies = " + Util.concatenateStringList( permittedSpecies, ", " ) );
		if ( !unitData.isGeneric ) {
			isGenericPortrait = false;
			unitData = charGenerator.generateChar( permittedSpecies, levelRange.min, levelRange.max, "", "RANDOM", "", true, ItemGen.allMaterials, Util.getRandomInt( 0, 4 ), null, null, 0, 0, "", null );
			List<string> fieldInv = new List<string>();
			for ( int i=0; i < unitData.inventory.Count; i++ ) {
				Logger.Log( "   processing " + unitData.inventory[ i ].itemName + ", generatedFrom " + unitData.inventory[ i ].generatedFrom );
				string newName = "";
				// Items with an empty generatedFrom keep their own name; otherwise generatedFrom
				// is written. validateInvCounterattacks later passes these names to
				// ItemGen.generateItem.
				if ( unitData.inventory[ i ].generatedFrom == "" ) {
					newName = unitData.inventory[ i ].itemName; //we want this to use the name of the item instead of the generatedFrom name if possible
				} else {
					newName = unitData.inventory[ i ].generatedFrom;
				}
				// Equipped items get an "[E]" suffix, which the inventory validators strip and use
				// to mark the item equipped again.
				if ( unitData.isEquipped( unitData.inventory[ i ].itemID ) ) {
					newName += "[E]";
					Logger.Log( "     equipped! newName = " + newName );
				}
				fieldInv.Add( newName );
			}
			invField.text = Util.concatenateStringList( fieldInv, "/" );
		} else { //generic character generator is super basic!
			string newRace = Util.pickFromAmongStrings( permittedSpecies );
			string newClass = Util.pickClassAtRandom( newRace );
			isGenericPortrait = true;
			unitData = charGenerator.generateGeneric( "", "Either", "", newClass, newRace, "", false, "", 0, null, null, levelRange.ChooseFromRange(), 0, 0 );
			// charName has two parts: index 0 becomes a random title from the slash list and index
			// 1 becomes the class name.
			unitData.charName[ 0 ] = Util.pickFromString( "Bandit/Mercenary/Guardsman/Rebel/Conspirator/Noble/Royal/Imperial", '/' );
			unitData.charName[ 1 ] = unitData.charClass + "";
		}
		// Copies the new unit into every field before classInfo is refreshed; formatFieldsForUnit
		// does not read classInfo.
		formatFieldsForUnit();
		classInfo = Util.getCharClass( unitData.charClass );
		savedText.text = "";
		// The generated unit already has a portrait, so later visits to the portrait window keep
		// it.
		needToGeneratePortrait = false;
		creatingRandomCharacter = false;
		unsavedChanges = true;
		reviewCharacter();
	}

	/// <summary>
	/// Marks the character complete, which allows saving and stops growths and stats from being
	/// regenerated, then shows the character screen.
	/// </summary>
	void reviewCharacter() {
		editingCompleteCharacter = true;
		resetCanvasGroups();
		createCharScreen();
		// The review screen shows the name itself, so the header label is blanked; cancelButton
		// restores it when backing out.
		charNameText.text = "";
	}

	/// <summary>
	/// doingWhat is stored for proceed and inserted into the prompt; for example, "loading" gives
	/// "Save before loading a new character?". An incomplete character cannot be saved, so its
	/// prompt only offers abandoning it.
	/// </summary>
	void showSaveAndNewCharWindow( string doingWhat ) {
		saveAndNewCharMode = doingWhat;
		saveAndNewCharWindowText.text = "Save before " + doingWhat + " a new character?";
		saveAndNewCharWindowSubText.text = "(If you <b>don't</b> click Proceed, the current character will <b>not</b> be saved!)";
		if ( !editingCompleteCharacter ) {
			saveAndNewCharWindowText.text = "Current character is not saved! Abandon?";
			saveAndNewCharWindowSubText.text = "(If you click Proceed, the current character will <b>be abandoned</b>!)";
		}
		saveAndNewCharWindowCG.alpha = 1f;
		saveAndNewCharWindowCG.interactable = true;
		saveAndNewCharWindowCG.blocksRaycasts = true;
	}

	public void hideSaveAndNewCharWindow() {
		saveAndNewCharWindowCG.alpha = 0f;
		saveAndNewCharWindowCG.interactable = false;
		saveAndNewCharWindowCG.blocksRaycasts = false;
	}

	/// <summary>
	/// Proceed button: saves a complete character, abandons an incomplete one, then repeats the
	/// original request through proceed.
	/// </summary>
	public void saveAndProceed() {
		if ( editingCompleteCharacter ) {
			saveCharacter();
		}
		proceed(); //this function will hide this window later for us
	}

	/// <summary>
	/// Don't-save button of the new, generate and load prompt.
	/// </summary>
	public void cancelSaveAndBtn() {
		if ( editingCompleteCharacter ) { //the player chose not to save the existing character and just go on to the next one
			proceed();
		} else { //an incomplete character can't be left this way; just close the window
			hideSaveAndNewCharWindow();
		}
	}

	/// <summary>
	/// Sets the bypass before re-calling the stored action, so that action's unsaved-changes check
	/// lets it through once; the action then clears the bypass.
	/// </summary>
	public void proceed() {
		hideSaveAndNewCharWindow();
		ignoreUnsavedChanges = true;
		if ( saveAndNewCharMode == "making" ) {
			newCharacter();
		} else if ( saveAndNewCharMode == "generating" ) {
			randomCharacter();
		} else if ( saveAndNewCharMode == "loading" ) {
			showLoadCharWindow();
		}
	}

	/// <summary>
	/// The wording switches to abandoning when the character is incomplete, matching what
	/// saveAndGoToCampaignEditor will do with it.
	/// </summary>
	private void showSaveAndExitWindow() {
		saveAndExitWindowCG.alpha = 1f;
		saveAndExitWindowCG.interactable = true;
		saveAndExitWindowCG.blocksRaycasts = true;
		saveAndExitWindowText.text = "Save before exiting?";
		saveAndExitWindowSubText.text = "(If you <b>don't</b> click Proceed, the current character will <b>not</b> be saved!)";
		if ( !editingCompleteCharacter ) {
			saveAndExitWindowText.text = "Current character is not saved! Abandon?";
			saveAndExitWindowSubText.text = "(If you click Proceed, the current character will <b>be abandoned</b>!)";
		}
	}

	private void hideSaveAndExitWindow() {
		saveAndExitWindowCG.alpha = 0f;
		saveAndExitWindowCG.interactable = false;
		saveAndExitWindowCG.blocksRaycasts = false;
	}

	/// <summary>
	/// Leaves at once when nothing is unsaved; otherwise asks first. The hourglass cursor shows
	/// while the next scene loads.
	/// </summary>
	public void exitEditor() {
		if ( !unsavedChanges ) {
			changeCursor( "Hourglass" );
			goToCampaignEditor();
		} else {
			showSaveAndExitWindow();
		}
	}

	/// <summary>
	/// Proceed button of the exit prompt: saves a complete character, abandons an incomplete one,
	/// then leaves.
	/// </summary>
	public void saveAndGoToCampaignEditor() {
		changeCursor( "Hourglass" );
		if ( editingCompleteCharacter ) {
			saveCharacter();
		}
		goToCampaignEditor();
	}

	/// <summary>
	/// Don't-save button of the exit prompt: a complete character is left unsaved and the editor
	/// exits, while for an incomplete one the button only closes the prompt.
	/// </summary>
	public void cancelSaveAndExitBtn() { 
		if ( editingCompleteCharacter ) {
			changeCursor( "Hourglass" );
			goToCampaignEditor();
		} else {
			hideSaveAndExitWindow();
		}
	}

	/// <summary>
	/// Loads the scene by name, so a scene named "Campaign Editor" must be in the build settings.
	/// </summary>
	public void goToCampaignEditor() {
		hideSaveAndExitWindow();
		playSound( "menuClick" );
		SceneManager.LoadScene( "Campaign Editor" );
	}
	
	/// <summary>
	/// First wizard step. The back button is tinted reddedOut because cancelButton has no earlier
	/// step to return to from here.
	/// </summary>
	private void showUniqueVsGenericWindow() {
		resetCanvasGroups();
		backBtn.image.color = reddedOut;
		speciesDescription.text = "";
		if ( creatingRandomCharacter ) {
			uniqueVsGeneratedText.text = "Generate a random unique character, or a generic unit type?";
		} else {
			uniqueVsGeneratedText.text = "Are you creating a unique character, or a generic unit type?";
		}
		uniqueVsGenericWindowCG.alpha = 1f;
		uniqueVsGenericWindowCG.blocksRaycasts = true;
		uniqueVsGenericWindowCG.interactable = true;
	}
		
	/// <summary>
	/// Any value other than "Unique" counts as generic. Random generation ends its path here; the
	/// manual wizard moves on to species.
	/// </summary>
	public void chooseUniqueVsGeneric( string choice ) {
		playSound( "menuClick" );
		if ( choice == "Unique" ) {
			unitData.isGeneric = false;
			isGenericPortrait = false;
		} else {
			unitData.isGeneric = true;
			isGenericPortrait = true;
		}
		unsavedChanges = true;
		if ( !creatingRandomCharacter ) {
			showSpeciesWindow();
		}
	}
	
	private void showSpeciesWindow() {
		resetCanvasGroups();
		speciesDescription.text = "";
		speciesWindowCG.alpha = 1f;
		speciesWindowCG.blocksRaycasts = true;
		speciesWindowCG.interactable = true;
	}
	
	/// <summary>
	/// The text comes from Util.getSpeciesDescription for the name passed in.
	/// </summary>
	public void describeSpecies( string speciesName ) {
		speciesDescription.text = Util.getSpeciesDescription( speciesName );
	}
		
	/// <summary>
	/// Switching to a different species marks the portrait for regeneration. The move type is
	/// derived from the new species and gender list. The species' light settings are copied only
	/// when it defines selfLight, so otherwise the unit's current light stays.
	/// </summary>
	public void chooseSpecies( string speciesName  ) {
		playSound( "menuClick" );
		if ( unitData.raceAndGender.Count > 0 && unitData.raceAndGender[ 0 ] != speciesName ) {
			needToGeneratePortrait = true; //if we switched the species, we should generate a new portrait for the character
		}
		unitData.raceAndGender[ 0 ] = speciesName;
		unitData.moveType = charGenerator.generateMoveType( unitData.raceAndGender );
		unitData.defaultMoveType = unitData.moveType;
		Species speciesInfo = Util.getSpecies( speciesName );
		if ( speciesInfo.selfLight != null ) {
			unitData.selfLight = speciesInfo.selfLight;
			unitData.selfLightAnim = speciesInfo.selfLightAnim;
		}
		unsavedChanges = true;
		showClassWindow();
	}
	
	/// <summary>
	/// Lists base classes (level argument -1) and promoted classes (999), sorts each list
	/// alphabetically, joins them through Util.combineStringLists, then lays out the buttons.
	/// </summary>
	private void showClassWindow() {
		resetCanvasGroups();
		classDescription.text = "";
		spritePreview.enabled = false;
		classWindowCG.alpha = 1f;
		classWindowCG.blocksRaycasts = true;
		classWindowCG.interactable = true;
		possibleClasses = charGenerator.getPotentialClasses( unitData.raceAndGender, null, new List<string>(), -1 );
		possibleClasses.Sort();
		List<string> promotedClasses = charGenerator.getPotentialClasses( unitData.raceAndGender, null, new List<string>(), 999 );
		promotedClasses.Sort();
		possibleClasses = Util.combineStringLists( possibleClasses, promotedClasses );
		Logger.Log( "possibleClasses = " + Util.concatenateStringList( possibleClasses, "," ) );
		updateClassButtons();
	}

	/// <summary>
	/// The page count is the float quotient rounded up; for example, 30 classes over 24 buttons
	/// gives 1.25, so 2 pages. With fewer than 2 pages the picker is hidden and the page reset to
	/// 0. Button i shows class classPage*classesPerPage+i, and buttons past the end are
	/// deactivated.
	/// </summary>
	private void updateClassButtons() {
		Logger.Log( "running updateClassButtons() in CreateCharacterScript" );
		int totalClasses = possibleClasses.Count;
		Logger.Log( "   totalClasses = " + totalClasses + "; classesPerPage = " + classesPerPage + "; Mathf.CeilToInt( totalClasses / classesPerPage ) = " + Mathf.CeilToInt( (float)totalClasses / (float)classesPerPage ) );
		totalClassPages = Mathf.CeilToInt( (float)totalClasses / (float)classesPerPage ); //rounds totalClassPages up if there's a remainder
		classPagePicker.passData( classPage, "0-" + totalClassPages, 5, "Next", "Prev." );
		Logger.Log( "      totalClassPages = " + totalClassPages );
		if ( totalClassPages < 2 ) {
			classPagePicker.hide();
			classPage = 0;
		} else {
			classPagePicker.show();
		}
		int firstClassToLoadOnPage = classPage * classesPerPage;
		Logger.Log( "running updateClassButtons() in CreateCharacterScript" );
		for ( int i=0; i < classButtons.Count; i++ ) {
			int newClassNum = firstClassToLoadOnPage + i;
			if ( newClassNum < possibleClasses.Count ) {
				classButtons[ i ].gameObject.SetActive( true );
				TextMeshProUGUI childText = classButtons[ i ].GetComponentInChildren<TextMeshProUGUI>();
				if ( childText != null ) {
					childText.text = possibleClasses[ newClassNum ];
				}
			} else {
				classButtons[ i ].gameObject.SetActive( false );
			}
		}
	}

	/// <summary>
	/// The picker holds the page number; this copies it and lays the buttons out again.
	/// </summary>
	public void incrementClassPage() {
		classPage = classPagePicker.getValue();
		updateClassButtons();
	}

	/// <summary>
	/// Maps the button to a class index the same way updateClassButtons does; for example, page 1
	/// button 3 is index 27.
	/// </summary>
	public void describeClass( int btnNum ) {
		int newClassNum = classPage * classesPerPage + btnNum;
		string className = possibleClasses[ newClassNum ];
		if ( Util.isStringInList( possibleClasses, className ) ) {
			classDescription.text = Util.getClassDescription( className );
			previewSprite( className );
		} else {
			classDescription.text = "Not available to " + unitData.raceAndGender[ 0 ] + " characters.";
			spritePreview.enabled = false;
		}
	}

	/// <summary>
	/// Builds the preview path "Units/Sprite Sheets/&lt;set&gt;/&lt;map&gt;_Rest". The set is the
	/// class sprite set with underscores removed. The map name is looked up again with a gender
	/// chosen at random from the species' sprite genders, so the preview can change between calls.
	/// Resources.Load returns null for a missing path, which leaves the image empty.
	/// </summary>
	void previewSprite( string className ) {
		Logger.Log( "running previewSprite() in CreateCharacterScript; className = " + className + "; unitData.raceAndGender[ 0 ] = " + unitData.raceAndGender[ 0 ] );
		spritePreview.enabled = true;
		string spriteSet = charGenerator.getSpriteSetForClassName( className, new List<string>() { unitData.raceAndGender[ 0 ], "" } ).Replace( "_", "" );
		string gender = Util.pickFromAmongStrings( charGenerator.getSpriteGendersFromSpecies( unitData.raceAndGender[ 0 ] ) );
		string spriteMapName = charGenerator.getSpriteSetForClassName( className, new List<string>() { unitData.raceAndGender[ 0 ], gender } );
		string previewPath = "Units/Sprite Sheets/" + spriteSet + "/" + spriteMapName + "_Rest";
		Logger.Log( "   genderAbbrev = " + gender + "; loadingFrom = " + previewPath );
		spritePreview.sprite = Resources.Load<Sprite>( previewPath );
	}
	
	/// <summary>
	/// Records the class, base class, default skill animation and move sound. Golems skip the
	/// gender step: their gender is forced to "None" and the sprite set is derived at once. Generic
	/// golems get a generated portrait and go straight to naming, unique golems go to the portrait
	/// editor, and every other species goes to the gender window.
	/// </summary>
	public void chooseClass( int btnNum ) {
		int newClassNum = classPage * classesPerPage + btnNum;
		string className = possibleClasses[ newClassNum ];
		Logger.Log( "running chooseClass() in CreateCharacterScript; className = " + className + "; possibleClasses.Count = " + possibleClasses.Count );
		if ( Util.isStringInList( possibleClasses, className ) ) {
			playSound( "menuClick" );
			classInfo = Util.getCharClass( className );
			if ( unitData.charClass != null ) {
				// Only these species' portraits depend on class, so only for them does changing
				// class force a new portrait.
				if ( unitData.raceAndGender[ 0 ] == "Human" || unitData.raceAndGender[ 0 ] == "Lissit" || unitData.raceAndGender[ 0 ] == "Spriggat" ) {
					if ( unitData.charClass != className ) {
						needToGeneratePortrait = true; //if we switched the class, we should generate a new portrait for the character
					}
				}
			}
			unitData.charClass = className;
			unitData.baseClass = className;
			unitData.defaultSkillAnim = charGenerator.getDefaultSkillAnim( className );
			unitData.moveSound = charGenerator.generateMoveSound( unitData.raceAndGender, className );
			if ( unitData.raceAndGender[ 0 ] == "Golem" ) { //Golems do not use genders for class gen
				unitData.raceAndGender[ 1 ] = "None";
				unitData.spriteSet = charGenerator.generateSpriteSet( classInfo, unitData.raceAndGender );
				if ( unitData.isGeneric ) {
					isGenericPortrait = true;
					unitData.portrait = charGenerator.generatePortrait( new List<string> { "Random", "Name" }, classInfo, new List<string>( unitData.raceAndGender ), isGenericPortrait );
					portraitScript.newPortrait( unitData.portrait, unitData.defaultFacialExpression, "Red" );
					showNameWindow();
				} else {
					showPortraitWindow();
				}
			} else {
				showGenderWindow();
			}
			unsavedChanges = true;
		} else {
			playSound( "menuError" );
			classDescription.text = className + " is not a valid class for " + unitData.raceAndGender[ 0 ] + " characters!";
			Logger.Log( "    possibleClasses = " + Util.concatenateStringList( possibleClasses, ", ", true, 0 ) );
		}
	}
	
	/// <summary>
	/// Pronoun fields in this window are read when a gender button is pressed.
	/// </summary>
	private void showGenderWindow() {
		resetCanvasGroups();
		genderWindowCG.alpha = 1f;
		genderWindowCG.blocksRaycasts = true;
		genderWindowCG.interactable = true;
	}
	
	/// <summary>
	/// Pronouns must be given in all three fields or in none; a partial set shows an error and
	/// leaves the gender unchanged. A full set is stored in raceAndGender[3] joined with "/"; for
	/// example, "them", "their", "they" gives "them/their/they". Generic units and gender "Either"
	/// get a generated portrait and skip to naming; others go to the portrait editor.
	/// </summary>
	public void chooseGender( string gender ) {
		Logger.Log( "running chooseGender() in CreateCharacterScript; gender = " + gender );
		bool goodToProceed = false;
		if ( himerField.text == "" && hiserField.text == "" && hesheField.text == "" ) {
			goodToProceed = true;
			unitData.raceAndGender[ 3 ] = "";
		} else if ( himerField.text != "" && hiserField.text != "" && hesheField.text != "" ) { //game will ignore if we don't put anything in; if we do, it needs to be a full set
			goodToProceed = true;
			unitData.raceAndGender[ 3 ] = himerField.text + "/" + hiserField.text + "/" + hesheField.text;
		} else {
			pronounsErrorText.text = "Enter pronouns in all 3 fields, or else leave them all blank!";
			playSound( "menuError" );
		}
		if ( goodToProceed ) {
			pronounsErrorText.text = "";
			playSound( "menuClick" );
			if ( unitData.raceAndGender.Count > 1 && unitData.raceAndGender[ 1 ] != gender ) {
				needToGeneratePortrait = true; //if we switched the gender, we should generate a new portrait for the character
			}
			unitData.raceAndGender[ 1 ] = gender;
			// The sprite set depends on gender, so it is derived again after each gender choice.
			unitData.spriteSet = charGenerator.generateSpriteSet( classInfo, unitData.raceAndGender );
			if ( unitData.isGeneric || unitData.raceAndGender[ 1 ] == "Either" ) {
				isGenericPortrait = true;
				// A copy is passed so the stored gender stays "Either" while the portrait is built
				// for one concrete gender.
				List<string> raceAndGender = new List<string>( unitData.raceAndGender );
				if ( unitData.raceAndGender[ 1 ] == "Either" ) {
					raceAndGender[ 1 ] = Util.pickFromAmongStrings( new List<string> { "Male", "Female" } ); //can't have both
				}
				unitData.portrait = charGenerator.generatePortrait( new List<string> { "Random", "Name" }, classInfo, raceAndGender, isGenericPortrait );
				portraitScript.newPortrait( unitData.portrait, unitData.defaultFacialExpression, "Red" );
				showNameWindow();
			} else {
				showPortraitWindow();
			}
		}
		unsavedChanges = true;
	}

	/// <summary>
	/// Builds a new portrait only when flagged, then reloads element limits and picker values
	/// before showing the window and the portrait.
	/// </summary>
	private void showPortraitWindow() {
		resetCanvasGroups();
		if ( needToGeneratePortrait ) {
			unitData.portrait = charGenerator.generatePortrait( new List<string> { "Random", "Name" }, classInfo, unitData.raceAndGender, isGenericPortrait );
			portraitScript.newPortrait( unitData.portrait, unitData.defaultFacialExpression, "Blue" );
			needToGeneratePortrait = false;
		}
		portraitMaximums = Util.getPortraitMaximums( unitData.raceAndGender, unitData.charClass, isGenericPortrait, isUniquePortrait );
		updatePortraitUINums();
		portraitWindowCG.alpha = 1f;
		portraitWindowCG.blocksRaycasts = true;
		portraitWindowCG.interactable = true;
		portraitCG.alpha = 1f;
	}

	/// <summary>
	/// Builds a new portrait using the current generic flag and refreshes the pickers; unlike
	/// rerollPortrait, it leaves both portrait flags as they are.
	/// </summary>
	public void genericPortrait() { 
		unitData.portrait = charGenerator.generatePortrait( new List<string> { "Random", "Name" }, classInfo, unitData.raceAndGender, isGenericPortrait );
		portraitScript.newPortrait( unitData.portrait, unitData.defaultFacialExpression, "Red" );
		portraitMaximums = Util.getPortraitMaximums( unitData.raceAndGender, unitData.charClass, isGenericPortrait, isUniquePortrait );
		updatePortraitUINums();
		unsavedChanges = true;
	}
	
	private void updatePortraitUINums() { //updates the portrait element labels and pickers
		// Some species use the same slots for other parts: for Shadowlings nose holds hands, hair
		// holds smoke and hair 2 holds horns. The Spriggat branch leaves noseLabel as it was.
		if ( unitData.raceAndGender[ 0 ] == "Shadowling" ) {//there are some minor differences here
			noseLabel.text = "Hands:";
			hairLabel.text = "Smoke:";
			hair2Label.text = "Horns:";
		} else if ( unitData.raceAndGender[ 0 ] == "Spriggat" ) { //there are some minor differences here
			hairLabel.text = "Horn 1:";
			hair2Label.text = "Horn 2:";
		} else if ( unitData.raceAndGender[ 0 ] == "Lissit" ) { //there are some minor differences here
			noseLabel.text = "";
			hairLabel.text = "Spines:";
			hair2Label.text = "";
		} else {
			noseLabel.text = "Nose:";
			hairLabel.text = "Hair:";
			hair2Label.text = "";
		}
		// Picker values are read from the portrait's current element numbers, so they match
		// whatever portrait is shown.
		portraitNums = Util.getPortraitElementNums( unitData.portrait );
		// Palette pickers range from 0 and element pickers from 1, each up to the limit for the
		// current portrait.
		skinPalettePicker.passData( portraitNums[ "SkinPalette" ], "0-" + portraitMaximums[ "SkinPalette" ], 2, "Next", "Prev." );
		eyesPalettePicker.passData( portraitNums[ "EyePalette" ], "0-" + portraitMaximums[ "EyePalette" ], 2, "Next", "Prev." );
		hairPalettePicker.passData( portraitNums[ "HairPalette" ], "0-" + portraitMaximums[ "HairPalette" ], 2, "Next", "Prev." );
		headPicker.passData( portraitNums[ "Head" ], "1-" + portraitMaximums[ "Head" ], 5, "Next", "Prev." );
		hairPicker.passData( portraitNums[ "Hair" ], "1-" + portraitMaximums[ "Hair" ], 5, "Next", "Prev." );
		hair2Picker.passData( portraitNums[ "Hair 2" ], "1-" + portraitMaximums[ "Hair 2" ], 5, "Next", "Prev." );
		eyesPicker.passData( portraitNums[ "Eyes" ], "1-" + portraitMaximums[ "Eyes" ], 5, "Next", "Prev." );
		mouthPicker.passData( portraitNums[ "Mouth" ], "1-" + portraitMaximums[ "Mouth" ], 5, "Next", "Prev." );
		nosePicker.passData( portraitNums[ "Nose" ], "1-" + portraitMaximums[ "Nose" ], 5, "Next", "Prev." );
		// A limit of -1 means the element does not exist for this portrait, so its picker is
		// hidden.
		if ( portraitMaximums[ "SkinPalette" ] > -1 ) {
			skinPalettePicker.show();
		} else {
			skinPalettePicker.hide();
		}
		if ( portraitMaximums[ "EyePalette" ] > -1 ) {
			eyesPalettePicker.show();
		} else {
			eyesPalettePicker.hide();
		}
		if ( portraitMaximums[ "HairPalette" ] > -1 ) {
			hairPalettePicker.show();
		} else {
			hairPalettePicker.hide();
		}
		
		if ( portraitMaximums[ "Head" ] > -1 ) {
			headPicker.show();
		} else {
			headPicker.hide();
		}
		if ( portraitMaximums[ "Hair" ] > -1 ) {
			hairPicker.show();
		} else {
			hairPicker.hide();
		}
		if ( portraitMaximums[ "Hair 2" ] > -1 ) {
			hair2Picker.show();
		} else {
			hair2Picker.hide();
		}
		if ( portraitMaximums[ "Eyes" ] > -1 ) {
			eyesPicker.show();
		} else {
			eyesPicker.hide();
		}
		if ( portraitMaximums[ "Mouth" ] > -1 ) {
			mouthPicker.show();
		} else {
			mouthPicker.hide();
		}
		if ( portraitMaximums[ "Nose" ] > -1 ) {
			nosePicker.show();
		} else {
			nosePicker.hide();
		}
	}

	/// <summary>
	/// Copies the picker's new value and rebuilds that element's ID. For value 3 this gives
	/// "head3", "mouth3", "nose3" ("hands3" for Shadowlings), and "eye3L"/"eye3R" (Lissit and Golem
	/// set only eyeR to "eye3"). Spriggat horns become "horn3L"/"horn3R", Shadowling smoke and
	/// horns "smokeplume3"/"horns3", and other species' hair keeps the bare number. Element changes
	/// rerun assignPositionDataToPortrait for the class, and the last newPortrait call redraws
	/// unitData.portrait whichever branch ran.
	/// </summary>
	public void incrementPortraitElement( string elementName ) {
		if ( portraitMaximums[ elementName ] > -1 ) {
			playSound( "menuClick" );
			portraitNums[ elementName ] = portraitPickerDictionary[ elementName ].getValue();
			Logger.Log( "running incrementPortraitElement() in CreateCharacterScript for " + elementName + " element; new value = " + portraitNums[ elementName ] );
			// Palette choices only change the palette number on the portrait; element IDs are
			// untouched.
			if ( elementName == "SkinPalette" ) {
				unitData.portrait.skinPalette = portraitNums[ elementName ];
				PortraitValues tempPortrait = charGenerator.generatePortrait( new List<string> { "Random", "Name" }, classInfo, unitData.raceAndGender, isGenericPortrait );
				portraitScript.newPortrait( tempPortrait, "Blank", "Blue" );
			} else if ( elementName == "EyePalette" ) {
				unitData.portrait.eyePalette = portraitNums[ elementName ];
				PortraitValues tempPortrait = charGenerator.generatePortrait( new List<string> { "Random", "Name" }, classInfo, unitData.raceAndGender, isGenericPortrait );
				portraitScript.newPortrait( tempPortrait, "Blank", "Blue" );
			} else if ( elementName == "HairPalette" ) {
				unitData.portrait.hairPalette = portraitNums[ elementName ];
				PortraitValues tempPortrait = charGenerator.generatePortrait( new List<string> { "Random", "Name" }, classInfo, unitData.raceAndGender, isGenericPortrait );
				portraitScript.newPortrait( tempPortrait, "Blank", "Blue" );
			} else if ( elementName == "Head" ) {
				unitData.portrait.head.elementID = "head" + portraitNums[ elementName ];
				unitData.portrait = Util.assignPositionDataToPortrait( unitData.portrait, unitData.charClass );
			} else if ( elementName == "Hair" ) {
				unitData.portrait.hairHornsSpikes.elementID = portraitNums[ "Hair" ] + "";
				if ( unitData.raceAndGender[ 0 ] == "Spriggat" ) {
					unitData.portrait.hairHornsSpikes.elementID = "horn" + unitData.portrait.hairHornsSpikes.elementID + "L";
				} else if ( unitData.raceAndGender[ 0 ] == "Shadowling" ) {
					unitData.portrait.hairHornsSpikes.elementID = "smokeplume" + unitData.portrait.hairHornsSpikes.elementID;
				}
				unitData.portrait = Util.assignPositionDataToPortrait( unitData.portrait, unitData.charClass );
				Logger.Log( "     unitData.portrait.hairHornsSpikes.elementID = " + unitData.portrait.hairHornsSpikes.elementID );
			} else if ( elementName == "Hair 2" ) {
				unitData.portrait.hairHornsSpikes2.elementID = portraitNums[ "Hair 2" ] + "";
				if ( unitData.raceAndGender[ 0 ] == "Spriggat" ) {
					unitData.portrait.hairHornsSpikes2.elementID = "horn" + unitData.portrait.hairHornsSpikes2.elementID + "R";
				} else if ( unitData.raceAndGender[ 0 ] == "Shadowling" ) {
					unitData.portrait.hairHornsSpikes2.elementID = "horns" + unitData.portrait.hairHornsSpikes2.elementID;
				}
				unitData.portrait = Util.assignPositionDataToPortrait( unitData.portrait, unitData.charClass );
			} else if ( elementName == "Eyes" ) {
				if ( unitData.raceAndGender[ 0 ] == "Lissit" || unitData.raceAndGender[ 0 ] == "Golem" ) { //these use a single eye element without L and R
					unitData.portrait.eyeR.elementID = "eye" + portraitNums[ "Eyes" ];
				} else {
					unitData.portrait.eyeL.elementID = "eye" + portraitNums[ "Eyes" ] + "L";
					unitData.portrait.eyeR.elementID = "eye" + portraitNums[ "Eyes" ] + "R";
				}
				unitData.portrait = Util.assignPositionDataToPortrait( unitData.portrait, unitData.charClass );
			} else if ( elementName == "Mouth" ) {
				unitData.portrait.mouthSnout.elementID = "mouth" + portraitNums[ "Mouth" ];
				unitData.portrait = Util.assignPositionDataToPortrait( unitData.portrait, unitData.charClass );
			} else if ( elementName == "Nose" ) {
				if ( unitData.raceAndGender[ 0 ] == "Shadowling" ) {
					unitData.portrait.nose.elementID = "hands" + portraitNums[ "Nose" ];
				} else {
					unitData.portrait.nose.elementID = "nose" + portraitNums[ "Nose" ];
				}
				unitData.portrait = Util.assignPositionDataToPortrait( unitData.portrait, unitData.charClass );
			}
			Logger.Log( "     unitData.portrait.hairHornsSpikes.elementID = " + unitData.portrait.hairHornsSpikes.elementID + "; unitData.portrait.hairHornsSpikes.image = " + unitData.portrait.hairHornsSpikes.image );
			portraitScript.newPortrait( unitData.portrait, unitData.defaultFacialExpression, "Blue" );
			unsavedChanges = true;
		} else {
			playSound( "menuError" );
		}
	}

	/// <summary>
	/// The label shows the default expression stored on the unit, not the one currently previewed.
	/// </summary>
	public void showExpressionChooser() {
		playSound( "menuClick" );
		expressionChooserWindowCG.alpha = 1f;
		expressionChooserWindowCG.blocksRaycasts = true;
		expressionChooserWindowCG.interactable = true;
		defaultExpressionText.text = "(Current: " + unitData.defaultFacialExpression + ")";
	}

	public void previewExpression( string expressionName ) {
		portraitScript.newPortrait( unitData.portrait, expressionName, "Blue" ); //don't change unitData
	}
	
	/// <summary>
	/// Stores the chosen expression as the default for every later redraw and for saveCharacter.
	/// </summary>
	public void confirmExpression( string expressionName ) {
		unitData.defaultFacialExpression = expressionName;
		portraitScript.newPortrait( unitData.portrait, unitData.defaultFacialExpression, "Blue" );
		playSound( "menuClick" );
		expressionChooserWindowCG.alpha = 0f;
		expressionChooserWindowCG.blocksRaycasts = false;
		expressionChooserWindowCG.interactable = false;
		unsavedChanges = true;
	}

	/// <summary>
	/// The accessory lists depend on the current portrait, so they are rebuilt each time the window
	/// opens.
	/// </summary>
	public void showAccessoriesChooser() {
		playSound( "menuClick" );
		accessoriesWindowCG.alpha = 1f;
		accessoriesWindowCG.blocksRaycasts = true;
		accessoriesWindowCG.interactable = true;
		configureAccessories();
	}

	/// <summary>
	/// Rebuilds the four 8-button lists and the four accessory lists each time. Util.getAccessories
	/// filters by the portrait's race, gender and head element and by the unit's base class;
	/// entries of other types are ignored. Page counts use integer division; for example, 9
	/// necklace entries / 8 buttons = 1, so the necklace picker gets the range 0-1.
	/// </summary>
	private void configureAccessories() {
		necklaceBtns = new List<AccessoryBtnScript>();
		hairpieceBtns = new List<AccessoryBtnScript>();
		tattooBtns = new List<AccessoryBtnScript>();
		scarBtns = new List<AccessoryBtnScript>();
		necklaceBtns.Add( accessoryBtnNecklace0 );
		necklaceBtns.Add( accessoryBtnNecklace1 );
		necklaceBtns.Add( accessoryBtnNecklace2 );
		necklaceBtns.Add( accessoryBtnNecklace3 );
		necklaceBtns.Add( accessoryBtnNecklace4 );
		necklaceBtns.Add( accessoryBtnNecklace5 );
		necklaceBtns.Add( accessoryBtnNecklace6 );
		necklaceBtns.Add( accessoryBtnNecklace7 );
		hairpieceBtns.Add( accessoryBtnHairpiece0 );
		hairpieceBtns.Add( accessoryBtnHairpiece1 );
		hairpieceBtns.Add( accessoryBtnHairpiece2 );
		hairpieceBtns.Add( accessoryBtnHairpiece3 );
		hairpieceBtns.Add( accessoryBtnHairpiece4 );
		hairpieceBtns.Add( accessoryBtnHairpiece5 );
		hairpieceBtns.Add( accessoryBtnHairpiece6 );
		hairpieceBtns.Add( accessoryBtnHairpiece7 );
		tattooBtns.Add( accessoryBtnTattoo0 );
		tattooBtns.Add( accessoryBtnTattoo1 );
		tattooBtns.Add( accessoryBtnTattoo2 );
		tattooBtns.Add( accessoryBtnTattoo3 );
		tattooBtns.Add( accessoryBtnTattoo4 );
		tattooBtns.Add( accessoryBtnTattoo5 );
		tattooBtns.Add( accessoryBtnTattoo6 );
		tattooBtns.Add( accessoryBtnTattoo7 );
		scarBtns.Add( accessoryBtnScar0 );
		scarBtns.Add( accessoryBtnScar1 );
		scarBtns.Add( accessoryBtnScar2 );
		scarBtns.Add( accessoryBtnScar3 );
		scarBtns.Add( accessoryBtnScar4 );
		scarBtns.Add( accessoryBtnScar5 );
		scarBtns.Add( accessoryBtnScar6 );
		scarBtns.Add( accessoryBtnScar7 );
		List<PortraitElement> accessories = Util.getAccessories( unitData.portrait.race, unitData.portrait.gender, unitData.portrait.head.elementID, unitData.baseClass );
		necklaceAccessories = new List<PortraitElement>();
		hairpieceAccessories = new List<PortraitElement>();
		tattooAccessories = new List<PortraitElement>();
		scarAccessories = new List<PortraitElement>();
		// Each category list starts with a NONE entry, so choosing it removes that category's
		// accessory.
		PortraitElement noneAccessory = new PortraitElement();
		noneAccessory.accessoryType = "NecklaceChokerBandana";
		noneAccessory.elementID = "NONE";
		PortraitElement noneAccessory2 = new PortraitElement();
		noneAccessory2.accessoryType = "HairAccessory";
		noneAccessory2.elementID = "NONE";
		PortraitElement noneAccessory3 = new PortraitElement();
		noneAccessory3.accessoryType = "Tattoo";
		noneAccessory3.elementID = "NONE";
		PortraitElement noneAccessory4 = new PortraitElement();
		noneAccessory4.accessoryType = "ScarBlemish";
		noneAccessory4.elementID = "NONE";
		necklaceAccessories.Add( noneAccessory );
		hairpieceAccessories.Add( noneAccessory2 );
		tattooAccessories.Add( noneAccessory3 );
		scarAccessories.Add( noneAccessory4 );
		for ( int i=0; i < accessories.Count; i++ ) {
			Logger.Log( "   accessories[ " + i + "] = " + accessories[ i ].elementID + ", accessoryType " + accessories[ i ].accessoryType );
			if ( accessories[ i ].accessoryType == "NecklaceChokerBandana" ) {
				necklaceAccessories.Add( accessories[ i ] );
			} else if ( accessories[ i ].accessoryType == "HairAccessory" ) {
				hairpieceAccessories.Add( accessories[ i ] );
			} else if ( accessories[ i ].accessoryType == "Tattoo" ) {
				tattooAccessories.Add( accessories[ i ] );
			} else if ( accessories[ i ].accessoryType == "ScarBlemish" ) {
				scarAccessories.Add( accessories[ i ] );
			}
		}
		necklaceTotalPages = Mathf.CeilToInt( necklaceAccessories.Count / necklaceBtns.Count ); //for the picker
		necklacePagePicker.passData( necklacePage, "0-" + necklaceTotalPages, 3, "Next", "Prev." );
		hairpieceTotalPages = Mathf.CeilToInt( hairpieceAccessories.Count / hairpieceBtns.Count ); //for the picker
		hairpiecePagePicker.passData( hairpiecePage, "0-" + hairpieceTotalPages, 3, "Next", "Prev." );
		tattooTotalPages = Mathf.CeilToInt( tattooAccessories.Count / tattooBtns.Count ); //for the picker
		tattooPagePicker.passData( tattooPage, "0-" + tattooTotalPages, 3, "Next", "Prev." );
		scarTotalPages = Mathf.CeilToInt( scarAccessories.Count / scarBtns.Count ); //for the picker
		scarPagePicker.passData( scarPage, "0-" + scarTotalPages, 3, "Next", "Prev." );
		Logger.Log( "   necklaceAccessories.Count = " + necklaceAccessories.Count + "; hairpieceAccessories.Count = " + hairpieceAccessories.Count + "; tattooAccessories.Count = " + tattooAccessories.Count + "; scarAccessories.Count = " + scarAccessories.Count );
		configureAccessoryButtons();
	}

	/// <summary>
	/// Only the category named by type reads its picker, then all four button rows are drawn again.
	/// </summary>
	public void incrementAccessoryPage( string type ) {
		if ( type == "NecklaceChokerBandana" ) {
			necklacePage = necklacePagePicker.getValue();
		} if ( type == "HairAccessory" ) {
			hairpiecePage = hairpiecePagePicker.getValue();
		} if ( type == "Tattoo" ) {
			tattooPage = tattooPagePicker.getValue();
		} if ( type == "ScarBlemish" ) {
			scarPage = scarPagePicker.getValue();
		}
		configureAccessoryButtons();
	}

	/// <summary>
	/// All buttons use the Blue army palette. Button i in a category shows entry page*8+i, and
	/// buttons past the end of the list are hidden. For example, necklace page 1 with 10 entries
	/// shows entries 8 and 9 and hides six buttons.
	/// </summary>
	private void configureAccessoryButtons() {
		int palNum = PaletteHandler.getArmyPaletteNum( "Blue" );
		int firstAccessoryToLoad = necklacePage * necklaceBtns.Count;
		for ( int i=0; i < necklaceBtns.Count; i++ ) {
			if ( ( i + firstAccessoryToLoad ) < necklaceAccessories.Count ) {
				necklaceBtns[ i ].passData( necklaceAccessories[ i + firstAccessoryToLoad ], unitData.portrait, palNum );
			} else {
				necklaceBtns[ i ].hide();
			}
		}
		firstAccessoryToLoad = hairpiecePage * hairpieceBtns.Count;
		for ( int i=0; i < hairpieceBtns.Count; i++ ) {
			if ( ( i + firstAccessoryToLoad ) < hairpieceAccessories.Count ) {
				hairpieceBtns[ i ].passData( hairpieceAccessories[ i + firstAccessoryToLoad ], unitData.portrait, palNum );
			} else {
				hairpieceBtns[ i ].hide();
			}
		}
		firstAccessoryToLoad = tattooPage * tattooBtns.Count;
		for ( int i=0; i < tattooBtns.Count; i++ ) {
			if ( ( i + firstAccessoryToLoad ) < tattooAccessories.Count ) {
				tattooBtns[ i ].passData( tattooAccessories[ i + firstAccessoryToLoad ], unitData.portrait, palNum );
			} else {
				tattooBtns[ i ].hide();
			}
		}
		firstAccessoryToLoad = scarPage * scarBtns.Count;
		for ( int i=0; i < scarBtns.Count; i++ ) {
			if ( ( i + firstAccessoryToLoad ) < scarAccessories.Count ) {
				scarBtns[ i ].passData( scarAccessories[ i + firstAccessoryToLoad ], unitData.portrait, palNum );
			} else {
				scarBtns[ i ].hide();
			}
		}
	}

	/// <summary>
	/// Calls removeAccessory with the clicked type before adding anything, then adds the element
	/// unless it is the NONE entry. It does not set unsavedChanges.
	/// </summary>
	public void selectNewAccessory( PortraitElement accessoryInfo ) {
		Logger.Log( "clicked " + accessoryInfo.accessoryType + " accessory " + accessoryInfo.elementID + "!" );
		unitData.portrait.removeAccessory( accessoryInfo.accessoryType );
		if ( accessoryInfo.elementID != "NONE" ) {
			unitData.portrait.accessories.Add( accessoryInfo );
		}
		portraitScript.newPortrait( unitData.portrait, unitData.defaultFacialExpression, "Blue" );
	}

	/// <summary>
	/// Removes every accessory from every category at once.
	/// </summary>
	public void clearAccessories() {
		unitData.portrait.accessories = new List<PortraitElement>();
		portraitScript.newPortrait( unitData.portrait, unitData.defaultFacialExpression, "Blue" );
	}

	public void hideAccessoriesChooser() {
		accessoriesWindowCG.alpha = 0f;
		accessoriesWindowCG.blocksRaycasts = false;
		accessoriesWindowCG.interactable = false;
	}
	
	/// <summary>
	/// Moves on to naming; the portrait already lives in unitData.portrait.
	/// </summary>
	public void confirmPortrait() {
		playSound( "menuSelect" );
		showNameWindow();
	}
	
	/// <summary>
	/// Rerolled portraits are built with the generic flag false and both flags are cleared, so
	/// saveCharacter writes them out as a full custom portrait string.
	/// </summary>
	public void rerollPortrait() {
		playSound( "menuClick" );
		unitData.portrait = charGenerator.generatePortrait( new List<string> { "Random", "Name" }, classInfo, unitData.raceAndGender, false ); //this portrait is never generic
		portraitScript.newPortrait( unitData.portrait, unitData.defaultFacialExpression, "Blue" );
		updatePortraitUINums();
		isUniquePortrait = false;
		isGenericPortrait = false; //can't be generic anymore, since the portrait was re-rolled
		unsavedChanges = true;
	}

	/// <summary>
	/// The reroll-name button is hidden for gender "Either". The fields start from the stored name,
	/// and the first-name field gets focus.
	/// </summary>
	private void showNameWindow() {
		resetCanvasGroups();
		nameWindowCG.alpha = 1f;
		nameWindowCG.blocksRaycasts = true;
		nameWindowCG.interactable = true;
		if ( unitData.raceAndGender[ 1 ] == "Either" ) {
			rerollNameBtnCG.alpha = 0f;
			rerollNameBtnCG.blocksRaycasts = false;
			rerollNameBtnCG.interactable = false;
		} else {
			rerollNameBtnCG.alpha = 1f;
			rerollNameBtnCG.blocksRaycasts = true;
			rerollNameBtnCG.interactable = true;
		}
		portraitCG.alpha = 1f;
		firstNameField.text = unitData.charName[ 0 ];
		lastNameField.text = unitData.charName[ 1 ];
		firstNameField.ActivateInputField();
	}
	
	/// <summary>
	/// Fills the fields only; unitData.charName changes when validateCharNameField runs.
	/// </summary>
	public void rerollName() {
		List<string> charName = charGenerator.generateName( unitData.raceAndGender );
		firstNameField.text = charName[ 0 ];
		lastNameField.text = charName[ 1 ];
	}

	public void validateCharNameField() {
		string fN = firstNameField.text;
		string lN = lastNameField.text;
		if ( fN.Length > 0 ) { //lN can be blank for some characters
			// Replaces charName with exactly two entries, first and last name.
			unitData.charName = new List<string>{ fN, lN };
			charNameText.text = Util.joinName( unitData.charName );
			playSound( "menuSelect" );
			showStatGrowthsWindow();
			unsavedChanges = true;
		} else {
			playSound( "menuError" );
		}
	}

	private void showStatGrowthsWindow() {
		resetCanvasGroups();
		if ( !editingCompleteCharacter ) { //we do NOT want to reroll the stats when we come back from backwards
			// New growths come from the class, then are adjusted for class and species with two
			// empty extra lists.
			unitData.statGrowths = charGenerator.generateStatGrowthsForClass( classInfo );
			unitData.statGrowths = charGenerator.adjustGrowthsByClassEtAl( unitData.statGrowths, classInfo, unitData.raceAndGender, new List<Dictionary<string, string>>(), new List<Dictionary<string, string>>() );
		}
		updateGrowthsUINumbers();
		statGrowthsWindowCG.alpha = 1f;
		statGrowthsWindowCG.blocksRaycasts = true;
		statGrowthsWindowCG.interactable = true;
		portraitCG.alpha = 1f;
	}

	/// <summary>
	/// statName must be a key of growthPickerDictionary; the pickers are redrawn from unitData
	/// afterwards.
	/// </summary>
	public void incrementGrowth( string statName ) {
		unitData.statGrowths[ statName ] = growthPickerDictionary[ statName ].getValue();
		unsavedChanges = true;
		updateGrowthsUINumbers();
	}
	
	/// <summary>
	/// Rerolls even after review, unlike showStatGrowthsWindow, and does not set unsavedChanges.
	/// </summary>
	public void rerollStatGrowths() {
		playSound( "menuClick" );
		unitData.statGrowths = charGenerator.generateStatGrowthsForClass( classInfo );
		unitData.statGrowths = charGenerator.adjustGrowthsByClassEtAl( unitData.statGrowths, classInfo, unitData.raceAndGender, new List<Dictionary<string, string>>(), new List<Dictionary<string, string>>() );
		updateGrowthsUINumbers();
	}
	
	/// <summary>
	/// Adds 0 for any missing growth key so the picker lookups below cannot throw, then shows every
	/// growth in a 0-20 picker.
	/// </summary>
	private void updateGrowthsUINumbers() {
		if ( unitData.statGrowths == null ) {
			unitData.statGrowths = new Dictionary<string, int>();
		}
		if ( !unitData.statGrowths.ContainsKey( "Health" ) ) {
			unitData.statGrowths.Add( "Health", 0 );
		}
		if ( !unitData.statGrowths.ContainsKey( "Energy" ) ) {
			unitData.statGrowths.Add( "Energy", 0 );
		}
		if ( !unitData.statGrowths.ContainsKey( "Strength" ) ) {
			unitData.statGrowths.Add( "Strength", 0 );
		}
		if ( !unitData.statGrowths.ContainsKey( "Psy" ) ) {
			unitData.statGrowths.Add( "Psy", 0 );
		}
		if ( !unitData.statGrowths.ContainsKey( "Accuracy" ) ) {
			unitData.statGrowths.Add( "Accuracy", 0 );
		}
		if ( !unitData.statGrowths.ContainsKey( "Dodge" ) ) {
			unitData.statGrowths.Add( "Dodge", 0 );
		}
		if ( !unitData.statGrowths.ContainsKey( "Speed" ) ) {
			unitData.statGrowths.Add( "Speed", 0 );
		}
		if ( !unitData.statGrowths.ContainsKey( "Reflexes" ) ) {
			unitData.statGrowths.Add( "Reflexes", 0 );
		}
		if ( !unitData.statGrowths.ContainsKey( "Counter Limit" ) ) {
			unitData.statGrowths.Add( "Counter Limit", 0 );
		}
		if ( !unitData.statGrowths.ContainsKey( "Slash Res." ) ) {
			unitData.statGrowths.Add( "Slash Res.", 0 );
		}
		if ( !unitData.statGrowths.ContainsKey( "Pierce Res." ) ) {
			unitData.statGrowths.Add( "Pierce Res.", 0 );
		}
		if ( !unitData.statGrowths.ContainsKey( "Crush Res." ) ) {
			unitData.statGrowths.Add( "Crush Res.", 0 );
		}
		if ( !unitData.statGrowths.ContainsKey( "Mental Res." ) ) {
			unitData.statGrowths.Add( "Mental Res.", 0 );
		}
		if ( !unitData.statGrowths.ContainsKey( "Heat Res." ) ) {
			unitData.statGrowths.Add( "Heat Res.", 0 );
		}
		if ( !unitData.statGrowths.ContainsKey( "Cold Res." ) ) {
			unitData.statGrowths.Add( "Cold Res.", 0 );
		}
		if ( !unitData.statGrowths.ContainsKey( "Light Res." ) ) {
			unitData.statGrowths.Add( "Light Res.", 0 );
		}
		if ( !unitData.statGrowths.ContainsKey( "Shadow Res." ) ) {
			unitData.statGrowths.Add( "Shadow Res.", 0 );
		}
		grwHealthPicker.passData( unitData.statGrowths[ "Health" ], "0-20", 5, "More", "Less" );
		grwEnergyPicker.passData( unitData.statGrowths[ "Energy" ], "0-20", 5, "More", "Less" );
		grwStrengthPicker.passData( unitData.statGrowths[ "Strength" ], "0-20", 5, "More", "Less" );
		grwPsyPicker.passData( unitData.statGrowths[ "Psy" ], "0-20", 5, "More", "Less" );
		grwAccuracyPicker.passData( unitData.statGrowths[ "Accuracy" ], "0-20", 5, "More", "Less" );
		grwDodgePicker.passData( unitData.statGrowths[ "Dodge" ], "0-20", 5, "More", "Less" );
		grwSpeedPicker.passData( unitData.statGrowths[ "Speed" ], "0-20", 5, "More", "Less" );
		grwReflexesPicker.passData( unitData.statGrowths[ "Reflexes" ], "0-20", 5, "More", "Less" );
		grwCounterLimitPicker.passData( unitData.statGrowths[ "Counter Limit" ], "0-20", 5, "More", "Less" );
		grwSlashResPicker.passData( unitData.statGrowths[ "Slash Res." ], "0-20", 5, "More", "Less" );
		grwPierceResPicker.passData( unitData.statGrowths[ "Pierce Res." ], "0-20", 5, "More", "Less" );
		grwCrushResPicker.passData( unitData.statGrowths[ "Crush Res." ], "0-20", 5, "More", "Less" );
		grwMentalResPicker.passData( unitData.statGrowths[ "Mental Res." ], "0-20", 5, "More", "Less" );
		grwHeatResPicker.passData( unitData.statGrowths[ "Heat Res." ], "0-20", 5, "More", "Less" );
		grwColdResPicker.passData( unitData.statGrowths[ "Cold Res." ], "0-20", 5, "More", "Less" );
		grwLightResPicker.passData( unitData.statGrowths[ "Light Res." ], "0-20", 5, "More", "Less" );
		grwShadowResPicker.passData( unitData.statGrowths[ "Shadow Res." ], "0-20", 5, "More", "Less" );
	}
	
	/// <summary>
	/// The stats window opens after growths because setLevel uses unitData.statGrowths to level the
	/// unit.
	/// </summary>
	public void confirmStatGrowths() {
		playSound( "menuSelect" );
		showStatsWindow();
	}
	
	/// <summary>
	/// For a class whose required minimum level is 1 or more, the unit is leveled to that minimum
	/// and the extra levels are moved from Level to PromotionLevels. For example, with reqLvl.min
	/// 10: setLevel(10), satisfactionLevels 9, a Level of 10 becomes 1 and PromotionLevels rises by
	/// 9. Other classes start at level 1.
	/// </summary>
	private void showStatsWindow() {
		resetCanvasGroups();
		if ( !editingCompleteCharacter ) { //we do NOT want to reroll the stats when we come back from backwards
			Logger.Log( "generating new stats for character!" );
			if ( classInfo.reqLvl.min >= 1 ) {
				setLevel( classInfo.reqLvl.min );
				int satisfactionLevels = classInfo.reqLvl.min - 1;
				if ( satisfactionLevels > 0 ) {
					unitData.stats[ "Level" ] = unitData.stats[ "Level" ] - satisfactionLevels;
					unitData.baseStats[ "Level" ] = unitData.baseStats[ "Level" ] - satisfactionLevels;
					unitData.stats[ "PromotionLevels" ] = unitData.stats[ "PromotionLevels" ] + satisfactionLevels;
					unitData.baseStats[ "PromotionLevels" ] = unitData.baseStats[ "PromotionLevels" ] + satisfactionLevels;
				}
			} else {
				setLevel( 1 );
			}
			// Morale is reset after setLevel, since setLevel replaces the whole stats dictionary.
			unitData.stats[ "Morale" ] = 0; //morale is temporary, has issues with other things when it's not set to 0 to start out with
		}
		updateStatsUINumbers();
		statsWindowCG.alpha = 1f;
		statsWindowCG.blocksRaycasts = true;
		statsWindowCG.interactable = true;
		portraitCG.alpha = 1f;
	}

	/// <summary>
	/// While this dialog is interactable, decrementStat, incrementStat and confirmStats ignore
	/// input.
	/// </summary>
	public void showIncreaseLevelWindow() {
		playSound( "menuClick" );
		increaseLevelYesNoWindowCG.alpha = 1f;
		increaseLevelYesNoWindowCG.blocksRaycasts = true;
		increaseLevelYesNoWindowCG.interactable = true;
	}

	public void hideIncreaseLevelWindow() {
		playSound( "menuClick" );
		increaseLevelYesNoWindowCG.alpha = 0f;
		increaseLevelYesNoWindowCG.blocksRaycasts = false;
		increaseLevelYesNoWindowCG.interactable = false;
	}

	/// <summary>
	/// Takes the level the player wants to see (1-99) and adds the existing promotion levels,
	/// because setLevel counts them as ordinary levels. For example, an entry of 5 with 9 promotion
	/// levels calls setLevel(14), then subtracts 9 so Level reads 5 again. setLevel rebuilds the
	/// stat dictionaries, so PromotionLevels is written back afterwards. Empty or out-of-range text
	/// plays an error sound.
	/// </summary>
	public void clickedIncreaseLevel() {
		if ( levelField.text.Length > 0 ) {
			int newLevel = 0;
			int.TryParse( levelField.text, out newLevel );
			if ( newLevel > 0 && newLevel < 100 ) {
				int promotionLevels = unitData.stats[ "PromotionLevels" ];
				newLevel += promotionLevels;
				setLevel( newLevel );
				unitData.stats[ "Level" ] -= promotionLevels;
				unitData.baseStats[ "Level" ] -= promotionLevels;
				unitData.stats[ "PromotionLevels" ] = promotionLevels;
				unitData.baseStats[ "PromotionLevels" ] = promotionLevels;
				updateStatsUINumbers();
				hideIncreaseLevelWindow();
				unsavedChanges = true;
			} else {
				playSound( "menuError" );
			}
		} else {
			playSound( "menuError" );
		}
	}

	/// <summary>
	/// Generates base stats from scratch, computes Salary into both dictionaries, then levels up
	/// chosenLevel-1 times. stats and baseStats are taken back from the leveler, so earlier manual
	/// stat edits are replaced.
	/// </summary>
	public void setLevel( int chosenLevel ) {
		Logger.Log( "running setLevel() in CreateCharacter; chosenLevel = " + chosenLevel );
		unitData.stats = charGenerator.generateStats( unitData.raceAndGender, classInfo, unitData.statGrowths, 0 );
		unitData.baseStats = Util.cloneDictionaryStringInt( unitData.stats );
		if ( !unitData.stats.ContainsKey( "Salary" ) ) {
			// Salary is added or overwritten in stats first and then copied into baseStats, so
			// both dictionaries agree at this point.
			unitData.stats.Add( "Salary", Util.calculateSalary( unitData.raceAndGender, unitData.charClass, unitData.baseStats, unitData.stats[ "PromotionLevels" ], 100 ) );
		} else {
			unitData.stats[ "Salary" ] = Util.calculateSalary( unitData.raceAndGender, unitData.charClass, unitData.baseStats, unitData.stats[ "PromotionLevels" ], 100 );
		}
		if ( !unitData.baseStats.ContainsKey( "Salary" ) ) {
			unitData.baseStats.Add( "Salary", unitData.stats[ "Salary" ] );
		} else {
			unitData.baseStats[ "Salary" ] = unitData.stats[ "Salary" ];
		}
		CharLeveler charLeveler = new CharLeveler();
		// Skills, masteries, counterattacks and tags are passed as the unit's current lists along
		// with the unit itself.
		charLeveler.levelUp( chosenLevel - 1, unitData.stats, unitData.baseStats, unitData.statGrowths, unitData.skills, unitData.masteries, unitData.counterAttacks, unitData.tags, null, unitData, true ); //-1 accounts for the Level 1 start of the gen stats
		unitData.stats = charLeveler.stats;
		unitData.baseStats = charLeveler.baseStats;
	}

	/// <summary>
	/// Subtracts 1 (5 with Shift) and clamps at a floor chosen by stat: -999 for resistances, -99
	/// for Dodge, -10 for Morale, 1 for Stat Gain and 0 otherwise. Reaching the floor plays an
	/// error sound. For example, Dodge -97 with Shift becomes -102 and is clamped to -99. It is
	/// ignored while the increase-level dialog is interactable.
	/// </summary>
	public void decrementStat( string statName ) {
		if ( !increaseLevelYesNoWindowCG.interactable ) {
			int subtractAmount = 1;
			if ( shiftPressed ) {
				subtractAmount *= 5;
			}
			unitData.baseStats[ statName ] = unitData.baseStats[ statName ] - subtractAmount;
			if ( statName.Contains( "Res." ) ) {
				if ( unitData.baseStats[ statName ] < -999 ) {
					playSound( "menuError" );
					unitData.baseStats[ statName ] = -999;
				} else {
					playSound( "menuClick" );
				}
			} else if ( statName == "Dodge" ) {
				if ( unitData.baseStats[ statName ] < -99 ) {
					playSound( "menuError" );
					unitData.baseStats[ statName ] = -99;
				} else {
					playSound( "menuClick" );
				}
			} else if ( statName == "Morale" ) {
				if ( unitData.baseStats[ statName ] < -10 ) {
					playSound( "menuError" );
					unitData.baseStats[ statName ] = -10;
				} else {
					playSound( "menuClick" );
				}
			} else if ( statName == "Stat Gain" ) {
				if ( unitData.baseStats[ statName ] < 1 ) {
					playSound( "menuError" );
					unitData.baseStats[ statName ] = 1;
				} else {
					playSound( "menuClick" );
				}
			} else {
				if ( unitData.baseStats[ statName ] < 0 ) {
					playSound( "menuError" );
					unitData.baseStats[ statName ] = 0;
				} else {
					playSound( "menuClick" );
				}
			}
			unsavedChanges = true;
			updateStatsUINumbers();
		}
	}
	
	/// <summary>
	/// Takes the picker's value as the new base stat; changing Speed also sets Max Steps to the
	/// same value. It is ignored while the level dialog is open.
	/// </summary>
	public void incrementStat( string statName ) {
		if ( !increaseLevelYesNoWindowCG.interactable ) {
			unitData.baseStats[ statName ] = statPickerDictionary[ statName ].getValue();
			if ( statName == "Speed" ) {
				unitData.baseStats[ "Max Steps" ] = statPickerDictionary[ statName ].getValue();
			}
			unsavedChanges = true;
			updateStatsUINumbers();
		}
	}

	/// <summary>
	/// stats is replaced with a copy of baseStats, so leaving this window drops any difference
	/// between the two.
	/// </summary>
	public void confirmStats() {
		if ( !increaseLevelYesNoWindowCG.interactable ) {
			playSound( "menuSelect" );
			unitData.stats = Util.cloneDictionaryStringInt( unitData.baseStats );
			showSkillsWindow();
		}
	}
	
	/// <summary>
	/// Experience is copied into baseStats when missing so the lookup below works; every other key
	/// read here must already exist in baseStats. The ranges are picker limits, such as Speed 0-12
	/// and resistances -200 to 100.
	/// </summary>
	private void updateStatsUINumbers() {
		if ( !unitData.baseStats.ContainsKey( "Experience" ) ) {
			unitData.baseStats.Add( "Experience", unitData.stats[ "Experience" ] );
		}
		statHealthPicker.passData( unitData.baseStats[ "Health" ], "0-999", 5, "More", "Less" );
		statEnergyPicker.passData( unitData.baseStats[ "Energy" ], "0-999", 5, "More", "Less" );
		statStrengthPicker.passData( unitData.baseStats[ "Strength" ], "0-99", 5, "More", "Less" );
		statPsyPicker.passData( unitData.baseStats[ "Psy" ], "0-99", 5, "More", "Less" );
		statAccuracyPicker.passData( unitData.baseStats[ "Accuracy" ], "0-999", 5, "More", "Less" );
		statDodgePicker.passData( unitData.baseStats[ "Dodge" ], "-100-100", 5, "More", "Less" );
		statSpeedPicker.passData( unitData.baseStats[ "Speed" ], "0-12", 5, "More", "Less" );
		statReflexesPicker.passData( unitData.baseStats[ "Reflexes" ], "0-4", 5, "More", "Less" );
		statCounterLimitPicker.passData( unitData.baseStats[ "Counter Limit" ], "0-4", 5, "More", "Less" );
		statLevelPicker.passData( unitData.baseStats[ "Level" ], "0-100", 5, "More", "Less" );
		statExperiencePicker.passData( unitData.baseStats[ "Experience" ], "0-99", 5, "More", "Less" );
		statLeadershipPicker.passData( unitData.baseStats[ "Leadership" ], "0-18", 5, "More", "Less" );
		statAptitudePicker.passData( unitData.baseStats[ "Aptitude" ], "-100-90", 5, "More", "Less" );
		statStatGainPicker.passData( unitData.baseStats[ "Stat Gain" ], "0-9", 5, "More", "Less" );
		statSalaryPicker.passData( unitData.baseStats[ "Salary" ], "0-9999", 25, "More", "Less" );
		statPerceptionPicker.passData( unitData.baseStats[ "Perception" ], "0-99", 25, "More", "Less" );
		statAppetitePicker.passData( unitData.baseStats[ "Appetite" ], "0-99", 5, "More", "Less" );
		statMoralePicker.passData( unitData.baseStats[ "Morale" ], "-10-10", 5, "More", "Less" );
		statSlashResPicker.passData( unitData.baseStats[ "Slash Res." ], "-200-100", 10, "More", "Less" );
		statPierceResPicker.passData( unitData.baseStats[ "Pierce Res." ], "-200-100", 10, "More", "Less" );
		statCrushResPicker.passData( unitData.baseStats[ "Crush Res." ], "-200-100", 10, "More", "Less" );
		statMentalResPicker.passData( unitData.baseStats[ "Mental Res." ], "-200-100", 10, "More", "Less" );
		statHeatResPicker.passData( unitData.baseStats[ "Heat Res." ], "-200-100", 10, "More", "Less" );
		statColdResPicker.passData( unitData.baseStats[ "Cold Res." ], "-200-100", 10, "More", "Less" );
		statLightResPicker.passData( unitData.baseStats[ "Light Res." ], "-200-100", 10, "More", "Less" );
		statShadowResPicker.passData( unitData.baseStats[ "Shadow Res." ], "-200-100", 10, "More", "Less" );
		statPoisonResPicker.passData( unitData.baseStats[ "Poison Res." ], "-200-100", 10, "More", "Less" );
	}

	/// <summary>
	/// The fields are refilled from unitData each time the window opens, so going back and forth
	/// shows the last validated values.
	/// </summary>
	private void showSkillsWindow() {
		resetCanvasGroups();
		updateSkillMasteryFields();
		skillsWindowCG.alpha = 1f;
		skillsWindowCG.blocksRaycasts = true;
		skillsWindowCG.interactable = true;
		portraitCG.alpha = 1f;
	}

	/// <summary>
	/// While this dialog's alpha is not 0, rerollSkillsTagsAndMasteries and validateSkills refuse
	/// to run.
	/// </summary>
	public void showYesNoClearSkillsWindow() {
		skillsYesNoWindowCG.alpha = 1f;
		skillsYesNoWindowCG.blocksRaycasts = true;
		skillsYesNoWindowCG.interactable = true;
	}

	public void clearYesNoClearSkillsWindow() {
		skillsYesNoWindowCG.alpha = 0f;
		skillsYesNoWindowCG.blocksRaycasts = false;
		skillsYesNoWindowCG.interactable = false;
	}

	/// <summary>
	/// Empties the skill fields and the four matching unitData lists; counterattacks and inventory
	/// are left alone.
	/// </summary>
	public void clearSkills() {
		masteryField0.text = "";
		masteryField1.text = "";
		masteryField2.text = "";
		masteryField3.text = "";
		masteryField4.text = "";
		masteryField5.text = "";
		masteryField6.text = "";
		skillsField.text = "";
		tagsField.text = "";
		skillProgressionField.text = "";
		unitData.masteries = new List<string>();
		unitData.skills = new List<string>();
		unitData.tags = new List<UnitTag>();
		unitData.skillProgression = new List<SkillProgression>();
		clearYesNoClearSkillsWindow();
	}

	/// <summary>
	/// Refuses while the clear dialog is visible. It generates a skill progression, learns starting
	/// skills at level 1, then sorts each entry. Entries at or below the unit's Level are applied
	/// by suffix: an entry "X Mastery" adds "X" to masteries, " Counterattack" adds to
	/// counterAttacks without duplicates, " Proficiency" is skipped, " Tag" adds a tag, and
	/// anything else is a skill. Later entries stay in skillProgression.
	/// </summary>
	public void rerollSkillsTagsAndMasteries() {
		if ( skillsYesNoWindowCG.alpha == 0f ) {
			playSound( "menuClick" );
			Logger.Log( "running rerollSkillsTagsAndMasteries() in CreateCharacterScript" );
			clearSkills();
			List<SkillProgression> skillProgression = charGenerator.generateSkillProgression( unitData.raceAndGender, classInfo, unitData.baseStats, null, null, null );
			skillProgression = charGenerator.learnSkillsAtLevels( unitData.stats[ "Starting Skills" ], 1, skillProgression, null, null, null, classInfo.skillProgressionSpecific );
			for ( int i=0; i < skillProgression.Count; i++ ) {
				Logger.Log( skillProgression[ i ].atLevel + " is less than or equal to char level of " + unitData.baseStats[ "Level" ] + "?" );
				if ( skillProgression[ i ].atLevel <= unitData.baseStats[ "Level" ] ) {
					string newSkillOrMastery = skillProgression[ i ].skillOrMasteryName;
					Logger.Log( "   it is! newSkillOrMastery " + i + " = " + newSkillOrMastery );
					if ( newSkillOrMastery.Contains( " Mastery" ) ) {
						newSkillOrMastery = newSkillOrMastery.Replace( " Mastery", "" );
						unitData.masteries.Add( newSkillOrMastery );
					} else if ( newSkillOrMastery.Contains( " Counterattack" ) ) {
						newSkillOrMastery = newSkillOrMastery.Replace( " Counterattack", "" );
						if ( !Util.isStringInList( unitData.counterAttacks, newSkillOrMastery ) ) {
							unitData.counterAttacks.Add( newSkillOrMastery );
							// The counterattack field is refreshed here because this window does
							// not redraw it.
							counterattacksField.text = Util.concatenateStringList( unitData.counterAttacks, "/" );
						}
					} else if ( newSkillOrMastery.Contains( " Proficiency" ) ) { //do nothing, this gets handled automatically
					} else if ( newSkillOrMastery.Contains( " Tag" ) ) {
						newSkillOrMastery = newSkillOrMastery.Replace( " Tag", "" );
						unitData.tags.Add( new UnitTag( newSkillOrMastery ) );
					} else {
						unitData.skills.Add( newSkillOrMastery );
					}
				} else {
					Logger.Log( "   it isn't--add to skillProgression! newSkillOrMastery " + i + " = " + skillProgression[ i ] );
					unitData.skillProgression.Add( skillProgression[ i ] );
				}
			}
			unsavedChanges = true;
			updateSkillMasteryFields();
		} else {
			playSound( "menuError" );
		}
	}

	/// <summary>
	/// Writes unitData back into the fields: up to seven masteries, one per field (extras are not
	/// shown), and skills, tags and progression each joined with "/" from their ToString text.
	/// </summary>
	private void updateSkillMasteryFields() {
		masteryField0.text = "";
		masteryField1.text = "";
		masteryField2.text = "";
		masteryField3.text = "";
		masteryField4.text = "";
		masteryField5.text = "";
		masteryField6.text = "";
		List<TMP_InputField> masteryField0s = new List<TMP_InputField>() {
			masteryField0, masteryField1, masteryField2, masteryField3, masteryField4, masteryField5, masteryField6
		};
		if ( unitData.masteries != null ) {
			Logger.Log( "     unitData has " + unitData.masteries.Count + " generated masteries; condensing to string" );
			for ( int i=0; i < unitData.masteries.Count; i++ ) {
				if ( i < masteryField0s.Count ) {
					masteryField0s[ i ].text = unitData.masteries[ i ];
				}
			}
		}
		skillsField.text = "";
		if ( unitData.skills != null ) {
			Logger.Log( "     unitData has " + unitData.skills.Count + " generated skills; condensing to string" );
			for ( int i=0; i < unitData.skills.Count; i++ ) {
				skillsField.text += unitData.skills[ i ];
				if ( i < unitData.skills.Count - 1 ) {
					skillsField.text += "/";
				}
			}
		}
		tagsField.text = "";
		if ( unitData.tags != null ) {
			Logger.Log( "     unitData has " + unitData.tags.Count + " generated tags; condensing to string" );
			for ( int i=0; i < unitData.tags.Count; i++ ) {
				tagsField.text += unitData.tags[ i ];
				if ( i < unitData.tags.Count - 1 ) {
					tagsField.text += "/";
				}
			}
		}
		if ( unitData.skillProgression != null ) {
			skillProgressionField.text = "";
			Logger.Log( "     unitData has " + unitData.skillProgression.Count + " generated skillProgression entries; condensing to string" );
			for ( int i=0; i < unitData.skillProgression.Count; i++ ) {
				skillProgressionField.text += unitData.skillProgression[ i ];
				if ( i < unitData.skillProgression.Count - 1 ) {
					skillProgressionField.text += "/";
				}
			}
		}
	}

	/// <summary>
	/// Runs only while the clear dialog is hidden. It rebuilds masteries, skills, tags and
	/// progression from the fields, then checks in order: each skill exists, each progression entry
	/// is valid for its suffix and not also a skill, and each mastery is named by some item. The
	/// first failure shows its message and stops; only a clean pass moves on to inventory. The
	/// parsed lists stay in unitData even when a check fails.
	/// </summary>
	public void validateSkills() {
		if ( skillsYesNoWindowCG.alpha == 0f ) { //we only want to do this if the yesno box is closed
			bool errorFound = false;
			unitData.masteries = new List<string>();
			unitData.skills = new List<string>();
			unitData.tags = new List<UnitTag>();
			unitData.skillProgression = new List<SkillProgression>();
			List<TMP_InputField> masteryFields = new List<TMP_InputField>() {
				masteryField0, masteryField1, masteryField2, masteryField3, masteryField4, masteryField5, masteryField6
			};
			unitData.masteries = new List<string>();
			for ( int i=0; i<masteryFields.Count; i++ ) {
				if ( masteryFields[ i ].text.Length > 0 ) {
					unitData.masteries.Add( masteryFields[ i ].text );
				}
			}
			List<string> allMasteries = ItemGen.getAllMasteries();
			if ( skillsField.text.Length > 0 ) {
				unitData.skills = Util.splitString( skillsField.text, '/' );
			}
			if ( tagsField.text.Length > 0 ) {
				unitData.addTags( tagsField.text );
			}
			// Progression text is "level,name" pairs separated by "/", such as "5,X/10,Y Mastery".
			// Pairs without a comma, or with a level that is not a number, are skipped without an
			// error.
			if ( skillProgressionField.text.Length > 0 ) {
				List<string> splitBySlash = Util.splitString( skillProgressionField.text, '/' );
				for ( int i=0; i < splitBySlash.Count; i++ ) {
					List<string> splitByComma = Util.splitString( splitBySlash[ i ], ',' );
					if ( splitByComma.Count > 1 ) {
						int newLevel = 0;
						if ( int.TryParse( splitByComma[ 0 ], out newLevel ) ) {
							unitData.skillProgression.Add( new SkillProgression( newLevel, splitByComma[ 1 ] ) );
						}
					}
				}
			}
			for ( int i=0; i < unitData.skills.Count; i++ ) {
				if ( Util.getSkillData( unitData.skills[ i ] ).skillName == "NOT FOUND" ) {
					skillsErrorText.text = "Error: could not find a skill in Attacks.xml corresponding to the name " + unitData.skills[ i ] + "! Fix to proceed.";
					playSound( "menuError" );
					errorFound = true;
					break;
				}
			}
			if ( !errorFound ) {
				if ( skillProgressionField.text.Length > 0 ) {
					// Proficiency entries must name a key of baseStats, such as "Speed
					// Proficiency".
					List<string> stats = new List<string>( unitData.baseStats.Keys );
					for ( int i=0; i < unitData.skillProgression.Count; i++ ) {
						// Plain skills must exist and must not also be in skills. Counterattack
						// names must be skills, Mastery names must be known masteries, and
						// Proficiency names must be stats.
						if ( !unitData.skillProgression[ i ].skillOrMasteryName.Contains( " Proficiency" ) && !unitData.skillProgression[ i ].skillOrMasteryName.Contains( " Mastery" ) && !unitData.skillProgression[ i ].skillOrMasteryName.Contains( " Counterattack" ) && !unitData.skillProgression[ i ].skillOrMasteryName.Contains( " Tag" ) ) {
							if ( Util.getSkillData( unitData.skillProgression[ i ].skillOrMasteryName ).skillName == "NOT FOUND" ) {
								skillsErrorText.text = "Error: could not find a skill in Attacks.xml corresponding to the name " + unitData.skillProgression[ i ].skillOrMasteryName + "! Fix to proceed.";
								playSound( "menuError" );
								errorFound = true;
								break;
							} else if ( Util.isStringInList( unitData.skills, unitData.skillProgression[ i ].skillOrMasteryName ) ) {
								skillsErrorText.text = "Error: " + unitData.skillProgression[ i ].skillOrMasteryName + " is in both skills and skill progression! Fix to proceed.";
								playSound( "menuError" );
								errorFound = true;
								break;
							}
						} else if ( unitData.skillProgression[ i ].skillOrMasteryName.Contains( " Counterattack" ) ) {
							string counterName = unitData.skillProgression[ i ].skillOrMasteryName;
							counterName = counterName.Replace( " Counterattack", "" );
							if ( Util.getSkillData( counterName ).skillName == "NOT FOUND" ) {
								skillsErrorText.text = "Error: could not find a skill in Attacks.xml corresponding to " + counterName + " for counterattack! Fix to proceed.";
								playSound( "menuError" );
								errorFound = true;
								break;
							}
						} else if ( unitData.skillProgression[ i ].skillOrMasteryName.Contains( " Mastery" ) ) {
							string masteryName = unitData.skillProgression[ i ].skillOrMasteryName;
							masteryName = masteryName.Replace( " Mastery", "" );
							if ( !Util.isStringInList( allMasteries, masteryName ) ) {
								skillsErrorText.text = "Error: could not find any item requiring the mastery " + masteryName + "! Replace with a valid mastery to proceed.";
								playSound( "menuError" );
								errorFound = true;
								break;
							}
						} else if ( unitData.skillProgression[ i ].skillOrMasteryName.Contains( " Proficiency" ) ) {
							string statName = unitData.skillProgression[ i ].skillOrMasteryName;
							statName = statName.Replace( " Proficiency", "" );
							if ( !Util.isStringInList( stats, statName ) ) {
								skillsErrorText.text = "Error: could not find any " + statName + " stat corresponding to " + statName + " Proficiency! Replace with a valid stat to proceed.";
								playSound( "menuError" );
								errorFound = true;
								break;
							}
						}
					}
				}
			}
			if ( !errorFound ) {
				//do a quick check on the mastery fields to see if they correspond to every item that exists in the game
				for ( int i=0; i<unitData.masteries.Count; i++ ) {
					if ( !Util.isStringInList( allMasteries, unitData.masteries[ i ] ) ) {
						skillsErrorText.text = "Error: could not find any item requiring the mastery " + unitData.masteries[ i ] + "! Replace with a valid mastery to proceed.";
						playSound( "menuError" );
						errorFound = true;
						break;
					}
				}
			}
			if ( !errorFound ) {
				skillsErrorText.text = "";
				showInvCountersWindow();
				playSound( "menuSelect" );
			}
		} else {
			playSound( "menuError" );
		}
	}
	
	/// <summary>
	/// Opens the inventory window without refilling its fields; they keep whatever was last typed
	/// or loaded.
	/// </summary>
	private void showInvCountersWindow() {
		resetCanvasGroups();
		invCounterattacksWindowCG.alpha = 1f;
		invCounterattacksWindowCG.blocksRaycasts = true;
		invCounterattacksWindowCG.interactable = true;
		portraitCG.alpha = 1f;
	}

	public void showYesNoClearInvCountersWindow() {
		invCounterattacksYesNoWindowCG.alpha = 1f;
		invCounterattacksYesNoWindowCG.blocksRaycasts = true;
		invCounterattacksYesNoWindowCG.interactable = true;
	}

	public void clearYesNoClearInvCountersWindow() {
		invCounterattacksYesNoWindowCG.alpha = 0f;
		invCounterattacksYesNoWindowCG.blocksRaycasts = false;
		invCounterattacksYesNoWindowCG.interactable = false;
	}

	/// <summary>
	/// Acts as a toggle: a second call closes the box.
	/// </summary>
	public void showSkillBoxWindow() {
		if ( !skillsBoxWindowCG.interactable ) {
			skillsBoxWindowCG.alpha = 1f;
			skillsBoxWindowCG.blocksRaycasts = true;
			skillsBoxWindowCG.interactable = true;
			configureSkillButtons();
		} else {
			hideSkillBoxWindow();
		}
	}

	public void hideSkillBoxWindow() {
		skillsBoxWindowCG.alpha = 0f;
		skillsBoxWindowCG.blocksRaycasts = false;
		skillsBoxWindowCG.interactable = false;
	}

	/// <summary>
	/// Integer division gives the last zero-based page index, and the label shows it plus one; for
	/// example, 60 skills / 27 = 2 gives the label "1/3". Button i shows library entry
	/// skillPage*27+i. Buttons past the end are deactivated, and only active ones receive a skill
	/// name and the editor.
	/// </summary>
	private void configureSkillButtons() {
		Logger.Log( "running configureSkillButtons() in CreateCharacterScript" );
		skillTotalPages = Mathf.CeilToInt( Util.skillLibrary.Count / skillsPerPage );
		skillPageText.text = ( 1 + skillPage ) + "/" + ( 1 + skillTotalPages );
		int firstSkillToLoad = skillPage * skillsPerPage;
		for ( int i=0; i < skillsPerPage; i++ ) {
			int newSkillToLoad = ( firstSkillToLoad + i );
			if ( newSkillToLoad < Util.skillLibrary.Count ) {
				skillButtons[ i ].gameObject.SetActive( true );
			} else {
				skillButtons[ i ].gameObject.SetActive( false );
			}
			if ( skillButtons[ i ].gameObject.activeSelf ) {
				skillButtons[ i ].GetComponent<ButtonSkillScript>().passData( null, thisScript, null, unitData, Util.skillLibrary[ newSkillToLoad ].skillName, unitData.uniqueID );
			}
		}
		configureSkillPageButtons();
	}

	public void nextSkillPage() {
		skillPage++;
		configureSkillButtons();
	}

	public void prevSkillPage() {
		skillPage--;
		configureSkillButtons();
	}

	/// <summary>
	/// Next is shown while entries remain past this page; for example, with 60 skills, page 1 has
	/// 60 &gt; 54 so Next shows, while page 2 has 60 &gt; 81 so it hides. Prev shows on every page
	/// after 0.
	/// </summary>
	private void configureSkillPageButtons() {
		skillPageText.text = ( 1 + skillPage ) + "/" + ( 1 + skillTotalPages );
		if ( Util.skillLibrary.Count > ( skillsPerPage * ( 1 + skillPage ) ) ) {
			nextSkillPageButtonCG.alpha = 1f;
			nextSkillPageButtonCG.interactable = true;
			nextSkillPageButtonCG.blocksRaycasts = true;
		} else {
			nextSkillPageButtonCG.alpha = 0f;
			nextSkillPageButtonCG.interactable = false;
			nextSkillPageButtonCG.blocksRaycasts = false;
		}
		if ( skillPage > 0 ) {
			prevSkillPageButtonCG.alpha = 1f;
			prevSkillPageButtonCG.interactable = true;
			prevSkillPageButtonCG.blocksRaycasts = true;
		} else {
			prevSkillPageButtonCG.alpha = 0f;
			prevSkillPageButtonCG.interactable = false;
			prevSkillPageButtonCG.blocksRaycasts = false;
		}
	}

	/// <summary>
	/// Adds a "/" separator unless the field is empty.
	/// </summary>
	public void appendSkill( string skillName ) {
		if ( skillsField.text != "" ) {
			skillsField.text = skillsField.text + "/";
		}
		skillsField.text = skillsField.text + skillName;
	}

	/// <summary>
	/// Toggles like showSkillBoxWindow.
	/// </summary>
	public void showSkillProgressionBoxWindow() {
		if ( !skillProgressionBoxWindowCG.interactable ) {
			skillProgressionBoxWindowCG.alpha = 1f;
			skillProgressionBoxWindowCG.blocksRaycasts = true;
			skillProgressionBoxWindowCG.interactable = true;
			configureSkillProgressionButtons();
		} else {
			hideSkillProgressionBoxWindow();
		}
	}

	public void hideSkillProgressionBoxWindow() {
		skillProgressionBoxWindowCG.alpha = 0f;
		skillProgressionBoxWindowCG.blocksRaycasts = false;
		skillProgressionBoxWindowCG.interactable = false;
		skillsErrorText.text = "";
	}

	/// <summary>
	/// Same layout as configureSkillButtons, but for the progression box and its own page number.
	/// </summary>
	private void configureSkillProgressionButtons() {
		Logger.Log( "running configureSkillProgressionButtons() in CreateCharacterScript" );
		skillTotalPages = Mathf.CeilToInt( Util.skillLibrary.Count / skillsPerPage ); //we use the same count for this as the skill box
		skillProgressionPageText.text = ( 1 + skillProgressionPage ) + "/" + ( 1 + skillTotalPages );
		int firstSkillToLoad = skillProgressionPage * skillsPerPage;
		for ( int i=0; i < skillsPerPage; i++ ) {
			int newSkillToLoad = ( firstSkillToLoad + i );
			if ( newSkillToLoad < Util.skillLibrary.Count ) {
				skillProgressionButtons[ i ].gameObject.SetActive( true );
			} else {
				skillProgressionButtons[ i ].gameObject.SetActive( false );
			}
			if ( skillProgressionButtons[ i ].gameObject.activeSelf ) {
				skillProgressionButtons[ i ].GetComponent<ButtonSkillScript>().passData( null, thisScript, null, unitData, Util.skillLibrary[ newSkillToLoad ].skillName, unitData.uniqueID );
			}
		}
		configureSkillProgressionPageButtons();
	}

	public void nextSkillProgressionPage() {
		skillProgressionPage++;
		configureSkillProgressionButtons();
	}

	public void prevSkillProgressionPage() {
		skillProgressionPage--;
		configureSkillProgressionButtons();
	}

	private void configureSkillProgressionPageButtons() {
		skillProgressionPageText.text = ( 1 + skillProgressionPage ) + "/" + ( 1 + skillTotalPages );
		if ( Util.skillLibrary.Count > ( skillsPerPage * ( 1 + skillProgressionPage ) ) ) { //we use the same count for this as the skill box
			nextskillProgressionPageButtonCG.alpha = 1f;
			nextskillProgressionPageButtonCG.interactable = true;
			nextskillProgressionPageButtonCG.blocksRaycasts = true;
		} else {
			nextskillProgressionPageButtonCG.alpha = 0f;
			nextskillProgressionPageButtonCG.interactable = false;
			nextskillProgressionPageButtonCG.blocksRaycasts = false;
		}
		if ( skillProgressionPage > 0 ) {
			prevskillProgressionPageButtonCG.alpha = 1f;
			prevskillProgressionPageButtonCG.interactable = true;
			prevskillProgressionPageButtonCG.blocksRaycasts = true;
		} else {
			prevskillProgressionPageButtonCG.alpha = 0f;
			prevskillProgressionPageButtonCG.interactable = false;
			prevskillProgressionPageButtonCG.blocksRaycasts = false;
		}
	}
	
	/// <summary>
	/// Needs a numeric level above 1 in learnAtLevelField and a skill that is not already in the
	/// skills field, then appends "level,name"; for example, level 5 gives "5,&lt;name&gt;". On
	/// failure it refocuses the level field or shows an error.
	/// </summary>
	public void appendSkillProgression( string skillName ) {
		if ( Util.isStringANumber( learnAtLevelField.text ) ) {
			int atLevel = 0;
			int.TryParse( learnAtLevelField.text, out atLevel );
			if ( atLevel > 1 ) {
				if ( !Util.isStringInList( Util.splitString( skillsField.text, '/' ), skillName ) ) { //if a skill was both in the skillProgression and in the skills field, the game would crash
					if ( skillProgressionField.text != "" ) {
						skillProgressionField.text = skillProgressionField.text + "/";
					}
					skillProgressionField.text = skillProgressionField.text + learnAtLevelField.text + "," + skillName;
					skillsErrorText.text = "";
				} else {
					playSound( "menuError" );
					skillsErrorText.text = "Character already knows this skill--it cannot be in their skill progression!";
				}
			} else {
				playSound( "menuError" );
				learnAtLevelField.ActivateInputField();
				skillsErrorText.text = "Enter a level greater than 1 into the level field!";
			}
		} else {
			playSound( "menuError" );
			learnAtLevelField.ActivateInputField();
			skillsErrorText.text = "You must enter a number into the level field!";
		}
	}

	/// <summary>
	/// Toggles like the skill boxes.
	/// </summary>
	public void showItemBoxWindow() {
		if ( !itemsBoxWindowCG.interactable ) {
			itemsBoxWindowCG.alpha = 1f;
			itemsBoxWindowCG.blocksRaycasts = true;
			itemsBoxWindowCG.interactable = true;
			configureInvButtons();
		} else {
			hideItemBoxWindow();
		}
	}

	public void hideItemBoxWindow() {
		itemsBoxWindowCG.alpha = 0f;
		itemsBoxWindowCG.blocksRaycasts = false;
		itemsBoxWindowCG.interactable = false;
	}
	
	/// <summary>
	/// Pages the item catalogue 27 per page using the same integer-division scheme as the skill
	/// box; each active button receives its item and this component.
	/// </summary>
	private void configureInvButtons() {
		Logger.Log( "running configureInvButtons() in CreateCharacterScript" );
		itemTotalPages = Mathf.CeilToInt( nonGeneratedItems.Count / itemsPerPage );
		itemPageText.text = ( 1 + itemPage ) + "/" + ( 1 + itemTotalPages );
		int firstItemToLoad = itemPage * itemsPerPage;
		for ( int i=0; i < itemsPerPage; i++ ) {
			int newItemToLoad = ( firstItemToLoad + i );
			if ( newItemToLoad < nonGeneratedItems.Count ) {
				invButtons[ i ].gameObject.SetActive( true );
			} else {
				invButtons[ i ].gameObject.SetActive( false );
			}
			if ( invButtons[ i ].gameObject.activeSelf ) {
				invButtons[ i ].GetComponent<ItemBoxScript>().passData( null, null, null, null, this, null, null, nonGeneratedItems[ newItemToLoad ] );
			}
		}
		configureInvPageButtons();
	}

	public void nextItemPage() {
		itemPage++;
		configureInvButtons();
	}

	public void prevItemPage() {
		itemPage--;
		configureInvButtons();
	}

	/// <summary>
	/// The same Next and Prev visibility rules as configureSkillPageButtons, applied to the item
	/// catalogue.
	/// </summary>
	private void configureInvPageButtons() {
		itemPageText.text = ( 1 + itemPage ) + "/" + ( 1 + itemTotalPages );
		if ( nonGeneratedItems.Count > ( itemsPerPage * ( 1 + itemPage ) ) ) {
			nextItemPageButtonCG.alpha = 1f;
			nextItemPageButtonCG.interactable = true;
			nextItemPageButtonCG.blocksRaycasts = true;
		} else {
			nextItemPageButtonCG.alpha = 0f;
			nextItemPageButtonCG.interactable = false;
			nextItemPageButtonCG.blocksRaycasts = false;
		}
		if ( itemPage > 0 ) {
			prevItemPageButtonCG.alpha = 1f;
			prevItemPageButtonCG.interactable = true;
			prevItemPageButtonCG.blocksRaycasts = true;
		} else {
			prevItemPageButtonCG.alpha = 0f;
			prevItemPageButtonCG.interactable = false;
			prevItemPageButtonCG.blocksRaycasts = false;
		}
	}
	
	/// <summary>
	/// Adds the item's plain name with a "/" separator; no [E] marker is added, so equipping is
	/// decided by validation.
	/// </summary>
	public void appendItem( Item item ) {
		if ( invField.text != "" ) {
			invField.text = invField.text + "/";
		}
		invField.text = invField.text + item.itemName;
	}

	/// <summary>
	/// Empties the inventory, counterattack and on-death fields and their unitData lists.
	/// </summary>
	public void clearInvCounters() {
		invField.text = "";
		counterattacksField.text = "";
		onDeathAttackField.text = "";
		invErrorText.text = "";
		unitData.inventory = new List<Item>();
		unitData.counterAttacks = new List<string>();
		clearYesNoClearInvCountersWindow();
	}

	/// <summary>
	/// Fills only invField with generated item names; unitData.inventory is rebuilt when the window
	/// is validated.
	/// </summary>
	public void rerollInvCounters() {
		List<string> invAsNames = charGenerator.getRawGeneratedInv( unitData.raceAndGender, classInfo );
		invField.text = Util.concatenateStringList( invAsNames, "/" );
		unsavedChanges = true;
	}

	/// <summary>
	/// Runs only while the clear dialog is hidden. It rebuilds inventory, default equipment,
	/// counterattacks and the on-death attack from the fields. The on-death field must be a single
	/// known skill (no "/"), each counterattack must be a known skill, and at most 12 items are
	/// accepted. Items marked [E] or equippable by the unit are equipped; an unknown name stops
	/// with an error. Generic units then go to review, unique ones to deployment barks.
	/// </summary>
	public void validateInvCounterattacks() {
		if ( invCounterattacksYesNoWindowCG.alpha == 0f ) { //we only want to do this if we're not in the yesno clear invs window
			bool errorFound = false;
			unitData.inventory = new List<Item>();
			// Equipment is reset before items are added, so only items marked below end up
			// equipped.
			unitData.equipment = Util.getDefaultEquipment();
			unitData.counterAttacks = new List<string>();
			unitData.onDeath = "";
			if ( onDeathAttackField.text.Length > 0 ) {
				if ( !onDeathAttackField.text.Contains( "/" ) ) { //only a single on-death attack is allowed
					if ( Util.getSkillData( onDeathAttackField.text ).skillName == "NOT FOUND" ) {
						invErrorText.text = "Error: could not find a skill in Attacks.xml corresponding to the name " + onDeathAttackField.text + "! Fix to proceed.";
						playSound( "menuError" );
						errorFound = true;
					} else {
						unitData.onDeath = onDeathAttackField.text;
					}
				} else {
					invErrorText.text = "Error: cannot have multiple On-Death Attacks! Fix to proceed.";
					playSound( "menuError" );
					errorFound = true;
				}
			}
			if ( counterattacksField.text.Length > 0 ) {
				unitData.counterAttacks = Util.splitString( counterattacksField.text, '/' );
			}
			for ( int i=0; i < unitData.counterAttacks.Count; i++ ) {
				if ( Util.getSkillData( unitData.counterAttacks[ i ] ).skillName == "NOT FOUND" ) {
					invErrorText.text = "Error: could not find a skill in Attacks.xml corresponding to the name " + unitData.counterAttacks[ i ] + "! Fix to proceed.";
					playSound( "menuError" );
					errorFound = true;
					break;
				}
			}
			if ( invField.text.Length > 0 ) {
				List<string> splitInv = Util.splitString( invField.text, '/' );
				// Fewer than 13 names fits the 12-slot limit; 13 names give the message "13 items
				// detected".
				if ( splitInv.Count < 13 ) {
					for ( int i=0; i < splitInv.Count; i++ ) {
						Logger.Log( "      adding item " + splitInv[ i ] );
						string itemName = splitInv[ i ];
						bool shouldEquip = false;
						if ( itemName.Contains( "[E]" ) ) {
							shouldEquip = true;
							itemName = itemName.Replace( "[E]", "" );
							Logger.Log( "     detected [E]; shouldEquip = " + shouldEquip + ", shouldEquip = " + shouldEquip );
						}
						Item newItem = ItemGen.generateItem( itemName );
						if ( newItem.itemName != null && newItem.itemName != "" ) { //item generator returns an item with an empty name for NOT FOUND
							unitData.inventory.Add( newItem );
							if ( unitData.canEquipItem( newItem, false ) ) {
								shouldEquip = true;
							}
							if ( shouldEquip ) {
								unitData.markItemEquipped( newItem.itemID );
							}
						} else {
							errorFound = true;
							invErrorText.text = "Error: could not find an item in Items.xml corresponding to the name " + itemName + "! Fix to proceed.";
							playSound( "menuError" );
							break;
						}
					}
				} else {
					errorFound = true;
					invErrorText.text = "Error: " + splitInv.Count + " items detected in inventory. 12 is the maximum inventory size. Fix to proceed.";
					playSound( "menuError" );
				}
			}
			if ( !errorFound ) {
				for ( int i=0; i < unitData.counterAttacks.Count; i++ ) {
					Logger.Log( "counterAttacks " + i + ": " + unitData.counterAttacks[ i ] );
				}
				for ( int i=0; i < unitData.inventory.Count; i++ ) {
					Logger.Log( "inventory " + i + ": " + unitData.inventory[ i ].itemName );
				}
				invErrorText.text = "";
				playSound( "menuSelect" );
				if ( unitData.isGeneric ) {
					reviewCharacter();
				} else {
					showDeploymentBarksWindow();
				}
			}
		} else {
			playSound( "menuError" );
		}
	}

	/// <summary>
	/// Rebuilds unitData.inventory from a saved slash list, reading at most the first 13 names and
	/// skipping empty ones. Names whose item comes back "Not Found" are not added. Items marked
	/// [E], or equippable and not "automatic", are equipped and get [E] in the rewritten invField
	/// text; for example, "A/B" with B equippable becomes "A/B[E]".
	/// </summary>
	private void turnInventoryStringIntoItems( string invString ) {
		Logger.Log( "running turnInventoryStringIntoItems(), creating inventory from: " + invString );
		List<string> splitInv = Util.splitString( invString, '/' );
		unitData.inventory = new List<Item>();
		for ( int i=0; i < splitInv.Count; i++ ) {
			if ( i < 13 && splitInv[ i ] != "" ) {
				Logger.Log( "      adding item " + splitInv[ i ] );
				string itemName = splitInv[ i ];
				bool shouldEquip = false;
				if ( itemName.Contains( "[E]" ) ) {
					shouldEquip = true;
					itemName = itemName.Replace( "[E]", "" );
					Logger.Log( "        detected [E] in " + itemName + "; shouldEquip = " + shouldEquip + ", shouldEquip = " + shouldEquip );
				}
				Item newItem = ItemGen.generateItem( itemName );
				if ( newItem.itemName != null && newItem.useableWith != "Not Found" ) {
					unitData.inventory.Add( newItem );
					if ( unitData.canEquipItem( newItem, false ) && newItem.useableWith != "automatic" ) {
						shouldEquip = true;
					}
					if ( shouldEquip ) {
						unitData.markItemEquipped( newItem.itemID );
						splitInv[ i ] = itemName +  "[E]";
						Logger.Log( "     detected shouldEquip; new itemName = " + splitInv[ i ] );
					}
				}
			}
			invField.text = Util.concatenateStringList( splitInv, "/", true );
		}
	}

	private void showDeploymentBarksWindow() {
		resetCanvasGroups();
		deploymentBarksWindowCG.alpha = 1f;
		deploymentBarksWindowCG.blocksRaycasts = true;
		deploymentBarksWindowCG.interactable = true;
		portraitCG.alpha = 1f;
	}
		
	public void showYesNoClearDeploymentBarksWindow() {
		deploymentBarksYesNoWindowCG.alpha = 1f;
		deploymentBarksYesNoWindowCG.blocksRaycasts = true;
		deploymentBarksYesNoWindowCG.interactable = true;
	}

	public void clearYesNoClearDeploymentBarksWindow() {
		deploymentBarksYesNoWindowCG.alpha = 0f;
		deploymentBarksYesNoWindowCG.blocksRaycasts = false;
		deploymentBarksYesNoWindowCG.interactable = false;
	}

	/// <summary>
	/// Besides removing Deployment dialogue, resets the player reference to "Commander" in both the
	/// field and unitData.
	/// </summary>
	public void clearDeploymentBarks() {
		deploymentBark1Field.text = "";
		prefField.text = "Commander";
		unitData.removeDialogue( "Deployment", "" );
		unitData.playerRef = "Commander";
		clearYesNoClearDeploymentBarksWindow();
	}
	
	/// <summary>
	/// Refuses while the clear dialog is visible. It requests one Deployment bark, passing "..."
	/// and "[Char1 laughs.]" as the last two generator arguments, and picks a random form of
	/// address.
	/// </summary>
	public void rerollDeploymentBarks() {
		if ( deploymentBarksYesNoWindowCG.alpha == 0f ) { //we only want to do this if the yesno box is closed
			playSound( "menuClick" );
			Logger.Log( "running rerollDeploymentBarks() in CreateCharacterScript" );
			clearDeploymentBarks();
			List< Dictionary<string, string> > generatedBarks = charGenerator.generateBark( 1, "Deployment", unitData.raceAndGender, unitData.charClass, unitData.charName, "...", "[Char1 laughs.]" );
			Logger.Log( "   generated " + generatedBarks.Count + " barks!" );
			if ( generatedBarks.Count > 0 ) {
				deploymentBark1Field.text = generatedBarks[ 0 ][ "txt" ];
			} else {
				deploymentBark1Field.text = "";
			}
			prefField.text = Util.pickFromAmongStrings( new List<string> { "Commander", "boss", "your excellency", "my lord", "my lady", "your holiness", "Father", "Mother" } );
			unsavedChanges = true;
		} else {
			playSound( "menuError" );
		}
	}

	/// <summary>
	/// Re-adds Deployment dialogue from the single bark field with id "dep01", rejecting text that
	/// contains ^, |, ", { or }. getBarksAsString joins saved barks with ^, so that character
	/// cannot appear inside one. The player reference is checked the same way, and only the first
	/// problem gets a message.
	/// </summary>
	public void validateDeploymentBarks() {
		if ( deploymentBarksYesNoWindowCG.alpha == 0f ) { //we only want to do this if the yesno box is closed
			bool errorFound = false;
			// Removing first means validating again does not add duplicate dialogue.
			unitData.removeDialogue( "Deployment", "" );
			List<TMP_InputField> depFields = new List<TMP_InputField>() {
				deploymentBark1Field
			};
			for ( int i=0; i < depFields.Count; i++ ) {
				if ( depFields[ i ].text.Length > 0 ) {
					if ( !depFields[ i ].text.Contains( "^" ) && !depFields[ i ].text.Contains( "|" ) && !depFields[ i ].text.Contains( "\"" ) && !depFields[ i ].text.Contains( "{" ) && !depFields[ i ].text.Contains( "}" ) ) {
						Dictionary<string, string> newDialogue = new Dictionary<string, string> {
							{ "id", "dep0" + ( i + 1 ) },
							{ "txt", depFields[ i ].text },
							{ "type", "Deployment" }
						};
						unitData.addDialogue( new List< Dictionary<string, string> > { newDialogue } );
					} else if ( !errorFound ) {
						errorFound = true;
						playSound( "menuError" );
						deploymentBarkErrorText.text = "Error: Deployment Bark " + ( i + 1 ) + " contains a forbidden character: / , { , } , | , ^ , or \"";
					}
				}
			}
			if ( !prefField.text.Contains( "^" ) && !prefField.text.Contains( "|" ) && !prefField.text.Contains( "\"" ) && !prefField.text.Contains( "{" ) && !prefField.text.Contains( "}" ) ) {
				unitData.playerRef = prefField.text;
			} else if ( !errorFound ) {
				errorFound = true;
				playSound( "menuError" );
				deploymentBarkErrorText.text = "Error: Player Reference contains a forbidden character: / , { , } , | , ^ , or \"";
			}
			if ( !errorFound ) {
				deploymentBarkErrorText.text = "";
				playSound( "menuSelect" );
				Logger.Log( "validated deployment barks!" );
				showAttackBarksWindow();
			}
		} else {
			playSound( "menuError" );
		}
	}
	
	private void showAttackBarksWindow() {
		resetCanvasGroups();
		attackBarksWindowCG.alpha = 1f;
		attackBarksWindowCG.blocksRaycasts = true;
		attackBarksWindowCG.interactable = true;
		portraitCG.alpha = 1f;
	}
		
	public void showYesNoClearAttackBarksWindow() {
		attackBarksYesNoWindowCG.alpha = 1f;
		attackBarksYesNoWindowCG.blocksRaycasts = true;
		attackBarksYesNoWindowCG.interactable = true;
	}

	public void clearYesNoClearAttackBarksWindow() {
		attackBarksYesNoWindowCG.alpha = 0f;
		attackBarksYesNoWindowCG.blocksRaycasts = false;
		attackBarksYesNoWindowCG.interactable = false;
	}

	/// <summary>
	/// Also removes all Attack dialogue from unitData, not only the three fields' entries.
	/// </summary>
	public void clearAttackBarks() {
		attackBark1Field.text = "";
		attackBark2Field.text = "";
		attackBark3Field.text = "";
		unitData.removeDialogue( "Attack", "" );
		clearYesNoClearAttackBarksWindow();
	}
	
	/// <summary>
	/// Fills up to three fields from however many barks come back; fields without a bark are left
	/// blank.
	/// </summary>
	public void rerollAttackBarks() {
		if ( attackBarksYesNoWindowCG.alpha == 0f ) { //we only want to do this if the yesno box is closed
			playSound( "menuClick" );
			Logger.Log( "running rerollAttackBarks() in CreateCharacterScript" );
			clearAttackBarks();
			List< Dictionary<string, string> > generatedBarks = charGenerator.generateBark( 3, "Attack", unitData.raceAndGender, unitData.charClass, unitData.charName, "...", "[Char1 laughs.]" );
			Logger.Log( "   generated " + generatedBarks.Count + " barks!" );
			if ( generatedBarks.Count > 0 ) {
				attackBark1Field.text = generatedBarks[ 0 ][ "txt" ];
			} else {
				attackBark1Field.text = "";
			}
			if ( generatedBarks.Count > 1 ) {
				attackBark2Field.text = generatedBarks[ 1 ][ "txt" ];
			} else {
				attackBark2Field.text = "";
			}
			if ( generatedBarks.Count > 2 ) {
				attackBark3Field.text = generatedBarks[ 2 ][ "txt" ];
			} else {
				attackBark3Field.text = "";
			}
			unsavedChanges = true;
		} else {
			playSound( "menuError" );
		}
	}

	/// <summary>
	/// Same scheme as validateDeploymentBarks for three Attack fields with ids "atk01" to "atk03".
	/// Valid fields are added even when another field fails, and the removal at the start keeps
	/// repeated validation from duplicating them.
	/// </summary>
	public void validateAttackBarks() {
		if ( attackBarksYesNoWindowCG.alpha == 0f ) { //we only want to do this if the yesno box is closed
			bool errorFound = false;
			unitData.removeDialogue( "Attack", "" );
			List<TMP_InputField> depFields = new List<TMP_InputField>() {
				attackBark1Field, attackBark2Field, attackBark3Field
			};
			for ( int i=0; i < depFields.Count; i++ ) {
				if ( depFields[ i ].text.Length > 0 ) {
					if ( !depFields[ i ].text.Contains( "^" ) && !depFields[ i ].text.Contains( "|" ) && !depFields[ i ].text.Contains( "\"" ) && !depFields[ i ].text.Contains( "{" ) && !depFields[ i ].text.Contains( "}" ) ) {
						Dictionary<string, string> newDialogue = new Dictionary<string, string> {
							{ "id", "atk0" + ( i + 1 ) },
							{ "txt", depFields[ i ].text },
							{ "type", "Attack" }
						};
						unitData.addDialogue( new List< Dictionary<string, string> > { newDialogue } );
					} else if ( !errorFound ) {
						errorFound = true;
						playSound( "menuError" );
						attackBarkErrorText.text = "Error: Attack Bark " + ( i + 1 ) + " contains a forbidden character: / , { , } , | , ^ , or \"";
					}
				}
			}
			if ( !errorFound ) {
				attackBarkErrorText.text = "";
				playSound( "menuSelect" );
				Logger.Log( "validated attack barks!" );
				showHealBarksWindow();
			}
		} else {
			playSound( "menuError" );
		}
	}
	
	private void showHealBarksWindow() {
		resetCanvasGroups();
		healBarksWindowCG.alpha = 1f;
		healBarksWindowCG.blocksRaycasts = true;
		healBarksWindowCG.interactable = true;
		portraitCG.alpha = 1f;
	}
		
	public void showYesNoClearHealBarksWindow() {
		healBarksYesNoWindowCG.alpha = 1f;
		healBarksYesNoWindowCG.blocksRaycasts = true;
		healBarksYesNoWindowCG.interactable = true;
	}

	public void clearYesNoClearHealBarksWindow() {
		healBarksYesNoWindowCG.alpha = 0f;
		healBarksYesNoWindowCG.blocksRaycasts = false;
		healBarksYesNoWindowCG.interactable = false;
	}

	public void clearHealBarks() {
		healBark1Field.text = "";
		healBark2Field.text = "";
		healBark3Field.text = "";
		unitData.removeDialogue( "Heal", "" );
		clearYesNoClearHealBarksWindow();
	}
	
	/// <summary>
	/// Same as rerollAttackBarks for Heal barks.
	/// </summary>
	public void rerollHealBarks() {
		if ( healBarksYesNoWindowCG.alpha == 0f ) { //we only want to do this if the yesno box is closed
			playSound( "menuClick" );
			Logger.Log( "running rerollHealBarks() in CreateCharacterScript" );
			clearHealBarks();
			List< Dictionary<string, string> > generatedBarks = charGenerator.generateBark( 3, "Heal", unitData.raceAndGender, unitData.charClass, unitData.charName, "...", "[Char1 laughs.]" );
			Logger.Log( "   generated " + generatedBarks.Count + " barks!" );
			if ( generatedBarks.Count > 0 ) {
				healBark1Field.text = generatedBarks[ 0 ][ "txt" ];
			} else {
				healBark1Field.text = "";
			}
			if ( generatedBarks.Count > 1 ) {
				healBark2Field.text = generatedBarks[ 1 ][ "txt" ];
			} else {
				healBark2Field.text = "";
			}
			if ( generatedBarks.Count > 2 ) {
				healBark3Field.text = generatedBarks[ 2 ][ "txt" ];
			} else {
				healBark3Field.text = "";
			}
			unsavedChanges = true;
		} else {
			playSound( "menuError" );
		}
	}

	/// <summary>
	/// Same checks for Heal barks with ids "heal01" to "heal03", then moves on to build barks.
	/// </summary>
	public void validateHealBarks() {
		if ( healBarksYesNoWindowCG.alpha == 0f ) { //we only want to do this if the yesno box is closed
			bool errorFound = false;
			unitData.removeDialogue( "Heal", "" );
			List<TMP_InputField> depFields = new List<TMP_InputField>() {
				healBark1Field, healBark2Field, healBark3Field
			};
			for ( int i=0; i < depFields.Count; i++ ) {
				if ( depFields[ i ].text.Length > 0 ) {
					if ( !depFields[ i ].text.Contains( "^" ) && !depFields[ i ].text.Contains( "|" ) && !depFields[ i ].text.Contains( "\"" ) && !depFields[ i ].text.Contains( "{" ) && !depFields[ i ].text.Contains( "}" ) ) {
						Dictionary<string, string> newDialogue = new Dictionary<string, string> {
							{ "id", "heal0" + ( i + 1 ) },
							{ "txt", depFields[ i ].text },
							{ "type", "Heal" }
						};
						unitData.addDialogue( new List< Dictionary<string, string> > { newDialogue } );
					} else if ( !errorFound ) {
						errorFound = true;
						playSound( "menuError" );
						healBarkErrorText.text = "Error: Heal Bark " + ( i + 1 ) + " contains a forbidden character: / , { , } , | , ^ , or \"";
					}
				}
			}
			if ( !errorFound ) {
				healBarkErrorText.text = "";
				playSound( "menuSelect" );
				Logger.Log( "validated heal barks!" );
				showBuildBarksWindow();
			}
		} else {
			playSound( "menuError" );
		}
	}
	
	private void showBuildBarksWindow() {
		resetCanvasGroups();
		buildBarksWindowCG.alpha = 1f;
		buildBarksWindowCG.blocksRaycasts = true;
		buildBarksWindowCG.interactable = true;
		portraitCG.alpha = 1f;
	}
		
	public void showYesNoClearBuildBarksWindow() {
		buildBarksYesNoWindowCG.alpha = 1f;
		buildBarksYesNoWindowCG.blocksRaycasts = true;
		buildBarksYesNoWindowCG.interactable = true;
	}

	public void clearYesNoClearBuildBarksWindow() {
		buildBarksYesNoWindowCG.alpha = 0f;
		buildBarksYesNoWindowCG.blocksRaycasts = false;
		buildBarksYesNoWindowCG.interactable = false;
	}

	public void clearBuildBarks() {
		buildBark1Field.text = "";
		buildBark2Field.text = "";
		buildBark3Field.text = "";
		unitData.removeDialogue( "Build", "" );
		clearYesNoClearBuildBarksWindow();
	}
	
	/// <summary>
	/// Same as rerollAttackBarks for Build barks.
	/// </summary>
	public void rerollBuildBarks() {
		if ( buildBarksYesNoWindowCG.alpha == 0f ) { //we only want to do this if the yesno box is closed
			playSound( "menuClick" );
			Logger.Log( "running rerollBuildBarks() in CreateCharacterScript" );
			clearBuildBarks();
			List< Dictionary<string, string> > generatedBarks = charGenerator.generateBark( 3, "Build", unitData.raceAndGender, unitData.charClass, unitData.charName, "...", "[Char1 laughs.]" );
			Logger.Log( "   generated " + generatedBarks.Count + " barks!" );
			if ( generatedBarks.Count > 0 ) {
				buildBark1Field.text = generatedBarks[ 0 ][ "txt" ];
			} else {
				buildBark1Field.text = "";
			}
			if ( generatedBarks.Count > 1 ) {
				buildBark2Field.text = generatedBarks[ 1 ][ "txt" ];
			} else {
				buildBark2Field.text = "";
			}
			if ( generatedBarks.Count > 2 ) {
				buildBark3Field.text = generatedBarks[ 2 ][ "txt" ];
			} else {
				buildBark3Field.text = "";
			}
			unsavedChanges = true;
		} else {
			playSound( "menuError" );
		}
	}

	/// <summary>
	/// Same checks for Build barks with ids "build01" to "build03", then moves on to victory barks.
	/// </summary>
	public void validateBuildBarks() {
		if ( buildBarksYesNoWindowCG.alpha == 0f ) { //we only want to do this if the yesno box is closed
			bool errorFound = false;
			unitData.removeDialogue( "Build", "" );
			List<TMP_InputField> depFields = new List<TMP_InputField>() {
				buildBark1Field, buildBark2Field, buildBark3Field
			};
			for ( int i=0; i < depFields.Count; i++ ) {
				if ( depFields[ i ].text.Length > 0 ) {
					if ( !depFields[ i ].text.Contains( "^" ) && !depFields[ i ].text.Contains( "|" ) && !depFields[ i ].text.Contains( "\"" ) && !depFields[ i ].text.Contains( "{" ) && !depFields[ i ].text.Contains( "}" ) ) {
						Dictionary<string, string> newDialogue = new Dictionary<string, string> {
							{ "id", "build0" + ( i + 1 ) },
							{ "txt", depFields[ i ].text },
							{ "type", "Build" }
						};
						unitData.addDialogue( new List< Dictionary<string, string> > { newDialogue } );
					} else if ( !errorFound ) {
						errorFound = true;
						playSound( "menuError" );
						buildBarkErrorText.text = "Error: Build Bark " + ( i + 1 ) + " contains a forbidden character: / , { , } , | , ^ , or \"";
					}
				}
			}
			if ( !errorFound ) {
				buildBarkErrorText.text = "";
				playSound( "menuSelect" );
				Logger.Log( "validated build barks!" );
				showVictoryBarksWindow();
			}
		} else {
			playSound( "menuError" );
		}
	}
	
	private void showVictoryBarksWindow() {
		resetCanvasGroups();
		victoryBarksWindowCG.alpha = 1f;
		victoryBarksWindowCG.blocksRaycasts = true;
		victoryBarksWindowCG.interactable = true;
		portraitCG.alpha = 1f;
	}
		
	public void showYesNoClearVictoryBarksWindow() {
		victoryBarksYesNoWindowCG.alpha = 1f;
		victoryBarksYesNoWindowCG.blocksRaycasts = true;
		victoryBarksYesNoWindowCG.interactable = true;
	}

	public void clearYesNoClearVictoryBarksWindow() {
		victoryBarksYesNoWindowCG.alpha = 0f;
		victoryBarksYesNoWindowCG.blocksRaycasts = false;
		victoryBarksYesNoWindowCG.interactable = false;
	}

	public void clearVictoryBarks() {
		victoryBark1Field.text = "";
		victoryBark2Field.text = "";
		victoryBark3Field.text = "";
		unitData.removeDialogue( "Victory", "" );
		clearYesNoClearVictoryBarksWindow();
	}
	
	/// <summary>
	/// Same as rerollAttackBarks for Victory barks.
	/// </summary>
	public void rerollVictoryBarks() {
		if ( victoryBarksYesNoWindowCG.alpha == 0f ) { //we only want to do this if the yesno box is closed
			playSound( "menuClick" );
			Logger.Log( "running rerollVictoryBarks() in CreateCharacterScript" );
			clearVictoryBarks();
			List< Dictionary<string, string> > generatedBarks = charGenerator.generateBark( 3, "Victory", unitData.raceAndGender, unitData.charClass, unitData.charName, "...", "[Char1 laughs.]" );
			Logger.Log( "   generated " + generatedBarks.Count + " barks!" );
			if ( generatedBarks.Count > 0 ) {
				victoryBark1Field.text = generatedBarks[ 0 ][ "txt" ];
			} else {
				victoryBark1Field.text = "";
			}
			if ( generatedBarks.Count > 1 ) {
				victoryBark2Field.text = generatedBarks[ 1 ][ "txt" ];
			} else {
				victoryBark2Field.text = "";
			}
			if ( generatedBarks.Count > 2 ) {
				victoryBark3Field.text = generatedBarks[ 2 ][ "txt" ];
			} else {
				victoryBark3Field.text = "";
			}
			unsavedChanges = true;
		} else {
			playSound( "menuError" );
		}
	}
	
	/// <summary>
	/// Same checks for Victory barks with ids "vic01" to "vic03", then moves on to defeat barks.
	/// </summary>
	public void validateVictoryBarks() {
		if ( victoryBarksYesNoWindowCG.alpha == 0f ) { //we only want to do this if the yesno box is closed
			bool errorFound = false;
			unitData.removeDialogue( "Victory", "" );
			List<TMP_InputField> depFields = new List<TMP_InputField>() {
				victoryBark1Field, victoryBark2Field, victoryBark3Field
			};
			for ( int i=0; i < depFields.Count; i++ ) {
				if ( depFields[ i ].text.Length > 0 ) {
					if ( !depFields[ i ].text.Contains( "^" ) && !depFields[ i ].text.Contains( "|" ) && !depFields[ i ].text.Contains( "\"" ) && !depFields[ i ].text.Contains( "{" ) && !depFields[ i ].text.Contains( "}" ) ) {
						Dictionary<string, string> newDialogue = new Dictionary<string, string> {
							{ "id", "vic0" + ( i + 1 ) },
							{ "txt", depFields[ i ].text },
							{ "type", "Victory" }
						};
						unitData.addDialogue( new List< Dictionary<string, string> > { newDialogue } );
					} else if ( !errorFound ) {
						errorFound = true;
						playSound( "menuError" );
						victoryBarkErrorText.text = "Error: Victory Bark " + ( i + 1 ) + " contains a forbidden character: / , { , } , | , ^ , or \"";
					}
				}
			}
			if ( !errorFound ) {
				victoryBarkErrorText.text = "";
				playSound( "menuSelect" );
				Logger.Log( "validated victory barks!" );
				showDefeatBarksWindow();
			}
		} else {
			playSound( "menuError" );
		}
	}
	
	private void showDefeatBarksWindow() {
		resetCanvasGroups();
		defeatBarksWindowCG.alpha = 1f;
		defeatBarksWindowCG.blocksRaycasts = true;
		defeatBarksWindowCG.interactable = true;
		portraitCG.alpha = 1f;
	}
		
	public void showYesNoClearDefeatBarksWindow() {
		defeatBarksYesNoWindowCG.alpha = 1f;
		defeatBarksYesNoWindowCG.blocksRaycasts = true;
		defeatBarksYesNoWindowCG.interactable = true;
	}

	public void clearYesNoClearDefeatBarksWindow() {
		defeatBarksYesNoWindowCG.alpha = 0f;
		defeatBarksYesNoWindowCG.blocksRaycasts = false;
		defeatBarksYesNoWindowCG.interactable = false;
	}
	/// <summary>
	/// Defeat has a single field, like Deployment.
	/// </summary>
	public void clearDefeatBarks() {
		defeatBark1Field.text = "";
		unitData.removeDialogue( "Defeat", "" );
		clearYesNoClearDefeatBarksWindow();
	}
	
	/// <summary>
	/// Requests one Defeat bark with the same generator arguments as the other bark types.
	/// </summary>
	public void rerollDefeatBarks() {
		if ( defeatBarksYesNoWindowCG.alpha == 0f ) { //we only want to do this if the yesno box is closed
			playSound( "menuClick" );
			Logger.Log( "running rerollDefeatBarks() in CreateCharacterScript" );
			clearDefeatBarks();
			List< Dictionary<string, string> > generatedBarks = charGenerator.generateBark( 1, "Defeat", unitData.raceAndGender, unitData.charClass, unitData.charName, "...", "[Char1 laughs.]" );
			Logger.Log( "   generated " + generatedBarks.Count + " barks!" );
			if ( generatedBarks.Count > 0 ) {
				defeatBark1Field.text = generatedBarks[ 0 ][ "txt" ];
			} else {
				defeatBark1Field.text = "";
			}
			unsavedChanges = true;
		} else {
			playSound( "menuError" );
		}
	}

	/// <summary>
	/// Same checks for the one Defeat field with id "def01", then moves on to camp activities.
	/// </summary>
	public void validateDefeatBarks() {
		if ( defeatBarksYesNoWindowCG.alpha == 0f ) { //we only want to do this if the yesno box is closed
			bool errorFound = false;
			unitData.removeDialogue( "Defeat", "" );
			List<TMP_InputField> depFields = new List<TMP_InputField>() {
				defeatBark1Field
			};
			for ( int i=0; i < depFields.Count; i++ ) {
				if ( depFields[ i ].text.Length > 0 ) {
					if ( !depFields[ i ].text.Contains( "^" ) && !depFields[ i ].text.Contains( "|" ) && !depFields[ i ].text.Contains( "\"" ) && !depFields[ i ].text.Contains( "{" ) && !depFields[ i ].text.Contains( "}" ) ) {
						Dictionary<string, string> newDialogue = new Dictionary<string, string> {
							{ "id", "def0" + ( i + 1 ) },
							{ "txt", depFields[ i ].text },
							{ "type", "Defeat" }
						};
						unitData.addDialogue( new List< Dictionary<string, string> > { newDialogue } );
					} else if ( !errorFound ) {
						errorFound = true;
						playSound( "menuError" );
						defeatBarkErrorText.text = "Error: Defeat Bark " + ( i + 1 ) + " contains a forbidden character: / , { , } , | , ^ , or \"";
					}
				}
			}
			if ( !errorFound ) {
				defeatBarkErrorText.text = "";
				playSound( "menuSelect" );
				Logger.Log( "validated defeat barks!" );
				showCampActivitiesWindow();
			}
		} else {
			playSound( "menuError" );
		}
	}

	private void showCampActivitiesWindow() {
		resetCanvasGroups();
		campActivitiesWindowCG.alpha = 1f;
		campActivitiesWindowCG.blocksRaycasts = true;
		campActivitiesWindowCG.interactable = true;
		portraitCG.alpha = 1f;
	}
		
	public void showYesNoClearCampActivitiesWindow() {
		campActivitiesYesNoWindowCG.alpha = 1f;
		campActivitiesYesNoWindowCG.blocksRaycasts = true;
		campActivitiesYesNoWindowCG.interactable = true;
	}

	public void clearYesNoClearCampActivitiesWindow() {
		campActivitiesYesNoWindowCG.alpha = 0f;
		campActivitiesYesNoWindowCG.blocksRaycasts = false;
		campActivitiesYesNoWindowCG.interactable = false;
	}

	/// <summary>
	/// After clearing, the unit still keeps "Rest", which every unit has.
	/// </summary>
	public void clearCampActivities() {
		campActivitiesField.text = "";
		unitData.campActivities = new List<string>{ "Rest" };
		clearYesNoClearCampActivitiesWindow();
	}

	/// <summary>
	/// Writes only the field; unitData.campActivities changes when validateCampActivities runs.
	/// </summary>
	public void rerollCampActivities() {
		playSound( "menuClick" );
		List<string> campActivities = charGenerator.pickRandomCampActivities( unitData.raceAndGender );
		campActivitiesField.text = Util.concatenateStringList( campActivities, "/", true );
		unsavedChanges = true;
	}
	
	/// <summary>
	/// "Rest" always comes first, followed by the field's slash-separated entries.
	/// formatFieldsForUnit removes one "Rest" for display so it is not doubled on the next pass.
	/// This step always succeeds and opens review.
	/// </summary>
	public void validateCampActivities() {
		unitData.campActivities = new List<string>{ "Rest" };
		if ( campActivitiesField.text != "" ) {
			List<string> splitActivities = Util.splitString( campActivitiesField.text, '/' );
			for ( int i=0; i < splitActivities.Count; i++ ) {
				unitData.campActivities.Add( splitActivities[ i ] );
			}
		}
		playSound( "menuSelect" );
		reviewCharacter();
	}

	/// <summary>
	/// Equipment effects are applied (argument false) before the shared character screen draws the
	/// unit in Blue, not under player control.
	/// </summary>
	public void createCharScreen() {
		bool isUnderPlayersControl = false;
		characterReviewScreenCG.alpha = 1f;
		characterReviewScreenCG.blocksRaycasts = true;
		characterReviewScreenCG.interactable = true;
		unitData.applyEqEffects( false );
		characterScreenScript.newCharacter( unitData, null, null, null, "Blue", isUnderPlayersControl );
	}

	private void hideCharScreen() {
		characterScreenScript.hide();
	}
	
	/// <summary>
	/// Does nothing for an incomplete character. It builds a "u" node whose attributes are mostly
	/// slash-joined strings and tries to add it to the campaign's PremadeUnits.xml, passing loadID
	/// and "u" to addToExistingXML. When that returns false, it writes a new file with a
	/// PremadeUnits root carrying the campaign name and edit time. On success it clears
	/// unsavedChanges and rereads the unit library.
	/// </summary>
	public void saveCharacter() {
		Logger.Log( "running saveCharacter() in CreateCharacterScript!" );
		if ( editingCompleteCharacter ) {
			SaveXML saveXML = new SaveXML();
			nodeData campAttributes = new nodeData();
			campAttributes.set( "PremadeUnits", "" );
			campAttributes.attributes.Add( "campaign", Util.currCampaign );
			campAttributes.attributes.Add( "lastEdited", Util.getSystemDateAndTime() );
			List<parentNode> campChildrenToAdd = new List<parentNode>();
			campChildrenToAdd.Add( new parentNode() );
			campChildrenToAdd[ 0 ].set( "Characters", "" ); //yup, you have to set the attributes AS you create the parent nodes you're adding to
			nodeData unitNode = new nodeData();
			unitNode.set( "u", "" );
			unitNode.attributes.Add( "category", unitData.category );
			unitNode.attributes.Add( "is3D", "false" );
			unitNode.attributes.Add( "isGeneric", Util.boolToString( unitData.isGeneric ) );
			// name keeps apostrophes as "~~" while loadID drops them; for example, first name
			// "A'b" with an empty last name gives name "A~~b/" and loadID "Ab/".
			unitNode.attributes.Add( "name", unitData.charName[ 0 ].Replace( "'", "~~" ) + "/" + unitData.charName[ 1 ].Replace( "'", "~~" ) );
			unitNode.attributes.Add( "loadID", unitData.charName[ 0 ].Replace( "'", "" ) + "/" + unitData.charName[ 1 ].Replace( "'", "" ) );
			// "_Either" is removed from the sprite set name before it is stored.
			unitNode.attributes.Add( "spriteSet", unitData.spriteSet.Replace( "_Either", "" ) );
			// Custom-built portraits are saved element by element. Generic or "Unique" portraits
			// are saved by pName, with "_F" and "_M" removed for gender "Either".
			if ( !isGenericPortrait && !isUniquePortrait ) {
				unitNode.attributes.Add( "portrait", getCustomPortraitString( unitData.portrait ) );
			} else {
				if ( unitData.raceAndGender[ 1 ] == "Either" ) {
					unitNode.attributes.Add( "portrait", unitData.portrait.pName.Replace( "_F", "" ).Replace( "_M", "" ) );
				} else {
					unitNode.attributes.Add( "portrait", unitData.portrait.pName );
				}
			}
			unitNode.attributes.Add( "defaultSkillAnim", unitData.defaultSkillAnim );
			unitNode.attributes.Add( "defaultExpression", unitData.defaultFacialExpression );
			unitNode.attributes.Add( "race", unitData.raceAndGender[ 0 ] );
			unitNode.attributes.Add( "sex", unitData.raceAndGender[ 1 ] );
			unitNode.attributes.Add( "sexPref", unitData.raceAndGender[ 2 ] );
			unitNode.attributes.Add( "pronouns", unitData.raceAndGender[ 3 ] );
			unitNode.attributes.Add( "playerRef", unitData.playerRef );
			unitNode.attributes.Add( "charClass", unitData.charClass );
			unitNode.attributes.Add( "moveType", unitData.moveType );
			unitNode.attributes.Add( "moveSound", unitData.moveSound );
			// The selfLight floats are joined with "/", and the animation name, if any, is
			// appended as one more "/" part.
			unitNode.attributes.Add( "selfLight", getFloatListAsString( unitData.selfLight, "/" ) );
			if ( unitData.selfLightAnim.Length > 0 ) {
				unitNode.attributes[ "selfLight" ] = unitNode.attributes[ "selfLight" ] + "/" + unitData.selfLightAnim;
			}
			unitNode.attributes.Add( "voiceSet", unitData.voiceSet );
			unitNode.attributes.Add( "voicePitch", unitData.voicePitch + "" );
			unitNode.attributes.Add( "counterAttacks", Util.concatenateStringList( unitData.counterAttacks, "/" ) );
			unitNode.attributes.Add( "onDeath", unitData.onDeath );
			// Inventory is saved from the field text, so it keeps [E] markers and generatedFrom
			// names exactly as shown.
			unitNode.attributes.Add( "inventory", invField.text.Replace( "'", "~~" ) );
			unitNode.attributes.Add( "skills", Util.concatenateStringList( unitData.skills, "/" ) );
			unitNode.attributes.Add( "masteries", Util.concatenateStringList( unitData.masteries, "/" ) );
			unitNode.attributes.Add( "stats", getStatsOrGrowthsAsString( unitData.baseStats ) );
			unitNode.attributes.Add( "tags", Util.concatenateStringList( Util.unitTagsToStringList( unitData.tags ), "/" ) );
			unitNode.attributes.Add( "statGrowths", getStatsOrGrowthsAsString( unitData.statGrowths ) );
			unitNode.attributes.Add( "skillProgression", getSkillProgAsString( unitData.skillProgression ) );
			// Each bark type becomes one attribute with its barks joined by "^".
			unitNode.attributes.Add( "depBarks", getBarksAsString( unitData.getAllDialogueOfType( "Deployment" ) ) );
			unitNode.attributes.Add( "atkBarks", getBarksAsString( unitData.getAllDialogueOfType( "Attack" ) ) );
			unitNode.attributes.Add( "healBarks", getBarksAsString( unitData.getAllDialogueOfType( "Heal" ) ) );
			unitNode.attributes.Add( "buildBarks", getBarksAsString( unitData.getAllDialogueOfType( "Build" ) ) );
			unitNode.attributes.Add( "vicBarks", getBarksAsString( unitData.getAllDialogueOfType( "Victory" ) ) );
			unitNode.attributes.Add( "defBarks", getBarksAsString( unitData.getAllDialogueOfType( "Defeat" ) ) );
			unitNode.attributes.Add( "bioDetails", getBioDetailsAsString( unitData.bioDetails ) );
			unitNode.attributes.Add( "campActivities", Util.concatenateStringList( unitData.campActivities, "/" ) );
			campChildrenToAdd[ 0 ].children.Add( unitNode );
			// The target folder is this campaign's folder under the custom content path.
			bool exportWasSuccessful = saveXML.addToExistingXML( Util.getCustomContentPath( "Custom Campaigns/" + Util.currCampaign ) + "/", "PremadeUnits.xml", null, campChildrenToAdd, "loadID", "u", true );
			if ( !exportWasSuccessful ) {
				exportWasSuccessful = saveXML.saveNewXML( Util.getCustomContentPath( "Custom Campaigns/" + Util.currCampaign ) + "/", "PremadeUnits.xml", campAttributes, null, campChildrenToAdd );
			}
			if ( exportWasSuccessful ) {
				playSound( "menuSelect" );
				unsavedChanges = false;
				savedText.text = "Saved!";
				buildUnitLibrary();
			}
		}
	}

	/// <summary>
	/// Joins the floats with the connector, each in the current culture's format; for example, [1,
	/// 2] gives "1/2". A null or empty list, or a null connector, gives "".
	/// </summary>
	private string getFloatListAsString( List<float> startingList, string connector = "/" ) {
		System.Text.StringBuilder newString = new System.Text.StringBuilder();
		if ( startingList != null && connector != null ) {
			if ( startingList.Count > 0 ) {
				newString = new System.Text.StringBuilder( startingList[ 0 ].ToString() );
				if ( startingList.Count > 1 ) {
					for ( int i = 1; i < startingList.Count; i++ ) {
						newString.Append( connector );
						newString.Append( startingList[ i ].ToString() );
					}
				}
			}
		}
		return newString.ToString();
	}

	/// <summary>
	/// Joins each bark's "txt" with "^"; a bark without txt is logged and left out.
	/// </summary>
	private string getBarksAsString( List< Dictionary<string, string> > barks ) {
		Logger.Log( "converting " + barks.Count + " barks into a string" );
		string newString = "";
		for ( int i=0; i < barks.Count; i++ ) {
			string barkTxt = "";
			barks[ i ].TryGetValue( "txt", out barkTxt );
			if ( barkTxt != null ) {
				Logger.Log( "   got barkTxt: " + barkTxt );
				newString += barkTxt;
				if ( i < barks.Count - 1 ) {
					newString += "^";
				}
			} else {
				Logger.Log( "   ERROR: barkTxt is null for some reason!" );
			}
		}	
		return newString;
	}

	/// <summary>
	/// Joins each entry's ToString with "/", the same separator validateSkills splits on.
	/// </summary>
	private string getSkillProgAsString( List<SkillProgression> skillProgression ) {
		string newString = "";
		for ( int i=0; i < skillProgression.Count; i++ ) {
			newString += skillProgression[ i ].ToString();
			if ( i < skillProgression.Count - 1 ) {
				newString += "/";
			}
		}
		return newString;
	}
	
	/// <summary>
	/// Writes "key,value" pairs separated by "/" in the dictionary's order; for example, Health 20
	/// and Speed 5 give "Health,20/Speed,5". Keys and Values of one dictionary enumerate in
	/// matching order, so index i pairs them correctly.
	/// </summary>
	private string getStatsOrGrowthsAsString( Dictionary<string, int> statsOrGrowths ) {
		string newString = "";
		List<string> keys = new List<string>( statsOrGrowths.Keys );
		List<int> values = new List<int>( statsOrGrowths.Values );
		for ( int i=0; i < keys.Count; i++ ) {
			newString += ( keys[ i ] + "," + values[ i ] );
			if ( i < keys.Count - 1 ) {
				newString += "/";
			}
		}
		return newString;
	}

	/// <summary>
	/// Writes each key followed by its values with commas, with entries separated by "/", such as
	/// "k1,a,b/k2,c"; null gives "".
	/// </summary>
	private string getBioDetailsAsString( Dictionary<string, List<string>> bioDetails ) {
		string newString = "";
		if ( bioDetails != null ) {
			List<string> keys = new List<string>( bioDetails.Keys );
			List<List<string>> values = new List<List<string>>( bioDetails.Values );
			for ( int i=0; i < keys.Count; i++ ) {
				newString += keys[ i ];
				for ( int j=0; j < values[ i ].Count; j++ ) {
					newString += ( "," + values[ i ][ j ] );
				}
				if ( i < keys.Count - 1 ) {
					newString += "/";
				}
			}
		}
		return newString;
	}
	
	/// <summary>
	/// Uses item names with apostrophes turned into "~~", plus [E] on equipped items, joined with
	/// "/".
	/// </summary>
	private string getInventoryAsString ( LoadedCharacter _unitData ) {
		string newString = "";
		for ( int i=0; i < _unitData.inventory.Count; i++ ) {
			string newName = _unitData.inventory[ i ].itemName.Replace( "'", "~~" );
			if ( _unitData.isEquipped( _unitData.inventory[ i ].itemID ) ) {
				newName += "[E]";
			}
			if ( i < _unitData.inventory.Count - 1 ) {
				newName += "/";
			}
			newString += newName;
		}
		Logger.Log( "produced inventory string: " + newString );
		return newString;
	}
	
	/// <summary>
	/// Builds "Generated:" followed by "Key,value" parts separated by "/". Positioned elements
	/// carry "(x_y_scale)", for example "Head,head3(0_0_1)", and each accessory adds
	/// "/Accessory-&lt;type&gt;,&lt;image&gt;(x_y_scale)" after the mouth.
	/// </summary>
	private string getCustomPortraitString( PortraitValues portrait ) {
		string newPortraitString = "Generated:"
			+ "Species," + portrait.race + "/"
			+ "Gender," + portrait.gender + "/"
			+ "Class," + portrait.charClass + "/"
			+ "SkinPalette," + portrait.skinPalette + "/"
			+ "EyePalette," + portrait.eyePalette + "/"
			+ "HairPalette," + portrait.hairPalette + "/"
			+ "Head," + portrait.head.elementID + "(" + portrait.head.elementX + "_" + portrait.head.elementY + "_" + portrait.head.elementScale + ")/"
			+ "HairHorns," + portrait.hairHornsSpikes.elementID + "(" + portrait.hairHornsSpikes.elementX + "_" + portrait.hairHornsSpikes.elementY + "_" + portrait.hairHornsSpikes.elementScale + ")/"
			+ "HairHorns2," + portrait.hairHornsSpikes2.elementID + "(" + portrait.hairHornsSpikes2.elementX + "_" + portrait.hairHornsSpikes2.elementY + "_" + portrait.hairHornsSpikes2.elementScale + ")/"
			+ "EyeL," + portrait.eyeL.elementID + "(" + portrait.eyeL.elementX + "_" + portrait.eyeL.elementY + "_" + portrait.eyeL.elementScale + ")/"
			+ "EyeR," + portrait.eyeR.elementID + "(" + portrait.eyeR.elementX + "_" + portrait.eyeR.elementY + "_" + portrait.eyeR.elementScale + ")/"
			+ "Nose," + portrait.nose.elementID + "(" + portrait.nose.elementX + "_" + portrait.nose.elementY + "_" + portrait.nose.elementScale + ")/"
			+ "Mouth," + portrait.mouthSnout.elementID + "(" + portrait.mouthSnout.elementX + "_" + portrait.mouthSnout.elementY + "_" + portrait.mouthSnout.elementScale + ")";
		for ( int i=0; i < portrait.accessories.Count; i++ ) {
			newPortraitString += "/Accessory-" + portrait.accessories[ i ].accessoryType + "," + portrait.accessories[ i ].image + "(" + portrait.accessories[ i ].elementX + "_" + portrait.accessories[ i ].elementY + "_" + portrait.accessories[ i ].elementScale + ")";
		}
		return newPortraitString;
	}

	/// <summary>
	/// Hides every wizard window and yes/no dialog, the review screen, load window, exit prompt,
	/// item box and random-generation window, and tints Save red until the character is complete.
	/// Each show… method calls this first so only one step is visible.
	/// </summary>
	private void resetCanvasGroups() {
		portraitCG.alpha = 0f;
		backBtn.image.color = whiteBase;
		if ( !editingCompleteCharacter ) {
			saveBtn.image.color = reddedOut;
		} else {
			saveBtn.image.color = whiteBase;
		}
		hideSaveAndExitWindow();
		hideItemBoxWindow();
		characterReviewScreenCG.alpha = 0f;
		characterReviewScreenCG.blocksRaycasts = false;
		characterReviewScreenCG.interactable = false;
		campActivitiesWindowCG.alpha = 0f;
		campActivitiesWindowCG.blocksRaycasts = false;
		campActivitiesWindowCG.interactable = false;
		defeatBarksWindowCG.alpha = 0f;
		defeatBarksWindowCG.blocksRaycasts = false;
		defeatBarksWindowCG.interactable = false;
		defeatBarksYesNoWindowCG.alpha = 0f;
		defeatBarksYesNoWindowCG.blocksRaycasts = false;
		defeatBarksYesNoWindowCG.interactable = false;
		victoryBarksYesNoWindowCG.alpha = 0f;
		victoryBarksYesNoWindowCG.blocksRaycasts = false;
		victoryBarksYesNoWindowCG.interactable = false;
		victoryBarksWindowCG.alpha = 0f;
		victoryBarksWindowCG.blocksRaycasts = false;
		victoryBarksWindowCG.interactable = false;
		buildBarksYesNoWindowCG.alpha = 0f;
		buildBarksYesNoWindowCG.blocksRaycasts = false;
		buildBarksYesNoWindowCG.interactable = false;
		buildBarksWindowCG.alpha = 0f;
		buildBarksWindowCG.blocksRaycasts = false;
		buildBarksWindowCG.interactable = false;
		healBarksYesNoWindowCG.alpha = 0f;
		healBarksYesNoWindowCG.blocksRaycasts = false;
		healBarksYesNoWindowCG.interactable = false;
		healBarksWindowCG.alpha = 0f;
		healBarksWindowCG.blocksRaycasts = false;
		healBarksWindowCG.interactable = false;
		attackBarksYesNoWindowCG.alpha = 0f;
		attackBarksYesNoWindowCG.blocksRaycasts = false;
		attackBarksYesNoWindowCG.interactable = false;
		attackBarksWindowCG.alpha = 0f;
		attackBarksWindowCG.blocksRaycasts = false;
		attackBarksWindowCG.interactable = false;
		deploymentBarksYesNoWindowCG.alpha = 0f;
		deploymentBarksYesNoWindowCG.blocksRaycasts = false;
		deploymentBarksYesNoWindowCG.interactable = false;
		deploymentBarksWindowCG.alpha = 0f;
		deploymentBarksWindowCG.blocksRaycasts = false;
		deploymentBarksWindowCG.interactable = false;
		invCounterattacksWindowCG.alpha = 0f;
		invCounterattacksWindowCG.blocksRaycasts = false;
		invCounterattacksWindowCG.interactable = false;
		skillsYesNoWindowCG.alpha = 0f;
		skillsYesNoWindowCG.blocksRaycasts = false;
		skillsYesNoWindowCG.interactable = false;
		skillsWindowCG.alpha = 0f;
		skillsWindowCG.blocksRaycasts = false;
		skillsWindowCG.interactable = false;
		increaseLevelYesNoWindowCG.alpha = 0f;
		increaseLevelYesNoWindowCG.blocksRaycasts = false;
		increaseLevelYesNoWindowCG.interactable = false;
		statsWindowCG.alpha = 0f;
		statsWindowCG.blocksRaycasts = false;
		statsWindowCG.interactable = false;
		statGrowthsWindowCG.alpha = 0f;
		statGrowthsWindowCG.blocksRaycasts = false;
		statGrowthsWindowCG.interactable = false;
		nameWindowCG.alpha = 0f;
		nameWindowCG.blocksRaycasts = false;
		nameWindowCG.interactable = false;
		portraitWindowCG.alpha = 0f;
		portraitWindowCG.blocksRaycasts = false;
		portraitWindowCG.interactable = false;
		expressionChooserWindowCG.alpha = 0f;
		expressionChooserWindowCG.blocksRaycasts = false;
		expressionChooserWindowCG.interactable = false;
		genderWindowCG.alpha = 0f;
		genderWindowCG.blocksRaycasts = false;
		genderWindowCG.interactable = false;
		classWindowCG.alpha = 0f;
		classWindowCG.blocksRaycasts = false;
		classWindowCG.interactable = false;
		speciesWindowCG.alpha = 0f;
		speciesWindowCG.blocksRaycasts = false;
		speciesWindowCG.interactable = false;
		hideGenerateRandomCharWindow();
		uniqueVsGenericWindowCG.alpha = 0f;
		uniqueVsGenericWindowCG.blocksRaycasts = false;
		uniqueVsGenericWindowCG.interactable = false;
		loadCharWindowCG.alpha = 0f;
		loadCharWindowCG.blocksRaycasts = false;
		loadCharWindowCG.interactable = false;
	}
	#endregion

	#region load character
	/// <summary>
	/// Uses the same unsaved-changes guard in "loading" mode; otherwise it toggles the load window.
	/// </summary>
	public void showLoadCharWindow() {
		if ( unsavedChanges && !ignoreUnsavedChanges ) {
			showSaveAndNewCharWindow( "loading" );
			return;
		}
		ignoreUnsavedChanges = false;
		if ( !loadCharWindowCG.interactable ) {
			loadCharWindowCG.alpha = 1f;
			loadCharWindowCG.blocksRaycasts = true;
			loadCharWindowCG.interactable = true;
			configureCharButtons();
		} else {
			hideLoadCharWindow();
		}
	}

	public void hideLoadCharWindow() {
		loadCharWindowCG.alpha = 0f;
		loadCharWindowCG.blocksRaycasts = false;
		loadCharWindowCG.interactable = false;
	}

	/// <summary>
	/// The page count is float division rounded up; for example, 40 characters / 32 = 1.25, so 2
	/// pages. Button i shows the loadID of entry loadCharPage*32+i, and buttons past the list get
	/// empty text.
	/// </summary>
	private void configureCharButtons() {
		Logger.Log( "running configureCharButtons() in CreateCharacterScript" );
		if ( characterLibrary != null ) {
			float totalChars = (float)characterLibrary.Count;
			loadCharTotalPages = Mathf.CeilToInt( totalChars / (float)loadCharsPerPage ); //rounds up if there's a remainder
			loadCharPagePicker.passData( loadCharPage, "0-" + loadCharTotalPages, 5, "Next", "Prev." );
			Logger.Log( "   characterLibrary.Count = " + characterLibrary.Count + "; loadCharsPerPage = " + loadCharsPerPage + "; loadCharTotalPages = " + loadCharTotalPages );
			int firstCharOnPage = loadCharPage * loadCharsPerPage;
			for ( int i=0; i < loadCharsPerPage; i++ ) {
				int newCharNum = firstCharOnPage + i;
				if ( newCharNum < characterLibrary.Count ) {
					string unitDisplayName = "";
					characterLibrary[ newCharNum ].TryGetValue( "loadID", out unitDisplayName );
					if ( unitDisplayName != null ) {
						charButtons[ i ].GetComponentInChildren<TextMeshProUGUI>().text = unitDisplayName;
					}
				} else {
					charButtons[ i ].GetComponentInChildren<TextMeshProUGUI>().text = "";
				}
			}
		}
	}

	public void incrementLoadCharPage() {
		loadCharPage = loadCharPagePicker.getValue();
		configureCharButtons();
	}

	/// <summary>
	/// The index is page*32 + button, so page 1, button 3 is entry 35. A blank button past the list
	/// plays an error sound.
	/// </summary>
	public void selectNewUnit( int fromBtn ) {
		Logger.Log( "running selectNewUnit(); fromBtn = " + fromBtn );
		int unitNum = loadCharPage * loadCharsPerPage + fromBtn;
		if ( unitNum < characterLibrary.Count ) {
			string unitDisplayName = "";
			characterLibrary[ unitNum ].TryGetValue( "loadID", out unitDisplayName );
			if ( unitDisplayName != null ) {
				loadCharacter( unitNum );
				playSound( "menuSelect" );
			}
		} else {
			playSound( "menuError" );
		}
	}

	/// <summary>
	/// Linear search for the first entry whose loadID equals the argument; returns -1 when none
	/// matches.
	/// </summary>
	private int getUnitNumFromLoadID( string loadID ) {
		int unitNum = -1;
		for ( int i=0; i < characterLibrary.Count; i++ ) {
			string currLoadID = "";
			characterLibrary[ i ].TryGetValue( "loadID", out currLoadID );
			if ( currLoadID != null ) {
				if ( currLoadID == loadID ) {
					unitNum = i;
					break;
				}
			}
		}
		return unitNum;
	}

	/// <summary>
	/// Builds the unit from the saved template and fills every field, then rebuilds inventory from
	/// the raw saved inventory string, which also rewrites invField. A loaded unit counts as
	/// complete (it goes to review) and as having no unsaved changes.
	/// </summary>
	private void loadCharacter( int unitNum ) {
		Logger.Log( "running loadCharacter() in CreateCharacterScript" );
		unitData = Util.convertTemplateToUnit( characterLibrary[ unitNum ] );
		foreach ( KeyValuePair<string, int> stat in unitData.baseStats ) {
			Logger.Log( "   " + unitData.getName() + " " + stat.Key + " = " + stat.Value );
		}
		formatFieldsForUnit();
		string inv = "";
		characterLibrary[ unitNum ].TryGetValue( "inventory", out inv );
		turnInventoryStringIntoItems( inv );
		classInfo = Util.getCharClass( unitData.charClass );
		needToGeneratePortrait = false;
		creatingRandomCharacter = false;
		if ( unitData.isGeneric ) {
			isGenericPortrait = true;
		} else {
			isGenericPortrait = false;
		}
		savedText.text = "";
		unsavedChanges = false;
		reviewCharacter();
	}

	/// <summary>
	/// Produces a slash list of item names, using generatedFrom when it is set, with [E] on
	/// equipped items.
	/// </summary>
	private string convertInventoryToString() {
		List<string> savableInventory = new List<string>();
		for ( int i=0; i < unitData.inventory.Count; i++ ) {
			Logger.Log( "   processing " + unitData.inventory[ i ].itemName + ", generatedFrom " + unitData.inventory[ i ].generatedFrom );
			string newName = "";
			if ( unitData.inventory[ i ].generatedFrom == "" ) {
				newName = unitData.inventory[ i ].itemName; //we want this to use the name of the item instead of the generatedFrom name if possible
			} else {
				newName = unitData.inventory[ i ].generatedFrom;
			}
			if ( unitData.isEquipped( unitData.inventory[ i ].itemID ) ) {
				newName += "[E]";
				Logger.Log( "     equipped! newName = " + newName );
			}
			savableInventory.Add( newName );
		}
		return Util.concatenateStringList( savableInventory, "/" );
	}

	/// <summary>
	/// Copies unitData into every input field and redraws the portrait. Pronouns are shown only
	/// when the stored text has at least three slash parts. Bark fields are cleared, then each
	/// Attack, Heal, Build or Victory bark fills the first empty field of its type, so at most
	/// three of each appear. Deployment and Defeat each show the last one found.
	/// </summary>
	private void formatFieldsForUnit() {
		charNameText.text = Util.joinName( unitData.charName );
		portraitScript.newPortrait( unitData.portrait, unitData.defaultFacialExpression, "Blue" );
		if ( unitData.portrait.race == "Unique" ) {
			isUniquePortrait = true;
		} else {
			isUniquePortrait = false;
		}
		firstNameField.text = unitData.charName[ 0 ];
		lastNameField.text = unitData.charName[ 1 ];
		himerField.text = "";
		hiserField.text = "";
		hesheField.text = "";
		if ( unitData.raceAndGender.Count > 3 ) {
			if ( unitData.raceAndGender[ 3 ] != "" ) {
				List<string> splitPronouns = Util.splitString( unitData.raceAndGender[ 3 ], '/' );
				if ( splitPronouns.Count > 2 ) {
					himerField.text = splitPronouns[ 0 ];
					hiserField.text = splitPronouns[ 1 ];
					hesheField.text = splitPronouns[ 2 ];
				}
			}
		}
		updateSkillMasteryFields();
		invField.text = convertInventoryToString();
		counterattacksField.text = Util.concatenateStringList( unitData.counterAttacks, "/" );
		onDeathAttackField.text = unitData.onDeath;
		deploymentBark1Field.text = "";
		prefField.text = "";
		attackBark1Field.text = "";
		attackBark2Field.text = "";
		attackBark3Field.text = "";
		healBark1Field.text = "";
		healBark2Field.text = "";
		healBark3Field.text = "";
		buildBark1Field.text = "";
		buildBark2Field.text = "";
		buildBark3Field.text = "";
		victoryBark1Field.text = "";
		victoryBark2Field.text = "";
		victoryBark3Field.text = "";
		defeatBark1Field.text = "";
		campActivitiesField.text = "";
		if ( unitData.dialogueSentences != null ) {
			for ( int i=0; i < unitData.dialogueSentences.Count; i++ ) {
				string barkType = "";
				unitData.dialogueSentences[ i ].TryGetValue( "type", out barkType );
				string barkTxt = "";
				unitData.dialogueSentences[ i ].TryGetValue( "txt", out barkTxt );
				if ( barkType != null && barkTxt != null ) {
					if ( barkType == "Deployment" ) {
						deploymentBark1Field.text = barkTxt;
					} else if ( barkType == "Defeat" ) {
						defeatBark1Field.text = barkTxt;
					} else if ( barkType == "Attack" ) {
						if ( attackBark1Field.text == "" ) {
							attackBark1Field.text = barkTxt;
						} else if ( attackBark2Field.text == "" ) {
							attackBark2Field.text = barkTxt;
						} else if ( attackBark3Field.text == "" ) {
							attackBark3Field.text = barkTxt;
						}
					} else if ( barkType == "Heal" ) {
						if ( healBark1Field.text == "" ) {
							healBark1Field.text = barkTxt;
						} else if ( healBark2Field.text == "" ) {
							healBark2Field.text = barkTxt;
						} else if ( healBark3Field.text == "" ) {
							healBark3Field.text = barkTxt;
						}
					} else if ( barkType == "Build" ) {
						if ( buildBark1Field.text == "" ) {
							buildBark1Field.text = barkTxt;
						} else if ( buildBark2Field.text == "" ) {
							buildBark2Field.text = barkTxt;
						} else if ( buildBark3Field.text == "" ) {
							buildBark3Field.text = barkTxt;
						}
					} else if ( barkType == "Victory" ) {
						if ( victoryBark1Field.text == "" ) {
							victoryBark1Field.text = barkTxt;
						} else if ( victoryBark2Field.text == "" ) {
							victoryBark2Field.text = barkTxt;
						} else if ( victoryBark3Field.text == "" ) {
							victoryBark3Field.text = barkTxt;
						}
					}
				}
			}
		}
		if ( unitData.playerRef != null && unitData.playerRef != "" ) {
			prefField.text = unitData.playerRef;
		}
		// A copy is edited so that unitData keeps its "Rest" entry.
		if ( unitData.campActivities != null && unitData.campActivities.Count > 0 ) { 
			List<string> campActivitiesToPrint = Util.cloneStringList( unitData.campActivities );
			for ( int i=0; i < campActivitiesToPrint.Count; i++ ) {
				if ( campActivitiesToPrint[ i ] == "Rest" ) {
					campActivitiesToPrint.RemoveAt( i );
					break; //this assumes only one Rest will ever happen
				}
			}
			campActivitiesField.text = Util.concatenateStringList( campActivitiesToPrint, "/" );
		}

	}
	#endregion
	
	public void cancelButton() { //launched by back button or escape; cancels out of current menu and returns to the previous one
		Logger.Log( "running cancelButton() in CreateCharacterScript" );
		savedText.text = "";
		// The review screen is checked by interactable and the other windows by alpha 1; the
		// branches follow the wizard in reverse. Generic units go back from review to inventory,
		// because they skip the bark windows.
		if ( characterReviewScreenCG.interactable ) {
			Logger.Log( "backing out of characterReviewScreen" );
			if ( unitData.isGeneric ) {
				showInvCountersWindow();
				hideCharScreen();
				charNameText.text = Util.joinName( unitData.charName );
			} else {
				showCampActivitiesWindow();
				hideCharScreen();
				charNameText.text = Util.joinName( unitData.charName );
			}
		} else if ( campActivitiesWindowCG.alpha == 1f ) {
			Logger.Log( "backing out of campActivitiesWindow" );
			showDefeatBarksWindow();
		} else if ( defeatBarksWindowCG.alpha == 1f ) {
			Logger.Log( "backing out of defeatBarksWindow" );
			showVictoryBarksWindow();
		} else if ( victoryBarksWindowCG.alpha == 1f ) {
			Logger.Log( "backing out of victoryBarksWindow" );
			showBuildBarksWindow();
		} else if ( buildBarksWindowCG.alpha == 1f ) {
			Logger.Log( "backing out of buildBarksWindow" );
			showHealBarksWindow();
		} else if ( healBarksWindowCG.alpha == 1f ) {
			Logger.Log( "backing out of healBarksWindow" );
			showAttackBarksWindow();
		} else if ( attackBarksWindowCG.alpha == 1f ) {
			Logger.Log( "backing out of attackBarksWindow" );
			showDeploymentBarksWindow();
		} else if ( deploymentBarksWindowCG.alpha == 1f ) {
			Logger.Log( "backing out of deploymentBarksWindow" );
			showInvCountersWindow();
		} else if ( invCounterattacksWindowCG.alpha == 1f ) {
			Logger.Log( "backing out of invCounterattacksWindow" );
			showSkillsWindow();
		} else if ( skillsWindowCG.alpha == 1f ) {
			Logger.Log( "backing out of skillsWindow" );
			showStatsWindow();
		} else if ( statsWindowCG.alpha == 1f ) {
			Logger.Log( "backing out of statsWindow" );
			showStatGrowthsWindow();
		} else if ( statGrowthsWindowCG.alpha == 1f ) {
			Logger.Log( "backing out of statGrowthsWindow" );
			showNameWindow();
		} else if ( nameWindowCG.alpha == 1f ) {
			// Generic units go back to gender. Unique units go back to the portrait editor unless
			// their gender is "Either", in which case non-golems go back to gender.
			Logger.Log( "backing out of nameWindow" );
			if ( unitData.isGeneric ) {
				showGenderWindow();
			} else if ( unitData.raceAndGender[ 1 ] != "Either" ) {
				showPortraitWindow();
			} else if ( unitData.raceAndGender[ 0 ] != "Golem" ) {
				isGenericPortrait = false;
				showGenderWindow();
			}
		} else if ( portraitWindowCG.alpha == 1f ) {
			Logger.Log( "backing out of portraitWindow" );
			// Going back to the gender window clears the generic-portrait flag.
			if ( unitData.raceAndGender[ 0 ] != "Golem" ) { //Golem characters don't use genders
				isGenericPortrait = false;
				showGenderWindow();
			} else {
				showClassWindow();
			}
		} else if ( genderWindowCG.alpha == 1f ) {
			Logger.Log( "backing out of genderWindow" );
			showClassWindow();
		} else if ( classWindowCG.alpha == 1f ) {
			Logger.Log( "backing out of classWindow" );
			showSpeciesWindow();
		} else if ( speciesWindowCG.alpha == 1f ) {
			Logger.Log( "backing out of speciesWindow" );
			showUniqueVsGenericWindow();
		}
	}

	/// <summary>
	/// Plays a sound only when a SoundManager player exists, so the scene also runs without one.
	/// </summary>
	public void playSound( string sfxName ) {
		if ( SoundManager.player != null ) {
			SoundManager.player.playSound( sfxName );
		}
	}
	public void playMusic( string trackName ) {
		if ( SoundManager.player != null ) {
			SoundManager.player.playMusic( trackName );
		}
	}

	/// <summary>
	/// Polls keys every frame. Tab, Cancel and L act on release rather than press, so holding a key
	/// triggers once. "Shift", "Cancel" and "L" must be defined as Input Manager buttons, or
	/// Input.GetButton throws.
	/// </summary>
	private void Update() {
		if (Input.GetKeyDown(KeyCode.Tab)) {
			tabPressed = true;
		}
		if ( Input.GetKeyUp(KeyCode.Tab) && tabPressed) {
			focusOnNextInputField();
			tabPressed = false;
		}
		if (Input.GetButton("Shift") && !shiftPressed) { //pressed
			shiftPressed = true;
		}
		if (Input.GetButtonUp("Shift") && shiftPressed) { //released
			shiftPressed = false;
		}
		if ( Input.GetButton( "Cancel" ) && !cancelButtonPressed ) { //pressed
			cancelButtonPressed = true;
		}
		if ( Input.GetButtonUp( "Cancel" ) && cancelButtonPressed ) { //released
			cancelButtonPressed = false;
			cancelButton();
		}
		if ( Input.GetButton( "L" ) && !lPressed ) { 
			Logger.Log( "   Log press detected!" );
			lPressed = true;
		}
		if ( Input.GetButtonUp( "L" ) && lPressed ) { 
			Logger.Log( "   Log release detected!" );
			lPressed = false;
			// Releasing L writes the accumulated log through Logger.saveLog.
			Logger.saveLog();
		}
	}
}
