/*
 * Shows the end-of-battle panel: headline text, the army's colour on the jewel and banner, a
 * count-up of eight score stats, then aura, morale and looting messages. passData fills the panel
 * and either starts the tally, when the army num is above -1, or goes straight to the messages.
 * While tallying, Update counts up one field at a time, by a tenth of its value per frame.
 * finishTallying runs after the last field or on a click; it writes every final value, stops the
 * tally sound and, outside defeat mode, launches fireworks. A click after tallying asks
 * ControllerScript to end the battle.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VictoryBoxScript : MonoBehaviour
{
    ControllerScript controllerScript;
    ArmyInfo armyInfo;
    public MenuHolderScript menuHolder;
    public TextMeshProUGUI boxText;
    public TextMeshProUGUI continueText;
    public TextMeshProUGUI scoreText0;
    public TextMeshProUGUI scoreText1;
    public TextMeshProUGUI scoreText2;
    public TextMeshProUGUI scoreText3;
    public TextMeshProUGUI scoreText4;
    public TextMeshProUGUI scoreText5;
    public TextMeshProUGUI scoreText6;
    public TextMeshProUGUI totalScoreText;
    List<TextMeshProUGUI> scoreTexts;
    /// <summary>
    /// Index-aligned with scoreTexts and scoreValues, eight entries each. Update and finishTallying
    /// read all three lists at the same index, so adding a stat means extending all three together.
    /// </summary>
    List<string> scorePrefixes = new List<string> {
        "Felled: ",
        "Casualties: ",
        "Damage Dealt: ",
        "Damage Taken: ",
        "Sacks Grabbed: ",
        "Turns Taken: ",
        "Bonus Points: ",
        "Total Score: "
    };
    List<int> scoreValues = new List<int>();
    public TextMeshProUGUI lootingText;
    public TextMeshProUGUI moraleText;
    public TextMeshProUGUI auraText;
    public TextMeshProUGUI lootedListText;
    public ParticleSystem2DScript particleSystem1;
    public ParticleSystem2DScript particleSystem2;
    public ParticleSystem2DScript particleSystemC;
    public Image bannerImage;
    string auraMessage = "";
    string moraleMessage = "";
    string lootingMessage = "";
    List<string> itemsLooted = new List<string>();
    public Image bgImage;
    int armyPalette;
    List<int> scoreCounters = new List<int>();
    public bool active = false;
    /// <summary>
    /// Index of the score line that is counting up now. Update moves it forward once that line
    /// reaches its final value.
    /// </summary>
    int tallyingField;
    bool currentlyTallying;
    int tallyRestCounter;
    public bool defeatMode = false;

    public void startHidden()
    {
    }

    public void show()
    {
        menuHolder.playAppearAnim();
    }

    public void hide()
    {
        menuHolder.playDisappearAnim();
    }

    /// <summary>
    /// defeatMode is stored last, but it is only read in finishTallying, which runs later from
    /// Update or a click. So this order does not affect the fireworks.
    /// </summary>
    public void passData(string victoryText, string auraMsg,  string moraleMsg, string lootingMsg, ArmyInfo victorData,
        ControllerScript _controllerScript, bool showingDefeatMsg, List<string> itemNamesLooted)
    {
        Logger.Log("running passData() in VictoryBoxScript");
        boxText.text = victoryText;

        auraMessage = auraMsg;
        moraleMessage = moraleMsg;
        lootingMessage = lootingMsg;
        itemsLooted = itemNamesLooted;

        armyInfo = victorData;
        colorJewel(armyInfo.colorName);
        colorBanner(armyInfo.colorName);

        controllerScript = _controllerScript;

        // Armies whose num is -1 or lower get no score tally. All score lines are blanked, and the
        // messages and the continue prompt appear at once.
        if (armyInfo.num > -1)
        {
            prepareToTallyScores();
        }
        else
        {
            clearScoreTexts();
        }

        active = true;
        defeatMode = showingDefeatMsg;
    }

    void colorJewel(string colorName)
    {
        Logger.Log("running colorJewel() in VictoryBoxScript; colorName = " + colorName);
        armyPalette = PaletteHandler.getArmyPaletteNum(colorName);

        bgImage.material = PaletteHandler.paletteSwap(bgImage.material, armyPalette, "jewel", "", 1f);
    }

    void colorBanner(string colorName)
    {
        Logger.Log("running colorBanner() in VictoryBoxScript; colorName = " + colorName);
        string filePath = "UI Sprites/Banners 2D/Victory Banner - " + colorName + " Tex";
        Sprite bannerSprite = Resources.Load<Sprite>(filePath);
        if (bannerSprite != null)
        {
            bannerImage.sprite = bannerSprite;
        }
        else
        {
            Logger.Log("ERROR: could not load banner graphic from " + filePath);
        }
    }

    void prepareToTallyScores()
    {
        Logger.Log("running prepareToTallyScores() in VictoryBoxScript");
        continueText.text = "";
        formatScoreTexts();
        getScoreValues();
        if (SoundManager.player != null)
        {
            SoundManager.player.playLoop("ScoreTally", null, true);
        }
        // From here Update drives the count-up every frame. The looping tally sound plays until
        // finishTallying stops it.
        currentlyTallying = true;
    }

    void formatScoreTexts()
    {
        scoreTexts = new List<TextMeshProUGUI>();
        scoreTexts.Add(scoreText0);
        scoreTexts.Add(scoreText1);
        scoreTexts.Add(scoreText2);
        scoreTexts.Add(scoreText3);
        scoreTexts.Add(scoreText4);
        scoreTexts.Add(scoreText5);
        scoreTexts.Add(scoreText6);
        scoreTexts.Add(totalScoreText);
        // Blanks each line so it appears only when Update reaches it.
        for (int s = 0; s < scoreTexts.Count; s++)
        {
            if (s < scorePrefixes.Count)
            {
                scoreTexts[s].text = "";
            }
        }
        auraText.text = "";
        moraleText.text = "";
        lootingText.text = "";
    }

    void clearScoreTexts()
    {
        scoreTexts = new List<TextMeshProUGUI>();
        scoreTexts.Add(scoreText0);
        scoreTexts.Add(scoreText1);
        scoreTexts.Add(scoreText2);
        scoreTexts.Add(scoreText3);
        scoreTexts.Add(scoreText4);
        scoreTexts.Add(scoreText5);
        scoreTexts.Add(scoreText6);
        scoreTexts.Add(totalScoreText);
        for (int s = 0; s < scoreTexts.Count; s++)
        {
            if (s < scorePrefixes.Count)
            {
                scoreTexts[s].text = "";
            }
        }
        auraText.text = auraMessage;
        moraleText.text = moraleMessage;
        lootingText.text = lootingMessage;
        displayItemsAutoLooted();
        continueText.text = "Click to continue.";
    }

    void getScoreValues()
    {
        Dictionary<string, int> getScore = armyInfo.getScoreStats();
        int kills;
        getScore.TryGetValue("Kills", out kills);
        int deaths;
        getScore.TryGetValue("Deaths", out deaths);
        int dDealt;
        getScore.TryGetValue("Damage Dealt", out dDealt);
        int dTaken;
        getScore.TryGetValue("Damage Taken", out dTaken);
        int sacksGrabbed;
        getScore.TryGetValue("Sacks Grabbed", out sacksGrabbed);
        int sacksDropped;
        getScore.TryGetValue("Sacks Dropped", out sacksDropped);
        int turnsTaken;
        getScore.TryGetValue("Turns Taken", out turnsTaken);
        int bonus;
        getScore.TryGetValue("Bonus", out bonus);
        int total;
        getScore.TryGetValue("Total", out total);
        // Dropped sacks are subtracted from grabbed ones and the result is floored at 0, so 2
        // grabbed and 5 dropped shows 0.
        int netSacks = sacksGrabbed - sacksDropped;
        if (netSacks < 0)
        {
            netSacks = 0;
        }

        scoreValues = new List<int> { kills, deaths, dDealt, dTaken, netSacks, turnsTaken, bonus, total };
        // Every counter starts at zero, and Update adds to each one until it reaches its matching
        // value.
        scoreCounters = new List<int> { 0, 0, 0, 0, 0, 0, 0, 0 };
    }

    void displayItemsAutoLooted()
    {
        int autoLootCount = itemsLooted.Count;
    }

    void finishTallying()
    {
        // Cleared first so that a later click goes to endBattle instead of running this again.
        // Every line is then set to its final value, which is also how a click mid-tally skips the
        // count.
        currentlyTallying = false;
        for (int s = 0; s < scoreTexts.Count; s++)
        {
            scoreTexts[s].text = scorePrefixes[s] + scoreValues[s];
        }
        auraText.text = auraMessage;
        moraleText.text = moraleMessage;
        lootingText.text = lootingMessage;
        displayItemsAutoLooted();
        continueText.text = "Click to continue.";
        if (SoundManager.player != null)
        {
            SoundManager.player.stopLoop("ScoreTally", true);
            SoundManager.player.playSound("menuSelect", null);
        }

        if (!defeatMode)
        {
            createFireworks();
        }
    }

    public void createFireworks()
    {
        // Three sparkle fountains with reddish, bluish and yellowish tints. The second and third
        // set spawnOn to 0.8 and 2.1, and the first keeps the preset's value.
        Particle2DSpawnData spawning1 = new Particle2DSpawnData();
        spawning1.usePreset("SparkleFountain");
        spawning1.particleSets[0].soundEffect = "FireworkAlt";
        spawning1.particleSets[0].R.Set(1, 1f);
        spawning1.particleSets[0].G.Set(0.7f, 0.7f);
        spawning1.particleSets[0].B.Set(0.7f, 0.7f);
        spawning1.particleSets[0].L.Set(1, 1);
        spawning1.particleSets[0].glowRGB = new Vector3(2f, 0f, 0f);
        particleSystem1.passData(new List<Particle2DSpawnData>() { spawning1 }, 0.012f);
        particleSystem1.startSystem();
        Particle2DSpawnData spawning2 = new Particle2DSpawnData();
        spawning2.usePreset("SparkleFountain");
        spawning2.particleSets[0].soundEffect = "Firework";
        spawning2.particleSets[0].spawnOn = 0.8f;
        spawning2.particleSets[0].R.Set(0.7f, 0.7f);
        spawning2.particleSets[0].G.Set(0.7f, 0.7f);
        spawning2.particleSets[0].B.Set(1, 1);
        spawning2.particleSets[0].L.Set(1, 1);
        spawning2.particleSets[0].glowRGB = new Vector3(0f, 0f, 2f);
        particleSystem2.passData(new List<Particle2DSpawnData>() { spawning2 }, 0.015f);
        particleSystem2.startSystem();
        Particle2DSpawnData spawning3 = new Particle2DSpawnData();
        spawning3.usePreset("SparkleFountain");
        spawning3.particleSets[0].soundEffect = "Firework";
        spawning3.particleSets[0].spawnOn = 2.1f;
        spawning3.particleSets[0].R.Set(1, 1f);
        spawning3.particleSets[0].G.Set(1, 1);
        spawning3.particleSets[0].B.Set(0.7f, 0.7f);
        spawning3.particleSets[0].L.Set(1, 1);
        spawning3.particleSets[0].glowRGB = new Vector3(1.8f, 1.8f, 0f);
        particleSystemC.passData(new List<Particle2DSpawnData>() { spawning3 }, 0.024f);
        particleSystemC.startSystem();


    }

    /// <summary>
    /// A click works in two stages. During the tally it jumps to the final scores; afterwards it
    /// ends the battle through ControllerScript, if one was passed in.
    /// </summary>
    public void boxClicked()
    {
        Logger.Log("*** clicked VictoryBox! ***");
        if (!currentlyTallying)
        {
            if (controllerScript != null)
            {
                controllerScript.endBattle();
            }
        }
        else
        {
            finishTallying();
        }
    }

    /// <summary>
    /// The step is a tenth of the current field's target, rounded up and never below 1. For a
    /// target of 95 the step is 10: the counter shows 10, 20 ... 90. The next step would reach 100,
    /// so the line shows 95 and tallying moves on. A target of 0 finishes on the first frame.
    /// </summary>
    int getIncrement()
    {
        int increment = Mathf.CeilToInt(scoreValues[tallyingField] / 10f);
        if (increment < 1)
        {
            increment = 1;
        }
        return increment;
    }

    void Update()
    {
        if (currentlyTallying)
        {
            if (tallyingField < scoreTexts.Count)
            {
                // A line advances only while the next step stays below its target. Otherwise it
                // shows the exact value, so the count never shows more than the final score.
                if ((scoreCounters[tallyingField] + getIncrement()) < scoreValues[tallyingField])
                {
                    scoreCounters[tallyingField] += getIncrement();
                    scoreTexts[tallyingField].text = scorePrefixes[tallyingField] + scoreCounters[tallyingField];
                }
                else
                {
                    scoreTexts[tallyingField].text = scorePrefixes[tallyingField] + scoreValues[tallyingField];
                    if (tallyingField < scoreTexts.Count)
                    {
                        tallyingField++;
                    }
                }
            }
            else
            {
                // Reached once the field index has passed the last line, which ends the tally
                // without a click.
                finishTallying();
            }
        }
    }
}
