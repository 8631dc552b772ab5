// Stands in for the game's scenes (engine assets, not written): each scene's name and the scripts of its root objects.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene table: scene name to the root scripts that the scripts show belong to it. Loading a
/// scene (UnityEngine.Host.LoadScene) puts each on an object of its own and fills their
/// serialized fields with placeholders; the other scene objects come in through those fields.
/// </summary>
public static class Scenes
{
    /// <summary>Puts the table into Host.Scenes (Host.Reset clears it).</summary>
    public static void Register()
    {
        // TitleScreenScript: "Script that runs on Title Screen"; ControllerScript, CutSceneScript
        // and CampaignEditor go back to "Title Screen" when a campaign or editing ends.
        // SoundManager: TitleScreenScript.Start calls SoundManager.player unguarded, where the
        // other scenes' scripts guard it "in case scene is directly loaded w/o base game"; its
        // Awake keeps the first one with DontDestroyOnLoad.
        // SteamManager: keeps itself with DontDestroyOnLoad; the title screen's
        // DownloadCampaignScreenScript and CampaignEditor use SteamManager.manager unguarded.
        // EventSystem: the demo's e-mail sign-up (EmailSignUpScript) moves the focus between its
        // input fields, which take the typing, as a UI canvas does through the scene's EventSystem.
        Host.Scenes["Title Screen"] = new Type[] { typeof(SoundManager), typeof(SteamManager), typeof(TitleScreenScript), typeof(TitleScreenMenus), typeof(UnityEngine.EventSystems.EventSystem) };

        // TitleScreenScript.goToCampaignEditor loads it; the map, cut scene and character
        // editors (MapEditorScript.ScenePromptsAndUpdate.cs, CutSceneEditorScript,
        // CreateCharacterScript) return to it.
        // ItemEditorScript, SkillEditorScript: the campaign editor's own item and skill editor
        // windows (CampaignEditor.itemEditorCG/skillEditorCG); ItemMenuScript and SubMenuScript,
        // used in the other editors too, call them only when set ("if (itemEditorScript != null)").
        // ReferenceScreenScript: no script refers to it, so it is a scene object of its own; its
        // topics (Action, Reply, Trigger, Condition, Usability Type, Element, AfterAttack...) are
        // those written in the campaign editor's dialogue, item and skill editors.
        // CampaignEditorContent: the slot buttons' slotType and num (see there).
        // EventSystem (here and in the three editors below): a UI scene's input; a focused input
        // field takes the typing through it (campaignNameField.ActivateInputField, ...).
        Host.Scenes["Campaign Editor"] = new Type[] { typeof(CampaignEditor), typeof(ItemEditorScript), typeof(SkillEditorScript), typeof(TestCampaignScript), typeof(ReferenceScreenScript), typeof(ReferenceScreenClosed), typeof(CampaignEditorContent), typeof(UnityEngine.EventSystems.EventSystem) };

        // TestCampaignScript (here, in "MapEditor" and in "Cut Scene Editor"): each editor's own
        // test window (testCampaignScript.openTestingWindow), a window of the scene with its scene
        // list (scenesWindow) and pickers.
        // CampaignEditor opens a battle scene's map (sceneTypes "Battle") and newMap() here;
        // MapEditorScript.ScenePromptsAndUpdate.cs leaves it for "Campaign Editor".
        // MapEditorSceneContent: the light animation picker's options (see there).
        // ArmiesEditorContent: the armies window's six army modules (see there).
        Host.Scenes["MapEditor"] = new Type[] { typeof(MapEditorScript), typeof(MapEditorSceneContent), typeof(TestCampaignScript), typeof(ArmiesEditorContent), typeof(UnityEngine.EventSystems.EventSystem) };

        // CampaignEditor opens a "Cut Scene" scene and newCutScene() here; CutSceneEditorScript
        // leaves it for "Campaign Editor".
        // CutSceneScript: the editor previews and loads its scenes through cutSceneScript
        // (passData, newScene, shareData) unguarded; the preview is a cut scene with the cut
        // scene's content (CutSceneContent), which CutSceneEditorPreview sets up as the editor's
        // copy (see there). CutSceneScript starts before the editor: the editor's Start opens
        // its scene through cutSceneScript.newScene and shares its narration list (openScene), or
        // hands it a new scene (passData), which CutSceneScript.Start would load over.
        Host.Scenes["Cut Scene Editor"] = new Type[] { typeof(CutSceneScript), typeof(CutSceneEditorScript), typeof(TestCampaignScript), typeof(CutSceneContent), typeof(CutSceneEditorPreview), typeof(UnityEngine.EventSystems.EventSystem) };

        // CampaignEditor.newCharacter() and the character buttons load it; CreateCharacterScript
        // leaves it for "Campaign Editor".
        // CharacterCreatorContent: the creator's windows as the scene starts them (see there).
        Host.Scenes["Character Creator"] = new Type[] { typeof(CreateCharacterScript), typeof(CharacterCreatorContent), typeof(UnityEngine.EventSystems.EventSystem) };

        // LoadLevel.getSceneType answers "Battle" for maptype Battle, Single Player and
        // Multiplayer; FaderScript.newScene and TestCampaignScript load that name.
        // ControllerScript runs the battle: it instantiates the "Battlefield" prefab, ends a
        // battle for the next scene (ControllerScript.LevelLoadAndDeployment.cs: newScene) and
        // is the navigator's controllerScript.
        Host.Scenes["Battle"] = new Type[] { typeof(ControllerScript), typeof(BattleSceneContent) };

        // LoadLevel.getSceneType answers "Cut Scene" for any other maptype; CutSceneScript runs
        // the scene's actions and ends a campaign for "Title Screen".
        // CutSceneContent: the scene's menus and option pickers (see there).
        // EventSystem: the scene's UI input; the console (CutSceneScript: "~" shows consoleScript)
        // takes typed text in its input field once ActivateInputField has it selected.
        Host.Scenes["Cut Scene"] = new Type[] { typeof(CutSceneScript), typeof(CutSceneContent), typeof(UnityEngine.EventSystems.EventSystem) };
    }
}

