/*
 * Drives one spawned popup. setText fills in the text, lowers the largest font size for longer
 * strings, picks a colour by lowercase name and sets the animator speed. pause freezes the
 * animator or resumes it at the stored speed. isDone reports completion through a child
 * component's flag, which PopupSpawnerScript polls before it destroys the popup.
 */
using UnityEngine;
using TMPro;

public class PopupScript : MonoBehaviour
{
	public Animator animator;
	public TextMeshProUGUI popupText;
	public Canvas displayCanvas;
	public int maxFontSize = 24;
	public float animationSpeed = 1.0f;
	public PopupTextScript childScript;

	Color white = new Color(1f, 1f, 1f);
	Color cyan = new Color(0f, .9f, 1f);
	Color green = new Color(.12f, 1f, 0f);
	Color pink = new Color(1f, .45f, .85f);
	Color red = new Color(1f, 0f, 0f);
	Color maroon = new Color(.45f, 0f, 0f);

	void Start()
	{
	}

	/// <summary>
	/// A speed of 0 freezes the animation in place. Resuming uses animationSpeed, the value last
	/// passed to setText.
	/// </summary>
	public void pause(bool shouldPause)
	{
		if (shouldPause)
		{
			animator.speed = 0f;
		}
		else
		{
			animator.speed = animationSpeed;
		}
	}

	/// <summary>
	/// Example with maxFontSize 24: "Miss" (4 chars) keeps 24; "Crit!!" (6 chars) gets
	/// Util.roundToInt(19.2); 7 or more chars get Util.roundToInt(14.4). A colour name outside the
	/// six listed, such as PopupInfo's default "yellow", leaves the text colour as it was.
	/// </summary>
	public void setText(string toStr, string color, float atSpeed)
	{
		if (popupText != null)
		{
			popupText.text = toStr;
			if (toStr.Length < 5)
			{
				popupText.fontSizeMax = maxFontSize;
			}
			else if (toStr.Length < 7)
			{
				popupText.fontSizeMax = Util.roundToInt((float)maxFontSize * .8f);
			}
			else
			{
				popupText.fontSizeMax = Util.roundToInt((float)maxFontSize * .6f);
			}
			if (color == "white")
			{
				popupText.color = white;
			}
			else if (color == "cyan")
			{
				popupText.color = cyan;
			}
			else if (color == "green")
			{
				popupText.color = green;
			}
			else if (color == "pink")
			{
				popupText.color = pink;
			}
			else if (color == "red")
			{
				popupText.color = red;
			}
			else if (color == "maroon")
			{
				popupText.color = maroon;
			}
			// The speed is stored so that a later pause(false) resumes at this speed.
			animationSpeed = atSpeed;
			animator.speed = animationSpeed;
		}
	}

	public void setCamera(Camera useCamera)
	{
		displayCanvas.worldCamera = useCamera;
	}

	public bool isDone()
	{
		return childScript.readyToDie;
	}
}

/// <summary>
/// The spawner's queue entry for one popup. delay is the absolute value of the spawner's frame
/// counter at which the popup is created, not a gap from the previous popup.
/// </summary>
public class PopupInfo
{
	public string text;
	public string type;
	public string color = "yellow";
	public int delay;
}
