using System.Linq;
using UnityEngine;
using Xunit;

// J3 vehicle shop, J4 level entry, J6 driving, J7 fuel, J8 damage and repair, J15 siren, J23 pickups, and the rules
// they rest on. The first map: the cars start at the origin facing north (+z), pickups on the road at z 45-85, a
// barrier across it at z 200, water along the west side from x -160, and the ground ends at z -150.
public class VehicleTests
{
    static VehicleManager VM { get { return VehicleManager.Instance; } }
    static VehicleStatusData Damage(int id) { return SaveDataManager.Instance.PlayerVehicleData[id].VehicleDamage; }
    static Transform Car { get { return VM.GetActiveVehicle().Container.transform; } }

    // Straight into the game with the button controls (the picker shows on a first launch only).
    static GameHost Play(GameHost host, bool firstLaunch = true)
    {
        host.Run("tap StartGameMap2", "wait 4");
        if (firstLaunch) host.Run("tap SelectJoystickControls");
        host.Run("wait 0.5");
        return host;
    }

    [Fact]
    public void ShopShowsTheShortfallBuysWithCashAndPlaysTheOwnedCar()
    {
        var host = TestGame.Fresh();
        var shown = host.Run("tap StartGameMap1", "wait 1", "tap ArrowRight", "wait 0.3", "show");
        Assert.Contains("BikeName: Interceptor", shown);
        // The owned car's card shows its bottom label only, each locked car's its lock reason only.
        Assert.Equal(new[] { 1, 2 }, new[] { "  Bottom: ", "  UnlockMethod: " }.Select(l => shown.Split(l).Length - 1));
        Assert.Contains(":top_speed: [FFFF00]:bar::bar:[-]", shown);
        Assert.Contains("BikePriceLabel: 解锁 [FFFF00]2,000[-] ￥", shown);
        shown = host.Run("tap SelectBike", "wait 0.3", "show");
        Assert.Contains("screens: BikeSelect, MoreCoins", shown);
        Assert.Contains("INTERCEPTOR [b][FFAA00](需要 1,500 更多)", shown);

        shown = host.Run("tap CoinScreenClose", "wait 0.3", "drag BikeDragArea -300 0", "wait 0.3", "tap SelectBike", "wait 0.3", "show");
        Assert.Contains("popup: 购车? | 你想买这个吗 [b]Pickup[/b] 为 400?", shown);
        shown = host.Run("tap PopupMessageYesButton", "wait 0.3", "show");
        Assert.Contains("popup: 购车成功!", shown);
        Assert.Contains("BikePriceLabel: 开始!", shown);
        Assert.Equal(100, PlayerManager.Instance.GetPlayerCash());

        // Closing after browsing back to the locked car: the next game drives the active car, not the locked one
        host.Run("tap PopupMessageYesButton", "tap ArrowLeft", "wait 0.3", "tap CloseBikeSelect", "wait 0.5");
        Play(host);
        Assert.Equal(0, VM.ActiveVehicleId);

        host = TestGame.Reload();
        Assert.True(VM.CanUseVehicle(2));
        host.Run("tap StartGameMap1", "wait 1", "drag BikeDragArea -300 0", "wait 0.3", "drag BikeDragArea -300 0", "wait 0.3", "tap SelectBike", "wait 4");
        Assert.Contains("screens: Ingame", host.Run("show"));
        Assert.Equal(2, VM.ActiveVehicleId);
    }

    [Fact]
    public void LevelEntryLoadsAsksForTheControlsOnceAndSpawnsTheCarAtTheMapSpawn()
    {
        var host = TestGame.Fresh();
        Assert.Contains("screens: Loading", host.Run("tap StartGameMap2", "wait 1", "show"));
        Assert.Contains("screens: ControlSelectAdvanced", host.Run("wait 3", "show"));
        Assert.Contains("screens: Ingame", host.Run("tap SelectJoystickControls", "wait 0.5", "show"));
        Assert.Equal(GameManager.Instance.SpawnPositions[0].MainSpawnTransform.position, Car.position);
        Assert.True(GameManager.Instance.IsInVehicleMode);

        host = TestGame.Reload();
        Assert.Contains("screens: Ingame", host.Run("tap StartGameMap2", "wait 4", "show"));
    }

