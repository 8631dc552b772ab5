/*
 * Runs the front of the dialogue queue, routes the cancel button and gamepad input, and moves the
 * camera by mouse drag, joystick or a pan target, all as part of ControllerScript. queueDialogue
 * stamps each conversation with the scene and turn and appends a clone to dialogueTriggered.
 * checkDialogueQueue takes entry 0, swaps ID[n] tags for unit names, removes it and starts it in
 * the dialogue menu. panCamToCoords turns grid coordinates into a world point for panCamTo, which
 * sets the pan target that imposePanBounds clamps; dragPan and the stick cases of gamepadInput
 * write horizCameraInput and vertCameraInput instead. manualCameraLock decides whether cancel
 * actions and gamepad input may touch the battlefield.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;

 

public partial class ControllerScript : MonoBehaviour, IActionBridge
{
    /// <summary>
    /// Returns true only when battlefieldScript exists and entry 0 is not the conversation already
    /// running. If battlefieldScript is null, entry 0 is still removed and passed to startDialogue,
    /// but the result stays false.
    /// </summary>
    public bool checkDialogueQueue()
    {
        Logger.Log("running checkDialogueQueue() in ControllerScript; dialogueTriggered.Count = " + dialogueTriggered.Count + "; endingScene = " + endingScene);
        bool dialogueTriggeredNow = false;

        if (dialogueTriggered.Count > 0 && !endingScene)
        {
            string currentConvID = dialogueMenuScript.getCurrConvID();

            // An empty convID runs even when the current ID is also empty, so only conversations
            // with a non-empty ID are skipped as duplicates.
            if (dialogueTriggered[0].dialogue.convID != currentConvID || dialogueTriggered[0].dialogue.convID == "")
            {
                DialogueInfo newDialogue = Util.cloneDialogueInfo(dialogueTriggered[0]);

                if (battlefieldScript != null)
                {
                    Logger.Log("   newDialogue.dialogue.convID " + newDialogue.dialogue.convID + " is not identical to current convID " + currentConvID + "--run it!");

                    // Matches the literal "ID[", one or more digits, then "]", for example
                    // "ID[12]"; a tag such as "ID[x]" does not match and is left in the text.
                    Regex idRx = new Regex(@"ID\[{1}[0-9]+\]{1}");

                    for (int i = 0; i < newDialogue.dialogue.branches.Count; i++)
                    {
                        // handle ID[] display
                        if (newDialogue.dialogue.branches[i].speakerName.Contains("ID["))
                        {
                            Logger.Log("  next queued dialogue contains ID[] tag for speaker in branch " + i + "!");
                            string wOldSpeakerName = newDialogue.dialogue.branches[i].speakerName;
                            // Matches come from the unchanged copy in wOldSpeakerName while
                            // Replace rewrites every occurrence in the branch, so a tag that
                            // appears twice is replaced on its first match and the second Replace
                            // finds nothing to change.
                            foreach (Match match in idRx.Matches(wOldSpeakerName))
                            {
                                Logger.Log("     match in text: value " + match.Value + " , index " + match.Index);
                                string matchString = match.ToString();
                                // The whole tag, for example "ID[3]", is passed as the name to
                                // look up; a result whose category is "Not Found" leaves the tag
                                // in place.
                                LoadedCharacter matchedUnit = battlefieldScript.getUnitDataFromName(matchString, null);
                                if (matchedUnit.category != "Not Found")
                                {
                                    newDialogue.dialogue.branches[i].speakerName = newDialogue.dialogue.branches[i].speakerName.Replace(matchString, matchedUnit.getName());
                                    Logger.Log("     speaker in branch " + i + " updated to " + newDialogue.dialogue.branches[i].speakerName);
                                }
                                else
                                {
                                    Logger.Log("     no match found for ID[]; speaker in branch " + i + " remains " + newDialogue.dialogue.branches[i].speakerName);
                                }
                            }
                        }

                        // Same replacement as for the speaker, applied to the spoken text of the
                        // branch.
                        if (newDialogue.dialogue.branches[i].text.Contains("ID["))
                        {
                            Logger.Log("  next queued dialogue contains ID[] tag for text in branch " + i + "!");
                            string wOldText = newDialogue.dialogue.branches[i].text;
                            foreach (Match match in idRx.Matches(wOldText))
                            {
                                Logger.Log("     match in text: value " + match.Value + " , index " + match.Index);
                                string matchString = match.ToString();
                                LoadedCharacter matchedUnit = battlefieldScript.getUnitDataFromName(matchString, null);
                                if (matchedUnit.category != "Not Found")
                                {
                                    newDialogue.dialogue.branches[i].text = newDialogue.dialogue.branches[i].text.Replace(matchString, matchedUnit.getName());
                                    Logger.Log("     text in branch " + i + " updated to " + newDialogue.dialogue.branches[i].text);
                                }
                                else
                                {
                                    Logger.Log("     no match found for ID[]; text in branch " + i + " remains " + newDialogue.dialogue.branches[i].text);
                                }
                            }
                        }
                    }

                    dialogueTriggeredNow = true;

                    // The dialogue menu gets one list built from the battlefield's units together
                    // with loadedCharacters.
                    dialogueMenuScript.passData(controller, Util.combineUnitLists(battlefieldScript.getAllUnits(), loadedCharacters, false), menuNavigator);
                }
                else
                {
                    Logger.Log("ERROR: battlefieldScript is null, could not run dialogue!");
                }

                // Conversations whose trigger is "OnTalk" set recompileTalkers before the dialogue
                // starts.
                if (newDialogue.dialogue.trigger == "OnTalk")
                {
                    recompileTalkers = true;
                }

                // Count is checked again before RemoveAt(0), so a list emptied by the calls above
                // is logged instead of throwing ArgumentOutOfRangeException.
                if (dialogueTriggered.Count > 0)
                {
                    dialogueTriggered.RemoveAt(0);
                    Logger.Log("   preemptively removing position 0 from dialogueTriggered--queue now has " + dialogueTriggered.Count + " conversations");
                }
                else
                {
                    Logger.Log("   dialogueTriggered has already been cleared somehow!");
                }

                // The dialogue menu is hidden with showDialogueMenu(false) before startDialogue
                // receives the prepared copy.
                showDialogueMenu(false);

                dialogueMenuScript.startDialogue(newDialogue);
            }
            else
            {
                Logger.Log("   trying to run dialogue that is already active--skipping!");
            }
        }

        return dialogueTriggeredNow;
    }

    /// <summary>
    /// The scene name, absoluteTurn and roundsPassed are written onto the caller's object, then a
    /// clone is appended; checkDialogueQueue always takes entry 0, so conversations run in the
    /// order queued.
    /// </summary>
    public void queueDialogue(DialogueInfo dialogueToQueue)
    {
        dialogueToQueue.sceneName = Util.currScene;
        dialogueToQueue.absoluteTurn = absoluteTurn;
        dialogueToQueue.roundsPassed = roundsPassed;

        dialogueTriggered.Add(Util.cloneDialogueInfo(dialogueToQueue));
    }

    public int getDialogueQueueCount()
    {
        return dialogueTriggered.Count;
    }

    public bool isFadingOut()
    {
        return faderScript.isFading;
    }

    /// <summary>
    /// Does nothing when no battlefield is loaded.
    /// </summary>
    void selectCurrentSpace()
    {
        Logger.Log("running selectCurrentSpace() in ControllerScript");
        if (battlefieldScript != null)
        {
            battlefieldScript.selectCurrSpace();
        }
    }

    /// <summary>
    /// Does nothing when no battlefield is loaded.
    /// </summary>
    void detailsButton()
    {
        Logger.Log("running detailsButton() in ControllerScript");
        if (battlefieldScript != null)
        {
            battlefieldScript.charScreenForSpace();
        }
    }

    /// <summary>
    /// Each press does at most one thing, in priority order: nothing while the fader runs, then
    /// close the console, the level-up screen, the dialogue and the report screen. After that,
    /// nothing happens while the computer brain is active; otherwise the turn box is hidden, and
    /// then the battlefield subscreens are handled.
    /// </summary>
    void cancelButton()
    {
        Logger.Log("running cancelButton() in ControllerScript; consoleScript.isActive = " + consoleScript.isActive);
        if (!faderScript.isFading)
        {
            if (consoleScript.isActive)
            {
                consoleScript.isActive = false;
            }
            else
            {
                if (inLevelUpScreen)
                {
                    levelUpScreenScript.clickLevelScreen();
                }
                else // not in level up screen
                {
                    if (dialogueActive)
                    {
                        dialogueMenuScript.clickedMenu();
                    }
                    else // not talking!
                    {
                        if (reportScreenScript.isOpen)
                        {
                            reportScreenScript.clicked();
                        }
                        else // no report is open
                        {
                            if (isComputerBrainActive() == false)
                            {
                                if (turnBoxActive)
                                {
                                    hideTurnBox();
                                }
                                else // turn box is not active
                                {
                                    // Subscreens close only when the camera is not manually locked
                                    // and no deployment is under way (nowDeploying is -1).
                                    if (manualCameraLock() == false && nowDeploying == -1)
                                    {
                                        if (inCharacterScreen)
                                        {
                                            clearCharScreen();
                                        }
                                        else if (inReserveInvScreen)
                                        {
                                            // only allow cancel to act when used on keyboard and mouse
                                            if (usingGamepad() == false)
                                            {
                                                reserveInvScript.clearReserveInventoryScreen();
                                            }
                                        }
                                        else if (inBattleMenu)
                                        {
                                            clearBattleMenu();
                                        }
                                        else if (battlefieldScript.getLevelUpsQueued() == 0 && battlefieldScript.cancelButton() == false && battlefieldScript.panToArmy(currArmyNum, 1f) == false && autoEscPress == false)
                                        {
                                            // after closing all open subscreens, show battle menu
                                            createBattleMenu();
                                        }
                                    }
                                    else if (nowDeploying > -1 && usingGamepad())
                                    {
                                        switchToMenu("Deployment Menu", "");
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Outside deployment the dummy attack tiles are cleared and the current character reselected;
    /// during deployment the selector is added back and placed on the constrained tiles.
    /// </summary>
    public void returningGamepadFocusToBattle()
    {
        if (nowDeploying == -1) // normal mode
        {
            clearDummyAttackTiles();
            reselectCurrCharacter();
        }
        else // deploying characters
        {
            // add back selector
            battlefieldScript.addSelector();
            battlefieldScript.positionSelectorOnConstrainedTiles();
        }
    }

    /// <summary>
    /// Ignored while the camera is manually locked or dialogue is showing. Any target pan is
    /// cancelled, and lastPanX and lastPanY go to -1, so lastCoordsPannedTo then reports [-1, -1].
    /// </summary>
    public void startDragPanning()
    {
        if (!manualCameraLock() && !dialogueActive)
        {
            startPanPoint = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            dragPanning = true;
            panningCam = false;
            lastPanX = -1;
            lastPanY = -1;
            StartCoroutine(waitToChangeCursor("Grab 2"));
            if (battlefieldScript != null)
            {
                battlefieldScript.hideSelector();
            }
        }
    }

    void dragPan()
    {
        Vector2 currMousePos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        // The step shrinks by zoomPanModifier but never drops below 0.11; for example 0.016 s × 10
        // - 0.1 = 0.06, which is raised to 0.11.
        float speedMod = Time.deltaTime * dragPanSpeed - zoomPanModifier;
        if (speedMod < 0.11f)
        {
            speedMod = 0.11f;
        }

        // The input has the opposite sign to the mouse movement: moving the mouse 50 px right
        // gives 0.11 × -50 = -5.5.
        float moveHoriz = speedMod * (startPanPoint.x - currMousePos.x);
        float moveVert = speedMod * (startPanPoint.y - currMousePos.y);

        // Movements of 0.01 or less leave the previous horizCameraInput or vertCameraInput value
        // unchanged.
        if (Mathf.Abs(moveHoriz) > 0.01f)
        {
            horizCameraInput = moveHoriz;
        }
        if (Mathf.Abs(moveVert) > 0.01f)
        {
            vertCameraInput = moveVert;
        }

        // The start point is reset on each call, so each call measures only the movement since the
        // previous call, not since the drag began.
        startPanPoint = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
    }

    /// <summary>
    /// dragPanning is cleared in every case; the cursor and selector are restored only when the
    /// computer brain is inactive, and the selector only outside dialogue and combat.
    /// </summary>
    public void stopDragPanning()
    {
        dragPanning = false;
        if (!isComputerBrainActive())
        {
            StopCoroutine(waitToChangeCursor("Grab 2"));
            changeCursor("Default");
            if (!dialogueActive)
            {
                if (battlefieldScript != null)
                {
                    if (battlefieldScript.inCombat == false)
                    {
                        battlefieldScript.addSelector();
                    }
                }
            }
        }
    }

    /// <summary>
    /// The list holds Y first, then X: after panCamToCoords(4, 7, ...) it returns [7, 4].
    /// </summary>
    public List<int> lastCoordsPannedTo()
    {
        List<int> result = new List<int>();
        result.Add(lastPanY);
        result.Add(lastPanX);
        return result;
    }

    /// <summary>
    /// The Y coordinate plus plusY goes into the first argument of getCameraPointFromCoords, and
    /// the point's z and y are passed to panCamTo in its (x, z, y) parameter order.
    /// </summary>
    public void panCamToCoords(int coordX, int coordY, float plusY, int elev, float atSpeed = 1.0F)
    {
        lastPanX = coordX;
        lastPanY = coordY;

        Vector3 pointToPanTo = Util.getCameraPointFromCoords(coordY + plusY, coordX, elev);

        panCamTo(pointToPanTo.x, pointToPanTo.z, pointToPanTo.y, atSpeed); 
    }

    /// <summary>
    /// Drag panning is stopped first so drag input does not compete with the target. The target
    /// height is offset by orthoYTarget, and the speed is scaled by 0.2, so the default atSpeed of
    /// 1 gives a cameraMoveSpeed of 0.2.
    /// </summary>
    public void panCamTo(float toX, float toZ, float toY, float atSpeed = 1.0F)
    {
        Logger.Log("running panCamTo() in ControllerScript; panning to x " + toX + ", z " + toZ + ", atSpeed = " + atSpeed);
        stopDragPanning();
        battlefieldScript.removeStaticHealthBars(); // remove static healthbars if they are visible, they will not stay put where they are supposed to stay as you pan away
        panToX = toX;
        panToY = toY + orthoYTarget;
        panToZ = toZ;
        imposePanBounds();
        cameraMoveSpeed = atSpeed * 0.2f;
        panningCam = true;
        if (battlefieldScript != null)
        {
            battlefieldScript.panningCamera = true;
        }
    }

    public Vector3 getCamPos()
    {
        return mainCamera.transform.position;
    }

    /// <summary>
    /// Stores and returns the lock; during deployment it is forced to false, and with no
    /// battlefield the previously stored value is returned.
    /// </summary>
    bool checkCameraLock()
    {
        if (nowDeploying > -1)
        {
            // just in case
            cameraLocked = false;
        }
        else if (battlefieldScript != null)
        {
            cameraLocked = battlefieldScript.checkCameraLock();
        }

        return cameraLocked;
    }

    /// <summary>
    /// Locked during the AI turn, in combat, once winningArmy is 0 or more, while the turn box
    /// shows, and during dialogue; otherwise battlefieldScript decides. Unlike checkCameraLock,
    /// this neither stores cameraLocked nor unlocks for deployment.
    /// </summary>
    bool manualCameraLock()
    {
        bool manCamLocked = false;

        if (aiTurn)
        {
            manCamLocked = true;
        }
        else if (battlefieldScript.inCombat == true)
        {
            manCamLocked = true;
        }
        else if (winningArmy > -1)
        {
            manCamLocked = true;
        }
        else if (turnBoxActive)
        {
            manCamLocked = true;
        }
        else if (dialogueActive)
        {
            manCamLocked = true;
        }
        else
        {
            manCamLocked = battlefieldScript.checkCameraLock();
        }


        return manCamLocked;
    }

    /// <summary>
    /// Clamps the pan target to leftBoundNum..rightBoundNum on x and bottomBoundNum..topBoundNum on
    /// z, leaving y alone.
    /// </summary>
    void imposePanBounds()
    {
        if (panToX < leftBoundNum)
        {
            panToX = leftBoundNum;
        } else if (panToX > rightBoundNum)
        {
            panToX = rightBoundNum;
        }

        if (panToZ > topBoundNum)
        {
            panToZ = topBoundNum;
        } else if (panToZ < bottomBoundNum)
        {
            panToZ = bottomBoundNum;
        }

        // The camera's current position is clamped as well, so a camera already outside the bounds
        // snaps inside at once; the transform is written only if an axis changed.
        Vector3 currPos = mainCamera.transform.position;
        bool updatePos = false;

        if (currPos.x < leftBoundNum)
        {
            currPos.x = leftBoundNum;
            updatePos = true;
        }
        else if(currPos.x > rightBoundNum)
        {
            currPos.x = rightBoundNum;
            updatePos = true;
        }
        if (currPos.z > topBoundNum)
        {
            currPos.z = topBoundNum;
            updatePos = true;
        } else if (currPos.z < bottomBoundNum)
        {
            currPos.z = bottomBoundNum;
            updatePos = true;
        }

        if (updatePos)
        {
            mainCamera.transform.position = currPos;
        }
    }

    /// <summary>
    /// Buttons are numbered from 1 and shifted by skillAddend: button 2 with skillAddend 4 looks up
    /// index 5.
    /// </summary>
    void skillButton(int whichButton)
    {

        if (battlefieldInstance != null)
        {
            Logger.Log("   pressed skill button " + whichButton + "; skillAddend = " + skillAddend);
            string skillForButton = getSkillForButtonNum(whichButton - 1 + skillAddend);

            if (skillForButton != "None Found")
            {
                // While barSkills is true, only skills listed in barSkillsExceptions reach the
                // battlefield.
                if (barSkills == false || Util.isStringInList(barSkillsExceptions, skillForButton) == true)
                {
                    battlefieldScript.skillButtonClicked(skillForButton);
                }

            }

        }
    }

    /// <summary>
    /// In testing mode the scene named by Util.returnToPostTest loads instead of the title screen.
    /// </summary>
    public void goToTitle()
    {
        Logger.Log("running goToTitle() in ControllerScript; Util.testing = " + Util.testing);
        if (!Util.testing)
        {
            SceneManager.LoadScene("Title Screen");
        }
        else
        {
            Logger.Log("   Util.returnToPostTest = " + Util.returnToPostTest);
            SceneManager.LoadScene(Util.returnToPostTest);
        }
    }

    /// <summary>
    /// Replaces the current screen-edge pan delay with the extended value.
    /// </summary>
    void extendPanDelay()
    {
        screenEdgePanDelay = extendedScreenEdgePanDelay;
    }

    /// <summary>
    /// Reports false when no battlefield is loaded.
    /// </summary>
    bool isComputerBrainActive()
    {
        bool brainActive = false;
        if (battlefieldScript != null)
        {
            brainActive = battlefieldScript.isComputerBrainActive();
        }
        return brainActive;
    }

    public void consoleTyping(bool isTyping)
    {
        typingInConsole = isTyping;
    }

    public void stopJoystickPanning()
    {
        manualPanning = false;
    }

    /// <summary>
    /// Every input, Cancel included, is ignored while manualCameraLock is true.
    /// </summary>
    public void gamepadInput(string inputType, float inputValue)
    {
        Logger.Log("running gamepadInput() in ControllerScript; inputType " + inputType + ", inputValue " + inputValue);
        if (!manualCameraLock())
        {
            if (inputType == "Select")
            {
                selectCurrentSpace();
            }
            else if (inputType == "Cancel")
            {
                cancelButton();
            }
            else if (inputType == "Details")
            {
                detailsButton();
            }
            else if (inputType == "Next")
            {
                if (battlefieldScript != null)
                {
                    battlefieldScript.triggerAutoAttackOnSelectedSpace();
                }
            }
            else if (inputType == "Prev")
            {
                nextCharButtonClicked();
            }
            else if (inputType == "Undo")
            {
                undo();
            }
            else if (inputType == "Rotate")
            {
                rotateButtonClicked();
            }
            else if (inputType == "Left Trigger")
            {
                cycleCameraZoom();
            }
            else if (inputType == "Right Trigger")
            {
                cycleCameraZoom();
            }
            else if (inputType == "Move Horizontal") // movement of left joystick along X axis
            {
                // The left stick and the d-pad write the same fields, so whichever reported last
                // sets the value.
                leftJoystickHoriz = inputValue;
                manualPanning = true;
            }
            else if (inputType == "Move Vertical") // movement of left joystick along Y axis
            {
                leftJoystickVert = inputValue;
                manualPanning = true;
            }
            else if (inputType == "D-Pad Horizontal") // movement of d-pad along X axis
            {
                leftJoystickHoriz = inputValue;
                manualPanning = true;
            }
            else if (inputType == "D-Pad Vertical") // movement of d-pad along Y axis
            {
                leftJoystickVert = inputValue;
                manualPanning = true;
            }
            else if (inputType == "Alt Horizontal") // movement of right joystick along X axis
            {
                // The right stick adds to the camera input, scaled by joystickPanSpeed, instead of
                // replacing it as dragPan does.
                horizCameraInput += inputValue * joystickPanSpeed;
                manualPanning = true;
            }
            else if (inputType == "Alt Vertical") // movement of right joystick along Y axis
            {
                vertCameraInput += inputValue * joystickPanSpeed;
                manualPanning = true;
            }
        }
        else
        {
            Logger.Log("   can't use gamepad on battlefield; manual camera lock is engaged");
        }
    }
}
