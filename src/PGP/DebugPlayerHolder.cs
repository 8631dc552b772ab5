using UnityEngine;

namespace PGP
{
	public class DebugPlayerHolder : MonoBehaviour
    {
	    /// <summary>
	    /// Serialized default; a value saved in the Inspector takes precedence.
	    /// </summary>
	    public string unitName = "Debug Player Unit";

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
