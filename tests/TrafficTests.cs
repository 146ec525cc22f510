/*
 * Play-mode xUnit tests drive a fresh game through GameHost input scripts and then check the
 * TrafficLaneManager singleton and the car components it creates. They cover cars moving along
 * their lane curves, damage from pistol fire and explosions, wrecking, traffic removed during
 * chase and escort missions and restored afterwards, the barrier arm, the car alarm, and spawning
 * that fills evenly spaced places near a monitored transform. Each test starts from
 * TestGame.Fresh, so no state carries over between tests.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using MT = PoliceMissionManager.MissionTypes;

// J14 traffic: cars on the lanes, gunfire and explosions, despawn for chases and escorts, the car alarm, the barrier.
public class TrafficTests
{
    static TrafficLaneManager Traffic { get { return TrafficLaneManager.Instance; } }
    /// <summary>
    /// Returns the transform of the player's active vehicle container, so moving it moves the whole
    /// car.
    /// </summary>
    static Transform CarT { get { return VehicleManager.Instance.GetActiveVehicle().Container.transform; } }

    /// <summary>
    /// Starts a fresh game on map 2 with joystick controls, giving tests a player seated in a car.
    /// </summary>
    static GameHost Ingame()
    {
        var host = TestGame.Fresh();
        host.Run("tap StartGameMap2", "wait 4", "tap SelectJoystickControls", "wait 1");
        return host;
    }

    [Fact]
    public void TrafficDrivesItsLanesAndTakesGunfireAndExplosions()
    {
        var host = TestGame.Fresh();
        Assert.Equal(175, Traffic.TotalAIVehicles);
        var cars = Traffic.GetCarData();
        // Keeps each car's lane and progress as they stand before any time passes.
        var start = cars.Select(c => (c.Lane, c.LaneCar.VehicleProgress)).ToList();
        host.Run("wait 1");
        // After one second, at least 100 of the 175 cars must have changed lane or moved further
        // along it.
        Assert.InRange(Enumerable.Range(0, 175).Count(i => cars[i].Lane != start[i].Lane || cars[i].LaneCar.VehicleProgress > start[i].VehicleProgress), 100, 175);
        // Every car's transform must lie within 0.01 of its lane's Bezier point at its current
        // progress.
        Assert.All(cars, c => Assert.True(Vector3.Distance(c.Lane.Bezier.Curve.GetPoint(c.LaneCar.VehicleProgress), c.CarHandler.transform.position) < 0.01f));

        // On foot beside the road, looking east over the lanes at x 20 and 30, the player fires the pistol (5 a shot)
        // as a car passes.
        host.Run("tap StartGameMap2", "wait 4", "tap SelectJoystickControls", "wait 1", "tap ExitVehicle", "wait 1",
            "hold MoveForward", "wait 1", "release MoveForward", "drag DragArea 1060 0", "wait 0.5");
        float z = PlayerHandler.Instance.GetPosition().z;
        // Polls in 0.02 s steps, for at most 500 steps (10 s), until a car with x below 40 is
        // within 1 unit of the player's z.
        for (int i = 0; i < 500 && !Traffic.GetCarData().Any(c => c.CarHandler.transform.position.x < 40f && Mathf.Abs(c.CarHandler.transform.position.z - z) < 1f); i++)
            host.Run("wait 0.02");
        host.Run("hold WeaponAttack", "wait 0.3", "release WeaponAttack");
        var hit = Traffic.GetCarData().Select(c => c.CarHandler.DamageAmount).Where(d => d > 0f).ToList();
        Assert.NotEmpty(hit);
        // Each damaged car's damage must be a whole number of 5-point shots.
        Assert.All(hit, d => Assert.Equal(0f, d % 5f));

        // An explosion 3 units above a car: (1 - 3/15) * 5 * 2 = 8 (a little less, as the car drives on). At Health the car is a burnt wreck that stands still.
        var car = cars.First(c => c.CarHandler.DamageAmount == 0f);
        GameManager.Instance.DoExplosionAtPosition(car.CarHandler.transform.position + Vector3.up * 3f, new GameObject("Blast"), 15f, 5f, false, false, false, false, true);
        host.Run("wait 0.2");
        Assert.InRange(car.CarHandler.DamageAmount, 7.5f, 8f);
        Assert.False(car.CarHandler.Wrecked);
        // Deals the remaining damage, bringing the total to exactly 100.
        car.CarHandler.OnWeaponAttack(100f - car.CarHandler.DamageAmount);
        // Records the position after the final hit; the last assertion checks the wreck has not
        // moved a second later.
        Vector3 at = car.CarHandler.transform.position;
        host.Run("wait 1");
        Assert.True(car.CarHandler.Wrecked);
        Assert.Equal(Traffic.BurntMaterial.name, car.CarHandler.GetComponent<Renderer>().sharedMaterial.name);
        Assert.DoesNotContain(car.LaneCar, car.Lane.ActiveAIVehicles);
        Assert.Equal(at, car.CarHandler.transform.position);
    }

    [Theory]
    [InlineData(MT.CarChase_Car, 50)]
    [InlineData(MT.Escort_Car, 0)]
    public void ChasesAndEscortsClearTheTrafficAndItComesBackAfter(MT type, int during)
    {
        var host = Ingame();
        var a = SaveDataManager.Instance.PlayerAnalytics;
        a.ForceStarterMission = false; a.DebugMode = true;
        // Marks each of the first five mission types as played, except the type under test.
        for (int i = 0; i < 5; i++) a.MissionTypesPlayed[i] = i != (int)type;
        GameManager.Instance.OnDebugModeChanged();
        host.Run("tap DebugPromptMission", "wait 1", "tap AcceptMission", "wait 1");
        // During the mission the manager count and the number of AICarHandler objects in the scene
        // must both equal the case's value: 50 for a chase, 0 for an escort.
        Assert.Equal(during, Traffic.TotalAIVehicles);
        Assert.Equal(during, Object.FindObjectsOfType<AICarHandler>().Length);
        host.Run("tap DebugCompleteMission", "wait 1", "tap PopupMessageOkButton", "wait 1");
        Assert.Equal(175, Traffic.TotalAIVehicles);
    }

    [Fact]
    public void TheCarAlarmSoundsWhenThePlayersCarHitsAndTheBarrierOpensNearIt()
    {
        var host = Ingame();
        var barrier = Object.FindObjectOfType<BarrierHandler>();
        host.Run("hold Accelerator", "wait 3");
        // After 3 s of acceleration, the arm's up vector must be within 0.1 degrees of a -160
        // degree x rotation. Once the car has stopped, it returns to -90 degrees and the movement
        // audio is silent.
        Assert.True(Vector3.Angle(Quaternion.Euler(-160f, 0f, 0f) * Vector3.up, barrier.BarrierArm.localRotation * Vector3.up) < 0.1f);
        host.Run("wait 2", "release Accelerator", "wait 1");
        Assert.True(Vector3.Angle(Quaternion.Euler(-90f, 0f, 0f) * Vector3.up, barrier.BarrierArm.localRotation * Vector3.up) < 0.1f);
        Assert.False(barrier.BarrierMovementAudio.isPlaying);

        // The player's car put 3 units ahead of a sedan on its lane: the alarm sounds and the hazards blink for 10 s.
        var sedan = Traffic.GetCarData().Select(c => c.CarHandler).First(c => c.GetComponent<CarAlarmOnCollision>() != null);
        var alarm = sedan.GetComponent<CarAlarmOnCollision>();
        CarT.position = sedan.transform.position + sedan.transform.forward * 3f;
        host.Run("wait 0.1");
        // Moves the player's car to the origin after one short step, so the contact with the sedan
        // does not continue.
        CarT.position = Vector3.zero;
        Assert.True(alarm.AlarmAudio.isPlaying);
        Assert.True(alarm.HazardsOn.activeSelf);
        // After a quarter second the hazards have switched to the off object, which shows the
        // lights blink.
        host.Run("wait 0.25");
        Assert.False(alarm.HazardsOn.activeSelf);
        Assert.True(alarm.HazardsOff.activeSelf);
        host.Run("wait 10");
        Assert.False(alarm.AlarmAudio.isPlaying);
        Assert.False(alarm.HazardsOn.activeSelf);
    }

    [Fact]
    public void CarsTakeFreePlacesOnlyOnLanesNearAMonitoredTransform()
    {
        TestGame.Fresh();
        var far = new GameObject("Far").transform;
        far.position = new Vector3(5000f, 0f, 0f);
        // Clears all traffic and leaves only the far transform as monitored, so no lane should
        // accept a car.
        Traffic.DespawnAllTraffic();
        Traffic.ClearMonitoredTransforms();
        Traffic.AddMonitoredTransform(far);
        Traffic.SpawnRandomTrafficVehicle();
        Assert.Equal(0, Traffic.TotalAIVehicles);

        // Near: a place every CarSpacing (10) of each lane's measured length, floor(length / 10) a lane.
        far.position = Vector3.zero;
        // Calls spawn 400 times, which the following assertion expects to be enough to fill every
        // free place.
        for (int i = 0; i < 400; i++) Traffic.SpawnRandomTrafficVehicle();
        Assert.Equal(Traffic.MapData[0].RoadData.SelectMany(r => r.Lanes).Sum(l => (int)(l.Bezier.Curve.GetLength(0, 10) / 10f)), Traffic.TotalAIVehicles);
        foreach (var lane in Traffic.MapData[0].RoadData.SelectMany(r => r.Lanes))
        {
            float length = lane.Bezier.Curve.GetLength(0, 10);
            Assert.Equal((int)(length / 10f), lane.TotalActiveAIVehicles);
            var places = lane.ActiveAIVehicles.Select(v => v.VehicleProgress * length).OrderBy(d => d).ToList();
            // Cars next to each other on a lane must be 10 units apart, within 0.01.
            for (int i = 1; i < places.Count; i++) Assert.InRange(places[i] - places[i - 1], 9.99f, 10.01f);
        }
    }
}
