using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using System;
using System.Collections.Generic;
using System.Globalization;

public static partial class Util{

#if false // left out: Util.Globals.cs declares these fields again and its copy is built (README: duplicates)
	public static string currCulture; // "en-US" is American English; "en-GB" is English for Great Britain or United Kingdom

    public static string gameName;
	public static string versionNum;
    public static string bugForum;
    private static string appDataPath;
    public static List<string> nativeCampaignList = new List<string>();
#endif

    // one-time achievements  --------
    // NOTE: these are NOT savable in the save/load system, and are NEVER reset (except for testing)
#if false // left out: Util.Globals.cs declares these fields again and its copy is built (README: duplicates)
    public static  Dictionary<string, bool> achievements;
#endif
    public static void resetAchievements(){
        // Every achievement method reads this dictionary, so this reset must run before any of
        // them.
        achievements = new Dictionary<string, bool>();
    }
    public static void addAchievement(string achievementName, bool achievementState){
        // The first state added for a name is kept. Later addAchievement calls for the same name
        // are ignored, so setAchievement must be used to change it.
        if(achievements.ContainsKey(achievementName) == false){ // don't allow duplicates
            achievements.Add(achievementName, achievementState);
        }
    }
    public static void setAchievement(string achievementName, bool achievementState){
        // Names that were never added are silently skipped, so this method cannot create an
        // achievement.
        if(achievements.ContainsKey(achievementName)){
            achievements[achievementName] = achievementState;
        }
    }
    public static bool isAchievementUnlocked(string achievementName){
        bool toReturn = false;
        // Unknown names count as locked, the same as a stored false.
        if(achievements.ContainsKey(achievementName)){
            toReturn = achievements[achievementName];
        }
        return toReturn;
    }
    // ------------

    // temporary saveable on/off unlocks --------
    // these are durable across saves and loads, but can also be RE-LOCKED LATER
#if false // left out: Util.Globals.cs declares these fields again and its copy is built (README: duplicates)
    public static List<string> startsLocked;
    public static List<string> unlocked = new List<string>();
#endif
    public static bool isLocked(string thingName){
        bool toReturn = false;
        // A name is locked only if it is in startsLocked and has not yet been unlocked. Names that
        // were never in startsLocked are always unlocked, and startsLocked must be non-null before
        // this is called.
        if(isStringInList(startsLocked, thingName) && ! isStringInList(unlocked, thingName)){
            toReturn = true;
        }
        return toReturn;
    }
    public static bool unlock(string thingName){ // true if starts as locked, false otherwise
        Logger.Log("running unlock() in Util; thingName = "+thingName);
        Logger.Log("   unlocked.Count =  "+unlocked.Count.ToString());
        bool wasLocked = false;
        // Unlocking an entry that is already in the list does nothing: nothing is added again, no
        // save is made, and the method returns false.
        if(isStringInList(unlocked, thingName) == false){
            unlocked.Add(thingName);
            if(isStringInList(startsLocked, thingName)){
                wasLocked = true;
            }
            // write things to a .sav file, so that it is saved apart from the main campaign save file(s)
            //    -- including these temporary unlocks
            SaveLoad.saveGameSettings(); // saving right away prevents an exploit where resetting to the main menu would not save unlocks, if save wasn't happening in-game
        }
        Logger.Log("   wasLocked = "+wasLocked.ToString()+"; new unlocked.Count =  "+unlocked.Count.ToString());
        return wasLocked;
    }
#if false // left out: Util.Globals.cs declares these fields again and its copy is built (README: duplicates)
    public static List<CampaignInfo> campaignLibrary = null;
    // --------------
    public static bool playedIntroMovie = false; // set this to false ONLY when player clicks NEW CAMPAIGN, or NEW GAME while in a running campaign

	public static List<Resolution> supportedResolutions;
#endif
	public static Resolution currResolution;
#if false // left out: Util.Globals.cs declares these fields again and its copy is built (README: duplicates)
    public static string displayRatio; // NOT serializable
    public static string visualQuality; // NOT serializable
	public static bool fullscreen;

    public static bool testing = false;
    public static string returnToPostTest;
    public static string testScripts; // stores scripts for the testing routine
#endif
    public static Dictionary<int, string> testRosters;

#if false // left out: Util.Globals.cs declares these fields again and its copy is built (README: duplicates)
    public static string loadingPrefix = "";

    public static bool allowPathClearingBehavior = false;

    public static string controllerSetting;
#endif
    public static bool usingGamepad = false;
#if false // left out: Util.Globals.cs declares these fields again and its copy is built (README: duplicates)
    public static bool hitGamepadButton = false;
    public static GamepadControls gamepadControls;

    public static bool isEnglish = true;

	public static int seed; // saved random seed for dungeon setup
    public static System.Random randomizer = null;
    public static List<string> lastPersonalities = new List<string>();
    public static List<string> lastLifeSkills = new List<string>();
    public static List<string> lastClasses = new List<string>();
    public static List<string> lastLines = new List<string>();
    public static int lastPsyGrowths = 0;
    public static int lastStrengthGrowths = 0;
    public static int lastMales = 0;
    public static int lastFemales = 0;

