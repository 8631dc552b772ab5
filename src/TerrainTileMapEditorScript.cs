/*
 * A map-editor tile that forwards clicks and hover to MapEditorScript using the tile number set by
 * passData, and tints itself by sector.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class TerrainTileMapEditorScript : MonoBehaviour
{
    private MapEditorScript mapEditorScript;
    [SerializeField]
    private int tileNum = -1;

    public Color sectorColor = Color.grey;
    [SerializeField]
    private int sectorID;

    public void passData(MapEditorScript _mapEditorScript, int _tileNum)
    {
        mapEditorScript = _mapEditorScript;
        tileNum = _tileNum;
    }

    public void setSector(int newSectorID)
    {
        sectorID = newSectorID;

        // IDs 0 to 7 pick a colour, and any other ID keeps the current sectorColor. The result is
        // then scaled by 0.65 on all four channels, so red becomes (0.65, 0, 0, 0.65).
        switch (sectorID)
        {
            case 0: // red
                sectorColor = Color.red;
                break;

            case 1: // green
                sectorColor = Color.green;
                break;

            case 2: // blue
                sectorColor = Color.blue;
                break;

            case 3: // yellow
                sectorColor = Color.yellow;
                break;

            case 4: // cyan
                sectorColor = Color.cyan;
                break;

            case 5: // white
                sectorColor = Color.white;
                break;

            case 6: // black
                sectorColor = Color.black;
                break;

            case 7: // magenta
                sectorColor = Color.magenta;
                break;

        }

        // and mute the color a little
        sectorColor *= 0.65f;
    }

    public int getTileNum()
    {
        return tileNum;
    }

    private void OnMouseDown()
    {
        // Clicks over UI elements are ignored, so menus drawn above the map do not also reach the
        // tile.
        if (!EventSystem.current.IsPointerOverGameObject())
        {
            mapEditorScript.clickTile(tileNum);
        }
    }

    private void OnMouseOver()
    {
        if (!EventSystem.current.IsPointerOverGameObject())
        {
            mapEditorScript.overTile(tileNum);

            // A right-button press on a hovered tile also starts drag panning.
            if (Input.GetMouseButtonDown(1))
            {
                mapEditorScript.startDragPanning();
            }
        }
    }
}
