/*
 * Keeps a queue of messages and shows the first one, with a continue hint while more are waiting
 * behind it. Each click drops the message at the head, and an empty queue hides the box. Showing
 * and hiding go through the menu holder's animations when one is assigned, and otherwise directly
 * through the canvas group.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class MessageBoxScript : MonoBehaviour {
	private List<string> allMessages = new List<string>();
	public TextMeshProUGUI messageBoxText;
	public TextMeshProUGUI nextBoxText;
	public CanvasGroup canvasGroup;
	public MenuHolderScript menuHolder;

	public void addMessage(string newMessage) {
		allMessages.Add(newMessage);
		setText();
		appear();
	}

	public void clearMessages() {
		allMessages = new List<string>();
		setText();
	}

	public void setText() {
		if (allMessages.Count > 1) {
			nextBoxText.text = "< Click to continue. >";
		} else {
			nextBoxText.text = "";
		}
		// Hiding on an empty queue covers both clearMessages and the click on the last message.
		if (allMessages.Count > 0) {
			messageBoxText.text = allMessages[0];
		} else {
			disappear();
		}
	}

	public void boxClicked() {
		if (allMessages.Count > 0) {
			allMessages.RemoveAt(0);
		}
		setText();
	}

	public int messagesRemaining() {
		return allMessages.Count;
	}


	private void appear() {
		if (menuHolder != null) {
			menuHolder.playAppearAnim();
		} else {
			canvasGroup.alpha = 1f;
			canvasGroup.blocksRaycasts = true;
		}
		return;
	}

	private void disappear() {
		if (menuHolder != null) {
			menuHolder.playDisappearAnim();
		} else {
			messageBoxText.text = "";
			canvasGroup.alpha = 0f;
			canvasGroup.blocksRaycasts = false;
		}
		return;
	}
}