    [Fact]
    public void PedalsTurnButtonsAndKeysDriveShowSpeedAndMilesAndAStuckCarGetsTheHint()
    {
        var host = Play(TestGame.Fresh());
        var shown = host.Run("hold Break", "wait 18", "show");
        Assert.True(Car.position.y < -10f);
        Assert.Contains("MessageLabel: 卡住了？轻触重置车辆按钮以重新启动!", shown);
        Assert.True(UITweenManager.Instance.IsTweenGroupActive("ResetVehicle"));
        Assert.False(UnfreezeManager.Instance.UnfreezeRigidbodies[0].gameObject.activeSelf);

        host.Run("release Break", "tap FlipVehicle", "tap PopupMessageYesButton", "wait 4.5");
        Assert.Equal(Vector3.zero, Car.position);
        shown = host.Run("hold Accelerator", "wait 3", "show");
        Assert.InRange(Car.position.z, 20f, 40f);
        Assert.Matches(@"SpeedometerLabel: [1-9]\d mph", shown);
        Assert.Matches(@"DriveDistanceLabel: \d+\.\d\dmi", shown);
        float share = Vector3.Dot(VM.GetActiveVehicle().SelfRigidbody.velocity, Car.forward) / VM.GetActiveVehicle().CarScript.SelfVehicleController.maxSpeedForward;
        Assert.InRange(VM.IngameSpeedometerInnerBar.width, 200 * share - 3, 200 * share + 3);

        host.Run("release Accelerator", "hold RightTurn", "wait 1", "release RightTurn");
        float yaw = Car.eulerAngles.y;
        Assert.InRange(yaw, 20f, 90f);
        host.Run("key A down", "wait 0.5", "key A up");
        Assert.True(Car.eulerAngles.y < yaw - 5f);

        // The steering wheel turned and let go returns to centre, but a finger back on it holds it where it is
        host.Run("tap ChangeControls", "wait 0.3", "tap SelectSteeringControls", "wait 0.3", "drag SteeringWheel 0 100", "release SteeringWheel", "wait 0.1");
        float turn = InputManager.Instance.GetHorizontalTurn(InputManager.MovementType.Movement);
        Assert.True(turn != 0f);
        host.Run("hold SteeringWheel", "wait 1");
        Assert.Equal(turn, InputManager.Instance.GetHorizontalTurn(InputManager.MovementType.Movement), 3);
        host.Run("release SteeringWheel", "wait 1");
        Assert.Equal(0f, InputManager.Instance.GetHorizontalTurn(InputManager.MovementType.Movement), 3);

        float miles = VM.TotalDriveDistance;
        host.Run("quit");
        TestGame.Reload();
        Assert.Equal(miles, VM.TotalDriveDistance, 3);
    }

    [Fact]
    public void FuelDrainsWithMilesAnEmptyTankRefuelsAfterTheWaitAndThePickupRefills()
    {
        var host = Play(TestGame.Fresh());
        host.Run("hold Accelerator", "wait 10", "release Accelerator", "wait 1");
        float miles = VM.TotalDriveDistance, fuel = FuelManager.Instance.RemainingFuel;
        host.Run("hold Break", "wait 3");
        Assert.Equal(fuel - (VM.TotalDriveDistance - miles) / 2.5f, FuelManager.Instance.RemainingFuel, 4);

        FuelManager.Instance.SetFuel(0.01f);
        Assert.Contains("screens: OutOfFuel", host.Run("wait 6", "show"));
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("screens: OutOfFuel", host.Run("tap DoRefuel", "wait 0.5", "show"));
        Assert.Contains("screens: Ingame", host.Run("wait 5", "tap DoRefuel", "wait 0.5", "show"));
        Assert.Equal(1f, Time.timeScale);

        // Still reversing: over the fuel pickup at z 65 with the tank half full
        FuelManager.Instance.SetFuel(0.5f);
        for (int i = 0; i < 100 && Car.position.z > 64f; i++) host.Run("wait 0.1");
        Assert.Contains("MessageLabel: 你的车已经加油了！", host.Run("show"));
        Assert.True(FuelManager.Instance.RemainingFuel > 0.99f);
    }

