/*
 * A battlefield tile that shows or hides its grid overlay and forwards press, release, hover and
 * right-click cancel to BattlefieldScript with its tile number.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class TerrainTileScript : MonoBehaviour
{
    private BattlefieldScript battlefieldScript;
    private int tileNum = -1;
    public GameObject gridTile;

    public void passData(BattlefieldScript _battlefieldScript, int _tileNum, bool shouldShowGrid)
    {
        battlefieldScript = _battlefieldScript;
        tileNum = _tileNum;

        if (shouldShowGrid)
        {
            showGrid();
        }
        else
        {
            hideGrid();
        }
    }

    public void showGrid()
    {
        gridTile.SetActive(true);
    }

    public void hideGrid()
    {
        gridTile.SetActive(false);
    }

    private void OnMouseDown()
    {
        // Presses over UI are ignored.
        if (!EventSystem.current.IsPointerOverGameObject())
        {
            battlefieldScript.spaceClicked(tileNum);
        }
    }

    private void OnMouseUp()
    {
        // Releases over UI are also skipped, so a press that ends over a menu never reaches
        // spaceReleased.
        if (!EventSystem.current.IsPointerOverGameObject())
        {
            battlefieldScript.spaceReleased();
        }
    }

    private void OnMouseOver()
    {
        if (!EventSystem.current.IsPointerOverGameObject())
        {
            battlefieldScript.overTile(tileNum);

            if (Input.GetMouseButtonDown(1))
            {
                battlefieldScript.cancelButton();
            }
        }
    }
}
