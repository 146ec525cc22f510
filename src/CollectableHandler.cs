/*
 * Acts on a pickup when an object on the WalkingPlayer or Player layer enters its trigger,
 * choosing the effect from CollectableName. A medipack restores health on foot; in a vehicle the
 * handler gives a free or paid repair or refuels; a bonus is marked collected. A case that is not
 * allowed or not needed shows a message instead. The handler itself does not disable or remove the
 * pickup.
 */
using UnityEngine;
public class CollectableHandler : MonoBehaviour
{
    public string CollectableName;
    public bool IsActiveNearCamera { get; set; }
    public bool AllowedActive { get; set; }

    private void Awake()
    {
        // Starts active; AllowedActive is left at false here.
        IsActiveNearCamera = true;
    }

    public void UpdateRotation(Quaternion Rotation)
    {
        transform.rotation = Rotation;
    }

    private void OnTriggerEnter(Collider Other)
    {
        if (Other.gameObject.layer == LayerMask.NameToLayer("WalkingPlayer") || Other.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            // Names are matched exactly, and an unknown name does nothing.
            switch (CollectableName)
            {
                // 医疗包
                case "Medipack":
                    if (!GameManager.Instance.IsInVehicleMode)
                    {
                        // Health below 1 counts as missing health; at 1 or more only a message is
                        // shown.
                        if (FuelManager.Instance.RemainingHealth < 1f)
                        {
                            FuelManager.Instance.ResetHealth();
                            IngameMessageManager.Instance.ShowMessage("你已经恢复了100%的健康！", 2f, 0.5f);
                        }
                        else
                        {
                            IngameMessageManager.Instance.ShowMessage("你已经处于最高健康状态！", 2f, 0.5f);
                        }
                    }
                    else
                    {
                        IngameMessageManager.Instance.ShowMessage("您必须下车才能领取医疗包并恢复健康！", 2f, 0.5f);
                    }
                    break;
                case "Wrench_free":
                    if (GameManager.Instance.IsInVehicleMode)
                    {
                        VehicleManager.Instance.IngameRepairVehicle(false);
                        IngameMessageManager.Instance.ShowMessage("汽车修好了！\n(车站的维修是免费的)", 2f, 0.5f);
                    }
                    else
                    {
                        IngameMessageManager.Instance.ShowMessage("你必须在车里修理它！", 2f, 0.5f);
                    }
                    break;
                case "Wrench_paid":
                    if (GameManager.Instance.IsInVehicleMode)
                    {
                        // The cost scales with engine damage: InverseLerp(1, -0.5, engine) is 0 at
                        // engine 1 and 1 at -0.5, clamped between them. Example: RepairCost 1000
                        // with engine 0.25 gives 0.5, so the cost is 500.
                        int WantedAmount = Mathf.RoundToInt(VehicleManager.Instance.GetActiveVehicle().RepairCost * Mathf.InverseLerp(1f, -0.5f, VehicleManager.Instance.GetActiveVehicleSaveData().VehicleDamage.Engine));
                        // A zero cost, as with an undamaged engine, shows no message at all.
                        if (WantedAmount > 0)
                        {
                            // Only the cash is checked here; the repair call is passed true for
                            // the paid case.
                            if (PlayerManager.Instance.GetPlayerCash() >= WantedAmount)
                            {
                                VehicleManager.Instance.IngameRepairVehicle(true);
                                IngameMessageManager.Instance.ShowMessage("汽车修好了！\n你被指控了 [FFFF00]" + WantedAmount.ToString("N0") + " 更多[-] 修理.", 3f, 0.5f);
                            }
                            else
                            {
                                IngameMessageManager.Instance.ShowMessage("你没有足够的钱来修理你的车！\n你需要 [FFFF00]" + WantedAmount.ToString("N0") + " 更多[-] 修复当前的损坏!", 3f, 0.5f);
                            }
                        }
                    }
                    else
                    {
                        IngameMessageManager.Instance.ShowMessage("你必须在车里修理它！", 2f, 0.5f);
                    }
                    break;
                case "Fuel":
                    if (GameManager.Instance.IsInVehicleMode)
                    {
                        // Refuels only below 95 percent, through QuickRefuelWithAd.
                        if (FuelManager.Instance.RemainingFuel < 0.95f)
                        {
                            FuelManager.Instance.QuickRefuelWithAd();
                            IngameMessageManager.Instance.ShowMessage("你的车已经加油了！", 2f, 0.5f);
                        }
                        else
                        {
                            IngameMessageManager.Instance.ShowMessage("您的车辆燃油已满！", 2f, 0.5f);
                        }
                    }
                    else
                    {
                        IngameMessageManager.Instance.ShowMessage("您必须在车内加油！", 2f, 0.5f);
                    }
                    break;
                case "Bonus":
                    // Bonus works both on foot and in a vehicle, and shows no message here.
                    CollectableManager.Instance.MarkBonusCollected(gameObject);
                    break;
            }
        }
    }
}