/// <summary>
/// The part of the "Title Screen" scene that placeholders cannot play: the gamepad menus of the
/// title screen's navigator, named as TitleScreenScript names them. GamepadMenuNavigator reads
/// availableMenus[currMenu] on every switchToMenu (introOver switches to "Main Menu"), so the
/// scene's navigator always holds its menus. showCampaigns enables and disables the New Game
/// Menu's elements "CampaignButton 0" to "CampaignButton 14", one for each campaign button.
/// The scene's fader plays its fades (FaderAnimation). The options screen is in the scene, though
/// no script refers to it (the Options button's onClick holds OptionsScreenScript.open); its text
/// pickers hold lists like the ones that configureNumPickers passes them (TextPickerScript.Start
/// shows textOptions[currPos]). The news ticker's address (newsFeedURL) is a setting of the scene:
/// the PLAYER_NEWS_URL variable, when given, points it at a news file of this machine.
/// </summary>
public class TitleScreenMenus : MonoBehaviour
{
    public TitleScreenScript titleScreenScript;
    public OptionsScreenScript optionsScreenScript;

    void Awake()
    {
        foreach (string menuName in new string[] { "Main Menu", "New Game Menu", "New Game Menu 2", "Load Game Menu" })
        {
            GamepadMenu menu = new GameObject(menuName, typeof(GamepadMenu)).GetComponent<GamepadMenu>();
            menu.menuName = menuName;
            if (menuName == "New Game Menu")
            {
                TitleScreenScript t = titleScreenScript;
                Button[] buttons = { t.campaignButton1, t.campaignButton2, t.campaignButton3, t.campaignButton4, t.campaignButton5,
                    t.campaignButton6, t.campaignButton7, t.campaignButton8, t.campaignButton9, t.campaignButton10,
                    t.campaignButton11, t.campaignButton12, t.campaignButton13, t.campaignButton14, t.campaignButton15 };
                for (int i = 0; i < buttons.Length; i++)
                {
                    GamepadMenuElement element = new GameObject("CampaignButton " + i, typeof(GamepadMenuElement)).GetComponent<GamepadMenuElement>();
                    element.elementName = "CampaignButton " + i;
                    element.associatedButton = buttons[i];
                    menu.addElement(element);
                }
            }
            titleScreenScript.titleMenusNavigator.addMenu(menu);
        }
        titleScreenScript.faderScript.GetComponent<FaderAnimation>();     // the placeholder fader answers it, as set up in the scene
        List<string> controllers = Util.getGamepads();
        controllers.Insert(0, "Mouse and Keyboard");
        optionsScreenScript.controllerPicker.textOptions = controllers;
        optionsScreenScript.visualQualityPicker.textOptions = Util.getVQOptions();
        // the display's size: the list of sizes (Util.getDisplayOptions) is made in TitleScreenScript.Start
        optionsScreenScript.resolutionPicker.textOptions = new List<string> { Util.getStringFromResolution(Screen.currentResolution) };
        optionsScreenScript.combatZoomPicker.textOptions = Util.getCombatZoomOptions();
        string newsFeedURL = Environment.GetEnvironmentVariable("PLAYER_NEWS_URL");
        if (!string.IsNullOrEmpty(newsFeedURL)) titleScreenScript.newsTicker.newsFeedURL = newsFeedURL;
    }
}

