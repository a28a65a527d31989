// Stand-in for NGUI's UIWidget (UI plug-in): the base of labels, sprites and textures, holding
// plain state only; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public int depth;
	public float alpha = 1f;

	// Asks NGUI to redraw the widget; with nothing drawn there is nothing to do.
	public void MarkAsChanged() {
	}
}
