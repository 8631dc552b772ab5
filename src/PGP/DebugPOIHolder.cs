using UnityEngine;

namespace PGP
{
    public class DebugPOIHolder : MonoBehaviour
    {
        /// <summary>
        /// Serialized default; a scene or prefab value overrides it.
        /// </summary>
        public string nameOfPOI = "Debug POI Name";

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
