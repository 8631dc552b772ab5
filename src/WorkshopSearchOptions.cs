/*
 * Holds the flags for a Steam Workshop search: whose items to include, how to sort and how to
 * rank. The constructor copies each argument into its field with no checks, so conflicting flags
 * may all be true.
 */
using UnityEngine;
using Steamworks;
using Steamworks.Ugc;

public class WorkshopSearchOptions {
    //search options vars
    public bool createdBySelf;
    public bool createdByFriends;
    
    /// <summary>
    /// Score sorting is the only flag that starts true, both here and in the constructor.
    /// </summary>
    public bool sortByScore = true; //default
    public bool sortByRecency;
    
    public bool rankedByTrending;
    public bool rankedByPlaytime;

    //constructor
    public WorkshopSearchOptions(bool _createdBySelf = false, bool _createdByFriends = false, 
        bool _sortByScore = true, bool _sortByRecency = false, 
        bool _rankedByTrending = false, bool _rankedByPlaytime = false) {
        createdBySelf = _createdBySelf;
        createdByFriends = _createdByFriends;
        sortByScore = _sortByScore;
        sortByRecency = _sortByRecency;
        rankedByTrending = _rankedByTrending;
        rankedByPlaytime = _rankedByPlaytime;
    }
}
