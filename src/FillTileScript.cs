/*
 * Forwards mouse input on a tile to the owner set by passData: the battlefield if one is set,
 * otherwise the map editor. Each handler first ignores the event when the pointer is over a UI
 * element, so clicks on overlaid UI never reach the board.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FillTileScript : MonoBehaviour
{

	/// <summary>
	/// Stays -1 until passData supplies a tile; hover calls are skipped while it is negative, but
	/// clicks still pass it on.
	/// </summary>
	private int tileBelowThis = -1;
	private BattlefieldScript battlefieldScript;
	private MapEditorScript mapEditorScript;

	public void passData(BattlefieldScript _battlefieldScript, MapEditorScript _mapEditorScript, int tileBelow=-1)
	{
		this.battlefieldScript = _battlefieldScript;
		this.mapEditorScript = _mapEditorScript;
		this.tileBelowThis = tileBelow;
	}

	private void OnMouseDown()
	{
        if (!EventSystem.current.IsPointerOverGameObject())
        {
            if (battlefieldScript != null)
            {
                battlefieldScript.spaceClicked(tileBelowThis);
            }
            else if (mapEditorScript != null)
            {   // Map Editor clicking tile
                mapEditorScript.clickTile(tileBelowThis);
            }
        }
	}
	// END OnMouseDown

	private void OnMouseUp()
	{
        if (!EventSystem.current.IsPointerOverGameObject())
        {
            if (battlefieldScript != null)
            {
                // Only the battlefield gets release events; the map editor gets none from this
                // script.
                battlefieldScript.spaceReleased();
            }
        }
	}

    void OnMouseOver()
    {
        if (!EventSystem.current.IsPointerOverGameObject())
        {
            if(tileBelowThis > -1)
            {
                if (battlefieldScript != null)
                {
                    battlefieldScript.overTile(tileBelowThis);
                }
                else if (mapEditorScript != null)
                {   // Map Editor hovering over tile
                    mapEditorScript.overTile(tileBelowThis);
                }
            }

            // A right-click over the tile cancels only on the battlefield.
            if (Input.GetMouseButtonDown(1))
            {
                if (battlefieldScript != null)
                {
                    battlefieldScript.cancelButton();
                }
            }
        }
    }
}
