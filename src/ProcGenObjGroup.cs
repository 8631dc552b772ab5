using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Set of parameters for generation of obstacles on the map.
/// </summary>
public class ProcGenObjGroup
{
    public intRng numberOfObjs = new intRng(0, 0);
    public List<string> permittedTypes = new List<string>(); //obstacle (obs) or loot (loot) 
    public int itemChance = 0;
    public intRng itemCommonalityRange = new intRng(0, 0);

    /// <summary>
    /// All values arrive as strings from the map properties.
    /// </summary>
    public ProcGenObjGroup(string numStr, string typesStr, string chanceStr, string commonalityStr)
    {
        numberOfObjs.Parse(numStr);
        permittedTypes = Util.splitString(typesStr, '/');
        // A non-numeric chance gives 0, since TryParse writes 0 on failure.
        int.TryParse(chanceStr, out itemChance);
        itemCommonalityRange.Parse(commonalityStr);
    }
}
