/*
 * Fills every screen's UI using the objects GameScene.Build has already made: the screen objects,
 * the popup and the in-game message managers. It then hands the new widgets to the managers'
 * fields. Each screen is built with Button, Label and Make, which name every object after its
 * action or role. The small helpers below repeat the setup shared by pedals, refuel buttons, store
 * prices and controller highlights. Fields left unset here get blank placeholders later, when
 * Build runs FillPlaceholders.
 */
using System.Collections.Generic;

using UnityEngine;

using BT = ButtonHandler.ButtonType;
using ST = ScreenManager.ScreenType;

/// <summary>
/// The scene's screens: the buttons, labels, popups and control containers each screen offers.
/// </summary>
public static partial class GameScene
{
    /// <summary>
    /// Runs from Build after the screen objects, Popup and IngameMessages exist, and before the
    /// world, vehicles and player are built. Every Screens lookup here needs a type other than
    /// Unknown, which has no entry.
    /// </summary>
    static partial void BuildUI()
    {
        Game.NGUIUIRoot = UIRootObject.AddComponent<UIRoot>();
        // A single orthographic camera carrying NGUI's UICamera both shows the UI and delivers
        // taps to colliders. GameManager and CameraManager each get a reference to it.
        var uiCamera = Make<Camera>("UICamera", UIRootObject);
        uiCamera.orthographic = true;
        uiCamera.gameObject.AddComponent<UICamera>();
        Game.NGUIUICamera = uiCamera;
        Cameras.MainUICamera = uiCamera;
        Cameras.MainUIPanel = UIRootObject.AddComponent<UIPanel>();
        // The in-game screen gets its own UIPanel, so its widgets draw in a panel separate from
        // the main one on the root.
        Cameras.IngameUIPanel = Screens[ST.Ingame].AddComponent<UIPanel>();

        // Menu
        var menu = Screens[ST.Menu];
        // The unlock-everything offer: its button and countdown label, gone once anything is bought.
        var offer = Make<HideIfPremium>("UnlockOffer", menu).gameObject;
        // The buttons join the menu's controller highlight in this order. The unlock button sits
        // under the offer object, so it hides with the offer but is still a highlight row.
        var menuButtons = Highlight(menu, ST.Menu, Button(BT.StartGameMap1, menu), Button(BT.StartGameMap2, menu), Button(BT.OptionsMenu, menu),
            Button(BT.UnlockAllButtonPage, offer), Button(BT.AboutMoney, menu), Button(BT.MoreGames, menu));
        // The cross-promotion ad becomes a seventh highlight row after the six buttons. That row
        // holds a texture and a handler instead of a ButtonHandler, and the BoxCollider lets
        // NGUI's camera hit it.
        var crossPromo = Make<IAS_Handler>("CrossPromoAd", menu);
        crossPromo.AdURL = Game.MoreGamesURL;
        crossPromo.gameObject.AddComponent<BoxCollider>();
        menuButtons.Buttons.Add(new ScreenButtons { IASTexture = crossPromo.gameObject.AddComponent<UITexture>(), IASHandler = crossPromo });
        // The mini button's label also sits on the offer object, so it hides along with it.
        Make<UnlockAllMiniButtonHandler>("UnlockAllMini", offer).textLabel = Label("UnlockAllMiniLabel", offer);

        // In game: the buttons of both modes, the control containers and the debug buttons
        var ingame = Screens[ST.Ingame];
        // These buttons sit straight under the in-game screen, so they show in both vehicle and
        // walking mode.
        foreach (var action in new[] { BT.PauseGame, BT.NextCameraAngle, BT.ChangeControls, BT.ShowBikeSelect, BT.FlipVehicle, BT.OpenWeaponSelection, BT.AboutMoney })
            Button(action, ingame);
        // Vehicle controls start active and walking controls start inactive, so the screen opens
        // in vehicle mode. Each container is added to the GameManager list that matches its mode.
        var vehicleUI = Obj("VehicleModeUI", ingame);
        foreach (var action in new[] { BT.ExitVehicle, BT.IngameVehicleRepair, BT.AboutStatusWarnings })
            Button(action, vehicleUI);
        // The siren button gets a sprite of its own; no Highlight call gives it one here.
        Button(BT.ToggleSiren, vehicleUI).gameObject.AddComponent<UISprite>();
        Game.VehicleModeUI.Add(vehicleUI);
        var walkingUI = Obj("WalkingModeUI", ingame, false);
        Button(BT.EnterVehicle, walkingUI);
        // Attack fires on press rather than on click, so it acts as soon as the finger goes down.
        Button(BT.WeaponAttack, walkingUI, ButtonHandler.EventType.OnPress);
        Game.WalkingModeUI.Add(walkingUI);
        // There are three control schemes, each in its own container and all starting hidden. Only
        // the button-press scheme gets the turn pedals; the steering and tilt schemes carry just
        // accelerator and brake.
        Game.ButtonPressControlsContainer = Pedals("ButtonPressControls", ingame, true);
        Game.ButtonSteerControlsContainer = Pedals("ButtonSteerControls", ingame, false);
        // The steering wheel lives in the steering container, so it hides whenever that scheme
        // does.
        Make<SteeringWheel>("SteeringWheel", Game.ButtonSteerControlsContainer).gameObject.AddComponent<BoxCollider>();
        Game.TiltControlsContainer = Pedals("TiltControls", ingame, false);
        // The debug buttons start inactive and are handed to GameManager through its DebugButtons
        // list.
        var debugButtons = Obj("DebugButtons", ingame, false);
        foreach (var action in new[] { BT.DebugGetMoreMoney, BT.DebugPromptMission, BT.DebugCompleteMission, BT.DebugNukeDataAndPurchases })
            Button(action, debugButtons);
        Game.DebugButtons.Add(debugButtons);
        // The log overlay stays hidden until its tap pattern
        Make<DebugLogger>("DebugLogger").Settings = new LoggerSettings { StartHidden = true };
        // In each pair the first object starts active. Right-handed and touch-only layouts
        // therefore show by default, while left-handed and controller-only layouts start off.
        Game.RightHandedObjects.Add(Obj("RightHandedLayout", ingame));
        Game.LeftHandedObjects.Add(Obj("LeftHandedLayout", ingame, false));
        Game.ControllerInputDisableObjects.Add(Obj("TouchOnlyUI", ingame));
        Game.ControllerInputEnableObjects.Add(Obj("ControllerOnlyUI", ingame, false));
        // The crosshair is a child of the walking container, so it hides whenever the walking
        // controls do.
        Cameras.CrosshairWidget = Make<UIWidget>("Crosshair", walkingUI);
        // The flash gets a UIWidget so that TweenAlpha has a rect to fade. It starts disabled so
        // it does not play by itself.
        Game.BikeSelectFlash = Make<TweenAlpha>("BikeSelectFlash", ingame);
        Game.BikeSelectFlash.gameObject.AddComponent<UIWidget>();
        Game.BikeSelectFlash.enabled = false;
        Make<IngameLabelManager>("IngameLabels", ingame);
        // The message panel and label hang under IngameMessages, which sits on the UI root rather
        // than on any screen.
        IngameMessages.MessageContainer = Make<UIPanel>("MessageContainer", IngameMessages.gameObject);
        IngameMessages.MessageLabel = Label("MessageLabel", IngameMessages.MessageContainer.gameObject);

        // Pause, backscreen, control select
        Highlight(Screens[ST.Pause], ST.Pause, Button(BT.UnPauseGame, Screens[ST.Pause]), Button(BT.GoMainMenu, Screens[ST.Pause]),
            Button(BT.OptionsMenu, Screens[ST.Pause]), Button(BT.ChangeControls, Screens[ST.Pause]));
        // The highlight handlers these calls return are not kept; each one stays as a component on
        // its own screen.
        Highlight(Screens[ST.Backscreen], ST.Backscreen, Button(BT.BackscreenResume, Screens[ST.Backscreen]),
            Button(BT.BackscreenQuit, Screens[ST.Backscreen]), Button(BT.BackscreenRate, Screens[ST.Backscreen]));
        var controls = Screens[ST.ControlSelectAdvanced];
        Highlight(controls, ST.ControlSelectAdvanced, Button(BT.SelectJoystickControls, controls), Button(BT.SelectTiltControls, controls),
            Button(BT.SelectSteeringControls, controls));

        // Out of fuel and out of health: the refuel and revive buttons fill up while the player waits
        Refuel(Screens[ST.OutOfFuel], "DoRefuel", RefuelingButton.Type.Fuel);
        // This is the same refuel button as on the out-of-fuel screen, differing only in its name
        // and in the Water type.
        Refuel(Screens[ST.OutOfHealth], "DoRevive", RefuelingButton.Type.Water);
        Fuel.DeathScreenLabel = Label("DeathScreenLabel", Screens[ST.OutOfHealth]);

        // Store: unlock everything and the coin packs
        var unlock = Screens[ST.UnlockEverything];
        Button(BT.UnlockEverythingPurchase, unlock);
        Button(BT.ShowBikeSelect, unlock);
        Make<UISprite>("OwnedMark", unlock).gameObject.AddComponent<HideIfOwned>();
        // The handler sits on the UI root, which is active, rather than on a screen, which starts
        // inactive. Its time labels span the unlock and more-coins screens, and its two price
        // labels sit side by side, one for touch and one for controller.
        var unlockHandler = Make<UnlockEverythingHandler>("UnlockEverythingHandler", UIRootObject);
        unlockHandler.timeRemainingLabel = Label("TimeRemaining", unlock);
        unlockHandler.timeRemainingLabelMoreMoney = Label("TimeRemainingMoreMoney", Screens[ST.MoreCoins]);
        unlockHandler.priceLabelTouch = Label("PriceTouch", unlock);
        unlockHandler.priceLabelController = Label("PriceController", unlock);
        var coins = Screens[ST.MoreCoins];
        Make<MoreCoinsScreenManager>("MoreCoinsScreenManager", UIRootObject).MessageLabel = Label("MoreCoinsMessage", coins);
        // Four coin packs. BT.CoinPack1 + i needs CoinPack1 through CoinPack4 to be consecutive
        // enum values. Pack i gets the store name coinpack(i+1) and price id i, so the last pack
        // is coinpack4 with id 3.
        for (int i = 0; i < 4; i++)
        {
            Button(BT.CoinPack1 + i, coins);
            Price(coins, "coinpack" + (i + 1), i);
        }
        // The unlock-everything item takes id 4, after the coin packs. By Price's formulas it
        // lists at $11.99 for the high price and $5.99 for the active price.
        Price(unlock, "allvehicles", 4);
        // The remove-ads items go straight into the billing list with fixed prices, without a
        // price handler of their own.
        Billing.ItemList.Add(new IABInventory("removeads_highprice", "removeads", "$3.99"));
        Billing.ItemList.Add(new IABInventory("removeads_activeprice", "removeads", "$1.99"));
        Button(BT.CoinScreenClose, coins);
        Button(BT.CoinScreenOpen, coins);
        // Three ad objects sit under the randomizer on the menu, all inactive as made, and the
        // randomizer keeps them in its list.
        var ads = Make<InAppPurchaseAdsRandomizer>("InAppPurchaseAds", Screens[ST.Menu]);
        for (int i = 0; i < 3; i++) ads.InAppPurchaseAds.Add(Obj("InAppPurchaseAd" + i, ads.gameObject, false));

        // Options
        var options = Screens[ST.Options];
        // One toggle per ToggleAction value, named after that value, each with a check sprite
        // child and a collider for taps. Adding a value to the enum adds a toggle here.
        foreach (ToggleButtonHandler.ToggleAction action in System.Enum.GetValues(typeof(ToggleButtonHandler.ToggleAction)))
        {
            var toggle = Make<ToggleButtonHandler>(action.ToString(), options);
            toggle.ButtonAction = action;
            toggle.CheckCrossSprite = Make<UISprite>("CheckCross", toggle.gameObject);
            toggle.gameObject.AddComponent<BoxCollider>();
        }
        var handed = Button(BT.ToggleHandedMode, options);
        Game.HandedModeLabel = Label("HandedModeLabel", options);
        // The bar becomes the middle row of the options highlight. Highlight adds handed mode and
        // back, then Insert at index 1 puts the bar between them, with IsTurnSensitivity set and
        // the bar's own sprite as the row sprite.
        var sensitivity = Make<SensitivityBarHandler>("SensitivityBar", options);
        sensitivity.InnerBar = Make<UIWidget>("InnerBar", sensitivity.gameObject);
        sensitivity.gameObject.AddComponent<BoxCollider>();
        // The controller's rows: handed mode, the sensitivity bar (turned by the stick), back
        Highlight(options, ST.Options, handed, Button(BT.OptionsBack, options)).Buttons.Insert(1,
            new ScreenButtons { ButtonSprite = sensitivity.gameObject.AddComponent<UISprite>(), IsTurnSensitivity = true });

        // The popup
        Popup.Container = Obj("Container", Popup.gameObject, false);
        // The title and body labels sit in the container, so the whole popup shows and hides with
        // it.
        Popup.TitleLabel = Label("Title", Popup.Container);
        Popup.BodyLabel = Label("Body", Popup.Container);
        // The Yes and No button objects double as their containers, and their labels are added
        // below as children of them.
        Popup.YesContainer = Button(BT.PopupMessageYesButton, Popup.Container).gameObject;
        Popup.NoContainer = Button(BT.PopupMessageNoButton, Popup.Container).gameObject;
        // OK is a plain container holding a second button with the Yes action. It is renamed
        // because Button names every object after its action, and pressing OK triggers the same
        // action as Yes.
        Popup.OkContainer = Obj("Ok", Popup.Container);
        Button(BT.PopupMessageYesButton, Popup.OkContainer).name = "PopupMessageOkButton";
        Popup.YesLabel = Label("YesLabel", Popup.YesContainer);
        Popup.NoLabel = Label("NoLabel", Popup.NoContainer);
        Popup.OkLabel = Label("OkLabel", Popup.OkContainer);
        // Drawn over the popup's buttons, it catches taps while it shows
        Popup.ClickBlockWidget = Make<UIWidget>("ClickBlock", Popup.Container, false);
        // The click blocker starts inactive at depth 10, above the popup buttons. Its fade runs
        // from TweenAlpha's default of 1 down to 0 in a quarter of a second.
        Popup.ClickBlockWidget.depth = 10;
        Popup.ClickBlockWidget.gameObject.AddComponent<BoxCollider>();
        var fade = Popup.ClickBlockWidget.gameObject.AddComponent<TweenAlpha>();
        fade.to = 0f;
        fade.duration = 0.25f;
        Popup.ClickBlockTween = fade;
        // The popup's highlight uses ST.Unknown, the only type with no screen object, and
        // IsPopupMessage marks it apart from the screen handlers. Only Yes and No join it; the OK
        // button does not.
        Highlight(Popup.Container, ST.Unknown, Popup.YesContainer.GetComponent<ButtonHandler>(), Popup.NoContainer.GetComponent<ButtonHandler>())
            .IsPopupMessage = true;
    }

