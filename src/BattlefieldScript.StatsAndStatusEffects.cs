using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using TMPro;

public partial class BattlefieldScript : MonoBehaviour
{
    #region checkFor

    public bool checkForCombatBark(LoadedCharacter unitData, LoadedCharacter secondaryUnitData, string ofType, int barkChance = 100)
    { // checks unit's Dialogue Ref Node for a Dialogue Ref w/ the right type + case, then queues the barked Dialogue in ControllerScript as a Dialogue Info. BARK will try before others.
        bool success = false;
        int randomRoll = Util.getRandomInt(0, 100);
        Logger.Log("running checkForCombatBark(); bark type " + ofType + "; randomRoll = " + randomRoll + " and barkChance = " + barkChance);
        // getRandomInt(0, 100) is compared with <=, so a barkChance of 0 can still bark when the
        // roll is 0, and a barkChance of 100 or more always passes the roll.
        if (randomRoll <= barkChance)
        { // the unit has a chance to bark, based on their Bark Frequency stat!
            // This empty dictionary is overwritten by getDialogue right away; only a null or
            // "_Generic" result stops the bark.
            Dictionary<string, string> dialogueRef = new();
            Dictionary<string, string> secondaryDialogueRef = null;

            // first check the unit's special Dialogue Refs, getting their Bark of the right Type and Case
            dialogueRef = unitData.getDialogue(new List<string>() { ofType }, null, false, false);

            // unless the bark is "Generic," this will be "_Generic"
            // if it's for end of battle (Victory or Defeat), we already know it'll have something. if it's for another type like Hit, it doesn't 100% have to have something.
            if (dialogueRef != null && dialogueRef["id"] != "_Generic") // then it's a real bark for this scene and context!
            {
                Logger.Log("   found a valid " + ofType + " bark: " + dialogueRef["id"] + "!");
                // success is set only once a non-generic bark is found, so a false return covers
                // both a failed roll and a unit with nothing specific to say.
                success = true; // this flag prevents the check from going below the Dialogue ref; if we found a Bark we don't need to do that!

                // for proc-gen characters, we need to re-generate the Dialogue now
                if (unitData.isProcGen)
                {
                    // The regenerated dialogue replaces the stored one before the conversion
                    // below, so the queued text comes from the regenerated version and not from
                    // dialogueRef.
                    Dictionary<string, string> refreshedDialogueRef = controllerScript.getCharGenerator().regenerateDialogue(dialogueRef["id"], ofType, unitData, false);
                    unitData.updateDialogue(refreshedDialogueRef);
                }

                // next, see if anyone will respond. by default the responder is secondaryUnitData; if the barker is defeated, find the closest ally instead
                LoadedCharacter responderData = secondaryUnitData;

                // NOTE!!! Under death rules that bring units back, there is no Defeat Response.
                if (ofType == "Defeat" && !unitData.isGeneric && !controllerScript.deathRules.Contains("Back at ") && !controllerScript.deathRules.Contains("Max Health "))
                {
                    // For a non-generic unit's Defeat the responder becomes the nearest unit in
                    // the barker's own army and no longer the passed secondary unit; if none is
                    // found, responderData is null and only the bark is queued.
                    responderData = Util.getCharacterClosestToCharacter(getPlayerArmy(unitData.unitArmy, true, false), unitData); // get the closest unit, same army, any status
                    if (responderData != null)
                    {
                        Logger.Log("   someone is reacting to unit's death monologue! " + responderData.getName() + " from army " + unitData.unitArmy);
                        // This assumes a "Defeat Response" entry always comes back, since its "id"
                        // is read on the next line without a null check.
                        secondaryDialogueRef = responderData.getDialogue(new List<string>() { "Defeat Response" }, null, false, true);
                        // Unlike the barker, the responder's dialogue is regenerated whether or
                        // not they are proc-gen.
                        Dictionary<string, string> refreshedDialogueRef = controllerScript.getCharGenerator().regenerateDialogue(secondaryDialogueRef["id"], "Defeat Response", responderData, false);
                        responderData.updateDialogue(refreshedDialogueRef);
                    }
                }

                // now actually convert the dialogue to the right form and adds it to the DialogueManager
                Logger.Log("   now converting bark(s) to dialogue...");
                Dialogue tempConv = new Dialogue();
                // first, UnitData and DialogueRef are saved as variables, parameters. If we make them branches, they won't speak in the right order or facing the right way!
                // create a new, temp Dislogue object with these, send it to Format Dialogue Info, then send to Queue Dialogue.
                // note that the speakers need to be switched here, because the nonspeaker will output first in the Array

                if (secondaryDialogueRef != null)
                { // there's a response to the bark!
                    // The barker's branch is paired with secondaryUnitData while the responder's
                    // is paired with the barker; the speaker-switch note above explains why each
                    // is built against the other party.
                    DialogueBranch unitBranch = Util.convertDictionaryToDialogueBranch(unitData, dialogueRef, secondaryUnitData, "left", false, false);
                    DialogueBranch secondBranch = Util.convertDictionaryToDialogueBranch(responderData, secondaryDialogueRef, unitData, "left", true, false);
                    // Branches whose text came back null are dropped, so a reply can be left
                    // without the bark, or the other way round.
                    if (unitBranch.text != null) {tempConv.branches.Add(unitBranch);}
                    if (secondBranch.text != null) {tempConv.branches.Add(secondBranch);}
                }
                else
                { // only the bark!
                    tempConv = Util.convertDictionaryToDialogue(unitData, dialogueRef, responderData, "left", null, true, false);
                }

                // The conversation ID is built from the barker's name and the bark type, so two
                // barks of the same type from the same unit share one ID.
                tempConv.convID = "Combat Bark: " + unitData.getName() + " " + ofType;

                // Only branch zero is read, so a conversation that ended up with no branches would
                // throw here; both bark paths above are expected to leave at least one branch.
                int charCount = tempConv.branches[0].text.Length;
                DialogueInfo formattedDialogue = controllerScript.formatDialogueInfo(tempConv, unitData, responderData);
                controllerScript.queueDialogue(formattedDialogue);
            }
        }
        return success;
    }

