/*
 * Tests that news is read from a file address into one dictionary of attributes per News element,
 * and that a campaign uploaded from the campaign editor is found and downloaded on the title
 * screen's download screen. Each instance gets its own temp folder, made in the constructor and
 * deleted in Dispose, with Host.Reset run at both ends so engine state does not carry between
 * tests. Steps that finish asynchronously are driven by calling Player.Frame inside
 * SpinWait.SpinUntil until a status text changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The library stand-ins as the game's scripts use them: the news read from an address, and a
// campaign published from the campaign editor, then found and downloaded on the title screen's
// Workshop screen.
public class LibraryStandInTests : IDisposable
{
    /// <summary>
    /// A GUID makes the folder unique to this test instance, and Dispose deletes it recursively.
    /// </summary>
    readonly string temp = Path.Combine(Path.GetTempPath(), "libs-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Kept so Dispose can restore HOME whatever a test's setup left in it.
    /// </summary>
    readonly string home = Environment.GetEnvironmentVariable("HOME");

    public LibraryStandInTests()
    {
        Host.Reset();
        // The campaign test sets this again after Player.Setup.
        Host.LogToConsole = false;
        Directory.CreateDirectory(temp);
    }

    public void Dispose()
    {
        Host.Reset();
        Environment.SetEnvironmentVariable("HOME", home);
        Directory.Delete(temp, true);
    }

    [Fact]
    public void NewsIsReadFromAFileAddress()
    {
        string file = Path.Combine(temp, "news.xml");
        // The Other element must be skipped, and each News item keeps all its attributes, so the
        // first has txt and link while the second has only txt.
        File.WriteAllText(file, "<NewsFeed><News txt=\"Patch out\" link=\"a\"/><Other txt=\"no\"/><News txt=\"Sale\"/></NewsFeed>");
        LoadXML loader = new GameObject("XML", typeof(LoadXML)).GetComponent<LoadXML>();

        List<Dictionary<string, string>> news = loader.loadNewsFrom(new Uri(file).AbsoluteUri);

        Assert.Equal(2, news.Count);
        Assert.Equal("a", news[0]["link"]);
        Assert.Equal("Sale", news[1]["txt"]);
    }

    [Fact]
    public void NewsReadBeforeABrokenPartIsKept()
    {
        string file = Path.Combine(temp, "news.xml");
        // The file ends in the middle of the second News element's attribute, so parsing fails
        // after the first item is read.
        File.WriteAllText(file, "<NewsFeed><News txt=\"Patch out\"/><News txt=");
        LoadXML loader = new GameObject("XML", typeof(LoadXML)).GetComponent<LoadXML>();

        List<Dictionary<string, string>> news = loader.loadNewsFrom(new Uri(file).AbsoluteUri);

        Assert.Single(news);
        Assert.Equal("Patch out", news[0]["txt"]);
    }

    [Fact]
    public void CampaignPublishedFromTheEditorIsFoundAndDownloadedFromTheWorkshop()
    {
        // Cleared, as in a new process, so no manager from an earlier test is reused.
        SteamManager.manager = null;
        // The temp folder is the data folder, so custom content and downloads land under it and
        // Dispose removes them.
        Player.Setup(Player.FindResources(), temp);
        Host.LogToConsole = false;
        Player.Load("Title Screen");
        string campaign = "Sky Keep";
        string campaignPath = Util.getCustomContentPath("Custom Campaigns/" + campaign);
        Directory.CreateDirectory(campaignPath);
        File.WriteAllText(Path.Combine(campaignPath, "Items.xml"), "<Items/>");
        // A small thumbnail file is written next to Items.xml.
        File.WriteAllBytes(campaignPath + "/Thumbnail.jpg", new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });

        // Publish: the editor reopens the current custom campaign, then uploads it.
        Util.setCampaign(campaign);
        Player.Load("Campaign Editor");
        CampaignEditor editor = Host.Find<CampaignEditor>();
        editor.commenceUpload();
        // the scripts' awaits resume within the frames that run meanwhile
        Assert.True(SpinWait.SpinUntil(() => { Player.Frame(); return editor.uploadingText.text == "Success!" || editor.uploadingText.text == "Failure."; }, 10000));
        Assert.Equal("Success!", editor.uploadingText.text);
        // The local copy is removed, so the Items.xml found later at the same path can only have
        // come from the download.
        Directory.Delete(campaignPath, true);

        // Find it on the title screen's Workshop screen and download it.
        Player.Load("Title Screen");
        DownloadCampaignScreenScript screen = Host.Find<TitleScreenScript>().downloadCampaignScreen;
        screen.beginQueryingCampaigns();
        // Done when the first result button has text or the query reports no results.
        Assert.True(SpinWait.SpinUntil(() => { Player.Frame(); return screen.campaignButtonText1.text != "" || screen.queryingText.text == "No results found."; }, 10000));
        Assert.Equal(campaign, screen.campaignButtonText1.text);
        screen.clickedCampaignButton(0);
        screen.clickedDownloadButton();
        // Gives the download and its move 120 frames to finish.
        for (int f = 0; f < 120; f++) Player.Frame();

        // moved out of the Workshop's folder into the custom campaigns
        Assert.Equal("<b>Success!</b> Downloaded to Documents > My Games > " + Util.getGameName() + " > Custom Campaigns.", screen.selectedText.text);
        string workshopStore = Path.Combine("Workshop", "items");
        // The copy left under Workshop/items is excluded, and Single requires exactly one
        // Items.xml elsewhere.
        string downloaded = Directory.GetFiles(temp, "Items.xml", SearchOption.AllDirectories).Single(f => !f.Contains(workshopStore));
        Assert.Equal(campaignPath + "/Items.xml", downloaded);
        Assert.Equal("<Items/>", File.ReadAllText(downloaded));
    }
}
