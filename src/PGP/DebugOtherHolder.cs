using UnityEngine;

namespace PGP
{
	public class DebugOtherHolder : MonoBehaviour
    {
	    /// <summary>
	    /// Unity serializes this field, so a value set in the Inspector replaces this default.
	    /// </summary>
	    public string message = "Debug Other";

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
