/*
 * Turns UI button events into game actions: each button carries a trigger type and an action type,
 * both set in the inspector. The private OnClick, OnPress and OnDoubleClick handlers act only when
 * their trigger matches ButtonEventType, while OnControllerSelect acts regardless, and all of them
 * lead into CallEvent. CallEvent switches on ButtonActionType and hands the work to singleton
 * managers for screens, popups, vehicles, missions, saving and billing. Many actions first show a
 * popup and pass a manager method as its yes callback, so the action runs only if the player
 * accepts. Several actions also call methods by name on the current Android activity.
 */
using System;
using UnityEngine;

public class ButtonHandler : MonoBehaviour

{
    /// <summary>
    /// Chooses which of the input handlers below is allowed to run CallEvent for this button.
    /// </summary>
    public enum EventType {
	    OnClick,
	    OnPress,
	    OnRelease,
	    OnDoubleClick,
	    OnUpdateWhilePressed
    }
    
    /// <summary>
    /// Unity stores enum fields as their integer value, so putting a new entry anywhere but the end
    /// would change which action already-configured buttons run.
    /// </summary>
    public enum ButtonType {
	    GoMainMenu,
	    MoreGames,
	    NextCameraAngle,
	    ResetVehiclePosition,
	    
	    PauseGame,
	    UnPauseGame,
	    
	    PopupMessageYesButton,
	    PopupMessageNoButton,
	    
	    FlipVehicle,
	    
	    BackscreenQuit,
	    BackscreenResume,
	    BackscreenRate,
	    
	    ToggleSirenStinger,
	    ToggleSirenWail,
	    ToggleSirenYelp,
	    ToggleSirenOff,
	    
	    SelectJoystickControls,
	    SelectTiltControls,
        ChangeControls,
	    
	    StartGameMap1,
	    StartGameMap2,
	    
	    GoLevelSelect,
	    
	    SelectBike1,
	    SelectBike2,
	    SelectBike3,
	    SelectBike4,
	    
	    ShowBikeSelect,
	    
	    DoRefuel,
	    
	    ShowAboutDialog,
	    
	    ToggleHandedMode,
	    ToggleSpecialAction,
	    
	    RepairTrailer,
	    UnlinkTrailer,
	    RespawnTrailerItems,
	    
	    PremiumUpgrade,
	    
	    ExitVehicle,
	    EnterVehicle,
	    ToggleSiren,
	    ToggleHose,
	    
	    AcceptMission,
	    DeclineMission,
	    
	    SelectBike,
	    CloseBikeSelect,
	    
	    WeaponAttack,
	    WeaponSwitchLeft,
	    WeaponSwitchRight,
	    
	    UnlockAllButtonPage,
	    UnlockEverythingPurchase,
        
	    OpenWeaponSelection,
	    CloseWeaponSelection,
	    
	    CoinPack1,
	    CoinPack2,
	    CoinPack3,
	    CoinPack4,
	    
	    CoinScreenClose,
	    CoinScreenOpen,
	    
	    AboutMoney,
	    DebugGetMoreMoney,
	    
	    IngameVehicleRepair,
	    
	    SelectSteeringControls,
	    
	    AboutStatusWarnings,
	    
	    OptionsMenu,
	    OptionsBack,
	    
	    PurchaseArmor,
	    
	    DebugNukeDataAndPurchases,
	    DebugPromptMission,
	    
	    AboutJobs,
	    
	    WatchRewardAdvert,
        DebugCompleteMission
        
    }
    
    public EventType ButtonEventType;
    public ButtonType ButtonActionType;
    
    /// <summary>
    /// Written by OnPress on every press and release, whatever the event type, and cleared again in
    /// OnDisable.
    /// </summary>
    private bool IsPressDown;

    public bool DoHapticFeedback = true;
    
    /// <summary>
    /// Clears the held flag so a button that is disabled while held starts out released when it is
    /// enabled again.
    /// </summary>
    private void OnDisable() {
	    IsPressDown = false;
    }
    
