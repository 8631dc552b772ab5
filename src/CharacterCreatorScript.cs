using UnityEngine;

/// <summary>
/// One stat's value before and after all gains in a levelUp call.
/// </summary>
public class StatLog
{
    public string statName;
    public int startValue;
    public int endValue;
}

public class CharacterCreatorScript : MonoBehaviour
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
