using System.Collections.Generic;
using UnityEngine;

namespace Deprecated
{
    public class PGPD_Path : MonoBehaviour
    {
        /// <summary>
        /// Private, but serialized so it can still be set in the Inspector.
        /// </summary>
        [SerializeField]
        private int unitMovementRange;

        //a list of tiles that make up a unit's path
        private List<GameObject> tilePath;

        private void Start()
        {
            
        }

        private void Update()
        {

        }
    }
}
