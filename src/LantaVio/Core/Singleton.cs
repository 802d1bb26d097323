namespace LantaVio.Core
{
    /// <summary>
    /// Plain (non-component) singleton: the shared instance is created on first use.
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (null == _instance)
                {
                    _instance = new T();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Drops the shared instance, so the next use of Instance creates a fresh one. Overrides
        /// free what they hold.
        /// </summary>
        public virtual void Release()
        {
            if (ReferenceEquals(_instance, this))
            {
                _instance = null;
            }
        }
    }
}
