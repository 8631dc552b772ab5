using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Both methods are empty, so this component does nothing each frame.
/// </summary>
public class SelectorScript : MonoBehaviour
{
    
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
