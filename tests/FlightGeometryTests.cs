/*
 * Checks the Utils geometry helpers: the three CreateMatrix overloads have to agree with Unity's
 * scale-then-rotate order, and the 2D distance has to ignore z.
 */
using System;
using UnityEngine;
using Xunit;

public class FlightGeometryTests : IDisposable
{
    public FlightGeometryTests() { EngineLoop.Reset(); }

    public void Dispose() { EngineLoop.Reset(); }

    [Fact]
    public void CreateMatrixScalesBeforeRotatingLikeTRS()
    {
        Vector3 position = new Vector3(5f, -2f, 1f);
        Quaternion rotation = Quaternion.Euler(0f, 0f, 90f);
        Vector3 scale = new Vector3(2f, 1f, 1f);

        Utils.CreateMatrix(position, rotation, scale, out Matrix4x4 byValue);
        Utils.CreateMatrix(ref position, ref rotation, ref scale, out Matrix4x4 byRef);
        Utils.CreateMatrix(new Unity.Mathematics.int2(5, -2), rotation, scale, out Matrix4x4 flat);

        // The x axis is stretched to 2 and then turned onto y.
        Vector3 tip = byValue.MultiplyPoint(new Vector3(1f, 0f, 0f));
        // Worked example: (1,0,0) is scaled to (2,0,0), turned 90° about z to (0,2,0), then moved
        // by (5,-2,1), which gives (5,0,1).
        Assert.Equal(5f, tip.x, 4);
        Assert.Equal(0f, tip.y, 4);
        Assert.Equal(byValue, byRef);
        // The int2 overload has no z, so its translation z (m23) stays 0.
        Assert.Equal(0f, flat.m23);
        Assert.Equal(byValue.GetColumn(0), flat.GetColumn(0));
    }

    [Fact]
    public void Distance2DIgnoresHeight()
    {
        // The xy differences are 3 and 4, so the distance is 5. The z difference of 9 is dropped.
        Assert.Equal(5f, Utils.GetDistance2D(new Vector3(0f, 0f, 7f), new Vector3(3f, 4f, -2f)), 4);
    }
}
