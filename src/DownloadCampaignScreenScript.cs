using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Steamworks.Ugc;
using System;
using System.IO;
using UnityEngine.Networking;

/// <summary>
/// Drives the workshop browser: queries one page of items, lists up to fifteen titles, describes
/// the selected one and downloads it into the custom campaigns folder.
/// </summary>
public class DownloadCampaignScreenScript : MonoBehaviour
{

	public CanvasGroup cg;

	public TextMeshProUGUI queryingText;

	public TextMeshProUGUI selectedText; 

	public NumberPickerScript pagePicker;

	// ========== SEARCH OPTIONS ==========

	public CanvasGroup searchOptionsCG;

	public CheckBoxScript searchFriendsCheckBox;

	public CheckBoxScript searchScoreCheckBox;

    public CheckBoxScript searchRecencyCheckBox;

    public CheckBoxScript searchTrendingCheckBox;

    public CheckBoxScript searchPlayTimeCheckBox;


	// ========== CAMPAIGNS ==========

	public CanvasGroup campaignButtonsCG;

	public TextMeshProUGUI campaignButtonText1;

	public TextMeshProUGUI campaignButtonText2;

	public TextMeshProUGUI campaignButtonText3;

	public TextMeshProUGUI campaignButtonText4;

	public TextMeshProUGUI campaignButtonText5;

	public TextMeshProUGUI campaignButtonText6;

	public TextMeshProUGUI campaignButtonText7;

	public TextMeshProUGUI campaignButtonText8;

	public TextMeshProUGUI campaignButtonText9;

	public TextMeshProUGUI campaignButtonText10;

	public TextMeshProUGUI campaignButtonText11;

	public TextMeshProUGUI campaignButtonText12;

	public TextMeshProUGUI campaignButtonText13;

	public TextMeshProUGUI campaignButtonText14;

	public TextMeshProUGUI campaignButtonText15;


	// ========== DESCRIBER ==========

	public CanvasGroup describerCG;

	public Image thumbnailImg;

	public TextMeshProUGUI titleText;

	public TextMeshProUGUI authorText;

	public TextMeshProUGUI scoreText;

	public TextMeshProUGUI subsText;

	public TextMeshProUGUI descriptionText;

	private int searchPageNum = 1;

	/// <summary>
	/// Starts with only the third flag set, which updateCheckBoxes maps to sortByScore, so the
	/// first query is sorted by score.
	/// </summary>
	private WorkshopSearchOptions searchOptions = new WorkshopSearchOptions(false, false, true, false, false, false);

	/// <summary>
	/// Index i of this list is the button for campaigns[i]; the order of the Add calls in
	/// populateCampaignButtons must match the button order in the scene.
	/// </summary>
	private List<TextMeshProUGUI> campaignButtons = new List<TextMeshProUGUI>();

	private List<Steamworks.Ugc.Item> campaigns = new List<Steamworks.Ugc.Item>();

	/// <summary>
	/// -1 means nothing is selected; clickedDownloadButton rejects any value outside
	/// 0..campaigns.Count-1.
	/// </summary>
	private int campaignSelected = -1;


	void Start()
	{
		pagePicker.passData(1, "1-99", 5, "Next", "Prev.");
        populateCampaignButtons();
	}

    /// <summary>
    /// Rebuilds the list from scratch, so calling it again does not duplicate entries.
    /// </summary>
    private void populateCampaignButtons()
    {
        campaignButtons = new List<TextMeshProUGUI>();

        campaignButtons.Add(campaignButtonText1);
        campaignButtons.Add(campaignButtonText2);
        campaignButtons.Add(campaignButtonText3);
        campaignButtons.Add(campaignButtonText4);
        campaignButtons.Add(campaignButtonText5);
        campaignButtons.Add(campaignButtonText6);
        campaignButtons.Add(campaignButtonText7);
        campaignButtons.Add(campaignButtonText8);
        campaignButtons.Add(campaignButtonText9);
        campaignButtons.Add(campaignButtonText10);
        campaignButtons.Add(campaignButtonText11);
        campaignButtons.Add(campaignButtonText12);
        campaignButtons.Add(campaignButtonText13);
        campaignButtons.Add(campaignButtonText14);
        campaignButtons.Add(campaignButtonText15);
    }

	/*
    * Description: This method shows the canvasgroup of the download campaigns screen. This method
    * will be called when the player selects the 'download campaigns' button within the
    * change save options/savePickerCanvasGroup.
    * 
    * Parameters: void
    * 
    * Returns: void
    */
    public void show()
	{
		cg.alpha = 1f;
		cg.interactable = true;
		cg.blocksRaycasts = true;
	}

