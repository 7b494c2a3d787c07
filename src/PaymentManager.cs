using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The coin shop's link to the store. initPayment lists this platform's coin packs from the coin
/// master and asks the store for their products; Purchase buys one, and the store's receipt is
/// sent to the server (NwPayment), whose coin total is kept.
/// </summary>
public class PaymentManager
{
	private static PaymentManager _instance;

	private Action<bool> _initCallback;
	private Action<PaymentError> _purchaseCallback;

	public static PaymentManager Instance
	{
		get
		{
			if(_instance == null) _instance = new PaymentManager();
			return _instance;
		}
	}

	private PaymentManager()
	{
		StoreKitManager.productListReceivedEvent += _productListReceived;
		StoreKitManager.purchaseSuccessfulEvent += _purchaseSuccessful;
		StoreKitManager.purchaseFailedEvent += _purchaseFailed;
	}

	public void initPayment(Action<bool> callback)
	{
		_initCallback = callback;
		int carrier = (int)(LHUtil.IsiPhone() ? ClientType.IOS : ClientType.Editor);
		List<CoinMaster> packs = new List<CoinMaster>();
		foreach(MasterData data in DataBase.GetMasterData(DataBase.MasterNames.Coin).Values)
		{
			CoinMaster coin = data as CoinMaster;
			if(coin.carrier == carrier) packs.Add(coin);
		}
		ProductDataManager.CreateProductList(packs.ToArray());

		string[] ids = new string[packs.Count];
		for(int i = 0; i < ids.Length; i++) ids[i] = packs[i].product_id;
		StoreKitBinding.requestProductData(ids);
	}

	public void Purchase(ProductData inProduct, Action<PaymentError> callback)
	{
		_purchaseCallback = callback;
		StoreKitBinding.purchaseProduct(inProduct.productId, 1);
	}

	private void _productListReceived(List<StoreKitProduct> products)
	{
		ProductDataManager.UpdateProductList(products);
		if(_initCallback != null) _initCallback(true);
		_initCallback = null;
	}

	private void _purchaseFailed(string error)
	{
		LHDebug.LogWarning("-- PaymentManager purchase failed: " + error);
		_finishPurchase(PaymentError.CANNOT_PAYMENT);
	}

	private void _purchaseSuccessful(string productId, string receipt)
	{
		NwPayment nwPayment = NwManager.Instance.GetCmd<NwPayment>();
		nwPayment.StartCoroutine(_sendReceipt(nwPayment, receipt));
	}

	private IEnumerator _sendReceipt(NwPayment nwPayment, string receipt)
	{
		// Signs in without Facebook first when needed, as NetDataManager does for its other calls.
		if(!NetDataManager.IsFaceBookLogin()) yield return NetDataManager.Instance.StartCoroutine(NetDataManager.Instance.DoLoginNoFacebook());
		nwPayment.receiptData = receipt;
		if(NwBase.IsSuccess) yield return nwPayment.StartCoroutine(nwPayment.download());
		if(NwBase.IsSuccess)
		{
			nwPayment.UpdateCoin();
			UserData.Save();
			_finishPurchase(PaymentError.NONE);
		}
		else
		{
			_finishPurchase(NwBase.Status == NETWORK_STATUS.ERROR_PAYMENT_ALREADY_PURCHASED ? PaymentError.ALREADY_PURCHACED : PaymentError.STOREKIT_ERROR);
		}
	}

	private void _finishPurchase(PaymentError error)
	{
		Action<PaymentError> callback = _purchaseCallback;
		_purchaseCallback = null;
		if(callback != null) callback(error);
	}
}
