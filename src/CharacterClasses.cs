/*
 * Plain data classes and a few helpers for grid battles: win conditions, movement requests, board
 * spaces, status effects, moods, undo and paused-move records, level-ups, skill unlocks, visual
 * and sound effects, attacks, damage results and experience awards. Most classes only hold fields
 * with defaults. Board spaces keep stat modifiers tagged with the id of the unit that placed them,
 * so the modifiers can be filtered, merged per stat or removed by source. An attack parses a
 * comma-separated effect string into timed VFXSFX entries, copying its own facing and coordinates
 * into each one. Experience is summed per target with a growing reduction, then adjusted by skill
 * cost and a minimum.
 */
using System;
using System.Collections.Generic;

public class Condition
{
    /// <summary>
    /// Starts at -1; the three data lists start empty rather than null, so callers can add to them
    /// at once.
    /// </summary>
    public int forArmy = -1;
    public string name = "None";
    public string type = "";
    public string description = "";
    public bool boolData;
    public List<int> intData = new List<int>();
    public List<float> floatData = new List<float>();
    public List<string> stringData = new List<string>();
}

public class SpaceAndDist
{
    public int spacePos;
    public int dist;
    public int elevDiff;
}

public class MoveData
{
    public int uniqueID;
    public int unitArmy;
    public List<string> movesSeq = new List<string>();
    public List<string> pathSeq = new List<string>();
    public List<string> facingSeq = new List<string>();
    public List<int> elevShifts = new List<int>();
    public int maxSteps;
    public string moveType;
    public List<int> movingFromCoords;
    public List<SpaceRow> moveableSpots;
    public int destY;
    public int destX;
    public int stepsToReach;
    /// <summary>
    /// Takes the unit id, army and move type from unitData. The startCoords and _moveableSpots
    /// lists are stored as references, not copied, so later changes by the caller show up here.
    /// Destination and step count stay -1 unless they are passed.
    /// </summary>
    public MoveData(LoadedCharacter unitData, List<int> startCoords, List<SpaceRow> _moveableSpots, int _maxSteps, int _destY = -1, int _destX = -1, int _stepsToReach = -1)
    {
        uniqueID = unitData.uniqueID;
        unitArmy = unitData.unitArmy;
        maxSteps = _maxSteps;
        moveType = unitData.moveType;
        movingFromCoords = startCoords;
        moveableSpots = _moveableSpots;
        destY = _destY;
        destX = _destX;
        stepsToReach = _stepsToReach;
    }
}

public class BattleSpace
{
    public string passability = "All";
    public string tileType = "default";
    public string description = "Grass";
    public string element = "";
    public string phase = "solid";
    public string particles = "Landing Smoke";
    public string impactSound = "Title Hit";
    public int elevation = 1;
    public int flyerElev = 1;
    public int damage;
    public string tileset = "Grass";
    public string tileID = "grass";
    public string fillID = "cliffFill";
    public List<string> triggers = new List<string>();
    public List<List<int>> holds = new List<List<int>>();
    /// <summary>
    /// Each entry carries in modSource the id it was added under, which is how the methods below
    /// filter and remove entries.
    /// </summary>
    public List<SpaceStatMod> statModifiers = new List<SpaceStatMod>();
    public bool fogCovered;

    /// <summary>
    /// Returns every modifier whose source is not the given unit, so a unit does not get its own
    /// contribution back. The returned entries are the same objects as in statModifiers, not
    /// clones, so changing them changes this space. The result is empty when there are no
    /// modifiers.
    /// </summary>
    public List<SpaceStatMod> getStatModifiersForUnit(int uniqueID)
    {
        List<SpaceStatMod> newList = new List<SpaceStatMod>();

        for (int i = 0; i < statModifiers.Count; i++)
        {
            if (statModifiers[i].modSource != uniqueID)
            {
                newList.Add(statModifiers[i]);
            }
        }

        return newList;
    }

