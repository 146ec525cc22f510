/*
 * Sets its widget's alpha each time it is enabled: fully opaque once the unlock-everything
 * purchase is recorded, fully transparent otherwise.
 */
using UnityEngine;

public class HideIfOwned : MonoBehaviour 
{
	private UIWidget SelfWidget;
	
	private void Awake()
	{
		SelfWidget = GetComponent<UIWidget>();
	}
	
	private void OnEnable()
	{
		SelfWidget.alpha = SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything ? 1.0f : 0.0f;
	}
}
