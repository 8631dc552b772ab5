using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// A step picker that shows one integer and moves it with next/prev buttons, either through a
/// consecutive range or through a fixed list of permitted values.
/// </summary>
public class NumberPickerScript : MonoBehaviour
{
	public TextMeshProUGUI textBox;
	private int number = 0;

	/// <summary>
	/// In list mode this holds index bounds into permittedIntegers, not the values themselves.
	/// </summary>
	public intRng allowedRange = new intRng(0,0);
	private int shiftIncrementCoeff = 5;
	public string displayWithPrefix = "";

	private List<int> permittedIntegers;
	private int currIntegerPos = 0;//use this to determine both whether we are in 'permittedIntegers' mode and to keep track of position within those

	/// <summary>
	/// Added only for display, so a stored 0 can be shown as 1; getValue() still returns the raw
	/// number.
	/// </summary>
	public int displayWithAdditional = 0;

	public bool wrapAroundNumbers = false;

	public bool showOutOf = true;

	public Button nextButton;
	public Button prevButton;

	public string tooltipMoreString = "";
	public string tooltipLessString = "";

	private GamepadMenuElement nextMenuElement;
	private GamepadMenuElement prevMenuElement;

	public CanvasGroup nextButtonCG;
	public CanvasGroup prevButtonCG;

	// Use this for initialization
	void Start () {
		if (tooltipMoreString != "")
		{
			nextButton.GetComponent<ButtonGenericScript>().passData(tooltipMoreString);
		}
		if (tooltipLessString != "")
		{
			prevButton.GetComponent<ButtonGenericScript>().passData(tooltipLessString);
		}

		nextMenuElement = nextButton.GetComponent<GamepadMenuElement>();
		prevMenuElement = prevButton.GetComponent<GamepadMenuElement>();

	}

	public void passData(int currNumber, string numberRangeStr, int shiftCoeff, string nextBtnName = null, string prevBtnName = null)
	{
		number = currNumber;

		// A comma marks a list of values, for example "2,4,8" gives indexes 0-2 and stores 2, 4 or
		// 8.
		if (numberRangeStr.Contains(",")) //then it's not a consecutive range, it's a set of select integers
		{
			permittedIntegers = Util.stringListToIntList( Util.splitString( numberRangeStr, ',' ) );
			
			//go through list and find the entry corresponding to the current value of number:
			
			for (int n = 0; n < permittedIntegers.Count; n++)
			{
				if (number == permittedIntegers[n])
				{
					currIntegerPos = n;
					break;
				}
			} //end of for loop

			allowedRange.Parse("0-" + (permittedIntegers.Count-1).ToString());

		}
		else //the input is just in numberRangeStr format
		{
			// Range mode constrains the incoming value so a stale saved setting cannot sit outside
			// the new bounds.
			allowedRange.Parse(numberRangeStr);
			number = allowedRange.ConstrainToRange(number);
			permittedIntegers = null; //no need to reference this anymore, we're just using a straightforward numeric range situation.

		}

		shiftIncrementCoeff = shiftCoeff;


		if (nextBtnName == null)
			nextButton.GetComponent<ButtonGenericScript>().passData("Next");
		else
			nextButton.GetComponent<ButtonGenericScript>().passData(nextBtnName);
		if (prevBtnName == null)
			prevButton.GetComponent<ButtonGenericScript>().passData("Prev.");
		else
			prevButton.GetComponent<ButtonGenericScript>().passData(prevBtnName);
		
		updateText();
		configureButtons();
		
	}

