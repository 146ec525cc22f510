using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using BT = ButtonHandler.ButtonType;
using MT = PoliceMissionManager.MissionTypes;

/// <summary>
/// The police jobs: the mission UI (prompt, timer, arrow, brief, counters, tutorials), one job of each type with its
/// points, waves and spawns, and the templates the jobs clone (enemy, hostage, enemy vehicle, tracer, the chase car,
/// the chase bike and the escorted car). The jobs lie on the ground round the main spawn: west of the traffic's loops,
/// or inside them.
/// </summary>
public static partial class GameScene
{
    static int MisSeed;

    static partial void BuildMissions()
    {
        var pm = Missions;
        MisSeed = 0;
        var ingame = Screens[ScreenManager.ScreenType.Ingame];
        pm.AISpeed = 2f;
        pm.LineOfSightLayerMask = LayerMask.GetMask("Default", "Player", "WalkingPlayer", "EnemyVehicle", "Terrain");

        // The mission UI
        pm.MissionPromptContainer = Obj("MissionPrompt", ingame, false);
        pm.MissionPromptLabel = Label("MissionPromptLabel", pm.MissionPromptContainer);
        pm.MissionPromptIcon = Make<UISprite>("MissionPromptIcon", pm.MissionPromptContainer);
        Button(BT.AcceptMission, pm.MissionPromptContainer);
        Button(BT.DeclineMission, pm.MissionPromptContainer);
        pm.MissionTimeContainer = Obj("MissionTime", ingame, false);
        pm.MissionTimeRemainingLabel = Label("MissionTimeLabel", pm.MissionTimeContainer);
        pm.MissionTimeRemainingInner = MisBar("MissionTimeBar", pm.MissionTimeContainer);
        pm.MissionSuspectStatusContainer = Obj("MissionSuspectStatus", ingame, false);
        pm.MissionSuspectStatusTitleLabel = Label("SuspectTitle", pm.MissionSuspectStatusContainer);
        pm.MissionSuspectStatusValueLabel = Label("SuspectValue", pm.MissionSuspectStatusContainer);
        pm.MissionSuspectStatusInner = MisBar("SuspectBar", pm.MissionSuspectStatusContainer);
        pm.MissionArrowContainer = Obj("MissionArrow", ingame, false);
        pm.MissionArrowTransform = Make<UISprite>("Arrow", pm.MissionArrowContainer).transform;
        pm.MissionDistanceLabel = Label("MissionDistance", pm.MissionArrowContainer);
        pm.MissionBriefContainer = Obj("MissionBrief", ingame, false);
        pm.MissionBriefLabel = Label("MissionBriefLabel", pm.MissionBriefContainer);
        pm.MissionRemainingStats = Obj("MissionRemainingStats", ingame, false);
        pm.MissionRemainingStatsEnemyLabel = Label("EnemiesLeft", pm.MissionRemainingStats);
        pm.MissionRemainingStatsHostagesLabel = Label("HostagesLeft", pm.MissionRemainingStats);
        Enemies.EnemyHPBarInner = MisBar("EnemyHPBar", ingame);
        var debugInfo = Obj("DebugMissionInfo", ingame, false);
        Game.DebugButtons.Add(debugInfo);
        pm.DebugMissionInfoLabel = Label("DebugMissionInfoLabel", debugInfo);

        // Tutorials 0 to 9, the same hints for touch and for a controller
        pm.TutorialContainer = Obj("Tutorials", ingame);
        var hints = new[] { "A job on the radio: accept or decline it", "Get out of the car", "Pick a better weapon", "Get back in your car",
            "Job failed: get back in your car", "Choose a weapon", "Your car is wrecked: pick another", "Your car is wrecked: pick another",
            "Take out your handcuffs", "Choose the handcuffs" };
        foreach (var list in new[] { pm.TutorialsTouch, pm.TutorialsController })
            for (int i = 0; i < hints.Length; i++)
            {
                var hint = Obj("Tutorial" + i, pm.TutorialContainer, false);
                Label("TutorialLabel", hint, hints[i]);
                list.Add(hint);
            }

        // The templates, kept asleep under an inactive parent: their clones wake
        var templates = Obj("MissionTemplates", Root, false);
        var clips = new RuntimeAnimatorController
        {
            animationClips = ("walk_right crouch_right walk_left crouch_left walk_01 walk_03 crouch_walk_01 crouch_walk_02 walk_back crouch_back " +
                "run_02 run_03 run_back run_right run_left jump_loop change_weapon reload_rifle sit_down hit_01 hit_02 hit_03 death_01 death_02 death_03 " +
                "firing_01_standing firing_02_standing firing_03_standing firing_01_squat firing_02_squat firing_03_squat prone_firing_01 prone_firing_02 " +
                "prone_firing_03 firing_pistol_01 firing_pistol_02").Split(' ').Select(n => new AnimationClip { name = n }).ToArray()
        };
        // The clips last a second, the reload two
        clips.animationClips.First(c => c.name == "reload_rifle").length = 2f;
        var enemy = MisCharacter("EnemyTemplate", templates, "Soldier", "Enemy", 1.8f);
        enemy.gameObject.AddComponent<Animator>().runtimeAnimatorController = clips;
        foreach (var part in new[] { "Pistol", "AK47", "MP5" }) enemy.PartList.Weapon.Add(Obj(part, enemy.gameObject));
        for (int i = 0; i < 2; i++)
        {
            enemy.PartList.Body.Add(Obj("Body" + i, enemy.gameObject));
            enemy.PartList.Head.Add(Obj("Head" + i, enemy.gameObject));
        }
        // 12 health: two pistol shots (or a headshot) leave a gunman weak enough to cuff
        enemy.Data.TotalHealth = enemy.Data.RemainingHealth = 12;
        Enemies.EnemyTemplate = enemy.gameObject;
        Enemies.HostageTemplate = MisCharacter("HostageTemplate", templates, "Hostage", "Enemy", 1.8f).gameObject;
        Enemies.VehicleTemplate = MisCharacter("EnemyVehicleTemplate", templates, "Untagged", "EnemyVehicle", 1.5f).gameObject;
        var tracer = Obj("Tracer", templates);
        tracer.AddComponent<LineRenderer>();
        tracer.AddComponent<SelfDestruct>().LiveTime = 0.1f;
        Enemies.TracerPrefab = tracer;

        // The handcuffs (RefId 3): the weapon without damage that arrests. The gunmen see the player on foot by his tag.
        Weapon(Game.Player.CameraTransform.gameObject, "Handcuffs", 0, 0, 3f, 0, 0, 0.5f, "", false);
        Game.Player.tag = "Player";

        // The shootouts: drive to the first point, then clear each wave there
        var jobs = Obj("MissionPoints");
        pm.MissionData.Add(new MissionEventData
        {
            DriveToMissionMessage = "Drive to the warehouse shootout!",
            WaveData = { MisWave(jobs, -60, 60, "Take down the gunmen!"), MisWave(jobs, -60, 60, "More gunmen are coming!") },
            EnemySpawnData = { MisSpawn(0, -75, 85, -64, 72, MisPoint(jobs, -62, 70)), MisSpawn(0, -45, 85, -56, 74), MisSpawn(1, -60, 95, -60, 78) },
        });
        pm.MissionData.Add(new MissionEventData
        {
            DriveToMissionMessage = "Drive to the bank robbery!",
            WaveData = { MisWave(jobs, 120, -60, "Free the hostages, take down the robbers!") },
            EnemySpawnData = { MisSpawn(0, 135, -45, 124, -52), MisSpawn(0, 135, -75, 125, -66, MisPoint(jobs, 122, -64)),
                MisSpawn(0, 130, -56, 131, -56, null, true), MisSpawn(0, 130, -64, 131, -64, null, true), MisSpawn(0, 150, -60, 134, -60, null, false, true) },
        });

        // The chases: the suspect drives a loop until stopped
        var bike = MisCar("ChaseBikeTemplate", templates, -100, 30, 0, "AIBike", false, 30f, -100, 150, -140, 250, -40, 270, -60, 150);
        var rider = MisBox("Rider", bike.gameObject, new Vector3(0f, 1.7f, 0f), new Vector3(0.6f, 0.8f, 0.6f), "AIBikeRider", "EnemyVehicle");
        var bikeAnimation = bike.gameObject.AddComponent<AIBikeAnimation>();
        bikeAnimation.BikeScript = bike;
        bikeAnimation.Rider = rider.gameObject;
        pm.ChaseMissionData.Add(new ChaseMissionEventData { AIVehicleTemplate = bike.gameObject, MissionMessages = new List<string> { "Stop the speeding biker!", "Arrest the rider: use your handcuffs!" } });
        var car = MisCar("ChaseCarTemplate", templates, 60, 30, 90, "PlayerWontFallOff", true, 35f, 150, 30, 150, -120, 250, -120, 250, 30);
        pm.ChaseMissionData.Add(new ChaseMissionEventData { AIVehicleTemplate = car.gameObject, MissionMessages = new List<string> { "Stop the stolen car!" } });

        // The escort: reach the van west of the spawn, it drives north; it stops near each wave until the wave is down
        var escort = MisCar("EscortCarTemplate", templates, -110, -20, 0, "PlayerEasierFallOff", true, 25f, -110, 80, -110, 170, -50, 260);
        escort.IsWantedPathTypeAI = true;
        pm.EscortMissionData.Add(new EscortMissionEventData
        {
            AIVehicleTemplate = escort.gameObject,
            MissionMessages = new List<string> { "Drive to the prison van", "Follow the van and keep it safe" },
            WaveData = { MisWave(jobs, -110, 130, "Ambush! Take down the gunmen!"), MisWave(jobs, -80, 215, "Another ambush!") },
            EnemySpawnData = { MisSpawn(0, -130, 150, -122, 140), MisSpawn(0, -90, 150, -98, 142), MisSpawn(1, -60, 230, -70, 222) },
        });

        // MissionInfo: one entry per job, as long as the three lists together; entry 2 is the starter job
        foreach (var (type, id, text) in new[] { (MT.CarChase_Car, 1, "A stolen car is speeding through town.\\nStop it!"),
            (MT.Escort_Car, 0, "A prison van needs an escort."), (MT.Shootout_NoHostages, 0, "Shots fired at the warehouse!"),
            (MT.CarChase_Bike, 0, "A biker is fleeing the police."), (MT.Shootout_Hostages, 1, "Bank robbery with hostages!") })
            pm.MissionInfo.Add(new RawMissionData { MissionType = type, MissionId = id, MissionDescription = text });
    }

