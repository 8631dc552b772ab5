using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.Networking;
using System.IO;
using UnityEngine.Events;

/// <summary>
/// Singleton audio hub that survives scene loads. Channel lists are built only on the first
/// instance, so every other method assumes Awake ran on the kept instance.
/// </summary>
public class SoundManager : MonoBehaviour {
    //container scripts
    public static SoundManager player;
    
    //Music Audio Sources (2)
    public AudioSource musicSource01;
    public AudioSource musicSource02;
    public float globalMusicVolume = 1f;
    private int currMusicChannel;
    private List<AudioSource> musicChannels;
    private ChannelInfoManager musicChannelInfo = new ChannelInfoManager();

    //SFX Loop Audio Sources (4)
    public List<string> activeLoops = new List<string>(); //list of sounds looping
    public AudioSource sfxLoopSource01;
    public AudioSource sfxLoopSource02;
    public AudioSource sfxLoopSource03;
    public AudioSource sfxLoopSource04;
    private List<AudioSource> sfxLoopChannels;
    public float globalSoundVolume = 1f;
    private ChannelInfoManager loopChannelInfo = new ChannelInfoManager();
    
    //SFX Audio Sources (20)
    public AudioSource sfxSource01;
    public AudioSource sfxSource02;
    public AudioSource sfxSource03;
    public AudioSource sfxSource04;
    public AudioSource sfxSource05;
    public AudioSource sfxSource06;
    public AudioSource sfxSource07;
    public AudioSource sfxSource08;
    public AudioSource sfxSource09;
    public AudioSource sfxSource10;
    public AudioSource sfxSource11;
    public AudioSource sfxSource12;
    public AudioSource sfxSource13;
    public AudioSource sfxSource14;
    public AudioSource sfxSource15;
    public AudioSource sfxSource16;
    public AudioSource sfxSource17;
    public AudioSource sfxSource18;
    public AudioSource sfxSource19;
    public AudioSource sfxSource20;
    private List<AudioSource> sfxChannels;
    public float globalDialogueVolume = 1f;
    private ChannelInfoManager sfxChannelInfo = new ChannelInfoManager();

    //object classes
    private string currMusicTrack = ""; //the name of the file to use (not full path). Set to "" to default to no music

