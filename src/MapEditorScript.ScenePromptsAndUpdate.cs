/*
 * Handles light placement, conversion between grid coordinates and flat space indexes, elevation
 * lookup, the prompt windows shown before leaving or testing, camera panning and zoom, per-frame
 * input, and filling in a procedurally generated map. A space is addressed either as (row, column)
 * or as the row-major index row*mapWidth+column, and lightData, units and terrain are all indexed
 * by that flat index. Each prompt window is a CanvasGroup whose alpha, interactable and
 * blocksRaycasts flags are switched together. Update turns key presses into flags and runs actions
 * on release, decays camera input, and animates pans and zooms toward targets set by panCamTo and
 * setCameraZoom. updateMapEditorProcGen copies generator settings and then calls setPGPMapData,
 * which sizes the per-space lists, builds terrain and deploys characters.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System;
using TMPro;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using PGP;
using UnityEngine.Rendering.Universal;

public partial class MapEditorScript: MonoBehaviour {
    /// <summary>
    /// A null argument falls back to paintLightInfo. A light is placed only when its space's
    /// lightData slot is empty and the light properties window is not interactable. The slot is
    /// filled first, and the prefab is then loaded from Resources using lightInfo.type as the path.
    /// If the slot is already taken and the mode is "New Light", the properties window for that
    /// space opens instead of adding a second light.
    /// </summary>
    private void addLight(LightInfo lightInfo) {
        if (lightInfo == null) {
            lightInfo = paintLightInfo;
        }
        // coords[0] is the row and coords[1] is the column, matching the argument order of
        // getVectorPosFromCoords.
        int spacePos = getVectorPosFromCoords(lightInfo.coords[0], lightInfo.coords[1]);
        Logger.Log("running addLight() in MapEditorScript; lightInfo.type = " + lightInfo.type + " ; spacePos = " + spacePos);
        if (lightData[spacePos] == null) {
            if (!lightPropertiesWindowCG.interactable) {
                lightData[spacePos] = lightInfo;
                GameObject lightObject = Resources.Load(lightInfo.type) as GameObject;
                if (lightObject != null) {
                    lightObject = Instantiate(lightObject, new Vector3(0,0,0), Quaternion.identity);
                    lightObject.GetComponent<PointLightScript>().passData(lightInfo,true);
                    // The column maps to world X and the row to world Z, and both are centred half
                    // a space into the cell. For example, coords [2,3] with spaceSize 1 give X 3.5
                    // and Z 2.5. Height is the space's elevation, or its bridge elevation, times
                    // elevHeightUnit plus 0.4.
                    float placeAtX = lightInfo.coords[1] * spaceSize + 0.5f * spaceSize;
                    float placeAtZ = lightInfo.coords[0] * spaceSize + 0.5f * spaceSize;
                    float placeAtY = getElevAtCoords(lightInfo.coords[0], lightInfo.coords[1]) * elevHeightUnit + 0.4f;
                    Logger.Log("   placeAtX = " + placeAtX + " , placeAtZ = " + placeAtZ + " , placeAtY = " + placeAtY);
                    // The object starts at the origin with identity rotation, so these three local
                    // translations set its position directly. Translating "back" by placeAtZ
                    // places rows along negative Z.
                    lightObject.transform.Translate(Vector3.right * placeAtX);
                    lightObject.transform.Translate(Vector3.back * placeAtZ);
                    lightObject.transform.Translate(Vector3.up * placeAtY);
                    lights.Add(lightObject);
                }
            }
        } else {
            if (mode == "New Light") {
                showLightPropertiesWindow(spacePos);
            }

        }
    }

    /// <summary>
    /// Scans the lights list in order and returns the first light whose PointLightScript coords
    /// equal (atY, atX). Returns null if no light matches.
    /// </summary>
    private GameObject getLightByCoords(int atY, int atX) {
        GameObject returnLight = null;
        for (int i = 0; i < lights.Count; i++) {
            List<int> coords = lights[i].GetComponent<PointLightScript>().info.coords;
            if (coords[0] == atY && coords[1] == atX) {
                returnLight = lights[i];
                break;
            }
        }
        return returnLight;
    }

    /// <summary>
    /// Removes the spawned light whose coords match the space, then clears the lightData slot. The
    /// slot is cleared even when no matching object is found in lights.
    /// </summary>
    private void deleteLight(int spacePos) {
        Logger.Log("running deleteLight() in MapEditorScript; spacePos = " + spacePos);
        if (lightData[spacePos] != null) {
            Logger.Log("   found an existing light! deleting...");
            List<int> coords = getCoordsFromVectorPos(spacePos);
            // The loop runs backwards so that RemoveAt cannot shift entries not yet visited. The
            // break means at most one object is removed.
            for (int i = lights.Count - 1; i >= 0; i--) {
                List<int> lightCoords = lights[i].GetComponent<PointLightScript>().info.coords;
                if (lightCoords[0] == coords[0] && lightCoords[1] == coords[1]) {
                    Destroy(lights[i]);
                    lights.RemoveAt(i);
                    break;
                }
            }
            lightData[spacePos] = null;
        }
    }

    /// <summary>
    /// Does nothing when SoundManager.player is null, so the editor still runs without a sound
    /// player.
    /// </summary>
    public void playSound(string soundName) {
        if (SoundManager.player != null) {
            SoundManager.player.playSound(soundName);
        }
    }

    /// <summary>
    /// trackName is passed on unchanged. updateMapEditorProcGen calls this once with null and once
    /// with the map's music.
    /// </summary>
    public void playMusic(string trackName = null) {
        if (SoundManager.player != null) {
            SoundManager.player.playMusic(trackName);
        }
    }

    /// <summary>
    /// Uses row-major order. With mapWidth 10, (2,3) becomes 2*10+3 = 23. Coordinates outside the
    /// map return -1, and getElevOnSpace treats that as off the map.
    /// </summary>
    private int getVectorPosFromCoords(int yCoord, int xCoord) {
        int pos = -1;
        if (yCoord > -1 && yCoord < mapHeight && xCoord > -1 && xCoord < mapWidth) {
            pos = (yCoord * mapWidth) + xCoord;
        }
        return pos;
    }

    /// <summary>
    /// Reverses getVectorPosFromCoords. For pos 23 and mapWidth 10, integer division gives row 2
    /// and the remainder gives column 3. Because pos / mapWidth is already integer division, Floor
    /// does not change it for non-negative pos. The result is [row, column], the same layout as
    /// LightInfo.coords.
    /// </summary>
    private List<int> getCoordsFromVectorPos(int pos) {
        int yCoord = (int)Mathf.Floor(pos / mapWidth);
        int xCoord = pos % mapWidth;
        List<int> coords = new List<int>();
        coords.Add(yCoord);
        coords.Add(xCoord);
        return coords;
    }

    /// <summary>
    /// Returns -1 when the coordinates are off the map.
    /// </summary>
    public int getElevAtCoords(int yCoord, int xCoord) {
        return getElevOnSpace(getVectorPosFromCoords(yCoord, xCoord));
    }

    /// <summary>
    /// A bridge on the space takes priority over the terrain's own elevation. Indexes outside
    /// terrain return -1.
    /// </summary>
    private int getElevOnSpace(int spacePos) {
        int elev = -1;
        if (spacePos > -1 && spacePos < terrain.Count) {
            int bridgeElev = getBridgeElevOnSpace(spacePos);
            if (bridgeElev == -1) {
                elev = terrain[spacePos].elevation;
            } else {
                elev = bridgeElev;
            }
        }
        return elev;
    }

    /// <summary>
    /// Returns coords[2] of the first unit with category "bridge" on the space. Returns -1 when
    /// there is no bridge or when units has no entry for spacePos.
    /// </summary>
    public int getBridgeElevOnSpace(int spacePos) {
        int elev = -1;
        if (units != null && units.Count > spacePos) {
            for (int i = 0; i < units[spacePos].Count; i++) {
                if (units[spacePos][i].category == "bridge") {
                    elev = units[spacePos][i].coords[2];
                    break;
                }
            }
        }
        return elev;
    }

    /// <summary>
    /// Without a loaded map, only an error sound and message appear. Opening the editor passes it
    /// the current map name, dialogue and scripts, and sets unsavedChanges as soon as the editor
    /// opens, even before any edit.
    /// </summary>
    public void showDialogueEditor() {
        if (!mapIsLoaded) {
            playSound("menuError");
            mainText.text = "No map open! Click New Map or Load Map.";
        } else {
            dialogueEditorCG.alpha = 1f;
            dialogueEditorCG.interactable = true;
            dialogueEditorCG.blocksRaycasts = true;
            dialogueEditorScript.passData(mapName, loadedDialogue, loadedScripts);
            dialogueEditorScript.isActive = true;
            inDialogueEditor = true;
            unsavedChanges = true;
        }
    }

    /// <summary>
    /// Closes only when checkForErrorBeforeExiting returns false. A true result leaves the dialogue
    /// editor open.
    /// </summary>
    public void hideDialogueEditor() {
        Logger.Log("running hideDialogueEditor() in MapEditorScript!");
        if (!dialogueEditorScript.checkForErrorBeforeExiting()) {
            forceExitDialogueEditor();
        }
    }

    /// <summary>
    /// Hides the editor without the error check. Dialogue and scripts are copied back only when the
    /// editor reports it has transferred them, and getScriptNames runs after loadedScripts is
    /// replaced. unsavedChanges can only be raised here, never cleared, so an earlier true value is
    /// kept.
    /// </summary>
    public void forceExitDialogueEditor() {
        dialogueEditorCG.alpha = 0f;
        dialogueEditorCG.interactable = false;
        dialogueEditorCG.blocksRaycasts = false;
        dialogueEditorScript.isActive = false;
        inDialogueEditor = false;
        if (dialogueEditorScript.hasTransferredDialogueAndScripts) {
            loadedDialogue = dialogueEditorScript.getDialogue();
            loadedScripts = dialogueEditorScript.getScripts();
            getScriptNames();
            if (!unsavedChanges) {
                unsavedChanges = dialogueEditorScript.unsavedChanges;
            }
        }
    }

    /// <summary>
    /// This and the other show/hide helpers switch alpha, interactable and blocksRaycasts together,
    /// so a hidden window is invisible and also lets clicks pass through it.
    /// </summary>
    private void showPlaceCharactersPrompt() {
        placeCharsPromptWindowCG.alpha = 1f;
        placeCharsPromptWindowCG.interactable = true;
        placeCharsPromptWindowCG.blocksRaycasts = true;
    }

    private void hidePlaceCharactersPrompt() {
        placeCharsPromptWindowCG.alpha = 0f;
        placeCharsPromptWindowCG.interactable = false;
        placeCharsPromptWindowCG.blocksRaycasts = false;
    }

    private void showNextScenePrompt() {
        nextScenePromptWindowCG.alpha = 1f;
        nextScenePromptWindowCG.interactable = true;
        nextScenePromptWindowCG.blocksRaycasts = true;
    }

    private void hideNextScenePrompt() {
        nextScenePromptWindowCG.alpha = 0f;
        nextScenePromptWindowCG.interactable = false;
        nextScenePromptWindowCG.blocksRaycasts = false;
    }

    /// <summary>
    /// doingWhat is stored for proceed and also inserted into the question. For example, "creating"
    /// produces "Save before creating a new map?".
    /// </summary>
    private void showSaveAndNewSceneWindow(string doingWhat) {
        saveAndNewSceneMode = doingWhat;
        saveAndNewSceneWindowText.text = "Save before " + doingWhat + " a new map?";
        saveAndNewSceneWindowCG.alpha = 1f;
        saveAndNewSceneWindowCG.interactable = true;
        saveAndNewSceneWindowCG.blocksRaycasts = true;
    }

    /// <summary>
    /// Public so a window button can close the prompt without saving or proceeding.
    /// </summary>
    public void hideSaveAndNewSceneWindow() {
        saveAndNewSceneWindowCG.alpha = 0f;
        saveAndNewSceneWindowCG.interactable = false;
        saveAndNewSceneWindowCG.blocksRaycasts = false;
    }

    /// <summary>
    /// Saves first, then continues to the window chosen in showSaveAndNewSceneWindow.
    /// cancelSaveAndBtn continues without saving.
    /// </summary>
    public void saveAndProceed() {
        saveMap();
        proceed();
    }

    public void cancelSaveAndBtn() {
        proceed();
    }

    /// <summary>
    /// Sets ignoreUnsavedChanges before opening the next window. Only the modes "creating" and
    /// "loading" open anything; any other value just hides the prompt.
    /// </summary>
    public void proceed() {
        hideSaveAndNewSceneWindow();
        ignoreUnsavedChanges = true;
        if (saveAndNewSceneMode == "creating") {
            showNewMapWindow();
        } else if (saveAndNewSceneMode == "loading") {
            showLoadMapWindow();
        }
    }

    private void showSaveAndExitWindow() {
        saveAndExitWindowCG.alpha = 1f;
        saveAndExitWindowCG.interactable = true;
        saveAndExitWindowCG.blocksRaycasts = true;
    }

    private void hideSaveAndExitWindow() {
        saveAndExitWindowCG.alpha = 0f;
        saveAndExitWindowCG.interactable = false;
        saveAndExitWindowCG.blocksRaycasts = false;
    }

    /// <summary>
    /// The exit checks run in a fixed order: a missing next scene, then zero characters, then
    /// unsaved changes. Each check shows its own prompt and stops there, and the skip buttons on
    /// those prompts resume the chain from the following check. The scene changes only when all
    /// checks pass.
    /// </summary>
    public void exitEditor() {
        // check if nextScene is set
        if (nextScene == "") {
            showNextScenePrompt();
        } else {
            // if appropriate, show characters prompt
            if (countCharacters() == 0) {
                showPlaceCharactersPrompt();
            } else {
                // if appropriate, show save and exit window
                if (unsavedChanges) {
                    showSaveAndExitWindow();
                } else {
                    // The hourglass cursor is set before the synchronous scene load, so it shows
                    // while the load blocks.
                    changeCursor("Hourglass");
                    goToCampaignEditor();
                }
            }
        }
    }

    // NEXT SCENE PROMPT
    public void skipNextScene() {
        // Skipping the next scene resumes the exit chain at the character check, matching the else
        // branch of exitEditor.
        hideNextScenePrompt();
        // if appropriate, show characters prompt
        if (countCharacters() == 0) {
            showPlaceCharactersPrompt();
        } else {
            // if appropriate, show save and exit window
            if (unsavedChanges) {
                showSaveAndExitWindow();
            } else {
                changeCursor("Hourglass");
                goToCampaignEditor();
            }
        }
    }

    /// <summary>
    /// Sends the user to the map settings window with the next-scene field focused. Nothing here
    /// resumes the exit chain, so exitEditor must be called again.
    /// </summary>
    public void setNextScene() {
        hideNextScenePrompt();
        showMapSettingsWindow();
        mapSettingsNextSceneField.ActivateInputField();
    }

    // PLACE CHARACTERS PROMPT
    public void skipPlacingCharacters() {
        // Resumes the exit chain at the unsaved-changes check.
        hidePlaceCharactersPrompt();
        // if appropriate, show save and exit window
        if (unsavedChanges) {
            showSaveAndExitWindow();
        } else {
            changeCursor("Hourglass");
            goToCampaignEditor();
        }
    }

    /// <summary>
    /// Opens the new-unit window instead of exiting. The exit chain is not resumed.
    /// </summary>
    public void placeCharacters() {
        hidePlaceCharactersPrompt();
        showNewUnitWindow();
    }

    // SAVE AND EXIT WINDOW
    public void saveAndGoToCampaignEditor() {
        // Saves unconditionally, then loads the campaign editor scene.
        changeCursor("Hourglass");
        saveMap();
        goToCampaignEditor();
    }

    public void skipSaving() {
        changeCursor("Hourglass");
        goToCampaignEditor();
    }

    /// <summary>
    /// Testing requires a current campaign. An empty Util.currCampaign only plays the error sound.
    /// </summary>
    public void testCampaign() {
        if (Util.currCampaign != "") {
            playSound("menuClick");
            showTestCampaignWindow();
        } else {
            playSound("menuError");
        }
    }

    // SAVE AND TEST CAMPAIGN WINDOW
    private void showSaveAndTestWindow() {
        saveAndTestWindowCG.alpha = 1f;
        saveAndTestWindowCG.interactable = true;
        saveAndTestWindowCG.blocksRaycasts = true;
    }

    private void hideSaveAndTestWindow() {
        saveAndTestWindowCG.alpha = 0f;
        saveAndTestWindowCG.interactable = false;
        saveAndTestWindowCG.blocksRaycasts = false;
    }

    // TEST CAMPAIGN WINDOW
    private void showTestCampaignWindow() {
        // With no unsaved changes, the testing window opens straight away. Otherwise the
        // save-and-test prompt appears, and saveAndTest or dontSaveAndTest open the window
        // afterwards. Every path that opens the window also sets Util.sceneSetting to the map
        // name.
        if (!unsavedChanges) {
            testCampaignScript.openTestingWindow("MapEditor", Util.currCampaign, characterLibrary, scriptNames, mapName);
            // set the sceneSetting
            Util.sceneSetting = mapName;
        } else {
            showSaveAndTestWindow();
        }
    }

    public void saveAndTest() {
        // Saves before hiding the prompt, so the test runs on the saved map.
        saveMap();
        hideSaveAndTestWindow();
        testCampaignScript.openTestingWindow("MapEditor", Util.currCampaign, characterLibrary, scriptNames, mapName);
        // set the sceneSetting
        Util.sceneSetting = mapName;
    }

    public void dontSaveAndTest() {
        hideSaveAndTestWindow();
        testCampaignScript.openTestingWindow("MapEditor", Util.currCampaign, characterLibrary, scriptNames, mapName);
        // set the sceneSetting
        Util.sceneSetting = mapName;
    }

    public void hideTestCampaignWindow() {
        // Closing the test window leaves Util.sceneSetting as it was set when the window opened.
        testCampaignScript.hide();
    }

    /// <summary>
    /// Loads the scene named "Campaign Editor" synchronously. Unity requires that scene to be in
    /// the build settings.
    /// </summary>
    public void goToCampaignEditor() {
        hideSaveAndExitWindow();
        SceneManager.LoadScene("Campaign Editor");
    }

    public void startDragPanning() {
        // Ignored while a typing window or the dialogue editor locks the camera. The recorded
        // mouse position is the reference point for the first dragPan call.
        if (!manualCameraLock()) {
            startPanPoint = new Vector2(Input.mousePosition.x,Input.mousePosition.y);
            dragPanning = true;
        }
    }

    /// <summary>
    /// Called every frame while drag panning. It measures mouse movement since the previous call,
    /// reverses it and scales it by 0.2. For example, moving the mouse 50 pixels right gives dx =
    /// 0.2*(-50) = -10. Because Update decays input before moving the camera, that value is applied
    /// on the next frame as -9.8. Deltas of 0.01 or less leave the previous input, which keeps
    /// decaying.
    /// </summary>
    private void dragPan() {
        Vector2 currPanPoint = new Vector2(Input.mousePosition.x,Input.mousePosition.y);
        float dx = 0.2f * (startPanPoint.x - currPanPoint.x);
        float dy = 0.2f * (startPanPoint.y - currPanPoint.y);
        if (Mathf.Abs(dx) > 0.01f) {
            horizCameraInput = dx;
        }
        if (Mathf.Abs(dy) > 0.01f) {
            vertCameraInput = dy;
        }
        // reset startPanPoint
        startPanPoint = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
    }

    /// <summary>
    /// Zeroing both inputs stops the camera at once instead of letting the drag input decay.
    /// </summary>
    public void stopDragPanning() {
        horizCameraInput = 0f;
        vertCameraInput = 0f;
        dragPanning = false;
    }

    /// <summary>
    /// The parameters are ordered x, z, y. The target height adds orthoYTarget to toY. Drag panning
    /// is stopped first because Update checks dragPanning before panningCam, and an active drag
    /// would keep the automatic pan from running.
    /// </summary>
    public void panCamTo(float toX, float toZ, float toY) {
        Logger.Log("running panCamTo() in MapEditorScript; panning to x " + toX + ", z " + toZ);
        stopDragPanning();
        panToX = toX;
        panToY = toY + orthoYTarget;
        panToZ = toZ;
        panningCam = true;
    }

    /// <summary>
    /// The selector is created only once, as a child of this object with its rotation plus 90
    /// degrees about X. Later calls just reactivate it.
    /// </summary>
    public void addSelector() {
        Logger.Log("running addSelector() in MapEditorScript");
        if (selector == null) {
            selector = Instantiate(Resources.Load("UI Objects/Space Selector"), new Vector3(0,0,0), Quaternion.identity) as GameObject;
            selector.transform.SetParent(transform);
            selector.transform.rotation = transform.rotation;
            selector.transform.Rotate(90f,0f,0f);
        } else {
            selector.SetActive(true);
        }
    }

    public void hideSelector() {
        if (selector != null) {
            selector.SetActive(false);
        }
    }

    /// <summary>
    /// Skips work when the space is the one last positioned or lies outside terrain. The selector
    /// must already exist, because it is used without a null check. For example, with mapWidth 10,
    /// spaceSize 1 and spaceOffset 0.5, space 23 is [2,3], which gives X 3.5 and Z -2.5. The 0.001
    /// lift keeps the selector just above the surface.
    /// </summary>
    public void positionSelector(int spacePos) {
        if (spacePos != lastSelectorPos && spacePos > -1 && spacePos < terrain.Count) {
            List<int> coords = getCoordsFromVectorPos(spacePos);
            float toX = (coords[1] * spaceSize) + spaceOffset;
            float toZ = -1f * ((coords[0] * spaceSize) + spaceOffset);
            float toY = (getElevOnSpace(spacePos) * elevHeightUnit) + 0.001f;

            // Liquid and void spaces without a bridge raise the selector by half an elevation
            // unit. A bridge already sets the height through getElevOnSpace.
            if (terrain[spacePos].phase == "liquid" || terrain[spacePos].phase == "void") {
                // check for bridges
                if (!isBridgeOnSpace(spacePos)) {
                    toY += (0.5f * elevHeightUnit);
                }
            }
            selector.transform.position = new Vector3(toX,toY,toZ);
            lastSelectorPos = spacePos;
        }
    }

    /// <summary>
    /// A positive scroll value zooms in by lowering zoomOutLevel toward 0, and a negative value
    /// zooms out up to maxZoomOut. Input is ignored while an automatic pan runs. A one-level change
    /// moves the FOV by zoomIncrement at 10*zoomIncrement per second, so it takes about 0.1
    /// seconds. Precipitation scale grows 0.4 per level; for example, level 3 gives 2.2.
    /// </summary>
    private void changeCameraZoom(float scrollWheelValue) {
        Logger.Log("running changeCameraZoom(); existing zoomOutLevel = " + zoomOutLevel + ", scrollWheelValue = " + scrollWheelValue);
        if (!panningCam) {
            if (scrollWheelValue > 0f) {
                if (zoomOutLevel > 0)  {
                    zoomOutLevel -= 1;
                    zoomingCam = true;
                }
            } else if (scrollWheelValue < 0f) {
                if (zoomOutLevel < maxZoomOut) {
                    zoomOutLevel += 1;
                    zoomingCam = true;
                }
            }
            targetFOV = defaultFOV + (zoomIncrement * zoomOutLevel);
            zoomSpeed = 10 * zoomIncrement;
            Logger.Log("   new zoomOutLevel = " + zoomOutLevel + "; new targetFOV = " + targetFOV);
            weatherScript.setScale("precipitation", 1f + (0.4f * zoomOutLevel));
        } else {
            Logger.Log("   can't adjust zoom now--camera is panning!");
        }
    }

    /// <summary>
    /// Jumps straight to the given level, with no check against maxZoomOut. zoomSpeed is 10 per
    /// level of difference, so the time taken is zoomIncrement/10 seconds however big the jump. For
    /// example, with zoomIncrement 5, a 3-level jump moves 15 degrees at 30 per second, which takes
    /// 0.5 seconds.
    /// </summary>
    public void setCameraZoom(int toZoomOutLevel) {
        Logger.Log("running setCameraZoom(); existing zoomOutLevel = " + zoomOutLevel + ", toZoomOutLevel = " + toZoomOutLevel);
        float prevZoomOutLevel = zoomOutLevel;
        if (zoomOutLevel < 0) {
            zoomOutLevel = 0;
        }
        zoomOutLevel = toZoomOutLevel;
        float zoomOutDifference = Mathf.Abs(prevZoomOutLevel - zoomOutLevel);
        targetFOV = defaultFOV + (zoomIncrement * zoomOutLevel);
        zoomSpeed = 10 * zoomOutDifference;
        Logger.Log("   new zoomOutLevel = " + zoomOutLevel + "; new targetFOV = " + targetFOV + "; zoomSpeed = " + zoomSpeed);
        weatherScript.setScale("precipitation", 1f + (0.4f * zoomOutLevel));
        zoomingCam = true;
    }

    /// <summary>
    /// Chooses the starting zoom and the zoom limit from the map's larger side, and uses the width
    /// when the sides are equal. For a 20-wide, 12-tall map, the level is ceil(20/3)+1 = 8 and
    /// maxZoomOut is ceil(12.5)+1 = 14.
    /// </summary>
    private void autoZoom() {
        int newZoomOutLvl = 0;
        if (mapHeight > mapWidth) {
            newZoomOutLvl = Mathf.CeilToInt(mapHeight/3f) + 1;
            maxZoomOut = Mathf.CeilToInt(mapHeight/1.6f) + 1;
        } else {
            newZoomOutLvl = Mathf.CeilToInt(mapWidth/3f) + 1;
            maxZoomOut = Mathf.CeilToInt(mapWidth/1.6f) + 1;
        }
        Logger.Log("running autoZoom() for NEW LEVEL! newZoomOutLvl = " + newZoomOutLvl + ", maxZoomOut = " + maxZoomOut);
        setCameraZoom(newZoomOutLvl);
    }

    /// <summary>
    /// Starts an animated zoom only when the camera FOV differs from the level's target. The
    /// zoomSpeed set by the last zoom call is reused.
    /// </summary>
    public void resetFOV() {
        targetFOV = defaultFOV + (zoomIncrement * zoomOutLevel);
        if (targetFOV != getCurrFOV()) {
            zoomingCam = true;
        }
    }

    public float getCurrFOV() {
        return mainCameraProperties.fieldOfView;
    }

    public void setCurrFOV(float toValue) {
        mainCameraProperties.fieldOfView = toValue;
    }

    /// <summary>
    /// The camera counts as locked while a typing window or the dialogue editor is open. Update and
    /// startDragPanning check this before handling camera input.
    /// </summary>
    private bool manualCameraLock() {
        bool lockCamera = false;
        if (typingWindowOpen || inDialogueEditor) {
            lockCamera = true;
        }
        return lockCamera;
    }

    /// <summary>
    /// Modifier keys set flags while they are held. Actions fire on release, and only after the
    /// matching press flag was set, so each press triggers one action. Releasing Alt always enters
    /// dropper mode, including right after an Alt plus +/- zoom.
    /// </summary>
    void Update() {
        if (Input.GetButton("Shift")) {
            if (!shiftPressed) {
                shiftPressed = true;
            }
        }
        if (Input.GetButtonUp("Shift")) {
            if (shiftPressed) {
                shiftPressed = false;
            }
        }

        if (Input.GetButton("Alt")) {
            if (!altPressed) {
                altPressed = true;
            }
        }
        if (Input.GetButtonUp("Alt")) {
            if (altPressed) {
                enterDropperMode();
                altPressed = false;
            }
        }

        // Focus moves to the next input field when Tab is released, not when it is pressed.
        if (Input.GetKeyDown(KeyCode.Tab)) {
            tabPressed = true;
        }
        if (Input.GetKeyUp(KeyCode.Tab)) {
            if (tabPressed) {
                focusOnNextInputField();
                tabPressed = false;
            }
        }

        // The log-saving key is ignored while an input field has focus, so typing that letter does
        // not save the log.
        if (!isAnInputFieldFocused()) {
            if (Input.GetButton("L")) {
                if (!lPressed) {
                    Logger.Log("   Log press detected!");
                    lPressed = true;
                }
            }
            if (Input.GetButtonUp("L")) {
                if (lPressed) {
                    Logger.Log("   Log release detected!");
                    lPressed = false;
                    Logger.saveLog();
                }
            }
        }

        // Shortcuts, mouse-release handling, scrolling and camera motion all need a loaded map.
        if (mapIsLoaded) {
            if (!inDialogueEditor && !manualCameraLock()) {
                // These shortcuts need Shift held when the key is pressed. The release is not
                // gated by Shift, so the action still fires if Shift is let go first. Undo, + and
                // - do not need Shift.
                if (Input.GetButton("New") && shiftPressed) {
                    if (!newMapPressed) {
                        Logger.Log("   New Map press detected!");
                        newMapPressed = true;
                    }
                }
                if (Input.GetButtonUp("New")) {
                    if (newMapPressed) {
                        Logger.Log("   New Map release detected!");
                        newMapPressed = false;
                        showNewMapWindow();
                    }
                }

                if (Input.GetButton("Save") && shiftPressed) {
                    if (!savePressed) {
                        Logger.Log("   Save press detected!");
                        savePressed = true;
                    }
                }
                if (Input.GetButtonUp("Save")) {
                    if (savePressed) {
                        Logger.Log("   Save release detected!");
                        savePressed = false;
                        saveMap();
                    }
                }

                if (Input.GetButton("Load") && shiftPressed) {
                    if (!loadPressed) {
                        Logger.Log("   Load press detected!");
                        loadPressed = true;
                    }
                }
                if (Input.GetButtonUp("Load")) {
                    if (loadPressed) {
                        Logger.Log("   Load release detected!");
                        loadPressed = false;
                        showLoadMapWindow();
                    }
                }

                if (Input.GetButton("G") && shiftPressed) {
                    if (!gButtonPressed) {
                        Logger.Log("   G press detected!");
                        gButtonPressed = true;
                    }
                }
                if (Input.GetButtonUp("G")) {
                    if (gButtonPressed) {
                        Logger.Log("   G release detected!");
                        gButtonPressed = false;
                        showGenMapWindow();
                    }
                }

                if (Input.GetButton("Undo")) {
                    if (!undoButtonPressed) {
                        Logger.Log("   Undo press detected!");
                        undoButtonPressed = true;
                    }
                }
                if (Input.GetButtonUp("Undo")) {
                    if (undoButtonPressed) {
                        Logger.Log("   Undo release detected!");
                        undoButtonPressed = false;
                        undo();
                    }
                }

                if (Input.GetButton("Paint") && shiftPressed) {
                    if (!paintPressed) {
                        Logger.Log("   Paint press detected!");
                        paintPressed = true;
                    }
                }
                if (Input.GetButtonUp("Paint")) {
                    if (paintPressed) {
                        Logger.Log("   Paint release detected!");
                        paintPressed = false;
                        showPaintPaletteWindow(true);
                    }
                }

                if (Input.GetButton("Fill") && shiftPressed) {
                    if (!fillPressed) {
                        Logger.Log("   Fill press detected!");
                        fillPressed = true;
                    }
                }
                if (Input.GetButtonUp("Fill")) {
                    if (fillPressed) {
                        Logger.Log("   Fill release detected!");
                        fillPressed = false;
                        enterFillMode();
                    }
                }

                if (Input.GetButton("+")) {
                    if (!plusButtonPressed) {
                        Logger.Log("   + press detected!");
                        plusButtonPressed = true;
                    }
                }
                if (Input.GetButtonUp("+")) {
                    if (plusButtonPressed) {
                        Logger.Log("   + release detected!");
                        plusButtonPressed = false;
                        // With Alt held, + zooms in and - zooms out. Without Alt, they switch to
                        // the elevation editing modes.
                        if (altPressed) {
                            changeCameraZoom(1f);
                        } else {
                            enterElevationUpMode();
                        }
                    }
                }
                if (Input.GetButton("-")) {
                    if (!minusButtonPressed) {
                        Logger.Log("   - press detected!");
                        minusButtonPressed = true;
                    }
                }
                if (Input.GetButtonUp("-")) {
                    if (minusButtonPressed) {
                        Logger.Log("   - release detected!");
                        minusButtonPressed = false;
                        if (altPressed) {
                            changeCameraZoom(-1f);
                        } else {
                            enterElevationDownMode();
                        }
                    }
                }
            }
            // DRAW OR ERASE DETECT
            if (Input.GetMouseButtonUp(0)) {
                if (draggingMouse) {
                    Logger.Log("   mouse release detected!");
                    draggingMouse = false;
                    lastDraggedOver = -1;
                    if (mode == "Paint") {
                        bakeTiles();
                    } else if (mode == "Elev+" || mode == "Elev-") {
                        // if terrain has been flagged during an elevation change, check whether to add cliffs to it
                        checkFlaggedForCliffs();
                    }
                }
            }

            // Scroll zoom is blocked only by the dialogue editor, not by an open typing window.
            if (!inDialogueEditor) {
                if (Input.GetAxis("Mouse ScrollWheel") > 0f || Input.GetAxis("Mouse ScrollWheel") < 0f) {
                    Logger.Log("   scrollWheel movement detected!");
                    changeCameraZoom(Input.GetAxis("Mouse ScrollWheel"));
                }
            }

            // DECELERATE CAMERA INPUT
            if (vertCameraInput > 0f) {
                vertCameraInput -= 0.2f;
                if (vertCameraInput < 0f) {
                    vertCameraInput = 0f;
                }
            } else if (vertCameraInput < 0f) {
                vertCameraInput += 0.2f;
                if (vertCameraInput > 0f) {
                    vertCameraInput = 0f;
                }
            }
            if (horizCameraInput > 0f) {
                horizCameraInput -= 0.2f;
                if (horizCameraInput < 0f) {
                    horizCameraInput = 0f;
                }
            } else if (horizCameraInput < 0f) {
                horizCameraInput += 0.2f;
                if (horizCameraInput > 0f) {
                    horizCameraInput = 0f;
                }
            }
            // The Horizontal and Vertical axes only fill an input that has decayed to zero, so
            // drag input takes priority. While Shift is held, the axes are not read at all.
            if (!manualCameraLock()) {
                // RECEIVE CAMERA INPUT
                if (!shiftPressed) {
                    // first give priority to the arrow inputs
                    if (horizCameraInput == 0f) {
                        horizCameraInput = Input.GetAxis("Horizontal");
                    }
                    if (vertCameraInput == 0f) {
                        vertCameraInput = Input.GetAxis("Vertical");
                    }
                }
                if (horizCameraInput != 0f || vertCameraInput != 0f) {
                    // Manual movement is skipped during an automatic pan. In the "topdown" view,
                    // vertical input moves along the camera's up vector; in other views it moves
                    // along camForwardPointer's forward vector.
                    if (!panningCam) {
                        mainCamera.transform.localPosition += horizCameraInput * mainCamera.transform.right * cameraPanSpeed;
                        if (cameraPos == "topdown") {
                            mainCamera.transform.localPosition += vertCameraInput * mainCamera.transform.up * cameraPanSpeed;
                        } else {
                            mainCamera.transform.localPosition += vertCameraInput * camForwardPointer.transform.forward * cameraPanSpeed;
                        }
                    }
                }
            }
            // either fast-pan (dragPanning) or slow-pan
            if (dragPanning) {
                // A right-mouse release is only detected here while a drag pan is active.
                dragPan();
                if (Input.GetMouseButtonUp(1)) {
                    stopDragPanning();
                }
            } else if (panningCam) {
                // Speed grows with distance, so long pans are fast and slow down near the target.
                // With cameraMoveSpeed 5 and a distance of 10, the speed is 35 units per second.
                // MoveTowards lands exactly on the target, so the equality test ends the pan.
                Vector3 targetPos = new Vector3(panToX,panToY,panToZ);
                float speed = cameraMoveSpeed + (3f * Vector3.Distance(mainCamera.transform.position,targetPos));
                mainCamera.transform.position = Vector3.MoveTowards(mainCamera.transform.position,targetPos,Time.deltaTime * speed);
                if (mainCamera.transform.position == targetPos) {
                    panningCam = false;
                }
            }
            if (zoomingCam) {
                // Within 0.05 of the target, the FOV snaps to the exact value and zooming stops.
                float nextFOV = Mathf.MoveTowards(getCurrFOV(), targetFOV, zoomSpeed * Time.deltaTime);
                setCurrFOV(nextFOV);
                if (Mathf.Abs(nextFOV - targetFOV) < 0.05f) {
                    setCurrFOV(targetFOV);
                    zoomingCam = false;
                }
            }
        }
    }

    /// <summary>
    /// Copies settings from the generator data; mapLength becomes mapHeight and saveable is stored
    /// as a string. It then resets the map, armies, music, objectives and windows before calling
    /// setPGPMapData. Several mainText and unsavedChanges assignments are overwritten later. The
    /// last unsavedChanges assignment here is the false one inside setPGPMapData, and the last
    /// message is the "New terrain generated!" text.
    /// </summary>
    public void updateMapEditorProcGen(PGP.ProcGenPlus.MapData mapData) { 
        Logger.Log("called updateMapEditorProcGen()!");
        // set the map data and pass it back to the MapEditor
        mapName = mapData.mapName;
        mapWidth = mapData.mapWidth;
        mapHeight = mapData.mapLength;
        music = mapData.music;
        nextScene = mapData.nextScene;
        winAura = mapData.victoryAura;
        saveable = mapData.saveable.ToString();
        hideNewMapWindow();
        clearMap();
        newMap();
        // Army info is rebuilt from the generator's army count rather than kept from the previous
        // map.
        armyInfo = Util.getDefaultArmyInfo(mapData.numArmies);
        playMusic(null);
        mode = "New Map";
        selectPalette("Dirt");
        mainText.text = "New map created! Now paint terrain and units.";
        campaignText.text = Util.currCampaign + ": " + mapName;
        playSound("menuSelect");
        unsavedChanges = true;
        playSound("menuSelect");
        playMusic(music);

        objectives = mapData.objectives;
        Logger.Log("validated " + objectives.Count + " map objectives!");

        hideMapSettingsWindow();

        unsavedChanges = true;
        mainText.text = "Map settings saved.";

        // The map is cleared a second time after newMap so that setPGPMapData starts from an empty
        // map.
        clearMap();
        setPGPMapData(mapData.terrainString, mapData.hazardsString, mapData.hazardFrequency, mapData.hazardArea, mapData.maxElevation, mapData.elevationSmoothing, mapData.numCharactersPlayerArmy, mapData.playerArmyID, mapData);
        mode = "Paint";
        // The first tileset name becomes the selected palette, so terrainString needs at least one
        // entry.
        selectPalette(mapData.terrainString[0]);
        mainText.text = "New terrain generated! Now edit terrain and place units.";
        playSound("menuSelect");
        
    }

    /// <summary>
    /// units and lightData are only extended to mapHeight*mapWidth entries, never shortened; for
    /// example, going from 100 entries to a 12 by 10 map appends 20. Terrain is generated from the
    /// given seed, and tiles are placed before tilesets are counted and cliffs filled. The undo
    /// stack is replaced at the end, so generation cannot be undone.
    /// </summary>
    private void setPGPMapData(List<string> tilesets, List<string> hazardSets, int hazardFreq, int hazardArea, int maxElev, int elevSmoothing, int deploymentSpawns, int deploymentArmy, PGP.ProcGenPlus.MapData mapData) {
        Logger.Log("running randomizeMap() in MapEditorScript");
        Logger.Log("   new mapWidth = " + mapWidth);
        Logger.Log("   new mapHeight = " + mapHeight);
        for (int i = 0; i < (mapHeight * mapWidth); i++) {
            if (units.Count <= i) {
                units.Add(new List<LoadedCharacter>());
            }
            if (lightData.Count <= i) {
                lightData.Add(null);
            }
        }
        terrain = battleGenerator.procgenMap(mapWidth, mapHeight, tilesets, hazardSets, hazardFreq, hazardArea, maxElev, elevSmoothing, mapData.seed);
        placeTiles();
        countTilesets();
        fillCliffs();

        // add the selector
        addSelector();

        // deploy players?
        if (deploymentSpawns > 0) {
            // Each deployed character faces the map centre. For example, a 9 by 9 map uses target
            // (4,4). paintID is set to "FromPlayerRoster" for each unit and keeps that value after
            // the loop.
            List<int> deploymentPositions = battleGenerator.generateDeploymentSpaces(deploymentSpawns, deploymentArmy);
            // get the target coords to face toward
            int targetCoordY = Mathf.FloorToInt(mapHeight * 0.5f);
            int targetCoordX = Mathf.FloorToInt(mapWidth * 0.5f);
            for (int i = 0; i < deploymentPositions.Count; i++) {
                LoadedCharacter generatedCharacter = pullUnitFromLibrary("FromPlayerRoster", true);
                List<int> deploymentCoords = getCoordsFromVectorPos(deploymentPositions[i]);
                string facingDirection = Util.getFacingDirectionFromCoords(deploymentCoords[0], deploymentCoords[1], targetCoordY, targetCoordX, false);
                Logger.Log("   final deploymentPosition " + i + ": " + deploymentCoords[0] + "," + deploymentCoords[1]);
                paintID = "FromPlayerRoster";
                createUnit(deploymentPositions[i],deploymentArmy,getArmyInfo(deploymentArmy).colorName,facingDirection,"","",generatedCharacter,"");
            }
        }

        // clear the undo stack out
        undoStack = new List<MapEditorUndoInfo>();

        mainText.text = "Map generated! Click the Paint button to start painting new terrain.";
        mapIsLoaded = true;
        unsavedChanges = false; 
    }

    /// <summary>
    /// A null button value keeps the previous paintID, army and facing. A new character is placed
    /// only when paintID is non-empty and getUnitOfCategoryOnSpace reports category "Not Found" for
    /// "character" on the space. The undo entry is recorded before the unit is created.
    /// </summary>
    public void TryCreateUnit(string unitFromBtn, int tileNum) {
        switch(unitFromBtn) {
            case null:
                break;
            default:
                paintID = unitFromBtn;
                paintArmy = getNewUnitArmy();
                paintFacing = getNewUnitFacing();
                Logger.Log("   paintID: " + paintID + "; paintArmy: " + paintArmy + "; paintFacing: " + paintFacing);
                break;
        }
        if (paintID != "") {
            if (getUnitOfCategoryOnSpace(tileNum, "character", -1).category == "Not Found") {
                // grab the LoadedCharacter info from the paint button
                LoadedCharacter paintedCharacter = pullUnitFromLibrary(paintID, true);
                addUndoInfo("New Unit",tileNum,null,paintedCharacter,null,null); 
                createUnit(tileNum,paintArmy,getArmyInfo(paintArmy).colorName,paintFacing,null,null,paintedCharacter,null);
                List<int> coords = getCoordsFromVectorPos(tileNum);
                createParticleFountain(coords[0],coords[1],"Landing Smoke");
                unsavedChanges = true;
            }
        }
    }

    /// <summary>
    /// The button counts only if its index on the current page is inside objectLibrary. For
    /// example, page 2 with 8 per page and button 3 needs a count above 19. Otherwise the previous
    /// paintID is reused. Placement is blocked only by an existing unit of the same category, so
    /// objects of different categories can share a space.
    /// </summary>
    public void TryCreateObject(int fromBtn, int tileNum) {
        if ((newObjPage * newObjsPerPage) + fromBtn < objectLibrary.Count) {
            string unitFromBtn = objButtons[fromBtn].getBtnText();
            switch(unitFromBtn) {
                case null:
                    break;
                default:
                    paintID = unitFromBtn;
                    paintArmy = getNewObjArmy();
                    paintFacing = "None";
                    Logger.Log("   paintID: " + paintID + "; paintArmy: " + paintArmy);
                    break;
            }
        }
        if (paintID != "") {
            LoadedCharacter paintedCharacter = pullUnitFromLibrary(paintID, false);
            if (getUnitOfCategoryOnSpace(tileNum, paintedCharacter.category, -1).category == "Not Found") {
                // grab the LoadedCharacter info from the paint button
                addUndoInfo("New Obj",tileNum,null,paintedCharacter,null,null); 
                createUnit(tileNum,paintArmy,getArmyInfo(paintArmy).colorName,paintFacing,null,null,paintedCharacter,null);
                List<int> coords = getCoordsFromVectorPos(tileNum);
                createParticleFountain(coords[0],coords[1],"Landing Smoke");
                unsavedChanges = true;
            }
        }
    }

    /// <summary>
    /// Returns the list itself, not a copy, so changes made by callers affect the editor's tiles.
    /// </summary>
    public List<GameObject> GetTileObjects() {
        return tileObjects;
    }

    /// <summary>
    /// ID is a position in tileObjects. GetComponent returns null if that tile has no
    /// TerrainTileMapEditorScript.
    /// </summary>
    public TerrainTileMapEditorScript GetTileScript(int ID) {
        return tileObjects[ID].GetComponent<TerrainTileMapEditorScript>();
    }


}
