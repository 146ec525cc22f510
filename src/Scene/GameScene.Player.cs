using UnityEngine;

using BT = ButtonHandler.ButtonType;
using ST = ScreenManager.ScreenType;

/// <summary>
/// The player on foot and his weapons: the walking controls, the weapon HUD and selection grid, the grenade, the decal
/// pool, the tween groups the game flashes its buttons with, and the small world and UI helpers.
/// </summary>
public static partial class GameScene
{
    static partial void BuildPlayer()
    {
        var ingame = Screens[ST.Ingame];
        var walkingUI = Game.WalkingModeUI[0];
        var pm = PlayerMgr;
        var templates = Obj("PlayerTemplates", null, false);
        var uiTemplates = Obj("WeaponSelectTemplates", UIRootObject, false);

        // The player: a trigger on the WalkingPlayer layer, inactive until he leaves the car (his OnEnable equips the
        // weapon the grid has sorted first). His eyes are his own position, 1.5 above the ground.
        var player = Make<PlayerHandler>("Player", null, false);
        player.gameObject.layer = LayerMask.NameToLayer("WalkingPlayer");
        var body = player.gameObject.AddComponent<CapsuleCollider>();
        body.isTrigger = true;
        body.center = new Vector3(0f, -0.75f, 0f);
        body.height = 1.8f;
        player.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        player.CameraTransform = Obj("PlayerCamera", player.gameObject).transform;
        player.ImpactSourceLayers = LayerMask.GetMask("EnemyVehicle", "Dynamic Props");
        Game.Player = player;
        pm.GroundLayers = LayerMask.GetMask("Terrain");
        pm.ObstacleLayers = LayerMask.GetMask("Terrain", "Trees", "Dynamic Props", "Player", "EnemyVehicle");
        pm.ExitVehicleObstacleLayers = LayerMask.GetMask("Default", "Trees", "Dynamic Props", "EnemyVehicle");
        pm.BulletHitLayers = LayerMask.GetMask("Default", "Player", "EnemyVehicle", "Dynamic Props", "Terrain", "Trees", "Enemy");
        pm.WeaponSoundSource = Make<AudioSource>("WeaponSound", player.CameraTransform.gameObject);
        pm.FootstepSoundSource = Make<AudioSource>("FootstepSound", player.gameObject);
        pm.DirtFootstepAudioClips.Add(Clip("DirtStep", 0.3f));
        pm.StoneFootstepAudioClips.Add(Clip("StoneStep", 0.3f));
        pm.OverwaterMovementAudioClips.Add(Clip("Swim", 0.5f));
        pm.UnderwaterMovementAudioClips.Add(Clip("Dive", 0.5f));

        // The grenade: a small body that falls and rolls out, explodes after 2 s and is gone after 12 s
        var grenade = Make<FragGrenadeHandler>("Grenade", templates);
        grenade.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        grenade.gameObject.AddComponent<MeshRenderer>();
        grenade.gameObject.AddComponent<SphereCollider>().radius = 0.1f;
        grenade.gameObject.AddComponent<Rigidbody>().drag = 0.5f;
        grenade.ExplosionParticles = Obj("Explosion", grenade.gameObject, false);
        grenade.ExplosionParticles.AddComponent<ParticleSystem>();
        grenade.ExplosionParticles.AddComponent<KeepUpright>().KeepRot = new Vector3(-90f, 0f, 0f);
        grenade.ExplosionParticles.AddComponent<SelfDestruct>().LiveTime = 3f;

        // Three weapons: a free pistol, a shotgun to buy (RefId 1, which the tutorial offers) and grenades, whose
        // short reach misses so the throw spawns a grenade
        var hand = player.CameraTransform.gameObject;
        Weapon(hand, "Pistol", 0, 5, 250f, 12, 0, 0.25f, "BulletHole", true);
        var shotgun = Weapon(hand, "Shotgun", 400, 20, 250f, 6, 2, 0.8f, "PelletHole", true).WeaponGunSettings;
        shotgun.DoBulletsFragmentation = true;
        shotgun.WeaponBarrelSpinHandler = Make<MinigunBarrelSpinHandler>("ShotgunBarrels", hand);
        var grenades = Weapon(hand, "Grenade", 800, 0, 1f, 1, 3, 1f, "", false);
        grenades.ImpactTimeOffset = 0.3f;
        grenades.ImpactDuplicateTemplate = grenade.gameObject;
        grenades.ImpactDuplicateTransform = Obj("ThrowPoint", hand).transform;
        grenades.ImpactDuplicateTransform.localPosition = new Vector3(0.3f, -0.3f, 0.8f);
        grenades.ThrowVelocity = 20f;
        foreach (var name in new[] { "BulletHole", "PelletHole" })
            Decals.decalTemplates.Add(new DecalStorage { refName = name, prefab = Make<MeshRenderer>(name, templates).gameObject, poolAmount = 8, maxSpawn = 8 });

        // On foot: the weapon HUD, the cash, the damage overlay, the d-pad, the joystick, the attack button (held)
        // and the drag area that looks around (and turns the camera when driving)
        var hud = Obj("ActiveWeapon", walkingUI);
        ScreenMgr.ActiveWeapon = hud;
        pm.EquippedWeaponIconUI = Make<UISprite>("EquippedWeaponIcon", hud);
        pm.EquippedWeaponNameUI = Label("EquippedWeaponName", hud);
        pm.EquippedWeaponAmmoUI = Label("EquippedWeaponAmmo", hud);
        pm.MoneyUIPlayerLabel = Label("MoneyUIPlayerLabel", walkingUI);
        pm.MoneyUIVehicleLabel = Label("MoneyUIVehicleLabel", Game.VehicleModeUI[0]);
        pm.MoneyUIVehicleSelectLabel = Label("MoneyUIVehicleSelectLabel", Screens[ST.BikeSelect]);
        pm.JobCompletedUIVehicleSelectLabel = Label("JobCompletedUIVehicleSelectLabel", Screens[ST.BikeSelect]);
        pm.DamageScreen = Make<UISprite>("DamageScreen", ingame);
        pm.DamageScreen.alpha = 0f;
        foreach (PlayerMovementButtonHandler.Type type in System.Enum.GetValues(typeof(PlayerMovementButtonHandler.Type)))
        {
            var move = Make<PlayerMovementButtonHandler>(type.ToString(), walkingUI);
            move.ButtonType = type;
            move.gameObject.AddComponent<BoxCollider>();
        }
        var joystick = Make<Joystick_NGUI>("Joystick", walkingUI);
        joystick.gameObject.AddComponent<BoxCollider>();
        joystick.JoystickObject = Make<UISprite>("JoystickKnob", joystick.gameObject).gameObject;
        var attack = walkingUI.transform.Find("WeaponAttack").gameObject;
        attack.AddComponent<WeaponAttackButtonHandler>();
        pm.AttackButtons.Add(attack.AddComponent<UISprite>());
        Make<PlayerDragListener>("DragArea", ingame).gameObject.AddComponent<BoxCollider>();

        // Weapon selection (in game, paused): the grid of weapon cells, then the armour and more-cash cells
        var selection = Obj("WeaponSelection", ingame, false);
        ScreenMgr.WeaponSelection = selection;
        Button(BT.CloseWeaponSelection, selection);
        pm.MoneyUIShopLabel = Label("MoneyUIShopLabel", selection);
        pm.WeaponSelectContainer = Make<UIWidget>("WeaponSelectContainer", selection).transform;
        var cell = Make<WeaponIconHandler>("WeaponSelect", uiTemplates);
        cell.gameObject.AddComponent<UIWidget>();
        cell.gameObject.AddComponent<BoxCollider>();
        cell.Icon = Make<UISprite>("Icon", cell.gameObject);
        cell.Name = Label("Name", cell.gameObject);
        cell.Price = Label("Price", cell.gameObject);
        cell.MainBG = Make<UISprite>("MainBG", cell.gameObject);
        cell.BottomBG = Make<UISprite>("BottomBG", cell.gameObject);
        pm.WeaponSelectPrefab = cell.gameObject;
        var armor = Button(BT.PurchaseArmor, uiTemplates).gameObject;
        armor.AddComponent<UIWidget>();
        Label("ArmorName", armor, "Armour");
        Label("ArmorPrice", armor).gameObject.AddComponent<ArmorPriceLabelHandler>();
        pm.ArmorPrefab = armor;
        var coins = Button(BT.CoinScreenOpen, uiTemplates).gameObject;
        coins.AddComponent<UIWidget>();
        Label("MoreCoinsName", coins, "More cash");
        pm.MoreCoinsPrefab = coins;

        // The tween groups the game flashes buttons with (the vehicle part adds those of the car buttons)
        var tweens = Root.GetComponentInChildren<UITweenManager>(true) ?? Make<UITweenManager>("UITweenManager", UIRootObject);
        foreach (var (group, target) in new[] { ("GPSArrow", Make<UISprite>("GPSArrow", ingame).gameObject),
            ("ChangeWeapon", ingame.transform.Find("OpenWeaponSelection").gameObject), ("ExitVehicle", Game.VehicleModeUI[0].transform.Find("ExitVehicle").gameObject) })
        {
            var tween = target.AddComponent<TweenScale>();
            tween.to = Vector3.one * 1.2f;
            tween.style = UITweener.Style.PingPong;
            tween.enabled = false;
            tweens.TweenGroups.Add(new TweenGroup { GroupName = group, Tweens = { tween } });
        }

        // UI helpers: the loading tip and spinner, the CCTV clock over the menu's camera view
        var loading = Screens[ST.Loading];
        var tips = Make<RandomTipGenerator>("Tip", loading);
        tips.TipLabel = Label("TipLabel", tips.gameObject);
        tips.TipSprite = Make<UISprite>("TipSprite", tips.gameObject);
        tips.TipList.Add(new Tip { TipMessage = @"Leave the car to use your weapons.\nBuy more in the weapon shop.", TipSprite = "tip_weapons" });
        tips.TipList.Add(new Tip { TipMessage = @"Armour takes the hits before your health does.", TipSprite = "tip_armour" });
        var spinner = Make<UISprite>("LoadingSpinner", loading);
        spinner.gameObject.AddComponent<UISpriteAnimationList>().SpriteNames.AddRange(new[] { "spinner_0", "spinner_1", "spinner_2", "spinner_3" });
        Label("CCTVClock", Screens[ST.Menu]).gameObject.AddComponent<CCTVCamTimeLabelUpdate>();

        // World helpers: the sun (a flare, shot down with 1000 hits of damage), a flickering lamp, a tree beside the
        // first map's road (close enough to the car to block its door 10 m north of the spawn), the cameras' culling
        var sun = Make<SunHandler>("Sun");
        sun.tag = "Sun";
        sun.transform.position = new Vector3(0f, 60f, 150f);
        sun.gameObject.AddComponent<LensFlare>();
        sun.gameObject.AddComponent<MeshRenderer>().enabled = false;
        var sunCollider = sun.gameObject.AddComponent<SphereCollider>();
        sunCollider.radius = 10f;
        sunCollider.isTrigger = true;
        var lamp = Make<Light>("StreetLamp", Game.MapObjects[0]);
        lamp.transform.position = new Vector3(6f, 5f, 10f);
        lamp.gameObject.AddComponent<LightFlicker>();
        var tree = Make<BoxCollider>("Tree", Game.MapObjects[0]);
        tree.gameObject.layer = LayerMask.NameToLayer("Trees");
        tree.transform.position = new Vector3(-3.7f, 3f, 10f);
        tree.size = new Vector3(1f, 6f, 4f);
        tree.gameObject.AddComponent<MeshRenderer>();
        tree.gameObject.AddComponent<SwitchMaterialForDeviceTier>().HighTierReplacementMaterials.Add(new Material(Shader.Find("Standard")) { name = "TreeHigh" });
        var limits = Cameras.MainCamera.gameObject.AddComponent<LimitRenderDistance>();
        foreach (var layer in new[] { "Dynamic Props", "Enemy", "Trees" }) limits.RenderLimitData.Add(new LayerRenderLimitData { LayerName = layer, RenderDistance = 150f });
        // The showroom's own camera (it shows with the BikeSelect screen) leaves out the trees of the map far below
        var showroom = ScreenMgr.BikeSelectionBikes.GetComponent<BikeSelectionHandler>().CameraTransform.gameObject;
        showroom.AddComponent<Camera>();
        showroom.AddComponent<LimitTreeRenderDistance>();
        Root.AddComponent<DontDestroyOnLoad>();
    }

