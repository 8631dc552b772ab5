using System.Collections.Generic;
using UnityEngine;

//to specify unit movements, battlefield side for proper dialogue box placement, 
//  quotes to say between two characters, etc. when transitioning between battlefield and dialogue screens
[System.Serializable]
public class Script{
    /// <summary>
    /// Several scripts can share a trigger, so this name only serves to identify a script when
    /// reading it.
    /// </summary>
    public string scriptName; //to identify it, purely for humans reading the text files since different scripts could share the same tag to run when a battle starts, etc
    /// <summary>
    /// Each action is stored as "first/second"; the editor splits it on the first '/'.
    /// </summary>
    public List<string> actions = new List<string>();
}
