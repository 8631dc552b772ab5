/*
 * Holds the completion flag that doneAnimating sets and PopupScript.isDone reads.
 */
using UnityEngine;

public class PopupTextScript : MonoBehaviour
{
	public bool readyToDie = false;

	public void doneAnimating()
	{
		readyToDie = true;
	}
}
