/*
 * Plain record pairing one or two characters with an activity name and a resigning flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class NightActivity
{
	
	public LoadedCharacter unitData;
	public LoadedCharacter unit2Data;
	public string activity;
	public bool resigning;
	
}
