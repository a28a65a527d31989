/*
 * Exercises the shopping hub, the gold shop, the stamina shop with its billing, and the gacha.
 * Each test boots fresh through Play and reaches Main before moving between scenes with typed
 * commands. The helpers read gold from PlayerPrefs and item counts from DBController for the
 * current UserID, so assertions compare what screens print with what was stored. Caps, the
 * ticket-before-gold order and the stamina shop's return target are checked at their boundaries.
 * Billing outcomes are switched with GoogleIAB.payForTests and read back through
 * EtceteraAndroid.pendingAlert or printed events.
 */
using System.Collections.Generic;
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;

// The shopping hub, the gold shop, the stamina shop, the gacha and its draw,
// and the test-purchase panel.
public class ShopTests
{
	static int Gold { get { return PlayerPrefs.GetInt("UserGold"); } }
	static int Owned(int item) { return DBController.Instance.GetNumberOfUserItemsByItemID(PlayerPrefs.GetString("UserID"), item); }
	static bool Shown(string path) { return GameObject.Find(path) != null; }
	static string Scene { get { return Application.loadedLevelName; } }

	[Fact]
	public void ShoppingHubShowsStaminaAndGoldAndReachesEachScreen()
	{
		using (var play = new Play()) {
			play.ToMain();
			play.Run("call MainController.GoToShop", "wait 1");
			Assert.Equal("Shopping", Scene);
			Assert.Equal("1000", Play.Label("Shopping/goldText"));
			Assert.Equal("5", Play.Label("Shopping/staminaDigits"));
			foreach (string to in new[] { "Gacha", "Shop", "StaminaShop", "Main" }) {
				// Reopening Shopping before each jump makes every GoTo start from the hub, not
				// from the screen the last step reached.
				play.Run("open Shopping", "call ShoppingController.GoTo" + to, "wait 1");
				Assert.Equal(to, Scene);
			}
		}
	}

	// Up to five, one icon a stamina; above, five icons and the excess as "+N".
	[Theory]
	[InlineData(2, 2, "2")]
	[InlineData(8, 5, "+3")]
	public void ShoppingHubLightsAnIconPerStaminaAndPrintsTheExcess(int stamina, int icons, string digits)
	{
		using (var play = new Play()) {
			play.ToMain();
			PlayerPrefs.SetInt("UserStamina", stamina);
			play.Run("open Shopping", "wait 0.1");
			// 8 stamina lights all five icons and prints the 3 above five as "+3".
			for (int i = 0; i < 5; i++) Assert.Equal(i < icons, Shown("Shopping/staminaIcons" + i));
			Assert.Equal(digits, Play.Label("Shopping/staminaDigits"));
		}
	}

	[Fact]
	public void GoldShopSellsPacksForGoldIntoTheStock()
	{
		using (var play = new Play()) {
			play.ToMain();
			play.Run("call MainController.GoToShop", "wait 1", "call ShoppingController.GoToShop", "wait 1");
			Assert.Equal("50G", Play.Label("Shop/scrollView/113/Price"));
			Assert.Equal("x10皿分", Play.Label("Shop/scrollView/113/Amount"));
			play.Run("click 113/ButtonBuy");
			Assert.Equal("エビ", Play.Label("Shop/itemDialog/Name"));
			play.Run("call ShopController.Purchase", "wait 0.1");
			// One pack of item 113 costs 50 gold and adds 10: gold goes 1000 → 950 and stock 0 →
			// 10.
			Assert.Equal(new[] { 950, 10 }, new[] { Gold, Owned(113) });
			Assert.Equal("950", Play.Label("Shop/goldText"));
			// The second pack adds to the row the first one made.
			play.Run("click 113/ButtonBuy", "call ShopController.Purchase", "wait 0.1");
			Assert.Equal(new[] { 900, 20 }, new[] { Gold, Owned(113) });
		}
	}

