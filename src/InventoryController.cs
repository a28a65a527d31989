using UnityEngine;

/// <summary>
/// Inventory screen: leads to the materials list and the customer profiles, and back to Main.
/// </summary>
public class InventoryController : MonoBehaviour {

	// ----------------------------- Button Callbacks ----------------------------
	public void GoToMain() {
		M1Game.Instance.PlaySound(1);
		SceneTransition.Instance.LoadLevel("Main", SceneTransition.Transition.Dissolve, 0.3f, 0f);
	}

	public void GoToMaterialsList() {
		SceneTransition.Instance.LoadLevel("MaterialsList", SceneTransition.Transition.Dissolve, 0.3f, 0f);
	}

	public void GoToCustomers() {
		SceneTransition.Instance.LoadLevel("Customers", SceneTransition.Transition.Dissolve, 0.3f, 0f);
	}
}
