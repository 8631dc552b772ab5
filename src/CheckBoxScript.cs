/*
 * A two-state box whose isChecked value drives the check mark's color: whiteBase when checked,
 * alphaZero when not. Every setter calls updateBox, so the mark keeps up with the state.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CheckBoxScript : MonoBehaviour
{
    public Image checkMark;
    /// <summary>
    /// Starts checked, but the mark is only recolored once a setter runs, so its starting color
    /// comes from the scene.
    /// </summary>
    public bool isChecked = true;

    public void click()
    {
        isChecked = !isChecked;
        updateBox();
    }

    private void updateBox()
    {
        if (isChecked)
        {
            checkMark.color = Util.whiteBase;
        } else {
            checkMark.color = Util.alphaZero;
        }
    }

    public bool getState()
    {
        return isChecked;
    }

    public string getStateAsString()
    {
        return Util.boolToString(isChecked);
    }

    /// <summary>
    /// defaultToValue goes to Util.stringToBool along with the stored string.
    /// </summary>
    public void passState(string stateAsString, bool defaultToValue)
    {
        isChecked = Util.stringToBool(stateAsString, defaultToValue);
        updateBox();
    }

    public void setStateWithBool(bool state)
    {
        isChecked = state;
        updateBox();
    }
}