    [Fact]
    public void CrashesAndGunfireDamageTheCarTheWrenchRepairsForItsPriceAndWaterDestroysIt()
    {
        var host = Play(TestGame.Fresh());
        var icons = VM.VehicleStatusUI;
        host.Run("hold Accelerator", "wait 10", "release Accelerator");
        Assert.InRange(Damage(0).FrontBumper, 0.3f, 0.7f);
        Assert.Equal(1f, Damage(0).RightDoor);
        Assert.NotEqual(Color.white, icons.FrontBumper.color);
        Assert.Equal(Color.white, icons.RightDoor.color);
        Assert.True(VM.AngryComment.activeSelf);

        // Gunfire at the front wears the radiator, then the engine; the wrench shows and prices the repair by it
        while (Damage(0).Engine > 0.7f) VM.DamageVehicle(0f, 0.5f);
        int cost = Mathf.RoundToInt(400 * Mathf.InverseLerp(1f, -0.5f, Damage(0).Engine));
        var shown = host.Run("wait 0.2", "tap IngameVehicleRepair", "show");
        Assert.Contains("popup: 修理车? | 您想为您的客户修理这辆车吗 [b]" + cost + " 钱[/b]?", shown);
        host.Run("tap PopupMessageYesButton", "wait 0.2");
        Assert.Equal(500 - cost, PlayerManager.Instance.GetPlayerCash());
        Assert.Equal(1f, Damage(0).Engine);

        // Too little cash: the popup offers more cash instead
        while (Damage(0).Engine > 0.7f) VM.DamageVehicle(0f, 0.5f);
        PlayerManager.Instance.AdjustPlayerCash(10 - PlayerManager.Instance.GetPlayerCash());
        Assert.Contains("popup: 钱不够!", host.Run("wait 0.2", "tap IngameVehicleRepair", "show"));
        host.Run("tap PopupMessageNoButton");

        // Back out turning west, on into the water: the engine floods and the car is destroyed; the shop opens 6 s
        // later, prices the repair by the engine and sends the player to the hospital, the car beside him
        host.Run("hold RightTurn", "hold Break", "wait 1.5", "release Break", "release RightTurn", "hold Accelerator", "wait 8", "release Accelerator", "wait 7");
        Assert.True(SaveDataManager.Instance.PlayerVehicleData[0].IsDestroyed);
        PlayerManager.Instance.AdjustPlayerCash(190);
        cost = Mathf.RoundToInt(400 * Mathf.InverseLerp(1f, -0.5f, Damage(0).Engine));
        shown = host.Run("wait 6", "show");
        Assert.Contains("screens: BikeSelect", shown);
        Assert.Contains("BikeDescription: 车辆被毁! / 维修费用： [FFFF00]" + cost + " 钱!", shown);
        Assert.Contains("popup: 车辆被毁! | 您想修理这辆车吗 [b]" + cost + " 钱[/b]?", host.Run("tap SelectBike", "show"));
        shown = host.Run("tap PopupMessageYesButton", "wait 4.5", "show");
        Assert.False(SaveDataManager.Instance.PlayerVehicleData[0].IsDestroyed);
        Assert.Equal(200 - cost, PlayerManager.Instance.GetPlayerCash());
        Assert.Equal(GameManager.Instance.SpawnPositions[0].HospitalVehicleSpawnTransform.position, Car.position);
        Assert.False(GameManager.Instance.IsInVehicleMode);
        Assert.DoesNotContain("车辆加氢", shown);
    }

