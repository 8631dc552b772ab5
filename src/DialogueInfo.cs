/// <summary>
/// Carries a dialogue, two loaded characters and related scene, turn, attack and score values as
/// public fields, with no logic of its own.
/// </summary>
public class DialogueInfo
{
    public Dialogue dialogue;
    public LoadedCharacter triggererData;
    public LoadedCharacter secondaryCharData;
    public string sceneName;
    public string topic;
    public int moveTurn;
    public int currArmyNum;
    public int absoluteTurn;
    public int roundsPassed;
    public int dmgAmt;
    public int atkX;
    public int atkY;
    public int winAura;
    public int score;
    /// <summary>
    /// With no constructor or initializers, unset fields keep C# defaults: false here, zero for
    /// numbers, null for references.
    /// </summary>
    public bool autoClose;
    public float autoCloseAfter;
}
