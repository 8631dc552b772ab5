/*
 * Pairs an action name string with the DialogueInfo it applies to.
 */
using UnityEngine;


public class Action {
    public string action;
    public DialogueInfo processingData;

    public Action(string newAction, DialogueInfo newProcessingData){
        action = newAction;
        processingData = newProcessingData;
    }

    
}