    /// <summary>
    /// Passes straight through to the controller.
    /// </summary>
    public void resetFOV()
    {
        controllerScript.resetFOV();
    }

    #endregion

    #region helperMethods

    /// <summary>
    /// Camera bounds are recalculated only once the camera has stopped, so they match the final
    /// zoom state.
    /// </summary>
    public void doneAnimatingCamera()
    {
        animatingCamera = false;
        controllerScript.calculateCamBounds(zoomedIn);
    }

    /// <summary>
    /// This sets waitingToEndCombatSequence, which endCombatSequence clears again, so the flag
    /// marks a wrap-up that has been scheduled but not yet run.
    /// </summary>
    public IEnumerator waitToEndCombatSequence()
    { // at the end of combat, we wait a bit to fade the HUD, check for victory, show level ups, etc.
        // note that when the player kills everyone on the map, this doesn't matter because the game is basically over!
        waitingToEndCombatSequence = true;

        // long enough to clear the combat sound and the Dodge tweens
        yield return new WaitForSeconds(2.0f);
        // endCombatSequence can also be reached directly; the inCombat check there stops a second
        // run from repeating the wrap-up.
        endCombatSequence();
    }

    public void endCombatSequence()
    {
        Logger.Log("running endCombatSequence() in BattlefieldScript; levelUpsQueued.Count = " + levelUpsQueued.Count + "; controllerScript.isDialogueActive() = " + controllerScript.isDialogueActive());
        // Guards against running the wrap-up twice; only the first call after a fight does any
        // work.
        if (inCombat)
        {
            if (waitToConcludeAttackRoutines.Count > 0)
            {
                Logger.Log("   but wait--a concludeAttack() is pending! forcing it to run now...");
                // A pending attack conclusion is run right away so that deaths and level-ups are
                // settled before the victory and level-up checks below.
                concludeAttack();
            }

            // inCombat is cleared before anything else reads game state, so nested calls triggered
            // from here take the "already ended" path.
            inCombat = false;
            grayOutUnits(); // this might be getting called again, twice if the player defeated their opponent and the controller contains this function too

            controllerScript.fadeTextOverlay();
            if (peopleDied)
            {
                // The victory check runs only when someone died, because a fight with no deaths
                // cannot change who has won.
                controllerScript.victoryCheck();
            }

            if (levelUpsQueued.Count > 0)
            {
                // levelUps go after battles, regardless of whether someone Lost
                controllerScript.hideActionsMenu();
                // While an anim-bar level-up is queued, the level-up display is left for later,
                // and the turn flow below is skipped as well because of the else-if.
                if (!isAnimBarLevelUpQueued())
                { // don't trigger level animations if there's combat dialogue!
                    displayLevelUp();
                }
            }
            else if (!controllerScript.isDialogueActive())
            {
                // A winningArmy of -1 means nobody has won yet; any other value goes to the
                // victory box instead of resuming play.
                if (controllerScript.winningArmy == -1)
                { // the player survived this battle, game continues
                    if (selectedUnit > -1)
                    {
                        controllerScript.showActionsMenu();
                    }
                    unpauseGame();

                    // The order matters: an AI that is mid-skill resumes its own turn first, and
                    // only an idle AI on a CPU turn starts a fresh turn.
                    if (isComputerBrainActive())
                    { // the AI is in the middle of using a skill! resume its turn
                        Logger.Log("   finished AI skill via endCombatSequence()!");
                        resumeAITurn();
                    }
                    else if (controllerScript.isCPUTurn())
                    { // the computer brain is done! new CPU turn
                        Logger.Log("   computerBrain is done, and it's a CPU turn--initiate new turn!");
                        controllerScript.newTurn();
                    }
                    else
                    { // it's the player's turn--start it!
                        addSelector();
                        if (!explorationMode)
                        {
                            // Once every unit of the current army is done, the player is asked to
                            // end the turn instead of being given a selector.
                            if (hasEveryoneGone(currArmyNum))
                            { // the player is done! automatically go to end turn
                                controllerScript.askToEndTurn();
                            }
                            else if (selectedUnit > -1)
                            { // activate the actions and selection
                                getUnitScript(selectedUnit).showSelectionAnim();
                                // canMoveAfterAttack keeps the unit's turn open, so move spaces
                                // are shown again after the attack.
                                if (canMoveAfterAttack)
                                { // we explicitly left their turn NOT ended, so let's move if they want!
                                    placeMoveSpaces("Take Turn", selectedUnit);
                                }
                            }
                        }
                        else
                        { // exploration mode, grayout disabled
                            // In exploration mode units are reset instead of grayed, so nobody
                            // stays locked out after a fight.
                            resetUnits(); // we don't want everyone to go gray
                            if (selectedUnit > -1)
                            { // similarly, activate actions and selection
                                getUnitScript(selectedUnit).showSelectionAnim();
                                placeMoveSpaces("Take Turn", selectedUnit);
                            }
                            else
                            { // if the unit died, we select the next character in the field
                                // A selectedUnit of -1 here means the acting unit is gone, so
                                // selection moves to the next unit in the army.
                                selectNextCharInArmy(currArmyNum);
                            }
                        }
                    }
                }
                else {
                    controllerScript.checkToShowVictoryBox(1f);
                    controllerScript.hideActionsMenu();
                }
            }
        }
        else
        {
            Logger.Log("...but combat has already been ended! skipping.");
        }
        
        // This stops a freshly created enumerator and not the running instance, so it does not
        // halt an ongoing wait; the flag is cleared on the next line either way.
        StopCoroutine(waitToEndCombatSequence());
        waitingToEndCombatSequence = false;
    }

