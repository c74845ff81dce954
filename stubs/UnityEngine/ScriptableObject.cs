// Stand-in for the Unity engine: ScriptableObject, the base of data assets.
namespace UnityEngine
{
    /// <summary>A data asset.</summary>
    public class ScriptableObject : Object
    {
    }
}
