using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Keeps the bonus pickups; PlayerAnalytics.HasCollectedBonus holds one flag per entry of
/// BonusObjects, in the same order.
/// </summary>
public class CollectableManager : MonoBehaviour
{
    public static CollectableManager Instance;

    public List<GameObject> BonusObjects = new List<GameObject>();

    void Awake()
    {
        Instance = (Instance == null) ? this : Instance;
    }

    void Start()
    {
        // SaveDataManager has loaded by now; bonuses collected in an earlier run stay hidden
        for (int i = 0; i < BonusObjects.Count; i++)
        {
            if (SaveDataManager.Instance.PlayerAnalytics.HasCollectedBonus[i])
            {
                BonusObjects[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Marks the bonus collected, hides it and saves.
    /// </summary>
    public void MarkBonusCollected(GameObject Bonus)
    {
        SaveDataManager.Instance.PlayerAnalytics.HasCollectedBonus[BonusObjects.IndexOf(Bonus)] = true;
        Bonus.SetActive(false);
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
    }
}
