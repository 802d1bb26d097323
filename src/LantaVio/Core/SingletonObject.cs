using UnityEngine;

namespace LantaVio.Core
{
    /// <summary>
    /// Component singleton. On first use it takes a live instance from the scene, else it creates
    /// a GameObject named after the type with the component on it. The object is kept across
    /// level loads, and a destroyed instance is created again on the next use.
    /// </summary>
    public class SingletonObject<T> : MonoBehaviour where T : SingletonObject<T>
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                // Unity's == treats a destroyed object as null.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }
    }
}
