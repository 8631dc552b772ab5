/*
 * Plain mutable record of an attack's experience, level, name, grantedBy value and stat modifiers.
 */
using System.Collections.Generic;

public class AttackData
{
    public int experience = 0;
    public int level = 0;
    public string name = "";
    public int grantedBy = -1;
    public Dictionary<string, int> statModifiers = new Dictionary<string, int>();
}
