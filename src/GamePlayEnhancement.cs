/*
 * Level enhancement that, while applied, hands its configured buffs and passive abilities to the
 * player on dungeon entry and to enemies as they join ActivedEnemies. Apply subscribes four
 * handlers and Unapply removes them, detaches any spawned abilities still installed and resets the
 * player flags so a later Apply grants the player's share again. The player side runs once per
 * Apply. Enemy buffs are deferred to each enemy's OnReady event, while enemy abilities are
 * attached at once, and every spawned ability is tracked for cleanup.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using DungeonManage;
using UnityEngine;
using UnityEngine.AddressableAssets;

public class GamePlayEnhancement : LevelEnhancement
{
    private bool m_RegisteredPlayerBuff;

    private bool m_RegisteredPlayerPAb;

    private List<BasicPassiveAbility> m_SpawnAbilites = new List<BasicPassiveAbility>();

    /// <summary>
    /// Returns this so the call can be chained after creation.
    /// </summary>
    public GamePlayEnhancement Initialize(Info _info)
    {
        base.Information = _info;
        m_SpawnAbilites.Clear();
        return this;
    }

    public override void Apply()
    {
        MainLevelScene instance = MainLevelScene.Instance;
        instance.OnPlayerEnteredDungeon = (Action)Delegate.Combine(instance.OnPlayerEnteredDungeon, new Action(ApplyBuffsToPlayer));
        instance.ActivedEnemies.CollectionChanged += ApplyBuffsToEnemy;
        instance.OnPlayerEnteredDungeon = (Action)Delegate.Combine(instance.OnPlayerEnteredDungeon, new Action(ApplyAbilitiesToPlayer));
        instance.ActivedEnemies.CollectionChanged += ApplyAbilitiesToEnemy;
    }

    public override void Unapply()
    {
        MainLevelScene instance = MainLevelScene.Instance;
        // A new Action built from the same method on the same instance compares equal to the one
        // added in Apply, so Remove finds it.
        instance.OnPlayerEnteredDungeon = (Action)Delegate.Remove(instance.OnPlayerEnteredDungeon, new Action(ApplyBuffsToPlayer));
        instance.ActivedEnemies.CollectionChanged -= ApplyBuffsToEnemy;
        instance.OnPlayerEnteredDungeon = (Action)Delegate.Remove(instance.OnPlayerEnteredDungeon, new Action(ApplyAbilitiesToPlayer));
        instance.ActivedEnemies.CollectionChanged -= ApplyAbilitiesToEnemy;
        // Abilities already detached elsewhere are skipped; only ones still Installed are detached
        // here.
        foreach (BasicPassiveAbility item in m_SpawnAbilites.Where((BasicPassiveAbility n) => n.InstallState == BasicPassiveAbility.StateOfInstall.Installed))
        {
            Debug.LogWarning("[" + base.name + "] @ Unapply 发现未自动卸除的技能");
            item.DetachFromOwner();
        }
        m_RegisteredPlayerBuff = false;
        m_RegisteredPlayerPAb = false;
    }

    private void ApplyBuffsToPlayer()
    {
        // The flag blocks a second grant when OnPlayerEnteredDungeon fires again before Unapply.
        if (!m_RegisteredPlayerBuff)
        {
            {
                foreach (BuffTargetPair item in m_Buffs.Where((BuffTargetPair n) => n.Filter.BasicType == AvatarFilter.BasicAvatarType.Player))
                {
                    Buff buff = SpawnBuff(BuffPrefabBase.GetBuffPre(item));
                    Player playerSc = MainLevelScene.PlayerSc;
                    buff.GetBuffSourceOwner(playerSc);
                    playerSc.CheckBuffAndAdd(buff);
                }
            }
            m_RegisteredPlayerBuff = true;
        }
    }

    private void ApplyBuffsToEnemy(object _sender, NotifyCollectionChangedEventArgs _e)
    {
        // Removals, resets and moves are ignored; only newly added enemies get buffs.
        if (_e.Action != NotifyCollectionChangedAction.Add)
        {
            return;
        }
        foreach (BehavAvatar item in _e.NewItems.OfType<BehavAvatar>())
        {
            // Copied into locals so each OnReady closure keeps its own enemy and buff reference.
            BehavAvatar enemy = item;
            foreach (AssetReferenceGameObject item2 in from n in m_Buffs
                                                       where n.Filter.BasicType == AvatarFilter.BasicAvatarType.Enemy && n.Filter.IsTarget(enemy)
                                                       select n.Buff)
            {
                AssetReferenceGameObject buffRef = item2;
                // The buff is spawned only when the enemy raises OnReady, not when it joins the
                // list.
                enemy.OnReady += delegate
                {
                    Buff buff = SpawnBuff((BuffPrefabBase.GetBuffPre(buffRef.AssetGUID).Asset as GameObject).GetComponent<Buff>());
                    // Compares the exact runtime type name, so a type deriving from PropertyBuff
                    // under another name takes the else branch.
                    if (buff.GetType().Name == "PropertyBuff")
                    {
                        buff.GetBuffSourceOwner(enemy);
                        PropertyBuff propertyBuff = buff as PropertyBuff;
                        // Looks up the configured prefab by name to copy its EffectValue and, for
                        // non-Forever buffs, its DurationTime onto the spawned instance before it
                        // is added.
                        PropertyBuff propertyBuff2 = FindSourcePropertyBuff((BuffPrefabBase.GetBuffPre(buffRef.AssetGUID).Asset as GameObject).GetComponent<Buff>());
                        if (propertyBuff.DurationType == Buff.TypeOfDuration.Forever)
                        {
                            propertyBuff.ChangeBuffProperty(enemy, propertyBuff2.EffectValue);
                        }
                        else
                        {
                            propertyBuff.ChangeBuffProperty(enemy, propertyBuff2.EffectValue, propertyBuff2.DurationTime);
                        }
                        enemy.CheckBuffAndAdd(buff);
                        // Raising a max shield or structure value also refills the enemy's HP to
                        // the new maximum, which assumes the avatar is an Enemy.
                        if ((bool)propertyBuff && (propertyBuff.PropertyType == PropertyBuff.TypeOfProperty.MaxShieldV || propertyBuff.PropertyType == PropertyBuff.TypeOfProperty.MaxStructV))
                        {
                            (enemy as Enemy).UpdateHPToMax();
                        }
                    }
                    else
                    {
                        buff.GetBuffSourceOwner(enemy);
                        enemy.CheckBuffAndAdd(buff);
                    }
                };
            }
        }
    }

    /// <summary>
    /// Spawns a pooled copy of the prefab's GameObject and tells the instance which prefab it came
    /// from.
    /// </summary>
    private Buff SpawnBuff(Buff _buff)
    {
        Buff component = MainLevelScene.Instance.BuffPool.Spawn(_buff.gameObject).GetComponent<Buff>();
        component.GetSourceBuffPrefab(_buff.gameObject);
        return component;
    }

    private void ApplyAbilitiesToPlayer()
    {
        if (!m_RegisteredPlayerPAb)
        {
            {
                foreach (PassiveAbilityTargetPair item in m_PassiveAbilities.Where((PassiveAbilityTargetPair n) => n.Filter.BasicType == AvatarFilter.BasicAvatarType.Player))
                {
                    ApplyAbility(item.PAb, MainLevelScene.PlayerSc);
                }
            }
            m_RegisteredPlayerPAb = true;
        }
    }

    private void ApplyAbilitiesToEnemy(object _sender, NotifyCollectionChangedEventArgs _e)
    {
        if (_e.Action != NotifyCollectionChangedAction.Add)
        {
            return;
        }
        foreach (BehavAvatar item in _e.NewItems.OfType<BehavAvatar>())
        {
            BehavAvatar enemy = item;
            foreach (BasicPassiveAbility item2 in from n in m_PassiveAbilities
                                                  where n.Filter.BasicType == AvatarFilter.BasicAvatarType.Enemy && n.Filter.IsTarget(enemy)
                                                  select n.PAb)
            {
                ApplyAbility(item2, enemy);
            }
        }
    }

    /// <summary>
    /// Makes a per-avatar instance, attaches and equips it, then records it so Unapply can detach
    /// it.
    /// </summary>
    private void ApplyAbility(BasicPassiveAbility _pAb, BasicAvatar _ava)
    {
        BasicPassiveAbility basicPassiveAbility = _pAb.InstanPAb(_ava);
        basicPassiveAbility.AttachToOwner(false);
        basicPassiveAbility.OnEquipedFunc();
        m_SpawnAbilites.Add(basicPassiveAbility);
    }

    /// <summary>
    /// Matches on the name up to the first '(' so "Shock(Clone)" compares as "Shock"; returns the
    /// first match cast with as, giving null when nothing matches or the match is not a
    /// PropertyBuff.
    /// </summary>
    private PropertyBuff FindSourcePropertyBuff(Buff buff)
    {
        for (int num = 0; num < m_Buffs.Count; num++)
        {
            if (buff.gameObject.name.Split('(')[0] == BuffPrefabBase.GetBuffPre(m_Buffs[num]).name)
            {
                return BuffPrefabBase.GetBuffPre(m_Buffs[num]) as PropertyBuff;
            }
        }
        return null;
    }
}
