using System.Collections.Generic;
using UnityEngine;

// Runs the traffic of the active map: cars are placed on lanes near the monitored transforms and
// move along their lanes' Beziers, passing on through the joints.
public class TrafficLaneManager : MonoBehaviour
{
    public static TrafficLaneManager Instance;

    // Why a car last stood still on its lane.
    public enum BlockageType { None, Vehicle }

    public List<MapTrafficData> MapData = new List<MapTrafficData>(); // One per map, by map id.
    public List<VehicleRefData> VehicleTemplates = new List<VehicleRefData>();
    public Material BurntMaterial;
    public float SpawnRadius = 500f; // Lanes whose middle is this near a monitored transform take traffic.
    public float CarSpacing = 10f; // The least distance between two cars on one lane.
    public float MinSpeed = 8f;
    public float MaxSpeed = 14f;

    private int ActiveMapID;
    private int NextVehicleID;
    private List<Transform> MonitoredTransforms = new List<Transform>();
    private List<VehicleTrafficData> Cars = new List<VehicleTrafficData>();

    public int TotalAIVehicles { get { return Cars.Count; } }

    void Awake()
    {
        Instance = (Instance == null) ? this : Instance;
    }

    public void AddMonitoredTransform(Transform T)
    {
        if (!MonitoredTransforms.Contains(T))
            MonitoredTransforms.Add(T);
    }

    public void RemoveMonitoredTransform(Transform T) { MonitoredTransforms.Remove(T); }

    public void ClearMonitoredTransforms() { MonitoredTransforms.Clear(); }

    // The cars drive the lanes of one map, so they go when the map changes.
    public void SetActiveMap(int MapID)
    {
        DespawnAllTraffic();
        ActiveMapID = MapID;
    }

    public List<VehicleTrafficData> GetCarData() { return Cars; }

    public void SpawnRandomTrafficVehicle()
    {
        TrafficLaneData Lane = null;
        float Progress = 0f;

        if (!FindPlace(ref Lane, ref Progress))
        {
            Debug.LogWarning("No free lane place near a monitored transform for a traffic car.");
            return;
        }

        VehicleRefData Car = Instantiate(VehicleTemplates[Random.Range(0, VehicleTemplates.Count)]);
        VehicleTrafficData Data = new VehicleTrafficData { CarHandler = Car.CarHandlerScript, LaneCar = new AIVehicleLaneData(NextVehicleID++, Progress, Random.Range(MinSpeed, MaxSpeed)) };
        EnterLane(Data, Lane);
        Cars.Add(Data);
        MoveCar(Data);
        Car.gameObject.SetActive(true);
    }

    public void DespawnAllTraffic()
    {
        foreach (VehicleTrafficData Car in Cars)
        {
            LeaveLane(Car);
            DestroyWrapper.DestroyObj(Car.CarHandler.gameObject);
        }

        Cars.Clear();
    }

    private void Update()
    {
        foreach (VehicleTrafficData Car in Cars)
        {
            // A wreck stays where it is and no longer holds up its lane.
            if (Car.CarHandler.Wrecked)
            {
                LeaveLane(Car);
                continue;
            }

            AIVehicleLaneData LaneCar = Car.LaneCar;
            float Length = Car.Lane.Bezier.Curve.GetLength(0, 10);
            float Step = LaneCar.VehicleSpeed * Time.deltaTime / Length;

            // A car waits rather than close within CarSpacing of the car ahead on its lane.
            bool Blocked = Car.Lane.ActiveAIVehicles.Exists(V => V.VehicleProgress > LaneCar.VehicleProgress && (V.VehicleProgress - LaneCar.VehicleProgress - Step) * Length < CarSpacing);
            LaneCar.LastBlockageReason = Blocked ? BlockageType.Vehicle : BlockageType.None;

            if (!Blocked)
                LaneCar.VehicleProgress += Step;

            if (LaneCar.VehicleProgress >= 1f)
                NextLane(Car);

            MoveCar(Car);
        }
    }

    // At its lane's end a car goes on through a random joint (every lane needs one); a joint lane
    // away from the monitored transforms sends it to a free place near them instead. It waits at
    // the end while the lane it would enter has a car within CarSpacing of its start.
    private void NextLane(VehicleTrafficData Car)
    {
        JointLaneData Joint = Car.Lane.JointLanes[Random.Range(0, Car.Lane.JointLanes.Count)];
        TrafficRoadData Road = MapData[ActiveMapID].RoadData[Joint.RoadID];
        TrafficLaneData Lane = Road.Lanes[Joint.LaneID];
        float Progress = 0f;

        if ((IsLaneNear(Road, Lane) || !FindPlace(ref Lane, ref Progress)) && !IsFree(Lane, 0f, Lane.Bezier.Curve.GetLength(0, 10)))
        {
            Car.LaneCar.VehicleProgress = 1f;
            Car.LaneCar.LastBlockageReason = BlockageType.Vehicle;
            return;
        }

        LeaveLane(Car);
        Car.LaneCar.VehicleProgress = Progress;
        EnterLane(Car, Lane);
    }

    // A free place is CarSpacing from every car on a random open lane near a monitored transform.
    private bool FindPlace(ref TrafficLaneData Lane, ref float Progress)
    {
        List<TrafficLaneData> NearLanes = new List<TrafficLaneData>();
        foreach (TrafficRoadData Road in MapData[ActiveMapID].RoadData)
            foreach (TrafficLaneData L in Road.Lanes)
                if (IsLaneNear(Road, L))
                    NearLanes.Add(L);

        int Offset = Random.Range(0, NearLanes.Count);
        for (int i = 0; i < NearLanes.Count; i++)
        {
            TrafficLaneData L = NearLanes[(i + Offset) % NearLanes.Count];
            float Length = L.Bezier.Curve.GetLength(0, 10);

            for (float Dist = 0f; Dist + CarSpacing <= Length; Dist += CarSpacing)
            {
                if (IsFree(L, Dist, Length))
                {
                    Lane = L;
                    Progress = Dist / Length;
                    return true;
                }
            }
        }

        return false;
    }

    private bool IsFree(TrafficLaneData Lane, float Dist, float Length)
    {
        return !Lane.ActiveAIVehicles.Exists(V => Mathf.Abs(V.VehicleProgress * Length - Dist) < CarSpacing - 0.01f);
    }

    private bool IsLaneNear(TrafficRoadData Road, TrafficLaneData Lane)
    {
        if (Road.RoadClosed)
            return false;

        Vector3 Middle = Lane.Bezier.Curve.GetPoint(0.5f);
        return MonitoredTransforms.Exists(T => Vector3.Distance(T.position, Middle) <= SpawnRadius);
    }

    private void EnterLane(VehicleTrafficData Car, TrafficLaneData Lane)
    {
        Car.Lane = Lane;
        Lane.ActiveAIVehicles.Add(Car.LaneCar);
        Lane.TotalActiveAIVehicles++;
    }

    private void LeaveLane(VehicleTrafficData Car)
    {
        if (Car.Lane.ActiveAIVehicles.Remove(Car.LaneCar))
            Car.Lane.TotalActiveAIVehicles--;
    }

    private void MoveCar(VehicleTrafficData Car)
    {
        Car.CarHandler.transform.position = Car.Lane.Bezier.Curve.GetPoint(Car.LaneCar.VehicleProgress);
        Car.CarHandler.transform.rotation = Car.Lane.Bezier.Curve.GetDirection(Car.LaneCar.VehicleProgress);
    }
}
