// Stands in for the game's scenes (engine assets, not written): each scene's name and the scripts of its root objects.
using System;
using UnityEngine;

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
        Host.Scenes["Title Screen"] = new Type[] { typeof(SoundManager), typeof(SteamManager), typeof(TitleScreenScript), typeof(TitleScreenMenus) };

        // TitleScreenScript.goToCampaignEditor loads it; the map, cut scene and character
        // editors (MapEditorScript.9, CutSceneEditorScript, CreateCharacterScript) return to it.
        Host.Scenes["Campaign Editor"] = new Type[] { typeof(CampaignEditor) };

        // CampaignEditor opens a battle scene's map (sceneTypes "Battle") and newMap() here;
        // MapEditorScript.9 leaves it for "Campaign Editor".
        Host.Scenes["MapEditor"] = new Type[] { typeof(MapEditorScript) };

        // CampaignEditor opens a "Cut Scene" scene and newCutScene() here; CutSceneEditorScript
        // leaves it for "Campaign Editor".
        Host.Scenes["Cut Scene Editor"] = new Type[] { typeof(CutSceneEditorScript) };

        // CampaignEditor.newCharacter() and the character buttons load it; CreateCharacterScript
        // leaves it for "Campaign Editor".
        Host.Scenes["Character Creator"] = new Type[] { typeof(CreateCharacterScript) };

        // LoadLevel.getSceneType answers "Battle" for maptype Battle, Single Player and
        // Multiplayer; FaderScript.newScene and TestCampaignScript load that name.
        // ControllerScript runs the battle: it instantiates the "Battlefield" prefab, ends a
        // battle for the next scene (ControllerScript.2 newScene) and is the navigator's
        // controllerScript.
        Host.Scenes["Battle"] = new Type[] { typeof(ControllerScript) };

        // LoadLevel.getSceneType answers "Cut Scene" for any other maptype; CutSceneScript runs
        // the scene's actions and ends a campaign for "Title Screen".
        Host.Scenes["Cut Scene"] = new Type[] { typeof(CutSceneScript) };
    }
}

/// <summary>
/// The part of the "Title Screen" scene that placeholders cannot play: the gamepad menus of the
/// title screen's navigator, named as TitleScreenScript names them. GamepadMenuNavigator reads
/// availableMenus[currMenu] on every switchToMenu (introOver switches to "Main Menu"), so the
/// scene's navigator always holds its menus.
/// </summary>
public class TitleScreenMenus : MonoBehaviour
{
    public TitleScreenScript titleScreenScript;

    void Awake()
    {
        foreach (string menuName in new string[] { "Main Menu", "New Game Menu", "New Game Menu 2", "Load Game Menu" })
        {
            GamepadMenu menu = new GameObject(menuName, typeof(GamepadMenu)).GetComponent<GamepadMenu>();
            menu.menuName = menuName;
            titleScreenScript.titleMenusNavigator.addMenu(menu);
        }
    }
}
