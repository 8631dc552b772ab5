/*
 * Spawns and steps 2D particles from a queue of ParticleSet entries. passData appends sets to
 * spawnData and creates, once, the template object that every particle is cloned from, so it must
 * run before any set spawns. startSystem unpauses and zeroes spawnTimer. Each Update then steps
 * the live particles, destroys the finished ones, and spawns every unspawned set whose spawnOn
 * time has been reached. A set with loopAfter > 0 stays queued and is re-armed every loopTimer
 * seconds; any other set is removed once it has spawned.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleSystem2DScript : MonoBehaviour
{
  public int presetIndex = 0;
  /// <summary>
  /// Every name here matches a branch of ParticleSet.usePreset, so each one is valid for
  /// startWithPreset.
  /// </summary>
  public string[] presetNames ={
    "CoinFountain",
    "Exclamation",
    "Exclamations",
    "ExclamationsSmall",
    "FoodFountain",
    "Heart",
    "Hearts",
    "HeartsDrop",
    "HeartsSmall",
    "SparkleBurst",
    "SparkleFountain",
    "Sparkles",
    "Fireflies",
    "Ash",
    "Rain",
    "Heavy Rain",
    "Storm",
    "Snow",
    "Heavy Snow",
    "Blizzard",
  };

  /// <summary>
  /// Remembers the last loaded sprite name, so Resources.Load runs only when consecutive spawns use
  /// a different sprite.
  /// </summary>
  string lastSpriteName = "";
  private GameObject particleInstance;
  private Sprite particleSprite;

  public float velocityScale = 1;             //for making spawns move slower or faster, depending on the situation
  /// <summary>
  /// Holds the inspector value of velocityScale, captured in Start. For example, with an inspector
  /// value of 2, passData with systemScale 1.5 gives 3, and later calls start from 2 again instead
  /// of compounding.
  /// </summary>
  public float baseVelScale = 1;

  List<ParticleSet> spawnData = new List<ParticleSet>();
  List<Particle2DScript> particles = new List<Particle2DScript>();

  public float spawnTimer;
  public bool paused = true;
  public bool looping;
  public float loopTimer = 200;
  void Start()
  {
    baseVelScale = velocityScale;
  }
  public void startWithPreset(string presetName)
  {
    // Only queued sets are cleared here; live particles keep moving. An unknown preset name adds
    // no set, so the system starts with nothing to spawn.
    clearSpawnData();
    List<Particle2DSpawnData> tempList = new List<Particle2DSpawnData>();
    
    Particle2DSpawnData newData = new Particle2DSpawnData();
    newData.usePreset(presetName);
    
    tempList.Add(newData);
    // Passing 1 resets the scale to baseVelScale, so calling this repeatedly keeps the scale
    // at the inspector value.
    passData(tempList, 1);
    startSystem();
  }

  public void passData(List<Particle2DSpawnData> newSpawnData, float systemScale)
  {
    velocityScale = baseVelScale * systemScale;
    
    //Create the object we will use to create the particles
    if (particleInstance == null)
    {
      particleInstance = Instantiate(Resources.Load("Particle2D"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
      particleInstance.GetComponent<SpriteRenderer>().sortingOrder = -1;
    }
    
    //iterate through the spawnData passed to us and assign it into our spawnData variable
    for (int i = newSpawnData.Count - 1; i >= 0; i -= 1)
    {
      for (int s = 0; s < newSpawnData[i].particleSets.Count; s++)
      {
        Logger.Log("  * newSpawnData will spawn " + newSpawnData[i].particleSets[s].numToSpawn.ToString() + " " + newSpawnData[i].particleSets[s].particleSprite + " particles at time " + newSpawnData[i].particleSets[s].spawnOn.ToString() + " for " + newSpawnData[i].particleSets[s].lifetime.ToString() + " seconds");
        // The caller's ParticleSet object is queued, not a copy, so changes to spawned and
        // startPositions also show up in that object.
        spawnData.Add(newSpawnData[i].particleSets[s]);
      }
    }
  }

  public void clearSpawnData() { spawnData = new List<ParticleSet>(); }

  public void startSystem()
  {
    Logger.Log("running startSystem() in ParticleSystem2DScript");
    togglePause(false, true);
  }

  public void stopSystem()
  {
    Logger.Log("running stopSystem() in ParticleSystem2DScript");
    looping = false;
    // Already spawned particles continue to step until they finish, and paused is left as it is.
    spawnData = new List<ParticleSet>();
  }

  public void clearParticles()
  {
    for (int i = particles.Count - 1; i >= 0; i -= 1)
    {
      Destroy(particles[i].gameObject);
    }
    particles = new List<Particle2DScript>();
  }

  public void destroyParticles()
  {
    clearParticles();
    // Clearing the reference makes the next passData load the template again.
    Destroy(particleInstance);
    particleInstance = null;
  }
  

  public void togglePause(bool shouldPause, bool resetTimer)
  {
    paused = shouldPause;
    if (resetTimer)
    {
      // spawnOn times are measured from this reset.
      spawnTimer = 0;
    }
  }

  void Update()
  {
    if (!paused)
    {
      // Every loopTimer seconds, the spawned flag on all queued sets is cleared so each one spawns
      // again. For example, Snow with loopAfter 0.27 releases 4 to 7 flakes about every 0.27 s.
      if (looping && spawnTimer >= loopTimer)
      {
        spawnTimer = 0;
        for (int sdi = spawnData.Count - 1; sdi >= 0; sdi -= 1)
        {
          spawnData[sdi].spawned = false;
        }
      }

      for (int i = particles.Count - 1; i >= 0; i -= 1)
      {
        // The list is walked backward so that RemoveAt does not skip the next particle.
        if (particles[i].step())
        {
          Destroy(particles[i].gameObject);
          particles.RemoveAt(i);
        }
      }

      for (int sdi = spawnData.Count - 1; sdi >= 0; sdi -= 1)
      {
        if (spawnTimer >= spawnData[sdi].spawnOn)
        {
          if (!spawnData[sdi].spawned)
          {
            //Play sound effect if there is one
            if(spawnData[sdi].soundEffect != "" && SoundManager.player != null)
            {
              SoundManager.player.playSound(spawnData[sdi].soundEffect, null);
            }

            int amountToSpawn = spawnData[sdi].numToSpawn.ChooseFromRange();

            // looping and loopTimer are shared by all sets, so they follow the set spawned last.
            // Because this loop runs from the end of the list, the lowest-index set due in a frame
            // decides them.
            if(spawnData[sdi].loopAfter > 0)
            {
              loopTimer = spawnData[sdi].loopAfter;
              looping = true;
            }
            else
            {
              looping = false;
            }

            if(lastSpriteName != spawnData[sdi].particleSprite)
            {
              particleSprite = Resources.Load<Sprite>("Particles/Sprites/" + spawnData[sdi].particleSprite);
              lastSpriteName = spawnData[sdi].particleSprite;
            }

            for (int si = 0; si < amountToSpawn; si += 1)
            {
              GameObject particleObject = Instantiate(particleInstance);
              particleObject.transform.SetParent(gameObject.transform, false);

              Particle2DScript particle = particleObject.GetComponent<Particle2DScript>();
              // setProperties configures the clone from the set and velocityScale. It returns a
              // position that is appended to the set's startPositions, which keeps growing on each
              // loop.
              spawnData[sdi].startPositions.Add(particle.setProperties(particleSprite, spawnData[sdi], velocityScale));
              particles.Add(particle);
            }
            spawnData[sdi].spawned = true;

            if (!looping)//we dont want to remove the data if we're looping, we want it the same all over again
            {
              spawnData.RemoveAt(sdi);
            }
          }
        }
      }
      // The timer advances after spawning, so a set with spawnOn 0 spawns on the first unpaused
      // frame.
      spawnTimer += Time.deltaTime;
    }
  }
}
