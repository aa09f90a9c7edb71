/*
 * Google Play backend for the mobile payment manager. Awake attaches the Payment plugin's events
 * and OnDestroy detaches them, both guarded by IsInitialized. Billing support is reported by
 * events, and a supported result triggers a request for owned purchases, each of which is
 * completed through the server. DoPurchase records m_ProductId and starts the payment, and the
 * plugin's success or failure event then leads to CompleteTransaction or ProductPurchaseFailed.
 * CompleteTransaction posts the signed JSON and signature to the pay_android endpoint in a
 * coroutine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class GPPaymentManager : MobilePaymentManager<Purchase>
{
	public GPPaymentManager () : base ()
	{ }

	public override string PaymentPlatform
	{
		get
		{
			return "android";
		}
	}

	public override bool GiftPurchaseAvaible
	{
		get
		{
			return true;
		}
	}

	public override PaymentManager.ErrorHandler StoreErrorHandler
	{
		get
		{
			return RemoteConfig.StoreErrorHandlerGP;
		}
	}

	public override bool IsStoreInstalled
	{
		get
		{
			return IsGooglePlayEnabled;
		}
	}

	/// <summary>
	/// True only when Google Play is installed and remote config has not disabled the store.
	/// IsStoreInstalled returns this value.
	/// </summary>
	public static bool IsGooglePlayEnabled
	{
		get
		{
			if (!HWUtils.isGooglePlayInstalled ())
			{
				return false;
			}

			if (RemoteConfig.DisableStoreForGP)
			{
				return false;
			}

			return true;
		}
	}

	public override string RateMeLink
	{
		get
		{
			if (HWUtils.isGooglePlayInstalled ())
			{
				return string.Format ("market://details?id={0}", HWUtils.getBundleIdentifier ());
			}

			return string.Format ("https://play.google.com/store/apps/details?id={0}", HWUtils.getBundleIdentifier ());
		}
	}

	/// <summary>
	/// Handlers are attached before Payment.initialize, so any billing event it raises reaches
	/// them. IsSupported stays null (unknown) until a support event arrives.
	/// </summary>
	public override void Awake ()
	{
		if (IsInitialized)
		{
			return;
		}

		IsInitialized = true;
		IsSupported = null;

		Payment.BillingSupported += Payment_BillingSupported;
		Payment.BillingNotSupported += Payment_BillingNotSupported;
		Payment.RequestPurchasesSuccess += Payment_RequestPurchasesSuccess;
		Payment.PurchaseProductSuccess += Payment_PurchaseProductSuccess;
		Payment.PurchaseProductFailed += Payment_PurchaseProductFailed;
		Payment.ServiceDisconnected += Payment_ServiceDisconnected;

		m_ProductId = string.Empty;
		Payment.initialize ();

		base.Awake ();
	}

	/// <summary>
	/// Stops this component's coroutines, detaches every handler, cancels any pending request and
	/// uninitializes the plugin. A second call returns early.
	/// </summary>
	public override void OnDestroy ()
	{
		if (!IsInitialized)
		{
			return;
		}

		StopAllCoroutines ();

		IsInitialized = false;
		IsSupported = null;

		Payment.BillingSupported -= Payment_BillingSupported;
		Payment.BillingNotSupported -= Payment_BillingNotSupported;
		Payment.RequestPurchasesSuccess -= Payment_RequestPurchasesSuccess;
		Payment.PurchaseProductSuccess -= Payment_PurchaseProductSuccess;
		Payment.PurchaseProductFailed -= Payment_PurchaseProductFailed;
		Payment.ServiceDisconnected -= Payment_ServiceDisconnected;

		m_ProductId = string.Empty;
		Payment.cancelRequest ();
		Payment.unitialize ();
		
		base.OnDestroy ();
	}
	
	/// <summary>
	/// Without a currency code on the tier, this returns an empty string instead of a bare number.
	/// </summary>
	public override string DoFormatPrice (StoreTier _Tier, double _Price)
	{
		if (!string.IsNullOrEmpty (_Tier.CurrencyCode))
		{
			return Payment.formatPrice (_Tier.CurrencyCode, _Price);
		}

		return string.Empty;
	}
	#region Payment

	private void Payment_ServiceDisconnected ()
	{
		Print.LogError ("Billing service disconnected");
		
		IsSupported = null;
	}
	
	private void Payment_BillingSupported ()
	{
		if (!IsInitialized)
		{
			return;
		}
		
		IsSupported = true;

		MetricsManager.LogMetric (MetricsEventType.STORE_SUPPORTED, new Dictionary<string, object> ()
		{
			{ "type", "GooglePlay" }
		});

		CompletePreviousTransactions ();
	}
	
	private void Payment_BillingNotSupported (string _Error)
	{
		if (!IsInitialized)
		{
			return;
		}
		
		IsSupported = false;

		MetricsManager.LogMetric (MetricsEventType.STORE_NOT_SUPPORTED, new Dictionary<string, object> ()
		{
			{ "type", "GooglePlay" },
			{ "text", _Error }
		});
	}
	
	/// <summary>
	/// Every returned purchase is completed without callbacks, using the current m_Giftee and the
	/// promise from LoadItemPromise. The one matching m_ProductId is skipped because the purchase
	/// success handler completes it.
	/// </summary>
	private void Payment_RequestPurchasesSuccess (List<Purchase> _Purchases)
	{
		if (!IsInitialized)
		{
			return;
		}

		if (_Purchases != null)
		{
			foreach (var item in _Purchases)
			{
				if (item.productId == m_ProductId)
				{
					continue;
				}

				CompleteTransaction (item, m_Giftee, LoadItemPromise (item.productId), null, null);
			}
		}
	}
	
	private void Payment_PurchaseProductSuccess (Purchase _Purchase)
	{
		if (!IsInitialized)
		{
			return;
		}
		
		// The promise is empty when no item is selected.
		CompleteTransaction (_Purchase, m_Giftee,
		                     m_Item == null ? string.Empty : m_Item.Promise,
		                     ProductPurchaseSuccess, ProductPurchaseFailed);
	}
	
	private void Payment_PurchaseProductFailed (string _ProductId, string _Error)
	{
		if (!IsInitialized)
		{
			return;
		}

		MetricsManager.LogMetric (MetricsEventType.BUY_ERROR, new Dictionary<string, object> ()
		{
			{ "tier_id", _ProductId },
			{ "text", _Error }
		});

		ProductPurchaseFailed (_ProductId);
		
		// Clearing m_ProductId only for the product being bought means a later purchase list no
		// longer skips it.
		if (_ProductId == m_ProductId)
		{
			m_ProductId = string.Empty;
		}
	}

	protected override void RequestPrices (List <string> _ProductIDs, Action<Dictionary<string, Product>> _Prices)
	{
		if (_Prices != null)
		{
			Payment.requestProducts (
				_ProductIDs.ToArray (),
				(Product[] _Products) => 
				{
					Dictionary <string, Product> products = null;
					if (_Products != null)
					{
						// DistinctBy drops duplicate IDs before ToDictionary, which would throw on
						// a repeated key. A null array or a store error both yield null.
						products = _Products.DistinctBy (x => x.ID).ToDictionary (p => p.ID, p => p);
					}

					_Prices (products);
				},
				(string _Error) => 
				{
					_Prices (null);
				});
		}
	}

	protected override void FinishTransaction (Purchase _Transaction)
	{
		// Consuming by token lets the same product be bought again.
		Payment.consumePurchase (_Transaction.purchaseToken);
	}
	
	protected override void MeasureTransaction (Purchase _Transaction, double _RealAmount, string _ItemCurrency)
	{
		AppMeasuring.Purchase (_Transaction, _RealAmount, _ItemCurrency);
	}

	private void CompletePreviousTransactions ()
	{
		Payment.requestPurchases ();
	}

	#endregion

	protected override void DoPurchase ()
	{
		WaitForSupported (() =>
		{
			Payment.makePayment (
				m_ProductId = m_Item.ItemID,
				string.Format ("pid={0}&statSku={1}&itemCost={2}", Account.instance.ID, m_Item.ItemID, m_Item.Cost));
		});
	}
	
	private string GetRequest (Purchase _Purchase, PlayerInfo _Giftee)
	{
		return string.Format (AppConfig.DEFAULT_HTTP_SCHEME + "base.{0}/poker/automation/v2/pay_android.php?v=2&uid={1}&item={2}&state={3}&tid={4}&targetUid={5}",
		                      AppConfig.AUTOMATION_DOMAIN_NAME,
		                      Account.instance.ID,
		                      _Purchase.productId,
		                      _Purchase.purchaseState,
		                      _Purchase.orderId,
		                      _Giftee == null ? 0ul : _Giftee.ID);
	}

	private void CompleteTransaction (Purchase _Purchase, PlayerInfo _Giftee, string _ItemPromise, Action<string> _Success, Action<string> _Fail)
	{
		WWWForm form = new WWWForm ();
		// A null JSON or signature becomes an empty string before escaping, and the raw JSON is
		// also passed on as extra data.
		form.AddField ("signedData", WWW.EscapeURL (_Purchase.originalJson == null ? string.Empty : _Purchase.originalJson));
		form.AddField ("signature", WWW.EscapeURL (_Purchase.signature == null ? string.Empty : _Purchase.signature));
		
		StartCoroutine (CompleteTransactionRoutine (_Purchase,
		                                            _Purchase.orderId,
		                                            _Purchase.productId,
		                                            GetRequest (_Purchase, _Giftee),
		                                            form,
		                                            _ItemPromise,
		                                            new Dictionary <string, object>
		                                            {
			{ "original_json", _Purchase.originalJson }
		},
		                                            _Success,
		                                            _Fail));
	}
}
