/*
 * Holds player preferences as a serializable plain class whose field initializers supply the
 * defaults: audio volumes, unit and dialogue speeds, display and camera toggles, the last used
 * save slot and controller profile, and a list of unlocked entries.
 */
using System;


using System.Collections.Generic;

using UnityEngine;

using UnityEngine.SceneManagement;

[Serializable]
public class GameSettings {

    public float musicVolume = 0.5f;
    public float soundVolume = 1f;
    public float dialogueVolume = 0.9f;
    public int unitMoveSpeed = 1;
    public int dialogueSpeed = 1;
    /// <summary>
    /// Starts at -1, which sits below every slot number the save menu can select.
    /// </summary>
    public int lastUsedSaveSlot = -1;

    public string lastUsedControllerProfile = "Mouse and Keyboard";
    /// <summary>
    /// Stored as display text in "width x height" form rather than as two numbers.
    /// </summary>
    public string lastDisplayResolution = "1920 x 1080";

    public string visualQuality = "High";
    public bool fullscreenOn = true;
    public bool vSyncOn = false;
    public bool postProcessingOn = true;
    public bool showGrid = false;
    public bool screenEdgePanning = false;
    public bool combatZoom = true;
    public bool combatZoomAttacksOnly = false;

    public List<string> unlocked = new List<string>();

    public GameSettings() {

    }
}