    /// <summary>
    /// Skips the ButtonEventType check, so a controller selection runs the action whatever trigger
    /// the button is set to.
    /// </summary>
    public void OnControllerSelect() {
        CallEvent();
    }

    /// <summary>
    /// Private and never called in this class; the name matches the UI event message it answers.
    /// </summary>
    private void OnClick() {
	    if (ButtonEventType == EventType.OnClick) {
	        Debug.Log("11");
		    CallEvent();
	    }
    }
    
    /// <summary>
    /// The flag is tracked for every event type; OnPress buttons act on the down edge, OnRelease
    /// buttons on the release.
    /// </summary>
    private void OnPress(bool IsDown) {
	    Debug.Log("22");
	    IsPressDown = IsDown;
	    
	    if (ButtonEventType == EventType.OnPress && IsDown) {
		    CallEvent();
	    }
	    else if (ButtonEventType == EventType.OnRelease && !IsDown) {
		    CallEvent();
	    }
    }
    
    /// <summary>
    /// Double clicks run the action only on buttons set to OnDoubleClick.
    /// </summary>
    private void OnDoubleClick() {
	    if (ButtonEventType == EventType.OnDoubleClick) {
		    CallEvent();
	    } 
    }
    
    /// <summary>
    /// A single dispatch point for every action type, so any button, handler or controller path
    /// triggers the same behaviour for the same ButtonActionType.
    /// </summary>
    public void CallEvent() {
		switch(ButtonActionType) {
			case ButtonType.GoMainMenu:
				// A confirmation popup appears only when leaving from the Pause screen; from any
				// other screen the player goes straight to the main menu.
				if (ScreenManager.Instance.IsScreenActive(ScreenManager.ScreenType.Pause)) {
					if (PoliceMissionManager.Instance.IsInMission) {
						//Popup message instead
						MessagePopupManager.Instance.ShowMessage("退出菜单?", "确实要退出到主菜单吗? [FFFF00]目前的工作将被放弃[-] 你会在警察局重生.", 
                            new MessagePopupManager.CallbackFunction(GameManager.Instance.GoMainMenu), null,
                            "主菜单", "取消");
					}
					else {
						// Same prompt as the mission branch but without the coloured warning line;
						// GoMainMenu runs only if the player accepts.
						MessagePopupManager.Instance.ShowMessage("退出菜单?", "确实要退出到主菜单吗? 你会在警察局重生.", 
                            new MessagePopupManager.CallbackFunction(GameManager.Instance.GoMainMenu), null,
                            "主菜单", "取消");
					}
				}
				else {
					GameManager.Instance.GoMainMenu();
				}
				break;
				
			case ButtonType.MoreGames:
				GameManager.Instance.OpenMoreGamesLink();
				break;
				
			case ButtonType.NextCameraAngle:
				CameraManager.Instance.NextCameraAngle();
				break;
				
				case ButtonType.PauseGame:

					// Gets the current Android activity through JNI and calls its ShowAD method by
					// name; the using blocks release the Java references once the call returns.
					using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
						using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
							jo.Call("ShowAD");
						}
					}

