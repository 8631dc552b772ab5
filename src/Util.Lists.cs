using System.Collections.Generic;

// List helpers: membership tests, searches, merging and culling of the string and int lists
// that the scripts keep (rosters, tilesets, skills, custom lists of actions).
public static partial class Util
{
    /// <summary>
    /// Exact match. A null list contains nothing.
    /// </summary>
    public static bool isStringInList(List<string> theList, string theString)
    {
        bool isInList = false;
        if (theList != null)
        {
            for (int i = 0; i < theList.Count; i++)
            {
                if (theList[i] == theString)
                {
                    isInList = true;
                    break;
                }
            }
        }
        return isInList;
    }

    /// <summary>
    /// A null list contains nothing.
    /// </summary>
    public static bool isIntInList(List<int> theList, int theInt)
    {
        bool isInList = false;
        if (theList != null)
        {
            for (int i = 0; i < theList.Count; i++)
            {
                if (theList[i] == theInt)
                {
                    isInList = true;
                    break;
                }
            }
        }
        return isInList;
    }

    public static bool isIDInRoster(List<int> roster, int uniqueID)
    {
        return isIntInList(roster, uniqueID);
    }

    /// <summary>
    /// True when any entry contains the text, e.g. "Global Lighting" in "Global Lighting,Night".
    /// </summary>
    public static bool isSubStringInList(List<string> theList, string subString)
    {
        bool isInList = false;
        if (theList != null)
        {
            for (int i = 0; i < theList.Count; i++)
            {
                if (theList[i] != null && theList[i].Contains(subString))
                {
                    isInList = true;
                    break;
                }
            }
        }
        return isInList;
    }

    /// <summary>
    /// The test of the IfListHas actions: with exactMatch an entry must equal the text;
    /// otherwise an entry that contains it in any case will do, as IfStringContains tests a
    /// string.
    /// </summary>
    public static bool isStringInListAction(List<string> theList, string theString, bool exactMatch)
    {
        if (exactMatch)
        {
            return isStringInList(theList, theString);
        }
        bool isInList = false;
        if (theList != null)
        {
            for (int i = 0; i < theList.Count; i++)
            {
                if (containsInsensitive(theList[i], theString))
                {
                    isInList = true;
                    break;
                }
            }
        }
        return isInList;
    }

    /// <summary>
    /// The entries that contain the word, in their order: strictly means in the same case,
    /// otherwise in any case.
    /// </summary>
    public static List<string> getListEntriesContaining(List<string> theList, string word, bool strict)
    {
        List<string> matches = new List<string>();
        if (theList != null)
        {
            for (int i = 0; i < theList.Count; i++)
            {
                if ((strict && theList[i] != null && theList[i].Contains(word)) || (!strict && containsInsensitive(theList[i], word)))
                {
                    matches.Add(theList[i]);
                }
            }
        }
        return matches;
    }

    /// <summary>
    /// The search of the editors' search fields and the predictive text: entries that contain
    /// the typed text in any case. A null list gives an empty list.
    /// </summary>
    public static List<string> searchStringList(List<string> theList, string searchText)
    {
        return getListEntriesContaining(theList, searchText, false);
    }

    /// <summary>
    /// True when an entry has the same first two values (y, x) as coords; an elevation after
    /// them is not compared.
    /// </summary>
    public static bool areCoordsInList(List<List<int>> theList, List<int> coords)
    {
        bool isInList = false;
        if (theList != null && coords != null && coords.Count > 1)
        {
            for (int i = 0; i < theList.Count; i++)
            {
                if (theList[i] != null && theList[i].Count > 1 && theList[i][0] == coords[0] && theList[i][1] == coords[1])
                {
                    isInList = true;
                    break;
                }
            }
        }
        return isInList;
    }

    /// <summary>
    /// A new list with list1's entries and then list2's, repeats kept (callers count them or cull
    /// them after). A null list adds nothing.
    /// </summary>
    public static List<string> combineStringLists(List<string> list1, List<string> list2)
    {
        List<string> combined = new List<string>();
        if (list1 != null)
        {
            combined.AddRange(list1);
        }
        if (list2 != null)
        {
            combined.AddRange(list2);
        }
        return combined;
    }

    /// <summary>
    /// The entries of list2 that list1 also holds, in list2's order and as often as list2 holds
    /// them, so the neighbouring hazard tilesets can still be counted for the most common one.
    /// </summary>
    public static List<string> getStringsInBothLists(List<string> list1, List<string> list2)
    {
        List<string> inBoth = new List<string>();
        if (list2 != null)
        {
            for (int i = 0; i < list2.Count; i++)
            {
                if (isStringInList(list1, list2[i]))
                {
                    inBoth.Add(list2[i]);
                }
            }
        }
        return inBoth;
    }

    /// <summary>
    /// A new list keeping the first copy of each entry, in order.
    /// </summary>
    public static List<string> cullDuplicateStrings(List<string> theList)
    {
        List<string> culled = new List<string>();
        if (theList != null)
        {
            for (int i = 0; i < theList.Count; i++)
            {
                if (!isStringInList(culled, theList[i]))
                {
                    culled.Add(theList[i]);
                }
            }
        }
        return culled;
    }

