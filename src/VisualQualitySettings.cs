/*
 * Turns a quality preset name into three render options: post-processing on or off, the URP
 * antialiasing mode and a master texture limit.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class VisualQualitySettings {
    public bool postProcessingOn = true;
    public AntialiasingMode antiAliasingMode = AntialiasingMode.SubpixelMorphologicalAntiAliasing;
    public int masterTextureLimit;

    public VisualQualitySettings (string settingName = "") {
        // Names are compared exactly and case-sensitively; an empty or unrecognised name, such as
        // "High", falls through to the last branch, giving post-processing, SMAA and a limit of 0.
        if (settingName == "Potato") {
            postProcessingOn = false;
            antiAliasingMode = AntialiasingMode.None;
            masterTextureLimit = 2;
        } else if (settingName == "Low") {
            postProcessingOn = false;
            antiAliasingMode = AntialiasingMode.None;
            masterTextureLimit = 1;
        } else if (settingName == "Med-Low") {
            postProcessingOn = true;
            antiAliasingMode = AntialiasingMode.FastApproximateAntialiasing;
            masterTextureLimit = 1;
        } else if (settingName == "Medium") {
            postProcessingOn = true;
            antiAliasingMode = AntialiasingMode.FastApproximateAntialiasing;
            masterTextureLimit = 0;
        } else {
            postProcessingOn = true;
            antiAliasingMode = AntialiasingMode.SubpixelMorphologicalAntiAliasing;
            masterTextureLimit = 0;
        }

    }

}
