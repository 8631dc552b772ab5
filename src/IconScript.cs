/*
 * Drives one UI icon: its sprite, its visibility, its tooltip text and fade, and a throb animation
 * switched through an Animator bool.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class IconScript : MonoBehaviour
{
    public string iconName = "";
    public CanvasGroup tooltipProperties;

    public Image image; 

    public CanvasGroup imageCG;

    public TextMeshProUGUI tooltipTitle;
    public TextMeshProUGUI tooltipDescription;

    private bool visible = true;

    private Animator animator;

    public void changeTooltip(string newTitle, string newDescription)
    {
        tooltipTitle.text = newTitle;
        tooltipDescription.text = newDescription;
    }

    public void changeSprite(string loadFrom)
    {
        // Resources.Load returns null when nothing is found at that path, and the result is
        // assigned either way.
        Sprite tempSprite = Resources.Load<Sprite>(loadFrom);
        image.sprite = tempSprite;
    }

    /// <summary>
    /// The visible flag set here gates showTooltip, so a hidden icon never shows its tooltip;
    /// hideTooltip works regardless.
    /// </summary>
    public void showHide(bool shouldBeVisible)
    {
        image.enabled = shouldBeVisible;

        visible = shouldBeVisible;
    }

    public void playThrobAnim()
    {
        // The Animator is fetched on first use; isStatic false lets the throb play, and true stops
        // it.
        if (animator == null) { animator = this.gameObject.GetComponent<Animator>(); }
        animator.SetBool("isStatic", false);
    }
    public void stopThrobAnim()
    {
        if (animator == null) { animator = this.gameObject.GetComponent<Animator>(); }
        animator.SetBool("isStatic", true);
    }

    public void showTooltip() {
        if (visible) {
            tooltipProperties.alpha = 1.0f;
        }
    }

    public void hideTooltip() {
        tooltipProperties.alpha = 0f;
    }
}