    [Fact]
    public void SirenCyclesItsSoundsLightsAndLabelAndACarWithoutOneSaysSo()
    {
        var host = Play(TestGame.Fresh());
        var car = VM.GetActiveVehicle();
        var audio = car.CarScript.SelfVehicleAudio;
        var button = GameHost.Target("ToggleSiren").GetComponent<UIWidget>();
        foreach (var (type, source) in new[] { ("Stinger", audio.StingerSiren), ("Wail", audio.WailSiren), ("Yelp", audio.YelpSiren) })
        {
            Assert.Contains("SirenLabel: " + type, host.Run("tap ToggleSiren", "wait 0.2", "show"));
            Assert.True(source.isPlaying && car.Siren.SirenLights[1].activeSelf);
            Assert.Equal(1f, button.alpha);
        }
        Assert.Contains("SirenLabel: None", host.Run("tap ToggleSiren", "wait 0.2", "show"));
        Assert.False(audio.YelpSiren.isPlaying || car.Siren.SirenLights[1].activeSelf);
        Assert.Equal(0.75f, button.alpha);

        // To the shop from the game, buy the pickup and drive it: it has no siren
        host.Run("tap ShowBikeSelect", "tap PopupMessageYesButton", "wait 0.5", "drag BikeDragArea -300 0", "wait 0.3", "drag BikeDragArea -300 0",
            "wait 0.3", "tap SelectBike", "tap PopupMessageYesButton", "wait 0.3", "tap PopupMessageYesButton", "tap SelectBike", "wait 4");
        Assert.Equal(2, VM.ActiveVehicleId);
        Assert.Contains("popup: 车辆未连接警报器！ | 这辆车没有警报器！", host.Run("tap ToggleSiren", "show"));
        Assert.Equal(VehicleManager.SirenTypes.None, VM.GetActiveVehicle().ActiveSirenType);
    }

    [Fact]
    public void PickupsMedipackBonusAndWrenchesWorkAndTheBonusStaysCollected()
    {
        var host = Play(TestGame.Fresh());
        VM.DamageVehicle(90f, 0.3f);
        // Jumping out at speed hurts; the medipack beside the road heals and the bonus past it is collected
        host.Run("hold Accelerator", "wait 1.5", "release Accelerator", "tap ExitVehicle", "wait 0.2");
        Assert.True(FuelManager.Instance.RemainingHealth < 1f);
        host.Run("hold MoveLeft", "wait 1.5", "release MoveLeft");
        Assert.Equal(1f, FuelManager.Instance.RemainingHealth);
        Assert.False(CollectableManager.Instance.BonusObjects[1].activeSelf);

        // Back in the car, over the bonus (z 45) and the free wrench (z 55)
        host.Run("tap EnterVehicle", "hold Accelerator", "wait 3");
        Assert.False(CollectableManager.Instance.BonusObjects[0].activeSelf);
        Assert.Equal(1f, Damage(0).RightDoor);

        // On to the barrier, then gunfire; reversing over the paid wrench (z 85) repairs for the engine's price
        host.Run("wait 6", "release Accelerator");
        while (Damage(0).Engine > 0.7f) VM.DamageVehicle(0f, 0.5f);
        int cost = Mathf.RoundToInt(400 * Mathf.InverseLerp(1f, -0.5f, Damage(0).Engine));
        host.Run("hold Break", "wait 11");
        Assert.Equal(500 - cost, PlayerManager.Instance.GetPlayerCash());
        Assert.Equal(1f, Damage(0).Engine);

        TestGame.Reload();
        Assert.False(CollectableManager.Instance.BonusObjects[0].activeSelf || CollectableManager.Instance.BonusObjects[1].activeSelf);
    }

