/*
 * Keeps one shared in-memory list of name and email pairs, each a two-item list, and adds a pair
 * only if it is not already there.
 */
using System.Collections.Generic;
using UnityEngine;

public static class EmailList
{
	public static List<List<string>> namesAndEmails = new List<List<string>>();

	public static void addNameAndEmail(string newName, string newEmail)
	{
		if(isDuplicate(newName, newEmail) == false)
		{
			namesAndEmails.Add( new List<string>(){ newName, newEmail} );
		}
	}
	// END METHOD addNameAndEmail

	public static bool isDuplicate(string newName, string newEmail)
	{
		bool duplicateFound = false;

		for(int i = 0; i < namesAndEmails.Count; i++)
		{
			// A duplicate needs both strings to match exactly, so a known name with a new email is
			// still added.
			if(namesAndEmails[i][0] == newName && namesAndEmails[i][1] == newEmail)
			{
				duplicateFound = true;
				break;
			}
		}

		return duplicateFound;
	}

	public static List< List<string> > getNamesAndEmails()
	{
		// Returns the shared list itself, so changes made by callers change it too.
		return EmailList.namesAndEmails;
	}
}
