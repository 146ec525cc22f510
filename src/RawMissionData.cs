/*
 * Serializable description of one police mission: text, type, id and icon sprite name.
 */
using System;

using UnityEngine;

[Serializable]
public class RawMissionData
{
    public string MissionDescription;
    public PoliceMissionManager.MissionTypes MissionType;
    public int MissionId;
    public string MissionIcon = "Police Badge-100";
}
