// Stand-in for Unity's serializer, in the one way the game relies on: a component or asset it creates never holds a null
// serialized array, list, string or [Serializable] object (they are empty), as after Unity deserializes it. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedDefaults
    {
        const int MaxDepth = 7;

        internal static void Fill(object owner, int depth = 0)
        {
            for (Type t = owner.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(field.IsPublic || field.IsDefined(typeof(SerializeField))) || field.IsInitOnly
                        || (field.Attributes & FieldAttributes.NotSerialized) != 0 || field.GetValue(owner) != null)
                        continue;
                    object value = Empty(field.FieldType, depth);
                    if (value != null) field.SetValue(owner, value);
                }
        }

        static object Empty(Type type, int depth)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray && type.GetArrayRank() == 1) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (depth >= MaxDepth || !type.IsClass || type.IsAbstract || typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type)
                || (type.Attributes & TypeAttributes.Serializable) == 0 || type.Assembly == typeof(object).Assembly || type.GetConstructor(Type.EmptyTypes) == null)
                return null;
            object value = Activator.CreateInstance(type);
            Fill(value, depth + 1);
            return value;
        }
    }
}