    /// <summary>
    /// Returns true for an empty army. Frozen and Stunned units count as done, and so do units
    /// whose effective army differs, which covers units controlled by another side.
    /// </summary>
    public bool hasEveryoneGone(int onArmy)
    {
        bool everyoneGone = true;

        List<LoadedCharacter> unitsOnArmy = getPlayerArmy(onArmy, true, true);

        for (int i = 0; i < unitsOnArmy.Count; i++)
        {
            if (!unitsOnArmy[i].turnEnded && !unitsOnArmy[i].hasStatus("Frozen",-1) && !unitsOnArmy[i].hasStatus("Stunned",-1) && unitsOnArmy[i].getEffectiveArmy() == onArmy)
            { // if anyone is not gray, they still have their turn!
                everyoneGone = false;
                break;
            }
        }

        return everyoneGone;
    }

    public int numOfLevelUpsQueued()
    {
        return levelUpsQueued.Count;
    }

    #endregion

    #region ComputerBrain

    public void loadComputerBrain(int forArmy, List<ArmyInfo> armyInfo, AIValues aiProfile, List<List<int>> armiesToDefeat, List<List<int>> unitsToProtect, List<List<int>> unitsToCapture)
    {
        Logger.Log("running loadComputerBrain() in BattlefieldScript; forArmy " + forArmy);
        // The handicap is applied to the profile before its values are logged and handed on, so
        // the brain only ever sees the adjusted values.
        aiProfile.setHandicap();

        aiProfile.listValues();
        computerBrainScript.passData(controllerScript, battlefieldInstance.GetComponent<BattlefieldScript>(), armyInfo, aiProfile, armiesToDefeat, unitsToProtect, unitsToCapture, units, terrain, forArmy, bFieldWidth, bFieldHeight);
    }

    public void clearComputerBrain()
    {
        // Only deactivates the brain; the data passed in through loadComputerBrain is left in
        // place.
        computerBrainScript.active = false;
    }

    public void initiateAITurn()
    {
        computerBrainScript.initiateAITurn();
    }

    #endregion

    #region queryFunctions

    /// <summary>
    /// The result comes straight from getUnitDataFromName with no "Not Found" check, so an unknown
    /// name gets whatever the lookup's placeholder returns.
    /// </summary>
    public string getStringStatFromChar(string name, string stat)
    {
        Logger.Log("running getStringStatFromChar() in BattlefieldScript; name = " + name + ", stat = " + stat);
        string result = getUnitDataFromName(name).getStringStat(stat);

        Logger.Log("   ...resulting stringValue = " + result);

        return result;
    }

    /// <summary>
    /// Unknown stats, missing maps and unknown relationship targets all give 0, so callers cannot
    /// tell a real 0 from a failed lookup.
    /// </summary>
    public int getStatFromChar(string name, string stat)
    {
        int statValue = 0;
        LoadedCharacter unitData = getUnitDataFromName(name);

        if (stat == "Army")
        {
            statValue = unitData.unitArmy;
        }
        else if (stat == "Y Coord")
        {
            // coords is stored as [y, x], so "Y Coord" reads index 0 and "X Coord" reads index 1.
            statValue = unitData.coords[0];
        }
        else if (stat == "X Coord")
        {
            statValue = unitData.coords[1];
        }
        else if (stat == "Elev")
        { // the character's elevation
            statValue = getElevAtCoords(unitData.coords[0], unitData.coords[1], false);
        }
        else if (stat.Contains("BASE "))
        {
            // "BASE Speed", for example, reads baseStats["Speed"] and not the effective stats map.
            stat = stat.Replace("BASE ","");

            if (unitData.baseStats != null && unitData.baseStats.ContainsKey(stat))
            {
                statValue = unitData.baseStats[stat];
            }
        }
        else if (stat.Contains("Familiarity "))
        {
            string otherCharName = stat.Replace("Familiarity ", "");

            int otherCharUID = getUnitDataFromName(otherCharName).uniqueID;
            // "-ANY-" is checked only after the name lookup fails, so a character actually named
            // "-ANY-" would be read as that character.
            if (otherCharUID > -1)
            {
                statValue = unitData.getFamiliarityValue(otherCharUID);
            }
            else if (otherCharName == "-ANY-")
            { // special exception; if "-ANY-" were provided in the name field instead check highestFamiliarityValue()
                statValue = unitData.getHighestFamiliarityValue();
            }
        }
        else if (stat.Contains("Friendship "))
        {
            string otherCharName = stat.Replace("Friendship ", "");

            int otherCharUID = getUnitDataFromName(otherCharName).uniqueID;
            if (otherCharUID > -1)
            {
                statValue = unitData.getFriendshipValue(otherCharUID);
            }
            else if (otherCharName == "-ANY-")
            { // special exception; if "-ANY-" were provided in the name field instead check highestFriendshipValue()
                statValue = unitData.getHighestFriendshipValue();
            }
        }
        else if (stat.Contains("Romance "))
        {
            string otherCharName = stat.Replace("Romance ", "");

            int otherCharUID = getUnitDataFromName(otherCharName).uniqueID;
            if (otherCharUID > -1)
            {
                statValue = unitData.getRomanceValue(otherCharUID);
            }
            else if (otherCharName == "-ANY-")
            { // special exception; if "-ANY-" were provided in the name field instead check highestRomanceValue()
                statValue = unitData.getHighestRomanceValue();
            }
        }
        else
        {
            if (unitData.stats != null && unitData.stats.ContainsKey(stat))
            {
                statValue = unitData.stats[stat];
            }
        }

        return statValue;
    }

