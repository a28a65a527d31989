// Stand-in for NGUI's UILabel (UI plug-in): a widget showing a text.
public class UILabel : UIWidget {
	public string text = string.Empty;
}
