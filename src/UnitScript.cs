/*
 * Drives one unit on the battlefield or in the map editor. It builds the unit's visual from a
 * Resources prefab, which is either a 2D sprite for characters and objects or a 3D model, and it
 * animates walking, hopping, flying and forced moves. It also keeps the unit's palette, tint, sort
 * order, selection icon, talk symbol and point light in step. The parent object hands everything
 * in through passData, which must run before any other call because it finds the parent script,
 * loads the prefab and grabs the Animators the rest of the class uses. moveUnit and dropUnit only
 * fill moveList and its parallel hop, facing and appear lists. Update consumes those lists one
 * waypoint per snap and calls finishMoving after the last one, which reports back to
 * BattlefieldScript, while the mouse callbacks forward hovers and clicks to whichever parent
 * script was found.
 */
using UnityEngine;
using PowerTools;
using System.Collections.Generic;
using System.IO;
using UnityEngine.EventSystems;

public class UnitScript : MonoBehaviour {
	public string unitName, unitCategory;
    public int uniqueID;

    public int unitArmy;
    public string unitColor, spriteSet;
    /// <summary>
    /// True while a non-Rest clip plays; Update checks it only when no waypoints remain and returns
    /// the unit to Rest once clipLength seconds of the state have played.
    /// </summary>
    bool animating = false;
    /// <summary>
    /// currAnim holds the animType string passed to newAnim (for a fallback list like "A/B", the
    /// whole string), and together with facing decides whether newAnim or setFacing needs to reload
    /// a clip.
    /// </summary>
    public string currAnim = "", unitMoveSound = "", defaultSkillAnim = "", facing = "";
    /// <summary>
    /// clipLength is in seconds and stays at 2 until a controller clip matches currAnim;
    /// dodgeClipLength is compared with the hopper's normalizedTime, so 1 means one full play of
    /// the dodge state.
    /// </summary>
    float clipLength = 2f, dodgeClipLength = 1f;
    public GameObject prefabHolder;
    GameObject prefab;
    Material prefabMaterial;
    /// <summary>
    /// Local offset of the sprite inside prefabHolder after loadPrefab; newAnim("Rest") moves the
    /// sprite back to it.
    /// </summary>
    Vector3 prefabSpawnPos;
    bool is3D;
    float swayStrength;
    public Material characterMaterial;
    public GameObject shadowBlob, selectionIcon;
    public StatFXDisplayerScript statFXDisplayer;
    public CanvasGroup talkingCG;
    public bool showTalkingAfterMove, selfLit;
    public GameObject pointLight;
    public ParticleSystem fireSmoke;
    /// <summary>
    /// currTint is the colour last applied; defaultTint is what grayOut(false) restores and never
    /// takes Util.grayedOut, see applyTint.
    /// </summary>
    Color currTint = Color.white, defaultTint = Color.white, blackTint = Color.black;
    SpriteAnim spriteAnim;
    Animator animator, arrow, hopper;
    /// <summary>
    /// Subtracted from each RGB channel once per frame while darkening, so the fade speed depends
    /// on frame rate.
    /// </summary>
    float darkenAmt = 0.1f;
    bool dodging = false;
    Material selectionIconMaterial;
	public Animator selectionSparkAnimator;
    SpriteRenderer spriteRenderer;
    /// <summary>
    /// darkening turns off when the fade ends, but fallenIntoDarkness stays true, which keeps
    /// isDarkening true and status icons hidden.
    /// </summary>
    bool darkening = false, fallenIntoDarkness = false;
    // movement-related stuff
    string moveType;
    /// <summary>
    /// inParabola also moves objects onto the character sort layer in updateSort; impactQueued
    /// marks a move whose last two waypoints are an overshoot and a return.
    /// </summary>
    public bool inParabola = false, moving = false, forcedMove = false, impactQueued = false;
    /// <summary>
    /// Overwritten by moveUnit on each move and by the flying deceleration in Update; dropUnit
    /// keeps whatever value is left.
    /// </summary>
    float moveSpeed = Util.getUnitMoveSpeed();
    bool playWalkAnim = true;
    public bool transitioningWithLiquid;
    /// <summary>
    /// World-unit distances: a waypoint is snapped to once the unit is closer than snapDist, or
    /// closer than snapDistFlying for the last point of a flying move.
    /// </summary>
    float transitionStartTime, transitionSpeed = 3f, snapDist = 0.07f, snapDistFlying = 0.01f;
    public bool submerged = false;
    /// <summary>
    /// World-space waypoints; Update always heads for element 0 and removes it on arrival.
    /// </summary>
    List<Vector3> moveList = new List<Vector3>();
	/// <summary>
	/// hopList, hopDestList and stuffHopList are parallel: elevation change, target Y, and whether
	/// the step came from splitting a long fall or climb (no Hop trigger). They are popped together
	/// with moveList.
	/// </summary>
	List<int> hopList = new List<int>();
    List<float> hopDestList = new List<float>();
    List<bool> stuffHopList = new List<bool>();
    /// <summary>
    /// Facings and visibility flags applied in order as each waypoint is reached.
    /// </summary>
    List<string> facingSeq = new List<string>();
    List<bool> appearList = new List<bool>();
    /// <summary>
    /// The flying final approach speed is decelerationFactor times the remaining distance.
    /// </summary>
    float decelerationFactor = 4, lastDist, fullDist;
    /// <summary>
    /// startPos is where the current move began; resetPos is the world position at passData,
    /// restored by resetLocalPosition.
    /// </summary>
    Vector3 startPos, resetPos;
    bool apparent = true;
    /// <summary>
    /// Handed to battlefieldScript.finishedMoving when the move ends; dropUnit clears it.
    /// </summary>
    public List<string> runScriptsOnMoveComplete = new List<string>();
    public bool immobilizedOnMoveComplete;
    /// <summary>
    /// Board row used for sorting: updateSort gives each row three sortingOrder slots.
    /// </summary>
    public int yCoordinate;
    public bool turnEnded;
    bool hopped = false;
    /// <summary>
    /// spaceSize is the world width of one board space, elevHeightUnit the world height of one
    /// elevation level.
    /// </summary>
    float spaceSize, elevHeightUnit;
    /// <summary>
    /// mousedOver limits the hover callback to once per enter; mousedDown links a left click to the
    /// following OnMouseUp.
    /// </summary>
    bool mousedOver = false, mousedDown = false;
    /// <summary>
    /// passData sets at most one of these: the map editor script is looked up only when the parent
    /// has no BattlefieldScript.
    /// </summary>
    BattlefieldScript battlefieldScript;
    MapEditorScript mapEditorScript;

