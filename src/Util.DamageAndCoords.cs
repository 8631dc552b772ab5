/*
 * Collects the shared rules and helpers for grid combat, all as static methods on one partial
 * class. Damage flows through calculateDamage, which combines range falloff, height difference, a
 * facing-based stab multiplier and a bonus for explosive hits on non-characters, then calls
 * applyResistance, rounds with roundToInt and applies tag operations through operate. Grid
 * locations are lists ordered [row, column], with elevation as an optional third entry; board
 * cells may also be flat indexes (row * width + column). Facings are the strings "Up", "Down",
 * "Left", "Right" and "None", and the facing helpers below all share them. Other helpers parse and
 * rotate square reticle patterns, apply "operator:operand" strings, set image alpha and trim
 * lists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public static partial class Util
{
    //This script handles all of the random utilities that would otherwise need to be redundantly rewritten throughout the codebase. Some of these may need to be expanded as new features are added to the game.

    public static DamageInfo getFallDamage(LoadedCharacter unitData, int fallHeight)
    {
        //Calculate damage from tile elevation differences
        DamageInfo fallDmgInfo = new DamageInfo();
        // Always assigned to the result, so callers get an empty list rather than null when
        // nothing falls.
        List<StatusEffect> fallStatusEffects = new List<StatusEffect>();

        int dmgAmt = 0;
        if (fallHeight > 0)
        {
            // Damage per level is a fifth of the unit's Health stat, rounded, times the number of
            // levels fallen; for example, Health 30 gives 6 per level, so a 2-level fall deals 12.
            dmgAmt = fallHeight * Mathf.RoundToInt(unitData.stats["Health"] * .2f);
            // Any real fall deals at least 4; for example, Health 10 with fallHeight 1 gives 2,
            // which is raised to 4.
            if (dmgAmt < 4)
            {
                dmgAmt = 4;
            }
            // Adds one Stunned effect for each level past the first, so a height of 3 adds two and
            // a height of 1 adds none.
            for (int s = fallHeight; s > 1; s--)
            {
                fallStatusEffects.Add(getStatusEffect("Stunned"));
            }
            //Ensure it cannot miss using the StatusFX Resolution Modifier
            for (int s = 0; s < fallStatusEffects.Count; s++)
            {
                // Sets baseChance to 100 on each Stunned effect in the returned list before it is
                // attached to the damage info.
                fallStatusEffects[s].baseChance = 100;
            }
        }

        // The popup is shown only when damage is nonzero, which in practice means fallHeight was
        // positive, because any fall then deals at least 4.
        bool allowFallDisplay = false;
        if (dmgAmt > 0)
        {
            allowFallDisplay = true;
        }
        fallDmgInfo.targetID = unitData.uniqueID;
        fallDmgInfo.amount = dmgAmt;
        fallDmgInfo.element = "Falling";
        fallDmgInfo.affects = "Health";
        fallDmgInfo.resolveImpactWithDamage = true;
        fallDmgInfo.statusEffects = fallStatusEffects;
        fallDmgInfo.ignoreStatFXRes = 0;
        fallDmgInfo.allowDmgPopup = allowFallDisplay;
        return fallDmgInfo;
    }
    /// <summary>
    /// Runs these steps in order: explosive bonus, range and height multipliers, stab multiplier,
    /// resistance, the Falling/heavy override, rounding, the skill's own damage tags, and then the
    /// attacker's ModDmgVs tags. targetData is read without a null check, but attackerData may be
    /// null, which skips the stab and attacker-tag steps. ignoreTags skips all tag-based steps,
    /// including the resistance-ignore tags.
    /// </summary>
    public static int calculateDamage(int baseDmg, int distPastMin, int elevBonus, Attack skillData, LoadedCharacter attackerData, LoadedCharacter targetData, List<SpaceStatMod> targetSpaceStatMods, string atkFacing = "", bool causesHeavy = false, bool ignoreTags = false)
    {
        //Calculate damage based on essential variables
        float floatDmgAmt = (float)baseDmg;
        // Each tile past the minimum range removes 15% of the damage; for example, distPastMin 2
        // gives -0.3, and from 5 tiles on the clamp below holds it at -0.75.
        float elevMult = (float)distPastMin * -.15f;
        if(skillData.element == "Mental" || skillData.element == "Shield")
        {
            elevMult = 0;
        }
        if(elevMult < -.75f)
        {
            elevMult = -.75f;
        }
        // Only the sign of elevBonus matters: any positive value becomes +0.3, any negative value
        // becomes -0.3, and zero stays 0. Mental and Shield attacks ignore height entirely.
        float heightDiffMult = (float)elevBonus * .1f;
        if(skillData.element == "Mental" || skillData.element == "Shield")
        {
            heightDiffMult = 0;
        }
        else
        {
            if(heightDiffMult > 0)
            {
                heightDiffMult = 0.3f;
            }
            else
            {
                if(heightDiffMult < 0)
                {
                    heightDiffMult = -0.3f;
                }
            }
        }
        // Stays 1 for frontal hits, for targets facing "None", for targets with Back Guarded, and
        // when there is no attacker.
        float stabMult = 1;
        if (attackerData != null)
        {
            if (targetData.facing != "None")
            {
                if (!targetData.hasStatus("Back Guarded"))
                {
                    // An attacker whose facing equals the target's facing is striking the target's
                    // back.
                    if (atkFacing == targetData.facing)
                    {
                        stabMult = skillData.backstabMultiplier;
                        // Adds BackstabFactorPlus tag values to the skill's multiplier; for
                        // example, 1.5 plus two tags of 0.25 gives 2.0.
                        if (attackerData.hasTag("BackstabFactorPlus", skillData.skillName))
                        {
                            List<UnitTag> tags = attackerData.getTags("BackstabFactorPlus", skillData.skillName, "", false);
                            for (int s = 0; s < tags.Count; s++)
                            {
                                stabMult += tags[s].floatProperty;
                            }
                        }
                    }
                    else
                    {
                        // Any facing that is neither the same as nor opposite to the target's
                        // counts as a side hit. The opposite facing is a frontal hit, which leaves
                        // stabMult at 1.
                        if (atkFacing != getOppositeFacing(targetData.facing))
                        {
                            stabMult = skillData.sidestabMultiplier;
                            if (attackerData.hasTag("SidestabFactorPlus", skillData.skillName))
                            {
                                List<UnitTag> tags = attackerData.getTags("SidestabFactorPlus", skillData.skillName, "", false);
                                for (int s = 0; s < tags.Count; s++)
                                {
                                    stabMult += tags[s].floatProperty;
                                }
                            }
                        }
                    }
                }
            }
        }
        //Pierce explosive damage on vehicles and objects
        if (targetData.category != "character" && skillData.element == "Explosive")
        {
            // Explosive hits on anything that is not a "character" deal five times base damage
            // before the other multipliers.
            floatDmgAmt = floatDmgAmt * 5;
        }

        // Each multiplier scales the running total. Worked example: 100 base with elevMult -0.3
        // gives 70, heightDiffMult +0.3 gives 91, and stabMult 1.5 gives 136.5.
        floatDmgAmt += (floatDmgAmt * elevMult); 
        floatDmgAmt += (floatDmgAmt * heightDiffMult);
        floatDmgAmt *= stabMult;

        // Sums the fractions of resistance to ignore from tags matching the skill name and from
        // tags matching its dependsUpon value; applyResistance uses the total.
        float ignoreRes = 0;
        if (!ignoreTags && attackerData != null)
        {
            if (attackerData.hasTag("DmgIgnoreRes", skillData.skillName))
            {
                List<UnitTag> tags = attackerData.getTags("DmgIgnoreRes", skillData.skillName, "", false);
                for (int s = 0; s < tags.Count; s++)
                {
                    ignoreRes += tags[s].floatProperty;
                }
            }
            if (attackerData.hasTag("DmgIgnoreRes", skillData.dependsUpon))
            {
                List<UnitTag> tags = attackerData.getTags("DmgIgnoreRes", skillData.dependsUpon, "", false);
                for (int s = 0; s < tags.Count; s++)
                {
                    ignoreRes += tags[s].floatProperty;
                }
            }
        }
        // Resistance applies after all positional multipliers, so it scales the already multiplied
        // amount.
        floatDmgAmt = applyResistance(floatDmgAmt, skillData.element, ignoreRes, targetData, targetSpaceStatMods);

        // When causesHeavy is set, a Falling attack keeps its damage only if the target is both a
        // Flying mover and a "character"; every other target takes 0.
        if (skillData.element == "Falling")
        {
            if (causesHeavy)
            {
                if (targetData.moveType != "Flying" || targetData.category != "character")
                {
                    floatDmgAmt = 0;
                }
            }
        }

        // Mathf.Round sends exact halves to the even integer, so 136.5 becomes 136; roundToInt
        // then only converts the whole number to an int.
        floatDmgAmt = Mathf.Round(floatDmgAmt);
        int dmgAmt = roundToInt(floatDmgAmt);

        if (!ignoreTags)
        {
            // The skill's "Damage" tags that apply to this target run in list order through
            // operate; for example, "+:5" then "*:2" turns 10 into 30.
            List<AttackTag> atkTags = skillData.skillTags.getTagsAffectingTarget("Damage", targetData);
            if (atkTags.Count > 0)
            {
                for (int s = 0; s < atkTags.Count; s++)
                {
                    dmgAmt = operate(atkTags[s].operation, dmgAmt);
                }
            }
        }

        if (!ignoreTags)
        {
            if (attackerData != null)
            {
                //Damage modification tags. These must come last. They effectively ignore the damage typing of the attack in favor of savage setup
                dmgAmt = modifyIntegerFromTag(dmgAmt, "ModDmgVsClass", skillData.skillName, skillData.dependsUpon, attackerData, targetData);
                dmgAmt = modifyIntegerFromTag(dmgAmt, "ModDmgVsMoveType", skillData.skillName, skillData.dependsUpon, attackerData, targetData);
                dmgAmt = modifyIntegerFromTag(dmgAmt, "ModDmgVsSpecies", skillData.skillName, skillData.dependsUpon, attackerData, targetData);
                dmgAmt = modifyIntegerFromTag(dmgAmt, "ModDmgVsTag", skillData.skillName, skillData.dependsUpon, attackerData, targetData);
                dmgAmt = modifyIntegerFromTag(dmgAmt, "ModDmgVsWeapon", skillData.skillName, skillData.dependsUpon, attackerData, targetData);
            }
        }

        return dmgAmt;
    }
    /// <summary>
    /// Returns initialAmt scaled by (100 - resistance)%, where resistance is the stat named element
    /// + " Res." plus matching space modifiers. If targetData.stats is null, no resistance applies
    /// and the amount is returned unchanged.
    /// </summary>
    public static float applyResistance(float initialAmt, string element, float ignoreRes, LoadedCharacter targetData, List<SpaceStatMod> targetSpaceStatMods)
    {
        //Calculate damage based on essential variables
        int resPercentToUse = 100;
        if (targetData.stats != null)
        {
            int thatUnitResistance = 0;
            // A missing key leaves thatUnitResistance at 0, so an element the unit has no stat for
            // does full damage.
            targetData.stats.TryGetValue(element + " Res.", out thatUnitResistance);

            //Apply mods from spaces
            if (targetSpaceStatMods != null)
            {
                for (int s = 0; s < targetSpaceStatMods.Count; s++)
                {
                    if (targetSpaceStatMods[s].statName == (element + " Res."))
                    {
                        thatUnitResistance += targetSpaceStatMods[s].amount;
                    }
                }
            }

            // Resistance is capped at 100 (no damage) but has no lower bound, so -20 gives 120%
            // damage.
            if (thatUnitResistance > 100)
            {
                thatUnitResistance = 100;
            }
            // ignoreRes removes that fraction of a positive resistance; for example, 50 resistance
            // with ignoreRes 0.4 loses 20, so damage is scaled by 0.7. A value of 1 or more
            // removes it completely. Negative resistances are never altered.
            if (ignoreRes > 0)
            {
                if (thatUnitResistance > 0)
                {
                    int percentLost = roundToInt(thatUnitResistance * ignoreRes);
                    thatUnitResistance = (thatUnitResistance - percentLost);
                    if (thatUnitResistance < 0)
                    {
                        thatUnitResistance = 0;
                    }
                }
            }
            resPercentToUse = 100 - thatUnitResistance;
        }

        return initialAmt * (((float)resPercentToUse) * 0.01f);
    }
    /// <summary>
    /// Returns a status chance between 0 and 1 or more: the effect's baseChance minus the target's
    /// resistance to the element, divided by 100. For example, baseChance 80 with 30 resistance
    /// gives 0.5. Immunity returns 0. When targetData.stats is null, resPercentToUse stays 100, so
    /// 1 is returned whatever the base chance.
    /// </summary>
    public static float applyResistanceToStatus(string statusEffect, string element, float ignoreRes, LoadedCharacter targetData, List<SpaceStatMod> targetSpaceStatMods)
    {
        //Calculate status effect chance based on essential variables
        float statusEffectRes = 1;
        if(targetData.isImmuneToStatus(statusEffect))
        {
            statusEffectRes = 0;
        }
        else
        {
            // The base chance comes from the status template returned by getStatusEffect, not from
            // any effect instance on the attack.
            int basePercent = getStatusEffect(statusEffect).baseChance;
            int resPercentToUse = 100;
            if (targetData.stats != null)
            {
                int thatUnitResistance = 0;
                targetData.stats.TryGetValue(element + " Res.", out thatUnitResistance);

                //Apply mods from spaces
                if (targetSpaceStatMods != null)
                {
                    for (int s = 0; s < targetSpaceStatMods.Count; s++)
                    {
                        if (targetSpaceStatMods[s].statName == (element + " Res."))
                        {
                            thatUnitResistance += targetSpaceStatMods[s].amount;
                        }
                    }
                }

                // Uses the same summing, capping and ignore rules as applyResistance, so both
                // methods read one resistance value for an element.
                if (thatUnitResistance > 100)
                {
                    thatUnitResistance = 100;
                }
                if (ignoreRes > 0)
                {
                    if (thatUnitResistance > 0)
                    {
                        int percentLost = roundToInt(thatUnitResistance * ignoreRes);
                        thatUnitResistance = (thatUnitResistance - percentLost);
                        if (thatUnitResistance < 0)
                        {
                            thatUnitResistance = 0;
                        }
                    }
                }
                resPercentToUse = basePercent - thatUnitResistance;
            }


            // A negative result clamps to 0. There is no upper clamp, so negative resistance can
            // push the chance above the base, and even above 1.
            if (resPercentToUse < 0)
            {
                statusEffectRes = 0;
            }
            else
            {
                statusEffectRes = ((float)resPercentToUse) * 0.01f;
            }
        }
        return statusEffectRes;
    }
    /// <summary>
    /// Uses the same facing and Back Guarded tests as calculateDamage, but only reports the stab
    /// when its multiplier is above 1; otherwise it returns an empty string. unitData is not read.
    /// </summary>
    public static string getStabText(LoadedCharacter unitData, string atkFacing, float bstabMult, float sStabMult, LoadedCharacter targetData)
    {
        Logger.Log("running getStabText() in Util; atkFacing = " + atkFacing + "; target, unit " + targetData.uniqueID + ", is facing = " + targetData.facing + ". bstabMult = " + bstabMult + ", sStabMult = " + sStabMult);
        string stabText = "";

        if (targetData.facing != "None")
        {
            if (!targetData.hasStatus("Back Guarded"))
            {
                if (atkFacing == targetData.facing)
                {
                    if (bstabMult > 1)
                    {
                        stabText = "Backstabbed!";
                    }
                }
                else
                {
                    if (atkFacing != getOppositeFacing(targetData.facing))
                    {
                        if (sStabMult > 1)
                        {
                            stabText = "Sidestabbed!";
                        }
                    }
                }
            }
        }
        return stabText;
    }
    /// <summary>
    /// Compares only the axis the second unit faces along, with coords[0] as row and coords[1] as
    /// column. For example, a unit facing "Left" has everyone in a higher column behind it,
    /// whatever their row. Facings other than the four directions always give false.
    /// </summary>
    public static bool isUnitBehindUnit(LoadedCharacter unit1Data, LoadedCharacter unit2Data)
    {
        bool unitBehindA = false;

        if (unit2Data.facing == "Left")
        {
            if (unit1Data.coords[1] > unit2Data.coords[1])
            {
                unitBehindA = true;
            }
        }
        else
        {
            if (unit2Data.facing == "Right")
            {
                if (unit1Data.coords[1] < unit2Data.coords[1])
                {
                    unitBehindA = true;
                }
            }
            else
            {
                if (unit2Data.facing == "Up")
                {
                    if (unit1Data.coords[0] > unit2Data.coords[0])
                    {
                        unitBehindA = true;
                    }
                }
                else
                {
                    if (unit2Data.facing == "Down")
                    {
                        if (unit1Data.coords[0] < unit2Data.coords[0])
                        {
                            unitBehindA = true;
                        }
                    }
                }
            }
        }
        return unitBehindA;
    }
    /// <summary>
    /// Reverses a facing. Capitalized facings and lowercase "left"/"right" are both handled;
    /// anything else, including "None", "up" and "down", returns "None".
    /// </summary>
    public static string getOppositeFacing(string origFacing)
    {
        string newFacing = "None";

        if (origFacing == "Up")
        {
            newFacing = "Down";
        }
        else
        {
            if (origFacing == "Down")
            {
                newFacing = "Up";
            }
            else
            {
                if (origFacing == "Left")
                {
                    newFacing = "Right";
                }
                else
                {
                    if (origFacing == "Right")
                    {
                        newFacing = "Left";
                    }
                    else
                    {
                        if (origFacing == "left")
                        {
                            newFacing = "right";
                        }
                        else
                        {
                            if (origFacing == "right")
                            {
                                newFacing = "left";
                            }
                        }
                    }
                }
            }
        }
        return newFacing;
    }
    /// <summary>
    /// Turns the facing a quarter turn, clockwise (Up to Right) or counterclockwise (Up to Left).
    /// Anything but the four capitalized facings returns "None".
    /// </summary>
    public static string getTurnedFacing(string origFacing, bool clockwise)
    {
        string newFacing = "None";

        if(clockwise)
        {
            if(origFacing == "Up")
            {
                newFacing = "Right";
            }
            else
            {
                if(origFacing == "Right")
                {
                    newFacing = "Down";
                }
                else
                {
                    if (origFacing == "Down")
                    {
                        newFacing = "Left";
                    }
                    else
                    {
                        if (origFacing == "Left")
                        {
                            newFacing = "Up";
                        }
                    }
                }
            }
        }
        else
        {
            if (origFacing == "Up")
            {
                newFacing = "Left";
            }
            else
            {
                if (origFacing == "Right")
                {
                    newFacing = "Up";
                }
                else
                {
                    if (origFacing == "Down")
                    {
                        newFacing = "Right";
                    }
                    else
                    {
                        if (origFacing == "Left")
                        {
                            newFacing = "Down";
                        }
                    }
                }
            }
        }
        return newFacing;
    }
    /// <summary>
    /// Characters must face one of the four capitalized directions, while objects are valid only
    /// with "None".
    /// </summary>
    public static bool isValidFacing(string facing, bool isObject)
    {
        bool isFacing = false;

        if (!isObject)
        {
            if (facing == "Up")
            {
                isFacing = true;
            }
            else
            {
                if (facing == "Right")
                {
                    isFacing = true;
                }
                else
                {
                    if (facing == "Down")
                    {
                        isFacing = true;
                    }
                    else
                    {
                        if (facing == "Left")
                        {
                            isFacing = true;
                        }
                    }
                }
            }
        }
        else
        {
            if (facing == "None")
            {
                isFacing = true;
            }
        }
        return isFacing;
    }
    /// <summary>
    /// Returns a [row, column] step. "Up" decreases the row index, so row 0 is the top edge. An
    /// unrecognized move returns [0, 0].
    /// </summary>
    public static List<int> getValFromMove(string move)
    {
        List<int> returnedInts = new List<int> { 0, 0 };
        if (move == "Left")
        {
            returnedInts[1] = -1;
        }
        else
        {
            if (move == "Right")
            {
                returnedInts[1] = 1;
            }
            else
            {
                if (move == "Up")
                {
                    returnedInts[0] = -1;
                }
                else
                {
                    if (move == "Down")
                    {
                        returnedInts[0] = 1;
                    }
                }
            }
        }
        return returnedInts;
    }
    /// <summary>
    /// Manhattan distance; the arguments are in row-then-column order, so (y1, x1) is one point.
    /// </summary>
    public static float getDist(float y1, float x1, float y2, float x2)
    {
        return Mathf.Abs(y1 - y2) + Mathf.Abs(x1 - x2);
    }
    /// <summary>
    /// The integer form of getDist, used for tile counts; for example, (0,0) to (2,3) is 5.
    /// </summary>
    public static int getDistBetweenCoords(int y1, int x1, int y2, int x2)
    {
        return Mathf.Abs(y1 - y2) + Mathf.Abs(x1 - x2);
    }
    /// <summary>
    /// Only the first two entries of each coordinate list are read, so elevation is ignored. An
    /// empty list returns [0, 0].
    /// </summary>
    public static List<int> averageCoords(List<List<int>> coordsToAverage)
    {
        //Use this to find the average center point between sets of coordinates on the battlefield grid
        int totalY = 0;
        int totalX = 0;
        for (int index = 0; index < coordsToAverage.Count; index++)
        {
            totalY += coordsToAverage[index][0];
            totalX += coordsToAverage[index][1];
        }
        int averageValY = 0;
        int averageValX = 0;
        if(coordsToAverage.Count > 0)
        {
            // The division is integer division and truncates before roundToInt sees it, so a total
            // of 5 over 2 entries gives 2, not 3.
            averageValY = roundToInt(totalY / coordsToAverage.Count);
            averageValX = roundToInt(totalX / coordsToAverage.Count);
        }
        List<int> returnComponents = new List<int>();
        returnComponents.Add(averageValY);
        returnComponents.Add(averageValX);
        return returnComponents;
    }
    /// <summary>
    /// Converts a tile to world space: 0.6 units per tile, columns offset by 0.3 along x, rows
    /// running from z -6.6 toward negative z, and 0.35 per elevation step. For example, row 2,
    /// column 3, elevation 1 gives (2.1, 0.35, -7.8).
    /// </summary>
    public static Vector3 getCameraPointFromCoords(float y, int x, int elev = 0)
    {
        float calcX = 0.3f + (0.6f * x);
        float calcZ = -6.6f - (0.6f * y);
        float calcY = (0.35f * elev);
        Vector3 returnPoint = new Vector3(calcX, calcY, calcZ);
        return returnPoint;
    }
    /// <summary>
    /// Inverts getCameraPointFromCoords and snaps to the nearest tile; the example point (2.1,
    /// 0.35, -7.8) maps back to [2, 3, 1]. The result is ordered [row, column, elevation], matching
    /// the coordinate lists used elsewhere.
    /// </summary>
    public static List<int> getCoordsFromPoint(Vector3 point)
    {
        //What we're doing here is imagining the tiles as a grid offset from the center plane, so that we can figure out where our unit is on the map by where their prefab's center point lies
        int calcX = roundToInt((point.x - 0.3f) / 0.6f);
        int calcZ = roundToInt((point.z + 6.6f) / -0.6f);
        int calcY = roundToInt(point.y / 0.35f);
        List<int> returnComponents = new List<int>();
        returnComponents.Add(calcZ);
        returnComponents.Add(calcX);
        returnComponents.Add(calcY);
        return returnComponents;
    }
    public static List<int> getAdjacentCoords(List<int> startCoords, string direction, int bFieldWidth, int bFieldHeight)
    {
        //Get an adjacent set of coordinates
        List<int> adjCoords = cloneIntList(startCoords);
        // Reuses getValFromMove, so an unknown direction gives a zero step and returns the
        // starting tile.
        List<int> dirNums = getValFromMove(direction);
        // bFieldHeight bounds rows and bFieldWidth bounds columns. A step off either edge returns
        // null instead of a list, so callers must check for null.
        if (((adjCoords[0] + dirNums[0]) > -1) && ((adjCoords[0] + dirNums[0]) < bFieldHeight))
        {
            adjCoords[0] = (adjCoords[0] + dirNums[0]);
        }
        else
        {
            adjCoords = null;
        }

        if (adjCoords != null)
        {
            if (((adjCoords[1] + dirNums[1]) > -1) && ((adjCoords[1] + dirNums[1]) < bFieldWidth))
            {
                adjCoords[1] = (adjCoords[1] + dirNums[1]);
            }
            else
            {
                adjCoords = null;
            }
        }
        return adjCoords;
    }
    public static List<List<int>> getAllAdjacentCoords(List<int> startCoords, int bFieldWidth, int bFieldHeight)
    {
        //Get all of the sets of coordinates that are adjacent to start
        List<List<int>> adjacentCoordsList = new List<List<int>>();

        // Runs twice, with num -1 and then +1, producing neighbors in the order up, left, down,
        // right. Edge neighbors are skipped, so a corner such as [0,0] on a large board yields
        // only [1,0] and [0,1].
        for (int num = -1; num < 2; num += 2)
        {
            List<int> adjCoords = cloneIntList(startCoords);
            if ((adjCoords[0] + num > -1) && (adjCoords[0] + num < bFieldHeight))
            {
                adjCoords[0] += num;
                adjacentCoordsList.Add(adjCoords);
            }
            adjCoords = cloneIntList(startCoords);
            if ((adjCoords[1] + num > -1) && (adjCoords[1] + num < bFieldWidth))
            {
                adjCoords[1] += num;
                adjacentCoordsList.Add(adjCoords);
            }
        }
        return adjacentCoordsList;
    }
    /// <summary>
    /// Works on flat indexes, row = startPos / width and column = startPos % width. startVertical
    /// puts the up and down neighbors first; otherwise left and right come first. For example, with
    /// width 5 and height 4, position 7 (row 1, column 2) gives 2, 12, 6, 8 when vertical.
    /// </summary>
    public static List<int> getAllAdjacentPositions(int startPos, int bFieldWidth, int bFieldHeight, bool startVertical)
    {
        //Get all of the positions that are adjacent to start
        List<int> adjPositions = new List<int>();

        if (startVertical)
        {
            // startPos / bFieldWidth is already integer division, so the Floor call does not
            // change a non-negative result.
            if ((int)Mathf.Floor(startPos / bFieldWidth) > 0)
            {
                adjPositions.Add(startPos - bFieldWidth);
            }
            if ((int)Mathf.Floor(startPos / bFieldWidth) < (bFieldHeight - 1))
            {
                adjPositions.Add(startPos + bFieldWidth);
            }
        }
        // Left and right neighbors are kept only within the same row, so the left end of one row
        // never links to the right end of the row above.
        if ((startPos % bFieldWidth) > 0)
        {
            adjPositions.Add(startPos - 1);
        }
        if ((startPos % bFieldWidth) < (bFieldWidth - 1))
        {
            adjPositions.Add(startPos + 1);
        }
        if (!startVertical)
        {
            if ((int)Mathf.Floor(startPos / bFieldWidth) > 0)
            {
                adjPositions.Add(startPos - bFieldWidth);
            }
            if ((int)Mathf.Floor(startPos / bFieldWidth) < (bFieldHeight - 1))
            {
                adjPositions.Add(startPos + bFieldWidth);
            }
        }
        return adjPositions;
    }
    /// <summary>
    /// Always checks in the order left, right, up, down, up-left, up-right, down-left, down-right.
    /// With countOffMap, each off-board slot holds -1, so the list always has eight entries whose
    /// index tells the direction. For example, position 0 on a 5x4 board gives [-1, 1, -1, 5, -1,
    /// -1, -1, 6]. Without countOffMap, off-board slots are dropped and indexes shift.
    /// </summary>
    public static List<int> getAdjacentAndDiagonalPositions(int startPos, int bFieldWidth, int bFieldHeight, bool countOffMap)
    {
        //Get all of the positions that are adjacent to start
        List<int> adjPositions = new List<int>();

        if ((startPos % bFieldWidth) > 0)
        {
            adjPositions.Add(startPos - 1);
        }
        else
        {
            if (countOffMap)
            {
                adjPositions.Add(-1);
            }
        }
        if ((startPos % bFieldWidth) < (bFieldWidth - 1))
        {
            adjPositions.Add(startPos + 1);
        }
        else
        {
            if (countOffMap)
            {
                adjPositions.Add(-1);
            }
        }
        if ((int)Mathf.Floor(startPos / bFieldWidth) > 0)
        {
            adjPositions.Add(startPos - bFieldWidth);
        }
        else
        {
            if (countOffMap)
            {
                adjPositions.Add(-1);
            }
        }
        if ((int)Mathf.Floor(startPos / bFieldWidth) < (bFieldHeight - 1))
        {
            adjPositions.Add(startPos + bFieldWidth);
        }
        else
        {
            if (countOffMap)
            {
                adjPositions.Add(-1);
            }
        }
        // A diagonal exists only if both of its orthogonal edges are inside the board.
        if ((int)Mathf.Floor(startPos / bFieldWidth) > 0 && (startPos % bFieldWidth) > 0)
        {
            adjPositions.Add(startPos - bFieldWidth - 1);
        }
        else
        {
            if (countOffMap)
            {
                adjPositions.Add(-1);
            }
        }
        if ((int)Mathf.Floor(startPos / bFieldWidth) > 0 && (startPos % bFieldWidth) < (bFieldWidth - 1))
        {
            adjPositions.Add(startPos - bFieldWidth + 1);
        }
        else
        {
            if (countOffMap)
            {
                adjPositions.Add(-1);
            }
        }
        if ((int)Mathf.Floor(startPos / bFieldWidth) < (bFieldHeight - 1) && (startPos % bFieldWidth) > 0)
        {
            adjPositions.Add(startPos + bFieldWidth - 1);
        }
        else
        {
            if (countOffMap)
            {
                adjPositions.Add(-1);
            }
        }
        if ((int)Mathf.Floor(startPos / bFieldWidth) < (bFieldHeight - 1) && (startPos % bFieldWidth) < (bFieldWidth - 1))
        {
            adjPositions.Add(startPos + bFieldWidth + 1);
        }
        else
        {
            if (countOffMap)
            {
                adjPositions.Add(-1);
            }
        }
        return adjPositions;
    }
    /// <summary>
    /// Chooses the axis with the larger difference. A smaller target row means "Up", matching
    /// getValFromMove. For example, (5,5) toward (3,4) gives "Up". Identical coordinates return
    /// "None".
    /// </summary>
    public static string getFacingDirectionFromCoords(int origY, int origX, int faceY, int faceX, bool allowDiagonals = false)
    {
        string curFacing = "None";

        //Determine where facing should be by determining which direction they are to face on the battlefield grid
        if (origX != faceX || origY != faceY)
        {

            if (Mathf.Abs((origY - faceY)) > Mathf.Abs((origX - faceX)))
            {
                if (origY - faceY > 0)
                {
                    curFacing = "Up";
                }
                else
                {
                    if (origY - faceY < 0)
                    {
                        curFacing = "Down";
                    }
                }
            }
            else
            {
                if (Mathf.Abs((origX - faceX)) > Mathf.Abs((origY - faceY)))
                {
                    if (origX - faceX > 0)
                    {
                        curFacing = "Left";
                    }
                    else
                    {
                        if (origX - faceX < 0)
                        {
                            curFacing = "Right";
                        }
                    }
                }
                else
                {
                    // On an exact diagonal tie, allowDiagonals joins the two facings, so (5,5)
                    // toward (3,3) gives "UpLeft". Otherwise the horizontal facing wins and the
                    // result is "Left".
                    if (allowDiagonals)
                    {
                        if (origY - faceY > 0)
                        {
                            curFacing = "Up";
                        }
                        else
                        {
                            if (origY - faceY < 0)
                            {
                                curFacing = "Down";
                            }
                        }
                        if (origX - faceX > 0)
                        {
                            curFacing += "Left";
                        }
                        else
                        {
                            if (origX - faceX < 0)
                            {
                                curFacing += "Right";
                            }
                        }
                    }
                    else
                    {
                        // Reaching this branch means the differences tie and are not both zero, so
                        // the column difference is nonzero and "Right" is correct whenever it is
                        // not "Left".
                        if (origX - faceX > 0)
                        {
                            curFacing = "Left";
                        }
                        else
                        {
                            curFacing = "Right";
                        }
                    }
                }
            }
        }
        return curFacing;
    }
    public static List<List<string>> unpackReticlePattern(string rawReticlePattern)
    {
        // Expects "width/cells" with the cells comma-separated in row-major order; for example,
        // "3/0,1,0,1,1,1,0,1,0" gives a 3x3 grid. Without a "/", index 1 below is out of range.
        string[] rawSplitParsed = Regex.Split(rawReticlePattern, @"/");

        int directionalPatternWidth = 0;
        // A width that fails to parse becomes 0, which returns an empty grid.
        int.TryParse(rawSplitParsed[0].ToString(), out directionalPatternWidth);
        string[] rawPattern = Regex.Split(rawSplitParsed[1], @",");

        List<string> orderedPattern = new List<string>();
        foreach(string newString in rawPattern)
        {
            orderedPattern.Add(newString);
        }
        
        List<List<string>> pattern2D = new List<List<string>>();
        int o = 0;
        // The grid is always square, width by width. Fewer than width² cells throws when
        // orderedPattern runs out, and extra cells are ignored.
        for (int w = 0; w < directionalPatternWidth; w += 1)
        {
            List<string> row2D = new List<string>();
            for (int d = 0; d < directionalPatternWidth; d += 1)
            {
                row2D.Add(orderedPattern[o]);
                o++;
            }
            pattern2D.Add(row2D);
        }

        return pattern2D;
    }
    /// <summary>
    /// Rotates a square pattern whose default orientation faces "Up". Both loops use
    /// pattern2D.Count, so non-square input is not handled. "Up" and any unrecognized direction
    /// return the same list instance, not a new one, so edits to the result also change the input.
    /// </summary>
    public static List<List<string>> rotatePattern(List<List<string>> pattern2D, string direction)
    {
        //The default for the pattern is displayed facing UP
        List<List<string>> rotatedPat = new List<List<string>>();
        if (direction == "Up") { rotatedPat = pattern2D; }
        else
        {
            int patRotatePos = -1;
            if (direction == "Left")
            {
                // Left is a quarter turn counterclockwise: new row k is old column n-1-k read top
                // to bottom, so [[a,b],[c,d]] becomes [[b,d],[a,c]].
                for (int a = pattern2D.Count - 1; a > -1; a--)
                {
                    rotatedPat.Add(new List<string>());
                    patRotatePos++;
                    {
                        for (int b = 0; b < pattern2D.Count; b++)
                        {
                            rotatedPat[patRotatePos].Add(pattern2D[b][a]);
                        }
                    }
                }
            }
            else
            {
                if (direction == "Down")
                {
                    // Down reverses both the rows and the cells within each row, a half turn, so
                    // [[a,b],[c,d]] becomes [[d,c],[b,a]].
                    for (int a = pattern2D.Count - 1; a > -1; a--)
                    {
                        rotatedPat.Add(new List<string>());
                        patRotatePos++;
                        for (int b = pattern2D.Count - 1; b > -1; b--)
                        {
                            rotatedPat[patRotatePos].Add(pattern2D[a][b]);
                        }
                    }
                }
                else
                {
                    if (direction == "Right")
                    {
                        // Right first fills each row with "!" placeholders so that rows can be
                        // indexed by a directly.
                        for (int a = 0; a < pattern2D.Count; a++)
                        {
                            rotatedPat.Add(new List<string>());
                            for (int r = 0; r < pattern2D[a].Count; r++)
                            {
                                rotatedPat[a].Add("!");
                            }
                        }
                        // Each RemoveAt(0) drops one placeholder before the matching append; the
                        // counts are equal, so no "!" remains. Row a becomes old column a read
                        // bottom to top, a clockwise quarter turn: [[a,b],[c,d]] becomes
                        // [[c,a],[d,b]].
                        for (int a = pattern2D.Count - 1; a > -1; a--)
                        {
                            patRotatePos++;
                            for (int b = pattern2D.Count - 1; b > -1; b--)
                            {
                                rotatedPat[a].RemoveAt(0);
                                rotatedPat[a].Add(pattern2D[b][a]);
                            }
                        }
                    }
                    else
                    {
                        rotatedPat = pattern2D;
                    }
                }
            }
        }
        return rotatedPat;
    }
    /// <summary>
    /// Builds TextMeshPro rich text with one sprite per cell: the "Damage" sprite for "1" and the
    /// "Slash Res." sprite for any other value.
    /// </summary>
    public static string getReticlePatternPreview(List<List<string>> reticlePattern)
    {
        //Use this to determine the string of fonts that will display a given pattern
        string previewPattern = "";
        for (int a = 0; a < reticlePattern.Count; a++)
        {
            for (int b = 0; b < reticlePattern[a].Count; b++)
            {
                string patChunk = "";
                if (reticlePattern[a][b] == "1") { patChunk = "<sprite name=\"Damage\">"; }
                else
                {
                    patChunk = "<sprite name=\"Slash Res.\">";
                }
                previewPattern = previewPattern + patChunk;

            }
            // Adds newlines only between rows, so there is no trailing line break.
            if (a < reticlePattern.Count - 1) { previewPattern = previewPattern + "\n"; }
        }
        return previewPattern;
    }
    /// <summary>
    /// Writes the pattern to the log as a debug view centered on tile (y, x), with a header of
    /// column numbers and a row number before each line.
    /// </summary>
    public static void displayReticlePattern(int y, int x, List<List<string>> reticlePattern)
    {
        Logger.Log("-------- displayReticlePattern() --------");
        // The header starts half the pattern width left of x; for example, width 3 at x 5 numbers
        // the columns 4 5 6.
        int startWidth = x - Mathf.FloorToInt(reticlePattern[0].Count * 0.5f);

        string guides = "";
        for (int a = 0; a < reticlePattern[0].Count; a++)
        {
            guides += (startWidth + a).ToString();
            guides += " ";
        }
        Logger.Log("    " + guides);
        for (int a = 0; a < reticlePattern.Count; a++)
        {
            string line = "";
            for (int b = 0; b < reticlePattern[a].Count; b++)
            {
                string reticlePlace = reticlePattern[a][b];
                line = line + reticlePlace; line += " ";
            }
            // Row labels start at y - 1, so for a 3-row pattern the middle row lines up with y.
            Logger.Log((y + a - 1).ToString() + ":   " + line);
        }
        Logger.Log("-------- done. --------");
    }
    public static Image setTransparency(Image theImage, float alphaValue)
    {
        if (theImage != null)
        {
            // Color is a struct, so the alpha is changed on a local copy that is then written back
            // to the image.
            Color revertColors = theImage.color;
            revertColors.a = alphaValue;
            theImage.color = revertColors;
        }
        else
        {
            Logger.Log("ERROR: image that is subject of setTransparency() is null!");
        }

        // Returns the same image, including null, so calls can be chained.
        return theImage;
    }
    public static float getTransparency(Image theImage)
    {
        // -1 is returned when the image is null, which a real alpha (0 to 1) can't be.
        float transparency = -1;
        if (theImage != null)
        {
           Color getColors = theImage.color;
            transparency = getColors.a;
        }
        else
        {
            Logger.Log("ERROR: image that is subject of getTransparency() is null!");
        }

        return transparency;
    }
    /// <summary>
    /// Reads only the text before the first comma. The result starts with that whole segment,
    /// followed by its colon-separated parts; for example, "A:B:C,D" gives ["A:B:C", "A", "B",
    /// "C"].
    /// </summary>
    public static List<string> splitTag (string tag)
    {
        List<string> splitTag = new List<string>();
        string[] initSplit = tag.Split(',');
        string[] splitSubStr = initSplit[0].Split(':');
        splitTag.Add(initSplit[0]);
        for (int s = 0; s < splitSubStr.Length; s++)
        {
            splitTag.Add(splitSubStr[s]);
        }
        return splitTag;
    }
    public static string describeTag (string tag)
    {
        string desc = "";

        // Only tags containing "ModSkill" with at least three split parts get a description; every
        // other tag gives an empty string.
        if(tag.Contains("ModSkill"))
        {
            List<string> splitTag = splitString(tag, ',');
            if(splitTag.Count > 2)
            {
                // Removes the colons from the operation part. If the result starts with "%", the
                // percent sign moves to the end, so "%:50" reads "50%" and "+:1" reads "+1". An
                // empty operation part makes First() throw.
                string revertedOp = splitTag[2].Replace(":", "");
                char firstChar = revertedOp.First();
                if(firstChar.ToString() == "%")
                {
                    revertedOp = revertedOp.Replace("%", "") + "%";
                }
                desc = splitTag[0].Replace("ModSkill", "") + " for " + splitTag[1] + " is " + revertedOp;
            }
        }

        return desc;
    }
    /// <summary>
    /// Supports "=", "!=", "g" (greater), "l" (less), "g=" and "l="; any other operator returns
    /// false.
    /// </summary>
    public static bool compareValues(int valueA, string comparisonMethod, int valueB)
    {
        bool passed = false;
        if (comparisonMethod == "=")
        {
            if (valueA == valueB)
            {
                passed = true;
            }
        }
        else
        {
            if (comparisonMethod == "!=")
            {
                if (valueA != valueB)
                {
                    passed = true;
                }
            }
            else
            {
                if (comparisonMethod == "g")
                {
                    if (valueA > valueB)
                    {
                        passed = true;
                    }
                }
                else
                {
                    if (comparisonMethod == "l")
                    {
                        if (valueA < valueB)
                        {
                            passed = true;
                        }
                    }
                    else
                    {
                        if (comparisonMethod == "g=")
                        {
                            if (valueA >= valueB)
                            {
                                passed = true;
                            }
                        }
                        else
                        {
                            if (comparisonMethod == "l=")
                            {
                                if (valueA <= valueB)
                                {
                                    passed = true;
                                }
                            }
                        }
                    }
                }
            }
        }
        return passed;
    }
    /// <summary>
    /// Returns the inverse of an operation string, swapping floor and ceiling along with the
    /// operator, so "*c" pairs with "/f" and "*f" with "/c". For example, "*:2" becomes "/:2".
    /// </summary>
    public static string reverseOperation(string operationStr)
    {
        string revertedOp = operationStr;
        string[] opSplit = operationStr.Split(':');
        // Anything after a second colon is dropped. A string with no colon, or an operator with no
        // inverse here ("=", "%", "r", "f", "c"), comes back unchanged.
        if (opSplit.Length > 1)
        {
            if (opSplit[0] == "+")
            {
                revertedOp = opSplit[0].Replace("+", "-") + ":" + opSplit[1];
            }
            else
            {
                if (opSplit[0] == "-")
                {
                    revertedOp = opSplit[0].Replace("-", "+") + ":" + opSplit[1];
                }
                else
                {
                    if (opSplit[0] == "*")
                    {
                        revertedOp = opSplit[0].Replace("*", "/") + ":" + opSplit[1];
                    }
                    else
                    {
                        if (opSplit[0] == "/")
                        {
                            revertedOp = opSplit[0].Replace("/", "*") + ":" + opSplit[1];
                        }
                        else
                        {
                            if (opSplit[0] == "*c")
                            {
                                revertedOp = opSplit[0].Replace("*c", "/f") + ":" + opSplit[1];
                            }
                            else
                            {
                                if (opSplit[0] == "*f")
                                {
                                    revertedOp = opSplit[0].Replace("*f", "/c") + ":" + opSplit[1];
                                }
                                else
                                {
                                    if (opSplit[0] == "/c")
                                    {
                                        revertedOp = opSplit[0].Replace("/c", "*f") + ":" + opSplit[1];
                                    }
                                    else
                                    {
                                        if (opSplit[0] == "/f")
                                        {
                                            revertedOp = opSplit[0].Replace("/f", "*c") + ":" + opSplit[1];
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        return revertedOp;
    }
    /// <summary>
    /// Applies "operator:operand" to an int and rounds float results with roundToInt. A string
    /// without a colon, or with an unknown operator, returns startingValue.
    /// </summary>
    public static int operate(string operationStr, int startingValue)
    {
        int finalValue = startingValue;
        float newFloat = startingValue;

        string[] opSplit = operationStr.Split(':');
        if (opSplit.Length > 1)
        {
            string operation = opSplit[0];
            // float.Parse throws if the operand is not a number, so a malformed operand stops the
            // caller.
            float operand = float.Parse(opSplit[1]);
            if (operation == "=")
            {
                finalValue = roundToInt(operand);
            }
            else
            {
                if (operation == "+")
                {
                    finalValue = roundToInt(newFloat + operand);
                }
                else
                {
                    if (operation == "-")
                    {
                        finalValue = roundToInt(newFloat - operand);
                    }
                    else
                    {
                        // "r" ignores startingValue and returns getRandomInt(0, operand).
                        if (operation == "r")
                        {
                            finalValue = getRandomInt(0, roundToInt(operand));
                        }
                        else
                        {
                            if (operation == "*")
                            {
                                finalValue = roundToInt(newFloat * operand);
                            }
                            else
                            {
                                // "%" scales by a percentage; for example, 40 with "%:150" gives
                                // 60.
                                if (operation == "%")
                                {
                                    finalValue = roundToInt((newFloat * operand) / 100);
                                }
                                else
                                {
                                    if (operation == "/")
                                    {
                                        finalValue = roundToInt(newFloat / operand);
                                    }
                                    else
                                    {
                                        if (operation == "*f")
                                        {
                                            finalValue = Mathf.FloorToInt(newFloat * operand);
                                        }
                                        else
                                        {
                                            if (operation == "*c")
                                            {
                                                finalValue = Mathf.CeilToInt(newFloat * operand);
                                            }
                                            else
                                            {
                                                if (operation == "/f")
                                                {
                                                    finalValue = Mathf.FloorToInt(newFloat / operand);
                                                }
                                                else
                                                {
                                                    if (operation == "/c")
                                                    {
                                                        finalValue = Mathf.CeilToInt(newFloat / operand);
                                                    }
                                                    else
                                                    {
                                                        // "f" and "c" are bounds, not rounding: "f" raises
                                                        // the value to at least the operand (3 with "f:5"
                                                        // gives 5), and "c" lowers it to at most the
                                                        // operand.
                                                        if (operation == "f")
                                                        {
                                                            if (newFloat < operand)
                                                            {
                                                                finalValue = roundToInt(operand);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (operation == "c")
                                                            {
                                                                if (newFloat > operand)
                                                                {
                                                                    finalValue = roundToInt(operand);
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
                        }
                    }
                }
            }
        }
        else
        {
            Logger.Log("      " + operationStr + " in operate() is missing an operator and/or operand! returning startingValue " + startingValue);
        }
        return finalValue;
    }
    /// <summary>
    /// The float form of operate, with fewer operators ("=", "+", "-", "r", "*", "/"). Each result
    /// is rounded to two decimals. A string with a colon but an unrecognized operator leaves
    /// finalValue at 0, not startingValue.
    /// </summary>
    public static float operateFloat(string operationStr, float startingValue)
    {
        float finalValue = 0;
        // decimal arithmetic keeps steps like 0.1 + 0.2 exact before the two-place rounding.
        decimal newFloat = (decimal)startingValue;

        string[] opSplit = operationStr.Split(':');
        if (opSplit.Length > 1)
        {
            string operation = opSplit[0];
            // decimal.Parse throws on a non-numeric operand.
            decimal operand = decimal.Parse(opSplit[1]);
            if (operation == "=")
            {
                finalValue = (float)operand;
            }
            else
            {
                if (operation == "+")
                {
                    newFloat = newFloat + operand;
                    // decimal.Round sends exact midpoints to the even digit by default, so 0.125
                    // rounds to 0.12.
                    finalValue = (float)decimal.Round(newFloat, 2);
                }
                else
                {
                    if (operation == "-")
                    {
                        newFloat = newFloat - operand;
                        finalValue = (float)decimal.Round(newFloat, 2);
                    }
                    else
                    {
                        if (operation == "r")
                        {
                            // "r" draws a float between 0 and the operand, then rounds it to two
                            // decimals like the other operators.
                            finalValue = UnityEngine.Random.Range(0, (float)operand);
                            finalValue = (float)decimal.Round((decimal)finalValue, 2);
                        }
                        else
                        {
                            if (operation == "*")
                            {
                                newFloat = newFloat * operand;
                                finalValue = (float)decimal.Round(newFloat, 2);
                            }
                            else
                            {
                                if (operation == "/")
                                {
                                    newFloat = newFloat / operand;
                                    finalValue = (float)decimal.Round(newFloat, 2);
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            finalValue = startingValue;
            Logger.Log("      " + operationStr + " in operate() is missing an operator and/or operand! returning startingValue " + startingValue);
        }
        return finalValue;
    }
    /// <summary>
    /// Rounds halves away from zero: add or subtract 0.5, then truncate toward zero with the cast.
    /// So 2.5 gives 3, -2.5 gives -3, 2.49 gives 2 and -2.4 gives -2.
    /// </summary>
    public static int roundToInt(float floatValue)
    {
        float posOrNeg = 0.5f;
        if( floatValue < 0)
        {
            posOrNeg = -0.5f;
        }
        return (int)(floatValue + posOrNeg);
    }
    public static int ceilToInt(float floatValue)
    {
        //Always rounds up, and acknowledges that higher negative numbers are lower, so -5.3 rounds to -6
        int roundedInt;
        // Whole numbers, including 0, are returned unchanged.
        if (floatValue < 0)
        {
            roundedInt = Mathf.FloorToInt(floatValue);
        }
        else
        {
            roundedInt = Mathf.CeilToInt(floatValue);
        }
        return roundedInt;
    }
    /// <summary>
    /// Joins the first two entries with a space and ignores any others. A null or empty list gives
    /// "", and an empty second entry returns just the first.
    /// </summary>
    public static string getNameAsString(List<string> fullName)
    {
        string nameAsStr = "";
        if (fullName != null)
        {
            if (fullName.Count > 0)
            {
                if (fullName.Count == 1)
                {
                    nameAsStr = fullName[0];
                }
                else
                {
                    if (fullName[1] == "")
                    {
                        nameAsStr = fullName[0];
                    }
                    else
                    {
                        nameAsStr = fullName[0] + " " + fullName[1];
                    }
                }
            }
        }
        return nameAsStr;
    }
    /// <summary>
    /// Changes list1 in place and returns the same list. With checkForAbsence false, every list1
    /// entry that appears in list2 is removed, duplicates included. With true, only entries present
    /// in list2 remain. For example, list1 [a,b,c,a] with list2 [a] gives [b,c] or [a,a]. If either
    /// list is empty, list1 is unchanged.
    /// </summary>
    public static List<string> cullListByList(List<string> list1, List<string> list2, bool checkForAbsence)
    {
        if (list1.Count > 0)
        {
            if (list2.Count > 0)
            {
                // Both loops run backwards, so RemoveAt(r) never shifts entries that have not been
                // checked yet.
                for (int s = list2.Count - 1; s >= 0; s--)
                {
                    for (int r = list1.Count - 1; r >= 0; r--)
                    {
                        if (list1[r] == list2[s])
                        {
                            if (!checkForAbsence)
                            {
                                list1.RemoveAt(r);
                            }
                        }
                        else
                        {
                            if (checkForAbsence && !list2.Contains(list1[r]))
                            {
                                list1.RemoveAt(r);
                            }
                        }
                    }
                }
            }
        }
        return list1;
    }
    /// <summary>
    /// Returns a new list in every case; origList is only read. A toSize at or above the count
    /// returns the full list, and a toSize of 0 or less on a non-empty list returns an empty one.
    /// </summary>
    public static List<string> cullStringListToLength(List<string> origList, int toSize, string startFrom = "end")
    {
        Logger.Log("culling string list to length " + toSize.ToString() + ", starting from the " + startFrom + ": " + concatenateStringList(origList, ","));
        List<string> culledList = new List<string>();
        int curSize = origList.Count;
        if (toSize >= curSize)
        {
            culledList = cloneStringList(origList);
        }
        else
        {
            if (toSize > 0)
            {
                culledList = cloneStringList(origList);

                int removeNum = curSize - toSize;
                for (int s = 0; s < removeNum; s++)
                {
                    int removedAt = 0;
                    // "end" drops from the back and "random" from a random index. Any other
                    // startFrom leaves removedAt at 0 and drops from the front, so
                    // ["a","b","c","d"] trimmed to 2 gives ["c","d"].
                    if(startFrom == "end")
                    {
                        removedAt = culledList.Count - 1;
                    }
                    else
                    {
                        if(startFrom == "random")
                        {
                            removedAt = getRandomInt(0, culledList.Count);
                        }
                    }
                    culledList.RemoveAt(removedAt);
                }
            }
        }
        return culledList;
    }
    /// <summary>
    /// Follows the same rules as cullListByList, but tags match when their ToString() text is
    /// equal, and list1 is changed in place.
    /// </summary>
    public static List<UnitTag> cullTagsByTags(List<UnitTag> list1, List<UnitTag> list2, bool checkForAbsence)
    {
        if (list1.Count > 0)
        {
            if (list2.Count > 0)
            {
                for (int s = list2.Count - 1; s >= 0; s--)
                {
                    for (int r = list1.Count - 1; r >= 0; r--)
                    {
                        if (list1[r].ToString() == list2[s].ToString())
                        {
                            if (!checkForAbsence)
                            {
                                list1.RemoveAt(r);
                            }
                        }
                        else
                        {
                            if (checkForAbsence && !list2.Any(t => t.ToString() == list1[r].ToString()))
                            {
                                list1.RemoveAt(r);
                            }
                        }
                    }
                }
            }
        }
        return list1;
    }
    /// <summary>
    /// Passes both bounds straight to getRandomInt.
    /// </summary>
    public static int pickRandomPos(int startingAt, int endingBefore)
    {
        return getRandomInt(startingAt, endingBefore);
    }
    /// <summary>
    /// Both bounds are inclusive, so 5 is within 5 to 5. If minimum is greater than maximum, the
    /// result is always false.
    /// </summary>
    public static bool isWithinRange(int numToCheck, int minimum, int maximum)
    {
        bool isInMinMax = false;
        if(numToCheck <= maximum && numToCheck >= minimum)
        {
            isInMinMax = true;
        }
        return isInMinMax;
    }
}
