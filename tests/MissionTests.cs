using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using MT = PoliceMissionManager.MissionTypes;

public class MissionTests
{
    readonly ITestOutputHelper Out;
    public MissionTests(ITestOutputHelper o) { Out = o; }

    static Transform CarT { get { return VehicleManager.Instance.GetActiveVehicle().Container.transform; } }
    static void Car(Vector3 p, float yaw = 0) { CarT.position = p; CarT.rotation = Quaternion.Euler(0, yaw, 0); VehicleManager.Instance.GetActiveVehicle().SelfRigidbody.velocity = Vector3.zero; }

    static GameHost Job(MT type)
    {
        var host = TestGame.Fresh();
        host.Run("tap StartGameMap2", "wait 4", "tap SelectJoystickControls", "wait 1");
        var a = SaveDataManager.Instance.PlayerAnalytics;
        a.ForceStarterMission = false; a.DebugMode = true;
        for (int i = 0; i < 5; i++) a.MissionTypesPlayed[i] = i != (int)type;
        GameManager.Instance.OnDebugModeChanged();
        host.Run("tap DebugPromptMission", "wait 1");
        return host;
    }

    static void Aim(EnemyCharacterHandler e, float up = 1.0f)
    {
        var p = PlayerHandler.Instance.transform;
        p.rotation = Quaternion.LookRotation(e.transform.position + Vector3.up * up - PlayerHandler.Instance.GetCameraPosition());
    }

    [Fact]
    public void ExploreFoot()
    {
        var host = Job(MT.Shootout_NoHostages);
        host.Run("tap AcceptMission", "wait 1");
        Car(new Vector3(-58, 0, 50));
        Out.WriteLine(host.Run("wait 9", "tap ExitVehicle", "wait 1", "show"));
        var pm = PoliceMissionManager.Instance;
        for (int s = 0; s < 30; s++)
        {
            var list = EnemyCharacterManager.Instance.CurrentActiveEnemies.Select(g => g.GetComponent<EnemyCharacterHandler>()).Where(e => e.gameObject.activeSelf && e.Data.IsAlive).ToList();
            host.Run("wait 1");
            var line = $"t={s} job={pm.JobState} wave={pm.ActiveWaveId} hp={FuelManager.Instance.RemainingHealth:F2} cash={PlayerManager.Instance.GetPlayerCash()} ammo={PlayerManager.Instance.Weapons[0].RemainingAmmoCount} cam={CameraManager.Instance.MainCamera.transform.position} p={PlayerHandler.Instance.GetPosition()}";
            foreach (var e in EnemyCharacterManager.Instance.CurrentActiveEnemies)
            {
                var d = e.GetComponent<EnemyCharacterHandler>().Data;
                line += $"[{e.activeSelf} {e.transform.position.x:F0},{e.transform.position.z:F0} hp{d.RemainingHealth} al{d.IsAlive} los{d.TimeSinceLineOfSightTarget:F1} a{d.AmmoRemaining}] ";
            }
            Out.WriteLine(line);
        }
        Out.WriteLine(host.Run("show"));
    }

    [Fact]
    public void ExploreReload()
    {
        var host = Job(MT.Shootout_NoHostages);
        host.Run("tap AcceptMission", "wait 1");
        Car(new Vector3(-58, 0, 50));
        host.Run("wait 9", "tap ExitVehicle", "wait 1");
        FuelManager.Instance.MaxHealthFreeplay = 100000; GameManager.Instance.UseAimAssist = false;
        Out.WriteLine(host.Run("show"));
        var e = EnemyCharacterManager.Instance.CurrentActiveEnemies[0].GetComponent<EnemyCharacterHandler>();
        for (int i = 0; i < 3000 && !e.Data.IsReloading; i++) host.Run("wait 0.02");
        Out.WriteLine($"reloading={e.Data.IsReloading} ammo={e.Data.AmmoRemaining}");
        Aim(e);
        host.Run("wait 0.02");
        var cam = CameraManager.Instance.MainCamera.transform;
        if (Physics.Raycast(cam.position, cam.forward, out RaycastHit h, 250, PlayerManager.Instance.BulletHitLayers)) Out.WriteLine($"hit {h.collider.name} {h.collider.tag} {h.point} {h.collider.transform.position}");
        Out.WriteLine($"before: rl={e.Data.IsReloading} ids={e.AnimationIdPlaying[0]},{e.AnimationIdPlaying[1]} tags={e.AnimationTagPlaying[1]} xf={e.IsLayerCrossFading[1]}");
        host.Run("hold WeaponAttack");
        for (int f = 0; f < 12; f++) { host.Run("wait 0.0166"); Out.WriteLine($"f{f}: hp={e.Data.RemainingHealth} rl={e.Data.IsReloading} ids={e.AnimationIdPlaying[0]},{e.AnimationIdPlaying[1]} tags={e.AnimationTagPlaying[1]} xf={e.IsLayerCrossFading[1]}"); }
        host.Run("release WeaponAttack");
        Out.WriteLine($"hp={e.Data.RemainingHealth} reloading={e.Data.IsReloading} pammo={PlayerManager.Instance.Weapons[0].RemainingAmmoCount} fwd={CameraManager.Instance.MainCamera.transform.forward} cam={CameraManager.Instance.MainCamera.transform.position} e={e.transform.position} crouch={e.Data.IsCrouched} layer={e.transform.GetChild(0).gameObject.layer} act={e.gameObject.activeInHierarchy}");
        for (int s = 0; s < 8; s++) { host.Run("wait 1"); Out.WriteLine($"t={s} reloading={e.Data.IsReloading} ammo={e.Data.AmmoRemaining} hide={e.Data.IsHiding} cool={e.Data.IsWaitingOnWeaponCooldown}"); }
    }

