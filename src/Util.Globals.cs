using System.Collections.Generic;
using UnityEngine;

public static partial class Util
{
    public static string currCulture = "en-US";
    public static string gameName = "Together in Battle";
    public static string versionNum = "";
    public static string bugForum = "http://forum.example/index.php?board=42.0";
    public static string appDataPath = "";

    public static List<string> nativeCampaignList = new List<string>{
        "Telepath Tourney",
        "Together in Battle Demo",
        "The Vengeance of Emma Strider",
        "The Randomizer of Emma Strider"
    };
    /// <summary>
    /// Names here should also appear in nativeCampaignList, since they mark which of those
    /// campaigns begin unavailable.
    /// </summary>
    public static List<string> startsLocked = new List<string>{
        "The Randomizer of Emma Strider"
    };

    public static List<string> unlocked = new List<string>();
    public static List<CampaignInfo> campaignLibrary = new List<CampaignInfo>();
    public static bool playedIntroMovie = false;
    public static string loadingPrefix = "";

    public static string controllerSetting = "Mouse and Keyboard";
#if false // left out: Util.cs's usingGamepad (false) is the copy built (README: duplicates)
    public static bool usingGamepad = true;
#endif
    public static bool hitGamepadButton = false;
    public static GamepadControls gamepadControls = new GamepadControls();

    public static bool isEnglish = true;
    public static List<Resolution> supportedResolutions = new List<Resolution>();
    public static string displayRatio = "16:9";
    public static string visualQuality = "High";
    public static bool fullscreen = true;

    public static bool testing = false;
    public static string returnToPostTest = "";
    public static string testScripts = "";
    public static bool allowPathClearingBehavior = true;

    /// <summary>
    /// -1 means no fixed seed has been chosen; randomizer below starts time-seeded regardless of
    /// this value.
    /// </summary>
    public static int seed = -1;
    public static System.Random randomizer = new System.Random();
    public static List<string> lastPersonalities = new List<string>();
    public static List<string> lastLifeSkills = new List<string>();
    public static List<string> lastClasses = new List<string>();
    public static List<string> lastLines = new List<string>();
    public static int lastPsyGrowths = 0;
    public static int lastStrengthGrowths = 0;
    public static int lastMales = 0;
    public static int lastFemales = 0;

    public static string currCampaign = "";
    public static string currScene = "";
    public static string sceneSetting = "";
    public static string customSaveStringName = "";
    public static string customSaveStringName2 = "";
    public static bool timesOut = false;

    /// <summary>
    /// Base unit movement speed in world units per second; moveSpeedLvl and moveSpeedCoeff are the
    /// player-adjustable speed setting.
    /// </summary>
    public static float unitMoveSpeed = 2f;
    public static int moveSpeedLvl = 1;
    public static float moveSpeedCoeff = 2f;
    public static int dialogueSpeed = 1;
    public static bool battlefieldGridOn = false;
    public static bool screenEdgePanningOn = false;
    public static bool combatZoomOn = true;
    public static bool combatZoomAttacksOnly = false;
    public static bool weaponDurability = true;
    public static bool ironManMode = false;
    public static float expScaling = 1f;
    /// <summary>
    /// Count of saves allowed during a battle; 999 serves as an effectively unlimited budget.
    /// </summary>
    public static int midBattleSaves = 999;
    public static int aiHandicap = 0;
    public static int aura = 0;
    public static int food = 0;
    public static int daysPassed = 0;
    public static int startDay = 1;
    public static int startMonth = 1;
    public static int startYear = 4452;
    /// <summary>
    /// 280 days per year at 28 days per month gives exactly 10 months, matching the ten entries in
    /// monthNames; change these together.
    /// </summary>
    public static int daysInAYear = 280;
    public static int daysInAMonth = 28;
    public static int daysInAWeek = 7;
    /// <summary>
    /// Index 0 is month 1, so a month number m reads monthNames[m - 1].
    /// </summary>
    public static List<string> monthNames = new List<string>{
        "Unimensis",
        "Duomensis",
        "Tresemensis",
        "Quattormensis",
        "Quincamensis",
        "Sextamensis",
        "Septemensis",
        "Octomensis",
        "Novamensis",
        "Decamensis"
    };
    public static CalendarSchedule calendarSchedule = new CalendarSchedule();

