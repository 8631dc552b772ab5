/*
 * Scrolls a text block toward a fixed anchored position at constant speed. It stops on arrival, or
 * after a time derived from the line count; setBlock sets the text and restarts that timer, and
 * show makes the canvas group visible and interactive.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class ScrollerScript : MonoBehaviour
{
    public CanvasGroup cg;
    
    public ScrollerBlockScript blockScript;
    public RectTransform blockTransform;


    /// <summary>
    /// Target anchored position; the block stops once it is within one unit of it.
    /// </summary>
    Vector2 scrollDest = new Vector2(0.0f, 8000.0f);
    public float moveSpeed = 35.0f;

    bool stopped = false;

    public float timeToStop;
    public float timeElapsed;

    public void show() {
        cg.alpha = 1.0f;

        cg.interactable = true;
        cg.blocksRaycasts = true;
    }



    public void setBlock(string containingText) {
        Logger.Log("running setBlock() in ScrollerScript");

        Logger.Log("   number of lines: " + containingText.Split('\n').Length);

        blockScript.setText(containingText);


        
        int numLines = containingText.Split('\n').Length;

        // Each line allows 0.61 seconds of scrolling, so a ten-line text stops after 6.1 seconds
        // even if it has not reached scrollDest.
        timeToStop = numLines * 0.61f;
        timeElapsed = 0.0f;
        stopped = false;
    }

    // Update is called once per frame
    void Update()
    {

        if (!stopped) {
            blockTransform.anchoredPosition = Vector2.MoveTowards( blockTransform.anchoredPosition, scrollDest, Time.deltaTime * moveSpeed );

            timeElapsed += Time.deltaTime;

            if (Vector2.Distance(blockTransform.anchoredPosition, scrollDest) < 1.0f) {

                stopped = true;

            } else if(timeElapsed >= timeToStop) {

                stopped = true;
            }
        }
        

    }
}
