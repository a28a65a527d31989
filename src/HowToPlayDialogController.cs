/*
 * Closes the how-to-play panel and reactivates the pause panel when one is assigned.
 */
using UnityEngine;

public class HowToPlayDialogController : MonoBehaviour {
	[SerializeField]
	private GameObject pauseDialog;
	
	public void CloseHowToPlayDialog() {
		if(pauseDialog != null){
			pauseDialog.SetActive(true);
		}
		gameObject.SetActive (false);
	}
}
