/*
 * Holds the data records for character generation: CharName for one name entry, and CharClass for
 * a class built from a string-keyed dictionary. CharClass.Parse makes one pass over that
 * dictionary, stores each recognised key in its field and splits list values through Util on '/'
 * or ','. Unrecognised keys are ignored, and fields whose key is absent keep their defaults.
 * getSpriteSet then builds the sprite set name from spriteSet and a race/gender pair.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

public class CharName
{
    public string name;
    public string race;
    public string subCategory;
    public List<string> nicknames = new List<string>();
    public List<string> exclusions = new List<string>();
}

public class CharClass
{
    public string name; //Formatted Name
    public string desc;
    public string shortDesc;
    /// <summary>
    /// Starts as the range 0..0 and is filled in place by intRng.Parse when a reqLvl key is
    /// present.
    /// </summary>
    public intRng reqLvl = new intRng(0,0);
    /// <summary>
    /// reqSpecies, reqGrowths, reqGender, forceGrowthStats, growthModifiers, baseStatModifiers and
    /// promotionOptions have no initializer, so they stay null unless their key is parsed.
    /// </summary>
    public List<string> reqSpecies;
    public List<string> reqGrowths;
    public List<string> reqGender;
    public string spriteSet; // GENDER is replaced with the gender
    public string spriteRaceOverride;
    public string portraitBody;
    public string defaultSkillAnim;
    public int growthPoints = 2;
    public int startingSkillNum = 2;
    public List<string> forceGrowthStats;
    /// <summary>
    /// Each progression entry comes from splitting on ','. Parse then turns every ";;" inside an
    /// entry into ",", so one entry can carry commas.
    /// </summary>
    public List<string> skillProgressionInitial = new List<string>();
    public List<string> skillProgressionEarly = new List<string>();
    public List<string> skillProgressionLate = new List<string>();
    public List<string> skillProgressionAny = new List<string>();
    public List<string> skillProgressionSpecific = new List<string>();
    public List<string> generatedInventoryItems = new List<string>();
    /// <summary>
    /// Each inner list is a two-string pair, left and right, taken from one '/'-separated chunk by
    /// Util.splitStringInTwo.
    /// </summary>
    public List<List<string>> growthModifiers;
    public List<List<string>> baseStatModifiers;
    public int baseSalary = 100;
    /// <summary>
    /// Maps a stat name to a float. It is rebuilt from scratch whenever salaryStatValues is parsed.
    /// </summary>
    public Dictionary<string, float> salaryStatVals = new Dictionary<string, float>();
    public List<string> promotionOptions;
    public string baseClassName = "";

    /// <summary>
    /// Expects raceAndGender as [race, gender]. Every "GENDER" in spriteSet is replaced by the
    /// gender, so "knight_GENDER" with "F" gives "knight_F". When spriteRaceOverride is non-empty
    /// and equals the race, the override string itself is returned instead. The method throws if
    /// the list has fewer than two items or spriteSet is null.
    /// </summary>
    public string getSpriteSet(List<string> raceAndGender)
    {
        string output = spriteSet.Replace("GENDER", raceAndGender[1]);
        if (spriteRaceOverride != null && spriteRaceOverride.Length > 0 && spriteRaceOverride == raceAndGender[0]) {
            output = spriteRaceOverride;
        }
        return output;
    }

    //Parses the Dictionary into the data
    public void Parse(Dictionary<string, string> dictionaryToConvert)
    {
        // A null dictionary leaves every field untouched. Key matching is exact and
        // case-sensitive, and a repeat Parse overwrites only the keys it contains.
        if (dictionaryToConvert != null)
        {
            foreach (KeyValuePair<string, string> kvp in dictionaryToConvert)
            {
                string key = (kvp.Key).ToString();
                string value = (kvp.Value).ToString();

                if (key == "name")
                {
                    name = value;
                }
                else if (key == "desc")
                {
                    desc = value;
                }
                else if (key == "shortDesc")
                {
                    shortDesc = value;
                }
                else if (key == "baseClass")
                {
                    baseClassName = value;
                }
                else if (key == "reqLvl")
                {
                    reqLvl.Parse(value);
                }
                else if (key == "reqSpecies")
                {
                    reqSpecies = Util.splitString(value, '/');
                }
                else if (key == "reqGrowths")
                {
                    reqGrowths = Util.splitString(value, '/');
                }
                else if (key == "reqGender")
                {
                    reqGender = Util.splitString(value, '/');
                }
                else if (key == "spriteSet")
                {
                    spriteSet = value;
                }
                else if (key == "spriteRaceOverride")
                {
                    spriteRaceOverride = value;
                }
                else if (key == "portraitBody")
                {
                    portraitBody = value;
                }
                else if (key == "defaultSkillAnim")
                {
                    defaultSkillAnim = value;
                }
                else if (key == "generateInv")
                {
                    generatedInventoryItems = Util.splitString(value, ','); ;
                }
                else if (key == "growthPoints")
                {
                    // When the text is not an integer, TryParse writes 0, so a bad value replaces
                    // the default of 2 instead of keeping it. startingSkillNum and baseSalary
                    // behave the same way.
                    int.TryParse(value, out growthPoints);
                }
                else if (key == "forceGrowthStats")
                {
                    forceGrowthStats = Util.splitString(value, ',');
                }
                else if (key == "startingSkillNum")
                {
                    int.TryParse(value, out startingSkillNum);
                }
                else if (key == "skillProgressionInitial")
                {
                    skillProgressionInitial = Util.splitString(value, ',');
                    // Restores commas that were escaped as ";;" after the ',' split. For example,
                    // an entry "a;;b" becomes "a,b".
                    for (int a = 0; a < skillProgressionInitial.Count; a++) {skillProgressionInitial[a] = skillProgressionInitial[a].Replace(";;", ",");}
                }
                else if (key == "skillProgressionEarly")
                {
                    skillProgressionEarly = Util.splitString(value, ',');
                    for (int a = 0; a < skillProgressionEarly.Count; a++) { skillProgressionEarly[a] = skillProgressionEarly[a].Replace(";;", ","); }
                }
                else if (key == "skillProgressionLate")
                {
                    skillProgressionLate = Util.splitString(value, ',');
                    for (int a = 0; a < skillProgressionLate.Count; a++) { skillProgressionLate[a] = skillProgressionLate[a].Replace(";;", ","); }
                }
                else if (key == "skillProgressionAny")
                {
                    skillProgressionAny = Util.splitString(value, ',');
                    for (int a = 0; a < skillProgressionAny.Count; a++) { skillProgressionAny[a] = skillProgressionAny[a].Replace(";;", ","); }
                }
                else if (key == "skillProgressionSpecific")
                {
                    skillProgressionSpecific = Util.splitString(value, ',');

                    for (int a = 0; a < skillProgressionSpecific.Count; a++) {
                        skillProgressionSpecific[a] = skillProgressionSpecific[a].Replace(";;", ",");
                    }
                }
                else if (key == "growthModifiers")
                {
                    // Assigns a new list, so earlier pairs are discarded. Chunks for which
                    // splitStringInTwo returns fewer than two parts are logged and skipped, and
                    // the rest are still kept.
                    growthModifiers = new List<List<string>>();
                    List<string> rawGrowthMods = Util.splitString(value, '/');
                    for (int a = 0; a < rawGrowthMods.Count; a++)
                    {
                        List<string> lhrs = Util.splitStringInTwo(rawGrowthMods[a], ',');
                        if (lhrs.Count > 1)
                        {
                            growthModifiers.Add(new List<string> { lhrs[0], lhrs[1] });
                        }
                        else
                        {
                            Logger.Log("      ERROR: growthModifiers " + rawGrowthMods[a] + " is not formatted correctly!");
                        }
                    }
                }
                else if (key == "baseStatModifiers")
                {
                    // Same pair format and skipping rule as growthModifiers, stored separately.
                    baseStatModifiers = new List<List<string>>();
                    List<string> rawBaseMods = Util.splitString(value, '/');
                    for (int a = 0; a < rawBaseMods.Count; a++)
                    {
                        List<string> lhrs = Util.splitStringInTwo(rawBaseMods[a], ',');
                        if (lhrs.Count > 1)
                        {
                            baseStatModifiers.Add(new List<string> { lhrs[0], lhrs[1] });
                        }
                        else
                        {
                            Logger.Log("      ERROR: baseStatModifier " + rawBaseMods[a] + " is not formatted correctly!");
                        }
                    }
                }
                else if (key == "baseSalary")
                {
                    int.TryParse(value, out baseSalary);
                }
                else if (key == "salaryStatValues")
                {
                    // The right side of each pair must parse as a float, otherwise the pair is
                    // logged and dropped. Dictionary.Add throws ArgumentException if a stat name
                    // appears twice in the same value.
                    salaryStatVals = new Dictionary<string, float>();
                    List<string> rawSalaryStatMods = Util.splitString(value, '/');
                    for (int a = 0; a < rawSalaryStatMods.Count; a++)
                    {
                        List<string> lhrs = Util.splitStringInTwo(rawSalaryStatMods[a], ',');
                        if (lhrs.Count > 1)
                        {
                            float parsedLhr = 0;
                            if (float.TryParse(lhrs[1], out parsedLhr))
                            {
                                salaryStatVals.Add(lhrs[0], parsedLhr);
                            }
                            else
                            {
                                Logger.Log("      ERROR: could not parse value for " + lhrs[1] + " to float: " + lhrs[0]);
                            }
                        }
                        else
                        {
                            Logger.Log("      ERROR: newStatVal " + rawSalaryStatMods[a] + " is not formatted correctly!");
                        }
                    }
                }
                else if (key == "promotionOptions")
                {
                    // Split on '/', not ',', unlike the skill and inventory lists.
                    promotionOptions = Util.splitString(value, '/');
                }
            }
        }
    }
}
