/*
 * Links a lower node and an upper node as each other's transition target, open in both directions,
 * and can undo that link on both nodes.
 */
using UnityEngine;
using Nodes;
using static Enums;

[System.Serializable]
public class TransitionPair
{
    /// <summary>
    /// Only stored here; the links set in the constructor use AllowedDirection.Both whatever this
    /// value is.
    /// </summary>
    public EscalatorDirection direction;
    public PersonNode transitionNodeLower;
    public PersonNode transitionNodeUpper;

    public TransitionPair(EscalatorDirection direction, PersonNode transitionNodeLower, PersonNode transitionNodeUpper, TransitionType transitionType, TransitionItemType transitionItemType)
    {
        this.direction = direction;

        this.transitionNodeLower = transitionNodeLower;
        this.transitionNodeLower.SetTransitionNode(transitionNodeUpper, transitionType, transitionItemType, AllowedDirection.Both);

        this.transitionNodeUpper = transitionNodeUpper;
        this.transitionNodeUpper.SetTransitionNode(transitionNodeLower, transitionType, transitionItemType, AllowedDirection.Both);
    }

    public void ResetTransitionNodes()
    {
        transitionNodeLower.ResetTransitionNode();
        transitionNodeUpper.ResetTransitionNode();
    }
}
