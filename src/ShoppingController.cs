/*
 * Shows the player's saved stamina and gold in the shopping menu header, and sends its buttons to
 * other scenes. Start reads both values from PlayerPrefs once and writes them to the icons and
 * labels. Each button callback starts a 0.3-second dissolve transition. Only the return to Main
 * also plays a sound first.
 */
using UnityEngine;

public class ShoppingController : MonoBehaviour
{    
	// GUI
	[Header("GUI")]
	[SerializeField] private GameObject header;
	[SerializeField] private GameObject btnBack;
	[SerializeField] private UILabel goldText;
	[SerializeField] private GameObject[] staminaIcons;
	[SerializeField] private UILabel staminaDigits;
	
	private static ShoppingController _instance;
	/// <summary>
	/// Finds the scene's ShoppingController on first use and caches it; it returns null if none
	/// exists in the loaded scene.
	/// </summary>
	public static ShoppingController Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = GameObject.FindObjectOfType<ShoppingController>();
			}
			return _instance;
		}
	}
	
	void Start ()
	{
		// Stamina
		int userStamina = PlayerPrefs.GetInt("UserStamina");
		// A missing "UserStamina" key reads as 0, which hides every icon and shows "0";
		// staminaIcons needs at least five entries because indexes 0 to 4 are used directly.
		if(userStamina < 6)
		{
			// Show some icons
			foreach(GameObject staminaIcon in staminaIcons)
			{
				staminaIcon.SetActive(true);
			}
			
			// Icons are hidden from index 4 downward until userStamina remain; for example 2 hides
			// 4, 3 and 2 and leaves 0 and 1 lit, while 5 falls to default and keeps all shown.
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
			// At 6 or more, only the first five icons are switched on, and the label shows the
			// surplus over five, so 8 gives "+3".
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
	}
	
	// ----------------------------- Button Callbacks ----------------------------
	public void GoToMain()
	{
		// Sound 1 is played only on this button.
		M1Game.Instance.PlaySound(1);
		SceneTransition.Instance.LoadLevel("Main", SceneTransition.Transition.Dissolve, 0.3f, 0.0f);
	}
	
	public void GoToGacha()
	{
		SceneTransition.Instance.LoadLevel("Gacha", SceneTransition.Transition.Dissolve, 0.3f, 0.0f);
	}
	
	public void GoToShop()
	{
		SceneTransition.Instance.LoadLevel("Shop", SceneTransition.Transition.Dissolve, 0.3f, 0.0f);
	}
	
	public void GoToStaminaShop()
	{
		SceneTransition.Instance.LoadLevel("StaminaShop", SceneTransition.Transition.Dissolve, 0.3f, 0.0f);
	}
	
}