    /// <summary>
    /// Order matters: loadPrefab fills fireSmoke, arrow, spriteAnim and animator, so showSmoke, the
    /// hopper lookup and the initial newAnim/setFacing all come after it, and hopper must exist
    /// before newAnim touches its triggers.
    /// </summary>
    public void passData(GameObject theParent, float _spaceSize, float _elevHeightUnit, int unitUniqueID, string _unitName, bool _is3D, float _swayStrength, string category, string _spriteSet, string _facing, string _defaultSkillAnim, string ofColor, string _moveType, string _moveSound, bool emitsSmoke) {
        battlefieldScript = theParent.GetComponent<BattlefieldScript>();
        if (battlefieldScript == null)
            mapEditorScript = theParent.GetComponent<MapEditorScript>();
        spaceSize = _spaceSize;
        elevHeightUnit = _elevHeightUnit;
        unitName = _unitName;
        uniqueID = unitUniqueID;
        unitCategory = category;
        spriteSet = _spriteSet;
        facing = _facing;
        defaultSkillAnim = _defaultSkillAnim;
        unitColor = ofColor;
        moveType = _moveType;
        unitMoveSound = _moveSound;
        is3D = _is3D;
        swayStrength = _swayStrength;
        currAnim = "";
        // A 3D unit loads "3DObjs/<spriteSet>"; 2D objects share one generic prefab and get their
        // picture later from loadObjectSprite, and 2D characters share another.
        string loadPrefabPath;
        if (is3D)
            loadPrefabPath = "3DObjs/" + spriteSet;
        else if (unitCategory != "character")
            loadPrefabPath = "Units/_Object" ;
        else
            loadPrefabPath = "Units/_Character";
        // Captured before anything moves the unit, for resetLocalPosition.
        resetPos = transform.position;
        prefabHolder.transform.SetParent(transform);
        prefabHolder.transform.rotation = transform.rotation;
        Logger.Log("  >>>>> unit assigned ID " + uniqueID + ", spriteset " + spriteSet + ", and color " + unitColor + " within UnitScript; unitCategory " + unitCategory + " <<<<<");
        loadPrefab(loadPrefabPath, default(Vector3));
        // The tilt is applied to the holder after the model is parented, so the loaded model tilts
        // with it.
        if (is3D)
            prefabHolder.transform.Rotate(45f, 0f, 0f);
        showSmoke(emitsSmoke);
        // The Animator on prefabHolder moves the whole unit for hops, parabolas, staggers, dodges
        // and idle; ResetTrigger clears any Idle left pending.
        hopper = prefabHolder.GetComponent<Animator>();
        hopper.ResetTrigger("Idle");
        // Units with no facing ("None" or empty) keep the prefab's default pose; otherwise Rest
        // plus a forced setFacing loads the Rest clip for that facing and points the selection
        // arrow.
        if (facing != "None" && facing != "") {
            newAnim("Rest", false, false, "");
            setFacing(facing, true);
        }
    }
    
    /// <summary>
    /// Instantiates the prefab under prefabHolder and sets up materials, palette, animators and
    /// placement. spawnPos is a start point that 2D objects offset and 2D characters replace; it is
    /// written as the world position and the resulting local offset is cached in prefabSpawnPos. If
    /// nothing loads, none of the setup runs and the fields keep their old values.
    /// </summary>
    void loadPrefab(string prefabToLoad, Vector3 spawnPos) {
        prefab = Resources.Load(prefabToLoad) as GameObject;
        // Only characters get this fallback; a missing object or 3D-object prefab leaves prefab
        // null and skips all setup below.
        if (prefab == null && unitCategory == "character") {	// temporary redirect to allow any custom char to fight
            Logger.Log("   " + prefabToLoad + " not found! prefabToLoad changing to Units/FromPlayerRoster");
            prefab = Resources.Load("Units/FromPlayerRoster") as GameObject;
        }
        if (prefab != null) {
            // The asset's own Y rotation is read before instantiation and added back after the
            // copy takes the holder's rotation, together with a 180-degree turn.
            float origYRot = prefab.transform.rotation.eulerAngles.y;
            Logger.Log("   loaded prefab " + prefabToLoad + "; origYRot = " + origYRot);
            prefab = Instantiate(prefab, new Vector3(0f, 0f, 0f), prefab.transform.rotation);
            prefab.transform.SetParent(prefabHolder.transform);
            prefab.transform.rotation = prefabHolder.transform.rotation;
            prefab.transform.Rotate(0f, 180f + origYRot, 0f);
            bool swapOutMaterialOnce = false;
            // Renderer.material returns this instance's own material, so the SetFloat and palette
            // swaps below do not alter the shared asset.
            if (!is3D) {
                prefabMaterial = prefab.GetComponent<Renderer>().material;
                if (unitCategory != "character") {
                    prefabMaterial.SetFloat("_SwayStr", swayStrength);
                    // swapOutMaterialOnce records that this object got the character shader, so
                    // only such objects get the army palette swap further down.
                    if (swayStrength == 0f && PaletteHandler.isValidArmyColor(unitColor)) {
                        prefabMaterial = new Material(characterMaterial);	// make a new material out of the character shader, to preserve other objects that share the same one
                        prefab.GetComponent<Renderer>().material = prefabMaterial;
                        swapOutMaterialOnce = true;
                    }
                }
            }
            // Looked up for every prefab; showSmoke only plays it if one was found.
            fireSmoke = prefab.GetComponentInChildren<ParticleSystem>();
            int armyPaletteNum = PaletteHandler.getArmyPaletteNum(unitColor);
            // Objects have no selection arrow. Characters fetch the SpriteAnim, the body Animator
            // used for clip lengths, the arrow Animator driven by setFacing, and a palette-swapped
            // copy of the arrow material.
            if (unitCategory != "character") {
                selectionIcon.SetActive(false);
            } else {
                spriteAnim = prefab.GetComponent<SpriteAnim>();
                animator = prefab.GetComponent<Animator>();
                arrow = selectionIcon.GetComponent<Animator>();
                selectionIconMaterial = selectionIcon.GetComponent<Renderer>().material;
                selectionIconMaterial = PaletteHandler.paletteSwap(selectionIconMaterial, armyPaletteNum, "clothes");
            }
            if (!is3D) {
                spriteRenderer = prefab.GetComponent<SpriteRenderer>();
                // Replaces the rotation set just above for every 2D prefab.
                prefab.transform.localEulerAngles = new Vector3(-5f, -180f, 0f);
                if (unitCategory != "character") {
                    // Objects sit slightly lower and further along z than spawnPos; characters use
                    // fixed y and z instead.
                    spawnPos.y -= 0.05f;
                    spawnPos.z += 0.15f;
                    // loadObjectSprite needs spriteRenderer, which is why it is fetched first in
                    // this branch.
                    loadObjectSprite(spriteSet);
                    if (swapOutMaterialOnce)
                        prefabMaterial = PaletteHandler.paletteSwap(prefabMaterial, armyPaletteNum, "army");
                } else {
                    prefabMaterial = PaletteHandler.paletteSwap(prefabMaterial, armyPaletteNum, "army");
                    spawnPos.y = 0.05f;
                    spawnPos.z = 0.35f;
                }
            } else {
                // 3D units never show the blob: it is hidden and the reference dropped, which
                // turns later showShadow calls into no-ops.
                showShadow(false);
                shadowBlob = null;
            }
            prefab.transform.position = spawnPos;
            prefabSpawnPos = prefab.transform.localPosition;
            // Applies the row-based sortingOrder from the current yCoordinate; for 3D units
            // updateSort does nothing.
            updateSort();
        }
    }
    
