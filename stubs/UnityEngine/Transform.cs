// Stand-in for the Unity engine: Transform and RectTransform.
namespace UnityEngine
{
    /// <summary>Position and hierarchy of a GameObject.</summary>
    public class Transform : Component
    {
    }

    /// <summary>A transform with a rectangle, for UI.</summary>
    public sealed class RectTransform : Transform
    {
    }
}
