// Stand-in for Behavior Designer's BehaviorTree component (BehaviorDesigner.Runtime): not the vendor's code; only the members the game calls.
// The tree's task graph is an asset that isn't written: the tree holds its variables and runs the tasks put in Tasks as one sequence.
using System;
using System.Collections.Generic;
using System.Reflection;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class BehaviorTree : MonoBehaviour
    {
        public List<Task> Tasks = new List<Task>();
        public bool PauseWhenDisabled { get; set; }
        public bool RestartWhenComplete { get; set; }
        public TaskStatus ExecutionStatus { get; private set; }

        readonly List<SharedVariable> m_Variables = new List<SharedVariable>();
        readonly HashSet<Task> m_Woken = new HashSet<Task>();
        int m_Index;
        bool m_Started, m_Paused;

        public SharedVariable GetVariable(string name) => name == null ? null : m_Variables.Find(v => v.Name == name);

        public void SetVariable(string name, SharedVariable item)
        {
            m_Variables.RemoveAll(v => v.Name == name);
            item.Name = name;
            m_Variables.Add(item);
        }

        public void SetVariableValue(string name, object value)
        {
            var v = GetVariable(name);
            if (v == null)
            {
                SetVariable(name, v = SharedVariable.Create(value?.GetType() ?? typeof(object)));
            }
            v.SetValue(value);
        }

        public void EnableBehavior()
        {
            if (m_Paused)
            {
                m_Paused = false;
                return;
            }
            if (ExecutionStatus == TaskStatus.Running)
            {
                return;
            }
            Wake();
            m_Index = 0;
            m_Started = false;
            ExecutionStatus = TaskStatus.Running;
        }

        public void DisableBehavior(bool pause = false)
        {
            if (ExecutionStatus != TaskStatus.Running)
            {
                return;
            }
            m_Paused = pause;
            if (pause)
            {
                return;
            }
            if (m_Started && m_Index < Tasks.Count)
            {
                m_Started = false;
                Tasks[m_Index].OnEnd();
            }
            ExecutionStatus = TaskStatus.Inactive;
        }

        void OnEnable() => EnableBehavior();

        void OnDisable() => DisableBehavior(PauseWhenDisabled);

        /// <summary>
        /// In this stub the component ticks itself from Unity's Update, runs Tasks as a flat
        /// sequence, and can finish several succeeding tasks in one frame until one returns
        /// Running; in Behavior Designer, trees are ticked by a BehaviorManager component and run
        /// the task graph from the tree's asset.
        /// </summary>
        void Update()
        {
            while (ExecutionStatus == TaskStatus.Running && !m_Paused && Tasks.Count > 0)
            {
                Wake();
                m_Index = Math.Min(m_Index, Tasks.Count - 1);
                var task = Tasks[m_Index];
                if (!m_Started)
                {
                    m_Started = true;
                    task.OnStart();
                }
                var status = task.OnUpdate();
                if (status == TaskStatus.Running || !m_Started)
                {
                    return;
                }
                m_Started = false;
                task.OnEnd();
                if (status == TaskStatus.Success && ++m_Index < Tasks.Count)
                {
                    continue;
                }
                m_Index = 0;
                if (!RestartWhenComplete)
                {
                    ExecutionStatus = status;
                }
                return;
            }
        }

        // Gives each new task its owner and its shared variables (a field takes the tree's variable of its name), then calls OnAwake.
        void Wake()
        {
            foreach (var task in Tasks.ToArray())
            {
                if (task == null || !m_Woken.Add(task))
                {
                    continue;
                }
                task.Owner = this;
                for (var t = task.GetType(); t != typeof(Task); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!typeof(SharedVariable).IsAssignableFrom(f.FieldType))
                        {
                            continue;
                        }
                        var cur = (SharedVariable)f.GetValue(task);
                        var shared = GetVariable(string.IsNullOrEmpty(cur?.Name) ? f.Name : cur.Name);
                        if (shared != null && f.FieldType.IsInstanceOfType(shared))
                        {
                            f.SetValue(task, shared);
                        }
                        else if (cur == null && !f.FieldType.IsAbstract && !f.FieldType.ContainsGenericParameters)
                        {
                            f.SetValue(task, Activator.CreateInstance(f.FieldType));
                        }
                    }
                }
                task.OnAwake();
            }
        }
    }
}
