using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.IO;

public class EmailSignUpScript : MonoBehaviour
{

	public CanvasGroup cg;

	public TMP_InputField nameInputField;

	private string playerName;

	public TMP_InputField emailInputField;

	private string playerEmail;

	/// <summary>
	/// Filled in show(), so Tab does nothing before the panel is first shown.
	/// </summary>
	private List<TMP_InputField> fieldSets = new List<TMP_InputField>();

	/*
    * Description: This method shows the email sign-up canvasgroup.
    * 
    * Parameters: void
    * 
    * Returns: void
    */
    public void show()
	{
		cg.alpha = 1f;
		cg.interactable = true;
		cg.blocksRaycasts = true;

		fieldSets = new List<TMP_InputField>()
		{
			nameInputField,
			emailInputField
		};
	}

	/*
    * Description: This method hides the email sign-up canvasgroup.
    * 
    * Parameters: void
    * 
    * Returns: void
    */
    public void hide()
	{
		cg.alpha = 0f;
		cg.interactable = false;
		cg.blocksRaycasts = false;
	}

	/*
    * Description: This method ensures proper field focus when clicking tab.
    * 
    * Parameters: void
    * 
    * Returns: void
    */
    public void focusOnNextInputField()
	{
		Logger.Log("   detected Tab press in EmailSignUpScript! focusing on next input field...");

		for(int i = 0; i < fieldSets.Count; i++)
		{
			Logger.Log("     fieldSets[ " + i + " ].isFocused = " + fieldSets[i].isFocused);
			if(fieldSets[i].isFocused)
			{
			    // Tab wraps from the last field back to the first.
			    if (i < fieldSets.Count - 1)
                fieldSets[i + 1].ActivateInputField();
			    else
				fieldSets[0].ActivateInputField();

				break;
			}
		}
		// END for(int i = 0; i < fieldSets.Count; i++)
	}
	// END METHOD focusOnNextInputField

	/*
    * Description: This method is called from the Deny Email Sign Up Button, to both
    * complete the email sign up and then hide the canvasgroup.
    * 
    * Parameters: void
    * 
    * Returns: void
    */
    public void completeSignUpAndHide()
	{
		if(completeSignUp())
		{
			hide();
		}
	}

	public void clickedComplete()
	{
		completeSignUp();
	}

	public void hitEnter()
	{
		// playerName and playerEmail are only set by completeSignUp, so before the first call both
		// are null and this check passes.
		if(playerName != "" || playerEmail != "")
		{
			completeSignUp();
		}
	}

	public bool completeSignUp()
	{
		bool validSignUp = false;
		this.playerName = nameInputField.text;
		this.playerEmail = emailInputField.text;

		Logger.Log("running completeSignUp(); playerName = " + playerName + ", playerEmail = " + playerEmail);

		// The e-mail check only requires an '@' and a '.' somewhere in the text.
		if(playerName != "" && playerEmail != "")
		{
			if(playerEmail.Contains("@") && playerEmail.Contains("."))
			{
				// The existing file for today is merged in first, because saveEmails rewrites the
				// whole file from the list.
				loadEmails();
				EmailList.addNameAndEmail(playerName, playerEmail);
				saveEmails();

				nameInputField.text = "";
				emailInputField.text = "";

				nameInputField.ActivateInputField();

				playSound("menuSelect");

				validSignUp = true;

            }else{
				playSound("menuError");
			}
		}else{
			playSound("menuError");
		}

		return validSignUp;
	}
	// END METHOD completeSignUp

	private void playSound(string soundName)
	{
		if(SoundManager.player != null)
		{
			SoundManager.player.playSound(soundName);
		}
	}

	private string getEmailsFileName()
    {
		string fullFolderName = Util.getCustomContentPath("Emails");
		if(!Directory.Exists(fullFolderName))
		{
			Debug.Log("   emails directory does not yet exist! creating the directory.");
			Directory.CreateDirectory(fullFolderName);
		}

		// One file per system date, so entries from different days go to separate files.
		string fullFileName = fullFolderName + "/Emails " + Util.getSystemDate() + ".txt";
		return fullFileName;
	}

	private void loadEmails()
    {
		string saveFile = getEmailsFileName();
        if (File.Exists(saveFile))
        {
			string[] lines = File.ReadAllLines(saveFile);
			int lCount = 0;
			foreach(var l in lines)
			{
				// The first two lines are the header and a blank line written by saveEmails, so
				// they are skipped.
				if(lCount > 1)
				{
					// Each line is split into two parts at ','; a line without a comma is skipped.
					List<string> entry = Util.splitStringInTwo(l, ',');
					if(entry.Count > 1)
					{
						EmailList.addNameAndEmail(entry[0], entry[1]);
					}
				}
				lCount++;
			}

		}
		// END if file exists
	}
	// END METHOD loadEmails

	private void saveEmails()
	{
		string saveFile = getEmailsFileName();
		// CreateText overwrites the file, so the header and every entry held in memory are
		// rewritten each time.
		StreamWriter emailsFile = File.CreateText(saveFile);
	    emailsFile.WriteLine( Util.getGameName() + " version " + Util.getVersionNum() + ";  Last Updated: " + Util.getSystemDateAndTime() );
	    emailsFile.WriteLine("");

        List< List<string> > emails = EmailList.getNamesAndEmails();

		Logger.Log("running saveEmails(); " + emails.Count + " names and emails getting saved to file " + saveFile);
		for(int i = 0; i < emails.Count; i++)
		{
			// A comma in the name would make loadEmails split the entry in the wrong place.
			emailsFile.WriteLine( emails[i][0] + "," + emails[i][1] );
		}

		emailsFile.Close();
		Debug.Log("...saved " + saveFile + ".");
	}
	// END METHOD saveEmails
}
