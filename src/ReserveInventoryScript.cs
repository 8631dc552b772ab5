/*
 * Runs the shared reserve-supplies screen. It shows a paged grid of 48 boxes over a private copy
 * of the common item pool, a paged row of up to 18 unit buttons, and a popup that lists one unit's
 * items in 12 boxes. newReserveInventory must run first: it stores whichever battlefield,
 * controller or cut-scene scripts the caller has, wires the button lists and resets pending state.
 * Item boxes and unit buttons call back into the public methods to give, drop, equip, use or sort.
 * Each of these edits commonInventory or a unit in unitsWithAccess, then redraws through update.
 * clearReserveInventoryScreen closes one layer at a time and finally hands the edited pool back to
 * the controller or cut-scene script.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// Unity component whose public Buttons, CanvasGroups and texts are wired in the scene; the
/// numbered button fields only become usable once copied into the invButtons, unitButtons and
/// invPopupButtons lists.
/// </summary>
public class ReserveInventoryScript : MonoBehaviour
{
    /// <summary>
    /// Which of these three caller scripts are non-null decides where character screens open, which
    /// menu the gamepad Exit leads to and whether the finished pool goes back to the controller or
    /// the cut-scene script.
    /// </summary>
    private BattlefieldScript battlefieldScript;
    private ControllerScript controllerScript;
    private CutSceneScript cutSceneScript;
    public bool usingItemsAllowed;
    /// <summary>
    /// When true, a unit whose turn has ended can still use its popup items.
    /// </summary>
    private bool inDeployment;
    public GameObject menuHolder;
    public TextMeshProUGUI messageText;
    public CanvasGroup invPopupCG;
    public TextMeshProUGUI invPopupName;
    public TextMeshProUGUI invPopupClass;
    public GameObject invPopupPortrait;
    public CanvasGroup autoEquipYesNoCG;
    public TextMeshProUGUI autoEquipYesNoText; 
    public CanvasGroup yesNoScreenCG;
    public TextMeshProUGUI yesNoScreenText;
    /// <summary>
    /// Starts at -1 and is handed back unchanged to the controller or cut-scene script when the
    /// screen closes.
    /// </summary>
    private int rosterNum;  //in case we need to know to return to RosterScreen properly
    /// <summary>
    /// Private clone of the caller's list, so drops, gives and sorts stay local until
    /// clearReserveInventoryScreen passes it back.
    /// </summary>
    private List<Item> commonInventory;
    /// <summary>
    /// Units that can take from and return to the reserve. It holds the list object the caller
    /// passed, though updateUnit replaces single entries with clones.
    /// </summary>
    private List<LoadedCharacter> unitsWithAccess;
    /// <summary>
    /// Maps each reserve itemID to the uniqueIDs of units whose wantsItem accepts that item;
    /// rebuilt by setWhoWantsWhat and read by showWhoWantsIt to highlight unit buttons.
    /// </summary>
    private Dictionary<int,List<int>> whoWantsWhat;
    /// <summary>
    /// Passed on to the popup portrait and to every unit button.
    /// </summary>
    private string armyColor;

    public TextMeshProUGUI titleTextBox;
    /// <summary>
    /// Zero-based; the reserve grid shows commonInventory starting at page * itemsPerPage.
    /// </summary>
    private int page;   //the page we're currently on
    private int totalPages;
    /// <summary>
    /// Must match the 48 entries of invButtons, because configureInvButtons indexes invButtons[i]
    /// for every i below this value.
    /// </summary>
    private int itemsPerPage;
    public Button nextButton;   //the button for scrolling to the next page. hide when you reach the last page
    public Button prevButton;   //the button for scrolling to the prev page. hide when you reach page 0
    public CanvasGroup nextButtonCG;
    public CanvasGroup prevButtonCG;


    /// <summary>
    /// Zero-based; unit button i shows unitsWithAccess[unitPage * unitsPerPage + i].
    /// </summary>
    private int unitPage; //for your lot o' units!
    /// <summary>
    /// Stride between unit pages. It is public, so a value set in the Unity inspector replaces the
    /// 18 the constructor assigns.
    /// </summary>
    public int unitsPerPage;
    public NumberPickerScript unitPagePicker; //the button for scrolling thru yer units


    public Button sortButton; //the button for sorting your items
    /// <summary>
    /// Cycled by sortButtonClicked; currSortMode indexes the mode that the next click applies.
    /// </summary>
    private List<string> sortModes; //our sort modes
    private int currSortMode;

    /// <summary>
    /// The 48 reserve item boxes, copied in order into invButtons; each must carry an
    /// ItemBoxScript.
    /// </summary>
    public Button invButton1;
    public Button invButton2;
    public Button invButton3;
    public Button invButton4;
    public Button invButton5;
    public Button invButton6;
    public Button invButton7;
    public Button invButton8;
    public Button invButton9;
    public Button invButton10;
    public Button invButton11;
    public Button invButton12;
    public Button invButton13;
    public Button invButton14;
    public Button invButton15;
    public Button invButton16;
    public Button invButton17;
    public Button invButton18;
    public Button invButton19;
    public Button invButton20;
    public Button invButton21;
    public Button invButton22;
    public Button invButton23;
    public Button invButton24;
    public Button invButton25;
    public Button invButton26;
    public Button invButton27;
    public Button invButton28;
    public Button invButton29;
    public Button invButton30;
    public Button invButton31;
    public Button invButton32;
    public Button invButton33;
    public Button invButton34;
    public Button invButton35;
    public Button invButton36;
    public Button invButton37;
    public Button invButton38;
    public Button invButton39;
    public Button invButton40;
    public Button invButton41;
    public Button invButton42;
    public Button invButton43;
    public Button invButton44;
    public Button invButton45;
    public Button invButton46;
    public Button invButton47;
    public Button invButton48;


    /// <summary>
    /// The 18 unit slots; each must carry a UnitInvButtonScript, which populateUnitButtonList
    /// fetches.
    /// </summary>
    public GameObject unitButton1;
    public GameObject unitButton2;
    public GameObject unitButton3;
    public GameObject unitButton4;
    public GameObject unitButton5;
    public GameObject unitButton6;
    public GameObject unitButton7;
    public GameObject unitButton8;
    public GameObject unitButton9;
    public GameObject unitButton10;
    public GameObject unitButton11;
    public GameObject unitButton12;
    public GameObject unitButton13;
    public GameObject unitButton14;
    public GameObject unitButton15;
    public GameObject unitButton16;
    public GameObject unitButton17;
    public GameObject unitButton18;

    /// <summary>
    /// The 12 popup boxes for one unit's items; 12 is also the inventory size at which
    /// giveToUnitInv refuses a gift.
    /// </summary>
    public Button invPopupButton1;
    public Button invPopupButton2;
    public Button invPopupButton3;
    public Button invPopupButton4;
    public Button invPopupButton5;
    public Button invPopupButton6;
    public Button invPopupButton7;
    public Button invPopupButton8;
    public Button invPopupButton9;
    public Button invPopupButton10;
    public Button invPopupButton11;
    public Button invPopupButton12;

    private List<Button> invButtons;
    private List<UnitInvButtonScript> unitButtons;
    private List<Button> invPopupButtons;
    private List<string> buttonSkillsList;

    /// <summary>
    /// Refilled by showUnitInv and configureInvPopUpButtons, so popup box i always shows
    /// inventory[i].
    /// </summary>
    private List<Item> inventory; //used by the popup screen for a character's inventory


    /// <summary>
    /// True between choosing a reserve item to give and choosing a recipient; while it is set,
    /// showUnitInv completes the gift.
    /// </summary>
    private bool giveMode;

    /// <summary>
    /// uniqueID of the unit whose popup is open, or -1 when none is; equip, unequip and give all
    /// treat -1 as having no target.
    /// </summary>
    private int currUnit;
    /// <summary>
    /// Index into unitsWithAccess, not a uniqueID, of the last unit that received an item it could
    /// equip; autoEquipNewItems equips on this unit.
    /// </summary>
    private int gaveUnit;
    /// <summary>
    /// Also holds the clone that waits for drop confirmation, so cancelGiveMode and clickedNo both
    /// clear it.
    /// </summary>
    private Item heldItem; //used for giving to characters
    /// <summary>
    /// itemIDs given this session that the recipient could equip. While it is non-empty, closing
    /// the popup or the screen opens the auto-equip prompt first.
    /// </summary>
    private List<int> givenButNotEquipped;
    /// <summary>
    /// Set when a close request was turned into the auto-equip prompt, so that hideAutoEquipWindow
    /// can resume the close.
    /// </summary>
    private bool closeAfterAutoEquip;

    /// <summary>
    /// May be null; switchGamepadMenu then only logs, and give mode skips jumping to the first unit
    /// button.
    /// </summary>
    public GamepadMenuNavigator menuNavigator;
    public GamepadMenu gamepadMenu;
    public GamepadMenu dropMenu;
    public GamepadMenu autoEquipMenu;
    /// <summary>
    /// True from newReserveInventory until hide.
    /// </summary>
    public bool isActive;

    /// <summary>
    /// Sets defaults before any scene wiring runs. currUnit and gaveUnit start at -1 so that equip,
    /// unequip and give see no target until a popup opens.
    /// </summary>
    public ReserveInventoryScript()
    {
        rosterNum = -1;
        commonInventory = new List<Item>();
        unitsWithAccess = new List<LoadedCharacter>();
        whoWantsWhat = new Dictionary<int,List<int>>();
        totalPages = 1;
        // 48 boxes per reserve page, matching the 48 invButton fields.
        itemsPerPage = 48;
        unitsPerPage = 18;
        // Order sets the cycle of the sort button: Weapons, Armor, Consumables, Misc., then back
        // to Weapons.
        sortModes = new List<string>{"Weapons", "Armor", "Consumables", "Misc."};

        invButtons = new List<Button>();
        unitButtons = new List<UnitInvButtonScript>();
        invPopupButtons = new List<Button>();
        buttonSkillsList = new List<string>();

        inventory = new List<Item>();

        currUnit = -1;
        gaveUnit = -1;
    }

    /// <summary>
    /// Opens the screen for one session and must run before any other method. It stores the caller
    /// scripts, clones the pool, wires and fills the buttons, clears pending auto-equip state,
    /// hides every overlay, and then plays the appear animation.
    /// </summary>
    public void newReserveInventory(int forRoster, List<Item> _commonInventory, List<LoadedCharacter> _unitsWithAccess, string _armyColor, BattlefieldScript _battlefieldScript, ControllerScript _controllerScript, CutSceneScript _cutSceneScript, bool isInDeployment, bool _usingItemsAllowed, GamepadMenuNavigator _menuNavigator = null)
    {
        Logger.Log("running newReserveInventory()! forRoster = " + forRoster);
        battlefieldScript = _battlefieldScript;
        controllerScript = _controllerScript;
        cutSceneScript = _cutSceneScript;
        menuNavigator = _menuNavigator;
        // Must come after the three caller scripts and the navigator are stored, because
        // setCancelMenu reads them to choose the Exit target.
        setCancelMenu();
        inDeployment = isInDeployment;
        usingItemsAllowed = _usingItemsAllowed;


        rosterNum = forRoster;

        // Cloned so the caller's list is untouched until the clone is handed back on close.
        commonInventory = Util.cloneListOfItems(_commonInventory);
        unitsWithAccess = _unitsWithAccess;
        armyColor = _armyColor;


        totalPages = Mathf.CeilToInt(commonInventory.Count/itemsPerPage);

        // The button lists are filled before configuring, since the configure methods index into
        // them.
        populateInvButtonList();
        configureInvButtons();

        populateUnitButtonList();
        // A unit page kept from an earlier session is reset if it now starts past the list; for
        // example, page 1 starts at unit 18, so with 15 units 18 >= 15 and the page becomes 0.
        if (unitPage * unitsPerPage >= unitsWithAccess.Count) { unitPage = 0; }
        configureUnitButtons();
        // Reset before hideUnitInv below; otherwise items pending from an earlier session would
        // open the auto-equip prompt at once.
        givenButNotEquipped = new List<int>();
        closeAfterAutoEquip = false;

        populateInvPopupButtonList();

        // With the pending list empty, this also clears currUnit and builds whoWantsWhat for the
        // new pool.
        hideUnitInv();
        hideYesNoScreen();
        hideAutoEquipWindow();

        // The tooltip names the mode the next click will apply, starting from currSortMode.
        sortButton.GetComponent<ButtonGenericScript>().passData("Sort", "Sort mode: " + sortModes[currSortMode]);

        nextButton.GetComponent<ButtonGenericScript>().passData("Next", null);
        prevButton.GetComponent<ButtonGenericScript>().passData("Prev.", null);
        messageText.text = "";
        // Shows Next only if more items exist beyond the current page, and Prev only past page 0.
        configurePageButtons();

        menuHolder.GetComponent<MenuHolderScript>().playAppearAnim();

        isActive = true;
    }

    /// <summary>
    /// Asks the shared gamepad navigator to show a named menu; "Back" is passed by several callers
    /// to return from a sub-menu.
    /// </summary>
    private void switchGamepadMenu(string toMenu) {
        Logger.Log("running switchGamepadMenu() in ReserveInventoryScript! toMenu = " + toMenu);
        if (menuNavigator != null) {
            menuNavigator.switchToMenu(toMenu);
        } else {
            Logger.Log("ERROR: menuNavigator is null for some reason");
        }
    }

    /// <summary>
    /// With a gamepad in use, points the Exit element at the menu that fits the caller's context
    /// and registers the drop and auto-equip menus. A battlefield caller leads to Deployment Menu
    /// or Battle. A cut-scene caller leads to Shop, Dialogue Menu, Cut Scene Menu or Narration
    /// Menu, checked in that order.
    /// </summary>
    private void setCancelMenu()
    {
        if (Util.usingGamepad) {
            if (gamepadMenu != null) {
                GamepadMenuElement exitEl = gamepadMenu.getElement("Exit");
                if (exitEl != null) {
                    if (battlefieldScript != null) {
                        // The battlefield is checked first, so when both a battlefield and a cut
                        // scene are present the battle menus win.
                        if (battlefieldScript.inDeployment) {
                            exitEl.switchToGamepadMenu = "Deployment Menu";
                        } else {
                            exitEl.switchToGamepadMenu = "Battle";
                        }
                    } else if (cutSceneScript != null) {
                        if (cutSceneScript.shopping) {
                            exitEl.switchToGamepadMenu = "Shop";
                        } else if (cutSceneScript.dialogueActive) {
                            exitEl.switchToGamepadMenu = "Dialogue Menu";
                        } else if (cutSceneScript.inMenu) { // "cut scene menu" is for when we're outside of combat, outside of dialogue, etc. 
                            exitEl.switchToGamepadMenu = "Cut Scene Menu";
                        } else {
                            exitEl.switchToGamepadMenu = "Narration Menu";
                        }
                    }
                }
            }

            if (menuNavigator != null) {
                // The hasMenu checks keep a reopened screen from registering the same menu twice.
                if (!menuNavigator.hasMenu(dropMenu)) menuNavigator.addMenu(dropMenu);
                if (!menuNavigator.hasMenu(autoEquipMenu)) menuNavigator.addMenu(autoEquipMenu);
            }
        }
    }

    /// <summary>
    /// Plays the close animation only; state such as the pool and pending gifts is left as it is.
    /// </summary>
    public void hide()
    {
        menuHolder.GetComponent<MenuHolderScript>().playDisappearAnim();
        isActive = false;
    }

    /// <summary>
    /// Receives a unit changed elsewhere, such as on a character screen. It replaces the matching
    /// entry by uniqueID with a clone, redraws, and can reopen that unit's popup.
    /// </summary>
    public void updateUnit(LoadedCharacter unitData, bool shouldShowUnitInv)
    {
        for (int u = 0; u < unitsWithAccess.Count; u++)
        {
            if (unitsWithAccess[u].uniqueID == unitData.uniqueID)
            {
                // If no entry matches, the list stays as it was and only the redraw happens.
                unitsWithAccess[u] = Util.cloneUnit(unitData);
                Logger.Log(unitsWithAccess[u].getName() + " morale is " + unitsWithAccess[u].stats["Morale"].ToString() + " in ReserveInventoryScript");
                break;
            }
        }
        update();

        if (shouldShowUnitInv)
        {
            showUnitInv(unitData);
        }
    }

    //meant for core button things, like new item clicked, or new page, or sort items, etc.;
    public void update()
    {
        // Redraws the reserve grid, the unit buttons and the page arrows from current state; the
        // popup is refreshed separately, by showUnitInv or configureInvPopUpButtons.
        configureInvButtons();
        configureUnitButtons();
        configurePageButtons();
    }

    public void setMessageText(string msgString)
    {
        messageText.text = msgString;
    }

    /// <summary>
    /// Closes one layer per call. An open popup is closed first. Otherwise pending gifts raise the
    /// auto-equip prompt, and that prompt calls back here once dismissed. Only then is the pool
    /// handed to the controller, or to the cut scene together with the units.
    /// </summary>
    public void clearReserveInventoryScreen()
    {
        Logger.Log("running clearReserveInventoryScreen()!");
        // Any half-finished gift is abandoned first, so heldItem cannot leak into the next
        // session.
        cancelGiveMode();

        // An alpha above 0 means the popup is showing; closing it may itself open the auto-equip
        // prompt.
        if (invPopupCG.alpha > 0)
        {
            hideUnitInv();
        }
        else
        {
            if (givenButNotEquipped.Count > 0)
            {
                showAutoEquipWindow();
                // hideAutoEquipWindow reads this flag and calls this method again, and by then the
                // pending list is empty.
                closeAfterAutoEquip = true;
            }
            else
            {
                // The controller receives only the roster number and the pool, while the cut scene
                // also receives the units, which this screen may have changed.
                if (controllerScript != null)
                {
                    Logger.Log("   calling clearReserveInvScreen() in controllerScript");
                    controllerScript.clearReserveInvScreen(rosterNum, commonInventory);
                }
                else if (cutSceneScript != null)
                {
                    Logger.Log("   calling clearReserveInvScreen() in cutSceneScript");
                    cutSceneScript.clearReserveInvScreen(rosterNum, unitsWithAccess, commonInventory);
                }
            }
            
        }
    }


    /// <summary>
    /// Shows the drop confirmation and tells each reserve box that a modal is open, so the boxes
    /// can react to it.
    /// </summary>
    public void showYesNoScreen()
    {
        yesNoScreenCG.alpha = 1;
        yesNoScreenCG.blocksRaycasts = true;
        yesNoScreenCG.interactable = true;
        switchGamepadMenu("Drop Menu");

        foreach (Button ib in invButtons)
        {
            ib.GetComponent<ItemBoxScript>().yesNoScreenOpen = true;
        }
    }

    /// <summary>
    /// Also called by newReserveInventory, so it needs invButtons to be filled first.
    /// </summary>
    public void hideYesNoScreen()
    {
        yesNoScreenCG.alpha = 0;
        yesNoScreenCG.blocksRaycasts = false;
        yesNoScreenCG.interactable = false;

        foreach (Button ib in invButtons)
        {
            ib.GetComponent<ItemBoxScript>().yesNoScreenOpen = false;
        }
    }

    /// <summary>
    /// Confirms a drop started by confirmDrop by removing the held item from the pool by itemID,
    /// then redraws.
    /// </summary>
    public void clickedYes()
    {
        if (heldItem != null)
        {
            removeFromCommonInv(heldItem);
            heldItem = null;
        }

        hideYesNoScreen();
        update();
    }

    /// <summary>
    /// Cancels the drop; the pool is not touched.
    /// </summary>
    public void clickedNo()
    {
        heldItem = null;
        hideYesNoScreen();
    }

    /// <summary>
    /// A clone is held, so the later removal in clickedYes matches on itemID rather than on the
    /// object.
    /// </summary>
    public void confirmDrop(Item itemToDrop)
    {
        heldItem = Util.cloneItem(itemToDrop); //item thas going bye bye

        showYesNoScreen();
    }

    /// <summary>
    /// Removes only the first entry whose itemID matches; the Grab sound plays only when something
    /// was removed.
    /// </summary>
    private void removeFromCommonInv(Item item)
    {
        for (int i = 0; i < commonInventory.Count; i++)
        {
            if (commonInventory[i].itemID == item.itemID)
            {
                commonInventory.RemoveAt(i);
                playSound("Grab");
                break;
            }
        }
    }

    /// <summary>
    /// Opens the popup for one unit and, while giveMode is set, first moves heldItem into that
    /// unit. It then builds a sorted clone of the unit's items and sets up one box per item, hiding
    /// the remaining boxes. Each box is tinted red when a character cannot use its item.
    /// </summary>
    public void showUnitInv(LoadedCharacter unitData)
    {
        Logger.Log("   running showUnitInv() in ReserveInventoryScript; unit = " + unitData.getName() + "; giveMode = " + giveMode);

        invPopupCG.alpha = 1;
        invPopupCG.blocksRaycasts = true;
        invPopupCG.interactable = true;
        // From here on, equipToUnit, unequipFromUnit and giveToUnitInv act on this unit.
        currUnit = unitData.uniqueID;
        invPopupName.text = unitData.getName();
        invPopupClass.text = unitData.charClass;
        invPopupPortrait.GetComponent<PortraitScript>().newPortrait(unitData.portrait, unitData.defaultFacialExpression, armyColor);
        
        // Second step of giving: a unit button was clicked after the item was chosen.
        // giveToUnitInv clears giveMode and calls back here, so the inner call skips this branch.
        if (giveMode)
        {
            giveToUnitInv(Util.cloneItem(heldItem));
        }

        // This component, passed to each box so that box clicks reach the methods here.
        ReserveInventoryScript risScript = gameObject.GetComponent<ReserveInventoryScript>();
        inventory = Util.cloneListOfItems(unitData.inventory);
        // Popup order comes from a fixed mode list (Weapons, Misc., Armor, Consumables) at index
        // 0, not from the reserve grid's current sort mode.
        inventory = Util.sortItems(inventory, new List<string>{"Weapons", "Misc.", "Armor", "Consumables"}, 0);

        for (int i = 0; i < invPopupButtons.Count; i++)
        {
            if (i < inventory.Count) //if we have an item to display, show the button
            {
                invPopupButtons[i].gameObject.SetActive(true);
            }
            else
            {
                invPopupButtons[i].gameObject.SetActive(false);
            }

            if (invPopupButtons[i].gameObject.activeSelf)
            {
                // An ended turn only counts on a battlefield that has a controller and is not in
                // deployment; in cut scenes and in deployment every item stays usable.
                bool cantActToday = unitData.turnEnded;
                if (controllerScript == null)
                {
                    cantActToday = false;
                }
                else if (inDeployment)
                {
                    cantActToday = false;
                }
                ItemBoxScript ibs = invPopupButtons[i].GetComponent<ItemBoxScript>();
                ibs.passData(battlefieldScript, null, risScript, null, null, null, null, inventory[i], unitData.isEquipped(inventory[i].itemID), unitData.usedItem, cantActToday, unitData.hasStatus("Enthralled"), unitData.category, unitData.uniqueID);
                ibs.optionsCancelClicked();
                // Reset to white first, so that a box reused for another item does not keep an
                // earlier red tint.
                invPopupButtons[i].image.color = Util.whiteBase;

                if (unitData.category == "character") {
                    if (!unitData.canUseItem(inventory[i])) {
                        invPopupButtons[i].image.color = Util.reddedOut;
                    }
                    // Once a character has used an item, every consumable is reddened as well.
                    if (unitData.usedItem && inventory[i].useableWith == "Consumable") {
                        invPopupButtons[i].image.color = Util.reddedOut;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Opens the full character screen, on the battlefield if one is present and otherwise in the
    /// cut scene.
    /// </summary>
    public void showCharacterScreen(LoadedCharacter unitData)
    {
        Logger.Log("right-clicked " + unitData.getName() + " in reserve supplies window!");
        unitData.applyEqEffects(false); //make sure we have effects of all items before we show char screen

        if (battlefieldScript != null)
        {
            battlefieldScript.createCharScreen(unitData);
        }
        else if (cutSceneScript != null)
        {
            cutSceneScript.createCharScreen(unitData);
        }
    }

    /// <summary>
    /// Cycles to the neighbouring unit with access. A negative value steps backward and zero or a
    /// positive value steps forward. An open popup takes priority; otherwise an open character
    /// screen on the battlefield, or else in the cut scene, is switched to the next unit.
    /// </summary>
    public void scrollWheel(float scrollWheelValue)
    {
        bool reverseDir = false;
        if (scrollWheelValue < 0) {
            reverseDir = true;
        }

        // interactable is true only while the popup is showing, so it serves as the open flag
        // here.
        if (invPopupCG.interactable) {
            LoadedCharacter unitData = findNextCharWithAccess(currUnit, reverseDir);
            if (unitData != null) {
                hideUnitInv();
                showUnitInv(unitData);
            }
        } else if (battlefieldScript != null) {
            if (battlefieldScript.isCharScreenOpen()) {
                LoadedCharacter unitData = findNextCharWithAccess(battlefieldScript.showingInCharScreen().uniqueID, reverseDir);
                if (unitData != null) {
                    battlefieldScript.createCharScreen(unitData);
                }
            }
        } else if (cutSceneScript != null) {
            if (cutSceneScript.isCharScreenOpen()) {
                LoadedCharacter unitData = findNextCharWithAccess(cutSceneScript.showingInCharScreen().uniqueID, reverseDir);
                if (unitData != null) {
                    cutSceneScript.createCharScreen(unitData);
                }
            }
        }
    }

    /// <summary>
    /// Returns the next unit in unitsWithAccess after the one with lastUnitUniqueID, wrapping at
    /// both ends. With IDs [7, 3, 9], forward from 3 gives 9, and backward from 7 steps to index
    /// -1, wraps to index 2 and gives 9. It returns null when the list is empty or every entry has
    /// lastUnitUniqueID.
    /// </summary>
    public LoadedCharacter findNextCharWithAccess(int lastUnitUniqueID, bool reverseDir = false) {
        LoadedCharacter nextUnitData = null;
        int enumStart = 0;
        // An unknown ID leaves enumStart at 0, so the search begins next to the first unit.
        for (int i = 0; i < unitsWithAccess.Count; i++) {
            if (unitsWithAccess[i].uniqueID == lastUnitUniqueID) {
                enumStart = i;
                break;
            }
        }
        int incrementAmount = 1;
        if (reverseDir) {
            incrementAmount = -1;
        }
        int enumIndex = enumStart + incrementAmount;
        int enumCount = 0;
        int enumMaxCount = unitsWithAccess.Count;

        // At most Count steps, so a list of one matching unit ends the loop instead of spinning.
        while (enumCount < enumMaxCount) {
            if (enumIndex>=unitsWithAccess.Count) {
                enumIndex = 0;
            } else if (enumIndex<0) {
                enumIndex = unitsWithAccess.Count-1;
            }
            if (unitsWithAccess[enumIndex].uniqueID != lastUnitUniqueID) {
                nextUnitData = unitsWithAccess[enumIndex];
                break;
            }
            enumCount += 1;
            enumIndex += incrementAmount;
        }

        return nextUnitData;
    }

    /// <summary>
    /// Lets a unit use an item from its popup. This only works in a cut scene, which may first open
    /// the unit's character screen; on the battlefield, or with an unknown uniqueID, it plays the
    /// error sound instead.
    /// </summary>
    public void useItem(Item item, int uniqueID)
    {
        if (item != null)
        {
            Logger.Log("   attempting to use " + item.itemName + " in reserve supplies screen with unit " + uniqueID);
            LoadedCharacter unitToUseItem = null;
            for (int u = 0; u < unitsWithAccess.Count; u++)
            {
                if (unitsWithAccess[u].uniqueID == uniqueID)
                {
                    unitToUseItem = unitsWithAccess[u];
                    break;
                }
            }
            if (unitToUseItem != null)
            {
                if (cutSceneScript != null)
                {
                    // Equipment effects are applied before the character screen is built or the
                    // item is used, so the stats shown include equipped items.
                    unitToUseItem.applyEqEffects(false);
                    if (cutSceneScript.canUseThisHere(item)) {
                        cutSceneScript.createCharScreen(unitToUseItem);
                    }
                    cutSceneScript.useItem(uniqueID, item, null);
                }
                else
                {
                    playSound("menuError");
                }
            } else
            {
                playSound("menuError");
            }
        }
        else
        {
            Logger.Log("   ERROR: item to use is null for some reason");
        }
    }

    public void clearUnitInvTooltips() {

    }

    /// <summary>
    /// Forwards the seen flag to the first unit with the matching uniqueID; a null item is ignored.
    /// </summary>
    public void markItemAsSeen(Item item, int uniqueID) {
        if (item != null) {
            for (int u = 0; u < unitsWithAccess.Count; u++) {
                if (unitsWithAccess[u].uniqueID == uniqueID) {
                    unitsWithAccess[u].markItemSeen(item.itemID);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Equips an item from the open popup's unit, redraws the popup and returns the gamepad to the
    /// previous menu. A failed equip shows a maroon pop-up on the clicked box.
    /// </summary>
    public void equipToUnit(Item item, ItemBoxScript itemBox)
    {
        Logger.Log("running equipToUnit() in ReserveInventoryScript");
        if (currUnit > -1)
        {
            if (item != null)
            {
                Logger.Log("   equipping " + item.itemName + " to unit " + currUnit);
                for (int u = 0; u < unitsWithAccess.Count; u++)
                {
                    if (unitsWithAccess[u].uniqueID == currUnit)
                    {
                        bool successfulEquip = unitsWithAccess[u].equip(item.itemID, false);
                        playSound("menuSelect");
                        // The item leaves the auto-equip list whether or not the equip succeeded,
                        // so the prompt will not try it again.
                        givenButNotEquipped = Util.cullIntFromList(givenButNotEquipped, item.itemID);
                        Logger.Log("   " + item.itemName + " removed from givenButNotEquipped list; givenButNotEquipped.Count = " + givenButNotEquipped.Count);
                        if (successfulEquip) {
                            break;
                        } else {
                            itemBox.spawnPopUp("Lacks the mastery to equip this item!", "maroon");
                            break;
                        }
                    }
                }
                
                // Redraws the popup so the equipped state of each box updates.
                configureInvPopUpButtons();
                cancelGiveMode();
                switchGamepadMenu("Back");
            }
            else
            {
                Logger.Log("   ERROR: item to equip is null for some reason");
            }
        } else
        {
            Logger.Log("   ERROR: no unit selected to equip item to somehow");
        }
    }

    /// <summary>
    /// Mirror of equipToUnit: it unequips from the open popup's unit, then redraws the popup and
    /// returns the gamepad menu.
    /// </summary>
    public void unequipFromUnit(Item item)
    {
        Logger.Log("running unequipFromUnit() in ReserveInventoryScript");
        if (currUnit > -1)
        {
            if (item != null)
            {
                Logger.Log("   unequipping " + item.itemName + " from unit " + currUnit);
                for (int u = 0; u < unitsWithAccess.Count; u++)
                {
                    if (unitsWithAccess[u].uniqueID == currUnit)
                    {
                        unitsWithAccess[u].unequip(item.itemID);
                        playSound("menuSelect");
                        break;
                    }
                }
                configureInvPopUpButtons();
                cancelGiveMode();
                switchGamepadMenu("Back");
            }
            else
            {
                Logger.Log("   ERROR: item to equip is null for some reason");
            }
        }
        else
        {
            Logger.Log("   ERROR: no unit selected to equip item to somehow");
        }
    }

    /// <summary>
    /// Does both steps of giving. With no popup unit (currUnit -1) it stores the item and enters
    /// giveMode. With a popup unit it moves the item from the pool into that unit, unless the unit
    /// already holds 12 items. Any failure cancels giveMode.
    /// </summary>
    public void giveToUnitInv(Item item)
    {
        Logger.Log("running giveToUnitInv() in ReserveInventoryScript");
        if (currUnit > -1)
        {
            // Position of the recipient in unitsWithAccess; it is kept as gaveUnit so
            // autoEquipNewItems can find the unit again.
            int u = -1;
            for (int i = 0; i < unitsWithAccess.Count; i++)
            {
                if (unitsWithAccess[i].uniqueID == currUnit)
                {
                    u = i;
                    break;
                }
            }
            if (item != null)
            {
                if (u > -1)
                {
                    // 12 matches the popup's box count, so a thirteenth item would have no box to
                    // show in.
                    if (unitsWithAccess[u].inventory.Count < 12)
                    {
                        Logger.Log("   giving " + item.itemName + " to unit " + currUnit);
                        // Marked unseen so the recipient's box can flag it as new.
                        item.seenYet = false;
                        unitsWithAccess[u].inventory.Add(item);
                        // Removal from the pool is by itemID, so the clone passed in by
                        // showUnitInv still removes the original entry.
                        removeFromCommonInv(item);
                        playSound("menuSelect");
                        // Give mode is cleared before redrawing and reopening, which keeps
                        // showUnitInv from giving the same item again.
                        cancelGiveMode();
                        update();
                        showUnitInv(unitsWithAccess[u]);

                        // Only items the unit can equip are queued for the auto-equip prompt;
                        // other gifts just sit in the inventory.
                        if (unitsWithAccess[u].canEquipItem(item, false, false)) {
                            gaveUnit = u;
                            givenButNotEquipped.Add(item.itemID);
                            Logger.Log("   " + unitsWithAccess[u].getName() + " now has " + item.itemName + " w/ ID " + item.itemID + "; adding to givenButNotEquipped");
                        }
                    }
                    else
                    {
                        Logger.Log("   recipient's inventory is already full--canceling giveMode");
                        messageText.text = "Recipient's inventory is already full!";
                        playSound("menuError");
                        cancelGiveMode();
                    }
                }
                else
                {
                    Logger.Log("   couldn't find give recipient for some reason--canceling giveMode");
                    cancelGiveMode();
                }
            }
            else
            {
                Logger.Log("   item to give is null for some reason--canceling giveMode");
                cancelGiveMode();
            }
        }
        else
        {
            if (!giveMode)
            {
                Logger.Log("   no unit selected to give item to; entering giveMode");
                playSound("menuClick");
                // Outside battle, with no units to receive anything, give mode is never entered.
                if (controllerScript == null && unitsWithAccess.Count == 0)
                {
                    cancelGiveMode();
                    messageText.text = "There is no one to give the item to!";
                }
                else
                {
                    messageText.text = "Choose a character to give the item to.";
                    // The item is kept as passed; showUnitInv clones it when the recipient is
                    // chosen.
                    heldItem = item;
                    giveMode = true;

                    // The flag tells every reserve box that a gift is in progress, so the boxes
                    // can react to it.
                    foreach(Button ib in invButtons)
                    {
                        ib.GetComponent<ItemBoxScript>().inGiveMode = true;
                    }
                    switchGamepadMenu("Back");
                    if (menuNavigator != null) {
                        // With a gamepad, focus jumps to the first unit button so a recipient can
                        // be picked.
                        menuNavigator.jumpToMenuElement("CharButton0");
                    }
                    Logger.Log("   giveMode = " + giveMode.ToString() + "; heldItem = " + heldItem.itemName);
                }
            } else
            {
                Logger.Log("   ERROR: no unit selected somehow, but already in giveMode");
            }
        }
    }

    public void displayMsg(string strToDisplay)
    {
        messageText.text = strToDisplay;
    }

    /// <summary>
    /// Leaves give mode: it clears the held item, the message and the box flags, and restores the
    /// unit button colours. It does nothing when give mode is not active.
    /// </summary>
    public void cancelGiveMode()
    {
        if (giveMode)
        {
            if (controllerScript != null)
            {
                // The controller's text overlay is faded only when a controller is present.
                controllerScript.fadeTextOverlay();
            }
            messageText.text = "";
            heldItem = null;
            giveMode = false;

            foreach(Button ib in invButtons)
            {
                ib.GetComponent<ItemBoxScript>().inGiveMode = false;
            }

            // Called after giveMode is already false, so resetUnitBtnColors does reset every
            // button.
            resetUnitBtnColors();
        }
    }

    /// <summary>
    /// Moves an item from a unit back into the pool, then reopens that unit's popup so it shows the
    /// shorter list, and redraws the reserve grid.
    /// </summary>
    public void dropFromUnitInv(int ownerUniqueID, Item item)
    {
        Logger.Log("running dropFromUnitInv() in ReserveInventoryScript; dropping " + item.itemName);
        // A clone goes into the pool, so later edits to the pool do not reach the owner's object.
        commonInventory.Add(Util.cloneItem(item));

        LoadedCharacter owner = null;
        for (int i = 0; i < unitsWithAccess.Count; i++)
        {
            if (unitsWithAccess[i].uniqueID == ownerUniqueID)
            {
                owner = unitsWithAccess[i];
                owner.removeItem(item.itemID); //remove item from owner's inventory
                // A dropped item can no longer be auto-equipped, so its ID leaves the pending
                // list.
                givenButNotEquipped = Util.cullIntFromList(givenButNotEquipped, item.itemID);

                playSound("Grab");
                break;
            }
        }
        if (owner != null)
        {
            showUnitInv(owner);
            switchGamepadMenu("Back");
        }
        update();
    }

    /// <summary>
    /// Same move as dropFromUnitInv, but for a drop made on a character screen; that screen is
    /// reopened instead of the popup.
    /// </summary>
    public void dropFromCharScreen(int ownerUniqueID, Item item) {
        Logger.Log("running dropFromCharScreen() in ReserveInventoryScript; dropping " + item.itemName);
        commonInventory.Add(Util.cloneItem(item));

        LoadedCharacter owner = null;
        for (int i = 0; i < unitsWithAccess.Count; i++)
        {
            if (unitsWithAccess[i].uniqueID == ownerUniqueID)
            {
                owner = unitsWithAccess[i];
                owner.removeItem(item.itemID); //remove item from owner's inventory
                givenButNotEquipped = Util.cullIntFromList(givenButNotEquipped, item.itemID);

                playSound("Grab");
                break;
            }
        }
        if (owner != null)
        {
            showCharacterScreen(owner);
            switchGamepadMenu("Back");
        }
        update();
    }

    /// <summary>
    /// Closes the popup and clears currUnit. Pending gifts then raise the auto-equip prompt;
    /// otherwise whoWantsWhat is rebuilt, since the pool may have changed.
    /// </summary>
    public void hideUnitInv()
    {
        Logger.Log("running hideUnitInv() in ReserveInventoryScript");
        invPopupCG.alpha = 0;
        invPopupCG.blocksRaycasts = false;
        invPopupCG.interactable = false;

        currUnit = -1;
        messageText.text = "";

        resetPortraits();
        // The auto-equip prompt's own handlers rebuild whoWantsWhat, so this branch skips it.
        if (givenButNotEquipped.Count > 0)
        {
            showAutoEquipWindow();
        } else {
            setWhoWantsWhat(); //may have changed, give new items to hilight!
        }

    }

    /// <summary>
    /// Restores the normal colour of every unit button, including any greyed by showWhoWantsIt.
    /// </summary>
    public void resetPortraits()
    {
        for (int i = 0; i < unitButtons.Count; i++)
        {
            unitButtons[i].resetColor();
        }
    }

    /// <summary>
    /// Asks whether to equip the pending gifts. The name comes from invPopupName, which still holds
    /// the last popup unit because hideUnitInv does not clear it.
    /// </summary>
    public void showAutoEquipWindow()
    {
        Logger.Log("running showAutoEquipWindow() in ReserveInventoryScript; givenButNotEquipped.Count = " + givenButNotEquipped.Count);
        autoEquipYesNoCG.alpha = 1;
        autoEquipYesNoCG.blocksRaycasts = true;
        autoEquipYesNoCG.interactable = true;
        // The wording covers one item or several; for example, a count of 3 produces "with 3 new
        // items".
        if (givenButNotEquipped.Count > 1)
        {
            autoEquipYesNoText.text = "Automatically equip " + invPopupName.text + " with " + givenButNotEquipped.Count.ToString() + " new items?";
        }
        else
        {
            autoEquipYesNoText.text = "Automatically equip " + invPopupName.text + " with new item?";
        }
        switchGamepadMenu("AutoEquip Menu");
    }

    /// <summary>
    /// Hides the prompt, returns the gamepad menu, and resumes a close that
    /// clearReserveInventoryScreen had put off.
    /// </summary>
    public void hideAutoEquipWindow()
    {
        Logger.Log("running hideAutoEquipWindow() in ReserveInventoryScript");
        autoEquipYesNoCG.alpha = 0;
        autoEquipYesNoCG.blocksRaycasts = false;
        autoEquipYesNoCG.interactable = false;
        switchGamepadMenu("Back");

        // Both prompt handlers empty givenButNotEquipped before this point, so the repeated close
        // goes straight through to the handoff.
        if (closeAfterAutoEquip)
        {
            clearReserveInventoryScreen();
        }
    }

    /// <summary>
    /// Discards the pending gifts without equipping them, then rebuilds the wants map.
    /// </summary>
    public void dontAutoEquip()
    {
        givenButNotEquipped = new List<int>();
        hideAutoEquipWindow();
        setWhoWantsWhat();

    }

    /// <summary>
    /// Equips first, then hides, so that a resumed close hands back units that are already
    /// equipped.
    /// </summary>
    public void yesAutoEquip()
    {
        autoEquipNewItems();
        hideAutoEquipWindow();
        setWhoWantsWhat();
    }

    /// <summary>
    /// Equips each pending itemID on the unit at index gaveUnit and empties the list.
    /// </summary>
    private void autoEquipNewItems()
    {
        Logger.Log("running autoEquipNewItems() in ReserveInventoryScript; gaveUnit = " + gaveUnit + "; givenButNotEquipped.Count = " + givenButNotEquipped.Count);
        if (givenButNotEquipped.Count > 0)
        {
            for (int i = 0; i < givenButNotEquipped.Count; i++)
            {
                // The hasItem check skips items the unit no longer holds.
                if (unitsWithAccess[gaveUnit].hasItem(givenButNotEquipped[i]))
                {
                    Logger.Log("   " + unitsWithAccess[gaveUnit].getName() + " has item w/ ID " + givenButNotEquipped[i] + "; auto-equipping!");
                    unitsWithAccess[gaveUnit].equip(givenButNotEquipped[i], false);
                }
            }
            // Emptied here so that hideAutoEquipWindow's repeated close finds nothing pending.
            givenButNotEquipped = new List<int>();
            playSound("menuSelect");
        }

        // Closing, when requested, is left to hideAutoEquipWindow, which yesAutoEquip calls next.


    }

    /// <summary>
    /// Filled only once, while the list is still empty, so a reopened screen does not add the
    /// buttons a second time.
    /// </summary>
    private void populateInvButtonList()
    {
        if (invButtons.Count == 0)
        {
            invButtons.Add(invButton1);
            invButtons.Add(invButton2);
            invButtons.Add(invButton3);
            invButtons.Add(invButton4);
            invButtons.Add(invButton5);
            invButtons.Add(invButton6);
            invButtons.Add(invButton7);
            invButtons.Add(invButton8);
            invButtons.Add(invButton9);
            invButtons.Add(invButton10);
            invButtons.Add(invButton11);
            invButtons.Add(invButton12);
            invButtons.Add(invButton13);
            invButtons.Add(invButton14);
            invButtons.Add(invButton15);
            invButtons.Add(invButton16);
            invButtons.Add(invButton17);
            invButtons.Add(invButton18);
            invButtons.Add(invButton19);
            invButtons.Add(invButton20);
            invButtons.Add(invButton21);
            invButtons.Add(invButton22);
            invButtons.Add(invButton23);
            invButtons.Add(invButton24);
            invButtons.Add(invButton25);
            invButtons.Add(invButton26);
            invButtons.Add(invButton27);
            invButtons.Add(invButton28);
            invButtons.Add(invButton29);
            invButtons.Add(invButton30);
            invButtons.Add(invButton31);
            invButtons.Add(invButton32);
            invButtons.Add(invButton33);
            invButtons.Add(invButton34);
            invButtons.Add(invButton35);
            invButtons.Add(invButton36);
            invButtons.Add(invButton37);
            invButtons.Add(invButton38);
            invButtons.Add(invButton39);
            invButtons.Add(invButton40);
            invButtons.Add(invButton41);
            invButtons.Add(invButton42);
            invButtons.Add(invButton43);
            invButtons.Add(invButton44);
            invButtons.Add(invButton45);
            invButtons.Add(invButton46);
            invButtons.Add(invButton47);
            invButtons.Add(invButton48);
        }
    }

    /// <summary>
    /// Same run-once guard as populateInvButtonList; it also caches each slot's
    /// UnitInvButtonScript.
    /// </summary>
    private void populateUnitButtonList()
    {
        if (unitButtons.Count == 0) {
            unitButtons.Add(unitButton1.GetComponent<UnitInvButtonScript>());
            unitButtons.Add(unitButton2.GetComponent<UnitInvButtonScript>());
            unitButtons.Add(unitButton3.GetComponent<UnitInvButtonScript>());
            unitButtons.Add(unitButton4.GetComponent<UnitInvButtonScript>());
            unitButtons.Add(unitButton5.GetComponent<UnitInvButtonScript>());
            unitButtons.Add(unitButton6.GetComponent<UnitInvButtonScript>());
            unitButtons.Add(unitButton7.GetComponent<UnitInvButtonScript>());
            unitButtons.Add(unitButton8.GetComponent<UnitInvButtonScript>());
            unitButtons.Add(unitButton9.GetComponent<UnitInvButtonScript>());
            unitButtons.Add(unitButton10.GetComponent<UnitInvButtonScript>());
            unitButtons.Add(unitButton11.GetComponent<UnitInvButtonScript>());
            unitButtons.Add(unitButton12.GetComponent<UnitInvButtonScript>());
            unitButtons.Add(unitButton13.GetComponent<UnitInvButtonScript>());
            unitButtons.Add(unitButton14.GetComponent<UnitInvButtonScript>());
            unitButtons.Add(unitButton15.GetComponent<UnitInvButtonScript>());
            unitButtons.Add(unitButton16.GetComponent<UnitInvButtonScript>());
            unitButtons.Add(unitButton17.GetComponent<UnitInvButtonScript>());
            unitButtons.Add(unitButton18.GetComponent<UnitInvButtonScript>());
        }     
    }

    /// <summary>
    /// Same run-once guard, for the 12 popup boxes.
    /// </summary>
    private void populateInvPopupButtonList()
    {
        if (invPopupButtons.Count == 0)
        {
            invPopupButtons.Add(invPopupButton1);
            invPopupButtons.Add(invPopupButton2);
            invPopupButtons.Add(invPopupButton3);
            invPopupButtons.Add(invPopupButton4);
            invPopupButtons.Add(invPopupButton5);
            invPopupButtons.Add(invPopupButton6);
            invPopupButtons.Add(invPopupButton7);
            invPopupButtons.Add(invPopupButton8);
            invPopupButtons.Add(invPopupButton9);
            invPopupButtons.Add(invPopupButton10);
            invPopupButtons.Add(invPopupButton11);
            invPopupButtons.Add(invPopupButton12);
        }
    }

    /// <summary>
    /// Keeps only one box's options open. Numbers 0 to 47 name reserve boxes and 48 upward name
    /// popup boxes. For example, 50 hides the options of every reserve box and of every popup box
    /// except index 2, while 5 keeps reserve box 5 and hides all popup boxes.
    /// </summary>
    public void flagItemBoxOptionsOpen(int itemBoxNum)
    {
        for (int i = 0; i < invButtons.Count; i++)
        {
            if (i != itemBoxNum)
            {
                invButtons[i].GetComponent<ItemBoxScript>().hideOptions();
            }
        }
        for (int i = 0; i < invButtons.Count; i++)
        {
            if (i != itemBoxNum)
            {
                invButtons[i].GetComponent<ItemBoxScript>().otherBoxHasOptionsOpen = true;
            }
        }
        for (int i = 0; i < invPopupButtons.Count; i++)
        {
            // A reserve box number gives a negative index here, so no popup box is spared.
            if (i != itemBoxNum - 48)
            {
                invPopupButtons[i].GetComponent<ItemBoxScript>().hideOptions();
            }
        }
        for (int i = 0; i < invPopupButtons.Count; i++)
        {
            if (i != itemBoxNum - 48)
            {
                invPopupButtons[i].GetComponent<ItemBoxScript>().otherBoxHasOptionsOpen = true;
            }
        }
    }

    /// <summary>
    /// Clears the other-box flag on every box in both grids.
    /// </summary>
    public void flagItemBoxOptionsClosed()
    {
        for (int i = 0; i < invButtons.Count; i++)
        {
            invButtons[i].GetComponent<ItemBoxScript>().otherBoxHasOptionsOpen = false;
        }
        for (int i = 0; i < invPopupButtons.Count; i++)
        {
            invPopupButtons[i].GetComponent<ItemBoxScript>().otherBoxHasOptionsOpen = false;
        }
    }

    /// <summary>
    /// Shows one page of the pool; for example, page 1 fills boxes 0 to 47 with items 48 to 95 and
    /// hides the boxes past the end of the pool.
    /// </summary>
    private void configureInvButtons()
    {
        ReserveInventoryScript risScript = gameObject.GetComponent<ReserveInventoryScript>();
        int pageStart = page * itemsPerPage;

        for (int i = 0; i < itemsPerPage; i++)
        {
            int currItemIndex = pageStart + i;
            if (currItemIndex < commonInventory.Count) //if we have an item to display, show the button
            {
                invButtons[i].gameObject.SetActive(true);
            }
            else
            {
                invButtons[i].gameObject.SetActive(false);
            }

            if (invButtons[i].gameObject.activeSelf)
            {
                ItemBoxScript ibs = invButtons[i].GetComponent<ItemBoxScript>();
                ibs.passData(battlefieldScript, null, risScript, null, null, null, null, commonInventory[currItemIndex]);
                // Closes any options menu left open on a box that now shows a different item.
                ibs.optionsCancelClicked();
                invButtons[i].image.color = Util.whiteBase;
            }
        }
    }

    /// <summary>
    /// Rebuilds the itemID-to-units map from the current pool and unit list. If two entries share
    /// an itemID, the first entry's list is kept and the duplicate is logged.
    /// </summary>
    public void setWhoWantsWhat()
    {
        Logger.Log("running setWhoWantsWhat() in ReserveInventoryScript");
        whoWantsWhat = new Dictionary<int,List<int>>();
        if (commonInventory != null)
        {
            for (int i = 0; i < commonInventory.Count; i++)
            {
                if (!whoWantsWhat.ContainsKey(commonInventory[i].itemID))
                {
                    List<int> whoWantsIt = whoWantsThis(commonInventory[i]);
                    whoWantsWhat.Add(commonInventory[i].itemID, whoWantsIt);
                }
                else
                {
                    Logger.Log("ERROR: whoWantsWhat already contains key for item " + commonInventory[i].itemID + ", " + commonInventory[i].itemName + "!");
                }
            }
        }
    }

    /// <summary>
    /// Collects the uniqueIDs of units that want an item; the preview flag comes from the existing
    /// note at the call.
    /// </summary>
    private List<int> whoWantsThis(Item itemData)
    {
        List<int> whoWantsIt = new List<int>();
        for (int i = 0; i < unitsWithAccess.Count; i++)
        {
            if (unitsWithAccess[i].wantsItem(itemData, false, true)) { // true to mark this as a preview for wantsItem (doesn't set firstTime to false)
                whoWantsIt.Add(unitsWithAccess[i].uniqueID);
            }
        }

        return whoWantsIt;
    }

    /// <summary>
    /// Greys out each unit button whose unit is not listed for this item in whoWantsWhat; the
    /// listed units get their normal colour back.
    /// </summary>
    public void showWhoWantsIt(Item item)
    {
        List<int> nowWhoWantsIt = new List<int>();
        whoWantsWhat.TryGetValue(item.itemID, out nowWhoWantsIt);
        for (int i = 0; i < unitButtons.Count; i++)
        {
            if (Util.isIntInList(nowWhoWantsIt, unitButtons[i].uniqueID))
            {
                unitButtons[i].resetColor();
            }
            else
            {
                unitButtons[i].grayOut();
            }
        }
    }

    /// <summary>
    /// Leaves the buttons as they are during give mode, so colours set then are not cleared by a
    /// hover ending.
    /// </summary>
    public void resetUnitBtnColors()
    {
        if (!giveMode)
        {
            for (int i = 0; i < unitButtons.Count; i++)
            {
                unitButtons[i].resetColor();
            }
        }
    }

    /// <summary>
    /// Redraws the open popup from the live unit entry after an equip or unequip. It runs only
    /// while the popup is open and a unit is selected. The order follows the unit's own inventory
    /// list.
    /// </summary>
    private void configureInvPopUpButtons()
    {
        if (invPopupCG.interactable && inventory != null && currUnit > -1) { 
            int idx = -1;
            for (int i = 0; i < unitsWithAccess.Count; i++) {
                if (unitsWithAccess[i].uniqueID == currUnit) {
                    idx = i;
                    break;
                }
            }

            if (idx > -1) {
                Logger.Log("running configureInvPopUpButtons()");
                LoadedCharacter unitData = unitsWithAccess[idx];
                // Re-read from the unit, because equip and unequip change the unit's state rather
                // than this copy.
                inventory = Util.cloneListOfItems(unitData.inventory);
                ReserveInventoryScript risScript = gameObject.GetComponent<ReserveInventoryScript>();
                for (int i = 0; i < invPopupButtons.Count; i++)
                {
                    if (i < inventory.Count) //if we have an item to display, show the button
                    {
                        Logger.Log("   configuring invPopupButton " + i + " in ReserveInventoryScript; inventory[" + i + "/" + inventory.Count + "] = " + inventory[i].itemName);
                        invPopupButtons[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        invPopupButtons[i].gameObject.SetActive(false);
                    }

                    if (invPopupButtons[i].gameObject.activeSelf)
                    {
                        Logger.Log("   setting up invPopupButton " + i + " to display matching item, " + inventory[i].itemName + "! equipped = " + unitData.isEquipped(inventory[i].itemID));
                        // Same rule as in showUnitInv: an ended turn counts only with a controller
                        // outside deployment.
                        bool cantActToday = unitData.turnEnded;
                        if (inDeployment) {
                            cantActToday = false;
                        } else if (controllerScript == null) {
                            cantActToday = false;
                        }
                        ItemBoxScript ibs = invPopupButtons[i].GetComponent<ItemBoxScript>();
                        ibs.passData(battlefieldScript, null, risScript, null, null, null, null, inventory[i], unitData.isEquipped(inventory[i].itemID), unitData.usedItem, cantActToday, unitData.hasStatus("Enthralled"), unitData.category, unitData.uniqueID);
                        ibs.optionsCancelClicked();
                        invPopupButtons[i].image.color = Util.whiteBase;

                        if (unitData.category == "character") {
                            if (!unitData.canUseItem(inventory[i])) {
                                invPopupButtons[i].image.color = Util.reddedOut;
                            }
                            if (unitData.usedItem && inventory[i].useableWith == "Consumable") {
                                invPopupButtons[i].image.color = Util.reddedOut;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// No bounds check; configurePageButtons hides Next on the last page, which keeps the page in
    /// range.
    /// </summary>
    public void nextPage() //called by the button
    {
        page++;
        update();
    }

    /// <summary>
    /// No bounds check; Prev is hidden on page 0.
    /// </summary>
    public void prevPage() //called by the button
    {
        page--;
        update();
    }

    /// <summary>
    /// Next appears while items remain past this page; for example, 100 items show Next on page 0
    /// (100 &gt; 48) and page 1 (100 &gt; 96) but not on page 2 (100 &gt; 144 is false).
    /// </summary>
    private void configurePageButtons()
    {
        if (commonInventory.Count > itemsPerPage * (page+1))
        {
            nextButtonCG.alpha = 1;
            nextButtonCG.interactable = true;
            nextButtonCG.blocksRaycasts = true;
        }
        else
        {
            nextButtonCG.alpha = 0;
            nextButtonCG.interactable = false;
            nextButtonCG.blocksRaycasts = false;
        }

        // Prev appears on every page after the first.
        if (page>0)
        {
            prevButtonCG.alpha = 1;
            prevButtonCG.interactable = true;
            prevButtonCG.blocksRaycasts = true;
        }
        else
        {
            prevButtonCG.alpha = 0;
            prevButtonCG.interactable = false;
            prevButtonCG.blocksRaycasts = false;
        }
    }

    /// <summary>
    /// Fills the unit buttons for the current unit page and hides the buttons past the end of the
    /// list. It also shows the page picker only when the units might need more than one page.
    /// </summary>
    private void configureUnitButtons()
    {
        ReserveInventoryScript risScript = gameObject.GetComponent<ReserveInventoryScript>();
        for (int i = 0; i < unitButtons.Count; i++)
        {
            UnitInvButtonScript bScript = unitButtons[i].GetComponent<UnitInvButtonScript>();
            // For example, on page 1 button 0 shows unit 18.
            int currItemIndex = unitPage * unitsPerPage + i;

            if (currItemIndex < unitsWithAccess.Count)
            {
                bScript.passData(risScript, unitsWithAccess[currItemIndex], armyColor, i);
                unitButtons[i].show();
            } else
            {
                unitButtons[i].hide();
            }
        }

        

        // Fewer than unitsPerPage units fit on one page, so the picker is hidden.
        if (unitsWithAccess.Count < unitsPerPage) { //if they'll all fit on one page
            unitPagePicker.hide();
        } else {
            int numPages = Mathf.CeilToInt(unitsWithAccess.Count/unitsPerPage); 
            unitPagePicker.passData(unitPage, "0-" + numPages, 3, "Next", "Prev.");
            unitPagePicker.show();
        }
    }

    /// <summary>
    /// Takes the picker's value as the new unit page and redraws when that page has at least one
    /// unit; a negative value or a page past the end plays the error sound.
    /// </summary>
    public void incrementUnitPage() {
        unitPage = unitPagePicker.getValue();
        if (unitPage >= 0) {
            // For example, with 36 units page 2 would start at 36, which is not below 36, so it is
            // refused.
            if ((unitPage) * unitsPerPage < unitsWithAccess.Count) {
                configureUnitButtons();
            } else {
                playSound("menuError");
            }
        } else {
            playSound("menuError");
        }
    }

    /// <summary>
    /// Sorts the pool by the current mode, redraws, then moves to the next mode and relabels the
    /// button. For example, a click on mode 3 (Misc.) sorts by Misc., wraps to 0 and labels the
    /// button "Weapons".
    /// </summary>
    public void sortButtonClicked()
    {
        // The pool's order is changed for good, and the clone with this order is what goes back to
        // the caller.
        commonInventory = Util.sortItems(commonInventory, sortModes, currSortMode);
        update();
        currSortMode++;
        if (currSortMode >= sortModes.Count)
        {
            currSortMode = 0;
        }
        sortButton.GetComponent<ButtonGenericScript>().buttonClicked();
        sortButton.GetComponent<ButtonGenericScript>().updateData("Sort", "Sort mode: " + sortModes[currSortMode]);
        
    }

    /// <summary>
    /// Does nothing when no SoundManager player exists.
    /// </summary>
    public void playSound(string soundName)
    {
        if (SoundManager.player != null)
        {
            SoundManager.player.playSound(soundName);
        }
    }

}
