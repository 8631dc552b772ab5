/*
 * Shows a list of status effect icons on one sprite, cycling through them with a blink.
 * showStatusEffects loads a sprite per effect by name from Resources, skipping any that fail to
 * load, then starts the cycle. Update calls displayNext once more than a second has passed, and
 * each call alternates between showing the next sprite and hiding the icon.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StatFXDisplayerScript : MonoBehaviour {
    public SpriteRenderer statFXIcon;
    private float blinkTiming = 1f;
    private bool blinkOn = true;
    /// <summary>
    /// Starts at -1 so the first shown step lands on index 0; neither this nor blinkOn is reset by
    /// showStatusEffects, so a new list resumes the cycle from the old state.
    /// </summary>
    private int displaying = -1;
    private List<Sprite> spriteData;
    private bool loopDisplay = false;
    private float blinkTimer = 0f;

    public void showStatusEffects(List<StatusEffect> sfx) {
        Logger.Log("running showStatusEffects() in StatFXDisplayerScript");

        //load sprites
        spriteData = new List<Sprite>();
        if (sfx != null) {
            Logger.Log(" prepping spriteData for " + sfx.Count.ToString() + " status effects in StatFXDisplayerScript");
            if (sfx.Count > 0) {
                for (int i = 0; i < sfx.Count; i++) {
                    Sprite newSprite = Resources.Load<Sprite>("UI Sprites/Status Effect Icons/" + sfx[i].name);
                    if (newSprite != null) {
                        Logger.Log("   loaded newSprite: " + sfx[i].name + "!");
                        spriteData.Add(newSprite);
                    } else {
                        Logger.Log("   uh oh--newSprite is null!");
                    }
                }

                // Looping starts even if every sprite failed to load; displayNext then just keeps
                // the icon hidden.
                loopDisplay = true;
                displayNext(); //show the first one right away

            } else { //if there's no sfx, hide the statFXImage
                Logger.Log("   no sfx to display!");
                statFXIcon.color = Util.alphaZero;
                loopDisplay = false;
            }
        } else {
            Logger.Log("   uh oh--sfx is null!");
            statFXIcon.color = Util.alphaZero;
            loopDisplay = false;
        }
    }

    void displayNext() {
        if (spriteData.Count > 0) {
            if (blinkOn == true) {
                // With two sprites and a fresh state, the calls go: show 0, hide, show 1, hide,
                // show 0, and so on.
                displaying++;
                if (displaying >= spriteData.Count) {
                    displaying = 0;
                }

                statFXIcon.sprite = spriteData[displaying];
                statFXIcon.color = Util.whiteBase;
            } else { //off
                statFXIcon.color = Util.alphaZero;
            }
            blinkOn = !blinkOn;
        } else {
            statFXIcon.color = Util.alphaZero;
        }
    }


    void Update() {
        if (loopDisplay == true) {
            blinkTimer += Time.deltaTime;
            // Because the timer resets to zero rather than subtracting, each step takes at least
            // one second plus part of a frame.
            if (blinkTimer > blinkTiming) {
                displayNext();
                blinkTimer = 0f;
            }
        }
    }
}