	// A pack is sold while the stock plus the pack stays under 999.
	[Theory]
	[InlineData(988, true)]
	[InlineData(989, false)]
	public void GoldShopSellsAPackOnlyWhileTheStockStaysUnder999(int owned, bool sold)
	{
		using (var play = new Play()) {
			play.ToMain();
			DBController.Instance.AddUserItem(PlayerPrefs.GetString("UserID"), 113, owned);
			play.Run("open Shop", "wait 0.1");
			GameObject buy = GameObject.Find("Shop/scrollView/113/ButtonBuy");
			// A greyed button has alpha 0.4 and a disabled collider, and clicking it opens no
			// dialog. 988 + 10 = 998 stays under 999 and sells; 989 + 10 = 999 does not.
			Assert.Equal(sold ? 1f : 0.4f, buy.GetComponent<UISprite>().alpha);
			Assert.Equal(sold, buy.GetComponent<Collider>().enabled);
			play.Run("click 113/ButtonBuy");
			Assert.Equal(sold, Shown("Shop/itemDialog"));
		}
	}

	[Fact]
	public void GoldShopOpensTheBuyDialogWithExactlyThePrice()
	{
		using (var play = new Play()) {
			play.ToMain();
			PlayerPrefs.SetInt("UserGold", 50);
			play.Run("open Shop", "wait 0.1", "click 113/ButtonBuy");
			// Exactly 50 gold is enough: gold equal to the price opens the buy dialog.
			Assert.True(Shown("Shop/itemDialog"));
			Assert.False(Shown("Shop/goldShopDialog"));
		}
	}

	[Fact]
	public void GoldShopShortOfGoldOffersTheStaminaShopAndComesBack()
	{
		using (var play = new Play()) {
			play.ToMain();
			PlayerPrefs.SetInt("UserGold", 49);
			play.Run("open Shop", "wait 0.1", "click 113/ButtonBuy");
			Assert.True(Shown("Shop/goldShopDialog"));
			Assert.False(Shown("Shop/itemDialog"));
			// The gold-short dialog leads to the stamina shop, whose back returns to Shop rather
			// than the hub, with neither gold nor stock changed.
			play.Run("call ShopController.GoToGoldShop", "wait 1");
			Assert.Equal("StaminaShop", Scene);
			play.Run("call StaminaShopController.GoToShopping", "wait 1");
			Assert.Equal("Shop", Scene);
			Assert.Equal(new[] { 49, 0 }, new[] { Gold, Owned(113) });
		}
	}

	[Fact]
	public void StaminaShopListsOnceBillingAnswersAndAnUnpaidPurchaseFails()
	{
		using (var play = new Play()) {
			play.ToMain();
			play.Run("call MainController.GoToStaminaShop", "wait 0.3");
			// The scene can take several short frames to load. The loop waits up to 60 of them;
			// one more frame still shows no list, which appears about 0.1 s later.
			for (int i = 0; i < 60 && Scene != "StaminaShop"; i++) play.Run("wait 0.017");
			play.Run("wait 0.017");
			Assert.Null(GameObject.Find("scrollView/gold_100"));
			play.Run("wait 0.1");
			Assert.Equal("¥120", Play.Label("scrollView/gold_100/Price"));
			Assert.Equal("100G", Play.Label("scrollView/stamina_5/Price"));
			play.Run("click gold_100/ButtonBuy");
			Assert.Equal("¥120で", Play.Label("StaminaShop/itemDialog/Price"));
			play.Run("call StaminaShopController.Purchase", "wait 0.1");
			// Without payForTests the purchase fails: the alert is queued, gold stays 1000 and the
			// back button is enabled again.
			Assert.Equal(": ゴールドのご購入ができませんでした。 [OK]", EtceteraAndroid.pendingAlert);
			Assert.Equal(1000, Gold);
			Assert.True(GameObject.Find("StaminaShop/BtnBack").GetComponent<Collider>().enabled);
		}
	}

	[Fact]
	public void StaminaShopPaidPurchaseGivesTheProductsGoldAndThanks()
	{
		using (var play = new Play()) {
			play.ToMain();
			play.Run("open StaminaShop", "wait 0.1", "click gold_1200/ButtonBuy");
			GoogleIAB.payForTests = true;
			play.Run("call StaminaShopController.Purchase", "wait 0.1");
			// gold_1200 adds 1200 to the starting 1000.
			Assert.Equal(2200, Gold);
			Assert.Equal(": ご購入ありがとうございます。 [OK]", EtceteraAndroid.pendingAlert);
		}
	}

