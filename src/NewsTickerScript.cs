/*
 * Cycles a scrolling headline through items loaded from an XML news feed. updateNews must run
 * before begin, since it records the text's start position and loads the items. Each item is
 * shown, starts scrolling after animationDelay and, when there is more than one item, stops at
 * itemDuration, starts fading 2 seconds later and, once faded, gives way to the next item in a
 * wrapping loop. Clicking opens the current item's url if it has one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class NewsTickerScript : MonoBehaviour
{
	public TextMeshProUGUI newsTickerText;
	public LoadXML xmlLoader;
	
	public bool paused = true;
	/// <summary>
	/// Durations and delays are in seconds, while tickerSpeed and fadeRate are applied once per
	/// frame.
	/// </summary>
	public float itemDuration = 6;
	public float animationDelay = 3;
	public float tickerSpeed = 3;
	public float fadeRate = .025f;
	public string newsFeedURL = "https://www.newsfeed.example/_OnlineGameInfo/_GameOnlineInfo.xml";
	string newsURL = "";
	
	Vector3 startPos;
	bool animateTicker = false;
	bool fadeOut = false;
	public CanvasGroup fader;
	
	int currNewsItemPos;
	int totalNewsItems;
	List<Dictionary<string, string>> newsItems;
	
	public void updateNews()
	{
		startPos = newsTickerText.rectTransform.position;
		newsItems = xmlLoader.loadNewsFrom(newsFeedURL);
		totalNewsItems = newsItems.Count;
		Logger.Log("loaded " + newsItems.Count + " news items in NewsTickerScript!");
	}
	
	public void begin()
	{
		paused = false;
		displayNextItem();
	}
	
	public IEnumerator waitToAnimate(float delay)
	{
		yield return new WaitForSeconds(delay);
		animateTicker = true;
	}
	
	public IEnumerator advanceTicker(float delay)
	{
		yield return new WaitForSeconds(delay);
		animateTicker = false;
		StartCoroutine(waitToFade(2));
	}
	
	public IEnumerator waitToFade(float delay)
	{
		yield return new WaitForSeconds(delay);
		fadeOut = true;
	}
	
	void resetTickerPos()
	{
		newsTickerText.rectTransform.position = startPos;
		animateTicker = false;
		fader.alpha = 1;
		fadeOut = false;
	}
	
	void displayNextItem()
	{
		if(gameObject.activeSelf)
		{
			resetTickerPos();
			if(newsItems != null)
			{
				if(newsItems.Count > 0)
				{
					string txtVal = "";
					// A missing txt key leaves txtVal null, so nothing is shown and no timers
					// start for this item.
					newsItems[currNewsItemPos].TryGetValue("txt", out txtVal);
					if(txtVal != null)
					{
						newsTickerText.text = txtVal + "  ";
						// newsURL ends up null when the item has no url key, which clickTicker
						// checks for.
						newsItems[currNewsItemPos].TryGetValue("url", out newsURL);
						
						currNewsItemPos += 1;
						if(currNewsItemPos >= totalNewsItems)
							currNewsItemPos = 0;
						
						// Both timers start together, so itemDuration counts from display; with
						// the defaults 3 and 6, the text scrolls for 3 seconds, waits 2, then
						// fades over about 40 frames at .025.
						StartCoroutine(waitToAnimate(animationDelay));
						// A single item keeps scrolling, with no fade and no advance.
						if(totalNewsItems > 1)
						{
							StartCoroutine(advanceTicker(itemDuration));
						}
					}
				}
			}
			else
			{
				Logger.Log("ERROR: could not load news items");
			}
		}
	}
	
	public void clickTicker()
	{
		Logger.Log("running clickTicker() in NewsTickerScript");
		if(newsURL != null && newsURL != "")
		{
			Logger.Log("   opening newsURL " + newsURL + "!");
			Application.OpenURL(newsURL);
		}
		else
			Logger.Log("   ...but no newsURL is loaded.");
	}
	
	void Update()
	{
		if(fadeOut)
		{
			fader.alpha -= fadeRate;
			if(fader.alpha < .0001f)
			{
				// displayNextItem restores the alpha and clears fadeOut, so this fires once per
				// fade.
				displayNextItem();
			}
		}
		else if(animateTicker)
		{
			Vector3 shiftDistance = newsTickerText.rectTransform.position;
			shiftDistance.x -= tickerSpeed;
			newsTickerText.rectTransform.position = shiftDistance;
		}
	}
}
