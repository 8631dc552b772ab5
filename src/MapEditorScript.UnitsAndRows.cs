using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using System.Linq;

// MapEditorScript holds information about all of the tiles, units, and lighting fixtures comprising a map (currently in progress), and operates much of the editor's input functionality

public partial class MapEditorScript : MonoBehaviour {

    ///////////////////////////////////////////////////////////////////////////////////////////  CREATE / REMOVE OBJECTS METHODS  ///////////////////////////////////////////////////////////////////////////////////////////////

    // assuming all preceding data has been cleared, create the new unit object on the map
    public int createUnit(int spacePos, int forPlayer, string ofColor, string facing, string tags, string triggers, LoadedCharacter unitData, string addToInv) {

        // Stays -1 unless the unit is recorded in units, so callers can use -1 to mean "not
        // placed": null data, coordinates off the map, or a spacePos outside units all return -1.
        int newUniqueID = -1;

        if (unitData != null) {

            List<int> coordsFrom = getCoordsFromVectorPos(spacePos);

            int x = coordsFrom[0];
            int z = coordsFrom[1];

            Logger.Log(">> running createUnit() in MapEditorScript; " + unitData.category + ", unit " + unitData.uniqueID + ": " + unitData.getName() + " the " + ofColor + ", " + unitData.charClass + " at " + x + " , " + z + ", army #" + unitData.unitArmy);

            // x is the row (limited by mapHeight) and z is the column (limited by mapWidth).
            if (x >= 0 && x < mapHeight && z >= 0 && z < mapWidth) {

                if (tags != null) {
                    Logger.Log("   adding tags to " + unitData.getName() + ": " + tags);
                    unitData.addTags(tags, -1);
                }

                if (triggers != null) {
                    unitData.addTriggers(triggers);
                }

                // addToInv is a '/'-separated item list, and an item carrying the "[E]" marker is
                // equipped once it is added. For example "A[E]/B" adds A and B and equips A.
                // Empty, null and "None" all mean no items.
                if (addToInv != null && addToInv != "" && addToInv != "None") {
                    List<string> items = Util.splitString(addToInv, '/');
                    foreach (string item in items) {
                        string tempItem = item;
                        bool eqIt = false;
                        if (tempItem.Contains("[E]")) {
                            eqIt = true;
                            // The marker is stripped before generation so that ItemGen receives
                            // only the item name.
                            tempItem = item.Replace("[E]","");
                        }
                        Item newItem = ItemGen.generateItem(tempItem,"",-1,null);
                        unitData.inventory.Add(newItem);
                        if (eqIt) {
                            // The item must already be in the inventory before it is marked
                            // equipped, because it is looked up by its itemID.
                            unitData.markItemEquipped(newItem.itemID);
                        }
                    }
                }

                // above will be data used to create this unit's record on (and rendering from) the master list

                //place sprite in its set position and orientation

                GameObject newUnitObject = Instantiate(Resources.Load("Unit"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
                unitObjects.Add(newUnitObject);
                newUnitObject.transform.parent = transform;
                // The unit takes the map's rotation, so its sprite lines up with the rotated grid.
                newUnitObject.transform.rotation = transform.rotation;
                UnitScript newUnitObjectUI = newUnitObject.GetComponent<UnitScript>();
                newUnitObjectUI.passData(gameObject,spaceSize,elevHeightUnit,unitData.uniqueID,unitData.getName(),unitData.is3D,unitData.swayStr,unitData.category,unitData.spriteSet,facing,unitData.defaultSkillAnim,ofColor,unitData.moveType,unitData.moveSound,unitData.emitsSmoke);
                // A unit with its own light skips the map-wide tint.
                if (unitData.selfLight != null) {
                    newUnitObjectUI.selfLight(unitData.selfLight,unitData.selfLightAnim);
                } else {
                    newUnitObjectUI.applyTint(lightingTint);
                }

                if (spacePos > -1 && spacePos < units.Count) {
                    // add unit data to record

                    unitData.coords = new List<int> {0,0,0};

                    unitData.coords[0] = x;
                    unitData.coords[1] = z;
                    unitData.coords[2] = terrain[spacePos].elevation;

                    // Flying units are never recorded below height 0, even over a sunken tile.
                    if (unitData.coords[2] < 0 && unitData.moveType == "Flying") {
                        unitData.coords[2] = 0;
                    }

                    if (unitData.category == "bridge") {
                        // A bridge over liquid or void sits one step above the tile's elevation.
                        // On solid ground it stays at the tile's elevation.
                        if (terrain[spacePos].phase == "liquid" || terrain[spacePos].phase == "void") {
                            unitData.coords[2] += 1;
                        }
                        // Elev tag operations run in tag order after the liquid/void raise, so
                        // each one works on the already raised height.
                        if (unitData.hasTag("Elev","","",false)) {
                            Logger.Log("     bridge has Elev tag! updating height coord to operations in tag");
                            List<UnitTag> temp = unitData.getTags("Elev","","",false);
                            for (int a = 0; a < temp.Count; a++) {
                                for (int b = 0; b < temp[a].operations.Count; b++) {
                                    Logger.Log("       elev operation: " + temp[a].operations[b]);
                                    unitData.coords[2] = Util.operate(temp[a].operations[b],unitData.coords[2]);
                                }
                            }
                            Logger.Log("     !- new bridge height coord: " + unitData.coords[2]);
                        }
                    }

                    unitData.facing = facing;
                    unitData.unitArmy = forPlayer;
                    
                    if (unitData.category == "character") {
                        unitData.applyEqEffects(false); //needs to happen before skills are applied
                    }

                    List<LoadedCharacter> temp2 = units[spacePos];
                    temp2.Add(unitData);
                    // Units on the same space stack in this list in the order they were added.
                    // Later lookups rely on that order.
                    units[spacePos] = temp2;

                    newUniqueID = unitData.uniqueID;

                }

                // paintID is stored as the unit's loadID. Spawn turn 0 overwrites any earlier
                // value, because only -1 means "leave unchanged".
                addExtraDataForUnit(unitData.uniqueID,paintID,0,null,null,addToInv);

                // Placement uses x and z directly instead of the recorded coords.
                placeUnitObjectAtCoords(unitData,new List<int> {x,z},facing); 

            }
        } else {
            Logger.Log("ERROR running createUnit() in MapEditorScript; unitData = null");
        }

        return newUniqueID;

    } // end createUnit()

    /// <summary>
    /// Merges into the existing record for this uniqueID, or creates one. A null argument or a
    /// spawnTurn of -1 leaves that field as it was, so repeated calls only overwrite what they
    /// pass.
    /// </summary>
    void addExtraDataForUnit(int uniqueID, string loadID, int spawnTurn, string tags, string triggers, string inventory) {
        if (unitExtraData.ContainsKey(uniqueID)) {
            if (loadID != null) {
                unitExtraData[uniqueID].loadID = loadID;
            }
            if (spawnTurn > -1) {
                unitExtraData[uniqueID].spawnTurn = spawnTurn;
            }
            if (tags != null) {
                unitExtraData[uniqueID].bonusTags = tags;
            }
            if (triggers != null) {
                unitExtraData[uniqueID].bonusTriggers = triggers;
            }
            if (inventory != null) {
                unitExtraData[uniqueID].bonusInv = inventory;
            }
        } else {
            ExtraUnitData euData = new ExtraUnitData();
            if (loadID != null) {
                euData.loadID = loadID;
            }
            if (spawnTurn > -1) {
                euData.spawnTurn = spawnTurn;
            }
            if (tags != null) {
                euData.bonusTags = tags;
            }
            if (triggers != null) {
                euData.bonusTriggers = triggers;
            }
            if (inventory != null) {
                euData.bonusInv = inventory;
            }
            unitExtraData.Add(uniqueID,euData);
        }
    }

    // remove unit object related to that uniqueID and delete data from lists
    void removeUnit(int uniqueID) {

        Logger.Log("running removeUnit( " + uniqueID + " ) in MapEditorScript");
        // The scene object and the data record are found separately. One can be missing without
        // stopping removal of the other.
        int unitObjectPos = getUnitObjectPos(uniqueID);
        if (unitObjectPos > -1 && unitObjectPos < unitObjects.Count) {
            Destroy(unitObjects[unitObjectPos]);
            unitObjects.RemoveAt(unitObjectPos);
        } else {
            Logger.Log("   ERROR: cannot remove unit " + uniqueID + " unit object; unitObjectsPos " + unitObjectPos + " is out of range!");
        }

        // Removing a key that is absent does nothing, so this step is harmless when there is no
        // extra data.
        unitExtraData.Remove(uniqueID);

        // The space must be looked up before the unit is removed from units, since the lookup
        // scans units.
        int removedUnitPos = getVectorPosFromUniqueID(uniqueID);
        int posOnSpace = getUnitFromUnitsSpace(removedUnitPos,uniqueID);

        if (removedUnitPos > -1) {
            if (removedUnitPos < units.Count) {
                if (posOnSpace > -1) {
                    if (posOnSpace < units[removedUnitPos].Count) {
                        units[removedUnitPos].RemoveAt(posOnSpace);
                    } else {
                        Logger.Log("   ERROR: cannot remove unit " + uniqueID + " from units; posOnSpace " + posOnSpace + " is out of range!");
                    }
                } else {
                    Logger.Log("   ERROR: cannot remove unit " + uniqueID + " from units; posOnSpace " + posOnSpace + " is out of range!");
                }
            } else {
                Logger.Log("   ERROR: cannot remove unit " + uniqueID + " from units; removedUnitPos " + removedUnitPos + " is out of range!");
            }
        } else {
            Logger.Log("   ERROR: cannot remove unit " + uniqueID + " from units; removedUnitPos " + removedUnitPos + " is out of range!");
        }

        clearTooltips(); // clear tooltips in case the deleted unit/object has one (there won't be a moustOverUnit() to do this, because the mouse likely isn't touching the unit/tile)
        
    } // end removeUnit()

    ///////////////////////////////////////////////////////////////////////////////////////////  MOUSE OVER/CLICKED OBJECTS METHODS  ///////////////////////////////////////////////////////////////////////////////////////////////

    public void rightClickUnit(int uniqueID, string category) {
        // Rotation is ignored while the camera is locked or the properties window is taking input.
        if (!cameraLocked && !unitPropertiesWindowCG.interactable) {
            LoadedCharacter unitData = getUnitDataFromUniqueID(uniqueID);
            rotateUnit(unitData);
        }
    }

    void rotateUnit(LoadedCharacter unitData) {
        Logger.Log("   updating " + unitData.getName() + "'s rotation!");
        // The undo snapshot clones the unit before its facing changes, so undo restores the old
        // facing.
        addUndoInfo("Unit Properties", -1, null, Util.cloneUnit(unitData), getExtraData(unitData.uniqueID), null);
        // Holding shift turns the unit the other way.
        string newfacing = Util.getTurnedFacing(unitData.facing,!shiftPressed);
        unitData.facing = newfacing;
        // Passing null coords repositions the unit in place and changes only its facing.
        placeUnitObjectAtCoords(unitData,null,newfacing);
        unsavedChanges = true;
    }

    // called by unit clicker
    public void clickedUnit(int whichUnitUniqueID) {
        
        if (!cameraLocked) {

            Logger.Log("running clickedUnit() in MapEditorScript; whichUnitUniqueID = " + whichUnitUniqueID);

            if (whichUnitUniqueID > -1) {
                int spacePos = getVectorPosFromUniqueID(whichUnitUniqueID); // find unit on map from uniqueID

                // In the edit modes a click selects what is on the space. In the other modes it
                // paints first, and only falls through to these branches when overTile reports
                // that nothing was painted.
                if (mode == "Edit Unit") { // if selected through unit properties editor

                    LoadedCharacter unitData = getTopUnitDataOnSpace(spacePos);
                    // getTopUnitDataOnSpace prefers characters, so the window opens for a
                    // character whenever one stands on the space.
                    if (unitData.category == "character") {
                        showUnitPropertiesWindow(unitData,spacePos); // clear any existing UI components; this will always be the unit selected when we click on the unit object, for single unit mode
                    } else {
                        draggingMouse = true;
                        overTile(spacePos); // check the space the object/bridge is on to display
                    }
                    

                } else if (mode == "Edit Obj") { // if selected through object properties editor

                    LoadedCharacter unitData = getUnitOfCategoryOnSpace(spacePos,"object",-1);
                    // Objects take priority over bridges. A bridge is only chosen when no object
                    // is on the space.
                    if (unitData.category == "Not Found") {
                        unitData = getUnitOfCategoryOnSpace(spacePos,"bridge",-1);
                    }

                    if (unitData.category != "Not Found") { // check for any object on that space
                        showUnitPropertiesWindow(unitData,spacePos); // clear any existing UI components; this will always be the unit selected when we click on the unit object, for single unit mode
                    } else {
                        draggingMouse = true;
                    }
                        
                } else if (!overTile(spacePos)) { // update the space the unit is on with any selected tile, then pivot to the object mode they were on

                    if (mode == "New Unit") {
                        draggingMouse = true;
                        overTile(spacePos);
                    } else if (mode == "New Obj") {
                        LoadedCharacter unitData = getUnitOfCategoryOnSpace(spacePos,"object",-1);
                        if (unitData.category == "Not Found") {
                            unitData = getUnitOfCategoryOnSpace(spacePos,"bridge",-1);
                        }
                        Logger.Log("   in New Obj mode; object already on space? result:" + unitData.category);
                        if (unitData.category != "Not Found") { // check for any object on that space
                            
                            bool allowedNew = false;

                            // An object may be painted onto a space that holds a bridge, and a
                            // bridge onto a space that holds an object if no bridge is there yet.
                            // Any other click on an occupied space opens its properties instead.
                            if (unitData.category == "bridge") {
                                if (paintID != "" && (pullUnitFromLibrary(paintID,false).category == "object")) {
                                    allowedNew = true;
                                }
                            } else {
                                if (paintID != "" && (pullUnitFromLibrary(paintID,false).category == "bridge") && !isBridgeOnSpace(spacePos)) {
                                    allowedNew = true;
                                }
                            }

                            if (allowedNew) {
                                draggingMouse = true;
                                overTile(spacePos);
                            } else {
                                showUnitPropertiesWindow(unitData,spacePos); // clear any existing UI components; this will always be the unit selected when we click on the unit object, for single unit mode
                            }

                        } else {
                            draggingMouse = true;
                            overTile(spacePos);
                        }

                    } else if (mode.Contains("Row") || mode.Contains("Column")) {
                        clickTile(spacePos);
                    } else { // otherwise, just drag it what the current pivot actually is
                        draggingMouse = true;
                        mouseOverUnit(whichUnitUniqueID);
                    }
                
                }
            }
        }
    }

    public void mouseOverUnit(int whichUnitUniqueID) {

        int spacePos = getVectorPosFromUniqueID(whichUnitUniqueID);
        // The tile under the unit is always inspected, even when the camera is locked and no
        // tooltip follows.
        overTile(spacePos);

        if (!cameraLocked) {

            if (whichUnitUniqueID > -1) {

                LoadedCharacter unitData = getUnitDataFromUniqueID(whichUnitUniqueID);
                if (unitData != null) {

                    bool showTooltip = true;
                    // Bridges on solid ground get no tooltip, since they sit level with the
                    // terrain.
                    if (unitData.category == "bridge" && terrain[spacePos].phase == "solid") {
                        showTooltip = false;
                    }

                    if (showTooltip) {

                        Transform unitTransform = getUnitTransform(whichUnitUniqueID); // find unit on map from uniqueID

                        if (unitTransform != null) {
                        
                            if (unitData.stats != null) { // check what's on the space; what we want to see is the top unit/character

                                // The tooltip describes the top unit on the space, which may not
                                // be the hovered one. A character standing on a bridge wins over
                                // the bridge.
                                unitData = getTopUnitDataOnSpace(spacePos);

                                string txt = Util.getUnitTooltipText(unitData,false);

                                createCharTooltip(txt,unitData.moveType,unitData.category,unitTransform);

                            }

                        }

                    }
                }
            }
        }
            

    }

    ///////////////////////////////////////////////////////////////////////////////////////////  SET / GET UNIT METHODS  ///////////////////////////////////////////////////////////////////////////////////////////////

    /// find a unit using its uniqueID; get and return the list of its coords
    public List<int> getUnitCoords(int uniqueID) {
        List<int> unitCoords = null;
        
        // break leaves only the inner loop, so the scan carries on through the remaining spaces.
        // Because the outer loop runs downward, a match at a lower index replaces an earlier one.
        // The same applies to the two lookups below.
        for (int y = units.Count - 1; y >= 0; y--) {
            for (int a = units[y].Count - 1; a >= 0; a--) {
                if (units[y][a].uniqueID == uniqueID) {
                    unitCoords = Util.cloneIntList(units[y][a].coords);
                    break;
                }
            }
        }
        return unitCoords;
    }

    /// gets the unit's data via its uniqueID
    public LoadedCharacter getUnitDataFromUniqueID(int uniqueID) {
        // Never returns null. A miss gives a fresh LoadedCharacter with category "Not Found", and
        // callers test for that string.
        LoadedCharacter unitData = new LoadedCharacter();
        bool found = false;
        for (int y = units.Count - 1; y >= 0; y--) {
            for (int a = units[y].Count - 1; a >= 0; a--) {
                if (units[y][a].uniqueID == uniqueID) {
                    unitData = units[y][a];
                    found = true;
                    break;
                }
            }
        }
        if (!found) {
            unitData.category = "Not Found";
        }
        return unitData;
    }

    /// gets the unit's vector pos via its uniqueID
    public int getVectorPosFromUniqueID(int uniqueID) {
        // Returns the index into units/terrain, or -1 when no space holds the uniqueID.
        int vectorPos = -1;
        for (int y = units.Count - 1; y >= 0; y--) {
            for (int a = units[y].Count - 1; a >= 0; a--) {
                if (units[y][a].uniqueID == uniqueID) {
                    vectorPos = y;
                    break;
                }
            }
        }
        return vectorPos;
    }

    /// determine if there are how many unit of a specified category on a space in the units 2D list
    private int numOfUnitsOfCategoryOnSpace(int spacePos, string ofCategory) {
        int number = 0;
        for (int a = 0; a < units[spacePos].Count; a++) {
            if (units[spacePos][a].category == ofCategory) {
                number++;
            }
        }
        return number;
    }

    // get unit of specified category on space in units 2D list
    public LoadedCharacter getUnitOfCategoryOnSpace(int spacePos, string ofCategory, int ofArmy) {
        LoadedCharacter foundUnit = new LoadedCharacter();
        foundUnit.category = "Not Found";
        for (int a = 0; a < units[spacePos].Count; a++) {
            if (units[spacePos][a].category == ofCategory) {
                if (ofArmy == -1 || (units[spacePos][a].unitArmy == ofArmy) ) {
                    foundUnit = units[spacePos][a];
                    break;
                }
            }
        }
        return foundUnit;
    }

    // update unit properties window data with next object on that space (reverse will cycle backwards)
    public void clickedNextUnitButton(bool reverse) {
        if (editID > -1 && editSpacePos > -1) {

            string unitCategory = "character";
            // Obj modes cycle objects only, not bridges.
            if (mode.Contains("Obj")) {
                unitCategory = "object";
            }

            LoadedCharacter nextUnit = getNextUnitOfCategoryOnSpace(editSpacePos,unitCategory,editID,reverse);
            updateUnitPropertiesFields(nextUnit);
        }
    }

    // get next unit of specified category on space in units 2D list
    public LoadedCharacter getNextUnitOfCategoryOnSpace(int spacePos, string ofCategory, int currUniqueID, bool reverse) {
        LoadedCharacter foundUnit = new LoadedCharacter();
        foundUnit.category = "Not Found";

        List<LoadedCharacter> potentialUnits = new List<LoadedCharacter>(); // holds potential list of units on the space in question

        for (int a = 0; a < units[spacePos].Count; a++) {                   // first fill the list with what's on the space
            if (units[spacePos][a].category == ofCategory) {
                potentialUnits.Add(units[spacePos][a]);
            }
        }
        for (int a = 0; a < potentialUnits.Count; a++) { // then go through the space to find the next guy
            if (potentialUnits[a].uniqueID == currUniqueID) { // if found...
                if (!reverse) {   // cycle ahead
                    if (a < potentialUnits.Count - 1) {
                        foundUnit = potentialUnits[a+1]; // get the unit after the one with the matching UID
                    } else {
                        foundUnit = potentialUnits[0]; // if at end, wrap back to the list
                    }
                } else { // cycle backwards
                    if (a > 0) {
                        foundUnit = potentialUnits[a-1];
                    } else {
                        foundUnit = potentialUnits[potentialUnits.Count-1]; // if at beggining, wrap to the end of the list
                    }
                }
            }
        }

        return foundUnit;
    }

    // determine if there is a unit of specified category on space in units 2D list
    public bool isUnitOfCategoryOnSpace(int spacePos, string ofCategory, int ofArmy) {
        bool isOnSpace = false;
        if (spacePos > -1 && spacePos < units.Count) {
            for (int a = 0; a < units[spacePos].Count; a++) {
                if (units[spacePos][a].category == ofCategory) {
                    if (ofArmy == -1 || (units[spacePos][a].unitArmy == ofArmy) ) {
                        isOnSpace = true;
                        break;
                    }
                }
            }
        }
        return isOnSpace;
    }

    // find unit with given uniqueID on specified space's list in units
    private int getUnitFromUnitsSpace(int spacePos, int uniqueID) {
        int foundPos = -1;
        for (int a = units[spacePos].Count - 1; a >= 0; a--) { //reverse loop for foolproof removal
            if (units[spacePos][a].uniqueID == uniqueID) {
                foundPos = a;
                break;
            }
        }
        return foundPos;
    }

    // get top character/object/bridge on the space passed (mouse overing a space on a terrain where a bridge exists should focus on the character on the bridge, rather than the obj/terrain)
    private LoadedCharacter getTopUnitDataOnSpace(int spacePos) {
        LoadedCharacter topUnit = null;
        if (spacePos > -1) {
            List<LoadedCharacter> spaceUnits = units[spacePos];
            List<SortableListEntry> sortableEntries = new List<SortableListEntry>();

            for (int a = 0; a < spaceUnits.Count; a++) {
                LoadedCharacter u = spaceUnits[a];
                SortableListEntry sLE = new SortableListEntry();
                sLE.unitData = u;
                if (u.category == "character") {
                    // Lower values sort first: character 0, object 1, bridge 2.
                    sLE.val = 0;
                } else if (u.category == "object") {
                    sLE.val = 1;
                } else if (u.category == "bridge") {
                    sLE.val = 2;
                }
                sortableEntries.Add(sLE);
            }

            // OrderBy is a stable sort, so units of the same category keep their stacking order
            // and the earliest-added one wins.
            sortableEntries = sortableEntries.OrderBy( entry => entry.val ).ToList(); // sorts in increasing order, so that 'lowest' object is first

            if (sortableEntries.Count > 0) {
                topUnit = sortableEntries[0].unitData;
            } 

        }

        return topUnit;
    } // end getTopUnitDataOnSpace()

    // find which transform of the unit to get via its uniqueID
    public Transform getUnitTransform(int uniqueID) {
        Transform t = null;
        for (int a = unitObjects.Count - 1; a >= 0; a--) {
            if (unitObjects[a].GetComponent<UnitScript>().uniqueID == uniqueID) {
                t = unitObjects[a].transform;
                break;
            }
        }
        return t;
    }

    // find which object to get via its uniqueID
    GameObject getUnitObject(int uniqueID) {
        GameObject go = null;
        for (int i = unitObjects.Count - 1; i >= 0; i--) {
            if (unitObjects[i].GetComponent<UnitScript>().uniqueID == uniqueID) {
                go = unitObjects[i];
                break;
            }
        }
        return go;
    }

    // find which pos to get via its uniqueID
    int getUnitObjectPos(int uniqueID) {
        // Returns -1 when no object matches. removeUnit checks for this before destroying
        // anything.
        int pos = -1;
        for (int i = unitObjects.Count - 1; i >= 0; i--) {
            if (unitObjects[i].GetComponent<UnitScript>().uniqueID == uniqueID) {
                pos = i;
                break;
            }
        }
        return pos;
    } 

    public void createCharTooltip(string rawText, string moveType, string category, Transform atLocation) {

        GameObject tt = Instantiate(Resources.Load("UI Objects/TooltipUnit"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        // WorldToScreenPoint gives screen pixels. The tooltip's position is set in those pixels
        // after it is parented to the overlay canvas.
        Vector2 baseViewportPosition = Camera.main.WorldToScreenPoint(atLocation.position);
        // false keeps the prefab's local layout instead of preserving its zero world position.
        tt.transform.SetParent(tooltipsCanvas.transform, false);
        tt.transform.position = baseViewportPosition;
        tt.GetComponent<TooltipUnitScript>().setText(rawText);
        tt.GetComponent<TooltipUnitScript>().setMoveIcon(moveType,category);
        // Every tooltip is tracked so clearTooltips can destroy it.
        tooltips.Add(tt);

    }

    public void clearTooltips() {
        for (int t = tooltips.Count - 1; t >= 0; t--) {
            Destroy(tooltips[t]);
        }
        // The list is replaced rather than cleared once all entries are destroyed.
        tooltips = new List<GameObject>();
    }

    ///////////////////////////////////////////////////////////////////////////////////////////  TILE AND LIGHTING METHODS  ///////////////////////////////////////////////////////////////////////////////////////////////

    // leaving mapspace (if not currently dragging) erases the terrain ID readout
    public void overInvisiQuad() {
        draggingMouse = false;
        // -1 matches no tile, so the next hover counts as a new tile.
        lastDraggedOver = -1;
        terrainInspector.hide();
    }

    /// <summary>
    /// Elevation stays within 0..7. A change that would leave that range is skipped, but units on
    /// the tile are still resynced to its current height.
    /// </summary>
    public void adjustTileElevation(int tileNum, int adjustBy) {

        Logger.Log("   adjusting tile elevation by " + adjustBy + " at spacePos " + tileNum);

        // Tiles are stored row by row, so tileNum±1 is the left/right neighbour and
        // tileNum±mapWidth is the one above/below. With mapWidth 10, tile 23 has neighbours 22,
        // 24, 13 and 33.
        int newElevation = terrain[tileNum].elevation + adjustBy;
        if (newElevation > -1 && newElevation < 8) {
            // Cliff fills are destroyed before the height changes and are re-checked on this tile
            // and its four edge neighbours.
            destroyCliffFillsOnSpace(tileNum);

            flaggedForFillCliffCheck.Add(tileNum);
            flaggedForFillCliffCheck.Add(tileNum-1);
            flaggedForFillCliffCheck.Add(tileNum+1);
            flaggedForFillCliffCheck.Add(tileNum-mapWidth);
            flaggedForFillCliffCheck.Add(tileNum+mapWidth);

            terrain[tileNum].elevation = newElevation;
            // Moves the tile object by the same number of height steps, so it matches the stored
            // elevation without being rebuilt.
            tileObjects[tileNum].transform.Translate(Vector3.up * (adjustBy*elevHeightUnit));

            // Baking also checks the diagonal neighbours, giving all eight tiles around this one.
            flaggedForBakeCheck.Add(tileNum);
            flaggedForBakeCheck.Add(tileNum-1);
            flaggedForBakeCheck.Add(tileNum+1);
            flaggedForBakeCheck.Add(tileNum-mapWidth);
            flaggedForBakeCheck.Add(tileNum+mapWidth);
            flaggedForBakeCheck.Add(tileNum-mapWidth-1);
            flaggedForBakeCheck.Add(tileNum-mapWidth+1);
            flaggedForBakeCheck.Add(tileNum+mapWidth-1);
            flaggedForBakeCheck.Add(tileNum+mapWidth+1);

            bakeTiles();
        }

        List<int> c = getCoordsFromVectorPos(tileNum);
        for (int a = 0; a < units[tileNum].Count; a++) {
            // Heights are rederived from the tile, which resets any height set earlier by Elev tag
            // operations. Bridges get the same +1 over liquid or void that createUnit applies.
            units[tileNum][a].coords[2] = terrain[tileNum].elevation;
            if (units[tileNum][a].category == "bridge") {
                if (terrain[tileNum].phase == "liquid" || terrain[tileNum].phase == "void") {
                    units[tileNum][a].coords[2] += 1;
                }
            }
            placeUnitObjectAtCoords(units[tileNum][a],c,"");
        }
    }

    // HEIGHT OPS //

    private void addRow(int spacePos) {
        int currY = getCoordsFromVectorPos(spacePos)[0];
        Logger.Log("running addRow() in MapEditorScript; row = " + currY + " out of mapHeight " + mapHeight);

        // Index of the target row's first tile, at row × mapWidth.
        int newRowSpacePos = getVectorPosFromCoords(currY,0);
        List<BattleSpace> copyOfTargetRow = new List<BattleSpace>();
        for (int a = newRowSpacePos; a < newRowSpacePos+mapWidth; a++) { // copy BattleSpace info from target row
            Logger.Log("   copying " + currY + "," + a + ":" + terrain[a].tileType);

            // Clones are made so the new row does not share BattleSpace instances with the row it
            // copies.
            copyOfTargetRow.Add(Util.cloneBattleSpace(terrain[a]));
        }

        // add to bottom of row if last row, else insert before target row:

        if (currY < mapHeight-1) {
            // Inserting from the last tile back to the first at the same index leaves the copies
            // in their original left-to-right order, ahead of the target row.
            for (int a = copyOfTargetRow.Count - 1; a >= 0; a--) {
                terrain.Insert(newRowSpacePos,copyOfTargetRow[a]);
                units.Insert(newRowSpacePos,new List<LoadedCharacter>());
                // Inserting into terrain, units and lightData together keeps the three lists
                // index-aligned.
                lightData.Insert(newRowSpacePos,null);
            }
        } else {
            for (int a = 0; a < copyOfTargetRow.Count; a++) {
                terrain.Add(copyOfTargetRow[a]);
                units.Add(new List<LoadedCharacter>());
                lightData.Add(null);
            }
            // On the last row the copy goes below it, so the rows that count as shifted begin one
            // further down.
            currY++;
        }
        
        // Every index moves after an insert, so all tiles are flagged for rebaking.
        flaggedForBakeCheck = new List<int>();
        for (int a = terrain.Count - 1; a >= 0; a--) {
            flaggedForBakeCheck.Add(a);
        }

        // Tiles are cleared under the old mapHeight and placed again under the new one.
        clearTiles();
        mapHeight++;
        placeTiles();
        bakeTiles();

        // Matching units are gathered first and updated afterwards, so the scan does not run over
        // lists that the updates change.
        List<LoadedCharacter> unitsNeedCoordAdjust = new List<LoadedCharacter>();
        for (int a = 0; a < units.Count; a++) {
            for (int b = 0; b < units[a].Count; b++) {
                if (units[a][b].coords[0] >= currY) {
                    Logger.Log("   !!! " + units[a][b].getName() + " found in row " + units[a][b].coords[0] + "; marked for increasing Y coord by 1!");
                    unitsNeedCoordAdjust.Add(units[a][b]);
                }
            }
        }
        for (int a = 0; a < unitsNeedCoordAdjust.Count; a++) {
            updateUnitProperties(unitsNeedCoordAdjust[a],unitsNeedCoordAdjust[a].unitArmy,unitsNeedCoordAdjust[a].coords[1],unitsNeedCoordAdjust[a].coords[0]+1,-1,unitsNeedCoordAdjust[a].facing,null,null,null);
        }

        // Light indices are gathered in a separate pass, and the lights are moved one row down
        // only after the scan finishes.
        List<int> lightsNeedCoordAdjust = new List<int>();
        for (int a = lightData.Count - 1; a >= 0; a--) {
            if (lightData[a] != null && lightData[a].coords[0] >= currY) {
                Logger.Log("   !!! light found in row " + lightData[a].coords[0] + "; marked for increasing Y coord by 1!");
                lightsNeedCoordAdjust.Add(a);
            }
        }
        for (int a = 0; a < lightsNeedCoordAdjust.Count; a++) {
            LightInfo temp = lightData[lightsNeedCoordAdjust[a]];
            updateLightProperties(lightsNeedCoordAdjust[a],temp.coords[0]+1,temp.coords[1],temp.size,temp.intensity,temp.R,temp.G,temp.B,temp.animType);
        }

    }

    private void addColumn(int spacePos) {
        int currX = getCoordsFromVectorPos(spacePos)[1];
        Logger.Log("running addColumn() in MapEditorScript; column = " + currX + " out of mapWidth " + mapWidth);

        // Index of the target column in row 0.
        int newColSpacePos = getVectorPosFromCoords(0,currX);
        List<BattleSpace> copyOfTargetCol = new List<BattleSpace>();
        int a = 0;
        for (int b = newColSpacePos; b < terrain.Count; b += mapWidth) { //copy BattleSpace info from target row
            Logger.Log("   copying " + a + "," + currX + ":" + terrain[b].tileType);
            copyOfTargetCol.Add(Util.cloneBattleSpace(terrain[b]));
            a++;
        }

        // add to right of column if last column, else insert before target column:
        int firstInsertSpotInRow = getVectorPosFromCoords(mapHeight-1,currX);
        int insertionIterationCount = 0;
        if (currX < mapWidth-1) {
            for (int b = copyOfTargetCol.Count - 1; b >= 0; b--) {
                terrain.Insert(firstInsertSpotInRow-(insertionIterationCount*mapWidth),copyOfTargetCol[b]);
                units.Insert(firstInsertSpotInRow-(insertionIterationCount*mapWidth),new List<LoadedCharacter>());
                lightData.Insert(firstInsertSpotInRow-(insertionIterationCount*mapWidth),null);
                insertionIterationCount++;
            }
        } else {
            // For the last column the last row's copied tile is appended at the very end, and the
            // remaining rows are inserted from the bottom up.
            terrain.Add(copyOfTargetCol[copyOfTargetCol.Count - 1]);
            units.Add(new List<LoadedCharacter>());
            lightData.Add(null);

            for (int b = copyOfTargetCol.Count - 2; b >= 0; b--) {
                terrain.Insert((b+1)*mapWidth,copyOfTargetCol[b]);
                units.Insert((b+1)*mapWidth,new List<LoadedCharacter>());
                lightData.Insert((b+1)*mapWidth,null);
                insertionIterationCount++;
            }
            currX++;
        }

        // Every index moves after the insert, so all tiles are flagged for rebaking.
        flaggedForBakeCheck = new List<int>();
        for (int b = terrain.Count - 1; b >= 0; b--) {
            flaggedForBakeCheck.Add(b);
        }

        clearTiles();
        mapWidth++;
        placeTiles();
        bakeTiles();

        // Units at or right of the new column move one column right. Their rows stay the same.
        List<LoadedCharacter> unitsNeedCoordAdjust = new List<LoadedCharacter>();
        for (int b = 0; b < units.Count; b++) {
            for (int c = 0; c < units[b].Count; c++) {
                if (units[b][c].coords[1] >= currX) {
                    Logger.Log("   !!! " + units[b][c].getName() + " found in column " + units[b][c].coords[1] + "; marked for increasing X coord by 1!");
                    unitsNeedCoordAdjust.Add(units[b][c]);
                }
            }
        }
        for (int b = 0; b < unitsNeedCoordAdjust.Count; b++) {
            updateUnitProperties(unitsNeedCoordAdjust[b],unitsNeedCoordAdjust[b].unitArmy,unitsNeedCoordAdjust[b].coords[1]+1,unitsNeedCoordAdjust[b].coords[0],-1,unitsNeedCoordAdjust[b].facing,null,null,null);
        }

        List<int> lightsNeedCoordAdjust = new List<int>();
        for (int b = lightData.Count - 1; b >= 0; b--) {
            if (lightData[b] != null && lightData[b].coords[1] >= currX) {
                Logger.Log("   !!! light found in column " + lightData[b].coords[1] + "; marked for increasing X coord by 1!");
                lightsNeedCoordAdjust.Add(b);
            }
        }
        for (int b = 0; b < lightsNeedCoordAdjust.Count; b++) {
            LightInfo temp = lightData[lightsNeedCoordAdjust[b]];
            updateLightProperties(lightsNeedCoordAdjust[b],temp.coords[0],temp.coords[1]+1,temp.size,temp.intensity,temp.R,temp.G,temp.B,temp.animType);
        }

    }

    // HEIGHT OPS //

    private void deleteRow(int spacePos) {
        int currY = getCoordsFromVectorPos(spacePos)[0];
        Logger.Log("running deleteRow() in MapEditorScript; row = " + currY);

        flaggedForBakeCheck = new List<int>();

        // The loop runs from the end, so removing terrain entries does not disturb indices still
        // to be visited. mapHeight is unchanged until after the loop, so the coordinate math stays
        // in the old layout. The row above is flagged because its lower edge changes.
        for (int a = terrain.Count - 1; a >= 0; a--) { // remove specified row, and mark its neighbor for rebaking
            if (getCoordsFromVectorPos(a)[0] == currY) {
                flaggedForBakeCheck.Add(a);
                terrain.RemoveAt(a);
            } else if (getCoordsFromVectorPos(a)[0] == currY - 1) {
                flaggedForBakeCheck.Add(a);
            }
        }

        clearTiles();
        mapHeight--;
        placeTiles();
        bakeTiles();

        // rowsToRemove holds the indices of units lists in the deleted row. Only spaces that had a
        // unit are listed, and an index appears once per unit on it.
        List<int> rowsToRemove = new List<int>();
        List<int> uniqueIDsToRemove = new List<int>();
        List<LoadedCharacter> unitsNeedCoordAdjust = new List<LoadedCharacter>(); //if units are in row, remove; if they are below, prepare to shift up
        for (int a = 0; a < units.Count; a++) {
            for (int b = 0; b < units[a].Count; b++) {
                if (units[a][b].coords[0] == currY) {
                    Logger.Log("   !!! " + units[a][b].getName() + " found in row " + currY + "; removing!");
                    uniqueIDsToRemove.Add(units[a][b].uniqueID);
                    rowsToRemove.Add(a);
                } else if (units[a][b].coords[0] > currY) {
                    Logger.Log("   !!! " + units[a][b].getName() + " found in row " + units[a][b].coords[0] + "; marked for reducing Y coord by 1!");
                    unitsNeedCoordAdjust.Add(units[a][b]);
                }
            }
        }
        // Units are removed while units still has the old layout, because removeUnit finds them by
        // index.
        for (int a = 0; a < uniqueIDsToRemove.Count; a++) {
            removeUnit(uniqueIDsToRemove[a]);
        }
        for (int a = 0; a < unitsNeedCoordAdjust.Count; a++) {
            updateUnitProperties(unitsNeedCoordAdjust[a],unitsNeedCoordAdjust[a].unitArmy,unitsNeedCoordAdjust[a].coords[1],unitsNeedCoordAdjust[a].coords[0]-1,-1,unitsNeedCoordAdjust[a].facing,null,null,null);
        }

        // The units below have moved up a row, so the old last row's space lists are empty; they
        // are dropped from the end, leaving units as long as terrain.
        for (int a = units.Count - 1; a >= 0; a--) {
            if (a >= terrain.Count) {
                units.RemoveAt(a);
            }
        }

        // Lights use the same order: delete the lights in the row, shift the ones below, then drop
        // the old last row's slots from lightData from the end.
        List<int> lightsToRemove = new List<int>();
        List<int> lightsNeedCoordAdjust = new List<int>(); //if lights are in row, remove plus any new tiles; if they are below, prepare to shift up
        List<int> deleteLights = new List<int>();
        for (int a = lightData.Count - 1; a >= 0; a--) {
            if (lightData[a] != null) {
                if (lightData[a].coords[0] == currY) {
                    Logger.Log("   !!! light found in row " + currY + "; removing!");
                    deleteLights.Add(a);
                    lightsToRemove.Add(a);
                } else if (lightData[a].coords[0] > currY) {
                    Logger.Log("   !!! light found in row " + lightData[a].coords[0] + "; marked for reducing Y coord by 1!");
                    lightsNeedCoordAdjust.Add(a);
                }
            }
        }
        for (int a = 0; a < deleteLights.Count; a++) {
            deleteLight(deleteLights[a]);
        }
        for (int a = 0; a < lightsNeedCoordAdjust.Count; a++) {
            LightInfo temp = lightData[lightsNeedCoordAdjust[a]];
            updateLightProperties(lightsNeedCoordAdjust[a],temp.coords[0]-1,temp.coords[1],temp.size,temp.intensity,temp.R,temp.G,temp.B,temp.animType);
        }
        for (int a = lightData.Count - 1; a >= 0; a--) {
            if (a >= terrain.Count) {
                lightData.RemoveAt(a);
            }
        }

    }

}
