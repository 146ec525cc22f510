/*
 * Deactivates its own GameObject on enable in premium builds or once any purchase has been
 * recorded.
 */
using UnityEngine;

public class HideIfPremium : MonoBehaviour 
{
	private void OnEnable()
	{
		if(GameManager.Instance.IsPremiumBuild || SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything)
		{
			gameObject.SetActive(false);
		}
	}
}