    /// <summary>
    /// Makes an inactive container of pedal handlers. It gets one handler per
    /// VehicleAccelButtonManager.Type value when turnButtons is true, and otherwise only
    /// Accelerator and Break; each handler gets a collider for taps.
    /// </summary>
    static GameObject Pedals(string name, GameObject parent, bool turnButtons)
    {
        var container = Obj(name, parent, false);
        foreach (VehicleAccelButtonManager.Type type in System.Enum.GetValues(typeof(VehicleAccelButtonManager.Type)))
            if (turnButtons || type == VehicleAccelButtonManager.Type.Accelerator || type == VehicleAccelButtonManager.Type.Break)
            {
                var pedal = Make<VehicleAccelButtonHandler>(type.ToString(), container);
                pedal.ButtonType = type;
                pedal.gameObject.AddComponent<BoxCollider>();
            }
        return container;
    }

    /// <summary>
    /// Builds one refuel-style button with a label, a sprite and a meter as its children. Its wait
    /// and ready label colours are set to gray and white.
    /// </summary>
    static void Refuel(GameObject screen, string name, RefuelingButton.Type type)
    {
        var button = Make<RefuelingButton>(name, screen);
        button.SelectedType = type;
        button.FuelingLabel = Label("FuelingLabel", button.gameObject);
        button.FuelingSprite = Make<UISprite>("FuelingSprite", button.gameObject);
        button.RefuelMeter = Make<UIWidget>("RefuelMeter", button.gameObject);
        button.LabelWaitColor = Color.gray;
        button.LabelReadyColor = Color.white;
        button.gameObject.AddComponent<BoxCollider>();
    }