    [Fact]
    public void PurchaseAndRepairPricesFollowTheCarsOwnEngineAndCash()
    {
        TestGame.Fresh();
        Assert.Equal("你需要 [FFFF00]1,500[-] 更多的钱来购买这辆车！", VM.GetLockedReason(1));
        PlayerManager.Instance.AdjustPlayerCash(1500);
        Assert.Equal("购买这辆车是为了 [FFFF00]2,000 钱[-] 现在就开吧!", VM.GetLockedReason(1));
        Assert.Equal("你已经拥有这辆车了!", VM.GetLockedReason(0));

        // A wrecked pickup is repaired at its full price while the patrol car is the active one, whose dents stay
        Damage(0).EVPMainMeshId.Add(7, 0);
        Damage(2).Engine = -0.5f;
        Damage(2).EVPMainMeshId.Add(3, 0);
        VM.RepairVehicle(2);
        Assert.Equal(2000 - 800, PlayerManager.Instance.GetPlayerCash());
        Assert.Empty(Damage(2).EVPMainMeshId);
        Assert.Single(Damage(0).EVPMainMeshId);
        // The wrecked interceptor's price is more than the cash left: repaired without charge
        Damage(1).Engine = -0.5f;
        VM.RepairVehicle(1);
        Assert.Equal(1200, PlayerManager.Instance.GetPlayerCash());
        Assert.Equal(1f, Damage(1).Engine);
    }

    [Fact]
    public void HitsDamageTheSectionTheyComeFromScaledByStrengthWithTheCrashCooldown()
    {
        var host = TestGame.Fresh();
        VM.DamageVehicle(90f, 0.3f);
        VM.DamageVehicle(-90f, 0.3f);
        Assert.Equal(0.8f, Damage(0).RightDoor, 3);
        Assert.Equal(0.8f, Damage(0).LeftDoor, 3);
        Assert.Equal(1f, Damage(0).FRWheel);
        VM.DamageVehicle(180f, 0.3f);
        Assert.Equal(0.6f, Damage(0).Exhaust, 3);
        Assert.Equal(1f, Damage(0).FuelTank);
        VM.DamageVehicle(0f, 0.3f, true);
        VM.DamageVehicle(0f, 0.3f, true);
        Assert.Equal(0.8f, Damage(0).FrontBumper, 3);
        Assert.Equal(1f, Damage(0).Engine);
        Damage(0).RightDoor = 0f;
        VM.DamageVehicle(90f, 0.6f);
        Assert.Equal(1f - 0.4f / 30f, Damage(0).Engine, 4);

        // An explosion 5 m ahead of a car facing east hits its front, a third of the way in from the edge
        Car.rotation = Quaternion.Euler(0f, 90f, 0f);
        GameManager.Instance.DoExplosionAtPosition(Car.position + Car.forward * 5f, new GameObject("Blast"), 15f, 5f, true, false, false, false, false);
        host.Run("wait 0.2");
        Assert.Equal(0.8f - (2f / 3f) / 1.5f, Damage(0).FrontBumper, 3);
        Assert.Equal(0f, Damage(0).RightDoor);
    }

    [Fact]
    public void FuelDrainsOneTankPerTwoAndAHalfMilesAndHeatAndWaterCoolingRunPerSecond()
    {
        var host = Play(TestGame.Fresh());
        FuelManager.Instance.DrainFuel(0.25f);
        Assert.Equal(0.9f, FuelManager.Instance.RemainingFuel, 4);
        Assert.Contains("FuelbarValueLabel: 90%", host.Run("show"));

        // A dead radiator heats the engine by 5 a second at top speed only, and standing in water cools it by 7.5
        Damage(0).Radiator = 0f;
        VM.GetActiveVehicle().SelfRigidbody.velocity = Car.forward * 24f;
        host.Run("wait 1");
        Assert.InRange(Damage(0).EngineTemperature, 0f, 0.5f);
        Damage(0).EngineTemperature = 100f;
        Damage(0).Radiator = 0f;
        Damage(0).Hyrolock = 0.5f;
        VM.GetActiveVehicle().SelfRigidbody.velocity = Vector3.zero;
        host.Run("wait 2");
        Assert.Equal(100f - 2f * 7.5f, Damage(0).EngineTemperature, 0);
    }
}
