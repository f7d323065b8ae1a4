using System.Text;

/// <summary>
/// Converts the cloud-save text to and from bytes as UTF-8.
/// </summary>
public static class StringByteConversion
{
    public static string GetString(byte[] bytes)
    {
        return Encoding.UTF8.GetString(bytes);
    }

    public static byte[] GetBytes(string text)
    {
        return Encoding.UTF8.GetBytes(text);
    }
}
