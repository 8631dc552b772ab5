/*
 * Wraps the Steamworks API for the game. When steamVersion is set, Awake keeps the first instance
 * in a static field, starts the Steam client with appID and loads the player's achievements into
 * Util; OnApplicationQuit stores stats and shuts the client down. Between those two, campaign
 * folders are published to or updated on the Workshop under the "Campaign" tag, queried back by
 * page with that same tag, and subscribed to for download. Achievements are unlocked by name
 * through setAchievement, which first retries loading achievement data if the startup request
 * failed.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using Steamworks;
using Steamworks.Ugc;

public class SteamManager : MonoBehaviour
{
    /// <summary>
    /// Set to the first instance that wakes with steamVersion on; later instances never replace it.
    /// </summary>
    public static SteamManager manager;

	public uint appID;
	/// <summary>
	/// Set once RequestCurrentStats returns without throwing, so Util's achievement dictionary is
	/// filled only once per run. If the request throws, this stays false and the next
	/// setAchievement call retries.
	/// </summary>
	bool receivedAchievementData = false;
	public bool steamVersion = true;
	/// <summary>
	/// Stays false if SteamClient.Init or the achievement request throws; the error is only logged.
	/// </summary>
	public bool connectedSuccessfully = false;

	void Awake ()
	{

		if (steamVersion)
		{
			if (manager == null)
			{
				manager = this;
			}
			// Kept across scene loads so Steam setup happens once and OnApplicationQuit still runs
			// on this object at exit.
			DontDestroyOnLoad(this);

			try{
				SteamClient.Init(appID);
				Logger.Log("Successfully initiated Steamworks with appID " + appID + "!");
				// Achievements can only be read after Init succeeds, so this call sits after it
				// inside the same try; a failed Init skips it.
				requestAchievementData();

				connectedSuccessfully = true;

			} catch(Exception e){ Logger.Log("ERROR: could not initiate Steamworks. " + e.Message); }
		}
	}


	void OnApplicationQuit()
	{
		if (steamVersion)
		{
			try{
				// Stats are stored while the client is still running, before Shutdown. Any
				// exception here is swallowed so quitting goes ahead regardless.
				SteamUserStats.StoreStats();
				SteamClient.Shutdown();
			} catch{}
		}
	}



    /// <summary>
    /// Upload campaign folder to Steam Workshop.
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="campaignName"></param>
    /// <param name="campaignDescription"></param>
    /// <param name="previewJpgPath"></param>
    public async Task<bool> uploadCampaignAsync(string filePath, string campaignName, string campaignDescription, string previewJpgPath)
    {
        Logger.Log("now uploading " + campaignName + " at " + filePath + " to Steamworks!");
        Logger.Log("   previewJpgPath = " + previewJpgPath);
        // NewCommunityFile publishes a new Workshop item. The "Campaign" tag is what
        // queryWorkshopItems filters on, so without it the upload would not show up in in-game
        // browsing.
        var result = await Editor.NewCommunityFile
            .WithTitle(campaignName)
            .WithDescription(campaignDescription)
            .WithTag("Campaign")
            .WithContent(filePath)
            .WithPreviewFile(previewJpgPath)
            .WithPublicVisibility()
            .SubmitAsync();

        // NeedsWorkshopAgreement is only logged; the caller sees just the Success flag.
        Logger.Log("Steamworks upload success? " + result.Success + "! needs agreement: " + result.NeedsWorkshopAgreement);

        return result.Success;
    }



    /// <summary>
    /// Update existing campaign folder to Steam Workshop.
    /// </summary>
    /// <param name="fileID"></param>
    /// <param name="filePath"></param>
    /// <param name="campaignName"></param>
    /// <param name="campaignDescription"></param>
    /// <param name="previewJpgPath"></param>
    public async Task<bool> updateCampaignAsync(Steamworks.Data.PublishedFileId fileID, string filePath, string campaignName, string campaignDescription, string previewJpgPath)
    {
        Logger.Log("now updating Steam Workshop Item containing file ID " + fileID.Value + " with new content!");
        Logger.Log("   previewJpgPath = " + previewJpgPath);
        
        // Editing by fileID overwrites the existing item's title, description, content and preview
        // with the given values instead of creating a new item.
        var result = await new Editor(fileID)
            .WithTitle(campaignName)
            .WithDescription(campaignDescription)
            .WithTag("Campaign")
            .WithContent(filePath)
            .WithPreviewFile(previewJpgPath)
            .WithPublicVisibility()
            .SubmitAsync();

        Logger.Log("Steamworks update success? " + result.Success + "! needs agreement: " + result.NeedsWorkshopAgreement);

        return result.Success;
    }


    /// <summary>
    /// Query for workshop items matching a given page number and search options.
    /// </summary>
    /// <param name="pageNum"></param>
    /// <param name="searchOptions"></param>
    public async Task<ResultPage?> queryWorkshopItems(int pageNum, WorkshopSearchOptions searchOptions)
    {
        Logger.Log("querying Workshop items, page " + pageNum + "! createdBySelf: " + searchOptions.createdBySelf + ", createdByFriends: " + searchOptions.createdByFriends + ", sortByScore: " + searchOptions.sortByScore + ", sortByRecency: " + searchOptions.sortByRecency + ", rankedByTrending: " + searchOptions.rankedByTrending + ", rankedByPlaytime: " + searchOptions.rankedByPlaytime);
        // The result of each builder call is assigned back to query. Author filters are applied
        // first, then ranking, then exactly one sort.
        Query query = Query.Items
            .WithTag("Campaign")
            .MatchAnyTag();

        // createdBySelf wins over createdByFriends when both are set; with neither set, items from
        // all authors match.
        if (searchOptions.createdBySelf)
        {
            query = query.WhereUserPublished();
        }
        else if (searchOptions.createdByFriends)
        {
            query = query.CreatedByFriends();
        }

        if (searchOptions.rankedByTrending)
        {
            query = query.RankedByTrend();
        }

        if (searchOptions.rankedByPlaytime)
        {
            query = query.RankedByTotalPlaytime();
        }

        // Vote score takes priority, then update date; otherwise items are sorted by title in
        // ascending order.
        if (searchOptions.sortByScore)
        {
            query = query.SortByVoteScore();
        }
        else if (searchOptions.sortByRecency)
        {
            query = query.SortByUpdateDate();
        }
        else
        {
            query = query.SortByTitleAsc();
        }


        // A null page means Steam returned nothing for this request. The nullable is passed on as
        // it is, so callers must check it.
        var result = await query.GetPageAsync(pageNum);
        if (result != null)
        {
            Logger.Log("found " + result.Value.ResultCount + " results!");
        }
        else
        {
            Logger.Log("found no results...");
        }

        return result;
    }


    /// <summary>
    /// Subscribe to and download an item from the Steam Workshop.
    /// </summary>
    /// <param name="steamItem"></param>
    public bool downloadWorkshopItem(Steamworks.Ugc.Item steamItem)
    {
        // The subscribe result is not checked; the return value is what Download reports.
        steamItem.Subscribe();
        return steamItem.Download();
    }



	/// <summary>
	/// Request from Steamworks the player's achievement data.
	/// </summary>
	void requestAchievementData()
	{
		if (!receivedAchievementData)
		{
			try{
				SteamUserStats.RequestCurrentStats();
				receivedAchievementData = true;
				Logger.Log("Successfully requested stats and achievements from Steamworks!");

				// fill the Steam-Achievements dictionary!
				Util.resetAchievements();

				// Util's dictionary was cleared just above, so each achievement name is added
				// once, with its current state.
				foreach (var achieve in SteamUserStats.Achievements)
				{
					Logger.Log("  - achievement " + achieve.Name + " unlocked? " + achieve.State);

					Util.addAchievement(achieve.Name, achieve.State);
				}

			} catch(Exception e){ Logger.Log("ERROR: could not get current stats and achievements from Steamworks. " + e.Message); }
		}
	}



	/// <summary>
	/// Give the player a Steam achievement matching the provided name.
	/// </summary>
	/// <param name="achievementName"></param>
	public bool setAchievement(string achievementName)
	{
		bool successfulTrigger = false;
		if (steamVersion)
		{
			// Retries the achievement request if it failed at startup; once the request has
			// succeeded, this call does nothing.
			requestAchievementData();

			if (receivedAchievementData)
			{
				Logger.Log("   checking Steam achievements for name " + achievementName);
				// Linear search by exact name. The first match is triggered and the loop stops; if
				// nothing matches, successfulTrigger stays false.
				foreach (var achieve in SteamUserStats.Achievements)
				{
					Logger.Log("     ... " + achieve.Name);
					if (achieve.Name == achievementName)
					{
						Logger.Log("           MATCH FOUND! triggering achievement");
						successfulTrigger = achieve.Trigger();
						break;
					}
				}

				if (successfulTrigger)
				{
					// StoreStats sends the unlock to Steam. It is skipped when nothing was
					// triggered.
					SteamUserStats.StoreStats();
				}
				else
				{
					Logger.Log("ERROR: achievement was not successfully triggered!");
				}
			}
		}


		return successfulTrigger;
	}
}
