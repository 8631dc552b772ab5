using UnityEngine;

/// <summary>
/// Attach to objects that must outlive scene changes, such as loaded-data holders.
/// </summary>
public class SurviveLoadScript : MonoBehaviour
{
    // This object is persistent across scene loads
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
    }

    
}
