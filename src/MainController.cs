/*
 * Drives the main menu scene. On start it folds the last round's score into the saved total, works
 * out and stores the rank, draws stamina and gold from PlayerPrefs, and plays a staggered intro. A
 * repeating invoke of UpdateStaminaDisplay keeps the stamina icons in step with PlayerPrefs until
 * a game starts. GoToOpen picks a random character the rank allows; GoToOpenCoroutine then spends
 * stamina and either loads Game2 or restores the start button and the refresh. The other public
 * methods are button handlers that open dialogs, buy stamina with gold or change scenes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
public class MainController : MonoBehaviour {
	private static MainController _instance; 
	public static MainController Instance {
        get {
            // The lookup scans the scene only while the cached reference is null; if no
            // MainController is loaded it keeps returning null.
            if(_instance == null) {
                _instance = FindObjectOfType<MainController>();
            }
            return _instance;
        }
    }
	[HeaderAttribute("GUI")]
	[SerializeField] GameObject mainRoot;
	[SerializeField] GameObject staminaContainer;
	[SerializeField] GameObject header;
	[SerializeField] GameObject[] buttons;
	[SerializeField] GameObject tako;
	[SerializeField] GameObject TakoCharacter;
	[SerializeField] GameObject takoBubble;
	[SerializeField] GameObject optionsDialog;
	[SerializeField] GameObject howToPlayDialog;
	[SerializeField] GameObject staminaBuyDialog;
	[SerializeField] GameObject goldShopDialog;
	[SerializeField] GameObject cover;
	[SerializeField] GameObject btnStart;
	[SerializeField] GameObject[] menuItems;
	[SerializeField] UILabel rankText;
	[SerializeField] GameObject[] staminaIcons;
	[SerializeField] UILabel staminaDigits;
	[SerializeField] UILabel goldText;
	void Start() {
		header.SetActive(false);
		optionsDialog.SetActive(false);
		staminaBuyDialog.SetActive(false);
		tako.SetActive(false);
		takoBubble.SetActive(false);
		howToPlayDialog.SetActive(false);
		cover.SetActive(false);
		foreach(GameObject staminaIcon in staminaIcons) {
			staminaIcon.SetActive(false);
		}
		foreach(GameObject b in buttons){
			b.SetActive(false);
		}

		// Get the difference of total score and current score for addition to total score
		if(PlayerPrefs.GetString("UserCurrentScore").Equals("0")) {  // If current score is 0, don't add (prevent addition of 0 to total score

		} else {
			// Both scores are stored as strings and parsed to long. For example, a total of "1200"
			// and a current of "300" give a total of "1500", and the current score is reset to "0"
			// so the same round is not added again on the next visit.
			long userCurrentScore = System.Convert.ToInt64(PlayerPrefs.GetString("UserCurrentScore"));
			long userTotalScore = System.Convert.ToInt64(PlayerPrefs.GetString("UserTotalScore"));
			long newTotalScore = userTotalScore + userCurrentScore;
			PlayerPrefs.SetString("UserTotalScore", newTotalScore.ToString());
			PlayerPrefs.SetString("UserCurrentScore", "0");
		}

		// The rank is derived from the total score, shown, and stored in UserRank, which GoToOpen
		// reads to filter characters. SaveToPlayerDB is called only after score and rank are
		// written.
		int userRank = GameDBController.Instance.GetRankByScore(System.Convert.ToInt64(PlayerPrefs.GetString("UserTotalScore")));
		rankText.text = userRank.ToString();
		PlayerPrefs.SetInt("UserRank", userRank);
		DBController.Instance.SaveToPlayerDB();

		// Display user's current amount of stamina
		int userStamina = PlayerPrefs.GetInt("UserStamina");
		// Below 6, every icon is shown and the switch hides indexes 4 down to userStamina. Stamina
		// 3 leaves icons 0-2 lit and shows "3", while stamina 5 falls to default and keeps all
		// five. From 6 up, only the first five icons are lit and the overflow is shown as "+N", so
		// 8 shows "+3".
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

		// Invoked by string name, so renaming UpdateStaminaDisplay silently stops the 0.2 s
		// refresh. It is cancelled when a game starts and restarted on focus or when a start
		// attempt fails.
		InvokeRepeating("UpdateStaminaDisplay", 0.2f, 0.2f);
		StartCoroutine(Init());
	}
	/// <summary>
	/// After 0.5 s the header slides in from local y 840 and the buttons pop in from half scale,
	/// 0.15 s apart. Then the tako slides in from local x -180 and its bubble scales up from 0.8.
	/// </summary>
	IEnumerator Init() {
		yield return new WaitForSeconds(0.5f);
		header.SetActive(true);
		iTween.MoveFrom(header, iTween.Hash("time", 0.5f, "y", 840f, "easetype", iTween.EaseType.easeOutQuart, "isLocal", true));
		M1Game.Instance.PlaySound(2);
		for(int i = 0; i < buttons.Length; i++) {
			buttons[i].SetActive(true);
			iTween.ScaleFrom(buttons[i], iTween.Hash("time", 0.6f, "x", 0.5f, "y", 0.5f, "easetype", iTween.EaseType.easeOutBounce));
			yield return new WaitForSeconds(0.15f);
		}
		tako.SetActive(true);
		iTween.MoveFrom(tako, iTween.Hash("time", 0.4f, "x", -180f, "isLocal", true, "easetype", iTween.EaseType.easeOutCubic));
		yield return new WaitForSeconds(0.5f);
		takoBubble.SetActive(true);
		iTween.ScaleFrom(takoBubble, iTween.Hash("time", 0.2f, "x", 0.8f, "y", 0.8f, "z", 0.8f, "easetype", iTween.EaseType.easeOutSine, "isLocal", true));
		yield return new WaitForSeconds(0.2f);
		// Physics on TakoCharacter is switched on only at the end of the sequence: 0.5 s plus 0.15
		// s per button plus 0.7 s after Start.
		TakoCharacter.GetComponent<Rigidbody>().isKinematic = false;
	}
	public void GoToOpen() {
		// Call voice for spinner quote
		M1Game.Instance.PlayVoice("start", null, 0f);
		// The collider is disabled so repeated taps cannot run the selection twice.
		// GoToOpenCoroutine re-enables it only when stamina is short.
		btnStart.GetComponent<Collider>().enabled = false;
		
		List<TojoCharactersTable> AllCharacters = GameDBController.Instance.GetAllCharacters();
		
		List<int> RandomCharList = new List<int>();
		foreach(TojoCharactersTable character in AllCharacters) {
			// Only characters whose condition rank is at or below the stored UserRank are
			// eligible. For example, rank 3 admits characters requiring 1, 2 or 3.
			if(PlayerPrefs.GetInt("UserRank") >= GameDBController.Instance.GetCharacterConditionRankByID(character.char_id)) {
				RandomCharList.Add(character.char_id);
			}
		}
		System.Random rnd = new System.Random();
		// Next(Count) yields an index from 0 to Count-1, so each eligible character is equally
		// likely. The choice is stored in CurrentCharacter and read back in GoToOpenCoroutine for
		// its stamina cost.
		int RandomCharID = RandomCharList[rnd.Next(RandomCharList.Count)];
		Debug.Log ("Random chara: "+RandomCharID);
		PlayerPrefs.SetInt("CurrentCharacter", RandomCharID);
		StartCoroutine(GoToOpenCoroutine());
	}
	IEnumerator GoToOpenCoroutine() {
		Debug.Log ("Current stamina: "+PlayerPrefs.GetInt("UserStamina"));
		bool canStartGame = false;
		if(M1Game.Instance.IsThereEnoughStamina()) {
			canStartGame = true;
			// CancelInvoke stops the periodic refresh so it does not redraw the icons while the
			// spend is animated.
			CancelInvoke();
			M1Game.Instance.DeductStamina(GameDBController.Instance.GetCharacterStaminaByID(PlayerPrefs.GetInt("CurrentCharacter")));
		} else {
			canStartGame = false;
		}

		yield return new WaitForSeconds(0.1f);
		if(canStartGame) {
			// These branches animate the value after deduction, and the container always pulses.
			// Below 5, the icon at the index equal to the remaining stamina grows and then shrinks
			// to zero; this is the first icon the resting layout for that value hides, so 4 left
			// animates staminaIcons[4]. At 5 all icons stay lit, so only the digits change.
			if(PlayerPrefs.GetInt("UserStamina") < 6) {
				if(PlayerPrefs.GetInt("UserStamina") == 5) {
					Debug.Log ("stamina = 5");
					staminaDigits.text = PlayerPrefs.GetInt("UserStamina").ToString();
					staminaDigits.MarkAsChanged();
					iTween.ScaleTo(staminaContainer, iTween.Hash("time", 0.3f, "x", 1.5f, "y", 1.5f));
					yield return new WaitForSeconds(0.2f);
					iTween.ScaleTo(staminaContainer, iTween.Hash("time", 0.6f, "x", 1f, "y", 1f));
				} else {
					Debug.Log ("stamina != 5");
					staminaDigits.text = PlayerPrefs.GetInt("UserStamina").ToString();
					staminaDigits.MarkAsChanged();
					iTween.ScaleTo(staminaContainer, iTween.Hash("time", 0.3f, "x", 1.5f, "y", 1.5f));
					yield return new WaitForSeconds(0.2f);
					iTween.ScaleTo(staminaContainer, iTween.Hash("time", 0.6f, "x", 1f, "y", 1f));
					iTween.ScaleTo(staminaIcons[PlayerPrefs.GetInt("UserStamina")], iTween.Hash("time", 0.3f, "x", 2f, "y", 2f));
					yield return new WaitForSeconds(0.2f);
					iTween.ScaleTo(staminaIcons[PlayerPrefs.GetInt("UserStamina")], iTween.Hash("time", 0.6f, "x", 0f, "y", 0f));
				}
			} else if(PlayerPrefs.GetInt("UserStamina") >= 6) {
				// At 6 or more all five icons stay lit and only the "+N" overflow text changes.
				Debug.Log ("stamina >= 6");
				staminaDigits.text = "+" + (PlayerPrefs.GetInt("UserStamina") - 5).ToString();
				staminaDigits.MarkAsChanged();
				iTween.ScaleTo(staminaContainer, iTween.Hash("time", 0.3f, "x", 1.5f, "y", 1.5f));
				yield return new WaitForSeconds(0.2f);
				iTween.ScaleTo(staminaContainer, iTween.Hash("time", 0.6f, "x", 1f, "y", 1f));
			}
		} else {
			Debug.Log ("Not enough stamina.");
			iTween.ScaleTo(staminaContainer, iTween.Hash("time", 0.3f, "x", 1.5f, "y", 1.5f));
			yield return new WaitForSeconds(0.2f);
			iTween.ScaleTo(staminaContainer, iTween.Hash("time", 0.6f, "x", 1f, "y", 1f));
		}
		// The extra 1.1 s lets the pulse finish before the scene changes or the button comes back.
		yield return new WaitForSeconds(1.1f);

		if(canStartGame) {
			SceneTransition.Instance.LoadLevel("Game2", SceneTransition.Transition.Dissolve, 0.3f, 0f);
		} else {
			btnStart.GetComponent<Collider>().enabled = true;
			// The refresh resumes after 1 s, and the start button is usable again so the player
			// can retry.
			InvokeRepeating("UpdateStaminaDisplay", 1, 0.2f);
		}
	}
	public void GoToStaminaShop() {
		// comingFrom records where the player came from. ShopController.GoToGoldShop sets "Shop"
		// and loads the same StaminaShop scene.
		M1Game.Instance.comingFrom = "Main";
		SceneTransition.Instance.LoadLevel("StaminaShop", SceneTransition.Transition.Dissolve, 0.3f, 0f);
	}
	public void GoToShop() {
		SceneTransition.Instance.LoadLevel("Shopping", SceneTransition.Transition.Dissolve, 0.3f, 0f);
	}
	public void BuyStamina() {
		// 100 gold is the stamina price here and in OpenStaminaBuyDialog and BuyStaminaWithGold.
		// With too little gold, the gold shop dialog opens instead of the confirmation.
		if(PlayerPrefs.GetInt("UserGold") < 100) {
			goldShopDialog.SetActive(true);
		} else {
			OpenStaminaBuyDialog();
		}
	}
	public void GoToInventory() {
		SceneTransition.Instance.LoadLevel("Inventory", SceneTransition.Transition.Dissolve, 0.3f, 0f);
	}
	public void GoToTitle() {
		Application.LoadLevel("Title");
	}
	public void OpenHowToPlayDialog() {
		optionsDialog.SetActive(false);
		howToPlayDialog.SetActive(true);
	}
	public void OpenStaminaBuyDialog() {
		staminaBuyDialog.SetActive(true);
		// The prompt text is rebuilt on each open, with the price 100 inserted.
		staminaBuyDialog.transform.FindChild("Text").GetComponent<UILabel>().text = "体力を" + 100.ToString() + "ゴールドで\n回復しますか?";
	}
	public void BuyStaminaWithGold() {
		// Gold is checked again because this runs from the confirm dialog. M1Game's stamina
		// invokes are cancelled and StaminaTimestamp is reset to 0 before 5 stamina is added. For
		// example, 250 gold and 2 stamina become 150 gold and 7 stamina, shown as "+2".
		if(PlayerPrefs.GetInt("UserGold") >= 100) {
			M1Game.Instance.CancelStaminaInvokes();
			PlayerPrefs.SetInt ("StaminaTimestamp", 0);
			PlayerPrefs.SetInt("UserGold", PlayerPrefs.GetInt("UserGold") - 100);
			int userStamina = PlayerPrefs.GetInt("UserStamina") + 5;
			PlayerPrefs.SetInt("UserStamina",  userStamina);
			DBController.Instance.SaveToPlayerDB();
			staminaBuyDialog.SetActive(false);
			StartCoroutine(BuyStaminaWithGoldCoroutine());
		}
	}
	IEnumerator BuyStaminaWithGoldCoroutine() {
		yield return new WaitForSeconds(0.2f);
		// Reloading Main reruns Start, which redraws stamina and gold from the updated prefs.
		Application.LoadLevel("Main");
	}
	public void OpenOptionsDialog() {
		optionsDialog.SetActive(true);
	}
	public void DisableMenuItems() {
		// Paired with EnableMenuItems: the cover is shown and every menu item's collider stays off
		// until EnableMenuItems reverses both.
		cover.SetActive(true);
		foreach(GameObject g in menuItems) {
			g.GetComponent<Collider>().enabled = false;
		}
	}
	public void EnableMenuItems() {
		cover.SetActive(false);
		foreach(GameObject g in menuItems) {
			g.GetComponent<Collider>().enabled = true;
		}
	}
	void UpdateStaminaDisplay() {
		// Runs every 0.2 s through InvokeRepeating and re-reads UserStamina each time, so changes
		// made elsewhere appear without a scene reload. It uses the same icon rules as Start.
		Debug.Log ("UpdateStaminaDisplay");
		int userStamina = PlayerPrefs.GetInt("UserStamina");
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
	}
	void OnApplicationFocus(bool state) {
		if(state) {
			// All invokes on this component are cancelled before restarting, so the refresh is
			// never scheduled twice after focus returns.
			CancelInvoke();
			InvokeRepeating("UpdateStaminaDisplay", 0.2f, 0.2f);
		}
	}
}
