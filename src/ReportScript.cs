/*
 * Shows a multi-page text report with a typewriter reveal. setText processes the title and first
 * page and starts the reveal. Update then raises maxVisibleCharacters by up to Util.dialogueSpeed
 * characters each frame while a looping writing sound plays. A click during the reveal shows the
 * whole page; a click after it moves to the next page or, on the last page, ends the report.
 * Ending hands the report to the cut scene or controller when one is set, and otherwise closes it
 * here.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ReportScript : MonoBehaviour
{

    public GameObject menuHolder;
    public CutSceneScript cutSceneScript;
    public ControllerScript controllerScript;

    public TextMeshProUGUI reportTitle;
    public TextMeshProUGUI reportText;


	/// <summary>
	/// Pages of the report; reportPage indexes the one on screen.
	/// </summary>
	private List<string> fullReport = new List<string>();

	private int reportPage = 0;
    private string currText;
    /// <summary>
    /// Length of the processed page text and the number of characters revealed so far; the reveal
    /// ends when the two meet.
    /// </summary>
    private int currTextFullLength = 0;
    private int currTextCurrLength = 0;
    private bool startAnimatingText = false;

    public bool isOpen = false;
    public bool finished = false;

    /// <summary>
    /// Tracks whether the writing loop is playing, so a new page does not start it again while it
    /// runs.
    /// </summary>
    private bool startedLoop = false;

    private int currFrame = -1;

    public void open()
    {
        menuHolder.GetComponent<MenuHolderScript>().playAppearAnim();
		isOpen = true;

        playSound("playCard");
    }
    public void close()
    {
        stopLoop("Writing");
        menuHolder.GetComponent<MenuHolderScript>().playDisappearAnim();

        finished = false;
        isOpen = false;
        
		startedLoop = false;
	}

	/// <summary>
	/// newReport must hold at least one page, because page 0 is read directly. finished is set up
	/// front for a one-page report, so the first click after its reveal ends it.
	/// </summary>
	public void setText(string newTitle, List<string> newReport)
	{
        reportTitle.text = Util.processText(newTitle, new DialogueInfo(), false, null, false);
        fullReport = newReport;
		reportPage = 0;
		finished = false;
		if (reportPage >= fullReport.Count - 1)
		{
			finished = true;
		}
        currText = Util.processText(fullReport[reportPage], new DialogueInfo(), false, null, false);

        reportText.text = currText;
        currTextFullLength = reportText.text.Length;
        currTextCurrLength = 0;
        reportText.maxVisibleCharacters = currTextCurrLength;

        Logger.Log("running setText() in ReportScript; currText = " + currText + ", reportPage = " + reportPage + " out of " + fullReport.Count + ", finished = " + finished);

        if (startedLoop == false)
        {
            playLoop("Writing");
            startedLoop = true;
        }
        startAnimatingText = true;
    }

    /// <summary>
    /// A click during a reveal completes it and stops the sound. Only a click with no reveal
    /// running plays the card sound and moves on.
    /// </summary>
    public void clicked()
    {
        Logger.Log("running clicked() in ReportScript; startAnimatingText = " + startAnimatingText + "; finished = " + finished);
        if (startAnimatingText == true)
        {
            reportText.maxVisibleCharacters = currTextFullLength;
            startAnimatingText = false;
            stopLoop("Writing");
            startedLoop = false;
        }
        else
        {
            playSound("playCard");

            if (finished == true)
            {
                endReport();
            }
            else
            {
                nextPage();
            }
        }
    }

    /// <summary>
    /// Advances and starts revealing the next page, or ends the report when stepping past the last
    /// page. finished is set once the index reaches the last page: with three pages, showing page 2
    /// marks the report finished, and the next click after the reveal calls endReport.
    /// </summary>
    public void nextPage()
    {
        reportPage += 1;
        if (reportPage < fullReport.Count)
        {
            Logger.Log("running nextPage() in ReportScript; new reportPage = " + reportPage + " out of " + (fullReport.Count - 1));
            currText = Util.processText(fullReport[reportPage], new DialogueInfo(), false, null, false);
            currTextFullLength = currText.Length;
            currTextCurrLength = 0;

            Logger.Log("   not yet done; new currText = " + currText);

            reportText.text = currText;

            if (startedLoop == false)
            {
                playLoop("Writing");
                startedLoop = true;
            }
            startAnimatingText = true;
        }
        else
        {
            endReport();
        }
		
		

		if (reportPage >= fullReport.Count - 1)
		{
			finished = true;
		}
    }

    /// <summary>
    /// Prefers the cut scene, then the controller, to hide the report; only when neither is set
    /// does this script close itself.
    /// </summary>
    private void endReport()
    {
        Logger.Log("running endReport() in ReportScript");
        if (cutSceneScript != null)
        {
            cutSceneScript.hideReport();
        }
        else if(controllerScript != null)
        {
            controllerScript.hideReport();
        }
        else
        {
            close();
        }
    }

    public void playSound(string soundName)
    {
        if (SoundManager.player != null)
        {
            SoundManager.player.playSound(soundName, null);
        }
    }
    public void playLoop(string soundName)
    {
        if (SoundManager.player != null)
        {
            SoundManager.player.playLoop(soundName, null, true);
        }
    }
    public void stopLoop(string soundName)
    {
        if (SoundManager.player != null)
        {
            SoundManager.player.stopLoop(soundName, true);
        }
    }

    /// <summary>
    /// Reveals up to Util.dialogueSpeed characters per frame, so a speed of 2 shows a 40-character
    /// page in 20 frames. Once every character is shown, the sound stops and the reveal flag
    /// clears.
    /// </summary>
    void Update()
    {
        if (startAnimatingText == true)
        {
            for (int i = 0; i < Util.dialogueSpeed; i++)
            {
                if (currTextCurrLength < currTextFullLength)
                {
                    currTextCurrLength += 1;
                    reportText.maxVisibleCharacters = currTextCurrLength;
                }
                else
                {
                    stopLoop("Writing");
                    startAnimatingText = false;
                    startedLoop = false;
                }
            }
        }
    }
}
