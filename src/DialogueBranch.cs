using System.Collections.Generic;
using UnityEngine;

//script-generated cutscenes/conversations involve a bunch of these, see Data.getDialogues() function for details on how the
//  .txt file is read and interprets all the branch and reply info
//a "conversation" can be composed of multiple DialogueBranch objects with their own priTexts that aren't in the replies array, 
//  which can have replies with nextNums that point back to their numbers in the overall conversation (so a character can have a narrative
//  tied to multiple conditions they can change mid-conversation)
[System.Serializable]
public class DialogueBranch{

    //possible triggers for starting a dialogue with this specific speaker, as compared against the triggerStr in DialogueSystemScript
    public string triggerStr;

    /// <summary>
    /// Dialogue.getBranchByName uses the first branch with this name, so duplicate names shadow any
    /// later branches.
    /// </summary>
    public string branchName; //optional tag to refer to this branch by name, if a dialogue has multiple branches you want to start at separate times

    //a number to tag this box of dialogue as a means to reference its contents; not usually needed but used for when it may 
    //  be necessary to refer to this specific bit of dialogue for setTextInput() or something similar
    public int num;

    //leave empty unless you want to add the speaker's name in a text box displayed when this part of the conversation
    //  is displayed (so you can use a non-character narrator or something, but still use regular portraits)
    public string speakerName; 

    public bool speakerIsSecondaryChar = false; //switch for if this speaker is the secondary char's conversation (i.e. Nertea's 
                                                //  v.s. Lan's in a two-part text like extras.txt)

    public bool showInputField = false; //set me to true to show an input field for the player for this part of the 
                                                //   conversation (for the "end day hi ___" or character-naming dialogues)
    public string text;

    /// <summary>
    /// Replies are "text/..." strings; Dialogue.getReplyContaining searches only the part before
    /// the first '/'.
    /// </summary>
    public List<string> replies = new List<string>(); //if empty, we're limited to just showing one branch of dialogue (1 priTxt); this will show 
                                                      //  multiple replies in the "skirmish" lane, but show all them all at once in pre/postgame lane
    public List<string> actions = new List<string>(); //actions to trigger once this dialogueBranch is displayed without any replies (for matching dialogue to gameplay/cutscene actions)


    /// <summary>
    /// A parameterless constructor keeps the class constructible without arguments, as serializers
    /// usually need.
    /// </summary>
    public DialogueBranch(){}
}
