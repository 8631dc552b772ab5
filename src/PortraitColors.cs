/*
 * Palette holds a named set of colour adjustments: hue, lightness, saturation and contrast.
 * PortraitColors keeps a serializable list of them that can be added to and searched by
 * subcategory.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Palette
{
	public string category = "";
	public string subcategory = "";
	public string paletteName = "";
	public float hue = 0;
	public int num = -1;

	public float lightness = 1.0f;
	public float saturation = 1.0f;
	public float contrast = 1.0f;

	public Palette()
	{

	}
}//end of Palette 


[System.Serializable]
public class PortraitColors
{
	public string palettesName = "";
	public List<Palette> palettes = new List<Palette>();


	public PortraitColors(List<Palette> fromPalettes = null)
	{
		if (fromPalettes != null)
			palettes = fromPalettes;
	}

	public List<Palette> add(Palette newPalette)
	{
		palettes.Add(newPalette);

		return palettes;
	}

	public Palette getPalette(string subcategory)
	{
		Palette returnPalette = new Palette();

		//Cycle through palettes:
		for (int n = 0; n < palettes.Count; n++)
		{
			// There is no break, so the last matching palette wins. If none matches, a fresh
			// default Palette is returned (num -1, factors 1.0) instead of null.
			if (palettes[n].subcategory == subcategory)
				returnPalette = palettes[n];
		}

		return returnPalette;
	}



}
