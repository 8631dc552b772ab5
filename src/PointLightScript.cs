using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plain data describing one scene light; the constructor supplies the values used when nothing
/// else is set.
/// </summary>
public class LightInfo
{
  public string type;         //What type of light will this be? ("Point or Spot")
  public float size;          //How big will this light be?
  public float intensity;     //How bright will this light be?
  public float A;             //Opacity of this light
  public float R;             //Red channel of light color
  public float G;             //Green channel of light color
  public float B;             //Blue channel of light color
  public int tiedToUnit;      //Will this light have a parent unit to follow? enter a unit's number here!
  public string animType;     //What animation will this have? ("Flicker", "Static")
  /// <summary>
  /// Two entries; passData logs index 0 as y and index 1 as x.
  /// </summary>
  public List<int> coords;    //where should this light spawn in the world?

  public LightInfo()  //our desired defaults when not configured
  {
    type = "Point Light";
    size = 2;
    intensity = 1.5f;
    A = 1;
    R = 1;
    G = 1;
    B = 1;
    tiedToUnit = -1;
    animType = "Static";
    List<int> temp = new List<int>();
    temp.Add(0);
    temp.Add(0);
    coords = temp;
  }
}

public class PointLightScript : MonoBehaviour
{
  public Light light;
  public LightInfo info;
  public SpriteRenderer lightBulbIcon;

  bool shouldFlicker = false;
  bool shouldPulse = false;

  floatRng sizeRange = new floatRng(0f, 0f);
  floatRng intensityRange = new floatRng(0f, 0f);
  bool pulseDirPositive = true;
  float rangeChange;
  float intensityChange;
  float pulseSpeed = 0.75f;

  public void passData(LightInfo lightInfo, bool showIcon = false)
  {
    Logger.Log("running passData() in PointLightScript; y: " + lightInfo.coords[0].ToString() + " x: " + lightInfo.coords[1].ToString() + " range: " + lightInfo.size.ToString() + " intensity: " + lightInfo.intensity.ToString() + " R:" + lightInfo.R.ToString() + " G:" + lightInfo.G.ToString() + " B:" + lightInfo.B.ToString() + " A:" + lightInfo.A.ToString() + " animType: " + lightInfo.animType);

    light.range = lightInfo.size;
    light.intensity = lightInfo.intensity;

    Color theColor = new Color();
    theColor.a = lightInfo.A;   
    theColor.r = lightInfo.R;
    theColor.g = lightInfo.G;
    theColor.b = lightInfo.B;
    light.color = theColor;

    // Any animType other than Flicker or Pulse, including the default Static, keeps the range and
    // intensity fixed.
    if(lightInfo.animType == "Flicker")
    {
      shouldFlicker = true;
      shouldPulse = false;
      // The range only dips below the configured size, down to 60 percent of it.
      sizeRange.Set(lightInfo.size * 0.6f, lightInfo.size * 1f);                                   //This is assuming you want the size + intensity to only go lower
      intensityRange.Set(lightInfo.intensity * 0.85f, lightInfo.intensity * 1f);
    }
    else if (lightInfo.animType == "Pulse")
    {
      shouldFlicker = false;
      shouldPulse = true;
      sizeRange.Set(lightInfo.size * 0.8f, lightInfo.size * 1f);
      intensityRange.Set(lightInfo.intensity * 0.8f, lightInfo.intensity * 1f);

      // Moves 75 percent of the span per second; for size 2 the range spans 1.6 to 2, so it
      // changes 0.3 per second and one sweep takes about 1.3 seconds.
      rangeChange = (sizeRange.max - sizeRange.min) * pulseSpeed; 
      intensityChange = (intensityRange.max - intensityRange.min) * pulseSpeed; 
    }
    else
    {
      shouldFlicker = false;
      shouldPulse = false;
    }

    info = lightInfo;                                                                         //assign the lights data into our position
    lightBulbIcon.enabled = showIcon;
  }
  void Update()
  {
    if (shouldFlicker)
    {
      // Averaging with a new random target each frame smooths the flicker instead of jumping
      // straight to the roll.
      light.range = (light.range + sizeRange.ChooseFromRange()) * 0.5f;
      light.intensity = (light.intensity + intensityRange.ChooseFromRange()) * 0.5f;
    }
    else if (shouldPulse)
    {
      // The direction turns only after the range has passed the limit, so it overshoots by up to
      // one frame's step; intensity follows the range and has no limit of its own.
      if (pulseDirPositive)                                     //if we are increasing in range
      {
        if (light.range <= sizeRange.max)                   //we are not yet above the max
        {
          light.range += rangeChange * Time.deltaTime;       //increase the light range
          light.intensity += intensityChange * Time.deltaTime;
        }
        else                                                    //we are above the max
        {
          pulseDirPositive = false;                             //make us reduce range by changing the direction we are pulsing in        
        }
      }
      else                                                      //if we are decreasing in range
      {
        if (light.range >= sizeRange.min)                   //we are not yet below the min
        {
          light.range -= rangeChange * Time.deltaTime;       //decrease the light range
          light.intensity -= intensityChange * Time.deltaTime;
        }
        else                                                    //we are below the min
        {
          pulseDirPositive = true;                              //make us increase range by changing the direction we are pulsing in
        }
      }
    }
  }
}
