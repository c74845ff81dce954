// Stand-in for the Unity engine: UnityEngine.Object, the root of every engine object.
namespace UnityEngine
{
    /// <summary>Base of every engine object; a destroyed object compares equal to null.</summary>
    public class Object
    {
        public string name { get; set; }
    }
}
