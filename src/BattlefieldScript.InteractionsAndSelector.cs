/*
 * Handles the battlefield's unit-to-unit and unit-to-object interactions, plus the keyboard and
 * gamepad selector that drives them. Give, door, use and talk actions follow one pattern. An
 * actions-menu handler first clears every highlight tile. It then acts at once when there is a
 * single target, or places clickable tile objects that call back into the same action. Dropped
 * items go into ItemSack units on a space, and items with limited uses are worn down by
 * degradeItem. The selector is moved, clamped and constrained on the grid, and clickTileAtCoords
 * passes a press to whichever tile lies under it. All of this shares selectedUnit, selectorCoords,
 * selectorConstrainedTo and the per-kind tile object lists, and actions that cannot be taken back
 * clear the undo stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public partial class BattlefieldScript : MonoBehaviour
{
    // Transfers item from one Character to another
    public void transferItemTo(int fromUnit, int toUnit, Item item)
    {
        // Get item
        Logger.Log("clicked GiveTile; running transferItemTo() in BattlefieldScript");
        // Both characters are found by uniqueID. The item is added to the receiver before the
        // giver removes it by itemID, so it is in at least one inventory at every step.
        LoadedCharacter giver = getUnitDataFromUniqueID(fromUnit);
        LoadedCharacter receiver = getUnitDataFromUniqueID(toUnit);
        receiver.inventory.Add(item);
        giver.removeItem(item.itemID);
        playSound("woodKnock");
        // Show popup for character who recieved the item
        List<string> popupParams = new List<string>() { "Got " + item.itemName + "!", "PopUp3D", "yellow" };
        // The popup is attached to the receiver's scene object, found by its index in unitObjects,
        // so the "Got ...!" text shows over the unit that now holds the item.
        int unitObjPos = getUnitObjectPos(toUnit);
        createPopups(new List<List<string>>() { popupParams }, unitObjects[unitObjPos].transform, toUnit);
        // Clean up and show actions menu
        clearGiveTiles();
        controllerScript.clearTooltips();
        controllerScript.fadeTextOverlay();
        controllerScript.showActionsMenu();
        // If giver unit is selected, update actions menu
        if(selectedUnit == fromUnit)
        {
            // The giver's inventory has changed, so its actions menu is rebuilt from its data and
            // the terrain under it. A selected receiver gets no rebuild here.
            int unitSpacePos = getVectorPosFromUniqueID(fromUnit);
            controllerScript.configureActionsMenu(giver, terrain[unitSpacePos]);
        }
        // Check if receiver unit can equip item, and if so, show an autoEquip window
        if(receiver.canEquipItem(item, false, false))
        {
            // The auto-equip prompt appears only when canEquipItem accepts the item for the
            // receiver. Otherwise the item simply stays in the receiver's inventory.
            controllerScript.showAutoEquipYesNoWindow(receiver, item);
        }
        // Clearing the undo stack last means no earlier move can be undone once the item has
        // changed hands.
        clearUndoStack();
    }
    
    // Creates a Door Tile gameObject at atCoords, which when clicked lets the opener open or close that door
    private void placeDoorTile(LoadedCharacter opener, LoadedCharacter doorData, List<int> atCoords)
    {
        Logger.Log("   running placeDoorTile( " + atCoords[0] + " , " + atCoords[1] + " ) in BattlefieldScript");
        // The tile is spawned at the world origin and then parented to the battlefield. The
        // battlefield's rotation is copied before the Translate calls, which move in local space
        // by default, so the offsets below run along the battlefield's own axes.
        GameObject duplicate = (GameObject) Instantiate(Resources.Load("TileDoor"), new Vector3(0, 0, 0), Quaternion.identity);
        duplicate.transform.SetParent(transform);
        duplicate.transform.rotation = transform.rotation;
        // Position based on Y/X grid position, and adjusted by elevation height
        float placeAtX = (atCoords[1] * spaceSize) + spaceOffset;
        float placeAtZ = (atCoords[0] * spaceSize) + spaceOffset;
        // Height is the space's elevation level times elevHeightUnit, plus 0.002, so the tile sits
        // just above that space's surface.
        float placeAtY = (getElevAtCoords(atCoords[0], atCoords[1]) * elevHeightUnit) + 0.002f;
        Logger.Log("      placeAtX = " + placeAtX + " , placeAtY = " + placeAtY + " , placeAtZ = " + placeAtZ);
        duplicate.transform.Translate(Vector3.right * placeAtX);
        duplicate.transform.Translate(Vector3.up * placeAtY);
        // Rows run along the back direction, so a larger row index places the tile further toward
        // negative local Z.
        duplicate.transform.Translate(Vector3.back * placeAtZ);
        // The 90-degree tilt comes after all three translations. If it came earlier, it would turn
        // the axes those Translate calls move along.
        duplicate.transform.Rotate(90f, 0, 0, Space.Self);
        // The tile receives the battlefield, opener, door data and coords, so its own click
        // handler has everything it needs to act.
        duplicate.GetComponent<TileDoorScript>().passData(battlefieldInstance.GetComponent<BattlefieldScript>(), opener, doorData, atCoords);
        // Tracked in doorTileObjects, the list that selectorOverSpace and clickTileAtCoords search
        // by coordinates.
        doorTileObjects.Add(duplicate);
    }
    
    // Called from ActionMenuScript when a Door button has been pressed
    // If only one door unit is passed in, the selected unit opens it directly.
    // If several are passed in, a Door Tile is placed on each door's space so the player can choose which one to open/close
    public void doorButtonClicked(List<LoadedCharacter> doorUnits)
    {
        // A selected unit is required. Without one, or when the list is null, only the error sound
        // plays. An empty list passes both checks and does nothing.
        if(selectedUnit > -1)
        {if(doorUnits != null)
            {Logger.Log("running doorButtonClicked() in BattlefieldScript; doorUnits.Count = " + doorUnits.Count);
                if(doorUnits.Count > 0) // Should always be true
                {
                    // Every kind of highlight tile and reticle is cleared first, so the door
                    // prompt never mixes with leftover move, attack, give, use or talk choices.
                    clearMoveTiles();
                    clearDummyMoveTiles();
                    clearAttackTiles();
                    clearDummyAttackTiles();
                    clearGiveTiles();
                    clearUseTiles();
                    clearTalkTiles();
                    clearDoorTiles();
                    clearReticles();
                    // From here to the end of the block, the local LoadedCharacter named
                    // selectedUnit hides the integer selectedUnit field.
                    LoadedCharacter selectedUnit = getSelectedUnitData();
                    if(doorUnits.Count == 1)
                    {
                        // An empty forceResult makes openDoor toggle the door from its current
                        // state rather than setting a fixed one.
                        openDoor(selectedUnit, doorUnits[0], "");
                    }
                    else if(doorUnits.Count > 1)
                    {
                        foreach(LoadedCharacter door in doorUnits)
                        {
                            // With several doors, each one gets its own door tile on its own
                            // space. The method then returns with the prompt showing and waits for
                            // a tile to be clicked.
                            List<int> newDoorCoords = Util.cloneIntList(door.coords);
                            placeDoorTile(selectedUnit, door, newDoorCoords);
                        }
                        controllerScript.showTextOverlay("Open/close which?");
                        return;
                    }
                }
            }
            else
            {
                playSound("menuError");
                return;
            }
        }
        else
        {
            playSound("menuError");
        }
    }
    
    /// <summary>
    /// Toggles the door with this uniqueID, using the currently selected unit as opener and the
    /// same rules as a single-door button press.
    /// </summary>
    private void activateOpenDoor(int uniqueID)
    {
        LoadedCharacter selectedUnit = getSelectedUnitData();
        LoadedCharacter doorData = getUnitDataFromUniqueID(uniqueID);
        openDoor(selectedUnit, doorData, "");
    }
    
    // Changes a door's moveType between "Closed", "Open" and "Locked".
    // If forceResult is given, the door is set straight to that state.
    // Otherwise a closed door opens, an open door closes, and a locked door opens only if the opener has a Key
    // (which is degraded); without a key the "Locked" status is announced
    // Opener unit faces the door unit
    public void openDoor(LoadedCharacter opener, LoadedCharacter doorData, string forceResult, bool onLoadAction = false)
    {
        Logger.Log("running openDoor() in BattlefieldScript");
        // A null opener only skips the facing step. The direction is worked out from the opener's
        // and the door's [row, column] coords.
        if(opener != null)
        {
            // Opener faces door unit
            faceUnit(getUnitScript(opener.uniqueID), opener.uniqueID, Util.getFacingDirectionFromCoords(opener.coords[0], opener.coords[1], doorData.coords[0], doorData.coords[1]));
        }
        if(doorData != null)
        {
            Logger.Log("   doorData.moveType was " + doorData.moveType + "...");
            UnitScript doorUnitScript = getUnitScript(doorData.uniqueID);
            // forceResult must not be null. An empty string selects the toggle path below; any
            // other value sets the door to that state directly.
            if(forceResult.Length > 0)
            {
                // Forcing the state a door already has does nothing: no sound plays, moveType is
                // unchanged and the undo stack is kept.
                if(forceResult != doorData.moveType)
                {
                    if(forceResult == "Open")
                    {
                        // When onLoadAction is set, the sounds are skipped but setOpen still runs,
                        // so the door's visual state always follows the forced result.
                        if(!onLoadAction)
                        {
                            if(doorData.moveType == "Locked")
                            {
                                    playSound("Door Unlock");
                                    playSound("Door Open");
                            }
                            else if(doorData.moveType == "Closed")
                            {
                                playSound("Door Open");
                            }
                        }
                        doorUnitScript.setOpen(true);
                    }
                    else if(forceResult == "Closed")
                    {
                        // Going from Locked to Closed plays only the unlock sound, and setOpen is
                        // not called in that case.
                        if(doorData.moveType == "Locked")
                        {
                            if(!onLoadAction)
                            {
                                playSound("Door Unlock");
                            }
                        }
                        else if(doorData.moveType == "Open")
                        {
                            if(!onLoadAction)
                            {
                                playSound("Door Close");
                            }
                            doorUnitScript.setOpen(false);
                        }
                    }
                    else if(forceResult == "Locked")
                    {
                        // The lock sound plays for any forced lock. A door that was Open also gets
                        // the close sound and setOpen(false).
                        if(!onLoadAction)
                        {
                            playSound("Door Locked");
                        }
                        if(doorData.moveType == "Open")
                        {
                            if(!onLoadAction)
                            {
                                playSound("Door Close");
                            }
                            doorUnitScript.setOpen(false);
                        }
                    }
                    // moveType holds the door state as one of the strings "Closed", "Open" or
                    // "Locked", the same strings compared throughout this method.
                    doorData.moveType = forceResult;
                    clearUndoStack(); // gotta remember to clear this wherever something isn't supposed to be undone anymore!
                }
            }
            else
            {
                // The toggle path goes Closed to Open and Open to Closed. Locked goes to Open only
                // when the opener holds an item named "Key".
                if(doorData.moveType == "Closed")
                {
                    doorData.moveType = "Open";
                    doorUnitScript.setOpen(true);
                    if(!onLoadAction)
                    {
                        playSound("Door Open");
                    }
                    clearUndoStack();
                }
                else if(doorData.moveType == "Locked")
                {
                    // The opener's inventory is read here, so this branch needs a non-null opener.
                    if(opener.hasItemOfName("Key"))
                    {
                        doorData.moveType = "Open";
                        doorUnitScript.setOpen(true);
                        if(!onLoadAction)
                        {
                            playSound("Keys");
                            playSound("Door Unlock");
                        }
                        // The first key returned by getKeys loses one use. For example, a key with
                        // 1 use left is removed by degradeItem with a "used up!" popup.
                        List<Item> keys = opener.getKeys();
                        degradeItem(opener, keys[0], 1);
                        clearUndoStack();
                    }
                    else
                    {
                        // Without a key, moveType stays "Locked", the status is announced over the
                        // door and the undo stack is left as it was.
                        announceStatus(doorData.uniqueID, "Locked");
                        if(!onLoadAction)
                        {
                            playSound("Door Locked");
                        }
                    }
                }
                else if(doorData.moveType == "Open")
                {
                    doorData.moveType = "Closed";
                    doorUnitScript.setOpen(false);
                    if(!onLoadAction)
                    {
                        playSound("Door Close");
                    }
                    clearUndoStack();
                }
            }
            Logger.Log("   ...and now doorData.moveType = " + doorData.moveType);
            // The "OnDoor" check runs on every call with door data, even when a locked door stayed
            // shut or a forced state matched. The queue is then processed and any "Open/close
            // which?" overlay is hidden.
            controllerScript.checkForDialogue("OnDoor", opener, doorData, doorData.coords);
            controllerScript.checkDialogueQueue();
            controllerScript.hideTextOverlay();
        }
        // Door tiles are removed even when doorData is null, which ends any multi-door prompt.
        clearDoorTiles();
        if(explorationMode && selectedUnit > -1)
        {
            // There might be some movement restrictions based on doors already placed
            // Clear and recalc move tiles
            clearMoveTiles();
            selectNewUnit(selectedUnit, false, true, true); // Don't fade text overlay
        }
    }
    
    // Reduces item uses remaining if it has decaying uses, otherwise does nothing. If the weaponDurability boolean is false,
    // only consumables and keys are degraded
    private void degradeItem(LoadedCharacter unitData, Item itemData, int byAmt)
    {
        Logger.Log("running degradeItem() on " + unitData.getName() + "'s " + itemData.itemName);
        // Only items with usesRemaining above zero are touched. Items at zero or below are never
        // changed here.
        if(itemData != null && itemData.usesRemaining > 0)
        {
            // When Util.weaponDurability is off, only "Consumable" and "Key" items lose uses, and
            // every other item keeps its count.
            if (Util.weaponDurability || itemData.useableWith == "Consumable" || itemData.useableWith == "Key")
            {
                // When the remaining uses would reach zero or below, the item is removed instead
                // of being counted down. For example, usesRemaining 1 with byAmt 1 removes it,
                // while 3 with byAmt 1 leaves 2.
                if(itemData.usesRemaining <= byAmt)
                {
                    // Consumables and keys get their own popup wording and skip the breaking
                    // sound. Every other item shows "broke!" and plays "Weapon Breaking".
                    bool breakItem = true;
                    string popupText = "broke!";
                    if(itemData.useableWith == "Consumable")
                    {
                        popupText = "consumed!";
                        breakItem = false;
                    }
                    else if(itemData.useableWith == "Key")
                    {
                        popupText = "used up!";
                        breakItem = false;
                    }
                    List<string> popupParams = new List<string>() { itemData.itemName + " " + popupText, "PopUp3D", "yellow" };
                    int unitObjPos = getUnitObjectPos(unitData.uniqueID);
                    createPopups(new List<List<string>>() { popupParams }, unitObjects[unitObjPos].transform, unitData.uniqueID);
                    if(breakItem)
                    {
                        playSound("Weapon Breaking");
                    }
                    // The spent item is taken out of the unit's inventory by itemID after its
                    // popup has been created.
                    unitData.removeItem(itemData.itemID);
                }
                else
                {
                    itemData.usesRemaining -= byAmt;
                }
            }
        }
    }
    
    // Called from ActionMenuScript when a Use button has been pressed
    public void useButtonClicked(List<LoadedCharacter> useTriggerUnits)
    {
        // Same guards as doorButtonClicked: a selected unit and a non-null list are required,
        // otherwise the error sound plays. An empty list does nothing.
        if(selectedUnit > -1)
        {
            if(useTriggerUnits != null)
            {
                Logger.Log("running useButtonClicked() in BattlefieldScript; useTriggerUnits.Count = " + useTriggerUnits.Count);
                if(useTriggerUnits.Count > 0) // Should always be true
                {
                    clearMoveTiles();
                    clearDummyMoveTiles();
                    clearAttackTiles();
                    clearDummyAttackTiles();
                    clearGiveTiles();
                    clearUseTiles();
                    clearTalkTiles();
                    clearDoorTiles();
                    clearReticles();
                    // As in doorButtonClicked, this local LoadedCharacter hides the integer
                    // selectedUnit field within the block.
                    LoadedCharacter selectedUnit = getSelectedUnitData();
                    if(useTriggerUnits.Count == 1)
                    {
                        LoadedCharacter triggerUnit = useTriggerUnits[0];
                        // The trigger unit's "Use" and "Use Once" scripts run together, with
                        // dialogue info built from the selected unit and that trigger unit.
                        useTrigger(triggerUnit.getTriggeredScripts(new List<string>() { "Use", "Use Once" }),
                            controllerScript.formatDialogueInfo(new Dialogue(), getSelectedUnitData(), useTriggerUnits[0]));
                        // "Use Once" triggers are removed only after the scripts have run. They
                        // are removed from the unit data looked up by uniqueID, and the actions
                        // menu is refreshed afterwards.
                        if(useTriggerUnits[0].hasTriggerOfType("Use Once"))
                        {
                            Logger.Log("USE ONCE DETECTED. REMOVING USE ONCE TRIGGERS!");
                            getUnitDataFromUniqueID(useTriggerUnits[0].uniqueID).removeTriggers("Use Once");
                            refreshActionsMenu();
                        }
                    }
                    else if(useTriggerUnits.Count > 1)
                    {
                        // Inside this loop, the name useTrigger refers to a LoadedCharacter and
                        // hides the useTrigger method.
                        foreach(LoadedCharacter useTrigger in useTriggerUnits)
                        {
                            List<int> newUseTriggerCoords = Util.cloneIntList(useTrigger.coords);
                            // Each trigger unit gets a use tile on its space. The method returns
                            // with "Use which?" showing until a tile is clicked.
                            placeUseTile(selectedUnit, useTrigger, newUseTriggerCoords);
                        }
                        controllerScript.showTextOverlay("Use which?");
                        return;
                    }
                }
            }
            else
            {
                playSound("menuError");
                return;
            }
        }
        else
        {
            playSound("menuError");
        }
    }
    
    /// <summary>
    /// Runs the same "Use" and "Use Once" scripts as a single-target press. Here "Use Once"
    /// triggers are removed without checking whether any exist, and the actions menu is not
    /// refreshed.
    /// </summary>
    private void activateUseTriggerFor(int uniqueID)
    {
        LoadedCharacter triggeredUnit = getUnitDataFromUniqueID(uniqueID);
        LoadedCharacter triggerUnit = triggeredUnit;
        useTrigger(triggerUnit.getTriggeredScripts(new List<string>() { "Use", "Use Once" }),
            controllerScript.formatDialogueInfo(new Dialogue(), getSelectedUnitData(), triggeredUnit));
        getUnitDataFromUniqueID(triggeredUnit.uniqueID).removeTriggers("Use Once");
    }
    
    // TriggerScripts for a selected Unit passed into the ControllerScript
    public void useTrigger(List<string> triggeredScripts, DialogueInfo triggerScriptInfo)
    {
        Logger.Log("running useTrigger() in BattlefieldScript; triggeredScripts = " + Util.concatenateStringList(triggeredScripts));
        // With no scripts, nobody turns and no used state is toggled, but the undo stack and use
        // tiles are still cleared below.
        if(triggeredScripts.Count > 0)
        {
            LoadedCharacter triggerer = triggerScriptInfo.triggererData;
            LoadedCharacter secondaryChar = triggerScriptInfo.secondaryCharData;
            // The facing turns triggererData toward secondaryCharData, so both must be set in the
            // DialogueInfo and have coords.
            UnitScript unit1 = getUnitScript(triggerer.uniqueID);
            // Face triggered Unit
            faceUnit(unit1, triggerer.uniqueID, Util.getFacingDirectionFromCoords(triggerer.coords[0], triggerer.coords[1], secondaryChar.coords[0], secondaryChar.coords[1]));
            clearUndoStack();
            // Toggle used state for secondary Character
            getUnitScript(secondaryChar.uniqueID).toggleUsed();
            // The scripts run last, after the facing change, the undo clear and the used-state
            // toggle.
            controllerScript.runScripts(triggeredScripts, triggerScriptInfo);
        }
        // These two calls run whether or not any script fired, so even an empty trigger ends the
        // use prompt.
        clearUndoStack();
        clearUseTiles();
    }
    
    // Creates a Use Tile gameObject at atCoords, which when clicked lets the using unit activate the triggered unit's Use triggers
    private void placeUseTile(LoadedCharacter usingUnit, LoadedCharacter triggeredUnit, List<int> atCoords)
    {
        // Same placement steps as placeDoorTile, using the TileUse prefab and the useTileObjects
        // list.
        Logger.Log("   running placeUseTile( " + atCoords[0] + " , " + atCoords[1] + " ) in BattlefieldScript");
        GameObject duplicate = (GameObject) Instantiate(Resources.Load("TileUse"), new Vector3(0, 0, 0), Quaternion.identity);
        duplicate.transform.SetParent(transform);
        duplicate.transform.rotation = transform.rotation;
        // Position based on Y/X grid position, and adjusted by elevation height
        float placeAtX = (atCoords[1] * spaceSize) + spaceOffset;
        float placeAtZ = (atCoords[0] * spaceSize) + spaceOffset;
        float placeAtY = (getElevAtCoords(atCoords[0], atCoords[1]) * elevHeightUnit) + 0.002f;
        Logger.Log("      placeAtX = " + placeAtX + " , placeAtY = " + placeAtY + " , placeAtZ = " + placeAtZ);
        duplicate.transform.Translate(Vector3.right * placeAtX);
        duplicate.transform.Translate(Vector3.up * placeAtY);
        duplicate.transform.Translate(Vector3.back * placeAtZ);
        duplicate.transform.Rotate(90f, 0, 0, Space.Self);
        duplicate.GetComponent<TileUseScript>().passData(battlefieldInstance.GetComponent<BattlefieldScript>(), usingUnit, triggeredUnit, atCoords);
        useTileObjects.Add(duplicate);
    }
    
    // pairsOfViableTalkers: given to this method as a list of pairs of LoadedCharacters, representing all potential talking targets
    // for the selected unit and everyone else on the battlefield, where 0th and 1st position pairs in each sublist are unique
    public void talkButtonClicked(List<List<LoadedCharacter>> pairsOfViableTalkers)
    {
        // Unlike the door and use buttons, this does not require a selected unit. Only a null list
        // plays the error sound, and an empty list does nothing.
        if(pairsOfViableTalkers != null)
        {
            Logger.Log("running pairsOfViableTalkers() in BattlefieldScript; pairsOfViableTalkers.Count = " + pairsOfViableTalkers.Count);
            if(pairsOfViableTalkers.Count > 0) // Should always be true
            {
                clearMoveTiles();
                clearDummyMoveTiles();
                clearAttackTiles();
                clearDummyAttackTiles();
                clearGiveTiles();
                clearUseTiles();
                clearTalkTiles();
                clearDoorTiles();
                clearReticles();
                if(pairsOfViableTalkers.Count == 1)
                {
                    LoadedCharacter talker1 = pairsOfViableTalkers[0][0];
                    LoadedCharacter talker2 = pairsOfViableTalkers[0][1];
                    
                    // The talk location is the coords of the first pair member whose uniqueID
                    // differs from selectedUnit. For example, if the selected unit is pair[0],
                    // pair[1]'s coords are used. If neither member differs, the list stays empty.
                    List<int> talkCoords = new List<int>();
                    foreach(LoadedCharacter possibleTalker in pairsOfViableTalkers[0])
                    {
                        if(possibleTalker.uniqueID != selectedUnit)
                        {
                            talkCoords = possibleTalker.coords;
                            break;
                        }
                    }
                    // A single pair talks at once, in the order the pair was given.
                    talkTo(talker1, talker2, talkCoords);
                }
                else if(pairsOfViableTalkers.Count > 1)
                {
                    // Each pair gets a talk tile on its partner's space, and the method waits for
                    // a click with "Talk to whom?" showing.
                    foreach(List<LoadedCharacter> pair in pairsOfViableTalkers)
                    {
                        LoadedCharacter talker1 = pair[0];
                        LoadedCharacter talker2 = pair[1];

                        List<int> talkCoords = new List<int>();
                        foreach(LoadedCharacter possibleTalker in pair)
                        {
                            if(possibleTalker.uniqueID != selectedUnit)
                            {
                                talkCoords = possibleTalker.coords;
                                break;
                            }
                        }
                        placeTalkTile(talker1, talker2, talkCoords);
                    }
                    controllerScript.showTextOverlay("Talk to whom?");
                }
            }
        }
        else
        {
            playSound("menuError");
        }
    }
    
    // Creates a Talk Tile gameObject at atCoords, which when clicked makes talker1 and talker2 talk to each other
    private void placeTalkTile(LoadedCharacter talker1, LoadedCharacter talker2, List<int> atCoords)
    {
        // Same placement steps as the other tiles, using the TileTalk prefab and the
        // talkTileObjects list. passData here receives battlefieldInstance itself.
        Logger.Log("   running placeTalkTile( " + atCoords[0] + " , " + atCoords[1] + " ) in BattlefieldScript");
        GameObject duplicate = (GameObject) Instantiate(Resources.Load("TileTalk"), new Vector3(0, 0, 0), Quaternion.identity);
        duplicate.transform.SetParent(transform);
        duplicate.transform.rotation = transform.rotation;
        // Position based on Y/X grid position, and adjusted by elevation height
        float placeAtX = (atCoords[1] * spaceSize) + spaceOffset;
        float placeAtZ = (atCoords[0] * spaceSize) + spaceOffset;
        float placeAtY = (getElevAtCoords(atCoords[0], atCoords[1]) * elevHeightUnit) + 0.002f;
        Logger.Log("      placeAtX = " + placeAtX + " , placeAtY = " + placeAtY + " , placeAtZ = " + placeAtZ);
        duplicate.transform.Translate(Vector3.right * placeAtX);
        duplicate.transform.Translate(Vector3.up * placeAtY);
        duplicate.transform.Translate(Vector3.back * placeAtZ);
        duplicate.transform.Rotate(90f, 0, 0, Space.Self);
        duplicate.GetComponent<TileTalkScript>().passData(battlefieldInstance, talker1, talker2, atCoords);
        talkTileObjects.Add(duplicate);
    }
    
    // Gets called when a TileTalk object is clicked or directly from talkButtonClicked. Both units face each other,
    // then an "OnTalk" dialogue check runs between them
    public void talkTo(LoadedCharacter talker1, LoadedCharacter talker2, List<int> coords)
    {
        Logger.Log("running talkTo() in BattlefieldScript; talker1 = " + talker1.uniqueID + " , talker2 = " + talker2.uniqueID);
        // Each unit turns toward the other's coords, so both face each other before the dialogue
        // check runs.
        UnitScript unit1 = getUnitScript(talker1.uniqueID);
        UnitScript unit2 = getUnitScript(talker2.uniqueID);
        faceUnit(unit1, talker1.uniqueID, Util.getFacingDirectionFromCoords(talker1.coords[0], talker1.coords[1], talker2.coords[0], talker2.coords[1]));
        faceUnit(unit2, talker2.uniqueID, Util.getFacingDirectionFromCoords(talker2.coords[0], talker2.coords[1], talker1.coords[0], talker1.coords[1]));
        // coords is passed to the "OnTalk" check as the place where the talk happens.
        controllerScript.checkForDialogue("OnTalk", talker1, talker2, coords);
        controllerScript.checkDialogueQueue();
        // Talk tiles and the "Talk to whom?" overlay are cleared after the dialogue check and
        // queue have run.
        clearTalkTiles();
        controllerScript.hideTextOverlay();
    }
    
    // Creates a new ItemSack at coords (or adds one to an existing ItemSack), updates controllerScript inventory rendering if applicable
    // removes item from Character's inventory rendering and underlying inventory list
    // If dropAtY and dropAtX are specified, they can potentially be used to drop the item on the unit's space or ANOTHER space being overed!
    public void dropItem(int uniqueID, Item item, int dropAtY = -1, int dropAtX = -1)
    {
        Logger.Log("running dropItem() in BattlefieldScript; item = " + item.itemName);
        LoadedCharacter dropper = getUnitDataFromUniqueID(uniqueID);
        bool isEquipped = false;
        bool usedSkillForSkillItem = false;
        int onSpace = 0;
        // If the lookup reports category "Not Found", the equip and skill checks stay false and
        // onSpace stays 0 unless a drop space is given.
        if(dropper.category != "Not Found")
        {
            isEquipped = dropper.isEquipped(item.itemID);
            usedSkillForSkillItem = Util.didCharacterUseItemSkill(dropper, item);
            onSpace = getVectorPosFromCoords(dropper.coords[0], dropper.coords[1]);
        }
        // dropAtY and dropAtX both have to be zero or more to replace the dropper's space. For
        // example, (-1, 4) is ignored.
        if(dropAtY > -1 && dropAtX > -1)
        {
            onSpace = getVectorPosFromCoords(dropAtY, dropAtX);
        }
        // The drop is refused only when both hold: the item is equipped and
        // didCharacterUseItemSkill reports that its skill was used. Either one alone still allows
        // the drop.
        if(!usedSkillForSkillItem || !isEquipped)
        {
            clearUndoStack();
            controllerScript.incrementScoreStat("Sacks Dropped", 1, dropper.unitArmy);
            LoadedCharacter itemSack = null;
            // itemInSack holds only the dropped item. It is passed as the second character to the
            // "OnDrop" check, so that check sees this item rather than the whole sack.
            LoadedCharacter itemInSack = new LoadedCharacter();
            itemInSack.inventory = new List<Item>();
            if(isItemSackOnSpace(onSpace))
            {
                // An existing sack gets the item appended. The index from itemSackOnSpace is
                // checked against the unit list on that space before it is used.
                int posOnSpace = itemSackOnSpace(onSpace);
                Logger.Log("   found existing item sack; posOnSpace = " + posOnSpace);
                if(posOnSpace > -1 && posOnSpace < units[onSpace].Count)
                {
                    units[onSpace][posOnSpace].inventory.Add(item);
                    itemSack = units[onSpace][posOnSpace];
                    Logger.Log("   adding item " + item.itemName + "; sack inventory count is now " + itemSack.inventory.Count);
                }
            }
            else // Item added to empty space
            {
                List<int> sackCoords = getCoordsFromVectorPos(onSpace);
                // With no sack on the space, a new ItemSack unit is created at its coords and
                // given a one-item inventory built by cloneListOfItems.
                int sackUniqueID = createUnitOfType(sackCoords[0], sackCoords[1], 99, "None", "ItemSack", null, null, null, true);
                itemSack = getUnitDataFromUniqueID(sackUniqueID);
                itemSack.inventory = Util.cloneListOfItems(new List<Item>() { item });
                Logger.Log("   created new item sack; sack inventory count is " + itemSack.inventory.Count);
            }
            itemInSack.inventory = Util.cloneListOfItems(new List<Item>() { item });
            playSound("Grab");
            // The item is removed from the dropper only after it has been placed in a sack.
            dropper.removeItem(item.itemID);
            bool dropTriggerFound = controllerScript.checkForDialogue("OnDrop", dropper, itemInSack, getCoordsFromVectorPos(onSpace));
            controllerScript.clearTooltips();
            controllerScript.updateCharacterScreen(dropper);
            if(selectedUnit == uniqueID)
            {
                // The actions menu uses the terrain at onSpace, which is the drop target when
                // dropAtY and dropAtX were given.
                controllerScript.configureActionsMenu(dropper, terrain[onSpace]);
                controllerScript.reddenGrabButton(false);
            }
            if(Util.usingGamepad)
            {
                // With a gamepad, focus moves to the "Back" menu after every successful drop.
                controllerScript.switchToMenu("Back");
            }
            if(dropTriggerFound)
            {
                // Hack! Checking right away while an item is being removed from a player's inventory throws off the queue
                StartCoroutine(waitToCheckDialogueQueue(1));
            }
        }
        else
        {
            Logger.Log("   can't drop an equipped item after using a skill it grants!");
            playSound("menuError");
        }
    }
    
    public void rotateUnit(bool clockwise, int uniqueID)
    {
        // Ignored while paused, while isComputerBrainActive is true, or for a negative uniqueID.
        if(!gamePaused && !isComputerBrainActive() && uniqueID > -1)
        {
            UnitScript unitScript = getUnitScript(uniqueID);
            // The new facing comes from Util.getTurnedFacing applied to the unit's current facing,
            // and is set through faceUnit.
            string turnedFacing = Util.getTurnedFacing(unitScript.facing, clockwise);
            faceUnit(unitScript, uniqueID, turnedFacing);
        }
    }
    
    // A mouse movement began running over a BattleSpace at a given position in the terrain list, though player can be in middle of choosing the path they
    // with to walk from a Unit that was already selected. If showTerrainInspector bool is true, the terrain inspector is updated
    // with the terrain of this space, its coordinates and any bridge elevation on it
    public void overTile(int spacePos)
    {
        // Hovering outside the move tiles clears the drawn path, even while dialogue is active.
        if(moveTileObjects.Count > 0 && !isMoveTileSpace(spacePos))
        {
            clearMovePath();
        }
        if(!controllerScript.isDialogueActive())
        {
            // During deployment, the selector only follows the pointer onto spaces holding a
            // deployment tile. Other spaces are ignored.
            if(inDeployment)
            {
                if(isDeploymentTileOnSpace(spacePos))
                {
                    positionSelector(spacePos);
                }
            }
            else if(controllerScript.isTurnInitiated())
            {
                // The inspector needs spacePos inside terrain, and it is skipped during combat or
                // while the computer brain is active.
                if(showTerrainInspector && !inCombat && !isComputerBrainActive() && spacePos > -1 && spacePos < terrain.Count)
                {
                    controllerScript.updateTerrainInspector(terrain[spacePos], getCoordsFromVectorPos(spacePos), getBridgeElevOnSpace(spacePos));
                }
                // Once the turn has started, tooltips are cleared on every hover before any new
                // one can be shown.
                controllerScript.clearTooltips();
                if(!inCombat && !isComputerBrainActive())
                {
                    positionSelector(spacePos);
                    
                    // When using a gamepad, show a tooltip for the top unit on this space
                    if(Util.usingGamepad && isUnitOnSpace(-1, spacePos))
                    {
                        LoadedCharacter overTarget = getTopTargetDataOnSpace(spacePos);
                        if(overTarget != null && shouldShowCharTooltip(overTarget, spacePos))
                        {
                            // Bridges never get a character tooltip from this gamepad hover.
                            if(overTarget.category != "bridge")
                            {
                                showCharTooltip(overTarget, spacePos);
                            }
                        }
                    }
                }
            }
        }
    }
    
    public void overCoords(int atY, int atX)
    {
        // Converts [row, column] to the terrain list position, then handles it as a hover.
        overTile(getVectorPosFromCoords(atY, atX));
    }
    
    public void selectCurrSpace()
    {
        Logger.Log("running selectCurrSpace() in BattlefieldScript; current selectorCoords = " + selectorCoords[0] + "," + selectorCoords[1]);
        // With fog of war on, pressing on a fog-covered space does nothing at all.
        int currSpacePos = getVectorPosFromCoords(selectorCoords[0], selectorCoords[1]);
        bool unseenEnemyPresent = false;
        if(fogOfWarOn)
        {
            unseenEnemyPresent = terrain[currSpacePos].fogCovered;
        }
        if(!unseenEnemyPresent)
        {
            // Tiles take priority over units. Only when no tile is clicked is the top unit on the
            // space selected, and with no unit either, focus moves to the End Turn button of the
            // Actions Bar.
            if(!clickTileAtCoords(selectorCoords[0], selectorCoords[1]))
            {
                Logger.Log("   no tile found at " + selectorCoords[0] + "," + selectorCoords[1] + "; checking for units");
                // If no tile found at selector position, check for any units that might be on that space (top target)
                LoadedCharacter alphaTargetOnSpace = getTopTargetDataAtCoords(selectorCoords[0], selectorCoords[1]);
                if(alphaTargetOnSpace != null)
                {
                    selectNewUnit(alphaTargetOnSpace.uniqueID, false, false, true);
                    return;
                }
                controllerScript.switchToMenu("Actions Bar", "End Turn Button");
            }
        }
    }
    
    public void charScreenForSpace()
    {
        Logger.Log("running charScreenForSpace() in BattlefieldScript; current selectorCoords = " + selectorCoords[0] + "," + selectorCoords[1]);
        // Same fog rule as selectCurrSpace. A visible space with a unit opens that unit's
        // character screen; otherwise nothing happens.
        int currSpacePos = getVectorPosFromCoords(selectorCoords[0], selectorCoords[1]);
        bool unseenEnemyPresent = false;
        if(fogOfWarOn)
        {
            unseenEnemyPresent = terrain[currSpacePos].fogCovered;
        }
        if(!unseenEnemyPresent)
        {
            LoadedCharacter alphaTargetOnSpace = getTopTargetDataAtCoords(selectorCoords[0], selectorCoords[1]);
            if(alphaTargetOnSpace != null)
            {
                controllerScript.createCharScreen(alphaTargetOnSpace);
            }
        }
    }
    
    public void refreshSelector()
    {
        // Re-shows the display of whichever tile lies under the selector's position
        selectorOverSpace(selectorCoords[0], selectorCoords[1]);
    }
    
    public void selectorOverSpace(int atY, int atX)
    {
        // Move and attack lookups read selectorCoords directly, while the other tile kinds use atY
        // and atX. Both callers in this code pass selectorCoords, so they agree.
        if(moveTileObjects.Count > 0)
        {
            int selectedTileGO = moveTileAt(selectorCoords[0], selectorCoords[1]);
            if(selectedTileGO > -1)
            {
                // If the automatically selected tile is within the move tiles
                // and the path is being contemplated, clear paths and show its info
                for(int i = 0; i < moveTileObjects.Count; i++)
                {
                    moveTileObjects[i].GetComponent<TileMoverScript>().clearTile();
                }
                clearMovePath();
                moveTileObjects[selectedTileGO].GetComponent<TileMoverScript>().moveTileDisplay();
            }
        }
        if(attackTileObjects.Count > 0)
        {
            int selectedTileGO = attackTileAt(selectorCoords[0], selectorCoords[1]);
            if(selectedTileGO > -1)
            {
                // mouseOffUnit and clearReticles run first, so only the hovered attack tile's
                // reticle is shown.
                mouseOffUnit();
                clearReticles();
                attackTileObjects[selectedTileGO].GetComponent<TileAttackScript>().reticleDisplay();
            }
        }
        // Each of the following tile kinds clears reticles before showing its own. If tiles of
        // several kinds share a space, the last kind checked keeps its reticle.
        if(giveTileObjects.Count > 0)
        {
            int selectedTileGO = giveTileAt(atY, atX);
            if(selectedTileGO > -1)
            {
                clearReticles();
                giveTileObjects[selectedTileGO].GetComponent<TileGiveScript>().reticleDisplay();
            }
        }
        if(talkTileObjects.Count > 0)
        {
            int selectedTileGO = talkTileAt(atY, atX);
            if(selectedTileGO > -1)
            {
                clearReticles();
                talkTileObjects[selectedTileGO].GetComponent<TileTalkScript>().reticleDisplay();
            }
        }
        if(useTileObjects.Count > 0)
        {
            int selectedTileGO = useTileAt(atY, atX);
            if(selectedTileGO > -1)
            {
                clearReticles();
                useTileObjects[selectedTileGO].GetComponent<TileUseScript>().reticleDisplay();
            }
        }
        if(doorTileObjects.Count > 0)
        {
            int selectedTileGO = doorTileAt(atY, atX);
            if(selectedTileGO > -1)
            {
                clearReticles();
                doorTileObjects[selectedTileGO].GetComponent<TileDoorScript>().reticleDisplay();
            }
        }
    }
    
    public bool clickTileAtCoords(int atY, int atX)
    {
        // Tile kinds are tried in a fixed order: deployment (only during deployment), move,
        // attack, give, talk, use, then door. Only the first hit is clicked, and the return value
        // says whether any tile was found.
        bool clickedCurrent = false;
        int tileAt = -1;
        if(inDeployment)
        {
            tileAt = deploymentTileAt(atY, atX);
            if(tileAt > -1)
            {
                clickedCurrent = true;
                deploymentTileClicked(tileAt);
            }
        }
        if(!clickedCurrent && moveTileObjects.Count > 0)
        {
            tileAt = moveTileAt(atY, atX);
            if(tileAt > -1)
            {
                clickedCurrent = true;
                moveTileObjects[tileAt].GetComponent<TileMoverScript>().moveTileClicked(false, true);
            }
        }
        if(!clickedCurrent && attackTileObjects.Count > 0)
        {
            tileAt = attackTileAt(atY, atX);
            if(tileAt > -1)
            {
                clickedCurrent = true;
                attackTileObjects[tileAt].GetComponent<TileAttackScript>().attackTileClicked();
            }
        }
        if(!clickedCurrent && giveTileObjects.Count > 0)
        {
            tileAt = giveTileAt(atY, atX);
            if(tileAt > -1)
            {
                clickedCurrent = true;
                giveTileObjects[tileAt].GetComponent<TileGiveScript>().tileClicked();
            }
        }
        if(!clickedCurrent && talkTileObjects.Count > 0)
        {
            tileAt = talkTileAt(atY, atX);
            if(tileAt > -1)
            {
                clickedCurrent = true;
                talkTileObjects[tileAt].GetComponent<TileTalkScript>().tileClicked();
            }
        }
        if(!clickedCurrent && useTileObjects.Count > 0)
        {
            tileAt = useTileAt(atY, atX);
            if(tileAt > -1)
            {
                clickedCurrent = true;
                useTileObjects[tileAt].GetComponent<TileUseScript>().tileClicked();
            }
        }
        if(!clickedCurrent && doorTileObjects.Count > 0)
        {
            tileAt = doorTileAt(atY, atX);
            if(tileAt > -1)
            {
                clickedCurrent = true;
                doorTileObjects[tileAt].GetComponent<TileDoorScript>().tileClicked();
            }
        }
        return clickedCurrent;
    }
    
    // Expects either -1, 0, or 1
    public void moveSelector(float byY, float byX)
    {
        // The inputs are rounded to whole steps and the result is clamped to the grid. For
        // example, from [0,5] with byY -1 the row stays 0.
        int newCoordY = selectorCoords[0] + Util.roundToInt(byY);
        int newCoordX = selectorCoords[1] + Util.roundToInt(byX);
        if(newCoordY < 0)
        {
            newCoordY = 0;
        }
        if(newCoordY > bFieldHeight-1)
        {
            newCoordY = bFieldHeight-1;
        }
        if(newCoordX < 0)
        {
            newCoordX = 0;
        }
        if(newCoordX > bFieldWidth-1)
        {
            newCoordX = bFieldWidth-1;
        }
        Logger.Log("running moveSelector() in BattlefieldScript; current selectorCoords = " + selectorCoords[0] + "," + selectorCoords[1]
            + "; new coords = " + newCoordY + "," + newCoordX);
        // When selectorConstrainedTo holds spaces, currPos becomes the index of the current
        // selector coords in that list, or 0 if they are not in it.
        if(selectorConstrainedTo.Count > 0)
        {
            int currPos = 0;
            for(int i = 0; i < selectorConstrainedTo.Count; i++)
            {
                if(selectorCoords[0] == selectorConstrainedTo[i][0] && selectorCoords[1] == selectorConstrainedTo[i][1])
                {
                    currPos = i;
                    break;
                }
            }
            Logger.Log("   ...but selectorConstrainedTo.Count = " + selectorConstrainedTo.Count + " specific spaces! currPos = " + currPos);
            // Only a move that leaves the allowed set is redirected. A move onto an allowed space
            // goes through as computed.
            if(!Util.areCoordsInList(selectorConstrainedTo, new List<int>() { newCoordY, newCoordX }))
            {
                if(!inDeployment)
                {
                    // If not constrained to deployment zone, cycle forward or backward depending on which button was pressed to make
                    // the point constrain
                    int stepValue = 1;
                    // Any negative input steps backward through the list, otherwise forward. For
                    // example, with 4 allowed spaces and currPos 0, an up or left press moves to
                    // index 3.
                    if(byY < 0 || byX < 0)
                    {
                        stepValue = -1;
                    }
                    List<int> movedCoords = cycleThroughCoords(selectorConstrainedTo, currPos, stepValue);
                    newCoordY = movedCoords[0];
                    newCoordX = movedCoords[1];
                }
                else // Skip to closest index of deployment zone
                {
                    // During deployment, the move snaps to the allowed space nearest the new
                    // coords by getDistBetweenCoords, skipping distance 0. Scanning from the end
                    // with a strict comparison means a tie goes to the higher index.
                    int lowestDistToReticle = 999;
                    int closestConstraint = -1;
                    for(int i = selectorConstrainedTo.Count-1; i >= 0; i--)
                    {
                        int distFromReticle = Util.getDistBetweenCoords(newCoordY, newCoordX, selectorConstrainedTo[i][0], selectorConstrainedTo[i][1]);
                        if(distFromReticle > 0 && distFromReticle < lowestDistToReticle)
                        {
                            closestConstraint = i;
                            lowestDistToReticle = distFromReticle;
                        }
                    }
                    if(closestConstraint > -1)
                    {
                        newCoordY = selectorConstrainedTo[closestConstraint][0];
                        newCoordX = selectorConstrainedTo[closestConstraint][1];
                    }
                }
            }
        } // If the selector move constraint is in place, and therefore the new coords are within the constrainment, or the constrint is not needed at all...
        // The new coords go through overCoords, which hands them to overTile. The calls that
        // follow read selectorCoords rather than newCoordY and newCoordX.
        overCoords(newCoordY, newCoordX);
        selectorOverSpace(selectorCoords[0], selectorCoords[1]);
        // The camera pans to the selector's space at that space's elevation. The tick sound plays
        // on every call, even when clamping left the selector where it was.
        panCamToCoords(selectorCoords, getElevAtCoords(selectorCoords[0], selectorCoords[1]));
        playSound("menuTick");
    }
    
    // cycles forward or backward depending on whether stepValue is positive or not and returns the coordinates
    // it called up. used with keyboards or joysticks to continuously step through some set of spaces or targets
    // currently selectable. 
    private List<int> cycleThroughCoords(List<List<int>> listOfCoords, int currPos = 0, int stepValue = 1)
    {
        Logger.Log("running cycleThroughCoords() in BattlefieldScript; listOfCoords.Count = " + listOfCoords.Count);
        List<int> newCoords = new List<int>();
        // An empty list gives an empty result. moveSelector only calls this with a non-empty
        // constraint list before reading [0] and [1].
        if(listOfCoords.Count > 0)
        {
            // An out-of-range step snaps to the other end instead of wrapping by the excess. With
            // 4 entries, 3 + 1 gives 0, 0 - 1 gives 3, and 3 + 2 also gives 0.
            currPos += stepValue;
            if(currPos < 0)
            {
                currPos = listOfCoords.Count-1;
            }
            else if(currPos >= listOfCoords.Count)
            {
                currPos = 0;
            }
            newCoords = Util.cloneIntList(listOfCoords[currPos]);
            if(newCoords.Count > 1)
            {
                Logger.Log("nextCoords = " + newCoords[0] + "," + newCoords[1]);
            }
        }
        return newCoords;
    }
    
    public void triggerAutoAttackOnSelectedSpace()
    {
        Logger.Log("running triggerAutoAttackOnSelectedSpace() in BattlefieldScript");
        // Selects the top target under the selector, passing selectNewUnit a fifth true argument
        // that selectCurrSpace does not pass. An empty space does nothing.
        LoadedCharacter target = getTopTargetDataAtCoords(selectorCoords[0], selectorCoords[1]);
        if(target != null)
        {
            selectNewUnit(target.uniqueID, false, false, true, true);
        }
    }
}
