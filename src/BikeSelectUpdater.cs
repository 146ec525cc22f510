/*
 * Refreshes the bike-select screen whenever it is enabled. It writes the distance and job totals,
 * then fills each BikeOptions entry with speed, strength and mileage text, sizes the stat bars,
 * picks an unlock hint and toggles the lock overlay. Entries are matched to
 * VehicleManager.Instance.Vehicles and SaveDataManager.Instance.PlayerVehicleData by index, so
 * BikeOptions must not be longer than either list. The static Instance keeps the first updater
 * that wakes.
 */
using System.Collections.Generic;
using UnityEngine;

public class BikeSelectUpdater : MonoBehaviour
{
    public static BikeSelectUpdater Instance;

    public UILabel MilesDrivenLabel;

    public List<BikeSelection> BikeOptions = new List<BikeSelection>();

    private void Awake()
    {
        Instance = Instance != null ? Instance : this;
    }

    private void OnEnable()
    {
        UpdateScreen();

        GameManager.Instance.SetIngameBikeSelectFlashState(false);

        // Once the shop has been opened, the in-game prompt to visit it is no longer needed.
        SaveDataManager.Instance.PlayerAnalytics.HasEverOpenedBikeSelect = true;
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
    }

    public void UpdateScreen()
    {
        MilesDrivenLabel.text = "[FFEE00][b]" + VehicleManager.Instance.TotalDriveDistance.ToString("F2") + "[/b][-] total miles driven\n" +
                                "[sup][FFBB00]" + PoliceMissionManager.Instance.TotalJobsCompleted.ToString() + "[-] total jobs completed[/sup]";

        for (int b = 0; b < BikeOptions.Count; b++)
        {
            // This text is set for every entry, locked or not.
            BikeOptions[b].BottomLabel.text = "Unlocked! Tap to drive!";

            VehicleData Vehicle = VehicleManager.Instance.Vehicles[b];
            float MaxSpeed = Vehicle.CarScript.GetMaxSpeed();
            float Strength = Vehicle.Strength;
            float Mileage = SaveDataManager.Instance.PlayerVehicleData[b].MilesDriven;

            BikeOptions[b].TopSpeedValue.text = Mathf.RoundToInt(MaxSpeed).ToString() + " MPH";
            BikeOptions[b].StrengthValue.text = Mathf.RoundToInt(Strength) + "x";
            BikeOptions[b].MileageValue.text = Mileage.ToString("F2") + " mi";

            // The right anchor's relative position is the speed divided by 150, so 75 MPH fills
            // half the bar and speeds above 150 run past its end.
            BikeOptions[b].TopSpeedInnerBar.rightAnchor.Set(MaxSpeed / 150, 0);
            BikeOptions[b].TopSpeedInnerBar.ResetAndUpdateAnchors();

            // Strength is used as the fraction directly, so a strength of 0.5 fills half the bar.
            BikeOptions[b].StrengthInnerBar.rightAnchor.Set(Strength, 0);
            BikeOptions[b].StrengthInnerBar.ResetAndUpdateAnchors();

            // The checks run in order, so the hint names only the first unmet requirement: miles,
            // then jobs, then pro status. When all three are met, the label just reads locked.
            if (!VehicleManager.Instance.HasEnoughMiles(b))
            {
                BikeOptions[b].UnlockMethodLabel.text = "[b][33FF33]DRIVE " + VehicleManager.Instance.MilesNeededVehicle(b).ToString("F2") + "MILES[-] OR [FFFF00]TAP TO UNLOCK![-][/b]";
            }
            else
            if (!VehicleManager.Instance.HasEnoughJobs(b))
            {
                BikeOptions[b].UnlockMethodLabel.text = "[b][33FF33]COMPLETE " + VehicleManager.Instance.JobsNeededVehicle(b).ToString() + " JOBS[-] OR [FFFF00]TAP TO UNLOCK![-][/b]";
            }
            else
            if (!VehicleManager.Instance.HasNeededProStatus(b))
            {
                BikeOptions[b].UnlockMethodLabel.text = "[b][FFFF00]UPGRADE TO PRO & UNLOCK ALL TRUCKS![-][/b]";
            }
            else
            {
                BikeOptions[b].UnlockMethodLabel.text = "[b][33FF33]Locked![-][/b]";
            }

            // Entries without a lock overlay leave their background car as it is in the scene.
            if (BikeOptions[b].LockOverlay != null)
            {
                if (!VehicleManager.Instance.CanUseVehicle(b))
                {
                    BikeOptions[b].LockOverlay.SetActive(true);
                    BikeOptions[b].BackgroundCar.SetActive(false);
                }
                else
                {
                    BikeOptions[b].LockOverlay.SetActive(false);
                    BikeOptions[b].BackgroundCar.SetActive(true);
                }
            }
        }
    }
}
