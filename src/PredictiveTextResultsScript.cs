using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Drives up to three suggestion buttons under a text field; the count is fixed by the three button
/// references, so extra search results are never shown.
/// </summary>
public class PredictiveTextResultsScript : MonoBehaviour {
	public string predictsWhat;
	public CanvasGroup cg;
	public Button predictedResult0;
	public Button predictedResult1;
	public Button predictedResult2;
	public TMP_InputField linkedTextField;
	public TMP_InputField linkedParamsField;
	public TextMeshProUGUI linkedDescField;

	public string linkToParameters = "";
	private List<Button> predictedResultButtons = null;

	private List<string> allPossibleMatches = null;
	private List<Dictionary<string, string>> matchGuides = null;

	/// <summary>
	/// Set while clickPrediction writes into linkedTextField, so the change event that write fires
	/// does not re-run prediction on the filled-in text.
	/// </summary>
	private bool temporarilyIgnoreChanges = false;

	public void passData(List<string> _allPossibleMatches, List<Dictionary<string, string>> _matchGuides = null) {
		allPossibleMatches = _allPossibleMatches;
		matchGuides = _matchGuides;
		populateButtonsList();
	}

	private void populateButtonsList() {
		predictedResultButtons = new List<Button>();
		predictedResultButtons.Add(predictedResult0);
		predictedResultButtons.Add(predictedResult1);
		predictedResultButtons.Add(predictedResult2);
	}

	public void textEntered() {
		if (linkedTextField != null && !temporarilyIgnoreChanges) {
			Logger.Log("running textEntered() in "+predictsWhat+" PredictiveTextResultsScript; linkedTextField.text = "+linkedTextField.text);
			// An empty field hides the panel instead of searching, so no suggestions show for
			// blank input.
			if (linkedTextField.text.Length < 1) {
				hide();
				return;
			}
			predictText(linkedTextField.text);
		}
	}

	// predicts what the user is trying to type, and returns an index num indicating which prediction matches the text; returns -1 if no matches
	public int predictText(string enteredText) {
		// Lets prediction run before passData has been called; allPossibleMatches may still be
		// null then, and the null branch below handles that.
		if (predictedResultButtons == null) {
			populateButtonsList();
		}
		show();
		int indexOfMatch = -1;
		List<string> predictionResults = Util.searchStringList(allPossibleMatches, enteredText);
		if (allPossibleMatches != null) {
			for (int i=0; i<predictedResultButtons.Count; i++) {
				if (i < predictionResults.Count) {
					predictedResultButtons[i].gameObject.SetActive(true);
					predictedResultButtons[i].GetComponentInChildren<TextMeshProUGUI>().text = predictionResults[i];
					// An exact match fills the field in right away, which also hides the panel
					// even though the buttons were just shown.
					if (predictionResults[i] == enteredText) {
						// this prediction matches what was searched
						indexOfMatch = i;
						clickPrediction(indexOfMatch);
					}
				} else {
					predictedResultButtons[i].gameObject.SetActive(false);
				}
			}
		} else {
			Logger.Log("   ERROR:  allPossibleMatches list for "+predictsWhat+" predictive text is null!");
			for (int i=0; i<predictedResultButtons.Count; i++) {
				predictedResultButtons[i].gameObject.SetActive(false);
			}
		}
		return indexOfMatch;
	}

	public void clickPrediction(int num) {
		Logger.Log("running clickPrediction() in "+predictsWhat+" PredictiveTextResultsScript; num = "+num);
		if (linkedTextField != null) {
			temporarilyIgnoreChanges = true;
			// Guards only the upper bound; a negative num would still reach getText and throw.
			if (num < predictedResultButtons.Count) {
				string clickedPredictionTxtStr = getText(num);
				linkedTextField.text = clickedPredictionTxtStr;
				// also, if there's a match between a clicked prediction button and a matchGuides object, print out that matchGuides object's description, if any, and any innerText, so the user knows what to do
				if (matchGuides != null) {
					for (int i=0; i<matchGuides.Count; i++) {
						if (matchGuides[i].ContainsKey("name") && matchGuides[i]["name"] == clickedPredictionTxtStr) {
							matchGuides[i].TryGetValue("innerText", out string innerTextStr);
							matchGuides[i].TryGetValue("desc", out string descStr);
							Logger.Log("   found a description for clicked prediction "+clickedPredictionTxtStr);
							if (innerTextStr != null && linkedParamsField != null) {
								// When the params field is itself the typed field, the hint is
								// appended to what is there, e.g. "a" + linkToParameters +
								// innerText.
								if (linkedTextField != linkedParamsField) {
									// only do this if this isn't a params entry, because in that case we want to append what's there, not start from scratch
									linkedParamsField.text = "";
								}
								linkedParamsField.text = linkedParamsField.text + linkToParameters + innerTextStr;
							}
							if (descStr != null && linkedDescField != null) {
								linkedDescField.text = descStr;
							}
						}
					}
				}
			}
			// Cleared before hide so later typing is predicted again.
			temporarilyIgnoreChanges = false;
			hide();
		}
	}

	public string getText(int num) {
		return predictedResultButtons[num].GetComponentInChildren<TextMeshProUGUI>().text;
	}

	public void show() {
		cg.alpha = 1f;
		cg.interactable = true;
		cg.blocksRaycasts = true;
	}

	public void hide() {
		cg.alpha = 0f;
		cg.interactable = false;
		cg.blocksRaycasts = false;
	}
}
