// Stand-in for the Unity engine: GameObject.
namespace UnityEngine
{
    /// <summary>A node of the scene holding components.</summary>
    public sealed class GameObject : Object
    {
    }
}
