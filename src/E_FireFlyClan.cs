/// <summary>
/// Colors
/// </summary>
public enum E_FireFlyClan
{
    /// <summary>
    /// LogToFile casts list indices to this enum, so the order here is the index order.
    /// </summary>
    Green,
    Blue,
    Red,
    Purple,
    Cyan,
    Yellow
}
