/*
 * Writes the current map to an XML file in the campaign's Maps folder. saveMap builds a Level root
 * node whose attributes hold the level settings. It then collects flat nodes (armies, conditions,
 * objectives and, for maps that are not procedurally generated, tilesets, tile rows, lights,
 * elevation rows and units), parent nodes (generation rules and scripts) and grandparent nodes
 * (dialogue), each list coming from a helper that reads editor state. Tile and elevation rows walk
 * terrain row by row, so terrain must hold at least mapHeight times mapWidth entries. All three
 * lists go to SaveXML.saveNewXML, and the unsaved-change flags clear only when it reports success.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System;
using TMPro;

public partial class MapEditorScript : MonoBehaviour
{
    /// <summary>
    /// Public entry point that saves unconditionally, unlike ensureMapIsSaved.
    /// </summary>
    public void clickSave()
    {
        saveMap();
    }

    /// <summary>
    /// Counts distinct armies among character units only; characters in armies 0, 0 and 2 give 2,
    /// and a map with no characters gives 0.
    /// </summary>
    private int getMaxPlayers()
    {
        List<int> armies = new List<int>();
        for (int i = 0; i < units.Count; i++)
        {
            for (int j = 0; j < units[i].Count; j++)
            {
                if (units[i][j].category == "character")
                {
                    if (!Util.isIntInList(armies, units[i][j].unitArmy))
                    {
                        armies.Add(units[i][j].unitArmy);
                    }
                }
            }
        }
        return armies.Count;
    }

    private Dictionary<string, string> createTilesetReference()
    {
        Dictionary<string, string> tilesetReference = new Dictionary<string, string>();
        int counter = 0;
        countTilesets();
        // Each key in tilesetCount gets the label Util.convertIntToTileCharacter returns for its
        // position in enumeration, counting from 0; the Tileset nodes written beside the rows
        // carry the same mapping.
        foreach (KeyValuePair<string, int> set in tilesetCount)
        {
            tilesetReference.Add(set.Key, Util.convertIntToTileCharacter(counter));
            counter++;
        }
        return tilesetReference;
    }

    /// <summary>
    /// Builds one string per map row: each tile is its tileset label, a dot and the tile character
    /// from LoadLevel.getTileCharacter, with commas between tiles.
    /// </summary>
    private List<string> serializeRows( Dictionary<string, string> tilesetReference )
    {
        Logger.Log("running serializeRows() in MapEditorScript");
        List<string> rows = new List<string>();

        // Starts at -1 and is incremented before use, so the tile at row i, column j is terrain[i
        // * mapWidth + j]; on a 3-wide map, row 1 column 2 reads terrain[5].
        int spacePos = -1;
        for ( int i = 0; i < mapHeight; i++ )
        {
            string row = "";
            for ( int j = 0; j < mapWidth; j++ )
            {
                spacePos += 1;
                string tileLabel = "";
                tilesetReference.TryGetValue( terrain[spacePos].tileset, out tileLabel );
                // TryGetValue leaves tileLabel null for a tileset with no label; such a tile is
                // logged and left out, so that row has fewer entries than mapWidth.
                if (tileLabel != null)
                {
                    tileLabel = tileLabel + "." + LoadLevel.getTileCharacter(terrain[spacePos].tileset, terrain[spacePos].tileID);
                    row += tileLabel;
                    if (j < mapWidth - 1)
                    {
                        row += ",";
                    }
                }
                else
                {
                    Logger.Log("ERROR: could not find tilesetReference for " + terrain[spacePos].tileset + " tileset!");
                }
            }
            rows.Add(row);
        }

        return rows;
    }


    /// <summary>
    /// Same row-major walk as serializeRows, writing elevations alone: a 3-wide row with elevations
    /// 0, 1 and 2 becomes "0,1,2".
    /// </summary>
    private List<string> serializeRowElevs()
    {
        List<string> rows = new List<string>();

        int spacePos = -1;
        for (int i = 0; i < mapHeight; i++)
        {
            string row = "";
            for (int j = 0; j < mapWidth; j++)
            {
                spacePos += 1;
                string elev = terrain[spacePos].elevation + "";
                row += elev;
                if (j < mapWidth - 1)
                {
                    row += ",";
                }
            }
            rows.Add(row);
        }

        return rows;
    }

    /// <summary>
    /// Makes one Light node per non-null entry of lightData, skipping the empty spaces between
    /// lights.
    /// </summary>
    private List<nodeData> createLightNodes()
    {
        Logger.Log("running createLightNodes() in MapEditorScript");
        List<nodeData> nodes = new List<nodeData>();
        for ( int i = 0; i < lightData.Count; i++ )
        {
            if ( lightData[i] != null )
            {
                LightInfo li = lightData[i];
                nodeData lightNode = new nodeData();

                string value = "";
                // Every light is saved as a point light, with an empty node value and all its data
                // in attributes.
                string type = "Point Light";
                string size = li.size + "";
                string intensity = li.intensity + "";
                string x = li.coords[0] + "";
                string y = li.coords[1] + "";
                string A = li.A + "";
                string R = li.R + "";
                string G = li.G + "";
                string B = li.B + "";
                string animType = li.animType;
                lightNode.set("Light", value);
                lightNode.attributes.Add("type", type);
                lightNode.attributes.Add("size", size);
                lightNode.attributes.Add("intensity", intensity);
                // The "y" attribute gets coords[0] and "x" gets coords[1], the column index that
                // deleteColumn compares against; the local names x and y follow coords, not the
                // attribute keys.
                lightNode.attributes.Add("y", x);
                lightNode.attributes.Add("x", y);
                lightNode.attributes.Add("A", A);
                lightNode.attributes.Add("R", R);
                lightNode.attributes.Add("G", G);
                lightNode.attributes.Add("B", B);
                lightNode.attributes.Add("animType", animType);

                nodes.Add(lightNode); 
            }
        }
        return nodes;
    }

    /// <summary>
    /// Counts every unit whose category is character across all spaces; other categories are
    /// ignored.
    /// </summary>
    private int countCharacters()
    {
        int numOfCharacters = 0;
        for ( int i = 0; i < units.Count; i++ )
        {
            for ( int j = 0; j < units[i].Count; j++ )
            {
                if ( units[i][j].category == "character" )
                {
                    numOfCharacters += 1;
                }
            }
        }
        Logger.Log("running countCharacters() in MapEditorScript; totalCharacters = " + numOfCharacters);
        return numOfCharacters;
    }

    /// <summary>
    /// Orders units for saving: pass 0 takes every non-character unit, then pass i takes characters
    /// of army i - 1. Nine passes cover armies 0 to 7, so characters in any higher army are
    /// not saved.
    /// </summary>
    private List<nodeData> createUnitNodes()
    {
        Logger.Log("running createUnitNodes() in MapEditorScript");
        List<nodeData> nodes = new List<nodeData>();
        List<LoadedCharacter> unitsToSave = new List<LoadedCharacter>();
        // Nine passes over every space, so the work is nine times the unit total; within a pass
        // units keep space order, so the file lists non-character units first and then characters
        // army by army.
        for ( int i = 0; i < 9; i++ )
        {
            //go through each army index: 0....7.
            for (int j = 0; j < units.Count; j++)
            {
                for (int k = 0; k < units[j].Count; k++)
                {
                    //units not belonging to an army are handled in pass 0 so they save first
                    if (i == 0)
                    {
                        if (units[j][k].category != "character")
                        {
                            unitsToSave.Add(units[j][k]);
                        }
                    }
                    else {
                        if ( units[j][k].category == "character" && units[j][k].unitArmy == ( i - 1 ) )
                        {
                            unitsToSave.Add(units[j][k]);
                        }
                    }
                }
            }
        }

        Logger.Log("   units organized; creating " + unitsToSave.Count + " unit nodes");
        for ( int u = 0; u < unitsToSave.Count; u++ )
        {
            LoadedCharacter lc = unitsToSave[u];
            ExtraUnitData eud;
            // A unit with no unitExtraData entry gets a null eud and produces no node.
            unitExtraData.TryGetValue( lc.uniqueID, out eud);

            if ( eud != null )
            {
                nodeData unitNode = new nodeData();
                string value = "";
                string spawnTurn = eud.spawnTurn + "";
                string unitArmy = lc.unitArmy + "";
                string loadID = eud.loadID;
                string x = lc.coords[0] + "";
                string y = lc.coords[1] + "";
                string facing = lc.facing;
                string bonusInv = eud.bonusInv;
                string bonusTags = eud.bonusTags;
                string bonusTriggers = eud.bonusTriggers;
                // An empty inventory is written as None so the field is never blank.
                if ( bonusInv == "" )
                {
                    bonusInv = "None";
                }

                // Fields are joined by commas in a fixed order; a unit with spawn turn 1, army 0
                // and coords 2 and 5 gives 1,0, then its load ID, then 2,5, its facing and its
                // inventory.
                value = spawnTurn + "," + unitArmy + "," + loadID + "," + x + "," + y + "," + facing + "," + bonusInv;
                unitNode.set("Unit", value);
                // Tags and triggers go into attributes and are left out entirely when empty.
                if ( bonusTags != "" )
                {
                    unitNode.attributes.Add("tag", bonusTags);
                }
                if (bonusTriggers != "")
                {
                    unitNode.attributes.Add("trigger", bonusTriggers);
                }
                nodes.Add(unitNode);
            }   
        }
        return nodes;
    }

    /// <summary>
    /// Writes one ProcGenRules parent holding seven fixed children (dimensions, logic, tilesets,
    /// hazard sets, hazards, elevation, deployment), followed by one Objects child per object group
    /// and one Armies child per army group.
    /// </summary>
    private List<parentNode> createProcGenNodes()
    {
        Logger.Log("running createProcGenNodes() in MapEditorScript");
        List<parentNode> nodes = new List<parentNode>();

        parentNode nodeParent = new parentNode();
        // The parent node's own value is empty; all rules live in its children.
        nodeParent.set("ProcGenRules", "");

        List<string> tilesets = getGenTilesets();
        List<string> hazardtilesets = getGenHazardSets();
        // Values come from the pickers as they stand now, not from the ranges loaded with the map,
        // so a save keeps whatever single values were last picked or loaded.
        int hazardFreq = genHazardFreqPicker.getValue();
        int hazardArea = genHazardAreaPicker.getValue();
        int maxHeight = genMaxHeightPicker.getValue();
        int smoothing = genSmoothingPicker.getValue();
        string logic = genLogicPicker.getText();
        int spawnSpots = deploySpawnsPicker.getValue();
        int army = deployArmyPicker.getValue();

        nodeData node1 = new nodeData();
        node1.set("Dimensions", "");
        node1.attributes.Add("width", mapWidth + "");
        node1.attributes.Add("height", mapHeight + "");
        nodeParent.children.Add(node1);

        nodeData node2 = new nodeData();
        node2.set("Logic", logic);
        nodeParent.children.Add(node2);

        nodeData node3 = new nodeData();
        node3.set("Tilesets", Util.concatenateStringList(tilesets, "/", true));
        nodeParent.children.Add(node3);

        nodeData node4 = new nodeData();
        node4.set("HazardSets", Util.concatenateStringList(hazardtilesets, "/", true));
        nodeParent.children.Add(node4);

        nodeData node5 = new nodeData();
        node5.set("Hazards", "");
        node5.attributes.Add("frequency", hazardFreq + "");
        node5.attributes.Add("area", hazardArea + "");
        nodeParent.children.Add(node5);

        nodeData node6 = new nodeData();
        node6.set("Elevation", "");
        node6.attributes.Add("maximum", maxHeight + "");
        node6.attributes.Add("smoothing", smoothing + "");
        nodeParent.children.Add(node6);

        nodeData node7 = new nodeData();
        node7.set("Deployment", "");
        node7.attributes.Add("army", army + "");
        node7.attributes.Add("numOfSpots", spawnSpots + "");
        nodeParent.children.Add(node7);

        for ( int i = 0; i < objectsToGenerate.Count; i++ )
        {
            Logger.Log("   creating node for objectsToGenerate " + i);
            nodeData node = new nodeData();
            // Group numbers are list positions starting at 0, so two groups save as Group 0 and
            // Group 1.
            node.set("Objects", "Group " + i);
            node.attributes.Add("num", objectsToGenerate[i].numberOfObjs + "");
            node.attributes.Add("types", Util.concatenateStringList(objectsToGenerate[i].permittedTypes, "/", true));
            node.attributes.Add("itemChance", objectsToGenerate[i].itemChance + "");
            node.attributes.Add("itemCommonalityRange", objectsToGenerate[i].itemCommonalityRange + "");
            nodeParent.children.Add(node);
        }

        for ( int i = 0; i < armiesToGenerate.Count; i++ )
        {
            Logger.Log("   creating node for armiesToGenerate " + i);
            nodeData node = new nodeData();
            node.set("Armies", "Group " + i);
            node.attributes.Add("army", armiesToGenerate[i].armyNum + "");
            node.attributes.Add("group", armiesToGenerate[i].groupNum + "");
            node.attributes.Add("numOfUnits", armiesToGenerate[i].numberOfUnits + "");
            // isUnique is always written as false.
            node.attributes.Add("isUnique", "false");
            node.attributes.Add("levelRange", armiesToGenerate[i].levelRange + "");
            node.attributes.Add("classes", Util.concatenateStringList(armiesToGenerate[i].permittedClasses, "/", true));
            node.attributes.Add("forceName", armiesToGenerate[i].forceName);
            node.attributes.Add("forceSpecies", armiesToGenerate[i].forceSpecies);
            node.attributes.Add("itemChance", armiesToGenerate[i].itemChance + "");
            node.attributes.Add("itemCommonalityRange", armiesToGenerate[i].itemCommonalityRange + "");
            nodeParent.children.Add(node);
        }

        nodes.Add(nodeParent);

        return nodes;
    }

    /// <summary>
    /// A null loadedScripts yields an empty list; otherwise each script becomes a Script parent
    /// named after it, with one Action child per action, in order.
    /// </summary>
    private List<parentNode> createScriptNodes()
    {
        Logger.Log("running createScriptNodes() in MapEditorScript");
        List<parentNode> nodes = new List<parentNode>();
        if (loadedScripts != null)
        {
            for (int i = 0; i < loadedScripts.Count; i++ )
            {
                Logger.Log("   creating node for script " + loadedScripts[i].scriptName);
                parentNode nodeParent = new parentNode();
                nodeParent.set("Script", loadedScripts[i].scriptName);

                for ( int j = 0; j < loadedScripts[i].actions.Count; j++ )
                {
                    nodeData actionNode = new nodeData();
                    actionNode.set("Action", loadedScripts[i].actions[j]);
                    nodeParent.children.Add(actionNode);
                }

                nodes.Add(nodeParent);
            }
        }
        return nodes;
    }


    /// <summary>
    /// Turns each conversation into a Dialogue grandparent, each branch into a Branch parent, and
    /// each action and reply into a child node.
    /// </summary>
    private List<grandParentNode> createDialogueNodes()
    {
        Logger.Log("running createDialogueNodes() in MapEditorScript");
        List<grandParentNode> nodes = new List<grandParentNode>();
        if (loadedDialogue != null)
        {
            for (int i = 0; i < loadedDialogue.Count; i++)
            {
                Logger.Log("   creating node for dialogue " + loadedDialogue[i].convID + ", with " + loadedDialogue[i].branches.Count + " branches");
                grandParentNode nodeGrandparent = new grandParentNode();
                nodeGrandparent.set("Dialogue", "");
                // The trigger attribute is trigger/params when params exist, trigger/ when only a
                // trigger exists, and is omitted when both are null; C# concatenation turns a null
                // trigger beside params into /params.
                if ( loadedDialogue[i].triggerParams != null )
                {
                    nodeGrandparent.attributes.Add("trigger", loadedDialogue[i].trigger + "/" + loadedDialogue[i].triggerParams);
                } else if ( loadedDialogue[i].trigger != null )
                {
                    nodeGrandparent.attributes.Add("trigger", loadedDialogue[i].trigger + "/");
                }
                nodeGrandparent.attributes.Add("convID", loadedDialogue[i].convID);
                nodeGrandparent.attributes.Add("r", Util.boolToString( loadedDialogue[i].repeatable ));

                //add each branch of dialogue
                for (int j = 0; j < loadedDialogue[i].branches.Count; j++)
                {
                    DialogueBranch branch = loadedDialogue[i].branches[j];
                    parentNode nodeParent = new parentNode();
                    // Speaker and text share one value, joined by a slash.
                    nodeParent.set("Branch", branch.speakerName + "/" + branch.text);
                    nodeParent.attributes.Add("num", branch.num + "");
                    Logger.Log("     - adding branch num: " + branch.num);
                    // The name and inputText attributes appear only when the branch has a name or
                    // shows an input field.
                    if ( branch.branchName != null )
                    {
                        nodeParent.attributes.Add("name", branch.branchName);
                        Logger.Log("      branch name: " + branch.branchName);
                    }
                    if ( branch.showInputField == true )
                    {
                        nodeParent.attributes.Add("inputText", "true");
                        Logger.Log("      inputText: " + branch.showInputField);
                    }

                    //add the actions for that branch
                    for (int k = 0; k < branch.actions.Count; k++)
                    {
                        // Within each branch, all Action children come before the Reply children.
                        nodeData actionNode = new nodeData();
                        actionNode.set("Action", branch.actions[k]);
                        nodeParent.children.Add(actionNode);
                    }

                    //add the replies for that branch
                    for (int k = 0; k < branch.replies.Count; k++)
                    {
                        nodeData replyNode = new nodeData();
                        replyNode.set("Reply", branch.replies[k]);
                        nodeParent.children.Add(replyNode);
                    }

                    nodeGrandparent.children.Add(nodeParent);
                }

                nodes.Add(nodeGrandparent);
            }
        }
        return nodes;
    }

    /// <summary>
    /// Saves only when no file for this map exists yet in the campaign's Maps folder; an existing
    /// file is left as is, even if there are unsaved changes.
    /// </summary>
    public void ensureMapIsSaved()
    {
        bool saveNeeded = true;
        string campaignName = Util.currCampaign;
        bool b = LoadLevel.doesSceneExist(campaignName, mapName, "Maps");
        if (b)
        {
            saveNeeded = false;
        }

        if (saveNeeded)
        {
            saveMap();
        }
    }

    private void saveMap()
    {
        Logger.Log("running saveMap() in MapEditorScript!");
        getCharsFromOrphanedArmies(true);

        SaveXML saveXML = new SaveXML();

        nodeData node1 = new nodeData();
        string value = "";

        // mapType is recomputed from isMultiplayer on each save, replacing the value read at load.
        if (isMultiplayer == true)
        {
            mapType = "Multiplayer";
        }
        else
        {
            mapType = "Single Player";
        }

        node1.set("Level", value);
        node1.attributes.Add("mapname", mapName);
        node1.attributes.Add("maptype", mapType);
        // maxplayers is the number of distinct armies with at least one character, not the
        // armyInfo count.
        node1.attributes.Add("maxplayers", getMaxPlayers() + "");
        node1.attributes.Add("musictrack", music);
        node1.attributes.Add("winAura", winAura + "");
        node1.attributes.Add("winMorale", winMorale + "");
        node1.attributes.Add("lossMorale", lossMorale + "");
        node1.attributes.Add("nextbattle", nextScene);
        node1.attributes.Add("saveable", saveable);
        node1.attributes.Add("procgen", procGenMap);
        node1.attributes.Add("campaign", Util.currCampaign);
        // lastEdited is stamped with the current system date and time on every save.
        node1.attributes.Add("lastEdited", Util.getSystemDateAndTime());

        List<grandParentNode> nodeGrandparentList1 = new List<grandParentNode>();
        List<parentNode> nodeParentList1 = new List<parentNode>();
        List<nodeData> nodeList1 = new List<nodeData>();

        // Armies come first among the flat nodes, one per armyInfo entry.
        if (armyInfo.Count > 0)
        {
            for (int i = 0; i < armyInfo.Count; i++)
            {
                nodeData armyNode = new nodeData();
                armyNode.set("Army", "");
                armyNode.attributes.Add("num", armyInfo[i].num + "");
                // AI is written as the inverse of isHuman.
                armyNode.attributes.Add("AI", Util.boolToString(!armyInfo[i].isHuman));
                armyNode.attributes.Add("aiProfile", armyInfo[i].aiProfile.profileName);
                armyNode.attributes.Add("name", armyInfo[i].armyName);
                armyNode.attributes.Add("color", armyInfo[i].colorName);
                armyNode.attributes.Add("alliedWith", Util.concatenateIntList(armyInfo[i].allies, ","));
                // usingRoster is written with bool.ToString, giving True or False rather than the
                // form Util.boolToString produces.
                armyNode.attributes.Add("assignRoster", armyInfo[i].usingRoster + "");
                nodeList1.Add(armyNode);
            }
        }

        for (int i = 0; i < conditions.Count; i++)
        {
            // Empty condition strings are dropped, so blank entries never reach the file;
            // objectives below follow the same rule.
            if (conditions[i] != "")
            {
                nodeData condition = new nodeData();
                condition.set("Condition", conditions[i]);
                nodeList1.Add(condition);
            }
        }

        for ( int i = 0; i < objectives.Count; i++ )
        {
            if ( objectives[i] != "" )
            {
                nodeData condition = new nodeData();
                condition.set("Objective", objectives[i]);
                nodeList1.Add(condition);
            }
        }

        // procGenMap is compared with the exact string true; procedurally generated maps save only
        // their generation rules, so tiles, lights, elevations and units are not written for them.
        if (procGenMap == "true")
        {
            List<parentNode> nodes = createProcGenNodes();
            for (int i = 0; i < nodes.Count; i++)
            {
                nodeParentList1.Add(nodes[i]);
            }
        }
        else
        {
            Dictionary<string, string> tilesetReference = createTilesetReference();
            foreach ( KeyValuePair<string,string> kv in tilesetReference )
            {
                nodeData tilesetNode = new nodeData();
                // Each Tileset node holds the label, a comma and the tileset name, which is the
                // key for reading the Row nodes.
                tilesetNode.set("Tileset", kv.Value + "," + kv.Key);
                nodeList1.Add(tilesetNode);
            }

            // For fixed maps the flat nodes end up as armies, conditions, objectives, tilesets,
            // rows, lights, elevation rows, then units.
            List<string> rows = serializeRows(tilesetReference);
            for (int i = 0; i < rows.Count; i++)
            {
                nodeData n = new nodeData();
                n.set("Row", rows[i]);
                nodeList1.Add(n);
            }

            List<nodeData> lights = createLightNodes();
            for (int i = 0; i < lights.Count; i++)
            {
                nodeList1.Add(lights[i]);
            }

            List<string> rowElevs = serializeRowElevs();
            for (int i = 0; i < rowElevs.Count; i++)
            {
                nodeData n = new nodeData();
                n.set("RowElev", rowElevs[i]);
                nodeList1.Add(n);
            }

            List<nodeData> unitNodes = createUnitNodes();
            for (int i = 0; i < unitNodes.Count; i++)
            {
                nodeList1.Add(unitNodes[i]);
            }
        }
        
        // Dialogue and scripts are saved for both kinds of map.
        List<grandParentNode> dialogueNodes = createDialogueNodes();
        for (int i = 0; i < dialogueNodes.Count; i++)
        {
            nodeGrandparentList1.Add(dialogueNodes[i]);
        }

        List<parentNode> scriptNodes = createScriptNodes();
        for (int i = 0; i < scriptNodes.Count; i++)
        {
            nodeParentList1.Add(scriptNodes[i]);
        }

        // The file is mapName.xml under the current campaign's Maps folder in custom content; if
        // saveNewXML does not return true, both unsaved flags stay set.
        if (saveXML.saveNewXML(Util.getCustomContentPath("Custom Campaigns/" + Util.currCampaign) + "/Maps/", mapName + ".xml", node1, nodeList1, nodeParentList1, nodeGrandparentList1) == true)
        {
            unsavedChanges = false;
            // The dialogue editor's flag clears too, since dialogue is written into the same file.
            dialogueEditorScript.unsavedChanges = false;
            mainText.text = mapName + ".xml successfully saved!";
            playSound("menuSelect");
        }
    }

    
}
