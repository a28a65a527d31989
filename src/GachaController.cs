/*
 * Runs the gacha entry screen. Start reads gacha 1 and the user's count of item 2 as tickets, then
 * fills the price prompt and ticket label. CheckBeforePlay opens the ticket dialog, the gold
 * purchase dialog or the gold shop prompt. The start methods spend a ticket or gold before loading
 * the Gacha1 scene.
 */
using UnityEngine;

public class GachaController : MonoBehaviour
{
	[Header("GUI")]
	[SerializeField] private GameObject header;
	[SerializeField] private GameObject btnBack;
	[SerializeField] private GameObject cover;
	
	[SerializeField] private GameObject dialogTicket;
	[SerializeField] private GameObject dialogBuyPlay;
	[SerializeField] private GameObject dialogGoldShop;
	
	[SerializeField] private UILabel gachaTicketsLabel;
	[SerializeField] private GameObject[] UIItems;
	[SerializeField] private UILabel gachaBuyText;

	/// <summary>
	/// Read once in Start and not refreshed anywhere else in this class.
	/// </summary>
	private int numGachaTickets;

	private TableGacha gacha;

	private static GachaController _instance;

	public static GachaController Instance
	{
		get
		{
			if (_instance == null) 
			{
				_instance = FindObjectOfType<GachaController>();
			}
			return _instance;
		}
	}


	void Awake()
	{
	}


	void Start ()
	{
		gacha = GameDBController.Instance.GetGachaByID (1);

		#region Set initial states

		cover.SetActive (false);
		dialogTicket.SetActive (false);
		dialogBuyPlay.SetActive (false);

		#endregion

		// With count 1 and quantity 300 the prompt begins "1回300Gで". Quantity is the gold price
		// compared and deducted below.
		gachaBuyText.text = gacha.count.ToString () + "回" + gacha.quantity.ToString () + "Gで\nレインボーガチャ\n回しますか?";
		numGachaTickets = DBController.Instance.GetNumberOfUserItemsByItemID (PlayerPrefs.GetString ("UserID"), 2);

		gachaTicketsLabel.text = "x" + numGachaTickets.ToString ();
	}


	public void CheckBeforePlay ()
	{
		// Tickets take priority. With 0 tickets, 300 gold and a price of 250, the buy dialog
		// opens; with 200 gold, the gold shop dialog opens instead.
		if (numGachaTickets > 0)
		{
			OpenDialogTicket ();
		}
		else if (PlayerPrefs.GetInt ("UserGold") >= System.Convert.ToInt16(gacha.quantity))
		{
			OpenDialogBuyPlay ();
		}
		else 
		{
			cover.SetActive (true);
			dialogGoldShop.SetActive (true);
		}
	}

	public void GoToShop ()
	{
		// Marks the Gacha screen as the origin before switching to the shop scene.
		M1Game.Instance.comingFrom = "Gacha";
		SceneTransition.Instance.LoadLevel ("StaminaShop", SceneTransition.Transition.Dissolve, 0.3f, 0f);
	}


	public void StartGachaTicket ()
	{
		// deduct ticket from DB
		DBController.Instance.DeductItem (PlayerPrefs.GetString ("UserID"), 2, 1);

		// go to actual gacha
		SceneTransition.Instance.LoadLevel ("Gacha1", SceneTransition.Transition.Dissolve, 0.3f, 0f);
	}

	public void StartGachaBuyPlay ()
	{
		// Gold is checked again here, so a short balance deducts nothing and no scene loads. The
		// new balance is written to PlayerPrefs before the transition starts.
		if (PlayerPrefs.GetInt ("UserGold") >= System.Convert.ToInt16(gacha.quantity))
		{
			PlayerPrefs.SetInt ("UserGold", PlayerPrefs.GetInt ("UserGold") - System.Convert.ToInt16 (gacha.quantity));

			// go to actual gacha
			SceneTransition.Instance.LoadLevel ("Gacha1", SceneTransition.Transition.Dissolve, 0.3f, 0f);
		}
	}

	public void GoToMain ()
	{
		SceneTransition.Instance.LoadLevel ("Shopping", SceneTransition.Transition.Dissolve, 0.3f, 0f);
	}


	#region Dialog

	private void OpenDialogTicket ()
	{
		cover.SetActive (true);
		dialogTicket.SetActive (true);
	}

	private void OpenDialogBuyPlay ()
	{
		cover.SetActive (true);
		dialogBuyPlay.SetActive (true);
	}

	#endregion


	#region UI

	public void DisableUI ()
	{
		// Every entry in UIItems must carry a Collider, or GetComponent returns null and this
		// throws.
		foreach (var item in UIItems) 
		{
			item.GetComponent<Collider> ().enabled = false;
		}
	}
	
	public void EnableUI ()
	{
		cover.SetActive (false);
		foreach (var item in UIItems) 
		{
			item.GetComponent<Collider> ().enabled = true;
		}
	}
	
	#endregion
}
