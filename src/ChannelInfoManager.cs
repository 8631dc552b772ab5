using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Stores per-channel state by index. Every accessor ignores indices outside 0..Count-1 and returns
/// a fallback instead of throwing.
/// </summary>
public class ChannelInfoManager : MonoBehaviour {
	public List<ChannelInfo> channelInfo = new List<ChannelInfo>();
	// This array makes a list of the channels currently undergoing a fade.
	// Fading is time-costly, and having a place to look for fading channels makes it possible to end fading for a song a lot sooner, which can be helpful for a variety of reasons.
	public List<int> channelsFading = new List<int>();
	public bool anyChannelIsFading;

	// Setup functions are called by AudioManager here; sets and manages data.
	// ---------------------------------------------------------
	public void setChannelSound(int channelNum, string setTo) {
		if (channelNum > -1 && channelNum < channelInfo.Count) {
			channelInfo[channelNum].soundName = setTo;
			channelInfo[channelNum].playingDialogue = false;
		}
	}
	public void markChannelDialogue(int channelNum) {
		if (channelNum > -1 && channelNum < channelInfo.Count) {
			channelInfo[channelNum].playingDialogue = true;
		}
	}
	public void removeChannelDialogue(int channelNum) {
		if (channelNum > -1 && channelNum < channelInfo.Count) {
			channelInfo[channelNum].playingDialogue = false;
		}
	}
	public bool isChannelDialogue(int channelNum) {
		bool answer = false;
		if (channelNum > -1 && channelNum < channelInfo.Count) {
			answer = channelInfo[channelNum].playingDialogue;
		}
		return answer;
	}
	public void setChannelVolume(int channelNum, float setTo, float channelVolumeAlone) {
		if (channelNum > -1 && channelNum < channelInfo.Count) {
			channelInfo[channelNum].volume = setTo;
			channelInfo[channelNum].separatedVolume = channelVolumeAlone;
		}
	}
	// The following two functions are connected to a timing loop in AudioManager.
	public void resetPlayTime(int channelNum) {
		if (channelNum > -1 && channelNum < channelInfo.Count) {
			channelInfo[channelNum].restartTimer();
		}
	}
	public float getPlayTime(int channelNum) {
		float answer = 0.0f;
		if (channelNum > -1 && channelNum < channelInfo.Count) {
			answer = channelInfo[channelNum].getPlayTime();
		}
		return answer;
	}

	public float getChannelVolume(int channelNum) {
		// An unknown channel reports full volume (1.0).
		float answer = 1.0f;
		if (channelNum > -1 && channelNum < channelInfo.Count) {
			answer = channelInfo[channelNum].volume;
		}
		return answer;
	}
	
	public float getSeparatedChannelVolume(int channelNum) {
		float answer = 1.0f;
		if (channelNum > -1 && channelNum < channelInfo.Count) {
			answer = channelInfo[channelNum].separatedVolume;
		}
		return answer;
	}
	public float getChannelFadeRate(int channelNum) {
		float answer = 0.0f;
		if (channelNum > -1 && channelNum < channelInfo.Count) {
			answer = channelInfo[channelNum].volumeVector;
		}
		return answer;
	}
	/// <summary>
	/// The volume fields take the fade target at once, so checkForFadeCompletion compares the live
	/// source volume against the target rather than a start value.
	/// </summary>
	public void fadeChannel(int channelNum, float fadeTo, float fadeRate, float separatedFadeTarget) {
		if (channelNum > -1 && channelNum < channelInfo.Count) {
			// Ensures that if the channel in question hasn't been set up precisely to finish its fade, we do so here.
			setChannelVolume(channelNum, fadeTo, separatedFadeTarget);
			// Sets rate at which we should fade volume down to zero, which we do each frame until volume is zero.
			setChannelFadeRate(channelNum, fadeRate);
			// If this channel is not accounted for in our shortlist of fading channels, add it.
			if (!Util.isIntInList(channelsFading, channelNum)) {
				channelsFading.Add(channelNum);
			}
			// Since we have a channel fading, indicate so clearly.
			anyChannelIsFading = true;
		}
	}
	
