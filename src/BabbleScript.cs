using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class BabbleScript : MonoBehaviour {
	//in FE6, Priscilla's voice distinctively sounds flat or "Scandinavian/French-accented" -- I wanted to capture that, by instituting syllables & making the syllables snap between pitches
	//I primarily wanted it for Marisa, as I figured it would help to separate her from the "Onii-chan" child character archetype

	//Anyway, "voice babbling" is when a character makes gibberish speech sounds instead of actual letters -- it can be to signify fear, mental instability, or being young
	//I also use it to represent the noises that the Gremory make.
	//This script helps me to assign that babbling to a character portrait, rather than just making the game play a sound..
	public bool playing = false;
	private float nextDelay = 0;
	private int syllableCount = 0;

	//if I have a list of preset voices we need a variable to represent which one to use and then a list or string of names to configure it with
	public int presetIndex = 0;
	public string[] presetNames = new string[] { "Female", "Male", "LissitFemale", "LissitMale"};

	//the list to choose between syllables, and a list to choose between ends of words:
	public List<AudioClip> femSyllables;
	public List<AudioClip> femSyllEnds;
	public List<AudioClip> mascSyllables;
	public List<AudioClip> mascSyllEnds;
	public List<AudioClip> lissitFemSyllables;
	public List<AudioClip> lissitFemSyllEnds;
	public List<AudioClip> lissitMascSyllables;
	public List<AudioClip> lissitMascSyllEnds;
	public List<AudioClip> golemSyllables;

	public intRng wordLengthRange = new intRng(2, 5);
	private int wordLength = 3;

	public floatRng syllableDelay = new floatRng(0.2f,0.3f);
	public floatRng wordDelay = new floatRng(0.7f, 1f);
	private bool hasSetBabbler = false;
	public string voiceSet = "";
    public floatRng speakerPitchRng = new floatRng(1f,1f);//only soundMan uses this model
    private List<AudioClip> loadedSyllables;
	private List<AudioClip> loadedSyllEnds;
	private Coroutine babbleRoutine;
	private int lastClipPos = -1;

	void Start () {
	}
	
	public void startWithPreset(string presetName) {
		stopBabble();
		setNewBabbler(presetName, 1f);
		initiateBabble();
	}
	public void clearBabbler() {
		hasSetBabbler = false;
	}
	public void setNewBabbler(string newVoiceType, float newBasePitch) {
		Logger.Log("running setNewBabbler() in BabbleScript!");
		if (newVoiceType != null) {
			Logger.Log("   newVoiceType = " + newVoiceType);
			voiceSet = newVoiceType;
			setSyllableList(newVoiceType);
			hasSetBabbler = true;
		} else {Logger.Log("ERROR: voiceSet is null!");}
		if (newBasePitch > 0) {
			Logger.Log("   newBasePitch = " + newBasePitch);
			// Each syllable's pitch is drawn from plus or minus 10% of the base; a base of 1.2
			// gives 1.08 to 1.32.
			floatRng pitchRng = new floatRng(0.9f*newBasePitch, 1.1f*newBasePitch);	
			setPitch(pitchRng);
		} else {Logger.Log("ERROR: voicePItch is " + newBasePitch + "!");}
	}
	private void setSyllableList(string voiceType) {
		if (voiceType == "Female") {
			loadedSyllables = femSyllables;
			loadedSyllEnds = femSyllEnds;
		} else if (voiceType == "Male") {
			loadedSyllables = mascSyllables;
			loadedSyllEnds = mascSyllEnds;
		} else if (voiceType == "LissitFemale") {
			loadedSyllables = lissitFemSyllables;
			loadedSyllEnds = lissitFemSyllEnds;
		} else if (voiceType == "LissitMale") {
			loadedSyllables = lissitMascSyllables;
			loadedSyllEnds = lissitMascSyllEnds;
		} else if (voiceType == "Golem") {
			loadedSyllables = golemSyllables;
			// Golem uses one list for both middle and final syllables.
			loadedSyllEnds = golemSyllables;
		} else {
			loadedSyllables = mascSyllables;
			loadedSyllEnds = mascSyllEnds;
		}
	}
    private void setPitch(floatRng newPitchRange) {//this is only used by soundman to draw random pitch tones from a range
		speakerPitchRng = newPitchRange;
	}

	public void initiateBabble() {
		Logger.Log("running initiateBabble() in BabbleScript! hasSetBabbler? " + hasSetBabbler);
		nextDelay = syllableDelay.ChooseFromRange();
		wordLength = wordLengthRange.ChooseFromRange();
		if (hasSetBabbler) {
			// Both lists must be non-empty, since keepBabbling picks from either one.
			if (loadedSyllables.Count > 0 && loadedSyllEnds.Count > 0) {
				stopBabble();
				playing = true;
				babbleRoutine = StartCoroutine(keepBabbling());
			} else {Logger.Log("ERROR: one or more AudioClip lists in BabbleScript are empty!");}
		} else {Logger.Log("ERROR: haven't yet set babbler in BabbleScript!");}
	}
	public void stopBabble() {
		if (babbleRoutine != null) {
			playing = false;
			StopCoroutine(babbleRoutine);
			babbleRoutine = null;
		}
	}
	/// <summary>
	/// Each run plays one syllable, and playSyllable starts the next run while playing is true, so
	/// stopBabble only needs to stop the latest routine.
	/// </summary>
	IEnumerator keepBabbling() {
		yield return new WaitForSeconds(nextDelay);

		var syllPool = loadedSyllables;
		// The last syllable of a word comes from the ending list; syllableCount keeps going across
		// calls so words continue after a restart.
		if (syllableCount == wordLength-1) {
			syllPool = loadedSyllEnds;
			lastClipPos = -1;//I want the last syllable of each word to sound "fresh" -- I'm clearing out the last clip position to ensure that syllable can't be the same as the one just played
		}

		if (syllPool.Count > 0) {
			//choose from the right list
			int clipPos = 0, rngAttempts = 0;
			do {
				clipPos = Util.getRandomInt(0, syllPool.Count);
				rngAttempts++;
			} while (clipPos == lastClipPos && rngAttempts < 20);
			lastClipPos = clipPos;
			AudioClip babbleSound = syllPool[clipPos];
			playSyllable(babbleSound);

			syllableCount += 1;
			if (syllableCount >= wordLength) {
				syllableCount = 0;
				wordLength = wordLengthRange.ChooseFromRange();
				// Delays are divided by the dialogue speed, so a speed of 2 halves the pauses.
				nextDelay = ( wordDelay.ChooseFromRange() / Util.dialogueSpeed );
			} else {
				nextDelay = ( syllableDelay.ChooseFromRange() / Util.dialogueSpeed );
			}
		}
	}

	private void playSyllable(AudioClip babbleSound) {
		if (SoundManager.player != null) {
			SoundManager.player.playDialogue("",babbleSound, speakerPitchRng, 24f);
		}
		if (playing == true) {
			babbleRoutine = StartCoroutine(keepBabbling());
		}
	}
}
