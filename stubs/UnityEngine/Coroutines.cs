// Stand-in for the Unity engine: yield instructions, Coroutine and AsyncOperation.
using System.Collections;

namespace UnityEngine
{
    /// <summary>Base of what a coroutine may yield.</summary>
    public class YieldInstruction
    {
    }

    /// <summary>A running coroutine; resumed by the frame loop in Engine.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal object m_Wait;
        internal int m_WaitFrame;
        internal float m_WaitUntil;
        internal bool m_Done;

        internal Coroutine()
        {
        }
    }

    /// <summary>Suspends a coroutine for the given game seconds.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    /// <summary>Suspends a coroutine until the end of the current frame.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>An operation (e.g. a scene load) completed by the frame loop.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_Progress;

        internal AsyncOperation(bool done)
        {
            m_IsDone = done;
            m_Progress = done ? 1f : 0f;
        }

        public bool isDone { get { return m_IsDone; } }

        public float progress { get { return m_Progress; } }
    }
}
