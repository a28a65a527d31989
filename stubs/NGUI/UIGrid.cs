// Stand-in for NGUI's UIGrid (UI plug-in): lays its children out in a grid. Nothing is drawn, so
// the layout is left as it is.
using UnityEngine;

public class UIGrid : MonoBehaviour {
	public void Reposition() {
	}
}
