// Test base for the main level: its data managers loaded as the scene holds them, plus what a test's scene adds.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Game.Tests
{
    public abstract class LevelTest : EngineTest
    {
        protected MainLevelScene Level;

        protected void LoadMainLevel(Action more = null, params GameObject[] gearPrefabs)
        {
            var gearText = ScriptableObject.CreateInstance<GearTextData>();
            gearText.data = new Dictionary<int, GearTextData.GearTextContainer[]>();
            DataPreLoad.EquipmentPreList = new List<GameObject>(gearPrefabs);
            LoadScene(() =>
            {
                Set(Make<TotalMMManager>(depth: 0), "m_GearTextData", gearText);
                Make<LootManager>(depth: 0);
                Make<BattleInfoShowMng>(depth: 0);
                Make<CurrencyMng>(depth: 0);
                Make<BuffPrefabBase>(depth: 0);
                Level = Make<MainLevelScene>(depth: 0);
                more?.Invoke();
            });
            Frames(1);
        }

        // A serialized field the inspector sets.
        protected static void Set(object o, string field, object value)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(o, value); return; }
            }
            throw new MissingFieldException(o.GetType().Name, field);
        }
    }
}
