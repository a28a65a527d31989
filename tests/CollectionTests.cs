using System.Linq;
using UnityEngine;
using Xunit;

// The materials list and the customer profile.
public class CollectionTests
{
	static string Text(Transform t, string path) { return t.FindChild(path.Split('/')[0]).FindChild(path.Split('/')[1]).GetComponent<UILabel>().text; }

	[Fact]
	public void MaterialsListShowsOwnedIngredientsWithAmounts()
	{
		using (var play = new Play()) {
			play.ToMain();
			// A gacha ticket and a photo are owned too, but are no materials.
			DBController.Instance.AddUserItem(PlayerPrefs.GetString("UserID"), 2, 1);
			DBController.Instance.AddUserItem(PlayerPrefs.GetString("UserID"), 201, 1);
			play.Run("call MainController.GoToInventory", "wait 1", "call InventoryController.GoToMaterialsList", "wait 1");
			var slots = GameObject.Find("MaterialsList/scrollView").transform.Cast<Transform>();
			Assert.Equal(new[] { "ふつうの生地 無限", "なし 無限", "タコ x3", "なし 無限", "ソース x3" }, slots.Select(s => Text(s, "Name/Label") + " " + Text(s, "Amount/Label")));
			Assert.Equal("icon_g_112", slots.ElementAt(2).FindChild("Icon").GetComponent<UISprite>().spriteName);
			play.Run("call MaterialsListController.GoToMain", "wait 1");
			Assert.Equal("Inventory", Application.loadedLevelName);
			play.Run("call InventoryController.GoToMain", "wait 1");
			Assert.Equal("Main", Application.loadedLevelName);
		}
	}

	static string[] PhotoNumbers()
	{
		return GameObject.Find("customerDialog/PhotoNumbers").transform.Cast<Transform>().Select(s => Text(s, "Icon/Number")).ToArray();
	}

	[Fact]
	public void CustomerProfileShowsTheCharacterAndItsPhotoNumbersOnce()
	{
		using (var play = new Play()) {
			// Before any round the profile is the first character's.
			play.ToMain();
			play.Run("call MainController.GoToInventory", "wait 1", "call InventoryController.GoToCustomers", "wait 1", "click BtnCustomer");
			Assert.Equal("はなこ", Play.Label("customerDialog/LabelName"));
			Assert.Equal("近所に住む小学生。\n通称:はなちゃん。", Play.Label("customerDialog/Description"));
			Assert.Contains("chara01a", GameObject.Find("customerDialog/CharacterImage").GetComponent<UITexture>().mainTexture.name);
			// No round played yet: no stamp. Photo 6001 is left out.
			Assert.Null(GameObject.Find("customerDialog/Taikoban"));
			Assert.Equal(new[] { "001" }, PhotoNumbers());
			// Reopened after a stamp is earned, the same dialog shows it; either close leaves one
			// set of photo numbers.
			DBController.Instance.SaveTaikoban(PlayerPrefs.GetString("UserID"), 1, 2);
			play.Run("call customerDialog.CloseDialog", "click BtnCustomer");
			Assert.Equal("result_stamp2", GameObject.Find("customerDialog/Taikoban").GetComponent<UISprite>().spriteName);
			Assert.Equal(new[] { "001" }, PhotoNumbers());
			play.Run("call customerDialog.CloseCustomersDialog", "click BtnCustomer");
			Assert.Equal(new[] { "001" }, PhotoNumbers());
			play.Run("call customerDialog.CloseDialog", "call CustomersController.GoToMain", "wait 1");
			Assert.Equal("Inventory", Application.loadedLevelName);
		}
	}

	[Fact]
	public void CustomerProfileShowsTheStampOfTheLastRound()
	{
		using (var play = new Play()) {
			play.ToMain();
			PlayerPrefs.SetInt("CurrentCharacter", 2);
			DBController.Instance.SaveTaikoban(PlayerPrefs.GetString("UserID"), 2, 3);
			play.Run("call MainController.GoToInventory", "wait 1", "call InventoryController.GoToCustomers", "wait 1", "click BtnCustomer");
			Assert.Equal("result_stamp3", GameObject.Find("customerDialog/Taikoban").GetComponent<UISprite>().spriteName);
		}
	}
}
