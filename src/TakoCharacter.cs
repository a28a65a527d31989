/*
 * Controls a guide character sprite. Awake finds its Text, TextLabel and TakoCharacter children
 * once, and later calls swap a texture caption, a label caption or the sprite's expression.
 * Caption changes are animated with iTween, a downward local punch for the bounce and a spring
 * scale-up for the texture. Label text can come from GameDBController by gimmick ID after a short
 * blank, and an expression can revert to the normal sprite after two seconds.
 */
using UnityEngine;
using System.Collections;

public class TakoCharacter : MonoBehaviour {
	private GameObject text;
	private GameObject textLabel;
	private UISprite takoSprite;

	private void Awake(){
		// Children must exist under these exact names, or these lookups fail during Awake.
		text = transform.FindChild ("Text").gameObject;
		textLabel = transform.FindChild ("TextLabel").gameObject;
		takoSprite = transform.FindChild ("TakoCharacter").GetComponent<UISprite> ();
	}

	public void Bounce() {
		// Punches 0.3 down on local y over half a second, then settles back.
		iTween.PunchPosition(gameObject, iTween.Hash("time", 0.5f, "y", -0.3f, "isLocal", true));
	}

	private void TextChange() {
		iTween.ScaleFrom(text, iTween.Hash("time", 0.3f, "x", 0.7f, "y", 0.7f, "easetype", iTween.EaseType.spring, "isLocal", true));
	}

	public void SetText(Texture2D texture) {
		text.GetComponent<UITexture>().mainTexture = texture;
		// Resizes the texture to its pixel size before the scale animation starts.
		text.GetComponent<UITexture>().MakePixelPerfect();

		TextChange();
	}

	public void SetTextLabel(int index){
		StartCoroutine (SetTextLabelTimed (index));
		// SetTextLabelTimed bounces before its first yield as well, so this call starts two
		// punches in the same frame.
		Bounce();
	}

	private IEnumerator SetTextLabelTimed (int index){
		Bounce();
		// Clearing and then waiting 0.1 seconds shows a brief empty label before the new text.
		textLabel.GetComponent<UILabel>().text = string.Empty;
		yield return new WaitForSeconds(0.1f);
		string text = GameDBController.Instance.GetGimmickByID (index);
		// Converts literal backslash-n sequences from the database into real line breaks.
		text = text.Replace ("\\n", "\n");
		textLabel.GetComponent<UILabel>().text = text;
	}

	public void SetTextLabelCustom(string text) {
		textLabel.GetComponent<UILabel> ().text = text;
		Bounce ();
	}

	public void SetExpression(string expressionCode, bool changeBackToNormal) {
		// The sprite name is built from a prefix, e.g. code b selects home_guide_b, and
		// home_guide_a is the face restored later.
		takoSprite.spriteName = "home_guide_" + expressionCode;
		if (changeBackToNormal)
			StartCoroutine (SetExpressionToNormal ());
	}

	private IEnumerator SetExpressionToNormal(){
		yield return new WaitForSeconds (2.0f);
		takoSprite.spriteName = "home_guide_a";
	}
}