    // SERIALIZABLE FROM HERE ON

    public static string currCampaign;
    public static string currScene;

    public static string sceneSetting;
    public static string customSaveStringName;
    public static string customSaveStringName2;

    public static bool timesOut = false;
    
    // serializables
    public static float unitMoveSpeed;
    public static int moveSpeedLvl;
    public static float moveSpeedCoeff;
    public static int dialogueSpeed;
    public static bool battlefieldGridOn; // only relevant in ActualBattle scenes
    public static bool screenEdgePanningOn;
    public static bool combatZoomOn;
    public static bool combatZoomAttacksOnly;
    public static bool weaponDurability;
    public static bool ironManMode;
    public static float expScaling;
    public static int midBattleSaves;
    public static int aiHandicap;

    // for survival mechanics
    public static int aura; // key currency
    public static int food;
    public static int daysPassed;
    public static int startDay;
    public static int startMonth;
    public static int startYear;
    public static int daysInAYear = 360;
    public static int daysInAMonth = 30;
    public static int daysInAWeek = 6;
    /// <summary>
    /// Months are listed in the game's year order, which starts in March, so index 0 is March
    /// rather than January.
    /// </summary>
    public static List<string> monthNames = new List<string>() {    
        "March", "April", "May",
        "June", "July", "August", 
        "September", "October", "November",
        "December", "January", "February"}; // first month is Spring Equinox; last month is 3rd month after Winter Solstice
    public static CalendarSchedule calendarSchedule;
    
    // IS SERIALIZABLE, but must be cloned on save/load
    public static int currRoster;
    public static Dictionary<int,List<int>> rosters; // first int = roster ID, List<int> = unique IDs of all units
    public static Dictionary<String, int> reputations;
    /// <summary>
    /// Cloned in and out of a separate persistent dictionary instead of being saved directly.
    /// </summary>
    public static Dictionary<String, int> battleScores; // doesn't actually get saved; cloned to local persistent battle score dictionary

    // NOT serializable (need to be obtained at load time)
    public static List<string> dialogueLog;
    public static List<string> recruitableSpecies;
    public static List<string> allSpecies;
    public static List<string> allClasses;
    public static List<CharName> allNames = new List<CharName>();
    public static List<Mood> moodsLibrary = new List<Mood>();
    public static List<Dictionary<string,string>> unitLibrary = new List<Dictionary<string,string>>();
    public static List<Attack> skillLibrary = new List<Attack>();
    public static List<CharClass> classesLibrary = new List<CharClass>();
    public static List<Species> speciesLibrary;
    public static List<Passive> passivesLibrary;
    public static List<AIValues> aiProfilesLibrary;
    public static List<HeadElementPositions> portraitData;
    public static List<Dictionary<string,string>> vfxLibrary;
    public static List<Dictionary<string,string>> assetLibrary;
    
    public static Color whiteBase = new Color(1f,1f,1f,1f);
    public static Color higlighted = new Color(0.92f, 0.821f, 0f, 1f);
    public static Color grayedOut = new Color(0.5294f,0.5294f,0.5294f,1f);
    public static Color grayedOutOpaque = new Color(0.5294f,0.5294f,0.5294f,0.602f);
    public static Color reddedOut = new Color(0.99f, 0.2f, 0.2f, 1f);
    public static Color alphaZero = new Color(1f,1f,1f,0f);
#endif

    public static VisualQualitySettings getVisualQualitySettings(){
        VisualQualitySettings vqs = new VisualQualitySettings(visualQuality);
        return vqs;
    }

    public static void getResolutions(){
        Logger.Log("running getResolutions() in Util");
		supportedResolutions = new List<Resolution>();
		
		foreach(Resolution thisRes in Screen.resolutions){
            // Sizes 500 pixels wide or narrower are left out of every list built from
            // supportedResolutions, including the display options.
            if(thisRes.width > 500){
			    supportedResolutions.Add(thisRes);
                Logger.Log("   supported resolution: "+thisRes.width +" x "+ thisRes.height);
            }
		}

        // Screen.currentResolution is the desktop or monitor mode, which is not always the window
        // size in windowed mode.
        currResolution = Screen.currentResolution;
        updateDisplayRatio();
        Logger.Log("   current resolution: "+currResolution.width +" x "+ currResolution.height);
	}

    public static void updateDisplayRatio(){
        // 16:9 is the fallback for any size not listed below. Only exact width/height pairs count,
        // so 1920 x 1200 gives "16:10" while 1918 x 1200 stays "16:9".
        displayRatio = "16:9";
        Dictionary<int, int> to16_10List = new Dictionary<int, int>();
        to16_10List.Add(1280, 800);
        to16_10List.Add(1440, 900);
        to16_10List.Add(1680, 1050);
        to16_10List.Add(1920, 1200);
        to16_10List.Add(2560, 1600);
        foreach(KeyValuePair<int, int> pair in to16_10List){
            if(Util.currResolution.width == pair.Key && Util.currResolution.height == pair.Value){
                displayRatio = "16:10";
                break;
            }
        }
        // This check runs after the 16:10 check, so it decides the result if a size ever appears
        // in both tables.
        Dictionary<int, int> to21_9List = new Dictionary<int, int>();
        to21_9List.Add(2560, 1080);
        to21_9List.Add(3440, 1440);
        foreach(KeyValuePair<int, int> pair in to21_9List){
            if(Util.currResolution.width == pair.Key && Util.currResolution.height == pair.Value){
                displayRatio = "21:9";
                break;
            }
        }
    }
    