	/*
    * Description: This method hides the canvasgroup of the download campaigns screen. This method
    * will be called when the player returns to the title screen or clicks the back button in
    * the savePickerCanvasGroup.
    * 
    * Parameters: void
    * 
    * Returns: void
    */
    public void hide()
	{
		cg.alpha = 0f;
		cg.interactable = false;
		cg.blocksRaycasts = false;
	}


	// ========== SHOW/HIDE SEARCH OPTIONS ==========

	public void showSearchOptions()
	{
		updateCheckBoxes();
		searchOptionsCG.alpha = 1f;
		searchOptionsCG.interactable = true;
		searchOptionsCG.blocksRaycasts = true;
	}

	public void hideSearchOptions()
	{
		searchOptionsCG.alpha = 0f;
		searchOptionsCG.interactable = false;
		searchOptionsCG.blocksRaycasts = false;
	}

	private void updateCheckBoxes()
	{
		searchFriendsCheckBox.setStateWithBool(searchOptions.createdByFriends);
		searchScoreCheckBox.setStateWithBool(searchOptions.sortByScore);
		searchRecencyCheckBox.setStateWithBool(searchOptions.sortByRecency);
		searchTrendingCheckBox.setStateWithBool(searchOptions.rankedByTrending);
        searchPlayTimeCheckBox.setStateWithBool(searchOptions.rankedByPlaytime);
	}

	public void confirmNewSearchOptions()
	{
		// The first flag is always passed as false here, so only the five check boxes can change a
		// search.
		searchOptions = new WorkshopSearchOptions(false,
												  searchFriendsCheckBox.getState(),
												  searchScoreCheckBox.getState(),
												  searchRecencyCheckBox.getState(),
												  searchTrendingCheckBox.getState(),
                                                  searchPlayTimeCheckBox.getState());
		hideSearchOptions();
		beginQueryingCampaigns();
	}


	// ========== QUERYING WORKSHOP ==========

	/*
    * Description: This method begins querying campaigns, after hiding elements and replying
    * to player whether or not there's an active connection to Steam.
    * 
    * Parameters: void
    * 
    * Returns: void
    */
    public void beginQueryingCampaigns()
	{
		selectedText.text = "";
		hideCampaignButtons();
		hideDescriber();
		pagePicker.hide();

		// The query is skipped without a Steam connection, leaving every list element hidden and
		// only the error text visible.
		if(SteamManager.manager.connectedSuccessfully)
		{
			queryingText.text = "Querying...";
			queryCampaigns();
		}else{
			queryingText.text = "Error: not connected to Steam.";
		}

	}
	// END METHOD beginQueryingCampaigns

	/*
    * Description: This method increments the search page per the pagePicker number.
    * 
    * Parameters: void
    * 
    * Returns: void
    */
    public void incrementPage()
	{
		// The page number is taken from the picker rather than incremented, so the same method
		// serves both Next and Prev.
		searchPageNum = pagePicker.getValue();
		beginQueryingCampaigns();
	}
	// END METHOD incrementPage

	/*
    * Description: This method will query a page of uploaded files in the workshop using
    * the game's app ID.
    * 
    * Parameters: void
    * 
    * Returns: void
    */
    public async void queryCampaigns()
	{

		// The list is replaced before awaiting, so a click during the query sees an empty list and
		// clickedCampaignButton ignores it.
		campaigns = new List<Steamworks.Ugc.Item>();
		Logger.Log("checking campaigns in uploaded workshop items, searchPageNum " + searchPageNum + "...");
		bool foundAnything = false;

		var task = await SteamManager.manager.queryWorkshopItems(searchPageNum, searchOptions);
		// A missing result and an empty page give the same message, and in both cases the buttons
		// stay hidden.
		if(!task.HasValue)
		{
			queryingText.text = "No results found.";
		}
        else if (task.Value.ResultCount == 0) 
		{
			// No results found, no error
			queryingText.text = "No results found.";
		}else{
			foreach(var i in task.Value.Entries)
			{
				Logger.Log("   - query result: " + i.Title + ", fileID " + i.Id);
				campaigns.Add(i);
			}

			foundAnything = true;
		}

		// The picker is shown even with no results, so the player can still move to another page.
		pagePicker.show(); 
		if(foundAnything){
			updateCampaignButtons();
		}
	}
	// END METHOD queryCampaigns	


	// ========== HANDLING THE BUTTONS ==========

