/*
 * Holds the game's item templates and material table in static state and turns them into Item
 * instances. getAllItems and getAllMaterials fill that state, so they must run before any lookup;
 * nullifyItemParameters clears the templates so the next getAllItems call reloads them.
 * generateItem finds a template by name, or takes a custom one. Templates whose name holds "GEN:"
 * get a material, durability and value scaled by that material, then quality attributes from
 * pickItemAttributes, applied by modifyItemWithAttributes. Other templates are converted directly.
 * The remaining public methods filter or list the loaded templates for random drops, shops and
 * mastery lists.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ItemGen
{
    /// <summary>
    /// Template rows as string-to-string maps, read through keys such as "name", "loadID",
    /// "useableWith", "masteriesReq", "itemValue", "commonality", "category" and "baseMaterials".
    /// It stays null until getAllItems runs, and every reader checks for null before scanning it.
    /// </summary>
    private static List<Dictionary<string, string>> allItemParameters;
    /// <summary>
    /// Material rows built by getAllMaterials, in load order. getMaterial takes the first entry
    /// that accepts a category and material name, so an earlier entry wins over a later one that
    /// also matches.
    /// </summary>
    private static List<ItemMaterial> allItemMaterials;
    private static List<CharName> potentialNames;

    /// <summary>
    /// Slash-separated material names. generateItem splits this into its default material pool when
    /// no fromMaterials is given; getAllMaterials replaces it with the "mat" values of the loaded
    /// rows.
    /// </summary>
    public static string allMaterials = "Bronze/Iron/Steel/Duoterre/Leather/Boiled Leather/Ceramic/Wood";

    /// GENERAL FUNCTIONS ///

    public static void getAllItems(List<Dictionary<string, string>> _allItems, bool forceRebuild = false)
    {
        // Templates load only on the first call, after nullifyItemParameters, or when forceRebuild
        // is set; otherwise later calls keep the list already held, even if _allItems differs.
        if (areAllItemParametersNull() || forceRebuild)
        {
            if (_allItems != null)
            {
                // The list kept is the one returned by Util.cloneListDictionaryStringString, not
                // the caller's list object itself.
                allItemParameters = Util.cloneListDictionaryStringString(_allItems, null);
                Logger.Log("running getAllItems() in ItemGen; allItemParameters.Count = " + allItemParameters.Count.ToString());
            }
            else
                Logger.Log("ERROR: running getAllItems() in ItemGen, but _allItems is null!");
        }
    }

    public static void getAllMaterials(List<Dictionary<string, string>> _allMaterials)
    {
        //NOTE: Reset allItemMaterials and allMaterials every load with getAllMaterials, since it is loaded in MainMenu each time
        Logger.Log("running getAllMaterials() in ItemGen; _allMaterials.Count = " + _allMaterials.Count.ToString());
        // Both outputs are reset before the rows are read, so an empty input leaves an empty
        // material list and an empty allMaterials string rather than the previous load.
        allItemMaterials = new List<ItemMaterial>();
        allMaterials = "";
        if (_allMaterials.Count > 0)
        {
            // The builder starts with row 0's name, and the loop adds "/" plus a name only for
            // rows after the first. For rows "Bronze", "Iron", "Wood", allMaterials becomes
            // "Bronze/Iron/Wood", with one ItemMaterial built per row.
            StringBuilder materialNames = new StringBuilder(_allMaterials[0]["mat"]);
            for (int i = 0; i < _allMaterials.Count; i++)
            {
                allItemMaterials.Add(new ItemMaterial(_allMaterials[i]));
                if (i > 0)
                {
                    materialNames.Append("/");
                    materialNames.Append(_allMaterials[i]["mat"]);
                }
            }
            allMaterials = materialNames.ToString();
        }
        Logger.Log("   final allItemMaterials.Count = " + allItemMaterials.Count.ToString());
    }

    /// <summary>
    /// True only before the first successful getAllItems or after nullifyItemParameters; an empty
    /// loaded list still counts as not null.
    /// </summary>
    public static bool areAllItemParametersNull()
    {
        bool isNull = false;
        if (allItemParameters == null)
            isNull = true;
        return isNull;
    }

    /// <summary>
    /// Clears the loaded templates so the next getAllItems call rebuilds them even without
    /// forceRebuild.
    /// </summary>
    public static void nullifyItemParameters()
    {
        Logger.Log("resetting allItemParameters to null in ItemGen!");
        allItemParameters = null;
    }

    /// <summary>
    /// Builds a pool of template names that pass every filter, then hands it to
    /// Util.pickFromAmongStrings. An empty string for useableWith or reqsMastery turns that filter
    /// off, and passing -1 for both bounds of a range turns that range off.
    /// </summary>
    public static string getRandomItem(string useableWith, string reqsMastery, int minValue, int maxValue,
        int minCommonality, int maxCommonality, bool allowProcGenEq, bool weightByRarity)
    {
        List<string> possibleChoices = new List<string>();
        Logger.Log("running getRandomItem() in ItemGen; minCommonality = " + minCommonality.ToString() + ", maxCommonality = " + maxCommonality.ToString()
            + ", allowProcGenEq = " + allowProcGenEq.ToString() + ", weightByRarity = " + weightByRarity.ToString());
        if (allItemParameters != null)
        {
            string itemUsage, itemMasteriesNeeded, itemName, itemValueStr, commonalityStr;
            int itemValue, itemCommonality;
            for (int i = allItemParameters.Count - 1; i >= 0; i--)
            {
                // A template without a "useableWith" entry never enters the pool, even when
                // useableWith is empty.
                allItemParameters[i].TryGetValue("useableWith", out itemUsage);
                if (itemUsage != null)
                {
                    // The match is exact string equality, so a template usable with "Sword" does
                    // not match a request for "sword" or "Sword/Axe".
                    if (itemUsage == useableWith || useableWith == "")
                    {
                        allItemParameters[i].TryGetValue("masteriesReq", out itemMasteriesNeeded);
                        // A template with no "masteriesReq" is treated as needing "", so it only
                        // passes when reqsMastery is also "" or the filter is off.
                        if (itemMasteriesNeeded == null)
                            itemMasteriesNeeded = "";
                        if (itemMasteriesNeeded == reqsMastery || reqsMastery == "")
                        {
                            itemValue = 0;
                            allItemParameters[i].TryGetValue("itemValue", out itemValueStr);
                            // A missing or unparsable "itemValue" leaves itemValue at 0, so such
                            // templates still pass any range that includes 0.
                            Int32.TryParse(itemValueStr, out itemValue);
                            // The range is skipped only when both bounds are -1. With minValue -1
                            // and maxValue 50, the check is -1 <= value <= 50, so it keeps every
                            // template worth 50 or less.
                            if ((minValue == -1 && maxValue == -1) || (itemValue >= minValue && itemValue <= maxValue))
                            {
                                itemCommonality = 0;
                                allItemParameters[i].TryGetValue("commonality", out commonalityStr);
                                Int32.TryParse(commonalityStr, out itemCommonality);
                                if ((minCommonality == -1 && maxCommonality == -1) || (itemCommonality >= minCommonality && itemCommonality <= maxCommonality))
                                {
                                    allItemParameters[i].TryGetValue("name", out itemName);
                                    if (itemName != null)
                                    {
                                        // Names carrying "GEN:" are generated templates; they are
                                        // left out unless allowProcGenEq is set.
                                        if (allowProcGenEq || !itemName.Contains("GEN:"))
                                        {
                                            if (!weightByRarity)
                                                possibleChoices.Add(itemName);
                                            else
                                            {
                                                // With weighting on, a name goes into the pool once
                                                // per commonality point. A commonality of 3 puts the
                                                // name in three times, and a commonality of 0 or
                                                // below leaves it out entirely.
                                                for (int j = 0; j < itemCommonality; j++)
                                                {
                                                    possibleChoices.Add(itemName);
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
            Logger.Log("ERROR: allItemParameters in ItemGen is null for some reason!");
        Logger.Log("   DONE! found " + possibleChoices.Count.ToString() + " matches among item templates");
        // The pool may be empty when nothing matched or no templates are loaded; the result then
        // depends on Util.pickFromAmongStrings.
        return Util.pickFromAmongStrings(possibleChoices);
    }

    /// <summary>
    /// Looks up one template by name and returns the value produced by
    /// Util.cloneDictionaryStringString. When no template matches, it returns a small placeholder
    /// map instead of null, so callers can always read keys from the result.
    /// </summary>
    public static Dictionary<string, string> getItemTemplate(string ofType)
    {
        bool foundValidMatch = false;
        Dictionary<string, string> fillerReturn = new Dictionary<string, string>();
        if (allItemParameters != null)
        {
            Logger.Log("   checking " + allItemParameters.Count.ToString() + " item templates for " + ofType + " in ItemGen...");
            // Apostrophes are compared in a "~~" form. For "Smith's Hammer" the key becomes
            // "Smith~~s Hammer", which matches a stored name in either spelling.
            string trimmedType = ofType.Replace("\'", "~~");
            string itemName;
            // The scan runs from the last template to the first, so when two templates share a
            // name, the later one in the list is returned.
            for (int i = allItemParameters.Count - 1; i >= 0; i--)
            {
                // A "loadID" entry takes priority over "name" as the match key; "name" is used
                // only for templates that have no loadID.
                if (!allItemParameters[i].TryGetValue("loadID", out itemName))
                    allItemParameters[i].TryGetValue("name", out itemName);
                if (itemName != null)
                {
                    if (itemName == ofType || itemName == trimmedType)
                    {
                        foundValidMatch = true;
                        fillerReturn = Util.cloneDictionaryStringString(allItemParameters[i]);
                        break;
                    }
                    else if (itemName.Replace("\'", "~~") == trimmedType)
                    {
                        foundValidMatch = true;
                        fillerReturn = Util.cloneDictionaryStringString(allItemParameters[i]);
                        break;
                    }
                }
            }
        }
        else
            Logger.Log("ERROR: allItemParameters in ItemGen is null for some reason!");
        // The placeholder has useableWith "Not Found" and an error description; it has no "name",
        // so generateItem leaves its item mostly empty for it.
        if (!foundValidMatch)
        {
            Logger.Log("unable to find template for item type " + ofType + "!");
            fillerReturn.Add("useableWith", "Not Found");
            fillerReturn.Add("description", "Error: could not find a valid template for item '" + ofType + "'.");
        }
        return fillerReturn;
    }

    /// <summary>
    /// Returns every template that has a name and a "useableWith" other than "automatic", converted
    /// to an Item. Returns null rather than an empty list when templates were never loaded.
    /// </summary>
    public static List<Item> getShopItems()
    {
        List<Item> allShopItems = null;
        if (allItemParameters != null)
        {
            Logger.Log("running getShopItems() in ItemGen; allItemParameters.Count = " + allItemParameters.Count.ToString());
            allShopItems = new List<Item>();
            for (int i = 0; i < allItemParameters.Count; i++)
            {
                allItemParameters[i].TryGetValue("name", out string itemName);
                if (itemName != null)
                {
                    allItemParameters[i].TryGetValue("useableWith", out string itemUsage);
                    if (itemUsage != null && itemUsage != "automatic")
                    {
                        if (itemName.Contains("GEN:"))
                        {
                            // Generated templates are listed in their raw form: no material or
                            // attributes are rolled. Their image gets " Generated" appended, and
                            // they get an empty stat table in place of whatever conversion
                            // produced.
                            Item newItem = Util.convertTemplateToItem(allItemParameters[i]);
                            newItem.image += " Generated";
                            newItem.statModifiers = new Dictionary<string, int>();
                            allShopItems.Add(newItem);
                        }
                        else
                            allShopItems.Add(Util.convertTemplateToItem(allItemParameters[i]));
                    }
                }
            }
            Logger.Log("   collected " + allShopItems.Count.ToString() + " items in all!");
        }
        return allShopItems;
    }

    /// <summary>
    /// Same conversion as the generated branch of getShopItems, but it keeps only "GEN:" templates
    /// and ignores useableWith. It returns null when no templates are loaded.
    /// </summary>
    public static List<Item> getAllGeneratedItems()
    {
        List<Item> allGeneratedItems = null;
        if (allItemParameters != null)
        {
            allGeneratedItems = new List<Item>();
            for (int i = 0; i < allItemParameters.Count; i++)
            {
                allItemParameters[i].TryGetValue("name", out string itemName);
                if (itemName != null && itemName.Contains("GEN:"))
                {
                    Item newItem = Util.convertTemplateToItem(allItemParameters[i]);
                    newItem.image += " Generated";
                    newItem.statModifiers = new Dictionary<string, int>();
                    allGeneratedItems.Add(newItem);
                }
            }
        }
        return allGeneratedItems;
    }

    /// <summary>
    /// Returns the converted non-"GEN:" templates with their stats unchanged. It returns null when
    /// no templates are loaded and an empty list when there are no such templates.
    /// </summary>
    public static List<Item> getAllNonGeneratedItems()
    {
        List<Item> allNonGeneratedItems = null;
        if (allItemParameters != null)
        {
            allNonGeneratedItems = new List<Item>();
            for (int i = 0; i < allItemParameters.Count; i++)
            {
                allItemParameters[i].TryGetValue("name", out string itemName);
                if (itemName != null && !itemName.Contains("GEN:"))
                    allNonGeneratedItems.Add(Util.convertTemplateToItem(allItemParameters[i]));
            }
        }
        return allNonGeneratedItems;
    }

    /// <summary>
    /// Collects every mastery named in any template's "masteriesReq", split on "/". A template
    /// needing "Sword/Axe" adds both names. This returns an empty list, not null, when nothing is
    /// loaded.
    /// </summary>
    public static List<string> getAllMasteries()
    {
        List<string> masteryNames = new List<string>();
        if (allItemParameters != null)
        {
            for (int i = 0; i < allItemParameters.Count; i++)
            {
                allItemParameters[i].TryGetValue("masteriesReq", out string itemMasteryNames);
                if (itemMasteryNames != null)
                {
                    List<string> individualMasteries = Util.splitString(itemMasteryNames, '/');
                    for (int j = 0; j < individualMasteries.Count; j++)
                    {
                        masteryNames.Add(individualMasteries[j]);
                    }
                }
            }
        }
        // Templates that share a mastery add it once each, so duplicates are removed before
        // returning.
        masteryNames = Util.cullDuplicateStrings(masteryNames);
        return masteryNames;
    }

    /// ITEM GENERATION ///
    private static Dictionary<string, float> genStatsFromString(string genStatsStr)
    {
        // example genStatsStr:
        // "Str,2.0/Dodge,4.0/Pierce Res.,0.5/Slash Res.,0.5/Counter Limit,2.0"
        Dictionary<string, float> modifiers = null;
        // A template without "baseGenStats" yields null rather than an empty map; generateItem
        // passes that straight to the material's modifyStatModifiers.
        if (genStatsStr != null)
        {
            modifiers = new Dictionary<string, float>();
            List<string> separatedStatsList = Util.splitString(genStatsStr, '/');
            for (int j = 0; j < separatedStatsList.Count; j++)
            {
                List<string> statNameModPair = Util.splitString(separatedStatsList[j], ',');
                // Parts without a comma are skipped, and anything after the second comma is
                // ignored.
                if (statNameModPair.Count > 1)
                {
                    float statMod = 0F;
                    // A value that fails float.TryParse drops that stat. A stat name repeated in
                    // one string makes Dictionary.Add throw an ArgumentException.
                    if (float.TryParse(statNameModPair[1], out statMod))
                        modifiers.Add(statNameModPair[0], statMod);
                }
            }
        }
        return modifiers;
    }

    /// <summary>
    /// Returns the first loaded material whose shouldModifyItem accepts the category and name. If
    /// none matches, it returns a new ItemMaterial built from null, so callers always get an object
    /// to read durability and value from.
    /// </summary>
    private static ItemMaterial getMaterial(string itemCategory, string itemMaterial)
    {
        ItemMaterial returnVal = new ItemMaterial(null);
        Logger.Log("    checking " + allItemMaterials.Count.ToString() + " item materials for a match with " + itemMaterial + " for itemCategory " + itemCategory + ":");
        for (int i = 0; i < allItemMaterials.Count; i++)
        {
            if (allItemMaterials[i].shouldModifyItem(itemCategory, itemMaterial))
            {
                returnVal = allItemMaterials[i];
                break;
            }
        }
        return returnVal;
    }

    /// <summary>
    /// Builds a name from the name pool entries whose race equals itemCategory. A "Full" entry is
    /// used alone; a "Begin" entry is joined to an allowed "End" entry. It returns "" when
    /// Util.allNames is null or empty.
    /// </summary>
    public static string generateUniqueName(string itemCategory)
    {
        string result = "";
        if (Util.allNames != null)
        {
            if (Util.allNames.Count > 0)
            {
                List<CharName> validBegins = new List<CharName>();
                List<CharName> validEnds = new List<CharName>();
                for (int i = Util.allNames.Count - 1; i >= 0; i--)
                {
                    // Only entries whose race field equals the item category take part, so the
                    // same pool serves both character races and item categories. Entries with any
                    // other subCategory are ignored.
                    if (Util.allNames[i].race == itemCategory)
                    {
                        if (Util.allNames[i].subCategory == "Full" || Util.allNames[i].subCategory == "Begin")
                        {
                            CharName addition = Util.allNames[i];
                            validBegins.Add(addition);
                        }
                        else if (Util.allNames[i].subCategory == "End")
                        {
                            CharName addition = Util.allNames[i];
                            validEnds.Add(addition);
                        }
                    }
                }
                // pick a first part
                int randomIndex = Util.getRandomInt(0, validBegins.Count);
                // The random index is drawn from the count of begins and used directly as an index
                // into validBegins.
                result = validBegins[randomIndex].name;
                // if that part is "begin"
                if (validBegins[randomIndex].subCategory == "Begin")
                {
                    // choose an end that can be added
                    result = validBegins[randomIndex].name;
                    // Despite its name, firstCharStr holds the last character of the chosen begin;
                    // it is compared with the first character of the chosen end below.
                    string firstCharStr = result.Last<char>().ToString();
                    // Ends named in the begin's exclusions list are removed before the draw. The
                    // inner loop runs backwards so RemoveAt does not shift entries that are still
                    // to be checked.
                    for (int i = 0; i < validBegins[randomIndex].exclusions.Count; i++)
                    {
                        for (int j = validEnds.Count - 1; j >= 0; j--)
                        {
                            if (validEnds[j].name == validBegins[randomIndex].exclusions[i])
                            {
                                validEnds.RemoveAt(j);
                            }
                        }
                    }
                    randomIndex = Util.getRandomInt(0, validEnds.Count);
                    string newWord = validEnds[randomIndex].name;
                    // if front char of new word = end of begin name, remove conflicting char
                    if (newWord.First<char>().ToString() == firstCharStr)
                    {
                        // When the end starts with the same character the begin ends with, that
                        // character is dropped. The test is case-sensitive: "Storm" with "mark"
                        // gives "ark", but "Storm" with "Mark" keeps "Mark".
                        newWord = newWord.Substring(1, newWord.Length - 1);
                    }
                    // The two parts are joined with a space, so the example above yields "Storm
                    // ark".
                    result = result + " " + newWord;
                }
            }
            Logger.Log("   NAME CHOSEN: " + result);
        }
        else
        {
            Logger.Log("   ERROR: Util.allNames = null for some reason");
        }
        return result;
    }

    /// <summary>
    /// Generates an item from a custom template and then sets its name. It returns a default Item
    /// with no ID when the template or its "category" is missing.
    /// </summary>
    public static Item generateUniqueItem(string itemName, string fromMaterials, int qualityLevel, Dictionary<string, string> customTemplate)
    {
        Logger.Log("running generateUniqueItem() in ItemGen; itemName = " + itemName + "; qualityLevel = " + qualityLevel.ToString());
        Item newItem = new Item();
        if (customTemplate != null)
        {
            bool hasName = false;
            // Null, empty and the literal "RANDOM" all mean no preset name, so a name is generated
            // from the template's category.
            if (itemName != null && itemName != "" && itemName != "RANDOM")
                hasName = true;
            customTemplate.TryGetValue("category", out string itemCategory);
            if (itemCategory != null)
            {
                // if it has no preset name, generate it
                if (!hasName)
                    itemName = generateUniqueName(itemCategory);
                // generate a random item from the template, assign the name from above to it
                newItem = generateItem("Custom Unique", fromMaterials, qualityLevel, customTemplate);
                // This overwrites the name generateItem built, so any material and attribute words
                // are dropped from the name; their stat and value effects stay on the item.
                newItem.itemName = itemName;
            }
            else
                Logger.Log("ERROR: unique item has no category in its custom template; cannot generate!");
        }
        else
            Logger.Log("ERROR: unique item has no custom template; cannot generate!");
        return newItem;
    }

    /// <summary>
    /// Resolves a template, then follows one of three paths: direct conversion for ordinary
    /// templates, material-based generation for "GEN:" templates with "baseMaterials", or
    /// material-free generation for "GEN:" templates without them. Every path ends by assigning a
    /// fresh item ID.
    /// </summary>
    public static Item generateItem(string ofType, string fromMaterials = "", int qualityLevel = 0, Dictionary<string, string> customTemplate = null)
    {
        Logger.Log("---------------------------------");
        Logger.Log("running generateItem() in ItemGen; ofType = " + ofType + ", fromMaterials = " + fromMaterials + ", qualityLevel = " + qualityLevel.ToString());

        // Negative quality is raised to 0 because pickItemAttributes builds its pools from
        // comparisons that assume 0 or more.
        if (qualityLevel < 0) // prevents passing a bad qualityLevel on
            qualityLevel = 0;

        // First, get the item info corresponding to the name in ofType
        Dictionary<string, string> theItemInfo;
        // A custom template is used as given, so it is read directly and not copied as
        // getItemTemplate's result is.
        if (customTemplate != null)
            theItemInfo = customTemplate;
        else
            theItemInfo = getItemTemplate(ofType);
        theItemInfo.TryGetValue("name", out string itemName);

        theItemInfo.TryGetValue("description", out string itemDescription);
        theItemInfo.TryGetValue("useableWith", out string itemUsage);
        theItemInfo.TryGetValue("masteriesReq", out string itemMasteriesNeeded);
        theItemInfo.TryGetValue("grantsSkills", out string itemSkillsGranted);
        theItemInfo.TryGetValue("addsTags", out string itemTagsAdded);
        theItemInfo.TryGetValue("addsStatus", out string itemStatusAdded);

        theItemInfo.TryGetValue("image", out string itemImage);
        theItemInfo.TryGetValue("category", out string itemCategory);
        // Without a category, pickItemAttributes and modifyItemWithAttributes match none of their
        // branches, so the item gets no attributes.
        if (itemCategory == null)
            itemCategory = "NOT FOUND";

        // now turn it into an actual item instance
        string generatedFrom = "";
        Item newItem = new Item();
        if (itemDescription != null)
            newItem.description = itemDescription;
        // masteriesReq is only copied when present; the "" fallback is set only for the local
        // variable.
        if (itemMasteriesNeeded != null)
            newItem.masteriesReq = itemMasteriesNeeded;
        else
            itemMasteriesNeeded = "";
        if (itemSkillsGranted != null)
            newItem.grantedSkills = itemSkillsGranted;
        if (itemTagsAdded != null)
            newItem.grantedTags = itemTagsAdded;
        if (itemStatusAdded != null)
            newItem.grantedStatus = itemStatusAdded;
        // A template missing either "useableWith" or "name", such as getItemTemplate's not-found
        // placeholder, skips both paths. It returns an item holding only the description and other
        // fields copied above.
        if (itemUsage != null && itemName != null)
        {
            newItem.useableWith = itemUsage;
            if (itemName.Contains("GEN:"))
            {
                // do generated item stuff
                generatedFrom = itemName;
                // generatedFrom keeps the full "GEN:" name while the display name drops the
                // prefix: "GEN:Sword" becomes "Sword".
                itemName = itemName.Replace("GEN:", "");
                Logger.Log("  Generated Item type detected! item name = " + itemName + ", generatedFrom = " + generatedFrom + ", itemCategory = " + itemCategory);

                theItemInfo.TryGetValue("baseGenStats", out string baseGenStatsStr);
                Dictionary<string, float> baseGenStats = genStatsFromString(baseGenStatsStr);
                // When ActionRunner.getList returns a non-empty list for fromMaterials, the list
                // is rejoined with "/" so the split below works on the same format.
                List<string> materialChoices = ActionRunner.getList(fromMaterials);
                if (materialChoices != null && materialChoices.Count > 0)
                    fromMaterials = Util.concatenateStringList(materialChoices, "/", true);
                
                // The pool starts as every loaded material and is narrowed to fromMaterials
                // whenever that string is non-empty.
                List<string> allMaterialNames = Util.splitString(ItemGen.allMaterials, '/');
                if (fromMaterials != null && fromMaterials.Length > 0)
                    allMaterialNames = Util.splitString(fromMaterials, '/');
                string chosenMaterial = "";
                theItemInfo.TryGetValue("baseMaterials", out string baseMaterialNames);
                List<string> baseMaterialChoices = new List<string>();
                if (baseMaterialNames != null)
                {
                    // "-ANY-" lets the item use any material in the pool.
                    if (baseMaterialNames == "-ANY-")
                    {
                        foreach (string mat in allMaterialNames)
                        {
                            baseMaterialChoices.Add(mat);
                        }
                    }
                    else
                    {
                        // The choices keep pool order. With pool "Bronze/Iron/Steel" and
                        // baseMaterials "Iron/Leather", only "Iron" remains.
                        string[] splBaseMats = baseMaterialNames.Split('/');
                        foreach (string mat1 in allMaterialNames)
                        {
                            foreach (string mat2 in splBaseMats)
                            {
                                if (mat1 == mat2)
                                    baseMaterialChoices.Add(mat1);
                            }
                        }
                        // If the pool shares nothing with baseMaterials, the first listed base
                        // material is used anyway. With pool "Wood" and baseMaterials
                        // "Iron/Steel", the result is "Iron".
                        if (baseMaterialChoices.Count == 0)
                            baseMaterialChoices.Add(splBaseMats[0]);
                    }
                    chosenMaterial = Util.pickFromAmongStrings(baseMaterialChoices);
                    Logger.Log("     item material string " + chosenMaterial + " picked from materialChoices " + Util.concatenateStringList(baseMaterialChoices, ",", true) 
                        + "; now finding ItemMaterial with getMaterial()...");
                    // getMaterial reads allItemMaterials, so getAllMaterials must have run before
                    // any template with "baseMaterials" is generated.
                    ItemMaterial theMaterial = getMaterial(itemCategory, chosenMaterial);
                    // The material name is prefixed before the attributes, so the attributes end
                    // up in front of it: "Iron Sword" becomes the base for the words added below.
                    itemName = chosenMaterial + " " + itemName;
                    Logger.Log("       ItemMaterial = " + theMaterial.materialName + ", new item name = " + itemName);

                    // get baseUses to carry over to final item
                    float baseUses = theMaterial.baseDurability;
                    theItemInfo.TryGetValue("baseDurability", out string usesMod);
                    float floatBaseUses = 0F;
                    if (usesMod != null)
                        float.TryParse(usesMod, out floatBaseUses);
                    // Durability is the material's base durability times the template's
                    // "baseDurability" factor. For 40 and "1.5" that gives 60 uses; a template
                    // without the factor gets 0. Both counters start equal because attributes
                    // later change them separately.
                    newItem.usesRemaining = Util.roundToInt(baseUses * floatBaseUses);
                    newItem.maxUses = newItem.usesRemaining;
                    // The material shapes the template's parsed base stats; the result is the
                    // table that modifyItemWithAttributes reads and updates.
                    newItem.statModifiers = theMaterial.modifyStatModifiers(baseGenStats);

                    // set baseValue to be used in modifyItemWithAttributes
                    theItemInfo.TryGetValue("itemValue", out string itemValue);
                    float floatValue = 0F;
                    float.TryParse(itemValue, out floatValue);
                    // The template's "itemValue" and the material's valueMod are combined by
                    // Util.operateFloat and rounded. This is the value that each attribute's
                    // multiplier then scales.
                    newItem.value = Util.roundToInt(Util.operateFloat(theMaterial.valueMod, floatValue));

                    // generate attributes
                    List<string> chosenAttributes = pickItemAttributes(itemCategory, qualityLevel);
                    // Prepending from the last attribute to the first keeps list order. With
                    // ["Fine", "Balanced"], "Iron Sword" becomes "Balanced Iron Sword" and then
                    // "Fine Balanced Iron Sword".
                    for (int i = chosenAttributes.Count - 1; i >= 0; i--)
                    {
                        itemName = chosenAttributes[i] + " " + itemName;
                    }
                    newItem.itemName = itemName;
                    // For regular items the image key gets the material name appended, while
                    // custom (unique) templates keep their own image unchanged.
                    if (customTemplate == null)
                        newItem.image = itemImage + " " + theMaterial.materialName;
                    else
                        newItem.image = itemImage; // unique item
                    // Attributes are applied only after value, uses and stats are set, because
                    // each attribute scales or adds to those values.
                    newItem = modifyItemWithAttributes(newItem, itemCategory, chosenAttributes);

                    Logger.Log("   new item image = " + newItem.image + " (from baseImage " + itemImage + " and material name " + theMaterial.materialName + ")");
                    Logger.Log("   new item uses = " + newItem.usesRemaining.ToString() + " out of " + newItem.maxUses.ToString());
                    Logger.Log("   new item value = " + newItem.value.ToString());
                }
                else // error
                {
                    // Without "baseMaterials" the template's durability factor and value are used
                    // as raw numbers: a factor of "30" gives 30 uses. The image stays the
                    // template's own.
                    Logger.Log("ERROR: could not find a baseMaterials attribute for generated item " + itemName + ". Generating without materials!");
                    theItemInfo.TryGetValue("baseDurability", out string usesMod);
                    float floatBaseUses = 0F;
                    if (usesMod != null)
                        float.TryParse(usesMod, out floatBaseUses);
                    newItem.usesRemaining = Util.roundToInt(floatBaseUses);
                    newItem.maxUses = newItem.usesRemaining;
                    // set baseValue to be used in modifyItemWithAttributes
                    theItemInfo.TryGetValue("itemValue", out string itemValue);
                    float floatValue = 0F;
                    float.TryParse(itemValue, out floatValue);
                    newItem.value = Util.roundToInt(floatValue);
                    // generate attributes
                    List<string> chosenAttributes = pickItemAttributes(itemCategory, qualityLevel);
                    for (int i = chosenAttributes.Count - 1; i >= 0; i--)
                    {
                        itemName = chosenAttributes[i] + " " + itemName;
                    }
                    newItem.itemName = itemName;
                    newItem.image = itemImage;
                    newItem = modifyItemWithAttributes(newItem, itemCategory, chosenAttributes);
                    Logger.Log("   new item image = " + newItem.image + " (from baseImage " + itemImage + " and no material name)");
                    Logger.Log("   new item uses = " + newItem.usesRemaining.ToString() + " out of " + newItem.maxUses.ToString());
                    Logger.Log("   new item value = " + newItem.value.ToString());
                }
                // Set on both generated paths so callers can tell a rolled item from a directly
                // converted one.
                newItem.generatedFrom = generatedFrom;
            }
            else // not generated!
            {
                Logger.Log("   " + itemName + " is not generated, but an item to be converted directly from XML template!");
                // The conversion replaces the whole Item, so the fields copied earlier in this
                // method are discarded on this path.
                newItem = Util.convertTemplateToItem(theItemInfo);
            } 
        }
        Logger.Log("   final item name with attributes = " + newItem.itemName + ", newItem.generatedFrom = " + newItem.generatedFrom);
        
        // Every returned item, including the partly filled one, gets a new ID.
        newItem.itemID = UniqueID.nextItemID();
        
        return newItem;
    }

    /// <summary>
    /// Returns the attribute names to prefix and apply. Each category draws from pools whose
    /// entries depend on qualityLimiter, and blank entries stand for no pick. The result is then
    /// cut to a random length. An unknown category returns an empty list.
    /// </summary>
    private static List<string> pickItemAttributes(string itemCategory, int qualityLimiter)
    {
        List<string> chosenAttributes = new List<string>();
        List<string> attributeChoices = new List<string>();
        // qualChooser bounds the final attribute count. It starts at 1 and 2; other categories
        // than Shield and Main Gauche raise it to 2 and 3 above quality 7, and to 3 and 4 above
        // quality 9.
        intRng qualChooser = new intRng(1, 2);
        //  lots of different qualities for overpowered items
        if (itemCategory != "Shield" && itemCategory != "Main Gauche")
        {
            if (qualityLimiter > 7)
            {
                qualChooser.min++;
                qualChooser.max++;
                if (qualityLimiter > 9)
                {
                    qualChooser.min++;
                    qualChooser.max++;
                }
            }
        }
        // choose item quality for any item
        if (itemCategory == "Weapon")
        {
            // handicap magnitude by qualityLimiter
            if (qualityLimiter < 1)
                attributeChoices.Add("Shoddy");
            if (qualityLimiter < 2)
                attributeChoices.Add("Inferior");
            if (qualityLimiter < 3)
                attributeChoices.Add("Poor");
            // Weapon grade pool. At quality 0 it is Shoddy, Inferior, Poor and three blanks. At 5
            // it is two blanks, Fine, Excellent, Superb and Masterful. At 10 it is Superb,
            // Masterful and Peerless with no blank, so a grade is always picked.
            if (qualityLimiter < 4)
                attributeChoices.Add("");
            if (qualityLimiter < 6)
                attributeChoices.Add("");
            if (qualityLimiter < 8)
                attributeChoices.Add("");
            if (qualityLimiter > 0)
            {
                if (qualityLimiter < 7)
                    attributeChoices.Add("Fine");
                if (qualityLimiter > 1)
                {
                    if (qualityLimiter < 9)
                        attributeChoices.Add("Excellent");
                    if (qualityLimiter > 2)
                    {
                        attributeChoices.Add("Superb");
                        if (qualityLimiter > 4)
                        {
                            attributeChoices.Add("Masterful");
                            if (qualityLimiter > 6)
                                attributeChoices.Add("Peerless");
                        }
                    }
                }
            }
            // Blank picks are dropped here, so each group adds at most one name.
            string attrib1 = Util.pickFromAmongStrings(attributeChoices);
            if (attrib1 != "")
                chosenAttributes.Add(attrib1);
            // Balance group: its blanks disappear as quality rises, and from quality 9 only
            // Graceful and Effortless remain.
            attributeChoices = new List<string>();
            if (qualityLimiter < 4)
                attributeChoices.Add("");
            if (qualityLimiter < 6)
                attributeChoices.Add("");
            if (qualityLimiter < 9)
                attributeChoices.Add("");
            if (qualityLimiter > 0)
            {
                if (qualityLimiter < 9)
                    attributeChoices.Add("Balanced");
                if (qualityLimiter > 2)
                    attributeChoices.Add("Graceful");
                if (qualityLimiter > 5)
                    attributeChoices.Add("Effortless");
            }
            attrib1 = Util.pickFromAmongStrings(attributeChoices);
            if (attrib1 != "")
                chosenAttributes.Add(attrib1);
            // Durability group: Worn and Old appear only at low quality, and at quality 10 the
            // pool is Reinforced and Unbreakable alone.
            attributeChoices = new List<string>();
            if (qualityLimiter < 2)
                attributeChoices.Add("Worn");
            if (qualityLimiter < 4)
                attributeChoices.Add("Old");
            if (qualityLimiter < 4)
                attributeChoices.Add("");
            if (qualityLimiter < 6)
                attributeChoices.Add("");
            if (qualityLimiter < 9)
                attributeChoices.Add("");
            if (qualityLimiter > 0)
            {
                if (qualityLimiter < 9)
                    attributeChoices.Add("Sturdy");
                if (qualityLimiter > 1)
                {
                    if (qualityLimiter < 10)
                        attributeChoices.Add("Durable");
                    if (qualityLimiter > 2)
                    {
                        attributeChoices.Add("Reinforced");
                        if (qualityLimiter > 4)
                            attributeChoices.Add("Unbreakable");
                    }
                }
            }
            attrib1 = Util.pickFromAmongStrings(attributeChoices);
            if (attrib1 != "")
                chosenAttributes.Add(attrib1);
            // Weight group: three fixed blanks, so even high quality can leave this group empty.
            attributeChoices = new List<string>();
            attributeChoices.Add("");
            attributeChoices.Add("");
            attributeChoices.Add("");
            if (qualityLimiter > 1)
            {
                attributeChoices.Add("Heavy");
                attributeChoices.Add("Light");
                attributeChoices.Add("Featherweight");
                if (qualityLimiter > 2)
                {
                    attributeChoices.Add("Staggering");
                    if (qualityLimiter > 3)
                        attributeChoices.Add("Colossal");
                }
            }
            attrib1 = Util.pickFromAmongStrings(attributeChoices);
            if (attrib1 != "")
                chosenAttributes.Add(attrib1);
            // Special-effect group. Low-tier effects such as Nimble appear only at qualities 1 and
            // 2, and Brilliant and Vigilant only at 2 and 3. The list grows with quality, and the
            // last blank drops out at 10.
            attributeChoices = new List<string>();
            if (qualityLimiter < 2)
                attributeChoices.Add("");
            if (qualityLimiter < 4)
                attributeChoices.Add("");
            if (qualityLimiter < 6)
                attributeChoices.Add("");
            if (qualityLimiter < 8)
                attributeChoices.Add("");
            if (qualityLimiter < 10)
                attributeChoices.Add("");
            if (qualityLimiter > 0)
            {
                if (qualityLimiter < 3)
                {
                    attributeChoices.Add("Invigorating");
                    attributeChoices.Add("Nimble");
                    attributeChoices.Add("Vindictive");
                }
                attributeChoices.Add("Flashy");
                if (qualityLimiter > 1)
                {
                    if (qualityLimiter < 4)
                    {
                        attributeChoices.Add("Brilliant");
                        attributeChoices.Add("Vigilant");
                    }
                    attributeChoices.Add("Elongated");
                    attributeChoices.Add("Gap-seeking");
                    attributeChoices.Add("Poisoned");
                    attributeChoices.Add("Vengeful");
                    if (qualityLimiter > 2)
                    {
                        attributeChoices.Add("Armor-piercing");
                        attributeChoices.Add("Axe-catching");
                        attributeChoices.Add("Sword-catching");
                        attributeChoices.Add("Spear-catching");
                        attributeChoices.Add("Glimmering");
                        if (qualityLimiter > 3)
                        {
                            attributeChoices.Add("Hair-Trigger");
                            attributeChoices.Add("Anti-mount");
                            attributeChoices.Add("Pipe-breaking");
                            attributeChoices.Add("Shredwing");
                            attributeChoices.Add("Blinding");
                            attributeChoices.Add("Blazing");
                        }
                    }
                }
            }
            attrib1 = Util.pickFromAmongStrings(attributeChoices);
            if (attrib1 != "")
                chosenAttributes.Add(attrib1);
            // now with more qualities!
            if (qualityLimiter > 8)
            {
                // Above quality 8 the special pool is drawn a second time. Nothing here removes a
                // repeat, so the same effect can be listed twice before the cull.
                attrib1 = Util.pickFromAmongStrings(attributeChoices);
                if (attrib1 != "")
                    chosenAttributes.Add(attrib1);
            }
            attributeChoices = new List<string>();
        }
        else if (itemCategory == "Armor")
        {
            // handicap magnitude by qualityLimiter
            if (qualityLimiter < 1)
                attributeChoices.Add("Shoddy");
            // Armor uses a single mixed pool of grade and feature attributes, with the blanks
            // thinning out as quality rises.
            if (qualityLimiter < 2)
                attributeChoices.Add("Inferior");
            if (qualityLimiter < 3)
                attributeChoices.Add("Poor");
            if (qualityLimiter < 4)
                attributeChoices.Add("");
            if (qualityLimiter < 5)
                attributeChoices.Add("");
            if (qualityLimiter < 7)
                attributeChoices.Add("");
            if (qualityLimiter < 9)
                attributeChoices.Add("");
            if (qualityLimiter > 0)
            {
                if (qualityLimiter < 7)
                {
                    attributeChoices.Add("Fine");
                    attributeChoices.Add("Padded");
                }
                attributeChoices.Add("Camouflaged");
                if (qualityLimiter > 1)
                {
                    if (qualityLimiter < 9)
                        attributeChoices.Add("Excellent");
                    attributeChoices.Add("Gaudy");
                    attributeChoices.Add("Gleaming");
                    attributeChoices.Add("Aquatic");
                    attributeChoices.Add("Beautiful");
                    if (qualityLimiter > 2)
                    {
                        attributeChoices.Add("Superb");
                        attributeChoices.Add("Cushioned");
                        attributeChoices.Add("Insulated");
                        attributeChoices.Add("Lead-lined");
                        if (qualityLimiter > 3)
                        {
                            attributeChoices.Add("Masterful");
                            if (qualityLimiter > 5)
                                attributeChoices.Add("Peerless");
                        }
                    }
                }
            }
            string attrib1 = Util.pickFromAmongStrings(attributeChoices);
            if (attrib1 != "")
                chosenAttributes.Add(attrib1);

            // Above quality 8 armor draws a second attribute from the same pool.
            if (qualityLimiter > 8)
            {
                attrib1 = Util.pickFromAmongStrings(attributeChoices);
                if (attrib1 != "")
                    chosenAttributes.Add(attrib1);
            }
        }
        else if (itemCategory == "Shield")
        {
            // handicap magnitude by qualityLimiter
            if (qualityLimiter < 1)
                attributeChoices.Add("Shoddy");
            // Shield pool. Rounded appears below quality 7, and Convex and Beautiful from quality
            // 2.
            if (qualityLimiter < 2)
                attributeChoices.Add("Inferior");
            if (qualityLimiter < 3)
                attributeChoices.Add("Poor");
            if (qualityLimiter < 4)
                attributeChoices.Add("");
            if (qualityLimiter < 6)
                attributeChoices.Add("");
            if (qualityLimiter < 8)
                attributeChoices.Add("");
            if (qualityLimiter > 0)
            {
                if (qualityLimiter < 7)
                {
                    attributeChoices.Add("Fine");
                    attributeChoices.Add("Rounded");
                }
                if (qualityLimiter > 1)
                {
                    attributeChoices.Add("Beautiful");
                    attributeChoices.Add("Convex");
                    if (qualityLimiter < 9)
                        attributeChoices.Add("Excellent");
                    if (qualityLimiter > 2)
                    {
                        attributeChoices.Add("Superb");
                        if (qualityLimiter > 3)
                        {
                            attributeChoices.Add("Masterful");
                            if (qualityLimiter > 5)
                                attributeChoices.Add("Peerless");
                        }
                    }
                }
            }
            string attrib1 = Util.pickFromAmongStrings(attributeChoices);
            if (attrib1 != "")
                chosenAttributes.Add(attrib1);
            // now with more qualities!
            if (qualityLimiter > 8)
            {
                attrib1 = Util.pickFromAmongStrings(attributeChoices);
                if (attrib1 != "")
                    chosenAttributes.Add(attrib1);
            }
        }
        else if (itemCategory == "Main Gauche")
        {
            // handicap magnitude by qualityLimiter
            if (qualityLimiter < 1)
                attributeChoices.Add("Shoddy");
            // Main Gauche pool. Sharp is offered only at qualities 2 to 5, and Deadly from quality
            // 3.
            if (qualityLimiter < 2)
                attributeChoices.Add("Inferior");
            if (qualityLimiter < 3)
                attributeChoices.Add("Poor");
            if (qualityLimiter < 4)
                attributeChoices.Add("");
            if (qualityLimiter < 6)
                attributeChoices.Add("");
            if (qualityLimiter < 8)
                attributeChoices.Add("");
            if (qualityLimiter > 0)
            {
                if (qualityLimiter < 7)
                    attributeChoices.Add("Fine");
                if (qualityLimiter > 1)
                {
                    attributeChoices.Add("Beautiful");
                    if (qualityLimiter < 6)
                        attributeChoices.Add("Sharp");
                    if (qualityLimiter < 9)
                        attributeChoices.Add("Excellent");
                    if (qualityLimiter > 2)
                    {
                        attributeChoices.Add("Deadly");
                        attributeChoices.Add("Superb");
                        if (qualityLimiter > 3)
                        {
                            attributeChoices.Add("Masterful");
                            if (qualityLimiter > 5)
                                attributeChoices.Add("Peerless");
                        }
                    }
                }
            }
            string attrib1 = Util.pickFromAmongStrings(attributeChoices);
            if (attrib1 != "")
                chosenAttributes.Add(attrib1);
            // now with more qualities!
            if (qualityLimiter > 8)
            {
                attrib1 = Util.pickFromAmongStrings(attributeChoices);
                if (attrib1 != "")
                    chosenAttributes.Add(attrib1);
            }
        }
        // now qualChooser (set from qualityLimiter above) determines how many qualities in total
        chosenAttributes = Util.cullStringListToLength(chosenAttributes, Util.getRandomInt(qualChooser.min, qualChooser.max), "random");
        Logger.Log("   chosenAttributes = " + Util.concatenateStringList(chosenAttributes, ", ", true));
        return chosenAttributes;
    }

    /// <summary>
    /// Applies each attribute in list order to the item's value, uses, stat table, tags, status and
    /// description, and returns the same Item object. Each category reads its stats into locals,
    /// changes them, and writes them back at the end.
    /// </summary>
    private static Item modifyItemWithAttributes(Item theItem, string itemCategory, List<string> attributeNames)
    {
        // I know this could be made more efficient by assigning it to a string dictionary 
        // and running through a for loop w/ attributeNames
        // but it's organized my way right now for ease of alteration
        if (itemCategory == "Weapon")
        {
            // Tags and status are built as "/"-separated strings, starting from whatever the item
            // already grants.
            int endValue = theItem.value;
            string endTags = theItem.grantedTags;
            string endStatus = theItem.grantedStatus;
            // Per-skill tags are written once for each skill in grantedSkills, split on "/".
            List<string> skillGrantingAttribNames = Util.splitString(theItem.grantedSkills, '/');
            int modifyStrengthBy = 0;
            // TryGetValue yields 0 for a stat the table lacks, so absent stats start from zero.
            theItem.statModifiers.TryGetValue("Strength", out modifyStrengthBy);
            int modifyDodgeBy = 0;
            theItem.statModifiers.TryGetValue("Dodge", out modifyDodgeBy);
            int modifyReflexesBy = 0;
            theItem.statModifiers.TryGetValue("Reflexes", out modifyReflexesBy);
            int modifyAccuracyBy = 0;
            theItem.statModifiers.TryGetValue("Accuracy", out modifyAccuracyBy);
            int modifyEnergyBy = 0;
            theItem.statModifiers.TryGetValue("Energy", out modifyEnergyBy);
            int modifyCounterLimitBy = 0;
            theItem.statModifiers.TryGetValue("Counter Limit", out modifyCounterLimitBy);
            foreach (string attribName in attributeNames)
            {
                if (attribName == "Shoddy")
                {
                    modifyStrengthBy -= 3;
                    // Value is rounded after each attribute, so order can change the result. Value
                    // 100 with Fine then Balanced gives 120 and then 144. Mathf.Round rounds
                    // halves to even, so value 5 with Shoddy gives 2.
                    endValue = (int)Mathf.Round(endValue * 0.5f);
                }
                else if (attribName == "Inferior")
                {
                    modifyStrengthBy -= 2;
                    endValue = (int)Mathf.Round(endValue * 0.65f);
                }
                else if (attribName == "Poor")
                {
                    modifyStrengthBy -= 1;
                    endValue = (int)Mathf.Round(endValue * 0.8f);
                }
                else if (attribName == "Fine")
                {
                    modifyStrengthBy += 1;
                    endValue = (int)Mathf.Round(endValue * 1.2f);
                }
                else if (attribName == "Excellent")
                {
                    modifyStrengthBy += 2;
                    endValue = (int)Mathf.Round(endValue * 1.35f);
                }
                else if (attribName == "Superb")
                {
                    modifyStrengthBy += 3;
                    endValue = (int)Mathf.Round(endValue * 1.5f);
                }
                else if (attribName == "Masterful")
                {
                    modifyStrengthBy += 4;
                    endValue = (int)Mathf.Round(endValue * 1.7f);
                }
                else if (attribName == "Peerless")
                {
                    modifyStrengthBy += 5;
                    endValue = (int)Mathf.Round(endValue * 2.0f);
                }
                else if (attribName == "Worn")
                {
                    // Worn and Old lower only the remaining uses, not maxUses. With 60 of 60, Worn
                    // leaves 36 of 60.
                    theItem.usesRemaining -= 24;
                    endValue = (int)Mathf.Round(endValue * 0.5f);
                }
                else if (attribName == "Old")
                {
                    theItem.usesRemaining -= 12;
                    endValue = (int)Mathf.Round(endValue * 0.75f);
                }
                else if (attribName == "Sturdy")
                {
                    // Durability upgrades raise both counters by the same amount, so 60 of 60 with
                    // Sturdy becomes 75 of 75.
                    theItem.usesRemaining += 15;
                    theItem.maxUses += 15;
                    endValue = (int)Mathf.Round(endValue * 1.35f);
                }
                else if (attribName == "Durable")
                {
                    theItem.usesRemaining += 30;
                    theItem.maxUses += 30;
                    endValue = (int)Mathf.Round(endValue * 1.65f);
                }
                else if (attribName == "Reinforced")
                {
                    theItem.usesRemaining += 45;
                    theItem.maxUses += 45;
                    endValue = (int)Mathf.Round(endValue * 2.0f);
                }
                else if (attribName == "Unbreakable")
                {
                    // Unbreakable sets both counters to 0 while tripling the value.
                    theItem.usesRemaining = 0;
                    theItem.maxUses = 0;
                    endValue = (int)Mathf.Round(endValue * 3.0f);
                }
                else if (attribName == "Heavy")
                {
                    modifyStrengthBy += 3;
                    modifyEnergyBy -= 1;
                    modifyReflexesBy -= 1;
                    endValue = (int)Mathf.Round(endValue * 1.2f);
                }
                else if (attribName == "Light")
                {
                    modifyStrengthBy -= 1;
                    modifyEnergyBy += 3;
                    endValue = (int)Mathf.Round(endValue * 0.95f);
                }
                else if (attribName == "Featherweight")
                {
                    modifyStrengthBy -= 2;
                    modifyEnergyBy += 6;
                    endValue = (int)Mathf.Round(endValue * 0.9f);
                }
                else if (attribName == "Awkward")
                {
                    modifyAccuracyBy -= 20;
                    modifyDodgeBy -= 10;
                    endValue = (int)Mathf.Round(endValue * 0.6f);
                }
                else if (attribName == "Unbalanced")
                {
                    modifyAccuracyBy -= 10;
                    modifyDodgeBy -= 5;
                    endValue = (int)Mathf.Round(endValue * 0.8f);
                }
                else if (attribName == "Balanced")
                {
                    modifyAccuracyBy += 10;
                    modifyDodgeBy += 5;
                    endValue = (int)Mathf.Round(endValue * 1.2f);
                }
                else if (attribName == "Graceful")
                {
                    modifyAccuracyBy += 20;
                    modifyDodgeBy += 10;
                    endValue = (int)Mathf.Round(endValue * 1.4f);
                }
                else if (attribName == "Effortless")
                {
                    modifyAccuracyBy += 30;
                    modifyDodgeBy += 15;
                    endValue = (int)Mathf.Round(endValue * 1.8f);
                }
                else if (attribName == "Invigorating")
                {
                    modifyEnergyBy += 4;
                    endValue = (int)Mathf.Round(endValue * 1.1f);
                }
                else if (attribName == "Nimble")
                {
                    modifyDodgeBy += 5;
                    endValue = (int)Mathf.Round(endValue * 1.1f);
                }
                else if (attribName == "Brilliant")
                {
                    modifyDodgeBy += 10;
                    endValue = (int)Mathf.Round(endValue * 1.2f);
                }
                else if (attribName == "Blinding")
                {
                    modifyDodgeBy += 15;
                    endValue = (int)Mathf.Round(endValue * 1.35f);
                }
                else if (attribName == "Vindictive")
                {
                    modifyCounterLimitBy += 1;
                    endValue = (int)Mathf.Round(endValue * 1.1f);
                }
                else if (attribName == "Vengeful")
                {
                    modifyCounterLimitBy += 2;
                    endValue = (int)Mathf.Round(endValue * 1.35f);
                }
                else if (attribName == "Vigilant")
                {
                    modifyReflexesBy += 1;
                    endValue = (int)Mathf.Round(endValue * 1.6f);
                }
                else if (attribName == "Hair-Trigger")
                {
                    modifyReflexesBy += 2;
                    endValue = (int)Mathf.Round(endValue * 2.0f);
                }
                else if (attribName == "Glimmering")
                {
                    // Adds Distracted to the granted statuses, joined with "/" after any existing
                    // status.
                    if (endStatus == null)
                        endStatus = "Distracted";
                    else
                        endStatus += "/Distracted";
                    theItem.description += " Skills cause Distracted.";
                    endValue = (int)Mathf.Round(endValue * 1.2f);
                }
                else if (attribName == "Poisoned")
                {
                    // With grantedSkills "Slash/Thrust", Poisoned appends
                    // "ModSkillSFX,Slash,Poisoned/ModSkillSFX,Thrust,Poisoned/BonusDmg,Slash,4,Poison/BonusDmg,Thrust,4,Poison"
                    // after any existing tags.
                    foreach (string skill in skillGrantingAttribNames)
                    {
                        if (endTags == null)
                            endTags = "ModSkillSFX," + skill + ",Poisoned";
                        else
                            endTags += "/ModSkillSFX," + skill + ",Poisoned";
                    }
                    foreach (string skill in skillGrantingAttribNames)
                    {
                        if (endTags == null)
                            endTags = "BonusDmg," + skill + ",4,Poison";
                        else
                            endTags += "/BonusDmg," + skill + ",4,Poison";
                    }
                    theItem.description += " +4 Poison dmg, causes Poisoned.";
                    // Only the remaining uses are scaled, so 60 of 60 becomes 45 of 60.
                    theItem.usesRemaining = (int)Mathf.Round(theItem.usesRemaining * 0.75f);
                    endValue = (int)Mathf.Round(endValue * 1.45f);
                }
                else if (attribName == "Blazing")
                {
                    foreach (string skill in skillGrantingAttribNames)
                    {
                        if (endTags == null)
                            endTags = "ModSkillSFX," + skill + ",Burning";
                        else
                            endTags += "/ModSkillSFX," + skill + ",Burning";
                    }
                    foreach (string skill in skillGrantingAttribNames)
                    {
                        if (endTags == null)
                            endTags = "BonusDmg," + skill + ",4,Heat";
                        else
                            endTags += "/BonusDmg," + skill + ",4,Heat";
                    }
                    theItem.description += " +4 Heat dmg, causes Burning.";
                    theItem.usesRemaining = (int)Mathf.Round(theItem.usesRemaining * 0.5f);
                    endValue = (int)Mathf.Round(endValue * 1.65f);
                }
                else if (attribName == "Elongated")
                {
                    foreach (string skill in skillGrantingAttribNames)
                    {
                        if (endTags == null)
                            endTags = "ModSkillRange," + skill + ",+:1";
                        else
                            endTags += "/ModSkillRange," + skill + ",+:1";
                    }
                    theItem.description += " Range Bonus +1.";
                    endValue = (int)Mathf.Round(endValue * 1.65f);
                }
                else if (attribName == "Staggering")
                {
                    modifyStrengthBy += 4;
                    modifyEnergyBy -= 5;
                    modifyReflexesBy -= 3;
                    foreach (string skill in skillGrantingAttribNames)
                    {
                        if (endTags == null)
                            endTags = "StopsCounters," + skill;
                        else
                            endTags += "/StopsCounters," + skill;
                    }
                    theItem.description += " Hits hard, preventing counterattacks.";
                    endValue = (int)Mathf.Round(endValue * 2.25f);
                }
                else if (attribName == "Colossal")
                {
                    foreach (string skill in skillGrantingAttribNames)
                    {
                        if (endTags == null)
                            endTags = "ModSkillKnockback," + skill + ",+:1";
                        else
                            endTags += "/ModSkillKnockback," + skill + ",+:1";
                    }
                    theItem.description += " Knockback +1.";
                    endValue = (int)Mathf.Round(endValue * 2.75f);
                }
                else if (attribName == "Flashy")
                {
                    // Flashy adds one item-wide tag rather than one per skill.
                    if (endTags == null)
                        endTags = "TargetValue,1.15";
                    else
                        endTags += "/TargetValue,1.15";
                    theItem.description += " Attracts enemy attention.";
                    endValue = (int)Mathf.Round(endValue * 1.25f);
                }
                else if (attribName == "Anti-mount")
                {
                    foreach (string skill in skillGrantingAttribNames)
                    {
                        if (endTags == null)
                            endTags = "ModDmgVsClass," + skill + ",Cavalier,+:8";
                        else
                            endTags += "/ModDmgVsClass," + skill + ",Cavalier,+:8";
                    }
                    theItem.description += " +8 damage against cavaliers.";
                    endValue = (int)Mathf.Round(endValue * 1.25f);
                }
                else if (attribName == "Axe-catching")
                {
                    foreach (string skill in skillGrantingAttribNames)
                    {
                        if (endTags == null)
                            endTags = "ModDmgVsWeapon," + skill + ",Axe,+:6";
                        else
                            endTags += "/ModDmgVsWeapon," + skill + ",Axe,+:6";
                    }
                    theItem.description += " +6 damage against axe-equipped foes.";
                    endValue = (int)Mathf.Round(endValue * 1.25f);
                }
                else if (attribName == "Spear-catching")
                {
                    foreach (string skill in skillGrantingAttribNames)
                    {
                        if (endTags == null)
                            endTags = "ModDmgVsWeapon," + skill + ",Spear,+:6";
                        else
                            endTags += "/ModDmgVsWeapon," + skill + ",Spear,+:6";
                    }
                    theItem.description += " +6 damage against spear-equipped foes.";
                    endValue = (int)Mathf.Round(endValue * 1.25f);
                }
                else if (attribName == "Sword-catching")
                {
                    foreach (string skill in skillGrantingAttribNames)
                    {
                        if (endTags == null)
                            endTags = "ModDmgVsWeapon," + skill + ",Sword,+:6";
                        else
                            endTags += "/ModDmgVsWeapon," + skill + ",Sword,+:6";
                    }
                    theItem.description += " +6 damage against sword-equipped foes.";
                    endValue = (int)Mathf.Round(endValue * 1.25f);
                }
                else if (attribName == "Pipe-breaking")
                {
                    foreach (string skill in skillGrantingAttribNames)
                    {
                        if (endTags == null)
                            endTags = "ModDmgVsSpecies," + skill + ",Golem,+:10";
                        else
                            endTags += "/ModDmgVsSpecies," + skill + ",Golem,+:10";
                    }
                    theItem.description += " +10 damage against golems.";
                    theItem.usesRemaining = (int)Mathf.Round(theItem.usesRemaining * 0.8f);
                    endValue = (int)Mathf.Round(endValue * 1.6f);
                }
                else if (attribName == "Shredwing")
                {
                    foreach (string skill in skillGrantingAttribNames)
                    {
                        if (endTags == null)
                            endTags = "ModDmgVsSpecies," + skill + ",Spriggat,+:8";
                        else
                            endTags += "/ModDmgVsSpecies," + skill + ",Spriggat,+:8";
                    }
                    theItem.description += " +8 damage against spriggats.";
                    endValue = (int)Mathf.Round(endValue * 1.45f);
                }
                else if (attribName == "Gap-seeking")
                {
                    foreach (string skill in skillGrantingAttribNames)
                    {
                        if (endTags == null)
                            endTags = "BackstabFactorPlus," + skill + ",0.5/SidestabFactorPlus,,0.2";
                        else
                            endTags += "/BackstabFactorPlus," + skill + ",0.5/SidestabFactorPlus,,0.2";
                    }
                    theItem.description += " Backstab Bonus +50%, Sidestab Bonus +20%.";
                    endValue = (int)Mathf.Round(endValue * 1.35f);
                }
                else if (attribName == "Armor-piercing")
                {
                    foreach (string skill in skillGrantingAttribNames)
                    {
                        if (endTags == null)
                            endTags = "DmgIgnoreRes," + skill + ",0.5";
                        else
                            endTags += "/DmgIgnoreRes," + skill + ",0.5";
                    }
                    theItem.description += " Bypass 50% of resistances.";
                    endValue = (int)Mathf.Round(endValue * 1.4f);
                }
            }
            // The accumulated value, status and tags replace the item's own.
            theItem.value = endValue;
            theItem.grantedStatus = endStatus;
            theItem.grantedTags = endTags;
            // Only non-zero totals are written, so a stat that was absent and nets to zero gets no
            // entry.
            if (modifyStrengthBy != 0)
                theItem.statModifiers["Strength"] = modifyStrengthBy;
            if (modifyReflexesBy != 0)
                theItem.statModifiers["Reflexes"] = modifyReflexesBy;
            if (modifyAccuracyBy != 0)
                theItem.statModifiers["Accuracy"] = modifyAccuracyBy;
            if (modifyDodgeBy != 0)
                theItem.statModifiers["Dodge"] = modifyDodgeBy;
            if (modifyEnergyBy != 0)
                theItem.statModifiers["Energy"] = modifyEnergyBy;
            if (modifyCounterLimitBy != 0)
                theItem.statModifiers["Counter Limit"] = modifyCounterLimitBy;
        } // end of weapons
        else if (itemCategory == "Armor")
        {
            // Armor grades change Pierce Res. always, but change Slash Res. only when it is
            // already above zero.
            int endValue = theItem.value;
            string endTags = theItem.grantedTags;
            int modifyPierceBy = 0;
            theItem.statModifiers.TryGetValue("Pierce Res.", out modifyPierceBy);
            int modifySlashBy = 0;
            theItem.statModifiers.TryGetValue("Slash Res.", out modifySlashBy);
            int modifyCrushBy = 0;
            theItem.statModifiers.TryGetValue("Crush Res.", out modifyCrushBy);
            int modifyHeatBy = 0;
            theItem.statModifiers.TryGetValue("Heat Res.", out modifyHeatBy);
            int modifyColdBy = 0;
            theItem.statModifiers.TryGetValue("Cold Res.", out modifyColdBy);
            int modifyLightBy = 0;
            theItem.statModifiers.TryGetValue("Light Res.", out modifyLightBy);
            int modifyShadowBy = 0;
            theItem.statModifiers.TryGetValue("Shadow Res.", out modifyShadowBy);
            int modifyDrownedBy = 0;
            theItem.statModifiers.TryGetValue("Drowning Res.", out modifyDrownedBy);
            int modifyDodgeBy = 0;
            theItem.statModifiers.TryGetValue("Dodge", out modifyDodgeBy);
            int modifyMoraleBy = 0;
            theItem.statModifiers.TryGetValue("Morale", out modifyMoraleBy);
            foreach (string attribName in attributeNames)
            {
                if (attribName == "Shoddy")
                {
                    modifyPierceBy -= 3;
                    // With Pierce 2 and Slash 0, Fine gives Pierce 5 and leaves Slash at 0; with
                    // Slash 4 it would give 7.
                    if (modifySlashBy > 0)
                        modifySlashBy -= 3;
                    endValue = (int)Mathf.Round(endValue * 0.5f);
                }
                else if (attribName == "Inferior")
                {
                    modifyPierceBy -= 2;
                    if (modifySlashBy > 0)
                        modifySlashBy -= 2;
                    endValue = (int)Mathf.Round(endValue * 0.65f);
                }
                else if (attribName == "Poor")
                {
                    modifyPierceBy -= 1;
                    if (modifySlashBy > 0)
                        modifySlashBy -= 1;
                    endValue = (int)Mathf.Round(endValue * 0.8f);
                }
                else if (attribName == "Fine")
                {
                    modifyPierceBy += 3;
                    if (modifySlashBy > 0)
                        modifySlashBy += 3;
                    endValue = (int)Mathf.Round(endValue * 1.2f);
                }
                else if (attribName == "Excellent")
                {
                    modifyPierceBy += 6;
                    if (modifySlashBy > 0)
                        modifySlashBy += 6;
                    endValue = (int)Mathf.Round(endValue * 1.4f);
                }
                else if (attribName == "Superb")
                {
                    modifyPierceBy += 9;
                    if (modifySlashBy > 0)
                        modifySlashBy += 9;
                    endValue = (int)Mathf.Round(endValue * 1.6f);
                }
                else if (attribName == "Masterful")
                {
                    modifyPierceBy += 12;
                    if (modifySlashBy > 0)
                        modifySlashBy += 12;
                    endValue = (int)Mathf.Round(endValue * 1.9f);
                }
                else if (attribName == "Peerless")
                {
                    modifyPierceBy += 15;
                    if (modifySlashBy > 0)
                        modifySlashBy += 15;
                    endValue = (int)Mathf.Round(endValue * 2.2f);
                }
                else if (attribName == "Gleaming")
                {
                    modifyDodgeBy += 7;
                    endValue = (int)Mathf.Round(endValue * 1.2f);
                }
                else if (attribName == "Padded")
                {
                    modifyCrushBy += 15;
                    endValue = (int)Mathf.Round(endValue * 1.7f);
                }
                else if (attribName == "Cushioned")
                {
                    modifyCrushBy += 30;
                    endValue = (int)Mathf.Round(endValue * 2.4f);
                }
                else if (attribName == "Insulated")
                {
                    modifyHeatBy += 15;
                    modifyColdBy += 15;
                    endValue = (int)Mathf.Round(endValue * 1.9f);
                }
                else if (attribName == "Lead-lined")
                {
                    modifyHeatBy += 15;
                    modifyColdBy += 15;
                    endValue = (int)Mathf.Round(endValue * 1.9f);
                }
                else if (attribName == "Aquatic")
                {
                    modifyDrownedBy += 100;
                    endValue = (int)Mathf.Round(endValue * 2.1f);
                    theItem.description += " +100% resistance to drowning damage.";
                }
                else if (attribName == "Beautiful")
                {
                    modifyMoraleBy += 1;
                    endValue = (int)Mathf.Round(endValue * 1.5f);
                    theItem.description += " +1 Morale while equipped.";
                }
                else if (attribName == "Gaudy")
                {
                    if (endTags == null)
                        endTags = "TargetValue,1.2";
                    else
                        endTags += "/TargetValue,1.2";
                    theItem.description += " Attracts enemy attention on the battlefield.";
                    endValue = (int)Mathf.Round(endValue * 1.4f);
                }
                else if (attribName == "Camouflaged")
                {
                    if (endTags == null)
                        endTags = "TargetValue,0.9";
                    else
                        endTags += "/TargetValue,0.9";
                    theItem.description += " Attracts somewhat less attention on the battlefield.";
                    endValue = (int)Mathf.Round(endValue * 1.2f);
                }
            }
            theItem.grantedTags = endTags;
            theItem.value = endValue;
            // Armor writes all ten stats even when zero, so the item always ends with these keys.
            theItem.statModifiers["Pierce Res."] = modifyPierceBy;
            theItem.statModifiers["Slash Res."] = modifySlashBy;
            theItem.statModifiers["Crush Res."] = modifyCrushBy;
            theItem.statModifiers["Heat Res."] = modifyHeatBy;
            theItem.statModifiers["Cold Res."] = modifyColdBy;
            theItem.statModifiers["Light Res."] = modifyLightBy;
            theItem.statModifiers["Shadow Res."] = modifyShadowBy;
            theItem.statModifiers["Drowning Res."] = modifyDrownedBy;
            theItem.statModifiers["Dodge"] = modifyDodgeBy;
            theItem.statModifiers["Morale"] = modifyMoraleBy;
        } // end of armors
        else if (itemCategory == "Shield")
        {
            // Shield grades change Health. Slash Res. is read and written back with no attribute
            // changing it.
            int endValue = theItem.value;
            int modifyHealthBy = 0;
            theItem.statModifiers.TryGetValue("Health", out modifyHealthBy);
            int modifyMoraleBy = 0;
            theItem.statModifiers.TryGetValue("Morale", out modifyMoraleBy);
            int modifyPierceBy = 0;
            theItem.statModifiers.TryGetValue("Pierce Res.", out modifyPierceBy);
            int modifySlashBy = 0;
            theItem.statModifiers.TryGetValue("Slash Res.", out modifySlashBy);
            foreach (string attribName in attributeNames)
            {
                if (attribName == "Shoddy")
                {
                    modifyHealthBy -= 3;
                    endValue = (int)Mathf.Round(endValue * 0.5f);
                }
                else if (attribName == "Inferior")
                {
                    endValue = (int)Mathf.Round(endValue * 0.65f);
                    modifyHealthBy -= 2;
                }
                else if (attribName == "Poor")
                {
                    endValue = (int)Mathf.Round(endValue * 0.8f);
                    modifyHealthBy -= 1;
                }
                else if (attribName == "Fine")
                {
                    modifyHealthBy += 2;
                    endValue = (int)Mathf.Round(endValue * 1.2f);
                }
                else if (attribName == "Excellent")
                {
                    modifyHealthBy += 4;
                    endValue = (int)Mathf.Round(endValue * 1.35f);
                }
                else if (attribName == "Superb")
                {
                    modifyHealthBy += 6;
                    endValue = (int)Mathf.Round(endValue * 1.5f);
                }
                else if (attribName == "Masterful")
                {
                    modifyHealthBy += 8;
                    endValue = (int)Mathf.Round(endValue * 1.7f);
                }
                else if (attribName == "Peerless")
                {
                    modifyHealthBy += 10;
                    endValue = (int)Mathf.Round(endValue * 1.9f);
                }
                else if (attribName == "Beautiful")
                {
                    modifyMoraleBy += 1;
                    endValue = (int)Mathf.Round(endValue * 1.5f);
                    theItem.description += " +1 Morale while equipped.";
                }
                else if (attribName == "Rounded")
                {
                    // Rounded and Convex halve only the Health bonus gathered so far, so order
                    // matters. From 0, Fine then Rounded gives 1, but Rounded then Fine gives 2.
                    modifyHealthBy = (int)Mathf.Round(modifyHealthBy * 0.5f);
                    modifyPierceBy += 10;
                    endValue = (int)Mathf.Round(endValue * 1.2f);
                    theItem.description += " Specialized for turning aside points.";
                }
                else if (attribName == "Convex")
                {
                    modifyHealthBy = (int)Mathf.Round(modifyHealthBy * 0.5f);
                    modifyPierceBy += 20;
                    endValue = (int)Mathf.Round(endValue * 1.5f);
                    theItem.description += " Specialized for turning aside points.";
                }
            }
            theItem.value = endValue;
            theItem.statModifiers["Pierce Res."] = modifyPierceBy;
            theItem.statModifiers["Slash Res."] = modifySlashBy;
            theItem.statModifiers["Health"] = modifyHealthBy;
            theItem.statModifiers["Morale"] = modifyMoraleBy;
        } // end of shields
        else if (itemCategory == "Main Gauche")
        {
            // Main Gauche grades change Dodge, while Sharp and Deadly add Strength.
            int endValue = theItem.value;
            int modifyStrengthBy = 0;
            theItem.statModifiers.TryGetValue("Strength", out modifyStrengthBy);
            int modifyDodgeBy = 0;
            theItem.statModifiers.TryGetValue("Dodge", out modifyDodgeBy);
            int modifyMoraleBy = 0;
            theItem.statModifiers.TryGetValue("Morale", out modifyMoraleBy);
            foreach (string attribName in attributeNames)
            {
                if (attribName == "Shoddy")
                {
                    endValue = (int)Mathf.Round(endValue * 0.5f);
                    modifyDodgeBy -= 3;
                }
                else if (attribName == "Inferior")
                {
                    endValue = (int)Mathf.Round(endValue * 0.65f);
                    modifyDodgeBy -= 2;
                }
                else if (attribName == "Poor")
                {
                    endValue = (int)Mathf.Round(endValue * 0.8f);
                    modifyDodgeBy -= 1;
                }
                else if (attribName == "Fine")
                {
                    modifyDodgeBy += 1;
                    endValue = (int)Mathf.Round(endValue * 1.2f);
                }
                else if (attribName == "Excellent")
                {
                    modifyDodgeBy += 2;
                    endValue = (int)Mathf.Round(endValue * 1.35f);
                }
                else if (attribName == "Superb")
                {
                    modifyDodgeBy += 4;
                    endValue = (int)Mathf.Round(endValue * 1.5f);
                }
                else if (attribName == "Masterful")
                {
                    modifyDodgeBy += 6;
                    endValue = (int)Mathf.Round(endValue * 1.7f);
                }
                else if (attribName == "Peerless")
                {
                    modifyDodgeBy += 8;
                    endValue = (int)Mathf.Round(endValue * 1.9f);
                }
                else if (attribName == "Beautiful")
                {
                    modifyMoraleBy += 1;
                    endValue = (int)Mathf.Round(endValue * 1.5f);
                    theItem.description += " +1 Morale while equipped.";
                }
                else if (attribName == "Sharp")
                {
                    modifyStrengthBy += 1;
                    endValue = (int)Mathf.Round(endValue * 1.25f);
                }
                else if (attribName == "Deadly")
                {
                    modifyStrengthBy += 2;
                    endValue = (int)Mathf.Round(endValue * 1.5f);
                }
            }
            theItem.value = endValue;
            // Strength is written only when non-zero, while Dodge and Morale are always written.
            if (modifyStrengthBy != 0)
                theItem.statModifiers["Strength"] = modifyStrengthBy;
            theItem.statModifiers["Dodge"] = modifyDodgeBy;
            theItem.statModifiers["Morale"] = modifyMoraleBy;
        }
        // The same object passed in is returned after being changed in place.
        return theItem;
    }
}
