namespace GameKit.MonoBehaviour
{
    /// <summary>
    /// Instance is the first active T found, looked up again once that object is destroyed.
    /// </summary>
    public class MonoBehaviourSingleton<T> : UnityEngine.MonoBehaviour where T : UnityEngine.MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }

                return instance;
            }
        }
    }
}