    /// <summary>
    /// A new list keeping the first copy of each list of equal entries in the same order (e.g.
    /// the same move path found twice).
    /// </summary>
    public static List<List<string>> cullDuplicateStringLists(List<List<string>> theLists)
    {
        List<List<string>> culled = new List<List<string>>();
        if (theLists != null)
        {
            for (int i = 0; i < theLists.Count; i++)
            {
                bool alreadyIn = false;
                for (int j = 0; j < culled.Count; j++)
                {
                    if (culled[j].Count == theLists[i].Count)
                    {
                        bool same = true;
                        for (int k = 0; k < culled[j].Count; k++)
                        {
                            if (culled[j][k] != theLists[i][k])
                            {
                                same = false;
                                break;
                            }
                        }
                        if (same)
                        {
                            alreadyIn = true;
                            break;
                        }
                    }
                }
                if (!alreadyIn)
                {
                    culled.Add(theLists[i]);
                }
            }
        }
        return culled;
    }

    /// <summary>
    /// Each entry that appears more than once, listed once.
    /// </summary>
    public static List<string> findDuplicateStrings(List<string> theList)
    {
        List<string> duplicates = new List<string>();
        if (theList != null)
        {
            for (int i = 0; i < theList.Count; i++)
            {
                if (!isStringInList(duplicates, theList[i]) && timesStringAppearsInList(theList, theList[i]) > 1)
                {
                    duplicates.Add(theList[i]);
                }
            }
        }
        return duplicates;
    }

    public static bool hasDuplicateInts(List<int> theList)
    {
        bool hasDuplicates = false;
        if (theList != null)
        {
            for (int i = 0; i < theList.Count && !hasDuplicates; i++)
            {
                for (int j = i + 1; j < theList.Count; j++)
                {
                    if (theList[i] == theList[j])
                    {
                        hasDuplicates = true;
                        break;
                    }
                }
            }
        }
        return hasDuplicates;
    }

    /// <summary>
    /// Removes every copy of the int in place and returns the same list, so a weighted list
    /// loses all the weight of a spot at once.
    /// </summary>
    public static List<int> cullIntFromList(List<int> theList, int intToCull)
    {
        if (theList != null)
        {
            theList.RemoveAll(i => i == intToCull);
        }
        return theList;
    }

    /// <summary>
    /// A new list without the entries below cullBelow, above cullAbove or equal to cullEqualTo;
    /// -9999 turns a test off. CharGen keeps only the growth chunks that still fit, with
    /// cullInts(points, -9999, totalAvailable, -9999).
    /// </summary>
    public static List<int> cullInts(List<int> theList, int cullBelow, int cullAbove, int cullEqualTo)
    {
        List<int> culled = new List<int>();
        if (theList != null)
        {
            for (int i = 0; i < theList.Count; i++)
            {
                int value = theList[i];
                if (cullBelow != -9999 && value < cullBelow)
                {
                    continue;
                }
                if (cullAbove != -9999 && value > cullAbove)
                {
                    continue;
                }
                if (cullEqualTo != -9999 && value == cullEqualTo)
                {
                    continue;
                }
                culled.Add(value);
            }
        }
        return culled;
    }

    /// <summary>
    /// The entries that parse as an int; the others are left out, so an empty
    /// field ("" from splitting an empty list) gives no entry. Spaces around a number are
    /// allowed.
    /// </summary>
    public static List<int> stringListToIntList(List<string> theList)
    {
        List<int> ints = new List<int>();
        if (theList != null)
        {
            for (int i = 0; i < theList.Count; i++)
            {
                int theInt;
                if (theList[i] != null && int.TryParse(theList[i], out theInt))
                {
                    ints.Add(theInt);
                }
            }
        }
        return ints;
    }

    /// <summary>
    /// Drops from a new class's skill progression what the unit already has: a "X Mastery" whose
    /// X is in its masteries, a "X Counterattack" in its counterattacks, a skill in its skills.
    /// Proficiencies and tags can be gained again and stay. Returns the same list.
    /// </summary>
    public static List<SkillProgression> cullSkillProgression(List<SkillProgression> skillProgression, LoadedCharacter unitData)
    {
        if (skillProgression != null)
        {
            for (int i = skillProgression.Count - 1; i >= 0; i--)
            {
                string thing = skillProgression[i].skillOrMasteryName;
                bool alreadyHas = false;
                if (thing.Contains(" Mastery"))
                {
                    alreadyHas = isStringInList(unitData.masteries, thing.Replace(" Mastery", ""));
                }
                else if (thing.Contains(" Counterattack"))
                {
                    alreadyHas = isStringInList(unitData.counterAttacks, thing.Replace(" Counterattack", ""));
                }
                else if (!thing.Contains(" Proficiency") && !thing.Contains(" Tag"))
                {
                    alreadyHas = isStringInList(unitData.skills, thing);
                }
                if (alreadyHas)
                {
                    Logger.Log("   culling " + thing + " from skill progression; " + unitData.getName() + " already has it");
                    skillProgression.RemoveAt(i);
                }
            }
        }
        return skillProgression;
    }
}