					// The activity call comes first, then the Pause screen is shown and the game
					// is frozen.
					ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Pause);
				GameManager.Instance.SetPausedState(true);
				break;
				
			case ButtonType.UnPauseGame:
				ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
				// Resets the calibration angle at the moment of resuming, just before unpausing.
				AccelerometerManager.Instance.SetCalibrationAngle();
				GameManager.Instance.SetPausedState(false);
				break;
				
			case ButtonType.PopupMessageYesButton:
				// The popup's own yes and no buttons hand the click back to MessagePopupManager,
				// which runs the callbacks given to ShowMessage.
				MessagePopupManager.Instance.OnYesClick();
				break;
				
			case ButtonType.PopupMessageNoButton:
				MessagePopupManager.Instance.OnNoClick();
				break;
				
			case ButtonType.FlipVehicle:
				if (PoliceMissionManager.Instance.IsInMission) {
					// FlipVehicle is passed as the yes callback, so the vehicle is only moved
					// after the player confirms; the mission branch adds a coloured warning.
					MessagePopupManager.Instance.ShowMessage("再生车辆?", "您确定要为您的车辆重新充电吗? [FFFF00]目前的工作将被放弃[-] 你会被带回警察局.", 
                        new MessagePopupManager.CallbackFunction(VehicleManager.Instance.FlipVehicle), null, 
                        "重生", "取消");
				}
				else {
					MessagePopupManager.Instance.ShowMessage("再生车辆?", "您确定要为您的车辆重新充电吗? 你将被带回警察局.", 
                        new MessagePopupManager.CallbackFunction(VehicleManager.Instance.FlipVehicle), null, 
                        "重生", "取消");
				}
				break;
				
			case ButtonType.BackscreenQuit:
					using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
						using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
							// Calls ExitGame on the Android activity and changes nothing else in
							// the game.
							jo.Call("ExitGame");
						}
					}
				break;
				
			case ButtonType.BackscreenResume:
				GameManager.Instance.SetBackscreenState(false);
				break;
				
			case ButtonType.BackscreenRate:
				GameManager.Instance.OpenRateLink();
				break;
				
			// This case and the Tilt and Steering cases match except for the control method: apply
			// it now, record that a choice was made, save it, then resume play the way UnPauseGame
			// does.
			case ButtonType.SelectJoystickControls: {
				GameManager.Instance.SetControlMethod(GameManager.ControlMethods.Button);
				SaveDataManager.Instance.PlayerAnalytics.HasSelectedControls = true;
				SaveDataManager.Instance.PlayerSettings.ControlMethod = GameManager.ControlMethods.Button;
				// Saving happens before the screen change, so the choice is stored even if what
				// follows fails.
				SaveDataManager.Instance.SaveData();
				
				ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
				AccelerometerManager.Instance.SetCalibrationAngle();
				GameManager.Instance.SetPausedState(false);
				break;
            }
				
			case ButtonType.SelectTiltControls: {
				GameManager.Instance.SetControlMethod(GameManager.ControlMethods.Tilt);
				SaveDataManager.Instance.PlayerAnalytics.HasSelectedControls = true;
				SaveDataManager.Instance.PlayerSettings.ControlMethod = GameManager.ControlMethods.Tilt;
				SaveDataManager.Instance.SaveData();
				
				ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
				AccelerometerManager.Instance.SetCalibrationAngle();
				GameManager.Instance.SetPausedState(false);
				break;
            }
			
            case ButtonType.ChangeControls:
            {
                // Touch players get the advanced control-select screen; with a controller
                // attached, only a controller whose RefName contains "keyboard" gets the help
                // popup, and any other controller does nothing.
                if (!InputManager.Instance.IsControllerActive) {
        			ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.ControlSelectAdvanced);
                }
                else {
                    if (InputManager.Instance.MainController.RefName.Contains("keyboard")) {
                        InputManager.Instance.ShowKeyboardControlHelpPopup();
                    }
                }
                break;
            }
			
			case ButtonType.StartGameMap1:
				//Show the ad!
				{
					using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
						using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
							jo.Call("ShowAD");
						}
					}

					// Sets InterstitialWanted after the activity call; Map2 sets only the flag and
					// skips the call.
					GameManager.Instance.InterstitialWanted = true;	
				}

				// Map1 goes to vehicle selection first, while Map2 calls EnterGame right away.
				ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.BikeSelect);
				break;
				
			case ButtonType.StartGameMap2:
				//Show the ad!
				{
					GameManager.Instance.InterstitialWanted = true;
				}

				GameManager.Instance.EnterGame();
				break;
				
			case ButtonType.ShowBikeSelect:
				// On the UnlockEverything screen the selection screen opens without a prompt;
				// every other case confirms first, and the yes callback opens the vehicle
				// selection.
				if (ScreenManager.Instance.IsScreenActive(ScreenManager.ScreenType.UnlockEverything)) {
					//Don't prompt if we're unlocking vehicles
					ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.BikeSelect);
				}
				else if (PoliceMissionManager.Instance.IsInMission) {
                    // A destroyed active vehicle gets a separate mission warning.
                    if (VehicleManager.Instance.GetActiveVehicleSaveData().IsDestroyed)
                        MessagePopupManager.Instance.ShowMessage("换车?", "是否确实要转到车辆选择? [FFFF00]目前的工作将被放弃！[-] 由于您的车辆被毁，您必须步行完成工作！", 
                                                            new MessagePopupManager.CallbackFunction(GameManager.Instance.IngameShowBikeSelectAction),
                                                            null, "车辆选择", "取消");
                    else
					    MessagePopupManager.Instance.ShowMessage("换车？", "您确定要更换车辆吗？ [FFFF00]目前的工作将被放弃[-] 你会在警察局重生。", 
						new MessagePopupManager.CallbackFunction(GameManager.Instance.IngameShowBikeSelectAction),
						null, "换车", "取消");
				}
				else {
					MessagePopupManager.Instance.ShowMessage("换车?", "您确定要更换车辆吗? 你会在警察局重生。", 
						new MessagePopupManager.CallbackFunction(GameManager.Instance.IngameShowBikeSelectAction),
						null, "换车", "取消");
				}
				break;
				
			case ButtonType.DoRefuel:
				RefuelingButton.Instance.RefuelButtonClick();
				break;
				
			case ButtonType.ShowAboutDialog:
				// The About popup gets only a title and an empty body.
				MessagePopupManager.Instance.ShowMessage("关于", string.Empty);
				break;
				
			case ButtonType.ToggleHandedMode:
				GameManager.Instance.ToggleHandedMode();
				break;
				
			case ButtonType.PremiumUpgrade:
				break;

			case ButtonType.ExitVehicle:
				GameManager.Instance.SetVehicleMode(false);
				break;
				
			case ButtonType.EnterVehicle:
				GameManager.Instance.SetVehicleMode(true);
				break;
				
			case ButtonType.ToggleSiren:
				if (VehicleManager.Instance.HasActiveVehicleGotSiren()) {
					VehicleManager.Instance.CycleNextSirenType();
				}
				else {
					// Without a siren the siren is still set to None before the popup appears.
					VehicleManager.Instance.ChangeSirenType(VehicleManager.SirenTypes.None, true);
					MessagePopupManager.Instance.ShowMessage("车辆未连接警报器！", "这辆车没有警报器！");
				}

				UIWidget uiWidget = GetComponent<UIWidget>();
				// The button shows the result: full opacity when the active vehicle's siren is on,
				// 0.75 when it is off.
				if (uiWidget != null) uiWidget.alpha = VehicleManager.Instance.IsActiveVehicleSirenOn() ? 1.0f : 0.75f;
				break;
				
			case ButtonType.ToggleHose:
				break;

			case ButtonType.AcceptMission:
				PoliceMissionManager.Instance.AcceptMission();
				break;
				
			case ButtonType.DeclineMission:
				PoliceMissionManager.Instance.DeclineMission();
				break;
				
			case ButtonType.SelectBike:
				// ActiveSelectedID indexes PlayerVehicleData and Vehicles alike, so both must be
				// ordered the same way.
				if (VehicleManager.Instance.CanUseVehicle(BikeSelectionHandler.Instance.ActiveSelectedID)) {
					Debug.Log(BikeSelectionHandler.Instance.ActiveSelectedID);
					//Check if we have the ability to use this vehicle then repair it if needed

					if (SaveDataManager.Instance.PlayerVehicleData[BikeSelectionHandler.Instance.ActiveSelectedID].IsDestroyed) {
						//Cost for vehicle to be repaired
						int cashRequired = Mathf.RoundToInt(VehicleManager.Instance.Vehicles[BikeSelectionHandler.Instance.ActiveSelectedID].RepairCost * Mathf.InverseLerp(1f, -0.5f, SaveDataManager.Instance.PlayerVehicleData[BikeSelectionHandler.Instance.ActiveSelectedID].VehicleDamage.Engine));
						
						// Both branches give RepairSelectedVehicleAndPlay as the callback; a
						// player who cannot pay gets a single-button notice instead of a choice.
						if (PlayerManager.Instance.GetPlayerCash() >= cashRequired) {
							//Repair for money
							MessagePopupManager.Instance.ShowMessage("车辆被毁!", "您想修理这辆车吗 [b]" + cashRequired + " 钱[/b]?",
							                                         new MessagePopupManager.CallbackFunction(VehicleManager.Instance.RepairSelectedVehicleAndPlay),
							                                         null, "修理车", "取消");
						}
						else {
							//Can't afford repair; Repair for free but don't give cash
							MessagePopupManager.Instance.ShowMessage("车辆被毁!", "看来你没钱了，所以我们免费修理了你的车!",
							                                         new MessagePopupManager.CallbackFunction(VehicleManager.Instance.RepairSelectedVehicleAndPlay),
							                                         "继续");
						}
					}
					else {
						GameManager.Instance.OnVehicleSelected();	
					}
	
				}
				else {
					// Vehicles that cannot be used count as a purchase attempt before the purchase
					// prompt opens.
					GameManager.Instance.TotalBikePurchaseAttempts++;
					VehicleManager.Instance.PromptPurchaseVehicle(BikeSelectionHandler.Instance.ActiveSelectedID);
				}
				
				break;
				
			case ButtonType.CloseBikeSelect:
				GameManager.Instance.CloseBikeSelectAction();
				break;
				
			case ButtonType.WeaponAttack:
				PlayerManager.Instance.AttackWeapon();
				break;
				
			case ButtonType.UnlockAllButtonPage:
				ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.UnlockEverything);
				// The screen is switched first, then the handler refreshes the prices it shows.
				UnlockEverythingHandler.selfRef.UpdatePrices();
				break;
				
			case ButtonType.UnlockEverythingPurchase:
					// Once the unlock-everything flag is saved, the purchase handler is not called
					// again and a notice is shown instead.
					if (SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything == false) {
						UnlockEverythingHandler.selfRef.DoPurchase();
					}
					else {
						MessagePopupManager.Instance.ShowMessage("已拥有!", "谢谢你已经解锁了一切，所有武器和车辆现在都解锁了!");
					}
				break;
				
			case ButtonType.OpenWeaponSelection:
				ScreenManager.Instance.ShowWeaponSelection();
				break;
				
			case ButtonType.CloseWeaponSelection:
				ScreenManager.Instance.HideWeaponSelection();
				break;
				
			case ButtonType.CoinPack1:
						// All four coin packs act the same here: a popup appears only when billing
						// is not ready, and nothing else happens otherwise.
						if (!IAB_Manager.Instance.IsBillingReady()) {
							MessagePopupManager.Instance.ShowMessage("需要互联网连接!", "抱歉，您需要网络连接才能购买礼包！请稍后再试!");
						}
				break;
				
			case ButtonType.CoinPack2:
						if (!IAB_Manager.Instance.IsBillingReady()) {
							MessagePopupManager.Instance.ShowMessage("需要互联网连接!", "抱歉，您需要网络连接才能购买礼包！请稍后再试!");
						}
				break;
				
			case ButtonType.CoinPack3:
						if (!IAB_Manager.Instance.IsBillingReady()) {
							MessagePopupManager.Instance.ShowMessage("需要互联网连接!", "抱歉，您需要网络连接才能购买礼包！请稍后再试!");
						}
				break;
				
			case ButtonType.CoinPack4:
						if (!IAB_Manager.Instance.IsBillingReady()) {
							MessagePopupManager.Instance.ShowMessage("需要互联网连接!", "抱歉，您需要网络连接才能购买礼包！请稍后再试!");
						}
				break;
				
			case ButtonType.CoinScreenClose:
				ScreenManager.Instance.HideScreen(ScreenManager.ScreenType.MoreCoins);
				// The game stays paused if the weapon selection is still open under the coin
				// screen.
				if (ScreenManager.Instance.IsWeaponSelectionActive == false) GameManager.Instance.SetPausedState(false);
				break;
				
			case ButtonType.CoinScreenOpen:
				using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
					using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
						// Only calls this method on the Android activity; no screen is opened
						// here.
						jo.Call("ShowVieod");
					}
				}
				break;
				
			case ButtonType.AboutMoney:
				// Accepting the popup calls ShowMoneyPacks.
				MessagePopupManager.Instance.ShowMessage("关于钱", "钱是从完成警察工作中赚来的！当作业出现时，接受屏幕顶部的作业，并按照说明进行操作!",
					new MessagePopupManager.CallbackFunction(GameManager.Instance.ShowMoneyPacks), null,
                    "赚更多的钱", "关闭");
				break;
				
			case ButtonType.DebugGetMoreMoney:
				MessagePopupManager.Instance.ShowMessage("我可以得到更多的钱", "您只需按下我可以得到更多的钱按钮，即可获得+10000美元!");
				// Grants 10000 cash right away, at the same time as the explanatory popup.
				PlayerManager.Instance.AdjustPlayerCash(10000);
				break;
				
			case ButtonType.IngameVehicleRepair:
                VehicleStatusData vData = VehicleManager.Instance.GetActiveVehicleSaveData().VehicleDamage;
                // Runs only outside a mission and at engine 0.75 or lower; at 0.75 the factor is
                // 0.25/1.5, so a RepairCost of 1000 becomes RoundToInt(166.67) = 167.
                if (PoliceMissionManager.Instance.IsInMission == false && vData.Engine <= 0.75f) {
					int cost = VehicleManager.Instance.GetActiveVehicle().RepairCost;
					// The game is paused before either popup opens, so both branches give a no
					// callback as well as a yes callback.
					GameManager.Instance.SetPausedState(true);
                    cost = Mathf.RoundToInt(cost * Mathf.InverseLerp(1.0f, -0.5f, vData.Engine));

					if (PlayerManager.Instance.GetPlayerCash() >= cost) {
						MessagePopupManager.Instance.ShowMessage("修理车?", "您想为您的客户修理这辆车吗 [b]" + cost + " 钱[/b]?",
							new MessagePopupManager.CallbackFunction(VehicleManager.Instance.IngameRepairVehicle),
							new MessagePopupManager.CallbackFunction(GameManager.Instance.IngameRepairNoThanks), "修理车", "关闭");
					}
					else {
						MessagePopupManager.Instance.ShowMessage("钱不够!", "对不起，您现在没有足够的钱来修理您的车辆！ (" + cost + " 所需资金!)",
							new MessagePopupManager.CallbackFunction(GameManager.Instance.IngameRepairGetMoreCoins),
							new MessagePopupManager.CallbackFunction(GameManager.Instance.IngameRepairNoThanks_NotEnoughMoney), "赚更多的钱!", "不，谢谢");
					}
				}
				break;

			case ButtonType.SelectSteeringControls: {
				GameManager.Instance.SetControlMethod(GameManager.ControlMethods.Steering);
				SaveDataManager.Instance.PlayerAnalytics.HasSelectedControls = true;
				SaveDataManager.Instance.PlayerSettings.ControlMethod = GameManager.ControlMethods.Steering;
				SaveDataManager.Instance.SaveData();
				
				ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
				AccelerometerManager.Instance.SetCalibrationAngle();
				GameManager.Instance.SetPausedState(false);
				break;
            }
				
			case ButtonType.AboutStatusWarnings:
				MessagePopupManager.Instance.ShowMessage("关于状态警告", "这些是您的车辆状态警告。显示发动机过热、燃油不足、牵引力控制和发动机警告！");
				break;

			case ButtonType.OptionsMenu:
				ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Options);
				break;
			
			case ButtonType.OptionsBack:
				if (ScreenManager.Instance.LastScreen == ScreenManager.ScreenType.Menu) {
					// The sensitivity bar is finished first in either branch, then the player goes
					// back to Menu if they came from there and to Pause otherwise.
					SensitivityBarHandler.Instance.OnProgressBarFinished();
					ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Menu);
				}
				else {
					SensitivityBarHandler.Instance.OnProgressBarFinished();
					ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Pause);
				}
				break;
				
			case ButtonType.PurchaseArmor:
				// Armor below 1.0 counts as not full; the price is formatted with N0, which means
				// digit grouping for the current culture and no decimals.
				if (FuelManager.Instance.RemainingArmor < 1.0f) {
					MessagePopupManager.Instance.ShowMessage("购买防弹衣?", "你想为我买防弹衣吗 [FFFF00]" + GameManager.Instance.GetArmorPrice().ToString("N0") + " 钱[-]?",
                        new MessagePopupManager.CallbackFunction(GameManager.Instance.PurchaseArmor),
                        null, "购买防弹衣", "关闭");
				}
				else {
					MessagePopupManager.Instance.ShowMessage("全装甲化!", "你已经有了完整的盔甲！现在不需要再购买任何盔甲。。");
				}
				break;

			case ButtonType.DebugNukeDataAndPurchases:
                // Consumes the three owned products before the local save and PlayerPrefs are
                // wiped, then quits; Unity ignores Application.Quit in the editor.
                IAB_Manager.Instance.ConsumeItem("allvehicles_highprice");
                IAB_Manager.Instance.ConsumeItem("allvehicles_activeprice");
				IAB_Manager.Instance.ConsumeItem("removeads_activeprice");
				SaveDataManager.Instance.DeleteSaveData();
				PlayerPrefs.DeleteAll();
				Application.Quit();
				break;

			case ButtonType.DebugPromptMission:
				//Prompt a mission
				if (PoliceMissionManager.Instance.IsInMission == false) {
					PoliceMissionManager.Instance.PromptMission();
				}
				else {
					MessagePopupManager.Instance.ShowMessage("已经在执行任务了！", "你不能在执行任务时强制执行任务提示！如果您想提前退出任务，请返回菜单!");
				}
				break;

			case ButtonType.AboutJobs:
				MessagePopupManager.Instance.ShowMessage("关于工作", "当你游戏的时候，警察电台会提示你。接受这份工作，并按照指示去做！如果你成功地完成了这项工作，你会收到钱的!");
				break;

			case ButtonType.WatchRewardAdvert:
				break;

			case ButtonType.DebugCompleteMission:
				if (PoliceMissionManager.Instance.IsInMission) {
					PoliceMissionManager.Instance.MissionComplete();
				}
				else {
					MessagePopupManager.Instance.ShowMessage("不是在执行任务!", "在完成任务之前，你必须先完成任务!");
				}
				break;

			// Enum values with no case here, such as ResetVehiclePosition, the Toggle Siren
			// variants or SelectBike1 to SelectBike4, only log this message.
			default:
				Debug.Log("Unknown button action!");
				break;
		}
    }

	/// <summary>
	/// Not reached from CallEvent; opens the money packs and adds 10000 cash in one call.
	/// </summary>
	public void GetMoney() {
		GameManager.Instance.ShowMoneyPacks();
		PlayerManager.Instance.AdjustPlayerCash(10000);
	}
}
