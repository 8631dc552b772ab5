/*
 * Carries out scripted unit actions such as spawning, moving, tagging, moods, rosters, popups and
 * camera pans. Most methods forward to battlefieldScript when a battle is loaded. Lookups fall
 * back to the controller's own loadedCharacters and saveCharacters lists. A lookup returns a
 * LoadedCharacter whose category is "Not Found" on a miss, and callers check that value before
 * acting. Roster methods pair Util roster calls with appends to saveCharacters. The move methods
 * hide dialogue menus and record the mover in scriptedMovers when dialogue is active, or call
 * finishedMoving with mover -1 when the move could not start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public partial class ControllerScript : MonoBehaviour, IActionBridge {

    /// <summary>
    /// Turns a script ID reference into a unit name; any string without "ID[" comes back unchanged.
    /// Otherwise every "ID[" and "]" is stripped and the rest is parsed as an int. Example:
    /// "ID[12]" becomes "12", then 12, and the last loadedCharacters entry with scriptID 12
    /// supplies the name. With no match the original string, brackets included, is returned.
    /// </summary>
    private string getNameFromScriptID(string scriptIDStr) {
        string charName = scriptIDStr;
        if (scriptIDStr.Contains("ID[")) {
            Logger.Log("   charName is a script ID reference!");
            string scriptIDStr2 = scriptIDStr.Replace("ID[","");
            scriptIDStr2 = scriptIDStr2.Replace("]","");
            int scriptID = -1;
            // int.TryParse sets scriptID to 0 when parsing fails, so non-numeric text searches for
            // scriptID 0; the error branch below runs only for a parsed negative number such as
            // "ID[-3]".
            int.TryParse(scriptIDStr2,out scriptID);
            if (scriptID > -1) {
                Logger.Log("   searching for unit with scriptID " + scriptID);
                // Searching from the end means the most recently added character with this
                // scriptID wins when several share it.
                for (int i=loadedCharacters.Count-1;i>=0;i--) {
                    if (loadedCharacters[i].scriptID == scriptID) {
                        Logger.Log("   found match in loadedCharacters: " + loadedCharacters[i].getName() + " the " + loadedCharacters[i].charClass);
                        charName = loadedCharacters[i].getName();
                        break;
                    }
                }
            } else {
                Logger.Log("ERROR: unable to parse idString " + scriptIDStr2 + " into int form");
            }
        }
        return charName;
    }

    /// <summary>
    /// Resolves a unit in up to three stages, each run only while the result still has category
    /// "Not Found". First battlefieldScript's own lookup, when a battlefield exists. Then
    /// loadedCharacters entries of category "character" with this loadID, where the last match
    /// wins. Finally getUnitDataFromName, treating the loadID as a name.
    /// </summary>
    public LoadedCharacter getUnitDataFromLoadID(string loadID) {
        Logger.Log("running getUnitDataFromLoadID(); loadID = " + loadID);
        LoadedCharacter checkChar = new LoadedCharacter();
        // Seeding the placeholder with "Not Found" lets a missing battlefield or a failed search
        // fall through to the next stage instead of returning an empty record.
        checkChar.category = "Not Found";
        if (battlefieldScript != null) {
            checkChar = battlefieldScript.getUnitDataFromLoadID(loadID);
        } else {
            Logger.Log("   no battlefield found; checking loadedCharacters");
        }
        if (checkChar.category == "Not Found") {
            if (loadedCharacters != null) {
                for (int i=loadedCharacters.Count-1;i>=0;i--) {
                    if (loadedCharacters[i].category == "character" && loadedCharacters[i].loadID == loadID) {
                        checkChar = loadedCharacters[i];
                        break;
                    }
                }
            } else {
                Logger.Log("ERROR: loadedCharacters are null!");
            }
        }
        if (checkChar.category == "Not Found") {// search by name
            // The loadID string itself is reused as the name to look up, so a script can pass
            // either a loadID or a unit name here.
            checkChar = getUnitDataFromName(loadID,null);
        }
        return checkChar;
    }
    /// <summary>
    /// The unit's own color is the default. It is replaced by the army's colorName only when the
    /// unit's name is not "None" and that army colorName is non-empty.
    /// </summary>
    public string getUnitColor(LoadedCharacter unitData) {
        string unitColorName = unitData.color;
        if (unitData.getName() != "None") {
            if (getArmyInfo(unitData.unitArmy).colorName.Length > 0) {
                unitColorName = getArmyInfo(unitData.unitArmy).colorName;
            }
        }
        return unitColorName;
    }

    /// <summary>
    /// Does nothing when no battlefield is loaded.
    /// </summary>
    public void playAnim(string charName, string animName) {
        if (battlefieldScript != null) {
            battlefieldScript.playAnim(charName,animName);
        }
    }

    /// <summary>
    /// Looks up VFX settings by a base name made by deleting every "Up", "Down", "Left" and "Right"
    /// from vfxName. For example, "SlashUp" looks up "Slash". The full vfxName still goes to
    /// battlefieldScript as the prefab name. Defaults are glow Util.whiteBase, scale 1 and
    /// showOnlyIfHit true, each overridden only by a key present in the returned dictionary.
    /// </summary>
    public void createVFX(string vfxName, string facing, int atCoordY, int atCoordX, float frontBackOffset, float leftRightOffset, float heightOffset, int towardY, int towardX) {
        Logger.Log("running createVFX() in ControllerScript: " + vfxName + " at " + atCoordY + " , " + atCoordX);
        string baseName = vfxName;
        // Replace removes these words anywhere in the name, not only as a suffix, so they must not
        // appear elsewhere in a VFX name.
        baseName = baseName.Replace("Up",""); baseName = baseName.Replace("Down",""); baseName = baseName.Replace("Left",""); baseName = baseName.Replace("Right","");
        Color glowColor = Util.whiteBase;
        float scale = 1f;
        bool visibleOnlyIfHIT = true;
        Dictionary<string, string> convertedVFX = Util.getVFX(baseName);
        if (convertedVFX != null) {
            if (convertedVFX.ContainsKey("glow")) {
                glowColor = Util.stringToColor(convertedVFX["glow"]);
            }
            if (convertedVFX.ContainsKey("scale")) {
                float.TryParse(convertedVFX["scale"], out scale);
                // A failed parse leaves scale at 0, and a stored "0" gives 0 too; both fall back
                // to 1 so the effect is never created at zero size.
                if (scale == 0f) {
                    scale = 1f;
                }
            }
            if (convertedVFX.ContainsKey("showOnlyIfHit")) {
                visibleOnlyIfHIT = Util.stringToBool(convertedVFX["showOnlyIfHit"]);
            }
        }
        battlefieldScript.createVFX(atCoordY,atCoordX,frontBackOffset,leftRightOffset,heightOffset,vfxName,baseName,"",facing,glowColor,towardY,towardX,true,scale,visibleOnlyIfHIT); // since vfx all use prefabs, vfxPrefabName just uses vfxName
    }

    /// <summary>
    /// Returns null when no battlefield is loaded, so callers must check the result. The fountain
    /// is placed from the tile's vector position together with the x, y and z of that tile's
    /// transform position.
    /// </summary>
    public ParticleFountainScript spawnParticlesAtCoords(string particleType, int atY, int atX) {
        ParticleFountainScript script = null;
        if (battlefieldScript != null) {
            Logger.Log("running spawnParticlesAtCoords() in ControllerScript; " + particleType + " at " + atY + " , " + atX);
            Transform tileTransform = battlefieldScript.getTransformFromCoords(atY,atX);
            script = battlefieldScript.createParticleFountain(battlefieldScript.getVectorPosFromCoords(atY,atX),tileTransform.position.x,tileTransform.position.y,tileTransform.position.z,particleType,-1); // create particle fountain on top of space
        }
        return script;
    }

    /// <summary>
    /// Builds a one-entry popup list whose inner list holds text, "PopUp3D", color and "30".
    /// createPopups receives the unit's transform and uniqueID along with forcedDelay.
    /// </summary>
    public void spawnPopUp(string text, int uniqueID, string color, int forcedDelay) {
        if (battlefieldScript != null) {
            Logger.Log("running spawnPopUp() in ControllerScript; " + text + " on unit " + uniqueID);
            LoadedCharacter unitData = battlefieldScript.getUnitDataFromUniqueID(uniqueID);
            List<List<string>> popupsToCreate = new List<List<string> >(); // LIST of LISTS of STRINGS
            popupsToCreate.Add(new List<string>() {text,"PopUp3D",color,"30"});
            battlefieldScript.createPopups(popupsToCreate,battlefieldScript.getUnitTransform(uniqueID),uniqueID,forcedDelay);
        }
    }
    /// <summary>
    /// Same popup layout as spawnPopUp, but the unit is found by name, and nothing is shown when
    /// the lookup gives "Not Found".
    /// </summary>
    public void spawnPopUpByName(string text, string name, string color, int forcedDelay) {
        if (battlefieldScript != null) {
            Logger.Log("running spawnPopUp() in ControllerScript; " + text + " for name " + name);
            LoadedCharacter unitData = battlefieldScript.getUnitDataFromName(name);
            if (unitData.category != "Not Found") {
                List<List<string>> popupsToCreate = new List<List<string> >(); // LIST of LISTS of STRINGS
                popupsToCreate.Add(new List<string>() {text,"PopUp3D",color,"30"});
                battlefieldScript.createPopups(popupsToCreate,battlefieldScript.getUnitTransform(unitData.uniqueID),unitData.uniqueID,forcedDelay);
            }
        }
    }
    /// <summary>
    /// Anchors the popup to a tile rather than a unit, so it works even when no unit stands on atY,
    /// atX.
    /// </summary>
    public void spawnPopUpAtCoords(string text, int atY, int atX, string color, int forcedDelay) {
        if (battlefieldScript != null) {
            Logger.Log("running spawnPopUpAtCoords() in ControllerScript; " + text + " at " + atY + "," + atX);
            List<List<string>> popupsToCreate = new List<List<string> >(); // LIST of LISTS of STRINGS
            popupsToCreate.Add(new List<string>() {text,"PopUp3D",color,"30"});
            battlefieldScript.createPopupsAt(popupsToCreate,atY,atX,forcedDelay);
        }
    }

    /// <summary>
    /// itemCommonalities must be non-null because its Count is logged, while specificItems may be
    /// null. When battlefieldScript returns a drop spot, its elements [0] and [1] are used as destY
    /// and destX to pan the camera there at speed 1 with plusY -0.5.
    /// </summary>
    public void itemDrop(int minDistFromSpawns, List<intRng> itemCommonalities, List<string> specificItems) {
        Logger.Log("running itemDrop() in ControllerScript; minDistFromSpawns = " + minDistFromSpawns + "; itemCommonalities.Count = " + itemCommonalities.Count + "; specificItems.Count = " + (specificItems != null ? specificItems.Count.ToString() : ""));
        List<int> dropSpot = battlefieldScript.itemDrop(minDistFromSpawns,itemCommonalities,specificItems);
        if (dropSpot != null) {
            moveCamera(dropSpot[0],dropSpot[1],null,1f,-0.5f);
        }
    }

    /// <summary>
    /// Returns 0 when no battlefield is loaded, which looks the same as two units sharing a
    /// distance of 0.
    /// </summary>
    public int getDistanceBetweenCharacters(string char1, string char2) {
        int distance = 0;
        if (battlefieldScript != null) {
            distance = battlefieldScript.getDistanceBetweenCharacters(char1,char2);
        }
        Logger.Log("running getDistanceBetweenCharacters() in ControllerScript; char1 = " + char1 + "; char2 = " + char2 + "; distance = " + distance);
        return distance;
    }

    /// <summary>
    /// Like getDistanceBetweenCharacters, a missing battlefield yields 0.
    /// </summary>
    public int getDistanceToSpace(string charName, int yDest, int xDest) {
        int distance = 0;
        if (battlefieldScript != null) {
            distance = battlefieldScript.getDistanceToSpace(charName,yDest,xDest);
        }
        Logger.Log("running getDistanceToSpace() in ControllerScript; charName = " + charName + "; yDest = " + yDest + "; xDest = " + xDest + "; distance = " + distance);
        return distance;
    }

    /// <summary>
    /// Finds an existing record for loadID before spawning. It scans loadedCharacters front to
    /// back, then saveCharacters, and the first match is placed with the army's color. Only when
    /// neither list matches does createUnitOfType build a new unit from the loadID.
    /// </summary>
    public void spawnUnit(int atY, int atX, int forPlayer, string facing, string loadID, string forceInv, string tags, string triggers) {
        Logger.Log("----------------------------------------------------");
        Logger.Log("running spawnUnit() in ControllerScript; loadID " + loadID + " for army " + forPlayer + " at " + atY + " , " + atX);
        bool foundChar = false;
        // search loadedCharacters
        for (int i=0;i<loadedCharacters.Count;i++) {
            if (loadedCharacters[i].loadID == loadID) { // generic character!
                Logger.Log("   !!! this character already exists in loadedCharacters with uniqueID " + loadedCharacters[i].uniqueID + "!");
                if (battlefieldScript != null) {
                    battlefieldScript.createUnit(atY,atX,forPlayer,getArmyInfo(forPlayer).colorName,facing,tags,triggers,loadedCharacters[i],forceInv);
                }
                // foundChar is set even when no battlefield is loaded, so the createUnitOfType
                // fallback is skipped in that case as well.
                foundChar = true;
                break;
            }
        }
        if (!foundChar) {
            for (int i=0;i<saveCharacters.Count;i++) {
                if (saveCharacters[i].loadID == loadID) { // generic character!
                    Logger.Log("   !!! this character already exists in saveCharacters with uniqueID " + saveCharacters[i].uniqueID + "!");
                    if (battlefieldScript != null) {
                        battlefieldScript.createUnit(atY,atX,forPlayer,getArmyInfo(forPlayer).colorName,facing,tags,triggers,saveCharacters[i],forceInv);
                    }
                    foundChar = true;
                    break;
                }
            }
        }
        if (!foundChar && battlefieldScript != null) {
            battlefieldScript.createUnitOfType(atY,atX,forPlayer,facing,loadID,forceInv,tags,triggers);
        }
    }

    /// <summary>
    /// Generates a fresh unit on the battlefield, using the army's armyName as its faction. An
    /// addToRoster value of -1 or lower adds it to no roster. Otherwise the new uniqueID joins that
    /// roster and its data is appended to saveCharacters.
    /// </summary>
    public void generateUnit(int atY, int atX, int forPlayer, string facing, string charClass, int charLevel, string charName, string species, string gender, string forceInv, bool generateInv, string generateInvMaterials, int generateInvQuality, string tags, string triggers, bool isGeneric, int baseCost, int costVariance, int addToRoster){
        if (battlefieldScript != null) {
            Logger.Log("running generateUnit() in ControllerScript; level " + charLevel + " " + charClass + " for army " + forPlayer + " at " + atY + " , " + atX);
            string factionName = getArmyInfo(forPlayer).armyName;
            int uniqueID = battlefieldScript.generateUnitOfType(atY,atX,forPlayer,facing,charClass,charName,species,gender,factionName,forceInv,generateInv,generateInvMaterials,generateInvQuality,tags,triggers,charLevel,true,isGeneric,baseCost,costVariance);
            if (addToRoster > -1) {
                Util.addToRoster(addToRoster,uniqueID);
                saveCharacters.Add(getUnitDataFromUniqueID(uniqueID,false));
            }
            if (dialogueActive) {
                // The lookup runs after generateUnitOfType has returned, so the dialogue receives
                // the record of the unit just created.
                dialogueMenuScript.addCharacter(getUnitDataFromUniqueID(uniqueID,false)); // needed so you can target them if the dialogue says to
            }
        }
    }

    /// <summary>
    /// Moves a named unit in one of two modes. An empty char2Name moves it straight to destY, destX
    /// and counts as success at once. Otherwise move tiles are placed and the unit walks next to
    /// char2, and the tiles are cleared if that fails. Returns whether a move started.
    /// </summary>
    public bool moveUnit(string charName, int destY, int destX, string char2Name){
        bool couldMove = false;
        int uniqueID = battlefieldScript.getUniqueIDFromName(charName);
        // getUniqueIDFromName gives -1 or lower on a miss; in that case only a log is written, and
        // unlike moveUnitBy no finishedMoving call is made.
        if (uniqueID > -1) {
            Logger.Log("running moveUnit() in ControllerScript; charName " + charName + ", char2Name " + char2Name + ", coords " + destY + " , " + destX);
            if (char2Name == "") {
                couldMove = true;
                List<int> currCoords = getUnitCoords(charName);
                battlefieldScript.moveToCoords(uniqueID,destY,destX,true,false);
            } else {
                LoadedCharacter mover = getUnitDataFromUniqueID(uniqueID,false);
                LoadedCharacter char2 = getUnitDataFromName(char2Name);
                if (char2.category != "Not Found") {
                    Logger.Log("   found " + char2Name + "! preparing to call moveNextToOccupiedSpace()");
                    battlefieldScript.placeMoveTilesForScriptedMovement(mover.uniqueID);
                    // Here the success flag comes from battlefieldScript rather than being
                    // assumed, because an occupied target may have no free neighboring space.
                    couldMove = battlefieldScript.moveNextToOccupiedSpace(mover,char2,true,false);
                    if (!couldMove) {
                        battlefieldScript.clearAllTiles();
                    }
                }
            }
            if (couldMove) {
                if (dialogueActive) {
                    dialogueMenuScript.hideMenus();
                    dialogueMenuScript.hidePortraits();
                    dialogueMenuScript.toggleTextAnimation(false);
                    // Only while dialogue is active is the mover recorded in scriptedMovers,
                    // together with hiding the menus, portraits and text animation.
                    battlefieldScript.scriptedMovers.Add(uniqueID);
                }
            } else {
                Logger.Log("   mover not found--preparing to run finishedMoving() in BattlefieldScript");
                // A mover of -1 and an empty list are passed so battlefieldScript treats the step
                // as finished even though nothing moved.
                battlefieldScript.finishedMoving(-1,"",new List<string>(),false,true,false,false);
            }
        } else {
            Logger.Log("running moveUnit() in ControllerScript; charName " + charName + ", char2Name " + char2Name + ", coords " + destY + " , " + destX + "; but foundChar = " + couldMove);
        }
        Logger.Log("dialogueMenuScript.acceptingInputs = " + dialogueMenuScript.isAcceptingInputs());
        return couldMove;
    }
    /// <summary>
    /// Moves a unit by a relative offset. Success is assumed as soon as the mover's uniqueID is
    /// found, because battlefieldScript.moveUnitBy returns no result. An unknown name calls
    /// finishedMoving with mover -1, like a failed moveUnit.
    /// </summary>
    public bool moveUnitBy(string charName, int byY, int byX){
        bool couldMove = false;
        int uniqueID = battlefieldScript.getUniqueIDFromName(charName);
        if (uniqueID > -1) {
            Logger.Log("running moveUnitBy() in ControllerScript; charName " + charName + ", byY " + byY + " , byX " + byX);
            couldMove = true;
            battlefieldScript.moveUnitBy(uniqueID,byY,byX,true);
            if (dialogueActive) {
                dialogueMenuScript.hideMenus();
                dialogueMenuScript.hidePortraits();
                dialogueMenuScript.toggleTextAnimation(false);
                battlefieldScript.scriptedMovers.Add(uniqueID);
            }
        } else {
            Logger.Log("   mover not found--preparing to run finishedMoving() in BattlefieldScript");
            battlefieldScript.finishedMoving(-1,"",new List<string>(),false,true,false,false);
        }
        return couldMove;
    }

    /// <summary>
    /// Chooses a pan target in priority order: a named unit found on the battlefield, then the
    /// given coords, then the current army via panToArmy(currArmyNum). Unit coords are passed as
    /// coords[1], coords[0], with coords[2] used as the elevation argument.
    /// </summary>
    public void moveCamera(int destY, int destX, string charName, float atSpeed = 1f, float plusY = -0.5f) {
        Logger.Log("running moveCamera() in ControllerScript; charName = " + charName + "; destY = " + destY + ", destX = " + destX + "; atSpeed = " + atSpeed);
        if (battlefieldScript != null) {
            bool movingToChar = false;
            if (charName != null && charName.Length > 0) {
                LoadedCharacter char1 = battlefieldScript.getUnitDataFromName(charName);
                if (char1.category != "Not Found") {
                    Logger.Log("   moving camera to specific unit " + charName + "; plusY = " + plusY);
                    movingToChar = true;
                    panCamToCoords(char1.coords[1],char1.coords[0],plusY,char1.coords[2],atSpeed);
                } else {
                    Logger.Log("   could not find unit with name " + charName + "! going with coords " + destY + "," + destX + " instead.");
                }
            }
            if (!movingToChar) {
                // Elevation defaults to 1 and is looked up only when both coords are non-negative.
                // The pan itself needs just one of them, so destY 3, destX -1 pans to x -1, y 3 at
                // elevation 1.
                int elev = 1;
                if (destY > -1 && destX > -1) {
                    elev = battlefieldScript.getElevAtCoords(destY,destX,false); // false because y,x is swapped
                }
                if (destY > -1 || destX > -1) {
                    panCamToCoords(destX,destY,plusY,elev,atSpeed);
                } else { // go to current army
                    Logger.Log("   no specific unit or coords found; panning camera to current army");
                    battlefieldScript.panToArmy(currArmyNum,atSpeed);
                }
            }
        }
    }

    /// <summary>
    /// Only changes which roster Util treats as current; nothing on the battlefield is touched.
    /// </summary>
    public void switchRoster(int rosterNum) {
        Logger.Log("running switchRoster() in ControllerScript; rosterNum = " + rosterNum);
        Util.setCurrRoster(rosterNum);
    }

    /// <summary>
    /// Adds a unit found by loadID to a roster and to saveCharacters. If no unit is found, a blank
    /// unit is built from the loadID and added instead, unless createBlankUnit returns null.
    /// saveCharacters is appended without checking whether the unit is already there.
    /// </summary>
    public void addToRoster(string loadID, int toRoster) {
        Logger.Log("running addToRoster() in ControllerScript; loadID = " + loadID + ", toRoster = " + toRoster);
        LoadedCharacter char1 = getUnitDataFromLoadID(loadID);
        if (char1.category != "Not Found") {
            Util.addToRoster(toRoster,char1.uniqueID);
            saveCharacters.Add(char1);
        } else {
            LoadedCharacter blankChar1 = createBlankUnit(loadID,0);
            if (blankChar1 != null) {
                Util.addToRoster(toRoster,blankChar1.uniqueID);
                saveCharacters.Add(blankChar1);
            }
        }
    }
    /// <summary>
    /// Unlike addToRoster, an unknown name creates no blank unit; the call simply does nothing.
    /// </summary>
    public void addToRosterByName(string charName, int toRoster) {
        Logger.Log("running addToRosterByName() in ControllerScript; charName = " + charName + ", toRoster = " + toRoster);
        LoadedCharacter char1 = getUnitDataFromName(charName);
        if (char1.category != "Not Found") {
            Util.addToRoster(toRoster,char1.uniqueID);
            saveCharacters.Add(char1);
        }
    }
    /// <summary>
    /// Appends the unit to saveCharacters without touching any roster.
    /// </summary>
    public void markCharForSaving(string charName) {
        Logger.Log("running markCharForSaving() in ControllerScript; charName = " + charName);
        LoadedCharacter char1 = getUnitDataFromName(charName);
        if (char1.category != "Not Found") {
            saveCharacters.Add(char1);
        }
    }

    /// <summary>
    /// Only the roster entry is removed; the unit stays in saveCharacters.
    /// </summary>
    public void removeFromRoster(string loadID, int fromRoster) {
        Logger.Log("running removeFromRoster() in ControllerScript; loadID = " + loadID + ", fromRoster = " + fromRoster);
        LoadedCharacter char1 = getUnitDataFromLoadID(loadID);
        if (char1.category != "Not Found") {
            Util.removeFromRoster(fromRoster,char1.uniqueID);
        }
    }
    public void removeFromRosterByName(string charName, int fromRoster) {
        Logger.Log("running removeFromRosterByName() in ControllerScript; charName = " + charName + ", fromRoster = " + fromRoster);
        LoadedCharacter char1 = getUnitDataFromName(charName);
        if (char1.category != "Not Found") {
            Util.removeFromRoster(fromRoster,char1.uniqueID);
        }
    }
    /// <summary>
    /// Removes the unit from one roster and then adds it to the other, with no logging and no
    /// change to saveCharacters. A unit that is not found is left alone.
    /// </summary>
    public void transferBetweenRosters(string loadID, int fromRoster, int toRoster) {
        LoadedCharacter char1 = getUnitDataFromLoadID(loadID);
        if (char1.category != "Not Found") {
            Util.removeFromRoster(fromRoster,char1.uniqueID);
            Util.addToRoster(toRoster,char1.uniqueID);
        }
    }
    /// <summary>
    /// Moves every reserve item of fromRoster into toRoster's common inventory, creating toRoster's
    /// list when its first item arrives. Nothing happens when fromRoster has no entry. An empty
    /// source list leaves toRoster uncreated.
    /// </summary>
    public void transferReserveSupplies(int fromRoster, int toRoster) {
        Logger.Log("running transferReserveSupplies() in ControllerScript; fromRoster = " + fromRoster + ", toRoster = " + toRoster);
        if (commonInventories.ContainsKey(fromRoster)) {
            List<Item> supplies = commonInventories[fromRoster];
            for (int i=0;i<supplies.Count;i++) {
                if (commonInventories.ContainsKey(toRoster)) {
                    Logger.Log("   adding " + supplies[i].itemName + " to reserve inventory for roster " + toRoster);
                    commonInventories[toRoster].Add(supplies[i]);
                } else {
                    Logger.Log("   couldn't find reserve inventory for roster " + toRoster + "; creating with " + supplies[i].itemName + " inside");
                    commonInventories.Add(toRoster,new List<Item>() {supplies[i]});
                }
            }
            // The source key is kept with a fresh empty list rather than removed, so later
            // ContainsKey checks for fromRoster still succeed.
            commonInventories[fromRoster] = new List<Item>();
        }
    }

    /// <summary>
    /// Selects the unit by uniqueID; an unknown name or a missing battlefield does nothing.
    /// </summary>
    public void selectUnitByName(string charName) {
        Logger.Log("running selectUnitByName() in ControllerScript; charName = " + charName);
        LoadedCharacter char1 = getUnitDataFromName(charName);
        if (char1.category != "Not Found") {
            if (battlefieldScript != null) {
                battlefieldScript.selectNewUnit(char1.uniqueID,true,false,false,false); // ONLY takes effect if the player is on their turn (shouldn't have a scripted event activate a Wait if the player is browsing the Menu or SubMenus, right?)
            }
        }
    }

    /// <summary>
    /// Forwards the damage request unchanged; element, affects and direction are interpreted by
    /// battlefieldScript.
    /// </summary>
    public void damageUnit(string charName, int baseDamageAmount, string element, string affects, string direction) {
        if (battlefieldScript != null) {
            Logger.Log("running damageUnit() in ControllerScript; " + charName + " will take " + baseDamageAmount + " " + element + " damage");
            battlefieldScript.damageUnit(charName,baseDamageAmount,element,affects,direction);
        }
    }
    /// <summary>
    /// charactersOnly defaults to false and is passed through to limit which occupant of the tile
    /// is hit.
    /// </summary>
    public void damageUnitAtCoords(int atY, int atX, int baseDamageAmount, string element, string affects, string direction, bool charactersOnly = false) {
        if (battlefieldScript != null) {
            Logger.Log("running damageUnitAtCoords() in ControllerScript; " + baseDamageAmount + " " + element + " damage at " + atY + " , " + atX);
            battlefieldScript.damageUnitAtCoords(atY,atX,baseDamageAmount,element,affects,direction,charactersOnly);
        }
    }

    /// <summary>
    /// forceLength and forcePower are passed unchanged to battlefieldScript.addStatusAtCoords.
    /// </summary>
    public void addStatusAtCoords(int atY, int atX, string ofType, string fromElement, int forceLength, int forcePower) {
        if (battlefieldInstance != null) {
            Logger.Log("running addStatusAtCoords() in ControllerScript; " + ofType + " at " + atY + " , " + atX);
            battlefieldScript.addStatusAtCoords(atY,atX,ofType,fromElement,forceLength,forcePower);
        }
    }
    /// <summary>
    /// Builds a mood from Util.getMoodData, then overrides its duration, power and the uniqueID of
    /// the character it concerns. Only when setMood accepts it are the mood's imposed status
    /// effects applied. With a battlefield they are applied through addStatus with length 99999;
    /// without one they go through Util.applyStatus with length 10000. Either way each status uses
    /// its default power.
    /// </summary>
    public void addMood(string charName, string moodName, int forDays, int moodPower, string concerningChar) {
        Logger.Log("running addMood() in ControllerScript; " + moodName + " on char " + charName + ", concerningChar " + concerningChar);
        LoadedCharacter unitData = getUnitDataFromName(charName);
        LoadedCharacter concernChar = getUnitDataFromName(concerningChar);
        Mood mood = Util.getMoodData(moodName,unitData);
        mood.duration = forDays;
        mood.power = moodPower;
        mood.tiedToChar = concernChar.uniqueID;
        if (unitData.setMood(mood)) {
            if (mood.imposesStatusFX.Count > 0) {
                for (int j=mood.imposesStatusFX.Count-1;j>=0;j--) {
                    if (battlefieldScript != null) {
                        battlefieldScript.addStatus(unitData.uniqueID,mood.imposesStatusFX[j],99999,Util.getStatusEffect(mood.imposesStatusFX[j]).power);
                    } else {
                        StatusEffect statusToInflict = Util.getStatusEffect(mood.imposesStatusFX[j]);
                        // Util.applyStatus returns the updated record, so unitData is reassigned
                        // on each pass to carry the earlier statuses forward.
                        unitData = Util.applyStatus(unitData,statusToInflict.name,10000,statusToInflict.power,-1,currArmyNum,true);
                        Logger.Log("      associated status effect: " + statusToInflict.name + ", power of " + statusToInflict.power + ", length of 10,000");
                    }
                }
            }
        }
    }
    /// <summary>
    /// Removes every mood when moodName is "-ANY-" or empty, otherwise only moods whose type
    /// matches. Each removed mood first has its imposed status effects removed through
    /// Util.removeStatus with 10000.
    /// </summary>
    public void removeMood(string charName, string moodName) {
        Logger.Log("running removeMood() in ControllerScript; " + moodName + " on char " + charName);
        LoadedCharacter unitData = getUnitDataFromName(charName);
        // Walking backward keeps RemoveAt(i) from shifting moods that have not been visited yet.
        for (int i=unitData.moods.Count-1;i>=0;i--) {
            bool remove = false;
            if (moodName == "-ANY-" || moodName == "") {
                remove = true;
            } else if (unitData.moods[i].type == moodName) {
                remove = true;
            }
            if (remove) {
                if (unitData.moods[i].imposesStatusFX.Count > 0) { // REMOVE all status effects imposed by the Mood
                    for (int j=0;j<unitData.moods[i].imposesStatusFX.Count;j++) {
                        unitData = Util.removeStatus(unitData,unitData.moods[i].imposesStatusFX[j],10000);
                    }
                }
                unitData.moods.RemoveAt(i);
            }
        }
    }
    /// <summary>
    /// Ages moods only for characters in loadedCharacters. Each character's decrementMoodsDuration
    /// returns the moods that expired, and the statuses those moods imposed are then removed.
    /// </summary>
    public void decrementMoodsDuration(int byAmt) {
        for (int i=0;i<loadedCharacters.Count;i++) {
            List<Mood> expiredMoods = loadedCharacters[i].decrementMoodsDuration(byAmt);
            for (int j=0;j<expiredMoods.Count;j++) {
                if (expiredMoods[j].imposesStatusFX.Count > 0) { // REMOVE all status effects imposed by the Mood
                    for (int k=0;k<expiredMoods[j].imposesStatusFX.Count;k++) {
                        // The list slot is overwritten because Util.removeStatus returns the
                        // updated character record.
                        loadedCharacters[i] = Util.removeStatus(loadedCharacters[i],expiredMoods[j].imposesStatusFX[k],10000);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Forwards by name; the name is resolved on the battlefield, not through the controller's
    /// lists.
    /// </summary>
    public void addStatusByName(string name, string ofType, string fromElement, int forceLength, int forcePower) {
        if (battlefieldInstance != null) {
            Logger.Log("running addStatusByName() in ControllerScript; " + ofType + " on char " + name);
            battlefieldScript.addStatusByName(name,ofType,fromElement,forceLength,forcePower);
        }
    }
    /// <summary>
    /// Forwards by name to battlefieldScript, which decides which status of that type is removed.
    /// </summary>
    public void removeStatusByName(string name, string ofType) {
        if (battlefieldInstance != null) {
            Logger.Log("running removeStatusByName() in ControllerScript; " + ofType + " on char " + name);
            battlefieldScript.removeStatusByName(name,ofType);
        }
    }

    /// <summary>
    /// Returns false when the name resolves to "Not Found", letting the script know no detail was
    /// stored.
    /// </summary>
    public bool addBioDetail(string charName, string detailType, string detailValue) {
        bool found = false;
        Logger.Log("running addBioDetail() in ControllerScript; charName = " + charName + ", detailType = " + detailType + ", detailValue = " + detailValue);
        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found") {
            unitData.addBioDetail(detailType,detailValue);
            found = true;
        }
        return found;
    }

    /// <summary>
    /// The tag text may hold several comma-separated tags, but the confirming log checks only the
    /// first part. That check runs even when the unit was not found, and is then made against the
    /// placeholder record.
    /// </summary>
    public void addTag(string charName, string tag) {
        Logger.Log("running addTag() in ControllerScript; tag = " + tag + ", char name = " + charName);
        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found") {
            unitData.addTags(tag);
        }
        List<string> tagSplits = Util.splitString(tag,',');
        Logger.Log("   " + charName + " now has " + tagSplits[0] + " tag? " + (unitData.hasTag(tagSplits[0],"","",false)));
    }
    /// <summary>
    /// Units come from getUnitsForArmyOrRoster, so this works with or without a battlefield;
    /// entries with category "Not Found" are skipped.
    /// </summary>
    public void addTagToArmy(int armyNum, string tag) {
        Logger.Log("running addTagToArmy() in ControllerScript; tag = " + tag + ", armyNum = " + armyNum);
        List<LoadedCharacter> matchChars = getUnitsForArmyOrRoster(armyNum);
        for (int i=0;i<matchChars.Count;i++) {
            if (matchChars[i].category != "Not Found") {
                matchChars[i].addTags(tag);
            }
        }
    }
    /// <summary>
    /// addMemory returns the new memory's index, which is then used to override daysPassed when
    /// forceDaysPassed is 0 or more; -1 keeps the default.
    /// </summary>
    public void addMemory(string name, string type, string assocFeeling, string where, string whom, int forceDaysPassed) {
        Logger.Log("running addMemory() in ControllerScript; type = " + type + ", char name = " + name);
        LoadedCharacter unitData = getUnitDataFromName(name);
        if (unitData.category != "Not Found") {
            int memIndex = unitData.addMemory(type,where,whom,-1,assocFeeling);
            if (forceDaysPassed > -1) {
                unitData.memories[memIndex].daysPassed = forceDaysPassed;
            }
        }
    }

    /// <summary>
    /// Resolves the name first, so removeTagFromUnit only ever receives a found record from here.
    /// </summary>
    public void removeTag(string charName, string tagType) {
        Logger.Log("running removeTag() in ControllerScript; tagType = " + tagType + ", charName = " + charName);
        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found") {
            removeTagFromUnit(unitData,tagType);
        }
    }
    /// <summary>
    /// Removes the tags first. For "Passive" or "Immobile" with a battlefield loaded, every
    /// AggroGroup tag on the unit triggers its group. foundAggroGroup is reassigned on each pass,
    /// so afterwards it holds the members returned for the last AggroGroup tag. On a CPU turn the
    /// movement check then runs on those members, or on the unit alone when it had no AggroGroup
    /// tag.
    /// </summary>
    public void removeTagFromUnit(LoadedCharacter unitData, string tagType) {
        Logger.Log("running removeTagFromUnit() in ControllerScript; unit " + unitData.uniqueID + ", " + unitData.getName() + "; tagType = " + tagType);
        unitData.removeTags(tagType);
        if (tagType == "Passive" || tagType == "Immobile") {
            if (battlefieldScript != null) {
                Logger.Log("   removing a Passive or Immobile tag! does unit " + unitData.uniqueID + ", " + unitData.getName() + " have an AggroGroup?");
                bool foundAggro = false;
                List<LoadedCharacter> foundAggroGroup = new List<LoadedCharacter>();
                if (unitData.hasTag("AggroGroup","","",true)) { // if marked to pre-trigger AggroGroup
                    foundAggro = true;
                    List<UnitTag> aggroTags = unitData.getTags("AggroGroup");
                    for (int j=0;j<aggroTags.Count;j++) {
                        Logger.Log("      ...yes! AggroGroup " + aggroTags[j].intProperty);
                        foundAggroGroup = battlefieldScript.aggroGroup(aggroTags[j].intProperty);
                    }
                }
                if (!foundAggro) {
                    if (isCPUTurn()) {
                        battlefieldScript.checkForExPassiveUnitMoves(unitData);
                    }
                } else {
                    if (isCPUTurn()) {
                        for (int j=0;j<foundAggroGroup.Count;j++) {
                            battlefieldScript.checkForExPassiveUnitMoves(foundAggroGroup[j]);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Removes a tag from every unit of a battlefield army. For "Passive" or "Immobile", each unit
    /// carrying AggroGroup tags triggers those groups first, and the members they return are not
    /// checked here. The CPU-turn test is made once before the loop, and on a CPU turn each unit in
    /// the army gets a movement check right after its tag is removed.
    /// </summary>
    public void removeTagFromArmy(int armyNum, string tagType) {
        Logger.Log("running removeTagFromArmy() in ControllerScript; tagType = " + tagType + ", armyNum = " + armyNum); // ex: both CPU units, "Immobile"
        if (battlefieldScript != null) {
            List<LoadedCharacter> charsOfArmy = battlefieldScript.getPlayerArmy(armyNum);
            bool foundPassiveOrImmobile = false;
            bool playUnitTurn = false;
            if (tagType == "Passive" || tagType == "Immobile") {
                foundPassiveOrImmobile = true;
                if (isCPUTurn()) {
                    playUnitTurn = true;
                }
            }
            for (int i=0;i<charsOfArmy.Count;i++) {
                if (foundPassiveOrImmobile) {
                    if (charsOfArmy[i].hasTag("AggroGroup","","",true)) {
                        List<UnitTag> aggroTags = charsOfArmy[i].getTags("AggroGroup");
                        for (int j=0;j<aggroTags.Count;j++) {
                            battlefieldScript.aggroGroup(aggroTags[j].intProperty);
                        }
                    }
                }
                charsOfArmy[i].removeTags(tagType);
                if (playUnitTurn) {
                    battlefieldScript.checkForExPassiveUnitMoves(charsOfArmy[i]);
                }
            }
        }
    }
    /// <summary>
    /// Triggers the group, and the returned members get a movement check only when it is the CPU's
    /// turn; on the player's turn they are only marked.
    /// </summary>
    public void aggroGroup(int groupNum) {
        Logger.Log("running aggroGroup() in ControllerScript; groupNum = " + groupNum);
        List<LoadedCharacter> foundAggroGroup = battlefieldScript.aggroGroup(groupNum);
        if (isCPUTurn()) {
            for (int j=0;j<foundAggroGroup.Count;j++) {
                battlefieldScript.checkForExPassiveUnitMoves(foundAggroGroup[j]);
            }
        }
    }

    /// <summary>
    /// Only the exact lowercase strings "granted" and "natural" have an effect: granted skills go
    /// through grantSkills, natural ones through learnSkills, and any other value is ignored.
    /// </summary>
    public void learnSkill(string charName, string skillName, string naturalOrGranted) {
        Logger.Log("running learnSkill() in ControllerScript; " + charName + " will learn " + skillName);
        LoadedCharacter unitData = getUnitDataFromName(charName);
        if (unitData.category != "Not Found") {
            if (naturalOrGranted == "granted") {
                unitData.grantSkills(skillName);
            } else if (naturalOrGranted == "natural") {
                unitData.learnSkills(skillName);
            }
        }
    }

}
