using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class FaderScript : MonoBehaviour
{

	public Canvas fadeSceneCanvas;
	
	private string sceneName;

	private string sceneType;

    private bool isDoneFadingIn = false;
    public bool isFading = false;

	private Animator animator;

	public TextMeshProUGUI savingText;

	public void fadeIn()
	{
		Logger.Log("running fadeIn() in FaderScript");
		fadeSceneCanvas.enabled = true;
		isDoneFadingIn = false;
		isFading = true;
		savingText.text = "";
		// reset Animator
		if(animator == null)
		{
			// The Animator is fetched once and kept; it must be on the same GameObject.
			this.animator = base.gameObject.GetComponent<Animator>();
		}
		// The trigger is reset before it is set, so a trigger left pending from an earlier fade
		// does not fire twice.
		animator.ResetTrigger("FadeIn");
		animator.SetTrigger("FadeIn");
	}
	// END METHOD fadeIn

	/*
    * Description: This method will run when an Animation event is triggered in the FadeIn Animation,
    * indicating that the screen has faded entirely to black. 
    * 
    * Parameters: void
    * 
    * Returns: void
    * 
    */
    public void doneFadingIn()
	{
		isFading = false;
		isDoneFadingIn = true;
	}


	/*
    * Description: This method checks if the screen has finished fading to black.
    * 
    * Parameters: void
    * 
    * Returns: bool
    * 
    */
    public bool checkFadeIn()
	{
		return isDoneFadingIn;
	}

	public void fadeOut(string nextSceneName, string nextSceneType, bool showSavingText)
	{
		Logger.Log("running fadeOut() in FaderScript; nextSceneName = " + nextSceneName + ", nextSceneType = " + nextSceneType);
		fadeSceneCanvas.enabled = true;
		// Blocks clicks on the scene underneath while the fade runs.
		base.gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;
		this.sceneName = nextSceneName;
		this.sceneType = nextSceneType;

		// reset Animator
		if(animator == null)
		{
			this.animator = base.gameObject.GetComponent<Animator>();
		}
		animator.ResetTrigger("FadeOut");	
		animator.SetTrigger("FadeOut");

		if(!showSavingText)
		{
			savingText.text = "";
		}else{
			savingText.text = "Saving game...";
		}

		isFading = true;
	}
	// END METHOD fadeOut

	/*
    * Description: This method triggers the next scene (is called by an Animation event).
    * 
    * Parameters: void
    * 
    * Returns: void
    */
    public void newScene()
	{
		if(SoundManager.player != null)
		{
			SoundManager.player.stopFadedLoops();
		}

        // sceneType, not sceneName, is the scene that gets loaded; "NOT FOUND" falls back to the
        // title screen, or to the campaign editor when Util.testing is set.
        if (sceneType != "NOT FOUND")
        {
            SceneManager.LoadScene(sceneType);
        }else{
            if(!Util.testing)
            {
                Logger.Log("   returning to title screen");
                SceneManager.LoadScene("Title Screen");
            }else{
                Logger.Log("   returning to campaign editor");
                SceneManager.LoadScene("Campaign Editor");
            }
			
        }
    }
	// END METHOD newScene

    /*
    * Description: This method hides the fader canvas.
    * 
    * Parameters: void
    * 
    * Returns: void
    */
    public void hideFader()
    {
        Logger.Log("running hideFader() in FaderScript");
        fadeSceneCanvas.enabled = false;
    }
    // END METHOD hideFader

} // end FaderScript
