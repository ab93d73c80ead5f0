/*
 * Lazy generic singleton: GetInstance makes one T with its parameterless constructor on the first
 * call and returns that object afterwards.
 */
namespace PlayTextSupport
{
    /// <summary>
    /// 非 MonoBehaviour 单例基类
    /// </summary>
    public class SingleClassBase<T> where T : new()
    {
        private static T m_Instance;

        public static T GetInstance()
        {
            if (m_Instance == null)
            {
                m_Instance = new T();
            }
            return m_Instance;
        }
    }
}
