/*
 * Casts a pooled laser beam from its own position as three parallel raycasts, stops the beam at
 * the nearest accepted obstacle or avatar, and stretches its sprite and box collider to that
 * length. SetTowardVec drives each re-aim: it runs SetRay on the head ray, then on each child in
 * DerivedBounceRayList in order, and then CheckMyBounceRayOnTransChanged spawns or ends children.
 * Each child starts at the previous ray's CurrentImpactInfor end point and follows its reflected
 * direction. Hits are applied in OnTriggerEnter on the resized collider, and a recycled child
 * removes itself from its head ray's list.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;
using System.Collections;
using System.Linq;
namespace Projectile
{
    public class LaserRayPro : BasicProjectile
    {
        /// <summary>
        /// Used as a half-width: the side raycasts start RayWidth above and below the centre line,
        /// and the collider height is RayWidth * 2.
        /// </summary>
        [HideInInspector] public float RayWidth;

        
        /// <summary>
        /// Spawned in OnSpawned from HitObsEffectPre and moved to the beam's end on every SetRay.
        /// </summary>
        protected EffectAnimObj m_RayEndImpactEffect;

        [Header("专有参数")]
        [Tooltip("射线最大长度")] public float RayMaxDistance;
        /// <summary>
        /// Period in seconds for ContinueDmgTimer, changed only through UpdateDmgBreak.
        /// </summary>
        protected float m_ContinueDmgBreak;
        /// <summary>
        /// Stopped and cleared in OnDespawned so a running timer does not carry into the next
        /// pooled life.
        /// </summary>
        protected Coroutine m_OnlineDmgTimer;
        /// <summary>
        /// SetRay resizes this along local x from the ray origin to the beam length, and
        /// OnTriggerEnter reacts to whatever it overlaps.
        /// </summary>
        public BoxCollider CurBoxCollider;
        [HideInInspector]
        public List<BasicAvatar> TargetList = new List<BasicAvatar>();
        [HideInInspector]
        public Dictionary<BasicAvatar, EffectAnimObj> TargetEffectDict = new Dictionary<BasicAvatar, EffectAnimObj>();
        [HideInInspector]
        public List<BasicProjectile> ImpactedProList = new List<BasicProjectile>();
        /// <summary>
        /// Tiny box tested at the ray origin in SetRay to tell whether the beam starts inside a
        /// target.
        /// </summary>
        protected Vector3 m_CheckBoxHalfSize = new Vector3(0.01f, 0.01f, 0.01f);//用于断点检测，这边用0.01的方盒

        /// <summary>
        /// Result of the last SetRay; the next ray in a bounce chain reads EndPosition,
        /// NextJumpOrient and LastImpactCenter from it.
        /// </summary>
        [HideInInspector] public ImpactInfor CurrentImpactInfor;

        #region 特效
        [Tooltip("用于光效叠加")] public SpriteRenderer BlenderSprite;
        [Tooltip("激光末端烟尘特效")] public GameObject RayEndSomkeEffect;
        protected EffectAnimObj m_SpawnedSmokeEffect;

        /// <summary>
        /// SetRay overwrites this from the sprite's sorting order; the blend sprite draws at +1 and
        /// the end effects at +10.
        /// </summary>
        protected int m_BaseSortorder = 0;

        #endregion

        #region 反射相关
        /// <summary>
        /// Only a head ray accepts children and spawns bounce rays; OnRecycle resets the flag.
        /// </summary>
        [HideInInspector] public bool IsHeadRay;
        /// <summary>
        /// Order is chain order: element 0 starts at the head's impact, and element i starts at
        /// element i-1's impact.
        /// </summary>
        [HideInInspector] public List<LaserRayPro> DerivedBounceRayList = new List<LaserRayPro>();
        /// <summary>
        /// Set only on a non-head ray, so OnRecycle can take it out of its head's list.
        /// </summary>
        protected LaserRayPro MyHeadLaserRay = null;
        #endregion

        #region 逻辑相关
        /// <summary>
        /// OnTriggerEnter never damages this breakable object; the raycasts in SetRay do not check
        /// it.
        /// </summary>
        public IBreakableObj IgnoreBunker;//忽略特定掩体
        #endregion
        /// <summary>
        /// IsLaserRayPro is set before base.OnSpawned so the flag is already in place while base
        /// setup runs; the assignments after it override what base may have set.
        /// </summary>
        protected override void OnSpawned(SpawnPool pool)
        {
            IsLaserRayPro = true;
            base.OnSpawned(pool);
            
            CanBeChangedTrack = false;
            CanTrack = false;
            ProSpawnState = StateOfProSpawn.Spawned;
            ProjectileType = TypeOfProjectile.MeleeRange;

            StartCoroutine(ShowSprite());



            ProjectileAnimEvent m_AnimEvent;

            if (HitObsEffectPre)
            {
                // The effect prefab is looked up by name through EffectLoader first, and the
                // serialized prefab is the fallback.
                GameObject temPre = EffectLoader.GetEffectObj(HitObsEffectPre.name);
                temPre = temPre ? temPre : HitObsEffectPre;

                m_RayEndImpactEffect = MainLevelScene.EffectPool.Spawn(temPre).GetComponent<EffectAnimObj>();
                m_RayEndImpactEffect.transform.SetParent(MainLevelScene.EffectPool.transform);
            }


            if (RayEndSomkeEffect)
            {
                GameObject temPre = EffectLoader.GetEffectObj(RayEndSomkeEffect.name);
                temPre = temPre ? temPre : RayEndSomkeEffect;
                m_SpawnedSmokeEffect = MainLevelScene.EffectPool.Spawn(temPre).GetComponent<EffectAnimObj>();
            }

            

            // Lets the sprite's animation events call back into this projectile.
            m_AnimEvent = MySprite.GetComponent<ProjectileAnimEvent>();
            if (m_AnimEvent)
            {
                m_AnimEvent.AssignProjectile(this);
            }


            // Hits from the previous pooled life must not count toward the first damage break.
            TargetHitThisBreak.Clear();
        }


        protected override void OnDespawned()
        {



            // Teardown order: stop timers, recycle the end effects, fade per-target effects, clear
            // the lists, and only then run base.OnDespawned.
            TriggerOnDespawnRR();

            StopCoroutine(ShowSprite());

            if (m_OnlineDmgTimer!=null)
            {
                StopCoroutine(m_OnlineDmgTimer);
                m_OnlineDmgTimer = null;
            }

            // The IsSpawned checks keep an effect that the pool has already reclaimed from being
            // recycled a second time.
            if (null != m_RayEndImpactEffect && MainLevelScene.EffectPool.IsSpawned( m_RayEndImpactEffect.transform))
            {
                m_RayEndImpactEffect.TriggerRecycleOutside();
            }
            if (null != m_SpawnedSmokeEffect && MainLevelScene.EffectPool.IsSpawned(m_SpawnedSmokeEffect.transform))
            {
                m_SpawnedSmokeEffect.DisappearSelf();
            }

            foreach (var effect in TargetEffectDict.Values)
            {
                if (effect != null)
                {
                    effect.DisappearSelf();
                }
            }

            TargetEffectDict.Clear();
            TargetList.Clear();

            base.OnDespawned();
        }

        #region 反弹相关
        /// <summary>
        /// SetRay reads m_BaseSortorder from the sprite again at its start, so a value set here
        /// lasts only until the next SetRay.
        /// </summary>
        public void UpdateBaseSortorder(int newSortorder)
        {
            m_BaseSortorder = newSortorder;
        }
        #endregion

        public virtual void UpdateDmgBreak(float newDmgBreak)
        {
            m_ContinueDmgBreak = newDmgBreak;
        }
        protected IEnumerator ShowSprite()
        {
            yield return new WaitForSeconds(Time.deltaTime);
        }

        public void AssignAsHeadRay()
        {
            IsHeadRay = true;
        }

        /// <summary>
        /// Ignored on a non-head ray and for a ray already listed; the new ray is appended, so list
        /// order follows spawn order, and the child is linked back to this head.
        /// </summary>
        public void GetMyDerivedBounceRay(LaserRayPro ray)
        {
            if (!IsHeadRay)
            {
                return;
            }

            if (!DerivedBounceRayList.Contains(ray))
            {
                DerivedBounceRayList.Add(ray);
                ray.GetMyHeadLaserRay(this);
            }
        }

        /// <summary>
        /// The back-link is made only from a non-head ray to a head ray.
        /// </summary>
        protected void GetMyHeadLaserRay(LaserRayPro ray)
        {
            if(IsHeadRay)
            {
                return;
            }

            if(!ray.IsHeadRay)
            {
                return;
            }

            MyHeadLaserRay = ray;
        }

        /// <summary>
        /// base.FixedUpdate is not called, so the transform sync is the only per-physics-step work.
        /// </summary>
        protected override void FixedUpdate()
        {
            SyncTransformWithATransOnFixUpdate();

            
        }

        /// <summary>
        /// The head ray passes (-1000, -1000) as the last impact centre so that no obstacle near
        /// the origin is filtered out; a non-head ray passes its own stored LastImpactCenter.
        /// </summary>
        public override void SetTowardVec(Vector3 assignVec)
        {
            base.SetTowardVec(assignVec);

            if(ProSpawnState == StateOfProSpawn.Despawned)
            {
                return;
            }


            //生成前向射线逻辑
            SetRay(transform.position, assignVec, IsHeadRay ? new Vector3(-1000, -1000) : CurrentImpactInfor.LastImpactCenter);//如果是头部射线则初始上一碰撞点为一个极小值

            //生成其他子射线逻辑


            if (IsHeadRay)
            {
                LaserRayPro tempParent = this;
                // The order matters: each SetRay rewrites that ray's CurrentImpactInfor, which the
                // next child reads. For example, if the head hits a wall at A and reflects to d1,
                // child 0 is cast from A along d1, and child 1 from child 0's new end.
                for (int I = 0; I < DerivedBounceRayList.Count; I++)
                {
                    if (I>=1)
                    {
                        tempParent = DerivedBounceRayList[I - 1];
                    }

                    DerivedBounceRayList[I].SetRay(tempParent.CurrentImpactInfor.EndPosition, 
                        tempParent.CurrentImpactInfor.NextJumpOrient,
                        tempParent.CurrentImpactInfor.LastImpactCenter);
                }

                // After the existing chain is re-cast, children are added while the last ray still
                // bounces, and those after a stopped ray are ended.
                CheckMyBounceRayOnTransChanged();
            }
        }

        /// <summary>
        /// Bouncing needs CanBounce or BouncePermitByOutside; the second test repeats the first and
        /// adds the head-ray requirement.
        /// </summary>
        protected void CheckMyBounceRayOnTransChanged()
        {
            if(!CanBounce && !BouncePermitByOutside)
                return;

            if (!IsHeadRay|| (!CanBounce && !BouncePermitByOutside))
            {
                return;
            }

            //检测是否本物体是主动创建物体并且如果要反弹，只有玩家射出的才可以反弹
            bool isCheckPass = false;
            // Only a Weapon owner with a launch act passes; PAbAct and every other owner type
            // return without changing the chain.
            switch (OwnerType)
            {
                case TypeOfOwner.Weapon:
                    if (RelaWLaunchAct)
                    {
                        isCheckPass = true;
                    }
                    break;
                case TypeOfOwner.PAbAct:
                    
                    break;
                default:
                    break;
            }

            if (!isCheckPass)
            {
                return;
            }


            // New rays continue from the last existing child, or from the head when the list is
            // empty.
            LaserRayPro parentRay = this;
            if (DerivedBounceRayList.Count >= 1)
            {
                parentRay = DerivedBounceRayList[DerivedBounceRayList.Count - 1];
            }


            
            if(parentRay.CurrentImpactInfor.ContinueBouncy && //原head射线反弹继续
                !SpawnInObsFlag && //原head射线没有被障碍生成在内部
                DerivedBounceRayList.Count < CurMaxBounceTimes )//原head射线碰撞最大次数小于存储的当前最大数值
            {//生成新射线
                bool continueFlag = false;
                int I = 0;
                

                // For example, with CurMaxBounceTimes 3 and one existing child, up to 2 rays are
                // spawned; the loop stops earlier once a new ray's SetRay returns false.
                int targetBounceCount = CurMaxBounceTimes - DerivedBounceRayList.Count;
               

                continueFlag = parentRay.CurrentImpactInfor.ContinueBouncy;

                GameObject bounceObj = null;
                switch (OwnerType)
                {
                    case TypeOfOwner.Weapon:
                        bounceObj = RelaWLaunchAct.TheProPre;
                        break;
                    case TypeOfOwner.PAbAct:
                       
                        break;
                    default:
                        break;
                }
                // Without the weapon's projectile prefab, this ray's own GameObject is used as the
                // spawn prefab.
                if(bounceObj== null)
                {
                    bounceObj = gameObject;
                }
                while (continueFlag && I< targetBounceCount)
                {
                    

                    LaserRayPro raypro = m_MySpawnPool.Spawn(bounceObj).GetComponent<LaserRayPro>();
                    switch (OwnerType)
                    {
                        case TypeOfOwner.Weapon:
                            // Registering with the launch act lets the weapon track the bounce ray
                            // like its own spawned projectiles.
                            raypro.InitDataByWeapon(RelativeWeapon, RelaWLaunchAct);
                            RelaWLaunchAct.AddExtraSpawnedProByOutside(raypro);
                            break;
                        case TypeOfOwner.PAbAct:

                            break;
                        default:
                            break;
                    }



                    // The link is made before SetRay, and CanThrough and the size properties are
                    // copied from the head; the argument named xScale is written to localScale.y.
                    GetMyDerivedBounceRay(raypro);
                    if (CanThrough)
                    {
                        raypro.CanThrough = true;
                    }

                    raypro.SetRaySizeProperty(RayMaxDistance, RayWidth, MySpriteRenderer.size.y, 1f);


                    // SetRay's return value decides whether another ray follows, and the new ray
                    // becomes the parent of the next one.
                    continueFlag = raypro.SetRay(parentRay.CurrentImpactInfor.EndPosition, parentRay.CurrentImpactInfor.NextJumpOrient, parentRay.CurrentImpactInfor.LastImpactCenter);
                    parentRay = raypro;
                  
                    I++;


                }
            }


            if(DerivedBounceRayList.Count > 0)
            {//回收多余子射线

                // Trimming: if the head itself stops bouncing, every child is ended; otherwise the
                // first child (the last one excluded) whose ContinueBouncy is false keeps its
                // place and all after it are ended. For example, with 4 children where child 1
                // stops, firstDelIndex becomes 2 and children 2 and 3 are ended. If none stops,
                // firstDelIndex stays at Count and nothing is removed.
                int lastDAROrderIndex = DerivedBounceRayList.Count;
                int firstDelIndex = DerivedBounceRayList.Count;
                if (!CurrentImpactInfor.ContinueBouncy)
                {
                    firstDelIndex = 0;

                }
                else
                {
                    for (int J = 0; J < DerivedBounceRayList.Count - 1; J++)
                    {
                        if (!DerivedBounceRayList[J].CurrentImpactInfor.ContinueBouncy)
                        {
                            lastDAROrderIndex = J;
                            break;
                        }
                    }
                    

                    if(lastDAROrderIndex+1 < DerivedBounceRayList.Count)
                    {
                        firstDelIndex = lastDAROrderIndex + 1;
                    }
                    
                   
                }



                // Rays are copied out first so iteration stays stable even if ending a ray changes
                // DerivedBounceRayList, as OnRecycle does.
                List<LaserRayPro> delRays = new List<LaserRayPro>();
                for (int I = firstDelIndex; I<DerivedBounceRayList.Count ; I++)
                {
                    delRays.Add(DerivedBounceRayList[I]);
                }




                for (int I = 0; I < delRays.Count; I++)
                {
                    delRays[I].EnterTheEndOfPro(TypeOfProEndLife.Naturally);

                    switch (OwnerType)
                    {
                        case TypeOfOwner.Weapon:

                            RelaWLaunchAct.RemoveSpawnedProByOutside(delRays[I]);
                            break;
                        case TypeOfOwner.PAbAct:

                            break;
                        default:
                            break;
                    }

                }

                // Removal runs from the back so indices still to visit stay valid; only entries
                // that remain at or after firstDelIndex are removed.
                for (int I = DerivedBounceRayList.Count - 1; I >= firstDelIndex; I--)
                {
                    DerivedBounceRayList.RemoveAt(I);
                }
                
            }


        }

        /// <summary>
        /// The sprite's y size is the beam's image thickness, and the blend sprite is kept the same
        /// size so the two images overlap.
        /// </summary>
        public void SetRaySizeProperty(float maxDis, float rayWidth, float rayImageWidth, float xScale)
        {
            RayMaxDistance = maxDis;
            RayWidth = rayWidth;
            transform.localScale = new Vector3(transform.localScale.x, xScale, transform.localScale.z);
            MySpriteRenderer.size = new Vector2(MySpriteRenderer.size.x, rayImageWidth);//两个射线img同步修改
            if (BlenderSprite)
            {
                BlenderSprite.size = MySpriteRenderer.size;
            }

        }


        #region 射线判定相关
        /// <summary>
        /// 返回值表示是否可以继续检测
        /// </summary>
        public bool SetRay(Vector3 rayStartPositon, Vector3 rayOrient, Vector3 LastImpactCenter)
        {
            // Returns true only when the beam ended on an obstacle it can reflect from; it also
            // writes CurrentImpactInfor and resizes the sprite, collider and end effects.
            List<IBreakableObj> breakableWallList = new List<IBreakableObj>();
            List<GameObject> breakableObjList = new List<GameObject>();

            List<BreakAbleGizmos> breakableGizmosList = new List<BreakAbleGizmos>();
            List<BasicAvatar> effectDamageTargetList = new List<BasicAvatar>();

            // Sorting is re-read each cast so the blend sprite stays one above the beam sprite.
            m_BaseSortorder = MySpriteRenderer.sortingOrder;
            if(BlenderSprite)
            {
                BlenderSprite.sortingOrder = m_BaseSortorder + 1;
            }
            


            // The beam is flattened to z = 0 and faces rayOrient, so the sprite and collider
            // extend along local +x.
            transform.position = new Vector3(rayStartPositon.x, rayStartPositon.y, 0);
            this.transform.right = new Vector3(rayOrient.x, rayOrient.y, 0);

            Vector3 endPos = Vector3.zero;

            // A ray spawned inside an obstacle casts nothing; it gets the fixed length
            // RayLengthOnSpawnInObs and never bounces.
            if (SpawnInObsFlag)
            {
                endPos = transform.position + rayOrient * RayLengthOnSpawnInObs;

                CurrentImpactInfor.ContinueBouncy = false;
                CurrentImpactInfor.EndPosition = endPos;
            }
            else
            {

                bool isCorrectImpact = false;

                // Index 0 is the centre line, 1 is offset by +RayWidth along up, and 2 by
                // -RayWidth; these indices later pick the start point and the end-point
                // correction.
                Vector3[] rayStartPoints = new Vector3[3] { rayStartPositon, rayStartPositon + RayWidth * transform.up, rayStartPositon - RayWidth * transform.up };


                Debug.DrawRay(rayStartPositon, rayOrient * 100);
                Debug.DrawRay(rayStartPositon + RayWidth * transform.up, rayOrient * 100);
                Debug.DrawRay(rayStartPositon - RayWidth * transform.up, rayOrient * 100);

                RaycastHit[][] allHitResults = new RaycastHit[3][];

                for (int I = 0; I < 3; I++)
                {
                    // Hits are sorted by distance so each ray's inner loop below visits the
                    // nearest hit first.
                    allHitResults[I] = Physics.RaycastAll(rayStartPoints[I],
                       transform.right, RayMaxDistance, RayDetectLayer.value).OrderBy((RaycastHit h) => h.distance).ToArray();
                }

                //碰撞返回的Hit存储
                List<RaycastHit> obsOnlyResults = new List<RaycastHit>();
                //各个碰撞hit的射线标号
                List<int> raycastTimes = new List<int>();

                // Each Vector2Int stores (ray index, hit index) into allHitResults, and -1 means
                // nothing found.
                Vector2Int nearestWall = new Vector2Int(-1, -1);
                Vector2Int nearestBunker = new Vector2Int(-1, -1);
                Vector2Int nearestAvatar = new Vector2Int(-1, -1);


                bool isWall = false;

                int curRayMaskVal = 0;
                #region 按层处理
                for (int J = 0; J < 3; J++)
                {
                    for (int I = 0; I < allHitResults[J].Length; I++)
                    {
                        // Checks that the hit's layer bit is in TargetLayer; every collider on
                        // those layers is expected to carry AvaSelfCollDetecter.
                        curRayMaskVal = 1 << allHitResults[J][I].collider.gameObject.layer;
                        if ((curRayMaskVal & TargetLayer.value) == curRayMaskVal)
                        {

                            BasicAvatar tempAvatar = allHitResults[J][I].collider.gameObject.GetComponent<AvaSelfCollDetecter>().RelativeAva;
                            // The Count == 0 condition keeps at most one avatar: the nearest
                            // qualifying hit on the lowest-index ray that has one, which is not
                            // always the nearest over all three rays.
                            if (!effectDamageTargetList.Contains(tempAvatar) && //物体没有受到持续伤害
                                IgnoredAva != tempAvatar && //不被忽略
                                tempAvatar.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Alive &&
                                effectDamageTargetList.Count == 0)
                            {
                                //受击本体存储
                                if(nearestAvatar.x == -1)
                                nearestAvatar = new Vector2Int(J, I);
                               
                                effectDamageTargetList.Add(tempAvatar);

                                
                                
                            }
                            // Target-layer hits never count as obstacles, whether or not they were
                            // kept.
                            continue;
                        }

                        if (11 == allHitResults[J][I].collider.gameObject.layer)
                        {
                            // A Bunker-tagged collider with IBreakableObj is only recorded here,
                            // and only the first one found; it enters the obstacle list later, and
                            // only if it is nearer than the terrain hit.
                            isWall = allHitResults[J][I].collider.gameObject.CompareTag("Bunker");
                            if (isWall)
                            {
                                IBreakableObj bunker = allHitResults[J][I].collider.gameObject.GetComponent<IBreakableObj>();
                                if (bunker == null)
                                    continue;

                                if (breakableWallList.Contains(bunker) || breakableWallList.Count != 0)
                                {
                                    continue;
                                }

                                nearestBunker = new Vector2Int(J, I);//不论如何，保存最近的一个掩体碰撞体
                                breakableWallList.Add(bunker);
                                breakableObjList.Add(allHitResults[J][I].collider.gameObject);
                                
                                continue;
                            }



                            if (allHitResults[J][I].collider.gameObject.CompareTag("TerrainObs") ||
                                isWall)
                            {
                                    //根据障碍X或者Y值依次检测。因为这边判定的是矩形，所以只需要前面两个轴对比就可以
                                    float curXoffset = Mathf.Abs(allHitResults[J][I].collider.transform.position.x - LastImpactCenter.x);
                                    float curYoffset = Mathf.Abs(allHitResults[J][I].collider.transform.position.y - LastImpactCenter.y);


                                    //实验用条件
                                    if (curXoffset > 0.01f && curYoffset > 0.01f ||
                                        curXoffset > 2 ||
                                        curYoffset > 2)
                                    {
                                        obsOnlyResults.Add(allHitResults[J][I]);
                                        raycastTimes.Add(J);

                                        // Only the first accepted obstacle per ray is kept, so
                                        // obsOnlyResults holds at most one entry per ray and
                                        // raycastTimes records which ray it came from.
                                        break;//到此结束掩体检测，因为都是射向向量的检测
                                    }
                            }
                        }

                        if (20 == allHitResults[J][I].collider.gameObject.layer)
                        {
                            var breakAbleGizmos = allHitResults[J][I].collider.transform.GetComponent<BreakAbleGizmos>();

                            if (breakAbleGizmos)
                            {
                                breakableGizmosList.Add(breakAbleGizmos);
                            }

                        }
                    }
                }
                #endregion


                float obsDis = Vector3.Distance(rayStartPositon, endPos);
                float curAvaDis = RayMaxDistance;
                float curWallDis = RayMaxDistance;
                int nearestLayer = -1;
                int nearestRayIndex = -1;
                // The first entry's distance is measured from the centre start point, whichever
                // ray produced it.
                if (obsOnlyResults.Count != 0)
                {
                    nearestLayer = raycastTimes[0];
                    nearestRayIndex = 0;
                    curAvaDis = Vector3.Distance(obsOnlyResults[0].point, rayStartPoints[0]);
                    curWallDis = Vector3.Distance(obsOnlyResults[0].point, rayStartPoints[0]);

                }

                // A bunker nearer than that terrain hit replaces all terrain candidates with that
                // bunker's hits, taken from the ray that found it and from the rays after it.
                if (breakableWallList.Count != 0 && Vector3.Distance(rayStartPoints[0], allHitResults[nearestBunker.x][nearestBunker.y].point) < curWallDis)
                {
                    obsOnlyResults.Clear();
                    raycastTimes.Clear();

                    for (int J = nearestBunker.x; J < 3; J++)
                    {
                        for (int I = 0; I < allHitResults[J].Length; I++)
                        {

                            if (allHitResults[J][I].collider.gameObject == breakableObjList[0])
                            {

                                raycastTimes.Add(J);
                                obsOnlyResults.Add(allHitResults[J][I]);
                                nearestRayIndex = 0;
                                nearestLayer = 0;
                            }
                        }

                    }


                    if (obsOnlyResults.Count != 0)
                    {
                        nearestLayer = raycastTimes[0];
                        nearestRayIndex = 0;
                    }
                }

                //寻找最近的障碍物
                for (int I = 1; I < obsOnlyResults.Count; I++)
                {
                    float curObsOnlyRes = Vector3.Distance(obsOnlyResults[I].point, rayStartPoints[I]);


                    //碰撞点求得的距离略小于下一个射点的距离，则视作射线还未碰撞进入玩家矩形体。
                    if (curObsOnlyRes < curWallDis)
                    {
                        nearestLayer = raycastTimes[I];
                        nearestRayIndex = I;
                        curWallDis = curObsOnlyRes;

                    }
                }

                // Moves a side-ray hit back onto the centre line. For example, with RayWidth 0.2
                // and up (0,1), a hit at (3, 0.2) on ray 1 gives an end of (3, 0).
                Vector3 xOffset =   Vector3.zero;
                if (nearestLayer == 1)
                {
                    xOffset = -RayWidth * transform.up;
                }
                else if (nearestLayer == 2)
                {
                    xOffset = RayWidth * transform.up;
                }

                if (rayStartPoints.Length <= nearestLayer)
                {
                    Debug.LogError("out bounary with nearestRayRealIndex : " + nearestLayer.ToString());
                }
                if (obsOnlyResults.Count <= nearestRayIndex)
                {
                    Debug.Log("out boundary with listIndex : " + nearestRayIndex.ToString() + "  |  boundary limit : " + obsOnlyResults.Count.ToString());
                }

                if (nearestLayer != -1)
                {
                    obsDis = Vector3.Distance(rayStartPoints[nearestLayer], obsOnlyResults[nearestRayIndex].point);
                    // NextJumpOrient holds the surface normal for now; the bounce branches below
                    // replace it with the reflected direction. LastImpactCenter feeds the obstacle
                    // filter of the next ray in the chain.
                    CurrentImpactInfor.NextJumpOrient = obsOnlyResults[nearestRayIndex].normal;
                    CurrentImpactInfor.EndPosition = obsOnlyResults[nearestRayIndex].point + xOffset;
                    CurrentImpactInfor.LastImpactCenter = obsOnlyResults[nearestRayIndex].transform.position;
                    endPos = CurrentImpactInfor.EndPosition;

                    
                    isCorrectImpact = true;
                }







                if (effectDamageTargetList.Count != 0)
                {
                    effectDamageTargetList = effectDamageTargetList.OrderBy(target => Vector3.Distance(rayStartPositon, target.transform.position)).ToList();

                    // The distance is taken from the start point of the ray that found the avatar.
                    float tAvaDis = Vector3.Distance(rayStartPoints[nearestAvatar.x], allHitResults[nearestAvatar.x][nearestAvatar.y].point);
                    Vector3 tAvaPos = allHitResults[nearestAvatar.x][nearestAvatar.y].point;
                    
                    if (isCorrectImpact)
                    {
                        
                        // A target overlapping the beam's origin cuts the beam to 0.1 and ends the
                        // bounce chain.
                        if (!IgnoredAva && !CanThrough &&
                            Physics.CheckBox(transform.position, m_CheckBoxHalfSize,
                            transform.rotation, TargetLayer.value))
                        {
                            isCorrectImpact = true;
                            endPos = transform.position + rayOrient * 0.1f;
                            CurrentImpactInfor.ContinueBouncy = false;
                        }
                        else
                        if ( tAvaDis < curWallDis && !CanThrough && effectDamageTargetList[0] != IgnoredAva )//如果最近的精灵碰撞点比掩体碰撞点要近且不可穿透
                        {

                            curAvaDis = tAvaDis;
                            
                            endPos = tAvaPos;
                            RaycastHit loRayHit;
                            if (Physics.Raycast(rayStartPositon + Vector3.Cross(rayOrient, Vector3.forward).normalized * RayWidth, rayOrient,
                                    out loRayHit, tAvaDis, TargetLayer.value))
                            {
                                endPos = loRayHit.point;
                            }
                            else if (Physics.Raycast(rayStartPositon - Vector3.Cross(rayOrient, Vector3.forward).normalized * RayWidth, rayOrient,
                                out loRayHit, tAvaDis, TargetLayer.value))
                            {
                                endPos = loRayHit.point;

                            }

                            CurrentImpactInfor.ContinueBouncy = false;
                            

                        }
                        else
                        {

                            //伤害角色
                            for (int J = effectDamageTargetList.Count - 1; J >= 0; J--)
                            {
                                if (Vector3.Distance(rayStartPositon, effectDamageTargetList[J].transform.position) >= curWallDis)
                                {
                                    break;
                                }
                                effectDamageTargetList.RemoveAt(J);
                            }


                            CurrentImpactInfor.ContinueBouncy = true;
                            
                            CurrentImpactInfor.EndPosition = endPos;
                            // Reflects the current facing about the hit normal; for example, a
                            // facing of (1,0) against a normal of (-1,0) gives (-1,0).
                            Vector3 reflectPos = Vector3.Reflect(transform.right, CurrentImpactInfor.NextJumpOrient);
                            CurrentImpactInfor.NextJumpOrient = reflectPos;
                          

                        }

                    }
                    else
                    {
                        // No obstacle: the beam runs to full length, unless it cannot pass through
                        // targets. In that case it tries the side rays and then the centre ray,
                        // each limited to the avatar distance + 0.05, so it ends on the avatar.
                        endPos = rayStartPositon + rayOrient * RayMaxDistance;
                        CurrentImpactInfor.ContinueBouncy = false;
                        CurrentImpactInfor.EndPosition = endPos;
                        if (!CanThrough)//如果可以穿透则不需要
                        {
                            curAvaDis = Vector3.Distance(rayStartPositon, tAvaPos);
                            RaycastHit loRayHit;
                            if (Physics.Raycast(rayStartPositon + Vector3.Cross(rayOrient, Vector3.forward).normalized * RayWidth, rayOrient,
                                    out loRayHit, curAvaDis + 0.05f, TargetLayer.value))
                            {
                                endPos = loRayHit.point;
                            }
                            else if (Physics.Raycast(rayStartPositon - Vector3.Cross(rayOrient, Vector3.forward).normalized * RayWidth, rayOrient,
                                out loRayHit, curAvaDis + 0.05f, TargetLayer.value))
                            {
                                endPos = loRayHit.point;

                            }
                            else if(Physics.Raycast(rayStartPositon, rayOrient,
                                out loRayHit, curAvaDis + 0.05f, TargetLayer.value))
                            {
                                endPos = loRayHit.point;
                            }

                            CurrentImpactInfor.ContinueBouncy = false;
                            isCorrectImpact = true;

                        }

                    }

                }
                else
                {
                    // No avatar on the rays: the beam is cut at a target overlapping its origin,
                    // or it runs to full length, or it bounces off the obstacle found above.
                    if (!IgnoredAva && !CanThrough &&
                            Physics.CheckBox(transform.position, m_CheckBoxHalfSize,
                            transform.rotation, TargetLayer.value))
                    {
                        isCorrectImpact = true;
                        endPos = transform.position + rayOrient * 0.1f;
                        CurrentImpactInfor.ContinueBouncy = false;
                        CurrentImpactInfor.EndPosition = endPos;
                    }
                    else if (!isCorrectImpact)
                    {
                        endPos = rayStartPositon + rayOrient * RayMaxDistance;
                        CurrentImpactInfor.ContinueBouncy = false;
                        CurrentImpactInfor.EndPosition = endPos;
                    }
                    else
                    {
                        CurrentImpactInfor.ContinueBouncy = true;
                       
                        CurrentImpactInfor.EndPosition = endPos;
                        Vector3 reflectPos = Vector3.Reflect(transform.right, CurrentImpactInfor.NextJumpOrient);
                        CurrentImpactInfor.NextJumpOrient = reflectPos;


                    }

                }

            }
            endPos = new Vector3(endPos.x, endPos.y, 0);
            // 0.1 is added so the beam overlaps its end point, and the result is capped at
            // RayMaxDistance. For example, with a max of 5, an end 4.95 away gives 5 and an end 2
            // away gives 2.1.
            float tarDistance = Vector3.Distance(endPos, rayStartPositon) + 0.1f;

            if (tarDistance > RayMaxDistance)
            {
                tarDistance = RayMaxDistance;
            }
            float tarSizeX = RayWidth;


            if (SpawnInObsFlag)
            {
                tarDistance = RayLengthOnSpawnInObs;
            }

            // The collider is centred at half the length so it spans from the origin along local
            // +x, and it is 2 * RayWidth tall.
            CurBoxCollider.size = new Vector3(tarDistance, tarSizeX * 2, 1);
            CurBoxCollider.center = new Vector3(tarDistance * 0.5f, 0, 0);
            MySpriteRenderer.size = new Vector2(tarDistance, MySpriteRenderer.size.y);

            if (BlenderSprite)
            {

                BlenderSprite.size = MySpriteRenderer.size;
            }

            //播放射线终点特效
            if (m_RayEndImpactEffect)
            {
                // End effects are placed at the drawn length along rayOrient and drawn above the
                // beam.
                m_RayEndImpactEffect.transform.position = rayStartPositon + rayOrient * tarDistance;
                m_RayEndImpactEffect.AssignSpriteRenderSort(m_BaseSortorder + 10);
                
            }
            if (m_SpawnedSmokeEffect)
            {
                m_SpawnedSmokeEffect.transform.position = rayStartPositon + rayOrient * tarDistance;
                m_SpawnedSmokeEffect.AssignParticleRenderSort(m_BaseSortorder + 10);

            }

            if (!CurrentImpactInfor.ContinueBouncy)
            {
                return false;
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Each frame the timer runs with the collider enabled; when it reaches m_ContinueDmgBreak,
        /// the collider is disabled for that frame, listed targets not in TargetHitThisBreak are
        /// dropped, and the new break starts empty.
        /// </summary>
        protected IEnumerator ContinueDmgTimer()
        {
            float timer = 0;
            while(true)
            {
                yield return null;
                

                if (timer < m_ContinueDmgBreak)
                {
                    timer += Time.deltaTime;
                    CurBoxCollider.enabled = true;
                }
                else
                {
                    timer = 0;
                    CurBoxCollider.enabled = false;

                    for (int I = 0; I < TargetList.Count; I++)
                    {
                        if (!TargetHitThisBreak.Contains(TargetList[I]))
                        {
                            RemoveTargetFromList(TargetList[I]);
                            // RemoveTargetFromList shifts TargetList down by one, so the index is
                            // stepped back to avoid skipping the next target.
                            I--;
                        }
                    }

                    TargetHitThisBreak.Clear();
                }

            }
                   
            
        }
        /// <summary>
        /// The dictionary indexer throws if ba has no entry; the target's effect is faded before
        /// both collections drop it.
        /// </summary>
        protected void RemoveTargetFromList(BasicAvatar ba)
        {
            if (TargetEffectDict[ba])
            {
                TargetEffectDict[ba].DisappearSelf();
            }
            

            TargetEffectDict.Remove(ba);


            TargetList.Remove(ba);
        }

        protected List<BasicAvatar> TargetHitThisBreak = new List<BasicAvatar>();

        #region 反弹处理
        /// <summary>
        /// The beam's box collider follows the same toggle as the base collision.
        /// </summary>
        public override void ToggleProCollision(bool toggle)
        {
            base.ToggleProCollision(toggle);
            CurBoxCollider.enabled = toggle;
        }
        #endregion
        public override void OnAtkJudgeStart()
        {
            // Clearing m_ImpactChar lets every avatar be hit again, once, in the new judgement.
            base.OnAtkJudgeStart();
            IgnoredAva = null;
            m_ImpactChar.Clear();
        }

        

        /// <summary>
        /// An avatar is hit at most once per judgement, only while CanJudgeTrigger is set. The hit
        /// point is the collider's closest point to the avatar's centre. A breakable object takes
        /// CurProDmg only if its source limit allows this projectile's camp.
        /// </summary>
        public override void OnTriggerEnter(Collider other)
        {
            int layerMsk = 1 << other.gameObject.layer;
            if ((layerMsk & TargetLayer) == layerMsk)
            {
                var tempAva = other.GetComponent<AvaSelfCollDetecter>().RelativeAva;

                if (IgnoredAva == tempAva)
                    return;

                if (tempAva.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Alive &&
                    tempAva != IgnoredAva &&
                    !m_ImpactChar.Contains(tempAva) && CanJudgeTrigger)
                {
                    m_ImpactChar.Add(tempAva);
                    Vector3 collCenterPos = CurBoxCollider.ClosestPoint(tempAva.transform.position);
                    TriggerActionByHitTargetLayer(tempAva, collCenterPos);


                    if (CanThrough)
                    {
                        // The per-target hit effect is spawned here only for a beam that passes
                        // through; otherwise the beam's end effect marks the hit.
                        SpawnHitEffectObj(HitTargetObjEffectPre, collCenterPos, transform.right, TypeOfEffectRenderSort.CoverOwner, tempAva.BaseSprite.sortingOrder);
                    }

                    //播放击中敌人音效
                    SpawnHitTargetSE(tempAva.transform.position);
                }
            }
            else if (20 == other.gameObject.layer ||
                (11 == other.gameObject.layer && other.CompareTag("Bunker")))//障碍物或者掩体
            {
                IBreakableObj tempBreakObj = other.GetComponent<IBreakableObj>();

                if (tempBreakObj != null && tempBreakObj != IgnoreBunker)
                {
                    if (tempBreakObj.CurDmgSourceLim == BreakAbleGizmos.TypeOfDmgSourceLim.Unlim ||
                        (tempBreakObj.CurDmgSourceLim == BreakAbleGizmos.TypeOfDmgSourceLim.OnlyEnemy && ProjectileCamp == CampOfProjectile.EnemyPro) ||
                        (tempBreakObj.CurDmgSourceLim == BreakAbleGizmos.TypeOfDmgSourceLim.OnlyPlayer && ProjectileCamp == CampOfProjectile.PlayerPro))
                    {
                        tempBreakObj.TakeDamage(CurProDmg);
                    }

                }

            }

        }

        /// <summary>
        /// Left empty and base is not called, so no stay handling runs for the beam.
        /// </summary>
        protected override void OnTriggerStay(Collider other)
        {

        }


        /// <summary>
        /// Left empty and base is not called, so leaving the beam has no effect.
        /// </summary>
        protected override void OnTriggerExit(Collider other)
        {

        }

        #region 不在障碍内生成的处理
        /// <summary>
        /// A second call does nothing. The beam shrinks to RayLengthOnSpawnInObs, and a head ray
        /// ends all its children, since a ray inside an obstacle never bounces.
        /// </summary>
        public override void SetAsSpawnInObs()
        {
            
            if (SpawnInObsFlag)
            {
                return;
            }
            SpawnInObsFlag = true;

            CurBoxCollider.size = new Vector3(RayLengthOnSpawnInObs, RayWidth * 2, 1);
            
            MySpriteRenderer.size = new Vector2(RayLengthOnSpawnInObs, MySpriteRenderer.size.y);

            if (BlenderSprite)
            {

                BlenderSprite.size = MySpriteRenderer.size;
            }

            //播放射线终点特效
            if (m_RayEndImpactEffect)
            {
                m_RayEndImpactEffect.transform.position = transform.right* RayLengthOnSpawnInObs+ transform.position;
            }

            if (IsHeadRay)
            {
                List<LaserRayPro> delRays = new List<LaserRayPro>();
                for (int I = 0; I < DerivedBounceRayList.Count; I++)
                {
                    delRays.Add(DerivedBounceRayList[I]);
                }




                for (int I = 0; I < delRays.Count; I++)
                {
                    delRays[I].EnterTheEndOfPro(TypeOfProEndLife.Naturally);
                }
            }
        }

        public override void SetAsNotSpawnInObs()
        {
            base.SetAsNotSpawnInObs();
        }
        #endregion


        /// <summary>
        /// Fixed beam length used by SetRay and SetAsSpawnInObs while SpawnInObsFlag is set.
        /// </summary>
        protected float RayLengthOnSpawnInObs = 0.03f;

        protected override void OnRecycle(BasicProjectile.TypeOfProEndLife endLifeType)
        {
            // The head's list is cleared without ending its children, and a child unlinks itself
            // from its head, which keeps the head's chain free of recycled rays.
            base.OnRecycle(endLifeType);
            IsHeadRay = false;

            DerivedBounceRayList.Clear();

            if(MyHeadLaserRay)
            {
                
                MyHeadLaserRay.DerivedBounceRayList.Remove(this);
                MyHeadLaserRay = null;
            }
        }


        /// <summary>
        /// Per-ray cast result that SetRay writes field by field and the next bounce ray reads as
        /// its starting point, direction and obstacle filter.
        /// </summary>
        public struct ImpactInfor
        {
            /// <summary>
            /// True when a following ray should start from EndPosition; SetRay returns this value.
            /// </summary>
            public bool ContinueBouncy;
            public Vector3 EndPosition;
            /// <summary>
            /// Holds the surface normal after a hit, and the reflected direction once a bounce is
            /// confirmed.
            /// </summary>
            public Vector3 NextJumpOrient;
            public Transform IgnoredObj;
            /// <summary>
            /// World position of the struck obstacle's transform, which the next ray uses to skip
            /// that same obstacle.
            /// </summary>
            public Vector3 LastImpactCenter;
        }
    }
}
