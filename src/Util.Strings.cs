using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

// String helpers for the game's data text: splitting and joining the separated fields that the
// data files, save files and actions use, case folding and number checks.
public static partial class Util
{
    /// <summary>
    /// Splits at every separator and keeps empty fields, so positions line up with the fields
    /// that were joined: "1||3" gives "1", "", "3", "/" gives two empty parts and "" gives one
    /// empty entry. Nothing is trimmed. A null string gives an empty list.
    /// </summary>
    public static List<string> splitString(string theString, char separator)
    {
        List<string> result = new List<string>();
        if (theString != null)
        {
            result.AddRange(theString.Split(separator));
        }
        return result;
    }

    /// <summary>
    /// Splits only at the first separator, so the second part keeps any further separators:
    /// "Ann/Hello/there" gives "Ann" and "Hello/there". Without a separator the list holds the
    /// whole string alone.
    /// </summary>
    public static List<string> splitStringInTwo(string theString, char separator)
    {
        List<string> result = new List<string>();
        if (theString != null)
        {
            result.AddRange(theString.Split(new char[] { separator }, 2));
        }
        return result;
    }

    /// <summary>
    /// Joins the entries from index addParentheses on (ActionRunner joins parameters 5 onward
    /// this way) with the separator between them and none at the ends, so splitString on the
    /// same separator gives the entries back. Every caller, with andFlank true or false, writes
    /// lists that are split back that way, so andFlank leaves the text as it is. Without a
    /// separator the entries read as a list in a sentence ("Sword, Axe"). A null list gives "".
    /// </summary>
    public static string concatenateStringList(List<string> theList, string separator = ", ", bool andFlank = false, int addParentheses = 0)
    {
        StringBuilder result = new StringBuilder();
        if (theList != null)
        {
            for (int i = addParentheses; i < theList.Count; i++)
            {
                if (i > addParentheses)
                {
                    result.Append(separator);
                }
                result.Append(theList[i]);
            }
        }
        return result.ToString();
    }

    public static string concatenateIntList(List<int> theList, string separator = ",")
    {
        string result = "";
        if (theList != null)
        {
            for (int i = 0; i < theList.Count; i++)
            {
                if (i > 0)
                {
                    result += separator;
                }
                result += theList[i].ToString();
            }
        }
        return result;
    }

    /// <summary>
    /// The items' names, joined as concatenateStringList joins strings.
    /// </summary>
    public static string concatenateItemsList(List<Item> theList, string separator = ",", bool andFlank = false, int addParentheses = 0)
    {
        List<string> itemNames = new List<string>();
        if (theList != null)
        {
            for (int i = 0; i < theList.Count; i++)
            {
                itemNames.Add(theList[i].itemName);
            }
        }
        return concatenateStringList(itemNames, separator, andFlank, addParentheses);
    }

    /// <summary>
    /// Each entry as "level,name" (SkillProgression.ToString), in quotes when includeQuotes is
    /// set, joined from index startAt on.
    /// </summary>
    public static string concatenateSkillProgression(List<SkillProgression> theList, string separator, bool includeQuotes = false, int startAt = 0)
    {
        List<string> entries = new List<string>();
        if (theList != null)
        {
            for (int i = 0; i < theList.Count; i++)
            {
                string entry = theList[i].ToString();
                if (includeQuotes)
                {
                    entry = "\"" + entry + "\"";
                }
                entries.Add(entry);
            }
        }
        return concatenateStringList(entries, separator, false, startAt);
    }

    /// <summary>
    /// The whole string in lower case, so "Reserve Supplies" and "TRUE" compare as "reserve
    /// supplies" and "true", and a tileset name such as "Dirt" gives the tile ID "dirt".
    /// </summary>
    public static string decapitalizeString(string theString)
    {
        string result = theString;
        if (theString != null)
        {
            result = theString.ToLowerInvariant();
        }
        return result;
    }

