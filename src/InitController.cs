/*
 * Runs the startup screen. It hides the loading widgets, asks the server for the game mode when a
 * connection exists, and then either loads game data or shows a blocking alert whose OK button
 * quits the app. Other components call ShowCaution, StartAssetBundleDownload, updatePercentage and
 * Launch to step the screen through caution, download progress and the move to the title scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleSQL;
using Prime31;

public class InitController : MonoBehaviour {

	private static InitController _instance;
	public static InitController Instance
	{
		get
		{
			if (!_instance) {
				_instance = FindObjectOfType(typeof(InitController)) as InitController;
			}
						
			return _instance;
		}
	}
	
	[SerializeField] public UILabel percent;
	[SerializeField] private GameObject caution;
	[SerializeField] public GameObject loadingBall;
	[SerializeField] public GameObject loadingLabel1;
	[SerializeField] public GameObject loadingLabel2;

	private bool maintenanceMode = false;
	
	// Use this for initialization
	
	void Start() {
		caution.SetActive(false);
		percent.gameObject.SetActive(false);
		loadingBall.SetActive (false);
		loadingLabel1.SetActive (false);
		loadingLabel2.SetActive (false);
		
		// Without a connection nothing further happens here, and the screen stays with every
		// widget hidden.
		if (M1Game.Instance.CheckInternetConnection()) { // If there's internet
			StartCoroutine(GetGameModeData ());
		}
	}

	private IEnumerator GetGameModeData() {
		WWW request = new WWW(M1Game.Instance.ServerURL + "/api/api.php?action=get_game_mode");
		yield return request;
		if(string.IsNullOrEmpty(request.error))
		{
			Debug.Log("Game mode received from server.");
			// Only the exact body 0 means normal play; any other text, including an empty body, is
			// treated as maintenance.
			if (request.text == "0"){
				maintenanceMode = false;
				GameDBController.Instance.LoadGameData();
			} else {
				maintenanceMode = true;
				Debug.Log("We are in maintenance mode.");
				Prime31.EtceteraAndroidManager.alertButtonClickedEvent += noDataErrorButtonClicked;
				Prime31.EtceteraAndroid.showAlert("メンテナンス中", "メンテナンス中です。OKを押してアプリを終了し、しばらくたってからお試しください。", "OK");
			}
		} else {
			Debug.Log("No data received from server.");
			// Both alert paths share one handler, which quits when OK is tapped.
			Prime31.EtceteraAndroidManager.alertButtonClickedEvent += noDataErrorButtonClicked;
			Prime31.EtceteraAndroid.showAlert("エラー", "データの受信に問題があります。OKを押してアプリを終了し、再度お試しください。", "OK");
		}
	}

	void noDataErrorButtonClicked(string tappedButton) {
        if (tappedButton == "OK")
            Application.Quit();
	}

	public void ShowCaution() {
		caution.SetActive(true);
		percent.gameObject.SetActive(false);
		loadingBall.SetActive (true);
		loadingLabel1.SetActive (true);
		loadingLabel2.SetActive (false);
	}

	public void StartAssetBundleDownload() {
		caution.SetActive(false);
		AssetBundleManager.Instance.DownloadAssetBundles();
	}

	public void updatePercentage(float value)
	{
			// Rounds to the nearest whole number, so 42.6 is shown as 43%.
			percent.text = Mathf.Round (value) + "%";
	}

	public void Launch()
	{
		StartCoroutine(LaunchCoroutine());
	}

	private IEnumerator LaunchCoroutine(){
		// Holds the screen for a second before the 0.3-second dissolve into the Title scene.
		yield return new WaitForSeconds(1.0f);
		SceneTransition.Instance.LoadLevel("Title", SceneTransition.Transition.Dissolve, 0.3f, 0f);
	}

	void Update() {
		 // Negative z rotation at 500 degrees per second, scaled by frame time so the speed does
		 // not depend on frame rate.
		 loadingBall.transform.Rotate(0,0,-500*Time.deltaTime);
	}

}
