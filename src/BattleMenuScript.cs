/*
 * Opens and closes the in-battle menu through MenuHolderScript's appear and disappear animations.
 * While Util.ironManMode is set, it dims and disables the restart button. It plays a click sound
 * on close.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BattleMenuScript : MonoBehaviour
{
    public GameObject menuHolder;
    public CanvasGroup restartButtonCG;
    public TextMeshProUGUI menuText;

    bool isOpen;

    public void open()
    {
        if (Util.ironManMode)
        {
            restartButtonCG.alpha = 0.4f;
            // Turning off interactable and blocksRaycasts keeps the faded button from receiving
            // clicks.
            restartButtonCG.interactable = false;
            restartButtonCG.blocksRaycasts = false;
        }
        else
        {
            restartButtonCG.alpha = 1;
            restartButtonCG.interactable = true;
            restartButtonCG.blocksRaycasts = true;
        }
        menuHolder.GetComponent<MenuHolderScript>().playAppearAnim();
        isOpen = true;
    }

    public void close()
    {
        menuHolder.GetComponent<MenuHolderScript>().playDisappearAnim();
        isOpen = false;

        playSound("menuClick");
    }

    public void setText(string toString)
    {
        menuText.text = toString;
    }

    void playSound(string soundName)
    {
        // Playback is skipped when SoundManager.player has not been set.
        if (SoundManager.player != null)
            SoundManager.player.playSound(soundName, null);
    }
}
