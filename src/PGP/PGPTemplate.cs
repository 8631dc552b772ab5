/*
 * Holds a battle template read from XML. Each nested struct keeps the limits or lists from the
 * file and, when rolled, stores a concrete result beside them. setAllRanges rolls every part in a
 * fixed order; the enemy count comes after the player unit count because its player-based option
 * needs that number. The list structs build a final list from their enum's full set and an include
 * or exempt list, and their getters pick a random entry, returning "ERROR" when that list is
 * empty. Because these parts are structs held in fields, each roll changes the template's own copy
 * in place.
 */
using System;
using System.Collections.Generic;
using static PGP.ProcGenPlus;
using UnityEngine;

namespace PGP
{
    [System.Serializable]
    public class PGPTemplate
    {
        // Must be filled in using xml file

        // Map Settings
        public MapSize mapSize;
        public MapParameters mapParameters;

        public NumberOfPlayerDeployableUnits numberOfPlayerDeployableUnits;
        public NumberOfEnemies numberOfEnemies;

        // Trying to keep Spawner.cs random generator flexible enough so that we can specify invalid classes as well
        public ValidEnemyClasses validEnemyClasses;

        public ValidEnemySpecies validEnemySpecies;
        public ValidEnemyLevelRange validEnemyLevelRange;


        // Twists
        public ValidTwists validTwists;

        // Destructible Objects
        public ValidDestructibleObjects validDestructibleObjects;

        /// <summary>
        /// The order matters: numberOfEnemies reads numberOfPlayerDeployableUnits.finalValue, so
        /// the player count must be rolled first. Calling this again rerolls every value, although
        /// MapSize adds to its X and Y instead of replacing them. validTwists has no setup step,
        /// and its conditions list is used as read.
        /// </summary>
        public void setAllRanges()
        {
            mapSize.setRange();
            mapParameters.setRanges();
            numberOfPlayerDeployableUnits.setRange();
            numberOfEnemies.setRange(numberOfPlayerDeployableUnits.finalValue);
            validEnemyClasses.setList();
            validEnemySpecies.setList();
            validEnemyLevelRange.setRange();
            validDestructibleObjects.setList();
        }
    }

    /// <summary>
    /// Trying to keep Ranges simple enough to manipulate in xml file.
    /// </summary>
    [System.Serializable]
    public struct Range
    {
        public int minimum;
        public int maximum;

        public Range(int minimum, int maximum)
        {
            this.minimum = minimum;
            this.maximum = maximum;
        }
        /// <summary>
        /// Passes both bounds unchanged to Util.getRandomInt, so whether maximum itself can come up
        /// depends on that helper.
        /// </summary>
        public int rollRange()
        {
            var rollValue = Util.getRandomInt(minimum, maximum);
            return rollValue;
        }
    }

    [System.Serializable]
    public struct DeviatedRange
    {
        public int baseline;
        public int minimumMod;
        public int maximumMod;

        public DeviatedRange(int baseline, int minimumMod, int maximumMod)
        {
            this.baseline = baseline;
            this.minimumMod = minimumMod;
            this.maximumMod = maximumMod;
        }
        
        /// <summary>
        /// The bounds are offsets from baseline. For example, baseline 4 with minimumMod -1 and
        /// maximumMod 2 passes 3 and 6 to the helper. A negative minimumMod lowers the lower bound
        /// below baseline.
        /// </summary>
        public int rollRange()
        {
            var rollValue = Util.getRandomInt(baseline + minimumMod, baseline + maximumMod);
            return rollValue;
        }
    }

    [System.Serializable]
    public struct MapSize
    {
        [System.Xml.Serialization.XmlType("MapSizeType")]
        public enum Type { HardValue, RangeValue }
        public Type type;
        // if you set HardValue, X and Y will be used.
        public int X;
        public int Y;

        // if you set RangeValue, the ranges will be used.
        public Range rangeX;
        public Range rangeY;