    public static string stringToAllLowerCase(string theString)
    {
        return decapitalizeString(theString);
    }

    public static bool containsInsensitive(string theString, string toFind)
    {
        bool result = false;
        if (theString != null && toFind != null)
        {
            result = decapitalizeString(theString).Contains(decapitalizeString(toFind));
        }
        return result;
    }

    /// <summary>
    /// Trims whitespace from both ends and closes up runs of whitespace inside to one space, so
    /// an indented XML name such as "  My   Script " reads "My Script".
    /// </summary>
    public static string stripExcessSpaces(string theString)
    {
        if (theString == null)
        {
            return theString;
        }
        StringBuilder result = new StringBuilder();
        bool lastWasSpace = false;
        foreach (char c in theString.Trim())
        {
            if (char.IsWhiteSpace(c))
            {
                if (!lastWasSpace)
                {
                    result.Append(' ');
                }
                lastWasSpace = true;
            }
            else
            {
                result.Append(c);
                lastWasSpace = false;
            }
        }
        return result.ToString();
    }

    /// <summary>
    /// Removes the line breaks of a text read from an XML file, with the indentation around them
    /// that the file's layout adds, so that the text reads back as it was written: at the text's
    /// start or end they go, and between two words they leave one space ("are\n   you" reads
    /// "are you").
    /// </summary>
    public static string stripLineBreaks(string theString)
    {
        if (theString == null)
        {
            return theString;
        }
        return Regex.Replace(theString, "[ \t]*(\r?\n[ \t]*)+", m => (m.Index == 0 || m.Index + m.Length == theString.Length) ? "" : " ");
    }

    /// <summary>
    /// Removes the characters that no file system accepts in a file name (\ / : * ? " &lt; &gt; |)
    /// and control characters.
    /// </summary>
    public static string stripForbiddenFilenameCharacters(string fileName)
    {
        StringBuilder result = new StringBuilder();
        foreach (char c in fileName)
        {
            if ("\\/:*?\"<>|".IndexOf(c) < 0 && !char.IsControl(c))
            {
                result.Append(c);
            }
        }
        return result.ToString();
    }

    /// <summary>
    /// A whole number: an optional leading '-' and digits only, no spaces or decimal point. A
    /// number too long for an int still passes, so callers parse it with TryParse.
    /// </summary>
    public static bool isStringANumber(string theString)
    {
        if (theString == null || theString.Length == 0)
        {
            return false;
        }
        int start = 0;
        if (theString[0] == '-')
        {
            start = 1;
        }
        if (theString.Length == start)
        {
            return false;
        }
        for (int i = start; i < theString.Length; i++)
        {
            if (theString[i] < '0' || theString[i] > '9')
            {
                return false;
            }
        }
        return true;
    }

    public static bool isStringANonZeroNumber(string theString)
    {
        bool result = false;
        if (isStringANumber(theString))
        {
            int theInt = 0;
            int.TryParse(theString, out theInt);
            result = theInt != 0;
        }
        return result;
    }

    /// <summary>
    /// True for any text that float.Parse accepts, whole numbers included.
    /// </summary>
    public static bool isStringAFloat(string theString)
    {
        float theFloat;
        return theString != null && float.TryParse(theString, out theFloat);
    }

    /// <summary>
    /// A float that is not written as a whole number: "0.5" passes, "20" does not.
    /// </summary>
    public static bool isStringAFloatNotAnInt(string theString)
    {
        int theInt;
        return isStringAFloat(theString) && !int.TryParse(theString, out theInt);
    }

    /// <summary>
    /// An "op:operand" string that operate() can apply: a known operator before the first ':'
    /// and a float after it, e.g. "+:3" or "*c:1.5".
    /// </summary>
    public static bool isStringAnOperation(string theString)
    {
        bool result = false;
        if (theString != null)
        {
            List<string> opSplit = splitStringInTwo(theString, ':');
            if (opSplit.Count > 1)
            {
                List<string> operators = new List<string> { "=", "+", "-", "r", "*", "%", "/", "*f", "*c", "/f", "/c", "f", "c" };
                result = isStringInList(operators, opSplit[0]) && isStringAFloat(opSplit[1]);
            }
        }
        return result;
    }