    // returns current resolution if it fails to identify a supported resolution matching that string
    public static Resolution getResolutionFromString(string stringData){
        Logger.Log("running getResolutionFromString() in Util; stringData = "+stringData);
        Resolution newRes = Util.currResolution;
        bool resolutionFound = false;
        // Parses text such as "1920 x 1080 (60Hz)": everything from the first '(' on is dropped,
        // then the rest is split on 'x', so the refresh rate never takes part in the match. The
        // first supported entry with equal width and height wins, even if several refresh rates
        // share that size.
        List<int> resData = stringListToIntList(splitString(splitString(stripExcessSpaces(stringData), '(')[0], 'x'));
        // Fewer than two numbers means the string could not be read as a size, and the current
        // resolution is returned unchanged.
        if(resData.Count > 1){
            for(var h = 0; h < supportedResolutions.Count; h++){
                if(resData[0] == supportedResolutions[h].width){
                    if(resData[1] == supportedResolutions[h].height){
                        resolutionFound = true;
                        newRes = supportedResolutions[h];
                        break;
                    }
                }
            }
        }
        if(resolutionFound){
            Logger.Log("Found match: "+newRes.width +" x "+ newRes.height);
        } else{
           Logger.Log("Error: could not find a matching supported resolution! Returning existing resolution instead."); 
        }
        return newRes;
    }

    public static void setVisualQuality(string toQuality){
        if(toQuality != null && toQuality.Length > 0){
            visualQuality = toQuality;
            Logger.Log("Saved visual quality setting as "+visualQuality+" in Util");
        }
    }

    public static List<string> getVQOptions(){
        List<string> combatZoomVals = new List<string>();
        combatZoomVals.Add("Low");
        combatZoomVals.Add("Med-Low");
        combatZoomVals.Add("Medium");
        combatZoomVals.Add("High");
        return combatZoomVals;
    }

	public static void setCombatZoom(string zoomSetting){
        if(zoomSetting == "Off"){
            combatZoomOn = false;
            combatZoomAttacksOnly = false;
        } else if(zoomSetting == "Attacks Only"){
            combatZoomOn = true;
            combatZoomAttacksOnly = true;
        } else{
            combatZoomOn = true;
            combatZoomAttacksOnly = false;
        }
	}

	public static string getCombatZoom(){
        string toReturn = "On";
		if(combatZoomOn == false){
            toReturn = "Off";
        }  else if(combatZoomAttacksOnly){
            toReturn = "Attacks Only";
        }
        return toReturn;
	}

	public static List<string> getCombatZoomOptions(){
        List<string> combatZoomVals = new List<string>();
        combatZoomVals.Add("On");
        combatZoomVals.Add("Attacks Only");
        combatZoomVals.Add("Off");
        return combatZoomVals;
	}
	
    public static void setFullscreen(bool shouldBeOn){
        fullscreen = shouldBeOn;
        Screen.fullScreen = shouldBeOn;
	}
	
    public static void setResolution(Resolution newResolution){
        Logger.Log("running setResolution() in Util; setting to "+newResolution.width +" x "+newResolution.height+". fullscreen? "+fullscreen);

        // setting the resolution is expensive; calling it redundantly causes a MAJOR slowdown in load times on widescreen res
        if(Util.currResolution.width != newResolution.width
        || Util.currResolution.height != newResolution.height){
            Util.currResolution = newResolution;
            // Passes the fullscreen flag stored in Util, so setFullscreen has to run before this
            // call for a fullscreen change to take effect with it.
            Screen.SetResolution(Util.currResolution.width, Util.currResolution.height, Util.fullscreen);
            updateDisplayRatio();
        } else{
            Logger.Log("   new resolution width and height are identical to existing resolution; skipping changes!");
        }
    }

    public static void setVSync(bool shouldBeOn){
        // Turning vsync on leaves Application.targetFrameRate untouched. Unity ignores that value
        // while vSyncCount is above zero.
        if(shouldBeOn == true) {
            QualitySettings.vSyncCount = 1;
        } else {
            QualitySettings.vSyncCount = 0; // Disable v-sync
            // Turning vsync off caps the frame rate at 60 instead of leaving it unbounded.
            Application.targetFrameRate = 60;
        }
	}
	
    public static bool getVSyncState(){
        bool vals = false;
        if(QualitySettings.vSyncCount > 0){
            vals= true;
        }
        return vals;
	}