    /// <summary>
    /// Returns 0 when either unit has no coords, which looks the same as two units on one space.
    /// </summary>
    public int getDistanceBetweenUnits(LoadedCharacter unitData, LoadedCharacter unit2Data)
    {
        int distance = 0;

        if (unitData.coords != null && unit2Data.coords != null)
        {
            distance = Util.getDistBetweenCoords(unitData.coords[0],unitData.coords[1],unit2Data.coords[0],unit2Data.coords[1]);
        }

        return distance;
    }

    public int getDistanceBetweenCharacters(string char1, string char2)
    {
        int distance = 0;

        LoadedCharacter unitData = getUnitDataFromName(char1);
        if (unitData.category != "Not Found")
        {
            LoadedCharacter unit2Data = getUnitDataFromName(char2);
            if (unit2Data.category != "Not Found")
            {
                // Returns 0 when either name is not found, which looks the same as two units on
                // one space.
                distance = Util.getDistBetweenCoords(unitData.coords[0],unitData.coords[1],unit2Data.coords[0],unit2Data.coords[1]);
            }
        }

        return distance;
    }

    public int getDistanceToSpace(string charName, int yDest, int xDest)
    {
        int distance = 0;

        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found")
        {
            distance = Util.getDistBetweenCoords(unitData.coords[0],unitData.coords[1],yDest,xDest);
        }

        return distance;
    }

    /// <summary>
    /// A unit belongs to the group when any of its AggroGroup tags matches; it is added once and
    /// loses both Passive and Immobile.
    /// </summary>
    public List<LoadedCharacter> aggroGroup(int groupNumber)
    {
        Logger.Log("running aggroGroup() in BattlefieldScript; groupNumber = " + groupNumber);

        List<LoadedCharacter> aggroedUnitData = new List<LoadedCharacter>();

        for (int a = 0; a < units.Count; a ++)
        {
            for (int u = 0; u < units[a].Count; u ++)
            {
                if (units[a][u].hasTag("AggroGroup"))
                { // this unit has a technical group number stat, let's see if it matches
                    List<UnitTag> groupTags = units[a][u].getTags("AggroGroup");
                    for (int t = 0; t < groupTags.Count; t ++)
                    {
                        if (groupTags[t].intProperty == groupNumber)
                        { // a match! aggro the unit(s)
                            Logger.Log("   unit " + units[a][u].uniqueID + ", " + units[a][u].getName() + ", is a member of AggroGroup number " + groupNumber + "--removing Passive tags");
                            units[a][u].removeTags("Passive");
                            units[a][u].removeTags("Immobile");
                            aggroedUnitData.Add(units[a][u]);
                            // The break stops a unit with duplicate matching tags from being added
                            // to the result twice.
                            break;
                        }
                    }
                }
            }
        }

        return aggroedUnitData;
    }

    #endregion

    #region StuffHappens

    /// <summary>
    /// A door name is tried first; coordinates are used only when the name is not found, so a valid
    /// name overrides any coordinates given.
    /// </summary>
    public void lockDoor(int atY, int atX, string doorName, bool onLoadedAction = false)
    {
        Logger.Log("running lockDoor() in BattlefieldScript; coords " + atY + "," + atX + " and doorName " + doorName);
        LoadedCharacter unitData = getUnitDataFromName(doorName);
        if (unitData.category == "Not Found")
        { // the name isn't present or provided, use the coords to determine which door we want to change the state of
            int vectorPos = getVectorPosFromCoords(atY,atX);
            unitData = getUnitDataFromUniqueID(getUniqueIDFromVectorPos(vectorPos,"object"));
        }

        if (unitData.category != "Not Found")
        {
            // Locking goes through openDoor with the "Locked" state; the three door actions differ
            // only in the state string they pass.
            openDoor(null, unitData,"Locked", onLoadedAction);
            Logger.Log("    unitData.moveType now = " + unitData.moveType);
        }
        Logger.Log("    unitData.moveType now = " + unitData.moveType);
    }

    public void openDoorAction(int atY, int atX, string doorName, bool onLoadedAction = false)
    {
        Logger.Log("running openDoorAction() in BattlefieldScript; coords " + atY + "," + atX + " and doorName " + doorName);
        LoadedCharacter unitData = getUnitDataFromName(doorName);
        if (unitData.category == "Not Found")
        { // the name isn't present or provided, use the coords to determine which door we want to change the state of
            int vectorPos = getVectorPosFromCoords(atY,atX);
            unitData = getUnitDataFromUniqueID(getUniqueIDFromVectorPos(vectorPos,"object"));
        }

        if (unitData.category != "Not Found")
        {
            openDoor(null, unitData,"Open", onLoadedAction);
            Logger.Log("    unitData.moveType now = " + unitData.moveType);
        }
    }

