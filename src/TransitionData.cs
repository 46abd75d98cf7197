/*
 * Plain data for one transition: its node, whether it is active, allowed direction and kinds.
 */
using Nodes;
using UnityEngine;
using static Enums;

public class TransitionData
{
    public bool isActivated;
    public PersonNode transitionNode;
    public AllowedDirection allowedDirection;
    public TransitionType transitionType;
    public TransitionItemType transitionItemType;
}
