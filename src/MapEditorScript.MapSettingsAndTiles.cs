/*
 * Drives the map editor's whole-map operations: procedural generation of a new map, the map
 * settings, armies and conditions windows, and the preview of lighting and weather, plus creating
 * and destroying the tile objects. State is shared through fields. Terrain, units, lightData and
 * tileObjects are flat lists indexed by vector position, and conditions is a list of
 * comma-separated strings that the lighting and weather checks reread whenever it changes.
 * randomizeMap runs its steps in a fixed order: terrain, then tiles and cliffs, then lighting,
 * deployment units, destructible objects and armies. The dialogs follow a show, edit, validate
 * pattern: fields are filled from the fields on show and copied back on confirm.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public partial class MapEditorScript : MonoBehaviour {

    /// <summary>
    /// Builds a complete generated map. mapWidth and mapHeight must already hold the new size,
    /// because the padding loop, the tile placement and the center used for facing are all derived
    /// from them. The deployment positions feed the destructible-object generator, and by the time
    /// armies are generated the units grid already holds both, so the steps cannot be reordered
    /// freely. The method ends by clearing undo history and marking the map as loaded and
    /// unsaved-free.
    /// </summary>
    void randomizeMap(string genLogic, List<string> tilesets, List<string> hazardSets, int hazardFreq, int hazardArea, int maxElev, int elevSmoothing, int deploymentSpawns, int deploymentArmy) {
        Logger.Log("running randomizeMap() in MapEditorScript");
        Logger.Log("   new mapWidth = " + mapWidth.ToString());
        Logger.Log("   new mapHeight = " + mapHeight.ToString());
        // now start the shindig!
        for (int h = 0; h < (mapHeight * mapWidth); h++) {
            // The per-space lists are only grown here, never trimmed, so entries already present
            // are kept. For a 10 by 8 map the loop makes sure there are at least 80 slots, indexes
            // 0 to 79.
            if (units.Count <= h) {
                List<LoadedCharacter> newList = new List<LoadedCharacter>();
                units.Add(newList); // this is C# for 2D array [mapHeight, mapWidth]
            }
            if (lightData.Count <= h) {
                lightData.Add(null);
            }
        }
        // generate the terrain
        battleGenerator.resetDefaultValues();
        terrain = battleGenerator.generateMap(mapWidth, mapHeight, genLogic, tilesets, hazardSets, hazardFreq, hazardArea, maxElev, elevSmoothing);
        // placeTileAt reads terrain, so tiles can only be placed after generateMap has filled it;
        // countTilesets and fillCliffs then run once every tile exists.
        placeTiles();
        countTilesets();
        fillCliffs();
        // add the selector
        addSelector();
        // check for special hazard sets that automatically change lighting, etc.
        if (Util.isStringInList(hazardSets, "Lava")) {
            string newGLString = "Global Lighting,Night";
            if (Util.isStringInList(tilesets, "Cave")) {
                newGLString = "Global Lighting,Cave";
            }
            // Both checks match a condition that contains the text anywhere in it. Each match is
            // overwritten in place, so this step never adds a second lighting entry; a new entry
            // is appended only when none matched.
            if (Util.isSubStringInList(conditions, "Global Lighting")) { // set it for any existing Global Lighting conditions
                for (int i = 0; i < conditions.Count; i++) {
                    if (conditions[i].Contains("Global Lighting")) {
                        conditions[i] = newGLString;
                    }
                }
            }
            else {
                conditions.Add(newGLString);
            }
            checkForGlobalLighting();
        }
        // generate the deployment spaces
        List<int> deployPositions = new List<int>();
        if (deploymentSpawns > 0) {
            deployPositions = battleGenerator.generateDeploymentSpaces(deploymentSpawns, deploymentArmy);
            // create deploy characters
            int centerRow = Mathf.FloorToInt(mapHeight * 0.5f);
            int centerCol = Mathf.FloorToInt(mapWidth * 0.5f);
            for (int i = 0; i < deployPositions.Count; i++) {
                LoadedCharacter newChar = pullUnitFromLibrary("FromPlayerRoster", true);
                // coords[0] is used as the row and coords[1] as the column, matching the order of
                // centerRow and centerCol in the facing call.
                List<int> coords = getCoordsFromVectorPos(deployPositions[i]);
                string facing = Util.getFacingDirectionFromCoords(coords[0], coords[1], centerRow, centerCol, false);
                Logger.Log("   final deploymentPosition " + i.ToString() + ": " + coords[0].ToString() + "," + coords[1].ToString() + " and facing " + facing);
                // paintID is editor-wide state, and every createUnit call in this method is
                // preceded by its own assignment to it.
                paintID = "FromPlayerRoster";
                createUnit(deployPositions[i], deploymentArmy, getArmyInfo(deploymentArmy).colorName, facing, "", "", newChar, "");
            }
        }
        // next, there's destructible objects to place
        List<LoadedCharacter> newUnits =  battleGenerator.generateDestructibleObjects(objectsToGenerate, objectLibrary, deployPositions);
        for (int i = 0; i < newUnits.Count; i++) {
            // An object without a loadID gets an empty paintID rather than keeping the value left
            // over from the previous unit.
            if (newUnits[i].loadID != null) {
                paintID = newUnits[i].loadID;
            }
            else {
                paintID = "";
            }
            // Item names are joined with "/", so an inventory of Sword and Shield gives
            // "Sword/Shield"; an empty inventory gives "".
            string unit_itemString = "";
            for (int j = 0; j < newUnits[i].inventory.Count; j++) {
                unit_itemString += newUnits[i].inventory[j].itemName;
                if (j < newUnits[i].inventory.Count - 1) {
                    unit_itemString += "/";
                }
            }
            // The generator returns row/column coordinates, which are turned back into a vector
            // position. Objects get no army color and the facing "None".
            createUnit(getVectorPosFromCoords(newUnits[i].coords[0], newUnits[i].coords[1]), newUnits[i].unitArmy, "", "None", "", "", newUnits[i], unit_itemString);
        }
        // next, add the armies to the map
        List<LoadedCharacter> theArmies = battleGenerator.generateArmies(armiesToGenerate, armyInfo, units, deploymentArmy);
        for (int i = 0; i < theArmies.Count; i++) {
            // The paintID has the form "Generate:" followed by nine slash-separated fields: base
            // class, name, the two raceAndGender entries, army name, level, "None", salary and
            // "0". An example is "Generate:Knight/Unit/Human/Male/Red/3/None/120/0". getArmyName
            // gives an empty field when no army has that number.
            paintID = "Generate:" + theArmies[i].baseClass + "/" + theArmies[i].getName() + "/" + theArmies[i].raceAndGender[0] + "/" + theArmies[i].raceAndGender[1] + "/" + getArmyName(theArmies[i].unitArmy) + "/" + theArmies[i].stats["Level"].ToString() + "/None/" + theArmies[i].stats["Salary"].ToString() + "/0";
            string unit_itemString = "";
            for (int j = 0; j < theArmies[i].inventory.Count; j++) {
                unit_itemString += theArmies[i].inventory[j].itemName;
                if (j < theArmies[i].inventory.Count - 1) {
                    unit_itemString += "/";
                }
            }
            createUnit(getVectorPosFromCoords(theArmies[i].coords[0], theArmies[i].coords[1]), theArmies[i].unitArmy, getArmyInfo(theArmies[i].unitArmy).colorName, theArmies[i].facing, "", "", theArmies[i], unit_itemString);
        }
        // The undo history is replaced, so undo cannot step from the generated map back into the
        // previous one. Lighting and weather are then reapplied from the final conditions list.
        undoStack = new List<MapEditorUndoInfo>();
        checkForGlobalLighting();
        checkForWeather();
        mainText.text = "Map generated! Click the Paint button to start painting new terrain.";
        mapIsLoaded = true;
        unsavedChanges = false;
    }

    /// <summary>
    /// Works as a toggle: calling it while the window is fully visible hides the window instead.
    /// Otherwise it closes the other windows and fills every field from the current map values.
    /// </summary>
    public void showMapSettingsWindow() {
        Logger.Log("running showMapSettingsWindow() in MapEditorScript");
        if (!mapIsLoaded) { // no map loaded!
            playSound("menuError");
            mainText.text = "No map open! Click New Map or Load Map.";
            return;
        }
        // The window only counts as open when alpha is exactly 1.
        if (mapSettingsWindowCG.alpha == 1) {
            hideMapSettingsWindow();
            return;
        }
        hideWindows();
        mapSettingsWindowCG.alpha = 1;
        mapSettingsWindowCG.interactable = true;
        mapSettingsWindowCG.blocksRaycasts = true;
        mode = "Map Settings";
        mapSettingsNameField.text = mapName;
        mapSettingsMusicField.text = music;
        mapSettingsWinAuraField.text = winAura.ToString();
        mapSettingsWinMoraleField.text = winMorale.ToString();
        mapSettingsLossMoraleField.text = lossMorale.ToString();
        mapSettingsNextSceneField.text = nextScene;
        mapSettingsSaveableCheckBox.passState(saveable, true);
        // The two check boxes are given different second arguments to passState, and the
        // multiplayer box is set from a bool instead.
        mapSettingsProcGenCheckBox.passState(procGenMap, false);
        mapSettingsMultiplayerCheckBox.setStateWithBool(isMultiplayer);
        getScenes();
        mapSettingsObjectives1Field.text = "";
        mapSettingsObjectives2Field.text = "";
        mapSettingsObjectives3Field.text = "";
        mapSettingsObjectives4Field.text = "";
        // Only the first four objectives are shown. Because validateMapSettingsFields rebuilds the
        // list from these four fields alone, any fifth or later objective would be lost on
        // confirm.
        if (objectives != null) { // if there are already objectives, populate them here
            if (objectives.Count > 0) {
                mapSettingsObjectives1Field.text = objectives[0];
            }
            if (objectives.Count > 1) {
                mapSettingsObjectives2Field.text = objectives[1];
            }
            if (objectives.Count > 2) {
                mapSettingsObjectives3Field.text = objectives[2];
            }
            if (objectives.Count > 3) {
                mapSettingsObjectives4Field.text = objectives[3];
            }
        }
        // This flag stays set while the window is open and is cleared only in
        // hideMapSettingsWindow.
        typingWindowOpen = true;
        mainText.text = "Enter your map's settings, then click the confirm button.";
    }

    /// <summary>
    /// Collects the scene names for the next-scene suggestions from the file names in the
    /// campaign's Maps folder. For example, ".../Maps/Forest.xml" becomes "Forest". Every file in
    /// the folder is listed, not only XML files. If the folder does not exist, the list is left
    /// empty and predictiveNextScene is not updated.
    /// </summary>
    private void getScenes() {
        Logger.Log("   finding all xml files in current campaign's Maps directory!");
        allSceneNames = new List<string>();
        string path = Util.getCustomContentPath("Custom Campaigns/" + Util.currCampaign + "/Maps/");
        Logger.Log("      dir = " + path);
        if (Directory.Exists(path)) {
            string[] filePaths = Directory.GetFiles(path);
            foreach (string s in filePaths) {
                // Stripping the folder works because Directory.GetFiles returns each path
                // beginning with the same path string it was given. ".xml" is removed wherever it
                // occurs in the name, not only at the end.
                string clipPath = s.Replace(path, "");
                string s2 = clipPath.Replace(".xml", "");
                allSceneNames.Add(s2);
            }
            for (int i = 0; i < allSceneNames.Count; i++) {
                Logger.Log("     " + allSceneNames[i]);
            }
            predictiveNextScene.passData(allSceneNames, null);
        }
    }

    public void hideMapSettingsWindow() {
        mapSettingsWindowCG.alpha = 0;
        mapSettingsWindowCG.interactable = false;
        mapSettingsWindowCG.blocksRaycasts = false;
        typingWindowOpen = false;
    }

    /// <summary>
    /// Nothing is stored unless the name field has text. On success all settings are copied at
    /// once, and the chosen music starts playing immediately. Objectives are rebuilt from the
    /// non-blank fields in order, so gaps close up: filling only fields 1 and 3 gives a list of
    /// two.
    /// </summary>
    public void validateMapSettingsFields() {
        if (mapSettingsNameField.text.Length > 0) {
            mapName = mapSettingsNameField.text;
            music = mapSettingsMusicField.text;
            nextScene = mapSettingsNextSceneField.text;
            winAura = getNewMapWinAura();
            winMorale = getNewMapWinMorale();
            lossMorale = getNewMapLossMorale();
            // saveable and procGenMap are stored as the check boxes' string states, while
            // isMultiplayer is stored as a bool.
            saveable = mapSettingsSaveableCheckBox.getStateAsString();
            procGenMap = mapSettingsProcGenCheckBox.getStateAsString();
            isMultiplayer = mapSettingsMultiplayerCheckBox.getState();
            playSound("menuSelect");
            playMusic(music);
            // now the map objectives
            objectives = new List<string>();
            if (mapSettingsObjectives1Field.text != "") {
                objectives.Add(mapSettingsObjectives1Field.text);
            }
            if (mapSettingsObjectives2Field.text != "") {
                objectives.Add(mapSettingsObjectives2Field.text);
            }
            if (mapSettingsObjectives3Field.text != "") {
                objectives.Add(mapSettingsObjectives3Field.text);
            }
            if (mapSettingsObjectives4Field.text != "") {
                objectives.Add(mapSettingsObjectives4Field.text);
            }
            Logger.Log("validated " + objectives.Count + " map objectives!");
            hideMapSettingsWindow();
            unsavedChanges = true;
            mainText.text = "Map settings saved.";
        }
        else {
            playSound("menuError");
            mainText.text = "Your map needs a name!";
        }
    }

    ///////////////////////////
    // AUDIO BROWSER FUNCTIONS
    ///////////////////////////

    public void showAudioBrowser() {
        audioBrowserScript.showSounds();
        audioBrowserScript.show();
    }

    /////////////////////////
    // ARMIES WINDOW FUNCTIONS
    /////////////////////////

    public void showArmiesWindow() {
        Logger.Log("running showArmiesWindow() in MapEditorScript");
        playSound("menuClick");
        // The armies editor receives the current armyInfo and works on it until confirmArmyChanges
        // reads the result back.
        armiesEditorScript.passData(armyInfo);
        armiesEditorScript.show();
    }

    /// <summary>
    /// Accepts the edited armies only when their numbers are unique and there are at least two.
    /// When a duplicate is found, armyInfo is left unchanged. armyInfo is assigned before the count
    /// check, so a list with only one army is already stored when that error message shows. After a
    /// successful confirm, both army pickers are refreshed to fit the new list.
    /// </summary>
    public void confirmArmyChanges() {
        Logger.Log("running confirmArmyChanges() in MapEditorScript");
        if (!armiesEditorScript.checkArmyInfoForDuplicates()) {
            armyInfo = armiesEditorScript.getArmyInfo();
            if (armyInfo.Count > 1) {
                playSound("menuClick");
                armiesEditorScript.hide();
                // The army numbers are joined with commas to form the generate picker's options.
                // For example, armies numbered 1, 2 and 4 give "1,2,4".
                string armyNumString = "";
                for (int i = 0; i < armyInfo.Count; i++) {
                    armyNumString += armyInfo[i].num;
                    if (i < armyInfo.Count - 1) {
                        armyNumString += ",";
                    }
                }
                generateArmyPicker.passData(1, armyNumString, 1, "More", "Less");
                // let's also check for the deploy army
                int deployArmy = deployArmyPicker.getValue();
                if (armyInfo.Count <= deployArmy) {
                    deployArmy = -1; // deploy for an army that doesn't exist yet!
                }
                else if (!armyInfo[deployArmy].isHuman) {
                    deployArmy = -1;
                }
                if (deployArmy < 0) { // still no army to deploy, that means that the previous one didn't exist, find the first human there is!
                    for (int i = 0; i < armyInfo.Count; i++) {
                        if (armyInfo[i].isHuman) {
                            deployArmy = i;
                            break;
                        }
                    }
                    if (deployArmy < 0) { // still couldn't find a human! Just set it to army 1 then
                        deployArmy = 0;
                    }
                }
                deployArmyPicker.passData(deployArmy, "0-" + (armyInfo.Count - 1).ToString(), 1, "More", "Less");
            }
            else { // not enough armies!
                armiesEditorScript.setErrorMsg("Error: there must be at least two armies!");
                playSound("menuError");
            }
        }
        else { // duplicate army num! don't save the new info
            armiesEditorScript.setErrorMsg("Error: duplicate army numbers detected!");
            playSound("menuError");
        }
    }

    /// <summary>
    /// Looks up an army by its num field, not by its list index. It returns the first match, or ""
    /// when no army has that number.
    /// </summary>
    private string getArmyName(int armyNum) {
        string toReturn = "";
        for (int i = 0; i < armyInfo.Count; i++) {
            if (armyInfo[i].num == armyNum) {
                toReturn = armyInfo[i].armyName;
                break;
            }
        }
        return toReturn;
    }

    //////////////////////////////
    // MAP CONDITIONS TEXT FIELDS!
    //////////////////////////////

    public void showMapConditionsWindow() {
        Logger.Log("running showMapConditionsWindow() in MapEditorScript");
        if (!mapIsLoaded) { // no map loaded!
            playSound("menuError");
            mainText.text = "No map open! Click New Map or Load Map.";
            return;
        }
        playSound("menuClick");
        mapConditionsWindowCG.alpha = 1;
        mapConditionsWindowCG.interactable = true;
        mapConditionsWindowCG.blocksRaycasts = true;
        // The fields are cleared first so a shorter conditions list leaves no stale text from the
        // last time the window was open.
        mapConditions1Field.text = "";
        mapConditions2Field.text = "";
        mapConditions3Field.text = "";
        mapConditions4Field.text = "";
        mapConditions5Field.text = "";
        mapConditions6Field.text = "";
        mapConditions7Field.text = "";
        mapConditions8Field.text = "";
        mapConditions9Field.text = "";
        mapConditions10Field.text = "";
        if (conditions != null) { // if there are already conditions, populate them here
            if (conditions.Count > 0) {
                mapConditions1Field.text = conditions[0];
            }
            if (conditions.Count > 1) {
                mapConditions2Field.text = conditions[1];
            }
            if (conditions.Count > 2) {
                mapConditions3Field.text = conditions[2];
            }
            if (conditions.Count > 3) {
                mapConditions4Field.text = conditions[3];
            }
            if (conditions.Count > 4) {
                mapConditions5Field.text = conditions[4];
            }
            if (conditions.Count > 5) {
                mapConditions6Field.text = conditions[5];
            }
            if (conditions.Count > 6) {
                mapConditions7Field.text = conditions[6];
            }
            if (conditions.Count > 7) {
                mapConditions8Field.text = conditions[7];
            }
            if (conditions.Count > 8) {
                mapConditions9Field.text = conditions[8];
            }
            if (conditions.Count > 9) {
                mapConditions10Field.text = conditions[9];
            }
        }
        conditionsDescText.text = "Set global lighting, weather, victory conditions, loss conditions, and other rules here. Start typing for suggestions!";
        mapConditions1Field.ActivateInputField();
    }

    public void hideMapConditionsWindow() {
        mapConditionsWindowCG.alpha = 0;
        mapConditionsWindowCG.interactable = false;
        mapConditionsWindowCG.blocksRaycasts = false;
    }

    /// <summary>
    /// Rebuilds conditions from the non-blank fields in field order, so only up to ten can be kept.
    /// It then reapplies lighting and weather, so the editor preview matches the new list before
    /// the window closes.
    /// </summary>
    public void validateMapConditionsFields() {
        conditions = new List<string>();
        if (mapConditions1Field.text != "") {
            conditions.Add(mapConditions1Field.text);
        }
        if (mapConditions2Field.text != "") {
            conditions.Add(mapConditions2Field.text);
        }
        if (mapConditions3Field.text != "") {
            conditions.Add(mapConditions3Field.text);
        }
        if (mapConditions4Field.text != "") {
            conditions.Add(mapConditions4Field.text);
        }
        if (mapConditions5Field.text != "") {
            conditions.Add(mapConditions5Field.text);
        }
        if (mapConditions6Field.text != "") {
            conditions.Add(mapConditions6Field.text);
        }
        if (mapConditions7Field.text != "") {
            conditions.Add(mapConditions7Field.text);
        }
        if (mapConditions8Field.text != "") {
            conditions.Add(mapConditions8Field.text);
        }
        if (mapConditions9Field.text != "") {
            conditions.Add(mapConditions9Field.text);
        }
        if (mapConditions10Field.text != "") {
            conditions.Add(mapConditions10Field.text);
        }
        Logger.Log("validated " + conditions.Count + " map conditions!");
        checkForGlobalLighting();
        checkForWeather();
        playSound("menuClick");
        hideMapConditionsWindow();
        unsavedChanges = true;
    }

    /// <summary>
    /// Only the first condition whose first comma-separated part is exactly "Global Lighting" is
    /// used; later ones are ignored. This is a stricter test than the substring match in
    /// randomizeMap. With no such condition, Daylight is applied. When conditions is null, the
    /// lighting is left as it is.
    /// </summary>
    private void checkForGlobalLighting() {
        if (conditions != null) {
            // start with no condition
            Condition globalLightCond = null;
            for (int i = 0; i < conditions.Count; i++) {
                string[] splitString = conditions[i].Split(',');
                if (splitString[0] == "Global Lighting") {
                    globalLightCond = Util.convertStringToCondition(conditions[i]);
                    break;
                }
            }
            if (globalLightCond == null) { // no lighting found? Set it to default (daylight)
                globalLightCond = Util.convertStringToCondition("Global Lighting,Daylight");
            }
            if (globalLightCond != null) {
                adjustGlobalLighting(globalLightCond.floatData);
            }
        }
    }

    /// <summary>
    /// Only the first condition whose first part is exactly "Weather" counts, and its first string
    /// value picks the effect. With no Weather condition, all weather systems are stopped; when
    /// conditions is null, nothing changes.
    /// </summary>
    private void checkForWeather() { // add or remove weather effects from the editor level, if any!
        if (conditions != null) {
            Condition weatherCond = null;
            for (int i = 0; i < conditions.Count; i++) {
                string[] splitString = conditions[i].Split(',');
                if (splitString[0] == "Weather") {
                    weatherCond = Util.convertStringToCondition(conditions[i]);
                    break;
                }
            }
            if (weatherCond == null) { // no weather found? remove all weather
                weatherScript.stopSystem("all");
            }
            if (weatherCond != null) {
                adjustWeather(weatherCond.stringData[0]);
            }
        }
    }

    /// <summary>
    /// Reads the values in this order: intensity first, then alpha, r, g and b when at least five
    /// values exist. The new color starts from the light's current color, so any values that are
    /// missing keep their current settings. Example: [4] sets the intensity to 4 and alpha to 4 / 8
    /// = 0.5, leaving r, g and b unchanged. The result is stored in lightingTint and applied to
    /// every unit object that is not self-lit.
    /// </summary>
    private void adjustGlobalLighting(List<float> lightingValues) {
        Color newColor = directionalLight.color;
        if (lightingValues.Count > 4) { // if theres an r, g, b, or a value, adjust all 4 values
            newColor.a = lightingValues[1];
            newColor.r = lightingValues[2];
            newColor.g = lightingValues[3];
            newColor.b = lightingValues[4];
            directionalLight.color = newColor;
        }
        if (lightingValues.Count > 0) { // if theres an intensity value, adjust the intensity
            directionalLight.intensity = lightingValues[0];
            // With fewer than four values, alpha is derived from the intensity instead. With five
            // or more, alpha was already taken from the second value above.
            if (lightingValues.Count < 4) {
                newColor.a = (directionalLight.intensity / 8);
            }
        }
        lightingTint = newColor;
        for (int i = 0; i < unitObjects.Count; i++) {
            // Each entry in unitObjects is expected to carry a UnitScript component.
            UnitScript unitScript = unitObjects[i].GetComponent<UnitScript>();
            if (!unitScript.selfLit) {
                unitScript.applyTint(newColor);
            }
        }
    }

    private void adjustWeather(string weatherType) {
        if (weatherScript != null) {
            // Matching ignores case, so "Heavy Rain" selects the same preset as "heavy rain". A
            // name that matches no preset changes nothing and leaves the current weather running.
            weatherType = weatherType.ToLowerInvariant(); // to ensure proper weather names!
            if (weatherType == "rain") {
                // Each preset passes its own fixed set of numbers to initiatePropertyChange and
                // then starts the precipitation system; only "none" stops the systems.
                weatherScript.initiatePropertyChange("precipitation", "rain", 8f, 0.01f, 0.05f, 150f, -45f, 0f, true);
                weatherScript.startSystem("precipitation");
            }
            else if (weatherType == "heavy rain") {
                weatherScript.initiatePropertyChange("precipitation", "rain", 8f, 0.03f, 0.05f, 500f, -45f, 0f, true);
                weatherScript.startSystem("precipitation");
            }
            else if (weatherType == "storm") {
                weatherScript.initiatePropertyChange("precipitation", "rain", 9f, 0.03f, 0.05f, 1400f, -45f, 0f, true);
                weatherScript.startSystem("precipitation");
            }
            else if (weatherType == "snow") {
                weatherScript.initiatePropertyChange("precipitation", "snow", 1f, 0.003f, 0.0045f, 300f, -70f, 0f, true);
                weatherScript.startSystem("precipitation");
            }
            else if (weatherType == "heavy snow") {
                weatherScript.initiatePropertyChange("precipitation", "snow", 2f, 0.003f, 0.005f, 800f, -70f, 0f, true);
                weatherScript.startSystem("precipitation");
            }
            else if (weatherType == "blizzard") {
                weatherScript.initiatePropertyChange("precipitation", "snow", 3f, 0.005f, 0.0065f, 2400f, -70f, -0.1f, true);
                weatherScript.startSystem("precipitation");
            }
            else if (weatherType == "ash") {
                weatherScript.initiatePropertyChange("precipitation", "lava", 0.3f, 0.0015f, 0.003f, 35f, 15f, 0f, true);
                weatherScript.startSystem("precipitation");
            }
            else if (weatherType == "none") {
                weatherScript.stopSystem("all");
            }
        }
    }

    //////////////////////////////////////////
    // the visiblizer: start with the tiles!
    //////////////////////////////////////////

    private void clearMap() {
        Logger.Log("running clearMap() in MapEditorScript");
        terrain = new List<BattleSpace>();
        units = new List<List<LoadedCharacter>>();
        unitExtraData = new Dictionary<int, ExtraUnitData>();
        lightData = new List<LightInfo>();
        clearTiles();
        for (int i = unitObjects.Count - 1; i >= 0; i--) {
            Destroy(unitObjects[i]);
        }
        for (int i = lights.Count - 1; i >= 0; i--) {
            Destroy(lights[i]);
        }
        unitObjects = new List<GameObject>();
        lights = new List<GameObject>();
        // apply default lighting if there's any lingering weirdness
        adjustGlobalLighting(Util.convertStringToCondition("Global Lighting,Daylight").floatData);
        weatherScript.stopSystem("precipitation");
    }

    /// <summary>
    /// Destroys the tile holders and the cliff-fill objects, then replaces both lists with new
    /// empty ones, so later placement starts appending from slot 0.
    /// </summary>
    private void clearTiles() {
        for (int i = tileObjects.Count - 1; i >= 0; i--) {
            Destroy(tileObjects[i]);
        }
        tileObjects = new List<GameObject>();
        for (int i = cliffFillObjects.Count - 1; i >= 0; i--) {
            Destroy(cliffFillObjects[i].cliffFillObj);
        }
        cliffFillObjects = new List<CliffFill>();
    }

    private void placeTiles() { // "Tiles/" + terrain[(i* width) + j].tileset + "/" + terrain[(i * width) + j].tileID
        for (int i = 0; i < mapHeight; i++) {
            for (int j = 0; j < mapWidth; j++) {
                placeTileAt(i, j);
            }
        }
    }

    /// <summary>
    /// a is the row and b is the column. If no prefab exists for the tile's tileID, the tileID in
    /// terrain is rewritten to the tileset name in lower-case form, and the load is tried once
    /// more. That change stays in terrain afterwards. The holder is created and linked to its space
    /// before the prefab is looked up.
    /// </summary>
    private void placeTileAt(int a, int b) {
        int spacePos = getVectorPosFromCoords(a, b);
        if (spacePos < terrain.Count) {
            GameObject newTileHolder = GameObject.Instantiate(Resources.Load("TileHolderMapEditor"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
            newTileHolder.transform.SetParent(this.transform);
            TerrainTileMapEditorScript terrainScript = newTileHolder.GetComponent<TerrainTileMapEditorScript>();
            terrainScript.passData(thisScript, spacePos);
            GameObject newTileObj = Resources.Load("Tiles/" + terrain[spacePos].tileset + "/" + terrain[spacePos].tileID) as GameObject;
            if (newTileObj == null) {
                terrain[spacePos].tileID = Util.decapitalizeString(terrain[spacePos].tileset);
                newTileObj = Resources.Load("Tiles/" + terrain[spacePos].tileset + "/" + terrain[spacePos].tileID) as GameObject;
            }
            if (newTileObj != null) {
                newTileObj = Instantiate(newTileObj, new Vector3(0, 0, 0), newTileObj.transform.rotation);
                newTileObj.transform.SetParent(newTileHolder.transform);
                // Worked example: with spaceSize 1, spaceOffset 0.5 and elevHeightUnit 0.5, the
                // tile at row 2, column 3 with elevation 1 moves 3.5 right, 2.5 back and 0.5 up.
                // Columns run along x, and rows run toward negative z.
                float newX = b * spaceSize + spaceOffset;
                float newY = a * spaceSize + spaceOffset;
                float newZ = terrain[spacePos].elevation * elevHeightUnit;
                newTileHolder.transform.Translate(Vector3.right * newX);
                newTileHolder.transform.Translate(Vector3.back * newY);
                newTileHolder.transform.Translate(Vector3.up * newZ);
                // An existing slot is overwritten when a single tile is placed again. Otherwise
                // the holder is appended, which only lines up with spacePos when tiles are added
                // in order from 0, as placeTiles does.
                if (tileObjects.Count > spacePos) {
                    tileObjects[spacePos] = newTileHolder;
                }
                else {
                    tileObjects.Add(newTileHolder);
                }
            }
            else {
                Logger.Log("Error: could not find tile at " + a.ToString() + " , " + b.ToString() + ", Tiles/" + terrain[spacePos].tileset + "/" + terrain[spacePos].tileID + "!");
            }
        }
        else {
            Logger.Log("Error: tile at " + a.ToString() + " , " + b.ToString() + " exceeds the length of terrain, " + terrain.Count.ToString() + "!");
        }
    }

    /// <summary>
    /// Destroys the tile object at one vector position but keeps its slot filled with an empty
    /// GameObject. The list length therefore stays the same, later indexes still match vector
    /// positions, and placeTileAt can overwrite that slot.
    /// </summary>
    private void destroyTile(int spacePos) {
        if (spacePos < terrain.Count) {
            if (spacePos < tileObjects.Count) {
                Destroy(tileObjects[spacePos]);
                tileObjects[spacePos] = new GameObject();
            }
            else {
                Logger.Log("Error: tile at spacePos " + spacePos.ToString() + " exceeds the total number of tile objects, " + tileObjects.Count.ToString() + "!");
            }
        }
        else {
            Logger.Log("Error: tile at spacePos " + spacePos.ToString() + " exceeds the length of terrain, " + terrain.Count.ToString() + "!");
        }
    }
}
