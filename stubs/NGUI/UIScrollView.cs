// Stand-in for NGUI's UIScrollView (UI plug-in): a scrollable area. Nothing is drawn or scrolled,
// so resetting the position does nothing.
using UnityEngine;

public class UIScrollView : MonoBehaviour {
	public void ResetPosition() {
	}
}
