/// <summary>
/// Pairs an element name with an integer amount, both set at construction.
/// </summary>
[System.Serializable]
public class BonusDmg
{
    public string element = "";
    public int amt = 0;

    public BonusDmg(string newElem, int newAmt)
    {
        element = newElem;
        amt = newAmt;
    }
}