        public void setRange()
        {
            // For RangeValue the rolls are added to X and Y rather than assigned, so values
            // already in X and Y act as an offset and each further call adds another roll. For
            // example, X of 10 with rangeX 2..4 gives 10 plus a roll with bounds 2 and 4. For
            // HardValue, X and Y are left as read.
            if(type == Type.RangeValue)
            {
                X += Util.getRandomInt(rangeX.minimum, rangeX.maximum);
                Y += Util.getRandomInt(rangeY.minimum, rangeY.maximum);
            }
        }
    }

    [System.Serializable]
    public struct MapParameters
    {
        // Map Settings
        [Header("Map Settings")]
        public string mapName;
        public List<string> validMusicTitles;
        public Range victoryAuraRange;
        public string nextScene;
        public bool saveable;
        public List<string> validObjectives;


        // Terrain Settings
        [Space]
        [Header("Terrain Settings")]
        [Tooltip("Selects 1 to 2 from this list.")]
        public List<TerrainType> validTerrainTypes;

        [Tooltip("Selects 1 from this list.")]
        public List<HazardType> validHazardTypes;

        public Range maxElevationRange;
        public Range elevationSmoothingRange;
        public Range hazardFrequencyRange;
        public Range hazardAreaRange;

        // Armies
        [Space]
        [Header("Armies")]
        public Range numArmiesRange;
        public Range numCharactersPlayerArmyRange;
        [Tooltip("This value determines the number of tiles between enemies on a critical path.")]
        public Range enemySpacingRange;


        //-------------------------------------------------
        [SerializeField]
        private MapData mapData;
        /// <summary>
        /// Every Range above is rolled once into mapData, then music, terrain, hazards and
        /// objectives are chosen from their lists. All four lists have Count read directly, so none
        /// of them may be null.
        /// </summary>
        public void setRanges()
        {
            mapData.victoryAura = victoryAuraRange.rollRange();
            mapData.maxElevation = maxElevationRange.rollRange();
            mapData.elevationSmoothing = elevationSmoothingRange.rollRange();
            mapData.hazardFrequency = hazardFrequencyRange.rollRange();
            mapData.hazardArea = hazardAreaRange.rollRange();
            mapData.numArmies = numArmiesRange.rollRange();
            mapData.numCharactersPlayerArmy = numCharactersPlayerArmyRange.rollRange();
            mapData.enemySpacing = enemySpacingRange.rollRange();


            // Selecting from "validMusicTitles"
            if (validMusicTitles.Count > 0) 
            {
                mapData.musicTitle = validMusicTitles[Util.getRandomInt(0, validMusicTitles.Count)];
            }
            else
            {
                // When the list is empty, musicTitle keeps whatever value it already held.
                Logger.Log("(PGP Template) Failed to assign music because validMusicTitles had no values in XML.");
            }

            // RandomSelection of terrainType
            int terrainSelectionType = Util.getRandomInt(1, 3);
            // These rolls decide how many entries are taken. A terrain roll of 1 takes one type
            // and 2 takes two picks; a hazard roll of 1 takes one hazard. Any other value leaves
            // that list empty.
            int hazarSelectionType = Util.getRandomInt(0, 2);

            // A working copy lets the first pick be removed so the second pick cannot repeat it,
            // while validTerrainTypes itself stays intact.
            var tempTerrainTypes = new List<TerrainType>(validTerrainTypes);
            // Both lists are recreated on each call, so a reroll replaces the earlier choices
            // instead of appending to them.
            mapData.terrainTypes = new List<string>();
            mapData.hazardTypes = new List<string>();

            if (terrainSelectionType == 1 && validTerrainTypes.Count > 0)
            {
                mapData.terrainTypes.Add(validTerrainTypes[Util.getRandomInt(0, validTerrainTypes.Count)].ToString());
            }
            else if (terrainSelectionType == 2 && validTerrainTypes.Count > 0)
            {
                // At this point the copy still has the same count as validTerrainTypes, so the
                // index is also in range for the copy.
                var terrainType = tempTerrainTypes[Util.getRandomInt(0, validTerrainTypes.Count)];
                mapData.terrainTypes.Add(terrainType.ToString());
                // Remove drops only one occurrence, so a type listed twice in the file can still
                // be chosen a second time.
                tempTerrainTypes.Remove(terrainType);
                // With only one valid terrain type, the second pick is skipped and a single type
                // is stored.
                if (tempTerrainTypes.Count > 0)
                    mapData.terrainTypes.Add(tempTerrainTypes[Util.getRandomInt(0, tempTerrainTypes.Count)].ToString());
            }
            if (hazarSelectionType == 1 && validHazardTypes.Count > 0)
            {
                mapData.hazardTypes.Add(validHazardTypes[Util.getRandomInt(0, validHazardTypes.Count)].ToString());
            }

            // Recreated on each call; at most one objective is chosen, and an empty
            // validObjectives leaves it empty without logging.
            mapData.objectives = new List<string>();
            // Selecting randomly from "validObjectives"
            if (validObjectives.Count > 0)
            {
                mapData.objectives.Add(validObjectives[Util.getRandomInt(0, validObjectives.Count)]);
            }

        }

