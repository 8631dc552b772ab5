/*
 * Supports a map editor screen: it loads XML guide lists into predictive text fields, moves Tab
 * focus through groups of input fields, switches the editor's string-valued `mode` with matching
 * status text, and runs the New Map and Generate Map dialogs. Windows are CanvasGroups, and an
 * alpha of exactly 1 is read as "open", so each show method doubles as a toggle.
 * `loadXML.parsedDataDictionary` is reused by every load, so each caller reads it before the next
 * `loadXMLFrom` call. The New Map path runs showNewMapWindow, then validateNewMapFields, then
 * clearMap and newMap, and ends in Paint mode. The Generate path runs showGenMapWindow, which
 * refills the group fields from the saved generation lists, then validateGenerateMapFields, then
 * randomizeMap.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
using TMPro;
using System.IO.Compression;
using System.Xml.Serialization;

public partial class MapEditorScript : MonoBehaviour {

    /// <summary>
    /// Fills the character-class, condition and music-track predictors with the names they suggest
    /// and, for classes and conditions, the full XML entry behind each name.
    /// </summary>
    private void buildPredictionGuides() {
        // first, build character class guides
        charClassTypes = new List<string>();
        // charClassTypes and charClassGuides are parallel lists: both are recreated here and
        // appended together, so index i of one always matches index i of the other.
        charClassGuides = new List<Dictionary<string, string>>();
        // The campaign-specific path and the built-in "XML/Classes" path are joined with a bar
        // into the single string that loadXMLFrom is given.
        string classesPath = Util.getPathForCampaignXML(Util.currCampaign, "Classes", "") + "|XML/Classes";
        loadXML.loadXMLFrom(classesPath);
        for (int i=0;i<loadXML.parsedDataDictionary.Count;i++) {
            // Entries without a "name" key are skipped, and the null check also drops entries
            // whose name value is null, so every class passed on has a usable name.
            if (loadXML.parsedDataDictionary[i].ContainsKey("name")) {
                string type = "";
                loadXML.parsedDataDictionary[i].TryGetValue("name", out type);
                if (type != null) {
                    charClassGuides.Add(loadXML.parsedDataDictionary[i]);
                    charClassTypes.Add(type);
                }
            }
        }
        Logger.Log("   loaded " + charClassTypes.Count.ToString() + " charClassTypes from Classes");

        // The same two list references go to the predictor, so it sees exactly the pairs built
        // above.
        predictiveCharClass.passData(charClassTypes, charClassGuides);

        // and conditions
        loadXML.loadXMLFrom("XML/ActionsReplies");
        // conditionTypes and conditionGuides are not recreated here, so each call appends to
        // whatever those lists already hold.
        for (int i=0;i<loadXML.parsedDataDictionary.Count;i++) {
            if (loadXML.parsedDataDictionary[i].ContainsKey("type")) {
                string name = "";
                // Unlike the class loop, a missing "name" is not filtered out: TryGetValue then
                // leaves name null, and that null is still added for a Condition entry.
                loadXML.parsedDataDictionary[i].TryGetValue("name", out name);
                // Indexing "type" directly is safe because ContainsKey was checked one line above;
                // only entries whose type is exactly "Condition" are kept.
                if (loadXML.parsedDataDictionary[i]["type"] == "Condition") {
                    conditionGuides.Add(loadXML.parsedDataDictionary[i]);
                    conditionTypes.Add(name);
                }
            }
        }
        Logger.Log("   loaded " + conditionTypes.Count.ToString() + " conditionTypes from ActionsReplies");

        // All ten condition predictors share the same two list references rather than separate
        // copies.
        predictiveConditions1.passData(conditionTypes, conditionGuides);
        predictiveConditions2.passData(conditionTypes, conditionGuides);
        predictiveConditions3.passData(conditionTypes, conditionGuides);
        predictiveConditions4.passData(conditionTypes, conditionGuides);
        predictiveConditions5.passData(conditionTypes, conditionGuides);
        predictiveConditions6.passData(conditionTypes, conditionGuides);
        predictiveConditions7.passData(conditionTypes, conditionGuides);
        predictiveConditions8.passData(conditionTypes, conditionGuides);
        predictiveConditions9.passData(conditionTypes, conditionGuides);
        predictiveConditions10.passData(conditionTypes, conditionGuides);

        // The music predictor only needs names, so its guide list is null.
        predictiveMusicTrack.passData(Util.getAssetNames("Music"), null);
    }

    /// <summary>
    /// Hides the music and the ten condition predictors; predictiveCharClass is not hidden here.
    /// </summary>
    public void hidePredictions() {
        predictiveMusicTrack.hide();
        predictiveConditions1.hide();
        predictiveConditions2.hide();
        predictiveConditions3.hide();
        predictiveConditions4.hide();
        predictiveConditions5.hide();
        predictiveConditions6.hide();
        predictiveConditions7.hide();
        predictiveConditions8.hide();
        predictiveConditions9.hide();
        predictiveConditions10.hide();
    }

    /// <summary>
    /// Finds the first focused field across all field sets and activates the next field in the same
    /// set, wrapping to the start. For example, in a set of 3 fields with index 2 focused, index 0
    /// is activated. If no field is focused, nothing happens.
    /// </summary>
    private void focusOnNextInputField() {
        Logger.Log("   detected Tab press with dialogue editor inactive! focusing on next input field...");
        // go through each set of menus
        for (int i=0;i<fieldSets.Count;i++) {

            // check if one has a focused input field
            bool found = false;
            for (int j=0;j<fieldSets[i].Count;j++) {
                if (fieldSets[i][j].isFocused) {

                    // if so, check if it's the last one in the list
                    if (j < fieldSets[i].Count - 1) {
                        // if not, just focus on the next one!
                        fieldSets[i][j+1].ActivateInputField();
                    } else {
                        // otherwise, wrap around to the beginning and focus on the first one
                        fieldSets[i][0].ActivateInputField();
                    }

                    // The flag lets the outer loop stop as well, so only one focus move happens
                    // per Tab press.
                    found = true;
                    break;
                }
            }
            if (found) {
                break;
            }
        }
    }

    /// <summary>
    /// When the dialogue editor is active, only its own fields count; otherwise any focused field
    /// in any set of fieldSets makes this return true.
    /// </summary>
    private bool isAnInputFieldFocused() {
        bool toReturn = false;

        if (dialogueEditorScript.isActive) {
            toReturn = dialogueEditorScript.isAnInputFieldFocused();
        } else {
            // go through each set of menus
            for (int i=0;i<fieldSets.Count;i++) {

                // check if one has a focused input field
                for (int j=0;j<fieldSets[i].Count;j++) {
                    if (fieldSets[i][j].isFocused) {
                        toReturn = true;
                        break;
                    }
                }

                if (toReturn) { break; }
            }
        }
        
        return toReturn;
    }

    /// <summary>
    /// Each list is filled only while empty, so repeated calls never add a button twice. Index 0
    /// holds button 1 and index 30 holds button 31, so a list position maps straight to its
    /// numbered button.
    /// </summary>
    private void populateUnitButtonList() {
        if (unitButtons.Count == 0) {
            unitButtons.Add(unitBtn1);
            unitButtons.Add(unitBtn2);
            unitButtons.Add(unitBtn3);
            unitButtons.Add(unitBtn4);
            unitButtons.Add(unitBtn5);
            unitButtons.Add(unitBtn6);
            unitButtons.Add(unitBtn7);
            unitButtons.Add(unitBtn8);
            unitButtons.Add(unitBtn9);
            unitButtons.Add(unitBtn10);
            unitButtons.Add(unitBtn11);
            unitButtons.Add(unitBtn12);
            unitButtons.Add(unitBtn13);
            unitButtons.Add(unitBtn14);
            unitButtons.Add(unitBtn15);
            unitButtons.Add(unitBtn16);
            unitButtons.Add(unitBtn17);
            unitButtons.Add(unitBtn18);
            unitButtons.Add(unitBtn19);
            unitButtons.Add(unitBtn20);
            unitButtons.Add(unitBtn21);
            unitButtons.Add(unitBtn22);
            unitButtons.Add(unitBtn23);
            unitButtons.Add(unitBtn24);
            unitButtons.Add(unitBtn25);
            unitButtons.Add(unitBtn26);
            unitButtons.Add(unitBtn27);
            unitButtons.Add(unitBtn28);
            unitButtons.Add(unitBtn29);
            unitButtons.Add(unitBtn30);
            unitButtons.Add(unitBtn31);
        }

        if (objButtons.Count == 0) {
            objButtons.Add(objBtn1);
            objButtons.Add(objBtn2);
            objButtons.Add(objBtn3);
            objButtons.Add(objBtn4);
            objButtons.Add(objBtn5);
            objButtons.Add(objBtn6);
            objButtons.Add(objBtn7);
            objButtons.Add(objBtn8);
            objButtons.Add(objBtn9);
            objButtons.Add(objBtn10);
            objButtons.Add(objBtn11);
            objButtons.Add(objBtn12);
            objButtons.Add(objBtn13);
            objButtons.Add(objBtn14);
            objButtons.Add(objBtn15);
            objButtons.Add(objBtn16);
            objButtons.Add(objBtn17);
            objButtons.Add(objBtn18);
            objButtons.Add(objBtn19);
            objButtons.Add(objBtn20);
            objButtons.Add(objBtn21);
            objButtons.Add(objBtn22);
            objButtons.Add(objBtn23);
            objButtons.Add(objBtn24);
            objButtons.Add(objBtn25);
            objButtons.Add(objBtn26);
            objButtons.Add(objBtn27);
            objButtons.Add(objBtn28);
            objButtons.Add(objBtn29);
            objButtons.Add(objBtn30);
            objButtons.Add(objBtn31);
        }
    }

    /// <summary>
    /// Rebuilds both premade libraries from scratch on each call, so earlier entries are discarded.
    /// </summary>
    private void buildUnitLibrary() {
        Logger.Log("running buildUnitLibrary()");
        characterLibrary = new List<Dictionary<string, string>>();
        objectLibrary = new List<Dictionary<string, string>>();
        // now, get the mod and campaign-specific premade units
        loadXML.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "PremadeUnits", "") + "|XML/PremadeUnits");
        for (int i=0;i<loadXML.parsedDataDictionary.Count;i++) {
            // Entries without a "category" key are dropped entirely; only the exact value
            // "character" goes to the character library, and any other category value counts as an
            // object.
            if (loadXML.parsedDataDictionary[i].ContainsKey("category")) {
                if (loadXML.parsedDataDictionary[i]["category"] == "character") {
                    characterLibrary.Add(loadXML.parsedDataDictionary[i]);
                } else {
                    objectLibrary.Add(loadXML.parsedDataDictionary[i]);
                }
            }
        }
    }

    /// <summary>
    /// Loads tile data and persistent dialogue/scripts from the campaign or built-in XML and hands
    /// all three to the static LoadLevel.
    /// </summary>
    private void buildTileAndPersistentDataLibrary() {
        Logger.Log("running buildTileAndPersistentDataLibrary()");
        loadXML.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "TileData", "") + "|XML/TileData");
        // tileData is read from the first load before the second loadXMLFrom call, which provides
        // the parsedDialogue and parsedScripts read next.
        List<Dictionary<string, string>> tileData = loadXML.parsedDataDictionary;
        loadXML.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "PersistentDialogue", "") + "|XML/PersistentDialogue");
        List<Dialogue> persistentDialogue = loadXML.parsedDialogue;
        List<Script> persistentScripts = loadXML.parsedScripts;
        LoadLevel.passData(tileData, persistentDialogue, persistentScripts);
    }

    /// <summary>
    /// Acts as a cache: ItemGen is queried only while the list is empty, so an empty result means
    /// it is queried again on the next call.
    /// </summary>
    private void buildNonGeneratedItemsList() {
        if (nonGeneratedItems.Count == 0) {
            nonGeneratedItems = ItemGen.getAllNonGeneratedItems();
        }
    }

    public void enterEditUnitMode() {
        Logger.Log("entering edit unit mode!");
        // Mode names are compared as exact strings, for example "Fill" in enterPaintMode and
        // showPaintPaletteWindow, so spelling and case must match wherever a mode is checked.
        mode = "Edit Unit";
        hideNewUnitWindow();
        mainText.text = "Now in Edit Unit mode! Click characters to edit their properties.";
    }

    public void enterEditObjMode() {
        Logger.Log("entering edit object mode!");
        mode = "Edit Obj";
        hideNewObjWindow();
        mainText.text = "Now in Edit Object mode! Click objects to edit their properties.";
    }

    public void enterNewRowMode() {
        Logger.Log("entering New Row mode!");
        mode = "New Row";
        mainText.text = "Now in New Row mode! Click the map to add a new row of terrain.";
    }

    public void enterNewColumnMode() {
        Logger.Log("entering New Column mode!");
        mode = "New Column";
        mainText.text = "Now in New Column mode! Click the map to add a new column of terrain.";
    }

    public void enterDeleteRowMode() {
        Logger.Log("entering Delete Row mode!");
        mode = "Delete Row";
        mainText.text = "Now in Delete Row mode! Click the map to delete a row of terrain.";
    }

    public void enterDeleteColumnMode() {
        Logger.Log("entering Delete Column mode!");
        mode = "Delete Column";
        mainText.text = "Now in Delete Column mode! Click the map to delete a column of terrain.";
    }

    /// <summary>
    /// Fill is a two-step mode. It sets "Fill", then opens the palette with cancelFill false so
    /// that mode survives. Picking a terrain then reaches enterPaintMode through selectPalette, and
    /// that call performs the fill.
    /// </summary>
    public void enterFillMode() {
        mode = "Fill";
        showPaintPaletteWindow(false);
        mainText.text = "Now in Fill mode! Choose terrain to fill the map with.";
    }

    /// <summary>
    /// Doubles as the fill trigger: outside Fill mode it starts painting, and in Fill mode it
    /// applies the chosen terrain to the whole map and leaves no mode set.
    /// </summary>
    public void enterPaintMode() {
        if (mode != "Fill") {
            mode = "Paint";
            mainText.text = "Now in Paint mode! Click and drag the cursor on terrain to change it.";
        } else {
            // The terrain snapshot is cloned before fillMap runs, so undoing "Fill" restores the
            // map as it was before the fill.
            addUndoInfo("Fill", -1, Util.cloneListOfSpaces(terrain));
            fillMap();
            // Clearing the mode ensures the next palette pick starts normal painting instead of
            // filling again.
            mode = "";
        }
    }

    public void enterDropperMode() {
        Logger.Log("entering dropper mode!");
        // Dropper mode needs a loaded map; without one, the mode is left unchanged.
        if (mapIsLoaded == false) {
            playSound("menuError");
            mainText.text = "No map open! Click New Map or Load Map.";
        } else {
            hideWindows();
            mode = "Dropper";
            mainText.text = "Now in Dropper mode! Click terrain to select it for painting.";
        }
    }

    /// <summary>
    /// Toggles the palette. cancelFill true drops a pending Fill mode before the window opens;
    /// enterFillMode passes false so the fill is kept.
    /// </summary>
    public void showPaintPaletteWindow(bool cancelFill) {
        if (mapIsLoaded == false) {
            playSound("menuError");
            mainText.text = "No map open! Click New Map or Load Map.";
        } else {
            // If the palette is already open, this call only closes it, and the mode, including a
            // pending Fill, is left as it was.
            if (paintPaletteWindowCG.alpha == 1f) {
                hidePaintPaletteWindow();
            } else {
                if (cancelFill && mode == "Fill") {
                    mode = "";
                    Logger.Log("canceling fill mode");
                }
                hideWindows();
                mainText.text = "Select a type of terrain to paint.";
                paintPaletteWindowCG.alpha = 1f;
                paintPaletteWindowCG.interactable = true;
                paintPaletteWindowCG.blocksRaycasts = true;
                // Refreshes the preview with whatever swatchName was last hovered or selected.
                updatePaintSwatch();
            }
        }
    }

    public void hidePaintPaletteWindow() {
        paintPaletteWindowCG.alpha = 0f;
        paintPaletteWindowCG.interactable = false;
        paintPaletteWindowCG.blocksRaycasts = false;
    }

    private void updatePaintSwatch() {
        // Resources.Load returns null when no sprite exists at that path, and the swatch is then
        // given a null sprite.
        Sprite newSprite = Resources.Load<Sprite>("UI Sprites/Tile Previews/" + swatchName);
        paintSwatch.sprite = newSprite;
    }

    /// <summary>
    /// paintSet keeps the name as passed, while paintID holds the Util.decapitalizeString form of
    /// it. The call then goes through enterPaintMode, which either starts painting or applies a
    /// pending fill.
    /// </summary>
    public void selectPalette(string paletteSet) {
        paintSet = paletteSet;
        paintID = Util.decapitalizeString(paletteSet);
        hidePaintPaletteWindow();
        enterPaintMode();
    }

    /// <summary>
    /// Hovering only changes the preview; paintSet and paintID stay as they were until
    /// selectPalette is called.
    /// </summary>
    public void overPalette(string paletteSet) {
        swatchName = paletteSet;
        updatePaintSwatch();
    }

    public void enterEditPropertiesMode() {
        mode = "Edit Properties";
        mainText.text = "Click again to edit map properties; otherwise, click a unit or object.";
    }

    public void enterNewLightMode() {
        mode = "New Light";
        mainText.text = "Now in New Light mode! Click and drag the cursor to place lights.";
    }

    public void enterDeleteLightMode() {
        mode = "Delete Light";
        mainText.text = "Now in Delete Light mode! Click and drag the cursor to delete lights.";
    }

    public void enterElevationUpMode() {
        mode = "Elev+";
        mainText.text = "Now in Elevation+ mode! Click and drag the cursor on terrain to raise it.";
    }

    public void enterElevationDownMode() {
        mode = "Elev-";
        mainText.text = "Now in Elevation- mode! Click and drag the cursor on terrain to lower it.";
    }

    /// <summary>
    /// Toggles visibility, input and raycast blocking together, so the hidden submenu cannot catch
    /// clicks.
    /// </summary>
    public void toggleRowColSubMenu() {
        Logger.Log("running toggleRowColSubMenu() in MapEditorScript");
        if (newDelRowColSubMenu.alpha == 1f) {
            newDelRowColSubMenu.alpha = 0f;
            newDelRowColSubMenu.interactable = false;
            newDelRowColSubMenu.blocksRaycasts = false;
        } else {
            newDelRowColSubMenu.alpha = 1f;
            newDelRowColSubMenu.interactable = true;
            newDelRowColSubMenu.blocksRaycasts = true;
        }
    }

    /// <summary>
    /// Toggle with three cases: an open window closes; unsaved work not yet waived opens the save
    /// prompt with "creating"; otherwise the window opens.
    /// </summary>
    public void showNewMapWindow() {
        Logger.Log("running showNewMapWindow() in MapEditorScript");
        if (newMapWindowCG.alpha == 1f) {
            hideNewMapWindow();
        } else if (unsavedChanges == true && ignoreUnsavedChanges == false) {
            showSaveAndNewSceneWindow("creating");
        } else {
            // reset
            ignoreUnsavedChanges = false;

            hideWindows();
            newMapWindowCG.alpha = 1f;
            newMapWindowCG.interactable = true;
            newMapWindowCG.blocksRaycasts = true;
            mode = "New Map";
            // populate pre-existing values
            mapWidthField.text = mapWidth.ToString();
            mapHeightField.text = mapHeight.ToString();
            mapNameField.ActivateInputField();
            // typingWindowOpen is set while the window is open and cleared again by
            // hideNewMapWindow.
            typingWindowOpen = true;
            mainText.text = "Enter your map's name and dimensions, then click the confirm button.";
        }
    }

    public void hideNewMapWindow() {
        newMapWindowCG.alpha = 0f;
        newMapWindowCG.interactable = false;
        newMapWindowCG.blocksRaycasts = false;
        typingWindowOpen = false;
        // The status text depends on whether a map exists. validateNewMapFields overwrites it
        // right after calling this method.
        if (mapIsLoaded == false) {
            mainText.text = "Click the New Map, Generate Map, or Load Map button to begin.";
        } else {
            mainText.text = "New Map creation canceled.";
        }
    }

    private string getNewMapName() {
        return mapNameField.text;
    }

    /// <summary>
    /// TryParse leaves 0 when parsing fails, so "" or "abc" gives 0 and "-3" gives -3.
    /// validateNewMapFields rejects any width or height that is not above 0.
    /// </summary>
    private int getNewMapWidth() {
        int toReturn;
        Int32.TryParse(mapWidthField.text, out toReturn);
        return toReturn;
    }

    private int getNewMapHeight() {
        int toReturn;
        Int32.TryParse(mapHeightField.text, out toReturn);
        return toReturn;
    }

    /// <summary>
    /// Same parsing rule as the width and height readers: text that cannot be parsed yields 0.
    /// </summary>
    private int getNewMapWinAura() {
        int toReturn;
        Int32.TryParse(mapSettingsWinAuraField.text, out toReturn);
        return toReturn;
    }

    private int getNewMapWinMorale() {
        int toReturn;
        Int32.TryParse(mapSettingsWinMoraleField.text, out toReturn);
        return toReturn;
    }

    private int getNewMapLossMorale() {
        int toReturn;
        Int32.TryParse(mapSettingsLossMoraleField.text, out toReturn);
        return toReturn;
    }

    /// <summary>
    /// Validates the name first, then the size. For example, name "Field", width "12", height "0"
    /// fails with the width-and-height message.
    /// </summary>
    public void validateNewMapFields() {
        string newMapName = getNewMapName();
        int newMapWidth = getNewMapWidth();
        int newMapHeight = getNewMapHeight();
        if (newMapName.Length > 0) {
            if (newMapWidth > 0 && newMapHeight > 0) {
                // The new name and size are stored before clearMap and newMap run, because newMap
                // sizes its lists from mapWidth and mapHeight.
                this.mapName = newMapName;
                this.mapWidth = newMapWidth;
                this.mapHeight = newMapHeight;
                hideNewMapWindow();
                clearMap();
                newMap();
                // Replaces the army list with Util.getDefaultArmyInfo(2), discarding armies from
                // the previous map.
                armyInfo = Util.getDefaultArmyInfo(2);
                playMusic();

                // The mode is set to Paint before selectPalette, so enterPaintMode takes its paint
                // branch instead of the Fill branch.
                mode = "Paint";
                selectPalette("Dirt");
                mainText.text = "New map created! Now paint terrain and units.";
                campaignText.text = Util.currCampaign + ": " + mapName;
                playSound("menuSelect");
                // This runs after newMap, which resets unsavedChanges to false, so a fresh map is
                // counted as unsaved.
                this.unsavedChanges = true;

                showMapSettingsWindow();
            } else {
                playSound("menuError");
                mainText.text = "Your map needs both a width and a height greater than 0!";
            }
        } else {
            playSound("menuError");
            mainText.text = "Your map needs a name!";
        }
    }

    /// <summary>
    /// Linear search by army number, where the first match wins. When no army matches, it returns a
    /// new default ArmyInfo instead of null.
    /// </summary>
    public ArmyInfo getArmyInfo(int forArmyNum) {
        ArmyInfo toReturn = new ArmyInfo();
        for (int i=0;i<armyInfo.Count;i++) {
            if (armyInfo[i].num == forArmyNum) {
                toReturn = armyInfo[i];
                break;
            }
        }
        return toReturn;
    }

    /// <summary>
    /// Resets map-level settings and grows the per-space lists to width × height before building
    /// the tiles, for example 12 × 10 gives 120 entries each.
    /// </summary>
    private void newMap() {
        Logger.Log("running newMap() in MapEditorScript");
        Logger.Log("   mapName = " + mapName);
        Logger.Log("   mapWidth = " + mapWidth);
        Logger.Log("   mapHeight = " + mapHeight);

        music = "";
        winAura = 0;
        nextScene = "";
        saveable = "true";
        procGenMap = "false";
        objectives = new List<string>();
        conditions = new List<string>();

        for (int i=0;i<(mapHeight * mapWidth);i++) { // build terrain array to hold all spaces

            // The lists only grow here, one entry per missing index; entries already present are
            // kept as they are.
            if (terrain.Count <= i) {
                terrain.Add(new BattleSpace());
            }
            if (units.Count <= i) {
                units.Add(new List<LoadedCharacter>());
            }
            if (lightData.Count <= i) {
                LightInfo newLight = null;
                // A null entry means the space has no light.
                lightData.Add(newLight);
            }
        }

        // Tiles are placed first and the selector is added last.
        placeTiles();
        countTilesets();
        fillCliffs();
        addSelector();
        // The undo history is replaced, so undo cannot reach back into the previous map.
        undoStack = new List<MapEditorUndoInfo>();
        autoZoom();
        mapIsLoaded = true;
        unsavedChanges = false;
    }

    /// <summary>
    /// Unlike New Map, generation needs an open map. The three object rows and the army group rows
    /// are refilled from saved data before the window is shown.
    /// </summary>
    public void showGenMapWindow() {
        Logger.Log("running showGenMapWindow() in MapEditorScript");
        if (generateMapWindowCG.alpha == 1f) {
            hideGenMapWindow();
        } else if (mapIsLoaded == false) {
            playSound("menuError");
            mainText.text = "No map open! Click New Map or Load Map.";
        } else {

            hideWindows();
            populateObjGroupFields();
            populateArmyGroupFields();
            generateMapWindowCG.alpha = 1f;
            generateMapWindowCG.interactable = true;
            generateMapWindowCG.blocksRaycasts = true;
            // The generate window reuses the "New Map" mode name.
            mode = "New Map";
            typingWindowOpen = true;
            mainText.text = "Enter terrain generation properties, then click the confirm button.";
        }
    }

    public void hideGenMapWindow() {
        generateMapWindowCG.alpha = 0f;
        generateMapWindowCG.interactable = false;
        generateMapWindowCG.blocksRaycasts = false;
        typingWindowOpen = false;
        if (mapIsLoaded == false) {
            mainText.text = "Click the New Map, Generate Map, or Load Map button to begin.";
        } else {
            mainText.text = "Generated Map creation canceled.";
        }
    }

    /// <summary>
    /// Tilesets are added in the fixed order Grass, Dirt, Sand, Snow, Cave.
    /// validateGenerateMapFields paints with element 0, so with Sand and Cave checked, Sand is
    /// picked.
    /// </summary>
    private List<string> getGenTilesets() {
        List<string> toReturn = new List<string>();
        if (genGrassCheckBox.isChecked) {
            toReturn.Add("Grass");
        }
        if (genDirtCheckBox.isChecked) {
            toReturn.Add("Dirt");
        }
        if (genSandCheckBox.isChecked) {
            toReturn.Add("Sand");
        }
        if (genSnowCheckBox.isChecked) {
            toReturn.Add("Snow");
        }
        if (genCaveCheckBox.isChecked) {
            toReturn.Add("Cave");
        }
        return toReturn;
    }

    /// <summary>
    /// Hazards are listed in the order Water, Lava, Chasm. Zero hazards is a valid choice.
    /// </summary>
    private List<string> getGenHazardSets() {
        List<string> toReturn = new List<string>();
        if (genWaterCheckBox.isChecked) {
            toReturn.Add("Water");
        }
        if (genLavaCheckBox.isChecked) {
            toReturn.Add("Lava");
        }
        if (genChasmCheckBox.isChecked) {
            toReturn.Add("Chasm");
        }
        return toReturn;
    }

    /// <summary>
    /// Checks run in order: 1–2 terrain tilesets, at most 1 hazard, a player army index from 0 to
    /// armyInfo.Count − 1, and a generate army different from the player army. Each failure plays
    /// an error sound and shows its own message.
    /// </summary>
    public void validateGenerateMapFields() {
        int hazardFreq = genHazardFreqPicker.getValue();
        int hazardArea = genHazardAreaPicker.getValue();
        int maxHeight = genMaxHeightPicker.getValue();
        int smoothing = genSmoothingPicker.getValue();
        string logic = genLogicPicker.getText();
        List<string> tilesets = getGenTilesets();
        List<string> hazardTilesets = getGenHazardSets();
        if (tilesets.Count > 0) {
            if (tilesets.Count < 3) {
                if (hazardTilesets.Count < 2) {
                    int deploySpawns = deploySpawnsPicker.getValue();
                    int playerArmyNum = deployArmyPicker.getValue();
                    // The picker value is treated as a list index. With 2 armies, 0 and 1 pass and
                    // 2 is rejected.
                    if (playerArmyNum < armyInfo.Count && playerArmyNum > -1) {
                        if (generateArmyPicker.getValue() != playerArmyNum) {
                            // The hourglass cursor stays up from here until generation finishes,
                            // when it changes back to the default.
                            changeCursor("Hourglass");
                            hideGenMapWindow();
                            clearMap();
                            // objectsToGenerate is rebuilt from the three rows on each run. A row
                            // is kept only when its count and types fields are both non-empty; the
                            // item fields may be blank.
                            objectsToGenerate = new List<ProcGenObjGroup>();
                            if (genObjs1NumField.text != "" && genObjs1TypesField.text != "") {
                                objectsToGenerate.Add(new ProcGenObjGroup(genObjs1NumField.text, genObjs1TypesField.text, genObjs1ItemChanceField.text, genObjs1ItemCommonalityField.text));
                            }
                            if (genObjs2NumField.text != "" && genObjs2TypesField.text != "") {
                                objectsToGenerate.Add(new ProcGenObjGroup(genObjs2NumField.text, genObjs2TypesField.text, genObjs2ItemChanceField.text, genObjs2ItemCommonalityField.text));
                            }
                            if (genObjs3NumField.text != "" && genObjs3TypesField.text != "") {
                                objectsToGenerate.Add(new ProcGenObjGroup(genObjs3NumField.text, genObjs3TypesField.text, genObjs3ItemChanceField.text, genObjs3ItemCommonalityField.text));
                            }
                            // The army rows currently on screen are saved before randomizeMap, so
                            // generation uses any edits the user has not saved yet.
                            saveArmyGroupsToGenerate();
                            randomizeMap(logic, tilesets, hazardTilesets, hazardFreq, hazardArea, maxHeight, smoothing, deploySpawns, playerArmyNum);
                            // Paint is set before selectPalette for the same reason as in
                            // validateNewMapFields: it keeps enterPaintMode out of the Fill
                            // branch.
                            mode = "Paint";
                            selectPalette(tilesets[0]);
                            mainText.text = "New terrain generated! Now edit terrain and place units.";
                            playSound("menuSelect");
                            changeCursor("Default");
                        } else {
                            playSound("menuError");
                            mainText.text = "Generate Army # cannot be the same as Player Army #!";
                        }
                    } else {
                        playSound("menuError");
                        mainText.text = "Player Army # does not correspond to an existing army!";
                    }
                } else {
                    playSound("menuError");
                    mainText.text = "Too many hazard tilesets selected! Pick only 1.";
                }
            } else {
                playSound("menuError");
                mainText.text = "Too many terrain tilesets selected! Pick only 1-2.";
            }
        } else {
            playSound("menuError");
            mainText.text = "Your map needs at least one terrain tileset!";
        }
    }

    /// <summary>
    /// Stores or clears each of the three group rows for the army selected in generateArmyPicker. A
    /// row is stored only when its count, level and classes fields are all filled; name and species
    /// may be blank. A row missing any of those three removes that army's saved group for the row.
    /// </summary>
    public void saveArmyGroupsToGenerate() {
        int armyNum = generateArmyPicker.getValue();
        // if all 3 of its required fields are full, remember its group of units; otherwise, clear it

        if (genGroup1NumField.text != "" && genGroup1LvlField.text != "" && genGroup1ClassesField.text != "") {
            ProcGenArmyGroup info = new ProcGenArmyGroup(armyNum, genGroup1NumField.text, genGroup1LvlField.text, genGroup1ClassesField.text, genGroup1NameField.text, genGroup1SpeciesField.text, false, "5", "5-50");
            // groupNum is set after construction and, together with armyNum, identifies the entry
            // that saveArmyGroup replaces.
            info.groupNum = 1;
            saveArmyGroup(info);
        } else {
            clearArmyGroup(armyNum, 1);
        }

        if (genGroup2NumField.text != "" && genGroup2LvlField.text != "" && genGroup2ClassesField.text != "") {
            ProcGenArmyGroup info = new ProcGenArmyGroup(armyNum, genGroup2NumField.text, genGroup2LvlField.text, genGroup2ClassesField.text, genGroup2NameField.text, genGroup2SpeciesField.text, false, "5", "5-50");
            info.groupNum = 2;
            saveArmyGroup(info);
        } else {
            clearArmyGroup(armyNum, 2);
        }

        if (genGroup3NumField.text != "" && genGroup3LvlField.text != "" && genGroup3ClassesField.text != "") {
            ProcGenArmyGroup info = new ProcGenArmyGroup(armyNum, genGroup3NumField.text, genGroup3LvlField.text, genGroup3ClassesField.text, genGroup3NameField.text, genGroup3SpeciesField.text, false, "5", "5-50");
            info.groupNum = 3;
            saveArmyGroup(info);
        } else {
            clearArmyGroup(armyNum, 3);
        }
        mainText.text = "Army " + armyNum.ToString() + " groups temporarily saved for procedural generation.";
    }

    /// <summary>
    /// Replaces the entry with the same armyNum and groupNum, searching from the end, or appends
    /// when none exists. Adding only through here keeps at most one entry per pair.
    /// </summary>
    private void saveArmyGroup(ProcGenArmyGroup groupInfo) {
        // if it already exists, update that one, onlly
        bool foundAnExistingGroup = false;
        for (int i=armiesToGenerate.Count-1;i>=0;i--) {
            if (armiesToGenerate[i].armyNum == groupInfo.armyNum && armiesToGenerate[i].groupNum == groupInfo.groupNum) {
                armiesToGenerate[i] = groupInfo;
                foundAnExistingGroup = true;
                break;
            }
        }
        if (foundAnExistingGroup == false) {
            armiesToGenerate.Add(groupInfo);
        }
    }

    /// <summary>
    /// Removes only one matching entry, the last one in the list, then stops.
    /// </summary>
    private void clearArmyGroup(int armyNum, int groupNum) {
        for (int i=armiesToGenerate.Count-1;i>=0;i--) {
            if (armiesToGenerate[i].armyNum == armyNum && armiesToGenerate[i].groupNum == groupNum) {
                armiesToGenerate.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Blanks every group field, then refills rows for the selected army by each entry's groupNum.
    /// Entries with a groupNum outside 1–3 are ignored.
    /// </summary>
    public void populateArmyGroupFields() {
        int currArmyNum = generateArmyPicker.getValue();
        Logger.Log("running populateArmyGroupFields() in MapEditorScript; armyNum = " + currArmyNum + "; armiesToGenerate.Count = " + armiesToGenerate.Count);
        // show blanks in each field
        genGroup1NumField.text = "";
        genGroup1LvlField.text = "";
        genGroup1ClassesField.text = "";
        genGroup1NameField.text = "";
        genGroup1SpeciesField.text = "";

        genGroup2NumField.text = "";
        genGroup2LvlField.text = "";
        genGroup2ClassesField.text = "";
        genGroup2NameField.text = "";
        genGroup2SpeciesField.text = "";

        genGroup3NumField.text = "";
        genGroup3LvlField.text = "";
        genGroup3ClassesField.text = "";
        genGroup3NameField.text = "";
        genGroup3SpeciesField.text = "";

        // The loop walks backwards, so if two entries shared a groupNum, the earlier one would be
        // written last and stay on screen.
        for (int i=armiesToGenerate.Count-1;i>=0;i--) {
            Logger.Log("   checking armiesToGenerate["+i+"]; marked for army " + armiesToGenerate[i].armyNum);
            if (armiesToGenerate[i].armyNum == currArmyNum) {    // if there's match
                Logger.Log("     A MATCH! filling in the apparopriate group fields. armiesToGenerate[ " + i + " ].groupNum = " + armiesToGenerate[i].groupNum);
                if (armiesToGenerate[i].groupNum == 1) {
                    genGroup1NumField.text = armiesToGenerate[i].numberOfUnits.ToString();
                    genGroup1LvlField.text = armiesToGenerate[i].levelRange.ToString();
                    // Permitted classes are joined with "/" for display.
                    genGroup1ClassesField.text = Util.concatenateStringList(armiesToGenerate[i].permittedClasses, "/");
                    genGroup1NameField.text = armiesToGenerate[i].forceName;
                    genGroup1SpeciesField.text = armiesToGenerate[i].forceSpecies;
                } else if (armiesToGenerate[i].groupNum == 2) {
                    genGroup2NumField.text = armiesToGenerate[i].numberOfUnits.ToString();
                    genGroup2LvlField.text = armiesToGenerate[i].levelRange.ToString();
                    genGroup2ClassesField.text = Util.concatenateStringList(armiesToGenerate[i].permittedClasses, "/");
                    genGroup2NameField.text = armiesToGenerate[i].forceName;
                    genGroup2SpeciesField.text = armiesToGenerate[i].forceSpecies;
                } else if (armiesToGenerate[i].groupNum == 3) {
                    genGroup3NumField.text = armiesToGenerate[i].numberOfUnits.ToString();
                    genGroup3LvlField.text = armiesToGenerate[i].levelRange.ToString();
                    genGroup3ClassesField.text = Util.concatenateStringList(armiesToGenerate[i].permittedClasses, "/");
                    genGroup3NameField.text = armiesToGenerate[i].forceName;
                    genGroup3SpeciesField.text = armiesToGenerate[i].forceSpecies;
                }
            }
        }
    }

    /// <summary>
    /// Rows are filled by list position, not by a stored number: element 0 goes to row 1, and
    /// elements past index 2 are not shown. Because only filled rows are added, a filled row 2 with
    /// a blank row 1 comes back as row 1 on the next open.
    /// </summary>
    public void populateObjGroupFields() {
        // show blanks in each field
        genObjs1NumField.text = "";
        genObjs1TypesField.text = "";
        genObjs1ItemChanceField.text = "";
        genObjs1ItemCommonalityField.text = "";

        genObjs2NumField.text = "";
        genObjs2TypesField.text = "";
        genObjs2ItemChanceField.text = "";
        genObjs2ItemCommonalityField.text = "";

        genObjs3NumField.text = "";
        genObjs3TypesField.text = "";
        genObjs3ItemChanceField.text = "";
        genObjs3ItemCommonalityField.text = "";

        for (int i=objectsToGenerate.Count-1;i>=0;i--) {
            if (i == 0) {
                genObjs1NumField.text = objectsToGenerate[i].numberOfObjs.ToString();
                genObjs1TypesField.text = Util.concatenateStringList(objectsToGenerate[i].permittedTypes, "/");
                genObjs1ItemChanceField.text = objectsToGenerate[i].itemChance.ToString();
                genObjs1ItemCommonalityField.text = objectsToGenerate[i].itemCommonalityRange.ToString();
            } else if (i == 1) {
                genObjs2NumField.text = objectsToGenerate[i].numberOfObjs.ToString();
                genObjs2TypesField.text = Util.concatenateStringList(objectsToGenerate[i].permittedTypes, "/");
                genObjs2ItemChanceField.text = objectsToGenerate[i].itemChance.ToString();
                genObjs2ItemCommonalityField.text = objectsToGenerate[i].itemCommonalityRange.ToString();
            } else if (i == 2) {
                genObjs3NumField.text = objectsToGenerate[i].numberOfObjs.ToString();
                genObjs3TypesField.text = Util.concatenateStringList(objectsToGenerate[i].permittedTypes, "/");
                genObjs3ItemChanceField.text = objectsToGenerate[i].itemChance.ToString();
                genObjs3ItemCommonalityField.text = objectsToGenerate[i].itemCommonalityRange.ToString();
            }
        }
    }
}
