/*
 * Lets a builder ask whether an object accepts a connection at a position.
 */
using UnityEngine;

public interface IBuilderConnectable
{
    bool CanConnectAt(Vector3 pos);
}
