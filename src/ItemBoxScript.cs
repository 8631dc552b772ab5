using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

// this script is used to assist in displaying inventory items - it's used in the following places:
// reserve inventory screen, between battles - item button, options panel showing use/equip, give, drop, cancel
// character screen in battles - item button, options panel showing use/equip, give, drop, cancel
// character screen during cut scenes - item button, options panel showing use/equip, cancel
// shops, between battles - item button, only onclick available (will trigger shop popup)
// character customization screen at game start - item buttons directly, no options panel

public class ItemBoxScript : MonoBehaviour
{
    private BattlefieldScript battlefieldScript;
    private CharacterScreenScript charScreenScript;
    private ReserveInventoryScript reserveInventoryScript;
    private ShopScript shopScript;
    private CreateCharacterScript charCreatorScript;
    private MapEditorScript mapEditorScript;
    private CutSceneEditorScript cutSceneEditorScript;
    public Image thisButton;
    public Image eqSymbol;
    public Image newItemSymbol;
    public int num;
    public Item item;
    public bool isEquipped;
    public string unitCategory;
    private int ownerUniqueID;
    public bool ownerEnthralled;
    public bool warnOnClick;
    public PopupSpawnerScript popupSpawner;
    public TooltipItemScript toolTipScript;
    public CanvasGroup itemOptionsCG;
    public Button useEquipButton;
    public Button giveButton;
    public Button dropButton;
    public TextMeshProUGUI useTooltipText;
    public TextMeshProUGUI dropTooltipText;
    public bool yesNoScreenOpen = false;
    public bool inGiveMode = false;
    public bool optionsOpen = false;
    public bool otherBoxHasOptionsOpen = false;
    public int currPrice = -1;
    public bool ownersTurnHasEnded = true;
    public bool alreadyUsedAnItem = true;
    public CanvasGroup useTooltipCG;
    public CanvasGroup giveTooltipCG;
    public CanvasGroup dropTooltipCG;
    public CanvasGroup cancelTooltipCG;
    private bool passedData = false;
    
    public void passData(BattlefieldScript _battlefieldScript, CharacterScreenScript _charScreenScript, ReserveInventoryScript _reserveInvScript, ShopScript _shopScript,
                         CreateCharacterScript _charCreatorScript, MapEditorScript _mapEditorScript, CutSceneEditorScript _cutSceneEditorScript, Item _theItem,
                         bool equipped = false, bool itemUsed = false, bool turnOver = false, bool enthralled = false, string _unitCategory = null, int uniqueID = -1, int price = -1)
    {
        item = _theItem;
        isEquipped = equipped;
        ownersTurnHasEnded = turnOver;
        alreadyUsedAnItem = itemUsed;
        ownerEnthralled = enthralled;
        unitCategory = _unitCategory;
        ownerUniqueID = uniqueID;
        battlefieldScript = _battlefieldScript;
        charScreenScript = _charScreenScript;
        reserveInventoryScript = _reserveInvScript;
        shopScript = _shopScript;
        charCreatorScript = _charCreatorScript;
        mapEditorScript = _mapEditorScript;
        cutSceneEditorScript = _cutSceneEditorScript;
        currPrice = price;
        
        // only show equip symbol (little sword) if this item's been equipped
        if(eqSymbol != null)
        {
            if(!isEquipped)
            {
                eqSymbol.color = Util.alphaZero;
            }
            else
            {
                eqSymbol.color = Util.whiteBase;
            }
        }

        // set "new item" symbol to invisible no matter what
        if(newItemSymbol != null)
        {
            newItemSymbol.color = Util.alphaZero;
        }

        // update item image
        if (item.image != null)
        {
            if (item.image.Contains("Custom/")) // custom item
            {
                string itemName = item.image.Replace("Custom/", "");
                string customItemImagePath = Util.getCustomContentPath("Custom Campaigns/" + Util.currCampaign) + "/Item Images/" + itemName + ".png";
                // Backslashes are turned into forward slashes so one path form is used for
                // File.Exists and for the logged path.
                customItemImagePath = customItemImagePath.Replace("\\", "/");
                Logger.Log("searching for custom item graphic at " + customItemImagePath);
                if (File.Exists(customItemImagePath))
                {
                    // saved as an image file, so first convert the file to a byte[]
                    byte[] fileData = File.ReadAllBytes(customItemImagePath);
                    Sprite tempImage = thisButton.GetComponent<Image>().sprite;
                    // then, create a Texture2D object, using the dimensions of the _NotFound sprite (just to get started)
                    Texture2D tex = new Texture2D(tempImage.texture.width, tempImage.texture.height);
                    // then, load data into the texture
                    tex.LoadImage(fileData);
                    // and create a new sprite from that texture, using the dimensions of the previously loaded _NotFound sprite, and replace the thisButton sprite
                    thisButton.GetComponent<Image>().sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), tempImage.pivot);
                }
                else
                {
                    Logger.Log("ERROR: file not found!");
                    thisButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI Sprites/Item Icons/_NotFound");
                }
            }
            else
            {
                thisButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI Sprites/Item Icons/" + item.image);
            }

