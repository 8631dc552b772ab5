/*
 * Shows a text console over the game and runs the submitted line as an action. show and hide
 * switch the canvas group's visibility and input, and they switch the controller's overlay and
 * typing state. Submitting the line passes it to ActionRunner and runs the queue against the
 * characters stored by passData.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.Events;

public class ConsoleScript : MonoBehaviour
{
    public CanvasGroup cg;
    public TMP_InputField inputField;
    public ControllerScript controllerScript;
    private List<LoadedCharacter> loadedCharacters;

    public bool isActive;

    public void show()
    {
        cg.alpha = 1;
        cg.interactable = true;
        cg.blocksRaycasts = true;

        inputField.ActivateInputField();
        // hide removes all submit listeners, but each show adds one more, so show and hide must
        // alternate or one submit runs parseKeyPress several times.
        inputField.onSubmit.AddListener(parseKeyPress);

        if (controllerScript != null)
        {
            controllerScript.hideTextOverlayForMenu();
            controllerScript.consoleTyping(true);
        }
        isActive = true;
    }

    public void hide()
    {
        cg.alpha = 0;
        cg.interactable = false;
        cg.blocksRaycasts = false;

        inputField.onSubmit.RemoveAllListeners();

        if (controllerScript != null)
        {
            controllerScript.unhideTextOverlay();
            controllerScript.consoleTyping(false);
        }
        else
        {
            isActive = false;
        }
    }

    public void passData(List<LoadedCharacter> _loadedCharacters)
    {
        loadedCharacters = _loadedCharacters;
    }

    /// <summary>
    /// Escape held in the submitting frame closes the console without running the text.
    /// </summary>
    public void parseKeyPress(string msg)
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            hide();
        }
        else
        {
            confirmClicked();
        }
    }

    public void confirmClicked()
    {
        Logger.Log("running '" + inputField.text + "' from ConsoleScript!");
        DialogueInfo otherInfo = new DialogueInfo();
        otherInfo.sceneName = Util.currScene;
        List<string> tList = new List<string>();
        tList.Add(inputField.text);
        // The text goes in as a one-item list with a DialogueInfo that carries only the current
        // scene name. executeAll then runs with whatever list passData stored, so passData should
        // be called before the first submit.
        ActionRunner.interruptQueue(tList, otherInfo);
        ActionRunner.executeAll(loadedCharacters);
        hide();
    }
}
