/*
 * Drives one UI-image particle by hand. setProperties draws its motion, color, lifetime and spawn
 * offset from a ParticleSet, places and tints the image, and returns the offset it chose. step is
 * then called once per frame to move, rotate and recolor the particle, and it reports when the
 * lifetime has passed. Colors pass through fade-in, color-change and fade-out phases keyed off
 * timeAlive, and the velocity can be blended once toward a second draw. setProperties must run
 * before step, because step relies on the timings it computes.
 */
using System.Collections.Generic;
using UnityEngine;

public class Particle2DScript : MonoBehaviour
{
	public UnityEngine.UI.Image particleImg;

	//moving parameters
	private float gravity;
	/// <summary>
	/// Velocities are in units per second; step moves by yVel minus gravity, so positive gravity
	/// pulls the particle downward.
	/// </summary>
	private float xVel;
	private float yVel;

	private float rotSpd;
	private float decayX;
	private float decayY;


	private float xVelStart;
	private float yVelStart;

	private float xVel2;
	private float yVel2;

	/// <summary>
	/// rerolledVel being true means no velocity blend is pending; redirectVelCounter runs from 0 to
	/// 1 over one second of blending.
	/// </summary>
	private float rerollVelAt;
	private float redirectVelCounter;
	private bool rerolledVel;


	private bool rotating;


	//color parameters
	private Color startColor;
	private Color fadeInStartColor;
	private Color targetColor;


	private bool changingColor;
	private Color changeToColor;
	private float changeOverSeconds;
	private float changeCounter;

	/// <summary>
	/// fadeAtSecond is when fade-out begins: with lifeTime 3 and fadeAtPercent 0.8 it is 2.4, which
	/// leaves fadeOverSeconds at 0.6.
	/// </summary>
	private float fadeAtSecond;
	private float fadeOverSeconds;
	private float fadeOutCounter;
	private float fadeInOver;
	private float fadeInCounter;


	//misc
	private float timeAlive;


	private float size = 0.25f; //sets img scale - aesthetic
	private float gravityGrowth = 3.3f;

	//Colors
	private float R = 1f;
	private float G = 1f;
	private float B = 1f;
	private float A = 1f;
	private float L = 1f; //luminosity multiplier

	//Glow 
	private float glowStr = 1f;
	private Vector3 glowRGB = new Vector3( 1f, 1f, 1f );
	
	//Particle Lifetime
	private float fadeAtPercent = 0.8f;

	private float lifeTime = 3f; //total lifespan

	/// <summary>
	/// Velocities and gravity are multiplied by velocityScale, but rotation speed and decay rates
	/// are not. The return value is the spawn offset that was added to the image's local position.
	/// </summary>
	public Vector2 setProperties( Sprite newSprite, ParticleSet particleData, float velocityScale)
	{
		lifeTime = particleData.lifetime.ChooseFromRange();
		size = particleData.size.ChooseFromRange();

		gravity = particleData.gravity * velocityScale;
		gravityGrowth = particleData.gravityGrowth;

		xVel = particleData.xVel.ChooseFromRange() * velocityScale;
		yVel = particleData.yVel.ChooseFromRange() * velocityScale;
		rotSpd = particleData.rotSpd.ChooseFromRange();
		if( Mathf.Abs( rotSpd ) > 0.0001f ) { rotating = true; }
		decayX = particleData.decayX.ChooseFromRange();
		decayY = particleData.decayY.ChooseFromRange();

		rerollVelAt = particleData.rerollVelAt.ChooseFromRange();
		// A draw under 0.1 turns the redirect off; otherwise a second velocity is drawn now, and
		// step blends toward it later.
		if( rerollVelAt < 0.1f ) { rerolledVel = true; }
		else{
			xVelStart = xVel;
			yVelStart = yVel;

			xVel2 = particleData.xVel.ChooseFromRange() * velocityScale;
			yVel2 = particleData.yVel.ChooseFromRange() * velocityScale;
		}

		Vector2 startOffset = chooseSpawnPosition( particleData.xStart, particleData.yStart, particleData.enforceDistance, particleData.startPositions );
		Vector3 pos;
		// The offset is added to the image's current local position, so its existing placement
		// acts as the origin.
		pos = new Vector3( startOffset.x + particleImg.rectTransform.localPosition.x, startOffset.y + particleImg.rectTransform.localPosition.y );
		particleImg.rectTransform.localPosition = pos;

		particleImg.rectTransform.Rotate( Vector3.forward * particleData.rotStart.ChooseFromRange() );
		
		fadeAtPercent = particleData.fadeAtPercent.ChooseFromRange();

		fadeAtSecond = fadeAtPercent * lifeTime;
		fadeOverSeconds = lifeTime - fadeAtSecond;
		fadeInOver = particleData.fadeInOver;

		R = particleData.R.ChooseFromRange();
		G = particleData.G.ChooseFromRange();
		B = particleData.B.ChooseFromRange();
		A = particleData.A.ChooseFromRange();
		L = particleData.L.ChooseFromRange();

		changingColor = particleData.changeColor;
		if( changingColor )
		{
			changeToColor = new Color();
			float changeL = particleData.toL.ChooseFromRange();
			changeToColor.r = particleData.toR.ChooseFromRange() * changeL;
			changeToColor.g = particleData.toG.ChooseFromRange() * changeL;
			changeToColor.b = particleData.toB.ChooseFromRange() * changeL;
			changeToColor.a = particleData.toA.ChooseFromRange();
			// This equals fadeAtSecond, so the color change finishes exactly when fade-out starts,
			// e.g. at 2.4 of 3 seconds.
			changeOverSeconds = lifeTime - fadeOverSeconds;
		}

		glowStr = particleData.glowStr;
		glowRGB = particleData.glowRGB;
		particleImg.material.SetColor( "_GlowColor", new Color( glowRGB[ 0 ] * glowStr, glowRGB[ 1 ] * glowStr, glowRGB[ 2 ] * glowStr ) );

		if( newSprite != null ) { particleImg.sprite = newSprite; }

		particleImg.rectTransform.localScale = new Vector3( size, size, size );
		

		//initialize appearance
		Color myC = new Color();
		myC.r = R * L;
		myC.g = G * L;
		myC.b = B * L;
		myC.a = A;
		particleImg.color = myC;
		startColor = myC;

		fadeInStartColor = myC;
		fadeInStartColor.a = 0.0f;
		// With a fade-in, the image starts fully transparent, and step lerps it up to startColor.
		if( fadeInOver > 0.0f ) { particleImg.color = fadeInStartColor; }

		// The fade-out target keeps the final RGB (the changed color when changing) with zero
		// alpha, so fading only lowers opacity.
		targetColor = myC;
		targetColor.a = 0.0f;
		if( changingColor )
		{
			targetColor.r = changeToColor.r;
			targetColor.g = changeToColor.g;
			targetColor.b = changeToColor.b;
		}else{
			targetColor.r = R * L;
			targetColor.g = G * L;
			targetColor.b = B * L;
		}

		return new Vector2( startOffset.x, startOffset.y );
	}

