// Stand-in for Stan's Android Native SA_StatusBar: keeps the debug status text.
/// <summary>
/// A debug status line. Keeps the text; nothing is shown.
/// </summary>
public static class SA_StatusBar
{
	public static string text { get; set; }
}