    /// <summary>
    /// shouldShow true makes the unit visible and false hides it; apparent skips the work when the
    /// state already matches. Update feeds this from appearList.
    /// </summary>
    public void disappear(bool shouldShow) {
        if (apparent != shouldShow) {
            prefabHolder.SetActive(shouldShow);
            selectionIcon.GetComponent<Renderer>().enabled = shouldShow;
            apparent = shouldShow;
        }
    }
    
    /// <summary>
    /// Only starts the particle system; passing false does not stop smoke already playing.
    /// </summary>
    void showSmoke(bool shouldShow) {
        if (fireSmoke != null && shouldShow == true)
            fireSmoke.Play();
    }
    
    void showShadow(bool shouldShow) {
        if (shadowBlob != null)
            shadowBlob.SetActive(shouldShow);
    }
    
    void loadObjectSprite(string loadSpriteName) {
        bool customSpriteFound = false;
        if (loadSpriteName.Contains("Custom/")) {
            customSpriteFound = true;
            string theFilename = loadSpriteName.Replace("Custom/", "");
            string loadPath = Util.getCustomContentPath("Custom Campaigns/" + Util.currCampaign) + "/" + "Object Images" + "/" + theFilename + ".png";
            loadPath = loadPath.Replace("\\", "/");	// windows fix
            Logger.Log("searching for custom object graphic at " + loadPath);
            if (File.Exists(loadPath)) {
                byte[] FileData = File.ReadAllBytes(loadPath);
                Sprite currSprite = spriteRenderer.sprite;
                // The current texture size is just a starting size: LoadImage resizes the texture
                // to the PNG, so the rect below uses the loaded width and height.
                Texture2D Tex2D = new Texture2D(currSprite.texture.width, currSprite.texture.height);
                Tex2D.LoadImage(FileData);
                Logger.Log("   found custom sprite! Loaded " + FileData.Length + "-byte image into texture " + Tex2D.width + " wide and " + Tex2D.height + " high; currSprite.pixelsPerUnit = " + currSprite.pixelsPerUnit);
                // Pivot (0.5, 0) anchors the new sprite at its bottom centre.
                spriteRenderer.sprite = Sprite.Create(Tex2D, new Rect(0f, 0f, Tex2D.width, Tex2D.height), new Vector2(0.5f, 0f));
                spriteRenderer.sprite.name = theFilename;
            } else
                Logger.Log("ERROR: file not found!");
        } else {
            // A missing asset assigns null here, which is what triggers the placeholder below.
            spriteRenderer.sprite = Resources.Load<Sprite>("Units/ObjSprites/" + loadSpriteName);
            if (spriteRenderer.sprite != null)
                Logger.Log("   found non-custom sprite! Loaded texture with pivot of " + spriteRenderer.sprite.pivot + " and pixelsPerUnit of " + spriteRenderer.sprite.pixelsPerUnit);
        }
		if (spriteRenderer.sprite == null) {
			Logger.Log("ERROR: could not find sprite " + loadSpriteName + "! loading Placeholder instead.");
			spriteRenderer.sprite = Resources.Load<Sprite>("Units/ObjSprites/_NotFound");
		} else {
			if (customSpriteFound)
				Logger.Log("   custom newSprite = " + spriteRenderer.sprite);
			Logger.Log("   newSprite rect at x " + spriteRenderer.sprite.textureRect.x + ", y " + spriteRenderer.sprite.textureRect.y);
		}
    }

    /// <summary>
    /// Checks the same sources loadObjectSprite and loadPrefab use without loading into the
    /// renderer: 3D looks in Resources 3DObjs, custom 2D checks the PNG on disk, other 2D looks in
    /// Resources Units/ObjSprites. The Custom/ prefix is stripped only on this local copy.
    /// </summary>
    bool doesObjSpriteExist (string newSpriteSet) {
        bool exists = false, usingCustomSprite = false;
		string loadPath = "Units/Object Images";
        if (newSpriteSet.Contains("Custom/")) {
            newSpriteSet = newSpriteSet.Replace("Custom/", "");
            usingCustomSprite = true;
        }
		if (is3D) {
			loadPath = "3DObjs";
			if (Resources.Load(loadPath + "/" + newSpriteSet) != null)
				exists = true;
			Logger.Log("   new object path = " + loadPath + "/" + newSpriteSet + " exists = " + exists);
		} else if (usingCustomSprite) {
			loadPath = "Object Images";
            string filePath = Util.getCustomContentPath("Custom Campaigns/" + Util.currCampaign) + "/" + loadPath + "/" + newSpriteSet + ".png";
            filePath = filePath.Replace("\\", "/");	// windows fix
            Logger.Log("searching for custom object graphic at " + filePath);
            if (File.Exists(filePath))
                exists = true;
		} else {
			loadPath = "Units/ObjSprites";
			if (Resources.Load(loadPath + "/" + newSpriteSet) != null)
				exists = true;
		}
		return exists;
	}
	
    /// <summary>
    /// setSprite false changes the picture without touching spriteSet, which setOpen relies on to
    /// get back to the closed picture. Characters ignore newSpriteSet and just reload Rest with
    /// newFacing forced, so a changed spriteSet takes effect through loadAnimationClip. Objects
    /// change only when the new sprite exists.
    /// </summary>
    public void changeSprite (string newSpriteSet, bool setSprite) {
        Logger.Log("running changeSprite() " + newSpriteSet + " within UnitScript");
        if (setSprite)
            spriteSet = newSpriteSet;
        if (unitCategory == "character") {
            newAnim("Rest", true, false, "");
            return;
        }
        if (doesObjSpriteExist(newSpriteSet)) {
            if (is3D) {
				// The 3D model is rebuilt from scratch and then placed at the world origin.
				Destroy(prefab);
				loadPrefab("3DObjs/" + newSpriteSet, default(Vector3));
                prefab.transform.position = new Vector3(0f, 0f, 0f);
            } else {
                loadObjectSprite(newSpriteSet);
            }
        }
    }

    /// <summary>
    /// Flips the "Used" marker: "&lt;name&gt;" becomes "&lt;name&gt;Used" and back, and Replace
    /// removes every occurrence. 3D units are left unchanged.
    /// </summary>
    public void toggleUsed() {
        Logger.Log("running toggleUsed() within UnitScript");
        string newSpriteSet = "";
        if (spriteSet.Contains("Used")) {
            newSpriteSet = spriteSet.Replace("Used", "");
        } else {
            newSpriteSet = spriteSet + "Used";
        }
		if (!is3D) {
        	Logger.Log("    new spriteSet = " + newSpriteSet);
        	changeSprite(newSpriteSet, true);
        }
    }
	
