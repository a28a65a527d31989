/*
 * Exercises Google Play billing with a single fixed product id. It listens to the billing
 * library's static events, records whether billing is supported, and offers button entry points to
 * query, buy or consume that product. Most handlers only log; the inventory handlers also close
 * the progress dialog that RequestProducts opens. Because the events are static, any other enabled
 * listener, such as IAPManager, receives the same callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class ShopManager : MonoBehaviour
{
	private bool isGoogleBillingSupported;
	
	void OnEnable()
	{
		GoogleIABManager.billingSupportedEvent += GoogleBillingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += GoogleBillingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += GoogleQueryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += GoogleQueryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += GooglePurchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += GooglePurchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += GooglePurchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += GoogleConsumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += GoogleConsumePurchaseFailedEvent;
	}

	void OnDisable()
	{
		// Detaching mirrors OnEnable exactly; a handler left attached to a static event would
		// still be called after this component is gone.
		GoogleIABManager.billingSupportedEvent -= GoogleBillingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= GoogleBillingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= GoogleQueryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= GoogleQueryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= GooglePurchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent -= GooglePurchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= GooglePurchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= GoogleConsumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= GoogleConsumePurchaseFailedEvent;
	}
	
	private void GoogleBillingSupportedEvent()
	{
		Debug.Log( "billingSupportedEvent" );
		// Nothing else starts here; products are queried only when RequestProducts is called.
		isGoogleBillingSupported = true;
	}
	
	private void GoogleBillingNotSupportedEvent( string error )
	{
		Debug.Log( "billingNotSupportedEvent: " + error );
		isGoogleBillingSupported = false;
	}
	
	private void GoogleQueryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		Debug.Log( string.Format( "queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count ) );
		Utils.logObject( purchases );
		Utils.logObject( skus );
		// Closing the dialog on both success and failure keeps it from staying on screen after the
		// query ends.
		EtceteraAndroid.hideProgressDialog();
	}
	
	private void GoogleQueryInventoryFailedEvent( string error )
	{
		Debug.Log( "queryInventoryFailedEvent: " + error );
		EtceteraAndroid.hideProgressDialog();
	}
	
	private void GooglePurchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		Debug.Log( "purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature );
	}
	
	private void GooglePurchaseSucceededEvent( GooglePurchase purchase )
	{
		Debug.Log( "purchaseSucceededEvent: " + purchase );
	}
	
	private void GooglePurchaseFailedEvent( string error, int response )
	{
		Debug.Log( "purchaseFailedEvent: " + error + ", response: " + response );
	}
	
	private void GoogleConsumePurchaseSucceededEvent( GooglePurchase purchase )
	{
		Debug.Log( "consumePurchaseSucceededEvent: " + purchase );
	}
	private void GoogleConsumePurchaseFailedEvent( string error )
	{
		Debug.Log( "consumePurchaseFailedEvent: " + error );
	}

	public void RequestProducts ()
	{
		// Does nothing until billingSupportedEvent has set the flag, so calling it before billing
		// reports support has no effect.
		if(isGoogleBillingSupported)
		{
		string[] skus = new string[] { "android.test.purchased" };
			
		GoogleIAB.queryInventory( skus );
		// The dialog opens after the query call, and the result arrives asynchronously through the
		// inventory handlers.
		EtceteraAndroid.showProgressDialog( "少々お待ち下さい。", string.Empty );
		}
	}

	public void PurchaseProduct1 ()
	{
		// PurchaseProduct1 and PurchaseProduct2 start the same purchase, and PurchaseProduct3
		// consumes that product so it can be bought again.
		GoogleIAB.purchaseProduct("android.test.purchased" );
	}
	
	public void PurchaseProduct2 ()
	{
		GoogleIAB.purchaseProduct( "android.test.purchased" );
	}
	
	public void PurchaseProduct3 ()
	{
		GoogleIAB.consumeProduct( "android.test.purchased" );
	}
	
	public void RestoreProducts ()
	{
	}
}
