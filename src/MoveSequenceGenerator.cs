/*
 * Rebuilds a unit's step-by-step route to a chosen destination by walking backward from it across
 * the moveableSpots grid, taking at each step a neighbor whose spaceVal is one lower, until
 * stepVal steps are made. passData must run first to load the grid, destination and rotation.
 * findMovesSequence then fills pathSeq, movesSeq (in forward order), facingSeq, elevShifts and
 * coordsSequence. The neighbor search order is randomized per step, and the previous call's
 * choices are kept, so repeated calls can give different routes, for example after one crosses an
 * allied trap. adjustFacingSequence later re-derives the facings for a new rotation.
 */
using System;
using System.Collections.Generic;

public class MoveSequenceGenerator
{	
	/// <summary>
	/// Direction labels in forward order, which is the reverse of pathSeq.
	/// </summary>
	public List<string> movesSeq = new List<string>();
	/// <summary>
	/// Direction labels in the order they were found, from the destination backward.
	/// </summary>
	public List<string> pathSeq = new List<string>();
	public List<string> facingSeq = new List<string>();
	/// <summary>
	/// One elevation shift per step, prepended as each step is found so that it lines up with
	/// movesSeq.
	/// </summary>
	public List<int> elevShifts = new List<int>();
	BattlefieldScript battlefieldScript;
	int moverID;
	/// <summary>
	/// Destination cell; the backward walk starts here, and this cell itself is never added to
	/// coordsSequence.
	/// </summary>
	public int coordY;
	public int coordX;
	int stepVal;
	string moveType;
	List<int> movingFromCoords;
	List<SpaceRow> moveableSpots;
	int moverArmy;
	/// <summary>
	/// Cells entered during the backward walk, in walk order; the allied-trap check reads it.
	/// </summary>
	List<List<int>> coordsSequence;
	List<List<int>> avoidTrapCoords;
	/// <summary>
	/// Modifier and order picked at each step of the previous call, used to steer the next call
	/// toward a different route.
	/// </summary>
	List<List<int>> lastModifierAndOrderSequence;
	/// <summary>
	/// Rotation in degrees; only 90, -90 and plus or minus 180 change the facings.
	/// </summary>
	public int rotatedTo;
	/// <summary>
	/// Walk cursor, which moves one cell for each link found.
	/// </summary>
	int lastY;
	int lastX;
	
	// pass initial data
	public void passData(BattlefieldScript _battlefieldScript, MoveData moveData, int destY, int destX, int stepsToReach, int _rotatedTo, List<List<int>> _avoidTrapCoords = null)
	{
		moverID = moveData.uniqueID;
		coordY = destY;
		coordX = destX;
		movingFromCoords = moveData.movingFromCoords;
		battlefieldScript = _battlefieldScript;
		stepVal = stepsToReach;
		moveableSpots = moveData.moveableSpots;
		moveType = moveData.moveType;
		moverArmy = moveData.unitArmy;
		rotatedTo = _rotatedTo;
		avoidTrapCoords = _avoidTrapCoords;
	}
	
	/// <summary>
	/// Logs the grid row by row, showing -1 cells as x and the mover's starting cell as X; the
	/// header labels 16 columns, with the digits wrapping after 9.
	/// </summary>
	private void displayMoveableSpots()
	{
		Logger.Log("-------- moveableSpots! --------");
		Logger.Log("      0 1 2 3 4 5 6 7 8 9 0 1 2 3 4 5");
		for(int r = 0; r < moveableSpots.Count; r++)
		{
			string mapRow = "";
			for(int c = 0; c < moveableSpots[r].col.Count; c++)
			{
				int tVal = moveableSpots[r].col[c].spaceVal;
				string tileDisplay = tVal.ToString();
				if(tVal == -1)
					tileDisplay = "x";
				if(r == movingFromCoords[0] && c == movingFromCoords[1])
					mapRow += "X";
				else
					mapRow += tileDisplay;
				mapRow += " ";
			}
			Logger.Log(r.ToString() + ":   " + mapRow);
		}
	}
	
