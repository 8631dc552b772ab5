using UnityEngine;

/*
The purpose of this script is to detect and identify game controllers.
*/
public class GamepadInputFinder : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{
		Util.getGamepads();
	}
	// END METHOD Start

	// Update is called once per frame
	void Update()
	{       
		// Logs any typed characters, to help identify which inputs a controller sends.
		if(Input.inputString != "")
		{
			Debug.Log(Input.inputString);
		}
	}
	// END METHOD Update

} // end GamepadInputFinder