    /// <summary>
    /// Adds a price label handler for one store item, registers it with IAB_Manager and lists two
    /// price tiers. For id 0 the high price is $3.99 and the active price $1.99; for id 3 they are
    /// $9.99 and $4.99.
    /// </summary>
    static void Price(GameObject parent, string iabName, int id)
    {
        var price = Make<IAB_PriceHandler>(iabName + "Price", parent);
        price.IABName = iabName;
        price.Id = id;
        price.SelfUILabel = price.gameObject.AddComponent<UILabel>();
        Billing.PriceHandlers.Add(price);
        Billing.ItemList.Add(new IABInventory(iabName + "_highprice", iabName, "$" + (id * 2 + 3.99f).ToString("0.00")));
        Billing.ItemList.Add(new IABInventory(iabName + "_activeprice", iabName, "$" + (id + 1.99f).ToString("0.00")));
    }

    // The controller's highlight over a screen's buttons.
    static ScreenOptionHighlightHandler Highlight(GameObject screen, ST type, params ButtonHandler[] buttons)
    {
        // The handler goes on the screen object itself. Each button becomes a row in argument
        // order, reusing the button's UISprite or adding one so every row has a sprite to
        // highlight.
        var handler = screen.AddComponent<ScreenOptionHighlightHandler>();
        handler.ScreenType = type;
        foreach (var button in buttons)
            handler.Buttons.Add(new ScreenButtons { ButtonEvent = button, ButtonSprite = button.gameObject.GetComponent<UISprite>() ?? button.gameObject.AddComponent<UISprite>() });
        return handler;
    }
}
