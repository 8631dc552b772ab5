using System.Collections.Generic;
using System;
using System.Numerics;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
#if FACEPUNCH_STEAMWORKS
using Steamworks;
#endif

public partial class ControllerScript : MonoBehaviour, IActionBridge
{
    #region post-battle
    public void showVictoryBox(string customMsg = null, string customColor = null, bool showingDefeatMsg = false)
    {
        Logger.Log("running showVictoryBox() in ControllerScript; winningArmy = " + winningArmy + "; showingDefeatMsg = " + showingDefeatMsg);
        if (!victoryBox.active)
        {
            victoryBox.show();
            hideActionsMenu();
            fadeTextOverlay();

            showTerrainInspector = false;
            battlefieldScript.showTerrainInspector = false;
            terrainInspector.hide();

            // calculate spoils
            string auraStr = "";
            string moraleStr = "";
            string lootedStr = "";
            if (auraForVictory > 0)
            {
                if (showingDefeatMsg)
                {
                    if (defeatFraction > 0.0f)
                    {
                        auraStr = "Received " + auraForVictory + " aura for participating.";
                    }
                    else
                    {
                        auraStr = "";
                    }

                    
                }
                else
                {
                    auraStr = "Won a prize of " + auraForVictory + " aura!";
                }
            }
            if (moraleForVictory != 0)
            {
                if (!showingDefeatMsg)
                {
                    string plusOrNothing = "+";
                    if (moraleForVictory < 0)
                    {
                        plusOrNothing = "";
                    }
                    moraleStr = "Team morale " + plusOrNothing + moraleForVictory + "!";
                }
            }
            if (moraleForLoss != 0)
            {
                if (showingDefeatMsg)
                {
                    string plusOrNothing = "+";
                    if (moraleForLoss < 0)
                    {
                        plusOrNothing = "";
                    }
                    moraleStr = "Team morale " + plusOrNothing + moraleForLoss + ".";
                }
            }

            setCameraZoom(2);

            // play victory fanfare
            if (!showingDefeatMsg)
            {
                if (SoundManager.player != null)
                {
                    SoundManager.player.fadeMusic(0, 20);
                }
                playSound("victoryFanfare");
            }

            if (showingDefeatMsg && Util.ironManMode)
            {
                deleteSavedGame();
            }

            if (customMsg != null && customColor != null)
            {
                ArmyInfo data = new ArmyInfo();
                data.num = -1;
                data.colorName = customColor;

                victoryBox.passData(customMsg, auraStr, moraleStr, lootedStr, data, controller.GetComponent<ControllerScript>(), showingDefeatMsg, autoLooted);

                Logger.Log("   showing VictoryBox with customMsg " + customMsg + ", customColor " + customColor);
            }
            else if (battlefieldScript != null && winningArmy > -1)
            {
                ArmyInfo data = getArmyInfo(winningArmy);

                if (!showingDefeatMsg)
                {
                    int lootedSacks = checkForAutoLooting();
                    if (autolooting && lootedSacks > 0)
                    {
                        lootedStr = "Auto-looted " + lootedSacks + " loose item sacks.";
                    }
                }
                

                victoryBox.passData("Victory to " + data.armyName + "!", auraStr, moraleStr, lootedStr, data, controller.GetComponent<ControllerScript>(), showingDefeatMsg, autoLooted);

                Logger.Log("   showing VictoryBox with " + data.armyName + " as the victor, color " + data.colorName);

                // make sure certain things don't keep happening after the game's been won
                battlefieldScript.pausePopups(false);
                battlefieldScript.pauseAnimBars(false);
                battlefieldScript.pauseParticleFountains(false);

                if (!showingDefeatMsg)
                {
                    // get battle score and record it!
                    int finalBattleScore = 0;
                    data.getScoreStats().TryGetValue("Total", out finalBattleScore);
                    if (!Util.battleScores.ContainsKey(Util.currScene))
                    {
                        Util.battleScores.Add(Util.currScene, finalBattleScore);
                    }
                }
            }

            if (usingGamepad())
            {
                switchToMenu("Victory", "");
            }
        }
        else
        {
            Logger.Log("ERROR: Victory Box has already been activated! Ignore.");
        }
    }