    /// <summary>
    /// Merges the modifiers into one entry per statName, in the order each stat first appears. The
    /// first entry for a stat is cloned and each later one adds its amount to that clone, so
    /// statModifiers itself is never changed. Example: attackDmg +2 (source 5), defense +1,
    /// attackDmg -3 becomes attackDmg -1 (source 5) and defense +1. Each merged entry keeps the
    /// modSource of the first entry for that stat.
    /// </summary>
    public List<SpaceStatMod> getStatModifiers()
    {
        List<SpaceStatMod> newList = new List<SpaceStatMod>();
        List<string> statsAlreadyIncluded = new List<string>();

        for (int i = 0; i < statModifiers.Count; i++)
        {
            if (!Util.isStringInList(statsAlreadyIncluded, statModifiers[i].statName))
            {
                newList.Add(statModifiers[i].Clone());
                statsAlreadyIncluded.Add(statModifiers[i].statName);
            }
            else
            {
                // The stat name occurs only once in newList, so this search always finds one match
                // and stops there.
                for (int j = newList.Count - 1; j >= 0; j--)
                {
                    if (statModifiers[i].statName == newList[j].statName)
                    {
                        newList[j].amount += statModifiers[i].amount;
                        break;
                    }
                }
            }
        }

        return newList;
    }

    /// <summary>
    /// Adds one modifier for each dictionary entry, all tagged with tiedToUniqueID so that
    /// removeStatModifiers can take them off together. A null dictionary adds nothing. Calling
    /// twice with the same id adds duplicates, and getStatModifiers then sums them.
    /// </summary>
    public void receiveStatModifiers(Dictionary<string, int> unitSpaceEffects, int tiedToUniqueID)
    {
        if (unitSpaceEffects != null)
        {
            string statName = "attackDmg";
            foreach (KeyValuePair<string, int> entry in unitSpaceEffects)
            {
                statName = entry.Key;

                SpaceStatMod newMod = new SpaceStatMod();
                newMod.modSource = tiedToUniqueID;
                newMod.statName = statName;
                newMod.amount = entry.Value;
                statModifiers.Add(newMod);
            }
        }
    }

