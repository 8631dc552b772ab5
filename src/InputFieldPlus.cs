/*
 * Extends Unity's InputField so that focusing it from code, or clicking it again after it lost
 * focus, is followed by MoveTextEnd(true).
 */
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InputFieldPlus : InputField
{
    public bool Focused;
    public bool Deactivated;

    /// <summary>
    /// Hides the base method rather than overriding it, so only calls made through an
    /// InputFieldPlus reference set Focused. LateUpdate then moves to the text end once, after the
    /// base update.
    /// </summary>
    public void ActivateInputField()
    {
        Focused = true;
        base.ActivateInputField();
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        Deactivated = true;
        DeactivateInputField();
        base.OnDeselect(eventData);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (Deactivated)
        {
            MoveTextEnd(true);
            Deactivated = false;
        }
        base.OnPointerClick(eventData);
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        if (Focused)
        {
            MoveTextEnd(true);
            Focused = false;
        }
    }
}
