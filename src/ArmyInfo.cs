/*
 * Holds one army's identity, alliances and scoring data. Scores come from a fixed table of point
 * weights. resetStats seeds each stat at zero with its weight, incrementScoreStat and passStats
 * add to the stats and recompute score, and getScoreStats reports the stats with a computed total.
 * Stat names missing from the table are ignored, so resetStats or passStats must run before any
 * increment has an effect. Alliances are a lazily created list of army numbers, and an army counts
 * as allied to itself.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class ArmyInfo
{
    public int num = 0;
    public string armyName = "";
    public string colorName = "";
    public bool isHuman = true;
    public bool isDefeated = false;
    /// <summary>
    /// -1 means the army has no roster of its own; getRosterNum then falls back to Util.currRoster.
    /// </summary>
    public int usingRoster = -1;
    public AIValues aiProfile = new AIValues();
    public List<int> allies;
    public List<string> unitRoster;
    public List<Item> commonInventory;
    public int spawnedFromRoster;
    public Dictionary<string, int> stats = new Dictionary<string, int>();
    public int score = 0;
    private Dictionary<string, int> pointValues = new Dictionary<string, int>();

    public int getRosterNum()
    {
        int roster = 0;
        if (usingRoster == -1)
        {
            roster = Util.currRoster;
        }
        else
        {
            roster = usingRoster;
        }
        return roster;
    }

    public void setNewAIProfile(string profileName)
    {
        aiProfile = Util.getAIProfile(profileName);
        Logger.Log("     set army " + num + " aiProfile to " + profileName);
        aiProfile.listValues();
    }

    /// <summary>
    /// Uses Dictionary.Add, so it can run once per instance, and passStats calls it too; a second
    /// call throws on the existing keys. With these weights, a victory, 3 kills, 2 deaths and 10
    /// turns give 150 + 60 − 60 − 40 = 110.
    /// </summary>
    public void resetStats()
    {
        stats.Add("Victory", 0);
        stats.Add("Kills", 0);
        stats.Add("Deaths", 0);
        stats.Add("Damage Dealt", 0);
        stats.Add("Damage Taken", 0);
        stats.Add("Sacks Grabbed", 0);
        stats.Add("Sacks Dropped", 0);
        stats.Add("Turns Taken", 0);
        stats.Add("Bonus", 0);

        pointValues.Add("Victory", 150);
        pointValues.Add("Kills", 20);
        pointValues.Add("Deaths", -30);
        pointValues.Add("Damage Dealt", 1);
        pointValues.Add("Damage Taken", -1);
        pointValues.Add("Sacks Grabbed", 10);
        pointValues.Add("Sacks Dropped", -10);
        pointValues.Add("Turns Taken", -4);
        pointValues.Add("Bonus", 1);
    }

    /// <summary>
    /// Starts from zeroed stats, then adds each passed value; names not in the table are dropped.
    /// </summary>
    public void passStats(Dictionary<string, int> passedStats)
    {
        resetStats();
        foreach (KeyValuePair<string, int> kvp in passedStats)
        {
            incrementScoreStat(kvp.Key, kvp.Value);
        }
    }

    public void incrementScoreStat(string statType, int amt)
    {
        if (stats.ContainsKey(statType))
        {
            int prevValue = stats[statType];
            stats[statType] = prevValue + amt;
            calculateScore();
        }
    }

    /// <summary>
    /// Recomputes score the same way calculateScore does. It returns the result of
    /// Util.cloneDictionaryStringInt on stats, with a "Total" entry added that holds the score.
    /// </summary>
    public Dictionary<string, int> getScoreStats()
    {
        score = 0;
        List<string> keys = new List<string>(stats.Keys);
        Dictionary<string, int> output = Util.cloneDictionaryStringInt(stats);
        foreach (string key in keys)
        {
            if (pointValues.ContainsKey(key))
            {
                int stat = stats[key];
                int point = pointValues[key];
                int total = stat * point;
                score = score + total;
            }
        }
        output.Add("Total", score);
        return output;
    }

    private void calculateScore()
    {
        score = 0;
        foreach (KeyValuePair<string, int> kvp in stats)
        {
            if (pointValues.ContainsKey(kvp.Key))
            {
                score = score + (kvp.Value * pointValues[kvp.Key]);
            }
        }
    }

    /// <summary>
    /// Checks the army's own number first, then scans allies; a null list means no allies besides
    /// itself.
    /// </summary>
    public bool isAlly(int withArmyNum)
    {
        bool isAlly = false;
        if (num == withArmyNum)
        {
            isAlly = true;
        }
        else if (allies != null)
        {
            foreach (int prevAlly in allies)
            {
                if (prevAlly == withArmyNum)
                {
                    isAlly = true;
                    break;
                }
            }
        }
        return isAlly;
    }

    /// <summary>
    /// Ignores the army's own number and numbers already listed, so this method adds each ally at
    /// most once. It creates the list on first use.
    /// </summary>
    public void addAlly(int playerNum)
    {
        if (playerNum != num)
        {
            if (allies == null)
            {
                allies = new List<int>();
            }
            bool isAlliedToAlly = false;
            foreach (int ally in allies)
            {
                if (playerNum == ally)
                {
                    isAlliedToAlly = true;
                    break;
                }
            }
            if (!isAlliedToAlly)
            {
                allies.Add(playerNum);
            }
        }
    }
}
