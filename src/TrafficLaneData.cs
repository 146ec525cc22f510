/*
 * Serializable record of one traffic lane: its start and end transforms, curve, joined lanes, road
 * ID, intersection-wait flags, and the AI vehicles on it with active and inactive counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TrafficLaneData
{
    public Transform StartLane;
    public Transform EndLane;
    public LaneBezierHandler Bezier;

    public int JointLaneCount;
    public List<JointLaneData> JointLanes = new List<JointLaneData>();
    public int RoadID;
    public bool WaitForClearIntersection;
    public bool DontWaitForThisLane;
    public List<AIVehicleLaneData> ActiveAIVehicles = new List<AIVehicleLaneData>();
    public int TotalActiveAIVehicles;
    public int TotalInactiveAIVehicles;
}
