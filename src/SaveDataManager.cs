/*
 * Keeps settings, analytics, per-vehicle data and weapon data in memory and persists each to
 * PlayerPrefs as Base64 text of its BinaryFormatter serialization. Each is keyed by its
 * SaveDataTypes name, with an index added for vehicles. Start loads everything and SaveData writes
 * everything, while SaveSingle and SaveSingleAsync write one category, the async version spread
 * over frames. After loading, LoadData resizes the analytics and weapon lists to the mission,
 * collectable and weapon counts held by other managers, so those managers' instances must exist
 * before it runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;

/// <summary>
/// Manages the saving and loading of persistent data such as weapon purchases, analytics, bike coins, etc
/// </summary>
public class SaveDataManager : MonoBehaviour
{
    /// <summary>
    /// The enum names, not their numbers, form the PlayerPrefs keys, so renaming a member leaves
    /// its saved data unread.
    /// </summary>
    public enum SaveDataTypes
    {
        SavedData_Settings,         // Id of this should never be changed!
        SavedData_Analytics,        // Id of this should never be changed!
        SavedData_VehicleData,      // Id of this should never be changed!
        SavedData_WeaponData        // Id of this should never be changed!
    }

    public static SaveDataManager Instance;

    public bool ClearSaveData;

    /// <summary>
    /// Defaults used until LoadData runs, which replaces them with loaded or freshly built objects.
    /// </summary>
    public SettingsStore PlayerSettings = new SettingsStore(true, true, GameManager.ControlMethods.Button);
    public AnalyticsStore PlayerAnalytics = new AnalyticsStore();
    public List<VehicleStore> PlayerVehicleData = new List<VehicleStore>();
    public List<WeaponStore> PlayerWeaponData = new List<WeaponStore>();

    private void Awake()
    {
        // Keeps the first instance; later copies leave Instance unchanged.
        Instance = (Instance == null) ? this : Instance;
    }

    public void Start()
    {
        LoadData();
    }

    /// <summary>
    /// Deletes all save data!
    /// </summary>
    public void DeleteSaveData()
    {
        Debug.Log("Clearing all saved data!");
        // DeleteAll wipes every PlayerPrefs key, not only those written here. LoadData then
        // rebuilds defaults and SaveData writes them back, so the keys exist again at once.
        PlayerPrefs.DeleteAll();
        LoadData();
        SaveData();
    }

    /// <summary>
    /// Encrypts string data and saves it to the disk.
    /// </summary>
    public void SaveEncryptedString(SaveDataTypes KeyName, string Data, string AppendKeyName = "")
    {
        // Empty data is skipped, so a failed serialization leaves the previously saved value in
        // place.
        if (!string.IsNullOrEmpty(Data))
        {
            // Save the edited PlayerPref
            string SaveName = KeyName.ToString() + AppendKeyName;
            // Vehicle entries get their index appended, so vehicle 2 is stored under
            // SavedData_VehicleData2.
            PlayerPrefs.SetString(SaveName, Data);
        }
    }

    public void SaveSingle(SaveDataTypes SelectedSave)
    {
        string EncryptedString = string.Empty;
        switch (SelectedSave)
        {
            case SaveDataTypes.SavedData_Settings:
                EncryptedString = EncryptData(PlayerSettings);
                SaveEncryptedString(SelectedSave, EncryptedString);
                break;

            case SaveDataTypes.SavedData_Analytics:
                EncryptedString = EncryptData(PlayerAnalytics);
                SaveEncryptedString(SelectedSave, EncryptedString);
                break;

            case SaveDataTypes.SavedData_VehicleData:
                // Only indexes below the current list length are written; keys for higher indexes
                // from earlier saves stay untouched.
                for (int i = 0; i < PlayerVehicleData.Count; i++)
                {
                    EncryptedString = EncryptData(PlayerVehicleData[i]);
                    SaveEncryptedString(SelectedSave, EncryptedString, i.ToString());
                }
                break;

            case SaveDataTypes.SavedData_WeaponData:
                EncryptedString = EncryptData(PlayerWeaponData);
                SaveEncryptedString(SelectedSave, EncryptedString);
                break;
        }
    }

    public void SaveSingleAsync(SaveDataTypes SelectedSave)
    {
        StartCoroutine(DoSaveSingleAsync(SelectedSave));
    }

    private IEnumerator DoSaveSingleAsync(SaveDataTypes SelectedSave)
    {
        string EncryptedString = string.Empty;
        // The first yield defers all work by one frame, and later yields keep serialization and
        // the PlayerPrefs write in separate frames. The live fields are read when the coroutine
        // resumes, so changes made in between are what gets saved.
        yield return null;
        switch (SelectedSave)
        {
            case SaveDataTypes.SavedData_Settings:
                EncryptedString = EncryptData(PlayerSettings);
                yield return null;
                SaveEncryptedString(SelectedSave, EncryptedString);
                break;

            case SaveDataTypes.SavedData_Analytics:
                EncryptedString = EncryptData(PlayerAnalytics);
                yield return null;
                SaveEncryptedString(SelectedSave, EncryptedString);
                break;

            case SaveDataTypes.SavedData_VehicleData:
                for (int i = 0; i < PlayerVehicleData.Count; i++)
                {
                    EncryptedString = EncryptData(PlayerVehicleData[i]);
                    yield return null;
                    SaveEncryptedString(SelectedSave, EncryptedString, i.ToString());
                    yield return null;
                }
                break;

            case SaveDataTypes.SavedData_WeaponData:
                EncryptedString = EncryptData(PlayerWeaponData);
                yield return null;
                SaveEncryptedString(SelectedSave, EncryptedString);
                break;
        }
    }

    /// <summary>
    /// Serializes all the data we want to save as a string list and saves it to PlayerPrefs.
    /// </summary>
    public void SaveData()
    {
        // A PlayerPrefsException is logged and rethrown, so the categories after the failing one
        // are not written.
        try
        {
            SaveEncryptedString(SaveDataTypes.SavedData_Settings, EncryptData(PlayerSettings));
            SaveEncryptedString(SaveDataTypes.SavedData_Analytics, EncryptData(PlayerAnalytics));
            for (int i = 0; i < PlayerVehicleData.Count; i++)
            {
                SaveEncryptedString(SaveDataTypes.SavedData_VehicleData, EncryptData(PlayerVehicleData[i]), i.ToString());
            }
            SaveEncryptedString(SaveDataTypes.SavedData_WeaponData, EncryptData(PlayerWeaponData));
        }
        catch (PlayerPrefsException PrefException)
        {
            Debug.Log("Failed to save PlayerPrefs! Reason: " + PrefException.Message);
            throw;
        }
    }

    /// <summary>
    /// Loads all the save data available as a byte array.
    /// </summary>
    public void LoadData()
    {
        // Clearing first makes the loop below rebuild exactly one entry per vehicle in
        // VehicleManager.
        PlayerVehicleData.Clear();
        PlayerWeaponData.Clear();

        try
        {
            // A missing key yields an empty string, so DecryptString returns the supplied default
            // object.
            PlayerSettings = (SettingsStore)DecryptString(PlayerPrefs.GetString(SaveDataTypes.SavedData_Settings.ToString(), string.Empty), new SettingsStore(true, true, GameManager.ControlMethods.Button));
            PlayerAnalytics = (AnalyticsStore)DecryptString(PlayerPrefs.GetString(SaveDataTypes.SavedData_Analytics.ToString(), string.Empty), new AnalyticsStore());

            // The count comes from VehicleManager, not from the saved data. Saved entries beyond
            // it are ignored, and vehicles with no saved entry get a fresh VehicleStore.
            for (int i = 0; i < VehicleManager.Instance.Vehicles.Count; i++)
            {
                PlayerVehicleData.Add((VehicleStore)DecryptString(PlayerPrefs.GetString(SaveDataTypes.SavedData_VehicleData.ToString() + i.ToString(), string.Empty), new VehicleStore()));
            }

            // Only PlayerPrefsException is caught here, so invalid Base64 or unreadable serialized
            // data rethrown by DecryptString leaves LoadData.
            PlayerWeaponData = (List<WeaponStore>)DecryptString(PlayerPrefs.GetString(SaveDataTypes.SavedData_WeaponData.ToString(), string.Empty), new List<WeaponStore>());
        }
        catch (PlayerPrefsException PrefException)
        {
            Debug.Log("Failed to load PlayerPrefs! Reason: " + PrefException.Message);
            throw;
        }

        // Check a serius of compatibility issues that may arrise from new updates or missing PlayerPrefs crashing the game
        // 1. Check if a player has any saved vehicle damage, otherwise set it up
        for (int i = 0; i < PlayerVehicleData.Count; i++)
        {
            // A null VehicleDamage is replaced with a new VehicleStatusData so later readers
            // always find an object.
            if (PlayerVehicleData[i].VehicleDamage == null)
            {
                PlayerVehicleData[i].VehicleDamage = new VehicleStatusData();
            }
        }

        // Calculate the true mission count
        int MissionCount = PoliceMissionManager.Instance.MissionData.Count + PoliceMissionManager.Instance.EscortMissionData.Count + PoliceMissionManager.Instance.ChaseMissionData.Count;

        // 2. Prepare the analytics mission collection
        if (PlayerAnalytics.LevelsPrompted == null)
        {
            PlayerAnalytics.LevelsPrompted = new List<bool>();
        }

        // A length mismatch discards all flags instead of trimming them. With regular, escort and
        // chase missions summing to 14 and 12 saved flags, the result is 14 false entries.
        if (PlayerAnalytics.LevelsPrompted.Count != MissionCount)
        {
            PlayerAnalytics.LevelsPrompted.Clear();
        }

        while (PlayerAnalytics.LevelsPrompted.Count < MissionCount)
        {
            PlayerAnalytics.LevelsPrompted.Add(false);
        }

        // 3. Prepare the analytics mission types played collection
        if (PlayerAnalytics.MissionTypesPlayed == null)
        {
            PlayerAnalytics.MissionTypesPlayed = new List<bool>();
        }

        // Same reset-then-fill rule at a fixed length of 5.
        if (PlayerAnalytics.MissionTypesPlayed.Count != 5)
        {
            PlayerAnalytics.MissionTypesPlayed.Clear();
        }

        while (PlayerAnalytics.MissionTypesPlayed.Count < 5)
        {
            PlayerAnalytics.MissionTypesPlayed.Add(false);
        }

        // 4. Prepare the analytics last 10 mission collection
        if (PlayerAnalytics.LastLevelsPrompted == null)
        {
            PlayerAnalytics.LastLevelsPrompted = new List<int>();
        }

        // Same rule at fixed lengths, filled with -1: 10 entries here and 2 for
        // LastMissionTypePrompted below.
        if (PlayerAnalytics.LastLevelsPrompted.Count != 10)
        {
            PlayerAnalytics.LastLevelsPrompted.Clear();
        }

        while (PlayerAnalytics.LastLevelsPrompted.Count < 10)
        {
            PlayerAnalytics.LastLevelsPrompted.Add(-1);
        }

        // 5. Prepare the analytics last mission types played collection
        if (PlayerAnalytics.LastMissionTypePrompted == null)
        {
            PlayerAnalytics.LastMissionTypePrompted = new List<int>();
        }

        if (PlayerAnalytics.LastMissionTypePrompted.Count != 2)
        {
            PlayerAnalytics.LastMissionTypePrompted.Clear();
        }

        while (PlayerAnalytics.LastMissionTypePrompted.Count < 2)
        {
            PlayerAnalytics.LastMissionTypePrompted.Add(-1);
        }

        // 6. Prepare the analytics has collected collectables
        if (PlayerAnalytics.HasCollectedBonus == null)
        {
            PlayerAnalytics.HasCollectedBonus = new List<bool>();
        }

        // Sized to CollectableManager's bonus objects, so adding or removing one resets every
        // collected flag.
        if (PlayerAnalytics.HasCollectedBonus.Count != CollectableManager.Instance.BonusObjects.Count)
        {
            PlayerAnalytics.HasCollectedBonus.Clear();
        }

        while (PlayerAnalytics.HasCollectedBonus.Count < CollectableManager.Instance.BonusObjects.Count)
        {
            PlayerAnalytics.HasCollectedBonus.Add(false);
        }

        // 7. New weapons may have been added, prepare them for use
        for (int i = PlayerManager.Instance.Weapons.Count - PlayerWeaponData.Count, x = 0; x < i; x++)
        {
            // Appends a default WeaponStore for each weapon beyond the saved count, so 6 weapons
            // with 4 saved adds 2. A longer saved list is kept as is because the loop then runs
            // zero times.
            PlayerWeaponData.Add(new WeaponStore());
        }
    }

    /// <summary>
    /// Encrypts a generic object into a string version that we can save. This represents SessionData.
    /// </summary>
    public string EncryptData(object SessionData)
    {
        // Despite the name, this performs a BinaryFormatter serialization of SessionData turned
        // into Base64 text. SessionData's type must be serializable. Any serialization or encoding
        // failure is logged and gives an empty string, which SaveEncryptedString then skips.
        BinaryFormatter BinForm = new BinaryFormatter();
        MemoryStream MemStream = new MemoryStream();
        try
        {
            // Serialize the session data into something we can store
            BinForm.Serialize(MemStream, SessionData);

            // Convert the loaded data to string
            string Converted = string.Empty;

            try
            {
                Converted = Convert.ToBase64String(MemStream.GetBuffer());
            }
            catch (FormatException ThrownException)
            {
                Debug.Log("Current inventory is corrupted! It was not possible to convert the inventory to Base64 format! " + ThrownException.Message);
            }

            // Return the save data
            if (!string.IsNullOrEmpty(Converted))
            {
                return Converted;
            }
        }
        catch (SerializationException SerError)
        {
            Debug.Log("Save data serialization failed! Reason: " + SerError.Message);
        }

        return string.Empty;
    }

    /// <summary>
    /// Decrypts a string back into a generic object.
    /// </summary>
    public object DecryptString(string LoadedRawData, object DefaultReturnVal)
    {
        // DefaultReturnVal is returned only for a null or empty string. Any other string must be
        // valid Base64 of a BinaryFormatter stream, otherwise the exception is logged and
        // rethrown.
        if (!string.IsNullOrEmpty(LoadedRawData))
        {
            try
            {
                BinaryFormatter BinForm = new BinaryFormatter();
                MemoryStream MemStream = null;

                try
                {
                    MemStream = new MemoryStream(Convert.FromBase64String(LoadedRawData));
                }
                catch (FormatException ThrownException)
                {
                    Debug.Log("Load data serialization failed! Reason: " + ThrownException.Message);
                    throw;
                }

                // Rebuilds whatever type was stored. Callers cast the result, so a key holding a
                // different type throws InvalidCastException there.
                return BinForm.Deserialize(MemStream);
            }
            catch (SerializationException SerError)
            {
                Debug.Log("Load data serialization failed! Reason: " + SerError.Message);
                throw;
            }
        }

        return DefaultReturnVal;
    }
}
