using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleSQL;

/// <summary>
/// The player's own database (player.db): the player record, owned items and the stamp earned
/// with each character. Creates the first-run player.
/// </summary>
public class DBController : MonoBehaviour {

	private static DBController _instance;
	public static DBController Instance {
		get {
			if(_instance == null) {
				_instance = FindObjectOfType<DBController>();
			}
			return _instance;
		}
	}

	public SimpleSQLManager dbManager;

	void Awake() {
		DontDestroyOnLoad(gameObject);
		dbManager = new SimpleSQLManager(Application.persistentDataPath + "/player.db");
		dbManager.CreateTable<UserTable>();
		dbManager.CreateTable<UserItemsTable>();
		dbManager.CreateTable<UserTaikobanTable>();

		// First run: the prefs the scripts read, and the ingredients a first round needs. 101, 111
		// and 151 (batter, no filling, no sauce) are unlimited, 112 and 152 three each; the other
		// fillings and sauces, such as 113, are out of stock.
		if(!PlayerPrefs.HasKey("UserID")) {
			string userId = Guid.NewGuid().ToString();
			PlayerPrefs.SetString("UserID", userId);
			PlayerPrefs.SetString("UserTotalScore", "0");
			PlayerPrefs.SetString("UserCurrentScore", "0");
			PlayerPrefs.SetInt("UserGold", 1000);
			PlayerPrefs.SetInt("UserStamina", 5);
			PlayerPrefs.SetInt("UserRank", 0);
			PlayerPrefs.SetInt("FirstTime", 1);
			// The customer profile shows this character until a round picks another.
			PlayerPrefs.SetInt("CurrentCharacter", 1);
			PlayerPrefs.Save();

			int[] itemIds = new int[] { 101, 111, 151, 112, 152 };
			int[] quantities = new int[] { 9999999, 9999999, 9999999, 3, 3 };
			for(int i = 0; i < itemIds.Length; i++) {
				dbManager.InsertOrReplace(new UserItemsTable(){user_id = userId, type = 10, item_id = itemIds[i], quantity = quantities[i], updated_timestamp = M1Game.Instance.GetUnixTimestamp().ToString()});
			}
			SaveToPlayerDB();
		}
	}

	/// <summary>
	/// 0 when the player has no row for the item.
	/// </summary>
	public int GetNumberOfUserItemsByItemID(string userId, int itemId) {
		List<UserItemsTable> rows = dbManager.Query<UserItemsTable>("SELECT * FROM UserItemsTable WHERE user_id = ? AND item_id = ?", userId, itemId);
		if(rows.Count == 0) {
			return 0;
		}
		return rows[0].quantity;
	}

	public List<UserItemsTable> GetAllUserItems(string userId) {
		return dbManager.Query<UserItemsTable>("SELECT * FROM UserItemsTable WHERE user_id = ? ORDER BY item_id", userId);
	}

	/// <summary>
	/// Adds amount to the player's row of the item, creating the row if there is none.
	/// </summary>
	public void AddUserItem(string userId, int itemId, int amount) {
		int quantity = GetNumberOfUserItemsByItemID(userId, itemId) + amount;
		dbManager.InsertOrReplace(new UserItemsTable(){user_id = userId, type = GameDBController.Instance.GetItemTypeByID(itemId), item_id = itemId, quantity = quantity, updated_timestamp = M1Game.Instance.GetUnixTimestamp().ToString()});
	}

	/// <summary>
	/// Takes amount from the player's row of the item; a row that reaches 0 is deleted.
	/// </summary>
	public void DeductItem(string userId, int itemId, int amount) {
		int quantity = GetNumberOfUserItemsByItemID(userId, itemId) - amount;
		if(quantity > 0) {
			dbManager.UpdateTable(new UserItemsTable(){user_id = userId, type = GameDBController.Instance.GetItemTypeByID(itemId), item_id = itemId, quantity = quantity, updated_timestamp = M1Game.Instance.GetUnixTimestamp().ToString()});
		} else {
			dbManager.Delete<UserItemsTable>(new UserItemsTable(){item_id = itemId});
		}
	}

	/// <summary>
	/// Keeps the stamp (taste level) of the last round with the character.
	/// </summary>
	public void SaveTaikoban(string userId, int charId, int level) {
		dbManager.InsertOrReplace(new UserTaikobanTable(){user_id = userId, char_id = charId, taikoban = level});
	}

	/// <summary>
	/// 0 when no stamp has been earned with the character.
	/// </summary>
	public int GetTaikobanByCharacterID(string userId, int charId) {
		List<UserTaikobanTable> rows = dbManager.Query<UserTaikobanTable>("SELECT * FROM UserTaikobanTable WHERE user_id = ? AND char_id = ?", userId, charId);
		if(rows.Count == 0) {
			return 0;
		}
		return rows[0].taikoban;
	}

	/// <summary>
	/// Writes the player's prefs into the single player record.
	/// </summary>
	public void SaveToPlayerDB() {
		dbManager.InsertOrReplace(new UserTable(){id = 1, user_id = PlayerPrefs.GetString("UserID"), total_score = PlayerPrefs.GetString("UserTotalScore"), rank = PlayerPrefs.GetInt("UserRank"), gold = PlayerPrefs.GetInt("UserGold"), stamina = PlayerPrefs.GetInt("UserStamina")});
	}
}