/// <summary>
/// A fader's animation (engine assets: the Animator controller and clips of FaderScript's object).
/// FaderScript sets the trigger "FadeIn" or "FadeOut"; each clip ends in an animation event: the
/// FadeIn clip's calls doneFadingIn ("will run when an Animation event is triggered in the FadeIn
/// Animation"), the FadeOut clip's calls newScene ("is called by an Animation event"). A fade
/// takes a second here. A scene gives it to its placeholder fader: faderScript.GetComponent<FaderAnimation>().
/// </summary>
public class FaderAnimation : MonoBehaviour
{
    const float fadeSeconds = 1f;
    string playing;
    float endsAt;

    // The controller's entry state is the FadeIn clip: a scene opens fading in. No script calls
    // fadeIn, yet CutSceneScript holds its text and dialogue until checkFadeIn answers true.
    void Start()
    {
        playing = "FadeIn";
        endsAt = Time.time + fadeSeconds;
    }

    void Update()
    {
        FaderScript fader = GetComponent<FaderScript>();
        Animator animator = GetComponent<Animator>();
        foreach (string trigger in new string[] { "FadeIn", "FadeOut" })
        {
            if (!animator.GetBool(trigger)) continue;
            animator.ResetTrigger(trigger);     // the transition to the clip consumes the trigger
            playing = trigger;
            endsAt = Time.time + fadeSeconds;
        }
        if (playing == null || Time.time < endsAt) return;
        string ended = playing;
        playing = null;
        if (ended == "FadeIn") fader.doneFadingIn();
        else fader.newScene();
    }
}

/// <summary>
/// The settings of the "Cut Scene Editor" scene's CutSceneScript that placeholders cannot play:
/// it is the editor's copy (isWithinEditor: "The editor is exempt because it reloads scenes in
/// place") with no fader ("Save data is loaded only in play, when faderScript is set. The editor
/// starts without loaded characters"). Set in Awake, before CutSceneScript.Start reads them.
/// The cut scene editor's audio browser (showAudioBrowser) lists music for its scene settings'
/// music field; its dialogue editor has a browser of its own (showAudioBrowser(soundType)) for
/// the parameters of the action it edits.
/// </summary>
public class CutSceneEditorPreview : MonoBehaviour
{
    public CutSceneScript cutSceneScript;
    public CutSceneEditorScript cutSceneEditorScript;

    void Awake()
    {
        cutSceneScript.isWithinEditor = true;
        cutSceneScript.faderScript = null;
        MapEditorSceneContent.AudioBrowser(cutSceneEditorScript.audioBrowserScript, "Music", cutSceneEditorScript.sceneSettingsMusicField);
        DialogueScriptEditorScript dialogues = cutSceneEditorScript.dialogueEditorScript;
        if (dialogues != null) MapEditorSceneContent.AudioBrowser(dialogues.audioBrowserScript, null, dialogues.editActionParamsField);
    }
}

