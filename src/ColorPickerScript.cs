using UnityEngine;
using UnityEngine.UI;

public class ColorPickerScript : MonoBehaviour {


	private int paletteNum;
    // ColorPicker/ImageContainer/Image
	public Image image;
	private Material material; // gets created from the given Image
	public Button nextButton; // ColorPicker/ImageContainer/NextButton
	public Button prevButton; // ColorPicker/ImageContainer/PrevButton
	public CanvasGroup nextButtonCG;
	public CanvasGroup prevButtonCG;
	public intRng allowedRange = new intRng(0, 0);
	private int shiftIncrementCoeff = 1;
	private bool rangePassed = false;

	public string tooltipMoreString = "";
	public string tooltipLessString = "";




	void Start () {
		// An empty string means no tooltip, so the button keeps whatever data it already has.
		if (tooltipMoreString != "") {
			this.nextButton.GetComponent<ButtonGenericScript>().passData(tooltipMoreString);
		}
		if (tooltipLessString != "") {
			this.prevButton.GetComponent<ButtonGenericScript>().passData(tooltipLessString);
		}

		// Runs after any passData() call made before Start, so it sets the default range of 0-6
		// only when no range has already been passed in.
		if (!this.rangePassed) {
			this.allowedRange.Parse("0-6");
		}
	}





	/// <summary>
	/// Sets value, range and step multiplier, then redraws; a null button name falls back to "Next"
	/// or "Prev." rather than leaving the label blank.
	/// </summary>
	public void passData(int currNumber, string numberRangeStr, int shiftCoeff, string nextBtnName, string prevBtnName) {
		this.paletteNum = currNumber;
		this.allowedRange.Parse(numberRangeStr);
		this.rangePassed = true;
		this.shiftIncrementCoeff = shiftCoeff;

		if (nextBtnName == null) {
			this.nextButton.GetComponent<ButtonGenericScript>().passData("Next");
		} else {
			this.nextButton.GetComponent<ButtonGenericScript>().passData(nextBtnName);
		}

		if (prevBtnName == null) {
			this.prevButton.GetComponent<ButtonGenericScript>().passData("Prev.");
		} else {
			this.prevButton.GetComponent<ButtonGenericScript>().passData(prevBtnName);
		}

		this.updateImage();
		this.configureButtons();
	}




	// byAmt should always be either 1 or -1; holding Shift multiplies it by the shift increment coefficient
	public void increment(int byAmt) {
		Logger.Log("  running increment() within ColorPickerScript; byAmt = " + byAmt + ", current paletteNum is " + paletteNum);
		Logger.Log("   allowedRange.max = " + allowedRange.max + ", allowedRange.min = " + allowedRange.min);

		if (Input.GetButton("Shift")) {
			byAmt = byAmt*shiftIncrementCoeff;
		}

		// The sound is chosen from the unclamped target, so an overshoot with Shift held plays the
		// error sound even though the value still moves to the range end.
		if (allowedRange.Contains(paletteNum + byAmt)) {
			SoundManager.player.playSound("menuClick");
		} else {
			SoundManager.player.playSound("menuError");
		}

		// ConstrainToRange() to make sure paletteNum isn't out of range, since if it's set to the second 
		// arg in the Parse() done above it's inclusive
		this.paletteNum = this.allowedRange.ConstrainToRange(paletteNum + byAmt);
					
		Logger.Log("   new palette number: " + paletteNum);
		this.updateImage();
		this.configureButtons();
	}



	// applies the current palette to a copy of the image's material
	private void updateImage() {		
		this.image.enabled = true;
		// The copy is made only once, so the Image's shared material is never edited and later
		// swaps work on that one copy.
		if (this.material == null) {
			this.material = new Material(this.image.material);
		}

        this.material = PaletteHandler.paletteSwap(material, paletteNum, "army");

		this.image.GetComponent<CanvasRenderer>().SetMaterial(this.material, 0);
	}



	// shifts buttons as appropriate: if on the top of the range, should only be able to shift down; similarly, if
	// on the min of the range, should only be able to shift up
	private void configureButtons() {
		// The next button is hidden only once the value reaches max, so with range 0-6 it
		// disappears at 6, matching the inclusive clamp.
		if (this.paletteNum < this.allowedRange.max) {
			nextButtonCG.alpha = 1f;
			nextButtonCG.interactable = true;
			nextButtonCG.blocksRaycasts = true;
		} else {
			nextButtonCG.alpha = 0f;
			nextButtonCG.interactable = false;
			nextButtonCG.blocksRaycasts = false;
		}

		if (this.paletteNum > this.allowedRange.min) {
			prevButtonCG.alpha = 1f;
			prevButtonCG.interactable = true;
			prevButtonCG.blocksRaycasts = true;
		} else {
			prevButtonCG.alpha = 0f;
			prevButtonCG.interactable = false;
			prevButtonCG.blocksRaycasts = false;
		}
	}



	/// <summary>
	/// Returns the clamped palette number, always within allowedRange once increment() has run.
	/// </summary>
	public int getValue() {
		return this.paletteNum;
	}




	// show and hide are both called by the CPUSelect screen with BroadcastMessage();
	// called when the associated character is 'shown' on the selection screen; loads the image
	public void show() {
		this.updateImage();
		this.configureButtons();
	}

	// called when the associated unit is 'hidden' on the selection screen ("deleted", to phrase it another way);
	// disables the image and the buttons.
	public void hide() {
		// Hides both arrows fully: alpha 0, no input and no raycast blocking, so a hidden picker
		// can't be clicked through.
		this.image.enabled = false;
		nextButtonCG.alpha = 0f;
		nextButtonCG.interactable = false;
		nextButtonCG.blocksRaycasts = false;
		prevButtonCG.alpha = 0f;
		prevButtonCG.interactable = false;
		prevButtonCG.blocksRaycasts = false;
	}
}