    // A weapon with its view model under the player's camera, its legacy clips (equip, idle, attack, reload) and sounds.
    static WeaponData Weapon(GameObject hand, string name, int price, int damage, float range, int ammo, int reloads, float cooldown, string decal, bool flash)
    {
        var model = Obj(name + "ViewModel", hand);
        var animation = model.AddComponent<Animation>();
        var weapon = new WeaponData
        {
            Name = name, IconSprite = name.ToLower() + "_icon", AttackButtonSprite = name.ToLower() + "_attack", Price = price,
            ViewModel = model, WeaponAnimation = animation, Damage = damage, AttackRange = range, TotalAmmoCount = ammo,
            ReloadsAvailablePerPurchase = reloads, AttackCooldown = cooldown, ImpactDecal = decal, WeaponGunSettings = new GunSettings(),
            EquipAnimationClip = WeaponClip(animation, name + "Equip", 0.3f), IdleAnimationClip = WeaponClip(animation, name + "Idle", 1f),
            AttackAnimationClip = WeaponClip(animation, name + "Attack", cooldown * 0.8f), ReloadAnimationClip = WeaponClip(animation, name + "Reload", 1f)
        };
        weapon.AttackAudioClips.Add(Clip(name + "Fire", 0.3f));
        weapon.ReloadAudioClips.Add(Clip(name + "Reload", 1f));
        weapon.ImpactAudioClip.Add(Clip("Impact", 0.2f));
        if (flash)
        {
            weapon.WeaponGunSettings.GunMuzzleFlash = Make<MuzzleFlash>("MuzzleFlash", model);
            weapon.WeaponGunSettings.GunMuzzleFlash.gameObject.AddComponent<MeshRenderer>().enabled = false;
        }
        PlayerMgr.Weapons.Add(weapon);
        return weapon;
    }

    static AnimationClip WeaponClip(Animation animation, string name, float length)
    {
        var clip = new AnimationClip { name = name, length = length };
        animation.AddClip(clip, name);
        return clip;
    }
}
