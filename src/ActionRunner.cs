/*
 * Runs game scripting actions written as text commands. Callers add strings with queueAction or
 * interruptQueue. executeAll then drains the shared static actionsQueue from front to back by
 * calling executeNext once per action. executeNext expands each string with Util.processText,
 * splits it into a type and comma-separated parameters, and either edits the custom variable
 * dictionaries held here or forwards the work to the IActionBridge component on the controller
 * GameObject. An action can set a pause flag (dialogue end, unit movement or timed wait); its
 * callback (dialogueAnimComplete, resumePausedExecution, waitTimeOver or clearAllPauses) clears
 * the flag and calls executeAll again, and WaitForPostDialogue parks the remaining actions in
 * endConvActionsQueue until runEndConvActions moves them back. passData must run before any
 * action, and a timer reset on waits and checked after each action clears the queue once
 * maxExecutionTime seconds pass.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public static class ActionRunner
{
    /// <summary>
    /// Set by passData. Every bridge-backed action and the movement pause call
    /// GetComponent&lt;IActionBridge&gt;() on this object, so it must be assigned before executeAll
    /// or executeNext runs. Assigning a different object sends all later actions to that object's
    /// bridge.
    /// </summary>
    private static GameObject controller;

    // for detecting entry into battle, so we always execute a fresh batch of OnBattle triggers when beginning a battle (and not before)
    private static bool inBattle = true;

    // for ensuring that once an execution begins, it will not stop until the queue is completely executed
    // will immediately return ONLY if detects duplicate executeAll call while already executing
    private static bool currentlyExecuting = false;

    // for ensuring end of queue is detected the moment the last action in the queue runs, rather than after
    private static bool emptiedQueue = false;

    // for adjusting moment of execution breakdown for infinite loop detection
    private static float executionTimer = 0;
    /// <summary>
    /// Time.time at the last resetExecutionTimer call. incrementExecutionTimer measures elapsed
    /// seconds from this point. Each reset restarts the allowance: a wait starting, a batch
    /// finishing, or executeNext finding the queue empty.
    /// </summary>
    private static float startTime = 0;

    // maximum amount of time ActionRunner is able to execute queued actions
    private static float maxExecutionTime = 12f;

    // for preventing infinite looping by breaking it if it runs longer than allotted, time seems to serve as a good variable for this purpose.

    // tracking progress variables for script execution
    private static bool pausedForDialogueEnd = false;
    /// <summary>
    /// Set by MoveUnit, MoveChar and MoveUnitBy only when the bridge reports that a scripted move
    /// started and no later move action is waiting in the queue. Cleared by resumePausedExecution
    /// or clearAllPauses. While it is set, executeAll stops babble and returns after the current
    /// action.
    /// </summary>
    private static bool pausedForMovement = false;
    /// <summary>
    /// Set by Wait after the bridge is asked to start its timer, and cleared by waitTimeOver. While
    /// this flag is set, resumePausedExecution clears only the movement flag and does not restart
    /// the loop, so both a move and a wait must finish before execution continues.
    /// </summary>
    private static bool pausedForWait = false;

    // for setting pauses on script execution

    // the queue of actions to be performed, executed sequentially and mostly in order of being added
    // actions can be added during execution via actions like RunScript, Wait, or moveChar, whereupon they'll be completed in the order added but before any other pre-existing actions
    private static List<Action> actionsQueue = new List<Action>();

    // so actions that are set to execute at the end of conversation aren't forced to run immediately, but rather postpened until dialogue has truly been exited from
    private static List<Action> endConvActionsQueue = new List<Action>();

    // so we can feed dialogue data and also loadedCharacters to this class
    private static List<LoadedCharacter> loadedCharacters = null;

    // custom variables for storing simple data throughout a game session
    public static Dictionary<string, int> customInts = new Dictionary<string, int>();
    /// <summary>
    /// String variables read by getStringValue and written by SetString and related actions.
    /// GetDate and GetEventDate write the fixed keys CalendarDay, CalendarMonth and CalendarYear
    /// here, overwriting whatever an earlier call left in them.
    /// </summary>
    public static Dictionary<string, string> customStrings = new Dictionary<string, string>();
    /// <summary>
    /// Named string lists. Most of the *ToList actions replace an existing entry with a fresh list
    /// before filling it, so they never append to earlier contents. AddToList and SetListEntry edit
    /// an entry in place instead.
    /// </summary>
    public static Dictionary<string, List<string>> customLists = new Dictionary<string, List<string>>();
    /// <summary>
    /// Named areas built by SetArea and queried by IfInAreaGoTo and IfInAreaRun. SetArea always
    /// swaps in a new Area under the name, so an area cannot be extended by a second SetArea call.
    /// </summary>
    public static Dictionary<string, Area> customAreas = new Dictionary<string, Area>();

    /* custom variable functions */

    public static int getIntValue(string customIntVarName)
    {
        int _value = 0;

        // TryGetValue writes 0 to _value when the name is absent, so an unknown variable reads as
        // 0 instead of throwing. Callers therefore cannot tell a missing variable from one holding
        // 0.
        customInts.TryGetValue(customIntVarName, out _value);

        return _value;
    }

    public static void updateIntValue(string varName, string operation)
    {
        // An existing variable has the operation applied to its current value through
        // Util.operate. A new variable has the operation applied to 0 and is then stored, so an
        // operation string such as "+:5" on an unknown name behaves as if the variable had started
        // at zero.
        if (customInts.ContainsKey(varName))
        {
            Logger.Log("   using operation " + operation + ", changed existing custom int " + varName + " from " + customInts[varName] + "... ");
            customInts[varName] = Util.operate(operation, customInts[varName]);
            Logger.Log("   ...to " + customInts[varName] + ". ");
        }
        else
        {
            customInts.Add(varName, Util.operate(operation, 0));
            Logger.Log("   using operation " + operation + ", created custom int " + varName + " with value " + customInts[varName]);
        }
    }

    public static void setIntValue(string varName, int amount)
    {
        // Unlike updateIntValue, this stores the amount as given with no operation. setParameter
        // uses it for numeric parameters, and GetNewSalary, GetCharsDist and GetCharSpaceDist use
        // it to keep bridge results.
        if (customInts.ContainsKey(varName))
        {
            customInts[varName] = amount;
        }
        else
        {
            customInts.Add(varName, amount);
        }
    }

    public static string getStringValue(string customStrVarName)
    {
        string value = "";

        // Both a null name and an unknown name give the empty string. TryGetValue would leave
        // value null on a miss, so the empty string is restored explicitly before returning.
        if (customStrVarName != null)
        {
            if (!customStrings.TryGetValue(customStrVarName, out value))
            {
                value = "";
            }
        }

        return value;
    }

    public static void updateStringValue(string varName, string stringValue)
    {
        Logger.Log("setting custom string " + varName + " to " + stringValue);
        // Adds the variable or overwrites it. The log line runs first, so it records every
        // assignment attempted, including ones that set the same value again.
        if (customStrings.ContainsKey(varName))
        {
            customStrings[varName] = stringValue;
        }
        else
        {
            customStrings.Add(varName, stringValue);
        }
    }

    public static List<string> getList(string customListVarName)
    {
        List<string> returnedList = new List<string>();

        if (customListVarName != null)
        {
            // An empty name skips the lookup entirely and returns the new empty list created
            // above.
            if (customListVarName.Length > 0)
            {
                Logger.Log("   looking for custom list " + customListVarName);
                customLists.TryGetValue(customListVarName, out returnedList);
            }
        }

        return returnedList;
    }

    public static string getListValue(string customListVarName, int customListPos)
    {
        string returnStr = "";

        List<string> returnedList = null;
        customLists.TryGetValue(customListVarName, out returnedList);

        if (returnedList != null)
        {
            // An entry is read only for an index from 0 to Count - 1. Any other index, or an
            // unknown list, returns the empty string, so callers cannot tell an empty entry from a
            // missing one. The error log is written only when the list itself is missing.
            if (customListPos >= 0 && customListPos < returnedList.Count)
            {
                returnStr = returnedList[customListPos];
                Logger.Log("   found custom list value = " + returnStr + " in " + customListVarName);
            }
        }
        else
        {
            Logger.Log("   ERROR: could not find list " + customListVarName + "!");
        }

        return returnStr;
    }

    // also fashioned primarily as a smart way of remembering lists that are in mid-edit for future edits
    public static int getListEndPos(string customListVarName)
    {
        int finalPos = -1;

        // finalPos starts at -1, so both an unknown list and an empty list report -1. A list of
        // three entries reports 2, the last index that SetListEntry or RemoveFromList can address.
        if (customLists.ContainsKey(customListVarName))
        {
            finalPos = customLists[customListVarName].Count - 1;
        }

        Logger.Log("   end position of custom list " + customListVarName + " = " + finalPos);

        return finalPos;
    }

    public static void setParameter(string paramName, string paramValue, DialogueInfo dialogueInfo = null)
    {
        Logger.Log("  running setParameter(); paramName = " + paramName + "; paramValue = " + paramValue);
        // Stores a value passed along with Run-style actions. Numeric text becomes a custom int
        // through setIntValue. Any other text is expanded with Util.processText and stored as a
        // custom string. An empty name or an empty value stores nothing.
        if (paramName.Length > 0 && paramValue.Length > 0)
        {
            if (Util.isStringANumber(paramValue))
            {
                setIntValue(paramName, Util.getIntFromString(paramValue));
            }
            else
            {
                // Text expansion needs dialogue context. An explicit dialogueInfo wins. Otherwise
                // the head of actionsQueue supplies it, which is the action running now because
                // executeNext always works on index 0. With an empty queue a blank DialogueInfo is
                // used.
                DialogueInfo processingInfo = new DialogueInfo();
                // if provided, dialogueInfo overrides any source from actionsQueue
                if (dialogueInfo != null)
                {
                    processingInfo = dialogueInfo;
                }
                else if (actionsQueue.Count > 0)
                {
                    processingInfo = actionsQueue[0].processingData;
                }

                paramValue = Util.processText(paramValue, processingInfo, false, loadedCharacters, false);
                updateStringValue(paramName, paramValue);
            }
        }
    }

    /* script-running (actions and conditions) functions and prep work */

    public static void passData(GameObject controllerInstance)
    {
        // Must run before executeAll. The loop's movement pause and nearly every action look up
        // the IActionBridge on this object.
        controller = controllerInstance;
    }

    // queues an action for execution
    public static void queueAction(string action, DialogueInfo processingData)
    {
        // Appends to the back, so the action runs after everything already waiting. emptiedQueue
        // is cleared so the queue is no longer recorded as drained.
        Logger.Log("     queueing new action " + action);
        actionsQueue.Add(new Action(action, processingData));
        emptiedQueue = false;
    }

    // interrupts action queue with new action (inserts before next script action, but after any actions already running in current dialogue)
    public static void interruptQueue(List<string> actions, DialogueInfo processingData)
    {
        Logger.Log("     interrupting queue with " + actions.Count + " new actions");

        // Index 0 holds the action now running, and executeNext removes it only when that action
        // finishes, so new actions go in at index 1 to run next. Inserting in reverse keeps their
        // order. With queue [A, B] and actions [x, y], y goes to 1 giving [A, y, B], then x goes
        // to 1 giving [A, x, y, B]; once A is removed, x runs next. With an empty queue they start
        // at index 0.
        int interruptPos = 0;
        if (actionsQueue.Count > 0)
        {
            interruptPos = 1;
        }

        for (int i = actions.Count - 1; i >= 0; i--)
        {
            actionsQueue.Insert(interruptPos, new Action(actions[i], processingData));
            Logger.Log("        queue now contains " + actionsQueue.Count + " actions; stuck " + actions[i] + " at position " + interruptPos);
        }

        emptiedQueue = false;
    }

    public static void resetExecutionTimer()
    {
        // Restarts the runaway-loop allowance from the current Time.time. Wait, WaitForDialogue
        // and WaitForPostDialogue call this so that time spent paused is not counted against
        // maxExecutionTime.
        executionTimer = 0;
        startTime = Time.time;
    }

    // for keeping log of execution timer and breaking execution if run too long as a guard against infinite loops of scripting
    public static void incrementExecutionTimer()
    {
        // The timer is not accumulated. It is recomputed each time as Time.time minus startTime.
        // With startTime 100 and Time.time 113 it reads 13, which exceeds the 12-second limit, so
        // breakExecution clears the queue.
        executionTimer = Time.time - startTime;
        Logger.Log("(=) running incrementExecutionTimer() in ActionRunner; executionTimer = " + executionTimer + " startTime = " + startTime + "; Time.time = " + Time.time);
        if (executionTimer > maxExecutionTime)
        {
            breakExecution();
        }
    }

    public static void breakExecution()
    {
        Logger.Log("!(=)! DETECTED A POTENTIAL INFINITE LOOP! executionTimer = " + executionTimer + "; running breakExecution() in ActionRunner");
        // Drops every pending action through clearQueue. endConvActionsQueue is not touched, so
        // actions deferred by WaitForPostDialogue still run when runEndConvActions is called.
        clearQueue();
    }

    // debugging

    public static void reciteQueue()
    {
        // Only writes to the log: first the live queue, then the deferred end-of-conversation
        // queue, each with its index. Neither queue is changed.
        Logger.Log("running reciteQueue() in ActionRunner");
        for (int i = 0; i < actionsQueue.Count; i++)
        {
            Logger.Log("   - actionsQueue[ " + i + " ] = " + actionsQueue[i].action);
        }

        for (int i = 0; i < endConvActionsQueue.Count; i++)
        {
            Logger.Log("   - endConvActionsQueue[ " + i + " ] = " + endConvActionsQueue[i].action);
        }
    }

    public static void clearQueue()
    {
        Logger.Log("!!@@!! --> running clearQueue() in ActionRunner");
        // Pending actions are discarded by swapping in a new empty list. currentlyExecuting is
        // cleared so the next executeAll call starts a fresh loop instead of being ignored as a
        // duplicate. When called from inside executeNext, that call still sees the now-empty queue
        // at its end and reports the batch as finished.
        actionsQueue = new List<Action>();
        emptiedQueue = true;
        currentlyExecuting = false;
    }

    // the executeAll function has one key purpose: initiating (but not taking full responsibility for) execution of queued actions. subsequent actions that are surfaced by a cascade of batch actions are meant to be handled the same 
    // as originally triggered actions by this very executeAll function.

    public static void executeAll(List<LoadedCharacter> _loadedCharacters)
    {
        // the passing of loadedCharacters to ActionRunner is kind of convoluted and troublesome, but can't find a better way to create something like one source of truth for current scene characters
        if (_loadedCharacters != null)
        {
            // A null argument keeps the characters stored by an earlier call; the resume callbacks
            // and runEndConvActions pass null this way. The stored list is then used by every
            // processText call during execution.
            loadedCharacters = _loadedCharacters;
        }

        // Guard against a second loop: a call that arrives while a loop is already running only
        // logs and returns. The running loop picks up anything newly queued on its next pass,
        // because it re-reads actionsQueue each time.
        if (!currentlyExecuting)
        {
            Logger.Log("executing actions queue; " + actionsQueue.Count + " actions now queued up");
            currentlyExecuting = true;
            emptiedQueue = false;

            // Each pass runs one action. The loop ends when executeNext reports an empty queue, or
            // returns early when the action just run has set a pause flag. The flags are checked
            // after the action, so the pausing action has already been removed, and the resume
            // callback continues with the action after it.
            while (emptiedQueue == false)
            {
                Logger.Log("   still executing--actionsQueue.Count = " + actionsQueue.Count + "; pausedForMovement = " + pausedForMovement + "; pausedForDialogueEnd = " + pausedForDialogueEnd + "; pausedForWait = " + pausedForWait);
                emptiedQueue = executeNext();
                // currentlyExecuting is the inverse of the drained state. Once the last action has
                // run, a later executeAll call is accepted instead of being treated as a
                // duplicate.
                currentlyExecuting = !emptiedQueue;

                // A movement pause also stops dialogue babble through the bridge.
                // currentlyExecuting is cleared before returning so that resumePausedExecution can
                // start the loop again.
                if (pausedForMovement)
                {
                    Logger.Log("   PAUSING EXECUTION LOOP! emptiedQueue = " + emptiedQueue + "; actionsQueue.Count = " + actionsQueue.Count);
                    controller.GetComponent<IActionBridge>().stopBabble();
                    currentlyExecuting = false;
                    return;
                }

                // Dialogue-end and timed-wait pauses return the same way but leave babble running.
                // The else branch only logs that the batch finished.
                if (pausedForDialogueEnd || pausedForWait)
                {
                    Logger.Log("   PAUSING EXECUTION LOOP! emptiedQueue = " + emptiedQueue + "; actionsQueue.Count = " + actionsQueue.Count);
                    currentlyExecuting = false;
                    return;
                }
                else
                {
                    if (currentlyExecuting == false)
                    {
                        Logger.Log("   FINISHED EXECUTING! emptiedQueue = " + emptiedQueue + "; actionsQueue.Count = " + actionsQueue.Count);
                    }
                }
            }
        }
        else
        {
            Logger.Log("already executing actions queue; ignoring duplicative executeAll() call. emptiedQueue = " + emptiedQueue + "; actionsQueue.Count = " + actionsQueue.Count);
            Logger.Log("   pausedForDialogueEnd = " + pausedForDialogueEnd + "; pausedForMovement = " + pausedForMovement + "; pausedForWait = " + pausedForWait + "; actionsQueue.Count = " + actionsQueue.Count);
        }
    }

    // called by the unit movement triggers to restart execution of actions queue after pausing to let unit move
    public static bool resumePausedExecution()
    {
        Logger.Log("running resumePausedExecution() in ActionRunner; pausedForMovement = " + pausedForMovement + "; actionsQueue.Count = " + actionsQueue.Count);
        // Returns whether a movement pause was actually pending, so callers can tell a real
        // release from a call that did nothing. The loop restarts only when no timed wait is also
        // pending and actions remain. An empty queue just clears the flag.
        bool releaseWasSuccesful = pausedForMovement;
        if (pausedForMovement)
        {
            pausedForMovement = false;
            if (pausedForWait == false)
            {
                if (actionsQueue.Count > 0)
                {
                    executeAll(null);
                }
            }

        }

        return releaseWasSuccesful;
    }

    // called by the wait action once time is up :)
    public static void waitTimeOver()
    {
        Logger.Log("running waitTimeOver() in ActionRunner; pausedForMovement = " + pausedForMovement + "; actionsQueue.Count = " + actionsQueue.Count);
        // The wait flag is always cleared. Execution resumes here only if no movement pause is
        // pending; otherwise resumePausedExecution restarts it once the move ends.
        pausedForWait = false;
        if (!pausedForMovement)
        {
            if (actionsQueue.Count > 0)
            {
                executeAll(null);
            }
        }
    }

    public static void clearAllPauses()
    {
        Logger.Log("running clearAllPauses() in ActionRunner; pausedForDialogueEnd = " + pausedForDialogueEnd + "; pausedForMovement = " + pausedForMovement + "; pausedForWait = " + pausedForWait + "; actionsQueue.Count = " + actionsQueue.Count);
        // Drops all three pause flags together, then restarts execution if anything is still
        // queued. Unlike the single-flag callbacks, it does not wait for any other pause to end.
        pausedForDialogueEnd = false;
        pausedForMovement = false;
        pausedForWait = false;
        if (actionsQueue.Count > 0)
        {
            executeAll(null);
        }
    }

    // watches dialogue animation status
    public static bool dialogueAnimComplete()
    {
        // Returns true only when a dialogue pause was pending and has now been released. When no
        // dialogue pause was pending, nothing changes and it returns false. An empty queue clears
        // the flag without starting execution.
        bool returnStatus = pausedForDialogueEnd;
        if (pausedForDialogueEnd)
        {
            Logger.Log("running dialogueAnimComplete() in ActionRunner; pausedForDialogueEnd = " + pausedForDialogueEnd + "; actionsQueue.Count = " + actionsQueue.Count);
            pausedForDialogueEnd = false;
            if (actionsQueue.Count > 0)
            {
                executeAll(null);
            }
        }

        return returnStatus;
    }

    // is used when a moveUnit (or moveChar or moveUnitBy) action results in a positive isMovingFromScript result (indicating a script-driven unit movement has been triggered, which we then want to wait for to complete before continuing)
    // if any subsequent actions in the queue are also script-driven unit movements, prevents pausing AI script execution until the last such move triggers
    // this is meant to solve the issue where e.g. character A and character B move for dialogue at the same time, A is first in queue, and B's interactions with that dialogue are ignored if B is moved
    // and it finishes approaching before A (resuming AI execution before B can finish approaching and trigger interactive dialogue, aborting all AI script execution at the end of A's approach dialogue)
    private static bool checkForMoreMoveUnitActions()
    {
        // Index 0 is the move that just started, so the scan begins at 1, and only the action type
        // before the '/' is compared. Finding any later MoveUnit, MoveUnitBy or MoveChar means the
        // current move does not pause. With queue [MoveChar A, LOG, MoveChar B], A keeps walking
        // while LOG and B run, and only B's move pauses execution.
        Logger.Log("   !!! unit moving from script action; checking for more such script actions in queue");
        bool foundAny = false;
        if (actionsQueue.Count > 1)
        {
            for (int i = 1; i < actionsQueue.Count; i++)
            {
                List<string> splitAction = Util.splitStringInTwo(actionsQueue[i].action.ToString(), '/');
                Logger.Log("     actionsQueue " + i + ": " + splitAction[0] + " (" + actionsQueue[i].action.ToString() + ")");
                if (splitAction[0] == "MoveUnit" || splitAction[0] == "MoveUnitBy" || splitAction[0] == "MoveChar")
                {
                    foundAny = true;
                    break;
                }
            }
        }

        Logger.Log("       foundAny = " + foundAny);

        return foundAny;
    }

    public static bool runEndConvActions()
    {
        bool hasAnyActions = false;
        // Returns false without changing anything when nothing was deferred. Otherwise it copies
        // each deferred action, with its own processingData, onto the end of actionsQueue, so they
        // run after anything already pending.
        Logger.Log("running runEndConvActions(); endConvActionsQueue.Count = " + endConvActionsQueue.Count);
        if (endConvActionsQueue.Count > 0)
        {
            Logger.Log("    found " + endConvActionsQueue.Count + " actions deferred by WaitForPostDialogue; now queueing!");
            hasAnyActions = true;
            for (int i = 0; i < endConvActionsQueue.Count; i++)
            {
                actionsQueue.Add(new Action(endConvActionsQueue[i].action, endConvActionsQueue[i].processingData));
            }

            // The deferred list is replaced before executeAll runs. A WaitForPostDialogue reached
            // during this execution therefore defers into the new list, not into the one just
            // copied.
            endConvActionsQueue = new List<Action>();

            reciteQueue();

            executeAll(null);
        }

        return hasAnyActions;
    }

    // executeNext() is the main brains of the queued actions, splitting each action and potent arguments, launching the action's effect, and returning true when the queue is empty.
    private static bool executeNext()
    {
        // This local shadows the static emptiedQueue field. Only the return value carries the
        // result back, and executeAll stores it in the field.
        bool emptiedQueue = false;
        // Set by each branch-changing action: GoTo, GoToNextBranch, LoadConv and every If...GoTo
        // whose test passes. When it is true, the head action is left in the queue at the end of
        // this call instead of being removed.
        bool jumpingToNewBranch = false;

        if (actionsQueue.Count > 0)
        {
            Logger.Log("   running executeNext()...");

            IActionBridge actionBridge = controller.GetComponent<IActionBridge>();
            string actionDirective = actionsQueue[0].action;

            // for everything except the templated ForLoop actions, process actions fully (ie custom vars, etc) before executing
            if (actionDirective.Contains("ForLoop") == false)
            {
                Logger.Log("   - - - - - - - - - executeNext(): " + actionsQueue[0].action + " - - - - - - - - -");
                if (actionsQueue[0].processingData != null && actionsQueue[0].processingData.dialogue != null)
                {
                    Logger.Log("   processing action: " + actionsQueue[0].action + " -- using processing data from " + actionsQueue[0].processingData.dialogue.convID);
                }
                else if (actionsQueue[0].processingData == null)
                {
                    Logger.Log("   processing action: " + actionsQueue[0].action + " -- using NULL processing data!");
                }
                else
                {
                    Logger.Log("   processing action: " + actionsQueue[0].action + " -- using non-dialogue-derived processing data!");
                }

                // Expansion runs each time the action executes, so values set by earlier actions
                // in the same batch are already visible here.
                actionDirective = Util.processText(actionDirective, actionsQueue[0].processingData, false, loadedCharacters, true);
            }
            
            Logger.Log("   executing action: " + actionDirective);

            // splits action type from parameters
            List<string> splitAction = Util.splitStringInTwo(actionDirective, '/');
            // The text before the '/' separator is the action type and the rest is the parameter
            // text. For example, "AddToList/Names,Ann" gives type AddToList and parameters
            // "Names,Ann".
            string actionType = splitAction[0];

            // splits parameters
            List<string> actionParams = new List<string>();
            if (splitAction.Count > 1)
            {
                // SetString and SetStr split their parameters only once, so commas after the
                // variable name stay in the value: "SetStr/Greeting,Hi, there" stores "Hi, there".
                // Every other type splits at every comma, which is why many actions below use '|',
                // ':' or ";;" to stand in for '/' or ','.
                if (actionType == "SetString" || actionType == "SetStr")
                {
                    actionParams = Util.splitStringInTwo(splitAction[1], ',');
                }
                else
                {
                    actionParams = Util.splitString(splitAction[1], ',');
                }
            }

            if (actionType == "ClearQueue")
            {
                // Discards this action and everything queued after it. The now-empty queue makes
                // this call report the batch as finished.
                clearQueue();
            }
            else if (actionType == "GoTo")
            {
                Logger.Log("   GoTo action: " + actionDirective);
                Logger.Log("   actionParams[ 0 ]: " + actionParams[0]);
                // A numeric parameter is a branch index. Any other text is a branch name, looked
                // up through the dialogue in the current action's processingData, so that data
                // must carry a dialogue.
                if (Util.isStringANumber(actionParams[0]))
                {
                    actionBridge.forceNewBranch(int.Parse(actionParams[0]));
                    jumpingToNewBranch = true;
                }
                else
                {
                    actionBridge.forceNewBranch(actionsQueue[0].processingData.dialogue.getBranchByName(actionParams[0]));
                    jumpingToNewBranch = true;
                }
            }
            else if (actionType == "GoToFrame")
            {
                // The frame number goes through int.Parse, so non-numeric text throws instead of
                // defaulting.
                actionBridge.forceNewFrame(int.Parse(actionParams[0]));
            }
            else if (actionType == "GoToNextBranch")
            {
                // Unlike GoToFrame and GoToLastBranch, this counts as a branch jump, so the head
                // action is not removed at the end of this call.
                actionBridge.forceNextBranch();
                jumpingToNewBranch = true;
            }
            else if (actionType == "GoToLastBranch")
            {
                int backFarness = 1;
                // The step count is read from the first parameter when it is a number; otherwise
                // one step is used.
                if (actionParams.Count > 0 && Util.isStringANumber(actionParams[0]))
                {
                    backFarness = int.Parse(actionParams[0]);
                }
                // GoToLastBranch/2 passes 2, while a bare GoToLastBranch or a non-numeric
                // parameter passes 1. This action does not set jumpingToNewBranch, so it is
                // removed like an ordinary action.
                actionBridge.forceLastBranch(backFarness);
            }
            else if (actionType == "EndConvImmediately")
            {
                // Ends the conversation through the bridge without touching the queue, so actions
                // after this one still run in the same loop.
                actionBridge.endConv();
            }
            else if (actionType == "LoadConv")
            {
                // The queue is cleared before the bridge loads the new conversation, and
                // jumpingToNewBranch stops the RemoveAt at the end of this call. Whatever sits at
                // index 0 after loadConv returns is therefore left in place. The scene name and
                // character name are optional second and third parameters and default to empty.
                clearQueue();
                string sceneName = "";
                string charName = "";
                if (actionParams.Count > 1)
                {
                    sceneName = actionParams[1];
                }
                if (actionParams.Count > 2)
                {
                    charName = actionParams[2];
                }
                actionBridge.loadConv(actionParams[0], sceneName, charName);
                jumpingToNewBranch = true;
            }
            else if (actionType == "RemoveConv")
            {
                actionBridge.removeConv(actionParams[0]);
            }
            else if (actionType == "ShowTalking")
            {
                if (actionParams.Count > 0)
                {
                    // hide talking symbols on all characters, or show on one specific character
                    if (actionParams[0].Length > 0)
                    {
                        actionBridge.showTalkingSymbol(actionParams[0]);
                    }
                    else
                    {
                        actionBridge.clearTalkingSymbols(true);
                    }
                }
            }
            else if (actionType == "ClearPortraits")
            {
                actionBridge.clearPortraits();
            }
            else if (actionType == "AddPortrait")
            {
                // The first parameter names the portrait and is also the file name unless a second
                // parameter gives one. In the file and mask parameters '|' stands for '/', because
                // '/' separates the action type from its parameters. Unset options keep their
                // defaults: location "Right", descriptor "default", no mask, and -999 for both
                // offsets.
                string portraitName = actionParams[0];
                string fileName = portraitName;
                string location = "Right";
                string descriptor = "default";
                // -999 marks an offset as not supplied. Only a blank or absent parameter keeps it:
                // non-numeric text makes int.TryParse write 0, so "abc" becomes an offset of 0,
                // not "unset".
                int posNeg = -999;
                int headOffset = -999;
                string maskimage = "";

                int numberOfParams = actionParams.Count;
                Logger.Log(numberOfParams + " actionParams detected for AddPortrait");

                if (actionParams.Count > 1)
                {
                    Logger.Log("   actionParams[ 1 ] = " + actionParams[1]);
                    fileName = actionParams[1].Replace('|', '/');
                }
                if (actionParams.Count > 2)
                {
                    Logger.Log("   actionParams[ 2 ] = " + actionParams[2]);
                    // The location passes through Util.decapitalizeString when given. The
                    // untouched default keeps its capital "Right".
                    location = Util.decapitalizeString(actionParams[2]);
                }
                if (actionParams.Count > 3)
                {
                    Logger.Log("   actionParams[ 3 ] = " + actionParams[3]);
                    // now allowing for blank descriptors here, as well
                    if (actionParams[3].Length > 0)
                    {
                        descriptor = actionParams[3];
                    }
                }
                if (actionParams.Count > 4)
                {
                    maskimage = actionParams[4].Replace('|', '/');
                }
                if (actionParams.Count > 5)
                {
                    if(actionParams[5].Length > 0)
                    {
                        int.TryParse(actionParams[5], out posNeg);
                    }
                }
                if (actionParams.Count > 6)
                {
                    if (actionParams[6].Length > 0)
                    {
                        int.TryParse(actionParams[6], out headOffset);
                    }
                }

                actionBridge.addPortrait(fileName, portraitName, location, descriptor, maskimage, posNeg, headOffset);
            }
            else if (actionType == "AssignSpeaker")
            {
                actionBridge.assignSpeaker(actionParams[0]);
            }
            else if (actionType == "AddSpeakerPortrait")
            {
                // An empty location becomes "right". Here the descriptor defaults to empty rather
                // than "default", and the mask path is passed on without converting '|' to '/'.
                string location = Util.decapitalizeString(actionParams[0]);
                if (location == "")
                {
                    location = "right";
                }

                string descriptor = "";
                if (actionParams.Count > 1)
                {
                    descriptor = actionParams[1];
                }

                int posNeg = -999;
                int headOffset = -999;

                // As with AddPortrait, a blank offset stays -999 while unreadable text parses as
                // 0.
                if (actionParams.Count > 2)
                {
                    if (actionParams[2].Length > 0)
                    {
                        int.TryParse(actionParams[2], out posNeg);
                    }
                }
                if (actionParams.Count > 3)
                {
                    if (actionParams[3].Length > 0)
                    {
                        int.TryParse(actionParams[3], out headOffset);
                    }
                }
                string maskImage = "";
                if (actionParams.Count > 4)
                {
                    maskImage = actionParams[4];
                }

                actionBridge.addSpeakerPortrait(location, descriptor, posNeg, headOffset, maskImage);
            }
            else if (actionType == "ChangeExpression")
            {
                string portraitName = actionParams[0];
                string emoteName = actionParams[1];
                actionBridge.changePortraitExpression(portraitName, emoteName);
            }
            else if (actionType == "RemovePortrait")
            {
                string portraitName = actionParams[0];
                actionBridge.removePortrait(portraitName);
            }
            else if (actionType == "Run" || actionType == "RunScript")
            {
                // The first parameter holds one or more script names separated by '|'.
                // "Run/intro|setup,Mood,happy" stores Mood through setParameter and then hands
                // intro and setup to the bridge together. A parameter is stored only when both its
                // name and value are present (three parameters), and it is stored before the
                // bridge receives the scripts.
                List<string> nextAction = Util.splitString(actionParams[0], '|');
                if (actionParams.Count > 2)
                {
                    setParameter(actionParams[1], actionParams[2], null);
                }
                actionBridge.runScripts(nextAction, actionsQueue[0].processingData);
            }
            else if (actionType == "ForLoop")
            {
                // Layout: the placeholder text, the range, the step, and then the template action
                // spread over the remaining parameters. At least four parameters are needed; with
                // fewer, or with a range that intRng.Parse rejects, nothing is queued.
                if (actionParams.Count > 3)
                {
                    // Each piece is expanded separately here because the whole action text skipped
                    // the expansion pass above.
                    string textToFind = Util.processText(actionParams[0], actionsQueue[0].processingData, false, loadedCharacters, true);

                    intRng rangeOfNums;

                    rangeOfNums = new intRng(0, 0);
                    string rangeCaptured = Util.processText(actionParams[1], actionsQueue[0].processingData, false, loadedCharacters, true);

                    if (rangeOfNums.Parse(rangeCaptured))
                    {
                        int forMin = rangeOfNums.min;
                        int forMax = rangeOfNums.max;

                        string stepStr = Util.processText(actionParams[2], actionsQueue[0].processingData, false, loadedCharacters, true);

                        int step = 1;
                        // A non-numeric step makes int.TryParse write 0, and a zero step would
                        // never advance the counter, so both cases become 1.
                        int.TryParse(stepStr, out step);

                        if (step == 0)
                        {
                            step = 1;
                        }

                        string actionTemplate = "";
                        // Rebuilds the template that the comma split took apart. Parameter 3 is
                        // the action type and is followed by '/'; later parameters are rejoined
                        // with commas. For example, parameters [.., "AddToList", "Nums", "#"] give
                        // "AddToList/Nums,#". A template with only a type ends in a bare '/'.
                        for (int i = 3; i < actionParams.Count; i++)
                        {
                            actionTemplate += actionParams[i];

                            if (i == 3)
                            {
                                actionTemplate += "/";
                            }
                            else if(i < actionParams.Count - 1)
                            {
                                actionTemplate += ",";
                            }
                        }

                        List<string> gatheredActions = new List<string>();
                        if (step > 0)
                        {
                            // Both ends of the range are included. With placeholder "#", minimum
                            // 1, maximum 3 and step 1, the loop yields AddToList/Nums,1 then
                            // /Nums,2 then /Nums,3. With step 2 it yields only 1 and 3.
                            for (int i = forMin; i < forMax + 1; i += step)
                            {
                                string modifiedAction = actionTemplate;
                                // Replace swaps every occurrence of the placeholder. A template
                                // without the placeholder produces identical copies, one per step.
                                if (modifiedAction.Contains(textToFind))
                                {
                                    modifiedAction = modifiedAction.Replace(textToFind, i.ToString());
                                }

                                // Each copy is expanded after the number is substituted, so
                                // variable references built from the loop value resolve separately
                                // for each iteration.
                                modifiedAction = Util.processText(modifiedAction, actionsQueue[0].processingData, false, loadedCharacters, true);

                                gatheredActions.Add(modifiedAction);
                            }
                        }
                        else if (step < 0)
                        {
                            // A negative step counts down from the range minimum to the maximum,
                            // both included. A range read as min 5 and max 3 with step -1 yields
                            // 5, 4 and 3. If the parsed minimum is below the maximum, the
                            // condition fails at once and nothing is generated.
                            for (int i = forMin; i > forMax - 1; i += step)
                            {
                                string modifiedAction = actionTemplate;
                                if(modifiedAction.Contains(textToFind))
                                {
                                    modifiedAction = modifiedAction.Replace(textToFind, i.ToString());
                                }

                                modifiedAction = Util.processText(modifiedAction, actionsQueue[0].processingData, false, loadedCharacters, true);

                                gatheredActions.Add(modifiedAction);
                            }
                        }

                        // The generated actions go in directly after the ForLoop at index 0. The
                        // ForLoop is removed at the end of this call, so they run next, ahead of
                        // anything that was queued earlier.
                        interruptQueue(gatheredActions, actionsQueue[0].processingData);
                    }
                }
            }
            else if (actionType == "MovePortrait")
            {
                // Defaults are offsets 10 and 0, duration 100 and no glide. A blank parameter
                // keeps its default, while unreadable text makes TryParse write 0.
                string portraitName = actionParams[0];

                int x = 10;
                int y = 0;
                float duration = 100f;
                bool glide = false;

                if (actionParams.Count > 1)
                {
                    if (actionParams[1].Length > 0)
                    {
                        int.TryParse(actionParams[1], out x);
                    }
                }
                if (actionParams.Count > 2)
                {
                    if (actionParams[2].Length > 0)
                    {
                        int.TryParse(actionParams[2], out y);
                    }
                }
                if (actionParams.Count > 3)
                {
                    if (actionParams[3].Length > 0)
                    {
                        float.TryParse(actionParams[3], out duration);
                    }
                }
                if (actionParams.Count > 4)
                {
                    if (actionParams[4].Length > 0)
                    {
                        glide = Util.stringToBool(actionParams[4], false);
                    }
                }

                Logger.Log("     glide = " + glide);

                actionBridge.movePortrait(portraitName, x, y, duration, glide);
            }
            else if (actionType == "FlipPortrait")
            {
                string portraitName = actionParams[0];
                actionBridge.flipPortrait(portraitName);
            }
            else if (actionType == "WaitForDialogue")
            {
                // pauses executeAll() running any actions after dialogue animation completes
                pausedForDialogueEnd = true;
                // Restarts the timer so that time spent waiting for the dialogue animation does
                // not count toward maxExecutionTime. executeAll sees the flag after this action
                // and returns until dialogueAnimComplete.
                resetExecutionTimer();
            }
            else if (actionType == "WaitForPostDialogue")
            {
                // Moves every action after this one into endConvActionsQueue, after anything
                // deferred earlier and in order, each with its own processingData. The live queue
                // is then cleared, so the batch ends here; runEndConvActions later puts the moved
                // actions back and runs them.
                if (actionsQueue.Count > 1)
                {
                    for (int i = 1; i < actionsQueue.Count; i++)
                    {
                        endConvActionsQueue.Add(new Action(actionsQueue[i].action, actionsQueue[i].processingData));
                    }
                }

                clearQueue();
                resetExecutionTimer();

                reciteQueue();
            }
            else if (actionType == "Wait")
            {
                // Unreadable text makes float.TryParse write 0, and any value under 0.01 seconds,
                // including 0 and negatives, becomes 1 second. Omitting the parameter also gives 1
                // second. The bridge is asked to start the timer, and the flag then makes
                // executeAll return until waitTimeOver.
                float timeSeconds = 1.0f;
                if (actionParams.Count > 0)
                {
                    float.TryParse(actionParams[0], out timeSeconds);
                    if (timeSeconds < 0.01f)
                    {
                        timeSeconds = 1.0f;
                    }
                }

                actionBridge.pauseExecution(timeSeconds);
                pausedForWait = true;
                resetExecutionTimer();
            }
            else if (actionType == "PortraitParticles")
            {
                // Nothing happens unless a second parameter gives the narration name. An optional
                // third parameter sets the vertical offset, which defaults to 0, and unreadable
                // text also gives 0.
                string portraitName = actionParams[0];
                int offsetY = 0;
                if (actionParams.Count > 1)
                {
                    if (actionParams.Count > 2)
                    {
                        int.TryParse(actionParams[2], out offsetY);
                    }

                    string narrationName = actionParams[1];
                    actionBridge.spawnPortraitParticles(portraitName, narrationName, offsetY);
                }
            }
            else if (actionType == "LightBackground")
            {
                // An empty name becomes "Custom". The colour stays white (1, 1, 1) unless all
                // three components are given: with fewer than four parameters none of R, G or B is
                // read.
                string bgName = "Custom";

                if (actionParams[0].Length > 0)
                {
                    bgName = actionParams[0];
                }
                
                float R = 1.0f;
                float G = 1.0f;
                float B = 1.0f;
                if (actionParams.Count > 3)
                {
                    float.TryParse(actionParams[1], out R);
                    float.TryParse(actionParams[2], out G);
                    float.TryParse(actionParams[3], out B);
                }

                actionBridge.tintBackground(bgName, R, G, B);
            }
            else if (actionType == "NewBackground" || actionType == "ChangeBackground")
            {
                // different from initial background load referenced in SocketCubeC_.cs
                if (actionParams.Count > 0)
                {
                    // The optional second parameter skips the transition animation when
                    // Util.stringToBool reads it as true. Without a first parameter nothing
                    // happens.
                    bool skipTransitionAnim = false;
                    if (actionParams.Count > 1)
                    {
                        skipTransitionAnim = Util.stringToBool(actionParams[1], false);
                    }

                    actionBridge.newBackground(actionParams[0], skipTransitionAnim);
                }
            }
            else if (actionType == "ChangeNarration")
            {
                actionBridge.newNarration(actionParams[0]);
            }
            else if (actionType == "SetDaysPassed")
            {
                // Mood durations are shortened only when Util.setDaysPassed returns a positive
                // change, so a smaller or unchanged day count leaves moods alone.
                int change = Util.setDaysPassed(actionParams[0]);
                if (change > 0)
                {
                    // queue calendar updates
                    actionBridge.decrementMoodsDuration(change);
                }
                Logger.Log("now, " + Util.getDaysPassed() + " days have passed");
            }
            else if (actionType == "SetStartDate")
            {
                int newDay = 0;
                int newMonth = 0;
                int newYear = 0;

                // Parameters are day, month and year in that order, and all three are required.
                // Unreadable text becomes 0.
                int.TryParse(actionParams[0], out newDay);
                int.TryParse(actionParams[1], out newMonth);
                int.TryParse(actionParams[2], out newYear);

                Util.setStartDate(newDay, newMonth, newYear);
            }
            else if (actionType == "Schedule")
            {
                // The day goes through Util.getIntFromString, and the event name is the second
                // parameter. The icon is optional and defaults to empty.
                int dayToSchedule = Util.getIntFromString(actionParams[0]);

                string eventToSchedule = actionParams[1];

                // canShare defaults to true but becomes false when the fourth parameter is given
                // and cannot be read as true.
                bool canShare = true;
                string eventIcon = "";
                if (actionParams.Count > 2)
                {
                    eventIcon = actionParams[2];
                }
                if (actionParams.Count > 3)
                {
                    canShare = Util.stringToBool(actionParams[3], false);
                }

                Util.scheduleEvent(dayToSchedule, eventToSchedule, eventIcon, canShare);
            }
            else if (actionType == "GetDate")
            {
                // The parameter is an offset in days passed to Util.getDate, and unreadable text
                // gives 0. The three results are stored in the shared CalendarDay, CalendarMonth
                // and CalendarYear strings, replacing values left by any earlier GetDate or
                // GetEventDate.
                int days = 0;
                int.TryParse(actionParams[0], out days);

                // day, month, year
                List<string> currDate = Util.getDate(days);

                if (customStrings.ContainsKey("CalendarDay"))
                {
                    customStrings[("CalendarDay")] = currDate[0];
                }
                else
                {
                    customStrings.Add("CalendarDay", currDate[0] + "");
                }

                if (customStrings.ContainsKey("CalendarMonth"))
                {
                    customStrings[("CalendarMonth")] = currDate[1];
                }
                else
                {
                    customStrings.Add("CalendarMonth", currDate[1] + "");
                }

                if (customStrings.ContainsKey("CalendarYear"))
                {
                    customStrings[("CalendarYear")] = currDate[2];
                }
                else
                {
                    customStrings.Add("CalendarYear", currDate[2] + "");
                }
            }
            else if (actionType == "GetEventDate")
            {
                // Writes the same three shared variables as GetDate, but the scheduled event's
                // date comes back as integers and is turned into strings.
                List<int> currDate = Util.getDateOfScheduledEvent(actionParams[0]);

                // day, month, year

                if (customStrings.ContainsKey("CalendarDay"))
                {
                    customStrings[("CalendarDay")] = currDate[0] + "";
                }
                else
                {
                    customStrings.Add("CalendarDay", currDate[0] + "");
                }

                if (customStrings.ContainsKey("CalendarMonth"))
                {
                    customStrings[("CalendarMonth")] = currDate[1] + "";
                }
                else
                {
                    customStrings.Add("CalendarMonth", currDate[1] + "");
                }

                if (customStrings.ContainsKey("CalendarYear"))
                {
                    customStrings[("CalendarYear")] = currDate[2] + "";
                }
                else
                {
                    customStrings.Add("CalendarYear", currDate[2] + "");
                }
            }
            else if (actionType == "SetArea")
            {
                // Reusing a name always starts from a new Area. The coordinates are parsed only
                // when four of them follow the name; with fewer, the area stays as newly
                // constructed.
                string areaName = actionParams[0];

                // if area already in existence, clears it to start fresh
                if (customAreas.ContainsKey(areaName))
                {
                    customAreas[areaName] = new Area();
                    Logger.Log("   found " + areaName + " Area; cleared it!");
                }
                else
                {
                    customAreas.Add(areaName, new Area());
                    Logger.Log("   did not find " + areaName + " Area; new Area created!");
                }

                if (actionParams.Count > 4)
                {
                    List<string> coords = new List<string>();
                    coords.Add(actionParams[1]);
                    coords.Add(actionParams[2]);
                    coords.Add(actionParams[3]);
                    coords.Add(actionParams[4]);

                    customAreas[areaName].Parse(coords);
                }
            }
            else if (actionType == "SetList")
            {
                // Initial values are separated by '|' inside a single parameter, because commas
                // already separate parameters. "SetList/Pets,cat|dog" leaves Pets as [cat, dog],
                // and "SetList/Pets" leaves it empty.
                string varName = actionParams[0];

                // if list already in existence, clears it to start fresh
                if (customLists.ContainsKey(varName))
                {
                    customLists[varName] = new List<string>();
                    Logger.Log("   found " + varName + " list; cleared the list!");
                }
                else
                {
                    customLists.Add(varName, new List<string>());
                    Logger.Log("   did not find " + varName + " list; new list created!");
                }

                // if initial values provided, fills out the newly prepared list
                if (actionParams.Count > 1)
                {
                    List<string> bits = Util.splitString(actionParams[1], '|');
                    for (int i = 0; i < bits.Count; i++)
                    {
                        customLists[varName].Add(bits[i]);
                    }

                    Logger.Log("   added " + bits.Count + " initial entries to the list: " + Util.concatenateStringList(customLists[varName], ",", true, 0));
                }
            }
            else if (actionType == "SetListEntry")
            {
                // sets an entry in a List to a specific value, or applies an operation to the integer value at that position

                if (actionParams.Count > 2)
                {
                    // Needs a list name, an index and a value. An unknown list, a negative index
                    // or an index at or beyond Count changes nothing. If Util.isStringAnOperation
                    // accepts the value, the current entry is read as an int (0 when unreadable),
                    // operated on, and written back as text; otherwise the value replaces the
                    // entry.
                    string varName = actionParams[0];
                    if (customLists.ContainsKey(varName))
                    {
                        int entryPosition = 0;
                        int.TryParse(actionParams[1], out entryPosition);

                        if (entryPosition >= 0)
                        {
                            if (customLists[varName].Count > entryPosition)
                            {
                                if (Util.isStringAnOperation(actionParams[2]) == false)
                                {
                                    // simple substitution of new value for old
                                    customLists[varName][entryPosition] = actionParams[2];
                                }
                                else
                                {
                                    int oldListVal = 0;
                                    int.TryParse(customLists[varName][entryPosition], out oldListVal);

                                    customLists[varName][entryPosition] = Util.operate(actionParams[2], oldListVal) + "";
                                }
                            }
                            else
                            {
                                Logger.Log("   attempting to edit an entry that does not exist! entryPosition = " + entryPosition + ", but list only contains " + customLists[varName].Count + " entries");
                            }
                        }
                    }
                }
            }
            else if (actionType == "CloneList")
            {
                // The destination always ends up as a copy of the source made by
                // Util.cloneStringList, or as an empty list when the source name is unknown.
                string originalList = actionParams[0];
                string newList = actionParams[1];

                if (!customLists.ContainsKey(newList))
                {
                    customLists.Add(newList, new List<string>());
                    Logger.Log("   did not find " + newList + " list; new list created!");
                }

                if (customLists.ContainsKey(originalList))
                {
                    customLists[newList] = Util.cloneStringList(customLists[originalList]);
                }
                else
                {
                    customLists[newList] = new List<string>();
                }

            }
            else if (actionType == "CombineLists")
            {
                string originalList = actionParams[0];
                List<string> otherLists = Util.splitString(actionParams[1], '|');

                // The result goes to the optional third parameter, or overwrites the first list
                // when that is blank or absent. With CombineLists/A,B|C,D, D becomes A combined
                // with B, and then that result combined with C. Names in the second parameter that
                // have no list are skipped.
                string newListName = originalList;
                if (actionParams.Count > 2)
                {
                    if (actionParams[2].Length > 0)
                    {
                        newListName = actionParams[2];
                    }
                }

                // The first existing other list is combined with the first list; each later one
                // is combined with the running result.
                string sourceList = originalList;
                for (int i = 0; i < otherLists.Count; i++)
                {
                    if (customLists.ContainsKey(otherLists[i]))
                    {
                        if (!customLists.ContainsKey(newListName))
                        {
                            customLists.Add(newListName, new List<string>());
                        }
                        customLists[newListName] = Util.combineStringLists(customLists[sourceList], customLists[otherLists[i]]);
                        sourceList = newListName;
                    }
                }
                Logger.Log("newly combined list: " + Util.concatenateStringList(customLists[newListName], ",", false, 0));
            }
            // fills another list with the entries of a given list that match a given word
            else if (actionType == "MatchesToList")
            {
                // Works only when the source list exists. Strict matching is the optional fourth
                // parameter and defaults to false. The destination is replaced by the matches, not
                // appended to.
                string originalList = actionParams[0];
                string exampleWord = actionParams[1];
                string newList = actionParams[2];

                bool strict = false;
                if (actionParams.Count > 3)
                {
                    strict = Util.stringToBool(actionParams[3], false);
                }

                if (customLists.ContainsKey(originalList))
                {
                    if (!customLists.ContainsKey(newList))
                    {
                        customLists.Add(newList, new List<string>());
                    }

                    customLists[newList] = Util.getListEntriesContaining(customLists[originalList], exampleWord, strict);

                    Logger.Log("   " + customLists[newList].Count + " matches found in " + originalList + " list, now added to new list " + newList + ": " + Util.concatenateStringList(customLists[newList], ",", true, 0));
                }
            }
            else if (actionType == "ListToString")
            {
                // Joins the list with the given delimiter and stores the result as a string
                // variable. An unknown list leaves the variable unchanged. A comma cannot be given
                // as the delimiter, because commas separate the parameters.
                string originalList = actionParams[0];
                string delimeter = actionParams[1];
                string strVar = actionParams[2];

                if (customLists.ContainsKey(originalList))
                {
                    string listAsString = Util.concatenateStringList(customLists[originalList], delimeter, false, 0);

                    if (customStrings.ContainsKey(strVar))
                    {
                        customStrings[strVar] = listAsString;
                    }
                    else
                    {
                        customStrings.Add(strVar, listAsString);
                    }
                }
            }
            else if (actionType == "RosterToList")
            {
                // Uses Util.currRoster unless a roster number is given; unreadable text gives 0.
                // The bridge turns the unique IDs into names, or keeps IDs when the third
                // parameter is true. If Util.getRoster returns null, the list stays empty.
                string newList = actionParams[0];
                int roster = Util.currRoster;
                bool idsOnly = false;

                if (customLists.ContainsKey(newList))
                {
                    customLists[newList] = new List<string>();
                    Logger.Log("   found " + newList + " list; cleared the list!");
                }
                else
                {
                    customLists.Add(newList, new List<string>());
                    Logger.Log("   did not find " + newList + " list; new list created!");
                }

                if (actionParams.Count > 1)
                {
                    int.TryParse(actionParams[1], out roster);
                }

                if (actionParams.Count > 2)
                {
                    idsOnly = Util.stringToBool(actionParams[2], false);
                }

                List<int> IDs = Util.getRoster(roster);
                if (IDs != null)
                {
                    Logger.Log("   got roster " + roster + " with " + IDs.Count + " units");

                    List<string> units = controller.GetComponent<IActionBridge>().getNamesFromUniqueIDs(IDs, idsOnly);

                    for (int i = 0; i < units.Count; i++)
                    {
                        customLists[newList].Add(units[i]);
                    }

                    Logger.Log("   added " + units.Count + " initial entries to the list: " + Util.concatenateStringList(customLists[newList], ",", true, 0));
                }
            }
            else if (actionType == "UnitsToList")
            {
                // The army defaults to -1. In the Unity scene named "Cut Scene", a blank army
                // parameter means the current roster; elsewhere a blank parameter parses as 0.
                // Unit and name filters are '|'-separated lists.
                string newList = actionParams[0];
                int armyToPull = -1;
                List<string> unitsToFilterOut = new List<string>();
                List<string> namesToFilterOut = new List<string>();

                if (customLists.ContainsKey(newList))
                {
                    customLists[newList] = new List<string>();
                    Logger.Log("   found " + newList + " list; cleared the list!");
                }
                else
                {
                    customLists.Add(newList, new List<string>());
                    Logger.Log("   did not find " + newList + " list; new list created!");
                }

                if (actionParams.Count > 1)
                {
                    if (actionParams[1] == "" && Util.getUnityScene() == "Cut Scene")
                    {
                        armyToPull = Util.currRoster;
                    }
                    else
                    {
                        int.TryParse(actionParams[1], out armyToPull);
                    }
                }
                if (actionParams.Count > 2)
                {
                    if (actionParams[2].Length > 0)
                    {
                        unitsToFilterOut = Util.splitString(actionParams[2], '|');
                    }
                }
                if (actionParams.Count > 3)
                {
                    if (actionParams[3].Length > 0)
                    {
                        namesToFilterOut = Util.splitString(actionParams[3], '|');
                    }
                }

                List <string> units = controller.GetComponent<IActionBridge>().getUnitsForList(armyToPull, unitsToFilterOut, namesToFilterOut);

                for (int i = 0; i < units.Count; i++)
                {
                    customLists[newList].Add(units[i]);
                }

                Logger.Log("   added " + units.Count + " initial entries to the list: " + Util.concatenateStringList(customLists[newList], ",", true, 0));
            }
            else if (actionType == "CompatibleUnitsToList")
            {
                // The first parameter is the name of the list to fill, despite its variable name,
                // and the second is the proximity method. Padding defaults to -1 when absent, and
                // unreadable text for it becomes 0.
                string forArmy = actionParams[0];
                string proximityMethod = actionParams[1];
                int searchSquarePadding = -1;
                bool animistOnly = false;

                if (customLists.ContainsKey(forArmy))
                {
                    customLists[forArmy] = new List<string>();
                    Logger.Log("   found " + forArmy + " list; cleared the list!");
                }
                else
                {
                    customLists.Add(forArmy, new List<string>());
                    Logger.Log("   did not find " + forArmy + " list; new list created!");
                }

                if (actionParams.Count > 2)
                {
                    int.TryParse(actionParams[2], out searchSquarePadding);
                }
                if (actionParams.Count > 3)
                {
                    animistOnly = Util.stringToBool(actionParams[3], false);
                }

                List<string> units = controller.GetComponent<IActionBridge>().getCompatibleUnits(searchSquarePadding, proximityMethod, animistOnly);

                for (int i = 0; i < units.Count; i++)
                {
                    customLists[forArmy].Add(units[i]);
                }

                Logger.Log("   added " + units.Count + " initial entries to the list: " + Util.concatenateStringList(customLists[forArmy], ",", true, 0));
            }
            else if (actionType == "SocialUnitsToList")
            {
                // Unlike CompatibleUnitsToList, unreadable padding is reset to -1 here instead of
                // being left at 0. The structure type defaults to "Familiarity", the cross-section
                // to "g" and the target value to 0.
                string receivedList = actionParams[0];
                string forUnit = actionParams[1];

                int searchSquarePadding = -1;
                string structureType = "Familiarity";
                string crossSection = "g";
                int towardValue = 0;

                if (customLists.ContainsKey(receivedList))
                {
                    customLists[receivedList] = new List<string>();
                    Logger.Log("   found " + receivedList + " list; cleared the list!");
                }
                else
                {
                    customLists.Add(receivedList, new List<string>());
                    Logger.Log("   did not find " + receivedList + " list; new list created!");
                }

                if (actionParams.Count > 2)
                {
                    if (!int.TryParse(actionParams[2], out searchSquarePadding))
                    {
                        searchSquarePadding = -1;
                    }
                }
                if (actionParams.Count > 3)
                {
                    structureType = actionParams[3];
                }
                if (actionParams.Count > 4)
                {
                    crossSection = actionParams[4];
                }
                if (actionParams.Count > 5)
                {
                    int.TryParse(actionParams[5], out towardValue);
                }

                // structureType: Affinity, Familiarity
                // crossSection: source, given, received, impressions, opinions, first, second, third
                List<string> units = controller.GetComponent<IActionBridge>().getSocialUnits(searchSquarePadding, forUnit, structureType, crossSection, towardValue);

                for (int i = 0; i < units.Count; i++)
                {
                    customLists[receivedList].Add(units[i]);
                }

                Logger.Log("   added " + units.Count + " initial entries to the list: " + Util.concatenateStringList(customLists[receivedList], ",", true, 0));
            }
            else if(actionType == "LikesToList")
            {
                // directLookup is read only when noDislikes is false, so a true third parameter
                // keeps directLookup false whatever the fourth says.
                string forUnit = actionParams[0];
                string receivedList = actionParams[1];

                if (customLists.ContainsKey(receivedList))
                {
                    customLists[receivedList] = new List<string>();
                    Logger.Log("   found " + receivedList + " list; cleared the list!");
                }
                else
                {
                    customLists.Add(receivedList, new List<string>());
                    Logger.Log("   did not find " + receivedList + " list; new list created!");
                }

                bool noDislikes = false;
                bool directLookup = false;
                if (actionParams.Count > 2)
                {
                    noDislikes = Util.stringToBool(actionParams[2], false);
                }
                if (actionParams.Count > 3 && noDislikes == false)
                {
                    directLookup = Util.stringToBool(actionParams[3], false);
                }

                List<string> thingsLiked = controller.GetComponent<IActionBridge>().getThingsLiked(forUnit, noDislikes, directLookup);

                for (int i = 0; i < thingsLiked.Count; i++)
                {
                    customLists[receivedList].Add(thingsLiked[i]);
                }

                Logger.Log("   added " + thingsLiked.Count + " things liked to the list: " + Util.concatenateStringList(customLists[receivedList], ",", true, 0));
            }
            else if (actionType == "ClassesToList")
            {
                // With no unit, every class from Util.getAllCharClasses is listed. With a unit,
                // the bridge filters to classes viable for it, limited by the optional third
                // parameter's list when that list exists. The candidate list is copied before
                // newList is reset, so using the same name for both still works.
                string newList = actionParams[0];

                string forUnit = "";
                List<string> forClasses = new List<string>();

                if (actionParams.Count > 1)
                {
                    forUnit = actionParams[1];
                }
                if (actionParams.Count > 2)
                {
                    if (customLists.ContainsKey(actionParams[2]))
                    {
                        string idList = actionParams[2];
                        forClasses = Util.cloneStringList(customLists[idList]);
                    }
                }
                if (customLists.ContainsKey(newList))
                {
                    customLists[newList] = new List<string>();
                    Logger.Log("   found " + newList + " list; cleared the list!");
                }
                else
                {
                    customLists.Add(newList, new List<string>());
                    Logger.Log("   did not find " + newList + " list; new list created!");
                }

                List<string> charClasses = new List<string>();

                if (forUnit == "")
                {
                    List<CharClass> foundClasses = Util.getAllCharClasses();
                    for (int i = 0; i < foundClasses.Count; i++)
                    {
                        charClasses.Add(foundClasses[i].name);
                    }
                }
                else
                {
                    charClasses = controller.GetComponent<IActionBridge>().getViableClassesForUnit(forUnit, forClasses);
                }


                for (int i = 0; i < charClasses.Count; i++)
                {
                    customLists[newList].Add(charClasses[i]);
                }

                Logger.Log("   added " + charClasses.Count + " classes to the list: " + Util.concatenateStringList(customLists[newList], ",", true, 0));
            }
            else if (actionType == "InvToList")
            {
                // Stores item names only, in the order the bridge returns the inventory, after
                // clearing or creating the target list.
                string invList = actionParams[0];
                string newList = actionParams[1];

                if (customLists.ContainsKey(newList))
                {
                    customLists[newList] = new List<string>();
                    Logger.Log("   found " + newList + " list; cleared the list!");
                }
                else
                {
                    customLists.Add(newList, new List<string>());
                    Logger.Log("   did not find " + newList + " list; new list created!");
                }

                List<Item> inv = controller.GetComponent<IActionBridge>().getInventory(invList);

                for (int i = 0; i < inv.Count; i++)
                {
                    customLists[newList].Add(inv[i].itemName);
                }

                Logger.Log("   added " + inv.Count + " item names to the list: " + Util.concatenateStringList(customLists[newList], ",", true, 0));
            }
            else if (actionType == "StatGrowthsToList")
            {
                // The optional third parameter asks the bridge for IDs only. The target list is
                // rebuilt from the bridge's entries in order.
                string unitName = actionParams[0];
                string newList = actionParams[1];

                bool idOnly = false;
                if (actionParams.Count > 2)
                {
                    idOnly = Util.stringToBool(actionParams[2], false);
                }

                if (customLists.ContainsKey(newList))
                {
                    customLists[newList] = new List<string>();
                    Logger.Log("   found " + newList + " list; cleared the list!");
                }
                else
                {
                    customLists.Add(newList, new List<string>());
                    Logger.Log("   did not find " + newList + " list; new list created!");
                }

                List<string> growths = controller.GetComponent<IActionBridge>().getUnitStatGrowths(unitName, idOnly);

                for (int i = 0; i < growths.Count; i++)
                {
                    customLists[newList].Add(growths[i]);
                }

                Logger.Log("   added " + growths.Count + " stat growth entries to the list: " + Util.concatenateStringList(customLists[newList], ",", true, 0));
            }
            else if (actionType == "SkillProgToList")
            {
                // Rebuilds the target list from the bridge's skill progression entries for the
                // unit, in order.
                string unitName = actionParams[0];
                string newList = actionParams[1];
                if (customLists.ContainsKey(newList))
                {
                    customLists[newList] = new List<string>();
                    Logger.Log("   found " + newList + " list; cleared the list!");
                }
                else
                {
                    customLists.Add(newList, new List<string>());
                    Logger.Log("   did not find " + newList + " list; new list created!");
                }

                List<string> prog = controller.GetComponent<IActionBridge>().getUnitSkillProgression(unitName);

                for (int i = 0; i < prog.Count; i++)
                {
                    customLists[newList].Add(prog[i]);
                }

                Logger.Log("   added " + prog.Count + " skill progression entries to the list: " + Util.concatenateStringList(customLists[newList], ",", true, 0));
            }
            // takes in a list and sets the unit's skill progression from it
            else if (actionType == "ListToSkillProg")
            {
                // Does nothing when the list name is unknown. The stored list itself is passed to
                // the bridge, not a copy.
                string unitName = actionParams[0];
                string progList = actionParams[1];
                if (customLists.ContainsKey(progList))
                {
                    Logger.Log("   found " + progList + " list; setting unit skill progression!");
                    controller.GetComponent<IActionBridge>().setUnitSkillProgression(unitName, customLists[progList]); 
                }
            }
            else if (actionType == "SkillsToList")
            {
                // The optional third parameter asks for IDs instead of names. The target list is
                // cleared or created before the bridge's results are added.
                string unitName = actionParams[0];
                string newList = actionParams[1];

                bool idOnly = false;
                if(actionParams.Count > 2)
                {
                    idOnly = Util.stringToBool(actionParams[2], false);
                }

                if (customLists.ContainsKey(newList))
                {
                    customLists[newList] = new List<string>();
                    Logger.Log("   found " + newList + " list; cleared the list!");
                }
                else
                {
                    customLists.Add(newList, new List<string>());
                    Logger.Log("   did not find " + newList + " list; new list created!");
                }

                List<string> skills = controller.GetComponent<IActionBridge>().getUnitSkills(unitName, idOnly);
                
                for (int i = 0; i < skills.Count; i++)
                {
                    customLists[newList].Add(skills[i]);
                }

                Logger.Log("   added " + skills.Count + " skill names to the list: " + Util.concatenateStringList(customLists[newList], ",", true, 0));
            }
            else if (actionType == "MasteriesToList")
            {
                // Rebuilds the target list from the masteries the bridge reports for the unit.
                string unitName = actionParams[0];
                string newList = actionParams[1];

                if (customLists.ContainsKey(newList))
                {
                    customLists[newList] = new List<string>();
                    Logger.Log("   found " + newList + " list; cleared the list!");
                }
                else
                {
                    customLists.Add(newList, new List<string>());
                    Logger.Log("   did not find " + newList + " list; new list created!");
                }

                List<string> masteries = controller.GetComponent<IActionBridge>().getUnitMasteries(unitName);

                for (int i = 0; i < masteries.Count; i++)
                {
                    customLists[newList].Add(masteries[i]);
                }

                Logger.Log("   added " + masteries.Count + " mastery names to the list: " + Util.concatenateStringList(customLists[newList], ",", true, 0));
            }
            else if (actionType == "NPCsToList")
            {
                // The optional filters come in this order: default relationship, location and
                // occupation, then forbidden relationship and occupation. Filters that are not
                // given are passed as empty strings.
                string unitName = actionParams[0];
                string newList = actionParams[1];

                string defaultRel = "";
                string defaultLoc = "";
                string defaultOcc = "";
                string forbidRel = "";
                string forbidOcc = "";

                if (actionParams.Count > 2)
                {
                    defaultRel = actionParams[2];
                }
                if (actionParams.Count > 3)
                {
                    defaultLoc = actionParams[3];
                }
                if (actionParams.Count > 4)
                {
                    defaultOcc = actionParams[4];
                }
                if (actionParams.Count > 5)
                {
                    forbidRel = actionParams[5];
                }
                if (actionParams.Count > 6)
                {
                    forbidOcc = actionParams[6];
                }

                if (customLists.ContainsKey(newList))
                {
                    customLists[newList] = new List<string>();
                    Logger.Log("   found " + newList + " list; cleared the list!");
                }
                else
                {
                    customLists.Add(newList, new List<string>());
                    Logger.Log("   did not find " + newList + " list; new list created!");
                }

                List<string> NPCs = controller.GetComponent<IActionBridge>().getUnitNPCs(unitName, defaultRel, defaultLoc, defaultOcc, forbidRel, forbidOcc);

                for (int i = 0; i < NPCs.Count; i++)
                {
                    customLists[newList].Add(NPCs[i]);
                }

                Logger.Log("   added " + NPCs.Count + " NPC names to the list: " + Util.concatenateStringList(customLists[newList], ",", true, 0));
            }
            else if (actionType == "EventsToList")
            {
                // Needs a list name and a start day. The end defaults to the start, and an end
                // before the start is raised to it, so at least one day is always read:
                // EventsToList/Ev,5,3 reads only day 5. Event names are added day by day in order.
                if(actionParams.Count > 1)
                {
                    string newList = actionParams[0];

                    int start = Util.getIntFromString(actionParams[1]);
                    int end = start;

                    if (actionParams.Count > 2)
                    {
                        if (actionParams[2].Length > 0)
                        {
                            end = Util.getIntFromString(actionParams[2]);

                            if (end < start)
                            {
                                end = start;
                            }
                        }
                    }

                    if (customLists.ContainsKey(newList))
                    {
                        customLists[newList] = new List<string>();
                        Logger.Log("   found " + newList + " list; cleared the list!");
                    }
                    else
                    {
                        customLists.Add(newList, new List<string>());
                        Logger.Log("   did not find " + newList + " list; new list created!");
                    }

                    List<CalendarDay> eventsFound = new List<CalendarDay>();

                    for (int i = start; i <= end; i++)
                    {
                        eventsFound.Add(Util.getScheduledEventsForDay(i));
                    }

                    for (int i = 0; i < eventsFound.Count; i++)
                    {
                        List<string> eventNames = eventsFound[i].getEventNames();
                        for (int j = 0; j < eventNames.Count; j++)
                        {
                            customLists[newList].Add(eventNames[j]);
                        }
                    }

                    Logger.Log("   added " + customLists[newList].Count + " event names to the list: " + Util.concatenateStringList(customLists[newList], ",", true, 0));
                }
            }
            else if (actionType == "AddToList")
            {
                // Position rules: an explicit index of 0 or more wins, then the beginning flag,
                // and otherwise the value is added at the end. An unknown list is created holding
                // only the value, whatever position was asked for.
                string varName = actionParams[0];
                string value = actionParams[1];
                bool atBeginning = false;
                int atPos = -1;

                if (actionParams.Count > 2)
                {
                    atBeginning = Util.stringToBool(actionParams[2], false);
                }
                if (actionParams.Count > 3)
                {
                    int.TryParse(actionParams[3], out atPos);
                }

                if (customLists.ContainsKey(varName))
                {
                    if (atPos > -1)
                    {
                        customLists[varName].Insert(atPos, value);
                        Logger.Log("   added " + value + " to at position " + atPos + " of " + varName + " list; new customLists[ " + varName + " ].Count = " + customLists[varName].Count);
                    }
                    else if(!atBeginning)
                    {
                        customLists[varName].Add(value);
                        Logger.Log("   added " + value + " to end of " + varName + " list; new customLists[ " + varName + " ].Count = " + customLists[varName].Count);
                    }
                    else
                    {
                        customLists[varName].Insert(0, value);
                        Logger.Log("   added " + value + " to beginning of " + varName + " list; new customLists[ " + varName + " ].Count = " + customLists[varName].Count);
                    }
                    Logger.Log("   " + varName + " is now: " + Util.concatenateStringList(customLists[varName], ",", false, 0));
                }
                else
                {
                    customLists.Add(varName, new List<string>() { value });
                    Logger.Log("   did not find " + varName + " list; new list created with " + value + " at position 0! new customLists[ " + varName + " ].Count = " + customLists[varName].Count);
                }
            }
            else if (actionType == "RemoveFromList")
            {
                // A numeric second parameter is treated as a position, and any other text as a
                // value passed to Util.cullStringList. "RemoveFromList/L,2" removes the third
                // entry, while "RemoveFromList/L,two" removes entries matching "two". A position
                // at or beyond Count changes nothing.
                string varName = actionParams[0];
                int listPos = -1;
                string matchingVal = "";

                if (Util.isStringANumber(actionParams[1]))
                {
                    listPos = int.Parse(actionParams[1]);
                }
                else
                {
                    matchingVal = actionParams[1];
                }

                if (customLists.ContainsKey(varName))
                {
                    if (listPos < 0 && matchingVal != null)
                    {
                        customLists[varName] = Util.cullStringList(customLists[varName], matchingVal);
                        Logger.Log("   removed " + matchingVal + "! " + varName + " now: " + Util.concatenateStringList(customLists[varName], ",", false, 0));
                    }
                    else if (listPos < customLists[varName].Count)
                    {
                        customLists[varName].RemoveAt(listPos);
                        Logger.Log("   removed from pos " + listPos + "! " + varName + " now: " + Util.concatenateStringList(customLists[varName], ",", false, 0));
                    }
                }
            }
            else if (actionType == "ShuffleList")
            {
                // Replaces the list with the reordering returned by Util.shuffleStrings. Unknown
                // names are ignored.
                string varName = actionParams[0];
                if (customLists.ContainsKey(varName))
                {
                    Logger.Log("   shuffling list with " + customLists[varName].Count + " entries!");
                    customLists[varName] = Util.shuffleStrings(customLists[varName]);
                    Logger.Log("   " + varName + " now: " + Util.concatenateStringList(customLists[varName], ",", false, 0));
                }
            }
            else if (actionType == "SortList")
            {
                // Sorts with the default string ordering, then reverses the list for descending
                // order when the second parameter is true. Numbers stored as text sort as text, so
                // "10" comes before "9".
                string varName = actionParams[0];
                bool reverse = false;
                if (actionParams.Count > 1)
                {
                    reverse = Util.stringToBool(actionParams[1], false);
                }

                if (customLists.ContainsKey(varName))
                {
                    Logger.Log("   sorting list with " + customLists[varName].Count + " entries!");
                    customLists[varName].Sort();
                    if (reverse)
                    {
                        customLists[varName].Reverse();
                    }
                }
            }
            else if (actionType == "CullListToSize")
            {
                // Keeps at most maxSize entries; the default is 1, and unreadable text gives 0. A
                // true third parameter passes "start" to Util.cullStringListToLength, and
                // otherwise "end" is passed.
                string varName = actionParams[0];

                int maxSize = 1;
                if (actionParams.Count > 1)
                {
                    int.TryParse(actionParams[1], out maxSize);
                }

                string cullStart = "end";
                if (actionParams.Count > 2)
                {
                    if (Util.stringToBool(actionParams[2], false))
                    {
                        cullStart = "start";
                    }
                }

                if (customLists.ContainsKey(varName))
                {
                    customLists[varName] = Util.cullStringListToLength(customLists[varName], maxSize, cullStart);
                }
            }
            else if (actionType == "CullDuplicatesFromList")
            {
                // Replaces the list with the result of Util.cullDuplicateStrings. Unknown names
                // are ignored.
                string varName = actionParams[0];

                if (customLists.ContainsKey(varName))
                {
                    customLists[varName] = Util.cullDuplicateStrings(customLists[varName]);
                }
            }
            else if (actionType == "CullListByList")
            {
                // 2nd list values will be complimentarily removed from 1st list, or all removed from 1st list except complements if reverseCull is true
                // allows use of SetListEntry on entries from first list, synching with later unit lists after culling to prevent duplicate selections

                string list1 = actionParams[0];
                string list2 = actionParams[1];

                bool reverseCull = false;
                if (actionParams.Count > 2)
                {
                    reverseCull = Util.stringToBool(actionParams[2], false);
                }

                // Naming the same list twice without reverseCull empties it, since every entry
                // would match itself; with reverseCull it is left as it is. Both lists must exist
                // and be non-empty for the matching below.
                if (list1 != list2)
                {
                    if (customLists.ContainsKey(list1) && customLists.ContainsKey(list2) && customLists[list1].Count > 0 && customLists[list2].Count > 0)
                    {
                        // Both loops run backward, so RemoveAt on list1 does not shift entries the
                        // inner loop has yet to visit.
                        for (int i2 = customLists[list2].Count - 1; i2 >= 0; i2--)
                        {
                            for (int i1 = customLists[list1].Count - 1; i1 >= 0; i1--)
                            {
                                if (customLists[list1][i1] == customLists[list2][i2])
                                {
                                    if (!reverseCull)
                                    {
                                        customLists[list1].RemoveAt(i1);
                                    }
                                }
                                else if (reverseCull && !customLists[list2].Contains(customLists[list1][i1]))
                                {
                                    customLists[list1].RemoveAt(i1);
                                }
                            }
                        }
                    }
                }
                else if (!reverseCull && customLists.ContainsKey(list1))
                {
                    customLists[list1] = new List<string>();
                }
            }
            else if (actionType == "SetString" || actionType == "SetStr")
            {
                // Commas in the value survive because of the single split above. The value is
                // expanded once more with Util.processText before it is stored.
                string varName = actionParams[0];
                string stringValue = Util.processText(actionParams[1], actionsQueue[0].processingData, false, loadedCharacters, false);
                updateStringValue(varName, stringValue);
            }
            else if (actionType == "SetStringByString" || actionType == "SetStrByStr")
            {
                string varName = actionParams[0];

                string copyVarName = actionParams[1];
                string stringValue = "";
                // Copies another string variable's current value into the target.
                customStrings.TryGetValue(copyVarName, out stringValue);

                updateStringValue(varName, stringValue);
            }
            else if (actionType == "SetStringByList" || actionType == "SetStrByList")
            {
                string strVar = actionParams[0];

                string listVar = actionParams[1];
                if (customLists.ContainsKey(listVar))
                {
                    // Picks one entry through Util.pickFromAmongStrings. An unknown list leaves
                    // the string variable unchanged.
                    updateStringValue(strVar, Util.pickFromAmongStrings(customLists[listVar]));
                }
            }
            else if (actionType == "SetStringByStat" || actionType == "SetStrByStat")
            {
                string strVar = actionParams[0];

                string charName = actionParams[1];
                string statName = actionParams[2];

                // Only stats that Util.isStatAStringStat accepts are copied; numeric stat names do
                // nothing here.
                if (Util.isStatAStringStat(statName))
                {
                    string stringStat = actionBridge.getStringStat(charName, statName);
                    updateStringValue(strVar, stringStat);
                }
            }
            else if (actionType == "SetStringByNPC" || actionType == "SetStrByNPC")
            {
                // Needs the variable name, the unit, the subject and the cross-section. With fewer
                // parameters nothing happens.
                if (actionParams.Count > 3)
                {
                    string strVarName = actionParams[0];
                    string forUnit = actionParams[1];
                    string regarding = actionParams[2];
                    string cross = actionParams[3];

                    string returned = actionBridge.getNPCAttribute(forUnit, regarding, cross);
                    updateStringValue(strVarName, returned);
                }
            }
            else if (actionType == "SetVal" || actionType == "SetInt")
            {
                string intVarName = actionParams[0];
                // Two forms. With exactly three parameters and no ':' in the second, the second
                // and third are joined, so "SetVal/Gold,+,5" applies "+:5". Otherwise each
                // parameter after the name is applied in turn, so "SetVal/Gold,+:5,*:2" applies
                // "+:5" and then "*:2". A bare name does nothing.
                if (actionParams.Count == 3 && actionParams[1].Contains(":") == false)
                {
                    updateIntValue(intVarName, actionParams[1] + ":" + actionParams[2]);
                }
                else if (actionParams.Count > 1)
                {
                    for (int i = 1; i < actionParams.Count; i++)
                    {
                        updateIntValue(intVarName, actionParams[i]);
                    }
                }
            }
            else if (actionType == "SetValByVal" || actionType == "SetIntByInt")
            {
                // Builds "operation:value" from another int variable, and an unknown source counts
                // as 0. If Bonus holds 3, "SetIntByInt/Total,+,Bonus" applies "+:3" to Total.
                string intVarName = actionParams[0];
                string operation = actionParams[1];
                string copyVarName = actionParams[2];

                int valToCopy = 0;
                customInts.TryGetValue(copyVarName, out valToCopy);

                updateIntValue(intVarName, operation + ":" + valToCopy);
            }
            else if (actionType == "SetValByStat" || actionType == "SetIntByStat")
            {
                string intVarName = actionParams[0];
                string operation = actionParams[1];
                string charName = actionParams[2];
                string statName = actionParams[3];

                // Only numeric stats are copied; string stat names do nothing. The stat value is
                // appended to the operation, as in SetIntByInt.
                if (Util.isStatAStringStat(statName) == false)
                {
                    int toCopy = actionBridge.getStat(charName, statName);
                    updateIntValue(intVarName, operation + ":" + toCopy);
                }
            }
            else if (actionType == "SetNPCAttribute")
            {
                // Needs the unit, the subject, the cross-section and the new value; with fewer
                // parameters nothing is sent to the bridge.
                if (actionParams.Count > 3)
                {
                    string forUnit = actionParams[0];
                    string regarding = actionParams[1];

                    string cross = actionParams[2];
                    string newVal = actionParams[3];

                    actionBridge.setNPCAttribute(forUnit, regarding, cross, newVal);
                }
            }
            else if (actionType == "SetWinAura")
            {
                string statName = actionParams[0];
                actionBridge.setWinAura(statName);
            }
            else if (actionType == "SetLossAura")
            {
                // Unreadable text gives 0.
                float value = 0.0f;
                float.TryParse(actionParams[0], out value);
                actionBridge.setLossAura(value);
            }
            else if (actionType == "SetAura")
            {
                // Reward alteration defaults to false and trigger spawning to true; each is read
                // only when its parameter is present.
                string fundsMotion = actionParams[0];
                bool alteringRewards = false;
                bool spawnTriggers = true;

                if (actionParams.Count > 1)
                {
                    alteringRewards = Util.stringToBool(actionParams[1], false);
                }
                if (actionParams.Count > 2)
                {
                    spawnTriggers = Util.stringToBool(actionParams[2], true);
                }

                actionBridge.setMoney(fundsMotion, alteringRewards, spawnTriggers);
            }
            else if (actionType == "SetFood")
            {
                // Same parameter pattern as SetAura: the value change, then consequence alteration
                // (default false), then trigger spawning (default true).
                string valueMotion = actionParams[0];
                bool alteringConsequences = false;
                bool spawnTrigger = true;

                if (actionParams.Count > 1)
                {
                    alteringConsequences = Util.stringToBool(actionParams[1], false);
                }
                if (actionParams.Count > 2)
                {
                    spawnTrigger = Util.stringToBool(actionParams[2], true);
                }

                actionBridge.setFood(valueMotion, alteringConsequences, spawnTrigger);
            }
            else if (actionType == "Payday")
            {
                actionBridge.payday();
            }
            else if (actionType == "Recover")
            {
                // The day count, the HP percentage and the staff-power percentage are all
                // required. Unreadable text becomes 0.
                int numberDays = 0;
                int.TryParse(actionParams[0], out numberDays);

                float HPperc = 0.0f;
                float StaffPowPerc = 0.0f;

                float.TryParse(actionParams[1], out HPperc);
                float.TryParse(actionParams[2], out StaffPowPerc);

                actionBridge.recover(numberDays, HPperc, StaffPowPerc);
            }
            else if (actionType == "WeaponDurability")
            {
                // With no parameter, durability is switched on. An unreadable parameter also
                // counts as true, since true is the default passed to stringToBool.
                bool statusSetting = true;
                if (actionParams.Count > 0)
                {
                    statusSetting = Util.stringToBool(actionParams[0], true);
                }

                Util.weaponDurability = statusSetting;
            }
            else if (actionType == "ExpScaling")
            {
                if (actionParams.Count > 0)
                {
                    int percentage = 100;
                    // A whole-number percentage becomes a multiplier: 150 gives 1.5 and 50 gives
                    // 0.5. Non-integer text leaves Util.expScaling unchanged.
                    if (int.TryParse(actionParams[0], out percentage))
                    {
                        Util.expScaling = percentage / 100.0f;

                        Logger.Log("Util.expScaling set to " + Util.expScaling);
                    }
                }
            }
            else if (actionType == "AIHandicap")
            {
                int level = 0;
                // With a parameter, unreadable text sets the handicap to 0. With no parameter the
                // handicap is left unchanged.
                if (actionParams.Count > 0)
                {
                    int.TryParse(actionParams[0], out level);
                    Util.aiHandicap = level;

                    Logger.Log("Util.aiHandicap set to " + Util.aiHandicap);
                }
            }

            else if (actionType == "IronMan")
            {
                // With no parameter nothing changes. An unreadable parameter reads as true.
                if (actionParams.Count > 0)
                {
                    Util.ironManMode = Util.stringToBool(actionParams[0], true);

                    Logger.Log("Util.ironManMode set to " + Util.ironManMode);
                }
            }
            else if (actionType == "PromoteUnit")
            {
                string nameToPromote = actionParams[0];
                actionBridge.promoteUnit(nameToPromote);
            }
            else if (actionType == "Achievement")
            {
                // ";;" stands for a comma, because commas split parameters:
                // "Achievement/first;;second" passes "first,second" to the bridge.
                string names = actionParams[0].Replace(";;", ",");
                actionBridge.setAchievement(names);
            }
            else if (actionType == "SetStat")
            {
                string unitName = actionParams[0];
                string statName = actionParams[1];
                string value = actionParams[2];
                // The value is passed as raw text, so the bridge decides whether it is a number,
                // an operation or a string.
                actionBridge.setStatFromAction(unitName, statName, value);
            }
            else if (actionType == "SetStatByStr" || actionType == "SetStatByString")
            {
                string unitName = actionParams[0];
                string statName = actionParams[1];

                // Only string stats are set. The value is taken from the named string variable
                // instead of the parameter text.
                if (Util.isStatAStringStat(statName))
                {
                    string stringVarName = actionParams[2];
                    string copiedString = "";
                    customStrings.TryGetValue(stringVarName, out copiedString);

                    actionBridge.setStatFromAction(unitName, statName, copiedString);
                }
            }
            else if (actionType == "SetStatByVal" || actionType == "SetStatByInt")
            {
                string unitName = actionParams[0];
                string statName = actionParams[1];

                // Only numeric stats are changed. The bridge receives "op:value"; with op "+" and
                // Bonus holding 3 it receives "+:3". An unknown variable counts as 0.
                if (Util.isStatAStringStat(statName) == false)
                {
                    string op = actionParams[2];
                    string intVarName = actionParams[3];
                    int copiedValue = 0;

                    customInts.TryGetValue(intVarName, out copiedValue);

                    string totalChange = op + ":" + copiedValue;

                    actionBridge.setStatFromAction(unitName, statName, totalChange);
                }
            }
            else if (actionType == "RemoveVal" || actionType == "RemoveInt")
            {
                string varName = actionParams[0];
                // Removing an unknown name does nothing, because Dictionary.Remove just returns
                // false.
                customInts.Remove(varName);
            }
            else if (actionType == "RemoveStr" || actionType == "RemoveString")
            {
                string varName = actionParams[0];
                customStrings.Remove(varName);
            }
            else if (actionType == "RemoveList")
            {
                string varName = actionParams[0];
                customLists.Remove(varName);
            }
            else if (actionType == "RemoveArea")
            {
                string varName = actionParams[0];
                customAreas.Remove(varName);
            }
            else if (actionType == "IfStringGoTo" || actionType == "IfStrGoTo")
            {
                // Parameters are the variable, the exact value, the target branch and an optional
                // negation. An unknown variable never jumps, even with negation. The branch is a
                // number or a name resolved through the current dialogue.
                string varName = actionParams[0];
                string matchVal = actionParams[1];
                bool negation = false;

                if (actionParams.Count > 3)
                {
                    negation = Util.stringToBool(actionParams[3], false);
                }

                if (customStrings.ContainsKey(varName))
                {
                    if (customStrings[varName] == matchVal)
                    {
                        if (!negation)
                        {
                            if (Util.isStringANumber(actionParams[2]))
                            {
                                int goToBranch = 0;
                                int.TryParse(actionParams[2], out goToBranch);
                                actionBridge.forceNewBranch(goToBranch);
                                jumpingToNewBranch = true;
                            }
                            else
                            {
                                actionBridge.forceNewBranch(actionsQueue[0].processingData.dialogue.getBranchByName(actionParams[2]));
                                jumpingToNewBranch = true;
                            }
                        }
                    }
                    else
                    {
                        Logger.Log("   ...nope!");
                        if (negation)
                        {
                            if (Util.isStringANumber(actionParams[2]))
                            {
                                int goToBranch = 0;
                                int.TryParse(actionParams[2], out goToBranch);
                                actionBridge.forceNewBranch(goToBranch);
                                jumpingToNewBranch = true;
                            }
                            else
                            {
                                actionBridge.forceNewBranch(actionsQueue[0].processingData.dialogue.getBranchByName(actionParams[2]));
                                jumpingToNewBranch = true;
                            }
                        }
                    }
                }
            }
            else if (actionType == "IfStringContainsGoTo" || actionType == "IfStrContainsGoTo")
            {
                // case insensitive
                string varName = actionParams[0];
                string matchVal = actionParams[1];

                bool negation = false;
                if (actionParams.Count > 3)
                {
                    negation = Util.stringToBool(actionParams[3], false);
                }

                // Matches when the variable contains the text, ignoring case. As with
                // IfStringGoTo, an unknown variable never jumps, even with negation.
                if (customStrings.ContainsKey(varName))
                {
                    if (Util.containsInsensitive(customStrings[varName], matchVal))
                    {
                        if (!negation)
                        {
                            if (Util.isStringANumber(actionParams[2]))
                            {
                                int goToBranch = 0;
                                int.TryParse(actionParams[2], out goToBranch);
                                actionBridge.forceNewBranch(goToBranch);
                                jumpingToNewBranch = true;
                            }
                            else
                            {
                                actionBridge.forceNewBranch(actionsQueue[0].processingData.dialogue.getBranchByName(actionParams[2]));
                                jumpingToNewBranch = true;
                            }
                        }
                    }
                    else if (negation)
                    {
                        if (Util.isStringANumber(actionParams[2]))
                        {
                            int goToBranch = 0;
                            int.TryParse(actionParams[2], out goToBranch);
                            actionBridge.forceNewBranch(goToBranch);
                            jumpingToNewBranch = true;
                        }
                        else
                        {
                            actionBridge.forceNewBranch(actionsQueue[0].processingData.dialogue.getBranchByName(actionParams[2]));
                            jumpingToNewBranch = true;
                        }
                    }
                }
            }
            else if (actionType == "IfValGoTo" || actionType == "IfIntGoTo")
            {
                // Compares through Util.compareValues using the condition text from the second
                // parameter. The comparison number starts at -1, but unreadable text makes
                // TryParse write 0. An unknown variable never jumps; the target branch is the
                // fourth parameter.
                string varName = actionParams[0];
                string valCondition = actionParams[1];
                int valNum = -1;

                int.TryParse(actionParams[2], out valNum);

                if (customInts.ContainsKey(varName))
                {
                    Logger.Log("   found custom int named " + varName + "!");
                    Logger.Log("   Util.compareValues( " + customInts[varName] + " , " + valCondition + " , " + valNum + " ) = " + Util.compareValues(customInts[varName], valCondition, valNum));

                    if (Util.compareValues(customInts[varName], valCondition, valNum))
                    {
                        if (Util.isStringANumber(actionParams[3]))
                        {
                            int goToBranch = 0;
                            int.TryParse(actionParams[3], out goToBranch);
                            actionBridge.forceNewBranch(goToBranch);
                            jumpingToNewBranch = true;
                        }
                        else
                        {
                            actionBridge.forceNewBranch(actionsQueue[0].processingData.dialogue.getBranchByName(actionParams[3]));
                            jumpingToNewBranch = true;
                        }
                    }
                }
            }
            else if (actionType == "IfListHasGoTo")
            {
                // Exact matching is the optional fifth parameter. An unknown list never jumps,
                // even with negation. Otherwise a found value jumps, or with negation a missing
                // value jumps.
                string varName = actionParams[0];
                string matchVal = actionParams[1];
                bool negation = false;
                bool exactMatch = false;

                if (actionParams.Count > 3)
                {
                    negation = Util.stringToBool(actionParams[3], false);
                }
                if (actionParams.Count > 4)
                {
                    exactMatch = Util.stringToBool(actionParams[4], false);
                }

                if (customLists.ContainsKey(varName))
                {
                    if (Util.isStringInListAction(customLists[varName], matchVal, exactMatch))
                    {
                        if (!negation)
                        {
                            if (Util.isStringANumber(actionParams[2]))
                            {
                                int goToBranch = 0;
                                int.TryParse(actionParams[2], out goToBranch);
                                actionBridge.forceNewBranch(goToBranch);
                                jumpingToNewBranch = true;
                            }
                            else
                            {
                                actionBridge.forceNewBranch(actionsQueue[0].processingData.dialogue.getBranchByName(actionParams[2]));
                                jumpingToNewBranch = true;
                            }
                        }
                    }
                    else if (negation)
                    {
                        if (Util.isStringANumber(actionParams[2]))
                        {
                            int goToBranch = 0;
                            int.TryParse(actionParams[2], out goToBranch);
                            actionBridge.forceNewBranch(goToBranch);
                            jumpingToNewBranch = true;
                        }
                        else
                        {
                            actionBridge.forceNewBranch(actionsQueue[0].processingData.dialogue.getBranchByName(actionParams[2]));
                            jumpingToNewBranch = true;
                        }
                    }
                }
            }
            else if (actionType == "IfInAreaGoTo")
            {
                // The special name -ANY- checks the coordinates of every character from the bridge
                // and stops at the first one inside the area. A named unit counts only when it is
                // present. The fourth parameter flips the test to absence, so a unit that is
                // missing or elsewhere triggers the jump. An unknown area never jumps.
                string areaName = actionParams[0];
                string charName = actionParams[1];

                bool checkForAbsence = false;

                if (actionParams.Count > 3)
                {
                    checkForAbsence = Util.stringToBool(actionParams[3], false);
                }

                if (customAreas.ContainsKey(areaName))
                {
                    bool charPresent = false;

                    if (charName == "-ANY-")
                    {
                        List<List<int>> allCoords = actionBridge.getAllCharCoords();

                        for (int i = 0; i < allCoords.Count; i++)
                        {
                            if (customAreas[areaName].isWithinArea(allCoords[i]))
                            {
                                charPresent = true;
                                break;
                            }
                        }
                    }
                    else if (actionBridge.isUnitPresent(charName))
                    {
                        List<int> coords = actionBridge.getUnitCoords(charName);
                        Logger.Log("unit " + charName + " is at coords " + coords[0] + "," + coords[1] + "; checkForAbsence = " + checkForAbsence);
                        if (coords != null && customAreas[areaName].isWithinArea(coords))
                        {
                            charPresent = true;
                        }
                    }

                    Logger.Log("   charPresent = " + charPresent + "; checkForAbsence = " + checkForAbsence);

                    if ((charPresent == true && checkForAbsence == false) || (charPresent == false && checkForAbsence == true))
                    {
                        if (Util.isStringANumber(actionParams[2]))
                        {
                            int goToBranch = 0;
                            int.TryParse(actionParams[2], out goToBranch);
                            actionBridge.forceNewBranch(goToBranch);
                            jumpingToNewBranch = true;
                        }
                        else
                        {
                            actionBridge.forceNewBranch(actionsQueue[0].processingData.dialogue.getBranchByName(actionParams[2]));
                            jumpingToNewBranch = true;
                        }
                    }
                }
            }
            else if (actionType == "IfStatGoTo")
            {
                // Numeric stats use compareValues with the fourth parameter as the number. String
                // stats are compared for exact equality with the fourth parameter, and the
                // condition is ignored. The branch is the fifth parameter in both cases.
                string charName = actionParams[0];
                string statName = actionParams[1];
                string valCondition = actionParams[2];

                if (Util.isStatAStringStat(statName) == false)
                {
                    int valNum = -1;
                    int.TryParse(actionParams[3], out valNum);

                    if (Util.compareValues(actionBridge.getStat(charName, statName), valCondition, valNum))
                    {
                        if (Util.isStringANumber(actionParams[4]))
                        {
                            int goToBranch = 0;
                            int.TryParse(actionParams[4], out goToBranch);
                            actionBridge.forceNewBranch(goToBranch);
                            jumpingToNewBranch = true;
                        }
                        else
                        {
                            actionBridge.forceNewBranch(actionsQueue[0].processingData.dialogue.getBranchByName(actionParams[4]));
                            jumpingToNewBranch = true;
                        }
                    }
                }
                else
                {
                    if (actionBridge.getStringStat(charName, statName) == actionParams[3])
                    {
                        if (Util.isStringANumber(actionParams[4]))
                        {
                            int goToBranch = 0;
                            int.TryParse(actionParams[4], out goToBranch);
                            actionBridge.forceNewBranch(goToBranch);
                            jumpingToNewBranch = true;
                        }
                        else
                        {
                            actionBridge.forceNewBranch(actionsQueue[0].processingData.dialogue.getBranchByName(actionParams[4]));
                            jumpingToNewBranch = true;
                        }
                    }
                }
            }
            else if (actionType == "IfBlockedGoTo")
            {
                // Coordinates go through int.Parse, so non-numeric text throws instead of
                // defaulting. The third parameter says which result to jump on and defaults to
                // blocked.
                int coordX = int.Parse(actionParams[0]);
                int coordY = int.Parse(actionParams[1]);
                bool checkForBlockage = Util.stringToBool(actionParams[2], true);

                bool isBlocked = actionBridge.isSpaceBlocked(coordX, coordY);

                Logger.Log("   isBlocked = " + isBlocked + "; checkForBlockage = " + checkForBlockage);

                if (isBlocked == checkForBlockage)
                {
                    if (Util.isStringANumber(actionParams[3]))
                    {
                        int goToBranch = 0;
                        int.TryParse(actionParams[3], out goToBranch);
                        actionBridge.forceNewBranch(goToBranch);
                        jumpingToNewBranch = true;
                    }
                    else
                    {
                        actionBridge.forceNewBranch(actionsQueue[0].processingData.dialogue.getBranchByName(actionParams[3]));
                        jumpingToNewBranch = true;
                    }
                }
            }
            else if (actionType == "IfGoneGoTo")
            {
                // says "gone" instead of "present" because GEN:D2 victory means the unit was not captured, &amp;c. and this should sound intuitive
                string charName = actionParams[0];

                // Jumps when the bridge reports that the unit is not present. The branch is the
                // second parameter.
                if (actionBridge.isUnitPresent(charName) == false)
                {
                    if (Util.isStringANumber(actionParams[1]))
                    {
                        int goToBranch = 0;
                        int.TryParse(actionParams[1], out goToBranch);
                        actionBridge.forceNewBranch(goToBranch);
                        jumpingToNewBranch = true;
                    }
                    else
                    {
                        actionBridge.forceNewBranch(actionsQueue[0].processingData.dialogue.getBranchByName(actionParams[1]));
                        jumpingToNewBranch = true;
                    }
                }
            }
            else if (actionType == "IfPresentGoTo")
            {
                string charName = actionParams[0];

                if (actionBridge.isUnitPresent(charName))
                {
                    if (Util.isStringANumber(actionParams[1]))
                    {
                        int goToBranch = 0;
                        int.TryParse(actionParams[1], out goToBranch);
                        actionBridge.forceNewBranch(goToBranch);
                        jumpingToNewBranch = true;
                    }
                    else
                    {
                        actionBridge.forceNewBranch(actionsQueue[0].processingData.dialogue.getBranchByName(actionParams[1]));
                        jumpingToNewBranch = true;
                    }
                }
            }
            else if (actionType == "IfItemGoTo")
            {
                // Including materials in the item search is the optional fourth parameter and
                // defaults to false.
                string charName = actionParams[0];
                string itemName = actionParams[1];
                bool includeMats = false;

                if (actionParams.Count > 3)
                {
                    includeMats = Util.stringToBool(actionParams[3], false);
                }

                if (actionBridge.doesUnitHaveItem(charName, itemName, includeMats))
                {
                    if (Util.isStringANumber(actionParams[2]))
                    {
                        int goToBranch = 0;
                        int.TryParse(actionParams[2], out goToBranch);
                        actionBridge.forceNewBranch(goToBranch);
                        jumpingToNewBranch = true;
                    }
                    else
                    {
                        actionBridge.forceNewBranch(actionsQueue[0].processingData.dialogue.getBranchByName(actionParams[2]));
                        jumpingToNewBranch = true;
                    }
                }
            }
            else if (actionType == "IfTagGoTo")
            {
                // The branch is resolved before the tag check, so a branch name is looked up even
                // when no jump follows. The first three parameters are then removed and the rest
                // are rejoined with commas as the tag parameters: IfTagGoTo/Ann,Brave,4,2,x checks
                // with "2,x".
                string charName = actionParams[0];
                string tagName = actionParams[1];
                int branchToGoTo = 0;

                if (Util.isStringANumber(actionParams[2]))
                {
                    int.TryParse(actionParams[2], out branchToGoTo);
                }
                else
                {
                    branchToGoTo = actionsQueue[0].processingData.dialogue.getBranchByName(actionParams[2]);
                }

                actionParams.RemoveAt(0);
                actionParams.RemoveAt(0);
                actionParams.RemoveAt(0);

                string tagParams = "";
                if (actionParams.Count > 0)
                {
                    tagParams = Util.concatenateStringList(actionParams, ",", false, 0);
                }

                if (actionBridge.doesUnitHaveTag(charName, tagName, tagParams))
                {
                    actionBridge.forceNewBranch(branchToGoTo);
                    jumpingToNewBranch = true;
                }
            }
            else if (actionType == "IfBioDetailGoTo")
            {
                // The branch is the last parameter, so any number of values can sit between the
                // detail name and it. IfBioDetailGoTo/Ann,Hometown,North,Coast,7 checks
                // "North,Coast" and uses branch 7.
                string charName = actionParams[0];
                string bioVarName = actionParams[1];
                string vals = "";
                int goToParam = actionParams.Count - 1;
                int branchToGoTo = 0;

                if (Util.isStringANumber(actionParams[goToParam]))
                {
                    int.TryParse(actionParams[goToParam], out branchToGoTo);
                }
                else
                {
                    branchToGoTo = actionsQueue[0].processingData.dialogue.getBranchByName(actionParams[goToParam]);
                }

                // The last entry is removed first so that the two front removals do not shift its
                // index.
                actionParams.RemoveAt(goToParam);
                actionParams.RemoveAt(0);
                actionParams.RemoveAt(0);

                if (actionParams.Count > 0)
                {
                    vals = Util.concatenateStringList(actionParams, ",", false, 0);
                }

                if (actionBridge.doesUnitHaveBioDetail(charName, bioVarName, vals))
                {
                    actionBridge.forceNewBranch(branchToGoTo);
                    jumpingToNewBranch = true;
                }
            }
            else if (actionType == "IfAttributeGoTo")
            {
                // The jump happens when the bridge's result equals !negation: without negation it
                // jumps on true, and with negation on false. The branch is the fourth parameter.
                string charName = actionParams[0];
                string listVarName = actionParams[1];
                string strValue = actionParams[2];

                int branchToGoTo = 0;
                if (Util.isStringANumber(actionParams[3]))
                {
                    int.TryParse(actionParams[3], out branchToGoTo);
                }
                else
                {
                    branchToGoTo = actionsQueue[0].processingData.dialogue.getBranchByName(actionParams[3]);
                }

                bool negation = false;
                if (actionParams.Count > 4)
                {
                    negation = Util.stringToBool(actionParams[4], false);
                }

                if (actionBridge.doesUnitHaveAttribute(charName, listVarName, strValue) == !negation)
                {
                    actionBridge.forceNewBranch(branchToGoTo);
                    jumpingToNewBranch = true;
                }
            }
            else if (actionType == "IfGamepadGoTo")
            {
                // Only a numeric branch works here: a name makes TryParse write 0, so it jumps to
                // branch 0.
                if (Util.usingGamepad)
                {
                    int branchToGoTo = 0;
                    int.TryParse(actionParams[0], out branchToGoTo);
                    actionBridge.forceNewBranch(branchToGoTo);
                    jumpingToNewBranch = true;
                }
            }
            else if (actionType == "IfStringRun" || actionType == "IfStrRun")
            {
                if (actionParams.Count > 2)
                {
                    // Parameters are the variable, the value, '|'-separated scripts, optional
                    // negation, and then an optional name and value for setParameter. An unknown
                    // variable is first created as "", so it compares as empty and stays defined
                    // afterwards.
                    string varName = actionParams[0];
                    string match = actionParams[1];

                    bool negation = false;
                    if (actionParams.Count > 3)
                    {
                        negation = Util.stringToBool(actionParams[3], false);
                    }

                    if (!customStrings.ContainsKey(varName))
                    {
                        customStrings.Add(varName, "");
                    }
                    if (customStrings[varName] == match)
                    {
                        Logger.Log("   ...yep!");

                        if (!negation)
                        {
                            List<string> nextAction = Util.splitString(actionParams[2], '|');

                            if (actionParams.Count > 5)
                            {
                                setParameter(actionParams[4], Util.concatenateStringList(actionParams, ",", true, 5), null);
                            }

                            actionBridge.runScripts(nextAction, actionsQueue[0].processingData);
                        }
                    }
                    else
                    {
                        Logger.Log("   ...nope!");
                        if (negation)
                        {
                            List<string> nextAction = Util.splitString(actionParams[2], '|');

                            if (actionParams.Count > 5)
                            {
                                setParameter(actionParams[4], actionParams[5], null);
                            }

                            actionBridge.runScripts(nextAction, actionsQueue[0].processingData);
                        }
                    }
                }
                else
                {
                    Logger.Log("ERROR: a required parameter is missing! actionParams.Count = " + actionParams.Count + ".");
                }
            }
            else if (actionType == "IfStringContainsRun" || actionType == "IfStrContainsRun")
            {
                // insensitive
                if (actionParams.Count > 2)
                {
                    string varName = actionParams[0];
                    string match = actionParams[1];

                    bool negation = false;
                    if (actionParams.Count > 3)
                    {
                        negation = Util.stringToBool(actionParams[3], false);
                    }

                    // An unknown variable is created as "" before the case-insensitive containment
                    // test, so later string checks find it defined.
                    if (!customStrings.ContainsKey(varName))
                    {
                        customStrings.Add(varName, "");
                    }

                    if (Util.containsInsensitive(customStrings[varName], match))
                    {
                        if (!negation)
                        {
                            Logger.Log("   ...yep!");
                            if (actionParams.Count > 5)
                            {
                                setParameter(actionParams[4], actionParams[5], null);
                            }

                            List<string> nextAction = Util.splitString(actionParams[2], '|');
                            actionBridge.runScripts(nextAction, actionsQueue[0].processingData);
                        }
                    }
                    else if (negation)
                    {
                        Logger.Log("   ...nope!");
                        if (actionParams.Count > 5)
                        {
                            setParameter(actionParams[4], actionParams[5], null);
                        }

                        List<string> nextAction = Util.splitString(actionParams[2], '|');
                        actionBridge.runScripts(nextAction, actionsQueue[0].processingData);
                    }
                }
                else
                {
                    Logger.Log("ERROR: a required parameter is missing! actionParams.Count = " + actionParams.Count + ".");
                }
            }
            else if (actionType == "IfValRun" || actionType == "IfIntRun")
            {
                // Needs the variable, the condition, the number and the scripts. An unknown
                // variable is created as 0 before comparing, so it stays defined afterwards,
                // unlike with IfValGoTo.
                if (actionParams.Count > 3)
                {
                    string varName = actionParams[0];
                    string valCondition = actionParams[1];
                    int valNum = -1;

                    int.TryParse(actionParams[2], out valNum);

                    if (!customInts.ContainsKey(varName))
                    {
                        customInts.Add(varName, 0);
                    }

                    Logger.Log("   customInts[ " + varName + " ] = " + customInts[varName] + ". is it " + valCondition + " to/than " + valNum + "?");
                    if (Util.compareValues(customInts[varName], valCondition, valNum))
                    {
                        Logger.Log("   a match! preparing to run " + actionParams[3]);
                        if (actionParams.Count > 5)
                        {
                            setParameter(actionParams[4], actionParams[5], null);
                        }

                        List<string> nextAction = Util.splitString(actionParams[3], '|');
                        actionBridge.runScripts(nextAction, actionsQueue[0].processingData);
                    }
                }
                else
                {
                    Logger.Log("ERROR: a required parameter is missing! actionParams.Count = " + actionParams.Count + ".");
                }
            }
            else if (actionType == "IfListHasRun")
            {
                // The setParameter pair sits at the sixth and seventh parameters, after the
                // negation and exact-match flags. An unknown list counts as not containing the
                // value, so with negation the scripts still run.
                if (actionParams.Count > 2)
                {
                    string varName = actionParams[0];
                    string match = actionParams[1];

                    bool negation = false;
                    bool exactMatch = false;
                    if (actionParams.Count > 3)
                    {
                        negation = Util.stringToBool(actionParams[3], false);
                    }
                    if (actionParams.Count > 4)
                    {
                        exactMatch = Util.stringToBool(actionParams[4], false);
                    }

                    if (customLists.ContainsKey(varName))
                    {
                        if (Util.isStringInListAction(customLists[varName], match, exactMatch))
                        {
                            if (!negation)
                            {
                                if (actionParams.Count > 6)
                                {
                                    setParameter(actionParams[5], actionParams[6], null);
                                }

                                List<string> nextAction = Util.splitString(actionParams[2], '|');
                                actionBridge.runScripts(nextAction, actionsQueue[0].processingData);
                            }
                        }
                        else if (negation)
                        {
                            if (actionParams.Count > 6)
                            {
                                setParameter(actionParams[5], actionParams[6], null);
                            }

                            List<string> nextAction = Util.splitString(actionParams[2], '|');
                            actionBridge.runScripts(nextAction, actionsQueue[0].processingData);
                        }
                    }
                    else if (negation)
                    {
                        if (actionParams.Count > 6)
                        {
                            setParameter(actionParams[5], actionParams[6], null);
                        }

                        List<string> nextAction = Util.splitString(actionParams[2], '|');
                        actionBridge.runScripts(nextAction, actionsQueue[0].processingData);
                    }
                }
                else
                {
                    Logger.Log("ERROR: a required parameter is missing! actionParams.Count = " + actionParams.Count + ".");
                }
            }
            else if (actionType == "IfInAreaRun")
            {
                // Uses the same presence test as IfInAreaGoTo. The scripts are the third
                // parameter, and an optional setParameter pair follows the absence flag. An
                // unknown area runs nothing.
                string areaName = actionParams[0];
                string charName = actionParams[1];

                bool checkForAbsence = false;

                if (actionParams.Count > 3)
                {
                    checkForAbsence = Util.stringToBool(actionParams[3], false);
                }

                if (customAreas.ContainsKey(areaName))
                {
                    bool charPresent = false;

                    if (charName == "-ANY-")
                    {
                        List<List<int>> allCoords = actionBridge.getAllCharCoords();

                        for (int i = 0; i < allCoords.Count; i++)
                        {
                            if (customAreas[areaName].isWithinArea(allCoords[i]))
                            {
                                charPresent = true;
                                break;
                            }
                        }
                    }
                    else if (actionBridge.isUnitPresent(charName))
                    {
                        List<int> coords = actionBridge.getUnitCoords(charName);
                        Logger.Log("unit " + charName + " is at coords " + coords[0] + "," + coords[1] + "; checkForAbsence = " + checkForAbsence);
                        if (coords != null && customAreas[areaName].isWithinArea(coords))
                        {
                            charPresent = true;
                        }
                    }

                    Logger.Log("   charPresent = " + charPresent + "; checkForAbsence = " + checkForAbsence);

                    if ((charPresent == true && checkForAbsence == false) || (charPresent == false && checkForAbsence == true))
                    {
                        if (actionParams.Count > 5)
                        {
                            setParameter(actionParams[4], actionParams[5], null);
                        }

                        List<string> nextAction = Util.splitString(actionParams[2], '|');
                        actionBridge.runScripts(nextAction, actionsQueue[0].processingData);
                    }
                }
            }
            else if (actionType == "IfStatRun")
            {
                // The scripts are the fifth parameter and the setParameter pair the sixth and
                // seventh. String stats are compared for exact equality with the fourth parameter
                // instead of using the condition.
                string charName = actionParams[0];
                string statName = actionParams[1];
                string valCondition = actionParams[2];

                if (Util.isStatAStringStat(statName) == false)
                {
                    int valNum = -1;
                    int.TryParse(actionParams[3], out valNum);

                    if (Util.compareValues(actionBridge.getStat(charName, statName), valCondition, valNum))
                    {
                        if (actionParams.Count > 6)
                        {
                            setParameter(actionParams[5], actionParams[6], null);
                        }

                        List<string> nextAction = Util.splitString(actionParams[4], '|');
                        actionBridge.runScripts(nextAction, actionsQueue[0].processingData);
                    }
                }
                else
                {
                    if (actionBridge.getStringStat(charName, statName) == actionParams[3])
                    {
                        if (actionParams.Count > 6)
                        {
                            setParameter(actionParams[5], actionParams[6], null);
                        }

                        List<string> nextAction = Util.splitString(actionParams[4], '|');
                        actionBridge.runScripts(nextAction, actionsQueue[0].processingData);
                    }
                }
            }
            else if (actionType == "IfBlockedRun")
            {
                // The coordinates use int.Parse and throw on non-numeric text. The scripts are the
                // fourth parameter, and an optional setParameter pair comes fifth and sixth.
                int coordX = int.Parse(actionParams[0]);
                int coordY = int.Parse(actionParams[1]);
                bool checkForBlockage = Util.stringToBool(actionParams[2], true);

                bool isBlocked = actionBridge.isSpaceBlocked(coordX, coordY);

                Logger.Log("   isBlocked = " + isBlocked + "; checkForBlockage = " + checkForBlockage);

                if (isBlocked == checkForBlockage)
                {
                    if (actionParams.Count > 5)
                    {
                        setParameter(actionParams[4], actionParams[5], null);
                    }

                    List<string> nextAction = Util.splitString(actionParams[3], '|');
                    actionBridge.runScripts(nextAction, actionsQueue[0].processingData);
                }
            }
            else if (actionType == "IfGoneRun")
            {
                // The scripts are the second parameter, and the setParameter pair the third and
                // fourth.
                string charName = actionParams[0];

                if (actionBridge.isUnitPresent(charName) == false)
                {
                    if (actionParams.Count > 3)
                    {
                        setParameter(actionParams[2], actionParams[3], null);
                    }

                    List<string> nextAction = Util.splitString(actionParams[1], '|');
                    actionBridge.runScripts(nextAction, actionsQueue[0].processingData);
                }
            }
            else if (actionType == "IfPresentRun")
            {
                string charName = actionParams[0];

                if (actionBridge.isUnitPresent(charName))
                {
                    if (actionParams.Count > 3)
                    {
                        setParameter(actionParams[2], actionParams[3], null);
                    }

                    List<string> nextAction = Util.splitString(actionParams[1], '|');
                    actionBridge.runScripts(nextAction, actionsQueue[0].processingData);
                }
            }
            else if (actionType == "IfItemRun")
            {
                // The scripts are the third parameter and run when the bridge finds the item. This
                // action takes no setParameter pair.
                string charName = actionParams[0];
                string itemName = actionParams[1];
                string scriptsToRun = actionParams[2];
                bool includeMats = false;

                if (actionParams.Count > 3)
                {
                    includeMats = Util.stringToBool(actionParams[3], false);
                }

                if (actionBridge.doesUnitHaveItem(charName, itemName, includeMats))
                {
                    List<string> nextAction = Util.splitString(scriptsToRun, '|');
                    actionBridge.runScripts(nextAction, actionsQueue[0].processingData);
                }
            }
            else if (actionType == "IfTagRun")
            {
                // As with IfTagGoTo, the first three parameters are stripped and the rest are
                // rejoined with commas as the tag parameters.
                string charName = actionParams[0];
                string tagName = actionParams[1];
                string scriptsToRun = actionParams[2];

                actionParams.RemoveAt(0);
                actionParams.RemoveAt(0);
                actionParams.RemoveAt(0);

                string tagParams = "";
                if (actionParams.Count > 0)
                {
                    tagParams = Util.concatenateStringList(actionParams, ",", false, 0);
                }

                if (actionBridge.doesUnitHaveTag(charName, tagName, tagParams))
                {
                    List<string> nextAction = Util.splitString(scriptsToRun, '|');
                    actionBridge.runScripts(nextAction, actionsQueue[0].processingData);
                }
            }
            else if (actionType == "IfBioDetailRun")
            {
                // The scripts are the last parameter, and the values between the detail name and
                // the scripts are rejoined with commas. The last entry is removed first so the
                // front removals do not shift its index.
                string charName = actionParams[0];
                string bioVarName = actionParams[1];
                string vals = "";
                int scriptParam = actionParams.Count - 1;
                string scriptsToRun = actionParams[scriptParam];

                actionParams.RemoveAt(scriptParam);
                actionParams.RemoveAt(0);
                actionParams.RemoveAt(0);

                if (actionParams.Count > 0)
                {
                    vals = Util.concatenateStringList(actionParams, ",", false, 0);
                }

                if (actionBridge.doesUnitHaveBioDetail(charName, bioVarName, vals))
                {
                    List<string> nextAction = Util.splitString(scriptsToRun, '|');
                    actionBridge.runScripts(nextAction, actionsQueue[0].processingData);
                }
            }
            else if (actionType == "IfAttributeRun")
            {
                // The scripts run when the bridge's result equals !negation. An optional
                // setParameter pair sits at the sixth and seventh parameters.
                string charName = actionParams[0];
                string listVarName = actionParams[1];
                string strValue = actionParams[2];
                string scriptsToRun = actionParams[3];

                bool negation = false;
                if (actionParams.Count > 4)
                {
                    negation = Util.stringToBool(actionParams[4], false);
                }

                if (actionBridge.doesUnitHaveAttribute(charName, listVarName, strValue) == !negation)
                {
                    if(actionParams.Count > 6)
                    {
                        setParameter(actionParams[5], actionParams[6], null);
                    }
                    List<string> nextAction = Util.splitString(scriptsToRun, '|');
                    actionBridge.runScripts(nextAction, actionsQueue[0].processingData);
                }
            }
            else if (actionType == "IfPathClearRun")
            {
                // Needs the unit, both coordinates and the scripts. A blank coordinate stays -1,
                // while unreadable text becomes 0. The scripts run when the bridge's clear-path
                // result equals !negation.
                if (actionParams.Count > 3)
                {
                    string charName = actionParams[0];
                    int coordX = -1;
                    int coordY = -1;
                    if (actionParams[1].Length > 0)
                    {
                        int.TryParse(actionParams[1], out coordX);
                    }
                    if (actionParams[2].Length > 0)
                    {
                        int.TryParse(actionParams[2], out coordY);
                    }

                    string scriptsToRun = actionParams[3];

                    bool negation = false;
                    if (actionParams.Count > 4)
                    {
                        negation = Util.stringToBool(actionParams[4], false);
                    }

                    if (actionBridge.doesCharHaveClearPath(charName, coordX, coordY) == !negation)
                    {
                        if (actionParams.Count > 6)
                        {
                            setParameter(actionParams[5], actionParams[6], null);
                        }
                        List<string> nextAction = Util.splitString(scriptsToRun, '|');
                        actionBridge.runScripts(nextAction, actionsQueue[0].processingData);
                    }
                }
            }
            else if (actionType == "IfGamepadRun")
            {
                // The scripts are the first parameter and run only while Util.usingGamepad is
                // true.
                string scriptsToRun = actionParams[0];
                if (Util.usingGamepad)
                {
                    List<string> nextAction = Util.splitString(scriptsToRun, '|');
                    actionBridge.runScripts(nextAction, actionsQueue[0].processingData);
                }
            }
            else if (actionType == "NewScene")
            {
                string newScene = actionParams[0];
                // Forwards the scene name unchanged; the bridge decides how the change happens.
                actionBridge.newScene(newScene);
            }
            else if (actionType == "NextScene")
            {
                actionBridge.nextScene();
            }
            else if (actionType == "SetNextScene")
            {
                string newNextScene = actionParams[0];
                actionBridge.setNextScene(newNextScene);
            }
            else if (actionType == "EndBattle" || actionType == "WinBattle")
            {
                // EndBattle and WinBattle both force a win, and LoseBattle forces a loss.
                actionBridge.forceVictory(true);
            }
            else if (actionType == "LoseBattle")
            {
                actionBridge.forceVictory(false);
            }
            else if (actionType == "AddArmy")
            {
                // isBoss reads true when the third parameter is unreadable. The AI defaults to
                // "Balanced", and the restrictions stay null unless a '|'-separated fifth
                // parameter is given.
                string unitName = actionParams[0];
                string team = actionParams[1];
                bool isBoss = Util.stringToBool(actionParams[2], true);

                string ai = "Balanced";

                List<string> charRestrictions = null;

                if (actionParams.Count > 3)
                {
                    ai = actionParams[3];
                }
                if (actionParams.Count > 4)
                {
                    charRestrictions = Util.splitString(actionParams[4], '|');
                }

                actionBridge.addArmy(unitName, team, isBoss, charRestrictions, ai);
            }
            else if (actionType == "ChangeArmyAI")
            {
                string armyID = actionParams[0];
                string newAIType = actionParams[1];
                actionBridge.changeArmyAI(armyID, newAIType);
            }
            else if (actionType == "AddCondition")
            {
                // All parameters are rejoined with commas and parsed as a whole by
                // Util.convertStringToCondition, which undoes the comma split above.
                Condition thisCondition = Util.convertStringToCondition(Util.concatenateStringList(actionParams, ",", false, 0));

                actionBridge.addCondition(thisCondition);
            }
            else if (actionType == "RemoveCondition")
            {
                string condName = actionParams[0];
                actionBridge.removeCondition(condName);
            }
            else if (actionType == "AddObjective")
            {
                // The second parameter marks a special objective and defaults to false.
                string objectiveType = actionParams[0];
                bool specialObjective = false;

                if (actionParams.Count > 1)
                {
                    specialObjective = Util.stringToBool(actionParams[1], false);
                }

                actionBridge.addObjective(objectiveType, specialObjective);
            }
            else if (actionType == "RemoveObjective")
            {
                string objectiveType = actionParams[0];
                actionBridge.removeObjective(objectiveType);
            }
            else if (actionType == "AddObjectiveReticle")
            {
                // The coordinates use int.Parse, so non-numeric text throws.
                int coordX = int.Parse(actionParams[0]);
                int coordY = int.Parse(actionParams[1]);
                actionBridge.addObjectiveReticle(coordX, coordY);
            }
            else if (actionType == "RemoveObjectiveReticle")
            {
                int coordX = int.Parse(actionParams[0]);
                int coordY = int.Parse(actionParams[1]);
                actionBridge.removeObjectiveReticle(coordX, coordY);
            }
            else if (actionType == "LearnSkill")
            {
                // '|' in the skill name becomes '/'. Only the exact lowercase text "true" in the
                // third parameter makes the type "granted"; anything else, including "True", stays
                // "natural".
                string unitName = actionParams[0];
                string skillName = actionParams[1];
                if (skillName.Contains("|"))
                {
                    skillName = skillName.Replace("|", "/");
                }

                string type = "natural";
                if (actionParams.Count > 2)
                {
                    if (actionParams[2] == "true")
                    {
                        type = "granted";
                    }
                }

                actionBridge.learnSkill(unitName, skillName, type);
            }
            else if (actionType == "Teach")
            {
                // asReclass is set only by the exact lowercase text "true" in the third parameter.
                string teacherName = actionParams[0];
                string skillName = actionParams[1];
                bool asReclass = false;
                if (actionParams.Count > 2)
                {
                    if (actionParams[2] == "true")
                    {
                        asReclass = true;
                    }
                }

                actionBridge.teach(teacherName, skillName, asReclass);
            }
            else if (actionType == "RemoveSkill")
            {
                string unitName = actionParams[0];
                string skillName = actionParams[1];

                actionBridge.removeSkill(unitName, skillName);
            }
            else if(actionType == "ClearSkills")
            {
                string unitName = actionParams[0];

                actionBridge.clearSkills(unitName);
            }
            else if (actionType == "LearnCampActivity")
            {
                // '|' in the activity name becomes '/', as for skills and masteries.
                string unitName = actionParams[0];
                string activityName = actionParams[1];
                if (activityName.Contains("|"))
                {
                    activityName = activityName.Replace("|", "/");
                }


                actionBridge.learnCampActivity(unitName, activityName);
            }
            else if (actionType == "LearnMastery")
            {
                string unitName = actionParams[0];
                string skillName = actionParams[1];
                if (skillName.Contains("|"))
                {
                    skillName = skillName.Replace("|", "/");
                }

                actionBridge.learnMastery(unitName, skillName);
            }
            else if (actionType == "RemoveMastery")
            {
                string unitName = actionParams[0];
                string masteryName = actionParams[1];

                actionBridge.removeMastery(unitName, masteryName);
            }
            else if (actionType == "AddTag")
            {
                // Everything after the unit name is rejoined with commas into one tag text, so a
                // tag's own comma-separated values reach the bridge intact.
                string unitName = actionParams[0];

                actionParams.RemoveAt(0);

                string allParams = Util.concatenateStringList(actionParams, ",", false, 0);

                actionBridge.addTag(unitName, allParams);
            }
            else if (actionType == "AddTagToArmy")
            {
                // The army number goes through Util.getIntFromString, and the remaining parameters
                // are rejoined as in AddTag.
                int armyNum = Util.getIntFromString(actionParams[0]);

                actionParams.RemoveAt(0);

                string allParams = Util.concatenateStringList(actionParams, ",", false, 0);

                actionBridge.addTagToArmy(armyNum, allParams);
            }
            else if (actionType == "RemoveTag")
            {
                string unitName = actionParams[0];

                actionParams.RemoveAt(0);

                string allParams = Util.concatenateStringList(actionParams, ",", false, 0);

                actionBridge.removeTag(unitName, allParams);
            }
            else if (actionType == "RemoveTagFromArmy")
            {
                // Needs at least an army number and one tag parameter. RemoveTag has no such
                // check.
                if (actionParams.Count > 1)
                {
                    int armyNum = Util.getIntFromString(actionParams[0]);

                    actionParams.RemoveAt(0);

                    string allParams = Util.concatenateStringList(actionParams, ",", false, 0);

                    actionBridge.removeTagFromArmy(armyNum, allParams);
                }
            }
            else if (actionType == "AggroGroup")
            {
                int armyNum = Util.getIntFromString(actionParams[0]);

                actionBridge.aggroGroup(armyNum);
            }
            else if (actionType == "AddBioDetail")
            {
                string charName = actionParams[0];
                string detailVarName = actionParams[1];
                string detailStr = actionParams[2];

                actionBridge.addBioDetail(charName, detailVarName, detailStr);
            }
            else if (actionType == "AddNPC")
            {
                // Needs the owning unit and the NPC name. Unset fields default to an empty
                // relationship and location, importance "acquaintance", species "Human",
                // occupation "None", seeding on, no quirk and status "neutral".
                if (actionParams.Count > 1)
                {
                    string forUnit = actionParams[0];
                    string unitName = actionParams[1];
                    string relationship = "";
                    string location = "";
                    string importance = "acquaintance";
                    string species = "Human";
                    string occupation = "None";
                    bool seed = true;
                    string quirk = "";
                    string status = "neutral";

                    if (actionParams.Count > 2)
                    {
                        relationship = actionParams[2];
                    }
                    if (actionParams.Count > 3)
                    {
                        location = actionParams[3];
                    }
                    if (actionParams.Count > 4)
                    {
                        importance = actionParams[4];
                    }
                    if (actionParams.Count > 5)
                    {
                        species = actionParams[5];
                    }
                    if (actionParams.Count > 6)
                    {
                        occupation = actionParams[6];
                    }
                    if (actionParams.Count > 7)
                    {
                        seed = Util.stringToBool(actionParams[7], true);
                    }
                    if (actionParams.Count > 8)
                    {
                        quirk = actionParams[8];
                    }
                    if (actionParams.Count > 9)
                    {
                        status = actionParams[9];
                    }

                    actionBridge.addNPC(forUnit, unitName, relationship, location, importance, species, occupation, seed, quirk, status);
                }
            }
            else if (actionType == "AddMemory")
            {
                // The partner unit, remembered value and head note default to empty. The
                // expiration defaults to -1, but unreadable text makes it 0.
                string forUnit = actionParams[0];
                string memory = actionParams[1];
                string withUnit = "";
                string rememberedVal = "";
                string headNote = "";
                int expiration = -1;

                if (actionParams.Count > 2)
                {
                    withUnit = actionParams[2];
                }
                if (actionParams.Count > 3)
                {
                    rememberedVal = actionParams[3];
                }
                if (actionParams.Count > 4)
                {
                    headNote = actionParams[4];
                }
                if (actionParams.Count > 5)
                {
                    int.TryParse(actionParams[5], out expiration);
                }

                actionBridge.addMemory(forUnit, memory, withUnit, rememberedVal, headNote, expiration);
            }
            else if (actionType == "FaceUnit" || actionType == "RotateChar")
            {
                string actor = actionParams[0];
                string target = actionParams[1];
                // FaceUnit and RotateChar are the same action: the first unit turns toward the
                // second.
                actionBridge.faceUnit(actor, target);
            }
            else if (actionType == "FaceUnitToward")
            {
                // The direction is the second parameter. The coordinates stay -1 unless both the
                // third and fourth parameters are given.
                string actor = actionParams[0];
                string direction = "";
                direction = actionParams[1];
                int coordX = -1;
                int coordY = -1;
                if (actionParams.Count > 3)
                {
                    int.TryParse(actionParams[2], out coordX);
                    int.TryParse(actionParams[3], out coordY);
                }

                actionBridge.faceUnitToward(actor, coordX, coordY, direction);
            }
            else if (actionType == "FaceArmyToward")
            {
                // Needs the army number and a direction. The coordinates stay -1 unless both are
                // given.
                if (actionParams.Count > 1)
                {
                    int armyNum = Util.getIntFromString(actionParams[0]);

                    string direction = "";
                    direction = actionParams[1];
                    int coordX = -1;
                    int coordY = -1;
                    if (actionParams.Count > 3)
                    {
                        int.TryParse(actionParams[2], out coordX);
                        int.TryParse(actionParams[3], out coordY);
                    }

                    actionBridge.faceArmyToward(armyNum, coordX, coordY, direction);
                }
            }
            else if (actionType == "MoveUnit" || actionType == "MoveChar")
            {
                // Unreadable coordinates become 0. The pause is set only when the bridge returns
                // true for a started scripted move and no later move action is queued; otherwise
                // execution carries on while the unit walks.
                string charName = actionParams[0];
                int coordX = 0;
                int coordY = 0;

                int.TryParse(actionParams[1], out coordX);
                int.TryParse(actionParams[2], out coordY);

                string direction = "";

                if (actionParams.Count > 3)
                {
                    direction = actionParams[3];
                }

                if (actionBridge.moveUnit(charName, coordX, coordY, direction) == true && checkForMoreMoveUnitActions() == false)
                {
                    pausedForMovement = true;
                }
            }
            else if (actionType == "MoveUnitBy")
            {
                // Moves by an offset instead of to a square, with the same pause rule as MoveUnit.
                // Unreadable offsets become 0.
                string charName = actionParams[0];
                int coordChangeX = 0;
                int coordChangeY = 0;

                int.TryParse(actionParams[1], out coordChangeX);
                int.TryParse(actionParams[2], out coordChangeY);
                
                if (actionBridge.moveUnitBy(charName, coordChangeX, coordChangeY) == true && checkForMoreMoveUnitActions() == false)
                {
                    pausedForMovement = true;
                }
            }
            else if (actionType == "MoveCam")
            {
                // The coordinates are read only when at least two parameters exist, and a blank
                // one stays -1. The direction is the third parameter. A speed given as 0 or as
                // unreadable text becomes 2.0, while leaving it out keeps 1.0.
                int coordX = -1;
                int coordY = -1;

                string suggestedDirection = null;
                float moveSpeedModifier = 1.0f;

                if (actionParams.Count > 2)
                {
                    suggestedDirection = actionParams[2];
                }

                if (actionParams.Count > 1)
                {
                    if (actionParams[0].Length > 0)
                    {
                        int.TryParse(actionParams[0], out coordX);
                    }

                    if(actionParams[1].Length > 0)
                    {
                        int.TryParse(actionParams[1], out coordY);
                    }
                }

                if (actionParams.Count > 3)
                {
                    float.TryParse(actionParams[3], out moveSpeedModifier);

                    if (moveSpeedModifier == 0)
                    {
                        moveSpeedModifier = 2.0f;
                    }
                }

                actionBridge.moveCamera(coordX, coordY, suggestedDirection, moveSpeedModifier, -0.5f);
            }
            else if (actionType == "ZoomCam")
            {
                // Unreadable text or a missing parameter gives a zoom of 0.
                int zoomAmount = 0;
                if (actionParams.Count > 0)
                {
                    int.TryParse(actionParams[0], out zoomAmount);
                }

                actionBridge.setCameraZoom(zoomAmount);
            }
            else if (actionType == "Babble")
            {
                // With a voice given, a pitch below 0.1, including unreadable text read as 0, is
                // reset to 1.0. Without any parameter the voice is picked from the two built-in
                // options.
                string voiceChosen = "";
                float pitch = 1.0f;

                if (actionParams.Count > 0)
                {
                    voiceChosen = actionParams[0];

                    if (actionParams.Count > 1)
                    {
                        float.TryParse(actionParams[1], out pitch);

                        if (pitch < 0.1f)
                        {
                            pitch = 1.0f;
                        }
                    }
                }
                else
                {
                    // randomizes babble
                    voiceChosen = Util.pickFromString("Male,Female", ',');
                }

                actionBridge.startBabble(voiceChosen, pitch);
            }
            else if (actionType == "PlayDialogue")
            {
                // The audio actions below do nothing when SoundManager.player is null. The
                // dialogue clip is played with a fixed 8-second value.
                if (SoundManager.player != null)
                {
                    SoundManager.player.playDialogue(actionParams[0], null, null, 8.0f);
                }
            }
            else if (actionType == "PlayMusic")
            {
                if (SoundManager.player != null)
                {
                    SoundManager.player.playMusic(actionParams[0], null);
                }
                // The bridge is given the level music even when no sound player exists, so the
                // choice is recorded either way.
                actionBridge.setLevelMusic(actionParams[0]);
            }
            else if (actionType == "PlaySound")
            {
                if (SoundManager.player != null)
                {
                    SoundManager.player.playSound(actionParams[0], null);
                }
            }
            else if (actionType == "PlayLoop")
            {
                if (SoundManager.player != null)
                {
                    if (actionParams.Count > 0)
                    {
                        SoundManager.player.playLoop(actionParams[0], null, false);
                    }
                }
            }
            else if (actionType == "StopMusic")
            {
                if (SoundManager.player != null)
                {
                    SoundManager.player.stopMusic();
                }
            }
            else if (actionType == "StopLoop")
            {
                // Without a parameter an empty name is passed to SoundManager; the same pattern
                // applies to StopSound.
                string loopName = "";

                if (actionParams.Count > 0)
                {
                    loopName = actionParams[0];
                }

                if (SoundManager.player != null)
                {
                    SoundManager.player.stopLoop(loopName, false);
                }
            }
            else if (actionType == "StopSound")
            {
                string soundName = "";

                if (actionParams.Count > 0)
                {
                    soundName = actionParams[0];
                }

                if (SoundManager.player != null)
                {
                    SoundManager.player.stopSound(soundName);
                }
            }
            else if (actionType == "StopDialogue")
            {
                if (SoundManager.player != null)
                {
                    SoundManager.player.stopDialogue();
                }
            }
            else if (actionType == "SetMusicVolume")
            {
                // Without a parameter the volume is 1.0, and unreadable text gives 0.
                float targetVol = 1.0f;
                if (actionParams.Count > 0)
                {
                    float.TryParse(actionParams[0], out targetVol);
                }

                if (SoundManager.player != null)
                {
                    SoundManager.player.setMusicVolume(targetVol);
                }
            }
            else if (actionType == "SetLoopVolume")
            {
                // The loop name defaults to empty and the volume to 1.0; unreadable volume text
                // gives 0.
                string loopName = "";
                float targetVol = 1.0f;

                if (actionParams.Count > 0)
                {
                    loopName = actionParams[0];
                }
                if (actionParams.Count > 1)
                {
                    float.TryParse(actionParams[1], out targetVol);
                }

                if (SoundManager.player != null)
                {
                    SoundManager.player.setLoopVolume(loopName, targetVol);
                }
            }
            else if (actionType == "SetSoundVolume")
            {
                string soundName = "";
                float targetVol = 1.0f;

                if (actionParams.Count > 0)
                {
                    soundName = actionParams[0];
                }
                if (actionParams.Count > 1)
                {
                    float.TryParse(actionParams[1], out targetVol);
                }

                if (SoundManager.player != null)
                {
                    SoundManager.player.setSoundVolume(soundName, targetVol);
                }
            }
            else if (actionType == "FadeMusic")
            {
                // Defaults fade to level 0 at rate 1.0. Each value is read only when its parameter
                // exists.
                float fadeToLevel = 0.0f;
                float fadeRate = 1.0f;
                if (actionParams.Count > 0)
                {
                    float.TryParse(actionParams[0], out fadeToLevel);
                }
                if (actionParams.Count > 1)
                {
                    float.TryParse(actionParams[1], out fadeRate);
                }

                if (SoundManager.player != null)
                {
                    SoundManager.player.fadeMusic(fadeToLevel, fadeRate);
                }
            }
            else if (actionType == "FadeLoop")
            {
                // The loop name, target level and rate are read in that order, with defaults of
                // empty, 0 and 1.0.
                string loopName = "";
                float fadeToLevel = 0.0f;
                float fadeRate = 1.0f;

                if (actionParams.Count > 0)
                {
                    loopName = actionParams[0];
                }
                if (actionParams.Count > 1)
                {
                    float.TryParse(actionParams[1], out fadeToLevel);
                }
                if (actionParams.Count > 2)
                {
                    float.TryParse(actionParams[2], out fadeRate);
                }

                if (SoundManager.player != null)
                {
                    SoundManager.player.fadeLoop(loopName, fadeToLevel, fadeRate);
                }
            }
            else if (actionType == "FadeSound")
            {
                // The start and end volumes default to 0 and 1.0, so a bare FadeSound fades the
                // named sound in.
                string soundName = "";
                float startVol = 0.0f;
                float endVol = 1.0f;

                if (actionParams.Count > 0)
                {
                    soundName = actionParams[0];
                }
                if (actionParams.Count > 1)
                {
                    float.TryParse(actionParams[1], out startVol);
                }
                if (actionParams.Count > 2)
                {
                    float.TryParse(actionParams[2], out endVol);
                }

                if (SoundManager.player != null)
                {
                    SoundManager.player.fadeSound(soundName, startVol, endVol);
                }
            }
            else if (actionType == "FadeDialogue")
            {
                // The start volume defaults to 0 and the duration to 8 seconds.
                float startVol = 0.0f;
                float duration = 8.0f;

                if (actionParams.Count > 0)
                {
                    float.TryParse(actionParams[0], out startVol);
                }
                if (actionParams.Count > 1)
                {
                    float.TryParse(actionParams[1], out duration);
                }

                if (SoundManager.player != null)
                {
                    SoundManager.player.fadeDialogue(startVol, duration);
                }
            }
            else if (actionType == "ShakeScreen")
            {
                // Magnitude and duration use float.Parse, so both are required and non-numeric
                // text throws.
                float shakeMag = float.Parse(actionParams[0]);
                float shakeDuration = float.Parse(actionParams[1]);

                actionBridge.shakeScreen(shakeMag, shakeDuration);
            }
            else if (actionType == "DamageChar" || actionType == "DamageUnit")
            {
                // The damage type defaults to IgnoreElementalResistance and the stat to Health.
                // The fifth parameter names another character, which is passed to the bridge.
                string charName = actionParams[0];
                int damage = 0;
                int.TryParse(actionParams[1], out damage);
                string damageType = "IgnoreElementalResistance";

                string stat = "Health";

                string otherChar = "";

                if (actionParams.Count > 2)
                {
                    damageType = actionParams[2];
                }

                if (actionParams.Count > 3)
                {
                    stat = actionParams[3];
                }

                if (actionParams.Count > 4)
                {
                    otherChar = actionParams[4];
                }

                actionBridge.damageUnit(charName, damage, damageType, stat, otherChar);
            }
            else if (actionType == "DamageUnitAt")
            {
                int coordX = -1;
                int coordY = -1;
                int damage = 0;
                string otherUnit = "";

                int.TryParse(actionParams[0], out coordX);
                int.TryParse(actionParams[1], out coordY);
                int.TryParse(actionParams[2], out damage);

                // Unreadable coordinates parse as 0 and pass this check; only a negative
                // coordinate is rejected. The final false is the only difference from
                // DamageCharAt, which passes true.
                if (coordX > -1 && coordY > -1)
                {
                    string damageType = "IgnoreElementalResistance";
                    string stat = "Health";

                    if (actionParams.Count > 3)
                    {
                        damageType = actionParams[3];
                    }

                    if (actionParams.Count > 4)
                    {
                        stat = actionParams[4];
                    }

                    if (actionParams.Count > 5)
                    {
                        otherUnit = actionParams[5];
                    }

                    actionBridge.damageUnitAtCoords(coordX, coordY, damage, damageType, stat, otherUnit, false);
                }
            }
            else if (actionType == "DamageCharAt")
            {
                int coordX = -1;
                int coordY = -1;
                int damage = 0;
                string otherChar = "";

                int.TryParse(actionParams[0], out coordX);
                int.TryParse(actionParams[1], out coordY);
                int.TryParse(actionParams[2], out damage);

                // Same checks and defaults as DamageUnitAt, but the bridge receives true as its
                // last argument.
                if (coordX > -1 && coordY > -1)
                {
                    string damageType = "IgnoreElementalResistance";
                    string stat = "Health";

                    if (actionParams.Count > 3)
                    {
                        damageType = actionParams[3];
                    }

                    if (actionParams.Count > 4)
                    {
                        stat = actionParams[4];
                    }

                    if (actionParams.Count > 5)
                    {
                        otherChar = actionParams[5];
                    }

                    actionBridge.damageUnitAtCoords(coordX, coordY, damage, damageType, stat, otherChar, true);
                }
            }
            else if (actionType == "AddMood")
            {
                // Duration defaults to -1 and the hate adjustment to 0. The order is duration,
                // adjustment and then alert, unlike AddStatus, which takes the alert first.
                string charName = actionParams[0];
                string moodName = actionParams[1];

                string moodAlert = "";
                int duration = -1;
                int hateAdj = 0;

                if (actionParams.Count > 2)
                {
                    int.TryParse(actionParams[2], out duration);
                }
                if (actionParams.Count > 3)
                {
                    int.TryParse(actionParams[3], out hateAdj);
                }
                if (actionParams.Count > 4)
                {
                    moodAlert = actionParams[4];
                }

                actionBridge.addMood(charName, moodName, duration, hateAdj, moodAlert);
            }
            else if (actionType == "RemoveMood")
            {
                string charName = actionParams[0];
                string moodName = actionParams[1];

                actionBridge.removeMood(charName, moodName);
            }
            else if (actionType == "AddStatus")
            {
                // The alert is the third parameter, followed by the duration and an additional
                // duration, both defaulting to -1.
                string charName = actionParams[0];
                string statusName = actionParams[1];

                string statusAlert = "";
                int duration = -1;
                int additionalDuration = -1;

                if (actionParams.Count > 2)
                {
                    statusAlert = actionParams[2];
                }
                if (actionParams.Count > 3)
                {
                    int.TryParse(actionParams[3], out duration);
                }
                if (actionParams.Count > 4)
                {
                    int.TryParse(actionParams[4], out additionalDuration);
                }

                actionBridge.addStatusByName(charName, statusName, statusAlert, duration, additionalDuration);
            }
            else if (actionType == "AddStatusAt")
            {
                int coordX = -1;
                int coordY = -1;
                int.TryParse(actionParams[0], out coordX);
                int.TryParse(actionParams[1], out coordY);

                // Needs both coordinates at 0 or more, then the status name and alert as the third
                // and fourth parameters. The durations are optional.
                if (coordX > -1 && coordY > -1)
                {
                    string statusName = actionParams[2];
                    string statusAlert = actionParams[3];

                    int duration = -1;
                    int additionalDuration = -1;

                    if (actionParams.Count > 4)
                    {
                        int.TryParse(actionParams[4], out duration);
                    }
                    if (actionParams.Count > 5)
                    {
                        int.TryParse(actionParams[5], out additionalDuration);
                    }

                    actionBridge.addStatusAtCoords(coordX, coordY, statusName, statusAlert, duration, additionalDuration);
                }
            }
            else if (actionType == "RemoveStatus")
            {
                string charName = actionParams[0];
                string statusName = actionParams[1];

                actionBridge.removeStatusByName(charName, statusName);
            }
            else if (actionType == "RemoveTrigger")
            {
                // The script name is optional and defaults to empty. A negative coordinate skips
                // the call, while unreadable text becomes 0 and passes.
                int coordX = -1;
                int coordY = -1;

                int.TryParse(actionParams[0], out coordX);
                int.TryParse(actionParams[1], out coordY);

                string scriptName = "";

                if (actionParams.Count > 2)
                {
                    scriptName = actionParams[2];
                }

                if (coordX > -1 && coordY > -1)
                {
                    actionBridge.removeTrigger(coordX, coordY, scriptName);
                }
            }
            else if (actionType == "RemoveTriggerObj")
            {
                int coordX = -1;
                int coordY = -1;

                int.TryParse(actionParams[0], out coordX);
                int.TryParse(actionParams[1], out coordY);

                // Without a third parameter, the marker "AnyScriptAtAll" is passed to the bridge
                // in place of a script name.
                string scriptToDestroy = "AnyScriptAtAll";

                if (actionParams.Count > 2)
                {
                    scriptToDestroy = actionParams[2];
                }

                if (coordX > -1 && coordY > -1)
                {
                    actionBridge.removeTriggerObj(coordX, coordY, scriptToDestroy);
                }
            }
            else if (actionType == "SpawnParticlesAt")
            {
                string particleName = actionParams[0];
                int coordX = -1;
                int coordY = -1;
                int.TryParse(actionParams[1], out coordX);
                int.TryParse(actionParams[2], out coordY);

                // Particles spawn only for coordinates of 0 or more.
                if (coordX > -1 && coordY > -1)
                {
                    actionBridge.spawnParticlesAtCoords(particleName, coordX, coordY);
                }
            }
            else if (actionType == "PlayAnim")
            {
                string charName = actionParams[0];
                string animName = actionParams[1];
                actionBridge.playAnim(charName, animName);
            }
            else if (actionType == "SpawnVisualEffect")
            {
                // uses the character's coords, optionally with offsets and a tween or two during VFX
                string vfxName = actionParams[0];
                string layerName = actionParams[1];
                string charName = actionParams[2];
                List<int> coords = actionBridge.getUnitCoords(charName);

                // Nothing spawns when the bridge has no coordinates for the unit. Offsets are read
                // in stages: X and Y need five parameters, Z a sixth, and the two tweens need both
                // the seventh and eighth; the tweens default to -1.
                if (coords != null && coords.Count > 1)
                {
                    float offsetX = 0;
                    float offsetY = 0;
                    float offsetZ = 0;
                    int tween1 = -1;
                    int tween2 = -1;

                    if (actionParams.Count > 4)
                    {
                        float.TryParse(actionParams[3], out offsetX);
                        float.TryParse(actionParams[4], out offsetY);

                        if(actionParams.Count > 5)
                        {
                            float.TryParse(actionParams[5], out offsetZ);

                            if (actionParams.Count > 7)
                            {
                                int.TryParse(actionParams[6], out tween1);
                                int.TryParse(actionParams[7], out tween2);
                            }
                        }
                    }

                    actionBridge.createVFX(vfxName, layerName, coords[0], coords[1], offsetX, offsetY, offsetZ, tween1, tween2);
                }
            }
            else if (actionType == "SpawnVisualEffectAt")
            {
                // uses given coords instead of a character's coords
                string vfxName = actionParams[0];
                string layerName = actionParams[1];

                int coordX = 0;
                int coordY = 0;
                // Same layout as SpawnVisualEffect, shifted by one because two coordinates replace
                // the unit name. Nothing spawns unless both coordinates are given.
                if (actionParams.Count > 3)
                {
                    int.TryParse(actionParams[2], out coordX);
                    int.TryParse(actionParams[3], out coordY);

                    float offsetX = 0;
                    float offsetY = 0;
                    float offsetZ = 0;
                    int tween1 = -1;
                    int tween2 = -1;

                    if (actionParams.Count > 5)
                    {
                        float.TryParse(actionParams[4], out offsetX);
                        float.TryParse(actionParams[5], out offsetY);

                        if (actionParams.Count > 6)
                        {
                            float.TryParse(actionParams[6], out offsetZ);

                            if (actionParams.Count > 8)
                            {
                                int.TryParse(actionParams[7], out tween1);
                                int.TryParse(actionParams[8], out tween2);
                            }
                        }
                    }

                    actionBridge.createVFX(vfxName, layerName, coordX, coordY, offsetX, offsetY, offsetZ, tween1, tween2);
                }
            }
            else if (actionType == "SpawnFloatingText")
            {
                // Needs the unit and the text. The popup type defaults to "Yellow" and the offset
                // to 30, but an unreadable offset becomes 0.
                if (actionParams.Count > 1)
                {
                    string charName = actionParams[0];
                    string damageShown = actionParams[1];
                    string popupType = "Yellow";

                    if (actionParams.Count > 2)
                    {
                        popupType = actionParams[2];
                    }

                    int offset = 30;

                    if (actionParams.Count > 3)
                    {
                        int.TryParse(actionParams[3], out offset);
                    }

                    actionBridge.spawnPopUpByName(charName, damageShown, popupType, offset);
                }
            }
            else if (actionType == "SpawnFloatingTextAt")
            {
                string damageShown = actionParams[0];
                int coordX = -1;
                int coordY = -1;
                int.TryParse(actionParams[1], out coordX);
                int.TryParse(actionParams[2], out coordY);

                // Only coordinates of 0 or more show the text. The popup type and offset follow,
                // with the same defaults as SpawnFloatingText.
                if (coordX > -1 && coordY > -1)
                {
                    string popupType = "Yellow";

                    if (actionParams.Count > 3)
                    {
                        popupType = actionParams[3];
                    }

                    int offset = 30;

                    if (actionParams.Count > 4)
                    {
                        int.TryParse(actionParams[4], out offset);
                    }

                    actionBridge.spawnPopUpAtCoords(damageShown, coordX, coordY, popupType, offset);
                }
            }
            else if (actionType == "SelectUnit")
            {
                string charName = actionParams[0];

                actionBridge.selectUnitByName(charName);
            }
            else if (actionType == "RemoveGlow")
            {
                // not currently implemented
            }
            else if (actionType == "ShowActionsBar")
            {
                actionBridge.showActionsMenuBelowDialogue();
            }
            else if (actionType == "ItemDrop")
            {
                // The drop chance defaults to 5 when the first parameter is blank. Each later
                // parameter that intRng.Parse accepts becomes a numeric range, and any other
                // becomes a match string, so ranges and names may be mixed in any order.
                int dropChance = 5;
                if (actionParams[0].Length > 0)
                {
                    int.TryParse(actionParams[0], out dropChance);
                }

                List<intRng> minsMaxes = new List<intRng>();
                List<string> matchStrs = new List<string>();

                if (actionParams.Count > 1)
                {
                    for (int i = 1; i < actionParams.Count; i++)
                    {
                        intRng potentialVal = new intRng(0, 0);

                        if (potentialVal.Parse(actionParams[i]))
                        {
                            minsMaxes.Add(potentialVal);
                        }
                        else
                        {
                            matchStrs.Add(actionParams[i]);
                        }
                    }
                }

                actionBridge.itemDrop(dropChance, minsMaxes, matchStrs);
            }
            else if (actionType == "GetNewSalary")
            {
                string charName = actionParams[0];
                int goldScaling = 100;
                int skillValueScaling = 0;

                // Each scaling value counts only if Util.isStringANonZeroNumber accepts it, so 0
                // keeps the defaults of 100 and 0. The result goes to the int variable _NewSalary
                // unless a fourth parameter names another.
                if (actionParams.Count > 1)
                {
                    if (Util.isStringANonZeroNumber(actionParams[1]))
                    {
                        goldScaling = Util.getIntFromString(actionParams[1]);
                    }
                }
                if (actionParams.Count > 2)
                {
                    if (Util.isStringANonZeroNumber(actionParams[2]))
                    {
                        skillValueScaling = Util.getIntFromString(actionParams[2]);
                    }
                }

                int newRate = actionBridge.getNewSalary(charName, goldScaling, skillValueScaling);

                string intVarName = "_NewSalary";
                if (actionParams.Count > 3)
                {
                    intVarName = actionParams[3];
                }

                setIntValue(intVarName, newRate);
            }
            else if (actionType == "GetDistBetweenUnits" || actionType == "GetCharsDist")
            {
                string character1 = actionParams[0];
                string character2 = actionParams[1];

                // The distance is stored in the int variable _Dist unless a third parameter names
                // another.
                int totalDistance = actionBridge.getDistanceBetweenCharacters(character1, character2);
                
                string intVarName = "_Dist";
                if (actionParams.Count > 2)
                {
                    intVarName = actionParams[2];
                }

                setIntValue(intVarName, totalDistance);
            }
            else if (actionType == "GetDistToSpace" || actionType == "GetCharSpaceDist")
            {
                string character = actionParams[0];
                int coordX = 0;
                int coordY = 0;

                // The target coordinates default to 0, and the result goes to _Dist unless a
                // fourth parameter names another variable.
                if (actionParams.Count > 1)
                {
                    int.TryParse(actionParams[1], out coordX);
                }
                if (actionParams.Count > 2)
                {
                    int.TryParse(actionParams[2], out coordY);
                }

                int totalDistance = actionBridge.getDistanceToSpace(character, coordX, coordY);

                string intVarName = "_Dist";
                if (actionParams.Count > 3)
                {
                    intVarName = actionParams[3];
                }

                setIntValue(intVarName, totalDistance);
            }
            else if (actionType == "GiveItem")
            {
                string recipient = actionParams[0];
                string itemName = actionParams[1];

                string mods = null;
                int dura = 0;
                bool ignoreExpLimit = false;

                // ':' in the modifiers becomes '/'. Without a third parameter, mods stays null.
                // Durability defaults to 0.
                if (actionParams.Count > 2)
                {
                    mods = actionParams[2].Replace(':', '/');
                }
                if (actionParams.Count > 3)
                {
                    int.TryParse(actionParams[3], out dura);
                }
                if (actionParams.Count > 4)
                {
                    ignoreExpLimit = Util.stringToBool(actionParams[4], false);
                }
                
                actionBridge.giveItem(recipient, itemName, mods, dura, ignoreExpLimit);
            }
            else if (actionType == "RemoveItem")
            {
                string charName = actionParams[0];
                string itemName = actionParams[1];

                actionBridge.removeItem(charName, itemName);
            }
            else if (actionType == "CreateUniqueItem")
            {
                // Needs at least 14 parameters; with fewer nothing happens. The fields are
                // gathered under fixed dictionary keys, and ':' and '|' inside them stand for '/'
                // and ',', which cannot appear within one parameter. The base stats use both: '|'
                // becomes '/' and ':' becomes ','. The inventory position starts at 10, but
                // unreadable text makes it 0.
                if (actionParams.Count > 13)
                {
                    string itemName = actionParams[0];
                    string userName = actionParams[1];
                    string justification = actionParams[2];
                    int invPos = 10;
                    int.TryParse(actionParams[3], out invPos);

                    Dictionary<string, string> uniqueIngredients = new Dictionary<string, string>();

                    uniqueIngredients.Add("name", "GEN:CreateUniqueItem Action");
                    uniqueIngredients.Add("baseMaterials", "-ANY-");
                    uniqueIngredients.Add("category", actionParams[4]);
                    uniqueIngredients.Add("useableWith", actionParams[5]);
                    uniqueIngredients.Add("masteriesReq", actionParams[6].Replace(':', '/'));
                    uniqueIngredients.Add("baseGenStats", actionParams[7].Replace('|', '/').Replace(':', ','));
                    uniqueIngredients.Add("grantsSkills", actionParams[8].Replace(':', '/'));
                    uniqueIngredients.Add("grantsTags", actionParams[9].Replace(':', '/'));
                    uniqueIngredients.Add("baseDurability", actionParams[10]);
                    uniqueIngredients.Add("itemValue", actionParams[11]);
                    uniqueIngredients.Add("image", actionParams[12]);
                    uniqueIngredients.Add("description", actionParams[13]);

                    if (actionParams.Count > 14)
                    {
                        uniqueIngredients.Add("personalItem", actionParams[14]);
                    }

                    actionBridge.createUniqueItem(itemName, userName, justification, invPos, uniqueIngredients);
                }
            }
            else if (actionType == "AlterEquipment")
            {
                // Needs the original item, the operation, the target item and the user; with fewer
                // parameters nothing happens.
                if (actionParams.Count > 3)
                {
                    string originalItemName = actionParams[0];
                    string operation = actionParams[1];
                    string targetItemName = actionParams[2];
                    string userName = actionParams[3];

                    actionBridge.alterEquipment(originalItemName, operation, targetItemName, userName);
                }
            }

            else if (actionType == "ShowMenu")
            {
                string name = actionParams[0];
                actionBridge.showMenu(name);
            }
            else if (actionType == "HideMenu")
            {
                actionBridge.hideMenu();
            }
            else if (actionType == "ShowCharacterScreen")
            {
                string unitName = actionParams[0];
                actionBridge.showCharacterScreen(unitName);
            }
            else if (actionType == "ShowArmyOverview")
            {
                // Uses the current roster unless a number is given; unreadable text gives 0.
                int armyNum = Util.currRoster;
                if (actionParams.Count > 0)
                {
                    int.TryParse(actionParams[0], out armyNum);
                }
                actionBridge.showArmyOverview(armyNum);
            }
            else if (actionType == "ShowShop")
            {
                // The second parameter, read as a bool, passes noEquip to the bridge and defaults
                // to false.
                string type = actionParams[0];
                bool noEquip = false;
                if (actionParams.Count > 1)
                {
                    noEquip = Util.stringToBool(actionParams[1], false);
                }
                actionBridge.showShop(type, noEquip);
            }
            else if (actionType == "ReturnToShop")
            {
                actionBridge.returnToShop();
            }
            else if (actionType == "ShowRecruits")
            {
                // The position uses int.Parse and throws on non-numeric text. The number of
                // options defaults to 1, and when a range that intRng.Parse accepts is given, the
                // number is drawn from it by ChooseFromRange.
                int pos = int.Parse(actionParams[0]);

                int totalOptions = 1;

                // to accommodate case-by-case decisions about how many characters a recruitment event produces
                if (actionParams.Count > 1)
                {
                    intRng numRange = new intRng(0, 0);
                    if (numRange.Parse(actionParams[1]))
                    {
                        totalOptions = numRange.ChooseFromRange();
                    }
                }

                List<string> allowedSpecies = new List<string>() {
                                "Human",
                                "Lissit",
                                "Shadowling",
                                "Spriggat",
                                "Spirit",
                                "Golem"
                            };
                // A custom list replaces the default species by reference, not by copy. An unknown
                // list name keeps the defaults above.
                if (actionParams.Count > 2 && customLists.ContainsKey(actionParams[2]))
                {
                    string checkList = actionParams[2];
                    allowedSpecies = customLists[checkList];
                }

                List<string> allowedClasses = new List<string>();
                // With no list, or an unknown one, an empty class list is passed to the bridge.
                if (actionParams.Count > 3 && customLists.ContainsKey(actionParams[3]))
                {
                    string checkList = actionParams[3];
                    allowedClasses = customLists[checkList];
                }

                // minimum statGrowths total to ensure we don't get junk choices
                int shuffleUntilTotal = 0;
                if (actionParams.Count > 4)
                {
                    int.TryParse(actionParams[4], out shuffleUntilTotal);
                }

                // minimum cumulative maximum stats across all characters e.g. add the -MAX value of every stat in every character's CSV statChart, and shuffle until it's at least this long, allows final custom control over whether some shuffles are kept or skipped
                int shuffleUntilMaxes = 0;
                if (actionParams.Count > 5)
                {
                    int.TryParse(actionParams[5], out shuffleUntilMaxes);
                }

                // minimum amount of character+child building memories required for all characters in shuffle loop
                int shuffleUntilMemories = 0;
                if (actionParams.Count > 6)
                {
                    int.TryParse(actionParams[6], out shuffleUntilMemories);
                }

                // determines if generated characters may use equipment from this army / camp
                bool forbidEquipment = false;
                if(actionParams.Count > 7)
                {
                    forbidEquipment = Util.stringToBool(actionParams[7], false);
                }

                actionBridge.showRecruitment(pos, totalOptions, allowedSpecies, allowedClasses, shuffleUntilTotal, shuffleUntilMaxes, shuffleUntilMemories, forbidEquipment);
            }
            else if(actionType == "ShowReserveSupplies")
            {
                // Each of these menu actions passes its optional text as empty when it is missing.
                string descriptor = "";
                if (actionParams.Count > 0)
                {
                    descriptor = actionParams[0];
                }

                actionBridge.showReserveSupplies(descriptor);
            }
            else if (actionType == "ShowCampActivities")
            {
                string background = "";
                if (actionParams.Count > 0)
                {
                    background = actionParams[0];
                }

                actionBridge.showCampActivities(background);
            }
            else if (actionType == "AddCampActivity")
            {
                string activityID = "";
                string activityDesc = "";
                string activityBG = "";
                // Each field is read only when every earlier one is present, and a missing field
                // is passed as empty.
                if (actionParams.Count > 0)
                {
                    activityID = actionParams[0];
                    if (actionParams.Count > 1)
                    {
                        activityDesc = actionParams[1];
                        if (actionParams.Count > 2)
                        {
                            activityBG = actionParams[2];
                        }
                    }
                }

                actionBridge.addToCampActivities(activityID, activityDesc, activityBG);
            }
            else if (actionType == "ShowReport")
            {
                // The report text and the event sound both default to empty.
                string reportText = "";
                string eventSound = "";
                if (actionParams.Count > 0)
                {
                    reportText = actionParams[0];
                }
                if (actionParams.Count > 1)
                {
                    eventSound = actionParams[1];
                }

                actionBridge.showReport(reportText, eventSound);
            }
            else if (actionType == "ShowInfoBar")
            {
                actionBridge.showInfoBar();
            }
            else if (actionType == "HideInfoBar")
            {
                actionBridge.hideInfoBar();
            }

            else if (actionType == "ShowOptionsButton")
            {
                actionBridge.showOptionsButton();
            }
            else if (actionType == "HideOptionsButton")
            {
                actionBridge.hideOptionsButton();
            }
            else if (actionType == "ShowArmyOverviewButton")
            {
                actionBridge.showArmyOverviewButton();
            }
            else if (actionType == "HideArmyOverviewButton")
            {
                actionBridge.hideArmyOverviewButton();
            }

            else if (actionType == "GiveExp")
            {
                string charName = actionParams[0];
                // The amount starts at -1, but unreadable text makes it 0, and only an amount of 0
                // skips the call. The stat position is optional and defaults to -1.
                int amt = -1;

                int.TryParse(actionParams[1], out amt);

                if (amt != 0)
                {
                    int statPos = -1;
                    if (actionParams.Count > 2)
                    {
                        int.TryParse(actionParams[2], out statPos);
                    }

                    actionBridge.giveExperience(charName, amt, statPos);
                }
            }
            else if (actionType == "LevelUp")
            {
                string charName = actionParams[0];
                int times = 1;
                if (actionParams.Count > 1)
                {
                    int.TryParse(actionParams[1], out times);
                }

                int statPos = 0;
                if (actionParams.Count > 2)
                {
                    int.TryParse(actionParams[2], out statPos);
                }

                // Runs when either the count or the stat position is positive. LevelUp/Ann,0 with
                // no stat position does nothing, while unreadable count text also gives 0.
                if (times > 0 || statPos > 0)
                {
                    actionBridge.levelUp(charName, times, statPos);
                }
            }
            else if (actionType == "ScoreBonus")
            {
                // for determining battle scoring result

                int bonusChange = 0;
                // Both the score change and the power value are required, and unreadable text
                // gives 0.
                int.TryParse(actionParams[0], out bonusChange);

                int operativePow = 0;
                int.TryParse(actionParams[1], out operativePow);

                actionBridge.addToBonusScore(bonusChange, operativePow);
            }

            else if (actionType == "ChangeCharClass")
            {
                string charName = actionParams[0];
                string className = actionParams[1];
                actionBridge.changeCharClass(charName, className);
            }
            else if (actionType == "RemoveSpawn")
            {
                // ':' in the file name becomes '/'. The name, class, level and stats filters are
                // optional and default to empty.
                string filename = actionParams[0];
                if (filename.Contains(":"))
                {
                    filename = filename.Replace(":", "/");
                }

                string name = "";
                string className = "";
                string level = "";
                string stats = "";
                if (actionParams.Count > 1)
                {
                    name = actionParams[1];
                }
                if (actionParams.Count > 2)
                {
                    className = actionParams[2];
                }
                if (actionParams.Count > 3)
                {
                    level = actionParams[3];
                }
                if (actionParams.Count > 4)
                {
                    stats = actionParams[4];
                }

                actionBridge.removeSpawn(filename, name, className, level, stats);
            }
            else if (actionType == "RemoveArmy")
            {
                // The second parameter, read as a bool, asks the bridge to apply the removal to
                // all matching armies.
                string armyRef = actionParams[0];

                bool allArmyies = false;
                if (actionParams.Count > 1)
                {
                    allArmyies = Util.stringToBool(actionParams[1], false);
                }

                actionBridge.removeArmyByName(armyRef, allArmyies);
            }
            else if (actionType == "RemoveUnit")
            {
                string unitName = actionParams[0];

                bool findLooseUnitsOnly = false;
                if (actionParams.Count > 1)
                {
                    findLooseUnitsOnly = Util.stringToBool(actionParams[1], false);
                }

                actionBridge.removeUnit(unitName, findLooseUnitsOnly);
            }
            else if (actionType == "RemoveUnitAt")
            {
                // Unreadable coordinates become 0 and are passed on without a range check. The
                // loose-units flag and the variable name are optional.
                int coordX = -1;
                int coordY = -1;
                bool findLooseUnitsOnly = false;
                string varName = "";

                int.TryParse(actionParams[0], out coordX);
                int.TryParse(actionParams[1], out coordY);
                if (actionParams.Count > 2)
                {
                    findLooseUnitsOnly = Util.stringToBool(actionParams[2], false);
                }

                if (actionParams.Count > 3)
                {
                    varName = actionParams[3];
                }

                actionBridge.removeUnitAt(coordX, coordY, findLooseUnitsOnly, varName);
            }
            else if (actionType == "AddReply")
            {
                // Needs the dialogue, the branch and the text. '|' in the reply text becomes '/'.
                // RemoveReply passes its text unchanged.
                if (actionParams.Count > 2)
                {
                    string dialogueName = actionParams[0];
                    string branchName = actionParams[1];
                    string text = actionParams[2].Replace("|", "/");

                    actionBridge.addReplyToBranch(dialogueName, branchName, text);
                }
                else
                {
                    Logger.Log("ERROR: insufficient parameters in AddReply action. actionParams.Count = " + actionParams.Count);
                }
            }
            else if (actionType == "RemoveReply")
            {
                if (actionParams.Count > 2)
                {
                    string dialogueName = actionParams[0];
                    string branchName = actionParams[1];
                    string text = actionParams[2];

                    actionBridge.removeReplyFromBranch(dialogueName, branchName, text);
                }
                else
                {
                    Logger.Log("ERROR: insufficient parameters in RemoveReply action. actionParams.Count = " + actionParams.Count);
                }
            }
            else if (actionType == "ChangeTriggerCharacter")
            {
                string newTriggerName = actionParams[0];

                actionBridge.changeTriggerCharacter(newTriggerName);
            }
            else if (actionType == "ChangeSecondaryCharacter")
            {
                string newSecondaryCharName = actionParams[0];

                actionBridge.changeSecondaryCharacter(newSecondaryCharName);
            }
            else if (actionType == "ChangeSaveString")
            {
                // _customSaveString uses pipes to denote new lines, units are _CustomSavev1 --> _CustomSavev2, etc.

                bool newLine = false;

                // The optional second parameter, read as a bool, is passed to
                // Util.setCustomSaveString as the new-line flag.
                if (actionParams.Count > 1)
                {
                    newLine = Util.stringToBool(actionParams[1], false);
                }
                
                Util.setCustomSaveString(actionParams[0], newLine);
            }
            else if (actionType == "Lock")
            {
                // Unreadable coordinates become 0 and are passed on without a range check. The key
                // name is optional.
                int coordX = -1;
                int coordY = -1;
                string keyName = "";

                int.TryParse(actionParams[0], out coordX);
                int.TryParse(actionParams[1], out coordY);

                if (actionParams.Count > 2)
                {
                    keyName = actionParams[2];
                }

                actionBridge.lockDoor(coordX, coordY, keyName);
            }
            else if (actionType == "Open")
            {
                // The alert text is the optional third parameter. Open and Unlock both read
                // coordinates the same way as Lock.
                int coordX = -1;
                int coordY = -1;
                string alert = "";

                int.TryParse(actionParams[0], out coordX);
                int.TryParse(actionParams[1], out coordY);

                if (actionParams.Count > 2)
                {
                    alert = actionParams[2];
                }

                actionBridge.openDoorAction(coordX, coordY, alert);
            }
            else if (actionType == "Unlock")
            {
                int coordX = -1;
                int coordY = -1;

                int.TryParse(actionParams[0], out coordX);
                int.TryParse(actionParams[1], out coordY);

                string alert = "";
                if (actionParams.Count > 2)
                {
                    alert = actionParams[2];
                }

                actionBridge.unlockDoor(coordX, coordY, alert);
            }
            else if (actionType == "SpawnUnit")
            {
                // ':' in the file path becomes '/'. In the two alternative names, "::" becomes '/'
                // first and any remaining ':' then becomes ',', so "A::B:C" turns into "A/B,C".
                // Doing it the other way round would turn "::" into ",,". The AI id only swaps ':'
                // for '/'. The direction defaults to "Down".
                int team = 0;
                int.TryParse(actionParams[0], out team);

                string fileName = actionParams[1];
                if (fileName.Contains(":"))
                {
                    fileName = fileName.Replace(":", "/");
                }

                int coordX = 0;
                int coordY = 0;

                int.TryParse(actionParams[2], out coordX);
                int.TryParse(actionParams[3], out coordY);

                string direction = "Down";
                if (actionParams.Count > 4 && actionParams[4].Length > 0)
                {
                    direction = actionParams[4];
                }

                string displayNameAlt = null;
                string rosterNameAlt = null;

                string aiID = null;

                if (actionParams.Count > 5 && actionParams[5].Length > 0)
                {
                    displayNameAlt = actionParams[5];
                    displayNameAlt = displayNameAlt.Replace("::", "/");
                    displayNameAlt = displayNameAlt.Replace(":", ",");
                }
                if (actionParams.Count > 6 && actionParams[6].Length > 0)
                {
                    rosterNameAlt = actionParams[6];
                    rosterNameAlt = rosterNameAlt.Replace("::", "/");
                    rosterNameAlt = rosterNameAlt.Replace(":", ",");
                }
                if (actionParams.Count > 7 && actionParams[7].Length > 0)
                {
                    aiID = actionParams[7];
                    aiID = aiID.Replace(":", "/");
                }

                actionBridge.spawnUnit(coordX, coordY, team, direction, fileName, aiID, rosterNameAlt, displayNameAlt);
            }
            else if (actionType == "GenerateUnit")
            {
                // A level written like "3-5" is split at '-' and drawn by Util.getRandomInt
                // between the two numbers. Any result below 1 becomes 1.
                int team = 0;
                int.TryParse(actionParams[0], out team);

                string species = actionParams[1];

                int generateLevel = 0;
                if (actionParams[2].Contains("-"))
                {
                    string[] actionParamBorders = actionParams[2].Split('-');

                    generateLevel = Util.getRandomInt(int.Parse(actionParamBorders[0]), int.Parse(actionParamBorders[1]));
                }
                else
                {
                    int.TryParse(actionParams[2], out generateLevel);
                }

                if (generateLevel < 1)
                {
                    generateLevel = 1;
                }

                // ':' becomes '/', and a '/' is appended when none is present, so "Knight" becomes
                // "Knight/".
                string classReq = actionParams[3];
                classReq = classReq.Replace(":", "/");
                if(!classReq.Contains("/"))
                {
                    classReq += "/";
                }

                string alignmentReq = actionParams[4];

                string lookReq = actionParams[5];

                int coordX = 0;
                int coordY = 0;

                int.TryParse(actionParams[6], out coordX);
                int.TryParse(actionParams[7], out coordY);

                string direction = "Down";
                if (actionParams.Count > 8 && actionParams[8].Length > 0)
                {
                    direction = actionParams[8];
                }

                string displayNameAlt = null;
                string rosterNameAlt = null;
                string aiID = null;

                // Here the roster name comes before the display name, the reverse of SpawnUnit's
                // order.
                if (actionParams.Count > 9 && actionParams[9].Length > 0)
                {
                    rosterNameAlt = actionParams[9];
                    rosterNameAlt = rosterNameAlt.Replace("::", "/");
                    rosterNameAlt = rosterNameAlt.Replace(":", ",");
                }
                if (actionParams.Count > 10 && actionParams[10].Length > 0)
                {
                    displayNameAlt = actionParams[10];
                    displayNameAlt = displayNameAlt.Replace("::", "/");
                    displayNameAlt = displayNameAlt.Replace(":", ",");
                }
                if (actionParams.Count > 11 && actionParams[11].Length > 0)
                {
                    aiID = actionParams[11];
                    aiID = aiID.Replace(":", "/");
                }

                bool generateInventory = false;
                string generateInvMaterials = "";
                int generateInvQuality = 0;
                // Inventory generation turns on when the thirteenth parameter contains "true" once
                // lowercased. Further '|'-separated parts give the materials (':' becomes '/') and
                // a quality range for ChooseFromRange. "true|iron:steel" gives materials
                // "iron/steel" and quality 0.
                if (actionParams.Count > 12)
                {
                    if (Util.decapitalizeString(actionParams[12]).Contains("true"))
                    {
                        generateInventory = true;
                        List<string> itemData = Util.splitString(actionParams[12], '|');
                        if (itemData.Count > 1)
                        {
                            generateInvMaterials = itemData[1].Replace(":", "/");
                        }
                        if (itemData.Count > 2)
                        {
                            intRng invGrade = new intRng(0, 0);
                            if (invGrade.Parse(itemData[2]))
                            {
                                generateInvQuality = invGrade.ChooseFromRange();
                            }
                        }

                        Logger.Log("generate inventory param found in GenerateUnit; from actionParams[ 12 ] " + actionParams[12] + ", itemData.Count = " + itemData.Count + "; generateInvMaterials = " + generateInvMaterials + "; generateInvQuality = " + generateInvQuality);

                    }
                    else
                    {
                        generateInventory = false;
                    }
                }

                int currExp = 0;
                int bonusExp = 0;
                if (actionParams.Count > 13)
                {
                    int.TryParse(actionParams[13], out currExp);
                }
                if (actionParams.Count > 14)
                {
                    int.TryParse(actionParams[14], out bonusExp);
                }
                int statPos = -1;
                if (actionParams.Count > 15)
                {
                    int.TryParse(actionParams[15], out statPos);
                }

                // Growths are randomised for generated units but not for GenerateUnique.
                bool randomizeGrowths = true;

                actionBridge.generateUnit(coordX, coordY, team, direction, species, generateLevel, classReq, alignmentReq, lookReq, aiID, generateInventory, generateInvMaterials, generateInvQuality, displayNameAlt, rosterNameAlt, randomizeGrowths, currExp, bonusExp, statPos);
            }
            else if (actionType == "GenerateUnique")
            {
                // The order differs from GenerateUnit: level first, then species, then team. The
                // direction, the ninth parameter, is required here. Inventory generation starts on
                // and is switched off only by a thirteenth parameter that lacks "true".
                int level = 0;
                int.TryParse(actionParams[0], out level);

                string species = actionParams[1];

                int team = 0;
                int.TryParse(actionParams[2], out team);

                string classReq = actionParams[3];
                classReq = classReq.Replace(":", "/");
                if (!classReq.Contains("/"))
                {
                    classReq += "/";
                }

                string alignmentReq = actionParams[4];

                string lookReq = actionParams[5];

                int coordX = 0;
                int coordY = 0;

                int.TryParse(actionParams[6], out coordX);
                int.TryParse(actionParams[7], out coordY);

                string direction = actionParams[8];
                
                string displayNameAlt = null;
                string rosterNameAlt = null;
                string aiID = null;

                if (actionParams.Count > 9 && actionParams[9].Length > 0)
                {
                    rosterNameAlt = actionParams[9];
                    rosterNameAlt = rosterNameAlt.Replace("::", "/");
                    rosterNameAlt = rosterNameAlt.Replace(":", ",");
                }
                if (actionParams.Count > 10 && actionParams[10].Length > 0)
                {
                    displayNameAlt = actionParams[10];
                    // After "::" becomes '/', the loop below turns each colon that follows a
                    // character other than an operator into a comma. Each match is that character
                    // plus the colon, so match.Index + 1 is the colon. Replacing one character
                    // keeps the length, so the indices found in the original text stay valid:
                    // "Ann:Bo+:2" becomes "Ann,Bo+:2".
                    displayNameAlt = displayNameAlt.Replace("::", "/");

                    // turns colons into commas, except those following an operator
                    foreach (Match match in new Regex("[^-+=*/%]:").Matches(displayNameAlt))
                    {
                        Logger.Log("  parsing tag params for " + displayNameAlt + ", match in text: value " + match.Value + " , index " + match.Index);
                        StringBuilder formattedName = new StringBuilder(displayNameAlt);
                        formattedName[match.Index + 1] = ',';
                        displayNameAlt = formattedName.ToString();
                    }
                    Logger.Log("   formatted tags = " + displayNameAlt);
                }
                if (actionParams.Count > 11 && actionParams[11].Length > 0)
                {
                    aiID = actionParams[11];
                    aiID = aiID.Replace(":", "/");
                }

                bool generateInventory = true;
                string generateInvMaterials = "";
                int generateInvQuality = 0;
                if (actionParams.Count > 12)
                {
                    if (Util.decapitalizeString(actionParams[12]).Contains("true"))
                    {
                        List<string> itemData = Util.splitString(actionParams[12], '|');
                        if (itemData.Count > 1)
                        {
                            generateInvMaterials = itemData[1].Replace(":", "/");
                        }
                        if (itemData.Count > 2)
                        {
                            intRng invGrade = new intRng(0, 0);
                            if (invGrade.Parse(itemData[2]))
                            {
                                generateInvQuality = invGrade.ChooseFromRange();
                            }
                        }

                        Logger.Log("generate inventory param found in GenerateUnique; from actionParams[ 12 ] " + actionParams[12] + ", itemData.Count = " + itemData.Count + "; generateInvMaterials = " + generateInvMaterials + "; generateInvQuality = " + generateInvQuality);

                    }
                    else
                    {
                        generateInventory = false;
                    }
                }

                int currExp = 0;
                int bonusExp = 0;
                if (actionParams.Count > 13)
                {
                    int.TryParse(actionParams[13], out currExp);
                }
                if (actionParams.Count > 14)
                {
                    int.TryParse(actionParams[14], out bonusExp);
                }
                int statPos = -1;
                if (actionParams.Count > 15)
                {
                    int.TryParse(actionParams[15], out statPos);
                }
                bool randomizeGrowths = false;

                actionBridge.generateUnit(coordX, coordY, team, direction, species, level, classReq, alignmentReq, lookReq, aiID, generateInventory, generateInvMaterials, generateInvQuality, displayNameAlt, rosterNameAlt, randomizeGrowths, currExp, bonusExp, statPos);
            }
            else if (actionType == "SwitchRoster")
            {
                int newRoster = 0;
                // Unreadable text switches to roster 0.
                int.TryParse(actionParams[0], out newRoster);
                actionBridge.switchRoster(newRoster);
            }
            else if (actionType == "Recruit" || actionType == "RecruitChar")
            {
                // ':' in the file path becomes '/'. The roster defaults to 0 here but to -1 for
                // Dismiss.
                string filePath = actionParams[0].Replace(':', '/');
                int rosterWanted = 0;

                if (actionParams.Count > 1)
                {
                    int.TryParse(actionParams[1], out rosterWanted);
                }

                actionBridge.addToRoster(filePath, rosterWanted);
            }
            else if(actionType == "RecruitByName")
            {
                string unitName = actionParams[0];
                int rosterWanted = 0;

                if (actionParams.Count > 1)
                {
                    // Int32.Parse throws on non-numeric text instead of defaulting, as do the
                    // Dismiss and Transfer roster parameters below.
                    rosterWanted = System.Int32.Parse(actionParams[1]);
                }

                actionBridge.addToRosterByName(unitName, rosterWanted);
            }
            else if (actionType == "Dismiss" || actionType == "DismissChar")
            {
                // The roster defaults to -1 when it is not given.
                string filePath = actionParams[0].Replace(':', '/');
                int rosterWanted = -1;

                if (actionParams.Count > 1)
                {
                    rosterWanted = System.Int32.Parse(actionParams[1]);
                }

                actionBridge.removeFromRoster(filePath, rosterWanted);
            }
            else if (actionType == "DismissByName")
            {
                string unitName = actionParams[0];
                int rosterWanted = -1;

                if (actionParams.Count > 1)
                {
                    rosterWanted = System.Int32.Parse(actionParams[1]);
                }

                actionBridge.removeFromRosterByName(unitName, rosterWanted);
            }
            else if (actionType == "Transfer" || actionType == "TransferChar")
            {
                // Both rosters default to 0 and use Int32.Parse, so non-numeric text throws.
                string filePath = actionParams[0].Replace(':', '/');
                int originalRoster = 0;
                int destinationRoster = 0;

                if (actionParams.Count > 1)
                {
                    originalRoster = System.Int32.Parse(actionParams[1]);
                }
                if (actionParams.Count > 2)
                {
                    destinationRoster = System.Int32.Parse(actionParams[2]);
                }

                actionBridge.transferBetweenRosters(filePath, originalRoster, destinationRoster);
            }
            else if (actionType == "TransferReserveSupplies")
            {
                // The source and destination rosters default to 0 and are parsed with Int32.Parse.
                int originalRoster = 0;
                int destinationRoster = 0;

                if (actionParams.Count > 0)
                {
                    originalRoster = System.Int32.Parse(actionParams[0]);
                }
                if (actionParams.Count > 1)
                {
                    destinationRoster = System.Int32.Parse(actionParams[1]);
                }

                actionBridge.transferReserveSupplies(originalRoster, destinationRoster);
            }
            else if (actionType == "SaveChar")
            {
                actionBridge.markCharForSaving(actionParams[0]);
            }
            else if (actionType == "HomePage")
            {
                // Opens one of three web pages in the browser, picked by comparing
                // Util.getGameName with two known titles and falling back to a general page.
                if (Util.getGameName() == "Together in Battle")
                {
                    Application.OpenURL("https://studio.example/products/game-one/");
                }
                else if (Util.getGameName() == "Telepath Tactics Liberated")
                {
                    Application.OpenURL("http://game-two.example/");
                }
                else
                {
                    Application.OpenURL("https://studio.example");
                }
            }
            else if (actionType == "EmailSignUp")
            {
                actionBridge.showEmailSignUp();
            }
            else if (actionType == "AddTextOverlay")
            {
                // The fade time defaults to 0 and unreadable text also gives 0.
                string textToShow = actionParams[0];

                float fadeTime = 0.0f;

                if (actionParams.Count > 1)
                {
                    float.TryParse(actionParams[1], out fadeTime);
                }

                actionBridge.showTextOverlay(textToShow, fadeTime);
            }
            else if (actionType == "RemoveTextOverlay")
            {
                actionBridge.fadeTextOverlay();
            }
            else if (actionType == "EndTurn")
            {
                // The queue is cleared before the turn ends, so no action after EndTurn in this
                // batch runs.
                clearQueue();
                actionBridge.endTurnViaScript();
            }
            else if (actionType == "SetSeed")
            {
                // With no parameter, or unreadable text, the seed is 0.
                int newSeed = 0;

                if (actionParams.Count > 0)
                {
                    int.TryParse(actionParams[0], out newSeed);
                }

                Util.setSeed(newSeed);
            }
            else if (actionType == "LOG")
            {
                // Writes the first parameter to the log as is, after the expansion pass above.
                Logger.Log(actionParams[0]);
            }
            else
            {
                // An unrecognised type is only logged. The action is still removed below and
                // execution continues with the next one.
                Logger.Log("Error: " + actionType + " is not a recognized action type!");
            }

            Logger.Log("     finished executing action " + actionType + "--actionsQueue.Count now going from " + actionsQueue.Count + "...");

            // jump actions keep the first queue action in place rather than removing it
            if (actionsQueue.Count > 0)
            {
                // The Count check matters because ClearQueue, LoadConv, WaitForPostDialogue,
                // EndTurn or a runaway-timer break may have emptied the list during this action.
                if (!jumpingToNewBranch)
                {
                    // The finished action is removed only now. This is why interruptQueue and
                    // checkForMoreMoveUnitActions treat index 0 as the action still running.
                    actionsQueue.RemoveAt(0);
                }
            }

            // The drained state is judged after the removal, so the last action of a batch reports
            // true from the same call that runs it, and executeAll's loop stops without an extra
            // empty pass.
            if (actionsQueue.Count == 0)
            {
                emptiedQueue = true;
            }

            Logger.Log("     ...to " + actionsQueue.Count + "!");

            // While work remains, the elapsed time is checked against maxExecutionTime. Finishing
            // a batch resets the timer so the next batch starts with a full allowance.
            if (!emptiedQueue)
            {
                incrementExecutionTimer();
            }
            else
            {
                resetExecutionTimer();
            }

        }
        else
        {
            // An empty queue reports drained at once and also resets the timer.
            resetExecutionTimer();
            emptiedQueue = true;
        }

        return emptiedQueue;
    }
}
