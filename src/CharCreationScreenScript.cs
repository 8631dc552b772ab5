/*
 * Declares a Unity component whose Start and Update callbacks contain no statements.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Steamworks;
using UnityEngine.Rendering.Universal;
using UnityEngine.Rendering;
using SimpleJSON;

public class CharCreationScreenScript : MonoBehaviour
{
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
