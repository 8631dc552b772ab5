using System.Collections.Generic;

// The game's seeded randomness: every random pick below draws from Util.randomizer, so a
// seed set with setSeed (a save, a map seed, the SetSeed action) replays the same results.
public static partial class Util
{
    /// <summary>
    /// Draws a fresh non-negative seed and restarts randomizer from it, so getSeed gives the
    /// value a save stores and setSeed can replay later.
    /// </summary>
    public static void generateSeed()
    {
        System.Random seedSource = new System.Random();
        setSeed(seedSource.Next(0, int.MaxValue));
        Logger.Log("running generateSeed() in Util; new seed = " + seed);
    }

    public static void setSeed(int newSeed)
    {
        seed = newSeed;
        randomizer = new System.Random(newSeed);
    }

    public static int getSeed()
    {
        return seed;
    }

    /// <summary>
    /// The minimum is inclusive and the maximum exclusive, so (0, list.Count) gives an index.
    /// A maximum at or below the minimum gives the minimum.
    /// </summary>
    public static int getRandomInt(int minimum, int maximum)
    {
        if (randomizer == null)
        {
            generateSeed();
        }
        if (maximum <= minimum)
        {
            return minimum;
        }
        return randomizer.Next(minimum, maximum);
    }

    /// <summary>
    /// Picks one of the separated options, e.g. "happy/happy/angry" gives "happy" two times in
    /// three. Text without the separator comes back whole.
    /// </summary>
    public static string pickFromString(string theString, char separator = '/')
    {
        List<string> options = splitString(theString, separator);
        return pickFromAmongStrings(options);
    }

    /// <summary>
    /// An empty list gives "".
    /// </summary>
    public static string pickFromAmongStrings(List<string> theList)
    {
        string result = "";
        if (theList != null && theList.Count > 0)
        {
            result = theList[getRandomInt(0, theList.Count)];
        }
        return result;
    }

    /// <summary>
    /// An empty list gives 0.
    /// </summary>
    public static int pickFromAmongInts(List<int> theList)
    {
        int result = 0;
        if (theList != null && theList.Count > 0)
        {
            result = theList[getRandomInt(0, theList.Count)];
        }
        return result;
    }

    /// <summary>
    /// An empty list gives null.
    /// </summary>
    public static LoadedCharacter pickFromAmongUnits(List<LoadedCharacter> theList)
    {
        LoadedCharacter result = null;
        if (theList != null && theList.Count > 0)
        {
            result = theList[getRandomInt(0, theList.Count)];
        }
        return result;
    }

    /// <summary>
    /// Returns a new list with the same entries in random order; the given list is not changed.
    /// </summary>
    public static List<string> shuffleStrings(List<string> theList)
    {
        List<string> shuffled = new List<string>(theList);
        for (int i = shuffled.Count - 1; i > 0; i--)
        {
            int j = getRandomInt(0, i + 1);
            string temp = shuffled[i];
            shuffled[i] = shuffled[j];
            shuffled[j] = temp;
        }
        return shuffled;
    }

    public static List<int> shuffleInts(List<int> theList)
    {
        List<int> shuffled = new List<int>(theList);
        for (int i = shuffled.Count - 1; i > 0; i--)
        {
            int j = getRandomInt(0, i + 1);
            int temp = shuffled[i];
            shuffled[i] = shuffled[j];
            shuffled[j] = temp;
        }
        return shuffled;
    }
}
