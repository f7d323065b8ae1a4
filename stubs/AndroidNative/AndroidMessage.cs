// Stand-in for Stan's Android Native AndroidMessage: a native message box that is not shown.
/// <summary>
/// A native message box with an OK button. Nothing is shown.
/// </summary>
public class AndroidMessage
{
	/// <summary>
	/// Creates the message box.
	/// </summary>
	public static AndroidMessage Create(string title, string message)
	{
		return new AndroidMessage();
	}
}
