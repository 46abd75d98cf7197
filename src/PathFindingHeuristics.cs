/*
 * Integer distance estimates between two positions for A*, chosen by enum value; each uses only x
 * and y and truncates their differences to int.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class PathFindingHeuristics {
    private static readonly double f = Math.Sqrt(2.0) - 1.0;
    private static readonly int D = 1;
    private static readonly int D2 = 2;

    public static Func<Vector3, Vector3, int> GetHeuristic(Enums.AStarHeuristics heuristic) {
        switch (heuristic) {
            case Enums.AStarHeuristics.Manhattan:
                return Manhattan;
            case Enums.AStarHeuristics.Greedy:
                return Greedy;
            case Enums.AStarHeuristics.DiagonalDistance:
                return DiagonalDistance;
            case Enums.AStarHeuristics.EuclideanDistance:
                return EuclideanDistance;
            case Enums.AStarHeuristics.Chebyshev:
                return Chebyshev;
            case Enums.AStarHeuristics.StrictManhattan:
                return StrictManhattan;
        }

        // Values not listed fall back to Manhattan.
        return Manhattan;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static int DiagonalDistance(Vector3 posA, Vector3 posB) {
        var dx = Abs((int)(posA.x - posB.x));
        var dy = Abs((int)(posA.y - posB.y));

        // With D = 1 and D2 = 2 the diagonal term is multiplied by 0, so this equals dx + dy: dx 3
        // and dy 1 give 4.
        return D * (dx + dy) + ((D2 - 2 * D) * (dx > dy ? dy : dx));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static int Greedy(Vector3 posA, Vector3 posB) {
        int dx = Abs((int)(posA.x - posB.x));
        int dy = Abs((int)(posA.y - posB.y));

        // f is about 0.414, so dx 3 and dy 1 give (int)3.41 = 3, which is then scaled by 1000.
        return Octile(dx, dy) * 1000;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static int Manhattan(Vector3 posA, Vector3 posB) {
        int dx = Abs((int)(posA.x - posB.x));
        int dy = Abs((int)(posA.y - posB.y));

        // Costs 14 per diagonal step and 10 per straight step: dx 3 and dy 1 give 14 + 20 = 34.
        return dx > dy ? 14 * dy + 10 * (dx - dy) : 14 * dx + 10 * (dy - dx);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static int EuclideanDistance(Vector3 posA, Vector3 posB) {
        int dx = Abs((int)(posA.x - posB.x));
        int dy = Abs((int)(posA.y - posB.y));

        // dx 3 and dy 4 give 5; the root is truncated, so dx 1 and dy 1 give 1.
        return D * (int)Math.Sqrt(dx * dx + dy * dy);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static int Chebyshev(Vector3 posA, Vector3 posB) {
        int dx = Abs((int)(posA.x - posB.x));
        int dy = Abs((int)(posA.y - posB.y));

        return dx > dy ? dx : dy;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static int StrictManhattan(Vector3 posA, Vector3 posB) {
        int dx = Abs((int)(posA.x - posB.x));
        int dy = Abs((int)(posA.y - posB.y));

        return D * (dx + dy);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static int Octile(int dx, int dy) {
        return dx >= dy ? (int)(f * dy + dx) : (int)(f * dx + dy);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static int Abs(int x) {
        // Branch-free absolute value: x >> 31 is 0 for non-negative x and -1 for negative x, so -5
        // becomes 4 + 1 = 5.
        return (x ^ (x >> 31)) - (x >> 31);
    }
}
