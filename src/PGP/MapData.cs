/*
 * Serializable value type that bundles one map's settings: names, saving flag, victory aura,
 * music, objectives, terrain and hazards, elevation and army counts.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using PGP;

namespace PGP
{
	[Serializable]
	public struct MapData
	{
		public string mapName, nextScene;
		public bool saveable;
		public int victoryAura;
		public string musicTitle;
		/// <summary>
		/// The list fields are references, so copies of this struct share the same lists.
		/// </summary>
		public List<string> objectives;
		public List<string> terrainTypes, hazardTypes;
		public int maxElevation, elevationSmoothing;
		public int hazardFrequency, hazardArea;
		public int numArmies, numCharactersPlayerArmy, enemySpacing;
	}
}
