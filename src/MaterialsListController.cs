/*
 * Lists the player's materials. Start loads all item rows for the stored UserID, and
 * PopulateScrollView clones a slot template for each row of type 10, filling in its count, icon
 * and name before laying out the grid.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialsListController : MonoBehaviour {

	[HeaderAttribute("GUI")]
	[SerializeField] GameObject header;
	[SerializeField] GameObject btnBack;
	[SerializeField] GameObject cover;
	[SerializeField] GameObject scrollView;
	[SerializeField] GameObject scrollBar;
	List<UserItemsTable> slots;

	private static MaterialsListController _instance; 
	public static MaterialsListController Instance {
        get {
            if(_instance == null) {
                _instance = FindObjectOfType<MaterialsListController>();
            }
            return _instance;
        }
    }
	void Start () {
		slots = DBController.Instance.GetAllUserItems(PlayerPrefs.GetString("UserID"));
		cover.SetActive(false);
		scrollView.SetActive(false);
		scrollBar.SetActive(false);
		PopulateScrollView();
	}
	void PopulateScrollView() {
		// The prefab is instantiated once as a template for AddChild and destroyed after the loop.
		GameObject slotPrefab = Instantiate(Resources.Load("MaterialSlot")) as GameObject;
		for (int i = 0 ; i < slots.Count ; i++) {
			if (slots[i].type == 10) {
				GameObject slot = NGUITools.AddChild(scrollView, slotPrefab);
				slot.name = slots[i].ToString();
				// A quantity of exactly 9999999 is shown as a fixed label instead of a count; any
				// other value prints as "x" followed by the number.
				if(slots[i].quantity == 9999999) {
					slot.transform.FindChild("Amount").transform.FindChild("Label").GetComponent<UILabel>().text = "無限";
				} else {
					slot.transform.FindChild("Amount").transform.FindChild("Label").GetComponent<UILabel>().text = "x" + slots[i].quantity;
				}
				slot.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = GameDBController.Instance.GetItemIconByID(slots[i].item_id).ToString();
				slot.transform.FindChild("Name").transform.FindChild("Label").GetComponent<UILabel>().text = GameDBController.Instance.GetItemNameByID(slots[i].item_id).ToString();
			}
		}
		// The view stays hidden while slots are added; ResetPosition and Reposition then lay out
		// the filled grid.
		scrollView.SetActive(true);
		scrollBar.SetActive(true);
		scrollView.GetComponent<UIScrollView>().ResetPosition();
		scrollView.GetComponent<UIGrid>().Reposition();
		Destroy (slotPrefab);
		slotPrefab = null;
	}
	public void GoToMain() {
		M1Game.Instance.PlaySound(1);
		SceneTransition.Instance.LoadLevel("Inventory", SceneTransition.Transition.Dissolve, 0.3f, 0f);
	}
}
