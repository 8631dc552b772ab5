using UnityEngine;

/// <summary>
/// Relay that lets Animator events on a promotion animation reach the controller for one piece.
/// </summary>
public class PromotionAnimScript : MonoBehaviour {
	private ControllerScript controllerScript;
	private int uniqueID;
	private string spriteSet;

	public void passData(ControllerScript _controllerScript, int _uniqueID, string _spriteSet) {
		controllerScript = _controllerScript;
		uniqueID = _uniqueID;
		spriteSet = _spriteSet;
	}

	// this is for the Animator to call when the pawn sprite reaches its rotated/promoted state
	public void swapSprite() {
		// Events fired before passData are dropped silently.
		if (controllerScript != null) {
			controllerScript.swapSprite(uniqueID, spriteSet);
		}
	}

	// this is for the Animator to call when the pawn promotion animation is finished
	public void doneAnimating() {
		if (controllerScript != null) {
			controllerScript.doneAnimatingPromotion();
		}
	}
}
