/*
 * Runs a narrated cut scene in Unity and is also the back end for script actions while that scene
 * is open. Start loads the save slot and the campaign XML libraries, then loads the scene's
 * narration frames, dialogue trees, scripts and conditions from LoadLevel, applies roster changes
 * and starting conditions, and shows frame 0. Each click moves through the frames, and markers in
 * a frame can change the background, play a voice-over or start a dialogue tree through
 * DialogueMenuScript. Shared state is loadedCharacters and the per-roster commonInventories
 * dictionary; the shop, camp, recruitment and reserve screens get these and hand back updated
 * versions when they close. A set of in-* flags tells Update, cancelButton and restoreGamepadFocus
 * which screen owns input, and leaving the scene goes through nextScene and newScene, which save
 * and fade out.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using System.Text.RegularExpressions;

/// <summary>
/// Several methods use inspector references such as shopScript, dialogueMenuScript,
/// armyOverviewScript and infoBarScript directly. Any of these the scene can reach must therefore
/// be assigned on the component.
/// </summary>
public class CutSceneScript : MonoBehaviour, IActionBridge
{
    /// <summary>
    /// Holds the name of the cut-scene menu that was open when a dismissal farewell started.
    /// endConv reopens that menu when the farewell ends. hideMenu clears the name unless a
    /// dismissal dialogue is running.
    /// </summary>
    private string openMenuPostDismissal = "";

    public GameObject controller;
    /// <summary>
    /// Set in makeRosterChanges from the controller object. When it is missing, roster changes are
    /// skipped and resetTimeOutTimer does nothing.
    /// </summary>
    private ControllerScript controllerScript;

    /// <summary>
    /// adjustWeather does nothing while this is unassigned.
    /// </summary>
    public ParticleSystem2DScript weatherParticleSystem;

    /// <summary>
    /// When true, newScene still runs even after a scene change has already begun.
    /// </summary>
    public bool isWithinEditor = false;
    /// <summary>
    /// When true, updateNarration never schedules the "Click to continue." prompt, whatever the
    /// other screen state is.
    /// </summary>
    public bool turnOffClickToContinue = false;

    /// <summary>
    /// Most build*Library methods share this one loader. Each loadXMLFrom call replaces its parsed
    /// results, so each builder reads them right after its own load.
    /// </summary>
    private LoadXML xmlLoader;
    public ConsoleScript consoleScript;

    public EmailSignUpScript emailSignUpScript;
    /// <summary>
    /// While true, Update sends Tab and Submit to the sign-up form instead of ignoring them.
    /// </summary>
    private bool inEmailSignUp = false;

    public Canvas calendarCanvas;
    public CalendarScript calendarScript;
    /// <summary>
    /// Set by a Calendar starting condition or by showStaticCalendar. While true, updateNarration
    /// holds back the click-to-continue prompt.
    /// </summary>
    public bool showCalendar = false;
    /// <summary>
    /// Set when a Calendar condition carries boolData. checkToAutoAdvance then moves on to the next
    /// scene instead of waiting for narration.
    /// </summary>
    public bool autoAdvanceAfterCalendar = false;

    public ScrollerScript scrollerScript;
    /// <summary>
    /// loadLevel sets this when the level's maptype contains "Scrolling". Start then shows scroller
    /// blocks instead of narration, and a background click goes straight to the next scene.
    /// </summary>
    private bool isScrolling = false;


    public CutSceneMenuScript cutSceneMenuScript;
    /// <summary>
    /// While a cut-scene menu is open, background clicks, cancel presses and endConv do not advance
    /// the narration.
    /// </summary>
    public bool inMenu = false;

    public ArmyOverviewScript armyOverviewScript;

    
    /// <summary>
    /// A clone taken when the yes/no window opens, so clickDismissCharacter works on a fixed copy
    /// of the unit.
    /// </summary>
    private LoadedCharacter dismissingUnit;
    public CanvasGroup dismissYesNoWindowCG;
    public TextMeshProUGUI dismissYesNoText;
    public CanvasGroup armyOverviewBtnCG;
    /// <summary>
    /// True from the start of a dismissal farewell until endConv finishes it. It also stops
    /// hideMenu from forgetting which menu to reopen.
    /// </summary>
    private bool dismissalDialogueActive = false;

    public RecruitmentScript recruitmentScript;
    private bool inRecruitment = false;
    /// <summary>
    /// Team size that meetsMinimumRecruitment checks against. 0 lets any size pass, and
    /// exitRecruitmentAnyway resets it to 0.
    /// </summary>
    private int requireMinimumRecruitment = 0;
    public TextMeshProUGUI minimumRecruitmentText;
    public CanvasGroup minimumRecruitmentCG;

    public ShopScript shopScript;
    /// <summary>
    /// True between showShop or returnToShop and exitShop. While it is set, inventory and character
    /// changes made elsewhere are pushed back into ShopScript.
    /// </summary>
    public bool shopping = false;

    public CanvasGroup reportScreenCG;
    public ReportScript reportScreenScript;

    public Nighttime campActivitiesScript;
    /// <summary>
    /// True between showCampActivities and endCampActivities. It sends endConv, concludeLevelUp,
    /// cancel presses and roster switches to the camp script, and stops gainExp from starting the
    /// delayed level-up display.
    /// </summary>
    private bool inCamp = false;
    private bool isPayDay = false;

    /// <summary>
    /// Set by "Item Use" conditions. When false, canUseThisHere rejects every item.
    /// </summary>
    private bool itemUseAllowed = true;

    public ReserveInventoryScript reserveInvScript;

    public CanvasGroup optionsScreenCG;
    public OptionsScreenScript optionsScreenScript;

    public Button optionsButton;
    /// <summary>
    /// Remembers whether scripts have hidden the options button. hideArmyOverview then brings it
    /// back only when it is meant to be visible.
    /// </summary>
    private bool optionsButtonVisible = true;

    public InfoBarScript infoBarScript;
    private int projectedAppetite = 0;

    public Texture2D cursorDefault;
    public Texture2D cursorSword;
    public Texture2D cursorHourglass;
    public Texture2D cursorGrab;
    public Texture2D cursorGrab2;
    public Texture2D cursorTalk;
    public Texture2D cursorInspect;
    /// <summary>
    /// Passed to every Cursor.SetCursor call in changeCursor.
    /// </summary>
    public CursorMode cursorMode = CursorMode.Auto;

    public GameObject mainCamera;
    public GameObject postProcessor;

    public BackgroundScript backgroundScript;
    public string backgroundName;
    /// <summary>
    /// The background named by frame 0's -PIC: marker, or set by setDefaultBG. resetBackground
    /// returns to it.
    /// </summary>
    private string defaultBG = "";

    public TextMeshProUGUI narrationText;
    public TextMeshProUGUI clickToContinueText;
    /// <summary>
    /// Its colour also controls visibility: whiteBase when a background sprite is loaded,
    /// Util.alphaZero otherwise. updateNarration also plays its MenuHolderScript appear and
    /// disappear animations.
    /// </summary>
    public Image textDarkener;
    /// <summary>
    /// Untinted colour used when a background sprite is shown.
    /// </summary>
    private Color whiteBase = new Color(1f, 1f, 1f, 1f);
    /// <summary>
    /// Solid black used together with a null sprite whenever no background could be loaded.
    /// </summary>
    private Color blackedOut = new Color(0f, 0f, 0f, 1f);

    /// <summary>
    /// Prompt text that Update reveals one character per frame once a frame's narration is fully
    /// shown. Start records its length in clickTextFullLength.
    /// </summary>
    private string continueStr = "Click to continue.";
    /// <summary>
    /// The last track started through playMusic. concludePromotion cross-fades back to it after the
    /// promotion music.
    /// </summary>
    private string resumeMusic = "";

    /// <summary>
    /// Full length of the prompt and the number of its characters revealed so far. Update shows the
    /// prompt as the first clickTextCurrLength characters of continueStr.
    /// </summary>
    private int clickTextFullLength, clickTextCurrLength;
    /// <summary>
    /// Whether Update should type out the prompt after the narration finishes. It is cleared while
    /// dialogue, menus, camp or the calendar take over.
    /// </summary>
    private bool showClickToContinueText = false;

    /// <summary>
    /// Raw text of each narration frame, taken from LoadLevel or from passData. Markers are
    /// stripped only from the working copy in currText, never from this list.
    /// </summary>
    private List<string> loadedNarration;
    /// <summary>
    /// The current frame after processText and after its -PIC:, -VO: and -DIA: markers are removed.
    /// findPicOrDialogue edits this field directly.
    /// </summary>
    private string currText;
    /// <summary>
    /// Number of narration characters revealed so far. It is compared with currText.Length to tell
    /// whether the frame is still being typed out.
    /// </summary>
    private int currTextCurrLength;
    /// <summary>
    /// Index of the frame on screen, -1 before the first one. updateNarration adds 1 before
    /// reading, so code that jumps to frame n stores n - 1 here.
    /// </summary>
    private int currFrame = -1;
    /// <summary>
    /// While true, Update reveals one more narration character per frame and then runs the prompt
    /// animation. A click during the reveal finishes it at once.
    /// </summary>
    private bool startAnimatingText = false;
    /// <summary>
    /// Number of Update frames to wait after the narration is fully shown before the prompt starts
    /// to appear. updateNarration sets it to 120 for each new frame and to 0 when a click skips the
    /// reveal.
    /// </summary>
    private int clickDelay = 120;

    /// <summary>
    /// Dialogue trees of the current scene. loadConv, getConvByID, removeConv, the reply editors
    /// and -DIA: markers search it by convID.
    /// </summary>
    private List<Dialogue> loadedDialogue;
    /// <summary>
    /// Scripts of the current scene, searched by scriptName in runScripts and
    /// checkScriptsForEndConvImmediately.
    /// </summary>
    private List<Script> loadedScripts;
    /// <summary>
    /// Rows parsed from the CampActivities XML. They are passed to the camp screen and used to pick
    /// the farewell text when a unit is dismissed.
    /// </summary>
    private List<Dictionary<string, string>> campActivityNarrations;
    /// <summary>
    /// Built in loadLevel from the level's raw conditions. loadLevel appends to it, and Start
    /// applies it once through applyStartingConditions.
    /// </summary>
    private List<Condition> conditions = new List<Condition>();
    /// <summary>
    /// Filled from loadedCharacters in saveGame just before the save is written.
    /// </summary>
    private List<SavedCharacter> charactersToSave = new List<SavedCharacter>();

    /// <summary>
    /// Every unit known to the scene, not only the current roster. Rosters in Util hold unique IDs
    /// that point into this list. Shop, camp and reserve screens work on it and return replacement
    /// lists or units when they close.
    /// </summary>
    private List<LoadedCharacter> loadedCharacters;

    /// <summary>
    /// Reserve supplies for each roster number, loaded from the save and written back into it.
    /// </summary>
    private Dictionary<int, List<Item>> commonInventories;
    /// <summary>
    /// Working reserve list for Util.currRoster. Depending on the path it is either a clone or the
    /// same list object stored in commonInventories.
    /// </summary>
    private List<Item> commonInventory;

    public FaderScript faderScript;

    public Canvas dialogueCanvas;
    public DialogueMenuScript dialogueMenuScript;

    public Canvas levelUpCanvas;
    public LevelUpScreenScript levelUpScreenScript;

    public PromotionScreenScript promotionScreenScript;

    public CharacterScreenScript charScreenScript;

    public BabbleScript babbleScript;

    /// <summary>
    /// Set by the first newScene call so that later calls are ignored, unless isWithinEditor is
    /// set.
    /// </summary>
    private bool endingScene = false;

    /// <summary>
    /// Set by pauseExecution. Update adds deltaTime to waitTimer and resumes ActionRunner once
    /// waitTimer passes waitTime seconds.
    /// </summary>
    private bool pausedExecution = false;
    private float waitTime = 1f;
    private float waitTimer = 0f;

    /// <summary>
    /// Set by "Use Items" conditions and passed to the reserve and character screens.
    /// </summary>
    public bool usingItemsAllowed = false;

    public bool dialogueActive = false;
    /// <summary>
    /// Which overlay screens are open. cancelButton and restoreGamepadFocus check these in a fixed
    /// priority order.
    /// </summary>
    private bool inLevelUpScreen = false;
    private bool inPromotionScreen = false;
    private bool inCharacterScreen = false;
    private bool inReserveInvScreen = false;
    /// <summary>
    /// One gamepad navigator shared with the dialogue, menu, recruitment and reserve screens.
    /// switchGamepadMenu changes which menu it drives.
    /// </summary>
    public GamepadMenuNavigator cutSceneMenusNavigator = new GamepadMenuNavigator();
    /// <summary>
    /// Latch for the Cancel button being held down, used by the repeat logic in Update.
    /// </summary>
    private bool cancelButtonPressed = false;

    /// <summary>
    /// Level-ups waiting to be shown, in order. displayLevelUp shows the first entry only when no
    /// level-up screen is open.
    /// </summary>
    private List<LevelUpInfo> levelUpsQueued = new List<LevelUpInfo>();

    /// <summary>
    /// While true, background clicks and cancel presses do not advance the narration. This stops a
    /// click from skipping past a frame whose dialogue is about to start.
    /// </summary>
    private bool dialogueIsForthcoming = false;
    /// <summary>
    /// Frame counter decremented in Update while the countdown runs. The flags clear only when it
    /// reaches exactly 0.
    /// </summary>
    private int forthcomingDialogueDelay;
    /// <summary>
    /// Turned on whenever a dialogue starts. Update then counts forthcomingDialogueDelay down, and
    /// endConv also clears dialogueIsForthcoming.
    /// </summary>
    private bool forthcomingDialogueCountdown = false;

    /// <summary>
    /// Key latches: each is set when its button goes down and cleared when it goes up, so its
    /// action runs once per release and not every frame.
    /// </summary>
    private bool controlPressed = false;
    private bool tPressed = false;
    private bool rPressed = false;
    private bool lPressed = false;
    private bool tildePressed = false;
    private bool tabPressed = false;
    private bool enterPressed = false;
    /// <summary>
    /// Set through consoleTyping. While true, Update ignores all keyboard shortcuts and Cancel so
    /// that typing in the console does not trigger them.
    /// </summary>
    private bool typingInConsole = false;

    /// <summary>
    /// Makes Update set the default cursor on its first frame only.
    /// </summary>
    private bool changedCursorInitial = false;

    /// <summary>
    /// Time of the last Cancel press or repeat. It is static, so every instance shares it.
    /// </summary>
    private static float escPressTime = 0f;
    private static float autoEscThreshold = 0.5f;
    /// <summary>
    /// When true, releasing Cancel does not call cancelButton again.
    /// </summary>
    private static bool autoEscPress = false;
    /// <summary>
    /// Seconds between repeated cancelButton calls while Cancel is held down.
    /// </summary>
    private static float escPressRate = 0.15f;

    /// <summary>
    /// Until the fader reports that the fade-in is done, Update skips cancel handling, the dialogue
    /// countdown and the text animation.
    /// </summary>
    private bool fadedIn = false;

    /// <summary>
    /// Read from the level's "saveable" entry in loadLevel. It stays true when the entry is
    /// missing.
    /// </summary>
    private bool saveable = true;

    /// <summary>
    /// The order matters: loadGameData fills loadedCharacters before dialogueMenuScript.passData
    /// receives it. The libraries are built before loadLevel and makeRosterChanges, which may
    /// create units from templates. showInitialPic leaves currFrame at -1, so the first
    /// updateNarration call shows frame 0.
    /// </summary>
    void Start()
    {
        // Without an assigned controller this GameObject stands in, so ActionRunner, ShopScript
        // and the later GetComponent calls all use it.
        if (controller == null) { controller = this.gameObject; }
        xmlLoader = new LoadXML();
        ActionRunner.passData(controller);
        Logger.Log("Initializing new cut scene! Util.currScene = " + Util.currScene);
        setVisualQuality();
        buildMoodsLibrary();
        // A missing fader is the path newScene treats as the cut-scene editor. No save is loaded
        // then, so loadedCharacters and commonInventories stay null until something assigns them.
        if (faderScript != null) { loadGameData( SaveLoad.lastUsedSaveSlot ); }
        shopScript.passData(controller);
        dialogueMenuScript.passData(controller, loadedCharacters, cutSceneMenusNavigator);
        // The dialogue menus start hidden. A -DIA: marker, loadConv or a dismissal brings them up.
        dialogueMenuScript.hideMenus();

        // Some builders skip work when their static library is already filled, so only the first
        // cut scene in a session reads those files.
        buildUnitLibrary();
        buildSkillLibrary();
        buildItemLibrary();
        buildMaterialsLibrary();
        buildClassesLibrary();
        buildSpeciesLibrary();
        buildPortraitDataLibrary();
        buildPalettesLibrary();
        buildPersistentDataLibrary();
        buildCampActivityNarrationsLibrary();

        // Measured once, because Update uses this length to know when the prompt is fully typed
        // out.
        clickTextFullLength = continueStr.Length;

        loadLevel();
        // This also fetches controllerScript, which resetTimeOutTimer relies on later.
        makeRosterChanges();
        applyStartingConditions();
        showInitialPic();

        // The calendar stays on screen only if a Calendar condition in applyStartingConditions
        // turned it on.
        if (!showCalendar && calendarScript != null) { calendarScript.hideCalendar(); }
        if (!isScrolling) { updateNarration(); }
        else { loadScrollerBlocks(); }

        Logger.Log("Util.testing = " + Util.testing.ToString() + "; Util.testScripts = " + Util.testScripts);
        // Test scripts come as one '|'-separated string of script names. They run against the
        // current scene, and the string is cleared afterwards so they run only once.
        if (Util.testing && Util.testScripts.Length > 0)
        {
            Logger.Log("<< NOW LOADING TEST SCRIPTS! >>");
            DialogueInfo newScriptInfo = new DialogueInfo();
            newScriptInfo.sceneName = Util.currScene;
            runScripts(Util.splitString(Util.testScripts, '|'), newScriptInfo);
            Util.testScripts = "";
        }
    }

    /// <summary>
    /// Scrolling levels show only frame 0, as one block. processText gets no character list here,
    /// unlike the normal narration path.
    /// </summary>
    public void loadScrollerBlocks()
    {
        if (loadedNarration != null)
        {
            Logger.Log("running loadScrollerBlocks() in CutSceneScript; loadedNarration.Count = " + loadedNarration.Count.ToString());
            if (loadedNarration.Count > 0)
            {
                string processedFrameText = Util.processText(loadedNarration[0], new DialogueInfo(), false, null);
                scrollerScript.setBlock(processedFrameText);
            }
        }
        scrollerScript.show();
    }

    /// <summary>
    /// Packs the current frame index and the narration list into a CutSceneData for callers.
    /// goToFrame returns it after a jump.
    /// </summary>
    public CutSceneData shareData()
    {
        CutSceneData newData = new CutSceneData();
        newData.set(currFrame, loadedNarration);
        return newData;
    }

    /// <summary>
    /// Null arguments keep the lists already loaded. A frameNum of -1 or less only swaps the data.
    /// Otherwise any running dialogue ends, the initial picture is redrawn and the given frame is
    /// shown: frameNum 3 stores currFrame 2, and updateNarration moves it to 3.
    /// </summary>
    public void passData(List<string> narration, List<Dialogue> dialogue, List<Script> scripts, int frameNum)
    {
        Logger.Log("running passData() in CutSceneScript; frameNum = " + frameNum.ToString());
        if (narration != null) { loadedNarration = narration; }
        if (dialogue != null) { loadedDialogue = dialogue; }
        if (scripts != null) { loadedScripts = scripts; }

        if (frameNum > -1)
        {
            removeDialogue();
            currFrame = frameNum - 1;
            showInitialPic();
            updateNarration();
        }
    }

    public void resetTimeOutTimer()
    {
        if (controllerScript != null)
        {
            controllerScript.resetTimeOutTimer();
        }
    }

    /// <summary>
    /// Update counts waitTimer up from 0 and resumes the action queue once it passes
    /// waitForSeconds.
    /// </summary>
    public void pauseExecution(float waitForSeconds)
    {
        waitTime = waitForSeconds;
        waitTimer = 0f;
        pausedExecution = true;
    }

    /// <summary>
    /// Without a fader, the extra true argument to LoadLevel.newLevel is used, which is the editor
    /// path. Narration, dialogue and scripts are taken from LoadLevel's static lists without
    /// copying, so edits here also change those lists.
    /// </summary>
    public void loadLevel()
    {
        Logger.Log("running loadLevel() in CutSceneScript");
        Logger.Log("   currCampaign = " + Util.currCampaign + "; currScene is " + Util.currScene);
        if (faderScript != null)
        {
            LoadLevel.newLevel( Util.currCampaign, Util.currScene );
        }
        else
        {
            LoadLevel.newLevel( Util.currCampaign, Util.currScene, true );
        }

        loadedNarration = LoadLevel.narration;
        loadedDialogue = LoadLevel.dialogue;
        loadedScripts = LoadLevel.scripts;
        if (LoadLevel.rawConditions != null)
        {
            // Each raw condition string first goes through processText, with loadedCharacters for
            // substitutions, and is then turned into a Condition.
            for (int i = 0; i < LoadLevel.rawConditions.Count; i++)
            {
                conditions.Add( Util.convertStringToCondition( Util.processText( LoadLevel.rawConditions[i], new DialogueInfo(), false, loadedCharacters ) ) );
            }
        }

        if (LoadLevel.levelInfo != null)
        {
            string mapType;
            // TryGetValue leaves mapType null when the level has no maptype entry.
            LoadLevel.levelInfo.TryGetValue("maptype", out mapType);
            if (mapType != null)
            {
                if (mapType.Contains("Scrolling")) { isScrolling = true; }
            }

            string saveableStr = "true";
            // The "true" start value does not survive: a missing key makes TryGetValue write null,
            // so saveable keeps its field default of true.
            LoadLevel.levelInfo.TryGetValue("saveable", out saveableStr);
            if (saveableStr != null)
            {
                saveable = Util.stringToBool( saveableStr );
            }

            string musicTrackName;
            LoadLevel.levelInfo.TryGetValue("musictrack", out musicTrackName);
            if (musicTrackName != null)
            {
                // An empty track name leaves the current music playing.
                if (musicTrackName.Length > 0) { setLevelMusic(musicTrackName); playMusic(musicTrackName); }
            }
        }
    }

    public void showEmailSignUp()
    {
        Logger.Log("running showEmailSignUp() in CutSceneScript");
        emailSignUpScript.show();
        inEmailSignUp = true;
    }

    public void closeEmailSignUp()
    {
        Logger.Log("running closeEmailSignUp() in CutSceneScript");
        emailSignUpScript.hide();
        inEmailSignUp = false;
    }

    /// <summary>
    /// Opens the first menu whose name matches exactly. The name is recorded so that a dismissal
    /// farewell can reopen this menu afterwards. If no menu matches, no state changes.
    /// </summary>
    public void showMenu( string menuName )
    {
        Logger.Log("running showMenu() in CutSceneScript; menuName = " + menuName);
        if (LoadLevel.menus != null)
        {
            for (int i = 0; i < LoadLevel.menus.Count; i++)
            {
                Logger.Log("   checking for match: " + LoadLevel.menus[i].name);
                if (LoadLevel.menus[i].name == menuName)
                {
                    Logger.Log("   match found! calling newMenu()");
                    cutSceneMenuScript.newMenu(LoadLevel.menus[i], loadedCharacters, cutSceneMenusNavigator);
                    cutSceneMenuScript.show();
                    switchGamepadMenu("Cut Scene Menu");
                    inMenu = true;
                    openMenuPostDismissal = menuName;
                    showClickToContinueText = false;
                    break;
                }
            }
        }
        else { Logger.Log("   uh oh--LoadLevel.menus = null!"); }
    }

    /// <summary>
    /// The menu name is kept while a dismissal dialogue runs, because endConv needs it to reopen
    /// the same menu.
    /// </summary>
    public void hideMenu()
    {
        cutSceneMenuScript.hide();
        inMenu = false;
        if (!dismissalDialogueActive) { openMenuPostDismissal = ""; }
        showClickToContinueText = true;
    }

    public void showErrorForMenu(string withMessage)
    {
        cutSceneMenuScript.showError(withMessage);
    }

    public void showYesNoWindowForMenu( string withMessage, string runScriptsIfYes )
    {
        cutSceneMenuScript.showYesNoWindow( withMessage, runScriptsIfYes );
    }

    /// <summary>
    /// The hotspot is always the top-left corner. Unknown names, and an empty name, fall back to
    /// the default cursor.
    /// </summary>
    public void changeCursor( string toType )
    {
        if (toType == "Hourglass") { Cursor.SetCursor(cursorHourglass, Vector2.zero, cursorMode); }
        else if (toType == "Default") { Cursor.SetCursor(cursorDefault, Vector2.zero, cursorMode); }
        else if (toType == "Sword") { Cursor.SetCursor(cursorSword, Vector2.zero, cursorMode); }
        else if (toType == "Talk") { Cursor.SetCursor(cursorTalk, Vector2.zero, cursorMode); }
        else if (toType == "Inspect") { Cursor.SetCursor(cursorInspect, Vector2.zero, cursorMode); }
        else if (toType == "Grab") { Cursor.SetCursor(cursorGrab, Vector2.zero, cursorMode); }
        else if (toType == "Grab 2" || toType == "Grab2") { Cursor.SetCursor(cursorGrab2, Vector2.zero, cursorMode); }
        else { Cursor.SetCursor(cursorDefault, Vector2.zero, cursorMode); }
    }

    /// <summary>
    /// Re-enters the shop that is already set up, without building a new one. It pushes in the
    /// current reserve list and characters, since another screen may have changed them.
    /// </summary>
    public void returnToShop()
    {
        Logger.Log("running returnToShop() in CutSceneScript");
        shopScript.updateCommonInventory(commonInventory);
        shopScript.updateLoadedCharacters(loadedCharacters);
        shopScript.setupShopScene();
        shopping = true;
    }

    /// <summary>
    /// Looks up the named shop in LoadLevel.shops, loads the current roster's reserve supplies, and
    /// hands the shop the same list and character objects that exitShop reads back later.
    /// </summary>
    public void showShop(string shopName, bool showTutorial)
    {
        Logger.Log("running showShop() in CutSceneScript; shopName = " + shopName);
        resetTimeOutTimer();
        if (LoadLevel.shops != null)
        {
            for (int i = 0; i < LoadLevel.shops.Count; i++)
            {
                Logger.Log("   checking for match: " + LoadLevel.shops[i].name);
                if (LoadLevel.shops[i].name == shopName)
                {
                    Logger.Log("   match found! calling newShop(); currRoster = " + Util.currRoster.ToString());
                    switchGamepadMenu("Shop");

                    if (commonInventories != null)
                    {
                        // When the roster has no entry, TryGetValue sets commonInventory to null.
                        // The second test then holds as well, and an empty list is used.
                        if ( !commonInventories.TryGetValue(Util.currRoster, out commonInventory) && commonInventory == null )
                        {
                            commonInventory = new List<Item>();
                            Logger.Log("   could not find reserve supplies saved for roster " + Util.currRoster.ToString() + "; sending empty reserve supplies");
                        }
                    }
                    else
                    {
                        commonInventory = new List<Item>();
                        Logger.Log("   could not find reserve supplies saved for any roster; sending empty reserve supplies");
                    }

                    // ShopScript now works on these objects, and exitShop, createReserveInvScreen
                    // and clearReserveInvScreen copy its versions back.
                    shopScript.updateCommonInventory(commonInventory);
                    shopScript.updateLoadedCharacters(loadedCharacters);
                    shopScript.newShop(LoadLevel.shops[i], showTutorial);
                    shopping = true;
                    break;
                }
            }
        }
        else { Logger.Log("   uh oh--LoadLevel.shops = null!"); }
    }

    /// <summary>
    /// Takes the characters and reserve back from the shop and stores a clone of the reserve for
    /// the current roster, so later edits to the working list do not change the saved copy. endConv
    /// passes forceExit true because the conversation is already ending and no branch should be
    /// forced.
    /// </summary>
    public void exitShop(bool forceExit = false)
    {
        Logger.Log("running exitShop() in CutSceneScript");
        loadedCharacters = shopScript.getLoadedCharacters();

        commonInventory = shopScript.getCommonInventory();
        if (commonInventories != null)
        {
            if (commonInventories.ContainsKey(Util.currRoster))
            {
                Logger.Log("   found commonInventory " + Util.currRoster.ToString() + " with " + commonInventories[Util.currRoster].Count.ToString() + " items; updating!");
                commonInventories[Util.currRoster] = Util.cloneListOfItems(commonInventory);
            }
            else
            {
                Logger.Log("   did not find commonInventory " + Util.currRoster.ToString() + "; creating with new commonInventory");
                commonInventories.Add( Util.currRoster, Util.cloneListOfItems(commonInventory) );
            }
        }

        shopping = false;
        shopScript.hideShop();

        if (!forceExit) { forceNextBranch(); }
    }

    public void armyOverviewButtonClicked()
    {
        Logger.Log("running armyOverviewButtonClicked() in CutSceneScript");
        playSound("menuClick");
        showArmyOverview( Util.currRoster );
    }

    public void showArmyOverviewButton()
    {
        Logger.Log("running showArmyOverviewButton() in CutSceneScript");
        armyOverviewBtnCG.alpha = 1f;
        armyOverviewBtnCG.interactable = true;
        armyOverviewBtnCG.blocksRaycasts = true;
    }

    public void hideArmyOverviewButton()
    {
        Logger.Log("running hideArmyOverviewButton() in CutSceneScript");
        armyOverviewBtnCG.alpha = 0f;
        armyOverviewBtnCG.interactable = false;
        armyOverviewBtnCG.blocksRaycasts = false;
    }

    public void showArmyOverview(int forRoster)
    {
        Logger.Log("running showArmyOverview() in CutSceneScript");
        if (armyOverviewScript != null)
        {
            resetTimeOutTimer();
            bool furnishViaRightClick = true;
            // Furnishing units through right-click is turned off while a shop or recruitment
            // screen is open.
            if (inRecruitment || shopping) { furnishViaRightClick = false; }
            armyOverviewScript.newOverview( forRoster, getUnitsFromRoster(forRoster, loadedCharacters), "Blue", furnishViaRightClick );
            // The options button is hidden while the overview is open. hideArmyOverview brings it
            // back only if optionsButtonVisible allows it.
            optionsButton.gameObject.SetActive(false);
        }
    }

    public void hideArmyOverview()
    {
        Logger.Log("running hideArmyOverview() in CutSceneScript");
        resetTimeOutTimer();
        playSound("menuClick");
        armyOverviewScript.hide();
        if (optionsButtonVisible) { optionsButton.gameObject.SetActive(true); }
    }

    /// <summary>
    /// The report text is split on '|' into separate blocks. The dialogue menus are hidden while
    /// the report is open, and hideReport shows them again.
    /// </summary>
    public void showReport(string reportTitle, string reportString)
    {
        Logger.Log("running showReport() in CutSceneScript");
        resetTimeOutTimer();
        if (reportScreenScript != null)
        {
            List<string> reportBlocks = Util.splitString( reportString, '|' );
            reportScreenScript.setText( reportTitle, reportBlocks );
            reportScreenScript.open();
            reportScreenCG.interactable = true;
            reportScreenCG.blocksRaycasts = true;
            if (dialogueActive)
            {
                dialogueMenuScript.hideMenus();
            }
            if (Util.usingGamepad) { switchGamepadMenu( "Report Menu" ); }
        }
    }

    public void hideReport()
    {
        Logger.Log("running hideReport() in CutSceneScript");
        playSound("menuClick");
        reportScreenScript.close();
        if (dialogueActive)
        {
            dialogueMenuScript.showMenus();
        }
    }

    public void showReserveSupplies(string forWhom)
    {
        Logger.Log("running showReserveSupplies() in CutSceneScript");
        createReserveInvScreen();
    }

    private void buildCampActivityNarrationsLibrary()
    {
        // The argument joins the campaign's XML path and the XML/CampActivities resource path with
        // '|'. LoadXML decides how to use the two.
        xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "CampActivities") + "|XML/CampActivities");
        campActivityNarrations = xmlLoader.parsedDataDictionary;
        Logger.Log("loaded " + campActivityNarrations.Count.ToString() + " camp activity narrations");
    }

    /// <summary>
    /// Starts the night with the camp narrations and the current background name. From here on
    /// inCamp sends endConv, cancel presses and level-up completion to the camp screen.
    /// </summary>
    public void showCampActivities(string forcedActivity)
    {
        if (campActivitiesScript != null)
        {
            Logger.Log("running showCampActivities() in CutSceneScript; forcedActivity = " + forcedActivity + ", " + campActivityNarrations.Count.ToString() + " camp activity narrations");
            resetTimeOutTimer();
            inCamp = true;
            campActivitiesScript.nightfall( campActivityNarrations, forcedActivity, backgroundName );
            switchGamepadMenu("Narration Menu");
        }
    }

    public void addToCampActivities(string charName, string activityName, string partnerName)
    {
        Logger.Log("running addToCampActivities() in CutSceneScript; charName = " + charName + ", activityName = " + activityName + ", partnerName = " + partnerName);
        if (inCamp)
        {
            // The name lookup may create a blank unit from a template and add it to
            // loadedCharacters, so -1 only comes back when even that produces no unit.
            int uniqueID = getUniqueIDFromName( charName );
            if (uniqueID > -1) { campActivitiesScript.generateActivity( uniqueID, activityName, partnerName ); }
            else { Logger.Log("ERROR: could not find unique ID for " + charName + "!"); }
        }
        else { Logger.Log("ERROR: inCamp = false!"); }
    }

    /// <summary>
    /// Takes back the characters and reserve supplies the camp screen changed, and stores a clone
    /// of the reserve for the current roster. It then forces the next dialogue branch before
    /// clearing inCamp and ending the night.
    /// </summary>
    public void endCampActivities()
    {
        if (campActivitiesScript != null)
        {
            Logger.Log("running endCampActivities() in CutSceneScript");
            loadedCharacters = campActivitiesScript.getLoadedCharacters();
            for (int i = 0; i < loadedCharacters.Count; i++)
            {
                Logger.Log(i.ToString() + ") " + loadedCharacters[i].getName() + " has " + loadedCharacters[i].statusEffects.Count.ToString() + " status effects: " + Util.concatenateStringList( loadedCharacters[i].listStatusEffects(), ",", true, 0 ) );
            }
            commonInventory = campActivitiesScript.getCommonInventory();

            if (commonInventories.ContainsKey(Util.currRoster))
            {
                Logger.Log("   found commonInventory " + Util.currRoster.ToString() + " with " + commonInventories[Util.currRoster].Count.ToString() + " items; updating!");
                commonInventories[Util.currRoster] = Util.cloneListOfItems(commonInventory);
            }
            else
            {
                Logger.Log("   did not find commonInventory " + Util.currRoster.ToString() + "; creating with new commonInventory");
                commonInventories.Add(Util.currRoster, Util.cloneListOfItems(commonInventory));
            }

            forceNextBranch();
            inCamp = false;
            campActivitiesScript.endNight();
        }
    }

    public void showCharacterScreen(string charName)
    {
        Logger.Log("running showCharacterScreen() in CutSceneScript; charName = " + charName);
        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found") { createCharScreen(unitData); }
    }

    /// <summary>
    /// The unit is cloned so that later edits to the live unit cannot change what the confirmation
    /// refers to.
    /// </summary>
    public void showDismissCharacterYesNoWindow( LoadedCharacter unitData )
    {
        dismissingUnit = Util.cloneUnit(unitData);
        dismissYesNoText.text = "Dismiss " + unitData.getName() + "?";
        dismissYesNoWindowCG.alpha = 1f;
        dismissYesNoWindowCG.interactable = true;
        dismissYesNoWindowCG.blocksRaycasts = true;
    }

    public void hideDismissCharacterYesNoWindow()
    {
        dismissYesNoWindowCG.alpha = 0f;
        dismissYesNoWindowCG.interactable = false;
        dismissYesNoWindowCG.blocksRaycasts = false;
    }

    /// <summary>
    /// Removes the unit from every roster (roster -1) and looks for a "Dismissed" farewell
    /// narration. If none exists, the army overview simply reopens. Otherwise the farewell is
    /// played as dialogue, and the morale of the remaining current-roster members changes first.
    /// </summary>
    public void clickDismissCharacter()
    {
        Logger.Log("   dismissing " + dismissingUnit.getName() + " from all rosters");
        Util.removeFromRoster( -1, dismissingUnit.uniqueID );

        hideDismissCharacterYesNoWindow();

        Dictionary<string, string> activityNarration = Util.pickActivityNarration( campActivityNarrations, "Dismissed", dismissingUnit, null, true );
        if (activityNarration != null)
        {
            List<Dictionary<string, string>> activityNarrations = new List<Dictionary<string, string>>();
            activityNarrations.Add(Util.cloneDictionaryStringString(activityNarration));
            // The narration text is filled in with the dismissed unit's names, species, tic,
            // laugh, life skill and likes before it becomes a dialogue addressed to the player.
            activityNarration = Util.processGeneratedDialogue(activityNarrations, dismissingUnit.charName, dismissingUnit.raceAndGender, dismissingUnit.tic[0], dismissingUnit.laugh[0], dismissingUnit.lifeSkill, dismissingUnit.thingsLiked, 0, false, false)[0];

            DialogueInfo newDialogueInfo = new DialogueInfo();
            newDialogueInfo.topic = "direct address to player";
            newDialogueInfo.triggererData = dismissingUnit;
            newDialogueInfo.secondaryCharData = null;
            newDialogueInfo.dialogue = Util.convertDictionaryToDialogue( dismissingUnit, activityNarration, null, "right", null, false, false );
            newDialogueInfo.sceneName = Util.currScene;

            string morGBehaviorStr;
            activityNarration.TryGetValue("morG", out morGBehaviorStr);
            if (morGBehaviorStr != null)
            {
                int morGBehavior = 0;
                int.TryParse( morGBehaviorStr, out morGBehavior );
                // Only units other than the dismissed one, still in the current roster and not
                // Golems, react to the loss.
                for (int i = 0; i < loadedCharacters.Count; i++)
                {
                    if (loadedCharacters[i].uniqueID != dismissingUnit.uniqueID && Util.isIntInList( Util.getRoster(Util.currRoster) , loadedCharacters[i].uniqueID ) && loadedCharacters[i].raceAndGender[0] != "Golem")
                    {
                        Logger.Log("   " + loadedCharacters[i].getName() + " morale changed from " + loadedCharacters[i].stats["Morale"].ToString() + "...");
                        // Morale change = the narration's morG value plus friendship with the
                        // dismissed unit, minus twice any positive romance, doubled for Sensitive
                        // units. Example: morG -1 and friendship -2 give -3; romance 2 lowers it
                        // to -7; Sensitive makes it -14.
                        int morG = morGBehavior + loadedCharacters[i].getFriendshipValue(dismissingUnit.uniqueID);
                        int romV = loadedCharacters[i].getRomanceValue(dismissingUnit.uniqueID);
                        if (romV > 0) { morG -= (romV * 2); }
                        if (loadedCharacters[i].hasPersonalityAttribute("Sensitive")) { morG *= 2; }
                        loadedCharacters[i].setMorale("+:" + morG.ToString());
                        Logger.Log("   ...to " + loadedCharacters[i].stats["Morale"].ToString());
                        // Only a drop of 3 or more adds a memory and a mood. With the example
                        // value of -14 and romance 2, the memory is "lover dismissed" and the mood
                        // lasts 14 days, the size of the drop, with power 99.
                        if (morG < -2)
                        {
                            Logger.Log("  morale drop greater than 2--giving " + loadedCharacters[i].getName() + " a sad memory and the Upset mood");
                            string memType = "friend dismissed";
                            if (romV > 1) { memType = "lover dismissed"; }
                            int memToTieTo = loadedCharacters[i].addMemory(memType, Util.currScene, dismissingUnit.getName(), dismissingUnit.uniqueID, "depressed");
                            // Util.pickFromString chooses one of the two '/'-separated mood names.
                            string moodName = Util.pickFromString("DepressedAbout/ResentfulAbout", '/');
                            setMood(loadedCharacters[i], moodName, (morG * -1), 99, memToTieTo, dismissingUnit.getName());
                        }
                    }
                }
            }

            // Both flags are set before hideMenu runs, so hideMenu keeps openMenuPostDismissal for
            // endConv to reopen.
            dialogueActive = true;
            dismissalDialogueActive = true;
            Logger.Log("   SETTING dialogueActive TO TRUE!");

            hideArmyOverview();
            hideMenu();

            // The countdown clears dialogueIsForthcoming later, so narration clicks stay blocked
            // while the farewell starts.
            forthcomingDialogueCountdown = true;
            switchGamepadMenu("Dialogue Menu");
            dialogueMenuScript.startDialogue(newDialogueInfo);
        }
        else { showArmyOverview(Util.currRoster); }
    }

    /// <summary>
    /// The hourglass cursor stays up during setup. The minimum-recruitment banner shows only for a
    /// minimum above 0. The recruitment screen gets the current payroll, appetite, roster size and
    /// the first names of all loaded characters.
    /// </summary>
    public void showRecruitment(int numToGenerate, int baseRecruitLevel, List<string> recruitableSpecies, List<string> excludedClasses, int baseCost, int costVariance, int minimumRequiredRecruitment, bool showTutorial)
    {
        Logger.Log("running showRecruitment() in CutSceneScript; calling for " + numToGenerate.ToString() + " recruits at base level " + baseRecruitLevel.ToString());
        resetTimeOutTimer();
        changeCursor("Hourglass");
        requireMinimumRecruitment = minimumRequiredRecruitment;
        if (requireMinimumRecruitment > 0)
        {
            minimumRecruitmentText.text = "Minimum recruitment: " + requireMinimumRecruitment.ToString() + ".";
            minimumRecruitmentCG.alpha = 1f;
        }
        else { minimumRecruitmentCG.alpha = 0f; }
        dialogueMenuScript.hideMenus();
        switchGamepadMenu( "Recruitment Menu" );
        recruitmentScript.setupRecruitmentScene(numToGenerate, baseRecruitLevel, recruitableSpecies, excludedClasses, baseCost, costVariance, Util.getPayroll(loadedCharacters, Util.currRoster), Util.getAppetite(loadedCharacters, Util.currRoster), Util.getRoster(Util.currRoster).Count, collectFirstNames(), cutSceneMenusNavigator, showTutorial);
        changeCursor("Default");
        inRecruitment = true;
    }

    /// <summary>
    /// A hired unit becomes part of the scene's characters and of the current roster at the same
    /// time.
    /// </summary>
    public void getLoadedCharacterFromRecruitment( LoadedCharacter unitData )
    {
        loadedCharacters.Add(unitData);
        Util.addToRoster(Util.currRoster, unitData.uniqueID);
    }

    /// <summary>
    /// Uses the first part of each loaded character's name, including characters outside the
    /// current roster.
    /// </summary>
    private List<string> collectFirstNames()
    {
        List<string> firstNames = new List<string>();
        for ( int i = 0; i < loadedCharacters.Count; i++ )
        {
            firstNames.Add( loadedCharacters[i].charName[0] );
        }
        return firstNames;
    }

    /// <summary>
    /// Example: with a minimum of 4, a team of 3 fails and a team of 4 passes. A minimum of 0 lets
    /// any size pass.
    /// </summary>
    public bool meetsMinimumRecruitment(int teamSize)
    {
        bool success = false;
        if (teamSize >= requireMinimumRecruitment) { success = true; }
        return success;
    }

    public int getRecruitmentMinimum()
    {
        return requireMinimumRecruitment;
    }

    /// <summary>
    /// The minimum is only written to the log here; this method ends the recruitment scene whatever
    /// the team size is. It then shows the dialogue menus again and forces the next branch.
    /// </summary>
    public void exitRecruitment()
    {
        Logger.Log("running exitRecruitment() in CutSceneScript; recruitmentScript.getTotalCharacters() = " + recruitmentScript.getTotalCharacters().ToString() + "; requireMinimumRecruitment = " + requireMinimumRecruitment.ToString());

        recruitmentScript.endRecruitmentScene();
        inRecruitment = false;
        playSound("menuClick");
        dialogueMenuScript.showMenus();
        forceNextBranch();
    }

    public void exitRecruitmentAnyway()
    {
        requireMinimumRecruitment = 0;
        exitRecruitment();
    }


    /// <summary>
    /// Payroll and appetite are shown as 0 when no characters are loaded. The game-name check
    /// switches the bar to an alternate display.
    /// </summary>
    public void showInfoBar()
    {
        Logger.Log("running showInfoBar() in CutSceneScript");
        if (infoBarScript != null)
        {
            if ( Util.getGameName() == "Telepath Tactics Liberated" ) { infoBarScript.useTTLDisplay(); }
            infoBarScript.playAppearAnim();
            infoBarScript.setTimeText();
            if ( loadedCharacters != null )
            {
                infoBarScript.setAuraText( Util.getPayroll( loadedCharacters, Util.currRoster ) );
            }
            else { infoBarScript.setAuraText( 0 ); }
            if (loadedCharacters != null) { infoBarScript.setFoodText( Util.getAppetite( loadedCharacters, Util.currRoster ) ); }
                else { infoBarScript.setFoodText( 0 ); }
        }
    }

    public void hideInfoBar()
    {
        Logger.Log("running hideInfoBar() in CutSceneScript");
        if (infoBarScript != null) { infoBarScript.playDisappearAnim(); }
    }

    /// <summary>
    /// Opens the reserve supplies screen for the current roster. While shopping, the shop holds the
    /// live reserve and characters, so those are read back from it first. Otherwise the stored list
    /// itself is used, not a copy, so edits on the screen change commonInventories directly.
    /// </summary>
    public void createReserveInvScreen()
    {
        Logger.Log("running createReserveInvScreen() in CutSceneScript; shopping = " + shopping.ToString() + "; Util.currRoster = " + Util.currRoster.ToString() + ", commonInventories.Count = " + commonInventories.Count.ToString());
        if (reserveInvScript != null)
        {
            resetTimeOutTimer();
            hideOptionsScreen();
            if ( shopping )
            {
                commonInventory = shopScript.getCommonInventory();
                loadedCharacters = shopScript.getLoadedCharacters();
            }
            else
            {
                commonInventories.TryGetValue(Util.currRoster, out commonInventory);
            }
            // A roster with no stored reserve opens with an empty list instead of null.
            if (commonInventory == null) { commonInventory = new List<Item>(); }
            Logger.Log("   roster " + Util.currRoster.ToString() + "'s commonInventory contains " + commonInventory.Count.ToString() + " items: " + Util.concatenateItemsList( commonInventory, ",", false, 0 ));

            string reserveColor = "Blue";
            List<LoadedCharacter> unitsAccessingReserveInv = getUnitsFromRoster(Util.currRoster, loadedCharacters);
            Logger.Log("   unitsAccessingReserveInv.Count = " + unitsAccessingReserveInv.Count.ToString());
            playSound("Grab");
            reserveInvScript.newReserveInventory(Util.currRoster, commonInventory, unitsAccessingReserveInv, reserveColor, null, null, this, false, usingItemsAllowed, cutSceneMenusNavigator );
            if (Util.usingGamepad) { switchGamepadMenu( "Reserve Supplies" ); }
            inReserveInvScreen = true;
        }
    }

    public void scrollWheelInReserveSupplies(float scrollWheelValue)
    {
        reserveInvScript.scrollWheel(scrollWheelValue);
    }

    /// <summary>
    /// Runs when the reserve screen closes. The returned list replaces both the working list and
    /// the roster's stored entry; the indexer adds the entry if it is missing. Each unit that had
    /// access replaces the loaded character with the same uniqueID with a clone. When shopping, the
    /// shop gets the new versions.
    /// </summary>
    public void clearReserveInvScreen(int forRoster, List<LoadedCharacter> unitsWithAccess, List<Item> newCommonInventory)
    {
        Logger.Log("running clearReserveInvScreen() in CutSceneScript");
        reserveInvScript.hide();
        resetTimeOutTimer();

        commonInventory = newCommonInventory;
        commonInventories[forRoster] = newCommonInventory;

        for (int i = 0; i < unitsWithAccess.Count; i++)
        {
            Logger.Log("   unitsWithAccess " + i.ToString() + ", " + unitsWithAccess[i].getName() + ", has " + unitsWithAccess[i].inventory.Count.ToString() + " items and morale " + unitsWithAccess[i].stats["Morale"].ToString());

            for (int j = 0; j < loadedCharacters.Count; j++)
            {
                if (unitsWithAccess[i].uniqueID == loadedCharacters[j].uniqueID)
                {
                    loadedCharacters[j] = Util.cloneUnit( unitsWithAccess[i] );
                    Logger.Log("   loadedCharacters " + j.ToString() + ", " + loadedCharacters[j].getName() + ", now has " + loadedCharacters[j].inventory.Count.ToString() + " items");
                }
            }
        }

        if (shopping)
        {
            shopScript.updateCommonInventory(commonInventory);
            shopScript.updateLoadedCharacters(loadedCharacters);
        }

        inReserveInvScreen = false;
    }

    public void createOptionsScreen()
    {
        playSound("menuClick");
        resetTimeOutTimer();
        optionsScreenCG.interactable = true;
        optionsScreenCG.blocksRaycasts = true;
        optionsScreenScript.open();
    }

    /// <summary>
    /// With a gamepad, focus goes back to whichever screen lies under the options screen.
    /// </summary>
    public void hideOptionsScreen()
    {
        optionsScreenScript.close();
        resetTimeOutTimer();
        optionsScreenCG.interactable = false;
        optionsScreenCG.blocksRaycasts = false;
        if (Util.usingGamepad) { restoreGamepadFocus(); }
    }

    /// <summary>
    /// The first open screen in this list wins, so the order is the priority. When nothing is open
    /// and no dialogue is about to start, the narration menu gets focus. Otherwise focus stays
    /// where it was.
    /// </summary>
    private void restoreGamepadFocus()
    {
        if (inLevelUpScreen) { switchGamepadMenu("Level-Up Screen"); }
        else if (inPromotionScreen) { switchGamepadMenu("Promotion Screen"); }
        else if (inCharacterScreen) { switchGamepadMenu("Character Screen"); }
        else if (armyOverviewScript.active) { switchGamepadMenu("Army Overview"); }
        else if (inReserveInvScreen) { switchGamepadMenu("Reserve Supplies"); }
        else if (dialogueActive) { switchGamepadMenu("Dialogue Menu"); }
        else if (inRecruitment) { switchGamepadMenu("Recruitment Menu"); }
        else if (shopping) { switchGamepadMenu("Shop"); }
        else if (reportScreenScript.isOpen) { switchGamepadMenu("Report Menu"); }
        else if (!dialogueIsForthcoming) { switchGamepadMenu("Narration Menu"); }
    }

    public void showOptionsButton()
    {
        optionsButton.gameObject.SetActive(true);
        optionsButtonVisible = true;
    }

    public void hideOptionsButton()
    {
        optionsButton.gameObject.SetActive(false);
        optionsButtonVisible = false;
    }

    public void showActionsMenuBelowDialogue()
    {
        Logger.Log("running showActionsMenuBelowDialogue() in CutSceneScript--does nothing!");
    }

    /// <summary>
    /// Marks the controller as not in battle, then rebuilds each roster named in
    /// LoadLevel.newRosters from its comma-separated list of load IDs. All listed rosters are
    /// cleared in a first pass before any is filled.
    /// </summary>
    private void makeRosterChanges()
    {
        Logger.Log("----- running makeRosterChanges() in CutSceneScript -----");
        controllerScript = controller.GetComponent<ControllerScript>();
        if (controllerScript != null)
        {
            controllerScript.notInBattle();
            if (LoadLevel.newRosters != null)
            {
                Logger.Log("   LoadLevel.newRosters.Count = " + LoadLevel.newRosters.Count.ToString());
                if (LoadLevel.newRosters.Count > 0)
                {
                    foreach (KeyValuePair<int, string> rosterChangeEntry in LoadLevel.newRosters)
                    {
                        Util.clearRoster(rosterChangeEntry.Key);
                    }
                    foreach (KeyValuePair<int, string> rosterChangeEntry in LoadLevel.newRosters)
                    {
                        // This flag marks a unit created from a template, and is reset for each ID
                        // in the list.
                        bool missingLoadedCharAdded = false;

                        int rosterNum = rosterChangeEntry.Key;
                        List<string> unitLoadIDs = Util.splitString(rosterChangeEntry.Value, ',');
                        Logger.Log(" ______________________________________________");
                        Logger.Log(" adding " + unitLoadIDs.Count.ToString() + " units to roster " + rosterNum.ToString());
                        for (int i = 0; i < unitLoadIDs.Count; i++)
                        {
                            missingLoadedCharAdded = false;
                            // The load-ID lookup falls back to a name lookup, and that lookup can
                            // already create a template unit and add it to loadedCharacters. In
                            // that case the ID is valid, the template branch below is skipped, and
                            // the unit is not added twice.
                            int loadedCharacterUniqueID = getUniqueIDFromLoadID( unitLoadIDs[i] );
                            LoadedCharacter unitData = null;
                            if (loadedCharacterUniqueID == -1)
                            {
                                Logger.Log("   no unit with loadID " + unitLoadIDs[i] + " found in loadedCharacters; generating from template!");
                                unitData = Util.createBlankUnit(unitLoadIDs[i], 0);
                                if (unitData != null)
                                {
                                    loadedCharacterUniqueID = unitData.uniqueID;
                                    missingLoadedCharAdded = true;
                                }
                            }
                            else
                            {
                                unitData = getUnitDataFromUniqueID( loadedCharacterUniqueID );
                            }
                            if (unitData != null)
                            {
                                Logger.Log("  !~! got unitData for " + unitData.getName() + "; adding to roster " + rosterNum.ToString() + " with uniqueID " + loadedCharacterUniqueID.ToString() + "!" );
                                Util.addToRoster( rosterNum, loadedCharacterUniqueID );
                                // Only units created in the branch above are appended. Units
                                // already loaded only get their ID added to the roster.
                                if (missingLoadedCharAdded) { loadedCharacters.Add( unitData ); }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Conditions are applied in list order. A Roster Number condition therefore changes the roster
    /// only for the conditions after it.
    /// </summary>
    private void applyStartingConditions()
    {
        Logger.Log("running applyStartingConditions() in CutSceneScript");
        if (conditions != null)
        {
            foreach (Condition newCondition in conditions)
            {
                if (newCondition.name == "Calendar")
                {
                    int priorDay = Util.daysPassed;
                    if (newCondition.stringData.Count > 0)
                    {
                        // Days skipped = new day count minus the old one. Example: going from day
                        // 4 to day 7 skips 3, and every unit's moods lose 3 days.
                        int daysSkipped = Util.setDaysPassed(newCondition.stringData[0]) - priorDay;
                        if (daysSkipped > 0)
                        {
                            for (int i = 0; i < loadedCharacters.Count; i++)
                            {
                                List<Mood> removedMoodsList = loadedCharacters[i].decrementMoodsDuration(daysSkipped);

                                for ( int j = 0; j < removedMoodsList.Count; j++ )
                                {
                                    if (removedMoodsList[j].imposesStatusFX.Count > 0)
                                    {
                                        for ( int k = 0; k < removedMoodsList[j].imposesStatusFX.Count; k++ )
                                        {
                                            // A mood that runs out also takes away the status
                                            // effects it imposed.
                                            loadedCharacters[i] = Util.removeStatus( loadedCharacters[i], removedMoodsList[j].imposesStatusFX[k], 10000 );
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (newCondition.boolData)
                    {
                        autoAdvanceAfterCalendar = true;
                        hideOptionsButton();
                    }

                    showCalendar = true;
                    calendarCanvas.enabled = true;
                    if (Util.daysPassed > priorDay)
                    {
                        // Day labels are 1-based: daysPassed 4 shows as "Day 5". When time moved
                        // forward, the calendar gets both the old and the new label; otherwise
                        // only the current day.
                        calendarScript.setDays("Day " + (priorDay + 1).ToString(), "Day " + (Util.daysPassed + 1).ToString(), Util.getDateString( Util.daysPassed ), Util.getDateNumerically( Util.daysPassed ), true);
                    }
                    else
                    {
                        calendarScript.setDays("", "Day " + (Util.daysPassed + 1).ToString(), Util.getDateString( Util.daysPassed ), Util.getDateNumerically( Util.daysPassed ), true );
                    }
                }
                else if (newCondition.name == "Roster Number") { Util.setCurrRoster(newCondition.intData[0]); }
                else if (newCondition.name == "Fatigue") { adjustFatigue( newCondition.forArmy, newCondition.floatData[0] ); }
                else if (newCondition.name == "Recover") { recover(newCondition.forArmy, newCondition.floatData[0], newCondition.floatData[1]); }
                else if (newCondition.name == "Use Items") { usingItemsAllowed = newCondition.boolData; }
                else if (newCondition.name == "Weather") { adjustWeather(newCondition.stringData[0]); }
                else if (newCondition.name == "Item Use") { itemUseAllowed = newCondition.boolData; }
            }
        }
    }

    /// <summary>
    /// Shows the calendar for the current day when it is not already flagged as shown. When it is,
    /// the method asks CalendarScript to hide it instead.
    /// </summary>
    public void showStaticCalendar()
    {
        if (!showCalendar)
        {
            showCalendar = true;
            calendarCanvas.enabled = true;
            calendarScript.setDays("", "Day " + (Util.daysPassed + 1).ToString(), Util.getDateString( Util.daysPassed ), Util.getDateNumerically( Util.daysPassed ), true);
        }
        else { calendarScript.hideCalendar(); }
    }

    public void adjustWeather( string weatherType )
    {
        Logger.Log("running adjustWeather() in CutSceneScript; weatherType = " + weatherType);
        if (weatherParticleSystem != null)
        {
            // "None" or an empty name stops the particles. Any other name becomes a single preset
            // that replaces the current spawn data and loops.
            if (weatherType == "None" || weatherType == "")
            {
                weatherParticleSystem.stopSystem();
            }
            else
            {
                Particle2DSpawnData newSpawnData = new Particle2DSpawnData();
                newSpawnData.usePreset( weatherType );

                weatherParticleSystem.clearSpawnData();
                weatherParticleSystem.passData(new List<Particle2DSpawnData>() { newSpawnData }, 1f);
                weatherParticleSystem.startSystem();
                weatherParticleSystem.looping = true;
            }
        }
    }

    /// <summary>
    /// Returns whether it moved on, so the caller can tell an automatic scene change from a normal
    /// calendar close.
    /// </summary>
    public bool checkToAutoAdvance()
    {
        Logger.Log("running checkToAutoAdvance() in CutSceneScript; autoAdvanceAfterCalendar = " + autoAdvanceAfterCalendar.ToString() + "!");
        if (autoAdvanceAfterCalendar) { nextScene(); }
        return autoAdvanceAfterCalendar;
    }

    /// <summary>
    /// Each unwounded unit in the roster gets back a fraction of its maximum health and energy.
    /// Units whose Wound Level is 1 or more are skipped. The units are the loaded objects
    /// themselves, so the changes land in loadedCharacters.
    /// </summary>
    public void recover(int forRoster, float healthRecovery, float energyRecovery)
    {
        Logger.Log("   running recover() in CutSceneScript; recovering roster " + forRoster.ToString() + "; healthRecovery = " + healthRecovery.ToString() + ", energyRecovery = " + energyRecovery.ToString());
        List<LoadedCharacter> unitsFromForRoster = getUnitsFromRoster(forRoster, loadedCharacters);
        for (int i = 0; i < unitsFromForRoster.Count; i++)
        {
            if ( unitsFromForRoster[i].stats["Wound Level"] < 1)
            {
                int maxHealth = unitsFromForRoster[i].stats["Health"];
                // Mathf.RoundToInt rounds halves to even. Example: Health 30 at 0.25 gives 7.5,
                // which becomes 8, and Damage 12 falls to 4.
                int healthToRecover = Mathf.RoundToInt( maxHealth * healthRecovery );
                // A non-zero fraction always moves at least 1 point in its own direction, so small
                // units still recover.
                if (healthToRecover == 0)
                {
                    if (healthRecovery > 0f) { healthToRecover = 1; }
                    else if (healthRecovery < 0f) { healthToRecover = -1; }
                }
                unitsFromForRoster[i].stats["Damage"] -= healthToRecover;
                // Damage is kept between 0 and maxHealth - 1, so even negative recovery leaves at
                // least 1 health. Example: Health 30, Damage 25 and fraction -0.25 would give 33,
                // which is capped at 29.
                if ( unitsFromForRoster[i].stats["Damage"] > (maxHealth - 1) ) { unitsFromForRoster[i].stats["Damage"] = maxHealth - 1; }
                else if ( unitsFromForRoster[i].stats["Damage"] < 0 ) { unitsFromForRoster[i].stats["Damage"] = 0; }

                int maxEnergy = unitsFromForRoster[i].stats["Energy"];
                int energyToRecover = Mathf.RoundToInt( maxEnergy * energyRecovery );
                if (energyToRecover == 0)
                {
                    if (energyRecovery > 0) { energyToRecover = 1; }
                    else if (energyRecovery < 0) { energyToRecover = -1; }
                }
                // Drain is kept between 0 and the full Energy value, so unlike health, energy can
                // reach 0.
                unitsFromForRoster[i].stats["Drain"] -= energyToRecover;
                if ( unitsFromForRoster[i].stats["Drain"] > maxEnergy ) { unitsFromForRoster[i].stats["Drain"] = maxEnergy; }
                else if ( unitsFromForRoster[i].stats["Drain"] < 0 ) { unitsFromForRoster[i].stats["Drain"] = 0; }
                Logger.Log("      " + unitsFromForRoster[i].getName() + " recovered " + healthToRecover.ToString() + " health and " + energyToRecover.ToString() + " energy");
            }
        }
    }

    /// <summary>
    /// Adds the rounded fraction of each unit's Energy to its Drain and keeps the result between 0
    /// and Energy. Wounded units are included. Example: Energy 20 at 0.25 adds 5, so Drain 18 would
    /// reach 23 and is capped at 20. A negative level lowers Drain.
    /// </summary>
    private void adjustFatigue(int forRoster, float fatiguelevel)
    {
        Logger.Log("   running adjustFatigue(); setting roster " + forRoster.ToString() + "'s fatigue level to " + fatiguelevel.ToString() + "!");
        List<LoadedCharacter> unitsFromForRoster = getUnitsFromRoster(forRoster, loadedCharacters);
        for (int i = 0; i < unitsFromForRoster.Count; i++)
        {
            int drainTotal = unitsFromForRoster[i].stats["Energy"];
            unitsFromForRoster[i].stats["Drain"] += Mathf.RoundToInt(drainTotal * fatiguelevel);

            if (unitsFromForRoster[i].stats["Drain"] > drainTotal)
            {
                unitsFromForRoster[i].stats["Drain"] = drainTotal;
            }
            else if (unitsFromForRoster[i].stats["Drain"] < 0)
            {
                unitsFromForRoster[i].stats["Drain"] = 0;
            }
        }
    }

    /// <summary>
    /// Starts from a black background, then reads frame 0's raw text for markers before it is
    /// shown. -PIC: sets defaultBG and loads that sprite; -VO: plays or fades voice-over; -DIA:
    /// only marks dialogue as forthcoming, because updateNarration starts it when frame 0 is
    /// actually displayed.
    /// </summary>
    private void showInitialPic()
    {
        backgroundScript.newBackground(null, blackedOut, false);
        backgroundName = "";
        bool showTextBG = false;
        if (loadedNarration != null && loadedNarration.Count > 0)
        {
            if (loadedNarration[0].Contains("-PIC:"))
            {
                // currText is set here only so findPicOrDialogue has text to scan. updateNarration
                // rebuilds it from the frame later.
                currText = loadedNarration[0];
                List<string> picNameList = findPicOrDialogue("PIC");
                if (picNameList.Count > 1)
                {
                    Logger.Log("     pic found; throw up the background image " + picNameList[1] + "!");
                    // defaultBG is stored even if the sprite fails to load, so resetBackground
                    // will try the same name again.
                    defaultBG = picNameList[1];
                    Sprite background = getBackgroundSprite( defaultBG );
                    if (background != null)
                    {
                        backgroundScript.newBackground(background, whiteBase, false);
                        backgroundName = picNameList[1];
                        showTextBG = true;
                    }
                }
            }
            if (loadedNarration[0].Contains("-VO:"))
            {
                List<string> voListData = findPicOrDialogue("VO");
                currText = voListData[0];
                if (voListData.Count > 1)
                {
                    Logger.Log("     voice-over dialogue found; " + voListData[1] + ". play it!");
                    playDialogue( voListData[1] );
                }
                else { fadeDialogue(); }
            }
            if (loadedNarration[0].Contains("-DIA:"))
            {
                List<string> convListData = findPicOrDialogue("DIA");
                currText = convListData[0];
                if (convListData.Count > 1)
                {
                    Logger.Log("     dialogue tree found; " + convListData[1] + ". treat dialogue as forthcoming!");
                    dialogueIsForthcoming = true;
                    // This counter only runs once forthcomingDialogueCountdown is turned on, which
                    // happens when the dialogue actually starts.
                    forthcomingDialogueDelay = 90;
                }
            }
        }

        // The darkening panel behind the text appears only when a background picture was loaded.
        if (!showTextBG) { textDarkener.color = Util.alphaZero; }
        else { textDarkener.color = Util.whiteBase; }
    }

    /// <summary>
    /// Frames outside 0 to Count - 1 are ignored.
    /// </summary>
    public void forceNewFrame(int frameNum)
    {
        Logger.Log("running forceNewFrame() in CutSceneScript; frameNum = " + frameNum.ToString());
        if ( frameNum > -1 && frameNum < loadedNarration.Count )
        {
            goToFrame(frameNum);
        }
    }

    /// <summary>
    /// Stops any reveal in progress, so updateNarration moves to a frame instead of just finishing
    /// the current one. If updateNarration does not advance, for example during dialogue, currFrame
    /// would stay at -1 for frame 0, and the clamp afterwards returns it to 0.
    /// </summary>
    public CutSceneData goToFrame(int frameNum)
    {
        startAnimatingText = false; 
        currFrame = (frameNum - 1);
        Logger.Log("forcing transition to frame " + frameNum.ToString() + " in CutSceneScript using currFrame " + currFrame.ToString());
        updateNarration();
        Logger.Log("updateNarration() complete; currFrame is now " + currFrame.ToString() + " in CutSceneScript");
        if (currFrame < 0) { currFrame = 0; }
        return shareData();
    }

    /// <summary>
    /// Changes only the stored raw text. The frame is not redrawn until something shows it again.
    /// </summary>
    public void newNarrationForFrame(int frameNum, string newNarration)
    {
        loadedNarration[frameNum] = newNarration;
    }

    /// <summary>
    /// On scrolling levels a click goes to the next scene. The narration update below still runs
    /// unless a dialogue is about to start or a menu is open.
    /// </summary>
    public void clickedBackground()
    {
        if (isScrolling) { nextScene(); }
        if (!dialogueIsForthcoming && !inMenu) { updateNarration(); }
        else { Logger.Log("NOPE! Dialogue is forthcoming or in a menu!!!"); }
    }

    public void switchGamepadMenu(string toMenu)
    {
        if (cutSceneMenusNavigator != null)
        {
            cutSceneMenusNavigator.switchToMenu(toMenu, false);
        }
    }

    /// <summary>
    /// The first click during a reveal shows the whole frame and the prompt at once. Otherwise the
    /// next frame is processed, its markers are handled, and the reveal restarts. After the last
    /// frame the scene moves on, but only when a fader exists.
    /// </summary>
    public void updateNarration()
    {
        resetTimeOutTimer();
        if (loadedNarration != null)
        {
            if (!dialogueActive && loadedNarration.Count > 0)
            {
                Logger.Log("running updateNarration()! currFrame = " + currFrame.ToString() + ", continueStr = " + continueStr);
                switchGamepadMenu("Narration Menu");
                // This finishes the reveal immediately: the whole frame and the full prompt text
                // become visible at once, and clickDelay becomes 0.
                if (startAnimatingText && currTextCurrLength < currText.Length)
                {
                    currTextCurrLength = currText.Length;
                    narrationText.maxVisibleCharacters = currTextCurrLength;
                    clickToContinueText.text = continueStr;
                    clickTextCurrLength = clickTextFullLength;
                    clickDelay = 0;
                    startAnimatingText = false;
                }
                else
                {
                    currFrame += 1;
                    if (currFrame < loadedNarration.Count)
                    {
                        // processText gets loadedCharacters so that character references in the
                        // frame can be filled in before markers are searched for.
                        currText = Util.processText(loadedNarration[currFrame], new DialogueInfo(), false, loadedCharacters);

                        // Markers are handled in the order PIC, VO, DIA, and each
                        // findPicOrDialogue call removes its own marker from currText.
                        if (currText.Contains("-PIC:"))
                        {
                            List<string> picNameList = findPicOrDialogue("PIC");
                            currText = picNameList[0];
                            if (picNameList.Count > 1)
                            {
                                Logger.Log("     pic found; throw up the new background image " + picNameList[1] + "!");
                                newBackground(picNameList[1], false);
                                backgroundName = picNameList[1];
                            }
                        }
                        // A frame without a -VO: marker fades out any voice-over still playing, so
                        // voice-overs never carry over into later frames.
                        if (currText.Contains("-VO:"))
                        {
                            List<string> voListData = findPicOrDialogue("VO");
                            currText = voListData[0];
                            if (voListData.Count > 1)
                            {
                                Logger.Log("     voice-over dialogue found; " + voListData[1] + ". play it!");
                                playDialogue( voListData[1] );
                            }
                            else { fadeDialogue(); }
                        }
                        else { fadeDialogue(); }

                        // The first dialogue whose convID matches starts at once. The prompt is
                        // hidden whenever a conversation was named, even when none matched.
                        if (currText.Contains("-DIA:"))
                        {
                            List<string> convListData = findPicOrDialogue("DIA");
                            currText = convListData[0];

                            if (convListData.Count > 1)
                            {
                                Logger.Log("     dialogue found; search loadedDialogue for conv " + convListData[1]);
                                for (int d = 0; d < loadedDialogue.Count; d++)
                                {
                                    if (loadedDialogue[d].convID == convListData[1])
                                    {
                                        startAnimatingText = false;
                                        DialogueInfo newDialogueInfo = new DialogueInfo();
                                        newDialogueInfo.dialogue = loadedDialogue[d];
                                        newDialogueInfo.sceneName = Util.currScene;
                                        forthcomingDialogueCountdown = true;
                                        dialogueActive = true;
                                        Logger.Log("   SETTING dialogueActive TO TRUE!");
                                        switchGamepadMenu("Dialogue Menu");
                                        dialogueMenuScript.startDialogue(newDialogueInfo);
                                        break;
                                    }
                                }
                                showClickToContinueText = false;
                            }
                        }

                        // The prompt is scheduled only when no dialogue, menu, camp or calendar is
                        // in the way. It waits 120 Update frames after the text is fully shown
                        // before it starts to appear.
                        if (!dialogueActive && !inMenu && !inCamp && !showCalendar)
                        {
                            clickDelay = 120;
                            clickTextCurrLength = 0;
                            showClickToContinueText = true;
                        }
                        else { showClickToContinueText = false; }

                        if (turnOffClickToContinue) { showClickToContinueText = false; }

                        // The text panel appears if any non-whitespace text is left after the
                        // markers are removed. A frame that holds only markers hides it.
                        if (new Regex("\\S").IsMatch(currText))
                        {
                            if (!textDarkener.GetComponent<MenuHolderScript>().isShowing) { textDarkener.GetComponent<MenuHolderScript>().playAppearAnim(); }
                        }
                        else
                        {
                            if (textDarkener.GetComponent<MenuHolderScript>().isShowing) { textDarkener.GetComponent<MenuHolderScript>().playDisappearAnim(); }
                        }

                        // The reveal restarts from 0 characters. Update then shows one more
                        // character per frame.
                        currTextCurrLength = 0;
                        narrationText.text = currText;
                        narrationText.maxVisibleCharacters = 0;
                        if (clickToContinueText != null) { clickToContinueText.text = ""; }
                        startAnimatingText = true;
                    }
                    else if (faderScript != null && loadedNarration.Count > 0)
                    {
                        Logger.Log("   at end of updateNarration() " );
                        nextScene();
                    }
                }
                Logger.Log("   dialogueActive = " + dialogueActive.ToString() + "; inMenu = " + inMenu.ToString() + "; inCamp = " + inCamp.ToString() + "; showCalendar = " + showCalendar.ToString() );
            }
            else 
            {
                Logger.Log("could not update narration; dialogueActive = " + dialogueActive.ToString() + ", loadedNarration.Count = " + loadedNarration.Count.ToString() + "!");
                if (dialogueActive) { Logger.Log("   conv ID = " + dialogueMenuScript.getConvID()); }
            } 
        }
    }

    /// <summary>
    /// Finds markers of the form -TAG:value- in currText, removes them from currText, and returns
    /// [remaining text] or [remaining text, value]. Example: "Dusk.-PIC:Forest-" with "PIC" gives
    /// ["Dusk.", "Forest"]. Values cannot contain '-', and when several markers match, the last
    /// value wins.
    /// </summary>
    List<string> findPicOrDialogue(string thingToFind)
    {
        // Before any text is loaded the result is a single empty string, so callers can always
        // read index 0.
        List<string> returnStrings = new List<string>() { "" };
        string nameOfPic = "";
        if (currText != null)
        {
            returnStrings = new List<string>() { currText };
            Logger.Log("     searching for " + thingToFind + " in text " + currText);
            Regex findPic = new Regex("-" + thingToFind + ":{1}[^-]*-{1}");
            if (findPic != null)
            {
                foreach (Match match in findPic.Matches(currText))
                {
                    Logger.Log("     found " + thingToFind + " assignment in text: value " + match.Value + " , index " + match.Index.ToString());
                    nameOfPic = match.ToString();
                    nameOfPic = nameOfPic.Replace("-" + thingToFind + ":", "");
                    nameOfPic = nameOfPic.Replace("-", "");
                    currText = currText.Replace(match.ToString(), "");
                    Logger.Log("     processed currText:" + currText);
                }
                if (nameOfPic.Length > 0)
                {
                    returnStrings[0] = currText;
                    returnStrings.Add(nameOfPic);
                }
            }
        }
        return returnStrings;
    }

    public void removeDialogue()
    {
        Logger.Log("running removeDialogue() in CutSceneScript");
        if (dialogueActive) { dialogueMenuScript.endConv(); dialogueActive = false; }
        Logger.Log("     dialogueActive = " + dialogueActive.ToString());
    }

    /// <summary>
    /// Restores the background that would be showing just before beforeFrame. When no earlier frame
    /// names one, the screen goes black.
    /// </summary>
    public string loadPriorPic(int beforeFrame)
    {
        string nameOfPic = getPriorPic(beforeFrame);
        if (nameOfPic.Length > 0)
        {
            Logger.Log("     pic found; throw up the new background image " + nameOfPic + "!");
            newBackground(nameOfPic, false);
            backgroundName = nameOfPic;
        }
        else
        {
            backgroundScript.newBackground(null, blackedOut, true);
            backgroundName = "";
        }
        return nameOfPic;
    }

    /// <summary>
    /// Scans frames from beforeFrame - 1 back to 0 and returns the value of the nearest -PIC:
    /// marker. Example: if frame 2 names Castle and frames 3 and 4 name none, beforeFrame 5 returns
    /// "Castle". beforeFrame 0 returns "".
    /// </summary>
    public string getPriorPic(int beforeFrame)
    {
        string nameOfPic = "";
        if (beforeFrame >= 1)
        {
            for( int i = beforeFrame - 1; i >= 0; i-- )
            {
                // Once a name is found the loop keeps running, but this test skips every further
                // frame.
                if (i < loadedNarration.Count && nameOfPic == "")
                {
                    string textAtCurrFrame = Util.processText(loadedNarration[i], new DialogueInfo(), false, loadedCharacters);

                    if (textAtCurrFrame.Contains("-PIC:"))
                    {
                        Regex findPic = new Regex("-PIC:{1}[^-]*-{1}");
                        foreach (Match match in findPic.Matches(textAtCurrFrame))
                        {
                            nameOfPic = match.ToString();
                            nameOfPic = nameOfPic.Replace("-PIC:", "");
                            nameOfPic = nameOfPic.Replace("-", "");
                            break;
                        }
                    }
                }
            }
        }
        return nameOfPic;
    }

    /// <summary>
    /// gainExp starts this coroutine so the level-up screen appears a few seconds after the
    /// experience is gained instead of covering the bar animation.
    /// </summary>
    private IEnumerator levelUpAfterDelay(float delay)
    {
        Logger.Log("running levelUpAfterDelay() in CutSceneScript; delay = " + delay.ToString());
        yield return new WaitForSeconds(delay);
        displayLevelUp();
    }

    /// <summary>
    /// Shows the first queued level-up only when no level-up screen is already open, then removes
    /// it from the queue. Returns true when one was shown. Otherwise the entry waits for
    /// concludeLevelUp.
    /// </summary>
    public bool displayLevelUp()
    {
        bool foundLevelUp = false;
        if (levelUpsQueued.Count > 0)
        {
            Logger.Log("running displayLevelUp() in CutSceneScript; " + levelUpsQueued.Count.ToString() + " units queued up to level up!");
            if (!inLevelUpScreen && levelUpScreenScript != null)
            {
                levelUpScreenScript.newCharacter(levelUpsQueued[0].unitData, getUnitColor(levelUpsQueued[0].unitData), null, levelUpsQueued[0].changesMade);
                foundLevelUp = true;
                levelUpsQueued.RemoveAt(0);
                inLevelUpScreen = true;
                if (Util.usingGamepad) { switchGamepadMenu("Level-Up Screen"); }
            }
            else { Logger.Log("   already displaying a level-up; current level-up remains in queue..."); }
        }
        return foundLevelUp;
    }

    public void promoteUnit(string charName)
    {
        Logger.Log("running promoteUnit() in CutSceneScript; charName = " + charName);
        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found")
        {
            // The true argument is passed on to Util.getPromotionOptions. An empty result only
            // writes an error to the log.
            List<CharClass> promoClasses = Util.getPromotionOptions( unitData, true );
            if (promoClasses.Count > 0)
            {
                unitPromotion( unitData, promoClasses );
            }
            else { Logger.Log("ERROR: " + charName + " has 0 promotion options from current class of " + unitData.charClass); }
        }
    }

    /// <summary>
    /// Opens the promotion screen and switches to the promotion track. concludePromotion later
    /// restores resumeMusic.
    /// </summary>
    public void unitPromotion(LoadedCharacter unitData, List<CharClass> promotionClasses)
    {
        promotionScreenScript.newPromotion(unitData, getUnitColor(unitData), promotionClasses, null, this );
        crossFadeMusic( 1.2f, "Awakening Power" );
        inPromotionScreen = true;
    }

    /// <summary>
    /// Applies the chosen class, closes the promotion screen, and clicks the level-up screen once
    /// so it continues past the promotion. Then it plays the promotion sound and fades back to the
    /// music that was playing before.
    /// </summary>
    public void concludePromotion(LoadedCharacter unitData, CharClass chosenClass)
    {
        Logger.Log("running concludePromotion() in CutSceneScript; chosenClass = " + chosenClass.name);
        inPromotionScreen = false;
        unitData = Util.adjustUnitDataForNewClass(unitData, chosenClass.name);
        promotionScreenScript.hide();
        levelUpScreenScript.clickLevelScreen();
        if (Util.usingGamepad) { switchGamepadMenu("Back"); }
        playSound("Promotion");
        crossFadeMusic( 0.2f, resumeMusic );

    }

    /// <summary>
    /// Shows the next queued level-up if there is one. When there is none and the camp is running,
    /// the camp's next activity starts instead.
    /// </summary>
    public bool concludeLevelUp()
    {
        inLevelUpScreen = false;
        bool newLevelUp = displayLevelUp();
        if (!newLevelUp)
        {
            if (inCamp) { campActivitiesScript.executeNextActivity(); }
        }
        return newLevelUp;
    }

    /// <summary>
    /// The reserve screen is handed to the character screen only while the reserve screen is open,
    /// so items can move between them only in that case.
    /// </summary>
    public void createCharScreen(LoadedCharacter unitData)
    {
        Logger.Log("running createCharScreen() in CutSceneScript for " + unitData.getName());
        ReserveInventoryScript reserveInvScpt = null;
        if (inReserveInvScreen) { reserveInvScpt = reserveInvScript; }
        charScreenScript.newCharacter(unitData, null, this, reserveInvScpt, getUnitColor(unitData));
        charScreenScript.usingItemsAllowed = usingItemsAllowed;
        inCharacterScreen = true;
    }

    public void clearCharScreen()
    {
        Logger.Log("running clearCharScreen() in CutSceneScript");
        charScreenScript.hide();
        inCharacterScreen = false;
    }

    public bool isCharScreenOpen()
    {
        return inCharacterScreen;
    }

    public LoadedCharacter showingInCharScreen()
    {
        return charScreenScript.showingWhom();
    }

    /// <summary>
    /// Refreshes the screen only when it currently shows the same unit.
    /// </summary>
    public void updateCharacterScreen(LoadedCharacter unitData)
    {
        if (charScreenScript.displayingUniqueID == unitData.uniqueID)
        {
            charScreenScript.update(unitData);
        }
    }

    /// <summary>
    /// The queued actions are cleared before the jump so that actions left from the old branch do
    /// not run in the new one.
    /// </summary>
    public void forceNewBranch(int branchNum)
    {
        Logger.Log("running forceNewBranch() in CutSceneScript; dialogueActive = " + dialogueActive.ToString());
        ActionRunner.clearQueue();
        dialogueMenuScript.newBranch(branchNum);
    }

    /// <summary>
    /// Does nothing outside dialogue. Shop, camp and recruitment exits call this so the
    /// conversation continues after the screen closes.
    /// </summary>
    public void forceNextBranch()
    {
        if (dialogueActive)
        {
            ActionRunner.clearQueue();
            dialogueMenuScript.forceNextBranch();
        }
    }

    public void forceLastBranch(int stepsBack)
    {
        if (dialogueActive)
        {
            ActionRunner.clearQueue();
            dialogueMenuScript.stepBackInBranchHistory( stepsBack );
        }
    }

    public void forceVictory(bool playerVictory)
    {
        Logger.Log("running forceVictory() in CutSceneScript; does nothing!");
    }

    /// <summary>
    /// Unit 2 goes on the left and any other value on the right. An empty or null expression falls
    /// back to the unit's default expression.
    /// </summary>
    public void addActivityPortrait( LoadedCharacter unitData, int unit1Or2, string facialExpression )
    {
        string portSide = "right";
        if (unit1Or2 == 2) { portSide = "left"; }
        string facExpToUse = unitData.defaultFacialExpression;
        if (facialExpression != null)
        {
            if (facialExpression.Length > 0) { facExpToUse = facialExpression; }
        }
        dialogueMenuScript.addPortrait( unitData.portrait, facExpToUse, unitData.getName(), portSide, "Blue", 0, 0 );
    }

    /// <summary>
    /// Prefers the bar built into the speaker's portrait. While the character screen is open, that
    /// screen's portrait is used instead. Without a portrait, a HealthBar prefab is placed on the
    /// dialogue canvas, offset (140, 40) from the portrait's anchored position, or at (150, 40)
    /// when no portrait transform exists.
    /// </summary>
    private void createHealthBar(int maxHealth, int startHealth, int endHealth, string charName)
    {
        Logger.Log("running createHealthBar() in CutSceneScript; charName = " + charName + ", startHealth = " + startHealth.ToString() + ", endHealth = " + endHealth.ToString());

        PortraitScript portScript = dialogueMenuScript.getPortrait(charName);
        if ( inCharacterScreen ) { portScript = charScreenScript.getPortrait(); }

        if (portScript != null)
        {
            portScript.activateBar("Health", maxHealth, startHealth, endHealth);
        }
        else
        {
            GameObject healthBar = Instantiate(Resources.Load("UI Objects/Bars/HealthBar"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;

            RectTransform portraitTrans = dialogueMenuScript.getPortraitTransform(charName);
            Vector2 screenPosition = new Vector2(150, 40);
            if (portraitTrans != null)
            {
                screenPosition = new Vector2(portraitTrans.anchoredPosition.x + 140, portraitTrans.anchoredPosition.y + 40);
            }
            healthBar.transform.SetParent(dialogueCanvas.transform, false);
            healthBar.transform.position = screenPosition;

            // In camp the bar is created without its back-box effect.
            bool effectsBackBox = true;
            if (inCamp) { effectsBackBox = false; }
            healthBar.GetComponent<AnimBarScript>().passData(maxHealth, startHealth, endHealth, 16, true, null, portraitTrans, 3f, effectsBackBox);
        }
    }

    /// <summary>
    /// Follows the same portrait-first path as the health bar, with a fallback EnergyBar placed 30
    /// units up instead of 40.
    /// </summary>
    private void createEnergyBar(int maxEnergy, int startEnergy, int endEnergy, string charName)
    {
        Logger.Log("running createEnergyBar() in CutSceneScript; charName = " + charName + ", startEnergy = " + startEnergy.ToString() + ", endEnergy = " + endEnergy.ToString());

        PortraitScript portScript = dialogueMenuScript.getPortrait(charName);
        if (inCharacterScreen) { portScript = charScreenScript.getPortrait(); }

        if (portScript != null)
        {
            portScript.activateBar("Energy", maxEnergy, startEnergy, endEnergy);
        }
        else
        {
            GameObject healthBar = Instantiate(Resources.Load("UI Objects/Bars/EnergyBar"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;

            RectTransform portraitTrans = dialogueMenuScript.getPortraitTransform(charName);
            Vector2 screenPosition = new Vector2(150, 30);
            if (portraitTrans != null)
            {
                screenPosition = new Vector2(portraitTrans.anchoredPosition.x + 140, portraitTrans.anchoredPosition.y + 30);
            }
            healthBar.transform.SetParent(dialogueCanvas.transform, false);
            healthBar.transform.position = screenPosition;

            bool effectsBackBox = true;
            if (inCamp) { effectsBackBox = false; }
            healthBar.GetComponent<AnimBarScript>().passData(maxEnergy, startEnergy, endEnergy, 16, true, null, portraitTrans, 3f, effectsBackBox);
        }
    }

    private void createMoraleBar(int maxMorale, int startMorale, int endMorale, string charName)
    {
        Logger.Log("running createMoraleBar() in CutSceneScript; charName = " + charName + ", startMorale = " + startMorale.ToString() + ", endMorale = " + endMorale.ToString());

        // Shifts every value up by 10 so that morale can be drawn as a bar starting at 0. Example:
        // callers pass a max of 10, so morale going from -3 to 2 is drawn from 7 to 12 on a bar of
        // 20.
        maxMorale += 10;
        startMorale += 10;
        endMorale += 10;

        PortraitScript portScript = dialogueMenuScript.getPortrait(charName);
        if (inCharacterScreen) { portScript = charScreenScript.getPortrait(); }

        if (portScript != null)
        {
            portScript.activateBar("Morale", maxMorale, startMorale, endMorale);
        }
        else
        {
            GameObject moraleBar = Instantiate(Resources.Load("UI Objects/Bars/MoraleBar"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;

            RectTransform portraitTrans = dialogueMenuScript.getPortraitTransform(charName);
            Vector2 screenPosition = new Vector2(150, 20);
            if (portraitTrans != null)
            {
                // When the portrait's rotation.y is negative, the bar sits 140 to its right.
                // Otherwise it sits 640 to its left.
                if (portraitTrans.rotation.y < 0) { screenPosition = new Vector2(portraitTrans.anchoredPosition.x + 140, portraitTrans.anchoredPosition.y + 20);  }
                else { screenPosition = new Vector2(portraitTrans.anchoredPosition.x - (500 + 140), portraitTrans.anchoredPosition.y + 20); }
                Logger.Log("   calculated screenPosition for " + charName + "'s portrait at " + screenPosition.x.ToString() + " , " + screenPosition.y.ToString() );
            }
            else { Logger.Log("   ERROR: could not find portraitTransform for " + charName + "'s portrait" ); }

            Logger.Log("   final screenPosition for exp bar: " + screenPosition.x.ToString() + " , " + screenPosition.y.ToString() );

            moraleBar.transform.SetParent(dialogueCanvas.transform, false);
            moraleBar.transform.position = screenPosition;

            moraleBar.GetComponent<AnimBarScript>().passData(maxMorale, startMorale, endMorale, 16, true, null, portraitTrans, 3f, true);
        }
    }

    /// <summary>
    /// Follows the same portrait-first path as the other bars. The fallback ExpBar is given 100 as
    /// its maximum.
    /// </summary>
    private void createExpBar(int expToLevel, int startExp, int endExp, string charName)
    {
        Logger.Log("running createExpBar() in CutSceneScript; charName = " + charName + ", startExp = " + startExp.ToString() + ", endExp = " + endExp.ToString());
        PortraitScript portScript = dialogueMenuScript.getPortrait(charName);
        if (inCharacterScreen) { portScript = charScreenScript.getPortrait(); }

        if (portScript != null)
        {
            portScript.activateBar("Experience", expToLevel, startExp, endExp);
        }
        else
        {
            GameObject expBar = Instantiate(Resources.Load("UI Objects/Bars/ExpBar"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;

            RectTransform portraitTrans = dialogueMenuScript.getPortraitTransform(charName);
            Vector2 screenPosition = new Vector2(150, 20);
            if (portraitTrans != null)
            {
                screenPosition = new Vector2(portraitTrans.anchoredPosition.x + 140, portraitTrans.anchoredPosition.y + 20);
            }
            expBar.transform.SetParent(dialogueCanvas.transform, false);
            expBar.transform.position = screenPosition;

            bool effectsBackBox = true;
            if (inCamp) { effectsBackBox = false; }
            expBar.GetComponent<AnimBarScript>().passData(100, startExp, endExp, 16, true, null, portraitTrans, 3f, effectsBackBox);
        }
    }

    /// <summary>
    /// Multiplies the amount by Util.expScaling, rounds it, and lets CharLeveler apply it, then
    /// removes any tags CharLeveler lists. A level change queues a level-up; outside camp it is
    /// shown 2.5 seconds later, while in camp it waits in the queue. Returns true when the level
    /// changed.
    /// </summary>
    public bool gainExp(LoadedCharacter unitData, int amt)
    {
        bool leveledUp = false;
        int unitOldExp = unitData.stats["Experience"];
        int unitOldLevel = unitData.stats["Level"];
        int scaledExp = Util.roundToInt(Util.expScaling * amt);
        Logger.Log("running gainExp() in CutSceneScript; " + unitData.getName() + " gains " + scaledExp.ToString() + " to " + unitOldExp.ToString());
        CharLeveler charLeveler = new CharLeveler();
        unitData = charLeveler.gainExp(unitData, scaledExp);
        if ( charLeveler.removeTags.Count > 0 )
        {
            for ( int i = 0; i < charLeveler.removeTags.Count; i++ )
            {
                unitData.removeTags(charLeveler.removeTags[i]);
            }
        }
        int unitLevel = unitData.stats["Level"];
        int unitExp = unitData.stats["Experience"];
        // Level-ups are detected by comparing the level before and after, so gaining several
        // levels at once still queues only one entry.
        if (unitOldLevel != unitLevel) { leveledUp = true; }
        
        if (leveledUp)
        {
            LevelUpInfo newLevelUp = new LevelUpInfo(); newLevelUp.unitData = unitData; newLevelUp.origLevel = charLeveler.origLevel; newLevelUp.changesMade = charLeveler.changesMade;
            levelUpsQueued.Add(newLevelUp);
            Logger.Log("   " + unitData.getName() + " added to levelUpsQueued; " + levelUpsQueued.Count.ToString() + " units now queued to level up!");

            if (!inCamp) { StartCoroutine(levelUpAfterDelay(2.5f)); }
        }

        return leveledUp;
    }

    /// <summary>
    /// When the name matches a unit, that unit's portrait is used, and so is its colour when the
    /// colour is empty or "default". An ID[n] reference is replaced with the unit's name, so later
    /// portrait calls that resolve ID[n] to the same name find this portrait. Other names get
    /// portrait values built from the name.
    /// </summary>
    public void addPortrait(string portraitName, string referenceName, string facing, string color, string facialExpression, int destinationPegX, int destinationPegY)
    {
        Logger.Log("running addPortrait() in CutSceneScript; portraitName = " + portraitName + " , facing = " + facing + " , color = " + color + " , facialExpression = " + facialExpression);
        PortraitValues portraitToPass;
        LoadedCharacter unitData = getUnitDataFromName(portraitName);
        if (unitData.getName() != "None")
        {
            if ( color == "" || color == "default" ) { color = getUnitColor( unitData ); }
            portraitToPass = unitData.portrait;
            if ( referenceName.Contains("ID[") ) { referenceName = unitData.getName(); }
        }
        else
        {
            Logger.Log("   could not find unitData for " + portraitName + "...");
            portraitToPass = Util.createPortraitValuesFor(portraitName);
        }
        dialogueMenuScript.addPortrait(portraitToPass, facialExpression, referenceName, facing, color, destinationPegX, destinationPegY);
    }

    /// <summary>
    /// This and the other portrait calls below turn ID[n] references into unit names before passing
    /// them to the dialogue menu.
    /// </summary>
    public void flipPortrait(string referenceName)
    {
        dialogueMenuScript.flipPortrait( getNameFromScriptID( referenceName ) );
    }

    public void movePortrait(string referenceName, int destinationPegX, int destinationPegY, float moveSpeed, bool glide)
    {
        dialogueMenuScript.movePortrait( getNameFromScriptID( referenceName ), destinationPegX, destinationPegY, moveSpeed, glide );
    }

    public void removePortrait(string referenceName)
    {
        dialogueMenuScript.removePortrait( getNameFromScriptID( referenceName ) );
    }

    public void spawnPortraitParticles(string referenceName, string presetName, int spawnDelay)
    {
        Logger.Log("running spawnPortraitParticles() in CutSceneScript; referenceName = " + referenceName + "; presetName = " + presetName);
        dialogueMenuScript.spawnParticles( getNameFromScriptID( referenceName ), presetName, spawnDelay );
    }

    public void changePortraitExpression(string referenceName, string facialExpression)
    {
        dialogueMenuScript.changePortraitExpression( getNameFromScriptID( referenceName ), facialExpression );
    }

    public string getUnitColor(LoadedCharacter unitData)
    {
        return unitData.color;
    }

    public void assignSpeaker(string charName)
    {
        Logger.Log("running assignSpeaker() in CutSceneScript; charName = " + charName + ". does nothing at present");
    }

    /// <summary>
    /// Uses the text in the speaker field as the character name. A non-empty forcePortraitName
    /// overrides the reference name. The portrait is always coloured Blue.
    /// </summary>
    public void addSpeakerPortrait(string facing, string forceExpression, int destinationPegX, int destinationPegY, string forcePortraitName)
    {
        if (dialogueMenuScript.speakerText.text != null)
        {
            string charName = dialogueMenuScript.speakerText.text;
            Logger.Log("running addSpeakerPortrait() in CutSceneScript; charName = " + charName + " , facing = " + facing + " , forcePortraitName = " + forcePortraitName);
            LoadedCharacter unitData = getUnitDataFromName(charName);
            string facialExpressionToAdd = unitData.defaultFacialExpression;
            if (forceExpression != null) { if (forceExpression.Length > 0) { facialExpressionToAdd = forceExpression; } }
            string referenceName = charName;
            if (charName.Contains("ID[")) { referenceName = unitData.getName(); }
            if (forcePortraitName != null) { if (forcePortraitName.Length > 0) { referenceName = forcePortraitName; } }
            if (unitData.getName() != "None") 
            {
                dialogueMenuScript.addPortrait(unitData.portrait, facialExpressionToAdd, referenceName, facing, "Blue", destinationPegX, destinationPegY);
            }
            else { Logger.Log("   ERROR: couldn't find data for character " + charName + "!"); }
        }
        else { Logger.Log("   ERROR: speakerText.text = null, so no speaker available for addSpeakerPortrait()!"); }
    }

    public void clearPortraits()
    {
        Logger.Log("   running clearPortraits() in CutSceneScript; dialogueActive = " + dialogueActive.ToString());
        dialogueMenuScript.clearPortraits();
    }

    public void clearTalkingSymbols(bool clearTalkingAfterMove)
    {
        dialogueMenuScript.clearTalkingSymbols();
    }

    public void showTalkingSymbol(string charName)
    {
        dialogueMenuScript.showTalkingSymbol(charName);
    }

    /// <summary>
    /// Runs the end-of-conversation actions, clears pauses and the dialogue flags, and leaves a
    /// running shop without forcing a branch. What follows depends on the state: camp hands over to
    /// the camp screen, a dismissal farewell reopens its menu, and otherwise the narration advances
    /// when no menu is open and a fader exists.
    /// </summary>
    public void endConv()
    {
        Logger.Log("   running endConv() in CutSceneScript");
        ActionRunner.runEndConvActions();
        ActionRunner.clearAllPauses();
        dialogueActive = false;
        dialogueIsForthcoming = false;
        dialogueMenuScript.hideMenus();
        dialogueMenuScript.endConvTriggered = true;
        Logger.Log("     dialogueActive = " + dialogueActive.ToString());

        if (shopping)
        {
            exitShop(true);
        }

        // In camp, gamepad focus goes to the narration menu when no menu or recruitment is open,
        // to recruitment when only recruitment is open, and to the cut-scene menu when a menu is
        // open.
        if ( inCamp ) { campActivitiesScript.endConv(); if (!inMenu && !inRecruitment) { switchGamepadMenu("Narration Menu"); } else if (!inMenu) { switchGamepadMenu("Recruitment Menu"); } else { switchGamepadMenu("Cut Scene Menu"); } }
        else if (dismissalDialogueActive)
        {
            if (openMenuPostDismissal.Length > 0) { showMenu(openMenuPostDismissal); }
            dismissalDialogueActive = false;
        }
        else if (!inMenu && faderScript != null)
        {
            updateNarration();
        }
        Logger.Log("     dialogueActive = " + dialogueActive.ToString());
    }

    /// <summary>
    /// Edits the named conversation, or the current one when convID is empty. The branch can be
    /// given by number or name, and the reply by index or by text it contains. The loaded Dialogue
    /// is changed in place, so the edit lasts for the rest of the scene. Indexes out of range
    /// change nothing.
    /// </summary>
    public void removeReplyFromBranch(string convID, string branch, string reply)
    {
        Logger.Log("running removeReplyFromBranch() in CutSceneScript; convID = " + convID + ", branch = " + branch + ", reply = " + reply);
        bool removedReply = false;

        Dialogue editingConv = dialogueMenuScript.currDialogue.dialogue;
        
        if (convID.Length > 0)
        {
            for (int i = 0; i < loadedDialogue.Count; i++) { if (loadedDialogue[i].convID == convID) { editingConv = loadedDialogue[i]; break; } }
        }
        if (editingConv != null)
        {
            int branchNum = -1;
            int replyNum = -1;
            if ( Util.isStringANumber(branch) ) { int.TryParse(branch, out branchNum); }
            else { branchNum = editingConv.getBranchByName(branch); }

            if ( branchNum > -1 && branchNum < editingConv.branches.Count )
            {
                if ( Util.isStringANumber(reply) ) { int.TryParse(reply, out replyNum); }
                else { replyNum = editingConv.getReplyContaining(branchNum, reply); }
                if ( replyNum > -1 && replyNum < editingConv.branches[branchNum].replies.Count )
                {
                    editingConv.branches[branchNum].replies.RemoveAt(replyNum);
                    removedReply = true;
                }
            }

            Logger.Log("   branchNum = " + branchNum.ToString() + ", replyNum = " + replyNum.ToString() + "; removedReply = " + removedReply.ToString() );
        }
    }

    /// <summary>
    /// Finds its target conversation and branch the same way removeReplyFromBranch does, and
    /// appends the reply text at the end of the branch.
    /// </summary>
    public void addReplyToBranch( string convID, string branch, string reply)
    {
        Logger.Log("running addReplyToBranch() in CutSceneScript; convID = " + convID + ", branch = " + branch + ", reply = " + reply);
        bool addedReply = false;

        Dialogue editingConv = dialogueMenuScript.currDialogue.dialogue;
        if (convID.Length > 0)
        {
            for (int i = 0; i < loadedDialogue.Count; i++) { if (loadedDialogue[i].convID == convID) { editingConv = loadedDialogue[i]; break; } }
        }
        if (editingConv != null)
        {
            int branchNum = -1;
            if (Util.isStringANumber(branch)) { int.TryParse(branch, out branchNum); }
            else { branchNum = editingConv.getBranchByName(branch); }

            if (branchNum > -1 && branchNum < editingConv.branches.Count)
            {
                editingConv.branches[branchNum].replies.Add(reply);
                addedReply = true;
            }

            Logger.Log("   branchNum = " + branchNum.ToString() + "; addedReply = " + addedReply.ToString());
        }
    }

    /// <summary>
    /// A clone is stored, so later changes to the live unit do not change the conversation's
    /// trigger data.
    /// </summary>
    public void changeTriggerCharacter(string charName)
    {
        Logger.Log("running changeTriggerCharacter() in CutSceneScript; charName = " + charName);
        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found") { dialogueMenuScript.currDialogue.triggererData = Util.cloneUnit(unitData); }
    }

    public void changeSecondaryCharacter(string charName)
    {
        Logger.Log("running changeSecondaryCharacter() in CutSceneScript; charName = " + charName);
        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found") { dialogueMenuScript.currDialogue.secondaryCharData = Util.cloneUnit(unitData); }
    }

    public void endTurnViaScript()
    {
        Logger.Log("running endTurnViaScript() in CutSceneScript! just treat like EndConvImmediately");
        endConv();
    }

    public void setDialogueToInactive()
    {
        Logger.Log("running setDialogueToInactive() in CutSceneScript; dialogueActive = " + dialogueActive.ToString());
        dialogueActive = false;
        Logger.Log("   and now dialogueActive = " + dialogueActive.ToString());
    }

    /// <summary>
    /// Empty character names keep the conversation's own trigger and secondary characters. If the
    /// conversation is not found, any running dialogue is ended so input does not stay blocked.
    /// </summary>
    public void loadConv( string convID, string char1Name, string char2Name )
    {
        Logger.Log("running loadConv() in CutSceneScript; convID = " + convID + ", searching " + loadedDialogue.Count.ToString() + " convs for match");
        DialogueInfo newDialogueInfo = getConvByID(convID);
        if (newDialogueInfo != null)
        {
            if (char1Name.Length > 0) { newDialogueInfo.triggererData = getUnitDataFromName(char1Name); }
            if (char2Name.Length > 0) { newDialogueInfo.secondaryCharData = getUnitDataFromName(char2Name); }
            forthcomingDialogueCountdown = true;
            dialogueActive = true;
            Logger.Log("   SETTING dialogueActive TO TRUE!");
            switchGamepadMenu("Dialogue Menu");
            dialogueMenuScript.startDialogue(newDialogueInfo);
        }
        else 
        { 
            Logger.Log("   LOADCONV FAILED!"); 
            if (dialogueActive)
            {
                Logger.Log("   ending current dialogue as a failsafe");
                endConv();
            }
        }
    }

    /// <summary>
    /// Returns a new DialogueInfo for the first conversation with that ID, tagged with the current
    /// scene, or null when there is none.
    /// </summary>
    public DialogueInfo getConvByID(string convID)
    {
        DialogueInfo getConv = null;
        for (int i = 0; i < loadedDialogue.Count; i++)
        {
            if (loadedDialogue[i].convID == convID)
            {
                Logger.Log("   BOOM! found match for convID " + convID + "!");
                getConv = new DialogueInfo();
                getConv.dialogue = loadedDialogue[i];
                getConv.sceneName = Util.currScene;
                break;
            }
        }
        if (getConv == null) { Logger.Log("   ERROR: could not find a match for convID " + convID + "!"); }
        return getConv;
    }

    /// <summary>
    /// Only the last conversation with that ID is removed.
    /// </summary>
    public void removeConv( string convID )
    {
        for ( int i = loadedDialogue.Count - 1; i >= 0; i-- )
        {
            if ( loadedDialogue[i].convID == convID )
            {
                loadedDialogue.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// In test runs the game goes back to the scene stored in Util.returnToPostTest instead of the
    /// title screen.
    /// </summary>
    public void goToTitle()
    {
        Logger.Log("running goToTitle() in CutSceneScript");
        if (!Util.testing) { SceneManager.LoadScene("Title Screen"); }
        else { SceneManager.LoadScene(Util.returnToPostTest); }
    }

    /// <summary>
    /// Stores the target under the "nextbattle" key that nextScene reads.
    /// </summary>
    public void setNextScene(string sceneName)
    {
        Logger.Log("running setNextScene() in CutSceneScript; sceneName = " + sceneName);
        if (LoadLevel.levelInfo.ContainsKey("nextbattle")) { LoadLevel.levelInfo["nextbattle"] = sceneName; }
        else { LoadLevel.levelInfo.Add("nextbattle", sceneName); }
        Logger.Log("   set LoadLevel.levelInfo[ 'nextbattle' ] to " + LoadLevel.levelInfo["nextbattle"]);
    }

    /// <summary>
    /// When "nextbattle" is missing, newScene gets an empty name, which goes to the title screen
    /// when a fader exists.
    /// </summary>
    public void nextScene()
    {
        Logger.Log("running nextScene() in CutSceneScript!");
        if (LoadLevel.levelInfo.ContainsKey("nextbattle")) { Logger.Log("   LoadLevel.levelInfo[ 'nextbattle' ] is " + LoadLevel.levelInfo["nextbattle"]); }
        string nextScene;
        LoadLevel.levelInfo.TryGetValue("nextbattle", out nextScene);
        if (nextScene != null) { newScene(nextScene); }
        else { Logger.Log("ERROR: nextbattle could not be found in LoadLevel.levelInfo!"); newScene(""); }
    }

    /// <summary>
    /// Only the first call does anything, unless isWithinEditor is set. An empty name goes to the
    /// title screen. A known scene is saved if the campaign marks it saveable, then the screen
    /// fades out and input is blocked. Without a fader, the scene is reloaded in place for editing.
    /// Of unknown scene types, only "Title Screen" is handled.
    /// </summary>
    public void newScene(string sceneName)
    {
        Logger.Log("running newScene() in CutSceneScript; sceneName = " + sceneName);
        if (!endingScene || isWithinEditor)
        {
            endingScene = true;
            if (sceneName == "")
            {
                if (faderScript != null)
                {
                    if (!Util.testing) { SceneManager.LoadScene("Title Screen"); }
                    else { SceneManager.LoadScene(Util.returnToPostTest); }
                }
            }
            else
            {
                // The current scene changes before the type check, so it changes even when the
                // name turns out to be unknown.
                Util.setScene( sceneName );
                string sceneType = LoadLevel.getSceneType( Util.currCampaign, sceneName );
                if (sceneType != "NOT FOUND")
                {
                    if (faderScript != null)
                    {
                        dialogueActive = false;
                        dialogueMenuScript.hideMenus(); 
                        Logger.Log("   sceneType = " + sceneType );
                        bool sceneSaveability = LoadLevel.getSceneSaveability( Util.currCampaign, sceneName );
                        if (sceneSaveability) { saveGame( sceneType ); }
                        changeCursor("Hourglass");
                        faderScript.fadeOut( sceneName, sceneType, sceneSaveability );
                        cutSceneMenusNavigator.acceptInputs = false;
                    }
                    else
                    {
                        Logger.Log("   in the cut scene editor--loading new cut scene! within CutSceneScript!");
                        // Reset to -1 so that updateNarration shows frame 0 of the newly loaded
                        // scene.
                        currFrame = -1;
                        loadLevel();
                        updateNarration();
                    }
                }
                else
                {
                    if (sceneName == "Title Screen")
                    {
                        dialogueActive = false;
                        dialogueMenuScript.hideMenus();
                        changeCursor("Hourglass");
                        faderScript.fadeOut(sceneName, sceneType, false);
                        cutSceneMenusNavigator.acceptInputs = false;
                    }
                }
            }
        }
        else { Logger.Log("ERROR: already ending scene! ignoring."); }
    }

    public void setLossAura( float defeatFraction )
    {
        Logger.Log("running setLossAura() in CutSceneScript; does nothing!");
    }

    public void setWinAura( string operation )
    {
        Logger.Log("running setWinAura() in CutSceneScript; does nothing!");
    }

    /// <summary>
    /// Util.operate applies the operation string to the money total, and the result can be floored
    /// at 0. The info bar text is set from the payroll, with or without an animation. A gain or no
    /// change plays sparkles, a loss plays the coin fountain. An open shop refreshes so the new
    /// total shows.
    /// </summary>
    public void setMoney( string operation, bool protectAgainstNegatives, bool animateChange )
    {
        int auraBefore = Util.aura;
        Util.aura = Util.operate(operation, Util.aura);
        if (protectAgainstNegatives) { if (Util.aura < 0) { Util.aura = 0; } }
        if (animateChange) { infoBarScript.changeAuraText( Util.getPayroll( loadedCharacters, Util.currRoster ) ); }
        else { infoBarScript.setAuraText( Util.getPayroll( loadedCharacters, Util.currRoster ) ); }
        if (Util.aura >= auraBefore) { infoBarScript.auraSparklesAnim(); }
        else { infoBarScript.coinFountainAnim(); }
        Logger.Log("running setMoney() in CutSceneScript; operation = " + operation + ". aura went from " + auraBefore.ToString() + " to " + Util.aura.ToString() );
        if (shopping) { shopScript.forceUpdate(); }
    }

    /// <summary>
    /// Works like setMoney for food. The bar shows the appetite, and a loss plays the food
    /// fountain.
    /// </summary>
    public void setFood( string operation, bool protectAgainstNegatives, bool animateChange )
    {
        int foodBefore = Util.food;
        Util.food = Util.operate(operation, Util.food);
        if (protectAgainstNegatives) { if (Util.food < 0) { Util.food = 0; } }
        if (animateChange) { infoBarScript.changeFoodText( Util.getAppetite( loadedCharacters, Util.currRoster ) ); }
        else { infoBarScript.setFoodText( Util.getAppetite( loadedCharacters, Util.currRoster ) ); }
        if (Util.food >= foodBefore) { infoBarScript.foodSparklesAnim(); }
        else { infoBarScript.foodFountainAnim(); }
        Logger.Log("running setFood() in CutSceneScript; operation = " + operation + ". food went from " + foodBefore.ToString() + " to " + Util.food.ToString());
    }

    public void setFoodText( int predictedAppetite )
    {
        infoBarScript.setFoodText( predictedAppetite );
    }

    public void changeFoodText( int predictedAppetite )
    {
        infoBarScript.changeFoodText( predictedAppetite );
    }

    public void payday()
    {
        Logger.Log("running payday() in CutSceneScript");
        int payroll = Util.getPayroll( loadedCharacters, Util.currRoster );
    }

    /// <summary>
    /// A scaleAgainstLvl of -1 gives the amount unscaled. Otherwise Util.scaleExp adjusts it using
    /// the unit's level and promotion levels first.
    /// </summary>
    public void giveExperience( string name, int amount, int scaleAgainstLvl )
    {
        Logger.Log("running giveExperience() in CutSceneScript; on char " + name);
        LoadedCharacter unit = getUnitDataFromName(name);
        if (unit.category != "Not Found")
        {
            if (scaleAgainstLvl > -1) { amount = Util.scaleExp( amount, unit.stats["Level"], unit.stats["PromotionLevels"], scaleAgainstLvl ); }
            bool levelUp = gainExp(unit, amount);
        }
    }

    public void levelUp( string charName, int levelsToGain, int levelTo )
    {
        Logger.Log("running levelUp() in CutSceneScript; does nothing!");
    }

    public void addToBonusScore(int armyNum, int amount)
    {
        Logger.Log("running addToBonusScore() in CutSceneScript; does nothing!");
    }

    public void faceUnit( string charName, string direction )
    {
        Logger.Log("running faceUnit() in CutSceneScript; on char " + charName + ", direction = " + direction);
        getUnitDataFromName( charName ).facing = direction;
    }

    public void faceUnitToward( string charName, int towardY, int towardX, string towardUnit )
    {
        Logger.Log("running faceUnitToward() in CutSceneScript; does nothing!");
    }

    public void faceArmyToward( int armyNum, int towardY, int towardX, string towardUnit )
    {
        Logger.Log("running faceArmyToward() in CutSceneScript; does nothing!");
    }

    /// <summary>
    /// Builds a list in which each stat appears once per point of growth, or once for any positive
    /// growth when weightList is false. Level, Experience and stats already at their caps are left
    /// out. Example: Speed growth 3 at base 10 adds "Speed" three times; at base 12 it adds
    /// nothing. Zero or negative growth adds nothing.
    /// </summary>
    public List<string> getUnitStatGrowths(string name, bool weightList)
    {
        Logger.Log("running getUnitStatGrowths() in CutSceneScript; name = " + name);

        List<string> returnList = new List<string>();
        LoadedCharacter unitData = getUnitDataFromName(name);
        if (unitData.category != "Not Found")
        {
            foreach (KeyValuePair<string, int> statEntry in unitData.statGrowths)
            {
                string stat = statEntry.Key.ToString();
                int amt = statEntry.Value;
                if (!weightList) { if (amt > 0) { amt = 1; } }
                int baseValue = 0;
                unitData.baseStats.TryGetValue(stat, out baseValue);

                if (stat != "Level" && stat != "Experience")
                {
                    // Caps read from the code: Counter Limit at base 4 or more, or with no counter
                    // attacks; Reflexes at 1 or more; Speed at 12 or more; Dodge at 90 or more;
                    // any stat whose name contains "Res." at 80 or more.
                    if ( !(stat == "Counter Limit" && baseValue >= 4) )
                    {
                        if ( !(stat == "Counter Limit" && unitData.counterAttacks.Count == 0) )
                        {
                            if ( !(stat == "Reflexes" && baseValue >= 1) )
                            {
                                if ( !(stat == "Speed" && baseValue >= 12) )
                                {
                                    if ( !(stat == "Dodge" && baseValue >= 90) )
                                    {
                                        if ( !(stat.Contains("Res.") && baseValue >= 80) )
                                        {

                                            for (int i = amt; i > 0; i--)
                                            {
                                                returnList.Add(stat);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return returnList;
    }

    public List<string> getViableClassesForUnit(string charName, List<string> excludedClasses)
    {
        Logger.Log("running getViableClassesForUnit() in CutSceneScript; charName = " + charName);
        List<string> potentialClasses = new List<string>();
        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found")
        {
            CharGen charGenerate = new CharGen();
            // Candidate classes depend on the unit's species and gender, its stat growths, its
            // level and the excluded classes.
            potentialClasses = charGenerate.getPotentialClasses( unitData.raceAndGender, unitData.statGrowths, excludedClasses, unitData.getLevel() ); 
        }
        return potentialClasses;
    }

    /// <summary>
    /// With onlyNaturalSkills the result is a copy of the unit's own skill list. Otherwise it comes
    /// from getSkills(false, false).
    /// </summary>
    public List<string> getUnitSkills(string name, bool onlyNaturalSkills)
    {
        Logger.Log("running getUnitSkills() in CutSceneScript; name = " + name);
        List<string> returnList = new List<string>();
        LoadedCharacter unitData = getUnitDataFromName(name);
        if (unitData.category != "Not Found")
        {
            if (!onlyNaturalSkills) { returnList = unitData.getSkills(false, false); }
            else { returnList = Util.cloneStringList(unitData.skills); }
        }
        return returnList;
    }

    public List<string> getUnitSkillProgression(string charName)
    {
        Logger.Log("running getUnitSkillProgression() in CutSceneScript; charName = " + charName);
        List<string> returnList = new List<string>();
        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found")
        {
            for (int i = 0; i < unitData.skillProgression.Count; i++)
            {
                returnList.Add( unitData.skillProgression[i].skillOrMasteryName );
            }
        }
        return returnList;
    }

    /// <summary>
    /// Overwrites entries by position. Extra new names past the end of the existing progression are
    /// ignored, and a shorter list leaves the later entries unchanged.
    /// </summary>
    public void setUnitSkillProgression(string charName, List<string> newProgression)
    {
        Logger.Log("running setUnitSkillProgression() in CutSceneScript; charName = " + charName);
        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found")
        {
            Logger.Log("   setting new progression: " + Util.concatenateStringList( newProgression, ",", false, 0 ) );
            for (int i = 0; i < newProgression.Count; i++)
            {
                if (i < unitData.skillProgression.Count)
                {
                    unitData.skillProgression[i].skillOrMasteryName = newProgression[i];
                }
            }
        }
    }

    public List<string> getUnitMasteries(string charName)
    {
        Logger.Log("running getUnitMasteries() in CutSceneScript; charName = " + charName);
        List<string> returnList = new List<string>();
        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found")
        {
            returnList = Util.cloneStringList(unitData.masteries);
        }
        return returnList;
    }

    public List<string> getUnitNPCs(string charName, string narrowByRelation, string narrowByLocation, string narrowBySpecies, string narrowByGender, string narrowByIsAlive)
    {
        Logger.Log("running getUnitNPCs() in ControllerScript; charName = " + charName);
        List<string> returnList = new List<string>();
        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found")
        {
            List<NPC> returnedNPCs = unitData.getNPCs( narrowByRelation, narrowByLocation, narrowBySpecies, narrowByGender, narrowByIsAlive );
            for (int i = 0; i < returnedNPCs.Count; i++)
            {
                returnList.Add(returnedNPCs[i].getName());
            }
        }
        else { Logger.Log(" ERROR: could not find character with name " + charName); }
        return returnList;
    }

    public List<string> getThingsLiked(string charName, bool excludeHobby, bool excludeThings)
    {
        Logger.Log("running getThingsLiked() in CutSceneScript; charName = " + charName);
        List<string> returnList = new List<string>();
        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found")
        {
            returnList = unitData.getLikes(excludeHobby, excludeThings);
            Logger.Log("   " + charName + " likes " + Util.concatenateStringList(returnList, ", ", false, 0));
        }
        return returnList;
    }

    /// <summary>
    /// "reserve supplies", in any letter case, returns the current roster's reserve; any other name
    /// returns that unit's inventory. Both are clones, so callers cannot change the stored items
    /// through the result.
    /// </summary>
    public List<Item> getInventory(string name)
    {
        Logger.Log("running getInventory() in CutSceneScript; name = " + name);
        List<Item> returnList = new List<Item>();
        if (Util.decapitalizeString(name) == "reserve supplies")
        {
            List<Item> reserveItems;
            if (commonInventories.TryGetValue(Util.currRoster, out reserveItems)) { returnList = Util.cloneListOfItems( reserveItems ); }
        }
        else
        {
            LoadedCharacter unitData = getUnitDataFromName(name);
            if (unitData.category != "Not Found")
            {
                returnList = Util.cloneListOfItems(unitData.inventory);
            }
        }
        return returnList;
    }

    /// <summary>
    /// A numeric itemStr is an index; any other text removes every item with that exact name. The
    /// target is the current roster's reserve for "reserve supplies", another roster's reserve when
    /// name is a number, or otherwise the named unit. A negative index or an index past the end
    /// changes nothing.
    /// </summary>
    public void removeItem(string name, string itemStr )
    {
        Logger.Log("running removeItem() in CutSceneScript; name = " + name + ", itemStr = " + itemStr);
        int itemIndex = -1;
        bool usingInt = Util.isStringANumber( itemStr );
        if ( usingInt ) { int.TryParse(itemStr, out itemIndex); }
        if ( !usingInt || itemIndex > -1 )
        {
            if (Util.decapitalizeString(name) == "reserve supplies" || Util.isStringANumber(name))
            {
                int rosterToUpdate = Util.currRoster;
                if ( Util.isStringANumber(name) ) { int.TryParse(name, out rosterToUpdate); }
                if ( !usingInt )
                {
                    for (int i = commonInventories[rosterToUpdate].Count - 1; i >= 0; i--)
                    {
                        if ( commonInventories[rosterToUpdate][i].itemName == itemStr )
                        {
                            commonInventories[rosterToUpdate].RemoveAt(i);
                        }
                    }
                }
                else { if (itemIndex < commonInventories[rosterToUpdate].Count) { commonInventories[rosterToUpdate].RemoveAt(itemIndex); } }
            }
            else 
            {
                LoadedCharacter unitData = getUnitDataFromName(name);
                if (unitData.category != "Not Found")
                {
                    if ( !usingInt ) { unitData.removeItemByName(itemStr); }
                    else { if (itemIndex < unitData.inventory.Count) { unitData.removeItem(unitData.inventory[itemIndex].itemID); } }
                }
            }
        }
    }

    /// <summary>
    /// Outside battle, an item counts as usable only if it removes a status, runs scripts, grants
    /// experience, or changes Damage, Drain or Morale. Example: an item that only grants a status
    /// is rejected. When item use is switched off, everything is rejected.
    /// </summary>
    public bool canUseThisHere( Item item )
    {
        bool canUseItem = true;
        if ( !itemUseAllowed ) { canUseItem = false; }
        else
        {
            bool usedForStatus = true;
            if (item.removedStatus == null) { usedForStatus = false; }
            else { if (item.removedStatus == "") { usedForStatus = false; } }

            bool usedToRunScript = true;
            if (item.runsScripts == null) { usedToRunScript = false; }
            else { if (item.runsScripts == "") { usedToRunScript = false; } }

            bool usedForStatsOrExp = false;
            if (item.grantsExperience > 0) { usedForStatsOrExp = true; }
            else if (item.statModifiers.Count > 0)
            {
                foreach ( KeyValuePair<string, int> statMod in item.statModifiers )
                {
                    if ( statMod.Key == "Damage" || statMod.Key == "Drain" || statMod.Key == "Morale" )
                    {
                        usedForStatsOrExp = true;
                        break;
                    }
                }
            }

            if (!usedForStatus && !usedToRunScript && !usedForStatsOrExp) { canUseItem = false; }
        }
        
        return canUseItem;
    }

    /// <summary>
    /// Checks mastery, then applies the item's statuses, tags and scripts, consumes it, and grants
    /// experience. The open screens then refresh, and bars animate for whichever of health, energy,
    /// morale or experience changed. The stats are recorded after the statuses and scripts, so the
    /// bars show only what the item use and experience changed.
    /// </summary>
    public LoadedCharacter useItem(int uniqueID, Item item, ItemBoxScript itemBox)
    {
        Logger.Log("running useItem() from CharacterScreenScript in CutSceneScript!");
        bool hasMastery = true;
        LoadedCharacter unitData = getUnitDataFromUniqueID(uniqueID);
        if (item.masteriesReq != null)
        {
            if ( item.masteriesReq.Length > 0 && !unitData.hasMastery(item.masteriesReq) ) { hasMastery = false; }
        }

        if (!hasMastery)
        {
            playSound("menuError");
            if (itemBox != null) { itemBox.spawnPopUp("Lacks the mastery to use this item!", "maroon"); }
        }
        else if ( canUseThisHere(item) )
        {
            if (item.sound != null)
            {
                if (item.sound.Length > 0) { playSound( item.sound ); }
                else { playSound("woodKnock"); }
            }
            else { playSound("woodKnock"); }

            if (item.grantedStatus != null)
            {
                if (item.grantedStatus.Length > 0)
                {
                    Logger.Log("  item grants " + item.grantedStatus);
                    // Several statuses can be listed, separated by '/'. Each takes its length and
                    // power from the status definition.
                    List<string> statusesGranted = Util.splitString( item.grantedStatus, '/' );
                    foreach ( string statusGranted in statusesGranted )
                    {
                        StatusEffect grantedStatusProperties = Util.getStatusEffect( statusGranted );
                        unitData = Util.applyStatus( unitData, grantedStatusProperties.name, grantedStatusProperties.length, grantedStatusProperties.power, -1, unitData.unitArmy, true );
                    }
                }
            }
            if (item.removedStatus != null)
            {
                if (item.removedStatus.Length > 0)
                {
                    Logger.Log("  item removes " + item.grantedStatus);
                    List<string> statusesRemoved = Util.splitString( item.removedStatus, '/' );
                    foreach ( string statusRemoved in statusesRemoved )
                    {
                        StatusEffect removedStatusProperties = Util.getStatusEffect( statusRemoved );
                        unitData = Util.removeStatus( unitData, removedStatusProperties.name, -1 );
                    }

                }
            }

            if (item.grantedTags != null)
            {
                if (item.grantedTags.Length > 0)
                {
                    Logger.Log("  item grants " + item.grantedTags);
                    unitData.addTags( item.grantedTags, item.itemID );
                }
            }

            if (item.runsScripts != null)
            {
                if (item.runsScripts.Length > 0)
                {
                    Logger.Log("  item runs " + item.runsScripts);
                    List<string> scriptNames = Util.splitString( item.runsScripts, '/' );
                    DialogueInfo newScriptInfo = new DialogueInfo();
                    newScriptInfo.triggererData = unitData;
                    // The execution timer is reset before the item's scripts are queued and run.
                    ActionRunner.resetExecutionTimer();
                    runScripts( scriptNames, newScriptInfo );
                }
            }

            int priorDamage = unitData.stats["Damage"];
            int priorDrain = unitData.stats["Drain"];
            int priorMorale = unitData.stats["Morale"];
            int oldExp = unitData.stats["Experience"];
            int updatedExp = oldExp;

            // An item taken from the reserve is not in the unit's inventory yet, so it is added
            // first in order to be consumed.
            if (unitData.hasItem(item.itemID)) { unitData.useItem( item.itemID ); }
            else { unitData.inventory.Add( item ); unitData.useItem( item.itemID ); }
            unitData.usedItem = false;

            Logger.Log("  item grants " + item.grantsExperience.ToString() + " experience; item.expScaledAgainstLevel = " + item.expScaledAgainstLevel.ToString() );
            if (item.grantsExperience > 0)
            {
                int expToGain = item.grantsExperience;
                if (item.expScaledAgainstLevel > -1)
                {
                    expToGain = Util.scaleExp( item.grantsExperience, unitData.stats["Level"], unitData.stats["PromotionLevels"], item.expScaledAgainstLevel );
                }
                // After a level-up the bar ends at the experience needed for the next level, which
                // draws it as full.
                if ( gainExp( unitData, expToGain ) ) { updatedExp = unitData.getExpToLevel(); }
                else { updatedExp = unitData.stats["Experience"]; }
            }

            if (inCharacterScreen) { charScreenScript.update(unitData); }
            if (inReserveInvScreen) { reserveInvScript.updateUnit(unitData, true); reserveInvScript.displayMsg(""); }
            if (armyOverviewScript.active) { armyOverviewScript.updateUnit(unitData); }

            if (unitData.stats["Damage"] != priorDamage || unitData.stats["Drain"] != priorDrain || unitData.stats["Morale"] != priorMorale || updatedExp != oldExp)
            {
                if (unitData.stats["Damage"] != priorDamage)
                {
                    createHealthBar(unitData.stats["Health"], unitData.stats["Health"] - priorDamage, unitData.getHealth(), unitData.getName() );
                }
                if (unitData.stats["Drain"] != priorDrain)
                {
                    createEnergyBar(unitData.stats["Energy"], unitData.stats["Energy"] - priorDrain, unitData.getEnergy(), unitData.getName() );
                }
                if (unitData.stats["Morale"] != priorMorale)
                {
                    createMoraleBar(10, priorMorale, unitData.stats["Morale"], unitData.getName() );
                }
                if (updatedExp != oldExp)
                {
                    createExpBar( unitData.getExpToLevel(), oldExp, updatedExp, unitData.getName() );
                }
            }
        }
        else
        {
            // Rejections show a message on the reserve screen if it is open, otherwise on the item
            // box, and also as a popup over the unit's portrait when one is found.
            playSound("menuError");
            PortraitScript portScript = dialogueMenuScript.getPortrait(unitData.getName());
            if (inCharacterScreen) { portScript = charScreenScript.getPortrait(); }
            if (inReserveInvScreen) { reserveInvScript.displayMsg("Can't use this here!"); }
            else if (itemBox != null) { itemBox.spawnPopUp("Can't use this here!", "maroon"); }
            if (portScript != null) { portScript.spawnPopUp("Can't use this here!", "yellow"); }
        }
        return unitData;
    }

    /// <summary>
    /// Equipping requires the item's mastery. On success, every open screen showing the unit is
    /// refreshed.
    /// </summary>
    public LoadedCharacter equipItem(int uniqueID, Item item, ItemBoxScript itemBox)
    {
        Logger.Log("running equipItem() from CharacterScreenScript in CutSceneScript!");
        LoadedCharacter unitData = getUnitDataFromUniqueID(uniqueID);
        bool hasMastery = true;
        if (item.masteriesReq != null)
        {
            if ( item.masteriesReq.Length > 0 && !unitData.hasMastery(item.masteriesReq) ) { hasMastery = false; }
        }
        if (hasMastery)
        {
            unitData.equip(item.itemID);
            if (inCharacterScreen) { charScreenScript.update(unitData); }
            if (inReserveInvScreen) { reserveInvScript.updateUnit(unitData, true); reserveInvScript.displayMsg(""); }
            if (armyOverviewScript.active) { armyOverviewScript.updateUnit(unitData); }
            playSound("woodKnock");
        }
        else
        {
            playSound("menuError");
            itemBox.spawnPopUp("Lacks the mastery to equip this item!", "maroon");
        }
        return unitData;
    }

    public LoadedCharacter unequipItem(int uniqueID, Item item)
    {
        Logger.Log("running unequipItem() from CharacterScreenScript in CutSceneScript!");
        LoadedCharacter unitData = getUnitDataFromUniqueID(uniqueID);
        unitData.unequip(item.itemID);
        if (inCharacterScreen) { charScreenScript.update(unitData); }
        if (inReserveInvScreen) { reserveInvScript.updateUnit(unitData, true); reserveInvScript.displayMsg(""); }
        if (armyOverviewScript.active) { armyOverviewScript.updateUnit(unitData); }
        playSound("woodKnock");
        return unitData;
    }

    public void alterEquipment(string charName, string eqSlot, string attributeName, string operation)
    {
        Logger.Log("running alterEquipment() in CutSceneScript; charName = " + charName + ", eqSlot = " + eqSlot + ", attributeName = " + attributeName + ", operation = " + operation);
        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found")
        {
            unitData.alterEquipment( eqSlot, attributeName, operation );
        }
    }

    /// <summary>
    /// Items whose generated name contains "ERROR" are dropped. Unique items are always equipped
    /// when given.
    /// </summary>
    public void createUniqueItem( string recipientName, string itemName, string materials, int quality, Dictionary<string, string> itemTemplate )
    {
        Logger.Log("running createUniqueItem() in CutSceneScript; recipientName = " + recipientName + ", itemName = " + itemName);
        Item newItem = ItemGen.generateUniqueItem( itemName, materials, quality, itemTemplate );
        if (newItem != null) { if ( !newItem.itemName.Contains("ERROR") ) { giveItemTo( newItem, recipientName, true ); } }
    }

    public void giveItem(string recipientName, string itemName, string materials, int quality, bool autoEquip)
    {
        Logger.Log("running giveItem() in CutSceneScript; recipientName = " + recipientName);
        Item newItem = ItemGen.generateItem(itemName, materials, quality);
        if (newItem != null)
        {
            if ( !newItem.itemName.Contains("ERROR") )
            {
                Logger.Log("   " + newItem.itemName + " generated successfully!");
                giveItemTo( newItem, recipientName, autoEquip );
            }
        }
    }

    /// <summary>
    /// "reserve supplies", or a roster number, puts the item into that roster's reserve and creates
    /// the list if needed. Any other name gives it to that unit, equipping it if asked, as long as
    /// the unit holds fewer than 12 items. A full inventory sends the item to the current roster's
    /// reserve.
    /// </summary>
    public void giveItemTo( Item itemData, string recipientName, bool autoEquip )
    {
        if (Util.stringToAllLowerCase(recipientName) == "reserve supplies" || Util.isStringANumber(recipientName))
        {
            int rosterToUpdate = Util.currRoster;
            if ( Util.isStringANumber(recipientName) ) { int.TryParse(recipientName, out rosterToUpdate); }
            if (commonInventories.ContainsKey(rosterToUpdate))
            {
                Logger.Log("   adding " + itemData.itemName + " to reserve inventory for roster " + rosterToUpdate.ToString());
                commonInventories[rosterToUpdate].Add(itemData);
            }
            else
            {
                Logger.Log("   couldn't find reserve inventory for roster " + rosterToUpdate.ToString() + "; creating with " + itemData.itemName + " inside");
                commonInventories.Add( rosterToUpdate, new List<Item>(){ itemData } );
            }
            if (rosterToUpdate == Util.currRoster)
            {
                // For the current roster, the working list becomes the stored list itself, and an
                // open shop is refreshed with it.
                commonInventory = commonInventories[rosterToUpdate];
                if (shopping) { shopScript.updateCommonInventory( commonInventory ); }
            }
        }
        else 
        {
            LoadedCharacter unitData = getUnitDataFromName(recipientName);
            if (unitData.category != "Not Found")
            {
                Logger.Log("   giving " + itemData.itemName + " to " + recipientName);
                if (unitData.inventory.Count < 12)
                {
                    unitData.inventory.Add(itemData);
                    if (autoEquip) { unitData.equip( itemData.itemID ); }
                }
                else
                {
                    Logger.Log("   ...but " + recipientName + "'s inventory is full! dropping in reserve supplies instead");
                    if (commonInventories.ContainsKey(Util.currRoster)) { commonInventories[Util.currRoster].Add(itemData); }
                    else { commonInventories.Add( Util.currRoster, new List<Item>(){ itemData } ); }
                }
            }
        }
    }

    public void changeCharClass( string charName, string charClass )
    {
        Logger.Log("running changeCharClass() in CutSceneScript; charName: " + charName + ", charClass: " + charClass);
        if (loadedCharacters != null)
        {
            LoadedCharacter unitData = getUnitDataFromName(charName);
            if (unitData.category != "Not Found")
            {
                unitData = Util.adjustUnitDataForNewClass(unitData, charClass);
            }
        }
    }

    public void lockDoor(int atY, int atX, string doorName)
    {
        Logger.Log("running lockDoor() in CutSceneScript; does nothing!");
    }

    public void openDoorAction(int atY, int atX, string doorName)
    {
        Logger.Log("running openDoorAction() in CutSceneScript; does nothing!");
    }

    public void unlockDoor(int atY, int atX, string doorName)
    {
        Logger.Log("running unlockDoor() in CutSceneScript; does nothing!");
    }

    /// <summary>
    /// Changes one property of a unit, picked by the stat name. Coords takes "y:x"; Name is split
    /// on ':' into its parts; Load ID turns ':' into '/'. "Familiarity X", "Friendship X" and
    /// "Romance X" change the value toward unit X, or toward every name in an ActionRunner list
    /// with "List:name". Other names change the matching stats and baseStats entries.
    /// </summary>
    public void setStatFromAction( string charName, string stat, string operationOrString )
    {
        Logger.Log("running setStatFromAction() in CutSceneScript; charName: " + charName + ", stat: " + stat + ", operationOrString: " + operationOrString);
        if (loadedCharacters != null)
        {
            LoadedCharacter unitData = getUnitDataFromName(charName);
            if (unitData.category != "Not Found")
            {
                if (stat == "Army") { unitData.unitArmy = Util.operate(operationOrString, unitData.unitArmy); }
                else if (stat == "Coords")
                {
                    List<string> newCoords = Util.splitString( operationOrString, ':' );
                    int newY = unitData.coords[0];
                    int newX = unitData.coords[1];
                    // When the string is not two ':'-separated parts, the unit keeps its current
                    // coordinates.
                    if (newCoords.Count > 1) { int.TryParse(newCoords[0], out newY); int.TryParse(newCoords[1], out newX); }
                    else { Logger.Log("ERROR: misformatted coordinates! Make sure there are two, delimited with a :"); }
                    unitData.coords[0] = newY;
                    unitData.coords[1] = newX;
                }
                else if (stat == "Facing") { unitData.facing = operationOrString; }
                else if (stat == "Name") { unitData.charName = Util.splitString(operationOrString, ':'); }
                else if (stat == "Load ID") { unitData.loadID = operationOrString.Replace(':', '/'); }
                else if (stat == "Class") { unitData.charClass = operationOrString; }
                else if (stat == "Base Class") { unitData.baseClass = operationOrString; }
                else if (stat == "Sprite Set") { unitData.spriteSet = operationOrString; }
                else if (stat == "Player Ref") { unitData.playerRef = operationOrString; }
                else if (stat == "Race") { unitData.raceAndGender[0] = operationOrString; }
                else if (stat == "Sex") { unitData.raceAndGender[1] = operationOrString; }
                else if (stat == "Sexual Preference") { unitData.raceAndGender[2] = operationOrString; }
                else if (stat == "Move Sound") { unitData.moveSound = operationOrString; }
                else if (stat == "Move Type") { unitData.moveType = operationOrString; unitData.defaultMoveType = operationOrString; }
                else if (stat == "Default Expression") { unitData.defaultFacialExpression = operationOrString; }
                else if (stat.Contains( "Familiarity" ))
                {
                    string charNamesToFind = stat.Replace("Familiarity ", "");
                    int otherUniqueID = getUniqueIDFromName( charNamesToFind );
                    if (otherUniqueID > -1)
                    {
                        int priorValue = unitData.getFamiliarityValue(otherUniqueID);
                        Logger.Log(unitData.getName() + "'s Familiarity value for " + charNamesToFind + " was " + priorValue.ToString() + "...");
                        if (unitData.familiarity.ContainsKey(otherUniqueID)) { unitData.familiarity[otherUniqueID] = Util.operate(operationOrString, priorValue); }
                        else { unitData.familiarity.Add( otherUniqueID, Util.operate( operationOrString, 0 ) ); }
                        Logger.Log("...and from priorValue priorValue, is now " + unitData.getFamiliarityValue(otherUniqueID).ToString() + "!");
                    }
                    else if (charNamesToFind.Contains( "List:" ) )
                    {
                        string charListName = charNamesToFind.Replace( "List:", "" );
                        List<string> charsInList = ActionRunner.getList( charListName );
                        Logger.Log("list detected! setting " + unitData.getName() + "'s Familiarity value for " + charsInList.Count.ToString() + " characters in " + charListName + "...");
                        for ( int i = 0; i < charsInList.Count; i++ )
                        {
                            Logger.Log("   charsInList " + i.ToString() + " = " + charsInList[i]);
                            otherUniqueID = getUniqueIDFromName( charsInList[i] );
                            if (otherUniqueID > -1)
                            {
                                Logger.Log(unitData.getName() + "'s Familiarity value for " + charsInList[i] + " was " + unitData.getFamiliarityValue(otherUniqueID).ToString() + "...");
                                if (unitData.familiarity.ContainsKey(otherUniqueID)) { unitData.familiarity[otherUniqueID] = Util.operate(operationOrString, unitData.getFamiliarityValue(otherUniqueID)); }
                                else { unitData.familiarity.Add( otherUniqueID, Util.operate( operationOrString, 0 ) ); }
                                Logger.Log("...and is now " + unitData.getFamiliarityValue(otherUniqueID).ToString() + "!");
                            }
                        }
                    }
                }
                else if (stat.Contains( "Friendship" ))
                {
                    string charNamesToFind = stat.Replace("Friendship ", "");
                    int otherUniqueID = getUniqueIDFromName( charNamesToFind );
                    if (otherUniqueID > -1)
                    {
                        int priorValue = unitData.getFriendshipValue(otherUniqueID);
                        Logger.Log(unitData.getName() + "'s Friendship value for " + charNamesToFind + " was " + priorValue.ToString() + "...");
                        if (unitData.friendship.ContainsKey(otherUniqueID)) { unitData.friendship[otherUniqueID] = Util.operate(operationOrString, priorValue); }
                        else { unitData.friendship.Add( otherUniqueID, Util.operate( operationOrString, 0 ) ); }
                        Logger.Log("...and is now " + unitData.getFriendshipValue(otherUniqueID).ToString() + "!");
                    }
                    else if (charNamesToFind.Contains( "List:" ) )
                    {
                        string charListName = charNamesToFind.Replace( "List:", "" );
                        List<string> charsInList = ActionRunner.getList( charListName );
                        Logger.Log("list detected! setting " + unitData.getName() + "'s Friendship value for " + charsInList.Count.ToString() + " characters in " + charListName + "...");
                        for ( int i = 0; i < charsInList.Count; i++ )
                        {
                            Logger.Log("   charsInList " + i.ToString() + " = " + charsInList[i]);
                            otherUniqueID = getUniqueIDFromName( charsInList[i] );
                            if (otherUniqueID > -1)
                            {
                                Logger.Log(unitData.getName() + "'s Friendship value for " + charsInList[i] + " was " + unitData.getFriendshipValue(otherUniqueID).ToString() + "...");
                                if (unitData.friendship.ContainsKey(otherUniqueID)) { unitData.friendship[otherUniqueID] = Util.operate(operationOrString, unitData.getFriendshipValue(otherUniqueID)); }
                                else { unitData.friendship.Add( otherUniqueID, Util.operate( operationOrString, 0 ) ); }
                                Logger.Log("...and is now " + unitData.getFriendshipValue(otherUniqueID).ToString() + "!");
                            }
                        }
                    }
                }
                else if (stat.Contains( "Romance" ))
                {
                    string charNamesToFind = stat.Replace("Romance ", "");
                    int otherUniqueID = getUniqueIDFromName( charNamesToFind );
                    if (otherUniqueID > -1)
                    {
                        int priorValue = unitData.getRomanceValue(otherUniqueID);
                        Logger.Log(unitData.getName() + "'s Romance value for " + charNamesToFind + " was " + unitData.getRomanceValue(otherUniqueID).ToString() + "...");
                        if (unitData.romance.ContainsKey(otherUniqueID)) { unitData.romance[otherUniqueID] = Util.operate(operationOrString, priorValue); }
                        else { unitData.romance.Add( otherUniqueID, Util.operate( operationOrString, 0 ) ); }
                        Logger.Log("...and is now " + unitData.getRomanceValue(otherUniqueID).ToString() + "!");
                    }
                    else if (charNamesToFind.Contains( "List:" ) )
                    {
                        string charListName = charNamesToFind.Replace( "List:", "" );
                        List<string> charsInList = ActionRunner.getList( charListName );
                        Logger.Log("list detected! setting " + unitData.getName() + "'s Romance value for " + charsInList.Count.ToString() + " characters in " + charListName + "...");
                        for ( int i = 0; i < charsInList.Count; i++ )
                        {
                            Logger.Log("   charsInList " + i.ToString() + " = " + charsInList[i]);
                            otherUniqueID = getUniqueIDFromName( charsInList[i] );
                            if (otherUniqueID > -1)
                            {
                                Logger.Log(unitData.getName() + "'s Romance value for " + charsInList[i] + " was " + unitData.getRomanceValue(otherUniqueID).ToString() + "...");
                                if (unitData.romance.ContainsKey(otherUniqueID)) { unitData.romance[otherUniqueID] = Util.operate(operationOrString, unitData.getRomanceValue(otherUniqueID)); }
                                else { unitData.romance.Add( otherUniqueID, Util.operate( operationOrString, 0 ) ); }
                                Logger.Log("...and is now " + unitData.getRomanceValue(otherUniqueID).ToString() + "!");
                            }
                        }
                    }
                }
                else if (stat == "Morale")
                {
                    // Golems and units without a Morale stat are skipped. Otherwise the new morale
                    // is animated on a morale bar.
                    if (unitData.raceAndGender[0] != "Golem" && unitData.stats != null && unitData.stats.ContainsKey(stat))
                    {
                        Logger.Log("setting morale in CutSceneScript!");
                        int priorValue = unitData.stats[stat];
                        int newValue = unitData.setMorale(operationOrString);
                        createMoraleBar(10, priorValue, newValue, unitData.getName());
                    }
                }
                else 
                { 
                    if (unitData.stats != null) 
                        { if (unitData.stats.ContainsKey(stat))
                        {
                            // The value is applied to both the current and the base dictionary
                            // wherever the stat exists. Damage and Drain cannot go below 0 in
                            // either.
                            unitData.stats[stat] = Util.operate(operationOrString, unitData.stats[stat]);
                            if (stat == "Damage" || stat == "Drain") 
                            {
                                if (unitData.stats[stat] < 0) { unitData.stats[stat] = 0; }
                            }
                        } }
                    if (unitData.baseStats != null) 
                        { if (unitData.baseStats.ContainsKey(stat))
                        {
                            unitData.baseStats[stat] = Util.operate(operationOrString, unitData.baseStats[stat]);
                            if (stat == "Damage" || stat == "Drain") 
                            {
                                if (unitData.baseStats[stat] < 0) { unitData.baseStats[stat] = 0; }
                            }
                        } }
                }
            }
        }
    }

    public int getNewSalary(string charName, int percentageMultiplier, int lowMoraleFactor)
    {
        int salary = 0;
        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found")
        {
            salary = Util.calculateSalary( unitData.raceAndGender, unitData.charClass, unitData.baseStats, unitData.stats["PromotionLevels"], percentageMultiplier );
        }
        return salary;
    }

    /// <summary>
    /// Army and the three coordinate names read fields. A "BASE " prefix reads baseStats.
    /// Relationship prefixes read the value toward the named unit. Anything else reads stats, and a
    /// missing stat gives 0.
    /// </summary>
    public int getStat(string name, string stat)
    {
        int statValue = 0;
        LoadedCharacter unitData = getUnitDataFromName(name);
        if (stat == "Army") { statValue = unitData.unitArmy; }
        else if (stat == "Y Coord") { statValue = unitData.coords[0]; }
        else if (stat == "X Coord") { statValue = unitData.coords[1]; }
        else if (stat == "Elev") { statValue = unitData.coords[2]; }
        else if (stat.Contains( "BASE " ))
        {
            stat = stat.Replace("BASE ", "");
            if (unitData.baseStats != null) 
                { if (unitData.baseStats.ContainsKey(stat)) { statValue = unitData.baseStats[stat]; } }
        }
        else if (stat.Contains( "Familiarity " ))
        {
            string charToFind = stat.Replace("Familiarity ", "");
            int uniqueID = getUnitDataFromName(charToFind).uniqueID;
            if (uniqueID > -1) { statValue = unitData.getFamiliarityValue(uniqueID); }
        }
        else if (stat.Contains( "Friendship " ))
        {
            string charToFind = stat.Replace("Friendship ", "");
            int uniqueID = getUnitDataFromName(charToFind).uniqueID;
            if (uniqueID > -1) { statValue = unitData.getFriendshipValue(uniqueID); }
        }
        else if (stat.Contains( "Romance " ))
        {
            string charToFind = stat.Replace("Romance ", "");
            int uniqueID = getUnitDataFromName(charToFind).uniqueID;
            if (uniqueID > -1) { statValue = unitData.getRomanceValue(uniqueID); }
        }
        else
        {
            if (unitData.stats != null) 
                { if (unitData.stats.ContainsKey(stat)) { statValue = unitData.stats[stat]; } }
        }
        return statValue;
    }

    /// <summary>
    /// The string value comes from the unit's own getStringStat.
    /// </summary>
    public string getStringStat(string charName, string stat)
    {
        Logger.Log("running getStringStat in CutSceneScript(); charName = " + charName + ", stat = " + stat);
        LoadedCharacter unitData = getUnitDataFromName(charName);
        return unitData.getStringStat(stat);
    }

    public void addNPC(string charName, string npcFirstName, string npcLastName, string nickname, string relation, string species, string gender, bool alive, string location, string associatedFeeling)
    {
        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found")
        {
            List<string> npcName = new List<string>() { npcFirstName, npcLastName };
            unitData.addNPC(relation, npcName, nickname, species, gender, alive, location, associatedFeeling);
        }
    }

    /// <summary>
    /// Returns an empty string when the unit or the NPC is not found.
    /// </summary>
    public string getNPCAttribute(string charName, string npcName, string attribute)
    {
        string returnString = "";
        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found")
        {
            NPC theNPC = unitData.getNPC(npcName);
            if (theNPC != null)
            {
                returnString = theNPC.getAttribute(attribute);
            }
        }
        return returnString;
    }

    /// <summary>
    /// The attribute name is matched after being lowercased, so "First Name" and "first name" both
    /// work. Unknown attributes change nothing.
    /// </summary>
    public void setNPCAttribute(string charName, string npcName, string attribute, string newVal)
    {
        Logger.Log("running setNPCAttribute() in CutSceneScript; charName = " + charName + ", npcName = " + npcName + ", attribute = " + attribute + ", newVal = " + newVal);
        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found")
        {
            NPC theNPC = unitData.getNPC(npcName);
            if (theNPC != null)
            {
                if (Util.decapitalizeString(attribute) == "relation") { theNPC.relation = newVal; }
                else if (Util.decapitalizeString(attribute) == "first name") { theNPC.name[0] = newVal; }
                else if (Util.decapitalizeString(attribute) == "last name") { theNPC.name[1] = newVal; }
                else if (Util.decapitalizeString(attribute) == "nickname") { theNPC.nickname = newVal; }
                else if (Util.decapitalizeString(attribute) == "location") { theNPC.location = newVal; }
                else if (Util.decapitalizeString(attribute) == "species") { theNPC.species = newVal; }
                else if (Util.decapitalizeString(attribute) == "gender") { theNPC.gender = newVal; }
                else if (Util.decapitalizeString(attribute) == "alive") { theNPC.isAlive = Util.stringToBool(newVal); }
                else if (Util.decapitalizeString(attribute) == "associated feeling") { theNPC.assocFeeling = newVal; }
            }
            else { Logger.Log("ERROR: NPC " + npcName + " not found in character " + charName + "!"); }
        }
    }

    /// <summary>
    /// Strips "Run/", splits the rest on '|', and takes the part before the first comma as each
    /// script name. Returns true if any action of any named script contains EndConvImmediately,
    /// EndTurn, NewScene or NextScene. Example: "Run/Farewell,x|Other" checks Farewell and Other.
    /// </summary>
    public bool checkScriptsForEndConvImmediately( string scriptNamesStr )
    {
        bool issueEndConv = false;
        List<string> scriptNames = Util.splitString( scriptNamesStr.Replace("Run/", ""), '|' );
        for ( int n = scriptNames.Count - 1; n >= 0; n-- )
        {
            string scriptToFind = Util.pickFirstFromString( scriptNames[n], ',' );
            Logger.Log("   looking for script " + scriptToFind + " within all " + loadedScripts.Count.ToString() + " loadedScripts");
            foreach ( Script scriptData in loadedScripts )
            {
                if ( scriptData.scriptName == scriptToFind )
                {
                    for ( int a = scriptData.actions.Count - 1; a >= 0; a-- )
                    {
                        if ( scriptData.actions[a].Contains("EndConvImmediately") ||
                             scriptData.actions[a].Contains("EndTurn") || 
                             scriptData.actions[a].Contains("NewScene") ||
                             scriptData.actions[a].Contains("NextScene") )
                        {
                            issueEndConv = true;
                            break;
                        }
                    }
                }
            }
        }
        return issueEndConv;
    }

    /// <summary>
    /// The achievement is recorded in Util even when the platform manager is missing or reports
    /// failure.
    /// </summary>
    public void setAchievement(string achievementName)
    {
        Logger.Log("running setAchievement() in CutSceneScript; achievementName = " + achievementName);
        bool success = false;
        if (SteamManager.manager != null) { success = SteamManager.manager.setAchievement(achievementName); }
        Util.setAchievement(achievementName, true);
        Logger.Log("   success = " + success.ToString());
    }

    /// <summary>
    /// Overwrites the scene name and turn counters in the info, then queues the named scripts from
    /// last to first with interruptQueue. Names that are empty or not found are skipped. Execution
    /// starts once, only if at least one script was queued.
    /// </summary>
    public bool runScripts(List<string> scriptNames, DialogueInfo newScriptInfo)
    {
        Logger.Log("running runScripts() in CutSceneScript; scriptNames.Count = " + scriptNames.Count.ToString());
        bool success = false;
        newScriptInfo.sceneName = "CutSceneScript";
        newScriptInfo.moveTurn = 0;
        newScriptInfo.absoluteTurn = 0;
        newScriptInfo.roundsPassed = 0;
        for (int n = scriptNames.Count - 1; n >= 0; n--)
        {
            if (scriptNames[n].Length > 0)
            {
                bool foundScript = false;
                Logger.Log("   looking for script " + scriptNames[n] + " within all " + loadedScripts.Count.ToString() + " loadedScripts");
                foreach (Script scriptData in loadedScripts)
                {
                    if (scriptData.scriptName == scriptNames[n])
                    {
                        Logger.Log("    match found!!! queueing up " + scriptNames[n] + "'s " + scriptData.actions.Count.ToString() + " script actions in ActionRunner" );
                        ActionRunner.interruptQueue( scriptData.actions, newScriptInfo );
                        foundScript = true;
                        success = true;
                        break;
                    }
                }
                if ( !foundScript ) { Logger.Log("ERROR: could not find script " + scriptNames[n] + " to run!"); }
            }
        }
        if (success)
        {
            ActionRunner.resetExecutionTimer();
            ActionRunner.executeAll( loadedCharacters );
        }
        return success;
    }

    /// <summary>
    /// Only the unit's stored coordinates change, and only when char2Name is empty. The match is
    /// the last character with that name.
    /// </summary>
    public bool moveUnit(string charName, int destY, int destX, string char2Name)
    {
        bool successfulMove = false;

        for (int i = loadedCharacters.Count - 1; i >= 0; i--)
        {
            if (loadedCharacters[i].category == "character" && loadedCharacters[i].getName() != "None" && loadedCharacters[i].getName() == charName && char2Name == "")
            {
                loadedCharacters[i].coords[0] = destY;
                loadedCharacters[i].coords[1] = destX;
                break;
            }
        }

        return successfulMove;
    }

    public bool moveUnitBy(string charName, int byY, int byX)
    {
        bool successfulMove = false;

        for (int i = loadedCharacters.Count - 1; i >= 0; i--)
        {
            if (loadedCharacters[i].category == "character" && loadedCharacters[i].getName() != "None" && loadedCharacters[i].getName() == charName)
            {
                loadedCharacters[i].coords[0] += byY;
                loadedCharacters[i].coords[1] += byX;
                break;
            }
        }

        return successfulMove;
    }

    /// <summary>
    /// The saved quality settings are applied to the camera's render pipeline data, the
    /// post-processing object and the global texture limit.
    /// </summary>
    public void setVisualQuality()
    {
        VisualQualitySettings qualitySettings = Util.getVisualQualitySettings();
        var cameraData = mainCamera.gameObject.GetComponent<UniversalAdditionalCameraData>();
        cameraData.renderPostProcessing = qualitySettings.postProcessingOn;
        postProcessor.SetActive( qualitySettings.postProcessingOn );
        cameraData.antialiasing = qualitySettings.antiAliasingMode;
        QualitySettings.masterTextureLimit = qualitySettings.masterTextureLimit;
    }

    public void moveCamera(int destY, int destX, string charName, float atSpeed, float plusY)
    {
        Logger.Log("running moveCamera() in CutSceneScript; does nothing!");
    }

    public void setCameraZoom(int toZoomOutLevel)
    {
        Logger.Log("running setCameraZoom()in CutSceneScript; does nothing!");
    }

    /// <summary>
    /// The open camp screen is told so it can reload its units for the new roster.
    /// </summary>
    public void switchRoster(int rosterNum)
    {
        Logger.Log("running switchRoster() in CutSceneScript; rosterNum = " + rosterNum.ToString());
        Util.setCurrRoster( rosterNum );
        if (inCamp) { campActivitiesScript.switchRoster(); }
    }

    /// <summary>
    /// Works like makeRosterChanges for a single unit. When no loaded unit matches, one is created
    /// from the template named by loadID, added to the roster, and then to loadedCharacters.
    /// </summary>
    public void addToRoster( string loadID, int toRoster )
    {
        int uniqueID = getUniqueIDFromLoadID( loadID );
        LoadedCharacter generatedUnit = null;
        if (uniqueID == -1)
        {
            Logger.Log("   no unit with loadID " + loadID + " found in loadedCharacters; generating from template!");
            generatedUnit = Util.createBlankUnit(loadID, 0);
            if (generatedUnit != null)
            {
                uniqueID = generatedUnit.uniqueID;
                Logger.Log("   created unit " + uniqueID.ToString() + " in CutSceneScript");
            }
        }
        if (uniqueID > -1)
        {
            Util.addToRoster( toRoster, uniqueID );
            if (generatedUnit != null)
            {
                Logger.Log("   nabbed unit " + generatedUnit.uniqueID.ToString() + ", " + generatedUnit.getName() + ", and placing in loadedCharacters");
                loadedCharacters.Add(generatedUnit);
            }
        }
    }

    public void addToRosterByName( string charName, int toRoster )
    {
        Logger.Log("running addToRosterByName() in CutSceneScript; charName = " + charName + ", toRoster = " + toRoster.ToString() );
        int uniqueID = getUniqueIDFromName( charName );
        if (uniqueID > -1) { Util.addToRoster( toRoster, uniqueID ); }
    }

    /// <summary>
    /// getUnitDataFromName already adds any unit it creates to loadedCharacters, so the check below
    /// mostly guards against adding the same unit twice.
    /// </summary>
    public void markCharForSaving( string charName )
    {
        Logger.Log("running markCharForSaving() in CutSceneScript; charName = " + charName);
        LoadedCharacter unitData = getUnitDataFromName(charName);
        // The found unit is added to loadedCharacters only if it is not already in the list.
        if (unitData.category != "Not Found" && !loadedCharacters.Contains( unitData )) { loadedCharacters.Add( unitData ); }
    }

    public void removeFromRoster( string loadID, int fromRoster )
    {
        int uniqueID = getUniqueIDFromLoadID( loadID );
        if (uniqueID > -1)
        {
            Util.removeFromRoster( fromRoster, uniqueID );
        }
    }

    public void removeFromRosterByName( string charName, int fromRoster )
    {
        Logger.Log("running removeFromRosterByName() in CutSceneScript; charName = " + charName + ", fromRoster = " + fromRoster.ToString() );
        int uniqueID = getUniqueIDFromName( charName );
        if (uniqueID > -1) { Util.removeFromRoster( fromRoster, uniqueID ); }
    }

    public void transferBetweenRosters( string loadID, int fromRoster, int toRoster )
    {
        Logger.Log("running transferBetweenRosters() in CutSceneScript; loadID = " + loadID + ", fromRoster = " + fromRoster.ToString() + ", toRoster = " + toRoster.ToString() );
        LoadedCharacter unitData = getUnitDataFromLoadID( loadID );
        if (unitData.category != "Not Found" )
        {
            Util.removeFromRoster( fromRoster, unitData.uniqueID );
            Util.addToRoster( toRoster, unitData.uniqueID );
        }
    }

    /// <summary>
    /// Moves every item from one roster's reserve to another's and leaves the source empty. When
    /// the destination is the current roster, the working list and an open shop switch to the
    /// merged list.
    /// </summary>
    public void transferReserveSupplies( int fromRoster, int toRoster )
    {
        Logger.Log("running transferReserveSupplies() in CutSceneScript; fromRoster = " + fromRoster.ToString() + ", toRoster = " + toRoster.ToString() );
        if (commonInventories.ContainsKey(fromRoster))
        {
            List<Item> sourceInv = commonInventories[fromRoster];
            for (int i = 0; i < sourceInv.Count; i++)
            {
                if (commonInventories.ContainsKey(toRoster))
                {
                    Logger.Log("   adding " + sourceInv[i].itemName + " to reserve inventory for roster " + toRoster.ToString());
                    commonInventories[toRoster].Add(sourceInv[i]);
                }
                else
                {
                    Logger.Log("   couldn't find reserve inventory for roster " + toRoster.ToString() + "; creating with " + sourceInv[i].itemName + " inside");
                    commonInventories.Add( toRoster, new List<Item>(){ sourceInv[i] } );
                }
            }
            commonInventories[fromRoster] = new List<Item>();
            if ( toRoster == Util.currRoster )
            {
                commonInventory = commonInventories[toRoster];
                if (shopping) { shopScript.updateCommonInventory( commonInventory ); }
            }
        }
    }

    public void setDefaultBG(string newDefaultBG)
    {
        defaultBG = newDefaultBG;
    }

    /// <summary>
    /// Loads the default background with the transition animation.
    /// </summary>
    public void resetBackground()
    {
        newBackground(defaultBG, false);
    }

    /// <summary>
    /// A name that does not load gives a black screen, hides the text panel and clears
    /// backgroundName.
    /// </summary>
    public void newBackground(string newBackgroundName, bool skipTransitionAnim)
    {
        Logger.Log("running newBackground() in CutSceneScript; newBackgroundName = " + newBackgroundName);
        Sprite background = getBackgroundSprite( newBackgroundName );
        if (background != null)
        {
            backgroundScript.newBackground(background, whiteBase, !skipTransitionAnim);
            backgroundName = newBackgroundName;
            textDarkener.color = Util.whiteBase;
        }
        else
        {
            backgroundScript.newBackground(null, blackedOut, true);
            backgroundName = "";
            textDarkener.color = Util.alphaZero;
        }
    }

    /// <summary>
    /// "Custom" uses the given red, green and blue values. Any other name takes its first three
    /// values from Util.getTintFromPresetName.
    /// </summary>
    public void tintBackground(string lightingPreset, float rVal, float gVal, float bVal)
    {
        Logger.Log("running tintBackground() in CutSceneScript; lightingPreset = " + lightingPreset);
        Color newLighting = Util.whiteBase;
        if (lightingPreset == "Custom")
        {
            newLighting.r = rVal;
            newLighting.g = gVal;
            newLighting.b = bVal;
        }
        else
        {
            List<float> rgbaValues = Util.getTintFromPresetName(lightingPreset);
            newLighting.r = rgbaValues[0];
            newLighting.g = rgbaValues[1];
            newLighting.b = rgbaValues[2];
        }
        backgroundScript.tintBackground( newLighting );
    }

    /// <summary>
    /// A "Custom/" prefix loads a PNG from the campaign's custom Backgrounds folder, with
    /// backslashes turned into '/'. Other names come from Resources/Backgrounds. A missing file or
    /// resource returns null.
    /// </summary>
    public Sprite getBackgroundSprite( string bgName )
    {
        Logger.Log("running getBackgroundSprite() in CutSceneScript; bgName = " + bgName);
        Sprite background = null;

        if ( bgName.Contains( "Custom/" ) )
        {
            string customBGName = bgName.Replace( "Custom/", "" );
            string filePath = Util.getCustomContentPath( "Custom Campaigns/" + Util.currCampaign ) + "/Backgrounds/" + customBGName + ".png";
            filePath = filePath.Replace("\\", "/");
            Logger.Log("   searching for custom background graphic at " + filePath);
            if (System.IO.File.Exists(filePath))
            {
                Sprite lastBG = backgroundScript.background.sprite;
                Texture2D backgroundTexture = new Texture2D(5400, 2813);
                byte[] fileData = System.IO.File.ReadAllBytes(filePath);
                // LoadImage resizes the texture to the image's own size, and the sprite rectangle
                // uses that size. The pivot is copied from the background currently shown.
                backgroundTexture.LoadImage(fileData);
                background = Sprite.Create(backgroundTexture, new Rect(0, 0, backgroundTexture.width, backgroundTexture.height), lastBG.pivot);
            }
            else { Logger.Log("ERROR: file not found!"); }
        }
        else { background = Resources.Load<Sprite>("Backgrounds/" + bgName); }
        return background;
    }

    /// <summary>
    /// Replaces the current frame's raw text and shows it again. goToFrame stores currFrame - 1,
    /// and updateNarration steps back to the same frame.
    /// </summary>
    public void newNarration(string narrationStr)
    {
        Logger.Log("running newNarration() in CutSceneScript; narrationStr = " + narrationStr);
        loadedNarration[currFrame] = narrationStr;
        goToFrame(currFrame);
    }

    public void shakeScreen(float forDuration, float atMagnitude)
    {
        mainCamera.GetComponent<Screenshake>().initiateShake(forDuration, atMagnitude);
    }

    public void spawnPopUpByName(string text, string charName, string color, int forcedDelay)
    {
        Logger.Log("running spawnPopUpByName() in CutSceneScript; charName = " + charName);
        if (dialogueMenuScript != null)
        {
            dialogueMenuScript.spawnPopUp(charName, text, color);
        }
    }

    public void spawnPopUpAtCoords(string text, int atY, int atX, string color, int forcedDelay)
    {
        Logger.Log("running spawnPopUpAtCoords() in CutSceneScript; does nothing!");
    }

    public void itemDrop(int minDistFromSpawns, List<intRng> itemCommonalities, List<string> specificItems)
    {
        Logger.Log("running itemDrop() in CutSceneScript; does nothing!");
    }

    public int getDistanceBetweenCharacters(string char1, string char2)
    {
        Logger.Log("running getDistanceBetweenCharacters() in CutSceneScript; does nothing!");
        return 0;
    }

    public int getDistanceToSpace( string charName, int yDest, int xDest )
    {
        Logger.Log("running getDistanceToSpace() in CutSceneScript; does nothing!");
        return 0;
    }

    public void spawnUnit( int atY, int atX, int forPlayer, string facing, string loadID, string forceInv, string tags, string triggers )
    {
        Logger.Log("running spawnUnit() in CutSceneScript; does nothing!");
    }

    /// <summary>
    /// Generic units come from generateGeneric. Others come from generateChar with the species
    /// allowed for the class, or with forceSpecies when it is given, and with the current first
    /// names. A generated unit is added to loadedCharacters, and to the given roster when
    /// addToRoster is 0 or more.
    /// </summary>
    public void generateUnit( int atY, int atX, int forPlayer, string facing, string charClass, int charLevel, string charName, string forceSpecies, string gender, string forceInv, bool generateInv, string generateInvMaterials, int generateInvQuality, string tags, string triggers, bool isGeneric, int baseCost, int costVariance, int addToRoster )
    {
        Logger.Log("running generateUnit() in CutSceneScript; generates unit and adds to savedCharacters");
        CharGen charGenerate = new CharGen();
        LoadedCharacter newCharacter;

        if (isGeneric)
        {
            newCharacter = charGenerate.generateGeneric(charName, gender, "", charClass, forceSpecies, forceInv, generateInv, generateInvMaterials, generateInvQuality, tags, triggers, charLevel, baseCost, costVariance);
        }
        else
        {
            List<string> potentialRaces = Util.getPotentialRacesFromClass(charClass);
            if (forceSpecies != null)
            {
                if (forceSpecies.Length > 0) { potentialRaces = new List<string>() { forceSpecies }; }
            }
            newCharacter = charGenerate.generateChar( potentialRaces, charLevel, charLevel, charClass, charName, gender, generateInv, generateInvMaterials, generateInvQuality, tags, triggers, baseCost, costVariance, forceInv, collectFirstNames() );
        }

        if (newCharacter != null) { loadedCharacters.Add(newCharacter); }
        if (addToRoster > -1 && newCharacter != null) { Util.addToRoster( addToRoster, newCharacter.uniqueID ); }
    }

    public void playAnim( string charName, string animName )
    {
        Logger.Log("running playAnim() in CutSceneScript; does nothing!");
    }

    public void createVFX(string ofType, string facing, int atCoordY, int atCoordX, float xOffset, float yOffset, float heightOffset, int towardY, int towardX)
    {
        Logger.Log("running createVFX() in CutSceneScript; does nothing!");
    }

    public ParticleFountainScript spawnParticlesAtCoords( string particleType, int atY, int atX )
    {
        Logger.Log("running spawnParticlesAtCoords() in CutSceneScript; does nothing!");
        return null;
    }

    public void selectUnitByName(string charName)
    {
        Logger.Log("running selectUnitByName() in CutSceneScript; does nothing!");
    }

    public void damageUnitAtCoords(int atY, int atX, int baseDamageAmount, string element, string affects, string direction, bool charactersOnly = false)
    {
        Logger.Log("running damageUnitAtCoords() in CutSceneScript; does nothing!");
    }

    public void damageUnit(string charName, int baseDamageAmount, string element, string affects, string direction)
    {
        Logger.Log("running damageUnit() in CutSceneScript; does nothing!");
    }

    /// <summary>
    /// First undoes the effects of every status of that type, then removes the statuses themselves.
    /// </summary>
    public void removeStatusByName(string name, string ofType)
    {
        Logger.Log("running removeStatusByName() in CutSceneScript; " + ofType + " on char " + name);
        LoadedCharacter unitData = getUnitDataFromName(name);
        if (unitData.category != "Not Found")
        {
            List<StatusEffect> statusesToRemove = unitData.getStatus( ofType, -1 );
            for ( int i = 0; i < statusesToRemove.Count; i++ )
            {
                unitData = Util.removeEffectsOfStatusEffect( statusesToRemove[i], unitData );
            }
            unitData.removeStatusesOfType( ofType );
        }
    }

    /// <summary>
    /// Applies to the last loaded character with that name. Each status parsed from ofType can have
    /// its length or power overridden by values of 0 or more.
    /// </summary>
    public void addStatusByName(string name, string ofType, string fromElement, int forceLength, int forcePower)
    {
        Logger.Log("running addStatusByName() in CutSceneScript; name = " + name + ", ofType = " + ofType);
        for (int i = loadedCharacters.Count - 1; i >= 0; i--)
        {
            if (loadedCharacters[i].category == "character" && loadedCharacters[i].getName() == name && loadedCharacters[i].getName() != "None")
            {
                List<StatusEffect> statusesToApply = Util.convertStringToStatusEffects(ofType);
                if (statusesToApply.Count <= 0) { break; }
                for ( int s = 0; s < statusesToApply.Count; s++ )
                {
                    if ( forceLength > -1 ) { statusesToApply[s].length = forceLength; }
                    if ( forcePower > -1 ) { statusesToApply[s].power = forcePower; }

                    loadedCharacters[i] = Util.applyStatus(loadedCharacters[i], statusesToApply[s].name, statusesToApply[s].length, statusesToApply[s].power, -1, -1, true);
                }
                break;
            }
        }
    }

    public void addStatusAtCoords(int atY, int atX, string ofType, string fromElement, int forceLength, int forcePower)
    {
        Logger.Log("running addStatusAtCoords() in CutSceneScript; does nothing!");
    }

    /// <summary>
    /// Builds the mood from the library and sets its duration, power, memory and the character it
    /// concerns. Only when the unit accepts the mood are the statuses it imposes applied, each with
    /// length 10000.
    /// </summary>
    private void setMood( LoadedCharacter unitData, string moodName, int forDays, int moodPower, int tiedToMemory, string concerningChar )
    {
        int uniqueID = getUniqueIDFromName( concerningChar );
        Mood newMood = Util.getMoodData( moodName, unitData );
        newMood.duration = forDays;
        newMood.power = moodPower;
        newMood.tiedToMemory = tiedToMemory;
        newMood.tiedToChar = uniqueID;
        if (unitData.setMood( newMood ))
        {
            if (newMood.imposesStatusFX.Count > 0)
            {
                for (int i = newMood.imposesStatusFX.Count - 1; i >= 0; i--)
                {
                    StatusEffect newStatFx = Util.getStatusEffect( newMood.imposesStatusFX[i] );
                    unitData = Util.applyStatus( unitData, newStatFx.name, 10000, newStatFx.power, -1, unitData.unitArmy, true );
                    Logger.Log("      associated status effect: " + newStatFx.name + ", power of " + newStatFx.power.ToString() + ", length of 10,000");
                }
            }
        }
    }

    public void addMood(string charName, string moodName, int forDays, int moodPower, string concerningChar)
    {
        Logger.Log("running addMood() in CutSceneScript; " + moodName + " on char " + charName + ", concerningChar " + concerningChar);
        LoadedCharacter unitData = getUnitDataFromName(charName);
        setMood( unitData, moodName, forDays, moodPower, -1, concerningChar );
    }

    /// <summary>
    /// "-ANY-" or an empty name removes every mood. Each removed mood first takes away the statuses
    /// it imposed.
    /// </summary>
    public void removeMood(string charName, string moodName)
    {
        Logger.Log("running addMood() in CutSceneScript; " + moodName + " on char " + charName);
        LoadedCharacter unitData = getUnitDataFromName(charName);
        for (int i = unitData.moods.Count - 1; i >= 0; i--)
        {
            bool removeThisMood = false;
            if (moodName == "-ANY-" || moodName == "") { removeThisMood = true; }
            else { if (unitData.moods[i].type == moodName) { removeThisMood = true; } }
            if (removeThisMood)
            {
                if (unitData.moods[i].imposesStatusFX.Count > 0)
                {
                    for (int j = 0; j < unitData.moods[i].imposesStatusFX.Count; j++)
                    {
                        unitData = Util.removeStatus(unitData, unitData.moods[i].imposesStatusFX[j], 10000);
                    }
                }
                unitData.moods.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Works like the Calendar condition: every loaded unit's moods lose byAmt days, and moods that
    /// expire take their statuses with them.
    /// </summary>
    public void decrementMoodsDuration( int byAmt )
    {
        for ( int i = 0; i < loadedCharacters.Count; i++ )
        {
            List<Mood> removedMoodsList = loadedCharacters[i].decrementMoodsDuration( byAmt );
            for ( int j = 0; j < removedMoodsList.Count; j++ )
            {
                if ( removedMoodsList[j].imposesStatusFX.Count > 0 )
                {
                    for ( int k = 0; k < removedMoodsList[j].imposesStatusFX.Count; k++ )
                    {
                        loadedCharacters[i] = Util.removeStatus( loadedCharacters[i], removedMoodsList[j].imposesStatusFX[k], 10000 );
                    }
                }
            }
        }
    }

    public bool addBioDetail( string charName, string detailType, string detailValue )
    {
        bool success = false;
        Logger.Log("running addBioDetail() in CutSceneScript; charName = " + charName + ", detailType = " + detailType + ", detailValue = " + detailValue);
        LoadedCharacter unitData = getUnitDataFromName( charName );
        if (unitData.category != "Not Found")
        {
            unitData.addBioDetail( detailType, detailValue );
            success = true;
        }
        return success;
    }

    public void addTag(string name, string tag)
    {
        Logger.Log("running addTag() in CutSceneScript; tag = " + tag + ", char name = " + name);
        LoadedCharacter unitData = getUnitDataFromName(name);
        if (unitData.category != "Not Found")
        {
            unitData.addTags( tag );
        }
        // Only the first comma-separated part of the tag is checked in the log line.
        List<string> tempTag = Util.splitString( tag, ',' );
        Logger.Log("   " + name + " now has " + tempTag[0] + " tag? " + unitData.hasTag( tempTag[0] ).ToString());
    }

    /// <summary>
    /// getUnitsForArmyOrRoster treats a negative number as every loaded character.
    /// </summary>
    public void addTagToArmy(int armyNum, string tag)
    {
        Logger.Log("running addTagToArmy() in CutSceneScript; tag = " + tag + ", armyNum = " + armyNum.ToString());
        List<LoadedCharacter> unitsForArmy = getUnitsForArmyOrRoster( armyNum );
        for (int i = 0; i < unitsForArmy.Count; i++)
        {
            if (unitsForArmy[i].category != "Not Found")
            {
                unitsForArmy[i].addTags(tag);
            }
        }
    }

    public void removeTag(string name, string tag)
    {
        Logger.Log("running removeTag() in CutSceneScript; tag = " + tag + ", char name = " + name);
        LoadedCharacter unitData = getUnitDataFromName(name);
        if (unitData.category != "Not Found")
        {
            unitData.removeTags(tag);
        }
    }

    public void removeTagFromArmy(int armyNum, string tag)
    {
        Logger.Log("running removeTagFromArmy() in CutSceneScript; tag = " + tag + ", armyNum = " + armyNum.ToString());
        List<LoadedCharacter> unitsForArmy = getUnitsFromRoster( armyNum, loadedCharacters );
        for (int i = 0; i < unitsForArmy.Count; i++)
        {
            unitsForArmy[i].removeTags(tag);
        }
    }

    public void aggroGroup(int armyNum)
    {
        Logger.Log("running aggroGroup() in CutSceneScript; does nothing!");
    }

    /// <summary>
    /// A forceDaysPassed of 0 or more sets how long ago the new memory happened.
    /// </summary>
    public void addMemory(string name, string type, string assocFeeling, string where, string whom, int forceDaysPassed)
    {
        Logger.Log("running addMemory() in CutSceneScript; type = " + type + ", char name = " + name);
        LoadedCharacter unitData = getUnitDataFromName(name);
        if (unitData.category != "Not Found")
        {
            int memID = unitData.addMemory( type, where, whom, -1, assocFeeling );
            if (forceDaysPassed > -1) { unitData.memories[memID].daysPassed = forceDaysPassed; }
        }
    }

    /// <summary>
    /// "granted" and "natural" pick the skill list. Any other value changes nothing.
    /// </summary>
    public void learnSkill(string charName, string skillName, string naturalOrGranted)
    {
        Logger.Log("running learnSkill() in CutSceneScript; " + charName + " will learn " + skillName);
        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found")
        {
            if ( naturalOrGranted == "granted" ) { unitData.grantSkills(skillName); }
            else if ( naturalOrGranted == "natural" ) { unitData.learnSkills(skillName); }
        }
    }

    /// <summary>
    /// Asks the first unit what it can teach the second. If the answer is a skill, both units get a
    /// positive memory, and the learner gains either a stat boost or the skill. The change can then
    /// be queued and shown on the level-up screen.
    /// </summary>
    public void teach( string char1Name, string char2Name, bool showOnLevelUpScreen )
    {
        Logger.Log("running teach() in CutSceneScript; char1Name = " + char1Name + ", char2Name = " + char2Name);
        LoadedCharacter char1Data = getUnitDataFromName(char1Name);
        if (char1Data.category != "Not Found")
        {
            LoadedCharacter char2Data = getUnitDataFromName(char2Name);
            if (char2Data.category != "Not Found")
            {
                string learnedSkill = char1Data.teachSkill( char2Data );
                if (learnedSkill != null)
                {
                    Logger.Log("   " + char1Name + " can teach " + char2Name + " " + learnedSkill);
                    List<string> changesToDisplayOnLevelUp = new List<string>();
                    char1Data.addMemory( "taught " + learnedSkill, Util.currScene, char2Data.getName(), char2Data.uniqueID, "positive" );
                    char2Data.addMemory( "learned " + learnedSkill, Util.currScene, char1Data.getName(), char1Data.uniqueID, "positive" );
                    // A "X Proficiency" result raises stat X by Util.getStatIncreaseAmount instead
                    // of adding a skill.
                    if ( learnedSkill.Contains(" Proficiency") )
                    {
                        learnedSkill = learnedSkill.Replace(" Proficiency", "");
                        int proficiencyAmt = Util.getStatIncreaseAmount( learnedSkill );
                        char2Data.stats[learnedSkill] += proficiencyAmt;
                        // Each level-up change entry is three strings: the kind, the name, and the
                        // message shown.
                        changesToDisplayOnLevelUp.Add( "proficiency" );
                        changesToDisplayOnLevelUp.Add( learnedSkill );
                        changesToDisplayOnLevelUp.Add( "Gained " + proficiencyAmt.ToString() + " bonus proficiency in " + learnedSkill + "!" );
                    }
                    else { char2Data.skills.Add( learnedSkill ); changesToDisplayOnLevelUp.Add( "skill" ); changesToDisplayOnLevelUp.Add( learnedSkill ); changesToDisplayOnLevelUp.Add( "Learned new skill: " + learnedSkill + "!" ); }
                    if ( showOnLevelUpScreen )
                    {
                        LevelUpInfo newLevelUp = new LevelUpInfo(); newLevelUp.unitData = char2Data; newLevelUp.changesMade = new List<List<string>>() { changesToDisplayOnLevelUp };
                        levelUpsQueued.Add(newLevelUp);
                        displayLevelUp();
                    }
                }
            }
        }
    }

    public void clearSkills(string charName)
    {
        Logger.Log("running clearSkills() in CutSceneScript; " + charName + " will lose all natural skills!");
        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found")
        {
            unitData.skills = new List<string>();
        }
    }

    public void removeSkill(string charName, string skillName)
    {
        Logger.Log("running removeSkill() in CutSceneScript; " + charName + " will lose " + skillName);
        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found")
        {
            // Every copy of the skill is removed.
            for (int i = unitData.skills.Count - 1; i >= 0; i--)
            {
                if (unitData.skills[i] == skillName)
                {
                    unitData.skills.RemoveAt(i);
                }
            }
        }
    }

    public void learnCampActivity(string charName, string activityName)
    {
        Logger.Log("running learnCampActivity() in CutSceneScript; " + charName + " will learn " + activityName + " activityName");
        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found")
        {
            unitData.learnCampActivities(activityName);
        }
    }

    public void learnMastery(string charName, string masteryName)
    {
        Logger.Log("running learnMastery() in CutSceneScript; " + charName + " will learn " + masteryName + " mastery");
        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found")
        {
            unitData.learnMasteries(masteryName);
        }
    }

    public void removeMastery(string charName, string masteryName)
    {
        Logger.Log("running removeMastery() in CutSceneScript; " + charName + " will lose " + masteryName + " mastery");
        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found")
        {
            for (int i = unitData.masteries.Count - 1; i >= 0; i--)
            {
                if (unitData.masteries[i] == masteryName)
                {
                    unitData.masteries.RemoveAt(i);
                }
            }

            // Equipment is checked again after the mastery is removed, since items may need it.
            unitData.checkEquipmentForReqs();
        }
    }

    public void removeSpawn(string loadID, string armyNum, string yCoord, string xCoord, string onTurn)
    {
        Logger.Log("running removeSpawn() in CutSceneScript; does nothing!");
    }

    public void removeArmyByName(string armyName, bool killUnits=false)
    {
        Logger.Log("running removeArmyByName() in CutSceneScript; does nothing! )");
    }

    public void removeUnit(string charName, bool killsChar)
    {
        Logger.Log("running removeUnit() in CutSceneScript; does nothing!");
    }

    public void removeUnitAt(int atY, int atX, bool killsUnit, string ofCategory)
    {
        Logger.Log("running removeUnitAt() in CutSceneScript; does nothing!");
    }


    public void removeTrigger(int atY, int atX, string ofType)
    {
        Logger.Log("running removeTrigger() in CutSceneScript; does nothing!");
    }

    public void removeTriggerObj(int atY, int atX, string triggeringScript)
    {
        Logger.Log("running removeTriggerObj() in CutSceneScript; does nothing!");
    }


    public void fadeTextOverlay()
    {
        Logger.Log("running fadeTextOverlay() in CutSceneScript; does nothing!");
    }

    public void showTextOverlay(string text, float killAfter)
    {
        Logger.Log("running showTextOverlay() in CutSceneScript; does nothing!");
    }

    /// <summary>
    /// Applies mid-scene the subset of starting conditions that make sense then. Calendar and
    /// Roster Number conditions are not handled here.
    /// </summary>
    public void addCondition(Condition newCondition)
    {
        Logger.Log("running addCondition() in CutSceneScript; newCondition.name = " + newCondition.name + "!");
        if (newCondition.name == "Fatigue") { adjustFatigue(newCondition.forArmy, newCondition.floatData[0]); }
        else if (newCondition.name == "Recover") { recover(newCondition.forArmy, newCondition.floatData[0], newCondition.floatData[1]); }
        else if (newCondition.name == "Weather") { adjustWeather(newCondition.stringData[0]); }
        else if (newCondition.name == "Item Use") { itemUseAllowed = newCondition.boolData; }
    }

    /// <summary>
    /// Only a Weather condition can be removed, which stops the particles.
    /// </summary>
    public void removeCondition(string conditionType)
    {
        Logger.Log("running removeCondition() in CutSceneScript; conditionType = " + conditionType);
        if (conditionType == "Weather") { adjustWeather(""); }
    }

    public void addObjective(string objectiveText, bool addToTop)
    {
        Logger.Log("running addObjective() in CutSceneScript; does nothing!");
    }

    public void addObjectiveReticle(int atY, int atX)
    {
        Logger.Log("running addObjectiveReticle() in CutSceneScript; does nothing!");
    }

    public void removeObjective(string objectiveText)
    {
        Logger.Log("running removeObjective() in CutSceneScript; does nothing!");
    }

    public void removeObjectiveReticle(int atY, int atX)
    {
        Logger.Log("running removeObjectiveReticle() in CutSceneScript; does nothing!");
    }

    /// <summary>
    /// True only for a unit that is loaded, unwounded (Wound Level below 1) and in the current
    /// roster.
    /// </summary>
    public bool isUnitPresent(string name)
    {
        Logger.Log("running isUnitPresent() in CutSceneScript; name = " + name);
        LoadedCharacter unit = new LoadedCharacter();
        bool foundUnit = false;

        unit = getUnitDataFromName(name);
        if (unit.category != "Not Found")
        {
            if ( unit.stats["Wound Level"] < 1 )
            {
                Logger.Log("   found " + name + " in loadedCharacters, and unwounded!");
                if ( Util.isIntInList( Util.getRoster(Util.currRoster), unit.uniqueID ) )
                {
                    Logger.Log("   " + name + " is in the current roster as well");
                    foundUnit = true;
                }
            }
        }
        return foundUnit;
    }

    public bool isSpaceBlocked(int atY, int atX)
    {
        Logger.Log("running isSpaceBlocked() in CutSceneScript; does nothing!");
        return false;
    }

    public List<List<int>> getAllCharCoords()
    {
        Logger.Log("running getAllCharCoords() in CutSceneScript; does nothing!");
        return new List<List<int>>();
    }

    public List<int> getUnitCoords(string name)
    {
        Logger.Log("running getUnitCoords() in CutSceneScript; does nothing!");
        return null;
    }

    /// <summary>
    /// A numeric name is treated as an army number and checks every loaded character in that army.
    /// Otherwise only the named unit is checked. mustBeEquipped also requires that the item is
    /// equipped.
    /// </summary>
    public bool doesUnitHaveItem(string charName, string itemName, bool mustBeEquipped)
    {
        Logger.Log("running doesUnitHaveItem() in CutSceneScript; charName = " + charName + "; itemName = " + itemName + "; mustBeEquipped = " + mustBeEquipped.ToString());
        bool foundItem = false;

        if ( !Util.isStringANumber(charName) )
        {
            LoadedCharacter unit = new LoadedCharacter();
            unit = getUnitDataFromName(charName);
            if (unit.category != "Not Found")
            {
                Logger.Log("   found " + charName + " in loadedCharacters");
                if (unit.hasItemOfName(itemName))
                {
                    if (!mustBeEquipped) { foundItem = true; }
                    else { if (unit.isNamedItemEquipped(itemName)) { foundItem = true; } }
                }
            }
        }
        else
        {
            int scanArmy; int.TryParse(charName, out scanArmy);
            for ( int i = 0; i < loadedCharacters.Count; i++ )
            {
                if ( loadedCharacters[i].unitArmy == scanArmy && loadedCharacters[i].hasItemOfName( itemName ) )
                {
                    if (!mustBeEquipped) { foundItem = true; break; }
                    else { if (loadedCharacters[i].isNamedItemEquipped(itemName)) { foundItem = true; break; } }
                }
            }
        }
        return foundItem;
    }

    public bool doesUnitHaveTag(string charName, string tagType, string tagParams )
    {
        Logger.Log("running doesUnitHaveTag() in CutSceneScript; charName = " + charName + "; tagType = " + tagType + "; tagParams = " + tagParams);
        bool foundItem = false;

        // The type and parameters are joined and parsed as a UnitTag so that its parameter fields
        // can be compared.
        UnitTag tag = new UnitTag(tagType + "," + tagParams);
        if ( !Util.isStringANumber(charName) )
        {
            LoadedCharacter unit = new LoadedCharacter();
            unit = getUnitDataFromName(charName);
            if (unit.category != "Not Found")
            {
                Logger.Log("   found " + charName + " in loadedCharacters");
                if ( unit.hasTag(tagType, tag.affectingSkillOrCharacter, tag.stringProperty, false) ) { foundItem = true; }
            }
        }
        else
        {
            int scanArmy; int.TryParse(charName, out scanArmy);
            for ( int i = 0; i < loadedCharacters.Count; i++ )
            {
                if ( loadedCharacters[i].unitArmy == scanArmy && loadedCharacters[i].hasTag( tagType, tag.affectingSkillOrCharacter, tag.stringProperty, false) )
                {
                    foundItem = true; break;
                }
            }
        }
        return foundItem;
    }

    /// <summary>
    /// True if the unit has any of the comma-separated values for that detail type.
    /// </summary>
    public bool doesUnitHaveBioDetail(string charName, string detailType, string detailValuesStr)
    {
        Logger.Log("running doesUnitHaveBioDetail() in CutSceneScript; charName = " + charName + "; detailType = " + detailType + "; detailValues = " + detailValuesStr);
        bool foundDetail = false;
        LoadedCharacter unit = new LoadedCharacter();
        unit = getUnitDataFromName(charName);
        if (unit.category != "Not Found")
        {
            Logger.Log("   found " + charName);
            List<string> detailValuesList = Util.splitString( detailValuesStr, ',' );
            for (int i = 0; i < detailValuesList.Count; i++)
            {
                if ( unit.hasBioDetail(detailType, detailValuesList[i]) )
                {
                    foundDetail = true;
                    break;
                }
            }
        }
        return foundDetail;
    }

    public bool doesCharHaveClearPath(string charName, int toY, int toX)
    {
        Logger.Log("running doesCharHaveClearPath() in CutSceneScript; does nothing!");
        return false;
    }

    public bool doesUnitHaveAttribute(string charName, string attributeType, string attributeValue)
    {
        Logger.Log("running doesUnitHaveAttribute() in CutSceneScript; charName = " + charName + "; attributeType = " + attributeType + "; attributeValue = " + attributeValue);
        bool foundAttribute = false;
        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found")
        {
            // "-ANY-" becomes an empty type before the unit's hasAttribute check.
            if (attributeType == "-ANY-") { attributeType = ""; }
            if ( unitData.hasAttribute(attributeType, attributeValue) ) 
            {
                Logger.Log("   A MATCH! " + charName + " has " + attributeType + " of " + attributeValue);
                foundAttribute = true;
            }
            else { Logger.Log("   nope; not a match."); }
        }
        else { Logger.Log("   could not find character " + charName); }
        return foundAttribute;
    }

    /// <summary>
    /// Main lookup by name; it never returns null. "ID[n]" matches scriptID n. Otherwise a
    /// "character" with that name is searched from the end of the list, then a numeric name is
    /// tried as a uniqueID, and last a blank unit built from the name as a template is created and
    /// added to loadedCharacters. Failures come back with category "Not Found", which is what
    /// callers test.
    /// </summary>
    private LoadedCharacter getUnitDataFromName(string charName)
    {
        Logger.Log("running getUnitDataFromName(); charName = " + charName);
        LoadedCharacter unit = new LoadedCharacter();
        unit.category = "Not Found";
        if (charName.Contains("ID["))
        {
            string trimmedName = charName.Replace("ID[", "");
            trimmedName = trimmedName.Replace("]", "");
            int scriptIDToCheck = -1;
            int.TryParse(trimmedName, out scriptIDToCheck);
            if (scriptIDToCheck > -1)
            {
                Logger.Log("   searching for unit with scriptID " + scriptIDToCheck.ToString());
                for (int i = loadedCharacters.Count - 1; i >= 0; i--)
                {
                    if (loadedCharacters[i].scriptID == scriptIDToCheck)
                    {
                        Logger.Log("   found match: " + loadedCharacters[i].getName() + " the " + loadedCharacters[i].charClass);
                        unit = loadedCharacters[i];
                        break;
                    }
                }
            }
            else { Logger.Log("ERROR: unable to parse idString " + trimmedName + " into int form"); }
        }
        else if (loadedCharacters != null)
        {
            for (int i = loadedCharacters.Count - 1; i >= 0; i--)
            {
                if (loadedCharacters[i].category == "character" && loadedCharacters[i].getName() == charName)
                {
                    unit = loadedCharacters[i];
                    break;
                }
            }
            if (unit.category == "Not Found")
            {
                if (Util.canParseStringToInt(charName)) { unit = getUnitDataFromUniqueID( Util.getIntFromString(charName) ); }
                if (unit.category == "Not Found") { unit = Util.createBlankUnit(charName, 0); if (unit != null) { loadedCharacters.Add(unit); } }
            }
        }
        if (unit == null) { unit = new LoadedCharacter(); unit.category = "Not Found"; }

        return unit;
    }

    /// <summary>
    /// Turns "ID[n]" into the matching unit's name. Other strings, and IDs that match no unit, come
    /// back unchanged.
    /// </summary>
    private string getNameFromScriptID( string scriptIDStr )
    {
        string returnStr = scriptIDStr;
        if (scriptIDStr.Contains("ID["))
        {
            Logger.Log("   charName is a script ID reference!");
            string trimmedName = scriptIDStr.Replace("ID[", "");
            trimmedName = trimmedName.Replace("]", "");
            int scriptIDToCheck = -1;
            int.TryParse(trimmedName, out scriptIDToCheck);
            if (scriptIDToCheck > -1)
            {
                Logger.Log("   searching for unit with scriptID " + scriptIDToCheck.ToString());
                for (int i = loadedCharacters.Count - 1; i >= 0; i--)
                {
                    if (loadedCharacters[i].scriptID == scriptIDToCheck)
                    {
                        Logger.Log("   found match in loadedCharacters: " + loadedCharacters[i].getName() + " the " + loadedCharacters[i].charClass);
                        returnStr = loadedCharacters[i].getName();
                        break;
                    }
                }
            }
            else { Logger.Log("ERROR: unable to parse idString " + trimmedName + " into int form"); }
        }
        return returnStr;
    }

    /// <summary>
    /// Searches load IDs first and then falls back to a name lookup. That lookup can create a
    /// template unit, so an ID may come back for a load ID no unit had before.
    /// </summary>
    private int getUniqueIDFromLoadID( string loadID )
    {
        int uniqueID = -1;
        for (int i = loadedCharacters.Count - 1; i >= 0; i--)
        {
            if (loadedCharacters[i].category == "character" && loadedCharacters[i].loadID == loadID)
            {
                uniqueID = loadedCharacters[i].uniqueID;
                break;
            }
        }
        if (uniqueID == -1) { uniqueID = getUniqueIDFromName( loadID ); }
        return uniqueID;
    }

    private int getUniqueIDFromName(string name)
    {
        LoadedCharacter unitData = getUnitDataFromName( name );
        return unitData.uniqueID;
    }

    /// <summary>
    /// Returns the first unit with that ID, or a new unit marked "Not Found".
    /// </summary>
    public LoadedCharacter getUnitDataFromUniqueID(int uniqueID)
    {
        LoadedCharacter returnUnit = new LoadedCharacter();
        returnUnit.category = "Not Found";
        for (int i = 0; i < loadedCharacters.Count; i++)
        {
            if (loadedCharacters[i].uniqueID == uniqueID)
            {
                returnUnit = loadedCharacters[i];
                break;
            }
        }
        return returnUnit;
    }

    /// <summary>
    /// Falls back to getUnitDataFromName when no character has that load ID, so it can also create
    /// a unit from a template.
    /// </summary>
    public LoadedCharacter getUnitDataFromLoadID(string loadID)
    {
        Logger.Log("running getUnitDataFromLoadID(); loadID = " + loadID);
        LoadedCharacter unit = new LoadedCharacter();
        unit.category = "Not Found";
        if (loadedCharacters != null)
        {
            for (int i = loadedCharacters.Count - 1; i >= 0; i--)
            {
                if (loadedCharacters[i].category == "character" && loadedCharacters[i].loadID == loadID)
                {
                    unit = loadedCharacters[i];
                    break;
                }
            }
        }
        else {  Logger.Log("ERROR: loadedCharacters are null!"); }
        if (unit.category == "Not Found")
        {
            unit = getUnitDataFromName( loadID );
        }
        return unit;
    }

    /// <summary>
    /// Names are returned in the order of the IDs. Wounded units are left out unless includeWounded
    /// is set. Unknown IDs are written to the log and skipped.
    /// </summary>
    public List<string> getNamesFromUniqueIDs(List<int> uniqueIDs, bool includeWounded)
    {
        Logger.Log("running getNamesFromUniqueIDs() in CutSceneScript; " + uniqueIDs.Count.ToString() + " IDs to check; includeWounded = " + includeWounded.ToString() );
        List<string> returnList = new List<string>();
        if (uniqueIDs != null)
        {
            for (int i = 0; i < uniqueIDs.Count; i++)
            {
                LoadedCharacter unitData = getUnitDataFromUniqueID(uniqueIDs[i]);
                if ( unitData.category != "Not Found" )
                {
                    Logger.Log("   found " + unitData.getName() + "! checking for wound level");
                    if (includeWounded || unitData.stats["Wound Level"] < 1)
                    {
                        returnList.Add( unitData.getName() );
                    }
                }
                else { Logger.Log("   ERROR: unit with uniqueID " + uniqueIDs[i].ToString() + " not found!"); }
            }
        }
        return returnList;
    }

    /// <summary>
    /// The parameter hides the field of the same name. Units come out in roster order, and a
    /// missing or empty roster gives an empty list.
    /// </summary>
    private List<LoadedCharacter> getUnitsFromRoster( int rosterNum, List<LoadedCharacter> loadedCharacters )
    {
        Logger.Log("running getUnitsFromRoster() in CutSceneScript; rosterNum = " + rosterNum.ToString() );
        List<LoadedCharacter> unitsToReturn = new List<LoadedCharacter>();
        List<int> uniqueIDsInRoster = Util.getRoster( rosterNum );
        if (uniqueIDsInRoster != null)
        {
            if (uniqueIDsInRoster.Count > 0)
            {
                foreach( int unitID in uniqueIDsInRoster )
                {
                    for ( int i = 0; i < loadedCharacters.Count; i++ )
                    {
                        if ( loadedCharacters[i].uniqueID == unitID )
                        {
                            unitsToReturn.Add( loadedCharacters[i] );
                        }
                    }
                }
            }
        }
        Logger.Log("   ...got " + unitsToReturn.Count.ToString() + " characters");
        return unitsToReturn;
    }

    /// <summary>
    /// A rosterOrArmy of -1 or less checks against every loaded character, which can include the
    /// unit itself.
    /// </summary>
    public List<string> getCompatibleUnits( int rosterOrArmy, string charName, bool ignoreGenes )
    {
        Logger.Log("running getCompatibleUnits() in CutSceneScript; rosterOrArmy = " + rosterOrArmy.ToString() + "; charName = " + charName + "; ignoreGenes = " + ignoreGenes.ToString() );
        List<string> returnList = new List<string>();
        LoadedCharacter unitDataToCheck = getUnitDataFromName( charName );
        if ( unitDataToCheck.category != "Not Found" )
        {
            List<LoadedCharacter> charactersToCheckAgainst = new List<LoadedCharacter>();
            if ( rosterOrArmy > -1 )
            {
                List<int> uniqueIDsInRoster = Util.getRoster( rosterOrArmy );
                if (uniqueIDsInRoster != null)
                {
                    if (uniqueIDsInRoster.Count > 0)
                    {
                        foreach( int unitID in uniqueIDsInRoster )
                        {
                            for ( int i = 0; i < loadedCharacters.Count; i++ )
                            {
                                if ( loadedCharacters[i].uniqueID == unitID )
                                {
                                    charactersToCheckAgainst.Add( loadedCharacters[i] );
                                }
                            }
                        }
                    }
                }
            }
            else { charactersToCheckAgainst = loadedCharacters; }

            for ( int i = 0; i < charactersToCheckAgainst.Count; i++ )
            {
                if ( Util.areRomanticallyCompatible( unitDataToCheck, charactersToCheckAgainst[i], ignoreGenes ) )
                {
                    returnList.Add( charactersToCheckAgainst[i].getName() );
                }
            }
        }
        return returnList;
    }

    /// <summary>
    /// Compares the unit's Familiarity, Friendship or Romance value toward each candidate. Any
    /// other paramType compares 0.
    /// </summary>
    public List<string> getSocialUnits( int rosterOrArmy, string charName, string paramType, string comparisonMethod, int compareToValue )
    {
        Logger.Log("running getSocialUnits() in CutSceneScript; rosterOrArmy = " + rosterOrArmy.ToString() + "; charName = " + charName + "; paramType = " + paramType + "; comparisonMethod = " + comparisonMethod + "; compareToValue = " + compareToValue.ToString() );
        List<string> returnList = new List<string>();
        LoadedCharacter unitDataToCheck = getUnitDataFromName( charName );
        if ( unitDataToCheck.category != "Not Found" )
        {
            List<LoadedCharacter> charactersToCheckAgainst = new List<LoadedCharacter>();
            if ( rosterOrArmy > -1 )
            {
                List<int> uniqueIDsInRoster = Util.getRoster( rosterOrArmy );
                if (uniqueIDsInRoster != null)
                {
                    if (uniqueIDsInRoster.Count > 0)
                    {
                        foreach( int unitID in uniqueIDsInRoster )
                        {
                            for ( int i = 0; i < loadedCharacters.Count; i++ )
                            {
                                if ( loadedCharacters[i].uniqueID == unitID )
                                {
                                    charactersToCheckAgainst.Add( loadedCharacters[i] );
                                }
                            }
                        }
                    }
                }
            }
            else { charactersToCheckAgainst = loadedCharacters; }

            for ( int i = 0; i < charactersToCheckAgainst.Count; i++ )
            {
                int val = 0;
                if ( paramType == "Familiarity" ) { val = unitDataToCheck.getFamiliarityValue( charactersToCheckAgainst[i].uniqueID ); }
                else if ( paramType == "Friendship" ) { val = unitDataToCheck.getFriendshipValue( charactersToCheckAgainst[i].uniqueID ); }
                else if ( paramType == "Romance" ) { val = unitDataToCheck.getRomanceValue( charactersToCheckAgainst[i].uniqueID ); }
                if ( Util.compareValues( val, comparisonMethod, compareToValue ) )
                {
                    returnList.Add( charactersToCheckAgainst[i].getName() );
                }
            }
        }
        return returnList;
    }

    /// <summary>
    /// Keeps the units that pass every condition. Stat conditions are "stat:method:value"; a string
    /// stat takes "S:false:V" to require S == V and "S:true:V" to require S != V. Attribute
    /// conditions come after and use "type:negate:value", with "Tag" and "Bio Detail" handled
    /// specially. Conditions with fewer than three parts are ignored.
    /// </summary>
    public List<string> getUnitsForList( int rosterOrArmy, List<string> statConditionals, List<string> attributeConditionals )
    {
        Logger.Log("running getUnitsForList() in CutSceneScript; rosterOrArmy = " + rosterOrArmy.ToString() + "; statConditionals.Count = " + statConditionals.Count.ToString() + "; attributeConditionals.Count = " + attributeConditionals.Count.ToString() );
        List<string> returnList = new List<string>();

        List<LoadedCharacter> charactersToCheckAgainst = new List<LoadedCharacter>();
        if ( rosterOrArmy > -1 )
        {
            List<int> uniqueIDsInRoster = Util.getRoster( rosterOrArmy );
            if (uniqueIDsInRoster != null)
            {
                if (uniqueIDsInRoster.Count > 0)
                {
                    foreach( int unitID in uniqueIDsInRoster )
                    {
                        if (loadedCharacters != null)
                        {
                            for ( int i = 0; i < loadedCharacters.Count; i++ )
                            {
                                if ( loadedCharacters[i].uniqueID == unitID )
                                {
                                    charactersToCheckAgainst.Add( loadedCharacters[i] );
                                }
                            }
                        }
                    }
                }
            }
        }
        else { charactersToCheckAgainst = loadedCharacters; }

        for (int i = 0; i < charactersToCheckAgainst.Count; i++)
        {
            bool meetsConditions = true;
            Logger.Log("   checking " + charactersToCheckAgainst[i].getName() );

            for ( int j = 0; j < statConditionals.Count; j++ )
            {
                List<string> splitConditional = Util.splitString( statConditionals[j], ':' );
                Logger.Log("      statConditionals " + j.ToString() + " = " + statConditionals[j] );
                if (Util.isStatAStringStat( splitConditional[0] ) && splitConditional.Count > 2)
                {
                    if ( !Util.stringToBool(splitConditional[1], false) )
                    {
                        if ( charactersToCheckAgainst[i].getStringStat( splitConditional[0] ) == splitConditional[2] ) { continue; }
                        else { meetsConditions = false; break; }
                    }
                    else
                    {
                        if ( charactersToCheckAgainst[i].getStringStat( splitConditional[0] ) != splitConditional[2] ) { continue; }
                        else { meetsConditions = false; break; }
                    }
                }
                else if (splitConditional.Count > 2)
                {
                    if (splitConditional[0].Contains("Familiarity "))
                    {
                        string charToFind = splitConditional[0].Replace("Familiarity ", "");
                        int uniqueIDtoFind = getUnitDataFromName( charToFind ).uniqueID;
                        int valueOfCharStat = 0;
                        if (uniqueIDtoFind > -1) { valueOfCharStat = charactersToCheckAgainst[i].getFamiliarityValue( uniqueIDtoFind ); }
                        else if ( charToFind == "-ANY-" ) { valueOfCharStat = charactersToCheckAgainst[i].getHighestFamiliarityValue(); }
                        int comparisonVal = 0;
                        // A value that is not a number leaves this condition unchecked.
                        if ( int.TryParse( splitConditional[2], out comparisonVal ) )
                        {
                            meetsConditions = Util.compareValues( valueOfCharStat, splitConditional[1], comparisonVal ); 
                            if (meetsConditions) { continue; }
                            else { break; }
                        }
                    }
                    else if (splitConditional[0].Contains("Friendship "))
                    {
                        string charToFind = splitConditional[0].Replace("Friendship ", "");
                        int uniqueIDtoFind = getUnitDataFromName( charToFind ).uniqueID;
                        int valueOfCharStat = 0;
                        if (uniqueIDtoFind > -1) { valueOfCharStat = charactersToCheckAgainst[i].getFriendshipValue( uniqueIDtoFind ); }
                        else if ( charToFind == "-ANY-" ) { valueOfCharStat = charactersToCheckAgainst[i].getHighestFriendshipValue(); }
                        int comparisonVal = 0;
                        if ( int.TryParse( splitConditional[2], out comparisonVal ) )
                        {
                            meetsConditions = Util.compareValues( valueOfCharStat, splitConditional[1], comparisonVal ); 
                            if (meetsConditions) { continue; }
                            else { break; }
                        }
                    }
                    else if (splitConditional[0].Contains("Romance "))
                    {
                        string charToFind = splitConditional[0].Replace("Romance ", "");
                        int uniqueIDtoFind = getUnitDataFromName( charToFind ).uniqueID;
                        int valueOfCharStat = 0;
                        if (uniqueIDtoFind > -1) { valueOfCharStat = charactersToCheckAgainst[i].getRomanceValue( uniqueIDtoFind ); }
                        else if ( charToFind == "-ANY-" ) { valueOfCharStat = charactersToCheckAgainst[i].getHighestRomanceValue(); }
                        int comparisonVal = 0;
                        if ( int.TryParse( splitConditional[2], out comparisonVal ) )
                        {
                            meetsConditions = Util.compareValues( valueOfCharStat, splitConditional[1], comparisonVal ); 
                            if (meetsConditions) { continue; }
                            else { break; }
                        }
                    }
                    else
                    {
                        int valueOfCharStat = 0;
                        bool foundStat = charactersToCheckAgainst[i].stats.TryGetValue( splitConditional[0], out valueOfCharStat );
                        int comparisonVal = 0;
                        bool parsed = int.TryParse( splitConditional[2], out comparisonVal );
                        // A stat the unit lacks, or a value that is not a number, leaves this
                        // condition unchecked.
                        if (foundStat && parsed)
                        {
                            meetsConditions = Util.compareValues( valueOfCharStat, splitConditional[1], comparisonVal ); 
                            if (!meetsConditions) { break; }
                        }
                    }
                }
            }

            if (meetsConditions)
            {
                for ( int j = 0; j < attributeConditionals.Count; j++ )
                {
                    List<string> splitConditional = Util.splitString( attributeConditionals[j], ':' );
                    if (splitConditional.Count > 2)
                    {
                        bool booleanToCheck = false;
                        booleanToCheck = Util.stringToBool(splitConditional[1], false);
                        if (splitConditional[0] == "Tag")
                        {
                            UnitTag tag = null;
                            // A fourth part is added to the tag as its parameters.
                            if (splitConditional.Count > 3) { tag = new UnitTag( splitConditional[2] + "," + splitConditional[3] ); }
                            else { tag = new UnitTag( splitConditional[2] ); }
                            if (tag != null)
                            {
                                if (!booleanToCheck)
                                {
                                    if ( charactersToCheckAgainst[i].hasTag( tag.type, tag.affectingSkillOrCharacter, tag.stringProperty, false ) ) { continue; }
                                    else { meetsConditions = false; break; }
                                }
                                else
                                {
                                    if ( !charactersToCheckAgainst[i].hasTag( tag.type, tag.affectingSkillOrCharacter, tag.stringProperty, false ) ) { continue; }
                                    else { meetsConditions = false; break; }
                                }
                            }
                        }
                        else if (splitConditional[0] == "Bio Detail")
                        {
                            string bioDetailValStr = "";
                            // A Bio Detail condition without a value is skipped.
                            if (splitConditional.Count > 3) { bioDetailValStr = splitConditional[3]; } else { continue; }
                            if (!booleanToCheck)
                            {
                                if ( charactersToCheckAgainst[i].hasBioDetail( splitConditional[2], bioDetailValStr ) ) { continue; }
                                else { meetsConditions = false; break; }
                            }
                            else
                            {
                                if ( !charactersToCheckAgainst[i].hasBioDetail( splitConditional[2], bioDetailValStr ) ) { continue; }
                                else { meetsConditions = false; break; }
                            }
                        }
                        else
                        {
                            bool hasAttribute = charactersToCheckAgainst[i].hasAttribute( splitConditional[0], splitConditional[2] );
                            if (!booleanToCheck)
                            {
                                if ( hasAttribute ) { continue; }
                                else { meetsConditions = false; break; }
                            }
                            else
                            {
                                if ( hasAttribute ) { meetsConditions = false; break; }
                            }
                        }
                    }
                }
            }

            if (meetsConditions)
            {
                returnList.Add( charactersToCheckAgainst[i].getName() );
                Logger.Log("   " + returnList[returnList.Count - 1] + " meets all conditions!");
            }
        }
        return returnList;
    }

    /// <summary>
    /// A rosterOrArmy of -1 or less returns the live loadedCharacters list itself, not a copy.
    /// </summary>
    public List<LoadedCharacter> getUnitsForArmyOrRoster(int rosterOrArmy)
    {
        List<LoadedCharacter> charactersToCheckAgainst = new List<LoadedCharacter>();
        if (rosterOrArmy > -1)
        {
            List<int> uniqueIDsInRoster = Util.getRoster(rosterOrArmy);
            if (uniqueIDsInRoster != null)
            {
                if (uniqueIDsInRoster.Count > 0)
                {
                    foreach (int unitID in uniqueIDsInRoster)
                    {
                        for (int i = 0; i < loadedCharacters.Count; i++)
                        {
                            if (loadedCharacters[i].uniqueID == unitID)
                            {
                                charactersToCheckAgainst.Add(loadedCharacters[i]);
                            }
                        }
                    }
                }
            }
        }
        else { charactersToCheckAgainst = loadedCharacters; }
        return charactersToCheckAgainst;
    }

    /// <summary>
    /// A new voice is set only when both the voice set and the pitch are valid. Otherwise the
    /// current babbler is reused.
    /// </summary>
    public void startBabble( string voiceSet, float voicePitch )
    {
        Logger.Log("running startBabble() in CutSceneScript! voiceSet = " + voiceSet + ", voicePitch = " + voicePitch.ToString() );
        if (babbleScript != null)
        {
            if (voiceSet.Length > 0 && voicePitch > 0)
            {
                babbleScript.setNewBabbler(voiceSet, voicePitch);
            }
            babbleScript.initiateBabble();
            dialogueMenuScript.initiatedBabbleThisBranch = true;
        }
    }

    /// <summary>
    /// Returns false when there is no babble script or the speaker is unknown.
    /// </summary>
    public bool startBabbleForChar( string speakerName )
    {
        bool addedBabble = false;
        if (babbleScript != null)
        {
            LoadedCharacter unitData = getUnitDataFromName(speakerName);
            if (unitData.category != "Not Found")
            {
                babbleScript.setNewBabbler(unitData.voiceSet, unitData.voicePitch);
                babbleScript.initiateBabble();
                addedBabble = true;
            }
        }
        return addedBabble;
    }

    public void clearBabbler()
    {
        if (babbleScript != null)
        {
            babbleScript.clearBabbler();
        }
    }

    public void stopBabble()
    {
        if (babbleScript != null)
        {
            babbleScript.stopBabble();
        }
    }

    /// <summary>
    /// This and the sound methods below do nothing while no SoundManager.player exists.
    /// </summary>
    public void playDialogue( string soundName )
    {
        if (SoundManager.player != null)
        {
            SoundManager.player.playDialogue( soundName );
        }
    }

    public void fadeDialogue( float specifyFadeRate=8f )
    {
        if (SoundManager.player != null)
        {
            SoundManager.player.fadeDialogue( 0, specifyFadeRate );
        }
    }

    public void playSound(string soundName)
    {
        if (SoundManager.player != null)
        {
            SoundManager.player.playSound(soundName);
        }
    }

    /// <summary>
    /// The track is remembered in resumeMusic only when a player exists to play it.
    /// </summary>
    public void playMusic(string trackName)
    {
        if (SoundManager.player != null)
        {
            SoundManager.player.playMusic( trackName );
            resumeMusic = trackName;
        }
    }

    public void crossFadeMusic(float fadeRate, string trackName)
    {
        if (SoundManager.player != null)
        {
            SoundManager.player.crossFadeMusic( fadeRate, trackName );
        }
    }

    public void setLevelMusic( string trackName )
    {

    }

    /// <summary>
    /// Writes every loaded character, the rosters and all reserve supplies to the last used slot,
    /// after generating a new seed. Before a Battle scene, an extra save tagged "BS" is written
    /// first. Its slot number is then stored in battleStartSlotNum, so the normal save carries that
    /// field.
    /// </summary>
    public void saveGame( string unityScene )
    {
        Logger.Log("running saveGame() in CutSceneScript; loadedCharacters = " + loadedCharacters?.ToString() + "; unityScene = " + unityScene);
        if (loadedCharacters != null)
        {
            foreach (LoadedCharacter unitData in loadedCharacters)
            {
                Logger.Log("saving " + unitData.getName() + ", ID " + unitData.uniqueID.ToString());
                charactersToSave.Add( Util.convertLoadedCharacterToSavedCharacter(unitData) );
                Logger.Log("   voiceSet = " + unitData.voiceSet + ", voicePitch = " + unitData.voicePitch.ToString());
            }
        }

        SavedGame newSavedGame = new SavedGame();
        newSavedGame.unityScene = unityScene;
        newSavedGame.addSavedCharacters( charactersToSave );
        newSavedGame.saveRosters( Util.rosters );
        newSavedGame.saveCommonInventories( commonInventories );

        Util.generateSeed();

        if (unityScene == "Battle")
        {
            SaveLoad.saveGame( newSavedGame, SaveLoad.lastUsedSaveSlot, false, "BS" );
            newSavedGame.battleStartSlotNum = SaveLoad.lastUsedSaveSlot;
        }

        SaveLoad.saveGame( newSavedGame, SaveLoad.lastUsedSaveSlot );
    }

    /// <summary>
    /// The working reserve list is a clone of the current roster's stored list, or empty when the
    /// roster has none. Every saved character is turned back into a LoadedCharacter.
    /// </summary>
    private void loadGameData( int fromSlot )
    {
        Logger.Log("running loadGameData() in CutSceneScript");
        SavedGame savedGame = SaveLoad.loadGame( fromSlot );
        
        commonInventories = savedGame.deserializeCommonInventories();
        Logger.Log("   loaded " + commonInventories.Count.ToString() + " common inventories");
        commonInventory = new List<Item>();
        if ( commonInventories.ContainsKey( Util.currRoster ) ) { commonInventory = Util.cloneListOfItems( commonInventories[Util.currRoster] ); }

        loadedCharacters = new List<LoadedCharacter>();
        for (int i = 0; i < savedGame.savedCharacters.Count; i++)
        {
            LoadedCharacter unitData = new LoadedCharacter();
            unitData.convert( savedGame.savedCharacters[i] );
            loadedCharacters.Add( unitData );
            Logger.Log("   loaded " + unitData.category + " " + unitData.getName() + " the " + unitData.charClass + "!");
        }
    }

    public void addArmy( string armyName, string colorName, bool aiControlled, List<string> allyNames, string aiProfile )
    {
        Logger.Log("running addArmy() in CutSceneScript; does nothing!");
    }

    public void changeArmyAI( string armyName, string aiProfileName )
    {
        Logger.Log("running changeArmyAI() in CutSceneScript; does nothing!");
    }

    /// <summary>
    /// Returns the live list, not a copy.
    /// </summary>
    public List<LoadedCharacter> passLoadedCharacters()
    {
        return loadedCharacters;
    }

    public List<Item> passCommonInventory()
    {
        return commonInventory;
    }

    private void buildClassesLibrary()
    {
        Logger.Log("running buildClassesLibrary() in CutSceneScript");
        xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "Classes") + "|XML/Classes");
        Util.convertDictionariesToCharClasses(xmlLoader.parsedDataDictionary);
    }

    private void buildSpeciesLibrary()
    {
        Logger.Log("running buildSpeciesLibrary() in CutSceneScript");
        xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "Species") + "|XML/Species");
        Util.convertDictionariesToSpecies(xmlLoader.parsedDataDictionary);
    }

    /// <summary>
    /// Portrait data, persistent dialogue, items and moods are each loaded only when their static
    /// store is still empty.
    /// </summary>
    private void buildPortraitDataLibrary()
    {
        if (Util.portraitData.Count == 0)
        {
            xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "PortraitData") + "|XML/PortraitData");
            Util.setPortraitData( xmlLoader.parsedPortraitElements );
        }
    }

    private void buildPalettesLibrary()
    {
        xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "Palettes") + "|XML/Palettes");
        PaletteHandler.createPortraitPalettes(xmlLoader.parsedDataDictionary);
        Logger.Log("loaded " + xmlLoader.parsedDataDictionary.Count.ToString() + " palettes");
    }

    private void buildPersistentDataLibrary()
    {
        // Persistent dialogue and scripts are passed to LoadLevel with null as the first argument.
        if ( LoadLevel.persistentDialogue == null || LoadLevel.persistentScripts == null )
        {
            Logger.Log("running buildPersistentDataLibrary() in CutSceneScript");
            xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "PersistentDialogue") + "|XML/PersistentDialogue");
            List<Dialogue> persistentDialogue = xmlLoader.parsedDialogue;
            List<Script> persistentScripts = xmlLoader.parsedScripts;
            LoadLevel.passData( null, persistentDialogue, persistentScripts );
        }
        else { Logger.Log("skipping buildPersistentDataLibrary() in CutSceneScript since neither persistentDialogue nor persistentScripts is null"); }
    }

    private void buildUnitLibrary()
    {
        Logger.Log("running buildUnitLibrary() in CutSceneScript");
        LoadXML xmlLoader = new LoadXML();
        Logger.Log("   ran GetComponent looking for LoadXML class; xmlLoader = " + xmlLoader);
        xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "PremadeUnits") + "|XML/PremadeUnits");
        Util.setUnitLibrary(xmlLoader.parsedDataDictionary);
    }

    private void buildSkillLibrary()
    {
        Logger.Log("running buildSkillLibrary() in CutSceneScript");
        xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "Attacks") + "|XML/Attacks");
        Util.convertDictionariesToSkillList(xmlLoader.parsedDataDictionary);
    }

    private void buildItemLibrary()
    {
        if (ItemGen.areAllItemParametersNull())
        {
            xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "Items") + "|XML/Items");
            ItemGen.getAllItems(xmlLoader.parsedDataDictionary);
        }
    }

    private void buildMaterialsLibrary()
    {
        // Materials are read through the LoadXML component on the controller object, not the
        // shared loader.
        LoadXML xmlLoader = controller.GetComponent<LoadXML>();
        xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "Materials") + "|XML/Materials");
        ItemGen.getAllMaterials(xmlLoader.parsedDataDictionary);
    }

    private void buildMoodsLibrary()
    {
        Logger.Log("running buildMoodsLibrary()");
        if (Util.moodsLibrary == null)
        {
            xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "Moods") + "|XML/Moods");
            Util.getAllMoods(xmlLoader.parsedDataDictionary);
        }
    }

    /// <summary>
    /// Ignored during fades. Cancel closes the top screen in a fixed order: level-up, character
    /// screen, army overview, reserve supplies (mouse only), dialogue, camp. With none of these
    /// open, and no menu or coming dialogue, it advances the narration.
    /// </summary>
    public void cancelButton()
    {
        bool fading = false;
        if (faderScript != null) { fading = faderScript.isFading; }
        if (!fading)
        {
            if ( inLevelUpScreen ) { levelUpScreenScript.clickLevelScreen(); }
            else if ( inCharacterScreen ) { clearCharScreen(); }
            else if ( armyOverviewScript.active ) { hideArmyOverview(); }
            else if ( inReserveInvScreen )
            {
                if (!Util.usingGamepad) { reserveInvScript.clearReserveInventoryScreen(); }
            }
            else if ( dialogueActive ) { dialogueMenuScript.clickedMenu(); }
            else if ( inCamp ) { campActivitiesScript.cancelButton(); }
            else if ( !inMenu && !dialogueIsForthcoming ) { updateNarration(); }
        }
    }

    public void consoleTyping(bool isTyping)
    {
        typingInConsole = isTyping;
    }

    /// <summary>
    /// Handles the action pause timer, keyboard shortcuts, the first cursor change and the fade-in.
    /// After the fade it also handles Cancel repeats, the dialogue countdown and the typing of
    /// narration and prompt, one character per frame.
    /// </summary>
    void Update()
    {
        if (pausedExecution)
        {
            waitTimer += Time.deltaTime;
            if (waitTimer > waitTime)
            {
                Logger.Log("   waitTimer = " + waitTimer.ToString() + "/" + waitTime.ToString() + "; time's up!!! resuming action execution...");
                pausedExecution = false;
                // Once the timer runs out, the paused actions resume.
                ActionRunner.waitTimeOver();
                ActionRunner.waitTimeOver();
            }
        }

        if (!typingInConsole)
        {
            if (Input.GetButton("Control") && !controlPressed) { Logger.Log("   Control press detected!"); controlPressed = true; }
            if (Input.GetButtonUp("Control") && controlPressed) { Logger.Log("   Control release detected!"); controlPressed = false; }

            if (Input.GetButton("L") && !lPressed) { Logger.Log("   Log press detected!"); lPressed = true; }
            // L saves the log when released. The tilde key opens the console when released.
            if (Input.GetButtonUp("L") && lPressed) { Logger.Log("   Log release detected!"); lPressed = false; Logger.saveLog(); }

            if (Input.GetButton("~") && !tildePressed) { tildePressed = true; }
            if (Input.GetButtonUp("~") && tildePressed) { tildePressed = false; consoleScript.show(); }

            // Control+R generates a new seed and Control+T (the "Terrain" button) goes to the
            // title screen. Both act on release and need Control to be held when the key goes
            // down.
            if (Input.GetButton("R") && !rPressed && controlPressed) { Logger.Log("   randomize seed press detected!"); rPressed = true; }
            if (Input.GetButtonUp("R") && rPressed) { Logger.Log("   randomize seed release detected!"); rPressed = false; Util.generateSeed(); }

            if (inEmailSignUp)
            {
                if (Input.GetKeyDown(KeyCode.Tab)) { tabPressed = true; }
                if (Input.GetKeyUp(KeyCode.Tab) && tabPressed) { emailSignUpScript.focusOnNextInputField(); tabPressed = false; }
                if (Input.GetButton("Submit")) { enterPressed = true; }
                if (Input.GetButtonUp("Submit") && enterPressed) { emailSignUpScript.hitEnter(); enterPressed = false; }
            }

            if (Input.GetButton("Terrain") && !tPressed && controlPressed) { Logger.Log("   T press detected!"); tPressed = true; }
            if (Input.GetButtonUp("Terrain") && tPressed) { Logger.Log("   T release detected!"); tPressed = false; goToTitle(); }

            // The scroll wheel moves only the reserve supplies list.
            if (Input.GetAxis("Mouse ScrollWheel") > 0f || Input.GetAxis("Mouse ScrollWheel") < 0f )
            {
                Logger.Log("   scrollWheel movement detected!");
                if ( inReserveInvScreen ) { scrollWheelInReserveSupplies( Input.GetAxis("Mouse ScrollWheel") ); }
            }
        }

        if (!changedCursorInitial)
        {
            changeCursor("Default");
            changedCursorInitial = true;
        }
        if (!fadedIn && faderScript != null)
        {
            // Dialogue that started during the fade shows its menus only once the fade-in is done.
            if (faderScript.checkFadeIn()) { fadedIn = true; if (dialogueActive) { dialogueMenuScript.showMenus(); } }
        }
        else
        {
            if (faderScript != null && !typingInConsole)
            {
                // A tap fires one cancelButton on release. While Cancel is held it repeats every
                // escPressRate seconds: held about 0.4 s, it fires at about 0.15 and 0.30 s, then
                // once more on release.
                if (Input.GetButton("Cancel") && !cancelButtonPressed) { cancelButtonPressed = true; escPressTime = Time.time; }
                if (Input.GetButtonUp("Cancel") && cancelButtonPressed) { cancelButtonPressed = false; if (!autoEscPress) { cancelButton(); } autoEscPress = false; }
                if (cancelButtonPressed && Time.time - escPressTime > escPressRate) { escPressTime = Time.time; cancelButton(); }
            }

            if (forthcomingDialogueCountdown)
            {
                // Counts down one per frame. The flags clear only when the counter reaches exactly
                // 0.
                forthcomingDialogueDelay -= 1;
                if (forthcomingDialogueDelay == 0) { forthcomingDialogueCountdown = false; dialogueIsForthcoming = false; }
            }

            if (startAnimatingText)
            {
                // The narration is revealed one character per frame. After that the prompt waits
                // clickDelay frames, types itself out, and the animation stops.
                if (currTextCurrLength < currText.Length)
                {
                    currTextCurrLength += 1;
                    narrationText.maxVisibleCharacters = currTextCurrLength;
                }
                else
                {
                    if (showClickToContinueText && clickToContinueText != null)
                    {
                        if (clickDelay > 0)
                        {
                            clickDelay -= 1;
                        }
                        else
                        {
                            if (clickTextCurrLength < clickTextFullLength)
                            {
                                clickTextCurrLength++;
                                clickToContinueText.text = continueStr.Substring(0, clickTextCurrLength);
                            }
                            else
                            {
                                startAnimatingText = false;
                            }
                        }
                    }
                    else  
                    {
                        // With the prompt turned off, the animation stops as soon as the narration
                        // is fully shown.
                        startAnimatingText = false;
                    }
                }
            }
        }
    }
}
