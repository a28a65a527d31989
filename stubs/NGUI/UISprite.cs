// Stand-in for NGUI's UISprite (UI plug-in): a widget showing a sprite of an atlas, by name.
public class UISprite : UIWidget {
	public string spriteName = string.Empty;
}
