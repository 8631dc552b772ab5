/*
 * Runs the level-up, promotion, character-screen and reserve-supplies menus on top of the
 * battlefield. Each menu pauses the battlefield when it opens, and when it closes the code picks
 * what comes next: queued dialogue, a victory or defeat box, the AI turn, an end-turn prompt or
 * the next unit in exploration mode. The menus coordinate through shared flags: inLevelUpScreen,
 * inPromotionScreen, inCharacterScreen and inReserveInvScreen, plus nowDeploying (-1 when not
 * deploying) and winningArmy (-1 while no army has won). A promotion runs in order through
 * promoteUnit, unitPromotion, concludePromotion and doneAnimatingPromotion. The file also builds
 * filtered name lists of units from a roster, an army or all units, and endConv decides how play
 * continues after a conversation ends.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;
using System.Linq;

public partial class ControllerScript : MonoBehaviour, IActionBridge {
	
	/// <summary>
	/// Shows the level-up screen for one unit and returns inLevelUpScreen. If endingScene is set,
	/// nothing changes, so the return is whatever the flag already held (false unless a level-up
	/// screen was already open).
	/// </summary>
	public bool createLevelUpScreen (LoadedCharacter unitData, List<List<string>> changesMade) {
		resetTimeOutTimer ();

		if (!endingScene) {
			Logger.Log ("running createLevelUpScreen() in ControllerScript for " + unitData.getName () + "; already inLevelUpScreen? " + inLevelUpScreen.ToString ());
			// Tooltips, the actions menu and the text overlay are hidden only for the first screen
			// of a chain, since later queued level-ups arrive with them already hidden.
			if (!inLevelUpScreen) {
				clearTooltips ();
				hideActionsMenu ();
				hideTextOverlayForMenu ();
			}
			levelUpScreenScript.newCharacter (unitData, getUnitColor (unitData), battlefieldScript, changesMade);
			battlefieldScript.pauseGame (false);
			// When the current army is not human, the AI turn is paused as well, so it cannot act
			// while the screen is up; concludeLevelUp resumes it.
			if (!getArmyInfo (currArmyNum).isHuman) {
				battlefieldScript.pauseAITurn ();
			}
			inLevelUpScreen = true;

			switchToMenu ("Level-Up Screen", "");
		}

		return inLevelUpScreen;
	}

	public bool isInLevelUpScreen() {
		return inLevelUpScreen;
	}

	/// <summary>
	/// Looks the unit up by name and treats category "Not Found" as a miss, which is ignored
	/// without logging. inPromotionScreen is set before the menu opens so that clearCharScreen
	/// keeps the game paused while a promotion is pending. A unit with no promotion options only
	/// produces a logged error.
	/// </summary>
	public void promoteUnit(string charName) {
		Logger.Log ("running promoteUnit() in ControllerScript; charName = " + charName);
		LoadedCharacter unitData = getUnitDataFromName (charName);
		if (unitData.category != "Not Found") {
			List<CharClass> promotionOptions = Util.getPromotionOptions(unitData, true);
			if (promotionOptions.Count > 0) {
				hideActionsMenu();
				battlefieldScript.pauseGame(true);
				inPromotionScreen = true;
				unitPromotion(unitData, promotionOptions);
			} else {
				Logger.Log ("ERROR: " + charName + " has 0 promotion options from current class of " + unitData.charClass);
			}
		}
	}
	public void unitPromotion(LoadedCharacter unitData, List<CharClass> promotionClasses) { //shows the promotion menu so the player can choose which class to promote this unit into
		Logger.Log ("running unitPromotion() in ControllerScript; panning to " + unitData.coords [0].ToString () + " , " + unitData.coords [1].ToString ());
        // Hides the level-up screen so the promotion menu replaces it; doneAnimatingPromotion
        // shows it again if inLevelUpScreen is still set.
        levelUpScreenScript.hide();
		hideTextOverlayForMenu();
		crossFadeMusic(1.2f, "Awakening Power");
		moveCamera (-1, -1, unitData.getName(), 1.0f, 0f);
		promotionScreenScript.newPromotion (unitData, getUnitColor(unitData), promotionClasses, this, null);

		// The promotion menu gets input focus only when a gamepad is in use.
		if (usingGamepad()) {
			switchToMenu ("Promotion Menu", "");
		}
	}
	/// <summary>
	/// Applies the chosen class through Util.adjustUnitDataForNewClass, and the local unitData is
	/// replaced by that call's result. It then spawns the "Promotion" particles at the unit's
	/// coordinates, handing them this controller, the unit's uniqueID and its new spriteSet.
	/// inPromotionScreen is cleared here, before the animation has finished.
	/// </summary>
	public void concludePromotion(LoadedCharacter unitData, CharClass chosenClass) {
		Logger.Log ("running concludePromotion() in ControllerScript; chosenClass = " + chosenClass.name);
		unitData = Util.adjustUnitDataForNewClass(unitData, chosenClass.name);
		spawnParticlesAtCoords ("Promotion", unitData.coords [0], unitData.coords [1]).passPromotionData(this, unitData.uniqueID, unitData.spriteSet);
		playSound("Promotion");
		promotionScreenScript.hide();
		inPromotionScreen = false;

        // With a gamepad, the selector and current menu are hidden and input is turned off, so
        // nothing can be pressed during the wait before the menu switch.
        if (usingGamepad()) {
            battlefieldScript.hideSelector();
            menuNavigator.hideCurrMenu();
            menuNavigator.acceptInputs = false;
            StartCoroutine(waitToSwitchMenu(3.0f, "Back")); //wait 3s before switching back so the promotion animation can play out with the menu hidden
		}

        unhideTextOverlay();
    }
	/// <summary>
	/// Forwards to battlefieldScript.changeUnitSprite. The arguments match the uniqueID and
	/// spriteSet handed to the promotion particles in concludePromotion.
	/// </summary>
	public void swapSprite(int uniqueID, string spriteSet) {
        Logger.Log ("running swapSprite() in ControllerScript");
		battlefieldScript.changeUnitSprite (uniqueID, spriteSet);
	}
	/// <summary>
	/// Restores whatever was under the promotion. Inside a level-up chain it reopens the level-up
	/// screen and leaves the game paused; otherwise it brings back the actions menu and unpauses.
	/// Music fades back to resumeMusic with a shorter first argument (0.3f) than the 1.2f used when
	/// the promotion music started.
	/// </summary>
	public void doneAnimatingPromotion() {
		Logger.Log ("running doneAnimatingPromotion() in ControllerScript");

		if (inLevelUpScreen) {
			levelUpScreenScript.show();
			levelUpScreenScript.clickLevelScreen(); //this to rerender the character's stat menu and whatever else is different since they're now a new class.
		} else {
			showActionsMenu ();
            refreshActionsMenu();
            battlefieldScript.unpauseGame ();
		}
		crossFadeMusic (0.3f, resumeMusic);
	}
	public bool concludeLevelUp() { //returns whether more level-ups are still queued
		// When battlefieldScript is null, the method only clears tooltips and resets the timer,
		// returning false while inLevelUpScreen keeps its value.
		clearTooltips ();
		bool moreLevelUps = false;
		if (battlefieldScript != null) {
			moreLevelUps = battlefieldScript.displayLevelUp ();
			Logger.Log ("running concludeLevelUp() in ControllerScript; moreLevelUps = " + moreLevelUps.ToString () + "; winningArmy = " + winningArmy.ToString () + "; explorationMode = " + explorationMode.ToString ());
			if (!moreLevelUps) { //continue doing stuff to finish up the level-up process after level-up screens are no longer queued
				inLevelUpScreen = false;
                // Once no level-ups remain, priority runs as follows: queued dialogue first, then
                // the victory or defeat box, then normal play. A pending victory is left to
                // endConv, which checks winningArmy after the last dialogue.
                if (dialogueTriggered.Count > 0) {
                    checkDialogueQueue();
                } else if (winningArmy > -1) {
                    // The defeat box appears only in single player when the human side lost;
                    // multiplayer always gets the victory box and victory spoils.
                    if (humanPlayerLost && !isMultiplayer) {
                        showVictoryBox("Defeated!", "Red", true);
                        awardDefeatSpoils();
                    } else {
                        showVictoryBox();
                        awardVictorySpoils();
                    }
				} else {
					showActionsMenu();
					refreshActionsMenu();
                    unhideTextOverlay();
                    battlefieldScript.unpauseGame();
					// In a regular battle, an AI turn resumes. If the current army is human and
					// every unit has gone, the player is asked to end the turn; otherwise only the
					// gamepad focus returns to "Battle".
					if (!explorationMode) { //during regular battle, follow normal post-level-up gameflow
						if (isComputerBrainActive()) {
							Logger.Log ("finished leveling up--continue with AI process!");
							battlefieldScript.resumeAITurn(); //resume the AI
                            if (usingGamepad()) {
                                switchToMenu("Battle", ""); //after ending the character screen, ensure this is selected
                            }
                        } else if (battlefieldScript.hasEveryoneGone(currArmyNum)) {
							Logger.Log ("not an AI turn and everyone has gone!");
							askToEndTurn ();
						} else {
							if (usingGamepad()) {
								switchToMenu("Battle", ""); //after ending the character screen, ensure this is selected
							}
						}
					} else {
						// In exploration mode, units are reset after every level-up. An AI turn is
						// ended at once, while a human army gets its next character auto-selected.
						battlefieldScript.resetUnits();
						Logger.Log ("finished leveling up--is computerBrain active?");
						if (isComputerBrainActive()) {
							Logger.Log("   yes; forcing the AI to end its turn due to exploration mode");
							battlefieldScript.endAITurn ();
						} else {
							Logger.Log("   nope; auto-selecting next character in army "+currArmyNum.ToString()+" for exploration mode!");
							battlefieldScript.selectNextCharInArmy(currArmyNum);
						}
					}
				}
			}
		}
		resetTimeOutTimer ();
        return moreLevelUps;
	}
	//dealing with character screens:
	public void createCharScreen(LoadedCharacter unitData) {
		// Opens the character screen for a unit, pauses the battlefield and sets
		// inCharacterScreen; the timeout timer is reset at the end.
		clearTooltips();
		hideActionsMenu();
		// A unit counts as under the player's control if it belongs to currArmyNum, or if it is
		// Enthralled and the status power equals currArmyNum. For example, a unit of army 2 with
		// Enthralled power 0 is controllable while currArmyNum is 0.
		bool isUnderPlayersControl = false;
		if (currArmyNum == unitData.unitArmy) {
			isUnderPlayersControl = true;
		} else if (unitData.hasStatus ("Enthralled", -1) && unitData.getStatusEffectPower ("Enthralled") == currArmyNum) { //an enthralled unit is controlled by the army that enthralled it
			isUnderPlayersControl = true;
		}
		Logger.Log("running createCharScreen() in ControllerScript for " + unitData.getName() + ", unit " + unitData.uniqueID.ToString());
		characterScreenCanvas.enabled = true;
		ReserveInventoryScript resScript = null;
		// The reserve inventory script is handed over only while that screen is open; otherwise
		// null is passed.
		if (inReserveInvScreen) {
			resScript = reserveInvScript;
		}
		// While deploying (nowDeploying > -1), the character screen gets null in place of the
		// battlefield script.
		if (nowDeploying == -1) {
			charScreenScript.newCharacter(unitData, battlefieldScript, null, resScript, getUnitColor(unitData), isUnderPlayersControl);
		} else {
			charScreenScript.newCharacter(unitData, null, null, resScript, getUnitColor(unitData), isUnderPlayersControl);
		}
		inCharacterScreen = true;
		battlefieldScript.pauseGame(true);
		// An "OnCharScreen" dialogue takes precedence; when one triggers, the gamepad does not
		// switch to the character screen menu.
		if (checkForDialogue("OnCharScreen", unitData, null, unitData.coords, true)) {
			checkDialogueQueue();
		} else if (usingGamepad()) {
			switchToMenu("Character Screen", "");
		}
		resetTimeOutTimer();
	}
	public void clearCharScreen() {
		// If a promotion was started from the character screen, the game stays paused for it, and
		// doneAnimatingPromotion unpauses later. The actions menu returns only outside deployment.
		Logger.Log("running clearCharScreen() in ControllerScript");
        charScreenScript.hide();
		inCharacterScreen = false;
		clearTooltips();
		if (!inPromotionScreen) {
			if (nowDeploying == -1) {
				showActionsMenu();
			}
			battlefieldScript.unpauseGame();
		}
		resetTimeOutTimer();
	}
	public void updateCharacterScreen(LoadedCharacter unitData) {
		// Refreshes only when the screen is open and showing the same uniqueID, so updates for
		// other units are dropped.
		if (inCharacterScreen && charScreenScript.displayingUniqueID == unitData.uniqueID) {
			charScreenScript.update(unitData);
		}
	}
	public void scrollWheelInCharScreen(float scrollWheelValue) {
		// A negative wheel value steps down the army list, while zero or positive steps up. When
		// findNextCharInArmy returns null, the current screen stays; otherwise createCharScreen
		// rebuilds everything, including the pause and the dialogue check.
		if (charScreenScript.showingWhom() != null) {
			bool goingDown = false;
			if (scrollWheelValue < 0f) {
				goingDown = true;
			}
			LoadedCharacter unitData = battlefieldScript.findNextCharInArmy(charScreenScript.showingWhom(), goingDown);
			if (unitData != null) {
				createCharScreen(unitData);
			}
		}
	}
	//for dealing with reserve inventory screens:
	public void scrollWheelInReserveSupplies(float scrollWheelValue) {
		reserveInvScript.scrollWheel(scrollWheelValue);
	}
	public void reserveSuppliesButtonClicked() {
		// Uses the deploying army while deployment is active, otherwise the current army. It then
		// resolves that army's roster and opens the screen for the whole roster (unit -1).
		int forArmy = currArmyNum;
		if (nowDeploying > -1) {
			forArmy = nowDeploying;
		}
		int rosterNum = getUsingRosterForArmy(forArmy);
		Logger.Log("running reserveSuppliesButtonClicked() in ControllerScript; forArmy = " + forArmy.ToString() + ", rosterNum = " + rosterNum.ToString());
		createReserveInvScreen(rosterNum, -1);
	}
	public void createReserveInvScreen(int forRoster, int unitAccessingIt) {
		// Opens reserve supplies for a roster. A roster with no stored inventory starts with a
		// fresh empty list, which is stored only when clearReserveInvScreen writes it back.
		Logger.Log("running createReserveInvScreen() in ControllerScript; forRoster = " + forRoster.ToString() + ", commonInventories.Count = " + commonInventories.Count.ToString());
		List<Item> commonInventory;
		commonInventories.TryGetValue(forRoster, out commonInventory);
		if (commonInventory == null) {
			commonInventory = new List<Item>();
		}
		Logger.Log("   roster " + Util.currRoster.ToString() + "'s commonInventory contains " + commonInventory.Count.ToString() + " items");

		string army_colorName = "Blue";
		List<LoadedCharacter> unitsToUse = new List<LoadedCharacter>();
		if (battlefieldScript != null) {
			// A unitAccessingIt above -1 limits the screen to that one unit and uses its color. If
			// the lookup returns "Not Found", the list stays empty and the screen never opens.
			if (unitAccessingIt > -1) {
				LoadedCharacter relatedUnit = battlefieldScript.getUnitDataFromUniqueID (unitAccessingIt);
				if (relatedUnit.category != "Not Found") {
					unitsToUse.Add (relatedUnit);
					army_colorName = getUnitColor (relatedUnit);
				}
			} else {
				unitsToUse = battlefieldScript.getUnitsFromRoster (forRoster, loadedCharacters);
				army_colorName = getArmyInfo (mainPlayerArmy).colorName;
			}
		} else {
			// Without a battlefield, the roster is read from loadedCharacters with wounded units
			// included, and the main player's army color is used.
			unitsToUse = getUnitsFromRoster (forRoster, loadedCharacters, true);
			army_colorName = getArmyInfo (mainPlayerArmy).colorName;
		}

		// With no units to show, nothing opens and inReserveInvScreen stays false.
		if (unitsToUse.Count > 0) {
			clearTooltips ();

			bool forMultipleNewUnits = false;
			// During deployment, the screen is told it serves several newly placed units.
			if (nowDeploying > -1) {
				forMultipleNewUnits = true;
			}

			reserveInvScreenCanvas.enabled = true;
			reserveInvScript.newReserveInventory (forRoster, commonInventory, unitsToUse, army_colorName, battlefieldScript, controller.GetComponent<ControllerScript>(), null, forMultipleNewUnits, false, menuNavigator);
			inReserveInvScreen = true;
			hideTextOverlayForMenu ();
			// Pausing and hiding the actions menu happen only in battle; outside battle the screen
			// just opens.
			if (inBattle) {
				battlefieldScript.pauseGame (true);
				hideActionsMenu ();
			}
			if (usingGamepad()) {
				StartCoroutine(waitToSwitchMenu(0.2f, "Reserve Supplies")); //minor buffer for the opening animation
			}
		}
	}
	/// <summary>
	/// Closes the reserve screen and writes the edited inventory into commonInventories, adding or
	/// replacing that roster's entry. In battle it unpauses, and outside deployment it also
	/// restores the actions menu and overlay.
	/// </summary>
	public void clearReserveInvScreen(int forRoster, List<Item> commonInventory) {
		reserveInvScript.hide ();
		clearTooltips ();
		inReserveInvScreen = false;
		commonInventories [forRoster] = commonInventory;
		if (inBattle) {
			battlefieldScript.unpauseGame ();
			if (nowDeploying == -1) {
				showActionsMenu ();
				unhideTextOverlay ();
			}
		}
	}

	/**
     * Gets the names of the characters for the given unique IDs. Skips over wounded or dead characters unless includeWounded is set.
     */
	public List<string> getNamesFromUniqueIDs(List<int> uniqueIDs, bool includeWounded) {
		List<string> resultingNames = new List<string>();
		for(int i = 0; i < uniqueIDs.Count; i++) {
			LoadedCharacter unitData = getUnitDataFromUniqueID(uniqueIDs[i], false);
            // A unit passes only with Wound Level below 1 and Damage below Health. For example,
            // Health 20 and Damage 20 is skipped unless includeWounded is set.
            if (includeWounded || unitData.stats["Wound Level"] < 1) {
                if (includeWounded || unitData.stats["Damage"] < unitData.stats["Health"]) {
    				resultingNames.Add(unitData.getName());
                }
			}
		}
		return resultingNames;
	}
	public void makeRosterMatesReactToDeath(LoadedCharacter unitData, List<LoadedCharacter> alreadyReacted) {
		// Collects units, wounded included, from every roster that contains the dead unit, merging
		// the lists with Util.combineUnitLists. Each mate not already in alreadyReacted goes
		// through Util.reactToDeath, whose result replaces the entry in this local list.
		// alreadyReacted itself is not extended here.
		List<int> relevantRosters = Util.findRostersContaining (unitData.uniqueID);
		List<LoadedCharacter> rosterMates = new List<LoadedCharacter> ();
		for (int i = 0; i < relevantRosters.Count; i++) {
			rosterMates = Util.combineUnitLists (rosterMates, getUnitsFromRoster (relevantRosters [i], loadedCharacters, true), false);
		}
		for (int i = 0; i < rosterMates.Count; i++) {
			if (!Util.isUnitInList (alreadyReacted, rosterMates [i].uniqueID)) {
				rosterMates [i] = Util.reactToDeath (rosterMates [i], unitData);
			}
		}
	}
	private List<LoadedCharacter> getUnitsFromRoster(int rosterNum, List<LoadedCharacter> loadedCharacters, bool includeWounded) {
		// Returns units in roster order, matching each roster uniqueID against loadedCharacters. A
		// null or empty roster yields an empty list. The filter is the same Wound Level and Damage
		// versus Health test as getNamesFromUniqueIDs.
		Logger.Log ("running getUnitsFromRoster() in ControllerScript; rosterNum = " + rosterNum.ToString ());
		List<LoadedCharacter> resultingUnits = new List<LoadedCharacter> ();
		List<int> roster = Util.getRoster (rosterNum);
		if (roster != null && roster.Count > 0) {
			foreach (int uniqueID in roster) {
				for (int i = 0; i < loadedCharacters.Count; i++) {
					if (loadedCharacters [i].uniqueID == uniqueID) {
	                    if (includeWounded || loadedCharacters [i].stats ["Wound Level"] < 1) {
	                        if (includeWounded || loadedCharacters [i].stats ["Damage"] < loadedCharacters [i].stats ["Health"]) {
								Logger.Log (" - in roster " + rosterNum.ToString() + " and neither dead nor wounded: " + loadedCharacters [i].getName ());
	                            resultingUnits.Add (loadedCharacters [i]);
	                        }
	                    }
					}
				}
			}
		}
		return resultingUnits;
	}

	/// <summary>
	/// An unknown name returns an empty list. A rosterOrArmy above -1 is read as an army number
	/// when a battlefield exists, but as a roster number otherwise; -1 means all units. Every
	/// candidate, possibly including the checked unit itself, goes through
	/// Util.areRomanticallyCompatible.
	/// </summary>
	public List<string> getCompatibleUnits(int rosterOrArmy, string charName, bool ignoreGenes) {
		Logger.Log("running getCompatibleUnits() in ControllerScript; rosterOrArmy = " + rosterOrArmy.ToString() + "; charName = " + charName + "; ignoreGenes = " + ignoreGenes.ToString());
		List<string> resultingNames = new List<string> ();
		LoadedCharacter checkingUnit = getUnitDataFromName(charName);
		if (checkingUnit.category != "Not Found") {
			List<LoadedCharacter> unitsToCheck = new List<LoadedCharacter> ();
			if (rosterOrArmy > -1) {
				if (battlefieldScript != null) {
					unitsToCheck = battlefieldScript.getPlayerArmy (rosterOrArmy, true, false);
				} else {
					List<int> roster = Util.getRoster (rosterOrArmy);
					if (roster != null && roster.Count > 0) {
						foreach (int arrayIndex in roster) {
							for (int i = 0; i < loadedCharacters.Count; i++) {
								if (loadedCharacters [i].uniqueID == arrayIndex) {
									unitsToCheck.Add (loadedCharacters [i]);
								}
							}
						}
					}
				}
			} else {
				if (battlefieldScript != null) {
					unitsToCheck = battlefieldScript.getAllUnits ();
				} else {
					unitsToCheck = loadedCharacters;
				}
			}
			for (int i = 0; i < unitsToCheck.Count; i++) {
				if (Util.areRomanticallyCompatible(checkingUnit, unitsToCheck[i], ignoreGenes)) {
					resultingNames.Add(unitsToCheck[i].getName());
				}
			}
			Logger.Log("   out of " + unitsToCheck.Count.ToString() + " characters in the selected roster/army, " + resultingNames.Count.ToString() + " are determined to be romantically compatible!");
		}
		return resultingNames;
	}

	/// <summary>
	/// Uses the same unit selection as getCompatibleUnits. The pair value comes from the checked
	/// unit's Familiarity, Friendship or Romance value toward each candidate. Any other paramType
	/// leaves the value at 0, so every candidate is compared as 0 against compareToValue.
	/// </summary>
	public List<string> getSocialUnits(int rosterOrArmy, string charName, string paramType, string comparisonMethod, int compareToValue) {
		Logger.Log("running getSocialUnits() in ControllerScript; rosterOrArmy = " + rosterOrArmy.ToString() + "; charName = " + charName + "; paramType = " + paramType + "; comparisonMethod = " + comparisonMethod + "; compareToValue = " + compareToValue.ToString());
		List<string> resultingNames = new List<string> ();
		LoadedCharacter checkingUnit = getUnitDataFromName(charName);
		if (checkingUnit.category != "Not Found") {
			List<LoadedCharacter> unitsToCheck = new List<LoadedCharacter> ();
			if (rosterOrArmy > -1) {
				if (battlefieldScript != null) {
					unitsToCheck = battlefieldScript.getPlayerArmy (rosterOrArmy, true, false);
				} else {
					List<int> roster = Util.getRoster (rosterOrArmy);
					if (roster != null && roster.Count > 0) {
						foreach (int arrayIndex in roster) {
							for (int i = 0; i < loadedCharacters.Count; i++) {
								if (loadedCharacters [i].uniqueID == arrayIndex) {
									unitsToCheck.Add (loadedCharacters [i]);
								}
							}
						}
					}
				}
			} else {
				if (battlefieldScript != null) {
					unitsToCheck = battlefieldScript.getAllUnits ();
				} else {
					unitsToCheck = loadedCharacters;
				}
			}
			for (int i = 0; i < unitsToCheck.Count; i++) {
				int valueOfPair = 0;
				if (paramType == "Familiarity") {
					valueOfPair = checkingUnit.getFamiliarityValue (unitsToCheck[i].uniqueID);
				} else if (paramType == "Friendship") {
					valueOfPair = checkingUnit.getFriendshipValue (unitsToCheck[i].uniqueID);
				} else if (paramType == "Romance") {
					valueOfPair = checkingUnit.getRomanceValue (unitsToCheck[i].uniqueID);
				}
				if (Util.compareValues(valueOfPair, comparisonMethod, compareToValue)) {
					resultingNames.Add(unitsToCheck[i].getName());
				}
			}
		}
		return resultingNames;
	}

	/// <summary>
	/// Returns names of units that pass every condition. Each condition string is split on ':' into
	/// name, flag and value, and a condition with fewer than three parts is ignored. All stat
	/// conditionals are checked first; the attribute conditionals are checked only if all the stat
	/// ones pass.
	/// </summary>
	public List<string> getUnitsForList(int rosterOrArmy, List<string> statConditionals, List<string> attributeConditionals) {
		Logger.Log("running getUnitsForList() in ControllerScript; rosterOrArmy = " + rosterOrArmy.ToString() + "; statConditionals.Count = " + statConditionals.Count.ToString() + "; attributeConditionals.Count = " + attributeConditionals.Count.ToString());
		List<string> resultingNames = new List<string> ();
		List<LoadedCharacter> unitsToCheck = new List<LoadedCharacter> ();
		if (rosterOrArmy > -1) {
			if (battlefieldScript != null) {
				unitsToCheck = battlefieldScript.getPlayerArmy (rosterOrArmy, true, false);
			} else {
				List<int> roster = Util.getRoster (rosterOrArmy);
				if (roster != null && roster.Count > 0) {
					foreach (int arrayIndex in roster) {
						for (int i = 0; i < loadedCharacters.Count; i++) {
							if (loadedCharacters [i].uniqueID == arrayIndex) {
								unitsToCheck.Add (loadedCharacters [i]);
							}
						}
					}
				}
			}
		} else {
			if (battlefieldScript != null) {
				unitsToCheck = battlefieldScript.getAllUnits ();
			} else {
				unitsToCheck = loadedCharacters;
			}
		}
		for (int i = 0; i < unitsToCheck.Count; i++) {
			bool continueWithRestOfLoading = true;
			for (int j = 0; j < statConditionals.Count; j++) {
				List<string> breakdown = Util.splitString (statConditionals [j], ':');
				if (Util.isStatAStringStat (breakdown [0])) {
					// For a string stat, a false flag requires equality and a true flag requires
					// inequality. For example, "X:False:Y" passes only when getStringStat("X")
					// equals "Y".
					if (breakdown.Count > 2) { //breakdown[0] is which stat; breakdown[1] is the comparison flag; breakdown[2] is the value to compare against
						if (!Util.stringToBool (breakdown [1])) {
							if (unitsToCheck [i].getStringStat (breakdown [0]) == breakdown [2]) { //passing this condition, so move on to the rest of the conditions
								continue;
							} else { //but if this condition is not passed
								continueWithRestOfLoading = false;
								break;
							}
						} else {
							if (unitsToCheck [i].getStringStat (breakdown [0]) == breakdown [2]) { //this condition is not passed
								continueWithRestOfLoading = false;
								break;
							} else {
								continue;
							}
						}
					} else {
						continue;
					}
				} else {
					if (breakdown.Count > 2) {
						if (breakdown [0].Contains ("Familiarity ")) {
							// The target name is what remains after removing "Familiarity ".
							// "-ANY-" uses the unit's highest familiarity, and an unknown name
							// that is not "-ANY-" leaves the value at 0. A value part that does
							// not parse as an integer leaves the condition unapplied, so it
							// passes.
							string familiarityCheck = breakdown [0].Replace ("Familiarity ", ""); //if it's a familiarity, get it ready to go, and then remaining logic is practically identical
							int uniqueIDofFamiliarityTarget = getUnitDataFromName (familiarityCheck).uniqueID;
							int familiarityValue = 0;
							if (uniqueIDofFamiliarityTarget > -1) {
								familiarityValue = unitsToCheck[i].getFamiliarityValue(uniqueIDofFamiliarityTarget);
							} else if (familiarityCheck == "-ANY-") {
								familiarityValue = unitsToCheck[i].getHighestFamiliarityValue();
							}
							int checkAgainstValue = 0;
							if (int.TryParse (breakdown [2], out checkAgainstValue)) {
								continueWithRestOfLoading = Util.compareValues(familiarityValue, breakdown [1], checkAgainstValue);
								if (!continueWithRestOfLoading) {
									break;
								}
							}
						} else if (breakdown [0].Contains ("Friendship ")) {
							// Same handling as familiarity: a named target, "-ANY-" for the
							// highest friendship, 0 for an unknown name, and an unparsable value
							// means the condition passes.
							string friendshipCheck = breakdown [0].Replace ("Friendship ", ""); //if it's a friendship, get it ready to go, and then remaining logic is practically identical
							int uniqueIDofFriendshipTarget = getUnitDataFromName (friendshipCheck).uniqueID;
							int friendshipValue = 0;
							if (uniqueIDofFriendshipTarget > -1) {
								friendshipValue = unitsToCheck[i].getFriendshipValue(uniqueIDofFriendshipTarget);
							} else if (friendshipCheck == "-ANY-") {
								friendshipValue = unitsToCheck[i].getHighestFriendshipValue();
							}
							int checkAgainstValue = 0;
							if (int.TryParse (breakdown [2], out checkAgainstValue)) {
								continueWithRestOfLoading = Util.compareValues(friendshipValue, breakdown [1], checkAgainstValue);
								if (!continueWithRestOfLoading) {
									break;
								}
							}
						} else if (breakdown [0].Contains ("Romance ")) {
							// Same handling as familiarity, using romance values.
							string romanceCheck = breakdown [0].Replace ("Romance ", ""); //if it's a romance, get it ready to go, and then remaining logic is practically identical
							int uniqueIDofRomanceTarget = getUnitDataFromName (romanceCheck).uniqueID;
							int romanceValue = 0;
							if (uniqueIDofRomanceTarget > -1) {
								romanceValue = unitsToCheck[i].getRomanceValue(uniqueIDofRomanceTarget);
							} else if (romanceCheck == "-ANY-") {
								romanceValue = unitsToCheck[i].getHighestRomanceValue();
							}
							int checkAgainstValue = 0;
							if (int.TryParse (breakdown [2], out checkAgainstValue)) {
								continueWithRestOfLoading = Util.compareValues(romanceValue, breakdown [1], checkAgainstValue);
								if (!continueWithRestOfLoading) {
									break;
								}
							}
						} else {
							// A plain numeric stat is compared only when the unit has that stat
							// and the value parses. If either fails, the condition is skipped and
							// counts as passed.
							int checkStatValue = 0;
							bool statMatchStatus = unitsToCheck [i].stats.TryGetValue (breakdown [0], out checkStatValue);
							int checkAgainstValue = 0;
							bool parseStatus = int.TryParse (breakdown [2], out checkAgainstValue);
							if (statMatchStatus && parseStatus) {
								continueWithRestOfLoading = Util.compareValues(checkStatValue, breakdown [1], checkAgainstValue);
								if (!continueWithRestOfLoading) {
									break;
								}
							}
						}
					}
				}
			}
			if (continueWithRestOfLoading) {
				for (int j = 0; j < attributeConditionals.Count; j++) {
					List<string> breakdown = Util.splitString(attributeConditionals[j], ':');
					if (breakdown.Count > 2) {
						bool typeEqualsValue = false;
						typeEqualsValue = Util.stringToBool(breakdown[1]);
						// A Tag condition joins the value with an optional fourth part using a
						// comma and builds a UnitTag from it. The unit passes by having a tag with
						// that type, affectingSkillOrCharacter and stringProperty, or by lacking
						// one when the flag is true.
						if (breakdown[0] == "Tag") {
							UnitTag tag = null;
							if (breakdown.Count > 3) {
								tag = new UnitTag(breakdown[2] + "," + breakdown[3], -1, -1);
							} else {
								tag = new UnitTag(breakdown[2], -1, -1);
							}
							if (tag != null) {
								if (!typeEqualsValue) {
									if (unitsToCheck[i].hasTag(tag.type, tag.affectingSkillOrCharacter, tag.stringProperty)) {
										continue; //passing this condition, so move on to the rest of the conditions
									} else { //but if this condition is not passed
										continueWithRestOfLoading = false;
										break;
									}
								} else {
									if (unitsToCheck[i].hasTag(tag.type, tag.affectingSkillOrCharacter, tag.stringProperty)) { //this condition is not passed
										continueWithRestOfLoading = false;
										break;
									} else {
										continue;
									}
								}
							}
						} else if (breakdown[0] == "Bio Detail") {
							// A Bio Detail condition is applied only when a fourth part exists;
							// with exactly three parts it is skipped and counts as passed.
							string detailAlt = "";
							if (breakdown.Count > 3) {
								detailAlt = breakdown[3];
								if (!typeEqualsValue) {
									if (unitsToCheck[i].hasBioDetail(breakdown[2], detailAlt)) {
										continue; //passing this condition, so move on to the rest of the conditions
									} else { //but if this condition is not passed
										continueWithRestOfLoading = false;
										break;
									}
								} else {
									if (unitsToCheck[i].hasBioDetail(breakdown[2], detailAlt)) { //this condition is not passed
										continueWithRestOfLoading = false;
										break;
									} else {
										continue;
									}
								}
							}
						} else {
							// Any other name is checked with hasAttribute(name, value), required
							// when the flag is false and forbidden when it is true.
							bool unitHasAttribute = unitsToCheck[i].hasAttribute(breakdown[0], breakdown[2]);
							if (!typeEqualsValue) {
								if (unitHasAttribute) {
									continue; //passing this condition, so move on to the rest of the conditions
								} else { //but if this condition is not passed
									continueWithRestOfLoading = false;
									break;
								}
							} else {
								if (unitHasAttribute) { //this condition is not passed
									continueWithRestOfLoading = false;
									break;
								}
							}
						}
					}
				}
			}
			
			if (continueWithRestOfLoading) {
				resultingNames.Add(unitsToCheck[i].getName());
				Logger.Log("   " + resultingNames[resultingNames.Count-1] + " meets all conditions!");
			}
		}
		return resultingNames;
	}
	/// <summary>
	/// Uses the same selection as the list builders above. With -1 and no battlefield, it returns
	/// loadedCharacters itself rather than a new list, so a caller that changes the result changes
	/// that shared list.
	/// </summary>
	public List<LoadedCharacter> getUnitsForArmyOrRoster(int rosterOrArmy) {
		List<LoadedCharacter> unitsToCheck = new List<LoadedCharacter> ();
		if (rosterOrArmy > -1) {
			if (battlefieldScript != null) {
				unitsToCheck = battlefieldScript.getPlayerArmy (rosterOrArmy, true, false);
			} else {
				List<int> roster = Util.getRoster (rosterOrArmy);
				if (roster != null && roster.Count > 0) {
					foreach (int arrayIndex in roster) {
						for (int i = 0; i < loadedCharacters.Count; i++) {
							if (loadedCharacters [i].uniqueID == arrayIndex) {
								unitsToCheck.Add (loadedCharacters [i]);
							}
						}
					}
				}
			}
		} else {
			if (battlefieldScript != null) {
				unitsToCheck = battlefieldScript.getAllUnits ();
			} else {
				unitsToCheck = loadedCharacters;
			}
		}
		return unitsToCheck;
	}
	
	/// <summary>
	/// Does nothing when there is no battlefield.
	/// </summary>
	public void clearTalkingSymbols(bool clearTalkingAfterMove) {
		if (battlefieldScript != null) {
			battlefieldScript.clearTalkingSymbols(clearTalkingAfterMove);
		}
	}
	public void showTalkingSymbol(string charName) {
		// The symbol is placed using the speakers data held by the dialogue menu.
		if (battlefieldScript != null) {
			Logger.Log("running showTalkingSymbol(); charName = " + charName);
			List<LoadedCharacter> speakersData = dialogueMenuScript.getSpeakersData();
			battlefieldScript.showTalkingSymbol (charName, speakersData);
		}
	}

    public void endConv() {
		// Called when a conversation ends. If queued dialogue remains and checkDialogueQueue
		// returns true, this call stops there. Otherwise the end-conversation actions run, pauses
		// clear and the menu hides; then a won battle shows its result box, or else any queued
		// level-up is displayed.
		Logger.Log("running endConv() in ControllerScript; dialogueTriggered.Count = " + dialogueTriggered.Count.ToString() + ", winningArmy = " + winningArmy.ToString() + ", endConvTriggered = " + dialogueMenuScript.endConvTriggered.ToString());
		clearTalkingSymbols (false);
		bool lastDialogue = true;
		if (dialogueTriggered.Count > 0) {
			lastDialogue = false;
            if (!checkDialogueQueue()) {
    	    	lastDialogue = true;
            }
		}
		Logger.Log ("   lastDialogue = " + lastDialogue.ToString () + "; recompileTalkers = " + recompileTalkers.ToString ());
		if (lastDialogue) { //dialogueTriggered.Count will be 0 if no queued dialogues have been triggered in this turn or round
			ActionRunner.runEndConvActions();
			ActionRunner.clearAllPauses();
            hideDialogueMenu();
			bool levelUpResult = false;
			if (winningArmy > -1) {
				if (humanPlayerLost && !isMultiplayer) {
					showVictoryBox("Defeated!", "Red", true);
					awardDefeatSpoils ();
				} else {
					showVictoryBox ();
					awardVictorySpoils ();
				}
			} else if (battlefieldScript != null && battlefieldScript.getLevelUpsQueued () > 0) {
				Logger.Log("   No more triggered dialogue is queued, but level-up(s) seem to be!");
				levelUpResult = battlefieldScript.displayLevelUp ();
			}
			// Normal flow continues only with no winner and no level-up screen opened by this
			// call.
			if (winningArmy < 0 && !levelUpResult) { //if winningArmy is not set, then we can make our usual checks and queue some stuff up based on how things are looking within the battlefield script
				bool shouldInitiateTurn = false;
				// A new turn starts here only if it has not been initiated, no turn box is pending
				// and the starting conditions have been applied.
				if (!turnInitiated && !showTurnBoxAfterDialogue && appliedStartingConditions) {
					shouldInitiateTurn = true;
				}
				Logger.Log("   No more triggered dialogue is queued! Figuring out what to do next:");
				Logger.Log("   turnInitiated = " + turnInitiated.ToString() + ", showTurnBoxAfterDialogue = " + showTurnBoxAfterDialogue.ToString() + ", appliedStartingConditions = " + appliedStartingConditions.ToString() + "; shouldInitiateTurn = " + shouldInitiateTurn.ToString() + ", runComputerBrainBattleAfterDialogue = " + runComputerBrainBattleAfterDialogue.ToString());
				// Runs the AI setup that was deferred until the dialogue ended: it clears the
				// army's status effects (argument 1), updates pressure triggers, clears holds and
				// loads the computer brain with the battle objectives. The flag is cleared so this
				// runs once.
				if (runComputerBrainBattleAfterDialogue) {
					battlefieldScript.removeStatusEffectsFromArmy(currArmyNum, 1);
					battlefieldScript.updatePressureTriggers();
					battlefieldScript.clearHolds(currArmyNum);
					battlefieldScript.loadComputerBrain (currArmyNum, armyInfo, getArmyInfo(currArmyNum).aiProfile, armiesToDefeat, unitsToProtect, unitsToCapture);
					runComputerBrainBattleAfterDialogue = false;
				}
				if (showTurnBoxAfterDialogue) {
					showTurnBox ();
					showTurnBoxAfterDialogue = false;
				}
				// Non-repeatable dialogue is removed, and the talkers list is rebuilt only when
				// recompileTalkers was set.
				removeNonRepeatableDialogue ();
				if (recompileTalkers) {
					compileTalkersList ();
					recompileTalkers = false;
				}
				// Each of the returns below ends the method early and skips the remaining
				// branches.
				if (shouldInitiateTurn) {
					initiateTurn ();
					if (usingGamepad()) {
						switchToMenu("Battle", ""); //after skipping dialogue, ensure this is selected
						return;
					}
				} else {
					if (endTurnAfterDialogue) {
						// The turn ends through a coroutine after a 0.5f delay rather than at
						// once.
						StartCoroutine (waitToEndTurn (0.5f));
						return;
					} else if (battlefieldInstance != null) {
						battlefieldScript.unpauseGame ();
						if (usingGamepad()) {
							if (!turnBoxActive) {
								switchToMenu("Battle", "");
							}
						}
						// A stalled attack resumes first; otherwise queued deaths are processed
						// before the AI or the human side continues.
						if (battlefieldScript.inCombat) {
							battlefieldScript.proceedWithStalledAttack ();
							return;
						} else {
							Logger.Log("finished dialogue--are deaths queued?");
							if (battlefieldScript.areDeathsQueued ()) {
								battlefieldScript.processDeathsQueue ();
							}
							Logger.Log ("finished dialogue--is computerBrain active?");
							if (isComputerBrainActive ()) {
								// In exploration mode the AI turn is ended outright, while a
								// normal AI turn resumes only if no turn box is showing.
								if (explorationMode) {
									Logger.Log ("   yes; forcing the AI to end its turn due to exploration mode");
									battlefieldScript.endAITurn ();
								} else {
									if (!turnBoxActive) {
										Logger.Log ("   yes; resuming AI turn");
										battlefieldScript.resumeAITurn ();
									}
								}
							} else {
								// A human side in exploration mode gets its next character
								// selected with move tiles returned; otherwise only the actions
								// menu is refreshed.
								if (explorationMode) {
									Logger.Log ("   nope; auto-selecting next character in army " + currArmyNum.ToString () + " for exploration mode!");
									battlefieldScript.selectNextCharInArmy (currArmyNum);
									battlefieldScript.returnMoveTiles ();
								} else {
									battlefieldScript.refreshActionsMenu ();
								}
							}
						}
					}
				}
			}
		}
	}

	public void loadConv(string convID, string char1Name, string char2Name) {
		// Starts the first loaded dialogue whose convID matches; no match does nothing. Empty
		// names keep the triggerer and secondary character from formatDialogueInfo, and the
		// dialogue menu gets the battlefield units merged with loadedCharacters before the
		// dialogue starts.
		for (int i = 0; i < loadedDialogue.Count; i++) {
			if (loadedDialogue [i].convID == convID) {
				DialogueInfo loadingInfo = formatDialogueInfo(loadedDialogue[i], null, null);

				if (char1Name.Length > 0) {
					loadingInfo.triggererData = getUnitDataFromName (char1Name);
				}
				if (char2Name.Length > 0) {
					loadingInfo.secondaryCharData = getUnitDataFromName (char2Name);
				}

				if (battlefieldScript != null) {
					dialogueMenuScript.passData(controller, Util.combineUnitLists (battlefieldScript.getAllUnits(), loadedCharacters, false), menuNavigator);
				}
				showDialogueMenu(false);
				dialogueMenuScript.startDialogue (loadingInfo);

				return;
			}
		}
	}
	public void removeReplyFromBranch(string convID, string branch, string reply) {
		// Removes one reply from a branch. An empty convID, or one that matches nothing, falls
		// back to the dialogue currently on screen.
		Logger.Log("running removeReplyFromBranch() in ControllerScript; convID = " + convID + ", branch = " + branch + ", reply = " + reply);
		bool removedReply = false;
		Dialogue dialogueWorkingWith = dialogueMenuScript.currDialogue.dialogue; //default to the dialogue currently being shown
		if (convID.Length > 0) { //if convID is an empty string, we can assume that we're working on what the menu is currently showing us
			for (int i = 0; i < loadedDialogue.Count; i++) {
				if (loadedDialogue [i].convID == convID) {
					dialogueWorkingWith = loadedDialogue [i];
					break;
				}
			}
		}
		if (dialogueWorkingWith != null) {
			int branchNum = -1;
			int replyNum = -1;
			// A numeric branch or reply is used as an index; other text is resolved by branch name
			// or by reply content. For example, branch "2" and reply "0" remove the first reply of
			// the third branch.
			if (Util.isStringANumber (branch)) {
				int.TryParse (branch, out branchNum);
			} else {
				branchNum = dialogueWorkingWith.getBranchByName (branch);
			}
			if (branchNum > -1 && branchNum < dialogueWorkingWith.branches.Count) {
				if (Util.isStringANumber (reply)) {
					int.TryParse (reply, out replyNum);
				} else {
					replyNum = dialogueWorkingWith.getReplyContaining (branchNum, reply);
				}
				// An index outside the branch's reply range (including -1 from a failed lookup)
				// removes nothing and is only logged.
				if (replyNum > -1 && replyNum < dialogueWorkingWith.branches[branchNum].replies.Count) {
					dialogueWorkingWith.branches [branchNum].replies.RemoveAt (replyNum);
					removedReply = true;
				}
			}
			Logger.Log("   branchNum = " + branchNum.ToString() + ", replyNum = " + replyNum.ToString() + "; removedReply = " + removedReply.ToString());
		}
	}
}
