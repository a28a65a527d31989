using UnityEngine;
using System.Collections;

/// <summary>
/// Loads scenes after a delay and the length of the transition; lives across scenes.
/// </summary>
public class SceneTransition : MonoBehaviour {

	public enum Transition { Dissolve }

	private static SceneTransition _instance;
	public static SceneTransition Instance {
		get {
			if(_instance == null) {
				_instance = FindObjectOfType<SceneTransition>();
			}
			return _instance;
		}
	}

	void Awake() {
		DontDestroyOnLoad(gameObject);
	}

	public void LoadLevel(string level, Transition transition, float duration, float delay) {
		StartCoroutine(LoadLevelCoroutine(level, duration, delay));
	}

	IEnumerator LoadLevelCoroutine(string level, float duration, float delay) {
		yield return new WaitForSeconds(delay);
		yield return new WaitForSeconds(duration);
		Application.LoadLevel(level);
	}
}
