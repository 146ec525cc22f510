/*
 * Connects the game's store items to the billing service. Start splits ItemList into consumable
 * and non-consumable product IDs and passes both lists to BillingService.Init, except in premium
 * builds or once everything is unlocked. The private On handlers then set the support and
 * readiness flags. When item data arrives, or fails while cached data is flagged ready,
 * IsBillingReady turns true and each non-null price handler refreshes its label. Purchase failures
 * and cancellations go to GameManager, and those paths clear the pending developer payload.
 */
using UnityEngine;
using System.Collections.Generic;

public class IAB_Manager : MonoBehaviour 
{
	/// <summary>
	/// Set by the first Awake to run; later instances leave it unchanged.
	/// </summary>
	public static IAB_Manager Instance;
	
	public List<IABInventory> ItemList = new List<IABInventory>();
	
	public string PublicKey;
	
	/// <summary>
	/// Unity orders LogType as Error, Assert, Warning, Log, Exception, so with the default Log
	/// every level except Exception is printed, and with Warning plain Log messages are dropped.
	/// </summary>
	public UnityEngine.LogType MinLogLevel = LogType.Log;
	
	public List<IAB_PriceHandler> PriceHandlers = new List<IAB_PriceHandler>();
	
	private bool IsCachedDataReady = false;
	private bool ItemDataReady = false;
	private bool BillingSupported = false;
	private bool SubscriptionsSupported = false;
	
	private string ActiveDeveloperPayload;
	
	public enum BillingCodes
	{
		OK = 0, 
		CANCELED = 1, 
		NOT_SUPPORTED = 2, 
		UNAVAILABLE = 3, 
		DEVELOPER_ERROR = 4, 
		ERROR = 5, 
		ALREADY_OWNED = 6, 
		NOT_OWNED = 7,
	};
	
	public enum BillingResponses
	{
		BILLING_RESPONSE_RESULT_OK = 0,
		BILLING_RESPONSE_RESULT_USER_CANCELED     = 1,
		BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE  = 2,
		BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE   = 3,
		BILLING_RESPONSE_RESULT_DEVELOPER_ERROR  = 4,
		BILLING_RESPONSE_RESULT_ERROR          = 5,
		BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED = 6,
		BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED    = 7,
	};
	
	private void DebugLog(string Message, LogType MessageLogType = LogType.Log)
	{
		if(MessageLogType <= MinLogLevel)
		{
			switch(MessageLogType)
			{
				case LogType.Log:
				{
					Debug.Log(Message, this.gameObject);
					break;
				}
				
				case LogType.Warning:
				{
					Debug.LogWarning(Message, this.gameObject);
					break;
				}
				
				case LogType.Error:
				{
					Debug.LogError(Message, this.gameObject);
					break;
				}
				
				// Assert messages, and Exception messages when MinLogLevel is Exception, are
				// printed as plain logs.
				default:
				{
					Debug.Log(Message, this.gameObject);
					break;
				}
			}
		}
	}
	
	private void Awake()
	{
		Instance = (Instance == null) ? this : Instance;
	}
	
	private void Start()
	{
		// Consumable and non-consumable IDs go to the billing service as separate lists, split by
		// each entry's Consumable flag.
		List<string> OutConsumeItems = new List<string>();
		List<string> OutNonConsumeItems = new List<string>();
		
		for(int i = 0; i < ItemList.Count; i++)
		{
			if(ItemList[i].Consumable)
			{
				OutConsumeItems.Add(ItemList[i].ProductID);
			}
			else
			{
				OutNonConsumeItems.Add(ItemList[i].ProductID);
			}
		}
		
		// When this check fails, the store is not initialized here and IsBillingReady stays false,
		// so price handlers keep their placeholder text.
		if(!GameManager.Instance.IsPremiumBuild && !SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything)
		{
			BillingService.Init(this, PublicKey, OutConsumeItems, OutNonConsumeItems);
		}
	}
	
	public bool IsBillingReady()
	{
		// True only after OnItemDataReady with a non-empty ItemList, or after OnItemDataFailed
		// with cached data flagged ready.
		return ItemDataReady;
	}
	
	/// <summary>
	/// Returns the first entry whose ID matches exactly, or null when none does.
	/// </summary>
	public IABInventory GetItem(string ProductID)
	{
		for(int i = 0; i < ItemList.Count; i++)
		{
			if(ItemList[i].IsProductID(ProductID))
			{
				return ItemList[i];
			}
		}
		
		return null;
	}
	