    /// <summary>
    /// Removes every modifier from the given source. Walking backwards means RemoveAt never shifts
    /// an entry that has not yet been checked.
    /// </summary>
    public void removeStatModifiers(int uniqueID)
    {
        for (int i = statModifiers.Count - 1; i > -1; i--)
        {
            if (statModifiers[i].modSource == uniqueID)
            {
                statModifiers.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Returns a new list with every "Pressure," substring stripped from each trigger, leaving
    /// triggers unchanged. The list is empty when the space has no triggers.
    /// </summary>
    public List<string> triggersScripts()
    {
        List<string> tempList = new List<string>();
        if (triggers.Count > 0)
        {
            foreach (string trig in triggers)
            {
                tempList.Add(trig.Replace("Pressure,", ""));
            }
        }

        return tempList;
    }
}

public class SpaceStatMod
{
    public int modSource = -1;
    public string statName = "";
    public int amount;

    /// <summary>
    /// Copies all three fields, so amounts added to the clone, as in getStatModifiers, leave the
    /// original entry unchanged.
    /// </summary>
    public SpaceStatMod Clone()
    {
        SpaceStatMod newSpaceStatMod = new SpaceStatMod();
        newSpaceStatMod.modSource = modSource;
        newSpaceStatMod.statName = statName;
        newSpaceStatMod.amount = amount;

        return newSpaceStatMod;
    }
}

public class StatusEffect
{
    public string name = "None";
    public int imposedBy = -1;
    public int baseChance = 50;
    public int length;
    public int power;
    public string stringVersion = "";

    /// <summary>
    /// Declared without override, so it runs only when the call is made through a
    /// StatusEffect-typed reference. A call through an object reference uses object.ToString
    /// instead.
    /// </summary>
    public string ToString()
    {
        return stringVersion;
    }
}

public class Mood
{
    public string name = "None";
    public string type = "None";
    public string narrPreface = "";
    public int power;
    public int duration;
    public List<string> imposesStatusFX = new List<string>();
    public List<string> allowsCampActivities = new List<string>();
    public List<string> grantsCampActivities = new List<string>();
    /// <summary>
    /// -1 in both ties means no memory or character is linked.
    /// </summary>
    public int tiedToMemory = -1;
    public int tiedToChar = -1;
}

public class UndoInfo
{
    public List<int> coords;
    public string facing;
    public int drain;
    public int stepsTaken;
    public int uniqueID = -1;
}

public class PausedMoveFinishData
{
    public int uniqueID;
    public string newFacing;
    public List<string> runScripts;
    public bool immobilizedOnMoveComplete;
    public bool forcedMove;
    public bool wasParabolic;
    /// <summary>
    /// Starts true, unlike the other flags.
    /// </summary>
    public bool checkForOnReachingAreaDialogue = true;
}

public class LevelUpInfo
{
    public LoadedCharacter unitData;
    public int origLevel = 1;
    /// <summary>
    /// Null until assigned; each inner list is one recorded change.
    /// </summary>
    public List<List<string>> changesMade;
}

public class SkillProgression
{
    public int atLevel = -1;
    public string skillOrMasteryName = "";

    public SkillProgression(int lvl, string thingName)
    {
        atLevel = lvl;
        skillOrMasteryName = thingName;
    }

    /// <summary>
    /// Joins level and name with a comma, e.g. atLevel 5 and "Parry" give "5,Parry". Like
    /// StatusEffect.ToString it is not an override.
    /// </summary>
    public string ToString()
    {
        return atLevel.ToString() + "," + skillOrMasteryName;
    }
}

public class VFXSFX
{
    public string name = "None";
    public List<int> centeredOnCoords = new List<int>();
    public List<int> attackerCoords = new List<int>();
    public List<int> hittingSpaces = new List<int>();
    /// <summary>
    /// A negative value means the effect has no timer; buildFXList sets it when the timing field is
    /// a number.
    /// </summary>
    public float onTime = -1f;
    public float timeCounter;
    public string onVFXDeath = "";
    public bool isVFX = true;
    public bool showOnlyIfHit = true;
    public string type = ""; // this is for header data
    public string facing = "";
    public string refName = "";
    /// <summary>
    /// Meant to be called once per frame. With a negative onTime it always returns false and never
    /// advances the counter. Otherwise it adds the frame time in seconds and returns true once the
    /// total reaches onTime. Example: onTime 0.5 at 60 frames per second returns true from the 30th
    /// call on. The counter is never reset, so it stays true after that.
    /// </summary>
    public bool updateTimer()
    {
        bool hasElapsed = false;
        if (onTime >= 0)
        {
            timeCounter += UnityEngine.Time.deltaTime;
            if (timeCounter >= onTime)
            {
                hasElapsed = true;
            }
        }

        return hasElapsed;
    }
    public string placementRule = "";
    public bool isImpact;
    /// <summary>
    /// Opaque white unless a "glow" entry in the VFX header data replaces it.
    /// </summary>
    public UnityEngine.Color glowColor = new UnityEngine.Color(1f, 1f, 1f, 1f);
    public float frontBackOffset;
    public float leftRightOffset;
    public float heightOffset;
    /// <summary>
    /// 1 is the normal scale; buildFXList also falls back to 1 when the header scale reads as zero.
    /// </summary>
    public float animScale = 1f;
}

public class AttackInfo
{
    public int attackerID = -1;
    public string name = "";
    public string animName = "";
    public string element = "";
    public string affects = "";
    public int cost;
    public bool allowDmgPopup = true;
    public bool canDegradeWeapon = true;
    public bool survivesDeath;
    public AttackTags skillTags = new AttackTags();
    public string direction = "none";
    public int distPastMin;
    public int originElev;
    /// <summary>
    /// Attack multipliers; the backstab default is 1.5 and the side-stab default is 1.
    /// </summary>
    public float backstabMultiplier = 1.5f;
    public float sidestabMultiplier = 1f;
    public float selfHeal;
    public float selfFocus;
    /// <summary>
    /// Starting cap for impact damage; calculateImpactDamageLimit can only raise it.
    /// </summary>
    public int impactDamageLimit = 6;
    public int knockback;
    public string extraData = "";
    public int baseDmg;
    public List<StatusEffect> statusEffects = new List<StatusEffect>();
    public List<string> runsScripts = new List<string>();
    public List<VFXSFX> fxList = new List<VFXSFX>();
    public string dependsUpon = "";
    public List<int> centeredOnCoords = new List<int>();
    public List<int> attackerCoords = new List<int>();
    public List<int> hittingSpaces = new List<int>();
    public float knockbackTiming = 0.5f;
    public float impactTiming = 1f;
    public string particles = "";
    public List<List<int>> selfMovePath;
    public int accuracyModifier;
    public int ignoreStatFXRes;
    public float shakeMagnitude;
    public float shakeDuration;
    public bool stopsCounters;
    public string afterAttack = "End Turn";

    /// <summary>
    /// With no source the field defaults are kept. Otherwise settings are copied from the source.
    /// statusEffects is rebuilt through Util.cloneStatusEffectsList, but the coordinate lists,
    /// runsScripts, fxList and selfMovePath are shared list references. So buildFXList on the copy
    /// also appends to the source's fxList.
    /// </summary>
    public AttackInfo(AttackInfo otherAttackInfo = null)
    {
        if (otherAttackInfo != null)
        {
            attackerID = otherAttackInfo.attackerID;
            name = otherAttackInfo.name;
            animName = otherAttackInfo.animName;
            dependsUpon = otherAttackInfo.dependsUpon;
            element = otherAttackInfo.element;
            affects = otherAttackInfo.affects;
            cost = otherAttackInfo.cost;
            allowDmgPopup = otherAttackInfo.allowDmgPopup;
            canDegradeWeapon = otherAttackInfo.canDegradeWeapon;
            survivesDeath = otherAttackInfo.survivesDeath;
            direction = otherAttackInfo.direction;
            distPastMin = otherAttackInfo.distPastMin;
            originElev = otherAttackInfo.originElev;
            backstabMultiplier = otherAttackInfo.backstabMultiplier;
            sidestabMultiplier = otherAttackInfo.sidestabMultiplier;
            selfHeal = otherAttackInfo.selfHeal;
            selfFocus = otherAttackInfo.selfFocus;
            skillTags = otherAttackInfo.skillTags;
            knockback = otherAttackInfo.knockback;
            impactDamageLimit = otherAttackInfo.impactDamageLimit;
            selfMovePath = otherAttackInfo.selfMovePath;
            accuracyModifier = otherAttackInfo.accuracyModifier;
            ignoreStatFXRes = otherAttackInfo.ignoreStatFXRes;
            extraData = otherAttackInfo.extraData;
            centeredOnCoords = otherAttackInfo.centeredOnCoords;
            attackerCoords = otherAttackInfo.attackerCoords;
            hittingSpaces = otherAttackInfo.hittingSpaces;
            impactTiming = otherAttackInfo.impactTiming;
            knockbackTiming = otherAttackInfo.knockbackTiming;
            statusEffects = Util.cloneStatusEffectsList(otherAttackInfo.statusEffects);
            runsScripts = otherAttackInfo.runsScripts;
            fxList = otherAttackInfo.fxList;
            particles = otherAttackInfo.particles;
            shakeMagnitude = otherAttackInfo.shakeMagnitude;
            shakeDuration = otherAttackInfo.shakeDuration;
            afterAttack = otherAttackInfo.afterAttack;
            stopsCounters = otherAttackInfo.stopsCounters;
        }
    }

    /// <summary>
    /// Uses whichever of psy or strength has the larger damage factor; on a tie strength is used.
    /// The value is base plus user stat times that factor, rounded. It only ever raises
    /// impactDamageLimit. Example: psyDmgFactor 0.5 beats 0.3, basePsy 4 and userPsy 10 give 4 + 5
    /// = 9, which replaces the default 6.
    /// </summary>
    public void calculateImpactDamageLimit(Attack skillData, int baseStrength, int basePsy, int userStrength, int userPsy)
    {
        int potentialImpactDmgLimit = 6;
        if (skillData.psyDmgFactor > skillData.strengthDmgFactor)
        {
            potentialImpactDmgLimit = UnityEngine.Mathf.RoundToInt((float)basePsy + ((float)userPsy * skillData.psyDmgFactor));
        }
        else
        {
            potentialImpactDmgLimit = UnityEngine.Mathf.RoundToInt((float)baseStrength + ((float)userStrength * skillData.strengthDmgFactor));
        }

        if (potentialImpactDmgLimit > impactDamageLimit)
        {
            impactDamageLimit = potentialImpactDmgLimit;
        }
    }

    /// <summary>
    /// Each comma-separated entry is read as SFX[...] or VFX[...], and an entry with neither prefix
    /// is handled as a VFX because isVFX starts true. Every ']' is then removed and the rest is
    /// split on ':'. Each parsed effect is appended to fxList, so calling this twice keeps the
    /// effects from both calls.
    /// </summary>
    public void buildFXList(string soundAndFXString)
    {
        List<string> soundAndFXStrings = Util.splitString(soundAndFXString, ',');
        Logger.Log("running buildFXList(); soundAndFXString = " + soundAndFXString + "; soundAndFXStrList.Count = " + soundAndFXStrings.Count.ToString());
        for (int i = 0; i < soundAndFXStrings.Count; i++)
        {
            string soundAndFXStr = soundAndFXStrings[i];
            VFXSFX newFX = new VFXSFX();
            if (soundAndFXStr.Contains("SFX["))
            {
                newFX.isVFX = false;
                soundAndFXStr = soundAndFXStr.Replace("SFX[", "");
            }
            else if (soundAndFXStr.Contains("VFX["))
            {
                soundAndFXStr = soundAndFXStr.Replace("VFX[", "");
            }
            soundAndFXStr = soundAndFXStr.Replace("]", "");

            // Field 0 is the effect name, which may carry a reference in parentheses, e.g.
            // "Flash(a):..." gives the name "Flash" and the refName "a".
            List<string> soundAndFXDetails = Util.splitString(soundAndFXStr, ':');
            string soundOrFXName = "";
            string tearingReference = "";

            if (soundAndFXDetails.Count > 0)
            {
                soundOrFXName = soundAndFXDetails[0];
                if (soundOrFXName.Contains("("))
                {
                    List<string> splitted = Util.splitStringInTwo(soundOrFXName, '(');
                    soundOrFXName = splitted[0];
                    tearingReference = splitted[1].Replace(")", "");
                }
            }

            if (newFX.isVFX)
            {
                // Header data is looked up by the bare name. When there is no header, or it has no
                // showOnlyIfHit key, the flag is set to false, overriding the class default of
                // true.
                Dictionary<string, string> vfxHeaderData = Util.getVFX(soundOrFXName);
                bool onlyIfHit = false;
                if (vfxHeaderData != null)
                {
                    if (vfxHeaderData.ContainsKey("showOnlyIfHit"))
                    {
                        onlyIfHit = Util.stringToBool(vfxHeaderData["showOnlyIfHit"], true);
                    }
                }
                newFX.showOnlyIfHit = onlyIfHit;
                // A VFX needs at least name, placement rule and timing. With fewer fields only an
                // error is logged and nothing is added.
                if (soundAndFXDetails.Count > 2)
                {
                    bool isDirectional = false;
                    if (vfxHeaderData != null)
                    {
                        if (vfxHeaderData.ContainsKey("directional"))
                        {
                            if (vfxHeaderData["directional"] == "true")
                            {
                                isDirectional = true;
                            }
                        }
                        if (vfxHeaderData.ContainsKey("glow"))
                        {
                            newFX.glowColor = Util.stringToColor(vfxHeaderData["glow"]);
                        }

                        if (vfxHeaderData.ContainsKey("scale"))
                        {
                            // A failed TryParse leaves animScale at 0, which the next check turns
                            // into 1, the same as an explicit zero.
                            float.TryParse(vfxHeaderData["scale"], out newFX.animScale);
                            if (newFX.animScale == 0)
                            {
                                newFX.animScale = 1;
                            }
                        }
                    }
                    newFX.name = soundOrFXName;
                    newFX.type = soundOrFXName; // this is for header data
                    newFX.refName = tearingReference;
                    newFX.placementRule = soundAndFXDetails[1];
                    // The timing field is either seconds, which become onTime for updateTimer, or
                    // an "OnDeath-" form, which is stored without that prefix in onVFXDeath. If it
                    // is neither, onTime stays -1 and the timer never elapses.
                    if (Util.isStringAFloat(soundAndFXDetails[2]))
                    {
                        float.TryParse(soundAndFXDetails[2], out newFX.onTime);
                    }
                    else
                    {
                        if (soundAndFXDetails[2].Contains("OnDeath"))
                        {
                            newFX.onVFXDeath = soundAndFXDetails[2].Replace("OnDeath-", "");
                        }
                    }
                    if (soundAndFXDetails.Count > 3)
                    {
                        // The optional fourth field is "front|leftRight" or
                        // "front|leftRight|height". A single value without '|' sets no offset.
                        List<string> offsetHorVert = Util.splitString(soundAndFXDetails[3], '|');
                        if (offsetHorVert.Count > 1)
                        {
                            float.TryParse(offsetHorVert[0], out newFX.frontBackOffset);
                            float.TryParse(offsetHorVert[1], out newFX.leftRightOffset);
                            if (offsetHorVert.Count > 2)
                            {
                                float.TryParse(offsetHorVert[2], out newFX.heightOffset);
                            }
                        }
                    }

                    // Directional effects get the attack's direction appended to name, while type
                    // keeps the plain name for the header lookup. direction and the three
                    // coordinate lists are copied at parse time, so they must be set before this
                    // method runs.
                    if (isDirectional)
                    {
                        newFX.name = newFX.name + direction;
                    }
                    newFX.facing = direction;
                    newFX.attackerCoords = Util.cloneIntList(attackerCoords);
                    newFX.centeredOnCoords = Util.cloneIntList(centeredOnCoords);
                    newFX.hittingSpaces = Util.cloneIntList(hittingSpaces);
                    fxList.Add(newFX);
                    Logger.Log("  VFX " + soundAndFXStr + " parsed! isDirectional = " + isDirectional.ToString() + "; newFX.name = " + newFX.name);
                }
                else
                {
                    Logger.Log("ERROR: VFX " + soundAndFXStr + " contains insufficient properties");
                }
            }
            else // this is an SFX
            {
                // An SFX needs only a name and a timing field, and the timing field is read the
                // same way as for a VFX. It gets no placement rule, offsets or coordinates.
                if (soundAndFXDetails.Count > 1)
                {
                    newFX.name = soundOrFXName;
                    newFX.refName = tearingReference;
                    if (Util.isStringAFloat(soundAndFXDetails[1]))
                    {
                        float.TryParse(soundAndFXDetails[1], out newFX.onTime);
                    }
                    else
                    {
                        if (soundAndFXDetails[1].Contains("OnDeath"))
                        {
                            newFX.onVFXDeath = soundAndFXDetails[1].Replace("OnDeath-", "");
                        }
                    }

                    fxList.Add(newFX);
                }
                else
                {
                    Logger.Log("ERROR: SFX " + soundAndFXStr + " contains insufficient properties");
                }
            }
        }
    }

    /// <summary>
    /// True when any status effect matches the name exactly; the scan order does not change the
    /// result.
    /// </summary>
    public bool grantsStatus(string statusEffectName)
    {
        bool returnBool = false;
        for (int i = statusEffects.Count - 1; i >= 0; i--)
        {
            if (statusEffects[i].name == statusEffectName)
            {
                returnBool = true;
                break;
            }
        }

        return returnBool;
    }
}

public class DamageResults
{
    public int spacePos = -1;
    public bool targetIsDead;
    public int amountDealt;
    public List<StatusEffect> statusEffectsApplied = new List<StatusEffect>();
    public List<List<string>> allPopups = new List<List<string>>();
    public bool healedTarget;
}

public class DamageInfo
{
    public int targetID = -1;
    public int attackerID = -1;
    public int fromQueuedAttack = -1;
    public string skillName = "";
    public string element = "";
    public string affects = "";
    public int amount;
    public List<StatusEffect> statusEffects = new List<StatusEffect>();
    public bool allowDmgPopup = true;
    public string particles = "";
    public string impactSound = "";
    public List<List<string>> popups = new List<List<string>>();
    public string hitStaggerDir = "";
    public float shakeMagnitude = 0.2f;
    public float shakeDuration = 0.6f;
    public int ignoreStatFXRes;
    public bool resolveImpactWithDamage;
}

public class SortableListEntry
{
    public LoadedCharacter unitData;
    public string str = "";
    public int id = -1;
    public int pos = -1;
    public int val = -1;
}

public class ExpInfo
{
    public int uniqueID = -1;
    public int skillCost;
    public int targetValue;
    public int numOfTargets;
    public int minimumXP;
    /// <summary>
    /// Example: targetValue 100 over 3 targets gives avg 33. The first target gives 33, the second
    /// 33 - 19.8 → 13 and the third 33 - 23.925 → 9, for 55. A skillCost of 4 then makes 59. The
    /// 95% cap is first reached at the fifth target (0.6 + 3 × 0.125 = 0.975).
    /// </summary>
    public int getTotalExp()
    {
        int totalExp = 0;

        int avgValuePerTarget = targetValue;
        Logger.Log("running getTotalExp() for unit " + uniqueID.ToString() + " w/in ExpInfo; targetValue = " + targetValue.ToString() + ", numOfTargets = " + numOfTargets.ToString() + ", skillCost = " + skillCost.ToString());
        // One target passes through the loop with no reduction and earns the full targetValue.
        // Zero or a negative count skips the loop and also grants targetValue.
        if (numOfTargets > 0)
        {
            avgValuePerTarget = Util.roundToInt((float)targetValue / numOfTargets);
            Logger.Log("   avgValuePerTarget = " + avgValuePerTarget.ToString());
            for (int i = 0; i < numOfTargets; i++)
            {
                // each subsequent target is reduced in value, whether we have the same target or eventually entirely different targets
                float reduceTargetValueBy = 0;
                if (i > 0)
                {
                    reduceTargetValueBy = 0.6f + ((((float)i - 1) * 0.125f)); // 2nd target reduced by 60%, next by 72.5%, then 85%, capped at 95%
                    if (reduceTargetValueBy > 0.95f)
                    {
                        reduceTargetValueBy = 0.95f;
                    }
                    reduceTargetValueBy = reduceTargetValueBy * avgValuePerTarget;
                }
                int gainForTarget = Util.roundToInt(avgValuePerTarget - reduceTargetValueBy);
                totalExp += gainForTarget;
                Logger.Log("     gaining " + gainForTarget.ToString() + " for target " + i.ToString() + " (reduceTargetValueBy " + reduceTargetValueBy.ToString() + ")");
            }
        }
        else
        {
            Logger.Log("   only one target; gaining full targetValue " + targetValue.ToString());
            totalExp = targetValue;
        }

        // The skill-cost bonus is capped at 10, so a cost of 25 adds 10.
        if (skillCost > 10)
        {
            totalExp += 10;
            Logger.Log("     gaining 10 for skillCost in excess of 10");
        }
        else
        {
            totalExp += skillCost;
            Logger.Log("     gaining " + skillCost.ToString() + " for skillCost");
        }

        // The minimum is applied last, after the cost bonus, so it can only raise the total.
        if (totalExp < minimumXP)
        {
            totalExp = minimumXP;
        }

        Logger.Log("        totalExp: " + totalExp.ToString());

        return totalExp;
    }
}