    public static void setRosters(Dictionary<int,List<int>> newRosters){
        Logger.Log("running setRosters() in Util; newRosters.Count = "+newRosters.Count);
        foreach(KeyValuePair<int,List<int>> pair in newRosters){
            Logger.Log("   roster "+pair.Key+": "+pair.Value.Count+" unique IDs");
        }
        // Stores a clone, so later changes to newRosters do not reach Util.rosters.
        rosters = cloneDictionaryIntListInt(newRosters);
    }
    
    /// <summary>
    /// Order matters here. The save slot is deleted and recorded before any state changes, and
    /// currScene is set to "Introduction" so a new game always starts from the introduction.
    /// </summary>
    public static void resetGameValues(string newCampaign, int newSaveSlot, bool nullifyItemTemplates){
        SaveLoad.deleteSavedGameFromDisk(newSaveSlot, "");
        SaveLoad.recordLastUsedSlot(newSaveSlot);

        currCampaign = newCampaign;

        currScene = "Introduction";
        // "=:0" uses the operate() format "operation:amount". setFood and setAura build the same
        // format from their two arguments.
        setDaysPassed("=:0");
        setFood("=", 0f);
        setAura("=", 0f);
        clearRosters();
        lastPersonalities = new List<string>();
        lastLifeSkills = new List<string>();
        // lastMales and lastFemales are not reset here. resetCharGenCounters clears those.
        lastClasses = new List<string>();
        lastPsyGrowths = 0;
        lastStrengthGrowths = 0;
        customSaveStringName = "";
        customSaveStringName2 = "";

        // A fresh seed for each new game, so dungeon setup differs from the previous run.
        generateSeed();
		calendarSchedule = new CalendarSchedule();
        // The skill and mood libraries are set to null rather than emptied. Anything that reads
        // them before the next load must handle null.
        skillLibrary = null;
        moodsLibrary = null;
        
		LoadLevel.persistentDialogue = null;
        LoadLevel.persistentScripts = null;
        portraitData = new List<HeadElementPositions>();
        if(nullifyItemTemplates){
            ItemGen.nullifyItemParameters();
        }
        // Both ID counters go back to -1 so that new characters and items are numbered from the
        // start again.
        UniqueID.setCharID(-1);
        UniqueID.setItemID(-1);
	}
	
    public static float getUnitMoveSpeed(){
        return unitMoveSpeed;
    }

    public static int getUnitMoveSpeedLevel(){
        return moveSpeedLvl;
    }

    public static void setDialogueSpeed(int newSpeedLevel){
        // Levels below 1 become 1. There is no upper limit.
        if(newSpeedLevel < 1){ newSpeedLevel = 1; }
        dialogueSpeed = newSpeedLevel;
    }

    public static void setUnitMoveSpeed(int newSpeedLevel){
        if(newSpeedLevel < 1){ newSpeedLevel = 1; }
        moveSpeedLvl = newSpeedLevel;
        // Speed grows linearly with level. For example, level 3 with moveSpeedCoeff 0.5 gives 1.5.
        // Level is clamped to at least 1, but there is no upper limit.
        unitMoveSpeed = newSpeedLevel * moveSpeedCoeff;
    }

