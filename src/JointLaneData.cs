/*
 * Serializable pair of integers naming one lane by road and lane IDs.
 */
using UnityEngine;

[System.Serializable]
public class JointLaneData
{
	public int RoadID;
	public int LaneID;

	public JointLaneData(int InRoadID, int InLaneID)
	{
		RoadID = InRoadID;
		LaneID = InLaneID;
	}
}
