// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A part attached to a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return (object)m_GameObject != null ? m_GameObject.m_Transform : null; } }

        public bool CompareTag(string tag)
        {
            return m_GameObject.CompareTag(tag);
        }

        public Component GetComponent(Type type)
        {
            return m_GameObject.GetComponent(type);
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            m_GameObject.GetComponentsInChildren(results);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            m_GameObject.GetComponentsInChildren(includeInactive, results);
        }

        public T GetComponentInParent<T>()
        {
            return m_GameObject.GetComponentInParent<T>();
        }
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if ((object)mb != null && mb.m_Awoken && !m_Destroyed && m_GameObject.activeInHierarchy)
                {
                    if (value)
                    {
                        Engine.SendEnable(mb);
                    }
                    else
                    {
                        Engine.SendDisable(mb);
                    }
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && !m_Destroyed && m_GameObject.activeInHierarchy; }
        }
    }

    /// <summary>Base of the game's scripts; messages (Awake, Start, Update...) are called by name.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_EnableSent;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartRoutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            object r = Engine.CallByName(this, methodName, new object[0]);
            return Engine.StartRoutine(this, r as IEnumerator, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.StopRoutines(this, c => c.m_Routine == routine);
        }

        public void StopCoroutine(string methodName)
        {
            Engine.StopRoutines(this, c => c.m_MethodName == methodName);
        }

        public void StopAllCoroutines()
        {
            Engine.StopRoutines(this, c => true);
        }

        /// <summary>
        /// No check is made on repeatRate here, so a rate of zero or less makes the method run
        /// every frame from the first call on. Unity rejects such a rate with an exception instead.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }
    }
}