    public void unlockDoor(int atY, int atX, string doorName, bool onLoadedAction = false)
    {
        Logger.Log("running unlockDoor() in BattlefieldScript; coords " + atY + "," + atX + " and doorName " + doorName);
        LoadedCharacter unitData = getUnitDataFromName(doorName);
        if (unitData.category == "Not Found")
        { // the name isn't present or provided, use the coords to determine which door we want to change the state of
            int vectorPos = getVectorPosFromCoords(atY,atX);
            unitData = getUnitDataFromUniqueID(getUniqueIDFromVectorPos(vectorPos,"object"));
        }

        if (unitData.category != "Not Found")
        {
            // Unlocking sets the door to "Closed", not "Open".
            openDoor(null, unitData,"Closed", onLoadedAction);
            Logger.Log("    unitData.moveType now = " + unitData.moveType);
        }
    }

    #endregion

    #region changeValues

    /// <summary>
    /// Returns true whenever the character exists, even if the stat was not recognised or the value
    /// was malformed and nothing changed.
    /// </summary>
    public bool setStatFromAction(string charName, string stat, string operationOrString)
    {
        bool success = false;
        // operationOrString is a plain string for stats like Name and Race, and an operation for stats like Leadership and HP.
        Logger.Log("running setStatFromAction() in BattlefieldScript; name: " + charName + ", stat: " + stat + ", operationOrString: " + operationOrString);

        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found")
        {
            if (stat == "Army") // the character's army number
            {
                // The army may change through an operation string; the unit is recoloured from the
                // new army's info right away, so the sprite always matches its side.
                unitData.unitArmy = Util.operate(operationOrString,unitData.unitArmy);
                string updateColor = controllerScript.getArmyInfo(unitData.unitArmy).colorName;
                getUnitScript(unitData.uniqueID).changeColor(updateColor);
            }
            else if (stat == "Base Class")
            {
                unitData.baseClass = operationOrString;
            }
            else if (stat == "Class")
            {
                unitData.charClass = operationOrString;
            }
            else if (stat == "Coords")
            {
                List<string> separatedCoords = Util.splitString(operationOrString,':');

                // If parsing fails, TryParse writes 0 and not the current coordinate, so a bad
                // half still moves the unit toward 0 on that axis.
                int y = unitData.coords[0];
                int x = unitData.coords[1];
                if (separatedCoords.Count > 1)
                { // two coords separated by a :
                   int.TryParse(separatedCoords[0], out y);
                   int.TryParse(separatedCoords[1], out x);
                    placeUnitOnSpace(unitData.uniqueID, y, x);
                }
                else
                {
                    Logger.Log("ERROR: misformatted coordinates! Make sure there are two, delimited with a :");
                }
            }
            else if (stat == "Default Expression")
            {
                unitData.defaultFacialExpression = operationOrString;
            }
            else if (stat == "Facing")
            {
                faceUnit(getUnitScript(unitData.uniqueID), unitData.uniqueID, operationOrString);
            }
            else if (stat == "Load ID")
            {
                // ':' stands in for '/' in Load IDs, so a colon can't appear in a stored Load ID.
                unitData.loadID = operationOrString.Replace(':','/'); // will fail to work properly if we have any : for other reasons in our Load ID
            }
            else if (stat == "Move Sound")
            {
                unitData.moveSound = operationOrString;
                getUnitScript(unitData.uniqueID).unitMoveSound = operationOrString;
            }
            else if (stat == "Move Type")
            {
                // Both moveType and defaultMoveType are set so the change survives any later reset
                // to the default.
                unitData.moveType = operationOrString;
                unitData.defaultMoveType = operationOrString;
            }
            else if (stat == "Name")
            {
                // A colon-separated value becomes the list of name parts.
                unitData.charName = Util.splitString(operationOrString,':');
            }
            else if (stat == "Player Ref")
            {
                unitData.playerRef = operationOrString;
            }
            else if (stat == "Race")
            {
                unitData.raceAndGender[0] = operationOrString;
            }
            else if (stat == "Sex")
            {
                unitData.raceAndGender[1] = operationOrString;
            }
            else if (stat == "Sexual Preference")
            {
                unitData.raceAndGender[2] = operationOrString;
            }
            else if (stat == "Sprite Set")
            {
                unitData.spriteSet = operationOrString;
                getUnitScript(unitData.uniqueID).changeSprite(unitData.spriteSet, true);
            }
            else if (stat == "Turn Ended")
            {
                bool turnEndedBoolean = Util.stringToBool(operationOrString);
                unitData.turnEnded = turnEndedBoolean;
                // The unit's gray state is updated right away so the visuals match turnEnded.
                unitObjects[getUnitObjectPos(unitData.uniqueID)].GetComponent<UnitScript>().grayOut(turnEndedBoolean);
            }
            else if (stat.Contains("Familiarity"))
            {
                // These checks use Contains and come after the exact-match stats, so any other
                // stat name containing "Familiarity", "Friendship" or "Romance" lands here.
                string otherCharName = stat.Replace("Familiarity ", "");

                int otherCharUID = getUniqueIDFromName(otherCharName);
                if (otherCharUID > -1)
                {
                    int priorValue = unitData.getFamiliarityValue(otherCharUID);
                    Logger.Log(unitData.getName() + "'s Familiarity value for " + otherCharName + " was " + priorValue + "...");
                    if (unitData.familiarity.ContainsKey(otherCharUID))
                    {
                        unitData.familiarity[otherCharUID] = Util.operate(operationOrString, priorValue);
                    }
                    else
                    {
                        // A character with no stored value starts from 0, so "+5" gives 5.
                        unitData.familiarity.Add(otherCharUID,Util.operate(operationOrString, 0));
                    }
                    Logger.Log("...and from priorValue priorValue, is now " + unitData.getFamiliarityValue(otherCharUID) + "!");
                }
                else if (otherCharName.Contains("List:"))
                { // this is for applying the Familiarity change to each character in a list
                    // "List:Key" applies the same operation to every name in that ActionRunner
                    // list; names that can't be resolved are skipped without a message.
                    string listKey = otherCharName.Replace("List:","");
                    List<string> charsInList = ActionRunner.getList(listKey);
                    Logger.Log("list detected! setting " + unitData.getName() + "'s Familiarity value for " + charsInList.Count + " characters in " + listKey + "...");

                    for (int a = 0; a < charsInList.Count; a++)
                    {
                        Logger.Log("   charsInList " + a + " = " + charsInList[a]);
                        otherCharUID = getUniqueIDFromName(charsInList[a]);
                        if (otherCharUID > -1)
                        {
                            Logger.Log(unitData.getName() + "'s Familiarity value for "  + charsInList[a] + " was " + unitData.getFamiliarityValue(otherCharUID) + "...");
                            if (unitData.familiarity.ContainsKey(otherCharUID))
                            {
                                unitData.familiarity[otherCharUID] = Util.operate(operationOrString, unitData.getFamiliarityValue(otherCharUID));
                            }
                            else
                            {
                                unitData.familiarity.Add(otherCharUID,Util.operate(operationOrString, 0));
                            }
                            Logger.Log("...and is now " + unitData.getFamiliarityValue(otherCharUID) + "!");
                        }
                    }
                }
            }
            else if (stat.Contains("Friendship"))
            {
                string otherCharName = stat.Replace("Friendship ", "");

                int otherCharUID = getUniqueIDFromName(otherCharName);
                if (otherCharUID > -1)
                {
                    int priorValue = unitData.getFriendshipValue(otherCharUID);
                    Logger.Log(unitData.getName() + "'s Friendship value for " + otherCharName + " was " + priorValue + "...");
                    if (unitData.friendship.ContainsKey(otherCharUID))
                    {
                        unitData.friendship[otherCharUID] = Util.operate(operationOrString, priorValue);
                    }
                    else
                    {
                        unitData.friendship.Add(otherCharUID,Util.operate(operationOrString, 0));
                    }
                    Logger.Log("...and is now " + unitData.getFriendshipValue(otherCharUID) + "!");
                }
                else if (otherCharName.Contains("List:"))
                { // this is for applying the Friendship change to each character in a list
                    string listKey = otherCharName.Replace("List:","");
                    List<string> charsInList = ActionRunner.getList(listKey);
                    Logger.Log("list detected! setting " + unitData.getName() + "'s Friendship value for " + charsInList.Count + " characters in " + listKey + "...");

                    for (int a = 0; a < charsInList.Count; a++)
                    {
                        Logger.Log("   charsInList " + a + " = " + charsInList[a]);
                        otherCharUID = getUniqueIDFromName(charsInList[a]);
                        if (otherCharUID > -1)
                        {
                            Logger.Log(unitData.getName() + "'s Friendship value for "  + charsInList[a] + " was " + unitData.getFriendshipValue(otherCharUID) + "...");
                            if (unitData.friendship.ContainsKey(otherCharUID))
                            {
                                unitData.friendship[otherCharUID] = Util.operate(operationOrString, unitData.getFriendshipValue(otherCharUID));
                            }
                            else
                            {
                                unitData.friendship.Add(otherCharUID,Util.operate(operationOrString, 0));
                            }
                            Logger.Log("...and is now " + unitData.getFriendshipValue(otherCharUID) + "!");
                        }
                    }
                }
            }
            else if (stat.Contains("Romance"))
            {
                string otherCharName = stat.Replace("Romance ", "");

                int otherCharUID = getUniqueIDFromName(otherCharName);
                if (otherCharUID > -1)
                {
                    int priorValue = unitData.getRomanceValue(otherCharUID);
                    Logger.Log(unitData.getName() + "'s Romance value for " + otherCharName + " was " + unitData.getRomanceValue(otherCharUID) + "...");
                    if (unitData.romance.ContainsKey(otherCharUID))
                    {
                        unitData.romance[otherCharUID] = Util.operate(operationOrString, priorValue);
                    }
                    else
                    {
                        unitData.romance.Add(otherCharUID,Util.operate(operationOrString, 0));
                    }
                    Logger.Log("...and is now " + unitData.getRomanceValue(otherCharUID) + "!");
                }
                else if (otherCharName.Contains("List:"))
                { // this is for applying the Romance change to each character in a list
                    string listKey = otherCharName.Replace("List:","");
                    List<string> charsInList = ActionRunner.getList(listKey);
                    Logger.Log("list detected! setting " + unitData.getName() + "'s Romance value for " + charsInList.Count + " characters in " + listKey + "...");

                    for (int a = 0; a < charsInList.Count; a++)
                    {
                        Logger.Log("   charsInList " + a + " = " + charsInList[a]);
                        otherCharUID = getUniqueIDFromName(charsInList[a]);
                        if (otherCharUID > -1)
                        {
                            Logger.Log(unitData.getName() + "'s Romance value for "  + charsInList[a] + " was " + unitData.getRomanceValue(otherCharUID) + "...");
                            if (unitData.romance.ContainsKey(otherCharUID))
                            {
                                unitData.romance[otherCharUID] = Util.operate(operationOrString, unitData.getRomanceValue(otherCharUID));
                            }
                            else
                            {
                                unitData.romance.Add(otherCharUID,Util.operate(operationOrString, 0));
                            }
                            Logger.Log("...and is now " + unitData.getRomanceValue(otherCharUID) + "!");
                        }
                    }
                }
            }
            else if (stat == "Morale")
            { // Golems have no morale
                // Morale changes are skipped for Golems and for units without a Morale stat.
                if (unitData.raceAndGender[0] != "Golem" && unitData.stats != null && unitData.stats.ContainsKey(stat))
                {
                    unitData.setMorale(operationOrString);
                }
            }
            else
            {
                if (unitData.stats != null && unitData.stats.ContainsKey(stat))
                {
                    // Effective and base stats are both updated with the same operation, so a "+2"
                    // raises each by 2 on its own.
                    unitData.stats[stat] = Util.operate(operationOrString, unitData.stats[stat]);
                    if (stat == "Damage" || stat == "Drain")
                    {
                        if (unitData.stats[stat] < 0)
                        {
                            // Damage and Drain are clamped at 0 after the operation, so "-10" on a
                            // Damage of 4 gives 0 and not -6.
                            unitData.stats[stat] = 0; // damage can't go lower than 0
                        }
                    }
                    else if (stat == "Speed")
                    { // speed is more complicated as it has to set Max Steps
                        // Speed changes also apply the same operation to Max Steps, which assumes
                        // a Max Steps entry exists whenever Speed does.
                        unitData.stats["Max Steps"] = Util.operate(operationOrString, unitData.stats["Max Steps"]);
                    }
                }
                if (unitData.baseStats != null && unitData.baseStats.ContainsKey(stat))
                { // base stats tracks temporary changes--an effective stat of 0 can still have a corresponding base stat (changes would stack)
                    unitData.baseStats[stat] = Util.operate(operationOrString, unitData.baseStats[stat]);
                    if (stat == "Damage" || stat == "Drain")
                    {
                        if (unitData.baseStats[stat] < 0)
                        {
                            unitData.baseStats[stat] = 0; // damage can't go lower than 0
                        }
                    }
                    else if (stat == "Speed")
                    { // speed is more complicated as it has to set Max Steps
                        unitData.baseStats["Max Steps"] = Util.operate(operationOrString, unitData.baseStats["Max Steps"]);
                    }
                }
            }

            success = true;
        }

        return success;
    }

