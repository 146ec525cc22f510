using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using MT = PoliceMissionManager.MissionTypes;

// The police jobs and the gunmen, through the scene and the loop: where a job is not about driving, the car is put
// at its place; the player's health is raised where he must outlast a fight.
public class MissionTests
{
    static PoliceMissionManager PM { get { return PoliceMissionManager.Instance; } }
    static int Cash { get { return PlayerManager.Instance.GetPlayerCash(); } }
    static Transform CarT { get { return VehicleManager.Instance.GetActiveVehicle().Container.transform; } }
    static List<EnemyCharacterHandler> Spawned { get { return EnemyCharacterManager.Instance.CurrentActiveEnemies.Select(g => g.GetComponent<EnemyCharacterHandler>()).ToList(); } }
    static float CarHealth { get { var d = VehicleManager.Instance.GetActiveVehicleSaveData().VehicleDamage; return typeof(VehicleStatusData).GetFields().Where(f => f.FieldType == typeof(float)).Sum(f => (float)f.GetValue(d)); } }

    // In game on map 2 with debug mode on; the job of this type is prompted (the other types count as played).
    static GameHost Job(MT type, bool accept = true)
    {
        var host = TestGame.Fresh();
        var a = SaveDataManager.Instance.PlayerAnalytics;
        a.HasShownWelcomeMessage = true;
        host.Run("tap StartGameMap2", "wait 4", "tap SelectJoystickControls", "wait 1");
        a.ForceStarterMission = false;
        a.DebugMode = true;
        for (int i = 0; i < 5; i++) a.MissionTypesPlayed[i] = i != (int)type;
        GameManager.Instance.OnDebugModeChanged();
        GameManager.Instance.UseAimAssist = false;
        host.Run("tap DebugPromptMission", "wait 0.5");
        if (accept) host.Run("tap AcceptMission", "wait 1");
        return host;
    }

    static void Car(Vector3 position, float yaw)
    {
        CarT.position = position;
        CarT.rotation = Quaternion.Euler(0f, yaw, 0f);
        VehicleManager.Instance.GetActiveVehicle().SelfRigidbody.velocity = Vector3.zero;
    }

    // The player aims at the point `up` above the target and fires one shot (from the camera, which takes his aim
    // at the end of a frame).
    static void Shoot(GameHost host, Transform target, float up)
    {
        PlayerHandler.Instance.transform.rotation = Quaternion.LookRotation(target.position + Vector3.up * up - PlayerHandler.Instance.GetCameraPosition());
        host.Run("wait 0.05", "hold WeaponAttack", "wait 0.05", "release WeaponAttack", "wait 0.3");
    }

    // Puts an AI vehicle at rest `ahead` metres in front of the player on foot.
    static void Before(Transform vehicle, float ahead)
    {
        vehicle.position = PlayerHandler.Instance.GetPosition() + new Vector3(0f, -1.5f, ahead);
        vehicle.GetComponent<Rigidbody>().velocity = Vector3.zero;
    }

    static void Equip(GameHost host, string weapon)
    {
        host.Run("tap OpenWeaponSelection", "wait 0.5");
        UICamera.Tap(Object.FindObjectsOfType<WeaponIconHandler>().First(w => w.Name.text == weapon).gameObject);
        host.Run("wait 0.3", "tap CloseWeaponSelection", "wait 0.5");
    }

    // Shoots the gunmen in sight until the job ends (or the wave is down).
    static void Fight(GameHost host, int wave = 99)
    {
        for (int i = 0; i < 150 && PM.IsInMission && !PM.IsInMissionEndStage && PM.ActiveWaveId <= wave; i++)
        {
            var gunman = Spawned.FirstOrDefault(e => e.gameObject.activeSelf && e.Data.IsAlive && !e.Data.IsHostage && !e.Data.IsVehicle);
            if (gunman == null) host.Run("wait 0.5");
            else Shoot(host, gunman.transform, 1f);
        }
    }

    static int Pay(float t, float bonusTime, int jobsDone, float share = 1f) { return Mathf.RoundToInt(Mathf.Lerp(2000, 1000, t / bonusTime) * (1f + jobsDone * 0.05f) * share); }

