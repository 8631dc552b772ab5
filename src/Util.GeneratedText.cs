using System.Collections.Generic;
using System.Text.RegularExpressions;

// Text that the character generator and the text tokens fill in: pronouns, articles, the total
// battle score, and the generated dialogue lines fixed to the character they were made for.
public static partial class Util
{
    /// <summary>
    /// The pronoun that a "himer" (him/her), "hiser" (his/her) or "heshe" (he/she) token stands
    /// for, from raceAndGender[1]: Male gives him/his/he, Female her/her/she, and any other
    /// gender (a Golem's "None") it/its/it. A capitalized token ("Heshe") gives a capitalized
    /// pronoun; any other text comes back unchanged.
    /// </summary>
    public static string getPronoun(string pronounToken, List<string> raceAndGender)
    {
        string gender = "";
        if (raceAndGender != null && raceAndGender.Count > 1 && raceAndGender[1] != null)
        {
            gender = raceAndGender[1];
        }
        string token = decapitalizeString(pronounToken);
        string pronoun = pronounToken;
        if (token == "himer")
        {
            pronoun = gender == "Male" ? "him" : (gender == "Female" ? "her" : "it");
        }
        else if (token == "hiser")
        {
            pronoun = gender == "Male" ? "his" : (gender == "Female" ? "her" : "its");
        }
        else if (token == "heshe")
        {
            pronoun = gender == "Male" ? "he" : (gender == "Female" ? "she" : "it");
        }
        if (pronoun != pronounToken && pronounToken.Length > 0 && char.IsUpper(pronounToken[0]))
        {
            pronoun = char.ToUpper(pronoun[0]) + pronoun.Substring(1);
        }
        return pronoun;
    }

    /// <summary>
    /// "a " or "an " before the word, by its first letter; the words of aAnException take "a"
    /// although they begin with a vowel.
    /// </summary>
    public static string addArticleTo(string word)
    {
        string article = "a ";
        if (word != null && word.Length > 0 && "aeiouAEIOU".IndexOf(word[0]) >= 0 && !aAnException(word))
        {
            article = "an ";
        }
        return article + word;
    }

    /// <summary>
    /// The sum of the scores recorded for the battles won so far (battleScores), for -SCORE-.
    /// </summary>
    public static int getTotalScore()
    {
        int total = 0;
        if (battleScores != null)
        {
            foreach (KeyValuePair<string, int> score in battleScores)
            {
                total += score.Value;
            }
        }
        return total;
    }

