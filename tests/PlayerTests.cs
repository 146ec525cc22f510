/*
 * Drives the game through GameHost scripts of taps, holds, key presses and waits, then checks the
 * singleton managers and the text that "show" returns. Each test starts from TestGame.Fresh.
 * InGame goes further, into the second map with joystick controls, and sets the gun-purchase popup
 * flag as already shown. The helpers move the active car, tap a weapon grid cell and set the
 * player's view. Tests change shared singleton and save state, so each one sets the cash, health
 * and flags it depends on itself.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// On foot, weapons, health and armour, grenades and the world helpers, through the scene and the loop.
public class PlayerTests
{
    /// <summary>
    /// These are getters, not cached fields, so each access reads whatever Instance is current,
    /// including after TestGame.Reload.
    /// </summary>
    static PlayerManager Pm { get { return PlayerManager.Instance; } }
    static PlayerHandler P { get { return PlayerHandler.Instance; } }
    static FuelManager Fm { get { return FuelManager.Instance; } }
    /// <summary>
    /// First throws InvalidOperationException when no weapon has exactly this Name, so a misspelled
    /// name fails the test at once.
    /// </summary>
    static WeaponData W(string name) { return Pm.Weapons.First(w => w.Name == name); }

    /// <summary>
    /// The waits cover the map load and the control-choice screen; the analytics flag is set only
    /// after the run has reached the driving state.
    /// </summary>
    static GameHost InGame()
    {
        var host = TestGame.Fresh();
        host.Run("tap StartGameMap2", "wait 4", "tap SelectJoystickControls", "wait 1");
        SaveDataManager.Instance.PlayerAnalytics.HasHadGunPurchasePopup = true;
        return host;
    }

    /// <summary>
    /// Sets the container position and rigidbody velocity directly, so a test can place the car or
    /// give it a speed without driving; the next physics steps start from these values.
    /// </summary>
    static void Car(Vector3 position, Vector3 velocity)
    {
        var car = VehicleManager.Instance.GetActiveVehicle();
        car.Container.transform.position = position;
        car.SelfRigidbody.velocity = velocity;
    }

    // Taps the grid's cell that shows this weapon name, as a finger on it would.
    static string Cell(GameHost host, string name)
    {
        // Finds the icon by its label text, and First throws if no such cell is on screen. The 0.8
        // s wait lets the confirmation or coin screen appear before the snapshot.
        UICamera.Tap(Object.FindObjectsOfType<WeaponIconHandler>().First(w => w.Name.text == name).gameObject);
        return host.Run("wait 0.8", "show");
    }

    /// <summary>
    /// Sets absolute Euler angles with zero roll; in Unity a positive pitch tilts the view down, so
    /// 30 aims at the ground ahead.
    /// </summary>
    static void Look(float pitch, float yaw) { P.transform.rotation = Quaternion.Euler(pitch, yaw, 0f); }

    [Fact]
    public void J9_ExitWalkLookAndEnter()
    {
        var host = InGame();
        // Leaving the car equips the pistol and puts the player at a fixed offset from the car;
        // VectorNear accepts any position within 0.1 m.
        Assert.Contains("EquippedWeaponName: Pistol", host.Run("tap ExitVehicle", "wait 0.5", "show"));
        Assert.Equal(new Vector3(-2.5f, 1.5f, 0f), P.GetPosition(), new VectorNear(0.1f));

        // Each input is held for one second, and the ranges leave slack for acceleration: forward
        // moves along +z, D along +x, and the joystick dragged down by 50 walks back toward z of
        // 0.
        host.Run("hold MoveForward", "wait 1", "release MoveForward");
        Assert.InRange(P.GetPosition().z, 5f, 8f);
        host.Run("key D down", "wait 1", "key D up");
        Assert.InRange(P.GetPosition().x, 3f, 6f);
        host.Run("hold Joystick", "drag Joystick 0 -50", "wait 1", "release Joystick");
        Assert.InRange(P.GetPosition().z, -1f, 2f);
        // A 1000-unit horizontal drag on the look area must leave the yaw between 80 and 90
        // degrees.
        host.Run("drag DragArea 1000 0", "wait 0.2");
        Assert.InRange(P.transform.eulerAngles.y, 80f, 90f);

        // Entering the car deactivates the on-foot player object rather than destroying it.
        host.Run("tap EnterVehicle", "wait 0.2");
        Assert.True(GameManager.Instance.IsInVehicleMode);
        Assert.False(P.gameObject.activeSelf);

        // Beside the tree 10 m north of the spawn the driver's door is blocked (once the welcome has gone)
        Car(new Vector3(0f, 0f, 10f), Vector3.zero);
        // The 6 s wait lets the welcome message clear so the blocked-door message is the one in
        // the snapshot; the exit is refused and vehicle mode stays on.
        Assert.Contains("司机门被堵住了", host.Run("wait 6", "tap ExitVehicle", "wait 0.2", "show"));
        Assert.True(GameManager.Instance.IsInVehicleMode);
    }

    [Fact]
    public void J10_BuyEquipAttackAndReload()
    {
        var host = InGame();
        host.Run("tap ExitVehicle", "wait 0.5");
        // The open grid pauses the game (timeScale 0). An owned weapon shows an equip label
        // instead of a price, and prices carry thousands separators.
        var grid = host.Run("tap OpenWeaponSelection", "wait 0.1", "show");
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("Name: Pistol\n  Price: < 装备 >", grid);
        Assert.Contains("Name: Shotgun\n  Price: 400 ￥", grid);
        Assert.Contains("ArmorPrice: 1,000 ￥", grid);
        Assert.Contains("MoreCoinsName", grid);

        // Tapping an unowned weapon asks for confirmation and quotes its price.
        Assert.Contains("为 400?", Cell(host, "Shotgun"));
        Assert.Contains("EquippedWeaponName: Shotgun", host.Run("tap PopupMessageYesButton", "wait 0.2", "show"));
        // 100 left after the 400 shotgun means 500 before the purchase; confirming also unpauses
        // the game.
        Assert.Equal(100, Pm.GetPlayerCash());
        Assert.True(SaveDataManager.Instance.PlayerWeaponData[W("Shotgun").RefId].WeaponPurchased);
        Assert.Equal(1f, Time.timeScale);

        // Too little cash for the grenades: the shortfall, nothing bought
        host.Run("tap OpenWeaponSelection", "wait 0.1");
        // With 100 cash, a shortfall of 700 puts the grenade at 800; neither ownership nor cash
        // changes.
        Assert.Contains("GRENADE [b][FFAA00](需要 700 更多)", Cell(host, "Grenade"));
        host.Run("tap CoinScreenClose", "tap CloseWeaponSelection", "wait 0.1");
        Assert.False(W("Grenade").IsOwned);
        Assert.Equal(100, Pm.GetPlayerCash());

        // Held fire at the ground: a shot every 0.8 s, pellet holes on the ground
        Look(30f, 0f);
        // At one shot every 0.8 s, a 2 s hold fires at 0, 0.8 and 1.6 s, leaving 3 of the 6
        // shells.
        Assert.Contains("EquippedWeaponAmmo: 3", host.Run("hold WeaponAttack", "wait 2", "release WeaponAttack", "wait 0.3", "show"));
        // Pellet holes are pooled under the PelletHole template; at least one active hole must be
        // parented to an object on the Terrain layer.
        var pellets = DecalManager.selfRef.decalTemplates.First(d => d.refName == "PelletHole").spawnedDecals;
        Assert.Contains(pellets, d => d.activeSelf && d.transform.parent.gameObject.layer == LayerMask.NameToLayer("Terrain"));

        // Emptied, the magazine reloads (2 reloads bought); once they are spent the shotgun is gone
        Assert.Contains("EquippedWeaponAmmo: 6", host.Run("hold WeaponAttack", "wait 3", "release WeaponAttack", "wait 1", "show"));
        Assert.Equal(1, W("Shotgun").RemainingReloadsAvailable);
        // A 12 s hold spends the last reload and its magazine, after which the out-of-ammo message
        // shows.
        Assert.Contains("离开 Shotguns!", host.Run("hold WeaponAttack", "wait 12", "show"));
        host.Run("release WeaponAttack");
        // The pistol is the first weapon again and the shotgun is unowned, both live and after
        // reloading from save.
        Assert.Equal("Pistol", Pm.Weapons[0].Name);
        Assert.False(W("Shotgun").IsOwned);
        TestGame.Reload();
        Assert.False(W("Shotgun").IsOwned);
    }

    [Fact]
    public void J11_ArmourDamageDeathAndRevive()
    {
        var host = InGame();
        // With 500 cash the 1,000 armour is 500 short, so confirming opens the coin screen with
        // that shortfall.
        host.Run("tap ExitVehicle", "wait 0.5", "tap OpenWeaponSelection", "wait 0.1", "tap PurchaseArmor", "wait 0.1");
        Assert.Contains("需要 500 更多", host.Run("tap PopupMessageYesButton", "wait 0.1", "show"));
        host.Run("tap CoinScreenClose");
        // After adding 1000, buying leaves 500, fills the armour bar and raises the next price by
        // 10% to 1,100.
        Pm.AdjustPlayerCash(1000);
        Assert.Contains("1,000 钱", host.Run("tap PurchaseArmor", "wait 0.1", "show"));
        host.Run("tap PopupMessageYesButton", "wait 0.1", "tap CloseWeaponSelection", "wait 0.1");
        Assert.Equal(500, Pm.GetPlayerCash());
        Assert.Equal(1f, Fm.RemainingArmor);
        Assert.Equal(1100, GameManager.Instance.GetArmorPrice());

        // Armour takes the hit first: 2.5 damage is a full bar, 0.5 of it armour, then the rest on health
        Pm.DamagePlayer(1.25f);
        // 1.25 damage is half a bar, and all of it lands on the armour, so health stays full.
        Assert.Equal(0.5f, Fm.RemainingArmor, 3);
        Assert.Equal(1f, Fm.RemainingHealth, 3);
        // 2.5 damage is a full bar: the last 0.5 of armour takes half of it, and the other half
        // brings health down to 0.5.
        Pm.DamagePlayer(2.5f);
        Assert.Equal(0f, Fm.RemainingArmor);
        Assert.Equal(0.5f, Fm.RemainingHealth, 3);

        // A car at speed runs the player over (0.2 a physics step) until he dies
        var car = new GameObject("Runaway") { layer = LayerMask.NameToLayer("EnemyVehicle") };
        car.AddComponent<BoxCollider>().size = new Vector3(2f, 1.5f, 4f);
        var body = car.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.velocity = new Vector3(0f, 0f, 10f);
        // The box is centred one metre below the player's position, so it meets him without being
        // driven there.
        car.transform.position = P.GetPosition() - Vector3.up;
        // At 0.2 a physics step, the remaining 0.5 health is gone within three steps, well inside
        // the 1 s wait; the death screen names the moving vehicle as the cause.
        var dead = host.Run("wait 1", "show");
        Assert.Contains("screens: OutOfHealth", dead);
        Assert.Contains("被移动的车辆击中", dead);
        // The car is removed before reviving so it cannot hit the revived player.
        Object.Destroy(car);
        host.Run("tap DoRevive", "wait 6", "tap DoRevive", "wait 5");
        // After two revive taps the player stands at a fixed revive point with full health.
        Assert.Equal(new Vector3(40f, 1.5f, -25f), P.GetPosition(), new VectorNear(0.1f));
        Assert.Equal(1f, Fm.RemainingHealth);
    }

    [Fact]
    public void J26_GrenadeExplodesAfterTwoSeconds()
    {
        var host = InGame();
        // The added 500 brings cash to the 800 the grenade costs.
        Pm.AdjustPlayerCash(500);
        host.Run("tap ExitVehicle", "wait 0.5", "tap OpenWeaponSelection", "wait 0.1");
        Cell(host, "Grenade");
        host.Run("tap PopupMessageYesButton", "wait 0.2");
        // The first prop registered with UnfreezeManager starts kinematic and should be freed only
        // by the blast.
        var cone = UnfreezeManager.Instance.UnfreezeRigidbodies[0].GetComponent<Rigidbody>();
        Look(60f, 0f);
        host.Run("hold WeaponAttack", "wait 0.4", "release WeaponAttack", "wait 1");
        var grenade = GameObject.Find("Grenade(Clone)");
        // The magazine's only grenade has been thrown, so ammo reads 0, and nothing has exploded
        // yet: the prop is still kinematic and the bumper undamaged.
        Assert.Equal(0, W("Grenade").RemainingAmmoCount);
        Assert.True(cone.isKinematic);
        Assert.Equal(1f, VehicleManager.Instance.GetActiveVehicleSaveData().VehicleDamage.FrontBumper);

        // With 1.6 s more, about 3 s have passed since the hold began, which is past the 2 s fuse.
        // The blast kills the player, points its effect straight up (x of 270), dents the front
        // bumper and frees the prop.
        var after = host.Run("wait 1.6", "show");
        Assert.Contains("死于爆炸", after);
        Assert.Equal(new Vector3(270f, 0f, 0f), grenade.transform.Find("Explosion").eulerAngles, new VectorNear(0.1f));
        Assert.True(VehicleManager.Instance.GetActiveVehicleSaveData().VehicleDamage.FrontBumper < 1f);
        Assert.False(cone.isKinematic);
        // A grenade is reloaded from the 3 bought reloads, leaving 2.
        Assert.Equal(1, W("Grenade").RemainingAmmoCount);
        Assert.Equal(2, W("Grenade").RemainingReloadsAvailable);
        // The fuse and the 12 s before the grenade is gone run on game time, which the death screen stops
        host.Run("tap DoRevive", "wait 6", "tap DoRevive", "wait 4");
        // Ten seconds of waits have passed since the blast, but game time stood still under the
        // death screen, so the 12 s removal has not run out.
        Assert.True(grenade != null);
        host.Run("wait 6");
        // Unity's overloaded == treats a destroyed object as null, which is why the check uses ==
        // and not a reference test.
        Assert.True(grenade == null);
    }

    [Fact]
    public void J27_WorldAndUIHelpers()
    {
        // Starts at the menu rather than through InGame, because the menu clock and the loading
        // screen are checked too.
        var host = TestGame.Fresh();
        var menu = host.Run("show");
        // The clock shows two-digit day and month, a four-digit year and four two-digit time
        // fields, then a label in the [FFFF00] colour tag.
        Assert.Matches(@"CCTVClock: \d\d/\d\d/\d{4} \d\d:\d\d:\d\d:\d\d / \[FFFF00\]四号闭路监控", menu);
        var loading = host.Run("tap StartGameMap2", "wait 1", "show");
        var spinner = GameObject.Find("LoadingSpinner");
        // The tip is either two texts joined by " / " or the Armour tip; the spinner sprite name
        // starts with spinner_.
        Assert.Matches(@"TipLabel: [^\n]+ / [^\n]+|TipLabel: Armour", loading);
        Assert.StartsWith("spinner_", spinner.GetComponent<UISprite>().spriteName);
        host.Run("wait 3", "tap SelectJoystickControls", "wait 1", "tap ExitVehicle", "wait 0.5");

        var groups = Object.FindObjectOfType<UITweenManager>().TweenGroups.Select(g => g.GroupName);
        // Assert.Subset(expected, actual) passes when every group name found is one of the six
        // listed.
        Assert.Subset(groups.ToHashSet(), new[] { "GPSArrow", "VehicleSelect", "ReturnVehicle", "ResetVehicle", "ChangeWeapon", "ExitVehicle" }.ToHashSet());
        Assert.InRange(GameObject.Find("StreetLamp").GetComponent<Light>().intensity, 0.5f, 1f);
        Assert.Equal(150f, CameraManager.Instance.MainCamera.layerCullDistances[LayerMask.NameToLayer("Dynamic Props")]);
        Assert.Equal("TreeHigh", GameObject.Find("Tree").GetComponent<Renderer>().sharedMaterial.name);

        // Bullet holes come from a pool of 8 and are reused
        Look(30f, 180f);
        // Four seconds of pistol fire makes more than eight holes, so all 8 pooled decals end up
        // active and no ninth is created.
        host.Run("hold WeaponAttack", "wait 4", "release WeaponAttack");
        var holes = DecalManager.selfRef.decalTemplates.First(d => d.refName == "BulletHole").spawnedDecals;
        Assert.Equal(8, holes.Count);
        Assert.All(holes, h => Assert.True(h.activeSelf));

        // The sun: 1000 health, each shotgun pellet 20; shot down it falls out of the world
        Pm.AdjustPlayerCash(1000);
        host.Run("tap OpenWeaponSelection", "wait 0.1");
        Cell(host, "Shotgun");
        host.Run("tap PopupMessageYesButton", "wait 0.2");
        var sun = GameObject.Find("Sun");
        // The aim starts from the camera position, not the body, so shots from the camera head
        // straight at the sun.
        P.transform.rotation = Quaternion.LookRotation(sun.transform.position - P.GetCameraPosition());
        // the pellets' spread decides how many shots it takes, so look every half second
        string shown = host.Run("hold WeaponAttack");
        // At 20 per pellet, 1000 health needs 50 pellet hits, and the spread sets how many shots
        // that takes. Up to 24 polls of 0.5 s cap the wait at 12 s, and the loop stops as soon as
        // the message appears.
        for (int i = 0; i < 24 && !shown.Contains("太阳的秘密被发现了"); i++) shown = host.Run("wait 0.5", "show");
        Assert.Contains("太阳的秘密被发现了", shown);
        host.Run("release WeaponAttack", "wait 8");
        // Eight seconds after it is shot down, the sun object has been destroyed.
        Assert.True(sun == null);
    }

    [Fact]
    public void Rules_ExplosionFalloffAndJumpingOut()
    {
        var host = InGame();
        // A max health of 1000 makes each health fraction equal damage / 1000, so small costs can
        // still be measured.
        Fm.MaxHealthFreeplay = 1000f;
        // Jumping out under 12.5 on the speed scale is free; above it costs speed / 20
        Car(Vector3.zero, new Vector3(0f, 0f, 7f));
        // The 0.05 s wait lets the new velocity take effect before the jump.
        host.Run("wait 0.05");
        GameManager.Instance.SetVehicleMode(false);
        Assert.Equal(1f, Fm.RemainingHealth);
        GameManager.Instance.SetVehicleMode(true);
        Car(Vector3.zero, new Vector3(0f, 0f, 20f));
        host.Run("wait 0.05");
        // The expected cost uses the speed the game reports. For example, a reported 20 costs 20 /
        // 20 = 1 point, which is 0.001 of the 1000 bar.
        float speed = VehicleManager.Instance.GetSpeed();
        GameManager.Instance.SetVehicleMode(false);
        Assert.Equal(1f - speed / 20f / 1000f, Fm.RemainingHealth, 5);

        // An explosion hurts the player by 1 - distance / radius of 15 * damage
        foreach (var (distance, health) in new[] { (16f, 0f), (12f, 15f), (6f, 45f) })
        {
            // Health is reset for each case so the damage does not add up. At 16 m, beyond the 15
            // radius, there is no damage. At 12 m, 1 - 12/15 = 0.2 of the damage is 15 points, so
            // full damage is 75. At 6 m, 0.6 × 75 = 45.
            Fm.ResetHealth();
            // The blast is placed along +z from the player, and a new GameObject is passed in as
            // its source.
            GameManager.Instance.DoExplosionAtPosition(P.GetPosition() + Vector3.forward * distance, new GameObject("Blast"));
            host.Run("wait 1");
            Assert.Equal(1f - health / 1000f, Fm.RemainingHealth, 4);
        }
    }

    [Fact]
    public void Rules_PricesAmmoAndReloads()
    {
        var host = InGame();
        var analytics = SaveDataManager.Instance.PlayerAnalytics;
        // Select is lazy, so each price is computed while Assert.Equal enumerates, just after that
        // element's purchase count is set. The price grows 10% per purchase: 1000, 1100, 1210,
        // 1331.
        var prices = Enumerable.Range(0, 4).Select(n => { analytics.TotalArmorPurchases = n; return GameManager.Instance.GetArmorPrice(); });
        Assert.Equal(new[] { 1000, 1100, 1210, 1331 }, prices);
        // Reset so later steps see the base price.
        analytics.TotalArmorPurchases = 0;

        // A second purchase of an owned weapon takes nothing
        Pm.AdjustPlayerCash(1500);
        // 500 + 1500 = 2000 cash, and the 800 grenade leaves 1200. The second call returns false
        // and takes nothing, and a new grenade comes with 3 reloads.
        Assert.True(Pm.PurchaseWeapon(W("Grenade").RefId));
        Assert.False(Pm.PurchaseWeapon(W("Grenade").RefId));
        Assert.Equal(1200, Pm.GetPlayerCash());
        Assert.Equal(3, W("Grenade").RemainingReloadsAvailable);

        // The pistol reloads without end; an empty magazine reloads instead of firing
        host.Run("tap ExitVehicle", "wait 0.5");
        Look(30f, 180f);
        // (held on a controller's bottom button: it fires for as long as it is held)
        Input.SetJoystickNames(new[] { "xbox controller" });
        host.Run("key JoystickButton0 down", "wait 2");
        // After 2 s, 7 to 9 of the 12 rounds have been fired.
        Assert.InRange(W("Pistol").RemainingAmmoCount, 3, 5);
        host.Run("wait 1.5", "key JoystickButton0 up", "wait 1");
        // Holding longer empties the magazine; the reload refills 12, yet the reload count stays 0
        // and the pistol stays owned.
        Assert.Equal(12, W("Pistol").RemainingAmmoCount);
        Assert.Equal(0, W("Pistol").RemainingReloadsAvailable);
        Assert.True(W("Pistol").IsOwned);
        Pm.EquipWeapon(W("Grenade").RefId);
        host.Run("wait 0.5");
        // Emptying the magazine by hand means the next press reloads instead of throwing, which
        // spends one of the 3 reloads.
        W("Grenade").RemainingAmmoCount = 0;
        host.Run("hold WeaponAttack", "wait 0.1", "release WeaponAttack");
        Assert.Null(GameObject.Find("Grenade(Clone)"));
        Assert.True(W("Grenade").IsReloading);
        Assert.Equal(2, W("Grenade").RemainingReloadsAvailable);
        // The new count is written through to the save data as well as the live weapon.
        Assert.Equal(2, SaveDataManager.Instance.PlayerWeaponData[W("Grenade").RefId].RemainingReloadsAvailable);
    }

    [Fact]
    public void Rules_AimAssistPullsOnlyTowardWhatIsInFront()
    {
        var host = InGame();
        var analytics = SaveDataManager.Instance.PlayerAnalytics;
        analytics.ForceStarterMission = false;
        analytics.DebugMode = true;
        // Marks the first five mission types as played except Shootout_NoHostages, with debug mode
        // on; OnDebugModeChanged applies the flag.
        for (int i = 0; i < 5; i++) analytics.MissionTypesPlayed[i] = i != (int)PoliceMissionManager.MissionTypes.Shootout_NoHostages;
        GameManager.Instance.OnDebugModeChanged();
        GameManager.Instance.SetAimAssist(true);
        host.Run("tap DebugPromptMission", "wait 1", "tap AcceptMission", "wait 1");
        // A huge max health keeps the player alive while standing near the gunman.
        Fm.MaxHealthFreeplay = 100000f;
        Car(new Vector3(-58f, 0f, 50f), Vector3.zero);
        host.Run("wait 9", "tap ExitVehicle", "wait 1");
        var enemy = EnemyCharacterManager.Instance.CurrentActiveEnemies[0].transform;
        // 3 degrees off a gunman in front the view turns onto him; with him behind it stays
        foreach (var (behind, turns) in new[] { (false, true), (true, false) })
        {
            // The aim runs from the player to 1.5 m above the enemy's position, then turns 3
            // degrees of yaw; behind reverses the direction.
            var toEnemy = enemy.position + Vector3.up * 1.5f - P.GetPosition();
            P.transform.rotation = Quaternion.LookRotation(behind ? -toEnemy : toEnemy) * Quaternion.Euler(0f, 3f, 0f);
            float yaw = P.transform.eulerAngles.y;
            host.Run("wait 0.5");
            // A turn counts when the yaw changes by more than 0.5 degrees in 0.5 s. DeltaAngle
            // handles the wrap at 360, so 359 to 1 is a change of 2.
            Assert.Equal(turns, Mathf.Abs(Mathf.DeltaAngle(yaw, P.transform.eulerAngles.y)) > 0.5f);
        }
    }

    /// <summary>
    /// Treats vectors as equal within a Euclidean distance, so small physics drift does not fail
    /// position asserts. GetHashCode returns 0 for every vector, so vectors that compare equal
    /// always share a hash.
    /// </summary>
    class VectorNear : System.Collections.Generic.IEqualityComparer<Vector3>
    {
        readonly float Tolerance;
        public VectorNear(float tolerance) { Tolerance = tolerance; }
        public bool Equals(Vector3 a, Vector3 b) { return (a - b).magnitude <= Tolerance; }
        public int GetHashCode(Vector3 v) { return 0; }
    }
}