    int checkForAutoLooting() // called by showVictoryBox() before looting objects are turned into popups
    {
        Logger.Log("   running checkForAutoLooting()");
        int successfulFlights = 0;
        autoLooted = new List<string>();

        if (winningArmy == mainPlayerArmy)
        {
            for (int c = 0; c < conditions.Count; c++)
            {
                if (conditions[c].name == "Post-Battle Looting")
                {
                    autolooting = conditions[c].boolData;
                    if (autolooting && battlefieldScript != null)
                    {
                        List<LoadedCharacter> itemSacks = battlefieldScript.getAllItemSacks();
                        Logger.Log("   ...Post-Battle Looting confirmed! " + itemSacks.Count + " sacks to loot");
                        for (int s = itemSacks.Count - 1; s >= 0; s--)
                        {
                            List<Item> itemsFound = Util.cloneListOfItems(itemSacks[s].inventory);
                            if (itemsFound.Count > 0)
                            {
                                successfulFlights++;
                                for (int i = itemsFound.Count - 1; i >= 0; i--)
                                {
                                    addToCommonInv(Util.currRoster, itemsFound[i]);
                                    autoLooted.Add(itemsFound[i].itemName);
                                }
                            }

                            List<string> actions = new List<string>()
                            {
                                "Looted!",
                                "PopupText",
                                "yellow"
                            };
                            battlefieldScript.createPopupsFor(new List<List<string>>() { actions }, itemSacks[s].uniqueID, 0);
                            battlefieldScript.removeUnit(itemSacks[s].uniqueID, -1);
                        }
                    }
                }
            }
        }

        return successfulFlights;
    }

    public void hideVictoryBox()
    {
        if (victoryBox != null)
        {
            victoryBox.hide();
        }
    }
    #endregion
    #region YesNoWindows
    // Dialog Window
    /// attack yes-no window
    public void showAttackYesNoWindow(LoadedCharacter unitData)
    {
        if (attackYesNoWindowCG != null)
        {
            attackYesNoWindowCG.alpha = 1;
            attackYesNoWindowCG.interactable = true;
            attackYesNoWindowCG.blocksRaycasts = true;

            switchToMenu("Attack YesNo Menu", "");
        }

        concerningUnit = unitData;
    }

    public void proceedWithAttack() // when "yes" is clicked
    {
        hideAttackYesNoWindow();

        battlefieldScript.proceedWithStalledAttack();
    }

    public void cancelAttack() // when "no" is clicked
    {
        battlefieldScript.cancelBadAttack(concerningUnit);
        hideAttackYesNoWindow();
        showActionsMenu();
    }

    public void hideAttackYesNoWindow()
    {
        if (attackYesNoWindowCG != null)
        {
            attackYesNoWindowCG.alpha = 0;
            attackYesNoWindowCG.interactable = false;
            attackYesNoWindowCG.blocksRaycasts = false;
        }
    }
    /// walk-thru-trap yes-no window
    public void showWalkThruTrapYesNoWindow(MoveData moveData)
    {
        if (walkThruTrapYesNoWindowCG != null)
        {
            walkThruTrapYesNoWindowCG.alpha = 1;
            walkThruTrapYesNoWindowCG.interactable = true;
            walkThruTrapYesNoWindowCG.blocksRaycasts = true;

            switchToMenu("WalkThruTrap YesNo Menu", "");
        }

        concerningMove = moveData;
    }

    public void proceedWithWalkThruTrap() // when "yes" is clicked
    {
        hideWalkThruTrapYesNoWindow();

        // go forward with this move!
        battlefieldScript.moveTileClicked(concerningMove.uniqueID, concerningMove.movesSeq, concerningMove.facingSeq, concerningMove.movingFromCoords, concerningMove.destY, concerningMove.destX, concerningMove.stepsToReach, concerningMove.unitArmy, concerningMove.moveType, false, true, false, false);
    }

    public void cancelWalkThruTrap() // when "no" is clicked
    {
        hideWalkThruTrapYesNoWindow();
    }

    public void hideWalkThruTrapYesNoWindow()
    {
        if (walkThruTrapYesNoWindowCG != null)
        {
            walkThruTrapYesNoWindowCG.alpha = 0;
            walkThruTrapYesNoWindowCG.interactable = false;
            walkThruTrapYesNoWindowCG.blocksRaycasts = false;
        }
    }

