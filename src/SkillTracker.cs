/*
 * Counts how often a skill is used in total and per target ID, and round-trips that record through
 * a string shaped name:id,count/id,count:total. The string constructor reads the format that
 * ToString writes. usedOn raises the per-target count and the total together.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class SkillTracker
{
    public string skillName = "";
    public int cumulativeUses = 0;
    public List<List<int>> usedOnWhom = new List<List<int>>();

    /// <summary>
    /// Needs at least three ':' pieces, and the third must parse as an integer. Pairs that fail to
    /// parse as two integers are dropped, so "Zap:7,2/9,x:3" keeps only {7,2}, with a total of 3.
    /// </summary>
    public SkillTracker(string fromString = null)
    {
        if (fromString != null)
        {
            List<string> tracker = Util.splitString(fromString, ':');
            if (tracker.Count > 2)
            {
                skillName = tracker[0];
                cumulativeUses = int.Parse(tracker[2]);
                List<string> pieces = Util.splitString(tracker[1], '/');
                for (int i = 0; i < pieces.Count; i++)
                {
                    List<string> usedOn = Util.splitStringInTwo(pieces[i], ',');
                    if (usedOn.Count > 1)
                    {
                        bool couldParse0 = int.TryParse(usedOn[0], out int uniqueID0);
                        bool couldParse1 = int.TryParse(usedOn[1], out int numberOfUses1);
                        if (couldParse0 && couldParse1)
                        {
                            usedOnWhom.Add(new List<int>() { uniqueID0, numberOfUses1 });
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A listed ID has its count raised and the new count returned: after the example above,
    /// usedOn(7) makes it 3 and the total 4, and returns 3. A new ID is added with count 1, but the
    /// method returns 0.
    /// </summary>
    public int usedOn(int uniqueID)
    {
        int numTimes = 0;
        for (int i = 0; i < usedOnWhom.Count; i++)
        {
            if (uniqueID == usedOnWhom[i][0])
            {
                cumulativeUses++;
                usedOnWhom[i][1]++;
                numTimes = usedOnWhom[i][1];
                break;
            }
        }
        if (numTimes == 0)
        {
            usedOnWhom.Add(new List<int>() { uniqueID, 1 });
            cumulativeUses++;
        }
        return numTimes;
    }

    /// <summary>
    /// Writes each pair that holds at least two values, with '/' between pairs, then ':' and the
    /// total.
    /// </summary>
    public string ToString()
    {
        string trackerString = skillName + ":";
        for (int i = 0; i < usedOnWhom.Count; i++)
        {
            if (usedOnWhom[i].Count > 1)
            {
                trackerString += usedOnWhom[i][0].ToString() + "," + usedOnWhom[i][1].ToString();
                if (i < usedOnWhom.Count - 1)
                {
                    trackerString += "/";
                }
            }
        }
        trackerString += ":" + cumulativeUses;
        return trackerString;
    }
}