    /// <summary>
    /// Opening shows the defaultSkillAnim picture and closing reshows spriteSet; because
    /// changeSprite gets setSprite false, spriteSet keeps the closed name throughout.
    /// </summary>
    public void setOpen(bool open) {
        Logger.Log("running toggleOpen() within UnitScript; open = " + open + "; spriteSet = " + spriteSet + "; defaultSkillAnim = " + defaultSkillAnim);
        string newSpriteSet = spriteSet;
        if (open) {
            newSpriteSet = defaultSkillAnim;
        }
        Logger.Log("    new spriteSet = " + newSpriteSet);
		changeSprite(newSpriteSet, false);
		if (is3D)
			prefab.transform.localPosition = new Vector3(0f, 0f, 0f);
    }

    /// <summary>
    /// While moving, the symbol is deferred through showTalkingAfterMove instead of shown; hiding
    /// can optionally cancel that deferral too.
    /// </summary>
    public void talking(bool isTalking, bool clearTalkingAfterMove) {
        if (isTalking || talkingCG.alpha > 0f)
            Logger.Log("running talking() in " + unitName + " UnitScript; isTalking = " + isTalking);
        if (isTalking) {
            if (moving == false)
                talkingCG.alpha = 1f;
            else
                showTalkingAfterMove = true;
        } else {
            talkingCG.alpha = 0f;
            if (clearTalkingAfterMove)
                showTalkingAfterMove = false;
        }
    }
    
    /// <summary>
    /// Only 2D characters are repainted, which needs both materials that loadPrefab sets for them;
    /// other units only store unitColor.
    /// </summary>
    public void changeColor(string toColor) {
        Logger.Log("running changeColor() " + toColor + " within " + unitName + " UnitScript");
        unitColor = toColor;
        if (!is3D && unitCategory == "character") {
            int armyPaletteNum = PaletteHandler.getArmyPaletteNum(unitColor);
            Logger.Log("   new palette index: " + armyPaletteNum);
            selectionIconMaterial = PaletteHandler.paletteSwap(selectionIconMaterial, armyPaletteNum, "clothes");
            prefabMaterial = PaletteHandler.paletteSwap(prefabMaterial, armyPaletteNum, "army");
        }
    }
    
    /// <summary>
    /// Starts the per-frame fade in Update; fallenIntoDarkness is never cleared in this class.
    /// </summary>
    public void darken() {
        darkening = true;
        fallenIntoDarkness = true;
    }
    
    public bool isDarkening() {
        return fallenIntoDarkness;
    }
    
    /// <summary>
    /// Tints the sprite's colour, not the material; prefabMaterial only serves as a check that a 2D
    /// prefab loaded. Util.grayedOut is kept out of defaultTint so grayOut(false) can undo it, but
    /// any other colour, including each darkening step, becomes the new default.
    /// </summary>
    public void applyTint(Color newColor) {
        if (!is3D && prefabMaterial != null) {
            if (newColor != Util.grayedOut)
                defaultTint = newColor;
            prefab.GetComponent<SpriteRenderer>().color = newColor;
            currTint = newColor;
        }
    }
    
    /// <summary>
    /// lightValues holds [0] size, [1] intensity and [2..4] RGB, and with at least seven entries
    /// [5] z and [6] x. Example: [5]=0.2 and [6]=0.1 give (0.1, 0.3, 0.2), since y is 0.4 minus
    /// half of [5]. Exactly six entries use the default position, and fewer than five do nothing,
    /// not even turning the light off.
    /// </summary>
    public void selfLight(List<float> lightValues, string animType) {
        if (lightValues.Count > 4) {
            pointLight.SetActive(true);
            selfLit = true;
            LightInfo newLight = new LightInfo();
            newLight.type = "Point Light";
            newLight.coords = new List<int>() { 0, 0 };
            newLight.size = lightValues[0];
            newLight.intensity = lightValues[1];
            newLight.A = 1f;
            newLight.R = lightValues[2];
            newLight.G = lightValues[3];
            newLight.B = lightValues[4];
            Logger.Log("running selfLight() in UnitScript for  " + unitName + ", ID " + uniqueID + "; newLight.intensity = " + newLight.intensity + "; newLight.R = " + newLight.R + "; newLight.G = " + newLight.G + "; newLight.B = " + newLight.B);
            if (animType != null)
                newLight.animType = animType;
            if (lightValues.Count > 6) {
                Vector3 origPos = pointLight.transform.position;
                origPos.z = lightValues[5];
                origPos.y = 0.4f;
                origPos.y -= 0.5f * lightValues[5];
                origPos.x = lightValues[6];
                pointLight.transform.position = origPos;
            } else
                pointLight.transform.position = new Vector3(0f, 0.4f, 0.2f);

            pointLight.GetComponent<PointLightScript>().passData(newLight, false);
        }
    }

    /// <summary>
    /// A unit fading into darkness shows no status icons, whatever sfx holds.
    /// </summary>
    public void showStatusEffects(List<StatusEffect> sfx) {
        Logger.Log("running showStatusEffects() in UnitScript for  " + unitName + ", ID " + uniqueID);
        if (fallenIntoDarkness)
            statFXDisplayer.showStatusEffects(null);
        else
            statFXDisplayer.showStatusEffects(sfx);
    }

    public void recalculateAndUpdateSort() {
        recalculateYCoord();
        updateSort();
    }

    /// <summary>
    /// While moving, the row comes from world z: z = -2.5 with spaceSize 1 gives -CeilToInt(-2.5) =
    /// 2. At rest it asks battlefieldScript and keeps the old row if no coordinates come back.
    /// </summary>
    void recalculateYCoord() {
        if (moving)
            yCoordinate = (-1) * Mathf.CeilToInt(transform.position.z / spaceSize);
        else {
            List<int> coords = battlefieldScript.getUnitCoords(uniqueID);
            if (coords.Count > 0)
                yCoordinate = coords[0];
        }
    }

    /// <summary>
    /// sortingOrder = row * 3 + layer, with bridges at 0, objects at 1 (2 in a parabola) and all
    /// else at 2, so a row always draws over the whole row before it. Example: row 4 gives a bridge
    /// 12, an object 13 and a character 14, whose selection icon gets 12.
    /// </summary>
    public void updateSort() {
        if (!is3D) {
            int getSortLayer = 2;
            if (unitCategory == "object") {
                if (!inParabola)
                    getSortLayer = 1;
            } else if (unitCategory == "bridge")
                getSortLayer = 0;
            spriteRenderer.sortingOrder = yCoordinate * 3 + getSortLayer;
            if (selectionIcon.activeSelf)
                selectionIcon.GetComponent<SpriteRenderer>().sortingOrder = spriteRenderer.sortingOrder - 2;
        }
    }

