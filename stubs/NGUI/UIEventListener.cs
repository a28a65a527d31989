// Stand-in for NGUI's UIEventListener (UI plug-in): holds the click delegate of a GameObject. The
// engine stand-in's host fires a click by calling onClick(gameObject).
using UnityEngine;

public class UIEventListener : MonoBehaviour {
	public delegate void VoidDelegate(GameObject go);
	public VoidDelegate onClick;

	// The GameObject's listener, added to it if it has none yet.
	public static UIEventListener Get(GameObject go) {
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) {
			listener = go.AddComponent<UIEventListener>();
		}
		return listener;
	}
}
