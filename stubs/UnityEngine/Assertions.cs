// Stand-in for the Unity engine: the UnityEngine.Assertions namespace, imported by a script that uses nothing from it.
namespace UnityEngine.Assertions
{
    /// <summary>Unity's assertion helpers; no member is called by the game.</summary>
    public static class Assert
    {
    }
}
