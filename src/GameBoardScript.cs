using UnityEngine;

/// <summary>
/// Has no behaviour yet; Start and Update are empty.
/// </summary>
public class GameBoardScript : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
