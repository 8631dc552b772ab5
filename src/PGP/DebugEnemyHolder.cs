using UnityEngine;

namespace PGP
{
	public class DebugEnemyHolder : MonoBehaviour
    {
	    public string unitName = "Debug Enemy";
        public int armyID, sectorID;

        /// <summary>
        /// Stores the ids as given; nothing here checks that they exist.
        /// </summary>
        public void setData(int ArmyID, int SectorID)
        {
            armyID = ArmyID;
            sectorID = SectorID;
        }

        // Use this for initialization
        void Start()
        {

        }
    
        // Update is called once per frame
        void Update()
        {
        }
    }
}
