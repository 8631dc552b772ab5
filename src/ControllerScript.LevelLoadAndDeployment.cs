using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public partial class ControllerScript : MonoBehaviour, IActionBridge {

	#region LEVEL LOADING FUNCTIONS

	/// <summary>
	/// The level is read by LoadLevel.newLevel into static fields, so the size and dialogue reads
	/// below have to come after that call.
	/// </summary>
	public void loadLevel(string sceneName){

		Logger.Log("running loadLevel() in ControllerScript");
		Logger.Log("   currCampaign = " + Util.currCampaign + "; currScene was " + Util.currScene + ", now being set to " + sceneName);
		Util.setScene(sceneName);
		LoadLevel.newLevel(Util.currCampaign, Util.currScene, false);
		// NOTE: this function does not return anything, but it does set a bunch of variables, including the battlefield size variables
		bFieldHeight = LoadLevel.levelHeight;
		bFieldWidth = LoadLevel.levelWidth;
		// maxZoomOut uses the longer side of the field: ceil(side / 3) + 1. For example, a 10x7
		// field gives ceil(3.33) + 1 = 5.
		if (bFieldHeight > bFieldWidth) {
			maxZoomOut = Mathf.CeilToInt(bFieldHeight / 3.0f) + 1; // apparently this is a one-line way to round UP to the nearest whole number (takes the literal DECIMAL and performs CEILing func on it!)
		} else {
			maxZoomOut = Mathf.CeilToInt(bFieldWidth / 3.0f) + 1; 
		}
		Logger.Log("   bFieldHeight = " + bFieldHeight + "; bFieldWidth = " + bFieldWidth + "; maxZoomOut now being set to " + maxZoomOut);
		
		// load in all the data from the new LevelDataScript!
		loadedDialogue = LoadLevel.dialogue; 
		// Removed dialogue and spawns are applied only when resuming a mid-battle save, so
		// conversations and spawns already used before the save do not come back.
		if (loadedMidBattle) {
			if (loadedDialogue != null) {
				if (removedDialogue != null) {
					Logger.Log("   found " + loadedDialogue.Count + " dialogue trees! however, " + removedDialogue.Count + " of them should be removed:");
					for (int i = 0; i < removedDialogue.Count; i++) {
						// Empty removal entries are skipped, so an empty string never matches a
						// conversation or a trigger.
						if (removedDialogue[i].Length > 0) {
							bool removedConv = false;
							// first, if this removedDialogue entry is a convID, then we can just remove it straight away; 
							for (int j = loadedDialogue.Count-1; j >= 0; j--) {
								if (loadedDialogue[j].convID == removedDialogue[i]) {
									Logger.Log("      removing " + loadedDialogue[j].convID + " from loadedDialogue");
									loadedDialogue.RemoveAt(j);
									removedConv = true;
								}
							}
							// if nothing was removed, we need to check to see if the removedDialogue entry is a trigger making it that's being removed; if it is, then we need to remove any dialogue *with that same trigger string!!*
							if (!removedConv) {
								for (int j = loadedDialogue.Count-1; j >= 0; j--) {
									string triggerString = loadedDialogue[j].trigger + "/" + loadedDialogue[j].triggerParams;
									if (triggerString == removedDialogue[i]) {
										Logger.Log("      removing " + triggerString + " from loadedDialogue");
										loadedDialogue.RemoveAt(j);
										removedConv = true;
									}
								}
							}
						}
					}
				} else {
					removedDialogue = new List<string>(); 
				}
			} else {
				Logger.Log("ERROR: loadedDialogue is null for some reason!");
				loadedDialogue = new List<Dialogue>(); 
			}

			if (removedUnitSpawns != null) {
				if (removedUnitSpawns.Count > 0) {
					for (int i = 0; i < removedUnitSpawns.Count; i++) {
						// A spawn removal entry needs at least five values to fill removeSpawn's
						// five arguments; shorter entries are ignored.
						if (removedUnitSpawns[i].Count > 4) {
							removeSpawn(removedUnitSpawns[i][0], removedUnitSpawns[i][1], removedUnitSpawns[i][2], removedUnitSpawns[i][3], removedUnitSpawns[i][4]); 
						}
					}
				}
			}
		}

		loadedScripts = LoadLevel.scripts; 
		// Conditions, armies and objectives are built from level data only for a fresh load; on a
		// mid-battle resume they are taken from the save. Conditions are appended, so running this
		// twice would duplicate them.
		if (!loadedMidBattle) {
			if (LoadLevel.rawConditions != null) {
				for (int i = 0; i < LoadLevel.rawConditions.Count; i++) {
					string replacedText = Util.processText(LoadLevel.rawConditions[i], new DialogueInfo(), false, loadedCharacters, false);
					conditions.Add(Util.convertStringToCondition(replacedText));
				}				
			}
			Logger.Log("   conditions.Count = " + conditions.Count);

			if (LoadLevel.armies != null) {
				if (LoadLevel.armies.Count > 0) {
					armyInfo = LoadLevel.armies;
				} else {
					// An empty armies list falls back to two default armies. A null list leaves
					// armyInfo as it was.
					armyInfo = Util.getDefaultArmyInfo(2);
				}
			}
			objectives = LoadLevel.objectives; 
			// NOTE: starting UnitDataScript is now loaded directly into loadedCharacters; actual UnitData game objects will be generated AFTER loading is complete and only when the player selects to start a new game...
		}
	}

	#endregion



	#region SCENE TRANSITIONS

	public void setNextScene(string sceneName) {
        Logger.Log("running setNextScene() in ControllerScript; sceneName = " + sceneName);
		nextSceneName = sceneName; 
	}

	public void nextScene() {
		Logger.Log("running nextScene() in ControllerScript!");
		if (nextSceneName != null) {
			Logger.Log("   nextSceneName = " + nextSceneName);
			newScene(nextSceneName);
		} else {
			Logger.Log("   ERROR: nextSceneName is null!");
			// A missing next scene is treated as the empty-name case and returns to the menu.
			newScene(""); // failsafe against crashes when nextSceneName is not set...
		}
	}

	public void newScene(string sceneName) {
        Logger.Log("running newScene() in ControllerScript; sceneName = " + sceneName);

		// Set first so an auto-save taking place during the scene change does not save characters
		// for the next level.
		endingScene = true; // fixes bug when battle ends but new level is loading, preventing auto-save, that would copy the wrong battlefieldScript characters (instead copies the ones that were going to be created in the next level!)

		// An empty name means there is no next scene. It goes to the title screen, or to the
		// campaign editor while testing, and no save is made.
		if (sceneName == "") { // no scene specified; returning to Title Screen menu (or Campaign Editor if testing==true) 
			// no save game is being requested; return to Title Screen
			if (!Util.testing) {
				SceneManager.LoadScene("Title Screen");
			} else {
				SceneManager.LoadScene("Campaign Editor");
			}
		} else { // new scene specified
			hideTurnBox();
			hideActionsMenu();
			textOverlay.SetActive(false); // hide textOverlay if it is currently showing (really just for convenience in testing, so no need to manually hide after dialogue in previous scene!)
			if (dialogueActive) {
				hideDialogueMenu();
				clearTalkingSymbols(false);
			}
			Util.setScene(sceneName); // set currScene in Util to the scene name

			string unityScene = LoadLevel.getSceneType(Util.currCampaign, sceneName); // load in what type of scene this is: Cutscene, Viewer, or Battle 
			Logger.Log("   sceneType = " + unityScene);

			// An unknown scene ("NOT FOUND") does nothing at all: no save, no fade, and the scene
			// name has already been changed in Util.
			if (unityScene != "NOT FOUND") {
				bool createSaveGame = LoadLevel.getSceneSaveability(Util.currCampaign, sceneName);
				if (createSaveGame) {
					// The seed is regenerated before saving, so the saved game stores the new
					// seed.
					Util.generateSeed(); 
					List<int> saveArmies = new List<int>(); 
					saveArmies.Add(mainPlayerArmy); 
					saveGame(saveArmies, unityScene, true);
				}
				changeCursor("Hourglass");
				faderScript.fadeOut(sceneName, unityScene, createSaveGame); // fadeOut() calls SaveLoad.loadLevelFromCampaignData(), and then loadLevel() above is called from LevelDataScript once it has been created
			}
		}
	}

	#endregion



	#region AUDIO CONTROLS

	public void startBabble(string voiceSet, float voicePitch) {
		// An empty voiceSet or a non-positive pitch keeps the current babbler, but babble still
		// starts.
		if (voiceSet.Length > 0 && voicePitch > 0.0f) {
			babbleScript.setNewBabbler(voiceSet, voicePitch); 
		}
		babbleScript.initiateBabble(); 
		dialogueMenuScript.initiatedBabbleThisBranch = true; 
	}

	public bool startBabbleForChar(string speakerName) {
		bool foundCharAndStartedBabble = false; 
		LoadedCharacter character = getUnitDataFromName(speakerName, null); // null means we don't care which roster this character is on!! 
		// getUnitDataFromName returns a placeholder with category "Not Found" instead of null when
		// no character matches.
		if (character.category != "Not Found") {
			babbleScript.setNewBabbler(character.voiceSet, character.voicePitch); 
			babbleScript.initiateBabble(); 
			foundCharAndStartedBabble = true; 
		}
		return foundCharAndStartedBabble; 
	}

	public void clearBabbler() {
		babbleScript.clearBabbler(); 
	}

	public void stopBabble() {
		babbleScript.stopBabble(); 
	}

	public void playDialogue(string soundName) {
        if (SoundManager.player != null) {
            SoundManager.player.playDialogue(soundName, null, null, 8f); // using default sound pitch and fadeRate = 8f parameters
        }
	}

	public void fadeDialogue(float specifyFadeRate = 8.0f) {
        if (SoundManager.player != null) {
            SoundManager.player.fadeDialogue(0.0f, specifyFadeRate); // hard-coded targetVol = 0.0f!
        }
	}

	public void playSound(string soundName) {
        if (SoundManager.player != null) {
            SoundManager.player.playSound(soundName, null); 
        }
	}

	public void playLoop(string soundName) {
        if (SoundManager.player != null) {
            SoundManager.player.playLoop(soundName, null, false); 
        }
	}

	public void playMusic(string trackName) {
        if (SoundManager.player != null) {
            SoundManager.player.playMusic(trackName, null);
            // resumeMusic is recorded only when the sound player exists.
            resumeMusic = trackName; 
        }
	}

	public void crossFadeMusic(float fadeRate, string trackName) {
        if (SoundManager.player != null) {
            SoundManager.player.crossFadeMusic(fadeRate, trackName); 
        }
	}

	public void setLevelMusic(string trackName) {
		levelMusic = trackName; 
	}

	#endregion



	#region SAVE & LOAD FUNCTIONS

    public void showSaveGameMenu() {
		// The seed is regenerated at most once per turn, so opening the save menu again does not
		// change randomness that has already been given out.
		if (!regeneratedSeedThisTurn) {
			Util.generateSeed();
			regeneratedSeedThisTurn = true; 
		}
		saveMenuScript.passData(this, null); 
	}

	public void clickedSaveGame() {
		// 	uses mainPlayerArmy as the only army name to save to the save file...
		List<int> saveArmies = new List<int>();
		saveArmies.Add(mainPlayerArmy); 
		saveGame(saveArmies, "Battle", false);
		turnBox.hideSaveButton(); // hide saveButton since we've already clicked it once on this turn! 
	} 

	void deleteSavedGame() {
		Logger.Log("running deleteSavedGame() in ControllerScript; lastUsedSaveSlot = " + SaveLoad.lastUsedSaveSlot);
		SaveLoad.deleteSavedGameFromDisk(SaveLoad.lastUsedSaveSlot, ""); 
		SaveLoad.deleteSavedGameFromDisk(SaveLoad.lastUsedSaveSlot, "BS"); // delete any Battle Start auto-save in corresponding BS file 
	}

	/// <summary>
	/// Characters are collected in priority order: battlefield removed units, then the live
	/// battlefield army, then saveCharacters, then loadedCharacters. alreadySaved holds uniqueIDs
	/// so each ID is written once, and the first source that has it wins.
	/// </summary>
	public void saveGame(List<int> saveArmies, string unityScene, bool endingScene) { // added extra parameter to specify whether or not this is an ending save, to fix bug when battle ends on last turn of round (new game saved but because armyTurn >= armyInfo.Count, it would load in the wrong armies for the first new armyTurn in the new game, inappropriately loading in ArmyInfoDefault director, etc.)
		// NOTE: saveGame is also called every time a battle is won...  at that point, even though the battlefieldScript still hasn't been destroyed, all the "alive" chars are now considered to be on the PlayerAgent & are saved accordingly (instead of on the next CutsceneScript)!
        Logger.Log("running saveGame() in ControllerScript; unityScene = " + unityScene + "; lastUsedSaveSlot = " + SaveLoad.lastUsedSaveSlot);
		List<SavedCharacter> saveChars = new List<SavedCharacter>(); // prepare for all the saved characters right after the scene argument...  
		List<int> alreadySaved = new List<int>(); 

		// 1. saving from active BattlefieldScript (spawned actors!)
		if (battlefieldScript != null) {
			foreach (int selArmy in saveArmies) {
				foreach (LoadedCharacter conCh in battlefieldScript.removedUnits) { 
					if (conCh.unitArmy == selArmy) { 
						Logger.Log("saving " + conCh.getName() + ", level " + conCh.getLevel() + ", ID " + conCh.uniqueID + " from battlefield removed units"); 
						saveChars.Add(Util.convertLoadedCharacterToSavedCharacter(conCh)); 
						alreadySaved.Add(conCh.uniqueID); 
					}
				}
				foreach (LoadedCharacter conCh in battlefieldScript.getPlayerArmy(selArmy, true, false)) { 
					if (!Util.isIntInList(alreadySaved, conCh.uniqueID)) {
						Logger.Log("saving " + conCh.getName() + ", level " + conCh.getLevel() + ", ID " + conCh.uniqueID + " from battlefield player army"); 
						saveChars.Add(Util.convertLoadedCharacterToSavedCharacter(conCh)); 
						alreadySaved.Add(conCh.uniqueID); 
					}
				}
			}
		}

		// 2. saving from saveCharacters array 
		for (int i = 0; i < saveCharacters.Count; i++) {
			if (!Util.isIntInList(alreadySaved, saveCharacters[i].uniqueID)) {
				Logger.Log("saving " + saveCharacters[i].getName() + ", level " + saveCharacters[i].getLevel() + ", ID " + saveCharacters[i].uniqueID + " from saveCharacters"); 
				saveChars.Add(Util.convertLoadedCharacterToSavedCharacter(saveCharacters[i]));
				alreadySaved.Add(saveCharacters[i].uniqueID); 
			}
		}

		// 3. lastly, we save all the remaining units from the loadedCharacters array; hopefully, all the chars on the battlefield were already loaded into either saveCharacters, at the start of this current battle... or later, into battlefieldScript.removedUnits as they were defeated on this battlefield, or from their army rosters (PlayerAgent.player.grayerArmy, etc.)
		for (int i = 0; i < loadedCharacters.Count; i++) {
			if (!Util.isIntInList(alreadySaved, loadedCharacters[i].uniqueID)) {
				Logger.Log("saving " + loadedCharacters[i].getName() + ", level " + loadedCharacters[i].getLevel() + ", ID " + loadedCharacters[i].uniqueID + " from loadedCharacters"); 
				// NOTE: at this point, unnecessary characters from previous battles will be saved erroneously, such as lvl. 4 Merc and Veteran units from our past battles, that have already unlocked new chars and will overwrite them in the next .resume method (such as lvl. 0 Swordsman, etc)
				saveChars.Add(Util.convertLoadedCharacterToSavedCharacter(loadedCharacters[i]));
			}
		}

		SavedGame saveData = new SavedGame();
		saveData.unityScene = unityScene;
		saveData.addSavedCharacters(saveChars); 
		saveData.saveRosters(Util.rosters); 
		saveData.saveCommonInventories(commonInventories); 

		// variables to store data for Battle Scene loads...
		bool loadingMidBattle = false; 
		// A save counts as mid-battle only after at least one turn, while no army has won
		// (winningArmy is -1), and when this is not an end-of-scene save. Only then are turn
		// state, map seed, holds, reticles and battle units written.
		if (absoluteTurn > 0 && winningArmy == -1 && !endingScene) {
			Logger.Log("DETECTED mid-battle save! preparing to save turn info and all unit data; currMapSeed = " + currMapSeed + "; current levelMusic = " + levelMusic);
			loadingMidBattle = true; 
			saveData.mapSeed = currMapSeed; 
			// A mid-battle save stores absoluteTurn minus one because it is taken at the end of a
			// turn; loading increments it back. For example, a save on turn 7 stores 6.
			saveData.absoluteTurn = absoluteTurn-1; // subtract 1, since we are saving the game at the END of a turn (by convention the absoluteTurn# should be 1 less than what it currently is, so that when it is loaded and incremented, things proceed smoothly) 
			saveData.moveTurn = previousMoveTurn; 
			saveData.currArmyNum = previousArmyNum; 
			saveData.roundsPassed = roundsPassed; 
			// If the finished move turn equals armyInfo.Count, the last army in the round has just
			// moved, so roundsPassed is decreased by one. The next loaded turn then starts a new
			// round instead of counting that round twice.
			if (previousMoveTurn == armyInfo.Count) {
				saveData.roundsPassed--; // if we just completed the last move turn with the last army array entry, then we want to subtract 1 from roundsPassed, to make it appropriate when the new game is loaded (since the next turn coming up will be the FIRST turn of a NEW ROUND)
			}
			saveData.winMorale = moraleForVictory; 
			saveData.lossMorale = moraleForLoss; 
			saveData.winAura = auraForVictory; 
			saveData.lossAura = defeatFraction; 
			saveData.music = levelMusic; 
			if (SoundManager.player != null) {
				saveData.soundLoops = SoundManager.player.activeLoops; // a lot of the time, both dynamic and static & both North & South WindSources will by engaged simultaneously!
				Logger.Log("   saving SoundManager activeLoops (" + Util.concatenateStringList(SoundManager.player.activeLoops, ",", true, 0) + ") as " + saveData.soundLoops);
			}

			saveData.armyInfo = saveData.armyInfoToStringList(armyInfo); 

			saveData.objectiveReticles = battlefieldScript.serializeObjectiveReticles(); 
			saveData.holds = battlefieldScript.serializeAllHolds();

			saveData.removedSpawns = saveData.listListStringToStringList(removedUnitSpawns); 
			saveData.removedConvs = Util.cloneStringList(removedDialogue); 
			saveData.activeObjectives = Util.cloneStringList(objectives); 
			saveData.activeConditions = new List<string>(); // reset as empty, to save changes in conditions status...!
			for (int i = 0; i < conditions.Count; i++) {
				saveData.activeConditions.Add(Util.convertConditionToString(conditions[i]));
			}

			Logger.Log("   saving absoluteTurn as " + saveData.absoluteTurn);
			Logger.Log("   saving moveTurn as " + saveData.moveTurn);
			Logger.Log("   saving currArmyNum as " + saveData.currArmyNum);
			Logger.Log("   saving roundsPassed as " + saveData.roundsPassed); 
			Logger.Log("   saving currMapSeed as " + saveData.mapSeed);
			Logger.Log("   saving " + saveData.activeConditions.Count + " active Conditions"); 
			saveData.addBattleCharacters(battlefieldScript.getAllUnits()); 
		}

		// set battle start slot... (for each new Battle, use currSaveSlot as new battleStartSlot num!)
		if (unityScene == "Battle") {
			// A new battle's first save becomes its battle-start slot. It is written twice: a
			// clone to the "BS" file, then the normal save below. Later mid-battle saves reuse
			// battleStartSlot so both point to the same start file.
			if (!loadingMidBattle) {
				// basically, the basic .save() methods have been called, but the loadingMidBattle variables won't be added... meaning this is a new battle and an initial save file
				saveData.battleStartSlotNum = SaveLoad.lastUsedSaveSlot;
				battleStartSlot = saveData.battleStartSlotNum; 
				SaveLoad.saveGame(Util.cloneSavedGame(saveData), saveData.battleStartSlotNum, loadingMidBattle, "BS"); 
			} else {
				// an update save file for current battle, so just reuse the old battleStartSlot number
				saveData.battleStartSlotNum = battleStartSlot; 
			}
		}
		Logger.Log("   saving battleStartSlotNum as " + saveData.battleStartSlotNum);
		SaveLoad.saveGame(saveData, SaveLoad.lastUsedSaveSlot, loadingMidBattle, ""); 
	}

	public void loadGame(int selectedSaveFile, bool resetLastUsedSlot = true, string addPrefix = "") {

		// A negative slot means nothing was selected and plays the error sound.
		if (selectedSaveFile > -1) {
			Logger.Log("Loading game from slot " + selectedSaveFile + "; addPrefix = " + addPrefix + "; resetLastUsedSlot = " + resetLastUsedSlot); 
			// Blocks the auto-save while the loaded game replaces this scene.
			endingScene = true;
			changeCursor("Hourglass"); 
			if (resetLastUsedSlot) {
				SaveLoad.recordLastUsedSlot(selectedSaveFile);
			}
			SavedGame editParams = SaveLoad.loadGame(selectedSaveFile, true, addPrefix); 
			// The prefix stays in Util so later loads read from the same file set, for example the
			// "BS" battle-start files.
			Util.loadingPrefix = addPrefix; 
			playSound("menuSelect"); 
			faderScript.fadeOut(editParams.scene, editParams.unityScene, false); // load the game immediately after fading out... 
			menuNavigator.acceptInputs = false; // block inputs from being sent! 
		} else {
			playSound("menuError"); 
		}
 	}

	public List<LoadedCharacter> getSavedChars() {
		return saveCharacters; 
	}

	#endregion



	#region BATTLEFIELD & DEPLOYMENT FUNCTIONS

	void addBattlefield(List<LoadedCharacter> battleCharacters) { // previously: createUnits()
		Logger.Log("running addBattlefield() in ControllerScript"); 
        battlefieldInstance = Instantiate(Resources.Load("Battlefield"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject; 
        battlefieldScript = battlefieldInstance.GetComponent<BattlefieldScript>();
		List<int> deployArmyNums = new List<int>(); 
		for (int i = 0; i < deploymentConditions.Count; i++) {
			deployArmyNums.Add(deploymentConditions[i].forArmy); 
		}
        if (battlefieldScript != null) {
            battlefieldScript.passData(battlefieldInstance, controller, computerBrain, bFieldWidth, bFieldHeight, spaceSize, elevHeightUnit); 
			List<BattleSpace> lvlTerrain = LoadLevel.terrain; 
			// For procedurally generated levels, the map size comes from ProcGenInfo and replaces
			// the values set in loadLevel. The map seed is the saved one on a mid-battle load, else
			// ProcGenInfo's, and -1 draws a fresh one. Each ranged setting is picked with
			// ChooseFromRange from the map seed. The seed is stored so a mid-battle save can rebuild
			// the same map.
			if (LoadLevel.procGenLevel) { // data from PGLevelDataScript objects... 
				ProcGenInfo pgInfo = LoadLevel.procGenInfo; 
				bFieldWidth = pgInfo.mapWidth;
				bFieldHeight = pgInfo.mapHeight;  
				currMapSeed = loadedMidBattle ? LoadLevel.nextMapSeed : pgInfo.seed;  
				if (currMapSeed == -1) currMapSeed = Util.getRandomInt(0, int.MaxValue);
				int gameSeed = Util.getSeed();
				Util.setSeed(currMapSeed);
				int hazardFreq = pgInfo.hazardFreq.ChooseFromRange();
				int hazardArea = pgInfo.hazardArea.ChooseFromRange();
				int maxElev = pgInfo.maxElev.ChooseFromRange();
				int elevSmoothing = pgInfo.elevSmoothing.ChooseFromRange();
				int deploymentSpawns = pgInfo.deploymentSpawns.ChooseFromRange();
				Util.setSeed(gameSeed);
				lvlTerrain = 
					battlefieldScript.randomizeMap(battleGenerator, armyInfo, currMapSeed, pgInfo.mapWidth, pgInfo.mapHeight, pgInfo.genLogic, pgInfo.tilesets, pgInfo.hazardSets, hazardFreq, hazardArea, maxElev, elevSmoothing, deploymentSpawns, pgInfo.deploymentArmy, pgInfo.objectsToGenerate, pgInfo.armiesToGenerate, loadedMidBattle);  
			}
			// build static battlefield tiles 
			battlefieldScript.buildBattlefield(lvlTerrain); 

            // generate deployment units and place on field, with random spawn locations...
			if (!loadedMidBattle) {
				battlefieldScript.populateBattlefield(loadedCharacters, 0, deployArmyNums, armyInfo);
			} else {
				Logger.Log("THIS IS A MID-BATTLE SAVE; REPOPULATING BATTLEFIELD FROM SNAPSHOT");
				// On resume, units come from the saved snapshot instead of random deployment, and
				// the first turn counts as already started.
				battlefieldScript.startedFirstTurn = true; 
				battlefieldScript.repopulateLoadedBattle(battleCharacters);
				battlefieldScript.deserializeHolds(loadedHolds); 
				for (int i = 0; i < loadedObjectiveReticles.Count; i++) {
					battlefieldScript.placeObjectiveTile(loadedObjectiveReticles[i][0], loadedObjectiveReticles[i][1]);
				}
			}

			battlefieldScript.addLights(LoadLevel.lights); 
			battlefieldScript.updateFogOfWar(getArmyInfo(currArmyNum).isHuman);
			// finally, pass down Main Camera to battlefieldScript!
			mainCamera.GetComponent<MainCameraScript>().passData(battlefieldInstance);
			// Camera bounds need the battlefield instance passed to the camera first.
			positionStartingCamera();

			// re-save all army names now that everything has been loaded in successfully and we can fill in any variable(s) in the name strings...!!   (currently, $MAINARMYNAME$)
			for (int i = 0; i < armyInfo.Count; i++) {
				armyInfo[i].armyName = Util.processText(armyInfo[i].armyName, new DialogueInfo(), false, battlefieldScript.getAllUnits(), false);
			}
		}
	}

	public void updateTerrainInspector(BattleSpace spaceInfo, List<int> coords, int bridgeElev) {
		bool coordsHaveChanged = false;
		// The inspector redraws only when a position with at least two coordinates differs from
		// the last one shown. Fewer than two coordinates never cause a redraw.
		if (coords.Count > 1) {
			if (terrainInspector.lastCoords.Count < 2) {
				coordsHaveChanged = true; 
			} else if (coords[0] != terrainInspector.lastCoords[0] || coords[1] != terrainInspector.lastCoords[1]) {
				coordsHaveChanged = true; 
			}
		}
		if (coordsHaveChanged) {
			terrainInspector.show(); 
			string description = spaceInfo.description; 
			int elevation = spaceInfo.elevation; 
			// A bridge elevation of zero or more replaces the tile's description and elevation.
			if (bridgeElev > -1) {
				description = "Bridge"; 
				elevation = bridgeElev; 
			}
			// Fog-covered tiles show placeholders so hidden terrain is not revealed.
			if (!spaceInfo.fogCovered) {
				terrainInspector.setText(description, coords, elevation, spaceInfo.damage, spaceInfo.element, spaceInfo.getStatModifiers());
			} else {
				terrainInspector.setText("???", coords, 0, 0, "???", new List<SpaceStatMod>());
			}
		} 
	}

	public void toggleTerrainInspector() {
		showTerrainInspector = !showTerrainInspector;
		battlefieldScript.showTerrainInspector = showTerrainInspector; // tell battlefieldScript to draw highlighting around tiles based on the elevation changes in orthogonal directions...
		Logger.Log("running toggleTerrainInspector() in ControllerScript; showTerrainInspector = " + showTerrainInspector);
		if (showTerrainInspector) {
			terrainInspector.show(); 
			terrainInspector.setText("Terrain Type", new List<int>(), 0, 0, null, new List<SpaceStatMod>()); 
		} else {
			terrainInspector.hide(); 
		}
	}

	void createDeploymentScreen() { // previously: showDeploymentMenu() 
		resetTimeOutTimer(); 
		hideActionsMenu(); 
		// nowDeploying starts at -1, so the first call moves it to index 0. Each later call moves
		// on to the next deployment condition.
		nowDeploying++;
		// The bounds are computed before deployment tiles are placed, so the default view is
		// centred; panCamToCoords then moves it toward the deploying army.
		calculateCamBounds(false); // we want to get the camera bounds BEFORE placeDeploymentTiles() is called; in this way the default camera pos will be centered on the middle of the board; then it is pulled back toward the Deploying Army's quadrant using panCamToCoords() below...

		int deployingArmy = deploymentConditions[nowDeploying].forArmy; 
		int usingRoster = getUsingRosterForArmy(deployingArmy); // this is how we know whether this must/may deploy Human or Computer units!
		string armyColorName = getArmyInfo(deployingArmy).colorName; 
		// check if there is a music change for deployment... 
		if (deploymentConditions[nowDeploying].stringData.Count > 0) {
			Logger.Log("   deployment music detected! " + deploymentConditions[nowDeploying].stringData[0]); 
			playMusic(deploymentConditions[nowDeploying].stringData[0]);
		}
		// placeDeploymentTiles() places but does not return List<Deploy>
		List<int> deployCoords = Util.averageCoords(battlefieldScript.placeDeploymentTiles(deployingArmy, armyColorName)); 
		panCamToCoords(deployCoords[1], deployCoords[0], -0.50f, 0, 1f); // argument 1 = x column #, argument 2 = = y row #
		deploymentScript.passData(
			deployingArmy, 
			usingRoster, 
			getUnitsFromRoster(usingRoster, loadedCharacters, false),  // add TRUE as 3rd parameter to prevent adding a recall btn
			getUnitsToProtect(deployingArmy), 
			armyColorName, 
			battlefieldScript
		); 
		deploymentScript.setText(getArmyInfo(deployingArmy).armyName + " Deployment", "Click a character to select them for deployment.");
		switchToMenu("Deployment Menu"); 
	}

	
	public void switchToMenu(string menuName, string jumpToElement="") {
		// --NOTE: menuNavigator.switchToMenu() intelligently handles the situation when the menu is already open & doesn't switch to a menu that is already in focus, but DOES check to see if there is a jumpToElement arg...
		// need to stop all padNav executors first...
		if (padNavExecutors.Count > 0) {
            for (int i = 0; i < padNavExecutors.Count; i++) {
				StopCoroutine(padNavExecutors[i]); 
			}
			padNavExecutors = new List<Coroutine>(); 
		}

		bool switchedMenu = menuNavigator.switchToMenu(menuName, false); 
		// The jump happens only when the menu really changed.
		if (switchedMenu && jumpToElement.Length > 0) {
			menuNavigator.jumpToMenuElement(jumpToElement);
		}
		// clear movePath when leaving Battle Menu for ANY other menus!  (when switching back, we want to see everything Colored Red again...
		if (menuName != "Battle") {
			battlefieldScript.clearMovePath(); 
		}
	}

	public void deployedUnit(LoadedCharacter unitData) {
		Logger.Log("running deployedUnit() in ControllerScript"); 
		resetTimeOutTimer(); 
		deploymentScript.deployedUnit(unitData.uniqueID); // add character to DeploymentScreenScript's list of deployedCharacters (uniqueID list)
		deploymentScript.setText(null, unitData.getName() + " deployed!");
		playSound("menuClick"); 

		// for gamepad nav only...
		if (usingGamepad()) {
			switchToMenu("Deployment Menu"); 
			battlefieldScript.hideSelector();
		}
	}

	public void recalledUnit(LoadedCharacter unitData) {
		if (unitData != null) {
			Logger.Log("running recalledUnit() in ControllerScript"); 
			resetTimeOutTimer();
			deploymentScript.setText(null, unitData.getName() + " recalled!");
			deploymentScript.recalledUnit(unitData.uniqueID); // remove character from Dep.Script's list of deployedCharacters 
			playSound("menuClick"); 
		}
	}

	// NEW swapping functions duo to accomodate most recent coding structure and how deploynment script works with clicking on characters...
	public void swapUnits(LoadedCharacter swapInUnit, LoadedCharacter swapOutUnit) {
		Logger.Log("running swapUnits() in ControllerScript"); 
		resetTimeOutTimer();

		// recall one if one has been selected for recalling...
		if (swapOutUnit != null) {
			deploymentScript.recalledUnit(swapOutUnit.uniqueID); // remove character from Dep.Script's list of deployedCharacters 
		}
		
		// then, swap the new one in
		deploymentScript.deployedUnit(swapInUnit.uniqueID);
		deploymentScript.setText(null, swapInUnit.getName() + " deployed!");
		playSound("menuClick"); 

		// for gamepad nav only...
		if (usingGamepad()) {
			switchToMenu("Deployment Menu"); 
			battlefieldScript.hideSelector();
		}
	}

	public void deploymentMsg(string msgText) {
		deploymentScript.setText(null, msgText); // set deployment message (shown in white until user selects a character)
	}

	public void recallUnitMode(){
		battlefieldScript.changeDeployingUnit(null); 
		playSound("menuClick"); 
	}

	public void showFinishDeploymentYesNoWindow() {
		finishDeploymentYesNoWindowCG.alpha = 1;
		finishDeploymentYesNoWindowCG.interactable = true;
		finishDeploymentYesNoWindowCG.blocksRaycasts = true; 
		if (usingGamepad()) {
			switchToMenu("Finish Deployment YesNo Menu");
		}
	}

	public void hideFinishDeploymentYesNoWindow() {
		finishDeploymentYesNoWindowCG.alpha = 0;
		finishDeploymentYesNoWindowCG.interactable = false;
		finishDeploymentYesNoWindowCG.blocksRaycasts = false; 
		if (usingGamepad()) {
			switchToMenu("Deployment Menu"); 
		}
	}

	public void finishDeployment(bool warnIfUndeployedChars) {
		Logger.Log("running finishDeployment() in ControllerScript"); 
		resetTimeOutTimer();

		int numDeployed = battlefieldScript.getNumOfCharsDeployed(); 
		deploymentScript.setNumDeployed(numDeployed); 
		int numDepTiles = battlefieldScript.getNumOfDeploymentTiles(); 
		// At least one unit must be deployed unless there are no deployment tiles at all.
		if (deploymentScript.numDeployed > 0) {
			// Check to see if Chars to Protect are deployed...
			int deployingArmy = deploymentConditions[nowDeploying].forArmy; 
			// first, we take the conditions list and find ONLY the conditions which are related to the army currently deploying and pull out the args (displayNames) for those conditions; these displayNames will be the ONLY names we need to check against the actual deployed charactersto see if all required units have been properly deployed...
			List<string> mustProtect = new List<string>(); 
			Logger.Log("  checking " + conditions.Count + " conditions for Protect Char w/r/t deploying army");
			foreach (Condition checkCon in conditions) {
				if (checkCon.name == "Protect Char" && checkCon.forArmy == deployingArmy) {
					Logger.Log("  Protect Char for army " + checkCon.forArmy + ": " + checkCon.stringData[0]); 
					// Only protected characters who are in this roster's deployable list are
					// required, so units that cannot be deployed here never block the end of
					// deployment.
					if (Util.isStringInList(deploymentScript.getNamesOfDeployableUnits(), checkCon.stringData[0])) {
						mustProtect.Add(checkCon.stringData[0]); 
					}
				}
			}
			// at this point, mustProtect contains all the displayNames that are specific to the deployingArmy...  therefore, running areCharsDeployed() below will only return character names that haven't been deployed when they should have been and which are on allies that don't appear on the battlefield currently, but might have in an appropriate level...
			List<string> notDeployedChars =	battlefieldScript.areCharsDeployed(deployingArmy, mustProtect);
			if (notDeployedChars.Count == 0) {
				// if number of Deployed chars is lower than total number of deployment tiles, then give player warning and allow them to continue without deploying full team; if they have deployed all chars already, then don't check for remaining deployment tiles; just end the Deployment...
				int undeployedChars = deploymentScript.getNumOfUnitsNotDeployed(); 
				// can only warn if undeployedChars > 0; e.g., if there are more deployment squares than deployeable characters, we don't need to warn the player that they are not deploying full team, because there are no more units left in the roster to deploy!!  
				Logger.Log("   warnIfUndeployedChars = " + warnIfUndeployedChars + "; " + numDeployed + " units deployed; " + numDepTiles + " deployment tiles; " + undeployedChars + " units not deployed"); 
				
				// The warning is skipped when it is turned off, when no units are left to deploy,
				// or when every tile is filled.
				if (!warnIfUndeployedChars || undeployedChars < 1 || numDeployed == numDepTiles) {
					hideFinishDeploymentYesNoWindow(); 
					playSound("menuSelect");
					// When more deployment conditions remain, the next army's screen opens.
					// Deployed units move to the front of their roster in both branches.
					if (nowDeploying < deploymentConditions.Count-1) {
						List<LoadedCharacter> deployedUnits = battlefieldScript.finishDeployment();
						int usingRoster = getUsingRosterForArmy(deployingArmy); 
						shiftRoster(usingRoster, deployedUnits); 
						Logger.Log("   more deployment to do--creating next deployment screen!");
						createDeploymentScreen(); 
					} else {
						// Setting nowDeploying back to -1 ends deployment. calculateCamBounds
						// relies on this and uses the wider non-deploying bounds.
						nowDeploying = -1;
						List<LoadedCharacter> deployedUnits = battlefieldScript.finishDeployment();
						int usingRoster = getUsingRosterForArmy(deployingArmy); 
						shiftRoster(usingRoster, deployedUnits); 
						deploymentScript.hide();
						calculateCamBounds(false); 
						playMusic(levelMusic); 
						Logger.Log("   deployment complete--preparing to run newTurn!"); 
						newTurn(); 
					}
				} else {
					Logger.Log("   more characters could be deployed; preparing to run showFinishDeploymentYesNoWindow()!"); 
					showFinishDeploymentYesNoWindow(); 
				} 
			} else {
				playSound("menuError"); 
				deploymentScript.setText(null, "You must deploy " + notDeployedChars[0] + "!"); 
				Logger.Log("   mustProtect: " + Util.concatenateStringList(mustProtect, ", ", false, 0)); 
			}
		} else if (numDepTiles == 0) {
			// otherwise, if correct extraData has been passed to this level but no Deployment tiles were created, just skip the deployment process and start first turn with default armies...
			Logger.Log("   skipping deployment--there are no tiles to deploy on!");
			// With no deployment tiles, deployment is skipped and the roster is not reordered.
			nowDeploying = -1;
			battlefieldScript.finishDeployment();
			deploymentScript.hide();
			calculateCamBounds(false); 
			playMusic(levelMusic); 
			newTurn(); 
		} else {
			playSound("menuError"); 
			deploymentScript.setText(null, "You must deploy at least 1 character!");
		}
	}

	void shiftRoster(int rosterNum, List<LoadedCharacter> unitsToFront) {
		for (int i = 0; i < unitsToFront.Count; i++) {
			Logger.Log("shifting " + unitsToFront[i].getName() + " to the front of the roster");
			Util.shiftToRosterFront(rosterNum, unitsToFront[i].uniqueID);
		}
	}

	// also checks for & updates capture units...
	public void markUnitSpawned(int uniqueID) { 
		for (int i = 0; i < unitsToProtect.Count; i++) {
			if (unitsToProtect[i][1] == uniqueID) {
				// Index 1 holds the uniqueID and index 2 is the spawned flag, where 1 means
				// spawned.
				unitsToProtect[i][2] = 1; // update check array to reflect that this has now been spawned (unit is on the field, whether deployed or not)
			}
		}
		for (int i = 0; i < unitsToCapture.Count; i++) {
			if (unitsToCapture[i][1] == uniqueID) {
				unitsToCapture[i][2] = 1; // update check array to reflect that this has now been spawned (unit is on the field, whether deployed or not)
			}
		}
	}

	public List<LoadedCharacter> getUnitsToProtect(int forArmy) { // previously getCharsToProtect RETURNED array of names, but array only includes names that are located on allies grabbable from earlier levels... 
	// NOTE: this function does not check to see if all required units but be be spawned by the end of the battle; that will be done at the end of the level...
		List<LoadedCharacter> unitsToProtect = new List<LoadedCharacter>();
		for (int i = 0; i < conditions.Count; i++) {
			if (conditions[i].name == "Protect Char" && conditions[i].forArmy == forArmy) {
				List<string> deployableStrings = deploymentScript.getNamesOfDeployableUnits(); 
				LoadedCharacter newDeployable = getUnitDataFromName(conditions[i].stringData[0], null);  // null indicates all rosters; i.e., match to any deployableString
				// Names with no matching character are left out.
				if (newDeployable.category != "Not Found") { 
					unitsToProtect.Add(newDeployable);
				}
			}
		}
		return unitsToProtect; 
	}

	#endregion



	#region CAMERA MANAGEMENT STUFF

	public void calculateCamBounds(bool cameraZoom) {
		int maxElev = 0; 
        if (battlefieldScript != null) {
			// Uses the highest elevation in row 0 minus one. An empty battlefield script leaves
			// maxElev at 0.
			maxElev = battlefieldScript.getMaxElevInRow(0) - 1; // -1 because the top elevation tile generally is the floating tile --> not way up high enough!
        }
		// careful!  lot of magic numbers here!!  after testing, actually proved pretty robust
		int leftBound = 2;
		int leftBoundToRight = 3; 
		int rightBound = bFieldWidth-4;
		// During deployment the left bound is 0, and during dialogue it is -2. Zooming while in
		// battle widens the bounds by one on each side.
		if (nowDeploying > -1) {
			leftBound = 0;
		} else if (dialogueActive) {
			leftBound = -2;
		} else {
			if (battlefieldScript != null) {
				if (cameraZoom) {
					leftBound = 0;
					leftBoundToRight--;
					rightBound++;
				}
			}
		}
        Vector3 camCornerLeft = Util.getCameraPointFromCoords(leftBound, leftBoundToRight, maxElev); // first argument is now column number...
        Vector3 camCornerRight = Util.getCameraPointFromCoords(bFieldHeight-3, rightBound, 0); // first argument is now column number...
		// cache the new camBounds for use in PanCameraToCursor functions...
		leftBoundNum = camCornerLeft.x;
		topBoundNum = camCornerLeft.z + camCornerLeft.y;
		rightBoundNum = camCornerRight.x;
        // The bottom bound is pulled in by 0.30 to allow for elevated tiles.
        bottomBoundNum = camCornerRight.z - 0.30f; // * The offset bottom Bound for NON-FLAT battlefield; the 0.30 may need to be different if elevHeightUnit is larger or smaller...
    }

	#endregion

}
