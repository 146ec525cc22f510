/*
 * Holds the serialized traffic data for one road and its lanes; IntersectionID defaults to -1.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
public class TrafficRoadData
{
    public GameObject RoadObj;
    public int LaneCount;
    public int IntersectionID = -1;
    public bool RoadClosed;

    public List<TrafficLaneData> Lanes = new List<TrafficLaneData>();
}
