using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// Downloads the asset bundles from the server into the data folder at boot, showing the percent
/// done, then launches the game; lives across scenes.
/// </summary>
public class AssetBundleManager : MonoBehaviour {

	private static AssetBundleManager _instance;
	public static AssetBundleManager Instance {
		get {
			if(_instance == null) {
				_instance = FindObjectOfType<AssetBundleManager>();
			}
			return _instance;
		}
	}

	[SerializeField] string[] bundleNames = new string[] { "characters", "ingredients", "other", "voices" };

	void Awake() {
		DontDestroyOnLoad(gameObject);
	}

	public void DownloadAssetBundles() {
		StartCoroutine(DownloadAssetBundlesCoroutine());
	}

	IEnumerator DownloadAssetBundlesCoroutine() {
		InitController.Instance.percent.gameObject.SetActive(true);
		for(int i = 0; i < bundleNames.Length; i++) {
			WWW www = new WWW(M1Game.Instance.ServerURL + "/AssetBundles/" + bundleNames[i]);
			yield return www;
			File.WriteAllBytes(Application.persistentDataPath + "/" + bundleNames[i], www.bytes);
			InitController.Instance.updatePercentage(100f * (i + 1) / bundleNames.Length);
		}
		InitController.Instance.Launch();
	}
}
