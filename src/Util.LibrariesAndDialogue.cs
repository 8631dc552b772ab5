/*
 * Turns lists of string-keyed dictionaries into static libraries of campaigns, AI profiles,
 * passives, species, classes, units, skills, visual effects and asset names, and answers lookups
 * against them by linear search over the stored lists. Each build or pass method replaces its
 * library wholesale, so lookups only see data once the matching build call has run, and a later
 * call discards the earlier list. A miss is reported either by null (campaigns, unit templates,
 * VFX) or by a fresh object whose name field is the sentinel "NOT FOUND" (classes, AI profiles,
 * species). The file also scales experience rewards by level difference, and it expands one
 * dialogue record into a Dialogue whose branches carry portrait, wait, stat and effect commands as
 * slash- and comma-separated action strings.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using System;

public static partial class Util
{
    /// <summary>
    /// Rebuilds campaignLibrary from scratch on every call, keeping input order and dropping
    /// placeholder entries; getCampaignInfo searches only what survives this filter.
    /// </summary>
    public static void buildCampaignLibrary(List<CampaignInfo> campaignInfos)
    {
        campaignLibrary = new List<CampaignInfo>();
        for (int a = 0; a < campaignInfos.Count; a++)
        {
            // "NOT FOUND" is the sentinel name that the class, AI profile and species lookups in
            // this file give to misses, so placeholder infos carrying it never enter the library.
            if (campaignInfos[a].campaignName != "NOT FOUND")
            {
                Logger.Log("  added to campaignLibrary: "+campaignInfos[a].campaignName+". " + campaignInfos[a].description);
                campaignLibrary.Add(campaignInfos[a]);
            }
        }
        Logger.Log("   created campaignLibrary with " + campaignLibrary.Count + " valid entries out of " + campaignInfos.Count + " campaignInfos");
    }
    /// <summary>
    /// Matches on campaignID rather than campaignName and returns the first hit. It returns null
    /// when nothing matches or the library is empty. The returned object is the library's own
    /// instance, so changes to it show up in later lookups.
    /// </summary>
    public static CampaignInfo getCampaignInfo(string forCampaign)
    {
        CampaignInfo outputInfo = null;
        Logger.Log("finding CampaignInfo for "+forCampaign+" out of campaignLibrary with "+campaignLibrary.Count+" entries");
        for (int a = 0; a < campaignLibrary.Count; a++)
        {
            if (campaignLibrary[a].campaignID == forCampaign)
            {
                Logger.Log("   ...MATCH FOUND!");
                outputInfo = campaignLibrary[a];
                break;
            }
        }
        return outputInfo;
    }
    /// <summary>
    /// Builds one AIValues per dictionary, in input order, replacing aiProfilesLibrary. Keys not
    /// listed below are ignored, and an absent key leaves whatever value a new AIValues already
    /// holds. Several data keys map to fields with different names, for example "patience" fills
    /// longRangeGate and "itemUseReluctance" fills itemUseGate, so search by the key string when
    /// tracing a value.
    /// </summary>
    public static void convertDictionariesToAIProfiles(List<Dictionary<string, string>> profileDictionaries)
    {
        aiProfilesLibrary = new List<AIValues>();
        for(int a = 0; a < profileDictionaries.Count; a++)
        {
            Dictionary<string, string> currDict = profileDictionaries[a];
            AIValues newEntry = new AIValues();
            foreach(KeyValuePair<string, string> entry in currDict)
            {
                if(entry.Key.ToString() == "name")
                {
                    newEntry.profileName = entry.Value.ToString();
                }
                else if(entry.Key.ToString() == "desc")
                {
                    newEntry.description = entry.Value.ToString();
                }
                else if(entry.Key.ToString() == "aggressionWeight")
                {
                    // When the text cannot be parsed, float.TryParse writes 0 into the target
                    // field, so a malformed weight silently becomes 0 instead of keeping the
                    // default. Parsing follows the current culture's decimal separator. The same
                    // holds for every weight below.
                    float.TryParse(entry.Value.ToString(), out newEntry.aggressionMultiplier);
                }
                else if(entry.Key.ToString() == "defenseWeight")
                {
                    float.TryParse(entry.Value.ToString(), out newEntry.defenseConstant);
                }
                else if(entry.Key.ToString() == "imminentDangerWeight")
                {
                    float.TryParse(entry.Value.ToString(), out newEntry.dangerConstant);
                }
                else if(entry.Key.ToString() == "healingWeight")
                {
                    float.TryParse(entry.Value.ToString(), out newEntry.healingConstant);
                }
                else if(entry.Key.ToString() == "energyRecoverWeight")
                {
                    float.TryParse(entry.Value.ToString(), out newEntry.energyConstant);
                }
                else if(entry.Key.ToString() == "greedWeight")
                {
                    float.TryParse(entry.Value.ToString(), out newEntry.greedConstant);
                }
                else if(entry.Key.ToString() == "accuracyWeight")
                {
                    float.TryParse(entry.Value.ToString(), out newEntry.accuracyConstant);
                }
                else if(entry.Key.ToString() == "envDamageWeight")
                {
                    float.TryParse(entry.Value.ToString(), out newEntry.envDamageConstant);
                }
                else if(entry.Key.ToString() == "skillCostWeight")
                {
                    float.TryParse(entry.Value.ToString(), out newEntry.costConstant);
                }
                else if(entry.Key.ToString() == "counterAttackWeight")
                {
                    float.TryParse(entry.Value.ToString(), out newEntry.counterConstant);
                }
                else if(entry.Key.ToString() == "lethalCounterWeight")
                {
                    float.TryParse(entry.Value.ToString(), out newEntry.lethalCounterConstant);
                }
                else if(entry.Key.ToString() == "whatCountsAsLowHealth")
                {
                    float.TryParse(entry.Value.ToString(), out newEntry.lowHealthProportion);
                }
                else if(entry.Key.ToString() == "enemyHealerPriority")
                {
                    float.TryParse(entry.Value.ToString(), out newEntry.healerMultiplier);
                }
                else if(entry.Key.ToString() == "enemyProtectedPriority")
                {
                    float.TryParse(entry.Value.ToString(), out newEntry.protectedMultiplier);
                }
                else if(entry.Key.ToString() == "grabSackPriority")
                {
                    float.TryParse(entry.Value.ToString(), out newEntry.grabSackConstant);
                }
                else if(entry.Key.ToString() == "itemUseReluctance")
                {
                    float.TryParse(entry.Value.ToString(), out newEntry.itemUseGate);
                }
                else if(entry.Key.ToString() == "patience")
                {
                    float.TryParse(entry.Value.ToString(), out newEntry.longRangeGate);
                }
                else if(entry.Key.ToString() == "unpredictability")
                {
                    float.TryParse(entry.Value.ToString(), out newEntry.unpredictabilityConstant);
                }

            }
            // Every dictionary yields an entry even without a "name" key; such an entry keeps its
            // default profileName and still shows up in getAIProfileNames.
            aiProfilesLibrary.Add(newEntry);
        }
    }
    /// <summary>
    /// Builds one Passive per dictionary into a new passivesLibrary, in input order. Plain text
    /// keys are copied as is. "range" and "reqDist" go through intRng.Parse, and "targetsAllies"
    /// and "fromAllies" go through stringToBool. "reqStats" and "statMods" are unpacked from
    /// slash-separated groups. Unknown keys are ignored.
    /// </summary>
    public static void convertDictionariesToPassivesList(List<Dictionary<string, string>> passiveDictionaries)
    {
        passivesLibrary = new List<Passive>();
        for (int a = 0; a < passiveDictionaries.Count; a++)
        {
            Dictionary<string, string> currDict = passiveDictionaries[a];
            Passive newEntry = new Passive();
            foreach (KeyValuePair<string, string> entry in currDict)
            {
                if (entry.Key.ToString() == "name")
                {
                    newEntry.name = entry.Value.ToString();
                }
                else if(entry.Key.ToString() == "category")
                {
                    newEntry.category = entry.Value.ToString();
                }
                else if (entry.Key.ToString() == "img")
                {
                    newEntry.image = entry.Value.ToString();
                }
                else if (entry.Key.ToString() == "range")
                {
                    // A fresh intRng is created before Parse, so each passive gets its own range
                    // object filled from the text.
                    newEntry.withinRange = new intRng(0, 0);
                    newEntry.withinRange.Parse(entry.Value.ToString());
                }
                else if (entry.Key.ToString() == "targetsAllies")
                {
                    newEntry.targetsAllies = stringToBool(entry.Value.ToString(), false);
                }
                else if (entry.Key.ToString() == "reqDist")
                {
                    newEntry.requiredDistance = new intRng(0, 0);
                    newEntry.requiredDistance.Parse(entry.Value.ToString());
                }
                else if (entry.Key.ToString() == "fromAllies")
                {
                    newEntry.fromAllies = stringToBool(entry.Value.ToString(), false);
                }
                else if (entry.Key.ToString() == "reqStats")
                {
                    // reqStats is a slash-separated list of comma-separated groups. For example,
                    // "a,b/c" becomes two lists, [a, b] and [c], appended to requiredStats in that
                    // order.
                    List<string> reqSplitup = splitString(entry.Value.ToString(), '/');
                    for (int i = 0; i < reqSplitup.Count; i++)
                    {
                        List<string> innerSplit = splitString(reqSplitup[i], ',');
                        newEntry.requiredStats.Add(innerSplit);
                    }
                }
                else if (entry.Key.ToString() == "affectsType")
                {
                    newEntry.affectsType = entry.Value.ToString();
                }
                else if (entry.Key.ToString() == "affectsName")
                {
                    newEntry.affectsName = entry.Value.ToString();
                }
                else if(entry.Key.ToString() == "costMod")
                {
                    newEntry.costMod = entry.Value.ToString();
                }
                else if(entry.Key.ToString() == "rngMod")
                {
                    newEntry.rangeMod = entry.Value.ToString();
                }
                else if(entry.Key.ToString() == "powMod")
                {
                    newEntry.powerMod = entry.Value.ToString();
                }
                else if(entry.Key.ToString() == "addSFX")
                {

                }
                else if (entry.Key.ToString() == "statMods")
                {
                    List<string> statSplitup = splitString(entry.Value.ToString(), '/');
                    for(int i = 0; i < statSplitup.Count; i++)
                    {
                        // Each slash-separated piece is split by splitStringInTwo. The first part
                        // becomes the modifier key and the second its value, and a piece that
                        // yields fewer than two parts is skipped.
                        List<string> innerSplit = splitStringInTwo(statSplitup[i], ',');
                        if(innerSplit.Count > 1)
                        {
                            newEntry.statModifiers.Add(innerSplit[0], innerSplit[1]);
                        }
                    }
                }
                else if (entry.Key.ToString() == "desc")
                {
                    newEntry.description = entry.Value.ToString();
                }
            }
            passivesLibrary.Add(newEntry);
        }
    }
    //------- SPECIES/RACES LIBRARY --------
    public static void convertDictionariesToSpecies(List<Dictionary<string, string>> listOfDictionaries)
    {
        speciesLibrary = new List<Species>();
        for (int a = 0; a < listOfDictionaries.Count; a++)
        {
            Dictionary<string, string> currDict = listOfDictionaries[a];
            Species newEntry = new Species();
            newEntry.Parse(currDict);
            speciesLibrary.Add(newEntry);
        }
    }
    //---- char classes library ------
    public static void convertDictionariesToCharClasses(List<Dictionary<string, string>> listOfDictionaries)
    {
        classesLibrary = new List<CharClass>();
        allClasses = new List<string>();
        for(int a = 0; a < listOfDictionaries.Count; a++)
        {
            Dictionary<string, string> currDict = listOfDictionaries[a];
            CharClass newEntry = new CharClass();
            newEntry.Parse(currDict);
            classesLibrary.Add(newEntry);
            if(newEntry.name != "UNIVERSAL VALUES")
            {
                allClasses.Add(newEntry.name);
            }
        }
    }
    /// <summary>
    /// Returns a new list holding the library's own CharClass instances, in library order, minus
    /// the "UNIVERSAL VALUES" record.
    /// </summary>
    public static List<CharClass>getAllCharClasses()
    {
        List<CharClass> outputList = new List<CharClass>();
        for (int a = 0; a < classesLibrary.Count; a++)
        {
            if (classesLibrary[a].name != "UNIVERSAL VALUES")
            {
                outputList.Add(classesLibrary[a]);
            }
        }
        return outputList;
    }
    /// <summary>
    /// For the first class whose name matches, this returns what cloneCharClass produces rather
    /// than the library entry itself. On a miss it returns a new CharClass named "NOT FOUND", which
    /// callers must test for.
    /// </summary>
    public static CharClass getCharClass(string className)
    {
        CharClass charClassInstance = new CharClass();
        charClassInstance.name = "NOT FOUND";
        for (int a = 0; a < classesLibrary.Count; a++)
        {
            if (classesLibrary[a].name == className)
            {
                charClassInstance = cloneCharClass(classesLibrary[a]);
                break;
            }
        }
        return charClassInstance;
    }
    /// <summary>
    /// Unlike getCharClass, a match returns the library's own AIValues instance, so edits by the
    /// caller persist. A miss yields a new AIValues whose profileName is "NOT FOUND".
    /// </summary>
    public static AIValues getAIProfile(string profileName)
    {
        Logger.Log("running getAIProfile() for profileName " + profileName + "; aiProfilesLibrary.Count = " + aiProfilesLibrary.Count);
        AIValues returnValue = new AIValues();
        returnValue.profileName = "NOT FOUND";
        for (int a = 0; a < aiProfilesLibrary.Count; a++)
        {
            if (aiProfilesLibrary[a].profileName == profileName)
            {
                Logger.Log("   FOUND IT!");
                returnValue = aiProfilesLibrary[a];
                break;
            }
        }
        return returnValue;
    }
    /// <summary>
    /// Names come out in library order and include any duplicates, as well as the default names of
    /// entries that lacked a "name" key.
    /// </summary>
    public static List<string>getAIProfileNames()
    {
        List<string> returnValue = new List<string>();
        for(int a = 0; a < aiProfilesLibrary.Count; a++)
        {
            returnValue.Add(aiProfilesLibrary[a].profileName);
        }
        return returnValue;
    }
    /// <summary>
    /// Each tooltip is the profile name and description joined by a single "|". For example, name
    /// "Cautious" with description "Keeps distance" gives "Cautious|Keeps distance".
    /// </summary>
    public static List<string> getAIProfileTooltips()
    {
        List<string> returnValue = new List<string>();
        for (int a = 0; a < aiProfilesLibrary.Count; a++)
        {
            returnValue.Add(aiProfilesLibrary[a].profileName + "|" +aiProfilesLibrary[a].description);
        }
        return returnValue;
    }
    /// <summary>
    /// Returns the first species whose name matches, as the library instance. On a miss it logs an
    /// error and returns a new Species named "NOT FOUND".
    /// </summary>
    public static Species getSpecies(string speciesName)
    {
        Logger.Log("running getSpecies() for speciesName " + speciesName+"; speciesLibrary.Count = "+ speciesLibrary.Count);
        Species species = new Species();
        species.name = "NOT FOUND";
        for (int a = 0; a < speciesLibrary.Count; a++)
        {
            if (speciesLibrary[a].name == speciesName)
            {
                species = speciesLibrary[a];
                break;
            }
        }
        if(species.name == "NOT FOUND")
        {
            Logger.Log("ERROR: could not find species " + speciesName + " in speciesLibrary");
        }
        return species;
    }
    /// <summary>
    /// An empty species or class name counts as no restriction and is allowed. Otherwise the pair
    /// is allowed only when isStringInList finds the species name in the reqSpecies list of the
    /// class returned by getCharClass.
    /// </summary>
    public static bool isSpeciesClassComboAllowed(string speciesName, string className)
    {
        bool returnValue = false;
        if(className == "" || speciesName == "")
        {
            returnValue = true;
        }
        else
        {
            List<string> reqSpecies = getCharClass(className).reqSpecies;
            returnValue = isStringInList(reqSpecies, speciesName);
        }
        return returnValue;
    }
    /// <summary>
    /// Stores the given list reference itself, not a copy, so later changes the caller makes to
    /// that list are visible to every unit lookup.
    /// </summary>
    public static void setUnitLibrary(List<Dictionary<string, string>> unitDictionaries)
    {
        unitLibrary = unitDictionaries;
        Logger.Log("  set unitLibrary; contains " + unitLibrary.Count + " entries.");
    }
    /// <summary>
    /// Hands out the same list reference, so callers that modify it change the library.
    /// </summary>
    public static List<Dictionary<string,string>> getUnitLibrary()
    {
        return unitLibrary;
    }
    /// <summary>
    /// Searches in two passes. The first matches the "loadID" key exactly; entries without that key
    /// are skipped because TryGetValue leaves entryID null. If that fails, an error is logged and a
    /// second pass compares loadID with each entry's "name". The first match is returned through
    /// cloneDictionaryStringString rather than as the stored dictionary, and null means neither
    /// pass found it.
    /// </summary>
    public static Dictionary<string, string> getUnitTemplateFromLibrary(string loadID)
    {
        Dictionary<string, string> unitTemplate = null;
        for (int a = 0; a < unitLibrary.Count; a++) 
        {
            string entryID;
            unitLibrary[a].TryGetValue("loadID", out entryID);
            if(entryID != null && entryID == loadID)
            {
                unitTemplate = cloneDictionaryStringString(unitLibrary[a]);
                break;
            }
        }
        if(unitTemplate == null)
        {
            Logger.Log("ERROR: could not find unit with loadID " + loadID + " in unitLibrary out of "+unitLibrary.Count+" entries! trying a name match instead...");
            // When the requested ID contains no slash, slashes in stored names are turned into
            // spaces before comparing, so the name "Knight/Captain" matches loadID "Knight
            // Captain". An ID that does contain a slash is compared against names unchanged.
            bool lookForSlash = false;
            if(!loadID.Contains("/"))
            {
                lookForSlash = true;
            }
            for (int a = 0; a < unitLibrary.Count; a++)
            {
                string entryID;
                unitLibrary[a].TryGetValue("name", out entryID);
                if (entryID != null)
                {
                    if(lookForSlash)
                    {
                        entryID = entryID.Replace("/", " ");
                    }
                    if (entryID == loadID)
                    {
                        unitTemplate = cloneDictionaryStringString(unitLibrary[a]);
                        break;
                    }
                }
            }
        }
        return unitTemplate;
    }
    /// <summary>
    /// Only the "loadID" match is used here, with no name fallback. The first entry with a matching
    /// loadID ends the search either way. The result is that entry's attribute value, or an empty
    /// string when the attribute is missing or no entry matches, so callers cannot tell those cases
    /// apart.
    /// </summary>
    public static string getUnitTemplateProperty(string loadID, string attributeName)
    {
        string returnValue = "";
        for (int a = 0; a < unitLibrary.Count; a++)
        {
            string entryID;
            unitLibrary[a].TryGetValue("loadID", out entryID);
            if (entryID != null && entryID == loadID)
            {
                if(unitLibrary[a].ContainsKey(attributeName))
                {
                    returnValue = unitLibrary[a][attributeName].ToString();
                }
                else
                {
                    break;
                }
                
                break;
            }
        }
        return returnValue;
    }
    //--------SKILL LIBRARY ------
    public static void convertDictionariesToSkillList(List<Dictionary<string, string>> skillDictionaries)
    {
        skillLibrary = new List<Attack>();
        for (int a = 0; a < skillDictionaries.Count; a++)
        {
            Dictionary<string, string> currDict = skillDictionaries[a];
            Attack newEntry = new Attack(null);
            newEntry.skillID = a;
            foreach (KeyValuePair<string, string> entry in currDict)
            {
                if (entry.Key.ToString() == "name")
                {
                    newEntry.skillName = entry.Value.ToString();
                }
                else if (entry.Key.ToString() == "img")
                {
                    newEntry.image = entry.Value.ToString();
                }
                else if (entry.Key.ToString() == "anim")
                {
                    newEntry.animName = entry.Value.ToString();
                }
                else if (entry.Key.ToString() == "element")
                {
                    newEntry.element = entry.Value.ToString();
                }
                else if (entry.Key.ToString() == "affects")
                {
                    newEntry.affects = entry.Value.ToString();
                }
                else if (entry.Key.ToString() == "dependsUpon")
                {
                    newEntry.dependsUpon = entry.Value.ToString();
                }
                else if (entry.Key.ToString() == "classReq")
                {
                    newEntry.classReq = entry.Value.ToString();
                }
                else if (entry.Key.ToString() == "raceReq")
                {
                    newEntry.raceReq = entry.Value.ToString();
                }
                else if (entry.Key.ToString() == "cost")
                {
                    newEntry.cost = int.Parse(entry.Value.ToString());
                }
                else if (entry.Key.ToString() == "minRange")
                {
                    newEntry.minRange = int.Parse(entry.Value.ToString());
                }
                else if (entry.Key.ToString() == "maxRange")
                {
                    newEntry.maxRange = int.Parse(entry.Value.ToString());
                }
                else if (entry.Key.ToString() == "targeting")
                {
                    newEntry.targeting = entry.Value.ToString();
                }
                else if (entry.Key.ToString() == "AOE")
                {
                    newEntry.reticlePattern = entry.Value.ToString();
                }
                else if (entry.Key.ToString() == "strDmgFactor")
                {
                    newEntry.strengthDmgFactor = float.Parse(entry.Value.ToString());
                }
                else if (entry.Key.ToString() == "psyDmgFactor")
                {
                    newEntry.psyDmgFactor = float.Parse(entry.Value.ToString());
                }
                else if (entry.Key.ToString() == "backstabFactor")
                {
                    newEntry.backstabMultiplier = float.Parse(entry.Value.ToString());
                }
                else if (entry.Key.ToString() == "sidestabFactor")
                {
                    newEntry.sidestabMultiplier = float.Parse(entry.Value.ToString());
                }
                else if (entry.Key.ToString() == "selfHealFactor")
                {
                    newEntry.selfHeal = float.Parse(entry.Value.ToString());
                }
                else if (entry.Key.ToString() == "selfFocusFactor")
                {
                    newEntry.selfFocus = float.Parse(entry.Value.ToString());
                }
                else if (entry.Key.ToString() == "skillTags")
                {
                    // Dictionary keys are unique, so this adds the whole "skillTags" text as a
                    // single tag; it is not split here.
                    newEntry.skillTags.Add(entry.Value.ToString());
                }
                else if (entry.Key.ToString() == "accMod")
                {
                    newEntry.accuracyModifier = int.Parse(entry.Value.ToString());
                }
                else if (entry.Key.ToString() == "numOfHits")
                {
                    newEntry.numOfHits = int.Parse(entry.Value.ToString());
                }
                else if (entry.Key.ToString() == "knockback")
                {
                    newEntry.knockback = int.Parse(entry.Value.ToString());
                }
                else if (entry.Key.ToString() == "runsScripts")
                {
                    string runScrStr = entry.Value.ToString();
                    // The value is split on "/" and the resulting parts become the runsScripts
                    // list.
                    newEntry.runsScripts = splitString(runScrStr, '/');
                }
                else if (entry.Key.ToString() == "statFX")
                {
                    string statFXstr = entry.Value.ToString();
                    // convertStringToStatusEffects decodes the string, and its result replaces
                    // whatever statusEffects list the Attack held.
                    newEntry.statusEffects = convertStringToStatusEffects(statFXstr);
                }
                else if (entry.Key.ToString() == "stopsCounters")
                {
                    newEntry.stopsCounters = stringToBool(entry.Value.ToString(), false);
                }
                else if (entry.Key.ToString() == "creates")
                {
                    // Both "creates" and "moveType" write extraData, so when one dictionary has
                    // both, the one enumerated later wins.
                    newEntry.extraData = entry.Value.ToString();
                }
                else if (entry.Key.ToString() == "afterAtk")
                {
                    newEntry.afterAttack = entry.Value.ToString();
                }
                else if (entry.Key.ToString() == "moveType")
                {
                    newEntry.extraData = entry.Value.ToString();
                }
                else if (entry.Key.ToString() == "particles")
                {
                    newEntry.particles = entry.Value.ToString();
                }
                else if (entry.Key.ToString() == "knockbackTiming")
                {
                    newEntry.knockbackTiming = float.Parse(entry.Value.ToString());
                }
                else if (entry.Key.ToString() == "impactTiming")
                {
                    newEntry.impactTiming = float.Parse(entry.Value.ToString());
                }
                else if (entry.Key.ToString() == "soundAndFX")
                {
                    newEntry.soundAndFXString = entry.Value.ToString();
                }
                else if (entry.Key.ToString() == "shkMag")
                {
                    newEntry.shakeMagnitude = float.Parse(entry.Value.ToString());
                }
                else if (entry.Key.ToString() == "shkDur")
                {
                    newEntry.shakeDuration = float.Parse(entry.Value.ToString());
                }
                else if (entry.Key.ToString() == "desc")
                {
                    newEntry.description = entry.Value.ToString();
                }
            }
            // processData runs only after every key of this dictionary has been applied, so
            // whatever it works out from the fields sees the complete skill.
            newEntry.processData();
            skillLibrary.Add(newEntry);
        }

    }
    /// <summary>
    /// Keeps the caller's list reference as the VFX library without copying or checking it.
    /// </summary>
    public static void passVisualEffects(List<Dictionary<string, string>> visualEffectsList)
    {
        vfxLibrary = visualEffectsList;
    }
    /// <summary>
    /// Returns the first stored dictionary whose "name" equals effectName, as the stored instance
    /// itself, or null when none match.
    /// </summary>
    public static Dictionary<string, string> getVFX(string effectName)
    {
        Dictionary<string, string> returnSkill = null;
        for(int a = 0; a <vfxLibrary.Count; a++)
        {
            // ContainsKey is tested first, so entries lacking "name" are skipped before the
            // indexer is read.
            if(vfxLibrary[a].ContainsKey("name") && vfxLibrary[a]["name"] == effectName)
            {
                returnSkill = vfxLibrary[a];
                break;
            }
        }
        return returnSkill;
    }
    /// <summary>
    /// Keeps the caller's list reference as the asset library.
    /// </summary>
    public static void passAssetNames(List<Dictionary<string, string>> assetNamesList)
    {
        assetLibrary = assetNamesList;
    }
    /// <summary>
    /// An empty ofType returns the names of all entries; otherwise only entries with a "type" key
    /// equal to ofType are included.
    /// </summary>
    public static List<string> getAssetNames(string ofType)
    {
        List<string> assetNames = new List<string>();
        for(int a = 0; a < assetLibrary.Count; a++)
        {
            // Because ofType == "" short-circuits the inner test, the "type" indexer is never read
            // when not filtering. When filtering, the ContainsKey check keeps it from being read
            // on entries without that key.
            if(assetLibrary[a].ContainsKey("type") || ofType == "")
            {
                if(ofType == "" || assetLibrary[a]["type"] == ofType)
                {
                    assetNames.Add(assetLibrary[a]["name"]);
                }
            }
        }
        return assetNames;
    }
    /// <summary>
    /// Scales base experience by 10 percentage points per level of difference between the unit's
    /// combined level (currLvl plus promotedLvl) and targetLvl, clamped to 10 through 290 percent.
    /// For example, baseExp 50, currLvl 5, promotedLvl 0 and targetLvl 8 give deltaLvl -3, which
    /// yields 130 percent and 50*130/100 = 65.
    /// </summary>
    public static int scaleExp(int baseExp, int currLvl, int promotedLvl, int targetLvl)
    {
        int unitSourceLvl = (currLvl + promotedLvl);
        int scalingPercent = 100;
        int deltaLvl = unitSourceLvl - targetLvl;
        scalingPercent -= (deltaLvl*10);
        // A unit 9 or more levels above the target is held at 10 percent, and one 19 or more
        // levels below is held at 290 percent.
        if(scalingPercent < 10)
        {
            scalingPercent = 10;
        }
        else if(scalingPercent > 290)
        {
            scalingPercent = 290;
        }
        // baseExp * scalingPercent / 100 is integer arithmetic, so the division truncates before
        // roundToInt sees it. For example, 15 at 130 percent gives 1950/100 = 19, not 19.5
        // rounded.
        int outputExp = roundToInt(baseExp * (scalingPercent) / 100);
        return outputExp;
    }
    /// <summary>
    /// Expands one dialogue record into a Dialogue with one DialogueBranch per "|"-separated
    /// segment of its "txt" value, in text order. Every branch clears portraits and adds the
    /// speaker portrait; when "n" is above 1, a second portrait for unit2 is placed on the opposite
    /// side. Only the last branch carries the stat changes named by the mor, fam, frnd, rom, xp, hp
    /// and en keys, emitted after a wait action. A unit2 that is null or of category "Player" gets
    /// no portrait or stat action of its own.
    /// </summary>
    public static Dialogue convertDictionaryToDialogue(LoadedCharacter unitData, Dictionary<string, string> lineDictionary, LoadedCharacter unit2Data, string leftOrRight, string specificPortrait, bool endConvAtConclusion = false, bool startsWithNarration = true)
    {
        Logger.Log("running convertDictionaryToDialogue() in Util! lineDictionary = " + lineDictionary);
        Dialogue returnValue = new Dialogue();
        string dialogueType = "";
        // TryGetValue leaves dialogueType null when "type" is absent, so the record is expected to
        // carry "type", since it is later read with Contains.
        lineDictionary.TryGetValue("type", out dialogueType);
        string dialogueTextStr = "";
        lineDictionary.TryGetValue("txt", out dialogueTextStr);
        int numOfSpeakers = 1;
        string numOfSpeakersStr = "";
        lineDictionary.TryGetValue("n", out numOfSpeakersStr);
        // When "n" is missing or not a number, int.TryParse overwrites the default 1 with 0. That
        // 0 still acts as one speaker, because only values above 1 add the second portrait.
        int.TryParse(numOfSpeakersStr, out numOfSpeakers);
        Logger.Log("   dialogueType = "+dialogueType+"; dialogueTextStr = "+dialogueTextStr);
        // Each "|"-separated segment becomes its own branch; for example, "Hi.|Ready?" gives two
        // branches.
        List<string> dialogueLines = splitString(dialogueTextStr, '|');
        string characterName = unitData.getName();
        string unit2CharacterName = null;
        // unit2CharacterName stays null for a null or "Player" unit2. Every unit-2 stat action
        // below checks it, so those actions are dropped in that case.
        if(unit2Data != null && unit2Data.category != "Player")
        {
            unit2CharacterName = unit2Data.getName();
        }
        string faceStr = null;
        lineDictionary.TryGetValue("face", out faceStr);
        string face2Str = null;
        lineDictionary.TryGetValue("face2", out face2Str);
        for (int i = 0; i < dialogueLines.Count; i++)
        {
            DialogueBranch newBranch = new DialogueBranch();
            newBranch.text = dialogueLines[i];
            // When startsWithNarration is set, the first segment is narration with an empty
            // speaker name. The exception is "Approach 2" dialogues, where the unit speaks from
            // the first line.
            if(startsWithNarration && i == 0 && dialogueType != "Approach 2")
            {
                newBranch.speakerName = "";
            }
            else
            {
                newBranch.speakerName = characterName;
            }
            // Every branch begins its action list with ClearPortraits, ahead of the portrait
            // actions added below.
            newBranch.actions.Add("ClearPortraits");
            // The default is the speaker-portrait command on the requested side. When
            // specificPortrait is given, it either swaps this for an explicit AddPortrait of name,
            // name, side and color, or removes it.
            string portraitAction = "AddSpeakerPortrait/" + leftOrRight;
            string portraitName = characterName;
            if(specificPortrait != null)
            {
                // "unit2" with a Player-category unit2 keeps the default speaker portrait, because
                // the inner test fails and nothing replaces it. With a null unit2, the request
                // falls through to unit 1's explicit portrait below.
                if(specificPortrait == "unit2" && unit2Data != null)
                {
                    if(unit2Data.category != "Player")
                    {
                        portraitName = unit2Data.getName();
                        string portraitColor = unit2Data.color;
                        portraitAction = "AddPortrait/" + portraitName + "," + portraitName + "," + leftOrRight + "," + portraitColor;
                    }
                    
                }
                else if(unitData.charName != null && unitData.color != null)
                {
                    portraitName = unitData.getName();
                    string portraitColor = unitData.color;
                    portraitAction = "AddPortrait/" + portraitName + "," + portraitName + "," + leftOrRight + "," + portraitColor;
                }
                else
                {
                    // Without a charName and color for unit 1, no portrait action is added to this
                    // branch at all.
                    portraitAction = null;
                }
            }

            string portraitAction2 = null;
            if(numOfSpeakers > 1)
            {
                if(unit2Data != null && unit2Data.category != "Player")
                {
                    // The second speaker's portrait takes unit2's color and goes on the side
                    // getOppositeFacing returns for leftOrRight; it never slides in.
                    portraitAction2 = "AddPortrait/" + unit2Data.getName() + "," + unit2Data.getName() + "," + getOppositeFacing(leftOrRight) + "," + unit2Data.color;
                }  
            }

            if (portraitAction != null)
            {
                if(faceStr != null)
                {
                    // The expression from "face" is appended as one more comma field after the
                    // color or side.
                    portraitAction = portraitAction + "," + faceStr;
                }
                Logger.Log("   portraitAction = " + portraitAction);

                bool slideIn = false;
                // Any type containing "Approach" makes the portrait slide in. An empty face field
                // is inserted when none was given, so the two trailing numbers stay in the same
                // slot; for example, "AddSpeakerPortrait/Left" becomes
                // "AddSpeakerPortrait/Left,,-5,0". A MovePortrait action for portraitName then
                // follows.
                if (dialogueType.Contains("Approach"))
                {
                    slideIn = true;
                    if(faceStr == null)
                    {
                        portraitAction = portraitAction + ",";
                    }
                    portraitAction = portraitAction + ",-5,0";
                }
                newBranch.actions.Add(portraitAction);
                if(slideIn)
                {
                    newBranch.actions.Add("MovePortrait/" + portraitName + ",0,0,100");
                }
            }
            if (portraitAction2 != null)
            {
                if(face2Str != null)
                {
                    portraitAction2 = portraitAction2 + "," + face2Str;
                }
                Logger.Log("   portraitAction2 = " + portraitAction2);
                newBranch.actions.Add(portraitAction2);
            }
            // Every line except the last advances with NextBranch. The last line ends the
            // conversation only when endConvAtConclusion is set; otherwise it also uses
            // NextBranch.
            if (i < dialogueLines.Count - 1)
            {
                newBranch.replies.Add(".../NextBranch");
            }
            else
            {
                if(!endConvAtConclusion)
                {
                    newBranch.replies.Add(".../NextBranch");
                }
                else
                {
                    newBranch.replies.Add(".../EndConv");
                }
            };

            if (i == dialogueLines.Count-1) //if it's the last line, add in actions to modify stats
            {
                // Stat keys are read only while building the last branch, so their changes are
                // emitted once per dialogue record no matter how many lines it has.
                string statStr = "";
                int morChg1 = 0, morChg2 = 0, famChg1 = 0, famChg2 = 0, frndChg1 = 0, frndChg2 = 0, romChg1 = 0, romChg2 = 0, xpChg1 = 0, xpChg2 = 0, hpChg1 = 0, hpChg2 = 0, enChg1 = 0, enChg2 = 0;
                List<string> extraSoundEffects = new List<string>();
                if(lineDictionary.ContainsKey("mor1"))
                {
                    lineDictionary.TryGetValue("mor1", out statStr);
                    // int.Parse throws on a malformed value rather than skipping it, so each stat
                    // key present must hold an integer.
                    morChg1 = int.Parse(statStr);
                }
                if(lineDictionary.ContainsKey("mor2"))
                {
                    lineDictionary.TryGetValue("mor2", out statStr);
                    morChg2 = int.Parse(statStr);
                }
                if(lineDictionary.ContainsKey("fam1"))
                {
                    lineDictionary.TryGetValue("fam1", out statStr);
                    famChg1 = int.Parse(statStr);
                }
                if(lineDictionary.ContainsKey("fam2"))
                {
                    lineDictionary.TryGetValue("fam2", out statStr);
                    famChg2 = int.Parse(statStr);
                }
                if(lineDictionary.ContainsKey("frnd1"))
                {
                    lineDictionary.TryGetValue("frnd1", out statStr);
                    frndChg1 = int.Parse(statStr);
                }
                if(lineDictionary.ContainsKey("frnd2"))
                {
                    lineDictionary.TryGetValue("frnd2", out statStr);
                    frndChg2 = int.Parse(statStr);
                }
                if (lineDictionary.ContainsKey("rom1"))
                {
                    lineDictionary.TryGetValue("rom1", out statStr);
                    romChg1 = int.Parse(statStr);
                }
                if (lineDictionary.ContainsKey("rom2"))
                {
                    lineDictionary.TryGetValue("rom2", out statStr);
                    romChg2 = int.Parse(statStr);
                }
                if (lineDictionary.ContainsKey("xp1"))
                {
                    lineDictionary.TryGetValue("xp1", out statStr);
                    xpChg1 = int.Parse(statStr);
                }
                if (lineDictionary.ContainsKey("xp2"))
                {
                    lineDictionary.TryGetValue("xp2", out statStr);
                    xpChg2 = int.Parse(statStr);
                }
                if (lineDictionary.ContainsKey("hp1"))
                {
                    lineDictionary.TryGetValue("hp1", out statStr);
                    // hp and en values are fractions of the unit's Health or Energy stat. For
                    // example, "-0.25" against Health 40 rounds to -10, which the flip below turns
                    // into Damage +:10.
                    hpChg1 = roundToInt(float.Parse(statStr) * unitData.stats["Health"]);
                    //damage is usually indicated as a negative value, so flip it
                    hpChg1 = hpChg1*-1;
                }
                // hp2 and en2 need unit2Data to compute against. A value computed for a Player
                // unit2 is still dropped later, because its SetStat needs unit2CharacterName.
                if (lineDictionary.ContainsKey("hp2") && unit2Data != null) 
            {
                    lineDictionary.TryGetValue("hp2", out statStr);
                    hpChg2 = roundToInt(float.Parse(statStr) * unit2Data.stats["Health"]);
                    hpChg2 = hpChg2 * -1;
                }
                if (lineDictionary.ContainsKey("en1"))
                {
                    lineDictionary.TryGetValue("en1", out statStr);
                    enChg1 = roundToInt(float.Parse(statStr) * unitData.stats["Energy"]);
                    enChg1 = enChg1 * -1;
                }
                if (lineDictionary.ContainsKey("en2") && unit2Data != null)
                {
                    lineDictionary.TryGetValue("en2", out statStr);
                    enChg2 = roundToInt(float.Parse(statStr) * unit2Data.stats["Energy"]);
                    enChg2 = enChg2 * -1;
                }
                // The wait action is added before any SetStat or effect action, so in list order
                // the stat changes come after it. Outside the "Battle" scene, Wait/0.5 follows it.
                if(getUnityScene() == "Battle")
                {
                    newBranch.actions.Add("WaitForPostDialogue/");
                }
                else
                {
                    newBranch.actions.Add("WaitForDialogue/");
                    newBranch.actions.Add("Wait/0.5");
                }
                // Morale for unit 1 needs no second unit, unlike the relationship stats below.
                if (morChg1 != 0)
                {
                    Logger.Log("   creating SetStat action to adjust unit 1's morale by "+morChg1);
                    newBranch.actions.Add("SetStat/"+characterName+",Morale,+:"+morChg1);
                }
                if(morChg2 != 0 && unit2CharacterName != null)
                {
                    Logger.Log("   creating SetStat action to adjust unit 2's morale by " + morChg2);
                    newBranch.actions.Add("SetStat/" + unit2CharacterName + ",Morale,+:" + morChg2);
                }
                if(famChg1 != 0 && unit2CharacterName != null)
                {
                    // Relationship stats are named per partner, as "Familiarity <other name>", so
                    // each direction is set separately. Only a positive familiarity change adds
                    // particles, floating text and a sound tag; a negative one just sets the stat.
                    newBranch.actions.Add("SetStat/" + characterName + ",Familiarity " + unit2CharacterName + ",+:" + famChg1);
                    if (famChg1 > 0)
                    {
                        newBranch.actions.Add("PortraitParticles/" + characterName + ",Exclamations");
                        newBranch.actions.Add("SpawnFloatingText/+ Familiarity," + characterName + ",white");
                        extraSoundEffects.Add("Exclamations");
                    }
                }
                if (famChg2 != 0 && unit2CharacterName != null)
                {
                    newBranch.actions.Add("SetStat/" + unit2CharacterName + ",Familiarity " + characterName + ",+:" + famChg2);
                    if (famChg2 > 0)
                    {
                        newBranch.actions.Add("PortraitParticles/" + unit2CharacterName + ",Exclamations");
                        newBranch.actions.Add("SpawnFloatingText/+ Familiarity," + unit2CharacterName + ",white");
                        extraSoundEffects.Add("Exclamations");
                    }
                }
                if (frndChg1 != 0 && unit2CharacterName != null)
                {
                    // Friendship shows Sparkles and yellow text when it rises and HeartsDrop with
                    // red text when it falls. The particle name is recorded for the single sound
                    // chosen later.
                    newBranch.actions.Add("SetStat/" + characterName + ",Friendship " + unit2CharacterName + ",+:" + frndChg1);
                    if (frndChg1 > 0)
                    {
                        newBranch.actions.Add("PortraitParticles/" + characterName + ",Sparkles");
                        newBranch.actions.Add("SpawnFloatingText/+ Friendship," + characterName + ",yellow");
                        extraSoundEffects.Add("Sparkles");
                    }
                    else if (frndChg1 < 0)
                    {
                        newBranch.actions.Add("PortraitParticles/" + characterName + ",HeartsDrop");
                        newBranch.actions.Add("SpawnFloatingText/- Friendship," + characterName + ",red");
                        extraSoundEffects.Add("HeartsDrop");
                    }
                }
                if (frndChg2 != 0 && unit2CharacterName != null)
                {
                    newBranch.actions.Add("SetStat/" + unit2CharacterName + ",Friendship " + characterName + ",+:" + frndChg2);
                    if (frndChg2 > 0)
                    {
                        newBranch.actions.Add("PortraitParticles/" + unit2CharacterName + ",Sparkles");
                        newBranch.actions.Add("SpawnFloatingText/+ Friendship," + unit2CharacterName + ",yellow");
                        extraSoundEffects.Add("Sparkles");
                    }
                    else if (frndChg2 < 0)
                    {
                        newBranch.actions.Add("PortraitParticles/" + unit2CharacterName + ",HeartsDrop");
                        newBranch.actions.Add("SpawnFloatingText/- Friendship," + unit2CharacterName + ",red");
                        extraSoundEffects.Add("HeartsDrop");
                    }
                }
                if (romChg1 != 0 && unit2CharacterName != null)
                {
                    // Romance uses Heart with pink text for a gain and HeartsDrop with red text
                    // for a loss, mirroring friendship.
                    newBranch.actions.Add("SetStat/" + characterName + ",Romance " + unit2CharacterName + ",+:" + romChg1);
                    if (romChg1 > 0)
                    {
                        newBranch.actions.Add("PortraitParticles/" + characterName + ",Heart");
                        newBranch.actions.Add("SpawnFloatingText/+ Romance," + characterName + ",pink");
                        extraSoundEffects.Add("Heart");
                    }
                    else if (romChg1 < 0)
                    {
                        newBranch.actions.Add("PortraitParticles/" + characterName + ",HeartsDrop");
                        newBranch.actions.Add("SpawnFloatingText/- Romance," + characterName + ",red");
                        extraSoundEffects.Add("HeartsDrop");
                    }
                }
                if (romChg2 != 0 && unit2CharacterName != null)
                {
                    newBranch.actions.Add("SetStat/" + unit2CharacterName + ",Romance " + characterName + ",+:" + romChg2);
                    if (romChg2 > 0)
                    {
                        newBranch.actions.Add("PortraitParticles/" + unit2CharacterName + ",Heart");
                        newBranch.actions.Add("SpawnFloatingText/+ Romance," + unit2CharacterName + ",pink");
                        extraSoundEffects.Add("Heart");
                    }
                    else if (romChg2 < 0)
                    {
                        newBranch.actions.Add("PortraitParticles/" + unit2CharacterName + ",HeartsDrop");
                        newBranch.actions.Add("SpawnFloatingText/- Romance," + unit2CharacterName + ",red");
                        extraSoundEffects.Add("HeartsDrop");
                    }
                }
                //only play one sound effect for all the floating text, to avoid a wall of sound in complicated stat changes
                if (isStringInList(extraSoundEffects, "Hearts") || isStringInList(extraSoundEffects, "Exclamations"))
                {
                    // Exclamations outranks Heart, so a mix of familiarity and romance gains plays
                    // Pops alone. Sparkles on its own adds no PlaySound.
                    newBranch.actions.Add("PlaySound/Pops");
                }
                else if (isStringInList(extraSoundEffects, "Heart"))
                {
                    newBranch.actions.Add("PlaySound/Pop");
                }
                // Breaking for any drop is checked independently, so it can be added alongside
                // either pop sound.
                if (isStringInList(extraSoundEffects, "HeartsDrop"))
                {
                    newBranch.actions.Add("PlaySound/Breaking");
                }

                // Experience is only ever added; zero or negative xp values produce no action.
                if (xpChg1 > 0)
                {
                    newBranch.actions.Add("SetStat/" + characterName + ",Experience,+:" + xpChg1);
                }
                if (xpChg2 > 0 && unit2CharacterName != null)
                {
                    newBranch.actions.Add("SetStat/" + unit2CharacterName + ",Experience,+:" + xpChg2);
                }
                // Damage and Drain carry the already flipped amounts, and any nonzero value,
                // positive or negative, is emitted.
                if (hpChg1 != 0)
                {
                    newBranch.actions.Add("SetStat/" + characterName + ",Damage,+:" + hpChg1);
                }
                if (hpChg2 != 0 && unit2CharacterName != null)
                {
                    newBranch.actions.Add("SetStat/" + unit2CharacterName + ",Damage,+:" + hpChg2);
                }
                if(enChg1 != 0)
                {
                    newBranch.actions.Add("SetStat/" + characterName + ",Drain,+:" + enChg1);
                }
                if (enChg2 != 0 && unit2CharacterName != null)
                {
                    newBranch.actions.Add("SetStat/" + unit2CharacterName + ",Drain,+:" + enChg2);
                }
            }
            Logger.Log("--------- newBranch actions: "+concatenateStringList(newBranch.actions, "||", true, 0));
            // Branches are appended in text order, so branch i holds segment i of the "txt" value.
            returnValue.branches.Add(newBranch);
        }
        return returnValue;
    }
}
