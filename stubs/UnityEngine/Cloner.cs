// Stand-in for Unity's Object.Instantiate copying: not Unity's code; clones a GameObject's hierarchy, its components' data and the references inside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly Dictionary<Type, bool> s_Plain = new Dictionary<Type, bool>();
        static readonly object Fresh = new object();

        internal static T Clone<T>(T original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot) where T : Object
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // Objects without a GameObject get a shallow memberwise copy here, so their
                // arrays, lists and other references stay shared with the original, unlike Unity,
                // which copies their serialized data into the new instance.
                var copy = (Object)s_MemberwiseClone.Invoke(original, null);
                copy.m_Name = original.name + "(Clone)";
                return (T)copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component src, Component dst)>();
            GameObject go = CloneTree(srcGo, map, pairs);
            go.m_Name = srcGo.name + "(Clone)";
            foreach (var (src, dst) in pairs)
                CopyFields(src, dst, src.GetType(), map, 0);
            Transform st = srcGo.transform, t = go.transform;
            t.SetParentRaw(parent);
            if (pos.HasValue)
            {
                t.position = pos.Value;
                t.rotation = rot.Value;
            }
            else if (parent == null || worldStays)
            {
                t.position = st.position;
                t.rotation = st.rotation;
            }
            EngineLoop.RefreshTree(go);
            return (T)(object)(original is GameObject ? go : map[original]);
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, src.transform is RectTransform, false)
            {
                layer = src.layer,
                tag = src.tag,
                m_ActiveSelf = src.m_ActiveSelf
            };
            map[src] = go;
            Transform st = src.transform, t = go.transform;
            map[st] = t;
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            if (st is RectTransform sr && t is RectTransform r)
            {
                r.m_AnchorMin = sr.m_AnchorMin;
                r.m_AnchorMax = sr.m_AnchorMax;
                r.m_Pivot = sr.m_Pivot;
                r.m_SizeDelta = sr.m_SizeDelta;
            }
            foreach (var c in src.m_Components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                go.m_Components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in st.m_Children)
            {
                var cc = CloneTree(child.gameObject, map, pairs).transform;
                cc.m_Parent = t;
                t.m_Children.Add(cc);
            }
            return go;
        }

        // A value type made only of numbers and enums: copied as it is.
        static bool Plain(Type t)
        {
            if (t.IsPrimitive || t.IsEnum) return true;
            if (!t.IsValueType) return false;
            if (!s_Plain.TryGetValue(t, out var plain))
            {
                s_Plain[t] = plain = true;
                foreach (var f in t.GetFields(Fields))
                    if (!Plain(f.FieldType)) plain = false;
                s_Plain[t] = plain;
            }
            return plain;
        }

        static FieldInfo[] FieldsOf(Type type)
        {
            if (!s_Fields.TryGetValue(type, out var fs))
            {
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                    list.AddRange(t.GetFields(Fields));
                s_Fields[type] = fs = list.ToArray();
            }
            return fs;
        }

        // Copies the data of an object's fields: values, strings, arrays, lists and [Serializable] classes by value, Unity objects remapped into the clone;
        // runtime machinery (delegates, dictionaries, other classes) keeps what the clone's constructor made, as a fresh instance in Unity would.
        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map, int depth)
        {
            // Every instance field except constants is copied, readonly and [NonSerialized] fields
            // included; Unity serializes neither kind, so its clone keeps what the constructor set
            // for them.
            foreach (var f in FieldsOf(type))
            {
                if (f.IsLiteral) continue;
                var v = CopyValue(f.GetValue(src), map, depth);
                if (v != Fresh) f.SetValue(dst, v);
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var c) ? c : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (v is Delegate || depth > 10) return Fresh;
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array a)
            {
                var et = t.GetElementType();
                if (typeof(Delegate).IsAssignableFrom(et)) return Fresh;
                if (Plain(et) || et == typeof(string)) return a.Clone();
                var arr = Array.CreateInstance(et, a.Length);
                map[v] = arr;
                for (int i = 0; i < a.Length; i++)
                {
                    var e = CopyValue(a.GetValue(i), map, depth + 1);
                    arr.SetValue(e == Fresh ? null : e, i);
                }
                return arr;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (typeof(Delegate).IsAssignableFrom(t.GetGenericArguments()[0])) return Fresh;
                var src = (IList)v;
                var list = (IList)Activator.CreateInstance(t, src.Count);
                map[v] = list;
                foreach (var item in src)
                {
                    var e = CopyValue(item, map, depth + 1);
                    list.Add(e == Fresh ? null : e);
                }
                return list;
            }
            if (t.IsValueType)
            {
                if (Plain(t) || (t.Namespace != null && t.Namespace.StartsWith("System"))) return v;
                object box = Activator.CreateInstance(t);
                CopyFields(v, box, t, map, depth + 1);
                return box;
            }
            // Behavior Designer serializes its tasks and variables itself: each instance gets its own too.
            bool tree = v is BehaviorDesigner.Runtime.Tasks.Task || v is BehaviorDesigner.Runtime.SharedVariable;
            if (!tree && (!t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(object).Assembly || (t.Namespace != null && t.Namespace.StartsWith("System"))))
                return Fresh;
            // A new instance takes the serialized data; what isn't serialized (UnityEvent's runtime listeners...) is its constructor's.
            object copy = t.GetConstructor(Fields, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            map[v] = copy;
            CopyFields(v, copy, t, map, depth + 1);
            return copy;
        }
    }
}