	/*
    * Description: Updates the campaign buttons with the list of campaigns from the workshop. This
    * method also prompts the player to select a campaign.
    * 
    * Parameters: void
    * 
    * Returns: void
    */
    public void updateCampaignButtons()
	{   
		Logger.Log("running updateCampaignButtons() in DownloadCampaignScreenScript; campaigns.Count = " + campaigns.Count + ", searchPageNum = " + searchPageNum);

		queryingText.text = "";
		selectedText.text = "Select a campaign for more information.";

		// Every button is cleared first, so a page shorter than the last one leaves no stale
		// titles behind.
		for(int m = 0; m < campaignButtons.Count; m++)
		{
			campaignButtons[m].text = "";
		}

		for(int i = 0; i < campaigns.Count; i++)
		{
			// Results beyond the fifteenth button are dropped; for example, with 20 entries only
			// indices 0 to 14 are shown.
			if(i >= 0 && i < campaignButtons.Count)
			{
				campaignButtons[i].text = campaigns[i].Title;
			}
		}

		showCampaignButtons();
	}
	// END METHOD updateCampaignButtons

	/*
    * Description: This method handles when a campaign is clicked.
    * 
    * Parameters:
    *  - int buttonNum: The button number that was clicked. See 'childNum' in method
    *  	 SetupEventTrigger.PointerClick in UIScript.cs
    * 
    * Returns: void
    */
    public void clickedCampaignButton(int buttonNum)
	{
		// Clicks on empty buttons past the result count are ignored; negative numbers are not
		// checked here.
		if(buttonNum < campaigns.Count)
		{
			Logger.Log("clicked campaign " + buttonNum + " out of " + (campaigns.Count-1));
			campaignSelected = buttonNum;
			selectedText.text = campaigns[campaignSelected].Title + " selected.";
			showDescriber(campaigns[campaignSelected]);
		}
	}
	// END METHOD clickCampaignButton

	/*
    * Description: This method handles when the download campaign button is clicked. If there are
    * one or more available campaigns, the game will attempt to check folders and download the
    * correct one to the correct location.
    * 
    * Parameters: void
    * 
    * Returns: void
    */
    public void clickedDownloadButton()
	{
		Logger.Log("clicked download button; campaignSelected = " + campaignSelected + " out of " + (campaigns.Count - 1));

		if(SteamManager.manager.connectedSuccessfully)
		{
			if(campaignSelected > -1 && campaignSelected < campaigns.Count)
			{

				bool downloadSuccess = SteamManager.manager.downloadWorkshopItem( campaigns[campaignSelected] );
				Logger.Log("   downloadSuccess = " + downloadSuccess);
				
				if(downloadSuccess)
				{
					queryingText.text = "Downloading...";
					// The coroutine only polls for the folder; the buttons and picker are hidden
					// until it succeeds or times out.
					StartCoroutine( WaitForDownloadCompletion( campaigns[campaignSelected] ) );
					
					hideCampaignButtons();
					pagePicker.hide();
				}else{
					selectedText.text = "<b>Download failure.</b> Please contact Steam customer support or try again later.";
				}
			}else{
				playSound("menuError");
				selectedText.text = "You must select a valid campaign before you can download!";
			}

		}else{
			playSound("menuError");
			selectedText.text = "Please connect to Steam and then restart.";
		}
	}
	// END METHOD clickDownloadButton

	private IEnumerator WaitForDownloadCompletion(Steamworks.Ugc.Item campaignItem)
	{
		bool foundDir = false;
		
		// Polls once per second, so the download fails after about 60 seconds without the item
		// folder appearing.
		int maxAttempts = 60;
		int totalAttempts = 0;
		while(!foundDir && totalAttempts < maxAttempts)
		{
			yield return new WaitForSeconds(1f);
			// Directory is checked for null because it has no value until the item is installed.
			if(campaignItem.Directory != null && Directory.Exists(campaignItem.Directory))
			{
				moveCampaign(campaignItem.Directory);
				foundDir = true;
				yield break;
			}else{
				totalAttempts++;
				if(totalAttempts >= maxAttempts)
				{
					queryingText.text = "";
					selectedText.text = "<b>Download failure.</b> Please try again later.";
					showCampaignButtons();
					pagePicker.show();
				}else{
					queryingText.text = "Downloading... (" + totalAttempts + "s)";
				}
			}
		}
	}


