// Stand-in for Prime31's GoogleIAB (Google In-App Billing plug-in): the calls into billing. It
// takes no money: a purchase fails as unpaid unless a test has set payForTests. Answers arrive on a
// later frame, as the plug-in's do, raised through GoogleIABManager's events from the Update of a
// hidden GameObject.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class GoogleIAB {
		// Set only by a test's own code: purchases then succeed as if paid.
		public static bool payForTests;

		// Paid purchases not consumed yet.
		private static List<GooglePurchase> heldPurchases = new List<GooglePurchase>();
		// Answers waiting for the next frame.
		private static List<Action> pendingAnswers = new List<Action>();
		private static GoogleIABAnswerer answerer;
		private static int orderCount;

		public static void init(string key) {
			AnswerLater(delegate { GoogleIABManager.RaiseBillingSupported(); });
		}

		// Answers with the held purchases and one GoogleSkuInfo per asked product id.
		public static void queryInventory(string[] skus) {
			List<GooglePurchase> purchases = new List<GooglePurchase>(heldPurchases);
			List<GoogleSkuInfo> skuInfos = new List<GoogleSkuInfo>();
			if (skus != null) {
				foreach (string sku in skus) {
					skuInfos.Add(new GoogleSkuInfo() { productId = sku, title = sku, price = string.Empty, type = "inapp" });
				}
			}
			AnswerLater(delegate { GoogleIABManager.RaiseQueryInventorySucceeded(purchases, skuInfos); });
		}

		public static void purchaseProduct(string sku) {
			if (!payForTests) {
				AnswerLater(delegate { GoogleIABManager.RaisePurchaseFailed("Purchase not paid: this billing stand-in takes no money (" + sku + ")", 1); });
				return;
			}
			if (FindHeld(sku) != null) {
				AnswerLater(delegate { GoogleIABManager.RaisePurchaseFailed("Item already owned: " + sku, 7); });
				return;
			}
			orderCount++;
			GooglePurchase purchase = new GooglePurchase() {
				productId = sku,
				orderId = "stand-in." + orderCount,
				purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
			};
			heldPurchases.Add(purchase);
			AnswerLater(delegate {
				GoogleIABManager.RaisePurchaseCompleteAwaitingVerification(purchase.ToString(), string.Empty);
				GoogleIABManager.RaisePurchaseSucceeded(purchase);
			});
		}

		// Succeeds only for a paid product not consumed yet, which is then consumed.
		public static void consumeProduct(string sku) {
			GooglePurchase purchase = FindHeld(sku);
			if (purchase == null) {
				AnswerLater(delegate { GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku); });
				return;
			}
			heldPurchases.Remove(purchase);
			AnswerLater(delegate { GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase); });
		}

		// For tests: forgets the held purchases and the waiting answers, and clears payForTests.
		public static void Reset() {
			heldPurchases.Clear();
			pendingAnswers.Clear();
			payForTests = false;
			orderCount = 0;
		}

		private static GooglePurchase FindHeld(string sku) {
			foreach (GooglePurchase purchase in heldPurchases) {
				if (purchase.productId == sku) {
					return purchase;
				}
			}
			return null;
		}

		private static void AnswerLater(Action answer) {
			pendingAnswers.Add(answer);
			// A destroyed object compares equal to null: the answerer is made again then.
			if (answerer == null) {
				GameObject go = new GameObject("GoogleIAB (billing stand-in)");
				answerer = go.AddComponent<GoogleIABAnswerer>();
				UnityEngine.Object.DontDestroyOnLoad(go);
			}
		}

		// Raises the answers that were waiting when this frame began; answers queued while they
		// run wait for the next frame.
		internal static void RaisePendingAnswers() {
			int count = pendingAnswers.Count;
			while (count > 0 && pendingAnswers.Count > 0) {
				Action answer = pendingAnswers[0];
				pendingAnswers.RemoveAt(0);
				count--;
				answer();
			}
		}
	}

	// The hidden object's script that delivers GoogleIAB's answers each frame.
	internal class GoogleIABAnswerer : MonoBehaviour {
		void Update() {
			GoogleIAB.RaisePendingAnswers();
		}
	}
}
