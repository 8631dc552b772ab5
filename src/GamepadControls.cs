/*
 * Describes one gamepad layout: Unity input axis names for the right stick, d-pad and triggers, ±1
 * sign factors for those axes, and a map from button number to function name.
 */
using System.Collections.Generic;
using UnityEngine;

public class GamepadControls {
    public int yAxisCoeff = 1;
    public Dictionary<int, string> buttonFunctions = new Dictionary<int, string> ();
    public string rtJoystickHorizontal = "3rd Axis";
    public string rtJoystickVertical = "4th Axis";
    public string dPadHoriz = "6th Axis";
    public string dPadVert = "7th Axis";
    public int invertDPadHoriz = -1; // (+-1)
    public int invertDPadVert = 1; // (+-1)

    public string triggerLeft = "9th Axis";
    public string triggerRight = "10th Axis";

    public int invertRtJoystickHoriz = 1;
    public int invertRtJoystickVert = 1;

    /// <summary>
    /// Keeps the first function registered for a button number; later calls with the same number
    /// are ignored.
    /// </summary>
    public void addButton (int buttonNum, string buttonFunction) {
        if (buttonFunctions.ContainsKey (buttonNum) == false) {
            buttonFunctions.Add (buttonNum, buttonFunction);
        }

    }

}
