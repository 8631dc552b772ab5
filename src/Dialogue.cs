using System.Collections.Generic;
using UnityEngine;
using System;

    //corresponds to a txt file with a specific name formatting to make it easier to match speakerName with the correct image, stored
    //  in BattlefieldScript.allDialogues list
    //a "conversation" can be composed of multiple DialogueBranch objects with their own priTexts that aren't in the replies array, 
    //  which can have replies with nextNums that point back to their numbers in this dialogue (so a character can have a narrative
    //  tied to multiple conditions they can change mid-conversation)
[System.Serializable]
public class Dialogue{

    /// <summary>
    /// getBranchByName logs this ID, so it is worth setting even though no code here reads it
    /// otherwise.
    /// </summary>
    public string convID;
    public string trigger;
    public string triggerParams; //AND-specified parameters attached to this set of dialogue (i.e. if it's only for a certain character, etc)
    public bool repeatable = true; //some dialogues need to only play once, (i.e. during a cutscene)

    public List<DialogueBranch> branches = new List<DialogueBranch>();

    //to call when starting a dialogue at a named branch; returns the index of the first branch with that name,
    //  or 0 if none matches
    public int getBranchByName(string branchName){
        Logger.Log("   finding branch in " + convID + " with name " + branchName);
        // If no branch matches, or branches is null, this returns 0, so an unknown name starts at
        // the first branch rather than failing.
        int branchNum = 0;
        if(branches != null){
            for(int i = 0; i < branches.Count; i++){
                if(branches[i].branchName != null && branches[i].branchName == branchName){
                    Logger.Log("   " + branchName + " is branch " + i.ToString());
                    branchNum = i;
                    break;
                }
            }
        }
        return branchNum;
    }

    /// <summary>
    /// Returns the index of the first reply whose text before '/' contains subString, or -1;
    /// branchNum must be a valid index and that branch's replies must not be null.
    /// </summary>
    public int getReplyContaining(int branchNum, string subString){
        int replyNum = -1;
        for(int i = 0; i < branches[branchNum].replies.Count; i++){
            List<string> reply = Util.splitStringInTwo(branches[branchNum].replies[i], '/');
            if(reply.Count <= 0){
                continue;
            }
            if( reply[0].Contains(subString) ){
                replyNum = i;
                break;
            }
        }
        return replyNum;
    }

}