        public MapData getData()
        {
            return mapData;
        }
    }

    [System.Serializable]
    public struct NumberOfPlayerDeployableUnits
    {
        /// <summary>
        /// Number of player deployable units.
        /// Need to specify the number of units to deploy on map.
        /// </summary>
        [System.Xml.Serialization.XmlType("NumberOfPlayerDeployableUnitsType")]
        public enum Type { HardValue, RangeValue }
        public Type type;
        public int baseValue;

        public int finalValue;
        public Range range;

        public void setRange()
        {
            // HardValue copies baseValue and RangeValue rolls range. finalValue is the number that
            // the enemy count later uses as its baseline.
            switch (type)
            {
                case Type.HardValue:
                    finalValue = baseValue;
                    break;
                case Type.RangeValue:
                    finalValue = range.rollRange();
                    break;
                default:
                    break;
            }
        }
    }


    [System.Serializable]
    public struct NumberOfEnemies
    {
        [System.Xml.Serialization.XmlType("NumberOfEnemiesType")]
        public enum Type { HardRange, PlayerBasedRange }
        public Type type;

        public int finalValue;
        /// <summary>
        /// HardRange rolls hardRange; PlayerBasedRange rolls playerBasedRange around the player's
        /// unit count. Both are read from the template file.
        /// </summary>
        public Range hardRange;
        public DeviatedRange playerBasedRange;

        public void setRange(int numDeployedPlayerUnits)
        {
            switch (type)
            {
                case Type.HardRange:
                    finalValue = hardRange.rollRange();
                    break;
                case Type.PlayerBasedRange:
                    // The baseline from the file is overwritten with the player unit count, so
                    // only the two modifiers from XML have an effect. For example, 5 units with
                    // modifiers -2 and 1 passes bounds 3 and 6. The template's playerBasedRange
                    // keeps this new baseline afterwards.
                    playerBasedRange.baseline = numDeployedPlayerUnits;
                    finalValue = playerBasedRange.rollRange();
                    break;
                default:
                    break;
            }
        }
    }


    /// <summary>
    /// Trying to wrap Valid and Invalid enemy classes into one struct
    /// </summary>
    [System.Serializable]
    public struct ValidEnemyClasses
    {
        public enum ClassType
        {
            Assassin,
            Axefighter,
            Barudit,
            Bowman,
            BronzeGolem,
            Cavalier,
            Crossbowman,
            Cryokineticist,
            DarkSpriggat,
            Engineer,
            FrostSpriggat,
            Gasul,
            GoldenSpriggat,
            Kineticist,
            Mentalist,
            Photokineticist,
            PsyHealer,
            Pyrokineticist,
            RedSpriggat,
            Skiakineticist,
            Spearman,
            Spirit,
            StoneGolem,
            Swordsman
        };
        [System.Xml.Serialization.XmlType("ValidEnemyClassesType")]
        public enum Type { IncludeOnly, ExemptOnly }
        public Type type;

