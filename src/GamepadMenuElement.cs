/*
 * Wraps one navigable UI target (a Button, an item box or a plain GameObject) for GamepadMenu. It
 * turns gamepad select, deselect, confirm and details actions into the mouse-over, mouse-out and
 * click calls of whichever helper scripts that target carries. setUpElement has to run before use:
 * it caches the RectTransform, the helper components and the screen position, and spawns a hidden
 * fake cursor beside the target. checkIfObjectIsActive reads the live UI state and writes it into
 * the enabled flag the menu uses to skip elements.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GamepadMenuElement : MonoBehaviour
{
	/// <summary>
	/// This field hides Behaviour.enabled, so setting it does not switch the component on or off;
	/// it serves only as the menu's skip flag.
	/// </summary>
	public bool enabled = true;
	public bool isCancelButton = false;
	public string elementName = "Element";
	/// <summary>
	/// Only "Button" and "Item Box" get special handling in setPosition and invokeElement; any
	/// other value falls through to associatedGameObject.
	/// </summary>
	public string type = "Button";
	/// <summary>
	/// Returned by invokeElement to tell the menu where to go; the value "Submenu" makes
	/// GamepadMenu route to this element's submenu.
	/// </summary>
	public string switchToGamepadMenu = "None";
	public string switchToElement = "None";
	public string detailsMenu = "None";
	/// <summary>
	/// Offsets added to the target's world position to place the fake cursor.
	/// </summary>
	public float yOffset = -40f;
	public float xOffset = 50f;
	/// <summary>
	/// GamepadMenu.checkThatCurrItemRemainsActive passes this to move as the input value when this
	/// element goes inactive.
	/// </summary>
	public float jumpValue = 0.0f;
	public GamepadMenu submenu = null;
	public Button associatedButton;
	/// <summary>
	/// Helper components cached by setPosition; each one that is present receives the matching
	/// mouse-over, mouse-out or click call.
	/// </summary>
	private ButtonGenericScript buttonScript;
	private ButtonSkillScript buttonSkillScript;
	private UnitDeployButtonScript deployBtnScript;
	public GameObject associatedGameObject;
	private MenuButtonScript menuButtonScript;
	private CheckBoxScript checkBoxScript;
	private IconScript iconScript;
	public ItemBoxScript associatedItemBox;
	public Image associatedImage;
	public CanvasGroup associatedCG;
	public UnityEvent associatedEvent;
	public UnityEvent customMouseOverEvent;
	public UnityEvent customMouseOutEvent;
	public UnityEvent rightClickEvent;
	private RectTransform rectTransform;
	private Vector2 position;
	/// <summary>
	/// Captured once at setup and returned by getPosition for 2D navigation.
	/// </summary>
	private Vector2 globalPosition;
	public GameObject fakeCursorTemplate;
	private GameObject fakeCursor;
	private Canvas parentCanvas;
	/// <summary>
	/// Makes setUpElement run at most once, so repeated menu activations do not spawn extra fake
	/// cursors.
	/// </summary>
	private bool setupYet = false;

	public void setUpElement()
	{
		if (this.setupYet == false)
		{
			this.setPosition();
			this.loadFakeCursor();
			this.showFakeCursor(false);
			this.setupYet = true;
		}
	}

	public GamepadMenu getSubmenu()
	{
		Logger.Log("running getSubmenu() for menu element " + this.elementName);
		this.submenu.menuName = this.elementName + " Submenu";
		return this.submenu;
	}

	public bool checkIfObjectIsActive()
	{
		// Later checks override or narrow earlier ones. An item box's state replaces the button or
		// GameObject result; after that, a disabled Image or a non-interactable CanvasGroup turns
		// true into false. With no button, GameObject or item box the result is false. A
		// GameObject target uses activeSelf, so it counts as active even when a parent is
		// inactive.
		bool objectIsActive = false;
		if (this.associatedButton != null)
		{
			objectIsActive = this.associatedButton.isActiveAndEnabled;
		}
		else if (this.associatedGameObject != null)
		{
			objectIsActive = this.associatedGameObject.activeSelf;
		}
		if (this.associatedItemBox != null)
		{
			objectIsActive = this.associatedItemBox.isActiveAndEnabled;
		}
		if (objectIsActive == true)
		{
			if (this.associatedImage != null)
			{
				objectIsActive = this.associatedImage.enabled;
			}
		}
		if (objectIsActive == true)
		{
			if (this.associatedCG != null)
			{
				objectIsActive = this.associatedCG.interactable;
			}
		}
		if (objectIsActive == false)
		{
			this.disable();
		}
		else
		{
			this.enable();
		}
		return objectIsActive;
	}

	public void disable()
	{
		this.enabled = false;
	}

	public void enable()
	{
		this.enabled = true;
	}

	public bool isEnabled()
	{
		return this.enabled;
	}

	private void setPosition()
	{
		// Picks the RectTransform source by type. A Button-type element with no associatedButton
		// falls through to the GameObject branch.
		if ((this.type == "Button") && (this.associatedButton != null))
		{
			this.rectTransform = this.associatedButton.GetComponent<RectTransform>();
			this.buttonScript = this.associatedButton.GetComponent<ButtonGenericScript>();
			this.buttonSkillScript = this.associatedButton.GetComponent<ButtonSkillScript>();
		}
		else if ((this.type == "Item Box") && (this.associatedItemBox != null))
		{
			this.rectTransform = this.associatedItemBox.getRectTransform();
		}
		else if (this.associatedGameObject != null)
		{
			this.rectTransform = this.associatedGameObject.GetComponent<RectTransform>();
			this.menuButtonScript = this.associatedGameObject.GetComponent<MenuButtonScript>();
			this.iconScript = this.associatedGameObject.GetComponent<IconScript>();
			this.checkBoxScript = this.associatedGameObject.GetComponent<CheckBoxScript>();
			this.deployBtnScript = this.associatedGameObject.GetComponent<UnitDeployButtonScript>();
			// A CanvasGroup found here is what checkIfObjectIsActive later reads for
			// interactability.
			if (this.associatedCG == null)
			{
                this.associatedCG = this.associatedGameObject.GetComponent<CanvasGroup>();
            }
		}
		else
		{
			Logger.Log("* ERROR: GamepadMenuElement " + this.elementName + ", type " + this.type + ", is missing an associated object from which to pull a RectTransform!");
		}
		if (this.rectTransform != null)
		{
			this.position = this.rectTransform.anchoredPosition;
			// globalPosition is the value getPosition returns.
			this.globalPosition = this.rectTransform.position;
		}
		else
		{
			Logger.Log("* ERROR: GamepadMenuElement " + this.elementName + ", type " + this.type + ", has a null rectTransform!");
		}
	}

	public Vector2 getPosition()
	{
		return this.globalPosition;
	}

	/// <summary>
	/// Instantiates the template under the nearest parent Canvas while keeping its local values,
	/// then places it at the target's world position plus the offsets. It reads rectTransform, so
	/// setPosition has to run first, as setUpElement ensures.
	/// </summary>
	private void loadFakeCursor()
	{
		if (this.fakeCursorTemplate != null)
		{
			if (this.parentCanvas == null)
			{
				this.parentCanvas = this.gameObject.GetComponentInParent<Canvas>();
			}
			if (this.parentCanvas != null)
			{
				this.fakeCursor = GameObject.Instantiate(this.fakeCursorTemplate);
				this.fakeCursor.transform.SetParent(this.parentCanvas.transform, false);
				Vector3 newPosition = this.rectTransform.position;
				newPosition.x = newPosition.x + this.xOffset;
				newPosition.y = newPosition.y + this.yOffset;
				this.fakeCursor.transform.position = newPosition;
			}
			else
			{
				Logger.Log("ERROR: can't complete loadFakeCursor(), parent canvas is null!");
			}
		}
		else
		{
			Logger.Log("ERROR: can't complete loadFakeCursor(), fakeCursorTemplate is null!");
		}
	}

	private void showFakeCursor(bool visible)
	{
		if (this.fakeCursor != null)
		{
			this.fakeCursor.SetActive(visible);
		}
	}

	public void selectElement()
	{
		Logger.Log("        running selectElement in GamepadMenuElement " + this.elementName + ", type " + this.type);
		// The skill button script takes precedence over the generic button script; the other
		// helpers each fire independently, and then the fake cursor is shown.
		if (this.buttonSkillScript != null)
		{
			this.buttonSkillScript.mousedOver();
		}
		else if (this.buttonScript != null)
		{
			this.buttonScript.mousedOver();
		}
		if (this.iconScript != null)
		{
			this.iconScript.showTooltip();
		}
		if (this.menuButtonScript != null)
		{
			this.menuButtonScript.mousedOver();
		}
		if (this.deployBtnScript != null)
		{
			this.deployBtnScript.mousedOver();
		}
		if (this.associatedItemBox != null)
		{
			this.associatedItemBox.mousedOver();
		}
		if (this.customMouseOverEvent != null)
		{
			this.customMouseOverEvent.Invoke();
		}
		this.showFakeCursor(true);
	}

	public void deselectElement()
	{
		// Mirrors selectElement: the same precedence applies, and the cursor is hidden at the end.
		if (this.buttonSkillScript != null)
		{
			this.buttonSkillScript.mousedOut();
		}
		else if (this.buttonScript != null)
		{
			this.buttonScript.mousedOut();
		}
		if (this.iconScript != null)
		{
			this.iconScript.hideTooltip();
		}
		if (this.menuButtonScript != null)
		{
			this.menuButtonScript.mousedOut();
		}
		if (this.deployBtnScript != null)
		{ 	
			this.deployBtnScript.mousedOut();
		}
		if (this.associatedItemBox != null)
		{
			this.associatedItemBox.clearTooltip();
		}
		if (this.customMouseOutEvent != null)
		{
			this.customMouseOutEvent.Invoke();
		}
		this.showFakeCursor(false);
	}

	public string invokeElement()
	{
		Logger.Log("        running invokeElement in GamepadMenuElement " + this.elementName + ", type " + this.type + "; switchToGamepadMenu = " + this.switchToGamepadMenu);
		// The type decides the primary click. Deployment, checkbox and custom-event actions then
		// fire on top when present, so one element can trigger several actions.
		// switchToGamepadMenu is returned even if nothing was invoked.
		if (this.type == "Button") //if we are selecting a button object, trigger onclick
		{
			if (this.associatedButton != null)
			{
				Logger.Log("           invoking click in " + this.elementName + "-associated button object!");
				(this.associatedButton.onClick).Invoke();
			}
			else
			{
				Logger.Log("ERROR: associated button object is null! using wrong element type for " + this.elementName + "?");
			}
		}
		else if (this.type == "Item Box") //if we are selecting an item box object, use associated method
		{
			if (this.associatedItemBox != null)
			{
				Logger.Log("           invoking click in " + this.elementName + "-associated item box!");
				this.associatedItemBox.buttonClicked();
			}
			else
			{
				Logger.Log("ERROR: associated ItemBox is null! using wrong element type for " + this.elementName + "?");
			}
		}
		if (this.deployBtnScript != null)
		{
			Logger.Log("           invoking click in " + this.elementName + "-associated deployment button!");
			this.deployBtnScript.buttonClicked();
		}
		if (this.checkBoxScript != null)
		{
			Logger.Log("           invoking click in " + this.elementName + "-associated check box!");
			this.checkBoxScript.click();
		}
		if (this.associatedEvent != null)
		{
			Logger.Log("           invoking " + this.elementName + "-associated event!");
			this.associatedEvent.Invoke();
		}
		return this.switchToGamepadMenu;
	}

	public string rightClickElement()
	{
		Logger.Log("        running rightClickElement in GamepadMenuElement " + this.elementName + ", type " + this.type);
		// Fires the right-click event and returns detailsMenu as the menu to switch to.
		if (this.rightClickEvent != null)
		{
			Logger.Log("           invoking associated right-click event!");
			this.rightClickEvent.Invoke();
		}
		return this.detailsMenu;
	}
}
