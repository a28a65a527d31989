/*
 * Shows a customer portrait with a speech bubble: SetText opens the bubble with a pop animation,
 * SetExpression swaps the portrait texture, and coroutines later restore the base texture or hide
 * the bubble.
 */
using UnityEngine;
using System.Collections;

public class CustomerCharacter : MonoBehaviour {
	private GameObject bubble;
	private UILabel text;
	void Awake() {
		bubble = transform.FindChild ("SpeechBubble").gameObject;
		text = transform.FindChild ("SpeechBubble").transform.FindChild ("TextLabel").GetComponent<UILabel> ();
	}

	/// <summary>
	/// Animates the bubble from 0.8 scale back to its current local scale over 0.3 s.
	/// </summary>
	void Bounce() {
		iTween.ScaleFrom (bubble, iTween.Hash ("time", .3f, "x", 0.8f, "y", 0.8f, "z", 0.8f, "easetype", iTween.EaseType.spring,
			"isLocal",true));
	}

	public void SetText(string input) {
		bubble.SetActive (true);
		text.text = input;
		Bounce ();
	}

	public void SetExpression(string expressionCode, bool changeBackToNormal) {
		// Every trailing 'a' is trimmed from the filename before the expression code is appended,
		// e.g. "xa" with code "b" loads "Characters/xb".
		Texture2D charaTex = Instantiate(Resources.Load("Characters/"+ GameDBController.Instance.GetCharacterFilenameByID(PlayerPrefs.GetInt("CurrentCharacter")).TrimEnd(new char[]{'a'})+expressionCode))
			as Texture2D;

		// Destroys the previous instantiated copy before replacing it.
		Destroy (GetComponent<UITexture> ().mainTexture);
		GetComponent<UITexture> ().mainTexture = charaTex;
		if (changeBackToNormal) {
			StartCoroutine (SetExpressionToNormal ());
		}

	}

	/// <summary>
	/// After 1.5 s, reloads the untrimmed base filename and also hides the bubble.
	/// </summary>
	IEnumerator SetExpressionToNormal() {
		yield return new WaitForSeconds (1.5f);
		Texture2D charaTex = Instantiate(Resources.Load("Characters/"+ GameDBController.Instance.GetCharacterFilenameByID(PlayerPrefs.GetInt("CurrentCharacter"))))
			as Texture2D;
		
		Destroy (GetComponent<UITexture> ().mainTexture);
		GetComponent<UITexture> ().mainTexture = charaTex;
		bubble.SetActive (false);
	}

	public void HideBubble(float delay) {
		StartCoroutine (HideBubbleCoroutine (delay));
	}

	IEnumerator HideBubbleCoroutine(float delay) {
		yield return new WaitForSeconds (delay);
		bubble.SetActive (false);
	}
}
