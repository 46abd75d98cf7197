/*
 * Told when the tutorial finishes and when a branch completes, with the next branch.
 */
using UnityEngine;

public interface IObserverTutorial
{
    void NotifyTutorialCompleted();

    void NotifyBranchCompleted(TutorialController.TutorialBranch nextBranch);
}