    public static string getPlatform(){
        string platform = "";
        if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer){
            platform = "Mac";
        } else if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor){
            platform = "Windows";
        } else if(Application.platform == RuntimePlatform.LinuxPlayer || Application.platform == RuntimePlatform.LinuxEditor){
            platform = "Linux";    
        } else if(Application.platform == RuntimePlatform.IPhonePlayer){
            platform = "iPhone";    
        } else if(Application.platform == RuntimePlatform.Android){
            platform = "Android";    
        } else if(Application.platform == RuntimePlatform.PS4){
            platform = "PS4";    
        } else if(Application.platform == RuntimePlatform.XboxOne){
            platform = "XboxOne";    
        } else if(Application.platform == RuntimePlatform.Switch){
            platform = "Switch"; 
        } else{
            platform= "ERROR";
        }
        Logger.Log("detected platform: "+platform);
        return platform;
    }

    public static List<string> getDisplayOptions(){
        List<string> vals = new List<string>();
        for(var r = 0; r < supportedResolutions.Count; r++){
			vals.Add(getStringFromResolution(supportedResolutions[r]));
            Logger.Log("   resolution option: "+vals[vals.Count-1]);
		}
        
        return vals; // fullscreen handled on checkbox
    }
    
    public static string getStringFromResolution(Resolution res){
        // This format, "W x H (RHz)", is what getResolutionFromString parses back.
        return res.width +" x "+res.height+" ("+res.refreshRate+"Hz)";
    }

    public static List<string> getGamepads(){
        List<string> gamepads = new List<string>();
        string[] gpos = Input.GetJoystickNames();
        for(var g = 0; g < gpos.Length; g++){
            // Unity keeps empty-string slots for controllers that have been disconnected, so empty
            // names are skipped. The indexes in the log still count those empty slots.
            if(gpos[g].Length > 0){ // if controller is connected ...
                string thisName = gpos[g];
                gamepads.Add(thisName);
                Logger.Log("detected gamepad "+g+": "+thisName);
            } else{
                Logger.Log("no gamepad "+g+" detected");
            }
        }
        
        return gamepads;
    }

    public static GamepadControls updateGamepadButtonLayout(){
        gamepadControls = new GamepadControls();
        // This profile uses the same layout as the default, except that buttons 0 to 3 are rotated
        // by one position.
        if(controllerSetting == "Logitech Dual Action"){
            gamepadControls.addButton(1, "Select");
            gamepadControls.addButton(2, "Cancel");
            gamepadControls.addButton(3, "Actions");
            gamepadControls.addButton(0, "Details");
            gamepadControls.addButton(4, "Prev");
            gamepadControls.addButton(5, "Next");
            gamepadControls.addButton(6, "Share");
            gamepadControls.addButton(7, "Options");
            gamepadControls.addButton(8, "Undo");
            gamepadControls.addButton(9, "Rotate");
        } else{ // default to what works in Xbox One controller, and control's documentation (ala int 0 == button 0)
            gamepadControls.addButton(0, "Select");
            gamepadControls.addButton(1, "Cancel");
            gamepadControls.addButton(2, "Actions");
            gamepadControls.addButton(3, "Details");
            gamepadControls.addButton(4, "Prev");
            gamepadControls.addButton(5, "Next");
            gamepadControls.addButton(6, "Share");
            gamepadControls.addButton(7, "Options");
            gamepadControls.addButton(8, "Undo");
            gamepadControls.addButton(9, "Rotate");
        }
        
        // account for weird controller differences
        if(controllerSetting == "Controller (Xbox One For Windows)"){
            gamepadControls.rtJoystickHorizontal = "4th Axis";
            gamepadControls.invertRtJoystickHoriz = -1;
            gamepadControls.rtJoystickVertical = "5th Axis";
        }
        
        return gamepadControls;
    }

    public static GamepadControls getGamepadButtonLayout(){
        return gamepadControls;
    }

	public static void setControllerProfile(string setTo)
	{
        controllerSetting = setTo;
        usingGamepad = false;
        // Any profile that is not a gamepad currently reported by Input.GetJoystickNames falls
        // back to "Mouse and Keyboard", and the cursor is unlocked and shown. The stored setting
        // can therefore differ from setTo.
        if(setTo != "Mouse and Keyboard"){ // (different control scheme used for the same device)
            if(isStringInList(getGamepads(), setTo) == false){ // if gamepad option is not in available list
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
                controllerSetting = "Mouse and Keyboard";
            } else{
                // The layout is built from controllerSetting, which was already set to setTo
                // above.
                updateGamepadButtonLayout();
                usingGamepad = true;
            }
        } else{
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            controllerSetting = "Mouse and Keyboard";
        }
	}

	public static string getControllerProfile()
    {
        return controllerSetting;
	}

    public static string getUnityScene(){
        string sceneName = SceneManager.GetActiveScene().name;
        Logger.Log("running getUnityScene(); detected active scene "+sceneName);
        return sceneName;
    }

    public static string getPathForCampaignXML(string campaignName, string fileName, string inSubFolder = ""){
        string fileAddress = "";
        // Campaigns in nativeCampaignList resolve to a relative "XML/..." path with no extension
        // added. Any other name is treated as custom and resolves under Documents with backslashes
        // and ".xml" appended.
        if( ! isCampaignACustomCampaign(campaignName)){
            if(inSubFolder == ""){
                fileAddress = "XML/"+campaignName+"/"+fileName;
            } else{
                fileAddress = "XML/"+campaignName+"/"+inSubFolder+"/"+fileName;
            }
        } else{
            if(inSubFolder == ""){
                fileAddress = getCustomContentPath("Custom Campaigns/"+campaignName)+"/"+fileName+".xml";
            } else{
                fileAddress = getCustomContentPath("Custom Campaigns/"+campaignName)+"/"+inSubFolder+"/"+fileName+".xml";
            }
        }
        return fileAddress;
    }

    public static bool isCampaignACustomCampaign(string campaignName){
        return ! isStringInList(nativeCampaignList, campaignName);
    }

	public static void changeGameName(string newName)
	{
		gameName = newName;
	}
	
	public static string getGameName()
	{
		return gameName;
    }

	public static void changeVersionNum(string versionString)
	{
		versionNum = versionString;
	}

	public static string getVersionNum()
	{
		return versionNum;
    }

	public static void setAppDataPath()
	{
        appDataPath = "";
        // Drops the last folder of persistentDataPath and puts gameName in its place. For example,
        // ".../Company/Game Demo" with gameName "Game Demo" becomes ".../Company/Game", so the
        // demo and the full game share one data folder.
        List<string> folders = splitString(Application.persistentDataPath, '/');
        for(var f = 0; f < (folders.Count-1); f++){
            appDataPath+=folders[f]+"/";
        }
        appDataPath+=gameName;
        // Removes every " Demo" in the whole path, not only the one in the game name.
        appDataPath = appDataPath.Replace(" Demo", "");
		Logger.Log("gameName = "+gameName+"; set appDataPath: "+appDataPath);
    }

	public static string getAppDataPath()
	{
        return appDataPath;
    }
    
    // uses Environment.SpecialFolder.MyDocuments, and trusts this will always be there on Windows.
    public static string getCustomContentPath(string subFolder){
        // Removing " Demo" here too makes the demo and the full game share one custom-content
        // folder.
        string exeName = gameName.Replace(" Demo", "");
        string customContentPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/My Games/" + exeName + "/" + subFolder;
			
        return customContentPath;
    }
	
	public static bool isInEditor(){
		bool toReturn = false;
		if(Application.platform == RuntimePlatform.WindowsEditor){
			toReturn = true;
		} else if(Application.platform == RuntimePlatform.OSXEditor){
			toReturn = true;
		} else if(Application.platform == RuntimePlatform.LinuxEditor){
			toReturn = true;
		}
		return toReturn;
	}
	
	public static string getSystemDateAndTime()
	{
        DateTime dateTime = DateTime.Now;
        // Throws if currCulture is null or is not a culture name .NET recognises.
        CultureInfo culture = new CultureInfo(currCulture);
        return dateTime.ToString(culture);
    }
    
    public static string getSystemDate()
	{
        // Uses the short date pattern of the current thread culture. '/' is replaced so the result
        // can be used in file names. Cultures that use '.' keep it.
        return DateTime.Today.ToString("d").Replace('/', '-');
    }

    // BELOW: SERIALIZE/DESERIALIZE

    public static void setCampaign(string newCampaign){
        currCampaign = newCampaign;
        Logger.Log("running setCampaign(); currCampaign = "+currCampaign);
    }

    public static void setScene(string newScene){
        currScene = newScene;
        Logger.Log("running setScene(); currScene = "+currScene);
    }

    /// <summary>
    /// With secondString true, the value goes to the second slot and the first slot is left
    /// unchanged.
    /// </summary>
    public static void setCustomSaveString(string customStringName, bool secondString = false){// gets passed into unity load methods, so that info can be snuck past the SaveLoad function, and update save files
        if(!secondString){
            customSaveStringName = customStringName;
            Logger.Log("running setCustomSaveString(); customSaveStringName = "+customSaveStringName);
        } else{
            customSaveStringName2 = customStringName;
            Logger.Log("running setCustomSaveString(); customSaveStringName2 = "+customSaveStringName2);
        }
    }
    
    public static void setCurrRoster(int rosterNum){
        currRoster = rosterNum;
    }

    // roster methods
    public static List<int> getRoster(int rosterNum){
        Logger.Log("running getRoster() in Util; returning unique IDs for units in roster "+rosterNum);
        List<int> toReturn = new List<int>();
        // TryGetValue sets toReturn to null when the key is missing, so a new list has to be
        // assigned. The list returned on success is the stored roster itself, not a copy, so
        // changing it changes the roster.
        if(rosters.TryGetValue(rosterNum, out toReturn) == false){
            Logger.Log("   ERROR: could not find roster "+rosterNum+"!");
            toReturn = new List<int>();
        }
        return toReturn;
    }

    public static List<int> findRostersContaining(int uniqueID){
        Logger.Log("running findRostersContaining() in Util; uniqueID = "+uniqueID);

        List<int> rostersContainingUnit = new List<int>();
        foreach(KeyValuePair<int,List<int>> pair in rosters){
            if(isCharInRoster(pair.Key, uniqueID)){
                rostersContainingUnit.Add(pair.Key);
            }
        }

        return rostersContainingUnit;
    }

    public static int getRosterSize(int rosterNum){
        int toReturn = 0;
        List<int> foundRoster = new List<int>();
        // TryGetValue sets foundRoster to null when the key is missing, and the null check turns
        // that into size 0.
        rosters.TryGetValue(rosterNum, out foundRoster);
        if(foundRoster != null){
            toReturn = foundRoster.Count;
        }
        return toReturn;
    }

    public static bool isCharInRoster(int rosterNum, int uniqueID){
        bool charInRoster = false;
        // -1 is a wildcard meaning any roster. The break only leaves the inner loop, so later
        // rosters are still scanned after a match.
        if(rosterNum == -1){ // search all rosters
            
            List<int> rosterKeyList = new List<int>(rosters.Keys);
            for(var rl = 0; rl < rosterKeyList.Count; rl++){
                int thisKey = rosterKeyList[rl];
                if(rosters.ContainsKey(thisKey)){
                    for(var rnum = rosters[thisKey].Count-1; rnum >= 0; rnum--){
                        if(rosters[thisKey][rnum] == uniqueID){
                            charInRoster = true;
                            break;
                        }
                    }
                }
            }
        } else{
            if(rosters.ContainsKey(rosterNum)){
                for(var rnum = rosters[rosterNum].Count-1; rnum >= 0; rnum--){
                    if(rosters[rosterNum][rnum] == uniqueID){
                        charInRoster = true;
                        break;
                    }
                }
            }
        }
        return charInRoster;
    }

    public static void addToRoster(int rosterNum, int uniqueID){ // uniqueID != level index. uniqueID == character.csv ID; used by Loader to get reinforcement info
        Logger.Log("running addToRoster() in Util; rosterNum = "+rosterNum+", uniqueID = "+uniqueID);

        // When rosterNum is -1, the duplicate check covers all rosters, but the unit is then added
        // to a roster keyed -1.
        if(isCharInRoster(rosterNum, uniqueID) == false){ // can't be in a roster twice
            if(rosters.ContainsKey(rosterNum)){
                rosters[rosterNum].Add(uniqueID);
            } else{
                rosters.Add(rosterNum, new List<int>() {uniqueID});
            }
        }
    }

    public static void removeFromRoster(int rosterNum, int uniqueID){ // uniqueID != level index. uniqueID == character.csv ID; used by Loader to get reinforcement info
        Logger.Log("running removeFromRoster() in Util; rosterNum = "+rosterNum+", uniqueID = "+uniqueID);

        // -1 removes the unit from every roster. The loop runs backwards so RemoveAt does not skip
        // entries, and every copy of the ID is removed, not just one.
        if(rosterNum == -1){ // remove it from all rosters
            List<int> rosterKeyList = new List<int>(rosters.Keys);
            for(var rl = 0; rl < rosterKeyList.Count; rl++){
                int thisKey = rosterKeyList[rl];
                if(rosters.ContainsKey(thisKey) && rosters[thisKey].Count > 0){
                    for(var rnum = rosters[thisKey].Count-1; rnum >= 0; rnum--){
                        if(rosters[thisKey][rnum] == uniqueID){ // remove one instance of unit from roster
                            rosters[thisKey].RemoveAt(rnum);
                            Logger.Log("   successfully removed from roster "+thisKey);
                        }
                    }
                }
            }
        } else{
            if(rosters.ContainsKey(rosterNum)){
                for(var rnum = rosters[rosterNum].Count-1; rnum >= 0; rnum--){
                    if(rosters[rosterNum][rnum] == uniqueID){ // remove one instance of unit from roster
                        rosters[rosterNum].RemoveAt(rnum);
                        Logger.Log("   successfully removed from roster "+rosterNum);
                    }
                }
            }
        }
    }
    
    // shifts unit forward in a roster, instead of just appending them; useful for setting the leader in the first slot
    public static void shiftToRosterFront(int rosterNum, int uniqueID){
        Logger.Log("running shiftToRosterFront() in Util; rosterNum = "+rosterNum+", uniqueID = "+uniqueID);
        // Removing first stops the unit from appearing twice. It ends up at index 0 whether or not
        // it was already in the roster.
        removeFromRoster(rosterNum, uniqueID);
        if(rosters.ContainsKey(rosterNum)){
            rosters[rosterNum].Insert(0, uniqueID);
        } else{
            rosters.Add(rosterNum, new List<int>() {uniqueID});
        }
        Logger.Log("     unit "+uniqueID+" is now at the front of roster "+rosterNum);
    }

    // Save and Slots export roster 0; battle uses it as well. (read from Maps)
    // Stronghold uses roster 1
    // Roster 10 is used as a POW camp in tandem with convertChrValsToNPC()
    // Rosters 11 and 12 are already reserved by Loader for fallen soldiers and deployed units, respectively
    public static void clearRoster(int rosterNum){
        // A roster that does not exist is left missing rather than created empty.
        if(rosters.ContainsKey(rosterNum)){
            rosters[rosterNum] = new List<int>();
        }
    }

    public static void clearRosters(){
        rosters = new Dictionary<int, List<int>>();
    }

    public static void clearReputations(){
        reputations = new Dictionary<string, int>();
    }

    public static int setReputation(string faction, string operationStr, float amt){
        // A faction that has not been seen starts at 0 before the operation is applied.
        if(reputations.ContainsKey(faction) == false){
            reputations.Add(faction, 0);
        }
        // The float amount is turned into text for operate(), and the stored value stays an int.
        reputations[faction] = (operate(operationStr+":"+amt, reputations[faction]));
        return reputations[faction];
    }
    public static int getReputation(string faction){
        int value;
        // A faction that is missing reads as 0, and this lookup does not add it.
        reputations.TryGetValue(faction, out value);
        return value;
    }
    
    public static void clearDialogueLog(){
        dialogueLog = new List<string>();
    }

    public static void addToDialogueLog(string dialogueText){
        dialogueLog.Add(dialogueText);
    }

    public static List<string> getDialogueLog(){
        return dialogueLog;
    }

    public static void setLastPersonalities(List<string> newLastPersonalities){
        lastPersonalities = cloneStringList(newLastPersonalities);
    }

    public static void setLastLifeSkills(List<string> newLastLifeSkills){
        lastLifeSkills = cloneStringList(newLastLifeSkills);
    }

    public static void setLastClasses(List<string> newLastClasses){
        lastClasses = cloneStringList(newLastClasses);
    }

    public static void resetCharGenCounters(){
        lastPsyGrowths = 0;
        lastStrengthGrowths = 0;
        lastMales = 0;
        lastFemales = 0;
    }

    public static void updateLastPersonalities(List<Dictionary<string,string>> personalityAttributes){
        string next1 = null;
        string next2 = null;
                                
        // Only the first two attribute sets are used. Entries without a "name" key are skipped.
        if(personalityAttributes.Count > 0){
            personalityAttributes[0].TryGetValue("name", out next1);
            if(personalityAttributes.Count > 1){
                personalityAttributes[1].TryGetValue("name", out next2);
            }
        }
        
        if(next1 != null){
            Logger.Log("   added last personality: "+next1);
            lastPersonalities.Add(next1);
            // Keeps only the 12 most recent personalities, oldest first. At most two are added per
            // call, and each one trims the list separately.
            if(lastPersonalities.Count > 12){
                lastPersonalities.RemoveAt(0);
            }
        }
        if(next2 != null){
            Logger.Log("   added last personality: "+next2);
            lastPersonalities.Add(next2);
            if(lastPersonalities.Count > 12){
                lastPersonalities.RemoveAt(0);
            }
        }
    }

    public static void updateLastLifeSkills(Dictionary<string,string> lifeSkill){
        string next1 = null;
                                
        lifeSkill.TryGetValue("name", out next1);
        
        if(next1 != null){
            Logger.Log("   added last life skill: "+next1);
            lastLifeSkills.Add(next1);
            // Keeps only the 12 most recent life skills.
            if(lastLifeSkills.Count > 12){
                lastLifeSkills.RemoveAt(0);
            }
        }
    }

    public static void updateLastClasses(string className){
        if(className != null){
            Logger.Log("   added last class: "+className);
            lastClasses.Add(className);
            // Classes keep only the last 10, fewer than the 12 kept for personalities and life
            // skills.
            if(lastClasses.Count > 10){
                lastClasses.RemoveAt(0);
            }
        }
    }

