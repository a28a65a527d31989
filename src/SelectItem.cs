/*
 * Lets the player cycle through one ingredient list and shows the current ingredient's name, icon
 * and owned quantity. The GameObject's name, ItemA, ItemB or ItemC, picks which list loads
 * (category 1, 2 or 3) and which of GameController2's three selected-ingredient slots gets
 * written. Start loads the list and shows the first entry. ClickNext and ClickPrevious step the
 * index with wraparound, refresh the display, write the selection back and play a sound.
 * Quantities come from DBController for the user ID stored in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SelectItem : MonoBehaviour {

	[SerializeField]
	private GameObject itemName;
	[SerializeField]
	private GameObject itemIcon;
	[SerializeField]
	private GameObject itemBlur;
	[SerializeField]
	private UILabel itemQuantity;

	/// <summary>
	/// Stays an empty list when the object's name matches none of the three names, so Start needs a
	/// matching name and at least one ingredient to index element 0.
	/// </summary>
	private List<TableItems> ingredients;
	/// <summary>
	/// Position in ingredients, kept within 0 to Count-1 by the wraparound in ClickNext and
	/// ClickPrevious.
	/// </summary>
	private int ingredientsIndex = 0;

	private void Start() {
		ingredients = new List<TableItems>();
		if(gameObject.name == "ItemA"){
			ingredients = GameDBController.Instance.GetAllIngredients(1);
		}
		

		if(gameObject.name == "ItemB"){
			ingredients = GameDBController.Instance.GetAllIngredients(2);
		}
		if(gameObject.name == "ItemC"){
			ingredients = GameDBController.Instance.GetAllIngredients(3);
		}

		itemBlur.SetActive(false);
		itemName.GetComponent<UILabel>().text = ingredients[ingredientsIndex].name.ToString ();
		itemIcon.GetComponent<UISprite>().spriteName = ingredients[ingredientsIndex].icon.ToString ();
		int quantity = DBController.Instance.GetNumberOfUserItemsByItemID(PlayerPrefs.GetString("UserID"), ingredients[ingredientsIndex].item_id);
		// The quantity 9999999 gets a fixed label, and any other count shows as x plus the number,
		// e.g. 3 becomes x3.
		if(quantity == 9999999){
			itemQuantity.GetComponent<UILabel> ().text = "無限";
		} else {
			itemQuantity.GetComponent<UILabel> ().text = "x" + quantity.ToString();
		}
		
		// Writes the first ingredient into the selection slot, so a default is chosen before any
		// click.
		AssignSelectedIngredient ();
	}

	public void ClickNext() {
		ingredientsIndex ++;
		// Wraps forward: with 4 ingredients, index 3 steps to 4, equals Count, and resets to 0.
		if(ingredientsIndex == ingredients.Count) {
			ingredientsIndex = 0;
		}
		int quantity = DBController.Instance.GetNumberOfUserItemsByItemID(PlayerPrefs.GetString("UserID"), ingredients[ingredientsIndex].item_id);
		if(quantity == 9999999){
			itemQuantity.GetComponent<UILabel> ().text = "無限";
		} else {
			itemQuantity.GetComponent<UILabel> ().text = "x" + quantity.ToString ();
		}

		itemName.GetComponent<UILabel>().text = ingredients[ingredientsIndex].name.ToString ();
		itemIcon.GetComponent<UISprite>().spriteName = ingredients[ingredientsIndex].icon.ToString ();
		AssignSelectedIngredient ();
		StartCoroutine (ItemBlur ());
	}

	public void ClickPrevious() {
		ingredientsIndex --;
		// Wraps backward: from index 0 it goes to -1 and resets to Count-1, e.g. 3 with 4
		// ingredients.
		if(ingredientsIndex < 0) {
			ingredientsIndex = ingredients.Count-1;
		}

		int quantity = DBController.Instance.GetNumberOfUserItemsByItemID(PlayerPrefs.GetString("UserID"), ingredients[ingredientsIndex].item_id);
		if(quantity == 9999999){
			itemQuantity.GetComponent<UILabel> ().text = "無限";
		} else {
			itemQuantity.GetComponent<UILabel> ().text = "x" + quantity.ToString ();
		}

		itemName.GetComponent<UILabel>().text = ingredients[ingredientsIndex].name.ToString ();
		itemIcon.GetComponent<UISprite>().spriteName = ingredients[ingredientsIndex].icon.ToString ();
		AssignSelectedIngredient ();
		StartCoroutine (ItemBlur ());
	}

	/// <summary>
	/// Plays sound 3 through M1Game and ends after one frame.
	/// </summary>
	private IEnumerator ItemBlur() {
		M1Game.Instance.PlaySound (3);
		yield return null;
	}

	private void AssignSelectedIngredient (){
		// These name checks match Start's, so each object writes only the slot for its own list.
		if(gameObject.name == "ItemA"){ 
			GameController2.Instance.selectedIngredient1 = ingredients[ingredientsIndex].item_id;
		}

		if(gameObject.name == "ItemB"){ 
			GameController2.Instance.selectedIngredient2 = ingredients[ingredientsIndex].item_id;
		}

		if(gameObject.name == "ItemC"){
			GameController2.Instance.selectedIngredient3 = ingredients[ingredientsIndex].item_id;
		}
	}
}
