// Stand-in for Unity's coroutine and async types (YieldInstruction, Coroutine, WaitFor*, AsyncOperation): not Unity's code; only what the game uses.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_WaitFrame;
        internal double m_Due;
        internal bool m_Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) => m_Seconds = seconds;
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSecondsRealtime(float time) => m_Seconds = time;
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) => m_Predicate = predicate;
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) => m_Predicate = predicate;
        public override bool keepWaiting => m_Predicate();
    }

    // Completes on the next frame (a scene load: once allowSceneActivation is true); handlers added after completion run at once.
    public class AsyncOperation : YieldInstruction
    {
        internal readonly int m_Frame = Time.s_Frame;
        internal Action m_Activate;
        bool m_Done;
        Action<AsyncOperation> m_Completed;

        internal AsyncOperation(Action activate = null)
        {
            m_Activate = activate;
            EngineLoop.s_AsyncOps.Add(this);
        }

        public bool isDone => m_Done;
        public float progress => m_Done ? 1f : Time.s_Frame > m_Frame ? 0.9f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// The priority is stored, but nothing here reads it, unlike Unity, which uses it to order
        /// pending async operations.
        /// </summary>
        public int priority { get; set; }

        public event Action<AsyncOperation> completed
        {
            add { if (m_Done) EngineLoop.Guard(() => value(this)); else m_Completed += value; }
            remove => m_Completed -= value;
        }

        internal void Complete()
        {
            EngineLoop.s_AsyncOps.Remove(this);
            if (m_Activate != null) EngineLoop.Guard(m_Activate);
            m_Done = true;
            var handlers = m_Completed;
            m_Completed = null;
            if (handlers != null) EngineLoop.Guard(() => handlers(this));
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal ResourceRequest(Object asset) => this.asset = asset;
        public Object asset { get; }
    }
}
