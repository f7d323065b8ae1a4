namespace Constants
{
    /// <summary>
    /// Kind of a mission asset: a flight mission, or a book (story) entry that is replayed for a cost once Closed.
    /// </summary>
    public enum MissionType
    {
        Mission,
        Book
    }
}