	// start seq
	public bool findMovesSequence()
	{
		// -------------
		// FIND IT HERE:
		// -------------
		bool foundIt = true;
		List<List<int>> modifierAndOrderSequence = new List<List<int>>();
		
		coordsSequence = new List<List<int>>();
		pathSeq = new List<string>();
		movesSeq = new List<string>();
		facingSeq = new List<string>();
		
		// reset the lasts
		int lastngY = coordY;
		int lastngX = coordX;
		lastY = lastngY;
		lastX = lastngX;
		
		int lmosIterator = 0;
		
		// Past choices only line up with this walk if it has the same step count, so otherwise
		// they are dropped; a previous call that stopped early also left a shorter list.
		if(lastModifierAndOrderSequence != null && stepVal != lastModifierAndOrderSequence.Count)
			lastModifierAndOrderSequence = new List<List<int>>();
		
		// iterations is the spaceVal the next cell must hold, counting down to 0; for example
		// stepVal 3 seeks the values 2, 1 and 0, giving three steps.
		for(int iterations = stepVal - 1; iterations >= 0; iterations--)
		{
			bool foundNextLink = false;
			
			int mod = 0; // -1 or 1, whether decrementing or incrementing
			int order = 0; // 0 or 1, vertical or horizontal preceding
			List<int> modOpts = new List<int>();
			modOpts.Add(1);
			modOpts.Add(-1);
			List<int> orderOpts = new List<int>();
			orderOpts.Add(0);
			orderOpts.Add(1);
			
			// cull out any of the last preferred vals
			//   and alternate order when possible
			if(lastModifierAndOrderSequence != null && lmosIterator < lastModifierAndOrderSequence.Count)
			{
				// On a repeat call, half the time the previous modifier is culled from the
				// options, and otherwise the previous order is, so each step changes at least one
				// of its prior choices.
				if(Util.getRandomInt(0, 2) == 0)
					modOpts = Util.cullIntFromList(modOpts, lastModifierAndOrderSequence[lmosIterator][0]);
				else
					orderOpts = Util.cullIntFromList(orderOpts, lastModifierAndOrderSequence[lmosIterator][1]);
			}
			
			// pick preferred modifier value
			int tMod = UnityEngine.Random.Range(0, modOpts.Count);
			// tMod lies in [0, modOpts.Count) because the int overload of Random.Range excludes
			// its maximum, so the index stays valid with one or two options left.
			mod = modOpts[tMod];
			
			// pick preferred order value
			int tOrder = UnityEngine.Random.Range(0, orderOpts.Count);
			order = orderOpts[tOrder];
			
			// Recorded even when this step then fails, so the saved list covers every attempted
			// step.
			modifierAndOrderSequence.Add(new List<int>());
			modifierAndOrderSequence[modifierAndOrderSequence.Count-1].Add(mod);
			modifierAndOrderSequence[modifierAndOrderSequence.Count-1].Add(order);
			
			// Each check returns at once when a link is already found, so the first match in call
			// order wins; with mod 1 and order 0 the tries are row -1, column -1, row +1, column
			// +1, while mod -1 tries +1 before -1.
			if(mod == 1)
			{
				for(int i = -1; i < 2; i+=2)
				{
					if(order == 0)
					{
						foundNextLink = checkVertLink(foundNextLink, i, iterations);
						foundNextLink = checkHorizLink(foundNextLink, i, iterations);
					}
					else
					{
						foundNextLink = checkHorizLink(foundNextLink, i, iterations);
						foundNextLink = checkVertLink(foundNextLink, i, iterations);
					}
				}
			}
			else
			{
				for(int i = 1; i > -2; i-=2)
				{
					if(order == 0)
					{
						foundNextLink = checkVertLink(foundNextLink, i, iterations);
						foundNextLink = checkHorizLink(foundNextLink, i, iterations);
					}
					else
					{
						foundNextLink = checkHorizLink(foundNextLink, i, iterations);
						foundNextLink = checkVertLink(foundNextLink, i, iterations);
					}
				}
			}
			// A dead end ends the walk, and the outputs keep only the steps found so far.
			if(!foundNextLink)
			{
				// break, unable to find moveable space
				foundIt = false;
				break;
			}
			lmosIterator++;
		}
		
		
		lastModifierAndOrderSequence = Util.cloneIntDoubleList(modifierAndOrderSequence);
		
		// -----------
		// sequencing
		// -----------
		for(int iterations = pathSeq.Count - 1; iterations >= 0; iterations--)
		{
			// pathSeq runs from the destination back toward the start, so reversing it gives
			// forward order: Up, Up, Left becomes Left, Up, Up.
			movesSeq.Add(pathSeq[iterations].ToString());
		}
		
		// -------------------
		// calc unit's facing
		// -------------------
		for(int iterations = 0; iterations < movesSeq.Count; iterations++)
		{
			string adjustedFacing = getAdjustedFacing(movesSeq[iterations].ToString());
			facingSeq.Add(adjustedFacing);
		}
		
		// allied trap proximity
		if(avoidTrapCoords != null && coordsSequence.Count > 1)
		{
			// Runs only with a trap list and more than one walked cell; break leaves only the
			// inner loop, so later cells are still checked and can log further hits.
			for(int i = 0; i < coordsSequence.Count; i++)
			{
				for(int j = 0; j < avoidTrapCoords.Count; j++)
				{
					if(coordsSequence[i][0] == avoidTrapCoords[j][0] && coordsSequence[i][1] == avoidTrapCoords[j][1])
					{
						Logger.Log("   allied trap detected at " + coordsSequence[i][0] + " , " + coordsSequence[i][1] + "!");
						foundIt = false;
						break;
					}
				}
			}
		}
		
		return foundIt;
	}
	
