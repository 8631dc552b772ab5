/*
 * Plain data describing a character portrait: palette indices (-1 until set), base offset and
 * scales, fixed face elements, and a list of accessories identified by accessoryType.
 * HeadElementPositions groups element positions under a race, gender and head ID. All three
 * accessory methods match accessoryType by exact, case-sensitive string equality.
 */
using System.Collections.Generic;
using UnityEngine;

public class PortraitValues
{
	public string pName;
	public bool isUniquePortrait;
	public string race;
	public string gender;
	public string charClass;
	public int skinPalette = -1;
	public int eyePalette = -1;
	public int hairPalette = -1;
	public int garbPalette = -1;
	public int baseX = 0;
	public float baseScale = 1.0f;
	public float overallScale = 1.0f;
	public PortraitElement head = new PortraitElement();
	public PortraitElement hairHornsSpikes = new PortraitElement();
	public PortraitElement hairHornsSpikes2 = new PortraitElement();
	public PortraitElement eyeL = new PortraitElement();
	public PortraitElement eyeR = new PortraitElement();
	public PortraitElement nose = new PortraitElement();
	public PortraitElement mouthSnout = new PortraitElement();
	public List<PortraitElement> accessories = new List<PortraitElement>();

	/// <summary>
	/// Stops at the first match. An empty list or no match returns false.
	/// </summary>
	public bool hasAccessory(string accessoryType)
	{
		bool hasIt = false;
		if (accessories.Count > 0)
		{
			for (int i = 0; i < accessories.Count; ++i)
			{
				if (accessories[i].accessoryType == accessoryType)
				{
					hasIt = true;
					break;
				}
			}
		}
		return hasIt;
	}

	/// <summary>
	/// Removes every element with this type, not just the first. Iterating backward keeps RemoveAt
	/// from skipping adjacent matches. If nothing matches, the list is left unchanged.
	/// </summary>
	public void removeAccessory(string accessoryType)
	{
		if (accessories.Count > 0)
		{
			for (int i = accessories.Count - 1; i >= 0; --i)
			{
				if (accessories[i].accessoryType == accessoryType)
				{
					accessories.RemoveAt(i);
				}
			}
		}
	}

	/// <summary>
	/// Returns the first match, or null if none matches. The returned element is the same object
	/// held in the list, so edits to it change the portrait.
	/// </summary>
	public PortraitElement getAccessory(string accessoryType)
	{
		PortraitElement getIt = null;
		if (accessories.Count > 0)
		{
			for (int i = 0; i < accessories.Count; ++i)
			{
				if (accessories[i].accessoryType == accessoryType)
				{
					getIt = accessories[i];
					break;
				}
			}
		}
		return getIt;
	}
}

public class PortraitElement
{
	public string elementID;
	public string image;
	public float elementX;
	public float elementY;
	public float elementScale;
	public string accessoryType;
}

public class HeadElementPositions
{
	public string race;
	public string gender;
	public string headID;
	public int baseX = 0;
	public float baseScale = 1.0f;
	public List<PortraitElement> elementsWithPositions = new List<PortraitElement>();
}