    #endregion

    #region StatusEffects
    /// <summary>
    /// An unknown name is not checked; the uniqueID from the lookup's placeholder is passed on as
    /// it is.
    /// </summary>
    public void addStatusByName(string name, string ofType, string fromElement, int forceLength, int forcePower)
    {
        LoadedCharacter unitData = getUnitDataFromName(name);
        
        addStatusOfType(unitData.uniqueID, ofType, fromElement, forceLength, forcePower);
    }
    public void addStatusAtCoords(int atY, int atX, string ofType, string fromElement, int forceLength, int forcePower)
    {
        LoadedCharacter targetUnitData = getTopTargetDataAtCoords(atY,atX);
        if (targetUnitData != null)
        {
            addStatusOfType(targetUnitData.uniqueID, ofType, fromElement, forceLength, forcePower);
        }
    }

    public bool addStatusOfType(int uniqueID, string ofType, string fromElement, int forceLength, int forcePower)
    {
        bool success = false;

        List<StatusEffect> statusEffects = Util.convertStringToStatusEffects(ofType);
        // "AutoAdd" skips the hit check, so every parsed effect is applied; any other element
        // first filters the effects through checkForStatusEffectsHit.
        if (fromElement != "AutoAdd")
        {
            statusEffects = checkForStatusEffectsHit(statusEffects,fromElement, getUnitDataFromUniqueID(uniqueID));
        }

        if (statusEffects.Count > 0)
        {
            for (int s = 0; s < statusEffects.Count; s ++)
            {
                // A value of -1 for length or power keeps the effect's own value; anything else
                // overrides it.
                if (forceLength > -1)
                {
                    statusEffects[s].length = forceLength;
                }
                if (forcePower > -1)
                {
                    statusEffects[s].power = forcePower;
                }

                // success reflects only the last effect in the list, not whether every one was
                // applied.
                success = addStatus(uniqueID, statusEffects[s].name, statusEffects[s].length, statusEffects[s].power, -1 , false);
            }
        }

        return success;
    }

