/*
 * Holds one board row of move data; fillRow appends fresh unvisited squares.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpaceRow {
	public List<SpaceMoveData> col = new List<SpaceMoveData>();

	public void fillRow (int width) {
		for (int i = 0; i < width; i++) {
			col.Add (new SpaceMoveData ());
		}
	}
}
