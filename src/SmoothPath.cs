/**************************************************
* Class: SmoothPath
* Purpose: smooths out the path of a node
*
* Variables:
*	lookPoints		- the look positions
*	turnBoundaries	- the boundaries for the turns
*	finishLineIndex	- the finish line index
*	slowDownIndex	- the slow down index
*	nodes			- the nodes
**************************************************/

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds turn boundary lines and a slow-down point for a waypoint path that vehicles follow.
/// </summary>
public class SmoothPath<T> where T : Nodes.Node
{
	public Vector2[] lookPoints;
	public Line[] turnBoundaries;
	public int finishLineIndex;
	public int slowDownIndex;
	public T[] nodes;

	public SmoothPath(T[] waypoints, Vector2 startPos, float turnDst, float stoppingDst)
	{
		// Only this constructor keeps the nodes. The other two leave nodes null.
		nodes = waypoints;
		lookPoints = Utils.ConvertNodesToVectors2<T>(waypoints);

		Initialize(startPos, turnDst, stoppingDst);
	}

	public SmoothPath(Vector2[] waypoints, Vector2 startPos, float turnDst, float stoppingDst)
	{
		lookPoints = waypoints;

		Initialize(startPos, turnDst, stoppingDst);
	}

	public SmoothPath(List<Vector2> waypoints, Vector2 startPos, float turnDst, float stoppingDst)
	{
		lookPoints = waypoints.ToArray();

		Initialize(startPos, turnDst, stoppingDst);
	}

	private void Initialize(Vector2 startPos, float turnDst, float stoppingDst)
	{
		//Setup the size for the turn boundaries
		turnBoundaries = new Line[lookPoints.Length];
		// With no waypoints this becomes -1 and no boundaries are built.
		finishLineIndex = turnBoundaries.Length - 1;

		Vector2 prevPoint = startPos;
		for (int i = 0; i < lookPoints.Length; i++)
		{
			Vector2 currPoint = lookPoints[i];
			Vector2 dirToCurrPoint = (currPoint - prevPoint).normalized;
			// Each boundary sits turnDst before its point, so the turn starts early. The last one
			// sits on the final point, so it acts as the finish line.
			Vector2 turnBoundaryPoint = (i == finishLineIndex) ? currPoint : currPoint - dirToCurrPoint * turnDst;

			turnBoundaries[i] = new Line(turnBoundaryPoint, prevPoint - dirToCurrPoint * turnDst);
			prevPoint = turnBoundaryPoint;
		}

		float dstFromEndPos = 0;
		// Distance is summed backwards from the end. With 5 points 1 apart and stoppingDst 2.5,
		// the sum first exceeds 2.5 at i = 2. If it never does, slowDownIndex stays 0.
		for (int i = lookPoints.Length - 1; i > 0; i--)
		{
			dstFromEndPos += Utils.GetDistance(lookPoints[i], lookPoints[i - 1]);

			if (dstFromEndPos > stoppingDst)
			{
				slowDownIndex = i;
				break;
			}
		}
	}
}
