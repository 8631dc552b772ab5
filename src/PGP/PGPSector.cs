using System.Collections.Generic;
using static PGP.ProcGenPlus;
using UnityEngine;
using Algorithms;

namespace PGP
{
	/// <summary>
	/// A map sector: its tile rectangle, terrain shape and twist, and the directions in which it
	/// touches other sectors or the map edge.
	/// </summary>
	[System.Serializable]
	public class PGPSector
	{
		public enum SectorTwistType
		{
			Nothing,
			SpaceBonus,
			SpaceDamage,
			TreasureChest,
			TreasureChestWithLooters,
			Reinforcements,
			DefendCharacter,
			DefendStructure,
			SpawnBoss
		}
		public enum ObstacleDensity
		{
			Low,
			Medium,
			High
		}
		public enum SectorTopologyType
		{
			Plains,         // All tile elevations are 0
			Road,           // Some tile elevations will be 1
			RandomGaps,     // Randomly select 3x3 grids of tiles and design them with gaps in the middle row
			LargeSingleGap, // Choose a 5x5 grid of tiles and Generate one gap in the middle row
			LongSingleGap,  // Represents a gap that runs the entire length or width of a sector
			GapBounded,     // Heights of tiles in and around a gap are all 1
			Plateau,        // All tile elevations are 1, while a few around the edges are 2
			RandomHills,      // Random ups and downs of elevation level 1
			CurvedMountain, // Gradually climb from 0 to 2 in middle, and back down to 0
		};
		public enum Orientation
		{
			Horizontal,    // E or W
			Vertical      // N or S
		};
		public enum Direction
		{
			North,
			East,
			West,
			South
		};
		public enum Corner
		{
			Northeast,
			Northwest,
			Southwest,
			Southeast
		};
		[SerializeField]
		private string name;
		[SerializeField]
		public int ID;
		[SerializeField]
		private int width;
		[SerializeField]
		private int length;
		[SerializeField]
		private SectorTopologyType topologyType = SectorTopologyType.Plains;

		[SerializeField]
		private SectorTwistType twistType = SectorTwistType.Nothing;

		// --------------------------------------------------------------------------
		// Custom Rectangle to store coordinates of sector and dimensions
		// --------------------------------------------------------------------------
		public Rectangle rect;
		public Point POI;
		public TerrainTileMapEditorScript POItile;
		public List<TerrainTileMapEditorScript> tiles = new List<TerrainTileMapEditorScript>();
		// If there are any sectors to be connected to this sector
		public PGPPod pod;
		public List<SectorLink> sectorLinks;
		public List<PGPSector.Direction> bordersOtherSectors;
		public List<PGPSector.Direction> bordersMapEdge;

		/// <summary>
		/// Every new sector starts out bordering other sectors on all four sides, and
		/// AddMapEdgeBorder later moves sides over to the map-edge list.
		/// </summary>
		public PGPSector(string newName, int newID)
		{
			name = newName;
			ID = newID;
			sectorLinks = new List<SectorLink>();
			bordersOtherSectors = new List<PGPSector.Direction>();
			bordersMapEdge = new List<PGPSector.Direction>();
			bordersOtherSectors.Add(PGPSector.Direction.North);
			bordersOtherSectors.Add(PGPSector.Direction.East);
			bordersOtherSectors.Add(PGPSector.Direction.West);
			bordersOtherSectors.Add(PGPSector.Direction.South);
		}

		public static PGPSector.Direction InvertDirection(PGPSector.Direction origin)
		{
			// Gives the opposite side, so a link seen from one sector can be matched to the facing
			// side of its neighbour. The default case is never reached for a defined Direction.
			switch (origin)
			{
				case Direction.North:
					return Direction.South;
				case Direction.East:
					return Direction.West;
				case Direction.West:
					return Direction.East;
				case Direction.South:
					return Direction.North;
				default:
					return Direction.South;
			}
		}

		/// <summary>
		/// Keeps the two border lists disjoint: a side moves from bordersOtherSectors to
		/// bordersMapEdge, and calling this twice adds no duplicate.
		/// </summary>
		public void AddMapEdgeBorder(PGPSector.Direction direction)
		{
			if (bordersOtherSectors.Contains(direction))
			{
				bordersOtherSectors.Remove(direction);
			}
			if (!bordersMapEdge.Contains(direction))
			{
				bordersMapEdge.Add(direction);
			}
		}

		public int getID()
		{
			return ID;
		}
		public int getWidth()
		{
			return width;
		}
		public int getLength()
		{
			return length;
		}
		/// <summary>
		/// Width and length are copied from the rectangle here, so they stay 0 until this is
		/// called. Each tile is stamped with this sector's ID, so ID must be set before tiles are
		/// assigned.
		/// </summary>
		public void setSector(List<TerrainTileMapEditorScript> newTiles, Rectangle rectangle, SectorTopologyType newHeightType, SectorTwistType newTwistType)
		{
			rect = rectangle;
			tiles = newTiles;
			width = rect.width;
			length = rect.length;
			topologyType = newHeightType;
			twistType = newTwistType;
			foreach(var tile in tiles)
			{
				tile.setSector(ID);
			}
		}
	}
}
