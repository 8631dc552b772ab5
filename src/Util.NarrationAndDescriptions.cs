/*
 * Shared static helpers on the partial Util class for narration text, scripted values and small
 * list utilities. Camp activity narrations go from pickActivityNarration into
 * getNarrationPossibilities, which keeps copies of the entries that pass areNarrationReqsMet's
 * chain of checks against one or two characters and the current roster size; one of those copies
 * is then picked at random. getIntFromString and getNameOrIDFromString resolve inline tokens such
 * as -VAL:, -STR:, RANGE[, LIST{ and PICK{ through ActionRunner or a random choice. The rest are
 * list copies and counts, description lookups, random class and facial expression picks,
 * bool/string conversion, rich-text and reply-tag handling, and getAllMoods, which rebuilds the
 * shared moodsLibrary.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

//Helpful methods that are shared by multiple classes.
public static partial class Util
{
    /// <summary>
    /// The exception list is rebuilt on every call and holds only lowercase whole words, so the
    /// input is passed through stringToAllLowerCase before the membership test; "Unicorn" and
    /// "unicorn" are therefore checked the same way. Each call also writes a log line with the
    /// result.
    /// </summary>
    public static bool aAnException(string secondWord) { //a/an grammar rule exceptions
        string theCase = stringToAllLowerCase(secondWord);
        List<string> currAnException = new List<string>();
        currAnException.Add("euchre");
        currAnException.Add("eukaryote");
        currAnException.Add("eukaryotic");
        currAnException.Add("eugenic");
        currAnException.Add("eugenist");
        currAnException.Add("eulogized");
        currAnException.Add("eulogizing");
        currAnException.Add("eulogy");
        currAnException.Add("eunuch");
        currAnException.Add("euphoria");
        currAnException.Add("euphoric");
        currAnException.Add("eureka");
        currAnException.Add("euro");
        currAnException.Add("europe");
        currAnException.Add("european");
        currAnException.Add("ewe");
        currAnException.Add("once");
        currAnException.Add("one");
        currAnException.Add("ubiquitous");
        currAnException.Add("ukulele");
        currAnException.Add("unanimous");
        currAnException.Add("unicorn");
        currAnException.Add("unidirectional");
        currAnException.Add("unified");
        currAnException.Add("uniform");
        currAnException.Add("union");
        currAnException.Add("unique");
        currAnException.Add("uniqueness");
        currAnException.Add("uniquity");
        currAnException.Add("unit");
        currAnException.Add("united");
        currAnException.Add("unity");
        currAnException.Add("universe");
        currAnException.Add("universal");
        currAnException.Add("university");
        currAnException.Add("uranium");
        currAnException.Add("ureter");
        currAnException.Add("urethra");
        currAnException.Add("urinal");
        currAnException.Add("urine");
        currAnException.Add("usability");
        currAnException.Add("usable");
        currAnException.Add("use");
        currAnException.Add("user");
        currAnException.Add("useful");
        currAnException.Add("useless");
        currAnException.Add("usurious");
        currAnException.Add("usurper");
        currAnException.Add("usurping");
        currAnException.Add("usury");
        currAnException.Add("utensil");
        currAnException.Add("utilitarian");
        currAnException.Add("utility");
        currAnException.Add("utilization");
        currAnException.Add("utopia");
        currAnException.Add("utopian");
        currAnException.Add("uvula");
        bool wordIsAnException = isStringInList(currAnException, theCase);
        Logger.Log("      is word " + theCase + " in aAnRuleExceptions list? wordIsAnException = " + wordIsAnException.ToString());
        return wordIsAnException;
    }

    /// <summary>
    /// Rewrites the closing form of eight bracket tags (lc, b, i, u, s, red, green, blue) from
    /// "[/x]" to "[|x]" and leaves opening tags such as "[b]" untouched. Every replacement is
    /// undone by revertReplyFormatting, so for example "[b]Hi[/b]" becomes "[b]Hi[|b]" and then
    /// returns to "[b]Hi[/b]".
    /// </summary>
    public static string protectReplyFormatting(string originalString) {
        return originalString.Replace("[/lc]", "[|lc]").Replace("[/b]", "[|b]").Replace("[/i]", "[|i]").Replace("[/u]", "[|u]").Replace("[/s]", "[|s]").Replace("[/red]", "[|red]").Replace("[/green]", "[|green]").Replace("[/blue]", "[|blue]");
    }

    /// <summary>
    /// Exact inverse of protectReplyFormatting for the same eight tags. It cannot tell a protected
    /// tag from a "[|x]" that was already in the text before protection, so both come back as
    /// "[/x]".
    /// </summary>
    public static string revertReplyFormatting(string originalString)
    {
        return originalString.Replace("[|lc]", "[/lc]").Replace("[|b]", "[/b]").Replace("[|i]", "[/i]").Replace("[|u]", "[/u]").Replace("[|s]", "[/s]").Replace("[|red]", "[/red]").Replace("[|green]", "[/green]").Replace("[|blue]", "[/blue]");
    }

    /// <summary>
    /// Returns how many characters to advance from currentPosition: 1 for ordinary text, or the
    /// length of a b, i, u or s rich text tag or a sprite tag that starts exactly there, so that
    /// adding the result lands just past the tag's '&gt;'.
    /// </summary>
    public static int lookAheadInText(string fullText, int currentPosition)
    {
        int stepToTake = 1;
        bool possibleRichTextCode = false;
        // The three-character probe is only taken when more than four characters remain. This
        // keeps the Substring call in range and leaves room for a closing tag such as "</b>".
        if (((fullText.Length) - currentPosition) > 4) {
            string snippetCheck = fullText.Substring(currentPosition, 3);
            // Opening tags match on the full three characters ("<b>"), while closing tags match on
            // their first three ("</b"), because the closing '>' is the fourth character.
            if ((snippetCheck == "<b>") || (snippetCheck == "</b")) {
                possibleRichTextCode = true;
                Logger.Log("   rich text tag of <b> or </b> type detected at " + currentPosition + ": " + snippetCheck);
            } else if ((snippetCheck == "<i>") || (snippetCheck == "</i")) {
                possibleRichTextCode = true;
                Logger.Log("   rich text tag of <i> or </i> type detected at " + currentPosition + ": " + snippetCheck);
            } else if ((snippetCheck == "<u>") || (snippetCheck == "</u")) {
                possibleRichTextCode = true;
                Logger.Log("   rich text tag of <u> or </u> type detected at " + currentPosition + ": " + snippetCheck);
            } else if ((snippetCheck == "<s>") || (snippetCheck == "</s")) {
                possibleRichTextCode = true;
                Logger.Log("   rich text tag of <s> or </s> type detected at " + currentPosition + ": " + snippetCheck);
            }

            if (possibleRichTextCode) {
                // Grows the substring one character at a time from length 3 until it contains '>',
                // and uses that length as the step. For "<b>" the first pass at length 3 already
                // contains '>', so the step is 3. For "</b>" length 3 has no '>' and length 4
                // does, so the step is 4. If no '>' is found, the step stays 1.
                for (int mStep = 3; mStep < ((fullText.Length) - currentPosition); mStep++) {
                    snippetCheck = fullText.Substring(currentPosition, mStep);
                    if (snippetCheck.Contains(">")) {
                        Logger.Log("   rich text tag ends at position " + (currentPosition + mStep) + ": " + snippetCheck);
                        stepToTake = mStep;
                        break;
                    }
                }
            }
        }

        // Sprite tags are only checked when no b/i/u/s tag matched and more than fourteen
        // characters remain. "<sprite name=" is exactly thirteen characters, so the 13-character
        // slice contains it only when the tag begins at currentPosition.
        if ((possibleRichTextCode == false) && ((fullText.Length - currentPosition) > 14)) {
            if (fullText.Substring(currentPosition, 13).Contains("<sprite name=")) {
                // Same growing scan as for the rich text tags, starting at 13. For "<sprite
                // name=x>" followed by more text, the first length whose slice contains '>' is 15,
                // so the step is 15.
                for (int mStep = 13; mStep < ((fullText.Length) - currentPosition); mStep++) {
                    if (fullText.Substring(currentPosition, mStep).Contains(">")) {
                        stepToTake = mStep;
                        break;
                    }
                }
            }
        }
        return stepToTake;
    }

    //Cheater method that current lets you choose a bit more freely from among narrations for a given activity type
    public static Dictionary<string, string> pickActivityNarration(List<Dictionary<string, string>> campActivityNarrations, string activityType, LoadedCharacter unitData, LoadedCharacter unit2Data, bool waiveInterpersonalReqs)
	{
        // Returns a fresh empty dictionary, not null, when nothing fits or no random draw lands in
        // range. Callers can test for that case with Count == 0 or by looking for a missing "id"
        // key.
        Dictionary<string, string> resultNarration = new Dictionary<string, string>();
        Logger.Log("running pickActivityNarration() for " + activityType + "; choosing out of " + campActivityNarrations.Count + " total narrations");
        List<Dictionary<string, string>> narrationPossibilities = getNarrationPossibilities(campActivityNarrations, activityType, unitData, unit2Data, waiveInterpersonalReqs);
        if (narrationPossibilities.Count > 0) {
            string narrationKeyID = "";
            int cheaterCount = 0;
            int cheaterLimit = 50;
            // A draw is retried only while it falls outside the list, for up to 50 tries. The
            // first in-range draw is cloned and ends the loop by setting cheaterCount to the
            // limit. The clone means later edits to the result do not touch the candidate list.
            while (cheaterCount < cheaterLimit) {
                int rndTest = getRandomInt(0, narrationPossibilities.Count);
                cheaterCount++;
                if (rndTest < narrationPossibilities.Count) {
                    narrationPossibilities[rndTest].TryGetValue("id", out narrationKeyID);
                    resultNarration = cloneDictionaryStringString(narrationPossibilities[rndTest]);
                    cheaterCount = cheaterLimit;
                }
            }
            Logger.Log("   selected activity narration " + narrationKeyID + " from among " + narrationPossibilities.Count + " valid possibilities for " + unitData.getName());
        } else {
            // When no narration qualifies, the pair's traits, familiarity and friendship values
            // are logged in both directions. This helps show which interpersonal requirement ruled
            // every candidate out.
            if (unit2Data == null) {
                Logger.Log("Uh oh; could not find a valid " + activityType + " solo narration for " + unitData.getName());
            } else {
                Logger.Log("Uh oh; could not find a valid " + activityType + " narration for " + unitData.getName() + " and " + unit2Data.getName());
                Logger.Log("   " + unitData.getName() + " personality traits: " + concatenateStringList(unitData.getPersonalityAttributeNames(), ",", true, 0));
                Logger.Log("   " + unitData.getName() + " familiarity with " + unit2Data.getName() + ": " + unitData.getFamiliarityValue(unit2Data.uniqueID));
                Logger.Log("   " + unitData.getName() + " friendship with " + unit2Data.getName() + ": " + unitData.getFriendshipValue(unit2Data.uniqueID));
                Logger.Log("   " + unit2Data.getName() + " personality traits: " + concatenateStringList(unit2Data.getPersonalityAttributeNames(), ",", true, 0));
                Logger.Log("   " + unit2Data.getName() + " familiarity with " + unitData.getName() + ": " + unit2Data.getFamiliarityValue(unitData.uniqueID));
                Logger.Log("   " + unit2Data.getName() + " friendship with " + unitData.getName() + ": " + unit2Data.getFriendshipValue(unitData.uniqueID));
            }
        }
        return resultNarration;
	}

    /// <summary>
    /// Filters the loaded narrations through areNarrationReqsMet and returns a new list of cloned
    /// dictionaries. An empty input list logs an error and returns an empty list.
    /// </summary>
    public static List<Dictionary<string, string>> getNarrationPossibilities(List<Dictionary<string, string>> campActivityNarrations, string activityType, LoadedCharacter unitData, LoadedCharacter unit2Data, bool waiveInterpersonalReqs)
	{
        List<Dictionary<string, string>> narrationPossibilities = new List<Dictionary<string, string>>();

        Logger.Log("running getNarrationPossibilities(), narrowing down all narrations to those that fit the circumstances");
		if (campActivityNarrations.Count > 0) {
            // These two branches only write log lines. unit2Data is passed on unchanged, so a
            // "Player" second unit still goes through the char2 checks in areNarrationReqsMet.
            if (unit2Data == null) {
                Logger.Log("   unit2Data is null -- go for narration with n of 1 only on behalf of " + unitData.getName() + "!");
            } else if (unit2Data.category == "Player") {
                Logger.Log("   unit2Data is just a stand-in for the player -- go for narration with n of 1 only on behalf of " + unitData.getName() + "!");
            }

			for (int aNarr = 0; aNarr < campActivityNarrations.Count; aNarr++) {
                if (areNarrationReqsMet(activityType, campActivityNarrations[aNarr], unitData, unit2Data, waiveInterpersonalReqs)) {
                    narrationPossibilities.Add(cloneDictionaryStringString(campActivityNarrations[aNarr]));
                }
			}
		} else {
            Logger.Log("ERROR: no camp activity narrations are loaded! validate CampActivities.xml to find errors.");
		}
        Logger.Log("   narrationPossibilities.Count = " + narrationPossibilities.Count);
        return narrationPossibilities;
	}

    /// <summary>
    /// Runs a fixed chain of gates and returns true only if every gate passes; the first failing
    /// gate leaves result false. The narration must carry id and type, with type equal to activity.
    /// The later gates cover roster size; the first character's class, race, sex, stats,
    /// attributes, life skill and project progress; interpersonal requirements unless waived; and
    /// finally the second character's attributes when unit2Data is present.
    /// </summary>
    public static bool areNarrationReqsMet(string activity, Dictionary<string, string> narration, LoadedCharacter unitData, LoadedCharacter unit2Data, bool waiveInterpersonalReqs = false)
	{
        bool result = false;
        string thisID = "";
        string thisType = "";
        narration.TryGetValue("id", out thisID);
        narration.TryGetValue("type", out thisType);
        // A narration with no "id" or "type" key, or a null activity, fails here before any
        // character data is read.
        if ((thisID != null) && (thisType != null) && (activity != null) && (thisType == activity)) {
            string rosterSizeReq;
            narration.TryGetValue("rosterSize", out rosterSizeReq);
            bool rosterSizeReqIsMet = false;
            // With no rosterSize key the roster gate passes. Otherwise the value is parsed into an
            // intRng, and the size of Util.currRoster must fall inside that range.
            if (rosterSizeReq != null) {
                intRng newIntRng = new intRng(0, 0);
                newIntRng.Parse(rosterSizeReq);
                rosterSizeReqIsMet = newIntRng.Contains(getRosterSize(Util.currRoster));
            } else {
                rosterSizeReqIsMet = true;
            }

            if (rosterSizeReqIsMet) {
                string char1Class;
                narration.TryGetValue("char1Class", out char1Class);
                if (isRaceClassOrGenderRequirementMet(char1Class, unitData.charClass)) {
                    string char1Race;
                    narration.TryGetValue("char1Race", out char1Race);
                    // raceAndGender is read by index: element 0 is compared with the narration's
                    // char1Race and element 1 with char1Sex.
                    if (isRaceClassOrGenderRequirementMet(char1Race, unitData.raceAndGender[0])) {
                        string char1Sex;
                        narration.TryGetValue("char1Sex", out char1Sex);
                        if (isRaceClassOrGenderRequirementMet(char1Sex, unitData.raceAndGender[1])) {
                            string char1StatReq;
                            narration.TryGetValue("char1StatReq", out char1StatReq);
                            if (isStatRequirementMet(char1StatReq, unitData)) {
                                // Each requirement or exclusion string is wrapped in a one-element
                                // list for areAnyAttributesListed. A missing key leaves that
                                // element null. The requirement gates accept a null element
                                // explicitly through the [0] == null test, but the exclusion gates
                                // pass it straight through.
                                List<string> char1AttReq = new List<string>();
                                string theAttReqRaw;
                                narration.TryGetValue("char1AttReq", out theAttReqRaw);
                                char1AttReq.Add(theAttReqRaw);
                                // The attribute requirement is met if any one of the three
                                // attribute lists (things liked, personality, physical) contains
                                // it. An exclusion, by contrast, must be absent from all three.
                                if (areAnyAttributesListed(char1AttReq, unitData.thingsLiked) || areAnyAttributesListed(char1AttReq, unitData.personalityAttributes) || areAnyAttributesListed(char1AttReq, unitData.physicalAttributes) || char1AttReq[0] == null) {
                                    List<string> char1AttExcl = new List<string>();
                                    string theAttExclRaw;
                                    narration.TryGetValue("char1AttExcl", out theAttExclRaw);
                                    char1AttExcl.Add(theAttExclRaw);
                                    if (areAnyAttributesListed(char1AttExcl, unitData.thingsLiked) == false && areAnyAttributesListed(char1AttExcl, unitData.personalityAttributes) == false && areAnyAttributesListed(char1AttExcl, unitData.physicalAttributes) == false) {
                                        // The character's single lifeSkill dictionary is wrapped
                                        // in a list so that it can be checked with the same
                                        // areAnyAttributesListed call used for the other
                                        // attributes.
                                        List<Dictionary<string, string>> charLifeSkills = new List<Dictionary<string, string>>();
                                        charLifeSkills.Add(unitData.lifeSkill);
                                        List<string> lifeSkillReqs = new List<string>();
                                        string theLifeSkillReq;
                                        narration.TryGetValue("lifeSkillReq", out theLifeSkillReq);
                                        lifeSkillReqs.Add(theLifeSkillReq);
                                        if (areAnyAttributesListed(lifeSkillReqs, charLifeSkills) || lifeSkillReqs[0] == null) {
                                            List<string> lifeSkillExcls = new List<string>();
                                            string theLifeSkillExcl;
                                            narration.TryGetValue("lifeSkillExcl", out theLifeSkillExcl);
                                            lifeSkillExcls.Add(theLifeSkillExcl);
                                            if (areAnyAttributesListed(lifeSkillExcls, charLifeSkills) == false) {

                                                bool progressMinIsMet = true;
                                                bool progressMaxIsMet = true;
                                                string progressMinStr;
                                                narration.TryGetValue("progressMin", out progressMinStr);
                                                string progressMaxStr;
                                                narration.TryGetValue("progressMax", out progressMaxStr);;

                                                // progressMin has the form "project,number", split
                                                // at the first comma. int.Parse throws if the part
                                                // after the comma is not an integer. With
                                                // "bridge,3", a project progress of 2 fails and 3
                                                // passes.
                                                if (progressMinStr != null) {
                                                    Logger.Log("      minProgressStr detected: " + progressMinStr);
                                                    List<string> minProgressValList = splitStringInTwo(progressMinStr, ',');
                                                    int reqProgressVal = int.Parse(minProgressValList[1]);
                                                    if (unitData.getProjectProgress(minProgressValList[0]) < reqProgressVal) {
                                                        progressMinIsMet = false;
                                                    }
                                                }
                                                // The maximum is inclusive and is only checked once
                                                // the minimum has passed. With "bridge,5", a
                                                // progress of 5 passes and 6 fails.
                                                if (progressMinIsMet && progressMaxStr != null) {
                                                    Logger.Log("      maxProgressStr detected: " + progressMaxStr);
                                                    List<string> maxProgressValList = splitStringInTwo(progressMaxStr, ',');
                                                    int reqMaxProgVal = int.Parse(maxProgressValList[1]);
                                                    if (unitData.getProjectProgress(maxProgressValList[0]) > (reqMaxProgVal)) { //max CANNOT be exceeded for success
                                                        progressMaxIsMet = false;
                                                    }
                                                }
                                                if (progressMinIsMet && progressMaxIsMet) {

                                                    if (unit2Data != null) {
                                                        Logger.Log("      no single-char-specific exclusions apply; but what about interpersonal stuff btwn " + unitData.getName() + " and " + unit2Data.getName() + "?");
                                                    }
                                                    // waiveInterpersonalReqs skips only
                                                    // areInterpersonalRequirementsMet. The second
                                                    // character's attribute requirement and exclusion
                                                    // below are still enforced whenever unit2Data is not
                                                    // null.
                                                    if (waiveInterpersonalReqs || areInterpersonalRequirementsMet(unitData, unit2Data, narration)) {
                                                        Logger.Log("   all interpersonal requirements satisfied for " + thisID);
                                                        if (unit2Data != null) {
                                                            List<string> char2AttReq = new List<string>();
                                                            string theChar2AttReq;
                                                            narration.TryGetValue("char2AttReq", out theChar2AttReq);
                                                            char2AttReq.Add(theChar2AttReq);
                                                            if (areAnyAttributesListed(char2AttReq, unit2Data.thingsLiked) || areAnyAttributesListed(char2AttReq, unit2Data.personalityAttributes) || areAnyAttributesListed(char2AttReq, unit2Data.physicalAttributes) || char2AttReq[0] == null) {
                                                                Logger.Log("      any unit2 attribute reqs present are satisfied for " + thisID);
                                                                List<string> char2AttExcl = new List<string>();
                                                                string theChar2AttExcl;
                                                                narration.TryGetValue("char2AttExcl", out theChar2AttExcl);
                                                                char2AttExcl.Add(theChar2AttExcl);
                                                                if (areAnyAttributesListed(char2AttExcl, unit2Data.thingsLiked) == false && areAnyAttributesListed(char2AttExcl, unit2Data.personalityAttributes) == false && areAnyAttributesListed(char2AttExcl, unit2Data.physicalAttributes) == false) {
                                                                    Logger.Log("      any unit2 attribute exclusions present are satisfied for " + thisID);
                                                                    result = true;
                                                                }
                                                            }
                                                        } else {
                                                            // Solo case: with no second character, passing every
                                                            // single-character gate is enough.
                                                            result = true;

                                                        }
                                                    } else {
                                                        Logger.Log("   nope; interpersonal requirements not satisfied for " + thisID);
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
        return result;
	}

    /// <summary>
    /// A "-VAL:" string counts as parseable only if the named key already exists in
    /// ActionRunner.customInts; the stored value is not examined. Any other string is delegated to
    /// isStringANumber.
    /// </summary>
    public static bool canParseStringToInt(string theString) { //includes the case of Actions.xml custom ints
        bool result = false;
        if (theString.Contains("-VAL:")) {
            // The final character is dropped and then every "-VAL:" is removed, leaving the key.
            // For example "a-VAL:bZ" becomes "a-VAL:b" and then "ab". This is the same stripping
            // getIntFromString performs, so the two methods agree on which key is looked up.
            theString = theString.Remove(theString.Length - 1, 1);
            theString = theString.Replace("-VAL:", "");
            if (ActionRunner.customInts.ContainsKey(theString)) {
                result = true;
            }
        } else if (isStringANumber(theString)) {
            result = true;
        }
        return result;
    }

    
    public static int getIntFromString(string theString) { //Fancy method used for parsing text names of numeric IDs for use in gameplay (for instance, text ID'd by name in a UI scroll box). Also used for lore handling.
        // -1 is returned when the string contains no recognised token and is not a number. Token
        // checks run in a fixed order, and only the first match is handled: -VAL:, then RANGE[,
        // then a plain number.
        int result = -1;
        if (theString.Contains("-VAL:")) { //used as a mnemonic/nickname for a variable holding a custom int value
            theString = theString.Remove(theString.Length - 1, 1);
            theString = theString.Replace("-VAL:", "");
            result = ActionRunner.getIntValue(theString);
            Logger.Log("     detected a custom int in string: " + theString + "; returning value of " + result);
        } else if (theString.Contains("RANGE[")) { //in lore stuff mostly
            // The regex takes "RANGE[" up to the first following "]", and only the first such
            // match is used. Any text around it is ignored, and the inner text is parsed as an
            // intRng with one value drawn from it. If the pattern does not match, for example when
            // "]" is missing, the result stays -1.
            MatchCollection resultsRngInString = new Regex("RANGE\\[[^\\]]*\\]{1}").Matches(theString);
            if (resultsRngInString.Count > 0) {
                string chosenStr = resultsRngInString[0].ToString();
                string newPickScript = chosenStr.Remove(chosenStr.Length - 1, 1);
                newPickScript = newPickScript.Replace("RANGE[", "");
                intRng newRng = new intRng(0, 0);
                newRng.Parse(newPickScript);
                result = newRng.ChooseFromRange();
            }
        } else if (isStringANumber(theString)) { //base case: theString is an actual numerical ID or quantity statement
            // int.TryParse sets result to 0 on failure, so a string that isStringANumber accepts
            // but that does not fit in an int yields 0 rather than -1.
            int.TryParse(theString, out result);
        }
        return result;
    }

    public static string getNameOrIDFromString(string theString) { //Fancy method used for parsing text names of numeric IDs for use in gameplay (for instance, text ID'd by name in a UI scroll box). Also used for lore handling.
        Logger.Log("running getNameOrIDFromString(); theString = " + theString);
        // The input is returned unchanged unless it holds a recognised token. Only one token kind
        // is resolved per call, in the order -STR:, LIST{, PICK{, so a string holding both LIST{
        // and PICK{ resolves only the LIST entries.
        string result = theString;
        if (theString.Contains("-STR:")) { //used as a mnemonic/nickname for a variable holding a custom string value
            theString = theString.Remove(theString.Length - 1, 1);
            theString = theString.Replace("-STR:", "");
            result = ActionRunner.getStringValue(theString);
            Logger.Log("     detected a custom string in string: " + theString + "; returning value of " + result);
        } else if (theString.Contains("LIST{")) { //effectively an array that's valid for use in code
            Logger.Log("     detected 1 or more custom string list entries in text:" + theString);
            // Each "LIST{name,index}" match is replaced with the value from
            // ActionRunner.getListValue. An index that fails to parse falls back to 0. A match
            // with no comma is left in the text as written.
            MatchCollection resultsCustomStrListInString = new Regex("LIST\\{[^\\}]*\\}{1}").Matches(theString);
            foreach (Match aCustomListInString in resultsCustomStrListInString) {
                string listScript = aCustomListInString.ToString();
                string cleanedListScript = listScript.Remove(listScript.Length - 1, 1).Replace("LIST{", "");
                List<string> splitCustomListScript = splitStringInTwo(cleanedListScript, ',');
                if (splitCustomListScript.Count > 1) {
                    int indexVal = 0;
                    int.TryParse(splitCustomListScript[1], out indexVal);
                    string substitutionString = ActionRunner.getListValue(splitCustomListScript[0], indexVal);
                    // string.Replace swaps every occurrence of the same token text at once. A
                    // later identical match then finds nothing left to replace.
                    theString = theString.Replace(listScript, substitutionString);
                }
            }
            result = theString;
        } else if (theString.Contains("PICK{")) {
            Logger.Log("     detected 1 or more alternative PICK strings in text:" + theString);
            MatchCollection resultsPickInString = new Regex("PICK\\{[^\\}]*\\}{1}").Matches(theString);
            // Match indexes refer to the original string, while theString changes length as
            // options are substituted. The running offset translates each original index into the
            // current text.
            int cumulativeIndexOffset = 0;
            foreach (Match aPickInString in resultsPickInString) {
                Logger.Log("     match in text: value " + aPickInString.Value + " , index " + aPickInString.Index);
                string chosenStr = aPickInString.ToString();
                string newPickScript = chosenStr.Remove(chosenStr.Length - 1, 1);
                newPickScript = newPickScript.Replace("PICK{", "");
                List<string> splitPickScript = splitString(newPickScript, '|');
                Logger.Log("     " + splitPickScript.Count + " options detected: " + newPickScript);
                newPickScript = pickFromAmongStrings(splitPickScript);
                // currentIndex marks the end of this token in the current text. The replacement is
                // applied only to the prefix up to that point, so identical PICK tokens further on
                // are left for their own iterations and get independent choices.
                int currentIndex = aPickInString.Index + cumulativeIndexOffset + aPickInString.ToString().Length;
                string firstPart = theString.Substring(0, currentIndex); //incl. cumulative offset of all preceding substitutions (if any) done in this loop
                string lastPart = theString.Substring(currentIndex, (theString.Length - currentIndex) );
                theString = firstPart.Replace(chosenStr, newPickScript) + lastPart;

                // Trace for "x PICK{ab|c} y PICK{d|e}": the first token is at index 2 and is 10
                // characters long, so currentIndex is 12. Choosing "ab" shrinks it by 8, giving an
                // offset of -8. The second token sits at original index 15 and is 9 long, so
                // currentIndex is 15 - 8 + 9 = 16, which is exactly its end in "x ab y PICK{d|e}".
                cumulativeIndexOffset = cumulativeIndexOffset + (newPickScript.Length - aPickInString.ToString().Length);

            }
            result = theString;
        }
        Logger.Log("   returning nameOrScriptID " + result);
        return result;
    }

    /// <summary>
    /// Removes every entry equal to entryToCull from the list it is given and returns that same
    /// list, not a copy. Walking backwards keeps RemoveAt from shifting entries that are still to
    /// be checked. A null list is returned as null.
    /// </summary>
    public static List<string> cullStringList(List<string> theList, string entryToCull) {
        if (theList != null) {
            for (int i = theList.Count - 1; i >= 0; i--) {
                if (theList[i] == entryToCull) {
                    theList.RemoveAt(i);
                }
            }
        }
        return theList;
    }

    /// <summary>
    /// Returns a new list, and an empty one for null input. Strings are immutable, so copying
    /// references gives a fully independent list.
    /// </summary>
    public static List<string> cloneStringList(List<string> theList) {
        List<string> result = new List<string>();
        if (theList != null) {
            for (int i = 0; i < theList.Count; i++) {
                string entryInCurrentList = theList[i];
                result.Add(entryInCurrentList);
            }
        }
        return result;
    }

    /// <summary>
    /// Each inner list is rebuilt, so adding to or removing from a copied row does not affect the
    /// source. A null outer list yields an empty result.
    /// </summary>
    public static List<List<string>> cloneStringDoubleList(List<List<string>> theList) {
        List<List<string>> result = new List<List<string>>();
        if (theList != null) {
            for (int i = 0; i < theList.Count; i++) {
                List<string> subList = new List<string>();
                for (int j = 0; j < theList[i].Count; j++) {
                    string entryInCurrentList = theList[i][j];
                    subList.Add(entryInCurrentList);
                }
                result.Add(subList);
            }
        }
        return result;
    }

    /// <summary>
    /// Each copy is a new SkillProgression built from atLevel and skillOrMasteryName only, so no
    /// other data on the source objects is carried over.
    /// </summary>
    public static List<SkillProgression> cloneSkillProgressionList(List<SkillProgression> theList) {
        List<SkillProgression> result = new List<SkillProgression>();
        if (theList != null) {
            for (int i = 0; i < theList.Count; i++) {
                result.Add(new SkillProgression(theList[i].atLevel, theList[i].skillOrMasteryName));
            }
        }
        return result;
    }

    public static List<UnitTag> cloneTagsList(List<UnitTag> theList) {
        List<UnitTag> result = new List<UnitTag>();
        if (theList != null) {
            for (int i = 0; i < theList.Count; i++) {
                // The placeholder arguments only produce an instance for Clone to fill from the
                // source tag; each result entry is a separate object.
                UnitTag aNew = new UnitTag("", -1, -1);
                aNew.Clone(theList[i]);
                result.Add(aNew);
            }
        }
        return result;
    }

    public static List<string> unitTagsToStringList(List<UnitTag> tagsList) {
        List<string> result = new List<string>();
        if (tagsList != null) {
            for (int i = 0; i < tagsList.Count; i++) {
                result.Add(tagsList[i].ToString());
            }
        }
        return result;
    }

    /// <summary>
    /// Counts entries that are equal to theString using ordinary string equality, which is
    /// case-sensitive.
    /// </summary>
    public static int timesStringAppearsInList(List<string> theList, string theString) {
        int result = 0;
        for (int i = 0; i < theList.Count; i++) {
            if (theList[i] == theString) {
                result++;
            }
        }
        return result;
    }

    /// <summary>
    /// Empty strings are skipped, so an empty list or one made only of "" returns null. The highest
    /// count wins. breakTiesInFavorOf wins any tie at the top count whether it is enumerated before
    /// or after its rival. Other ties go to whichever key the dictionary enumerates first. Example:
    /// for ["a","b","b","a"] with favour "b", a reaches 2 first, then b ties at 2 and takes over
    /// because it is favoured.
    /// </summary>
    public static string getMostCommonStringInList(List<string> theList, string breakTiesInFavorOf) {
        string result = null;
        Dictionary<string, int> numsPerString = new Dictionary<string, int>();
        for (int i = 0; i < theList.Count; i++) {
            if (theList[i].Length > 0) {
                if (numsPerString.ContainsKey(theList[i])) {
                    numsPerString[theList[i]]++;
                } else {
                    numsPerString.Add(theList[i], 1);
                }
            }
        }
        int highestNum = 0;
        foreach(KeyValuePair<string, int> kvp in numsPerString) {
            if (kvp.Value > highestNum) {
                highestNum = kvp.Value;
                result = kvp.Key;
            } else if ((kvp.Value == highestNum) && (kvp.Key == breakTiesInFavorOf)) {
                result = kvp.Key;
            }
        }
        return result;
    }
    
    /// <summary>
    /// Ints are value types, so this element-by-element copy is fully independent. Null input gives
    /// an empty list.
    /// </summary>
    public static List<int> cloneIntList(List<int> theList) {
        List<int> result = new List<int>();
        if (theList != null) {
            for (int i = 0; i < theList.Count; i++) {
                int entryInCurrentList = theList[i];
                result.Add(entryInCurrentList);
            }
        }
        return result;
    }

    /// <summary>
    /// Builds new inner lists so that the copy and the source can be changed independently. Null
    /// input gives an empty outer list.
    /// </summary>
    public static List<List<int>> cloneIntDoubleList(List<List<int>> theList) {
        List<List<int>> result = new List<List<int>>();
        if (theList != null) {
            for (int i = 0; i < theList.Count; i++) {
                List<int> subList = new List<int>();
                for (int j = 0; j < theList[i].Count; j++) {
                    int entryInCurrentList = theList[i][j];
                    subList.Add(entryInCurrentList);
                }
                result.Add(subList);
            }
        }
        return result;
    }

    /// <summary>
    /// getSpecies signals an unknown name with the name "NOT FOUND". In that case this returns an
    /// empty string instead of that entry's description.
    /// </summary>
    public static string getSpeciesDescription(string speciesName) {
        Logger.Log("running getSpeciesDescription(); speciesName = " + speciesName);
        string result = "";
        Species speciesInfo = getSpecies(speciesName);
        if (speciesInfo.name != "NOT FOUND") {
            result = speciesInfo.desc;
        }
        Logger.Log("   retrieved speciesInfo.name " + speciesInfo.name + " with desc " + speciesInfo.desc);
        return result;
    }

    /// <summary>
    /// species null picks from allClasses. "" or "-ANY-" also starts from all classes, but still
    /// applies exclusions.
    /// </summary>
    public static string pickClassAtRandom(string species, List<string> excludedClasses = null) {
        // This first pick is kept only when species is non-null, no allowable class survives, and
        // the species has no fallback below. An unlisted species such as "Dragon", or "Spirit"
        // with "Spirit" excluded, therefore still returns a random class from allClasses.
        string result = pickFromAmongStrings(allClasses);
        if (species != null) {
            Logger.Log("running pickClassAtRandom(); species = " + species);
            List<string> allowableClasses = new List<string>();
            if (species == "Spriggat") {
                allowableClasses.Add("Dark Spriggat");
                allowableClasses.Add("Frost Spriggat");
                allowableClasses.Add("Golden Spriggat");
                allowableClasses.Add("Red Spriggat");
            } else if (species == "Golem") {
                allowableClasses.Add("Bronze Golem");
                allowableClasses.Add("Stone Golem");
            } else if (species == "Human") {
                allowableClasses.Add("Assassin");
                allowableClasses.Add("Axefighter");
                allowableClasses.Add("Bowman");
                allowableClasses.Add("Cavalier");
                allowableClasses.Add("Crossbowman");
                allowableClasses.Add("Engineer");
                allowableClasses.Add("Spearman");
                allowableClasses.Add("Swordsman");
                allowableClasses.Add("Cryokineticist");
                allowableClasses.Add("Psy Healer");
                allowableClasses.Add("Kineticist");
                allowableClasses.Add("Mentalist");
                allowableClasses.Add("Photokineticist");
                allowableClasses.Add("Pyrokineticist");
                allowableClasses.Add("Skiakineticist");
            } else if (species == "Lissit") {
                allowableClasses.Add("Barudit");
                allowableClasses.Add("Gasul");
            } else if (species == "Shadowling") {
                allowableClasses.Add("Cryokineticist");
                allowableClasses.Add("Psy Healer");
                allowableClasses.Add("Kineticist");
                allowableClasses.Add("Mentalist");
                allowableClasses.Add("Photokineticist");
                allowableClasses.Add("Pyrokineticist");
                allowableClasses.Add("Skiakineticist");
            } else if (species == "Spirit") {
                allowableClasses.Add("Spirit");
            } else if (species == "" || species == "-ANY-") {
                allowableClasses = cloneStringList(allClasses);
            }
            Logger.Log("   " + allowableClasses.Count + " possible classes");
            if (excludedClasses != null) {
                Logger.Log("   " + excludedClasses.Count + " excluded classes");
                // Both loops run backwards, and the break after RemoveAt stops comparing an index
                // that has already been removed.
                for (int i = allowableClasses.Count - 1; i >= 0; i--) {
                    for (int j = excludedClasses.Count - 1; j >= 0; j--) {
                        if (allowableClasses[i] == excludedClasses[j]) {
                            allowableClasses.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
            // When exclusions empty the list, these fallbacks ignore excludedClasses. A Human with
            // every class excluded still gets Kineticist or Engineer.
            if (allowableClasses.Count == 0) {
                if (species == "Human") {
                    result = pickFromString("Kineticist/Engineer", '/');
                } else if (species == "Lissit") {
                    result = "Gasul";
                } else if (species == "Golem") {
                    result = pickFromString("Stone Golem/Bronze Golem", '/');
                } else if (species == "Shadowling") {
                    result = "Kineticist";
                }
            } else {
                result = pickFromAmongStrings(allowableClasses);
            }
        } else {
            result = pickFromAmongStrings(allClasses);
        }

        Logger.Log("   Chosen Class: " + result);
        return result;
    }

    public static int getDefaultNumOfStartingSkills(string charClass) {
        // A startingSkillNum of 0 counts as unset, so such a class gets the default of 2; a class
        // cannot ask for zero starting skills here.
        int result = 2;
        CharClass theClass = getCharClass(charClass);
        if (theClass.startingSkillNum != 0) {
            result = theClass.startingSkillNum;
        }
        return result;
    }

    public static string getClassDescription(string charClass) {

        // Falls back to placeholder text when the class has no desc, including classes that
        // getCharClass does not know.
        string result = "This class is a mystery...";
        CharClass theClass = getCharClass(charClass);
        if (theClass.desc != null) {
            result = theClass.desc;
        }
        return result;
    }

    public static string getShortClassDescription(string charClass) {

        // Same fallback rule as getClassDescription, applied to the shortDesc field.
        string result = "This class is a mystery...";
        CharClass theClass = getCharClass(charClass);
        if (theClass.shortDesc != null) {
            result = theClass.shortDesc;
        }
        return result;
    }

    public static string getStatusEffectDescription(string statFX) {
        // Status names must match exactly, including case. Any unlisted name returns an empty
        // string.
        string result = "";
        if (statFX == "Alert") { result = "+1 Counterattacks and +1 Reflexes."; }
        else if (statFX == "Back Guarded") { result = "Cannot be backstabbed or sidestabbed."; }
        else if (statFX == "Blinded") { result = "-150 Accuracy, cannot Dodge."; }
        else if (statFX == "Burning") { result = "20% of maximum Health in Heat damage each round."; }
        else if (statFX == "Clarity") { result = "+50% Accuracy; can spot Hidden units."; }
        else if (statFX == "Clouded") { result = "-50% Base Psy."; }
        else if (statFX == "Defending") { result = "50% chance to block non-Mental attacks."; }
        else if (statFX == "Disarmed") { result = "The target's equipped weapon becomes unequipped."; }
        else if (statFX == "Distracted") { result = "-1 Counterattacks and -1 Reflexes."; }
        else if (statFX == "Enthralled") { result = "Under the enemy's command."; }
        else if (statFX == "Focused") { result = "+50% Psy."; }
        else if (statFX == "Frozen") { result = "Can't move, act, dodge, counterattack. Crush Res. -25; Slash/Pierce Res. +50."; }
        else if (statFX == "Hardened") { result = "+50 to all physical resistances."; }
        else if (statFX == "Heavy") { result = "Unable to fly while moving."; }
        else if (statFX == "Hidden") { result = "Invisible to the enemy; ends if they attack or heal another unit."; }
        else if (statFX == "Immobilized") { result = "Can't move or Dodge; Reflexes set to 0."; }
        else if (statFX == "Levitating") { result = "Flies while moving."; }
        else if (statFX == "Lucid") { result = "+25% Psy and +1 Reflexes."; }
        else if (statFX == "Move Bonus") { result = "+40% Speed."; }
        else if (statFX == "New Turn") { result = "Gains a new turn."; }
        else if (statFX == "Poisoned") { result = "10% of maximum Health in Poison damage each round."; }
        else if (statFX == "Preempting") { result = "-1 Reflexes: stops incoming attack via counterattack."; }
        else if (statFX == "Regenerating") { result = "10% of maximum Health recovered each round."; }
        else if (statFX == "Shining") { result = "+30 Dodge."; }
        else if (statFX == "Sick") { result = "Energy costs doubled, resting does nothing."; }
        else if (statFX == "Slowed") { result = "Speed halved, Reflexes set to 0, cannot Dodge."; }
        else if (statFX == "Softened") { result = "-50 to all physical resistances."; }
        else if (statFX == "Strengthened") { result = "+25% Strength."; }
        else if (statFX == "Stunned") { result = "Can't move, act or Dodge; Counterattacks, Reflexes set to 0; -100 Drowning Res."; }
        else if (statFX == "Talkable") { result = "May be willing to talk to certain characters..."; }
        else if (statFX == "Weakened") { result = "-50% Strength."; }
        return result;
    }

    /// <summary>
    /// A null string, or text that is neither "true"/"false" (any case) nor a number, returns
    /// defaultToValue. Numbers above 0 are true, and 0 or negatives are false. For example "2"
    /// gives true, "-3" gives false, and "yes" gives the default. A number too large for int parses
    /// to 0 and so gives false.
    /// </summary>
    public static bool stringToBool(string theString, bool defaultToValue = false) {
        bool result = defaultToValue;
        if (theString != null) {
            if (stringToAllLowerCase(theString) == "true") {
                result = true;
            } else if (stringToAllLowerCase(theString) == "false") {
                result = false;
            } else if (isStringANumber(theString)) {
                int theInt = 0;
                int.TryParse(theString, out theInt);
                if (theInt > 0) {
                    result = true;
                } else {
                    result = false;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Produces lowercase "true"/"false", which stringToBool reads back to the same value.
    /// </summary>
    public static string boolToString(bool theBool) {
        string result = "false";
        if (theBool == true) { result = "true"; }
        return result;
    }

    //for unique character visuals feature
    public static string getFacialExpressionFromPersonalityTrait(string predTrait) {
        // Traits with slash-separated options get a random pick through pickFromString.
        // Pessimistic lists Concerned twice, so it fills two of its three options. Unknown traits
        // give an empty string.
        string result = "";
            if (predTrait == "Arrogant") { result = "Irritated"; }
            else if (predTrait == "Awkward") { result = "Concerned"; }
            else if (predTrait == "Cheerful") { result = pickFromString("Happy/Excited", '/'); }
            else if (predTrait == "Depressive") { result = "Sad"; }
            else if (predTrait == "Flirtatious") { result = pickFromString("Wink/Mean", '/'); }
            else if (predTrait == "Friendly") { result = pickFromString("Happy/Kind", '/'); }
            else if (predTrait == "Hot-tempered") { result = "Angry"; }
            else if (predTrait == "Jokester") { result = pickFromString("Wink/Mean/Happy", '/'); }
            else if (predTrait == "Kind") { result = "Kind"; }
            else if (predTrait == "Narcissistic") { result = pickFromString("Happy/Mean", '/'); }
            else if (predTrait == "Paranoid") { result = "Nervous"; }
            else if (predTrait == "Pessimistic") { result = pickFromString("Concerned/Concerned/Nervous", '/'); }
            else if (predTrait == "Suave") { result = "Wink"; }
            else if (predTrait == "Vindictive") { result = "Angry"; }
            else { result = ""; }
            return result;
        }

    public static void getAllMoods(List<Dictionary<string, string>> moodDictionaries) {
        // moodsLibrary is replaced with a new list on every call, so earlier entries are discarded
        // rather than merged.
        moodsLibrary = new List<Mood>();
        for (int i = 0; i < moodDictionaries.Count; i++) {
            Mood newEntry = new Mood();
            // Keys are matched exactly. Unrecognised keys are ignored, and a missing key leaves
            // that Mood field at whatever the Mood constructor set. The statFX, allowedActivities
            // and grantsActivities values are slash-separated lists.
            foreach (KeyValuePair<string, string> kvp in moodDictionaries[i]) {
                if (kvp.Key.ToString() == "name") {
                    newEntry.name = kvp.Value.ToString();
                } else if (kvp.Key.ToString() == "preface") {
                    newEntry.narrPreface = kvp.Value.ToString();
                } else if (kvp.Key.ToString() == "statFX") {
                    string statFXList = kvp.Value.ToString();
                    newEntry.imposesStatusFX = splitString(statFXList, '/');
                } else if (kvp.Key.ToString() == "allowedActivities") {
                    string acceptedCampActivities = kvp.Value.ToString();
                    newEntry.allowsCampActivities = splitString(acceptedCampActivities, '/');
                } else if (kvp.Key.ToString() == "grantsActivities") {
                    string grantedCampActivities = kvp.Value.ToString();
                    newEntry.grantsCampActivities = splitString(grantedCampActivities, '/');
                }
            }
            moodsLibrary.Add(newEntry);
        }
        Logger.Log("   created moodsLibrary with " + moodsLibrary.Count + " entries");
    }

}
