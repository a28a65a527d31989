/*
 * A single dialog component serves several scenes: on enable it checks the loaded scene name, asks
 * that scene's controller singleton to disable its UI, and fills its own child widgets from
 * GameDBController lookups. On disable it asks the same controller to re-enable its UI. In the
 * Gacha1 and Game2 scenes it walks the controller's allItemsFiltered list one entry per call:
 * OnEnable draws index 0, and GoToNextGachaItem or GoToNextDropItem advance currentItem and
 * redraw. CloseDialog deactivates the object, which runs OnDisable at once, and in Customers it
 * also destroys what OnEnable created.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class DialogController : MonoBehaviour {
	
	[SerializeField] GameObject btnClose;
	/// <summary>
	/// Reactivated by CloseDialog, but only in the Main scene and only when assigned.
	/// </summary>
	[SerializeField] GameObject previousDialog;
	
	/// <summary>
	/// Index into allItemsFiltered of Gacha1Controller or GameController2; reset to 0 by OnEnable
	/// and raised by one on each GoToNext call.
	/// </summary>
	int currentItem;
	/// <summary>
	/// Rows for the entry at currentItem; gachaItem is used in Gacha1 and dropItem in Game2 for the
	/// quantity, while goldItem is always the row for item ID 1.
	/// </summary>
	TableItems item;
	TableGachaItem gachaItem;
	DropItem dropItem;
	TableItems goldItem;
	
	/// <summary>
	/// Each scene test is a separate if, so several blocks can run for one scene; Shop matches two
	/// of them. The tween restart at the end runs for every scene.
	/// </summary>
	void OnEnable(){
		if(Application.loadedLevelName == "Main"){
			MainController.Instance.DisableMenuItems();
		}
		if(Application.loadedLevelName == "Shop"){
			ShopController.Instance.DisableUI();
		}
		if(Application.loadedLevelName == "Gacha"){
			GachaController.Instance.DisableUI();
		}
		if(Application.loadedLevelName == "StaminaShop"){
			StaminaShopController.Instance.DisableUI();
			// Price text depends on real_money: with price 120 and real_money "1" it reads
			// "¥120で", otherwise "120Gで".
			TableShopItems shopItem = GameDBController.Instance.GetShopItemDataByProductID(StaminaShopController.Instance.selectedProductID);
			transform.FindChild("Icon").GetComponent<UISprite>().spriteName = shopItem.icon.ToString();
			transform.FindChild("Name").GetComponent<UILabel>().text = shopItem.name.ToString ();
			if(shopItem.real_money.ToString() == "1"){
				transform.FindChild("Price").GetComponent<UILabel>().text = "¥" + shopItem.price.ToString() + "で" ;
			}else{
				transform.FindChild("Price").GetComponent<UILabel>().text = shopItem.price.ToString() + "Gで" ;
			}
			// An amount of "0" clears the label; an amount of 3 gives "x3個".
			if(shopItem.amount.ToString() != "0"){
				transform.FindChild("Amount").GetComponent<UILabel>().text = "x" + shopItem.amount.ToString() + "個";	
			}else{
				transform.FindChild("Amount").GetComponent<UILabel>().text = string.Empty;	
			}
		}
		
		if(Application.loadedLevelName == "Shop"){
			ShopController.Instance.DisableUI();
			// Labels are filled only when an item is selected; the selected ID is converted to
			// Int16 for the icon and name lookups.
			if(ShopController.Instance.selectedItemID != null){
				GShopItem gshopItem = GameDBController.Instance.GetGShopItemDataByProductID(ShopController.Instance.selectedItemID);
				transform.FindChild("Icon").GetComponent<UISprite>().spriteName = GameDBController.Instance.GetItemIconByID(System.Convert.ToInt16(ShopController.Instance.selectedItemID)).ToString();
				transform.FindChild("Name").GetComponent<UILabel>().text = GameDBController.Instance.GetItemNameByID(System.Convert.ToInt16(ShopController.Instance.selectedItemID)).ToString();
				transform.FindChild("Price").GetComponent<UILabel>().text = gshopItem.price.ToString() + "Gで" ;
				transform.FindChild("Amount").GetComponent<UILabel>().text = "x" + gshopItem.number.ToString() + "皿分";
			}
		}
		
		if(Application.loadedLevelName == "Customers"){
			CustomersController.Instance.DisableUI();
			// PlayerPrefs.GetInt returns 0 when the key was never saved, so character 0 is looked
			// up in that case.
			int char_id = PlayerPrefs.GetInt("CurrentCharacter");
			
			// Instantiate makes a copy of the loaded texture, and CloseDialog destroys that copy
			// from the UITexture.
			Texture2D tex = Instantiate(Resources.Load("Characters/" + GameDBController.Instance.GetCharacterFilenameByID(char_id))) as Texture2D;
			transform.FindChild("CharacterImage").gameObject.GetComponent<UITexture>().mainTexture = tex;
			transform.FindChild("LabelName").gameObject.GetComponent<UILabel>().text = GameDBController.Instance.GetCharacterNameByID(char_id).ToString();
			string desc = GameDBController.Instance.GetCharacterDescriptionByID(char_id).ToString();
			if(desc != null){
			// Literal backslash-n pairs stored in the data become real line breaks, and a colon is
			// placed after "通称".
			desc = desc.Replace("\\n","\n");
			desc = desc.Replace ("通称" , "通称:");
			}
			transform.FindChild("Description").gameObject.GetComponent<UILabel>().text = desc;
			int taikoban = DBController.Instance.GetTaikobanByCharacterID(PlayerPrefs.GetString("UserID"),char_id);
			// A value of 0 hides the stamp; any other value picks a sprite by suffix, so 2 gives
			// "result_stamp2".
			if(taikoban != 0){
				transform.FindChild("Taikoban").gameObject.SetActive(true);
				transform.FindChild("Taikoban").GetComponent<UISprite>().spriteName = "result_stamp" + taikoban.ToString();
			}else{
				transform.FindChild("Taikoban").gameObject.SetActive(false);
			}
			
			// The instance serves only as a template for NGUITools.AddChild and is destroyed once
			// the grid is built.
			GameObject PhotoPrefab = Instantiate(Resources.Load("CustomerSlotPhotoNumberBig")) as GameObject;
			
			// Only the character's first drop group is read, and only its entries of type "20"
			// supply a target_photo.
			string dropItemGroupID = GameDBController.Instance.GetFirstDropItemGroupIDByCharacterID(char_id);
			List<DropItem> items = GameDBController.Instance.GetAllDropItemsByGroupID(System.Convert.ToInt16(dropItemGroupID));
			List<int> itemsFiltered = new List<int>();
			List<int> photoIDs = new List<int>();
			List<int> shownPhotoIDs = new List<int>();
			
			foreach(DropItem item in items){
				if(item.type == "20"){
					itemsFiltered.Add(item.target_photo);
				}
			}
			// Duplicates are removed, then IDs whose first digit is 6 are left out: 612 is
			// dropped, 305 is shown.
			photoIDs = itemsFiltered.Distinct().ToList();
			foreach(int photoID in photoIDs){
				if(photoID.ToString().Substring(0,1) != "6"){
				shownPhotoIDs.Add(photoID);
				}
			}
			
			
			transform.FindChild ("PhotoNumbers").gameObject.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
			foreach(int photoID in shownPhotoIDs){
				TablePhotoCollection photoItem = GameDBController.Instance.GetPhotoData(photoID);
				GameObject newItem = NGUITools.AddChild (transform.FindChild ("PhotoNumbers").gameObject, PhotoPrefab);
				// The icon comes from the first digit and the number is padded to three digits, so
				// photo 305 with number 7 shows sprite "cl_ck_3" and "007".
				string photo = photoID.ToString().Substring(0,1);
				newItem.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "cl_ck_" + photo;
				newItem.transform.FindChild("Icon").transform.FindChild("Number").GetComponent<UILabel>().text = photoItem.number.ToString().PadLeft(3,'0');
			}
			
			// The grid lays out its children only when Reposition is called, so this follows all
			// AddChild calls.
			transform.FindChild ("PhotoNumbers").GetComponent<UIGrid>().Reposition();
			Destroy(PhotoPrefab);
			
			items.Clear();
			itemsFiltered.Clear();
			photoIDs.Clear();
			shownPhotoIDs.Clear();
		}
	
		
		
		if(Application.loadedLevelName == "Gacha1"){
			// Opening always starts at the first entry of Gacha1Controller.allItemsFiltered.
			currentItem = 0;	
			if(currentItem == 0){
				item = GameDBController.Instance.GetItemDataByID(Gacha1Controller.Instance.allItemsFiltered[currentItem]);
				gachaItem = GameDBController.Instance.GetGachaItemDataByID(Gacha1Controller.Instance.allItemsFiltered[currentItem]);
				goldItem = GameDBController.Instance.GetItemDataByID(1);
		
				// BtnOK is hidden each time an entry is drawn.
				transform.FindChild ("BtnOK").gameObject.SetActive(false);
				// An ID that is a key of goldItemsFiltered is shown as gold with item 1's name,
				// text and icon and the dictionary value as the amount, so 500 gives "x500G!"; any
				// other ID shows its own item row and gacha quantity, such as "x2個".
				if(Gacha1Controller.Instance.goldItemsFiltered.ContainsKey(Gacha1Controller.Instance.allItemsFiltered[currentItem])){
					transform.FindChild ("Label").GetComponent<UILabel>().text = goldItem.name;
					transform.FindChild ("Text").GetComponent<UILabel>().text = goldItem.description;
					transform.FindChild ("Icon").GetComponent<UISprite>().spriteName = goldItem.icon;
					int price = Gacha1Controller.Instance.goldItemsFiltered[Gacha1Controller.Instance.allItemsFiltered[currentItem]];
					transform.FindChild ("Amount").GetComponent<UILabel>().text = "x" + price.ToString () + "G!";
				}else{
					transform.FindChild ("Label").GetComponent<UILabel>().text = item.name;
					transform.FindChild ("Text").GetComponent<UILabel>().text = item.description;
					transform.FindChild ("Icon").GetComponent<UISprite>().spriteName = item.icon.ToString ();
					transform.FindChild ("Amount").GetComponent<UILabel>().text = "x" + gachaItem.quantity.ToString () + "個";
				}
			}
		}
		
		// Same drawing as Gacha1, but from GameController2 and with the quantity from the drop
		// item row; it is skipped while GameController2 has its pause dialog flag set.
		if(Application.loadedLevelName == "Game2" && GameController2.Instance.isPauseDialog == false){
			currentItem = 0;
			if(currentItem == 0){
				item = GameDBController.Instance.GetItemDataByID(GameController2.Instance.allItemsFiltered[currentItem]);
				dropItem = GameDBController.Instance.GetDropItemDataByID(GameController2.Instance.allItemsFiltered[currentItem]);
				goldItem = GameDBController.Instance.GetItemDataByID(1);
				transform.FindChild ("BtnOK").gameObject.SetActive(false);
				if(GameController2.Instance.goldItemsFiltered.ContainsKey(GameController2.Instance.allItemsFiltered[currentItem])){
					transform.FindChild ("Label").GetComponent<UILabel>().text = goldItem.name;
					transform.FindChild ("Text").GetComponent<UILabel>().text = goldItem.description;
					transform.FindChild ("Icon").GetComponent<UISprite>().spriteName = goldItem.icon;
					int price = GameController2.Instance.goldItemsFiltered[GameController2.Instance.allItemsFiltered[currentItem]];
					transform.FindChild ("Amount").GetComponent<UILabel>().text = "x" + price.ToString () + "G!";
				}else{
					transform.FindChild ("Label").GetComponent<UILabel>().text = item.name;
					transform.FindChild ("Text").GetComponent<UILabel>().text = item.description;
					transform.FindChild ("Icon").GetComponent<UISprite>().spriteName = item.icon.ToString ();
					transform.FindChild ("Amount").GetComponent<UILabel>().text = "x" + dropItem.quantity.ToString () + "個";
				}
			}
		}
		
		// Every UITweener on this object is rewound and played forward, so the opening animation
		// replays on each enable.
		UITweener[] tweens = gameObject.GetComponents<UITweener>();
		foreach(UITweener tween in tweens){
			tween.ResetToBeginning();
			tween.PlayForward();
		}
	}
	
	/// <summary>
	/// The count is fixed at five: indices 0 to 4 are drawn, so allItemsFiltered is read up to
	/// index 4, and the call that raises currentItem to 5 hands off to Gacha1Controller.GoToGacha
	/// instead of drawing.
	/// </summary>
	public void GoToNextGachaItem(){
		currentItem = currentItem + 1;
		if(currentItem == 5){
			Gacha1Controller.Instance.GoToGacha();
		}else{
			item = GameDBController.Instance.GetItemDataByID(Gacha1Controller.Instance.allItemsFiltered[currentItem]);
			gachaItem = GameDBController.Instance.GetGachaItemDataByID(Gacha1Controller.Instance.allItemsFiltered[currentItem]);
			goldItem = GameDBController.Instance.GetItemDataByID(1);
	
			transform.FindChild ("BtnOK").gameObject.SetActive(false);
			if(Gacha1Controller.Instance.goldItemsFiltered.ContainsKey(Gacha1Controller.Instance.allItemsFiltered[currentItem])){
				transform.FindChild ("Label").GetComponent<UILabel>().text = goldItem.name;
				transform.FindChild ("Text").GetComponent<UILabel>().text = goldItem.description;
				transform.FindChild ("Icon").GetComponent<UISprite>().spriteName = goldItem.icon;
				int price = Gacha1Controller.Instance.goldItemsFiltered[Gacha1Controller.Instance.allItemsFiltered[currentItem]];
				transform.FindChild ("Amount").GetComponent<UILabel>().text = "x" + price.ToString () + "G!";
			}else{
				transform.FindChild ("Label").GetComponent<UILabel>().text = item.name;
				transform.FindChild ("Text").GetComponent<UILabel>().text = item.description;
				transform.FindChild ("Icon").GetComponent<UISprite>().spriteName = item.icon.ToString();
				transform.FindChild ("Amount").GetComponent<UILabel>().text = "x" + gachaItem.quantity.ToString () + "個";
			}
		}
	}
	
	/// <summary>
	/// Ends when currentItem reaches the list count: with 3 entries, the calls reaching 1 and 2
	/// draw them and the call reaching 3 closes the reward dialog.
	/// </summary>
	public void GoToNextDropItem(){
		currentItem = currentItem + 1;
		if(currentItem == GameController2.Instance.allItemsFiltered.Count){
			GameController2.Instance.CloseRewardDialog();
			CloseDialog();
		}else{
			item = GameDBController.Instance.GetItemDataByID(GameController2.Instance.allItemsFiltered[currentItem]);
			dropItem = GameDBController.Instance.GetDropItemDataByID(GameController2.Instance.allItemsFiltered[currentItem]);
			goldItem = GameDBController.Instance.GetItemDataByID(1);
		
			transform.FindChild ("BtnOK").gameObject.SetActive(false);
			if(GameController2.Instance.goldItemsFiltered.ContainsKey(GameController2.Instance.allItemsFiltered[currentItem])){
				transform.FindChild ("Label").GetComponent<UILabel>().text = goldItem.name;
				transform.FindChild ("Text").GetComponent<UILabel>().text = goldItem.description;
				transform.FindChild ("Icon").GetComponent<UISprite>().spriteName = goldItem.icon;
				int price = GameController2.Instance.goldItemsFiltered[GameController2.Instance.allItemsFiltered[currentItem]];
				transform.FindChild ("Amount").GetComponent<UILabel>().text = "x" + price.ToString () + "G!";
			}else{
				transform.FindChild ("Label").GetComponent<UILabel>().text = item.name;
				transform.FindChild ("Text").GetComponent<UILabel>().text = item.description;
				transform.FindChild ("Icon").GetComponent<UISprite>().spriteName = item.icon.ToString();
				transform.FindChild ("Amount").GetComponent<UILabel>().text = "x" + dropItem.quantity.ToString () + "個";
			}
		}
	}
	
	/// <summary>
	/// Mirrors OnEnable's scene checks and runs on every deactivation, including the one done by
	/// CloseDialog.
	/// </summary>
	void OnDisable(){
		if(Application.loadedLevelName == "Main"){
			MainController.Instance.EnableMenuItems();
		}
		if(Application.loadedLevelName == "Customers"){
			CustomersController.Instance.EnableUI();
		}
		if(Application.loadedLevelName == "Shop"){
			ShopController.Instance.EnableUI();
		}
		if(Application.loadedLevelName == "StaminaShop"){
			StaminaShopController.Instance.EnableUI();
		}
		if(Application.loadedLevelName == "Gacha"){
			GachaController.Instance.EnableUI();
		}
		
		if(Application.loadedLevelName == "Game2"){
			GameController2.Instance.EnableUI();
		}
	}
	
	public void CloseDialog(){
		// SetActive(false) runs OnDisable before the lines below, so the scene UI is already
		// re-enabled when previousDialog reopens.
		gameObject.SetActive(false);
		if(Application.loadedLevelName == "Main" && previousDialog != null){
		previousDialog.SetActive(true);
		}
		
		if(Application.loadedLevelName == "Customers"){
			// The photo slots and the character image copy made in OnEnable are destroyed so that
			// reopening the dialog does not add a second set.
			Destroy(transform.FindChild("CharacterImage").GetComponent<UITexture>().mainTexture);
			foreach(Transform child in transform.FindChild ("PhotoNumbers").transform){
				Destroy(child.gameObject);
			}
		}
	}
	
	/// <summary>
	/// The dialog stays open when M1Game reports too little stamina.
	/// </summary>
	public void CloseCustomersDialog(){
		if(M1Game.Instance.IsThereEnoughStamina()){
			CloseDialog();
		}
	}
}
