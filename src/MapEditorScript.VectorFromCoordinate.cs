using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Steamworks;
using UnityEngine.UI;
using TMPro;

public partial class MapEditorScript : MonoBehaviour {
#if false // left out: MapEditorScript.cs declares spaceOffset and its copy is built (README: duplicates)
	private float spaceOffset;
#endif

	public Vector3 getVectorFromCoordinate(int x, int y) {
		// Arguments go in row-then-column order, so a square at column 2, row 3 is looked up as
		// getVectorPosFromCoords(3, 2).
		int xPos = getVectorPosFromCoords(y, x);
		float xCoord = (x * spaceSize) + spaceOffset;
		float zCoord = (y * spaceSize) + spaceOffset;
		float yCoord = terrain[xPos].elevation * elevHeightUnit;
		// World z is the negated board row, so row 0 sits at z = -spaceOffset and rows run toward
		// negative z; x and row both scale by spaceSize.
		Vector3 createdVector = new Vector3(xCoord, yCoord, -zCoord);
		return createdVector;
	}
}
