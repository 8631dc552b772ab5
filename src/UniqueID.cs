/*
 * Keeps two independent counters that hand out increasing IDs for characters and items.
 */
using UnityEngine;

static public class  UniqueID
{
    /// <summary>
    /// Both start at -1, so the first next call returns 0. A set call stores the last ID handed
    /// out, so setCharID(5) makes nextCharID return 6.
    /// </summary>
    static int charID = -1;
    static int itemID = -1;
    static public int lastCharID()
    {
        return charID;
    }

    static public int nextCharID()
    {
        charID = charID + 1;
        return charID;
    }

    static public void setCharID(int toValue)
    {
        charID = toValue;
        Logger.Log("current uniqueID for character generation: " + charID.ToString());
    }

    static public int lastItemID()
    {
        return itemID;
    }

    static public int nextItemID()
    {
        itemID = itemID + 1;
        return itemID;
    }

    static public void setItemID(int toValue)
    {
        itemID = toValue;
        
    }
}
