// Test base: a blank engine and data folder per test; scenes and prefabs built as the editor would hold them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public abstract class EngineTest : IDisposable
    {
        protected readonly string DataDir;

        protected EngineTest()
        {
            // The engine is reset before the statics are first recorded, so the record taken in
            // the first test holds the statics with no scene loaded.
            EngineLoop.Reset();
            RestoreStatics();
            // Each test gets its own data folder, named by the variable below. Dispose deletes it
            // with everything a test saved there.
            DataDir = Directory.CreateTempSubdirectory("mm_tests").FullName;
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            Directory.Delete(DataDir, true);
        }

        // Each test starts the game anew: the game's static fields (singletons, dialogue and event state) as they stood before
        // the first test, their collections refilled as they were.
        static List<(FieldInfo Field, object Value, object[] Items)> s_Statics;

        static void RestoreStatics()
        {
            // The first call only records, since the statics still hold their start values and
            // there is nothing to restore.
            if (s_Statics == null)
            {
                s_Statics = new List<(FieldInfo, object, object[])>();
                var seen = new HashSet<Type>();
                // The inner loop climbs base types within the game's assembly. seen stops it at a
                // type already walked, so a shared base is recorded once. Open generic types are
                // skipped because their statics cannot be read, and constants are skipped because
                // they have no storage.
                foreach (var type in s_Game.GetTypes())
                    for (Type t = type; t != null && t.Assembly == s_Game && !t.ContainsGenericParameters && seen.Add(t); t = t.BaseType)
                        foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (!f.IsLiteral)
                            {
                                object v = f.GetValue(null);
                                // A collection's items are copied now because the instance itself
                                // is kept and the game fills it later. The restore refills that
                                // same instance from this copy.
                                s_Statics.Add((f, v, v is System.Collections.ICollection c ? System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Cast<object>(c)) : null));
                            }
                return;
            }
            foreach (var (f, v, items) in s_Statics)
            {
                // A readonly static keeps its one instance; only its contents are put back below.
                if (!f.IsInitOnly) f.SetValue(null, v);
                // An array keeps its length and is overwritten in place. A collection that is
                // neither an array, a list nor a dictionary keeps whatever contents the last test
                // left.
                if (v is Array array) Array.Copy(items, array, items.Length);
                else if (v is System.Collections.IList list) { list.Clear(); foreach (var i in items) list.Add(i); }
                else if (v is System.Collections.IDictionary dict) { dict.Clear(); foreach (System.Collections.DictionaryEntry e in items) dict.Add(e.Key, e.Value); }
            }
        }

        protected static void Frames(int n)
        {
            // Tests time their steps in frames; each step runs one engine frame.
            for (int i = 0; i < n; i++) EngineLoop.RunFrame();
        }

        // Loads a scene whose objects the build makes: Awake/OnEnable run once all of them exist, as on a scene load.
        protected static void LoadScene(Action build)
        {
            // The build's exception is caught inside the load and rethrown once the load returns,
            // so a failing build fails the test.
            Exception failed = null;
            SceneManager.RegisterScene("TestScene", () => { try { build(); } catch (Exception e) { failed = e; } });
            SceneManager.LoadScene("TestScene");
            if (failed != null) throw failed;
        }

        // A GameObject with the component, each empty serialized reference filled with a child holding what it names,
        // the game's own components down to a few levels (what the prefab or scene holds; its art is not written).
        protected static T Make<T>(string name = null, int depth = 3) where T : Component
        {
            // The depth counts the levels of the game's own components that are filled in beneath
            // this one.
            var c = new GameObject(name ?? typeof(T).Name).AddComponent<T>();
            Fill(c, depth);
            return c;
        }

        static readonly Assembly s_Game = typeof(TotalMMManager).Assembly;

        protected static void Fill(Component owner, int depth, List<Type> path = null)
        {
            path ??= new List<Type>();
            path.Add(owner.GetType());
            for (Type t = owner.GetType(); t != null && t.Assembly == s_Game; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only fields Unity would serialize (public or [SerializeField]) and that are
                    // not readonly are filled.
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsInitOnly) continue;
                    // Unity's != treats a destroyed object as null, so a destroyed reference is
                    // filled again. A reference set before the call is kept.
                    if (f.GetValue(owner) is Object o && o != null) continue;
                    Type ft = f.FieldType;
                    bool game = ft.Assembly == s_Game;
                    // Engine components are always made. Game components are made only while depth
                    // remains and no type on the path is the field's type or derives from it,
                    // which stops a part from building its owner again.
                    if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && (!game || depth > 0 && !path.Exists(ft.IsAssignableFrom)))
                    {
                        // The RectTransform lets UI components go on the child.
                        var go = new GameObject(f.Name, typeof(RectTransform));
                        go.transform.SetParent(owner.transform, false);
                        if (ft == typeof(GameObject)) { f.SetValue(owner, go); continue; }
                        // A Transform or RectTransform field is answered by the one the child
                        // already has, since a second cannot be added.
                        var c = go.GetComponent(ft) ?? go.AddComponent(ft);
                        if (game) Fill(c, depth - 1, path); else FillParts(c);
                        f.SetValue(owner, c);
                    }
                }
            // The path is shared down the recursion; removing the owner on the way out lets
            // sibling fields build the same types.
            path.RemoveAt(path.Count - 1);
        }

        // The breaker enemy's prefab (table ID 1102) as the editor holds it: its body parts and their collision detecters.
        protected static GameObject BreakerPrefab() => EnemyPrefab<Enemy>("Breaker", 1102);

        // An enemy's prefab as the editor holds it: its table ID, its body parts and their collision detecters.
        protected static GameObject EnemyPrefab<T>(string name, int id) where T : Enemy
        {
            var enemy = AvatarPrefab<T>(name, typeof(EnemyAnimEvent));
            enemy.EnermyID = id;
            enemy.BodyStruct = BasicAvatar.StructOfBody.Whole;
            return enemy.gameObject;
        }

        // An avatar's prefab: its body sprite's parts (the custom render, the given part, its animator) and the collision
        // detecters of its hit box and base point.
        protected static T AvatarPrefab<T>(string name, Type spritePart) where T : BasicAvatar
        {
            var avatar = EngineLoop.CreatePrefab(name, typeof(Rigidbody), typeof(T)).GetComponent<T>();
            Fill(avatar, 0);
            foreach (var part in new[] { typeof(SpriteCustomRender), spritePart, typeof(Animator) })
                avatar.BaseSprite.gameObject.AddComponent(part);
            avatar.LogicCollider.AddComponent<AvaSelfCollDetecter>();
            avatar.BasePoint.gameObject.AddComponent<AvaSelfCollDetecter>();
            return avatar;
        }

        // An engine widget's own parts (a dropdown's caption and item labels).
        static void FillParts(Component c)
        {
            // Only settable component properties declared in the widget's own assembly and still
            // null are filled, each with a new child.
            foreach (var p in c.GetType().GetProperties())
                if (p.CanWrite && p.DeclaringType.Assembly == c.GetType().Assembly && typeof(Component).IsAssignableFrom(p.PropertyType)
                    && !p.PropertyType.IsAbstract && p.GetValue(c) == null)
                {
                    var go = new GameObject(p.Name, typeof(RectTransform));
                    go.transform.SetParent(c.transform, false);
                    p.SetValue(c, go.AddComponent(p.PropertyType));
                }
        }
    }
}
