/*
 * Loads the lock-effect prefab through Addressables on Awake and spawns the lock effect from the
 * level's effect pool at LockEffectPos, either at once or after the load finishes. The spawned
 * EffectAnimObj is kept in MyLockEffect, and its sorting is synced to cover this object. The
 * unlocking and unlocked setters then drive bools on its animator, and DireDespawnLockEffect
 * returns it to the pool. The box itself opens through the "OpenBox" bool on this object's
 * animator.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class FakeLootBox : BasicGizmos
        {
        
            
        	[Tooltip("全息锁特效 pre")]
            public AssetReferenceGameObject LockEffectPre;
            [Tooltip("全息锁特效的位置")]
            public Transform LockEffectPos;
            protected EffectAnimObj MyLockEffect;
        
            /// <summary>
            /// Handlers added here wait for the async prefab load; after it completes they run once
            /// and are then removed.
            /// </summary>
            public event Action OnEffectPreLoadComplet;
            private void Awake() {
            	if (!LockEffectPre.Asset) {
                    // The load starts only when no asset is loaded yet, so an already loaded
                    // reference adds no second callback.
                    LockEffectPre.LoadAssetAsync().Completed += res => {
                        OnEffectPreLoadComplet?.Invoke();
        
                        // Clearing after the invoke drops every queued handler, so each queued
                        // spawn runs exactly once.
                        OnEffectPreLoadComplet = null;
                    };
                }
            }
        
            public void BeOpened() {
            	GizAnimator.SetBool("OpenBox", true);
            }
        
            public void SpawnMyLockEffect() {
                if (LockEffectPre == null || LockEffectPos == null) {
                    return;
                }
                if (!LockEffectPre.Asset) {
                    // While the prefab is still loading, the spawn is deferred to Awake's
                    // completion callback instead of using an empty Asset.
                    OnEffectPreLoadComplet += SpawnLockEffect;
                }
                else {
                    SpawnLockEffect();
                }
            }
        
            protected void SpawnLockEffect() {
            	// The pooled prefab must carry an EffectAnimObj; the setter and despawn methods
            	// below act on this stored instance.
            	MyLockEffect = MainLevelScene.EffectPool.Spawn(LockEffectPre.Asset as GameObject).GetComponent<EffectAnimObj>();
                MyLockEffect.transform.position = LockEffectPos.position;
                MyLockEffect.SyncRenderSortWithAnObj(this, EffectAnimObj.TypeOfSyncWithObjSort.CoverTarget);
            }
        
            public void SetLockEffectUnlocking(bool toggle) {
                // Before a spawn or after a despawn this does nothing, and so does
                // SetLockEffectUnlocked.
                if (MyLockEffect == null) {
                    return;
                }
                MyLockEffect.MyAnimator.SetBool("Unlocking", toggle);
            }
        
            public void SetLockEffectUnlocked() {
                if (MyLockEffect == null) {
                    return;
                }
                MyLockEffect.MyAnimator.SetBool("Unlocked", true);
            }
        
            public void DireDespawnLockEffect() {
                // IsSpawned stops a second despawn of an instance the pool already holds; nulling
                // the field turns the setters into no-ops.
                if (MyLockEffect && MainLevelScene.EffectPool.IsSpawned(MyLockEffect.transform)) {
                	MainLevelScene.EffectPool.Despawn(MyLockEffect.transform);
                    MyLockEffect = null;
                }
            }
        }
