// Stand-in for NGUI's UITweener (UI plug-in): the base of NGUI's tweens. Plain state, no animation:
// playing jumps straight to the end.
using UnityEngine;

public class UITweener : MonoBehaviour {
	public int tweenGroup;
	// 0 at the beginning, 1 at the end.
	public float tweenFactor;

	public void ResetToBeginning() {
		tweenFactor = 0f;
	}

	public void PlayForward() {
		tweenFactor = 1f;
	}

	public void Play() {
		PlayForward();
	}
}
