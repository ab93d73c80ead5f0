// Stand-in for Behavior Designer's task classes (BehaviorDesigner.Runtime.Tasks): not the vendor's code; only the members the game calls.
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus { Inactive, Failure, Success, Running }

    public abstract class Task
    {
        BehaviorTree m_Owner;
        protected GameObject gameObject;
        protected Transform transform;

        public BehaviorTree Owner
        {
            get => m_Owner;
            set { m_Owner = value; gameObject = value != null ? value.gameObject : null; transform = value != null ? value.transform : null; }
        }

        public virtual void OnAwake() { }
        public virtual void OnStart() { }
        public virtual TaskStatus OnUpdate() => TaskStatus.Success;
        public virtual void OnEnd() { }
        public virtual void OnConditionalAbort() { }
    }

    public abstract class Action : Task { }

    public abstract class Conditional : Task { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TaskCategoryAttribute : Attribute
    {
        public readonly string Category;
        public TaskCategoryAttribute(string category) { Category = category; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TaskDescriptionAttribute : Attribute
    {
        public readonly string Description;
        public TaskDescriptionAttribute(string description) { Description = description; }
    }
}
