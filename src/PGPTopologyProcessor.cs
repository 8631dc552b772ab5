using UnityEngine;

/// <summary>
/// This component has no behaviour yet, so attaching it does nothing.
/// </summary>
public class PGPTopologyProcessor : MonoBehaviour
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