    // A bar's inner sprite, anchored to its background so its width follows the fraction set on the right anchor.
    static UISprite MisBar(string name, GameObject parent)
    {
        var back = Make<UIWidget>(name, parent);
        var inner = Make<UISprite>(name + "Inner", back.gameObject);
        inner.SetAnchor(back.gameObject, 0f, 0f, 1f, 1f);
        return inner;
    }

    static Transform MisPoint(GameObject parent, float x, float z)
    {
        var point = Obj("Point", parent).transform;
        point.position = new Vector3(x, 0f, z);
        return point;
    }

    static MissionWaveData MisWave(GameObject parent, float x, float z, string message)
    {
        return new MissionWaveData { GPSTransform = MisPoint(parent, x, z), MissionMessage = message };
    }

    // One spawn: it appears at (x0, z0) and walks (or drives) a straight Bezier to its post at (x1, z1).
    static MissionEnemySpawnData MisSpawn(int wave, float x0, float z0, float x1, float z1, Transform hide = null, bool hostage = false, bool vehicle = false)
    {
        Vector3 from = new Vector3(x0, 0f, z0), to = new Vector3(x1, 0f, z1);
        var spawn = new MissionEnemySpawnData { WaveId = wave, HidePos = hide, IsHostage = hostage, IsVehicle = vehicle, EnemySeed = ++MisSeed, EnemyHeadSeed = MisSeed * 7 };
        spawn.Bezier.Points = new[] { from, Vector3.Lerp(from, to, 0.33f), Vector3.Lerp(from, to, 0.67f), to };
        return spawn;
    }

