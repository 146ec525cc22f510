/*
 * Holds one store product's ID, description and formatted price text, plus a consumable flag that
 * defaults to false; IsProductID matches IDs by exact, case-sensitive string equality.
 */
using UnityEngine;

[System.Serializable]
public class IABInventory 
{
	public string ProductID;
	public string ProductDescription;
	public string FormattedPrices;
	public bool Consumable = false;
	
	public IABInventory(string InProductID, string InProductDescription, string InFormattedPrice)
	{
		ProductID = InProductID;
		ProductDescription = InProductDescription;
		FormattedPrices = InFormattedPrice;
	}
	
	public bool IsProductID(string InProductID)
	{
		return InProductID == ProductID;
	}
}
