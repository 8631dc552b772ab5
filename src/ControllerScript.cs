/*
 * Sets up a battle scene: on Start it reads the last used save slot, builds the game's data
 * libraries, loads the current level and its conditions, creates armies, places the battlefield
 * and then opens either a deployment screen or the first turn. A save taken mid-battle restores
 * turn counters, armies, objectives, conditions and music, and the flag loadedMidBattle makes
 * later steps skip work that the save already covers. The many fields hold input, camera, UI and
 * battle state shared with the other parts of this partial class. forcedStartData guards the
 * loading path, so across Start and forceStart the save is loaded at most once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public partial class ControllerScript : MonoBehaviour, IActionBridge{

	//external stuff
		GameObject controller;
		public ConsoleScript consoleScript;
		public GameObject computerBrain;
		public Light directionalLight;
		Color defaultLightingColor;
		float defaultLightingIntensity;
		public WeatherScript weatherScript;
		/// <summary>
		/// Deployment conditions copied out of conditions when a battle starts fresh. A non-empty
		/// list makes Start open the deployment screen instead of the first turn, and makes
		/// applyLevelAttributes hold back the level music.
		/// </summary>
		List<Condition> deploymentConditions = new List<Condition>();
		int nowDeploying = -1;

		/// <summary>
		/// Set in Start from Util.timesOut. While it is false, resetTimeOutTimer does nothing.
		/// </summary>
		bool timesOut;
		float timeOutTimer;
		float timeOutMax;

		int mainPlayerArmy;
		List<int> armiesToSave = new List<int>();

		public BattleGen battleGenerator;
		int currMapSeed;
		int battleStartSlot; //keep track of slot number for start of battle (for resetting to battle start)

		/// <summary>
		/// Roster characters read from the save's savedCharacters. loadGameData replaces the list
		/// on each call, and Start passes it to the dialogue menu and to the text processing of
		/// level conditions.
		/// </summary>
		List<LoadedCharacter> loadedCharacters = new List<LoadedCharacter>();
		List<LoadedCharacter> saveCharacters = new List<LoadedCharacter>();
		/// <summary>
		/// Filled from the save by loadGameData, replacing any earlier contents.
		/// </summary>
		public Dictionary<int,List<Item>> commonInventories = new Dictionary<int,List<Item>>();
		/// <summary>
		/// Restored only from a mid-battle save and stays empty otherwise.
		/// </summary>
		List<List<string>> removedUnitSpawns = new List<List<string>>();
		List<string> loadedHolds = new List<string>();
		/// <summary>
		/// Each entry is an order and index pair restored from a mid-battle save.
		/// </summary>
		List<List<int>> loadedObjectiveReticles = new List<List<int>>();
		/// <summary>
		/// Becomes true once data has been loaded by Start or forceStart, after which neither loads
		/// again. forceStart sets it before calling loadGameData, so its SaveLoad.loadGame call
		/// gets false as the second argument, where Start's gets true.
		/// </summary>
		bool forcedStartData;
		
		/// <summary>
		/// Start does the battle setup only when this is true; notInBattle clears it.
		/// </summary>
		public bool inBattle;
		/// <summary>
		/// Set by loadGameData for a mid-battle save. It makes Start skip the OnLoaded dialogue
		/// check and the condition rebuild, and it stops deployment collection and army edits from
		/// conditions.
		/// </summary>
		bool loadedMidBattle;
		
		bool finishedLoading;
		bool autolooting;
		List<string> autoLooted = new List<string>();

	//cursor stuff
		bool lastShowGridValue;
		public Texture2D cursorDefault;
		public Texture2D cursorSword;
		public Texture2D cursorHourglass;
		public Texture2D cursorGrab;
		public Texture2D cursorGrab2;
		public Texture2D cursorTalk;
		public Texture2D cursorInspect;

		public CursorMode cursorMode;
	
	//controls stuff
		bool shiftPressed;
		bool altPressed;
		bool controlPressed;
		bool tildePressed;
		bool plusPressed;
		bool minusPressed;
		bool nextCharButtonPressed;
		bool endTurnButtonPressed;
		bool cancelButtonPressed;
		bool grabButtonPressed;
		bool talkButtonPressed;
		bool undoButtonPressed;
		bool terrainInspectorButtonPressed;
		bool tPressed;
		bool rPressed;
		bool rotateButtonPressed;
		bool inventoryButtonPressed;
		bool charScreenButtonPressed;
		bool lPressed;
		bool skillButton1Pressed;
		bool skillButton2Pressed;
		bool skillButton3Pressed;
		bool skillButton4Pressed;
		bool skillButton5Pressed;
		bool skillButton6Pressed;
		bool skillButton7Pressed;
		bool skillButton8Pressed;
		bool skillButton9Pressed;
		bool skillButton10Pressed;
		bool typingInConsole;
		float leftJoystickHoriz;
		float leftJoystickVert;

		floatRng cameraLimits;

	//updates
		float horizCameraInput;
		float vertCameraInput;
		int skillAddend;

	//UI/menu stuff
		public FaderScript faderScript;
		public TextMeshProUGUI actionsMenuTextDisplay;
		public InfoBarScript infoBarScript;

		public Canvas tooltipsCanvas;
		public Canvas levelUpCanvas;
		public Canvas characterScreenCanvas;
		public Canvas reserveInvScreenCanvas;
		public Canvas optionsCanvas;
		public Canvas actionsMenuCanvas;
		public CanvasGroup actionsMenuCG;
		public CanvasGroup dialogueMenuCG;
		public CanvasGroup attackYesNoWindowCG;
		public CanvasGroup walkThruTrapYesNoWindowCG;
		public CanvasGroup endTurnYesNoWindowCG;
		public CanvasGroup endTurnEarlyYesNoWindowCG;
		public CanvasGroup finishDeploymentYesNoWindowCG;
		public CanvasGroup autoEquipYesNoWindowCG;
		public TextMeshProUGUI autoEquipYesNoWindowText;
		bool barSkills;
		List<string> barSkillsExceptions = new List<string>();
		LoadedCharacter concerningUnit;
		Item concerningItem;
		MoveData concerningMove;
		public TerrainInspectorScript terrainInspector;
		bool showTerrainInspector;
		public CanvasGroup reportScreenCG;
		public ReportScript reportScreenScript;
		public GameObject textOverlay;
		public TurnBoxScript turnBox;
		public VictoryBoxScript victoryBox;

		public BattleMenuScript battleMenu;
		public LevelUpScreenScript levelUpScreenScript;
		public PromotionScreenScript promotionScreenScript;
		public CharacterScreenScript charScreenScript;
		public ReserveInventoryScript reserveInvScript;
		public DialogueMenuScript dialogueMenuScript;
		public DeploymentScreenScript deploymentScript;
		public SaveGameMenuScript saveMenuScript;
		public BabbleScript babbleScript;
		bool dialogueActive;
		bool turnBoxActive;

		bool inLevelUpScreen;
		bool inPromotionScreen;
		bool inCharacterScreen;
		bool inReserveInvScreen;
		bool inBattleMenu;
		public Button optionsButton;
		public Button endTurnButton;
		public Button undoButton;
		public Button rotateButton;
		public Button grabButton;
		public Button talkButton;
		public Button useButton;
		public Button doorButton;
		public Button terrainInspectorButton;
		List<string> buttonSkillsList = new List<string>();
		public GameObject actionsMenuPortrait;
		public Button skillButton1;
		public Button skillButton2;
		public Button skillButton3;
		public Button skillButton4;
		public Button skillButton5;
		public Button skillButton6;
		public Button skillButton7;
		public Button skillButton8;
		public Button skillButton9;
		public Image buttonNum1;
		public Image buttonNum2;
		public Image buttonNum3;
		public Image buttonNum4;
		public Image buttonNum5;
		public Image buttonNum6;
		public Image buttonNum7;
		public Image buttonNum8;
		public Image buttonNum9;
		public Button prevSkillsBtn;
		public Button nextSkillsBtn;
		int skillsPerPage;
		List<Button> skillButtons = new List<Button>();
		List<Image> buttonNumbers = new List<Image>();
		List<GameObject> tooltips = new List<GameObject>();
		
		string nextSceneName;
		string defeatSceneName = "";
		string levelMusic;
		/// <summary>
		/// Filled only from a mid-battle save. applyLevelAttributes plays it instead of the level
		/// track when it is not an empty string.
		/// </summary>
		string resumeMusic;
		List<string> resumeLoops = new List<string>();

		public GamepadMenuNavigator menuNavigator;
		List<UnityEngine.Coroutine> padNavExecutors = new List<UnityEngine.Coroutine>();
		bool movedSelector;
		public float updateAxisTiming;
		float updateAxisTimer;

	//camera/movement stuff
		public GameObject mainCamera;
		public Camera mainCameraProperties;
		public Camera reticleCameraProperties;
		public GameObject camRotationPoint;
		public GameObject camForwardPointer;
		public GameObject postProcessor;
		public float keyPanSpeed;
		public float keySlowSpeed;
		public float joystickPanSpeed;
		public float dragPanSpeed;
		public float cameraSlowRate;
		
		float leftBoundNum;
		float rightBoundNum;
		float topBoundNum;
		float bottomBoundNum;
		bool cameraLocked;

		//actual rotation values
		public Vector3 mainCameraEulers;
		float startingXRot;
		float startingYRot;
		float startingZRot;
		
		//values for smooth pan effect
		float rotationPanCoeff;
		float rotationPanMag;
		
		bool zoomingCam;
		bool combatZoomOut;
		int zoomOutLevel;
		int maxZoomOut;
		float zoomIncrement;
		float targetFOV;
		float defaultFOV;
		float zoomSpeed;
		public float combatZoomSpeedFactor;

		float spaceSize; //size of space for scaling things vertically like camera adjustments
		float elevHeightUnit; //size of an elevation increment

		string cameraPos; //topdown, ortho, or action
		
		bool panningCam;
		bool manualPanning;
		bool manualSelectorMoving;
		bool dragPanning;
		Vector2 startPanPoint;
		float panToX;
		float panToY;
		float panToZ;
		float cameraPanSpeed;
		int lastPanY;
		int lastPanX;
		public float fovPanSpeedMultiplier;
		float zoomPanModifier;

		bool tryingToScreenEdgePan;
		bool canScreenEdgePan;
		float screenEdgeTimer;
		float screenEdgePanDelay;
		float defaultScreenEdgePanDelay;
		float extendedScreenEdgePanDelay;
		float screenEdgePanMax;
		float screenEdgePanAccel;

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
		float defaultCameraMoveSpeed;
		float topdownYTarget;
		float orthoYTarget;
		float actionYTarget;
		float topdownZTarget;
		float orthoZTarget;
		float actionZTarget;
		float topdownXRotTarget;
		float orthoXRotTarget;
		float actionYRotTarget;
		
	//battle stuff
		int currArmyNum;
		int previousArmyNum;
		int moveTurn = -1;
		int previousMoveTurn;
		int absoluteTurn;
		int roundsPassed;
		bool firstTurnResumed;
		public int winningArmy;
		bool forcedVictory;
		bool humanPlayerLost;
		bool isMultiplayer;

		bool endingScene;
		bool aiTurn;
		bool turnInitiated;
		bool autoEndTurn;
		bool regeneratedSeedThisTurn;
		bool endTurnAfterDialogue;
		
		//for deployment screens
		int nowPlacing;
		int totalToPlace;
		
		//used to get combat prediction for multiple possible attack targets at once for AI's tracking
		List<int> attackTargetingOrder = new List<int>(); //indexes of armyInfo, to determine the order of attack calcs for each army
		
		//level info contains conditions, victory, and defeat subclasses
		bool appliedStartingConditions;
		/// <summary>
		/// Army records. addArmy numbers each new army with the list's count at that moment, so
		/// armies built that way have num equal to their index. A mid-battle save replaces the
		/// whole list.
		/// </summary>
		List<ArmyInfo> armyInfo = new List<ArmyInfo>();
		List<Condition> conditions = new List<Condition>();
		/// <summary>
		/// Appended to the rebuilt condition list in Start when OnLoaded dialogue is queued for a
		/// fresh battle.
		/// </summary>
		List<Condition> onLoadedConditions = new List<Condition>();
		List<string> objectives = new List<string>();
		bool explorationMode; //only relevant for objectives derived from `Rout` conditions
		public string deathRules;
		Dictionary<int,bool> killAllVictory = new Dictionary<int,bool>(); //track which armies have been defeated
		List<List<int>> armiesToDefeat = new List<List<int>>();
		List<List<int>> unitsToProtect = new List<List<int>>();
		List<List<int>> unitsToCapture = new List<List<int>>();
		List<List<int>> delayManeuvers = new List<List<int>>();
		/// <summary>
		/// Set from the level's saveable entry and left as it is when the entry is missing.
		/// </summary>
		bool saveable;
		/// <summary>
		/// auraForVictory and defeatFraction come from the level's winAura and lossAura entries or
		/// from a mid-battle save. A negative auraForVictory makes Start call calculateSpoils.
		/// </summary>
		int auraForVictory;
		int moraleForVictory;
		int moraleForLoss;
		float defeatFraction;
		
		//for dialogue and scripts
		List<Dialogue> loadedDialogue = new List<Dialogue>();
		List<Script> loadedScripts = new List<Script>();
		List<string> removedDialogue = new List<string>(); //when a Dialogue gets removed from the available ones
		bool runComputerBrainBattleAfterDialogue;
		bool showTurnBoxAfterDialogue;
		
		List<List<string>> talkers = new List<List<string>>(); //just the names of talkers
		List<List<LoadedCharacter>> pairsOfViableTalkers = new List<List<LoadedCharacter>>(); //talkers (outer index) and their viable targets with the Talk skills (inner index)
		bool canTalk;
		bool recompileTalkers;
		List<LoadedCharacter> useTriggerUnits = new List<LoadedCharacter>(); //for activating a Script from a dialogue trigger box with Use
		bool canUse;
		List<LoadedCharacter> doorUnits = new List<LoadedCharacter>();

		List<DialogueInfo> dialogueTriggered = new List<DialogueInfo>();
		List<int> dialogueToIgnoreThisTurn = new List<int>();
		List<int> dialogueToRemove = new List<int>();

		bool pausedExecution;
		float waitTimer;
		float waitTime;
		
		//for battle field
		GameObject battlefieldInstance;
		BattlefieldScript battlefieldScript;
		int bFieldWidth;
		int bFieldHeight;
		
	// Use this for initialization
	void Start(){
		// Runs the common setup first: it hides the terrain inspector, copies the timeout flag and
		// shows the skill page buttons. It then runs the full battle setup only when in battle and
		// no data has been loaded yet, and finally picks the cursor from whether the computer
		// brain is active.
		Logger.Log("running Start() in ControllerScript; forcedStartData = "+forcedStartData.ToString()+"; inBattle = "+inBattle.ToString());
		//these things get to happen whether we're starting/resuming a battle or just stopping in to see the main menu
		
		if(terrainInspector != null){
			terrainInspector.hide();
		}

		if(Util.timesOut){
			timesOut = true;
		}
		showChangeSkillsPageButtons();
		if(!forcedStartData && inBattle){
			
			controller = this.gameObject;
			mainCameraEulers = new Vector3(startingXRot, startingYRot, startingZRot);
						
			setVisualQuality();
			
			if(directionalLight != null){
				defaultLightingColor = directionalLight.color;
				defaultLightingIntensity = directionalLight.intensity;
			}
			
			// Each button that is assigned gets a label string passed to its ButtonGenericScript;
			// a missing button is skipped.
			if(optionsButton != null){
				optionsButton.GetComponent<ButtonGenericScript>().passData("Menu");
			}
			if(endTurnButton != null){
				endTurnButton.GetComponent<ButtonGenericScript>().passData("End Turn (Shift+E)");
			}
			if(undoButton != null){
				undoButton.GetComponent<ButtonGenericScript>().passData("Undo (Z)");
			}
			if(rotateButton != null){
				rotateButton.GetComponent<ButtonGenericScript>().passData("Rotate (R)");
			}
			
			if(grabButton != null){
				grabButton.GetComponent<ButtonGenericScript>().passData("Grab (G)");
			}
			if(talkButton != null){
				talkButton.GetComponent<ButtonGenericScript>().passData("Talk (T)");
			}
			if(useButton != null){
				useButton.GetComponent<ButtonGenericScript>().passData("Use (U)");
			}
			if(doorButton != null){
				doorButton.GetComponent<ButtonGenericScript>().passData("Open Door");
			}
			if(terrainInspectorButton != null){
				terrainInspectorButton.GetComponent<ButtonGenericScript>().passData("Terrain Inspector");
			}
			
			// Moods and AI profiles are built before loadGameData, which deserializes army records
			// with AI profiles and lists their values. The remaining libraries are built after it.
			buildMoodsLibrary();
			buildAIProfilesLibrary();
		
			// Returns the units of a mid-battle save, or an empty list for a fresh one, and
			// refills loadedCharacters as a side effect.
			List<LoadedCharacter> battleCharacters = this.loadGameData(SaveLoad.lastUsedSaveSlot);

			buildUnitLibrary();
			buildSkillLibrary();
			buildVFXLibrary();
			buildPassivesLibrary();
			buildItemLibrary();
			buildMaterialsLibrary();
			buildTileAndPersistentDataLibrary();
			buildPortraitDataLibrary();
            buildPalettesLibrary();
			
			// These steps run in a fixed order. Armies are created from conditions before the
			// kill-all dictionary is built over them, and deployment conditions are collected
			// before applyLevelAttributes checks them to decide whether to start the level music.
			loadLevel(Util.currScene);
			editArmiesFromConditions();
			compileTalkersList();
			checkForDeploymentConditions();
			applyLevelAttributes();
			populateKillAllDictionary();
			addBattlefield(battleCharacters);
			populateSkillButtonList();
			undoButton.image.color = Util.reddedOut;
			rotateButton.image.color = Util.reddedOut;
			grabButton.image.color = Util.reddedOut;
			talkButton.image.color = Util.reddedOut;
			useButton.image.color = Util.reddedOut;
			doorButton.image.color = Util.reddedOut;
			terrainInspectorButton.image.color = Util.whiteBase;
			dialogueMenuScript.passData(controller, loadedCharacters, menuNavigator);
			ActionRunner.passData(controller);
			
			//balance it out for any testCharacters that acquired loot
			if(auraForVictory < 0){
				calculateSpoils();
			}
			
			hideDialogueMenu();
			
			// Both after-dialogue flags are cleared before any dialogue is started below.
			runComputerBrainBattleAfterDialogue = false;
			showTurnBoxAfterDialogue = false;
			
			Logger.Log("Util.testing = "+Util.testing.ToString()+"; Util.testScripts = "+Util.testScripts);
			// In testing, the test scripts are split on '|' and run under a DialogueInfo that
			// carries only the scene name. Clearing Util.testScripts afterwards makes the length
			// check fail on any later pass.
			if(Util.testing && Util.testScripts.Length > 0){
				Logger.Log("<< NOW LOADING TEST SCRIPTS! >>");
				DialogueInfo ofThisScript = new DialogueInfo();
				ofThisScript.sceneName = Util.currScene;
				runScripts(Util.splitString(Util.testScripts,'|'), ofThisScript);
				Util.testScripts = "";
			}

			if(!loadedMidBattle){
				checkForDialogue("OnLoaded");
			}
			
			// When a dialogue is queued, it starts here. For a fresh battle the condition list is
			// then rebuilt from the level's raw condition strings, this time passed through
			// Util.processText with the loaded characters, and the OnLoaded conditions are added
			// at the end. This replaces the list that editArmiesFromConditions and
			// checkForDeploymentConditions already read.
			if(getDialogueQueueCount() > 0){
				checkDialogueQueue(); //starts the first dialogue
				
				if(!loadedMidBattle){
					conditions = new List<Condition>();
					for(int i = 0; i < LoadLevel.rawConditions.Count; i++){
						conditions.Add(Util.convertStringToCondition(Util.processText(LoadLevel.rawConditions[i], new DialogueInfo(), false, loadedCharacters)));
					}
					for(int i = 0; i < onLoadedConditions.Count; i++){
						conditions.Add(onLoadedConditions[i]);
					}
				}
			}

			hideTurnBox();
			hideAttackYesNoWindow();

			// Runs after the possible rebuild above, so it sees the rebuilt conditions.
			applyStartingConditions();
			
			// With deployment conditions, the deployment screen opens and fog of war is updated by
			// whether the current army is human. Otherwise camera bounds are computed and the
			// first turn begins.
			if(deploymentConditions.Count > 0){
				createDeploymentScreen();
				battlefieldScript.updateFogOfWar(getArmyInfo(currArmyNum).isHuman);
			}
			else{
				calculateCamBounds(false);
				newTurn();
			}
            // Set here so that a later forceStart does not load the save again.
            forcedStartData = true;
		}
        else{
            hideAttackYesNoWindow();
        }

        if (victoryBox != null){
			victoryBox.startHidden();
		}
		
		// The hourglass cursor shows while the computer brain is active.
		if(!isComputerBrainActive()){
			changeCursor("Default");
		}
		else{
			changeCursor("Hourglass");
		}
		// This is set true at the end of Start in both branches, whichever one ran.
		finishedLoading = true;
	}
	
	/// <summary>
	/// Restarts the timeout count, but only when timeouts were turned on in Start.
	/// </summary>
	public void resetTimeOutTimer(){
		if(timesOut){
			timeOutTimer = 0f;
		}
	}

	/// <summary>
	/// Stores the pause length in seconds and restarts the wait timer from zero. A new call
	/// replaces any pause already running.
	/// </summary>
	public void pauseExecution(float waitForSeconds){
		waitTime = waitForSeconds; 
		waitTimer = 0f;
		pausedExecution = true;
	}

	/// <summary>
	/// Rebuilds the map with one true entry per army number. Two armies that share a number would
	/// make Dictionary.Add throw.
	/// </summary>
	void populateKillAllDictionary(){
		killAllVictory = new Dictionary<int,bool>();
		for(int i = 0; i < armyInfo.Count; i++){
			killAllVictory.Add(armyInfo[i].num, true);
		}
	}
	
	/// <summary>
	/// Appends each Deployment condition to deploymentConditions without clearing the list first. A
	/// mid-battle load adds nothing.
	/// </summary>
	void checkForDeploymentConditions(){
		if(!loadedMidBattle){
			foreach(Condition c in conditions){
				if(c.name == "Deployment"){
					deploymentConditions.Add(c);
				}
			}
		}
	}

	/// <summary>
	/// Searches the full condition list rather than deploymentConditions and stops at the first
	/// Deployment entry for the army. It returns false when none match.
	/// </summary>
	bool isArmyInDeploymentConditions(int checkForArmy){
		bool foundOne = false;
		foreach(Condition c in conditions){
			if(c.name == "Deployment" && c.forArmy == checkForArmy){
				foundOne = true;
				break;
			}
		}
		return foundOne;
	}

	/// <summary>
	/// Marks the scene as outside battle, so Start skips the battle setup, and drops the
	/// battlefield reference.
	/// </summary>
	public void notInBattle(){
		Logger.Log("running notInBattle() in ControllerScript!");
		inBattle = false;
		battlefieldScript = null;
	}
	
	/// <summary>
	/// Loads the save and a subset of the libraries, without moods, AI profiles, passives,
	/// materials or palettes, and without any level, battlefield or turn setup. It runs at most
	/// once, because it sets forcedStartData before loading and Start's setup checks the same flag.
	/// </summary>
	public void forceStart(){
		Logger.Log("running forceStart() in ControllerScript!");
		if(!forcedStartData){
			forcedStartData = true;
			controller = this.gameObject;
			mainCameraEulers = new Vector3(startingXRot, startingYRot, startingZRot);

			loadGameData(SaveLoad.lastUsedSaveSlot);
			buildUnitLibrary();
			buildSkillLibrary();
			buildVFXLibrary();
			buildItemLibrary();
			buildTileAndPersistentDataLibrary();
			buildPortraitDataLibrary();
		}
	}

	/// <summary>
	/// Reads a save slot and fills loadedCharacters and commonInventories. For a mid-battle save it
	/// also restores turn, victory, music, army, dialogue, objective and condition state and
	/// returns the battlefield units; for any other save it returns an empty list.
	/// </summary>
	List<LoadedCharacter> loadGameData(int fromSlot){
		Logger.Log("running loadGameData() in ControllerScript");
		SavedGame loadedData = SaveLoad.loadGame(fromSlot, !forcedStartData, Util.loadingPrefix);
        // The prefix is used for this one load and then cleared.
        Util.loadingPrefix = "";
        commonInventories = loadedData.deserializeCommonInventories();

		battleStartSlot = loadedData.battleStartSlotNum; //set the battle start slot representative
		Logger.Log("   loaded battleStartSlot = "+battleStartSlot.ToString());

		loadedCharacters = new List<LoadedCharacter>();
		List<LoadedCharacter> battleCharacters = new List<LoadedCharacter>();
		if(loadedData.isMidBattle){	
			loadedMidBattle = true;	
			firstTurnResumed = true;
			Logger.Log("   DETECTED a mid-battle save!");
			roundsPassed = loadedData.roundsPassed;
			absoluteTurn = loadedData.absoluteTurn;
			moveTurn = loadedData.moveTurn;
			currArmyNum = loadedData.currArmyNum;
			// The save's loss aura goes into defeatFraction. applyLevelAttributes runs later and
			// overwrites these four values when the level has the matching keys.
			auraForVictory = loadedData.winAura;
			defeatFraction = loadedData.lossAura;
			moraleForVictory = loadedData.winMorale;
			moraleForLoss = loadedData.lossMorale;
			
			Logger.Log("    loadedData.music = "+loadedData.music);
			resumeMusic = loadedData.music;
			resumeLoops = loadedData.soundLoops;
			loadedHolds = Util.cloneStringList(loadedData.holds);
			removedUnitSpawns = loadedData.stringListListListString(loadedData.removedSpawns);
			Logger.Log("   Right before newTurn() ticks it over to the player turn: roundsPassed = "+roundsPassed.ToString()+"; absoluteTurn = "+absoluteTurn.ToString()+"; moveTurn = "+moveTurn.ToString()+"; currArmyNum = "+currArmyNum.ToString());
			
			armyInfo = loadedData.deserializeArmyInfo();
			Logger.Log("   loaded "+armyInfo.Count.ToString()+" ArmyInfo entries");
			for(int i = 0; i < armyInfo.Count; i++){
				Logger.Log("      - armyInfo "+i.ToString()+": army "+armyInfo[i].num.ToString()+" w/ aiProfile "+armyInfo[i].aiProfile.profileName);
				armyInfo[i].aiProfile.listValues();
			}
			
			removedDialogue = Util.cloneStringList(loadedData.removedConvs);
			Logger.Log("   loaded "+removedDialogue.Count.ToString()+" removedDialogue entries");
			
			objectives = Util.cloneStringList(loadedData.activeObjectives);
			// Each reticle string is split on commas into order and index. A part that does not
			// parse as an integer becomes 0.
			for(int i = 0; i < loadedData.objectiveReticles.Count; i++){
				Logger.Log("   loaded new objective reticle "+loadedData.objectiveReticles[i]);
				string[] idx = loadedData.objectiveReticles[i].Split(new char[]{','});
				int objOrder = 0;
				int objIndex = 0;
				Int32.TryParse(idx[0], out objOrder);
				Int32.TryParse(idx[1], out objIndex);
				loadedObjectiveReticles.Add(new List<int>{objOrder, objIndex});
			}
			// Saved conditions are appended to whatever conditions already holds rather than
			// replacing it.
			for(int i = 0; i < loadedData.activeConditions.Count; i++){
				conditions.Add(Util.convertStringToCondition(loadedData.activeConditions[i]));
				Logger.Log("   loaded new active condition "+loadedData.activeConditions[i]);
			}
			
			// Battle units go to the returned list, while saved roster characters go to
			// loadedCharacters. Units with move type Item are flagged as item sacks.
			for(int i = 0; i < loadedData.battleCharacters.Count; i++){
				LoadedCharacter newlyLoaded = new LoadedCharacter();
				newlyLoaded.convert(loadedData.battleCharacters[i]);
				battleCharacters.Add(newlyLoaded);
				if(newlyLoaded.moveType == "Item"){
					newlyLoaded.isItemSack = true;
				}
				if(newlyLoaded.scriptID > -1){
					Logger.Log("   loaded "+newlyLoaded.category+" "+newlyLoaded.getName()+" the "+newlyLoaded.charClass+", uniqueID "+newlyLoaded.uniqueID.ToString()+", with scriptID "+newlyLoaded.scriptID.ToString()+" converted from "+loadedData.battleCharacters[i].scriptID.ToString());
				}
				else if(newlyLoaded.charClass.Length > 0){
					Logger.Log("   loaded "+newlyLoaded.category+" "+newlyLoaded.getName()+" the "+newlyLoaded.charClass+", uniqueID "+newlyLoaded.uniqueID.ToString());
				}
				Logger.Log("      "+newlyLoaded.getName()+" Health = "+newlyLoaded.getHealth().ToString()+" / "+newlyLoaded.stats["Health"].ToString());
			}
			for(int i = 0; i < loadedData.savedCharacters.Count; i++){
				LoadedCharacter newlyLoaded = new LoadedCharacter();
				newlyLoaded.convert(loadedData.savedCharacters[i]);
				loadedCharacters.Add(newlyLoaded);
				Logger.Log("   loaded "+newlyLoaded.category+" "+newlyLoaded.getName()+" the "+newlyLoaded.charClass+", uniqueID "+newlyLoaded.uniqueID.ToString());
				Logger.Log("      "+newlyLoaded.getName()+" Health = "+newlyLoaded.getHealth().ToString()+" / "+newlyLoaded.stats["Health"].ToString());
			}
		}
		else{
			Logger.Log("  converting "+loadedData.savedCharacters?.ToString()+" savedCharacters to LoadedCharacters");
			// A fresh save yields only roster characters, so the returned battle list stays empty.
			for(int i = 0; i < loadedData.savedCharacters.Count; i++){
				LoadedCharacter newlyLoaded = new LoadedCharacter();
				newlyLoaded.convert(loadedData.savedCharacters[i]);
				loadedCharacters.Add(newlyLoaded);
				Logger.Log("   loaded "+newlyLoaded.category+" "+newlyLoaded.getName()+" the "+newlyLoaded.charClass+", uniqueID "+newlyLoaded.uniqueID.ToString());
			}
		}

		Logger.Log("      total loadedCharacters: "+loadedCharacters.Count.ToString());
		
		return battleCharacters;
	}
	
	/// <summary>
	/// Creates an army numbered by the current list count, so with two armies already present the
	/// new one becomes army 2. Ally names are looked up among armies already in the list before
	/// this one is added, so allies must exist first. resetStats runs once the allies and the
	/// profile are set.
	/// </summary>
	public void addArmy(string armyName, string colorName, bool aiControlled, List<string> allyNames, string aiProfile){
		ArmyInfo info = new ArmyInfo();
		info.num = armyInfo.Count;
		info.armyName = armyName;
		if(aiControlled){
			info.isHuman = false;
		}
		else{
			info.isHuman = true;
		}
		info.colorName = colorName;
		info.setNewAIProfile(aiProfile);
		
		if(allyNames != null){
			for(int i = 0; i < allyNames.Count; i++){
				info.addAlly(getArmyNumByName(allyNames[i]));
			}
		}
		info.resetStats();

		armyInfo.Add(info);
	}

	/// <summary>
	/// Looks up the army by name and changes its AI profile only when the lookup gives a
	/// non-negative number.
	/// </summary>
	public void changeArmyAI(string armyName, string aiProfileName){
		Logger.Log("running changeArmyAI() in ControllerScript");
		int armyToChange = getArmyNumByName(armyName);
		if(armyToChange > -1){
			getArmyInfo(armyToChange).setNewAIProfile(aiProfileName);
		}
	}
	
	/// <summary>
	/// Works only on a fresh battle that has conditions. The first pass creates armies from New
	/// Army conditions (name, control, colour) and sets colours. The second pass, run once every
	/// army exists, sets alliances, sets colours again so a colour condition listed before its
	/// army's New Army still applies, and applies the roster number. The summary runs in every
	/// case.
	/// </summary>
	void editArmiesFromConditions(){
		Logger.Log("running editArmiesFromConditions() in ControllerScript");
		if(conditions != null && !loadedMidBattle){
			foreach(Condition c in conditions){
				if(c.name == "New Army"){
					bool ai = true;
					// Any value other than Human makes the army AI-controlled, and every new army
					// starts with the Balanced profile.
					if(c.stringData[1] == "Human"){
						ai = false;
					}
					else{
						ai = true;
					}
					addArmy(c.stringData[0], c.stringData[2], ai, null, "Balanced");
				}
				else if(c.name == "Set Army Color"){
					foreach(ArmyInfo info in armyInfo){
						if(info.num == c.forArmy){
							info.colorName = c.stringData[0];
						}
					}
				}
			}
			
			foreach(Condition c in conditions){
				// Every listed army gets every listed army as an ally, itself included. For
				// example, intData {0, 2} gives army 0 the allies 0 and 2, and army 2 the same.
				if(c.name == "Set Army Alliance"){
					foreach(int army1 in c.intData){
						for(int i = 0; i < armyInfo.Count; i++){
							if(armyInfo[i].num == army1){
								foreach(int army2 in c.intData){
									armyInfo[i].addAlly(army2);
								}
							}
						}
					}
				}
				else if(c.name == "Set Army Color"){
					foreach(ArmyInfo info in armyInfo){
						if(info.num == c.forArmy){
							info.colorName = c.stringData[0];
						}
					}
				}
				else if(c.name == "Roster Number"){
					// The roster is set globally from the first number; forArmy appears only in
					// the log.
					if(c.intData.Count > 0){
						Logger.Log("Roster Number condition detected! setting army "+c.forArmy.ToString()+"'s roster to "+c.intData[0].ToString());
						Util.setCurrRoster(c.intData[0]);
					}
				}
			}
		}
		
		summarizeArmyInfo();
	}
	
	/// <summary>
	/// Reads level settings from LoadLevel.levelInfo when it exists. Because this runs after
	/// loadGameData, any winAura, lossAura, winMorale or lossMorale key in the level overwrites the
	/// values restored from a mid-battle save.
	/// </summary>
	void applyLevelAttributes(){
		Logger.Log("running applyLevelAttributes() in ControllerScript");
		if(LoadLevel.levelInfo != null){
			string saveString = "true";
			// TryGetValue sets saveString to null when the key is missing, and in that case
			// saveable keeps its current value.
			LoadLevel.levelInfo.TryGetValue("saveable", out saveString);
			if(saveString != null){
				saveable = Util.stringToBool(saveString);
			}

			// An empty resumeMusic selects the level's track, which plays now unless deployment
			// conditions exist. Any other value is played as the resumed track.
			if(resumeMusic == ""){
				LoadLevel.levelInfo.TryGetValue("musictrack", out levelMusic);
				if(deploymentConditions.Count == 0){
					playMusic(levelMusic);
				}
			}
			else{
				levelMusic = resumeMusic;
				playMusic(levelMusic);
			}

			// Saved sound loops are restarted one by one after the music.
			if(resumeLoops != null && resumeLoops.Count > 0){
				for(int i = 0; i < resumeLoops.Count; i++){
					playLoop(resumeLoops[i]);
				}
			}
			
			LoadLevel.levelInfo.TryGetValue("nextbattle", out nextSceneName);
			
			string winAuraString;
			string lossAuraString;
			// A failed parse sets the target to 0, while a missing key leaves the current value.
			if(LoadLevel.levelInfo.TryGetValue("winAura", out winAuraString)){
				Int32.TryParse(winAuraString, out auraForVictory);
			}
			if(LoadLevel.levelInfo.TryGetValue("lossAura", out lossAuraString)){
				float.TryParse(lossAuraString, out defeatFraction);
			}

			string winMoraleString;
			string lossMoraleString;
			if(LoadLevel.levelInfo.TryGetValue("winMorale", out winMoraleString)){
				Int32.TryParse(winMoraleString, out moraleForVictory);
			}
			if(LoadLevel.levelInfo.TryGetValue("lossMorale", out lossMoraleString)){
				Int32.TryParse(lossMoraleString, out moraleForLoss);
			}

			isMultiplayer = false;
			string multiplayer;
			// Only the exact value Multiplayer turns multiplayer on. The flag is reset to false
			// first, so a level without the key counts as single player.
			if(LoadLevel.levelInfo.TryGetValue("maptype", out multiplayer)){
				if(multiplayer == "Multiplayer"){
					isMultiplayer = true;
				}
			}
		}
	}
}