    /// <summary>
    /// turnEnded is set for 3D units too, though only 2D units change tint.
    /// </summary>
    public void grayOut(bool isGrayedOut) {
        turnEnded = isGrayedOut;
        if (!is3D) {
            if (isGrayedOut)
                applyTint(Util.grayedOut);
            else
                applyTint(defaultTint);
        }
    }

    /// <summary>
    /// Unity calls this each frame while the pointer is over the collider, and nothing happens
    /// while moving. The hover callback fires once until OnMouseExit resets mousedOver and is
    /// suppressed over UI. A right click is forwarded without the UI check, while a left click is
    /// forwarded only off UI and, in battle, arms mousedDown for OnMouseUp.
    /// </summary>
    void OnMouseOver() {
        if (moving == false) {
            if (mousedOver == false && EventSystem.current.IsPointerOverGameObject() == false) {
                if (battlefieldScript != null)
                    battlefieldScript.mouseOverUnit(uniqueID, null);
                else if (mapEditorScript != null)
                    mapEditorScript.mouseOverUnit(uniqueID);
                mousedOver = true;
            }
            if (Input.GetMouseButtonDown(1)) {
                if (battlefieldScript != null)
                    battlefieldScript.rightClickUnit(uniqueID, unitCategory);
                else if (mapEditorScript != null)
                    mapEditorScript.rightClickUnit(uniqueID, unitCategory);
            } else if (Input.GetMouseButtonDown(0) && EventSystem.current.IsPointerOverGameObject() == false) {
                if (battlefieldScript != null) {
                    Logger.Log("Mouse clicked on unit " + uniqueID);
                    battlefieldScript.clickedUnit(uniqueID);
                    mousedDown = true;
                } else if (mapEditorScript != null) {
                    mapEditorScript.clickedUnit(uniqueID);
                }
            }
        }
    }

    /// <summary>
    /// mousedDown is only set when battlefieldScript exists, so this runs only in battle: the click
    /// is released and the unit selected on button-up.
    /// </summary>
    void OnMouseUp() {
        if (mousedDown) {
            battlefieldScript.releasedClickFromUnit();
            showSelection();
            mousedDown = false;
        }
    }

    /// <summary>
    /// Clears hover feedback and both flags, so re-entering fires the hover callback again and
    /// dragging off the unit cancels the pending selection.
    /// </summary>
    void OnMouseExit() {
        if (battlefieldScript != null) {
            battlefieldScript.mouseOffUnit();
            battlefieldScript.clearReticles();
            battlefieldScript.clearTooltips();
            battlefieldScript.clearTileBelowUnit(uniqueID);
            battlefieldScript.removeStaticHealthBars();
        } else if (mapEditorScript != null) {
            mapEditorScript.clearTooltips();
        }
        mousedOver = false;
        mousedDown = false;
    }

    /// <summary>
    /// Tooltips are cleared before selectNewUnit runs with all four flags false.
    /// </summary>
    void showSelection() {
        Logger.Log("running showSelection() in unit " + uniqueID + ", player " + unitArmy + "'s " + unitName);
        if (battlefieldScript != null) {
            battlefieldScript.clearTooltips();
            battlefieldScript.selectNewUnit(uniqueID, false, false, false, false);
        }
    }

    /// <summary>
    /// Uses selectionIconMaterial, which loadPrefab sets only for characters. Setting one spark
    /// trigger while resetting the opposite keeps a stale trigger from firing afterwards.
    /// </summary>
    public void showSelectionAnim () {
        Logger.Log("   running showSelectionAnim() in unit " + uniqueID + "'s UnitScript");
        selectionIconMaterial.SetFloat("_GlowLevel", 2.5f);
		selectionSparkAnimator.SetTrigger("Show Spark");
		selectionSparkAnimator.ResetTrigger("Hide Spark");
    }

    public void clearSelectionAnim () {
        Logger.Log("running clearSelectionAnim() in unit " + uniqueID + "'s UnitScript");
        selectionIconMaterial.SetFloat("_GlowLevel", 1f);
		selectionSparkAnimator.SetTrigger("Hide Spark");
		selectionSparkAnimator.ResetTrigger("Show Spark");
    }
    
    /// <summary>
    /// spacesCovered selects the hopper trigger, so 2 fires "Parabola2"; resetting first keeps
    /// repeat calls from stacking. inParabola stays set until finishMoving.
    /// </summary>
    public void parabola(int spacesCovered) {
        inParabola = true;
        hopper.ResetTrigger("Parabola" + spacesCovered);
        hopper.SetTrigger("Parabola" + spacesCovered);
        showShadow(false);
    }
    
    public void hitStaggerAnim(string staggerDirection) {
        hopper.ResetTrigger("HitStagger" + staggerDirection);
        hopper.SetTrigger("HitStagger" + staggerDirection);
    }
	
    /// <summary>
    /// While dodging, newAnim("Rest") does not set Idle, so the dodge is not cut short; Update
    /// clears the flag after one full play of the hopper state.
    /// </summary>
    public void dodgeAnim(string dodgeDirection) {
        hopper.ResetTrigger("Dodge" + dodgeDirection);
        hopper.SetTrigger("Dodge" + dodgeDirection);
        dodging = true;
    }

    /// <summary>
    /// Loads "Units/Anims/&lt;spriteSet&gt;-&lt;animName&gt;", where newAnim passes a clip name,
    /// "_" and facing; the result is null when the asset is missing.
    /// </summary>
    AnimationClip loadAnimationClip(string animName) {
        return Resources.Load("Units/Anims/" + spriteSet + "-" + animName) as AnimationClip;
    }

