/*
 * Expands placeholder tokens in dialogue text and in strings assembled from construction tokens
 * into display-ready text for TextMeshPro. A single static method runs a fixed sequence of passes
 * over one working string. First come global game-state tokens. Then come bracket and brace
 * tokens, resolved through ActionRunner's script values and lists, the current dialogue's branches
 * and the loaded characters. Next, per-character tokens are filled once two character slots are
 * assigned. Last come rich-text tags, punctuation shortcuts and an English a/an fix. Because each
 * pass works on the output of the one before it, the order of passes decides which token is
 * matched where one spelling could overlap another. The textIsAnAction flag skips the ID lookup,
 * pronouns, the ;; comma rule and the article fix, so action text keeps those spellings.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;
using System.Text.RegularExpressions;

public static partial class Util
{   
    // replace any relevant tags according to data in the dialogueInfo--typically the caller will be a dialogue
    // box, but it's also called in a handful of places to form coherent strings out of strings culled from possible 
    // construction tokens
    public static string processText( string rawText, DialogueInfo dialogueInfo, bool swapUnits, List<LoadedCharacter> loadedCharacters = null, bool textIsAnAction = false )
    {
        // Only the PICKFROMLIST pass writes and reads this index; it holds the entry drawn at
        // random for the token being replaced.
        int listPos = 0;

        // Every pass below reassigns this working copy, so each pass sees the output of all
        // earlier ones. A value substituted early, such as a name or a list entry, can still be
        // changed by later passes like the pronoun swaps, the -- to dash rule or the a/an fix.
        string processedText = rawText;

        // first, some stand-alones...
        if ( processedText.Contains( "-NL-" ) )
        {
            // -NL- becomes one newline. The Contains guards used throughout only save work,
            // because String.Replace leaves the text unchanged when the token is absent.
            processedText = processedText.Replace( "-NL-", "\n" );
        }

        if ( processedText.Contains( "-NN-" ) )
        {
            // -NN- expands to six newlines in a row.
            processedText = processedText.Replace( "-NN-", "\n\n\n\n\n\n" );
        }

        if ( ( processedText.Contains( "-SCENE-" ) ) && ( dialogueInfo.sceneName != null ) )
        {
            // When sceneName is null this branch is skipped, so the -SCENE- token stays in the
            // output verbatim rather than being removed.
            processedText = processedText.Replace( "-SCENE-", dialogueInfo.sceneName );
        }

        if ( processedText.Contains( "-CONV ID-" ) )
        {
            // Unlike -SCENE-, -CONV ID- is always consumed: it becomes an empty string when there
            // is no dialogue or the dialogue has no convID.
            string convID = "";
            if ( ( dialogueInfo.dialogue != null ) && ( dialogueInfo.dialogue.convID != null ) )
            {
                convID = dialogueInfo.dialogue.convID;
            }
            processedText = processedText.Replace( "-CONV ID-", convID );
        }

        if ( processedText.Contains( "-DAYSPASSED-" ) )
        {
            // daysPassed, food, aura and currRoster are static members of Util, so these tokens
            // report global game state rather than anything carried in dialogueInfo.
            processedText = processedText.Replace( "-DAYSPASSED-", daysPassed.ToString() );

        }

        if ( processedText.Contains( "-DAYOFTHEMONTH-" ) )
        {
            processedText = processedText.Replace( "-DAYOFTHEMONTH-", getDayOfMonth().ToString() );
        }

        if ( processedText.Contains( "-DAYOFTHEWEEK-" ) )
        {
            processedText = processedText.Replace( "-DAYOFTHEWEEK-", getDayOfWeek().ToString() );
        }

        if ( processedText.Contains( "-FOOD-" ) )
        {
            processedText = processedText.Replace( "-FOOD-", food.ToString() );
        }

        if ( processedText.Contains( "-AURA-" ) )
        {
            processedText = processedText.Replace( "-AURA-", aura.ToString() );
        }

        if ( processedText.Contains( "-WINAURA-" ) )
        {
            // -WINAURA- is read from dialogueInfo, unlike -AURA- just above, which uses the global
            // aura value.
            processedText = processedText.Replace( "-WINAURA-", dialogueInfo.winAura.ToString() );
        }

        if ( processedText.Contains( "-ROSTERSIZE-" ) )
        {
            // The roster size is recomputed from currRoster every time this token appears.
            processedText = processedText.Replace( "-ROSTERSIZE-", getRosterSize( currRoster ).ToString() );
        }

        if ( processedText.Contains( "-PAYROLL-" ) )
        {
            // The payroll figure is computed from the loadedCharacters argument together with the
            // current roster.
            processedText = processedText.Replace( "-PAYROLL-", getPayroll( loadedCharacters, currRoster ).ToString() );
        }

        if ( processedText.Contains( "-APPETITE-" ) )
        {
            processedText = processedText.Replace( "-APPETITE-", getPayroll( loadedCharacters, currRoster ).ToString() );
        }

        if ( ( processedText.Contains( "-TOPIC-" ) ) && ( dialogueInfo.topic != null ) )
        {
            // Like -SCENE-, -TOPIC- is left in place when dialogueInfo has no topic.
            processedText = processedText.Replace( "-TOPIC-", dialogueInfo.topic );
        }

        if ( ( processedText.Contains( "-PLAYERTURN-" ) ) && ( dialogueInfo != null ) )
        {
            // The turn and combat tokens from here through -ATKY- read numeric fields of
            // dialogueInfo and are skipped, leaving the token visible, when dialogueInfo is null.
            processedText = processedText.Replace( "-PLAYERTURN-", dialogueInfo.moveTurn.ToString() );
        }

        if ( ( processedText.Contains( "-PLAYERARMY-" ) ) && ( dialogueInfo != null ) )
        {
            processedText = processedText.Replace( "-PLAYERARMY-", dialogueInfo.currArmyNum.ToString() );
        }

        if ( ( processedText.Contains( "-TURN-" ) ) && ( dialogueInfo != null ) )
        {
            // -TURN- is the absolute turn count, while -FULLTURN- below uses the number of full
            // rounds passed. Neither spelling occurs inside the other or inside -PLAYERTURN-, so
            // the order of these three replacements does not matter.
            processedText = processedText.Replace( "-TURN-", dialogueInfo.absoluteTurn.ToString() );
        }

        if ( ( processedText.Contains( "-FULLTURN-" ) ) && ( dialogueInfo != null ) )
        {
            processedText = processedText.Replace( "-FULLTURN-", dialogueInfo.roundsPassed.ToString() );
        }

        if ( processedText.Contains( "-SCORE-" ) )
        {
            // The total score comes from getTotalScore at the moment the text is processed.
            processedText = processedText.Replace( "-SCORE-", getTotalScore().ToString() );
        }

        if ( ( processedText.Contains( "-DMG-" ) ) && ( dialogueInfo != null ) )
        {
            processedText = processedText.Replace( "-DMG-", dialogueInfo.dmgAmt.ToString() );
        }

        if ( ( processedText.Contains( "-ATKX-" ) ) && ( dialogueInfo != null ) )
        {
            processedText = processedText.Replace( "-ATKX-", dialogueInfo.atkX.ToString() );
        }

        if ( ( processedText.Contains( "-ATKY-" ) ) && ( dialogueInfo != null ) )
        {
            processedText = processedText.Replace( "-ATKY-", dialogueInfo.atkY.ToString() );
        }

        // and list-position-of last item in list style (param = listname)
        if (processedText.Contains("LASTINLIST["))
        {
            Logger.Log("     detected 1 or more calls for list end positions in text:" + processedText);
            // Matches LASTINLIST[ followed by any run of characters other than ] and then one
            // closing ], so a list name can never contain ]. The match set is taken once, from the
            // text as it stands before the loop starts.
            var toDeal = new Regex(@"LASTINLIST\[[^\]]*\]{1}").Matches(processedText);
            foreach (Match m in toDeal)
            {
                Logger.Log("     match in text: value " + m.Value + " , index " + m.Index);
                string stringValue = m.ToString();
                // Drops the closing bracket and then the prefix, so LASTINLIST[loot] leaves just
                // loot as the list name.
                string listName = stringValue.Remove( stringValue.Length -1 ).Replace( "LASTINLIST[", "" );
                // ActionRunner holds the script lists. The token is replaced by the end position
                // it reports for that list, written as decimal digits.
                int listEndPos = ActionRunner.getListEndPos(listName);
                string listEndPosString = "" + listEndPos;
                Logger.Log("     replacing " + stringValue + " with " + listEndPosString );
                // Replace swaps every copy of this exact token at once. A later match with the
                // same text then finds nothing left to replace, and it would have produced the
                // same value anyway.
                processedText = processedText.Replace(stringValue, listEndPosString);
            }
        }

        // check if there's an int range present; this is formatted like RANGE[0,5] for one or more of any size;
        // replace with a (semi-random) int chosen from within range
        if (processedText.Contains("RANGE[")) 
        {
            Logger.Log("     detected 1 or more int ranges in text:" + processedText);
            // RANGE arguments are everything between RANGE[ and the first ] that follows it.
            var toDeal = new Regex(@"RANGE\[[^\]]*\]{1}").Matches(processedText);
            // diff is how much the text has grown or shrunk from replacements made so far in this
            // loop. m.Index still counts positions in the text as it was when the matches were
            // collected, so diff is added to translate each index into the current text.
            int diff = 0;
            foreach (Match m in toDeal)
            {
                Logger.Log(
                    "     match in text: value " + m.Value + " , index " + m.Index + 
                    " , length " + m.ToString().Length + "; processedText.Length = " + processedText.Length);
                string stringValue = m.ToString();
                // After the closing bracket and the prefix are stripped, RANGE[0,5] becomes 0,5.
                // intRng then parses this and draws one value from it.
                string rangeString = stringValue.Remove(stringValue.Length-1);
                rangeString = rangeString.Replace( "RANGE[", "" );
                intRng r = new intRng();
                r.Parse(rangeString);
                int choseFromRange = r.ChooseFromRange();
                string choseValue = "" + choseFromRange;
                // index is where this token ends in the current text. For the text RANGE[1,3] and
                // RANGE[5,9], the first match starts at 0 with length 10, so index is 10. If that
                // match rolls 2, diff becomes 1 - 10 = -9. The second match starts at 15 in the
                // original text, so its index is 15 - 9 + 10 = 16, the end of "2 and RANGE[5,9]".
                int index = m.Index + diff + m.ToString().Length;
                string firstHalf = processedText.Substring(0,index);
                string theRest = processedText.Substring(index,processedText.Length-index);
                // Replacing only inside firstHalf keeps later copies of the same token out of
                // reach, so two identical RANGE tokens each get their own roll. Any earlier copy
                // inside firstHalf has already become a number, so only the current token matches.
                processedText = firstHalf.Replace( stringValue, choseValue ) + theRest;
                // Adds this replacement's length change so the next match's index lines up with
                // the rewritten text.
                diff = diff + choseValue.Length - m.ToString().Length;
            }
        }

        // check if there's one or more of these that need checking
        if ( ( loadedCharacters != null ) && ( !textIsAnAction ) && ( processedText.Contains( "ID[" ) ) )
        {
            // ID tokens are resolved only when the caller passed loadedCharacters and the text is
            // not action text. Otherwise they pass through unchanged for whatever handles them
            // later.
            Logger.Log( "     detected 1 or more script IDs in text:" + processedText );
            var toDeal = new Regex( @"ID\[[^\]]*\]{1}" ).Matches( processedText );
            foreach ( Match m in toDeal )
            {
                Logger.Log( "     match in text: value " + m.Value + " , index " + m.Index );
                string stringValue = m.ToString(); // careful to actually operate on this, not m.Value--that doesn't acct for prev replaces
                string replaceValue = "";
                // Strips ID[ and every ], leaving the script ID digits; ID[12] gives 12.
                string scriptIDString = stringValue.Replace( "ID[", "" ).Replace( "]", "" );
                int scriptID = -1;
                Int32.TryParse( scriptIDString, out scriptID );
                // A parsed ID below zero skips the search, so replaceValue stays empty and the
                // token is simply removed.
                if ( scriptID > -1 )
                {
                    Logger.Log( "   searching for unit with scriptID " + scriptID + " out of " + loadedCharacters.Count + " units in loadedCharacters" );
                    // Walks the list from the end and stops at the first hit, so when several
                    // characters share a scriptID the one listed last wins. An ID with no matching
                    // character also removes the token, because replaceValue stays empty.
                    for ( int l = loadedCharacters.Count - 1; l >= 0; l-- )
                    {

                        // This is logging only: every scripted character examined is listed, to
                        // trace a lookup that fails.
                        if ( loadedCharacters[l].scriptID > -1 )
                        {
                            Logger.Log( "    " + loadedCharacters[l].getName() + " has scriptID " + loadedCharacters[l].scriptID );
                        }
                        if ( loadedCharacters[l].scriptID == scriptID )
                        {
                            Logger.Log( "     found match: " + loadedCharacters[l].getName() + " the " + loadedCharacters[l].charClass );
                            replaceValue = loadedCharacters[l].getName();
                            break;
                        }
                    }
                }
                Logger.Log( "     replacing " + stringValue + " with " + replaceValue );
                // A global replace is used here, so every copy of the same ID token gets the same
                // name in one step.
                processedText = processedText.Replace( stringValue, replaceValue );
            }
        }

        // check if there's -custom int- or -custom string- values that need replacing!
        if ( processedText.Contains( "-VAL:" ) )
        {
            Logger.Log( "     detected 1 or more custom ints in text:" + processedText );
            // Custom-value tokens are delimited by hyphens, as in -VAL:gold-. The name may not
            // contain a hyphen, because the first hyphen after VAL: ends the match.
            var toDeal = new Regex( @"-{1}VAL:[^\-]*\-{1}" ).Matches( processedText );
            foreach ( Match m in toDeal )
            {
                string stringValue = m.ToString(); // careful to actually operate on this, not m.Value--that doesn't acct for prev replaces
                string replaceValue = stringValue;
                replaceValue = replaceValue.Replace( "-VAL:", "" );
                // Since the name holds no hyphen, removing every hyphen only strips the closing
                // delimiter.
                replaceValue = replaceValue.Replace( "-", "" );
                // The script variable's int value is written into the text as decimal digits,
                // replacing every copy of the token.
                int valIfInt = ActionRunner.getIntValue( replaceValue );
                replaceValue = "" + valIfInt;
                processedText = processedText.Replace( stringValue, replaceValue );
            }
        }

        if ( processedText.Contains( "-STR:" ) )
        {
            Logger.Log( "     detected 1 or more custom strings in text:" + processedText );
            // Follows the same hyphen scheme as -VAL:, but the variable is fetched from
            // ActionRunner as a string and inserted as is.
            var toDeal = new Regex( @"-{1}STR:[^\-]*\-{1}" ).Matches( processedText );
            foreach ( Match m in toDeal )
            {
                Logger.Log( "     match in text: value " + m.Value + " , index " + m.Index );
                string stringValue = m.ToString(); // careful to actually operate on this, not m.Value--that doesn't acct for prev replaces
                string replaceValue = stringValue;
                replaceValue = replaceValue.Replace( "-STR:", "" );
                replaceValue = replaceValue.Replace( "-", "" );
                // The name passed here is the text between STR: and the closing hyphen, with no
                // hyphens left in it.
                replaceValue = ActionRunner.getStringValue( replaceValue );
                Logger.Log( "     replacing " + stringValue + " with " + replaceValue );
                processedText = processedText.Replace( stringValue, replaceValue );
            }
        }
        // is it a list, and if so, do we just choose a random one or is there a formal listPos attached?
        if (processedText.Contains("PICKFROMLIST{"))
        {
            Logger.Log("     detected 1 or more pick-from-custom-string-list thingies in text:" + processedText);
            // PICKFROMLIST uses braces rather than brackets, and the list name runs up to the
            // first }.
            var toDeal = new Regex(@"PICKFROMLIST\{[^\}]*\}{1}").Matches(processedText);
            foreach (Match m in toDeal)
            {
                Logger.Log("     match in text: value " + m.Value + " , index " + m.Index);
                string stringValue = m.ToString(); // careful to actually operate on this, not m.Value--that doesn't acct for prev replaces
                string listName = stringValue.Remove( stringValue.Length -1 ).Replace( "PICKFROMLIST{", "" );
                // Looks up the named script list in ActionRunner. Its Count is read straight away,
                // so the list that comes back is expected to be non-null.
                List<string> theList = ActionRunner.getList(listName);
                string replaceValue = "";
                // An empty list removes the token, because replaceValue stays empty; otherwise one
                // entry is drawn at random.
                if (theList.Count > 0)
                {
                    listPos = getRandomInt(0, theList.Count);
                    listPos = getRandomInt(0, theList.Count);
                    // The drawn index reads the entry directly, with theList.Count passed as the
                    // upper bound of the draw.
                    replaceValue = theList[listPos];
                    Logger.Log("        picked listPos " + listPos + "; choseValue = " + replaceValue);
                }
                // The replacement is global, so every copy of the same PICKFROMLIST token receives
                // this one entry rather than separate draws.
                processedText = processedText.Replace( stringValue, replaceValue );
            }
        }
       // is it a list, and if so, do we just choose a random one or is there a formal listPos attached?
       if ( processedText.Contains( "LIST{" ) )
        {
            // This pass has to follow PICKFROMLIST. The LIST{ pattern also matches the tail of a
            // PICKFROMLIST{...} token, and run first it would consume that tail and leave the word
            // PICKFROM behind.
            Logger.Log( "     detected 1 or more custom string list entries in text:" + processedText );
            var toDeal = new Regex( @"LIST\{[^\}]*\}{1}" ).Matches( processedText );
            foreach ( Match m in toDeal )
            {
                string stringValue = m.ToString(); // careful to actually operate on this, not m.Value--that doesn't acct for prev replaces
                string listValue = stringValue.Remove(stringValue.Length-1).Replace("LIST{","");
                // LIST{name,pos} is split in two at a comma into the list name and the position.
                // For example, LIST{weapons,2} asks ActionRunner for the entry at position 2 of
                // weapons.
                List<string> splitListValue = splitStringInTwo( listValue, ',' );
                // Without a second part there is no position, so the token is left untouched in
                // the text.
                if ( splitListValue.Count > 1 )
                {
                    int valAtEnd = 0;
                    // Int32.TryParse sets valAtEnd to 0 when the position is not a number, so
                    // LIST{weapons,x} reads position 0.
                    Int32.TryParse(splitListValue[1],out valAtEnd);
                    string replaceValue = ActionRunner.getListValue(splitListValue[0],valAtEnd);
                    processedText = processedText.Replace( stringValue, replaceValue );
                }
            }
        }

        // PICK{}
        if ( processedText.Contains( "PICK{" ) )
        {
            Logger.Log( "     detected 1 or more alternative PICK strings in text:" + processedText );
            // PICK{a|b|c} offers alternatives separated by |, and exactly one of them replaces the
            // token. The options cannot contain }, because the first } ends the match.
            var toDeal = new Regex( @"PICK\{[^\}]*\}{1}" ).Matches( processedText );
            // diff and the firstHalf split below work exactly as in the RANGE pass, so repeated
            // identical PICK tokens are each chosen separately instead of all sharing one pick.
            int diff = 0;
            foreach ( Match m in toDeal )
            {
                Logger.Log( "     match in text: value " + m.Value + " , index " + m.Index );
                string stringValue = m.ToString();
                string pickString = stringValue.Remove(stringValue.Length-1);
                pickString = pickString.Replace( "PICK{", "" );
                // Empty options between bars are passed on as they come back from splitString.
                // Whether they can be chosen depends on pickFromAmongStrings.
                List<string> toPickFrom = splitString(pickString,'|');
                Logger.Log("     " + toPickFrom.Count + " options detected: " + pickString);
                // The chosen option reuses pickString, which from here on holds the replacement
                // text, not the raw options.
                pickString = pickFromAmongStrings(toPickFrom);
                int index = m.Index+diff+m.ToString().Length;
                string firstHalf = processedText.Substring(0,index);
                string theRest = processedText.Substring(index,processedText.Length-index);
                processedText = firstHalf.Replace( stringValue, pickString ) + theRest;
                // Adds this replacement's length change so the next match's index lines up with
                // the rewritten text.
                diff = diff + pickString.Length - m.ToString().Length;
            }
        }

        // BRANCH[] requires a teensy bit more work, alas
        if ( processedText.Contains( "BRANCH[" ) )
        {
            Logger.Log( "     detected 1 or more branch names in text:" + processedText );
            // Branch names can only be resolved against a dialogue. With no dialogue the BRANCH
            // tokens stay in the text unchanged.
            if ( dialogueInfo.dialogue != null )
            {
                var toDeal = new Regex( @"BRANCH\[[^\]]*\]{1}" ).Matches( processedText );
                foreach ( Match m in toDeal )
                {
                    Logger.Log( "     match in text: value " + m.Value + " , index " + m.Index );
                    Logger.Log( "     pulling branch number from dialogue " + dialogueInfo.dialogue.convID );
                    string stringValue = m.ToString();
                    string branchName = stringValue.Remove( stringValue.Length - 1 );
                    branchName = branchName.Replace( "BRANCH[", "" );
                    // getBranchByName returns the number of the named branch in this dialogue,
                    // which replaces every copy of the token as digits.
                    int bNum = dialogueInfo.dialogue.getBranchByName( branchName );
                    string bNumString = "" + bNum;
                    Logger.Log( "     replacing " + stringValue + " with " + bNumString );
                    processedText = processedText.Replace( stringValue, bNumString );
                }
            }
        }
        // OK, now set char assignments
        LoadedCharacter char1Data = new LoadedCharacter();
        // Slot 1 feeds the plain tokens such as -NAME-, -CLASS- and the pronouns, and slot 2 feeds
        // the 2-suffixed ones. By default slot 1 is the triggerer and slot 2 the secondary
        // character, and swapUnits reverses that. Both branches assign straight from dialogueInfo,
        // so a slot is null whenever the matching field is.
        LoadedCharacter char2Data = new LoadedCharacter();
        if ( !swapUnits )
        {
            char1Data = dialogueInfo.triggererData;
            char2Data = dialogueInfo.secondaryCharData;
        }
        else
        {
            char1Data = dialogueInfo.secondaryCharData;
            char2Data = dialogueInfo.triggererData;
        }

        // start with those matching char2, because then we can remove them
        if ( char2Data != null )
        {
            // Uses char2's first stored expletive. Char1 inside it stands for the expletive's
            // owner and is replaced by char2's first name before insertion.
            if ( ( processedText.Contains( "-EXPL2-" ) ) && ( char2Data.expletive != null ) && ( char2Data.expletive.Count > 0 ) )
            {
                string expl = char2Data.expletive[0];
                expl = expl.Replace( "Char1", char2Data.charName[0] );
                processedText = processedText.Replace( "-EXPL2-", expl );
            }

            if ( ( processedText.Contains( "-CHAR2UNIQUEID-" ) ) )
            {
                // -CHAR2UNIQUEID- and -CHAR2ARMY- below print char2's numeric id and army number
                // as text.
                processedText = processedText.Replace( "-CHAR2UNIQUEID-", char2Data.uniqueID.ToString() );
            }

            if ( ( processedText.Contains( "-CHAR2ARMY-" ) ) )
            {
                processedText = processedText.Replace( "-CHAR2ARMY-", char2Data.unitArmy.ToString() );
            }

            if ( ( char2Data.charClass != null ) && ( processedText.Contains( "-CLASS2-" ) ) )
            {
                processedText = processedText.Replace( "-CLASS2-", char2Data.charClass );
            }

            if ( ( processedText.Contains( "-CHAR2GOD-" ) ) )
            {
                // Draws one of char2's worships bio details. The replace is global, so every
                // -CHAR2GOD- in the text gets the same pick.
                List<string> toChooseFrom = char2Data.getBioDetails( "worships" );
                processedText = processedText.Replace( "-CHAR2GOD-", pickFromAmongStrings( toChooseFrom ) );
            }

            // -CHAR2BIO:bioDetail- is used to reference custom 1:many character details
            if ( ( processedText.Contains( "-CHAR2BIO:" ) ) )
            {
                Logger.Log( "     detected 1 or more biographical details in text:" + processedText );
                // -CHAR2BIO:detail- follows the same hyphen rules as -VAL:, and the detail name
                // between the colon and the closing hyphen is passed to getBioDetails.
                var toDeal = new Regex( @"-{1}CHAR2BIO:[^\-]*\-{1}" ).Matches( processedText );
                foreach ( Match m in toDeal )
                {
                    string stringValue = m.ToString();
                    string bioDetail = stringValue;
                    bioDetail = bioDetail.Replace( "-CHAR2BIO:", "" );
                    bioDetail = bioDetail.Replace( "-", "" );
                    List<string> toChooseFrom = char2Data.getBioDetails( bioDetail );
                    // When char2 has no entries for that detail, the token is left in place rather
                    // than removed.
                    if ( toChooseFrom.Count > 0 )
                    {
                        bioDetail = pickFromAmongStrings( toChooseFrom );
                        Logger.Log( "     replacing " + stringValue + " with " + bioDetail );
                        processedText = processedText.Replace( stringValue, bioDetail );
                    }
                }
            }



            // respond to x/y/elev. values, which provides the ability to reference referencing other units' locations, or even
            // specific map tiles
            if ( char2Data.coords != null )
            {
                // coords is ordered y, x, elevation. Each token is filled only when the list is
                // long enough to hold its entry; otherwise the token stays.
                if ( ( processedText.Contains( "-CHAR2Y-" ) ) && ( char2Data.coords.Count > 0 ) )
                {
                    processedText = processedText.Replace( "-CHAR2Y-", "" + char2Data.coords[0] );
                }

                if ( ( processedText.Contains( "-CHAR2X-" ) ) && ( char2Data.coords.Count > 1 ) )
                {
                    processedText = processedText.Replace( "-CHAR2X-", "" + char2Data.coords[1] );
                }

                if ( ( processedText.Contains( "-CHAR2ELEV-" ) ) && ( char2Data.coords.Count > 2 ) )
                {
                    processedText = processedText.Replace( "-CHAR2ELEV-", "" + char2Data.coords[2] );
                }
            }

            // and finally proper names
            if ( ( char2Data.charName != null ) )
            {
                // Char2's displayed name is char1's nickname for char2 when one exists, otherwise
                // char2's first name. With neither, -CHAR2- stays in the text.
                if ( processedText.Contains( "-CHAR2-" ) )
                {
                    bool replacedWithNickname = false;
                    if ( char1Data != null )
                    {

                        // The nickname is requested from the slot-1 character using char2's
                        // uniqueID, so it follows swapUnits.
                        string nickname = char1Data.getNickname( char2Data.uniqueID );

                        if ( ( nickname != null ) && ( nickname.Length > 0 ) )
                        {
                            processedText = processedText.Replace( "-CHAR2-", nickname );
                            replacedWithNickname = true;
                        }
                    }
                    if ( ( !replacedWithNickname ) && ( char2Data.charName.Count > 0 ) )
                    {
                        processedText = processedText.Replace( "-CHAR2-", char2Data.charName[0] );
                    }
                }

                // also set Char# the same way
                if ( processedText.Contains( "Char2" ) )
                {
                    // Bare Char2 is handled like -CHAR2-, except that the nickname always comes
                    // from dialogueInfo.triggererData, whatever swapUnits says. The log line reads
                    // charName[0] before the Count check below.
                    Logger.Log( "     processing Char2 in processText(); listenerData.charName = " + char2Data.charName[0] );
                    bool replacedWithNickname = false;

                    if ( dialogueInfo.triggererData != null )
                    {
                        string nickname = dialogueInfo.triggererData.getNickname( char2Data.uniqueID );

                        if ( ( nickname != null ) && ( nickname.Length > 0 ) )
                        {
                            Logger.Log( "     Char1 has a nickname for Char2: " + nickname + "! Using that instead." );
                            processedText = processedText.Replace( "Char2", nickname );
                            replacedWithNickname = true;
                        }
                    }
                    if ( ( !replacedWithNickname ) && ( char2Data.charName.Count > 0 ) )
                    {
                        processedText = processedText.Replace( "Char2", char2Data.charName[0] );
                    }
                }

                if ( processedText.Contains( "-ATTACKER-" ) )
                {
                    // -ATTACKER- always names the slot-2 character, through getName().
                    processedText = processedText.Replace( "-ATTACKER-", char2Data.getName() );
                }

                if ( ( char2Data.raceAndGender != null ) && ( !textIsAnAction ) )
                {
                    // The 2-suffixed pronoun placeholders are consumed here, before slot 1's plain
                    // himer/hiser/heshe pass further down. That later pass would otherwise match
                    // inside himer2 and leave a stray 2. Replace is case-sensitive, so the
                    // capitalised forms need their own calls.
                    processedText = processedText.Replace( "himer2", getPronoun( "himer", char2Data.raceAndGender ) );
                    processedText = processedText.Replace( "hiser2", getPronoun( "hiser", char2Data.raceAndGender ) );
                    processedText = processedText.Replace( "heshe2", getPronoun( "heshe", char2Data.raceAndGender ) );
                    processedText = processedText.Replace( "Himer2", getPronoun( "Himer", char2Data.raceAndGender ) );
                    processedText = processedText.Replace( "Hiser2", getPronoun( "Hiser", char2Data.raceAndGender ) );
                    processedText = processedText.Replace( "Heshe2", getPronoun( "Heshe", char2Data.raceAndGender ) );
                }
            }

            // The surname is the second charName entry, so this token needs at least two entries
            // and stays in place otherwise.
            if ( ( processedText.Contains( "-LNAME2-" ) && ( char2Data.charName.Count > 1 ) ) )
            {
                processedText = processedText.Replace( "-LNAME2-", char2Data.charName[1] );
            }

            if ( processedText.Contains( "-FNAME2-" ) )
            {
                // -FNAME2- uses getName() rather than reading charName[0] directly, so it may
                // differ from -CHAR2-.
                processedText = processedText.Replace( "-FNAME2-", char2Data.getName() );
            }

            if ( ( char2Data.charClass != null ) && ( processedText.Contains( "-CHAR2CLASS-" ) ) )
            {
                processedText = processedText.Replace( "-CHAR2CLASS-", char2Data.charClass );
            }

            if ( ( processedText.Contains( "-PREF2-" ) ) )
            {
                // -PREF2- inserts char2's playerRef.
                processedText = processedText.Replace( "-PREF2-", char2Data.playerRef );
            }

            if ( ( processedText.Contains( "-TIC2-" ) ) && ( char2Data.tic != null ) && ( char2Data.tic.Count > 0 ) )
            {
                // The tic is prepared before insertion: Char1 inside it becomes char2's first
                // name, and when pronouns apply, its plain pronoun placeholders are filled with
                // char2's pronouns. This keeps the later slot-1 pronoun pass from giving it the
                // wrong character's pronouns.
                string tic = char2Data.tic[0];
                tic = tic.Replace( "Char1", char2Data.charName[0] );
                if ( ( char2Data.raceAndGender != null ) && ( !textIsAnAction ) )
                {
                    tic = tic.Replace( "himer", getPronoun( "himer", char2Data.raceAndGender ) );
                    tic = tic.Replace( "hiser", getPronoun( "hiser", char2Data.raceAndGender ) );
                    tic = tic.Replace( "heshe", getPronoun( "heshe", char2Data.raceAndGender ) );
                    tic = tic.Replace( "Himer", getPronoun( "Himer", char2Data.raceAndGender ) );
                    tic = tic.Replace( "Hiser", getPronoun( "Hiser", char2Data.raceAndGender ) );
                    tic = tic.Replace( "Heshe", getPronoun( "Heshe", char2Data.raceAndGender ) );
                }
                processedText = processedText.Replace( "-TIC2-", tic );
            }

            if ( ( processedText.Contains( "-LAUGH2-" ) ) && ( char2Data.laugh != null ) && ( char2Data.laugh.Count > 0 ) )
            {
                // -LAUGH2- is built the same way as -TIC2-, from char2's first stored laugh.
                string laugh = char2Data.laugh[0];
                laugh = laugh.Replace( "Char1", char2Data.charName[0] );
                if ( ( char2Data.raceAndGender != null ) && ( !textIsAnAction ) )
                {
                    laugh = laugh.Replace( "himer", getPronoun( "himer", char2Data.raceAndGender ) );
                    laugh = laugh.Replace( "hiser", getPronoun( "hiser", char2Data.raceAndGender ) );
                    laugh = laugh.Replace( "heshe", getPronoun( "heshe", char2Data.raceAndGender ) );
                    laugh = laugh.Replace( "Himer", getPronoun( "Himer", char2Data.raceAndGender ) );
                    laugh = laugh.Replace( "Hiser", getPronoun( "Hiser", char2Data.raceAndGender ) );
                    laugh = laugh.Replace( "Heshe", getPronoun( "Heshe", char2Data.raceAndGender ) );
                }
                processedText = processedText.Replace( "-LAUGH2-", laugh );
            }

            if ( ( processedText.Contains( "-MOODCHAR2-" ) ) && ( char2Data.moods != null ) && ( char2Data.moods.Count > 0 ) )
            {
                // The strongest mood's tiedToChar holds the uniqueID of the character the mood
                // concerns. A negative value skips the lookup and leaves -MOODCHAR2- in the text.
                Mood strongestMood = char2Data.getStrongestMood( "" );
                if ( strongestMood.tiedToChar > -1 )
                {
                    // This loop reads loadedCharacters without a null check, so text that uses
                    // -MOODCHAR2- with a tied mood needs the caller to pass the list. Characters
                    // are matched by uniqueID here, unlike the scriptID match used for ID[...].
                    for ( int l = loadedCharacters.Count - 1; l >= 0; l-- )
                    {
                        Logger.Log( "    " + loadedCharacters[l].getName() + " has scriptID " + loadedCharacters[l].scriptID );
                        if ( loadedCharacters[l].uniqueID == strongestMood.tiedToChar )
                        {
                            Logger.Log( "     found -MOODCHAR2- match: " + loadedCharacters[l].getName() + " the " + loadedCharacters[l].charClass + 
                                " for " + strongestMood.type + " mood");
                            // The first character found from the end of the list supplies the
                            // name, and the loop stops there.
                            processedText = processedText.Replace( "-MOODCHAR2-", loadedCharacters[l].getName() );
                            break;
                        }
                    }
                }
            }

        }

        // -EXPL- is the expletive, used to express extreme moods via exclamations
        if ( char1Data != null )
        {
            // -EXPL- is replaced without a Contains check, because Replace changes nothing when
            // the token is absent. Unlike -EXPL2-, the expletive is inserted as stored, with no
            // Char1 substitution.
            if ( ( char1Data.expletive != null ) && ( char1Data.expletive.Count > 0 ) )
            {
                processedText = processedText.Replace( "-EXPL-", char1Data.expletive[0] );
            }

            if ( ( processedText.Contains( "-UNIQUEID-" ) ) )
            {
                processedText = processedText.Replace( "-UNIQUEID-", char1Data.uniqueID.ToString() );
            }

            if ( ( processedText.Contains( "-ARMY-" ) ) )
            {
                processedText = processedText.Replace( "-ARMY-", char1Data.unitArmy.ToString() );
            }

            if ( ( processedText.Contains( "-GOD-" ) ) )
            {
                // As with -CHAR2GOD-, one worships detail is drawn and every -GOD- copy receives
                // it.
                List<string> toChooseFrom = char1Data.getBioDetails( "worships" );
                Logger.Log( "     detected 1 or more -GOD- refs in text; picking from worships bio details: " + concatenateStringList( toChooseFrom, ", " ) );
                processedText = processedText.Replace( "-GOD-", pickFromAmongStrings( toChooseFrom ) );
            }

            // -BIO:bioDetail- is used to reference custom 1:many character details
            if ( ( processedText.Contains( "-BIO:" ) ) )
            {
                Logger.Log( "     detected 1 or more biographical details in text:" + processedText );
                // -BIO:detail- mirrors -CHAR2BIO: but reads slot 1's details. Unknown details
                // leave the token in place.
                var toDeal = new Regex( @"-{1}BIO:[^\-]*\-{1}" ).Matches( processedText );
                foreach ( Match m in toDeal )
                {
                    string stringValue = m.ToString();
                    string bioDetail = stringValue;
                    bioDetail = bioDetail.Replace( "-BIO:", "" );
                    bioDetail = bioDetail.Replace( "-", "" );
                    List<string> toChooseFrom = char1Data.getBioDetails( bioDetail );
                    if ( toChooseFrom.Count > 0 )
                    {
                        bioDetail = pickFromAmongStrings( toChooseFrom );
                        Logger.Log( "     replacing " + stringValue + " with " + bioDetail );
                        processedText = processedText.Replace( stringValue, bioDetail );
                    }
                }
            }

            // ok, and now do the same for calling named NPCs ... (which revolves around parsing 'parsable phrases' out of the m.Value)
            if ( ( processedText.Contains( "-NPC:" ) ) )
            {
                Logger.Log( "     detected 1 or more NPCs referenced in text:" + processedText );
                // The expected form is
                // -NPC:format|name,relation,location,species,gender,isAliveStr-. The fields are
                // read by position, so to give a later filter, every earlier field must be
                // present, even if empty. No part may contain a hyphen.
                var toDeal = new Regex( @"-{1}NPC:[^\-]*\-{1}" ).Matches( processedText );
                // Each NPC token is resolved on its own. The text before the first | chooses which
                // attribute of the NPC is printed, and the part after it holds the comma-separated
                // filters.
                foreach ( Match m in toDeal )
                {
                    Logger.Log( "     match in text: value " + m.Value + " , index " + m.Index );
                    string stringValue = m.ToString();
                    string nPhrase = stringValue;
                    nPhrase = nPhrase.Replace( "-NPC:", "" );
                    nPhrase = nPhrase.Replace( "-", "" );

                    // The bar splits the output format from the filter list.
                    List<string> parsablePhrase = splitString( nPhrase, '|' );

                    // first name is the fallback only when splitting gives no parts; a phrase with
                    // no | becomes the format by itself, with no filters.
                    string format = "first name";
                    if ( parsablePhrase.Count > 0 )
                    {
                        // the text to return--first name by default, but can be specified in the value passed in
                        format = parsablePhrase[0];
                    }
                    string name = "";
                    string relation = "";
                    string location = "";
                    string species = "";
                    string gender = "";
                    string isAliveStr = "";
                    if ( parsablePhrase.Count > 1 )
                    {
                        // Fields are read by position, so each later filter is set only when every
                        // earlier slot exists in the split.
                        List<string> nPhraseParsed = splitString( parsablePhrase[1], ',' );
                        if ( nPhraseParsed.Count > 0 )
                        {
                            name = nPhraseParsed[0];
                            if ( nPhraseParsed.Count > 1 )
                            {
                                relation = nPhraseParsed[1];
                                if ( nPhraseParsed.Count > 2 )
                                {
                                    location = nPhraseParsed[2];
                                    if ( nPhraseParsed.Count > 3 )
                                    {
                                        species = nPhraseParsed[3];
                                        if ( nPhraseParsed.Count > 4 )
                                        {
                                            gender = nPhraseParsed[4];
                                            if ( nPhraseParsed.Count > 5 )
                                            {
                                                isAliveStr = nPhraseParsed[5];
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // ok, first, check to see if there's a specific name requested; start by calling the NPC by that exact name
                    NPC foundNPC = char1Data.getNPC( name );

                    // ok, if that's not what we want then call by the qualifiers assigned in the string itself
                    if ( foundNPC == null )
                    {
                        // With no exact-name match, slot 1's NPCs are filtered by relation,
                        // location, species, gender and alive state, and one of the survivors is
                        // picked at random.
                        List<NPC> possibleNPCs = char1Data.getNPCs( relation, location, species, gender, isAliveStr );
                        if ( possibleNPCs.Count > 0 )
                        {
                            int npcPos = pickRandomPos( 0, possibleNPCs.Count );
                            foundNPC = possibleNPCs[npcPos];
                        }
                    }
                    if ( foundNPC == null )
                    {
                        Logger.Log ( "     OOPS! couldn't find an NPC matching these narrowing params: " + nPhrase + "! replacing " + stringValue + " with ellipses" );
                        // When nothing matches, every copy of this token becomes an ellipsis.
                        processedText = processedText.Replace( stringValue, "..." );
                    }
                    else
                    {
                        // getAttribute(format) supplies the printed text, so the format part of
                        // the token decides which property of the NPC appears.
                        nPhrase = foundNPC.getAttribute( format );
                        Logger.Log( "     replacing " + stringValue + " with " + nPhrase );
                        processedText = processedText.Replace( stringValue, nPhrase );
                    }
                }
            }

            // -CLASS- prints slot 1's charClass and is skipped, leaving the token, when that class
            // is null.
            if ( ( char1Data.charClass != null ) && ( processedText.Contains( "-CLASS-" ) ) )
            {
                processedText = processedText.Replace( "-CLASS-", char1Data.charClass );
            }

            // also respond to y/x/elev. values; these set to 0 if a proper y/x/elev. coords couldn't be determined
            if ( char1Data.coords != null )
            {
                // Same y, x, elevation order and length checks as the char2 coordinate tokens.
                if ( ( processedText.Contains( "-Y-" ) ) && ( char1Data.coords.Count > 0 ) )
                {
                    processedText = processedText.Replace( "-Y-", "" + char1Data.coords[0] );
                }

                if ( ( processedText.Contains( "-X-" ) ) && ( char1Data.coords.Count > 1 ) )
                {
                    processedText = processedText.Replace( "-X-", "" + char1Data.coords[1] );
                }

                if ( ( processedText.Contains( "-ELEV-" ) ) && ( char1Data.coords.Count > 2 ) )
                {
                    processedText = processedText.Replace( "-ELEV-", "" + char1Data.coords[2] );
                }
            }

            if ( ( char1Data.charName != null ) )
            {
                // -NAME- mirrors -CHAR2-. A nickname for char1 wins, otherwise char1's first name
                // is used. The nickname source is always dialogueInfo.secondaryCharData,
                // regardless of swapUnits.
                if ( processedText.Contains( "-NAME-" ) )
                {
                    bool replacedWithNickname = false;
                    if ( dialogueInfo.secondaryCharData != null )
                    {

                        string nickname = dialogueInfo.secondaryCharData.getNickname( char1Data.uniqueID );

                        if ( ( nickname != null ) && ( nickname.Length > 0 ) )
                        {
                            processedText = processedText.Replace( "-NAME-", nickname );
                            replacedWithNickname = true;
                        }
                    }
                    if ( ( !replacedWithNickname ) && ( char1Data.charName.Count > 0 ) )
                    {
                        processedText = processedText.Replace( "-NAME-", char1Data.charName[0] );
                    }
                }

                if ( ( processedText.Contains( "-LNAME-" ) && ( char1Data.charName.Count > 1 ) ) )
                {
                    // The surname needs at least two charName entries, and the token stays
                    // otherwise.
                    processedText = processedText.Replace( "-LNAME-", char1Data.charName[1] );
                }

                if ( processedText.Contains( "-FNAME-" ) )
                {
                    // -FNAME- goes through getName(), like -FNAME2-.
                    processedText = processedText.Replace( "-FNAME-", char1Data.getName() );
                }

                if ( ( char1Data.lifeSkill != null ) )
                {
                    string lifeSkillName = null;
                    string lifeSkillActivity = null;
                    string lifeSkillClassName = null;
                    // lifeSkill maps the keys name, activity and class to strings. Each of the
                    // three tokens is filled only if its key exists; otherwise the token stays.
                    char1Data.lifeSkill.TryGetValue( "name", out lifeSkillName );
                    char1Data.lifeSkill.TryGetValue( "activity", out lifeSkillActivity );
                    char1Data.lifeSkill.TryGetValue( "class", out lifeSkillClassName );
                    if ( lifeSkillName != null )
                    {
                        processedText = processedText.Replace( "-LIFESKILL-", lifeSkillName );
                    }
                    if ( lifeSkillActivity != null )
                    {
                        processedText = processedText.Replace( "-LIFESKILLING-", lifeSkillActivity );
                    }
                    if ( lifeSkillClassName != null )
                    {
                        processedText = processedText.Replace( "-LIFESKILLCLASS-", lifeSkillClassName );
                    }
                }

                if ( ( char1Data.tic != null ) && ( char1Data.tic.Count > 0 ) )
                {
                    // -TIC- and -LAUGH- take the first stored entry as is. Any pronoun
                    // placeholders inside them are then filled by the slot-1 pronoun pass further
                    // down, because that pass runs after these inserts.
                    processedText = processedText.Replace( "-TIC-", char1Data.tic[0] );
                }

                if ( ( char1Data.laugh != null ) && ( char1Data.laugh.Count > 0 ) )
                {
                    processedText = processedText.Replace( "-LAUGH-", char1Data.laugh[0] );
                }

                if ( ( processedText.Contains( "-MOODCHAR-" ) ) && ( char1Data.moods != null ) && ( char1Data.moods.Count > 0 ) )
                {
                    // Same tied-mood lookup as -MOODCHAR2-, but for slot 1's strongest mood.
                    Mood strongestMood = char1Data.getStrongestMood( "" );
                    if ( strongestMood.tiedToChar > -1 )
                    {
                        // As with -MOODCHAR2-, loadedCharacters must be non-null whenever a tied
                        // mood is found here.
                        for ( int l = loadedCharacters.Count - 1; l >= 0; l-- )
                        {
                            Logger.Log( "    " + loadedCharacters[l].getName() + " has scriptID " + loadedCharacters[l].scriptID );
                            if ( loadedCharacters[l].uniqueID == strongestMood.tiedToChar )
                            {
                                Logger.Log( "     found -MOODCHAR- match: " + loadedCharacters[l].getName() + " the " + loadedCharacters[l].charClass +
                                    " for " + strongestMood.type + " mood"
                                );
                                processedText = processedText.Replace( "-MOODCHAR-", loadedCharacters[l].getName() );
                                break;
                            }
                        }
                    }
                }

                // The prefix checks -LIKE and -HOBBY catch all four tokens: -LIKE-, -LIKETXT-,
                // -HOBBY- and -HOBBYTXT-.
                if ( ( processedText.Contains( "-LIKE" ) ) || ( processedText.Contains( "-HOBBY" ) ) )
                {
                    Logger.Log( "  processedText " + processedText + " contains -LIKE or -HOBBY!!!!!!!!" );
                    if ( char1Data.thingsLiked != null )
                    {
                        Logger.Log( "   speaker " + char1Data.getName() + " has " + char1Data.thingsLiked.Count + " thingsLiked" );
                        if ( char1Data.thingsLiked.Count > 0 )
                        {
                            if ( char1Data.thingsLiked.Count > 1 )
                            {
                                // thingsLiked[1] supplies the general like and thingsLiked[0] the
                                // hobby. The -LIKE- tokens therefore need at least two entries and
                                // are otherwise left in place, while the -HOBBY- tokens need one.
                                // Each entry is a dictionary with name and txt keys.
                                Dictionary<string, string> thingLiked = char1Data.thingsLiked[1];
                                string interestThing;
                                string interestTxt;
                                thingLiked.TryGetValue( "name", out interestThing );
                                thingLiked.TryGetValue( "txt", out interestTxt );
                                Logger.Log( "     misc. thingLiked = " + interestThing + ", and likeTxt = " + interestTxt );
                                // When a key is missing, TryGetValue leaves null, and
                                // String.Replace with a null replacement deletes the token instead
                                // of filling it.
                                processedText = processedText.Replace( "-LIKE-", interestThing );
                                processedText = processedText.Replace( "-LIKETXT-", interestTxt );
                            }
                            Dictionary<string, string> hobbyThingLiked = char1Data.thingsLiked[0];
                            string hobbyInterestThing;
                            string hobbyInterestTxt;
                            hobbyThingLiked.TryGetValue( "name", out hobbyInterestThing );
                            hobbyThingLiked.TryGetValue( "txt", out hobbyInterestTxt );
                            Logger.Log( "     hobby thingLiked = " + hobbyInterestThing + ", and likeTxt = " + hobbyInterestTxt );
                            processedText = processedText.Replace( "-HOBBY-", hobbyInterestThing );
                            processedText = processedText.Replace( "-HOBBYTXT-", hobbyInterestTxt );
                        }
                    }
                }

                // replace explicit (user-specified) pronouns
                if ( ( char1Data.raceAndGender != null ) && ( !textIsAnAction ) )
                {
                    // These plain placeholders run last among the slot-1 tokens, after the
                    // 2-suffixed forms were consumed above. They hit slot 1's own placeholders
                    // anywhere in the text, including any brought in by -TIC- or -LAUGH-.
                    processedText = processedText.Replace( "himer", getPronoun( "himer", char1Data.raceAndGender ) );
                    processedText = processedText.Replace( "hiser", getPronoun( "hiser", char1Data.raceAndGender ) );
                    processedText = processedText.Replace( "heshe", getPronoun( "heshe", char1Data.raceAndGender ) );
                    processedText = processedText.Replace( "Himer", getPronoun( "Himer", char1Data.raceAndGender ) );
                    processedText = processedText.Replace( "Hiser", getPronoun( "Hiser", char1Data.raceAndGender ) );
                    processedText = processedText.Replace( "Heshe", getPronoun( "Heshe", char1Data.raceAndGender ) );
                }
            }
            // -PREF- sits outside the charName check, so it is filled whenever slot 1 exists.
            if ( processedText.Contains( "-PREF-" ) )
            {
                processedText = processedText.Replace( "-PREF-", char1Data.playerRef );
            }

        }
        else if ( char2Data != null )
        {
            // With no slot-1 character but a slot-2 one, char2 fills these plain tokens:
            // expletive, ids, army, god, class, coords, tic and laugh. The name, bio, NPC,
            // lifeskill, like and pronoun tokens stay unresolved.
            if ( ( char2Data.expletive != null ) && ( char2Data.expletive.Count > 0 ) )
            {
                processedText = processedText.Replace( "-EXPL-", char2Data.expletive[0] );
            }

            if ( ( processedText.Contains( "-UNIQUEID-" ) ) )
            {
                processedText = processedText.Replace( "-UNIQUEID-", char2Data.uniqueID.ToString() );
            }

            if ( ( processedText.Contains( "-ARMY-" ) ) )
            {
                processedText = processedText.Replace( "-ARMY-", char2Data.unitArmy.ToString() );
            }

            if ( ( processedText.Contains( "-GOD-" ) ) )
            {
                List<string> toChooseFrom = char2Data.getBioDetails( "worships" );
                Logger.Log( "     detected 1 or more -GOD- refs in text; picking from worships bio details: " + concatenateStringList( toChooseFrom, ", " ) );
                processedText = processedText.Replace( "-GOD-", pickFromAmongStrings( toChooseFrom ) );
            }

            if ( ( char2Data.charClass != null ) && ( processedText.Contains( "-CLASS-" ) ) )
            {
                processedText = processedText.Replace( "-CLASS-", char2Data.charClass );
            }

            // also respond to y/x/elev. values; these set to 0 if a proper y/x/elev. coords couldn't be determined
            if ( char2Data.coords != null )
            {
                if ( ( processedText.Contains( "-Y-" ) ) && ( char2Data.coords.Count > 0 ) )
                {
                    processedText = processedText.Replace( "-Y-", "" + char2Data.coords[0] );
                }

                if ( ( processedText.Contains( "-X-" ) ) && ( char2Data.coords.Count > 1 ) )
                {
                    processedText = processedText.Replace( "-X-", "" + char2Data.coords[1] );
                }

                if ( ( processedText.Contains( "-ELEV-" ) ) && ( char2Data.coords.Count > 2 ) )
                {
                    processedText = processedText.Replace( "-ELEV-", "" + char2Data.coords[2] );
                }
            }

            if ( ( char2Data.tic != null ) && ( char2Data.tic.Count > 0 ) )
            {
                processedText = processedText.Replace( "-TIC-", char2Data.tic[0] );
            }

            if ( ( char2Data.laugh != null ) && ( char2Data.laugh.Count > 0 ) )
            {
                processedText = processedText.Replace( "-LAUGH-", char2Data.laugh[0] );
            }
        }

        // finally, deal w/sprites / icons, if any exist within this text:
        // start by replacing * with a square bullet, since this otherwise gets co-opted by sprite handling below
        processedText = processedText.Replace( "[*]", "•" );
        // format like <sprite name="inspire-small">
        if ( processedText.Contains( "SPRITE[" ) )
        {
            // SPRITE[name] becomes a TextMeshPro inline sprite tag naming that sprite. As with the
            // other bracket tokens, the name runs up to the first ].
            Logger.Log( "     detected 1 or more sprite names in text:" + processedText );
            var toDeal = new Regex( @"SPRITE\[[^\]]*\]{1}" ).Matches( processedText );
            foreach ( Match m in toDeal )
            {
                Logger.Log( "     match in text: value " + m.Value + " , index " + m.Index );
                string stringValue = m.ToString(); // careful to actually operate on this, not m.Value--that doesn't acct for prev replaces
                string rangeString = stringValue.Remove( stringValue.Length - 1 );
                // The prefix becomes the opening of the tag, and the dropped ] is replaced by the
                // closing quote and angle bracket.
                rangeString = rangeString.Replace( "SPRITE[", "<sprite name=\"" );
                rangeString = rangeString + "\">";
                Logger.Log( "     replacing " + stringValue + " with " + rangeString );
                processedText = processedText.Replace( stringValue, rangeString );
            }
        }

        // make text lower-case
        if ( processedText.Contains( "[lc]" ) )
        {
            Logger.Log( "     detected 1 or more instances of lower-case formatting in text:" + processedText );
            // [lc]...[/lc] matches only when the enclosed text has no ]. Bracket markup such as
            // [b] inside it, still unconverted at this point, stops the match and leaves the block
            // as is.
            var toDeal = new Regex( @"\[lc\][^\]]*\[\/lc\]{1}" ).Matches( processedText );
            foreach ( Match m in toDeal )
            {
                Logger.Log( "     match in text: value " + m.Value + " , index " + m.Index + 
                    " , length " + m.ToString().Length + "; processedText.Length = " + processedText.Length);
                string stringValue = m.ToString();
                // Both tags are removed and the rest is lower-cased using invariant-culture rules.
                string lcString = stringValue.Replace( "[/lc]", "" ).Replace( "[lc]", "" ).ToLowerInvariant();
                Logger.Log( "        replacing " + stringValue + " with " + lcString + ":" );
                processedText = processedText.Replace( stringValue, lcString );
            }
        }

        // finally, any rich-text detagging
        processedText = processedText.Replace( "[b]", "<b>" );
        // Bracket tags map one to one onto TextMeshPro rich-text tags. Each is converted
        // independently, so an unpaired tag is converted all the same.
        processedText = processedText.Replace( "[/b]", "</b>" );
        processedText = processedText.Replace( "[i]", "<i>" );
        processedText = processedText.Replace( "[/i]", "</i>" );
        processedText = processedText.Replace( "[u]", "<u>" );
        processedText = processedText.Replace( "[/u]", "</u>" );
        processedText = processedText.Replace( "[s]", "<s>" );
        processedText = processedText.Replace( "[/s]", "</s>" );

        // Each colour name maps to a fixed dark hex colour in TextMeshPro's #rrggbb tag form, and
        // every colour closes with the same generic closing tag.
        processedText = processedText.Replace( "[red]", "<#550000>" );
        processedText = processedText.Replace( "[/red]", "</color>" );
        processedText = processedText.Replace( "[green]", "<#005500>" );
        processedText = processedText.Replace( "[/green]", "</color>" );
        processedText = processedText.Replace( "[blue]", "<#000055>" );
        processedText = processedText.Replace( "[/blue]", "</color>" );

        // use double-asterisk for " and two hyphens for —, as these are used in the RegEx tags above for other things
        processedText = processedText.Replace( "**", "\"" );
        // This runs after every hyphen-delimited token has been expanded. Any -- that survives,
        // including one inside a substituted value, becomes an em dash.
        processedText = processedText.Replace( "--", "—" );

        // if the text isn't coming out of an external file (i.e. a script), also use ;; for ","
        if ( !textIsAnAction )
        {
            // ;; turns into a comma only here at the very end, after the LIST and NPC tokens have
            // been split on commas. Action text keeps ;; untouched.
            processedText = processedText.Replace( ";;", "," );
        }

        // finally, have to finish by dealing w/English language anomalies like using 'an' before nouns starting with vowels,
        // and so forth
        if ( ( isEnglish ) && ( !textIsAnAction ) )
        {
            // The lower-cased copy is only a quick test for a standalone a before a vowel. The
            // regex below works on the real text and catches both a and A.
            string lowerCase = stringToAllLowerCase( processedText );
            if ( ( lowerCase.Contains( " a a" ) ) || ( lowerCase.Contains( " a e" ) ) || ( lowerCase.Contains( " a i" ) ) || ( lowerCase.Contains( " a o" ) )
               || ( lowerCase.Contains( " a u" ) ) )
            {
                Logger.Log( "     detected 1 or more instances of a lone 'a' followed by a word starting with a vowel:" + processedText );
                // Matches whitespace, a lone a or A, one space and a word starting with a vowel.
                // Because whitespace is required in front, an article at the very start of the
                // text is handled separately below.
                var toDeal = new Regex( @"\s+[Aa]\s[AEIOUaeiou]{1}\w*" )
                    .Matches( processedText );
                foreach ( Match m in toDeal )
                {
                    Logger.Log( "      match in text: value " + m.Value + " , index " + m.Index + 
                        " , length " + m.ToString().Length + "; processedText.Length = " + processedText.Length);
                    string stringValue = m.ToString();
                    // With a single leading space, splitting ' a apple' on spaces gives an empty
                    // first part, then a, then apple, so index 2 holds the noun.
                    string[] splitKeyValue = stringValue.Split( ' ' );
                    if ( splitKeyValue.Length > 2 )
                    {
                        string secondWord = splitKeyValue[2];
                        // aAnException decides which vowel-initial words keep a plain a.
                        if ( ( !aAnException( secondWord ) ) )
                        {
                            // Position 2 is just after the article in that single-space case,
                            // turning ' a apple' into ' an apple'. The global Replace fixes every
                            // identical phrase in one step.
                            string replaceString = stringValue.Insert( 2, "n" );
                            Logger.Log( "        replacing '" + stringValue + "' with '" + replaceString + "':" );
                            processedText = processedText.Replace( stringValue, replaceString );
                        }
                        else
                        {
                            Logger.Log( "          second word " + secondWord + " is an exception--doesn't get an 'an' article!" );
                        }
                    }
                }
            }

            // also account for lone 'A's at the start of the string!
            if ((processedText.Length > 0) && (processedText.First() == 'A'))
            {
                // Only an upper-case A at index 0 reaches this point. The pattern has no leading
                // whitespace, and the index-0 test below discards any match found later in the
                // text.
                var toDeal = new Regex(@"[Aa]\s[AEIOUaeiou]{1}\w*").Matches(processedText);

                if ((toDeal.Count > 0) && (toDeal[0].Index == 0))
                {
                    Logger.Log("         a match of " + toDeal[0].Value + " at index " + toDeal[0].Index + ", the very start! adding an 'n' to 'A'");
                    string stringValue = toDeal[0].ToString();
                    // Splitting 'A owl' gives A and owl, so the noun is at index 1.
                    string[] splitKeyValue = stringValue.Split(' ');
                    if (splitKeyValue.Length > 1)
                    {
                        string secondWord = splitKeyValue[1];
                        Logger.Log("          second word: " + secondWord);
                        if ((!aAnException(secondWord)))
                        {
                            Logger.Log("        adding an 'n' in at position 1:");
                            // Inserting n at position 1 turns 'A owl' into 'An owl'.
                            processedText = processedText.Insert(1, "n");
                        } 
                        else
                        {
                            Logger.Log("          second word " + secondWord + " is an exception--doesn't get an 'an' article!");
                        }
                    }
                }
            }
        }




        // The result can still contain any token whose data was missing, such as -SCENE- with no
        // scene name or a -LIKE- token when fewer than two liked things exist.
        return processedText;
    }

    }
