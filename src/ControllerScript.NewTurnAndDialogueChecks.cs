using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public partial class ControllerScript : MonoBehaviour, IActionBridge { // attach to BattlefieldController

    // define methods
    // ------------------------------------------------------------------------------------------------------------------------------
    public void hideAskToEndTurnEarlyWindow() {
        // Hides the end-turn-early prompt through its CanvasGroup. Zeroing alpha alone would leave
        // an invisible panel, so interactable and blocksRaycasts are also switched off; the hidden
        // window then neither reacts to clicks nor catches clicks aimed at the battlefield under
        // it.
        endTurnEarlyYesNoWindowCG.alpha = 0.0f;
        endTurnEarlyYesNoWindowCG.interactable = false;
        endTurnEarlyYesNoWindowCG.blocksRaycasts = false;
    }

    /// <summary>
    /// moveTurn is an index into armyInfo, while currArmyNum is the army number stored at that
    /// index; absoluteTurn counts every turn and roundsPassed counts wraps back to index 0. When
    /// the selected army is defeated, has no units, or is an AI army in exploration mode, this
    /// method calls itself again to move on to the next index, so one call may advance several
    /// turns.
    /// </summary>
    public void newTurn(){

        // Cameras shouldn't move, etc in the meanwhile or after victory
        Logger.Log("=================================================================");
        Logger.Log("running newTurn() in ControllerScript; armyInfo.Count = " + armyInfo.Count);

        // Closes the options, character and reserve-inventory canvases, and clears the text
        // overlay, tooltips and actions menu, so no screen left open during the previous army's
        // turn carries over into the next one.
        this.optionsCanvas.enabled = false;
        this.characterScreenCanvas.enabled = false;
        this.reserveInvScreenCanvas.enabled = false;
        fadeTextOverlay();
        clearTooltips();
        revertActionsMenu();

        // Also hides the end-turn prompt and stops any drag-panning still in progress before the
        // camera is moved to the new army further down.
        hideAskToEndTurnWindow();
        stopDragPanning();

        resetTimeOutTimer();

        // The undo stack is emptied, so the next army cannot undo moves made during the turn that
        // just ended; the selector is hidden along with it.
        battlefieldScript.clearUndoStack();
        battlefieldScript.hideSelector();

        // A new empty list each turn. checkForDialogue adds indexes of conversations queued by
        // event triggers such as OnDoor or OnGrab, so the list only ever describes the current
        // turn.
        this.dialogueToIgnoreThisTurn = new List<int>();
        

        // Changes moveTurn and currArmyNum, and begins next AI turn if applicable
        Logger.Log("   changing moveTurn from " + moveTurn + "...");
        // The outgoing moveTurn and army number are saved before advancing; previousArmyNum is
        // later passed to calculateFocusGain once the new army is confirmed able to act.
        this.previousMoveTurn = this.moveTurn;
        this.previousArmyNum = this.currArmyNum;
        // moveTurn and absoluteTurn both step by one, but only moveTurn wraps below. absoluteTurn
        // keeps climbing, and it is the value used for OnTurn/BeforeTurn matching, reinforcement
        // population, maneuver delays and the fast camera on the opening turn.
        this.moveTurn++;
        absoluteTurn++;
        // Per-turn flags are cleared here, so a seed regeneration or an end-turn-after-dialogue
        // request from the previous turn does not leak into this one.
        this.turnInitiated = false;
        this.regeneratedSeedThisTurn = false;
        this.endTurnAfterDialogue = false;
        // Stays empty unless a round ends; it then holds whatever stepStatusEffects returns, and a
        // non-empty list makes the camera pan to those units instead of to the new army.
        List<int> armyReturningToTurnOne = new List<int>();
        Logger.Log("   ...to " + this.moveTurn + ". absoluteTurn = " + absoluteTurn + "; armyInfo.Count = " + armyInfo.Count);

        // Worked example with three armies: moveTurn 2 becomes 3, which is >= armyInfo.Count, so
        // the end-of-round steps run, roundsPassed rises by one and moveTurn returns to 0.
        // Starting from moveTurn 0 or 1, this block is skipped.
        if(this.moveTurn>=armyInfo.Count){ // loop back to army 0;
            // First, apply any end-of-round statuses, then return to move Turn 0
            if(battlefieldScript != null){
                Logger.Log("   moveTurn exceeds armyInfo.Count; end of round! step status effects for destructible objects, then return to moveTurn 0");
                // End-of-round work runs in a fixed order: status effects are stepped first, then
                // on-death attacks are checked, then effects are removed. Both the stepping and
                // the removal calls are given 99 as their army argument; without battlefieldScript
                // none of this runs, but the wrap still happens.
                armyReturningToTurnOne = battlefieldScript.stepStatusEffects(99);
                battlefieldScript.checkForOnDeathAttacks();
                battlefieldScript.removeStatusEffectsFromArmy(99, 1);
            }

            roundsPassed++;
            moveTurn = 0; // loops back
        }
        // The army number comes from the record at moveTurn rather than from moveTurn itself,
        // because each armyInfo entry carries its own num; getArmyInfo then looks that army up to
        // learn whether a human controls it.
        this.currArmyNum = armyInfo[this.moveTurn].num;
        bool currArmyIsHuman = getArmyInfo(this.currArmyNum).isHuman;
        bool exploreThisTurn = false;
        Logger.Log("   previousMoveTurn = " + previousMoveTurn + "; moveTurn = " + moveTurn + "; absoluteTurn = " + absoluteTurn + "; roundsPassed = " + roundsPassed);

        // Everything from here on, including victory checks and handing over control, needs
        // battlefieldScript. Without it, newTurn only advances the counters and clears
        // firstTurnResumed.
        if(battlefieldScript != null){
            // some unoriginal setting
            battlefieldScript.moveTurn = moveTurn;
            // The battlefield keeps its own copies of moveTurn and currArmyNum, so they are pushed
            // across before any battlefield call that runs for the new turn.
            battlefieldScript.currArmyNum = currArmyNum;

            // clear things
            battlefieldScript.clearAllTiles();
            battlefieldScript.deselectUnit();
            hidePortrait();
            // Reinforcements are populated on every turn after the very first, given the current
            // absoluteTurn, loadedCharacters and armyInfo. The call is skipped on a turn being
            // resumed, so characters are not generated twice for the same turn.
            if(absoluteTurn>0 && !firstTurnResumed){ // Generate any new characters for reinforcements
                battlefieldScript.populateBattlefield(loadedCharacters, absoluteTurn, new List<int>(), armyInfo);
            }

            // Check for victory
            if(winningArmy==-1){
                // victoryCheck only runs while no winner is recorded. The next condition tests
                // winningArmy again, so a winner set by this call sends the method straight to the
                // victory branch.
                victoryCheck();
            }
                
            if(winningArmy==-1){
                // moveTurn is compared with armyInfo.Count again here, after reinforcements and
                // the victory check have run; if it is out of range, newTurn is called to move on.
                if(moveTurn < armyInfo.Count){
                    if(!armyInfo[moveTurn].isDefeated){
                        // if this army is already defeated, there's nothing to do here! thus, check that first
                        this.currArmyNum = armyInfo[moveTurn].num;
                        // The army must control at least one unit, as counted by getPlayerArmySize
                        // with both flags set, to take a turn. An army with none falls through to
                        // a recursive newTurn at the end of this chain.
                        if(battlefieldScript.getPlayerArmySize(this.currArmyNum, true, true) > 0){
                            battlefieldScript.currArmyNum = currArmyNum;
                            // Focus gain is worked out for the army whose turn just ended, using
                            // previousArmyNum saved before the counters moved. The units are reset
                            // and swimming is checked before the camera moves.
                            battlefieldScript.calculateFocusGain(this.previousArmyNum);
                            battlefieldScript.resetUnits();
                            battlefieldScript.checkForSwimming();
                            // After a round end that returned units from stepStatusEffects, the
                            // camera pans to those units at speed 1; otherwise it pans to the new
                            // army.
                            if(armyReturningToTurnOne.Count>0){
                                battlefieldScript.panToUnits(armyReturningToTurnOne,1);
                            }else{
                                float cameraMoveSpeed = defaultCameraMoveSpeed;
                                // On the opening turn (absoluteTurn 0) or a resumed turn, the
                                // camera uses 8.0 instead of defaultCameraMoveSpeed, so it reaches
                                // the army almost at once.
                                if(absoluteTurn < 1 || firstTurnResumed){
                                    cameraMoveSpeed = 8.0f; // some high value, so the camera moves quickly
                                }
                                battlefieldScript.panToArmy(this.currArmyNum, cameraMoveSpeed);
                            }
                            // The game is paused for every army that gets a turn here, human or
                            // computer, before control is handed over below.
                            battlefieldScript.pauseGame(true);

                            // if computer-controlled, start AI
                            if(currArmyIsHuman==false){ // human players have control of their units, but in auto players control is out of the player's hands
                                // In exploration mode an AI army is not driven from here:
                                // exploreThisTurn is set, and further down newTurn is called again
                                // to skip ahead.
                                if(!explorationMode){ // if exploring, computerControledArmy will be run once a human unit is encountered
                                    this.turnBox.GetComponent<TurnBoxScript>().hideClickText();
                                    this.aiTurn = true;

                                    // While a DelayManeuversEvent still covers this army, the
                                    // brain is not loaded at all and the turn box just reports
                                    // that the army is holding position.
                                    if(!areManeuversDelayed(currArmyNum)){
                                        // Both checks pass queueIfFound false, so they only ask
                                        // whether a conversation would fire now and queue nothing.
                                        // Because && short-circuits, BeforeTurn is only tested
                                        // when OnTurn finds nothing. Any match defers the brain by
                                        // setting runComputerBrainBattleAfterDialogue instead of
                                        // loading it.
                                        if(!checkForDialogue("OnTurn", null, null, null, false) && !checkForDialogue("BeforeTurn", null, null, null, false)){

                                            // For an AI turn with no pending dialogue, the army's
                                            // effects are removed, pressure triggers are updated
                                            // and holds are cleared, all before the brain is
                                            // loaded, so the brain starts from the updated board.
                                            battlefieldScript.removeStatusEffectsFromArmy(currArmyNum, 1);
                                            battlefieldScript.updatePressureTriggers();

                                            battlefieldScript.clearHolds(currArmyNum, -1); // clear all holds at the start of each turn, unless they're 'ai locked' (and that's only for boss-individual)
                                            
                                            Logger.Log("   beginning turn for a Computer-controlled player, army " + this.currArmyNum + "!");
                                            AIValues currArmyAIProfile = getArmyInfo(this.currArmyNum).aiProfile;
                                            // The brain receives the army's AI profile along with
                                            // the full army list and the scenario's lists of
                                            // armies to defeat, units to protect and units to
                                            // capture.
                                            battlefieldScript.loadComputerBrain(this.currArmyNum, this.armyInfo, currArmyAIProfile, armiesToDefeat, unitsToProtect, unitsToCapture);
                                        }else{
                                            Logger.Log("   delaying turn for Computer-controlled player due to pending dialogue...");
                                            runComputerBrainBattleAfterDialogue = true;
                                        }
                                    }else{
                                        this.turnBox.GetComponent<TurnBoxScript>().updateText(getArmyInfo(this.currArmyNum).armyName + " holding position...");
                                    }
                                }else{
                                    // break for exploration mode
                                    exploreThisTurn = true;
                                }
                            }else{
                                // For a human army, aiTurn is cleared and any computer brain left
                                // from the previous army is dropped before the click prompt is
                                // shown.
                                this.aiTurn = false;
                                battlefieldScript.clearComputerBrain();
                                this.turnBox.GetComponent<TurnBoxScript>().showClickText();
                            }

                            // show turnBox and remove either fog or potential explorable area
                            if(!exploreThisTurn){ // in exploration mode, this is handled in computerControlledArmy
                                // BeforeTurn is checked a second time, now with queueIfFound true,
                                // which queues matching conversations for human and AI armies
                                // alike. OnTurn is only ever tested, never queued, in this method.
                                checkForDialogue("BeforeTurn", null, null, null, true);
                                Logger.Log("   dialogue queued: " + this.getDialogueQueueCount()); // need to calculate dialogue queue count first to know if we should wait to display the turn box or not
                                // The queue count decides the hand-off: with nothing queued the
                                // turn box is shown now and showTurnBoxAfterDialogue is forced
                                // false; otherwise the flag is set to true and checkDialogueQueue
                                // is called instead of showTurnBox.
                                if(this.getDialogueQueueCount()==0){
                                    this.showTurnBoxAfterDialogue = false; // to be safe
                                    showTurnBox();
                                }else{
                                    Logger.Log("   uh oh--an army was removed, putting moveTurn past the end of armyInfo. running newTurn() again!");
                                    this.showTurnBoxAfterDialogue = true;
                                    checkDialogueQueue();
                                }
                            }else{
                                Logger.Log("   uh oh--this is an AI army in exploration mode. running newTurn() again!");
                                // Skips an AI army in exploration mode by moving straight on to
                                // the next army; the whole setup above runs again for that army.
                                newTurn();
                            }
                        }else{
                            Logger.Log("   uh oh--this army has no characters under its control. running newTurn() again!");
                            newTurn();
                        }
                    }else{
                        Logger.Log("   uh oh--this army was defeated. there's no turn to take; running newTurn() again!");
                        // A defeated army gets no turn, so the method recurses. If every remaining
                        // army is defeated or empty, the chain only stops once victoryCheck
                        // records a winner.
                        newTurn();
                    }
                }else{
                    Logger.Log("   uh oh--an army was removed, putting moveTurn past the end of armyInfo. running newTurn() again!");
                    newTurn();
                }
            }else{
                // When a winner exists, no army takes a turn. The game is paused, the camera pans
                // to the winning army at speed 1.0, and checkToShowVictoryBox is given 2.0.
                Logger.Log("   winningArmy isn't -1; check to show victory box!");

                battlefieldScript.pauseGame(true);
                battlefieldScript.panToArmy(this.winningArmy, 1.0f); // This will hopefully move to the player whose turn order it is)

                checkToShowVictoryBox(2.0f); // a good 2 seconds is more than good enough
            }
        }
        // Runs at the end of every call, including each recursive call. Nested calls made while
        // skipping armies start before the outer call reaches this line, so all of them still see
        // the value firstTurnResumed had on entry.
        firstTurnResumed = false; // used to resume turns; just hoping this doesn't get stuck anywhere weird, which has happened before!
        
    }

    /// <summary>
    /// delayManeuvers holds pairs where [0] is an army number and [1] is the last absoluteTurn the
    /// delay covers. The result is true if any pair for forArmy has absoluteTurn at or below [1].
    /// Example: the pair {2, 5} delays army 2 on absoluteTurn 5 but not on 6. Expired pairs stay in
    /// the list; the backward loop only reads.
    /// </summary>
    private bool areManeuversDelayed(int forArmy){
        // returns true if forArmy's maneuvers are still delayed by a DelayManeuversEvent
        bool toReturn = false;
        Logger.Log("running areManeuversDelayed() in ControllerScript; forArmy = " + forArmy);
        for(int i=delayManeuvers.Count-1; i>=0; i--){
            Logger.Log("   delayManeuvers[ " + i + " ][ 0 ] = " + delayManeuvers[i][0]);
            if(delayManeuvers[i][0] == forArmy){
                Logger.Log("   match! absoluteTurn = " + absoluteTurn + ", delayManeuvers[ " + i + " ][ 1 ] = " + delayManeuvers[i][1]);
                // Several pairs for the same army are all checked, and any one still in force
                // makes the result true, so the latest expiry turn wins.
                if(absoluteTurn <= delayManeuvers[i][1]){ // that is, is the current absoluteTurn less than or = to the value stored in currEvent.currParams[1]?
                    toReturn = true;
                }
                // else, that DelayManeuversEvent is no longer relevant, and can be ignored/deleted
            }
        }
        return toReturn;
    }

    /// <summary>
    /// Returns true when at least one entry in loadedDialogue, not listed in dialogueToRemove, has
    /// a trigger equal to triggerToCheckFor and parameters that fit the event. Every entry is
    /// examined, not just the first match, so one call can queue several conversations. With
    /// queueIfFound false, nothing is added to dialogueTriggered, dialogueToRemove or
    /// dialogueToIgnoreThisTurn. The indexes stored in those lists are positions in loadedDialogue.
    /// </summary>
    public bool checkForDialogue(string triggerToCheckFor, LoadedCharacter triggererData = null, LoadedCharacter secondaryCharData = null, List<int> triggeredAtCoords = null, bool queueIfFound = true){

        // returns true if a match is found; if false, there's no cutscene to be played

        bool toReturn = false;

        // With no loadedDialogue, only an error is logged and the method returns false.
        if(loadedDialogue!=null){

            Logger.Log("running checkForDialogue() in ControllerScript; triggerToCheckFor = " + triggerToCheckFor + ", loadedDialogue.Count = " + loadedDialogue.Count + "; queueIfFound = " + queueIfFound);

            // tempDlgInfo is only context for Util.processText. It carries the two characters and
            // the victory aura, so parameter text can be expanded before it is split and compared.
            DialogueInfo tempDlgInfo = new DialogueInfo();
            tempDlgInfo.triggererData = triggererData;
            tempDlgInfo.secondaryCharData = secondaryCharData; // just in case we want text processed with this
            tempDlgInfo.winAura = this.auraForVictory;

            for(int i=0; i<loadedDialogue.Count; i++){

                // the idea here is that, to match, dialogue must not be queued for removal AND...
                if(!Util.isIntInList(dialogueToRemove, i)){

                    // ...match, which will depend on the dialogue trigger
                    if(loadedDialogue[i].trigger == triggerToCheckFor){
                        // The raw trigger parameters. Most branches below replace them with the
                        // processText result before splitting; OnLoaded ignores them, and OnTurn,
                        // BeforeTurn and OnVictory parse them as they stand.
                        string currParams = loadedDialogue[i].triggerParams;

                        // OnLoaded has no parameters to match. When queued, the index always goes
                        // into dialogueToRemove, whatever the repeatable flag, so later checks
                        // skip this entry while it stays in that list.
                        if(triggerToCheckFor == "OnLoaded"){ // a new LoadedCharacter

                            if(queueIfFound){
                                dialogueToRemove.Add(i);
                                dialogueTriggered.Add(formatDialogueInfo(Util.cloneDialogue(loadedDialogue[i]), triggererData, secondaryCharData));
                            }
                            toReturn = true;

                        }else if(triggerToCheckFor == "OnTurn" || triggerToCheckFor == "BeforeTurn"){

                            // ...with a matching current turn
                            int turnToMatch = -1;
                            // OnTurn and BeforeTurn need a whole number: -1 matches every turn,
                            // and any other value matches only that absoluteTurn. Example: "3"
                            // fires on absoluteTurn 3 only, while "abc" logs an error and never
                            // matches.
                            if(Util.canParseStringToInt(currParams)){ // NOTE: this should not include escaped <i></i> tags for defaults
                                turnToMatch = Util.getIntFromString(currParams);

                                if(turnToMatch==-1 || turnToMatch==absoluteTurn){
                                    Logger.Log("  parsed " + currParams + "; turnToMatch = " + turnToMatch + "; current absoluteTurn = " + absoluteTurn);

                                    if(queueIfFound){
                                        // sometimes, this will need to be repeatable
                                        if(!loadedDialogue[i].repeatable){
                                            dialogueToRemove.Add(i); // remove, unless repeatable
                                            Logger.Log("  loadedDialogue[" + i + "] is not repeatable--added to dialogueToRemove!");
                                        }
                                        dialogueTriggered.Add(formatDialogueInfo(Util.cloneDialogue(loadedDialogue[i]), triggererData, secondaryCharData)); // it's another conversation to go through
                                    }
                                    toReturn = true;
                                }
                            }else{
                                Logger.Log("ERROR: failed finding turnToMatch by parsing currParams of " + currParams);
                            }

                        }else if(triggerToCheckFor == "OnVictory"){

                            // ...with a matching winning army
                            int winnerMustBeArmy = -1;
                            // OnVictory uses the same rule with winningArmy: -1 matches any
                            // winner, and "1" matches only when army 1 has won. Parameters that
                            // cannot be parsed match nothing, and unlike the OnTurn branch no
                            // error is logged.
                            if(Util.canParseStringToInt(currParams)){ // NOTE: this should not include escaped <i></i> tags for defaults
                                winnerMustBeArmy = Util.getIntFromString(currParams);

                                Logger.Log("   winnerMustBeArmy = " + winnerMustBeArmy + "; winningArmy = " + winningArmy);
                                if(winnerMustBeArmy==-1 || winnerMustBeArmy==winningArmy){

                                    if(queueIfFound){
                                        if(!loadedDialogue[i].repeatable){
                                            dialogueToRemove.Add(i); // remove, unless repeatable
                                            Logger.Log("  loadedDialogue[" + i + "] is not repeatable--added to dialogueToRemove!");
                                        }
                                        dialogueTriggered.Add(formatDialogueInfo(Util.cloneDialogue(loadedDialogue[i]), triggererData, secondaryCharData)); // it's another conversation to go through
                                    }
                                    toReturn = true;
                                }
                            }

                        }else if(triggerToCheckFor == "OnTalk"){

                            // check current line for triggererData.getName()
                            currParams = Util.processText(currParams, tempDlgInfo, false, loadedCharacters, true); // we want to make sure ID(#) gets processed

                            // OnTalk takes exactly two names or ID[#] references;
                            // checkForNameMatch accepts them in either order against the two
                            // characters. Example: "ID[4],-ANY-" fires when either character has
                            // scriptID 4.
                            List<string> currParamSplit = Util.splitStringInTwo(currParams, ',');
                            if(checkForNameMatch(triggererData.getName(), triggererData.scriptID, secondaryCharData.getName(), secondaryCharData.scriptID, currParamSplit[0], currParamSplit[1])){
                                Logger.Log("  name match with triggerer " + triggererData.getName() + " and secondaryChar " + secondaryCharData.getName() + " for loadedDialogue[" + i + "].trigger = " + loadedDialogue[i].trigger + ", params = " + loadedDialogue[i].triggerParams);

                                if(queueIfFound){
                                    if(!loadedDialogue[i].repeatable){
                                        dialogueToRemove.Add(i); // remove, unless repeatable
                                        Logger.Log("  loadedDialogue[" + i + "] is not repeatable--added to dialogueToRemove!");
                                    }
                                    dialogueTriggered.Add(formatDialogueInfo(Util.cloneDialogue(loadedDialogue[i]), triggererData, secondaryCharData)); // it's another conversation to go through
                                }
                                toReturn = true;
                            }
                        }else if(triggerToCheckFor == "OnDoor"){

                            // check current line for triggererData.getName()
                            currParams = Util.processText(currParams, tempDlgInfo, false, loadedCharacters, true); // we want to make sure ID(#) gets processed

                            // OnDoor fields are: x, y, the mover type, then an optional name and
                            // an optional army. A coordinate of -1, or one that fails to parse,
                            // matches any value on that axis.
                            List<string> currParamSplit = Util.splitString(currParams, ',');

                            int firstParam;
                            if(!Int32.TryParse(currParamSplit[0], out firstParam)){
                                firstParam = -1;
                            }
                            int secondParam;
                            if(!Int32.TryParse(currParamSplit[1], out secondParam)){
                                secondParam = -1;
                            }

                            // The mover type is read from secondaryCharData, while the name and
                            // army fields below are tested against triggererData; "-ANY-" in the
                            // third field matches every type.
                            bool uleftByMoveType = false;
                            if(secondaryCharData.moveType == currParamSplit[2]){
                                uleftByMoveType = true;
                            }else if(currParamSplit[2]=="-ANY-"){
                                uleftByMoveType = true;
                            }

                            if(uleftByMoveType){

                                bool uleftByArmy = true;
                                int uleftByArmyParam = -1;
                                int uArmyParam = -1;
                                // A missing name field leaves uleftByArmy true, and a missing army
                                // field leaves -1, so in both cases any character and any army
                                // qualify.
                                if(currParamSplit.Count>3){
                                    uleftByArmy = isTriggerCharNamed(currParamSplit[3], triggererData);
                                }
                                if(currParamSplit.Count>4){
                                    Int32.TryParse(currParamSplit[4], out uleftByArmyParam);
                                }
                                // -99 turns into "any army" only when the triggerer's category is
                                // "character"; for other categories -99 stays as a literal army
                                // number to compare against.
                                if(uleftByArmyParam==-99 && triggererData.category=="character"){
                                    uleftByArmyParam = -1; // meaning, any army
                                }
                                if(triggererData!=null){
                                    uArmyParam = triggererData.unitArmy; // the triggerer (who's going through the door) not the secondary character
                                }

                                // Example: "4,7,-ANY-" fires for a crossing recorded at
                                // coordinates (4,7), while "-1,7,-ANY-" fires anywhere in row or
                                // column 7, depending on which axis index 1 represents.
                                if(triggeredAtCoords[0]==firstParam || firstParam==-1){
                                    if(triggeredAtCoords[1]==secondParam || secondParam==-1){
                                        if(uleftByArmy && (uleftByArmyParam==uArmyParam || uleftByArmyParam==-1)){

                                            if(queueIfFound){
                                                if(!loadedDialogue[i].repeatable){
                                                    dialogueToRemove.Add(i); // remove, unless repeatable
                                                    Logger.Log("  loadedDialogue[" + i + "] is not repeatable--added to dialogueToRemove!");
                                                }
                                                dialogueToIgnoreThisTurn.Add(i); // makes it so control doesn't snap back like usual when a dialogue ends without the OnTurn trigger!
                                                dialogueTriggered.Add(formatDialogueInfo(Util.cloneDialogue(loadedDialogue[i]), triggererData, secondaryCharData)); // it's another conversation to go through
                                            }
                                            toReturn = true;
                                        }
                                    }
                                }
                            }

                        }else if(triggerToCheckFor == "OnReachingArea"){

                            // check current line for triggererData.getName()
                            currParams = Util.processText(currParams, tempDlgInfo, false, loadedCharacters, true); // we want to make sure ID(#) gets processed

                            // OnReachingArea fields are: an area name, an optional character name
                            // and an optional army. The area must be a key in
                            // ActionRunner.customAreas or "-ANY-"; an unknown name is skipped
                            // without a log.
                            List<string> currParamSplit = Util.splitString(currParams, ',');
                            string areaNameParam = currParamSplit[0];

                            if(ActionRunner.customAreas.ContainsKey(areaNameParam) || areaNameParam == "-ANY-"){

                                int arrivedByArmyParam = -1;
                                bool arrivedByName = true;
                                if(currParamSplit.Count>1){
                                    arrivedByName = isTriggerCharNamed(currParamSplit[1], triggererData);
                                }
                                // && short-circuits, so TryParse only runs when a third field
                                // exists, and a value that will not parse goes back to -1, meaning
                                // any army.
                                if(currParamSplit.Count>2 && !Int32.TryParse(currParamSplit[2], out arrivedByArmyParam)){
                                    arrivedByArmyParam = -1;
                                }
                                if(arrivedByArmyParam==-99 && triggererData.category=="character"){
                                    arrivedByArmyParam = -1; // meaning, any army
                                }

                                bool success = false;
                                if(areaNameParam=="-ANY-"){
                                    success = true;
                                }else if(ActionRunner.customAreas[areaNameParam].isWithinArea(triggeredAtCoords)){
                                    success = true;
                                }

                                if(success){
                                    // Both filters must hold: the name test from
                                    // isTriggerCharNamed, and an army field that is -1 or equal to
                                    // the triggerer's unitArmy.
                                    if(arrivedByName && (arrivedByArmyParam==triggererData.unitArmy || arrivedByArmyParam==-1)){

                                        if(queueIfFound){
                                            if(!loadedDialogue[i].repeatable){
                                                dialogueToRemove.Add(i); // remove, unless repeatable
                                                Logger.Log("  loadedDialogue[" + i + "] is not repeatable--added to dialogueToRemove!");
                                            }
                                            dialogueToIgnoreThisTurn.Add(i); // makes it so control doesn't snap back like usual when a dialogue ends without the OnTurn trigger!
                                            dialogueTriggered.Add(formatDialogueInfo(Util.cloneDialogue(loadedDialogue[i]), triggererData, secondaryCharData)); // it's another conversation to go through
                                        }
                                        toReturn=true;
                                    }
                                }
                            }
                        }else if(triggerToCheckFor == "OnCharDeath" || triggerToCheckFor == "OnCharAttacked" || triggerToCheckFor == "PostCharAttacked"){

                            // These three triggers share one layout: the triggerer's army, the
                            // triggerer's name, the triggerer's class, the secondary character's
                            // army, the secondary character's name, then colon-separated names to
                            // exclude. Each missing trailing field counts as a match. The branch
                            // only runs when battlefieldScript is set.
                            if(battlefieldScript != null){

                                bool dlgGoodToGo = false;

                                // check current line for triggererData.getName()
                                currParams = Util.processText(currParams, tempDlgInfo, false, loadedCharacters, true); // we want to make sure ID(#) gets processed
                                List<string> currParamSplit = Util.splitString(currParams, ',');

                                    int armyParam = -1;
                                    if(!Int32.TryParse(currParamSplit[0], out armyParam)){
                                        armyParam = -1;
                                    }
                                    // The first field gates everything else: -1, or text that will
                                    // not parse, accepts any army; otherwise it must equal the
                                    // triggerer's unitArmy.
                                    if(armyParam == -1 || armyParam == triggererData.unitArmy){
                                        if(currParamSplit.Count>1){
                                            if(isTriggerCharNamed(currParamSplit[1], triggererData)){

                                                if(currParamSplit.Count>2){
                                                    // An empty class or "-ANY-" accepts any class;
                                                    // otherwise the triggerer's charClass must equal the
                                                    // field exactly.
                                                    if(currParamSplit[2] == "-ANY-" || currParamSplit[2]=="" || triggererData.charClass == currParamSplit[2]){ // if no class is specified, any class should match
                                                        // With no secondaryCharData, the fourth and later
                                                        // fields are not read at all and the match succeeds
                                                        // on the first three fields alone.
                                                        if(currParamSplit.Count>3 && secondaryCharData != null){
                                                        
                                                            int secondArmyParam = -1;
                                                            if(!Int32.TryParse(currParamSplit[3], out secondArmyParam)){
                                                                secondArmyParam = -1;
                                                            }
                                                            // Example: "-1,-ANY-,-ANY-,2" fires for any
                                                            // triggerer as long as the secondary character
                                                            // belongs to army 2.
                                                            if(secondArmyParam == -1 || secondArmyParam == secondaryCharData.unitArmy){ // -1 is "any army"

                                                                if(currParamSplit.Count>4 && secondaryCharData != null){
                                                                    if(isTriggerCharNamed(currParamSplit[4], secondaryCharData)){
                                                                        if(currParamSplit.Count>5 && secondaryCharData != null){
                                                                            // The sixth field is an exclusion list. Example:
                                                                            // "A:B" fires only when the secondary character's
                                                                            // name is neither A nor B.
                                                                            if(!Util.isStringInList(Util.splitString(currParamSplit[5],':'), secondaryCharData.getName())){
                                                                                dlgGoodToGo = true;
                                                                            }
                                                                        }else{
                                                                            dlgGoodToGo = true;
                                                                        }
                                                                    }
                                                                }else{
                                                                    dlgGoodToGo = true;
                                                                }
                                                            }
                                                        }else{
                                                            dlgGoodToGo = true;
                                                        }
                                                    }
                                                }else{
                                                    dlgGoodToGo = true;
                                                }
                                            }
                                        }else{
                                            dlgGoodToGo = true;
                                        }
                                    }

                                if(dlgGoodToGo){
                                    if(queueIfFound){
                                        Logger.Log("   loadedDialogue[ " + i + " ].repeatable = " + loadedDialogue[i].repeatable);
                                        if(!loadedDialogue[i].repeatable){
                                            dialogueToRemove.Add(i); // remove, unless repeatable
                                            Logger.Log("  loadedDialogue[" + i + "] is not repeatable--added to dialogueToRemove!");
                                        }

                                        // Unlike the turn-based triggers, every event-driven match
                                        // is recorded in dialogueToIgnoreThisTurn along with being
                                        // queued.
                                        dialogueToIgnoreThisTurn.Add(i);
                                        Logger.Log("   added loadedDialogue[" + i + "], " + loadedDialogue[i].convID + ", to dialogueToIgnoreThisTurn; dialogueToIgnoreThisTurn.Count now = " + dialogueToIgnoreThisTurn.Count);

                                        dialogueTriggered.Add(formatDialogueInfo(Util.cloneDialogue(loadedDialogue[i]), triggererData, secondaryCharData)); // it's another conversation to go through
                                    }
                                    toReturn = true;
                                }

                            }

                        }else if(triggerToCheckFor == "OnCharSelected"){
                            // OnCharSelected fields are: an army (-1 or unparsable means any
                            // army), then an optional name checked with isTriggerCharNamed.
                            if(battlefieldScript != null){
                                bool dlgGoodToGo = false;
                                currParams = Util.processText(currParams, tempDlgInfo, false, loadedCharacters, true); // we want to make sure ID(#) gets processed

                                List<string> currParamSplit = Util.splitString(currParams, ',');

                                int armyParam = -1;
                                if(!Int32.TryParse(currParamSplit[0], out armyParam)){
                                    armyParam = -1;
                                }
                                if(armyParam == -1 || armyParam == triggererData.unitArmy){
                                    
                                    bool uSelectedSuccess = true;
                                    if(currParamSplit.Count>1){
                                        uSelectedSuccess = isTriggerCharNamed(currParamSplit[1], triggererData);
                                    }
                                    if(uSelectedSuccess){
                                        dlgGoodToGo = true;
                                    }
                                }

                                if(dlgGoodToGo){
                                    if(queueIfFound){
                                        if(!loadedDialogue[i].repeatable){
                                            dialogueToRemove.Add(i); // remove, unless repeatable
                                            Logger.Log("  loadedDialogue[" + i + "] is not repeatable--added to dialogueToRemove!");
                                        }
                                        dialogueToIgnoreThisTurn.Add(i);

                                        dialogueTriggered.Add(formatDialogueInfo(Util.cloneDialogue(loadedDialogue[i]), triggererData, secondaryCharData));
                                    }
                                    toReturn = true;
                                }
                            }
                        }else if(triggerToCheckFor == "OnSkillSelected"){
                            if(battlefieldScript != null){
                                bool dlgGoodToGo = false;
                                currParams = Util.processText(currParams, tempDlgInfo, false, loadedCharacters, true); // we want to make sure ID(#) gets processed
                                List<string> currParamSplit = Util.splitString(currParams, ',');

                                // OnSkillSelected fields are: a skill name (empty becomes
                                // "-ANY-"), an optional army and an optional name. The army and
                                // name are tested on triggererData, but the skill is read from
                                // secondaryCharData.
                                string skillParam = currParamSplit[0];
                                if(skillParam == ""){
                                    skillParam = "-ANY-";
                                }
                                int armyParam = -1;
                                // && short-circuits, so TryParse only runs when an army field
                                // exists; a failed parse goes back to -1, meaning any army.
                                if(currParamSplit.Count>1 && !Int32.TryParse(currParamSplit[1], out armyParam)){
                                    armyParam = -1;
                                }
                                
                                bool uSelectedSuccess = true;
                                if(currParamSplit.Count>2){
                                    uSelectedSuccess = isTriggerCharNamed(currParamSplit[2], triggererData);
                                }
                                if(armyParam == -1 || armyParam == triggererData.unitArmy){
                                    if(uSelectedSuccess){
                                        if(skillParam == "-ANY-"){
                                            dlgGoodToGo = true;
                                        }else if(secondaryCharData.skillsUsed != null && secondaryCharData.skillsUsed.Count>0 && secondaryCharData.skillsUsed[0] == skillParam){
                                            dlgGoodToGo = true;
                                        }
                                    }
                                }

                                if(dlgGoodToGo){
                                    if(queueIfFound){
                                        if(!loadedDialogue[i].repeatable){
                                            dialogueToRemove.Add(i); // remove, unless repeatable
                                            Logger.Log("  loadedDialogue[" + i + "] is not repeatable--added to dialogueToRemove!");
                                        }
                                        
                                        dialogueToIgnoreThisTurn.Add(i);

                                        dialogueTriggered.Add(formatDialogueInfo(Util.cloneDialogue(loadedDialogue[i]), triggererData, secondaryCharData));
                                    }
                                    toReturn = true;
                                }
                            }
                        }else if(triggerToCheckFor == "OnGrab"){ // this looks like a lot of code, and it is! there's a lot going on behind the scenes
                            // OnGrab fields are: an item, the grabber's name, an army, then x and
                            // y. "-ANY-" for the item becomes an empty string, which turns the
                            // inventory check off below.
                            currParams = Util.processText(currParams, tempDlgInfo, false, loadedCharacters, true); // process escaped tags and ID(#), so no Definitions{} need apply here anymore
                            List<string> currParamSplit = Util.splitString(currParams, ','); // now we can split safely!
                            string itemTriggerParam = currParamSplit[0];
                            string grabbedByTriggerParam;
                            if(itemTriggerParam=="-ANY-"){ // easier with an empty string
                                itemTriggerParam = "";
                            }
                            // A missing or empty grabber field becomes "-ANY-". The grabber is
                            // compared directly with getName(), not through isTriggerCharNamed.
                            if(currParamSplit.Count>1){
                                grabbedByTriggerParam = currParamSplit[1];
                                if(grabbedByTriggerParam == ""){
                                    grabbedByTriggerParam = "-ANY-";
                                }
                            }else{
                                grabbedByTriggerParam = "-ANY-";
                            }
                            int triggerArmyParam = -1;
                            if(currParamSplit.Count>2 && !Int32.TryParse(currParamSplit[2], out triggerArmyParam)){
                                triggerArmyParam = -1;
                            }

                            int gridParam0 = -1;
                            int gridParam1 = -1;
                            if(currParamSplit.Count>3 && !Int32.TryParse(currParamSplit[3], out gridParam0)){
                                gridParam0 = -1;
                            }
                            if(currParamSplit.Count>4 && !Int32.TryParse(currParamSplit[4], out gridParam1)){
                                gridParam1 = -1;
                            }

                            bool itemWasGrabbed = false;
                            if(secondaryCharData != null && itemTriggerParam.Length>0 && Util.isItemInList(secondaryCharData.inventory, itemTriggerParam)){
                                itemWasGrabbed = true; // flag
                                // When the item is found in secondaryCharData's inventory, its
                                // count is written to the _NumGrabbed value straight away, before
                                // the other filters and even when queueIfFound is false.
                                ActionRunner.setIntValue("_NumGrabbed", Util.numOfItemInList(secondaryCharData.inventory, itemTriggerParam));
                            }
                            Logger.Log("   itemFound = " + itemWasGrabbed + "; grabber = " + triggererData.getName() + " from army " + triggererData.unitArmy + "; triggeredAtCoords = " + triggeredAtCoords[0] + "," + triggeredAtCoords[1]);
                            // Passes when there is no item filter or the item was found; both
                            // operands are plain bools, so | gives the same result as || here.
                            if(itemTriggerParam == "" | itemWasGrabbed){ // note: an empty String is "don't check for items"
                                bool grabbedBy = false;
                                if(grabbedByTriggerParam==triggererData.getName() || grabbedByTriggerParam=="-ANY-"){
                                    grabbedBy = true;
                                }

                                bool uArmyTrigger = false;
                                if(triggerArmyParam==triggererData.unitArmy || triggerArmyParam==-1){
                                    uArmyTrigger = true;
                                }

                                bool onTheRightTiles = false;
                                // Example: with x set to 3 and y set to -1, an event at
                                // coordinates (3, anything) passes the tile test.
                                if(triggeredAtCoords[0]==gridParam0 || gridParam0==-1){
                                    if(triggeredAtCoords[1]==gridParam1 || gridParam1==-1){
                                        onTheRightTiles = true;
                                    }
                                }

                                if(grabbedBy && uArmyTrigger && onTheRightTiles){
                                    if(queueIfFound){
                                        if(!loadedDialogue[i].repeatable){
                                            dialogueToRemove.Add(i); // remove, unless repeatable
                                            Logger.Log("  loadedDialogue[" + i + "] is not repeatable--added to dialogueToRemove!");
                                        }
                                        dialogueToIgnoreThisTurn.Add(i);

                                        dialogueTriggered.Add(formatDialogueInfo(Util.cloneDialogue(loadedDialogue[i]), triggererData, secondaryCharData));
                                    }
                                    toReturn = true;
                                }
                            }
                        }else if(triggerToCheckFor == "OnDrop"){ // this looks like a lot of code, and it is! there's a lot going on behind the scenes
                            // OnDrop mirrors OnGrab field for field: item, dropper name, army, x,
                            // y. A found item's count goes into _NumDropped.
                            currParams = Util.processText(currParams, tempDlgInfo, false, loadedCharacters, true); // process escaped tags and ID(#), so no Definitions{} need apply here anymore
                            List<string> currParamSplit = Util.splitString(currParams, ','); // now we can split safely!
                            string itemTriggerParam = currParamSplit[0];
                            string droppedByTriggerParam;
                            if(itemTriggerParam=="-ANY-"){ // easier with an empty string
                                itemTriggerParam = "";
                            }

                            if(currParamSplit.Count>1){
                                droppedByTriggerParam = currParamSplit[1];
                                if(droppedByTriggerParam == ""){
                                    droppedByTriggerParam = "-ANY-";
                                }
                            }else{
                                droppedByTriggerParam = "-ANY-";
                            }

                            int triggerArmyParam = -1;
                            if(currParamSplit.Count>2 && !Int32.TryParse(currParamSplit[2], out triggerArmyParam)){
                                triggerArmyParam = -1;
                            }


                            int gridParam0 = -1;
                            int gridParam1 = -1;
                            if(currParamSplit.Count>3 && !Int32.TryParse(currParamSplit[3], out gridParam0)){
                                gridParam0 = -1;
                            }
                            if(currParamSplit.Count>4 && !Int32.TryParse(currParamSplit[4], out gridParam1)){
                                gridParam1 = -1;
                            }

                            bool itemWasDropped = false;
                            if(secondaryCharData != null && itemTriggerParam.Length>0 && Util.isItemInList(secondaryCharData.inventory, itemTriggerParam)){
                                itemWasDropped = true; // flag
                                ActionRunner.setIntValue("_NumDropped", Util.numOfItemInList(secondaryCharData.inventory, itemTriggerParam));
                            }

                            // As with OnGrab, an empty item filter skips the inventory test, and
                            // the dropper, army and tile tests below must all pass.
                            if(itemTriggerParam == "" | itemWasDropped){ // note: an empty String in an itemTriggerParam == "don't check for items"
                                bool droppedBy = false;
                                if(droppedByTriggerParam==triggererData.getName() || droppedByTriggerParam=="-ANY-"){
                                    droppedBy = true;
                                }

                                bool uArmyTrigger = false;
                                if(triggerArmyParam==triggererData.unitArmy || triggerArmyParam==-1){
                                    uArmyTrigger = true;
                                }

                                bool onTheRightTiles = false;
                                if(triggeredAtCoords[0]==gridParam0 || gridParam0==-1){
                                    if(triggeredAtCoords[1]==gridParam1 || gridParam1==-1){
                                        onTheRightTiles = true;
                                    }
                                }

                                if(droppedBy && uArmyTrigger && onTheRightTiles){
                                    if(queueIfFound){
                                        if(!loadedDialogue[i].repeatable){
                                            dialogueToRemove.Add(i); // remove, unless repeatable
                                            Logger.Log("  loadedDialogue[" + i + "] is not repeatable--added to dialogueToRemove!");
                                        }
                                        // A queued drop also clears the character screen before
                                        // the conversation is added; this only happens when
                                        // queueIfFound is true.
                                        clearCharScreen();
                                        dialogueToIgnoreThisTurn.Add(i);

                                        dialogueTriggered.Add(formatDialogueInfo(Util.cloneDialogue(loadedDialogue[i]), triggererData, secondaryCharData));
                                    }
                                    toReturn = true;
                                }
                            }
                        }else if(triggerToCheckFor == "OnUse"){ // this looks like a lot of code, and it is! there's a lot going on behind the scenes
                            // OnUse follows the same field layout, but the item field is not
                            // converted to an empty string: only "-ANY-" switches off the
                            // inventory test, and no item count is recorded.
                            currParams = Util.processText(currParams, tempDlgInfo, false, loadedCharacters, true); // process escaped tags and ID(#), so no Definitions{} need apply here anymore
                            List<string> currParamSplit = Util.splitString(currParams, ','); // now we can split safely!
                            string itemTriggerParam = currParamSplit[0];
                            string usedByTriggerParam;
                            if(currParamSplit.Count>1){
                                usedByTriggerParam = currParamSplit[1];
                                if(usedByTriggerParam == ""){
                                    usedByTriggerParam = "-ANY-";
                                }
                            }else{
                                usedByTriggerParam = "-ANY-";
                            }

                            int triggerArmyParam = -1;
                            if(currParamSplit.Count>2 && !Int32.TryParse(currParamSplit[2], out triggerArmyParam)){
                                triggerArmyParam = -1;
                            }

                            int gridParam0 = -1;
                            int gridParam1 = -1;
                            if(currParamSplit.Count>3 && !Int32.TryParse(currParamSplit[3], out gridParam0)){
                                gridParam0 = -1;
                            }
                            if(currParamSplit.Count>4 && !Int32.TryParse(currParamSplit[4], out gridParam1)){
                                gridParam1 = -1;
                            }

                            bool itemInInventory = false;
                            // The inventory is checked for any item field other than "-ANY-", with
                            // no length check, whenever secondaryCharData is present.
                            if(secondaryCharData != null && Util.isItemInList(secondaryCharData.inventory, itemTriggerParam)){
                                itemInInventory = true;
                            }

                            if(itemTriggerParam == "-ANY-" | itemInInventory){ // note: "-ANY-" in an itemTriggerParam == "don't check for items"
                                bool usedBy = false;
                                if(usedByTriggerParam==triggererData.getName() || usedByTriggerParam=="-ANY-"){
                                    usedBy = true;
                                }

                                bool uArmyTrigger = false;
                                if(triggerArmyParam==triggererData.unitArmy || triggerArmyParam==-1){
                                    uArmyTrigger = true;
                                }

                                bool onTheRightTiles = false;
                                if(triggeredAtCoords[0]==gridParam0 || gridParam0==-1){
                                    if(triggeredAtCoords[1]==gridParam1 || gridParam1==-1){
                                        onTheRightTiles = true;
                                    }
                                }

                                if(usedBy && uArmyTrigger && onTheRightTiles){
                                    if(queueIfFound){
                                        if(!loadedDialogue[i].repeatable){
                                            dialogueToRemove.Add(i); // remove, unless repeatable
                                            Logger.Log("  loadedDialogue[" + i + "] is not repeatable--added to dialogueToRemove!");
                                        }
                                        clearCharScreen();
                                        dialogueToIgnoreThisTurn.Add(i);

                                        dialogueTriggered.Add(formatDialogueInfo(Util.cloneDialogue(loadedDialogue[i]), triggererData, secondaryCharData));
                                    }
                                    toReturn = true;
                                }
                            }
                        }else if(triggerToCheckFor == "OnCharScreen"){ // code is a lot like above!
                            // OnCharScreen fields are: an army (-1 or unparsable means any army),
                            // then an optional name checked with isTriggerCharNamed.
                            currParams = Util.processText(currParams, tempDlgInfo, false, loadedCharacters, true); // process escaped tags and ID(#), so no Definitions{} need apply here anymore
                            List<string> currParamSplit = Util.splitString(currParams, ','); // now we can split safely!

                            bool uOnScreen = false;

                            int triggerArmyParam = -1;
                            if(!Int32.TryParse(currParamSplit[0], out triggerArmyParam)){
                                triggerArmyParam = -1;
                            }
                            if(triggerArmyParam==-1 || triggerArmyParam==triggererData.unitArmy){
                                
                                bool uArmyTrigger = true;
                                if(currParamSplit.Count>1){
                                    uArmyTrigger = isTriggerCharNamed(currParamSplit[1], triggererData);
                                }
                                if(uArmyTrigger){
                                    uOnScreen = true;
                                }
                            }

                            if(uOnScreen){
                                if(queueIfFound){
                                    if(!loadedDialogue[i].repeatable){
                                        dialogueToRemove.Add(i); // remove, unless repeatable
                                        Logger.Log("  loadedDialogue[" + i + "] is not repeatable--added to dialogueToRemove!");
                                    }
                                    dialogueToIgnoreThisTurn.Add(i);

                                    dialogueTriggered.Add(formatDialogueInfo(Util.cloneDialogue(loadedDialogue[i]), triggererData, secondaryCharData));
                                }
                                toReturn = true;
                            }
                        }else{
                            // A trigger string with no branch above is logged as an error, and
                            // that entry does not count as a match.
                            Logger.Log("   Error: "+ loadedDialogue[i].trigger +" trigger not coded!");
                        }
                    }
                    
                }
            }
            // The summary logs only tell whether matches were queued or just found; the return
            // value is the same either way.
            if(toReturn){
                if(queueIfFound){
                    Logger.Log("   found at least 1 match; dialogueTriggered now contains " + dialogueTriggered.Count + " convs!");
                }else{
                    Logger.Log("   found at least 1 match! queueIfFound is false, however, so not added to dialogueTriggered.");
                }
            }
        }else{
            Logger.Log("running checkForDialogue() in ControllerScript; triggerToCheckFor = " + triggerToCheckFor + ", but ERROR: loadedDialogue is null!");
        }

        return toReturn;
    }

    /// <summary>
    /// Captures the scene name, turn counters, current army and victory aura as they stand at call
    /// time, together with both characters. checkForDialogue passes the result of
    /// Util.cloneDialogue here rather than the loadedDialogue entry itself.
    /// </summary>
    public DialogueInfo formatDialogueInfo(Dialogue dialogue, LoadedCharacter triggererData, LoadedCharacter secondaryCharData){ // used by checkForDialogue, but may as well be public
        return new DialogueInfo {
            sceneName = Util.currScene,
            moveTurn = moveTurn,
            currArmyNum = currArmyNum,
            absoluteTurn = absoluteTurn,
            roundsPassed = roundsPassed,
            winAura = auraForVictory,
            dialogue = dialogue,
            triggererData = triggererData,
            secondaryCharData = secondaryCharData
        };
    }

    /// <summary>
    /// nameParam may be "-ANY-" or empty (any character), a plain name, or an ID[#] reference. A
    /// plain name is looked up with getUnitDataFromName and compared through getName(); an ID is
    /// compared with scriptID.
    /// </summary>
    private bool isTriggerCharNamed(string nameParam, LoadedCharacter triggererData){
        // checks and processes nameParam for either a LoadedCharacter.getName() or an "ID[#]" and checks against a triggering LoadedCharacter triggererData
        bool toReturn = false;
        if(nameParam == "-ANY-" || nameParam == ""){
            toReturn = true;
        }else if(!nameParam.Contains("ID[")){
            if(triggererData.getName() == battlefieldScript.getUnitDataFromName(nameParam).getName()){ // second param is null, indicating that we need to look for only units, with no constraint on which one they are
                toReturn = true;
            }
        }else{
            // Replace removes every "ID[" and "]" in the text; for example "ID[12]" becomes "12",
            // which is then parsed and compared with the triggerer's scriptID.
            string targetScriptIDString = nameParam.Replace("ID[", "").Replace("]", "");
            int targetScriptID = -1;
            Int32.TryParse(targetScriptIDString, out targetScriptID);
            if(targetScriptID>-1 && triggererData.scriptID == targetScriptID){
                toReturn = true;
            }
        }
        return toReturn;
    }

    /// <summary>
    /// Succeeds when each of the two parameters is matched to a different character. Plain names
    /// and "ID[n]" forms are tried first, and "-ANY-" then fills whichever role is still unmatched,
    /// using a slot the other role has not taken.
    /// </summary>
    private bool checkForNameMatch(string triggererName, int triggererScriptID, string secondaryCharName, int secondaryScriptID, string currParamName0, string currParamName1){

        // check currParamName0 and currParamName1 against triggererName and secondaryCharName, and triggererScriptID and secondaryScriptID
        // name match if 1 param matches one name, and the other param matches the other
        bool toReturn = false;
        int matchTriggerName = -1;
        int matchSecondaryCharName = -1;
        // Each parameter is assigned to at most one character, and the triggerer is tried before
        // the secondary character, so a parameter that fits both characters goes to the triggerer.
        if(currParamName0 == triggererName){
            matchTriggerName = 0;
        }else if(currParamName0 == "ID["+triggererScriptID+"]"){
            matchTriggerName = 0;
        }else if(currParamName0 == secondaryCharName){
            matchSecondaryCharName = 0;
        }else if(currParamName0 == "ID["+secondaryScriptID+"]"){
            matchSecondaryCharName = 0;
        }

        // The second parameter can overwrite the triggerer's slot. Example: if both parameters
        // equal the triggerer's name, matchTriggerName ends as 1, the secondary character stays at
        // -1 and the result is false.
        if(currParamName1 == triggererName){
            matchTriggerName = 1;
        }else if(currParamName1 == "ID["+triggererScriptID+"]"){
            matchTriggerName = 1;
        }else if(currParamName1 == secondaryCharName){
            matchSecondaryCharName = 1;
        }else if(currParamName1 == "ID["+secondaryScriptID+"]"){
            matchSecondaryCharName = 1;
        }

        // Example: "-ANY-" and "ID[5]" with a secondary scriptID of 5 gives secondary slot 1, then
        // the triggerer takes slot 0 through the wildcard, so the match succeeds.
        if(matchTriggerName==-1){
            if(currParamName0 == "-ANY-" && matchSecondaryCharName != 0){
                matchTriggerName = 0;
            }else if(currParamName1 == "-ANY-" && matchSecondaryCharName != 1){
                matchTriggerName = 1;
            }
        }
        // With "-ANY-" in both parameters, the triggerer takes slot 0 above, so the secondary
        // character skips slot 0 and takes slot 1, and the match succeeds.
        if(matchSecondaryCharName==-1){
            if(currParamName0 == "-ANY-" && matchTriggerName!= 0){
                matchSecondaryCharName = 0;
            }else if(currParamName1 == "-ANY-" && matchTriggerName!= 1){
                matchSecondaryCharName = 1;
            }
        }

        // check
        if(matchTriggerName>-1 && matchSecondaryCharName>-1){
            // A slot of -1 for either character means no match; the result is true only when both
            // characters hold a slot.
            toReturn=true;
        }
        return toReturn;
    }
    // ------------------------------------------------------------------------------------------------------------------------------
}