    /// <summary>
    /// The info managers are rebuilt on every instance, including duplicates that are about to be
    /// destroyed.
    /// </summary>
    void Awake() {
        sfxChannelInfo = new ChannelInfoManager();
        loopChannelInfo = new ChannelInfoManager();
        musicChannelInfo = new ChannelInfoManager();
        // Only the first instance becomes the player; any later copy destroys its whole game
        // object, so the pooled sources are never duplicated.
        if (player == null) {
            player = this;

            assignChannelsToLists(); //assign sources to lists

            DontDestroyOnLoad(this);
        } else {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The list order fixes each channel index: ChannelInfoManager slots are sized to these counts,
    /// so adding a source means adding it here too.
    /// </summary>
    void assignChannelsToLists() {
        //assign music channels to list and setup arrays for info
        musicChannels = new List<AudioSource>();
        musicChannels.Add(musicSource01);
        musicChannels.Add(musicSource02);
        musicChannelInfo.rebuildChannels(musicChannels.Count);

        //assign loop channels to list and setup arrays for info
        sfxLoopChannels = new List<AudioSource>();
        sfxLoopChannels.Add(sfxLoopSource01);
        sfxLoopChannels.Add(sfxLoopSource02);
        sfxLoopChannels.Add(sfxLoopSource03);
        sfxLoopChannels.Add(sfxLoopSource04);
        // Loop channels get an extra intRng argument, unlike music and sfx; locked and unlocked
        // loops are told apart through isChannelLocked.
        loopChannelInfo.rebuildChannels(sfxLoopChannels.Count, new intRng(0));

        //assign sfx channels to list and setup arrays for info
        sfxChannels = new List<AudioSource>();
        sfxChannels.Add(sfxSource01);
        sfxChannels.Add(sfxSource02);
        sfxChannels.Add(sfxSource03);
        sfxChannels.Add(sfxSource04);
        sfxChannels.Add(sfxSource05);
        sfxChannels.Add(sfxSource06);
        sfxChannels.Add(sfxSource07);
        sfxChannels.Add(sfxSource08);
        sfxChannels.Add(sfxSource09);
        sfxChannels.Add(sfxSource10);
        sfxChannels.Add(sfxSource11);
        sfxChannels.Add(sfxSource12);
        sfxChannels.Add(sfxSource13);
        sfxChannels.Add(sfxSource14);
        sfxChannels.Add(sfxSource15);
        sfxChannels.Add(sfxSource16);
        sfxChannels.Add(sfxSource17);
        sfxChannels.Add(sfxSource18);
        sfxChannels.Add(sfxSource19);
        sfxChannels.Add(sfxSource20);
        sfxChannelInfo.rebuildChannels(sfxChannels.Count);
    }

    /// <summary>
    /// Returns null for custom content even when the file exists, because that clip arrives later
    /// through the coroutine, which plays it itself. Callers then skip playing it.
    /// </summary>
    private AudioClip loadAudioObject(string soundName, string soundType, bool playInLockedChannel = false) {
        //this function tries to load the requested sound from resources or link it to a file if it's custom content

        //if sound file is custom
        AudioClip clipObj = null;
        string lookInType = soundType;
        // Loops share the Sound folder with one-shot effects in both custom folders and resources.
        if (soundType == "Loop") lookInType = "Sound";
        if (soundName.Contains("Custom/")) {
            string fileExt = ".ogg";
            AudioType fileType = AudioType.OGGVORBIS;
            string justSoundName = soundName.Replace("Custom/", "");
            string soundPath = Util.getCustomContentPath("Custom Campaigns/" + Util.currCampaign) + "/"
                + lookInType + "/" + justSoundName + fileExt;
            // Backslashes are converted to forward slashes so the same path works with File.Exists
            // and as a request URL.
            soundPath = soundPath.Replace("\\", "/");
            Logger.Log("searching for custom " + soundType + " at " + soundPath);

            //if it exists, play it
            if (File.Exists(soundPath)) {
                Logger.Log("valid custom audio detected!");
                StartCoroutine(downloadAudio(soundPath, fileType, soundType, soundName, playInLockedChannel));
            } else {
                Logger.Log("ERROR: " + soundType + " file " + justSoundName + " not found!");
            }
        } else { //otherwise, play from resources like normal
            if (soundType == "Music") {
                clipObj = Resources.Load("Audio/Music/" + soundName) as AudioClip;
            } else if (soundType == "Dialogue") {
                clipObj = Resources.Load("Audio/Dialogue/" + soundName) as AudioClip;
            } else {
                clipObj = Resources.Load("Audio/Sounds/" + soundName) as AudioClip;
            }
        }
        return clipObj;
    }
    
    // this function downloads a sound from the custom sound folder and plays it as the requested sound type (Dialogue, Sound, Loop, Music)
    IEnumerator downloadAudio(string filePath, AudioType audioType, string soundType, string soundName, bool playInLockedChannel) {
        Logger.Log("running downloadAudio() Coroutine in SoundManager");
        using (UnityWebRequest unityWebReq = UnityWebRequestMultimedia.GetAudioClip(filePath, audioType)) {
            yield return unityWebReq.SendWebRequest();

            // Only protocol errors are logged; any other result still reaches GetContent.
            if (unityWebReq.result == UnityWebRequest.Result.ProtocolError) {
                Logger.Log(unityWebReq.error);
            } else {
                //set data into the needed text format
                AudioClip audioClip = DownloadHandlerAudioClip.GetContent(unityWebReq);
                Logger.Log("   audioClip = " + audioClip);
                if (soundType == "Sound") {
                    playSound("attached", audioClip);
                } else if (soundType == "Loop") {
                    playLoop(soundName, audioClip, playInLockedChannel);
                } else if (soundType == "Dialogue") {
                    playDialogue("attached", audioClip);
                } else if (soundType == "Music") {
                    playMusic(soundName, audioClip);
                }
            }
        }
    }

    public void resetChannelVolumes() {
    }

    //this function is for playing individual sfx
    public int playSound(string sfxName, AudioClip clipObj = null) {
        // A repeat request counts as a duplicate only while the earlier copy has played 0.01 s or
        // less, which in practice means the same frame.
        int duplicateChannel = isSFXAlreadyPlaying(sfxName, 0.01f); // if the same sound was already requested to play this cycle, mute the sound
        
        if (duplicateChannel > -1) { //if another channel is already playing this sfx, muffle the new sfx so there's not too much noise
            // The duplicate boosts the channel already playing: for example, with
            // globalSoundVolume 1 the stored target becomes 1.2, and no second copy starts.
            sfxChannelInfo.setChannelVolume(duplicateChannel, globalSoundVolume + 0.2f, globalSoundVolume);
        } else {
            //ensure the sound effect file exists
            if (clipObj == null) {
                clipObj = loadAudioObject(sfxName, "Sound");
            }
            if (clipObj != null) {

                //find channel to play this sfx in
                int channelIndex = getFreeSFXChannel();

                //play sfx and associate it with the given channel. Store the sfx's name and set play time to 0
                sfxChannels[channelIndex].PlayOneShot(clipObj);
                sfxChannelInfo.setChannelSound(channelIndex, sfxName);
                sfxChannels[channelIndex].volume = globalSoundVolume; //set the volume back to full
                sfxChannelInfo.setChannelVolume(channelIndex, globalSoundVolume, globalSoundVolume);
                sfxChannelInfo.resetPlayTime(channelIndex);
                sfxChannels[channelIndex].pitch = 1f;
            }
        }
        
        // Returns -1 when the sound started (or failed to load), otherwise the index of the
        // channel that swallowed the duplicate.
        return duplicateChannel;
    }

    //this one is for dialogue, which also includes pitch settings
    public void playDialogue(string diaName, AudioClip clipObj = null, floatRng pitchVariability = null, float fadeOtherDialogue = 8f) {
        //ensure the dialogue file exists
        if (clipObj == null) {
            clipObj = loadAudioObject(diaName, "Dialogue");
        }
        if (clipObj != null) {

            //find channel to play this sfx in
            int channelIndex = getFreeSFXChannel();

            if (channelIndex > -1) { //ensure there was an available channel before proceeding with the play request (shouldn't ever be an issue)
                // Existing dialogue fades to zero at the given rate before the new line starts; a
                // rate of 0.01 or less leaves it playing underneath.
                if (fadeOtherDialogue > 0.01f) { //if we an to fade out other dialogue, start the process
                    fadeDialogue(0f, fadeOtherDialogue);
                }

                //play sfx and associate it with the given channel. Store the sfx's name, mark it as dialogue, and set play time to 0
                sfxChannels[channelIndex].PlayOneShot(clipObj);
                sfxChannelInfo.setChannelSound(channelIndex, diaName);
                // Dialogue marking makes volume and fade calls use globalDialogueVolume for this
                // channel.
                sfxChannelInfo.markChannelDialogue(channelIndex);
                sfxChannels[channelIndex].volume = globalDialogueVolume; //set the volume back to full
                sfxChannelInfo.setChannelVolume(channelIndex, globalDialogueVolume, globalDialogueVolume);
                sfxChannelInfo.resetPlayTime(channelIndex);
                if (pitchVariability == null) {
                    sfxChannels[channelIndex].pitch = 1f;
                } else {
                    sfxChannels[channelIndex].pitch = pitchVariability.ChooseFromRange();
                }
            }
        }
    }

    //used to find a free channel to put new sfx onto
    int getFreeSFXChannel() {
        int channelIndex = 0;
        for (int i = sfxChannels.Count - 1; i >= 0; i--) {
            if (sfxChannels[i].isPlaying == false) { //if sfx channel is free
                channelIndex = i;
                // Every idle channel seen has its name cleared, not just the one returned.
                sfxChannelInfo.setChannelSound(i, ""); //clear the sound data before handing it over
            }
        }

        return channelIndex;
    }

    /// <summary>
    /// Returns the channel index of a matching sound still within its first atOrBelowPlayTime
    /// seconds, or -1.
    /// </summary>
    public int isSFXAlreadyPlaying(string sfxName, float atOrBelowPlayTime) {
        int duplicateChannel = -1;

        //detect if another channel is playing the same sound (only if it's been playing since last frame)
        int channelIndex = sfxChannelInfo.findSound(sfxName);
        if (channelIndex > -1) {
            // A repeat after the window is not a duplicate, so only fresh overlaps merge and later
            // copies stack normally.
            if (sfxChannels[channelIndex].isPlaying
                && sfxChannelInfo.getPlayTime(channelIndex) <= atOrBelowPlayTime) { //if another channel is already playing this sfx (only let the new sound muffle, otherwise it would stack infinitely)
                Logger.Log("   play time of " + sfxChannels[channelIndex].time.ToString() + " is at or below " + atOrBelowPlayTime.ToString() + "--marking new sound effect as duplicative!");
                duplicateChannel = channelIndex;
            }
        }

        return duplicateChannel;
    }

    /// <summary>
    /// activeLoops gets the name on every call, so playing the same loop twice lists it twice until
    /// cleared.
    /// </summary>
    public void playLoop(string sfxName, AudioClip clipObj = null, bool playInLockedChannel = false) {
        //ensure the sound exists
        if (clipObj == null) {
            clipObj = loadAudioObject(sfxName, "Loop", playInLockedChannel);
        }
        if (clipObj != null) {

            //find channel to play this loop in
            int channelIndex = getFreeLoopChannel(playInLockedChannel);
            Logger.Log("called playLoop() in SoundManager; sfxName = " + sfxName + ", assigning to channel " + channelIndex.ToString());

            //play sound and associate it with the given channel
            sfxLoopChannels[channelIndex].clip = clipObj;
            sfxLoopChannels[channelIndex].Play();
            loopChannelInfo.setChannelSound(channelIndex, sfxName); //store the sfx's name
            sfxLoopChannels[channelIndex].volume = globalSoundVolume; //set the volume back to full
            loopChannelInfo.setChannelVolume(channelIndex, globalSoundVolume, globalSoundVolume);
            loopChannelInfo.resetPlayTime(channelIndex);
            activeLoops.Add(sfxName);
        }
    }

    /// <summary>
    /// Order of preference: the lowest idle channel whose lock state matches, then the lowest
    /// matching channel muted to 0, then the lowest matching channel at all, which overwrites a
    /// running loop. If no channel has that lock state it returns -1 and playLoop will index out of
    /// range.
    /// </summary>
    int getFreeLoopChannel(bool playInLockedChannel) {
        int channelIndex = -1;
        // backupIndex ends as the lowest matching index, because the loop runs downward.
        int backupIndex = -1; //the last audio source in the list that works with the playInLockedChannel settign
        for (int i = sfxLoopChannels.Count - 1; i >= 0; i--) {
            if (loopChannelInfo.isChannelLocked(i) == playInLockedChannel //look for free channel that works with the playInLockedCHannel option
                && sfxLoopChannels[i].isPlaying == false) { //if sfx channel is free
                channelIndex = i;
                loopChannelInfo.setChannelSound(i, ""); //clear the sound data before handing it over
            }
        }
        if (channelIndex == -1) { //if no free channels are found, search for channels that are muted
            for (int i = sfxLoopChannels.Count - 1; i >= 0; i--) {
                if (loopChannelInfo.isChannelLocked(i) == playInLockedChannel) {
                    backupIndex = i;
                    if (sfxLoopChannels[i].volume == 0f) {
                        channelIndex = i;
                        loopChannelInfo.setChannelSound(i, ""); //clear the sound data before handing it over
                    }
                }
            }
        }
        if (channelIndex == -1) {
            channelIndex = backupIndex;
        }
        //if neither of those worked then it's gonna overwrite another loop

        return channelIndex;
    }

    //a beginning-of-turn function to reset mute volume on channels that have faded out before playing again
    public void stopFadedLoops() {
        for (int i = sfxLoopChannels.Count - 1; i >= 0; i--) {
            if (sfxLoopChannels[i].volume == 0f) { //if the loop has been faded, clear its channel
                clearLoopChannel(i);
            }
        }
    }


    //this function is for playing music
    public void playMusic(string trackName, AudioClip clipObj = null) {
        // A null name stops the current channel at once, while "" or "None" does so only if that
        // differs from the current track.
        if (trackName != null) {

            Logger.Log("called playMusic() in SoundManager; trackName = " + trackName);

            // Repeating the current track name is a no-op, so a track already playing isn't
            // restarted.
            if (trackName != currMusicTrack) { //don't bother unless the track name is being changed
                if (trackName == "" || trackName == "None") { //if default or none, muffle music (even if already muffled)
                    //kill music right away
                    musicChannels[currMusicChannel].Stop();
                } else {
                    //ensure the sound effect file exists
                    if (clipObj == null) {
                        clipObj = loadAudioObject(trackName, "Music");
                    }
                    if (clipObj != null) { //if it exists, start the track and play it at full volume
                        Logger.Log("   valid track; assigning to music channel " + currMusicChannel.ToString());
                        musicChannels[currMusicChannel].clip = clipObj;
                        musicChannels[currMusicChannel].Play();
                        currMusicTrack = trackName; //store the track's name

                        //volume settings
                        musicChannelInfo.setChannelSound(currMusicChannel, trackName);
                        musicChannels[currMusicChannel].volume = globalMusicVolume; //set the volume back to full
                        musicChannelInfo.setChannelVolume(currMusicChannel, globalMusicVolume, globalMusicVolume);
                        musicChannelInfo.resetPlayTime(currMusicChannel);
                    }
                }
            }
        } else {
            musicChannels[currMusicChannel].Stop(); //stop music entirely
        }
    }

    /// <summary>
    /// Resets every channel to the global level, wiping per-sound levels. Dialogue channels get
    /// globalSoundVolume here, not globalDialogueVolume.
    /// </summary>
    public void refreshVolume() {
        for (int i = 0; i < sfxChannels.Count; i++) {
            sfxChannels[i].volume = globalSoundVolume;
            sfxChannelInfo.setChannelVolume(i, globalSoundVolume, globalSoundVolume);
        }
        for (int i = 0; i < sfxLoopChannels.Count; i++) {
            sfxLoopChannels[i].volume = globalSoundVolume;
            loopChannelInfo.setChannelVolume(i, globalSoundVolume, globalSoundVolume);
        }
        for (int i = 0; i < musicChannels.Count; i++) {
            musicChannels[i].volume = globalMusicVolume;
            musicChannelInfo.setChannelVolume(i, globalMusicVolume, globalMusicVolume);
        }
    }


    //this is called to stop dialogue from continuing after a PC has moved on from a conversation
    public void stopDialogue() {
        // Only the one channel findDialogue returns is stopped, even if others are marked as
        // dialogue.
        int diaIndex = sfxChannelInfo.findDialogue();
        if (diaIndex > -1) {
            if (sfxChannels[diaIndex].isPlaying) {
                sfxChannels[diaIndex].Stop();
            }
            sfxChannelInfo.setChannelSound(diaIndex, "");
            sfxChannelInfo.removeChannelDialogue(diaIndex);
        }
    }

    //this function stops any sound currently playing so another one can immediately be played
    public void stopSound(string sfxName) {
        // "" stops all sfx and wipes every channel's info; a name stops only the channel findSound
        // returns for it.
        int channelIndex;
        if (sfxName == "") { //if no sound specified, stop all sounds
            for (channelIndex = 0; channelIndex < sfxChannels.Count; channelIndex++) {
                sfxChannels[channelIndex].Stop();
            }
            sfxChannelInfo.rebuildChannels(sfxChannels.Count); //resets all info in the sfxChannelInfo object for all channels
        } else {
            //detect if another channel is playing the same sound
            channelIndex = sfxChannelInfo.findSound(sfxName);
            if (channelIndex > -1) {
                if (sfxChannels[channelIndex].isPlaying) {
                    sfxChannels[channelIndex].Stop();
                }
                sfxChannelInfo.setChannelSound(channelIndex, ""); //clear the channel's sound
            }
        }
    }

    public void stopLoop(string sfxName, bool overrideLocks = false) {
        Logger.Log("playing stopLoop() in SoundManager; sfxName = " + sfxName + "; overrideLocks = " + overrideLocks.ToString());
        int channelIndex;
        // "" clears every loop channel, skipping locked ones unless overrideLocks. activeLoops is
        // emptied even when locked loops keep playing.
        if (sfxName == "") { //if no sound specified, stop all loops
            for (channelIndex = 0; channelIndex < sfxLoopChannels.Count; channelIndex++) {
                if (overrideLocks || !loopChannelInfo.isChannelLocked(channelIndex)) {
                    clearLoopChannel(channelIndex);
                }
            }
            activeLoops = new List<string>(); //rebuild activeLoops array, so it will be entirely empty
        } else {
            //detect if another channel is playing the same sound
            channelIndex = loopChannelInfo.findSound(sfxName);
            if (channelIndex > -1) {
                Logger.Log("   found " + sfxName + " in channel " + channelIndex.ToString() + "; is playing?" + sfxLoopChannels[channelIndex].isPlaying.ToString());
                // A named loop that isn't playing is left recorded in its channel and in
                // activeLoops.
                if (sfxLoopChannels[channelIndex].isPlaying) {
                    if (overrideLocks || !loopChannelInfo.isChannelLocked(channelIndex)) {
                        clearLoopChannel(channelIndex);
                    }
                }
            }
        }
    } 

    /// <summary>
    /// Removes every activeLoops entry with the stopped name, so duplicate entries of one loop all
    /// go together.
    /// </summary>
    void clearLoopChannel(int channelNum) {
        string soundStopped = loopChannelInfo.getChannelSound(channelNum);
        sfxLoopChannels[channelNum].Stop();
        loopChannelInfo.setChannelSound(channelNum, ""); //clear the channel's sound
        for (int i = activeLoops.Count - 1; i >= 0; i--) { //remove the loop from the look list
            if (activeLoops[i] == soundStopped) {
                activeLoops.RemoveAt(i);
            }
        }
        Logger.Log("   cleared loop channel " + channelNum.ToString() + "; activeLoops = " + Util.concatenateStringList(activeLoops));
    }


    public void stopMusic() {
        //kill music right away
        for (int i = 0; i < musicChannels.Count; i++) {
            musicChannels[i].Stop();
            musicChannelInfo.setChannelSound(i, "");
        }
    }


    //this function sets an individual sfx's volume level
    public void setSoundVolume(string sfxName, float volumeLevel) {
        //clac relative volumes
        float sfxVol = volumeLevel * globalSoundVolume;
        float dialogueVol = volumeLevel * globalDialogueVolume;
        // "" applies to every sfx channel, playing or idle.
        if (sfxName == "") { //if blank, set volume for all sfx
            for (int i = 0; i < sfxChannels.Count; i++) {
                if (!sfxChannelInfo.isChannelDialogue(i)) { //if the channel isn't marked for dialogue volume, use sfxVol
                    sfxChannels[i].volume = sfxVol; //set the volume level from 0 to 1
                } else { //otherwise use dialogueVol
                    sfxChannels[i].volume = dialogueVol;
                }
                sfxChannelInfo.setChannelVolume(i, sfxChannels[i].volume, volumeLevel);
            }
        } else {
            //search for any channel playing the requested sound
            int channelIndex = sfxChannelInfo.findSound(sfxName);
            if (channelIndex > -1) {
                if (sfxChannels[channelIndex].isPlaying) {
                    if (!sfxChannelInfo.isChannelDialogue(channelIndex)) { //if the channel isn't marked for dialogue volume, use sfxVol
                        sfxChannels[channelIndex].volume = sfxVol; //set the volume level from 0 to 1
                    } else { //otherwise use dialogueVol
                        sfxChannels[channelIndex].volume = dialogueVol;
                    }
                    sfxChannelInfo.setChannelVolume(channelIndex, sfxChannels[channelIndex].volume, volumeLevel);
                }
            }
        }
    }

    //this function sets an individual loop's volume level
    public void setLoopVolume(string sfxName, float volumeLevel) {
        //calc relative volume
        float sfxVol = volumeLevel * globalSoundVolume;

        if (sfxName == "") { //if blank, set volume for all sfx
            for (int i = 0; i < sfxLoopChannels.Count; i++) {
                sfxLoopChannels[i].volume = sfxVol; //set the volume level from 0 to 1
                loopChannelInfo.setChannelVolume(i, sfxVol, volumeLevel);
            }
        } else {
            //search for any channel playing the requested sound
            int channelIndex = loopChannelInfo.findSound(sfxName);
            // Unlike sfx, a named loop's volume is set even if the loop isn't playing.
            if (channelIndex > -1) {
                sfxLoopChannels[channelIndex].volume = sfxVol; //set the volume level from 0 to 1
                loopChannelInfo.setChannelVolume(channelIndex, sfxVol, volumeLevel);
            }
        }
    }

    //this function sets the current playing music's volume level
    public void setMusicVolume(float volumeLevel) {
        // Only the current music channel is affected; the fading-out channel of a crossfade keeps
        // its own level.
        musicChannels[currMusicChannel].volume = volumeLevel * globalMusicVolume; //set the volume level from 0 to 1
        musicChannelInfo.setChannelVolume(currMusicChannel, musicChannels[currMusicChannel].volume, volumeLevel);
    }



    //these function initiate fades of individual sfx, to be handled in update()
    public void fadeDialogue(float fadeToLevel, float fadeRate = 8f) {
        //calc relative volumes
        float dialogueVol = fadeToLevel * globalDialogueVolume;

        for (int i = 0; i < sfxChannels.Count; i++) {
            //check to fade dialogue only
            if (sfxChannels[i].isPlaying && sfxChannelInfo.isChannelDialogue(i)) {
                // Update lerps toward this stored target as is, so dialogue fades land on the
                // dialogue global.
                sfxChannelInfo.fadeChannel(i, dialogueVol, fadeRate, fadeToLevel);
            }
        }
    }

    //pass an empty string to fade all sfx
    public void fadeSound(string sfxName, float fadeToLevel, float fadeRate) {
        //calc relative volumes
        float sfxVol = fadeToLevel * globalSoundVolume;
        float dialogueVol = fadeToLevel * globalDialogueVolume;

        if (sfxName == "") { //if blank, fade all sfx
            for (int i = 0; i < sfxChannels.Count; i++) {
                if (sfxChannels[i].isPlaying) {
                    if (!sfxChannelInfo.isChannelDialogue(i)) {
                        sfxChannelInfo.fadeChannel(i, sfxVol, fadeRate, fadeToLevel);
                    } else {
                        sfxChannelInfo.fadeChannel(i, dialogueVol, fadeRate, fadeToLevel);
                    }
                }
            }
        } else {
            //search for any channel playing the requested sound
            int channelIndex = sfxChannelInfo.findSound(sfxName);
            if (channelIndex > -1) {
                if (sfxChannels[channelIndex].isPlaying) {
                    if (!sfxChannelInfo.isChannelDialogue(channelIndex)) {
                        sfxChannelInfo.fadeChannel(channelIndex, sfxVol, fadeRate, fadeToLevel);
                    } else {
                        sfxChannelInfo.fadeChannel(channelIndex, dialogueVol, fadeRate, fadeToLevel);
                    }
                }
            }
        }
    } 

    public void fadeLoop(string sfxName, float fadeToLevel, float fadeRate) {
        float sfxVol = fadeToLevel * globalSoundVolume;
        Logger.Log("running fadeLoop(); loop to fade = " + sfxName + ", fadeTarget " + sfxVol.ToString() + " at fadeRate " + fadeRate.ToString());
        if (sfxName == "") { //if blank, fade all sfx
            for (int i = 0; i < sfxLoopChannels.Count; i++) {
                if (sfxLoopChannels[i].isPlaying) {
                    loopChannelInfo.fadeChannel(i, sfxVol, fadeRate, fadeToLevel);
                }
            }
        } else {
            //search for any channel playing the requested sound
            int channelIndex = loopChannelInfo.findSound(sfxName);
            if (channelIndex > -1) {
                Logger.Log("   found " + sfxName + " loop in sfxLoopChannels " + channelIndex.ToString() + ". playing? " + sfxLoopChannels[channelIndex].isPlaying.ToString());
                if (sfxLoopChannels[channelIndex].isPlaying) {
                    loopChannelInfo.fadeChannel(channelIndex, sfxVol, fadeRate, fadeToLevel);
                }
            } else {
                Logger.Log("ERROR: couldn't find " + sfxName + " loop in sfxLoopChannels ");
            }
        }
    } 

    public void fadeMusic(float fadeToLevel, float fadeRate) {
        float musicVol = fadeToLevel * globalMusicVolume;
        musicChannelInfo.fadeChannel(currMusicChannel, musicVol, fadeRate, fadeToLevel);
    }

    /// <summary>
    /// The old channel fades to 0 while the other channel starts at 0 and fades up. The channel
    /// swap must come before setMusicVolume and playMusic so they act on the new channel.
    /// </summary>
    public void crossFadeMusic(float fadeRate, string newTrackName) {
        Logger.Log("running crossFadeMusic(); fading to " + newTrackName + " at fadeRate " + fadeRate.ToString());
        //fade out currently playing music
        musicChannelInfo.fadeChannel(currMusicChannel, 0f, fadeRate, 0f);
        Logger.Log("   fading out music channel " + currMusicChannel.ToString());
        //switch currently playing track
        if (currMusicChannel == 0) {
            currMusicChannel = 1;
        } else {
            currMusicChannel = 0;
        }
        //fade in new track
        float tgtVol = globalMusicVolume;
        Logger.Log("   fading in music channel " + currMusicChannel.ToString() + " to fadeTarget " + tgtVol.ToString());
        // If the track name equals currMusicTrack, nothing new starts and the faded-in channel may
        // be silent.
        playMusic(newTrackName, null);
        setMusicVolume(0f);
        // The stored target here is already scaled by the global, and Update lerps toward it as is.
        musicChannelInfo.fadeChannel(currMusicChannel, tgtVol, fadeRate, globalMusicVolume);
    }




    //this function alters the global, but is also used to account for all faded audio sources individually
    public void setGlobalMusicVolume(float volumeLevel) {
        globalMusicVolume = volumeLevel;

        Logger.Log("running setGlobalMusicVolume(); globalMusicVolume now set to " + globalMusicVolume.ToString());
        //bring existing music sources in line
        for (int i = 0; i < musicChannelInfo.channelInfo.Count; i++) {
            if (musicChannels[i].isPlaying) {
                float existingSeparatedVolume = musicChannelInfo.getSeparatedChannelVolume(i);
                //if this is a non-programmed sound source, default it to 1
                if (existingSeparatedVolume == 0f) {
                    existingSeparatedVolume = 1f;
                }
                musicChannels[i].volume = existingSeparatedVolume * globalMusicVolume;
                musicChannelInfo.setChannelVolume(i, musicChannels[i].volume, existingSeparatedVolume);
                Logger.Log("   music channel " + i.ToString() + " is playing! existingSeparatedVolume = " + existingSeparatedVolume.ToString() + "; volume set to " + musicChannels[i].volume.ToString());
            }
        }
    }

    public void setGlobalSoundVolume(float volumeLevel) {
        globalSoundVolume = volumeLevel;

        //bring existing loop sources in line
        for (int i = 0; i < sfxLoopChannels.Count; i++) {
            if (sfxLoopChannels[i].isPlaying) {
                float existingSeparatedVolume = loopChannelInfo.getSeparatedChannelVolume(i);
                //if this is a non-programmed sound source, default it to 1
                if (existingSeparatedVolume == 0f) {
                    existingSeparatedVolume = 1f;
                }
                sfxLoopChannels[i].volume = existingSeparatedVolume * globalSoundVolume;
                loopChannelInfo.setChannelVolume(i, sfxLoopChannels[i].volume, existingSeparatedVolume);
                Logger.Log("   loop channel " + i.ToString() + " is playing! existingSeparatedVolume = " + existingSeparatedVolume.ToString() + "; volume set to " + sfxLoopChannels[i].volume.ToString());
            }
        }
    }

    /// <summary>
    /// Only the stored value changes; playing dialogue keeps its level until the next volume or
    /// fade call.
    /// </summary>
    public void setGlobalDialogueVolume(float volumeLevel) {
        globalDialogueVolume = volumeLevel;
    }


    /// <summary>
    /// Timers tick before fades so duplicate detection in the next play call sees this frame's
    /// elapsed time.
    /// </summary>
    void Update() {
        float secondsPassed = Time.deltaTime; //the amount of time that has passed since the last frame

        sfxChannelInfo.tickPlayTimers(secondsPassed);
        loopChannelInfo.tickPlayTimers(secondsPassed);
        musicChannelInfo.tickPlayTimers(secondsPassed);

        //music
        if (musicChannelInfo.anyChannelIsFading) {
            for (int i = musicChannelInfo.channelsFading.Count - 1; i >= 0; i--) { //iterate over all channels marked as fading
                int channelIndex = musicChannelInfo.channelsFading[i];
                // A fading music channel that ended but still has a track name is restarted at 0,
                // so a crossfaded-in track that stopped fades back in.
                if (!musicChannels[channelIndex].isPlaying && musicChannelInfo.getChannelSound(channelIndex) != "") { //if the sound in that channel has stopped playing and there is a new track to play to restore volume...
                    playMusic(musicChannelInfo.getChannelSound(channelIndex), null);
                    setMusicVolume(0f);
                }

                //apply volume changes
                float tgtVol = musicChannelInfo.getChannelVolume(channelIndex);
                // Lerp by rate × deltaTime is exponential easing. At rate 8 and 60 fps each frame
                // closes about 13% of the gap, so it never lands exactly without the snap below.
                musicChannels[channelIndex].volume = Mathf.Lerp(musicChannels[channelIndex].volume, tgtVol, musicChannelInfo.getChannelFadeRate(channelIndex) * Time.deltaTime);
                if (musicChannelInfo.checkForFadeCompletion(channelIndex, musicChannels[channelIndex].volume)) {
                    //snap volume to fade target to avoid endless lerping
                    musicChannels[channelIndex].volume = musicChannelInfo.getChannelVolume(channelIndex);
                    Logger.Log("   finished fading music channel " + channelIndex.ToString() + "! final volume = " + musicChannels[channelIndex].volume.ToString());
                }
            }
        }

        //loops
        if (loopChannelInfo.anyChannelIsFading) {
            for (int i = loopChannelInfo.channelsFading.Count - 1; i >= 0; i--) { //iterate over all channels marked as fading
                int channelIndex = loopChannelInfo.channelsFading[i];
                // A loop or sfx that stops mid-fade keeps its last volume; its fade entry isn't
                // touched here.
                if (sfxLoopChannels[channelIndex].isPlaying) {
                    //apply volume changes
                    float tgtVol = loopChannelInfo.getChannelVolume(channelIndex);
                    sfxLoopChannels[channelIndex].volume = Mathf.Lerp(sfxLoopChannels[channelIndex].volume, tgtVol, loopChannelInfo.getChannelFadeRate(channelIndex) * Time.deltaTime);
                    if (loopChannelInfo.checkForFadeCompletion(channelIndex, sfxLoopChannels[channelIndex].volume)) {
                        //snap volume to fade target to avoid endless lerping
                        sfxLoopChannels[channelIndex].volume = loopChannelInfo.getChannelVolume(channelIndex);
                        Logger.Log("   finished fading loop channel " + channelIndex.ToString() + "! final volume = " + sfxLoopChannels[channelIndex].volume.ToString());
                    }
                }
            }
        }
        
        //sfx
        if (sfxChannelInfo.anyChannelIsFading) {
            for (int i = sfxChannelInfo.channelsFading.Count - 1; i >= 0; i--) { //iterate over all channels marked as fading
                int channelIndex = sfxChannelInfo.channelsFading[i];
                if (sfxChannels[channelIndex].isPlaying) {
                    //apply volume changes
                    float tgtVol = sfxChannelInfo.getChannelVolume(channelIndex);
                    sfxChannels[channelIndex].volume = Mathf.Lerp(sfxChannels[channelIndex].volume, tgtVol, sfxChannelInfo.getChannelFadeRate(channelIndex) * Time.deltaTime);
                    if (sfxChannelInfo.checkForFadeCompletion(channelIndex, sfxChannels[channelIndex].volume)) {
                        //snap volume to fade target to avoid endless lerping
                        sfxChannels[channelIndex].volume = sfxChannelInfo.getChannelVolume(channelIndex);
                    }
                }
            }
        }
    }
}