    public bool addStatus(int uniqueID, string ofType, int length, int power, int unitThatImpartedTheStatusEffect = -1, bool alreadyAnnouncedStatus = false)
    {
        Logger.Log("running addStatus() " + ofType + " to char " + uniqueID + "! length = " + length + "; alreadyAnnouncedStatus = " + alreadyAnnouncedStatus);
        bool success = false;
        bool statusNotValidForGeneric = false;
        LoadedCharacter unitData = getUnitDataFromUniqueID(uniqueID);

        int y = getVectorPosFromUniqueID(uniqueID);
        int unitPos = getUnitFromUnitsSpace(y,uniqueID);
        int unitObjectPos = getUnitObjectPos(uniqueID);

        // Flight is read before the status is applied, so the Heavy drop check further down
        // compares against the unit's state beforehand.
        bool isCurrentlyFlying = unitData.isFlying(false);

        if (!Util.isStringInList(unitData.statFXImmunities, ofType))
        { // this unit doesn't have immunity to this kind of status effect!
            if (ofType == "New Turn")
            { 
                // The name suggests the opposite, but this is true when the unit had already ended
                // its turn; only then does the AI get a new turn for it.
                bool unitHadntGottenTurnYet = unitData.turnEnded;
                resetUnit(unitData);

                // if this is the AI, give the unit a new turn in the computer brain
                if (unitHadntGottenTurnYet && isComputerBrainActive())
                {
                    computerBrainScript.newTurnForUnit(unitData);
                }
            }
            else if (ofType == "Enthralled")
            {
                // if the unit is already this Army, they don't need to be Enthralled TO go ahead
                if (unitData.getEffectiveArmy() != currArmyNum)
                {
                    // first, refresh their Move+Action
                    resetUnit(unitData);
                    if (isComputerBrainActive())
                    { // we need to refresh the thinking and action menu
                        // Power carries an army number for Enthralled; a power equal to the
                        // current army gives the unit a new turn under the current side's brain.
                        if (power == currArmyNum)
                        { // the effect was specified to be the currArmyNum, so let's give them a new turn
                            computerBrainScript.newTurnForUnit(unitData);
                        }
                        else
                        { // refresh affected unit, if unsuccessful considered stunned state.
                            computerBrainScript.unitStunnedFrozenEtc(uniqueID);
                        }

                        // Announce before the Action. Auto-announce in Add Stat Menu statuses was implemented during update 12/3/2022, so don't announce during the Add Stat menu.
                        if (!alreadyAnnouncedStatus)
                        {
                            announceStatus(uniqueID, ofType);
                        }
                    }
                }
                else
                { // target's already under our control, let's return a popup
                    // This flag also stops the status from being applied, so an already-controlled
                    // unit is not enthralled again.
                    statusNotValidForGeneric = true;
                    
                    List<List<string>> displays = new List<List<string>>
                    {
                        new List<string>() {"Already controlled!", "PopUp3D", "yellow"}
                    };

                    createPopups(displays, unitObjects[unitObjectPos].transform, uniqueID, 30);
                }
            }
            else if (ofType == "Stunned" || ofType == "Frozen")
            {
                if (isComputerBrainActive())
                { // refresh affected unit. if successful, get new action menu (no new Unit Data because the player gave the turn to us). unsuccessful, still a new unit, but we get new Data either way.
                    computerBrainScript.unitStunnedFrozenEtc(uniqueID);

                    // Announce before the Action. Auto-announce in Add Stat Menu statuses was implemented during update 12/3/2022, so don't announce during the Add Stat menu.
                    if (!alreadyAnnouncedStatus)
                    {
                        announceStatus(uniqueID, ofType);
                    }
                }
            }
            else if (ofType == "Heavy" && unitData.category != "character" // only characters can Levitate
                ){ statusNotValidForGeneric = true;
            }

            if (!statusNotValidForGeneric)
            {
                // Bounds are checked because the lookups return -1 when the unit isn't placed, in
                // which case nothing is applied and false is returned.
                if (y > -1 && y < units.Count && unitPos > -1 && unitPos < units[y].Count)
                {
                    // applyStatus returns the updated character, which replaces the entry in
                    // units.
                    units[y][unitPos] = Util.applyStatus(unitData, ofType, length, power, unitThatImpartedTheStatusEffect, currArmyNum);

                    if (isCurrentlyFlying && ofType == "Heavy")
                    { // if we get too heavy, we should probably drop
                        levitationDropCheck(unitData);
                    }
                    
                    unitObjects[unitObjectPos].GetComponent<UnitScript>().showStatusEffects(units[y][unitPos].statusEffects);
                    success = true;
                }
            }
        }
        else
        { // the unit is immune to this status effect
            // An immune unit gets only the popup and the method returns false.
            List<List<string>> displays = new List<List<string>> // format = list of strings to display, type ("PopUp" or "Quote" or "Narration"),  and color
            {
                new List<string>() {"SPRITE[" + ofType + "] Immune!", "PopUp3D", "yellow"}
            };

            createPopups(displays, unitObjects[unitObjectPos].transform, uniqueID, 30);
            
        }

        return success;
    }