	// go through possibilities
	private bool checkVertLink(bool foundNextLink, int i, int iterations)
	{
		// A link that is already found passes straight through, which lets the caller chain four
		// checks and keep the first hit.
		if(foundNextLink)
			return foundNextLink;
		else
		{
			// Only the row is bounds-checked. The cell must hold exactly the value being sought,
			// and its elevation must differ by less than 2 unless the mover flies; the shift is
			// read with the new cell as the destination before the cursor moves.
			if(lastY + i >= 0 && lastY + i < moveableSpots.Count
				&& moveableSpots[lastY + i].col[lastX].spaceVal == iterations)
			{
				// confirm elevation first
				if(battlefieldScript.getElevDiff(lastY, lastX, lastY + i, lastX) < 2
					|| moveType == "Flying")
				{
					// get elev shift val 
					int tElevShift = battlefieldScript.getElevShift(lastY + i, lastX, lastY, lastX, false, false); // dest is where he's trying to go
					
					
					lastY += i;
					foundNextLink = true;
					// A row step of +1 is labeled Up and -1 Down.
					if(i > 0)
						pathSeq.Add("Up");
					else
						pathSeq.Add("Down");
					
					// Inserting at the front, because steps are found backward, leaves elevShifts
					// in forward order like movesSeq.
					elevShifts.Insert(0, tElevShift);
					coordsSequence.Add(new List<int>());
					coordsSequence[coordsSequence.Count - 1].Add(lastY);
					coordsSequence[coordsSequence.Count - 1].Add(lastX);
				}
			}
			return foundNextLink;
		}
	}
	private bool checkHorizLink(bool foundNextLink, int i, int iterations)
	{
		if(foundNextLink)
			return foundNextLink;
		else
		{
			// The width comes from row 0, so all rows are taken to be equally wide; a column step
			// of +1 is labeled Left and -1 Right.
			if(lastX + i >= 0 && lastX + i < moveableSpots[0].col.Count
				&& moveableSpots[lastY].col[lastX + i].spaceVal == iterations)
			{
				// confirm elevation first
				if(battlefieldScript.getElevDiff(lastY, lastX, lastY, lastX + i) < 2
					|| moveType == "Flying")
				{
					// get elev shift val 
					int tElevShift = battlefieldScript.getElevShift(lastY, lastX + i, lastY, lastX, false, false); // dest is where he's trying to go
					
					lastX += i;
					foundNextLink = true;
					if(i > 0)
						pathSeq.Add("Left");
					else
						pathSeq.Add("Right");
					
					elevShifts.Insert(0, tElevShift);
					coordsSequence.Add(new List<int>());
					coordsSequence[coordsSequence.Count - 1].Add(lastY);
					coordsSequence[coordsSequence.Count - 1].Add(lastX);
				}
			}
			return foundNextLink;
		}
	}
	
	/// <summary>
	/// Re-derives each facing from movesSeq under the new rotation; it depends on findMovesSequence
	/// having filled facingSeq and movesSeq with equal counts.
	/// </summary>
	public void adjustFacingSequence(int _rotatedTo)
	{
		rotatedTo = _rotatedTo;
		
		Logger.Log("adjusting facing sequence in TileMoverScript at " + coordY + " , " + coordX);
		List<string> adjFacSeq = new List<string>();
		for(int i = 0; i < facingSeq.Count; i++)
		{
			string adjustedFacing = getAdjustedFacing(movesSeq[i].ToString());
			adjFacSeq.Add(adjustedFacing);
		}
		facingSeq = Util.cloneStringList(adjFacSeq);
	}
	
	/// <summary>
	/// A rotation of 90 turns the direction one way, -90 the other way, and plus or minus 180 gives
	/// the opposite; any other value returns it unchanged.
	/// </summary>
	private string getAdjustedFacing(string forFacing)
	{
		string adjFacing = forFacing;
		if(rotatedTo == 90)
		{
			adjFacing = Util.getTurnedFacing(forFacing, false);
		}
		else if(rotatedTo == -90)
		{
			adjFacing = Util.getTurnedFacing(forFacing, true);
		}
		else if(UnityEngine.Mathf.Abs(rotatedTo) == 180)
		{
			adjFacing = Util.getOppositeFacing(forFacing);
		}
		return adjFacing;
	}
}
