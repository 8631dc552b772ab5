using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class StaticBarScript : MonoBehaviour {
    
    public Image staticBar;
    int delay = 0;
    float barScale;

    /// <summary>
    /// currVal / maxVal, capped at 1: for example, 7 of 10 gives 0.7. maxVal 0 gives infinity or
    /// NaN; infinity is capped to 1 and NaN passes through.
    /// </summary>
    public void passData(int maxVal, int currVal, float scaleMultiplier) {
        barScale = (float)currVal / (float)maxVal; //the static bar's scale will be the current stat / max stat
        if (barScale > 1f) {
            barScale = 1f; //for bars with higher maxes than 10
        }
        // The whole object scales evenly, while only the bar's x shrinks to show the fraction.
        gameObject.transform.localScale = new Vector3(scaleMultiplier, scaleMultiplier, scaleMultiplier);
        staticBar.rectTransform.localScale = new Vector2(barScale, 1f);
    }
}