    public void announceStatus(int uniqueID, string ofType)
    { // called from new turn or stunned/frozen routine; announces that unit has been given a status, uses STATUSNAME! styling
        Logger.Log("running announceStatus(); ofType " + ofType + " to char " + uniqueID);

        List<List<string>> displays = new List<List<string>> // format = list of strings to display, type ("PopUp" or "Quote" or "Narration"),  and color
        {
            new List<string>() {ofType + "!", "PopUp3D", "yellow"}
        };

        int objectPos = getUnitObjectPos(uniqueID);
        createPopups(displays, unitObjects[objectPos].transform, uniqueID, 30);
    }

    public void removeStatusByName(string charName, string statusName)
    { // overload for easier calling, also removes all Statuses of that type from character
        int charUID = getUniqueIDFromName(charName);
        if (charUID > -1)
        {
            removeStatus(charUID, statusName);
        }
    }

    public void removeStatus(int uniqueID, string statusName)
    { // the call in the event, "removeFX", is like "removeFX Stunned", but just "removeFX" with no target field will call this with statusName set to "All"
        Logger.Log("running removeStatus() in BattlefieldScript; removing " + statusName + " from unit " + uniqueID);
        
        List<List<string>> displays = new List<List<string>>{}; // format = list of strings to display, type ("PopUp" or "Quote" or "Narration"),  and color

        LoadedCharacter unitData = getUnitDataFromUniqueID(uniqueID);
        if (unitData.category != "Not Found")
        {
            // Each status's side effects are undone one by one before the statuses are removed as
            // a group, and a "wore off" popup is queued for each.
            foreach(StatusEffect statusEffect in unitData.getStatus(statusName))
            {
                removeEffectsOfStatusEffect(statusEffect, unitData);
                displays.Add(new List<string>() {statusEffect.name + " wore off","PopUp3D","yellow"});
            }

            unitData.removeStatusesOfType(statusName);

            // this section is applicable whether or not we actually removed a status, as we may have removed an Aura
            int objectPos = getUnitObjectPos(unitData.uniqueID);
            unitObjects[objectPos].GetComponent<UnitScript>().showStatusEffects(unitData.statusEffects);
            createPopups(displays, unitObjects[objectPos].transform, unitData.uniqueID, 30);
        }
    }

    #endregion
}
