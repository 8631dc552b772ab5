/*
 * Collects ParticleSet spawn descriptions in particleSets, either built from explicit values or
 * loaded from a named preset. ParticleSystem2DScript.passData later adds these same ParticleSet
 * objects to its spawn queue.
 */
using System.Collections.Generic;
using UnityEngine;

public class Particle2DSpawnData
{
  public List<ParticleSet> particleSets = new List<ParticleSet>();
  
  /// <summary>
  /// Most values arrive as text and are parsed into their ranges. Fields not set here, such as
  /// glowStr, glowRGB, rerollVelAt and enforceDistance, keep their ParticleSet defaults.
  /// </summary>
  public void addCustom(int spawnOn, int loopAfter, float gravity, string numToSpawn, string particleSprite, string soundEffect, string lifetime, string size, string xStart, string yStart, string rotStart, string xVel, string yVel, string rotSpd, string decayX, string decayY, string R, string G, string B, string A, string L, string fadeAtPercent, bool changeColor, string toR, string toG, string toB, string toA, string toL)
  {
    ParticleSet newPSet = new ParticleSet();
    newPSet.spawnOn = spawnOn;
    newPSet.loopAfter = loopAfter;
    newPSet.particleSprite = particleSprite;
    newPSet.soundEffect = soundEffect;
    newPSet.gravity = gravity;

    newPSet.numToSpawn.Parse(numToSpawn);
    newPSet.lifetime.Parse(lifetime);
    newPSet.size.Parse(size);
    newPSet.xStart.Parse(xStart);
    newPSet.yStart.Parse(yStart);
    newPSet.rotStart.Parse(rotStart);

    newPSet.xVel.Parse(xVel);
    newPSet.yVel.Parse(yVel);
    newPSet.rotSpd.Parse(rotSpd);

    newPSet.decayX.Parse(decayX);
    newPSet.decayY.Parse(decayY);

    newPSet.fadeAtPercent.Parse(fadeAtPercent);
    newPSet.R.Parse(R);
    newPSet.G.Parse(G);
    newPSet.B.Parse(B);
    newPSet.A.Parse(A);
    newPSet.L.Parse(L);

    newPSet.changeColor = changeColor;
    newPSet.toR.Parse(toR);
    newPSet.toG.Parse(toG);
    newPSet.toB.Parse(toB);
    newPSet.toA.Parse(toA);
    newPSet.toL.Parse(toL);
    

    particleSets.Add(newPSet);
  }
  public bool usePreset(string presetName)
  {
    ParticleSet newPSet = new ParticleSet();
    // An unknown name makes this return false, and the half-configured set is dropped rather than
    // added.
    bool foundPreset = newPSet.usePreset(presetName);

    Logger.Log("   configuring Particle2DSpawnData with preset " + presetName);
    if (foundPreset)
    {
      particleSets.Add(newPSet);
      // Heart and Exclamation each add a second set of small copies of the same sprite. Neither
      // usePreset sets spawnOn, so both sets keep 0 and spawn together on the first unpaused
      // frame.
      if(presetName == "Heart")
      {
        ParticleSet smallHeart = new ParticleSet();
        smallHeart.usePreset("HeartsSmall");
        particleSets.Add(smallHeart);
      }
      else if(presetName == "Exclamation")
      {
        ParticleSet smallExclamation = new ParticleSet();
        smallExclamation.usePreset("ExclamationsSmall");
        particleSets.Add(smallExclamation);
      }
    }
    else
    {
      foundPreset = false;
      Logger.Log("   ERROR: no ParticleSystem2D preset " + presetName + " exists!");
    }
    return foundPreset;
  }
}
