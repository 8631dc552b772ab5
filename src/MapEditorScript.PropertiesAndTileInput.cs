/*
 * Handles the map editor's property windows and per-tile input. It covers reading and clamping
 * light and unit fields, moving lights and unit objects in the scene, building units from library
 * ids or spec strings, keeping an undo stack, and spawning particle fountains. clickTile decides
 * whether a press edits rows or columns at once or starts a drag. While the drag lasts, overTile
 * applies the current mode to each newly entered tile and pushes an undo step before each edit.
 * undo pops the newest step and reverses it. The shared state includes undoStack, terrain, units,
 * lightData (indexed by space position, with neighbours at ±1 and ±mapWidth), unsavedChanges,
 * draggingMouse and lastDraggedOver.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public partial class MapEditorScript : MonoBehaviour
{
    /// <summary>
    /// Previews the typed light colour while the light window is active and all three colour fields
    /// are non-empty. A field that fails to parse contributes 0. The values are not clamped here,
    /// unlike the getLightR/G/B readers used when saving.
    /// </summary>
    public void updateLightSwatch()
    {
        if (lightPropertiesWindowCG.interactable == true && lightRPropertyField.text != "" && lightGPropertyField.text != "" && lightBPropertyField.text != "")
        {
            Color r = new Color();
            float.TryParse(lightRPropertyField.text, out r.r);
            float.TryParse(lightGPropertyField.text, out r.g);
            float.TryParse(lightBPropertyField.text, out r.b);
            // Alpha is forced opaque, so the swatch always shows the full colour.
            r.a = 1f;
            lightColorSwatch.color = r;
        }
    }

    /// <summary>
    /// Commits the light properties window. Every field is read through its clamping getter. Only
    /// the X and Y coordinates can reject the edit: X is checked before Y, so only the first
    /// failure is reported, and the window stays open with an error sound.
    /// </summary>
    public void validateLightPropertiesFields()
    {
        int newX = getLightXPos();
        int newY = getLightYPos();
        float newSize = getLightSize();
        float newIntensity = getLightIntensity();
        float newR = getLightR();
        float newG = getLightG();
        float newB = getLightB();
        string newAnim = lightAnimPicker.getText();
        if (newX >= 0 && newX < mapWidth)
        {
            if (newY >= 0 && newY < mapHeight)
            {
                // The undo step is keyed by the destination space. After updateLightProperties
                // runs, lightData holds the light there, and undo looks the light up by this key
                // to move it back to the coordinates saved in the step.
                int atPos = getVectorPosFromCoords(newY, newX);
                addUndoInfo("Light Properties", atPos, null, null, null, lightData[editID]);
                updateLightProperties(editID, newY, newX, newSize, newIntensity, newR, newG, newB, newAnim);
                unsavedChanges = true;
                hideLightPropertiesWindow();
            }
            else
            {
                playSound("menuError");
                mainText.text = "Your Y coordinate must be on the map!";
            }
        }
        else
        {
            playSound("menuError");
            mainText.text = "Your X coordinate must be on the map!";
        }
    }

    /// <summary>
    /// Finds the scene light whose info coordinates equal the light's current coordinates, hands it
    /// a freshly built LightInfo, and moves the lightData entry from lightID to the destination
    /// space.
    /// </summary>
    void updateLightProperties(int lightID, int newY, int newX, float newSize, float newIntensity, float newR, float newG, float newB, string newAnim)
    {
        Logger.Log("running updateLightProperties(); lightID = " + lightID.ToString() + ", newY = " + newY.ToString() + ", newX = " + newX.ToString() + ", newSize = " + newSize.ToString() + ", newAnim = " + newAnim);
        // These prior coordinates select which scene object in lights to update. They are read
        // before anything changes.
        int curY = 0;
        int curX = 0;
        if (lightData[lightID] != null)
        {
            curY = lightData[lightID].coords[0];
            curX = lightData[lightID].coords[1];
            Logger.Log("   prior light data at pos " + lightID.ToString() + ": y = " + curY.ToString() + ", x = " + curX.ToString());
        }
        else
        {
            Logger.Log("   uh oh--light data at pos " + lightID.ToString() + " is null...");
        }

        // A new LightInfo is built instead of editing the existing one, so the object referenced
        // by an undo step keeps its old values within this method.
        LightInfo newData = new LightInfo();
        newData.coords[0] = newY;
        newData.coords[1] = newX;
        newData.size = newSize;
        newData.intensity = newIntensity;
        newData.R = newR;
        newData.G = newG;
        newData.B = newB;
        newData.animType = newAnim;

        // Scans from the end of the list and stops at the first match. If no scene light sits at
        // the prior coordinates, neither the scene nor lightData changes.
        for (int l = lights.Count - 1; l >= 0; l--)
        {
            PointLightScript selectedLight = lights[l].GetComponent<PointLightScript>();
            List <int> coords = selectedLight.info.coords;
            if (coords[0] == curY && coords[1] == curX)
            {
                Logger.Log("   prior light position: " + lights[l].transform.position.x.ToString() + " , " + lights[l].transform.position.z.ToString() + " , " + lights[l].transform.position.y.ToString());
                selectedLight.passData(newData, true);
                int newAtPos = getVectorPosFromCoords(newY, newX);
                // The old slot is cleared before the new one is set. When the position is
                // unchanged (newAtPos equals lightID), this order leaves the new data in place
                // instead of wiping it.
                lightData[lightID] = null;
                lightData[newAtPos] = newData;
                // Centres the light in its cell, and rows run toward negative Z. With spaceSize 1,
                // coordinates y=2, x=3 give X = 3.5 and Z = -2.5. Height is the elevation times
                // elevHeightUnit, plus 0.4 to lift the light above the surface.
                float placeAtX = newData.coords[1] * spaceSize + 0.5f * spaceSize;
                float placeAtZ = (newData.coords[0] * spaceSize + 0.5f * spaceSize) * -1f;
                float placeAtY = getElevAtCoords(newData.coords[0], newData.coords[1]) * elevHeightUnit + 0.4f;
                Logger.Log("   placeAtX = " + placeAtX.ToString() + " , placeAtZ = " + placeAtZ.ToString() + " , placeAtY = " + placeAtY.ToString());
                lights[l].transform.position = new Vector3(placeAtX, placeAtY, placeAtZ);
                Logger.Log("   new light position: " + lights[l].transform.position.x.ToString() + " , " + lights[l].transform.position.z.ToString() + " , " + lights[l].transform.position.y.ToString());
                return;
            }
        }
    }

    /// <summary>
    /// Red channel from its field. Unparsable text yields 0, and the result is clamped to 0..1, so
    /// "1.5" becomes 1 and "-2" becomes 0.
    /// </summary>
    float getLightR()
    {
        float g = 0f;
        float.TryParse(lightRPropertyField.text, out g);
        if (g < 0f) { g = 0f; }
        else if (g > 1f) { g = 1f; }
        return g;
    }

    /// <summary>
    /// Green channel, with the same rule as red: unparsable text gives 0, and the value is clamped
    /// to 0..1.
    /// </summary>
    float getLightG()
    {
        float g = 0f;
        float.TryParse(lightGPropertyField.text, out g);
        if (g < 0f) { g = 0f; }
        else if (g > 1f) { g = 1f; }
        return g;
    }

    /// <summary>
    /// Blue channel, with the same rule: unparsable text gives 0, and the value is clamped to 0..1.
    /// </summary>
    float getLightB()
    {
        float b = 0f;
        float.TryParse(lightBPropertyField.text, out b);
        if (b < 0f) { b = 0f; }
        else if (b > 1f) { b = 1f; }
        return b;
    }

    /// <summary>
    /// Clamped to 0.1..8. Empty or unparsable text parses to 0, which is then raised to 0.1, so
    /// intensity is never zero.
    /// </summary>
    float getLightIntensity()
    {
        float intensity = 0f;
        float.TryParse(lightIntensityPropertyField.text, out intensity);
        if (intensity < 0.1f) { intensity = 0.1f; }
        else if (intensity > 8f) { intensity = 8f; }
        return intensity;
    }

    /// <summary>
    /// Only a lower bound of 1 is applied. Unparsable text gives 0, which becomes 1; large values
    /// pass through unchanged.
    /// </summary>
    float getLightSize()
    {
        float lightSize; 
        float.TryParse(lightSizePropertyField.text, out lightSize);
        if (lightSize < 1f)
        {
            lightSize = 1f;
        }
        return lightSize;
    }

    /// <summary>
    /// Returns 0 for unparsable text and does no range check. validateLightPropertiesFields rejects
    /// values outside the map.
    /// </summary>
    int getLightYPos()
    {
        int y; 
        int.TryParse(lightYPropertyField.text, out y);
        return y;
    }

    /// <summary>
    /// Returns 0 for unparsable text, and the value is not clamped to the map width here.
    /// </summary>
    int getLightXPos()
    {
        int x; 
        int.TryParse(lightXPropertyField.text, out x);
        return x;
    }

    /// <summary>
    /// Negative or unparsable spawn turns both become 0.
    /// </summary>
    int getEditedSpawnTurn()
    {
        int spawnTurn; 
        int.TryParse(unitSpawnTurnPropertyField.text, out spawnTurn);
        if (spawnTurn < 0)
        {
            spawnTurn = 0;
        }
        return spawnTurn;
    }

    /// <summary>
    /// Unit Y from the properties field. Unparsable text gives 0, and no bounds check is made here.
    /// </summary>
    int getEditedYPos()
    {
        int y; int.TryParse(unitYPropertyField.text, out y);
        return y;
    }

    /// <summary>
    /// Unit X from the properties field. Unparsable text gives 0, and no bounds check is made here.
    /// </summary>
    int getEditedXPos()
    {
        int x; int.TryParse(unitXPropertyField.text, out x);
        return x;
    }

    int getEditedUnitArmy()
    {
        return unitArmyPropertyPicker.getValue();
    }

    /// <summary>
    /// Moves and turns the scene object of a unit found by its uniqueID. If no object has that id,
    /// nothing happens. Position and facing are applied independently, so a null or short
    /// coordinate list still allows a facing change.
    /// </summary>
    void placeUnitObjectAtCoords(LoadedCharacter unitData, List<int> newCoords, string newFacing)
    {
        int ofUnit = getUnitObjectPos(unitData.uniqueID);
        if (ofUnit > -1)
        {
            GameObject tempObj = unitObjects[ofUnit];
            UnitScript sc = tempObj.GetComponent<UnitScript>();
            // newCoords is [y, x], and at least two entries are needed before it is placed.
            if (newCoords != null && newCoords.Count > 1)
            {
                Logger.Log("running placeUnitObjectAtCoords(); newFacing = " + newFacing + "; prior pos: " + tempObj.transform.position.x.ToString() + " , " + tempObj.transform.position.z.ToString() + " , " + tempObj.transform.position.y.ToString());
                float placeAtX = newCoords[1] * spaceSize + 0.5f * spaceSize;    //newX*1 + 0.5, basically; half the space is to offset from the edge to the center
                float placeAtZ = (newCoords[0] * spaceSize + 0.5f * spaceSize) * -1f;    //newY*-1 - 0.5, basically
                float placeAtY = getElevAtCoords(newCoords[0], newCoords[1]) * elevHeightUnit;
                int atPos = getVectorPosFromCoords(newCoords[0], newCoords[1]);
                // Bridges sit 0.02 lower. A flying character over liquid or void is raised a full
                // elevation unit, unless a bridge occupies the destination space, in which case it
                // stays at ground height.
                if (unitData.category == "bridge")
                {
                    placeAtY -= 0.02f;      //for some reason bridges hang a tiny bit off the ground
                } else if (isCharAboveLiquid(unitData) == true && isBridgeOnSpace(atPos) == false)
                {
                    placeAtY += elevHeightUnit;  //if the active unit is a flying character, place it slightly above the ground
                }
                tempObj.transform.position = new Vector3(placeAtX, placeAtY, placeAtZ);
                // Re-sorts the object after its move so its draw order matches the new position.
                sc.updateSort();
                Logger.Log("   placeAtX = " + placeAtX.ToString() + " , placeAtZ = " + placeAtZ.ToString() + " , placeAtY = " + placeAtY.ToString());
                Logger.Log("   new pos: " + tempObj.transform.position.x.ToString() + " , " + tempObj.transform.position.z.ToString() + " , " + tempObj.transform.position.y.ToString());
            }
            // The values null, "" and "None" all mean the current facing is kept.
            if (newFacing != null && newFacing != "None" && newFacing != "")
            {
                sc.setFacing(newFacing, true);
            }
        }
    }

    /// <summary>
    /// True only when the unit's own stored coordinates are on a liquid or void space and the unit
    /// is a character whose moveType is "Flying". Objects never count, even flying ones.
    /// </summary>
    bool isCharAboveLiquid(LoadedCharacter unitData)
    {
        bool charAboveLiquid = false;
        int atPos = getVectorPosFromCoords(unitData.coords[0], unitData.coords[1]);
        if (terrain[atPos].phase == "liquid" || terrain[atPos].phase == "void")
        {
            if (unitData.category == "character" && unitData.moveType == "Flying")
            {
                charAboveLiquid = true;
            }
        }
        return charAboveLiquid;
    }
    
    /// <summary>
    /// units holds one list of units per space position. The result is false when units is null or
    /// spacePos lies past its end; otherwise it is true as soon as any unit there has category
    /// "bridge".
    /// </summary>
    public bool isBridgeOnSpace(int spacePos)
    {
        bool isBridge = false;
        if (units != null && units.Count > spacePos)
        {
            for (int i = 0; i < units[spacePos].Count; i++)
            {
                if (units[spacePos][i].category == "bridge")
                {
                    isBridge = true;
                    break;
                }
            }
        }
        return isBridge;
    }

    /// <summary>
    /// Same scan as isBridgeOnSpace. It matches a unit that is both category "object" and moveType
    /// "Flying".
    /// </summary>
    public bool isFlyOnlyObjOnSpace(int spacePos)
    {
        bool hasFlyObject = false;
        if (units != null && units.Count > spacePos)
        {
            for (int i = 0; i < units[spacePos].Count; i++)
            {
                if (units[spacePos][i].category == "object" && units[spacePos][i].moveType == "Flying")
                {
                    hasFlyObject = true;
                    break;
                }
            }
        }
        return hasFlyObject;
    }

    /// <summary>
    /// Opens the item picker filled with nonGeneratedItems. A picked item is expected to come back
    /// through appendItem.
    /// </summary>
    public void showItemBoxWindow()
    {
        itemsMenuUnit.passData(nonGeneratedItems);
        itemsMenuUnit.show();
    }

    /// <summary>
    /// The inventory field holds item names joined by "/", with "None" as the empty placeholder.
    /// Appending "Sword" to "None" gives "Sword"; appending "Shield" then gives "Sword/Shield".
    /// </summary>
    public void appendItem(Item item)
    {
        if (unitInvPropertyField.text == "None")
        {
            unitInvPropertyField.text = "";
        }
        if (unitInvPropertyField.text != "")
        {
            unitInvPropertyField.text = unitInvPropertyField.text + "/";
        }
        unitInvPropertyField.text = unitInvPropertyField.text + item.itemName;
    }

    /// <summary>
    /// Reverses the newest step only. The step is removed after its branch runs, even when its
    /// undoType matches no branch, so an unknown step is still discarded.
    /// </summary>
    public void undo()
    {
        Logger.Log("running undo(); undoStack.Count = " + undoStack.Count.ToString());
        if (undoStack.Count > 0)
        {
            int lastPos = undoStack.Count - 1;
            MapEditorUndoInfo step = undoStack[lastPos];
            Logger.Log("   current undoType = " + step.undoType + ", tileNum = " + step.tileNum.ToString());
            // A Paint step holds one cloned tile taken before painting. A drag across several
            // tiles therefore needs one undo call per tile.
            if (step.undoType == "Paint")
            {
                terrain[step.tileNum] = step.tileData[0];
                List<int> coords = getCoordsFromVectorPos(step.tileNum);
                Logger.Log("   resetting tile data at " + coords[0].ToString() + "," + coords[1].ToString()+ " to tileset = " + step.tileData[0].tileset + ", tileID = " + step.tileData[0].tileID + "!");
                destroyTile(step.tileNum);
                placeTileAt(coords[0], coords[1]);
                // The four neighbours are flagged so their baked edges are recomputed against the
                // restored tile. With mapWidth 10 and tile 23, the flagged tiles are 22, 24, 13
                // and 33.
                flaggedForBakeCheck.Add(step.tileNum - 1);
                flaggedForBakeCheck.Add(step.tileNum + 1);
                flaggedForBakeCheck.Add(step.tileNum - mapWidth);
                flaggedForBakeCheck.Add(step.tileNum + mapWidth);
                bakeTiles();
            } else if (step.undoType == "Fill")
            {
                // The current tiles are cleared before the saved terrain list replaces terrain,
                // and placeTiles then rebuilds everything from the saved list.
                clearTiles();
                terrain = step.tileData;
                placeTiles();
                countTilesets();
                fillCliffs();
            } else if (step.undoType == "New Unit")
            {
                // Removes whichever character now stands on the recorded space, found by category
                // rather than by the uniqueID of the stored unitData.
                LoadedCharacter unit = getUnitOfCategoryOnSpace(step.tileNum, "character", -1);
                if (unit.category != "Not Found")
                {
                    removeUnit(unit.uniqueID);
                    unsavedChanges = true;
                }
            } else if (step.undoType == "New Obj")
            {
                // Object placement can add either an object or a bridge, so an object is looked
                // for first and a bridge second.
                LoadedCharacter unit = getUnitOfCategoryOnSpace(step.tileNum, "object", -1);
                if (unit.category == "Not Found")
                {
                    unit = getUnitOfCategoryOnSpace(step.tileNum, "bridge", -1);
                }
                if (unit.category != "Not Found")
                {
                    removeUnit(unit.uniqueID);
                    unsavedChanges = true;
                }
            }
            else if (step.undoType == "New Light")
            {
                deleteLight(step.tileNum);
                unsavedChanges = true;
            } else if (step.undoType == "Unit Properties")
            {
                // Restores the unit named by the saved uniqueID using the army, coordinates, spawn
                // turn, facing, tags, triggers and inventory saved before the edit. The saved
                // coordinates are stored as [y, x] and passed as x first.
                updateUnitProperties(getUnitDataFromUniqueID(step.unitData.uniqueID), step.unitData.unitArmy, step.unitData.coords[1], step.unitData.coords[0], step.unitExtraData.spawnTurn, step.unitData.facing, step.unitExtraData.bonusTags, step.unitExtraData.bonusTriggers, step.unitExtraData.bonusInv);
            } else if (step.undoType == "Light Properties")
            {
                // tileNum is the space the light occupies after the edit, so lightData finds it
                // there. The saved LightInfo supplies the earlier coordinates and settings to move
                // it back.
                updateLightProperties(step.tileNum, step.lightData.coords[0], step.lightData.coords[1], step.lightData.size, step.lightData.intensity, step.lightData.R, step.lightData.G, step.lightData.B, step.lightData.animType);
            } else if (step.undoType == "Delete Unit")
            {
                // Rebuilds the deleted unit from the unit data and extra data captured before
                // removal, using the army's colour at the time of the undo.
                LoadedCharacter unit = step.unitData;
                ExtraUnitData ext = step.unitExtraData;
                createUnit(step.tileNum, unit.unitArmy, getArmyInfo(unit.unitArmy).colorName, unit.facing, ext.bonusTags, ext.bonusTriggers, unit, ext.bonusInv);
                unsavedChanges = true;

            } else if (step.undoType == "Delete Obj")
            {
                LoadedCharacter unit = step.unitData;
                ExtraUnitData ext = step.unitExtraData;
                createUnit(step.tileNum, unit.unitArmy, getArmyInfo(unit.unitArmy).colorName, unit.facing, ext.bonusTags, ext.bonusTriggers, unit, ext.bonusInv);
                unsavedChanges = true;

            } else if (step.undoType == "Delete Light")
            {
                // Re-adds the LightInfo object that was stored when the light was deleted.
                LightInfo light = step.lightData;
                addLight(light);
                unsavedChanges = true;
            } else if (step.undoType == "Elev+")
            {
                // Elevation steps are undone by applying the opposite adjustment of one level on
                // the same tile.
                adjustTileElevation(step.tileNum, -1);
                unsavedChanges = true;
            } else if (step.undoType == "Elev-")
            {
                adjustTileElevation(step.tileNum, 1);
                unsavedChanges = true;
            }

            undoStack.RemoveAt(lastPos);
        }
    }

    /// <summary>
    /// Appends one reversible step. No cap is applied here. Each undo type fills only the fields
    /// its undo branch reads: Paint and Fill use tileData, unit steps use unitData and
    /// extraUnitData, and light steps use lightData.
    /// </summary>
    void addUndoInfo(string undoType, int tileNum, List<BattleSpace> tileData, LoadedCharacter unitData = null, ExtraUnitData extraUnitData = null, LightInfo lightData = null)
    {
        Logger.Log("   adding undo info! undoType = " + undoType + ", tileNum = " + tileNum.ToString());
        if (tileData != null)
        {
            Logger.Log("      tileData.Count = " + tileData.Count.ToString());
        }
        MapEditorUndoInfo step = new MapEditorUndoInfo();
        step.tileNum = tileNum;
        step.undoType = undoType;
        step.tileData = tileData;
        step.unitData = unitData;
        step.unitExtraData = extraUnitData;
        step.lightData = lightData;
        undoStack.Add(step);
    }

    /// <summary>
    /// Row and column edits run once per click. All other modes begin a drag that overTile acts on.
    /// </summary>
    public void clickTile(int tileNum)
    {
        Logger.Log("clicked tile at spacePos " + tileNum.ToString());
        if (mode == "New Row")
        {
            // The whole undo history is discarded because these edits shift space positions.
            // Stored tileNum values would then point at different tiles.
            undoStack = new List<MapEditorUndoInfo>();      //not supported
            addRow(tileNum);
            // Turning off dragging stops the following hover from also applying a drag-mode edit.
            draggingMouse = false;
            unsavedChanges = true;
        } else if (mode == "New Column")
        {
            undoStack = new List<MapEditorUndoInfo>();      //not supported
            addColumn(tileNum);
            draggingMouse = false;
            unsavedChanges = true;
        } else if (mode == "Delete Row")
        {
            undoStack = new List<MapEditorUndoInfo>();      //not supported
            deleteRow(tileNum);
            draggingMouse = false;
            unsavedChanges = true;
        } else if (mode == "Delete Column")
        {
            undoStack = new List<MapEditorUndoInfo>();      //not supported
            deleteColumn(tileNum);
            draggingMouse = false;
            unsavedChanges = true;
        } else
        {
            draggingMouse = true;
        }
    }

    /// <summary>
    /// Called as the pointer moves over a tile. It always moves the selector. An edit happens only
    /// while dragging and only on entering a tile different from lastDraggedOver, so holding over
    /// one tile applies its action once. The return value is true when a map edit or dropper pick
    /// happened.
    /// </summary>
    public bool overTile(int tileNum)
    {
        positionSelector(tileNum);
        bool changeMade = false;
        if (draggingMouse == true && lastDraggedOver != tileNum)
        {
            Logger.Log("dragged over tile at spacePos " + tileNum.ToString() + " in " + mode + " mode");
            // An open unit or light properties window takes priority over the editing mode.
            // Dragging then fills the window's Y and X fields with the tile's coordinates instead
            // of editing the map.
            if (unitPropertiesWindowCG.interactable == true)
            {
                List<int> coords = getCoordsFromVectorPos(tileNum);
                if (coords.Count > 0)
                {
                    unitYPropertyField.text = coords[0].ToString();
                    unitXPropertyField.text = coords[1].ToString();
                    createParticleFountain(coords[0], coords[1], "Landing Smoke");
                    playSound("menuClick");
                }
            } else if (lightPropertiesWindowCG.interactable == true)
            {
                List<int> coords = getCoordsFromVectorPos(tileNum);
                if (coords.Count > 0)
                {
                    lightYPropertyField.text = coords[0].ToString();
                    lightXPropertyField.text = coords[1].ToString();
                    createParticleFountain(coords[0], coords[1], "Sparkle Burst");
                    playSound("menuClick");
                }
            }
            else if (mode == "Paint")
            {
                if (tileNum > -1 && tileNum < terrain.Count)
                {
                    // The tile is cloned before painting, so the undo step keeps the old contents
                    // rather than a reference that painting would change.
                    addUndoInfo("Paint", tileNum, new List<BattleSpace>() { Util.cloneBattleSpace(terrain[tileNum]) }, null, null, null);
                    paintTile(tileNum);
                    changeMade = true;
                    unsavedChanges = true;
                }
            }
            else if (mode == "Dropper")
            {
                if (tileNum > -1 && tileNum < terrain.Count)
                {
                    // Dropper selects the palette of the tile's tileset. It counts as a change for
                    // the caller but does not set unsavedChanges.
                    selectPalette(terrain[tileNum].tileset);
                    changeMade = true;
                }
            }
            else if (mode == "New Unit")
            {
                // An empty paintID means nothing is selected. Characters are placed without
                // checking the space for an existing character.
                if (paintID != "")
                {
                    LoadedCharacter unit = pullUnitFromLibrary(paintID, true);
                    addUndoInfo("New Unit", tileNum, null, unit, null, null);
                    createUnit(tileNum, paintArmy, getArmyInfo(paintArmy).colorName, paintFacing, null, null, unit, null);
                    List<int> coords = getCoordsFromVectorPos(tileNum);
                    if (coords.Count > 0)
                    {
                        createParticleFountain(coords[0], coords[1], "Landing Smoke");
                    }
                    unsavedChanges = true;
                    changeMade = true;
                }
            }
            else if (mode == "New Obj")
            {
                if (paintID != "")
                {
                    LoadedCharacter unit = pullUnitFromLibrary(paintID, false);
                    // An object is placed only if no unit of the same category already stands on
                    // the space, so one object and one bridge can share a tile but two bridges
                    // cannot.
                    if (getUnitOfCategoryOnSpace(tileNum, unit.category, -1).category == "Not Found")
                    {
                        addUndoInfo("New Obj", tileNum, null, unit, null, null);
                        createUnit(tileNum, paintArmy, getArmyInfo(paintArmy).colorName, paintFacing, null, null, unit, null);
                        List<int> coords = getCoordsFromVectorPos(tileNum);
                        if (coords.Count > 0)
                        {
                            createParticleFountain(coords[0], coords[1], "Landing Smoke");
                        }
                        unsavedChanges = true;
                        changeMade = true;
                    }
                }
            }
            else if (mode == "New Light")
            {
                // paintLightInfo is rebuilt with this tile's coordinates before addLight is called
                // with null.
                paintLightInfo = new LightInfo();
                paintLightInfo.coords = getCoordsFromVectorPos(tileNum);
                if (paintLightInfo.coords.Count > 0)
                {
                    // An undo step is pushed only when the space had no light yet, so painting
                    // over an existing light records nothing to undo.
                    if (getLightByCoords(paintLightInfo.coords[0], paintLightInfo.coords[1]) == null)
                    {
                        addUndoInfo("New Light", tileNum, null, null, null, paintLightInfo);
                    }
                    addLight(null);
                    List<int> coords = getCoordsFromVectorPos(tileNum);
                    createParticleFountain(coords[0], coords[1], "Sparkle Burst");
                    unsavedChanges = true;
                    changeMade = true;
                }
            }
            else if (mode == "Delete Unit")
            {
                // Only characters are targeted. The unit and its extra data are captured before
                // removal so undo can recreate it.
                LoadedCharacter unit = getUnitOfCategoryOnSpace(tileNum, "character", -1);
                if (unit.category != "Not Found")
                {
                    addUndoInfo("Delete Unit", tileNum, null, unit, getExtraData(unit.uniqueID), null);
                    removeUnit(unit.uniqueID);
                    List<int> coords = getCoordsFromVectorPos(tileNum);
                    createParticleFountain(coords[0], coords[1], "Unit Death");
                    unsavedChanges = true;
                    changeMade = true;
                }
            }
            else if (mode == "Delete Obj")
            {
                // Objects take precedence over bridges when both share the space, so the first
                // delete removes the object and a second delete removes the bridge.
                LoadedCharacter unit = getUnitOfCategoryOnSpace(tileNum, "object", -1);
                if (unit.category == "Not Found")
                {
                    unit = getUnitOfCategoryOnSpace(tileNum, "bridge", -1);
                }
                if (unit.category != "Not Found")
                {
                    addUndoInfo("Delete Obj", tileNum, null, unit, getExtraData(unit.uniqueID), null);
                    removeUnit(unit.uniqueID);
                    List<int> coords = getCoordsFromVectorPos(tileNum);
                    createParticleFountain(coords[0], coords[1], "Unit Death");
                    unsavedChanges = true;
                    changeMade = true;
                }
            }
            else if (mode == "Delete Light")
            {
                // lightData is indexed by space position, so an empty slot means there is no light
                // to delete.
                if (lightData[tileNum] != null)
                {
                    addUndoInfo("Delete Light", tileNum, null, null, null, lightData[tileNum]);
                    deleteLight(tileNum);
                    List<int> coords = getCoordsFromVectorPos(tileNum);
                    createParticleFountain(coords[0], coords[1], "Unit Death");
                    unsavedChanges = true;
                    changeMade = true;
                }
            }
            else if (mode == "Elev+")
            {
                addUndoInfo("Elev+", tileNum, null, null, null, null);
                adjustTileElevation(tileNum, 1);
                unsavedChanges = true;
                changeMade = true;
            }
            else if (mode == "Elev-")
            {
                addUndoInfo("Elev-", tileNum, null, null, null, null);
                adjustTileElevation(tileNum, -1);
                unsavedChanges = true;
                changeMade = true;
            }
            // Remembering the tile stops further movement within it from repeating the action.
            lastDraggedOver = tileNum;
        } else if (tileNum > -1 && tileNum < terrain.Count)
        {
            updateTerrainInspector(terrain[tileNum], getCoordsFromVectorPos(tileNum), getBridgeElevOnSpace(tileNum));
        }
        return changeMade;
    }

    /// <summary>
    /// A bridge elevation above -1 replaces the ground elevation shown. Fog-covered spaces hide
    /// their description, element, damage and modifiers, showing "???" with zero values and an
    /// empty modifier list.
    /// </summary>
    public void updateTerrainInspector(BattleSpace spaceInfo, List<int> coords, int bridgeElev)
    {
        terrainInspector.show();
        int viewElev = spaceInfo.elevation;
        if (bridgeElev > -1)
        {
            viewElev = bridgeElev;
        }
        if (spaceInfo.fogCovered == false)
        {
            terrainInspector.setText(spaceInfo.description, coords, viewElev, spaceInfo.damage, spaceInfo.element, spaceInfo.getStatModifiers());
        } else
        {
            terrainInspector.setText("???", coords, 0, 0, "???", new List<SpaceStatMod>());
        }
    }

    /// <summary>
    /// Resolves a load id to new unit data. Characters accept four forms: a player-spawn marker, a
    /// "Generate:" spec, a "Unique:" spec, or a loadID in characterLibrary. Objects, and characters
    /// that no earlier form produced, are looked up in objectLibrary. The result is null when
    /// nothing matches.
    /// </summary>
    LoadedCharacter pullUnitFromLibrary(string loadID, bool isCharacter)
    {
        LoadedCharacter result = null;
        if (isCharacter == true)
        {
            if (loadID == "FromPlayerRoster")
            {
                // The player-roster placeholder is a blank unit named "Player Spawn Point". The
                // spriteSet keeps the marker id.
                result = Util.formatNewUnitData();
                result.charName = new List<string>() { "Player Spawn", "Point" };
                result.category = "character";
                result.spriteSet = loadID;
            } else if (loadID.Contains("Generate:") == true)
            {
                // Fields are split on "/": class, name, species, gender, faction, then
                // optional level range, carry spec, salary multiplier and variance. Fewer than five
                // fields throws.
                List<string> infoSet = Util.splitString(loadID.Replace("Generate:", ""), '/');
                // The class field passes through the text processor first, and the literal result
                // "RANDOM" then picks a class suited to the species.
                string forceClass = Util.processText(infoSet[0], new DialogueInfo(), false, new List<LoadedCharacter>(), false);
                string forceName = infoSet[1];
                string forceSpecies = infoSet[2];
                string forceGender = infoSet[3];
                string forceFaction = infoSet[4];
                if (forceClass == "RANDOM")
                {
                    forceClass = Util.pickClassAtRandom(forceSpecies, new List<string>());
                }
                string charLevelStr = "";
                // Level defaults to 1 when the level field is missing or fails intRng parsing. A
                // parsed range is then sampled by ChooseFromRange.
                int charLevel = 1;
                if (infoSet.Count > 5)
                {
                    charLevelStr = infoSet[5];
                }
                // Inside the name field "|" stands for "/", since "/" is the field separator. The
                // result always contains a "/".
                forceName = forceName.Replace("|", "/");
                if (forceName.Contains("/") == false)
                {
                    forceName = forceName + "/";
                }
                intRng levelRng = new intRng(0, 0);
                if (levelRng.Parse(charLevelStr))
                {
                    charLevel = levelRng.ChooseFromRange();
                }
                Logger.Log("   charLevelStr is " + charLevelStr + ", which has resulted in charLevel = " + charLevel.ToString());

                bool generateInv = false;
                string generateInvMaterials = "";
                int generateInvQuality = 0;
                int salaryPercentageMultiplier = 0;
                // Carry spec looks like "true|materials|quality"; ":" in the materials stands for "/".
                // generateInv is set only when the spec contains "true".
                if (infoSet.Count > 6)
                {
                    // The check is case-insensitive and matches "true" anywhere in the field. For
                    // "True|Iron:Steel|2-4", materials become "Iron/Steel" and quality is drawn
                    // from 2-4.
                    if (Util.decapitalizeString(infoSet[6]).Contains("true") == true)
                    {
                        generateInv = true;
                        List<string> pList2 = Util.splitString(infoSet[6], '|');
                        if (pList2.Count > 1)
                        {
                            generateInvMaterials = pList2[1].Replace(":", "/");
                        }
                        if (pList2.Count > 2)
                        {
                            intRng invQualityRange = new intRng(0, 0);
                            if (invQualityRange.Parse(pList2[2]))
                            {
                                generateInvQuality = invQualityRange.ChooseFromRange();
                            }
                        }
                    }
                    else
                    {
                        generateInv = false;
                    }
                }
                // Salary multiplier and variance default to 0 when absent or unparsable.
                if (infoSet.Count > 7)
                {
                    int.TryParse(infoSet[7], out salaryPercentageMultiplier);
                }
                int salaryVariance = 0;
                if (infoSet.Count > 8)
                {
                    int.TryParse(infoSet[8], out salaryVariance);
                }
                result = charGenerator.generateGeneric(forceName, forceGender, forceFaction, forceClass, forceSpecies, "", generateInv, generateInvMaterials, generateInvQuality, "", "", charLevel, salaryPercentageMultiplier, salaryVariance);
            } else if (loadID.Contains("Unique:") == true)
            {
                // The "Unique:" form has the same field layout as "Generate:", but it needs six
                // fields, because the level at index 5 is read unconditionally.
                List<string> infoSet = Util.splitString(loadID.Replace("Unique:", ""), '/');
                string forceClass = null;
                if (infoSet[0] != null)
                {
                    forceClass = Util.processText(infoSet[0], new DialogueInfo(), false, new List<LoadedCharacter>(), false);
                }
                string forceName = infoSet[1];
                string forceSpecies = infoSet[2];
                string forceGender = infoSet[3];
                string forceFaction = infoSet[4];
                string charLevelStr = infoSet[5];
                int charLevel = 0;
                forceName = forceName.Replace("|", "/");
                if (forceName.Contains("/") == false)
                {
                    forceName = forceName + "/";
                }
                // An empty species leaves potentialRaces null instead of a one-entry list.
                List<string> potentialRaces = null;
                if (forceSpecies != null && forceSpecies != "")
                {
                    potentialRaces = new List<string>() { forceSpecies };
                }
                // "3-5" is split and passed to UnityEngine.Random.Range with ints, whose upper
                // bound is exclusive, so the level is 3 or 4. Unlike the Generate form, this uses
                // int.Parse, which throws on non-numeric parts.
                if (charLevelStr.Contains("-") == true)
                {
                    string[] pList = charLevelStr.Split('-');
                    charLevel = UnityEngine.Random.Range(int.Parse(pList[0]), int.Parse(pList[1]));
                } else
                {
                    // A single value is parsed directly, and unparsable text leaves the level at
                    // 0.
                    int.TryParse(charLevelStr, out charLevel);
                }
                Logger.Log("   charLevelStr is " + charLevelStr + ", which has resulted in charLevel = " + charLevel.ToString());

                bool generateInv = false;
                string generateInvMaterials = "";
                int generateInvQuality = 0;
                int salaryPercentageMultiplier = 0;
                if (infoSet.Count > 6)
                {
                    if (Util.decapitalizeString(infoSet[6]).Contains("true") == true)
                    {
                        generateInv = true;
                        List<string> pList2 = Util.splitString(infoSet[6], '|');
                        if (pList2.Count > 1)
                        {
                            generateInvMaterials = pList2[1].Replace(":", "/");
                        }
                        if (pList2.Count > 2)
                        {
                            intRng invQualityRange = new intRng(0, 0);
                            if (invQualityRange.Parse(pList2[2]))
                            {
                                generateInvQuality = invQualityRange.ChooseFromRange();
                            }
                        }
                    }
                    else
                    {
                        generateInv = false;
                    }
                }
                if (infoSet.Count > 7)
                {
                    int.TryParse(infoSet[7], out salaryPercentageMultiplier);
                }
                int salaryVariance = 0;
                if (infoSet.Count > 8)
                {
                    int.TryParse(infoSet[8], out salaryVariance);
                }
                Logger.Log("   generating unique unit; forceClass = " + forceClass + ", forceName = " + forceName + ", level " + charLevel.ToString());
                // The same level is passed as both minimum and maximum, so the generated character
                // gets exactly charLevel.
                result = charGenerator.generateChar(potentialRaces, charLevel, charLevel, forceClass, forceName, forceGender, generateInv, generateInvMaterials, generateInvQuality, "", "", salaryPercentageMultiplier, salaryVariance, null, null);
            } else 
            {
                // The first template whose "loadID" entry equals loadID is converted. Templates
                // without that key are skipped.
                for (int k = 0; k < characterLibrary.Count; k++)
                {
                    string unitLoadID;
                    characterLibrary[k].TryGetValue("loadID", out unitLoadID);
                    if (unitLoadID != null && unitLoadID == loadID)
                    {
                        result = Util.convertTemplateToUnit(characterLibrary[k]);
                        break;
                    }
                }
            }
        }
        // Also reached for character ids that no character form produced, so an id found only
        // among objects still resolves.
        if (isCharacter == false || result == null)
        {
            for (int k = 0; k < objectLibrary.Count; k++)
            {
                string unitLoadID;
                objectLibrary[k].TryGetValue("loadID", out unitLoadID);
                if (unitLoadID != null && unitLoadID == loadID)
                {
                    result = Util.convertTemplateToUnit(objectLibrary[k]);
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Makes a helper transform under this object at the centre of a map cell, at ground elevation,
    /// using the same row-major cell layout as the placement code. The result is null when the
    /// coordinates are off the map.
    /// </summary>
    public Transform getTransformFromCoords(int atCoordY, int atCoordX)
    {
        Transform result = null;
        Logger.Log("  running getTransformFromCoords() in MapEditorScript at " + atCoordY.ToString() + " , " + atCoordX.ToString());
        Logger.Log("     mapHeight = " + mapHeight.ToString() + " , mapWidth = " + mapWidth.ToString() );
        if (atCoordY >= 0 && atCoordY < mapHeight)
        {
            if (atCoordX >= 0 && atCoordX < mapWidth)
            {
                GameObject tempObj = Instantiate(Resources.Load("Blank"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
                tempObj.transform.SetParent(this.transform);
                // The helper copies this object's rotation, so the Translate calls below move it
                // along the editor's own axes.
                tempObj.transform.rotation = this.transform.rotation;
                int atPos = getVectorPosFromCoords(atCoordY, atCoordX);
                float placeAtX = atCoordX * spaceSize + 0.5f * spaceSize;    //newX*1 + 0.5, basically; half the space is to offset from the edge to the center
                float placeAtZ = atCoordY * spaceSize + 0.5f * spaceSize;    //newY*1 + 0.5, basically
                float placeAtY = getElevOnSpace(atPos) * elevHeightUnit;
                tempObj.transform.Translate(Vector3.right * placeAtX);
                // Moving back by the row offset matches the negated Z used elsewhere. With
                // spaceSize 1, row 2 ends 2.5 units toward the back.
                tempObj.transform.Translate(Vector3.back * placeAtZ);
                tempObj.transform.Translate(Vector3.up * placeAtY);
                result = tempObj.transform;
            }
        }
        return result;
    }

    //creates a new particle fountain of the given type at the given map coordinates
    public void createParticleFountain(int atY, int atX, string ofType)
    {
        Logger.Log(">> running createParticleFountain() in MapEditorScript at " + atY.ToString() + " , " + atX.ToString() + ", of type " + ofType);
        GameObject fountainObj = Instantiate(Resources.Load("Particles/_ParticleFountain"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        Transform fountainTransform = getTransformFromCoords(atY, atX);
        fountainObj.transform.SetParent(this.transform);
        // The fountain starts at this object's origin and is then moved by the helper's X, Y and Z
        // along its own local axes.
        fountainObj.transform.position = this.transform.position;
        if (fountainTransform != null)
        {
            fountainObj.transform.Translate(Vector3.right * fountainTransform.position.x);
            fountainObj.transform.Translate(Vector3.up * fountainTransform.position.y);
            fountainObj.transform.Translate(Vector3.forward * fountainTransform.position.z);
            // The fountain is tipped 270 degrees about its local X before it sprays.
            fountainObj.transform.Rotate(270, 0, 0, Space.Self);
            particleFountains.Add(fountainObj);
            ParticleFountainScript newSpray = fountainObj.GetComponent<ParticleFountainScript>();
            newSpray.id = particleFountains.Count - 1;
            newSpray.spray(ofType, atY, this.gameObject);
        } else
        {
            Logger.Log("  ERROR: fountainTransform at " + atY.ToString() + " , " + atX.ToString() + " is null!");
        }
    }

    //removes a particle effect
    public void removeParticleFountain(int atPos)
    {
        // Every fountain after the removed one moves down one slot, so its id is decremented to
        // keep ids equal to list indexes. Removing index 2 of five changes ids 3 and 4 to 2 and 3.
        for (int i = particleFountains.Count - 1; i > atPos; i--)
        {
            particleFountains[i].GetComponent<ParticleFountainScript>().id--;
        }
        Destroy(particleFountains[atPos]);
        particleFountains.RemoveAt(atPos);
    }
}
