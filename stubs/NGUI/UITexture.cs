// Stand-in for NGUI's UITexture (UI plug-in): a widget showing a whole texture.
using UnityEngine;

public class UITexture : UIWidget {
	public Texture2D mainTexture;

	// Sizes the widget to its texture's pixels; nothing is drawn, so nothing to do.
	public void MakePixelPerfect() {
	}
}