	public void UpdateIABPrices()
	{
		foreach(IAB_PriceHandler Handlers in PriceHandlers)
		{
			if(Handlers != null)
			{
				Handlers.UpdateIABPrices();
			}
		}
	}
	
	public void ConsumeItem(string ProductID)
	{
		BillingService.Consume(ProductID);
	}
	
	/// <summary>
	/// Reseeds Unity's shared Random from the truncated tick count, so later Random calls elsewhere
	/// follow this seed. The result joins a random int and the ticks; for example, -42 and 1000
	/// give "-421000".
	/// </summary>
	public string GenerateUniqueID()
	{
		Random.InitState((int)System.DateTime.Now.Ticks);
		return Random.Range(int.MinValue, int.MaxValue).ToString() + System.DateTime.Now.Ticks.ToString();
	}
	
	/// <summary>
	/// Only the argument is lowercased, so "Gold_HighPrice" is looked up as "gold_highprice" and
	/// only stored IDs that are already lowercase can match.
	/// </summary>
	public IABInventory GetItemByProductID(string ProductID)
	{
		foreach(IABInventory TestItem in ItemList)
		{
			if(TestItem.IsProductID(ProductID.ToLowerInvariant()))
			{
				return TestItem;
			}
		}
		
		return null;
	}
	
	/// IAB Events
	
	private void OnBillingSupported(bool IsSupported, string ResponseCodeString)
	{
		BillingSupported = IsSupported;
		
		// The parsed value is not kept; Enum.Parse throws if the string is neither a
		// BillingResponses member name nor a number.
		System.Enum.Parse(typeof(BillingResponses), ResponseCodeString);
	}

	private void OnSubscriptionSupported(bool IsSupported, string ResponseCodeString)
	{
		SubscriptionsSupported = IsSupported;
		
		System.Enum.Parse(typeof(BillingResponses), ResponseCodeString);
	}
	
	private void OnItemDataReady()
	{
		DebugLog("Item data ready!", LogType.Log);
			
		// Only update item list info if we have some results (do not run loop if not)
		if(ItemList.Count > 0)
		{
			// Logs only each index; the entries are not read or changed.
			for(int i = 0; i < ItemList.Count; i++)
			{
				DebugLog("Item " + i, LogType.Log);
			}
			
			DebugLog("Item data done!", LogType.Log);
			
			// Readiness is set before the handlers refresh, because each handler checks
			// IsBillingReady and does nothing while it is false.
			ItemDataReady = true;
			UpdateIABPrices();
		} else 
		{
			DebugLog("ItemDetailsList is empty!", LogType.Log);
		}
	}
	
	private void OnItemDataFailed(string Error)
	{
		DebugLog("ItemDataFailed! " + Error, LogType.Log);
		
		// A failed fetch still counts as ready when cached data is flagged, letting handlers show
		// prices from ItemList.
		if(IsCachedDataReady)
		{
			ItemDataReady = true;
			UpdateIABPrices();
		}
	}
	
	private void OnPurchaseFailed(string ProductID, string Error)
	{
		// Every failure and cancellation path clears the pending payload, so the next purchase
		// starts without one.
		ActiveDeveloperPayload = string.Empty;
		GameManager.Instance.OnPurchaseFailed(ProductID, Error);
	}
	
	private void OnPurchaseCancelled(string ProductID)
	{
		ActiveDeveloperPayload = string.Empty;
		GameManager.Instance.OnPurchaseCancelled(ProductID);
	}
	
	private void OnItemAlreadyOwned(string ProductID)
	{
		ActiveDeveloperPayload = string.Empty;
	}
	
	private void OnPurchaseCancelledByGoogle(string ProductID)
	{
		ActiveDeveloperPayload = string.Empty;
	}
	
	private void OnOwnedItemReported(string ProductID)
	{
		DebugLog("Owned item reported: " + ProductID);
		GameManager.Instance.OnOwnedItemReported(ProductID);
	}
	
	private void OnItemConsumed(string ProductID)
	{
		DebugLog("OnItemConsumed (" + ProductID + ")", LogType.Log);
	}
	
	private void OnItemFailedToConsume(string ProductID)
	{
		
	}
	
	private void OnReceiptPosted(string ResponseCode)
	{
		DebugLog("Receipt posted! Server said: " + ResponseCode, LogType.Log);
	}

	private void OnFailedToPostReceipt(string Error)
	{
		ActiveDeveloperPayload = string.Empty;
	}
}
