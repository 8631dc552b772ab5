using System.Collections.Generic;

/// <summary>
/// Tracks cutscene playback position and the narration lines loaded for it.
/// </summary>
public class CutSceneData
{
    /// <summary>
    /// The frame we are newly loading, or the last frame we showed.
    /// </summary>
    public int currFrame = -1;

    public List<string> loadedNarration;

    public void set(int _currFrame, List<string> _loadedNarration)
    {
        currFrame = _currFrame;
        loadedNarration = _loadedNarration;
    }
}