    /// <summary>
    /// Plays a character clip on the SpriteAnim, reloading only when animType or facing changed or
    /// newFacing forces it; objects and units without a SpriteAnim are skipped. A "/" in animType
    /// lists fallbacks, and skill animations also fall back to dependsUpon, then defaultSkillAnim.
    /// </summary>
    public void newAnim(string animType, bool newFacing, bool isSkillAnim, string dependsUpon = "") {
        if (isSkillAnim)
            Logger.Log("running newAnim() in unit " + uniqueID + " UnitScript; animType = " + animType + ", facing = " + facing + ", isSkillAnim = " + isSkillAnim);
        if (unitCategory != "object") {
            string currFacing = currAnim + "_" + facing;
            if (animType + "_" + facing != currFacing || newFacing) {
				if (spriteAnim != null) {
                    float stepSpeed = 1f;
                    hopper.ResetTrigger("Idle");
                    List<string> orderedClips = new List<string> { animType };
                    // Walk clips play 1.4 times faster than the others.
                    if (animType == "Walk")
                        stepSpeed = 1.4f;
                    else if (animType == "Rest") {
						if (dodging == false)
                        	hopper.SetTrigger("Idle");
                        // Rest also puts the sprite back at its spawn offset inside the holder.
                        prefab.transform.localPosition = prefabSpawnPos;
                    } else if (animType.Contains("/"))
                        orderedClips = Util.splitString(animType, '/');
                    if (isSkillAnim) {
                        if (dependsUpon != "")
                            orderedClips.Add(dependsUpon);
                        orderedClips.Add(defaultSkillAnim);
                    }
                    AnimationClip newClip = null;
                    // First hit wins: for "A/B" with facing F, A_F is tried, then B_F only if A_F
                    // was null; the break fires on the next pass once a clip is held.
                    for (int i = 0; i < orderedClips.Count; i++) {
                        if (newClip == null)
                            newClip = loadAnimationClip(orderedClips[i] + "_" + facing);
                        else {
                            Logger.Log("  successfully loaded animation clip " + orderedClips[i]);
                            break;
                        }
                    }
                    if (newClip != null) {
                        spriteAnim.Play(newClip, stepSpeed);
                        currAnim = animType;
                        // clipLength keeps its previous value when the controller has no clip with
                        // this exact name; Update compares it with the seconds the state has played
                        // to fall back to Rest.
                        foreach (AnimationClip clip in animator.runtimeAnimatorController.animationClips)
                            if (clip.name == currAnim) {
                                clipLength = clip.length;
                                break;
                            }
                        // Any non-Rest clip lets Update return the unit to Rest when the clip
                        // ends.
                        if (currAnim != "Rest")
                            animating = true;
                        else
                            animating = false;
                    } else
                        Logger.Log("     ERROR: tried " + orderedClips.Count + " animations, but newClip is null! sticking with existing animation.");
                }
            }
        }
    }
    
    /// <summary>
    /// Turns a path into waypoints and starts the move, leaving the motion itself to Update. Each
    /// movesSeq entry gives a row/column step through Util.getValFromMove, and each elevShift gives
    /// a change in levels. movesSeq, _facingSeq and _appearList are used directly, so the inserts
    /// and removals here show up in the caller's lists; only _elevShifts is cloned.
    /// </summary>
    public void moveUnit(List<string> movesSeq, List<int> _elevShifts, List<string> _facingSeq, int posOnStartSpace, int posOnDestSpace, string moveMethod, List<string> runOnMoveComplete, bool heldOnMoveComplete, bool forcedMovement, bool playWalkAnimation, List<int> overshootMove, List<bool> _appearList = null, bool useUnitMoveSpeed=false) {
        Logger.Log("running moveUnit() in UnitScript; unit " + uniqueID + ", " + unitName + "; moveMethod = " + moveMethod + ", movesSeq.Count = " + movesSeq.Count);
        // forcedMovement also picks the fixed fast speed below unless useUnitMoveSpeed is set, and
        // decides which kind of elevation splitting applies.
        forcedMove = forcedMovement;
        playWalkAnim = playWalkAnimation;
        runScriptsOnMoveComplete = runOnMoveComplete;
        immobilizedOnMoveComplete = heldOnMoveComplete;
        impactQueued = false;
        hopper.ResetTrigger("Hop");
        hopped = false;
        hopper.speed = 1f;
        startPos = transform.position;
        float destX = startPos.x, destY = startPos.y, destZ = startPos.z;
        // A visible talk symbol is hidden for the move and flagged through showTalkingAfterMove to
        // come back.
        if (talkingCG.alpha == 1f) {
            showTalkingAfterMove = true;
            Logger.Log("   currently showing talk symbol! setting showTalkingAfterMove to " + showTalkingAfterMove);
        }
        // SET MOVESPEED BASED ON UNIT SPEED (0-3)
        if (!forcedMove || useUnitMoveSpeed)
            moveSpeed = Util.getUnitMoveSpeed();
        else
            moveSpeed = 1f * Util.moveSpeedCoeff;      // normal, forced move = very fast
        talkingCG.alpha = 0f;
        // CLONE THIS ELEVATION-SHIFTS LIST LEST ITS ENTRIES BE REMOVED DURING FORCED MOVEMENT CHECK
        List<int> elevShifts = Util.cloneIntList(_elevShifts);
        // One false per elevation step, turned true only for steps created by the splitting below.
        stuffHopList = new List<bool>();
        for (int i = elevShifts.Count - 1; i >= 0; i--)
            stuffHopList.Add(false);
        // BREAK UP LONG FALL INTO SERIES OF STEPS
        if (forcedMove) {
            if (moveMethod != "Flying" && moveMethod != "Parabolic") {
                for (int i = (elevShifts.Count - 1); i >= 0; i--) {
                    if (elevShifts[i] < (-1)) {
                        Logger.Log("   long fall detected at elevShifts[" + i + "]: " + elevShifts[i] + " elevation. Breaking up into steps...");
                        // Shifts beyond the end of movesSeq are not split.
                        if (i < movesSeq.Count) {
                            int elevShift = elevShifts[i];
                            movesSeq.Insert(i + 1, "None");
                            elevShifts[i] = -1;
                            elevShifts.Insert(i + 1, elevShift + 1);
                            stuffHopList[i] = true;
                            stuffHopList.Insert(i + 1, true);
                        }
                    }
                }
            }
        } else {
            // Voluntary flying splits a climb of more than one level the other way round, with the
            // extra "None" step placed before the move. Example: a single shift of 3 becomes [2,
            // 1], with "None" ahead of the original move.
            if (moveMethod == "Flying") {
                for (int i = (elevShifts.Count - 1); i >= 0; i--) {
                    if (elevShifts[i] > 1) {
                        Logger.Log("   steep ascent detected at elevShifts[" + i + "]: " + elevShifts[i] + " elevation. Breaking up into steps...");
                        if (i < movesSeq.Count) {
                            int elevShift = elevShifts[i];
                            movesSeq.Insert(i, "None");
                            elevShifts[i] = 1;
                            elevShifts.Insert(i, elevShift - 1);
                            stuffHopList[i] = true;
                            stuffHopList.Insert(i, true);
                        }
                    }
                }
            }
        }
        // CALCULATE OUT DESTINATION LOCATIONS ALONG MOVE
        for (int i = 0; i < movesSeq.Count; i++) {
            // moveVal[1] steps along +x and moveVal[0] along -z, one spaceSize per unit.
            List<int> moveVal = Util.getValFromMove(movesSeq[i]);
            destX += moveVal[1] * spaceSize;
            destZ += moveVal[0] * spaceSize * (-1f);
            if (moveMethod == "Flying") { // no hopping while flying!
                // Height changes with each flying waypoint, and every waypoint except the last is
                // lifted 0.5 extra.
                destY += elevShifts[i] * elevHeightUnit;
                float actualDestY = destY;
                if (i < movesSeq.Count - 1)
                    actualDestY += 0.5f;
                Vector3 tempMove = new Vector3(destX, actualDestY, destZ);
                moveList.Add(tempMove);
                showShadow(false);
            } else {    // (not flying, but elevation levels still exist in path)
                if (i < elevShifts.Count) {
                    // Ground moves put the waypoint at the old height and queue the elevation in
                    // hopList and hopDestList; Update retargets the waypoint to that height when
                    // the unit gets within 0.7 of it.
                    if (moveMethod != "Parabolic") {
                        Vector3 tempMove = new Vector3(destX, destY, destZ);
                        moveList.Add(tempMove);
                        destY += elevShifts[i] * elevHeightUnit;
                        hopList.Add(elevShifts[i]);
                        hopDestList.Add(destY);
                    } else {    // parabolic moves are always linear
                        Vector3 tempMove = new Vector3(destX, destY, destZ);
                        moveList.Add(tempMove);
                        showShadow(false);
                    }
                } else {
                    // With fewer elevShifts than moves, a parabolic move adds only the last
                    // waypoint, raised by elevShifts[0]; ground moves add no waypoint for these
                    // steps.
                    if (moveMethod == "Parabolic" && i == movesSeq.Count - 1) {
                        destY += elevShifts[0] * elevHeightUnit;
                        Vector3 tempMove = new Vector3(destX, destY, destZ);
                        moveList.Add(tempMove);
                        showShadow(false);
                    }
                }
            }
        }
        if (overshootMove != null) {	// for inter-character impact overshoot animations
            // Example: overshootMove [0, 1] with spaceSize 1 adds a point half a space past the
            // end in +x, then the end point again; Update processes the damage queue at the
            // overshoot point.
            float newDestX = destX + overshootMove[1] * spaceSize*0.5f;
            float newDestZ = destZ + overshootMove[0] * spaceSize*(-1f)*0.5f;
            Vector3 tempMove = new Vector3(newDestX, destY, newDestZ);
            moveList.Add(tempMove);
            float newDestX2 = destX;
            float newDestZ2 = destZ;
            Vector3 tempMove2 = new Vector3(newDestX2, destY, newDestZ2);
            moveList.Add(tempMove2);
            impactQueued = true;
        }
        // SET FACINGSEQ (ORIENTATIONS) LIST COPY
        facingSeq = _facingSeq;
        // The first facing applies at once; each later one applies as a waypoint is reached.
        if (facingSeq.Count > 0) {
            setFacing(facingSeq[0], false);
            facingSeq.RemoveAt(0);
        } else
            Logger.Log("ERROR: facingSeq.Count = " + facingSeq.Count);
        // SET APPEARLIST (VISIBLE OR NOT)
        appearList = _appearList;
        // The first visibility entry is dropped without being applied; later entries line up with
        // waypoints in Update.
        if (appearList != null && appearList.Count > 0)
            appearList.RemoveAt(0);
        // The looping move sound starts only together with the walk animation; finishMoving stops
        // it.
        if (playWalkAnim) {
            newAnim("Walk", false, false, "");
            if (SoundManager.player != null) {
                SoundManager.player.playLoop(unitMoveSound, null, true);
            }
        }
        // fullDist is measured straight to the last waypoint. If no waypoints were produced,
        // moving is left unchanged and this move never reaches finishMoving.
        if (moveList.Count > 0) {
            moving = true;
            fullDist = Vector3.Distance(startPos, moveList[moveList.Count - 1]);
            Logger.Log("   total distance to move is " + fullDist + "; moving = " + moving);
        } else
            Logger.Log("   moveList.Count = " + moveList.Count + "; moving = " + moving);
    }