    /// <summary>
    /// The text as a whole number for a data field: a decimal is rounded, other characters than
    /// digits are dropped ("1,500" gives "1500"), and nothing usable gives "0".
    /// </summary>
    public static string formatStringAsInteger(string theString)
    {
        string result = "0";
        if (theString != null)
        {
            float theFloat;
            if (float.TryParse(theString, out theFloat))
            {
                result = Mathf.RoundToInt(theFloat).ToString();
            }
            else
            {
                string digits = "";
                foreach (char c in theString)
                {
                    if (c >= '0' && c <= '9')
                    {
                        digits += c;
                    }
                }
                int theInt;
                if (int.TryParse(digits, out theInt))
                {
                    result = theInt.ToString();
                }
            }
        }
        return result;
    }

    /// <summary>
    /// The number that ends the string ("Guard7" and "Guard 7" give 7), or -1 when the string
    /// does not end in a digit.
    /// </summary>
    public static int getNumAppendingString(string theString)
    {
        int result = -1;
        if (theString != null)
        {
            int start = theString.Length;
            while (start > 0 && char.IsDigit(theString[start - 1]))
            {
                start--;
            }
            if (start < theString.Length)
            {
                int.TryParse(theString.Substring(start), out result);
            }
        }
        return result;
    }

    /// <summary>
    /// Raises the number that ends the string by one ("Guard7" gives "Guard8", "Guard 9" gives
    /// "Guard 10"); a string without one comes back unchanged.
    /// </summary>
    public static string incrementNumAppendingString(string theString)
    {
        int num = getNumAppendingString(theString);
        if (num < 0)
        {
            return theString;
        }
        int start = theString.Length;
        while (start > 0 && char.IsDigit(theString[start - 1]))
        {
            start--;
        }
        return theString.Substring(0, start) + (num + 1).ToString();
    }

    /// <summary>
    /// The first of the separated options: "Intro,Battle" gives "Intro".
    /// </summary>
    public static string pickFirstFromString(string theString, char separator)
    {
        return splitStringInTwo(theString, separator)[0];
    }

    public static int convertBoolToInt(bool theBool)
    {
        int result = 0;
        if (theBool)
        {
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// A short label for the nth tileset of a map file: 0-25 give "A"-"Z", 26-51 give "a"-"z",
    /// then two characters ("AA", "AB", ...). Labels hold no ',' or '.', which separate the cells
    /// and the tile character in a map row.
    /// </summary>
    public static string convertIntToTileCharacter(int num)
    {
        const string characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
        string result = "";
        int remaining = num;
        do
        {
            result = characters[remaining % characters.Length] + result;
            remaining = remaining / characters.Length - 1;
        } while (remaining >= 0);
        return result;
    }

    /// <summary>
    /// The item quality that a life skill's economic background ("class") gives a character's
    /// starting gear: lower 0, middle 1, upper 2. A number is taken as it is; anything else is 0.
    /// </summary>
    public static int economicClassToInt(string economicClass)
    {
        int result = 0;
        string theClass = decapitalizeString(economicClass);
        if (isStringANumber(theClass))
        {
            int.TryParse(theClass, out result);
        }
        else if (theClass.Contains("upper") || theClass.Contains("high") || theClass.Contains("wealthy") || theClass.Contains("noble"))
        {
            result = 2;
        }
        else if (theClass.Contains("middle"))
        {
            result = 1;
        }
        else if (!theClass.Contains("lower") && !theClass.Contains("poor"))
        {
            Logger.Log("   economicClassToInt() in Util: unknown economic class " + economicClass + "; using 0");
        }
        return result;
    }
}
