/*
 * Saves and restores game state as binary-serialized files under the app data folder, one per
 * numbered slot, with an optional name prefix such as "BS". saveGame copies global state from
 * Util, ActionRunner and UniqueID into a SavedGame and writes it. loadGame reads that object back
 * and, if asked, pushes each value back into those globals. Every load also records the slot and
 * rewrites GameSettings.telepath, which holds the audio, display and control options plus the last
 * used slot. Per-campaign test settings use their own file, and every read goes through
 * SavedTypesBinder.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public static class SaveLoad
{
	/// <summary>
	/// Slot shown as most recently used; only recordLastUsedSlot changes it, and loadGameSettings
	/// restores it at startup.
	/// </summary>
	public static int lastUsedSaveSlot = 0;
	/// <summary>
	/// Highest slot counted as a normal save; slot 100, used while testing, lies above it on
	/// purpose.
	/// </summary>
	public static int maxSaveSlot = 99;
	
	/// <summary>
	/// Fills the given SavedGame from the current globals and replaces that slot's file. addPrefix
	/// changes only the file name, so "BS" with slot 3 is written as savedGameBS3.telepath next to
	/// the plain savedGame3.telepath.
	/// </summary>
	public static void saveGame(SavedGame gameSaveInstance, int inSaveSlot, bool isMidBattle = false, string addPrefix = "")
	{
		Logger.Log("running saveGame() in SaveLoad class; inSaveSlot = "+inSaveSlot+"; Util.currScene = "+Util.currScene);
		if (gameSaveInstance.commonInventories != null)
		{ Logger.Log("   gameSaveInstance has "+gameSaveInstance.commonInventories.Count+" common inventories"); }
		
		if (Util.testing)
		{ inSaveSlot = 100;}	//now that in testing we save/load RNG seed and other common testing stuff when appropriate, we can let savegames be saved in main slots anytime during testing (meant for balance testing flows)
		
		gameSaveInstance.saveSlotNum = inSaveSlot;
		gameSaveInstance.savedOnDayAndTime = Util.getSystemDateAndTime();
		// The custom save strings are stored only when a variable name is set; otherwise the
		// fields keep whatever the instance already held.
		if (Util.customSaveStringName != null && Util.customSaveStringName.Length > 0)
		{
			gameSaveInstance.customSaveSlotVar = Util.customSaveStringName;
			gameSaveInstance.customSaveSlotString = ActionRunner.getStringValue(Util.customSaveStringName);
		}
		if (Util.customSaveStringName2 != null && Util.customSaveStringName2.Length > 0)
		{
			gameSaveInstance.customSaveSlotVar2 = Util.customSaveStringName2;
			gameSaveInstance.customSaveSlotString2 = ActionRunner.getStringValue(Util.customSaveStringName2);
		}
		Logger.Log("   saved at time = "+gameSaveInstance.savedOnDayAndTime);
		gameSaveInstance.savedSeed = Util.getSeed();
		gameSaveInstance.campaign = Util.currCampaign;
		gameSaveInstance.scene = Util.currScene;
		gameSaveInstance.isMidBattle = isMidBattle;
		gameSaveInstance.currRoster = Util.currRoster;
		gameSaveInstance.daysPassed = Util.getDaysPassed();
		gameSaveInstance.startDay = Util.startDay;
		gameSaveInstance.startMonth = Util.startMonth;
		gameSaveInstance.startYear = Util.startYear;
		Logger.Log("     saved start date = "+gameSaveInstance.startMonth+"/"+gameSaveInstance.startDay+"/"+gameSaveInstance.startYear);
		gameSaveInstance.daysInAMonth = Util.daysInAMonth;
		gameSaveInstance.monthNames = Util.cloneStringList(Util.monthNames);
		gameSaveInstance.scheduledEvents = Util.serializeScheduledEvents();
		gameSaveInstance.weaponDurabilityOn = Util.weaponDurability;
		gameSaveInstance.ironManMode = Util.ironManMode;
		gameSaveInstance.expScaling = Util.expScaling;
		gameSaveInstance.aiHandicap = Util.aiHandicap;
		
		gameSaveInstance.aura = Util.aura;
		gameSaveInstance.food = Util.food;
		
		gameSaveInstance.lastPersonalities = Util.lastPersonalities;
		gameSaveInstance.lastLifeSkills = Util.lastLifeSkills;
		gameSaveInstance.lastClasses = Util.lastClasses;
		
		gameSaveInstance.lastUniqueCharID = UniqueID.lastCharID();
		gameSaveInstance.lastUniqueItemID = UniqueID.lastItemID();
		
		// The dictionaries are cloned and then flattened to string lists before being stored, so
		// the SavedGame holds no live reference to the global dictionaries.
		gameSaveInstance.reputations = gameSaveInstance.stringIntDictionaryToStringList(Util.cloneDictionaryStringInt(Util.reputations));
		gameSaveInstance.battleScores = gameSaveInstance.stringIntDictionaryToStringList(Util.cloneDictionaryStringInt(Util.battleScores));
		gameSaveInstance.customInts = gameSaveInstance.stringIntDictionaryToStringList(Util.cloneDictionaryStringInt(ActionRunner.customInts));
		gameSaveInstance.customStrings = gameSaveInstance.stringStringDictionaryToStringList(Util.cloneDictionaryStringString(ActionRunner.customStrings));
		gameSaveInstance.customLists = gameSaveInstance.stringStringListDictionaryToStringList(ActionRunner.customLists);
		gameSaveInstance.customAreas = gameSaveInstance.stringAreaDictionaryToStringList(ActionRunner.customAreas);
		
		// The old file for this slot and prefix is removed before the new one is written.
		deleteSavedGameFromDisk(inSaveSlot, addPrefix);
		writeSavedGameToDisk(gameSaveInstance, inSaveSlot, addPrefix);
		
		// In testing the slot is 100, which is above maxSaveSlot, so a test save never becomes the
		// last used slot.
		recordLastUsedSlot(inSaveSlot);
	}
	
	/// <summary>
	/// Ignores any slot above maxSaveSlot. Negative numbers are not filtered here.
	/// </summary>
	public static void recordLastUsedSlot(int slotNum)
	{
		if (slotNum <= maxSaveSlot)
		{
			lastUsedSaveSlot = slotNum;
			Logger.Log("   updated lastUsedSaveSlot to "+lastUsedSaveSlot);
		}
	}
	
	/// <summary>
	/// Looks only at unprefixed files for slots 0 to 99 and stops at the first one found. The bound
	/// is the literal 100, so it matches maxSaveSlot only while that stays 99.
	/// </summary>
	public static bool areThereAnySaveFiles()
	{
		bool retVal = false;
		for (int i=0; i < 100; i++)
		{
			if (File.Exists(Util.getAppDataPath()+"/savedGame"+i+".telepath")) {
				retVal = true; break;
			}
		}
		return retVal;
	}
	
	//helps us see how many entries would be on the current page when going between next/prev pages
	public static int howManySaveFiles()
	{
		// Returns the highest occupied slot plus one, or 0 when there are no saves. Empty slots
		// before a save still count. With files in slots 2 and 5, the counter reaches 3 at slot 2
		// and 3 again at slot 5, giving 6.
		int retVal = 0;
		int saveCountForPage = 0;
		for (int i=0; i <= maxSaveSlot; i++)
		{
			saveCountForPage += 1; 
			if (File.Exists(Util.getAppDataPath()+"/savedGame"+i+".telepath")) {
				retVal += saveCountForPage;	saveCountForPage = 0;
			}
		}
		return retVal;
	}
	
	/// <summary>
	/// Returns one entry per slot from startAtPos to endAtPos inclusive, with null for empty slots.
	/// This keeps list index plus startAtPos equal to the slot number. Prefixed files are not read,
	/// and the list is empty if endAtPos is below startAtPos.
	/// </summary>
	public static List<SavedGame> listSaveFiles(int startAtPos = 0, int endAtPos = 99)
	{
		List<SavedGame> retVal = new List<SavedGame>();
		for (int i=startAtPos; i <= endAtPos; i++)
		{
			if (File.Exists(Util.getAppDataPath()+"/savedGame"+i+".telepath")) {
				retVal.Add(readSavedGameFromDisk(i, ""));
			} else {
				retVal.Add(null);
			}
		}
		return retVal;
	}
	
	/// <summary>
	/// A missing file does not give null. readSavedGameFromDisk returns a new default SavedGame,
	/// which is then applied like a real save. With overwriteGlobalValues false, the globals are
	/// left alone, but the slot is still recorded and the settings are still written.
	/// </summary>
	public static SavedGame loadGame(int fromSaveSlot, bool overwriteGlobalValues = true, string addPrefix = "")
	{
		if (Util.testing)
		{ fromSaveSlot = 100;}	//now that in testing we save/load RNG seed and other common testing stuff when appropriate, we can let savegames be loaded in main slots anytime during testing (meant for balance testing flows)
		
		Logger.Log("running loadGame() in SaveLoad class, save slot "+fromSaveSlot);
		
		SavedGame returnSavedGame = readSavedGameFromDisk(fromSaveSlot, addPrefix);
		//since multiple battle starts can have the same save slot (same date) we want to fix any instance in the battle start file that was from a different one
		// in the case of following a different path of trying the same satisfying battle again (<nextScene/> taking player back to battle but different path since battle 3 results were different so battle 4 start is in different slot)
		Logger.Log("   gameSaveInstance.unityScene = "+returnSavedGame.unityScene);
		Logger.Log("   gameSaveInstance.isMidBattle = "+returnSavedGame.isMidBattle);
		Logger.Log("   gameSaveInstance.absoluteTurn = "+returnSavedGame.absoluteTurn);
		Logger.Log("   gameSaveInstance.battleStartSlotNum = "+returnSavedGame.battleStartSlotNum);
		Logger.Log("   gameSaveInstance.savedOnDayAndTime = "+returnSavedGame.savedOnDayAndTime);
		// The stored battle-start slot is corrected only for files read with the "BS" prefix, so
		// it always names the slot it was just loaded from.
		if (returnSavedGame.battleStartSlotNum != fromSaveSlot && addPrefix == "BS")
		{ returnSavedGame.battleStartSlotNum = fromSaveSlot;
		Logger.Log("   gameSaveInstance.battleStartSlotNum fixed: now "+returnSavedGame.battleStartSlotNum); }
		
		if (overwriteGlobalValues)
		{
			// A value of -1 or less leaves the current RNG seed, or the next map seed, unchanged.
			if (returnSavedGame.savedSeed > -1)
				Util.setSeed(returnSavedGame.savedSeed);
			if (returnSavedGame.mapSeed > -1)
				LoadLevel.nextMapSeed = returnSavedGame.mapSeed;
			Util.setCampaign(returnSavedGame.campaign);
			// The saved scene is applied only when no scene is active. A load made while a scene
			// is running keeps the current scene.
			if (Util.currScene == "")	//on a save Load from main menu, currScene will be blank when SaveLoad.loadGame ->
			{	//also want to let us leave currScene variable when loading previous savepoints
				Util.setScene(returnSavedGame.scene);
			}
			// The second argument picks which of the two custom save strings is set, matching
			// customSaveSlotVar and customSaveSlotVar2 on save.
			Util.setCustomSaveString(returnSavedGame.customSaveSlotVar, false);
			Util.setCustomSaveString(returnSavedGame.customSaveSlotVar2, true);
			Util.setCurrRoster(returnSavedGame.currRoster);
			returnSavedGame.deserializeRosters();
			// Days passed is sent as a string with a "=:" prefix, not as a plain number.
			Util.setDaysPassed("=:"+returnSavedGame.daysPassed);
			Util.setStartDate(returnSavedGame.startDay, returnSavedGame.startMonth, returnSavedGame.startYear);
			Util.monthNames = Util.cloneStringList(returnSavedGame.monthNames);
			Util.setDaysInMonthAndYear(returnSavedGame.daysInAMonth);
			Util.deserializeScheduledEvents(returnSavedGame.scheduledEvents);
			Util.weaponDurability = returnSavedGame.weaponDurabilityOn;
			Util.ironManMode = returnSavedGame.ironManMode;
			Util.expScaling = returnSavedGame.expScaling;
		
			Util.aiHandicap = returnSavedGame.aiHandicap;
			Util.setAura("=", returnSavedGame.aura);
			Util.setFood("=", returnSavedGame.food);
			
			Util.setLastPersonalities(returnSavedGame.lastPersonalities);
			Util.setLastLifeSkills(returnSavedGame.lastLifeSkills);
			Util.setLastClasses(returnSavedGame.lastClasses);
		
			UniqueID.setCharID(returnSavedGame.lastUniqueCharID);
			UniqueID.setItemID(returnSavedGame.lastUniqueItemID);
			
			// These replace the global dictionaries with new ones built from the stored lists
			// rather than merging into them.
			Util.battleScores = returnSavedGame.stringListToStringIntDictionary(returnSavedGame.battleScores);
			Util.reputations = returnSavedGame.stringListToStringIntDictionary(returnSavedGame.reputations);
			ActionRunner.customInts = returnSavedGame.stringListToStringIntDictionary(returnSavedGame.customInts);
			ActionRunner.customStrings = returnSavedGame.stringListToStringStringDictionary(returnSavedGame.customStrings);
			ActionRunner.customLists = returnSavedGame.stringListToStringStringListDictionary(returnSavedGame.customLists);
			ActionRunner.customAreas = returnSavedGame.stringListToStringAreaDictionary(returnSavedGame.customAreas);
			// The log lines compare the stored list sizes with the rebuilt dictionary sizes.
			if (returnSavedGame.customInts != null)
			{ Logger.Log("   found "+returnSavedGame.customInts.Count+" customInts; converted to dictionary with "+ActionRunner.customInts.Count+" ints!"); }
			if (returnSavedGame.customStrings != null)
			{ Logger.Log("   found "+returnSavedGame.customStrings.Count+" customStrings; converted to dictionary with "+ActionRunner.customStrings.Count+" strings!"); }
			if (returnSavedGame.customLists != null)
			{ Logger.Log("   found "+returnSavedGame.customLists.Count+" customLists; converted to dictionary with "+ActionRunner.customLists.Count+" List<string>s!"); }
		}
		
		
		recordLastUsedSlot(fromSaveSlot);
		saveGameSettings(); // keep this overwriting last used save slot file when game loads to minimize differences between game save paths
		
		return returnSavedGame;
	}
	
	/// <summary>
	/// Does nothing if the file is absent. The path is built the same way as in the write and read
	/// methods below, so the three must stay in step.
	/// </summary>
	public static void deleteSavedGameFromDisk(int saveSlotNum, string addPrefix = "")
	{
		string filePath = Util.getAppDataPath()+"/savedGame"+addPrefix+saveSlotNum+".telepath";
		if (File.Exists(filePath)) {
			File.Delete(filePath);
			Logger.Log("   deleted save file at filePath "+filePath);
		}
	}
	
	/// <summary>
	/// File.Create truncates any existing file. The stream is closed after serializing; if
	/// Serialize throws, Close is not reached.
	/// </summary>
	private static void writeSavedGameToDisk(SavedGame theSavedGame, int saveSlotNum, string addPrefix = "")
	{
		string filePath = Util.getAppDataPath()+"/savedGame"+addPrefix+saveSlotNum+".telepath";
		BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(filePath);
        bf.Serialize(file, theSavedGame);
        file.Close();
		Logger.Log("   wrote save file at filePath "+filePath);
	}

    /// <summary>
    /// Reads through SavedTypesBinder. If the file is absent, a new SavedGame is returned, so
    /// callers never get null from here.
    /// </summary>
    private static SavedGame readSavedGameFromDisk(int saveSlotNum, string addPrefix = "")
    {
        SavedGame returnSavedGame = new SavedGame();
        string filePath = Util.getAppDataPath()+"/savedGame"+addPrefix+saveSlotNum+".telepath";
		if (File.Exists(filePath)) {
			BinaryFormatter bf = new BinaryFormatter();
			bf.Binder = new SavedTypesBinder();
			FileStream file = File.Open(filePath, FileMode.Open);
			returnSavedGame = (SavedGame)bf.Deserialize(file);
			file.Close();
		}
        return returnSavedGame;
    }
	
	//LOADING MISC JAWN
	
	public static void saveGameSettings()
	{
		Logger.Log("running saveGameSettings() in SaveLoad");
		// Starts from a new GameSettings, so any field not set below is saved with its default.
		GameSettings gameSettingsInstance = new GameSettings();
		// Without a SoundManager player, the three volumes keep their defaults.
		if (SoundManager.player != null)
		{
			gameSettingsInstance.musicVolume = SoundManager.player.globalMusicVolume;	
			gameSettingsInstance.soundVolume = SoundManager.player.globalSoundVolume;
			gameSettingsInstance.dialogueVolume = SoundManager.player.globalDialogueVolume;
		}
		gameSettingsInstance.dialogueSpeed = Util.dialogueSpeed;
		gameSettingsInstance.unitMoveSpeed = Util.getUnitMoveSpeedLevel();
		gameSettingsInstance.showGrid = Util.battlefieldGridOn;
		gameSettingsInstance.screenEdgePanning = Util.screenEdgePanningOn;
		gameSettingsInstance.combatZoom = Util.combatZoomOn;
		gameSettingsInstance.combatZoomAttacksOnly = Util.combatZoomAttacksOnly;
		// The controller profile and display resolution are stored in the forms their Util getters
		// return; loadGameSettings passes them back to the matching setters.
		gameSettingsInstance.lastUsedControllerProfile = Util.getControllerProfile();
		gameSettingsInstance.lastDisplayResolution = Util.getStringFromResolution(Util.currResolution);
		// This is how the slot chosen by recordLastUsedSlot survives a restart.
		gameSettingsInstance.lastUsedSaveSlot = lastUsedSaveSlot;
		gameSettingsInstance.fullscreenOn = Util.fullscreen;
		gameSettingsInstance.visualQuality = Util.visualQuality;
		gameSettingsInstance.vSyncOn = Util.getVSyncState();
		gameSettingsInstance.unlocked = Util.unlocked;
		
		Logger.Log("   gameSettings.musicVolume = "+gameSettingsInstance.musicVolume+"; gameSettings.soundVolume = "+gameSettingsInstance.soundVolume+"; gameSettings.dialogueVolume = "+gameSettingsInstance.dialogueVolume);
		Logger.Log("   gameSettings.unitMoveSpeed = "+gameSettingsInstance.unitMoveSpeed+"; gameSettings.dialogueSpeed = "+gameSettingsInstance.dialogueSpeed+"; gameSettings.showGrid = "+gameSettingsInstance.showGrid+"; gameSettings.combatZoom = "+gameSettingsInstance.combatZoom);
		
		BinaryFormatter bf = new BinaryFormatter();
        // A fixed file name, overwritten on every call, including each loadGame.
        FileStream file = File.Create(Util.getAppDataPath()+"/GameSettings.telepath");
        bf.Serialize(file, gameSettingsInstance);
        file.Close();
	}
	
	public static GameSettings loadGameSettings()
	{
		Logger.Log("running loadGameSettings() in SaveLoad");
		
		// When the file is missing, the default instance is returned and no global is changed,
		// apart from the error log.
		GameSettings gameSettingsInstance = new GameSettings();
		if (File.Exists(Util.getAppDataPath()+"/GameSettings.telepath")) {
			BinaryFormatter bf = new BinaryFormatter();
			bf.Binder = new SavedTypesBinder();
			FileStream file = File.Open(Util.getAppDataPath()+"/GameSettings.telepath", FileMode.Open);
			gameSettingsInstance = (GameSettings)bf.Deserialize(file);
			file.Close();
			Logger.Log("loaded gameSettings from "+Util.getAppDataPath()+"/GameSettings.telepath");
			
			Logger.Log("   gameSettings.musicVolume = "+gameSettingsInstance.musicVolume+"; gameSettings.soundVolume = "+gameSettingsInstance.soundVolume+"; gameSettings.dialogueVolume = "+gameSettingsInstance.dialogueVolume);
			Logger.Log("   gameSettings.unitMoveSpeed = "+gameSettingsInstance.unitMoveSpeed+"; gameSettings.showGrid = "+gameSettingsInstance.showGrid+"; gameSettings.combatZoom = "+gameSettingsInstance.combatZoom+"; gameSettings.lastUsedSaveSlot = "+gameSettingsInstance.lastUsedSaveSlot);
			
			// The volumes are assigned first, and then refreshVolume is called so they take
			// effect.
			SoundManager.player.globalMusicVolume = gameSettingsInstance.musicVolume;
			SoundManager.player.globalSoundVolume = gameSettingsInstance.soundVolume;
			SoundManager.player.globalDialogueVolume = gameSettingsInstance.dialogueVolume;
			SoundManager.player.refreshVolume();
			Util.setDialogueSpeed(gameSettingsInstance.dialogueSpeed);
			Util.setUnitMoveSpeed(gameSettingsInstance.unitMoveSpeed);
			Util.battlefieldGridOn = gameSettingsInstance.showGrid;
			Util.screenEdgePanningOn = gameSettingsInstance.screenEdgePanning;
			Util.combatZoomOn = gameSettingsInstance.combatZoom;
			Util.combatZoomAttacksOnly = gameSettingsInstance.combatZoomAttacksOnly;
			Util.setControllerProfile(gameSettingsInstance.lastUsedControllerProfile);
			// below functions call each other which screws over display resolution when not in the right order
			Util.setFullscreen(gameSettingsInstance.fullscreenOn);
			// Fullscreen is set first, then vsync, then resolution.
			Util.setVSync(gameSettingsInstance.vSyncOn);
			// A null resolution string skips the resolution call and its log line.
			if (gameSettingsInstance.lastDisplayResolution != null)
			{
				Util.setResolution(Util.getResolutionFromString(gameSettingsInstance.lastDisplayResolution));
				Logger.Log("   gameSettings.fullscreenOn = "+gameSettingsInstance.fullscreenOn+"; gameSettings.vSyncOn = "+gameSettingsInstance.vSyncOn+"; gameSettings.lastDisplayResolution = "+gameSettingsInstance.lastDisplayResolution);
			}
			Util.setVisualQuality(gameSettingsInstance.visualQuality);
			// recordLastUsedSlot still drops values above maxSaveSlot, so a stored slot must fall
			// between 0 and 99 to be restored.
			if (gameSettingsInstance.lastUsedSaveSlot > -1)
			{ recordLastUsedSlot(gameSettingsInstance.lastUsedSaveSlot); }
			// After a successful load, Util.unlocked is never null; an empty list takes the place
			// of a missing one.
			if (gameSettingsInstance.unlocked != null)
			{ Util.unlocked = gameSettingsInstance.unlocked; }
			else
			{ Util.unlocked = new List<string>(); }
			
		} else {
			Logger.Log("ERROR: gameSettings does not exist at location "+Util.getAppDataPath()+"/GameSettings.telepath!");
		}
		return gameSettingsInstance;
	}
	
	
	// ================== TESTING SETTINGS ================
	
	
	public static void saveTestingSettings(string campaignName, Dictionary<int,string> testRosters, string testScripts)
	{
		// Stores test rosters and scripts per campaign; the campaign name becomes part of the file
		// name, as in "TestSettings (name).telepath".
		Logger.Log("running saveTestingSettings() in SaveLoad; campaignName = "+campaignName);
		
		TestSettings testSettingsInstance = new TestSettings();
		testSettingsInstance.saveTestRosters(testRosters);	//makes testRostersKeyValue independent copies of testRosters
		testSettingsInstance.testScripts = testScripts;
		
		BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Util.getAppDataPath()+"/TestSettings ("+campaignName+").telepath");
        bf.Serialize(file, testSettingsInstance);
        file.Close();
	}
	
	
	public static TestSettings loadTestingSettings(string campaignName)
	{
		Logger.Log("running loadTestingSettings() in SaveLoad; campaignName = "+campaignName);
		
		TestSettings testSettingsInstance = new TestSettings();
		// A missing file is logged, and an empty TestSettings is returned instead of null.
		if (File.Exists(Util.getAppDataPath()+"/TestSettings ("+campaignName+").telepath")) {
			BinaryFormatter bf = new BinaryFormatter();
			bf.Binder = new SavedTypesBinder();
			FileStream file = File.Open(Util.getAppDataPath()+"/TestSettings ("+campaignName+").telepath", FileMode.Open);
			testSettingsInstance = (TestSettings)bf.Deserialize(file);
			file.Close();
		} else {
			Logger.Log("  "+Util.getAppDataPath()+"/TestSettings ("+campaignName+").telepath not found!");
		}
		
		return testSettingsInstance;
	}
	
	// The files read above hold only these types (a SavedGame, GameSettings or TestSettings, with their
	// lists); any other type named in a file is refused before an object of it is made.
	private sealed class SavedTypesBinder : SerializationBinder
	{
		private static readonly List<System.Type> savedTypes = new List<System.Type> { typeof(SavedGame), typeof(SavedCharacter), typeof(GameSettings), typeof(TestSettings),
			typeof(List<SavedCharacter>), typeof(List<string>), typeof(List<int>) };
		
		public override System.Type BindToType(string assemblyName, string typeName)
		{
			// Type.GetType returns null for a name it cannot resolve, and null is not in the list,
			// so such a name is refused as well. The exception leaves Deserialize and reaches the
			// caller of the load method.
			System.Type savedType = System.Type.GetType(typeName+", "+assemblyName);
			if (!savedTypes.Contains(savedType))
			{ throw new SerializationException("refused type "+typeName+" in a save file"); }
			return savedType;
		}
	}
	
}