    public static int currRoster = 0;
    public static Dictionary<int, List<int>> rosters = new Dictionary<int, List<int>>();
    public static Dictionary<string, int> reputations = new Dictionary<string, int>();
    public static Dictionary<string, int> battleScores = new Dictionary<string, int>();
    public static List<string> dialogueLog = new List<string>();

    /// <summary>
    /// Duplicates are intentional weights: picking a uniform random index gives Human 9 of 12 (75%)
    /// and Lissit 3 of 12 (25%).
    /// </summary>
    public static List<string> recruitableSpecies = new List<string>{
        "Human",
        "Human",
        "Human",
        "Human",
        "Human",
        "Human",
        "Human",
        "Human",
        "Human",
        "Lissit",
        "Lissit",
        "Lissit"
    };     // weighted to reflect relative availability
    public static List<string> allSpecies = new List<string>{
        "Human", "Lissit", "Shadowling", "Spriggat", "Spirit", "Golem"
    };
    public static List<string> allClasses = new List<string>{
        "Assassin",
        "Axefighter",
        "Barudit",
        "Bowman",
        "Bronze Golem",
        "Cavalier",
        "Crossbowman",
        "Cryokineticist",
        "Dark Spriggat",
        "Engineer",
        "Frost Spriggat",
        "Gasul",
        "Golden Spriggat",
        "Kineticist",
        "Mentalist",
        "Photokineticist",
        "Psy Healer",
        "Pyrokineticist",
        "Red Spriggat",
        "Skiakineticist",
        "Spearman",
        "Spirit",
        "Stone Golem",
        "Swordsman"
    };
    public static List<CharName> allNames = new List<CharName>();
    public static List<Mood> moodsLibrary = new List<Mood>();
    public static List<Dictionary<string, string>> unitLibrary = new List<Dictionary<string, string>>();
    public static List<Attack> skillLibrary = new List<Attack>();
    public static List<CharClass> classesLibrary = new List<CharClass>();
    public static List<Species> speciesLibrary = new List<Species>();
    public static List<Passive> passivesLibrary = new List<Passive>();
    public static List<AIValues> aiProfilesLibrary = new List<AIValues>();
    public static List<HeadElementPositions> portraitData = new List<HeadElementPositions>();
    public static List<Dictionary<string, string>> vfxLibrary = new List<Dictionary<string, string>>();
    public static List<Dictionary<string, string>> assetLibrary = new List<Dictionary<string, string>>();

    // colors
    public static Color whiteBase = new Color(1, 1, 1, 1);
    /// <summary>
    /// Channels given as 0-255 values divided by 255 so they land in Unity's 0-1 colour range.
    /// </summary>
    public static Color higlighted = new Color(206 / 255.0f, 238 / 255.0f, 241 / 255.0f, 1);
    /// <summary>
    /// Half-bright grey with alpha 0.7, so grayed items are also partly see-through;
    /// grayedOutOpaque keeps full alpha.
    /// </summary>
    public static Color grayedOut = new Color(0.5f, 0.5f, 0.5f, 0.7f);
    public static Color grayedOutOpaque = new Color(0.6f, 0.6f, 0.6f, 1);
    public static Color reddedOut = new Color(1, 0.2f, 0.2f, 1);
    /// <summary>
    /// White with zero alpha, used as the fully transparent target colour.
    /// </summary>
    public static Color alphaZero = new Color(1, 1, 1, 0f);

    public static Dictionary<string, bool> achievements = new Dictionary<string, bool>();
}
