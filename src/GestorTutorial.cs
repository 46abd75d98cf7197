/*
 * Holds the data for one tutorial and its steps: header and start text, tips, the ordered steps,
 * media, a completion condition, and an optional coroutine and callback. Each step keeps its
 * sprites only when every one is non-null, so hasImages tells consumers whether stepSprites can be
 * used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[Serializable]
public class Tutorial
{
    public string headerText;
    public string startInstructionText;

    public string[] tipTexts;

    public TutorialStep[] tutorialSteps;

    public string[] videoPaths;
    public Sprite[] imagePaths;

    public TutorialController.CompletionCondition completeCondition;

    /// <summary>
    /// Optional callback, run by InvokeStepCompletionAction; it may stay null.
    /// </summary>
    public Action stepCompletionAction;

    public bool isCompleted;
    public bool isActive;
    public IEnumerator coroutine;

    /// <summary>
    /// Sprites come before video paths here, unlike the field order. isCompleted and isActive are
    /// not set and start false.
    /// </summary>
    public Tutorial(string headerText, string startInstructiontext, string[] tipTexts, TutorialStep[] tutorialSteps,
        Sprite[] imagePaths, string[] videoPaths, TutorialController.CompletionCondition completeCondition,
        IEnumerator coroutine = null, Action stepCompletionAction = null)
    {
        this.headerText = headerText;
        startInstructionText = startInstructiontext;
        this.tipTexts = tipTexts;
        this.tutorialSteps = tutorialSteps;
        this.videoPaths = videoPaths;
        this.imagePaths = imagePaths;
        this.completeCondition = completeCondition;
        this.stepCompletionAction = stepCompletionAction;

        this.coroutine = coroutine;
    }

    public void InvokeStepCompletionAction()
    {
        // Does nothing when no callback was given.
        stepCompletionAction?.Invoke();
    }
}

public class TutorialStep
{
    public string instructionText;
    public TutorialController.CompletionCondition stepCompleteCondition;
    public bool hasImages;
    public Sprite[] stepSprites;

    public TutorialStep(string instructionText, TutorialController.CompletionCondition stepCompleteCondition)
    {
        this.instructionText = instructionText;
        this.stepCompleteCondition = stepCompleteCondition;
        hasImages = false; // Default to no sprites
    }

    public TutorialStep(string instructionText, TutorialController.CompletionCondition stepCompleteCondition,
        Sprite[] sprites)
    {
        this.instructionText = instructionText;
        this.stepCompleteCondition = stepCompleteCondition;
        hasImages = true;
        // One null entry rejects the whole array: with three sprites and the second null,
        // hasImages ends false and stepSprites stays null.
        foreach (var sprite in sprites)
            if (sprite == null)
            {
                hasImages = false;
                break;
            }

        // An empty array passes the check, giving hasImages true with zero sprites.
        if (hasImages) stepSprites = sprites;
    }
}
