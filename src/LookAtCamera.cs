/*
 * Turns its GameObject toward a target orientation a little each frame. updateY adds to a stored
 * yaw and sets a new target, and Update rotates toward it at rotationSpeed degrees per second
 * until the target is reached. Start applies the default rotation on top of the current one unless
 * initialize has already run.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{
    public Transform mainCameraTransform;
    public GameObject unitForwardPointer;
    private bool initialized = false;

    private bool rotating;
    private Vector3 currRot = new Vector3(315, 180, 0);
    private Quaternion rotTarget = Quaternion.Euler(315, 180, 0);
    private float rotationSpeed = 200;

	// Use this for initialization
	void Start () {
    
        if (!initialized) {
            gameObject.transform.Rotate(currRot.x, currRot.y, currRot.z);
        }

    }

    private void initialize(float startX, float startY, float startZ, float rotSpeed)
    {
        rotationSpeed = rotSpeed;

        currRot = new Vector3(startX, startY, startZ);
        rotTarget = Quaternion.Euler(startX, startY, startZ);
        gameObject.transform.Rotate(startX, startY, startZ);
        rotating = false;
        initialized = true;
    }

    public void updateY(float adjustYBy)
    {
        // currRot accumulates, so repeated calls add up: two calls of 45 starting from a yaw of
        // 180 target a yaw of 270.
        currRot = new Vector3(currRot.x, currRot.y + adjustYBy, currRot.z);
        rotTarget = Quaternion.Euler(currRot.x, currRot.y, currRot.z);
        rotating = true;
    }

    private void Update()
    {
        if (rotating) {
            // The step is capped at deltaTime * rotationSpeed degrees. At 200 and 60 frames per
            // second that is about 3.3 degrees a frame, so a 90 degree turn takes about 0.45
            // seconds.
            gameObject.transform.rotation = Quaternion.RotateTowards(gameObject.transform.rotation, rotTarget, Time.deltaTime * rotationSpeed);
            if (gameObject.transform.rotation == rotTarget) {
                rotating = false;
            }
        }

    }

}
