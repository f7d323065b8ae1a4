namespace Story
{
    /// <summary>
    /// Kind of a story step. Each value selects the BaseEvent payload of the same name, in the order of those fields.
    /// </summary>
    public enum Event
    {
        Book,
        Narrator,
        ChangeScene,
        UnlockClan
    }
}