    static BoxCollider MisBox(string name, GameObject parent, Vector3 center, Vector3 size, string tag, string layer)
    {
        var box = Make<BoxCollider>(name, parent);
        box.transform.localPosition = center;
        box.size = size;
        box.tag = tag;
        box.gameObject.layer = LayerMask.NameToLayer(layer);
        return box;
    }

    // A character (or an enemy vehicle): kinematic body, body and head colliders, muzzle flashes.
    static EnemyCharacterHandler MisCharacter(string name, GameObject parent, string tag, string layer, float height)
    {
        var handler = Make<EnemyCharacterHandler>(name, parent);
        var go = handler.gameObject;
        go.AddComponent<Rigidbody>().useGravity = false;
        handler.EnemyLayer = layer;
        handler.EnemyRagdollLayer = layer == "Enemy" ? "EnemyRagdoll" : layer;
        handler.RagdollRigidbodies = new Rigidbody[0];
        MisBox("BodyCollider", go, new Vector3(0f, height * 0.42f, 0f), new Vector3(0.6f, height * 0.84f, 0.6f), tag, layer);
        MisBox("Bip01_Head", go, new Vector3(0f, height * 0.92f, 0f), new Vector3(0.3f, height * 0.16f, 0.3f), tag, layer);
        var chest = Obj("Bip01_Spine2", go);
        chest.AddComponent<Rigidbody>().isKinematic = true;
        chest.AddComponent<CharacterJoint>();
        chest.AddComponent<AutoConnectJoint>();
        handler.NormalMuzzleFlash = MisFlash("MuzzleFlash", go);
        handler.MiniMuzzleFlash = MisFlash("MiniMuzzleFlash", go);
        return handler;
    }

