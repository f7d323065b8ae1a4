// Stand-in for Stan's Android Native SA_Singleton<T>: a lazily created single instance.
/// <summary>
/// Gives the one instance of a manager, created on first use. There is no native side behind it.
/// </summary>
public abstract class SA_Singleton<T> where T : SA_Singleton<T>, new()
{
	private static T m_Instance;

	public static T Instance
	{
		get
		{
			if (m_Instance == null)
				m_Instance = new T();
			return m_Instance;
		}
	}
}
