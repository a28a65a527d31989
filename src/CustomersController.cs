using UnityEngine;

/// <summary>
/// Customer profile screen: blocks and restores its UI while the profile dialog is open, and leads
/// back to Inventory.
/// </summary>
public class CustomersController : MonoBehaviour {

	[SerializeField] private GameObject cover;
	[SerializeField] private GameObject[] UIItems;

	private static CustomersController _instance;
	public static CustomersController Instance {
		get {
			if(_instance == null) {
				_instance = FindObjectOfType<CustomersController>();
			}
			return _instance;
		}
	}

	public void DisableUI() {
		// Every entry needs a Collider.
		cover.SetActive(true);
		foreach(GameObject item in UIItems) {
			item.GetComponent<Collider>().enabled = false;
		}
	}

	public void EnableUI() {
		cover.SetActive(false);
		foreach(GameObject item in UIItems) {
			item.GetComponent<Collider>().enabled = true;
		}
	}

	public void GoToMain() {
		M1Game.Instance.PlaySound(1);
		SceneTransition.Instance.LoadLevel("Inventory", SceneTransition.Transition.Dissolve, 0.3f, 0f);
	}
}
