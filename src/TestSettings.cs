/*
 * Keeps test rosters in a serializable form. saveTestRosters flattens a dictionary of rosters into
 * "key|roster" strings. deserializeTestRosters rebuilds a dictionary from the first ten stored
 * strings, filling every missing or malformed position with an empty roster.
 */
using System;


using System.Collections.Generic;

using UnityEngine;

using UnityEngine.SceneManagement;

[Serializable]
public class TestSettings {

    public List<string> testRosters;
    public List<int> rosterMinLevels = new List<int>();
    public string testScripts = "";

    public void saveTestRosters(Dictionary<int, string> rostersToSave) {
        Logger.Log("running saveTestRosters() in SavedGame; serializing " + rostersToSave.Count + " rosters as a List<string>");
        testRosters = new List<string>();

        foreach(KeyValuePair<int, string> pair in rostersToSave) {
            int key = pair.Key;
            string roster = pair.Value;

            // A key of 3 with roster "abc" is stored as "3|abc".
            testRosters.Add(key + "|" + roster);
        }
    }


    public Dictionary<int, string> deserializeTestRosters() {
        Dictionary<int, string> retVal = new Dictionary<int, string>();

        // Stored entries beyond the tenth are never read back.
        for (int i= 0; i < 10; i++) {
            if(testRosters != null) {
                if (i < testRosters.Count) {
                    List<string> brokenUp = Util.splitStringInTwo(testRosters[i], '|');

                    if (brokenUp.Count > 1) {
                        // An unparsable key becomes 0. Dictionary.Add throws if a parsed key
                        // repeats one already added, including a position index added earlier as
                        // an empty roster.
                        int.TryParse(brokenUp[0], out int index);
                        retVal.Add(index, brokenUp[1]);
                    } else {
                        // A string without a separator gets its position as key and an empty
                        // roster.
                        retVal.Add(i, "");
                    }
                } else {
                    retVal.Add(i, "");
                }
            } else {
                retVal.Add(i, "");
            }
        }

        return retVal;
    }
}
