/*
 * Passes mouse hover over this object's collider on to the map editor.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InvisiQuadScript : MonoBehaviour
{
    private BattlefieldScript battlefieldScript;
    private MapEditorScript mapEditorScript;

    public void passData(BattlefieldScript _battlefieldScript, MapEditorScript _mapEditorScript)
    {
        battlefieldScript = _battlefieldScript;
        mapEditorScript = _mapEditorScript;
    }

    /// <summary>
    /// Unity calls this each frame the mouse is over the collider. Hover is ignored while the
    /// pointer is over a UI element, and it does nothing unless passData supplied a map editor.
    /// </summary>
    private void OnMouseOver() {
        if (!EventSystem.current.IsPointerOverGameObject()) {
            if (mapEditorScript != null) {
                mapEditorScript.overInvisiQuad();
            }
        }
    }
}
