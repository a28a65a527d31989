/*
 * Drives Google Play in-app purchases for the shop scene. It subscribes to the billing library's
 * static events, starts billing, and queries the inventory of the game's shop products. It then
 * turns each purchase into gold through a buy-then-consume sequence. A purchase request disables
 * the back button's collider, and every result handler, success or failure, re-enables the back
 * button and all objects tagged ButtonBuyTag so the screen becomes usable again. Gold is granted
 * only when a consume succeeds.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class IAPManager : MonoBehaviour
{
	private static IAPManager _instance;
	/// <summary>
	/// The manager is found lazily by scanning the scene the first time this is read. Unity's
	/// overloaded bool test also treats a destroyed instance as missing, so a fresh lookup happens
	/// after the old one is destroyed. Returns null if no IAPManager exists in the scene.
	/// </summary>
	public static IAPManager Instance
	{
		get
		{
			if (!_instance) {
				_instance = FindObjectOfType(typeof(IAPManager)) as IAPManager;
			}
						
			return _instance;
		}
	}

	private GameObject[] buyButtons;
	/// <summary>
	/// Set by the two billing-support callbacks; only RequestProducts reads it.
	/// </summary>
	private bool isGoogleBillingSupported;
	/// <summary>
	/// Product ids the store reports as already owned, rebuilt on each successful inventory query.
	/// PurchaseProduct checks this list to choose between consuming and purchasing.
	/// </summary>
	private List<string> googlePurchases = new List<string>();
	
	void OnEnable()
	{
		Debug.Log("IAPManager OnEnable");
		GoogleIABManager.billingSupportedEvent += GoogleBillingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += GoogleBillingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += GoogleQueryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += GoogleQueryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += GooglePurchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += GooglePurchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += GooglePurchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += GoogleConsumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += GoogleConsumePurchaseFailedEvent;

		// Billing is initialised only in the StaminaShop scene; elsewhere the handlers are
		// attached but this method starts nothing.
		if (Application.loadedLevelName == "StaminaShop") {
			string base64EncodedPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
			// Initialisation answers asynchronously through billingSupportedEvent or
			// billingNotSupportedEvent, which continue the flow.
			GoogleIAB.init(base64EncodedPublicKey);	
			if (GameObject.Find("BtnBack").gameObject != null) {
				Debug.Log ("Enabling BtnBack");
				GameObject.Find("BtnBack").gameObject.GetComponent<Collider>().enabled = true;
				buyButtons = GameObject.FindGameObjectsWithTag("ButtonBuyTag");
				foreach(GameObject button in buyButtons)
				{
					button.GetComponent<Collider>().enabled = true;
				}
			}
		}
	}

	void OnDisable()
	{
		Debug.Log("IAPManager OnDisable");
		// The events are static, so handlers must be detached here; otherwise the library would
		// keep calling methods on a disabled or destroyed manager.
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
		isGoogleBillingSupported = true;
		// Supported billing leads straight into an inventory query for the game's shop product
		// ids; the result arrives in one of the query inventory handlers.
		GoogleIAB.queryInventory(M1Game.Instance.ShopProducts());
	}
	
	private void GoogleBillingNotSupportedEvent( string error )
	{
		Debug.Log( "billingNotSupportedEvent: " + error );
		isGoogleBillingSupported = false;
		Debug.Log("Cannot make payments.");
		M1Game.Instance.ShowDialogWithOneButton("ご購入できません。");
		if (GameObject.Find("BtnBack").gameObject != null) {
			Debug.Log ("Enabling BtnBack");
			GameObject.Find("BtnBack").gameObject.GetComponent<Collider>().enabled = true;
		}
		buyButtons = GameObject.FindGameObjectsWithTag("ButtonBuyTag");
		foreach(GameObject button in buyButtons)
		{
			button.GetComponent<Collider>().enabled = true;
		}
	}
	
	private void GoogleQueryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		Debug.Log( string.Format( "queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count ) );
		Utils.logObject( skus );
		// Clearing first makes the list reflect only the latest query and drops ids from earlier
		// ones.
		googlePurchases.Clear();
		foreach (GooglePurchase purchase in purchases)
		{
			googlePurchases.Add(purchase.productId);
		}

		// Sets the shop controller's ready flag once the inventory has been read.
		StaminaShopController.Instance.androidProductsReady = true;
		if (GameObject.Find("BtnBack").gameObject != null) {
			Debug.Log ("Enabling BtnBack");
			GameObject.Find("BtnBack").gameObject.GetComponent<Collider>().enabled = true;
		}
		buyButtons = GameObject.FindGameObjectsWithTag("ButtonBuyTag");
		foreach(GameObject button in buyButtons)
		{
			button.GetComponent<Collider>().enabled = true;
		}
	}
	
	private void GoogleQueryInventoryFailedEvent( string error )
	{
		Debug.Log( "queryInventoryFailedEvent: " + error );
		M1Game.Instance.ShowDialogWithOneButton("商品データを取得できませんでした。");
		if (GameObject.Find("BtnBack").gameObject != null) {
			Debug.Log ("Enabling BtnBack");
			GameObject.Find("BtnBack").gameObject.GetComponent<Collider>().enabled = true;
		}
		buyButtons = GameObject.FindGameObjectsWithTag("ButtonBuyTag");
		foreach(GameObject button in buyButtons)
		{
			button.GetComponent<Collider>().enabled = true;
		}
	}
	
	private void GooglePurchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		Debug.Log( "purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature );
	}
	
	private void GooglePurchaseSucceededEvent( GooglePurchase purchase )
	{
		Debug.Log( "purchaseSucceededEvent: " + purchase );
		// A successful purchase is consumed at once so the same product can be bought again. Gold
		// is granted later, only in the consume-success handler.
		GoogleIAB.consumeProduct(purchase.productId);

		if (GameObject.Find("BtnBack").gameObject != null) {
			Debug.Log ("Enabling BtnBack");
			GameObject.Find("BtnBack").gameObject.GetComponent<Collider>().enabled = true;
		}
		buyButtons = GameObject.FindGameObjectsWithTag("ButtonBuyTag");
		foreach(GameObject button in buyButtons)
		{
			button.GetComponent<Collider>().enabled = true;
		}
	}
	
	private void GooglePurchaseFailedEvent( string error, int response )
	{
		Debug.Log( "purchaseFailedEvent: " + error + ", response: " + response );
		M1Game.Instance.ShowDialogWithOneButton("ゴールドのご購入ができませんでした。");
		if (GameObject.Find("BtnBack").gameObject != null) {
			Debug.Log ("Enabling BtnBack");
			GameObject.Find("BtnBack").gameObject.GetComponent<Collider>().enabled = true;
		}
		buyButtons = GameObject.FindGameObjectsWithTag("ButtonBuyTag");
		foreach(GameObject button in buyButtons)
		{
			button.GetComponent<Collider>().enabled = true;
		}
	}
	
	private void GoogleConsumePurchaseSucceededEvent( GooglePurchase purchase )
	{
		Debug.Log( "consumePurchaseSucceededEvent: " + purchase );
		// This is the single place where a product turns into gold. It is reached both from a
		// fresh purchase and from consuming a product the inventory already listed.
		M1Game.Instance.GiveGoldToUserByProductID(purchase.productId);
		M1Game.Instance.ShowDialogWithOneButton("ご購入ありがとうございます。");
		if (GameObject.Find("BtnBack").gameObject != null) {
			Debug.Log ("Enabling BtnBack");
			GameObject.Find("BtnBack").gameObject.GetComponent<Collider>().enabled = true;
		}
		buyButtons = GameObject.FindGameObjectsWithTag("ButtonBuyTag");
		foreach(GameObject button in buyButtons)
		{
			button.GetComponent<Collider>().enabled = true;
		}
	}
	private void GoogleConsumePurchaseFailedEvent( string error )
	{
		Debug.Log( "consumePurchaseFailedEvent: " + error );
		M1Game.Instance.ShowDialogWithOneButton("ゴールドのご購入ができませんでした。");
		if (GameObject.Find("BtnBack").gameObject != null) {
			Debug.Log ("Enabling BtnBack");
			GameObject.Find("BtnBack").gameObject.GetComponent<Collider>().enabled = true;
		}
		buyButtons = GameObject.FindGameObjectsWithTag("ButtonBuyTag");
		foreach(GameObject button in buyButtons)
		{
			button.GetComponent<Collider>().enabled = true;
		}
	}

	public void RequestProducts ()
	{
		if(isGoogleBillingSupported)
		{
		}
	}

	public void PurchaseProduct ( string productID )
	{
		// If the last inventory query listed product X as owned, PurchaseProduct("X") consumes it
		// and the consume-success handler grants the gold for X. Otherwise a new purchase starts
		// and is consumed when it succeeds.
		if (googlePurchases.Contains(productID.ToString())) {
			GoogleIAB.consumeProduct(productID);
		} else {
			GoogleIAB.purchaseProduct(productID);
		}
		// Only the back button is disabled here; the buy buttons' colliders are left as they are,
		// and every result handler turns the back button back on.
		if (GameObject.Find("BtnBack").gameObject != null) {
			Debug.Log ("Disabling BtnBack");
			GameObject.Find("BtnBack").gameObject.GetComponent<Collider>().enabled = false;
		}
	}
	
	public void RestoreProducts ()
	{
	}
}