/// <summary>
/// The part of the "Battle" scene that placeholders cannot play. The scene's ControllerScript is
/// set up for battle (ControllerScript.Start runs the battle only when inBattle is set; notInBattle
/// clears it for the controllers of other scenes), with no army winning yet and its fader animated.
/// Its navigator holds the battle's gamepad menus. The clips of the battle's prefabs end in their
/// animation events as below.
/// </summary>
public class BattleSceneContent : MonoBehaviour
{
    public ControllerScript controllerScript;

    // The gamepad menus of the battle's navigator, named as ControllerScript and BattlefieldScript
    // switch to them (GamepadMenuNavigator.switchToMenu reads availableMenus[currMenu]).
    static readonly string[] battleMenus = { "Battle", "Actions Bar", "Turn Box", "Dialogue Menu", "Battle Menu",
        "Deployment Menu", "Finish Deployment YesNo Menu", "Attack YesNo Menu", "Auto Equip YesNo Menu",
        "WalkThruTrap YesNo Menu", "End Turn YesNo Menu", "End Turn Early YesNo Menu", "Character Screen",
        "Reserve Supplies", "Report Menu", "Victory" };

    void Awake()
    {
        controllerScript.inBattle = true;
        controllerScript.winningArmy = -1;   // no winner yet: victoryCheck's "no victor", which hideDialogueMenu and newTurn test for
        controllerScript.combatZoomSpeedFactor = 2f;   // a combat zoom takes half a second ("zooms of any size take about the same time")
        controllerScript.faderScript.GetComponent<FaderAnimation>();     // the placeholder fader answers it, as set up in the scene
        // the character screen's item buttons, with their options panel ("character screen in battles -
        // item button, options panel showing use/equip, give, drop, cancel", ItemBoxScript)
        CutSceneContent.ItemBoxes(controllerScript.charScreenScript, true);
        foreach (string menuName in battleMenus)
        {
            GamepadMenu menu = new GameObject(menuName, typeof(GamepadMenu)).GetComponent<GamepadMenu>();
            menu.menuName = menuName;
            controllerScript.menuNavigator.addMenu(menu);
        }
    }

    // The battle's popups (prefab "UI Objects/PopUp3D" and its clip, engine assets): the clip ends in
    // the animation event that calls PopupTextScript.doneAnimating ("Meant to be called from an
    // animation event at the end of the popup animation"). A popup's clip takes a second here.
    const float popupSeconds = 1f;
    readonly Dictionary<PopupTextScript, float> popupEnds = new Dictionary<PopupTextScript, float>();

    // The bars' clips (prefab "UI Objects/Bars/MultiBarHolder3D" and its Animator, engine assets):
    // AnimBarScript.passData sets the trigger "Appear" (an animated bar) or "Static"; the clip ends in
    // the animation event that calls the bar's selfDestruct (private, called by no script), which lets
    // the bar go and, for an experience bar that levels its unit up (callDisplayLevelUpAfter), shows
    // the level-up. A bar's clip takes two seconds here; a paused bar's clip waits.
    const float barSeconds = 2f;
    readonly Dictionary<AnimBarScript, float> barEnds = new Dictionary<AnimBarScript, float>();
    static readonly System.Reflection.MethodInfo barClipEvent = typeof(AnimBarScript).GetMethod("selfDestruct", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

    void Update()
    {
        foreach (PopupTextScript popup in Host.FindAll<PopupTextScript>())
        {
            if (popup.readyToDie) continue;
            float endsAt;
            if (!popupEnds.TryGetValue(popup, out endsAt)) popupEnds[popup] = Time.time + popupSeconds;
            else if (Time.time >= endsAt) popup.doneAnimating();
        }
        foreach (AnimBarScript bar in Host.FindAll<AnimBarScript>())
        {
            if (bar.animator == null) continue;
            foreach (string trigger in new string[] { "Appear", "Static" })
            {
                if (!bar.animator.GetBool(trigger)) continue;
                bar.animator.ResetTrigger(trigger);     // the transition to the clip consumes the trigger
                barEnds[bar] = Time.time + barSeconds;
            }
            float barEndsAt;
            if (bar.paused || !barEnds.TryGetValue(bar, out barEndsAt) || Time.time < barEndsAt) continue;
            barEnds.Remove(bar);
            barClipEvent.Invoke(bar, null);
        }
    }
}

/// <summary>
/// The part of the "Cut Scene" scene that placeholders cannot play. Its navigator holds the gamepad
/// menus that CutSceneScript and its screens switch to (GamepadMenuNavigator.switchToMenu reads
/// availableMenus[currMenu] on every call; updateNarration switches to "Narration Menu"). The
/// options screen's pickers hold their lists (TextPickerScript.Start shows textOptions[currPos]),
/// the lists that OptionsScreenScript.configureNumPickers passes them. The scene's controller is
/// the cut scene's own object ("Without a controller assigned, this object acts as its own
/// controller for ActionRunner and the shop"), which also holds the ControllerScript that
/// makeRosterChanges asks it for (controllerScript.notInBattle); the cut scene comes first, so
/// ActionRunner's GetComponent&lt;IActionBridge&gt; finds it. The camp night talks through the
/// scene's one dialogue menu (Nighttime.endNight hides it and clears its portraits).
/// The shop's item buttons carry item boxes without an options panel.
/// </summary>
public class CutSceneContent : MonoBehaviour
{
    public CutSceneScript cutSceneScript;

