/*
 * Places each light from the given list, in list order, through addLight; an empty list only logs
 * a count of zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System;
using System.Linq;
using TMPro;

public partial class MapEditorScript : MonoBehaviour
{
    public void addLights( List<LightInfo> lightInfo )
    {
        Logger.Log("running addLights() in MapEditorScript; lightInfo.Count = " + lightInfo.Count);
        for ( int i = 0; i < lightInfo.Count; i++ )
        {
            addLight(lightInfo[i]);
        }
    }
}
