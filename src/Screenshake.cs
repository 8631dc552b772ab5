using UnityEngine;



/// <summary>
/// Shakes a transform around its resting local position. Overlapping calls stretch the current
/// shake rather than starting again.
/// </summary>
public class Screenshake : MonoBehaviour
{
    // Transform of the camera to shake. Grabs the gameObject's transform
    // if null.
    public Transform camTransform;
    
    

    // How long the object should shake for.
    public float shakeDuration;
    
    // Amplitude of the shake. A larger value shakes the camera harder.
    public float shakeAmount = 0.7f;
    /// <summary>
    /// Scales how fast shakeDuration counts down. For example, 2 ends a 1-second shake after about
    /// 0.5 seconds.
    /// </summary>
    public float decreaseFactor = 1.0f;
    
    
    //this is set to false after the shaking has ended, to allow another shake to happen later
    public bool alreadyShaking;
    
    Vector3 originalPos;

    void Awake()
    {
        if (camTransform == null)
        {
            camTransform = GetComponent(typeof(Transform)) as Transform; 
            Logger.Log("grabbing main camera transform for Screenshake script; camTransform.position = " + camTransform.position.ToString());
        }

    }


    public void initiateShake( float forDuration, float atMagnitude )
    {
        if (!alreadyShaking) {
            // The resting position is stored only when a shake starts. Storing it mid-shake would
            // capture an already offset position.
            originalPos = camTransform.localPosition;
            shakeAmount = atMagnitude;
            shakeDuration = forDuration;
            alreadyShaking = true;
        } else {
            //in this case it is already shaking, so we need to keep it shaking for the duration
            if (atMagnitude > shakeAmount) {
                //we do this so that in case we initiate a new shake, we don't "stop" the old one
                shakeAmount = atMagnitude ;
            }
            if (forDuration > shakeDuration) {
                //we do this so that in case we initiate a new shake, we don't "stop" the old one
                shakeDuration = forDuration;
            }
        }
    }

    void Update()
    {
        if (shakeDuration > 0)
        {
            // Each frame picks a fresh random offset of up to shakeAmount from the stored
            // position, so the offsets never add up.
            camTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;

            shakeDuration -= Time.deltaTime * decreaseFactor;
        }
        else
        {
            // The transform is put back once, on the first frame after time runs out.
            if (alreadyShaking) {
                shakeDuration = 0f;
                camTransform.localPosition = originalPos; 
                alreadyShaking = false;
            }
        }
    }
}
