using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Set of parameters which may differ from one army to another. 
/// procgen map properties may have up to 2 groups per army, specifying 1-5 units, levels 1-10, 10-20, etc., and any classes. 
/// Added in the defined order for the respective team.
/// </summary>
public class ProcGenArmyGroup
{
    public int armyNum = -1;
    /// <summary>
    /// Not set by the constructor, so it stays 0 unless assigned afterwards.
    /// </summary>
    public int groupNum = 0; //for when multiple groups for an army, 0 for group a, 1 for group b, etc.
    public intRng numberOfUnits = new intRng(0, 0);
    public string forceName = ""; //use this name for each unit of this group.
    public string forceSpecies = ""; //use this for each unit of this group.
    public bool uniqueCharacters = false; //use characters instead of random units ideal for human forces.
    public List<string> permittedClasses = new List<string>(); //classes in the pool for units
    public intRng levelRange = new intRng(0, 0);
    public int itemChance = 0;
    public intRng itemCommonalityRange = new intRng(0, 0);

    /// <summary>
    /// Strings are parsed here, so bad input leaves defaults rather than throwing, as far as the
    /// shown calls go.
    /// </summary>
    public ProcGenArmyGroup(int army, string numStr, string lvlRng, string classesStr, string unitsName, string unitsSpecies, 
        bool areUnique, string chanceStr, string commonalityStr)
    {
        armyNum = army;
        numberOfUnits.Parse(numStr);
        levelRange.Parse(lvlRng);
        // Classes come as one slash-separated string, e.g. "a/b" gives two permitted classes.
        permittedClasses = Util.splitString(classesStr, '/');
        forceName = unitsName;
        forceSpecies = unitsSpecies;
        uniqueCharacters = areUnique;
        // A non-numeric chance leaves itemChance at 0 because TryParse writes 0 on failure.
        int.TryParse(chanceStr, out itemChance);
        itemCommonalityRange.Parse(commonalityStr);
    }
}
