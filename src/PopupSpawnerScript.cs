/*
 * Queues popups with frame delays and creates them as children of this object. queue turns each
 * popup's delays into an absolute spawn frame by adding them up in nextDelay. Once startCounter
 * sets counter to 0, Update advances counter on each unpaused frame while popups are queued and
 * creates every queued popup whose delay equals the counter. When the queue is empty, it checks
 * the children every checkInterval frames and destroys the finished ones. When no children remain
 * and destroyOnComplete is set, it destroys the spawner itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupSpawnerScript : MonoBehaviour
{
	public int associatedWithUnit = -1;
	public int spacePos = -1;
	private int counter = -1;
	private int checkInterval = 30;
	public float animationSpeed = 1.0f;
	public Transform referenceTransform;
	public bool destroyOnComplete = true;

	List<PopupInfo> popupsQueued = new List<PopupInfo>();
	public List<GameObject> popupChildren = new List<GameObject>();

	int nextDelay = 0;
	public int checkCounter = 0;
	private int lastDelayIncrement;
	private bool startedCounter = false;
	public bool paused = false;
	private Camera worldCamera;

	/// <summary>
	/// Used to queue popups
	/// </summary>
	/// <param name="text">The content text of the popup</param>
	/// <param name="type">PopUp or PopUp3D</param>
	/// <param name="delayIncrement">Number of frames to wait before spawning next popup</param>
	/// <param name="startTiming">Extra frames added to the delay before this popup</param>
	public void queue(string text, string type, string color, int delayIncrement, int startTiming = 0)
	{
		// Example: queue("a", ..., 10) then queue("b", ..., 10, 5) gives a.delay 0 and b.delay 15,
		// and leaves nextDelay at 25.
		nextDelay += startTiming;

		PopupInfo popup = new PopupInfo();
		popup.text = text;
		popup.type = type;
		popup.color = Util.decapitalizeString(color);
		popup.delay = nextDelay;
		popupsQueued.Add(popup);

		Logger.Log("      queueing new popup within PopupSpawnerScript: " + popup.text + " with delay " + popup.delay.ToString() + "; delayIncrement = " + delayIncrement.ToString() + ", counter = " + counter.ToString());
		// Update matches delays by exact equality, so if counter has already passed this delay it
		// is pulled back to it so the popup still fires. Before startCounter, counter is -1 and is
		// not changed here for delays of 0 or more.
		if (counter > popup.delay)
		{
			counter = popup.delay;
		}
		
		nextDelay += delayIncrement;
		Logger.Log("      nextDelay increased to " + nextDelay.ToString());
	}

	public int getNextDelay()
	{
		return nextDelay;
	}

	public void setCamera(Camera useCamera)
	{
		worldCamera = useCamera;
	}

	/// <summary>
	/// Only the first call takes effect. Until it runs, counter stays -1 and Update creates and
	/// cleans up nothing.
	/// </summary>
	public void startCounter()
	{
		if (!startedCounter)
		{
			referenceTransform = gameObject.transform;
			counter = 0;
			startedCounter = true;
		}
	}

	/// <summary>
	/// Setting paused stops Update from counting. The loop also freezes or resumes each child
	/// popup's animator.
	/// </summary>
	public void pause(bool shouldPause)
	{
		paused = shouldPause;
		foreach (GameObject child in popupChildren)
		{
			child.GetComponent<PopupScript>().pause(shouldPause);
		}
	}

	void createPopup(PopupInfo popup)
	{
		// The prefab is loaded by name from "UI Objects/" plus the popup type. Passing false to
		// SetParent keeps the local zero position, so the popup appears at the spawner.
		GameObject toSpawn = Instantiate(Resources.Load("UI Objects/" + popup.type), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
		toSpawn.transform.SetParent(gameObject.transform, false);
		toSpawn.GetComponent<PopupScript>().setText(popup.text, popup.color, animationSpeed);
		if (popup.type == "PopUp3D" && worldCamera != null)
		{
			toSpawn.GetComponent<PopupScript>().setCamera(worldCamera);
		}
		popupChildren.Add(toSpawn);
		if (SoundManager.player != null && popup.text == "Dodged!")
		{
			SoundManager.player.playSound("Swoosh Dodge", null);
		}
		// Each spawn restarts the cleanup wait, so a check runs a full interval after the latest
		// popup.
		checkCounter = 0;
	}

	void Update()
	{
		if (paused == false)
		{
			if (counter > -1)
			{
				if (popupsQueued.Count > 0)
				{
					// Walking backward lets RemoveAt drop entries without skipping the ones not
					// yet visited.
					for (int i = popupsQueued.Count - 1; i >= 0; --i)
					{
						if (counter == popupsQueued[i].delay)
						{
							createPopup(popupsQueued[i]);
							popupsQueued.RemoveAt(i);
						}
					}
					// counter only advances while popups remain queued. Once the queue empties,
					// Update switches to the cleanup checks.
					counter++;
				}
				else
				{
					if (popupChildren.Count > 0)
					{
						checkCounter++;
						if (checkCounter == checkInterval)
						{
							for (int i = popupChildren.Count - 1; i >= 0; --i)
							{
								// Entries for children already destroyed elsewhere are simply
								// dropped.
								if (popupChildren[i] == null)
								{
									popupChildren.RemoveAt(i);
								}
								else if (popupChildren[i].GetComponent<PopupScript>().isDone())
								{
									Destroy(popupChildren[i]);
									popupChildren.RemoveAt(i);
								}
							}
							if (popupChildren.Count == 0 && destroyOnComplete)
							{
								Destroy(gameObject);
							}
							else
							{
								checkCounter = 0;
							}
						}
					}
					else if (destroyOnComplete)
					{
						// The queue and the child list are both empty, so the spawner removes
						// itself at once.
						Destroy(gameObject);
					}
				}
			}
		}
	}
}