    [Fact]
    public void ExploreSide()
    {
        var host = Job(MT.Shootout_NoHostages);
        host.Run("tap AcceptMission", "wait 1");
        Car(new Vector3(-60, 0, 45), 90);
        host.Run("wait 25");
        var d = VehicleManager.Instance.GetActiveVehicleSaveData().VehicleDamage;
        Out.WriteLine($"front={d.FrontBumper:F2} left={d.LeftDoor:F2} right={d.RightDoor:F2} rearL={d.LeftBumper:F2} rearR={d.RightBumper:F2} exhaust={d.Exhaust:F2} tank={d.FuelTank:F2} fwd={CarT.forward}");
        foreach (var f in typeof(VehicleStatusData).GetFields()) Out.WriteLine(f.Name + "=" + f.GetValue(d));
    }

    [Fact]
    public void ExploreRam()
    {
        var host = Job(MT.CarChase_Car);
        host.Run("tap AcceptMission", "wait 2");
        var ai = PoliceMissionManager.Instance.ChaseMissionData[1].SpawnedAIVehicle;
        var nav = ai.GetComponent<AINavAgent>();
        for (int i = 0; i < 8; i++)
        {
            var rb = ai.GetComponent<Rigidbody>();
            CarT.position = ai.transform.position - ai.transform.forward * 6; CarT.rotation = ai.transform.rotation;
            VehicleManager.Instance.GetActiveVehicle().SelfRigidbody.velocity = rb.velocity + ai.transform.forward * 15;
            float before = nav.DamageAmount;
            host.Run("wait 1");
            Out.WriteLine($"ram {i}: {before:F0} -> {nav.DamageAmount:F0} job={PoliceMissionManager.Instance.JobState} crashed={nav.Crashed} health={PoliceMissionManager.Instance.ChaseMissionData[1].CarAnimation.VehicleHealth}");
        }
        Out.WriteLine(host.Run("show"));
    }

    [Fact]
    public void ExploreLabel()
    {
        var host = Job(MT.Shootout_NoHostages);
        Out.WriteLine(host.Run("tap AcceptMission", "wait 2", "tap DebugCompleteMission", "wait 1", "tap PopupMessageOkButton", "wait 1", "tap ShowBikeSelect", "wait 1", "tap PopupMessageYesButton", "wait 2", "show"));
    }

    [Fact]
    public void ExploreFail()
    {
        var host = Job(MT.Shootout_Hostages);
        Out.WriteLine(host.Run("tap AcceptMission", "wait 1", "show", "wait 40", "show"));
        Out.WriteLine($"job={PoliceMissionManager.Instance.JobState} failed={PoliceMissionManager.Instance.TotalJobsFailed} inMission={PoliceMissionManager.Instance.IsInMission}");
        host = Job(MT.Escort_Car);
        host.Run("tap AcceptMission", "wait 1");
        var van = PoliceMissionManager.Instance.EscortMissionData[0].SpawnedAIVehicle.transform;
        Car(van.position + new Vector3(0, 0, -20), 0);
        host.Run("wait 1", "tap ExitVehicle", "wait 1");
        GameManager.Instance.UseAimAssist = false;
        for (int i = 0; i < 10 && PoliceMissionManager.Instance.IsInMission; i++) Shoot(host, van, 1.0f);
        Out.WriteLine(host.Run("show"));
        Out.WriteLine($"job={PoliceMissionManager.Instance.JobState} failed={PoliceMissionManager.Instance.TotalJobsFailed} tut={SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial}");
        host = Job(MT.CarChase_Car);
        host.Run("tap AcceptMission", "wait 1");
        for (int i = 0; i < 60 && PoliceMissionManager.Instance.IsInMission; i++) { VehicleManager.Instance.DamageVehicle(0, 0.2f); host.Run("wait 0.2"); }
        Out.WriteLine(host.Run("wait 1", "show"));
        Out.WriteLine($"job={PoliceMissionManager.Instance.JobState} failed={PoliceMissionManager.Instance.TotalJobsFailed} ai={PoliceMissionManager.Instance.ChaseMissionData[1].SpawnedAIVehicle == null}");
    }