	private void moveCampaign(string downloadDir)
	{
		string campaignsDir = Util.getCustomContentPath("Custom Campaigns");
		// The title comes from the workshop, so it may contain path segments; isInsideFolder
		// decides whether the move is allowed.
		string newDirToMoveTo = Util.getCustomContentPath("Custom Campaigns/" + campaigns[campaignSelected].Title);
		bool insideCampaignsDir = isInsideFolder(campaignsDir, newDirToMoveTo);
		// An existing folder of the same name is deleted recursively before the move, since
		// Directory.Move fails if the target exists.
		if(insideCampaignsDir && Directory.Exists(newDirToMoveTo))
		{
			Directory.Delete(newDirToMoveTo, true);
		}
		playSound("menuSelect");

		if(insideCampaignsDir)
		{
			Logger.Log("   moving folder from " + downloadDir + "...");
			Logger.Log("   ...to " + newDirToMoveTo + "!");
			try
			{
				Directory.Move(downloadDir, newDirToMoveTo);
			}
			catch(IOException e)
			{
				Logger.Log("   could not move folder: " + e.Message);
			}
		}
		else
		{
			Logger.Log("   campaign title does not name a folder within " + campaignsDir + "; leaving it in " + downloadDir);
		}

		queryingText.text = "";
		// Success is judged by the target folder existing, not by whether Move was attempted.
		if(insideCampaignsDir && Directory.Exists(newDirToMoveTo))
		{
			selectedText.text = "<b>Success!</b> Downloaded to Documents > My Games > " + Util.getGameName() + " > Custom Campaigns.";
		}else{
			selectedText.text = "<b>Success!</b> Downloaded to " + downloadDir + ". Please move to Documents > My Games > " + Util.getGameName() + " > Custom Campaigns.";
		}
		
		showCampaignButtons();
		pagePicker.show();
	}

	/// <summary>
	/// Both paths are made absolute and the base gets a trailing separator, so "Custom Campaigns2"
	/// does not count as inside "Custom Campaigns" and ".." segments are resolved before comparing.
	/// </summary>
	private static bool isInsideFolder(string baseDir, string path)
	{
		string fullBase = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
		string fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
		return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
	}

	// ========== USING CAMPAIGN BUTTONS ==========

	private void showCampaignButtons()
	{
		campaignButtonsCG.alpha = 1f;
		campaignButtonsCG.interactable = true;
		campaignButtonsCG.blocksRaycasts = true;
	}

	private void hideCampaignButtons()
	{
		campaignButtonsCG.alpha = 0f;
		campaignButtonsCG.interactable = false;
		campaignButtonsCG.blocksRaycasts = false;
	}


	// ========== USING DESCRIBER ==========

	private void showDescriber(Steamworks.Ugc.Item entry)
	{
		Logger.Log("now describing " + entry.Title + ", fileID " + entry.Id);
		titleText.text = entry.Title + " (" + entry.Id + ")";
		// Only the text before the first '(' of the owner's string form is shown.
		List<string> authorName = Util.splitStringInTwo(entry.Owner.ToString(), '(');
		authorText.text = "By " + authorName[0];
		// Rounds through decimal to two places; for example, 0.8666 becomes 0.87.
		float scoreRounded = (float)decimal.Round((decimal)entry.Score, 2);
		scoreText.text = "Average Score: " + scoreRounded + " / 5.0";
		subsText.text = "Subscribers: " + entry.NumUniqueSubscriptions;
		descriptionText.text = entry.Description;

		Logger.Log("thumbnail URL: " + entry.PreviewImageUrl);

		StartCoroutine( DownloadThumbnail( entry.PreviewImageUrl ) );

		describerCG.alpha = 1f;
		describerCG.interactable = true;
		describerCG.blocksRaycasts = true;
	}
	// END METHOD showDescriber

	private IEnumerator DownloadThumbnail(string imageURL)
	{
		UnityWebRequest request = UnityWebRequestTexture.GetTexture(imageURL);
			        
		yield return request.SendWebRequest();

		if(request.isNetworkError || request.isHttpError)
		{
			Logger.Log(request.error);
		}else{

			// The new sprite takes the pivot of the current sprite, so thumbnailImg must already
			// have a sprite assigned.
			Sprite placeholder = thumbnailImg.sprite;
			Texture2D downloaded = ((DownloadHandlerTexture)request.downloadHandler).texture;
			downloaded.filterMode = FilterMode.Trilinear;
			downloaded.Apply();
			thumbnailImg.sprite = Sprite.Create(downloaded, new Rect(0, 0, downloaded.width, downloaded.height), placeholder.pivot);

		}
	}

	private void hideDescriber()
	{
		describerCG.alpha = 0f;
		describerCG.interactable = false;
		describerCG.blocksRaycasts = false;
	}


	public void playSound(string sfxName)
	{
		if(SoundManager.player != null)
		{
			SoundManager.player.playSound(sfxName);
		}
	}

}
