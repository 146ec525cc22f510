/*
 * Serializable container holding a road count beside a list of per-road traffic data.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class MapTrafficData
{

    public int RoadCount = 0;

    public List<TrafficRoadData> RoadData = new List<TrafficRoadData>();

}
