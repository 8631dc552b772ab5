/*
 * Applies experience and level-ups to a character and grants skills, masteries, counterattacks,
 * proficiencies and tags from its skill progression list. gainExp adds experience and, once the
 * threshold from getExpToLevel is met, calls levelUp and copies the resulting working collections
 * back onto the character. levelUp and getStartingSkillsAndMasteries first clone the passed
 * collections into the public fields and then change only those clones, so callers read results
 * from the fields afterwards. Every grant goes through addSkillOrProficiencyOrMastery, which
 * records a readable entry in changesMade. Stat rises are merged per stat in statChangeLog and
 * turned into changesMade entries at the end of levelUp.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharLeveler : MonoBehaviour
{
    /// <summary>
    /// Stat names whose ForceNextStatUp tags replaced a pick during the latest level step; the list
    /// is rebuilt whenever such tags are found.
    /// </summary>
    public List<string> removeTags = new List<string>();
    /// <summary>
    /// Start and end values for each stat in the current levelUp call; entries merge by stat name
    /// and are cleared once they are turned into changesMade entries.
    /// </summary>
    public List<StatLog> statChangeLog = new List<StatLog>();

    /// <summary>
    /// Character level before the experience from the latest gainExp call was added.
    /// </summary>
    public int origLevel;
    /// <summary>
    /// Working copies cloned from the caller's collections at the start of levelUp or
    /// getStartingSkillsAndMasteries; all changes land here, not in the passed originals.
    /// </summary>
    public Dictionary<string, int> stats;
    public Dictionary<string, int> baseStats;
    public List<string> skills;
    public List<string> masteries;
    public List<string> counterAttacks;
    public List<UnitTag> tags;
    public List<SkillProgression> skillProgression;
    /// <summary>
    /// Each entry is a three-item list of category, thing changed and description; levelUp resets
    /// it, while getStartingSkillsAndMasteries appends to whatever is already there.
    /// </summary>
    public List<List<string>> changesMade = new List<List<string>>();

    /// <summary>
    /// Experience accumulates across calls, and levels are only gained once it reaches the amount
    /// from getExpToLevel.
    /// </summary>
    public LoadedCharacter gainExp(LoadedCharacter unitData, int amt) {
        Logger.Log("running gainExp() within CharLevelUp; " + unitData.getName() + " has " + unitData.stats["Experience"] + " exp, gains " + amt + " experience");


        unitData.stats["Experience"] += amt;

        origLevel = unitData.stats["Level"];        

        int expForLevel = unitData.getExpToLevel();

        if (unitData.stats["Experience"] >= expForLevel) {
            // Both operands are ints, so the division already truncates; 250 experience against
            // 100 needed gives 2 levels.
            int levelsToGain = Mathf.FloorToInt(unitData.stats["Experience"] / expForLevel);
            levelUp(levelsToGain, unitData.stats, unitData.baseStats, unitData.statGrowths, unitData.skills, unitData.masteries, unitData.counterAttacks, unitData.tags, unitData.skillProgression, unitData, true);

            // levelUp worked on clones, so its results must be copied back here; tags are not
            // among the collections copied.
            unitData.stats = stats;
            unitData.baseStats = baseStats;
            unitData.skillProgression = skillProgression;
            unitData.skills = skills;
            unitData.masteries = masteries;
            unitData.counterAttacks = counterAttacks;
        }

        return unitData;
    }

    /// <summary>
    /// Runs numToGain level steps on cloned collections. Each step raises Level, spends experience,
    /// draws weighted random stat gains, applies ForceNextStatUp overrides and grants progression
    /// entries that are due. With autoPickSkillsAndMasteries false, each step grants only the first
    /// progression entry, whatever its level.
    /// </summary>
    public void levelUp(int numToGain, Dictionary<string, int> _stats, Dictionary<string, int> _baseStats, Dictionary<string, int> _statGrowths, List<string> _skills, List<string> _masteries, List<string> _counterAttacks, List<UnitTag> _tags, List<SkillProgression> _skillProgression, LoadedCharacter unitData, bool autoPickSkillsAndMasteries) {

        Logger.Log("running levelUp() within CharLevelUp; gains " + numToGain + " level(s)");

        // Resetting both logs here means the results describe only this call.
        statChangeLog = new List<StatLog>();
        changesMade = new List<List<string>>();
        stats = Util.cloneDictionaryStringInt(_stats);
        baseStats = Util.cloneDictionaryStringInt(_baseStats);
        skills = Util.cloneStringList(_skills);
        masteries = Util.cloneStringList(_masteries);
        counterAttacks = Util.cloneStringList(_counterAttacks);
        tags = Util.cloneTagsList(_tags);
        skillProgression = Util.cloneSkillProgressionList(_skillProgression);


        //repeat for each level to gain (most will gain 1)
        for (int lvlIndex = 0; lvlIndex < numToGain; lvlIndex++) {
            stats["Level"] += 1;
            baseStats["Level"] += 1;

            // Each level costs 100 minus Aptitude in experience, floored at zero; with Aptitude 20
            // and 250 experience, one step leaves 170.
            stats["Experience"] -= (100 - stats["Aptitude"]);
            if (stats["Experience"] < 0) {
                stats["Experience"] = 0;
            }
            baseStats["Experience"] = stats["Experience"];

            //determine what can be leveled up
            //i.e.when base stat is 0, don't include it in possible list; so fliers won't get move stat
            List<string> possibleStatIncrease = new List<string>();
            // Each stat enters the pool once per point of growth, so growth acts as a weight:
            // Strength 3 and Magic 1 give four entries, and Strength is drawn three times in four.
            // Level, Experience and non-positive growths are skipped.
            foreach (KeyValuePair<string, int> sg in _statGrowths) {
                string statName = sg.Key.ToString();
                int statValue = sg.Value;

                if (statValue > 0) {
                    int realStat = 0;
                    baseStats.TryGetValue(statName, out realStat);

                    if (statName != "Level" && statName != "Experience") {

                        // Counter Limit stops at 4 and also needs at least one counterattack in
                        // the passed list; Reflexes stops at 1, Speed at 12, Dodge at 90 and any
                        // stat with "Res." in its name at 80. A stat missing from baseStats reads
                        // as 0.
                        if (statName != "Counter Limit" || realStat < 4) {
                            if (statName != "Counter Limit" || _counterAttacks.Count > 0) {
                                if (statName != "Reflexes" || realStat < 1) {
                                    if (statName != "Speed" || realStat < 12) {
                                        if (statName != "Dodge" || realStat < 90) {
                                            if (!statName.Contains("Res.") || realStat < 80) {
                                                for (int i = statValue; i > 0; i--) {
                                                    possibleStatIncrease.Add(statName);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }

            //determine what will be leveled up        
            List<string> actualStatIncrease = new List<string>();
            // Makes up to Stat Gain draws; if the pool runs out first, the remaining draws are
            // skipped and fewer stats rise.
            for (int i = 0; i < stats["Stat Gain"]; i++) {
                if (possibleStatIncrease.Count > 0) {
                    int rand = Util.getRandomInt(0, possibleStatIncrease.Count);
                    string statName = possibleStatIncrease[rand];

                    actualStatIncrease.Add(statName);

                    possibleStatIncrease = Util.cullStringList(possibleStatIncrease, statName);
                }
            }

            //modify some stat gains based on tags
            if (unitData.hasTag("ForceNextStatUp", "", "", false) == true) {
                int index = actualStatIncrease.Count - 1;
                removeTags = new List<string>();

                List<UnitTag> buffTags = unitData.getTags("ForceNextStatUp", "", "", false);
                for (int i = 0; i < buffTags.Count; i++) {
                    if (index > -1) {
                        string statName = buffTags[i].stringProperty;
                        if (Util.isStringInList(possibleStatIncrease, statName) == true) {
                            actualStatIncrease[index] = statName;
                            removeTags.Add(statName);
                            index--;
                        }
                    }
                }
            }

            //level up to update stats; this is where each stat gain is determined which will be displayed in the UI
            for (int i = 0; i < actualStatIncrease.Count; i++) {
                string statToLevelUp = actualStatIncrease[i];

                int levelBoost = Util.getStatIncreaseAmount(statToLevelUp);
                // Logged before the increase, so the first gain of a stat keeps its earlier value
                // as startValue.
                updateStatChangeLog(statToLevelUp, baseStats[statToLevelUp], levelBoost);

                stats[statToLevelUp] += levelBoost;
                baseStats[statToLevelUp] += levelBoost;
            }

            //determine if skillsOrMasteries need to be learned

            int realLevel = 0;
            stats.TryGetValue("Level", out realLevel);

            int promoLevel = 0;
            stats.TryGetValue("PromotionLevels", out promoLevel);

            // Progression thresholds compare against Level plus PromotionLevels; a missing key
            // counts as 0.
            int level = realLevel + promoLevel;

            if (skillProgression != null) {
                List<string> newSkillsOrMasteries = new List<string>();

                if (autoPickSkillsAndMasteries == true) {
                    // Walks backwards so RemoveAt keeps the earlier indices valid; each entry at
                    // or below the level is collected and removed, so it is never granted twice.
                    for (int i = skillProgression.Count - 1; i >= 0; i--) {
                        if (level >= skillProgression[i].atLevel) {
                            newSkillsOrMasteries.Add(skillProgression[i].skillOrMasteryName);

                            skillProgression.RemoveAt(i);
                        }
                    }

                    // Going backwards through the collected names restores list order: for A at 2,
                    // B at 3 and C at 9 at level 3, B then A are collected, and A then B are
                    // granted.
                    for (int i = newSkillsOrMasteries.Count - 1; i >= 0; i--) {
                        addSkillOrProficiencyOrMastery(newSkillsOrMasteries[i]);
                    }

                } else {
                    // Up to three names are gathered but only index 0 is learned, and
                    // newSkillsOrMasteries stays empty, so the energy check below is skipped.
                    int numToShow = 3;
                    List<string> showSkills = new List<string>();

                    for (int i = 0; i < numToShow; i++) {
                        if (i < skillProgression.Count) {
                            showSkills.Add(skillProgression[i].skillOrMasteryName);
                        }
                    }

                    int indexToLearn = 0;
                    if (indexToLearn < showSkills.Count) {
                        addSkillOrProficiencyOrMastery(showSkills[indexToLearn]);
                        skillProgression.RemoveAt(indexToLearn);
                    }
                }

                

                if (newSkillsOrMasteries.Count > 0) {
                    //determine if energy has been gained from any new skills
                    //if the unit DOES NOT have enough to cast the new skill at time of learning, add in new Energy proficiency to circumvent this

                    //hopefully, the skillProgression list ordering will take care of this in terms of learning N-1 energy skills before N

                    int addingEnergy = 0;
                    // Checked in collection order, which runs from the back of the progression
                    // list; entries that are not skills come back as "NOT FOUND" and are skipped.
                    for (int i = 0; i < newSkillsOrMasteries.Count; i++) {
                        Attack newSkillData = Util.getSkillData(newSkillsOrMasteries[i]);

                        // baseStats already includes earlier top-ups, so only the remaining
                        // shortfall is added. For example, with base 5 and costs 8 then 10, the
                        // top-ups are +3 and then +2.
                        if (newSkillData.skillName != "NOT FOUND" && baseStats["Energy"] < newSkillData.cost) {
                            int energyGap = newSkillData.cost - baseStats["Energy"];
                            Logger.Log("   learning skill " + newSkillData.skillName + " with cost " + newSkillData.cost + "; base energy is " + baseStats["Energy"] + ", addingEnergy = " + addingEnergy + "; remaining energyGap of " + energyGap + " detected!");
                            addingEnergy += energyGap;

                            // The proficiency branch parses the number after the colon and raises
                            // both stats and baseStats Energy, so the next comparison sees the new
                            // value; addingEnergy only feeds the log.
                            addSkillOrProficiencyOrMastery("Energy Proficiency:" + energyGap);
                        }
                    }
                }
            }
        }        

        // Runs once after all levels, so a stat raised on several levels yields one entry:
        // Strength 10 gaining 2 and then 1 is recorded as 10 to 13.
        processStatChangeLog();

        Logger.Log("      leveling up complete; now level " + stats["Level"] + ".");
    }

    /// <summary>
    /// Grants every progression entry at or below startingLevel in list order, plus Energy top-ups,
    /// without touching Level, Experience or stat growth. Proficiency gains land in statChangeLog,
    /// which this method neither resets nor processes.
    /// </summary>
    public void getStartingSkillsAndMasteries(Dictionary<string, int> _stats, Dictionary<string, int> _baseStats, Dictionary<string, int> _statGrowths, List<string> _skills, List<string> _masteries, List<string> _counterAttacks, List<UnitTag> _tags, List<SkillProgression> _skillProgression, int startingLevel) {
        Logger.Log("running getStartingSkillsAndMasteries() within CharLeveler; startingLevel = " + startingLevel);

        stats = Util.cloneDictionaryStringInt(_stats);
        baseStats = Util.cloneDictionaryStringInt(_baseStats);
        skills = Util.cloneStringList(_skills);
        masteries = Util.cloneStringList(_masteries);
        counterAttacks = Util.cloneStringList(_counterAttacks);
        tags = Util.cloneTagsList(_tags);
        skillProgression = Util.cloneSkillProgressionList(_skillProgression);


        if (skillProgression != null) {
            List<string> newSkillsOrMasteries = new List<string>();

            for (int i = skillProgression.Count - 1; i >= 0; i--) {
                if (skillProgression[i].atLevel <= startingLevel) {
                    newSkillsOrMasteries.Add(skillProgression[i].skillOrMasteryName);

                    skillProgression.RemoveAt(i);
                }
            }

            for (int i = newSkillsOrMasteries.Count - 1; i >= 0; i--) {
                addSkillOrProficiencyOrMastery(newSkillsOrMasteries[i]);
            }

            if (newSkillsOrMasteries.Count > 0) {
                int addingEnergy = 0;
                for (int i = 0; i < newSkillsOrMasteries.Count; i++) {
                    Attack newSkillData = Util.getSkillData(newSkillsOrMasteries[i]);

                    if (newSkillData.skillName != "NOT FOUND" && baseStats["Energy"] < newSkillData.cost) {
                        int energyGap = newSkillData.cost - baseStats["Energy"];
                        Logger.Log("   learning skill " + newSkillData.skillName + " with cost " + newSkillData.cost + "; base energy is " + baseStats["Energy"] + ", addingEnergy = " + addingEnergy + "; remaining energyGap of " + energyGap + " detected!");

                        addingEnergy += energyGap;
                        addSkillOrProficiencyOrMastery("Energy Proficiency:" + energyGap);
                    }
                }
            }
        }
    }

    private void recordChange(string category, string thingChanged, string changeDesc) {
        List<string> newChange = new List<string>() { category, thingChanged, changeDesc };
        changesMade.Add(newChange);

        Logger.Log("   recording new change in CharLeveler:" + category + ", " + thingChanged + " " + changeDesc);
    }

    private void processStatChangeLog() {
        Logger.Log("   running processStatChangeLog(); statChangeLog.Count = " + statChangeLog.Count);

        for (int i = 0; i < statChangeLog.Count; i++) {
            Logger.Log("     " + statChangeLog[i].statName + " startValue = " + statChangeLog[i].startValue + ", endValue = " + statChangeLog[i].endValue);

            recordChange("stat", statChangeLog[i].statName, Util.statChangeToString(statChangeLog[i].startValue, statChangeLog[i].endValue));
        }

        // Cleared so that a later call does not record the same stat changes again.
        statChangeLog = new List<StatLog>();
    }

    /// <summary>
    /// currValue is used only when the stat is first seen; later calls only add to endValue, which
    /// keeps the earliest start.
    /// </summary>
    private void updateStatChangeLog(string statName, int currValue, int addOn) {
        bool foundIt = false;

        for (int i = 0; i < statChangeLog.Count; i++) {
            if (statChangeLog[i].statName == statName) {
                foundIt = true;
                statChangeLog[i].endValue += addOn;
            }
        }

        if (foundIt == false) {
            StatLog newLog = new StatLog();
            newLog.statName = statName;
            newLog.startValue = currValue;
            newLog.endValue = currValue + addOn;
            statChangeLog.Add(newLog);
        }
    }

    /// <summary>
    /// Dispatches on substrings checked in order, so a name containing " Mastery" is treated as a
    /// mastery even if it also holds another marker. The marker text is removed from the stored
    /// name.
    /// </summary>
    private void addSkillOrProficiencyOrMastery(string newSkillOrMastery) {
        if (newSkillOrMastery.Contains(" Mastery") == true) {
            newSkillOrMastery = newSkillOrMastery.Replace(" Mastery", "");
            // Masteries are added without a duplicate check.
            masteries.Add(newSkillOrMastery);
            recordChange("mastery", newSkillOrMastery, "Gained new equipment mastery: " + newSkillOrMastery + "!");
        } else if (newSkillOrMastery.Contains(" Counterattack") == true) {
            newSkillOrMastery = newSkillOrMastery.Replace(" Counterattack", "");

            // Counterattacks are kept unique, and the first one learned lifts a Counter Limit of 0
            // to 1.
            if (Util.isStringInList(counterAttacks, newSkillOrMastery) == false) {
                counterAttacks.Add(newSkillOrMastery);
                recordChange("counterattack", newSkillOrMastery, "Learned new counterattack: " + newSkillOrMastery + "!");

                if (stats["Counter Limit"] == 0) {
                    stats["Counter Limit"] = 1;
                    baseStats["Counter Limit"] = 1;
                }
            }

        } else if (newSkillOrMastery.Contains(" Proficiency") == true) {

            int bonusAmt = 1;
            // A colon gives an explicit amount, so "Energy Proficiency:3" raises Energy by 3;
            // without it, the usual stat-increase amount for that stat is used.
            if (newSkillOrMastery.Contains(" Proficiency:") == true) {
                //use the set value, otherwise use stat increase amount as normal

                List<string> splitStat = Util.splitStringInTwo(newSkillOrMastery, ':');
                if (splitStat.Count > 1) {
                    bonusAmt = Util.getIntFromString(splitStat[1]);
                    newSkillOrMastery = splitStat[0].Replace(" Proficiency", "");
                }

            } else {
                newSkillOrMastery = newSkillOrMastery.Replace(" Proficiency", "");
                bonusAmt = Util.getStatIncreaseAmount(newSkillOrMastery);
            }

            recordChange("proficiency", newSkillOrMastery, "Gained " + bonusAmt + " bonus proficiency in " + newSkillOrMastery + "!");
            // Proficiency gains are also logged as stat changes, so they appear among the stat
            // entries when processStatChangeLog runs.
            updateStatChangeLog(newSkillOrMastery, baseStats[newSkillOrMastery], bonusAmt);

            stats[newSkillOrMastery] += bonusAmt;
            baseStats[newSkillOrMastery] += bonusAmt;
        } else if (newSkillOrMastery.Contains(" Tag") == true) {
            newSkillOrMastery = newSkillOrMastery.Replace(" Tag", "");
            tags.Add(new UnitTag(newSkillOrMastery));

            string tagDesc = Util.describeTag(newSkillOrMastery);
            // ModSkill tags use their own name minus "ModSkill" as the description; an empty
            // description means no change is recorded, though the tag is still added.
            if (newSkillOrMastery.Contains("ModSkill") == true) {
                tagDesc = newSkillOrMastery.Replace("ModSkill", "");
            }

            if (tagDesc != "") {
                recordChange("tag", newSkillOrMastery, "Improved skill! " + tagDesc + ".");
            }

            Logger.Log("      " + newSkillOrMastery + " added to tags!");
        } else {
            // Duplicates are only logged; the skill is added again anyway.
            for (int i = skills.Count - 1; i >= 0; i--) {
                if (skills[i] == newSkillOrMastery) {
                    Logger.Log("     duplicate of " + newSkillOrMastery + " detected!");
                }
            }

            skills.Add(newSkillOrMastery);
            recordChange("skill", newSkillOrMastery, "Learned new skill: " + newSkillOrMastery + "!");
        }
    }
}
