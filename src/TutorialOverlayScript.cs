/*
 * Shows, hides or fades a full-screen tutorial overlay through its CanvasGroup. It hides the info
 * bar while the overlay is up and restores the bar only if the overlay was the one that hid it.
 * Fades run in Update, one fadeRate step per frame, and finish by calling show or hide.
 * Interaction and raycast blocking therefore switch only once a fade completes.
 */
using UnityEngine;
using TMPro;

public class TutorialOverlayScript : MonoBehaviour
{
    public CanvasGroup tutorialOverlayCG;
    public InfoBarScript infoBarScript;
    /// <summary>
    /// Set when this overlay hides a visible info bar. showInfoBar brings the bar back only then,
    /// so a bar that was already hidden stays hidden.
    /// </summary>
    private bool wasInfoBarShowing;
    private bool fadingIn, fadingOut;
    private float initializationDelay;
    /// <summary>
    /// Alpha change per frame, not scaled by time: a full fade from 0 to 1 takes about 40 frames.
    /// </summary>
    private float fadeRate = 0.025f;


    // Start is called before the first frame update
    void Start()
    {
    }

    public void show()
    {
        tutorialOverlayCG.alpha = 1;
        tutorialOverlayCG.interactable = true;
        tutorialOverlayCG.blocksRaycasts = true;

        hideInfoBar();
    }

    public void hide()
    {
        tutorialOverlayCG.alpha = 0;
        tutorialOverlayCG.interactable = false;
        tutorialOverlayCG.blocksRaycasts = false;

        showInfoBar();
    }

    public void fadeIn()
    {
        initializationDelay = 0;
        fadingIn = true;
        fadingOut = false;
        hideInfoBar();
    }

    public void fadeInWithDelay(float delayTime)
    {
        initializationDelay = delayTime;
        fadingIn = true;
        fadingOut = false;
        hideInfoBar();
    }

    public void fadeOut()
    {
        fadingOut = true;
        fadingIn = false;
        showInfoBar();
    }

    // helper functions
    private void hideInfoBar()
    {
        if (infoBarScript.isShowing)
        {
            wasInfoBarShowing = true;
            infoBarScript.playDisappearAnim();
        }
    }

    private void showInfoBar()
    {
        if (!infoBarScript.isShowing && wasInfoBarShowing)
        {
            infoBarScript.playAppearAnim();
            wasInfoBarShowing = false;
        }
    }

    void Update()
    {
        if (fadingIn)
        {
            // The delay counts down in seconds via Time.deltaTime before any alpha change, so
            // fadeInWithDelay(0.5) waits half a second and then fades.
            if (initializationDelay > 0)
            {
                initializationDelay = initializationDelay - Time.deltaTime;
                return;
            }

            if (tutorialOverlayCG.alpha < 1)
            {
                tutorialOverlayCG.alpha = tutorialOverlayCG.alpha + fadeRate;
            }
            else
            {
                show();
                fadingIn = false;
            }

        }
        else if (fadingOut)
        {
            if (tutorialOverlayCG.alpha > 0)
            {
                tutorialOverlayCG.alpha = tutorialOverlayCG.alpha - fadeRate;
            }
            else
            {
                hide();
                fadingOut = false;
            }
        }
    }
}
