using System.Collections;
using UnityEngine;

// Plays the title screen's intro, then hands the title screen on to its menus

public class IntroMovieScript : MonoBehaviour
{
	// SCENE OBJECT REFERENCES
	public TitleScreenScript titleScreenScript;

	/// <summary>
	/// How many seconds the intro runs before it ends by itself.
	/// </summary>
	public float movieLength = 3f;

	private bool hasEnded = false;

	void Start()
	{
		// TitleScreenScript.Start ends the intro at once when it has played before
		// (Util.playedIntroMovie); then it is not played again.
		if (!hasEnded)
		{
			StartCoroutine(playMovie());
		}
	}

	private IEnumerator playMovie()
	{
		yield return new WaitForSeconds(movieLength);
		end();
	}

	/// <summary>
	/// Ends the intro, whether it ran to its end or is cut short, and calls
	/// TitleScreenScript.introOver. That happens once: a later call does nothing.
	/// </summary>
	public void end()
	{
		if (hasEnded)
		{
			return;
		}
		hasEnded = true;
		titleScreenScript.introOver();
	}
}
