/*
 * Shows one row of the army overview for a single character. passData stores the character,
 * decides whether it is wounded, sets the look of the dismiss button and the portrait, and fills
 * the text fields through setText. The wounded state drives the background colours and the tooltip
 * in highlight and unhighlight. The stored character is handed to CutSceneScript for the character
 * screen and the dismissal window, and getUnitUniqueID lets ArmyOverviewScript find the row for an
 * updated character.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ArmyOverviewRowScript : MonoBehaviour
{
    public CutSceneScript cutSceneScript;
    public ArmyOverviewScript armyOverviewScript;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI speciesText;
    public TextMeshProUGUI classText;
    public TextMeshProUGUI levelText;
    public TextMeshProUGUI moraleText;
    public TextMeshProUGUI healthText;
    public TextMeshProUGUI energyText;
    public TextMeshProUGUI appetiteText;
    public TextMeshProUGUI salaryText;
    public Image BG;
    /// <summary>
    /// This is the normal background; the red colours below replace it for wounded rows, and
    /// highlight uses the fully opaque red.
    /// </summary>
    private Color defaultBGColor = new Color(1f, 1f, 1f, 0.7f);
    private Color woundedBGColor = new Color(1f, 0.1f, 0.1f, 0.7f);
    private Color woundedHighlightColor = new Color(1f, 0.1f, 0.1f, 1f);
    private bool isWounded = false;
    public GameObject portraitObject;
    public CanvasGroup rowCG;
    public CanvasGroup tooltipCG;
    public CanvasGroup dismisserCG;
    private LoadedCharacter unitData;
    /// <summary>
    /// Holds the value given to passData; it is checked again when the dismiss button is clicked.
    /// </summary>
    private bool dismissalAllowed = true;

    public void passData(LoadedCharacter _unitData, string color, bool allowDismissal)
    {
        Logger.Log("   passing data for " + _unitData.getName() + " in army overview row; morale = " + _unitData.stats["Morale"].ToString());
        unitData = _unitData;
        // Wounded means getHealth() below 1, and this flag picks the red colours and the tooltip.
        isWounded = unitData.getHealth() < 1;
        this.dismissalAllowed = allowDismissal;
        if (this.dismissalAllowed)
        {
            this.dismisserCG.alpha = 1f;
        }
        else
        {
            // A disallowed dismiss button is dimmed, not disabled; showDismissCharacterYesNoWindow
            // reports the error when it is clicked.
            this.dismisserCG.alpha = 0.4f;
        }
        portraitObject.GetComponent<PortraitScript>().newPortrait(unitData.portrait, unitData.defaultFacialExpression, color);
        Logger.Log("   passed data for " + unitData.getName() + " in army overview row! morale = " + unitData.stats["Morale"].ToString());
        setText(unitData.getName(), unitData.raceAndGender[0], unitData.charClass, unitData.getLevelAndExpString(), unitData.stats["Morale"].ToString() ?? "", unitData.getHealthString(), unitData.getEnergyString(), unitData.stats["Appetite"].ToString() ?? "", unitData.stats["Salary"].ToString() ?? "");
    }

    public int getUnitUniqueID()
    {
        // -1 marks a row that has never been given a character, so it matches no unit in
        // updateUnit.
        int result = -1;
        if (unitData != null)
        {
            result = unitData.uniqueID;
        }
        return result;
    }

    public void show()
    {
        rowCG.alpha = 1f;
        rowCG.interactable = true;
        rowCG.blocksRaycasts = true;
        // Resets the background and hides the tooltip left by an earlier highlight.
        unhighlight();
    }

    public void hide()
    {
        rowCG.alpha = 0f;
        rowCG.interactable = false;
        rowCG.blocksRaycasts = false;
    }

    public void highlight()
    {
        // Only wounded rows show the tooltip, together with a fully opaque red background.
        if (isWounded)
        {
            BG.color = woundedHighlightColor;
            tooltipCG.alpha = 1f;
            return;
        }
        BG.color = Util.whiteBase;
    }

    public void unhighlight()
    {
        tooltipCG.alpha = 0f;
        if (isWounded)
        {
            BG.color = woundedBGColor;
            return;
        }
        BG.color = defaultBGColor;
    }

    public void showCharacterScreen()
    {
        playSound("menuClick");
        cutSceneScript.createCharScreen(unitData);
        // Clears any dismissal error text left from earlier.
        armyOverviewScript.showError("");
    }

    public void showDismissCharacterYesNoWindow()
    {
        if (dismissalAllowed)
        {
            playSound("menuClick");
            cutSceneScript.showDismissCharacterYesNoWindow(unitData);
        }
        else
        {
            playSound("menuError");
            armyOverviewScript.showError("You cannot dismiss a character here.");
        }
    }

    private void setText(string nameStr, string speciesStr, string classStr, string levelStr, string moraleStr, string healthStr, string energyStr, string appetiteStr, string SalaryStr)
    {
        // A null string leaves that field's previous text in place, so each field can be skipped.
        if (nameStr != null)
        {
            nameText.text = nameStr;
        }
        if (speciesStr != null)
        {
            speciesText.text = speciesStr;
        }
        if (classStr != null)
        {
            classText.text = classStr;
        }
        if (levelStr != null)
        {
            levelText.text = levelStr;
        }
        if (moraleStr != null)
        {
            moraleText.text = moraleStr;
        }
        if (healthStr != null)
        {
            healthText.text = healthStr;
        }
        if (energyStr != null)
        {
            energyText.text = energyStr;
        }
        if (appetiteStr != null)
        {
            appetiteText.text = appetiteStr;
        }
        if (SalaryStr != null)
        {
            salaryText.text = SalaryStr;
        }
    }

    public void playSound(string soundName)
    {
        // No sound plays when SoundManager.player is null.
        if (SoundManager.player != null)
        {
            SoundManager.player.playSound(soundName);
        }
    }
}