    static MuzzleFlash MisFlash(string name, GameObject parent)
    {
        var flash = Obj(name, parent);
        flash.transform.localPosition = new Vector3(0.2f, 1.3f, 0.5f);
        flash.AddComponent<MeshRenderer>().enabled = false;
        return flash.AddComponent<MuzzleFlash>();
    }

    // An AI car (or bike) at (x, z) heading yaw, with wheels on the ground and its route of world points (x, z pairs).
    static AINavAgent MisCar(string name, GameObject parent, float x, float z, float yaw, string tag, bool fourWheels, float topSpeed, params float[] route)
    {
        var go = Obj(name, parent);
        go.transform.position = new Vector3(x, 0f, z);
        go.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
        go.layer = LayerMask.NameToLayer("EnemyVehicle");
        var body = go.AddComponent<Rigidbody>();
        body.mass = 1500f;
        body.constraints = RigidbodyConstraints.FreezeRotationZ;
        var agent = go.AddComponent<AINavAgent>();
        agent.SelfRigidbody = body;
        agent.RayHitLayers = LayerMask.GetMask("Player");
        agent.ForwardStiffness = agent.SidewaysStuffness = 1f;
        agent.LowMaxSpeed = topSpeed * 0.5f;
        agent.HighMaxSpeed = topSpeed;
        for (int i = 0; i < route.Length; i += 2) agent.GeneratedPaths.Add(new Vector3(route[i], 0f, route[i + 1]));
        float width = fourWheels ? 0.8f : 0f;
        MisBox("BodyCollider", go, new Vector3(0f, 1f, 0f), new Vector3(fourWheels ? 1.8f : 0.6f, 1f, fourWheels ? 4.2f : 2f), tag, "EnemyVehicle");
        var wheels = new List<WheelCollider>();
        var meshes = new List<Transform>();
        foreach (float wx in fourWheels ? new[] { -width, width } : new[] { 0f })
            foreach (float wz in new[] { 1.4f, -1.4f })
            {
                var wheel = Make<WheelCollider>("Wheel", go);
                wheel.transform.localPosition = new Vector3(wx, 0.5f, fourWheels ? wz : wz * 0.6f);
                wheel.radius = 0.4f;
                wheels.Add(wheel);
                meshes.Add(Obj("WheelMesh", go).transform);
            }
        agent.FrontWheels = wheels.Where((w, i) => i % 2 == 0).ToArray();
        agent.RearWheels = wheels.Where((w, i) => i % 2 == 1).ToArray();
        agent.WheelTransforms = meshes.ToArray();
        // A bike has no AICarAnimation: its AIBikeAnimation crashes it
        if (fourWheels) go.AddComponent<AICarAnimation>().SelfVehicle = go.transform;
        return agent;
    }
}
