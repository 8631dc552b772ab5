/*
 * Routes gamepad input to whichever registered GamepadMenu is active and keeps track of which menu
 * has focus. Update reads the d-pad, left stick, right stick and triggers on a repeat timer, and
 * fires face-button actions on release. It passes everything to sendInput as named input types.
 * sendInput hands each input to the first active menu. When no menu is active, it goes to the
 * options or actions handlers or to ControllerScript. Menu changes go through switchToMenu, which
 * activates one menu by name, deactivates the others and keeps menuSequence, the index stack that
 * goBackOneMenu pops. Start must run before input arrives, because it appends submenus to
 * availableMenus and picks the first active menu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GamepadMenuNavigator : MonoBehaviour
{
    /// <summary>
    /// Master switch checked in Update; when it is false no axis or button is polled, though
    /// sendInput can still be called directly.
    /// </summary>
    public bool acceptInputs = true;
    /// <summary>
    /// Menu that goBackOneMenu switches to when menuSequence runs out; the default "Battle" takes
    /// switchToMenu's special path, which leaves every menu inactive.
    /// </summary>
    public string rootMenu = "Battle";

    /// <summary>
    /// Index into availableMenus of the menu most recently activated by switchToMenu; hideCurrMenu
    /// and the Select jump act on this index, so it has to stay valid whenever availableMenus
    /// changes.
    /// </summary>
    public int currMenu = 0;
    /// <summary>
    /// Back stack of availableMenus indices, oldest first, with the current menu on top; it is
    /// emptied on entering "Battle" and by hideMenus.
    /// </summary>
    private List<int> menuSequence = new List<int>();

    /// <summary>
    /// Lets repeated hideMenus calls skip the deactivation loop; switchToMenu clears it whenever it
    /// runs on a gamepad or forced call.
    /// </summary>
    private bool menusHidden = false;

    /// <summary>
    /// After Start this also holds the submenus of the menus listed here, so the indices in
    /// currMenu and menuSequence refer to this expanded list.
    /// </summary>
    public List<GamepadMenu> availableMenus = new List<GamepadMenu>();

    public ControllerScript controllerScript;
    public CutSceneScript cutSceneScript;

    private GamepadControls gamepadControls = new GamepadControls();

    /// <summary>
    /// Seconds to wait between repeated axis inputs while a direction is held. Start and every menu
    /// switch copy updateAxisTiming into it, and entering Battle sets it to 0.08.
    /// </summary>
    private float currMovementLimiter = 0.12f;
    /// <summary>
    /// Name of the menu that switchToMenu last made active: "Battle" after returning to battle,
    /// empty after Start or hideMenus. A switch request for this same name is ignored.
    /// </summary>
    public string activeMenu = "";

    /// <summary>
    /// Press latches, one per button: set on button down, checked and cleared on release, so an
    /// action fires only for a press that began while Update was polling.
    /// </summary>
    private bool btn0Pressed = false;
    private bool btn1Pressed = false;
    private bool btn2Pressed = false;
    private bool btn3Pressed = false;
    private bool btn4Pressed = false;
    private bool btn5Pressed = false;
    private bool btn6Pressed = false;
    private bool btn7Pressed = false;
    private bool btn8Pressed = false;
    private bool btn9Pressed = false;

    /// <summary>
    /// Set on switching to "Battle" and cleared on switching anywhere else; Update calls
    /// stopJoystickPanning only while it is set.
    /// </summary>
    private bool inBattle = false;

    /// <summary>
    /// Record whether the last axis tick sent input; only moved decides whether the next tick waits
    /// for the repeat timer.
    /// </summary>
    private bool moved = false;
    private bool panned = false;

    /// <summary>
    /// Inspector value for the repeat interval, copied into currMovementLimiter.
    /// </summary>
    public float updateAxisTiming;
    private float updateAxisTimer;

    // Start is called before the first frame update
    void Start()
    {
        activeMenu = "";

        currMovementLimiter = updateAxisTiming;

        // Without a gamepad no menu is shown: hideMenus deactivates all of them and clears the
        // navigation state.
        if (Util.usingGamepad)
        {
            menusHidden = false;
            gamepadControls = Util.getGamepadButtonLayout();

            // Compile all submenus, too!
            for (int i = (availableMenus.Count-1); i >= 0; i--)
            {
                // The outer loop counts down from the length taken before anything is appended, so
                // only the menus listed at first are scanned; submenus of submenus are not added.
                List<GamepadMenu> tempSubmenuList = availableMenus[i].getSubmenus();
                for (int j = (tempSubmenuList.Count-1); j >= 0; j--)
                {
                    availableMenus.Add(tempSubmenuList[j]);
                }
            }


            // A menu the scene already activated keeps focus, and activeMenu stays empty in that
            // case. Otherwise the first entry is activated and every other entry is deactivated.
            if (!areAnyMenusActive())
            {
                if (availableMenus.Count > 0)
                {
                    availableMenus[0].setActive(true);
                    activeMenu = availableMenus[0].menuName;
                }

                for (int i = 1; i < availableMenus.Count; i++)
                {
                    availableMenus[i].setActive(false);
                }
            }
        }
        else
        {
            hideMenus();
        }
    }

    /// <summary>
    /// Deactivates every menu, skipping this if the menus are already hidden. It always resets
    /// currMenu, the back stack and activeMenu, so the next switchToMenu starts a fresh sequence.
    /// </summary>
    public void hideMenus()
    {
        if (!menusHidden)
        {
            for (int i = 0; i < availableMenus.Count; i++)
            {
                availableMenus[i].setActive(false);
            }
        }

        currMenu = 0;
        menuSequence = new List<int>();
        activeMenu = "";
        menusHidden = true;
    }
    /// <summary>
    /// Deactivates only the menu at currMenu; activeMenu, currMenu and menuSequence are left as
    /// they were.
    /// </summary>
    public void hideCurrMenu()
    {
        availableMenus[currMenu].setActive(false);
    }


    public void addMenu(GamepadMenu newMenu) {
        // Appends without checking for a duplicate; hasMenu compares entries with ==.
        availableMenus.Add(newMenu);
    }
    public bool hasMenu(GamepadMenu gamepadMenu) {
        bool found = false;

        for (int i = 0; i < availableMenus.Count; i++) {
            if (availableMenus[i] == gamepadMenu) {
                found = true;
                break;
            }
        }

        return found;
    }

    /// <summary>
    /// Scans from the end and removes only the last matching entry. Entries after it move down one
    /// index, so currMenu and menuSequence can then refer to different menus.
    /// </summary>
    public void removeMenu(GamepadMenu newMenu)
    {
        for (int i = (availableMenus.Count-1); i >= 0; i--)
        {
            if (availableMenus[i] == newMenu)
            {
                availableMenus.RemoveAt(i);
                break;
            }
        }
    }

    public bool areAnyMenusActive()
    {
        bool found = false;

        for (int i = 0; i < availableMenus.Count; i++)
        {
            if (availableMenus[i].isActive())
            {
                found = true;
                break;
            }
        }

        return found;
    }

    /// <summary>
    /// Gives focus to menuName and returns true when focus moved. It acts only when a gamepad is in
    /// use or forceSwitch is set, and only when menuName differs from activeMenu. "Back" is passed
    /// to goBackOneMenu. "Battle" deactivates every active menu instead of activating one.
    /// </summary>
    public bool switchToMenu(string menuName, bool forceSwitch = false) {
        bool switchesActiveMenu = false;

        if (Util.usingGamepad || forceSwitch) {
            menusHidden = false;
            if (activeMenu != menuName) {
                if (menuName == "Back") {
                    goBackOneMenu();
                } else {
                    Logger.Log(" ||");
                    Logger.Log(" ==============> GamepadMenuNavigator switchToMenu(); menuName " + menuName);
                    for (int i = 0; i < availableMenus.Count; i++) {
                        // For "Battle" every pass of the loop lands here. Each active menu is
                        // deactivated and deselected, and ControllerScript is told once per such
                        // menu. The method returns true only when controllerScript is set.
                        if (menuName == "Battle") {
                            if (availableMenus[i].isActive()) {
                                availableMenus[i].setActive(false);
                                availableMenus[i].deselectElements();
                                if (controllerScript != null) {
                                    controllerScript.returningGamepadFocusToBattle();
                                    switchesActiveMenu = true;
                                }
                                activeMenu = "Battle";
                            }
                        } else if (availableMenus[i].menuName == menuName) {
                            // Only the first entry with a matching name is activated; later
                            // entries with the same name fall to the else branch and are
                            // deactivated.
                            if (!switchesActiveMenu) {
                                Logger.Log("   " + availableMenus[i].menuName + " is a match! setting to active...");
                                availableMenus[i].setActive(true);
                                activeMenu = menuName;
                                currMenu = i;
                                currMovementLimiter = updateAxisTiming;

                                // Back-stack upkeep: a new index is pushed, while an index already
                                // present trims the stack back to its last occurrence. Example:
                                // [0,3,5] switching to menu 3 becomes [0,3].
                                if (!Util.isIntInList(menuSequence, currMenu))
                                {
                                    menuSequence.Add(currMenu);
                                } else {
                                    for (int j = (menuSequence.Count-1); j >= 0; j--) {
                                        if (menuSequence[j] == currMenu) break;
                                        else menuSequence.RemoveAt(j);
                                    }
                                }

                                switchesActiveMenu = true;

                                Logger.Log("   new menu sequence: " + Util.concatenateIntList(menuSequence,","));
                            } else {
                                availableMenus[i].setActive(false);
                                availableMenus[i].deselectElements();
                            }
                        } else if (!switchesActiveMenu || availableMenus[i] != availableMenus[currMenu]) {
                            availableMenus[i].setActive(false);
                            availableMenus[i].deselectElements();
                        }
                    }

                    // Entering Battle empties the back stack and shortens the stick repeat
                    // interval to 0.08 seconds.
                    if (menuName == "Battle") {
                        currMovementLimiter = 0.08f;
                        menuSequence = new List<int>();
                        inBattle = true;
                    } else {
                        inBattle = false;
                    }
                }
            }
        }

        for (int i = 0; i < menuSequence.Count; i++) {
            if (menuSequence[i] > -1) {
                Logger.Log("   - menuSequence " + i + ": " + availableMenus[menuSequence[i]].menuName);
            }
        }
        // Indexes availableMenus with currMenu on every call, even when nothing was switched.
        Logger.Log("   ...currMenu: " + availableMenus[currMenu].menuName);

        // returns boolean; 'true' value indicates active menu has switched.
        return switchesActiveMenu;
    }

    /// <summary>
    /// Pops the current menu off menuSequence and switches to the new top, or to rootMenu when
    /// nothing is left. Example: [0,3,5] becomes [0,3] and switches to menu 3 by name; switchToMenu
    /// finds 3 already on the stack and trims nothing more.
    /// </summary>
    public void goBackOneMenu() {
        Logger.Log("running goBackOneMenu(); in GamepadMenuNavigator; menuSequence.Count = " + menuSequence.Count);
        if (menuSequence.Count > 0) {
            menuSequence.RemoveAt(menuSequence.Count-1); // Remove the current menu from the sequence
        }
        // Also reached when the stack was already empty on entry.
        if (menuSequence.Count == 0) {
            Logger.Log("   no previous menus detected! returning to root menu.");
            switchToMenu(rootMenu);
        } else {
            for (int i = 0; i < menuSequence.Count; i++) {
                Logger.Log("   - menuSequence " + i + ": " + availableMenus[menuSequence[i]].menuName);
            }
            int tempVal = menuSequence[menuSequence.Count-1]; // Obtain the next menu in the sequence, if one exists
            Logger.Log("      previous menu detected; returning to " + availableMenus[tempVal].menuName);
            switchToMenu(availableMenus[tempVal].menuName);
        }
    }

    /// <summary>
    /// Like the two methods below, this acts on every menu with that name, not just the first.
    /// </summary>
    public void disableMenuElements(string menuName, string elementName) {
        Logger.Log("disabling " + elementName + " menu elements in menu " + menuName);
        for (int i = 0; i < availableMenus.Count; i++) {
            if (availableMenus[i].menuName == menuName) {
                availableMenus[i].disableMenuElements(elementName);
            }
        }
    }
    public void enableMenuElements(string menuName, string elementName) {
        for (int i = 0; i < availableMenus.Count; i++) {
            if (availableMenus[i].menuName == menuName) {
                availableMenus[i].enableMenuElements(elementName);
            }
        }
    }
    public void clearDisabling(string menuName) {
        for (int i = 0; i < availableMenus.Count; i++) {
            if (availableMenus[i].menuName == menuName) {
                availableMenus[i].clearDisabling();
            }
        }
    }

    /// <summary>
    /// Asks the first active menu where its details action leads. A return of "None" means focus
    /// stays put, and with no active menu nothing happens.
    /// </summary>
    private void detailsButton()
    {
        Logger.Log("'right click' button pressed! determining details menu to navigate to.");

        string switchToMenuName = "None";

        for (int i = 0; i < availableMenus.Count; i++)
        {
            if (availableMenus[i].isActive())
            {
                switchToMenuName = availableMenus[i].detailsButton();
                break;
            }
        }

        if (switchToMenuName != "None")
        {
            switchToMenu(switchToMenuName);
        }
    }

    /// <summary>
    /// ControllerScript takes precedence: in battle the battle menu is built and focused; otherwise
    /// a cut scene opens its settings screen. With neither set, nothing happens.
    /// </summary>
    private void optionsButton()
    {
        if (controllerScript != null)
        {
            controllerScript.createBattleMenu();
            switchToMenu("Battle Menu");
        }
        else if (cutSceneScript != null)
        {
            cutSceneScript.createOptionsScreen();
            switchToMenu("Settings Menu");
        }
    }

    /// <summary>
    /// Like detailsButton, but uses the active menu's cancel target. When there is no target and
    /// ControllerScript is present, focus falls back to Battle.
    /// </summary>
    private void cancelButton()
    {
        string switchToMenuName = "None";

        for (int i = 0; i < availableMenus.Count; i++)
        {
            if (availableMenus[i].isActive())
            {
                switchToMenuName = availableMenus[i].cancelButton();
                break;
            }
        }

        Logger.Log("cancel button pressed! determined cancel menu to navigate to: " + switchToMenuName);

        if (switchToMenuName != "None")
        {
            switchToMenu(switchToMenuName);
        }
        else if (controllerScript != null)
        {
            Logger.Log("   no cancel menu found and controllerScript isn't null; switching to Battle!");
            switchToMenu("Battle");
        }
    }

    private string getButtonFunction(int buttonNum)
    {
        // Reloads the layout on every press, which also replaces the one Update reads its axis
        // names from.
        gamepadControls = Util.getGamepadButtonLayout();
        string inputType = "";
        if (gamepadControls.buttonFunctions.TryGetValue(buttonNum, out inputType)) {
            Logger.Log(":★: pressed buttonNum " + buttonNum + ", producing inputType " + inputType + " from " + gamepadControls.buttonFunctions.Count + " buttonFunctions");
        } else {
            Logger.Log("ERROR: could not find function for buttonNum " + buttonNum + " among " + gamepadControls.buttonFunctions.Count + " buttonFunctions!");
        }


        // An unmapped button returns an empty string, which matches no branch in sendInput.
        return inputType;
    }

    /// <summary>
    /// Only the first active menu receives the input, and the loop always ends after it. Input
    /// types with no branch here, such as the right-stick "Alt" inputs, the triggers or an empty
    /// type, are dropped while a menu is active. They reach ControllerScript only when no menu is
    /// active.
    /// </summary>
    public void sendInput(string inputType, float inputValue)
    {
        Logger.Log(" - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - ");
        Logger.Log("GamepadMenuNavigator sendInput(); inputType " + inputType + ", inputValue " + inputValue);

        bool foundActiveMenu = false;
        
        for (int i = 0; i < availableMenus.Count; i++)
        {
            if (availableMenus[i].isActive())
            {
                Logger.Log("    " + availableMenus[i].menuName + " is active");

                foundActiveMenu = true;

                // SCRIPTING OVERRIDE RULES - if a menu is open but the script is telling the player to get out...
                if (inputType == "Cancel") {
                    if (availableMenus[i].menuName == "Dialogue Menu") {
                        // ...switch "select" button to acknowledge dialogue's "Ok"; and switch "cancel" button to skip dialogue.
                        inputType = "Select";
                    } else if (availableMenus[i].menuName == "Turn Box") {
                        // ...switch "select" button to get you out of vicon/icon window.
                        inputType = "Select";
                    }
                }

                // DETAILS BUTTON WHILE ACTIONS BUTTON is OPEN -> CLOSE ACTIONS.
                if (inputType == "Actions")
                {
                    if (availableMenus[i].menuName == "Actions Bar")
                    {
                        inputType = "Cancel";
                    }
                }

                if (inputType == "Select")
                {
                    Logger.Log("  >> w/in sendInput(): select activated!");

                    // To accommodate complex menu navigation, I decided to pass information outward
                    // from the GamepadMenu to GamepadMenuNavigator aboutv how to put the player's
                    // focus to a different place on the screen other than just jumping to a submenu.

                    string switchToElementMenu = availableMenus[i].getSwitchToElementName();
                    string switchToMenuName = availableMenus[i].confirmSelection();
                    bool switchedElsewhere = false;

                    Logger.Log("  >> w/in sendInput(): switchToMenuName = " + switchToMenuName + ", switchToElementName = " + switchToElementMenu);

                    if (switchToMenuName != "None")
                    {
                        switchedElsewhere = true;
                        switchToMenu(switchToMenuName);
                    }

                    // The menu switch above runs first, so the jump goes to
                    // availableMenus[currMenu], which is the newly focused menu when both targets
                    // are given.
                    if (switchToElementMenu != "None")
                    {
                        switchedElsewhere = true;
                        availableMenus[currMenu].jump(switchToElementMenu);
                    }

                    if (switchedElsewhere) {
                        break;
                    }
                    else
                    {
                        // With no redirect, the menu at currMenu checks its highlighted item
                        // again; the loop then ends at the final break.
                        availableMenus[currMenu].checkThatCurrItemRemainsActive();
                    }
                }
                else if (inputType == "Cancel")
                {
                    cancelButton();
                    break;
                }
                else if (inputType == "Details" || inputType == "Actions")
                {
                    detailsButton();
                    break;
                }
                else if (inputType == "Options")
                {
                    optionsButton();
                    break;
                }
                else if (inputType == "Move Horizontal")
                {
                    // Left-stick values are scaled by the layout's yAxisCoeff on both axes; d-pad
                    // values below pass through unscaled.
                    availableMenus[i].move("Horizontal", inputValue*gamepadControls.yAxisCoeff);
                    break;
                }
                else if (inputType == "Move Vertical")
                {
                    availableMenus[i].move("Vertical", inputValue*gamepadControls.yAxisCoeff);
                    break;
                }
                else if (inputType == "D-Pad Horizontal")
                {
                    availableMenus[i].move("Horizontal", inputValue);
                    break;
                }
                else if (inputType == "D-Pad Vertical")
                {
                    availableMenus[i].move("Vertical", inputValue);
                    break;
                }
                else if (inputType == "Prev")
                {
                    availableMenus[i].leftShoulderButtonPress();
                    break;
                }
                else if (inputType == "Next")
                {
                    availableMenus[i].rightShoulderButtonPress();
                    break;
                }

                // Any other input type reaching the active menu is discarded here.
                break;
            }
        }

        Logger.Log("foundActiveMenu = " + foundActiveMenu);

        // Note: activating the actions button in Battle w/ an active action _does_ activate this block
        // b/c that action performs while the player is in Battle, through ControllerScript. This block
        // is only for if there's NO active menu, in which case you're in the overworld. A menu and/or the
        // actions overlay might open from this input, though, which will supersede non-overworld menus, if they exist!
        if (!foundActiveMenu)
        {
            // With no active menu, Actions opens the Actions Bar in battle and Options goes
            // through optionsButton. Every other input returns focus to Battle and is forwarded to
            // ControllerScript, but only when ControllerScript is present.
            if (inputType == "Actions") {
                if (controllerScript != null) {
                    switchToMenu("Actions Bar");
                } else {
                    detailsButton();
                }
            } else if (inputType == "Options") {
                optionsButton();
            } else {

                if (controllerScript != null)
                {
                    switchToMenu("Battle");

                    // Now activate controllerScript's keycommands!
                    Logger.Log("No menus are active--relaying input to ControllerScript!");
                    controllerScript.gamepadInput(inputType, inputValue);
                }
            }
        }


    }

    // For jump commands scripted into events!
    // #jump: <element name>
    public void jumpToMenuElement(string elementName)
    {
        // Only the first active menu is asked to jump; with none active the call does nothing.
        for (int i = 0; i < availableMenus.Count; i++)
        {
            if (availableMenus[i].isActive())
            {
                availableMenus[i].jump(elementName);
                break;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Axis polling waits currMovementLimiter seconds between ticks only while the last tick
        // sent movement. Example: with updateAxisTiming 0.12, holding the stick sends a move on
        // the first frame, then again each time more than 0.12 seconds have built up.
        if (acceptInputs && Util.usingGamepad)
        {
            updateAxisTimer += Time.deltaTime;

            // Pushes the timer past the limit so a fresh press, or right-stick panning on its own,
            // is not delayed.
            if (!moved) { updateAxisTimer = currMovementLimiter+1f; }

            if (updateAxisTimer > currMovementLimiter)
            {
                bool clearedMovement = false;

                // clearedMovement records that the previous tick sent input; paired with no input
                // this tick, it marks the moment the sticks were released.
                if (moved) {
                    clearedMovement = true;
                    moved = false;
                }

                if (panned) {
                    clearedMovement = true;
                    panned = false;
                }
                

                if (Input.GetAxis(gamepadControls.dPadHoriz) != 0)
                {
                    sendInput("D-Pad Horizontal",Input.GetAxis(gamepadControls.dPadHoriz) * gamepadControls.invertDPadHoriz);
                    moved = true;
                }

                if (Input.GetAxis(gamepadControls.dPadVert) != 0)
                {
                    sendInput("D-Pad Vertical", Input.GetAxis(gamepadControls.dPadVert) * gamepadControls.invertDPadVert);
                    moved = true;
                }

                float horizAxis = 0;
                float vertAxis = 0;

                if (Input.GetAxis("Horizontal") != 0)
                {
                    horizAxis = Input.GetAxis("Horizontal");
                }

                if (Input.GetAxis("Vertical") != 0)
                {
                    vertAxis = Input.GetAxis("Vertical");
                }

                // The left stick sends only its dominant axis unless the two are within a factor
                // of 1.4. Example: (0.9, 0.5) sends Move Horizontal only, because 0.9 > 0.7; (0.6,
                // 0.5) sends both axes.
                if ((horizAxis != 0) || (vertAxis != 0))
                {
                    float a = Mathf.Abs(horizAxis);
                    float b = Mathf.Abs(vertAxis);


                    if (a > (b * 1.4f)) {
                        sendInput("Move Horizontal", horizAxis);
                    } else if (b > (a * 1.4f)) {
                        sendInput("Move Vertical", vertAxis);
                    } else {
                        sendInput("Move Horizontal", horizAxis);
                        sendInput("Move Vertical", vertAxis);
                    }


                    moved = true;
                }


                // Right stick and triggers use a 0.1 dead zone; the right stick sets panned, which
                // does not engage the repeat timer.
                if (Mathf.Abs(Input.GetAxis(gamepadControls.rtJoystickHorizontal)) > 0.1f)
                {
                    sendInput("Alt Horizontal", Input.GetAxis(gamepadControls.rtJoystickHorizontal) * gamepadControls.invertRtJoystickHoriz);
                    panned = true;
                }

                if (Mathf.Abs(Input.GetAxis(gamepadControls.rtJoystickVertical)) > 0.1f)
                {
                    sendInput("Alt Vertical", Input.GetAxis(gamepadControls.rtJoystickVertical) * gamepadControls.invertRtJoystickVert);
                    panned = true;
                }

                if (Mathf.Abs(Input.GetAxis(gamepadControls.triggerLeft)) > 0.1f)
                {
                    sendInput("Left Trigger", Input.GetAxis(gamepadControls.triggerLeft));
                    // Triggers set moved rather than panned, so holding one is throttled like
                    // stick movement.
                    moved = true;
                }

                if (Mathf.Abs(Input.GetAxis(gamepadControls.triggerRight)) > 0.1f)
                {
                    sendInput("Right Trigger", Input.GetAxis(gamepadControls.triggerRight));
                    moved = true;
                }


                // In battle, tells ControllerScript to stop panning on the first tick after all
                // axis input stops.
                if (inBattle && controllerScript != null) {
                    if (clearedMovement && !moved && !panned) {
                        controllerScript.stopJoystickPanning();
                    }
                }

                // Restarts the repeat interval from the moment this tick sent its inputs.
                updateAxisTimer = 0;
            }


            // Face buttons act on release: button down latches the button and sets
            // Util.hitGamepadButton, and button up sends the mapped input with value 1 and clears
            // the latch. The same pattern repeats for buttons 0 through 9.
            if (Input.GetButtonDown("GamepadBtn0")) {
                btn0Pressed = true;
                Util.hitGamepadButton = true;
            }
            if (Input.GetButtonUp("GamepadBtn0") && btn0Pressed) {
                sendInput(getButtonFunction(0), 1);
                btn0Pressed = false;
            }

            if (Input.GetButtonDown("GamepadBtn1")) {
                btn1Pressed = true;
                Util.hitGamepadButton = true;
            }
            if (Input.GetButtonUp("GamepadBtn1") && btn1Pressed) {
                sendInput(getButtonFunction(1), 1);
                btn1Pressed = false;
            }

            if (Input.GetButtonDown("GamepadBtn2")) {
                btn2Pressed = true;
                Util.hitGamepadButton = true;
            }
            if (Input.GetButtonUp("GamepadBtn2") && btn2Pressed) {
                sendInput(getButtonFunction(2), 1);
                btn2Pressed = false;
            }

            if (Input.GetButtonDown("GamepadBtn3")) {
                btn3Pressed = true;
                Util.hitGamepadButton = true;
            }
            if (Input.GetButtonUp("GamepadBtn3") && btn3Pressed) {
                sendInput(getButtonFunction(3), 1);
                btn3Pressed = false;
            }

            if (Input.GetButtonDown("GamepadBtn4")) {
                btn4Pressed = true;
                Util.hitGamepadButton = true;
            }
            if (Input.GetButtonUp("GamepadBtn4") && btn4Pressed) {
                sendInput(getButtonFunction(4), 1);
                btn4Pressed = false;
            }

            if (Input.GetButtonDown("GamepadBtn5")) {
                btn5Pressed = true;
                Util.hitGamepadButton = true;
            }
            if (Input.GetButtonUp("GamepadBtn5") && btn5Pressed) {
                sendInput(getButtonFunction(5), 1);
                btn5Pressed = false;
            }

            if (Input.GetButtonDown("GamepadBtn6")) {
                btn6Pressed = true;
                Util.hitGamepadButton = true;
            }
            if (Input.GetButtonUp("GamepadBtn6") && btn6Pressed) {
                sendInput(getButtonFunction(6), 1);
                btn6Pressed = false;
            }

            if (Input.GetButtonDown("GamepadBtn7")) {
                btn7Pressed = true;
                Util.hitGamepadButton = true;
            }
            if (Input.GetButtonUp("GamepadBtn7") && btn7Pressed) {
                sendInput(getButtonFunction(7), 1);
                btn7Pressed = false;
            }

            if (Input.GetButtonDown("GamepadBtn8")) {
                btn8Pressed = true;
                Util.hitGamepadButton = true;
            }
            if (Input.GetButtonUp("GamepadBtn8") && btn8Pressed) {
                sendInput(getButtonFunction(8), 1);
                btn8Pressed = false;
            }

            if (Input.GetButtonDown("GamepadBtn9")) {
                btn9Pressed = true;
                Util.hitGamepadButton = true;
            }
            // A release without a matching latched press, for example one held since before input
            // was accepted, sends nothing.
            if (Input.GetButtonUp("GamepadBtn9") && btn9Pressed) {
                sendInput(getButtonFunction(9), 1);
                btn9Pressed = false;
            }

        }
    }
}
