// Stand-in for UnityEngine's yield instructions, Coroutine and AsyncOperation (engine not available here): the loop reads them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    // An immutable duration in scaled time (cached instances are shared between coroutines).
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal string m_Method;
        internal IEnumerator m_Root;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        // what the coroutine waits for before it resumes
        internal int m_ResumeFrame;
        internal float m_WakeTime = -1f;
        internal Func<bool> m_Until;
        internal Coroutine m_WaitFor;
        internal AsyncOperation m_WaitOp;
        internal bool m_EndOfFrame;

        internal Coroutine() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal float m_Progress;
        internal bool m_IsDone;
        internal string m_SceneName;

        public bool isDone { get { return m_IsDone; } }

        public float progress { get { return m_Progress; } }

        public bool allowSceneActivation { get; set; } = true;

        public int priority { get; set; }
    }
}