    void Awake()
    {
        cutSceneScript.controller = null;
        // The shop works the scene's menus: CutSceneScript.showShop switches the scene's navigator
        // to "Shop", whose item buttons ShopScript enables and disables on its menusNavigator.
        ShopScript shop = cutSceneScript.shopScript;
        shop.menusNavigator = cutSceneScript.cutSceneMenusNavigator;
        shop.infoBarScript = cutSceneScript.infoBarScript;      // the scene's one info bar of aura and food
        if (cutSceneScript.recruitmentScript != null) cutSceneScript.recruitmentScript.infoBarScript = cutSceneScript.infoBarScript;     // hiring pays from it too
        // The shop's item boxes have no options panel (ItemBoxScript.buttonClicked: an options
        // panel is "either in battle (not enemy turn) or looking at inv in reserve inv screen").
        ItemBoxes(shop, false);
        ItemBoxes(cutSceneScript.reserveInvScript, true);
        ItemBoxes(cutSceneScript.charScreenScript, true);
        // newScene saves, then the fader's FadeOut clip loads the next scene (FaderScript.newScene).
        if (cutSceneScript.faderScript != null) cutSceneScript.faderScript.GetComponent<FaderAnimation>();     // the placeholder fader answers it, as set up in the scene
        // The camp night talks through the scene's one dialogue menu (Nighttime.endNight hides it
        // and clears its portraits, then cutSceneScript.setDialogueToInactive).
        Nighttime night = cutSceneScript.campActivitiesScript;
        if (night != null)
        {
            night.dialogueMenuScript = cutSceneScript.dialogueMenuScript;
            night.dialogueCanvas = cutSceneScript.dialogueCanvas;
        }
        // The dialogue menu's reply buttons are its children: each calls dialogueMenuScript.clickedReply(num),
        // and replyButtonScripts lists reply0..reply4 in that order (DialogueMenuScript.startDialogue).
        DialogueMenuScript dialogueMenu = cutSceneScript.dialogueMenuScript;
        if (dialogueMenu != null)
        {
            DialogueReplyScript[] replies = { dialogueMenu.reply0, dialogueMenu.reply1, dialogueMenu.reply2, dialogueMenu.reply3, dialogueMenu.reply4 };
            for (int i = 0; i < replies.Length; i++)
                if (replies[i] != null)
                {
                    replies[i].dialogueMenuScript = dialogueMenu;
                    replies[i].num = i;
                    // a reply's skill and item buttons, which construct hides (ButtonSkillScript.hide, itemBtnScript.gameObject.SetActive)
                    replies[i].skillBtnScript = Host.NewPlaceholderChild(replies[i].gameObject, "skillBtn").GetComponent<ButtonSkillScript>();
                    replies[i].itemBtnScript = Host.NewPlaceholderChild(replies[i].gameObject, "itemBtn").GetComponent<ItemBoxScript>();
                }
            // the portrait template's bars and popup spawner, which Nighttime animates and fills on a
            // unit's portrait (PortraitScript.activateBar, spawnPopUp)
            PortraitScript portrait = dialogueMenu.portraitTemplate.GetComponent<PortraitScript>();
            portrait.popupSpawner = Host.NewPlaceholderChild(portrait.gameObject, "popupSpawner").GetComponent<PopupSpawnerScript>();
            portrait.moraleBarScript = Host.NewPlaceholderChild(portrait.moraleBarCG.gameObject, "moraleBar").GetComponent<AnimBarScript>();
            portrait.expBarScript = Host.NewPlaceholderChild(portrait.expBarCG.gameObject, "expBar").GetComponent<AnimBarScript>();
            portrait.hpBarScript = Host.NewPlaceholderChild(portrait.hpBarCG.gameObject, "hpBar").GetComponent<AnimBarScript>();
            portrait.enBarScript = Host.NewPlaceholderChild(portrait.enBarCG.gameObject, "enBar").GetComponent<AnimBarScript>();
        }
        foreach (string menuName in new string[] { "Narration Menu", "Dialogue Menu", "Cut Scene Menu", "Shop", "Recruitment Menu", "Army Overview", "Reserve Supplies", "Character Screen", "Level-Up Screen", "Promotion Screen", "Report Menu", "Confirm Buy YesNo Menu", "Warning YesNo Menu", "Leave YesNo Menu", "Shop Tutorial Menu" })
        {
            GamepadMenu menu = new GameObject(menuName, typeof(GamepadMenu)).GetComponent<GamepadMenu>();
            menu.menuName = menuName;
            // the shop's item buttons, "ItemBtn1" to "ItemBtn27" (ShopScript.configureInvButtons)
            for (int i = 1; menuName == "Shop" && i <= 27; i++)
            {
                GamepadMenuElement element = new GameObject("ItemBtn" + i, typeof(GamepadMenuElement)).GetComponent<GamepadMenuElement>();
                element.elementName = "ItemBtn" + i;
                element.associatedButton = typeof(ShopScript).GetField("invButton" + i).GetValue(shop) as Button;
                menu.addElement(element);
            }
            // the recruitment screen's buttons that RecruitmentScript turns off and on: "Portrait 0" to
            // "Portrait 5" (pBtn0..5, turnOffButton), "Item Box 1" to "Item Box 12" (invButton1..12) and
            // "Skill 1" to "Skill 18" (skillButton1..18, displayRecruitInfo)
            for (int i = 0; menuName == "Recruitment Menu" && i < 36; i++)
            {
                string name = i < 6 ? "Portrait " + i : i < 18 ? "Item Box " + (i - 5) : "Skill " + (i - 17);
                string field = i < 6 ? "pBtn" + i : i < 18 ? "invButton" + (i - 5) : "skillButton" + (i - 17);
                GamepadMenuElement element = new GameObject(name, typeof(GamepadMenuElement)).GetComponent<GamepadMenuElement>();
                element.elementName = name;
                element.associatedButton = typeof(RecruitmentScript).GetField(field).GetValue(cutSceneScript.recruitmentScript) as Button;
                menu.addElement(element);
            }
            cutSceneScript.cutSceneMenusNavigator.addMenu(menu);
        }
        OptionsScreenScript options = cutSceneScript.optionsScreenScript;
        if (options == null) return;
        List<string> controllers = Util.getGamepads();
        controllers.Insert(0, "Mouse and Keyboard");
        if (options.controllerPicker != null) options.controllerPicker.textOptions = controllers;
        if (options.visualQualityPicker != null) options.visualQualityPicker.textOptions = Util.getVQOptions();
        if (options.resolutionPicker != null) options.resolutionPicker.textOptions = Util.getDisplayOptions();
        if (options.combatZoomPicker != null) options.combatZoomPicker.textOptions = Util.getCombatZoomOptions();
    }