    /// auto-equip yes-no window
    public void showAutoEquipYesNoWindow(LoadedCharacter unitData, Item itemData)
    {
        if (autoEquipYesNoWindowCG != null)
        {
            autoEquipYesNoWindowCG.alpha = 1;
            autoEquipYesNoWindowCG.interactable = true;
            autoEquipYesNoWindowCG.blocksRaycasts = true;

            switchToMenu("Auto Equip YesNo Menu", "");
        }

        concerningUnit = unitData;
        concerningItem = itemData;
        autoEquipYesNoWindowText.text = "Have " + unitData.getName() + " equip " + itemData.itemName + "?";

        battlefieldScript.pauseGame(false);
    }

    public void proceedWithAutoEquip() // when "yes" is clicked
    {
        hideAutoEquipYesNoWindow();

        battlefieldScript.equipItem(concerningUnit.uniqueID, concerningItem, null);
        battlefieldScript.unpauseGame();
    }

    public void cancelAutoEquip() // when "no" is clicked
    {
        hideAutoEquipYesNoWindow();
        battlefieldScript.unpauseGame();
    }

    public void hideAutoEquipYesNoWindow()
    {
        if (autoEquipYesNoWindowCG != null)
        {
            autoEquipYesNoWindowCG.alpha = 0;
            autoEquipYesNoWindowCG.interactable = false;
            autoEquipYesNoWindowCG.blocksRaycasts = false;
        }
    }
    #endregion

    
    void calculateSpoils()
    {
        Logger.Log("running calculateSpoils() in ControllerScript");
        int mainPlayerArmy = 0;

        for (int a = 0; a < armyInfo.Count; a++)
        {
            if (armyInfo[a].isHuman)
            {
                mainPlayerArmy = a;
                break;
            }
        }
        List<int> validEnemies = new List<int>();
        for (int e = 0; e < armyInfo.Count; e++)
        {
            if (!armyInfo[e].isAlly(mainPlayerArmy))
            {
                validEnemies.Add(e);
            }
        }

        int enemiesOnBattlefield = 0;
        int totalLevelsOnBattlefield = 0;
        for (int n = 0; n < validEnemies.Count; n++)
        {
            List<LoadedCharacter> enemies = battlefieldScript.getPlayerArmy(validEnemies[n], true);
            for (int u = 0; u < enemies.Count; u++)
            {
                enemiesOnBattlefield++;
                totalLevelsOnBattlefield += enemies[u].getLevel();
            }
        }

        auraForVictory = (enemiesOnBattlefield * 20) + (totalLevelsOnBattlefield);
        Logger.Log("   " + enemiesOnBattlefield + " enemies on the map, " + totalLevelsOnBattlefield + " total levels; auraForVictory = " + auraForVictory);
    }

    void awardVictorySpoils()
    {
        Logger.Log("running awardVictorySpoils() in ControllerScript; granting " + auraForVictory + " aura and " + moraleForVictory + " morale");
        Util.setAura("+", auraForVictory);

        List<LoadedCharacter> winningArmyMembers = battlefieldScript.getPlayerArmy(winningArmy, true);
        for (int c = 0; c < winningArmyMembers.Count; c++)
        {
            winningArmyMembers[c].setMorale("+:" + moraleForVictory);
        }
    }

    void awardDefeatSpoils()
    {
        Logger.Log("running awardDefeatSpoils() in ControllerScript; granting " + defeatFraction + " of " + auraForVictory + " aura, morale incrementing by " + moraleForLoss);
        auraForVictory = Mathf.RoundToInt(defeatFraction * auraForVictory);
        Util.setAura("+", auraForVictory);

        int mainPlayerArmy = 0;

        for (int a = 0; a < armyInfo.Count; a++)
        {
            if (armyInfo[a].isHuman)
            {
                mainPlayerArmy = a;
                break;
            }
        }

        List<LoadedCharacter> defeatedArmyMembers = battlefieldScript.getPlayerArmy(mainPlayerArmy, true);
        for (int c = 0; c < defeatedArmyMembers.Count; c++)
        {
            defeatedArmyMembers[c].setMorale("+:" + moraleForLoss);
        }
    }

