// Stand-in for the store's billing plug-in (the Google Play payment plug-in surface: Payment,
// Purchase, Product). There is no billing service: initialize reports billing as not supported,
// no product has a price, every payment fails unpaid and there are no past purchases to restore.
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// A purchase as the billing service reports it; the field names are the service's own.
/// </summary>
public class Purchase
{
	public string productId;
	public string orderId;
	public string purchaseToken;
	public int purchaseState;
	public string originalJson;
	public string signature;
}

/// <summary>
/// A product of the billing service's catalogue with its local price.
/// </summary>
public class Product
{
	public string ID;
	public double Price;
	public string LocalizedPrice;
	public string Currency;
}

public static class Payment
{
	public static event Action BillingSupported;
	public static event Action<string> BillingNotSupported;
	public static event Action<List<Purchase>> RequestPurchasesSuccess;
	public static event Action<Purchase> PurchaseProductSuccess;
	public static event Action<string, string> PurchaseProductFailed;
	public static event Action ServiceDisconnected;

	private const string NOT_AVAILABLE = "Billing is not available";

	public static void initialize()
	{
		if (BillingNotSupported != null) BillingNotSupported(NOT_AVAILABLE);
	}

	public static void unitialize()
	{
	}

	public static void cancelRequest()
	{
	}

	public static void requestProducts(string[] _ProductIDs, Action<Product[]> _Success, Action<string> _Failed)
	{
		if (_Failed != null) _Failed(NOT_AVAILABLE);
	}

	public static void requestPurchases()
	{
		if (RequestPurchasesSuccess != null) RequestPurchasesSuccess(new List<Purchase>());
	}

	public static void makePayment(string _ProductID, string _Payload)
	{
		if (PurchaseProductFailed != null) PurchaseProductFailed(_ProductID, NOT_AVAILABLE);
	}

	public static void consumePurchase(string _PurchaseToken)
	{
	}

	public static string formatPrice(string _CurrencyCode, double _Price)
	{
		return _Price.ToString("0.00", CultureInfo.InvariantCulture) + " " + _CurrencyCode;
	}
}