	private void setChannelFadeRate(int channelNum, float setTo) {
		if (channelNum > -1 && channelNum < channelInfo.Count) {
			channelInfo[channelNum].volumeVector = setTo;
		}
	}

	/// <summary>
	/// Completion means the source volume is within 0.01 of the stored target. For example, a
	/// target of 0.5 with the source at 0.495 counts as done, but 0.48 does not.
	/// </summary>
	public bool checkForFadeCompletion(int channelNum, float currAudioScourceVolume) {
		bool answer = false;
		// Has to be close, because floats can be a bit finicky comparing with the floating point hardware.
		// Needs to be pretty small for smooth termination.
		if (channelNum > -1 && channelNum < channelInfo.Count && Mathf.Abs(channelInfo[channelNum].volume - currAudioScourceVolume) < 0.01f) {
			answer = true;
		}

		// If the fade is done, clean up by eliminating this channel from our list, to speed up our checking.
		if (answer) {
			for (int i = channelsFading.Count - 1; i >= 0; i--) {
				if (channelsFading[i] == channelNum) {
					channelsFading.RemoveAt(i);
					break;
				}
			}
		}
		// Also check if there is anything left to do; if not, stop our check early.
		if (channelsFading.Count == 0) {
			anyChannelIsFading = false;
		}
		
		
		return answer;
	}

	public string getChannelSound(int channelNum) {
		string answer = "";
		// Avoid errors while also handling the case in which we query a sound name before our initial setup is done:
		if (channelNum > -1 && channelNum < channelInfo.Count && channelInfo[channelNum].soundName != null) {
			answer = channelInfo[channelNum].soundName;
		}
		return answer;
	}

	public bool isChannelLocked(int channelNum) {
		// Out-of-range channels count as locked, so callers will not pick a channel that doesn't
		// exist.
		bool answer = true;
		// Avoid errors while also handling edge cases.
		if (channelNum > -1 && channelNum < channelInfo.Count) {
			answer = channelInfo[channelNum].locked;
		}
		return answer;
	}

	/// <summary>
	/// Returns the lowest-index dialogue channel, or -1 if there is none.
	/// </summary>
	public int findDialogue() {
		// Report as unsuccessful if we don't find anything.
		int answer = -1;
		
		for (int i = 0; i < channelInfo.Count; i++) {
			if (channelInfo[i].playingDialogue) {
				answer = i;
				break;
			}
		}
		return answer;
	}

	/// <summary>
	/// Returns the first match only. After a rebuild every channel's name is "", so searching for
	/// "" finds channel 0.
	/// </summary>
	public int findSound(string soundName) {
		// Report as unsuccessful if we don't find anything.
		int answer = -1;
		
		for (int i = 0; i < channelInfo.Count; i++) {
			if (channelInfo[i].soundName == soundName) {
				answer = i;
				break;
			}
		}
		return answer;
	}

	/// <summary>
	/// Replaces the whole list, dropping all earlier names, volumes and timers. A null lockChannels
	/// means no channel is locked.
	/// </summary>
	public void rebuildChannels(int numberOfChannels, intRng lockChannels = null) {
		channelInfo = new List<ChannelInfo>();
		for (int i = 0; i < numberOfChannels; i++) {
			ChannelInfo currChannel = new ChannelInfo();
			// reset clears locked, so locking must come after it.
			currChannel.reset(i);
			// Lock any channels, if we have any to lock.
			if (lockChannels != null && lockChannels.Contains(i)) {
				currChannel.locked = true;
			}
			channelInfo.Add(currChannel);
		}
	}

	/// <summary>
	/// Only channels whose timer was started by restartTimer accumulate time.
	/// </summary>
	public void tickPlayTimers(float byAmount) {
		for (int i = 0; i < channelInfo.Count; i++) {
			channelInfo[i].incrementTime(byAmount);
		}
	}
}
