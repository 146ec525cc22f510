using UnityEngine;

using BT = ButtonHandler.ButtonType;
using ST = ScreenManager.ScreenType;

/// <summary>
/// The player's cars and what they drive on: three cars with their EVP parts, the showroom and the BikeSelect screen,
/// the driving UI (speedometer, miles, status icons, fuel, health and armour bars), two maps with their spawn points,
/// ground, water, pickups and props.
/// </summary>
public static partial class GameScene
{
    static partial void BuildVehicles()
    {
        var ingame = Screens[ST.Ingame];
        var vehicleUI = Game.VehicleModeUI[0];
        var walkingUI = Game.WalkingModeUI[0];
        var vm = VehicleMgr;
        Make<VehicleAccelButtonManager>("VehicleAccelButtonManager");
        Game.AskControlSelectionFirstLaunch = true;

        // Two maps alike: ground with water along its west side (with the water's bed), a concrete barrier across the
        // road north of the spawn, and the spawn points; the cars drive north (+z) from the main spawn, and the ground
        // ends 150 m south of it. Pickups and props are on the first map.
        for (int m = 0; m < 2; m++)
        {
            var map = Obj("Map" + (m + 1), Root, m == 0);
            Game.MapObjects.Add(map);
            VehBox("Ground", map, new Vector3(170f, -10f, 75f), new Vector3(660f, 20f, 450f), "Terrain");
            VehBox("WaterBed", map, new Vector3(-175f, -15f, 75f), new Vector3(30f, 10f, 450f), "Terrain");
            VehBox("GroundWest", map, new Vector3(-345f, -10f, 75f), new Vector3(310f, 20f, 450f), "Terrain");
            VehBox("ConcreteBarrier", map, new Vector3(0f, 1f, 201f), new Vector3(20f, 2f, 2f), "Default");
            var water = VehBox("Water", map, new Vector3(-175f, -5f, 75f), new Vector3(30f, 10f, 450f), "Water");
            water.isTrigger = true;
            water.tag = "Water";
            Game.SpawnPositions.Add(new SpawnTransforms
            {
                MainSpawnTransform = VehPoint("MainSpawn", map, new Vector3(0f, 0f, 0f), 0f),
                HospitalVehicleSpawnTransform = VehPoint("HospitalVehicleSpawn", map, new Vector3(40f, 0f, -20f), 90f),
                HospitalPlayerSpawnTransform = VehPoint("HospitalPlayerSpawn", map, new Vector3(40f, 0f, -25f), 90f)
            });
        }
        var map1 = Game.MapObjects[0];
        // Pickups: a row on the road north of the spawn, and two beside it 7 m north of the spawn for the player on foot
        foreach (var (name, x, z) in new[] { ("Bonus", 0f, 45f), ("Wrench_free", 0f, 55f), ("Fuel", 0f, 65f), ("Wrench_paid", 0f, 85f), ("Medipack", -6f, 7f), ("Bonus", -10f, 7f) })
        {
            var pickup = VehBox(name, map1, new Vector3(x, 1f, z), new Vector3(2f, 2f, 2f), "Ignore Raycast");
            pickup.isTrigger = true;
            pickup.gameObject.AddComponent<CollectableHandler>().CollectableName = name;
            if (name == "Bonus") Collectables.BonusObjects.Add(pickup.gameObject);
        }
        // Props that wake when hit, beside the road
        for (int i = 0; i < 3; i++)
        {
            var prop = VehBox("Cone" + i, Unfreeze.gameObject, new Vector3(-8f, 0.5f, 20f + 5f * i), new Vector3(0.5f, 1f, 0.5f), "Dynamic Props");
            prop.gameObject.AddComponent<MeshRenderer>();
            prop.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            prop.gameObject.AddComponent<UnfreezeOnCollision>();
        }
        Unfreeze.PopulateList();

        // The cars: vehicle 0 free with a siren, vehicle 1 to buy with cash, vehicle 2 cheap and without a siren.
        // Top speeds are in m/s; the ratings read them in the game's display units.
        var cars = Obj("PlayerVehicles");
        VehCar(cars, "Patrol Car", "Police", "Standard issue for the beat.", 0, 400, 1f, true, 40f, 6f, 0.5f, 1.7f, false);
        VehCar(cars, "Interceptor", "Highway", "Built for the chase.", 2000, 1500, 1.5f, true, 80f, 9f, 0.5f, 1.85f, true);
        VehCar(cars, "Pickup", "Civilian", "No siren, lots of room.", 400, 800, 1.2f, false, 35f, 5f, 0.3f, 1.2f, false);
        vm.PlayerSkinMaterials.Add(new Material(Shader.Find("Standard")) { name = "SkinA" });
        vm.PlayerSkinMaterials.Add(new Material(Shader.Find("Standard")) { name = "SkinB" });
        vm.VehicleBulletCollider = Make<MeshCollider>("VehicleBulletCollider");
        // Takes bullet holes and rays as the car, without pushing the car it sits in
        vm.VehicleBulletCollider.isTrigger = true;
        vm.VehicleBulletCollider.tag = "Player";
        vm.VehicleBulletCollider.gameObject.layer = LayerMask.NameToLayer("Player");

        // Driving UI: speedometer, miles, status icons with their warning lamps, siren label, repair wrench
        vm.IngameSpeedometerLabel = Label("SpeedometerLabel", vehicleUI);
        vm.IngameSpeedometerInnerBar = VehBar("SpeedometerBar", vehicleUI);
        vm.IngameTotalDriveDistanceLabel = Label("DriveDistanceLabel", vehicleUI);
        var status = Obj("VehicleStatus", vehicleUI);
        foreach (var field in typeof(VehicleStatusUIParts).GetFields())
            if (field.FieldType == typeof(UISprite))
                field.SetValue(vm.VehicleStatusUI, Make<UISprite>(field.Name, status));
        foreach (var field in typeof(VehicleStatusUIParts).GetFields())
            if (field.FieldType == typeof(UITweener))
            {
                var lamp = (UISprite)typeof(VehicleStatusUIParts).GetField(field.Name.Replace("Tween", "")).GetValue(vm.VehicleStatusUI);
                lamp.alpha = 50f / 255f;
                var tween = lamp.gameObject.AddComponent<TweenAlpha>();
                tween.from = 50f / 255f;
                tween.style = UITweener.Style.PingPong;
                tween.enabled = false;
                field.SetValue(vm.VehicleStatusUI, tween);
            }
        ingame.GetComponentInChildren<IngameLabelManager>(true).SirenLabel = Label("SirenLabel", vehicleUI);
        Keep.Add("IngameLabelManager.SpeedLabel");
        vm.RepairButtonWrench = vehicleUI.transform.Find("IngameVehicleRepair").gameObject;
        vm.RepairButtonWrench.SetActive(false);
        vm.AngryComment = Obj("AngryComment", ingame, false);
        vm.AngryCommentLabel = Label("AngryCommentLabel", vm.AngryComment);
        vm.AngryCommentAnimation = Make<UISpriteAnimation>("AngryCommentSprite", vm.AngryComment);
        vm.AngryCommentAnimation.gameObject.AddComponent<UISprite>();
        vm.WalkingReturnToVehicleButton = walkingUI.transform.Find("EnterVehicle").gameObject;
        vm.WalkingReturnToVehicleSelectionButton = Button(BT.ShowBikeSelect, walkingUI).gameObject;
        var tweens = Root.GetComponentInChildren<UITweenManager>(true) ?? Make<UITweenManager>("UITweenManager", UIRootObject);
        VehTweenGroup(tweens, "ReturnVehicle", vm.WalkingReturnToVehicleButton);
        VehTweenGroup(tweens, "VehicleSelect", vm.WalkingReturnToVehicleSelectionButton);
        VehTweenGroup(tweens, "ResetVehicle", ingame.transform.Find("FlipVehicle").gameObject);

        // Fuel (driving only), health and armour bars
        Fuel.FuelContainer = Obj("FuelContainer", vehicleUI);
        Fuel.FuelbarForeground = VehBar("Fuelbar", Fuel.FuelContainer);
        Fuel.FuelbarValueLabel = Label("FuelbarValueLabel", Fuel.FuelContainer);
        Fuel.HealthbarContainer = Obj("HealthbarContainer", ingame);
        Fuel.HealthbarForeground = VehBar("Healthbar", Fuel.HealthbarContainer);
        Fuel.HealthbarValueLabel = Label("HealthbarValueLabel", Fuel.HealthbarContainer);
        Fuel.ArmorbarContainer = Obj("ArmorbarContainer", ingame);
        Fuel.ArmorbarForeground = VehBar("Armorbar", Fuel.ArmorbarContainer);
        Fuel.ArmorbarValueLabel = Label("ArmorbarValueLabel", Fuel.ArmorbarContainer);

        // The showroom (shown with the BikeSelect screen): a model per car one unit apart along x, each with a lock
        var showroom = Obj("BikeSelectionBikes", Root, false);
        ScreenMgr.BikeSelectionBikes = showroom;
        var shop = showroom.AddComponent<BikeSelectionHandler>();
        shop.CameraTransform = Obj("ShowroomCamera", showroom).transform;
        shop.CameraTransform.position = new Vector3(0f, 500.2f, -1.2f);
        for (int i = 0; i < vm.Vehicles.Count; i++)
        {
            var model = Obj("Showroom" + vm.Vehicles[i].BikeName, showroom).transform;
            model.position = new Vector3(i, 500f, 0f);
            model.localScale = Vector3.one * 0.15f;
            shop.Vehicles.Add(model);
            var overlay = Obj("LockOverlay" + i, showroom).transform;
            overlay.position = new Vector3(i, 500.3f, -0.3f);
            shop.LockOverlays.Add(overlay);
        }

        // The BikeSelect screen: the card, select and close, the arrows and the drag area, the stat cards
        var bikeSelect = Screens[ST.BikeSelect];
        shop.BikeName = Label("BikeName", bikeSelect);
        shop.BikeDescription = Label("BikeDescription", bikeSelect);
        var touchOnly = Obj("TouchOnly", bikeSelect);
        Game.ControllerInputDisableObjects.Add(touchOnly);
        shop.BikePriceLabelTouch = Label("BikePriceLabel", touchOnly);
        shop.BikeBonusLabelTouch = Label("BikeBonusLabel", touchOnly);
        var controllerOnly = Obj("ControllerOnly", bikeSelect, false);
        Game.ControllerInputEnableObjects.Add(controllerOnly);
        shop.BikePriceLabelController = Label("BikePriceLabelController", controllerOnly);
        shop.BikeBonusLabelController = Label("BikeBonusLabelController", controllerOnly);
        Button(BT.SelectBike, bikeSelect);
        Button(BT.CloseBikeSelect, bikeSelect);
        foreach (var (name, action) in new[] { ("BikeDragArea", BikeSelectDragHandler.ClickAction.None), ("ArrowLeft", BikeSelectDragHandler.ClickAction.MoveLeft), ("ArrowRight", BikeSelectDragHandler.ClickAction.MoveRight) })
        {
            var drag = Make<BikeSelectDragHandler>(name, bikeSelect);
            drag.HandlerScript = shop;
            drag.ActionWhenClicked = action;
            drag.gameObject.AddComponent<BoxCollider>();
        }
        var updater = Make<BikeSelectUpdater>("BikeSelectUpdater", bikeSelect);
        updater.MilesDrivenLabel = Label("MilesDrivenLabel", updater.gameObject);
        for (int i = 0; i < vm.Vehicles.Count; i++)
        {
            var card = Obj("Card" + i, updater.gameObject);
            GameObject locked = Obj("Lock", card), unlocked = Obj("BackgroundCar", card);
            updater.BikeOptions.Add(new BikeSelection
            {
                UnlockMethodLabel = Label("UnlockMethod", locked), BottomLabel = Label("Bottom", unlocked),
                TopSpeedValue = Label("TopSpeed", card), StrengthValue = Label("Strength", card), MileageValue = Label("Mileage", card),
                TopSpeedInnerBar = VehBar("TopSpeedBar", card), StrengthInnerBar = VehBar("StrengthBar", card),
                LockOverlay = locked, BackgroundCar = unlocked
            });
        }
    }

