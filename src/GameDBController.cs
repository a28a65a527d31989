/*
 * Loads the game's master data from a text resource of SQL statements into an in-memory SQLite
 * database and answers look-ups on it. Awake opens the empty database, and LoadGameData must run
 * before any getter; it then hands the boot on to InitController's caution screen. All the
 * character getters go through GetCharacterByID, which runs a new query on every call. Single-row
 * getters take element 0 of a query's list, so an id missing from the data throws instead of
 * returning null; list getters return an empty list.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleSQL;

/// <summary>
/// Holds the game's master data (items, characters, gimmicks, drops, gacha, shops) in an in-memory
/// database filled from Resources/GameData, and answers the scripts' look-ups.
/// </summary>
public class GameDBController : MonoBehaviour {

	private static GameDBController _instance;
	public static GameDBController Instance {
		get {
			if(_instance == null) {
				_instance = FindObjectOfType<GameDBController>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Private, so other scripts reach the master data only through the getters below.
	/// </summary>
	private SimpleSQLManager dbManager;

	void Awake() {
		DontDestroyOnLoad(gameObject);
		// ":memory:" makes the database live only in this process: it starts empty on each launch
		// and is refilled by LoadGameData, and DontDestroyOnLoad keeps it alive across scene
		// loads.
		dbManager = new SimpleSQLManager(":memory:");
	}

	/// <summary>
	/// GameData holds one SQL statement a line; empty lines and lines starting with -- are skipped.
	/// </summary>
	public void LoadGameData() {
		TextAsset gameData = Resources.Load("GameData") as TextAsset;
		// Each line is executed on its own, so a statement must fit on one line; a statement
		// spread over several lines would be sent in pieces.
		foreach(string line in gameData.text.Split('\n')) {
			// Trim also strips a trailing '\r', so a file saved with CRLF line ends still gives
			// clean statements.
			string statement = line.Trim();
			if(statement != string.Empty && !statement.StartsWith("--")) {
				dbManager.Execute(statement);
			}
		}
		Debug.Log("Game data loaded.");
		// Boot goes on only after every statement has run, so the caution screen never comes up
		// with half-loaded data.
		InitController.Instance.ShowCaution();
	}

	public int GetRankByScore(long score) {
		return RankManager.GetRankFromScore(score);
	}

	#region Characters

	public List<TojoCharactersTable> GetAllCharacters() {
		return dbManager.Query<TojoCharactersTable>("SELECT * FROM characters ORDER BY char_id");
	}

	private TojoCharactersTable GetCharacterByID(int charId) {
		// A char_id with no row gives an empty list, and indexing it at 0 throws
		// ArgumentOutOfRangeException.
		return dbManager.Query<TojoCharactersTable>("SELECT * FROM characters WHERE char_id = ?", charId)[0];
	}

	public string GetCharacterNameByID(int charId) {
		return GetCharacterByID(charId).name;
	}

	public string GetCharacterFilenameByID(int charId) {
		return GetCharacterByID(charId).filename;
	}

	public string GetCharacterDescriptionByID(int charId) {
		return GetCharacterByID(charId).description;
	}

	public int GetCharacterConditionRankByID(int charId) {
		return GetCharacterByID(charId).condition_rank;
	}

	public int GetCharacterStaminaByID(int charId) {
		return GetCharacterByID(charId).stamina;
	}

	public int GetCharacterBaseScoreByID(int charId) {
		return GetCharacterByID(charId).base_score;
	}

	public int GetCharacterGimmickGroupByID(int charId) {
		return GetCharacterByID(charId).gimmick_group;
	}

	public int GetCharacterLoveTop1ByID(int charId) {
		return GetCharacterByID(charId).love_top1;
	}

	public int GetCharacterLoveTop2ByID(int charId) {
		return GetCharacterByID(charId).love_top2;
	}

	/// <summary>
	/// number 1 to 7 picks the text_file01 to text_file07 slot, whose text id names the line.
	/// </summary>
	public string GetCharacterTextFileByID(int charId, int number) {
		TojoCharactersTable character = GetCharacterByID(charId);
		// The slots in order, so number 3 reads textIds[2], which is text_file03; a number outside
		// 1 to 7 throws IndexOutOfRangeException.
		int[] textIds = new int[] { character.text_file01, character.text_file02, character.text_file03, character.text_file04, character.text_file05, character.text_file06, character.text_file07 };
		return dbManager.Query<TableCharacterTexts>("SELECT * FROM character_texts WHERE text_id = ?", textIds[number - 1])[0].text;
	}

	/// <summary>
	/// The character's drop item groups, leaving out empty (0) slots.
	/// </summary>
	public List<int> GetCharacterDropItemGroupsByID(int charId) {
		TojoCharactersTable character = GetCharacterByID(charId);
		// Slots {4, 0, 7, 0, 0, 0} give the list [4, 7]; a character whose slots are all 0 gets an
		// empty list.
		int[] slots = new int[] { character.drop_itemgroup1, character.drop_itemgroup2, character.drop_itemgroup3, character.drop_itemgroup4, character.drop_itemgroup5, character.drop_itemgroup6 };
		List<int> groups = new List<int>();
		foreach(int group in slots) {
			if(group != 0) {
				groups.Add(group);
			}
		}
		return groups;
	}

	public string GetFirstDropItemGroupIDByCharacterID(int charId) {
		// Returned as text, and an empty first slot gives "0", not an absent value.
		return GetCharacterByID(charId).drop_itemgroup1.ToString();
	}

	#endregion

	#region Items

	public TableItems GetItemDataByID(int itemId) {
		return dbManager.Query<TableItems>("SELECT * FROM items WHERE item_id = ?", itemId)[0];
	}

	public string GetItemNameByID(int itemId) {
		return GetItemDataByID(itemId).name;
	}

	public string GetItemIconByID(int itemId) {
		return GetItemDataByID(itemId).icon;
	}

	public int GetItemTypeByID(int itemId) {
		return GetItemDataByID(itemId).type;
	}

	/// <summary>
	/// Ingredients (type 10) of group 1 batter, 2 filling or 3 sauce, by item id.
	/// </summary>
	public List<TableItems> GetAllIngredients(int group) {
		// Type 10 keeps out gold, tickets and photos that may share an item_group number.
		return dbManager.Query<TableItems>("SELECT * FROM items WHERE type = 10 AND item_group = ? ORDER BY item_id", group);
	}

	public TablePhotoCollection GetPhotoData(int photoId) {
		return dbManager.Query<TablePhotoCollection>("SELECT * FROM photo_collection WHERE photo_id = ?", photoId)[0];
	}

	#endregion

	#region Gimmicks

	public List<TableGimmickGroups> GetAllGimmicksByGroupID(int group) {
		return dbManager.Query<TableGimmickGroups>("SELECT * FROM gimmick_groups WHERE group_id = ? ORDER BY id", group);
	}

	public string GetGimmickIdentifierByID(int gimmickId) {
		return dbManager.Query<TableGimmicks>("SELECT * FROM gimmicks WHERE gimmick_id = ?", gimmickId)[0].identifier;
	}

	/// <summary>
	/// The gimmick's hint text.
	/// </summary>
	public string GetGimmickByID(int gimmickId) {
		return dbManager.Query<TableGimmicks>("SELECT * FROM gimmicks WHERE gimmick_id = ?", gimmickId)[0].text;
	}

	#endregion

	#region Drops

	public List<DropItem> GetAllDropItemsByGroupID(int group) {
		return dbManager.Query<DropItem>("SELECT * FROM drop_items WHERE group_id = ? ORDER BY id", group);
	}

	/// <summary>
	/// The first drop row of the item; an item has the same quantity in every group.
	/// </summary>
	public DropItem GetDropItemDataByID(int itemId) {
		// ORDER BY id makes the row with the lowest id the one returned when the item sits in
		// several groups.
		return dbManager.Query<DropItem>("SELECT * FROM drop_items WHERE item_id = ? ORDER BY id", itemId)[0];
	}

	#endregion

	#region Gacha

	public TableGacha GetGachaByID(int gachaId) {
		return dbManager.Query<TableGacha>("SELECT * FROM gacha WHERE gacha_id = ?", gachaId)[0];
	}

	public List<TableGachaItem> GetGachaItemsByGroupID(int group) {
		return dbManager.Query<TableGachaItem>("SELECT * FROM gacha_items WHERE group_id = ? ORDER BY id", group);
	}

	public TableGachaItem GetGachaItemDataByID(int itemId) {
		// Like the drop look-up, the lowest-id gacha row of the item decides its quantity.
		return dbManager.Query<TableGachaItem>("SELECT * FROM gacha_items WHERE item_id = ? ORDER BY id", itemId)[0];
	}

	#endregion

	#region Shops

	public List<GShopItem> GetAllGShopItems() {
		return dbManager.Query<GShopItem>("SELECT * FROM gshop_items ORDER BY item_id");
	}

	public GShopItem GetGShopItemDataByProductID(string itemId) {
		return dbManager.Query<GShopItem>("SELECT * FROM gshop_items WHERE item_id = ?", itemId)[0];
	}

	public List<TableShopItems> GetAllShopItems() {
		// rowid follows the order the rows were inserted in, so the shop lists items as GameData
		// lists them rather than by product_id.
		return dbManager.Query<TableShopItems>("SELECT * FROM shop_items ORDER BY rowid");
	}

	public TableShopItems GetShopItemDataByProductID(string productId) {
		return dbManager.Query<TableShopItems>("SELECT * FROM shop_items WHERE product_id = ?", productId)[0];
	}

	#endregion
}