	public void increment(int byAmt)
	{
		if (permittedIntegers == null) //regular incrementing mode
		{
			int previousNumber = number;

			// Holding Shift multiplies the step, for example a coefficient of 4 turns one click
			// into 4.
			if (Input.GetButton("Shift"))
				byAmt *= shiftIncrementCoeff;

			if (wrapAroundNumbers == false)
			{
				number = allowedRange.ConstrainToRange(number + byAmt);
			}
			else //we do the wrapping around manually
			{
				number += byAmt;
				if (number > allowedRange.max)
				{
					number = allowedRange.min;
				}
				else if (number < allowedRange.min)
				{
					number = allowedRange.max;
				}
			}

			// The error sound marks a press that changed nothing, as at a clamped end.
			if (previousNumber != number)
				playSound("menuClick");
			else
				playSound("menuError");

		}
		else //we're in permittedIntegers mode:
		{
			//do work in terms of currIntegerPos:
			int previousIndex = currIntegerPos;
			currIntegerPos += byAmt;

			if (wrapAroundNumbers == false)
			{
				currIntegerPos = allowedRange.ConstrainToRange(currIntegerPos);
			}
			else //we do the wrapping around manually
			{
				if (currIntegerPos > allowedRange.max)
				{
					// Wraps to index 0, which equals allowedRange.min because list mode always
					// parses "0-(Count-1)".
					currIntegerPos = 0;
				}
				else if (currIntegerPos < allowedRange.min)
				{
					currIntegerPos = allowedRange.max;
				}
			}

			//Ok, now set number to our location:
			number = permittedIntegers[currIntegerPos];

			if (previousIndex != currIntegerPos)
				playSound("menuClick");
			else
				playSound("menuError");


		} //end of permittedIntegers mode


		updateText();
		configureButtons();

	} //end of increment()

	private void updateText()
	{
		if (textBox != null)
		{
			textBox.text = displayWithPrefix + (number + displayWithAdditional).ToString();

			if (showOutOf == true)
			{
				// Shows the upper bound with the same display offset, for example "3/5".
				int outOfValue = (permittedIntegers == null) ? allowedRange.max : permittedIntegers.Max();
				textBox.text = textBox.text + "/" + (outOfValue + displayWithAdditional).ToString();  
			}

		}
	}

	private void configureButtons()
	{
		bool showNextButton = true;
		bool showPrevButton = true;

		// With wrapping on, both buttons always stay visible because every press lands on a valid
		// value.
		if (wrapAroundNumbers == false)
		{
			if (permittedIntegers == null) //incrementing mode
			{
			
				if (number >= allowedRange.max)
				{
					showNextButton = false;
				}
				if (number <= allowedRange.min)
				{
					showPrevButton = false;
				}
			
			}
			else //using permittedIntegers
			{
				if (currIntegerPos >= (permittedIntegers.Count - 1) )
				{
					showNextButton = false;
				}
				if (currIntegerPos <= 0)
				{
					showPrevButton = false;
				}
			}
		} //end of if not wrapping around

		if (showNextButton == true)
		{
			nextButtonCG.alpha = 1.0f;
			nextButtonCG.interactable = true;
			nextButtonCG.blocksRaycasts = true;
		}
		else
		{
			nextButtonCG.alpha = 0.0f;
			nextButtonCG.interactable = false;
			nextButtonCG.blocksRaycasts = false;
		}

		if (showPrevButton == true)
		{
			prevButtonCG.alpha = 1.0f;
			prevButtonCG.interactable = true;
			prevButtonCG.blocksRaycasts = true;
		}
		else
		{
			prevButtonCG.alpha = 0.0f;
			prevButtonCG.interactable = false;
			prevButtonCG.blocksRaycasts = false;
		}

		configureMenuElements(showNextButton, showPrevButton);

	}

	/// <summary>
	/// Keeps gamepad navigation in step with the visible buttons, so a hidden button cannot be
	/// selected.
	/// </summary>
	private void configureMenuElements(bool showNextButton, bool showPrevButton)
	{
		if (nextMenuElement != null)
		{
			if (showNextButton)
				nextMenuElement.enable();
			else
				nextMenuElement.disable();
		}
		if (prevMenuElement != null)
		{
			if (showPrevButton)
				prevMenuElement.enable();
			else
				prevMenuElement.disable();
		}
	}//end of configureMenuElements()

	public int getValue()
	{
		return number;
	}

	public void show()
	{
		updateText();
		configureButtons();
	}

	/// <summary>
	/// Hides text and both buttons without touching the stored value; show() restores them.
	/// </summary>
	public void hide()
	{
		if (textBox != null)
		{
			textBox.text = "";
		}

		nextButtonCG.alpha = 0.0f;
		nextButtonCG.interactable = false;
		nextButtonCG.blocksRaycasts = false;
		
		prevButtonCG.alpha = 0.0f;
		prevButtonCG.interactable = false;
		prevButtonCG.blocksRaycasts = false;
		
	}//end of hide()

	private void playSound(string sfxName)
	{
		if (SoundManager.player != null)
		{
			SoundManager.player.playSound(sfxName);
		}
	}





}//end of NumberPickerScript
