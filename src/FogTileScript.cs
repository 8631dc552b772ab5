/*
 * Gives a fog-of-war tile its space index and grid coordinates, and turns presses and releases on
 * it into battlefield drag and release calls.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FogTileScript : MonoBehaviour
{

	public int spacePos = -1;

	public int atY = -1;

	public int atX = -1;

	private BattlefieldScript battlefieldScript;


	public void passData(BattlefieldScript _battlefieldScript, int _spacePos, int y, int x)
	{
		battlefieldScript = _battlefieldScript;
		spacePos = _spacePos;

		atY = y;
		atX = x;
	}

	private void OnMouseDown()
	{
        if (!EventSystem.current.IsPointerOverGameObject())
        {
            Logger.Log("clicked fog of war tile!");
            // Unlike FillTileScript there is no null check, so passData must run before any click.
            battlefieldScript.spaceDragging();
        }
	}
	// END OnMouseDown

	private void OnMouseUp()
	{
        if (!EventSystem.current.IsPointerOverGameObject())
        {
            Logger.Log("released fog of war tile!");
            battlefieldScript.spaceReleased();
        }
	}

}