            if(!item.seenYet && newItemSymbol != null)
            {
                newItemSymbol.color = Util.whiteBase;
            }
        }
        
        // This check also runs when item.image is null, or when Resources.Load finds nothing. A
        // missing icon therefore always falls back to the _NotFound sprite rather than an empty
        // image.
        if(thisButton.GetComponent<Image>().sprite == null)
        {
            thisButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI Sprites/Item Icons/_NotFound");
        }
        resetColor();
        
        if(useEquipButton != null)
        {
            useEquipButton.image.color = Util.whiteBase;
            // An ownerUniqueID of -1 means the item belongs to no unit. Use/equip is shown as
            // unavailable for such boxes, and optionsUseEquipClicked rejects the click with a
            // message.
            if(ownerUniqueID == -1 && useEquipButton != null)
            {
                // my what a silly-looking error! but the thinking is: if this item doesn't have a unit to belong to, then we don't really know what jobs they could be, so there's no point showing this tooltip as active
                useEquipButton.image.color = Util.reddedOut;
            }
            // The useableWith string picks the label. "Consumable" gets "Use". Every other value
            // except "Quest", "Key" and "None" is treated as equippable and gets "Equip" or
            // "Uneq.". Those three leave the label text as it was.
            if(item.useableWith == "Consumable")
            {
                useTooltipText.text = "Use";
                // The reasons in this chain are checked in order, but each one gives the same red
                // color, so the order only matters for readability.
                if(alreadyUsedAnItem)
                {
                    // if this item has already been used/opened a chest this turn
                    useEquipButton.image.color = Util.reddedOut;
                }
                else if(ownerUniqueID == -1)
                {
                    // if this item belongs to no one
                    useEquipButton.image.color = Util.reddedOut;
                }
                else if (reserveInventoryScript != null && !reserveInventoryScript.usingItemsAllowed)
                {
                    // if we're in the reserve inventory screen and can't interact with items there
                    // that is, not in a map or custom battle
                    useEquipButton.image.color = Util.reddedOut;
                }
            }
            else if (item.useableWith != "Quest" && item.useableWith != "Key" && item.useableWith != "None")
            {
                if (!isEquipped)
                {
                    useTooltipText.text = "Equip";
                }
                else
                {
                    useTooltipText.text = "Uneq.";
                }
            }
        }
        
        if(giveButton != null)
        {
            giveButton.image.color = Util.whiteBase;
            // Personal items and enthralled owners are always red for give. Otherwise a box owned
            // by a unit is red only on the reserve inventory screen, where giving only works from
            // unowned boxes (see optionsGiveClicked).
            if(item.personalItem || ownerEnthralled)
            {
                giveButton.image.color = Util.reddedOut;
            }
            else if(ownerUniqueID > -1 && reserveInventoryScript != null) // reserve inv has no placeholders, so no need to check if it's not there
            {
                giveButton.image.color = Util.reddedOut;
            }
        }

        if (dropButton != null)
        {
            dropButton.image.color = Util.whiteBase;
            // Quest items are shown red for drop only on the reserve inventory screen.
            // optionsDropClicked blocks quest items only for unowned boxes there.
            if (item.personalItem  || ownerEnthralled)
            {
                dropButton.image.color = Util.reddedOut;
            }
            else if (item.useableWith == "Quest" && reserveInventoryScript != null) // reserve inv has no placeholders, so no need to check if it's not there
            {
                dropButton.image.color = Util.reddedOut;
            }
            
            if(dropTooltipText != null)
            {
                // On the reserve inventory screen, "dropping" from a unit's box returns the item
                // to the reserve list, so the label reads "Store". Everywhere else it reads
                // "Drop".
                if (ownerUniqueID > -1 && reserveInventoryScript != null)
                {
                    dropTooltipText.text = "Store";
                }
                else
                {
                    dropTooltipText.text = "Drop";
                }
            }
        }
        // This must stay last. clearTooltip and mousedOver do nothing until it is set, and they
        // read item and the script references assigned above.
        passedData = true;
    }

    public RectTransform getRectTransform() // just for scrolling inventory list, nothing else!
    {
       return thisButton.GetComponent<RectTransform>();
    }

    public void resetColor()
    {
        thisButton.GetComponent<Image>().color = Util.whiteBase;
    }

    public void grayOut()
    {
        thisButton.GetComponent<Image>().color = Util.grayedOutOpaque;
    }

    public void redOut()
    {
        thisButton.GetComponent<Image>().color = Util.reddedOut;
    }

    // Toolip creation and disappearance
    private void createTooltip()
    {
        // only pop up a tooltip if there isn't one already
        if(toolTipScript.tooltipCG.alpha == 0)
        {
            toolTipScript.setText(item, isEquipped, currPrice);
            toolTipScript.show();
        }
    }

    public void clearTooltip()
    {
        if(passedData) // for some reason clearTooltip() tends to get called before passData(), and to be sure we don't run into errors, we actually want to not do anything here
        {
            // A visible tooltip at the moment the pointer leaves means the player has looked at
            // this item, so it is marked as seen here and not on mouse-over.
            if(toolTipScript.tooltipCG.alpha > 0)
            {
                // if the tooltip is showing, that means it's the first time it's been made visible, after creation
                markItemAsSeen();
                // we can also set the New! symbol to invisible
                if (newItemSymbol != null)
                {
                    newItemSymbol.color = Util.alphaZero;
                }
            }
            if (!optionsOpen)
            // don't clear tooltip if an item options panel is showing! only get rid of it if it's a show-on-mouseover kind of tooltip
            {
                toolTipScript.hide();
                if (shopScript != null) shopScript.removePrice(); // only want to do this when exiting a shop item button
            }
            // This runs even when the options panel is open, which undoes the highlighting done by
            // showWhoWantsIt on mouse-over.
            if(reserveInventoryScript != null) reserveInventoryScript.resetUnitBtnColors(); // back to normal tho
        }
    }

    public void mousedOver()
    {
        if(passedData) // for some reason mousedOver() tends to get called before passData(), and to be sure we don't run into errors, we actually want to not do anything here
        {
            // All three flags are set from outside this class. While any of them is true, hovering
            // shows no tooltip, price or reactions.
            if (!otherBoxHasOptionsOpen && !yesNoScreenOpen && !inGiveMode)
            // don't mouseover if another box has its options open
            // don't mouseover if a yesNo confirmation screen is showing
            // don't show other people's reactions to the item when in Give Mode (lots of bloat, kinda pointless since you can't use it yet anyway)
            {
                createTooltip();
                if(reserveInventoryScript != null) reserveInventoryScript.showWhoWantsIt(item);
                if (shopScript != null) shopScript.displayPrice(item);
            }
        }
        else
        {
            Logger.Log("   ERROR: haven't passed button data!");
        }
    }

    // Does stuff on Click
    public void buttonClicked()
    {
        Logger.Log("running buttonClicked() in ItemBoxScript for box " + num + "; yesNoScreenOpen = " + yesNoScreenOpen + "; ownersTurnHasEnded = " + ownersTurnHasEnded + "; unitCategory = " + unitCategory + "; ownerUniqueID = " + ownerUniqueID);
        if (!yesNoScreenOpen) // don't do anything when clicking item buttons while a Sure? screen is open, there is no yes/no panel for exiting that with
        {
            // Clicks are allowed when the owner's turn has not ended or when there is no battle at
            // all, such as in shops, editors and the reserve screen. A click in battle after the
            // turn has ended plays the error sound.
            if (!ownersTurnHasEnded || battlefieldScript == null) 
            {
                // Only character-owned boxes or unowned boxes react. A box for any other unit
                // category does nothing, and no error sound is played.
                if (unitCategory == "character" || ownerUniqueID == -1) // removed "|| equipped" so objects can be used to create boss units
                {
                    Logger.Log("clicked item box " + num);
                    // The context is chosen by which references are set: an options panel first,
                    // then shop, character creator, map editor, cut scene editor. Only the first
                    // match in that order runs.
                    if (itemOptionsCG != null) // either in battle (not enemy turn) or looking at inv in reserve inv screen
                    {
                        if (!itemOptionsCG.interactable)
                        {
                            optionsOpen = true;
                            createTooltip(); // tooltip stays up during options, hides behind it
                            if(charScreenScript != null)
                            {
                                // The screen clears the open-options flags on the other boxes
                                // before setting this one, so only one options panel is treated as
                                // open at a time.
                                charScreenScript.flagItemBoxOptionsOpen(num); // charScreenScript resets item box ops open flags before updating
                            }
                            else if(reserveInventoryScript != null)
                            {
                                reserveInventoryScript.flagItemBoxOptionsOpen(num); // reserveInventoryScript resets item box ops open flags before updating
                            }
                            itemOptionsCG.interactable = true;
                            itemOptionsCG.blocksRaycasts = true;
                            itemOptionsCG.alpha = 1;
                        }
                        else
                        {
                            // The options panel stays open when a consumable is clicked again
                            // after an item has already been used this turn. This matches the same
                            // check at the end of optionsUseEquipClicked.
                            if (!(item.useableWith == "Consumable" && alreadyUsedAnItem)) // prevent closing options panel after trying to use a consumable that's already been used this turn
                            {
                                optionsOpen = false;
                                if(charScreenScript != null)
                                {
                                    charScreenScript.flagItemBoxOptionsClosed();
                                }
                                else if(reserveInventoryScript != null)
                                {
                                    reserveInventoryScript.flagItemBoxOptionsClosed();
                                }
                                itemOptionsCG.interactable = false;
                                itemOptionsCG.blocksRaycasts = false;
                                itemOptionsCG.alpha = 0;
                            }
                        }
                    }
                    else if(shopScript != null)
                    {
                        Logger.Log("clicked shop item button!");
                        if (!warnOnClick)
                        {
                            shopScript.confirmBeforePurchase(item, num);
                        }
                        else
                        {
                            // normally, when an item is out of range/stock, we gray it out (see refreshAll())
                            // however, sometimes that may be accurate, but discontinuous - e.g., if you don't have enough money for an item you want to buy, but later you find some lucky gold, so you can afford it
                            // in cases like these, warn the player instead of greying out, so that they don't pass up on the item thinking that it isn't obtainable at all
                            shopScript.warnBeforePurchase(item, num);
                        }
                        // The shop may show a confirmation or a warning here. That is why the
                        // hover tooltip and price are cleared, and the selection is removed so the
                        // button does not stay highlighted.
                        clearTooltip(); // tooltip automatically pops up after clicking - but shouldn't when showing error message!
                        // Clearing the selected object stops the button from keeping focus after
                        // the click.
                        EventSystem.current.SetSelectedGameObject(null); // if only controller support were this easy...
                    }
                    else if(charCreatorScript != null)
                    {
                        Logger.Log("clicked item button!");
                        charCreatorScript.appendItem(item);
                    }
                    else if(mapEditorScript != null)
                    {
                        Logger.Log("clicked item button!");
                        mapEditorScript.appendItem(item);
                    }
                    else if(cutSceneEditorScript != null)
                    {
                        Logger.Log("clicked item button!");
                        cutSceneEditorScript.appendItem(item);
                    }
                }
            }
            else
            {
                playSound("menuError");
            }
        }
        // need to leave Give Mode no matter what happens if clicking on an item
        if (inGiveMode && reserveInventoryScript != null)
        {
            reserveInventoryScript.cancelGiveMode();
        }
    }

    private void markItemAsSeen()
    {
        // The flag is set on the item object first. The owning screen is then told so its own
        // listing can record it.
        item.seenYet = true;
        if(reserveInventoryScript != null)
        {
            reserveInventoryScript.markItemAsSeen(item, ownerUniqueID); // will just pass itself to CAM to update listing there
        }
        else if(battlefieldScript != null)
        {
            battlefieldScript.markItemAsSeen(item, ownerUniqueID);
        }
    }

    // item options stuff ------------------------------------------------------------------
    public void optionsUseEquipClicked()
    {
        Logger.Log("clicked Use/Equip for item box " + num);
        // Unowned items (-1) can never be used or equipped here. Only a message and an error sound
        // are given.
        if(ownerUniqueID > -1)
        {
            if (item.useableWith == "Consumable") // different from equip, since we only want it to bloc usability once
            {
                // Which branch runs is decided by which screen references are set. Battle is
                // checked first, then the cut scene character screen, then the reserve screen.
                if (reserveInventoryScript == null && battlefieldScript != null) // in battle, not reserve inventory screen
                {
                    if (!alreadyUsedAnItem) // only want to allow one item to be used at a time (lest players break sequence-breaking consumables by actually breaking the art of sequence breaking...)
                    {
                        Logger.Log("   clicked " + item.itemName + " with removedStatus " + item.removedStatus);
                        battlefieldScript.useItem(ownerUniqueID, item, this, false);
                        // The flag is set locally right after the call, so a second click on this
                        // same box is refused even before the box is rebuilt through passData.
                        alreadyUsedAnItem = true;
                    }
                    else
                    {
                        playSound("menuError");
                        spawnPopUp("Already used or grabbed an item this turn!", "maroon");
                    }
                }
                else if (charScreenScript != null && reserveInventoryScript == null) // cut scene, not reserve inventory screen
                {
                    if (charScreenScript.usingItemsAllowed)
                    {
                        Logger.Log("   detected attempted item use within character screen in cut scene!");
                        charScreenScript.useItem(item, this);
                    }
                    else
                    {
                        playSound("menuError");
                        spawnPopUp("Can't use items here!", "maroon");
                    }
                }
                else if (reserveInventoryScript != null && battlefieldScript == null) // in reserve inventory screen, not battle
                {
                    // This branch is only reached when ownerUniqueID > -1 (checked above), so this
                    // test can never be true here.
                    if(ownerUniqueID == -1)
                    {
                        playSound("menuError");
                        spawnPopUp("Must belong to a character to use or equip!", "maroon");
                    }
                    else
                    {
                        reserveInventoryScript.useItem(item, ownerUniqueID);
                    }
                }
            }
            else if (item.useableWith != "Quest" && item.useableWith != "Key" && item.useableWith != "None")
            {
                // equip stuff below!
                if(reserveInventoryScript != null)
                {
                    Logger.Log("   in reserve inventory! prepping to call equipToUnit()");
                    if (!isEquipped)
                    {
                        reserveInventoryScript.equipToUnit(item, this);
                    }
                    else
                    {
                        reserveInventoryScript.unequipFromUnit(item);
                    }
                }
                else if(battlefieldScript != null)
                {
                    Logger.Log("   in battle character screen! isEquipped = " + isEquipped);
                    if (!isEquipped)
                    {
                        battlefieldScript.equipItem(ownerUniqueID, item, this);
                    }
                    else
                    {
                        // Enthralled owners may still equip items in battle but are never allowed
                        // to unequip them.
                        if (!ownerEnthralled)
                        {
                            battlefieldScript.unequipItem(ownerUniqueID, item);
                        }
                        else
                        {
                            Logger.Log("clicked Unequip for item box " + num + ", but can't do that because owner is enthralled");
                            spawnPopUp("Enthralled units can't unequip items!", "maroon");
                            playSound("menuError");
                        }
                    }
                }
                else if (charScreenScript != null)
                {
                    Logger.Log("   in cut scene character screen! isEquipped = " + isEquipped);
                    if (!isEquipped)
                    {
                        charScreenScript.equipItem(item, this);
                    }
                    else
                    {
                        charScreenScript.unequipItem(item);
                    }
                }
            }

            // above, we only call hideOptions if we want to
            if (!(item.useableWith == "Consumable" && alreadyUsedAnItem)) // prevent closing options panel after trying to use a consumable that's already been used this turn
                hideOptions();
        }
        else
        {
            if (reserveInventoryScript != null)
            {
                reserveInventoryScript.setMessageText("Give the item to a character first!");
            }
            else
            {
                spawnPopUp("Must belong to a character to use or equip!", "maroon");
            }
            playSound("menuError");
        }

        // above, we only show the equip symbol if the item is actually equipped - let's do this after the equipping/unequipping actually occurs
        if(eqSymbol != null)
        {
            if (!isEquipped)
            {
                eqSymbol.color = Util.alphaZero;
            }
            else
            {
                eqSymbol.color = Util.whiteBase;
            }
        }
    }

    public void optionsGiveClicked() // in battle, but not when using reserve inventory screen during cut scene, enemy turn, or custom test battle
    {
        // Give to another unit only works in battle. On the reserve screen, only unowned boxes can
        // give, and they move the item into a unit's inventory.
        if (reserveInventoryScript == null && battlefieldScript != null)
        {
            Logger.Log("clicked Give for item box " + num + "; is " + item.itemName + " a personal item? " + item.personalItem);
            if (!item.personalItem)
            {
                if (!ownerEnthralled)
                {
                    // hideOptions runs right after, so the options panel closes while the target
                    // choice is handled by the battlefield.
                    battlefieldScript.giveItem(ownerUniqueID, item); // this will ask the person giving to select a target...
                    hideOptions();
                }
                else
                {
                    Logger.Log("clicked Give for item box " + num + ", but can't give because owner is enthralled");
                    spawnPopUp("Enthralled units can't give items!", "maroon");
                    playSound("menuError");
                }
            }
            else
            {
                Logger.Log("clicked Give for item box " + num + ", but can't give because it's a personal item");
                spawnPopUp("Can't give personal items!", "maroon");
                playSound("menuError");
            }
        }
        else if(ownerUniqueID > -1)
        {
            Logger.Log("clicked Give for item box " + num + ", but can't give because it's in a unit inv box");
            spawnPopUp("Can't give items here!", "maroon");
            playSound("menuError");
        }
        else
        {
            Logger.Log("clicked Give for item box " + num + " in reserve inventory screen; ownerUniqueID = " + ownerUniqueID);
            reserveInventoryScript.giveToUnitInv(item);
        }
    }

    public void optionsDropClicked()
    {
        // literally EVERYONE can drop stuff in battle! only in reserve inventory do characters need to own items to drop them (else it would be lost forever)
        Logger.Log("clicked Drop for item box " + num);
        if(!ownerEnthralled)
        {
            if (!item.personalItem)
            {
                // The order matters. A unit box in battle is checked before the reserve cases. A
                // unit box on the reserve screen stores the item, and an unowned reserve box asks
                // for confirmation before the item is lost.
                if (ownerUniqueID > -1 && reserveInventoryScript == null && battlefieldScript != null) // in battle inventory screen for a unit
                {
                    // The -1, -1 coordinates are passed on to the battlefield's dropItem as they
                    // are.
                    battlefieldScript.dropItem(ownerUniqueID, item, -1, -1); // will drop at temp location off board
                }
                else if (ownerUniqueID > -1 && reserveInventoryScript != null) // in inventory screen for unit from reserve inventory list
                {
                    if(charScreenScript == null)
                    {
                        reserveInventoryScript.dropFromUnitInv(ownerUniqueID, item);
                    }
                    else // a character in a custom map battle (via char screen)
                    {
                        reserveInventoryScript.dropFromCharScreen(ownerUniqueID, item);
                    }
                }
                else if (reserveInventoryScript != null) // in reserve inventory screen
                {
                    if (item.useableWith != "Quest")
                    {
                        reserveInventoryScript.confirmDrop(item);
                    }
                    else
                    {
                        Logger.Log("clicked Drop for item box " + num + ", but can't drop because it's a quest item");
                        spawnPopUp("Can't drop quest items!", "maroon");
                        playSound("menuError");
                    }
                }
            }
            else
            {
                Logger.Log("clicked Drop for item box " + num + ", but can't drop because it's a personal item");
                spawnPopUp("Can't drop personal items!", "maroon");
                playSound("menuError");
            }
        }
        else
        {
            Logger.Log("clicked Drop for item box " + num + ", but can't drop because owner is enthralled");
            spawnPopUp("Enthralled units can't drop items!", "maroon");
            playSound("menuError");
        }
        // The panel always closes, even when the drop was refused and a popup was shown.
        hideOptions();
    }

    public void optionsCancelClicked()
    {
        hideOptions();
    }

    public void hideOptions()
    {
        optionsOpen = false;
        if (charScreenScript != null)
        {
            charScreenScript.flagItemBoxOptionsClosed();
        }
        if(reserveInventoryScript != null)
        {
            reserveInventoryScript.flagItemBoxOptionsClosed();
            reserveInventoryScript.cancelGiveMode(); // just in case, to ensure we never keep Give Mode open somewhere!
        }
        if (itemOptionsCG != null)
        {
            itemOptionsCG.interactable = false;
            itemOptionsCG.blocksRaycasts = false;
            itemOptionsCG.alpha = 0;
        }
        hideUseTooltip();
        hideGiveTooltip();
        hideDropTooltip();
        hideCancelTooltip();
        // Hiding the main tooltip here stops item stats from staying on screen after the panel
        // closes, for example after "Cancel".
        toolTipScript.hide(); // so that after clicking "cancel" no stats remain up
    }

    // options tooltips
    public void showUseTooltip()
    {
        if(useTooltipCG != null) useTooltipCG.alpha = 1;
    }
    public void showGiveTooltip()
    {
        if(giveTooltipCG != null) giveTooltipCG.alpha = 1;
    }
    public void showDropTooltip()
    {
        if(dropTooltipCG != null) dropTooltipCG.alpha = 1;
    }
    public void showCancelTooltip()
    {
        if(cancelTooltipCG != null) cancelTooltipCG.alpha = 1;
    }
    public void hideUseTooltip()
    {
        if(useTooltipCG != null) useTooltipCG.alpha = 0;
    }
    public void hideGiveTooltip()
    {
        if(giveTooltipCG != null) giveTooltipCG.alpha = 0;
    }
    public void hideDropTooltip()
    {
        if(dropTooltipCG != null) dropTooltipCG.alpha = 0;
    }
    public void hideCancelTooltip()
    {
        if(cancelTooltipCG != null) cancelTooltipCG.alpha = 0;
    }
    
    // SFX
    public void playSound(string soundName)
    {
        if(SoundManager.player != null)
        {
            SoundManager.player.playSound(soundName);
        }
    }

    // popups for various purposes
    private void getSpawner()
    {
        // The spawner is created only once, on the first popup, and parented to this box. It is
        // then reused, so repeated messages share one spawner.
        GameObject popupSpawnerTemp = Instantiate(Resources.Load("UI Objects/PopupSpawner"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        popupSpawnerTemp.transform.SetParent(gameObject.transform, false);
        popupSpawner = popupSpawnerTemp.GetComponent<PopupSpawnerScript>();
    }

    public void spawnPopUp(string msg, string color)
    {
        Logger.Log("running spawnPopUp() in ItemBoxScript; msg = " + msg + ", color = " + color);
        if (popupSpawner == null)
        {
            getSpawner();
        }
        popupSpawner.queue(msg, "PopupText", color, 15);
        popupSpawner.startCounter();
    }
}