	private Vector2 chooseSpawnPosition( floatRng xRange, floatRng yRange, float enforceDistance, List<Vector2> fromPoints )
	{
		// The position is redrawn up to 15 times until it lies at least enforceDistance from every
		// point in fromPoints. If the 15th try fails, the position drawn after it is returned
		// without a check.
		Vector2 pos = new Vector2( xRange.ChooseFromRange(), yRange.ChooseFromRange() );
		if( enforceDistance > 0.0f && fromPoints != null && fromPoints.Count > 0 )
		{
			bool wentFarEnough = false;
			for( int attempt = 0; attempt < 15 && !wentFarEnough; attempt ++ )
			{
				bool allGood = true;
				for( int i = 0; i < fromPoints.Count; i ++ )
				{
					if( Vector2.Distance( pos, fromPoints[ i ] ) < enforceDistance )
					{
						allGood = false;
						break;
					}
				}
				if( allGood )
				{
					wentFarEnough = true;
				}else{
					pos = new Vector2( xRange.ChooseFromRange(), yRange.ChooseFromRange() );
				}
			}
		}
		return pos;
	}

	private void applyDecay( float currDeltaTime )
	{
		// Each call scales by a fraction of the frame: decayX 0.5 at dt 0.02 cuts xVel by 1%,
		// while gravityGrowth 3.3 raises gravity by 6.6%.
		xVel -= xVel * decayX * currDeltaTime;
		yVel -= yVel * decayY * currDeltaTime;
		gravity += gravity * gravityGrowth * currDeltaTime;
	}
	
	//will return true if it needs to be destroyed
	public bool step()
	{
		bool toReturn = false;
		
		//move
		particleImg.transform.position = new Vector3( particleImg.transform.position.x + ( Time.deltaTime * xVel ),
														particleImg.transform.position.y + ( Time.deltaTime * ( yVel - gravity ) ),
														particleImg.transform.position.z );
		//rotate
		if( rotating )
		{
			particleImg.transform.Rotate( Vector3.forward * Time.deltaTime * rotSpd );
		}

		//apply decay/gravity growth
		applyDecay( Time.deltaTime );


		// The phases below are exclusive and checked in order: expired, fading in, fading out,
		// then changing color. A fade-in therefore delays the color-change counter, which only
		// advances outside the fade-in.
		timeAlive += Time.deltaTime;

		//destroy?
		if( timeAlive > lifeTime )
		{
			toReturn = true;

		}
		else if( timeAlive < fadeInOver ) //fading in? lerp between colors
		{
			fadeInCounter += Time.deltaTime / fadeInOver;
			Color newColor = Color.Lerp( fadeInStartColor, startColor, fadeInCounter );
			particleImg.color = newColor;
		}
		//fading out? lerp between colors too
		else if( timeAlive >= fadeAtSecond )
		{
			fadeOutCounter += Time.deltaTime / fadeOverSeconds;
			
			Color newColor;
			if( changingColor )
			{
				// When the color is changing, fade-out starts from changeToColor, which has the
				// same RGB as targetColor, so only the alpha falls.
				newColor = Color.Lerp( changeToColor, targetColor, fadeOutCounter );
			}else{
				newColor = Color.Lerp( startColor, targetColor, fadeOutCounter );
			}
			
			particleImg.color = newColor;
		}
		else if( changingColor )
		{
			changeCounter += Time.deltaTime / changeOverSeconds;
			Color newColor = Color.Lerp( startColor, changeToColor, changeCounter );
			particleImg.color = newColor;
		}



		// Once timeAlive passes rerollVelAt, velocity blends linearly from the start velocity to
		// the second draw over one second, and then the redirect ends. During the blend this
		// overwrites the decay that applyDecay applied earlier in the same frame.
		if( !rerolledVel )
		{
			if( timeAlive > rerollVelAt )
			{
				if( redirectVelCounter < 1.0f )
				{
					redirectVelCounter += Time.deltaTime / 1.0f;
					xVel = Mathf.Lerp( xVelStart, xVel2, redirectVelCounter );
					yVel = Mathf.Lerp( yVelStart, yVel2, redirectVelCounter );
				}else{
					rerolledVel = true;
				}
			}
		}
		

		return toReturn;
	}


}
