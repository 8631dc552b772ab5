/*
 * Drives gamepad navigation over a list of GamepadMenuElement entries by tracking one selected
 * index, currItem. That index moves either linearly through list order or spatially by comparing
 * the elements' cached screen positions. setActive has to run before navigating: it deselects
 * everything, sets up element positions and cursors, then selects the first enabled element. move,
 * incrementSelection and confirmSelection do nothing while the menu is inactive. Confirm, details
 * and cancel presses return a menu name string ("None", "Back", an element's switch target or
 * "<element> Submenu") so the caller can decide which menu comes next.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GamepadMenu : MonoBehaviour
{
	/// <summary>
	/// Gates move, incrementSelection, confirmSelection, cancelButton and the submenu and switch
	/// lookups.
	/// </summary>
	public bool active = false;
	public string menuName = "";
	public bool linearLayout = true;
	public bool wrapAround = true;
	/// <summary>
	/// When non-empty, move ignores every direction string except this one; for example
	/// "Horizontal" makes vertical input do nothing.
	/// </summary>
	public string restrictToAxis = "";
	/// <summary>
	/// Index into menuElements of the selected element, shared by every navigation, confirm and
	/// lookup method here.
	/// </summary>
	private int currItem = 0;
	/// <summary>
	/// incrementSelection2D uses these multipliers. The axial weight scales distance along the
	/// movement direction and the alignment weight scales the perpendicular offset; the X pair
	/// serves horizontal moves and the Y pair vertical ones. Both products go into ElementPosition,
	/// and the candidate with the lowest score is chosen.
	/// </summary>
	public float axialWeightX = 3.0f;
	public float alignmentWeightX = 1.3f;
	public float axialWeightY = 3.0f;
	public float alignmentWeightY = 1.3f;
	/// <summary>
	/// Starting perpendicular tolerance as a fraction of screen height for horizontal moves or
	/// screen width for vertical moves. With the default 1.0 on a 1080-pixel-high screen, the first
	/// horizontal pass accepts elements up to 1080 px above or below the current one.
	/// </summary>
	public float alignmentCutOff = 1.0f;
	/// <summary>
	/// Margin an element must clear beyond the current one along the movement axis to count as
	/// lying in that direction, so elements at nearly the same coordinate are not picked.
	/// </summary>
	public float floatErrorCatcher = 0.02f;
	/// <summary>
	/// List order is the navigation order for linear moves; deselectElements, setUpElements and
	/// clearDisabling prune null entries.
	/// </summary>
	public List<GamepadMenuElement> menuElements = new List<GamepadMenuElement>();
	/// <summary>
	/// Optional hooks fired by cancelButton and the shoulder-button handlers.
	/// </summary>
	public UnityEvent associatedCancelEvent;
	public UnityEvent associatedLShoulderBtnEvent;
	public UnityEvent associatedRShoulderBtnEvent;

	public void setActive(bool shouldBe)
	{
		if (Util.usingGamepad)
		{
			if (shouldBe)
			{
				Logger.Log("  running setActive() in " + this.menuName + " GamepadMenu; shouldBe = " + shouldBe.ToString() + ", menuElements.Count = " + this.menuElements.Count.ToString());
			}
		}
		// active is set before setup because selectFirstEnabledElement steps through
		// incrementSelection, which does nothing while the menu is inactive. Elements are
		// deselected whatever shouldBe is, and setup and selection only happen when activating a
		// non-empty menu.
		this.active = shouldBe;
		this.deselectElements();
		if (this.menuElements.Count > 0)
		{
			if (shouldBe)
			{
				this.setUpElements();
				this.selectFirstEnabledElement();
			}
		}
	}

	public bool isActive()
	{
		return this.active;
	}

	public void clearElements()
	{
		// Replaces the list with a new one and resets currItem to 0 so the index stays in range of
		// the empty list.
		this.menuElements = new List<GamepadMenuElement>();
		this.currItem = 0;
	}

	public void addElement(GamepadMenuElement newElement)
	{
		this.menuElements.Add(newElement);
	}

	public void deselectElements()
	{
		// Iterates backwards so that RemoveAt on a null entry does not shift the indices still to
		// be visited.
		for (int a = this.menuElements.Count - 1; a >= 0; a--)
		{
			if (this.menuElements[a] != null)
			{
				this.menuElements[a].deselectElement();
			}
			else
			{
				this.menuElements.RemoveAt(a);
			}
		}
	}

	public void setUpElements()
	{
		Logger.Log("running setUpElements() in " + this.menuName + " GamepadMenu");
		for (int a = this.menuElements.Count - 1; a >= 0; a--)
		{
			if (this.menuElements[a] != null)
			{
				// setUpElement only does its work the first time per element.
				// checkIfObjectIsActive then refreshes each element's enabled flag from its live
				// UI state, which selectFirstEnabledElement reads next.
				this.menuElements[a].setUpElement();
				this.menuElements[a].checkIfObjectIsActive();
			}
			else
			{
				this.menuElements.RemoveAt(a);
			}
		}
	}

	public List<GamepadMenu> getSubmenus()
	{
		List<GamepadMenu> allSubmenus = new List<GamepadMenu>();
		// Submenus come back in reverse list order, and each element's getSubmenu also renames its
		// submenu to "<element> Submenu".
		for (int a = this.menuElements.Count - 1; a >= 0; a--)
		{
			if (this.menuElements[a].submenu != null)
			{
				allSubmenus.Add(this.menuElements[a].getSubmenu());
			}
		}
		return allSubmenus;
	}

	private void selectFirstEnabledElement()
	{
		Logger.Log("running selectFirstEnabledElement() in " + this.menuName + " GamepadMenu");
		// Starts from the current currItem, not from 0, and steps forward up to Count times while
		// the element there is disabled. Resetting to 0 at the last index lets the scan continue
		// from the top even without wrapAround. For example, with three elements and currItem 2
		// disabled, currItem becomes 0 and incrementSelection(1) then tests index 1 onward. If
		// nothing is enabled, the element at currItem is selected anyway.
		for (int i = 0, maxTries = this.menuElements.Count; (i < maxTries) && (this.menuElements[this.currItem].isEnabled() == false); i++)
		{
			if (this.currItem >= (this.menuElements.Count - 1))
			{
				this.currItem = 0;
			}
			this.incrementSelection(1, true);
		}
		Logger.Log("   selecting element " + this.currItem.ToString() + ", " + this.menuElements[this.currItem].elementName);
		
		this.menuElements[this.currItem].selectElement();
	}

	public void disableMenuElements(string elementName)
	{
		for (int a = this.menuElements.Count - 1; a >= 0; a--)
		{
			// Names can repeat, so every element with this name is disabled.
			if ((this.menuElements[a] != null) && (this.menuElements[a].elementName == elementName))
			{
				this.menuElements[a].disable();
			}
		}
		// If the selected element carries the disabled name, the selection steps forward silently,
		// the same way selectFirstEnabledElement does.
		if (this.menuElements[this.currItem].elementName == elementName)
		{
			for (int i = 0, maxTries = this.menuElements.Count; (i < maxTries) && (this.menuElements[this.currItem].isEnabled() == false); i++)
			{
				if (this.currItem >= (this.menuElements.Count - 1))
				{
					this.currItem = 0;
				}
				this.incrementSelection(1, true);
			}
		}
	}

	public void enableMenuElements(string elementName)
	{
		for (int a = this.menuElements.Count - 1; a >= 0; a--)
		{
			if ((this.menuElements[a] != null) && (this.menuElements[a].elementName == elementName))
			{
				// Only flips the flag and leaves the selection unchanged.
				this.menuElements[a].enable();
			}
		}
	}

	public void clearDisabling()
	{
		// Re-enables all remaining elements and prunes nulls, going backwards for the same index
		// reason as deselectElements.
		for (int a = this.menuElements.Count - 1; a >= 0; a--)
		{
			if (this.menuElements[a] != null)
			{
				this.menuElements[a].enable();
			}
			else
			{
				this.menuElements.RemoveAt(a);
			}
		}
	}

	private void playSound(string soundName)
	{
		// Skips silently when no SoundManager player exists.
		if (SoundManager.player != null)
		{
			SoundManager.player.playSound(soundName, null);
		}
	}

	public void jump(string toElement)
	{
		bool jumpSuccessful = false;
		int oldItem = this.currItem;
		Logger.Log("  running jump() in " + this.menuName + " GamepadMenu; toElement = " + toElement);
		// Takes the first element in list order that has this name and whose UI object is active;
		// checkIfObjectIsActive also refreshes its enabled flag. If nothing matches, the selection
		// is unchanged. Unlike the stepping paths, this neither checks active nor plays a sound,
		// and it selects the new element before deselecting the old one.
		for (int a = 0; a < this.menuElements.Count; a++)
		{
			if ((this.menuElements[a].elementName == toElement) && (this.menuElements[a].checkIfObjectIsActive() == true))
			{
				this.currItem = a;
				this.menuElements[a].selectElement();
				jumpSuccessful = true;
				break;
			}
		}
		Logger.Log("     success = " + jumpSuccessful.ToString());
		
		if (jumpSuccessful)
		{
			if (this.currItem != oldItem)
			{
				this.menuElements[oldItem].deselectElement();
			}
		}
	}

	public void leftShoulderButtonPress()
	{
		// Only invokes the configured event, without checking active.
		if (this.associatedLShoulderBtnEvent != null)
		{
			Logger.Log("           invoking associated left shoulder button event!");
			this.associatedLShoulderBtnEvent.Invoke();
		}
	}

	public void rightShoulderButtonPress()
	{
		if (this.associatedRShoulderBtnEvent != null)
		{
			Logger.Log("           invoking associated right shoulder button event!");
			this.associatedRShoulderBtnEvent.Invoke();
		}
	}

	public void move(string direction, float inputValue)
	{	
		Logger.Log("  running move() in " + this.menuName + " GamepadMenu; dir = " + direction + ", value = " + inputValue.ToString() + "; linearLayout = " + this.linearLayout.ToString());
		if (this.active)
		{
			if ((this.restrictToAxis == "") || (direction == this.restrictToAxis))
			{
				if (this.linearLayout)
				{
					// Turns the analog value into a single step: a positive value rounds up to +1
					// and anything else rounds down. So 0.3 gives +1, -0.3 gives -1, and exactly 0
					// gives a step of 0.
					if (inputValue > 0.0f)
					{
						this.incrementSelection(Mathf.CeilToInt(Mathf.Clamp(inputValue, -1f, 1f)));
					}
					else
					{
						this.incrementSelection(Mathf.FloorToInt(Mathf.Clamp(inputValue, -1f, 1f)));
					}
				}
				else
				{
					this.incrementSelection2D(direction, inputValue);
				}
			}
		}
	}

	public void checkThatCurrItemRemainsActive()
	{
		// If the selected element's UI object went inactive, moves horizontally using that
		// element's jumpValue as the input, so jumpValue's sign picks the direction. The move is
		// subject to the same active and restrictToAxis checks as any other.
		if (this.menuElements[this.currItem].checkIfObjectIsActive() == false)
		{
			Logger.Log("    uh oh--currItem " + this.currItem.ToString() + " (" + this.menuElements[this.currItem].elementName + ") w/in " + this.menuName + " GamepadMenu is no longer active! moving to nearby element");
			this.move("Horizontal", this.menuElements[this.currItem].jumpValue);
		}
	}

	/// <summary>
	/// Picks the best element on the pressed side of the current one. A candidate must be active,
	/// lie beyond floatErrorCatcher along the axis, and sit within alignmentTolerance across it.
	/// When nothing qualifies, the search retries with a wider tolerance and finally falls back to
	/// a linear step.
	/// </summary>
	public void incrementSelection2D(string direction, float inputValue)
	{	
		Logger.Log("    running incrementSelection2D in " + this.menuName + " GamepadMenu; currItem = " + this.currItem.ToString() + " (" + this.menuElements[currItem].elementName + "), dir = " + direction + ", inputValue = " + inputValue.ToString());
		List<ElementPosition> moveCandidates = new List<ElementPosition>();
		float alignmentTolerance;
		float toleranceStepAmt;
		if (direction == "Horizontal")
		{//if direction is horizontal, we want to check for elements with same/similar (within alignmentTolerancePx) y-coords
			alignmentTolerance = (this.alignmentCutOff * (float)Screen.height); //if no item was found with similar y-coords, expand alignmentTolerancePx and try again
			toleranceStepAmt = (0.1f * (float)Screen.height);
		}
		else
		{//if direction is vertical, we want to check for elements with same/similar (within alignmentTolerancePx) x-coords
			alignmentTolerance = (this.alignmentCutOff * (float)Screen.width); //if no item was found with similar x-coords, expand alignmentTolerancePx and try again
			toleranceStepAmt = (0.1f * (float)Screen.width);
		}
		Logger.Log("    alignmentTolerance = " + alignmentTolerance.ToString() + "; toleranceStepAmt = " + toleranceStepAmt.ToString());
		// Runs up to three passes and stops as soon as a pass finds a candidate. For example, with
		// a cutoff of 1.0 on a 1920-wide screen, vertical passes use tolerances of 1920, 2112 and
		// 2304 px.
		int tries = 0;
		int maxTries = 3;
		int oldItem = this.currItem;
		// Positions are the global positions cached when each element was set up; they are not
		// re-read here.
		Vector2 currPosition = this.menuElements[this.currItem].getPosition();
		while ((tries < maxTries) && (moveCandidates.Count < 1))
		{	
			for (int a = 0; a < this.menuElements.Count; a++)
			{																									
				if (a != this.currItem)
				{
					if (this.menuElements[a].checkIfObjectIsActive() == true)
					{
						Vector2 checkPosition = this.menuElements[a].getPosition();
						if (direction == "Horizontal")
						{
							// Negative horizontal input looks for elements with a smaller x;
							// positive or zero input looks for a larger x.
							if (inputValue < 0.0f)
							{
								if ((checkPosition.x + this.floatErrorCatcher) < currPosition.x)
								{
									// The two getDist calls split the offset into a part along the
									// movement axis and a part across it; both are then scaled by
									// the weights.
									float distAlongAxis = Util.getDist(0.0f, currPosition.x, 0.0f, checkPosition.x);
									float distAlongOtherAxis = Util.getDist(currPosition.y, 0.0f, checkPosition.y, 0.0f);
									Logger.Log("   element " + a.ToString() + ", " + this.menuElements[a].elementName + ": dist along axis = " + distAlongAxis.ToString() + ", dist perpendicular to axis = " + distAlongOtherAxis.ToString() + ". alignmentTolerance = " + alignmentTolerance.ToString());
									// An element too far off the row is skipped in this pass but
									// can qualify on a later pass once the tolerance has grown.
									if ((distAlongOtherAxis <= alignmentTolerance))
									{
										float newAxialWeight = (this.axialWeightX * distAlongAxis);
										float newAlignmentWeight = (this.alignmentWeightX * distAlongOtherAxis);
										moveCandidates.Add(new ElementPosition(a, newAxialWeight, newAlignmentWeight));
									}
									
								}	
							}
							else
							{
								if ((checkPosition.x - this.floatErrorCatcher) > currPosition.x)
								{
									float distAlongAxis = Util.getDist(0.0f, currPosition.x, 0.0f, checkPosition.x);
									float distAlongOtherAxis = Util.getDist(currPosition.y, 0.0f, checkPosition.y, 0.0f);
									Logger.Log("   element " + a.ToString() + ", " + this.menuElements[a].elementName + ": dist along axis = " + distAlongAxis.ToString() + ", dist perpendicular to axis = " + distAlongOtherAxis.ToString() + ". alignmentTolerance = " + alignmentTolerance.ToString());
									if ((distAlongOtherAxis <= alignmentTolerance))
									{
										float newAxialWeight = (this.axialWeightX * distAlongAxis);
										float newAlignmentWeight = (this.alignmentWeightX * distAlongOtherAxis);
										moveCandidates.Add(new ElementPosition(a, newAxialWeight, newAlignmentWeight));
									}
								}
							}
						}
						else
						{
							// For vertical moves, a negative value looks for a larger y and a
							// positive or zero value for a smaller y, the opposite sign sense to
							// the horizontal branch.
							if (inputValue < 0.0f)
							{
								if ((checkPosition.y - this.floatErrorCatcher) > currPosition.y)
								{
									float distAlongAxis = Util.getDist(currPosition.y, 0.0f, checkPosition.y, 0.0f);
									float distAlongOtherAxis = Util.getDist(0.0f, currPosition.x, 0.0f, checkPosition.x);
									Logger.Log("   element " + a.ToString() + ", " + this.menuElements[a].elementName + ": dist along axis = " + distAlongAxis.ToString() + ", dist perpendicular to axis = " + distAlongOtherAxis.ToString() + ". alignmentTolerance = " + alignmentTolerance.ToString());
									if ((distAlongOtherAxis <= alignmentTolerance))
									{
										float newAxialWeight = (this.axialWeightY * distAlongAxis);
										float newAlignmentWeight = (this.alignmentWeightY * distAlongOtherAxis);
										moveCandidates.Add(new ElementPosition(a, newAxialWeight, newAlignmentWeight));
									}
									else
									{
										Logger.Log("   element " + a.ToString() + ", " + this.menuElements[a].elementName + "'s dist perpendicular to axis " + distAlongOtherAxis.ToString() + " exceeds tolerance");
									}
									
								}	
							}
							else
							{
								if ((checkPosition.y + this.floatErrorCatcher) < currPosition.y)
								{
									float distAlongAxis = Util.getDist(currPosition.y, 0.0f, checkPosition.y, 0.0f);
									float distAlongOtherAxis = Util.getDist(0.0f, currPosition.x, 0.0f, checkPosition.x);
									Logger.Log("   element " + a.ToString() + ", " + this.menuElements[a].elementName + ": dist along axis = " + distAlongAxis.ToString() + ", dist perpendicular to axis = " + distAlongOtherAxis.ToString() + ". alignmentTolerance = " + alignmentTolerance.ToString());
									if ((distAlongOtherAxis <= alignmentTolerance))
									{
										float newAxialWeight = (this.axialWeightY * distAlongAxis);
										float newAlignmentWeight = (this.alignmentWeightY * distAlongOtherAxis);
										moveCandidates.Add(new ElementPosition(a, newAxialWeight, newAlignmentWeight));
									}
									else
									{
										Logger.Log("   element " + a.ToString() + ", " + this.menuElements[a].elementName + "'s dist perpendicular to axis " + distAlongOtherAxis.ToString() + " exceeds tolerance");
									}
								}
							}
						}
					}
				}
				else
				{
					Logger.Log("   element " + a.ToString() + ", " + this.menuElements[a].elementName + ", is already selected!");
				}
			}
			tries += 1;
			alignmentTolerance += toleranceStepAmt;
		}
		Logger.Log("    tries taken: " + tries.ToString() + "; moveCandidates.Count = " + moveCandidates.Count.ToString());
		if (moveCandidates.Count > 0)
		{
			if (moveCandidates.Count > 1)
			{
				// Scores are only computed when there is a choice; a lone candidate is taken
				// unscored. OrderBy is stable, so candidates with equal scores keep menuElements
				// order.
				for (int lupe = 0; lupe < moveCandidates.Count; lupe++)
				{
					moveCandidates[lupe].calculateScore();
				}
				moveCandidates = moveCandidates.OrderBy(entry => entry.score).ToList(); //sort by lowest to highest score AND REASSIGN list
			}
			for (int lupe = 0; lupe < moveCandidates.Count; lupe++)
			{				
				Logger.Log("      sorted moveCandidates: " + lupe.ToString() + ", element " + moveCandidates[lupe].elementNum.ToString() + ": " + this.menuElements[moveCandidates[lupe].elementNum].elementName + ", scoring " + moveCandidates[lupe].score.ToString());
			}
			this.currItem = moveCandidates[0].elementNum;
			Logger.Log("      > selection incremented in 2D space! new currItem = " + this.currItem.ToString() + ", " + this.menuElements[this.currItem].elementName + ", " + moveCandidates[0].distanceAlongAxisOfMovement.ToString() + " away along " + direction + " axis");
			// Deselects before selecting. The tick always plays here because this path has no
			// preventSounds option.
			this.menuElements[oldItem].deselectElement();
			this.menuElements[this.currItem].selectElement();
			this.playSound("menuTick");
		}
		else
		{
			Logger.Log("    found no items in the correct direction sufficiently aligned along the non-movement axis; trying linear incrementation");
			// Uses the same rounding as move's linear branch, so a 2D menu with no qualifying
			// neighbour still steps through list order.
			if (inputValue > 0.0f)
			{
				this.incrementSelection(Mathf.CeilToInt(Mathf.Clamp(inputValue, -1f, 1f)));
			}
			else
			{
				this.incrementSelection(Mathf.FloorToInt(Mathf.Clamp(inputValue, -1f, 1f)));
			}
		}
	}

	/// <summary>
	/// Steps currItem by byAmt through list order (the calls in this class pass -1, 0 or 1),
	/// skipping elements whose UI object is inactive. The move is committed only if the landing
	/// element is enabled; otherwise currItem is restored. preventSounds silences the tick for
	/// programmatic moves.
	/// </summary>
	public void incrementSelection(int byAmt, bool preventSounds = false)
	{
		if (this.active == true)
		{
			Logger.Log("    running incrementSelection in " + this.menuName + " GamepadMenu; currItem = " + this.currItem.ToString() + "/" + this.menuElements.Count.ToString() + " (" + this.menuElements[this.currItem].elementName + "), byAmt = " + byAmt.ToString());
			// Without wrapAround, steps off either end are refused up front: at the last index
			// only negative steps continue, and at index 0 only positive ones.
			if (this.wrapAround || this.currItem < (this.menuElements.Count - 1) || byAmt < 0)
			{
				if (this.wrapAround || this.currItem > 0 || byAmt > 0)
				{
					int oldItem = this.currItem;
					this.currItem += byAmt;
					// Wrapping jumps to the opposite end whatever the step size. For example, with
					// 5 elements, +1 from index 4 gives 0 and -1 from index 0 gives 4.
					if (this.wrapAround)
					{
						if (this.currItem > (this.menuElements.Count - 1))
						{
							this.currItem = 0;
						}
						else if (this.currItem < 0)
						{
							this.currItem = this.menuElements.Count - 1;
						}
					}
					Logger.Log("      testing item " + this.currItem.ToString() + "; wrapAround = " + this.wrapAround.ToString());
					// checkIfObjectIsActive also writes each tested element's enabled flag, so the
					// isEnabled check below reflects the last element tested. The search keeps
					// stepping by byAmt for at most Count more tries.
					if (this.menuElements[this.currItem].checkIfObjectIsActive() == false)
					{
						int tries = 1;
						int maxTries = this.menuElements.Count;
						Logger.Log("      ...oops, it's disabled! looking ahead for one that isn't");
						while ((tries <= maxTries) && (this.menuElements[this.currItem].checkIfObjectIsActive() == false))
						{
							this.currItem += byAmt;
							Logger.Log("        testing item " + this.currItem.ToString() + "; tries = " + tries.ToString() + "/" + maxTries.ToString());
							if (this.wrapAround)
							{
								if (this.currItem > (this.menuElements.Count - 1))
								{
									this.currItem = 0;
								}
								else if (this.currItem < 0)
								{
									this.currItem = this.menuElements.Count - 1;
								}
							}
							else
							{
								// Without wrapAround, running off either end stops the search, and
								// the range check below then restores oldItem.
								if (this.currItem > (this.menuElements.Count - 1) || this.currItem < 0)
								{
									break;
								}
							}
							Logger.Log("     next currItem: " + this.currItem.ToString() + " / " + (this.menuElements.Count - 1).ToString() + " (tries = " + tries.ToString() + "; maxTries = " + maxTries.ToString() + ")");
							Logger.Log("     elementName: " + this.menuElements[this.currItem].elementName + "; is enabled? " + this.menuElements[this.currItem].isEnabled().ToString());
							tries++;
						}
					}
					// An index still out of range, or an element still disabled after the search,
					// leaves the selection where it was without any deselect or select calls.
					if (this.currItem < this.menuElements.Count && this.currItem >= 0)
					{
						if (this.menuElements[this.currItem].isEnabled() == true)
						{
							Logger.Log("      > selection incremented linearly! new currItem = " + this.currItem.ToString() + ", " + this.menuElements[this.currItem].elementName);
							this.menuElements[oldItem].deselectElement();
							this.menuElements[this.currItem].selectElement();
							if (preventSounds == false)
							{
								this.playSound("menuTick");
							}
						}
						else
						{
							this.currItem = oldItem;
						}
					}
					else
					{
						this.currItem = oldItem;
					}
				}
			}
		}
	}

	public string confirmSelection()
	{
		// Invokes the selected element and returns its switchToGamepadMenu string, or "None" when
		// inactive or when currItem is out of range.
		string switchToMenu = "None";
		if (this.active)
		{
			if (this.currItem < this.menuElements.Count)
			{
				Logger.Log("    running confirmSelection() in GamepadMenu for current menu element " + this.menuElements[this.currItem].elementName + " in " + this.menuName);
				switchToMenu = this.menuElements[this.currItem].invokeElement();
				Logger.Log("       ...returned switchToGamepadMenu of " + switchToMenu + " from " + this.menuElements[this.currItem].elementName + " in " + this.menuName);
				// The value "Submenu" is expanded to "<elementName> Submenu", the same name the
				// element's getSubmenu assigns to its submenu.
				if (switchToMenu == "Submenu")
				{
					switchToMenu = this.menuElements[this.currItem].elementName + " Submenu";
				}
			}
		}
		return switchToMenu;
	}

	public string getSwitchToElementName()
	{
		// Returns the selected element's switchToElement, or "None" when inactive or when currItem
		// is out of range.
		string switchToElementName = "None";
		Logger.Log("    running getSwitchToElementName() in " + this.menuName + " GamepadMenu! active = " + this.active.ToString() + ", currItem = " + this.currItem.ToString() + ", menuElements.Count = " + this.menuElements.Count.ToString());
		if (this.active)
		{
			if (this.currItem < this.menuElements.Count)
			{
				switchToElementName = this.menuElements[this.currItem].switchToElement;
				Logger.Log("    menuElements[ " + this.currItem.ToString() + " ].switchToElement = " + this.menuElements[this.currItem].switchToElement);
			}
		}
		return switchToElementName;
	}

	public GamepadMenu getSubmenu()
	{
		// Returns null when inactive or when currItem is out of range. The element's getSubmenu
		// renames the submenu before returning it.
		GamepadMenu submenu = null;
		Logger.Log("running getSubmenu() in " + this.menuName + " GamepadMenu; active = " + this.active.ToString() + "; currItem = " + this.currItem.ToString() + ", menuElements.Count = " + this.menuElements.Count.ToString());
		if (this.active)
		{
			if (this.currItem < this.menuElements.Count)
			{
				submenu = this.menuElements[this.currItem].getSubmenu();
				if (submenu != null)
				{
					Logger.Log("    menuElements[ " + this.currItem.ToString() + " ].submenu = " + this.menuElements[this.currItem].submenu.menuName);
				}
				else
				{
					Logger.Log("    ...but " + this.menuElements[this.currItem].elementName + "'s submenu is null!");
				}
			}
		}
		return submenu;
	}

	public GamepadMenuElement getElement(string elementName)
	{
		// Linear search that returns the first element with this name, or null when none has it.
		GamepadMenuElement menuElement = null;
		for (int a = 0; a < this.menuElements.Count; a++)
		{
			Logger.Log(" checking element " + a.ToString() + ", " + this.menuElements[a].elementName);
			if (this.menuElements[a].elementName == elementName)
			{
				menuElement = this.menuElements[a];
				break;
			}
		}
		return menuElement;
	}

	public string detailsButton()
	{
		Logger.Log("    running detailsButton() in " + this.menuName + " GamepadMenu!");
		string menuToSwitchTo = "None";
		if (this.active)
		{
			// Scans from the start and right-clicks the first element whose detailsMenu is not
			// "None", whichever element is selected, returning that element's detailsMenu. Returns
			// "None" when inactive or when no element qualifies.
			for (int a = 0; a < this.menuElements.Count; a++)
			{
				if ((this.menuElements[a].detailsMenu != "None"))
				{
					menuToSwitchTo = this.menuElements[a].rightClickElement();
					break;
				}
			}
		}
		return menuToSwitchTo;
	}

	public string cancelButton()
	{
		Logger.Log("    running cancelButton() in " + this.menuName + " GamepadMenu!");
		// When active, the first element flagged isCancelButton is invoked and its return value
		// replaces "Back". associatedCancelEvent is then invoked as well, whether or not a cancel
		// element was found.
		string menuToSwitchTo = "Back";
		if (this.active)
		{
			bool cancelEventTriggered = false;
			for (int a = 0; a < this.menuElements.Count; a++)
			{
				if (this.menuElements[a].isCancelButton == true)
				{
					menuToSwitchTo = this.menuElements[a].invokeElement();
					break;
				}
			}
			if (cancelEventTriggered == false)
			{
				Logger.Log("    checking for assigned cancel event...");
				if (this.associatedCancelEvent != null)
				{
					this.associatedCancelEvent.Invoke();
				}
			}
		}
		return menuToSwitchTo;
	}
}