    // A screen's item buttons (its invButton* and invPopupButton* fields) carry item boxes, each showing the item's
    // tooltip (ItemBoxScript.clearTooltip and hideOptions read it), with or without an options panel.
    internal static void ItemBoxes(MonoBehaviour screen, bool optionsPanel)
    {
        if (screen == null) return;
        foreach (System.Reflection.FieldInfo f in screen.GetType().GetFields())
        {
            Button button = f.Name.StartsWith("invButton") || f.Name.StartsWith("invPopupButton") ? f.GetValue(screen) as Button : null;
            if (button == null) continue;
            ItemBoxScript box = button.GetComponent<ItemBoxScript>();
            if (!optionsPanel) box.itemOptionsCG = null;
            if (box.toolTipScript == null) box.toolTipScript = button.GetComponent<TooltipItemScript>();
        }
    }
}

/// <summary>
/// The part of the "MapEditor" scene that placeholders cannot play: the light properties window's
/// animation picker holds its options in the scene (TextPickerScript.Start shows
/// textOptions[currPos]); they are the animations that PointLightScript plays: "Static" (the
/// default, fixed), "Flicker" and "Pulse". Its audio browser (showAudioBrowser) lists music for
/// the map settings' music field.
/// </summary>
public class MapEditorSceneContent : MonoBehaviour
{
    public MapEditorScript mapEditorScript;

