/*
 * Parses a skill's tag string into tag objects and filters them by the type they affect and by
 * whether a target matches. Tags are separated by '/' and each tag's fields by ','. AttackTags.Add
 * appends, so repeated calls accumulate tags. Only tags whose stat Util.isStatAStringStat reports
 * as a string stat can match a target; numeric tags parse their value but never match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AttackTags
{
    private List<AttackTag> attackTags = new List<AttackTag>();
    public void Add(string stringData)
    {
        List<string> pieces = Util.splitString(stringData, '/');
        for (int i = 0; i < pieces.Count; i++)
        {
            attackTags.Add(new AttackTag(pieces[i]));
        }
    }

    /// <summary>
    /// An empty ofType accepts every tag. A null targetData skips the target test, so the result is
    /// filtered by type alone.
    /// </summary>
    public List<AttackTag> getTagsAffectingTarget(string ofType, LoadedCharacter targetData = null)
    {
        List<AttackTag> tags = new List<AttackTag>();
        if (attackTags.Count > 0)
        {
            Logger.Log("running getTagsAffectingTarget(); ofType " + ofType + ", checking " + attackTags.Count + " skillTags");
            for (int i = 0; i < attackTags.Count; i++)
            {
                Logger.Log("   attackTags[" + i + "] type: " + attackTags[i].affecting);
                if (ofType == "" || ofType == attackTags[i].affecting)
                {
                    if (targetData == null)
                    {
                        tags.Add(attackTags[i]);
                    }
                    else if (attackTags[i].affectsTarget(targetData))
                    {
                        tags.Add(attackTags[i]);
                    }
                }
            }
        }
        return tags;
    }
}

[System.Serializable]
public class AttackTag
{
    private int statValue = 0;
    private bool basedOnStringStat = false;
    private string statName = "";
    private string statValueStr = "";
    public string operation = "";
    public string affecting = "";

    /// <summary>
    /// Needs at least four comma-separated pieces, in the order stat name, value, operation,
    /// affected type. Extra pieces are ignored, and fewer leave every field empty. A numeric value
    /// that fails to parse leaves statValue at 0.
    /// </summary>
    public AttackTag(string stringData)
    {
        if (stringData != null)
        {
            List<string> pieces = Util.splitString(stringData, ',');

            if (pieces != null)
            {
                if (pieces.Count > 0 && pieces.Count > 3)
                {
                    statName = pieces[0];
                    statValueStr = pieces[1];
                    operation = pieces[2];
                    affecting = pieces[3];
                    basedOnStringStat = Util.isStatAStringStat(statName);
                    if (!basedOnStringStat)
                    {
                        int.TryParse(statValueStr, out statValue);
                    }
                }
            }
        }
        else
        {
            Logger.Log("ERROR: could not construct AttackTag, as AttackTag is null!");
        }
    }

    /// <summary>
    /// Fits only on an exact string match between the target's stat and the tag's value; numeric
    /// tags return false.
    /// </summary>
    public bool affectsTarget(LoadedCharacter targetData)
    {
        bool fits = false;
        Logger.Log("running affectsTarget() for " + targetData.getName() + "; basedOnStringStat = " + basedOnStringStat + ", statName = " + statName + ", statValueStr = " + statValueStr);
        if (basedOnStringStat == true)
        {
            if (targetData.getStringStat(statName) == statValueStr)
            {
                fits = true;
            }
        }
        return fits;
    }
}
