using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class Nighttime : MonoBehaviour
{
    //internal fields
    public CutSceneScript cutSceneScript;
    /// <summary>
    /// Used only when a Talk dialogue includes a response line, to regenerate the responding unit's
    /// dialogue with the response id and type.
    /// </summary>
    public CharGen charGenerator;
    public MenuHolderScript menuHolderScript;
    /// <summary>
    /// Template dictionaries searched by createBlankUnit; an entry is used only if its "loadID"
    /// value matches exactly.
    /// </summary>
    private List<Dictionary<string, string>> unitLibrary = new List<Dictionary<string, string>>();

    /// <summary>
    /// Tracks whether the camp panel is shown, so appear and disappear play their animations only
    /// when the state actually changes.
    /// </summary>
    private bool visible;
    public RectTransform interfaceTransform;

    public CanvasGroup nextButtonCG;
    /// <summary>
    /// Searched by convID in loadConv; the first entry with a matching convID is used.
    /// </summary>
    private List<Dialogue> loadedDialogue;
    /// <summary>
    /// Searched by scriptName in runScripts; for each requested name, only the first match is
    /// queued.
    /// </summary>
    private List<Script> loadedScripts;
    public Canvas dialogueCanvas;
    public DialogueMenuScript dialogueMenuScript;
    /// <summary>
    /// True while a conversation started here is running. It is set when an activity dialogue or
    /// loadConv starts and cleared in endConv. The portrait commands only act while it is true, and
    /// cancelButton uses it to decide between forwarding the click and advancing the night.
    /// </summary>
    public bool dialogueActive;

    public TextMeshProUGUI activityText;
    Color whiteBase = new Color(1, 1, 1, 1);
    Color grayedOut = new Color(0.8f, 0.8f, 0.8f, 0.4f);
    /// <summary>
    /// The background used when a narration has no "bg" key. It starts as nightfall's
    /// backgroundName and is replaced for the rest of the night by a narration's "defaultBG" key.
    /// </summary>
    private string defaultBG = "";
    /// <summary>
    /// The background most recently sent to cutSceneScript, compared with defaultBG so the fallback
    /// is only re-sent when it differs.
    /// </summary>
    private string currBG = "";

    /// <summary>
    /// Set from a narration's "ignoreHunger" key and read when food is consumed on the last entry.
    /// nightfall resets it, so it lasts one night at most.
    /// </summary>
    private bool ignoreHunger;
    private bool isPayDay;

    /// <summary>
    /// Every unit from cutSceneScript.passLoadedCharacters, whatever its roster. Name and ID
    /// lookups search this list.
    /// </summary>
    private List<LoadedCharacter> loadedCharacters;
    /// <summary>
    /// The units of Util.currRoster, in roster order, rebuilt by nightfall and switchRoster. Group
    /// effects (morale, mood, energy, wounds, repairs) loop over this list.
    /// </summary>
    private List<LoadedCharacter> campCharacters;

    /// <summary>
    /// Dictionary key is the roster number, which is the key for the roster unit list in Util
    /// </summary>
    private Dictionary<int, List<Item>> commonInventories;
    /// <summary>
    /// The reserve item list from cutSceneScript. repairGroupWeapons and the "creates" key change
    /// it in place, and getCommonInventory hands out this same list.
    /// </summary>
    private List<Item> commonInventory;
    /// <summary>
    /// The night's queue, shown in index order. determineActivity inserts entries at a unit's order
    /// position; warnings, Hungry, Mess Penalty and group-forced entries are appended at the end.
    /// </summary>
    private List<NightActivity> activityList = new List<NightActivity>();
    /// <summary>
    /// Narration dictionaries for the night, passed in by nightfall. Keys read here include "id",
    /// "n", "txt", "bg", "face" and the effect keys in executeNextActivity.
    /// </summary>
    private List<Dictionary<string, string>> campActivityNarrations;

    /// <summary>
    /// Index of the entry being handled. It advances when a narration finishes, when an entry is
    /// skipped, or in endConv after a conversation.
    /// </summary>
    private int activityPos;
    /// <summary>
    /// Recomputed each nightfall as Mathf.RoundToInt(0.33 * camp size): 6 units give 2, 3 units
    /// give RoundToInt(0.99) = 1, and 1 unit gives 0.
    /// </summary>
    private int duplicateActivityLimit = 2;
    /// <summary>
    /// Stays true until some unit is given Clean. determineActivities then appends a Mess Penalty
    /// entry, and generateActivity inserts ahead of that last entry.
    /// </summary>
    private bool noOneCleaned = true;
    /// <summary>
    /// When true, the current entry is already a Dialogue and the next executeNextActivity call
    /// starts activityDialogue instead of showing narration.
    /// </summary>
    private bool openDialogueWithNextClick;
    /// <summary>
    /// Unit uniqueIDs in the order activities are decided. findActivityPartner searches forward
    /// from a position and removes the partner it picks, so that partner gets no turn of its own.
    /// </summary>
    private List<int> activityOrder = new List<int>();
    /// <summary>
    /// How many units have taken each activity tonight, counted for every activity except Clean,
    /// Rest and Practice.
    /// </summary>
    private Dictionary<string, int> activitiesChosen = new Dictionary<string, int>();
    /// <summary>
    /// Activities removed from every later random pick tonight, for food, repair, wound, Clean and
    /// duplicate-limit reasons.
    /// </summary>
    private List<string> activitiesExcluded = new List<string>();
    /// <summary>
    /// The conversation prepared for the current entry, by createActivityDialogue or a narration's
    /// "loadConv" key.
    /// </summary>
    private DialogueInfo activityDialogue;
    /// <summary>
    /// Health fraction below which a unit is forced to Rest, and below which a unit is skipped as a
    /// partner unless named by a tag. For example, with Health 50 the cutoff is 20, so current
    /// health 19 forces Rest.
    /// </summary>
    private float mustRestCutOff = 0.4f;

    //methods

    //used only in Nighttime
    private List<LoadedCharacter> getUnitsFromRoster(int rosterNum)
    {
        // Walks the roster's IDs in order and collects every loadedCharacters entry with that
        // uniqueID. IDs with no loaded unit are dropped, and a null or empty roster gives an empty
        // list, never null.
        Logger.Log("running getUnitsFromRoster() in Nighttime; rosterNum = " + rosterNum);
        List<LoadedCharacter> list = new List<LoadedCharacter>();
        List<int> roster = Util.getRoster(rosterNum);
        if (roster != null && roster.Count > 0)
        {
            foreach (int id in roster)
            {
                for (int n = 0; n < loadedCharacters.Count; n++)
                {
                    if (loadedCharacters[n].uniqueID == id)
                    {
                        list.Add(loadedCharacters[n]);
                    }
                }
            }
        }
        return list;
    }
    /// <summary>
    /// Scales the panel to 0.95 only when Util.displayRatio is exactly "16:10"; any other value,
    /// including an unset one, gives scale 1. appear calls it just before fading in.
    /// </summary>
    public void resize()
    {
        if (Util.displayRatio == "16:10")
        {
            interfaceTransform.localScale = new Vector3(0.95f, 0.95f, 1f);
        }
        else
        {
            interfaceTransform.localScale = new Vector3(1, 1, 1f);
        }
    }
    //used external
    public void appear()
    {
        Logger.Log("running appear() in Nighttime");
        // The visible flag makes repeated calls harmless: only a hidden panel is resized and faded
        // in.
        if (!visible)
        {
            resize();
            menuHolderScript.playFadeInAnim();
            visible = true;
        }
        else
        {
            Logger.Log("   camp activity UI is already invisible--skipping!");
        }
    }
    //used external
    public void disappear()
    {
        Logger.Log("running disappear() in Nighttime");
        // Only a visible panel plays the disappear animation; on a hidden panel this call does
        // nothing more.
        if (visible)
        {
            menuHolderScript.playDisappearAnim();
            visible = false;
        }
        else
        {
            Logger.Log("   camp activity UI is already visible--skipping!");
        }
    }
    //used external
    public void nightfall(List<Dictionary<string, string>> _campActivityNarrs, string forcedActivity, string backgroundName)
    {
        //set internal fields
        activityOrder = new List<int>();
        // Every per-night list and counter is replaced here, so nothing from the previous night
        // carries into activity choice or partner search.
        activitiesChosen = new Dictionary<string, int>();
        activitiesExcluded = new List<string>();
        activityList = new List<NightActivity>();
        noOneCleaned = true;
        ignoreHunger = false;
        activityPos = 0;
        // loadedCharacters has to be fetched before getUnitsFromRoster, which reads it to build
        // campCharacters.
        loadedCharacters = cutSceneScript.passLoadedCharacters();
        campCharacters = getUnitsFromRoster(Util.currRoster);
        commonInventory = cutSceneScript.passCommonInventory();

        defaultBG = backgroundName;

        // Uses the new campCharacters count; see duplicateActivityLimit for worked values.
        duplicateActivityLimit = Mathf.RoundToInt(0.33f * campCharacters.Count);

        campActivityNarrations = _campActivityNarrs;

        //determine activities for each of the units in campCharacters, which should be the only time you are allowed to call determineActivities() outside this Night
        if (forcedActivity == "Gathering")
        {
            // A forced Gathering night holds just this one entry, with a blank unit from
            // Util.formatNewUnitData. No unit activities, warnings or Mess Penalty are generated.
            NightActivity forceGathering = new NightActivity();
            forceGathering.activity = forcedActivity;
            forceGathering.unitData = Util.formatNewUnitData();
            activityList.Add(forceGathering);
        }
        else if (forcedActivity == "Unpaid")
        {
            // Unpaid is placed first and the normal unit activities follow. determineActivity
            // inserts each unit's entry at that unit's order index, and while that index is below
            // the list length the entry lands ahead of this one.
            NightActivity forceUnpaid = new NightActivity();
            forceUnpaid.activity = forcedActivity;
            forceUnpaid.unitData = Util.formatNewUnitData();
            activityList.Add(forceUnpaid);
            determineActivities();
        }
        else if (forcedActivity == "")
        {
            // An empty forcedActivity is the ordinary night, with one randomly chosen activity per
            // camp unit.
            determineActivities();
        }
        else
        {
            // Any other value becomes the shared activity for every camp unit. No food, repair or
            // wound exclusions are applied, and no Mess Penalty is added.
            forceGroupActivity(forcedActivity);
        }


        //display first night activity
        executeNextActivity();
    }
    //used external; called from CampActivityScripter after adjusting units due to deaths/recoveries
    public void switchRoster()
    {
        // Only campCharacters is rebuilt. Entries already in activityList keep the unit objects
        // they were given.
        campCharacters = getUnitsFromRoster(Util.currRoster);
    }
    //used external
    public void endNight()
    {
        // The next button is disabled before the panel fades, so it cannot trigger another
        // executeNextActivity during the fade. Dialogue menus and portraits are then cleared, and
        // cutSceneScript is told about the dialogue state and narration.
        nextButtonCG.interactable = false;
        nextButtonCG.blocksRaycasts = false;
        dialogueMenuScript.hideMenus();
        dialogueMenuScript.clearPortraits();
        disappear();
        cutSceneScript.setDialogueToInactive();
        cutSceneScript.updateNarration();
    }

    /// <summary>
    /// Used for updating inventories in CampActivityScripter, mostly to adjust repaired weapons
    /// </summary>
    public List<Item> getCommonInventory()
    {
        // Returns the live list, not a copy, so a caller's changes are seen here and later repairs
        // here are seen by the caller.
        return commonInventory;
    }
    public List<LoadedCharacter> getLoadedCharacters()
    {
        return loadedCharacters;
    }
    /// <summary>
    /// Handles activityList[activityPos] for one click. A Talk with a usable dialogue starts that
    /// dialogue in this same call. A loadConv narration shows its text now and starts the
    /// conversation on the next call. Every other entry is shown as narration and advances
    /// activityPos, and entries with no usable narration are skipped by calling this method again.
    /// </summary>
    public void executeNextActivity()
    {
        // While cutSceneScript.displayLevelUp() returns true, nothing else happens and activityPos
        // is unchanged, so the same entry is handled on a later call.
        if (!cutSceneScript.displayLevelUp())
        {
            dialogueMenuScript.clearPortraits();
            if (activityPos < activityList.Count)
            {
                NightActivity curr = activityList[activityPos];
                Logger.Log("executing night activity #" + activityPos + " out of " + activityList.Count + ": " + curr.activity);
                Logger.Log("   unit 1: " + curr.unitData.getName());
                if (curr.unit2Data != null) { Logger.Log("   unit 2: " + curr.unit2Data.getName()); }

                //select dialogue from activity, if applicable
                if (curr.activity == "Talk")
                {
                    Logger.Log("   modifying activityDialogue!");
                    // For Talk, both units are passed. If the result is null (no approach
                    // sentence, no dialogue, or the 10% roll that prefers a narration), the entry
                    // stays Talk and falls through to the narration path below.
                    activityDialogue = createActivityDialogue(curr.unitData, curr.unit2Data, curr.activity);
                    if (activityDialogue != null)
                    {
                        // Rewriting the entry's activity changes it permanently. Because
                        // openDialogueWithNextClick is now true, the narration block is skipped
                        // and the conversation starts further down in this same call.
                        curr.activity = "Dialogue";
                        openDialogueWithNextClick = true;
                    }
                }
                else if (curr.activity == "HungerWarn" || curr.activity == "WeaponWarn" || curr.activity == "Resign")
                {
                    Logger.Log("   modifying activityDialogue!");
                    activityDialogue = createActivityDialogue(curr.unitData, null, curr.activity);
                    if (activityDialogue != null)
                    {
                        curr.activity = "Dialogue";
                        openDialogueWithNextClick = true;
                    }
                    else
                    {
                        Logger.Log("   ERROR: activityDialogue is null; proceeding with picking narration instead!");
                    }
                }

                //run through activity as narration
                if (!openDialogueWithNextClick)
                {
                    // Narration path: the panel is shown, the next button enabled, and menus and
                    // portraits cleared before the new text and portraits are set.
                    appear();
                    showNextButton();
                    dialogueMenuScript.hideMenus();
                    dialogueMenuScript.clearPortraits();
                    //display the text of the chosenActivity via the << activityText >> field
                    Dictionary<string, string> chosenNarration = Util.pickActivityNarration(campActivityNarrations, curr.activity, curr.unitData, curr.unit2Data, false);
                    if (chosenNarration != null)
                    {
                        // The narration passes through Util.cloneDictionaryStringString and
                        // Util.processGeneratedDialogue with the first unit's traits. The second
                        // element of tic and laugh is used here, while direct-address dialogue
                        // uses the first.
                        List<Dictionary<string, string>> genDialogue = new List<Dictionary<string, string>>();
                        genDialogue.Add(Util.cloneDictionaryStringString(chosenNarration));
                        genDialogue = Util.processGeneratedDialogue(genDialogue, curr.unitData.charName, curr.unitData.raceAndGender, curr.unitData.tic[1], curr.unitData.laugh[1], curr.unitData.lifeSkill, curr.unitData.thingsLiked, 0, false,false);
                        if (genDialogue.Count > 0)
                        {
                            chosenNarration = genDialogue[0];
                            // A missing "txt" leaves displayString null, which leads to the
                            // generic "performed the activity" text instead of the effect keys.
                            chosenNarration.TryGetValue("txt", out string displayString);
                            //check for mood preface--wounded activity doesn't display mood preface
                            Mood mood = null;
                            if (curr.unitData.moods != null && curr.unitData.moods.Count > 0)
                            {
                                // Only the strongest mood counts. Its narrPreface is put before
                                // the text with a blank line, except on Wounded entries or when
                                // the preface is empty.
                                mood = curr.unitData.getStrongestMood();
                                if (curr.activity != "Wounded" && mood != null && mood.narrPreface != null && mood.narrPreface != "") { displayString = mood.narrPreface + "\n \n" + displayString; }
                            }

                            chosenNarration.TryGetValue("bg", out string _bg);
                            // A "bg" value is passed through Util.pickFromString with '/' and then
                            // shown. Without "bg", the night's default is restored only if a
                            // different background is currently showing.
                            if (_bg != null)
                            {
                                _bg = Util.pickFromString(_bg, '/');
                                cutSceneScript.newBackground(_bg, false);
                                currBG = _bg;
                            }
                            else
                            {
                                if (currBG != defaultBG)
                                {
                                    cutSceneScript.newBackground(defaultBG, false);
                                    currBG = defaultBG;
                                }
                            }

                            // "defaultBG" changes the fallback for all later entries tonight and
                            // is also passed to cutSceneScript.setDefaultBG.
                            chosenNarration.TryGetValue("defaultBG", out _bg);
                            if (_bg != null)
                            {
                                defaultBG = Util.pickFromString(_bg, '/');
                                cutSceneScript.setDefaultBG(defaultBG);
                            }

                            chosenNarration.TryGetValue("n", out string _n);
                            // "n" sets which portraits appear: a missing value or "0" shows none,
                            // "1" shows only unit 1, and any other value shows both units when the
                            // entry has a second unit. If "face2" is absent, unit 2 uses unit 1's
                            // "face".
                            if (_n != null && _n != "0")
                            {
                                chosenNarration.TryGetValue("face", out string _face);
                                chosenNarration.TryGetValue("face2", out string _face2);
                                addActivityPortrait(curr.unitData, 1, _face);
                                if (curr.unit2Data != null && _n != "1")
                                {
                                    // For example, face "smile" with no face2 gives both portraits
                                    // the "smile" expression.
                                    if (_face2 == null) { _face2 = _face; }
                                    addActivityPortrait(curr.unit2Data, 2, _face2);
                                }
                            }

                            if (displayString != null)
                            {
                                Logger.Log("   preparing to run Util.processText() for " + curr.activity + " displayString");
                                // A fresh DialogueInfo with zero turns and no scene name carries
                                // the entry's two units into Util.processText.
                                DialogueInfo diaInfo = new DialogueInfo();
                                diaInfo.triggererData = curr.unitData;
                                diaInfo.secondaryCharData = curr.unit2Data;
                                diaInfo.moveTurn = 0;
                                diaInfo.roundsPassed = 0;
                                diaInfo.sceneName = "";
                                displayString = Util.processText(displayString, diaInfo, false, null, false);

                                // Every effect key is read up front. A missing key leaves its
                                // variable null, and each effect below runs only when its variable
                                // is non-null.
                                chosenNarration.TryGetValue("forceActivityG", out string _forceActivityG);
                                chosenNarration.TryGetValue("morG", out string _morG);
                                chosenNarration.TryGetValue("mor1", out string _mor1);
                                chosenNarration.TryGetValue("mor2", out string _mor2);
                                chosenNarration.TryGetValue("fam1", out string _fam1);
                                chosenNarration.TryGetValue("fam2", out string _fam2);
                                chosenNarration.TryGetValue("frnd1", out string _frnd1);
                                chosenNarration.TryGetValue("frnd2", out string _frnd2);
                                chosenNarration.TryGetValue("rom1", out string _rom1);
                                chosenNarration.TryGetValue("rom2", out string _rom2);
                                chosenNarration.TryGetValue("mood1", out string _mood1);
                                chosenNarration.TryGetValue("mood2", out string _mood2);
                                chosenNarration.TryGetValue("moodG", out string _moodG);
                                chosenNarration.TryGetValue("famGFloor", out string _famGFloor);
                                chosenNarration.TryGetValue("xp1", out string _xp1);
                                chosenNarration.TryGetValue("xp2", out string _xp2);
                                chosenNarration.TryGetValue("repairWeapons", out string _repairWeapons);
                                chosenNarration.TryGetValue("project", out string _project);
                                chosenNarration.TryGetValue("aura", out string _aura);
                                chosenNarration.TryGetValue("food", out string _food);
                                chosenNarration.TryGetValue("creates", out string _creates);
                                chosenNarration.TryGetValue("hp1", out string _hp1);
                                chosenNarration.TryGetValue("hp2", out string _hp2);
                                chosenNarration.TryGetValue("en1", out string _en1);
                                chosenNarration.TryGetValue("en2", out string _en2);
                                chosenNarration.TryGetValue("enG", out string _enG);
                                chosenNarration.TryGetValue("woundRecov1", out string _woundRecov1);
                                chosenNarration.TryGetValue("woundRecovG", out string _woundRecovG);
                                chosenNarration.TryGetValue("death1", out string _death1);
                                chosenNarration.TryGetValue("ignoreHunger", out string _ignoreHunger);
                                chosenNarration.TryGetValue("loadConv", out string _loadConv);
                                chosenNarration.TryGetValue("runScript", out string _runScript);

                                // Collects the particle names spawned below, so one combined sound
                                // is chosen after all relationship changes.
                                List<string> popUpsToShow = new List<string>();

                                //set ignoreHunger, because it might affect processing of next activity
                                if (_ignoreHunger != null) { ignoreHunger = Util.stringToBool(_ignoreHunger, false); }

                                //don't run stat-changing stuff if current activity is Dialogue
                                if (curr.activity != "Dialogue")
                                {
                                    //perform actions based on attributes
                                    if (_mor1 != null)
                                    {
                                        // The morale keys and every relationship key ending in 2
                                        // or naming the partner rely on the entry having a second
                                        // unit, since curr.unit2Data is used directly. The morale
                                        // bar is drawn with a maximum of 10, from the value before
                                        // setMorale to the value it returns.
                                        int amount = Util.getIntFromString(_mor1);
                                        int oldMor = curr.unitData.stats["Morale"];
                                        int newMor = curr.unitData.setMorale("+:" + amount);
                                        createMoraleBar(10, oldMor, newMor, curr.unitData.getName());
                                    }
                                    if (_mor2 != null)
                                    {
                                        int amount = Util.getIntFromString(_mor2);
                                        int oldMor = curr.unit2Data.stats["Morale"];
                                        int newMor = curr.unit2Data.setMorale("+:" + amount);
                                        createMoraleBar(10, oldMor, newMor, curr.unit2Data.getName());
                                    }
                                    // The friendship stat is named "Friendship " plus the
                                    // partner's name and is changed through
                                    // cutSceneScript.setStatFromAction. A positive amount adds
                                    // Sparkles and a yellow pop-up, a negative one adds HeartsDrop
                                    // and a red pop-up, and zero changes the stat with no
                                    // feedback.
                                    if (_frnd1 != null)
                                    {
                                        int amount = Util.getIntFromString(_frnd1);
                                        cutSceneScript.setStatFromAction(curr.unitData.getName(), "Friendship " + curr.unit2Data.getName(), "+:" + amount);
                                        if (amount > 0) { cutSceneScript.spawnPortraitParticles(curr.unitData.getName(), "Sparkles", 0); cutSceneScript.spawnPopUpByName("+ Friendship", curr.unitData.getName(), "yellow", 0); popUpsToShow.Add("Hearts"); }
                                        else if (amount < 0) { cutSceneScript.spawnPortraitParticles(curr.unitData.getName(), "HeartsDrop", 0); cutSceneScript.spawnPopUpByName("- Friendship", curr.unitData.getName(), "red", 0); popUpsToShow.Add("HeartsDrop"); }

                                    }
                                    if (_frnd2 != null)
                                    {
                                        int amount = Util.getIntFromString(_frnd2);
                                        cutSceneScript.setStatFromAction(curr.unit2Data.getName(), "Friendship " + curr.unitData.getName(), "+:" + amount);
                                        if (amount > 0) { cutSceneScript.spawnPortraitParticles(curr.unit2Data.getName(), "Sparkles", 0); cutSceneScript.spawnPopUpByName("+ Friendship", curr.unit2Data.getName(), "yellow", 0); popUpsToShow.Add("Hearts");  }
                                        else if (amount < 0) { cutSceneScript.spawnPortraitParticles(curr.unit2Data.getName(), "HeartsDrop", 0); cutSceneScript.spawnPopUpByName("- Friendship", curr.unit2Data.getName(), "red", 0); popUpsToShow.Add("HeartsDrop"); }
                                    }
                                    // Romance mirrors friendship with Hearts and a pink pop-up.
                                    // When unit 2 gains romance, the singular "Heart" is recorded,
                                    // which selects the quieter sound below unless another change
                                    // added Hearts or Exclamations.
                                    if (_rom1 != null)
                                    {
                                        int amount = Util.getIntFromString(_rom1);
                                        cutSceneScript.setStatFromAction(curr.unitData.getName(), "Romance " + curr.unit2Data.getName(), "+:" + amount);
                                        if (amount > 0) { cutSceneScript.spawnPortraitParticles(curr.unitData.getName(), "Hearts", 0); cutSceneScript.spawnPopUpByName("+ Romance", curr.unitData.getName(), "pink", 0); popUpsToShow.Add("Hearts"); }
                                        else if (amount < 0) { cutSceneScript.spawnPortraitParticles(curr.unitData.getName(), "HeartsDrop", 0); cutSceneScript.spawnPopUpByName("- Romance", curr.unitData.getName(), "red", 0); popUpsToShow.Add("HeartsDrop"); }
                                    }
                                    if (_rom2 != null)
                                    {
                                        int amount = Util.getIntFromString(_rom2);
                                        cutSceneScript.setStatFromAction(curr.unit2Data.getName(), "Romance " + curr.unitData.getName(), "+:" + amount);
                                        if (amount > 0) { cutSceneScript.spawnPortraitParticles(curr.unit2Data.getName(), "Heart", 0); cutSceneScript.spawnPopUpByName("+ Romance", curr.unit2Data.getName(), "pink", 0); popUpsToShow.Add("Heart"); }
                                        else if (amount < 0) { cutSceneScript.spawnPortraitParticles(curr.unit2Data.getName(), "HeartsDrop", 0); cutSceneScript.spawnPopUpByName("- Romance", curr.unit2Data.getName(), "red", 0); popUpsToShow.Add("HeartsDrop"); }
                                    }
                                    // Familiarity shows feedback only for gains; a negative amount
                                    // still changes the stat, silently.
                                    if (_fam1 != null)
                                    {
                                        int amount = Util.getIntFromString(_fam1);
                                        cutSceneScript.setStatFromAction(curr.unitData.getName(), "Familiarity " + curr.unit2Data.getName(), "+:" + amount);
                                        if (amount > 0) { cutSceneScript.spawnPortraitParticles(curr.unitData.getName(), "Exclamations", 0); cutSceneScript.spawnPopUpByName("+ Familiarity", curr.unitData.getName(), "white", 0); popUpsToShow.Add("Exclamations"); }
                                    }
                                    if (_fam2 != null)
                                    {
                                        int amount = Util.getIntFromString(_fam2);
                                        cutSceneScript.setStatFromAction(curr.unit2Data.getName(), "Familiarity " + curr.unitData.getName(), "+:" + amount);
                                        if (amount > 0) { cutSceneScript.spawnPortraitParticles(curr.unit2Data.getName(), "Exclamations", 0); cutSceneScript.spawnPopUpByName("+ Familiarity", curr.unit2Data.getName(), "white", 0); popUpsToShow.Add("Exclamations"); }
                                    }

                                    // Pops wins over Pop. Breaking is checked separately, so mixed
                                    // results can play two sounds: for example, frnd1 +2 and rom1
                                    // -1 play both Pops and Breaking.
                                    if (Util.isStringInList(popUpsToShow, "Hearts") || Util.isStringInList(popUpsToShow, "Exclamations")) { cutSceneScript.playSound("Pops"); }
                                    else if (Util.isStringInList(popUpsToShow, "Heart")) { cutSceneScript.playSound("Pop"); }
                                    if (Util.isStringInList(popUpsToShow, "HeartsDrop")) { cutSceneScript.playSound("Breaking"); }
                                }

                                // The effects from here on run even on an entry whose activity is
                                // Dialogue.
                                if (_morG != null)
                                {
                                    int amount = Util.getIntFromString(_morG);
                                    chosenNarration.TryGetValue("revFX", out string _revFX);
                                    // "revFX" names a personality attribute that reverses the sign
                                    // for units that have it; see changeGroupMorale.
                                    changeGroupMorale(amount, _revFX); //team morale
                                }
                                if (_forceActivityG != null)
                                {
                                    // Appends one entry per camp unit after everything already
                                    // queued, so the forced group activity plays after the
                                    // remaining planned entries.
                                    forceGroupActivity(_forceActivityG);
                                }
                                if (_mood1 != null)
                                {
                                    // Format after a '/' pick: mood name, duration range, optional
                                    // power range, optional tie. The duration range is required.
                                    // The tie is "Char1", "Char2" or a unit name looked up in
                                    // loadedCharacters. Unlike the group version, the mood is set
                                    // even when the rolled duration is 0.
                                    List<string> swagger = Util.splitString(Util.pickFromString(_mood1, '/'), ',');
                                    string moodStr = swagger[0];
                                    intRng rng1 = new intRng(0, 0);
                                    rng1.Parse(swagger[1]);
                                    intRng rng2 = new intRng(0, 0);
                                    if (swagger.Count > 2) { rng2.Parse(swagger[2]); }
                                    Mood newMood = Util.getMoodData(moodStr, curr.unitData);
                                    newMood.duration = rng1.ChooseFromRange();
                                    newMood.power = rng2.ChooseFromRange();
                                    if (swagger.Count > 3)
                                    {
                                        int tiedToChar = -1;
                                        if (swagger[3] == "Char1") { tiedToChar = curr.unitData.uniqueID; }
                                        else if (swagger[3] == "Char2") { tiedToChar = curr.unit2Data.uniqueID; }
                                        else { tiedToChar = getUniqueIDFromName(swagger[3]); }
                                        newMood.tiedToChar = tiedToChar;
                                    }
                                    // The mood is set on the first unit; the identical block below
                                    // does the same for the second unit with "mood2".
                                    curr.unitData.setMood(newMood);
                                }
                                if (_mood2 != null)
                                {
                                    List<string> swagger = Util.splitString(Util.pickFromString(_mood2, '/'), ',');
                                    string moodStr = swagger[0];
                                    intRng rng1 = new intRng(0, 0);
                                    rng1.Parse(swagger[1]);
                                    intRng rng2 = new intRng(0, 0);
                                    if (swagger.Count > 2) { rng2.Parse(swagger[2]); }
                                    Mood newMood = Util.getMoodData(moodStr, curr.unit2Data);
                                    newMood.duration = rng1.ChooseFromRange();
                                    newMood.power = rng2.ChooseFromRange();
                                    if (swagger.Count > 3)
                                    {
                                        int tiedToChar = -1;
                                        if (swagger[3] == "Char1") { tiedToChar = curr.unitData.uniqueID; }
                                        else if (swagger[3] == "Char2") { tiedToChar = curr.unit2Data.uniqueID; }
                                        else { tiedToChar = getUniqueIDFromName(swagger[3]); }
                                        newMood.tiedToChar = tiedToChar;
                                    }
                                    curr.unit2Data.setMood(newMood);
                                }
                                // Applied to every camp unit, each with its own roll; see
                                // changeGroupMood.
                                if (_moodG != null)
                                {
                                    changeGroupMood(_moodG, curr);
                                }
                                // Raises everyone's familiarity toward the first unit to at least
                                // this value.
                                if (_famGFloor != null)
                                {
                                    int amount = Util.getIntFromString(_famGFloor);
                                    imposeGroupFamiliarityFloor(curr.unitData.uniqueID, amount);
                                }
                                // The bar is drawn from the current Experience to Experience plus
                                // amount, computed before gainExp runs. The end value is the raw
                                // sum, even past getExpToLevel.
                                if (_xp1 != null)
                                {
                                    int amount = Util.getIntFromString(_xp1);
                                    createExpBar(curr.unitData.getExpToLevel(), curr.unitData.stats["Experience"], curr.unitData.stats["Experience"] + amount, curr.unitData.getName());
                                    gainExp(curr.unitData, amount);
                                }
                                // Unlike the other unit-2 keys, "xp2" is ignored when the entry
                                // has no second unit.
                                if (_xp2 != null && curr.unit2Data != null)
                                {
                                    int amount = Util.getIntFromString(_xp2);
                                    createExpBar(curr.unit2Data.getExpToLevel(), curr.unit2Data.stats["Experience"], curr.unit2Data.stats["Experience"] + amount, curr.unit2Data.getName());
                                    gainExp(curr.unit2Data, amount);
                                }
                                if (_repairWeapons != null)
                                {
                                    int amount = Util.getIntFromString(_repairWeapons);
                                    repairGroupWeapons(amount);
                                }
                                // "project" is split at its first comma into two strings, both
                                // passed to advanceProject on the first unit.
                                if (_project != null)
                                {
                                    List<string> _projectStrings = Util.splitStringInTwo(_project, ',');
                                    curr.unitData.advanceProject(_projectStrings[0], _projectStrings[1]);
                                }
                                // "aura" and "food" are passed to cutSceneScript as "+:amount"
                                // operations, so a negative number subtracts.
                                if (_aura != null)
                                {
                                    int amount = Util.getIntFromString(_aura);
                                    cutSceneScript.setMoney("+:" + amount, true, true);
                                }
                                if (_food != null)
                                {
                                    int amount = Util.getIntFromString(_food);
                                    cutSceneScript.setFood("+:" + amount, true,true);
                                }
                                // The created item gets a random tier from Util.pickRandomPos(1,4)
                                // and the fixed material list. Its name is prefixed with the first
                                // element of charName and "'s", and it goes into the reserve, not
                                // into the unit's inventory.
                                if (_creates != null)
                                {
                                    int tier = Util.pickRandomPos(1,4);
                                    Item newItem = ItemGen.generateItem(_creates,"Leather/Boiled Leather/Bronze/Iron",tier,null);
                                    newItem.itemName = curr.unitData.charName[0] + "'s " + newItem.itemName;
                                    Logger.Log("   created new item! " + newItem.itemName);
                                    commonInventory.Add(newItem);
                                }
                                if (_hp1 != null)
                                {
                                    Logger.Log("   adjusting Health by " + _hp1 + "; " + curr.unitData.getName() + " starts with " + curr.unitData.getHealth() + " Health...");
                                    int healthChanged = 0;
                                    // "Recovery Rate" heals that stat's percentage of Health. For
                                    // example, Recovery Rate 25 and Health 40 give RoundToInt(0.25
                                    // * 40) = 10, and Damage 14 becomes 4. Any other value is read
                                    // as a fraction of Health, and unparsable text gives 0.
                                    if (_hp1 == "Recovery Rate")
                                    {
                                        float recoverMult = curr.unitData.stats["Recovery Rate"] * 0.01f;
                                        healthChanged = Mathf.RoundToInt(recoverMult * curr.unitData.stats["Health"]);
                                        Logger.Log("   recovering " + recoverMult + " of total health, or " + healthChanged);
                                    }
                                    else
                                    {
                                        float f = 0.0f;
                                        float.TryParse(_hp1, out f);
                                        healthChanged = Mathf.RoundToInt(f * curr.unitData.stats["Health"]);
                                        Logger.Log("   recovering " + f + " of total health, or " + healthChanged);
                                    }
                                    int startHealth = curr.unitData.getHealth();
                                    curr.unitData.stats["Damage"] -= healthChanged;
                                    // Damage is clamped only at 0, so a negative fraction adds
                                    // Damage with no upper bound here. Unit 2's "hp2" block below
                                    // follows the same rules.
                                    if (curr.unitData.stats["Damage"] < 0) { curr.unitData.stats["Damage"] = 0; }
                                    createHealthBar(curr.unitData.stats["Health"], startHealth, curr.unitData.getHealth(), curr.unitData.getName());
                                    Logger.Log("   ...and ends with Health of " + curr.unitData.getHealth());
                                }
                                if (_hp2 != null)
                                {
                                    Logger.Log("   adjusting Health by " + _hp2 + "; " + curr.unit2Data.getName() + " starts with " + curr.unit2Data.getHealth() + " Health...");
                                    int healthChanged = 0;
                                    if (_hp2 == "Recovery Rate")
                                    {
                                        float recoverMult = curr.unit2Data.stats["Recovery Rate"] * 0.01f;
                                        healthChanged = Mathf.RoundToInt(recoverMult * curr.unit2Data.stats["Health"]);
                                        Logger.Log("   recovering " + recoverMult + " of total health, or " + healthChanged);
                                    }
                                    else
                                    {
                                        float f = 0.0f;
                                        float.TryParse(_hp2, out f);
                                        healthChanged = Mathf.RoundToInt(f * curr.unit2Data.stats["Health"]);
                                        Logger.Log("   recovering " + f + " of total health, or " + healthChanged);
                                    }
                                    int startHealth = curr.unit2Data.getHealth();
                                    curr.unit2Data.stats["Damage"] -= healthChanged;
                                    if (curr.unit2Data.stats["Damage"] < 0) { curr.unit2Data.stats["Damage"] = 0; }
                                    createHealthBar(curr.unit2Data.stats["Health"], startHealth, curr.unit2Data.getHealth(), curr.unit2Data.getName());
                                    Logger.Log("   ...and ends with Health of " + curr.unit2Data.getHealth());
                                }
                                if (_en1 != null)
                                {
                                    Logger.Log("   adjusting Energy by " + _en1 + "; " + curr.unitData.getName() + " starts with " + curr.unitData.getEnergy() + " Energy...");
                                    int energyChanged = 0;
                                    // Energy works like Health, but lowers Drain relative to the
                                    // Energy stat, clamped only at 0; "en2" below is identical for
                                    // the second unit.
                                    if (_en1 == "Recovery Rate")
                                    {
                                        float recoverMult = curr.unitData.stats["Recovery Rate"] * 0.01f;
                                        energyChanged = Mathf.RoundToInt(recoverMult * curr.unitData.stats["Energy"]);
                                        Logger.Log("   recovering " + recoverMult + " of total energy, or " + energyChanged);
                                    }
                                    else
                                    {
                                        float f = 0.0f;
                                        float.TryParse(_en1, out f);
                                        energyChanged = Mathf.RoundToInt(f * curr.unitData.stats["Energy"]);
                                        Logger.Log("   recovering " + f + " of total energy, or " + energyChanged);
                                    }
                                    int startEnergy = curr.unitData.getEnergy();
                                    curr.unitData.stats["Drain"] -= energyChanged;
                                    if (curr.unitData.stats["Drain"] < 0) { curr.unitData.stats["Drain"] = 0; }
                                    createEnergyBar(curr.unitData.stats["Energy"], startEnergy, curr.unitData.getEnergy(), curr.unitData.getName());
                                    Logger.Log("   ...and ends with Energy of " + curr.unitData.getEnergy());
                                }
                                if (_en2 != null)
                                {
                                    Logger.Log("   adjusting Energy by " + _en2 + "; " + curr.unit2Data.getName() + " starts with " + curr.unit2Data.getEnergy() + " Energy...");
                                    int energyChanged = 0;
                                    if (_en2 == "Recovery Rate")
                                    {
                                        float recoverMult = curr.unit2Data.stats["Recovery Rate"] * 0.01f;
                                        energyChanged = Mathf.RoundToInt(recoverMult * curr.unit2Data.stats["Energy"]);
                                        Logger.Log("   recovering " + recoverMult + " of total energy, or " + energyChanged);
                                    }
                                    else
                                    {
                                        float f = 0.0f;
                                        float.TryParse(_en2, out f);
                                        energyChanged = Mathf.RoundToInt(f * curr.unit2Data.stats["Energy"]);
                                        Logger.Log("   recovering " + f + " of total energy, or " + energyChanged);
                                    }
                                    int startEnergy = curr.unit2Data.getEnergy();
                                    curr.unit2Data.stats["Drain"] -= energyChanged;
                                    if (curr.unit2Data.stats["Drain"] < 0) { curr.unit2Data.stats["Drain"] = 0; }
                                    createEnergyBar(curr.unit2Data.stats["Energy"], startEnergy, curr.unit2Data.getEnergy(), curr.unit2Data.getName());
                                    Logger.Log("   ...and ends with Energy of " + curr.unit2Data.getEnergy());
                                }
                                if (_enG != null)
                                {
                                    Logger.Log("   adjusting Energy by " + _enG + " for entire group");
                                    int energyChanged = 0;
                                    // Group energy skips Golems, rolls each unit's change from its
                                    // own stats, and clamps Drain to 0..Energy. For example,
                                    // Energy 30 with "0.5" removes 15 Drain, so Drain 10 becomes
                                    // 0; with "-0.5", Drain 20 becomes 35 and is capped at 30.
                                    foreach (LoadedCharacter lc in campCharacters)
                                    {
                                        if (lc.raceAndGender[0] != "Golem")
                                        {
                                            if (_enG == "Recovery Rate")
                                            {
                                                float recoverMult = lc.stats["Recovery Rate"] * 0.01f;
                                                energyChanged = Mathf.RoundToInt(recoverMult * lc.stats["Energy"]);
                                            }
                                            else
                                            {
                                                float f = 0.0f;
                                                float.TryParse(_enG, out f);
                                                energyChanged = Mathf.RoundToInt(f * lc.stats["Energy"]);
                                            }
                                            lc.stats["Drain"] -= energyChanged;
                                            if (lc.stats["Drain"] < 0) { lc.stats["Drain"] = 0; }
                                            else if (lc.stats["Drain"] > lc.stats["Energy"]) { lc.stats["Drain"] = lc.stats["Energy"]; }
                                        }
                                    }
                                }
                                if (_woundRecov1 != null)
                                {
                                    int woundAmt = 0;
                                    // An integer amount. Unparsable text gives 0, and Wound Level
                                    // never drops below 0.
                                    Int32.TryParse(_woundRecov1, out woundAmt);
                                    curr.unitData.stats["Wound Level"] -= woundAmt;
                                    if (curr.unitData.stats["Wound Level"] < 0) { curr.unitData.stats["Wound Level"] = 0; }
                                    Logger.Log("  " + curr.unitData.getName() + "'s Wound Level is now " + curr.unitData.stats["Wound Level"]);
                                }
                                if (_woundRecovG != null)
                                {
                                    foreach (LoadedCharacter lc in campCharacters)
                                    {
                                        // Group recovery only touches units above Wound Level 1
                                        // and stops at 1, so it never clears a wound fully. For
                                        // example, level 3 with amount 5 ends at 1.
                                        if (lc.stats["Wound Level"] > 1)
                                        {
                                            int woundAmt = 0;
                                            Int32.TryParse(_woundRecovG, out woundAmt);
                                            lc.stats["Wound Level"] -= woundAmt;
                                            if (lc.stats["Wound Level"] < 1) { lc.stats["Wound Level"] = 1; }
                                            Logger.Log("  " + lc.getName() + "'s Wound Level is now " + lc.stats["Wound Level"]);
                                        }
                                    }
                                }
                                if (_death1 != null)
                                {
                                    // Every camp unit, including the first unit itself, is passed
                                    // through Util.reactToDeath with the dead unit. The dead unit
                                    // is then removed from roster -1 by uniqueID.
                                    for (int cu = 0; cu < campCharacters.Count; cu++)
                                    {
                                        campCharacters[cu] = Util.reactToDeath(campCharacters[cu], curr.unitData);
                                    }
                                    Util.removeFromRoster(-1, curr.unitData.uniqueID);
                                }
                                if (_loadConv != null)
                                {
                                    // A found conversation gets both units and becomes
                                    // activityDialogue, and the entry turns into Dialogue. The
                                    // text is still shown now, and the conversation starts on the
                                    // next call.
                                    DialogueInfo convToLoad = cutSceneScript.getConvByID(_loadConv);
                                    if (convToLoad != null)
                                    {
                                        convToLoad.triggererData = curr.unitData;
                                        convToLoad.secondaryCharData = curr.unit2Data;
                                        activityDialogue = convToLoad;
                                        curr.activity = "Dialogue";
                                        openDialogueWithNextClick = true;
                                        Logger.Log("   loadConv attribute of " + _loadConv + " detected! curr.activity set to " + curr.activity);
                                        Logger.Log("   curr.unitData = " + curr.unitData.getName() + "; dialogue char1 will be " + activityDialogue.triggererData.getName());
                                    }
                                    else
                                    {
                                        Logger.Log("   ERROR: loadConv attribute of " + _loadConv + " detected, but could not find matching convID!");
                                    }
                                }
                                if (_runScript != null)
                                {
                                    // Script names are separated by '|' and all run with one
                                    // DialogueInfo whose sceneName is the entry's activity.
                                    List<string> _scriptNames = Util.splitString(_runScript, '|');
                                    DialogueInfo diaInfo1 = new DialogueInfo();
                                    diaInfo1.sceneName = curr.activity;
                                    diaInfo1.triggererData = curr.unitData;
                                    diaInfo1.secondaryCharData = curr.unit2Data;
                                    cutSceneScript.runScripts(_scriptNames,diaInfo1);
                                }
                            }
                            else
                            {
                                // Reached when the narration has no "txt". No effect keys are
                                // applied, and a generic sentence naming the unit or units is
                                // shown.
                                Logger.Log("ERROR: found no valid narration!");
                                if (curr.unit2Data != null)
                                {
                                    displayString = curr.unitData.getName() + " and " + curr.unit2Data.getName() + " performed the activity " + curr.activity;
                                }
                                else
                                {
                                    displayString = curr.unitData.getName() + " performed the activity " + curr.activity;
                                }
                            }

                            //finish up updating hunger level; a loadConv Dialogue does it when its conversation starts
                            if (activityPos == (activityList.Count - 1) && curr.activity != "Hungry" && curr.activity != "Dialogue"){ updateFoodLevels(ignoreHunger); }

                            //end
                            activityText.text = displayString;
                            // Ordinary entries advance so the next call moves on. A Dialogue entry
                            // keeps activityPos so the next call reaches the conversation-start
                            // branch. Hunger is settled before this on the last entry (not Hungry
                            // or Dialogue), and a Hungry entry appended then becomes the next
                            // entry.
                            if (curr.activity != "Dialogue")
                            {
                                activityPos++;
                                openDialogueWithNextClick = false;
                            }
                            else
                            {
                                // With a single-unit Dialogue entry this block is passed over,
                                // leaving activityPos and the flag as loadConv set them, so the
                                // next call still starts the conversation.
                                if (curr.unitData != null && curr.unit2Data != null)
                                {
                                    if (activityDialogue != null)
                                    {
                                        openDialogueWithNextClick = true;
                                        Logger.Log("   activity is Dialogue; openDialogueWithNextClick = " + openDialogueWithNextClick);
                                    }
                                    else
                                    {
                                        Logger.Log("ERROR: generated Dialogue activity without a partner!");
                                        // With no conversation prepared, the Dialogue entry is
                                        // dropped here instead of reaching the start branch.
                                        activityPos++;
                                        openDialogueWithNextClick = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // processGeneratedDialogue returned nothing. The entry is skipped and
                            // the method calls itself, so the next entry is handled within the
                            // same click.
                            Logger.Log("ERROR: chosenNarration's txt attribute is null! skipping to next activity");
                            activityPos++;
                            openDialogueWithNextClick = false;
                            executeNextActivity();
                        }
                    }
                    else
                    {
                        Logger.Log("ERROR: chosenNarration is null! skipping to next activity");
                        // No narration matched this activity and its units, so the entry is
                        // skipped the same way.
                        activityPos++;
                        openDialogueWithNextClick = false;
                        executeNextActivity();
                    }
                }
                else
                {
                    //finish up updating hunger level
                    if (activityPos == (activityList.Count - 1) && curr.activity != "Hungry") { updateFoodLevels(ignoreHunger); }

                    // Second click on a Dialogue activity: hide the narration panel and start the
                    // conversation. endConv continues once it ends, which for a branch 0 without
                    // replies is inside startDialogue, so it comes last.
                    if (activityDialogue != null)
                    {
                        // The dialogue branch also settles hunger when this is the last entry;
                        // loadConv entries, which were skipped for hunger in the narration path,
                        // are handled here.
                        Logger.Log("   generated valid character dialogue for this activity! now starting it");
                        dialogueActive = true;
                        cutSceneScript.resetBackground();
                        disappear();
                        activityText.text = "";
                        openDialogueWithNextClick = false;
                        dialogueMenuScript.startDialogue(activityDialogue);
                    }
                    else
                    {
                        // Can happen when a Dialogue entry reaches this branch without a prepared
                        // conversation; the entry is skipped recursively.
                        Logger.Log("   could not find valid character dialogue for this activity! skipping to next activity");
                        activityPos++;
                        openDialogueWithNextClick = false;
                        executeNextActivity();
                    }
                }
            }
            else
            {
                //when no more chosenActivities, you get here
                Logger.Log("activityPos = " + activityPos + "; activityList.Count = " + activityList.Count + ". No more activities to execute!");
                Logger.Log("   finished executing all night activities!");
                // Called once, when activityPos reaches the list length.
                cutSceneScript.endCampActivities();
            }
        }
    }
    //used external
    public void gainExp(LoadedCharacter unitData, int amt)
    {
        // Passes straight to cutSceneScript.gainExp; exp bars are drawn by the caller, not here.
        cutSceneScript.gainExp(unitData, amt);
    }
    /// <summary>
    /// Changes every non-Golem camp unit's morale by byAmount. A unit with the revFX attribute gets
    /// the opposite sign: with byAmount 2, it receives -2.
    /// </summary>
    private void changeGroupMorale(int byAmount, string revFX)
    {
        foreach (LoadedCharacter lc in campCharacters)
        {
            if (lc.raceAndGender[0] != "Golem")
            {
                int multi = 1;
                if (revFX != null)
                {
                    if (lc.hasPersonalityAttribute(revFX)) { multi = -1; }
                }
                Logger.Log("   " + lc.getName() + " morale changed from " + lc.stats["Morale"] + "...");
                int changedMor = byAmount * multi;
                lc.setMorale("+:" + changedMor);
                Logger.Log("   ...to " + lc.stats["Morale"]);
            }
        }
    }
    /// <summary>
    /// Re-parses moodStr for each unit, so a '/' choice and the duration and power ranges are
    /// rolled separately per unit. A unit only gets the mood when its rolled duration is above 0,
    /// and a tie of "Char2" needs the entry to have a second unit.
    /// </summary>
    private void changeGroupMood(string moodStr, NightActivity curr)
    {
        Logger.Log("running changeGroupMood(); moodStr = " + moodStr);
        for (int n = 0; n < campCharacters.Count; n++)
        {
            List<string> swagger = Util.splitString(Util.pickFromString(moodStr, '/'), ',');
            string moodWord = swagger[0];
            intRng rng1 = new intRng(0, 0);
            rng1.Parse(swagger[1]);
            intRng rng2 = new intRng(0, 0);
            if (swagger.Count > 2) { rng2.Parse(swagger[2]); }
            Mood newMood = Util.getMoodData(moodWord, campCharacters[n]);
            newMood.duration = rng1.ChooseFromRange();
            newMood.power = rng2.ChooseFromRange();
            if (swagger.Count > 3)
            {
                int tiedToChar = -1;
                if (swagger[3] == "Char1") { tiedToChar = curr.unitData.uniqueID; }
                else if (swagger[3] == "Char2") { tiedToChar = curr.unit2Data.uniqueID; }
                else { tiedToChar = getUniqueIDFromName(swagger[3]); }
                newMood.tiedToChar = tiedToChar;
            }
            if (newMood.duration > 0)
            {
                Logger.Log("   " + campCharacters[n].getName() + " gains mood " + moodWord + " for " + newMood.duration + " days!");
                bool newMoodAdded = campCharacters[n].setMood(newMood);
                // Status effects are applied only when setMood reports the mood as newly added, so
                // re-adding an existing mood does not stack them. Each effect gets length 10000,
                // applied from the last listed to the first.
                if (newMoodAdded && newMood.imposesStatusFX.Count > 0)
                {
                    for (int q = newMood.imposesStatusFX.Count - 1; q >= 0; q--)
                    {
                        StatusEffect newStatusFX = Util.getStatusEffect(newMood.imposesStatusFX[q]);
                        campCharacters[n] = Util.applyStatus(campCharacters[n], newStatusFX.name, 10000, newStatusFX.power, -1, 0, true);
                        Logger.Log("      associated status effect: " + newStatusFX.name + ", power of " + newStatusFX.power + ", length of 10,000");
                    }
                }
            }
        }
    }
    /// <summary>
    /// Raises and never lowers: every camp unit, including the named unit itself, gets familiarity
    /// famFloor toward uniqueID if it is lower. For example, with floor 3, a value of 1 becomes 3
    /// and a value of 5 is left alone.
    /// </summary>
    private void imposeGroupFamiliarityFloor(int uniqueID, int famFloor)
    {
        foreach (LoadedCharacter lc in campCharacters)
        {
            if (lc.getFamiliarityValue(uniqueID) < famFloor)
            {
                lc.familiarity[uniqueID] = famFloor;
            }
        }
    }
    /// <summary>
    /// Repairs every "Weapon Hand" item, equipped or not, in each camp unit's inventory and then in
    /// the reserve. Items at 0 uses are skipped, and results are capped at maxUses: 3/10 plus 5
    /// gives 8, and 8/10 plus 5 gives 10.
    /// </summary>
    private void repairGroupWeapons(int byAmount)
    {
        Logger.Log("running repairGroupWeapons(); byAmount = " + byAmount);
        foreach (LoadedCharacter lc in campCharacters)
        {
            foreach (Item wep in lc.inventory)
            {
                if (wep.useableWith == "Weapon Hand" && wep.usesRemaining > 0)
                {
                    Logger.Log("   " + lc.getName() + "'s " + wep.itemName + " going from " + wep.usesRemaining + " uses...");
                    if ((wep.usesRemaining + byAmount) < wep.maxUses)
                    {
                        wep.usesRemaining += byAmount;
                    }
                    else { wep.usesRemaining = wep.maxUses; }
                    Logger.Log("   ...to " + wep.usesRemaining + " uses.");
                }
            }
        }
        foreach (Item wep in commonInventory)
        {
            if (wep.useableWith == "Weapon Hand" && wep.usesRemaining > 0)
            {
                Logger.Log("   " + wep.itemName + " in reserve supplies going from " + wep.usesRemaining + " uses...");
                if ((wep.usesRemaining + byAmount) < wep.maxUses)
                {
                    wep.usesRemaining += byAmount;
                }
                else { wep.usesRemaining = wep.maxUses; }
                Logger.Log("   ...to " + wep.usesRemaining + " uses.");
            }
        }
    }

    /// <summary>
    /// True as soon as any camp unit's or reserve "Weapon Hand" item has uses above 0 but below
    /// maxUses. determineActivities uses it to decide whether Repair Equipment can be chosen at
    /// all.
    /// </summary>
    private bool equipmentNeedsRepair()
    {
        bool result = false;
        foreach (LoadedCharacter lc in campCharacters)
        {
            foreach (Item wep1 in lc.inventory)
            {
                //break if "wep" is useableWith Weapon Hand and not already max uses
                if (wep1.useableWith == "Weapon Hand" && wep1.usesRemaining > 0 && wep1.usesRemaining < wep1.maxUses) //weapon is not unuseable, not maxuses
                {
                    Logger.Log(lc.getName() + "'s " + wep1.itemName + " has only " + wep1.usesRemaining + " uses left out of " + wep1.maxUses);
                    Logger.Log("NEED FOR REPAIR CONFIRMED!");
                    result = true;
                    break;
                }
            }
            if (result) { break; }
            if (!result)
            {
                foreach (Item wep2 in commonInventory)
                {
                    //break if "wep" is useableWith Weapon Hand and not already max uses
                    if (wep2.useableWith == "Weapon Hand" && wep2.usesRemaining > 0 && wep2.usesRemaining < wep2.maxUses) //weapon is not unuseable, not maxuses
                    {
                        Logger.Log("Reserve supplies contains " + wep2.itemName + " with only " + wep2.usesRemaining + " uses left out of " + wep2.maxUses);
                        Logger.Log("NEED FOR REPAIR CONFIRMED!");
                        result = true;
                        break;
                    }
                }
            }

        }
        return result;
    }
    /// <summary>
    /// Only Wound Level above 1 counts, the same level that group wound recovery acts on.
    /// </summary>
    private bool unitsAreWounded()
    {
        bool result = false;
        foreach (LoadedCharacter lc in campCharacters)
        {
            if (lc.stats["Wound Level"] > 1)
            {
                result = true;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// True if any narration whose "id" contains activityType as a substring declares exactly
    /// numOfUnits people in "n". A missing or unparsable "n" parses to 0 and never matches.
    /// </summary>
    private bool activityWorksWithXUnits(int numOfUnits, string activityType)
    {
        bool result = false;
        foreach (Dictionary<string, string> dialogueInfo in campActivityNarrations)
        {
            dialogueInfo.TryGetValue("id", out string convID);
            if (convID != null && convID.Contains(activityType))
            {
                dialogueInfo.TryGetValue("n", out string _numOfPeople);
                int numOfPeople = 0;
                Int32.TryParse(_numOfPeople, out numOfPeople);
                if (numOfPeople > 0 && numOfPeople == numOfUnits)
                {
                    result = true;
                    break;
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Restores all three CanvasGroup settings, undoing endNight's disabling of the button.
    /// </summary>
    private void showNextButton()
    {
        nextButtonCG.alpha = 1.0f;
        nextButtonCG.interactable = true;
        nextButtonCG.blocksRaycasts = true;
    }
    /// <summary>
    /// Adds an activity for one unit after the night has been planned. insertPos is one before the
    /// end while noOneCleaned is true, to stay ahead of a Mess Penalty entry: with 6 entries and
    /// Mess Penalty last, the new one goes to index 5. A uniqueID not in campCharacters adds
    /// nothing.
    /// </summary>
    public void generateActivity(int uniqueID, string forceActivity, string forcePartner)
    {
        Logger.Log("running generateActivity() in Nighttime; uniqueID = " + uniqueID + ", forceActivity = " + forceActivity + ", forcePartner = " + forcePartner);
        string assignedActivityType = forceActivity;
        int insertPos = activityList.Count;
        if (noOneCleaned) { insertPos--; }
        Logger.Log("   aiming to place it at activityPos " + insertPos);
        for (int n = 0; n < campCharacters.Count; n++)
        {
            if (campCharacters[n].uniqueID == uniqueID)
            {
                determineActivity(campCharacters[n], assignedActivityType, forcePartner, insertPos);
                break;
            }
        }
    }
    /// <summary>
    /// Orders units, decides which activities are off-limits tonight, gives each unit in order one
    /// activity, then moves Wounded entries to the end and adds Mess Penalty when nobody cleans.
    /// </summary>
    private void determineActivities()
    {
        if (campCharacters != null)
        {
            if (campCharacters.Count > 0)
            {
                List<int> forcedOrder = new List<int>();
                List<int> compulsiveOrder = new List<int>();
                List<int> randomOrder = new List<int>();
                //units with ForceNextCampActivity tags go first, then Compulsive characters
                for (int n = 0; n < campCharacters.Count; n++)
                {
                    // Tagged units come first because their activities may name partners, and
                    // findActivityPartner only searches forward in activityOrder.
                    if (campCharacters[n].hasTag("ForceNextCampActivity"))
                    {
                        forcedOrder.Add(campCharacters[n].uniqueID);
                    }
                }
                for (int n = 0; n < campCharacters.Count; n++)
                {
                    if (!Util.isIntInList(forcedOrder, campCharacters[n].uniqueID))
                    {
                        List<string> traitSearch = new List<string>();
                        traitSearch.Add("Compulsive");
                        // Compulsive units come next, but only those not already in the tagged
                        // group.
                        if (Util.areAnyAttributesListed(traitSearch, campCharacters[n].personalityAttributes))
                        {
                            compulsiveOrder.Add(campCharacters[n].uniqueID);
                        }
                    }
                }

                for (int n = 0; n < campCharacters.Count; n++)
                {
                    if (!Util.isIntInList(forcedOrder, campCharacters[n].uniqueID) && !Util.isIntInList(compulsiveOrder, campCharacters[n].uniqueID))
                    {
                        randomOrder.Add(campCharacters[n].uniqueID);
                    }
                }
                //then everyone else randomized
                forcedOrder = Util.shuffleInts(forcedOrder);
                // Each group is shuffled on its own, so the group order holds while order within a
                // group is random.
                compulsiveOrder = Util.shuffleInts(compulsiveOrder);
                randomOrder = Util.shuffleInts(randomOrder);
                foreach (int n in forcedOrder)
                {
                    activityOrder.Add(n);
                }
                foreach (int n in compulsiveOrder)
                {
                    activityOrder.Add(n);
                }
                foreach (int n in randomOrder)
                {
                    activityOrder.Add(n);
                }
                //level 1 hunger check
                if (!Util.hasEnoughFood((5 + Util.getAppetite(campCharacters, Util.currRoster))))
                {
                    // Food thresholds scale with the roster's appetite. With appetite 6, having
                    // less than 11 excludes both Bake and Cook, and having at least 11 but less
                    // than 8... cannot happen, so the second test only excludes Bake when food is
                    // also below 8.
                    activitiesExcluded.Add("Bake");
                    activitiesExcluded.Add("Cook");
                }
                else if (!Util.hasEnoughFood((2 + Util.getAppetite(campCharacters, Util.currRoster))))
                {
                    activitiesExcluded.Add("Bake");
                }
                if (!equipmentNeedsRepair())
                {
                    // Repair Equipment and Treat Wounds are only possible when some weapon is
                    // partly worn or some unit has Wound Level above 1.
                    activitiesExcluded.Add("Repair Equipment");
                }
                if (!unitsAreWounded())
                {
                    activitiesExcluded.Add("Treat Wounds");
                }
                Logger.Log("   determining " + activityOrder.Count + " activities!");
                // The loop re-reads activityOrder.Count because partner selection removes IDs from
                // activityOrder; a unit taken as a partner never gets its own turn.
                for (int n = 0; n < activityOrder.Count; n++)
                {
                    Logger.Log("      determining next activity: " + n + " out of " + activityOrder.Count + " activities");
                    int uniqueID = activityOrder[n];
                    for (int i = 0; i < campCharacters.Count; i++)
                    {
                        LoadedCharacter unit = campCharacters[i];
                        if (unit.uniqueID == uniqueID)
                        {
                            // n is both the insertion index for the entry and the start of the
                            // forward partner search.
                            determineActivity(unit, "", "", n);
                            break;
                        }
                    }
                }
                //move all Wound activities to the END of this activity list
                for (int j = activityList.Count - 1; j >= 0; j--)
                {
                    NightActivity card = activityList[j];
                    // Scanning backward and moving each Wounded entry to the end reverses their
                    // order: [W1, A, W2] becomes [A, W2, W1].
                    if (card.activity == "Wounded") { activityList.RemoveAt(j); activityList.Add(card); }
                }
                if (noOneCleaned && campCharacters.Count > 0)
                {
                    // The penalty entry uses a blank unit and always comes after the moved Wounded
                    // entries.
                    NightActivity extra = new NightActivity();
                    extra.activity = "Mess Penalty";
                    extra.unitData = Util.formatNewUnitData();
                    activityList.Add(extra);
                }
            }
            else
            {
                // With an empty camp, only this text is set and the list stays empty here, so
                // executeNextActivity ends the night at once.
                activityText.text = "Evening has arrived. You are back at camp, alone with your thoughts and the chittering of the wildlife. Eventually, sleep comes.";
            }
        }
        Logger.Log("generated list of " + activityList.Count + " night activities");
    }
    /// <summary>
    /// Builds and places one unit's entry. A forced activity is formed once, with no wound, health
    /// or morale checks. A free choice retries up to 15 times when formActivity fails (for example,
    /// no partner for a partner-only activity). After 15 failures, or when the strongest mood
    /// allows "None", the unit gets no entry.
    /// </summary>
    private NightActivity determineActivity(LoadedCharacter unitData, string forceActivity, string forcePartner, int activityPos)
    {
        Logger.Log("      running determineActivity(); activityPos = " + activityPos + ", unit is " + unitData.getName() + ", forceActivity = " + forceActivity + ", forcePartner = " + forcePartner);
        NightActivity newNight = new NightActivity();
        if (forceActivity != "")
        {
            //do specific thing
            newNight = formActivity(unitData, forceActivity, activityPos);
            // A forcePartner name found in loadedCharacters replaces whatever partner formActivity
            // picked. Placement requires activityPos to be at most the list length.
            if (newNight != null)
            {
                if(forcePartner != "" && getUnitDataFromName(forcePartner).category != "Not Found") { newNight.unit2Data = getUnitDataFromName(forcePartner); }
                Logger.Log("      created new, non-null activity from forceActivity = " + forceActivity + "; activityPos = " + activityPos + "; activityList.Count = " + activityList.Count);
                if (activityPos == activityList.Count) { activityList.Add(newNight); }
                else { activityList.Insert(activityPos, newNight); }
                Logger.Log("      added! new activityList.Count = " + activityList.Count);
            }
        }
        else
        {
            Mood mood = null;
            if (unitData.moods != null && unitData.moods.Count > 0) { mood = unitData.getStrongestMood(); }

            bool skip = false;
            // Only the first entry of the mood's allowed list is checked for "None".
            if (mood != null && mood.allowsCampActivities.Count > 0 && mood.allowsCampActivities[0] == "None") { skip = true; }
            if (!skip)
            {
                bool moveConfirmed = false;
                int reps = 0;
                while (!moveConfirmed && reps < 15)
                {
                    int health = unitData.getHealth();
                    int energy = unitData.getEnergy();
                    int totalHealth = unitData.stats["Health"];
                    int totalEnergy = unitData.stats["Energy"];
                    // Checked in order: any wound gives Wounded, then health under mustRestCutOff
                    // gives Rest, and both end the retry loop at once.
                    if (unitData.stats["Wound Level"] > 0)
                    {
                        newNight.unitData = unitData;
                        newNight.activity = "Wounded";
                        moveConfirmed = true;
                    }
                    else if (health < (mustRestCutOff * totalHealth))
                    {
                        //if health of 40% or lower, proceed with Rest
                        newNight.unitData = unitData;
                        newNight.activity = "Rest";
                        moveConfirmed = true;
                    }
                    else
                    {
                        bool leaving = false;
                        // A unit with morale of -10 or lower and no Loyal tag resigns when
                        // Util.getRandomInt(0, 100) is below 35. The roll happens on each retry
                        // that reaches it.
                        if (unitData.stats["Morale"] <= -10 && !unitData.hasTag("Loyal") && Util.getRandomInt(0, 100) < 35)
                        {
                            leaving = true;
                        }

                        if (leaving)
                        {
                            newNight.unitData = unitData;
                            newNight.activity = "Resign";
                            newNight.resigning = true;
                            moveConfirmed = true;
                        }
                        else
                        {
                            //select a random activity from the unit's campActivities
                            List<string> possibleActivities = Util.cloneStringList(unitData.campActivities);
                            //restricted: if energy and health already at 100%, don't add Rest
                            if (unitData.stats["Damage"] == 0 && unitData.stats["Drain"] == 0)
                            {
                                // A unit with no Damage and no Drain never picks Rest from its own
                                // list, although a mood list or a tag can still add it.
                                possibleActivities = Util.cullStringList(possibleActivities, "Rest");
                                Logger.Log(unitData.getName() + " has both full health and full energy--Rest stripped from potential activities");
                            }
                            else
                            {
                                Logger.Log(unitData.getName() + " is NOT at full health and full energy; damage = " + unitData.stats["Damage"] + " and drain = " + unitData.stats["Drain"]);
                                //low health and energy are different--you are more likely to do a lot of resting at 60% health and 30% energy
                                float lowEnergyThreshold = 0.6f; float lowHealthThreshold = 0.8f;
                                if (energy < (lowEnergyThreshold * totalEnergy))
                                {
                                    possibleActivities.Add("Rest");
                                    if (energy < (0.3f * totalEnergy)) { possibleActivities.Add("Rest"); }
                                }
                                if (health < (lowHealthThreshold * totalHealth))
                                {
                                    possibleActivities.Add("Rest");
                                    if (health <= (0.6f * totalHealth)) { possibleActivities.Add("Rest"); }
                                }
                            }
                            //if mood is on units, first strip away normal campActivities then override them
                            if (mood != null && mood.allowsCampActivities.Count > 0) { possibleActivities = Util.cloneStringList(mood.allowsCampActivities); }
                            // Exclusions are applied after the mood replacement, so moods cannot
                            // bring back an excluded activity. The tag override below replaces
                            // everything, exclusions included.
                            foreach (string act in activitiesExcluded) { possibleActivities = Util.cullStringList(possibleActivities, act); }
                            if (unitData.hasTag("ForceNextCampActivity"))
                            {
                                possibleActivities = new List<string>();
                                List<UnitTag> forceNext = unitData.getTags("ForceNextCampActivity");
                                for (int n = 0; n < forceNext.Count; n++)
                                {
                                    possibleActivities.Add(forceNext[n].stringProperty);
                                }
                            }

                            Logger.Log("selecting chosenActivity for " + unitData.getName() + " out of " + possibleActivities.Count + " possibilities: " + Util.concatenateStringList(possibleActivities, ", ", false, 0));
                            //random one selected out of new possibleactivities
                            string chosenActivity = "";
                            // An empty list falls back to Rest, so the unit still gets an entry.
                            if (possibleActivities.Count == 1) { chosenActivity = possibleActivities[0]; }
                            else if (possibleActivities.Count == 0)
                            {
                                chosenActivity = "Rest";
                                Logger.Log("  there are 0 potential activities for some reason! Choosing Rest out of necessity!");
                                Logger.Log("  unit's campActivities: " + Util.concatenateStringList(unitData.campActivities, ",", false, 0));
                            }
                            else
                            {
                                int num = Util.getRandomInt(0, possibleActivities.Count);
                                chosenActivity = possibleActivities[num];
                            }
                            //remove the activity to avoid having more than two people of the same Type in a given evening
                            int timesChosen = 0;
                            if (chosenActivity == "Clean")
                            {
                                activitiesExcluded.Add(chosenActivity);
                                noOneCleaned = false;
                            }
                            else if (chosenActivity != "Rest" && chosenActivity != "Practice")
                            {
                                activitiesChosen.TryGetValue(chosenActivity, out timesChosen);
                                // The count is checked before it would pass the limit, and the
                                // exclusion only affects later picks, so limit + 1 units can take
                                // an activity. With limit 2, the first two picks raise the count
                                // to 2, the third is allowed but excludes it. The count changes
                                // before formActivity, so a failed attempt still counts.
                                if (timesChosen > (duplicateActivityLimit - 1))
                                {
                                    activitiesExcluded.Add(chosenActivity);
                                }
                                else
                                {
                                    if (activitiesChosen.ContainsKey(chosenActivity)) { activitiesChosen[chosenActivity] += 1; }
                                    else { activitiesChosen.Add(chosenActivity, 1); }
                                }
                            }

                            newNight = formActivity(unitData, chosenActivity, activityPos);
                            // A null result means the activity could not be formed, usually for
                            // lack of a partner, and the loop tries again with a fresh roll.
                            if (newNight == null)
                            {
                                moveConfirmed = false;
                            }
                            else { moveConfirmed = true; }
                        }
                    }

                    if (moveConfirmed)
                    {
                        // Placed at activityPos, or appended when activityPos is at or past the
                        // end. Tags matching the chosen activity are then removed from the unit so
                        // they do not carry into later nights.
                        if (activityPos >= activityList.Count) { activityList.Add(newNight); }
                        else { activityList.Insert(activityPos, newNight); }
                        //check for and remove any ForceNextCampActivity tags, since these exist to say these two must do these things together
                        unitData.removeTags("ForceNextCampActivity", "", newNight.activity, -999);

                        //secondary check, try to generate warnings for the player concerning hunger levels and broken weapons
                        if (newNight.activity == "Clean")
                        {
                            // A unit that cleans warns about food when food is above 0 but not
                            // enough for three times the roster's appetite. The warning is
                            // appended to the end of the list.
                            if (!Util.hasEnoughFood((Util.getAppetite(campCharacters, Util.currRoster) * 3)) && Util.food > 0)
                            {
                                NightActivity warn = new NightActivity();
                                warn.activity = "HungerWarn";
                                warn.unitData = unitData;
                                activityList.Add(warn);
                            }
                        }
                        else if (newNight.activity == "Practice")
                        {
                            Item wep = unitData.getItemInEquipmentSlot("Weapon Hand");
                            if (wep != null)
                            {
                                // The cutoff is 35% of maxUses rounded: with maxUses 20 the cutoff
                                // is 7, so a weapon at 6 uses warns and one at 0 does not.
                                int repairCutOff = Mathf.RoundToInt(wep.maxUses * 0.35f);
                                //to not crash the game with divide-by-zero errors, units should not be able to use "unusable" weapons
                                if (wep.usesRemaining > 0 && wep.usesRemaining < repairCutOff)
                                {
                                    Logger.Log(" " + unitData.getName() + "'s weapon has " + wep.usesRemaining + " uses left out of " + wep.maxUses + "; repairCutOff = " + repairCutOff + ". unit is giving the player a weapon warning!");
                                    NightActivity warn = new NightActivity();
                                    warn.activity = "WeaponWarn";
                                    warn.unitData = unitData;
                                    activityList.Add(warn);
                                }
                            }
                        }

                        if (newNight.unit2Data != null)
                        {
                            Logger.Log("- generated new activity: " + newNight.unitData.getName() + " and " + newNight.unit2Data.getName() + " doing " + newNight.activity + ". ACTIVITY #" + activityPos);
                            Logger.Log(" - - - - - - - - - - - - - - - - - ");
                        }
                        else
                        {
                            Logger.Log("- generated new activity: " + newNight.unitData.getName() + " doing " + newNight.activity + ". ACTIVITY #" + activityPos);
                            Logger.Log(" - - - - - - - - - - - - - - - - - ");
                        }
                    }
                    // Counts every pass, including the confirmed one, which then leaves the loop.
                    reps++;
                }
            }
        }
        return newNight;
    }
    /// <summary>
    /// Fills in units for an activity and returns null when a required partner is missing or no
    /// narration fits one or two units. activityOrderPos is where the forward partner search in
    /// activityOrder starts.
    /// </summary>
    private NightActivity formActivity(LoadedCharacter unitData, string chosenActivity, int activityOrderPos)
    {
        Logger.Log("  forming chosenActivity " + chosenActivity + "!");
        NightActivity newNight = new NightActivity();
        newNight.activity = chosenActivity;
        bool forcePartner = false;
        // Only the first tag matching the activity is looked at: the loop stops after it whether
        // or not it names a partner.
        if (unitData.hasTag("ForceNextCampActivity", "", chosenActivity))
        {
            Logger.Log("   unit's " + chosenActivity + " comes from a ForceNextCampActivity tag. Checking for forced partnership...");
            List<UnitTag> forceNext = unitData.getTags("ForceNextCampActivity", "", chosenActivity);
            for (int n = 0; n < forceNext.Count; n++)
            {
                if (forceNext[n].affectingSkillOrCharacter != "")
                {
                    Logger.Log("   detected forced partner! Namely: " + forceNext[n].affectingSkillOrCharacter);
                    forcePartner = true;
                    break;
                }
                else { break; }
            }
        }

        if (chosenActivity == "Talk")
        {
            // Talk always needs a partner. The unit whose familiarity toward the other is lower,
            // or equal, becomes unit 1: if A knows B at 3 and B knows A at 5, A is unit 1.
            LoadedCharacter partnerData = findActivityPartner(activityOrderPos, "Talk", unitData, campCharacters);
            if (partnerData.uniqueID > -1)
            {
                int unitFamScore = unitData.getFamiliarityValue(partnerData.uniqueID);
                int partnerFamScore = partnerData.getFamiliarityValue(unitData.uniqueID);
                if (unitFamScore <= partnerFamScore)
                {
                    newNight.unitData = unitData;
                    newNight.unit2Data = partnerData;
                }
                else
                {
                    newNight.unit2Data = unitData;
                    newNight.unitData = partnerData;
                }
            }
            else { newNight = null; }
        }
        else if (chosenActivity == "Clean" || chosenActivity == "Practice")
        {
            // Clean and Practice roll 0-100 for going partnered. Units that cannot do partnered
            // activities get 0, so they only pair when a tag forces a partner. Friendly adds 25,
            // otherwise Introvert subtracts 25, and 50 or more searches: a Friendly unit rolling
            // 30 reaches 55 and searches.
            float randomNum = Util.getRandomInt(0, 100);
            if (!unitData.canDoPartneredActivities()) { randomNum = 0.0f; }
            else
            {
                List<string> traitSearch = new List<string>();
                traitSearch.Add("Friendly");
                if (Util.areAnyAttributesListed(traitSearch, unitData.personalityAttributes))
                {
                    randomNum += 25.0f;
                }
                else
                {
                    List<string> traitSearch2 = new List<string>();
                    traitSearch2.Add("Introvert");
                    if (Util.areAnyAttributesListed(traitSearch2, unitData.personalityAttributes))
                    {
                        randomNum -= 25.0f;
                    }
                }
            }

            // A failed search still gives a valid solo entry for these two activities.
            if (randomNum >= 50 || forcePartner)
            {
                Logger.Log("   " + unitData.getName() + " attempting to find activity partner for " + chosenActivity);
                LoadedCharacter partnerData = findActivityPartner(activityOrderPos, chosenActivity, unitData, campCharacters);
                if (partnerData.uniqueID > -1) //valid partner found
                {
                    newNight.unitData = unitData;
                    newNight.unit2Data = partnerData;
                }
                else
                {
                    Logger.Log("   " + unitData.getName() + " couldn't find partner for " + chosenActivity + "; proceeding solo");
                    newNight.unitData = unitData;
                }
            }
            else
            {
                Logger.Log("   " + unitData.getName() + " proceeding solo with " + chosenActivity);
                newNight.unitData = unitData;
            }
        }
        else
        {
            Logger.Log("   " + chosenActivity + " isn't Talk, Clean, or Practice");
            // Other activities depend on the narrations: two-person only means a partner is
            // required, both sizes use the same Friendly/Introvert roll as above (without the
            // partnered-activity check), one-person only stays solo, and neither returns null.
            bool oneUnitWorks = activityWorksWithXUnits(1, chosenActivity);
            newNight.unitData = unitData;
            if (activityWorksWithXUnits(2, chosenActivity))
            {
                if (!oneUnitWorks)
                {
                    LoadedCharacter partnerData = findActivityPartner(activityOrderPos, chosenActivity, unitData, campCharacters);
                    if (partnerData.uniqueID > -1) //valid partner found
                    {
                        newNight.unit2Data = partnerData;
                    }
                    else { newNight = null; }
                }
                else
                {
                    float randomNum = Util.getRandomInt(0, 100);
                    List<string> traitSearch = new List<string>();
                    traitSearch.Add("Friendly");
                    if (Util.areAnyAttributesListed(traitSearch, unitData.personalityAttributes))
                    {
                        randomNum += 25.0f;
                    }
                    else
                    {
                        List<string> traitSearch2 = new List<string>();
                        traitSearch2.Add("Introvert");
                        if (Util.areAnyAttributesListed(traitSearch2, unitData.personalityAttributes))
                        {
                            randomNum -= 25.0f;
                        }
                    }
                    if (randomNum >= 50 || forcePartner)
                    {
                        Logger.Log("   " + unitData.getName() + " attempting to find activity partner for " + chosenActivity);
                        LoadedCharacter partnerData = findActivityPartner(activityOrderPos, chosenActivity, unitData, campCharacters);
                        if (partnerData.uniqueID > -1) //valid partner found
                        {
                            newNight.unitData = unitData;
                            newNight.unit2Data = partnerData;
                        }
                        else
                        {
                            Logger.Log("   " + unitData.getName() + " couldn't find partner for " + chosenActivity + "; proceeding solo");
                            newNight.unitData = unitData;
                        }
                    }
                    else
                    {
                        Logger.Log("   " + unitData.getName() + " proceeding solo with " + chosenActivity);
                    }
                }
            }
            else
            {
                // No narration for one or two people means the activity cannot be formed.
                if (!oneUnitWorks) { newNight = null; }
            }
        }
        return newNight;
    }
    /// <summary>
    /// Gives every camp unit the same activity, in plain campCharacters order with no shuffle.
    /// Wounds, low health, resignation and Rest/None moods still override it, and entries are
    /// appended after everything already in activityList.
    /// </summary>
    private void forceGroupActivity(string activityName)
    {
        Logger.Log("running forceGroupActivity()! activityName " + activityName);
        // activityOrder is rebuilt so partner searches see the whole camp; partners taken here
        // drop out of the order and are not given their own entry.
        activityOrder = new List<int>();
        for (int n = 0; n < campCharacters.Count; n++)
        {
            activityOrder.Add(campCharacters[n].uniqueID);
        }
        for (int n = 0; n < activityOrder.Count; n++)
        {
            int uniqueID = activityOrder[n];
            for (int i = 0; i < campCharacters.Count; i++)
            {
                if (campCharacters[i].uniqueID == uniqueID)
                {
                    bool skip = false;
                    LoadedCharacter unit = campCharacters[i];
                    NightActivity newNight = new NightActivity();
                    int health = unit.getHealth();
                    int energy = unit.getEnergy();
                    Logger.Log("  -- activityOrder " + n + ": checking " + unit.getName() + "'s eligibility for " + activityName);
                    // The same precedence as determineActivity: wound, then health under
                    // mustRestCutOff, then the morale-based resignation roll.
                    if (unit.stats["Wound Level"] > 0)
                    {
                        newNight.unitData = unit;
                        newNight.activity = "Wounded";
                    }
                    else if (health < mustRestCutOff * unit.stats["Health"])
                    {
                        newNight.unitData = unit;
                        newNight.activity = "Rest";
                    }
                    else
                    {
                        bool leaving = false;
                        if (unit.stats["Morale"] <= -10 && !unit.hasTag("Loyal") && Util.getRandomInt(0, 100) < 35)
                        {
                            leaving = true;
                        }

                        if (leaving)
                        {
                            newNight.unitData = unit;
                            newNight.activity = "Resign";
                            newNight.resigning = true;
                        }
                        else
                        {
                            bool restriction = false;
                            Mood mood = null;
                            if (unit.moods != null && unit.moods.Count > 0) { mood = unit.getStrongestMood(); }

                            // Only a mood allowing exactly one activity is handled: "Rest"
                            // replaces the group activity, and "None" marks the unit to be skipped
                            // even though its activity is still formed.
                            if (mood != null && mood.allowsCampActivities.Count == 1)
                            {
                                //hard-coded for moods that do not have campActivities
                                if (mood.allowsCampActivities[0] == "Rest")
                                {
                                    newNight.unitData = unit;
                                    newNight.activity = "Rest";
                                    restriction = true;
                                }
                                else if (mood.allowsCampActivities[0] == "None")
                                {
                                    skip = true;
                                }
                            }
                            if (!restriction)
                            {
                                Logger.Log("      " + unit.getName() + " is not disqualified by resignation, wound level, mood");
                                newNight = formActivity(unit, activityName, n);
                                if (newNight == null)
                                {
                                    Logger.Log("        " + unit.getName() + " is being skipped due to failure to form activity");
                                    skip = true;
                                }
                                else
                                {
                                    Logger.Log("        " + unit.getName() + " assigned activity successfully!");
                                }
                            }
                        }
                    }
                    // Units with "None" moods or a failed formActivity get no entry; every other
                    // unit is appended in order.
                    if (!skip) { activityList.Add(newNight); }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Consumes food for the current roster whenever it is called, even when hunger is ignored.
    /// Only the Hungry entry depends on ignoreHungerTonight. It is called when the last entry is
    /// handled, so an appended Hungry entry becomes the next one shown.
    /// </summary>
    private void updateFoodLevels(bool ignoreHungerTonight)
    {
        //final forced Hunger check, which can't be ignored (but narration can be sneaky and avoid triggering this)
        if (!Util.consumeFood(campCharacters, Util.currRoster) && !ignoreHungerTonight)
        {
            //generate Hunger activity
            NightActivity forceHunger = new NightActivity();
            forceHunger.activity = "Hungry";
            forceHunger.unitData = Util.formatNewUnitData();
            activityList.Add(forceHunger);
        }
        // Refreshes the food display with the roster's appetite after consumption.
        cutSceneScript.setFoodText(Util.getAppetite(campCharacters, Util.currRoster));
    }

    /// <summary>
    /// Searches activityOrder forward from activityPos for a partner, or uses the unit named by a
    /// ForceNextCampActivity tag for this activity. The chosen partner is removed from
    /// activityOrder. Callers treat uniqueID &gt; -1 as success; otherwise the blank
    /// LoadedCharacter made here is returned.
    /// </summary>
    private LoadedCharacter findActivityPartner(int activityPos, string activity, LoadedCharacter unitData, List<LoadedCharacter> campCharacters)
    {
        LoadedCharacter foundPartner = new LoadedCharacter();
        bool isValid = false;

        int foundPartnerID = -1;
        // When activityPos is already the last index, the loop below never runs and no partner is
        // returned, not even a tagged one.
        int searchPos = activityPos;

        //search activityOrder to find the partner with the HIGHEST order (not authority or level! kind of like what order you
        //rescued characters in during chapter one)
        string partnerName = "";
        if (unitData.hasTag("ForceNextCampActivity"))
        {
            Logger.Log("   ForceNextCampActivity tag detected during findActivityPartner()!");
            List<UnitTag> forceNext = unitData.getTags("ForceNextCampActivity");
            for (int n = 0; n < forceNext.Count; n++)
            {
                if (activity == forceNext[n].stringProperty)
                {
                    partnerName = forceNext[n].affectingSkillOrCharacter;
                    break;
                }
            }
        }
        // A named partner is looked up by display name; its position is located in the loop so
        // that the removal at the end takes out the right ID.
        if (partnerName != "")
        {
            foundPartnerID = getUniqueIDFromName(partnerName);
            Logger.Log("   ForceNextCampActivity tag forces activity partner " + partnerName + " with ID of " + foundPartnerID);
        }
        while (!isValid && searchPos < (activityOrder.Count - 1))
        {
            searchPos++;
            Logger.Log("   searching for an activity partner for " + unitData.getName() + " for " + activity + " at position " + searchPos + " / " + (activityOrder.Count - 1));
            // After any rejected candidate the ID is reset to -1, so the next pass takes the next
            // ID in order; a rejected tagged partner falls back to ordinary search.
            if (foundPartnerID == -1)
            {
                if (activityPos < (activityOrder.Count - 1))
                {
                    foundPartnerID = activityOrder[searchPos];
                }
                else
                {
                    foundPartnerID = -1;
                }
            }
            else
            {
                //retroactively find the order pos
                for (int n = 0; n < activityOrder.Count; n++)
                {
                    // If the tagged unit is not found in activityOrder, searchPos keeps its
                    // advanced value.
                    if (activityOrder[n] == foundPartnerID)
                    {
                        searchPos = n;
                        break;
                    }
                }
            }

            if (foundPartnerID > -1)
            {
                Logger.Log("     checking foundPartner = " + foundPartnerID);
                // A unit can never partner with itself.
                if (foundPartnerID != unitData.uniqueID)
                {
                    for (int n = 0; n < campCharacters.Count; n++)
                    {
                        if (campCharacters[n].uniqueID == foundPartnerID)
                        {
                            // Candidates under the health cutoff are passed over, unless named by
                            // a tag.
                            if (campCharacters[n].getHealth() >= (mustRestCutOff * campCharacters[n].stats["Health"]) || partnerName != "")
                            {
                                if (activity == "Talk")
                                {
                                    // For Talk, any non-Golem is accepted. A Golem is accepted
                                    // only while both sides' familiarity toward each other is
                                    // below 5.
                                    if (campCharacters[n].raceAndGender[0] != "Golem")
                                    {
                                        foundPartner = campCharacters[n];
                                        isValid = true;
                                        break;
                                    }
                                    else if (unitData.getFamiliarityValue(campCharacters[n].uniqueID) < 5 && campCharacters[n].getFamiliarityValue(unitData.uniqueID) < 5)
                                    {
                                        foundPartner = campCharacters[n];
                                        isValid = true;
                                        break;
                                    }
                                }
                                else if (doesValidActivityNarrationExist(activity, unitData, campCharacters[n]))
                                {
                                    foundPartner = campCharacters[n];
                                    isValid = true;
                                    break;
                                }
                            }

                        }
                    }
                }
                else
                {
                    Logger.Log("     nope; foundPartner is just " + unitData.getName() + "!");
                }
            }
            else
            {
                Logger.Log("   reached end of activityOrder; could not find an activity partner for " + activity + "!");
                break;
            }
            if (!isValid) { Logger.Log("   failed to confirm " + foundPartner.getName() + " as a valid activity partner!"); foundPartnerID = -1; }
        }
        if (isValid)
        {
            Logger.Log("   activity partner found for " + activity + "! " + foundPartner.getName());
            // Removing the partner keeps it from being booked twice. In the determine loops it
            // also takes away the partner's own turn. Example: order [A, B, C, D], with A at 0, B
            // rejected and C accepted, becomes [A, B, D].
            activityOrder.RemoveAt(searchPos); //so that an activity partner cannot be double-booked for their chosenActivity
        }
        else
        {
            Logger.Log("   no activity partner found for " + activity);
        }
        return foundPartner;
    }
    /// <summary>
    /// True if any narration passes Util.areNarrationReqsMet for this activity and pair; it stops
    /// at the first match.
    /// </summary>
    private bool doesValidActivityNarrationExist(string activity, LoadedCharacter unitData, LoadedCharacter unit2Data)
    {
        bool result = false;
        for (int n = 0; n < campActivityNarrations.Count; n++)
        {
            if (Util.areNarrationReqsMet(activity, campActivityNarrations[n], unitData, unit2Data))
            {
                result = true;
                break;
            }
        }
        return result;
    }
    /// <summary>
    /// Builds the conversation for a Talk, warning or Resign entry, or returns null so
    /// executeNextActivity narrates instead. A Talk gives an approach line, a topic line, and an
    /// optional reply from the partner. The warnings give an approach line and one line addressed
    /// to the player.
    /// </summary>
    private DialogueInfo createActivityDialogue(LoadedCharacter unitData, LoadedCharacter unit2Data, string activity)
    {
        Logger.Log("running createActivityDialogue()");
        DialogueInfo result = new DialogueInfo();

        if (activity == "Talk")
        {
            Logger.Log("   " + unitData.getName() + " (unit 1) and " + unit2Data.getName() + " (unit 2) performing activity type " + activity);
            Logger.Log("   " + unitData.getName() + " familiarity: " + unitData.getFamiliarityValue(unit2Data.uniqueID) + "; " + unit2Data.getName() + " familiarity: " + unit2Data.getFamiliarityValue(unitData.uniqueID));
            //choose approachType
            List<string> dialogueHadWith = unitData.getDialogueHadWith(unit2Data.uniqueID);
            string approachType = "";
            int displayFamiliarityCutOff = 4;
            // "Approach" is used until the pair has had a Greeting or unit 1's familiarity passes
            // 4. For example, familiarity 4 with no Greeting gives Approach, and familiarity 5
            // gives Approach 2.
            int unit1Familiarity = unitData.getFamiliarityValue(unit2Data.uniqueID);

            if (!Util.isStringInList(dialogueHadWith, "Greeting") && unit1Familiarity <= displayFamiliarityCutOff)
            { approachType = "Approach"; }
            else
            { approachType = "Approach 2"; }

            //confirm that at least one unit has a valid approach, or else skip this block
            bool proceed = true;
            // When only the partner has an approach of this type, the partner opens instead. The
            // units themselves are swapped, so what the talk records goes to them.
            if (!unitData.hasDialogueOfType(approachType))
            {
                if (!unit2Data.hasDialogueOfType(approachType))
                {
                    proceed = false;
                }
                else
                {
                    //swap so that unit2data goes first, unitdata second
                    LoadedCharacter firstUnit = unitData;
                    unitData = unit2Data;
                    unit2Data = firstUnit;
                }
            }

            // Topic types offered to getDialogue; Nickname is only offered once unit 1's
            // friendship reaches its nickThresh.
            if (proceed)
            {
                Logger.Log("   confirmed that unit 1 has a valid approach sentence; getting possible dialogue options");
                //get all types of dialogue, and then roll, and get any non-null response that results from the main dialogue choice/approach group of interaction
                List<string> dialoguePossibilities = new List<string>();
                dialoguePossibilities.Add("Greeting");
                dialoguePossibilities.Add("Hobby");
                dialoguePossibilities.Add("Like");
                dialoguePossibilities.Add("Background Family");
                dialoguePossibilities.Add("Background What");
                dialoguePossibilities.Add("Background Where");
                dialoguePossibilities.Add("Secret");
                dialoguePossibilities.Add("Teach");
                if (unitData.getFriendshipValue(unit2Data.uniqueID) >= unitData.nickThresh) { dialoguePossibilities.Add("Nickname"); }

                Dictionary<string, string> chosenDialogue = unitData.getDialogue(dialoguePossibilities, unit2Data, true);

                //chance to discard all the above and just do a blurb from campActivityNarrations that has been deemed a Talk narration
                int chanceOfNoDialogue = 10;
                int dialogueRoll = Util.getRandomInt(0, 100);
                bool hasNarrResult = true;
                Logger.Log("   dialogueRoll = " + dialogueRoll + ", and chanceOfNoDialogue = " + chanceOfNoDialogue);
                // About one time in ten the conversation is dropped for a Talk narration, but only
                // if this pair has one; otherwise they talk normally.
                if (dialogueRoll < chanceOfNoDialogue)
                {
                    if (Util.getNarrationPossibilities(campActivityNarrations, activity, unitData, unit2Data, false).Count > 0)
                    {
                        result = null;
                        hasNarrResult = false;
                        Logger.Log("   rolled below chanceOfNoDialogue! search for a narrated Talk blurb in CampActivities instead");
                    }
                    else { Logger.Log("   rolled below chanceOfNoDialogue, but these characters have no valid Talk narration--having them Talk normally"); }

                }
                // No dialogue of any listed type also falls back to narration.
                if (hasNarrResult && chosenDialogue == null)
                {
                    result = null;
                    hasNarrResult = false;
                    Logger.Log("   chosenDialogue is null! search for a narrated Talk blurb in CampActivities instead");
                }

                if (hasNarrResult)
                {
                    //get approach using that dialogue filter such that we know the player sees that second approach to check the options for
                    Dictionary<string, string> chosenApproach = unitData.getDialogue(new List<string> { approachType }, unit2Data);
                    // The approach line opens the dialogue, with unit 1 on the right, and the
                    // chosen topic line becomes the first branch.
                    result.dialogue = Util.convertDictionaryToDialogue(unitData, chosenApproach, unit2Data, "right", "unit1");
                    result.triggererData = unitData; result.secondaryCharData = unit2Data;
                    chosenDialogue.TryGetValue("resp", out string promptsResponse);
                    bool needsOptions = true;
                    // A "resp" key names the type of the partner's reply. When present, the topic
                    // line is built without options, and the reply from unit 2 becomes a second
                    // branch on the left.
                    if (promptsResponse != null) { needsOptions = false; }
                    Logger.Log("   -- approach dialogue created; now creating the initial line from " + chosenDialogue["id"] + "!");
                    DialogueBranch newLine = Util.convertDictionaryToDialogueBranch(unitData, chosenDialogue, unit2Data, "right", needsOptions, true, true);
                    DialogueBranch newResponse = new DialogueBranch();
                    if (promptsResponse != null)
                    {
                        Logger.Log("   detected promptsResponse of " + promptsResponse + "!");
                        if (unit2Data != null)
                        {
                            Dictionary<string, string> chosenResponse = unit2Data.getDialogue(new List<string> { promptsResponse }, unitData);
                            Logger.Log("   unit2Data isn't null -- chosenResponse = " + chosenResponse["txt"] + "!");
                            Logger.Log("   -- now creating the response line from " + chosenResponse["id"] + "!");
                            newResponse = Util.convertDictionaryToDialogueBranch(unit2Data, chosenResponse, unitData, "left", true, true, true);
                            //then, generate new dialogue for unit2 if needed
                            unit2Data.updateDialogue(charGenerator.regenerateDialogue(chosenResponse["id"], promptsResponse, unit2Data, false));
                        }
                    }

                    string chosenDialogueType = chosenDialogue["type"];
                    // Records that unit 1 has had this dialogue type with unit 2. Greeting also
                    // records it for unit 2 and gives both units a "met" memory.
                    unitData.addDialogueHadWith(unit2Data.uniqueID, chosenDialogueType);
                    if (chosenDialogueType == "Nickname")
                    {
                        result.topic = "the matter of their friendship";
                        //add struct entry: unitData gave unit2Data an appropriate nickname on this day! you are now: E.G. "Magick-Hands"
                        string fullNickname = Util.pickFromAmongStrings(unit2Data.getNicknamePossibilities());
                        // The nickname is picked from unit 2's possibilities and stored on unit 1
                        // under unit 2's uniqueID, with memories for both units.
                        unitData.nicknames.Add(unit2Data.uniqueID, fullNickname);
                        unitData.addMemory("nicknamed", Util.currScene, unit2Data.getName(), unit2Data.uniqueID, "positive");
                        unit2Data.addMemory("received nickname", Util.currScene, unitData.getName(), unitData.uniqueID, "positive");
                    }
                    else if (chosenDialogueType == "Teach") { result.topic = "the possibility of death"; }
                    else if (chosenDialogueType == "Secret") { result.topic = "something personal"; }
                    else if (chosenDialogueType == "Hobby") { result.topic = "favored pastimes"; }
                    else if (chosenDialogueType == "Like") { result.topic = "things they like"; }
                    else if (chosenDialogueType == "Greeting") { result.topic = "meeting each other"; unit2Data.addDialogueHadWith(unitData.uniqueID, chosenDialogueType); unitData.addMemory("met", Util.currScene, unit2Data.getName(), unit2Data.uniqueID, "positive"); unit2Data.addMemory("met", Util.currScene, unitData.getName(), unitData.uniqueID, "positive"); }
                    else if (chosenDialogueType.Contains("Background ")) { result.topic = "the past"; }

                    // Branches with null text are left out, so a conversation may consist of only
                    // the approach line.
                    if (newLine.text != null) { result.dialogue.branches.Add(newLine); Logger.Log("   adding branch 1:" + newLine.text); }
                    if (newResponse.text != null) { result.dialogue.branches.Add(newResponse); Logger.Log("   adding branch 2:" + newResponse.text); }
                }
            }
            else
            {
                Logger.Log("   ERROR: no one has a valid approach sentence!");
                result = null;
            }
        }
        else if (activity == "HungerWarn" || activity == "WeaponWarn" || activity == "Resign")
        {
            //make it a solo activity, but the only option is to go "Rest assured" with respect to weapons
            Logger.Log("   generating dialogue for " + activity + " activity directly addressing the player! unit1 is " + unitData.getName());
            // The player is represented by a blank LoadedCharacter named "you" with category
            // "Player", so narration lookup and text processing have a second unit.
            unit2Data = new LoadedCharacter();
            unit2Data.charName = new List<string> { "you", "" };
            unit2Data.category = "Player";
            Dictionary<string, string> chosenDialogue = Util.pickActivityNarration(campActivityNarrations, activity, unitData, unit2Data, true);
            List<Dictionary<string, string>> genDialogue = new List<Dictionary<string, string>>();
            genDialogue.Add(Util.cloneDictionaryStringString(chosenDialogue));
            // The first element of tic and laugh is used here, unlike the narration path.
            chosenDialogue = Util.processGeneratedDialogue(genDialogue, unitData.charName, unitData.raceAndGender, unitData.tic[0],unitData.laugh[0], unitData.lifeSkill, unitData.thingsLiked, 0, false,false)[0];
            if (chosenDialogue != null)
            {
                DialogueBranch newLine = new DialogueBranch();
                DialogueBranch newResponse = new DialogueBranch();
                result.topic = "direct address to player";
                result.triggererData = unitData; result.secondaryCharData = unit2Data;
                Dictionary<string, string> chosenApproach = unitData.getDialogue(new List<string> { "Approach" }, unit2Data);
                result.dialogue = Util.convertDictionaryToDialogue(unitData, chosenApproach, unit2Data, "right", "unit1");
                newLine = Util.convertDictionaryToDialogueBranch(unitData, chosenDialogue, unit2Data, "right", true, true, false);
                // Without text for the player-facing line, the whole dialogue is dropped and the
                // entry is narrated instead.
                if (newLine.text != null) 
                { 
                    result.dialogue.branches.Add(newLine);
                    Logger.Log("   now have " + result.dialogue.branches.Count + " branches of dialogue for direct address to player!");
                } 
                else { Logger.Log("   ERROR: branch text for " + activity + " dialogue is null for some reason!"); result = null; }
            }
            else
            {
                Logger.Log("   ERROR: could not find " + activity + " dialogue for some reason!");
                result = null;
            }
        }
        else
        {
            Logger.Log("   ERROR: not even a Talk or direct-address-to-player activity!");
            result = null;
        }

        return result;
    }
    /// <summary>
    /// Converts every template whose "loadID" matches, adds each to loadedCharacters, and returns
    /// the uniqueID of the last one converted, or -1 when none matched.
    /// </summary>
    public int createBlankUnit(string loadID, int forPlayer)
    {
        int result = -1;
        foreach (Dictionary<string, string> unit in unitLibrary)
        {
            unit.TryGetValue("loadID", out string _loadID);
            if (_loadID != null && _loadID == loadID)
            {
                LoadedCharacter lc = Util.convertTemplateToUnit(unit);
                result = lc.uniqueID;
                loadedCharacters.Add(lc);
            }
        }
        return result;
    }
    /// <summary>
    /// Unit 1 faces right; unit 2 faces left and is shifted 20 on x. An empty or null expression
    /// uses the unit's default, and a unit without a portrait shows nothing.
    /// </summary>
    public void addActivityPortrait(LoadedCharacter unitData, int unit1Or2, string facialExpression)
    {
        //turn the loadedCharacter into a player portrait, roughly, then call addPortrait()
        string charFacing = "right";
        if (unit1Or2 == 2) { charFacing = "left"; }

        string expression = unitData.defaultFacialExpression;
        if (facialExpression != null && facialExpression != "") { expression = facialExpression; }

        if (unitData.portrait != null)
        {
            int plusX = 0;
            if (charFacing == "left") { plusX = 20; }
            dialogueMenuScript.addPortrait(unitData.portrait, expression, unitData.getName(), charFacing, "Blue",plusX,0);
        }
    }
    /// <summary>
    /// Uses the bar built into the unit's portrait when one is on screen. Otherwise it loads the
    /// prefab, parents it to dialogueCanvas, and places it 150 to one side of the portrait's
    /// anchored position, the side chosen by the sign of the transform's rotation y. Without a
    /// portrait it is placed at (150, 40).
    /// </summary>
    private void createHealthBar(int maxHealth, int startHealth, int endHealth, string charName)
    {
        Logger.Log("running createHealthBar() in Nighttime; charName = " + charName + ", startHealth = " + startHealth + ", endHealth = " + endHealth);
        PortraitScript portrait = dialogueMenuScript.getPortrait(charName);
        if (portrait != null) { portrait.activateBar("Health", maxHealth, startHealth, endHealth); }
        else
        {
            GameObject healthBar = Instantiate(Resources.Load("UI Objects/Bars/HealthBar"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
            RectTransform charPos = dialogueMenuScript.getPortraitTransform(charName);
            Vector2 screenPosition = new Vector2(150, 40);
            if (charPos != null)
            {
                if (charPos.rotation.y < 0) { screenPosition = new Vector2(charPos.anchoredPosition.x + 150, charPos.anchoredPosition.y + 20); }
                else { screenPosition = new Vector2(charPos.anchoredPosition.x - 150, charPos.anchoredPosition.y + 20); }
            }
            healthBar.transform.SetParent(dialogueCanvas.transform, false);
            healthBar.transform.position = screenPosition;
            healthBar.GetComponent<AnimBarScript>().passData(maxHealth, startHealth, endHealth, 0, true, null, charPos, 3, true);
        }
    }
    /// <summary>
    /// Same placement as the health bar, with (150, 30) as the position used when there is no
    /// portrait.
    /// </summary>
    private void createEnergyBar(int maxEnergy, int startEnergy, int endEnergy, string charName)
    {
        Logger.Log("running createEnergyBar() in Nighttime; charName = " + charName + ", startEnergy = " + startEnergy + ", endEnergy = " + endEnergy);
        PortraitScript portrait = dialogueMenuScript.getPortrait(charName);
        if (portrait != null) { portrait.activateBar("Energy", maxEnergy, startEnergy, endEnergy); }
        else
        {
            GameObject energyBar = Instantiate(Resources.Load("UI Objects/Bars/EnergyBar"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
            RectTransform charPos = dialogueMenuScript.getPortraitTransform(charName);
            Vector2 screenPosition = new Vector2(150, 30);
            if (charPos != null)
            {
                if (charPos.rotation.y < 0) { screenPosition = new Vector2(charPos.anchoredPosition.x + 150, charPos.anchoredPosition.y + 20); }
                else { screenPosition = new Vector2(charPos.anchoredPosition.x - 150, charPos.anchoredPosition.y + 20); }
            }
            energyBar.transform.SetParent(dialogueCanvas.transform, false);
            energyBar.transform.position = screenPosition;
            energyBar.GetComponent<AnimBarScript>().passData(maxEnergy, startEnergy, endEnergy, 0, true, null, charPos, 3, true);
        }
    }
    private void createMoraleBar(int maxMorale, int startMorale, int endMorale, string charName)
    {
        Logger.Log("running createMoraleBar() in Nighttime; charName = " + charName + ", startMorale = " + startMorale + ", endMorale = " + endMorale);
        // Morale can go below zero, so everything is shifted by 10 to start the bar at 0: with max
        // 10, morale -4 shows as 6 of 20 and morale 3 as 13 of 20.
        maxMorale += 10; startMorale += 10; endMorale += 10; //eg, -10 morale is a thing
        PortraitScript portrait = dialogueMenuScript.getPortrait(charName);
        if (portrait != null) { portrait.activateBar("Morale", maxMorale, startMorale, endMorale); }
        else
        {
            GameObject moraleBar = Instantiate(Resources.Load("UI Objects/Bars/MoraleBar"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
            RectTransform charPos = dialogueMenuScript.getPortraitTransform(charName);
            Vector2 screenPosition = new Vector2(150, 20);
            if (charPos != null)
            {
                // Morale and experience bars are offset 140 on one side but 640 on the other,
                // unlike the 150 used for health and energy.
                if (charPos.rotation.y < 0) { screenPosition = new Vector2(charPos.anchoredPosition.x + 140, charPos.anchoredPosition.y + 20); }
                else { screenPosition = new Vector2(charPos.anchoredPosition.x - 640, charPos.anchoredPosition.y + 20); }
                Logger.Log("   calculated screenPosition for " + charName + "'s portrait at " + screenPosition.x + " , " + screenPosition.y);
            }
            else { Logger.Log("   ERROR: could not find portraitTransform for " + charName + "'s portrait"); }
            Logger.Log("   final screenPosition for exp bar: " + screenPosition.x + " , " + screenPosition.y);
            moraleBar.transform.SetParent(dialogueCanvas.transform, false);
            moraleBar.transform.position = screenPosition;
            moraleBar.GetComponent<AnimBarScript>().passData(maxMorale, startMorale, endMorale, 0, true, null, charPos, 3, true);
        }
    }
    /// <summary>
    /// Same as the morale bar's placement, with the unit's getExpToLevel value as the bar's maximum
    /// and no shift.
    /// </summary>
    private void createExpBar(int expToLevel, int startExp, int endExp, string charName)
    {
        Logger.Log("running createExpBar() in Nighttime; charName = " + charName + ", startExp = " + startExp + ", endExp = " + endExp);
        PortraitScript portrait = dialogueMenuScript.getPortrait(charName);
        if (portrait != null) { portrait.activateBar("Experience", expToLevel, startExp, endExp); }
        else
        {
            GameObject expBar = Instantiate(Resources.Load("UI Objects/Bars/ExpBar"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
            RectTransform charPos = dialogueMenuScript.getPortraitTransform(charName);
            Vector2 screenPosition = new Vector2(150, 20);
            if (charPos != null)
            {
                if (charPos.rotation.y < 0) { screenPosition = new Vector2(charPos.anchoredPosition.x + 140, charPos.anchoredPosition.y + 20); }
                else { screenPosition = new Vector2(charPos.anchoredPosition.x - 640, charPos.anchoredPosition.y + 20); }
                Logger.Log("   calculated screenPosition for " + charName + "'s portrait at " + screenPosition.x + " , " + screenPosition.y);
            }
            else { Logger.Log("   ERROR: could not find portraitTransform for " + charName + "'s portrait"); }
            Logger.Log("   final screenPosition for exp bar: " + screenPosition.x + " , " + screenPosition.y);
            expBar.transform.SetParent(dialogueCanvas.transform, false);
            expBar.transform.position = screenPosition;
            expBar.GetComponent<AnimBarScript>().passData(expToLevel, startExp, endExp, 0, true, null, charPos, 3, true);
        }
    }

    //Scriptable
    /// <summary>
    /// default for color is Blue
    /// </summary>
    public void addPortrait(string charName, string portraitName, string facing, string color, string facialExpression, int plusY, int plusX)
    {
        // Ignored outside a conversation. "default" is turned into Blue before the portrait is
        // added.
        if (dialogueActive)
        {
            PortraitValues pv = new PortraitValues();
            pv.pName = charName;
            if (color == "default") { color = "Blue"; }
            dialogueMenuScript.addPortrait(pv, facialExpression, portraitName, facing, color, plusY, plusX);
        }
    }
    /// <summary>
    /// Returns the unit's color field unchanged.
    /// </summary>
    public string getUnitColor(LoadedCharacter unitData)
    {
        return unitData.color;
    }

    /// <summary>
    /// default for forceExpression is null, default for forcePortraitName is null
    /// </summary>
    public void addSpeakerPortrait(string facing, string forceExpression, string forcePortraitName)
    {
        // Ignored outside a conversation. The speaker is whoever speakerText currently names,
        // looked up in loadedCharacters. A unit not found, whose name is "None", only logs, and a
        // unit without a portrait shows nothing.
        Logger.Log("running addSpeakerPortrait() in Nighttime; dialogueActive = " + dialogueActive);
        if (dialogueActive)
        {
            string charName = dialogueMenuScript.speakerText.text;
            Logger.Log("   charName = " + charName + " , facing = " + facing + " , forcePortraitName = " + forcePortraitName);
            LoadedCharacter unit = getUnitDataFromName(charName);
            string expression = unit.defaultFacialExpression;
            if (forceExpression != null && forceExpression != "") { expression = forceExpression; }
            string portrait = charName; if (forcePortraitName != null && forcePortraitName != "") { portrait = forcePortraitName; }
            if (unit.getName() != "None")
            {
                if (unit.portrait != null)
                {
                    dialogueMenuScript.addPortrait(unit.portrait, expression, portrait, facing, "Blue",0,0);
                }
            }
            else { Logger.Log("   ERROR: couldn't find data for character " + charName + "!"); }
        }
    }
    public void clearPortraits()
    {
        // Clears portraits only while a conversation is active.
        if (dialogueActive)
        {
            dialogueMenuScript.clearPortraits();
        }
    }
    /// <summary>
    /// Called when a conversation ends. A resigning unit is removed from roster -1 and from
    /// campCharacters; the list is walked backward so RemoveAt does not skip items. activityPos
    /// then advances and the night continues.
    /// </summary>
    public void endConv()
    {
        Logger.Log("   running endConv() in Nighttime");
        //internal end conv
        if (activityPos < activityList.Count)
        {
            if (activityList[activityPos].resigning)
            {
                Logger.Log("!!!!!!!! " + activityList[activityPos].unitData.getName() + " is resigning! removing from rosters and campCharacters");
                Util.removeFromRoster(-1, activityList[activityPos].unitData.uniqueID);
                for (int n = campCharacters.Count - 1; n >= 0; n--)
                {
                    if (campCharacters[n].uniqueID == activityList[activityPos].unitData.uniqueID)
                    {
                        campCharacters.RemoveAt(n);
                    }
                }
            }

            activityPos++;
        }
        else { Logger.Log("ERROR: no longer even performing an activity!"); }
        dialogueActive = false;
        // Runs even after the error branch, in which case it ends the night if activityPos is past
        // the list.
        executeNextActivity();
    }
    /// <summary>
    /// Starts the first loaded conversation with this convID. Unlike activity dialogues, no unit
    /// data is attached. An unknown convID does nothing.
    /// </summary>
    public void loadConv(string convID)
    {
        for (int n = 0; n < loadedDialogue.Count; n++)
        {
            if (loadedDialogue[n].convID == convID)
            {
                DialogueInfo newDialogueInfo = new DialogueInfo();
                newDialogueInfo.dialogue = loadedDialogue[n];
                newDialogueInfo.sceneName = Util.currScene;
                dialogueActive = true;
                dialogueMenuScript.startDialogue(newDialogueInfo);
                break;
            }
        }
    }
    public void setMoney(string operation)
    {
        // Applies an operation string such as "+:5" directly to Util.aura, without the
        // cutSceneScript call used by the narration path.
        Util.aura = Util.operate(operation, Util.aura);
    }
    public void setFood(string operation)
    {
        // Applies the operation string directly to Util.food.
        Util.food = Util.operate(operation, Util.food);
    }

    //if scaleAgainstLvl is a value of -1 or lower, scaling is ignored
    public void giveExperience(string name, int amount, int scaleAgainstLvl)
    {
        // A name that is not found is ignored. Experience is scaled against scaleAgainstLvl from
        // the unit's Level and PromotionLevels only when that value is 0 or more.
        Logger.Log("running giveExperience() in Nighttime; on char " + name);
        LoadedCharacter unit = getUnitDataFromName(name);
        if (unit.category != "Not Found")
        {
            if (scaleAgainstLvl > -1)
            {
                amount = Util.scaleExp(amount, unit.stats["Level"], unit.stats["PromotionLevels"], scaleAgainstLvl);
            }
            gainExp(unit, amount);
        }
    }
    public void giveItem(string charName, string itemName, string materials, int quality, bool autoEquip)
    {
        Logger.Log("running giveItem() in Nighttime");
        // A non-numeric charName means a unit: the item goes into that unit's inventory, and is
        // equipped if autoEquip is set. Items whose name contains "ERROR" are rejected only on
        // this path.
        if (!Util.isStringANumber(charName))
        {
            Logger.Log("   giving " + itemName + " to " + charName);
            LoadedCharacter C = getUnitDataFromName(charName);
            if (C.category != "Not Found")
            {
                Item newItem = ItemGen.generateItem(itemName, materials, quality, null);
                if (newItem != null && !newItem.itemName.Contains("ERROR"))
                {
                    C.inventory.Add(newItem);
                    if (autoEquip)
                    {
                        C.equip(newItem.itemID, false);
                    }
                }
            }
        }
        else
        {
            //add to reserve supply of roster
            int roster = -1; Int32.TryParse(charName, out roster);
            // A numeric charName is a roster number, and the item goes into that roster's reserve
            // in commonInventories. An unknown roster adds nothing.
            Logger.Log("   giving " + itemName + " to roster " + roster + "'s reserve supplies!");
            List<Item> invent = null; commonInventories.TryGetValue(roster, out invent);
            if (invent != null)
            {
                Item newItem = ItemGen.generateItem(itemName, materials, quality, null);
                if (newItem != null)
                {
                    invent.Add(newItem);
                    commonInventories[roster] = invent;
                }
            }
        }
    }
    public int getStat(string name, string stat)
    {
        int result = 0;
        LoadedCharacter loadChar = getUnitDataFromName(name);
        // Army and coordinates come from fields, with coords ordered Y, X, Elev. A "BASE " prefix
        // reads baseStats, and anything else reads stats. A missing name or stat gives 0.
        if (stat == "Army") { result = loadChar.unitArmy; }
        else if (stat == "Y Coord") { result = loadChar.coords[0]; }
        else if (stat == "X Coord") { result = loadChar.coords[1]; }
        else if (stat == "Elev") { result = loadChar.coords[2]; }
        else if (stat.Contains("BASE "))
        {
            stat = stat.Replace("BASE ", "");
            if (loadChar.baseStats != null && loadChar.baseStats.ContainsKey(stat)) { result = loadChar.baseStats[stat]; }
        }
        else
        {
            if (loadChar.stats != null && loadChar.stats.ContainsKey(stat)) { result = loadChar.stats[stat]; }
        }
        return result;
    }
    public string getStringStat(string name, string stat)
    {
        Logger.Log("running getStringStatFromChar(); name = " + name + ", stat = " + stat);
        string result = "";
        LoadedCharacter loadChar = getUnitDataFromName(name);
        // A few names read string fields; any other stat goes through getStat and is returned as
        // text.
        if (stat == "Facing") { result = loadChar.facing; }
        else if (stat == "Name") { result = loadChar.getName(); }
        else if (stat == "Class") { result = loadChar.charClass; }
        else if (stat == "Base Class") { result = loadChar.baseClass; }
        else if (stat == "Race") { result = loadChar.raceAndGender[0]; }
        else if (stat == "Sex") { result = loadChar.raceAndGender[1]; }
        else if (stat == "Sexual Preference") { result = loadChar.raceAndGender[2]; }
        else if (stat == "Move Type") { result = loadChar.moveType; }
        else if (stat == "Default Move Type") { result = loadChar.defaultMoveType; }
        else if (stat == "Default Expression") { result = loadChar.defaultFacialExpression; }
        else { result = getStat(name, stat).ToString(); }
        return result;
    }

    //run script blocks from outside the dialogue box for Nighttime specifically
    public bool runScripts(List<string> scriptNames, DialogueInfo newScriptInfo)
    {
        Logger.Log("running runScripts() in Nighttime; scriptNames.Count = " + scriptNames.Count);
        bool result = false;
        // Scene name and turn counters are overwritten on the caller's DialogueInfo, which is then
        // shared by every script queued here.
        newScriptInfo.sceneName = "Nighttime";
        newScriptInfo.moveTurn = 0; newScriptInfo.absoluteTurn = 0; newScriptInfo.roundsPassed = 0;
        foreach (string scriptName in scriptNames)
        {
            Logger.Log("   looking for script " + scriptName + " within all " + loadedScripts.Count + " loadedScripts");
            foreach (Script s in loadedScripts)
            {
                Logger.Log("   checking " + scriptName + " against " + s.scriptName);
                // Each requested name queues the first script with that name.
                // ActionRunner.executeAll runs once, after all are queued, and only if at least
                // one name matched.
                if (s.scriptName == scriptName)
                {
                    Logger.Log("   match found!!! queueing up script actions in ActionRunner");
                    ActionRunner.interruptQueue(s.actions, newScriptInfo);
                    result = true;
                    break;
                }
            }
        }
        if (result)
        {
            ActionRunner.executeAll(loadedCharacters);
        }
        return result;
    }

    //other specific functions not tied to text commands (but may be invoked with them), such as execute code blocks
    public void addToRoster(string loadID, int toRoster)
    {
        // An existing unit is found by loadID, or failing that by name, and added to the roster.
        // Otherwise a unit is created from a matching template; if no template matches, nothing
        // happens.
        LoadedCharacter character = getUnitDataFromLoadID(loadID);
        if (character.category != "Not Found")
        {
            Util.addToRoster(toRoster, character.uniqueID);
        }
        else
        {
            int id = createBlankUnit(loadID, 0);
            if (id > -1)
            {
                Util.addToRoster(toRoster, id);
            }
        }
    }
    public void removeFromRoster(string loadID, int fromRoster)
    {
        // A unit that is not found is ignored.
        LoadedCharacter character = getUnitDataFromLoadID(loadID);
        if (character.category != "Not Found")
        {
            Util.removeFromRoster(fromRoster, character.uniqueID);
        }
    }
    public void transferBetweenRosters(string loadID, int fromRoster, int toRoster)
    {
        // Removes then adds by uniqueID; a unit that is not found is ignored.
        LoadedCharacter character = getUnitDataFromLoadID(loadID);
        if (character.category != "Not Found")
        {
            Util.removeFromRoster(fromRoster, character.uniqueID);
            Util.addToRoster(toRoster, character.uniqueID);
        }
    }
    /// <summary>
    /// Present means found among characters, at Wound Level below 1, and listed in the current
    /// roster, so a wounded unit counts as absent.
    /// </summary>
    public bool isUnitPresent(string name)
    {
        Logger.Log("running isUnitPresent() in Nighttime; name = " + name);
        LoadedCharacter character = new LoadedCharacter();
        bool present = false;
        //find in loadedCharacters and where its uniqueID fits
        character = getUnitDataFromName(name);
        if(character.category != "Not Found" && character.stats["Wound Level"] < 1)
        {
            Logger.Log("   found " + name + " in loadedCharacters, and unwounded!");
            //then check the current roster
            if (Util.isIntInList(Util.getRoster(Util.currRoster), character.uniqueID))
            {
                Logger.Log("   " + name + " is in the current roster as well");
                present = true;
            }
        }
        return present;
    }
    public bool doesUnitHaveItem(string charName, string itemName, bool mustBeEquipped)
    {
        Logger.Log("running doesUnitHaveItem() in Nighttime; charName = " + charName + "; itemName = " + itemName + "; mustBeEquipped = " + mustBeEquipped);
        bool present = false;
        // A numeric charName is treated as an army number, and any loaded unit in that army with
        // the item counts. mustBeEquipped additionally requires the named item to be equipped.
        if(!Util.isStringANumber(charName))
        {
            LoadedCharacter character = new LoadedCharacter();

            //find in loadedCharacters and where its uniqueID fits
            character = getUnitDataFromName(charName);
            if(character.category != "Not Found")
            {
                Logger.Log("   found " + charName + " in loadedCharacters");
                if (character.hasItemOfName(itemName))
                {
                    if (!mustBeEquipped) { present = true; }
                    else
                    {
                        if (character.isNamedItemEquipped(itemName))
                        {
                            present = true;
                        }
                    }
                }
            }
        }
        else
        {
            int unitArmy = -1; Int32.TryParse(charName, out unitArmy);
            for(int n = 0; n < loadedCharacters.Count; n++)
            {
                if(loadedCharacters[n].unitArmy == unitArmy)
                {
                    if (loadedCharacters[n].hasItemOfName(itemName))
                    {
                        if (!mustBeEquipped) { present = true; break; }
                        else
                        {
                            if (loadedCharacters[n].isNamedItemEquipped(itemName))
                            {
                                present = true;
                                break;
                            }
                        }
                    }
                }
            }
        }
        return present;
    }

    /// <summary>
    /// Searches from the end, so the last-loaded match wins, and only among units of category
    /// "character". If nothing matches, the loadID is tried as a name.
    /// </summary>
    public LoadedCharacter getUnitDataFromLoadID(string loadID)
    {
        Logger.Log("running getUnitDataFromLoadID(); loadID = " + loadID);
        LoadedCharacter units = new LoadedCharacter();
        units.category = "Not Found";
        for (int n = loadedCharacters.Count - 1; n >= 0; n--)
        {
            if (loadedCharacters[n].category == "character")
            {
                if (loadedCharacters[n].loadID == loadID)
                {
                    units = loadedCharacters[n];
                    break;
                }
            }
        }
        if (units.category == "Not Found")
        {
            units = getUnitDataFromName(loadID);
        }
        return units;
    }
    private LoadedCharacter getUnitDataFromName(string name)
    {
        Logger.Log("running getUnitDataFromName(); name = " + name);
        LoadedCharacter units = new LoadedCharacter();
        units.category = "Not Found";
        // "ID[12]" style references match scriptID across every category. A reference that does
        // not parse to a number of 0 or more finds nothing.
        if (name.Contains("ID[")) //ID referencing (for object of MOVE, etc.)
        {
            Logger.Log("   name is a script ID reference!");
            string idString = name.Replace("ID[", "");
            idString = idString.Replace("]", "");
            int charID = -1;
            Int32.TryParse(idString, out charID);
            if (charID > -1)
            {
                Logger.Log("   searching for unit with scriptID " + charID);
                for (int n = loadedCharacters.Count - 1; n >= 0; n--)
                {
                    if (loadedCharacters[n].scriptID == charID)
                    {
                        Logger.Log("   found match: " + loadedCharacters[n].getName() + " the " + loadedCharacters[n].charClass);
                        units = loadedCharacters[n];
                        break;
                    }
                }
            }
            else
            {
                Logger.Log("ERROR: unable to parse idString " + idString + " into int form");
            }
        }
        else
        {
            // Plain names match getName() only among units of category "character", searching from
            // the end. Failure returns a blank unit with category "Not Found", which callers check
            // for.
            for (int n = loadedCharacters.Count - 1; n >= 0; n--)
            {
                
                if (loadedCharacters[n].category == "character")
                {
                    if(loadedCharacters[n].getName() == name)
                    {
                        units = loadedCharacters[n];
                        break;
                    }
                }
            }
        }
        return units;
    }
    private int getUniqueIDFromName(string name)
    {
        // Returns the uniqueID of the blank "Not Found" unit when the name is unknown, so callers
        // get no separate not-found signal.
        LoadedCharacter loadedCharacter = getUnitDataFromName(name);
        return loadedCharacter.uniqueID;
    }
    //used external
    public void cancelButton()
    {
        // During a conversation the click is passed to dialogueMenuScript.clickedMenu; the log
        // lines first read activityDialogue and currDialogue.
        if (dialogueActive)
        {
            Logger.Log("running cancelButton() with dialogueActive == true");
            Logger.Log("   activityDialogue = " + activityDialogue);
            Logger.Log("   activityDialogue.dialogue = " + activityDialogue.dialogue);
            Logger.Log("   dialogueMenuScript.currDialogue = " + dialogueMenuScript.currDialogue);
            Logger.Log("   dialogueMenuScript.currDialogue.dialogue = " + dialogueMenuScript.currDialogue.dialogue);
            dialogueMenuScript.clickedMenu();
        }
        else
        {
            // Outside a conversation the button advances the night like a next click.
            executeNextActivity();
        }
    }
}
