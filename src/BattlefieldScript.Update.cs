/*
 * Per-frame battlefield upkeep: it runs a delayed attack check, plays queued attack effects and
 * clears visual effects. While the camera animates or pans, it also drops destroyed popup spawners
 * and animation bars from their lists. areUnitsMoving reports a moving unit only outside
 * exploration mode while the computer brain is inactive.
 */
using UnityEngine;

public partial class BattlefieldScript : MonoBehaviour
{
    public bool areUnitsMoving()
    {
        bool unitIsMoving = false;

        if (explorationMode == false)
        {
            if (isComputerBrainActive() == false)
            {
                for (int i = 0; i < unitObjects.Count; ++i)
                {
                    if (unitObjects[i].GetComponent<UnitScript>().moving == true)
                    {
                        unitIsMoving = true;
                        break;
                    }
                }
            }
        }

        return unitIsMoving;
    }

    private void Update()
    {
        // -1 means no check is pending. A count of 3 counts down 2, 1, 0 and calls checkAttacks on
        // the third frame. It then falls to -1 on the next frame and stays idle.
        if (atkCheckCountdown > -1)
        {
            atkCheckCountdown--;

            if (atkCheckCountdown == 0)
            {
                checkAttacks();
            }
        }

        if (fxQueued.Count > 0)
        {
            checkAttackFX();
        }
        clearVFX();

        if (animatingCamera == true || panningCamera == true)
        {
            // Walking backward keeps RemoveAt from shifting indices still to be visited, and
            // Unity's null check catches destroyed objects.
            for (int i = popupSpawners.Count - 1; i > -1; --i)
            {
                if (popupSpawners[i] == null)
                {
                    popupSpawners.RemoveAt(i);
                }
            }
        }

        if (animatingCamera == true || panningCamera == true)
        {
            for (int i = animBars.Count - 1; i > -1; --i)
            {
                if (animBars[i] == null)
                {
                    animBars.RemoveAt(i);
                }
            }
        }

    }
}