    /// <summary>
    /// processGeneratedLine on a copy of each line; the given lines (often the generator's own
    /// tables) are not changed. A null list gives an empty list.
    /// </summary>
    public static List<Dictionary<string, string>> processGeneratedDialogue(List<Dictionary<string, string>> lines, List<string> charName, List<string> raceAndGender, string tic, string laugh, Dictionary<string, string> lifeSkill, List<Dictionary<string, string>> thingsLiked, int depth, bool isTraitData, bool skipLogs)
    {
        List<Dictionary<string, string>> processedLines = new List<Dictionary<string, string>>();
        if (lines != null)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                processedLines.Add(processGeneratedLine(cloneDictionaryStringString(lines[i]), charName, raceAndGender, tic, laugh, lifeSkill, thingsLiked, depth, isTraitData, skipLogs));
            }
        }
        return processedLines;
    }

    /// <summary>
    /// Fixes a generated line to the character it is made for. In its "txt" (and in "altTxt"
    /// too for trait data: tics, laughs, likes) the tokens that come from the character's
    /// generated traits are filled: -TIC- and -LAUGH- with the given lines; -LIFESKILL-,
    /// -LIFESKILLING- and -LIFESKILLCLASS- from the life skill's name, activity and class;
    /// -HOBBY-/-HOBBYTXT- from thingsLiked[0] and -LIKE-/-LIKETXT- from thingsLiked[1]; and the
    /// pronoun tokens from raceAndGender (a token followed by "2", "heshe2", stands for the second
    /// character and is left for processText). A token whose source is missing stays in the text.
    /// Names, "Char1" and the tokens of the moment (turn, scene...) are left for processText.
    /// Text brought in by a tic, laugh or like can hold tokens itself, so a changed line is
    /// processed again, depth counting the passes (at most 3).
    /// </summary>
    public static Dictionary<string, string> processGeneratedLine(Dictionary<string, string> line, List<string> charName, List<string> raceAndGender, string tic, string laugh, Dictionary<string, string> lifeSkill, List<Dictionary<string, string>> thingsLiked, int depth, bool isTraitData, bool skipLogs)
    {
        if (line == null)
        {
            return line;
        }
        List<string> keys = new List<string> { "txt" };
        if (isTraitData)
        {
            keys.Add("altTxt");
        }
        bool changed = false;
        for (int k = 0; k < keys.Count; k++)
        {
            string text = null;
            line.TryGetValue(keys[k], out text);
            if (text == null)
            {
                continue;
            }
            string newText = fillGeneratedTokens(text, raceAndGender, tic, laugh, lifeSkill, thingsLiked);
            if (newText != text)
            {
                if (!skipLogs)
                {
                    string forName = (charName != null && charName.Count > 0) ? charName[0] : "";
                    Logger.Log("   processed generated " + keys[k] + " for " + forName + ": " + newText);
                }
                line[keys[k]] = newText;
                changed = true;
            }
        }
        if (changed && depth < 2)
        {
            line = processGeneratedLine(line, charName, raceAndGender, tic, laugh, lifeSkill, thingsLiked, depth + 1, isTraitData, skipLogs);
        }
        return line;
    }

    private static string fillGeneratedTokens(string text, List<string> raceAndGender, string tic, string laugh, Dictionary<string, string> lifeSkill, List<Dictionary<string, string>> thingsLiked)
    {
        if (tic != null)
        {
            text = text.Replace("-TIC-", tic);
        }
        if (laugh != null)
        {
            text = text.Replace("-LAUGH-", laugh);
        }
        if (lifeSkill != null)
        {
            string lifeSkillName = null;
            string lifeSkillActivity = null;
            string lifeSkillClassName = null;
            lifeSkill.TryGetValue("name", out lifeSkillName);
            lifeSkill.TryGetValue("activity", out lifeSkillActivity);
            lifeSkill.TryGetValue("class", out lifeSkillClassName);
            if (lifeSkillActivity != null)
            {
                text = text.Replace("-LIFESKILLING-", lifeSkillActivity);
            }
            if (lifeSkillClassName != null)
            {
                text = text.Replace("-LIFESKILLCLASS-", lifeSkillClassName);
            }
            if (lifeSkillName != null)
            {
                text = text.Replace("-LIFESKILL-", lifeSkillName);
            }
        }
        if (thingsLiked != null && thingsLiked.Count > 0)
        {
            string hobbyName = null;
            string hobbyTxt = null;
            thingsLiked[0].TryGetValue("name", out hobbyName);
            thingsLiked[0].TryGetValue("txt", out hobbyTxt);
            if (hobbyName != null)
            {
                text = text.Replace("-HOBBY-", hobbyName);
            }
            if (hobbyTxt != null)
            {
                text = text.Replace("-HOBBYTXT-", hobbyTxt);
            }
            if (thingsLiked.Count > 1)
            {
                string likeName = null;
                string likeTxt = null;
                thingsLiked[1].TryGetValue("name", out likeName);
                thingsLiked[1].TryGetValue("txt", out likeTxt);
                if (likeName != null)
                {
                    text = text.Replace("-LIKE-", likeName);
                }
                if (likeTxt != null)
                {
                    text = text.Replace("-LIKETXT-", likeTxt);
                }
            }
        }
        if (raceAndGender != null)
        {
            List<string> pronounTokens = new List<string> { "himer", "hiser", "heshe", "Himer", "Hiser", "Heshe" };
            for (int p = 0; p < pronounTokens.Count; p++)
            {
                text = Regex.Replace(text, pronounTokens[p] + "(?!2)", getPronoun(pronounTokens[p], raceAndGender));
            }
        }
        return text;
    }
}
