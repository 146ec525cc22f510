/*
 * Shows a product's struck-out high price beside its bold active price on a label. On its first
 * enable it asks IAB_Manager for prices and shows a tap prompt if billing is not ready; afterwards
 * the manager calls UpdateIABPrices to fill it in.
 */
using UnityEngine;

public class IAB_PriceHandler : MonoBehaviour 
{
	public UILabel SelfUILabel;
	public int Id = 1;
	public string IABName = "";
	
	private bool HasPriceBeenSet = false;
	
	private void OnEnable()
	{
		if(!HasPriceBeenSet)
		{
			UpdateIABPrices();
			
			if(!HasPriceBeenSet)
			{
				SelfUILabel.text = "[b]Tap for info![/b]";
			}
		}
	}
	
	public void UpdateIABPrices()
	{
		if((IAB_Manager.Instance != null) && (IAB_Manager.Instance.IsBillingReady()))
		{
			HasPriceBeenSet = true;
			
			// For IABName "gems" this reads the entries "gems_highprice" and "gems_activeprice"
			// and wraps them in strikethrough and bold markup.
			SelfUILabel.text = "[s]" + IAB_Manager.Instance.GetItemByProductID(IABName + "_highprice").FormattedPrices + "[/s] [b]" + IAB_Manager.Instance.GetItemByProductID(IABName + "_activeprice").FormattedPrices + "[/b]";
		}
	}
}
