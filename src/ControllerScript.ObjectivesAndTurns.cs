/*
 * Handles the scripted side of a battle: scripted edits to dialogue, removing loaded
 * conversations, showing and hiding the dialogue menu, actions menu and text overlay, adding and
 * removing scenario conditions and objectives, and starting each turn. A turn usually flows
 * showTurnBox, then hideTurnBox (run when the turn box is dismissed), then initiateTurn, which
 * either hands off to the AI through initiateAITurn or re-enables the actions menu for a human.
 * The methods share turn flags such as dialogueActive, turnInitiated, autoEndTurn and winningArmy.
 * Indices stored in dialogueToRemove and dialogueToIgnoreThisTurn point into loadedDialogue, so
 * every removal from loadedDialogue also shifts or drops those stored indices.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using System.Linq;
using Steamworks;
using System;
using System.IO.Compression;

public partial class ControllerScript : MonoBehaviour, IActionBridge {
    
    /// <summary>
    /// Appends a reply to one branch of a conversation. The target is the current dialogue by
    /// default, replaced by the loaded conversation whose convID matches when convID is non-empty;
    /// if nothing matches, the current dialogue is still used. An index outside the branch list
    /// only logs addedReply = false.
    /// </summary>
    public void addReplyToBranch( string convID, string branch, string reply ) {
        Logger.Log( "running addReplyToBranch() in ControllerScript; convID = " + convID + ", branch = " + branch + ", reply = " + reply );
        bool addedReply = false;

        // May be null when no conversation is open; the null check further down then skips the
        // whole edit.
        Dialogue d = dialogueMenuScript.currDialogue.dialogue;
        
        if( convID.Length > 0 ) {
            for( int i = 0; i < loadedDialogue.Count; i++ ) {
                if( loadedDialogue[ i ].convID == convID ) {
                    d = loadedDialogue[ i ];
                    break;
                }
            }
        }

        if( d != null ) {
            int b = -1;
            // A numeric branch string is used directly as the index, e.g. "2" targets branches[2]
            // when at least three branches exist; any other string is resolved by branch name, and
            // -1 from that lookup means no branch.
            if( Util.isStringANumber( branch ) ) {
                int.TryParse( branch, out b );
            } else {
                b = d.getBranchByName( branch );
            }

            if( b > -1 && b < d.branches.Count ) {
                d.branches[ b ].replies.Add( reply );
                addedReply = true;
            }
            Logger.Log( "   branchNum = " + b.ToString() + "; addedReply = " + addedReply.ToString() );
        }
    }
    /// <summary>
    /// Replaces the triggering character of the open dialogue. It stores the result of
    /// Util.cloneUnit on the roster lookup, not the looked-up record itself. A name that resolves
    /// to the "Not Found" category leaves the current triggerer in place.
    /// </summary>
    public void changeTriggerCharacter( string charName ) {
        Logger.Log( "running changeTriggerCharacter() in ControllerScript; charName = " + charName );
        LoadedCharacter triggerer = getUnitDataFromName( charName, null );
        if( triggerer.category != "Not Found" ) {
            dialogueMenuScript.currDialogue.triggererData = Util.cloneUnit( triggerer );
        }
    }
    /// <summary>
    /// Same lookup-and-replace as changeTriggerCharacter, applied to the secondary character slot;
    /// unknown names change nothing.
    /// </summary>
    public void changeSecondaryCharacter( string charName ) {
        Logger.Log( "running changeSecondaryCharacter() in ControllerScript; charName = " + charName );
        LoadedCharacter secondaryChar = getUnitDataFromName( charName, null );
        if( secondaryChar.category != "Not Found" ) {
            dialogueMenuScript.currDialogue.secondaryCharData = Util.cloneUnit( secondaryChar );
        }
    }
    /// <summary>
    /// Ends the running conversation before newTurn so the next turn does not start with the
    /// dialogue still open.
    /// </summary>
    public void endTurnViaScript() {
        Logger.Log( "running endTurnViaScript() in ControllerScript!" );
        endConv();
        newTurn();
    }
    /// <summary>
    /// Deletes every loadedDialogue entry queued in dialogueToRemove and records an identifier for
    /// each in removedDialogue. That identifier is the convID, or "trigger/triggerParams" when the
    /// convID is empty. Sorting and then walking from the highest index keeps lower queued indices
    /// valid. For example, queued [5, 2] sorts to [2, 5]; removing 5 first leaves entry 2 where it
    /// was, whereas removing 2 first would move entry 5 to index 4.
    /// </summary>
    private void removeNonRepeatableDialogue() {
        Logger.Log( "running removeNonRepeatableDialogue() in ControllerScript! dialogueToRemove.Count = " + dialogueToRemove.Count.ToString() + "; dialogueActive = " + dialogueActive.ToString() );
        dialogueToRemove.Sort();

        for( int i = dialogueToRemove.Count - 1; i >= 0; i-- ) {
            if( dialogueToRemove[ i ] > -1 ) {
                // Indices at or past the end of loadedDialogue are skipped without a log entry;
                // only negative ones are reported.
                if( dialogueToRemove[ i ] < loadedDialogue.Count ) {
                    int dialogueNum = dialogueToRemove[ i ];
                    if( loadedDialogue[ dialogueNum ].convID.Length > 0 ) {
                        Logger.Log( "   removing loadedDialogue[ " + dialogueNum + "], " + loadedDialogue[ dialogueNum ].convID );
                        removedDialogue.Add( loadedDialogue[ dialogueNum ].convID );
                    } else {
                        Logger.Log( "   removing loadedDialogue[ " + dialogueNum + "], " + loadedDialogue[ dialogueNum ].trigger + "/" + loadedDialogue[ dialogueNum ].triggerParams );
                        removedDialogue.Add( loadedDialogue[ dialogueNum ].trigger + "/" + loadedDialogue[ dialogueNum ].triggerParams );
                    }
                    loadedDialogue.RemoveAt( dialogueNum );

                    // Keeps the ignore list pointing at the same conversations after the shift.
                    // With ignore list [3, 6] and index 5 removed, it becomes [3, 5]; an ignore
                    // entry equal to 5 would be dropped.
                    for( int dti = dialogueToIgnoreThisTurn.Count - 1; dti >= 0; dti-- ) {
                        if( dialogueToIgnoreThisTurn[ dti ] == dialogueNum ) {
                            dialogueToIgnoreThisTurn.RemoveAt( dti );
                        } else if( dialogueToIgnoreThisTurn[ dti ] > dialogueNum ) {
                            dialogueToIgnoreThisTurn[ dti ] -= 1;
                        }
                    }
                }
            } else {
                Logger.Log( "ERROR: dialogueToRemove is below 0!" );
            }
        }
        // The queue is emptied once processed, so each queued index is acted on only once.
        dialogueToRemove = new List<int>();
    }
    /// <summary>
    /// Removes the conversation with the given convID and records it in removedDialogue. The search
    /// runs from the end and stops at the first hit, so if several entries share the ID only the
    /// last one is removed. Afterwards both index lists are rewritten against the removed position.
    /// </summary>
    public void removeConv( string convID ) {
        int loadedDialogueNum = -1;
        for( int i = loadedDialogue.Count - 1; i >= 0; i-- ) {
            if( loadedDialogue[ i ].convID == convID ) {
                removedDialogue.Add( loadedDialogue[ i ].convID );
                loadedDialogue.RemoveAt( i );
                loadedDialogueNum = i;
                break;
            }
        }
        if( loadedDialogueNum > -1 ) {
            Logger.Log( "running removeConv() in ControllerScript! convID = " + convID + "; removed loadedDialogue[ " + loadedDialogueNum + " ]" );
            // Same shift rule as for the ignore list. If index 4 was removed, a queued 4 is
            // dropped, a queued 7 becomes 6, and a queued 2 stays.
            for( int dtr = dialogueToRemove.Count - 1; dtr >= 0; dtr-- ) {
                if( dialogueToRemove[ dtr ] == loadedDialogueNum ) {
                    dialogueToRemove.RemoveAt( dtr );
                } else if( dialogueToRemove[ dtr ] > loadedDialogueNum ) {
                    dialogueToRemove[ dtr ] -= 1;
                }
            }

            for( int dti = dialogueToIgnoreThisTurn.Count - 1; dti >= 0; dti-- ) {
                if( dialogueToIgnoreThisTurn[ dti ] == loadedDialogueNum ) {
                    dialogueToIgnoreThisTurn.RemoveAt( dti );
                } else if( dialogueToIgnoreThisTurn[ dti ] > loadedDialogueNum ) {
                    dialogueToIgnoreThisTurn[ dti ] -= 1;
                }
            }
            return;
        }
        Logger.Log( "running removeConv() in ControllerScript! convID = " + convID + "; but found no match for it in loadedDialogue" );
    }
    public bool isShiftPressed() {
        return shiftPressed;
    }
    /// <summary>
    /// Clears the shift flag from outside, for example so a held shift state does not carry over
    /// after a menu interaction.
    /// </summary>
    public void releaseShift() {
        shiftPressed = false;
    }
    public bool isTurnInitiated() {
        return turnInitiated;
    }
    public bool isDialogueActive() {
        return dialogueActive;
    }
    /// <summary>
    /// Closes and clears the dialogue menu, then decides what the battle screen shows next.
    /// dialogueActive must already be false before showActionsMenu runs, because that method
    /// refuses to show anything while dialogue is active.
    /// </summary>
    public void hideDialogueMenu() {
        Logger.Log( "running hideDialogueMenu(); winningArmy = " + winningArmy.ToString() );
        dialogueMenuScript.hideMenus();
        dialogueMenuScript.clearConv();
        dialogueActive = false;

        if( !endingScene ) {
            calculateCamBounds( false );
            // With no winner, the actions menu returns only when no turn box is due after the
            // dialogue, the character screen is closed, and no combat is running; the selector is
            // added only on a human army's turn. With a winner, the victory box is queued after
            // 0.1 s instead.
            if( winningArmy == -1 ) {
                if( !showTurnBoxAfterDialogue ) {
                    Logger.Log( "  inCharacterScreen = " + inCharacterScreen.ToString() );
                    if( !inCharacterScreen ) {
                        if( !battlefieldScript.inCombat ) {
                            Logger.Log( "   time to show actions menu" );
                            showActionsMenu();
                            if( getArmyInfo( currArmyNum ).isHuman ) {
                                battlefieldScript.addSelector();
                            }
                        }
                        unhideTextOverlay();
                    }
                }
            } else {
                Logger.Log( "   time to show victory box" );
                checkToShowVictoryBox( 0.1f );
            }
        }
    }
    /// <summary>
    /// Opens the dialogue menu and freezes the battle underneath. Nothing happens while the scene
    /// is ending. The CanvasGroup is made visible, interactable and raycast-blocking, the actions
    /// menu and overlay are hidden, and the battlefield is paused.
    /// </summary>
    public void showDialogueMenu( bool showMenus = false ) {
        Logger.Log( "running showDialogueMenu(); endingScene = " + endingScene.ToString() );
        if( !endingScene ) {
            dialogueMenuCG.alpha = 1f;
            dialogueMenuCG.interactable = true;
            dialogueMenuCG.blocksRaycasts = true;
            dialogueActive = true;
            if( showMenus ) {
                dialogueMenuScript.showMenus();
            }
            calculateCamBounds( false );

            vertCameraInput = 0f; // fixes a bug where the camera could continually rotate
            horizCameraInput = 0f;

            hideActionsMenu();
            hideTextOverlayForMenu();

            // if using gamepad, make sure to focus the menu
            if( usingGamepad() ) {
                // The coroutine handle is kept in padNavExecutors alongside the others started for
                // gamepad navigation.
                Coroutine executor = StartCoroutine( waitToSwitchMenu( 0.05f, "Dialogue Menu" ) ); // has to happen on a slight delay
                padNavExecutors.Add( executor );
            }

            if( battlefieldScript != null ) {
                battlefieldScript.hideSelector();
                battlefieldScript.clearMovePath();
                battlefieldScript.pauseGame( true );

                // if this is AI control, might need to add dialogue confirmation
                if( !getArmyInfo( currArmyNum ).isHuman ) {
                    battlefieldScript.pauseAITurn();
                }
            }
        }
    }
    /// <summary>
    /// Waits the given delay, then re-enables menu input and moves gamepad focus to the named menu.
    /// showDialogueMenu uses a 0.05 s delay and showTurnBox uses 0.2 s.
    /// </summary>
    public IEnumerator waitToSwitchMenu( float delay, string menuName ) {
        Logger.Log( "running waitToSwitchMenu() in ControllerScript; menuName = " + menuName + "; delay = " + delay.ToString() );
        yield return new WaitForSeconds( delay );
        menuNavigator.acceptInputs = true;
        menuNavigator.switchToMenu( menuName, false );
    }
    /// <summary>
    /// Triggered movement is always ended. The menus, portraits, babble and text animation come
    /// back only if the conversation was not flagged to end during that movement.
    /// </summary>
    public void restoreDialogueMenus() {
        Logger.Log( "running restoreDialogueMenus() in ControllerScript; dialogueMenuScript.endConvTriggered = " + dialogueMenuScript.endConvTriggered.ToString() );
        dialogueMenuScript.endTriggeredMovement();
        if( !dialogueMenuScript.endConvTriggered ) {
            dialogueMenuScript.showMenus( true );
            dialogueMenuScript.showPortraits();
            dialogueMenuScript.resumeBabble();
            dialogueMenuScript.toggleTextAnimation( true );
        }

    }
    /// <summary>
    /// Alpha 0 with interactable and blocksRaycasts both off hides the menu and lets clicks pass
    /// through to the battlefield. It also hides the portrait, dummy attack tiles and terrain
    /// inspector.
    /// </summary>
    public void hideActionsMenu() {
        Logger.Log( "running hideActionsMenu() in ControllerScript" );
        actionsMenuCG.alpha = 0f;
        actionsMenuCG.interactable = false;
        actionsMenuCG.blocksRaycasts = false;
        hidePortrait();
        clearDummyAttackTiles();

        terrainInspector.hide();
    }
    /// <summary>
    /// Shows the menu only when nobody has won, the scene is not ending, no dialogue is active and
    /// the promotion screen is closed. While level-ups are queued the menu stays hidden, though the
    /// portrait may still appear. Without a battlefield the menu is shown unconditionally.
    /// </summary>
    public void showActionsMenu() {
        if( winningArmy == -1 && !endingScene && !dialogueActive && !inPromotionScreen ) {
            Logger.Log( "running showActionsMenu() in ControllerScript; dialogueActive = " + dialogueActive.ToString() );
            if( battlefieldScript != null ) {
                if( battlefieldScript.selectedUnit > -1 ) { // don't redisplay portrait if deselected character
                    actionsMenuPortrait.SetActive( true );
                }
                if( battlefieldScript.numOfLevelUpsQueued() == 0 ) {
                    actionsMenuCG.alpha = 1f;
                    actionsMenuCG.interactable = true;
                    actionsMenuCG.blocksRaycasts = true;
                }
            } else {
                actionsMenuCG.alpha = 1f;
                actionsMenuCG.interactable = true;
                actionsMenuCG.blocksRaycasts = true;
            }
            // The terrain inspector shows only when its toggle is on and the current army is
            // human.
            if( showTerrainInspector && getArmyInfo( currArmyNum ).isHuman ) {
                terrainInspector.show();
            }
        }
    }
    /// <summary>
    /// Rebuilds the actions menu for the selected unit and its tile. It does nothing when there is
    /// no battlefield, or when either lookup returns its "Not Found" sentinel.
    /// </summary>
    public void refreshActionsMenu() {
        if( battlefieldScript != null ) {
            LoadedCharacter b = battlefieldScript.getSelectedUnitData();
            if( b.category != "Not Found" ) {
                BattleSpace s = battlefieldScript.getUnitSpace( b.uniqueID );
                if( s.tileType != "Not Found" ) {
                    configureActionsMenu( b, s );
                }
            }
        }
    }
    /// <summary>
    /// Runs the text through Util.processText with a fresh DialogueInfo and the combined list of
    /// battlefield units and loaded characters. Unlike the other overlay methods, this one needs
    /// battlefieldScript to be set. killAfter is passed straight to the overlay; its default is 0.
    /// </summary>
    public void showTextOverlay( string text, float killAfter = 0f ) {
        textOverlay.SetActive( true );
        textOverlay.GetComponent<TextOverlayScript>().setText( Util.processText( text, new DialogueInfo(), false, Util.combineUnitLists( battlefieldScript.getAllUnits(), loadedCharacters ) ), killAfter );
    }
    public void fadeTextOverlay() {
        Logger.Log( "running fadeTextOverlay() in ControllerScript" );
        textOverlay.GetComponent<TextOverlayScript>().playFadeAnim();
    }
    /// <summary>
    /// Null-guarded because this can be called before the overlay exists or after it is gone;
    /// unhideTextOverlay uses the same guard.
    /// </summary>
    public void hideTextOverlayForMenu() {
        if( textOverlay != null ) {
            textOverlay.GetComponent<TextOverlayScript>().hideForMenu();
        }
    }
    public void hideTextOverlay() {
        Logger.Log( "running hideTextOverlay() in ControllerScript" );
        textOverlay.SetActive( false );
    }
    public void unhideTextOverlay() {
        if( textOverlay != null ) {
            textOverlay.SetActive( true );
            textOverlay.GetComponent<TextOverlayScript>().closedMenu();
        }
    }
    /// <summary>
    /// Records a scenario condition and applies its side effect at once. Before the starting
    /// conditions are applied the record goes into onLoadedConditions, otherwise into conditions.
    /// Either way the effect below runs immediately. Conditions with other names are only stored.
    /// </summary>
    public void addCondition( Condition newCondition ) {
        Logger.Log( "running addCondition() in ControllerScript; newCondition.name = " + newCondition.name + "!" );
        if( !appliedStartingConditions ) {
            onLoadedConditions.Add( newCondition );
        } else {
            conditions.Add( newCondition );
        }
        if( newCondition.name == "Kill-All Victory" ) {
            Logger.Log( "   newCondition.forArmy = " + newCondition.forArmy.ToString() + "; newCondition.boolData = " + newCondition.boolData.ToString() );
            // One flag per army. A second Kill-All Victory for the same army overwrites the
            // earlier flag instead of throwing on a duplicate key.
            if ( killAllVictory.ContainsKey( newCondition.forArmy ) ) {
                killAllVictory[ newCondition.forArmy ] = newCondition.boolData;
            } else {
                killAllVictory.Add( newCondition.forArmy, newCondition.boolData );
            }
        } else if( newCondition.name == "Defeat Army" ) {
            Logger.Log( "   newCondition.forArmy = " + newCondition.forArmy.ToString() + "; newCondition.intData[ 0 ] = " + newCondition.intData[ 0 ].ToString() );
            // Stored as the pair [forArmy, intData[0]]; intData must have at least one element.
            armiesToDefeat.Add( new List<int> { newCondition.forArmy, newCondition.intData[ 0 ] } );
        } else if( newCondition.name == "Fatigue" ) {
            Logger.Log( "   newCondition.forArmy = " + newCondition.forArmy.ToString() + "; newCondition.floatData[ 0 ] = " + newCondition.floatData[ 0 ].ToString() );
            adjustFatigue( newCondition.forArmy, newCondition.floatData[ 0 ] );
        } else if( newCondition.name == "Recover" ) {
            Logger.Log( "   newCondition.forArmy = " + newCondition.forArmy.ToString() + "; newCondition.floatData[ 0 ] = " + newCondition.floatData[ 0 ].ToString() );
            // Reads floatData[0] and floatData[1], so a Recover condition needs two float values.
            recover( newCondition.forArmy, newCondition.floatData[ 0 ], newCondition.floatData[ 1 ] );
        } else if( newCondition.name == "Protect Char" ) {
            // The character name is resolved to a uniqueID. An unknown name (-1) adds no entry,
            // though the condition itself was already stored above. Entries are [army, uniqueID, 1
            // or 0 for whether the unit is on the battlefield now].
            string key = newCondition.stringData[ 0 ];
            int uniqueID = getUniqueIDFromName( key );

            if( uniqueID > -1 ) {
                bool unitIsPresent = battlefieldScript.isUnitPresentOnBattlefield( uniqueID );
                unitsToProtect.Add( new List<int>() { newCondition.forArmy, uniqueID, Util.convertBoolToInt( unitIsPresent ) } );
                Logger.Log( "   army " + newCondition.forArmy.ToString() + " must now protect " + key + "!" );
            }
        } else if( newCondition.name == "Capture Char" ) {
            string key = newCondition.stringData[ 0 ];
            int uniqueID = getUniqueIDFromName( key );

            if( uniqueID > -1 ) {
                bool unitIsPresent = battlefieldScript.isUnitPresentOnBattlefield( uniqueID );
                unitsToCapture.Add( new List<int>() { newCondition.forArmy, uniqueID, Util.convertBoolToInt( unitIsPresent ) } );
                Logger.Log( "   army " + newCondition.forArmy.ToString() + " must capture " + key + "!" );
            }
        } else if( newCondition.name == "Delay Maneuvers" ) {
            Logger.Log( "   newCondition.forArmy = " + newCondition.forArmy.ToString() + "; newCondition.intData[ 0 ] = " + newCondition.intData[ 0 ].ToString() );
            delayManeuvers.Add( new List<int>() { newCondition.forArmy, newCondition.intData[ 0 ] } );
        } else if( newCondition.name == "Attack Bridges" ) {
            if( newCondition.floatData.Count > 0 ) {
                // Only the first army whose num matches forArmy gets the multiplier. Without
                // floatData nothing changes.
                for( int i = 0; i < armyInfo.Count; i++ ) {
                    if( armyInfo[ i ].num == newCondition.forArmy ) {
                        armyInfo[ i ].aiProfile.attackBridgesMultiplier = newCondition.floatData[ 0 ];
                        break;
                    }
                }
            }
        } else if( newCondition.name == "Exploration Mode" ) {
            bool prevSetting = explorationMode;
            explorationMode = newCondition.boolData;
            if( battlefieldScript != null ) {
                battlefieldScript.explorationMode = explorationMode;
                battlefieldScript.clearAllTiles();
            }
            // The end-turn button is tinted red while exploring. Units are reset only on a switch
            // from off to on, so repeating the condition does not reset them again.
            if( explorationMode ) {
                endTurnButton.image.color = Util.reddedOut;
                if( !prevSetting && battlefieldScript != null ) {
                    battlefieldScript.resetUnits();
                }
            } else {
                endTurnButton.image.color = Util.whiteBase; // revert to standard color
            }
        } else if( newCondition.name == "Bar Skills" ) {
            barSkills = true;

            // Skills are barred even when no exceptions are given; the exception list is replaced
            // only when stringData is non-null.
            if( newCondition.stringData != null ) {
                barSkillsExceptions = newCondition.stringData;
            }
        } else if( newCondition.name == "Global Lighting" ) {
            adjustGlobalLighting( newCondition.floatData );
        } else if( newCondition.name == "Fog of War" ) {
            if( battlefieldScript != null ) {
                battlefieldScript.fogOfWarOn = true;
                battlefieldScript.updateFogOfWar( true );
            }
        } else if( newCondition.name == "Weather" ) {
            Logger.Log( "   newCondition.stringData[ 0 ] = " + newCondition.stringData[ 0 ] );
            adjustWeather( newCondition.stringData[ 0 ] );
        }
        Logger.Log( "   conditions.Count = " + conditions.Count.ToString() );
    }
    /// <summary>
    /// Removes every stored condition with the given name and undoes its effect. It scans only
    /// conditions, not onLoadedConditions. The undo step runs once per matching entry.
    /// </summary>
    public void removeCondition( string conditionType ) {
        Logger.Log( "running removeCondition() in ControllerScript; conditionType = " + conditionType );
        for( int i = conditions.Count - 1; i >= 0; i-- ) {
            if( conditions[ i ].name == conditionType ) {
                if( conditionType == "Kill-All Victory" ) {
                    // rebuild the killAllVictory dictionary
                    populateKillAllDictionary();
                } else if( conditionType == "Defeat Army" ) {
                    // Clears the whole list, including entries added by other conditions of the
                    // same type, not just one army's entry.
                    armiesToDefeat = new List<List<int>>(); // clear the list
                } else if( conditionType == "Protect Char" ) {
                    unitsToProtect = new List<List<int>>(); // clear the list
                } else if( conditionType == "Capture Char" ) {
                    unitsToCapture = new List<List<int>>(); // clear the list
                } else if( conditionType == "Delay Maneuvers" ) {
                    delayManeuvers = new List<List<int>>(); // clear the list
                } else if( conditionType == "Attack Bridges" ) {
                    for( int j = 0; j < armyInfo.Count; j++ ) {
                        // Every army gets the default, not only the army named by the removed
                        // condition.
                        armyInfo[ j ].aiProfile.attackBridgesMultiplier = 0.5f; // revert to the default, which is 50%
                    }
                } else if( conditionType == "Exploration Mode" ) {
                    explorationMode = false;
                    if( battlefieldScript != null ) {
                        battlefieldScript.explorationMode = false;
                        battlefieldScript.clearAllTiles();
                    }
                    endTurnButton.image.color = Util.whiteBase; // revert to standard color
                } else if( conditionType == "Bar Skills" ) {
                    barSkills = false;
                    barSkillsExceptions = new List<string> { };
                } else if( conditionType == "Global Lighting" ) {
                    // Restores the default lighting color on the light and on the battlefield;
                    // intensity is left at its current value.
                    directionalLight.intensity = directionalLight.intensity;
                    directionalLight.color = defaultLightingColor;
                    if( battlefieldScript != null ) { 
                        battlefieldScript.adjustLighting( defaultLightingColor );
                    }
                } else if( conditionType == "Fog of War" ) {
                    if( battlefieldScript != null ) {
                        battlefieldScript.fogOfWarOn = false;
                        battlefieldScript.updateFogOfWar( true );
                    }
                } else if( conditionType == "Weather" ) {
                    adjustWeather( "none" );
                }

                conditions.RemoveAt( i );
            }
        }
    }
    /// <summary>
    /// Objectives are plain strings; addToTop inserts at index 0 so the new one is listed first.
    /// </summary>
    public void addObjective( string objectiveText, bool addToTop ) {
        Logger.Log( "running addObjective() in ControllerScript; objectiveText = " + objectiveText + ", addToTop = " + addToTop.ToString() );
        if( !addToTop ) {
            objectives.Add( objectiveText );
        } else {
            objectives.Insert( 0, objectiveText );
        }
    }
    /// <summary>
    /// Coordinates are passed row first (y, then x). Without a battlefield the call does nothing;
    /// removal below behaves the same way.
    /// </summary>
    public void addObjectiveReticle( int atY, int atX ) {
        Logger.Log( "running addObjectiveReticle() in ControllerScript; atY = " + atY.ToString() + ", atX = " + atX.ToString() );

        if( battlefieldScript != null ) {
            battlefieldScript.placeObjectiveTile( atY, atX );
        }
    }
    public void removeObjectiveReticle( int atY, int atX ) {
        Logger.Log( "running removeObjectiveReticle() in ControllerScript; atY = " + atY.ToString() + ", atX = " + atX.ToString() );
        if( battlefieldScript != null ) {
            battlefieldScript.removeObjectiveTile( atY, atX );
        }
    }
    /// <summary>
    /// Matches by substring, so every objective containing the text is removed. An empty string
    /// matches and removes all of them.
    /// </summary>
    public void removeObjective( string objectiveText ) {
        Logger.Log( "running removeObjective() in ControllerScript; objectiveText = " + objectiveText );
        for( int i = objectives.Count - 1; i >= 0; i-- ) { 
            if( objectives[ i ].Contains( objectiveText ) ) {
                objectives.RemoveAt( i );
            }
        }
    }
    /// <summary>
    /// Shows the "&lt;army&gt;'s Turn!" box for the current army, or skips straight to the next
    /// character when exploration mode is on or the scene is ending. turnBoxActive stays true until
    /// hideTurnBox runs.
    /// </summary>
    public void showTurnBox() {
        Logger.Log( "running showTurnBox() in ControllerScript; explorationMode = " + explorationMode.ToString()
            + ", endingScene = " + endingScene.ToString() + ", turnInitiated = " + turnInitiated.ToString() );

        if( !explorationMode && !endingScene ) {
            turnBoxActive = true;

            ArmyInfo armyBeingShown = getArmyInfo( currArmyNum );

            bool autoHide = armyBeingShown.isHuman; // auto-hide human turns
            bool showGo = armyBeingShown.isHuman;   // show the Go button for human turns

            
            // A human turn box normally auto-hides. It waits for a click instead on the very first
            // turn, when saving is off, in iron-man mode, or when a protected unit would die at
            // turn start, so the player can save first.
            if( autoHide ) {
                if( absoluteTurn == 0 || !saveable || Util.ironManMode ) {
                    autoHide = false; // need human confirmation for turn 1, or if saves were disabled
                } else if( checkForImmediatePlayerLoss() ) {
                    autoHide = false; // give the player a chance to save if about to lose
                }
            }

            // In iron-man mode the game is saved automatically at the start of every human turn.
            if( Util.ironManMode && armyBeingShown.isHuman ) {
                clickedSaveGame();
            }

            turnBox.passData( armyBeingShown.armyName + "'s Turn!"
                            , armyBeingShown.colorName
                            , !armyBeingShown.isHuman // inverse of dimming CPU turn
                            , autoHide      // auto-hide human turns
                            , showGo       // show the Go button for human turns
                            , controller.GetComponent<ControllerScript>() );
            
            turnBox.show();
            hideActionsMenu();

            // Both cameras are set to one above the current FOV and then back, so they end the
            // call at getCurrFOV().
            float picCamFOV = getCurrFOV();
            mainCameraProperties.fieldOfView = picCamFOV + 1; // e.g., 29
            reticleCameraProperties.fieldOfView = picCamFOV + 1; // e.g., 29
            mainCameraProperties.fieldOfView = picCamFOV;
            reticleCameraProperties.fieldOfView = picCamFOV;

            // if using gamepad, make sure to focus the menu
            if( usingGamepad() ) {
                StartCoroutine( waitToSwitchMenu( 0.2f, "Turn Box" ) ); // start after the fade-in
            }
        } else {
            Logger.Log( "...but wait--exploration mode is turned on! auto-hiding the turn box." );
            hideTurnBox();
            nextCharButtonClicked();
        }
    }
    /// <summary>
    /// Dismisses the turn box and, once setup is complete, starts the turn. That requires: the
    /// scene is not ending, starting conditions are applied, and no deployment is underway
    /// (nowDeploying == -1).
    /// </summary>
    public void hideTurnBox() {
        turnBox.hide();
        turnBoxActive = false;

        // before it's okay to call new turn (therefore effectively starting the game), we need to interpret all preparation stage-dimissed dialogue
        if( !endingScene && appliedStartingConditions && nowDeploying == -1 ) { // check nowDeploying here too!
            // Any OnTurn dialogue held back during preparation is checked first; its result
            // decides whether a deployment bark is tried.
            bool prepDialogueShown = checkForDialogue( "OnTurn", null, null, null, true );

            // On the first round of a human turn with no prep dialogue, it makes up to 6 tries,
            // each on a random unit of the current army, until one bark shows. An empty army adds
            // 99 so the loop exits after one pass.
            if( !explorationMode && roundsPassed == 0 && !prepDialogueShown && getArmyInfo( currArmyNum ).isHuman ) {
                int numOfAttemptedCombatBarks = 0;
                bool showedPrepCombatBark = false;
                while( !showedPrepCombatBark && numOfAttemptedCombatBarks < 6 ) {
                    List<LoadedCharacter> barkers = battlefieldScript.getPlayerArmy( currArmyNum );
                    if( barkers.Count > 0 ) {
                        LoadedCharacter barker = barkers[Util.pickRandomPos( 0, barkers.Count )];
                        showedPrepCombatBark = battlefieldScript.checkForCombatBark( barker, null, "deployment"
                                    , 100 ); // show up to 100 combat barks during deployment
                        numOfAttemptedCombatBarks += 1;
                    } else {
                        numOfAttemptedCombatBarks += 99;
                    }
                }
            }

            checkDialogueQueue();
            Logger.Log("   dialogueActive = " + dialogueActive.ToString() + ", turnInitiated = " + turnInitiated.ToString() + ", winningArmy = " + winningArmy.ToString() );
            // The turn starts only if no dialogue opened above, the turn is not already initiated,
            // and nobody has won; otherwise the dialogue flow is expected to start it later.
            if( !dialogueActive && !turnInitiated && winningArmy == -1 ) {
                initiateTurn();
            }
        }
    }
    /// <summary>
    /// Predicts whether a protected unit of the army in moveTurn will die from its tile and status
    /// damage at the start of the turn. For example, a unit with 10 health taking 4 tile damage and
    /// 6 burn damage gives 10 &gt;= 10, so this returns true.
    /// </summary>
    private bool checkForImmediatePlayerLoss() {
        bool playerWillImmediatelyLose = false;

        if( unitsToProtect.Count > 0 ) { // if the win/lose depends on protecting a character from death
            foreach( List<int> protectInfo in unitsToProtect ) {
                // Only entries with at least [army, uniqueID] are checked, and only those
                // belonging to moveTurn; units not on the battlefield (position -1) are ignored.
                if( protectInfo.Count > 1 && protectInfo[ 0 ] == moveTurn ) { // if the character is in fact one to be protected
                    LoadedCharacter unitData = getUnitDataFromUniqueID( protectInfo[ 1 ], true );
                    if( unitData.category != "Not Found" ) {
                        int unitPos = battlefieldScript.getUnitPos( protectInfo[ 1 ] );
                        if( unitPos > -1 ) {
                            DamageInfo spaceDamage = getSpaceDamage( unitPos, unitData );
                            int statusEffectDamage = getStatusEffectDamage( unitData );
                            if( statusEffectDamage > 0 || spaceDamage.amount > 0 ) {
                                Logger.Log(unitData.getName() + " about to take " + statusEffectDamage.ToString() + " dmg from status effects and " + spaceDamage.amount.ToString() + " from the space they're on" );
                                if( spaceDamage.amount + statusEffectDamage >= unitData.getHealth() ) {
                                    Logger.Log(unitData.getName() + " will die at the start of the turn; playerWillImmediatelyLose!");
                                    playerWillImmediatelyLose = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        return playerWillImmediatelyLose;
    }
    /// <summary>
    /// Computes the damage a unit would take from the tile it stands on. The result is zero when
    /// the tile deals no damage or when a bridge or fly-only object sits on it. Otherwise a neutral
    /// Attack carrying the tile's element, with backstab and sidestab multipliers of 1, goes
    /// through Util.calculateDamage. The returned DamageInfo keeps its default amount when no
    /// damage applies.
    /// </summary>
    private DamageInfo getSpaceDamage( int spacePos, LoadedCharacter unitData ) {
        DamageInfo d = new DamageInfo();

        BattleSpace space = battlefieldScript.getSpaceData( spacePos );
        int spaceDamage = space.damage;
        string damageType = space.element;

        if( spaceDamage != 0 && !battlefieldScript.isBridgeOnSpace( spacePos ) && !battlefieldScript.isFlyOnlyObjOnSpace( spacePos ) ) {
            Attack attack = new Attack( null );
            attack.element = damageType;
            attack.backstabMultiplier = 1;
            attack.sidestabMultiplier = 1;
            int amt = Util.calculateDamage( spaceDamage, 0, 0, attack, null, unitData, null
                    , "None", false, true );
            d.amount = amt;
        }

        return d;
    }
    /// <summary>
    /// Sums the predicted burn (Heat) and poison (Poison) damage. Each status power is treated as a
    /// percentage of the Health stat before mitigation. For example, power 20 on Health 50 gives
    /// RoundToInt(20 × 0.01 × 50) = 10, which then passes through Util.calculateDamage like tile
    /// damage does.
    /// </summary>
    private int getStatusEffectDamage( LoadedCharacter unitData ) {
        int damage = 0;
        if( unitData.hasStatus( "Burning" ) ) {
            Attack attack = new Attack( null );
            attack.element = "Heat";
            attack.backstabMultiplier = 1;
            attack.sidestabMultiplier = 1;
            int spaceDamage = Mathf.RoundToInt( unitData.getStatusEffectPower( "Burning" ) * 0.01f * unitData.stats[ "Health" ] );
            damage += Util.calculateDamage( spaceDamage, 0, 0, attack, null, unitData, null
                        , "None", false, true );
        }

        if( unitData.hasStatus( "Poisoned" ) ) {
            Attack attack = new Attack( null );
            attack.element = "Poison";
            attack.backstabMultiplier = 1;
            attack.sidestabMultiplier = 1;
            int spaceDamage = Mathf.RoundToInt( unitData.getStatusEffectPower( "Poisoned" ) * 0.01f * unitData.stats[ "Health" ] );
            damage += Util.calculateDamage( spaceDamage, 0, 0, attack, null, unitData, null
                        , "None", false, true );
        }

        return damage;
    }
    /// <summary>
    /// Called when the AI has nothing to do. If combat is running, combat ends. Otherwise an
    /// already started turn is ended now. If the turn has not started yet, autoEndTurn is set so
    /// initiateTurn ends it as soon as it runs.
    /// </summary>
    public void noViableAIMoves() {
        Logger.Log( "running noViableAIMoves() in ControllerScript" );
        if( checkToEndCombatSequence() ) {
            battlefieldScript.endCombatSequence();
        } else if( turnInitiated ) {
            newTurn();
        } else {
            autoEndTurn = true;
        }
    }
    private bool checkToEndCombatSequence() {
        bool endCombat = false;

        if( battlefieldScript != null && battlefieldScript.inCombat ) {
            endCombat = true;
        }

        return endCombat;
    }
    /// <summary>
    /// Starts the current army's turn: resets the timeout, counts the turn, steps status effects,
    /// then hands control to the AI or the human. While the army must still delay maneuvers, the
    /// turn is skipped with newTurn. autoEndTurn is cleared at the end, so it affects only this one
    /// call.
    /// </summary>
    private void initiateTurn() {
        Logger.Log( "+++++++++++++++++++++++++++++++++++++++++" );
        Logger.Log( "running initiateTurn() in ControllerScript; autoEndTurn = " + autoEndTurn.ToString() + "; turnInitiated = " + turnInitiated.ToString() );

        // restart the timeoutTimer for the start of any new CPU or player turn
        resetTimeOutTimer();

        if( absoluteTurn == 0 ) { // toggle the terrain inspector to its default at the start of the game
            toggleTerrainInspector();
            if( battlefieldScript != null ) {
                battlefieldScript.startedFirstTurn = true;
            }
        }

        // increment the Turns Taken score
        incrementScoreStat( "Turns Taken", 1, currArmyNum );

        if( !areManeuversDelayed( currArmyNum ) ) { // only start the turn if you're not under an obligation to delay maneuvers

            battlefieldScript.regainFocus();

            // update character stats
            List<int> poisonedChars = battlefieldScript.stepStatusEffects( currArmyNum );
            battlefieldScript.checkForOnDeathAttacks();
            if( poisonedChars.Count > 0 ) {
                battlefieldScript.panToUnits( poisonedChars, 1 );

                if( dialogueTriggered.Count > 0 ) {
                    StartCoroutine( waitToCheckDialogueQueue( 2 ) ); // wait a bit longer for damaged chars to play anims
                    if( autoEndTurn ) {
                        endTurnAfterDialogue = true;
                    }
                } else if( autoEndTurn ) {
                    StartCoroutine( waitToEndTurn( 2 ) );
                }
            } else if( autoEndTurn ) {
                newTurn();
            }

            if( !autoEndTurn ) {
                // exploration mode is always human
                // so exploring players press "Go" to start
                // and AI exploring does not advance past turn box
                if( !getArmyInfo( currArmyNum ).isHuman ) {
                    if( !runComputerBrainBattleAfterDialogue ) {
                        StartCoroutine( initiateAITurn( 1.5f ) );
                    }
                    turnInitiated = true;
                } else if( nowDeploying == -1 ) {
                    battlefieldScript.removeStatusEffectsFromArmy( currArmyNum, 1 ); // remove all non-permanent effects (1 is a non-permanent thing)
                    victoryCheck();
                    if( winningArmy == -1 ) { // if nobody won yet, re-enable the action menu
                        battlefieldScript.updatePressureTriggers();
                        battlefieldScript.clearHolds( currArmyNum );
                        battlefieldScript.unpauseGame();
                        showActionsMenu();
                        battlefieldScript.addSelector();
                    } else {
                        Logger.Log("   winningArmy isn't -1; check to show victory box!");
                        battlefieldScript.panToArmy( winningArmy, 1 );
                        checkToShowVictoryBox( 2 );
                    }
                    turnInitiated = true;
                    if( winningArmy == -1 && usingGamepad() ) {
                        resetSelectorPosition();
                    }
                } else {
                    Logger.Log("   nowDeploying = " + nowDeploying.ToString() + "; wait to finish deployment!");
                }
            }
        } else { // if we're still delaying maneuvers, just start the next turn
            newTurn();
        }
        autoEndTurn = false;
    }
    private bool usingGamepad() {
        return Util.usingGamepad;
    }
    public bool isCPUTurn() {
        return !getArmyInfo( currArmyNum ).isHuman;
    }
    /// <summary>
    /// Lets damaged units finish animating before queued dialogue is shown.
    /// </summary>
    public IEnumerator waitToCheckDialogueQueue( float delay ) {
        yield return new WaitForSeconds( delay );
        checkDialogueQueue();
    }
    public IEnumerator waitToEndTurn( float delay ) {
        yield return new WaitForSeconds( delay );
        newTurn();
    }
    /// <summary>
    /// After the delay, the terrain inspector is hidden and queued deaths are processed. The AI
    /// starts only if no level-ups are queued; otherwise this coroutine does not start it.
    /// </summary>
    public IEnumerator initiateAITurn( float delay ) {
        yield return new WaitForSeconds( delay );

        terrainInspector.hide();
        Logger.Log( "running initiateAITurn() in ControllerScript" );
        battlefieldScript.processDeathsQueue();
        if( battlefieldScript.numOfLevelUpsQueued() == 0 ) {
            Logger.Log( "   no level ups queued; clear to initiate AI turn" );
            battlefieldScript.initiateAITurn();
        }
    }
    /// <summary>
    /// Shows the end-of-battle box once a winner exists, no level-ups are pending or open, and no
    /// dialogue is active. Otherwise it only logs, so the caller must invoke it again later. Spoils
    /// are awarded immediately, while the box itself appears after the delay.
    /// </summary>
    public void checkToShowVictoryBox( float delay ) {
        Logger.Log( "running checkToShowVictoryBox() in ControllerScript; winningArmy = " + winningArmy.ToString()
            + ", humanPlayerLost = " + humanPlayerLost.ToString() + ", dialogueActive = " + dialogueActive.ToString() );

        // restart the timeoutTimer for a new victory sequence
        resetTimeOutTimer();

        if( winningArmy > -1 ) {
            if( !inLevelUpScreen && battlefieldScript.numOfLevelUpsQueued() == 0 ) { 
                if( !dialogueActive ) {
                    // Only a single-player human loss gets the red "Defeated!" box and defeat
                    // spoils; in multiplayer a loss also takes the victory path.
                    if( humanPlayerLost && !isMultiplayer ) {
                        StartCoroutine( showVictoryBoxAfterDelay( delay, "Defeated!", "Red", true ) );
                        awardDefeatSpoils();
                    } else {
                        StartCoroutine( showVictoryBoxAfterDelay( delay, null, null, false ) );
                        awardVictorySpoils();
                    }
                } else {
                    Logger.Log( "...but we must wait for dialogue to complete; dialogueActive = " + dialogueActive.ToString() );
                }
            } else {
                Logger.Log( "...but we must wait for level-ups; inLevelUpScreen = " + inLevelUpScreen.ToString()
                    + ", numOfLevelUpsQueued = " + battlefieldScript.numOfLevelUpsQueued().ToString() );
            }
        } else {
            Logger.Log( "...but nobody has won yet" );
        }
    }
    /// <summary>
    /// Waits the delay and then forwards the message, color and defeat flag to showVictoryBox
    /// unchanged; null message and color are passed on as null.
    /// </summary>
    public IEnumerator showVictoryBoxAfterDelay( float delay, string customMsg, string customColor, bool showingDefeatMsg ) {
        Logger.Log( "running showVictoryBoxAfterDelay() in ControllerScript; delay = " + delay.ToString() + "; showingDefeatMsg = " + showingDefeatMsg.ToString() );

        yield return new WaitForSeconds( delay );

        showVictoryBox( customMsg, customColor, showingDefeatMsg );
    }
}
