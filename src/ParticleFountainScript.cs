/*
 * Spawns and tracks a group of prefab particle systems on this object. spray maps a type name to
 * one or two prefabs, parents them here and plays them, and Update then checks every frame whether
 * any of them is still alive. Once none is, kill stops and clears them and asks the parent's
 * BattlefieldScript, or else its MapEditorScript, to remove this fountain by id. pause freezes or
 * resumes the systems through playbackSpeed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleFountainScript : MonoBehaviour
{
	private List<ParticleSystem> particleSystems = new List<ParticleSystem>();
	
	public int id;
	
	public int yCoordinate;
	
	public bool paused; //if true, then pause all particles
	
	
	public PromotionAnimScript promoAnimScript; //for promotion animations
	
	private BattlefieldScript battlefieldScript;
	private MapEditorScript mapEditorScript;
	
	//spraying particle emission for this object
	public void spray( string sprayType, int yCoord, GameObject theParent ){
		// "None" does nothing, and any name not listed falls back to SparkShowerFX. yCoordinate is
		// set before any addParticleSystem call because that method uses it for sort order.
		if(sprayType != "None"){
			battlefieldScript = theParent.GetComponent<BattlefieldScript>();
			mapEditorScript = theParent.GetComponent<MapEditorScript>();
			
			yCoordinate = yCoord;
			
			if( sprayType == "Unit Death" ){
				addParticleSystem("SmokeRing2FX");
				addParticleSystem("SmokePuffFX");
			}
			else if(sprayType == "Smoke"){
				addParticleSystem("SmokePuffFX");
			}
			else if(sprayType == "Landing Smoke"){
				addParticleSystem("SmokeRingFX");
			}
			else if(sprayType == "Landing Snow"){
				addParticleSystem("SnowRingFX");
				addParticleSystem("SnowShowerFX");
			}
			else if(sprayType == "Snow"){
				addParticleSystem("SnowShowerFX");
			}
			else if(sprayType == "SnowRing"){
				addParticleSystem("SnowRingFX");
			}
			else if(sprayType == "SnowPuff"){
				addParticleSystem("SnowPuffFX");
			}
			else if(sprayType == "Water"){
				addParticleSystem("WaterSprayFX");
			}
			else if(sprayType == "Lava"){
				addParticleSystem("LavaSprayFX");
			}
			else if(sprayType == "Sparkle Burst"){
				addParticleSystem("SparkleBurstFX");
			}
			else if(sprayType == "Promotion"){
				addParticleSystem("PromotionFX");
			}
			else{
				addParticleSystem("SparkShowerFX");
			}

			for( int i = particleSystems.Count - 1; i >= 0; i -- )
			{
				particleSystems[ i ].Play();
			}
			
		}
	}
	
	
	//Sprays particles onto this object
	private void addParticleSystem( string particleSystemName ){
		Logger.Log( "      running addParticleSystem( " + particleSystemName + " ) in ParticleFountainScript" );
		// The prefab is loaded from Resources under Particles/ and created at the origin, then
		// moved to this object's position.
		GameObject instantiatedParticleSystem = Instantiate( Resources.Load("Particles/"+particleSystemName), new Vector3(0,0,0), Quaternion.identity ) as GameObject;
		ParticleSystem ps = instantiatedParticleSystem.GetComponent<ParticleSystem>() as ParticleSystem;
		ps.transform.SetParent( transform );
		ps.transform.rotation = transform.rotation;
		Vector3 mod = new Vector3( transform.position.x, transform.position.y, transform.position.z );
		
		// The promotion effect sits 2 units higher and 0.4 lower in z. Its PromotionAnimScript is
		// kept for passPromotionData, which only works after a "Promotion" spray.
		if( particleSystemName == "PromotionFX" )
		{
			mod.y += 2f;
			mod.z -= 0.4f;
			
			promoAnimScript = instantiatedParticleSystem.GetComponentInChildren<PromotionAnimScript>();
		}
		
		ps.transform.position = mod;
		
		Renderer rend = ps.GetComponent<Renderer>();
		// Sort order grows with the row, so rows stay three orders apart; for example, yCoord 5
		// gives order 13.
		rend.sortingOrder = yCoordinate * 3 - 2;
		if( particleSystemName == "Unit Death" )
		{
			rend.sortingOrder += 2;
		}
		
		particleSystems.Add(ps);
	}
	
	public void passPromotionData( ControllerScript _controllerScript, int _uniqueID, string _spriteSet )
	{
		Logger.Log( "      running passPromotionData() in ParticleFountainScript" );
		if( promoAnimScript != null )
		{
			promoAnimScript.passData( _controllerScript, _uniqueID, _spriteSet );
		}else{
			Logger.Log( "ERROR: promoAnimScript is null!" );
		}
	}
	
	
	private void checkForDeath()
	{
		//check each ParticleEmitter
		bool anyStillAlive = false;
		
		// An empty list counts as dead, so kill runs whenever no systems are held, including
		// before spray has been called.
		for( int i = particleSystems.Count - 1; i >= 0; i -- )
		{
			if( particleSystems[ i ].IsAlive() )
			{
				anyStillAlive = true;
				break;
			}
		}
		
		//if all particle emitters are dead, then move on
		if( !anyStillAlive )
		{
			kill();
		}
	}
	
	public void pause( bool shouldPause )
	{
		paused = shouldPause;
		if( !shouldPause )
		{
			
			for( int i = particleSystems.Count - 1; i >= 0; i -- )
			{
				particleSystems[ i ].playbackSpeed = 1.0f;
			}
		}else{
			
			for( int i = particleSystems.Count - 1; i >= 0; i -- )
			{
				// A playback speed of 0 freezes the systems in place without stopping or clearing
				// them; the paused field itself is only recorded.
				particleSystems[ i ].playbackSpeed = 0.0f;
			}
		}
	}
	
	
	//Stops and clears all particles, then tells battlefieldScript or mapEditorScript to remove you from the dictionary of particle fountains
	void kill()
	{
		for( int i = particleSystems.Count - 1; i >= 0; i -- )
		{
			particleSystems[ i ].Stop();
			particleSystems[ i ].Clear();
		}
		particleSystems = new List<ParticleSystem>();

		
		// If both components are present, only the battlefield is told to remove this fountain.
		if( battlefieldScript != null ){
			battlefieldScript.removeParticleFountain(id);
		}else if( mapEditorScript != null ){
			mapEditorScript.removeParticleFountain(id);
		}
	}
	
	
	// Update is called once per frame
	void Update () {
		//check for deactivation of particle emitters
		checkForDeath();
	}

}
