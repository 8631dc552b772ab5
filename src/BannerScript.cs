/*
 * Recolors a skinned banner mesh by loading a material from Resources whose name joins
 * materialName and a color name.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BannerScript : MonoBehaviour
{
    //defaults
    public string materialName = ""; //i.e. "Campaign Banner"
    public string colorName = ""; //i.e. "red", "blue", "cyan", etc

    GameObject bannerObj;
    public SkinnedMeshRenderer meshRenderer;

    float fadeRate = 0.15f;
    float materialAlpha = 1f;

    bool fading;

    public void changeColor (string newColorName) {

        colorName = newColorName;
        Logger.Log("      changing banner color to " + colorName + " using material " + materialName + " " + colorName);

        // For example, materialName "Campaign Banner" with "red" loads "UI
        // Objects/Models/Materials/Campaign Banner red".
        Material tempMat = Resources.Load<Material> ("UI Objects/Models/Materials/" + materialName + " " + colorName);
        if (tempMat != null) {
            meshRenderer.material = tempMat;
        } else {
            Logger.Log("ERROR: could not find material " + materialName + " " + colorName + "!");
        }
    }

    public void hide()
    {
    }

    public void show()
    {
    }
}
