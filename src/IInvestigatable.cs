/*
 * Groups the transform, position, rotation, floor, reference, index and floor-visibility contracts
 * for objects that can be investigated, adding a name, area size, notification container size and
 * a call that starts the investigation state.
 */
using UnityEngine;

public interface IInvestigatable : ITransform, IPosition, IFloorPosition, IRotation, IReference, IMultipleFloorObject, IFloor, IMultipleFloorToggler, IIndexable, IShowOnFloor
{
    string ReferenceID { get; }

    byte[] ReferenceBytes { get; }

    Transform Transform { get; }

    string ObjectName { get; }

    Vector2 ObjectAreaSize { get; }

    Vector3 WorldNotificationContainerDimensions { get; }

    /// <summary>
    /// Returns a bool, so callers learn the outcome of entering the investigation state.
    /// </summary>
    bool InvokeInvestigationState();
}