	// Gold stops at 999999: a product that would pass it is greyed and does nothing.
	[Fact]
	public void StaminaShopGreysAProductThatWouldPassTheGoldCap()
	{
		using (var play = new Play()) {
			play.ToMain();
			PlayerPrefs.SetInt("UserGold", 999899);
			play.Run("open StaminaShop", "wait 0.1");
			// 999899 + 1200 would pass 999999, so that product is greyed; 999899 + 100 lands
			// exactly on the cap and is still sold.
			Assert.Equal(0.4f, GameObject.Find("gold_1200/ButtonBuy").GetComponent<UISprite>().alpha);
			Assert.Equal(1f, GameObject.Find("gold_100/ButtonBuy").GetComponent<UISprite>().alpha);
			play.Run("click gold_1200/ButtonBuy");
			Assert.False(Shown("StaminaShop/itemDialog"));
			play.Run("click gold_100/ButtonBuy");
			Assert.True(Shown("StaminaShop/itemDialog"));
		}
	}

	[Theory]
	[InlineData("Main", "MainController.GoToStaminaShop")]
	[InlineData("Gacha", "GachaController.GoToShop")]
	[InlineData("Shopping", "ShoppingController.GoToStaminaShop")]
	public void StaminaShopBackReturnsWhereItWasOpenedFrom(string from, string call)
	{
		using (var play = new Play()) {
			play.ToMain();
			play.Run("open " + from, "wait 0.1", "call " + call, "wait 1");
			Assert.Equal("StaminaShop", Scene);
			play.Run("call StaminaShopController.GoToShopping", "wait 1");
			Assert.Equal(from, Scene);
			// Spent: the next visit, from the hub, goes back to the hub.
			play.Run("open StaminaShop", "wait 0.1", "call StaminaShopController.GoToShopping", "wait 1");
			// The return target is used once: after coming back, opening the stamina shop directly
			// returns to the hub.
			Assert.Equal("Shopping", Scene);
		}
	}

	// A ticket (item 2) is used before gold.
	[Theory]
	[InlineData(1, "dialogTicket", "StartGachaTicket", 1000)]
	[InlineData(0, "dialogBuyPlay", "StartGachaBuyPlay", 700)]
	public void GachaPlaysForATicketElseForItsGoldPrice(int tickets, string dialog, string start, int gold)
	{
		using (var play = new Play()) {
			play.ToMain();
			// With a ticket, the ticket is spent and gold stays 1000; with none, the play costs
			// 1000 − 700 = 300 gold. Either way item 2 ends at 0.
			if (tickets > 0) DBController.Instance.AddUserItem(PlayerPrefs.GetString("UserID"), 2, tickets);
			play.Run("open Gacha", "wait 0.1");
			Assert.Equal("x" + tickets, Play.Label("Gacha/gachaTicketsLabel"));
			play.Run("call GachaController.CheckBeforePlay");
			Assert.True(Shown("Gacha/" + dialog));
			Assert.False(Shown("Gacha/dialogGoldShop"));
			play.Run("call GachaController." + start, "wait 1");
			Assert.Equal("Gacha1", Scene);
			Assert.Equal(new[] { gold, 0 }, new[] { Gold, Owned(2) });
		}
	}

	[Fact]
	public void GachaWithoutTicketOrPriceOffersTheGoldShopAndDoesNotStart()
	{
		using (var play = new Play()) {
			play.ToMain();
			PlayerPrefs.SetInt("UserGold", 299);
			play.Run("open Gacha", "wait 0.1", "call GachaController.CheckBeforePlay");
			Assert.True(Shown("Gacha/dialogGoldShop"));
			Assert.False(Shown("Gacha/dialogBuyPlay"));
			// 299 is one under that 300 price: the gold shop dialog shows, and even a direct
			// StartGachaBuyPlay neither leaves Gacha nor charges.
			play.Run("call GachaController.StartGachaBuyPlay", "wait 1");
			Assert.Equal("Gacha", Scene);
			Assert.Equal(299, Gold);
		}
	}

