/*
 * Draws an outline behind a TextMesh using eight child copies of its text, each with its own copy
 * of the parent's material. LateUpdate copies the parent's text settings onto every child each
 * frame and moves each child a few screen pixels away in one of the directions from GetOffset.
 */
using UnityEngine;

public class TextOutline : MonoBehaviour
{
    public float pixelSize = 1.0f; //Thickness of the outline
    public Color outlineColor = Color.black; //Color of the outline

    /// <summary>
    /// Screen width or height above which the outline is drawn at twice pixelSize, when
    /// resolutionDependent is set.
    /// </summary>
    public int doubleResolution = 1024;
    public bool resolutionDependent = false; //Do we want the outline to be visually thicker on higher resolutions?

    private int layer;

    TextMesh textMesh;
    MeshRenderer meshRenderer;

    void Start() {
        textMesh = GetComponent<TextMesh>();
        meshRenderer = GetComponent<MeshRenderer>();
        layer = gameObject.layer;

        //Create a new child object with the same text mesh and assign the material
        for(int i = 0; i < 8; i++) {
            GameObject go = new GameObject("outline", typeof(TextMesh));
            go.transform.parent = transform;
            go.transform.localScale = new Vector3(1, 1, 1);

            MeshRenderer mr = go.GetComponent<MeshRenderer>();
            mr.material = new Material(meshRenderer.material);
            mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            mr.receiveShadows = false;
            mr.sortingLayerID = meshRenderer.sortingLayerID;    // Make sure the sorting layer matches!
            mr.sortingLayerName = meshRenderer.sortingLayerName;

            go.layer = layer;
        }
    }

    void LateUpdate() {
        // Offsets are applied in screen space: the text position is projected to the screen,
        // shifted by pixels, then projected back, so the outline keeps the same pixel width at any
        // camera distance.
        Vector3 center = Camera.main.WorldToScreenPoint(transform.position);

        // Outline alpha is the text alpha squared, so text at 0.5 gets an outline at 0.25 and the
        // outline fades out faster than the text.
        outlineColor.a = textMesh.color.a * textMesh.color.a;

        for(int i = 0; i < transform.childCount; i++) {
            TextMesh tm = transform.GetChild(i).GetComponent<TextMesh>();

            tm.color = outlineColor;
            tm.text = textMesh.text;
            tm.alignment = textMesh.alignment;
            tm.anchor = textMesh.anchor;
            tm.characterSize = textMesh.characterSize;
            tm.font = textMesh.font;
            tm.fontSize = textMesh.fontSize;
            tm.fontStyle = textMesh.fontStyle;
            tm.richText = textMesh.richText;
            tm.tabSize = textMesh.tabSize;
            tm.lineSpacing = textMesh.lineSpacing;
            tm.offsetZ = textMesh.offsetZ;

            bool doubleSize = (resolutionDependent && (Screen.width > doubleResolution || Screen.height > doubleResolution));

            // Example: pixelSize 1, resolutionDependent true, 1920x1080 screen: 1920 > 1024, so
            // child 1 is offset by (2, 2, 0) pixels.
            Vector3 offset = GetOffset(i) * (doubleSize ? 2.0f * pixelSize : pixelSize);
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(center + offset);
            
            tm.transform.position = worldPos;

            MeshRenderer childMR = transform.GetChild(i).GetComponent<MeshRenderer>();
            childMR.sortingLayerID = meshRenderer.sortingLayerID;       // make sure the sorting layer matches!
            childMR.sortingLayerName = meshRenderer.sortingLayerName;
        }
    }

    /// <summary>
    /// Directions go clockwise from straight up, covering four sides and four corners; i % 8 keeps
    /// any index within them.
    /// </summary>
    Vector3 GetOffset(int i) {
        switch (i % 8) {
            case 0:
            return new Vector3(0.0f, 1.0f, 0.0f);
            case 1:
            return new Vector3(1.0f, 1.0f, 0.0f);
            case 2:
            return new Vector3(1.0f, 0.0f, 0.0f);
            case 3:
            return new Vector3(1.0f, -1.0f, 0.0f);
            case 4:
            return new Vector3(0.0f, -1.0f, 0.0f);
            case 5:
            return new Vector3(-1.0f, -1.0f, 0.0f);
            case 6:
            return new Vector3(-1.0f, 0.0f, 0.0f);
            case 7:
            return new Vector3(-1.0f, 1.0f, 0.0f);
            default:
            return Vector3.zero;
        }
    }
}
