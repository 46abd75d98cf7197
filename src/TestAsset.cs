/*
 * A serializable data record pairing move data with a colour and an index.
 */
using System;
using UnityEngine;

[Serializable]
public class TestAsset
{
    public MoveData moveData;
    public Vector4 color;
    public int index;
}
