/*
 * Drives the pause panel. It mirrors the stored SFX preference in a pair of toggle buttons and
 * hands resuming to GameController2. It also swaps to a confirmation or how-to-play panel. While
 * the confirmation panel is open, the colliders on the listed UI items are disabled so they ignore
 * input, and they are re-enabled when it is dismissed. Returning to the main scene restores normal
 * time scale, waits briefly and loads the scene.
 */
using UnityEngine;
using System.Collections;

public class PauseDialogController : MonoBehaviour {
	[SerializeField]
	private GameObject btnSoundON;
	[SerializeField]
	private GameObject btnSoundOFF;
	[SerializeField]
	private GameObject btnHowToPlay;
	[SerializeField]
	private GameObject btnContinueGame;
	[SerializeField]
	private GameObject btnBackToMain;
	[SerializeField]
	private GameObject confirmDialog;
	[SerializeField]
	private GameObject howToPlayDialog;

	[SerializeField]
	private GameObject[] UIItems;

	private void OnEnable() {

		// A missing SFX key reads as 0, so sound shows as off until SoundOn stores 1.
		if(PlayerPrefs.GetInt("SFX") == 1) {
			btnSoundON.SetActive(true);
			btnSoundOFF.SetActive(false);
		}
		else
		{
			btnSoundON.SetActive(false);
			btnSoundOFF.SetActive(true);
		}
	}

	public void SoundOn() {
		PlayerPrefs.SetInt("SFX", 1);
		btnSoundON.SetActive(true);
		btnSoundOFF.SetActive(false);
	}

	public void SoundOff() {
		PlayerPrefs.SetInt("SFX", 0);
		btnSoundON.SetActive(false);
		btnSoundOFF.SetActive(true);
	}

	public void ContinueGame() {
		// Resuming is delegated to GameController2's PauseGame rather than handled here.
		GameController2.Instance.PauseGame ();
	}

	public void ConfirmQuit() {
		// Each UIItems entry needs a Collider, since the GetComponent result is used directly.
		foreach (GameObject go in UIItems) {
			go.GetComponent<Collider> ().enabled = false;
		}
		confirmDialog.SetActive(true);
	}

	public void ConfirmQuitNo() {
		foreach (GameObject go in UIItems) {
			go.GetComponent<Collider> ().enabled = true;
		}
		confirmDialog.SetActive(false);
	}

	public void BackToMain() {
		// WaitForSeconds runs on scaled time, so the scale is set to 1 first and the 0.2 second
		// wait can elapse at normal speed.
		Time.timeScale = 1.0f;
		StartCoroutine(BackToMainCoroutine());
	}

	private IEnumerator BackToMainCoroutine(){
		yield return new WaitForSeconds (0.2f);
		gameObject.SetActive (false);
		Application.LoadLevel("Main");
	}

	public void GoToHowToPlay() {
		gameObject.SetActive (false);
		howToPlayDialog.SetActive (true);
	}
}
