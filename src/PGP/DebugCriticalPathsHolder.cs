using System.Collections.Generic;
using UnityEngine;
using Algorithms;

namespace PGP
{
    public class DebugCriticalPathsHolder : MonoBehaviour
    {
        /// <summary>
        /// Starts with four empty slots that are filled in the Inspector.
        /// </summary>
        public GameObject[] prefabAtlas = new GameObject[4];

        public List<GameObject> objects;
        
        //the origin point of the path
        [Space]
        public Point origin;
        /// <summary>
        /// Placeholder text only; it is not built from origin.
        /// </summary>
        public string originLabel = "Name (X,Y)";

        //the end point of the path
        [Space]
        public Point destination;
        public string destinationLabel = "Name (X,Y)";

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