	[Fact]
	public void GachaDrawGivesFiveDistinctPrizesAndPagesThemBackToGacha()
	{
		// Group 100 holds five items, so every draw gives all five; the order is drawn.
		var pages = new Dictionary<int, string> { { 1, "ゴールド x100G!" }, { 2, "ガチャチケット x1個" }, { 112, "タコ x3個" }, { 114, "チーズ x3個" }, { 153, "ポン酢 x3個" } };
		using (var play = new Play()) {
			play.ToMain();
			play.Run("open Gacha1", "wait 0.1", "call Gacha1Controller.StartAnimation", "wait 7");
			Assert.False(Shown("Gacha1/gachaButton"));
			Assert.False(Shown("Gacha1/getDialog"));
			play.Run("wait 0.5");
			List<int> prizes = Play.Find<Gacha1Controller>().allItemsFiltered.ToList();
			Assert.Equal(pages.Keys.OrderBy(i => i), prizes.OrderBy(i => i));
			// Gold is 1000 + 100; 112 already had 3, so it ends at 3 + 3 = 6; the other items hold
			// exactly their prize amounts.
			Assert.Equal(new[] { 1100, 1, 6, 3, 3 }, new[] { Gold, Owned(2), Owned(112), Owned(114), Owned(153) });
			foreach (int prize in prizes) {
				// Pages follow the order in allItemsFiltered, one per GoToNextGachaItem; after the
				// last, the scene returns to Gacha showing the won ticket as x1.
				Assert.Equal(pages[prize], Play.Label("getDialog/Label") + " " + Play.Label("getDialog/Amount"));
				play.Run("call getDialog.GoToNextGachaItem");
			}
			play.Run("wait 0.1");
			Assert.Equal("Gacha", Scene);
			Assert.Equal("x1", Play.Label("Gacha/gachaTicketsLabel"));
		}
	}

	[Fact]
	public void GachaGoldPrizeStopsAt999999()
	{
		using (var play = new Play()) {
			play.ToMain();
			PlayerPrefs.SetInt("UserGold", 999950);
			play.Run("open Gacha1", "wait 0.1", "call Gacha1Controller.StartAnimation", "wait 8");
			// 999950 + 100 would reach 1000050; the prize stops at 999999.
			Assert.Equal(999999, Gold);
		}
	}

	// The panel is in no scene: this needs the line "Game/ShopManager ShopManager" in scene Init of
	// Scenes.txt, which keeps it on the game-wide object. Billing is started by the stamina shop.
	[Fact]
	public void TestPurchasePanelRequestsBuysAndConsumesTheTestProduct()
	{
		using (var play = new Play()) {
			play.ToMain();
			// Before the stamina shop has started billing, RequestProducts prints no progress
			// message; after a visit it does, reports one sku and closes the progress dialog
			// again.
			Assert.DoesNotContain("[progress]", play.Run("call ShopManager.RequestProducts"));
			play.Run("open StaminaShop", "wait 0.1", "open Shopping", "wait 0.1");
			string asked = play.Run("call ShopManager.RequestProducts");
			Assert.Contains("[progress] 少々お待ち下さい。", asked);
			Assert.Contains("total skus: 1", asked);
			Assert.False(EtceteraAndroid.progressDialogShown);
			// The product calls run in order: the unpaid purchase fails, then with payForTests the
			// purchase and the consume succeed. None of them changes gold.
			Assert.Contains("purchaseFailedEvent: Purchase not paid", play.Run("call ShopManager.PurchaseProduct1", "wait 0.1"));
			GoogleIAB.payForTests = true;
			Assert.Contains("purchaseSucceededEvent", play.Run("call ShopManager.PurchaseProduct2", "wait 0.1"));
			Assert.Contains("consumePurchaseSucceededEvent", play.Run("call ShopManager.PurchaseProduct3", "wait 0.1"));
			Assert.Equal(1000, Gold);
		}
	}
}
