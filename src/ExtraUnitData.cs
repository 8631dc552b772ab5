using UnityEngine;

/// <summary>
/// object holding information about a unit that's not held in the LoadedCharacter object.
/// Can be generated or loaded.
/// </summary>
public class ExtraUnitData
{
    public string loadID = "";
    /// <summary>
    /// The three bonus fields hold serialized text, empty when the unit has none.
    /// </summary>
    public string bonusTags = ""; //serialized
    public string bonusInv = ""; //serialized
    public string bonusTriggers = ""; //serialized
    public int spawnTurn = 0;
}
