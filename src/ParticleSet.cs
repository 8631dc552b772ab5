using System.Collections.Generic;
using UnityEngine;
using System.Runtime.CompilerServices;

/// <summary>
/// One group of particles sharing a sprite, spawn time and randomized ranges; each floatRng or
/// intRng holds a min and max the spawner rolls within.
/// </summary>
public class ParticleSet
{
  /// <summary>
  /// Filled by the spawner with each particle's returned start position, so a looping set keeps
  /// growing this list on every pass.
  /// </summary>
  public List<Vector2> startPositions = new List<Vector2>();
  public float gravityGrowth = 0.33f;

  /// <summary>
  /// Rolled once per spawn pass to decide how many particles this set creates; 30 to 35 for
  /// SparkleBurst.
  /// </summary>
  public intRng numToSpawn = new intRng(0, 0);
  public string particleSprite = "";
  public string soundEffect = "";
  
  public floatRng lifetime = new floatRng(0f, 0f);
  public floatRng size = new floatRng(0f, 0f);

  //Position and Velocities
  public floatRng xStart = new floatRng(0f, 0f);              //Randomized x position so its not all at the center
  public floatRng yStart = new floatRng(0f, 0f);              //Randomized y position so its not all at the center
  public floatRng rotStart = new floatRng(0f, 0f);
  public floatRng xVel = new floatRng(0f, 0f);
  public floatRng yVel = new floatRng(0f, 0f);
  /// <summary>
  /// Ranges left at 0 to 0 roll zero every time, so a preset that never sets a field gets no effect
  /// from it.
  /// </summary>
  public floatRng rotSpd = new floatRng(0f, 0f);              //rotSpd = starting rotation speed

  //Changes over time
  public floatRng decayX = new floatRng(0f, 0f);              //amount of decay applied to xVel
  public floatRng decayY = new floatRng(0f, 0f);              //amount of decay applied to yVel
  /// <summary>
  /// Only Fireflies sets this above zero; every other preset keeps 0 to 0.
  /// </summary>
  public floatRng rerollVelAt = new floatRng(0f, 0f);              //to allow for randomness over time

  public floatRng R = new floatRng(0f, 0f);
  public floatRng G = new floatRng(0f, 0f);
  public floatRng B = new floatRng(0f, 0f);
  public floatRng A = new floatRng(0f, 0f);
  public floatRng L = new floatRng(0f, 0f);
  public floatRng fadeAtPercent = new floatRng(0f, 0f);
  public float glowStr = 1f;
  public Vector3 glowRGB = new Vector3(1f, 1f, 1f);

  /// <summary>
  /// Seconds after the system starts before this set spawns; the spawner compares it against its
  /// own timer.
  /// </summary>
  public float spawnOn;
  /// <summary>
  /// When above zero, the spawner loops every loopAfter seconds and keeps this set instead of
  /// removing it; Snow at 0.27 respawns about four times a second.
  /// </summary>
  public float loopAfter;
  public float gravity;
  public float enforceDistance;
  public float fadeInOver;
  /// <summary>
  /// Set by the spawner once this set has fired and cleared again on each loop, so each pass spawns
  /// the set only once.
  /// </summary>
  public bool spawned;
  public bool changeColor;

  public floatRng toR = new floatRng(0f, 0f);
  public floatRng toG = new floatRng(0f, 0f);
  public floatRng toB = new floatRng(0f, 0f);
  public floatRng toA = new floatRng(0f, 0f);
  public floatRng toL = new floatRng(0f, 0f);


