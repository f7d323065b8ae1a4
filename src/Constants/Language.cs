namespace Constants
{
    /// <summary>
    /// Languages the player can pick. Saved by name under Settings.LANGUAGE, so renaming a value loses the
    /// saved choice.
    /// </summary>
    public enum Language
    {
        English,
        Czech
    }
}
