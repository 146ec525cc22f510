/*
 * Plain serializable record of play counters, timers, cash, health, armor and one-off hint and
 * tutorial flags, with no behaviour of its own. A new instance starts most fields at zero or
 * false. The exceptions are set by the field initializers below, and every list starts empty.
 */
using System.Collections.Generic;

[System.Serializable]
public class AnalyticsStore
{
    // These are general statistats being saved to the game
    public int TotalPlays;
    public float TotalPlayTime;
    public float TotalIngamePlayTime;
    public int TotalLaunches;
    public int TotalFailed;
    public int LastSelectedVehicleID;
    public bool HasPurchasedAnything;
    public int RewardAdsWatchedToday;
    /// <summary>
    /// Starts at -1 rather than 0, so an untouched record can be told apart from one holding a zero
    /// timestamp.
    /// </summary>
    public int FirstRewardAdWatchedTodayTimestamp = -1;
    public bool HasPurchasedUnlockEverything;
    public int HasPurchasedUnlockEverythingTimestamp = -1;
    public bool ForceStarterMission = true;
    /// <summary>
    /// A new record starts the player with 500 cash and health at 1.
    /// </summary>
    public int PlayerCash = 500;
    public float PlayerHealth = 1f;
    public int TotalJobsCompleted;
    public int TotalJobsFailed;
    /// <summary>
    /// Empty at creation, so indexing it before entries are added throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public List<bool> MissionTypesPlayed = new List<bool>();
    public bool HasSeenIntroTutorial;
    public bool HasSelectedControls;
    public int TotalBikeSelectViews;
    public bool HasEverOpenedBikeSelect;
    public bool HasBeenNotifiedAboutBikeSelect;
    public int LastEquippedWeaponId;
    public float PlayerArmor;
    public int TotalArmorPurchases;
    public bool HasHadCameraDoubleTapHint;
    public bool HasShownVehicleArmorTip;
    public bool HadHadNonLethalForceTip;
    public bool HasPurchasedGun;
    public bool HasHadGunPurchasePopup;
    public List<bool> LevelsPrompted = new List<bool>();
    public List<int> LastLevelsPrompted = new List<int>();
    public List<int> LastMissionTypePrompted = new List<int>();
    public bool HasHadResetVehicleHint;
    public bool HasShownCarHitDamageTip;
    public bool DoShowInitialTutorial = true;
    public bool DoShowHandcuffTutorial = true;
    public List<bool> HasCollectedBonus = new List<bool>();
    public bool TrackReturningRatePromptPlay;
    public bool HasHadRatePopup;
    public bool HasHadEngineTemperatureHint;
    public bool HasHadIngameRepairHint;
    public bool FastGraphicsMode;
    public bool HasShownWelcomeMessage;
    public bool DebugMode;
}
