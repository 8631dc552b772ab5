/*
 * Describes a passive ability: the distance bands and sides it applies to, the type and name it
 * affects, and the cost, range, power, sound and stat changes it carries. hasRequiredStats checks
 * a unit against requiredStats, where each entry lists a stat name, a comparison and a value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Passive
{
    public string name = "";
    public string category = "";
    public string image = "";
    public string description = "";
    public intRng withinRange = new intRng(0, 0);
    public bool targetsAllies = true;
    public intRng requiredDistance = new intRng(0, 0);
    public bool fromAllies = true;
    public List<List<string>> requiredStats = new List<List<string>>();
    public string affectsType = "";
    public string affectsName = "";
    public string costMod = "";
    public string rangeMod = "";
    public string powerMod = "";
    public List<string> addSFX;
    public Dictionary<string, string> statModifiers = new Dictionary<string, string>();

    /// <summary>
    /// Requirements are checked in order, and the first failure returns false. An empty list
    /// passes, and so do entries with fewer than three pieces and stats the unit lacks. For Health
    /// or Energy, a float-form value is a fraction of the unit's stats entry, rounded and compared
    /// with the current value: with a Health stat of 40 and "0.5", getHealth() is compared against
    /// 20. Any other value must be an integer string and is compared directly with the stat.
    /// </summary>
    private bool hasRequiredStats(LoadedCharacter unitData)
    {
        bool hasRequiredStats = true;
        for (int i = 0; i < requiredStats.Count; i++)
        {
            if (requiredStats[i].Count > 2)
            {
                if (unitData.stats.ContainsKey(requiredStats[i][0]))
                {
                    string requiredStat = requiredStats[i][0];
                    string requiredComparison = requiredStats[i][1];
                    if (requiredStat == "Health" && Util.isStringAFloatNotAnInt(requiredStats[i][2]))
                    {
                        float requiredMultiplier = float.Parse(requiredStats[i][2]);
                        float requiredValueF = (unitData.stats["Health"] * requiredMultiplier);
                        int requiredValueI = Mathf.RoundToInt(requiredValueF);
                        if (!Util.compareValues(unitData.getHealth(), requiredComparison, requiredValueI))
                        {
                            hasRequiredStats = false;
                            break;
                        }
                    }
                    else if (requiredStat == "Energy" && Util.isStringAFloatNotAnInt(requiredStats[i][2]))
                    {
                        float requiredMultiplier = float.Parse(requiredStats[i][2]);
                        float requiredValueF = (unitData.stats["Energy"] * requiredMultiplier);
                        int requiredValueI = Mathf.RoundToInt(requiredValueF);
                        if (!Util.compareValues(unitData.getEnergy(), requiredComparison, requiredValueI))
                        {
                            hasRequiredStats = false;
                            break;
                        }
                    }
                    else if (!Util.compareValues(unitData.stats[requiredStat], requiredComparison, int.Parse(requiredStats[i][2])))
                    {
                        hasRequiredStats = false;
                        break;
                    }
                }
            }
        }
        return hasRequiredStats;
    }
}