        [SerializeField]
        List<ClassType> masterList;
        public List<ClassType> finalList;
        public List<ClassType> workingList;

        public string getClassTypeString()
        {
            if (finalList.Count > 0)
            {
                // The enum's numeric value is used as the index into Util.allClasses, so the
                // position of each ClassType member decides which string comes back. Count is read
                // directly, so finalList must not be null; setList always assigns it.
                var classType = Util.allClasses[(int)finalList[Util.getRandomInt(0, finalList.Count)]];
                return classType;
            }
            else
                Logger.Log("(PGPTemplate): Attempted to get a random class from finalList and failed.");
            return "ERROR";
        }

        /// <summary>
        /// type and workingList keep their XML values, and finalList is built from them.
        /// </summary>
        public void setList()
        {
            // Rebuilt on every call from all 24 ClassType values, so repeated calls do not pile up
            // entries.
            masterList = new List<ClassType>();
            // A null workingList is treated as empty. In that case IncludeOnly yields an empty
            // finalList and ExemptOnly yields every class.
            workingList = workingList ?? new List<ClassType>();
            finalList = new List<ClassType>();

            // Create list of all class types and all species
            foreach (ValidEnemyClasses.ClassType type in Enum.GetValues(typeof(ValidEnemyClasses.ClassType)))
            {
                masterList.Add(type);
            }

            // Copy masterlist to final list
            if (type == Type.IncludeOnly)
            {
                foreach (ClassType classType in workingList)
                {
                    // Duplicates are copied as well, so a class listed twice is twice as likely to
                    // be picked.
                    finalList.Add(classType);
                }
            }

            // Exclude classes from masterlist to final list
            if (type == Type.ExemptOnly)
            {
                // Starts from a copy, so removals below never change masterList.
                finalList = new List<ClassType>(masterList);
                foreach (ClassType classType in workingList)
                {
                    // Remove deletes one matching entry. Since masterList holds each value once,
                    // listing a class twice does no harm. For example, exempting Gasul and Spirit
                    // leaves 22 classes.
                    finalList.Remove(classType);
                }
            }
        }
    }

    [System.Serializable]
    public struct ValidEnemySpecies
    {
        public enum SpeciesType
        {
            Human, Lissit, Shadowling, Spriggat, Spirit, Golem
        };
        [System.Xml.Serialization.XmlType("ValidEnemySpeciesType")]
        public enum Type { IncludeOnly, ExemptOnly }
        public Type type;

        [SerializeField]
        List<SpeciesType> masterList;
        public List<SpeciesType> finalList;
        public List<SpeciesType> workingList;

        public string getSpeciesTypeString()
        {
            if (finalList.Count > 0)
            {
                // As with classes, the SpeciesType number indexes Util.allSpecies, so the enum's
                // member order selects the returned string.
                var speciesType = Util.allSpecies[(int)finalList[Util.getRandomInt(0, finalList.Count)]];
                return speciesType;
            }
            else
                Logger.Log("(PGPTemplate): Attempted to get a random species from finalList and failed.");
            return "ERROR";
        }

        /// <summary>
        /// As in ValidEnemyClasses.setList, type and workingList keep their XML settings, and
        /// finalList is built from them.
        /// </summary>
        public void setList()
        {
            // Rebuilt on every call from the six SpeciesType values.
            masterList = new List<SpeciesType>();
            // A null workingList counts as empty, so ExemptOnly then allows all six species and
            // IncludeOnly allows none.
            workingList = workingList ?? new List<SpeciesType>();
            finalList = new List<SpeciesType>();

            // Create list of all class types and all species
            foreach (ValidEnemySpecies.SpeciesType type in Enum.GetValues(typeof(ValidEnemySpecies.SpeciesType)))
            {
                masterList.Add(type);
            }

            // Copy masterlist to final list
            if (type == Type.IncludeOnly)
            {
                foreach (SpeciesType speciesType in workingList)
                {
                    // A species listed more than once is copied each time and is picked more
                    // often.
                    finalList.Add(speciesType);
                }
            }

            // Exclude classes from masterlist to final list
            if (type == Type.ExemptOnly)
            {
                finalList = new List<SpeciesType>(masterList);
                foreach (SpeciesType speciesType in workingList)
                {
                    // Each value is in masterList once, so repeated exemptions have no extra
                    // effect.
                    finalList.Remove(speciesType);
                }
            }
        }
    }