    public void addToCommonInv(int rosterNum, Item item)
    {
        if (item != null)
        {
            Logger.Log("running addToCommonInv(), rosterNum " + rosterNum + "; item = " + item.itemName);
            List<Item> inv = null;
            commonInventories.TryGetValue(rosterNum, out inv);
            if (inv == null)
            {
                inv = new List<Item>();
                commonInventories.Add(rosterNum, inv);
            }

            if (inv != null)
            {
                Logger.Log(" item.useableWith = " + item.useableWith);
                if (item.useableWith == "automatic")
                {
                    // does the item automatically run a dialogue string? process it now
                    if (item.runsScripts != null && item.runsScripts.Length > 0)
                    {
                        Logger.Log("  item is automatic; runs " + item.runsScripts);
                        List<string> auto = Util.splitString(item.runsScripts, '/');
                        ActionRunner.resetExecutionTimer();
                        runScripts(auto, formatDialogueInfo(new Dialogue(), null, null));
                    }
                }
                else
                {
                    Logger.Log("   adding " + item.itemName + " to roster " + rosterNum + "'s reserve supplies!");
                    inv.Add(item);
                    commonInventories[rosterNum] = inv;
                }
            }
            else
            {
                Logger.Log("ERROR: reserve supplies are null");
                if (item.useableWith == "automatic")
                {
                    // does the item automatically run a dialogue string? process it now
                    if (item.runsScripts != null && item.runsScripts.Length > 0)
                    {
                        Logger.Log("  item is automatic; runs " + item.runsScripts);
                        List<string> auto = Util.splitString(item.runsScripts, '/');
                        ActionRunner.resetExecutionTimer();
                        runScripts(auto, formatDialogueInfo(new Dialogue(), null, null));
                    }
                }
            }
        }
        else
        {
            Logger.Log("ERROR: item is null");
        }
    }

    public bool isAnArmyToSave(int armyNum)
    {
        return Util.isIntInList(armiesToSave, armyNum);
    }

    public void endBattle() // when "continue" is pressed
    {
        Logger.Log("running endBattle() in ControllerScript!");
        hideVictoryBox();

        for (int s = 0; s < armiesToSave.Count; s++)
        {
            battlefieldScript.removeStatusEffectsFromArmy(armiesToSave[s], 9999, true);
            // reset some data afterwards
            List<LoadedCharacter> charsToSave = getUnitsForArmyOrRoster(armiesToSave[s]); // armyOrRoster is kind of a catch-all value for what we want to save
            for (int c = 0; c < charsToSave.Count; c++)
            {
                battlefieldScript.resetUnitData(charsToSave[c], true);
            }
        }

        bool goToSceneInsteadOfLoading = true;

        if (humanPlayerLost && !isMultiplayer)
        {
            Logger.Log("   human player has lost! defeatSceneName = " + defeatSceneName);
            if (Util.testing == false && defeatSceneName == "")
            {
                goToSceneInsteadOfLoading = false;
                Logger.Log("   no defeatSceneName detected; goToSceneInsteadOfLoading = " + goToSceneInsteadOfLoading);
            }
            else
            {
                nextSceneName = defeatSceneName;
                Logger.Log("   setting nextSceneName to defeatSceneName; nextSceneName = " + nextSceneName);
            }
            
        }
        
        if (goToSceneInsteadOfLoading)
        {
            Logger.Log("*** preparing to load next scene! nextSceneName = " + nextSceneName + " ***");
            if (nextSceneName != null)
            {
                if (nextSceneName.Length > 0)
                {
                    newScene(nextSceneName);
                }
                else
                {
                    goToTitle();
                }
            }
            else
            {
                goToTitle();
            }
        }
        else
        {
            Logger.Log("*** preparing to reload saved game! SaveLoad.lastUsedSaveSlot = " + SaveLoad.lastUsedSaveSlot + " ***");

            // load saved game!
            loadGame(SaveLoad.lastUsedSaveSlot, false, "");
        }
    }

    public void restartBattle() // when "Restart Battle" is clicked in the ActionsMenu
    {
        Logger.Log("running restartBattle()! battleStartSlot = " + battleStartSlot + " ***");
        clearBattleMenu();

        if (battleStartSlot > -1)
        {
            if (SoundManager.player != null)
            {
                SoundManager.player.stopLoop("");
            }
            // load saved game!
            loadGame(battleStartSlot, false, "BS");
        }
        else
        {
            Logger.Log("ERROR: battleStartSlot = " + battleStartSlot + ". Battle start slot must be 0 or higher!");
            playSound("menuError");
        }
    }

