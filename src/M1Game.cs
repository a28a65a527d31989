using UnityEngine;
using System;
using System.Collections.Generic;
using Prime31;

/// <summary>
/// Game-wide singleton that lives across scenes: sound, stamina and its recovery over time, weighted
/// draws, prizes, the server address and billing products.
/// </summary>
public class M1Game : MonoBehaviour {

	private static M1Game _instance;
	public static M1Game Instance {
		get {
			if(_instance == null) {
				_instance = FindObjectOfType<M1Game>();
			}
			return _instance;
		}
	}

	[HeaderAttribute("Sound")]
	[SerializeField] public AudioSource[] BGM;
	[SerializeField] AudioSource[] SFX;
	[SerializeField] AudioSource voice;

	// Stamina comes back by itself up to maxStamina, one every staminaRecoverySeconds of game time.
	const int maxStamina = 5;
	[HeaderAttribute("Stamina")]
	[SerializeField] int staminaRecoverySeconds = 300;

	[HideInInspector] public string comingFrom;
	[HideInInspector] public string ServerURL;

	void Awake() {
		DontDestroyOnLoad(gameObject);
		ServerURL = (Resources.Load("ServerURL") as TextAsset).text.Trim();
	}

	/// <summary>
	/// StaminaTimestamp holds when the current wait for one stamina began, so the stamina that came
	/// back while the app was closed is given here, and the wait goes on with the seconds it has
	/// already run.
	/// </summary>
	void Start() {
		int stamina = PlayerPrefs.GetInt("UserStamina");
		int timestamp = PlayerPrefs.GetInt("StaminaTimestamp");
		if(stamina < maxStamina && timestamp != 0) {
			int elapsed = GetUnixTimestamp() - timestamp;
			stamina = Math.Min(maxStamina, stamina + elapsed / staminaRecoverySeconds);
			PlayerPrefs.SetInt("UserStamina", stamina);
			DBController.Instance.SaveToPlayerDB();
			if(stamina < maxStamina) {
				int waited = elapsed % staminaRecoverySeconds;
				PlayerPrefs.SetInt("StaminaTimestamp", GetUnixTimestamp() - waited);
				InvokeRepeating("RecoverStamina", staminaRecoverySeconds - waited, staminaRecoverySeconds);
			} else {
				PlayerPrefs.SetInt("StaminaTimestamp", 0);
			}
		} else {
			StartStaminaRecovery();
		}
	}

	#region Sound

	public void PlaySound(int i) {
		if(PlayerPrefs.GetInt("SFX") == 1) {
			SFX[i].Play();
		}
	}

	/// <summary>
	/// Voices are named by category and number, e.g. "game_06"; number may be null, e.g. "title".
	/// </summary>
	public void PlayVoice(string category, string number, float delay) {
		if(PlayerPrefs.GetInt("SFX") == 1) {
			string voiceName = category;
			if(number != null) {
				voiceName = category + "_" + number;
			}
			Debug.Log("PlayVoice: " + voiceName);
			voice.PlayDelayed(delay);
		}
	}

	public void StopAllBGM() {
		foreach(AudioSource bgm in BGM) {
			bgm.Stop();
		}
	}

	#endregion

	#region Stamina

	public bool IsThereEnoughStamina() {
		return PlayerPrefs.GetInt("UserStamina") >= GameDBController.Instance.GetCharacterStaminaByID(PlayerPrefs.GetInt("CurrentCharacter"));
	}

	public void DeductStamina(int amount) {
		PlayerPrefs.SetInt("UserStamina", PlayerPrefs.GetInt("UserStamina") - amount);
		DBController.Instance.SaveToPlayerDB();
		StartStaminaRecovery();
	}

	/// <summary>
	/// Below the max, one stamina comes back every staminaRecoverySeconds; a wait already running
	/// goes on.
	/// </summary>
	void StartStaminaRecovery() {
		if(PlayerPrefs.GetInt("UserStamina") < maxStamina && !IsInvoking("RecoverStamina")) {
			PlayerPrefs.SetInt("StaminaTimestamp", GetUnixTimestamp());
			InvokeRepeating("RecoverStamina", staminaRecoverySeconds, staminaRecoverySeconds);
		}
	}

