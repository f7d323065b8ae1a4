/// <summary>
/// Tests, sets and clears bits of an enum-like value by unboxing it to int, so T must box as an int
/// or an int-based enum; anything else throws InvalidCastException.
/// </summary>
public static class FlagsHelper
{
	public static bool IsSet<T>(T flags, T flag) where T : struct
	{
		int lValue = (int)(object)flags;
		int lFlag = (int)(object)flag;
		return (lValue & lFlag) != 0;
	}
	public static void Set<T>(ref T flags, T flag) where T : struct
	{
		int lValue = (int)(object)flags;
		int lFlag = (int)(object)flag;
		flags = (T)(object)(lValue | lFlag);
	}
	public static void Unset<T>(ref T flags, T flag) where T : struct
	{
		int lValue = (int)(object)flags;
		int lFlag = (int)(object)flag;
		flags = (T)(object)(lValue & ~lFlag);
	}
}
