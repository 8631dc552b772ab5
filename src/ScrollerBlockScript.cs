/*
 * Holds a block's RectTransform and TextMeshPro text so that a scroller can set its text and move
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class ScrollerBlockScript : MonoBehaviour
{

    public RectTransform blockTransform;
    public TextMeshProUGUI blockText;



    public void setText(string theString) {
        blockText.text = theString;
    }


    public RectTransform getRectTransform() {
        return blockTransform;
    }


}