    /// <summary>
    /// submerged guards both directions, so repeated entries or exits move the unit only once.
    /// </summary>
    public void enteringLiquid() {
        if (!submerged) {
            Logger.Log("running enteringLiquid() in UnitScript; unit " + uniqueID + ", " + unitName);
            dropUnit(-1);    // go down 1 elevation
            submerged = true;
        }
    }

    public void exitingLiquid() {
        if (submerged) {
            Logger.Log("running exitingLiquid() in UnitScript; unit " + uniqueID + ", " + unitName);
            dropUnit(1);    // go up 1 elevation
            submerged = false;
        }
    }

    /// <summary>
    /// Queues one vertical waypoint elevLevels levels away, so -1 drops by one elevHeightUnit, as a
    /// forced move with no walk animation or completion scripts. moveSpeed is not reset, so the
    /// drop runs at whatever speed the last move left.
    /// </summary>
    public void dropUnit(int elevLevels) {
        forcedMove = true;
        playWalkAnim = false;
        runScriptsOnMoveComplete = new List<string>();
        immobilizedOnMoveComplete = false;
        startPos = transform.position;
        float destX = startPos.x, destY = startPos.y, destZ = startPos.z;
        float actualDestY = destY + (elevLevels * elevHeightUnit);
        Logger.Log("running dropUnit() in UnitScript; elevLevels = " + elevLevels + "; destY = " + actualDestY);
        Vector3 tempMove = new Vector3(destX, actualDestY, destZ);
        moveList.Add(tempMove);
        Logger.Log("   moving from startPos " + startPos.ToString() + " to moveDest " + tempMove.ToString());
        moving = true;
        fullDist = Vector3.Distance(startPos, moveList[moveList.Count - 1]);
    }
    
    /// <summary>
    /// Only characters turn. The test reduces to newFacing differing from facing, and forceFacing
    /// bypasses it; the arrow's old trigger is reset before the new one is set, and newAnim is
    /// forced to reload the current animation for the new facing.
    /// </summary>
    public void setFacing(string newFacing, bool forceFacing) {
        if (unitCategory == "character") {
            string currFacing = currAnim + "_" + facing;
            if (currAnim + "_" + newFacing != currFacing || forceFacing) {
                arrow.ResetTrigger(facing);
                arrow.SetTrigger(newFacing);
                facing = newFacing;
                newAnim(currAnim, true, false, "");
            }
        }
    }

    /// <summary>
    /// Stops the walk cycle and sound, clears moving and inParabola while keeping the latter for
    /// the report, and takes the final row from the parent script. It then re-sorts and shows the
    /// shadow. moving is already false by the time the battlefield is told.
    /// </summary>
    public void finishMoving() {
        if (currAnim == "Walk")
            newAnim("Rest", false, false, "");
        if (SoundManager.player != null && unitMoveSound != "") {
            SoundManager.player.stopLoop(unitMoveSound, true);
        }
        bool wasInParabola = inParabola;
        moving = false;
        inParabola = false;
        List<int> coords = null;
		if (battlefieldScript != null)
        	coords = battlefieldScript.getUnitCoords(uniqueID);
		if (mapEditorScript != null)
        	coords = mapEditorScript.getUnitCoords(uniqueID);
        if (coords != null) {
            yCoordinate = coords[0];
        }
        updateSort();
        showShadow(true);
        // battlefieldScript is told the move ended only when it exists, like the coordinate lookup above.
        if (battlefieldScript != null)
            battlefieldScript.finishedMoving(uniqueID, facing, runScriptsOnMoveComplete, immobilizedOnMoveComplete, forcedMove, true, wasInParabola);
    }