    [Fact]
    public void ExploreDrag()
    {
        var host = TestGame.Fresh();
        host.Run("tap StartGameMap2", "wait 4", "tap SelectJoystickControls", "wait 1", "tap ExitVehicle", "wait 1");
        Out.WriteLine($"yaw={PlayerHandler.Instance.transform.eulerAngles}");
        foreach (var d in new[] { "drag DragArea 100 0", "drag DragArea 1000 0", "drag DragArea 0 100" }) { host.Run(d, "wait 0.5"); Out.WriteLine($"{d} yaw={PlayerHandler.Instance.transform.eulerAngles}"); }
        host.Run("key D down", "wait 1", "key D up"); Out.WriteLine($"keyD yaw={PlayerHandler.Instance.transform.eulerAngles} p={PlayerHandler.Instance.GetPosition()}");
    }

    [Fact]
    public void ExplorePos()
    {
        var host = TestGame.Fresh();
        host.Run("tap StartGameMap2", "wait 4", "tap SelectJoystickControls", "wait 32", "tap AcceptMission", "wait 1", "hold Accelerator", "wait 2.6", "key A down", "wait 1.0", "key A up", "wait 0.4", "release Accelerator", "hold Break", "wait 2.5", "release Break", "tap ExitVehicle", "wait 0.3");
        Out.WriteLine($"car={CarT.position} yaw={CarT.eulerAngles.y} player={PlayerHandler.Instance.GetPosition()} pyaw={PlayerHandler.Instance.transform.eulerAngles}");
        foreach (var e in EnemyCharacterManager.Instance.CurrentActiveEnemies) Out.WriteLine($"e {e.transform.position} {e.activeSelf}");
    }

    [Fact]
    public void ExploreExit()
    {
        var host = Job(MT.Shootout_NoHostages);
        host.Run("tap AcceptMission", "wait 1");
        var pm = PoliceMissionManager.Instance;
        Out.WriteLine($"job={pm.JobState} veh={GameManager.Instance.IsInVehicleMode}");
        host.Run("tap ExitVehicle");
        for (int f = 0; f < 10; f++) { Out.WriteLine($"f{f} job={pm.JobState} veh={GameManager.Instance.IsInVehicleMode} p={PlayerHandler.Instance.GetPosition()} car={CarT.position}"); host.Run("wait 0.0166"); }
    }

    static void Shoot(GameHost host, Transform target, float up)
    {
        var p = PlayerHandler.Instance.transform;
        p.rotation = Quaternion.LookRotation(target.position + Vector3.up * up - PlayerHandler.Instance.GetCameraPosition());
        host.Run("hold WeaponAttack", "wait 0.05", "release WeaponAttack", "wait 0.6");
    }

    static void ClearWave(GameHost host, ITestOutputHelper o)
    {
        var pm = PoliceMissionManager.Instance;
        int wave = pm.ActiveWaveId;
        for (int i = 0; i < 40 && pm.ActiveWaveId == wave && pm.IsInMission; i++)
        {
            var e = EnemyCharacterManager.Instance.CurrentActiveEnemies.Select(g => g.GetComponent<EnemyCharacterHandler>()).FirstOrDefault(x => x.gameObject.activeSelf && x.Data.IsAlive && !x.Data.IsHostage && x.Data.HasReachedDestination);
            if (e == null) { host.Run("wait 1"); continue; }
            Shoot(host, e.transform, 1.0f);
        }
        o.WriteLine($"cleared wave {wave}: job={pm.JobState} wave={pm.ActiveWaveId} cash={PlayerManager.Instance.GetPlayerCash()}");
    }

