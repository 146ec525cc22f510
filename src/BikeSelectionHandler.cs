/*
 * Runs a horizontal carousel of vehicle models on the selection screen. The selected index sets
 * target scales (0.3 for the selection, 0.2 for its neighbours, 0.15 for the rest) and a camera x
 * equal to the index. Update eases the camera and models toward those targets with unscaled time,
 * so a zero timeScale does not stop it. Drags move the camera and snap to a new index, while menu
 * input and clicks step it. ChangeSelection then rewrites the name, description, price and bonus
 * labels from VehicleManager and save data. Vehicles, LockOverlays and the vehicle data lists
 * share one index.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds one row of UI references per vehicle, filled in by BikeSelectUpdater.
/// </summary>
[System.Serializable]
public class BikeSelection
{
	public UILabel UnlockMethodLabel;
	public UILabel BottomLabel;
	public GameObject LockOverlay;
	public UILabel TopSpeedValue;
	public UILabel StrengthValue;
	public UILabel MileageValue;
	public UIWidget TopSpeedInnerBar;
	public UIWidget StrengthInnerBar;
	public GameObject BackgroundCar;
}

public class BikeSelectionHandler : MonoBehaviour
{
	public static BikeSelectionHandler Instance;

	public Transform CameraTransform;

	public List<Transform> Vehicles = new List<Transform>();
	public List<Transform> LockOverlays = new List<Transform>();

	public int ActiveSelectedID { get; private set; }

	/// <summary>
	/// Update moves the camera toward this point. ChangeSelection sets it to x equal to the
	/// selected index, and DragSelection sets it to follow the drag.
	/// </summary>
	private Vector3 WantedCamPos;
	private List<Vector3> WantedScales = new List<Vector3>();

	/// <summary>
	/// Camera speed in units per second. SetActiveSelected uses 100, so the camera all but jumps;
	/// drags and steps use 3, so it glides.
	/// </summary>
	private float MoveSpeed = 100f;
	 
	public UILabel BikeName;
	public UILabel BikeDescription;
	public UILabel BikePriceLabelTouch;
	public UILabel BikeBonusLabelTouch;

	public UILabel BikePriceLabelController;
	public UILabel BikeBonusLabelController;

	/// <summary>
	/// These hold the camera position when the drag began and the offset since then in world units,
	/// where one unit is one vehicle slot.
	/// </summary>
	private Vector3 CamOnDragStart;
	private float CamDragAdjustment = 0;

	//Prevents more selection until the player stops dragging
	private bool WaitingForDragStop = false;

	private void Awake()
	{
		Instance = Instance != null ? Instance : this;

		WantedCamPos = CameraTransform.position;

		for (int v = 0; v < Vehicles.Count; v++)
		{
			WantedScales.Add(Vehicles[v].localScale);
		}
	}

	private void OnEnable()
	{
		SetActiveSelected(VehicleManager.Instance.ActiveVehicleId);
	}

	public void ForceUpdateVehicleSelection()
	{
		SetActiveSelected(ActiveSelectedID);
	}

	public void UpdateLockOverlays()
	{
		for (int v = 0; v < Vehicles.Count; v++)
		{
			// LockOverlays needs at least as many entries as Vehicles.
			LockOverlays[v].gameObject.SetActive(VehicleManager.Instance.CanUseVehicle(v) ? false : true);
		}
	}

	public void SetActiveSelected(int SelectedId)
	{
		MoveSpeed = 100f;
		ActiveSelectedID = SelectedId;

		ChangeSelection();

		UpdateLockOverlays();
	}

	private void Update()
	{
		// Rounding means stick input below 0.5 either way is ignored. GetMenuNavigation gives a
		// value only on the frame it changes, so a steadily held input steps once.
		int MenuInput = Mathf.RoundToInt(InputManager.Instance.GetMenuNavigation());

		if (MenuInput >= 1 || MenuInput <= -1)
		{
			ChangeSelection(MenuInput);
		}

		// Only the selected model spins, at 30 degrees per second about world up.
		Vehicles[ActiveSelectedID].Rotate(Vector3.up, 30f * Time.unscaledDeltaTime, Space.World);

		CameraTransform.position = Vector3.MoveTowards(CameraTransform.position, WantedCamPos, MoveSpeed * Time.unscaledDeltaTime);

		Vector3 WantedOverlayScale = new Vector3(0.07f, 0.06f, 0.06f);

		for (int v = 0; v < Vehicles.Count; v++)
		{
			Vehicles[v].localScale = Vector3.MoveTowards(Vehicles[v].localScale, WantedScales[v], 1f * Time.unscaledDeltaTime);

			float OverlayMultiplier = 1f;

			// The overlay takes its larger size only once the model's scale has settled exactly on
			// one of the three targets. While the model is still resizing, the multiplier stays 1.
			if (Mathf.Approximately(Vehicles[v].localScale.x, 0.15f))
			{
				OverlayMultiplier = 1f;
			}
			else if (Mathf.Approximately(Vehicles[v].localScale.x, 0.2f))
			{
				OverlayMultiplier = 1.1f;
			}
			else if (Mathf.Approximately(Vehicles[v].localScale.x, 0.3f))
			{
				OverlayMultiplier = 1.7f;
			}

			LockOverlays[v].localScale = WantedOverlayScale * OverlayMultiplier;
		}
	}

	public void OnDragStart()
	{
		// This sets the base point that DragSelection offsets from.
		CamOnDragStart = CameraTransform.position;
		CamDragAdjustment = 0;
		MoveSpeed = 3f;
	}

	public void OnDragEnd()
	{
		// If a step already happened during this drag, releasing does not step again.
		if (!WaitingForDragStop)
		{
			int NewIndex;

			// The leftover offset snaps in its own direction: 0.3 steps one right and -0.3 steps
			// one left, and past 1.5 either way it steps two. ChangeSelection clamps the result.
			if (CamDragAdjustment > 1.5)
			{
				NewIndex = 2;
			}
			else if (CamDragAdjustment > 0)
			{
				NewIndex = 1;
			}
			else if (CamDragAdjustment > -1.5f)
			{
				NewIndex = -1;
			}
			else
			{
				NewIndex = -2;
			}

			ChangeSelection(NewIndex);
		}

		CamDragAdjustment = 0;
		WaitingForDragStop = false;
		MoveSpeed = 3f;
	}

	public void DragSelection(Vector2 Delta)
	{
		if (WaitingForDragStop)
		{
			return;
		}

		// Dragging left moves the camera right, and a third of the screen width equals one slot.
		// On a 1080-pixel screen, a 360-pixel drag to the left adds 1.
		CamDragAdjustment += -Delta.x / (Screen.width / 3f);

		// At either end the offset is held to a quarter slot outward, so the camera can overshoot
		// a little but never reaches the 0.5 step threshold.
		if (ActiveSelectedID <= 0)
		{
			CamDragAdjustment = Mathf.Clamp(CamDragAdjustment, -0.25f, float.MaxValue);
		}
		else if (ActiveSelectedID >= Vehicles.Count - 1)
		{
			CamDragAdjustment = Mathf.Clamp(CamDragAdjustment, float.MinValue, 0.25f);
		}

		WantedCamPos = CamOnDragStart + (Vector3.right * CamDragAdjustment);

		int NewIndex;
		if (CamDragAdjustment > 0.5f)
		{
			NewIndex = 1;
		}
		else if (CamDragAdjustment > -0.5f)
		{
			NewIndex = 0;
		}
		else
		{
			NewIndex = -1;
		}

		// The new position becomes the base and the offset is cleared. WaitingForDragStop then
		// blocks further steps and the release snap until OnDragEnd.
		if (NewIndex != 0)
		{
			CamOnDragStart = WantedCamPos;
			CamDragAdjustment = 0;
			ChangeSelection(NewIndex);

			WaitingForDragStop = true;
		}
	}

	public void ChangeSelection(int ChangeAmount = 0)
	{
		// Clamps the result to 0 through Vehicles.Count - 1, so from index 0 a change of -2 gives
		// 0.
		ActiveSelectedID = ((ActiveSelectedID + ChangeAmount) < Vehicles.Count) ? ((ActiveSelectedID + ChangeAmount) >= 0 ? (ActiveSelectedID + ChangeAmount) : 0) : (Vehicles.Count - 1);
		Debug.Log("点击切换"+ActiveSelectedID);
		// A zero change, as SetActiveSelected makes, only refreshes the layout and labels: there
		// is no sound, no speed change and no browse count.
		if (ChangeAmount != 0)
		{
			MoveSpeed = 3f;

			if (ChangeAmount > 0)
			{
				SoundManager.Instance.PlaySound(SoundManager.SoundList.RightMove);
			}
			else if(ChangeAmount < 0)
			{
				SoundManager.Instance.PlaySound(SoundManager.SoundList.LeftMove);
			}
			
			GameManager.Instance.TotalBrowsedBikes += 1;
		}

		for (int v = 0; v < Vehicles.Count; v++)
		{
			if (v == ActiveSelectedID - 1 || v == ActiveSelectedID + 1)
			{
				WantedScales[v] = new Vector3(0.2f, 0.2f, 0.2f);
			}
			else if (v == ActiveSelectedID)
			{
				WantedScales[v] = new Vector3(0.3f, 0.3f, 0.3f);
			}
			else
			{
				WantedScales[v] = new Vector3(0.15f, 0.15f, 0.15f);
			}

			// Resets every model other than the selection to a -130 degree yaw, which undoes the
			// spin the previous selection picked up.
			if (v != ActiveSelectedID)
			{
				Vehicles[v].localEulerAngles = new Vector3(0f, -130f, 0f);
			}
		}

		Vector3 NewPos = CameraTransform.position;
		NewPos.x = ActiveSelectedID;
		WantedCamPos = NewPos;

		VehicleData ActiveVehicle = VehicleManager.Instance.Vehicles[ActiveSelectedID];
		bool UnlockEverythingPurchased = SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything;

		BikeName.text = ActiveVehicle.BikeName + " [55FF00][" + ActiveVehicle.SkinName + "][-]";

		if (SaveDataManager.Instance.PlayerVehicleData[ActiveSelectedID].IsDestroyed)
		{
			// Repair cost scales with engine damage. InverseLerp maps 1 to 0 and -0.5 to 1, so an
			// engine value of 0.25 gives half of RepairCost, rounded.
			int VehicleCost = Mathf.RoundToInt(ActiveVehicle.RepairCost * Mathf.InverseLerp(1f, -0.5f, SaveDataManager.Instance.PlayerVehicleData[ActiveSelectedID].VehicleDamage.Engine));
			bool HasEnoughMoney = PlayerManager.Instance.GetPlayerCash() >= VehicleCost;
			BikeDescription.text = "车辆被毁!\n维修费用： [FFFF00]" + (HasEnoughMoney ? VehicleCost + " 钱" : "免费") + "!";
		}
		else
		{
			// A locked vehicle, unless everything was bought, shows its lock reason, and an owned
			// one shows its fun fact. Both end with four ratings.
			BikeDescription.text = ("[sup]" + (!ActiveVehicle.IsUnlocked && !UnlockEverythingPurchased ? "(" + VehicleManager.Instance.GetLockedReason(ActiveSelectedID) + ")\n" : "[FFFF00]你拥有这辆车！[-] \"" + ActiveVehicle.FunFact + "\"\n") + "[/sup]:top_speed: " + ActiveVehicle.CarScript.GetMaxSpeedRating()
								+ " | :acceleration: " + ActiveVehicle.CarScript.GetAccelerationRating()
								+ " | :handling: " + ActiveVehicle.CarScript.GetHandlingRating()
								+ " | :strength: " + ActiveVehicle.CarScript.GetStrengthRating());
		}
		// An empty product id skips the store lookup. A missing item leaves the price empty, and
		// an empty price makes the labels below show the in-game price instead.
		IABInventory InAppInventoryItem = ActiveVehicle.InAppPurchaseProductId == string.Empty ? null : IAB_Manager.Instance.GetItem(ActiveVehicle.InAppPurchaseProductId);
		string FormattedPrice = InAppInventoryItem == null ? string.Empty : InAppInventoryItem.FormattedPrices;

		IABInventory DiscountedInAppInventoyItem = ActiveVehicle.InAppPurchaseDiscountedId == string.Empty ? null : IAB_Manager.Instance.GetItem(ActiveVehicle.InAppPurchaseDiscountedId);
		string FormattedDiscountedPrice = DiscountedInAppInventoyItem == null ? string.Empty : DiscountedInAppInventoyItem.FormattedPrices;

		bool HasPurchasedAnything = SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything;

		// The date is taken from the unlock-everything purchase if there was one, otherwise from
		// this vehicle's own unlock time, counted in seconds from EpochStart. A negative value
		// hides the date.
		int UnlockAfterTimestamp = SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything ? SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverythingTimestamp : SaveDataManager.Instance.PlayerVehicleData[ActiveSelectedID].UnlockTimestamp;
		System.DateTime UnlockAfterDateTimeObject = GameManager.Instance.EpochStart.AddSeconds(UnlockAfterTimestamp).ToLocalTime();
		string UnlockDateString = UnlockAfterTimestamp >= 0 ? UnlockAfterDateTimeObject.ToString("MMM dd yyyy") : string.Empty;

		BikePriceLabelTouch.text = !ActiveVehicle.IsUnlocked && !UnlockEverythingPurchased
										  ? (FormattedPrice == string.Empty ? "解锁 [FFFF00]" + ActiveVehicle.Price.ToString("N0") + "[-] ￥" :
											 "[s]" + FormattedDiscountedPrice + "[/s] " + FormattedPrice)
										  : "开始!";

		BikeBonusLabelTouch.text = !ActiveVehicle.IsUnlocked && !UnlockEverythingPurchased
										   ? (FormattedPrice == string.Empty ? (ActiveVehicle.InAppPurchaseProductId == string.Empty ? "(" + VehicleManager.Instance.GetLockedReason(ActiveSelectedID) + ")" :
																					 "+ 上网 [FFFF00]现在就买这辆车![-]\n+ 或 " + VehicleManager.Instance.GetLockedReason(ActiveSelectedID)) :
											 (HasPurchasedAnything ? "+ 点击 [FFFF00]现在就买这辆车![-]\n+ 或 " + VehicleManager.Instance.GetLockedReason(ActiveSelectedID) :
											 "+ [FFFF00]删除广告[-] (Third-Party)\n+ [FFFF00]无限燃料[-] (All Vehicles)"))
										   : "+ 车辆行驶距离: [FFFF00]" + SaveDataManager.Instance.PlayerVehicleData[ActiveSelectedID].MilesDriven.ToString("F2") + " miles[-]\n" + (UnlockDateString == string.Empty ? string.Empty : "+ 解锁 [FFFF00]" + UnlockDateString + "[-]");

		BikePriceLabelController.text = !ActiveVehicle.IsUnlocked && !UnlockEverythingPurchased
											? (FormattedPrice == string.Empty ? "解锁 [FFFF00]" + ActiveVehicle.Price.ToString("N0") + "[-] ￥" :
											   "[s]" + FormattedDiscountedPrice + "[/s] " + FormattedPrice)
											: "开始!";

		// This repeats the touch bonus label, with only the buy-now verb changed.
		BikeBonusLabelController.text = !ActiveVehicle.IsUnlocked && !UnlockEverythingPurchased
										 ? (FormattedPrice == string.Empty ? (ActiveVehicle.InAppPurchaseProductId == string.Empty ? "(" + VehicleManager.Instance.GetLockedReason(ActiveSelectedID) + ")" :
																				   "+ 上网 [FFFF00]现在就买这辆车![-]\n+ 或 " + VehicleManager.Instance.GetLockedReason(ActiveSelectedID)) :
											   (HasPurchasedAnything ? "+ 选择 [FFFF00]现在就买这辆车![-]\n+ 或 " + VehicleManager.Instance.GetLockedReason(ActiveSelectedID) :
											   "+ [FFFF00]删除广告[-] (Third-Party)\n+ [FFFF00]无限燃料[-] (All Vehicles)"))
										 : "+ 车辆行驶距离: [FFFF00]" + SaveDataManager.Instance.PlayerVehicleData[ActiveSelectedID].MilesDriven.ToString("F2") + " miles[-]\n" + (UnlockDateString == string.Empty ? string.Empty : "+ 解锁 [FFFF00]" + UnlockDateString + "[-]");
	}
}
