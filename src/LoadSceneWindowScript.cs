/*
 * Lists the current campaign's map XML files as pages of up to fifteen buttons, marks those whose
 * scene type doesn't match requiresSceneType, and records which one the user clicks. showScenes
 * rebuilds the name list and the allowed flags from disk on every call, then fills the button
 * slots for the current page. incrementLoadScenesWindowPage reads the page picker and redraws, and
 * selectScene turns a slot number back into an index into the same two lists. show and hide toggle
 * the window through its CanvasGroup, and callers read the result with getSceneName.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using System.Linq;
using System;
using System.IO;
using UnityEngine.UI;

public class LoadSceneWindowScript : MonoBehaviour
{
    // attached in the editor
    public CanvasGroup loadSceneWindowCG;
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI sceneSelectedText;
    
    /// <summary>
    /// These fixed slots are copied into sceneButtons in this order, so slot i in showScenes and
    /// clickedButtonNum in selectScene both refer to the i-th field here.
    /// </summary>
    public GameObject sceneBtn0;
    public GameObject sceneBtn1;
    public GameObject sceneBtn2;
    public GameObject sceneBtn3;
    public GameObject sceneBtn4;
    public GameObject sceneBtn5;
    public GameObject sceneBtn6;
    public GameObject sceneBtn7;
    public GameObject sceneBtn8;
    public GameObject sceneBtn9;
    public GameObject sceneBtn10;
    public GameObject sceneBtn11;
    public GameObject sceneBtn12;
    public GameObject sceneBtn13;
    public GameObject sceneBtn14;

    /// <summary>
    /// An empty string lets every file be chosen; any other value must equal the type
    /// LoadLevel.getSceneType reports for the file. Introduction is the exception and is judged
    /// against "Cut Scene" instead.
    /// </summary>
    public string requiresSceneType = ""; // leave blank to allow all scene types
    public string titleString = "";

    private List<GameObject> sceneButtons = new List<GameObject>();
    /// <summary>
    /// sceneNames and loadAllowedForScene are parallel lists: index i in one describes the same
    /// scene as index i in the other.
    /// </summary>
    private List<string> sceneNames;
    private List<bool> loadAllowedForScene;

    /// <summary>
    /// Zero-based page index; the first scene on a page is loadScenePage * loadScenesPerPage.
    /// </summary>
    private int loadScenePage = 0;
    private int loadSceneTotalPages = 1;
    /// <summary>
    /// showScenes indexes sceneButtons[i] for every i below this value, so it must not exceed the
    /// fifteen button slots.
    /// </summary>
    private int loadScenesPerPage = 15;

    /// <summary>
    /// Empty means nothing is selected, including after the user clicks a scene that isn't allowed.
    /// </summary>
    private string selectedScene = "";

    public NumberPickerScript pagePicker;

    private void populateButtonLists()
    {
        // Guard so that calling showScenes again doesn't append a second copy of every button.
        if (sceneButtons.Count == 0) {
            sceneButtons.Add(sceneBtn0);
            sceneButtons.Add(sceneBtn1);
            sceneButtons.Add(sceneBtn2);
            sceneButtons.Add(sceneBtn3);
            sceneButtons.Add(sceneBtn4);
            sceneButtons.Add(sceneBtn5);
            sceneButtons.Add(sceneBtn6);
            sceneButtons.Add(sceneBtn7);
            sceneButtons.Add(sceneBtn8);
            sceneButtons.Add(sceneBtn9);
            sceneButtons.Add(sceneBtn10);
            sceneButtons.Add(sceneBtn11);
            sceneButtons.Add(sceneBtn12);
            sceneButtons.Add(sceneBtn13);
            sceneButtons.Add(sceneBtn14);
        }
    }

    private void getScenes()
    {
        Logger.Log("   finding all xml files in current campaign's Maps directory! requiresSceneType = " + requiresSceneType);
        sceneNames = new List<string>();
        loadAllowedForScene = new List<bool>();
        string dir = Util.getCustomContentPath("Custom Campaigns/" + Util.currCampaign + "/Maps/");
        Logger.Log("      dir = " + dir);
        if (Directory.Exists(dir)) {
            foreach (string file in Directory.GetFiles(dir)) {
                // Strips the directory and the extension, so ".../Maps/Forest.xml" becomes
                // "Forest".
                string sceneName = file.Replace(dir, "").Replace(".xml", "");
                sceneNames.Add(sceneName);
                string sceneType = LoadLevel.getSceneType(Util.currCampaign, sceneName);
                // Introduction's flag is skipped here and inserted at index 0 below, matching the
                // name list, where Introduction is also moved to the front.
                if (sceneName != "Introduction") {
                    if (requiresSceneType == "" || sceneType == requiresSceneType) {
                        loadAllowedForScene.Add(true);
                    }
                    else {
                        loadAllowedForScene.Add(false);
                    }
                }
            }
            sceneNames = Util.cullStringList(sceneNames, "Introduction");
            // Introduction is always listed first, whatever order Directory.GetFiles returned.
            sceneNames.Insert(0,"Introduction"); 
            // Introduction is allowed when no type is required or the required type is "Cut
            // Scene"; its own file's type isn't checked.
            if (requiresSceneType == "" || requiresSceneType == "Cut Scene") {
                loadAllowedForScene.Insert(0,true);
            }
            else {
                loadAllowedForScene.Insert(0, false);
            }
        }
    }

    public void showScenes()
    {
        // Buttons must be collected before the loop below indexes sceneButtons, and the scene
        // lists are re-read from disk on every call.
        populateButtonLists();
        getScenes();
        loadSceneTotalPages = Mathf.CeilToInt((float)(sceneNames.Count / loadScenesPerPage));
        pagePicker.passData(loadScenePage, "0-" + loadSceneTotalPages.ToString(), 5 , "Next", "Prev.");

        // For example, page 2 with 15 per page starts at scene index 30.
        int startAt = (loadScenePage * loadScenesPerPage);

        // With 20 scenes on page 1, slots 0-4 show indexes 15-19 and slots 5-14 are hidden.
        for (int i = 0; i < loadScenesPerPage; i++) {
            int currIndex = startAt + i;
            if (currIndex < sceneNames.Count) {
                sceneButtons[i].gameObject.SetActive(true);
                sceneButtons[i].GetComponentInChildren<TextMeshProUGUI>().text = sceneNames[currIndex];
                // The label is reset from sceneNames just above, so the "[X] " prefix for a
                // disallowed scene isn't stacked on repeated redraws.
                if (loadAllowedForScene[currIndex]) {
                    sceneButtons[i].GetComponent<Button>().image.color = Util.whiteBase;
                }
                else {
                    sceneButtons[i].GetComponent<Button>().image.color = Util.reddedOut;
                    sceneButtons[i].GetComponentInChildren<TextMeshProUGUI>().text = "[X] " + sceneButtons[i].GetComponentInChildren<TextMeshProUGUI>().text;
                }
            }
            else {
                sceneButtons[i].gameObject.SetActive(false);
            }
        }           
    }


    public void incrementLoadScenesWindowPage()
    {
        // The page is taken from the picker before it is checked, so an out-of-range value stays
        // stored even when the redraw is refused.
        loadScenePage = pagePicker.getValue();
        if (loadScenePage >= 0) {
            // A page is accepted only if its first index exists: with 20 scenes, page 1 starts at
            // 15 and is shown, while page 2 starts at 30 and plays the error sound.
            if (loadScenePage * loadScenesPerPage < sceneNames.Count) {
                showScenes();
            }
            else {
                playSound("menuError");
                return;
            }
        }
        else {
            playSound("menuError");
            return;
        }
    }

    public void selectScene(int clickedButtonNum)
    {
        // Uses the same offset as showScenes, so the slot number must be the button's position
        // within the page.
        int clickedButtonIndex = (loadScenePage * loadScenesPerPage) + clickedButtonNum;
        // Clicks past the end of the list leave the previous selection unchanged.
        if (clickedButtonIndex < sceneNames.Count) {
            if (!loadAllowedForScene[clickedButtonIndex]) {
                // A rejected click clears any earlier choice, so getSceneName then returns an
                // empty string.
                selectedScene = "";
                sceneSelectedText.text = "Cannot open content of this type here!";
                playSound("menuError");
            }
            else {
                selectedScene = sceneNames[clickedButtonIndex];
                sceneSelectedText.text = "Selected: " + selectedScene;
                playSound("menuClick");
            }
        }
        Logger.Log("selectedScene = " + selectedScene);
    }

    public string getSceneName() {
        return selectedScene;
    }

    /// <summary>
    /// Sets the selection directly, without the allowed-type check that selectScene applies.
    /// </summary>
    public void setSceneName(string sceneName)
    {
        selectedScene = sceneName;
        sceneSelectedText.text = "Selected: " + selectedScene;
    }

    public void playSound(string soundName)
    {
        // When no SoundManager player exists the sound is skipped.
        if (SoundManager.player != null) {
            SoundManager.player.playSound(soundName, null);
        }
    }

    /// <summary>
    /// Alpha, raycast blocking and interactability are all set together, so the window is visible
    /// and clickable; hide reverses all three while the object stays active.
    /// </summary>
    public void show()
    {
        titleText.text = titleString;

        loadSceneWindowCG.alpha = 1.0f;       
        loadSceneWindowCG.blocksRaycasts = true;
        loadSceneWindowCG.interactable = true;
    }

    public void hide()
    {
        loadSceneWindowCG.alpha = 0.0f;
        loadSceneWindowCG.blocksRaycasts = false;
        loadSceneWindowCG.interactable = false;      
    }

}