/* END NON-MUTATION METHODS
   START MUTATION METHODS
   */   
    public static bool hasEnoughAura(int amt){
        bool toReturn = false;
        if(aura >= amt){
            toReturn = true;
        }
        return toReturn;
    }

    public static int setAura(string operationStr, float amt){
        aura = (operate(operationStr+":"+amt, aura));
        Logger.Log("   aura set to: "+aura);
        return aura;
    }

    public static int getPayroll(List<LoadedCharacter> loadedCharacters, int forRoster){
        int toReturn = 0;
        if(loadedCharacters != null){
            for(int i = 0; i < loadedCharacters.Count; i++){
                // The roster is checked through isCharInRoster, so forRoster -1 totals salary
                // across every roster. Characters without a "Salary" stat add nothing.
                if(isCharInRoster(forRoster, loadedCharacters[i].uniqueID) && loadedCharacters[i].stats.ContainsKey("Salary")){
                    toReturn += loadedCharacters[i].stats["Salary"];
                }
            }
        }
        return toReturn;
    }

    public static bool hasEnoughFood(int amt){
        Logger.Log("running hasEnoughFood(); "+food+" food versus "+amt+" appetite");
        bool toReturn = false;
        if(food >= amt){
            toReturn = true;
        }
        return toReturn;
    }

    public static int getAppetite(List<LoadedCharacter> loadedCharacters, int forRoster){
        int toReturn = 0;
        if(loadedCharacters != null){
            for(int i = 0; i < loadedCharacters.Count; i++){
                if(isCharInRoster(forRoster, loadedCharacters[i].uniqueID) && loadedCharacters[i].stats.ContainsKey("Appetite")){
                    toReturn += loadedCharacters[i].stats["Appetite"];
                }
            }
        }
        return toReturn;
    }

    public static bool consumeFood(List<LoadedCharacter> loadedCharacters, int forRoster){
        bool toReturn = true;
        
        // Appetite is taken from currRoster, not from the forRoster argument.
        int foodCost = getAppetite(loadedCharacters, currRoster);
        // When there is too little food, the stock is set to 0 and the method returns false. Food
        // never goes negative here.
        if(hasEnoughFood(foodCost) == false){
            toReturn = false;
            setFood("=", 0);
        } else{
            setFood("-", foodCost);
        }
        
        return toReturn;
    }
    
    public static int setFood(string operationStr, float amt){
        Logger.Log("running setFood() "+operationStr+" "+amt);
        food = (operate(operationStr+":"+amt, food));
        return food;
    }

    public static void setStartDate(int day, int month, int year){
        Logger.Log("running setStartDate() in Util!");
        startDay = day;
        startMonth = month;
        startYear = year;
        Logger.Log("   new start date = "+startMonth+"/"+startDay+"/"+startYear);
    }

    public static void setDaysInMonthAndYear(int daysInMonth){
        daysInAMonth = daysInMonth;
        // The year is always a whole number of months. For example, 30 days times the 12 month
        // names gives 360.
        daysInAYear = daysInAMonth*monthNames.Count;
    }

    public static int setDaysPassed(string operationStr){
        daysPassed = (operate(operationStr, daysPassed));
        return daysPassed;
    }

    public static int getDaysPassed(){
        return daysPassed;
    }
}