    public void surrender() // when "Surrender" is clicked in the ActionsMenu
    {
        Logger.Log("running surrender()!");
        clearBattleMenu();

        humanPlayerLost = true;

        StartCoroutine(showVictoryBoxAfterDelay(0.5f, "Surrendered!", "Red", true));

        awardDefeatSpoils();
    }
    #region dialogue string actions

    #region DialogueMenu-related
    public void hidePortrait()
    {
        actionsMenuPortrait.SetActive(false);
    }

    public void showPortrait(PortraitValues portrait, string defaultFacialExpression, string color)
    {
        if (!actionsMenuPortrait.activeInHierarchy)
        {
            actionsMenuPortrait.SetActive(true);
        }
        actionsMenuPortrait.GetComponent<PortraitScript>().newPortrait(portrait, defaultFacialExpression, color);
    }

    public void forceNewFrame(int frameNum)
    {
        Logger.Log("running forceNewFrame() in ControllerScript; does nothing!");
    }

    public void forceNewBranch(int branchNum)
    {
        if (dialogueActive)
        {
            ActionRunner.clearQueue();
            dialogueMenuScript.newBranch(branchNum, false);
        }
    }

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
            dialogueMenuScript.stepBackInBranchHistory(stepsBack);
        }
    }

    public void addPortrait(string portraitName, string referenceName, string facing, string color, string facialExpression, int destinationPegX, int destinationPegY)
    {
        if (dialogueActive)
        {
            PortraitValues pValues = new PortraitValues();
            pValues.pName = portraitName;
            if (battlefieldScript != null)
            {
                LoadedCharacter unitData = getUnitDataFromName(portraitName);
                if (unitData.getName() != "None")
                {
                    if (color == "" || color == "default")
                    {
                        color = getUnitColor(unitData);
                    }
                    pValues = unitData.portrait;

                    // if we reference this portrait by its script ID, don't use that for readability's shake,
                    // but keep looking out for when the name does come up
                    if (referenceName.Contains("ID["))
                    {
                        referenceName = unitData.getName();
                    }
                }
                else
                {
                    pValues = Util.createPortraitValuesFor(portraitName);
                }
            }
            else
            {
                pValues = Util.createPortraitValuesFor(portraitName);
            }

            dialogueMenuScript.addPortrait(pValues, facialExpression, referenceName, facing, color, destinationPegX, destinationPegY);
        }
    }
    public void assignSpeaker(string charName)
    {
        Logger.Log("running assignSpeaker() in ControllerScript; charName = " + charName);
        showTalkingSymbol(charName);
        startBabbleForChar(charName);
    }

    public void addSpeakerPortrait(string facing, string forceExpression, int destinationPegX, int destinationPegY, string forcePortraitName)
    {
        if (dialogueActive && battlefieldInstance != null)
        {
            // find speakers's data
            string charName = dialogueMenuScript.speakerText.text;
            List<LoadedCharacter> speakersData = dialogueMenuScript.getSpeakersData();

            Logger.Log("running addSpeakerPortrait() in ControllerScript; charName = " + charName + " , forcePortraitName = " + forcePortraitName);
            LoadedCharacter unitData = getUnitDataFromName(charName, speakersData);

            string color = getUnitColor(unitData);

            string facialExpression = unitData.defaultFacialExpression;
            if (forceExpression != null && forceExpression.Length > 0)
            {
                facialExpression = forceExpression;
            }

            if (charName.Contains("ID["))
            {
                // if we reference this portrait by its script ID, don't use that for readability's shake,
                // but keep looking out for when the name does come up
                string usedCharName = unitData.getName();
            }
           

            if (unitData.getName() != "None")
            {
                Logger.Log("   found portrait data for " + charName + "! unitData.portrait.isUniquePortrait = " + unitData.portrait.isUniquePortrait);
                dialogueMenuScript.addPortrait(unitData.portrait, facialExpression, unitData.getName(), facing, color, destinationPegX, destinationPegY);                
            }
            else
            {
                Logger.Log("   couldn't find data for character " + charName + "!");
            }
        }
    }

    public void clearPortraits()
    {
        if (dialogueActive)
        {
            dialogueMenuScript.clearPortraits();
        }
    }

    public void flipPortrait(string referenceName)
    {
        dialogueMenuScript.flipPortrait(getNameFromScriptID(referenceName));        
    }

    public void movePortrait(string referenceName, int destinationPegX, int destinationPegY, float moveSpeed, bool glide)
    {
        dialogueMenuScript.movePortrait(getNameFromScriptID(referenceName), destinationPegX, destinationPegY, moveSpeed, glide);        
    }

    public void removePortrait(string referenceName)
    {
        dialogueMenuScript.removePortrait(getNameFromScriptID(referenceName));
    }

    public void spawnPortraitParticles(string referenceName, string presetName, int spawnDelay)
    {
        Logger.Log("running spawnPortraitParticles() in ControllerScript; referenceName = " + referenceName + "; presetName = " + presetName);
        dialogueMenuScript.spawnParticles(getNameFromScriptID(referenceName), presetName, spawnDelay);
    }

    public void changePortraitExpression(string referenceName, string facialExpression)
    {
        dialogueMenuScript.changePortraitExpression(getNameFromScriptID(referenceName), facialExpression);
    }
    #endregion

    public bool isUnitPresent(string charName)
    {
        Logger.Log("running isUnitPresent() in ControllerScript; charName = " + charName);
        LoadedCharacter unitData = new LoadedCharacter();
        bool result = false;

        if (battlefieldScript != null)
        {
            unitData = battlefieldScript.getUnitDataFromName(charName);
            if (unitData.category != "Not Found")
            {
                Logger.Log("   found " + charName + " on the battlefield!");
                result = true;
            }
            else
            {
                Logger.Log("   did NOT find " + charName + " on the battlefield!");
            }
        }
        else // no battlefield? try loaded characters
        {
            unitData = getUnitDataFromName(charName);
            if (unitData.category != "Not Found" && unitData.stats["Wound Level"] < 1)
            {
                Logger.Log("   found " + charName + " in loadedCharacters, and unwounded!");

                // also make sure the unit's in the main roster
                if (Util.isIntInList(Util.getRoster(Util.currRoster), unitData.uniqueID))
                {
                    Logger.Log("   " + charName + " is in the current roster as well");
                    result = true;
                }
            }
        }

        return result;
    }

    public bool isSpaceBlocked(int atY, int atX)
    {
        bool result = false;

        if (battlefieldScript != null)
        {
            result = battlefieldScript.isSpaceBlocked(atY, atX);
        }

        return result;
    }

    public List<List<int>> getAllCharCoords()
    {
        List<List<int>> coords = new List<List<int>>();

        if (battlefieldScript != null)
        {
            coords = battlefieldScript.getAllCharCoords();
        }

        return coords;
    }

    public List<int> getUnitCoords(string charName)
    {
        Logger.Log("running getUnitCoords() in ControllerScript; charName = " + charName);
        LoadedCharacter unitData = new LoadedCharacter();
        List<int> coords = null;

        if (battlefieldScript != null)
        {
            unitData = battlefieldScript.getUnitDataFromName(charName);
            if (unitData.category != "Not Found")
            {
                Logger.Log("   found " + charName + " on the battlefield at " + unitData.coords + "!");
                coords = unitData.coords;
            }
            else
            {
                Logger.Log("   did NOT find " + charName + " on the battlefield!");
            }
        }

        return coords;
    }

    public bool doesUnitHaveItem(string charName, string itemName, bool mustBeEquipped)
    {
        Logger.Log("running doesUnitHaveItem() in ControllerScript; charName = " + charName + "; itemName = " + itemName + "; mustBeEquipped = " + mustBeEquipped);
        bool result = false;

        if (!Util.isStringANumber(charName))
        {
            LoadedCharacter unitData = new LoadedCharacter();
            if (battlefieldScript != null)
            {
                unitData = battlefieldScript.getUnitDataFromName(charName);
                if (unitData.category == "Not Found")
                {
                    unitData = getUnitDataFromName(charName);
                }
            }
            else
            {
                unitData = getUnitDataFromName(charName);
            }
        
            if (unitData.category != "Not Found")
            {
                Logger.Log("   found " + charName);

                if (unitData.hasItemOfName(itemName))
                {
                    if (!mustBeEquipped)
                    {
                        result = true;
                    }
                    else
                    {
                        if (unitData.isNamedItemEquipped(itemName))
                        {
                            result = true;
                        }
                    }
                }
            }
        }
        else // charName is a number (not technically a string, but "string" is being used as shorthand for this argument class)
        {
            int armyNum = 0;
            int.TryParse(charName, out armyNum);
            List<LoadedCharacter> army = battlefieldScript.getPlayerArmy(armyNum, true);
            for (int a = 0; a < army.Count; a++)
            {
                if (army[a].hasItemOfName(itemName))
                {
                    if (!mustBeEquipped)
                    {
                        result = true;
                        break;
                    }
                    else if (army[a].isNamedItemEquipped(itemName))
                    {
                        result = true;
                        break;
                    }
                }
            }
        }

        return result;
    }

    public bool doesUnitHaveTag(string charName, string tagType, string tagParams)
    {
        Logger.Log("running doesUnitHaveTag() in ControllerScript; charName = " + charName + "; tagType = " + tagType + "; tagParams = " + tagParams);
        bool result = false;
        UnitTag tag = new UnitTag(tagType + "," + tagParams, -1, -1);

        if (!Util.isStringANumber(charName))
        {
            LoadedCharacter unitData = new LoadedCharacter();
            if (battlefieldScript != null)
            {
                unitData = battlefieldScript.getUnitDataFromName(charName);
                if (unitData.category == "Not Found")
                {
                    unitData = getUnitDataFromName(charName);
                }
            }
            else
            {
                unitData = getUnitDataFromName(charName);
            }

            if (unitData.category != "Not Found")
            {
                Logger.Log("   found " + charName);

                if (unitData.hasTag(tagType, tag.affectingSkillOrCharacter, tag.stringProperty, false))
                {
                    result = true;
                }
            }
        }
        else // charName is a number (not technically a string, but "string" is being used as shorthand for this argument class)
        {
            int armyNum = 0;
            int.TryParse(charName, out armyNum);
            List<LoadedCharacter> army = battlefieldScript.getPlayerArmy(armyNum, true);
            for (int a = 0; a < army.Count; a++)
            {
                if (army[a].hasTag(tagType, tag.affectingSkillOrCharacter, tag.stringProperty, false))
                {
                    result = true;
                    break;
                }
            }
        }

        return result;
    }

    public bool doesUnitHaveBioDetail(string charName, string detailType, string detailValuesStr)
    {
        Logger.Log("running doesUnitHaveBioDetail() in ControllerScript; charName = " + charName + "; detailType = " + detailType + "; detailValues = " + detailValuesStr);
        bool result = false;
        LoadedCharacter unitData = new LoadedCharacter();
        if (battlefieldScript != null)
        {
            unitData = battlefieldScript.getUnitDataFromName(charName);
            if (unitData.category == "Not Found")
            {
                unitData = getUnitDataFromName(charName);
            }
        }
        else
        {
            unitData = getUnitDataFromName(charName);
        }

        if (unitData.category != "Not Found")
        {
            Logger.Log("   found " + charName);

            List <string> detailValues = Util.splitString(detailValuesStr, ',');

            for (int v = 0; v < detailValues.Count; v++)
            {
                if (unitData.hasBioDetail(detailType, detailValues[v]))
                {
                    result = true;
                    break;
                }
            }
        }

        return result;
    }

    public bool doesCharHaveClearPath(string charName, int toY, int toX)
    {
        Logger.Log("running doesCharHaveClearPath() in ControllerScript; charName = " + charName + "; toY = " + toY + "; toX = " + toX);
        bool result = false;

        if (battlefieldScript != null)
        {
            result = battlefieldScript.doesCharHaveClearPath(charName, toY, toX);
        }

        return result;
    }

    public bool doesUnitHaveAttribute(string charName, string attributeType, string attributeValue)
    {
        Logger.Log("running doesUnitHaveAttribute() in ControllerScript; charName = " + charName + "; attributeType = " + attributeType + "; attributeValue = " + attributeValue);
        bool result = false;
        LoadedCharacter unitData = new LoadedCharacter();
        if (battlefieldScript != null)
        {
            unitData = battlefieldScript.getUnitDataFromName(charName);
            if (unitData.category == "Not Found")
            {
                unitData = getUnitDataFromName(charName);
            }
        }
        else
        {
            unitData = getUnitDataFromName(charName); 
        }

        if (unitData.category != "Not Found")
        {
            Logger.Log("   found " + charName);
            if (attributeType == "-ANY-")
            {
                attributeType = "";
            }
            if (unitData.hasAttribute(attributeType, attributeValue))
            {
                result = true;
            }
        }
        return result;
    }

    public LoadedCharacter getUnitDataFromUniqueID(int uniqueID, bool onBattlefieldOnly = false)
    {
        LoadedCharacter unitData = new LoadedCharacter();
        unitData.category = "Not Found";

        if (battlefieldScript != null)
        {
            unitData = battlefieldScript.getUnitDataFromUniqueID(uniqueID);
        }

        if (onBattlefieldOnly == false && unitData.category == "Not Found")
        {
            for (int f = 0; f < loadedCharacters.Count; f++)
            {
                if (loadedCharacters[f].uniqueID == uniqueID)
                {
                    unitData = loadedCharacters[f];
                    break;
                }
            }
        }

        return unitData;
    }

    public int getUniqueIDFromName(string charName)
    {
        Logger.Log("running getUniqueIDFromName(); charName = " + charName);
        int uniqueID = -1;
        if (battlefieldScript != null)
        {
            uniqueID = battlefieldScript.getUniqueIDFromName(charName);
        }

        if (uniqueID == -1)
        {
            if (charName.Contains("ID["))
            {
                Logger.Log("   charName is a script ID reference!");
                string idString = charName.Replace("ID[", "");
                idString = idString.Replace("]", "");

                int scriptIDNum = -1;
                int.TryParse(idString, out scriptIDNum);

                if (scriptIDNum > -1)
                {
                    Logger.Log("   searching for unit with scriptID " + scriptIDNum);
                    for (int g = loadedCharacters.Count - 1; g >= 0; g--)
                    {
                        if (loadedCharacters[g].scriptID == scriptIDNum)
                        {
                            Logger.Log("   found match: " + loadedCharacters[g].getName() + " the " + loadedCharacters[g].charClass);
                            uniqueID = loadedCharacters[g].uniqueID;
                            break;
                        }
                    }
                }
                else
                {
                    Logger.Log("ERROR: unable to parse idString " + idString + " into int form");
                }
            }
            else
            {
                if (loadedCharacters != null)
                {
                    for (int g = loadedCharacters.Count - 1; g >= 0; g--)
                    {
                        if (loadedCharacters[g].category == "character" && loadedCharacters[g].getName() == charName)
                        {
                            uniqueID = loadedCharacters[g].uniqueID;
                            break;
                        }
                    }
                }
            }
        }
        
        return uniqueID;
    }

    public LoadedCharacter getUnitDataFromName(string charName, List<LoadedCharacter> checkFirst = null)
    {
        Logger.Log("running getUnitDataFromName(); charName = " + charName);
        LoadedCharacter unitData = new LoadedCharacter();
        unitData.category = "Not Found";
        if (battlefieldScript != null)
        {
            unitData = battlefieldScript.getUnitDataFromName(charName, checkFirst);
        }

        if (unitData.category == "Not Found")
        {
            if (charName.Contains("ID["))
            {
                Logger.Log("   charName is a script ID reference!");
                string idString = charName.Replace("ID[", "");
                idString = idString.Replace("]", "");

                int scriptIDNum = -1;
                int.TryParse(idString, out scriptIDNum);

                if (scriptIDNum > -1)
                {
                    Logger.Log("   searching for unit with scriptID " + scriptIDNum);
                    for (int g = loadedCharacters.Count - 1; g >= 0; g--)
                    {
                        if (loadedCharacters[g].scriptID == scriptIDNum)
                        {
                            Logger.Log("   found match in loadedCharacters: " + loadedCharacters[g].getName() + " the " + loadedCharacters[g].charClass);
                            unitData = loadedCharacters[g];
                            break;
                        }
                    }
                }
                else
                {
                    Logger.Log("ERROR: unable to parse idString " + idString + " into int form");
                }
            }
            else
            {
                if (loadedCharacters != null)
                {
                    for (int g = loadedCharacters.Count - 1; g >= 0; g--)
                    {
                        if (loadedCharacters[g].category == "character" && loadedCharacters[g].getName() == charName)
                        {
                            unitData = loadedCharacters[g];
                            break;
                        }
                    }
                }
            }   
        }

        return unitData;
    }
    #endregion
}