    void Awake()
    {
        mapEditorScript.lightAnimPicker.textOptions = new List<string> { "Static", "Flicker", "Pulse" };
        AudioBrowser(mapEditorScript.audioBrowserScript, "Music", mapEditorScript.mapSettingsMusicField);
    }

    // An editor's audio browser as the scene sets it up: its kind of sound and its title where its
    // editor never swaps it (swapSoundType), the field its choice is written to (attachedField),
    // its page picker, and its slots btn0 to btn14, each joined to it and numbered by its place on
    // the page (AudioBrowserSlotScript.clickedOpen: clickedSlot(slotType, num)).
    internal static void AudioBrowser(AudioBrowserScript browser, string soundType, TMPro.TMP_InputField field)
    {
        if (browser == null) return;
        if (soundType != null) browser.swapSoundType(soundType);
        browser.attachedField = field;
        if (browser.pagePicker == null) browser.pagePicker = Host.NewPlaceholderChild(browser.gameObject, "pagePicker").GetComponent<NumberPickerScript>();
        for (int i = 0; i < 15; i++)
        {
            System.Reflection.FieldInfo f = typeof(AudioBrowserScript).GetField("btn" + i);
            if (f.GetValue(browser) == null) f.SetValue(browser, Host.NewPlaceholderChild(browser.gameObject, f.Name).GetComponent<AudioBrowserSlotScript>());
            AudioBrowserSlotScript slot = (AudioBrowserSlotScript)f.GetValue(browser);
            slot.audioBrowserScript = browser;
            slot.num = i;
        }
    }
}

/// <summary>
/// The reference screen of the "Campaign Editor" scene starts closed: toggleReferenceScreen, its
/// button's handler, opens it when its canvas group is not interactable (a placeholder group
/// starts visible and interactable, which would hide the editor behind it).
/// </summary>
public class ReferenceScreenClosed : MonoBehaviour
{
    public ReferenceScreenScript referenceScreenScript;

    void Awake()
    {
        CanvasGroup cg = referenceScreenScript.referenceScreenCG;
        cg.alpha = 0f;
        cg.interactable = false;
        cg.blocksRaycasts = false;
    }
}

/// <summary>
/// The map editor's armies window (ArmiesEditorScript) as the scene sets it up, below the levels
/// that loading fills: its six army modules, module0 to module5, each numbered by its slot ("num
/// must therefore be in 0-5 to index the six defaults"), with its pickers and check box
/// (ArmyModuleScript.passData fills them). The AI picker holds the AI profiles' names, the list
/// that passData gives it (TextPickerScript.Start shows textOptions[currPos]).
/// </summary>
public class ArmiesEditorContent : MonoBehaviour
{
    public MapEditorScript mapEditorScript;