    // A car: the body (Rigidbody, box collider, EVP controller, audio, tyre effects, damage), four wheels, the
    // transforms and effects VehicleData names, and the siren's lights.
    static void VehCar(GameObject parent, string name, string skin, string funFact, int price, int repairCost, float strength,
        bool siren, float topSpeed, float acceleration, float curve, float friction, bool fourWheelDrive)
    {
        var car = Obj(name, parent);
        car.tag = "Player";
        car.layer = LayerMask.NameToLayer("Player");
        var body = car.AddComponent<Rigidbody>();
        body.mass = 1200f;
        var box = car.AddComponent<BoxCollider>();
        box.center = new Vector3(0f, 1f, 0f);
        box.size = new Vector3(1.8f, 1f, 4.2f);
        var controller = car.AddComponent<EVP.VehicleController>();
        controller.maxSpeedForward = topSpeed;
        controller.maxAcceleration = acceleration;
        controller.forceCurveShape = curve;
        controller.tireFriction = friction;
        controller.wheels = new EVP.Wheel[4];
        for (int w = 0; w < 4; w++)
        {
            var wheel = Make<WheelCollider>("Wheel" + w, car);
            wheel.transform.localPosition = new Vector3(w % 2 == 0 ? -0.8f : 0.8f, 0.5f, w < 2 ? 1.4f : -1.4f);
            wheel.radius = 0.4f;
            controller.wheels[w] = new EVP.Wheel { wheelCollider = wheel, wheelTransform = wheel.transform, steer = w < 2, drive = fourWheelDrive || w >= 2 };
        }
        var audio = car.AddComponent<EVP.VehicleAudio>();
        audio.WarningTone = VehSound("WarningTone", car);
        audio.BurningSound = VehSound("BurningSound", car);
        if (siren)
        {
            audio.StingerSiren = VehSound("StingerSiren", car);
            audio.WailSiren = VehSound("WailSiren", car);
            audio.YelpSiren = VehSound("YelpSiren", car);
        }
        car.AddComponent<EVP.VehicleTireEffects>();
        var damage = car.AddComponent<EVP.VehicleDamage>();
        car.AddComponent<WaterCollisionHandler>();

        // The body mesh: a box of 18 points that dents and that the bullet collider copies
        var bodyRenderer = Make<MeshRenderer>("Body", car);
        bodyRenderer.sharedMaterial = new Material(Shader.Find("Standard")) { name = name + " Paint" };
        var mesh = new Mesh { name = name + " Body" };
        var points = new System.Collections.Generic.List<Vector3>();
        foreach (float x in new[] { -0.9f, 0f, 0.9f }) foreach (float y in new[] { 0.5f, 1.5f }) foreach (float z in new[] { -2.1f, 0f, 2.1f }) points.Add(new Vector3(x, y, z));
        mesh.vertices = points.ToArray();
        damage.bodyMesh = bodyRenderer.gameObject.AddComponent<MeshFilter>();
        damage.bodyMesh.sharedMesh = mesh;

        var sirenHandler = Make<SirenHandler>("SirenLights", car);
        if (siren)
            for (int i = 0; i < 2; i++) sirenHandler.SirenLights.Add(Make<Light>(i == 0 ? "Red" : "Blue", sirenHandler.gameObject, false).gameObject);
        var driver = Obj("Driver", car);
        VehicleMgr.Vehicles.Add(new VehicleData
        {
            BikeName = name, SkinName = skin, FunFact = funFact, InAppPurchaseProductId = "", InAppPurchaseDiscountedId = "",
            Price = price, RepairCost = repairCost, Strength = strength,
            Container = car, CarScript = car.AddComponent<VehicleHandler>(), Siren = sirenHandler, SelfRigidbody = body,
            Camera3rdPersonTransform = VehPoint("Camera3rdPerson", car, new Vector3(0f, 1f, 0f), 0f),
            Camera1stPersonTransform = VehPoint("Camera1stPerson", car, new Vector3(-0.4f, 1.3f, 0.2f), 0f),
            HoseConnectionPoint = VehPoint("HoseConnection", car, new Vector3(0f, 1f, -2.1f), 0f),
            ExitTransform = VehPoint("Exit", car, new Vector3(-2.5f, 0f, 0f), 0f),
            DamageSmoke = Make<ParticleSystem>("DamageSmoke", car), DamageFire = Make<ParticleSystem>("DamageFire", car),
            DamageExplosion = Obj("DamageExplosion", car, false),
            PlayerModelContainer = driver, PlayerModelRenderer = driver.AddComponent<MeshRenderer>(), VehicleBodyRenderer = bodyRenderer
        });
    }

