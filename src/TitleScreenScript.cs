/*
 * Drives the title screen: Start sets frame rate, physics, culture and the game name from the
 * isTelepathTactics, isDemo and isOnlineDemo inspector flags, prepares folders and save state,
 * starts music and sets the cursor. Menus are CanvasGroups, and resetWindows hides the new-game,
 * new-game-slot and load-game groups before one of them opens. A new game flows through
 * showNewGameWindow, selectCampaign, confirmCampaign, showNewGame2Window, selectNewGameSlot and
 * newGame, which ends in newScene; a load flows through showLoadGameWindow, selectSaveFile and
 * loadGame. These steps share selectedCampaign, selectedSaveFile (-1 means nothing picked) and the
 * page indices. showNewGameWindow, showLoadGameWindow, quitGame and goToCampaignEditor do nothing
 * useful until introOver has run, and once a scene fade starts, fadingOut stops them from opening
 * windows or leaving the scene again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using System;
using UnityEngine.Networking;
using System.IO;
using System.Globalization;

// Script that runs on Title Screen

// MAJORITY OF UI ELEMENTS ON THIS SCREEN ARE CANVAS GROUPS

public class TitleScreenScript : MonoBehaviour
{
    // SCENE OBJECT REFERENCES
    public FaderScript faderScript;
    public IntroMovieScript introMovieScript;
    public CanvasGroup ttTitleBlacknessCG;
    public CanvasGroup ttTitleBackgroundCG;
    public GameObject mainCamera;
    public GameObject postProcessor;
    public TextMeshProUGUI versionNumText;

    void Start()
    {

        // Automatic physics simulation is a global Unity setting, so from here on any later scene
        // that needs physics must turn it back on or step it itself.
        Physics.autoSimulation = false;
        // With vSyncCount at 0 on the next line, Unity honours targetFrameRate as the cap; with
        // vsync on, the target would be ignored.
        Application.targetFrameRate = 60; // we have to enforce fps and vsyncCount on our end now that nothing is baked
        QualitySettings.vSyncCount = 0;
        // resetWindows must run before the rest of Start so the three menu groups start hidden
        // whatever the scene was saved with.
        resetWindows();         // CCGs that should start off closed
        assignButtons();        // create references to buttons
        // Sets the default culture for threads whose culture has not been set explicitly, so
        // number and date formatting in later loading follows Util.currCulture rather than the
        // player's system locale.
        CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(Util.currCulture);


        // ADJUST VISIBLE VERSION NUMBER
        Util.changeVersionNum(versionNumText.text);
        // Util receives the raw number from the inspector text before the "Version " prefix is
        // added; the demo branch below replaces this whole text with demoVersionString.
        versionNumText.text = "Version " + versionNumText.text;
        Util.getResolutions();

        // LOAD PALETTES
        PaletteHandler.createPalettes();



        // CHANGE GAME NAME AND TITLE BASED ON WHICH GAME IT IS
        if (isTelepathTactics)
        {
            // TELEPATH TACTICS CRT EFFECT + INTRO FADE
            ttTitleBlacknessCG.alpha = 1;
            // Both overlay groups are set in both branches, opaque for Telepath Tactics and
            // transparent for every other build, so their alpha values in the scene never decide
            // what shows.
            ttTitleBackgroundCG.alpha = 1;
            // The dust particles are only turned off for Telepath Tactics; other builds keep
            // whatever active state the scene object has.
            dustParticleSystem.SetActive(false);
            Util.changeGameName("Telepath Tactics Liberated");
        }
        else
        {
            ttTitleBlacknessCG.alpha = 0;
            ttTitleBackgroundCG.alpha = 0;

            // Both demo kinds share the demo name and app data folder setup; only the offline demo
            // (isDemo without isOnlineDemo) gets the timeout below.
            if (isDemo || isOnlineDemo)
            {
                Util.changeGameName("Together in Battle Demo");
                // setAppDataPath runs right after changeGameName here so that getAppDataPath below
                // reads a path set in this branch; it is called again after the if/else for every
                // build.
                Util.setAppDataPath();
                // Overwrites the "Version ..." text built above, so demo builds show
                // demoVersionString exactly as set in the inspector, with no prefix.
                versionNumText.text = demoVersionString;            // VERSION

                // IF THIS IS NOT THE ONLINE DEMO, THE DEMO TIMES OUT
                if (!isOnlineDemo)
                {
                    Util.timesOut = true;
                }


                // The app data folder is created if missing before any save data is read further
                // down in Start.
                string path = Util.getAppDataPath();
                if (!System.IO.Directory.Exists(path))
                {
                    Logger.Log("   app data path does not yet exist! creating the directory.");
                    System.IO.Directory.CreateDirectory(path);
                }
            }
            else
            {
                Util.changeGameName("Together in Battle");
            }
        }
        // Runs for every build, after the game name has been fixed by the branches above.
        Util.setAppDataPath();


        // LOAD SAVE DATA
        createCustomCampaignDirectories();
        // checkForSavedGames sets saveFilesExist, which later gates showLoadGameWindow, and tints
        // the load button; Start is where it runs.
        checkForSavedGames();
        // The sign-up panel starts hidden; showEmailSignUp reopens it below for the offline demo
        // only.
        emailSignUpScript.hide();
        loadGameSettings();


        // START MUSIC
        SoundManager.player.stopMusic();
        // The title track follows the same isTelepathTactics flag used for the game name.
        if (isTelepathTactics)
        {
            SoundManager.player.playMusic("Telepath Tactics Theme", null);
        }
        else
        {
            SoundManager.player.playMusic("Together in Battle", null);
        }


        // IF THIS IS A DEMO, DON'T ALLOW SAVED GAMES AND ASK FOR EMAIL
        if (isDemo && !isOnlineDemo)
        {
            // Offline demo: the sign-up panel opens, the options button moves to a fixed anchored
            // position, and resetGameSettings applies default GameSettings values to sound and
            // Util in place of whatever loadGameSettings read just above.
            showEmailSignUp();
            optionsButton.image.rectTransform.anchoredPosition = new Vector2(-345, -235);
            resetGameSettings();
        }


        // GAMEPAD CONTROLS
        checkForConnectedGamepad();

        // Clears the current scene, looping sounds, the active loop list and the testing flag, so
        // state from a scene that ran before this one does not carry over.
        Util.setScene("");
        SoundManager.player.stopLoop("", true);
        SoundManager.player.activeLoops = new List<string>();
        Util.testing = false;


        // On scene load, check net for news
        if (Util.playedIntroMovie)
        {
            // playedIntroMovie is set by newScene, loadGame and goToCampaignEditor before leaving;
            // when it is already true the movie is ended at once and the news update below is
            // skipped.
            introMovieScript.end();
        }
        else
        {
            updateNewsTicker();
        }

        // RESET CAMPAIN TO CLEAR UNIQUE ASSETS (SUCH AS PALETTES)
        Util.setCampaign("");


        // UPDATE CURSOR
        changeCursor("Default");
    }

    /// <summary>
    /// Called once the intro finishes; until introHasEnded is set here, the menu openers return
    /// early. The ticker starts for every build except the offline demo.
    /// </summary>
    public void introOver()
    {
        introHasEnded = true;

        // SHOW NEWS TICKER
        if (!isDemo || isOnlineDemo)                        // don't show if it is the playable demo
        {
            newsTicker.begin();
        }

        // Gamepad navigation starts on the main menu only from this point, matching the
        // introHasEnded gate on the mouse-driven openers.
        titleMenusNavigator.switchToMenu("Main Menu", false);        // for gamepad control, we can start navigating now
    }

    /// <summary>
    /// Copies the stored visual quality settings onto the main camera's URP camera data; the
    /// post-processing flag drives both the camera setting and the post-processor object's active
    /// state, so the two stay in step.
    /// </summary>
    public void setVisualQuality()
    {
        VisualQualitySettings settings = Util.getVisualQualitySettings();
        // The main camera must carry a UniversalAdditionalCameraData component, which the URP adds
        // to cameras it renders.
        UnityEngine.Rendering.Universal.UniversalAdditionalCameraData cameraData = mainCamera.gameObject.GetComponent<UnityEngine.Rendering.Universal.UniversalAdditionalCameraData>();

        // POST PROCESSING
        cameraData.renderPostProcessing = settings.postProcessingOn;
        // masterTextureLimit below is global: 0 keeps full texture resolution and each step up
        // drops one mip level, so 1 gives half size.
        postProcessor.SetActive(settings.postProcessingOn);

        // ANTI-ALIASING
        cameraData.antialiasing = settings.antiAliasingMode;

        // OTHER SETTINGS
        QualitySettings.masterTextureLimit = settings.masterTextureLimit;
    }

    /// <summary>
    /// Any connected gamepad switches this session to gamepad input through Util.usingGamepad while
    /// the saved controller profile is left alone; with none connected, the profile itself is
    /// forced to "Mouse and Keyboard".
    /// </summary>
    private void checkForConnectedGamepad()
    {
        if (Util.getGamepads().Count > 0)           // switch to gamepad controls (but don't change actual settings)
        {
            Util.usingGamepad = true;
            Util.updateGamepadButtonLayout();
            // A pad with the profile still on "Mouse and Keyboard" is the case newScene and
            // loadGame later check to turn usingGamepad back off.
            if (Util.getControllerProfile() == "Mouse and Keyboard")    // player hasn't declared they are using keyboard yet
            {
                Logger.Log("gamepad(s) is/are connected and set to mouse/keyboard--make a note to ask player if they want to switch!");
            }
        }
        else
        {
            Util.setControllerProfile("Mouse and Keyboard");
        }
    }

    /// <summary>
    /// Re-applies visual quality, then tints the campaign editor button by controller profile: any
    /// profile other than "Mouse and Keyboard" greys it, matching goToCampaignEditor, which only
    /// opens the editor under that profile.
    /// </summary>
    public void checkForGamepadControls()
    {
        setVisualQuality();
        if (Util.getControllerProfile() != "Mouse and Keyboard")       // gamepad (disable campaign editor unless using mouse/keyboard)
        {
            campaignEditorButton.image.color = grayedOut;
        }
        else                                                        // mouse/keyboard (disable gamepad-specific menus unless using gamepad)
        {
            // closeOffCampaignEditor keeps the button grey even under mouse and keyboard.
            if (!closeOffCampaignEditor)
            {
                campaignEditorButton.image.color = whiteBase;
            }

            titleMenusNavigator.hideMenus();
        }
        // Both branches end with gamepad navigation on the main menu.
        titleMenusNavigator.switchToMenu("Main Menu", false);
    }

    // EMAIL SIGN UP
    public EmailSignUpScript emailSignUpScript;
    /// <summary>
    /// Set by showEmailSignUp; while true, Update turns Tab and Submit into sign-up actions.
    /// </summary>
    private bool inEmailSignUp = false;
    /// <summary>
    /// tabPressed and enterPressed record a press seen during sign-up, so the action fires on
    /// release only if the press began while the form was active.
    /// </summary>
    private bool tabPressed = false;
    private bool enterPressed = false;
    /// <summary>
    /// Gate for showNewGameWindow, showLoadGameWindow, quitGame and goToCampaignEditor; only
    /// introOver sets it.
    /// </summary>
    private bool introHasEnded = false;

    /// <summary>
    /// Inspector text shown in place of the version label in both demo builds.
    /// </summary>
    public string demoVersionString = "";

    public void showEmailSignUp()
    {
        Logger.Log("running showEmailSignUp() in TitleScreenScript");
        emailSignUpScript.show();
        inEmailSignUp = true;
    }

    // GET NEWEST NEWS
    private void updateNewsTicker()
    {
        newsTicker.updateNews();
    }

    // BUTTON REFERENCES
    private void assignButtons()
    {
        // Tints are visual only; goToCampaignEditor and quitGame make their own checks against the
        // same flags before acting.
        if (closeOffCampaignEditor)
        {
            campaignEditorButton.image.color = grayedOut;
        }
        else
        {
            campaignEditorButton.image.color = whiteBase;
        }

        if (isDemo && !isOnlineDemo)
        {
            quitGameButton.image.color = grayedOut;
        }

        // List order maps button index to slot: index i of loadGameButtons and newGame2Buttons
        // shows slot page * 5 + i, and index i of newGameButtons shows campaign page * 15 + i, so
        // the counts must equal savedGamesPerPage and campaignsPerPage.
        loadGameButtons = new List<SaveFileButtonScript>();
        loadGameButtons.Add(saveFileButton1);
        loadGameButtons.Add(saveFileButton2);
        loadGameButtons.Add(saveFileButton3);
        loadGameButtons.Add(saveFileButton4);
        loadGameButtons.Add(saveFileButton5);

        newGameButtons = new List<Button>();
        newGameButtons.Add(campaignButton1);
        newGameButtons.Add(campaignButton2);
        newGameButtons.Add(campaignButton3);
        newGameButtons.Add(campaignButton4);
        newGameButtons.Add(campaignButton5);
        newGameButtons.Add(campaignButton6);
        newGameButtons.Add(campaignButton7);
        newGameButtons.Add(campaignButton8);
        newGameButtons.Add(campaignButton9);
        newGameButtons.Add(campaignButton10);
        newGameButtons.Add(campaignButton11);
        newGameButtons.Add(campaignButton12);
        newGameButtons.Add(campaignButton13);
        newGameButtons.Add(campaignButton14);
        newGameButtons.Add(campaignButton15);

        // newGameButtonTexts must stay index-aligned with newGameButtons, since showCampaigns
        // writes the title for button i into text i.
        newGameButtonTexts = new List<TextMeshProUGUI>();
        newGameButtonTexts.Add(campaignButtonText1);
        newGameButtonTexts.Add(campaignButtonText2);
        newGameButtonTexts.Add(campaignButtonText3);
        newGameButtonTexts.Add(campaignButtonText4);
        newGameButtonTexts.Add(campaignButtonText5);
        newGameButtonTexts.Add(campaignButtonText6);
        newGameButtonTexts.Add(campaignButtonText7);
        newGameButtonTexts.Add(campaignButtonText8);
        newGameButtonTexts.Add(campaignButtonText9);
        newGameButtonTexts.Add(campaignButtonText10);
        newGameButtonTexts.Add(campaignButtonText11);
        newGameButtonTexts.Add(campaignButtonText12);
        newGameButtonTexts.Add(campaignButtonText13);
        newGameButtonTexts.Add(campaignButtonText14);
        newGameButtonTexts.Add(campaignButtonText15);

        // The new-game slot buttons are a separate set of five from the load buttons;
        // showNewGameSlots fills these, showSavedGames the others.
        newGame2Buttons = new List<SaveFileButtonScript>();
        newGame2Buttons.Add(newFileButton1);
        newGame2Buttons.Add(newFileButton2);
        newGame2Buttons.Add(newFileButton3);
        newGame2Buttons.Add(newFileButton4);
        newGame2Buttons.Add(newFileButton5);
    }

    // REMAINING OBJECT REFERENCES
    private bool fadingOut = false;                 // are we fading out to a new scene?
    /// <summary>
    /// Set by createCustomCampaignDirectories; resetCampaigns clears it so showNewGameWindow checks
    /// the folder again.
    /// </summary>
    private bool checkedCustomCampaigns = false;
    public MessageBoxScript msgBox;
    public DownloadCampaignScreenScript downloadCampaignScreen;

    // PARTICLES
    public GameObject dustParticleSystem;

    // COLORS
    private Color whiteBase = new Color(1, 1, 1, 1);
    /// <summary>
    /// Same colour at 40% alpha, used to show a button as unavailable next to the fully opaque
    /// whiteBase.
    /// </summary>
    private Color grayedOut = new Color(0.8f, 0.8f, 0.8f, 0.4f);

    // CUSTOM CURSORS
    public Texture2D cursorDefault;
    public Texture2D cursorSword;
    public Texture2D cursorHourglass;
    public Texture2D cursorGrab;
    public Texture2D cursorGrab2;
    public CursorMode cursorMode;

    // LOAD XML
    public LoadXML xmlLoader;

    // NEW GAME VARIABLES
    private int campaignsTotalPages = 1;
    /// <summary>
    /// Filled in order by assignButtons during Start; the initializers only keep these non-null
    /// until then.
    /// </summary>
    private List<Button> newGameButtons = new List<Button>();
    private List<TextMeshProUGUI> newGameButtonTexts = new List<TextMeshProUGUI>();
    private List<SaveFileButtonScript> newGame2Buttons = new List<SaveFileButtonScript>();

    // LOAD GAME VARIABLES
    private int selectedSaveFile = -1;
    private List<SaveFileButtonScript> loadGameButtons = new List<SaveFileButtonScript>();
    /// <summary>
    /// Must equal the fifteen campaign buttons; showCampaigns hides buttons past the end of the
    /// list.
    /// </summary>
    private int campaignsPerPage = 15;
    /// <summary>
    /// Must equal the five slot buttons per window; lastUsedSaveSlot is divided by it to choose the
    /// opening page.
    /// </summary>
    private int savedGamesPerPage = 5;
    private int savedGameTotalPages = 1;

    // NEWS TICKER
    public NewsTickerScript newsTicker;

    // AUDIO SOURCES
    public AudioSource musicSource;                 // song is played here

    public AudioSource sfxSource;                   // sound effects playing (in this case, click)

    // CANVAS GROUPS OF ELEMENTS ON THIS SCENE
    public CanvasGroup newGameCG;

    public CanvasGroup newGame2CG;

    public CanvasGroup loadGameCG;

    public Button optionsButton;

    public Button campaignEditorButton;

    public Button loadGameButton;

    public Button quitGameButton;

    // CAMPAIGN VARIABLES
    private bool saveFilesExist = false;

    public TextMeshProUGUI newGameSelectedText;

    public NumberPickerScript newGamePagePicker;

    /// <summary>
    /// Campaign id chosen in the new-game list; null before the window first opens and "" after it
    /// opens with nothing picked, which showNewGame2Window rejects.
    /// </summary>
    private string selectedCampaign;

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

    // SAVE FILE VARIABLES
    public TextMeshProUGUI newGameFileSelectedText;

    public NumberPickerScript newGameFilePagePicker;

    public CanvasGroup campaignDescriberCG;

    public TextMeshProUGUI campaignDescriberText;

    public SaveFileButtonScript newFileButton1;

    public SaveFileButtonScript newFileButton2;

    public SaveFileButtonScript newFileButton3;

    public SaveFileButtonScript newFileButton4;

    public SaveFileButtonScript newFileButton5;

    public TextMeshProUGUI loadGameSelectedText;

    public NumberPickerScript loadGamePagePicker;

    public SaveFileButtonScript saveFileButton1;

    public SaveFileButtonScript saveFileButton2;

    public SaveFileButtonScript saveFileButton3;

    public SaveFileButtonScript saveFileButton4;

    public SaveFileButtonScript saveFileButton5;

    // DELETE BUTTON
    public CanvasGroup deleteSaveYesNoWindowCG;

    public TextMeshProUGUI deleteSaveYesNoWindowText;

    // VARIABLES TO STORE SAVED GAMES
    private List<string> campaignList;

    private int campaignPage = 0;                    // which page of campaigns we're looking at (fifteen per page)

    /// <summary>
    /// getSavedGames resets this to the last used slot's page each time a slot window opens.
    /// </summary>
    private int newGameFilePage = 0;

    /// <summary>
    /// Result of the latest listSaveFiles call for the visible page; selectSaveFile and
    /// deleteGameClick compare clicked buttons against its Count.
    /// </summary>
    private List<SavedGame> savedGamesList;

    private int loadGamePage = 0;                    // which page of saved games we're looking at (five per page)

    private int mostRecentSave = 0;

    /// <summary>
    /// Menus are addressed by name ("Main Menu", "New Game Menu", "New Game Menu 2", "Load Game
    /// Menu") and elements by names such as "CampaignButton 3".
    /// </summary>
    public GamepadMenuNavigator titleMenusNavigator = new GamepadMenuNavigator();

    // SOUND FUNCTIONS
    public void playSound(string sfxName)
    {
        if (SoundManager.player != null)                                // in case scene is directly loaded w/o base game
        {
            SoundManager.player.playSound(sfxName, null);
        }
    }
    public void playMusic(string trackName)
    {
        if (SoundManager.player != null)                                // in case scene is directly loaded w/o base game
        {
            SoundManager.player.playMusic(trackName, null);
        }
    }

    // GAME SETTINGS
    private GameSettings loadGameSettings()
    {
        return SaveLoad.loadGameSettings();
    }
    /// <summary>
    /// Builds a fresh GameSettings and pushes its defaults into the sound manager volumes and Util
    /// flags for this session. In Start it runs before checkForConnectedGamepad, which can set
    /// usingGamepad back to true.
    /// </summary>
    private void resetGameSettings()
    {
        Logger.Log("running resetGameSettings()");
        GameSettings temp = new GameSettings();

        Logger.Log("   gameSettings.musicVolume = " + temp.musicVolume + "; gameSettings.soundVolume = " + temp.soundVolume + "; gameSettings.dialogueVolume = " + temp.dialogueVolume);
        Logger.Log("   gameSettings.unitMoveSpeed = " + temp.unitMoveSpeed + "; gameSettings.showGrid = " + temp.showGrid + "; gameSettings.combatZoom = " + temp.combatZoom);
        SoundManager.player.globalMusicVolume = temp.musicVolume;
        SoundManager.player.globalSoundVolume = temp.soundVolume;
        SoundManager.player.globalDialogueVolume = temp.dialogueVolume;
        SoundManager.player.refreshVolume();

        Util.setUnitMoveSpeed(temp.unitMoveSpeed);
        Util.battlefieldGridOn = temp.showGrid;
        Util.combatZoomOn = temp.combatZoom;
        Util.usingGamepad = false;
    }

    // CUSTOM MOUSE CURSORS
    public void changeCursor(string toType)
    {
        Logger.Log("running changeCursor() in ControllerScript; toType = " + toType);                // for testing purposes at the moment

        // Matches exact strings; any other name, including one that differs only in case, falls
        // back to the default cursor. The hotspot is the texture's top-left corner.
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
    /// Polls keys only while the sign-up panel is open.
    /// </summary>
    void Update()
    {
        if(inEmailSignUp)
        {
            // NAVIGATE BETWEEN INPUT FIELDS
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                tabPressed = true;
            }
            // Acts on key release, and only when the press was seen first.
            if (Input.GetKeyUp(KeyCode.Tab) && tabPressed)
            {
                emailSignUpScript.focusOnNextInputField();
                tabPressed = false;
            }

            // HIT ENTER TO SUBMIT EMAIL SIGN UP
            if (Input.GetButton("Submit"))
            {
                // GetButton is true on every held frame, so enterPressed stays set until the
                // release frame, where hitEnter runs once.
                enterPressed = true;
            }
            if (Input.GetButtonUp("Submit") && enterPressed)
            {
                emailSignUpScript.hitEnter();
                enterPressed = false;
            }
        }
    }


    // PROCESS AND DISPLAY CAMPAIGNS
    public void resetCampaigns()
    {
        checkedCustomCampaigns = false;             // allows changes to reflect without reopening game
        showNewGameWindow();
    }

    public void showNewGameWindow()
    {
        // EXIT IF WE'RE FADING OUT OR INTRO HASN'T ENDED
        if (fadingOut || !introHasEnded)
        {
            return;
        }

        // Both demo builds skip the campaign list and go to startDemo instead.
        if (!isDemo && !isOnlineDemo)
        {
            if (!checkedCustomCampaigns)
            {
                // Makes sure the custom campaigns folder exists before getCampaigns reads it.
                createCustomCampaignDirectories();
            }

            resetWindows();
            newGameCG.alpha = 1;
            newGameCG.interactable = true;
            newGameCG.blocksRaycasts = true;

            // Clears the previous choice so confirming without a click is rejected by
            // showNewGame2Window.
            selectedCampaign = "";
            newGameSelectedText.text = "Select a campaign.";

            // UNLOCK TELEPATH TACTICS CUSTOM CAMPAIGN
            if (isTelepathTactics && Util.isAchievementUnlocked("Liberator") && Util.unlock("The Randomizer of Emma Strider"))
            {
                // Util.unlock sits in the condition, so the message shows only when it returns
                // true; short-circuit evaluation means it is called only for Telepath Tactics with
                // the "Liberator" achievement.
                playSound("Door Unlock");
                msgBox.addMessage("<sprite=2> You've unlocked a new campaign!\n\n<b>The Randomizer of Emma Strider");
                msgBox.setText();
            }

            // getCampaigns must run before showCampaigns, since it rebuilds campaignList and the
            // page count.
            getCampaigns();
            showCampaigns();
            playSound("menuClick");
        }
        else
        {
            startDemo();
            playSound("menuClick");
        }
    }

    private void getCampaigns()
    {
        Logger.Log("running getCampaigns() in TitleScreenScript!");
        // Rebuilt from scratch on each call, so campaign folders removed from disk drop out of the
        // list.
        campaignList = new List<string>();

        // HARDCODED BASE CAMPAIGNS
        if (!isTelepathTactics)
        {
            // Built-in campaigns are added first, so they fill the start of page 0 ahead of custom
            // folders.
            campaignList.Add("Telepath Tourney");
        }
        else
        {
            campaignList.Add("The Vengeance of Emma Strider");     // TT: THE VENGEANCE OF EMMA STRIDER
            campaignList.Add("The Randomizer of Emma Strider");    // TT: THE RANDOMIZER OF EMMA STRIDER
        }


        // SEARCH FOLDER FOR OTHER CUSTOM CAMPAIGNS
        string path = Util.getCustomContentPath("Custom Campaigns/");
        if (Directory.Exists(path))
        {
            string[] campList = Directory.GetDirectories(path);

            foreach (string campPath in campList)
            {
                // Strips the folder prefix to leave the directory name as the campaign id, e.g.
                // path + "Foo" becomes "Foo"; that id is then used to find the campaign's
                // CampaignInfo XML.
                string campName = campPath.Replace(path, "");

                campaignList.Add(campName);
            }
        }
        // Holds the zero-based index of the last page, not a page count: integer division happens
        // before FloorToInt, so 15 campaigns give (15 - 1) / 15 = 0 and 16 give 15 / 15 = 1. The
        // list always holds a built-in campaign, so this is never negative.
        campaignsTotalPages = Mathf.FloorToInt((campaignList.Count - 1) / campaignsPerPage);
        Logger.Log("   " + campaignList.Count + " campaigns, " + campaignsPerPage + " campaignsPerPage--campaignsTotalPages = " + campaignsTotalPages);


        // PULL CAMPAIGN INFO
        List<CampaignInfo> pulledCampaignInfo = new List<CampaignInfo>();
        for (int i = 0; i < campaignList.Count; i++)
        {
            // Each campaign's CampaignInfo XML is parsed in turn, tagged with its folder id and
            // collected; the library is then built from the whole list at once.
            xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(campaignList[i], "CampaignInfo", ""));
            xmlLoader.parsedCampaignInfo.campaignID = campaignList[i];
            pulledCampaignInfo.Add(xmlLoader.parsedCampaignInfo);
        }
        Util.buildCampaignLibrary(pulledCampaignInfo);

        // The picker gets its range as a "min-max" string, e.g. "0-1" for 16 campaigns, and starts
        // at 0.
        newGamePagePicker.passData(0, "0-" + campaignsTotalPages, 5, "Next", "Prev.");
    }


    private void showCampaignDescriber()
    {
        campaignDescriberCG.alpha = 1;
        campaignDescriberCG.interactable = true;
        campaignDescriberCG.blocksRaycasts = true;
    }

    public void hideCampaignDescriber()
    {
        campaignDescriberCG.alpha = 0;
        campaignDescriberCG.interactable = false;
        campaignDescriberCG.blocksRaycasts = false;
    }

    /// <summary>
    /// campaignSlotNum is used directly as an index into campaignList, with no page offset; an
    /// out-of-range number or missing info leaves the text empty without changing the describer's
    /// visibility.
    /// </summary>
    public void updateCampaignDescription(int campaignSlotNum)
    {
        Logger.Log("running updateCampaignDescription(); campaignSlotNum = " + campaignSlotNum + "; campaignList.Count = " + campaignList.Count);

        campaignDescriberText.text = "";
        if (campaignSlotNum < campaignList.Count)
        {
            CampaignInfo campInfo = Util.getCampaignInfo(campaignList[campaignSlotNum]);

            if (campInfo != null)
            {
                Logger.Log("   newInfo.description = " + campInfo.description);
                campaignDescriberText.text = campInfo.description;

                showCampaignDescriber();
            }
        }
    }

    // CUSTOM CAMPAIGNS
    private void createCustomCampaignDirectories()
    {
        // Creates the custom campaigns folder if missing and marks it checked; Start and
        // showNewGameWindow both call this.
        string path = Util.getCustomContentPath("Custom Campaigns/");
        if (!Directory.Exists(path))
        {
            Logger.Log("   custom campaigns folder does not yet exist! creating it.");
            Directory.CreateDirectory(path);
        }
        checkedCustomCampaigns = true;
    }
    /// <summary>
    /// Sets up a "Multiplayer" custom campaign folder with its subfolders and copies template XML
    /// files into it; all work is skipped when the folder already exists, so files in an existing
    /// folder are left as they are.
    /// </summary>
    private void createMultiplayer()
    {
        string path = Util.getCustomContentPath("Custom Campaigns/Multiplayer");
        if (!Directory.Exists(path))
        {
            Logger.Log("   multiplayer custom campaign directory does not yet exist! creating the directory.");
            Directory.CreateDirectory(path);
            Directory.CreateDirectory(path + "/Maps");
            Directory.CreateDirectory(path + "/Item Images");
            Directory.CreateDirectory(path + "/Skill Images");
            Directory.CreateDirectory(path + "/Sound");
            Directory.CreateDirectory(path + "/Music");


            // Each call names a source under "Multiplayer/", a target folder and a file name; map
            // files go into the Maps subfolder.
            SaveXML saver = new SaveXML();
            // CAMPAIGN INFO
            saver.saveCopyOfXML("Multiplayer/CampaignInfo", path, "CampaignInfo.xml");

            // ITEMS
            saver.saveCopyOfXML("Multiplayer/Items", path, "Items.xml");

            // MAGIC ATTACKS
            saver.saveCopyOfXML("Multiplayer/Attacks", path, "Attacks.xml");

            // PORTRAIT DATA
            saver.saveCopyOfXML("Multiplayer/PortraitData", path, "PortraitData.xml");

            // PREMADE UNIT DATA
            saver.saveCopyOfXML("Multiplayer/PremadeUnits", path, "PremadeUnits.xml");

            // MAPS
            saver.saveCopyOfXML("Multiplayer/Maps/Introduction", path + "/Maps", "Introduction.xml");
            saver.saveCopyOfXML("Multiplayer/Maps/Cone of Cold", path + "/Maps", "Cone of Cold.xml");
            saver.saveCopyOfXML("Multiplayer/Maps/Doublebridge", path + "/Maps", "Doublebridge.xml");
            saver.saveCopyOfXML("Multiplayer/Maps/Little Lava Cave", path + "/Maps", "Little Lava Cave.xml");
            saver.saveCopyOfXML("Multiplayer/Maps/River of Fire", path + "/Maps", "River of Fire.xml");
        }
    }

    private void showCampaigns()
    {
        Logger.Log("   showing campaigns, page " + campaignPage);

        // Worked case: page 1 starts at campaign 15, so button i shows campaign 15 + i; with 18
        // campaigns, buttons 0-2 are filled and 3-14 hidden.
        int firstCampaignNum = campaignPage * campaignsPerPage;
        for (int i = 0; i < campaignsPerPage; i++)
        {
            int j = firstCampaignNum + i;

            if (j < campaignList.Count)                         // fill buttons with campaign titles
            {
                newGameButtons[i].gameObject.SetActive(true);
                newGameButtonTexts[i].text = campaignList[j];
                // Navigation elements are enabled and disabled with their buttons so the gamepad
                // cursor can't land on a hidden one.
                titleMenusNavigator.enableMenuElements("New Game Menu", "CampaignButton " + i);

                // Locked campaigns stay listed but greyed, with an inline sprite tag put before
                // the title; selectCampaign refuses them.
                if(Util.isLocked(campaignList[j]))
                {
                    newGameButtons[i].image.color = Util.grayedOut;
                    newGameButtonTexts[i].text = "<sprite=36> " + newGameButtonTexts[i].text;
                }
                else
                {
                    newGameButtons[i].image.color = Util.whiteBase;
                }
            }
            else
            {
                newGameButtons[i].gameObject.SetActive(false);
                titleMenusNavigator.disableMenuElements("New Game Menu", "CampaignButton " + i);
            }
        }
    }

    public void incrementCampaignPage()
    {
        // Reads the page from the picker rather than adding one, so both picker directions route
        // here.
        campaignPage = newGamePagePicker.getValue();
        showCampaigns();
    }

    public void selectCampaign(int clickedButtonNum)
    {
        // Same mapping as showCampaigns: page 1, button 3 gives campaign 18.
        int campaignNum = (campaignPage * campaignsPerPage) + clickedButtonNum;
        Logger.Log("   clicked button " + clickedButtonNum + "; selecting campaign " + campaignNum);

        if(campaignList != null)            // just in case (shouldn't happen)
        {
            // Clicks on buttons past the end of the list do nothing, not even a sound.
            if (campaignNum < campaignList.Count)           // if there is a campaign here
            {
                if (Util.isLocked(campaignList[campaignNum]))
                {
                    playSound("menuError");
                    newGameSelectedText.text = "This campaign has not been unlocked yet!";
                }
                else
                {
                    playSound("menuClick");
                    selectedCampaign = campaignList[campaignNum];
                    newGameSelectedText.text = "Selected: " + selectedCampaign + ".";
                }
            }
        }
        else
        {
            Logger.Log("ERROR: campaignList is null for some reason");
        }
    }

    public void confirmCampaign()
    {
        // "Multiplayer" skips the slot window and goes straight to newGame with slot 100, above
        // the 0-99 range selectNewGameSlot allows.
        if(selectedCampaign == "Multiplayer")
        {
            selectedSaveFile = 100;
            newGame();
        }
        else
        {
            showNewGame2Window();
        }
    }

    public void showNewGame2Window()
    {
        // null (the new-game window never opened) does nothing; an empty string gives the error
        // below.
        if (selectedCampaign != null)
        {
            Logger.Log("running showNewGame2Window() in TitleScreenScript; selectedCampaign = " + selectedCampaign);
            if (selectedCampaign != "")
            {
                playSound("menuSelect");
                resetWindows();
                newGame2CG.alpha = 1;
                newGame2CG.interactable = true;
                newGame2CG.blocksRaycasts = true;
                titleMenusNavigator.switchToMenu("New Game Menu 2", false);

                // selectedSaveFile is cleared so a slot must be picked again; getSavedGames also
                // moves newGameFilePage to the last used slot's page before showNewGameSlots draws
                // it.
                selectedSaveFile = -1;
                newGameFileSelectedText.text = "Select the slot where your new game will be saved.";
                getSavedGames();
                showNewGameSlots();
            }
            else
            {
                playSound("menuError");
                newGameSelectedText.text = "You must select a campaign!";
            }
        }
    }

    private void showNewGameSlots()
    {
        Logger.Log("   showing new game slots, page " + newGameFilePage);

        // Page 2 covers slots 10-14; entries that come back null are drawn as empty slots numbered
        // firstGameNum + i.
        int firstGameNum = newGameFilePage * savedGamesPerPage;
        int lastGameNum = firstGameNum + savedGamesPerPage - 1;

        // LIST SAVED GAMES IN RANGE
        savedGamesList = SaveLoad.listSaveFiles(firstGameNum, lastGameNum);

        // UPDATE BUTTONS
        for (int i = 0; i < savedGamesList.Count; i++)                          // for each listed saved game
        {
            if (i < newGame2Buttons.Count)
            {
                if (savedGamesList[i] != null)                                       // just in case... stuff goes wrong with files and things
                {
                    Logger.Log("   slot button " + i + " represents an existing saved game " + savedGamesList[i].saveSlotNum + "; filling in button info!");
                    bool inBattle = false;
                    // A unity scene of "Battle" is passed to setText as the in-battle flag.
                    if (savedGamesList[i].unityScene == "Battle")
                    {
                        inBattle = true;
                    }
                    newGame2Buttons[i].show();
                    newGame2Buttons[i].setText(savedGamesList[i].saveSlotNum + ".", savedGamesList[i].campaign, savedGamesList[i].scene, inBattle, "Day #" + savedGamesList[i].daysPassed, savedGamesList[i].savedOnDayAndTime, "", savedGamesList[i].customSaveSlotString, savedGamesList[i].customSaveSlotString2);

                    if (savedGamesList[i].isMidBattle)                                // if it's midBattle, show turn num instead of save time :)
                    {
                        // Shows absoluteTurn + 2, e.g. an absoluteTurn of 3 reads "Turn #5".
                        newGame2Buttons[i].saveTurnNum.text = "Turn #" + (savedGamesList[i].absoluteTurn + 2);
                    }
                }
                else                                                                        // if it is empty, let player know that
                {
                    Logger.Log("   slot button " + i + " represents an empty slot: " + (firstGameNum + i) + ".");
                    newGame2Buttons[i].show();
                    newGame2Buttons[i].clearText((firstGameNum + i) + ".");
                }
            }
            else                                                                      
            {
                Logger.Log("ERROR: pulled too many saved game files. There is no slot to display this!");
            }
        }
    }

    public void incrementGameFileWindowPage()
    {
        newGameFilePage = newGameFilePagePicker.getValue();
        showNewGameSlots();
    }

    public void selectNewGameSlot(int clickedButtonNum)
    {
        // Slot = page * 5 + button; the slot picker range "0-19" set in getSavedGames gives slots
        // 0-99, e.g. page 19, button 4 is slot 99.
        int gameNum = (newGameFilePage * savedGamesPerPage) + clickedButtonNum;
        Logger.Log("   clicked button " + clickedButtonNum + "; selecting file slot " + gameNum);

        // Only slots below 100 can be picked here; slot 100 is set by confirmCampaign for
        // multiplayer.
        if(gameNum < 100)
        {
            // SELECT SAVE FILE
            selectedSaveFile = gameNum;
            playSound("menuClick");

            // An empty saved-time label marks an empty slot; otherwise the player is warned about
            // overwriting. The selection stands either way.
            if (newGame2Buttons[clickedButtonNum].saveSavedTime.text == "") // if there is not saved game on this slot
            {
                newGameFileSelectedText.text = "Selected: slot #" + gameNum + ".";
            }
            else
            {
                newGameFileSelectedText.text = "Warning: this save file will be overwritten!";
            }
        }
    }

    private void startDemo()
    {
        Logger.Log("running startDemo() in TitleScreenScript; isTelepathTactics = " + isTelepathTactics);

        // Telepath Tactics demos do nothing here; other demos start "Together in Battle Demo" in
        // slot 0.
        if (!isTelepathTactics)
        {
            selectedCampaign = "Together in Battle Demo";
            selectedSaveFile = 0;
            newGame();
        }
    }

    public void downloadCampaigns()
    {
        // Any game name other than "Together in Battle", including the Telepath Tactics and demo
        // names set in Start, opens the download screen.
        if(Util.getGameName() != "Together in Battle")
        {
            downloadCampaignScreen.show();
            downloadCampaignScreen.beginQueryingCampaigns();
        }
    }

    public void showDownloadInstructions()
    {

    }

    public void newGame()
    {
        // selectedSaveFile above -1 is the only check; the campaign is taken from selectedCampaign
        // as it stands.
        if (selectedSaveFile > -1)
        {

            Logger.Log("running newGame() in TitleScreenScript; selectedCampaign = " + selectedCampaign);
            Util.resetGameValues(selectedCampaign, selectedSaveFile, true);

            string unityType = LoadLevel.getSceneType(Util.currCampaign, Util.currScene);           // access currScene and currCampaign
            // The pregame save holds only the unity scene type, so the slot is written to disk
            // before the first scene loads.
            SavedGame pregameFile = new SavedGame();
            pregameFile.unityScene = unityType;
            SaveLoad.saveGame(pregameFile, selectedSaveFile, false, "");

            playSound("menuSelect");

            if(SoundManager.player != null)                         // may be null if scene is directly loaded bc ur not playing game the intended way
            {
                // Music fades to 0 over 3 seconds while the scene fade runs.
                SoundManager.player.fadeMusic(0, 3f);
            }

            resetWindows();

            // newScene does nothing when the scene type is "NOT FOUND", leaving the title screen
            // up with its windows closed.
            newScene(Util.currScene);
        }
        else
        {
            playSound("menuError");
            newGameSelectedText.text = "You must select a campaign!";
        }
    }

    // PROCESS AND DISPLAY SAVED GAMES
    public void showLoadGameWindow()
    {
        // EXIT IF WE'RE FADING OUT OR INTRO HASN'T ENDED
        if (fadingOut || !introHasEnded)
        {
            return;
        }

        // The offline demo refuses with an error sound; saveFilesExist comes from
        // checkForSavedGames in Start.
        if (!isDemo || isOnlineDemo)    // if this isn't the playable demo
        {
            if (saveFilesExist)
            {
                playSound("menuClick");
                resetWindows();
                loadGameCG.alpha = 1;
                loadGameCG.interactable = true;
                loadGameCG.blocksRaycasts = true;

                // Clears the selection so loadGame rejects a confirm made without a click.
                selectedSaveFile = -1;
                loadGameSelectedText.text = "Select a saved game.";
                getSavedGames();
                showSavedGames();
            }
            else
            {
                playSound("menuError");
            }
        }
        else
        {
            playSound("menuError");
        }
    }

    private void getSavedGames()
    {
        Logger.Log("running getSavedGames() in TitleScreenScript!");

        // GET TOTAL PAGES
        int totalSavedGames = SaveLoad.howManySaveFiles();
        // Both slot windows open on the last used slot's page: slot 12 gives 12 / 5 = 2, covering
        // slots 10-14.
        loadGamePage = Mathf.FloorToInt(SaveLoad.lastUsedSaveSlot / savedGamesPerPage);     // pick last used save slot page!
        newGameFilePage = Mathf.FloorToInt(SaveLoad.lastUsedSaveSlot / savedGamesPerPage);     // pick last used save slot page!
        // Integer division of the save count: 4 saves give only page 0, while 5 or 7 give "0-1".
        savedGameTotalPages = Mathf.FloorToInt(totalSavedGames / savedGamesPerPage);
        Logger.Log("   " + totalSavedGames + " saved games, " + savedGamesPerPage + " savedGamesPerPage--savedGameTotalPages = " + savedGameTotalPages);


        // POPULATE PAGE NUMBER PICKERS
        newGameFilePagePicker.passData(newGameFilePage, "0-19", 5, "Next", "Prev.");
        // The new-game slot picker always offers pages 0-19, while the load picker is limited by
        // savedGameTotalPages.
        loadGamePagePicker.passData(loadGamePage, "0-" + savedGameTotalPages, 5, "Next", "Prev.");
    }

    /// <summary>
    /// Draws the load window the same way showNewGameSlots draws the new-game slots, but from
    /// loadGamePage onto loadGameButtons.
    /// </summary>
    private void showSavedGames()
    {
        Logger.Log("   showing saved games, page " + loadGamePage + ", containing last-used save slot " + SaveLoad.lastUsedSaveSlot);

        int firstGameNum = loadGamePage * savedGamesPerPage;
        int lastGameNum = firstGameNum + savedGamesPerPage - 1;

        // LIST SAVED GAMES IN RANGE
        savedGamesList = SaveLoad.listSaveFiles(firstGameNum, lastGameNum);

        // UPDATE BUTTONS
        for (int i = 0; i < savedGamesList.Count; i++)                          // for each listed saved game
        {
            if (i < loadGameButtons.Count)
            {
                if(savedGamesList[i] != null)                                       // just in case... stuff goes wrong with files and things
                { 
                    Logger.Log("   slot button " + i + " represents an existing saved game: slot " + savedGamesList[i].saveSlotNum + ". filling in button info!");
                    bool inBattle = false;
                    if (savedGamesList[i].unityScene == "Battle")
                    {
                        inBattle = true;
                    }
                    loadGameButtons[i].show();
                    loadGameButtons[i].setText(savedGamesList[i].saveSlotNum + ".", savedGamesList[i].campaign, savedGamesList[i].scene, inBattle, "Day #" + savedGamesList[i].daysPassed, savedGamesList[i].savedOnDayAndTime, "" , savedGamesList[i].customSaveSlotString, savedGamesList[i].customSaveSlotString2);

                    if (savedGamesList[i].isMidBattle)                                // if it's midBattle, show turn num instead of save time :)
                    {
                        loadGameButtons[i].saveTurnNum.text = "Turn #" + (savedGamesList[i].absoluteTurn + 2);
                    }
                }
                else                                                                        // if it is empty, let player know that
                {
                    Logger.Log("   slot button " + i + " represents an empty slot: " + (firstGameNum + i) + ".");
                    loadGameButtons[i].show();
                    loadGameButtons[i].clearText((firstGameNum + i) + ".");
                }
            }
            else
            {
                Logger.Log("ERROR: pulled too many saved game files. There is no slot to display this!");
            }
        }
    }

    public void incrementLoadGameWindowPage()
    {
        loadGamePage = loadGamePagePicker.getValue();
        showSavedGames();
    }

    public void selectSaveFile(int clickedButtonNum)
    {
        int gameNum = (loadGamePage * savedGamesPerPage) + clickedButtonNum;
        Logger.Log("   clicked button " + clickedButtonNum + "; selecting save file " + gameNum);

        // Compares the button index with the number of entries listed, so an empty slot on the
        // page can still be selected; loadGame re-reads the slot and reports it as empty.
        if(clickedButtonNum < savedGamesList.Count)           // if there is a saved game on this slot
        {
            selectedSaveFile = gameNum;
            loadGameSelectedText.text = "Selected: save slot #" + gameNum + ".";
            playSound("menuClick");
        }
    }

    public void deleteGameClick(int clickedButtonNum)
    {
        // The slot number follows whichever window is open: newGame2CG.interactable means the
        // new-game slot window, otherwise the load window.
        int gameNum = (loadGamePage * savedGamesPerPage) + clickedButtonNum;

        if(newGame2CG.interactable)
        {
            gameNum = (newGameFilePage * savedGamesPerPage) + clickedButtonNum;
        }

        Logger.Log("   clicked button " + clickedButtonNum + "; deleting save file " + gameNum);

        if (clickedButtonNum < savedGamesList.Count)           // if there is a saved game on this slot
        {
            selectedSaveFile = gameNum;
            playSound("menuClick");
            showDeleteSaveYesNoWindow();
        }
    }
    public void showDeleteSaveYesNoWindow()
    {
        deleteSaveYesNoWindowText.text = "Really delete save file in slot " + selectedSaveFile + "?";
        deleteSaveYesNoWindowCG.alpha = 1;
        deleteSaveYesNoWindowCG.interactable = true;
        deleteSaveYesNoWindowCG.blocksRaycasts = true;
    }
    public void hideDeleteSaveYesNoWindow()
    {
        deleteSaveYesNoWindowCG.alpha = 0;
        deleteSaveYesNoWindowCG.interactable = false;
        deleteSaveYesNoWindowCG.blocksRaycasts = false;

        // Redraws the same window deleteGameClick chose, so the cleared slot shows as empty, and
        // returns gamepad focus to that menu.
        if(newGame2CG.interactable)
        {
            showNewGameSlots();
            if (Util.usingGamepad)
            {
                titleMenusNavigator.switchToMenu("New Game Menu 2", false);
            }
        }
        else
        {
            showSavedGames();

            if (Util.usingGamepad)
            {
                titleMenusNavigator.switchToMenu("Load Game Menu", false);
            }
        }
    }

    public void confirmSlotDeletion()
    {                        
        // Both files for selectedSaveFile are removed before the hide call below redraws the list.
        SaveLoad.deleteSavedGameFromDisk(selectedSaveFile, "");                     // game data
        SaveLoad.deleteSavedGameFromDisk(selectedSaveFile, "BS");                   // battle data

        hideDeleteSaveYesNoWindow();
        playSound("menuSelect");
    }

    public void loadGame()
    {
        if (selectedSaveFile > -1)
        {
            // GET SAVED GAME
            List<SavedGame> chosenSave = SaveLoad.listSaveFiles(selectedSaveFile, selectedSaveFile);
            // listSaveFiles with equal bounds returns the entry for that one slot; null means it
            // holds no save.
            if (chosenSave[0] != null)
            {

                // changeCursor here for much faster effect
                Logger.Log("Loading game from slot " + chosenSave[0].saveSlotNum + "; last scene: " + chosenSave[0].scene + "; unity scene: " + chosenSave[0].unityScene);
                changeCursor("Hourglass");                 // CHANGE CURSOR HERE

                // RESET STUFF!
                resetWindows();
                // Recorded before loading so getSavedGames opens on this slot's page next time.
                SaveLoad.recordLastUsedSlot(selectedSaveFile);

                SaveLoad.loadGame(selectedSaveFile, true, "");
                // Cached libraries, persistent dialogue and scripts, portrait data and item
                // parameters are cleared after the load call, so values held from before the load
                // are not kept.
                Util.skillLibrary = null;
                Util.moodsLibrary = null;
                LoadLevel.persistentDialogue = null;
                LoadLevel.persistentScripts = null;
                Util.portraitData = new List<HeadElementPositions>();
                ItemGen.nullifyItemParameters();

                playSound("menuSelect");

                if (SoundManager.player != null)                                  // may be null if scene is directly loaded bc ur not playing game the intended way
                {
                    SoundManager.player.fadeMusic(0, 3f);
                }

                //if player is playing in mouse keyboard, switch to mouse keyboard after loading game (but retain hitGamepadButtons value)
                if (Util.usingGamepad && Util.getControllerProfile() == "Mouse and Keyboard")
                {
                    Logger.Log("running loadGame(); controls set to Mouse and Keyboard and Util.hitGamepadButton = " + Util.hitGamepadButton);
                    // hitGamepadButton keeps gamepad mode on under the "Mouse and Keyboard"
                    // profile; otherwise the flag set at start for a connected pad is dropped.
                    if(!Util.hitGamepadButton)
                    {
                        Util.usingGamepad = false;
                    }
                }

                // Marks the intro as played so Start ends it at once when this scene loads again.
                Util.playedIntroMovie = true;
                // Fades to the save's scene and unity scene; navigator input stops and fadingOut
                // blocks the menu openers until the scene changes.
                faderScript.fadeOut(chosenSave[0].scene, chosenSave[0].unityScene, false);
                titleMenusNavigator.acceptInputs = false;
                fadingOut = true;
            }
            else
            {
                playSound("menuError");
                loadGameSelectedText.text = "Select a slot with a saved game!";
            }
        }
        else
        {
            playSound("menuError");
            loadGameSelectedText.text = "You must select a saved game!";
        }
    }

    // ENTER LEVEL EDITOR
    public void goToCampaignEditor()
    {
        // Three gates: the editor is not closed off, the profile is "Mouse and Keyboard", and the
        // intro is over.
        if(!closeOffCampaignEditor && Util.getControllerProfile() == "Mouse and Keyboard" && introHasEnded)                          // don't escape if it is closed off on this version of the game!
        {
            changeCursor("Hourglass");                 // CHANGE CURSOR HERE

            playSound("menuClick");

            // Cursor and click sound still happen mid-fade; only the scene load is skipped while
            // fadingOut is true. This path loads through SceneManager directly, not through the
            // fader.
            if (!fadingOut)
            {
                Util.playedIntroMovie = true;
                SceneManager.LoadScene("Campaign Editor");
            }
        }
        else
        {
            playSound("menuError");
        }
    }
    /// <summary>
    /// Set in the inspector; assignButtons and checkForGamepadControls grey the editor button when
    /// it is true.
    /// </summary>
    public bool closeOffCampaignEditor = false;

    // QUIT GAME
    public void quitGame()
    {
        // EXIT IF WE'RE FADING OUT OR INTRO HASN'T ENDED
        if (fadingOut || !introHasEnded)
        {
            return;
        }

        // Only the offline demo refuses to quit, matching the greyed quit button from
        // assignButtons.
        if (!isDemo || isOnlineDemo)
        {
            Application.Quit();
        }
        else
        {
            playSound("menuError");
        }
    }

    /// <summary>
    /// Inspector build flags: isTelepathTactics picks game name, music and built-in campaigns;
    /// isDemo alone is the offline demo that times out, blocks loading and quitting and asks for
    /// email; isOnlineDemo uses demo naming without those limits. Both demo kinds start the demo
    /// campaign directly.
    /// </summary>
    public bool isTelepathTactics = false;
    public bool isDemo = false;
    public bool isOnlineDemo = false;

    private void checkForSavedGames()
    {
        saveFilesExist = SaveLoad.areThereAnySaveFiles();

        // The load button greys when no saves exist or in the offline demo; showLoadGameWindow
        // refuses under the same conditions.
        if (!saveFilesExist)
        {
            loadGameButton.image.color = grayedOut;
        }
        else if (isDemo && !isOnlineDemo)
        {
            loadGameButton.image.color = grayedOut;
        }
        else
        {
            loadGameButton.image.color = whiteBase;
        }
    }

    // WINDOW STUFF
    public void closeMenus()
    {
        playSound("menuClick");

        resetWindows();
    }

    /// <summary>
    /// Hides the three menu windows only; the describer, delete prompt and email panel keep their
    /// state. Each group gets alpha, interactable and blocksRaycasts together so a hidden one
    /// neither shows nor takes clicks.
    /// </summary>
    public void resetWindows()
    {                                                     // 1 is active, 0 is inactive
        newGameCG.alpha = 0;
        newGameCG.interactable = false;
        newGameCG.blocksRaycasts = false;

        newGame2CG.alpha = 0;
        newGame2CG.interactable = false;
        newGame2CG.blocksRaycasts = false;

        loadGameCG.alpha = 0;
        loadGameCG.interactable = false;
        loadGameCG.blocksRaycasts = false;
    }

    public void newScene(string sceneName)
    {
        // The scene is stored in Util before its type is looked up, so even a name that comes back
        // "NOT FOUND" stays as Util's current scene.
        Util.setScene(sceneName);
        
        string sceneType = LoadLevel.getSceneType(Util.currCampaign, sceneName);
       
        // On "NOT FOUND" there is no fade, and fadingOut stays false, so the menus keep working.
        if (sceneType != "NOT FOUND")
        {
            // switch to mouse and keyboard from gamepad controls (if still in that mode and hitGamepadButton was false) bc the player is now using keyboard
            if(Util.usingGamepad && Util.getControllerProfile() == "Mouse and Keyboard")
            {
                Logger.Log("running newScene(); controls set to Mouse and Keyboard and Util.hitGamepadButton = " + Util.hitGamepadButton);
                if (!Util.hitGamepadButton)
                {
                    Util.usingGamepad = false;
                }
            }

            Util.playedIntroMovie = true;
            // The log is cleared and the cursor turns to an hourglass just before the fade; input
            // then stops and fadingOut blocks the menu openers, as in loadGame.
            Logger.clearLog();
            changeCursor("Hourglass");                 // CHANGE CURSOR HERE

            faderScript.fadeOut(sceneName, sceneType, false);
            titleMenusNavigator.acceptInputs = false;
            fadingOut = true;
        }
    }
}
