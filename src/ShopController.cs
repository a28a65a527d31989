/*
 * Runs the item shop scene. Start draws stamina and gold from PlayerPrefs with the same icon rules
 * as MainController, then builds one slot per shop row from GameDBController. A slot's buy button
 * calls OpenItemDialog, which reads the item id from the slot's name into selectedItemID and shows
 * either the item dialog or, if gold is short, the gold shop dialog. Purchase then uses
 * selectedItemID to take the price from UserGold, add the bundle to the player's item row and
 * reload the scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ShopController : MonoBehaviour {
	[HeaderAttribute("GUI")]
	[SerializeField] GameObject header;
	[SerializeField] GameObject btnBack;
	[SerializeField] GameObject cover;
	[SerializeField] GameObject scrollView;
	[SerializeField] GameObject scrollBar;
	[SerializeField] GameObject itemDialog;
	[SerializeField] GameObject goldShopDialog;
	[SerializeField] private GameObject[] UIItems;
	[SerializeField] private GameObject[] staminaIcons;
	[SerializeField] private UILabel staminaDigits;
	[SerializeField] private UILabel goldText;
	/// <summary>
	/// Carries the product id from OpenItemDialog to Purchase; null means nothing is selected.
	/// </summary>
	[HideInInspector] public string selectedItemID;
	private static ShopController _instance; 
	List<GShopItem> slots;
	public static ShopController Instance {
        get {
            if(_instance == null) {
                _instance = FindObjectOfType<ShopController>();
            }
            return _instance;
        }
    }
	void Awake() {
		selectedItemID = null;
	}
	void Start () {
		// Display user's current amount of stamina
		int userStamina = PlayerPrefs.GetInt("UserStamina");
		// Stamina 3 hides icons 3 and 4 and shows "3"; stamina 8 lights five icons and shows "+3".
		if(userStamina < 6) {
			foreach(GameObject g in staminaIcons) {
				g.SetActive(true);
			}
			switch(userStamina) {
				case 4:
					staminaIcons[4].SetActive(false);
					break;
				case 3:
					staminaIcons[4].SetActive(false);
					staminaIcons[3].SetActive(false);
					break;
				case 2:
					staminaIcons[4].SetActive(false);
					staminaIcons[3].SetActive(false);
					staminaIcons[2].SetActive(false);
					break;
				case 1:
					staminaIcons[4].SetActive(false);
					staminaIcons[3].SetActive(false);
					staminaIcons[2].SetActive(false);
					staminaIcons[1].SetActive(false);
					break;
				case 0:
					staminaIcons[4].SetActive(false);
					staminaIcons[3].SetActive(false);
					staminaIcons[2].SetActive(false);
					staminaIcons[1].SetActive(false);
					staminaIcons[0].SetActive(false);
					break;
				default:
					break;
			}
			staminaDigits.text = userStamina.ToString();
		} else {
			for(int i = 0; i < 5; i++) {
				staminaIcons[i].SetActive(true);
			}
			staminaDigits.text = "+" + (userStamina - 5).ToString();
		}
		int userGold = PlayerPrefs.GetInt("UserGold");
		goldText.text = userGold.ToString();

		cover.SetActive(false);
		scrollBar.SetActive(false);
		// The scroll view and bar stay hidden until PopulateScrollView has filled and laid out the
		// grid.
		scrollView.SetActive(false);
		itemDialog.SetActive(false);
		slots = GameDBController.Instance.GetAllGShopItems();
		PopulateScrollView();
	}
	void PopulateScrollView() {
		GameObject slotPrefab = Instantiate(Resources.Load("ShopSlot")) as GameObject;
		for (int i = 0 ; i < slots.Count ; i++) {
			GameObject slot = NGUITools.AddChild(scrollView, slotPrefab);
			// The slot is named with the item id so OpenItemDialog can recover it from the
			// button's parent.
			slot.name = slots[i].item_id.ToString();
			slot.transform.FindChild("Name").GetComponent<UILabel>().text = GameDBController.Instance.GetItemNameByID(System.Convert.ToInt16(slots[i].item_id)).ToString();
			slot.transform.FindChild("Price").GetComponent<UILabel>().text = slots[i].price + "G";
			slot.transform.FindChild("Amount").GetComponent<UILabel>().text = "x" + slots[i].number.ToString() + "皿分";
			slot.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = GameDBController.Instance.GetItemIconByID(System.Convert.ToInt16(slots[i].item_id)).ToString();
			// The buy button is wired only if the owned count plus one bundle stays below 999. For
			// example, 990 owned with a bundle of 10 gives 1000, so the button is dimmed to 0.4
			// alpha and its collider turned off.
			if(DBController.Instance.GetNumberOfUserItemsByItemID(PlayerPrefs.GetString("UserID"), System.Convert.ToInt16(slots[i].item_id)) + System.Convert.ToInt16(slots[i].number) < 999) {
				UIEventListener.Get(slot.transform.FindChild("ButtonBuy").gameObject).onClick += OpenItemDialog;
			} else {
				slot.transform.FindChild("ButtonBuy").GetComponent<UISprite>().alpha = 0.4f;
				slot.transform.FindChild("ButtonBuy").GetComponent<Collider>().enabled = false;
			}
		}
		scrollView.SetActive(true);
		scrollBar.SetActive(true);
		scrollView.GetComponent<UIScrollView>().ResetPosition();
		scrollView.GetComponent<UIGrid>().Reposition();
		Destroy (slotPrefab);
		slotPrefab = null;
	}
	public void GoToShopping() {
		M1Game.Instance.PlaySound(1);
		SceneTransition.Instance.LoadLevel("Shopping", SceneTransition.Transition.Dissolve, 0.5f, 0f);
	}
	public void OpenItemDialog(GameObject slot) {
		cover.SetActive(true);
		// The clicked object is the ButtonBuy child, so its parent's name is the item id set in
		// PopulateScrollView.
		selectedItemID = slot.transform.parent.name;
		GShopItem GShopItemData = GameDBController.Instance.GetGShopItemDataByProductID(selectedItemID);
		// The price is parsed with Convert.ToInt16 and compared to UserGold. With too little gold
		// the selection is cleared and the gold shop dialog opens.
		if(PlayerPrefs.GetInt("UserGold") >= System.Convert.ToInt16(GShopItemData.price)) {
			itemDialog.SetActive(true);
		} else {
			selectedItemID = null;
			goldShopDialog.SetActive(true);
		}
	}
	public void GoToGoldShop() {
		M1Game.Instance.comingFrom = "Shop";
		SceneTransition.Instance.LoadLevel("StaminaShop", SceneTransition.Transition.Dissolve, 0.3f, 0f);
	}
	public void DisableUI() {
		// DisableUI leaves the cover as it is, while EnableUI also hides it, undoing the cover
		// that OpenItemDialog shows.
		foreach(GameObject g in UIItems) {
			g.GetComponent<Collider>().enabled = false;
		}
		scrollView.SetActive(false);
	}
	public void EnableUI() {
		cover.SetActive(false);
		foreach(GameObject g in UIItems) {
			g.GetComponent<Collider>().enabled = true;
		}
		scrollView.SetActive(true);
	}
	public void Purchase() {
		// Purchase does not compare gold with the price itself. It depends on OpenItemDialog
		// opening the item dialog only when UserGold covered the price.
		GShopItem GShopItemData = GameDBController.Instance.GetGShopItemDataByProductID(selectedItemID);
		PlayerPrefs.SetInt("UserGold", PlayerPrefs.GetInt("UserGold") - System.Convert.ToInt16(GShopItemData.price));
		// With no copies owned, a new row is inserted holding one bundle. Otherwise the row is
		// updated to owned plus bundle, so 3 owned and a bundle of 5 give 8.
		if(DBController.Instance.GetNumberOfUserItemsByItemID(PlayerPrefs.GetString("UserID"), System.Convert.ToInt16(GShopItemData.item_id)) == 0) {
				UserItemsTable newData = new UserItemsTable(){user_id = PlayerPrefs.GetString("UserID"), type = GameDBController.Instance.GetItemTypeByID(System.Convert.ToInt16(GShopItemData.item_id)), item_id = System.Convert.ToInt16(GShopItemData.item_id), quantity = System.Convert.ToInt16(GShopItemData.number), updated_timestamp = M1Game.Instance.GetUnixTimestamp().ToString()};
				DBController.Instance.dbManager.Insert(newData);
		} else {
			UserItemsTable newData = new UserItemsTable(){item_id = System.Convert.ToInt16(GShopItemData.item_id), user_id = PlayerPrefs.GetString("UserID"), type = GameDBController.Instance.GetItemTypeByID(System.Convert.ToInt16(GShopItemData.item_id)), quantity = DBController.Instance.GetNumberOfUserItemsByItemID(PlayerPrefs.GetString("UserID"), System.Convert.ToInt16(GShopItemData.item_id)) + System.Convert.ToInt16(GShopItemData.number), updated_timestamp = M1Game.Instance.GetUnixTimestamp().ToString()};
			DBController.Instance.dbManager.UpdateTable(newData);
		}
		// Reloading Shop reruns Start, so gold and the buy-button limits are redrawn from the new
		// data.
		Application.LoadLevel("Shop");
	}
}