	void RecoverStamina() {
		int stamina = PlayerPrefs.GetInt("UserStamina") + 1;
		PlayerPrefs.SetInt("UserStamina", stamina);
		if(stamina < maxStamina) {
			PlayerPrefs.SetInt("StaminaTimestamp", GetUnixTimestamp());
		} else {
			CancelStaminaInvokes();
			PlayerPrefs.SetInt("StaminaTimestamp", 0);
		}
		DBController.Instance.SaveToPlayerDB();
	}

	public void CancelStaminaInvokes() {
		CancelInvoke("RecoverStamina");
	}

	#endregion

	public int GetUnixTimestamp() {
		return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
	}

	#region Weighted draws

	public List<int> GetRandomGimmicksFromListByWeight(List<TableGimmickGroups> list, int count) {
		return DrawByWeight(list.ConvertAll(gimmick => new int[] { gimmick.gimmick_id, gimmick.weight }), count);
	}

	public List<int> GetRandomDropItemsFromListByWeight(List<DropItem> list, int count) {
		return DrawByWeight(list.ConvertAll(dropItem => new int[] { dropItem.item_id, dropItem.weight }), count);
	}

	public List<int> GetRandomGachaItemsFromListByWeight(List<TableGachaItem> list, int count) {
		return DrawByWeight(list.ConvertAll(gachaItem => new int[] { gachaItem.item_id, gachaItem.weight }), count);
	}

	/// <summary>
	/// count ids drawn by weight from {id, weight} pairs, repeats allowed.
	/// </summary>
	List<int> DrawByWeight(List<int[]> idsAndWeights, int count) {
		WeightedRandomPool pool = new WeightedRandomPool();
		foreach(int[] idAndWeight in idsAndWeights) {
			pool.Add(idAndWeight[0], idAndWeight[1]);
		}
		List<int> result = new List<int>();
		for(int i = 0; i < count; i++) {
			result.Add(pool.Get());
		}
		return result;
	}

	#endregion

	/// <summary>
	/// Gives the prizes drawn in the current scene (drops in Game2, gacha in Gacha1) and lists them
	/// in that scene's allItemsFiltered; gold (item 1) also goes in goldItemsFiltered with its
	/// amount. Gold is added to UserGold up to 999999, other items to the player's rows, each in the
	/// quantity of its drop or gacha row.
	/// </summary>
	public void GetRandomItems(List<int> allItems) {
		List<int> allItemsFiltered = null;
		Dictionary<int, int> goldItemsFiltered = null;
		if(Application.loadedLevelName == "Game2") {
			allItemsFiltered = GameController2.Instance.allItemsFiltered;
			goldItemsFiltered = GameController2.Instance.goldItemsFiltered;
		}
		if(Application.loadedLevelName == "Gacha1") {
			allItemsFiltered = Gacha1Controller.Instance.allItemsFiltered;
			goldItemsFiltered = Gacha1Controller.Instance.goldItemsFiltered;
		}

		foreach(int itemId in allItems) {
			int quantity;
			if(Application.loadedLevelName == "Game2") {
				quantity = GameDBController.Instance.GetDropItemDataByID(itemId).quantity;
			} else {
				quantity = GameDBController.Instance.GetGachaItemDataByID(itemId).quantity;
			}

			allItemsFiltered.Add(itemId);
			if(itemId == 1) {
				goldItemsFiltered.Add(itemId, quantity);
				PlayerPrefs.SetInt("UserGold", Math.Min(999999, PlayerPrefs.GetInt("UserGold") + quantity));
			} else {
				DBController.Instance.AddUserItem(PlayerPrefs.GetString("UserID"), itemId, quantity);
			}
		}
		DBController.Instance.SaveToPlayerDB();
	}

	public bool CheckInternetConnection() {
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	#region Billing

	/// <summary>
	/// The product ids of the stamina-shop items sold for real money.
	/// </summary>
	public string[] ShopProducts() {
		List<string> products = new List<string>();
		foreach(TableShopItems shopItem in GameDBController.Instance.GetAllShopItems()) {
			if(shopItem.real_money == 1) {
				products.Add(shopItem.product_id);
			}
		}
		return products.ToArray();
	}

	public void ShowDialogWithOneButton(string text) {
		EtceteraAndroid.showAlert(string.Empty, text, "OK");
	}

	public void GiveGoldToUserByProductID(string productId) {
		TableShopItems shopItem = GameDBController.Instance.GetShopItemDataByProductID(productId);
		PlayerPrefs.SetInt("UserGold", Math.Min(999999, PlayerPrefs.GetInt("UserGold") + shopItem.amount));
		DBController.Instance.SaveToPlayerDB();
	}

	#endregion
}
