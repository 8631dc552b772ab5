using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// used in map editor mode to call for "undo" changes back to previous states.
/// </summary>
public class MapEditorUndoInfo
{
    /// <summary>
    /// Empty until set; the type decides which of the data fields below hold the state to restore.
    /// </summary>
    public string undoType = ""; //can be change terrain, rotate terrain, assign unit, create light
    public int tileNum = -1;
    public List<BattleSpace> tileData = new List<BattleSpace>();
    public LoadedCharacter unitData;
    public ExtraUnitData unitExtraData;
    public LightInfo lightData;
}