    /// <summary>
    /// Clears the deferral flag first; talking then shows the symbol if the unit has stopped
    /// moving, or defers it again.
    /// </summary>
    public void restoreTalkSymbol() {
        showTalkingAfterMove = false;
        talking(true, false);
    }
    
    /// <summary>
    /// Restores the world position captured in passData.
    /// </summary>
    public void resetLocalPosition() {
        transform.position = resetPos;
    }
    
    /// <summary>
    /// Each frame moves toward moveList[0] at moveSpeed in world space, snapping and popping that
    /// waypoint when it is close or overshot, and runs finishMoving after the last one. With no
    /// waypoints left, it watches for the current clip to end. The dodge and darkness checks run
    /// every frame regardless.
    /// </summary>
    void Update() {
        if (moveList.Count > 0) {
            Vector3 direction = moveList[0] - transform.position;
            direction.Normalize();
            // base movement
            float dist = Vector3.Distance(transform.position, moveList[0]);
            // Any z change can carry the unit across rows, so the battlefield re-sorts on every
            // such frame.
            if (transform.position.z != moveList[0].z && battlefieldScript != null)
                battlefieldScript.resortUnits();
            float savedLastDist = dist;
            // For a pending nonzero elevation step on foot, the current waypoint is retargeted to
            // the hop height once the unit is within 0.7 of it. The Hop animation fires unless the
            // step came from splitting, and the shadow stays hidden until the waypoint is reached.
            if (hopList.Count > 0 && !inParabola && !hopped && (hopList[0] > 0 || hopList[0] < 0)) {
                if (dist < 0.7f) {
                    float setPosX = moveList[0].x;
                    float setPosY = hopDestList[0];
                    float setPosZ = moveList[0].z;
                    moveList[0] = new Vector3(setPosX, setPosY, setPosZ);
                    direction = moveList[0] - transform.position;
                    direction.Normalize();
                    dist = Vector3.Distance(transform.position, moveList[0]);
                    if(!stuffHopList[0]) {
                        Logger.Log("   hopping!");
                        hopper.SetTrigger("Hop");
                    }
                    showShadow(false);
                    hopped = true;
                }
            }
            // The shadow returns on ground steps; this compares moveType from passData, not the
            // moveMethod given to moveUnit.
            if (!hopped)
                if (moveType != "Flying" && moveType != "Parabola")
                    showShadow(true);
            // Example: on the last flying waypoint at dist 0.1, speed becomes 4 * 0.1 = 0.4 and
            // keeps shrinking as the unit closes in; the lowered speed is left in place
            // afterwards.
            if (moveList.Count == 1 && moveType == "Flying" && playWalkAnim && dist < 0.15f) {
                moveSpeed = decelerationFactor * dist;
            }
            savedLastDist = dist;
            // World-space Translate keeps the unit's own rotation from bending the path.
            transform.Translate(direction.x * moveSpeed * Time.deltaTime, direction.y * moveSpeed * Time.deltaTime, direction.z * moveSpeed * Time.deltaTime, Space.World);
                dist = Vector3.Distance(transform.position, moveList[0]);
            if (moveList.Count > 1) {
                // Intermediate waypoints snap when within snapDist, when the step left the unit
                // farther away than before, or at move speed level 3, where each intermediate
                // waypoint takes a single frame.
                if (dist < snapDist || dist > savedLastDist || Util.moveSpeedLvl == 3) {
                        transform.position = moveList[0];
                        moveList.RemoveAt(0);
                        if (facingSeq.Count > 0) {
                          setFacing(facingSeq[0], false);
                          facingSeq.RemoveAt(0);
                        }
                        if (appearList != null && appearList.Count > 0) {
                          disappear(appearList[0]);
                          appearList.RemoveAt(0);
                        }
                    if (hopList.Count > 0) {
                        hopList.RemoveAt(0);
                        hopDestList.RemoveAt(0);
                        stuffHopList.RemoveAt(0);
                        hopper.ResetTrigger("Hop");
                    }
                    hopped = false;
                    // With an overshoot queued, one remaining waypoint means the unit has just
                    // reached the overshoot point, so damage is processed before the return leg.
                    if (impactQueued && moveList.Count == 1) {
                        Logger.Log("reached apex of inter-character impact 'overshoot'; process damage queue immediately");
                        battlefieldScript.processDamageQueue();
                    }
                }
            } else {
                // The last waypoint of a flying move snaps at the tighter snapDistFlying; the
                // speed-level-3 shortcut does not apply to any last waypoint.
                if (moveType == "Flying" && (dist < snapDistFlying || dist > savedLastDist)) {
                        transform.position = moveList[0];
                        moveList.RemoveAt(0);
                        if (hopList.Count > 0) {
                            hopList.RemoveAt(0);
                            hopDestList.RemoveAt(0);
                            stuffHopList.RemoveAt(0);
                            hopper.ResetTrigger("Hop");
                        }
                        finishMoving();
                } else if (dist < snapDist || dist > savedLastDist) {   // (over)reached end of this move
                    Logger.Log("   reaching destination space! setting transform position to " + moveList[0].ToString());
                    transform.position = moveList[0];
                    moveList.RemoveAt(0);
                    if (hopList.Count > 0) {
                        hopList.RemoveAt(0);
                        hopDestList.RemoveAt(0);
                        stuffHopList.RemoveAt(0);
                        hopper.ResetTrigger("Hop");
                    }
                    finishMoving();
                }
            }
                    lastDist = dist;
        } else if (animating) {
            // normalizedTime counts loops of the state, so it is scaled by the state length before
            // it is compared with a clip length in seconds.
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime * animator.GetCurrentAnimatorStateInfo(0).length >= clipLength)
                newAnim("Rest", false, false, "");
        }
        // dodgeClipLength 1 means one full play of the hopper's current state.
        if (dodging) {
            if (hopper.GetCurrentAnimatorStateInfo(0).normalizedTime >= dodgeClipLength)
                dodging = false;
        }
        // Example from white: each frame removes 0.1 per channel, so after about ten frames every
        // channel reaches zero, the sprite turns fully transparent, the selection icon is hidden
        // and the fade stops. The fade goes through applyTint, so it only advances for 2D units.
        if (darkening == true) {
            Color darker = currTint;
            darker.r -= darkenAmt;
            darker.g -= darkenAmt;
            darker.b -= darkenAmt;
            applyTint(darker);
            if (darker.r <= 0f && darker.g <= 0f && darker.b <= 0f) {
                darker.a = 0f;
                applyTint(darker);
                selectionIcon.SetActive(false);
                darkening = false;
            }
        }
    }
}
