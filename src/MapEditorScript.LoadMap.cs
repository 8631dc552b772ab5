/*
 * Loads a saved map into the editor. showLoadMapWindow either sends the user to the save prompt or
 * opens the scene picker; confirmMap takes the picked name, and openMap hands it to loadLevel.
 * loadLevel has LoadLevel.newLevel parse the map and clears the editor. It then either regenerates
 * a procedurally generated map from its stored ranges or rebuilds the stored terrain, units and
 * lights. Last, it copies dialogue, scripts, conditions, objectives and level settings into editor
 * fields. populateBattlefield fills the per-space unit lists from LoadLevel.unitTypes once the map
 * size is known.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System;
using System.Linq;
using TMPro;


public partial class MapEditorScript : MonoBehaviour
{

    public void showLoadMapWindow()
    {
        // When there are unsaved changes the save prompt opens instead, unless
        // ignoreUnsavedChanges is set.
        if ( unsavedChanges == true  && ignoreUnsavedChanges == false)
        {
            showSaveAndNewSceneWindow("loading");
        } else
        {
            // The flag is cleared here, so it skips the unsaved-changes check for one call only.
            ignoreUnsavedChanges = false;
            hideWindows();
            mainText.text = "Select a map to load, then click the confirm button.";
            loadSceneWindowScript.show();
            loadSceneWindowScript.showScenes();
        }
    }

    public void hideLoadMapWindow()
    {
        loadSceneWindowScript.hide();
    }

    public void confirmMap()
    {
        selectedMap = loadSceneWindowScript.getSceneName();
        // A null or empty name leaves the editor unchanged.
        if (selectedMap != null && selectedMap != "")
        {
            openMap();
        }
    }

    private void getScriptNames()
    {
        // Rebuilt from scratch, so scriptNames holds one name per loaded script, in the same
        // order.
        scriptNames = new List<string>();
        for (int i = 0; i < loadedScripts.Count; i++)
        {
            scriptNames.Add(loadedScripts[i].scriptName);
        }
    }

    private void openMap()
    {
        if ( selectedMap != null )
        {
            Logger.Log("running openMap() in MapEditor; selectedMap = " + selectedMap);
            if (selectedMap != "")
            {
                hideWindows();
                loadLevel(selectedMap);
                playSound("menuSelect");
            }
        }
    }

    private void loadLevel( string sceneName )
    {
        Logger.Log("   currCampaign = " + Util.currCampaign + "; mapName being set to " + sceneName);
        // Every LoadLevel static field read below (armies, terrain, unitTypes, lights, dialogue,
        // levelInfo and the rest) is read after this call, so the call must come first.
        LoadLevel.newLevel(Util.currCampaign, sceneName, true);

        mapName = sceneName;
        clearMap();
        
        //army info
        if (LoadLevel.armies != null)
        {
            Logger.Log("   LoadLevel.armies.Count = " + LoadLevel.armies.Count);
            // A null army list and an empty one both fall back to Util.getDefaultArmyInfo(2).
            if ( LoadLevel.armies.Count > 0 )
            {
                armyInfo = LoadLevel.armies;
            } else
            {
                armyInfo = Util.getDefaultArmyInfo(2);
            }
        } else
        {
            armyInfo = Util.getDefaultArmyInfo(2);
        }

        // Joins the army numbers with commas; armies numbered 0, 1 and 3 give "0,1,3".
        string allegiances = "";
        for (int i = 0; i < armyInfo.Count; i++)
        {
            allegiances += armyInfo[i].num;
            if (i < armyInfo.Count - 1)
            {
                allegiances += ",";
            }
        }
        generateArmyPicker.passData(1, allegiances, 1);


        // Procedurally generated maps are regenerated from stored rules rather than read tile by
        // tile, so no stored lights are added on this path.
        if (LoadLevel.procGenLevel)
        {
            Logger.Log("     proc gen map detected! gathering parameters to run randomizeMap()...");
            ProcGenInfo pgi = LoadLevel.procGenInfo;

            genLogicPicker.passData(genLogicTypes, pgi.genLogic);
            // The values shown in the pickers and the values passed to randomizeMap come from
            // a single ChooseFromRange call each, so they match.
            int hazardFreq = pgi.hazardFreq.ChooseFromRange();
            int hazardArea = pgi.hazardArea.ChooseFromRange();
            int maxElev = pgi.maxElev.ChooseFromRange();
            int elevSmoothing = pgi.elevSmoothing.ChooseFromRange();
            int deploymentSpawns = pgi.deploymentSpawns.ChooseFromRange();
            // Each picker gets the chosen value plus its allowed range as a string.
            genHazardFreqPicker.passData(hazardFreq, "0-10", 1);
            genHazardAreaPicker.passData(hazardArea, "1-10", 1);
            genMaxHeightPicker.passData(maxElev, "1-4", 1);
            genSmoothingPicker.passData(elevSmoothing, "1-10", 1);
            deploySpawnsPicker.passData(deploymentSpawns, "0-18", 5);
            deployArmyPicker.passData(pgi.deploymentArmy, "0-1", 1);
            
            objectsToGenerate = pgi.objectsToGenerate;
            armiesToGenerate = pgi.armiesToGenerate;

            populateObjGroupFields();
            populateArmyGroupFields();

            mapWidth = pgi.mapWidth;
            mapHeight = pgi.mapHeight;

            randomizeMap(pgi.genLogic, pgi.tilesets, pgi.hazardSets, hazardFreq, hazardArea, maxElev, elevSmoothing, deploymentSpawns, pgi.deploymentArmy);
            autoZoom();
        } 
        else
        {
            mapHeight = LoadLevel.levelHeight;
            mapWidth = LoadLevel.levelWidth;
            // terrain now refers to the same list object as LoadLevel.terrain, not a copy, since
            // only the reference is assigned.
            terrain = LoadLevel.terrain;
            newMap();
            // populateBattlefield runs after mapHeight and mapWidth are set, because it sizes the
            // unit lists from them.
            populateBattlefield();
            addLights(LoadLevel.lights);
        }

        loadedDialogue = LoadLevel.dialogue;
        loadedScripts = LoadLevel.scripts;
        conditions = LoadLevel.rawConditions;
        objectives = LoadLevel.objectives;

        // Must follow the loadedScripts assignment above, or scriptNames would list the previous
        // map's scripts.
        getScriptNames();

        Logger.Log("   loadedScripts.Count = " + loadedScripts.Count + "; loadedDialogue.Count = " + loadedDialogue.Count  );

        checkForGlobalLighting();
        checkForWeather();

        if (LoadLevel.levelInfo != null)
        {
            // A missing key leaves music null, since TryGetValue sets the out value to its
            // default.
            LoadLevel.levelInfo.TryGetValue("musictrack", out music);
            playMusic(music);

            string tWinAura = "";
            LoadLevel.levelInfo.TryGetValue("winAura", out tWinAura);
            // A missing key keeps the previous winAura, while a present but non-numeric value
            // makes it 0, because int.TryParse writes 0 on failure; the morale values below follow
            // the same rule.
            if (tWinAura != null)
            {
                int.TryParse(tWinAura, out winAura);
            }

            string tWinMorale = "";
            string tLossMorale = "";
            LoadLevel.levelInfo.TryGetValue("winMorale", out tWinMorale);
            LoadLevel.levelInfo.TryGetValue("lossMorale", out tLossMorale);

            if (tWinMorale != null)
            {
                int.TryParse(tWinMorale, out winMorale);
            }
            if (tLossMorale != null)
            {
                int.TryParse(tLossMorale, out lossMorale);
            }

            LoadLevel.levelInfo.TryGetValue("nextbattle", out nextScene);
            LoadLevel.levelInfo.TryGetValue("saveable", out saveable);
            LoadLevel.levelInfo.TryGetValue("procgen", out procGenMap);
            LoadLevel.levelInfo.TryGetValue("maptype", out mapType);
            // Any other value, a missing key included, marks the map as not multiplayer.
            if ( mapType == "Multiplayer" )
            {
                isMultiplayer = true;
            }
            else
            {
                isMultiplayer = false;
            }
        }

        // Undo history from the previous map is dropped, and the freshly loaded map counts as
        // saved.
        undoStack = new List<MapEditorUndoInfo>();
        mainText.text = mapName + " successfully loaded!";
        campaignText.text = Util.currCampaign + ": " + mapName;
        mode = "New Unit";
        paintID = "";
        mapIsLoaded = true;
        unsavedChanges = false;
    }


    /// <summary>
    /// Pads units to at least one list per space (a 3 by 4 map needs 12) without touching lists
    /// already there, then creates one unit per entry of LoadLevel.unitTypes.
    /// </summary>
    public void populateBattlefield()
    {
        Logger.Log("running populateBattlefield() in MapEditorScript");
        for (int i = 0; i < mapHeight * mapWidth; i++)
        {
            if (units.Count <= i)
            {
                units.Add(new List<LoadedCharacter>());
            }
        }

        for (int i = 0; i < LoadLevel.unitTypes.Count; i++)
        {
            string spawnTurn, army, y, x, loadID, inv, facing, tags, triggers;

            LoadLevel.unitTypes[i].TryGetValue("Spawn Turn", out spawnTurn);
            LoadLevel.unitTypes[i].TryGetValue("Y Coord", out y);
            LoadLevel.unitTypes[i].TryGetValue("X Coord", out x);
            LoadLevel.unitTypes[i].TryGetValue("Army", out army);
            // int.Parse throws if a coordinate, army or spawn-turn entry is missing (null) or not
            // numeric, which stops the whole loop.
            int armyInt = int.Parse(army);
            int yInt = int.Parse(y);
            int xInt = int.Parse(x);
            int spawnTurnInt = int.Parse(spawnTurn);

            LoadLevel.unitTypes[i].TryGetValue("Load ID", out loadID);
            LoadLevel.unitTypes[i].TryGetValue("Inventory", out inv);
            LoadLevel.unitTypes[i].TryGetValue("Facing", out facing);
            LoadLevel.unitTypes[i].TryGetValue("Tags", out tags);
            LoadLevel.unitTypes[i].TryGetValue("Triggers", out triggers);

            if (loadID != null)
            {
                Logger.Log("   unit loadID is " + loadID);
                // Y is passed before X; a negative position counts as off the map, and the unit is
                // skipped.
                int spacePos = getVectorPosFromCoords(yInt, xInt);
                if (spacePos > -1)
                {
                    int unitNum = createUnit(spacePos, armyInt, getArmyInfo(armyInt).colorName, facing, tags,  null,  pullUnitFromLibrary(loadID, true), null);
                    addExtraDataForUnit(unitNum, loadID, spawnTurnInt, tags, triggers, inv);
                    if (unitNum == -1)
                    {
                        Logger.Log("   !!!!!!! character with load ID " + loadID + " not found!");
                    }
                } else
                {
                    Logger.Log("ERROR: unit " + loadID + " will spawn off the map! skipping.");
                }
            }
            else
            {
                Logger.Log("   ERROR: loadID is null");
            }

        }
    }
}
