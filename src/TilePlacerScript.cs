/*
 * Placement tile that records its grid position, what to place, how many, for which army and in
 * what context. A click logs the position, count and type. Start and Update have empty bodies.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class TilePlacerScript : MonoBehaviour {

    private GameObject battlefieldInstance; //setReference
    public List<string> movesSeq = new List<string>();

    public int coordY;
    public int coordX;

    //placement data
    private int howMany;
    private string ofType;
    private int forPlayer; //player number of owning player, or -1 for enemy units
    private string context;


    // Use this for initialization
    void Start() {

    }

    /// <summary>
    /// The parent object, placement type, count, army and context are all stored as given, with no
    /// checks.
    /// </summary>
    public void passData(GameObject theParent, int atCoordY, int atCoordX, string placing, int ofNumber, int whichArmy, string theContext) {
        coordY = atCoordY;
        coordX = atCoordX;
        battlefieldInstance = theParent;

        howMany = ofNumber;
        ofType = placing;
        forPlayer = whichArmy;
        context = theContext;

    }

    private void OnMouseDown() {
        placerTileClicked();
    }

    public void placerTileClicked() {
        Logger.Log("Mouse clicked on TilePlacer at " + this.coordY + " , " + this.coordX + "; placing " + this.howMany + " " + ofType + "(s)");
    }

    // Update is called once per frame
    void Update() {

    }





}
