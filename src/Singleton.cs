/// <summary>
/// One lazily made instance of T, shared by every caller.
/// </summary>
public class Singleton<T> where T : class, new()
{
    private static T m_instance = null;

    public static T Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new T();
            }
            return m_instance;
        }
    }
}
