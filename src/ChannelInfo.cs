/*
 * Holds one audio channel's state: sound name, volumes, fade rate, dialogue and lock flags, plus a
 * play timer that advances only after restartTimer.
 */
using UnityEngine;


public class ChannelInfo : MonoBehaviour {
	public int num = 0;
	public string soundName = "";
	public bool isTiming = false;
	public float playTime = 0;
	public float volume = 1.0f;
	public float separatedVolume = 1.0f;
	public bool playingDialogue = false;
	public bool locked = false;
	public float volumeVector = 0.0f;
	public void restartTimer() {
		isTiming = true;
		playTime = 0;
	}
	
	public void incrementTime(float amount) {
		if (isTiming) {
			playTime += amount;
		}
	}
	
	public float getPlayTime() {
		return playTime;
	}
	
	/// <summary>
	/// Volumes, fade rate and the dialogue flag keep their current values here.
	/// </summary>
	public void reset(int newNum) {
		num = newNum;
		soundName = "";
		playTime = 0;
		isTiming = false;
		locked = false;
	}
}
