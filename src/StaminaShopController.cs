/*
 * Runs the stamina shop scene. It shows saved stamina and gold, lists shop items as scroll-view
 * slots, and tracks which slot the player picked for purchase. Start loads the items and requests
 * store products. The slots are built only later, when androidProductsReady is set to true. A
 * slot's buy button opens the item dialog and records that slot's product id and real-money flag.
 * Purchase then reads those two fields to start a store purchase. DisableUI and EnableUI toggle
 * the colliders of UIItems and the scroll view around the dialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class StaminaShopController : MonoBehaviour
{    
	// GUI
	[SerializeField][Header("GUI")] private GameObject header;
	[SerializeField] private GameObject btnBack;
	[SerializeField] private GameObject cover;
	[SerializeField] private GameObject scrollView;
	[SerializeField] private GameObject scrollBar;
	[SerializeField] private GameObject itemDialog;
	[SerializeField] private GameObject[] UIItems;
	[SerializeField] private UILabel goldText;
	[SerializeField] private GameObject[] staminaIcons;
	[SerializeField] private UILabel staminaDigits;
	
	// Items
	private List<TableShopItems> shopItems;
	/// <summary>
	/// Filled only inside Purchase, from every object tagged "ButtonBuyTag" at that moment.
	/// </summary>
	private GameObject[] buyButtons;
	/// <summary>
	/// Written by OpenItemDialog from the clicked slot and read by Purchase; Start resets both so
	/// nothing is selected on entry.
	/// </summary>
	[HideInInspector] public string selectedProductID;
	[HideInInspector] public bool selectedProductRealMoney;
	
	private static StaminaShopController _instance;
	public static StaminaShopController Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = GameObject.FindObjectOfType<StaminaShopController>();
			}
			return _instance;
		}
	}
	
	private bool _androidProductsReady;
	/// <summary>
	/// Assigning true calls PopulateScrollView at once, so shopItems must already be loaded by
	/// Start; each true assignment adds a further set of slots without removing earlier ones.
	/// </summary>
	public bool androidProductsReady
	{
		get
		{
			return _androidProductsReady;
		}
		set
		{
			_androidProductsReady = value;
			if(_androidProductsReady)
			{
				Debug.Log("_androidProductsReady = true");
				PopulateScrollView();
			}
		}
	}
	
	void Start ()
	{
		Debug.Log("StaminaShopController Start");
		// Stamina
		int userStamina = PlayerPrefs.GetInt("UserStamina");
		// Same stamina display as the shopping menu: below 6, icons from index 4 down are hidden
		// until userStamina remain, and 6 or more shows five icons with "+" and the surplus.
		if(userStamina < 6)
		{
			// Show some icons
			foreach(GameObject staminaIcon in staminaIcons)
			{
				staminaIcon.SetActive(true);
			}
			
			switch(userStamina)
			{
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
					// some icons will show
					break;
			}
			
			staminaDigits.text = userStamina.ToString();
		}
		else
		{
			for (int i = 0; i < 5; i ++)
			{
				staminaIcons[i].SetActive(true);
			}
			
			// Show more text
			staminaDigits.text = "+" + (userStamina - 5).ToString();
		}
		
		// Gold
		int currentGold = PlayerPrefs.GetInt("UserGold");
	    goldText.text = currentGold.ToString();
		
		// Scrollview
		cover.SetActive(false);
		// The list and its bar stay hidden until PopulateScrollView builds the slots and shows
		// them.
		scrollBar.SetActive(false);
		scrollView.SetActive(false);
		itemDialog.SetActive(false);
		
		// Populate Scroll view
		shopItems = GameDBController.Instance.GetAllShopItems();
		
		// 購入するプロダクトID
		selectedProductID = null;
		// Start resets the selection so a purchase can only follow a slot click.
		selectedProductRealMoney = false;
		
		// IAP
		IAPManager.Instance.RequestProducts();
		
		// The back button is looked up by object name and its collider is switched off, so it
		// takes no clicks.
		if(GameObject.Find("BtnBack").gameObject != null)
		{
			Debug.Log("Disabling BtnBack");
			GameObject.Find("BtnBack").gameObject.GetComponent<Collider>().enabled = false;
		}
	}
	
	/// <summary>
	/// Builds one slot per shop item from the "StaminaShopSlot" resource. The instantiated template
	/// is used as the prefab for each child and is destroyed at the end.
	/// </summary>
	public void PopulateScrollView()
	{
		Debug.Log("PopulateScrollView:" + shopItems.Count);
		
		// Instantiate GameObject (prefab) template
		GameObject slot = Instantiate(Resources.Load("StaminaShopSlot")) as GameObject;
		
		for(int i = 0; i < shopItems.Count; i++)
		{
			// Instantiate child and set to scrollview parent
			GameObject obj = NGUITools.AddChild(scrollView, slot);
			// The slot's name carries the product id; OpenItemDialog reads it back from the buy
			// button's parent, so ButtonBuy must stay a direct child of the slot.
			obj.name = shopItems[i].product_id.ToString();
			
			// Add child's icon
			obj.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = shopItems[i].icon.ToString();
			
			// Add child's name
			obj.transform.FindChild("Name").GetComponent<UILabel>().text = shopItems[i].name.ToString();
			
			// Add child's price
			if(shopItems[i].real_money.ToString() == "1") // Real money(課金)
			{
				// The real_money text form picks the price format, so a price of 120 shows "¥120"
				// when it is "1" and "120G" otherwise.
				obj.transform.FindChild("Price").GetComponent<UILabel>().text = "¥" + shopItems[i].price.ToString();
			}
			else // Game Gold
			{
				obj.transform.FindChild("Price").GetComponent<UILabel>().text = shopItems[i].price.ToString() + "G";
			}
			
			// Add child's item amount
			if(shopItems[i].amount.ToString() != "0")
			{
				// An amount of 5 shows "x5個", and an amount of 0 leaves the label empty.
				obj.transform.FindChild("Amount").GetComponent<UILabel>().text = "x" + shopItems[i].amount.ToString() + "個";
			}
			else
			{
				obj.transform.FindChild("Amount").GetComponent<UILabel>().text = string.Empty;	
			}
			
			// Add child's real_money
			if(shopItems[i].real_money.ToString() == "1")
			{
				// The flag is stored by renaming the "Value" child to "1" or "0", because
				// OpenItemDialog looks for a child named "1".
				obj.transform.FindChild("RealMoney").transform.FindChild("Value").gameObject.name = "1";
			}
			else
			{
				obj.transform.FindChild("RealMoney").transform.FindChild("Value").gameObject.name = "0";
			}
			
			// Disable buy button when user buys products and exceeds amount of coins
			if((PlayerPrefs.GetInt("UserGold") + shopItems[i].amount) > 999999)
			{
				// If saved gold plus the item's amount would pass 999999, the button is dimmed and
				// unclickable and gets no listener; for example, 999990 gold plus 20 gives 1000010
				// and disables it.
				obj.transform.FindChild("ButtonBuy").GetComponent<UISprite>().alpha = 0.4f;
				obj.transform.FindChild("ButtonBuy").GetComponent<Collider>().enabled = false;
			}
			else
			{
				// Buy Button
				UIEventListener.Get(obj.transform.FindChild("ButtonBuy").gameObject).onClick += this.OpenItemDialog;	
			}
		}
		
		// Show scrollview and bar
		scrollView.SetActive(true);
		// Scroll reset and grid reposition run after every child exists, so the layout covers all
		// slots.
		scrollBar.SetActive(true);
		
		// Reset scroll position
		scrollView.GetComponent<UIScrollView>().ResetPosition();
		
		// Reposition Grid container after instantiating
		scrollView.GetComponent<UIGrid>().Reposition();
		
		// Destroy Template
		Destroy(slot);
		slot = null;
	}
	
	// ---------------------------- BUTTON CALLBACKS ----------------------------
	
	public void GoToShopping()
	{
		
		// A known comingFrom scene is cleared and returned to. Any other value goes to Shopping
		// and leaves comingFrom unchanged.
		M1Game.Instance.PlaySound(1);
		
		// Go back to previous scene
		if(M1Game.Instance.comingFrom == "Main")
		{
			M1Game.Instance.comingFrom = null;
			SceneTransition.Instance.LoadLevel("Main", SceneTransition.Transition.Dissolve, 0.3f, 0.0f);
		}
		else if(M1Game.Instance.comingFrom == "Gacha")
		{
			M1Game.Instance.comingFrom = null;
			SceneTransition.Instance.LoadLevel("Gacha", SceneTransition.Transition.Dissolve, 0.3f, 0.0f);
		}
		else if(M1Game.Instance.comingFrom == "Shop")
		{
			M1Game.Instance.comingFrom = null;
			SceneTransition.Instance.LoadLevel("Shop", SceneTransition.Transition.Dissolve, 0.3f, 0.0f);
		}
		else
		{
			SceneTransition.Instance.LoadLevel("Shopping", SceneTransition.Transition.Dissolve, 0.3f, 0.0f);
		}
	}
	
	/// <summary>
	/// The clicked ButtonBuy object arrives from the UIEventListener; its parent is the slot that
	/// holds the product id and the real-money marker.
	/// </summary>
	public void OpenItemDialog(GameObject slot)
	{
		selectedProductID = slot.transform.parent.name;
		// A child named "1" exists only when PopulateScrollView marked the slot as real money.
		if(slot.transform.parent.transform.FindChild("RealMoney").transform.FindChild("1") != null)
		{
			selectedProductRealMoney = true;
		}
		else
		{
			selectedProductRealMoney = false;
		}
		
		// Disable UI items
		cover.SetActive(true);
		
		// The cover is shown before the dialog; the cover's role in blocking other UI is not set
		// by this method.
		itemDialog.SetActive(true);
	}
	
	/// <summary>
	/// Every UIItems entry must have a Collider, or GetComponent returns null here and in EnableUI.
	/// </summary>
	public void DisableUI()
	{
		foreach(GameObject UIItem in UIItems)
		{
			UIItem.GetComponent<Collider>().enabled = false;
		}
		scrollView.SetActive(false);
	}
	
	/// <summary>
	/// Hides the cover and restores colliders and the list; the item dialog's own visibility is
	/// left as it is.
	/// </summary>
	public void EnableUI()
	{
		// Hide cover
		cover.SetActive(false);
		
		foreach(GameObject UIItem in UIItems)
		{
			UIItem.GetComponent<Collider>().enabled = true;
		}
		scrollView.SetActive(true);
	}
	
	public void Purchase()
	{
		// Only real-money products go to IAPManager, using the id saved by OpenItemDialog.
		if(selectedProductRealMoney)
		{
			IAPManager.Instance.PurchaseProduct(selectedProductID);
			
			// Remove Event Listener to prevent multiple clicks
			buyButtons = GameObject.FindGameObjectsWithTag("ButtonBuyTag");
			// Colliders are switched off on every tagged buy button after the purchase request, so
			// further taps cannot start a second one.
			foreach(GameObject button in buyButtons)
			{
				button.GetComponent<Collider>().enabled = false;
			}
		}
		else
		{
		}
	}
	
}
