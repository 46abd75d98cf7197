/*
 * Stores a queue point's rotation and both sprite scales in fields that
 * QueuePointModel.SetObjectFromSerializer reads back. It then calls the interaction item base to
 * store the interaction points and the placement data.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[Serializable]
public class QueuePointModelSerializeable : InteractionItemSerializable
{
    public Vector3 queuePointRotation;
    public Vector2 queuePointLocalScale;
    public Vector2 directionArrowLocalScale;

    public void SetObjectForSerializer(QueuePointModel queuePoint)
    {
        queuePointRotation = queuePoint.queuePointRotation;
        queuePointLocalScale = queuePoint.queuePointLocalScale;
        directionArrowLocalScale = queuePoint.directionArrowLocalScale;

        base.SetObjectForSerializer(queuePoint);
    }
}
