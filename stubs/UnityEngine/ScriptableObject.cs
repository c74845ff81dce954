// Stand-in for the Unity engine: ScriptableObject, the base of data assets.
using System;

namespace UnityEngine
{
    /// <summary>A data asset; CreateInstance sends Awake and OnEnable as Unity does.</summary>
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.InitSerialized(so);
            Engine.SendMessage(so, "Awake");
            Engine.SendMessage(so, "OnEnable");
            return so;
        }
    }
}
