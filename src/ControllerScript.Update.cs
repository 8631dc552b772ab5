/*
 * Runs the battle controller's per-frame loop: idle timeout, action-execution wait, keyboard
 * shortcuts and the movement of the main camera. Each frame it first advances the idle and wait
 * timers. Then, only while a battlefield is loaded, it turns held buttons into one-shot actions
 * that fire on release and builds the shared horizCameraInput and vertCameraInput values from
 * screen-edge, keyboard and gamepad input. Last, it applies those values, together with any
 * scripted pan, tilt, rotation or zoom, to the main camera. Press flags kept as fields carry state
 * from one frame to the next, so each press triggers its action once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using System.Linq;
using UnityEngine.Rendering.Universal;

/*This class handles player input. It routes player input to the appropriate classes
as well as moves the camera.*/
public partial class ControllerScript : MonoBehaviour, IActionBridge
{
    /// <summary>
    /// Unity calls this once per frame. The stages must stay in this order. Input handlers run
    /// before the camera block, so a button that starts a pan or zoom this frame is applied this
    /// same frame. The input values are built before they are consumed.
    /// </summary>
    void Update()
    {
        // Once endingScene is set, the whole frame is skipped: no timeout, no action resume and no
        // input or camera change.
        if (!endingScene)
        {
            // The idle timeout only counts while the game is configured to time out and a human is
            // in control. Computer turns never bring the game back to the title screen.
            if (timesOut && !isComputerBrainActive()) //see Persistent.cs
            {
                // Counts seconds since the last resetTimeOutTimer call. Every handler below that
                // counts as player activity makes that call. With timeOutMax at 120, two minutes
                // without activity leads to goToTitle.
                timeOutTimer += Time.deltaTime;
                // The check runs every frame after the threshold is passed. It does not return, so
                // the rest of the frame still runs after goToTitle is called.
                if (timeOutTimer > timeOutMax)
                {
                    Logger.Log("   timeOutTimer = " + timeOutTimer + "/" + timeOutMax + "; time's up!!! resetting...");
                    goToTitle();
                }
            }

            // While action execution is paused, waitTimer builds up until waitTime is exceeded.
            // Execution then resumes through ActionRunner.
            if (pausedExecution)
            {
                // waitTimer is not zeroed here. Only pausedExecution is cleared, which is enough
                // to stop this block from firing again on later frames.
                waitTimer += Time.deltaTime;
                if (waitTimer > waitTime)
                {
                    Logger.Log("   waitTimer = " + waitTimer + "/" + waitTime + "; time's up!!! resuming action execution...");
                    // The flag is cleared before ActionRunner.waitTimeOver runs. If that call
                    // starts a new wait by setting pausedExecution again, it is not undone here.
                    pausedExecution = false;
                    ActionRunner.waitTimeOver();
                }
            }

            /* ignore input while changing battlefields (note that only Battlefield changes
             * set battlefieldScript to null) */
            if (battlefieldScript != null)
            {
                // Runs before any input handling, so the lock state it updates is current for the
                // manualCameraLock and cameraLocked checks below.
                checkCameraLock();

                // Keyboard shortcuts are read only when no gamepad is in use and the console is
                // not taking keystrokes. This keeps typed characters from also firing game
                // actions.
                if (!usingGamepad() && !typingInConsole)
                {
                    //the code below makes so that whether you hold escape or press it rapidly, the effect is the same:
                    if (Input.GetButton("Cancel") && !cancelButtonPressed)
                    {
                        // The press only arms the flag and records the time. The action itself
                        // runs on release, or on auto-repeat while the key is held.
                        Logger.Log("   Cancel press detected!");
                        cancelButtonPressed = true;
                        escPressTime = Time.time;
                    }
                    if (Input.GetButtonUp("Cancel") && cancelButtonPressed)
                    {
                        Logger.Log("   Cancel release detected!");
                        // A release fires cancelButton only if no auto-repeat fired during this
                        // hold. For example, a 0.2 s tap gives one call on release. A 1.2 s hold
                        // with escPressRate at 0.5 gives two auto-repeat calls, at 0.5 s and 1.0
                        // s, and none on release.
                        cancelButtonPressed = false;
                        if (!autoEscPress)
                            cancelButton();
                        // autoEscPress is cleared on every release, so the next press starts fresh
                        // and its release can fire again.
                        autoEscPress = false;
                        resetTimeOutTimer();
                    }
                }
                // Auto-repeat while Cancel stays held: each time escPressRate seconds pass since
                // the last press or repeat, cancelButton runs again. This check sits outside the
                // keyboard guard, so a repeat that has started keeps firing for as long as the
                // flag stays set.
                if (cancelButtonPressed && (Time.time - escPressTime > escPressRate))
                {
                    // Restarting the interval from this moment spaces repeats at least
                    // escPressRate apart, whatever the frame rate.
                    escPressTime = Time.time;
                    cancelButton();
                    // Marks that at least one repeat fired, which makes the coming release skip
                    // its own cancelButton call.
                    autoEscPress = true;
                }

                if (!usingGamepad() && !typingInConsole)
                {
                    // Control is tracked as a held modifier in controlPressed. It is read by the
                    // Terrain shortcut below, and its release counts as activity.
                    if (Input.GetButton("Control") && !controlPressed)
                    {
                        Logger.Log("   Control press detected!");
                        controlPressed = true;
                    }
                    if (Input.GetButtonUp("Control") && controlPressed)
                    {
                        Logger.Log("   Control release detected!");
                        controlPressed = false;
                        resetTimeOutTimer();
                    }
                    // Shift is a held modifier. While it is down, camera key panning, deceleration
                    // and scroll-wheel zoom below are skipped, and Shift-gated shortcuts are
                    // armed.
                    if (Input.GetButton("Shift") && !shiftPressed)
                    {
                        Logger.Log("   Shift press detected!");
                        shiftPressed = true;
                        // The Sword cursor appears only when tooltips are showing and a human is
                        // in control.
                        if (tooltips.Count > 0 && !isComputerBrainActive())
                            changeCursor("Sword");
                    }
                    if (Input.GetButtonUp("Shift") && shiftPressed)
                    {
                        Logger.Log("   Shift release detected!");
                        shiftPressed = false;
                        // On release the cursor goes back to the Hourglass during a computer turn,
                        // or to Default otherwise. Only the human case counts as activity.
                        if (isComputerBrainActive())
                            changeCursor("Hourglass");
                        else
                        {
                            changeCursor("Default");
                            resetTimeOutTimer();
                        }
                    }
                    // Alt is tracked only as a modifier. While it is held, the scroll wheel is
                    // ignored below.
                    if (Input.GetButton("Alt") && !altPressed)
                    {
                        altPressed = true;
                    }
                    if (Input.GetButtonUp("Alt") && altPressed)
                    {
                        altPressed = false;
                        resetTimeOutTimer();
                    }
                    // Terrain pressed while Control is held arms tPressed. The release does not
                    // check Control again, so letting go of Control first still returns to the
                    // title.
                    if (Input.GetButton("Terrain") && !tPressed && controlPressed)
                    {
                        // The same "Terrain" button also arms the talk and terrain-inspector flags
                        // in the deploy-free block below. Those flags have their own conditions,
                        // so one release can fire more than one of these handlers.
                        Logger.Log("   T press detected!");
                        tPressed = true;
                    }
                    if (Input.GetButtonUp("Terrain") && tPressed)
                    {
                        Logger.Log("   T release detected!");
                        tPressed = false;
                        goToTitle();
                    }
                    // The L key saves the log on release, so holding it writes the log only once.
                    if (Input.GetButton("L") && !lPressed)
                    {
                        lPressed = true;
                    }
                    if (Input.GetButtonUp("L") && lPressed)
                    {
                        Logger.Log("   Log release detected!");
                        lPressed = false;
                        Logger.saveLog();
                        resetTimeOutTimer();
                    }

                    //the tilde key opens the console
                    if (Input.GetButton("~") && !tildePressed)
                    {
                        // The console opens on release rather than on press, so the key's own
                        // press is over before the console takes keystrokes.
                        tildePressed = true;
                    }
                    if (Input.GetButtonUp("~") && tildePressed)
                    {
                        tildePressed = false;
                        // The options canvas is enabled before consoleScript.show, so the console
                        // is shown with its canvas already on.
                        optionsCanvas.enabled = true;
                        consoleScript.show();
                    }
                }

                // Action shortcuts and screen-edge panning run only while the camera is not being
                // dragged or moved by keys. They also need no manual camera lock and a human in
                // control.
                if (!dragPanning && !manualPanning)
                {
                    if (!manualCameraLock())
                    {
                        if (!isComputerBrainActive())
                        {
                            if (!usingGamepad() && !typingInConsole)
                            {
                                // The "Next Char" button and the Tab key share
                                // nextCharButtonPressed. Releasing either one calls
                                // nextCharButtonClicked once. Tab is read with GetKeyDown and
                                // GetKeyUp, not through a named button.
                                if (Input.GetButton("Next Char") && !nextCharButtonPressed)
                                {
                                    nextCharButtonPressed = true;
                                }
                                if (Input.GetButtonUp("Next Char") && nextCharButtonPressed)
                                {
                                    Logger.Log("   Next Char release detected!");
                                    nextCharButtonPressed = false;
                                    nextCharButtonClicked();
                                    resetTimeOutTimer();
                                }
                                if (Input.GetKeyDown(KeyCode.Tab) && !nextCharButtonPressed)
                                    nextCharButtonPressed = true;
                                if (Input.GetKeyUp(KeyCode.Tab) && nextCharButtonPressed)
                                {
                                    Logger.Log("   Next Char release detected!");
                                    nextCharButtonPressed = false;
                                    nextCharButtonClicked();
                                    resetTimeOutTimer();
                                }
                                // Zoom, rotate, grab, talk, terrain inspector, undo, skills and
                                // end turn are read only while nowDeploying is -1.
                                if (nowDeploying == -1)
                                {
                                    if (Input.GetButton("+") && !plusPressed)
                                    {
                                        plusPressed = true;
                                    }
                                    if (Input.GetButtonUp("+") && plusPressed)
                                    {
                                        // A released "+" zooms by one step in the positive
                                        // direction, and "-" by one step in the negative
                                        // direction. Both use the same changeCameraZoom that the
                                        // scroll wheel uses with its axis value.
                                        changeCameraZoom(1);
                                        plusPressed = false;
                                        resetTimeOutTimer();
                                    }
                                    if (Input.GetButton("-") && !minusPressed)
                                    {
                                        minusPressed = true;
                                    }
                                    if (Input.GetButtonUp("-") && minusPressed)
                                    {
                                        changeCameraZoom(-1);
                                        minusPressed = false;
                                        resetTimeOutTimer();
                                    }
                                    if (Input.GetButton("Rotate") && !rotateButtonPressed)
                                    {
                                        rotateButtonPressed = true;
                                    }
                                    if (Input.GetButtonUp("Rotate") && rotateButtonPressed)
                                    {
                                        rotateButtonPressed = false;
                                        rotateButtonClicked();
                                        resetTimeOutTimer();
                                    }
                                    if (Input.GetButton("G") && !grabButtonPressed)
                                    {
                                        grabButtonPressed = true;
                                    }
                                    if (Input.GetButtonUp("G") && grabButtonPressed)
                                    {
                                        Logger.Log("   Grab release detected!");
                                        grabButtonPressed = false;
                                        grabButtonClicked();
                                        resetTimeOutTimer();
                                    }
                                    // talkButtonPressed is armed whatever the Shift state. Even a
                                    // Shift+Terrain press arms talk as well as the terrain
                                    // inspector.
                                    if (Input.GetButton("Terrain") && !talkButtonPressed)
                                    {
                                        talkButtonPressed = true;
                                    }
                                    if (Input.GetButtonUp("Terrain") && talkButtonPressed)
                                    {
                                        Logger.Log("   Talk release detected!");
                                        talkButtonPressed = false;
                                        talkButtonClicked();
                                        resetTimeOutTimer();
                                    }
                                    // The terrain inspector needs Shift held at the moment of
                                    // pressing. Its release does not check Shift again.
                                    if (Input.GetButton("Terrain") && shiftPressed && !terrainInspectorButtonPressed)
                                    {
                                        terrainInspectorButtonPressed = true;
                                    }
                                    if (Input.GetButtonUp("Terrain") && terrainInspectorButtonPressed)
                                    {
                                        // If a release finds both Terrain flags set,
                                        // talkButtonClicked runs first and then
                                        // toggleTerrainInspector.
                                        Logger.Log("   Show Terrain Inspector release detected!");
                                        terrainInspectorButtonPressed = false;
                                        toggleTerrainInspector();
                                        resetTimeOutTimer();
                                    }
                                    if (Input.GetButton("Undo") && !undoButtonPressed)
                                    {
                                        undoButtonPressed = true;
                                    }
                                    if (Input.GetButtonUp("Undo") && undoButtonPressed)
                                    {
                                        Logger.Log("   Undo release detected!");
                                        undoButtonPressed = false;
                                        undo();
                                        resetTimeOutTimer();
                                    }
                                    // The ten skill flags are all armed in one pass and released
                                    // in a second pass. Several skill buttons can be held at once,
                                    // and each one still fires its own skillButton call with its
                                    // number, from 1 to 10.
                                    if (Input.GetButton("Skill 1") && !skillButton1Pressed)
                                    {
                                        skillButton1Pressed = true;
                                    }
                                    if (Input.GetButton("Skill 2") && !skillButton2Pressed)
                                    {
                                        skillButton2Pressed = true;
                                    }
                                    if (Input.GetButton("Skill 3") && !skillButton3Pressed)
                                    {
                                        skillButton3Pressed = true;
                                    }
                                    if (Input.GetButton("Skill 4") && !skillButton4Pressed)
                                    {
                                        skillButton4Pressed = true;
                                    }
                                    if (Input.GetButton("Skill 5") && !skillButton5Pressed)
                                    {
                                        skillButton5Pressed = true;
                                    }
                                    if (Input.GetButton("Skill 6") && !skillButton6Pressed)
                                    {
                                        skillButton6Pressed = true;
                                    }
                                    if (Input.GetButton("Skill 7") && !skillButton7Pressed)
                                    {
                                        skillButton7Pressed = true;
                                    }
                                    if (Input.GetButton("Skill 8") && !skillButton8Pressed)
                                    {
                                        skillButton8Pressed = true;
                                    }
                                    if (Input.GetButton("Skill 9") && !skillButton9Pressed)
                                    {
                                        skillButton9Pressed = true;
                                    }
                                    if (Input.GetButton("Skill 10") && !skillButton10Pressed)
                                    {
                                        skillButton10Pressed = true;
                                    }
                                    if (Input.GetButtonUp("Skill 1") && skillButton1Pressed)
                                    {
                                        // A skill only fires on release after its press was seen
                                        // in this block. A press made while deploying or during a
                                        // computer turn never arms the flag, so its release does
                                        // nothing.
                                        Logger.Log("   Skill 1 release detected!");
                                        skillButton1Pressed = false;
                                        skillButton(1);
                                        resetTimeOutTimer();
                                    }
                                    if (Input.GetButtonUp("Skill 2") && skillButton2Pressed)
                                    {
                                        Logger.Log("   Skill 2 release detected!");
                                        skillButton2Pressed = false;
                                        skillButton(2);
                                        resetTimeOutTimer();
                                    }
                                    if (Input.GetButtonUp("Skill 3") && skillButton3Pressed)
                                    {
                                        Logger.Log("   Skill 3 release detected!");
                                        skillButton3Pressed = false;
                                        skillButton(3);
                                        resetTimeOutTimer();
                                    }
                                    if (Input.GetButtonUp("Skill 4") && skillButton4Pressed)
                                    {
                                        Logger.Log("   Skill 4 release detected!");
                                        skillButton4Pressed = false;
                                        skillButton(4);
                                        resetTimeOutTimer();
                                    }
                                    if (Input.GetButtonUp("Skill 5") && skillButton5Pressed)
                                    {
                                        Logger.Log("   Skill 5 release detected!");
                                        skillButton5Pressed = false;
                                        skillButton(5);
                                        resetTimeOutTimer();
                                    }
                                    if (Input.GetButtonUp("Skill 6") && skillButton6Pressed)
                                    {
                                        Logger.Log("   Skill 6 release detected!");
                                        skillButton6Pressed = false;
                                        skillButton(6);
                                        resetTimeOutTimer();
                                    }
                                    if (Input.GetButtonUp("Skill 7") && skillButton7Pressed)
                                    {
                                        Logger.Log("   Skill 7 release detected!");
                                        skillButton7Pressed = false;
                                        skillButton(7);
                                        resetTimeOutTimer();
                                    }
                                    if (Input.GetButtonUp("Skill 8") && skillButton8Pressed)
                                    {
                                        Logger.Log("   Skill 8 release detected!");
                                        skillButton8Pressed = false;
                                        skillButton(8);
                                        resetTimeOutTimer();
                                    }
                                    if (Input.GetButtonUp("Skill 9") && skillButton9Pressed)
                                    {
                                        Logger.Log("   Skill 9 release detected!");
                                        skillButton9Pressed = false;
                                        skillButton(9);
                                        resetTimeOutTimer();
                                    }
                                    if (Input.GetButtonUp("Skill 10") && skillButton10Pressed)
                                    {
                                        Logger.Log("   Skill 10 release detected!");
                                        skillButton10Pressed = false;
                                        skillButton(10);
                                        resetTimeOutTimer();
                                    }
                                    // Ending the turn needs Shift held when End Turn is pressed,
                                    // which makes an accidental single key press harmless. The
                                    // release does not check Shift.
                                    if (Input.GetButton("End Turn") && shiftPressed && !endTurnButtonPressed)
                                    {
                                        endTurnButtonPressed = true;
                                    }
                                    if (Input.GetButtonUp("End Turn") && endTurnButtonPressed)
                                    {
                                        Logger.Log("   End Turn release detected!");
                                        endTurnButtonPressed = false;
                                        endTurnButtonClicked();
                                        resetTimeOutTimer();
                                    }
                                }
                            }

                            //So screen edge panning works when not using a gamepad.
                            if (Util.screenEdgePanningOn)
                            {
                                // Edge panning ignores the pointer while it is over a UI element.
                                // In that case the input values only decay, as handled in the else
                                // branch further down.
                                if (EventSystem.current.IsPointerOverGameObject() == false)
                                {
                                    if (!usingGamepad())
                                    {
                                        // While a character, level-up, battle-menu or
                                        // reserve-inventory screen or a dialogue is open, both
                                        // camera inputs are zeroed at once instead of decaying.
                                        if (!inCharacterScreen && !inLevelUpScreen && !inBattleMenu && !inReserveInvScreen && !dialogueActive)
                                        {


                                            // willDecelerate stays true only when the mouse is in
                                            // the top or bottom band. The horizontal check below
                                            // reads it to decide whether to clear
                                            // tryingToScreenEdgePan.
                                            bool willDecelerate = true;

                                            // The edge bands are 2.5% of the screen. At a height
                                            // of 1080 the top band is 1053 ≤ y < 1080 and the
                                            // bottom band is 0 ≤ y ≤ 27. The strict upper bound
                                            // and the ≥ 0 test exclude positions outside the
                                            // window.
                                            if (Input.mousePosition.y >= Screen.height * .975f && Input.mousePosition.y < Screen.height)
                                            {
                                                if (tryingToScreenEdgePan == false)
                                                {
                                                    tryingToScreenEdgePan = true;
                                                }
                                                if (canScreenEdgePan == true)
                                                {
                                                    // Input grows by screenEdgePanAccel every frame, but
                                                    // only once the dwell delay has passed and
                                                    // canScreenEdgePan is set. Before that, reaching the
                                                    // edge only marks the attempt.
                                                    vertCameraInput += screenEdgePanAccel;
                                                }
                                            }
                                            else if (Input.mousePosition.y <= Screen.height * .025f && Input.mousePosition.y >= 0)
                                            {
                                                if (tryingToScreenEdgePan == false)
                                                {
                                                    tryingToScreenEdgePan = true;
                                                }
                                                if (canScreenEdgePan == true)
                                                {
                                                    vertCameraInput -= screenEdgePanAccel;
                                                }
                                            }
                                            else
                                            {
                                                // Outside both vertical bands, the vertical input
                                                // decays by 0.2 per frame toward zero and never
                                                // crosses it. For example, 0.5 becomes 0.3, then
                                                // 0.1, then 0.
                                                willDecelerate = false;
                                                if (vertCameraInput > 0f)
                                                {
                                                    vertCameraInput -= .2f;
                                                    if (vertCameraInput < 0f)
                                                    {
                                                        vertCameraInput = 0f;
                                                    }
                                                }
                                                else if (vertCameraInput < 0f)
                                                {
                                                    vertCameraInput += .2f;
                                                    if (vertCameraInput > 0f)
                                                    {
                                                        vertCameraInput = 0f;
                                                    }
                                                }

                                            }



                                            //clamp vertical
                                            if (vertCameraInput > screenEdgePanMax)
                                            {
                                                vertCameraInput = screenEdgePanMax;
                                            }
                                            else if (vertCameraInput < -1 * screenEdgePanMax)
                                            {
                                                vertCameraInput = -1 * screenEdgePanMax;
                                            }

                                            //horizontal
                                            if (Input.mousePosition.x >= Screen.width * .975f && Input.mousePosition.x < Screen.width)
                                            {
                                                // The horizontal bands mirror the vertical ones. At
                                                // a width of 1920 the right band is 1872 ≤ x < 1920
                                                // and the left band is 0 ≤ x ≤ 48.
                                                if (tryingToScreenEdgePan == false)
                                                {
                                                    tryingToScreenEdgePan = true;
                                                }
                                                if (canScreenEdgePan == true)
                                                {
                                                    horizCameraInput += screenEdgePanAccel;
                                                }
                                            }
                                            else if (Input.mousePosition.x <= Screen.width * .025f && Input.mousePosition.x >= 0)
                                            {
                                                if (tryingToScreenEdgePan == false)
                                                {
                                                    tryingToScreenEdgePan = true;
                                                }
                                                if (canScreenEdgePan == true)
                                                {
                                                    horizCameraInput -= screenEdgePanAccel;
                                                }
                                            }
                                            else
                                            {
                                                // The attempt is cleared only when the mouse is in
                                                // neither band. A vertical-edge pan would otherwise
                                                // be cancelled here just because the mouse is not
                                                // also at a side edge.
                                                if (willDecelerate == false) //this prevents the flickering
                                                {
                                                    tryingToScreenEdgePan = false;
                                                }

                                                // Horizontal decay works the same way as vertical
                                                // decay: 0.2 per frame toward zero, stopped at zero.
                                                if (horizCameraInput > 0f)
                                                {
                                                    horizCameraInput -= .2f;
                                                    if (horizCameraInput < 0f)
                                                    {
                                                        horizCameraInput = 0f;
                                                    }
                                                }
                                                else if (horizCameraInput < 0f)
                                                {
                                                    horizCameraInput += .2f;
                                                    if (horizCameraInput > 0f)
                                                    {
                                                        horizCameraInput = 0f;
                                                    }
                                                }
                                            }

                                            //clamp horizontal
                                            if (horizCameraInput > screenEdgePanMax)
                                            {
                                                horizCameraInput = screenEdgePanMax;
                                            }
                                            else if (horizCameraInput < -1 * screenEdgePanMax)
                                            {
                                                horizCameraInput = -1 * screenEdgePanMax;
                                            }
                                        }
                                        else
                                        {
                                            // Zeroing here ends any edge pan the moment a menu or
                                            // dialogue opens. tryingToScreenEdgePan is not
                                            // changed.
                                            vertCameraInput = 0f;
                                            horizCameraInput = 0f;
                                        }
                                    }
                                }
                                else
                                {
                                    // While the pointer is over UI, both inputs fade by 0.2 per
                                    // frame, so an edge pan coasts to a stop instead of halting at
                                    // once.
                                    if (vertCameraInput > 0f)
                                    {
                                        vertCameraInput -= .2f;
                                        if (vertCameraInput < 0f)
                                        {
                                            vertCameraInput = 0f;
                                        }
                                    }
                                    else if (vertCameraInput < 0f)
                                    {
                                        vertCameraInput += .2f;
                                        if (vertCameraInput > 0f)
                                        {
                                            vertCameraInput = 0f;
                                        }
                                    }
                                    if (horizCameraInput > 0f)
                                    {
                                        horizCameraInput -= .2f;
                                        if (horizCameraInput < 0f)
                                        {
                                            horizCameraInput = 0f;
                                        }
                                    }
                                    else if (horizCameraInput < 0f)
                                    {
                                        horizCameraInput += .2f;
                                        if (horizCameraInput > 0f)
                                        {
                                            horizCameraInput = 0f;
                                        }
                                    }
                                }

                                // Dwell delay: screenEdgeTimer builds up while the mouse stays at
                                // an edge. Only after it exceeds screenEdgePanDelay does
                                // canScreenEdgePan allow input to grow. With a delay of 0.3 s, the
                                // mouse must rest at the edge 0.3 s before the camera moves.
                                if (tryingToScreenEdgePan)
                                {
                                    screenEdgeTimer += Time.deltaTime;
                                    if (screenEdgeTimer > screenEdgePanDelay)
                                    {
                                        // Even after the delay, edge panning stays off during
                                        // dialogue or combat.
                                        if (!dialogueActive && !battlefieldScript.inCombat)
                                        {
                                            canScreenEdgePan = true;
                                        }
                                    }
                                    else
                                    {
                                        // Before the delay has passed, panning is held off and
                                        // screenEdgePanDelay is put back to
                                        // defaultScreenEdgePanDelay. Any other delay value set
                                        // elsewhere therefore lasts only until an attempt starts.
                                        canScreenEdgePan = false;
                                        screenEdgePanDelay = defaultScreenEdgePanDelay;
                                    }
                                }
                                else
                                {
                                    // Leaving the edge zeroes the dwell timer, so every new
                                    // attempt waits the full delay again.
                                    screenEdgeTimer = 0;
                                    canScreenEdgePan = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // With a manual camera lock in place, no new input is taken, and any
                        // motion left over fades by 0.2 per frame on each axis.
                        if (vertCameraInput > 0f)
                        {
                            vertCameraInput -= .2f;
                            if (vertCameraInput < 0f)
                            {
                                vertCameraInput = 0f;
                            }
                        }
                        else if (vertCameraInput < 0f)
                        {
                            vertCameraInput += .2f;
                            if (vertCameraInput > 0f)
                            {
                                vertCameraInput = 0f;
                            }
                        }
                        if (horizCameraInput > 0f)
                        {
                            horizCameraInput -= .2f;
                            if (horizCameraInput < 0f)
                            {
                                horizCameraInput = 0f;
                            }
                        }
                        else if (horizCameraInput < 0f)
                        {
                            horizCameraInput += .2f;
                            if (horizCameraInput > 0f)
                            {
                                horizCameraInput = 0f;
                            }
                        }
                    }
                }

                //camera fiddling
                if (!cameraLocked)
                {
                    // The camera's x is recorded before anything moves it this frame. The tilt
                    // branch below uses it as the target x, so a tilt changes only height and
                    // depth.
                    float startX = mainCamera.transform.position.x;

                    if (!manualCameraLock())
                    {

                        if (usingGamepad())
                        {
                            // cameraSlowRate sets how fast key or stick panning fades once
                            // released: keyPanSpeed × 0.25 per frame on a gamepad and keyPanSpeed
                            // × 0.1 on keyboard. With keyPanSpeed at 1, a keyboard pan loses 0.1
                            // per frame.
                            cameraSlowRate = .25f;
                        }
                        else
                        {
                            cameraSlowRate = .1f;
                            //manualPanning = true if:
                            //we're not using a gamepad
                            //we're not trying to type in the console
                            //we pressed WASD or arrow keys
                            //otherwise, manualPanning = false
                            if (!typingInConsole)//For typing into console log. Clips out keystrokes to not move camera.
                            {
                                // The chain stops at the first held direction key. It sets
                                // manualPanning only on the keyboard path, so on a gamepad
                                // manualPanning keeps whatever value it was given elsewhere.
                                if (Input.GetButton("W")) { manualPanning = true; }
                                else if (Input.GetButton("A")) { manualPanning = true; }
                                else if (Input.GetButton("S")) { manualPanning = true; }
                                else if (Input.GetButton("D")) { manualPanning = true; }
                                else if (Input.GetButton("Up")) { manualPanning = true; }
                                else if (Input.GetButton("Left")) { manualPanning = true; }
                                else if (Input.GetButton("Down")) { manualPanning = true; }
                                else if (Input.GetButton("Right")) { manualPanning = true; }
                                else { manualPanning = false; }
                            }
                            else
                                manualPanning = false;
                        }

                        // While Shift is held, panning input and deceleration are both skipped.
                        // The current input values stay as they are and are still applied to the
                        // camera below.
                        if (!shiftPressed)
                        {
                            if (manualPanning)
                            {
                                // Any manual pan sets both lastPanX and lastPanY to -1.
                                lastPanX = lastPanY = -1; //see Design.cs
                                if (!usingGamepad())
                                {
                                    //makes it so you can't over-press the buttons to go faster (they remain less or equal to 1 as a result)
                                    if (Mathf.Abs(horizCameraInput) < keyPanSpeed)
                                        horizCameraInput += Input.GetAxis("Horizontal") * keyPanSpeed;
                                    // Because the add happens only while the magnitude is below
                                    // keyPanSpeed, one frame can overshoot. For example, 0.6 plus
                                    // a full axis of 1 × keyPanSpeed of 1 gives 1.6.
                                    // cameraLimits.ConstrainToRange then bounds both values.
                                    if (Mathf.Abs(vertCameraInput) < keyPanSpeed)
                                        vertCameraInput += Input.GetAxis("Vertical") * keyPanSpeed;
                                    horizCameraInput = cameraLimits.ConstrainToRange(horizCameraInput);
                                    vertCameraInput = cameraLimits.ConstrainToRange(vertCameraInput);
                                }
                                else //left joystick
                                {
                                    tryingToScreenEdgePan = false; //to not glitch out when testing on console

                                    //grid-based panning:
                                    if (battlefieldScript != null)
                                    {
                                        // On a gamepad the stick moves the battlefield selector
                                        // one grid step at a time, at most once every
                                        // updateAxisTiming seconds, instead of sliding the camera.
                                        updateAxisTimer += Time.deltaTime;
                                        if (!movedSelector) updateAxisTimer = updateAxisTiming + 1; //so the selector moves the first time you press it

                                        // Each tick takes the stored stick values once and zeroes
                                        // them, so an old deflection is not used again on a later
                                        // tick.
                                        if (updateAxisTimer > updateAxisTiming)
                                        {
                                            // movedSelector is cleared when a tick is processed.
                                            // If this tick moves nothing, the next frame forces an
                                            // immediate tick through the line above, so a fresh
                                            // push responds without waiting.
                                            if (movedSelector) movedSelector = false;
                                            float hMove = 0, vMove = 0;
                                            if (leftJoystickHoriz != 0)
                                                hMove = leftJoystickHoriz;
                                            if (leftJoystickVert != 0)
                                                vMove = leftJoystickVert;
                                            leftJoystickHoriz = 0;
                                            leftJoystickVert = 0;
                                            if (hMove != 0 || vMove != 0)
                                            {
                                                float hMag = Mathf.Abs(hMove);
                                                float vMag = Mathf.Abs(vMove);

                                                // The magnitudes are taken before rounding, so the
                                                // choice of direction uses the raw deflection while
                                                // the step itself uses the rounded value.
                                                hMove = Util.ceilToInt(hMove);
                                                vMove = Util.ceilToInt(vMove);

                                                Logger.Log("gamepad selector movement! hMag " + hMag + ", vMag " + vMag);
                                                // One axis wins only if it is more than 1.4 times
                                                // the other. With h 0.9 and v 0.5, 0.9 > 0.7 gives a
                                                // horizontal step. With h 0.6 and v 0.5, neither
                                                // wins and the step is diagonal. moveSelector takes
                                                // the vertical amount first.
                                                if (hMag > vMag * 1.4f) //reduces rarity of diagonal movement
                                                    battlefieldScript.moveSelector(0, hMove);
                                                else if (vMag > hMag * 1.4f)
                                                    battlefieldScript.moveSelector(vMove, 0);
                                                else
                                                    battlefieldScript.moveSelector(vMove, hMove);
                                                movedSelector = true;
                                            }
                                            // The timer restarts on every processed tick, whether
                                            // or not the selector moved, so a held stick repeats
                                            // every updateAxisTiming seconds.
                                            updateAxisTimer = 0;
                                        }
                                    }
                                    // The camera inputs are constrained here too, even though this
                                    // branch does not add stick input to them.
                                    horizCameraInput = cameraLimits.ConstrainToRange(horizCameraInput);
                                    vertCameraInput = cameraLimits.ConstrainToRange(vertCameraInput);

                                }
                            }
                            else if (!tryingToScreenEdgePan) //so when releasing screen edge panning it doesn't also plow through the WASD
                            {
                                // This deceleration runs only when neither keys nor an edge
                                // attempt are driving the input. Each axis steps toward zero by
                                // keyPanSpeed × cameraSlowRate per frame and stops at zero.
                                if (vertCameraInput != 0f || horizCameraInput != 0f)
                                {
                                    if (vertCameraInput > 0f)
                                    {
                                        vertCameraInput -= keyPanSpeed * cameraSlowRate;
                                        if (vertCameraInput < 0f)
                                        {
                                            vertCameraInput = 0f;
                                        }
                                    }
                                    else if (vertCameraInput < 0f)
                                    {
                                        vertCameraInput += keyPanSpeed * cameraSlowRate;
                                        if (vertCameraInput > 0f)
                                        {
                                            vertCameraInput = 0f;
                                        }
                                    }

                                    if (horizCameraInput > 0f)
                                    {
                                        horizCameraInput -= keyPanSpeed * cameraSlowRate;
                                        if (horizCameraInput < 0f)
                                        {
                                            horizCameraInput = 0f;
                                        }
                                    }
                                    else if (horizCameraInput < 0f)
                                    {
                                        horizCameraInput += keyPanSpeed * cameraSlowRate;
                                        if (horizCameraInput > 0f)
                                        {
                                            horizCameraInput = 0f;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Input panning and drag or scripted panning apply only while the camera is
                    // not tilting or rotating. Those animations own the transform while they run.
                    if (!tiltingCam && !rotatingCam)
                    {
                        if (horizCameraInput != 0 || vertCameraInput != 0)
                        {
                            // Any non-zero input counts as activity, including input that is only
                            // decaying, so coasting after a pan also holds off the timeout.
                            resetTimeOutTimer();
                            // A scripted pan takes priority over input. Otherwise static health
                            // bars and tooltips are cleared first, because they would no longer
                            // line up with the moved view.
                            if (!panningCam)
                            {
                                battlefieldScript.removeStaticHealthBars();
                                clearTooltips();
                                // Horizontal input moves along the camera's own right vector,
                                // scaled by cameraPanSpeed.
                                mainCamera.transform.localPosition += horizCameraInput * mainCamera.transform.right * cameraPanSpeed;

                                //in topdown view forward/back moves along the camera's up axis,
                                //otherwise along the forward pointer
                                if (cameraPos == "topdown")
                                {
                                    mainCamera.transform.localPosition += vertCameraInput * mainCamera.transform.up * cameraPanSpeed;
                                }else {
                                    mainCamera.transform.localPosition += vertCameraInput * camForwardPointer.transform.forward * cameraPanSpeed;
                                }

                                //prevent the camera from getting too far from the field.
                                imposePanBounds();
                            }
                        }

                        // Drag panning updates every frame until the left mouse button is
                        // released. It is suspended while a dialogue is active, and in that case
                        // the scripted-pan branch below can run instead.
                        if (dragPanning && !dialogueActive)
                        {
                            dragPan();
                            resetTimeOutTimer();
                            if (Input.GetMouseButtonUp(0))
                            {
                                stopDragPanning();
                            }
                        }
                        else if (panningCam)
                        {
                            resetTimeOutTimer();
                            // The scripted pan speeds up with distance: speed = cameraMoveSpeed ×
                            // (1 + 5 × distance). With a base of 2 and 3 units left, that is 2 + 2
                            // × 15 = 32 units per second, and it slows as the target gets closer.
                            Vector3 panTo = new Vector3(panToX, panToY, panToZ);
                            float distMod = Vector3.Distance(mainCamera.transform.position, panTo);
                            float speedAfterSpeedup = cameraMoveSpeed + cameraMoveSpeed * ((5.0f) * distMod);
                            mainCamera.transform.position = Vector3.MoveTowards(mainCamera.transform.position, panTo, (Time.deltaTime * speedAfterSpeedup));

                            // MoveTowards never overshoots, so the position reaches panTo exactly.
                            // The pan then ends, the move speed goes back to its default and the
                            // battlefield is told panning is over.
                            if (mainCamera.transform.position == panTo)
                            {
                                panningCam = false;
                                cameraMoveSpeed = defaultCameraMoveSpeed;
                                if (battlefieldScript != null)
                                    battlefieldScript.panningCamera = false;
                            }
                        }
                    }
                    else if (!rotatingCam && !panningCam)
                    {
                        // Tilting turns the camera to tiltCamAroundX on x, with y and z at zero.
                        // At the same time it moves to (startX, moveCamTowardY, moveCamTowardZ) at
                        // 1.3 times cameraMoveSpeed. If tiltingCam and rotatingCam are both set,
                        // neither this branch nor the rotation branch runs.
                        Quaternion deg;
                        deg = Quaternion.Euler(tiltCamAroundX, 0, 0);
                        mainCamera.transform.rotation = Quaternion.RotateTowards(mainCamera.transform.rotation, deg, Time.deltaTime * tiltSpeed);
                        Vector3 tiltTo = new Vector3(startX, moveCamTowardY, moveCamTowardZ);

                        mainCamera.transform.position = Vector3.MoveTowards(mainCamera.transform.position, tiltTo, Time.deltaTime * cameraMoveSpeed * 1.3f);

                        // The tilt ends only when both the position and the rotation have reached
                        // their targets. Whichever finishes first waits for the other.
                        if ((mainCamera.transform.position == tiltTo) && (mainCamera.transform.rotation == deg))
                        {
                            tiltingCam = false;
                        }
                    }
                    else if (!tiltingCam && !panningCam && rotatingCam)
                    {
                        // Rotation changes only the yaw, to tiltCamAroundY, and keeps the stored x
                        // and z angles. It also slides the camera sideways by rotationPanCoeff ×
                        // rotationPanMag per second along its right vector.
                        Quaternion deg;
                        deg = Quaternion.Euler(mainCameraEulers.x, tiltCamAroundY, mainCameraEulers.z);
                        mainCamera.transform.rotation = Quaternion.RotateTowards(mainCamera.transform.rotation, deg, Time.deltaTime * tiltSpeed);
                        mainCamera.transform.localPosition += rotationPanCoeff * mainCamera.transform.right * rotationPanMag * Time.deltaTime;


                        if (mainCamera.transform.rotation == deg)
                        {
                            // When the turn ends, the new yaw is written into mainCameraEulers, so
                            // the next rotation starts from it.
                            mainCameraEulers = new Vector3(mainCameraEulers.x, tiltCamAroundY, mainCameraEulers.z);
                            rotatingCam = false;
                        }
                        else
                        {
                            // While the camera is still turning, resortUnits runs every frame.
                            // refaceUnits runs once the remaining angle falls below 50 degrees, as
                            // long as refacedUnits is false.
                            float angle = Mathf.Abs(Quaternion.Angle(mainCamera.transform.rotation, deg));
                            resortUnits();
                            if (angle < 50 && !refacedUnits)
                            {
                                refaceUnits();
                            }
                        }
                    }

                    // Zoom animation moves the field of view toward targetFOV at zoomSpeed per
                    // second. Once within 0.05 it snaps to the target, so it finishes exactly.
                    if (zoomingCam)
                    {
                        float newFOV = Mathf.MoveTowards(getCurrFOV(), targetFOV, zoomSpeed * Time.deltaTime);
                        setCurrFOV(newFOV);
                        if (Mathf.Abs(newFOV - targetFOV) < .05f)
                        {
                            setCurrFOV(targetFOV);
                            // zoomPanModifier is set from the final FOV as targetFOV ×
                            // fovPanSpeedMultiplier, and only when a zoom finishes.
                            zoomPanModifier = (targetFOV * fovPanSpeedMultiplier);
                            zoomingCam = false;
                            // At the end of a combat zoom-out, the battlefield is told
                            // doneAnimatingCamera before endCombatSequence, and then the flag is
                            // cleared so this runs once.
                            if (combatZoomOut)
                            {
                                battlefieldScript.doneAnimatingCamera();
                                battlefieldScript.endCombatSequence();
                                combatZoomOut = false;
                            }
                        }
                        resetTimeOutTimer();
                    }

                    // only do this if neither shift nor alt is pressed
                    if (!shiftPressed)
                    {
                        // Any scroll movement in either direction counts, as long as Alt is not
                        // held.
                        if (!altPressed && (Input.GetAxis("Mouse ScrollWheel") > 0f || Input.GetAxis("Mouse ScrollWheel") < 0f))
                        {
                            Logger.Log("   scrollWheel movement detected!");
                            // The wheel is routed by screen. In the character screen it goes to
                            // scrollWheelInCharScreen, in the reserve inventory to
                            // scrollWheelInReserveSupplies, and everywhere else to camera zoom.
                            // Only the zoom path resets the idle timer.
                            if (!inCharacterScreen)
                            {
                                if (!inReserveInvScreen)
                                {
                                    changeCameraZoom(Input.GetAxis("Mouse ScrollWheel"));
                                    resetTimeOutTimer();
                                }
                                else //show all unit info by scrolling in level up screen or reserve screen
                                {
                                    scrollWheelInReserveSupplies(Input.GetAxis("Mouse ScrollWheel"));
                                }
                            }
                            else //scroll through unit's growths through seeing the level up info panel
                            {
                                scrollWheelInCharScreen(Input.GetAxis("Mouse ScrollWheel"));
                            }
                        }
                    }
                }
            }
        }
    }
}
