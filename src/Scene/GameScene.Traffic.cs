using UnityEngine;

/// <summary>
/// The traffic of map 0: two loops of lanes (an outer one clockwise, an inner one the other way round) whose west side
/// runs 20-30 units east of the main spawn and the menu camera, clear of the jobs' places and routes; the traffic car
/// templates (a sedan with a car alarm and a van); and a barrier beside the road north of the spawn.
/// </summary>
public static partial class GameScene
{
    static partial void BuildTraffic()
    {
        // Every lane is near every place on the map, so the 175 cars asked for always find room (the loops hold 292).
        Traffic.SpawnRadius = 1500f;
        Traffic.BurntMaterial = new Material(Shader.Find("Standard")) { name = "Burnt" };
        var map = new MapTrafficData();
        Traffic.MapData.Add(map);
        TrafficLoop(map, "Outer", 20f, 480f, -290f, 90f, true);
        TrafficLoop(map, "Inner", 30f, 470f, -280f, 80f, false);
        map.RoadCount = map.RoadData.Count;

        var templates = Obj("TrafficTemplates", Traffic.gameObject, false);
        TrafficCar(templates, "TrafficSedan", new Vector3(1.8f, 1.6f, 4.4f), true);
        TrafficCar(templates, "TrafficVan", new Vector3(2f, 2f, 5f), false);

        // The barrier stands beside the road 25 units north of the main spawn; its arm lies across the road.
        var barrier = Make<BarrierHandler>("Barrier", Game.MapObjects[0]);
        barrier.transform.position = new Vector3(5f, 0f, 25f);
        barrier.BarrierArm = Obj("BarrierArm", barrier.gameObject).transform;
        barrier.BarrierArm.localPosition = new Vector3(0f, 1f, 0f);
        barrier.BarrierArm.localEulerAngles = new Vector3(-90f, 0f, 0f);
        barrier.BarrierMovementAudio = Make<AudioSource>("BarrierMovementAudio", barrier.gameObject);
        barrier.BarrierMovementAudio.clip = Clip("BarrierMovement", 0.75f);
    }

    // One road of four straight lanes round the rectangle x0..x1, z0..z1, each lane joined to the next.
    static void TrafficLoop(MapTrafficData map, string name, float x0, float x1, float z0, float z1, bool clockwise)
    {
        var corners = new[] { new Vector3(x0, 0f, z1), new Vector3(x1, 0f, z1), new Vector3(x1, 0f, z0), new Vector3(x0, 0f, z0) };
        if (!clockwise) System.Array.Reverse(corners);
        var road = new TrafficRoadData { RoadObj = Obj(name + "Road", Traffic.gameObject), LaneCount = 4 };
        int roadId = map.RoadData.Count;
        map.RoadData.Add(road);
        for (int i = 0; i < 4; i++)
        {
            Vector3 a = corners[i], b = corners[(i + 1) % 4];
            var bezier = Make<LaneBezierHandler>(name + "Lane" + i, road.RoadObj);
            bezier.Curve.Points = new[] { a, Vector3.Lerp(a, b, 1f / 3f), Vector3.Lerp(a, b, 2f / 3f), b };
            var lane = new TrafficLaneData { Bezier = bezier, RoadID = roadId, JointLaneCount = 1 };
            lane.JointLanes.Add(new JointLaneData(roadId, (i + 1) % 4));
            road.Lanes.Add(lane);
        }
    }

    // A traffic car template: kinematic body, one box collider tagged "AI", body renderer, horn and alarm on the root
    // (few objects a car: there are 175), the hazard lights beneath.
    static void TrafficCar(GameObject parent, string name, Vector3 size, bool alarm)
    {
        var car = Obj(name, parent, false);
        var refs = car.AddComponent<VehicleRefData>();
        refs.Rigidbody = car.AddComponent<Rigidbody>();
        refs.Rigidbody.isKinematic = true;
        var box = car.AddComponent<BoxCollider>();
        box.center = new Vector3(0f, 0.2f + size.y / 2f, 0f);
        box.size = size;
        car.tag = "AI";
        refs.ColliderObj = car;
        refs.CarHandlerScript = car.AddComponent<AICarHandler>();
        refs.CarHandlerScript.SelfRigidbody = refs.Rigidbody;
        car.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = name + " Paint" };
        refs.HazardLightsOn = Obj("HazardLightsOn", car, false).transform;
        refs.HazardLightsOff = Obj("HazardLightsOff", car).transform;
        refs.HornAudio = car.AddComponent<AudioSource>();
        refs.HornAudio.clip = Clip("Horn");
        Traffic.VehicleTemplates.Add(refs);
        if (!alarm) return;
        var carAlarm = car.AddComponent<CarAlarmOnCollision>();
        carAlarm.AlarmAudio = car.AddComponent<AudioSource>();
        carAlarm.AlarmAudio.clip = Clip("CarAlarm", 2f);
        carAlarm.AlarmAudio.loop = true;
        carAlarm.HazardsOn = refs.HazardLightsOn.gameObject;
        carAlarm.HazardsOff = refs.HazardLightsOff.gameObject;
    }
}
