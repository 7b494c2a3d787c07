// Stand-in for the Prime31 StoreKit plugin's product type (StoreKitProduct, read by
// ProductDataManager) and a small in-process store in its place. Billing is not rebuilt: the
// store holds no products (every requested id comes back unknown, so the game's own packs keep
// their master values), and answers every purchase as failed, unpaid, unless a test sets Paid
// itself. Answers come on a later frame, through the StoreKitManager object.
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoreKitProduct
{
	public string productIdentifier;
	public string title;
	/// <summary>The price as the store shows it, such as "$0.99".</summary>
	public string formattedPrice;
}

public static class StoreKitBinding
{
	static int purchases;

	/// <summary>False: every purchase fails unpaid. Only a test's own code sets it, to make
	/// purchases succeed with a receipt.</summary>
	public static bool Paid;

	/// <summary>On a later frame, productListReceivedEvent with the requested products the store
	/// holds: none, an empty list.</summary>
	public static void requestProductData(string[] productIdentifiers)
	{
		StoreKitManager.Instance.Later(() => StoreKitManager.RaiseProductListReceived(new List<StoreKitProduct>()));
	}

	/// <summary>On a later frame, purchaseFailedEvent; with Paid set, purchaseSuccessfulEvent with
	/// the product id and a receipt text.</summary>
	public static void purchaseProduct(string productIdentifier, int quantity)
	{
		bool paid = Paid;
		int number = ++purchases;
		StoreKitManager.Instance.Later(() =>
		{
			Debug.Log("[StoreKit] purchase " + productIdentifier + " x" + quantity + (paid ? ": paid" : ": failed, unpaid"));
			if (paid) StoreKitManager.RaisePurchaseSuccessful(productIdentifier, "standin-receipt-" + number + "-" + productIdentifier);
			else StoreKitManager.RaisePurchaseFailed("unpaid: the stand-in store takes no payment");
		});
	}
}

public class StoreKitManager : Prime31.AbstractManager
{
	public static event Action<List<StoreKitProduct>> productListReceivedEvent;
	/// <summary>(product id, receipt)</summary>
	public static event Action<string, string> purchaseSuccessfulEvent;
	public static event Action<string> purchaseFailedEvent;

	internal static StoreKitManager Instance { get { return Shared<StoreKitManager>(); } }

	public static void RaiseProductListReceived(List<StoreKitProduct> products) { if (productListReceivedEvent != null) productListReceivedEvent(products); }
	public static void RaisePurchaseSuccessful(string productIdentifier, string receipt) { if (purchaseSuccessfulEvent != null) purchaseSuccessfulEvent(productIdentifier, receipt); }
	public static void RaisePurchaseFailed(string error) { if (purchaseFailedEvent != null) purchaseFailedEvent(error); }
}
