// Stand-in for Unity's Addressables async operations (UnityEngine.ResourceManagement.AsyncOperations): not Unity's code; only the members the game calls. An operation completes on the next frame.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    // The shared state behind the handles (handles are structs that are copied around).
    internal abstract class AsyncOp
    {
        static readonly List<AsyncOp> s_Pending = new List<AsyncOp>();
        int m_StartFrame;

        static AsyncOp()
        {
            EngineLoop.UpdateHooks.Add(Tick);
        }

        public bool Done;
        public bool Released;

        internal void Start()
        {
            m_StartFrame = EngineLoop.FrameCount;
            s_Pending.Add(this);
        }

        static void Tick()
        {
            foreach (AsyncOp op in s_Pending.ToArray())
            {
                if (op.m_StartFrame < EngineLoop.FrameCount)
                {
                    op.Complete();
                }
            }
        }

        internal void Complete()
        {
            if (!s_Pending.Remove(this))
            {
                return;
            }
            Produce();
            Done = true;
            Fire();
        }

        protected abstract void Produce();
        protected abstract void Fire();
    }

    internal sealed class AsyncOp<T> : AsyncOp
    {
        readonly Func<T> m_Make;
        public T Result;
        public Action<AsyncOperationHandle<T>> Completed;

        public AsyncOp(Func<T> make)
        {
            m_Make = make;
        }

        protected override void Produce() => Result = m_Make();

        protected override void Fire()
        {
            Action<AsyncOperationHandle<T>> callbacks = Completed;
            Completed = null;
            if (callbacks == null)
            {
                return;
            }
            foreach (Action<AsyncOperationHandle<T>> cb in callbacks.GetInvocationList())
            {
                try
                {
                    cb(new AsyncOperationHandle<T>(this));
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        readonly AsyncOp<TObject> m_Op;

        internal AsyncOperationHandle(AsyncOp<TObject> op)
        {
            m_Op = op;
        }

        /// <summary>
        /// A handle with no operation gives the default value here, whereas Addressables throws
        /// when Result is read from an invalid handle.
        /// </summary>
        public TObject Result => m_Op != null ? m_Op.Result : default;
        public bool IsDone => m_Op != null && m_Op.Done;

        // Fires when the operation completes, or at once when it already has.
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                if (m_Op == null)
                {
                    return;
                }
                if (IsDone)
                {
                    value(this);
                }
                else
                {
                    m_Op.Completed += value;
                }
            }
            remove
            {
                if (m_Op != null)
                {
                    m_Op.Completed -= value;
                }
            }
        }

        public bool IsValid() => m_Op != null && !m_Op.Released;

        internal void Release()
        {
            if (m_Op != null)
            {
                // Only the flag is set here, so the asset is not unloaded and Result stays
                // readable. Addressables instead drops a reference and may unload the asset once
                // none remain.
                m_Op.Released = true;
            }
        }

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => m_Op != null && !IsDone;
        void IEnumerator.Reset()
        {
        }
    }
}
