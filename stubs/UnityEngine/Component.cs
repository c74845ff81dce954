// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour.
namespace UnityEngine
{
    /// <summary>A part attached to a GameObject.</summary>
    public class Component : Object
    {
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
    }

    /// <summary>Base of the game's scripts; messages are called by name.</summary>
    public class MonoBehaviour : Behaviour
    {
    }
}
