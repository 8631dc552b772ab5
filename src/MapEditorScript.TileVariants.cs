/*
 * Picks the variant name for one map tile by adding a suffix to baseID, based on its eight
 * neighbors in the row-major terrain array. Hazard base tiles keep their name, and with
 * allowFlagging set they add their same-elevation neighbors to flaggedForBakeCheck. Other tiles
 * first look for lower neighbors; the set of directions that count picks an edge, corner, tip or
 * junction suffix. If no neighbor counts as lower, same-level neighbors of another tileset choose
 * a transition name made of baseID, a dash, the adjacent set name and a shape suffix, unless
 * forceBaseTile is set.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
public partial class MapEditorScript : MonoBehaviour
{
	//Given a tile's position and base identity, return the appropriate name/variant to use based on its elevation and neighbors
	public string getTileVariant(int spacePos, string baseID, bool allowFlagging, bool forceBaseTile)
    {
		// Any path that assigns nothing returns baseID unchanged. That covers hazard base tiles,
		// tiles with no qualifying neighbor, forceBaseTile on the same-level path, a blend
		// rejected by the tilesetCount test, and any neighbor pattern that none of the chains
		// below matches.
		string returnVal = baseID;
		// The tile's own tileset is compared with neighbor tilesets on the same-level path. Its
		// tilesetCount entry decides whether this tile or its neighbor takes the transition piece.
		string originalSet = terrain[spacePos].tileset;
		// Elevations are compared as integers, so one step down is exactly elevation - 1, a case
		// both paths below treat specially for hazard tilesets.
		int elevation = terrain[spacePos].elevation; bool isStreetTile = false;
		// Street and StreetSandstone tiles are marked so the same-level path blends them toward a
		// neighboring set even when their own tilesetCount is not the smaller one.
		if (originalSet == "Street")
			isStreetTile = true;
		if (originalSet == "StreetSandstone")
			isStreetTile = true;
		//If this is a cliff hazard tile, check for other cliff tiles.
		if (Util.isStringInList(baseHazardTiles, baseID))
        {
			getCoordsFromVectorPos(spacePos);
			// Without allowFlagging, a hazard base tile is returned as baseID and adds nothing to
			// flaggedForBakeCheck.
			if (allowFlagging)

			{
				//Mark my neighbors for a post-bake check
				if (spacePos % mapWidth > 0)
				{
					// The column test keeps the left neighbor from wrapping to the previous row.
					// With mapWidth 10, spacePos 20 is column 0, and spacePos - 1 would be the
					// last tile of row 1. Only neighbors on exactly this tile's elevation are
					// flagged.
					if (terrain[spacePos - 1].elevation == elevation)
						flaggedForBakeCheck.Add(spacePos - 1);
				}
				// spacePos % mapWidth is the column, so a right neighbor exists only while the
				// column is below mapWidth - 1.
				if (spacePos % mapWidth < mapWidth - 1)
				{
					if (terrain[spacePos + 1].elevation == elevation)
						flaggedForBakeCheck.Add(spacePos + 1);
				}
				// spacePos / mapWidth is integer division, so it already gives the row, and
				// Mathf.Floor leaves it whole. A row above exists when the row is above 0.
				// Example: mapWidth 10 and spacePos 23 give row 2, column 3, so the tile above is
				// 13 and the tile below is 33.
				if (Mathf.Floor(spacePos / mapWidth) > 0)
				{
					if (terrain[spacePos - mapWidth].elevation == elevation)
						flaggedForBakeCheck.Add(spacePos - mapWidth);
				}
				// The tile below exists only when the row is below mapHeight - 1; otherwise
				// spacePos + mapWidth would index past the last row.
				if (Mathf.Floor(spacePos / mapWidth) < mapHeight - 1)
				{
					if (terrain[spacePos + mapWidth].elevation == elevation)
						flaggedForBakeCheck.Add(spacePos + mapWidth);
				}
				// Diagonal neighbors need both the row bound and the column bound, because a
				// diagonal can leave the grid through either edge. For spacePos 23 and mapWidth 10
				// the four diagonals are 12, 14, 32 and 34.
				if (Mathf.Floor(spacePos / mapWidth) > 0 && spacePos % mapWidth > 0)
				{
					if (terrain[spacePos - mapWidth - 1].elevation == elevation)
						flaggedForBakeCheck.Add(spacePos - mapWidth - 1);
				}
				if (Mathf.Floor(spacePos / mapWidth) > 0 && spacePos % mapWidth < mapWidth - 1)
				{
					if (terrain[spacePos - mapWidth + 1].elevation == elevation)
						flaggedForBakeCheck.Add(spacePos - mapWidth + 1);
				}
				if (Mathf.Floor(spacePos / mapWidth) < mapHeight - 1 && spacePos % mapWidth > 0)
				{
					if (terrain[spacePos + mapWidth - 1].elevation == elevation)
						flaggedForBakeCheck.Add(spacePos + mapWidth - 1);
				}
				if (Mathf.Floor(spacePos / mapWidth) < mapHeight - 1 && spacePos % mapWidth < mapWidth - 1)
				{
					if (terrain[spacePos + mapWidth + 1].elevation == elevation)
						flaggedForBakeCheck.Add(spacePos + mapWidth + 1);
				}
			}
		}
		else
        {
			// coords is used here only to label the log messages of this branch.
			List<int> coords = getCoordsFromVectorPos(spacePos);
			Logger.Log(coords[0].ToString() + "," + coords[1].ToString() + " is a non-hazard " + baseID + " tile; checking its neighbors!");
			//If any of our neighbors are hazard tiles, we need to figure out which ones they are, because they might affect what this tile should look like.
			bool elevationDifference = false;
			// Directions are appended in the fixed order L, R, T, B, TL, TR, BL, BR. The suffix
			// chains test membership rather than position, so the order matters only in the
			// single-entry case, which reads index 0.
			List<string> ourElevationDirections = new List<string>();
			//Check one tile to the left.
			if (spacePos % mapWidth > 0)
			{
				//If it's not the same elevation as us, it doesn't really matter (for now) whether it's a hazard.
				if ((terrain[spacePos - 1].elevation < elevation) &&
					(!Util.isStringInList(hazardTilesets, terrain[spacePos - 1].tileset) || terrain[spacePos - 1].elevation < elevation-1))
				{
					// A lower neighbor counts unless it is a hazard tileset exactly one step down.
					// Example with this tile at elevation 3: a non-hazard neighbor at 2 counts, a
					// hazard at 2 does not, a hazard at 1 counts, and anything at 3 or higher
					// never counts. A hazard one step down is instead treated as level ground by
					// checkNeighbor on the same-level path.
					ourElevationDirections.Add("L");
					elevationDifference = true;
				}
			}
			//Check one tile to the right.
			if (spacePos % mapWidth < mapWidth - 1)
			{
				//If it's not the same elevation as us, it doesn't really matter (for now) whether it's a hazard.
				if ((terrain[spacePos + 1].elevation <  elevation)
					&& (!Util.isStringInList(hazardTilesets, terrain[spacePos + 1].tileset) || terrain[spacePos + 1].elevation < elevation - 1))
				{
					// Same rule as the left check, applied to spacePos + 1 once the column bound
					// allows it.
					ourElevationDirections.Add("R");
					elevationDifference = true;
				}
			}
			//Check one tile above.
			if (Mathf.Floor(spacePos / mapWidth) > 0)
			{
				//If it's not the same elevation as us, it doesn't really matter (for now) whether it's a hazard.
				if ((terrain[spacePos - mapWidth].elevation <  elevation)
					&& (!Util.isStringInList(hazardTilesets, terrain[spacePos - mapWidth].tileset) || terrain[spacePos - mapWidth].elevation < elevation - 1))
				{
					// Same rule for the tile one row up, at spacePos - mapWidth.
					ourElevationDirections.Add("T");
					elevationDifference = true;
				}
			}
			//Check one tile below.
			if (Mathf.Floor(spacePos / mapWidth) < mapHeight - 1)
			{
				//If it's not the same elevation as us, it doesn't really matter (for now) whether it's a hazard.
				if ((terrain[spacePos + mapWidth].elevation < elevation)
					&& (!Util.isStringInList(hazardTilesets, terrain[spacePos + mapWidth].tileset) || terrain[spacePos + mapWidth].elevation < elevation - 1))
				{
					// Same rule for the tile one row down, at spacePos + mapWidth.
					ourElevationDirections.Add("B");
					elevationDifference = true;
				}
			}
			//Check one tile above and to the left.
			if (Mathf.Floor(spacePos / mapWidth) > 0 && spacePos % mapWidth > 0)
			{
				//If it's not the same elevation as us, it doesn't really matter (for now) whether it's a hazard.
				if ((terrain[spacePos - mapWidth - 1].elevation <  elevation)
					&& (!Util.isStringInList(hazardTilesets, terrain[spacePos - mapWidth - 1].tileset) || terrain[spacePos - mapWidth - 1].elevation < elevation - 1))
				{
					// Diagonals use the same lower-neighbor rule as the sides and record a
					// two-letter direction.
					ourElevationDirections.Add("TL");
					elevationDifference = true;
				}
			}
			//Check one tile above and to the right.
			if (Mathf.Floor(spacePos / mapWidth) > 0 && spacePos % mapWidth < mapWidth - 1)
			{
				//If it's not the same elevation as us, it doesn't really matter (for now) whether it's a hazard.
				if ((terrain[spacePos - mapWidth + 1].elevation < elevation)
					&& (!Util.isStringInList(hazardTilesets, terrain[spacePos - mapWidth + 1].tileset) || terrain[spacePos - mapWidth + 1].elevation < elevation - 1))
				{
					ourElevationDirections.Add("TR");
					elevationDifference = true;
				}
			}
			//Check one tile below and to the left.
			if (Mathf.Floor(spacePos / mapWidth) < mapHeight - 1 && spacePos % mapWidth > 0)
			{
				//If it's not the same elevation as us, it doesn't really matter (for now) whether it's a hazard.
				if ((terrain[spacePos + mapWidth - 1].elevation < elevation)
					&& (!Util.isStringInList(hazardTilesets, terrain[spacePos + mapWidth - 1].tileset) || terrain[spacePos + mapWidth - 1].elevation < elevation - 1))
				{
					ourElevationDirections.Add("BL");
					elevationDifference = true;
				}
			}
			//Check one tile below and to the right.
			if (Mathf.Floor(spacePos / mapWidth) < mapHeight - 1 && spacePos % mapWidth < mapWidth - 1)
			{
				//If it's not the same elevation as us, it doesn't really matter (for now) whether it's a hazard.
				if ((terrain[spacePos + mapWidth + 1].elevation < elevation)
					&& (!Util.isStringInList(hazardTilesets, terrain[spacePos + mapWidth + 1].tileset) || terrain[spacePos + mapWidth + 1].elevation < elevation - 1))
				{
					ourElevationDirections.Add("BR");
					elevationDifference = true;
				}
			}
			// elevationDifference is true exactly when ourElevationDirections is non-empty. When
			// it is false, the method moves to the same-level blending path instead.
			if (elevationDifference)
			{
				Logger.Log(coords[0].ToString() + "," + coords[1].ToString() + " is elevated relative to " + ourElevationDirections.Count.ToString() + " neighboring tiles!");
				//Now we know that we are non-hazard, but we may need to choose the proper one to use or edit based on what's around us.
				if (ourElevationDirections.Count == 1)
				{
					// With a single lower neighbor, a side gives Edge plus that side. A diagonal
					// gives Outer plus the opposite corner, so a lone lower tile at BL yields
					// baseID + "OuterTR".
					if (ourElevationDirections[0] == "B" || ourElevationDirections[0] == "T" || ourElevationDirections[0] == "L" || ourElevationDirections[0] == "R")
					{
						returnVal = baseID + "Edge" + ourElevationDirections[0];
					}
					else if (ourElevationDirections[0] == "BL")
					{
						returnVal = baseID + "OuterTR";
					}
					else if (ourElevationDirections[0] == "BR")
					{
						returnVal = baseID + "OuterTL";
					}
					else if (ourElevationDirections[0] == "TL")
					{
						returnVal = baseID + "OuterBR";
					}
					else if (ourElevationDirections[0] == "TR")
					{
						returnVal = baseID + "OuterBL";
					}
				}
				else if (ourElevationDirections.Count == 2)
				{
					// With two lower neighbors, the first matching test wins. A side paired with a
					// diagonal across from it gives a PJunc or P2Junc piece: B with TR is PJuncB
					// and B with TL is P2JuncB. Two sides give Sides or Tip pieces, a side with a
					// diagonal on its own edge falls to the Edge tests, and two diagonals give
					// 2Tip or XTip.
					if (Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "TR"))
					{
						returnVal = baseID + "PJuncB";
					}
					else if (Util.isStringInList(ourElevationDirections, "T") && Util.isStringInList(ourElevationDirections, "BL"))
					{
						returnVal = baseID + "PJuncT";
					}
					else if (Util.isStringInList(ourElevationDirections, "L") && Util.isStringInList(ourElevationDirections, "BR"))
					{
						returnVal = baseID + "PJuncL";
					}
					else if (Util.isStringInList(ourElevationDirections, "R") && Util.isStringInList(ourElevationDirections, "TL"))
					{
						returnVal = baseID + "PJuncR";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "TL"))
					{
						returnVal = baseID + "P2JuncB";
					}
					else if (Util.isStringInList(ourElevationDirections, "T") && Util.isStringInList(ourElevationDirections, "BR"))
					{
						returnVal = baseID + "P2JuncT";
					}
					else if (Util.isStringInList(ourElevationDirections, "L") && Util.isStringInList(ourElevationDirections, "TR"))
					{
						returnVal = baseID + "P2JuncL";
					}
					else if (Util.isStringInList(ourElevationDirections, "R") && Util.isStringInList(ourElevationDirections, "BL"))
					{
						returnVal = baseID + "P2JuncR";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "T"))
					{
						// Opposite sides give a Sides piece. Adjacent sides give a Tip named for
						// the corner away from them, so B with L gives TipTR.
						returnVal = baseID + "SidesBT";
					}
					else if (Util.isStringInList(ourElevationDirections, "L") && Util.isStringInList(ourElevationDirections, "R"))
					{
						returnVal = baseID + "SidesLR";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "L"))
					{
						returnVal = baseID + "TipTR";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "R"))
					{
						returnVal = baseID + "TipTL";
					}
					else if (Util.isStringInList(ourElevationDirections, "T") && Util.isStringInList(ourElevationDirections, "L"))
					{
						returnVal = baseID + "TipBR";
					}
					else if (Util.isStringInList(ourElevationDirections, "T") && Util.isStringInList(ourElevationDirections, "R"))
					{
						returnVal = baseID + "TipBL";
					}
					else if (Util.isStringInList(ourElevationDirections, "B"))
					{
						// Only a side paired with a diagonal on its own edge reaches this test,
						// because the tests above already caught B with T, L, R, TR or TL. B with
						// BL or B with BR therefore ends here as EdgeB.
						returnVal = baseID + "EdgeB";
					}
					else if (Util.isStringInList(ourElevationDirections, "T"))
					{
						returnVal = baseID + "EdgeT";
					}
					else if (Util.isStringInList(ourElevationDirections, "L"))
					{
						returnVal = baseID + "EdgeL";
					}
					else if (Util.isStringInList(ourElevationDirections, "R"))
					{
						returnVal = baseID + "EdgeR";
					}
					else if (Util.isStringInList(ourElevationDirections, "BR") && Util.isStringInList(ourElevationDirections, "BL"))
					{
						// Only pairs of two diagonals get this far. Corners on one edge give 2Tip
						// plus that edge, and opposite corners give XTipL for TL with BR or XTipR
						// for TR with BL.
						returnVal = baseID + "2TipB";
					}
					else if (Util.isStringInList(ourElevationDirections, "TR") && Util.isStringInList(ourElevationDirections, "TL"))
					{
						returnVal = baseID + "2TipT";
					}
					else if (Util.isStringInList(ourElevationDirections, "BL") && Util.isStringInList(ourElevationDirections, "TL"))
					{
						returnVal = baseID + "2TipL";
					}
					else if (Util.isStringInList(ourElevationDirections, "BR") && Util.isStringInList(ourElevationDirections, "TR"))
					{
						returnVal = baseID + "2TipR";
					}
					else if (Util.isStringInList(ourElevationDirections, "TL") && Util.isStringInList(ourElevationDirections, "BR"))
					{
						returnVal = baseID + "XTipL";
					}
					else if (Util.isStringInList(ourElevationDirections, "TR") && Util.isStringInList(ourElevationDirections, "BL"))
					{
						returnVal = baseID + "XTipR";
					}
				}
				else if (ourElevationDirections.Count == 3)
				{
					// With three lower neighbors, three sides are tried first. The suffix names
					// the side opposite the missing one, so B, L and R (T missing) give 3B.
					if (Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "L") && Util.isStringInList(ourElevationDirections, "R"))
					{
						returnVal = baseID + "3B";
					}
					else if (Util.isStringInList(ourElevationDirections, "T") && Util.isStringInList(ourElevationDirections, "L") && Util.isStringInList(ourElevationDirections, "R"))
					{
						returnVal = baseID + "3T";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "T") && Util.isStringInList(ourElevationDirections, "R"))
					{
						returnVal = baseID + "3R";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "T") && Util.isStringInList(ourElevationDirections, "L"))
					{
						returnVal = baseID + "3L";
					}
					else if (Util.isStringInList(ourElevationDirections, "BR") && Util.isStringInList(ourElevationDirections, "BL") && Util.isStringInList(ourElevationDirections, "TR"))
					{
						// Three diagonals without a side give 3Tip plus the corner diagonally
						// opposite the missing one, so BR, BL and TR (TL missing) give 3TipBR.
						returnVal = baseID + "3TipBR";
					}
					else if (Util.isStringInList(ourElevationDirections, "TR") && Util.isStringInList(ourElevationDirections, "TL") && Util.isStringInList(ourElevationDirections, "BR"))
					{
						returnVal = baseID + "3TipTR";
					}
					else if (Util.isStringInList(ourElevationDirections, "BL") && Util.isStringInList(ourElevationDirections, "TL") && Util.isStringInList(ourElevationDirections, "BR"))
					{
						returnVal = baseID + "3TipBL";
					}
					else if (Util.isStringInList(ourElevationDirections, "TL") && Util.isStringInList(ourElevationDirections, "TR") && Util.isStringInList(ourElevationDirections, "BL"))
					{
						returnVal = baseID + "3TipTL";
					}
					else if (!Util.isStringInList(ourElevationDirections, "TL") && Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "BR") && Util.isStringInList(ourElevationDirections, "R"))
					{
						// Two adjacent sides plus the diagonal between them give the same Tip
						// piece as the bare pair in the two-neighbor chain. B, BR and R give
						// TipTL, and with exactly three entries the negated diagonal test always
						// holds.
						returnVal = baseID + "TipTL";
					}
					else if (!Util.isStringInList(ourElevationDirections, "TR") && Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "BL") && Util.isStringInList(ourElevationDirections, "L"))
					{
						returnVal = baseID + "TipTR";
					}
					else if (!Util.isStringInList(ourElevationDirections, "BL") && Util.isStringInList(ourElevationDirections, "T") && Util.isStringInList(ourElevationDirections, "TR") && Util.isStringInList(ourElevationDirections, "R"))
					{
						returnVal = baseID + "TipBL";
					}
					else if (!Util.isStringInList(ourElevationDirections, "BR") && Util.isStringInList(ourElevationDirections, "T") && Util.isStringInList(ourElevationDirections, "TL") && Util.isStringInList(ourElevationDirections, "L"))
					{
						returnVal = baseID + "TipBR";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && !Util.isStringInList(ourElevationDirections, "L") && !Util.isStringInList(ourElevationDirections, "R") && !Util.isStringInList(ourElevationDirections, "T")
						&& !Util.isStringInList(ourElevationDirections, "TL") && Util.isStringInList(ourElevationDirections, "TR"))
					{
						// One side plus two diagonals: the negated side tests ensure the other two
						// entries are diagonals. With TR present and TL absent, the third entry is
						// BL or BR on the side's own edge, so the result matches the two-neighbor
						// PJuncB.
						returnVal = baseID + "PJuncB";
					}
					else if (!Util.isStringInList(ourElevationDirections, "B") && !Util.isStringInList(ourElevationDirections, "L") && !Util.isStringInList(ourElevationDirections, "R") && Util.isStringInList(ourElevationDirections, "T")
						&& !Util.isStringInList(ourElevationDirections, "BR") && Util.isStringInList(ourElevationDirections, "BL"))
					{
						returnVal = baseID + "PJuncT";
					}
					else if (!Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "L") && !Util.isStringInList(ourElevationDirections, "R") && !Util.isStringInList(ourElevationDirections, "T")
						&& !Util.isStringInList(ourElevationDirections, "TR") && Util.isStringInList(ourElevationDirections, "BR"))
					{
						returnVal = baseID + "PJuncL";
					}
					else if (!Util.isStringInList(ourElevationDirections, "B") && !Util.isStringInList(ourElevationDirections, "L") && Util.isStringInList(ourElevationDirections, "R") && !Util.isStringInList(ourElevationDirections, "T")
						&& !Util.isStringInList(ourElevationDirections, "BL") && Util.isStringInList(ourElevationDirections, "TL"))
					{
						returnVal = baseID + "PJuncR";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && !Util.isStringInList(ourElevationDirections, "L") && !Util.isStringInList(ourElevationDirections, "R") && !Util.isStringInList(ourElevationDirections, "T")
						&& !Util.isStringInList(ourElevationDirections, "TR") && Util.isStringInList(ourElevationDirections, "TL"))
					{
						// A side with the other far diagonal and one diagonal on its own edge
						// mirrors the two-neighbor P2Junc rule, so B, TL and BL give P2JuncB.
						returnVal = baseID + "P2JuncB";
					}
					else if (!Util.isStringInList(ourElevationDirections, "B") && !Util.isStringInList(ourElevationDirections, "L") && !Util.isStringInList(ourElevationDirections, "R") && Util.isStringInList(ourElevationDirections, "T")
						&& !Util.isStringInList(ourElevationDirections, "BL") && Util.isStringInList(ourElevationDirections, "BR"))
					{
						returnVal = baseID + "P2JuncT";
					}
					else if (!Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "L") && !Util.isStringInList(ourElevationDirections, "R") && !Util.isStringInList(ourElevationDirections, "T")
						&& !Util.isStringInList(ourElevationDirections, "BR") && Util.isStringInList(ourElevationDirections, "TR"))
					{
						returnVal = baseID + "P2JuncL";
					}
					else if (!Util.isStringInList(ourElevationDirections, "B") && !Util.isStringInList(ourElevationDirections, "L") && Util.isStringInList(ourElevationDirections, "R") && !Util.isStringInList(ourElevationDirections, "T")
						&& !Util.isStringInList(ourElevationDirections, "TL") && Util.isStringInList(ourElevationDirections, "BL"))
					{
						returnVal = baseID + "P2JuncR";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && !Util.isStringInList(ourElevationDirections, "L") && !Util.isStringInList(ourElevationDirections, "R") && !Util.isStringInList(ourElevationDirections, "T")
						&& Util.isStringInList(ourElevationDirections, "TR") && Util.isStringInList(ourElevationDirections, "TL"))
					{
						// When both diagonals across from the single side are lower, as with B, TL
						// and TR, the piece is a TJunc for that side.
						returnVal = baseID + "TJuncB";
					}
					else if (!Util.isStringInList(ourElevationDirections, "B") && !Util.isStringInList(ourElevationDirections, "L") && !Util.isStringInList(ourElevationDirections, "R") && Util.isStringInList(ourElevationDirections, "T")
						&& Util.isStringInList(ourElevationDirections, "BR") && Util.isStringInList(ourElevationDirections, "BL"))
					{
						returnVal = baseID + "TJuncT";
					}
					else if (!Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "L") && !Util.isStringInList(ourElevationDirections, "R") && !Util.isStringInList(ourElevationDirections, "T")
						&& Util.isStringInList(ourElevationDirections, "TR") && Util.isStringInList(ourElevationDirections, "BR"))
					{
						returnVal = baseID + "TJuncL";
					}
					else if (!Util.isStringInList(ourElevationDirections, "B") && !Util.isStringInList(ourElevationDirections, "L") && Util.isStringInList(ourElevationDirections, "R") && !Util.isStringInList(ourElevationDirections, "T")
						&& Util.isStringInList(ourElevationDirections, "TL") && Util.isStringInList(ourElevationDirections, "BL"))
					{
						returnVal = baseID + "TJuncR";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "T") && !Util.isStringInList(ourElevationDirections, "L") && !Util.isStringInList(ourElevationDirections, "R"))
					{
						// Two opposite sides plus any one diagonal keep the plain Sides piece.
						returnVal = baseID + "SidesBT";
					}
					else if (Util.isStringInList(ourElevationDirections, "L") && Util.isStringInList(ourElevationDirections, "R") && !Util.isStringInList(ourElevationDirections, "B") && !Util.isStringInList(ourElevationDirections, "T"))
					{
						returnVal = baseID + "SidesLR";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "L") && Util.isStringInList(ourElevationDirections, "TR"))
					{
						// Two adjacent sides plus the diagonal across from their shared corner
						// give a Crnr named for the pair, so B, L and TR yield CrnrBL.
						returnVal = baseID + "CrnrBL";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "R") && Util.isStringInList(ourElevationDirections, "TL"))
					{
						returnVal = baseID + "CrnrBR";
					}
					else if (Util.isStringInList(ourElevationDirections, "T") && Util.isStringInList(ourElevationDirections, "L") && Util.isStringInList(ourElevationDirections, "BR"))
					{
						returnVal = baseID + "CrnrTL";
					}
					else if (Util.isStringInList(ourElevationDirections, "T") && Util.isStringInList(ourElevationDirections, "R") && Util.isStringInList(ourElevationDirections, "BL"))
					{
						returnVal = baseID + "CrnrTR";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "BL") && Util.isStringInList(ourElevationDirections, "BR"))
					{
						// A side with both diagonals on its own edge collapses to that side's Edge
						// piece, so B, BL and BR give EdgeB.
						returnVal = baseID + "EdgeB";
					}
					else if (Util.isStringInList(ourElevationDirections, "T") && Util.isStringInList(ourElevationDirections, "TL") && Util.isStringInList(ourElevationDirections, "TR"))
					{
						returnVal = baseID + "EdgeT";
					}
					else if (Util.isStringInList(ourElevationDirections, "L") && Util.isStringInList(ourElevationDirections, "BL") && Util.isStringInList(ourElevationDirections, "TL"))
					{
						returnVal = baseID + "EdgeL";
					}
					else if (Util.isStringInList(ourElevationDirections, "R") && Util.isStringInList(ourElevationDirections, "BR") && Util.isStringInList(ourElevationDirections, "TR"))
					{
						returnVal = baseID + "EdgeR";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "L"))
					{
						// This catches the remaining cases with two adjacent sides whose diagonal
						// lies on one side's edge, such as B, L and TL or B, L and BR. They fall
						// back to the two-neighbor Tip names.
						returnVal = baseID + "TipTR";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "R"))
					{
						returnVal = baseID + "TipTL";
					}
					else if (Util.isStringInList(ourElevationDirections, "T") && Util.isStringInList(ourElevationDirections, "L"))
					{
						returnVal = baseID + "TipBR";
					}
					else if (Util.isStringInList(ourElevationDirections, "T") && Util.isStringInList(ourElevationDirections, "R"))
					{
						returnVal = baseID + "TipBL";
					}
				}
				//This is the same as 3, but with weird corner cases that only arise when multiple hazards interact in extraordinary ways.
				else if (ourElevationDirections.Count > 3)
				{
					// With four or more lower neighbors, all four sides give baseID + "4". Any
					// three sides take the matching 3 piece whatever diagonals are also present.
					if (Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "T") && Util.isStringInList(ourElevationDirections, "L") && Util.isStringInList(ourElevationDirections, "R"))
					{
						returnVal = baseID + "4";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "L") && Util.isStringInList(ourElevationDirections, "R"))
					{
						returnVal = baseID + "3B";
					}
					else if (Util.isStringInList(ourElevationDirections, "T") && Util.isStringInList(ourElevationDirections, "L") && Util.isStringInList(ourElevationDirections, "R"))
					{
						returnVal = baseID + "3T";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "T") && Util.isStringInList(ourElevationDirections, "R"))
					{
						returnVal = baseID + "3R";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "T") && Util.isStringInList(ourElevationDirections, "L"))
					{
						returnVal = baseID + "3L";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "L") && Util.isStringInList(ourElevationDirections, "BL") && !Util.isStringInList(ourElevationDirections, "TR"))
					{
						returnVal = baseID + "TipTR";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "R") && Util.isStringInList(ourElevationDirections, "BR") && !Util.isStringInList(ourElevationDirections, "TL"))
					{
						returnVal = baseID + "TipTL";
					}
					else if (Util.isStringInList(ourElevationDirections, "T") && Util.isStringInList(ourElevationDirections, "L") && Util.isStringInList(ourElevationDirections, "TL") && !Util.isStringInList(ourElevationDirections, "BR"))
					{
						returnVal = baseID + "TipBR";
					}
					else if (Util.isStringInList(ourElevationDirections, "T") && Util.isStringInList(ourElevationDirections, "R") && Util.isStringInList(ourElevationDirections, "TR") && !Util.isStringInList(ourElevationDirections, "BL"))
					{
						returnVal = baseID + "TipBL";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "T") && !Util.isStringInList(ourElevationDirections, "L") && !Util.isStringInList(ourElevationDirections, "R"))
					{
						// Opposite sides without the other pair keep the Sides piece however many
						// diagonals are also lower.
						returnVal = baseID + "SidesBT";
					}
					else if (Util.isStringInList(ourElevationDirections, "L") && Util.isStringInList(ourElevationDirections, "R") && !Util.isStringInList(ourElevationDirections, "B") && !Util.isStringInList(ourElevationDirections, "T"))
					{
						returnVal = baseID + "SidesLR";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "L") && Util.isStringInList(ourElevationDirections, "TR"))
					{
						// Adjacent sides plus the far diagonal give the Crnr piece, as in the
						// three-neighbor chain.
						returnVal = baseID + "CrnrBL";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "R") && Util.isStringInList(ourElevationDirections, "TL"))
					{
						returnVal = baseID + "CrnrBR";
					}
					else if (Util.isStringInList(ourElevationDirections, "T") && Util.isStringInList(ourElevationDirections, "L") && Util.isStringInList(ourElevationDirections, "BR"))
					{
						returnVal = baseID + "CrnrTL";
					}
					else if (Util.isStringInList(ourElevationDirections, "T") && Util.isStringInList(ourElevationDirections, "R") && Util.isStringInList(ourElevationDirections, "BL"))
					{
						returnVal = baseID + "CrnrTR";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "L") && !Util.isStringInList(ourElevationDirections, "T") && !Util.isStringInList(ourElevationDirections, "R"))
					{
						// Reached for B and L without T or R only when BL and TR are both absent,
						// so any lower diagonals are TL or BR. The pair still gives TipTR.
						returnVal = baseID + "TipTR";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "R") && !Util.isStringInList(ourElevationDirections, "T") && !Util.isStringInList(ourElevationDirections, "L"))
					{
						returnVal = baseID + "TipTL";
					}
					else if (Util.isStringInList(ourElevationDirections, "T") && Util.isStringInList(ourElevationDirections, "L") && !Util.isStringInList(ourElevationDirections, "B") && !Util.isStringInList(ourElevationDirections, "R"))
					{
						returnVal = baseID + "TipBR";
					}
					else if (Util.isStringInList(ourElevationDirections, "T") && Util.isStringInList(ourElevationDirections, "R") && !Util.isStringInList(ourElevationDirections, "B") && !Util.isStringInList(ourElevationDirections, "L"))
					{
						returnVal = baseID + "TipBL";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && !Util.isStringInList(ourElevationDirections, "L") && !Util.isStringInList(ourElevationDirections, "R") && !Util.isStringInList(ourElevationDirections, "T")
						&& !Util.isStringInList(ourElevationDirections, "TL"))
					{
						// With a single side, the far diagonals decide the piece. For B, a missing
						// TL gives PJuncB, TL without TR gives P2JuncB, and TL with TR gives
						// TJuncB; the first test wins, so the order of these three groups matters.
						returnVal = baseID + "PJuncB";
					}
					else if (!Util.isStringInList(ourElevationDirections, "B") && !Util.isStringInList(ourElevationDirections, "L") && !Util.isStringInList(ourElevationDirections, "R") && Util.isStringInList(ourElevationDirections, "T")
						&& !Util.isStringInList(ourElevationDirections, "BR"))
					{
						returnVal = baseID + "PJuncT";
					}
					else if (!Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "L") && !Util.isStringInList(ourElevationDirections, "R") && !Util.isStringInList(ourElevationDirections, "T")
						&& !Util.isStringInList(ourElevationDirections, "TR"))
					{
						returnVal = baseID + "PJuncL";
					}
					else if (!Util.isStringInList(ourElevationDirections, "B") && !Util.isStringInList(ourElevationDirections, "L") && Util.isStringInList(ourElevationDirections, "R") && !Util.isStringInList(ourElevationDirections, "T")
						&& !Util.isStringInList(ourElevationDirections, "BL"))
					{
						returnVal = baseID + "PJuncR";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && !Util.isStringInList(ourElevationDirections, "L") && !Util.isStringInList(ourElevationDirections, "R") && !Util.isStringInList(ourElevationDirections, "T")
						&& !Util.isStringInList(ourElevationDirections, "TR") && Util.isStringInList(ourElevationDirections, "TL"))
					{
						returnVal = baseID + "P2JuncB";
					}
					else if (!Util.isStringInList(ourElevationDirections, "B") && !Util.isStringInList(ourElevationDirections, "L") && !Util.isStringInList(ourElevationDirections, "R") && Util.isStringInList(ourElevationDirections, "T")
						&& !Util.isStringInList(ourElevationDirections, "BL") && Util.isStringInList(ourElevationDirections, "BR"))
					{
						returnVal = baseID + "P2JuncT";
					}
					else if (!Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "L") && !Util.isStringInList(ourElevationDirections, "R") && !Util.isStringInList(ourElevationDirections, "T")
						&& !Util.isStringInList(ourElevationDirections, "BR") && Util.isStringInList(ourElevationDirections, "TR"))
					{
						returnVal = baseID + "P2JuncL";
					}
					else if (!Util.isStringInList(ourElevationDirections, "B") && !Util.isStringInList(ourElevationDirections, "L") && Util.isStringInList(ourElevationDirections, "R") && !Util.isStringInList(ourElevationDirections, "T")
						&& !Util.isStringInList(ourElevationDirections, "TL") && Util.isStringInList(ourElevationDirections, "BL"))
					{
						returnVal = baseID + "P2JuncR";
					}
					else if (Util.isStringInList(ourElevationDirections, "B") && !Util.isStringInList(ourElevationDirections, "L") && !Util.isStringInList(ourElevationDirections, "R") && !Util.isStringInList(ourElevationDirections, "T")
						&& Util.isStringInList(ourElevationDirections, "TR") && Util.isStringInList(ourElevationDirections, "TL"))
					{
						returnVal = baseID + "TJuncB";
					}
					else if (!Util.isStringInList(ourElevationDirections, "B") && !Util.isStringInList(ourElevationDirections, "L") && !Util.isStringInList(ourElevationDirections, "R") && Util.isStringInList(ourElevationDirections, "T")
						&& Util.isStringInList(ourElevationDirections, "BR") && Util.isStringInList(ourElevationDirections, "BL"))
					{
						returnVal = baseID + "TJuncT";
					}
					else if (!Util.isStringInList(ourElevationDirections, "B") && Util.isStringInList(ourElevationDirections, "L") && !Util.isStringInList(ourElevationDirections, "R") && !Util.isStringInList(ourElevationDirections, "T")
						&& Util.isStringInList(ourElevationDirections, "TR") && Util.isStringInList(ourElevationDirections, "BR"))
					{
						returnVal = baseID + "TJuncL";
					}
					else if (!Util.isStringInList(ourElevationDirections, "B") && !Util.isStringInList(ourElevationDirections, "L") && Util.isStringInList(ourElevationDirections, "R") && !Util.isStringInList(ourElevationDirections, "T")
						&& Util.isStringInList(ourElevationDirections, "TL") && Util.isStringInList(ourElevationDirections, "BL"))
					{
						returnVal = baseID + "TJuncR";
					}
					else if (Util.isStringInList(ourElevationDirections, "BR") && Util.isStringInList(ourElevationDirections, "TR") && Util.isStringInList(ourElevationDirections, "TL") && Util.isStringInList(ourElevationDirections, "BL"))
					{
						// All four diagonals reaching this last test give 4Tip. A pattern that
						// matches nothing in this chain leaves baseID unchanged.
						returnVal = baseID + "4Tip";
					}
				}
			}
			else
			{
				//Nothing around us is lower, so look at which other tilesets border us on our own level.
				//Sides are stored as left, right, top, bottom; corners as top-left, top-right, bottom-left, bottom-right.
				List<string> sideSets = new List<string>();
				// Each checkNeighbor call appends exactly one entry, so both lists end with four
				// entries and the fixed indexes 0 to 3 used below are always in range.
				List<string> cornerSets = new List<string>();
				// Set from inside checkNeighbor, which as a local function writes this enclosing
				// variable directly.
				bool differentNeighbor = false;
				// row and col take the place of the division and modulo expressions of the
				// elevation path. With mapWidth 10 and spacePos 23 they are 2 and 3.
				int row = spacePos / mapWidth;
				int col = spacePos % mapWidth;

				// inBounds is tested first and short-circuits, so terrain is never indexed off the
				// grid. A neighbor qualifies when it is on this elevation, or when it is a hazard
				// tileset exactly one step down, which is the case the lower-neighbor test
				// skipped. Because && binds tighter than ||, the hazard test and the one-step-down
				// test must hold together.
				void checkNeighbor(List<string> sets, bool inBounds, int neighborPos)
				{
					if (inBounds && (terrain[neighborPos].elevation == elevation
						|| Util.isStringInList(hazardTilesets, terrain[neighborPos].tileset) && terrain[neighborPos].elevation == elevation - 1))
					{
						// A qualifying neighbor of another tileset records that tileset's name. A
						// same-tileset, non-qualifying or off-grid neighbor records an empty
						// string, so counts below see only differing sets.
						if (terrain[neighborPos].tileset != originalSet)
						{
							sets.Add(terrain[neighborPos].tileset);
							differentNeighbor = true;
						}
						else
							sets.Add("");
						// Flagging applies to every qualifying neighbor, whether or not its
						// tileset differs from this tile's.
						if (allowFlagging)
							flaggedForBakeCheck.Add(neighborPos);
					}
					else
						sets.Add("");
				}

				// Example at mapWidth 10 and spacePos 23: the sides checked are 22, 24, 13 and 33,
				// and the corners are 12, 14, 32 and 34.
				checkNeighbor(sideSets, col > 0, spacePos - 1);
				checkNeighbor(sideSets, col < mapWidth - 1, spacePos + 1);
				checkNeighbor(sideSets, row > 0, spacePos - mapWidth);
				checkNeighbor(sideSets, row < mapHeight - 1, spacePos + mapWidth);
				checkNeighbor(cornerSets, row > 0 && col > 0, spacePos - mapWidth - 1);
				checkNeighbor(cornerSets, row > 0 && col < mapWidth - 1, spacePos - mapWidth + 1);
				checkNeighbor(cornerSets, row < mapHeight - 1 && col > 0, spacePos + mapWidth - 1);
				checkNeighbor(cornerSets, row < mapHeight - 1 && col < mapWidth - 1, spacePos + mapWidth + 1);

				Logger.Log(" " + cornerSets[0] + " on top-left, " + cornerSets[1] + " on top-right, " + cornerSets[2] + " on bottom-left, and " + cornerSets[3] + " on bottom-right");
				// When every qualifying neighbor shares this tile's tileset, or forceBaseTile is
				// set, no transition name is built and baseID is returned.
				if (differentNeighbor && !forceBaseTile)
				{
					//Hazards take priority; otherwise use the most common neighboring set.
					List<string> sideHazards = Util.getStringsInBothLists(hazardTilesets, sideSets);
					// Entries that are hazard tilesets are collected from sides and corners.
					// Finding any of them switches how adjSet is chosen.
					List<string> cornerHazards = Util.getStringsInBothLists(hazardTilesets, cornerSets);
					bool hazardAdjacent = sideHazards.Count > 0 || cornerHazards.Count > 0;
					string adjSet = baseSet;
					// In the hazard case adjSet comes from the combined hazard entries, so a
					// hazard neighbor wins over a more common non-hazard set.
					if (!hazardAdjacent)
					{
						// Without hazards, the most common side set is preferred, then the most
						// common corner set. baseSet is the last fallback when both lookups return
						// null.
						adjSet = Util.getMostCommonStringInList(sideSets, baseSet);
						if (adjSet == null)
							adjSet = Util.getMostCommonStringInList(cornerSets, baseSet);
						if (adjSet == null)
							adjSet = baseSet;
					}
					else
						adjSet = Util.getMostCommonStringInList(Util.combineStringLists(sideHazards, cornerHazards), "");

					// These counts of exact matches of adjSet in each four-entry list range from 0
					// to 4 and choose the shape below. If adjSet fell back to baseSet and appears
					// nowhere, both counts are 0 and no branch assigns, leaving baseID.
					int onHowManySides = Util.timesStringAppearsInList(sideSets, adjSet);
					int onHowManyCorners = Util.timesStringAppearsInList(cornerSets, adjSet);
					bool adjIsHazard = Util.isStringInList(hazardTilesets, adjSet);
					if (adjIsHazard)
						Logger.Log(coords[0].ToString() + "," + coords[1].ToString() + " is adjacent to neighboring hazard tiles! adjSet = " + adjSet + ", onHowManySides = " + onHowManySides.ToString() + ", onHowManyCorners = " + onHowManyCorners.ToString());

					// A transition piece is used for a hazard neighbor, for adjSet equal to
					// baseSet, for street tiles, or when this tileset has the smaller
					// tilesetCount. Example: counts of 10 for ours and 25 for adjSet blend this
					// tile, while 25 and 10 leave it as baseID. Equal counts fail that clause too,
					// so by that clause alone only the smaller-count side of a border takes the
					// transition.
					if (adjIsHazard || tilesetCount[originalSet] < tilesetCount[adjSet] || adjSet == baseSet || isStreetTile)
					{
						// Every shape below is appended to this prefix: baseID, a dash, and adjSet
						// after Util.decapitalizeString.
						string prefix = baseID + "-" + Util.decapitalizeString(adjSet);
						if (onHowManySides == 4)
						{
							// All four sides on adjSet give the 4 piece regardless of the corners.
							returnVal = prefix + "4";
						}
						else if (onHowManySides == 3)
						{
							if (adjIsHazard)
							{
								// The hazard and non-hazard three-side branches produce the same
								// names, each ending with the side opposite the missing one. With
								// L, R and B on adjSet and T different, the hazard chain gives 3B,
								// and the other chain sees sideSets[2] differ and appends B.
								returnVal = prefix;
								if (sideSets[0] == adjSet && sideSets[1] == adjSet && sideSets[3] == adjSet)
									returnVal += "3B";
								else if (sideSets[0] == adjSet && sideSets[1] == adjSet && sideSets[2] == adjSet)
									returnVal += "3T";
								else if (sideSets[1] == adjSet && sideSets[2] == adjSet && sideSets[3] == adjSet)
									returnVal += "3R";
								else if (sideSets[0] == adjSet && sideSets[2] == adjSet && sideSets[3] == adjSet)
									returnVal += "3L";
							}
							else
							{
								returnVal = prefix + "3";
								if (sideSets[0] != adjSet)
									returnVal += "R";
								else if (sideSets[1] != adjSet)
									returnVal += "L";
								else if (sideSets[2] != adjSet)
									returnVal += "B";
								else if (sideSets[3] != adjSet)
									returnVal += "T";
							}
						}
						else if (onHowManySides == 2)
						{
							// For two sides, an adjacent pair gives Crnr when the corner across
							// from their shared corner also holds adjSet, and Outer otherwise.
							// Example: top and left on adjSet with cornerSets[3] (bottom-right)
							// also adjSet gives CrnrTL; with it different the result is OuterTL.
							// Opposite pairs give SidesBT or SidesLR.
							returnVal = prefix;
							if (sideSets[2] == adjSet)
							{
								if (sideSets[0] == adjSet)
									returnVal += cornerSets[3] == adjSet ? "CrnrTL" : "OuterTL";
								else if (sideSets[1] == adjSet)
									returnVal += cornerSets[2] == adjSet ? "CrnrTR" : "OuterTR";
								else if (sideSets[3] == adjSet)
									returnVal += "SidesBT";
							}
							else if (sideSets[3] == adjSet)
							{
								if (sideSets[0] == adjSet)
									returnVal += cornerSets[1] == adjSet ? "CrnrBL" : "OuterBL";
								else if (sideSets[1] == adjSet)
									returnVal += cornerSets[0] == adjSet ? "CrnrBR" : "OuterBR";
							}
							else if (sideSets[0] == adjSet && sideSets[1] == adjSet)
								returnVal += "SidesLR";
						}
						else if (onHowManySides == 1)
						{
							// For one side, the two diagonals across from it decide the junction,
							// as in the lower-neighbor chains. With adjSet on the left, TR and BR
							// together give TJuncL, BR alone gives PJuncL, TR alone gives P2JuncL,
							// and neither gives EdgeL.
							returnVal = prefix;
							if (sideSets[0] == adjSet)
							{
								if (cornerSets[1] == adjSet && cornerSets[3] == adjSet)
									returnVal += "TJuncL";
								else if (cornerSets[3] == adjSet)
									returnVal += "PJuncL";
								else if (cornerSets[1] == adjSet)
									returnVal += "P2JuncL";
								else
									returnVal += "EdgeL";
							}
							else if (sideSets[1] == adjSet)
							{
								if (cornerSets[0] == adjSet && cornerSets[2] == adjSet)
									returnVal += "TJuncR";
								else if (cornerSets[0] == adjSet)
									returnVal += "PJuncR";
								else if (cornerSets[2] == adjSet)
									returnVal += "P2JuncR";
								else
									returnVal += "EdgeR";
							}
							else if (sideSets[2] == adjSet)
							{
								if (cornerSets[2] == adjSet && cornerSets[3] == adjSet)
									returnVal += "TJuncT";
								else if (cornerSets[2] == adjSet)
									returnVal += "PJuncT";
								else if (cornerSets[3] == adjSet)
									returnVal += "P2JuncT";
								else
									returnVal += "EdgeT";
							}
							else if (sideSets[3] == adjSet)
							{
								if (cornerSets[0] == adjSet && cornerSets[1] == adjSet)
									returnVal += "TJuncB";
								else if (cornerSets[1] == adjSet)
									returnVal += "PJuncB";
								else if (cornerSets[0] == adjSet)
									returnVal += "P2JuncB";
								else
									returnVal += "EdgeB";
							}
						}
						else if (onHowManySides == 0)
						{
							// With no side on adjSet, the corner matches alone pick a Tip piece. A
							// single corner names itself, so a match only at bottom-right gives
							// TipBR.
							if (onHowManyCorners == 1)
							{
								returnVal = prefix + "Tip";
								if (cornerSets[0] == adjSet)
									returnVal += "TL";
								else if (cornerSets[1] == adjSet)
									returnVal += "TR";
								else if (cornerSets[2] == adjSet)
									returnVal += "BL";
								else if (cornerSets[3] == adjSet)
									returnVal += "BR";
							}
							else if (onHowManyCorners == 2)
							{
								// Two corners on one edge give 2Tip plus that edge. Opposite
								// corners give XTipL for TL with BR, or XTipR for TR with BL.
								returnVal = prefix;
								if (cornerSets[0] == adjSet && cornerSets[1] == adjSet)
									returnVal += "2TipT";
								else if (cornerSets[2] == adjSet && cornerSets[3] == adjSet)
									returnVal += "2TipB";
								else if (cornerSets[0] == adjSet && cornerSets[2] == adjSet)
									returnVal += "2TipL";
								else if (cornerSets[1] == adjSet && cornerSets[3] == adjSet)
									returnVal += "2TipR";
								else if (cornerSets[0] == adjSet && cornerSets[3] == adjSet)
									returnVal += "XTipL";
								else if (cornerSets[1] == adjSet && cornerSets[2] == adjSet)
									returnVal += "XTipR";
							}
							else if (onHowManyCorners == 3)
							{
								// Three corners append the corner named by the first test that
								// matches, so TL, TR and BL together give 3TipTL.
								returnVal = prefix + "3Tip";
								if (cornerSets[0] == adjSet && cornerSets[1] == adjSet && cornerSets[2] == adjSet)
									returnVal += "TL";
								else if (cornerSets[1] == adjSet && cornerSets[3] == adjSet && cornerSets[0] == adjSet)
									returnVal += "TR";
								else if (cornerSets[2] == adjSet && cornerSets[3] == adjSet && cornerSets[0] == adjSet)
									returnVal += "BL";
								else if (cornerSets[3] == adjSet && cornerSets[2] == adjSet && cornerSets[1] == adjSet)
									returnVal += "BR";
							}
							else if (onHowManyCorners == 4)
							{
								// All four corners on adjSet with no side matching give 4Tip.
								returnVal = prefix + "4Tip";
							}
						}
					}
				}
			}
		}
		// The caller receives only the name. Any flaggedForBakeCheck additions made above remain
		// in that class member.
		return returnVal;
	}
}