    static BoxCollider VehBox(string name, GameObject parent, Vector3 position, Vector3 size, string layer)
    {
        var box = Make<BoxCollider>(name, parent);
        box.transform.position = position;
        box.size = size;
        box.gameObject.layer = LayerMask.NameToLayer(layer);
        return box;
    }

    static Transform VehPoint(string name, GameObject parent, Vector3 localPosition, float yaw)
    {
        var point = Obj(name, parent).transform;
        point.localPosition = localPosition;
        point.localRotation = Quaternion.Euler(0f, yaw, 0f);
        return point;
    }

    static AudioSource VehSound(string name, GameObject parent)
    {
        var source = Make<AudioSource>(name, parent);
        source.clip = Clip(name, 2f);
        source.loop = name != "WarningTone";
        return source;
    }

    // A bar's inner widget, anchored to its background so its width follows the fraction set on the right anchor.
    static UIWidget VehBar(string name, GameObject parent)
    {
        var back = Make<UIWidget>(name, parent);
        back.width = 200;
        var inner = Make<UIWidget>(name + "Inner", back.gameObject);
        inner.SetAnchor(back.gameObject, 0f, 0f, 1f, 1f);
        return inner;
    }

    // A pulsing tween on a button, in a named group of the tween manager, stopped until the game starts the group.
    static void VehTweenGroup(UITweenManager manager, string name, GameObject target)
    {
        var tween = target.AddComponent<TweenScale>();
        tween.to = Vector3.one * 1.2f;
        tween.style = UITweener.Style.PingPong;
        tween.enabled = false;
        manager.TweenGroups.Add(new TweenGroup { GroupName = name, Tweens = { tween } });
    }
}
