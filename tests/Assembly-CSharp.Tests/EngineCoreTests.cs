using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine core stand-in doing the work the scripts rest on: scene loading with placeholders,
// the life cycle (Start before the first frame's Update and LateUpdate), coroutine waits and
// StopCoroutine, new GameObject with RequireComponent, the hierarchy and camera projection,
// DontDestroyOnLoad across a scene change, Destroy at the end of the frame, Resources text files.
public class EngineCoreTests
{
    static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Host.Frame();
    }

    // TextOverlayScript: setText fades the overlay in frame by frame, and its WaitForSeconds timer
    // fades it out after killAfter seconds; a newer message stops the older timer.
    [Fact]
    public void OverlayMessageFadesInAndOutOnItsTimerAndANewMessageRestartsIt()
    {
        try
        {
            Host.Reset();
            Host.LogToConsole = false;
            Host.Scenes["Overlay"] = new[] { typeof(TextOverlayScript) };
            Host.LoadScene("Overlay");
            TextOverlayScript overlay = Host.Find<TextOverlayScript>();
            Assert.NotNull(overlay.overlayText);   // serialized fields filled with placeholders
            overlay.overlayCG.alpha = 0f;

            overlay.setText("Turn 2", 1f);
            Frames(5);
            Assert.InRange(overlay.overlayCG.alpha, 0.5f, 0.7f);
            Frames(5);
            Assert.Equal(1f, overlay.overlayCG.alpha);
            Assert.Equal("Turn 2", overlay.overlayText.text);

            Frames(20);                            // 0.5 s: a new message restarts the timer
            overlay.setText("Turn 3", 1f);
            Frames(50);                            // 1.33 s after the first message
            Assert.Equal(1f, overlay.overlayCG.alpha);
            Frames(30);                            // 1.33 s after the second
            Assert.Equal(0f, overlay.overlayCG.alpha);
            Assert.Empty(Host.Errors);
        }
        finally
        {
            Host.Reset();
        }
    }

    // TextOutline: Start makes eight "outline" children (new GameObject with a TextMesh, which
    // brings its MeshRenderer), each with its own material; LateUpdate copies the text and places
    // them one pixel around the label through Camera.main's projection.
    [Fact]
    public void TextOutlineBuildsEightCopiesAroundTheLabel()
    {
        try
        {
            Host.Reset();
            Host.LogToConsole = false;
            GameObject cam = new GameObject("Main Camera", typeof(Camera));
            cam.transform.position = new Vector3(0f, 0f, -10f);
            GameObject label = new GameObject("Label", typeof(TextMesh), typeof(TextOutline));
            label.transform.position = new Vector3(2f, 1f, 0f);
            label.GetComponent<TextMesh>().text = "Victory";
            Assert.Equal(0, label.transform.childCount);   // Start waits for the first frame

            Host.Frame();
            Assert.Equal(8, label.transform.childCount);
            Transform up = label.transform.GetChild(0), right = label.transform.GetChild(2);
            Assert.Equal("outline", up.name);
            Assert.Equal("Victory", right.GetComponent<TextMesh>().text);
            Assert.NotSame(label.GetComponent<MeshRenderer>().material, right.GetComponent<MeshRenderer>().material);
            Vector3 screen = cam.GetComponent<Camera>().WorldToScreenPoint(label.transform.position);
            Vector3 rightOnScreen = cam.GetComponent<Camera>().WorldToScreenPoint(right.position);
            Assert.InRange(rightOnScreen.x - screen.x, 0.99f, 1.01f);
            Assert.InRange(rightOnScreen.y - screen.y, -0.01f, 0.01f);
            Assert.True(up.position.y > label.transform.position.y);
            Assert.Empty(Host.Errors);
        }
        finally
        {
            Host.Reset();
        }
    }

    // SurviveLoadScript keeps its object through SceneManager.LoadScene, which applies after the
    // frame; the other objects of the old scene are destroyed and compare equal to null.
    [Fact]
    public void SceneChangeKeepsOnlyTheSurvivingObject()
    {
        try
        {
            Host.Reset();
            Host.LogToConsole = false;
            Host.Scenes["A"] = new[] { typeof(SurviveLoadScript), typeof(TextOverlayScript) };
            Host.Scenes["B"] = new[] { typeof(TextOverlayScript) };
            Host.LoadScene("A");
            SurviveLoadScript kept = Host.Find<SurviveLoadScript>();
            TextOverlayScript oldOverlay = Host.Find<TextOverlayScript>();

            SceneManager.LoadScene("B");
            Assert.Equal("A", SceneManager.GetActiveScene().name);
            Host.Frame();
            Assert.Equal("B", SceneManager.GetActiveScene().name);
            Assert.True(kept != null);
            Assert.True(oldOverlay == null);
            Assert.NotNull(Host.Find<TextOverlayScript>());
            Assert.Empty(Host.Errors);
        }
        finally
        {
            Host.Reset();
        }
    }

    [Fact]
    public void DestroyTakesEffectAtTheEndOfTheFrameWithTheChildren()
    {
        try
        {
            Host.Reset();
            GameObject parent = new GameObject("Parent");
            GameObject tile = new GameObject("Tile");
            GameObject marker = new GameObject("Marker");
            tile.transform.SetParent(parent.transform);
            marker.transform.SetParent(tile.transform);
            GameObject copy = UnityEngine.Object.Instantiate(tile, parent.transform);
            Assert.Equal("Marker", copy.transform.GetChild(0).name);

            UnityEngine.Object.Destroy(tile);
            Assert.True(tile != null);
            Assert.Same(tile.transform, parent.transform.Find("Tile"));
            Host.Frame();
            Assert.True(tile == null);
            Assert.True(marker == null);
            Assert.False(copy == null);
            Assert.Equal(1, parent.transform.childCount);
        }
        finally
        {
            Host.Reset();
        }
    }

    // SaveXML.saveCopyOfXML reads Resources/XML/<name> as a TextAsset; a missing one is null,
    // which the game turns into a failed copy.
    [Fact]
    public void BundledXmlIsCopiedAndAMissingOneFails()
    {
        string root = Path.Combine(Path.GetTempPath(), "engine-res-" + Guid.NewGuid().ToString("N"));
        try
        {
            Host.Reset();
            Host.LogToConsole = false;
            Directory.CreateDirectory(Path.Combine(root, "XML"));
            File.WriteAllText(Path.Combine(root, "XML", "Palettes.xml"), "<palettes><palette name=\"Dusk\"/></palettes>");
            Host.ResourcesPath = root;
            string outDir = Path.Combine(root, "out");
            Directory.CreateDirectory(outDir);

            Assert.True(new SaveXML().saveCopyOfXML("Palettes", outDir, "copy.xml"));
            Assert.Contains("<palette name=\"Dusk\" />", File.ReadAllText(Path.Combine(outDir, "copy.xml")));
            Assert.False(new SaveXML().saveCopyOfXML("Missing", outDir, "none.xml"));
            Assert.False(File.Exists(Path.Combine(outDir, "none.xml")));
        }
        finally
        {
            Host.Reset();
            Directory.Delete(root, true);
        }
    }
}
