using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static CampaignTestRun;

// Recruitment: a cut scene's conversation runs ShowRecruits, the character generator
// (CharGen, on Resources/XML/CharNames.xml and CharAttributes.xml) makes the recruits, and the
// recruitment screen's portrait and Hire buttons (portraitBtnClicked, attemptRecruitment) hire both.
public class RecruitmentTests
{
    // ShowRecruits: 2 recruits, level 1, the species of the list Folk, no class list, 100 (the bridge takes it as
    // the cost percentage).
    const string Hiring = "<Level mapname=\"Hiring\" maptype=\"Cut Scene\" nextbattle=\"\"><Narration>Market day.|-DIA:hire-|Bye.</Narration>"
        + "<Dialogue trigger=\"none\" convID=\"hire\"><Branch num=\"0\">/Who will join?<Action>SetAura/+:500</Action><Action>SetList/Folk,Human</Action><Action>ShowRecruits/2,1,Folk,-,100</Action>"
        + "<Reply>Done./NewBranch/1</Reply></Branch><Branch num=\"1\">/Welcome.</Branch></Dialogue></Level>";

    [Fact]
    public void RecruitHiredJoinsTheRosterForItsSalary()
    {
        Run(new Dictionary<string, string> { { "Maps/Introduction", Intro("Hiring") }, { "Maps/Hiring", Hiring } }, cut =>
        {
            cut = NextScene(cut);          // Introduction -> Hiring
            Util.setSeed(7);
            for (int c = 0; c < 2; c++)    // the line shown whole, then the next opens the conversation,
            {                              // which offers recruits
                cut.clickedBackground();
                for (int i = 0; i < 5; i++) Player.Frame();
            }
            Assert.Contains("generating recruit 2 out of 2", Logger.consoleLog);
            Assert.Equal(500, Util.aura);
            RecruitmentScript recruitment = cut.recruitmentScript;
            int aura = 500;
            for (int r = 0; r < 2; r++)    // hire each recruit in turn
            {
                recruitment.portraitBtnClicked(r);
                string offer = recruitment.recruitNameText.text;
                string cost = recruitment.recruitCostText.text;
                recruitment.attemptRecruitment();

                Assert.Equal(r + 2, Util.getRoster(0).Count);
                LoadedCharacter hired = cut.passLoadedCharacters().Find(u => u.uniqueID == Util.getRoster(0)[r + 1]);
                Assert.Equal(offer, Util.getNameAsString(hired.charName));
                int salary = hired.stats["Salary"];
                Assert.True(salary > 0);
                Assert.Equal("Salary: " + salary + " aura.", cost);
                aura -= salary;
                Assert.Equal(aura, Util.aura);
            }
            Assert.Equal(3, recruitment.getTotalCharacters());
            cut.exitRecruitment();
            Assert.Empty(Host.Errors);
        });
    }
}
