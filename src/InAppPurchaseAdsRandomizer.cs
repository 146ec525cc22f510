/*
 * Each time it is enabled, hides every listed ad and then activates one picked at random from
 * those still allowed. Purchase flags remove entries from a working copy, so the inspector list
 * itself is left unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class InAppPurchaseAdsRandomizer : MonoBehaviour 
{
	public List<GameObject> InAppPurchaseAds = new List<GameObject>();
	
	private List<GameObject> ActiveInAppPurchaseAds = new List<GameObject>();
	
	void OnEnable()
	{
		for(int i = 0; i < InAppPurchaseAds.Count; i++)
		{
			InAppPurchaseAds[i].SetActive(false);
		}
		
		ActiveInAppPurchaseAds.Clear();
		
		for(int i = 0; i < InAppPurchaseAds.Count; i++)
		{
			ActiveInAppPurchaseAds.Add(InAppPurchaseAds[i]);
		}
		
		// Hide item #1 if anything has been purchased.
		if(SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything)
		{
			// Index 1 is removed before index 0 so that index 0 still points to the original first
			// ad; with three ads and both flags set, only the original third ad remains.
			ActiveInAppPurchaseAds.RemoveAt(1);
		}
		
		// Hide item #0 if Unlock All has been purchased.
		if(SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything)
		{
			ActiveInAppPurchaseAds.RemoveAt(0);
		}
		
		// The int overload excludes the upper bound, so the index always falls inside the working
		// list.
		int RandomID = Random.Range(0, ActiveInAppPurchaseAds.Count);
		
		ActiveInAppPurchaseAds[RandomID].SetActive(true);
	}
}
