/*
 * Builds and stores a patrol route as an ordered list of positions for one agent type, with its
 * generation time kept as both a DateTime and a string. Points can be added while the route is not
 * a closed loop and has fewer than 50 points; the loop closes when the last point equals the
 * first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class Patrol
{
    public Enums.JobTaskType agentType;
    public List<Vector3> route;
    public string jobTaskGenerationDateTimeString = "";

    public DateTime JobTaskGenerationTime
    {
        get
        {
            // A default DateTime counts as unset, so the getter parses the stored string and
            // caches the result; the setter updates both forms.
            if (this.jobTaskGenerationTime == default(DateTime))
                this.jobTaskGenerationTime = Utils.GetDateTimeFromString(this.jobTaskGenerationDateTimeString);

            return this.jobTaskGenerationTime;
        }
        set
        {
            jobTaskGenerationTime = value;
            jobTaskGenerationDateTimeString = Utils.GetStringFromDateTime(jobTaskGenerationTime);
        }
    }
    public DateTime jobTaskGenerationTime;

    public Patrol(Enums.JobTaskType agentType)
    {
        this.agentType = agentType;
        this.route = new List<Vector3>();
    }

    public void AddPositionToRoute(Vector3 position)
    {
        this.route.Add(position);
    }
    
    public bool DoesRouteContainPosition(Vector3 position)
    {
        return this.route.Contains(position);
    }

    public void RemoveLastPositionFromRoute()
    {
        // An empty route makes RemoveAt throw; CanRemoveFromRoute reports whether removal is
        // possible.
        this.route.RemoveAt((this.route.Count - 1));
    }

    public bool CanAddToRoute => !RouteLoopClosed && !RouteMaxLengthReached;

    public void OverrideRoute(List<Vector3> route)
    {
        // Keeps the passed list itself, not a copy, and GetFullRoute likewise returns that live
        // list.
        this.route = route;
    }
    
    public List<Vector3> GetFullRoute()
    {
        return this.route;
    }
    public Vector3[] GetFullRouteArray()
    {
        return this.route.ToArray();
    }

    public bool CanRemoveFromRoute => this.route.Count > 0;

    public bool RouteMaxLengthReached => this.route.Count >= 50;

    /// <summary>
    /// Needs at least two points, so a one-point route, whose start equals its end, is not a loop.
    /// </summary>
    public bool RouteLoopClosed => this.route.Count > 1 && this.route[0] == this.route[this.route.Count - 1];

    public Vector3 RouteStart => this.route.Count > 0 ? this.route[0] : Vector3.zero;

    public Vector3 RouteEnd => this.route.Count > 0 ? this.route[this.route.Count - 1] : Vector3.zero;

    public int RouteLength => this.route.Count;

    public Enums.GenericZoneType GetRouteStartGenericZoneType()
    {
        // An empty route, or a start position with no person node, falls back to GlobalZone.
        if (this.RouteLength > 0)
        {
            Nodes.PersonNode personNode = SingletonNonDestroy<GridController>.Instance.GetPersonNodeFromPosition(this.route[0]);
            if (personNode == null)
            { 
                return Enums.GenericZoneType.GlobalZone; 
            }
            return personNode.GenericZoneType;
        }
        return Enums.GenericZoneType.GlobalZone;
    }
}