    void Awake()
    {
        ArmiesEditorScript armies = mapEditorScript.armiesEditorScript;
        if (armies == null) return;
        ArmyModuleScript[] modules = { armies.module0, armies.module1, armies.module2, armies.module3, armies.module4, armies.module5 };
        for (int i = 0; i < modules.Length; i++)
        {
            ArmyModuleScript module = modules[i];
            if (module == null) continue;
            module.num = i;
            GameObject go = module.gameObject;
            if (module.numberPicker == null) module.numberPicker = Host.NewPlaceholderChild(go, "numberPicker").GetComponent<NumberPickerScript>();
            if (module.assignRosterPicker == null) module.assignRosterPicker = Host.NewPlaceholderChild(go, "assignRosterPicker").GetComponent<NumberPickerScript>();
            if (module.colorPicker == null) module.colorPicker = Host.NewPlaceholderChild(go, "colorPicker").GetComponent<ColorPickerScript>();
            if (module.notHumanCheckBox == null) module.notHumanCheckBox = Host.NewPlaceholderChild(go, "notHumanCheckBox").GetComponent<CheckBoxScript>();
            if (module.aiProfilePicker == null) module.aiProfilePicker = Host.NewPlaceholderChild(go, "aiProfilePicker").GetComponent<TextPickerScript>();
            module.aiProfilePicker.textOptions = Util.getAIProfileNames();
        }
    }
}

/// <summary>
/// The "Character Creator" scene's yes/no prompts start hidden, as the scene has them: each is
/// shown only by its own show method (showIncreaseLevelWindow, showYesNoClearSkillsWindow,
/// showYesNoClearInvCountersWindow, ...), and the wizard's steps act only while it is not up
/// ("if ( !increaseLevelYesNoWindowCG.interactable )", "if ( skillsYesNoWindowCG.alpha == 0f )
/// //we only want to do this if the yesno box is closed").
/// </summary>
public class CharacterCreatorContent : MonoBehaviour
{
    public CreateCharacterScript createCharacterScript;

    void Awake()
    {
        foreach (System.Reflection.FieldInfo f in typeof(CreateCharacterScript).GetFields())
        {
            CanvasGroup prompt = f.Name.EndsWith("YesNoWindowCG") ? f.GetValue(createCharacterScript) as CanvasGroup : null;
            if (prompt == null) continue;
            prompt.alpha = 0f;
            prompt.interactable = false;
            prompt.blocksRaycasts = false;
        }
        // The review's character screen shows the unit's items in item boxes with their tooltips;
        // it has no options panel (one is "either in battle (not enemy turn) or looking at inv in
        // reserve inv screen", ItemBoxScript.buttonClicked).
        CutSceneContent.ItemBoxes(createCharacterScript.characterScreenScript, false);
    }
}

/// <summary>
/// The game's other builds: the same "Title Screen" with a build flag of its TitleScreenScript set in
/// the scene. A build's title screen is the scene table's roots and its flag's script
/// (Host.Scenes["Title Screen"] with DemoBuild or TelepathTacticsBuild added). The offline demo
/// (isDemo) times out, asks for an e-mail and starts its one campaign, "Together in Battle Demo",
/// from New Game (startDemo); the isTelepathTactics build lists "The Vengeance of
/// Emma Strider" and "The Randomizer of Emma Strider", locked until the "Liberator" achievement.
/// </summary>
public class DemoBuild : MonoBehaviour
{
    public TitleScreenScript titleScreenScript;

    void Awake()
    {
        titleScreenScript.isDemo = true;
    }
}

public class TelepathTacticsBuild : MonoBehaviour
{
    public TitleScreenScript titleScreenScript;

    void Awake()
    {
        titleScreenScript.isTelepathTactics = true;
    }
}

/// <summary>
/// The "Campaign Editor" scene's slot buttons carry their slotType and num, as the scene sets them:
/// each button's clickedOpen, clickedClone and clickedDelete pass them to clickedSlot, which takes
/// the slot's number on its page counting from 0 (sceneButton1 is 0: "Introduction" on page 0).
/// </summary>
public class CampaignEditorContent : MonoBehaviour
{
    public CampaignEditor campaignEditor;

    void Awake()
    {
        string[] kinds = { "scene", "char", "item", "skill" };
        string[] slotTypes = { "Scene", "Character", "Item", "Skill" };
        foreach (System.Reflection.FieldInfo f in typeof(CampaignEditor).GetFields())
        {
            CampaignEditorSlotScript slot = f.GetValue(campaignEditor) as CampaignEditorSlotScript;
            int kind = Array.FindIndex(kinds, k => f.Name.StartsWith(k + "Button"));
            if (slot == null || kind < 0) continue;
            slot.slotType = slotTypes[kind];
            slot.num = int.Parse(f.Name.Substring(kinds[kind].Length + "Button".Length)) - 1;
        }
    }
}
