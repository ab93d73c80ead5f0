/*
 * Sends a wreckage piece to a random point near a given transform with a DOTween move whose
 * duration scales with distance. The trail particle plays during the flight, and the animator's
 * "Stop" bool is set on arrival. Once a move has been decided, Update slows the "Rotate" animation
 * over the flight and restores normal speed in any other state. Despawning clears the flag and
 * animator speed so a pooled instance starts fresh.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class GKK36Wreckage : BasicGizmos
        {
            [Tooltip("尾迹粒子")]
            public GameObject TrailParticle;
            [Tooltip("选择随机落点的半径")]
            public float OffsetRadius = 3f;
            [Tooltip("移动时间")]
            public float MoveTime = 1.8f;
            [Tooltip("移动的基准距离")]
            public float MoveBaseDistance = 4f;
        	[Tooltip("DrK36站立释放技能的位置")]
            public Transform DrK36StandPos;
        
            protected bool hasDecidedMoveTime;
            /// <summary>
            /// Captures the inspector MoveTime on the first move, because MoveTime is overwritten
            /// with the scaled value; later moves scale from this base and not from an earlier
            /// result.
            /// </summary>
            private float? baseMoveTime;
        
            protected Transform TargetBaseTrans;
            protected Vector3 TargetPosition;
        
            protected override void OnSpawned() {
            	base.OnSpawned();
            }
        
            protected override void OnDespawned() {
                base.OnDespawned();
                hasDecidedMoveTime = false;
                GizAnimator.speed = 1;
            }
        
            protected override void Start() {
            	base.Start();
            }
        
            protected override void Update() {
            	base.Update();
                if (hasDecidedMoveTime) {
                    if (GizAnimInfo.IsName("Rotate")) {
                        // Speed falls by 0.8 over MoveTime seconds, e.g. MoveTime 1.8 gives about
                        // 0.44 per second, so from 1 it reaches the 0.2 floor about when the move
                        // ends.
                        if (GizAnimator.speed >= 0.2f) {
                            GizAnimator.speed -= 0.8f / MoveTime * Time.deltaTime;
                        }
                        else {
                            GizAnimator.speed = 0.2f;
                        }
                    }
                    else {
                        GizAnimator.speed = 1;
                    }
                }
            }
        
            public void DecideTargetPosToMove(Transform baseTrans) {
            	TargetBaseTrans = baseTrans;
                
                // X and y come from two separate unit-circle samples, so each axis of the offset
                // lies within plus or minus OffsetRadius.
                var targetOffestVec = new Vector3((UnityEngine.Random.insideUnitCircle * OffsetRadius).x,
                                    (UnityEngine.Random.insideUnitCircle * OffsetRadius).y, 0);
                TargetPosition = TargetBaseTrans.transform.position + targetOffestVec;
                // The ratio uses the distance to the base transform, not to the offset target.
                // Example: 6 units away with base 4 gives 1.5, so MoveTime becomes 1.8 * 1.5 =
                // 2.7; the clamp below keeps the ratio between 1 and 2.
                var distanceMultiRatio = Vector3.Distance(this.transform.position, TargetBaseTrans.position) /
                              MoveBaseDistance;
                if (distanceMultiRatio < 1) {
                	distanceMultiRatio = 1;
                }
                else if (distanceMultiRatio > 2) {
                	distanceMultiRatio = 2;
                }
                if (baseMoveTime == null) {
                    baseMoveTime = MoveTime;
                }
                MoveTime = baseMoveTime.Value * distanceMultiRatio;
                
                // On arrival the animator stops and the trail ends; hasDecidedMoveTime stays true
                // until despawn, so the Update slowdown keeps running.
                transform.DOMove(TargetPosition, MoveTime).OnComplete(() => {
                    GizAnimator.SetBool("Stop", true);
                    TrailParticle.GetComponent<ParticleSystem>().Stop();
                });
                
                hasDecidedMoveTime = true;
                
                TrailParticle.GetComponent<ParticleSystem>().Play();
            }
        }
