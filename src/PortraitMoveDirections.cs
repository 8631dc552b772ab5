/*
 * Holds one portrait move as a plain data record: a name, the RectTransform to move, a destination
 * vector and a speed, each stored by the constructor exactly as passed.
 */
using UnityEngine;

//used by DialogueSystemScript for animating changes to the dialogue portraits
public class PortraitMoveDirections{

    public string portraitName;
    public RectTransform portraitRectTransform;
    public Vector2 destVector;
    public float moveSpeed;

    public PortraitMoveDirections(string _portraitName, RectTransform _portraitRectTransform, Vector2 _destVector, float _moveSpeed){
        portraitName = _portraitName;
        portraitRectTransform = _portraitRectTransform;
        destVector = _destVector;
        moveSpeed = _moveSpeed;
    }

}