    [Fact]
    public void ExploreEscort()
    {
        var host = Job(MT.Escort_Car);
        host.Run("tap AcceptMission", "wait 1");
        var pm = PoliceMissionManager.Instance;
        FuelManager.Instance.MaxHealthFreeplay = 100000; GameManager.Instance.UseAimAssist = false;
        var van = pm.EscortMissionData[0].SpawnedAIVehicle.transform;
        var nav = van.GetComponent<AINavAgent>();
        Car(van.position + new Vector3(0, 0, -20), 0);
        for (int s = 0; s < 15 && pm.JobState != 3; s++) { host.Run("wait 1"); Out.WriteLine($"t={s} job={pm.JobState} van={van.position} dmg={nav.DamageAmount}"); }
        Car(pm.EscortMissionData[0].WaveData[0].GPSTransform.position + new Vector3(15, 0, -15), 0);
        host.Run("wait 1", "tap ExitVehicle", "wait 1");
        ClearWave(host, Out);
        host.Run("tap EnterVehicle", "wait 1");
        for (int s = 0; s < 300 && pm.JobState != 3; s++) { host.Run("wait 0.0166"); if (s % 60 == 0) Out.WriteLine($"f={s} job={pm.JobState} wave={pm.ActiveWaveId} van={van.position} rot={van.eulerAngles} vel={van.GetComponent<Rigidbody>().velocity} dmg={nav.DamageAmount} grounded={nav.Grounded} car={CarT.position}"); }
        Car(pm.EscortMissionData[0].WaveData[1].GPSTransform.position + new Vector3(15, 0, -10), 0);
        host.Run("wait 1", "tap ExitVehicle", "wait 1");
        ClearWave(host, Out);
        host.Run("tap EnterVehicle", "wait 1");
        for (int s = 0; s < 20 && pm.IsInMission && !pm.IsInMissionEndStage; s++) { host.Run("wait 1"); Out.WriteLine($"t={s} job={pm.JobState} wave={pm.ActiveWaveId} van={van.position} dmg={nav.DamageAmount} reached={nav.HasReachedDestination}"); }
        Out.WriteLine(host.Run("show"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ExploreBike(bool cuffs)
    {
        var host = Job(MT.CarChase_Bike);
        host.Run("tap AcceptMission", "wait 1", "tap ExitVehicle", "wait 1");
        GameManager.Instance.UseAimAssist = false;
        var pm = PoliceMissionManager.Instance;
        var bike = pm.ChaseMissionData[0].SpawnedAIVehicle.transform;
        var nav = bike.GetComponent<AINavAgent>();
        for (int i = 0; i < 20 && pm.JobState == 1; i++)
        {
            bike.position = PlayerHandler.Instance.GetPosition() + new Vector3(0, -1.5f, 8);
            Shoot(host, bike, 1.0f);
            Out.WriteLine($"shot {i}: dmg={nav.DamageAmount} job={pm.JobState} cash={PlayerManager.Instance.GetPlayerCash()}");
        }
        Out.WriteLine(host.Run("wait 1", "show"));
        if (cuffs)
        {
            host.Run("tap OpenWeaponSelection", "wait 1");
            var cell = UnityEngine.Object.FindObjectsOfType<WeaponIconHandler>().First(c => c.Name.text == "Handcuffs");
            UICamera.Tap(cell.gameObject);
            Out.WriteLine(host.Run("wait 0.5", "tap CloseWeaponSelection", "wait 1", "show"));
        }
        bike.position = PlayerHandler.Instance.GetPosition() + new Vector3(0, -1.5f, 2.5f);
        for (int i = 0; i < 3 && pm.JobState == 2; i++) { Shoot(host, bike, 1.7f); Out.WriteLine($"rider {i}: job={pm.JobState} weapon={PlayerManager.Instance.Weapons[0].Name}"); }
        Out.WriteLine(host.Run("wait 1", "show"));
    }

    [Theory]
    [InlineData(MT.CarChase_Car)]
    [InlineData(MT.CarChase_Bike)]
    [InlineData(MT.Escort_Car)]
    public void Explore(MT type)
    {
        var host = Job(type);
        Out.WriteLine(host.Run("show", "tap AcceptMission", "wait 1", "show"));
        var pm = PoliceMissionManager.Instance;
        GameObject ai = type == MT.Escort_Car ? pm.EscortMissionData[0].SpawnedAIVehicle : pm.ChaseMissionData[type == MT.CarChase_Car ? 1 : 0].SpawnedAIVehicle;
        for (int s = 0; s < 40; s++)
        {
            host.Run("wait 1");
            if (s == 3 && type == MT.Escort_Car) Car(ai.transform.position + new Vector3(0, 0, 20), 180);
            var nav = ai == null ? null : ai.GetComponent<AINavAgent>();
            Out.WriteLine($"t={s} job={pm.JobState} wave={pm.ActiveWaveId} ai={(ai == null ? "-" : ai.transform.position.ToString())} spd={nav?.Speed:F0} dmg={nav?.DamageAmount:F0} reached={nav?.HasReachedDestination} car={CarT.position}");
        }
        Out.WriteLine(host.Run("show"));
    }
}
