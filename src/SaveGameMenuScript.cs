/*
 * Runs the save-game menu. passData takes the two possible caller scripts, gathers the five slot
 * buttons, puts the page picker on the page of the last used slot, and fills the buttons for that
 * page. The player picks a slot with selectSaveFile. saveGame then records that slot and hands the
 * actual save to controllerScript if set, otherwise to cutSceneScript. Deleting goes through
 * deleteGameClick, a yes/no window driven by a CanvasGroup, and confirmSlotDeletion.
 * selectedSaveFile carries the chosen slot between these steps.
 */
using System.Collections.Generic;


using System.Linq;

using TMPro;

using UnityEngine;

using UnityEngine.Rendering;

using UnityEngine.UI;


using Steamworks;
using UnityEngine.Rendering.Universal;



public class SaveGameMenuScript : MonoBehaviour {

    private ControllerScript controllerScript;
    private CutSceneScript cutSceneScript;

    public MenuHolderScript menuHolder;

    public SaveFileButtonScript saveFileButton1;
    public SaveFileButtonScript saveFileButton2;
    public SaveFileButtonScript saveFileButton3;
    public SaveFileButtonScript saveFileButton4;
    public SaveFileButtonScript saveFileButton5;
    /// <summary>
    /// Button i stands for slot saveGamePage * savedGamesPerPage + i, so this order must match the
    /// on-screen order.
    /// </summary>
    private List<SaveFileButtonScript> saveGameButtons = new List<SaveFileButtonScript>();
    /// <summary>
    /// -1 means no slot is chosen yet; saveGame refuses to save until a click sets it.
    /// </summary>
    private int selectedSaveFile = -1;

    private List<SavedGame> savedGamesList;
    private int savedGamesPerPage = 5;
    private int savedGameTotalPages = 1;
    private int saveGamePage;
    public TextMeshProUGUI saveGameSelectedText;
    public NumberPickerScript saveSlotPagePicker;

    public CanvasGroup deleteSaveYesNoWindowCG;
    public TextMeshProUGUI deleteSaveYesNoWindowText;

    /// <summary>
    /// The call order matters: the buttons must be listed before showSavedGames indexes them, and
    /// getSavedGames must set the picker before incrementSaveGameWindowPage reads its value back.
    /// </summary>
    public void passData(ControllerScript _controllerScript, CutSceneScript _cutSceneScript) {
        controllerScript = _controllerScript;
        cutSceneScript = _cutSceneScript;
        assignButtons();
        getSavedGames();
        incrementSaveGameWindowPage();
        saveGameSelectedText.text = "Select a save slot. (Current slot: #" + SaveLoad.lastUsedSaveSlot + ".)";
        menuHolder.playFadeInAnim();
    }


    private void assignButtons() {
        saveGameButtons = new List<SaveFileButtonScript>();
        saveGameButtons.Add(saveFileButton1);
        saveGameButtons.Add(saveFileButton2);
        saveGameButtons.Add(saveFileButton3);
        saveGameButtons.Add(saveFileButton4);
        saveGameButtons.Add(saveFileButton5);
    }
    
    private void getSavedGames() {
        Logger.Log("running getSavedGames() in SaveGameMenuScript!");

        int totalSaveFiles = SaveLoad.howManySaveFiles();
        // Integer division already floors. Last used slot 12 with 5 per page gives page 2, and -1
        // gives 0 because C# division truncates toward zero.
        saveGamePage = Mathf.FloorToInt(SaveLoad.lastUsedSaveSlot / savedGamesPerPage);
        savedGameTotalPages = Mathf.FloorToInt(totalSaveFiles / savedGamesPerPage);

        saveSlotPagePicker.passData(saveGamePage,"0-99",5,"Next", "Prev.");

    }


    private void showSavedGames() {
        Logger.Log("   showing saved games, page " + saveGamePage);
        // With 5 per page, page 2 covers slots 10 through 14.
        int minSlot = (saveGamePage * savedGamesPerPage);
        int maxSlot = (saveGamePage * savedGamesPerPage) + savedGamesPerPage - 1;
        savedGamesList = SaveLoad.listSaveFiles(minSlot, maxSlot);
        
        // Entries are matched to buttons by position; a null entry is shown as the empty slot
        // minSlot + i.
        for (int i = 0; i < savedGamesList.Count; i++) {
            if (i < saveGameButtons.Count) {
                if (savedGamesList[i] != null) {
                    Logger.Log("   slot button " + i + " represents an existing saved game " + savedGamesList[i].saveSlotNum + "; filling in button info!");
                    bool isBattle = false;
                    if (savedGamesList[i].unityScene == "Battle") {
                        isBattle = true;
                    }
                    saveGameButtons[i].show();
                    saveGameButtons[i].setText(savedGamesList[i].saveSlotNum + ".", savedGamesList[i].campaign,
                       savedGamesList[i].scene, isBattle, ("Day #" + savedGamesList[i].daysPassed), savedGamesList[i].savedOnDayAndTime, "",
                       savedGamesList[i].customSaveSlotString, savedGamesList[i].customSaveSlotString2);
                    if (savedGamesList[i].isMidBattle) {
                        // The displayed turn is absoluteTurn + 2, so a stored 0 reads as "Turn
                        // #2".
                        saveGameButtons[i].saveTurnNum.text = "Turn #" + (savedGamesList[i].absoluteTurn + 2);
                    }

                } else {
                    Logger.Log("   slot button " + i + " represents an empty slot: " + (minSlot + i) + ".");
                    saveGameButtons[i].show();
                    saveGameButtons[i].clearText((minSlot + i) + ".");
                }
            } else {
                // At most five entries can be displayed; any extra are logged and skipped.
                Logger.Log("ERROR: pulled too many saved game files. There is no slot to display this!");
            }
        }


    }

