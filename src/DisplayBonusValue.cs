/// <summary>
/// Plain pair of a text key and its already formatted value string.
/// </summary>
public class DisplayBonusValue
{
    public string Text;
    public string Value;

    public DisplayBonusValue(string textLocKey, string value)
    {
        Text = textLocKey;
        Value = value;
    }
}
