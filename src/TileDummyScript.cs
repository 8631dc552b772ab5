/*
 * Switches a tile between its movement overlay and its danger overlay, with exactly one of them
 * active.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;


public class TileDummyScript : MonoBehaviour {

    public GameObject movementLayer;
    public GameObject dangerLayer;
    


    public void showMoveLayer(bool shouldShow)
    {
        movementLayer.SetActive(shouldShow);
        dangerLayer.SetActive(!shouldShow);
    }



}
