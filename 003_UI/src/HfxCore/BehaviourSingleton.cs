using UnityEngine;

namespace HfxCore
{
    /// <summary>
    /// A MonoBehaviour with one live instance per T, reached through <see cref="instance"/>. The
    /// instance is the first one to wake in a scene or, when none is there, one created on first
    /// access on a new GameObject; a later copy destroys its own GameObject. <see cref="Init"/> runs
    /// once, when the instance is registered.
    /// </summary>
    public abstract class BehaviourSingleton<T> : MonoBehaviour where T : BehaviourSingleton<T>
    {
        private static T s_Instance;

        public static T instance
        {
            get
            {
                if (s_Instance == null)
                {
                    Object[] found = FindObjectsOfType(typeof(T));
                    if (found.Length > 0)
                    {
                        ((T)found[0]).Register();
                    }
                    else
                    {
                        GameObject go = new GameObject();
                        go.name = typeof(T).Name;
                        // AddComponent wakes the component, which registers it.
                        go.AddComponent<T>();
                    }
                }
                return s_Instance;
            }
        }

        protected virtual void Init()
        {
        }

        private void Awake()
        {
            if (s_Instance != null && s_Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Register();
        }

        private void OnDestroy()
        {
            if (s_Instance == this)
            {
                s_Instance = null;
            }
        }

        private void Register()
        {
            if (s_Instance == this)
            {
                return;
            }
            s_Instance = (T)this;
            Init();
        }
    }
}
