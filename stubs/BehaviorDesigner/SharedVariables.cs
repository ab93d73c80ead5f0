// Stand-in for Behavior Designer's shared variables (BehaviorDesigner.Runtime): not the vendor's code; only the types the game uses.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public abstract class SharedVariable
    {
        public string Name { get; set; }
        public abstract object GetValue();
        public abstract void SetValue(object value);

        static Dictionary<Type, Type> s_Named;

        // A new variable holding the given value: the named Shared* class for its type if there is one, else SharedVariable<T>.
        internal static SharedVariable Create(Type valueType)
        {
            string stubs = typeof(SharedVariable).Assembly.GetName().Name;
            s_Named ??= AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == typeof(SharedVariable).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == stubs))
                .SelectMany(a => a.GetTypes())
                .Where(t => !t.IsAbstract && t.BaseType is { IsGenericType: true } b && b.GetGenericTypeDefinition() == typeof(SharedVariable<>))
                .ToDictionary(t => t.BaseType.GetGenericArguments()[0]);
            var type = s_Named.TryGetValue(valueType, out var named) ? named : typeof(SharedVariable<>).MakeGenericType(valueType);
            return (SharedVariable)Activator.CreateInstance(type);
        }
    }

    public class SharedVariable<T> : SharedVariable
    {
        protected T mValue;
        public T Value { get => mValue; set => mValue = value; }
        public override object GetValue() => mValue;
        /// <summary>
        /// SetValue turns null into default(T) and converts a value of another type with
        /// Convert.ChangeType, whereas Behavior Designer casts the object straight to T, so there a
        /// value of another type throws.
        /// </summary>
        public override void SetValue(object value) => mValue = value is T v ? v : value == null ? default : (T)Convert.ChangeType(value, typeof(T));
        public override string ToString() => mValue == null ? "null" : mValue.ToString();
    }

    public class SharedBool : SharedVariable<bool> { }
    public class SharedVector3 : SharedVariable<Vector3> { }
    public class SharedGameObject : SharedVariable<GameObject> { }
    public class SharedTransform : SharedVariable<Transform> { }
    public class SharedAudioClip : SharedVariable<AudioClip> { }
    public class SharedGameObjectList : SharedVariable<List<GameObject>> { }
    public class SharedTransformList : SharedVariable<List<Transform>> { }
    public class SharedFloatList : SharedVariable<List<float>> { }
}
