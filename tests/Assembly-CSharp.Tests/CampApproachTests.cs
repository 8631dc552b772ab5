using System.Collections.Generic;
using Xunit;

// Camp night: Nighttime.createActivityDialogue opens a talk with
// Util.convertDictionaryToDialogue(unit1, approach, unit2, "right", "unit1") and then adds the
// talk's own lines after it. So the approach must start with its narration and lead into the next
// branch instead of ending the conversation.
public class CampApproachTests
{
    static LoadedCharacter camper(string firstName)
    {
        LoadedCharacter unit = new LoadedCharacter();
        unit.charName = new List<string> { firstName, "" };
        return unit;
    }

    static Dictionary<string, string> line(string type, string txt)
    {
        return new Dictionary<string, string> { { "type", type }, { "id", "app_0" }, { "n", "2" }, { "txt", txt } };
    }

    [Fact]
    public void ACampApproachIsNarratedFirstAndRunsOnIntoTheTalk()
    {
        LoadedCharacter mira = camper("Mira");
        LoadedCharacter oskar = camper("Oskar");

        // Called as Nighttime calls it, with five arguments.
        Dialogue approach = Util.convertDictionaryToDialogue(mira, line("Approach", "[Mira walks over to Oskar.]|Got a minute?"), oskar, "right", "unit1");
        Dialogue followUp = Util.convertDictionaryToDialogue(mira, line("Approach 2", "Oskar! Again!"), oskar, "right", "unit1");

        Assert.Equal(2, approach.branches.Count);
        Assert.Equal("", approach.branches[0].speakerName);      // narration: no speaker shown
        Assert.Equal("Mira", approach.branches[1].speakerName);
        Assert.Contains(".../NextBranch", approach.branches[1].replies);
        Assert.DoesNotContain(".../EndConv", approach.branches[1].replies);
        Assert.Equal("Mira", followUp.branches[0].speakerName);  // a follow-up approach is spoken
    }
}