    /// <summary>
    /// Takes the page from the picker instead of stepping it, so the same call serves Next, Prev.
    /// and the first display.
    /// </summary>
    public void incrementSaveGameWindowPage() {
        saveGamePage = saveSlotPagePicker.getValue();
        showSavedGames();
    }



    public void selectSaveFile(int clickedButtonNum) {
        int minSlot = (saveGamePage * savedGamesPerPage);
        int selectedSlot = minSlot + clickedButtonNum;
        Logger.Log("   clicked button " + clickedButtonNum + "; selecting save slot " + selectedSlot);
        // Slot numbers of 100 and above are ignored, leaving the previous selection in place.
        if (selectedSlot < 100) {
            selectedSaveFile = selectedSlot;
            saveGameSelectedText.text = "Selected: save slot #" + selectedSaveFile + ".";
            playSound("menuClick");
            // clearText leaves the saved-time label empty, so a non-empty label means this slot
            // already holds a save. Either branch replaces the text set just above.
            if (saveGameButtons[clickedButtonNum].saveSavedTime.text == "") {
                saveGameSelectedText.text = "Selected: slot #" + selectedSlot + ".";
            } else {
                saveGameSelectedText.text = "Warning: this save file will be overwritten!";
            }
        }
    }
    
    public void saveGame() {
        if (selectedSaveFile > -1) {

            Logger.Log("Saving game to save slot " + selectedSaveFile);
            if(controllerScript != null) {
                SaveLoad.recordLastUsedSlot(selectedSaveFile); //IMPORTANT that this is before the save()!
                controllerScript.clickedSaveGame();
                playSound("menuSelect");

                menuHolder.playDisappearAnim();
            } else if(cutSceneScript != null) {
                SaveLoad.recordLastUsedSlot(selectedSaveFile); //IMPORTANT that this is before the save()!
                cutSceneScript.saveGame("Cut Scene");
                playSound("menuSelect");

                menuHolder.playDisappearAnim();
            } else {
                playSound("menuError");
                Logger.Log("   ERROR: both controllerScript and cutSceneScript are null!");
            }
        } else {
            playSound("menuError");
            saveGameSelectedText.text = "You must select a save slot!";
        }


    }

    public void cancelSave() {
        playSound("menuClick");
        menuHolder.playDisappearAnim();
    }

    public void deleteGameClick(int clickedButtonNum) {

        int minSlot = (saveGamePage * savedGamesPerPage);
        int selectedSlot = minSlot + clickedButtonNum;
        Logger.Log("   clicked button " + clickedButtonNum + "; deleting save file " + selectedSlot);

        // Only buttons backed by a listed entry open the prompt, though that entry may be null for
        // an empty slot.
        if(clickedButtonNum < savedGamesList.Count) {
            selectedSaveFile = selectedSlot;
            playSound("menuClick");
            showDeleteSaveYesNoWindow();
        }

    }

    public void showDeleteSaveYesNoWindow() {
        deleteSaveYesNoWindowText.text = "Really delete save file in slot " + selectedSaveFile + "?";
        deleteSaveYesNoWindowCG.alpha = 1;
        deleteSaveYesNoWindowCG.interactable = true;
        deleteSaveYesNoWindowCG.blocksRaycasts = true;
    }

    public void hideDeleteSaveYesNoWindow() {
        deleteSaveYesNoWindowCG.alpha = 0;
        deleteSaveYesNoWindowCG.interactable = false;
        deleteSaveYesNoWindowCG.blocksRaycasts = false;
    }

    public void confirmSlotDeletion() {
        // Each slot can have two files on disk, an untagged one and one tagged "BS", and both are
        // removed before the page is redrawn as empty.
        SaveLoad.deleteSavedGameFromDisk(selectedSaveFile, "");
        SaveLoad.deleteSavedGameFromDisk(selectedSaveFile, "BS");

        showSavedGames();

        hideDeleteSaveYesNoWindow();

        playSound("menuSelect");
    }

    private void playSound(string soundName) {
        SoundManager.player.playSound(soundName, null);
    }

}
