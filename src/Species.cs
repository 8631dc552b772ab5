/*
 * Describes a playable species built from a string-keyed dictionary. Parse stores each recognised
 * key in a field, splits list values through Util, reads numbers with TryParse and ignores any
 * other key. Growth and stat modifiers use the same '/'-separated pair format as CharClass.
 * selfLight packs colour, a fifth value and flicker timings into one float list, and its animation
 * name is kept in selfLightAnim.
 */
using System.Collections.Generic;


public class Species
{
    public string name;
    public string desc;
    public string shortDesc;
    public List<string> genders;
    public string spriteSet;
    public string moveType;
    public string portraitBody;
    public string defaultClass;
    /// <summary>
    /// A non-integer value parses to 0 and replaces this default of 8.
    /// </summary>
    public int growthPoints = 8;
    /// <summary>
    /// Starts with a single 0. Parse appends to this list rather than replacing it, so "2/3" yields
    /// [0, 2, 3], and parsing the key again appends more.
    /// </summary>
    public List<int> bonusGrowthPoints = new List<int> {0};
    public List<string> baseGrowthStats = new List<string>{};
    public List<List<string>> growthModifiers;
    public List<List<string>> baseStatModifiers;
    /// <summary>
    /// Stays null unless a selfLight value with at least five parts is parsed.
    /// </summary>
    public List<float> selfLight;
    public string selfLightAnim = "";

    public float baseSalaryModifier = 1;

    public void Parse(Dictionary<string, string> dictionaryToConvert)
    {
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
                else if (key == "spriteSet")
                {
                    spriteSet = value;
                }
                else if (key == "moveType")
                {
                    moveType = value;
                }
                else if (key == "defaultClass")
                {
                    defaultClass = value;
                }
                else if (key == "genders")
                {
                    genders = Util.splitString(value, ',');
                }
                else if (key == "portraitBody")
                {
                    portraitBody = value;
                }
                else if (key == "selfLight")
                {
                    List<string> parsed = Util.splitString(value, '/');
                    // With fewer than five '/'-separated parts, selfLight and selfLightAnim keep
                    // their previous values.
                    if (parsed.Count > 4)
                    {
                        // Any part that fails to parse becomes 0, because TryParse zeroes its out
                        // value on failure.
                        float r, g, b, a, f;
                        float timeOn = 0.2f;
                        float timeOff = 0;
                        string animation = "Static";
                        float.TryParse(parsed[0], out r);
                        float.TryParse(parsed[1], out g);
                        float.TryParse(parsed[2], out b);
                        float.TryParse(parsed[3], out a);
                        float.TryParse(parsed[4], out f);
                        // Timings are read only when both are present, that is with seven or more
                        // parts, and then 0.2 is added to timeOn. So "…/0.1/0.5" stores timeOn 0.3
                        // and timeOff 0.5, while five or six parts leave timeOn 0.2 and timeOff 0.
                        if (parsed.Count > 6) {
                            float.TryParse(parsed[5], out timeOn);
                            float.TryParse(parsed[6], out timeOff);
                            timeOn = timeOn + 0.2f; //bias up the flicker for those that are short
                            // An eighth part sets the animation name; otherwise it stays "Static".
                            if (parsed.Count > 7) {
                                animation = parsed[7];
                            }
                        }
                        // The stored order is r, g, b, a, f, timeOn, timeOff, and readers index
                        // the list by position.
                        selfLight = new List<float> { r, g, b, a, f, timeOn, timeOff };
                        selfLightAnim = animation;
                    }
                }
                else if (key == "growthPoints")
                {
                    int.TryParse(value, out growthPoints);
                }
                else if (key == "baseGrowthStats")
                {
                    baseGrowthStats = Util.splitString(value, ',');
                }
                else if (key == "bonusGrowthPoints")
                {
                    List<string> parsed = Util.splitString(value, '/');
                    for (int a = 0; a < parsed.Count; a++) {
                        int parsedInt = 0;
                        int.TryParse(parsed[a], out parsedInt);
                        bonusGrowthPoints.Add(parsedInt);
                    }
                }
                else if (key == "growthModifiers")
                {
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
                            // name shows up in this message only if the name key came earlier in
                            // the dictionary's enumeration; otherwise it is null or a value from
                            // an earlier parse.
                            Logger.Log("      ERROR: "+name+"'s growthModifiers " + rawGrowthMods[a] + " is not formatted correctly!");
                        }
                    }
                }
                else if (key == "baseStatModifiers")
                {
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
                            Logger.Log("      ERROR: " + name + "'s baseStatModifier " + rawBaseMods[a] + " is not formatted correctly!");
                        }
                    }
                }else if (key == "baseSalaryModifier") {
                    // A value that is not a float sets the modifier to 0 instead of keeping 1.
                    float.TryParse(value, out baseSalaryModifier);
                }
            }
        }
    }
}