    [Fact]
    public void J12_PromptDeclineAcceptAndTheStarterShootoutPaysAndIsCounted()
    {
        var host = TestGame.Fresh();
        Assert.DoesNotContain("MissionPromptLabel", host.Run("tap StartGameMap2", "wait 4", "tap SelectJoystickControls", "wait 29", "show"));
        var shown = host.Run("wait 2", "show");
        Assert.Contains("MissionPromptLabel: Shots fired at the warehouse!", shown);
        Assert.Contains("TutorialLabel: A job on the radio: accept or decline it", shown);
        Assert.DoesNotContain("MissionPromptLabel", host.Run("tap DeclineMission", "wait 60", "show"));
        // After a decline the next prompt waits 70 s; the starter job's time (30 to 120 s by distance) is tripled
        shown = host.Run("wait 11", "tap AcceptMission", "wait 1", "show");
        Assert.Contains("MissionTimeLabel: 01:40", shown);
        Assert.Contains("MissionBriefLabel: Drive to the warehouse shootout!", shown);

        // On foot next to the car the job is not reached; driving to within 30 units is
        Assert.Contains("MissionBriefLabel: 回到警车里去！", host.Run("tap ExitVehicle", "wait 1", "show"));
        host.Run("tap EnterVehicle", "wait 1");
        Car(new Vector3(-45f, 0f, 45f), 315f);
        shown = host.Run("wait 0.5", "show");
        Assert.Contains("MissionBriefLabel: Take down the gunmen!", shown);
        Assert.Contains("EnemiesLeft:  [FFFF00]3 剩下的[-]", shown);

        host.Run("tap ExitVehicle", "wait 0.5");
        Car(Vector3.zero, 0f);   // out of their fire
        FuelManager.Instance.MaxHealthFreeplay = 1000f;
        Fight(host);
        int pay = Pay(PM.TimeInMission, 120f, 1);
        Assert.Contains("popup: 任务完成！ | 干得好！你赚了 [b]" + pay + " 更多[/b]", host.Run("show"));
        Assert.Equal(500 + 3 * 15 + pay, Cash);
        Assert.Equal("1", PlayerManager.Instance.JobCompletedUIVehicleSelectLabel.text);

        // After the job the player is sent back to his car
        shown = host.Run("wait 1", "tap PopupMessageOkButton", "wait 0.5", "show");
        Assert.DoesNotContain("EnemiesLeft", shown);
        Assert.True(UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"));
        host.Run("tap EnterVehicle", "wait 0.5");
        Assert.False(UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"));
        Assert.Equal(-1, PM.JobState);
        Assert.False(SaveDataManager.Instance.PlayerAnalytics.DoShowInitialTutorial);
        host.Run("quit");
        TestGame.Reload();
        Assert.Equal(1, PM.TotalJobsCompleted);
    }

    [Fact]
    public void J13_GunmenTakeTheirPostsHideFireAndReloadAndTheirHitsPay()
    {
        var host = Job(MT.Shootout_Hostages);
        var data = PM.MissionData[1].EnemySpawnData;
        var spawned = Spawned;
        Assert.False(spawned[0].gameObject.activeSelf);
        Assert.True(spawned[2].gameObject.activeSelf && spawned[2].Data.IsHostage);

        // In the car 20 m from the bank: they walk to their posts, draw, hide and peek, fire at the car and reload
        Car(new Vector3(100f, 0f, -60f), 90f);
        float carHealth = CarHealth;
        bool hid = false, reloaded = false;
        for (int i = 0; i < 100; i++)
        {
            host.Run("wait 0.25");
            hid |= spawned[1].Data.IsCrouched && Vector3.Distance(spawned[1].transform.position, data[1].HidePos.position) <= 0.5f;
            reloaded |= spawned[0].Data.IsReloading || spawned[1].Data.IsReloading;
        }
        Assert.True(hid && reloaded);
        Assert.True(spawned[0].Data.HasDoneInitialWeaponPullOut);
        Assert.InRange(Vector3.Distance(spawned[0].transform.position, data[0].Bezier.GetPoint(1f)), 0f, 1.7f);
        Assert.Equal(data[4].Bezier.GetPoint(1f), spawned[4].transform.position);
        Assert.True(CarHealth < carHealth);

        // Out of their sight they hold fire: a reload lasts its clip's 2 s, and a crouched run plays the crouched walk
        Car(new Vector3(400f, 0f, 200f), 0f);
        host.Run("wait 6");
        var gunman = spawned[1];
        gunman.ReloadWeapon();
        host.Run("wait 1.8");
        Assert.True(gunman.Data.IsReloading);
        host.Run("wait 0.4");
        Assert.False(gunman.Data.IsReloading);
        gunman.Data.IsCrouched = true;
        gunman.GetComponent<Rigidbody>().velocity = gunman.transform.forward * 4f;
        host.Run("wait 0.05");
        gunman.GetComponent<Rigidbody>().velocity = Vector3.zero;
        Assert.Equal(gunman.GetAnimationID("crouch_walk_02"), gunman.AnimationIdPlaying[0]);

        // A headshot does double damage and pays 25; the handcuffs arrest a weakened gunman for 100
        host.Run("tap ExitVehicle", "wait 0.5");
        FuelManager.Instance.MaxHealthFreeplay = 1000f;
        var player = PlayerHandler.Instance.transform;
        player.position = spawned[0].transform.position + new Vector3(-6f, 1.5f, 0f);
        int cash = Cash;
        Shoot(host, spawned[0].transform, 1.65f);
        Assert.Equal(cash + 25, Cash);
        Assert.Equal(2, spawned[0].Data.RemainingHealth);
        Equip(host, "Handcuffs");
        player.position = spawned[0].transform.position + new Vector3(-2f, 1.5f, 0f);
        Shoot(host, spawned[0].transform, 1f);
        Assert.Equal(cash + 125, Cash);
        Assert.False(spawned[0].Data.IsAlive);
        Assert.Equal(1, PM.TotalEnemiesKilledInActiveMission);

        // A hostage killed brings the angry comment and cuts the pay; a kill pays 15
        Equip(host, "Pistol");
        player.position = spawned[2].transform.position + new Vector3(-6f, 1.5f, 0f);
        Shoot(host, spawned[2].transform, 1f);
        Shoot(host, spawned[2].transform, 1f);
        Assert.Contains("人质遇害", host.Run("show"));
        Assert.Equal(1, PM.TotalHostagesKilledInActiveMission);
        cash = Cash;
        Fight(host);
        int pay = Pay(PM.TimeInMission, 120f, 1, 0.75f);
        Assert.Equal(cash + 15 + pay, Cash);
        Assert.Contains("你只是设法营救了我1 人质离开 2", host.Run("show"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void J12_TheBikeIsStoppedAndItsRiderCuffedForFullPayOrShotForHalf(bool cuffs)
    {
        var host = Job(MT.CarChase_Bike);
        host.Run("tap ExitVehicle", "wait 0.5");
        var bike = PM.ChaseMissionData[0].SpawnedAIVehicle.transform;
        for (int i = 0; i < 10 && PM.JobState == 1; i++)
        {
            Before(bike, 8f);
            Shoot(host, bike, 1f);
        }
        Assert.Equal(1050f, bike.GetComponent<AINavAgent>().DamageAmount);
        var shown = host.Run("wait 0.5", "show");
        Assert.Contains("MissionBriefLabel: Arrest the rider: use your handcuffs!", shown);

        if (cuffs) Equip(host, "Handcuffs");
        Before(bike, 2.5f);
        int cash = Cash;
        Shoot(host, bike, 1.7f);
        Assert.Equal(cash + (cuffs ? 100 + Pay(PM.TimeInMission, 120f, 1) : Pay(PM.TimeInMission, 120f, 1, 0.5f)), Cash);
        Assert.Contains(cuffs ? "你逮捕了那个危险的司机" : "下次用你的手铐", host.Run("show"));
    }

    [Fact]
    public void J12_TheStolenCarIsRammedAndShotUntilItStops()
    {
        var host = Job(MT.CarChase_Car);
        Assert.True(TrafficLaneManager.Instance.TotalAIVehicles >= 50);
        var ai = PM.ChaseMissionData[1].SpawnedAIVehicle.transform;
        var agent = ai.GetComponent<AINavAgent>();
        Assert.Contains("SuspectValue: 100%", host.Run("wait 2", "show"));
        // Each ram adds its 30 to 75 times the car's strength + 0.5 (1.5 here), not a multiple of the damage so far
        for (int i = 1; i <= 2; i++)
        {
            Car(ai.position - ai.forward * 6f, ai.eulerAngles.y);
            VehicleManager.Instance.GetActiveVehicle().SelfRigidbody.velocity = ai.GetComponent<Rigidbody>().velocity + ai.forward * 15f;
            host.Run("wait 0.3");
            Car(ai.position + ai.right * 30f, 0f);
            Assert.Equal(45f * i, agent.DamageAmount, 1);
        }
        // Shots reach the car (a weapon hit is its damage times 35) until it crashes
        host.Run("tap ExitVehicle", "wait 0.5");
        for (int i = 0; i < 10 && !agent.Crashed; i++)
        {
            Before(ai, 8f);
            Shoot(host, ai, 1f);
        }
        Assert.Equal(90f + 6 * 175f, agent.DamageAmount);
        Assert.Contains("你拦住了那个危险的司机，赢得了胜利 [b]" + Pay(PM.TimeInMission, 120f, 1), host.Run("show"));
        host.Run("wait 1", "tap PopupMessageOkButton", "wait 0.5");
        Assert.True(PM.ChaseMissionData[1].SpawnedAIVehicle == null);

        // A car with six wheel meshes is set up like one with four
        var template = PM.ChaseMissionData[1].AIVehicleTemplate.GetComponent<AINavAgent>();
        template.WheelTransforms = template.WheelTransforms.Concat(template.WheelTransforms.Take(2)).ToArray();
        Assert.Equal(template.LowMaxSpeed, Object.Instantiate(template.gameObject).GetComponent<AINavAgent>().MaxSpeed);
    }

    [Fact]
    public void J12_TheEscortedVanStopsAtEachAmbushArrivesAndPaysOrIsDestroyed()
    {
        var host = Job(MT.Escort_Car);
        var escort = PM.EscortMissionData[0];
        var van = escort.SpawnedAIVehicle.transform;
        var shown = host.Run("wait 3", "show");
        Assert.Contains("MissionBriefLabel: Drive to the prison van", shown);
        Assert.InRange(Vector3.Distance(new Vector3(-110f, 0f, -20f), van.position), 0f, 0.1f);
        Car(van.position + new Vector3(0f, 0f, -20f), 0f);
        Assert.Contains("SuspectTitle: 目标 HP", host.Run("wait 0.5", "show"));
        FuelManager.Instance.MaxHealthFreeplay = 1000f;
        for (int wave = 0; wave < 2; wave++)
        {
            for (int i = 0; i < 100 && PM.JobState != 3; i++) host.Run("wait 0.25");
            Assert.Contains("MissionBriefLabel: " + escort.WaveData[wave].MissionMessage, host.Run("wait 1", "show"));
            Assert.Equal(3, PM.JobState);
            Assert.True(van.GetComponent<Rigidbody>().velocity.magnitude < 0.5f);
            Car(escort.WaveData[wave].GPSTransform.position + new Vector3(15f, 0f, -15f), 0f);
            host.Run("wait 0.5", "tap ExitVehicle", "wait 0.5");
            Fight(host, wave);
            host.Run("wait 0.5", "tap EnterVehicle", "wait 0.5");
            Assert.Equal(2, PM.JobState);
            Assert.Equal(wave + 1, PM.ActiveWaveId);
        }
        for (int i = 0; i < 80 && !PM.IsInMissionEndStage; i++) host.Run("wait 0.25");
        Assert.Equal(2, PM.ActiveWaveId);
        Assert.Contains("您成功护送车辆安全到达目的地 [b]" + Pay(van.GetComponent<AINavAgent>().DamageAmount, 1000f, 1) + " 更多", host.Run("show"));

        // Shot by the player (35 times a weapon's damage), the van is destroyed and the job failed
        host = Job(MT.Escort_Car);
        escort = PM.EscortMissionData[0];
        van = escort.SpawnedAIVehicle.transform;
        Car(van.position + new Vector3(0f, 0f, -20f), 0f);
        host.Run("wait 0.5", "tap ExitVehicle", "wait 0.5");
        for (int i = 0; i < 10 && PM.IsInMission; i++)
        {
            Before(van, 8f);
            Shoot(host, van, 1f);
        }
        Assert.Contains("MessageLabel: 任务失败了！ / Escorted vehicle was destroyed!", host.Run("show"));
        Assert.Equal(1, PM.TotalJobsFailed);
        Assert.True(escort.SpawnedAIVehicle == null);
    }

    [Fact]
    public void J12_JobsFailOutOfTimeWreckedOrKilled()
    {
        // Not the starter job: 30 to 120 s by distance (134 m here)
        var host = Job(MT.Shootout_Hostages);
        Assert.Contains("MissionTimeLabel: 00:35", host.Run("show"));
        Assert.Contains("MessageLabel: 任务失败了！ / Ran out of time to reach destination", host.Run("wait 36", "show"));
        Assert.False(PM.IsInMission);
        Assert.Empty(EnemyCharacterManager.Instance.CurrentActiveEnemies);

        // Failed again, on foot: the tutorial is back and sends him to his car
        var a = SaveDataManager.Instance.PlayerAnalytics;
        a.LastMissionTypePrompted[0] = (int)MT.CarChase_Car;
        a.LastMissionTypePrompted[1] = (int)MT.CarChase_Bike;
        host.Run("tap DebugPromptMission", "wait 0.5", "tap AcceptMission", "wait 1", "tap ExitVehicle");
        for (int i = 0; i < 80 && PM.IsInMission; i++) host.Run("wait 1");
        Assert.Equal(2, PM.TotalJobsFailed);
        Assert.True(a.DoShowInitialTutorial);
        Assert.True(PM.IsTutorialActive(4));

        // Wrecked in a chase: the suspect goes with the job
        host = Job(MT.CarChase_Car);
        for (int i = 0; i < 60 && PM.IsInMission; i++)
        {
            VehicleManager.Instance.DamageVehicle(0f, 0.2f);
            host.Run("wait 0.2");
        }
        Assert.Equal(1, PM.TotalJobsFailed);
        Assert.True(PM.ChaseMissionData[1].SpawnedAIVehicle == null);

        // Killed by the gunmen: only the first fires, so the shot that ends the job leaves the second still to act
        host = Job(MT.Shootout_NoHostages);
        Car(new Vector3(-45f, 0f, 45f), 315f);
        host.Run("wait 0.5", "tap ExitVehicle");
        Spawned[1].Data.IsReloading = true;
        var log = new System.IO.StringWriter();
        var stderr = System.Console.Error;
        System.Console.SetError(log);
        // His hit chance is random: most runs he kills within 20 s, a few take over 30
        string shown = "";
        for (int i = 0; i < 90 && !shown.Contains("DeathScreenLabel"); i++) shown = host.Run("wait 1", "show");
        Assert.Contains("DeathScreenLabel: 你死了！（在战斗中阵亡！）", shown);
        System.Console.SetError(stderr);
        Assert.DoesNotContain("Exception", log.ToString());
        Assert.Equal(1, PM.TotalJobsFailed);
        Assert.False(PM.IsInMission);
    }

    [Fact]
    public void PayFallsWithTimeHostagesKilledRiderHurtAndEscortDamageAndRisesWithJobsDone()
    {
        var host = Job(MT.Escort_Car);
        void Expect(int pay, MT type, int id, float time, int state = 1, int hostages = 0, int killed = 0)
        {
            PM.ActiveMissionType = type;
            PM.ActiveMissionId = id;
            PM.TimeInMission = time;
            PM.JobState = state;
            PM.ActiveMissionCachedTotalHostages = hostages;
            PM.TotalHostagesKilledInActiveMission = killed;
            int cash = Cash;
            PM.MissionComplete();
            Assert.Equal(pay, Cash - cash);
        }
        PM.EscortMissionData[0].CarAnimation.AgentScript.DamageAmount = 500f;
        Expect(1575, MT.Escort_Car, 0, 0f);                       // 2000 to 1000 over 1000 damage, +5% a job done
        Expect(1650, MT.Shootout_NoHostages, 0, 60f);             // 2000 to 1000 over 120 s, second job
        Expect(1294, MT.Shootout_Hostages, 1, 60f, 2, 2, 1);      // half the hostages killed: a quarter off
        Expect(1200, MT.CarChase_Bike, 0, 0f);                    // not arrested: half
        Expect(1250, MT.CarChase_Bike, 0, 500f, 3);               // arrested, slowly: 1000
        Expect(2600, MT.CarChase_Car, 1, 0f);
        Assert.Equal(6, SaveDataManager.Instance.PlayerAnalytics.TotalJobsCompleted);
    }

    [Fact]
    public void JobSelectionStartsWithTheStarterThenUnplayedTypesThenAvoidsRecentOnes()
    {
        var host = Job(MT.Escort_Car, false);
        var a = SaveDataManager.Instance.PlayerAnalytics;
        Assert.Equal(PM.MissionInfo.Count, a.LevelsPrompted.Count);
        Assert.Equal(MT.Escort_Car, PM.ActiveMissionType);
        MT Prompt()
        {
            host.Run("tap DeclineMission", "wait 0.1");
            PM.PromptMission();
            host.Run("wait 0.5");
            return PM.ActiveMissionType;
        }
        a.ForceStarterMission = true;
        Assert.Equal(MT.Shootout_NoHostages, Prompt());
        a.ForceStarterMission = false;
        for (int i = 0; i < 5; i++) a.MissionTypesPlayed[i] = true;
        // All played: not a level prompted already, nor one of the last two types, nor one of the last ten levels
        for (int i = 0; i < 5; i++) a.LevelsPrompted[i] = i != 0 && i != 3 && i != 4;
        a.LastMissionTypePrompted[0] = (int)MT.CarChase_Car;
        a.LastMissionTypePrompted[1] = (int)MT.Shootout_Hostages;
        Assert.Equal(MT.CarChase_Bike, Prompt());
        Assert.Equal(0, PM.ActiveMissionId);
        Assert.Equal(3, a.LastLevelsPrompted[0]);
        // Every level prompted: they all open again
        for (int i = 0; i < 5; i++) a.LevelsPrompted[i] = true;
        Prompt();
        Assert.Equal(1, a.LevelsPrompted.Count(p => p));
    }

    [Fact]
    public void GunmenHitByDistanceAndDoDamageByDifficulty()
    {
        var host = Job(MT.Shootout_NoHostages);
        Car(new Vector3(-45f, 0f, 45f), 315f);
        var gunman = Spawned[0];
        for (int i = 0; i < 60 && !gunman.Data.HasDoneInitialWeaponPullOut; i++) host.Run("wait 0.25");
        int Hits(float distance)
        {
            int hits = 0;
            for (int i = 0; i < 20; i++)
            {
                gunman.transform.position = CarT.position + new Vector3(1f, 0f, -1f).normalized * distance;
                gunman.Data.AmmoRemaining = 10;
                float health = CarHealth;
                gunman.FireWeapon();
                if (CarHealth < health) hits++;
            }
            return hits;
        }
        // At a car the chance is 1.5 times 1 - (distance - 5) / 50: sure at 10 m, none at 120 m (even after 20 misses)
        Assert.Equal(0, Hits(120f));
        Assert.InRange(Hits(10f), 10, 20);

        // On foot a hit does 1 to 3, plus 0.75 a job done (less the jobs failed) and 1 a tier
        FuelManager.Instance.MaxHealthFreeplay = 1000f;
        host.Run("tap ExitVehicle", "wait 0.5");
        foreach (int jobs in new[] { 0, 4 })
        {
            PM.TotalJobsCompleted = jobs;
            var hits = new List<float>();
            for (int i = 0; i < 20; i++)
            {
                gunman.transform.position = PlayerHandler.Instance.GetPosition() + new Vector3(3f, -1.5f, 0f);
                gunman.Data.AmmoRemaining = 10;
                float health = FuelManager.Instance.RemainingHealth;
                gunman.FireWeapon();
                if (FuelManager.Instance.RemainingHealth < health) hits.Add((health - FuelManager.Instance.RemainingHealth) * 1000f);
            }
            Assert.NotEmpty(hits);
            Assert.All(hits, h => Assert.InRange(h, 0.999f + jobs * 0.75f, 3.001f + jobs * 0.75f));
        }
    }
}
