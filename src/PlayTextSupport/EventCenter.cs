/*
 * Process-wide registry, reached through GetInstance, that maps event names to combined delegates.
 * Listeners subscribe and unsubscribe by name with a typed UnityAction, and EventTrigger calls the
 * combined listeners for a name with one argument.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace PlayTextSupport
{
    /// <summary>
    /// 事件中心：对话图按事件名通知代码
    /// </summary>
    public class EventCenter : SingleClassBase<EventCenter>
    {
        private readonly Dictionary<string, Delegate> m_EventDic = new Dictionary<string, Delegate>();

        public void AddEventListener<T>(string _name, UnityAction<T> _action)
        {
            // For a new name _old stays null, and combining null with the action yields the action
            // alone.
            m_EventDic.TryGetValue(_name, out Delegate _old);
            m_EventDic[_name] = Delegate.Combine(_old, _action);
        }

        public void RemoveEventListener<T>(string _name, UnityAction<T> _action)
        {
            if (m_EventDic.TryGetValue(_name, out Delegate _old))
            {
                Delegate _rest = Delegate.Remove(_old, _action);
                // Removing the last listener drops the name, so a later trigger logs the
                // missing-listener warning.
                if (_rest == null)
                {
                    m_EventDic.Remove(_name);
                }
                else
                {
                    m_EventDic[_name] = _rest;
                }
            }
        }

        public void EventTrigger<T>(string _name, T _info)
        {
            if (!m_EventDic.TryGetValue(_name, out Delegate _del))
            {
                Debug.LogWarning("EventCenter: no listener for " + _name);
                return;
            }
            // Invoked only when the stored delegate is UnityAction<T>; a name registered with
            // another argument type is skipped without a log.
            if (_del is UnityAction<T> _action)
            {
                try
                {
                    // An exception from a listener is logged and stops the remaining listeners in
                    // that chain, but does not reach the caller.
                    _action(_info);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
