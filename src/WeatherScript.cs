/*
 * Drives a single precipitation particle system for weather effects, setting its material, speed,
 * size, density, tilt, wind and noise. initiatePropertyChange stops the system first. Once the
 * system has been started before, it waits one particle lifetime in a coroutine so the old
 * particles die out. setProperties then reconfigures the system and restarts it. Only the name
 * "precipitation" changes properties; startSystem and stopSystem also accept "all", which acts on
 * the same system.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeatherScript : MonoBehaviour
{
    /// <summary>
    /// Base local position of the emitter. setProperties shifts its x against the wind force.
    /// </summary>
    Vector3 precipitationSystemPos = new Vector3(4, 16, -9.3f);
    public ParticleSystem precipitationSystem;


    public Material lavaDrop;
    public Material snowFlake;
    public Material rainStreak;
    public Material waterDrop;
    /// <summary>
    /// Keyed by the short names lava, snow, rain and water, and built on the first lookup.
    /// </summary>
    Dictionary<string, Material> particleDictionary;

    bool started;

    Material getparticleMaterial(string materialName)
    {
        Material foundMaterial = snowFlake;
        createParticleDictionary();
        particleDictionary.TryGetValue(materialName, out foundMaterial);
        return foundMaterial;
    }

    public void initiatePropertyChange(string systemName, string particleMaterial, float speed, float particleSizeMin, float particleSizeMax,
        float emissionRate, float startRotationX, float xForce, bool noiseOn)
    {
        float waitTime = 0f;
        if (systemName == "precipitation")
        {
            ParticleSystem.MainModule mainModule = precipitationSystem.main;
            // Before any start there are no particles to wait for, so the change applies at once.
            if (started)
            {
                // Reads the constant lifetime set by the last setProperties call.
                waitTime = mainModule.startLifetime.constant;
            }
        }

        Logger.Log("   initiating particle system change in WeatherScript; stopping " + systemName + " and waiting " + waitTime + " seconds for old particles to clear...");

        stopSystem(systemName);

        if (waitTime == 0)
        {
            setProperties(systemName, particleMaterial, speed, particleSizeMin, particleSizeMax, emissionRate, startRotationX, xForce, noiseOn);
        }
        else
        {
            StartCoroutine(waitToSetProperties(waitTime, systemName, particleMaterial, speed, particleSizeMin, particleSizeMax, emissionRate, startRotationX, xForce, noiseOn));
        }
    }

    public IEnumerator waitToSetProperties(float waitTime, string systemName, string particleMaterial, float speed, float particleSizeMin, float particleSizeMax,
        float emissionRate, float startRotationX, float xForce, bool noiseOn)
    {
        yield return new WaitForSeconds(waitTime);
        setProperties(systemName, particleMaterial, speed, particleSizeMin, particleSizeMax, emissionRate, startRotationX, xForce, noiseOn);
    }

    public void setScale(string systemName, float newScale)
    {
        Logger.Log("now running setProperties() in WeatherScript!");
        if (systemName == "precipitation")
        {
            ParticleSystem.ShapeModule shapeModule = precipitationSystem.shape;
            // Only the x scale varies; y and z stay fixed at 0.6 and 1.
            shapeModule.scale = new Vector3(newScale, 0.6f, 1f);
        }
    }

    public void setProperties(string systemName, string particleMaterial, float speed, float particleSizeMin, float particleSizeMax,
        float emissionRate, float startRotationX, float xForce, bool noiseOn)
    {
        Logger.Log("now running setProperties() in WeatherScript!");
        if (systemName == "precipitation")
        {
            ParticleSystem.MainModule mainModule = precipitationSystem.main;
            ParticleSystem.EmissionModule emissionModule = precipitationSystem.emission;
            ParticleSystem.NoiseModule noiseModule = precipitationSystem.noise;
            ParticleSystem.ForceOverLifetimeModule forceModule = precipitationSystem.forceOverLifetime;

            if (particleMaterial != null)
            {
                Logger.Log("   precipitation particleMaterial = " + particleMaterial);
                // An empty name keeps the current material.
                if (particleMaterial != "")
                {
                    precipitationSystem.GetComponent<Renderer>().material = getparticleMaterial(particleMaterial);
                }
            }
            else
            {
                Logger.Log("ERROR: precipitation particleMaterial is null");
            }

            // A max size of 0 or less keeps the existing start size.
            if (particleSizeMax > 0)
            {
                mainModule.startSize = new ParticleSystem.MinMaxCurve(particleSizeMin, particleSizeMax);
            }

            mainModule.startSpeed = speed;
            emissionModule.rateOverTime = emissionRate;
            forceModule.x = xForce;

            // The emitter moves opposite the wind so particles drift across the view. For example,
            // xForce 0.3 moves x from 4 to 1.
            Vector3 newPos = new Vector3(precipitationSystemPos.x + (-10f * xForce), precipitationSystemPos.y, precipitationSystemPos.z);
            precipitationSystem.transform.localPosition = newPos;

            mainModule.startRotation3D = true;
            // startRotationX arrives in degrees and is converted to the radians the particle
            // system uses, so 90 becomes about 1.571.
            mainModule.startRotationX = startRotationX * 0.017453292519943295f;
            mainModule.startRotationY = 0f;
            mainModule.startRotationZ = 0f;

            noiseModule.enabled = noiseOn;

            // Lifetime is 10 / speed, clamped to 1.5..15 s. Speed 2 gives 5 s. Speed 10 gives 1,
            // which is raised to 1.5. Speed 0 gives infinity, which is held at 15.
            float lifetimeCalc = 5f * (2f / speed);
            if (lifetimeCalc < 1.5f)
            {
                lifetimeCalc = 1.5f;
            }
            else if (lifetimeCalc > 15f)
            {
                lifetimeCalc = 15f;
            }
            mainModule.startLifetime = lifetimeCalc;
        }
        // Runs for any system name and marks the script as started, so the next
        // initiatePropertyChange waits for the old particles to die out.
        startSystem(systemName);
    }

    void createParticleDictionary()
    {
        // The null check stops the dictionary from being rebuilt, which would also throw on the
        // repeated keys.
        if (particleDictionary == null)
        {
            particleDictionary = new Dictionary<string, Material>();
            particleDictionary.Add("lava", lavaDrop);
            particleDictionary.Add("snow", snowFlake);
            particleDictionary.Add("rain", rainStreak);
            particleDictionary.Add("water", waterDrop);
        }
    }

    public void startSystem(string systemName)
    {
        Logger.Log("running startSystem() in WeatherScript; systemName = " + systemName);
        // With only one system, "all" and "precipitation" do the same thing.
        if (systemName == "all")
        {
            ParticleSystem.EmissionModule em0 = precipitationSystem.emission;
            em0.enabled = true;
            if (!precipitationSystem.isPlaying)
            {
                precipitationSystem.Play();
            }
        }
        else if (systemName == "precipitation")
        {
            ParticleSystem.EmissionModule em0 = precipitationSystem.emission;
            em0.enabled = true;
            if (!precipitationSystem.isPlaying)
            {
                precipitationSystem.Play();
            }
        }
        Logger.Log("   precipitationSystem.isPlaying = " + precipitationSystem.isPlaying);
        started = true;
    }

    public void stopSystem(string systemName)
    {
        Logger.Log("running stopSystem() in WeatherScript; systemName = " + systemName);
        if (systemName == "all")
        {
            // Emission is disabled and then the system is stopped, which halts new particles and
            // lets the live ones play out rather than vanish.
            ParticleSystem.EmissionModule em0 = precipitationSystem.emission;
            em0.enabled = false;
            if (precipitationSystem.isPlaying)
            {
                precipitationSystem.Stop();
            }
        }
        else if (systemName == "precipitation")
        {
            ParticleSystem.EmissionModule em0 = precipitationSystem.emission;
            em0.enabled = false;
            if (precipitationSystem.isPlaying)
            {
                precipitationSystem.Stop();
            }
        }
        Logger.Log("   precipitationSystem.isPlaying = " + precipitationSystem.isPlaying);
    }
}
