/*
 * Declares static timing values and a flag, shared by every ControllerScript instance, with preset
 * defaults.
 */
using UnityEngine;

public partial class ControllerScript : MonoBehaviour, IActionBridge
{
    private static float escPressTime = 0f;
    private static float autoEscThreshold = 0.5f;
    private static bool autoEscPress = false;
    private static float escPressRate = 0.15f;
}