  /// <summary>
  /// Fills this set from a named preset and returns false for an unknown name. Only the fields
  /// reset below are restored first, so on an instance reused after another preset, gravity,
  /// enforceDistance, loopAfter, fadeInOver and changeColor carry over unless the new preset sets
  /// them.
  /// </summary>
  public bool usePreset(string presetName)
  {
    bool foundPreset = true;

    //Default Values:
    xStart.Set(0, 0);
    yStart.Set(0, 0);
    rotStart.Set(0, 0);
    L.Set(1, 1);

    fadeAtPercent.Set(0.8f, 0.8f);
    glowRGB = new Vector3(1, 1, 1);

    // The caller in Particle2DSpawnData logs this same line again, so one preset shows two
    // entries.
    Logger.Log("   configuring Particle2DSpawnData with preset " + presetName);

    if (presetName == "SparkleBurst")
    {
      particleSprite = "Sparkle";

      numToSpawn.Set(30, 35);
      lifetime.Set(0.65f, 1.35f);                               //We want them to be AT MOST lifetime in seconds
      size.Set(0.1f, 0.35f);
      xVel.Set(-8, 8);                              //Randomized x velocity so its not all same direction
      yVel.Set(-8, 8);                              //Randomized y velocity so its not all same direction
      decayX.Set(0.3f, 0.5f);                                   //xChange = xChange - decayRate
      decayY.Set(0.3f, 0.5f);
      rotSpd.Set(0, 6);
      R.Set(1f, 1f);                                      //the desired R value of the particle
      G.Set(1f, 1f);                                      //the desired G value of the particle
      B.Set(1f, 1f);                                      //the desired B value of the particle
      A.Set(0.5f, 1);                                       //desired opacity of the particle
      glowStr = 1.5f;
      fadeAtPercent.Set(0.7f, 0.85f);
    }
    else if (presetName == "Sparkles")
    {
      particleSprite = "Sparkle";
      
      gravity = 0;
      // Only Particle2DSpawnData.addCustom and these presets set this; presets without it leave
      // the previous value or zero.
      enforceDistance = 110;

      numToSpawn.Set(5, 5);
      lifetime.Set(1f, 1.35f);
      size.Set(1f, 3f);

      xStart.Set(-200f, 180f);
      yStart.Set(-150f, 50f);

      xVel.Set(0, 0);
      yVel.Set(10, 17);

      decayX.Set(0.4f, 0.6f);                              
      decayY.Set(0.3f, 0.3f);                            
      rotSpd.Set(0f, 0f);

      R.Set(1f, 1f);
      G.Set(1f, 1f);
      B.Set(0.65f, 0.75f);
      A.Set(0.9f, 1f);                                      
      glowStr = 1.5f;

      fadeAtPercent.Set(0.8f, 0.95f);
    }
    else if (presetName == "ExclamationsSmall")
    {
      particleSprite = "Exclamation";

      gravity = 0;
      enforceDistance = 110;

      numToSpawn.Set(3, 3);
      lifetime.Set(1f, 1.35f);
      size.Set(0.8f, 1.5f);

      xStart.Set(-180f, 180f);
      yStart.Set(-50f, 50f);

      xVel.Set(0, 0);
      yVel.Set(10, 17);

      decayX.Set(0.4f, 0.6f);
      decayY.Set(0.3f, 0.3f);
      rotSpd.Set(0f, 0f);

      R.Set(1f, 1f);
      G.Set(1f, 1f);
      B.Set(1f, 1f);
      A.Set(1f, 1f);
      glowStr = 1f;

      fadeAtPercent.Set(0.8f, 0.95f);
    }
    else if (presetName == "Exclamations")
    {
      particleSprite = "Exclamation";

      gravity = 0;
      enforceDistance = 110;

      numToSpawn.Set(3, 3);
      lifetime.Set(1f, 1.35f);
      size.Set(2.5f, 4f);

      xStart.Set(-180f, 180f);
      yStart.Set(-50f, 50f);

      xVel.Set(0, 0);
      yVel.Set(10, 17);

      decayX.Set(0.4f, 0.6f);
      decayY.Set(0.3f, 0.3f);
      rotSpd.Set(0f, 0f);

      R.Set(1f, 1f);
      G.Set(1f, 1f);
      B.Set(1f, 1f);
      A.Set(1f, 1f);
      glowStr = 1f;

      fadeAtPercent.Set(0.8f, 0.95f);
    }
    else if (presetName == "Exclamation")
    {
      particleSprite = "Exclamation";
      
      gravity = 0;

      numToSpawn.Set(1, 1);
      // Fixed lifetime and size so the single large mark looks the same on every call.
      lifetime.Set(1.67f, 1.67f);
      size.Set(5f, 5f);
      
      xStart.Set(0f, 0f);
      yStart.Set(0f, 0f);

      xVel.Set(0, 0);
      // Strong upward speed with a y decay of 1.5 lets the mark rise quickly and then slow down.
      yVel.Set(38, 38);

      decayX.Set(0, 0);
      decayY.Set(1.5f, 1.5f);
      rotSpd.Set(0f, 0f);

      R.Set(1f, 1f);
      G.Set(1f, 1f);
      B.Set(1f, 1f);
      A.Set(1f, 1f);
      glowStr = 1f;

      fadeAtPercent.Set(0.9f, 0.9f);
    }
    else if (presetName == "HeartsSmall")
    {
      particleSprite = "Heart";   
      
      gravity = 0;
      enforceDistance = 160;

      numToSpawn.Set(3, 3);
      lifetime.Set(1f, 1.35f);
      size.Set(0.8f, 1.5f);

      xStart.Set(-180f, 180f);
      yStart.Set(-120f, 120f);
      
      xVel.Set(-15, 15);
      yVel.Set(10, 17);

      decayX.Set(0.4f, 0.6f);
      decayY.Set(0.1f, 0.2f);
      rotSpd.Set(0f, 0f);

      R.Set(1f, 1f);
      G.Set(1f, 1f);
      B.Set(1f, 1f);
      A.Set(1f, 1f);
      glowStr = 1f;

      fadeAtPercent.Set(0.8f, 0.95f);
    }
    else if (presetName == "Hearts")
    {
      particleSprite = "Heart";

      gravity = 0;
      enforceDistance = 160;

      numToSpawn.Set(3, 3);
      lifetime.Set(1f, 1.35f);
      size.Set(2.5f, 4f);

      xStart.Set(-180f, 180f);
      yStart.Set(-120f, 120f);

      xVel.Set(-15, 15);
      yVel.Set(10, 17);

      decayX.Set(0.4f, 0.6f);
      decayY.Set(0.1f, 0.2f);
      rotSpd.Set(0f, 0f);

      R.Set(1f, 1f);
      G.Set(1f, 1f);
      B.Set(1f, 1f);
      A.Set(1f, 1f);
      glowStr = 1f;

      fadeAtPercent.Set(0.8f, 0.95f);
    }
    else if (presetName == "Heart")
    {
      particleSprite = "Heart";

      gravity = 0;

      numToSpawn.Set(1, 1);
      lifetime.Set(1.67f, 1.67f);
      size.Set(5f, 5f);

      xStart.Set(0f, 0f);
      yStart.Set(0f, 0f);

      xVel.Set(0, 0);
      yVel.Set(38, 38);

      decayX.Set(0, 0);
      decayY.Set(1.5f, 1.5f);
      rotSpd.Set(0f, 0f);

      R.Set(1f, 1f);
      G.Set(1f, 1f);
      B.Set(1f, 1f);
      A.Set(1f, 1f);
      glowStr = 1f;

      fadeAtPercent.Set(0.9f, 0.9f);
    }
    else if (presetName == "HeartsDrop")
    {
      particleSprite = "Heart Plain";
      
      gravity = 6;
      enforceDistance = 160;

      numToSpawn.Set(5, 6);
      lifetime.Set(2f, 3f);
      size.Set(1.5f, 4f);

      xStart.Set(-300f, 300f);
      // Starts 300 to 600 above the origin so the hearts drop into view under gravity 6.
      yStart.Set(300f, 600f);

      xVel.Set(-3, 3);
      yVel.Set(0, 0);

      decayX.Set(0, 0);
      decayY.Set(0, 0);
      rotSpd.Set(-80f, 80f);

      R.Set(1f, 1f);
      G.Set(1f, 1f);
      B.Set(1f, 1f);
      A.Set(1f, 1f);
      L.Set(1f, 1f);
      glowStr = 1f;

      fadeAtPercent.Set(0.8f, 0.9f);
      // The hearts shift toward the toR to toL values, from white to deep red; toL is rolled from
      // 0.1 to 0.7 per particle.
      changeColor = true;
      
      toR.Set(1f, 1f);
      toG.Set(0.2f, 0.2f);
      toB.Set(0.05f, 0.05f);
      toA.Set(1f, 1f);
      toL.Set(0.1f, 0.7f);
    }
    else if (presetName == "SparkleFountain")
    {
      particleSprite = "Sparkle";

      gravity = 28;
      

      numToSpawn.Set(18, 20);
      lifetime.Set(2.5f, 5f);
      size.Set(0.1f, 0.3f);
      

      xVel.Set(-30, 30);
      yVel.Set(64, 112);

      decayX.Set(0f, 0f);                              
      decayY.Set(0.1f, 0.2f);                            
      rotSpd.Set(-50f, 50f);

      R.Set(1f, 1f);
      G.Set(1f, 1f);
      B.Set(1f, 1f);
      A.Set(1f, 1f);                     
      
      L.Set(0.8f, 1f);
      glowStr = 1.5f;
      fadeAtPercent.Set(0.7f, 0.95f);
    }
    else if (presetName == "CoinFountain")
    {
      particleSprite = "Coin";

      gravity = 24;
      enforceDistance = 10;

      numToSpawn.Set(5, 5);
      lifetime.Set(3f, 4f);
      size.Set(0.7f, 0.7f);

      xVel.Set(-1, 5);
      yVel.Set(25, 35);

      decayX.Set(0, 0);
      decayY.Set(0.2f, 0.2f);
      rotSpd.Set(-25f, 25f);

      R.Set(1f, 1f);
      G.Set(1f, 1f);
      B.Set(1f, 1f);
      A.Set(1f, 1f);

      L.Set(0.9f, 1.1f);
      glowStr = 1f;
      fadeAtPercent.Set(0.8f, 0.9f);
    }
    else if (presetName == "FoodFountain")
    {
      particleSprite = "Food";

      gravity = 24;
      enforceDistance = 10;

      numToSpawn.Set(5, 5);
      lifetime.Set(2f, 4f);
      size.Set(0.7f, 0.7f);

      xVel.Set(-1, 5);
      yVel.Set(25, 35);

      decayX.Set(0, 0);
      decayY.Set(0.1f, 0.2f);
      rotSpd.Set(-50f, 50f);

      R.Set(1f, 1f);
      G.Set(1f, 1f);
      B.Set(1f, 1f);
      A.Set(1f, 1f);
      L.Set(0.9f, 1.1f);
      glowStr = 1f;

      fadeAtPercent.Set(0.8f, 0.9f);
    }
    else if(presetName == "Ash")
    {
      particleSprite = "Lava";
      loopAfter = 0.4f;

      gravity = 5;
      
      numToSpawn.Set(3, 5);
      lifetime.Set(3f, 5f);
      size.Set(0.075f, 0.2f);

      // A 3200-wide spawn band, -1600 to 1600, covers the width of the scene for weather.
      xStart.Set(-1600f, 1600f);
      yStart.Set(0f, 0f);

      xVel.Set(-30, 30);
      yVel.Set(-30, 0);

      decayX.Set(0, 0);
      decayY.Set(0, 0);
      rotSpd.Set(-20f, 20f);

      R.Set(1f, 1f);
      G.Set(1f, 1f);
      B.Set(1f, 1f);
      A.Set(1f, 1f);
      L.Set(1f, 1f);
      glowStr = 3f;
      glowRGB = new Vector3(1, 0.7f, 0f);

      fadeAtPercent.Set(0.8f, 0.9f);
    }
    else if (presetName == "Fireflies")
    {
      particleSprite = "Snow";
      loopAfter = 3f;

      gravity = 0.4f;

      numToSpawn.Set(2, 3);
      lifetime.Set(8f, 10f);                               //We want them to be AT MOST lifetime in seconds
      size.Set(0.1f, 0.16f);

      xStart.Set(-1600f, 1600f);
      yStart.Set(-1600f, -500f);

      xVel.Set(-10f, 10f);                              //Randomized x velocity so its not all same direction
      yVel.Set(-8f, 5f);                              //Randomized y velocity so its not all same direction
      decayX.Set(0, 0);                              //xChange = xChange - decayRate
      decayY.Set(0, 0);
      // Fireflies re-roll their velocity at some point within the first 0.7 of their life, which
      // makes the drifting irregular.
      rerollVelAt.Set(0f, 0.7f);
      rotSpd.Set(0f, 0f);

      R.Set(0.6f, 0.6f);                                      //the desired R value of the particle
      G.Set(1f, 1f);                                      //the desired G value of the particle
      B.Set(0.1f, 0.1f);                                      //the desired B value of the particle
      A.Set(1f, 1f);                                       //desired opacity of the particle

      L.Set(1, 1.5f);

      glowStr = 5f;
      glowRGB = new Vector3(0.6f, 1f, 0.1f);

      fadeAtPercent.Set(0.7f, 0.9f);

      // Fireflies fade in over 4 seconds, half their minimum lifetime of 8.
      fadeInOver = 4f;
    }
    else if (presetName == "Snow")
    {
      particleSprite = "Snow";
      loopAfter = 0.27f;

      gravity = 7;                              

      numToSpawn.Set(4, 7);
      lifetime.Set(2f, 4f);                               //We want them to be AT MOST lifetime in seconds
      size.Set(0.1f, 0.25f);
      
      xStart.Set(-1600f, 1600f);
      yStart.Set(0f, 0f);

      xVel.Set(-15, 15);                              //Randomized x velocity so its not all same direction
      yVel.Set(-38, -20);
      decayX.Set(0, 0);                              //xChange = xChange - decayRate
      decayY.Set(0, 0);
      rotSpd.Set(0f, 0f);

      R.Set(1f, 1f);                                      //the desired R value of the particle
      G.Set(1f, 1f);                                      //the desired G value of the particle
      B.Set(1f, 1f);                                      //the desired B value of the particle
      A.Set(1f, 1f);                                       //desired opacity of the particle

      L.Set(0.85f, 1f);
      glowStr = 1f;

      fadeAtPercent.Set(0.9f, 0.9f);
    }
    else if (presetName == "Heavy Snow")
    {
      particleSprite = "Snow";
      loopAfter = 0.15f;

      gravity = 11;

      numToSpawn.Set(6, 9);
      lifetime.Set(1.5f, 2.5f);                               //We want them to be AT MOST lifetime in seconds
      size.Set(0.1f, 0.25f);

      xStart.Set(-1600f, 1600f);
      yStart.Set(0f, 0f);

      xVel.Set(-15, 15);                              //Randomized x velocity so its not all same direction
      yVel.Set(-50, -25);
      decayX.Set(0, 0);                              //xChange = xChange - decayRate
      decayY.Set(0, 0);
      rotSpd.Set(0f, 0f);

      R.Set(1f, 1f);                                      //the desired R value of the particle
      G.Set(1f, 1f);                                      //the desired G value of the particle
      B.Set(1f, 1f);                                      //the desired B value of the particle
      A.Set(1f, 1f);                                       //desired opacity of the particle

      L.Set(0.85f, 1f);
      glowStr = 1f;

      fadeAtPercent.Set(0.9f, 0.9f);
    }
    else if (presetName == "Blizzard")
    {
      particleSprite = "Snow";
      loopAfter = 0.05f;

      gravity = 11;                              

      numToSpawn.Set(8, 10);
      lifetime.Set(1.2f, 1.8f);                               //We want them to be AT MOST lifetime in seconds
      size.Set(0.1f, 0.25f);
     
      // The band leans right, -1550 to 2200, because xVel is always negative and flakes drift left
      // as they fall.
      xStart.Set(-1550f, 2200f);
      yStart.Set(0f, 0f);

      xVel.Set(-45, -15);
      yVel.Set(-75, -30);
      decayX.Set(0, 0);                              //xChange = xChange - decayRate
      decayY.Set(0, 0);
      rotSpd.Set(0f, 0f);

      R.Set(1f, 1f);                                      //the desired R value of the particle
      G.Set(1f, 1f);                                      //the desired G value of the particle
      B.Set(1f, 1f);                                      //the desired B value of the particle
      A.Set(1f, 1f);                                       //desired opacity of the particle

      L.Set(0.85f, 1f);
      glowStr = 1f;

      fadeAtPercent.Set(0.9f, 0.9f);
    }
    else if (presetName == "Rain")
    {
      particleSprite = "Rain";
      loopAfter = 0.27f;

      gravity = 15;

      numToSpawn.Set(3, 5);
      lifetime.Set(0.8f, 0.9f);                               //We want them to be AT MOST lifetime in seconds
      size.Set(1.5f, 3f);

      xStart.Set(-1600f, 1600f);
      yStart.Set(0f, 0f);

      xVel.Set(0, 0);
      yVel.Set(-175, -100);
      decayX.Set(0, 0);                              //xChange = xChange - decayRate
      decayY.Set(0, 0);
      rotSpd.Set(0f, 0f);

      R.Set(1f, 1f);                                      //the desired R value of the particle
      G.Set(1f, 1f);                                      //the desired G value of the particle
      B.Set(1f, 1f);                                      //the desired B value of the particle
      A.Set(0.7f, 1f);                                       //desired opacity of the particle

      L.Set(0.9f, 1f);
      glowStr = 1f;

      fadeAtPercent.Set(0.9f, 0.9f);
    }
    else if (presetName == "Heavy Rain")
    {
      particleSprite = "Rain";
      loopAfter = 0.1f;

      gravity = 22;

      numToSpawn.Set(6, 8);
      lifetime.Set(0.6f, 0.7f);                               //We want them to be AT MOST lifetime in seconds
      size.Set(1.5f, 4f);

      xStart.Set(-1600f, 1600f);
      yStart.Set(0f, 0f);
      
      xVel.Set(0, 0);
      yVel.Set(-225, -150);
      decayX.Set(0, 0);                              //xChange = xChange - decayRate
      decayY.Set(0, 0);
      rotSpd.Set(0f, 0f);

      R.Set(1f, 1f);                                      //the desired R value of the particle
      G.Set(1f, 1f);                                      //the desired G value of the particle
      B.Set(1f, 1f);                                      //the desired B value of the particle
      A.Set(0.7f, 1f);                                       //desired opacity of the particle

      L.Set(0.8f, 1f);
      glowStr = 1f;

      fadeAtPercent.Set(0.9f, 0.9f);
    }
    else if (presetName == "Storm")
    {
      particleSprite = "Rain";
      loopAfter = 0.05f;

      gravity = 22;

      // Rain sprites are tilted -33 to -36 degrees to match the leftward xVel of -88 to -150.
      rotStart.Set(-36, -33);

      numToSpawn.Set(6, 8);
      lifetime.Set(0.6f, 0.6f);                               //We want them to be AT MOST lifetime in seconds
      size.Set(1.5f, 5f);

      // Shifted right for the same reason as the Blizzard band, since storm rain is blown left.
      xStart.Set(-1550f, 2600f);
      yStart.Set(0f, 0f);

      xVel.Set(-150, -88);
      yVel.Set(-210, -150);
      decayX.Set(0, 0);                              //xChange = xChange - decayRate
      decayY.Set(0, 0);
      rotSpd.Set(0f, 0f);

      R.Set(1f, 1f);                                      //the desired R value of the particle
      G.Set(1f, 1f);                                      //the desired G value of the particle
      B.Set(1f, 1f);                                      //the desired B value of the particle
      A.Set(0.7f, 1f);                                       //desired opacity of the particle

      L.Set(0.8f, 1f);
      glowStr = 1f;

      fadeAtPercent.Set(0.9f, 0.9f);
    }
    else
    {
      foundPreset = false;
      Logger.Log("   ERROR: no ParticleSystem2D preset " + presetName + " exists!");
    }
    return foundPreset;
  }
}
