/*
 * Shows the day, aura and food readouts of a status bar and animates changes to the numbers.
 * setAuraText and setFoodText snap the shown values to the current Util totals. changeAuraText and
 * changeFoodText start a count toward new totals, which Update advances one step per frame. The
 * salary and food parts are hidden for one game name or after useTTLDisplay. playAppearAnim and
 * playDisappearAnim drive the bar's Animator.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InfoBarScript : MonoBehaviour
{
    public TextMeshProUGUI timeText;
    public TextMeshProUGUI auraText;
    public TextMeshProUGUI foodText;

    /// <summary>
    /// Per-frame step sizes for the count animations, recomputed by changeAuraText and
    /// changeFoodText.
    /// </summary>
    private int changeAuraBy = 10;
    private int changePayrollBy = 10;
    private int changeFoodBy = 1;
    private int changeAppetiteBy = 1;

    /// <summary>
    /// Values currently shown; Update moves them toward Util.aura, newPayroll, Util.food and
    /// newAppetite.
    /// </summary>
    private int currAura;
    private int currPayroll;
    private int newPayroll;
    private int currFood;
    private int currAppetite;
    private int newAppetite;
    private bool animatingAuraText = false;
    private bool animatingFoodText = false;

    private bool showSalaries = true;
    private bool showFood = true;

    Animator animator;

    public bool isShowing = false;

    public IconScript foodIcon;
    public IconScript auraIcon;

    public ParticleSystem2DScript auraParticleSystem;
    public ParticleSystem2DScript foodParticleSystem;

    void Start()
    {
        if (Util.getGameName() == "Telepath Tactics Liberated")
        {
            showSalaries = false;
            showFood = false;
        }
    }

    public void useTTLDisplay()
    {
        showSalaries = false;
        showFood = false;
    }
    
    public void setTimeText()
    {
        // Days passed counts from zero, so 0 shows as "Day 1".
        timeText.text = "Day " + (Util.getDaysPassed()+1) + " ("+ Util.getDateString(Util.getDaysPassed()) + ")";
    }

    public void setAuraText(int projectedPayroll)
    {
        currAura = Util.aura;
        currPayroll = projectedPayroll;
        newPayroll = projectedPayroll;

        if (showSalaries)
        {
            auraText.text = currAura + " (Salaries: " + currPayroll + ")";
            auraIcon.changeTooltip("Aura", "Money. Needed for salaries and supplies.");
        }
        else
        {
            auraText.text = currAura + "";
            auraIcon.changeTooltip("Aura", "Money. Needed for equipment and supplies.");
        }

    }

    public void setFoodText(int projectedAppetite)
    {
        if (showFood)
        {
            foodIcon.showHide(true);
            currFood = Util.food;
            currAppetite = projectedAppetite;
            newAppetite = projectedAppetite;
            foodText.text = currFood + " (" + currAppetite + "/day)";
        }
        else
        {
            foodIcon.showHide(false);
            foodText.text = "";
        }
    }

    /// <summary>
    /// Starts from the currAura already on display, so setAuraText or an earlier animation must
    /// have set it. Step = |difference| / 28, rounded, at least 10. Example: 100 to 1500 steps 50
    /// per frame and takes 28 frames; 100 to 200 gives 4, raised to 10, and takes 10 frames.
    /// </summary>
    public void changeAuraText(int projectedPayroll)
    {
        newPayroll = projectedPayroll;

        changeAuraBy = Util.roundToInt(Mathf.Abs(Util.aura - currAura)/28f);
        changePayrollBy = Util.roundToInt(Mathf.Abs(newPayroll - currPayroll) / 28f);
        
        if (changeAuraBy < 10) { changeAuraBy = 10; }
        if (changePayrollBy < 10) { changePayrollBy = 10; }

        animatingAuraText = true;
    }

    /// <summary>
    /// Same scheme as changeAuraText, with a minimum step of 1.
    /// </summary>
    public void changeFoodText(int projectedAppetite)
    {
        newAppetite = projectedAppetite;

        changeFoodBy = Util.roundToInt(Mathf.Abs(Util.food - currFood) / 28f);
        changeAppetiteBy = Util.roundToInt(Mathf.Abs(newAppetite - currAppetite) / 28f);

        if (changeFoodBy < 1) { changeFoodBy = 1; }
        if (changeAppetiteBy < 1) { changeAppetiteBy = 1; }

        animatingFoodText = true;
    }

    public void auraSparklesAnim()
    {
        Logger.Log("running auraSparklesAnim() in InfoBarScript");
        auraParticleSystem.startWithPreset("SparkleBurst");

    }
    public void coinFountainAnim()
    {
        auraParticleSystem.startWithPreset("CoinFountain");
    }

    public void foodSparklesAnim()
    {
        Logger.Log("running foodSparklesAnim() in InfoBarScript");
        foodParticleSystem.startWithPreset("SparkleBurst");
    }

    public void foodFountainAnim()
    {
        foodParticleSystem.startWithPreset("FoodFountain");
    }

    public void playAppearAnim()
    {
        Logger.Log("running playAppearAnim()!");
        if (animator == null) { animator = this.gameObject.GetComponent<Animator>(); }
        // Both triggers are reset before Appear is set, so a pending Disappear cannot play after
        // it.
        animator.ResetTrigger("Disappear");
        animator.ResetTrigger("Appear");
        animator.SetTrigger("Appear");
        isShowing = true;
    }

    public void playDisappearAnim()
    {
        Logger.Log("running playDisappearAnim()!");
        if (animator == null) { animator = this.gameObject.GetComponent<Animator>(); }
        animator.ResetTrigger("Disappear");
        animator.SetTrigger("Disappear");
        isShowing = false;
    }

    /// <summary>
    /// Each frame steps every animated value toward its target and clamps it there, so no step
    /// overshoots. An animation ends once both of its values match their targets.
    /// </summary>
    void Update()
    {
        if (animatingAuraText)
        {
            if (currAura > Util.aura)
            {
                currAura -= changeAuraBy;
                if (currAura < Util.aura) { currAura = Util.aura; }
            }
            else if (currAura < Util.aura)
            {
                currAura += changeAuraBy;
                if (currAura > Util.aura) { currAura = Util.aura; }
            }

            if (currPayroll > newPayroll)
            {
                currPayroll -= changePayrollBy;
                if (currPayroll < newPayroll) { currPayroll = newPayroll; }
            }
            else if (currPayroll < newPayroll)
            {
                currPayroll += changePayrollBy;
                if (currPayroll > newPayroll) { currPayroll = newPayroll; }
            }

            if (showSalaries)
            {
                auraText.text = currAura + " (Salaries: " + currPayroll + ")";
            }
            else
            {
                auraText.text = currAura + "";
            }

            if ((currAura == Util.aura) && (currPayroll == newPayroll))
            {
                animatingAuraText = false;
            }
        }

        if (animatingFoodText)
        {
            if (currFood > Util.food)
            {
                currFood -= changeFoodBy;
                if (currFood < Util.food) { currFood = Util.food; }
            }
            else if (currFood < Util.food)
            {
                currFood += changeFoodBy;
                if (currFood > Util.food) { currFood = Util.food; }
            }

            if (currAppetite > newAppetite)
            {
                currAppetite -= changeAppetiteBy;
                if (currAppetite < newAppetite) { currAppetite = newAppetite; }
            }
            else if (currAppetite < newAppetite)
            {
                currAppetite += changeAppetiteBy;
                if (currAppetite > newAppetite) { currAppetite = newAppetite; }
            }

            // With the food display off the values still count, but the text is not rewritten.
            if (showFood)
            {
                foodText.text = currFood + " (" + currAppetite + "/day)";
            }

            if ((currFood == Util.food) && (currAppetite == newAppetite))
            {
                animatingFoodText = false;
            }
        }
    }
}
