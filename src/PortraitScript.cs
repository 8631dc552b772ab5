/*
 * Assembles a character portrait from stacked UI Image layers and drives its small runtime
 * effects. newPortrait hides the optional layers and resets the per-layer masks. It then takes one
 * of three paths: a generic build that loads sprites by species, gender and class, a per-name
 * unique build, or a fallback unknown body. Afterwards it hides layers whose element IDs are
 * empty, tints the remaining layers through recolorPortrait, and applies per-element positions and
 * scales. Sprites and masks come from getSprite, which reads either Resources or PNG files in the
 * current custom campaign folder. The last values, army palette and name are kept so
 * rebuildPortrait can redraw with another facial expression, and the species set during a build
 * also steers walking, step sounds and tinting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

/// <summary>
/// The layer Image fields are dereferenced directly in newPortrait and newObject without null
/// checks, so they must all be assigned before either method runs.
/// </summary>
public class PortraitScript : MonoBehaviour {
    
    /// <summary>
    /// Set by newPortrait from refName when one is given, otherwise from the values' own pName.
    /// rebuildPortrait passes it back as refName, so an override survives a rebuild.
    /// </summary>
    public string pName;
    /// <summary>
    /// Holds the last non-null PortraitValues given to newPortrait. rebuildPortrait refuses to run
    /// while it is still null.
    /// </summary>
    private PortraitValues currValues;
    /// <summary>
    /// Replaced only when newPortrait receives a non-empty army colour name. A later call with null
    /// or "" therefore keeps the previous army palette. Its palettesName is what rebuildPortrait
    /// hands back as the army colour.
    /// </summary>
    private PortraitColors currArmyColor = new PortraitColors(null);
    /// <summary>
    /// Filled lazily by getRectTransform. Read directly after a getRectTransform call in
    /// newPortrait.
    /// </summary>
    private RectTransform rectTransform;
    /// <summary>
    /// Records the facing requested through flipPortrait. The rotation applied there is a fixed 180
    /// degrees, not derived from this flag.
    /// </summary>
    private bool facingRight;
    public Animator animator;
    /// <summary>
    /// Cycles 1, 2, 1, 2 in playStepSound. It starts at 0, so the first step plays variant 1.
    /// </summary>
    private int lastStepSound;

    public PopupSpawnerScript popupSpawner;
    public ParticleSystem2DScript particleSystem2D;

    /// <summary>
    /// The eyeL/eyeR pair serves most species, while the Shadowling eye pair is used for Shadowling
    /// and Spirit. hairF also carries Shadowling hands and Spriggat horns, hairF2 carries hair
    /// accessories or a second horn set, and quiver doubles as the object sprite in newObject.
    /// </summary>
    public Image quiver, hairB, baseBody, necklaceChokerBandana, head, tattoo, scarBlemish, piercing, eyeL, eyeR, eyeLShadowling, eyeRShadowling, mouthSnout, nose, shadowlingHorns, foreheadBand, glasses, hairF, hairF2, hat;
    /// <summary>
    /// defaultMask acts as the "no dedicated mask" marker. recolorPortrait compares per-layer masks
    /// against it by reference to decide whether an accessory gets army or hair colouring.
    /// </summary>
    public Sprite defaultMask, hairMask, skinMask, armyMask;
    /// <summary>
    /// Reset at the start of every newPortrait, with baseBodyMask set to skinMask and the rest to
    /// defaultMask. Each is overwritten only when a matching "...Mask" sprite is found.
    /// recolorPortrait reads them, so it depends on a build having run first.
    /// </summary>
    private Sprite baseBodyMask, handsMask, tattooMask, scarBlemishMask, mouthSnoutMask, eyeLMask, eyeRMask, foreheadBandMask, necklaceMask, hairAcessoryMask;
    /// <summary>
    /// Parent of the layers. flipPortrait rotates it, and newPortrait scales it differently inside
    /// and outside dialogue.
    /// </summary>
    public GameObject layersHolder;

    /// <summary>
    /// Cleared at the start of newPortrait and then set from portraitValues.race. It stays "" when
    /// no values are given, which walking and playStepSound treat as an ordinary species.
    /// </summary>
    private string species = "";
    /// <summary>
    /// Resources root for all portrait art. Species builds append "&lt;race&gt;/", unique builds
    /// append "Unique/&lt;pName&gt;/", and fallbacks use "Unique/Generic/_Unknown/".
    /// </summary>
    private string startFolder = "UI Sprites/Portraits/";

    /// <summary>
    /// Each bar is shown by raising its group alpha to 1 in activateBar. Nothing here lowers it
    /// again.
    /// </summary>
    public CanvasGroup moraleBarCG, expBarCG, hpBarCG, enBarCG;
    public AnimBarScript moraleBarScript, expBarScript, hpBarScript, enBarScript;

    private Vector2 defaultScale = new Vector2(1, 1);

    public CanvasGroup talkingCG;

    /// <summary>
    /// Becomes true inside newPortrait once expBarCG is assigned. Until a portrait is built,
    /// activateBar shows nothing and returns false.
    /// </summary>
    private bool hasBars = false;
    /// <summary>
    /// Anchored x captured on the first newPortrait call. Offsets outside dialogue are computed
    /// from it instead of from the current position, so repeated builds do not drift.
    /// </summary>
    private float defaultX;
    /// <summary>
    /// Guards the one-time capture of defaultX.
    /// </summary>
    private bool defaultSet;

    public GameObject getObject() {
        return this.gameObject;
    }

    /// <summary>
    /// Caches the RectTransform on first use. newPortrait calls this before reading rectTransform
    /// directly.
    /// </summary>
    public RectTransform getRectTransform() {
        if (rectTransform == null) {
            rectTransform = this.gameObject.GetComponent<RectTransform>();
        }
        return rectTransform;
    }

    /// <summary>
    /// Shadowling and Spirit portraits skip the animator entirely. For every other species,
    /// including "" before any build, the Walking flag follows bobPortrait. Playback speed is (2 +
    /// speed/100) * 0.333: speed 100 gives 0.999 and speed 0 gives about 0.666.
    /// </summary>
    public void walking(bool bobPortrait, float speed) {
        Logger.Log("running walking() within " + this.pName + " portrait; speed = " + speed + "; bobPortrait = " + bobPortrait + ", species = " + species);
        if (species != "Shadowling" && species != "Spirit") {
            if (animator == null) {
                // Falls back to the component on this object when no Animator was assigned.
                animator = this.gameObject.GetComponent<Animator>();
            }
            animator.SetBool("Walking", bobPortrait);
            float animSpeed = (2f + (speed / 100)) * 0.333f;
            animator.speed = animSpeed;
        }
    }

    /// <summary>
    /// Alternates between two numbered footstep clips, with Golem portraits using their own set.
    /// The counter advances even when no SoundManager player exists, so the alternation continues
    /// once sound is available.
    /// </summary>
    public void playStepSound() {
        lastStepSound ++;
        // Wraps after 2, so successive calls append 1, 2, 1, 2 to the clip name.
        if (lastStepSound > 2) {
            lastStepSound = 1;
        }
        if (SoundManager.player != null) {
            if (species != "Golem") {
                SoundManager.player.playSound("Footstep Grass" + lastStepSound, null);
            } else {
                SoundManager.player.playSound("Footstep Golem" + lastStepSound, null);
            }
        }
    }

    public void playAppearAnim() {

    }

    public void playDisappearAnim() {

    }

    /// <summary>
    /// Each call turns the layer holder by 180 degrees on Y, whatever faceRight is. Without a
    /// layersHolder, neither the rotation nor the flag changes.
    /// </summary>
    public void flipPortrait(bool faceRight) {
        if (layersHolder != null) {
            layersHolder.transform.Rotate(new Vector3(0, 180, 0));
            facingRight = faceRight;
        }
    }

    /// <summary>
    /// Requests the opposite of the stored facing. The log reports the flag after flipPortrait has
    /// updated it.
    /// </summary>
    public void togglePortraitFacing() {
        this.flipPortrait(!this.facingRight);
        Logger.Log("running togglePortraitFacing() in PortraitScript; facingRight is now " + facingRight);
    }

    /// <summary>
    /// Loads a named particle preset and makes every particle set in it start at spawnDelay. It
    /// hands the preset to the 2D particle system as a one-item list with 1.5f, then starts the
    /// system. A missing system, a null name or an unknown preset only logs an error.
    /// </summary>
    public void spawnParticles(string presetName, int spawnDelay) {
        Logger.Log("running spawnParticles() in PortraitScript");
        if (particleSystem2D != null) {
            if (presetName != null) {
                Particle2DSpawnData particleData = new Particle2DSpawnData();
                if (particleData.usePreset(presetName)) {
                    Logger.Log("   " + presetName + " is a valid preset! spawning:");
                    // Overrides the start time of each set in the preset, so the whole effect is
                    // delayed by the same amount.
                    for (int i = 0; i < particleData.particleSets.Count; i ++) {
                        particleData.particleSets[i].spawnOn = spawnDelay;
                    }
                    particleSystem2D.passData(new List<Particle2DSpawnData>() {particleData}, 1.5f);
                    particleSystem2D.startSystem();
                } else {
                    Logger.Log("ERROR: " + presetName + " is not a valid preset!");
                }
            } else {
                Logger.Log("ERROR: presetName is null!");
            }
        } else {
            Logger.Log("ERROR: particleSystem2D is null!");
        }
    }

    /// <summary>
    /// Queues the message as "PopupText" with 15 and 0 as the remaining arguments, then starts the
    /// spawner's counter. popupSpawner must be assigned.
    /// </summary>
    public void spawnPopUp(string msg, string color) {
        Logger.Log("running spawnPopUp() in PortraitScript; msg = " + msg + ", color = " + color);
        popupSpawner.queue(msg, "PopupText", color, 15, 0);
        popupSpawner.startCounter();
    }

    /// <summary>
    /// Shows or hides the talking indicator through its alpha. Without a talkingCG assigned the
    /// call does nothing.
    /// </summary>
    public void talking(bool isTalking) {
        if (talkingCG != null) {
            if (isTalking) {
                Logger.Log("running talking() in " + pName + " PortraitScript; isTalking = " + isTalking + "; talkingCG alpha set to " + talkingCG.alpha);
                talkingCG.alpha = 1;
            } else {
                talkingCG.alpha = 0;
            }
        }
    }

    /// <summary>
    /// Turns the portrait into a single object image. Every layer is hidden first, then, for a
    /// non-empty objSprite, only the quiver layer is shown with the sprite from
    /// "Units/ObjSprites/". A null or empty objSprite leaves everything hidden.
    /// </summary>
    public void newObject(string objSprite) {
        this.necklaceChokerBandana.enabled = false;
        this.tattoo.enabled = false;
        this.scarBlemish.enabled = false;
        this.piercing.enabled = false;
        this.quiver.enabled = false;
        this.glasses.enabled = false;
        this.hat.enabled = false;
        this.foreheadBand.enabled = false;

        this.baseBody .enabled = false;
        this.hairB.enabled = false;
        this.head.enabled = false;
        this.eyeL.enabled = false;
        this.eyeR.enabled = false;
        this.eyeLShadowling.enabled = false;
        this.eyeRShadowling.enabled = false;
        this.mouthSnout.enabled = false;
        this.nose.enabled = false;
        this.shadowlingHorns.enabled = false;
        this.hairF.enabled = false;
        this.hairF2.enabled = false;

        if (objSprite != null && objSprite != "") {
            this.quiver.enabled = true;
            // Gives this Image its own material instance, so later material changes affect only
            // this portrait.
            this.quiver.material = new Material(this.quiver.material);
            this.quiver.sprite = Resources.Load<Sprite>("Units/ObjSprites/" + objSprite);

            // Displays the sprite at 1.75 times its pixel size, rounded. A 40 x 60 sprite becomes
            // 70 x 105.
            int spriteHeight = Util.roundToInt(this.quiver.sprite.rect.height * 1.75f);
            int spriteWidth = Util.roundToInt(this.quiver.sprite.rect.width * 1.75f);

            this.quiver.rectTransform.sizeDelta = new Vector2(spriteWidth,spriteHeight);
            this.quiver.transform.localScale = this.defaultScale;
            // The position moves left as the sprite widens and up as it grows taller. For the 70 x
            // 105 case above, the anchored position is (140 - 70, 105 - 40) = (70, 65).
            this.quiver.rectTransform.anchoredPosition = new Vector2(140 - spriteWidth, spriteHeight - 40);
        }
    }

    /// <summary>
    /// Shows one bar and animates it from startVal to endVal against maxVal. barType must match
    /// "Morale", "Experience", "Health" or "Energy" exactly. Any other value shows nothing but
    /// still returns true once bars exist. The return value tells the caller whether this portrait
    /// has bars at all.
    /// </summary>
    public bool activateBar(string barType, int maxVal, int startVal, int endVal) {
        if (hasBars) {
            if (barType == "Morale") {
                moraleBarCG.alpha = 1;
                moraleBarScript.passData(maxVal, startVal, endVal, 0, true, null, null, 3f, false);
            } else if (barType == "Experience") {
                expBarCG.alpha = 1;
                expBarScript.passData(maxVal, startVal, endVal, 0, true, null, null, 3f, false);
            } else if (barType == "Health") {
                hpBarCG.alpha = 1;
                hpBarScript.passData(maxVal, startVal, endVal, 0, true, null, null, 3f, false);
            } else if (barType == "Energy") {
                enBarCG.alpha = 1;
                enBarScript.passData(maxVal, startVal, endVal, 0, true, null, null, 3f, false);
            }
        }
        return hasBars;
    }

    /// <summary>
    /// Resolves one image for a layer. A name containing "Custom/" is stripped of every "Custom/"
    /// and read as a PNG from the current campaign's custom Portraits folder. Any other name goes
    /// through Resources.Load. Both paths return null when nothing is found, which callers use to
    /// keep the previous mask or sprite. currSprite must be non-null on the custom path, since its
    /// texture size and pivot are read.
    /// </summary>
    private Sprite getSprite(string currFolder, string imgName, Sprite currSprite) {
        Sprite sprite = null;
        if (imgName.Contains("Custom/")) {
            // Because Contains and Replace match anywhere, "Head/" + "Custom/x" becomes "Head/x".
            // With a Human male folder, the file looked up is .../Portraits/UI
            // Sprites/Portraits/Human/Male/Head/x.png, so custom art mirrors the Resources layout.
            imgName = imgName.Replace("Custom/", "");

            string path = Util.getCustomContentPath("Custom Campaigns/" + Util.currCampaign) + "/Portraits/" + currFolder + imgName + ".png";
            // Normalises Windows-style separators so the logged and checked path uses forward
            // slashes throughout.
            path = path.Replace("\\", "/");
            Logger.Log("   searching for custom portrait graphic at " + path);
            if (System.IO.File.Exists(path)) {
                // The starting size only seeds the texture; LoadImage replaces it with the PNG's
                // own dimensions, which the sprite rectangle then uses.
                Texture2D texture = new Texture2D(currSprite.texture.width, currSprite.texture.height);
                byte[] fileData = File.ReadAllBytes(path);
                texture.LoadImage(fileData);
                sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), currSprite.pivot);
                Logger.Log("   found it!");
            } else {
                Logger.Log("   " + imgName + " not found at " + path + "!");
            }
        } else {
            sprite = Resources.Load<Sprite>(currFolder + imgName);
        }
        return sprite;
    }

    /// <summary>
    /// Redraws from the stored values with a new expression, always as a dialogue build and keeping
    /// the current name. If the stored army palette name is null or empty, newPortrait leaves
    /// currArmyColor unchanged, so the colours carry over either way.
    /// </summary>
    public void rebuildPortrait(string withFacialExpression) {
        Logger.Log("running rebuildPortrait() in PortraitScript for " + this.name + ", withFacialExpression = " + withFacialExpression);
        if (currValues != null) {
            this.newPortrait(currValues, withFacialExpression, currArmyColor.palettesName, pName, true);
        } else {
            Logger.Log("ERROR: cannot rebuild portrait because portraitValues are null!");
        }
    }

    /// <summary>
    /// Builds the whole portrait in a fixed order, and later steps rely on earlier ones. Layer
    /// states and masks are reset, then a branch loads sprites and masks. After that, outside
    /// dialogue the holder is scaled to fit, empty element IDs hide layers, recolorPortrait tints
    /// whatever is still enabled, and element transforms are applied last. Reordering these steps
    /// changes which layers get tinted and which positions win.
    /// </summary>
    public void newPortrait(PortraitValues portraitValues, string facialExpressionStr, string armyColor, string refName = "", bool inDialogue = false) {

        Logger.Log("running newPortrait() in PortraitScript w/ refName " + refName + "; armyColor = " + armyColor);

        // Set only in the unique branch. At the end it decides whether baseBody takes the values'
        // baseX and baseScale.
        bool isUnique = false;
        // Cleared first so a call with null values leaves no stale species for walking, step
        // sounds or tinting.
        this.species = "";

        // Optional layers start hidden, and each is re-enabled only when the values ask for it.
        // The core face layers are instead enabled or hidden by the branch below.
        this.necklaceChokerBandana.enabled = false;
        this.tattoo.enabled = false;
        this.scarBlemish.enabled = false;
        this.piercing.enabled = false;
        this.quiver.enabled = false;
        this.glasses.enabled = false;
        this.hat.enabled = false;
        this.shadowlingHorns.enabled = false;
        this.foreheadBand.enabled = false;
        this.eyeLShadowling.enabled = false;
        this.eyeRShadowling.enabled = false;
        this.hairF2.enabled = false;

        // Without this reset, a mask found for the previous character would be reused when the new
        // one has none.
        this.baseBodyMask = this.skinMask;
        this.handsMask = this.defaultMask;
        this.tattooMask = this.defaultMask;
        this.scarBlemishMask = this.defaultMask;
        this.mouthSnoutMask = this.defaultMask;
        this.eyeLMask = this.defaultMask;
        this.eyeRMask = this.defaultMask;
        this.foreheadBandMask = this.defaultMask;
        this.necklaceMask = this.defaultMask;
        this.hairAcessoryMask = this.defaultMask;

        // Restores the body layer size on every build, whatever an earlier build left.
        baseBody.rectTransform.sizeDelta = new Vector2(200, 200);
        // Captures the anchored x only on the first build; later builds offset from this fixed
        // value.
        if (!this.defaultSet) {
            this.getRectTransform();
            defaultX = rectTransform.anchoredPosition.x;
            defaultSet = true;
        }

        // Bars count as present as soon as the experience bar group is assigned; the other bar
        // groups are not checked.
        if (expBarCG != null) {
            this.hasBars = true;
        }

        if (portraitValues != null) {

            currValues = portraitValues;

            if (refName == "") {
                pName = portraitValues.pName;
            } else {
                pName = refName;
            }
            // Only a non-empty name switches palettes, so currArmyColor otherwise keeps its
            // previous value.
            if (armyColor != null && armyColor != "") {
                currArmyColor = PaletteHandler.getArmyPalettes(armyColor);
            }
            
            // A null expression becomes "", which yields no modifiers (a neutral face). A value
            // containing "/" is a list of alternatives, and Util.pickFromString chooses one of
            // them.
            string facialExpression = "";
            if (facialExpressionStr != null) {
                facialExpression = facialExpressionStr;
                if (facialExpressionStr.Contains("/")) {
                    facialExpression = Util.pickFromString(facialExpressionStr, '/');
                }
            }

            this.species = portraitValues.race;

            // Every dialogue build starts from normal scale, so a golem's enlargement below does
            // not carry over to the next speaker.
            if (inDialogue && this.layersHolder != null) {
                this.layersHolder.transform.localScale = new Vector3(1, 1, 1);
            }

            // The generic path needs a non-unique portrait with race, gender and class all set. A
            // unique portrait also needs a pName. Anything else falls to the missing-data branch.
            if (!portraitValues.isUniquePortrait && portraitValues.race != null && portraitValues.gender != null && portraitValues.charClass != null) {
                Logger.Log("running newPortrait() in PortraitScript; portraitValues.pName = " + portraitValues.pName + " , portraitValues.race = " + portraitValues.race + "; facialExpression = " + facialExpression);
                
                if (inDialogue && this.layersHolder != null) {
                    if (this.species == "Golem") {
                        // Golems are enlarged only in dialogue; other dialogue builds keep the
                        // normal scale set above. Outside dialogue, the scale is set further down.
                        this.layersHolder.transform.localScale = new Vector3(1.15f, 1.15f, 1f);
                    }
                }

                // Each core layer gets its own material copy here, so per-portrait edits do not
                // reach materials shared with other portraits.
                this.hairB.material = new Material(this.hairB.material);
                this.baseBody.material = new Material(this.baseBody.material);
                this.head.material = new Material(this.head.material);
                this.eyeL.material = new Material(this.eyeL.material);
                this.eyeR.material = new Material(this.eyeR.material);
                this.mouthSnout.material = new Material(this.mouthSnout.material);
                this.nose.material = new Material(this.nose.material);
                this.shadowlingHorns.material = new Material(this.shadowlingHorns.material);
                this.hairF.material = new Material(this.hairF.material);
                this.hairF2.material = new Material(this.hairF2.material);

                // Core layers are turned on as a baseline. Each species branch then hides what it
                // does not draw, and the secondary failsafe hides parts with empty element IDs.
                this.hairB.enabled = true;
                this.baseBody .enabled = true;
                this.head.enabled = true;
                this.eyeL.enabled = true;
                this.eyeR.enabled = true;
                this.mouthSnout.enabled = true;
                this.nose.enabled = true;
                this.shadowlingHorns.enabled = false;
                this.hairF.enabled = true;
                this.hairF2.enabled = false;

                // Scales are reset because the Lissit, Shadowling and Golem branches enlarge some
                // layers, and those sizes would otherwise persist into the next portrait.
                this.hairB.rectTransform.localScale = this.defaultScale;
                this.baseBody .rectTransform.localScale = this.defaultScale;
                // Accessory layers get small fallback scales here. An accessory that is actually
                // present overrides its scale with its own element scale below.
                this.necklaceChokerBandana.rectTransform.localScale = new Vector2(0.28f, 0.28f);
                this.head.rectTransform.localScale = this.defaultScale;
                this.tattoo.rectTransform.localScale = new Vector2(0.1f, 0.1f);
                this.scarBlemish.rectTransform.localScale = new Vector2(0.1f, 0.1f);
                this.piercing.rectTransform.localScale = new Vector2(0.05f, 0.05f);
                eyeL.rectTransform.localScale = this.defaultScale;
                eyeR.rectTransform.localScale = this.defaultScale;
                eyeLShadowling.rectTransform.localScale = this.defaultScale;
                eyeRShadowling.rectTransform.localScale = this.defaultScale;
                mouthSnout.rectTransform.localScale = this.defaultScale;
                nose.rectTransform.localScale = this.defaultScale;
                shadowlingHorns.rectTransform.localScale = this.defaultScale;
                hairF.rectTransform.localScale = this.defaultScale;
                hairF2.rectTransform.localScale = this.defaultScale;

                // Default anchors for body and head. The Golem branch shifts both, and the
                // transform step later applies the head element position when it has a scale.
                this.baseBody .rectTransform.anchoredPosition = new Vector2(0, 0);
                this.head.rectTransform.anchoredPosition = new Vector2(0, 50);
                
                // Suffix slots: [0] is appended to the mouth image, [1] to the right eye, [2] to
                // the left eye, and [3] names an alternate fallback body image.
                List<string> facialExpressionModifiers = this.getFacialExpressionModifiers(facialExpression, this.species);
                // For example "UI Sprites/Portraits/Human/". Accessories below load from this
                // species level, before any gender folder is added.
                string currFolder = startFolder + species + "/";

                // Only the visibility changes here; the quiver keeps whatever sprite it already
                // has.
                if (portraitValues.charClass == "Bowman") {
                    this.quiver.enabled = true;
                }

                // Accessories follow one pattern. The image loads from the species folder, a
                // companion "<image>Mask" replaces the default mask only when found, and the
                // element's X, Y and scale place it.
                if (portraitValues.hasAccessory("ForeheadBand")) {
                    this.foreheadBand.enabled = true;
                    PortraitElement data = portraitValues.getAccessory("ForeheadBand");
                    this.foreheadBand.sprite = getSprite(currFolder, data.image, this.foreheadBand.sprite);
                    Sprite newMask = getSprite(currFolder, data.image + "Mask", this.foreheadBand.sprite);
                    if (newMask != null) {
                        this.foreheadBandMask = newMask;
                    }
                    this.foreheadBand.rectTransform.anchoredPosition = new Vector2(data.elementX, data.elementY);
                    this.foreheadBand.transform.localScale = new Vector2(data.elementScale, data.elementScale);
                }

                if (portraitValues.hasAccessory("Tattoo")) {
                    this.tattoo.enabled = true;
                    PortraitElement data = portraitValues.getAccessory("Tattoo");
                    this.tattoo.sprite = getSprite(currFolder, data.image, this.tattoo.sprite);
                    Sprite newMask = getSprite(currFolder, data.image + "Mask", this.tattoo.sprite);
                    if (newMask != null) {
                        this.tattooMask = newMask;
                    }
                    this.tattoo.rectTransform.anchoredPosition = new Vector2(data.elementX, data.elementY);
                    this.tattoo.transform.localScale = new Vector2(data.elementScale, data.elementScale);
                }

                if (portraitValues.hasAccessory("ScarBlemish")) {
                    this.scarBlemish.enabled = true;
                    PortraitElement data = portraitValues.getAccessory("ScarBlemish");
                    this.scarBlemish.sprite = getSprite(currFolder, data.image, this.scarBlemish.sprite);
                    Sprite newMask = getSprite(currFolder, data.image + "Mask", this.scarBlemish.sprite);
                    if (newMask != null) {
                        this.scarBlemishMask = newMask;
                    }
                    this.scarBlemish.rectTransform.anchoredPosition = new Vector2(data.elementX, data.elementY);
                    this.scarBlemish.transform.localScale = new Vector2(data.elementScale, data.elementScale);
                }

                // No mask is looked up for piercings, and recolorPortrait never tints them, so
                // they show their art as drawn.
                if (portraitValues.hasAccessory("Piercing")) {
                    this.piercing.enabled = true;
                    PortraitElement data = portraitValues.getAccessory("Piercing");
                    this.piercing.sprite = getSprite(currFolder, data.image, this.piercing.sprite);
                    this.piercing.rectTransform.anchoredPosition = new Vector2(data.elementX, data.elementY);
                    this.piercing.transform.localScale = new Vector2(data.elementScale, data.elementScale);
                }

                if (portraitValues.hasAccessory("NecklaceChokerBandana")) {
                    this.necklaceChokerBandana.enabled = true;
                    PortraitElement data = portraitValues.getAccessory("NecklaceChokerBandana");
                    this.necklaceChokerBandana.sprite = getSprite(currFolder, data.image, this.necklaceChokerBandana.sprite);
                    Sprite newMask = getSprite(currFolder, data.image + "Mask", this.necklaceChokerBandana.sprite);
                    if (newMask != null) {
                        this.necklaceMask = newMask;
                    }
                    this.necklaceChokerBandana.rectTransform.anchoredPosition = new Vector2(data.elementX, data.elementY);
                    this.necklaceChokerBandana.transform.localScale = new Vector2(data.elementScale, data.elementScale);
                }

                // Glasses and hats are placed but not tinted later, so no mask is loaded for them.
                if (portraitValues.hasAccessory("Glasses")) {
                    this.glasses.enabled = true;
                    PortraitElement data = portraitValues.getAccessory("Glasses");
                    this.glasses.sprite = getSprite(currFolder, data.image, this.glasses.sprite);
                    Logger.Log(">>> detected glasses! image: " + data.image);
                    this.glasses.rectTransform.anchoredPosition = new Vector2(data.elementX, data.elementY);
                    this.glasses.transform.localScale = new Vector2(data.elementScale, data.elementScale);
                }

                if (portraitValues.hasAccessory("Hat")) {
                    this.hat.enabled = true;
                    PortraitElement data = portraitValues.getAccessory("Hat");
                    this.hat.sprite = getSprite(currFolder, data.image, this.hat.sprite);
                    Logger.Log(">>> detected hat! image: " + data.image);
                    this.hat.rectTransform.anchoredPosition = new Vector2(data.elementX, data.elementY);
                    this.hat.transform.localScale = new Vector2(data.elementScale, data.elementScale);
                }

                // The hair accessory shares hairF2 with a second hair/horn element. It is drawn
                // only when that element's ID is null or empty.
                if (portraitValues.hasAccessory("HairAccessory")) {
                    bool hasHorns = false;
                    if (portraitValues.hairHornsSpikes2.elementID != null && portraitValues.hairHornsSpikes2.elementID != "") {
                        hasHorns = true;
                    }
                    if (!hasHorns) {
                        this.hairF2.enabled = true;
                        PortraitElement data = portraitValues.getAccessory("HairAccessory");
                        this.hairF2.sprite = getSprite(currFolder, data.image, this.hairF2.sprite);
                        Sprite newMask = getSprite(currFolder, data.image + "Mask", this.hairF2.sprite);
                        if (newMask != null) {
                            this.hairAcessoryMask = newMask;
                        }
                        this.hairF2.rectTransform.anchoredPosition = new Vector2(data.elementX, data.elementY);
                        this.hairF2.transform.localScale = new Vector2(data.elementScale, data.elementScale);
                    }
                }
                
                // Humans add the gender folder for clothing, head, mouth, eyes and hair, while the
                // nose stays at species level. A Male Bowman's body comes from "UI
                // Sprites/Portraits/Human/Male/Clothing/Bowman".
                if (this.species == "Human") {
                    string currFolder2 = currFolder;
                    currFolder = currFolder + portraitValues.gender + "/";
                    this.baseBody.sprite = getSprite(currFolder, "Clothing/" + portraitValues.charClass, this.baseBody.sprite);
                    this.head.sprite = getSprite(currFolder, "Head/" + portraitValues.head.image, this.head.sprite);
                    // A null nose image becomes "", so getSprite never calls Contains on null.
                    this.nose.sprite = getSprite(currFolder2, portraitValues.nose.image ?? "", this.nose.sprite);
                    // Expression suffixes select variant art. A mouth image named M1 with a
                    // "Happy" expression loads "Mouth/M1-Smile", and its mask
                    // "Mouth/M1-SmileMask".
                    this.mouthSnout.sprite = getSprite(currFolder, "Mouth/" + portraitValues.mouthSnout.image + facialExpressionModifiers[0], this.mouthSnout.sprite);
                    this.eyeL.sprite = getSprite(currFolder, "Eyes/" + portraitValues.eyeL.image + facialExpressionModifiers[2], this.eyeL.sprite);
                    this.eyeR.sprite = getSprite(currFolder, "Eyes/" + portraitValues.eyeR.image + facialExpressionModifiers[1], this.eyeR.sprite);
                    
                    // start unit images
                    this.hairB.sprite = getSprite(currFolder, "HairB/" + portraitValues.hairHornsSpikes.image, this.hairB.sprite);
                    // One hair image name is looked up in both HairB and HairF. This gives the
                    // back half (behind the head) and the front half (over it).
                    this.hairF.sprite = getSprite(currFolder, "HairF/" + portraitValues.hairHornsSpikes.image, this.hairF.sprite);
                    // end unit images

                    // start masks
                    Sprite newMask = getSprite(currFolder, "Clothing/" + portraitValues.charClass + "Mask", this.baseBody.sprite);
                    // Each mask replaces its default only when found. A missing mask leaves the
                    // layer on skinMask or defaultMask for tinting.
                    if (newMask != null) {
                        this.baseBodyMask = newMask;
                    }
                    newMask = getSprite(currFolder, "Mouth/" + portraitValues.mouthSnout.image + facialExpressionModifiers[0] + "Mask", this.mouthSnout.sprite);
                    if (newMask != null) {
                        this.mouthSnoutMask = newMask;
                    }
                    newMask = getSprite(currFolder, "Eyes/" + portraitValues.eyeL.image + facialExpressionModifiers[2] + "Mask", this.eyeL.sprite);
                    if (newMask != null) {
                        this.eyeLMask = newMask;
                    }
                    newMask = getSprite(currFolder, "Eyes/" + portraitValues.eyeR.image + facialExpressionModifiers[1] + "Mask", this.eyeR.sprite);
                    if (newMask != null) {
                        this.eyeRMask = newMask;
                    }
                    // end masks
                } else if (this.species == "Spirit") {
                    string currFolder2 = currFolder;
                    currFolder = currFolder + portraitValues.gender + "/";
                    eyeL.enabled = false;
                    eyeR.enabled = false;
                    eyeLShadowling.enabled = true;
                    eyeRShadowling.enabled = true;
                    this.baseBody.sprite = getSprite(currFolder, "Clothing/" + portraitValues.charClass, this.baseBody.sprite);
                    this.head.sprite = getSprite(currFolder, "Head/" + portraitValues.head.image, this.head.sprite);
                    this.nose.sprite = getSprite(currFolder2, portraitValues.nose.image ?? "", this.nose.sprite);
                    this.mouthSnout.sprite = getSprite(currFolder, "Mouth/" + portraitValues.mouthSnout.image + facialExpressionModifiers[0], this.mouthSnout.sprite);
                    this.eyeLShadowling.sprite = getSprite(currFolder, "Eyes/" + portraitValues.eyeL.image + facialExpressionModifiers[2], this.eyeLShadowling.sprite);
                    this.eyeRShadowling.sprite = getSprite(currFolder, "Eyes/" + portraitValues.eyeR.image + facialExpressionModifiers[1], this.eyeRShadowling.sprite);

                    // start unit images
                    this.hairB.sprite = getSprite(currFolder, "HairB/" + portraitValues.hairHornsSpikes.image, this.hairB.sprite);
                    this.hairF.sprite = getSprite(currFolder, "HairF/" + portraitValues.hairHornsSpikes.image, this.hairF.sprite);
                    // end unit images

                    // start masks
                    Sprite newMask = getSprite(currFolder, "Clothing/" + portraitValues.charClass + "Mask", this.baseBody.sprite);
                    if (newMask != null) {
                        this.baseBodyMask = newMask;
                    }
                    newMask = getSprite(currFolder, "Mouth/" + portraitValues.mouthSnout.image + facialExpressionModifiers[0] + "Mask", this.mouthSnout.sprite);
                    if (newMask != null) {
                        this.mouthSnoutMask = newMask;
                    }
                    newMask = getSprite(currFolder, "Eyes/" + portraitValues.eyeL.image + facialExpressionModifiers[2] + "Mask", this.eyeL.sprite);
                    if (newMask != null) {
                        this.eyeLMask = newMask;
                    }
                    newMask = getSprite(currFolder, "Eyes/" + portraitValues.eyeR.image + facialExpressionModifiers[1] + "Mask", this.eyeR.sprite);
                    if (newMask != null) {
                        this.eyeRMask = newMask;
                    }
                    // end masks
                } else if (this.species == "Lissit") {
                    // Lissit body art is chosen by head element ID and class, so ID "A" with class
                    // "Bowman" loads "Clothing/A-Bowman". These direct Resources.Load calls do not
                    // handle "Custom/" names.
                    this.baseBody.sprite = Resources.Load<Sprite>(currFolder + "Clothing/" + portraitValues.head.elementID + "-" + portraitValues.charClass);
                    // Lissit show no separate head or nose. The snout is drawn at three times
                    // normal size, and only the right eye layer is used.
                    this.head.enabled = false;
                    this.nose.enabled = false;
                    this.mouthSnout.sprite = Resources.Load<Sprite>(currFolder + portraitValues.gender + "/Snout/" + portraitValues.mouthSnout.image + facialExpressionModifiers[0]);
                    this.mouthSnout.rectTransform.localScale = new Vector2(3, 3);

                    this.eyeL.enabled = false;
                    this.eyeR.sprite = Resources.Load<Sprite>(currFolder + "Eyes/" + portraitValues.eyeR.image + facialExpressionModifiers[1]);

                    this.hairF.enabled = false;
                    // Only female Lissit draw spines, on the back hair layer; for others that
                    // layer is hidden.
                    if (portraitValues.gender == "Female") {
                        this.hairB.sprite = Resources.Load<Sprite>(currFolder + portraitValues.gender + "/Spines/" + portraitValues.hairHornsSpikes.image);
                    } else {
                        this.hairB.enabled = false;
                    }

                    // Masks
                    Sprite newMask = getSprite(currFolder, "Clothing/" + portraitValues.head.elementID + "-" + portraitValues.charClass + "Mask", this.baseBody.sprite);
                    // Lissit masks mirror the image paths above, including the gender subfolder
                    // for the snout.
                    if (newMask != null) {
                        this.baseBodyMask = newMask;
                    }
                    newMask = getSprite(currFolder, portraitValues.gender + "/Snout/" + portraitValues.mouthSnout.image + facialExpressionModifiers[0] + "Mask", this.mouthSnout.sprite);
                    if (newMask != null) {
                        this.mouthSnoutMask = newMask;
                    }
                    newMask = getSprite(currFolder, "Eyes/" + portraitValues.eyeR.image + facialExpressionModifiers[1] + "Mask", this.eyeR.sprite);
                    if (newMask != null) {
                        this.eyeRMask = newMask;
                    }
                } else if (this.species == "Spriggat") {
                    // Spriggat take body, head and mouth from the gender folder, but eyes and both
                    // horn sets from the species folder. The horns fill hairF and hairF2 in place
                    // of hair. No body mask is looked up, since recolorPortrait tints Spriggat
                    // bodies with skinMask.
                    string currFolder2 = currFolder;
                    currFolder = currFolder + portraitValues.gender + "/";
                    this.hairB.enabled = false;
                    this.hairF2.enabled = true;
                    this.baseBody.sprite = getSprite(currFolder, "Body/" + portraitValues.charClass, this.baseBody.sprite);
                    this.head.sprite = getSprite(currFolder, "Head/" + portraitValues.head.image, this.head.sprite);
                    this.nose.sprite = getSprite(currFolder2, portraitValues.nose.image ?? "", this.nose.sprite);
                    this.mouthSnout.sprite = getSprite(currFolder, "Mouth/" + portraitValues.mouthSnout.image + facialExpressionModifiers[0], this.mouthSnout.sprite);
                    this.eyeL.sprite = getSprite(currFolder2, "Eyes/" + portraitValues.eyeL.image + facialExpressionModifiers[2], this.eyeL.sprite);
                    this.eyeR.sprite = getSprite(currFolder2, "Eyes/" + portraitValues.eyeR.image + facialExpressionModifiers[1], this.eyeR.sprite);
                    this.hairF.sprite = getSprite(currFolder2, "Horns/" + portraitValues.hairHornsSpikes.image, this.hairF.sprite);
                    this.hairF2.sprite = getSprite(currFolder2, "Horns/" + portraitValues.hairHornsSpikes2.image, this.hairF2.sprite);
                    
                    // Masks
                    Sprite newMask =  getSprite(currFolder, "Mouth/" + portraitValues.mouthSnout.image + facialExpressionModifiers[0] + "Mask", this.mouthSnout.sprite);
                    // Unlike the other species, a missing Spriggat eye mask is logged as an error.
                    if (newMask != null) {
                        this.mouthSnoutMask = newMask;
                    }
                    newMask =  getSprite(currFolder2, "Eyes/" + portraitValues.eyeL.image + facialExpressionModifiers[2] + "Mask", this.eyeL.sprite);
                    if (newMask != null) {
                        this.eyeLMask = newMask;
                    } else {
                        Logger.Log("ERROR: failed to find Eyes / " + portraitValues.eyeL.image + facialExpressionModifiers[2] + "Mask!");
                    }
                    newMask =  getSprite(currFolder2, "Eyes/" + portraitValues.eyeR.image + facialExpressionModifiers[1] + "Mask", this.eyeR.sprite);
                    if (newMask != null) {
                        this.eyeRMask = newMask;
                    } else {
                        Logger.Log("ERROR: failed to find Eyes / " + portraitValues.eyeR.image + facialExpressionModifiers[1] + "Mask!");
                    }
                } else if (this.species == "Shadowling") {
                    // Shadowlings put their plume art in baseBody, enlarged to 1.48, and their
                    // hands in hairF, chosen by the nose element. Optional horns come from the
                    // second hair element, loaded directly under the species folder.
                    this.hairB.enabled = false;
                    this.nose.enabled = false;
                    eyeL.enabled = false;
                    eyeR.enabled = false;
                    eyeLShadowling.enabled = true;
                    eyeRShadowling.enabled = true;

                    this.baseBody.rectTransform.localScale = new Vector2(1.48f, 1.48f);

                    this.head.sprite = Resources.Load<Sprite>(currFolder + "Head/" + portraitValues.head.image);
                    this.baseBody.sprite = Resources.Load<Sprite>(currFolder + "Plumes/" + portraitValues.hairHornsSpikes.image);
                    Logger.Log("shadowling plume image: " + portraitValues.hairHornsSpikes.image);
                    Logger.Log("baseBody.sprite = " + this.baseBody.sprite);
                    this.eyeLShadowling.sprite = Resources.Load<Sprite>(currFolder + "Eyes/" + portraitValues.eyeL.image + facialExpressionModifiers[2]);
                    this.eyeRShadowling.sprite = Resources.Load<Sprite>(currFolder + "Eyes/" + portraitValues.eyeR.image + facialExpressionModifiers[1]);
                    this.mouthSnout.sprite = Resources.Load<Sprite>(currFolder + "Mouth/" + portraitValues.mouthSnout.image + facialExpressionModifiers[0]);
                    this.hairF.sprite = Resources.Load<Sprite>(currFolder + "Hands/" + portraitValues.nose.image);
                    // An empty second hair element means no horns. Clearing the sprite also stops
                    // the transform step from placing the horns layer.
                    if (portraitValues.hairHornsSpikes2.elementID != "") {
                        Logger.Log("shadowling horns detected! enabling shadowlingHorns layer");
                        this.shadowlingHorns.enabled = true;
                        this.shadowlingHorns.sprite = Resources.Load<Sprite>(currFolder + portraitValues.hairHornsSpikes2.image);
                    } else {
                        Logger.Log("no shadowling horns detected! leaving shadowlingHorns layer disabled");
                        this.shadowlingHorns.enabled = false;
                        this.shadowlingHorns.sprite = null;
                    }

                    // Masks
                    Sprite newMask = getSprite(currFolder, "Hands/" + portraitValues.nose.image + "Mask", this.hairF.sprite);
                    // The hands mask goes into handsMask, which recolorPortrait uses to tint hairF
                    // with the army's primary colour for Shadowlings.
                    if (newMask != null) {
                        handsMask = newMask;
                    }
                    newMask = getSprite(currFolder, "Eyes/" + portraitValues.eyeL.image + facialExpressionModifiers[2] + "Mask", this.eyeLShadowling.sprite);
                    if (newMask != null) {
                        this.eyeLMask = newMask;
                    }
                    newMask = getSprite(currFolder, "Eyes/" + portraitValues.eyeR.image + facialExpressionModifiers[1] + "Mask", this.eyeRShadowling.sprite);
                    if (newMask != null) {
                        this.eyeRMask = newMask;
                    }
                } else if (this.species == "Golem") {
                    // Golems use the gender value as a material folder such as "Stone". Their body
                    // is enlarged to 1.5 and shifted 40 left, the head sits at (8, 50), and the
                    // single eye is drawn on eyeR from "Eye/".
                    Logger.Log("creating " + portraitValues.gender + " golem portrait! body = " + portraitValues.charClass + ", portraitValues.head.image = " + portraitValues.head.image);
                    currFolder = currFolder + portraitValues.gender + "/";
                    this.baseBody.rectTransform.localScale = new Vector2(1.5f, 1.5f);
                    this.baseBody.rectTransform.anchoredPosition = new Vector2(-40, 0);
                    this.head.rectTransform.anchoredPosition = new Vector2(8, 50);
                    this.baseBody.sprite = getSprite(currFolder, "Body/" + portraitValues.charClass, this.baseBody.sprite);
                    this.head.sprite = getSprite(currFolder, "Head/" + portraitValues.head.image, this.head.sprite);
                    this.nose.enabled = false;
                    // Only Stone golems show a mouth; for other golem kinds the mouth layer stays
                    // hidden.
                    if (portraitValues.gender == "Stone") {
                        this.mouthSnout.enabled = true;
                        this.mouthSnout.sprite = Resources.Load<Sprite>(currFolder + "Mouth/" + portraitValues.mouthSnout.image);
                    } else {
                        this.mouthSnout.enabled = false;
                    }
                    
                    this.eyeL.enabled = false;
                    this.eyeR.sprite = Resources.Load<Sprite>(currFolder + "Eye/" + portraitValues.eyeR.image);

                    this.hairB.enabled = false;
                    this.hairF.enabled = false;

                    // Masks
                    Sprite newMask = getSprite(currFolder, "Body/" + portraitValues.charClass + "Mask", this.baseBody.sprite);
                    if (newMask != null) {
                        this.baseBodyMask = newMask;
                    }
                    newMask = getSprite(currFolder, "Eye/" + portraitValues.eyeR.image + "Mask", this.eyeR.sprite);
                    if (newMask != null) {
                        this.eyeRMask = newMask;
                    }
                } else {
                    // Unrecognised species draw no core layers at all.
                    baseBody .enabled = false;
                    hairB.enabled = false;
                    head.enabled = false;
                    eyeL.enabled = false;
                    eyeR.enabled = false;
                    eyeLShadowling.enabled = false;
                    eyeRShadowling.enabled = false;
                    mouthSnout.enabled = false;
                    nose.enabled = false;
                    shadowlingHorns.enabled = false;
                    hairF.enabled = false;
                    hairF2.enabled = false;
                }

                if (this.baseBody.sprite == null) {
                    // run failsafe code below:
                    currFolder = startFolder + "Unique/Generic/_Unknown/";
                    // Runs when no body sprite was found. It switches to the generic unknown body
                    // and hides every face layer. If the expression names an alternate body in
                    // slot [3], such as "body2" for shouting faces, that image is used when it
                    // exists.
                    this.baseBody.sprite = Resources.Load<Sprite>(currFolder + "body1");
                    if (facialExpressionModifiers[3] != "") {
                        if (Resources.Load<Sprite>(currFolder + facialExpressionModifiers[3]) != null) {
                            this.baseBody.sprite = Resources.Load<Sprite>(currFolder + facialExpressionModifiers[3]);
                        }
                    }
                    this.baseBody.rectTransform.localScale = new Vector2(1, 1);
                    this.baseBody.rectTransform.anchoredPosition = new Vector2(0, 0);
                    this.hairB.enabled = false;
                    this.head.enabled = false;
                    this.eyeL.enabled = false;
                    this.eyeR.enabled = false;
                    this.eyeLShadowling.enabled = false;
                    this.eyeRShadowling.enabled = false;
                    this.mouthSnout.enabled = false;
                    this.nose.enabled = false;
                    this.shadowlingHorns.enabled = false;
                    this.hairF.enabled = false;
                    this.hairF2.enabled = false;
                }
            } else if (portraitValues.isUniquePortrait && portraitValues.pName != null) {
                Logger.Log("Creating unique portrait for " + portraitValues.pName + "; skinPalette = " + portraitValues.skinPalette + " , portraitValues.race = " + portraitValues.race + ", facialExpression = " + facialExpression);
                isUnique = true;
                // Unique art lives in one flat folder per character name, such as "UI
                // Sprites/Portraits/Unique/<pName>/". Element images load from there with no part
                // subfolders.
                string currFolder = startFolder + "Unique/" + portraitValues.pName + "/";

                // start images
                List<string> facialExpressionModifiers = this.getFacialExpressionModifiers(facialExpression, this.species);

                // Only the body starts visible. Each face part is re-enabled below when its
                // element ID is non-null, and the back hair layer stays hidden.
                this.baseBody.enabled = true;
                this.head.enabled = false;
                this.eyeL.enabled = false;
                this.eyeR.enabled = false;
                this.eyeLShadowling.enabled = false;
                this.eyeRShadowling.enabled = false;
                this.mouthSnout.enabled = false;
                this.nose.enabled = false;
                this.shadowlingHorns.enabled = false;

                this.hairB.enabled = false;

                this.hairF.enabled = false;

                // prevent error if unique unit does not have body whatsoever
                Sprite temp = Resources.Load<Sprite>(currFolder + "body1");
                // A unique character without "body1" borrows the generic unknown folder. All later
                // image lookups in this branch then search that folder too.
                if (temp == null) {
                    Logger.Log("   ERROR: could not find body1 image in " + currFolder + "!");
                    currFolder = startFolder + "Unique/Generic/_Unknown/";
                    temp = Resources.Load<Sprite>(currFolder + "body1");
                }
                this.baseBody.sprite = temp;

                // Only null is tested here. An element with an empty ID still turns its layer on,
                // and the secondary failsafe after the branches hides it again.
                if (portraitValues.nose.elementID != null) {
                    this.nose.enabled = true;
                    this.nose.sprite = Resources.Load<Sprite>(currFolder + portraitValues.nose.image);
                }

                if (portraitValues.mouthSnout.elementID != null) {
                    this.mouthSnout.enabled = true;
                    this.mouthSnout.sprite = Resources.Load<Sprite>(currFolder + portraitValues.mouthSnout.image + facialExpressionModifiers[0]);
                }

                if (portraitValues.eyeL.elementID != null) {
                    // Shadowling and Spirit unique portraits use the Shadowling eye layers, so
                    // recolorPortrait gives them army colours instead of eye and skin palettes.
                    if (this.species == "Shadowling" || this.species == "Spirit") {
                        this.eyeLShadowling.enabled = true;
                        this.eyeLShadowling.sprite = Resources.Load<Sprite>(currFolder + portraitValues.eyeL.image + facialExpressionModifiers[2]);
                    } else {
                        this.eyeL.enabled = true;
                        this.eyeL.sprite = Resources.Load<Sprite>(currFolder + portraitValues.eyeL.image + facialExpressionModifiers[2]);
                    }
                }
                
                if (portraitValues.eyeR.elementID != null) {
                    if (this.species == "Shadowling" || this.species == "Spirit") {
                        this.eyeRShadowling.enabled = true;
                        this.eyeRShadowling.sprite = Resources.Load<Sprite>(currFolder + portraitValues.eyeR.image + facialExpressionModifiers[1]);
                    } else {
                        this.eyeR.enabled = true;
                        this.eyeR.sprite = Resources.Load<Sprite>(currFolder + portraitValues.eyeR.image + facialExpressionModifiers[1]);
                    }
                }

                if (portraitValues.hairHornsSpikes.elementID != null) {
                    this.hairF.enabled = true;
                    this.hairF.sprite = Resources.Load<Sprite>(currFolder + portraitValues.hairHornsSpikes.image);
                }

                // start masks
                Sprite newMask = getSprite(currFolder, "body1Mask", this.baseBody.sprite);
                // The body mask is always named "body1Mask", even when an expression later swaps
                // in another body image.
                if (newMask != null) {
                    this.baseBodyMask = newMask;
                }
                if (portraitValues.mouthSnout.elementID != null) {
                    newMask = getSprite(currFolder, portraitValues.mouthSnout.image + facialExpressionModifiers[0] + "Mask", this.mouthSnout.sprite);
                    if (newMask != null) {
                        this.mouthSnoutMask = newMask;
                    }
                }

                if (portraitValues.eyeL.elementID != null) {
                    newMask = getSprite(currFolder, portraitValues.eyeL.image + facialExpressionModifiers[2] + "Mask", this.eyeL.sprite);
                    if (newMask != null) {
                        this.eyeLMask = newMask;
                    }
                }
                if (portraitValues.eyeR.elementID != null) {
                    newMask = getSprite(currFolder, portraitValues.eyeR.image + facialExpressionModifiers[1] + "Mask", this.eyeR.sprite);
                    if (newMask != null) {
                        this.eyeRMask = newMask;
                    }
                }
                // end masks
                // end images
            } else {
                Logger.Log("ERROR: portrait data is missing! portraitValues.isUniquePortrait = " + portraitValues.isUniquePortrait);
                // Reached when a unique portrait has no pName, or a generic one lacks race, gender
                // or class. Only the unknown body is shown, but the tinting and transform steps
                // below still run.
                this.baseBody.sprite = Resources.Load<Sprite>(startFolder + "Unique/Generic/_Unknown/body1");
                this.baseBody.rectTransform.localScale = new Vector2(1, 1);
                this.baseBody.rectTransform.anchoredPosition = new Vector2(0, 0);
                this.hairB.enabled = false;
                this.head.enabled = false;
                this.eyeL.enabled = false;
                this.eyeR.enabled = false;
                this.eyeLShadowling.enabled = false;
                this.eyeRShadowling.enabled = false;
                this.mouthSnout.enabled = false;
                this.nose.enabled = false;
                this.hairF.enabled = false;
                this.hairF2.enabled = false;
            }

            // Outside dialogue, large portraits are shrunk to fit buttons and tiles. Above 1.2,
            // baseScale 1.5 gives reduceBy 0.2, so the holder is scaled to 0.8 and x becomes
            // defaultX - 0.05. Exactly 1.2 or less keeps scale 1, and baseScale 1.0 gives x =
            // defaultX + 0.01802.
            if (!inDialogue) {
                if (this.layersHolder != null) {
                    if (portraitValues.baseScale > 1.2f) {
                        float reduceBy = 0.4f * (portraitValues.baseScale - 1.0f);
                        Logger.Log("   this portrait needs to be scaled down to fit inside buttons and tiles!!!!!! baseScale = " + portraitValues.baseScale + "; reduceBy = " + reduceBy);
                        this.layersHolder.transform.localScale = new Vector3(1-reduceBy, 1-reduceBy, 1);
                        getRectTransform();
                        Vector2 rectPos = rectTransform.anchoredPosition;
                        rectPos.x = defaultX - (0.1f * (portraitValues.baseScale - 1.0f));
                        rectTransform.anchoredPosition = rectPos;
                    } else {
                        this.layersHolder.transform.localScale = new Vector3(1, 1, 1);
                        getRectTransform();
                        Vector2 rectPos = rectTransform.anchoredPosition;
                        rectPos.x = defaultX + (0.02f * (portraitValues.baseScale - 0.099f));
                        rectTransform.anchoredPosition = rectPos;
                    }
                }
            }

            // secondary failsafe
            if (portraitValues.head.elementID == null) {
                // Whatever branch ran, a null or empty element ID hides its layer. This catches
                // parts that were enabled by default but have no art selected.
                this.head.enabled = false;
            } else if (portraitValues.head.elementID == "") {
                this.head.enabled = false;
            }

            if (portraitValues.nose.elementID == null) {
                this.nose.enabled = false;
                // A Shadowling's hands are tied to the nose element, so an empty nose hides the
                // hands too.
                if (this.species == "Shadowling") {
                    this.hairF.enabled = false;
                }
            } else if (portraitValues.nose.elementID == "") {
                this.nose.enabled = false;
                if (this.species == "Shadowling") {
                    this.hairF.enabled = false;
                }
            }

            if (portraitValues.mouthSnout.elementID == null) {
                this.mouthSnout.enabled = false;
            } else if (portraitValues.mouthSnout.elementID == "") {
                this.mouthSnout.enabled = false;
            }

            if (portraitValues.eyeL.elementID == null) {
                this.eyeL.enabled = false;
                this.eyeLShadowling.enabled = false;
            } else if (portraitValues.eyeL.elementID == "") {
                this.eyeL.enabled = false;
                this.eyeLShadowling.enabled = false;
            }

            if (portraitValues.eyeR.elementID == null) {
                this.eyeR.enabled = false;
                this.eyeRShadowling.enabled = false;
            } else if (portraitValues.eyeR.elementID == "") {
                this.eyeR.enabled = false;
                this.eyeRShadowling.enabled = false;
            }

            if (portraitValues.hairHornsSpikes.elementID == null) {
                this.hairB.enabled = false;
                this.hairF.enabled = false;
            } else if (portraitValues.hairHornsSpikes.elementID == "") {
                this.hairB.enabled = false;
                this.hairF.enabled = false;
            }

            // hairF2 is hidden for an empty second element only when no hair accessory is using
            // that layer.
            if (!portraitValues.hasAccessory("HairAccessory")) {
                if (portraitValues.hairHornsSpikes2.elementID == null) {
                    this.hairF2.enabled = false;
                } else if (portraitValues.hairHornsSpikes2.elementID == "") {
                    this.hairF2.enabled = false;
                }
            }

            // begin recoloring
            recolorPortrait(portraitValues);
            // end recoloring

            // begin transforms
            if (this.head.sprite != null && portraitValues.head.elementScale > 0) {
                this.head.rectTransform.anchoredPosition = new Vector2(portraitValues.head.elementX, portraitValues.head.elementY);
                this.head.transform.localScale = new Vector2(portraitValues.head.elementScale, portraitValues.head.elementScale);
            }
            if (this.hairB.sprite != null && portraitValues.hairHornsSpikes.elementScale > 0) {
                this.hairB.rectTransform.anchoredPosition = new Vector2(portraitValues.hairHornsSpikes.elementX, portraitValues.hairHornsSpikes.elementY);
                this.hairB.transform.localScale = new Vector2(portraitValues.hairHornsSpikes.elementScale, portraitValues.hairHornsSpikes.elementScale);
            }
            if (this.hairF.sprite != null) {
                // The Shadowling hands layer is placed by the nose element, since that element
                // picks the hands.
                if (this.species == "Shadowling") {
                    this.hairF.rectTransform.anchoredPosition = new Vector2(portraitValues.nose.elementX, portraitValues.nose.elementY);
                    this.hairF.transform.localScale = new Vector2(portraitValues.nose.elementScale, portraitValues.nose.elementScale);
                } else if (portraitValues.hairHornsSpikes.elementScale > 0) {
                    this.hairF.rectTransform.anchoredPosition = new Vector2(portraitValues.hairHornsSpikes.elementX, portraitValues.hairHornsSpikes.elementY);
                    this.hairF.transform.localScale = new Vector2(portraitValues.hairHornsSpikes.elementScale, portraitValues.hairHornsSpikes.elementScale);
                }
            }
            if (this.hairF2.sprite != null && portraitValues.hairHornsSpikes2.elementScale > 0) {
                this.hairF2.rectTransform.anchoredPosition = new Vector2(portraitValues.hairHornsSpikes2.elementX, portraitValues.hairHornsSpikes2.elementY);
                this.hairF2.transform.localScale = new Vector2(portraitValues.hairHornsSpikes2.elementScale, portraitValues.hairHornsSpikes2.elementScale);
            }

            if (eyeL.sprite != null) {
                eyeL.rectTransform.anchoredPosition = new Vector2(portraitValues.eyeL.elementX, portraitValues.eyeL.elementY);
                eyeL.transform.localScale = new Vector2(portraitValues.eyeL.elementScale, portraitValues.eyeL.elementScale);
            }
            if (eyeR.sprite != null) {
                eyeR.rectTransform.anchoredPosition = new Vector2(portraitValues.eyeR.elementX, portraitValues.eyeR.elementY);
                eyeR.transform.localScale = new Vector2(portraitValues.eyeR.elementScale, portraitValues.eyeR.elementScale);
            }
            if (eyeLShadowling.sprite != null) {
                eyeLShadowling.rectTransform.anchoredPosition = new Vector2(portraitValues.eyeL.elementX, portraitValues.eyeL.elementY);
                eyeLShadowling.transform.localScale = new Vector2(portraitValues.eyeL.elementScale, portraitValues.eyeL.elementScale);
            }
            if (eyeRShadowling.sprite != null) {
                eyeRShadowling.rectTransform.anchoredPosition = new Vector2(portraitValues.eyeR.elementX, portraitValues.eyeR.elementY);
                eyeRShadowling.transform.localScale = new Vector2(portraitValues.eyeR.elementScale, portraitValues.eyeR.elementScale);
            }
            if (shadowlingHorns.sprite != null) {
                this.shadowlingHorns.rectTransform.anchoredPosition = new Vector2(portraitValues.hairHornsSpikes2.elementX, portraitValues.hairHornsSpikes2.elementY);
                this.shadowlingHorns.transform.localScale = new Vector2(portraitValues.hairHornsSpikes2.elementScale, portraitValues.hairHornsSpikes2.elementScale);
            }
            if (nose.sprite != null) {
                nose.rectTransform.anchoredPosition = new Vector2(portraitValues.nose.elementX, portraitValues.nose.elementY);
                nose.transform.localScale = new Vector2(portraitValues.nose.elementScale, portraitValues.nose.elementScale);
            }
            if (mouthSnout.sprite != null) {
                mouthSnout.rectTransform.anchoredPosition = new Vector2(portraitValues.mouthSnout.elementX, portraitValues.mouthSnout.elementY);
                mouthSnout.transform.localScale = new Vector2(portraitValues.mouthSnout.elementScale, portraitValues.mouthSnout.elementScale);
            }
            // Only unique portraits position and scale the body from the values' baseX and
            // baseScale. Generic bodies keep the branch defaults.
            if (isUnique && this.baseBody.sprite != null) {
                this.baseBody.rectTransform.anchoredPosition = new Vector2(portraitValues.baseX, 0);
                this.baseBody.rectTransform.localScale = new Vector2(portraitValues.baseScale, portraitValues.baseScale);
            }
            // end transforms
        } else {
            Logger.Log("no portrait data found!");
            // With no values at all, the unknown body is shown. currValues is left as it was, so
            // rebuildPortrait still uses the previous character.
            this.baseBody.sprite = Resources.Load<Sprite>(startFolder + "Unique/Generic/_Unknown/body1");
            this.baseBody.rectTransform.localScale = new Vector2(1, 1);
            this.baseBody.rectTransform.anchoredPosition = new Vector2(0, 0);
            this.hairB.enabled = false;
            this.head.enabled = false;

            this.eyeL.enabled = false;
            this.eyeR.enabled = false;
            this.eyeLShadowling.enabled = false;
            this.eyeRShadowling.enabled = false;
            this.mouthSnout.enabled = false;
            this.nose.enabled = false;
            this.hairF.enabled = false;
            this.hairF2.enabled = false;
        }
    }
    /// <summary>
    /// Gives each enabled layer a fresh material instance and tints it with the masks and army
    /// colours selected by newPortrait. newPortrait calls it after the secondary failsafe, so
    /// hidden layers are skipped. Palette indexes above -1 select a palette, and -1 means none.
    /// Saturation and brightness are boosted by species: Spirit 2.5 and 12, Shadowling 1 and 1.4,
    /// Spriggat 1 and 4, all others 1 and 1.
    /// </summary>
    public void recolorPortrait(PortraitValues portraitValues) {
        bool isSpirit = false;
        bool isShadowling = false;
        bool isSpriggat = false;
        float bodySat = 1f;
        float bodyBright = 1f;

        if (this.species == "Spirit") {
            isSpirit = true;
            bodySat = 2.5f;
            bodyBright = 12;
        } else if (this.species == "Shadowling") {
            isShadowling = true;
            bodyBright = 1.4f;
        } else if (this.species == "Spriggat") {
            isSpriggat = true;
            bodyBright = 4f;
        }

        // Palettes are looked up per species and part by the index stored in the values.
        Palette hairPalette = PaletteHandler.getPortraitPalette(species, "Hair", portraitValues.hairPalette);
        Palette skinPalette = PaletteHandler.getPortraitPalette(species, "Skin", portraitValues.skinPalette);
        Palette eyePalette = PaletteHandler.getPortraitPalette(species, "Eye", portraitValues.eyePalette);

        // Body tinting is chosen in this order. Spriggat use their skin palette, and unique
        // portraits use army colours with the body mask. Spirits and Shadowlings get an empty
        // palette under skinMask, and everyone else gets army colours with the mask found during
        // the build.
        if (this.baseBody.enabled) {
            this.baseBody.material = Instantiate(this.baseBody.material);
            PortraitColors currColors = currArmyColor;

            // When a skin palette is set, it is passed to PaletteHandler.addPalette along with the
            // army colours before the body is tinted.
            if (portraitValues.skinPalette > -1) {
                PaletteHandler.addPalette(currArmyColor, species, "Skin", portraitValues.skinPalette);
            }
            if (isSpriggat) {
                this.baseBody.material = PaletteHandler.colorPortraitAsset(this.baseBody.material, this.skinMask, new PortraitColors(new List<Palette>(){skinPalette}), "Skin", species, bodySat, bodyBright);
            } else if (portraitValues.isUniquePortrait) {
                this.baseBody.material = PaletteHandler.colorPortraitAsset(this.baseBody.material, this.baseBodyMask, currColors, "Body", species, bodySat, bodyBright);
            } else if (isSpirit || isShadowling) {
                this.baseBody.material = PaletteHandler.colorPortraitAsset(this.baseBody.material, this.skinMask, new PortraitColors(new List<Palette>(){new Palette()}), "Skin", species, bodySat, bodyBright);
            } else {
                this.baseBody.material = PaletteHandler.colorPortraitAsset(this.baseBody.material, this.baseBodyMask, currColors, "Body", species, bodySat, bodyBright);
            }
        }

        if (this.head.enabled) {
            Logger.Log("     tinting " + portraitValues.pName + "'s head; portraitValues.skinPalette = " + portraitValues.skinPalette + "; isShadowling = " + isShadowling);
            this.head.material = Instantiate(this.head.material);
            // Shadowling heads always take the skin palette, even with index -1. Other heads
            // without a skin palette get a blank palette under defaultMask.
            if (portraitValues.skinPalette > -1 || isShadowling) {
                this.head.material = PaletteHandler.colorPortraitAsset(this.head.material, this.skinMask, new PortraitColors(new List<Palette>(){skinPalette}), "Skin", species, bodySat, bodyBright);
            } else {
                this.head.material = PaletteHandler.colorPortraitAsset(this.head.material, this.defaultMask, new PortraitColors(new List<Palette>(){new Palette()}), "Skin", species, bodySat, bodyBright);
            }
        }

        if (this.hairB.enabled) {
            this.hairB.material = Instantiate(this.hairB.material);
            if (portraitValues.hairPalette > -1) {
                this.hairB.material = PaletteHandler.colorPortraitAsset(this.hairB.material, this.hairMask, new PortraitColors(new List<Palette>(){hairPalette}), "Hair", species, bodySat, bodyBright);
            } else {
                this.hairB.material = PaletteHandler.colorPortraitAsset(this.hairB.material, this.defaultMask, new PortraitColors(new List<Palette>(){new Palette()}), "Hair", species, bodySat, bodyBright);
            }
        }

        if (this.hairF.enabled) {
            this.hairF.material = Instantiate(this.hairF.material);
            // Shadowling hands in hairF take the army's primary colour through handsMask. Spriggat
            // horns take the skin palette, and ordinary front hair takes the hair palette when one
            // is set.
            if (isShadowling) {
                this.hairF.material = PaletteHandler.colorPortraitAsset(this.hairF.material, this.handsMask, currArmyColor, "Army Primary", species, bodySat, bodyBright);
            } else if (isSpriggat) {
                this.hairF.material = PaletteHandler.colorPortraitAsset(this.hairF.material, this.skinMask, new PortraitColors(new List<Palette>(){skinPalette}), "Skin", species, bodySat, bodyBright);
            } else if (portraitValues.hairPalette > -1) {
                this.hairF.material = PaletteHandler.colorPortraitAsset(this.hairF.material, this.hairMask, new PortraitColors(new List<Palette>(){hairPalette}), "Hair", species, bodySat, bodyBright);
            } else {
                this.hairF.material = PaletteHandler.colorPortraitAsset(this.hairF.material, this.defaultMask, new PortraitColors(new List<Palette>(){new Palette()}), "Hair", species, bodySat, bodyBright);
            }
        }

        if (this.mouthSnout.enabled) {
            this.mouthSnout.material = Instantiate(this.mouthSnout.material);
            // A mouth with neither a hair nor a skin palette, outside Spirit and Shadowling, keeps
            // its copied material untinted.
            if (isSpirit || isShadowling) {
                this.mouthSnout.material = PaletteHandler.colorPortraitAsset(this.mouthSnout.material, this.skinMask, new PortraitColors(new List<Palette>(){new Palette()}), "Skin", species, bodySat, bodyBright);
            } else if (portraitValues.hairPalette > -1 || portraitValues.skinPalette > -1) {
                this.mouthSnout.material = PaletteHandler.colorPortraitAsset(this.mouthSnout.material, this.mouthSnoutMask, new PortraitColors(new List<Palette>(){hairPalette, skinPalette}), "Mouth", species, bodySat, bodyBright);
            }
        }

        if (this.nose.enabled) {
            this.nose.material = Instantiate(this.nose.material);
            if (portraitValues.skinPalette > -1) {
                this.nose.material = PaletteHandler.colorPortraitAsset(this.nose.material, this.skinMask, new PortraitColors(new List<Palette>(){skinPalette}), "Skin", species, bodySat, bodyBright);
            } else {
                this.nose.material = PaletteHandler.colorPortraitAsset(this.nose.material, this.defaultMask, new PortraitColors(new List<Palette>(){new Palette()}), "Skin", species, bodySat, bodyBright);
            }
        }

        if (this.eyeL.enabled) {
            this.eyeL.material = Instantiate(this.eyeL.material);
            // Eyes receive eye, hair and skin palettes in that order, tinted through the eye mask
            // found for the current expression.
            this.eyeL.material = PaletteHandler.colorPortraitAsset(this.eyeL.material, this.eyeLMask, new PortraitColors(new List<Palette>(){eyePalette, hairPalette, skinPalette}), "All", species, bodySat, bodyBright);
        }

        if (this.eyeR.enabled) {
            this.eyeR.material = Instantiate(this.eyeR.material);
            this.eyeR.material = PaletteHandler.colorPortraitAsset(this.eyeR.material, this.eyeRMask, new PortraitColors(new List<Palette>(){eyePalette, hairPalette, skinPalette}), "All", species, bodySat, bodyBright);
        }

        if (this.eyeLShadowling.enabled) {
            this.eyeLShadowling.material = Instantiate(this.eyeLShadowling.material);
            // The Shadowling eye layers take the army's primary colour. They reuse eyeLMask and
            // eyeRMask from the build.
            this.eyeLShadowling.material = PaletteHandler.colorPortraitAsset(this.eyeLShadowling.material, this.eyeLMask, currArmyColor, "Army Primary", species, bodySat, bodyBright);
        }

        if (this.eyeRShadowling.enabled) {
            this.eyeRShadowling.material = Instantiate(this.eyeRShadowling.material);
            this.eyeRShadowling.material = PaletteHandler.colorPortraitAsset(this.eyeRShadowling.material, this.eyeRMask, currArmyColor, "Army Primary", species, bodySat, bodyBright);
        }

        if (this.hairF2.enabled) {
            this.hairF2.material = Instantiate(this.hairF2.material);
            // For hairF2, Spirit and Shadowling use the army mask and Spriggat use skin. A hair
            // accessory whose own mask was found (any mask other than defaultMask) gets the hair
            // palette under "Army". Otherwise the hair palette applies when set, or a blank
            // palette when not.
            if (isSpirit || isShadowling) {
                this.hairF2.material = PaletteHandler.colorPortraitAsset(this.hairF2.material, this.armyMask, currArmyColor, "Army Primary", species, bodySat, bodyBright);
            } else if (isSpriggat) {
                this.hairF2.material = PaletteHandler.colorPortraitAsset(this.hairF2.material, this.skinMask, new PortraitColors(new List<Palette>(){skinPalette}), "Skin", species, bodySat, bodyBright);
            } else if (this.hairAcessoryMask != this.defaultMask) {
                this.hairF2.material = PaletteHandler.colorPortraitAsset(this.hairF2.material, this.hairAcessoryMask, new PortraitColors(new List<Palette>(){hairPalette}), "Army", species, bodySat, bodyBright);
            } else if (portraitValues.hairPalette > -1) {
                this.hairF2.material = PaletteHandler.colorPortraitAsset(this.hairF2.material, this.hairMask, new PortraitColors(new List<Palette>(){hairPalette}), "Hair", species, bodySat, bodyBright);
            } else {
                this.hairF2.material = PaletteHandler.colorPortraitAsset(this.hairF2.material, this.defaultMask, new PortraitColors(new List<Palette>(){new Palette()}), "Hair", species, bodySat, bodyBright);
            }
        }

        if (this.foreheadBand.enabled) {
            this.foreheadBand.material = Instantiate(this.foreheadBand.material);
            // Accessories use fixed saturation and brightness of 1, so species boosts never reach
            // them.
            this.foreheadBand.material = PaletteHandler.colorPortraitAsset(this.foreheadBand.material, this.foreheadBandMask, currArmyColor, "Army", species, 1, 1);
        }

        if (this.necklaceChokerBandana.enabled) {
            this.necklaceChokerBandana.material = Instantiate(this.necklaceChokerBandana.material);
            // Necklaces and tattoos take army colours only through their own mask. Without one
            // they get a blank palette with no channel name.
            if (this.necklaceMask != this.defaultMask) {
                this.necklaceChokerBandana.material = PaletteHandler.colorPortraitAsset(this.necklaceChokerBandana.material, this.necklaceMask, currArmyColor, "Army", species, 1f, 1);
            } else {
                this.necklaceChokerBandana.material = PaletteHandler.colorPortraitAsset(this.necklaceChokerBandana.material, this.defaultMask, new PortraitColors(new List<Palette>(){new Palette()}), "", species, 1f, 1);
            }
        }

        if (this.tattoo.enabled) {
            this.tattoo.material = Instantiate(this.tattoo.material);
            if (this.tattooMask != this.defaultMask) {
                this.tattoo.material = PaletteHandler.colorPortraitAsset(this.tattoo.material, this.tattooMask, currArmyColor, "Army", species, 1f, 1);
            } else {
                this.tattoo.material = PaletteHandler.colorPortraitAsset(this.tattoo.material, this.defaultMask, new PortraitColors(new List<Palette>(){new Palette()}), "", species, 1f, 1);
            }
        }

        if (this.scarBlemish.enabled) {
            this.scarBlemish.material = Instantiate(this.scarBlemish.material);
            // A scar or blemish is tinted only when it has its own mask and at least one of the
            // hair or skin palettes is set. Otherwise its copied material stays untinted.
            if ((portraitValues.skinPalette > -1 || portraitValues.hairPalette > -1) && this.scarBlemishMask != this.defaultMask) {
                this.scarBlemish.material = PaletteHandler.colorPortraitAsset(this.scarBlemish.material, this.scarBlemishMask, new PortraitColors(new List<Palette>(){hairPalette, skinPalette}), "Hair and Skin", species, bodySat, bodyBright);
            }
        }
    }

    /// <summary>
    /// Maps an expression name to four art suffixes: mouth, right eye, left eye and alternate body.
    /// Matching is exact and case-sensitive, and an unmatched name leaves all four empty. "Shocked"
    /// gives "-Yell", "-Sad", "-Sad" and "body2".
    /// </summary>
    private List<string> getFacialExpressionModifiers(string forFacialExpression, string race) {
        List<string> retMe = new List<string>(){"","","", ""};
        if (forFacialExpression == "Angry" || forFacialExpression == "Mad") {
            retMe[0] = "-Teeth";
            retMe[1] = "-Mad";
            retMe[2] = "-Mad";
        } else if (forFacialExpression == "Amused") {
            retMe[0] = "-Smile";
            retMe[1] = "-Mad";
            retMe[2] = "-Sad";
        } else if (forFacialExpression == "Tired" || forFacialExpression == "Unhappy") {
            retMe[0] = "-Sad";
            retMe[1] = "";
            retMe[2] = "";
        } else if (forFacialExpression == "Blank" || forFacialExpression == "Neutral") {
            retMe[0] = "";
            retMe[1] = "";
            retMe[2] = "";
        } else if (forFacialExpression == "Concerned") {
            retMe[0] = "";
            retMe[1] = "-Sad";
            retMe[2] = "-Sad";
        } else if (forFacialExpression == "Confused" || forFacialExpression == "Quizzical") {
            retMe[0] = "";
            retMe[1] = "-Mad";
            retMe[2] = "-Sad";
            // Lissit swap the eye suffixes for confusion: right "-Sad", left "-Mad".
            if (race == "Lissit") {
                retMe[1] = "-Sad";
                retMe[2] = "-Mad";
            }
        } else if (forFacialExpression == "Crying" || forFacialExpression == "Headache") {
            retMe[0] = "-Sad";
            retMe[1] = "-Shut";
            retMe[2] = "-Shut";
        } else if (forFacialExpression == "Excited" || forFacialExpression == "Daydreaming") {
            retMe[0] = "-Smile";
            retMe[1] = "-Shut";
            retMe[2] = "-Shut";
        } else if (forFacialExpression == "Focused" || forFacialExpression == "Sleeping" || forFacialExpression == "Dead") {
            retMe[0] = "";
            retMe[1] = "-Shut";
            retMe[2] = "-Shut";
        } else if (forFacialExpression == "Happy") {
            retMe[0] = "-Smile";
            retMe[1] = "";
            retMe[2] = "";
        } else if (forFacialExpression == "Irritated" || forFacialExpression == "Annoyed") {
            retMe[0] = "-Sad";
            retMe[1] = "-Mad";
            retMe[2] = "-Mad";
        } else if (forFacialExpression == "Kind") {
            retMe[0] = "-Smile";
            retMe[1] = "-Sad";
            retMe[2] = "-Sad";
        } else if (forFacialExpression == "Mean") {
            retMe[0] = "-Smile";
            retMe[1] = "-Mad";
            retMe[2] = "-Mad";
        } else if (forFacialExpression == "Nervous") {
            retMe[0] = "-Teeth";
            retMe[1] = "-Sad";
            retMe[2] = "-Sad";
        } else if (forFacialExpression == "Pained") {
            retMe[0] = "-Teeth";
            retMe[1] = "-Shut";
            retMe[2] = "-Shut";
        } else if (forFacialExpression == "Peeking") {
            retMe[0] = "-Teeth";
            retMe[1] = "-Shut";
            retMe[2] = "";
            // Lissit show only the right eye (eyeR). Clearing its "-Shut" keeps their single
            // visible eye open when peeking or winking.
            if (race == "Lissit") {
                retMe[1] = "";
            }
        } else if (forFacialExpression == "Sad") {
            retMe[0] = "-Sad";
            retMe[1] = "-Sad";
            retMe[2] = "-Sad";
        } else if (forFacialExpression == "Shocked") {
            retMe[0] = "-Yell";
            retMe[1] = "-Sad";
            retMe[2] = "-Sad";
            retMe[3] = "body2";
        } else if (forFacialExpression == "Sleepy") {
            retMe[0] = "-Sad";
            retMe[1] = "-Shut";
            retMe[2] = "";
        } else if (forFacialExpression == "Wink" || forFacialExpression == "Winking") {
            retMe[0] = "-Smile";
            retMe[1] = "-Shut";
            retMe[2] = "";
            if (race == "Lissit") {
                retMe[1] = "";
            }
        } else if (forFacialExpression == "Yell" || forFacialExpression == "Yelling") {
            retMe[0] = "-Yell";
            retMe[1] = "";
            retMe[2] = "";
            retMe[3] = "body2";
        } else if (forFacialExpression == "Yell Angry" || forFacialExpression == "Yell Mad") {
            retMe[0] = "-Yell";
            retMe[1] = "-Mad";
            retMe[2] = "-Mad";
            retMe[3] = "body2";
        } else if (forFacialExpression == "Agony" || forFacialExpression == "Scared") {
            retMe[0] = "-Yell";
            retMe[1] = "-Shut";
            retMe[2] = "-Shut";
        } else {
            // An empty expression is a normal neutral face. Only a non-empty unknown name is
            // logged, and it also falls back to neutral.
            if (forFacialExpression != "") {
                Logger.Log("no settings found for facial expression: " + forFacialExpression);
            }
        }

        return retMe;
    }

}
