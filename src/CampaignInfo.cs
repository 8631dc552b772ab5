/*
 * Holds one campaign's ID, display name, first scene, description and starting rosters keyed by
 * int.
 */
using System.Collections.Generic;
using UnityEngine;

public class CampaignInfo
{
    public string campaignID = "";
    public string campaignName = "NOT FOUND";
    public string firstScene = "";
    public string description = "";
    public Dictionary<int, string> startingRosters;
}
