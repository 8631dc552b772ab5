using Xunit;

// Util.Globals.cs's copies of the Util fields are the ones built (README: duplicates). Its
// nativeCampaignList names the base campaigns that TitleScreenScript.getCampaigns lists, so their
// XML comes from the Resources folder; its startsLocked keeps the campaign that must be unlocked
// locked. Util.cs's copies (an empty list, null) would make every campaign custom and throw in
// isLocked.
public class DuplicatesTests
{
    [Fact]
    public void BaseCampaignsAreNativeAndReadFromResources()
    {
        Assert.False(Util.isCampaignACustomCampaign("Telepath Tourney"));
        Assert.Equal("XML/Telepath Tourney/CampaignInfo", Util.getPathForCampaignXML("Telepath Tourney", "CampaignInfo", ""));
        Assert.Equal("XML/The Vengeance of Emma Strider/Maps/Introduction", Util.getPathForCampaignXML("The Vengeance of Emma Strider", "Introduction", "Maps"));

        Assert.True(Util.isCampaignACustomCampaign("My Campaign"));
        Assert.EndsWith("/Custom Campaigns/My Campaign/CampaignInfo.xml", Util.getPathForCampaignXML("My Campaign", "CampaignInfo", ""));
    }

    [Fact]
    public void TheRandomizerCampaignStartsLocked()
    {
        Assert.True(Util.isLocked("The Randomizer of Emma Strider"));
        Assert.False(Util.isLocked("Telepath Tourney"));
    }
}
