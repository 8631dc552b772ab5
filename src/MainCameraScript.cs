/*
 * Forwards camera events (FOV reset, animation finished, combat sequence end) to a battlefield
 * script bound through passData. Until a script is bound, each forwarding method does nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class MainCameraScript : MonoBehaviour {
    private BattlefieldScript battlefieldScript;
    public void passData(GameObject battlefieldinstance)
    {
        // The first instance whose component lookup succeeds stays bound, and later calls leave it
        // unchanged.
        if (battlefieldinstance != null && battlefieldScript == null)
        {
            battlefieldScript = battlefieldinstance.GetComponent<BattlefieldScript>();
        }
    }

    public void resetFOV()
    {
        if (battlefieldScript != null) { battlefieldScript.resetFOV(); }
    }

    public void doneAnimating()
    {
        if (battlefieldScript != null) { battlefieldScript.doneAnimatingCamera(); }
    }
    
    public void endCombatSequence()
    {
        if (battlefieldScript != null)
        {
            Logger.Log("running endCombatSequence() in MainCameraScript");
            battlefieldScript.endCombatSequence();
        }
    }
}
