/// <summary>
/// Holds read-write data describing a transition between floors.
/// </summary>
public interface IFloorTransition
{
    FloorTransitionData TransitionData { get; set; }
}
