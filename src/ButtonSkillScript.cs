/*
 * Backs a skill button that serves the battlefield, the character creator and sub-menus. passData
 * stores the skill, its user and any attack data, loads the icon and caches the tooltip. A hover
 * builds tooltip info from whichever source is present. A click goes to the first non-null owner,
 * checked in this order: battlefield, character creator, sub-menu. The throb animation sets an
 * Animator bool, and the Animator is found in the children when first needed.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ButtonSkillScript : MonoBehaviour
{
    private BattlefieldScript battlefieldScript;
    private CreateCharacterScript charCreatorScript;
    private SubMenuScript subMenuScript;

    public GameObject thisButton;
    private LoadedCharacter unitData;
    public GameObject tooltip;
    private TooltipSkillScript toolTipScript;

    /// <summary>
    /// Sends character-creator clicks to appendSkillProgression instead of appendSkill.
    /// </summary>
    public bool skillProgBtn = false;
    public int num;
    public string skillName;
    public int skillUserID;
    private List<SpaceStatMod> spaceStatMods;
    private Attack internalAttackData = null;
    private bool withinCharacterScreen;
    public Animator animator;

    public bool passedData = false;
    public void show()
    {
        thisButton.SetActive(true);
    }

    public void hide()
    {
        thisButton.SetActive(false);
    }

    /// <summary>
    /// With a null skill name, the skill fields and the icon stay as they were. The owner
    /// references and the tooltip are still replaced, so a call can rebind a button without
    /// changing its skill.
    /// </summary>
    public void passData(BattlefieldScript _battlefieldScript, CreateCharacterScript _charCreatorScript, SubMenuScript _subMenuScript, LoadedCharacter _unitData, string _skillName, int uniqueID, bool inCharacterScreen = false, Attack _skillData = null, List<SpaceStatMod> _spaceStatMods = null)
    {
        if (_skillName != null)
        {
            skillName = _skillName;
            skillUserID = uniqueID;
            unitData = _unitData;
            spaceStatMods = _spaceStatMods;
            withinCharacterScreen = inCharacterScreen;
        }

        // A null attack with a null skill name keeps earlier attack data; a new skill name
        // replaces it, even with null.
        if (_skillData != null || _skillName != null)
        {
            internalAttackData = _skillData;
        }

        battlefieldScript = _battlefieldScript;
        charCreatorScript = _charCreatorScript;
        subMenuScript = _subMenuScript;

        if (_skillName != null)
        {
            loadButtonImage();
        }

        toolTipScript = tooltip.GetComponent<TooltipSkillScript>();

        passedData = true;
    }

    /// <summary>
    /// Takes the image name from the attack data when there is any, or else looks it up by skill
    /// name. A name with the "Custom/" marker is read as a PNG from the current campaign's Skill
    /// Images folder. Any other name is loaded from the Resources button icons folder. A missing
    /// file or a null sprite falls back to the _NotFound icon.
    /// </summary>
    private void loadButtonImage()
    {
        string imageName = "";

        if (internalAttackData != null)
        {
            imageName = internalAttackData.image;
        }
        else
        {
            imageName = Util.getSkillImage(skillName);
        }

        if (imageName.Contains("Custom/"))
        {
            imageName = imageName.Replace("Custom/", "");

            // Backslashes are changed to forward slashes, so "Custom/Fire" resolves to a path
            // ending in Custom Campaigns/<campaign>/Skill Images/Fire.png.
            string _path = Util.getCustomContentPath(@"Custom Campaigns\" + Util.currCampaign) + @"\Skill Images\" + imageName + @".png";
            _path = _path.Replace(@"\", "/");

            Logger.Log("   searching for custom skill graphic at " + _path);

            if (System.IO.File.Exists(_path))
            {
                Sprite oldSprite = thisButton.GetComponent<Image>().sprite;
                // LoadImage resizes the texture to the file's own size, so the sprite rect below
                // covers the loaded image, not the old sprite's size.
                Texture2D texture = new Texture2D(oldSprite.texture.width, oldSprite.texture.height);
                byte[] fileBytes = System.IO.File.ReadAllBytes(_path);
                texture.LoadImage(fileBytes);

                thisButton.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), oldSprite.pivot);
            }
            else
            {
                Logger.Log("ERROR: file not found!");

                thisButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI Sprites/Buttons Icons/_NotFound");
            }
        }
        else
        {
            thisButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI Sprites/Buttons Icons/" + imageName);
        }

        if (thisButton.GetComponent<Image>().sprite == null)
        {
            thisButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI Sprites/Buttons Icons/_NotFound");
        }
    }

    /// <summary>
    /// Looks for tooltip data in this order: the battlefield's data by name and user ID, then the
    /// attack data together with the unit data, then a name lookup with the unit data. The tooltip
    /// is shown only when the chosen source gives skill data.
    /// </summary>
    private void createTooltip()
    {
        TooltipSkillInfo skillData = new TooltipSkillInfo();

        if (battlefieldScript != null)
        {
            skillData = battlefieldScript.getSkillTooltipInfo(skillName, skillUserID);
        }
        else if (internalAttackData != null && unitData != null)
        {
            skillData = Util.getSkillTooltipInfoFromData(internalAttackData, unitData, spaceStatMods);
        }
        else
        {
            if (unitData != null)
            {
                 skillData = Util.getSkillTooltipInfo(skillName, unitData, spaceStatMods);
            }
        }

        if (skillData.skillData != null)
        {
            toolTipScript.setText(skillData.skillData, skillData.skillCost, skillData.skillRange, skillData.baseDmg, skillData.bonusDmgSummary, skillData.baseAccuracy);
            toolTipScript.show();
        }
    }

    public void mousedOver()
    {
        if (passedData == true)
        {
            createTooltip();
        }
    }

    public void mousedOut()
    {
        if (passedData == true)
        {
            toolTipScript.hide();
        }
    }

    /// <summary>
    /// Clicks do nothing until passData has run. After a click is routed, the tooltip is hidden.
    /// </summary>
    public void buttonClicked()
    {
        Logger.Log("clicked skill button " + num);

        if (passedData == true)
        {
            if (battlefieldScript != null)
            {
                battlefieldScript.skillButtonClicked(skillName);
            }
            else if (charCreatorScript != null)
            {
                Logger.Log("   charCreatorScript isn't null!");
                if (skillProgBtn == true)
                {
                    charCreatorScript.appendSkillProgression(skillName);
                }
                else
                {
                    charCreatorScript.appendSkill(skillName);
                }
            }
            else if (subMenuScript != null)
            {
                Logger.Log("   subMenuScript isn't null!");
                subMenuScript.clickedButton(num);
            }
            toolTipScript.hide();
        }
    }

    /// <summary>
    /// Setting isStatic to false starts the throb, and stopThrobAnim sets it back to true.
    /// </summary>
    public void playThrobAnim()
    {
        if (animator == null)
        {
            animator = gameObject.GetComponentInChildren<Animator>();
        }
        animator.SetBool("isStatic", false);
    }

    public void stopThrobAnim()
    {
        if (animator == null)
        {
            animator = gameObject.GetComponentInChildren<Animator>();
        }
        animator.SetBool("isStatic", true);
    }
}