    [System.Serializable]
    public struct ValidEnemyLevelRange
    {
        [System.Xml.Serialization.XmlType("ValidEnemyLevelRangeType")]
        public enum Type { HardRange }
        public Type type;

        public int finalValue;

        // Select enumerator
        // If HardRange is selected, you can set the integer range.
        public Range hardRange;
        public DeviatedRange averagePlayerLevelRange;
        public void setRange()
        {
            // Only HardRange exists, so finalValue is always a roll of hardRange; any other value
            // would leave finalValue unchanged.
            switch (type)
            {
                case Type.HardRange:
                    finalValue = hardRange.rollRange();
                    break;
                default:
                    break;
            }
        }
    }

    [System.Serializable]
    public struct ValidTwists
    {
        public List<String> conditions;

        /// <summary>
        /// Picks one condition string at random. Count is read directly, so conditions must not be
        /// null, and an empty list yields "ERROR".
        /// </summary>
        public String getRandomCondition()
        {
            if (conditions.Count > 0)
            {
                var condition = conditions[Util.getRandomInt(0, conditions.Count)];
                return condition;
            }
            else
                Logger.Log("(PGPTemplate): Attempted to get a condition list and failed.");
            return "ERROR";
        }
    }

    [System.Serializable]
    public struct ValidDestructibleObjects
    {
        public enum DestructibleType
        {
            Test1, Test2, Test3
        };
        [System.Xml.Serialization.XmlType("ValidDestructibleObjectsType")]
        public enum Type { IncludeOnly, ExemptOnly }
        public Type type;

        [SerializeField]
        List<DestructibleType> masterList;
        public List<DestructibleType> finalList;
        public List<DestructibleType> workingList;

        public string getDestructibleTypeString()
        {
            if (finalList.Count > 0)
            {
                var destructibleType = Util.getRandomInt(0, finalList.Count).ToString();
                return destructibleType;
            }
            else
                Logger.Log("(PGPTemplate): Attempted to get a random destructible object from finalList and failed.");
            return "ERROR";
        }

        /// <summary>
        /// Same behaviour as the other setList methods: type and workingList keep their XML
        /// values, and finalList is built from them.
        /// </summary>
        public void setList()
        {
            // Rebuilt on every call from the three DestructibleType values.
            masterList = new List<DestructibleType>();
            // A null workingList is treated as empty, so ExemptOnly allows all three types and
            // IncludeOnly allows none.
            workingList = workingList ?? new List<DestructibleType>();
            finalList = new List<DestructibleType>();

            // Create list of all class types and all species
            foreach (ValidDestructibleObjects.DestructibleType type in Enum.GetValues(typeof(ValidDestructibleObjects.DestructibleType)))
            {
                masterList.Add(type);
            }

            // Copy masterlist to final list
            if (type == Type.IncludeOnly)
            {
                foreach (DestructibleType destructibleType in workingList)
                {
                    // Duplicates are kept and raise the chance of that entry being picked.
                    finalList.Add(destructibleType);
                }
            }

            // Exclude classes from masterlist to final list
            if (type == Type.ExemptOnly)
            {
                finalList = new List<DestructibleType>(masterList);
                foreach (DestructibleType destructibleType in workingList)
                {
                    // Only one entry is removed per listed value, which is enough because
                    // masterList holds each value once.
                    finalList.Remove(destructibleType);
                }
            }
        }


    }
}
