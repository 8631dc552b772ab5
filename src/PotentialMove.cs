using System.Collections.Generic;

/* the "template" brains use to decide, essentially, to which potential targets to move/attack (ie, a "move|attack"
   (mv-att) move. */
public class PotentialMove {
	public int unitID; // the unit's ID
	/// <summary>
	/// -1 means no item is used.
	/// </summary>
	public int itemID = -1; // the ID of the item they're going to use (like staves)
	public string unitName; // the unit's name
	public float moveValue; // the calculated value of the action (mv-att, use item, etc.)
	public List<int> targetingUnits = new List<int>(); // which unit(s) will be targeting this move?
	/// <summary>
	/// Stored as a two-element list, x first, then y.
	/// </summary>
	public List<int> moveToCoords; // the coords the unit will be moving to (as x,y)
	public string skillName;

	// probably this is where they're going to target: wherever the skill happens to be? (opening an instance 
	// of DisplayBattle needs exactly these—the unit and the coords being targeted)
	public List<int> targetingCoords; 
	public bool removeFromListAfter; // whether the move should be removed from the list after the calculation for the unit is done
	/// <summary>
	/// True when the distance is more than the unit's move tiles.
	/// </summary>
	public bool longRangeMove; // whether the move is a long range move (dist > move tiles)

	/// <summary>
	/// A linear scan that stops at the first match; it returns false when targetingUnits is empty.
	/// </summary>
	public bool targetsUnit(int targetID) {
		bool retVal = false;

		for (int i = 0; i < targetingUnits.Count; i++) {
			if (targetingUnits[i] == targetID) {
				retVal = true;
				break;
			}
		}

		return retVal;
	}
}
