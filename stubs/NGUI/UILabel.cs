// Stand-in for NGUI's UILabel: keeps its text.
/// <summary>
/// A text widget. Keeps the text the code sets.
/// </summary>
public class UILabel : UIWidget
{
	/// <summary>
	/// The text shown.
	/// </summary>
	public string text = "";
}
